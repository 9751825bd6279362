/*
 * Fills the site-plan window's 2D canvases and 3D view list from the shared TopViewSiteInformation
 * singleton, and sizes the two print selection borders to paper aspect ratios. PopulateSitePlan
 * does the loading on the dispatcher: it clears the singleton's counts and components, copies the
 * stored drawing shapes as black outlines, rebuilds dimension lines from objects or from XML,
 * renders underlay images through ProcessUnderlays, merges saved 3D views into ViewList, and sets
 * display flags through DetermineWhatToShow. Window_ContentRendered then places the 3D camera,
 * attaches handlers and fits the selection borders. Paper-size changes pass from a combo box's
 * item Tag through Process_PaperSizeCb_Selection to CalculatePageSize, which sets a border's
 * height from its width. Most methods catch exceptions and write the message to the console
 * without rethrowing.
 */
using Ionic.Zip;
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using ViewportSpace = HelixToolkit.Wpf;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region [ Events / Properties / Methods ]

        #region [ Events ]

        /// <summary>
        /// Runs once the window content has rendered, so the zoom corners, camera, handlers and
        /// selection borders are set up against laid-out controls.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ZoomToExtents returns a four-item tuple, and its items are stored in TL, TR, BL and
            // BR in that order.
            var points = ZoomToExtents(ZoomToUnderlay);
            TL = points.Item1;
            TR = points.Item2;
            BL = points.Item3;
            BR = points.Item4;

            // Fixed starting view: the camera looks at (5000, 15, 5000) from a distance of 9000,
            // with a camera angle of 20 and a rotation angle of 110.
            System.Windows.Media.Media3D.Point3D target = new System.Windows.Media.Media3D.Point3D(5000, 15, 5000);
            SitePlanViewport3D.Target = target;
            SitePlanViewport3D.CameraDistance = 9000;
            SitePlanViewport3D.CameraAngle = 20;
            SitePlanViewport3D.RotationAngle = 110;
            UpdateInformation();
            btnSave.Click += BtnSave_Click;

            // A border with both width and height at zero has not been sized yet, so it is fitted
            // automatically; the footing button's caption picks the area, with "Show Footings"
            // giving the "SB" border and any other caption giving "MOT".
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
            // The flag keeps the paper-size SelectionChanged handler from being attached a second
            // time if this method runs again, which would run the resize twice per change.
            if (!PaperSize2DCbSCAssigned)
            {
                PaperSize2DCb.SelectionChanged += PaperSizeCb_SelectionChanged;
                PaperSize2DCbSCAssigned = true;
            }

            // After the site dimensions are refreshed, each pending flag re-applies its combo
            // box's paper ratio, with false for the SB border and true for the MOT border, and
            // then refits that area; the flags are not cleared here.
            UpdateSiteDimensions(true, true);
            if (_RequiresSelectionBoxUpdate)
            {
                if (PaperSize2DCb != null) Process_PaperSizeCb_Selection(PaperSize2DCb, false);
                AutoResizePrintArea("SB");
            }

            if (_RequiresMOTSelectionBoxUpdate)
            {
                if (MOTPaperSize2DCb != null) Process_PaperSizeCb_Selection(MOTPaperSize2DCb, true);
                AutoResizePrintArea("MOT");
            }

            // Attached last, after the combo boxes have been set up; the handler it attaches has
            // an empty body.
            UnderlaySelectionCb.SelectionChanged += UnderlaySelectionCb_SelectionChanged;
        }




        /// <summary>
        /// Builds a new dictionary of new UnderlayData objects whose properties are assigned one by
        /// one, so reference-typed values such as UnderlayImage are the same objects as in the
        /// source. Copies are keyed by UnderlayName, not by the source key.
        /// </summary>
        private Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> CloneUnderlayDictionary(Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> originalDictionary)
        {
            Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> retVal = new Dictionary<string, PlayDesigner.Data_Structures.UnderlayData>();
            foreach (KeyValuePair<string, PlayDesigner.Data_Structures.UnderlayData> kvp in originalDictionary)
            {
                PlayDesigner.Data_Structures.UnderlayData newUnderlayData = new PlayDesigner.Data_Structures.UnderlayData()
                {
                    UnderlayName = kvp.Value.UnderlayName,
                    UnderlayFilename = kvp.Value.UnderlayFilename,
                    UnderlayImagePath = kvp.Value.UnderlayImagePath,
                    UnderlayFileSize = kvp.Value.UnderlayFileSize,
                    UnderlayWidth = kvp.Value.UnderlayWidth,
                    UnderlayHeight = kvp.Value.UnderlayHeight,
                    UnderlayImageValue = kvp.Value.UnderlayImageValue,
                    UnderlayScaleFactor = kvp.Value.UnderlayScaleFactor,
                    UnderlayOpacity = kvp.Value.UnderlayOpacity,
                    UnderlayMargin = kvp.Value.UnderlayMargin,
                    UnderlayAxis = kvp.Value.UnderlayAxis,
                    UnderlayRotation = kvp.Value.UnderlayRotation,
                    UnderlayTransformValue = kvp.Value.UnderlayTransformValue,
                    UnderlayImage = kvp.Value.UnderlayImage
                };

                // An entry is dropped when its image value equals string.Empty or when its name is
                // already present, so of two entries both named "Site" only the first one
                // enumerated is kept. A null image value is not equal to string.Empty and is kept.
                if (!retVal.ContainsKey(newUnderlayData.UnderlayName) && newUnderlayData.UnderlayImageValue != string.Empty) retVal.Add(newUnderlayData.UnderlayName, newUnderlayData);
            }

            return retVal;
        }

        /// <summary>
        /// Has no body, so a change of the selected underlay runs no code here.
        /// </summary>
        private void UnderlaySelectionCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        #endregion

        #region [ Properties ]

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name; the null check skips the call when
        /// nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Returns true as soon as one UIElement's ControlDescription parses to XML whose root
        /// element is named QuavivanTextBox. Every UIElement reached must carry a
        /// ControlDescription attribute, otherwise reading its Value throws.
        /// </summary>
        private bool SitePlanContainsQuavivanTextboxes(XElement designTabElement)
        {
            // Only descendants of the UIElements children are scanned; when there are none, the
            // passed element itself is tested, so a lone UIElement node can be passed directly.
            List<XElement> uiElements = designTabElement.Elements("UIElements").Descendants().ToList();
            if (uiElements.Count() == 0)
            {
                uiElements.Add(designTabElement);
            }

            foreach (XElement element in uiElements)
            {
                // Elements with any other name are skipped and never parsed, so they need no
                // ControlDescription attribute.
                if (element.Name == "UIElement")
                {
                    using (var textReader = new StringReader(element.Attribute("ControlDescription").Value.ToString()))
                    using (var xmlReader = XmlReader.Create(textReader))
                    {
                        // MoveToContent skips the declaration and whitespace, and only the root
                        // element's name is compared. A QuavivanTextBox nested deeper is not
                        // detected.
                        if (xmlReader.MoveToContent() == XmlNodeType.Element && xmlReader.LocalName == typeof(QuavivanTextBox).Name)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the direct children of SitePlan2D, so a QuavivanTextBox nested inside
        /// another child is not found; a null SitePlan2D gives false.
        /// </summary>
        private bool SitePlan2DHasQuavivanTextBoxes
        {
            get
            {
                if (SitePlan2D != null)
                {
                    foreach (var element in SitePlan2D.Children)
                    {
                        if (element is QuavivanTextBox)
                        {
                            return true;
                        }
                    }

                    return false;
                }
                else return false;
            }
        }
        #endregion

        #region [ Methods ]
        /// <summary>
        /// Sets the chosen border's height from its current width and a fixed width-height pair for
        /// the paper, leaving the width unchanged. Each case also stores both the SB and MOT size
        /// points in their fields. Example: Letter on the SB border gives 505 / 650 ≈ 0.7769, so a
        /// width of 400 becomes a height of about 310.8; on the MOT border 493 / 782 ≈ 0.6304 gives
        /// about 252.2.
        /// </summary>
        private void CalculatePageSize(string pageSize, bool UpdateMOT)
        {
            try
            {
                // These defaults matter only when no case matches: the SB ratio is then 0 / 792,
                // so its height becomes 0, and the MOT ratio is 0 / 0, which is NaN, and NaN is
                // what its Height receives.
                double pageBorderWidth = 792.0d;
                double pageBorderHeight = 0.0d;

                double motPageWidth = 0;
                double motPageHeight = 0;

                switch (pageSize.ToUpper())
                {
                    case "LETTER":
                        LetterSize = new Point(650, 505);
                        pageBorderWidth = LetterSize.X;
                        pageBorderHeight = LetterSize.Y;
                        MOT_LetterSize = new Point(782, 493);
                        motPageWidth = MOT_LetterSize.X;
                        motPageHeight = MOT_LetterSize.Y;
                        break;
                    case "LEGAL":
                        LegalSize = new Point(875, 503);
                        pageBorderWidth = LegalSize.X;
                        pageBorderHeight = LegalSize.Y;
                        MOT_LegalSize = new Point(1040, 506);
                        motPageWidth = MOT_LegalSize.X;
                        motPageHeight = MOT_LegalSize.Y;
                        break;
                    case "LEDGER":
                        LedgerSize = new Point(1090, 683);
                        pageBorderWidth = LedgerSize.X;
                        pageBorderHeight = LedgerSize.Y;
                        MOT_LedgerSize = new Point(1230, 683);
                        motPageWidth = MOT_LedgerSize.X;
                        motPageHeight = MOT_LedgerSize.Y;
                        break;
                    case "ARCH D":
                        ArchDSize = new Point(2465, 1562);
                        pageBorderWidth = ArchDSize.X;
                        pageBorderHeight = ArchDSize.Y;
                        MOT_ArchDSize = new Point(2580, 1566);
                        motPageWidth = MOT_ArchDSize.X;
                        motPageHeight = MOT_ArchDSize.Y;
                        break;
                }

                // The flag picks which border is resized; the other border keeps its height.
                if (!UpdateMOT)
                {
                    double aspectRatio = pageBorderHeight / pageBorderWidth;
                    SelectionBorder.Height = SelectionBorder.Width * aspectRatio;
                }
                else if (UpdateMOT)
                {
                    double aspectRatio = motPageHeight / motPageWidth;
                    MOTSelectionBorder.Height = MOTSelectionBorder.Width * aspectRatio;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Reads the Tag of the selected ComboBoxItem and maps the mixed-case tag to the upper-case
        /// key CalculatePageSize expects; a tag not listed changes nothing.
        /// </summary>
        private void Process_PaperSizeCb_Selection(ComboBox cb, bool UpdateMOT)
        {
            try
            {
                // With no selection the index is -1 and the indexer throws, and an item that is
                // not a ComboBoxItem gives a null that throws on Tag; the catch below ends the
                // call either way with no size change.
                string pageSize = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                switch (pageSize)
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
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void PaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Filtering out an index of -1 keeps a cleared selection from reaching the indexer
                // in Process_PaperSizeCb_Selection.
                if (sender is ComboBox && (sender as ComboBox).SelectedIndex != -1)
                {
                    ComboBox cb = sender as ComboBox;
                    Process_PaperSizeCb_Selection(cb, false);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Same as the handler above, except that it passes true so the MOT border is resized
        /// instead of the SB border.
        /// </summary>
        private void MOTPaperSizeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).SelectedIndex != -1)
                {
                    ComboBox cb = sender as ComboBox;
                    Process_PaperSizeCb_Selection(cb, true);
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds ViewList from the four configured default views in the fixed order SW, SE, NE,
        /// NW, marks each one as not modifiable, and binds the list to cmbViews. If a parse throws,
        /// the views already added stay in the list, the rest are skipped, and ItemsSource is not
        /// set by this call.
        /// </summary>
        private void PopulatecmbViews()
        {
            try
            {
                ViewList.Clear();

                var sw = PlayDesigner.Data_Structures.ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SWView);
                sw.CanModify = false;
                ViewList.Add(sw);

                var se = PlayDesigner.Data_Structures.ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.SEView);
                se.CanModify = false;
                ViewList.Add(se);

                var ne = PlayDesigner.Data_Structures.ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NEView);
                ne.CanModify = false;
                ViewList.Add(ne);

                var nw = PlayDesigner.Data_Structures.ViewInformation.Parse(_MainWindow.PlayDesignerConfigSettings.NWView);
                nw.CanModify = false;
                ViewList.Add(nw);

                cmbViews.ItemsSource = ViewList;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Loads the stored site data into the window's canvases and view list. Dispatcher.Invoke
        /// blocks until the delegate has finished, so the finally block hides the wait border only
        /// after population ends, and any exception raised inside the delegate comes out of Invoke
        /// into the catch below.
        /// </summary>
        private void PopulateSitePlan()
        {
            try
            {
                // Shown before population; the finally block collapses it again whether or not an
                // exception occurs.
                WaitBorder.Visibility = Visibility.Visible;

                this.Dispatcher.Invoke((Action)(() =>
                {
                    // Reset Counts...
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ClearCounts();
                    // Counts and components are cleared before Initialize3DComponents runs, so
                    // values from an earlier population do not carry over.
                    PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.TopViewSiteComponents.Clear();

                    Initialize3DComponents();

                    // Both stored lists must be non-empty even though only DrawingCanvasElements
                    // is read. Each Polygon, Ellipse, Line and Path is copied as a new black,
                    // 1-pixel, transparent-filled outline that keeps the source's margin, geometry
                    // and Tag; any other element type is skipped.
                    if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DrawingCanvasElements.Count > 0
                        && PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DrawingCanvasXElements.Count > 0)
                    {
                        foreach (UIElement element in PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DrawingCanvasElements)
                        {
                            if (element is Polygon)
                            {
                                var polygon = element as Polygon;
                                // The point collection is cloned, so later edits to the source
                                // polygon's points do not reach this copy.
                                var brush = new Polygon()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(polygon.Margin.Left, polygon.Margin.Top, polygon.Margin.Right, polygon.Margin.Bottom),
                                    Points = polygon.Points.Clone(),
                                    Tag = polygon.Tag
                                };
                                DrawingCanvas.Children.Add(brush);
                            }

                            else if (element is Ellipse)
                            {
                                var ellipse = element as Ellipse;
                                // RenderTransform is assigned rather than copied, so this outline
                                // and the source ellipse share the same transform object.
                                var brush = new Ellipse()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(ellipse.Margin.Left, ellipse.Margin.Top, ellipse.Margin.Right, ellipse.Margin.Bottom),
                                    Width = ellipse.Width,
                                    Height = ellipse.Height,
                                    RenderTransform = ellipse.RenderTransform,
                                    Tag = ellipse.Tag
                                };
                                DrawingCanvas.Children.Add(brush);
                            }

                            else if (element is Line)
                            {
                                var line = element as Line;
                                var brush = new Line()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(line.Margin.Left, line.Margin.Top, line.Margin.Right, line.Margin.Bottom),
                                    X1 = line.X1,
                                    Y1 = line.Y1,
                                    X2 = line.X2,
                                    Y2 = line.Y2,
                                    Tag = line.Tag
                                };

                                // Lines are indexed by their endpoints; for example a line from
                                // (10, 20) to (30, 40) gets the key "10,20|30,40". The same
                                // segment drawn in the other direction gets a different key, and
                                // for a repeated key only the first line is kept in the
                                // dictionary, though every copy is still added to the canvas.
                                string key = String.Format("{0},{1}", line.X1, line.Y1);
                                string value = String.Format("{0},{1}", line.X2, line.Y2);
                                string composite = String.Format("{0}|{1}", key, value);
                                if (!LineDictionary.ContainsKey(composite)) LineDictionary.Add(composite, brush);

                                DrawingCanvas.Children.Add(brush);
                            }

                            else if (element is System.Windows.Shapes.Path)
                            {
                                var arc = element as System.Windows.Shapes.Path;
                                var brush = new System.Windows.Shapes.Path()
                                {
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeThickness = 1,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Margin = new Thickness(arc.Margin.Left, arc.Margin.Top, arc.Margin.Right, arc.Margin.Bottom),
                                    RenderTransform = arc.RenderTransform,
                                    Tag = arc.Tag
                                };

                                // The arc is rebuilt from the first figure only: its start point
                                // is read directly, and its end point is taken from the last two
                                // comma-separated parts of the figure's string form, so a string
                                // ending in ",100,50" gives (100, 50). A part that fails to parse
                                // leaves that coordinate at 0.
                                PathFigure figure = new PathFigure();
                                var figures = (arc.Data as PathGeometry).Figures;
                                figure.StartPoint = figures.First().StartPoint;

                                var resultList = figures.First().ToString().Split(',').ToList();
                                double xPt, yPt;
                                double.TryParse(resultList[resultList.Count - 2], out xPt);
                                double.TryParse(resultList[resultList.Count - 1], out yPt);
                                Point ptEndPoint = new Point(xPt, yPt);

                                var localArc = new ArcSegment() { Point = ptEndPoint };
                                // The arc geometry comes from the source Tag, which must be a
                                // List<object> holding the ArcSegment at index 1. Any other object
                                // there yields a default ArcSegment ending at the parsed end
                                // point. A Tag that is not a list throws, and the outer catch
                                // ends the whole population. The segment object is shared with
                                // the source, and only the first figure is kept.
                                if ((arc.Tag as List<object>)[1] is ArcSegment) localArc = (arc.Tag as List<object>)[1] as ArcSegment;

                                // The rebuilt geometry holds one figure with exactly one segment.
                                PathSegmentCollection segments = new PathSegmentCollection() { localArc };
                                figure.Segments = segments;

                                PathFigureCollection pfc = new PathFigureCollection() { figure };
                                PathGeometry pg = new PathGeometry();
                                pg.Figures = pfc;
                                brush.Data = pg;

                                DrawingCanvas.Children.Add(brush);
                            }
                        }
                    }

                    // The object list takes priority; the XML is read only when the list is empty
                    // and the XML is not null. Each dimension is redrawn by DrawDimensionLine at
                    // scale 1.0 with the "AUTODIM" tag, and the stored leader endpoints then
                    // overwrite the drawn ones, so leader lines moved by hand keep their
                    // positions.
                    if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Dimensions.Count > 0)
                    {
                        foreach (var origDimension in PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Dimensions)
                        {
                            PlayDesigner.Data_Structures.SketchCanvasItem dimElement = DrawDimensionLine(origDimension.Pt1, origDimension.Pt2, 1.0d,
                                origDimension.DimUnits, null, null, origDimension.LeaderLength,
                                1.0d, "AUTODIM", null);
                            dimElement.LeaderLine1.X1 = origDimension.LeaderLine1.X1;
                            dimElement.LeaderLine1.Y1 = origDimension.LeaderLine1.Y1;
                            dimElement.LeaderLine1.X2 = origDimension.LeaderLine1.X2;
                            dimElement.LeaderLine1.Y2 = origDimension.LeaderLine1.Y2;

                            dimElement.LeaderLine2.X1 = origDimension.LeaderLine2.X1;
                            dimElement.LeaderLine2.Y1 = origDimension.LeaderLine2.Y1;
                            dimElement.LeaderLine2.X2 = origDimension.LeaderLine2.X2;
                            dimElement.LeaderLine2.Y2 = origDimension.LeaderLine2.Y2;

                            SitePlan2D.Children.Add(dimElement);
                        }
                    }
                    else if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.Dimensions.Count == 0 && PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DimensionsXML != null)
                    {
                        // Each Dimension element needs Pt1 and Pt2 as "x,y", DimUnits, and
                        // LeaderLength. A missing element or a bad number throws into the empty
                        // catch below, which skips only that dimension and moves on to the next.
                        IEnumerable<XElement> dims = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.DimensionsXML.Elements("Dimension");
                        foreach (XElement dim in dims)
                        {
                            try
                            {
                                List<string> pt1Values = dim.Element("Pt1").Value.Split(',').ToList();
                                double pt1X = Convert.ToDouble(pt1Values[0]);
                                double pt1Y = Convert.ToDouble(pt1Values[1]);
                                Point pt1 = new Point(pt1X, pt1Y);

                                List<string> pt2Values = dim.Element("Pt2").Value.Split(',').ToList();
                                double pt2X = Convert.ToDouble(pt2Values[0]);
                                double pt2Y = Convert.ToDouble(pt2Values[1]);
                                Point pt2 = new Point(pt2X, pt2Y);

                                // Stays English unless DimUnits is exactly "Metric"; any other
                                // value also gives English.
                                PlayDesignerData.DimUnitType unit = PlayDesignerData.DimUnitType.ENG;

                                string parsingValue = dim.Element("DimUnits").Value;
                                if (parsingValue == "English") unit = PlayDesignerData.DimUnitType.ENG;
                                else if (parsingValue == "Metric") unit = PlayDesignerData.DimUnitType.ME;

                                double leaderLength;
                                // A LeaderLength that does not parse leaves 0.
                                double.TryParse(dim.Element("LeaderLength").Value, out leaderLength);

                                Line leaderLine1 = null;
                                // A leader line is used only when its element is present, not
                                // empty, and has exactly four comma-separated values; otherwise
                                // the leader drawn by DrawDimensionLine is kept unchanged.
                                if (dim.Element("LeaderLine1") != null && dim.Element("LeaderLine1").Value.ToString() != string.Empty)
                                {
                                    List<string> leaderLine1Values = dim.Element("LeaderLine1").Value.Split(',').ToList();
                                    if (leaderLine1Values.Count == 4)
                                    {
                                        double ll1_pt1X = System.Convert.ToDouble(leaderLine1Values[0].Trim());
                                        double ll1_pt1Y = System.Convert.ToDouble(leaderLine1Values[1].Trim());
                                        double ll1_pt2X = System.Convert.ToDouble(leaderLine1Values[2].Trim());
                                        double ll1_pt2Y = System.Convert.ToDouble(leaderLine1Values[3].Trim());

                                        leaderLine1 = new Line() { X1 = ll1_pt1X, Y1 = ll1_pt1Y, X2 = ll1_pt2X, Y2 = ll1_pt2Y };
                                    }
                                }

                                Line leaderLine2 = null;
                                if (dim.Element("LeaderLine2") != null && dim.Element("LeaderLine2").Value.ToString() != string.Empty)
                                {
                                    List<string> leaderLine2Values = dim.Element("LeaderLine2").Value.Split(',').ToList();
                                    if (leaderLine2Values.Count == 4)
                                    {
                                        double ll2_pt1X = System.Convert.ToDouble(leaderLine2Values[0].Trim());
                                        double ll2_pt1Y = System.Convert.ToDouble(leaderLine2Values[1].Trim());
                                        double ll2_pt2X = System.Convert.ToDouble(leaderLine2Values[2].Trim());
                                        double ll2_pt2Y = System.Convert.ToDouble(leaderLine2Values[3].Trim());

                                        leaderLine2 = new Line() { X1 = ll2_pt1X, Y1 = ll2_pt1Y, X2 = ll2_pt2X, Y2 = ll2_pt2Y };
                                    }
                                }

                                PlayDesigner.Data_Structures.SketchCanvasItem dimElement = DrawDimensionLine(pt1, pt2, 1.0d, unit, null, null, leaderLength, 1.0d, "AUTODIM", null);
                                if (leaderLine1 != null)
                                {
                                    dimElement.LeaderLine1.X1 = leaderLine1.X1;
                                    dimElement.LeaderLine1.Y1 = leaderLine1.Y1;
                                    dimElement.LeaderLine1.X2 = leaderLine1.X2;
                                    dimElement.LeaderLine1.Y2 = leaderLine1.Y2;
                                }

                                if (leaderLine2 != null)
                                {
                                    dimElement.LeaderLine2.X1 = leaderLine2.X1;
                                    dimElement.LeaderLine2.Y1 = leaderLine2.Y1;
                                    dimElement.LeaderLine2.X2 = leaderLine2.X2;
                                    dimElement.LeaderLine2.Y2 = leaderLine2.Y2;
                                }

                                SitePlan2D.Children.Add(dimElement);
                            }
                            catch
                            {

                            }
                        }
                    }

                    // Underlays are drawn after the shapes and dimensions, from
                    // _UnderlayDictionary.
                    ProcessUnderlays(_UnderlayDictionary);

                    // Capture Each 3DViewItem and Populate the ViewList Dropdown - NOTE: SitePlan 3D Views are left alone...
                    // The Active View on the 3D Tab shouldn't be part of the SitePlan Views...Only the Default 4 plus any new Saved ones!!!
                    if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.SitePlan3DViews.Count > 0)
                    {
                        // View names are compared upper-cased, so a saved view named "sw view" is
                        // skipped when a "SW View" is already listed. Only names from the original
                        // ViewList are in dictViews, so two saved 3D views sharing a name are both
                        // added.
                        Dictionary<string, PlayDesigner.Data_Structures.ViewInformation> dictViews = new Dictionary<string, PlayDesigner.Data_Structures.ViewInformation>();
                        foreach (var info in ViewList)
                        {
                            if (!dictViews.ContainsKey(info.Name.ToUpper()))
                            {
                                dictViews.Add(info.Name.ToUpper(), info);
                            }
                        }

                        foreach (var info in PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.SitePlan3DViews)
                        {
                            if (!dictViews.ContainsKey(info.Name.ToUpper())) ViewList.Add(info);
                        }
                    }
                    // Display flags are set after every canvas is filled, and the layout is then
                    // updated so the new children are measured before the wait border is hidden.
                    DetermineWhatToShow();
                    this.UpdateLayout();

                }), System.Windows.Threading.DispatcherPriority.ContextIdle);

            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message + "");
            }
            finally
            {
                WaitBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Draws each underlay with a stored image string as an Image on UnderlayCanvas and enables
        /// the underlay controls. The canvas is cleared only when the dictionary has entries; an
        /// empty dictionary leaves existing children in place and dims and disables the controls to
        /// 0.4 opacity. If every entry has an empty image string, the canvas is cleared but the
        /// controls are left as they were.
        /// </summary>
        private void ProcessUnderlays(Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> underlaydictionary)
        {
            try
            {
                if (underlaydictionary.Count > 0)
                {
                    UnderlayCanvas.Children.Clear();
                    foreach (KeyValuePair<string, PlayDesigner.Data_Structures.UnderlayData> kvp in underlaydictionary)
                    {
                        if (kvp.Value.UnderlayImageValue != null && kvp.Value.UnderlayImageValue != "")
                        {
                            // The image string is decoded into a stream by GraphicsHelper, and its
                            // bytes are copied into a fresh MemoryStream that the bitmap reads
                            // from.
                            MemoryStream ms = GraphicsHelper.Imaging.ConvertStringToImage(kvp.Value.UnderlayImageValue);
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.StreamSource = new MemoryStream(ms.ToArray());
                            bitmap.EndInit();

                            var image = new Image()
                            {
                                Name = "UnderlayImage",
                                Stretch = Stretch.None,
                                IsHitTestVisible = false,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center,
                                Tag = kvp.Value
                            };
                            image.RenderTransform = new MatrixTransform();
                            // The placeholder name set above is replaced by the dictionary key.
                            image.Name = kvp.Key;
                            image.Source = bitmap;
                            // The scale goes into LayoutTransform so the canvas lays out the
                            // scaled size, while RenderTransform is kept free for the placement
                            // matrix set below.
                            double scale = kvp.Value.UnderlayScaleFactor;
                            image.Opacity = kvp.Value.UnderlayOpacity;
                            image.LayoutTransform = new ScaleTransform(scale, scale);
                            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                            image.UpdateLayout();

                            MatrixTransform matrix = new MatrixTransform();
                            List<double> matrixValues = new List<double>();
                            // The transform string is split on commas. A single token or a first
                            // token of "Identity" skips the block, and a token containing ".." has
                            // it replaced by "." before it is parsed.
                            string[] pts = kvp.Value.UnderlayTransformValue.Split(',');
                            if (pts.Count() != 1 && pts[0] != "Identity")
                            {
                                foreach (string pt in pts)
                                {
                                    if (pt.Contains(".."))
                                    {
                                        matrixValues.Add(Convert.ToDouble(pt.Replace("..", ".")));
                                    }
                                    else matrixValues.Add(Convert.ToDouble(pt));
                                }
                                if (matrixValues.Count() == 1)
                                {
                                    matrix = Transform.Identity as MatrixTransform;
                                }
                                else
                                {
                                    // With a zero margin, all six values are used; for example
                                    // "1,0,0,1,25,40" moves the image by (25, 40). A value of
                                    // exactly "1,0,0,1,0,0" leaves the plain new MatrixTransform,
                                    // which is the identity. A nonzero margin keeps the first four
                                    // values and takes the offset from the margin's Left and Top,
                                    // so "2,0,0,2,5,5" with margin (10, 20, 0, 0) scales by 2 and
                                    // moves by (10, 20), and that point also becomes UnderlayAxis.
                                    // With fewer than six values, the indexing throws and the
                                    // outer catch stops the remaining underlays.
                                    if (kvp.Value.UnderlayTransformValue != "1,0,0,1,0,0" && kvp.Value.UnderlayMargin == new Thickness(0)) matrix = new MatrixTransform(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], matrixValues[4], matrixValues[5]);
                                    else if (kvp.Value.UnderlayMargin != new Thickness(0))
                                    {
                                        matrix = new MatrixTransform(matrixValues[0], matrixValues[1], matrixValues[2], matrixValues[3], kvp.Value.UnderlayMargin.Left, kvp.Value.UnderlayMargin.Top);
                                        kvp.Value.UnderlayAxis = new Point(kvp.Value.UnderlayMargin.Left, kvp.Value.UnderlayMargin.Top);
                                    }
                                }

                                image.RenderTransform = matrix;
                            }

                            // An "Identity" transform with a margin becomes a translation by the
                            // margin's Left and Top, and the image margin is set to zero so the
                            // offset comes only from the transform.
                            if (kvp.Value.UnderlayTransformValue == "Identity" && kvp.Value.UnderlayMargin != new Thickness(0))
                            {
                                image.RenderTransform = new MatrixTransform(1, 0, 0, 1, kvp.Value.UnderlayMargin.Left, kvp.Value.UnderlayMargin.Top);
                                image.Margin = new Thickness(0);
                            }

                            var underlay = new PlayDesigner.Data_Structures.UnderlayData() { UnderlayName = image.Name, UnderlayImage = image, UnderlayWidth = bitmap.Width, UnderlayHeight = bitmap.Height, UnderlayMargin = new Thickness(0), UnderlayScaleFactor = scale, UnderlayTransformValue = kvp.Value.UnderlayTransformValue };
                            UnderlayCanvas.Children.Add(image);
                            image.UpdateLayout();

                            // The controls are enabled once an image has been added.
                            ActiveUnderlayControlsStack.IsHitTestVisible = true;
                            ActiveUnderlayControlsStack.Opacity = 1;
                            ShowUnderlay3DStack.IsEnabled = true;
                            ShowUnderlay3DStack.Opacity = 1;
                            ShowUnderlay3DStack.IsHitTestVisible = true;
                        }
                    }
                }
                else
                {
                    ActiveUnderlayControlsStack.IsHitTestVisible = false;
                    ActiveUnderlayControlsStack.Opacity = 0.4;
                    ShowUnderlay3DStack.IsEnabled = false;
                    ShowUnderlay3DStack.Opacity = 0.4;
                    ShowUnderlay3DStack.IsHitTestVisible = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Turns the display flags on to match the singleton's 3D settings: drawing canvas and use
        /// zone together also set ShowingAllMarkings, either one alone sets only its own flag, and
        /// the underlay flag is decided separately. Flags are only ever set to true here, so a flag
        /// that is already true stays true even when its setting is off.
        /// </summary>
        private void DetermineWhatToShow()
        {
            try
            {
                if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUZ)
                {
                    ShowingAllMarkings = true;
                    ShowingDC3D = true;
                    ShowingUseZone = true;
                }
                else if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && !PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUZ) ShowingDC3D = true;
                else if (!PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas && PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUZ) ShowingUseZone = true;
                if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay) ShowingUnderlay3D = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion
        #endregion
    }
}
