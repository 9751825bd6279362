/*
 * Measures and draws the combined use zone of the 2D components on the design panel, and handles
 * the zoom and tool buttons. Each component's canvas paths are cloned, moved into panel
 * coordinates by the component's canvas offset and rotation, then unioned. ShowCompositeZone draws
 * each outline figure of that union as a dashed path tagged "UseZone" and hides the originals. The
 * estimate methods sample figures into vertex lists and turn their area into square feet on
 * AreaLbl. The refresh handler hides and then shows the composite before estimating, so the
 * selection estimate can read the freshly drawn "UseZone" paths; the sample count in SamplesTb is
 * clamped to 5–1000 and written back wherever it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.ComponentModel;
using PlayDesigner.Data_Structures;
using PlayDesigner.Tools2D;
using HelixToolkit.Wpf;
using System.Printing;
using System.Windows.Markup;
using System.IO;
using System.Windows.Resources;
using GraphicsHelper;
using MathHelper;
using System.Windows.Interop;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;
using Polygon = System.Windows.Shapes.Polygon;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// With exactly one selected component, measures that component's own paths in panel
        /// coordinates; otherwise measures the "UseZone" paths currently on the panel. Each path
        /// becomes its own geometry, and each geometry's area is converted, padded and rounded
        /// separately before the values are summed into AreaLbl. When no geometry is found the
        /// label keeps its old text.
        /// </summary>
        public void EstimateUZAreaForSelection(double padding, bool showFill)
        {
            // Lazily evaluated over the panel's children, so it reflects whatever "UseZone" paths
            // are on the panel when it is enumerated further down.
            IEnumerable<Path> zNLPath = DesignPanel.Children.Cast<UIElement>()
                .Where(temp => temp is Path && (temp as Path).Tag.ToString() == "UseZone").Select(temp => temp as Path);
            List<Path> zNLPathList = new List<Path>();
            // Passed to GetArea so it knows whether the vertices come from a selected component or
            // from the drawn composite zone.
            bool selection = false;

            Path tempSelectionShapes = new Path();
            Path tempComponentShapes = new Path();
            // Running sum of the rounded per-geometry areas.
            double totalArea = 0;

            List<CombinedGeometry> combinedGeometries = new List<CombinedGeometry>();

            // Only an exact single selection takes the component branch; zero or several selected
            // components fall through to measuring the drawn "UseZone" paths.
            if ((false || DesignPanel.SelectedComponent2DList.Count == 1))
            {
                if (DesignPanel.SelectedComponent2DList.Count == 1)
                {
                    selection = true;
                    Component2D component2D = DesignPanel.SelectedComponent2DList[0];

                    if (component2D.Content is Canvas)
                    {
                        Canvas drawableCanvas = component2D.Content as Canvas;

                        foreach (UIElement uie in drawableCanvas.Children)
                        {
                            if (uie is Path)
                            {
                                Path temp = uie as Path;

                                zNLPathList.Add(temp);

                                //get path data for the path and clone it
                                Geometry g = temp.Data.Clone();

                                // The path's geometry is local to the component's canvas, so it is
                                // first shifted by the component's Left/Top on the panel and then
                                // rotated by the negated Rotation about the component's Position.
                                TranslateTransform tempTrans = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                RotateTransform rotateTrans = new RotateTransform(-component2D.Rotation, component2D.Position.X, component2D.Position.Y);

                                // WPF matrix products apply left to right: the geometry's own
                                // transform comes first, then the offset, then the rotation.
                                // Changing this order changes where the shape lands and so the
                                // measured outline.
                                g.Transform = new MatrixTransform(g.Transform.Value * tempTrans.Value);
                                g.Transform = new MatrixTransform(g.Transform.Value * rotateTrans.Value);

                                // use a union combined geometry to combine the geometries
                                CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempSelectionShapes.Data, g);
                                // Each path gets a separate combined geometry rather than joining
                                // a running union, so the loop below measures each path on its
                                // own.
                                combinedGeometries.Add(combinedGeometry);
                            }
                        }
                    }
                }
                else
                {
                    foreach (UIElement uie2 in DesignPanel.Children)
                    {
                        tempSelectionShapes = new Path();

                        if (uie2 is Component2D)
                        {
                            Component2D component2D = uie2 as Component2D;

                            if (component2D.Content is Canvas)
                            {
                                Canvas drawableCanvas = component2D.Content as Canvas;

                                foreach (UIElement uie in drawableCanvas.Children)
                                {
                                    if (uie is Path)
                                    {
                                        Path temp = uie as Path;

                                        zNLPathList.Add(temp);

                                        //get path data for the path and clone it
                                        Geometry g = temp.Data.Clone();

                                        TranslateTransform tempTrans = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                        RotateTransform rotateTrans = new RotateTransform(-component2D.Rotation, component2D.Position.X, component2D.Position.Y);

                                        g.Transform = new MatrixTransform(g.Transform.Value * tempTrans.Value);
                                        g.Transform = new MatrixTransform(g.Transform.Value * rotateTrans.Value);

                                        // use a union combined geometry to combine the geometries
                                        CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempSelectionShapes.Data, g);
                                        combinedGeometries.Add(combinedGeometry);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // These paths were drawn by ShowCompositeZone already in panel coordinates, so no
                // offset or rotation is applied here.
                if (zNLPath.Count() >= 1)
                {
                    tempSelectionShapes = new Path();

                    foreach (Path path in zNLPath)
                    {
                        CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempSelectionShapes.Data, path.Data);
                        combinedGeometries.Add(combinedGeometry);
                    }
                }
            }

            // Each entry is measured independently: its flattened figures are sampled, the samples
            // of all its figures go into one vertex list, and that list's area is added to the
            // total.
            if (combinedGeometries.Count >= 1)
            {
                foreach (CombinedGeometry tempData in combinedGeometries)
                {
                    //get the flattened geometry, which contains only lines that approximate any curves;
                    PathGeometry pathGeo = tempData.GetFlattenedPathGeometry();

                    // Shared by every figure of this geometry, so several figures are joined end
                    // to end into one vertex list before the area is taken.
                    List<Point> ptsList = new List<Point>();

                    foreach (PathFigure figure in pathGeo.Figures)
                    {
                        //create a new path geometry containing only this figure
                        var figureGeo = new PathGeometry();
                        // Isolating the figure makes GetPointAtFractionLength walk along this
                        // figure alone rather than along the whole geometry.
                        figureGeo.Figures.Add(figure);

                        Point testFirst;
                        Point testAngle;

                        int sampleCount = 1000;

                        try
                        {
                            // TryParse does not throw here. On text that is not an integer it sets
                            // sampleCount to 0, which the clamp turns into 5, so a bad entry
                            // yields 5 samples, not 1000. Out-of-range values are corrected and
                            // written back to the box; for example "2000" becomes 1000.
                            Int32.TryParse(SamplesTb.Text, out sampleCount);

                            if (sampleCount < 5)
                            {
                                sampleCount = 5;
                                SamplesTb.Text = String.Format("{0}", sampleCount);
                            }
                            else if (sampleCount > 1000)
                            {
                                sampleCount = 1000;
                                SamplesTb.Text = String.Format("{0}", sampleCount);
                            }
                        }
                        catch
                        {
                            sampleCount = 1000;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }

                        for (int i = 0; i < sampleCount; i++)
                        {
                            // i/(sampleCount - 1) runs from 0 to 1 inclusive, so both ends of the
                            // figure are sampled. With 5 samples the fractions are 0, 0.25, 0.5,
                            // 0.75 and 1. The lower clamp of 5 keeps the divisor above zero.
                            double dist = (double)i / (sampleCount - 1);

                            figureGeo.GetPointAtFractionLength(dist, out testFirst, out testAngle);
                            ptsList.Add(testFirst);
                        }
                    }

                    List<Vertex> vertexList = new List<Vertex>();

                    foreach (Point pt in ptsList)
                    {
                        // Only X and Y carry the sampled point; the other constructor arguments
                        // are the same for every vertex.
                        vertexList.Add(new Vertex(1, pt.X, pt.Y, 0));
                    }

                    // convert to square feet
                    double tempAreaSqFt = Math.Round(GetArea(vertexList, DesignPanel, selection, showFill) / (72 * 2) + padding, 0);

                    // The area from GetArea is divided by 72*2 = 144, padding is added and the
                    // result is rounded to whole square feet before summing. Padding therefore
                    // counts once per geometry; for example, two geometries with padding 10 add 20
                    // in total.
                    totalArea += tempAreaSqFt;
                }

                // Reached only when at least one geometry was measured.
                AreaLbl.Content = String.Format("{0} Sq. Ft.", totalArea);
            }
        }

        /// <summary>
        /// Unions every component's paths, in panel coordinates, into one geometry, samples its
        /// outline and shows the padded, rounded area in AreaLbl. Because the union is taken before
        /// measuring, an area shared by overlapping components counts once.
        /// </summary>
        public void EstimateUZArea(double padding, bool showFill)
        {
            IEnumerable<Path> zNLPath = DesignPanel.Children.Cast<UIElement>()
                .Where(temp => temp is Path && (temp as Path).Tag.ToString() == "UseZone").Select(temp => temp as Path);
            List<Path> zNLPathList = new List<Path>();

            Path tempSelectionShapes = new Path();
            Path tempComponentShapes = new Path();

            foreach (UIElement uie in DesignPanel.Children)
            {
                if (uie is Component2D)
                {
                    Component2D component2D = uie as Component2D;

                    if (component2D.Content is Canvas)
                    {
                        Canvas drawableCanvas = component2D.Content as Canvas;

                        foreach (UIElement uie2 in drawableCanvas.Children)
                        {
                            if(uie2 is Path)
                            {
                                Path temp = uie2 as Path;

                                zNLPathList.Add(temp);

                                //get path data for the path and clone it
                                Geometry g = temp.Data.Clone();

                                TranslateTransform tempTrans = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                RotateTransform rotateTrans = new RotateTransform(-component2D.Rotation, component2D.Position.X, component2D.Position.Y);

                                g.Transform = new MatrixTransform(g.Transform.Value * tempTrans.Value);
                                g.Transform = new MatrixTransform(g.Transform.Value * rotateTrans.Value);

                                CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempComponentShapes.Data, g);
                                // Each new CombinedGeometry wraps the previous result, so the
                                // paths build up a nested union one at a time; on the first pass
                                // the left operand is the still-unset Data of the empty Path.
                                tempComponentShapes.Data = combinedGeometry;
                            }
                        }
                    }
                }
            }

            // Data stays unset when no component holds a path, and the label is then left as it
            // was.
            if (tempComponentShapes.Data != null)
            {
                //get the outlined geometry of the combined component shapes
                PathGeometry pathGeo = tempComponentShapes.Data.GetOutlinedPathGeometry();

                // The outlined geometry of the union is sampled here, not the flattened geometry
                // that the selection estimate uses.
                List<Point> ptsList = new List<Point>();

                foreach (PathFigure figure in pathGeo.Figures)
                {
                    //create a new path geometry containing only this figure
                    var figureGeo = new PathGeometry();
                    figureGeo.Figures.Add(figure);

                    Point testFirst;
                    Point testAngle;

                    int sampleCount = 1000;

                    try
                    {
                        Int32.TryParse(SamplesTb.Text, out sampleCount);

                        if (sampleCount < 5)
                        {
                            sampleCount = 5;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                        else if (sampleCount > 1000)
                        {
                            sampleCount = 1000;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                    }
                    catch
                    {
                        sampleCount = 1000;
                        SamplesTb.Text = String.Format("{0}", sampleCount);
                    }

                    for (int i = 0; i < sampleCount; i++)
                    {
                        double dist = (double)i / (sampleCount - 1);

                        figureGeo.GetPointAtFractionLength(dist, out testFirst, out testAngle);

                        ptsList.Add(testFirst);
                    }
                }

                List<Vertex> vertexList = new List<Vertex>();

                foreach (Point pt in ptsList)
                {
                    vertexList.Add(new Vertex(1, pt.X, pt.Y, 0));
                }

                // convert to square feet
                double tempAreaSqFt = Math.Round(GetArea(vertexList, DesignPanel, false, showFill) / 144 + padding, 0);

                // Same conversion as the selection estimate: the area is divided by 144, padded
                // once and rounded, and selection is passed as false.
                AreaLbl.Content = String.Format("{0} Sq. Ft.", tempAreaSqFt);
            }
        }

        /// <summary>
        /// Uses this tab's own panel and sample box.
        /// </summary>
        public void ShowCompositeZone(bool show)
        {
            ShowCompositeZone(DesignPanel, SamplesTb, show);
        }

        /// <summary>
        /// The composite use zone drawn on a panel, its sample count read from (and clamped into)
        /// SamplesTb; the site plan draws its own with it too.
        /// </summary>
        public static void ShowCompositeZone(PanelControl2D DesignPanel, TextBox SamplesTb, bool show)
        {
            IEnumerable<Path> zNLPath = DesignPanel.Children.Cast<UIElement>()
                .Where(temp => temp is Path && (temp as Path).Tag.ToString() == "UseZone").Select(temp => temp as Path);

            // Old "UseZone" paths are removed first so repeated calls do not stack outlines.
            // ToArray copies them because removing from Children while this lazy query enumerates
            // it would break the enumeration.
            foreach (Path tempPath in zNLPath.ToArray())
            {
                DesignPanel.Children.Remove(tempPath);
            }

            List<Path> zNLPathList = new List<Path>();

            Path tempComponentShapes = new Path();

            // Uses the same placement and running union as EstimateUZArea, so the drawn outline
            // matches the shape that estimate measures.
            foreach (UIElement uie in DesignPanel.Children)
            {
                if (uie is Component2D)
                {
                    Component2D component2D = uie as Component2D;

                    if (component2D.Content is Canvas)
                    {
                        Canvas drawableCanvas = component2D.Content as Canvas;

                        foreach (UIElement uie2 in drawableCanvas.Children)
                        {
                            if (uie2 is Path)
                            {
                                Path temp = uie2 as Path;

                                zNLPathList.Add(temp);

                                //get path data for the path and clone it
                                Geometry g = temp.Data.Clone();

                                TranslateTransform tempTrans = new TranslateTransform(Canvas.GetLeft(component2D), Canvas.GetTop(component2D));
                                RotateTransform rotateTrans = new RotateTransform(-component2D.Rotation, component2D.Position.X, component2D.Position.Y);

                                g.Transform = new MatrixTransform(g.Transform.Value * tempTrans.Value);
                                g.Transform = new MatrixTransform(g.Transform.Value * rotateTrans.Value);

                                CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Union, tempComponentShapes.Data, g);
                                tempComponentShapes.Data = combinedGeometry;
                            }
                        }
                    }
                }
            }

            // When show is false nothing new is drawn, so the earlier removal leaves the panel
            // without a composite outline.
            if (show && tempComponentShapes.Data != null)
            {
                //get the outlined geometry of the combined component shapes
                PathGeometry pathGeo = tempComponentShapes.Data.GetOutlinedPathGeometry();

                List<Point> ptsList = new List<Point>();

                foreach (PathFigure figure in pathGeo.Figures)
                {
                    // One dashed path is added for each outline figure, each tagged "UseZone". A
                    // composite with several separate areas therefore yields several paths, and
                    // the selection estimate measures each one separately.
                    Path tempPath = new Path();

                    //create a new path geometry containing only this figure
                    var figureGeo = new PathGeometry();
                    figureGeo.Figures.Add(figure);

                    Point testFirst;
                    Point testAngle;

                    int sampleCount = 1000;

                    try
                    {
                        // Same 5–1000 clamp as the estimates, read again for every figure.
                        Int32.TryParse(SamplesTb.Text, out sampleCount);

                        if (sampleCount < 5)
                        {
                            sampleCount = 5;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                        else if (sampleCount > 1000)
                        {
                            sampleCount = 1000;
                            SamplesTb.Text = String.Format("{0}", sampleCount);
                        }
                    }
                    catch
                    {
                        sampleCount = 1000;
                        SamplesTb.Text = String.Format("{0}", sampleCount);
                    }

                    for (int i = 0; i < sampleCount; i++)
                    {
                        double dist = (double)i / (sampleCount - 1);
                        figureGeo.GetPointAtFractionLength(dist, out testFirst, out testAngle);

                        ptsList.Add(testFirst);

                        // Each sample also adds a tiny transparent line tagged "TEMP_DOT". These
                        // lines are not cleared at the start of this method, only in the hide
                        // branch below, which is why the refresh handler hides before it shows.
                        Line l = new Line()
                        {
                            X1 = testFirst.X,
                            Y1 = testFirst.Y,
                            X2 = testFirst.X + .1,
                            Y2 = testFirst.Y + .1,
                            Stroke = Brushes.Transparent,
                            StrokeThickness = 4,
                            Opacity = 0.5,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Tag = "TEMP_DOT"
                        };

                        DesignPanel.Children.Add(l);                        
                    }

                    {
                        // figureGeo already holds panel coordinates taken from the union, so the
                        // drawn path needs no transform.
                        tempPath.Data = figureGeo;
                        tempPath.Tag = "UseZone";
                        tempPath.Stroke = Brushes.Black;
                        tempPath.StrokeDashArray = new DoubleCollection { 10, 5 };
                        tempPath.StrokeThickness = 0.5;
                        tempPath.Opacity = 1.0;

                        DesignPanel.Children.Add(tempPath);
                    }
                }
            }

            // Original component paths are made transparent while the composite is shown and
            // turned black again when it is hidden.
            foreach(Path drawPath in zNLPathList)
            {
                if(show)
                {
                    drawPath.Stroke = Brushes.Transparent;
                }
                else
                {
                    drawPath.Stroke = Brushes.Black;

                    // Cleanup runs inside the loop over component paths, so with no component
                    // paths the "TEMP_DOT" lines and "TEMP" polygons stay on the panel; after the
                    // first pass, later passes find nothing left to remove.
                    List<Line> lineList = new List<Line>();
                    List<Polygon> polyList = new List<Polygon>();

                    foreach (object obj in DesignPanel.Children)
                    {
                        // Tag is checked for null first, so untagged shapes are skipped instead of
                        // failing on ToString.
                        if(obj is Line && (obj as Line).Tag != null && (obj as Line).Tag.ToString() == "TEMP_DOT")
                        {
                            lineList.Add(obj as Line);
                        }

                        if (obj is Polygon && (obj as Polygon).Tag != null && (obj as Polygon).Tag.ToString() == "TEMP")
                        {
                            polyList.Add(obj as Polygon);
                        }
                    }

                    // Removal happens after the scan because changing Children inside the foreach
                    // over it would break that enumeration.
                    foreach(Line remLine in lineList)
                    {
                        DesignPanel.Children.Remove(remLine);
                    }

                    foreach (Polygon remPoly in polyList)
                    {
                        DesignPanel.Children.Remove(remPoly);
                    }
                }
            }

            // Forces a layout pass so the added or removed shapes are arranged before any zoom or
            // estimate that follows.
            DesignPanel.UpdateLayout();
        }

        /// <summary>
        /// Returns zero for fewer than three vertices. Otherwise it adds GetDeterminant for every
        /// consecutive pair, starting with the closing pair from the last vertex back to the first,
        /// then halves the sum and multiplies it by the correction factor. No absolute value is
        /// taken, so the result keeps the sign of that sum.
        /// </summary>
        private static double GetArea(IList<Vertex> vertices)
        {
            // empirical correction factor
            double CORRECTION_FACTOR = 0.9281660757746837;

            if (vertices.Count < 3)
            {
                return 0;
            }
            else
            {
                double dResult = GetDeterminant(vertices[vertices.Count - 1].X, vertices[vertices.Count - 1].Y, vertices[0].X, vertices[0].Y);
                for (int ctr = 1; ctr < vertices.Count; ctr++)
                {
                    dResult += GetDeterminant(vertices[ctr - 1].X, vertices[ctr - 1].Y, vertices[ctr].X, vertices[ctr].Y);
                }

                return (dResult / 2) * CORRECTION_FACTOR;
            }
        }

        /// <summary>
        /// Hiding and then showing rebuilds the composite from scratch: old "TEMP_DOT" lines are
        /// cleared and strokes restored before the outline is redrawn. The toggle is then set to
        /// match and the view is zoomed to extents. A sender whose Name contains "1" asks for fill,
        /// and padding is 0 either way.
        /// </summary>
        private void btnRefreshAreaEstimate_Click(object sender, RoutedEventArgs e)
        {
            ShowCompositeZone(false);
            ShowCompositeZone(true);
            btnShowCompositeZone.IsChecked = true;
            Button_ZoomExtents_Click(null, null);

            if (sender is Button && (sender as Button).Name.Contains("1"))
                EstimateUZAreaForSelection(0, true);
            else
                EstimateUZAreaForSelection(0, false);
        }

        /// <summary>
        /// Changes zoom factor by given amount.
        /// </summary>
        public void Zoom(double factor, bool scroll)
        {
            // Scales the panel's LayoutTransform by factor, compounding with earlier zooms, and
            // keeps CurrentZoomFactor as the running product; for example, 1.5 with a factor of 2
            // gives 3. The viewport centre is first taken in panel coordinates so it can be
            // scrolled back into the centre afterwards.
            if (Scroller != null)
            {
                //HERE IS THE TIP: translate the positions that are on scrollers into positions that are on panel
                Point pointShouldBeStationary = Scroller.TranslatePoint(new Point(Scroller.ViewportWidth / 2, Scroller.ViewportHeight / 2), DesignPanel);

                //get reference to transform that is being attained to panel

                Matrix m = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

                // The factor is reduced so the product lands on the limit; for example, at 2 with
                // a maximum of 4, a factor of 3 becomes 2. The strict check below then compares a
                // product equal to the limit, up to rounding, so a clamped step may leave the zoom
                // unchanged.
                if (CurrentZoomFactor * factor > _maxZoomFactor)
                {
                    factor = _maxZoomFactor / CurrentZoomFactor;
                }

                if (CurrentZoomFactor * factor < _minZoomFactor)
                {
                    factor = _minZoomFactor / CurrentZoomFactor;
                }

                if (CurrentZoomFactor * factor > _minZoomFactor && CurrentZoomFactor * factor < _maxZoomFactor)
                {
                    m.Scale(factor, factor);
                    ((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(m);
                    CurrentZoomFactor *= factor;

                    // Scrolling follows only an applied zoom, and only when scroll is true.
                    if (scroll) ScrollToPanelPositionCentered(pointShouldBeStationary);
                }
            }
        }

        /// <summary>
        /// Change zoom by given amount. It takes another parameter which will contain mouse arguments. This will be needed in case if we want to scroll to the mouse pointer position when zooming. It will zoom on the point where mouse is currently in.
        /// </summary>
        /// <param name="factor">Positive or negative float number that will change Zoom by given amount.</param>
        /// <param name="e"></param>
        public void Zoom(double factor, System.Windows.Input.MouseEventArgs e)
        {
            if (Scroller != null)
            {
                // Same clamped, compounding zoom as the other overload, but the point kept still
                // is the one under the mouse. Its position on this tab, shifted by fixed offsets,
                // is used as a viewport point and translated into panel coordinates.
                double currentPosX = Math.Round(e.GetPosition(this).X - 6, 0);
                double currentPosY = Math.Round(e.GetPosition(this).Y - 63, 0);

                Point pointToGoailTo = new Point(currentPosX, currentPosY);

                //HERE IS THE TIP: translate the positions that are on scrollers into positions that are on panel
                Point pointShouldBeStationary = Scroller.TranslatePoint(pointToGoailTo, DesignPanel);

                //get reference to transform that is being attained to panel
                Matrix m = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

                if (CurrentZoomFactor * factor > MaxZoomFactor)
                {
                    factor = MaxZoomFactor / CurrentZoomFactor;
                }

                if (CurrentZoomFactor * factor < MinZoomFactor)
                {
                    factor = MinZoomFactor / CurrentZoomFactor;
                }

                if (CurrentZoomFactor * factor > _minZoomFactor && CurrentZoomFactor * factor < _maxZoomFactor)
                {
                    m.Scale(factor, factor);
                    ((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(m);
                    CurrentZoomFactor *= factor;
                }

                // Runs even when the zoom step was rejected, passing both the panel point and the
                // viewport point it should return to.
                ScrollToPanelPositionCentered(pointShouldBeStationary, pointToGoailTo);
            }
        }

        private void btnRotateComponentLeft_Click(object sender, RoutedEventArgs e)
        {
            // The rotation itself is done by CommandRotateLeft; this handler only forwards the
            // click.
            CommandRotateLeft();
        }

        private void btnRotateComponentRight_Click(object sender, RoutedEventArgs e)
        {
            CommandRotateRight();
        }

        private void Button_SetTool_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var toggleBtn = sender as FrameworkElement;
                // A checked toggle selects _tools[2] and an unchecked one selects _tools[0]. If
                // the sender is not a ToggleButton, the cast yields null and reading IsChecked
                // throws; an indeterminate three-state toggle makes .Value throw. Either way the
                // catch leaves the panel with no tool.
                if ((sender as ToggleButton).IsChecked.Value)
                    DesignPanel.CurrentTool = _tools[2];
                else
                    DesignPanel.CurrentTool = _tools[0];
            }
            catch (Exception)
            {
                DesignPanel.CurrentTool = null;
            }
        }
    }
}
