/*
 * Writes the 2D panel's drawing to a single PDF page with PDFsharp. ExportToPdf measures the union
 * of the visible children through GetElementBounds, sizes the page to the panel in points, scales
 * by 72/96, shifts by the negated top-left of that union and then walks the children in ZIndex
 * order. Component2D children are entered recursively: their position and render transform are
 * pushed on the graphics state and popped afterwards, and their shapes become Path geometry,
 * flattened to lines and stroked with a pen taken from their stroke. Only outlines are drawn; no
 * fill is read. BoundsTracker keeps a running union of rectangles, and UIElementTypeComparer ranks
 * elements by a fixed list of types.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Data;
using Path = System.Windows.Shapes.Path;

public class ExportSiteToPDF
{
    /// <summary>
    /// The panel whose Children are exported. Its ActualWidth and ActualHeight also set the page
    /// size.
    /// </summary>
    private readonly PanelControl2D _panelControl2D;
    private readonly LogManager _logManager;
    /// <summary>
    /// Multiplies each shape's StrokeThickness to give the PDF pen width, before the page scale is
    /// applied.
    /// </summary>
    private readonly double _penLineWeightModifier = 0.75;
    /// <summary>
    /// Set on the first call and never cleared, so a second ExportToPdf on the same instance
    /// returns at once and writes nothing.
    /// </summary>
    private bool _isRendered = false; // Recursion guard

    public ExportSiteToPDF(PanelControl2D panelControl2D, LogManager logManager)
    {
        _panelControl2D = panelControl2D ?? throw new ArgumentNullException(nameof(panelControl2D));
        _logManager = logManager ?? throw new ArgumentNullException(nameof(logManager));
    }

    /// <summary>
    /// Builds the whole PDF in one pass: bounds, page, transforms, drawing, save. Must run on the
    /// UI thread, because it reads layout properties of live WPF elements.
    /// </summary>
    public void ExportToPdf(string filePath)
    {
        if (_isRendered) return; // Prevent nested rendering
        _isRendered = true;

        // Union of the visible children's bounds in canvas units, or a panel-sized rectangle at
        // the origin when nothing measurable is found.
        Rect canvasBounds = CalculateCanvasBounds();
        // PDF user space is 72 units per inch and the canvas is 96, so 72/96 (0.75)
        // shrinks each canvas unit; a 96-unit line becomes 72 units on the page.
        double scale = 72.0 / 96.0; // Scale to match screen rendering (96 DPI)
        // Negating the bounds' top-left moves the leftmost, topmost content to the page origin.
        // For example, bounds starting at (-40, 25) give a shift of (40, -25).
        double xOffset = -canvasBounds.X;
        double yOffset = -canvasBounds.Y;

        _logManager.Log($"Exporting PDF to {filePath}, CanvasBounds={canvasBounds}, Scale={scale}, TranslateX={xOffset}, TranslateY={yOffset}",
            LogLevel.Info);

        // FileMode.Create replaces any existing file at filePath. The stream stays open until the
        // document has been saved into it.
        using (FileStream file = new FileStream(filePath, FileMode.Create))
        {
            using (PdfDocument pdfDoc = new PdfDocument())
            {
                // Every element is drawn onto this one page. Content beyond the page size is
                // clipped by the viewer rather than spread over further pages.
                PdfPage page = pdfDoc.AddPage();
                // Set page size to match canvas bounds
                page.Width = ConvertToPoints(_panelControl2D.ActualWidth);
                // Example: a panel 800 by 600 wide yields a 600 by 450 point page.
                page.Height = ConvertToPoints(_panelControl2D.ActualHeight);
                // Transforms set on g apply in the order called: the 0.75 scale first, then the
                // offset in canvas units, then each component's own transform inside
                // ProcessElement.
                using (XGraphics g = XGraphics.FromPdfPage(page))
                {

                    // Apply scale transformation when drawing in PDF
                    g.ScaleTransform(scale); // Scale to match screen

                    // Translate to start from (0, 0)
                    g.TranslateTransform(xOffset, yOffset);

                    // Only the panel's direct children are sorted. Children inside a component
                    // keep their collection order.
                    var sortedElements = GetSortedElements(_panelControl2D.Children);

                    // Process elements in sorted order
                    var boundsTracker = new BoundsTracker();
                    // Lower ZIndex is drawn first, so higher ZIndex elements paint over it.
                    // List.Sort is not stable, so elements with equal ZIndex have no fixed order
                    // among themselves.
                    foreach (var element in sortedElements)
                    {
                        // The tracker collects the geometry bounds of drawn shapes; the page size
                        // does not depend on it.
                        ProcessElement(element, g, boundsTracker);
                    }

                    // Saving inside the XGraphics block writes the page as drawn so far into the
                    // open file stream.
                    pdfDoc.Save(file);
                }
            }
        }
    }

    /// <summary>
    /// Unions GetElementBounds for every visible FrameworkElement child of the panel. Hidden or
    /// collapsed children and children that are not FrameworkElements add nothing.
    /// </summary>
    private Rect CalculateCanvasBounds()
    {
        var boundsTracker = new BoundsTracker();

        foreach (var child in _panelControl2D.Children)
        {

            // Children that are not UIElements are skipped without a log entry.
            if (child is UIElement element && element.Visibility == Visibility.Visible)
            {

                if (element is FrameworkElement frameworkElement)
                {
                    Rect elementBounds = GetElementBounds(frameworkElement, _panelControl2D);

                    // GetElementBounds forces width and height of at least 1, so this check mostly
                    // filters NaN results.
                    if (!elementBounds.IsEmpty && !double.IsNaN(elementBounds.Width) && !double.IsNaN(elementBounds.Height))
                    {
                        boundsTracker.UpdateBounds(elementBounds);
                    }
                    else
                    {
                        _logManager.Log($"Invalid bounds for element {frameworkElement.GetType().Name}: {elementBounds}. Skipping.", LogLevel.Debug);
                    }
                }
                else
                {
                    _logManager.Log($"Element {child.GetType().Name} is not a FrameworkElement. Skipping bounds calculation.", LogLevel.Debug);
                }
            }
        }
        // Stays Rect.Empty until at least one valid rectangle has been added.
        Rect bounds = boundsTracker.GetBounds();
        if (bounds.IsEmpty || double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height))
        {
            _logManager.Log("Bounds are empty or invalid; using canvas size as fallback.", LogLevel.Warning);
            // The fallback is given in points (panel size times 0.75), while element bounds are in
            // canvas units.
            return new Rect(0, 0, ConvertToPoints(_panelControl2D.ActualWidth), ConvertToPoints(_panelControl2D.ActualHeight));
        }
        return bounds;
    }

    /// <summary>
    /// Recursively adds a framework element's Canvas position and size, passed through its
    /// RenderTransform, and the same for the children of a Component2D whose Content is a Canvas.
    /// </summary>
    private void ProcessElementForBounds(UIElement element, BoundsTracker boundsTracker)
    {
        // Retrieve bounds from a FrameworkElement
        if (element is FrameworkElement frameworkElement)
        {
            // Canvas.GetLeft and GetTop return NaN when unset, and NaN here yields a rectangle
            // with NaN position.
            double left = Canvas.GetLeft(frameworkElement);
            double top = Canvas.GetTop(frameworkElement);
            // transform.Value is applied about (0, 0), not about RenderTransformOrigin.
            Transform transform = frameworkElement.RenderTransform ?? Transform.Identity;

            // Use the actual size; fall back to zero when it is not known.
            double width = !double.IsNaN(frameworkElement.ActualWidth) ? frameworkElement.ActualWidth : 0;
            double height = !double.IsNaN(frameworkElement.ActualHeight) ? frameworkElement.ActualHeight : 0;

            var bounds = new Rect(left, top, width, height);
            // Zero-size elements add nothing themselves, but their nested children are still
            // visited below.
            if (bounds.Width > 0 && bounds.Height > 0)
            {
                bounds.Transform(transform.Value);
                boundsTracker.UpdateBounds(bounds);
            }

            // Handle nested Component2D elements - for bounds
            if (element is Component2D component && component.Content is Canvas canvasContent)
            {
                // Child rectangles are added in the nested canvas's own coordinates, without the
                // parent component's offset.
                foreach (var child in canvasContent.Children)
                {
                    if (child is UIElement childElement)
                    {
                        ProcessElementForBounds(childElement, boundsTracker);
                    }
                }
            }
        }
    }

    // Sort elements by explicit ZIndex
    private IEnumerable<UIElement> GetSortedElements(UIElementCollection children)
    {
        // Copies into a list so sorting does not change the panel's Children collection.
        var childList = children.Cast<UIElement>().ToList();
        childList.Sort((a, b) => CompareZIndex(a, b));
        return childList;
    }



    // Compare by explicit ZIndex
    private int CompareZIndex(UIElement a, UIElement b)
    {
        // Panel.GetZIndex returns 0 for elements that never had a ZIndex set.
        int zIndexA = Panel.GetZIndex(a);
        int zIndexB = Panel.GetZIndex(b);
        return zIndexA.CompareTo(zIndexB);
    }


    // Process individual UI elements (Base Canvas, Component, or Nested Component)
    private void ProcessElement(UIElement element, XGraphics g, BoundsTracker boundsTracker)
    {
        // Hidden elements, together with all their nested children, are skipped.
        if (element.Visibility != Visibility.Visible) return;

        // Only Component2D and Shape elements are drawn. Other children, such as text boxes, are
        // measured for the bounds but produce no PDF output.
        if (element is Component2D component)
        {
            // Both flags are computed only for the log line. Only hasNestedComponent chooses the
            // drawing path.
            bool hasGeometry = HasGeometry(component);
            bool hasNestedComponent = HasNestedComponent(component);

            _logManager.Log($"Processing Component2D, Tag={component.Tag}, HasGeometry={hasGeometry}, HasNestedComponent={hasNestedComponent}", LogLevel.Info);

            // A component is flattened through ProcessElement whenever it holds nested components.
            XGraphicsState state = g.Save();
            // Pushed inside the saved state, so the component's offset and transform reach its
            // children and end at Restore.
            ApplyComponentTransform(component, g);
            // With nested components, every child goes back through ProcessElement, so shapes
            // beside nested components are drawn too and deeper components get their own
            // transform. Without them, only the Shape children are drawn.
            if (hasNestedComponent)
                ProcessElementsForGfx(component, g, boundsTracker);
            else
                ProcessComponentForGfx(component, g, boundsTracker);
            // Restoring here keeps one component's translation and rotation from leaking into the
            // next sibling.
            g.Restore(state);
        }
        else if (element is Shape shape)
        {
            DrawShape(shape, g, boundsTracker);
        }
    }

    // Map a component's local coordinates to its canvas position and render transform
    private void ApplyComponentTransform(Component2D component, XGraphics g)
    {
        // Unset Canvas positions come back as NaN and are treated as 0 below.
        double left = Canvas.GetLeft(component);
        double top = Canvas.GetTop(component);
        if (double.IsNaN(left)) left = 0;
        if (double.IsNaN(top)) top = 0;
        g.TranslateTransform(left, top);

        // A render transform that is null or identity adds nothing beyond the translation.
        Matrix m = (component.RenderTransform ?? Transform.Identity).Value;
        if (!m.IsIdentity)
        {
            // RenderTransformOrigin is relative to the element's size. Example: origin (0.5, 0.5)
            // on a 200 by 100 component makes the matrix act about local point (100, 50).
            double originX = component.RenderTransformOrigin.X * component.ActualWidth;
            double originY = component.RenderTransformOrigin.Y * component.ActualHeight;
            g.TranslateTransform(originX, originY);
            // WPF Matrix and XMatrix use the same six-element affine layout, so the values copy
            // across one to one.
            g.MultiplyTransform(new XMatrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY));
            // Together, the three calls shift to the origin point, apply the matrix, and shift
            // back, which makes a rotation turn about that point instead of the component's
            // top-left.
            g.TranslateTransform(-originX, -originY);
        }
    }

    // Check if component has direct geometry
    private bool HasGeometry(Component2D component)
    {
        if (component.Content is Canvas canvas)
        {
            // True when the Canvas holds any Shape, of any kind. False for any Content that is not
            // a Canvas.
            return canvas.Children.OfType<Shape>().Any();
        }
        return false;
    }

    // Check if component has nested components
    private bool HasNestedComponent(Component2D component)
    {
        if (component.Content is Canvas canvas)
        {
            // Only direct children count. A component nested two levels down is found later, when
            // the recursion reaches it.
            return canvas.Children.OfType<Component2D>().Any();
        }
        return false;
    }

    // Process elements from a nested component
    private void ProcessElementsForGfx(Component2D component, XGraphics g, BoundsTracker boundsTracker)
    {
        // Content that is not a Canvas draws nothing.
        if (component.Content is Canvas canvas)
        {
            foreach (var child in canvas.Children)
            {
                if (child is UIElement element)
                {
                    ProcessElement(element, g, boundsTracker);
                }
            }
        }
    }

    // Process component geometry (if no nested components exist)
    private void ProcessComponentForGfx(Component2D component, XGraphics g, BoundsTracker boundsTracker)
    {
        if (component.Content is Canvas canvas)
        {
            // Shapes are drawn in the canvas's child order, not by ZIndex.
            var shapes = canvas.Children.OfType<Shape>().ToList();
            if (shapes.Any())
            {
                foreach (var shape in shapes)
                {
                    DrawShape(shape, g, boundsTracker);
                }
            }
        }
    }

    // Draw individual shape
    private void DrawShape(Shape shape, XGraphics g, BoundsTracker boundsTracker)
    {
        // A hidden shape draws nothing and adds nothing to the bounds.
        if (shape == null || shape.Visibility != Visibility.Visible) return;

        // Convert to Path if needed
        Path path = shape as Path ?? ConvertToPath(shape);

        // A converted shape always gets a new Path, but its Data stays null for shape types
        // ConvertToPath does not handle, such as Ellipse subclasses outside the listed branches;
        // the check below then skips it.
        _logManager.Log($"Drawing Shape, Tag={path.Tag}, Geometry={path.Data?.GetType().Name ?? "null"}", LogLevel.Debug);

        if (path.Data != null)
        {
            // Built fresh for each draw, from the untranslated geometry.
            var xGeometry = ConvertGeometryToXGraphicsPath(path.Data);
            var xPen = GetXPen(path);

            // GetXPen falls back to a black pen, so the stroke is drawn whenever geometry exists.
            if (xPen != null)
            {
                // Path shapes are drawn at their Canvas offsets; converted shapes already include them.
                double offsetX = shape is Path ? Canvas.GetLeft(shape) : 0;
                // A Path's geometry is local to the Path, so its Canvas offset is applied here.
                // ConvertToPath already added left and top into the points it builds, and applying
                // them again would draw those shapes twice as far out.
                double offsetY = shape is Path ? Canvas.GetTop(shape) : 0;
                if (double.IsNaN(offsetX)) offsetX = 0;
                if (double.IsNaN(offsetY)) offsetY = 0;

                // Save and Restore confine the per-shape translation to this one draw.
                XGraphicsState state = g.Save();
                g.TranslateTransform(offsetX, offsetY);
                g.DrawPath(xPen, xGeometry);
                g.Restore(state);
                // Records the geometry's own bounds, without the Canvas offset or the component
                // transforms.
                boundsTracker.UpdateBounds(path.Data.Bounds);
            }
        }
    }

    // Convert shape to path
    private Path ConvertToPath(Shape shape)
    {
        // Builds a new Path with the shape's Canvas offset folded into its geometry, so the caller
        // draws it without a further translation.
        var path = new Path();
        double left = Canvas.GetLeft(shape);
        double top = Canvas.GetTop(shape);

        if (double.IsNaN(left)) left = 0;
        if (double.IsNaN(top)) top = 0;

        if (shape is Line line)
        {
            var startPoint = new Point(line.X1 + left, line.Y1 + top);
            var endPoint = new Point(line.X2 + left, line.Y2 + top);
            path.Data = new LineGeometry(startPoint, endPoint);
        }
        else if (shape is Ellipse ellipse)
        {
            // Ellipse uses Width and Height as set, not ActualWidth. Example: left 10, top 20,
            // Width 40, Height 30 gives centre (30, 35) and radii 20 and 15.
            double centerX = left + ellipse.Width / 2;
            double centerY = top + ellipse.Height / 2;
            path.Data = new EllipseGeometry(new Point(centerX, centerY), ellipse.Width / 2, ellipse.Height / 2);
        }
        else if (shape is Rectangle rectangle)
        {
            // Rectangle uses ActualWidth and ActualHeight, so it needs a completed layout pass to
            // have a size. Its corner radii carry over.
            path.Data = new RectangleGeometry(new Rect(left, top, rectangle.ActualWidth, rectangle.ActualHeight), rectangle.RadiusX, rectangle.RadiusY);
        }
        else if (shape is Polygon || shape is Polyline)
        {
            PointCollection points = shape is Polygon polygon ? polygon.Points : ((Polyline)shape).Points;
            // Only a Polygon closes its figure. Example: Polygon points (0,0), (10,0), (10,10) at
            // left 5 start at (5,0), run to (15,0) and (15,10), then close.
            var figure = new PathFigure { IsClosed = shape is Polygon };
            for (int i = 0; i < points.Count; i++)
            {
                var point = new Point(points[i].X + left, points[i].Y + top);
                if (i == 0)
                    figure.StartPoint = point;
                else
                    figure.Segments.Add(new LineSegment(point, true));
            }
            // An empty point collection yields a figure with a default start point at (0, 0) and
            // no segments.
            path.Data = new PathGeometry(new[] { figure });
        }

        // Copy appearance properties
        path.Stroke = shape.Stroke ?? Brushes.Black;
        // A missing or non-positive stroke becomes a 1-unit black line. Fill is not copied, so
        // only the outline is drawn.
        path.StrokeThickness = double.IsNaN(shape.StrokeThickness) || shape.StrokeThickness <= 0 ? 1.0 : shape.StrokeThickness;
        path.Tag = shape.Tag;

        return path;
    }

    // Convert WPF Geometry to XGraphicsPath
    private XGraphicsPath ConvertGeometryToXGraphicsPath(Geometry geometry)
    {
        // Builds a PDFsharp path from WPF geometry, keeping ellipses and single lines exact and
        // turning everything else into straight lines.
        XGraphicsPath xGeometry = new XGraphicsPath();
        float startX = 0, startY = 0;

        // Other geometries are flattened so arcs, curves, rectangles and streams become line and
        // polyline segments; each line starts from the previous line's end.
        if (!(geometry is EllipseGeometry) && !(geometry is LineGeometry))
            geometry = geometry.GetFlattenedPathGeometry();

        // After flattening, every geometry other than an ellipse or a single line arrives here as
        // a PathGeometry made only of line and polyline segments.
        if (geometry is PathGeometry pathGeometry)
        {
            foreach (var figure in pathGeometry.Figures)
            {
                // Each WPF figure becomes its own PDFsharp figure, so separate outlines are not
                // joined by a stray line.
                xGeometry.StartFigure();
                startX = (float)figure.StartPoint.X;
                startY = (float)figure.StartPoint.Y;
                bool isFirstSegment = true;

                foreach (var segment in figure.Segments)
                {
                    if (segment is LineSegment lineSegment)
                    {
                        float endX = (float)lineSegment.Point.X;
                        float endY = (float)lineSegment.Point.Y;

                        if (isFirstSegment)
                        {
                            // Each AddLine begins at the previous end point, so consecutive lines
                            // form one connected stroke within the figure.
                            xGeometry.AddLine(startX, startY, endX, endY);
                            isFirstSegment = false;
                        }
                        else
                        {
                            xGeometry.AddLine(startX, startY, endX, endY);
                        }

                        startX = endX;
                        startY = endY;
                    }
                    else if (segment is PolyLineSegment polyLineSegment)
                    {
                        // Each point in a polyline segment adds one line from the current end
                        // point to that point, then becomes the new end point.
                        foreach (Point point in polyLineSegment.Points)
                        {
                            xGeometry.AddLine(startX, startY, (float)point.X, (float)point.Y);
                            startX = (float)point.X;
                            startY = (float)point.Y;
                        }
                    }
                }

                // Closing adds the edge from the last point back to the figure's start point, as
                // for Polygons built in ConvertToPath.
                if (figure.IsClosed)
                    xGeometry.CloseFigure();
            }
        }
        else if (geometry is EllipseGeometry ellipseGeometry)
        {
            // AddEllipse takes the bounding box. Example: centre (50, 40) with radii 20 and 10
            // gives the box x 30, y 30, width 40, height 20.
            xGeometry.AddEllipse(
                (float)(ellipseGeometry.Center.X - ellipseGeometry.RadiusX),
                (float)(ellipseGeometry.Center.Y - ellipseGeometry.RadiusY),
                (float)(ellipseGeometry.RadiusX * 2),
                (float)(ellipseGeometry.RadiusY * 2)
            );
        }
        else if (geometry is LineGeometry lineGeometry)
        {
            xGeometry.StartFigure();
            xGeometry.AddLine(
                (float)lineGeometry.StartPoint.X,
                (float)lineGeometry.StartPoint.Y,
                (float)lineGeometry.EndPoint.X,
                (float)lineGeometry.EndPoint.Y
            );
        }

        return xGeometry;
    }

    // Get XPen with modified line weight
    private XPen GetXPen(Path path)
    {
        // Only a SolidColorBrush keeps its colour, including its alpha. Gradient, image or other
        // brushes draw black.
        SolidColorBrush brush = path.Stroke as SolidColorBrush;
        var color = brush != null
            ? XColor.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B)
            : XColors.Black;

        // Example: a stroke of 2 gives a 1.5-wide pen before the 72/96 scale, so about 1.1 units on
        // the page.
        return new XPen(color, path.StrokeThickness * _penLineWeightModifier);
    }

    // Convert pixels to points (96 DPI to 72 DPI conversion)
    internal static double ConvertToPoints(double valueInPixels)
    {
        // 96 pixels per inch to 72 points per inch, so 800 becomes 600.
        return valueInPixels * 72.0 / 96.0;
    }

    /// <summary>
    /// Measures an element's box on the panel canvas, combining its Canvas position with
    /// content-based size estimates. Used by CalculateCanvasBounds and reachable from other code in
    /// the assembly.
    /// </summary>
    internal static Rect GetElementBounds(UIElement element, PanelControl2D viewCanvas)
    {
        bool verbose = false;
        if (element is FrameworkElement frameworkElement)
        {
            // Get position of the element
            double left = Canvas.GetLeft(frameworkElement);
            double top = Canvas.GetTop(frameworkElement);

            // Unset Canvas positions (NaN) count as 0.
            if (double.IsNaN(left)) left = 0;
            if (double.IsNaN(top)) top = 0;

            // Start with the frameworkElement's bounds as a fallback
            double width = frameworkElement.ActualWidth;
            double height = frameworkElement.ActualHeight;

            // Handle Component2D elements by iterating over nested children
            if (element is Component2D component && component.Content is Canvas componentCanvas)
            {
                // Initialize bounds variables
                double minX = double.MaxValue, minY = double.MaxValue;
                // Start values are sentinels. They stay unchanged only when no Path or Line child
                // contributes, which sends control to the fallback below.
                double maxX = double.MinValue, maxY = double.MinValue;
                double baseX = left;
                double baseY = top;

                if (verbose) Console.WriteLine($"Component2D: Canvas.Left={left}, Canvas.Top={top}, Position=({component.Position.X}, {component.Position.Y}), InsertionPoint=({component.InsertionPoint.X}, {component.InsertionPoint.Y})");
                if (verbose) Console.WriteLine($" - Base Position: X={baseX}, Y={baseY}");

                bool hasValidChild = false;

                // Loop through all children to calculate overall bounds
                foreach (UIElement child in componentCanvas.Children)
                {
                    // Hidden children of the component are left out of its box.
                    if (child is FrameworkElement childFrameworkElement && childFrameworkElement.Visibility != Visibility.Visible)
                        continue;

                    // Only Path and Line children contribute. Other element types inside the
                    // component are ignored.
                    if (child is Path path && path.Data != null)
                    {
                        hasValidChild = true;

                        // Use Geometry Bounds for better accuracy
                        Rect pathBounds;
                        // A Path whose Data is some other geometry, such as a LineGeometry, is
                        // skipped and does not count toward the box.
                        if (path.Data is PathGeometry pathGeometry)
                            pathBounds = pathGeometry.Bounds;
                        else if (path.Data is EllipseGeometry ellipseGeometry)
                        {
                            double radiusX = ellipseGeometry.RadiusX;
                            double radiusY = ellipseGeometry.RadiusY;
                            pathBounds = new Rect(ellipseGeometry.Center.X - radiusX, ellipseGeometry.Center.Y - radiusY, radiusX * 2, radiusY * 2);
                        }
                        else if (path.Data is RectangleGeometry rectGeometry)
                            pathBounds = rectGeometry.Rect;
                        else
                            continue;

                        // Offset bounds by child canvas position
                        double childX = Canvas.GetLeft(path);
                        double childY = Canvas.GetTop(path);

                        if (double.IsNaN(childX)) childX = 0;
                        if (double.IsNaN(childY)) childY = 0;

                        // Example: PathGeometry bounds (10, 20, 30, 40) on a Path at Canvas.Left
                        // 5, stroke 2, become (15, 20, 30, 40) here and (14, 19, 32, 42) after the
                        // stroke inflation below.
                        pathBounds.X += childX;
                        pathBounds.Y += childY;

                        // Account for stroke thickness
                        double strokeThickness = path.StrokeThickness > 0 ? path.StrokeThickness : 0;
                        // Half the stroke lies outside the geometry on each side, so the box grows
                        // by the full thickness in each direction.
                        pathBounds = new Rect(pathBounds.X - strokeThickness / 2, pathBounds.Y - strokeThickness / 2, pathBounds.Width + strokeThickness, pathBounds.Height + strokeThickness);

                        if (verbose) Console.WriteLine($" - Path Bounds: X={pathBounds.X}, Y={pathBounds.Y}, Width={pathBounds.Width}, Height={pathBounds.Height}");

                        minX = Math.Min(minX, pathBounds.Left);
                        minY = Math.Min(minY, pathBounds.Top);
                        maxX = Math.Max(maxX, pathBounds.Right);
                        maxY = Math.Max(maxY, pathBounds.Bottom);
                    }
                    else if (child is Line line)
                    {
                        hasValidChild = true;

                        // Line endpoints are used as given. The Line's own Canvas offset is not
                        // added, unlike the Path branch above.
                        double x1 = line.X1;
                        double y1 = line.Y1;
                        double x2 = line.X2;
                        double y2 = line.Y2;

                        // Compute bounding box
                        double minLineX = Math.Min(x1, x2);
                        double minLineY = Math.Min(y1, y2);
                        double maxLineX = Math.Max(x1, x2);
                        double maxLineY = Math.Max(y1, y2);

                        // Account for stroke thickness
                        double strokeThickness = line.StrokeThickness > 0 ? line.StrokeThickness : 0;
                        minLineX -= strokeThickness / 2;
                        minLineY -= strokeThickness / 2;
                        maxLineX += strokeThickness / 2;
                        maxLineY += strokeThickness / 2;

                        if (verbose) Console.WriteLine($" - Line Bounds: MinX={minLineX}, MinY={minLineY}, MaxX={maxLineX}, MaxY={maxLineY}");

                        minX = Math.Min(minX, minLineX);
                        minY = Math.Min(minY, minLineY);
                        maxX = Math.Max(maxX, maxLineX);
                        maxY = Math.Max(maxY, maxLineY);
                    }
                }

                // Without any usable child, the box is the component's canvas size, or 100 by 100
                // when its canvas has no size yet, at the component's position.
                if (!hasValidChild || minX == double.MaxValue || minY == double.MaxValue || maxX == double.MinValue || maxY == double.MinValue)
                {
                    // Fallback bounds if no valid children or bounds
                    width = componentCanvas.ActualWidth > 0 ? componentCanvas.ActualWidth : 100;
                    height = componentCanvas.ActualHeight > 0 ? componentCanvas.ActualHeight : 100;
                    minX = baseX;
                    minY = baseY;
                    maxX = baseX + width;
                    maxY = baseY + height;

                    if (verbose) Console.WriteLine($" - No children or invalid bounds; using default: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}");
                }
                else
                {
                    // Adjust for base canvas position
                    minX += baseX;
                    // Child extents are local to the component's canvas, so the component's
                    // Canvas.Left and Top move them onto the panel. Example: local extents 14..46
                    // by 19..61 at position (100, 50) give 114..146 by 69..111.
                    minY += baseY;
                    maxX += baseX;
                    maxY += baseY;

                    left = minX;
                    top = minY;
                    width = maxX - minX;
                    height = maxY - minY;

                    if (verbose) Console.WriteLine($" - Computed Bounds: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}, Width={width}, Height={height}");
                }

                // Apply rotation if needed
                if (component.Rotation != 0)
                {
                    // Replaces the box with the axis-aligned box of the same box rotated about its
                    // centre. Example: 100 by 50 at 30 degrees gives about 111.6 by 93.3; at 90
                    // degrees it gives 50 by 100.
                    double radians = component.Rotation * Math.PI / 180;
                    double cos = Math.Abs(Math.Cos(radians));
                    double sin = Math.Abs(Math.Sin(radians));
                    double rotatedWidth = width * cos + height * sin;
                    double rotatedHeight = width * sin + height * cos;

                    // Adjust position to keep center fixed
                    double centerX = left + width / 2;
                    double centerY = top + height / 2;
                    left = centerX - rotatedWidth / 2;
                    top = centerY - rotatedHeight / 2;
                    width = rotatedWidth;
                    height = rotatedHeight;

                    if (verbose) Console.WriteLine($" - After Rotation ({component.Rotation}°): X={left}, Y={top}, Width={width}, Height={height}");
                }
            }
            else if (element is TextBox textBox)
            {
                // Text Element
                string text = textBox.Text;
                // An empty text box gets zero size here and then the minimum of 1 by 1 at the end.
                if (string.IsNullOrEmpty(text))
                {
                    width = 0;
                    height = 0;
                }
                else
                {
                    double fontSize = textBox.FontSize;
                    // Estimate: each character is 0.6 of the font size wide plus 20 percent, and a
                    // line is 1.5 font sizes high. Example: 20 characters at size 10 give 144 by
                    // 15.
                    width = text.Length * fontSize * 0.6 * 1.2; // Approximation of width
                    height = fontSize * 1.5; // Approximation of height

                    // Check if the TextBox has wrapping enabled
                    if (textBox.TextWrapping == TextWrapping.Wrap && !double.IsNaN(textBox.ActualWidth) && textBox.ActualWidth > 0)
                    {
                        // Calculate the maximum width along a single line
                        width = textBox.ActualWidth;

                        // Estimate the number of lines
                        double charWidth = fontSize * 0.6; // Approximation of character width
                        double charsPerLine = textBox.ActualWidth / charWidth;
                        // Example: ActualWidth 60 at size 10 gives 6-unit characters and 10 per
                        // line, so 20 characters take 2 lines and a height of 30.
                        int numberOfLines = (int)Math.Ceiling(text.Length / charsPerLine);

                        // Calculate the height based on the number of lines
                        height = numberOfLines * fontSize * 1.5;
                    }
                    else if (!double.IsNaN(textBox.ActualWidth) && textBox.ActualWidth > 0)
                    {
                        // Use the TextBox's actual width if it is known
                        width = textBox.ActualWidth;
                    }

                    // Use the TextBox's actual height if it is known
                    if (!double.IsNaN(textBox.ActualHeight) && textBox.ActualHeight > 0)
                    {
                        // A laid-out height overrides every estimate above.
                        height = textBox.ActualHeight;
                    }
                }
            }
            else if (element.GetType().Name == "QuavivanTextBox")
            {
                // Check if it's a QuavivanTextBox with reflection
                var quavivanTextBox = element as FrameworkElement;
                // Matched by runtime type name, so its properties are read by reflection, without
                // a compile-time reference to the type.
                if (quavivanTextBox != null)
                {
                    // Get text property through reflection
                    string text = quavivanTextBox.GetType().GetProperty("Text")?.GetValue(quavivanTextBox)?.ToString();
                    if (string.IsNullOrEmpty(text))
                    {
                        width = 0;
                        height = 0;
                    }
                    else
                    {
                        // Get font size through reflection
                        double fontSize = (double)(quavivanTextBox.GetType().GetProperty("FontSize")?.GetValue(quavivanTextBox) ?? 12.0);
                        width = text.Length * fontSize * 0.6 * 1.2; // Approximation of width
                        height = fontSize * 1.5; // Approximation of height
                        
                        // Check if wrapping is enabled
                        bool textWrap = quavivanTextBox.GetType().GetProperty("TextWrapping")?.GetValue(quavivanTextBox)?.ToString() == "Wrap";
                        // Without an ActualWidth property, the width becomes double.MaxValue and
                        // then replaces the estimate in the branches below.
                        double actualWidth = (double)(quavivanTextBox.GetType().GetProperty("ActualWidth")?.GetValue(quavivanTextBox) ?? double.MaxValue);
                        
                        // Same wrap estimate as for TextBox above, using the reflected width.
                        if (textWrap && !double.IsNaN(actualWidth) && actualWidth > 0)
                        {
                            // Adjust for wrapped text
                            width = actualWidth;
                            
                            // Estimate the number of lines
                            double charWidth = fontSize * 0.6;
                            double charsPerLine = actualWidth / charWidth;
                            int numberOfLines = (int)Math.Ceiling(text.Length / charsPerLine);
                            
                            // Adjust height based on number of lines
                            height = numberOfLines * fontSize * 1.5;
                        }
                        else if (!double.IsNaN(actualWidth) && actualWidth > 0)
                        {
                            width = actualWidth;
                        }
                        
                        // A laid-out height, when there is one, overrides every estimate.
                        double actualHeight = (double)(quavivanTextBox.GetType().GetProperty("ActualHeight")?.GetValue(quavivanTextBox) ?? 0.0);
                        if (!double.IsNaN(actualHeight) && actualHeight > 0)
                        {
                            height = actualHeight;
                        }
                    }
                }
                else
                {
                    // Default for unknown element types
                    if (double.IsNaN(width) || width <= 0) width = viewCanvas.ActualWidth;
                    if (double.IsNaN(height) || height <= 0) height = viewCanvas.ActualHeight;
                }
            }
            else
            {
                // Default for unknown element types
                if (double.IsNaN(width) || width <= 0) width = viewCanvas.ActualWidth;
                // Other element types keep their layout size, or take the whole panel's size when
                // that is unset or zero.
                if (double.IsNaN(height) || height <= 0) height = viewCanvas.ActualHeight;
            }

            // Zero or negative sizes are raised to 1, so the result is never an empty rectangle.
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;

            return new Rect(left, top, width, height);
        }

        // Reached only for a UIElement that is not a FrameworkElement. The whole panel area at the
        // origin is returned.
        return new Rect(0, 0, viewCanvas.ActualWidth, viewCanvas.ActualHeight);
    }
}

/// <summary>
/// Accumulates a union of rectangles, starting empty and ignoring empty or NaN-sized inputs.
/// </summary>
public class BoundsTracker
{
    private Rect _bounds = Rect.Empty;

    public void UpdateBounds(Rect bounds)
    {
        if (bounds.IsEmpty || double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height))
            return;

        // The first valid rectangle replaces the empty start value. Each later one widens the
        // union.
        _bounds = _bounds.IsEmpty ? bounds : Rect.Union(_bounds, bounds);
    }

    /// <summary>
    /// Widens the bounds by one point (for example a corner of measured text).
    /// </summary>
    public void UpdateBounds(double x, double y)
    {
        // A zero-size rectangle at a point is not empty, so the union stretches to reach it.
        // Example: bounds (0, 0, 10, 10) plus point (20, 5) give (0, 0, 20, 10).
        UpdateBounds(new Rect(x, y, 0, 0));
    }

    public Rect GetBounds()
    {
        // Returns Rect.Empty when nothing valid was ever added.
        return _bounds;
    }
}

/// <summary>
/// Orders elements by the position of their exact runtime type in a fixed list, with nulls first.
/// </summary>
public class UIElementTypeComparer : IComparer<UIElement>
{
    public int Compare(UIElement x, UIElement y)
    {
        if (x == null && y == null) return 0;
        if (x == null) return -1; // Treat null as less
        if (y == null) return 1;

        // Define the order of types
        var typeOrder = new List<Type>
        {
            typeof(TextBox),
            typeof(Line),
            typeof(Ellipse),
            typeof(Polygon),
            typeof(Path),
            typeof(Component2D)
        };

        // IndexOf matches exact types only. Any type not in the list, including subclasses of the
        // listed ones, gets -1 and sorts before all listed types.
        int indexX = typeOrder.IndexOf(x.GetType());
        int indexY = typeOrder.IndexOf(y.GetType());

        // Example: a TextBox (0) sorts before a Line (1), and two elements of the same type
        // compare equal.
        return indexX.CompareTo(indexY);
    }
}
