/*
 * Collects the site plan window's state into the shared TopViewSiteInformation instance and into
 * XML sections for the output data. The whole method runs as one delegate on the window's
 * dispatcher. It reads the paper sizes, underlays and dimension items, then copies the
 * drawing-canvas shapes, dropping duplicates by geometry. Next come the 3D views, display flags,
 * footing table data and the 2D and footing snapshots, then an optional 3D snapshot, ADA counts
 * and per-component bounds. Last, it writes the text boxes and print areas and merges them into
 * OutputKCDInformation. Context menus are stripped before text boxes are serialized and rebuilt
 * afterwards, even when that step fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SvgColour = System.Drawing.Color;
using SvgPointF = System.Drawing.PointF;
using XmlNodeList = System.Xml.XmlNodeList;
using Path = System.Windows.Shapes.Path;
using PlayDesignerData;
using static PlayDesigner.Utilities.Utilities;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// When save3d is true and no 3D image is stored yet, the method also switches to the 3D
        /// viewport to take a snapshot and then switches back. Otherwise only the 2D and footing
        /// images are refreshed.
        /// </summary>
        private void SaveSitePlan2D3D_Preliminary(bool save3d)
        {
            // Dispatcher.Invoke does not return until the delegate has finished, so the caller is
            // blocked for the whole save. Any exception thrown inside the delegate, including the
            // one rethrown at the end, reaches the caller through Invoke.
            this.Dispatcher.Invoke((System.Action)(() =>
            {
                // Runs before anything else, so every later step, including the canvas snapshots,
                // sees the window with this call already applied.
                HideDevMarkings(); //hide development markings

                // Always true in this method, so every text box on SitePlan2D loses its context
                // menu before serialization and gets a new one in the rebuild step near the end.
                bool isOutputMode = true; //so we can delete existing bubble text box context menu

                // Holds named XML sections that are merged into OutputKCDInformation by element
                // name. Each key is added exactly once, because Dictionary.Add throws on a
                // duplicate key; a new section needs its own distinct name.
                Dictionary<string, XElement> FolderDataDictionary = new Dictionary<string, XElement>();
                
                #region Save 2D Paper Size Data
                // *********** 2D APPEARANCE SECTION *********** 

                // Save Paper Size Combobox values

                TopViewSiteInformation.Instance.PaperSize2D = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                // Both paper sizes come from the Tag of the selected ComboBoxItem. If either combo
                // box has no selection, SelectedIndex is -1, indexing Items throws, and this
                // happens outside the guarded section, so the method stops here.
                TopViewSiteInformation.Instance.PaperSize3D = (PaperSize3DCb.Items[PaperSize3DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                // The footing paper size is copied from the 2D size, not taken from
                // MOTPaperSize2DCb. That combo box's Content is written to the MOT print-area
                // section further down.
                TopViewSiteInformation.Instance.PaperSizeFootings = TopViewSiteInformation.Instance.PaperSize2D;

                // These local copies are the paper-size arguments passed to the 2D and footing
                // CanvasSnapShot calls.
                String paperSize = TopViewSiteInformation.Instance.PaperSize2D;
                String paperSize3D = TopViewSiteInformation.Instance.PaperSize3D;
                String paperSizeFootings = TopViewSiteInformation.Instance.PaperSizeFootings;
                #endregion
                #region Save Underlays

                // Save Underlay
                SitePlan mWin = this;
                // mWin is this, so the null checks always pass. The branch depends only on whether
                // UnderlayCanvas has any children.
                if (mWin != null && mWin.UnderlayCanvas.Children.Count > 0)
                {
                    // With at least one underlay child, the underlays are written into
                    // PDU.Instance.UnderlayDictionary.
                    SaveUnderlays(mWin, PDU.Instance.UnderlayDictionary);
                }
                else
                {
                    // With an empty underlay canvas, _UnderlayDictionary is emptied instead, so no
                    // underlays from an earlier save remain in it.
                    if (mWin != null)
                        _UnderlayDictionary.Clear();
                }
                #endregion
                #region Save Dimensions
                // Save Dimensions
                List<SketchCanvasItem> DimDC = new List<SketchCanvasItem>();
                // Only direct children of SitePlan2D that are SketchCanvasItem are treated as
                // dimensions; nested items are not found.
                foreach (UIElement child in SitePlan2D.Children)
                {
                    if (child is SketchCanvasItem)
                        DimDC.Add(child as SketchCanvasItem);
                }

                if (DimDC.Count > 0)
                {
                    XElement dimensions = new XElement("Dimensions");

                    int DimCount = 0;
                    foreach (SketchCanvasItem sketchCanvasItem in DimDC)
                    {
                        // Picks out the TextBox children of the dimension item. The sequence is
                        // lazy and is evaluated by First() below.
                        var TBCollection = sketchCanvasItem.Children.Cast<UIElement>().Where(child => child is TextBox).Select(child => child as TextBox);

                        // Each dimension item must contain at least one TextBox. First() throws
                        // InvalidOperationException if there is none, and because this happens
                        // before the guarded section, the error ends the save at this point.
                        var textBox = TBCollection.First();

                        // The leader-line endpoints are rounded to three decimals, so an X1 of
                        // 12.34567 is stored as 12.346. Tag.ToString() requires every dimension
                        // item to have a non-null Tag.
                        XElement dimension = new XElement("Dimension",
                            new XElement("Pt1", sketchCanvasItem.Pt1.ToString()),
                            new XElement("Pt2", sketchCanvasItem.Pt2.ToString()),
                            new XElement("DimText", textBox.Text.Trim()), //prevents extra spaces at the end and beginning of textbox
                            new XElement("DimUnits", sketchCanvasItem.DimUnits.ToString()),
                            new XElement("ScaleFactor", sketchCanvasItem.ScaleFactor),
                            new XElement("ScaleAmount", sketchCanvasItem.ScaleAmount),
                            new XElement("LeaderLength", sketchCanvasItem.LeaderLength),
                            new XElement("LeaderLine1", String.Format("{0},{1},{2},{3}", Math.Round(sketchCanvasItem.LeaderLine1.X1, 3), Math.Round(sketchCanvasItem.LeaderLine1.Y1, 3), Math.Round(sketchCanvasItem.LeaderLine1.X2, 3), Math.Round(sketchCanvasItem.LeaderLine1.Y2, 3))),
                            new XElement("LeaderLine2", String.Format("{0},{1},{2},{3}", Math.Round(sketchCanvasItem.LeaderLine2.X1, 3), Math.Round(sketchCanvasItem.LeaderLine2.Y1, 3), Math.Round(sketchCanvasItem.LeaderLine2.X2, 3), Math.Round(sketchCanvasItem.LeaderLine2.Y2, 3))),
                            new XElement("Tag", sketchCanvasItem.Tag.ToString())
                        );
                        // Elements are appended in the order of the items in SitePlan2D.Children,
                        // and that order is kept in the Dimensions XML.
                        dimensions.Add(dimension);

                        // DimCount ends equal to DimDC.Count. Since this branch runs only when
                        // DimDC is non-empty, the check below always passes.
                        DimCount++;
                    }

                    if (DimCount > 0)
                    {
                        TopViewSiteInformation.Instance.DimensionsXML = dimensions;
                        // The list of the live SketchCanvasItem objects is stored alongside their
                        // XML form.
                        TopViewSiteInformation.Instance.Dimensions = DimDC;
                    }


                }
                else
                {
                    // With no dimension items, the stored XML is set to null and the stored list
                    // is emptied. This requires Dimensions to be non-null already.
                    TopViewSiteInformation.Instance.DimensionsXML = null;
                    TopViewSiteInformation.Instance.Dimensions.Clear();
                }
                #endregion
                #region Save Lines
                // Save Line, Poly, Ellipse, Arc
                DrawingCanvasElements.Clear();
                // Both collections are emptied before the canvas is scanned, so they hold only the
                // shapes found in this save.
                DrawingCanvasXElements.Clear();

                // One dictionary per shape kind, keyed by a geometry string. Only the first shape
                // with a given key is copied and serialized; later shapes with the same key are
                // skipped, whatever their Tag.
                Dictionary<string, Line> lineStacker = new Dictionary<string, Line>();
                Dictionary<string, Polygon> polyStacker = new Dictionary<string, Polygon>();
                Dictionary<string, Ellipse> ellipseStacker = new Dictionary<string, Ellipse>();
                Dictionary<string, Path> arcStacker = new Dictionary<string, Path>();

                // Children that are none of Polygon, Line, Ellipse or Path are ignored and are not
                // saved.
                foreach (var child in DrawingCanvas.Children)
                {
                    if (child is Polygon)
                    {
                        Polygon childPoly = child as Polygon;

                        // The copy always has a black stroke of thickness 1 with round caps,
                        // whatever the original looked like. Points are cloned so the copy does
                        // not share the source's collection.
                        Polygon newPoly = new Polygon()
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(childPoly.Margin.Left, childPoly.Margin.Top, childPoly.Margin.Right, childPoly.Margin.Bottom),
                            Points = childPoly.Points.Clone(),
                            Tag = childPoly.Tag
                        };

                        Polygon polygon = newPoly;

                        // Two polygons with the same point list and the same margin give the same
                        // key. The second one is dropped even if its Tag differs.
                        string key = String.Format("{0}|{1}", polygon.Points.ToString(), polygon.Margin.ToString());

                        if (!polyStacker.ContainsKey(key))
                        {
                            polyStacker.Add(key, polygon);

                            DrawingCanvasElements.Add(polygon);

                            // The XML records ID, Margin and Points only. The stroke settings of
                            // the copy are not written.
                            XElement Polygon = new XElement("Polygon",
                                new XElement("ID", childPoly.Tag),
                                new XElement("Margin", childPoly.Margin.ToString()),
                                new XElement("Points", childPoly.Points.ToString()));
                            DrawingCanvasXElements.Add(Polygon);
                        }

                    }
                    else if (child is Line)
                    {
                        Line childLine = child as Line;

                        Line newLine = new Line()
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(childLine.Margin.Left, childLine.Margin.Top, childLine.Margin.Right, childLine.Margin.Bottom),
                            X1 = childLine.X1,
                            Y1 = childLine.Y1,
                            X2 = childLine.X2,
                            Y2 = childLine.Y2,
                            Tag = childLine.Tag
                        };

                        Line line = newLine;

                        // The key keeps point order. A line from (0,0) to (10,5) and one from
                        // (10,5) to (0,0) give different keys, so both are saved even though they
                        // cover the same segment.
                        string key = String.Format("{0},{1},{2},{3}|{4}", line.X1, line.Y1, line.X2, line.Y2, line.Margin.ToString());

                        if (!lineStacker.ContainsKey(key))
                        {
                            lineStacker.Add(key, line);

                            DrawingCanvasElements.Add(line);

                            XElement Line = new XElement("Line",
                                new XElement("ID", childLine.Tag.ToString()),
                                new XElement("Margin", line.Margin.ToString()),
                                new XElement("X1", line.X1.ToString()),
                                new XElement("Y1", line.Y1.ToString()),
                                new XElement("X2", line.X2.ToString()),
                                new XElement("Y2", line.Y2.ToString()));
                            DrawingCanvasXElements.Add(Line);
                        }
                    }
                    else if (child is Ellipse)
                    {
                        Ellipse childEllipse = child as Ellipse;

                        // The serialized transform is used both in the dedup key and as the
                        // Transform element, so the saved text matches the key exactly.
                        var TransformData = Utilities.Utilities.SerializeRenderTransform(childEllipse.RenderTransform);

                        // Like the other copies, the new ellipse gets a fixed black stroke of
                        // thickness 1. It also receives the same RenderTransform object as the
                        // source ellipse.
                        Ellipse newEllipse = new Ellipse()
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(childEllipse.Margin.Left, childEllipse.Margin.Top, childEllipse.Margin.Right, childEllipse.Margin.Bottom),
                            Width = childEllipse.Width,
                            Height = childEllipse.Height,
                            RenderTransform = childEllipse.RenderTransform,
                            Tag = childEllipse.Tag
                        };

                        Ellipse ellipse = newEllipse;

                        // The key includes the transform, so two ellipses of the same size and
                        // margin that are rotated differently are both saved.
                        string key = String.Format("{0},{1}|{2}|{3}", ellipse.Width, ellipse.Height, ellipse.Margin.ToString(), TransformData);

                        if (!ellipseStacker.ContainsKey(key))
                        {
                            ellipseStacker.Add(key, ellipse);

                            DrawingCanvasElements.Add(ellipse);

                            // Width and Height are written with the default ToString. An ellipse
                            // with no explicit size is therefore stored as NaN.
                            XElement Ellipse = new XElement("Ellipse",
                                new XElement("ID", childEllipse.Tag.ToString()),
                                new XElement("Margin", ellipse.Margin.ToString()),
                                new XElement("Width", ellipse.Width.ToString()),
                                new XElement("Height", ellipse.Height.ToString()),
                                new XElement("Transform", TransformData));

                            DrawingCanvasXElements.Add(Ellipse);
                        }
                    }
                    else if (child is Path)
                    {
                        Path childPath = child as Path;
                        // Without a List<Object> tag the key stays "ARC" and no ArcSegment is
                        // taken from the tag, so a default ArcSegment ending at the parsed end
                        // point is used. This key is not used for de-duplication; key2 is.
                        String key = "ARC";
                        List<Object> tag_method = new List<Object>();
                        ArcSegment arcsegment = null;

                        // A List<Object> tag must hold the key string at index 0 and an ArcSegment
                        // at index 1. A shorter list throws. An entry of another type turns into
                        // null through 'as', and a null ArcSegment means the default arc is used.
                        if (childPath.Tag is List<Object>)
                        {
                            tag_method = childPath.Tag as List<Object>;
                            key = tag_method[0] as String;
                            arcsegment = tag_method[1] as ArcSegment;
                        }

                        // Serialized here for the XML Transform element. Unlike the ellipse key,
                        // the arc key below does not include it.
                        var TransformData = Utilities.Utilities.SerializeRenderTransform(childPath.RenderTransform);

                        Path newPath = new Path()
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Margin = new Thickness(childPath.Margin.Left, childPath.Margin.Top, childPath.Margin.Right, childPath.Margin.Bottom),
                            RenderTransform = childPath.RenderTransform,
                            Tag = childPath.Tag
                        };

                        Path path = newPath;
                        PathFigure newPathFigure = new PathFigure();
                        // childPath.Data must be a PathGeometry with at least one figure.
                        // Otherwise the cast gives null or First() throws. Only the first figure
                        // is copied; any further figures are not saved.
                        PathFigureCollection figures = (childPath.Data as PathGeometry).Figures;
                        newPathFigure.StartPoint = figures.First().StartPoint;
                        // The end point is taken from the figure's string form. The text is split
                        // on commas, and the last two pieces are read as X and Y. If a piece does
                        // not parse, TryParse leaves 0, so that coordinate of the end point
                        // becomes 0.
                        List<string> addSplit = figures.First().ToString().Split(',').ToList();
                        double.TryParse(addSplit[addSplit.Count - 2], out double nX);
                        double.TryParse(addSplit[addSplit.Count - 1], out double nY);
                        Point newArcPoint = new Point(nX, nY);

                        // The fallback arc has only its Point set, so it has the default Size,
                        // IsLargeArc, SweepDirection and RotationAngle.
                        ArcSegment newArc = new ArcSegment() { Point = newArcPoint };

                        // When the tag provided an ArcSegment, that same segment object is placed
                        // in the new figure. Its Size, flags and angle are then saved, but Pt2 and
                        // the key still use the point parsed above, not arcsegment.Point.
                        if (arcsegment != null)
                        {
                            newArc = arcsegment;
                        }
                        PathSegmentCollection newPathsegments = new PathSegmentCollection();
                        newPathsegments.Add(newArc);
                        newPathFigure.Segments = newPathsegments;
                        PathFigureCollection newPathFigureCollection = new PathFigureCollection();
                        newPathFigureCollection.Add(newPathFigure);
                        PathGeometry newPG = new PathGeometry();
                        newPG.Figures = newPathFigureCollection;
                        path.Data = newPG;

                        // The key covers the start point, parsed end point, size, large-arc flag,
                        // sweep direction and margin. Arcs that differ only in RotationAngle or
                        // render transform share a key, so only the first of them is kept.
                        string key2 = String.Format("{0},{1},{2},{3},{4}|{5}", String.Format("{0},{1}", newPathFigure.StartPoint.X, newPathFigure.StartPoint.Y),
                            String.Format("{0},{1}", newArcPoint.X, newArcPoint.Y), newArc.Size.ToString(), newArc.IsLargeArc ? "Yes" : "No", newArc.SweepDirection.ToString(), path.Margin.ToString());

                        if (!arcStacker.ContainsKey(key2))
                        {
                            arcStacker.Add(key2, path);

                            DrawingCanvasElements.Add(path);

                            // ID is always written as the literal "ARC". The key string read from
                            // the tag is not stored.
                            XElement Arc = new XElement("Arc",
                                new XElement("ID", "ARC"),
                                new XElement("Margin", path.Margin.ToString()),
                                new XElement("Pt1", string.Format("{0},{1}", newPathFigure.StartPoint.X, newPathFigure.StartPoint.Y)),
                                new XElement("Pt2", string.Format("{0},{1}", newArcPoint.X, newArcPoint.Y)),
                                new XElement("Size", newArc.Size.ToString()),
                                new XElement("IsLargeArc", newArc.IsLargeArc ? "Yes" : "No"),
                                new XElement("SweepDirection", newArc.SweepDirection.ToString()),
                                new XElement("RotationAngle", newArc.RotationAngle),
                                new XElement("Transform", TransformData));

                            DrawingCanvasXElements.Add(Arc);
                        }
                    }
                }

                // Both collections are published to the shared instance after the scan has
                // finished filling them.
                TopViewSiteInformation.Instance.DrawingCanvasElements = DrawingCanvasElements;
                TopViewSiteInformation.Instance.DrawingCanvasXElements = DrawingCanvasXElements;

                #endregion
                #region Save 3D

                // Save 3D Views
                XElement Views = new XElement("SitePlan3DViews");
                // Records the view names already written. If several entries share a name, only
                // the first non-fixed one is saved.
                List<String> Exports = new List<String>();

                foreach (var item in cmbViews.Items)
                {
                    if (item as ViewInformation != null)
                    {
                        if (Exports.Contains((item as ViewInformation).Name)) { continue; }
                        // Fixed views are skipped, so only user views reach the SitePlan3DViews
                        // XML.
                        if ((item as ViewInformation).IsFixedView) { continue; }
                        Views.Add((item as ViewInformation).Save());
                        Exports.Add((item as ViewInformation).Name);
                    }
                }

                // The object list is taken from ViewList, while the XML was built from
                // cmbViews.Items. The two stored forms come from different collections.
                TopViewSiteInformation.Instance.SitePlan3DViews = ViewList.ToList();
                TopViewSiteInformation.Instance.SitePlan3DViewsXML = Views;

                // These flags are only ever set to true here, never reset to false. A flag already
                // true in the shared instance stays true even when the matching marking is now
                // hidden.
                if (_ShowingAllMarkings)
                {
                    TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;
                    TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;
                }
                else
                {
                    if (_ShowingDC3D)
                        TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;

                    if (_ShowingUseZone)
                        TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;
                }

                if (_ShowingUnderlay3D)
                    TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay = true;

                // Switch to 2d view mode if the 3d view is showing
                if (SitePlanViewport3D.Visibility == Visibility.Visible)
                    SwitchMode(this);

                #endregion
                #region 2D Actions
                // De-Select all text boxes so that their dragging and resize markers are not saved
                UnselectAllObjects(SitePlan2D);
                // Selection, temporary TEMP and FINAL elements and tool highlights are cleared
                // before the snapshots, so none of them appear in the images or the saved XAML.
                UnSelectAllDrawingCanvasItems();
                RemoveTempElements("TEMP");
                RemoveTempElements("FINAL");
                DisabledDrawingCanvasTools(this);  //remove the back color from draw/ruler tools and sets activetool to none

                // The footing table data is refreshed first, so the count below is built from
                // current footing points.
                UpdateFootingTableData(SitePlan2D);
                int footingCount = 0;
                // The footing total is the sum of the point counts of all entries. For example,
                // entries holding 3 and 2 points give a FootingCount of 5.
                foreach (var value in _FootingPointsDictionary)
                {
                    footingCount += value.Value.Count();
                }
                TopViewSiteInformation.Instance.FootingCount = footingCount;

                #region Footing Data

                XElement FootingTableData = new XElement("FootingTableData");
                // The MOT and MLT margins are stored with the default Thickness ToString, which
                // gives four comma-separated values, all in the same attribute.
                FootingTableData.SetAttributeValue("MOT_Margin", TopViewSiteInformation.Instance.MOTMargin.ToString());
                FootingTableData.SetAttributeValue("MOT_FontSize", TopViewSiteInformation.Instance.MOTFontSize.ToString());
                FootingTableData.SetAttributeValue("MOT_LabelFontSize", TopViewSiteInformation.Instance.MOTLabelFontSize.ToString());

                FootingTableData.SetAttributeValue("MLT_Margin", TopViewSiteInformation.Instance.MLTMargin.ToString());

                FootingTableData.SetAttributeValue("MOT_Columns", TopViewSiteInformation.Instance.MOTColumns.ToString());
                FootingTableData.SetAttributeValue("MOT_Rows", TopViewSiteInformation.Instance.MOTRows.ToString());

                FootingTableData.SetAttributeValue("FootingCount", TopViewSiteInformation.Instance.FootingCount.ToString());

                // The first section added to the dictionary. It is merged into
                // OutputKCDInformation only if the guarded section further down gets as far as the
                // merge loop.
                FolderDataDictionary.Add("FootingTableData", FootingTableData);

                #endregion

                // The button caption picks the order of the two snapshots. Each branch takes one
                // image framed by SelectionBorder at paperSize and one framed by
                // MOTSelectionBorder at paperSizeFootings. After each image,
                // ShowFootingsAndFootingTables(false) is called. With any other caption, no images
                // are taken and the earlier ones stay.
                if (ShowFootingsBtn.Content.ToString() == "Show Footings")
                {

                    // Save Top View Site Information
                    TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(
                        _MainWindow,
                        this.SitePlan2D,
                        this.UnderlayCanvas,
                        this.DrawingCanvas,
                        this.SelectionBorder,
                        true, paperSize, false);

                    // This call comes between the 2D snapshot and the footing snapshot, so the
                    // second image is taken after it has run.
                    ShowFootingsAndFootingTables(false);
                    TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(
                        _MainWindow,
                        this.SitePlan2D,
                        this.UnderlayCanvas,
                        this.DrawingCanvas,
                        this.MOTSelectionBorder,
                        true, paperSizeFootings, false);
                    ShowFootingsAndFootingTables(false);
                }
                else if (ShowFootingsBtn.Content.ToString() == "Hide Footings")
                {
                    // Here the footing image is taken first, and the 2D image after the call on
                    // the next line.
                    TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(
                       _MainWindow,
                       this.SitePlan2D,
                       this.UnderlayCanvas,
                       this.DrawingCanvas,
                       this.MOTSelectionBorder,
                       true, paperSizeFootings, false);
                    ShowFootingsAndFootingTables(false);
                    TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(
                        _MainWindow,
                        this.SitePlan2D,
                        this.UnderlayCanvas,
                        this.DrawingCanvas,
                        this.SelectionBorder,
                        true, paperSize, false);
                    ShowFootingsAndFootingTables(false);
                }
                #endregion
                #region Save Image
                // A 3D image is taken only when one is asked for and none is stored yet. Once
                // SitePlanImage3D is set, later saves keep the existing image.
                if (save3d && (TopViewSiteInformation.Instance.SitePlanImage3D == null))
                {
                    // Switch to 3d view mode to save a snapshot image of it
                    if (SitePlanViewport3D.Visibility == Visibility.Collapsed)
                        SwitchMode(this);

                    // Queued at ContextIdle and waited on, so higher-priority work already queued,
                    // such as layout after the mode switch, is processed before the viewport is
                    // captured.
                    Dispatcher.Invoke((System.Action)(() =>
                    {
                        var value3D = GetDPIandScale();

                        // The DPI and scale from GetDPIandScale are passed straight to
                        // Canvas3DSnapShot.
                        int dpi = value3D.dpi;
                        int scale = value3D.scale;

                        Canvas3DSnapShot(this.SitePlanViewport3D, dpi, scale, false);
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                    // Switch back to 2d view mode
                    if (SitePlanViewport3D.Visibility == Visibility.Visible)
                        SwitchMode(this);
                }
                #endregion
                #region Save Counts

                // Calculate the ADA counts for the Site Plan tab
                PlayDesigner.Data_Structures.ADACountsType ADACounts = new ADACountsType();
                // With auto-calculation on, totals are summed over all non-empty design tabs. Each
                // category adds its base count and its O-prefixed count; TC adds only OTC. For
                // example, a tab with EC 2 and OEC 1 adds 3 to EC.
                if (_MainWindow.AutoCalcSitePlanCounts)
                {
                    foreach (TabItem mainTabItem in _MainWindow.tabControl.Items)
                    {
                        if (mainTabItem is DesignTab)
                        {
                            DesignTab designTab = mainTabItem as DesignTab;

                            // Skip empty design tab
                            if (designTab.DesignPanel.Children.Count == 0)
                                continue;

                            // Tabs that are not DesignTab, or whose DesignPanel has no children,
                            // add nothing.
                            ADACounts.EC += designTab.KCD_Data.ADA_Counts.EC + designTab.KCD_Data.ADA_Counts.OEC;
                            ADACounts.AC += designTab.KCD_Data.ADA_Counts.AC + designTab.KCD_Data.ADA_Counts.OAC;
                            ADACounts.RC += designTab.KCD_Data.ADA_Counts.RC + designTab.KCD_Data.ADA_Counts.ORC;
                            ADACounts.GC += designTab.KCD_Data.ADA_Counts.GC + designTab.KCD_Data.ADA_Counts.OGC;
                            ADACounts.TC += designTab.KCD_Data.ADA_Counts.OTC;
                        }
                    }

                    // The required counts are derived from the summed totals. ADACounts.UI is not
                    // assigned in this method, so it keeps the value it had on the freshly created
                    // ADACountsType.
                    ADACounts.RAC = _MainWindow.GetReqAccessibleEvents(ADACounts.EC);
                    ADACounts.RRC = _MainWindow.GetReqRampAccessibleEvents(ADACounts.EC);
                    ADACounts.RGC = _MainWindow.GetReqGroundEvents(ADACounts.EC, ADACounts.RC, ADACounts.UI);
                    ADACounts.RTC = _MainWindow.GetReqGroundTypes(ADACounts.EC, ADACounts.RC, ADACounts.UI);

                    TopViewSiteInformation.Instance.ElevatedEventCount = ADACounts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = ADACounts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = ADACounts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = ADACounts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = ADACounts.TC;
                }
                else
                {
                    // With auto-calculation off, the shared instance is filled from SP_ADA_Counts.
                    // The local ADACounts is not read after this point.
                    ADACounts = _SP_ADA_Counts;
                    TopViewSiteInformation.Instance.ElevatedEventCount = SP_ADA_Counts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = SP_ADA_Counts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = SP_ADA_Counts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = SP_ADA_Counts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = SP_ADA_Counts.TC;
                }
                #endregion
                #region Update Component Data
                // For each site component, a fresh TopViewSiteComponent element is built and
                // attached to the component's design tab.
                foreach (var entry in TopViewSiteInformation.Instance.TopViewSiteComponents)
                {

                    // The use-zone standard is chosen by the project setting: "ASTM" when
                    // ASTMUseZone is true, otherwise "CSA".
                    var UZ = entry.AssociatedDesignTab.DesignPanel.GetSelectUseZones(ProjectProperties.Instance.ASTMUseZone ? "ASTM" : "CSA", false, false);

                    Rect boundRect;

                    // Without a use zone, or when the first one has no path data, the bounds come
                    // from the tab viewport's Extents. Extents X and Z become the rectangle's X
                    // and Y, and SizeX and SizeZ become its width and height. Otherwise, the first
                    // use zone's path bounds are used.
                    if (UZ.Count == 0 || UZ[0].Path.Data == null)
                        boundRect = new Rect(entry.AssociatedDesignTab._quavivanViewport3D.Extents.X, entry.AssociatedDesignTab._quavivanViewport3D.Extents.Z, entry.AssociatedDesignTab._quavivanViewport3D.Extents.SizeX, entry.AssociatedDesignTab._quavivanViewport3D.Extents.SizeZ);
                    else
                        boundRect = UZ[0].Path.Data.Bounds;

                    Canvas pCan = Utilities.Utilities.FindParent<Canvas>(entry.Component);

                    // Position, insertion point, rotation, the transform matrix and the bounding
                    // rectangle are stored as attributes and elements. The transform is stored as
                    // its Matrix text.
                    XElement TVSC = new XElement("TopViewSiteComponent",
                        new XElement("PositionPoint",
                            new XAttribute("X", entry.Component.Position.X),
                            new XAttribute("Y", entry.Component.Position.Y)),
                        new XElement("InsertionPoint",
                            new XAttribute("X", entry.Component.InsertionPoint.X),
                            new XAttribute("Y", entry.Component.InsertionPoint.Y)),
                        new XElement("Rotation", entry.Component.Rotation),
                        new XElement("Transform", entry.Component.RenderTransform.Value.ToString()),
                        new XElement("BoundingBox",
                            new XAttribute("X", boundRect.X),
                            new XAttribute("Y", boundRect.Y),
                            new XAttribute("Width", boundRect.Width),
                            new XAttribute("Height", boundRect.Height)
                        )
                    );

                    // Older field
                    if (entry.AssociatedDesignTab.TopViewSiteComponentElement != null)
                        entry.AssociatedDesignTab.TopViewSiteComponentElement = null;

                    // The new element replaces whatever the tab held before, so each tab keeps
                    // only the latest saved element.
                    entry.AssociatedDesignTab.TopViewSiteComponentElement = TVSC;
                }
                #endregion
                #region Save UI

                // Any exception in text-box serialization, the print-area sections or the KCD
                // merge is held. Sections handled before the failure stay merged and the rest
                // are skipped, the dimension update and the context-menu rebuild below still
                // run, and the exception is then rethrown to the caller.
                Exception uiSaveError = null;
                try
                {
                    XElement UIElements = new XElement("UIElements");

                    // Iterate through TextBox Objects in the Site Plan
                    foreach (var child in SitePlan2D.Children)
                    {
                        // QuavivanTextBox is checked before TextBox, so a QuavivanTextBox is
                        // handled in the first branch and never falls into the plain TextBox one.
                        if (child is QuavivanTextBox)
                        {
                            QuavivanTextBox PTB = child as QuavivanTextBox;

                            // The context menu is removed before XamlWriter.Save so that it is not
                            // written into ControlDescription. The rebuild step near the end puts
                            // one back.
                            if (isOutputMode)
                                PTB.ContextMenu = null;

                            //Save UI Element using XamlWriter
                            string xmlTextBoxData = System.Windows.Markup.XamlWriter.Save(child);

                            StringReader stringReader = new StringReader(xmlTextBoxData);

                            XElement UIElement = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                            // Save Original Base Point
                            XElement PTB_OriginalBasePoint = new XElement("OriginalBasePoint",
                                new XAttribute("X", PTB.OriginalBasePoint.X.ToString()),
                                new XAttribute("Y", PTB.OriginalBasePoint.Y.ToString()));
                            UIElement.Add(PTB_OriginalBasePoint);

                            // Save dependent Development Bubble
                            XElement PTB_DependentComponent = new XElement("DependentComponent", PTB.DependentComponent);
                            UIElement.Add(PTB_DependentComponent);

                            // Save TextBox Size
                            XElement PTB_TextBoxSize = new XElement("TextBoxSize",
                                new XAttribute("Left", PTB.TextBoxSize.Left),
                                new XAttribute("Top", PTB.TextBoxSize.Top),
                                new XAttribute("Height", PTB.TextBoxSize.Height),
                                new XAttribute("Width", PTB.TextBoxSize.Width));
                            UIElement.Add(PTB_TextBoxSize);

                            // Leader points are written only when both the Leader and its Arrow
                            // exist. A leader without an arrow leaves no LeaderPoints element.
                            if (PTB.Leader != null)
                            {
                                if (PTB.Leader.Arrow != null)
                                {
                                    XElement PTB_LeaderPoints = new XElement("LeaderPoints");
                                    PTB_LeaderPoints.SetAttributeValue("BasePointX", PTB.Leader.BasePoint.X.ToString());
                                    PTB_LeaderPoints.SetAttributeValue("BasePointY", PTB.Leader.BasePoint.Y.ToString());
                                    PTB_LeaderPoints.SetAttributeValue("ArrowPointX", PTB.Leader.ArrowPoint.X.ToString());
                                    PTB_LeaderPoints.SetAttributeValue("ArrowPointY", PTB.Leader.ArrowPoint.Y.ToString());

                                    UIElement.Add(PTB_LeaderPoints);
                                }
                            }

                            UIElements.Add(UIElement);
                        }
                        else if (child is TextBox)
                        {
                            TextBox Tb = child as TextBox;

                            if (isOutputMode)
                                Tb.ContextMenu = null;

                            // Text boxes tagged "POST" or "BUBBLETEXTBOX" are not saved, but they
                            // have already lost their context menus above. Those menus are
                            // restored in the rebuild step.
                            if (Tb.Tag == null || (Tb.Tag != null && Tb.Tag.ToString() != "POST" && Tb.Tag.ToString() != "BUBBLETEXTBOX")) //To Check for Post\Bubble Textbox
                            {
                                //Save UI Element using XamlWriter
                                string xmlTextBoxData = System.Windows.Markup.XamlWriter.Save(child);

                                StringReader stringReader = new StringReader(xmlTextBoxData);
                                XElement UIElement = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                                // Save Layer (on all controls)
                                XElement TBDATA = new XElement("TBDATA", new XAttribute("Layer", _Level));
                                UIElement.Add(TBDATA);

                                UIElements.Add(UIElement);
                            }
                        }
                    }

                    // Save Print Areas
                    XElement SitePlanPrintAreaInformation = new XElement("SitePlanPrintAreaInformation");
                    // These attributes use the Content text of the selected items, while the paper
                    // sizes above were taken from their Tag. A missing selection throws here and
                    // is held by the catch below.
                    SitePlanPrintAreaInformation.SetAttributeValue("PaperSize2D", (PaperSize2DCb.SelectedItem as ComboBoxItem).Content.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PaperSize3D", (PaperSize3DCb.SelectedItem as ComboBoxItem).Content.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_Width", SelectionBorder.Width.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_Height", SelectionBorder.Height.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_MarginLeft", SelectionBorder.Margin.Left.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_MarginTop", SelectionBorder.Margin.Top.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_MarginRight", SelectionBorder.Margin.Right.ToString());
                    SitePlanPrintAreaInformation.SetAttributeValue("PrintArea_MarginBottom", SelectionBorder.Margin.Bottom.ToString());
                    FolderDataDictionary.Add("SitePlanPrintAreaInformation", SitePlanPrintAreaInformation);

                    XElement SitePlanMOTPrintAreaInformation = new XElement("SitePlanMOTPrintAreaInformation");
                    // The footing paper size written here comes from MOTPaperSize2DCb. The footing
                    // snapshot used paperSizeFootings, which was copied from the 2D size.
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PaperSizeFooting", (MOTPaperSize2DCb.SelectedItem as ComboBoxItem).Content.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_Width", MOTSelectionBorder.Width.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_Height", MOTSelectionBorder.Height.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_MarginLeft", MOTSelectionBorder.Margin.Left.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_MarginTop", MOTSelectionBorder.Margin.Top.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_MarginRight", MOTSelectionBorder.Margin.Right.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("PrintArea_MarginBottom", MOTSelectionBorder.Margin.Bottom.ToString());
                    // The MOT margins and the MLT margins are written as separate side values. The
                    // MLT margins use the MT_ attribute prefix.
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MOT_MarginLeft", TopViewSiteInformation.Instance.MOTMargin.Left.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MOT_MarginRight", TopViewSiteInformation.Instance.MOTMargin.Right.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MOT_MarginTop", TopViewSiteInformation.Instance.MOTMargin.Top.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MOT_MarginBottom", TopViewSiteInformation.Instance.MOTMargin.Bottom.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MT_MarginLeft", TopViewSiteInformation.Instance.MLTMargin.Left.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MT_MarginRight", TopViewSiteInformation.Instance.MLTMargin.Right.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MT_MarginTop", TopViewSiteInformation.Instance.MLTMargin.Top.ToString());
                    SitePlanMOTPrintAreaInformation.SetAttributeValue("MT_MarginBottom", TopViewSiteInformation.Instance.MLTMargin.Bottom.ToString());
                    FolderDataDictionary.Add("SitePlanMOTPrintAreaInformation", SitePlanMOTPrintAreaInformation);

                    // This is here so we can add whatever we need to the folder
                    FolderDataDictionary.Add("UIElements", UIElements);
                    // Sections are merged in the order they were added: FootingTableData, the two
                    // print-area sections, then UIElements. An existing element with the same name
                    // is removed first. In both branches the new element is appended at the end of
                    // OutputKCDInformation.
                    foreach (var item in FolderDataDictionary)
                    {
                        // Check to see if the element already exists in the KCD
                        XElement ExistingElement = FindElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, item.Key);

                        // If it does, remove it from the OutputKCDInformation so we can add this one
                        if (ExistingElement != null)
                        {
                            RemoveElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, item.Key);
                            TopViewSiteInformation.Instance.OutputKCDInformation.Add(item.Value);
                        }
                        else
                        {
                            TopViewSiteInformation.Instance.OutputKCDInformation.Add(item.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is stored rather than rethrown here, so the dimension update and
                    // the context-menu rebuild below still run.
                    uiSaveError = ex;
                }
                #endregion
                #region Update Dimensions
                // Runs whether or not the guarded section failed.
                UpdateSiteDimensions(true, true);
                #endregion
                #region Recreate Context Menus

                // Rebuilds the context menus removed for serialization, including those on POST
                // and bubble text boxes, which were stripped but not saved. QuavivanTextBox is
                // tested second here, so it only reaches CreateQuavivanContextMenu if it is not
                // also a TextBox.
                if (isOutputMode)
                {
                    foreach (var item in SitePlan2D.Children)
                    {
                        if (item is TextBox)
                        {
                            TextBox tb = item as TextBox;
                            CreateTextBoxContextMenu(tb);
                        }
                        else if (item is QuavivanTextBox)
                        {
                            QuavivanTextBox ptb = item as QuavivanTextBox;
                            CreateQuavivanContextMenu(ptb);
                        }
                    }
                }
                #endregion

                // ExceptionDispatchInfo rethrows the held exception with its original stack trace.
                // It leaves the dispatcher delegate and reaches the caller through Invoke.
                // Exceptions raised before the guarded section are not held, so they skip the menu
                // rebuild.
                if (uiSaveError != null)
                    ExceptionDispatchInfo.Capture(uiSaveError).Throw();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);

        }
    }
}
