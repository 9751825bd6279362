/*
 * Measures and reports the layout of a site-plan window, and handles pointer telemetry and
 * middle-button panning of its 2D view. Grid_MouseMove shares a pan anchor (temp) and a latch
 * (_panDC) across mouse-move events, and turns pointer motion into scroll offsets scaled by
 * CurrentZoomFactor. The three GetSitePlanDimensions variants walk every Component2D on
 * SitePlan2D, gather the Paths tagged USEZONE or OUTLINE, and merge their bounds into one overall
 * width and length. When asked, they also write that size to UtilityMsgTb in architectural text,
 * feet and meters. The second and third variants also place small tagged ellipse markers on
 * SitePlan2D and clear the previous set on each call.
 */
using PlayDesigner.Data_Structures;

using StringHelper;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {

        #region Sliders
        /// <summary>
        /// Runs on every pointer move over the grid, and does three separate jobs in order:
        /// telemetry update, pan anchoring and scrolling, and releasing the pan latch.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Telemetry is only refreshed while the 2D row is visible, that is, laid out with a
            // non-zero height.
            if (Row2D.ActualHeight > 0)
            {
                Point pointerLocation = e.GetPosition(SitePlan2D);
                // Rounds to whole units, so the telemetry shows integers; for example, a pointer
                // at (120.6, 45.4) is reported as (121, 45).
                var X = Math.Round(pointerLocation.X, 0);
                var Y = Math.Round(pointerLocation.Y, 0);

                Update2DTelemetry(X, Y);
            }

            //Pan 2D screen
            if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null)
            {
                // The anchor is captured once per press. The 2D pan keeps it until release, so
                // later moves measure from that first point; the 3D pan moves it to each pointer
                // location.
                if (!_panDC)
                {
                    // The latch is set before the scrolling block below runs in this same event,
                    // so the first move of a press already scrolls, by zero, because the anchor
                    // equals the pointer.
                    _panDC = true;

                    //this uses the drawing canvas without margin (which must be changed when scaling drawing canvas)
                    if (Row3D.ActualHeight > 0)
                        temp = e.GetPosition(SitePlan3DHostingGrid);
                    else
                        temp = e.GetPosition(DrawingCanvas);
                }
            }

            // Scrolls only after an anchor exists; the 3D row being visible decides which element
            // the pointer is measured against, matching the element used when the anchor was
            // taken.
            if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null)
            {
                if (_panDC)
                {
                    if (Row3D.ActualHeight > 0)
                    {
                        Point pointerLocation = e.GetPosition(SitePlan3DHostingGrid);

                        Debug.WriteLine("pointer: {0}", pointerLocation);
                        Debug.WriteLine("temp: {0}", temp);

                        // Both branches reduce to anchor minus pointer, so dragging right gives a
                        // negative delta; for example, with an anchor at X=100, a pointer at 130
                        // gives -30 and a pointer at 80 gives +20, and each is multiplied by
                        // CurrentZoomFactor before it is added to the offset.
                        double deltaX;
                        if (pointerLocation.X > temp.X)
                            deltaX = -(pointerLocation.X - temp.X);
                        else
                            deltaX = temp.X - pointerLocation.X;

                        double deltaY;
                        if (pointerLocation.Y > temp.Y)
                            deltaY = -(pointerLocation.Y - temp.Y);
                        else
                            deltaY = temp.Y - pointerLocation.Y;

                        Debug.WriteLine("delta-x: {0}", deltaX);
                        Debug.WriteLine("delta-y: {0}", deltaY);

                        //this uses the drawing canvas without margin (which must be changed when scaling drawing canvas)
                        SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + (deltaX * CurrentZoomFactor));
                        SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + (deltaY * CurrentZoomFactor));
                        // Moving the anchor to the current pointer makes each 3D-mode scroll step
                        // only the motion since the last event, rather than since the press.
                        temp = pointerLocation;
                    }
                    else
                    {
                        // In 2D mode the pointer is read relative to DrawingCanvas, and the anchor
                        // is not moved afterwards.
                        Point pointerLocation = e.GetPosition(DrawingCanvas);

                        Debug.WriteLine("pointer: {0}", pointerLocation);
                        Debug.WriteLine("temp: {0}", temp);

                        double deltaX;
                        if (pointerLocation.X > temp.X)
                            deltaX = -(pointerLocation.X - temp.X);
                        else
                            deltaX = temp.X - pointerLocation.X;

                        double deltaY;
                        if (pointerLocation.Y > temp.Y)
                            deltaY = -(pointerLocation.Y - temp.Y);
                        else
                            deltaY = temp.Y - pointerLocation.Y;

                        Debug.WriteLine("delta-x: {0}", deltaX);
                        Debug.WriteLine("delta-y: {0}", deltaY);

                        //this uses the drawing canvas without margin (which must be changed when scaling drawing canvas)
                        SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + (deltaX * CurrentZoomFactor));
                        SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + (deltaY * CurrentZoomFactor));
                    }
                }
            }

            // Clearing the latch lets the next middle-button press capture a new anchor; this
            // reset happens only when a move event arrives with the button up.
            if (e.MiddleButton == MouseButtonState.Released)
            {
                _panDC = false;
            }
        }
        #endregion

        #region Dimensions
        /// <summary>
        /// The title shows the window's own Width and Height, rounded to whole units, not the
        /// grid's new size from the event arguments.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Title = String.Format("SitePlan ({0} x {1})", Math.Round(Width, 0), Math.Round(Height, 0));
        }

        /// <summary>
        /// Reads two "x,y" text fields, computes the distance between the two points with
        /// GetDistance, and shows it to two decimals in DistanceTb.
        /// </summary>
        private void GetDistanceBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Debug.WriteLine("Getting distance");

                Button button = sender as Button;

                string X1Y1String = X1Y1_2D.Text.Trim();
                string X2Y2String = X2Y2_2D.Text.Trim();

                // Both fields need a comma and at least three characters; if either check fails,
                // DistanceTb keeps its previous text.
                if (X1Y1String.Contains(",") && X1Y1String.Length >= 3 && X2Y2String.Contains(",") && X2Y2String.Length >= 3)
                {
                    // Only the first two comma-separated parts are used, so "1,2,3" is read as the
                    // point (1, 2).
                    List<string> x1y1Parts = X1Y1String.Split(',').ToList();
                    List<string> x2y2Parts = X2Y2String.Split(',').ToList();

                    double x1, y1, x2, y2;

                    // A part that fails to parse becomes 0 through the out parameter, so "a,5" is
                    // read as (0, 5) and no error is shown.
                    Double.TryParse(x1y1Parts[0], out x1);
                    Double.TryParse(x1y1Parts[1], out y1);

                    Double.TryParse(x2y2Parts[0], out x2);
                    Double.TryParse(x2y2Parts[1], out y2);

                    Point p1 = new Point(x1, y1);
                    Point p2 = new Point(x2, y2);

                    double distance = GetDistance(p1, p2);

                    // For example, a distance of 5.3851 is displayed as "5.39".
                    DistanceTb.Text = Math.Round(distance, 2).ToString();
                }
            }
        }
        

        /// <summary>
        /// Finds each component's tagged zone bounds in the component's own coordinates, maps just
        /// the minimum and maximum corners of those bounds into site-plan space, and returns the
        /// extent that covers all of them.
        /// </summary>
        private (double width, double length) GetSitePlanDimensions1(bool showText)
        {//determine how much of the field is used

            List<(Component2D component, Rect bounds)> components2DDimensions_List = new();
            IEnumerable<Component2D> components =
                     from comp in SitePlan2D.Children.Cast<object>()
                     where comp is Component2D
                     select (comp as Component2D);

            foreach (Component2D component in components)
            {
                // Tag matching ignores case. Content must be a Canvas, and a Path with a null Tag
                // is skipped.
                IEnumerable<Path> useZones =
                 from temp in (component.Content as Canvas).Children.Cast<UIElement>()
                 where temp is Path
                 && temp is Path && ((temp as Path).Tag?.ToString().ToUpper() == "USEZONE" || (temp as Path).Tag?.ToString().ToUpper() == "OUTLINE")
                 select temp as Path;

                // A default Rect is a zero-size rectangle at the origin, not Rect.Empty, so a
                // component with no tagged paths still adds its mapped local origin to the totals.
                Rect zoneBounds = new();
                bool isFirst = true;

                foreach (Path zone in useZones)
                {
                    // Data.Bounds is the geometry's own bounding box; it does not include any
                    // transform set on the Path itself.
                    Rect shapeBounds = zone.Data.Bounds;

                    // The first rectangle seeds the union; joining it to the default rectangle
                    // would wrongly add the point (0,0) to the bounds.
                    if (isFirst)
                    {
                        zoneBounds = shapeBounds;
                        isFirst = false;
                    }
                    else
                        zoneBounds.Union(shapeBounds);
                }

                components2DDimensions_List.Add(new(component, zoneBounds));
            }

            double overallMinX, overallMinY, overallMaxX, overallMaxY;

            // These sentinels are replaced by the first component; with no Component2D children,
            // the returned width and length come out as negative infinity.
            overallMinX = double.MaxValue;
            overallMinY = double.MaxValue;
            overallMaxX = double.MinValue;
            overallMaxY = double.MinValue;

            foreach ((Component2D component, Rect zoneBounds) in components2DDimensions_List)
            {
                //adjust points
                Point min2D = new(zoneBounds.X, zoneBounds.Y);
                Point max2D = new(zoneBounds.X + zoneBounds.Width, zoneBounds.Y + zoneBounds.Height);

                // Only these two opposite corners go through GetPointRelativeToSitePlan2D, and the
                // overall minimum and maximum are taken from the mapped points.
                Point min3D = GetPointRelativeToSitePlan2D(min2D, component);
                Point max3D = GetPointRelativeToSitePlan2D(max2D, component);

                overallMinX = Math.Min(overallMinX, min3D.X);
                overallMaxX = Math.Max(overallMaxX, max3D.X);

                overallMinY = Math.Min(overallMinY, min3D.Y);
                overallMaxY = Math.Max(overallMaxY, max3D.Y);
            }

            // The extent is measured from the smallest mapped minimum to the largest mapped
            // maximum across all components, so any gaps between components count toward the size.
            double width = overallMaxX - overallMinX;
            double length = overallMaxY - overallMinY;

            if (showText)
            {
                // Values are treated as inches, so feet are rounded up and meters are rounded to
                // three places; for example, a width of 150 gives 150/12 = 12.5, shown as 13 feet
                // and 3.81 m.
                try
                {
                    string widthText = Numbers.ConvertToArchitecturalText(width, 1);
                    string lengthText = Numbers.ConvertToArchitecturalText(length, 1);

                    double widthFeet = Math.Ceiling(width / 12);
                    double lengthFeet = Math.Ceiling(length / 12);

                    double widthMeters = Math.Round(width / 12 * 0.3048, 3);
                    double lengthMeters = Math.Round(length / 12 * 0.3048, 3);

                    UtilityMsgTb.Text = String.Format("{0} ({1}' / {2}m) W x {3} ({4}' / {5}m) L", widthText, widthFeet, widthMeters, lengthText, lengthFeet, lengthMeters);
                }
                catch { }
            }

            return (width, length);
        }

        /// <summary>
        /// Gathers the actual outline points of each tagged path, converts them into SitePlan2D
        /// coordinates, and takes an axis-aligned box around them, so transforms on the paths and
        /// their containers are included in the result.
        /// </summary>
        private (double width, double length) GetSitePlanDimensions2(bool showText, bool showDebugPoints = false)
        {
            List<(Component2D component, Rect bounds)> components2DDimensions_List = new();

            // Remove old debug points
            var debugPoints = SitePlan2D.Children.OfType<Ellipse>()
                .Where(e => e.Tag?.ToString() == "DebugPoint").ToList();
            // The markers were copied to a list first, so removing them does not change the
            // collection that is being enumerated.
            foreach (var debugPoint in debugPoints)
            {
                SitePlan2D.Children.Remove(debugPoint);
            }

            // Process each component
            var components = SitePlan2D.Children.Cast<object>()
                .Where(comp => comp is Component2D)
                .Select(comp => comp as Component2D)
                .ToList();

            // The components were copied to a list before this loop, because the loop adds marker
            // ellipses to SitePlan2D.Children; enumerating that collection lazily while it grows
            // would fail.
            foreach (Component2D component in components)
            {
                // Get all relevant path elements from the component's canvas
                var useZones = (component.Content as Canvas).Children.Cast<UIElement>()
                    .Where(temp => temp is Path path &&
                                   (path.Tag?.ToString().ToUpper() == "USEZONE" ||
                                    path.Tag?.ToString().ToUpper() == "OUTLINE"))
                    .Select(temp => temp as Path);

                // Rect.Empty marks a component with no tagged paths, and such components are
                // skipped in the totals further down.
                Rect combinedBounds = Rect.Empty;
                bool isFirstPath = true;

                foreach (var path in useZones)
                {
                    // Transform path points to SitePlan2D coordinates
                    var transform = path.TransformToAncestor(SitePlan2D);
                    var transformedPoints = new List<Point>();

                    // Flattening replaces curves with line segments, so the points taken below
                    // follow arcs approximately instead of using their control points.
                    Geometry geometry = path.Data.GetFlattenedPathGeometry();

                    // First priority: Use PathGeometry always when available
                    if (geometry is PathGeometry pathGeometry)
                    {
                        // Extract all points from PathGeometry directly
                        foreach (PathFigure figure in pathGeometry.Figures)
                        {
                            // Add the starting point of the figure
                            transformedPoints.Add(figure.StartPoint);

                            // Process every segment in the figure
                            foreach (var segment in figure.Segments)
                            {
                                // Only polyline and line segments add points; the start of each
                                // figure is already added above.
                                if (segment is PolyLineSegment polyLineSegment)
                                {
                                    // Add points from PolyLineSegment
                                    transformedPoints.AddRange(polyLineSegment.Points);
                                }
                                else if (segment is LineSegment lineSegment)
                                {
                                    // Add the end point of a LineSegment
                                    transformedPoints.Add(lineSegment.Point);
                                }
                            }
                        }
                    }
                    // Handle RectangleGeometry as a separate case
                    else if (path.Data is RectangleGeometry rectangleGeometry)
                    {
                        Rect rect = rectangleGeometry.Rect; // Get the rectangle's bounds

                        // Add the corners of the rectangle
                        transformedPoints.Add(new Point(rect.X, rect.Y));
                        transformedPoints.Add(new Point(rect.X + rect.Width, rect.Y));
                        transformedPoints.Add(new Point(rect.X + rect.Width, rect.Y + rect.Height));
                        transformedPoints.Add(new Point(rect.X, rect.Y + rect.Height));
                    }
                    // Handle EllipseGeometry
                    else if (path.Data is EllipseGeometry ellipseGeometry)
                    {
                        // Approximate the ellipse with a polygon
                        double rx = ellipseGeometry.RadiusX;
                        double ry = ellipseGeometry.RadiusY;
                        Point center = ellipseGeometry.Center;

                        for (double angle = 0; angle < 360; angle += 15) // 24 points
                        {
                            double radians = angle * Math.PI / 180;
                            double px = center.X + rx * Math.Cos(radians);
                            double py = center.Y + ry * Math.Sin(radians);
                            transformedPoints.Add(new Point(px, py));
                        }
                    }

                    // Fallback: Use path.Data's bounding box if no points were found
                    if (!transformedPoints.Any())
                    {
                        // Uses the four corners of the geometry's local bounding box when the
                        // shape branches produced no points.
                        Rect bounds = path.Data.Bounds;
                        transformedPoints.Add(new Point(bounds.X, bounds.Y));
                        transformedPoints.Add(new Point(bounds.X + bounds.Width, bounds.Y));
                        transformedPoints.Add(new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height));
                        transformedPoints.Add(new Point(bounds.X, bounds.Y + bounds.Height));
                    }

                    // Transform points to match 2D space
                    var externalPoints = new List<Point>();
                    foreach (var point in transformedPoints)
                    {
                        // Converts a point from the path's local space to SitePlan2D space; this
                        // includes every transform between the path and SitePlan2D.
                        Point externalPoint = transform.Transform(point);
                        externalPoints.Add(externalPoint);

                        // Add debug ellipse (visualization only)
                        var ellipse = new Ellipse
                        {
                            Width = 5,
                            Height = 5,
                            Fill = showDebugPoints ? Brushes.Red : Brushes.Transparent,
                            Tag = "DebugPoint"
                        };
                        // Subtracting half of the 5-unit size centers each marker on its point.
                        Canvas.SetLeft(ellipse, externalPoint.X - 2.5);
                        Canvas.SetTop(ellipse, externalPoint.Y - 2.5);
                        // Markers are added even when they are transparent, so each call leaves
                        // one ellipse per point on SitePlan2D until the next call removes them.
                        SitePlan2D.Children.Add(ellipse);
                    }

                    // Calculate bounding box of the transformed points
                    var minX = externalPoints.Min(p => p.X);
                    var maxX = externalPoints.Max(p => p.X);
                    var minY = externalPoints.Min(p => p.Y);
                    var maxY = externalPoints.Max(p => p.Y);
                    // The box is aligned to SitePlan2D's axes after the transform; for example,
                    // transformed points (10,40), (30,5) and (25,60) give a rectangle at (10,5)
                    // that is 20 wide and 55 tall.
                    var transformedBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

                    if (isFirstPath)
                    {
                        combinedBounds = transformedBounds;
                        isFirstPath = false;
                    }
                    else
                    {
                        // Rect.Union grows the rectangle in place to cover both rectangles.
                        combinedBounds.Union(transformedBounds);
                    }
                }

                // Add bounds for this component
                components2DDimensions_List.Add(new(component, combinedBounds));
            }

            // Calculate overall dimensions for all components
            double overallMinX, overallMinY, overallMaxX, overallMaxY;

            overallMinX = double.MaxValue;
            overallMinY = double.MaxValue;
            overallMaxX = double.MinValue;
            overallMaxY = double.MinValue;

            foreach ((Component2D component, Rect zoneBounds) in components2DDimensions_List)
            {
                // Skipping empty rectangles keeps Rect.Empty's infinite coordinates out of the
                // minimum and maximum.
                if (zoneBounds.IsEmpty)
                    continue;

                overallMinX = Math.Min(overallMinX, zoneBounds.X);
                overallMaxX = Math.Max(overallMaxX, zoneBounds.X + zoneBounds.Width);

                overallMinY = Math.Min(overallMinY, zoneBounds.Y);
                overallMaxY = Math.Max(overallMaxY, zoneBounds.Y + zoneBounds.Height);
            }

            // If every component was skipped, the sentinels were never replaced, and both results
            // are negative infinity.
            double width = overallMaxX - overallMinX;
            double length = overallMaxY - overallMinY;

            if (showText)
            {
                try
                {
                    string widthText = Numbers.ConvertToArchitecturalText(width, 1);
                    string lengthText = Numbers.ConvertToArchitecturalText(length, 1);

                    double widthFeet = Math.Ceiling(width / 12);
                    double lengthFeet = Math.Ceiling(length / 12);

                    double widthMeters = Math.Round(width / 12 * 0.3048, 3);
                    double lengthMeters = Math.Round(length / 12 * 0.3048, 3);

                    UtilityMsgTb.Text = String.Format("{0} ({1}' / {2}m) W x {3} ({4}' / {5}m) L", widthText, widthFeet, widthMeters, lengthText, lengthFeet, lengthMeters);
                }
                catch { }
            }

            // Return overall width and length
            return (width, length);
        }

        /// <summary>
        /// Follows the same point-gathering approach as the version above, but first moves the work
        /// to the UI thread, and skips any path that is outside SitePlan2D's visual tree or whose
        /// transform cannot be found.
        /// </summary>
        private (double width, double length) GetSitePlanDimensions3(bool showText, bool showDebugPoints = false)
        {
            // The argument is overwritten here, so every marker this method draws is red.
            showDebugPoints = true;

            // Ensure we are on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // When called from another thread, this hands the call to GetSitePlanDimensions on
                // the UI thread and returns its result, so the code below runs only on the UI
                // thread.
                return Application.Current.Dispatcher.Invoke(() =>
                    GetSitePlanDimensions(showText, showDebugPoints));
            }

            // List to hold each component's bounding box.
            var components2DDimensions_List = new List<(Component2D component, Rect bounds)>();

            // Remove old debug points.
            var debugPoints = SitePlan2D.Children.OfType<Ellipse>()
                .Where(e => e.Tag?.ToString() == "DebugPoint").ToList();
            foreach (var debugPoint in debugPoints)
            {
                SitePlan2D.Children.Remove(debugPoint);
            }

            // Process each Component2D in the SitePlan2D.
            var components = SitePlan2D.Children.Cast<object>()
                .Where(comp => comp is Component2D)
                .Select(comp => comp as Component2D)
                .ToList();

            // The component list was copied before this loop for the same reason as above: markers
            // are added to SitePlan2D.Children inside it.
            foreach (Component2D component in components)
            {
                // Get all Path elements with Tag "USEZONE" or "OUTLINE" within the component's canvas.
                var useZones = (component.Content as Canvas)?.Children.Cast<UIElement>()
                    .Where(temp => temp is Path path &&
                                   (path.Tag?.ToString().ToUpper() == "USEZONE" ||
                                    path.Tag?.ToString().ToUpper() == "OUTLINE"))
                    .Select(temp => temp as Path);

                // Starts empty, so a component whose canvas has no tagged paths is left out of the
                // totals.
                Rect combinedBounds = Rect.Empty;
                bool isFirstPath = true;

                foreach (var path in useZones)
                {
                    if (path == null)
                    {
                        Console.WriteLine("Warning: Encountered a null ShapePath in useZones.");
                        continue;
                    }

                    // Check if the path is a descendant of SitePlan2D.
                    bool isDescendant = false;
                    DependencyObject current = path;
                    // Walks up the visual tree from the path; TransformToAncestor below needs
                    // SitePlan2D to be an ancestor, so paths that are not inside it are logged and
                    // skipped.
                    while (current != null)
                    {
                        if (current == SitePlan2D)
                        {
                            isDescendant = true;
                            break;
                        }
                        current = VisualTreeHelper.GetParent(current);
                    }
                    if (!isDescendant)
                    {
                        Console.WriteLine("Warning: SitePlan2D is not an ancestor of ShapePath with Tag " + path.Tag + ". Skipping this ShapePath.");
                        continue;
                    }

                    // Declare the transform variable outside the try block.
                    GeneralTransform transform = null;
                    // Any exception while getting the transform skips only this path, and the
                    // other paths and components are still measured.
                    try
                    {
                        transform = path.TransformToAncestor(SitePlan2D);
                    }
                    catch (InvalidOperationException ioe)
                    {
                        Console.WriteLine("Error: Failed to get transformation for ShapePath with Tag " + path.Tag + ". Exception: " + ioe.Message);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Unexpected error while getting transformation for ShapePath with Tag " + path.Tag + ". Exception: " + ex.Message);
                        continue;
                    }

                    var transformedPoints = new List<Point>();

                    // Attempt to flatten the path geometry for accurate points.
                    Geometry geometry = path.Data.GetFlattenedPathGeometry();

                    // Every point from the flattened figures is gathered before any transform is
                    // applied; the conversion to SitePlan2D space happens later, point by point.
                    if (geometry is PathGeometry pathGeometry)
                    {
                        foreach (PathFigure figure in pathGeometry.Figures)
                        {
                            transformedPoints.Add(figure.StartPoint);
                            foreach (var segment in figure.Segments)
                            {
                                if (segment is PolyLineSegment polyLineSegment)
                                {
                                    transformedPoints.AddRange(polyLineSegment.Points);
                                }
                                else if (segment is LineSegment lineSegment)
                                {
                                    transformedPoints.Add(lineSegment.Point);
                                }
                            }
                        }
                    }
                    else if (path.Data is RectangleGeometry rectangleGeometry)
                    {
                        Rect rect = rectangleGeometry.Rect;
                        transformedPoints.Add(new Point(rect.X, rect.Y));
                        transformedPoints.Add(new Point(rect.X + rect.Width, rect.Y));
                        transformedPoints.Add(new Point(rect.X + rect.Width, rect.Y + rect.Height));
                        transformedPoints.Add(new Point(rect.X, rect.Y + rect.Height));
                    }
                    else if (path.Data is EllipseGeometry ellipseGeometry)
                    {
                        double rx = ellipseGeometry.RadiusX;
                        double ry = ellipseGeometry.RadiusY;
                        Point center = ellipseGeometry.Center;
                        // Steps of 15 degrees, starting at (center.X + rx, center.Y), give 24
                        // points on the ellipse.
                        for (double angle = 0; angle < 360; angle += 15)
                        {
                            double radians = angle * Math.PI / 180;
                            double px = center.X + rx * Math.Cos(radians);
                            double py = center.Y + ry * Math.Sin(radians);
                            transformedPoints.Add(new Point(px, py));
                        }
                    }

                    // Fallback: Use the Data's bounds if no valid points were found.
                    if (!transformedPoints.Any())
                    {
                        Rect bounds = path.Data.Bounds;
                        transformedPoints.Add(new Point(bounds.X, bounds.Y));
                        transformedPoints.Add(new Point(bounds.X + bounds.Width, bounds.Y));
                        transformedPoints.Add(new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height));
                        transformedPoints.Add(new Point(bounds.X, bounds.Y + bounds.Height));
                    }

                    // Every gathered point is converted and marked before the bounding box is
                    // computed, so the markers show exactly the points that were measured.
                    var externalPoints = new List<Point>();
                    foreach (var point in transformedPoints)
                    {
                        // Transform each point into SitePlan2D's coordinate space.
                        Point externalPoint = transform.Transform(point);
                        externalPoints.Add(externalPoint);

                        // Debug: Add an ellipse at the transformed point (red if showDebugPoints is true, transparent otherwise).
                        var ellipse = new Ellipse
                        {
                            Width = 5,
                            Height = 5,
                            Fill = showDebugPoints ? Brushes.Red : Brushes.Transparent,
                            Tag = "DebugPoint"
                        };
                        Canvas.SetLeft(ellipse, externalPoint.X - 2.5);
                        Canvas.SetTop(ellipse, externalPoint.Y - 2.5);
                        SitePlan2D.Children.Add(ellipse);
                    }

                    var minX = externalPoints.Min(p => p.X);
                    var maxX = externalPoints.Max(p => p.X);
                    var minY = externalPoints.Min(p => p.Y);
                    var maxY = externalPoints.Max(p => p.Y);
                    var transformedBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

                    if (isFirstPath)
                    {
                        combinedBounds = transformedBounds;
                        isFirstPath = false;
                    }
                    else
                    {
                        combinedBounds.Union(transformedBounds);
                    }
                }

                // Store the combined bounds for this component.
                components2DDimensions_List.Add((component, combinedBounds));
            }

            // Calculate overall dimensions from all components' bounds.
            double overallMinX = double.MaxValue, overallMinY = double.MaxValue;
            double overallMaxX = double.MinValue, overallMaxY = double.MinValue;
            
            // As above, components whose bounds are still Rect.Empty are left out, so they cannot
            // stretch the totals.
            foreach (var (component, zoneBounds) in components2DDimensions_List)
            {
                if (zoneBounds.IsEmpty)
                    continue;
                overallMinX = Math.Min(overallMinX, zoneBounds.X);
                overallMaxX = Math.Max(overallMaxX, zoneBounds.X + zoneBounds.Width);
                overallMinY = Math.Min(overallMinY, zoneBounds.Y);
                overallMaxY = Math.Max(overallMaxY, zoneBounds.Y + zoneBounds.Height);
            }

            // With no measurable paths, both values stay at negative infinity, in the same way as
            // the version above.
            double width = overallMaxX - overallMinX;
            double length = overallMaxY - overallMinY;

            // Optional UI update if requested.
            if (showText)
            {
                // A failure while building the text only leaves UtilityMsgTb unchanged; the
                // computed width and length are still returned.
                try
                {
                    string widthText = Numbers.ConvertToArchitecturalText(width, 1);
                    string lengthText = Numbers.ConvertToArchitecturalText(length, 1);
                    double widthFeet = Math.Ceiling(width / 12);
                    double lengthFeet = Math.Ceiling(length / 12);
                    double widthMeters = Math.Round(width / 12 * 0.3048, 3);
                    double lengthMeters = Math.Round(length / 12 * 0.3048, 3);
                    UtilityMsgTb.Text = string.Format("{0} ({1}' / {2}m) W x {3} ({4}' / {5}m) L",
                        widthText, widthFeet, widthMeters, lengthText, lengthFeet, lengthMeters);
                }
                catch { }
            }

            return (width, length);
        }
        #endregion

    }
}
