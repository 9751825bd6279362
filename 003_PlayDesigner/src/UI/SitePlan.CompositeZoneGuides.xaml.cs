/*
 * Measures the combined footprint of the components placed on SitePlan2D, shows or hides their
 * use-zone paths, toggles nested guides and dev-marking lines, and estimates the square-foot area
 * of use zones. GetSitePlanDimensions flattens each component's "UseZone" and "Outline" paths into
 * points and maps them into SitePlan2D coordinates. It unions their bounds and returns the overall
 * extent in the canvas's units, which the code treats as inches (divided by 12 for feet,
 * multiplied by 0.0254 for meters). The click handlers route to HideCompositeZone,
 * ShowCompositeZone, ToggleGUIDES, ToggleDevMarkings and EstimateUZAreaForSelection. That last
 * method samples points along the use-zone geometry, hands them to GetArea, and divides the result
 * by 144. Every method reads or edits SitePlan2D.Children directly, adding or removing debug
 * markers, axis lines and loose use-zone paths, so they must run on the UI thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using System.Windows.Controls;
using PdfSharp.Pdf.Content.Objects;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Windows.Media.Media3D;
using System.CodeDom.Compiler;
using System.Windows.Threading;
using ShapePath = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns a ValueTuple containing the overall width and length of components in a SitePlan
        /// </summary>
        /// <param name="showText"></param>
        /// <param name="showDebugPoints"></param>
        /// <returns></returns>
        private (double Width, double Length) GetSitePlanDimensions(bool showText, bool showDebugPoints = false)
        {
            // Check if we're on the UI thread
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                // Marshal to the UI thread
                return Application.Current.Dispatcher.Invoke(() => GetSitePlanDimensions(showText, showDebugPoints));
            }

            (double Width, double Length) ReturnTuple = new();
            // Holds one entry for each component that produced non-empty bounds; Step 2 reads only
            // the Bounds half of each entry.
            var boundsList = new List<(Component2D Component, Rect Bounds)>();

            // Each call adds a 5x5 marker ellipse for every transformed point, so markers left by
            // the previous call are removed first or they would pile up on the canvas. The matches
            // are copied with ToList so that Children is not changed while it is being enumerated.
            var txl = SitePlan2D.Children.OfType<Ellipse>().Where(e => e.Tag?.ToString() == "DebugPoint").ToList();
            foreach (var item in txl)
            {
                SitePlan2D.Children.Remove(item);
            }

            // Step 1: Gather bounding boxes for all valid components
            var components = SitePlan2D.Children.Cast<object>()
                .Where(comp => comp is Component2D)
                .Select(comp => comp as Component2D)
                .ToList();

            // Each Component2D's Content must be a Canvas, because the cast below is used without
            // a null check. Tags are compared after ToUpper, so "UseZone", "usezone" and "Outline"
            // all match.
            foreach (var component in components)
            {
                // Get ShapePath objects with Tag "UseZone" or "Outline" from the Content Canvas
                var useZones = (component.Content as Canvas).Children
                    .Cast<UIElement>()
                    .Where((temp) => (temp as UIElement) is ShapePath && (((temp as UIElement) as ShapePath).Tag?.ToString().ToUpper() == "USEZONE" || ((temp as UIElement) as ShapePath).Tag?.ToString().ToUpper() == "OUTLINE"))
                    .Select(temp => temp as ShapePath);

                // Combine the bounds of all ShapePaths for this component
                Rect combinedUseZoneBounds = Rect.Empty;
                // The first path's bounds replace the Rect.Empty seed, and each later path is
                // unioned into the running rectangle.
                bool isFirstBounds = true;

                foreach (var shapePath in useZones)
                {
                    if (shapePath == null)
                    {
                        Console.WriteLine("Warning: Encountered a null ShapePath in useZones.");
                        continue;
                    }

                    // Check if SitePlan2D is an ancestor of the ShapePath
                    bool isAncestor = false;
                    // Walks up the visual parents until it reaches SitePlan2D. TransformToAncestor
                    // throws when SitePlan2D is not an ancestor, so such paths are skipped here
                    // before the transform is requested.
                    DependencyObject parent = shapePath;
                    while (parent != null)
                    {
                        if (parent == SitePlan2D)
                        {
                            isAncestor = true;
                            break;
                        }
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (!isAncestor)
                    {
                        Console.WriteLine($"Warning: SitePlan2D is not an ancestor of ShapePath with Tag {shapePath.Tag?.ToString()}. Skipping this ShapePath.");
                        continue;
                    }

                    // Attempt to get the transformation relative to SitePlan2D
                    GeneralTransform transformToAncestor = null;
                    try
                    {
                        // The transform carries the path's own render and layout offsets as well
                        // as those of its component, so the points end up in SitePlan2D's
                        // coordinate space.
                        transformToAncestor = shapePath.TransformToAncestor(SitePlan2D);
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine($"Error: Failed to get transformation for ShapePath with Tag {shapePath.Tag?.ToString()}. Exception: {ex.Message}");
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Unexpected error while getting transformation for ShapePath with Tag {shapePath.Tag?.ToString()}. Exception: {ex.Message}");
                        continue;
                    }

                    // Extract points from the ShapePath geometry
                    var points = new List<Point>();
                    // Flattening approximates arcs and curves with line and polyline segments.
                    // Collecting each figure's start point plus those segment points therefore
                    // traces the whole outline.
                    var geometry = shapePath.Data.GetFlattenedPathGeometry();

                    if (geometry is PathGeometry pathGeometry)
                    {
                        foreach (var figure in pathGeometry.Figures)
                        {
                            points.Add(figure.StartPoint);

                            foreach (var segment in figure.Segments)
                            {
                                if (segment is PolyLineSegment polyLineSegment)
                                {
                                    points.AddRange(polyLineSegment.Points);
                                }
                                else if (segment is LineSegment lineSegment)
                                {
                                    points.Add(lineSegment.Point);
                                }
                            }
                        }
                    }
                    else if (shapePath.Data is RectangleGeometry rectGeometry)
                    {
                        // Uses the four corners of the rectangle in the geometry's local space;
                        // the transform to SitePlan2D is applied to them later.
                        var rect = rectGeometry.Rect;
                        points.Add(new Point(rect.X, rect.Y));
                        points.Add(new Point(rect.X + rect.Width, rect.Y));
                        points.Add(new Point(rect.X + rect.Width, rect.Y + rect.Height));
                        points.Add(new Point(rect.X, rect.Y + rect.Height));
                    }
                    else if (shapePath.Data is EllipseGeometry ellipseGeometry)
                    {
                        // Samples 24 points at 15-degree steps. For example, angle 90 gives
                        // (center.X, center.Y + radiusY), the lowest point of the ellipse in
                        // screen coordinates.
                        double radiusX = ellipseGeometry.RadiusX;
                        double radiusY = ellipseGeometry.RadiusY;
                        Point center = ellipseGeometry.Center;

                        // Calculate 24 points around the ellipse
                        for (double angle = 0; angle < 360; angle += 15) // 360 / 24 = 15 degrees
                        {
                            double radians = angle * Math.PI / 180.0;
                            double x = center.X + radiusX * Math.Cos(radians);
                            double y = center.Y + radiusY * Math.Sin(radians);
                            points.Add(new Point(x, y));
                        }
                    }

                    // If no points were extracted, use the geometry's bounding box as a fallback
                    if (!points.Any())
                    {
                        // Falls back to the corners of the data's bounds. If those bounds are
                        // Rect.Empty, X is +Infinity and X + Width is NaN, so these points are
                        // dropped by the NaN/Infinity check below.
                        Rect geometryBounds = shapePath.Data.Bounds;
                        points.Add(new Point(geometryBounds.X, geometryBounds.Y));
                        points.Add(new Point(geometryBounds.X + geometryBounds.Width, geometryBounds.Y));
                        points.Add(new Point(geometryBounds.X + geometryBounds.Width, geometryBounds.Y + geometryBounds.Height));
                        points.Add(new Point(geometryBounds.X, geometryBounds.Y + geometryBounds.Height));
                    }

                    // Transform all points to SitePlan2D coordinate system
                    var transformedPoints = new List<Point>();
                    foreach (var point in points)
                    {
                        // Points that are NaN or infinite after the transform are skipped one at a
                        // time, so a path is only skipped as a whole when none of its points
                        // survive.
                        var transformedPoint = transformToAncestor.Transform(point);

                        // Validate the transformed point
                        if (double.IsNaN(transformedPoint.X) || double.IsNaN(transformedPoint.Y) ||
                            double.IsInfinity(transformedPoint.X) || double.IsInfinity(transformedPoint.Y))
                        {
                            Console.WriteLine($"Warning: Transformed point ({transformedPoint.X}, {transformedPoint.Y}) is invalid. Skipping this point.");
                            continue;
                        }

                        transformedPoints.Add(transformedPoint);

                        // Add a debug marker at the transformed point (red when debug points are shown)
                        var marker = new Ellipse
                        {
                            Width = 5,
                            Height = 5,
                            Fill = showDebugPoints ? Brushes.Red : Brushes.Transparent,
                            Tag = "DebugPoint"
                        };

                        // Offsets by half the 5-unit marker size so the ellipse is centred on the
                        // point. The marker is added even when showDebugPoints is false (it is
                        // then transparent), which is why the sweep at the top of the method is
                        // needed.
                        Canvas.SetLeft(marker, transformedPoint.X - 2.5); // Center the ellipse horizontally
                        Canvas.SetTop(marker, transformedPoint.Y - 2.5);  // Center the ellipse vertically
                        SitePlan2D.Children.Add(marker);
                    }

                    // If no valid transformed points were found, skip this ShapePath
                    if (!transformedPoints.Any())
                    {
                        Console.WriteLine($"Warning: No valid transformed points for ShapePath with Tag {shapePath.Tag?.ToString()}. Skipping this ShapePath.");
                        continue;
                    }

                    // Compute the bounds of the transformed points
                    double minX = transformedPoints.Min(p => p.X);
                    double maxX = transformedPoints.Max(p => p.X);
                    double minY = transformedPoints.Min(p => p.Y);
                    double maxY = transformedPoints.Max(p => p.Y);

                    Rect pathBounds = new Rect(minX, minY, maxX - minX, maxY - minY);

                    // Combine bounds
                    if (isFirstBounds)
                    {
                        combinedUseZoneBounds = pathBounds;
                        isFirstBounds = false;
                    }
                    else
                    {
                        // Rect is a struct, so Union grows this local variable in place.
                        combinedUseZoneBounds.Union(pathBounds);
                    }
                }

                // A component whose paths were all skipped keeps Rect.Empty, whose Size equals
                // Size.Empty, so it adds nothing to the overall extent.
                if (combinedUseZoneBounds.Size != Size.Empty)
                    boundsList.Add((component, combinedUseZoneBounds));
            }

            // Step 2: Find overall min and max extents
            var minx = double.MaxValue;
            var miny = double.MaxValue;
            var maxx = double.MinValue;
            var maxy = double.MinValue;
            foreach (var entry in boundsList)
            {
                // Update min and max extents
                minx = Math.Min(minx, entry.Bounds.X);
                maxx = Math.Max(maxx, entry.Bounds.X + entry.Bounds.Width);
                miny = Math.Min(miny, entry.Bounds.Y);
                maxy = Math.Max(maxy, entry.Bounds.Y + entry.Bounds.Height);
            }

            var width = maxx - minx;
            var length = maxy - miny;

            // Any non-finite width or length makes the whole result (0, 0) and leaves UtilityMsgTb
            // unchanged.
            if (double.IsNaN(width) || double.IsNaN(length) || double.IsInfinity(width) || double.IsInfinity(length))
            {
                // Handle invalid dimensions
                Console.WriteLine($"Warning: Computed bounds are invalid (Width: {width}, Height: {length}). Returning (0, 0).");
                ReturnTuple = (0, 0); // Fallback or handle gracefully
            }
            else
            {
                // Example: a width of 150 gives W_FT = Ceiling(12.5) = 13 and W_M = Round(3.81, 3)
                // = 3.81. Feet are rounded up, while meters keep three decimals.
                if (showText)
                {
                    try
                    {
                        // Convert to string imperial feet and inches w/ 1 resolution
                        var W = StringHelper.Numbers.ConvertToArchitecturalText(width, 1);
                        var L = StringHelper.Numbers.ConvertToArchitecturalText(length, 1);
                        var W_FT = Math.Ceiling(width / 12);
                        var L_FT = Math.Ceiling(length / 12);
                        var W_M = Math.Round(width * .0254, 3);
                        var L_M = Math.Round(length * .0254, 3);

                        // Update the message with the calculated dimensions
                        UtilityMsgTb.Text = $"{W} ({W_FT}' / {W_M}m) W x {L} ({L_FT}' / {L_M}m) L";
                    }
                    catch
                    {

                    }
                }
                // The raw width and length are returned even when formatting the text failed,
                // because exceptions in the text block are swallowed.
                ReturnTuple = (width, length);
            }

            return ReturnTuple;
        }
        /// <summary>
        /// Debug points are never shown from this path because GetSitePlanDimensions is called with
        /// its default. TopViewSiteInformation receives feet (inches / 12), while the caller still
        /// gets the unconverted inch values.
        /// </summary>
        private (double Width, double Length) UpdateSiteDimensions(bool showText, bool updateTopViewSiteInformation)
        {
            // Measure components and update UI text
            var dim = GetSitePlanDimensions(showText);
            if (updateTopViewSiteInformation == true)
            {
                TopViewSiteInformation.Instance.Width = dim.Width / 12;
                TopViewSiteInformation.Instance.Length = dim.Length / 12;
            }
            return dim;
        }

        /// <summary>
        /// The button's current template acts as its state. The X template means zones are shown,
        /// so a click hides them and switches to the check template; any other template shows them
        /// and switches to the X template. The comparison is by reference against the resources
        /// found here.
        /// </summary>
        private void btnHideCompositeZone1_Click(object sender, RoutedEventArgs e)
        {
            if (!(btnHideCompositeZone1 is null) && btnHideCompositeZone1.IsChecked != null)
            {
                ControlTemplate checkMarkTemplate = this.FindResource("CompositeZoneTemplate") as ControlTemplate;
                ControlTemplate xMarkTemplate = this.FindResource("CompositeZoneXTemplate") as ControlTemplate;

                if (btnHideCompositeZone1.Template == xMarkTemplate)
                {
                    HideCompositeZone();
                    btnHideCompositeZone1.Template = checkMarkTemplate;
                }
                else
                {
                    ShowCompositeZone(true);
                    btnHideCompositeZone1.Template = xMarkTemplate;
                }
            }
        }
        /// <summary>
        /// Hides the zones on every click, whatever the button's checked state.
        /// </summary>
        private void btnHideCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            if (!(btnHideCompositeZone is null))
            {
                HideCompositeZone();
            }
        }
        /// <summary>
        /// A null IsChecked (indeterminate) does nothing; otherwise the zones follow the checked
        /// state.
        /// </summary>
        private void btnShowCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            if (btnShowCompositeZone.IsChecked != null)
            {
                if (btnShowCompositeZone.IsChecked.GetValueOrDefault())
                {
                    ShowCompositeZone(true);
                }
                else
                {
                    ShowCompositeZone(false);
                }
            }
        }

        /// <summary>
        /// Only components nested one level inside a top-level component's canvas are collected;
        /// the top-level components themselves are not toggled. Each guide is inverted on its own,
        /// so a mix of hidden and visible guides stays mixed, and Collapsed guides are left alone.
        /// </summary>
        private void ToggleGUIDES()
        {
            List<Component2D> allcomponents = new List<Component2D>();
            // 1. Go through all components loaded in the SitePlan and collect the components nested in their content
            foreach (object comp in SitePlan2D.Children)
            {
                if (comp is Component2D)
                {
                    Component2D _comp = comp as Component2D;

                    Canvas content = _comp.Content as Canvas;

                    foreach (var item in content.Children)
                    {
                        if (item is Component2D)
                            allcomponents.Add(item as Component2D);
                    }
                }
            }

            // 2. Go through each component found above and toggle their GUIDE visibility

            foreach (var item in allcomponents)
            {
                if (item.GUIDE_Visibility == System.Windows.Visibility.Hidden)
                    item.GUIDE_Visibility = System.Windows.Visibility.Visible;
                else if (item.GUIDE_Visibility == System.Windows.Visibility.Visible)
                    item.GUIDE_Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Scans top-level components for a "DevMarkings" line that is currently visible. Only if
        /// one is found does it call ToggleDevMarkings, which inverts each such line separately.
        /// </summary>
        private void HideDevMarkings()
        {
            bool isVisible = false;

            // Find the first line with the tag "DevMarkings" to determine its current visibility state
            foreach (object comp in SitePlan2D.Children)
            {
                if (comp is Component2D)
                {
                    Component2D _comp = comp as Component2D;
                    Canvas content = _comp.Content as Canvas;
                    // Lets the outer loop stop as soon as the inner loop finds a visible line.
                    bool breakloop = false;

                    foreach (var item in content.Children)
                    {
                        if (item is Line line && line.Tag is not null && line.Tag.ToString() == "DevMarkings")
                        {
                            if (line.Visibility == System.Windows.Visibility.Visible)
                            {
                                isVisible = true;
                                breakloop = true;
                                break;
                            }
                        }
                    }
                    if (breakloop)
                    {
                        break;
                    }
                }
            }

            if (isVisible) ToggleDevMarkings();
        }
        private void ToggleDevMarkings()
        {
            // Ends up holding the new state of the last line flipped, or false when there are no
            // such lines. This is the value that decides how the underlay crosshair is redrawn.
            bool isVisible = false;

            // Go through all components loaded in the SitePlan and toggle their "DevMarkings" lines
            foreach (object comp in SitePlan2D.Children)
            {
                if (comp is Component2D)
                {
                    Component2D _comp = comp as Component2D;

                    Canvas content = _comp.Content as Canvas;

                    foreach (var item in content.Children)
                    {
                        if (item is Line line && line.Tag is not null && line.Tag.ToString() == "DevMarkings")
                        {
                            if (line.Visibility == System.Windows.Visibility.Visible)
                            {
                                line.Visibility = System.Windows.Visibility.Hidden;
                                isVisible = false;
                            }
                            else if (line.Visibility == System.Windows.Visibility.Hidden)
                            {
                                line.Visibility = System.Windows.Visibility.Visible;
                                isVisible = true;
                            }
                        }
                    }
                }
            }

            // Existing "UnderlayAxis" lines are removed before DrawUnderlayAxisCrosshair runs, so
            // repeated toggles do not stack duplicate crosshairs.
            var underlayaxislines = GetLines("UnderlayAxis");

            if (underlayaxislines.Count > 0)
            {
                foreach (var line in underlayaxislines)
                {
                    SitePlan2D.Children.Remove(line);
                }
            }

            DrawUnderlayAxisCrosshair(isVisible);
        }
        private void ToggleDevMarkingsBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleDevMarkings();
        }
        private void ToggleGuidesBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleGUIDES();
        }

        /// <summary>
        /// Turns the composite zone off and then on again before estimating, and sets the toggle to
        /// checked so it matches. A Button whose Name contains "1" asks for the fill to be shown.
        /// </summary>
        private void RefreshAreaEstimateBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowCompositeZone(false);
            ShowCompositeZone(true);
            btnShowCompositeZone.IsChecked = true;

            if (sender is Button && (sender as Button).Name.Contains("1"))
            {
                EstimateUZAreaForSelection(0, true);
            }
            else
            {
                EstimateUZAreaForSelection(0, false);
            }
        }

        /// <summary>
        /// The area of each geometry is taken in square inches, divided by 144 to get square feet,
        /// and has padding added before rounding to a whole number. The per-geometry results are
        /// then summed into AreaLbl. Because useZonesFirst is always true, the body always runs.
        /// </summary>
        public void EstimateUZAreaForSelection(double padding, bool showFill)
        {
            bool useZonesFirst = true;

            if (useZonesFirst)
            {
                // Selects the loose "UseZone" paths that sit directly on SitePlan2D (the ones
                // HideCompositeZone removes). Here the tag match is case-sensitive, unlike the
                // upper-cased comparison in GetSitePlanDimensions.
                var paths = SitePlan2D.Children.Cast<UIElement>().Where((temp) => ((temp as UIElement) is Path) && ((temp as UIElement) as Path).Tag != null && (((temp as UIElement) as Path).Tag.ToString() == "UseZone")).Select(temp => (temp as UIElement) as Path);

                List<Path> paths_list = new List<Path>();

                Path first_path = new Path();
                bool is_single = false;
                double TotalArea = 0;

                // Alt Vertice generator
                List<CombinedGeometry> alist = new List<CombinedGeometry>();

                // With exactly one selected component, every Path in its canvas is used whatever
                // its tag. Any other selection count falls through to the loose use-zone paths.
                if (SitePlan2D.SelectedComponent2DList.Count == 1)
                {
                    is_single = true;

                    Component2D sel = SitePlan2D.SelectedComponent2DList[0];

                    // Still filtering out unsupported UI Elements here
                    if (sel.Content is Canvas)
                    {
                        Canvas c = sel.Content as Canvas;
                        foreach (UIElement child in c.Children)
                        {
                            if (child is Path)
                            {
                                Path p = child as Path;
                                paths_list.Add(p);

                                // Works on a clone so that changing the transform does not move
                                // the displayed path. The clone's existing transform is applied
                                // first, then the component's canvas offset, then a rotation by
                                // -Rotation about Position.
                                var p_clone = p.Data.Clone();

                                TranslateTransform tt = new TranslateTransform(Canvas.GetLeft(sel), Canvas.GetTop(sel));
                                RotateTransform rt = new RotateTransform(-1 * sel.Rotation, sel.Position.X, sel.Position.Y);
                                p_clone.Transform = new MatrixTransform(p_clone.Transform.Value * tt.Value);
                                p_clone.Transform = new MatrixTransform(p_clone.Transform.Value * rt.Value);

                                // first_path is a new Path whose Data is never set, so each
                                // CombinedGeometry wraps one path on its own. Areas are therefore
                                // computed per path and summed, and any region where paths overlap
                                // is counted once for each path.
                                CombinedGeometry cg = new CombinedGeometry(GeometryCombineMode.Union, first_path.Data, p_clone);

                                alist.Add(cg);
                            }
                        }
                    }
                }
                else
                {
                    // With no loose use-zone paths the method returns without touching AreaLbl, so
                    // the previous estimate stays on screen.
                    if (paths.Count() < 1)
                    {
                        return;
                    }
                    else
                    {
                        first_path = new Path();
                        foreach (Path path in paths)
                        {
                            CombinedGeometry result = new CombinedGeometry(GeometryCombineMode.Union, first_path.Data, path.Data);
                            alist.Add(result);
                        }
                    }
                }

                // Nothing to estimate
                if (alist.Count < 1)
                {
                    return;
                }

                foreach (var alist_path in alist)
                {
                    PathGeometry flattenedGeometry = alist_path.GetFlattenedPathGeometry();

                    List<Point> all_points = [];

                    // Iterate through the figures in the flattened geometry
                    foreach (PathFigure figure in flattenedGeometry.Figures)
                    {
                        // Extract the geometry for this figure
                        PathGeometry figureGeometry = new PathGeometry();
                        figureGeometry.Figures.Add(figure);

                        // Calculate intermediate points using GetPointAtFractionLength
                        Point point = new Point();
                        Point tangent = new Point();

                        // Sample points along the geometry
                        int samples = 1000;
                        try
                        {
                            Int32.TryParse(this.SamplesTb.Text, out samples);

                            if (samples < 5)
                            {
                                samples = 5;
                                SamplesTb.Text = $"{samples}";
                            }
                            else if (samples > 1000)
                            {
                                samples = 1000;
                                SamplesTb.Text = $"{samples}";
                            }
                        }
                        catch
                        {
                            samples = 1000;
                            SamplesTb.Text = $"{samples}";
                        }
                        for (int i = 0; i < samples; i++)
                        {
                            // Dividing by samples - 1 makes the first fraction 0 and the last 1,
                            // so both ends of the figure are sampled. The minimum of 5 keeps the
                            // divisor from being zero.
                            double fraction = (double)i / (samples - 1);
                            figureGeometry.GetPointAtFractionLength(fraction, out point, out tangent);
                            all_points.Add(point);
                        }

                    }

                    // Points from every figure of this geometry are concatenated into one chain
                    // before being passed to GetArea.
                    List<Vertex> ListOfAltVertices = new List<Vertex>();
                    foreach (var point in all_points)
                    {
                        // Each sampled point becomes a Vertex built from its X and Y, with the
                        // constant arguments 1 and 0 as given.
                        ListOfAltVertices.Add(new Vertex(1, point.X, point.Y, 0));
                    }

                    // Example: GetArea returning 21600 with padding 0 gives 21600 / 144 = 150
                    // square feet.
                    var area = Math.Round(GetArea(ListOfAltVertices, SitePlan2D, is_single, showFill) / 144 + padding, 0);

                    TotalArea += area;
                }

                AreaLbl.Content = $"{TotalArea} Sq. Ft.";

                return;
            }
        }
        /// <summary>
        /// Use-zone paths inside component canvases are only hidden; they stay in the tree, and
        /// GetSitePlanDimensions does not check visibility. Loose "UseZone" paths on SitePlan2D are
        /// removed outright. Both sequences are copied with ToArray before the loops, and the
        /// removal needs that copy because it edits Children.
        /// </summary>
        public void HideCompositeZone()
        {
            IEnumerable<Component2D> Components = SitePlan2D.Children.Cast<UIElement>().Where((temp) => ((temp as UIElement) is Component2D) && (((temp as UIElement) as Component2D).Content as Canvas).Children.Count > 0).Select(temp => (temp as UIElement) as Component2D);
            foreach (Component2D c in Components.ToArray())
            {
                foreach (var item in (c.Content as Canvas).Children)
                {
                    if (item is Path && (item as Path).Tag?.ToString() == "UseZone")
                    {
                        (item as Path).Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }

            // Find any existing Stretch Polygons in the sitePlan
            IEnumerable<Path> matches = SitePlan2D.Children.Cast<UIElement>().Where((temp) => ((temp as UIElement) is Path) && ((temp as UIElement) as Path).Tag != null && (((temp as UIElement) as Path).Tag.ToString() == "UseZone")).Select(temp => (temp as UIElement) as Path);
            foreach (Path p in matches.ToArray())
            {
                SitePlan2D.Children.Remove(p);
            }
        }
        /// <summary>
        /// Restores visibility only for use-zone paths nested inside component canvases. Loose
        /// paths that HideCompositeZone removed from SitePlan2D are not recreated here.
        /// </summary>
        public void UnHideCompositeZone()
        {
            IEnumerable<Component2D> Components = SitePlan2D.Children.Cast<UIElement>().Where((temp) => ((temp as UIElement) is Component2D) && (((temp as UIElement) as Component2D).Content as Canvas).Children.Count > 0).Select(temp => (temp as UIElement) as Component2D);
            foreach (Component2D c in Components.ToArray())
            {
                foreach (var item in (c.Content as Canvas).Children)
                {
                    if (item is Path && (item as Path).Tag?.ToString() == "UseZone")
                    {
                        (item as Path).Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
    }
}
