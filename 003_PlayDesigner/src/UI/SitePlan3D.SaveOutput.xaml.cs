/*
 * Gathers the state of a site plan window and a footing-plan window and writes it into the
 * TopViewSiteInformation singleton and its OutputKCDInformation XML. After selections and
 * temporary canvas items are cleared on each given plan, the rest of the work runs in one
 * Dispatcher.Invoke at ContextIdle priority. That work covers paper sizes, underlays, dimensions,
 * de-duplicated copies of drawing-canvas shapes, custom 3D views, footing counts, 2D and 3D
 * snapshots, ADA event counts and site-component positions. The XML blocks for the footing table,
 * print areas and text boxes are collected in a dictionary and merged at the end, each replacing
 * any element with the same name. Either plan may be null; when both are, nothing happens, and in
 * design mode the snapshot steps fall back to this window's own canvases for a missing plan.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window
    {
        //---------------------------------------------------------------------------------------
        // Method to Save the Site Plan Information
        //---------------------------------------------------------------------------------------
        private void SaveSitePlan2D3D_Output(SitePlan3D siteplan, SitePlan3D sitefootingplan)
        {
            // This local starts as true and is not reassigned below, so text-box context menus are
            // always cleared before serialization and rebuilt afterwards.
            bool ResetContextMenues = true;
            // Collects the top-level XML blocks built during the save, keyed by element name. The
            // merge loop near the end uses the key to find and replace an existing element of that
            // name in OutputKCDInformation. Each key is added at most once per call, so
            // Dictionary.Add cannot throw on a duplicate here.
            Dictionary<string, XElement> XElementsToAdd = new Dictionary<string, XElement>();

            // After this guard at least one plan is non-null. Later branches rely on this: when
            // sitefootingplan is null, siteplan can be dereferenced without a check.
            if (siteplan == null && sitefootingplan == null)
                return;

            //-----------------------------------------------------------------------
            // Remove all selections in site plan and other cleanup
            //-----------------------------------------------------------------------
            if (siteplan != null)
            {
                // Selection markers and TEMP and FINAL canvas items are removed before anything is
                // copied or captured. The shape loop below walks DrawingCanvas.Children, so any
                // leftover temporary shape would otherwise be saved as a real annotation and drawn
                // into the snapshots.
                UnselectAllObjects(siteplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(siteplan.DrawingCanvas);
                RemoveTempElements("TEMP", siteplan.DrawingCanvas);
                RemoveTempElements("FINAL", siteplan.DrawingCanvas);
                // Drawing tools are turned off so that no new temporary elements are added while
                // the save is in progress.
                DisabledDrawingCanvasTools(siteplan);
            }
            if (sitefootingplan != null)
            {
                // The footing plan gets the same cleanup as the site plan, because its canvases
                // are captured for the footing image further down.
                UnselectAllObjects(sitefootingplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(sitefootingplan.DrawingCanvas);
                RemoveTempElements("TEMP", sitefootingplan.DrawingCanvas);
                RemoveTempElements("FINAL", sitefootingplan.DrawingCanvas);
                DisabledDrawingCanvasTools(sitefootingplan);
            }


            //This is so we don't get an error if we switch to a tab while the rest of the States
            // are trying to run in the background
            Dispatcher.Invoke(() =>
            {
                //-----------------------------------------------------------------------
                // Hide Site Plan Development Markings before capturing site plan
                //-----------------------------------------------------------------------
                HideDevMarkings();

                //-----------------------------------------------------------------------
                // Set paper sizes
                //-----------------------------------------------------------------------
                if (siteplan != null)
                {
                    // The stored value is the Tag of the selected ComboBoxItem, not its display
                    // text; the print-area block below records Content instead. A selection must
                    // exist, because indexing Items with SelectedIndex -1 throws.
                    TopViewSiteInformation.Instance.PaperSize2D = (siteplan.PaperSize2DCb.Items[siteplan.PaperSize2DCb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Tag.ToString();
                    TopViewSiteInformation.Instance.PaperSize3D = (siteplan.PaperSize3DCb.Items[siteplan.PaperSize3DCb.SelectedIndex] as System.Windows.Controls.ComboBoxItem).Tag.ToString();
                }
                // The footing paper size always mirrors the 2D size. When siteplan is null, the 2D
                // value left in the singleton by an earlier save is reused.
                TopViewSiteInformation.Instance.PaperSizeFootings = TopViewSiteInformation.Instance.PaperSize2D;
                // These locals fix the three paper sizes for the snapshot calls later in this
                // delegate.
                string PaperSize = TopViewSiteInformation.Instance.PaperSize2D;
                string PaperSize3D = TopViewSiteInformation.Instance.PaperSize3D;
                string PaperSizeFooting = TopViewSiteInformation.Instance.PaperSizeFootings;

                //-----------------------------------------------------------------------
                // Save underlay info
                //-----------------------------------------------------------------------
                if (siteplan != null && siteplan.UnderlayCanvas.Children.Count > 0)
                {
                    // Underlays are saved only when the underlay canvas has content. SaveUnderlays
                    // writes into the dictionary held by PDU.Instance.
                    SaveUnderlays(siteplan, PDU.Instance.UnderlayDictionary);
                }
                else
                {
                    // An empty underlay canvas on a present site plan clears the
                    // _UnderlayDictionary field. When siteplan is null, the underlay data is left
                    // untouched.
                    if (siteplan != null)
                    {
                        _UnderlayDictionary.Clear();
                    }
                }

                //-----------------------------------------------------------------------
                // Save site plan dimension information
                //-----------------------------------------------------------------------
                if (siteplan != null)
                {
                    // Dimension annotations are the SketchCanvasItem children of the 2D site plan.
                    // All other child types are ignored in this step.
                    List<Data_Structures.SketchCanvasItem> dims = new List<Data_Structures.SketchCanvasItem>();
                    foreach (var child in siteplan.SitePlan2D.Children)
                    {
                        if (child is Data_Structures.SketchCanvasItem)
                        {
                            dims.Add(child as Data_Structures.SketchCanvasItem);
                        }
                    }

                    // With at least one dimension, both the XML and the live list are replaced.
                    // With none, the XML is set to null and the stored list is emptied, so a plan
                    // whose dimensions were all deleted does not keep stale ones.
                    if (dims.Count > 0)
                    {
                        // Save the data and add the XML to the TopViewSiteInformation class
                        //
                        XElement dimensionsXML = new XElement("Dimensions");
                        // This counter always ends equal to dims.Count, because every dimension in
                        // the loop adds exactly one element.
                        int dimCount = 0;
                        foreach (var dim in dims)
                        {
                            // The dimension text is read from the first TextBox among the item's
                            // children. Each SketchCanvasItem must hold at least one TextBox, or
                            // First throws and aborts the save.
                            var textBoxes = dim.Children.Cast<UIElement>().Where(child => child is TextBox).Select(child => child as TextBox);
                            TextBox tb = textBoxes.First();

                            //Convert to PaperDim XML data
                            XElement dimensionXML = new XElement("Dimension",
                                                    new XElement("Pt1", dim.Pt1.ToString()),
                                                    new XElement("Pt2", dim.Pt2.ToString()),
                                                    new XElement("DimText", tb.Text.Trim()),
                                                    new XElement("DimUnits", dim.DimUnits.ToString()),
                                                    new XElement("ScaleFactor", dim.ScaleFactor),
                                                    new XElement("ScaleAmount", dim.ScaleAmount),
                                                    new XElement("LeaderLength", dim.LeaderLength),
                                                    new XElement("LeaderLine1", string.Format("{0},{1},{2},{3}", Math.Round(dim.LeaderLine1.X1, 3), Math.Round(dim.LeaderLine1.Y1, 3), Math.Round(dim.LeaderLine1.X2, 3), Math.Round(dim.LeaderLine1.Y2, 3))),
                                                    new XElement("LeaderLine2", string.Format("{0},{1},{2},{3}", Math.Round(dim.LeaderLine2.X1, 3), Math.Round(dim.LeaderLine2.Y1, 3), Math.Round(dim.LeaderLine2.X2, 3), Math.Round(dim.LeaderLine2.Y2, 3))),
                                                    new XElement("Tag", dim.Tag.ToString()));
                            dimensionsXML.Add(dimensionXML);
                            dimCount++;
                        }

                        if (dimCount > 0)
                        {
                            // Dimensions is assigned the same dims list built above, so the
                            // singleton and this method share that list instance.
                            TopViewSiteInformation.Instance.DimensionsXML = dimensionsXML;
                            TopViewSiteInformation.Instance.Dimensions = dims;
                        }
                    }
                    else
                    {
                        TopViewSiteInformation.Instance.DimensionsXML = null;
                        // Dimensions must already be a non-null list here, because Clear is called
                        // on it directly.
                        TopViewSiteInformation.Instance.Dimensions.Clear();
                    }
                }

                //-----------------------------------------------------------------------
                // Set the generic drawing canvas elements
                //-----------------------------------------------------------------------
                if (siteplan != null)
                {
                    // Both collections are emptied before refilling, so saving twice does not
                    // double every shape. The singleton receives these same collection instances
                    // at the end of the loop.
                    siteplan.DrawingCanvasElements.Clear();
                    siteplan.DrawingCanvasXElements.Clear();

                    // These elements cause duplicate shapes
                    Dictionary<string, System.Windows.Shapes.Line> LineDup = new Dictionary<string, System.Windows.Shapes.Line>();
                    // Each dictionary is keyed by a text form of a shape's geometry and margin.
                    // Shapes with the same key keep only the first copy met, so stacked duplicates
                    // are saved once. The Tag is not part of any key.
                    Dictionary<string, System.Windows.Shapes.Polygon> PolyDup = new Dictionary<string, System.Windows.Shapes.Polygon>();
                    Dictionary<string, System.Windows.Shapes.Ellipse> EllipseDup = new Dictionary<string, System.Windows.Shapes.Ellipse>();
                    Dictionary<string, System.Windows.Shapes.Path> ArcDup = new Dictionary<string, System.Windows.Shapes.Path>();

                    // Save off copies of Shape Annotations and XML elements
                    foreach (UIElement child in siteplan.DrawingCanvas.Children)
                    {
                        // Only Polygon, Line, Ellipse and Path children are saved. Any other
                        // element on DrawingCanvas is skipped.
                        if (child is System.Windows.Shapes.Polygon)
                        {
                            System.Windows.Shapes.Polygon tmpObj = (System.Windows.Shapes.Polygon)child;
                            // The copy gets a fixed black 1-pixel stroke with round caps instead
                            // of the on-canvas styling, so selection or highlight colours are not
                            // carried into the saved set. Clone gives the copy its own point
                            // collection.
                            System.Windows.Shapes.Polygon poly = new System.Windows.Shapes.Polygon()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = new System.Windows.Thickness(tmpObj.Margin.Left, tmpObj.Margin.Top, tmpObj.Margin.Right, tmpObj.Margin.Bottom),
                                Points = tmpObj.Points.Clone(),
                                Tag = tmpObj.Tag
                            };

                            System.Windows.Shapes.Polygon tmpPoly = poly;
                            // The key is the points text, a bar, then the margin text. Two
                            // polygons with identical vertices and margin collapse to one.
                            string PolyID = string.Format("{0}|{1}", tmpPoly.Points.ToString(), tmpPoly.Margin.ToString());

                            if (!PolyDup.ContainsKey(PolyID))
                            {
                                PolyDup.Add(PolyID, tmpPoly);

                                siteplan.DrawingCanvasElements.Add(tmpPoly);

                                // The XML records the source polygon's Tag object and its point
                                // text. No stroke data is written, because every copy is drawn
                                // with the same fixed style.
                                System.Xml.Linq.XElement polyObj = new System.Xml.Linq.XElement("Polygon",
                                                                    new System.Xml.Linq.XElement("ID", tmpObj.Tag),
                                                                    new System.Xml.Linq.XElement("Margin", poly.Margin.ToString()),
                                                                    new System.Xml.Linq.XElement("Points", tmpObj.Points.ToString()));

                                siteplan.DrawingCanvasXElements.Add(polyObj);
                            }
                        }
                        else if (child is System.Windows.Shapes.Line)
                        {
                            System.Windows.Shapes.Line tmpObj = (System.Windows.Shapes.Line)child;
                            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = new System.Windows.Thickness(tmpObj.Margin.Left, tmpObj.Margin.Top, tmpObj.Margin.Right, tmpObj.Margin.Bottom),
                                X1 = tmpObj.X1,
                                Y1 = tmpObj.Y1,
                                X2 = tmpObj.X2,
                                Y2 = tmpObj.Y2,
                                Tag = tmpObj.Tag
                            };

                            System.Windows.Shapes.Line tmpLine = line;
                            // For example, a line from (0,0) to (10,5) with margin 0,0,0,0 gives
                            // the key "0,0,10,5|0,0,0,0". A line with swapped endpoints gives a
                            // different key and is kept as a separate shape.
                            string LineID = string.Format("{0},{1},{2},{3}|{4}", tmpLine.X1, tmpLine.Y1, tmpLine.X2, tmpLine.Y2, tmpLine.Margin.ToString());

                            if (!LineDup.ContainsKey(LineID))
                            {
                                LineDup.Add(LineID, tmpLine);

                                siteplan.DrawingCanvasElements.Add(tmpLine);

                                System.Xml.Linq.XElement lineObj = new System.Xml.Linq.XElement("Line",
                                                                    new System.Xml.Linq.XElement("ID", tmpObj.Tag.ToString()),
                                                                    new System.Xml.Linq.XElement("Margin", tmpLine.Margin.ToString()),
                                                                    new System.Xml.Linq.XElement("X1", tmpLine.X1.ToString()),
                                                                    new System.Xml.Linq.XElement("Y1", tmpLine.Y1.ToString()),
                                                                    new System.Xml.Linq.XElement("X2", tmpLine.X2.ToString()),
                                                                    new System.Xml.Linq.XElement("Y2", tmpLine.Y2.ToString()));

                                siteplan.DrawingCanvasXElements.Add(lineObj);
                            }
                        }
                        else if (child is System.Windows.Shapes.Ellipse)
                        {
                            // The render transform is serialized before the copy is made, because
                            // the serialized form is part of the de-duplication key.
                            System.Windows.Shapes.Ellipse tmpObj = (System.Windows.Shapes.Ellipse)child;

                            // Serialize render transform
                            //
                            System.Xml.Linq.XElement transform = Utilities.Utilities.SerializeRenderTransform(tmpObj.RenderTransform);

                            // Width, Height and the transform are taken from the source so that
                            // rotated or scaled ellipses keep their shape.
                            System.Windows.Shapes.Ellipse ellipse = new System.Windows.Shapes.Ellipse()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = new System.Windows.Thickness(tmpObj.Margin.Left, tmpObj.Margin.Top, tmpObj.Margin.Right, tmpObj.Margin.Bottom),
                                Width = tmpObj.Width,
                                Height = tmpObj.Height,
                                RenderTransform = tmpObj.RenderTransform,
                                Tag = tmpObj.Tag
                            };

                            System.Windows.Shapes.Ellipse tmpEllipse = ellipse;
                            // The key is width, height, margin and transform. Ellipses that differ
                            // just in Tag collapse to the first one met. Example: a 20 by 10
                            // ellipse at margin 5,5,0,0 gives "20,10|5,5,0,0|" then its serialized transform.
                            string EllipseID = string.Format("{0},{1}|{2}|{3}", tmpEllipse.Width, tmpEllipse.Height, tmpEllipse.Margin.ToString(), transform);

                            if (!EllipseDup.ContainsKey(EllipseID))
                            {
                                EllipseDup.Add(EllipseID, tmpEllipse);

                                siteplan.DrawingCanvasElements.Add(tmpEllipse);

                                System.Xml.Linq.XElement ellipseObj = new System.Xml.Linq.XElement("Ellipse",
                                                                    new System.Xml.Linq.XElement("ID", tmpObj.Tag.ToString()),
                                                                    new System.Xml.Linq.XElement("Margin", tmpEllipse.Margin.ToString()),
                                                                    new System.Xml.Linq.XElement("Width", tmpEllipse.Width.ToString()),
                                                                    new System.Xml.Linq.XElement("Height", tmpEllipse.Height.ToString()),
                                                                    new System.Xml.Linq.XElement("Transform", transform));

                                siteplan.DrawingCanvasXElements.Add(ellipseObj);
                            }
                        }
                        else if (child is System.Windows.Shapes.Path)
                        {
                            System.Windows.Shapes.Path tmpObj = (System.Windows.Shapes.Path)child;

                            // A Tag that is a List<object> is read as [0] a string and [1] an
                            // ArcSegment. Such a list needs at least two entries, or the index
                            // throws. Any other Tag leaves the defaults "ARC" and a null segment.
                            string arcID = "ARC";
                            List<object> arcTag = new List<object>();
                            System.Windows.Media.ArcSegment arcArcSegment = null;
                            if (tmpObj.Tag is List<object>)
                            {
                                arcTag = tmpObj.Tag as List<object>;
                                arcID = arcTag[0] as string;
                                arcArcSegment = arcTag[1] as System.Windows.Media.ArcSegment;
                            }

                            // Fill is set to Transparent on the copy, so the arc keeps a fill
                            // brush while showing only its stroke.
                            System.Windows.Shapes.Path arc = new System.Windows.Shapes.Path()
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Margin = new System.Windows.Thickness(tmpObj.Margin.Left, tmpObj.Margin.Top, tmpObj.Margin.Right, tmpObj.Margin.Bottom),
                                RenderTransform = tmpObj.RenderTransform,
                                Tag = tmpObj.Tag
                            };

                            System.Windows.Shapes.Path tmpArc = arc;

                            // Create a PathSegmentCollection and assign some values to its properties.
                            System.Windows.Media.PathFigure figure1 = new System.Windows.Media.PathFigure();
                            // The source Data must be a PathGeometry with at least one figure.
                            // Otherwise Figures is read from null or First throws. Only the first
                            // figure is used.
                            System.Windows.Media.PathFigureCollection myPathFigureCollection1 = (tmpObj.Data as System.Windows.Media.PathGeometry).Figures;
                            figure1.StartPoint = myPathFigureCollection1.First().StartPoint;
                            // The arc end point is taken from the text form of the first figure.
                            // It is split on commas, and the last two pieces are parsed as x and
                            // y. For example, text ending in ",20,5" gives pt1 (20,5). A piece
                            // that fails to parse leaves its coordinate at 0.
                            List<string> tempPts = myPathFigureCollection1.First().ToString().Split(',').ToList();
                            double x1 = 0.0;
                            double.TryParse(tempPts[tempPts.Count - 2], out x1);
                            double y1 = 0.0;
                            double.TryParse(tempPts[tempPts.Count - 1], out y1);
                            System.Windows.Point pt1 = new System.Windows.Point(x1, y1);

                            // if we actually found the arc info, use it
                            System.Windows.Media.ArcSegment arcSegment1 = new System.Windows.Media.ArcSegment() { Point = pt1 };
                            if (arcArcSegment != null)
                            {
                                // When the Tag supplied a segment, that segment replaces the
                                // default. pt1 parsed from the figure text is still used below for
                                // the key and for Pt2.
                                arcSegment1 = arcArcSegment;
                            }

                            // Add the xarcSegment to a myPathSegmentCollection, which is then assigned to the Segments property of figure.
                            System.Windows.Media.PathSegmentCollection myPathSegmentCollection1 = new System.Windows.Media.PathSegmentCollection();
                            myPathSegmentCollection1.Add(arcSegment1);
                            // The copy is given a new geometry of one figure holding a single arc
                            // segment, built from the source start point. Any further figures or
                            // segments in the source path are not carried over.
                            figure1.Segments = myPathSegmentCollection1;
                            // Create a PathFigureCollection and add the path figure to it.
                            System.Windows.Media.PathFigureCollection myPathFigureCollection = new System.Windows.Media.PathFigureCollection();
                            myPathFigureCollection.Add(figure1);
                            System.Windows.Media.PathGeometry myPathGeometry = new System.Windows.Media.PathGeometry();
                            myPathGeometry.Figures = myPathFigureCollection;
                            tmpArc.Data = myPathGeometry;


                            // The key joins start point, end point, size, large-arc flag, sweep
                            // direction and margin. For example, start (0,0), end (20,0), size
                            // 10,10, small arc, Clockwise, margin 0,0,0,0 gives
                            // "0,0,20,0,10,10,No,Clockwise|0,0,0,0". The transform and rotation
                            // angle are not part of the key.
                            string ArcID = string.Format("{0},{1},{2},{3},{4}|{5}",
                                string.Format("{0},{1}", figure1.StartPoint.X, figure1.StartPoint.Y),
                                string.Format("{0},{1}", pt1.X, pt1.Y),
                                arcSegment1.Size.ToString(),
                                arcSegment1.IsLargeArc ? "Yes" : "No",
                                arcSegment1.SweepDirection.ToString(),
                                tmpArc.Margin.ToString());

                            if (!ArcDup.ContainsKey(ArcID))
                            {
                                ArcDup.Add(ArcID, tmpArc);

                                siteplan.DrawingCanvasElements.Add(tmpArc);

                                //Serialize arc render transform
                                //
                                System.Xml.Linq.XElement arcTransform = Utilities.Utilities.SerializeRenderTransform(tmpObj.RenderTransform);
                                // A transform that serializes to null is written as an empty
                                // Transform element.
                                string arctransform = string.Empty;
                                if (arcTransform != null) arctransform = arcTransform.ToString();

                                System.Xml.Linq.XElement arcObj = new System.Xml.Linq.XElement("Arc",
                                                                    new System.Xml.Linq.XElement("ID", "ARC"),
                                                                    new System.Xml.Linq.XElement("Margin", tmpArc.Margin.ToString()),
                                                                    new System.Xml.Linq.XElement("Pt1", string.Format("{0},{1}", figure1.StartPoint.X, figure1.StartPoint.Y)),
                                                                    new System.Xml.Linq.XElement("Pt2", string.Format("{0},{1}", pt1.X, pt1.Y)),
                                                                    new System.Xml.Linq.XElement("Size", arcSegment1.Size.ToString()),
                                                                    new System.Xml.Linq.XElement("IsLargeArc", arcSegment1.IsLargeArc ? "Yes" : "No"),
                                                                    new System.Xml.Linq.XElement("SweepDirection", arcSegment1.SweepDirection.ToString()),
                                                                    new System.Xml.Linq.XElement("RotationAngle", arcSegment1.RotationAngle),
                                                                    new System.Xml.Linq.XElement("Transform", arctransform));

                                siteplan.DrawingCanvasXElements.Add(arcObj);
                            }
                        }
                    }

                    // The singleton is given the site plan's own collections, not copies, so later
                    // changes to either side are seen by both.
                    TopViewSiteInformation.Instance.DrawingCanvasElements = siteplan.DrawingCanvasElements;
                    TopViewSiteInformation.Instance.DrawingCanvasXElements = siteplan.DrawingCanvasXElements;
                }


                //-----------------------------------------------------------------------
                // Save the 3D Views and other data
                //-----------------------------------------------------------------------
                if (siteplan != null)
                {
                    // Only ViewInformation items are written. Each Name is written at most once,
                    // and fixed views are left out, so the XML holds just the distinct custom
                    // views.
                    XElement SitePlan3DViews = new XElement("SitePlan3DViews");
                    List<string> addedViews = new List<string>();
                    foreach (var cmbViewItem in siteplan.cmbViews.Items)
                    {
                        if (cmbViewItem is Data_Structures.ViewInformation && !addedViews.Contains((cmbViewItem as Data_Structures.ViewInformation).Name) && !(cmbViewItem as Data_Structures.ViewInformation).IsFixedView)
                        {
                            SitePlan3DViews.Add((cmbViewItem as Data_Structures.ViewInformation).Save());
                            addedViews.Add((cmbViewItem as Data_Structures.ViewInformation).Name);
                        }
                    }

                    //Save off ViewList for external display
                    TopViewSiteInformation.Instance.SitePlan3DViews = siteplan.ViewList.ToList();

                    // The display flags below are only ever set to true here. A flag already true
                    // in the singleton stays true even if the plan no longer shows that layer.
                    TopViewSiteInformation.Instance.SitePlan3DViewsXML = SitePlan3DViews;
                    // ShowingAllMarkings turns on both the drawing-canvas and use-zone flags.
                    // Otherwise each flag follows its own switch.
                    if (siteplan.ShowingAllMarkings)
                    {
                        TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;
                        TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;
                    }
                    else
                    {
                        if (siteplan.ShowingDC3D) TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;
                        if (siteplan.ShowingUseZone) TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;
                    }
                    if (siteplan.ShowingUnderlay3D) TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay = true;
                }

                //-----------------------------------------------------------------------
                // Update 3D preview switch view
                //-----------------------------------------------------------------------
                if (siteplan != null)
                {
                    // In the 3D snapshot step below, SwitchMode is called when the viewport is
                    // collapsed and again when it is visible, so it is used as a toggle. Calling
                    // it here while the 3D viewport is visible puts the plan into the 2D view
                    // before the 2D snapshots are taken.
                    if (siteplan.SitePlanViewport3D.Visibility == Visibility.Visible) siteplan.SwitchMode(siteplan);
                }

                //---------------------------------------------------------------------------
                // Save Footing Points
                //---------------------------------------------------------------------------
                int FPCount = 0;
                if (sitefootingplan != null)
                {
                    // The footing table data is refreshed first, so the dictionary read below
                    // reflects the current plan.
                    sitefootingplan.UpdateFootingTableData(sitefootingplan.SitePlan2D);
                    FPCount = 0;
                    // FootingCount is the total number of footing points across all components.
                    // For example, two components with 3 and 4 points give 7.
                    foreach (System.Collections.Generic.KeyValuePair<Data_Structures.Component2D, List<Data_Structures.FootingPoint>> item in sitefootingplan.FootingPointsDictionary)
                    {
                        FPCount += item.Value.Count();
                    }

                    TopViewSiteInformation.Instance.FootingCount = FPCount;

                    //Output Footing Information for external use
                    XElement footingTableData = new XElement("FootingTableData");
                    // The table layout attributes come from the singleton's MOT and MLT settings.
                    // FootingCount is written after being set just above, so it matches this save.
                    footingTableData.SetAttributeValue("MOT_Margin", TopViewSiteInformation.Instance.MOTMargin.ToString());
                    footingTableData.SetAttributeValue("MOT_FontSize", TopViewSiteInformation.Instance.MOTFontSize.ToString());
                    footingTableData.SetAttributeValue("MOT_LabelFontSize", TopViewSiteInformation.Instance.MOTLabelFontSize.ToString());
                    footingTableData.SetAttributeValue("MLT_Margin", TopViewSiteInformation.Instance.MLTMargin.ToString());
                    footingTableData.SetAttributeValue("MOT_Columns", TopViewSiteInformation.Instance.MOTColumns.ToString());
                    footingTableData.SetAttributeValue("MOT_Rows", TopViewSiteInformation.Instance.MOTRows.ToString());
                    footingTableData.SetAttributeValue("FootingCount", TopViewSiteInformation.Instance.FootingCount.ToString());
                    XElementsToAdd.Add("FootingTableData", footingTableData);
                }

                //---------------------------------------------------------------------------------------
                // Create a copy of the Site Plan and Memory Footprint Tables to use for the Print Preview
                // if we are in Design Mode
                //
                //---------------------------------------------------------------------------------------
                if (!_OutputMode)
                {
                    // The capture order follows the button caption. With "Show Footings" the 2D
                    // plan is captured before the footing image; with "Hide Footings" the footing
                    // image comes first. ShowFootingsAndFootingTables(false) runs after each
                    // capture. A caption matching neither text takes no design-mode snapshot.
                    if (ShowFootingsBtn.Content.ToString() == "Show Footings")
                    {
                        // Site Plan
                        if (siteplan != null)
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, PaperSize);
                        else
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, SitePlan2D, UnderlayCanvas, DrawingCanvas, SelectionBorder, true, PaperSize);
                        // Called after each capture. The argument false is passed every time, so
                        // the same call ends both branches.
                        ShowFootingsAndFootingTables(false);

                        // MOT
                        if (sitefootingplan != null)
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, sitefootingplan.UnderlayCanvas, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, PaperSizeFooting);
                        else
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, SitePlan2D, UnderlayCanvas, DrawingCanvas, MOTSelectionBorder, true, PaperSizeFooting);
                        ShowFootingsAndFootingTables(false);
                    }
                    else if (ShowFootingsBtn.Content.ToString() == "Hide Footings")
                    {
                        // MOT
                        if (sitefootingplan != null)
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, sitefootingplan.UnderlayCanvas, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, PaperSizeFooting);
                        else
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, SitePlan2D, UnderlayCanvas, DrawingCanvas, MOTSelectionBorder, true, PaperSizeFooting);
                        ShowFootingsAndFootingTables(false);

                        // Site Plan
                        if (siteplan != null)
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, PaperSize);
                        else
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, SitePlan2D, UnderlayCanvas, DrawingCanvas, SelectionBorder, true, PaperSize);
                        ShowFootingsAndFootingTables(false);
                    }
                }
                else
                {
                    // In output mode there is no fallback to this window's canvases: a missing
                    // plan simply gets no new image.
                    if (siteplan != null)
                        TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, PaperSize);

                    if (sitefootingplan != null)
                    {
                        // In output mode the footing image is captured with null for the underlay
                        // canvas, so underlays are not passed to the snapshot.
                        TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, null, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, PaperSizeFooting);
                    }
                }

                //-----------------------------------------------------------------------
                // Take a snapshot of the 3D Viewport
                // This is only needed for report generator can be collected on demand in Output Mode
                //-----------------------------------------------------------------------
                if (!_OutputMode && TopViewSiteInformation.Instance.SitePlanImage3D == null)
                {
                    // The site plan takes precedence. The footing plan's viewport is captured only
                    // when no site plan was given.
                    if (siteplan != null)
                    {
                        // The 3D viewport is toggled visible before capture, then toggled back
                        // afterwards if it is still visible, so the plan returns to the 2D view.
                        if (siteplan.SitePlanViewport3D.Visibility == Visibility.Collapsed) siteplan.SwitchMode(siteplan);
                        // The capture is queued at ContextIdle, so pending dispatcher work at
                        // higher priority, such as layout and rendering after the mode switch, is
                        // handled before the viewport is captured. Invoke waits for the capture
                        // before the mode is switched back.
                        Dispatcher.Invoke(() =>
                        {
                            var (dpiFactor, Factor) = siteplan.GetDPIandScale();
                            siteplan.Canvas3DSnapShot(siteplan.SitePlanViewport3D, dpiFactor, Factor, false);
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                        if (siteplan.SitePlanViewport3D.Visibility == Visibility.Visible) siteplan.SwitchMode(siteplan);
                    }
                    else if (sitefootingplan != null)
                    {
                        if (sitefootingplan.SitePlanViewport3D.Visibility == Visibility.Collapsed) sitefootingplan.SwitchMode(sitefootingplan);

                        // Same capture sequence as for the site plan, applied to the footing
                        // plan's viewport.
                        Dispatcher.Invoke(() =>
                        {
                            var (dpiFactor, Factor) = sitefootingplan.GetDPIandScale();
                            sitefootingplan.Canvas3DSnapShot(sitefootingplan.SitePlanViewport3D, dpiFactor, Factor, false);
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                        if (sitefootingplan.SitePlanViewport3D.Visibility == Visibility.Visible) sitefootingplan.SwitchMode(sitefootingplan);
                    }
                }
                
                //---------------------------------------------------------------------------------------
                // Save ADA Counts
                //---------------------------------------------------------------------------------------
                ADACountsType calcCounts = new ADACountsType();
                // With auto-calculation on, the counts are rebuilt from every design tab.
                // Otherwise the stored site-plan counts are used unchanged.
                if (_MainWindow.AutoCalcSitePlanCounts)
                {
                    foreach (var tabItem in _MainWindow.tabControl.Items)
                    {
                        if (tabItem is DesignTab)
                        {
                            DesignTab tempTab = tabItem as DesignTab;
                            // Tabs with an empty DesignPanel add nothing to the counts.
                            if (tempTab.DesignPanel.Children.Count == 0)
                            {
                                continue;
                            }
                            // Each category adds the tab's base count plus its matching O-prefixed
                            // count. For example, EC 2 and OEC 1 on one tab and EC 3 on another
                            // give EC 6.
                            calcCounts.EC += tempTab.KCD_Data.ADA_Counts.EC + tempTab.KCD_Data.ADA_Counts.OEC;
                            calcCounts.AC += tempTab.KCD_Data.ADA_Counts.AC + tempTab.KCD_Data.ADA_Counts.OAC;
                            calcCounts.RC += tempTab.KCD_Data.ADA_Counts.RC + tempTab.KCD_Data.ADA_Counts.ORC;
                            calcCounts.GC += tempTab.KCD_Data.ADA_Counts.GC + tempTab.KCD_Data.ADA_Counts.OGC;
                            // TC is the only total that takes just the O-prefixed value, OTC, with
                            // no base term.
                            calcCounts.TC += tempTab.KCD_Data.ADA_Counts.OTC;
                        }
                    }

                    // Recalculate Totals
                    calcCounts.RAC = Utilities.Utilities.GetReqAccessibleEvents(calcCounts.EC);
                    // The required totals are derived from the summed counts. UI is not assigned
                    // in this method, so it keeps the value the ADACountsType constructor gave it.
                    calcCounts.RRC = Utilities.Utilities.GetReqRampAccessibleEvents(calcCounts.EC);
                    calcCounts.RGC = Utilities.Utilities.GetReqGroundEvents(calcCounts.EC, calcCounts.RC, calcCounts.UI);
                    calcCounts.RTC = Utilities.Utilities.GetReqGroundTypes(calcCounts.EC, calcCounts.RC, calcCounts.UI);

                    // Only the five summed counts go into the singleton. The derived required
                    // totals stay in calcCounts.
                    TopViewSiteInformation.Instance.ElevatedEventCount = calcCounts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = calcCounts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = calcCounts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = calcCounts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = calcCounts.TC;
                }
                else
                {
                    // calcCounts takes the _SP_ADA_Counts field, while the singleton values are
                    // read through SP_ADA_Counts.
                    calcCounts = _SP_ADA_Counts;
                    TopViewSiteInformation.Instance.ElevatedEventCount = SP_ADA_Counts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = SP_ADA_Counts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = SP_ADA_Counts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = SP_ADA_Counts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = SP_ADA_Counts.TC;
                }

                //---------------------------------------------------------------------------------------
                // Save Site Component bubble positions
                //
                //---------------------------------------------------------------------------------------
                foreach (var siteComp in TopViewSiteInformation.Instance.TopViewSiteComponents)
                {
                    List<Data_Structures.UseZone> tempUseZone = new List<Data_Structures.UseZone>();
                    // The project setting chooses which standard's use zones are read, ASTM or
                    // CSA.
                    if (Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        tempUseZone = siteComp.AssociatedDesignTab.DesignPanel.GetSelectUseZones("ASTM", false);
                    else
                        tempUseZone = siteComp.AssociatedDesignTab.DesignPanel.GetSelectUseZones("CSA", false);

                    Rect uzRect;
                    // When there is no use zone or the first one has no geometry, the bounding box
                    // falls back to the tab viewport's extents. X and Z are used because the box
                    // describes the top view. For example, extents at X 1, Z 2 with sizes 5 and 8
                    // give Rect(1,2,5,8).
                    if (tempUseZone.Count == 0 || tempUseZone[0].Path.Data == null)
                    {
                        uzRect = new Rect (siteComp.AssociatedDesignTab._quavivanViewport3D.Extents.X,
                                           siteComp.AssociatedDesignTab._quavivanViewport3D.Extents.Z,
                                           siteComp.AssociatedDesignTab._quavivanViewport3D.Extents.SizeX,
                                           siteComp.AssociatedDesignTab._quavivanViewport3D.Extents.SizeZ);

                    }
                    else
                    {
                        // Only the first use zone's path bounds are used, even when several are
                        // returned.
                        uzRect = tempUseZone[0].Path.Data.Bounds;
                    }


                    System.Windows.Controls.Canvas BubbleCanvas = Utilities.Utilities.FindParent<System.Windows.Controls.Canvas>(siteComp.Component);
                    // The position, insertion point, rotation, render-transform matrix and
                    // bounding box are stored as one element per component.
                    XElement siteCompXML = new XElement("TopViewSiteComponent",
                        new XElement("PositionPoint", new XAttribute("X", siteComp.Component.Position.X), new XAttribute("Y", siteComp.Component.Position.Y)),
                        new XElement("InsertionPoint", new XAttribute("X", siteComp.Component.InsertionPoint.X), new XAttribute("Y", siteComp.Component.InsertionPoint.Y)),
                        new XElement("Rotation", siteComp.Component.Rotation),
                        new XElement("Transform", siteComp.Component.RenderTransform.Value.ToString()),
                        new XElement("BoundingBox", new XAttribute("X", uzRect.X), new XAttribute("Y", uzRect.Y), new XAttribute("Width", uzRect.Width), new XAttribute("Height", uzRect.Height)));

                    if (siteComp.AssociatedDesignTab.TopViewSiteComponentElement != null)
                        siteComp.AssociatedDesignTab.TopViewSiteComponentElement = null;

                    // The element is stored on the component's design tab, replacing any element a
                    // previous save left there.
                    siteComp.AssociatedDesignTab.TopViewSiteComponentElement = siteCompXML;
                }

                //---------------------------------------------------------------------------------------
                // Create Generic UIElement List and move over any text boxes
                //---------------------------------------------------------------------------------------
                Exception uiSaveError = null;
                try
                {
                    // Any exception in this block is held. Entries merged before the failure
                    // stay in OutputKCDInformation and later ones are lost. The dimension update
                    // and the context-menu rebuild after the block still run, and the exception
                    // is then rethrown to the caller.
                    XElement UIElements = new XElement("UIElements");

                    // Built inside the try block so that a failure while reading combo boxes or
                    // borders is held like any other exception here.
                    XElement pri;
                    if (siteplan != null)
                    {
                        foreach (UIElement element in siteplan.SitePlan2D.Children)
                        {
                            // QuavivanTextBox is tested first. Because the plain TextBox test is
                            // an else-if, a QuavivanTextBox never takes that branch in this loop.
                            if (element is Utilities.QuavivanTextBox)
                            {
                                Utilities.QuavivanTextBox tb = element as Utilities.QuavivanTextBox;

                                // Clear context menus
                                // context menus cause problems
                                //
                                if (ResetContextMenues)
                                    tb.ContextMenu = null;

                                // serialize the text box
                                String xamlUIElement = System.Windows.Markup.XamlWriter.Save(element);
                                // The whole XAML text of the control is stored in the
                                // ControlDescription attribute. Extra placement data is then
                                // appended as child elements.
                                StringReader strReaderUIElement = new StringReader(xamlUIElement);
                                System.Xml.Linq.XElement TBDATA = new System.Xml.Linq.XElement("UIElement", (new System.Xml.Linq.XAttribute("ControlDescription", strReaderUIElement.ReadToEnd())));

                                System.Xml.Linq.XElement OriginalBasePt = new System.Xml.Linq.XElement("OriginalBasePoint", new System.Xml.Linq.XAttribute("X", tb.OriginalBasePoint.X.ToString()),
                                                                                                    new System.Xml.Linq.XAttribute("Y", tb.OriginalBasePoint.Y.ToString()));
                                TBDATA.Add(OriginalBasePt);
                                System.Xml.Linq.XElement DependentComp = new System.Xml.Linq.XElement("DependentComponent", tb.DependentComponent);
                                TBDATA.Add(DependentComp);

                                System.Xml.Linq.XElement TextBoxSize = new System.Xml.Linq.XElement("TextBoxSize",
                                    new System.Xml.Linq.XAttribute("Left", tb.TextBoxSize.Left),
                                    new System.Xml.Linq.XAttribute("Top", tb.TextBoxSize.Top),
                                    new System.Xml.Linq.XAttribute("Height", tb.TextBoxSize.Height),
                                    new System.Xml.Linq.XAttribute("Width", tb.TextBoxSize.Width));
                                TBDATA.Add(TextBoxSize);

                                // Leader points are written only when both the leader and its
                                // arrow exist. Text boxes without them have no LeaderPoints
                                // element.
                                if (tb.Leader != null && tb.Leader.Arrow != null)
                                {
                                    System.Xml.Linq.XElement LeaderPoints = new System.Xml.Linq.XElement("LeaderPoints");

                                    // Set up new one
                                    LeaderPoints.SetAttributeValue("BasePointX", tb.Leader.BasePoint.X.ToString());
                                    LeaderPoints.SetAttributeValue("BasePointY", tb.Leader.BasePoint.Y.ToString());

                                    LeaderPoints.SetAttributeValue("ArrowPointX", tb.Leader.ArrowPoint.X.ToString());
                                    LeaderPoints.SetAttributeValue("ArrowPointY", tb.Leader.ArrowPoint.Y.ToString());

                                    TBDATA.Add(LeaderPoints);
                                }

                                UIElements.Add(TBDATA);
                            }
                            else if (element is System.Windows.Controls.TextBox)
                            {
                                // Plain text boxes go through the same context-menu clearing
                                // before serialization as the QuavivanTextBox branch above.
                                System.Windows.Controls.TextBox tb = element as System.Windows.Controls.TextBox;

                                // Clear context menus
                                // context menus cause problems
                                //
                                if (ResetContextMenues)
                                    tb.ContextMenu = null;

                                // Can't edit these text boxes
                                if ((tb.Tag == null) || (tb.Tag != null && tb.Tag.ToString() != "POST" && tb.Tag.ToString() != "BUBBLETEXTBOX"))
                                {
                                    // Here TBDATA is a child of the UIElement element and records
                                    // only Layer from _Level. QuavivanTextBox entries are
                                    // UIElement elements with OriginalBasePoint,
                                    // DependentComponent, TextBoxSize and LeaderPoints children
                                    // instead.
                                    System.Xml.Linq.XElement TBDATA = new System.Xml.Linq.XElement("TBDATA", (new System.Xml.Linq.XAttribute("Layer", _Level)));

                                    // Text boxes tagged POST or BUBBLETEXTBOX are left out. A null
                                    // Tag counts as editable and is saved.
                                    String xamlUIElement = System.Windows.Markup.XamlWriter.Save(element);
                                    StringReader strReaderUIElement = new StringReader(xamlUIElement);
                                    System.Xml.Linq.XElement UIElement = new System.Xml.Linq.XElement("UIElement", (new System.Xml.Linq.XAttribute("ControlDescription", strReaderUIElement.ReadToEnd())));

                                    UIElement.Add(TBDATA);
                                    UIElements.Add(UIElement);
                                }
                            }
                        }
                    }

                    //----------------------------------------------------------------------
                    // Now add some critical information about the print area
                    //----------------------------------------------------------------------
                    if (siteplan != null)
                    {
                        XElement SitePlanPrintInformation = new XElement("SitePlanPrintAreaInformation");
                        // Unlike the paper-size step at the top, these attributes record each
                        // ComboBoxItem's Content, its display text, rather than its Tag.
                        SitePlanPrintInformation.SetAttributeValue("PaperSize2D", (siteplan.PaperSize2DCb.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PaperSize3D", ((siteplan as SitePlan3D).PaperSize3DCb.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString());
                        // The print area is described by SelectionBorder's size and its four
                        // margins.
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_Width", siteplan.SelectionBorder.Width.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_Height", siteplan.SelectionBorder.Height.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_MarginLeft", siteplan.SelectionBorder.Margin.Left.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_MarginTop", siteplan.SelectionBorder.Margin.Top.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_MarginRight", siteplan.SelectionBorder.Margin.Right.ToString());
                        SitePlanPrintInformation.SetAttributeValue("PrintArea_MarginBottom", siteplan.SelectionBorder.Margin.Bottom.ToString());
                        XElementsToAdd.Add("SitePlanPrintAreaInformation", SitePlanPrintInformation);
                    }


                    //Populate MOTSelelctionBorder in site plan if it is not active
                    pri = new XElement("SitePlanMOTPrintAreaInformation");
                    // The footing print area comes from the footing plan when one is given.
                    // Otherwise siteplan's MOT border is used, and the early return guarantees
                    // siteplan is non-null in that branch.
                    if (sitefootingplan != null)
                    {
                        pri.SetAttributeValue("PaperSizeFooting", (sitefootingplan.MOTPaperSize2DCb.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString());
                        pri.SetAttributeValue("PrintArea_Width", sitefootingplan.MOTSelectionBorder.Width.ToString());
                        pri.SetAttributeValue("PrintArea_Height", sitefootingplan.MOTSelectionBorder.Height.ToString());
                        pri.SetAttributeValue("PrintArea_MarginLeft", sitefootingplan.MOTSelectionBorder.Margin.Left.ToString());
                        pri.SetAttributeValue("PrintArea_MarginTop", sitefootingplan.MOTSelectionBorder.Margin.Top.ToString());
                        pri.SetAttributeValue("PrintArea_MarginRight", sitefootingplan.MOTSelectionBorder.Margin.Right.ToString());
                        pri.SetAttributeValue("PrintArea_MarginBottom", sitefootingplan.MOTSelectionBorder.Margin.Bottom.ToString());
                    }
                    else
                    {
                        pri.SetAttributeValue("PaperSizeFooting", (siteplan.MOTPaperSize2DCb.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString());
                        pri.SetAttributeValue("PrintArea_Width", siteplan.MOTSelectionBorder.Width.ToString());
                        pri.SetAttributeValue("PrintArea_Height", siteplan.MOTSelectionBorder.Height.ToString());
                        pri.SetAttributeValue("PrintArea_MarginLeft", siteplan.MOTSelectionBorder.Margin.Left.ToString());
                        pri.SetAttributeValue("PrintArea_MarginTop", siteplan.MOTSelectionBorder.Margin.Top.ToString());
                        pri.SetAttributeValue("PrintArea_MarginRight", siteplan.MOTSelectionBorder.Margin.Right.ToString());
                        pri.SetAttributeValue("PrintArea_MarginBottom", siteplan.MOTSelectionBorder.Margin.Bottom.ToString());
                    }
                    // The MOT and MT margins are always taken from the singleton, whichever plan
                    // supplied the print area.
                    pri.SetAttributeValue("MOT_MarginLeft", TopViewSiteInformation.Instance.MOTMargin.Left.ToString());
                    pri.SetAttributeValue("MOT_MarginRight", TopViewSiteInformation.Instance.MOTMargin.Right.ToString());
                    pri.SetAttributeValue("MOT_MarginTop", TopViewSiteInformation.Instance.MOTMargin.Top.ToString());
                    pri.SetAttributeValue("MOT_MarginBottom", TopViewSiteInformation.Instance.MOTMargin.Bottom.ToString());
                    pri.SetAttributeValue("MT_MarginLeft", TopViewSiteInformation.Instance.MLTMargin.Left.ToString());
                    pri.SetAttributeValue("MT_MarginRight", TopViewSiteInformation.Instance.MLTMargin.Right.ToString());
                    pri.SetAttributeValue("MT_MarginTop", TopViewSiteInformation.Instance.MLTMargin.Top.ToString());
                    pri.SetAttributeValue("MT_MarginBottom", TopViewSiteInformation.Instance.MLTMargin.Bottom.ToString());
                    XElementsToAdd.Add("SitePlanMOTPrintAreaInformation", pri);

                    // The UIElements block is merged only when there was a site plan to read text
                    // boxes from. Otherwise any UIElements element already in the output stays as
                    // it is.
                    if (siteplan != null)
                    {
                        XElementsToAdd.Add("UIElements", UIElements);
                    }

                    // Each collected block replaces the element of the same name in
                    // OutputKCDInformation.
                    foreach (var XElementToAdd in XElementsToAdd)
                    {
                        // A found element is removed by name and the new one is appended, so
                        // replaced blocks move to the end of OutputKCDInformation.
                        XElement FoundElement = FindElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, XElementToAdd.Key);
                        if (FoundElement != null)
                        {
                            // Remove old and insert new
                            RemoveElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, XElementToAdd.Key);
                            TopViewSiteInformation.Instance.OutputKCDInformation.Add(XElementToAdd.Value);
                        }
                        else
                        {
                            // When OutputKCDInformation is null, blocks with no existing match are
                            // dropped.
                            if (TopViewSiteInformation.Instance.OutputKCDInformation != null)
                                TopViewSiteInformation.Instance.OutputKCDInformation.Add(XElementToAdd.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is held so that the dimension update and the context-menu
                    // rebuild below still run before it is rethrown.
                    uiSaveError = ex;
                }

                //-----------------------------------------------------------------------
                // Update site dimensions
                //-----------------------------------------------------------------------
                UpdateSiteDimensions(true);

                //-----------------------------------------------------------------------
                // Recreate context menus for text boxes
                //-----------------------------------------------------------------------
                if (ResetContextMenues)
                {
                    // Runs after UpdateSiteDimensions, whether or not the try block failed, so
                    // text boxes get their menus back after serialization. Here the TextBox test
                    // comes before the QuavivanTextBox test; an element matching both tests takes
                    // the first branch.
                    if (siteplan != null)
                    {
                        foreach (UIElement element in siteplan.SitePlan2D.Children)
                        {
                            if (element is System.Windows.Controls.TextBox)
                            {
                                System.Windows.Controls.TextBox tb = element as System.Windows.Controls.TextBox;
                                CreateTextBoxContextMenu(tb);
                            }
                            else if (element is Utilities.QuavivanTextBox)
                            {
                                Utilities.QuavivanTextBox tb = element as Utilities.QuavivanTextBox;
                                CreateQuavivanContextMenu(tb);
                            }
                        }
                    }
                }

                // ExceptionDispatchInfo rethrows the held exception with its original stack trace,
                // so the caller of Dispatcher.Invoke sees the first failure, not a new exception
                // raised at this point.
                if (uiSaveError != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(uiSaveError).Throw();
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
    }
}
