/*
 * Collects the current state of a site plan window and, when given, a footing plan window into the
 * TopViewSiteInformation singleton, then merges the resulting XML fragments into its
 * OutputKCDInformation element. After each plan's selections and TEMP/FINAL canvas elements are
 * cleared, everything else runs inside one dispatcher call: paper sizes, underlays, dimensions,
 * deduplicated drawing shapes, 3D views, footing table data, snapshots, event counts and
 * per-component placement XML. Fragments are gathered in a dictionary keyed by element name and
 * replace same-named children of the output element. Context menus are removed before XAML
 * serialization and rebuilt afterwards.
 */
using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using Path = System.Windows.Shapes.Path;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesigner.Utilities;
using System.ComponentModel;
using System.IO;
using System.Windows.Markup;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Output the SitePlan to new xml-kcd output (DOES NOT SAVE THE FILE)
        /// </summary>
        private void SaveSitePlan2D3D_Output(SitePlan siteplan, SitePlan sitefootingplan)
        {
            //For output we are resetting the context menues on the UI items becuase it creates problem when we open them
            bool ResetContextMenues = true;
            // Holds whole fragments keyed by their XML element name. The merge near the end
            // replaces any same-named child of OutputKCDInformation with each value.
            // Dictionary.Add throws on a duplicate key, so each name may be added only once per
            // call.
            Dictionary<string, XElement> XElementsToAdd = new Dictionary<string, XElement>();

            //Save the user origin
            TopViewSiteInformation.Instance.UserOriginFootingPoint = UserOriginFootingPoint;

            // The origin values are stored before the null check below, so they are written even
            // when both plans are null and the method returns without saving anything else.
            TopViewSiteInformation.Instance.UserOriginPoint = _UserOriginPoint;
            TopViewSiteInformation.Instance.UserOriginPointXY = _UserOriginPointXY;
            // When there is no footing origin point, the structure name is stored as an empty
            // string rather than null.
            TopViewSiteInformation.Instance.OriginStructureName = UserOriginFootingPoint != null ? UserOriginFootingPoint.Structure2D.Name : "";

            //If both are null then exit
            if (siteplan == null && sitefootingplan == null)
                return;

            // The main plan is cleaned before its canvases are read. Selection is cleared,
            // elements tagged TEMP and FINAL are removed from the drawing canvas, and its drawing
            // tools are disabled.
            if (siteplan != null)
            {
                UnselectAllObjects(siteplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(siteplan.DrawingCanvas);
                RemoveTempElements("TEMP", siteplan.DrawingCanvas);
                RemoveTempElements("FINAL", siteplan.DrawingCanvas);
                DisabledDrawingCanvasTools(siteplan);
            }

            // The footing plan gets the same cleanup as the main plan, on its own canvases. Either
            // plan can be null independently.
            if (sitefootingplan != null)
            {
                UnselectAllObjects(sitefootingplan.SitePlan2D);
                UnSelectAllDrawingCanvasItems(sitefootingplan.DrawingCanvas);
                RemoveTempElements("TEMP", sitefootingplan.DrawingCanvas);
                RemoveTempElements("FINAL", sitefootingplan.DrawingCanvas);
                DisabledDrawingCanvasTools(sitefootingplan);
            }

            // Invoke blocks until the delegate has run on this window's dispatcher at ContextIdle
            // priority. Work already queued at higher priorities, such as layout and rendering, is
            // processed before any canvas is read or captured.
            this.Dispatcher.Invoke(() =>
            {
                HideDevMarkings();

                if (siteplan != null)
                {
                    // Both combo boxes need a selection. A SelectedIndex of -1 makes the indexer
                    // throw. The runtime values come from each item's Tag, while the print-area
                    // XML further down records the item's Content instead.
                    TopViewSiteInformation.Instance.PaperSize2D = (siteplan.PaperSize2DCb.Items[siteplan.PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                    TopViewSiteInformation.Instance.PaperSize3D = (siteplan.PaperSize3DCb.Items[siteplan.PaperSize3DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                }
                // The footing paper size always mirrors the 2D size. With no main plan, it copies
                // whatever PaperSize2D already held from earlier.
                TopViewSiteInformation.Instance.PaperSizeFootings = TopViewSiteInformation.Instance.PaperSize2D;

                // These local copies are passed as paper-size arguments to every snapshot call
                // further down.
                string ps2d = TopViewSiteInformation.Instance.PaperSize2D;
                string ps3d = TopViewSiteInformation.Instance.PaperSize3D;
                string psfootings = TopViewSiteInformation.Instance.PaperSizeFootings;

                //Save the underlay collection to the Top Vie SITE COmponent data which is static and singleton
                if (siteplan != null && siteplan.UnderlayCanvas.Children.Count > 0)
                {
                    // Underlays are saved only when the main plan's underlay canvas has at least
                    // one child.
                    SaveUnderlays(siteplan, PDU.Instance.UnderlayDictionary);
                }
                else
                {
                    //Don't let us add emphy ones
                    if (siteplan != null)
                    {
                        // This clears this window's _UnderlayDictionary, not one on the siteplan
                        // argument. It runs only when a main plan was supplied and its underlay
                        // canvas is empty.
                        _UnderlayDictionary.Clear();
                    }
                }
               
                //Save the dimensions
                if (siteplan != null)
                {
                    // Every SketchCanvasItem child of the 2D canvas is gathered here. Nothing in
                    // this method removes them from the canvas; the list is serialized and then
                    // stored as the live dimension list.
                    List<SketchCanvasItem> sketchCanvasItemsToDelete = new List<SketchCanvasItem>();
                    foreach (object skci in siteplan.SitePlan2D.Children)
                    {
                        if (skci is SketchCanvasItem)
                        {
                            sketchCanvasItemsToDelete.Add(skci as SketchCanvasItem);
                        }
                    }

                    if (sketchCanvasItemsToDelete.Count > 0)
                    {
                        XElement xmlDimensions = new XElement("Dimensions");
                        int dimCount = 0;
                        foreach (SketchCanvasItem sketchCanvasItem in sketchCanvasItemsToDelete)
                        {
                            IEnumerable<TextBox> textBoxesFind = from child in sketchCanvasItem.Children.Cast<UIElement>()
                                                                 where child is TextBox
                                                                 select child as TextBox;

                            // Each SketchCanvasItem must contain at least one TextBox child, or
                            // First throws. That throw happens outside the later try block, so it
                            // leaves the whole dispatcher call.
                            TextBox firstTBF = textBoxesFind.First();

                            // The leader line coordinates are rounded to three decimals while the
                            // end points are not. For example, an X1 of 12.34567 is written as
                            // 12.346. The text is trimmed of surrounding whitespace.
                            XElement dimension =
                                                new XElement("Dimension",
                                                new XElement("Pt1", sketchCanvasItem.Pt1.ToString()),
                                                new XElement("Pt2", sketchCanvasItem.Pt2.ToString()),
                                                new XElement("DimText", firstTBF.Text.Trim()),
                                                new XElement("DimUnits", sketchCanvasItem.DimUnits.ToString()),
                                                new XElement("ScaleFactor", sketchCanvasItem.ScaleFactor),
                                                new XElement("ScaleAmount", sketchCanvasItem.ScaleAmount),
                                                new XElement("LeaderLength", sketchCanvasItem.LeaderLength),
                                                new XElement("LeaderLine1", string.Format("{0},{1},{2},{3}", Math.Round(sketchCanvasItem.LeaderLine1.X1, 3), Math.Round(sketchCanvasItem.LeaderLine1.Y1, 3), Math.Round(sketchCanvasItem.LeaderLine1.X2, 3), Math.Round(sketchCanvasItem.LeaderLine1.Y2, 3))),
                                                new XElement("LeaderLine2", string.Format("{0},{1},{2},{3}", Math.Round(sketchCanvasItem.LeaderLine2.X1, 3), Math.Round(sketchCanvasItem.LeaderLine2.Y1, 3), Math.Round(sketchCanvasItem.LeaderLine2.X2, 3), Math.Round(sketchCanvasItem.LeaderLine2.Y2, 3))),
                                                new XElement("Tag", sketchCanvasItem.Tag.ToString()));

                            xmlDimensions.Add(dimension);
                            dimCount++;
                        }

                        if (dimCount > 0)
                        {
                            // The XML and the live SketchCanvasItem list are stored together, so
                            // both always describe the same set of dimensions.
                            TopViewSiteInformation.Instance.DimensionsXML = xmlDimensions;
                            TopViewSiteInformation.Instance.Dimensions = sketchCanvasItemsToDelete;

                        }
                    }
                    else
                    {
                        // With no dimensions, the XML is cleared to null and the existing list is
                        // emptied. This assumes Dimensions already holds a list.
                        TopViewSiteInformation.Instance.DimensionsXML = null;
                        TopViewSiteInformation.Instance.Dimensions.Clear();
                    }
                }

                //Save the draw canvas data
                if (siteplan != null)
                {
                    // Both collections are emptied first, so repeated output calls rebuild them
                    // rather than append duplicates.
                    siteplan.DrawingCanvasElements.Clear();
                    
                    siteplan.DrawingCanvasXElements.Clear();

                    // There is one lookup per shape type. Each key is built from geometry and
                    // margin only, so shapes of different types never collide, and two identical
                    // shapes of the same type keep only the first.
                    Dictionary<string, Line> lineLookup = new Dictionary<string, Line>();
                    Dictionary<string, Polygon> polygonLookup = new Dictionary<string, Polygon>();
                    Dictionary<string, Ellipse> ellipseLookup = new Dictionary<string, Ellipse>();
                    Dictionary<string, System.Windows.Shapes.Path> arcLookup = new Dictionary<string, Path>();

                    // Only Polygon, Line, Ellipse and Path children are saved. Any other child
                    // type on the drawing canvas is skipped.
                    foreach (UIElement element in siteplan.DrawingCanvas.Children)
                    {
                        if (element is Polygon)
                        {
                            Polygon p1 = element as Polygon;
                            // The stored copy always gets a black stroke of thickness 1 with round
                            // caps, whatever the original's stroke was. Only the margin, points
                            // and tag carry over.
                            Polygon p2 = new Polygon()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(p1.Margin.Left, p1.Margin.Top, p1.Margin.Right, p1.Margin.Bottom)
                            };

                            // Clone gives the copy its own point collection, so later edits to the
                            // canvas polygon's points do not change the stored copy.
                            p2.Points = p1.Points.Clone();
                            p2.Tag = p1.Tag;

                            Polygon poly = p2;

                            // The key joins the point list and the margin with a bar. Two polygons
                            // with the same points but different margins therefore give different
                            // keys and are both saved.
                            string key = string.Format("{0}|{1}", poly.Points.ToString(), poly.Margin.ToString());

                            if (!polygonLookup.ContainsKey(key))
                            {
                                polygonLookup.Add(key, poly);
                                // These Add calls go to siteplan's DrawingCanvasElements and
                                // DrawingCanvasXElements, the collections cleared above and stored
                                // below.
                                siteplan.DrawingCanvasElements.Add(poly);

                                // The XML reads from the original polygon. Its ID holds the
                                // original Tag, which may be null here because no ToString is
                                // called on it.
                                XElement xPoly = new XElement("Polygon",
                                    new XElement("ID", p1.Tag),
                                    new XElement("Margin", p1.Margin.ToString()),
                                    new XElement("Points", p1.Points.ToString())
                                );

                                siteplan.DrawingCanvasXElements.Add(xPoly);
                            }
                        }
                        else if (element is Line)
                        {
                            Line L1 = element as Line;

                            Line L2 = new Line()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(L1.Margin.Left, L1.Margin.Top, L1.Margin.Right, L1.Margin.Bottom)
                            };

                            L2.X1 = L1.X1;
                            L2.Y1 = L1.Y1;
                            L2.X2 = L1.X2;
                            L2.Y2 = L1.Y2;
                            L2.Tag = L1.Tag;
                            Line l = L2;

                            // For a line from (0,0) to (10,5) with zero margin, the key is
                            // "0,0,10,5|0,0,0,0". The same line drawn from (10,5) to (0,0) gives a
                            // different key and is saved as a second line.
                            string key = string.Format("{0},{1},{2},{3}|{4}", l.X1, l.Y1, l.X2, l.Y2, l.Margin.ToString());

                            if (!lineLookup.ContainsKey(key))
                            {
                                lineLookup.Add(key, l);
                                siteplan.DrawingCanvasElements.Add(l);

                                // Unlike the polygon branch, the ID calls ToString on the original
                                // Tag, so a Line on this canvas must carry a non-null Tag.
                                XElement xLine = new XElement("Line",
                                    new XElement("ID", L1.Tag.ToString()),
                                    new XElement("Margin", l.Margin.ToString()),
                                    new XElement("X1", l.X1.ToString()),
                                    new XElement("Y1", l.Y1.ToString()),
                                    new XElement("X2", l.X2.ToString()),
                                    new XElement("Y2", l.Y2.ToString())
                                );

                                siteplan.DrawingCanvasXElements.Add(xLine);
                            }
                        }
                        else if (element is Ellipse)
                        {
                            Ellipse e1 = element as Ellipse;
                            // The transform is serialized once and reused both in the lookup key
                            // and in the Transform element, so the XML matches what was
                            // deduplicated.
                            XElement transforms = Utilities.Utilities.SerializeRenderTransform(e1.RenderTransform);

                            Ellipse e2 = new Ellipse()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(e1.Margin.Left, e1.Margin.Top, e1.Margin.Right, e1.Margin.Bottom)
                            };

                            e2.Width = e1.Width;
                            e2.Height = e1.Height;
                            e2.RenderTransform = e1.RenderTransform;
                            e2.Tag = e1.Tag;
                            Ellipse e = e2;

                            // The ellipse key uses size, margin and transform, so two same-sized
                            // ellipses with the same margin but different transforms are both
                            // saved.
                            string key = string.Format("{0},{1}|{2}|{3}", e.Width, e.Height, e.Margin.ToString(), transforms);

                            if (!ellipseLookup.ContainsKey(key))
                            {
                                ellipseLookup.Add(key, e);
                                siteplan.DrawingCanvasElements.Add(e);

                                // The ellipse ID also calls ToString on the original Tag, so
                                // ellipses need a non-null Tag. Width and Height are written with
                                // the default number formatting.
                                XElement xEllipse = new XElement("Ellipse",
                                    new XElement("ID", e1.Tag.ToString()),
                                    new XElement("Margin", e.Margin.ToString()),
                                    new XElement("Width", e.Width.ToString()),
                                    new XElement("Height", e.Height.ToString()),
                                    new XElement("Transform", transforms)
                                );

                                siteplan.DrawingCanvasXElements.Add(xEllipse);
                            }
                        }
                        else if (element is Path)
                        {
                            // Every Path is treated as an arc. Its Data must be a PathGeometry
                            // with at least one figure, or the cast and First() below fail.
                            Path p = element as Path;

                            //Should only be arc
                            string pathTag = "ARC";

                            List<object> arcAndSegmentInfo = new List<object>();

                            ArcSegment arcSegment = null;
                            // When the Tag is a list, index 0 is read as a string and index 1 as
                            // an ArcSegment. A list shorter than two entries makes the indexer
                            // throw.
                            if (p.Tag is List<object>)
                            {
                                arcAndSegmentInfo = p.Tag as List<object>;
                                pathTag = arcAndSegmentInfo[0] as string;
                                arcSegment = arcAndSegmentInfo[1] as ArcSegment;
                            }

                            // The copy keeps the original's RenderTransform and Tag, and a
                            // transparent fill is set, so the stored arc is not filled.
                            Path path = new Path()
                            {
                                Stroke = Brushes.Black,
                                StrokeThickness = 1,
                                Fill = Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(p.Margin.Left, p.Margin.Top, p.Margin.Right, p.Margin.Bottom),
                                RenderTransform = p.RenderTransform,
                                Tag = p.Tag
                            };

                            PathFigure currentPathFigure = new PathFigure();
                            PathFigureCollection pathFigureCollection = (p.Data as PathGeometry).Figures;
                            // Only the first figure is read. Its start point becomes the start of
                            // the rebuilt figure and of Pt1 in the XML.
                            currentPathFigure.StartPoint = pathFigureCollection.First().StartPoint;

                            //If we have parsed it correctly, there will always only be 1
                            List<string> currentPathSegements = pathFigureCollection.First().ToString().Split(',').ToList();
                            double endX;
                            // The last two comma-separated tokens of the figure's string form are
                            // taken as the end X and Y. For a string ending in ",20,35", the end
                            // point is (20,35). A token that does not parse leaves that coordinate
                            // at 0.
                            double.TryParse(currentPathSegements[currentPathSegements.Count - 2], out endX);
                            double endY;
                            double.TryParse(currentPathSegements[currentPathSegements.Count - 1], out endY);
                            Point endPoint = new Point(endX, endY);

                            // Without a tagged ArcSegment, the segment is a default ArcSegment
                            // ending at the parsed point. When one is tagged, it is used as is,
                            // and the parsed end point then appears only in the key and in Pt2.
                            ArcSegment finalArcSegmentObj = new ArcSegment() { Point = endPoint };
                            if (arcSegment != null)
                            {
                                finalArcSegmentObj = arcSegment;
                            }

                            PathSegmentCollection pathSegCollection = new PathSegmentCollection()
                            {
                                finalArcSegmentObj
                            };
                            // The copy's geometry is rebuilt as exactly one figure holding exactly
                            // one arc segment, whatever other figures or segments the original
                            // had.
                            currentPathFigure.Segments = pathSegCollection;

                            PathFigureCollection pathFigCollection = new PathFigureCollection()
                            {
                                currentPathFigure
                            };

                            PathGeometry pathGeometry = new PathGeometry();
                            pathGeometry.Figures = pathFigCollection;

                            path.Data = pathGeometry;


                            // For an arc from (0,0) to (20,35) with size 10,10, not large,
                            // clockwise and zero margin, the key is roughly
                            // "0,0,20,35,10,10,No,Clockwise|0,0,0,0". A different sweep or
                            // large-arc flag is saved separately.
                            string key = string.Format("{0},{1},{2},{3},{4}|{5}",
                                string.Format("{0},{1}",currentPathFigure.StartPoint.X, currentPathFigure.StartPoint.Y) ,
                                string.Format("{0},{1}",endPoint.X, endPoint.Y), 
                                finalArcSegmentObj.Size.ToString(), 
                                (finalArcSegmentObj.IsLargeArc ? "Yes" : "No"), 
                                finalArcSegmentObj.SweepDirection.ToString(), 
                                path.Margin.ToString());

                            if (!arcLookup.ContainsKey(key))
                            {
                                arcLookup.Add(key, path);
                                siteplan.DrawingCanvasElements.Add(path);

                                // A null serialized transform is written as an empty Transform
                                // element rather than omitted. The ID is always written as ARC,
                                // regardless of the tag read above.
                                XElement transforms = Utilities.Utilities.SerializeRenderTransform(p.RenderTransform);
                                string serializedTransform = string.Empty;
                                if (transforms != null)
                                    serializedTransform =  transforms.ToString();



                                XElement xArc = new XElement("Arc",
                                    new XElement("ID", "ARC"),
                                    new XElement("Margin", path.Margin.ToString()),
                                    new XElement("Pt1",string.Format("{0},{1}",currentPathFigure.StartPoint.X, currentPathFigure.StartPoint.Y)),
                                    new XElement("Pt2",string.Format("{0},{1}",endPoint.X, endPoint.Y)),
                                    new XElement("Size",finalArcSegmentObj.Size.ToString()),
                                    new XElement("IsLargeArc",(finalArcSegmentObj.IsLargeArc ? "Yes" : "No")),
                                    new XElement("SweepDirection", finalArcSegmentObj.SweepDirection.ToString()),
                                    new XElement("RotationAngle", finalArcSegmentObj.RotationAngle),
                                    new XElement("Transform", serializedTransform)
                                );

                                siteplan.DrawingCanvasXElements.Add(xArc);
                            }
                        }
                    }

                    // The singleton receives references to the plan's collections, so later
                    // changes to those collections on the plan are visible through it.
                    TopViewSiteInformation.Instance.DrawingCanvasElements = siteplan.DrawingCanvasElements;
                    TopViewSiteInformation.Instance.DrawingCanvasXElements = siteplan.DrawingCanvasXElements;
                }

                #region Save the 3D views

                if (siteplan != null)
                {
                    // The views element collects the Save output of each qualifying view for the
                    // output XML.
                    XElement views3Danmeviews = new XElement("SitePlan3DViews");

                    //Don't save any duplicates. This was caused when loading we readd certains ones
                    List<string> namesaded = new List<string>();
                    foreach (object obj in siteplan.cmbViews.Items)
                    {
                        ViewInformation vob = obj as ViewInformation;
                        // A view is skipped when the item is not a ViewInformation, when its Name
                        // was already added, or when it is a fixed view. For items A, A and fixed
                        // B, only the first A is saved.
                        if (vob != null && !namesaded.Contains((obj as ViewInformation).Name) && !vob.IsFixedView)
                        {
                            views3Danmeviews.Add(vob.Save());
                            namesaded.Add((obj as ViewInformation).Name);
                        }
                    }

                    // The singleton's view list comes from ViewList unfiltered, while the XML
                    // holds only the deduplicated, non-fixed views from the combo box.
                    TopViewSiteInformation.Instance.SitePlan3DViews = siteplan.ViewList.ToList();
                    TopViewSiteInformation.Instance.SitePlan3DViewsXML = views3Danmeviews;


                    //Save which layers we are showing
                    if (siteplan.ShowingAllMarkings)
                    {
                        // These layer flags are only ever set to true in this method. A flag left
                        // true from an earlier call is not cleared when the layer is no longer
                        // shown.
                        TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;
                        TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;

                    }
                    else
                    {
                        if (siteplan.ShowingDC3D)
                            TopViewSiteInformation.Instance.ShowSitePlan3DDrawingCanvas = true;

                        if (siteplan.ShowingUseZone)
                            TopViewSiteInformation.Instance.ShowSitePlan3DUZ = true;
                    }

                    if (siteplan.ShowingUnderlay3D)
                        TopViewSiteInformation.Instance.ShowSitePlan3DUnderlay = true;
                }

                if(siteplan != null)
                {
                    // SwitchMode is called here only while the 3D viewport is visible. The 3D
                    // snapshot block further down calls it when the viewport is collapsed and
                    // again afterwards.
                    if (siteplan.SitePlanViewport3D.Visibility == Visibility.Visible)
                        siteplan.SwitchMode(siteplan);
                }
              
                #endregion

                int totalFootingCount = 0;

                if (sitefootingplan != null)
                {
                    // The footing table data is refreshed before counting, so the dictionary
                    // reflects the current 2D canvas.
                    sitefootingplan.UpdateFootingTableData(sitefootingplan.SitePlan2D);
                    totalFootingCount = 0;
                    foreach (KeyValuePair<Component2D, List<FootingPoint>> pair in sitefootingplan.FootingPointsDictionary)
                    {
                        // The count is the sum of the footing point lists over all components. Two
                        // components with 3 and 5 points give 8.
                        totalFootingCount += pair.Value.Count();
                    }
                    TopViewSiteInformation.Instance.FootingCount = totalFootingCount;

                    XElement FootingTableData = new XElement("FootingTableData");
                    // FootingCount is assigned just above, so the attribute written from it holds
                    // the fresh total rather than an older value.
                    FootingTableData.SetAttributeValue("MOT_Margin", TopViewSiteInformation.Instance.MOTMargin.ToString());
                    FootingTableData.SetAttributeValue("MOT_FontSize", TopViewSiteInformation.Instance.MOTFontSize.ToString());
                    FootingTableData.SetAttributeValue("MOT_LabelFontSize", TopViewSiteInformation.Instance.MOTLabelFontSize.ToString());
                    FootingTableData.SetAttributeValue("MLT_Margin", TopViewSiteInformation.Instance.MLTMargin.ToString());
                    FootingTableData.SetAttributeValue("MOT_Columns", TopViewSiteInformation.Instance.MOTColumns.ToString());
                    FootingTableData.SetAttributeValue("MOT_Rows", TopViewSiteInformation.Instance.MOTRows.ToString());
                    FootingTableData.SetAttributeValue("FootingCount", TopViewSiteInformation.Instance.FootingCount.ToString());
                    XElementsToAdd.Add("FootingTableData", FootingTableData);

                }

                //Save the label image                         
                if (!_OutputMode)
                {
                    // The button text picks which snapshot is taken first. If the text is neither
                    // "Show Footings" nor "Hide Footings", no 2D or footing image is captured in
                    // this branch.
                    if (ShowFootingsBtn.Content.ToString() == "Show Footings")
                    {


                        if (siteplan != null)
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, ps2d, false);
                        else
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, this.SitePlan2D, this.UnderlayCanvas, this.DrawingCanvas, this.SelectionBorder, true, ps2d, false);
                        // ShowFootingsAndFootingTables(false) is called after each snapshot. When
                        // a plan is missing, this window's own canvases and borders are captured
                        // instead.
                        ShowFootingsAndFootingTables(false);

                        if (sitefootingplan != null)
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, sitefootingplan.UnderlayCanvas, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, psfootings, false);
                        else
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, this.SitePlan2D, this.UnderlayCanvas, this.DrawingCanvas, this.MOTSelectionBorder, true, psfootings, false);
                        ShowFootingsAndFootingTables(false);

                        
                    }
                    else if (ShowFootingsBtn.Content.ToString() == "Hide Footings")
                    {
                        // With "Hide Footings", the footing image is captured before the 2D image,
                        // the reverse of the branch above.
                        if (sitefootingplan != null)
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, sitefootingplan.UnderlayCanvas, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, psfootings, false);
                        else
                            TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, this.SitePlan2D, this.UnderlayCanvas, this.DrawingCanvas, this.MOTSelectionBorder, true, psfootings, false);
                        ShowFootingsAndFootingTables(false);                        

                        if (siteplan != null)
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, ps2d, false);
                        else
                            TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, this.SitePlan2D, this.UnderlayCanvas, this.DrawingCanvas, this.SelectionBorder, true, ps2d, false);
                        ShowFootingsAndFootingTables(false);                    
                    }
                }
                else
                {
                    //This can be called if we are in output mode and we have rearranged the canvas children and need to get the snapshot again
                    if (siteplan != null)
                        TopViewSiteInformation.Instance.SitePlanImage2D = Utilities.Utilities.CanvasSnapShot(_MainWindow, siteplan.SitePlan2D, siteplan.UnderlayCanvas, siteplan.DrawingCanvas, siteplan.SelectionBorder, true, ps2d, false);

                    // In output mode, each image is captured only for a plan that was supplied.
                    // There is no fallback to this window's canvases.
                    if (sitefootingplan != null)
                    {
                        // In output mode, the footing snapshot passes null for the underlay and
                        // uses the footing plan's DrawingCanvas.
                        TopViewSiteInformation.Instance.SitePlanFootingImage = Utilities.Utilities.CanvasSnapShot(_MainWindow, sitefootingplan.SitePlan2D, null, sitefootingplan.DrawingCanvas, sitefootingplan.MOTSelectionBorder, true, psfootings, false);
                    }
                }

                //Save the 3D Image, only if we haven't created one before in a newer version. Keep in mind that when loading in output mode the siteplan3dimage has already been loaded from the loading of the kcd
                if (!_OutputMode && TopViewSiteInformation.Instance.SitePlanImage3D == null)
                {
                    // The 3D image is captured from the main plan when present, otherwise from the
                    // footing plan. It is skipped in output mode or when an image already exists.
                    if (siteplan != null)
                    {
                        //Check if the viewport is in right mode
                        if (siteplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Collapsed)
                           siteplan.SwitchMode(siteplan);

                        // This nested Invoke at ContextIdle lets work queued at higher priorities,
                        // including layout and rendering queued so far, run before the viewport is
                        // captured at the plan's DPI.
                        this.Dispatcher.Invoke(() =>
                        {
                            (int dpiX, int dpiY) = siteplan.GetDPIandScale();
                            siteplan.Canvas3DSnapShot(siteplan.SitePlanViewport3D, dpiX, dpiY, false);

                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);


                        //Switch back to viewer
                        if (siteplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Visible)
                           siteplan.SwitchMode(siteplan);
                    }
                    else if (sitefootingplan != null)
                    {
                        //Check if the viewport is in right mode
                        if (sitefootingplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Collapsed)
                            sitefootingplan.SwitchMode(sitefootingplan);

                        this.Dispatcher.Invoke(() =>
                        {
                            (int dpiX, int dpiY) = sitefootingplan.GetDPIandScale();
                            sitefootingplan.Canvas3DSnapShot(sitefootingplan.SitePlanViewport3D, dpiX, dpiY, false);

                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);


                        //Switch back to viewer
                        if (sitefootingplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Visible)
                            sitefootingplan.SwitchMode(sitefootingplan);
                    }
                }

                ADACountsType adaCounts = new ADACountsType();
                // With automatic counting, totals are rebuilt from the main window's design tabs.
                // Otherwise the previously stored counts are copied to the singleton unchanged.
                if (_MainWindow.AutoCalcSitePlanCounts)
                {
                    //Save the KCD data
                    foreach (TabItem tabItem in _MainWindow.tabControl.Items)
                    {
                        // Only DesignTab pages count. A tab whose design panel has no children is
                        // skipped and adds nothing.
                        if (tabItem is DesignTab)
                        {
                            DesignTab tabDesignTab = tabItem as DesignTab;

                            //Dont save these kcd since they don't have any data
                            if (tabDesignTab.DesignPanel.Children.Count == 0)
                            {
                                continue;
                            }

                            // Each running total adds a tab's base count and its O-prefixed
                            // counterpart. TC takes only OTC from each tab.
                            adaCounts.EC += tabDesignTab.KCD_Data.ADA_Counts.EC + tabDesignTab.KCD_Data.ADA_Counts.OEC;
                            adaCounts.AC += tabDesignTab.KCD_Data.ADA_Counts.AC + tabDesignTab.KCD_Data.ADA_Counts.OAC;
                            adaCounts.RC += tabDesignTab.KCD_Data.ADA_Counts.RC + tabDesignTab.KCD_Data.ADA_Counts.ORC;
                            adaCounts.GC += tabDesignTab.KCD_Data.ADA_Counts.GC + tabDesignTab.KCD_Data.ADA_Counts.OGC;
                            adaCounts.TC += tabDesignTab.KCD_Data.ADA_Counts.OTC;
                        }
                    }
                    // The four required counts are derived from the summed totals after all tabs
                    // are read. adaCounts.UI is not set in this loop, so it keeps whatever value a
                    // new ADACountsType has.
                    adaCounts.RAC = _MainWindow.GetReqAccessibleEvents(adaCounts.EC);
                    adaCounts.RRC = _MainWindow.GetReqRampAccessibleEvents(adaCounts.EC);
                    adaCounts.RGC = _MainWindow.GetReqGroundEvents(adaCounts.EC, adaCounts.RC, adaCounts.UI);
                    adaCounts.RTC = _MainWindow.GetReqGroundTypes(adaCounts.EC, adaCounts.RC, adaCounts.UI);


                    TopViewSiteInformation.Instance.ElevatedEventCount = adaCounts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = adaCounts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = adaCounts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = adaCounts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = adaCounts.TC;
                }
                else
                {
                    // The local adaCounts takes _SP_ADA_Counts, while the singleton values are
                    // read through the SP_ADA_Counts property.
                    adaCounts = _SP_ADA_Counts;
                    TopViewSiteInformation.Instance.ElevatedEventCount = SP_ADA_Counts.EC;
                    TopViewSiteInformation.Instance.AccessibleEventCount = SP_ADA_Counts.AC;
                    TopViewSiteInformation.Instance.RampAccessibleEventCount = SP_ADA_Counts.RC;
                    TopViewSiteInformation.Instance.GroundEventCount = SP_ADA_Counts.GC;
                    TopViewSiteInformation.Instance.TypeEventCount = SP_ADA_Counts.TC;
                }

                double totalWidth = 0;
                double totalHeight = 0;

                // Each site component contributes one bounds rectangle to the summed width and
                // height and gets its own placement XML.
                foreach (TopViewSiteComponent tvsc in TopViewSiteInformation.Instance.TopViewSiteComponents)
                {
                    List<UseZone> UseZones = new List<UseZone>();

                    // The project setting chooses whether ASTM or CSA use zones are requested from
                    // the component's design panel.
                    if (ProjectProperties.Instance.ASTMUseZone)
                        UseZones = tvsc.AssociatedDesignTab.DesignPanel.GetSelectUseZones("ASTM", false, false);
                    else
                        UseZones = tvsc.AssociatedDesignTab.DesignPanel.GetSelectUseZones("CSA", false, false);

                    Rect uzBounds;
                    // With no use zones, or a first zone without path data, the 3D viewport
                    // extents are used. X and Z become the rectangle's origin, and SizeX and SizeZ
                    // its width and height.
                    if (UseZones.Count == 0 || UseZones[0].Path.Data == null)
                    {
                        //no use zones on pg, use entire size
                        uzBounds = new Rect(tvsc.AssociatedDesignTab._quavivanViewport3D.Extents.X
                            , tvsc.AssociatedDesignTab._quavivanViewport3D.Extents.Z
                            , tvsc.AssociatedDesignTab._quavivanViewport3D.Extents.SizeX
                            , tvsc.AssociatedDesignTab._quavivanViewport3D.Extents.SizeZ);
                        totalWidth += uzBounds.Width;
                        totalHeight += uzBounds.Height;
                    }
                    else
                    {
                        // Only the first use zone's geometry bounds are used, even when the panel
                        // returns several zones.
                        uzBounds = UseZones[0].Path.Data.Bounds;

                        totalWidth += uzBounds.Width;
                        totalHeight += uzBounds.Height;
                    }

                    //The Top View Site Component's Component property returns all of the positions and sizes, etc.
                    //We want to save no only the original before this happened but we need to pass query which can return the corresponding child component of a Canvas
                    //Canvases do not have the .Position property so we need to parent to a quavivanPG
                    Canvas parentCanvas = Utilities.Utilities.FindParent<Canvas>(tvsc.Component);

                    // The element records the component's position, insertion point, rotation,
                    // render transform matrix and the bounds chosen above as attributes.
                    XElement topViewSiteCompXML = new XElement("TopViewSiteComponent",
                      new XElement("PositionPoint",
                                              new XAttribute("X", tvsc.Component.Position.X),
                                              new XAttribute("Y", tvsc.Component.Position.Y)),
                      new XElement("InsertionPoint",
                                              new XAttribute("X", tvsc.Component.InsertionPoint.X),
                                              new XAttribute("Y", tvsc.Component.InsertionPoint.Y)),
                      new XElement("Rotation", tvsc.Component.Rotation),
                      new XElement("Transform", tvsc.Component.RenderTransform.Value.ToString()),
                      new XElement("BoundingBox",
                                              new XAttribute("X", uzBounds.X),
                                              new XAttribute("Y", uzBounds.Y),
                                              new XAttribute("Width", uzBounds.Width),
                                              new XAttribute("Height", uzBounds.Height)
                                              ));

                    //If we have tvs  alrerdy in the XML, we need to delete it
                    if (tvsc.AssociatedDesignTab.TopViewSiteComponentElement != null)
                        tvsc.AssociatedDesignTab.TopViewSiteComponentElement = null;

                    // The new element replaces any earlier one on the design tab, so each output
                    // call leaves exactly one placement element per component.
                    tvsc.AssociatedDesignTab.TopViewSiteComponentElement = topViewSiteCompXML;
                }

                //Pixel per 1 unit        
                TopViewSiteInformation.Instance.Width = totalWidth / 12;
                // Summed sizes are divided by 12. For example, components 120 and 240 wide give a
                // total of 360 and a stored Width of 30.
                TopViewSiteInformation.Instance.Length = totalHeight / 12;

                // Any exception from here to the end of the merge is held, which leaves the
                // output XML partly updated; the dimension update and the context-menu rebuild
                // below still run, and the user is then told that the save failed.
                Exception uiSaveError = null;
                // The try covers UI element serialization, print-area XML and the merge, so an
                // exception in any of them stops the remaining merge steps.
                try
                {
                    //Save user controls
                    XElement UIElements = new XElement("UIElements");

                    if (siteplan != null)
                    {
                        foreach (UIElement element in siteplan.SitePlan2D.Children)
                        {
                            // QuavivanTextBox must be tested before TextBox. If it derives from
                            // TextBox, the TextBox branch would otherwise catch it and lose the
                            // leader and size data.
                            if (element is QuavivanTextBox)
                            {
                                // The context menu is cleared before XamlWriter.Save so that it is
                                // not part of the serialized control. It is rebuilt after the try
                                // block.
                                QuavivanTextBox tb = element as QuavivanTextBox;

                                if (ResetContextMenues)
                                    tb.ContextMenu = null;

                                // The control's full XAML string is stored in the
                                // ControlDescription attribute. The leader, base point, dependent
                                // component and size are added as child elements beside it.
                                string clearString = XamlWriter.Save(element);

                                StringReader stringReader = new StringReader(clearString);
                                XElement xTextBox = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                                XElement xOriginalBasePoint = new XElement("OriginalBasePoint",
                                new XAttribute("X", tb.OriginalBasePoint.X.ToString()),
                                new XAttribute("Y", tb.OriginalBasePoint.Y.ToString()));

                                xTextBox.Add(xOriginalBasePoint);

                                //Save the component this textbox is attached to
                                XElement xDependentComponent = new XElement("DependentComponent", tb.DependentComponent);
                                xTextBox.Add(xDependentComponent);

                                XElement txtSize = new XElement("TextBoxSize",
                                    new XAttribute("Left", tb.TextBoxSize.Left),
                                    new XAttribute("Top", tb.TextBoxSize.Top),
                                    new XAttribute("Height", tb.TextBoxSize.Height),
                                    new XAttribute("Width", tb.TextBoxSize.Width)
                                    );

                                xTextBox.Add(txtSize);

                                //Save the leader
                                if (tb.Leader != null && tb.Leader.Arrow != null)
                                {
                                    // The leader is written only when both the leader and its
                                    // arrow exist. The base point and arrow point are stored as
                                    // separate X and Y attributes.
                                    XElement leaderPoints = new XElement("LeaderPoints");
                                    leaderPoints.SetAttributeValue("BasePointX", tb.Leader.BasePoint.X.ToString());
                                    leaderPoints.SetAttributeValue("BasePointY", tb.Leader.BasePoint.Y.ToString());
                                    leaderPoints.SetAttributeValue("ArrowPointX", tb.Leader.ArrowPoint.X.ToString());
                                    leaderPoints.SetAttributeValue("ArrowPointY", tb.Leader.ArrowPoint.Y.ToString());
                                    xTextBox.Add(leaderPoints);
                                }

                                UIElements.Add(xTextBox);
                            }
                            else if (element is TextBox)
                            {
                                // A plain TextBox also loses its context menu before
                                // serialization, even when the tag filter below leaves it out of
                                // the XML.
                                TextBox tb = element as TextBox;

                                if (ResetContextMenues)
                                    tb.ContextMenu = null;

                                //Don't Add POST TexBoxes
                                if (tb.Tag == null || (tb.Tag != null && (tb.Tag.ToString() != "POST" && tb.Tag.ToString() != "BUBBLETEXTBOX")))
                                {
                                    // A TextBox with a null Tag is saved. One tagged POST or
                                    // BUBBLETEXTBOX is skipped, and any other tag value is saved.
                                    string clearString = XamlWriter.Save(element);

                                    StringReader stringReader = new StringReader(clearString);
                                    XElement xUIElement = new XElement("UIElement", new XAttribute("ControlDescription", stringReader.ReadToEnd()));

                                    // Each saved plain TextBox records this window's _Level as its
                                    // Layer attribute.
                                    XElement xTBData = new XElement("TBDATA", new XAttribute("Layer", _Level));
                                    xUIElement.Add(xTBData);

                                    UIElements.Add(xUIElement);
                                }
                            }
                        }
                    }

                    if (siteplan != null)
                    {

                        XElement PrintInformation = new XElement("SitePlanPrintAreaInformation");
                        // The paper sizes here are the combo items' display Content, unlike the
                        // Tag values stored in the singleton earlier.
                        PrintInformation.SetAttributeValue("PaperSize2D", (siteplan.PaperSize2DCb.SelectedItem as ComboBoxItem).Content.ToString());
                        PrintInformation.SetAttributeValue("PaperSize3D", (siteplan.PaperSize3DCb.SelectedItem as ComboBoxItem).Content.ToString());

                        // The print area is taken from the main plan's selection border: its
                        // width, height and all four margin sides.
                        PrintInformation.SetAttributeValue("PrintArea_Width", siteplan.SelectionBorder.Width.ToString());
                        PrintInformation.SetAttributeValue("PrintArea_Height", siteplan.SelectionBorder.Height.ToString());

                        PrintInformation.SetAttributeValue("PrintArea_MarginLeft", siteplan.SelectionBorder.Margin.Left.ToString());
                        PrintInformation.SetAttributeValue("PrintArea_MarginTop", siteplan.SelectionBorder.Margin.Top.ToString());
                        PrintInformation.SetAttributeValue("PrintArea_MarginRight", siteplan.SelectionBorder.Margin.Right.ToString());
                        PrintInformation.SetAttributeValue("PrintArea_MarginBottom", siteplan.SelectionBorder.Margin.Bottom.ToString());

                        XElementsToAdd.Add("SitePlanPrintAreaInformation", PrintInformation);
                    }

                    //Save the Footing print area
                    XElement MOTPrintInformation = new XElement("SitePlanMOTPrintAreaInformation");
                    // The footing print area comes from the footing plan when supplied. Otherwise
                    // it is read from the main plan's MOT controls.
                    if (sitefootingplan != null)
                    {
                        MOTPrintInformation.SetAttributeValue("PaperSizeFooting", (sitefootingplan.MOTPaperSize2DCb.SelectedItem as ComboBoxItem).Content.ToString());

                        MOTPrintInformation.SetAttributeValue("PrintArea_Width", sitefootingplan.MOTSelectionBorder.Width.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_Height", sitefootingplan.MOTSelectionBorder.Height.ToString());

                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginLeft", sitefootingplan.MOTSelectionBorder.Margin.Left.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginTop", sitefootingplan.MOTSelectionBorder.Margin.Top.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginRight", sitefootingplan.MOTSelectionBorder.Margin.Right.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginBottom", sitefootingplan.MOTSelectionBorder.Margin.Bottom.ToString());
                    }
                    else
                    {
                        // Here siteplan cannot be null, because the method returned earlier when
                        // both plans were null and this branch runs only without a footing plan.
                        MOTPrintInformation.SetAttributeValue("PaperSizeFooting", (siteplan.MOTPaperSize2DCb.SelectedItem as ComboBoxItem).Content.ToString());

                        MOTPrintInformation.SetAttributeValue("PrintArea_Width", siteplan.MOTSelectionBorder.Width.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_Height", siteplan.MOTSelectionBorder.Height.ToString());

                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginLeft", siteplan.MOTSelectionBorder.Margin.Left.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginTop", siteplan.MOTSelectionBorder.Margin.Top.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginRight", siteplan.MOTSelectionBorder.Margin.Right.ToString());
                        MOTPrintInformation.SetAttributeValue("PrintArea_MarginBottom", siteplan.MOTSelectionBorder.Margin.Bottom.ToString());
                    }

                    // The MOT and MLT table margins from the singleton are always appended,
                    // whichever plan supplied the print area.
                    MOTPrintInformation.SetAttributeValue("MOT_MarginLeft", TopViewSiteInformation.Instance.MOTMargin.Left.ToString());
                    MOTPrintInformation.SetAttributeValue("MOT_MarginRight", TopViewSiteInformation.Instance.MOTMargin.Right.ToString());
                    MOTPrintInformation.SetAttributeValue("MOT_MarginTop", TopViewSiteInformation.Instance.MOTMargin.Top.ToString());
                    MOTPrintInformation.SetAttributeValue("MOT_MarginBottom", TopViewSiteInformation.Instance.MOTMargin.Bottom.ToString());

                    MOTPrintInformation.SetAttributeValue("MT_MarginLeft", TopViewSiteInformation.Instance.MLTMargin.Left.ToString());
                    MOTPrintInformation.SetAttributeValue("MT_MarginRight", TopViewSiteInformation.Instance.MLTMargin.Right.ToString());
                    MOTPrintInformation.SetAttributeValue("MT_MarginTop", TopViewSiteInformation.Instance.MLTMargin.Top.ToString());
                    MOTPrintInformation.SetAttributeValue("MT_MarginBottom", TopViewSiteInformation.Instance.MLTMargin.Bottom.ToString());

                    XElementsToAdd.Add("SitePlanMOTPrintAreaInformation", MOTPrintInformation);

                    //Save all of the siteplan UI elements
                    if (siteplan != null)
                    {
                        // The UIElements fragment is merged only when a main plan exists. Without
                        // one, it would be empty.
                        XElementsToAdd.Add("UIElements", UIElements);
                    }

                    //UPDATE ALL VALUES FOR FINAL -- ADJUST XML ELEMENTS FOR NEW DATA SET
                    //LOOP THROUGH XElementsToAdd AND UPDATE FINAL
                    foreach (KeyValuePair<string, XElement> pair in XElementsToAdd)
                    {
                        // Each fragment replaces a same-named child of the output element. When no
                        // such child exists, the fragment is appended only if the output element
                        // exists.
                        XElement element = FindElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, pair.Key);

                        if (element != null)
                        {
                            // Removing and then adding moves a replaced element to the end of the
                            // output element's children rather than keeping its old position.
                            RemoveElementByName(TopViewSiteInformation.Instance.OutputKCDInformation, pair.Key);
                            TopViewSiteInformation.Instance.OutputKCDInformation.Add(pair.Value);
                        }
                        else
                        {
                            if (TopViewSiteInformation.Instance.OutputKCDInformation != null)
                                TopViewSiteInformation.Instance.OutputKCDInformation.Add(pair.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //Could not update XML
                    uiSaveError = ex;
                }

                //Update siteplan bounds
                (double actualWidthPadded, double actualLengthPadded) = UpdateSiteDimensions(true, true);

                // Context menus cleared before serialization are rebuilt here, even when the save
                // above threw.
                if (ResetContextMenues)
                {
                    //We also need to reset all the context menues on useer textboxes
                    if (siteplan != null)
                    {
                        foreach (UIElement element in siteplan.SitePlan2D.Children)
                        {
                            if (element is TextBox)
                            {
                                TextBox tb = element as TextBox;
                                CreateTextBoxContextMenu(tb);
                            }
                            else if (element is QuavivanTextBox)
                            {
                                QuavivanTextBox tb = element as QuavivanTextBox;
                                CreateQuavivanContextMenu(tb);
                            }
                        }
                    }
                }

                // The error dialog appears only after the dimension update and the context-menu
                // rebuild have run, and it reports just the exception message.
                if (uiSaveError != null)
                    MessageBox.Show("Saving failed: " + uiSaveError.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
    }
}
