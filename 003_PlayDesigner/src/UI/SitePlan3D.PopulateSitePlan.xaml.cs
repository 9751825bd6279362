/*
 * Fills and sizes the 3D site plan window once it has rendered. It fits the view to its extents,
 * places the camera at a fixed pose, sizes the print selection borders from the paper sizes
 * chosen, and copies the shared top-view data onto this window's canvases: drawing shapes,
 * dimension lines, underlay images and saved views. That shared state lives in the
 * TopViewSiteInformation singleton; underlay data comes from _UnderlayDictionary, and the fixed
 * views come from the main window's config settings. Paper-size combo boxes go through
 * Process_PaperSizeCb_Selection to CalculatePageSize, and a flag chooses whether SelectionBorder
 * or MOTSelectionBorder is resized. DetermineWhatToShow turns the singleton's show flags into this
 * window's display fields. Several methods catch exceptions and only write the message to the
 * console.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using Point = System.Windows.Point;
using System.IO;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Runtime;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Security.Cryptography;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using PlayDesignerData;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Rect = System.Windows.Rect;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using UnitBezier = MathHelper.UnitBezier;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Polygon = System.Windows.Shapes.Polygon;
using Image = System.Windows.Controls.Image;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// First assigns the four corner values TL, TR, BL and BR from ZoomToExtents. It then sets
        /// up the camera and the print areas, and subscribes the handlers.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            #region " SIZE THE CANVAS AND ADD UI ELEMENTS "

            (TL, TR, BL, BR) = ZoomToExtents(ZoomToUnderlay);

            // The camera target, distance, elevation and rotation are constants, so the starting
            // pose does not depend on the extents just computed.
            Point3D target = new Point3D(5000, 15, 5000);
            SitePlanViewport3D.Target = target;
            SitePlanViewport3D.CameraDistance = 9000;
            SitePlanViewport3D.CameraAngle = 20;
            SitePlanViewport3D.RotationAngle = 110;

            UpdateInformation();

            btnSave.Click += BtnSave_Click;

            // Runs only when SelectionBorder has neither width nor height. While the footings
            // button still reads "Show Footings", the "SB" area is fitted; with any other caption,
            // the "MOT" area is fitted.
            if (SelectionBorder.Width == 0 && SelectionBorder.Height == 0)
            {
                if (ShowFootingsBtn.Content.ToString() == "Show Footings")
                {
                    AutoResizePrintArea("SB");
                }
                else
                {
                    AutoResizePrintArea("MOT");
                }
            }

            //Make sure we can process this event from editor to editor, only add the SelectionChanged method once here...
            if (PaperSize2DCbSCAssigned == false)
            {
                // The flag keeps the handler from being added a second time. Without it, each
                // paper-size change would run Process_PaperSizeCb_Selection once per subscription.
                PaperSize2DCb.SelectionChanged += PaperSizeCb_SelectionChanged;
                PaperSize2DCbSCAssigned = true;
            }

            UpdateSiteDimensions(true);

            // For a pending site-plan update, the border height is first recomputed from the
            // combo's paper size, then the area is fitted with "SB". The MOT block below does the
            // same with the MOT combo and "MOT". Neither flag is reset here.
            if (_RequiresSelectionBoxUpdate == true)
            {
                if (PaperSize2DCb != null)
                {
                    Process_PaperSizeCb_Selection(PaperSize2DCb, false);
                }

                AutoResizePrintArea("SB");

            }

            if (_RequiresMOTSelectionBoxUpdate == true)
            {
                if (MOTPaperSize2DCb != null)
                {
                    Process_PaperSizeCb_Selection(MOTPaperSize2DCb, true);
                }

                AutoResizePrintArea("MOT");
            }

            UnderlaySelectionCb.SelectionChanged += UnderlaySelectionCb_SelectionChanged;

            #endregion " SIZE THE CANVAS AND ADD UI ELEMENTS "
        }

        /// <summary>
        /// Builds a new UnderlayData for each entry and copies every listed property value across.
        /// The result is keyed by each entry's UnderlayName, not by the source key. So two entries
        /// sharing a name keep only the first one, and an entry whose UnderlayImageValue is exactly
        /// the empty string is left out.
        /// </summary>
        private Dictionary<string,UnderlayData> CloneUnderlayDictionary(Dictionary<string,UnderlayData> originalDictionary)
        {
            Dictionary<string,UnderlayData> clonedDictionary = new Dictionary<string,UnderlayData>();
            foreach (KeyValuePair<string,UnderlayData> data in originalDictionary)
            {
                UnderlayData newdata = new UnderlayData
                {
                    UnderlayName = data.Value.UnderlayName,
                    UnderlayFilename = data.Value.UnderlayFilename,
                    UnderlayImagePath = data.Value.UnderlayImagePath,
                    UnderlayFileSize = data.Value.UnderlayFileSize,
                    UnderlayWidth = data.Value.UnderlayWidth,
                    UnderlayHeight = data.Value.UnderlayHeight,
                    UnderlayImageValue = data.Value.UnderlayImageValue,
                    UnderlayScaleFactor = data.Value.UnderlayScaleFactor,
                    UnderlayOpacity = data.Value.UnderlayOpacity,
                    UnderlayMargin = data.Value.UnderlayMargin,
                    UnderlayAxis = data.Value.UnderlayAxis,
                    UnderlayRotation = data.Value.UnderlayRotation,
                    UnderlayTransformValue = data.Value.UnderlayTransformValue,
                    UnderlayImage = data.Value.UnderlayImage,
                };

                // A null UnderlayImageValue passes this test, because only string.Empty is
                // excluded. Example: source keys "A" and "B" whose values are both named "X" give
                // one entry, keyed "X", holding A's values.
                if (!clonedDictionary.ContainsKey(newdata.UnderlayName) && newdata.UnderlayImageValue != string.Empty)
                {
                    clonedDictionary.Add(newdata.UnderlayName, newdata);
                }
            }

            return clonedDictionary;
        }
        private void UnderlaySelectionCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
      
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name, and does nothing while no handler
        /// is attached.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Every UIElement must carry a ControlDescription attribute holding XML; a missing
        /// attribute throws. The result is true as soon as one description's root element is named
        /// after QuavivanTextBox.
        /// </summary>
        private bool SitePlanContainsQuavivanTextboxes(XElement designTabElement)
        {
            // Takes every descendant, at any depth, of all the UIElements children, not just their
            // direct children.
            var descendants = designTabElement.Elements("UIElements")
                                      .Descendants().ToList();
            // With no descendants, the tab element itself is tested. It can only match if it is
            // itself named UIElement, so a blank plan normally returns false.
            if (descendants.Count() == 0)  //Blank site plans
            {
                descendants.Add(designTabElement);
            }

            foreach (XElement element in descendants)
            {
                if (element.Name == "UIElement")
                {
                    // Each ControlDescription is parsed as its own XML text. MoveToContent skips
                    // any declaration and whitespace to reach the first element. Only that root
                    // element's local name is compared with the QuavivanTextBox type name, so
                    // nested elements do not count.
                    StringReader stringReader = new StringReader(element.Attribute("ControlDescription").Value.ToString());
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader);
                    if (xmlReader.MoveToContent() == System.Xml.XmlNodeType.Element &&
                        xmlReader.LocalName == typeof(QuavivanTextBox).Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores both the site-plan and the MOT size for the named page into the matching size
        /// fields. It then sets one border's height from its current width using height over width;
        /// the width itself is never changed. Example: "LEDGER" with UpdateMOT false gives 683/1090
        /// ≈ 0.627, so a 500-wide SelectionBorder becomes about 313 high. An unmatched name leaves
        /// the SB height at 0 (0 over 792) and the MOT height at NaN (0 over 0).
        /// </summary>
        private void CalculatePageSize(string pageSize, bool UpdateMOT)
        {
            try
            {
                double Width = 792;
                double Height = 0;

                double MOT_Width = 0;
                double MOT_Height = 0;

                // Upper-casing makes the match case-insensitive. Process_PaperSizeCb_Selection
                // already passes upper-case names.
                switch (pageSize.ToUpper())
                {
                    case "LETTER":
                        LetterSize = new Point(650, 505);
                        Width = LetterSize.X;
                        Height = LetterSize.Y;

                        MOT_LetterSize = new Point(782, 493);
                        MOT_Width = MOT_LetterSize.X;
                        MOT_Height = MOT_LetterSize.Y;
                        break;

                    case "LEGAL":
                        LegalSize = new Point(875, 503);
                        Width = LegalSize.X;
                        Height = LegalSize.Y;

                        MOT_LegalSize = new Point(1040, 506);
                        MOT_Width = MOT_LegalSize.X;
                        MOT_Height = MOT_LegalSize.Y;
                        break;

                    case "LEDGER":
                        LedgerSize = new Point(1090, 683);
                        Width = LedgerSize.X;
                        Height = LedgerSize.Y;

                        MOT_LedgerSize = new Point(1230, 683);
                        MOT_Width = MOT_LedgerSize.X;
                        MOT_Height = MOT_LedgerSize.Y;
                        break;

                    case "ARCH D":
                        ArchDSize = new Point(2465, 1562);
                        Width = ArchDSize.X;
                        Height = ArchDSize.Y;

                        MOT_ArchDSize = new Point(2580, 1566);
                        MOT_Width = MOT_ArchDSize.X;
                        MOT_Height = MOT_ArchDSize.Y;
                        break;

                }

                if (UpdateMOT == false)
                {
                    // Only one border changes per call. UpdateMOT picks which size pair supplies
                    // the ratio and which border gets the new height.
                    double Ratio = (Height / Width);
                    SelectionBorder.Height = (SelectionBorder.Width * Ratio);
                }
                else if (UpdateMOT == true)
                {
                    double Ratio = (MOT_Height / MOT_Width);
                    MOTSelectionBorder.Height = (MOTSelectionBorder.Width * Ratio);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

      

        /// <summary>
        /// Maps the selected item's Tag text ("Letter", "Legal", "Ledger", "Arch D") to the
        /// upper-case names CalculatePageSize expects; any other tag changes nothing. Two cases
        /// throw inside the try and are only logged: a SelectedIndex of -1 makes the Items indexer
        /// throw, and a selected item that is not a ComboBoxItem makes the cast null.
        /// </summary>
        private void Process_PaperSizeCb_Selection(ComboBox cb, bool UpdateMOT)
        {
            try
            {
                var typeObject = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                switch (typeObject)
                {
                    case "Letter":
                        CalculatePageSize("LETTER", UpdateMOT);
                        break;

                    case "Legal":
                        CalculatePageSize("LEGAL", UpdateMOT);
                        break;

                    case "Ledger":
                        CalculatePageSize("LEDGER", UpdateMOT);
                        break;

                    case "Arch D":
                        CalculatePageSize("ARCH D", UpdateMOT);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// The -1 check skips a cleared selection before it reaches the indexer. Passing false
        /// resizes the site-plan SelectionBorder.
        /// </summary>
        private void PaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).SelectedIndex != -1)
                {
                    ComboBox cb = (sender as ComboBox);
                    Process_PaperSizeCb_Selection(cb, false);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Same as the site-plan handler, but passes true, so MOTSelectionBorder is resized from
        /// the MOT size pair.
        /// </summary>
        private void MOTPaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).SelectedIndex != -1)
                {
                    ComboBox cb = (sender as ComboBox);
                    Process_PaperSizeCb_Selection(cb, true);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region " POPULATE METHODS "

        /// <summary>
        /// Rebuilds ViewList from four config strings, in SW, SE, NE, NW order, each marked as not
        /// modifiable, and then binds it to cmbViews. If one Parse throws, the views parsed before
        /// it stay in the list and the combo is not rebound. Because the list is cleared first,
        /// calling this after PopulateSitePlan drops the saved views that PopulateSitePlan
        /// appended.
        /// </summary>
        private void PopulatecmbViews()
        {
            try
            {
                ViewList.Clear();
                ViewInformation viewinfo;
                viewinfo = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SWView);
                viewinfo.CanModify = false;
                ViewList.Add(viewinfo);
                viewinfo = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SEView);
                viewinfo.CanModify = false;
                ViewList.Add(viewinfo);
                viewinfo = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NEView);
                viewinfo.CanModify = false;
                ViewList.Add(viewinfo);
                viewinfo = ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NWView);
                viewinfo.CanModify = false;
                ViewList.Add(viewinfo);

                cmbViews.ItemsSource = ViewList;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Shows WaitBorder and runs the rebuild through Dispatcher.Invoke at ContextIdle priority.
        /// Invoke returns only after the delegate has finished or thrown. So the finally hides
        /// WaitBorder after the rebuild, and an exception from any step inside skips every later
        /// step and is logged below.
        /// </summary>
        private void PopulateSitePlan()
        {
            try
            {
                WaitBorder.Visibility = Visibility.Visible;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The shared counts and component list are emptied before
                    // Initialize3DComponents runs.
                    TopViewSiteInformation.Instance.ClearCounts();
                    TopViewSiteInformation.Instance.TopViewSiteComponents.Clear();
                    Initialize3DComponents();

                    // Shapes are copied only when both the element list and the XElement list are
                    // non-empty. Each Polygon, Ellipse, Line or Path is recreated with a black
                    // stroke 1 wide, transparent fill and round caps, keeping its margin, tag and
                    // geometry. Other element types are skipped. New elements are needed because a
                    // WPF element can have only one parent panel.
                    if (TopViewSiteInformation.Instance.DrawingCanvasElements.Count > 0 && TopViewSiteInformation.Instance.DrawingCanvasXElements.Count > 0)
                    {
                        foreach (UIElement element in TopViewSiteInformation.Instance.DrawingCanvasElements)
                        {
                            if (element is Polygon)
                            {
                                var ele = element as Polygon;
                                var newEle = new Polygon
                                {
                                    Stroke = Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(ele.Margin.Left, ele.Margin.Top, ele.Margin.Right, ele.Margin.Bottom)
                                };
                                // Clone gives the copy its own point collection, so editing one
                                // polygon's points does not move the other.
                                newEle.Points = ele.Points.Clone();
                                newEle.Tag = ele.Tag;
                                DrawingCanvas.Children.Add(newEle);
                            }
                            else if (element is Ellipse)
                            {
                                var ele = element as Ellipse;

                                var newEle = new Ellipse
                                {
                                    Stroke = Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(ele.Margin.Left, ele.Margin.Top, ele.Margin.Right, ele.Margin.Bottom)
                                };

                                newEle.Width = ele.Width;
                                newEle.Height = ele.Height;
                                // The transform is assigned, not cloned, so both ellipses hold the
                                // same transform object.
                                newEle.RenderTransform = ele.RenderTransform;
                                newEle.Tag = ele.Tag;
                                DrawingCanvas.Children.Add(newEle);
                            }
                            else if (element is Line)
                            {
                                var ele = element as Line;
                                var newEle = new Line
                                {
                                    Stroke = Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(ele.Margin.Left, ele.Margin.Top, ele.Margin.Right, ele.Margin.Bottom)
                                };
                                newEle.X1 = ele.X1;
                                newEle.Y1 = ele.Y1;
                                newEle.X2 = ele.X2;
                                newEle.Y2 = ele.Y2;
                                newEle.Tag = ele.Tag;

                                Line newLine = newEle;

                                // The key is "X1,Y1|X2,Y2": a line from (0,0) to (10,5) gives
                                // "0,0|10,5". A later line with the same end points in the same
                                // direction is drawn but not stored again. The same segment drawn
                                // in reverse gets a different key.
                                string pt1 = string.Format("{0},{1}", ele.X1, ele.Y1);
                                string pt2 = string.Format("{0},{1}", ele.X2, ele.Y2);

                                string key = string.Format("{0}|{1}", pt1, pt2);

                                if (!LineDictionary.ContainsKey(key))
                                    LineDictionary.Add(key, newLine);

                                DrawingCanvas.Children.Add(newEle);
                            }
                            else if (element is System.Windows.Shapes.Path)
                            {
                                var ele = element as System.Windows.Shapes.Path;
                                var newEle = new System.Windows.Shapes.Path
                                {
                                    Stroke = Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(ele.Margin.Left, ele.Margin.Top, ele.Margin.Right, ele.Margin.Bottom)
                                };
                                newEle.RenderTransform = ele.RenderTransform;
                                newEle.Tag = ele.Tag;
                                System.Windows.Shapes.Path newLine = newEle;
                                // Rebuilds the path as a single arc from the first figure only.
                                // The start point is copied, and the end point is read from the
                                // last two comma-separated fields of the figure's string form. If
                                // that text ends in "120,45", pt is (120,45); a field that fails
                                // to parse gives 0.
                                PathFigure pathfigure = new PathFigure();
                                var pathfigs = (ele.Data as PathGeometry).Figures;

                                pathfigure.StartPoint = pathfigs.First().StartPoint;

                                List<string> temp = (pathfigs.First().ToString().Split(',')).ToList();
                                double x;
                                double.TryParse(temp[temp.Count - 2], out x);
                                double y;
                                double.TryParse(temp[temp.Count - 1], out y);
                                var pt = new Point(x, y);


                                var psegcol = new PathSegmentCollection();
                                ArcSegment arcSeg = new ArcSegment() { Point = pt };
                                // When Tag is a List<object> whose second item is an ArcSegment,
                                // that segment is used as is, keeping its own size, angle and
                                // sweep. Otherwise a default arc ending at pt is used. A Tag that
                                // is not a List<object>, or has fewer than two items, throws here
                                // and ends the whole rebuild.
                                if ((ele.Tag as List<object>)[1] is ArcSegment) arcSeg = (ele.Tag as List<object>)[1] as ArcSegment;

                                psegcol.Add(arcSeg);

                                pathfigure.Segments = psegcol;

                                var pfigs = new PathFigureCollection();
                                pfigs.Add(pathfigure);

                                var pgeo = new PathGeometry();
                                pgeo.Figures = pfigs;

                                newLine.Data = pgeo;
                               

                                DrawingCanvas.Children.Add(newLine);
                            }
                        }
                    }
                    // In-memory dimension items take precedence; the XML is read only when the
                    // list is empty. Each item is redrawn through DrawDimensionLine as "AUTODIM",
                    // and both leader lines then get the stored end points.
                    if (TopViewSiteInformation.Instance.Dimensions.Count > 0)
                    {
                        foreach (SketchCanvasItem item in TopViewSiteInformation.Instance.Dimensions)
                        {
                         

                            SketchCanvasItem scitem = DrawDimensionLine(item.Pt1, item.Pt2, 1, item.DimUnits, null, null, item.LeaderLength, 1, "AUTODIM", null);
                            scitem.LeaderLine1.X1 = item.LeaderLine1.X1;
                            scitem.LeaderLine1.Y1 = item.LeaderLine1.Y1;
                            scitem.LeaderLine1.X2 = item.LeaderLine1.X2;
                            scitem.LeaderLine1.Y2 = item.LeaderLine1.Y2;
                            scitem.LeaderLine2.X1 = item.LeaderLine2.X1;
                            scitem.LeaderLine2.Y1 = item.LeaderLine2.Y1;
                            scitem.LeaderLine2.X2 = item.LeaderLine2.X2;
                            scitem.LeaderLine2.Y2 = item.LeaderLine2.Y2;

                            SitePlan2D.Children.Add(scitem);
                        }
                    }
                    else if (TopViewSiteInformation.Instance.Dimensions.Count == 0 && TopViewSiteInformation.Instance.DimensionsXML != null)
                    {
                        // Each Dimension element holds Pt1 and Pt2 as "x,y", so "10,20" gives
                        // (10,20). Units other than "English" or "Metric" stay English, and a
                        // LeaderLength that fails to parse becomes 0. A leader line is applied
                        // only when it has exactly four values; otherwise DrawDimensionLine's
                        // leader is kept. A missing element or bad number skips only that
                        // dimension, through the empty catch.
                        var dimensions = TopViewSiteInformation.Instance.DimensionsXML.Elements("Dimension");
                        foreach (XElement item in dimensions)
                        {
                            try
                            {
                                List<string> ptlist = item.Element("Pt1").Value.Split(',').ToList();

                                double X1 = Convert.ToDouble(ptlist[0]);
                                double Y1 = Convert.ToDouble(ptlist[1]);

                                Point Pt1 = new Point(X1, Y1);

                                ptlist = item.Element("Pt2").Value.Split(',').ToList();

                                double X2 = Convert.ToDouble(ptlist[0]);
                                double Y2 = Convert.ToDouble(ptlist[1]);

                                Point Pt2 = new Point(X2, Y2);

                                DimUnitType units = DimUnitType.English;

                                string strUnits = item.Element("DimUnits").Value;

                                if (strUnits == "English")
                                    units = DimUnitType.English;
                                else if (strUnits == "Metric")
                                    units = DimUnitType.Metric;

                                double leaderlength;
                                Double.TryParse(item.Element("LeaderLength").Value, out leaderlength);

                                Line l1 = null;

                                if (item.Element("LeaderLine1") != null && item.Element("LeaderLine1").Value.ToString() != string.Empty)
                                {
                                    var vals = item.Element("LeaderLine1").Value.Split(',').ToList();
                                    if (vals.Count == 4)
                                    {
                                        double l1X1 = Convert.ToDouble(vals[0].Trim());
                                        double l1Y1 = Convert.ToDouble(vals[1].Trim());
                                        double l1X2 = Convert.ToDouble(vals[2].Trim());
                                        double l1Y2 = Convert.ToDouble(vals[3].Trim());

                                        l1 = new Line { X1 = l1X1, Y1 = l1Y1, X2 = l1X2, Y2 = l1Y2 };

                                    }
                                }

                                Line l2 = null;

                                if (item.Element("LeaderLine2") != null && item.Element("LeaderLine2").Value.ToString() != string.Empty)
                                {
                                    var vals = item.Element("LeaderLine2").Value.Split(',').ToList();
                                    if (vals.Count == 4)
                                    {
                                        double l2X1 = Convert.ToDouble(vals[0].Trim());
                                        double l2Y1 = Convert.ToDouble(vals[1].Trim());
                                        double l2X2 = Convert.ToDouble(vals[2].Trim());
                                        double l2Y2 = Convert.ToDouble(vals[3].Trim());

                                        l2 = new Line { X1 = l2X1, Y1 = l2Y1, X2 = l2X2, Y2 = l2Y2 };

                                    }
                                }

                                SketchCanvasItem scitem = DrawDimensionLine(Pt1, Pt2, 1, units, null, null, leaderlength, 1, "AUTODIM", null);

                                if (l1 != null)
                                {
                                    scitem.LeaderLine1.X1 = l1.X1;
                                    scitem.LeaderLine1.Y1 = l1.Y1;
                                    scitem.LeaderLine1.X2 = l1.X2;
                                    scitem.LeaderLine1.Y2 = l1.Y2;
                                }

                                if (l2 != null)
                                {
                                    scitem.LeaderLine2.X1 = l2.X1;
                                    scitem.LeaderLine2.Y1 = l2.Y1;
                                    scitem.LeaderLine2.X2 = l2.X2;
                                    scitem.LeaderLine2.Y2 = l2.Y2;
                                }

                                SitePlan2D.Children.Add(scitem);
                            }
                            catch
                            {

                            }
                        }
                    }
                    // Underlays are drawn before saved views are merged and before the display
                    // flags are set.
                    ProcessUnderlays(_UnderlayDictionary);
                    if (TopViewSiteInformation.Instance.SitePlan3DViews.Count > 0)
                    {
                        // Builds an upper-cased lookup of the names already in ViewList, keeping
                        // the first on duplicates. A saved view is appended only when no existing
                        // name matches it ignoring case: "Front" is skipped if "FRONT" exists.
                        // Saved views are not added to the lookup, so duplicates among the saved
                        // views are all appended.
                        Dictionary<string, ViewInformation> ExistingView = new Dictionary<string, ViewInformation>();
                        foreach (ViewInformation view in ViewList)
                        {
                            if (!ExistingView.ContainsKey(view.Name.ToUpper()))
                            {
                                ExistingView.Add(view.Name.ToUpper(), view);
                            }
                        }
                        foreach (ViewInformation info in TopViewSiteInformation.Instance.SitePlan3DViews)
                        {
                            if (!ExistingView.ContainsKey(info.Name.ToUpper())) ViewList.Add(info);
                        }
                    }
                    // DetermineWhatToShow runs last, and UpdateLayout then forces a layout pass
                    // with the new children in place.
                    DetermineWhatToShow();

                    this.UpdateLayout();

                }), DispatcherPriority.ContextIdle);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                WaitBorder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Turns each underlay with non-empty image text into an Image on UnderlayCanvas, named by
        /// its dictionary key, with its opacity, scale and placement. The canvas is cleared only
        /// when the dictionary has entries. An empty dictionary leaves existing children and dims
        /// and disables the underlay controls. A dictionary whose images are all empty clears the
        /// canvas but leaves the controls as they were.
        /// </summary>
        private void ProcessUnderlays(Dictionary<string,UnderlayData> underlaydictionary)
        {
            if (underlaydictionary.Count > 0)
            {
                UnderlayCanvas.Children.Clear();
                foreach (KeyValuePair<string,UnderlayData> item in underlaydictionary)
                {
                    if (item.Value.UnderlayImageValue != null && item.Value.UnderlayImageValue != "")
                    {
                        MemoryStream imageStream = GraphicsHelper.Imaging.ConvertStringToImage(item.Value.UnderlayImageValue);

                        BitmapImage bi3 = new BitmapImage();
                        bi3.BeginInit();
                        // The BitmapImage reads from a new stream built from the decoded bytes,
                        // and the image is decoded at EndInit.
                        bi3.StreamSource = new MemoryStream(imageStream.ToArray());
                        bi3.EndInit();

                        var underlayImage = new Image()
                        {
                            Name = "UnderlayImage",
                            Stretch = Stretch.None,
                            IsHitTestVisible = false,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                            Tag = item.Value
                        };

                        underlayImage.RenderTransform = new MatrixTransform();


                        // This replaces the "UnderlayImage" name set above. A key that is not a
                        // valid WPF element name makes this assignment throw.
                        underlayImage.Name = item.Key;
                        underlayImage.Source = bi3;
                        double scalef = item.Value.UnderlayScaleFactor;
                        underlayImage.Opacity = item.Value.UnderlayOpacity;
                        // The scale factor is a LayoutTransform, so it changes the size used in
                        // layout: 0.5 halves both width and height.
                        underlayImage.LayoutTransform = new ScaleTransform(scalef, scalef);

                        RenderOptions.SetBitmapScalingMode(underlayImage, BitmapScalingMode.HighQuality);
                        underlayImage.UpdateLayout();

                        var mt = new MatrixTransform();
                        List<double> transformlist = new List<double>();

                        // UnderlayTransformValue is read as the six matrix values M11, M12, M21,
                        // M22, OffsetX, OffsetY, with any ".." collapsed to "." before conversion.
                        // With zero margin, "1,0,0,1,50,80" gives a translation of (50,80). With a
                        // margin of (10,20,0,0), the offsets come from the margin instead, and
                        // UnderlayAxis becomes (10,20). Two to five values throw when the matrix
                        // is built.
                        string[] vals = item.Value.UnderlayTransformValue.Split(',');
                        if (vals.Count() > 1 && vals[0] != "Identity")
                        {
                            foreach (string val in vals)
                            {
                                if (val.Contains(".."))
                                {
                                    transformlist.Add(Convert.ToDouble(val.Replace("..", ".")));
                                }
                                else
                                    transformlist.Add(Convert.ToDouble(val));
                            }

                            if (transformlist.Count() == 1)
                            {
                                mt = Transform.Identity as MatrixTransform;
                            }
                            else
                            {
                                // "1,0,0,1,0,0" with zero margin matches neither branch, so mt
                                // stays the identity MatrixTransform created above.
                                if (item.Value.UnderlayTransformValue != "1,0,0,1,0,0" && item.Value.UnderlayMargin == new Thickness(0))
                                    mt = new MatrixTransform(transformlist[0], transformlist[1], transformlist[2], transformlist[3], transformlist[4], transformlist[5]);

                                else if (item.Value.UnderlayMargin != new Thickness(0))
                                {
                                    mt = new MatrixTransform(transformlist[0], transformlist[1], transformlist[2], transformlist[3], item.Value.UnderlayMargin.Left, item.Value.UnderlayMargin.Top);
                                    item.Value.UnderlayAxis = new Point(item.Value.UnderlayMargin.Left, item.Value.UnderlayMargin.Top);

                                }
                            }

                            underlayImage.RenderTransform = mt;
                        }

                        // For plain "Identity" with a margin, the margin moves into the render
                        // transform as a translation: a margin of (30,40) becomes an offset of
                        // (30,40), and Margin is then zeroed.
                        if (item.Value.UnderlayTransformValue == "Identity" && item.Value.UnderlayMargin != new Thickness(0))
                        {
                            underlayImage.RenderTransform = new MatrixTransform(1, 0, 0, 1, item.Value.UnderlayMargin.Left, item.Value.UnderlayMargin.Top);
                            underlayImage.Margin = new Thickness(0);
                        }
                        UnderlayCanvas.Children.Add(underlayImage);
                        underlayImage.UpdateLayout();
                        // The underlay controls are enabled and the 3D underlay toggle is shown as
                        // soon as at least one image has been added.
                        ActiveUnderlayControlsStack.IsHitTestVisible = true;
                        ActiveUnderlayControlsStack.Opacity = 1f;
                        ShowUnderlay3DStack.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                ActiveUnderlayControlsStack.IsHitTestVisible = false;
                ActiveUnderlayControlsStack.Opacity = 0.4;
                ShowUnderlay3DStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the singleton's show flags into the display fields, but only ever sets fields to
        /// true. A false flag leaves the field at its current value. _ShowingAllMarkings is set
        /// only when both the drawing-canvas and use-zone flags are on. Example: drawing canvas on
        /// and use zone off sets just _ShowingDC3D.
        /// </summary>
        private void DetermineWhatToShow()
        {
            try
            {
                if (TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && TopViewSiteInformation.Instance.ShowSitePlan3DUZ)
                {
                    _ShowingAllMarkings = true;
                    _ShowingDC3D = true;
                    _ShowingUseZone = true;
                }
                else if (TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && !TopViewSiteInformation.Instance.ShowSitePlan3DUZ)
                    _ShowingDC3D = true;
                else if (!TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && TopViewSiteInformation.Instance.ShowSitePlan3DUZ)
                    _ShowingUseZone = true;

                if (TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay)
                    _ShowUnderlay3D = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

    }
}
