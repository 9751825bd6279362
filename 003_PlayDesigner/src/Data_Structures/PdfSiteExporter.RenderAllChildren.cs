/*
 * Draws the elements of a WPF canvas onto a PdfSharp XGraphics page, choosing a render routine for
 * each element by its type and passing the same scale and translation to each one.
 * RenderAllChildrenAsync sorts the main collection by ZIndex and logs counts of each object type.
 * It then drops elements that miss the selection rectangle, are not visible, or fail the tag and
 * layer checks, and sends the rest to the component, text box, sketch item and line renderers. A
 * second, unsorted pass draws only the lines and polygons of the drawing-canvas collection.
 * Design-tab components go through RenderComponent2DParentAsync, which builds a selection
 * rectangle, places the component on the page from its top-left corner, renders its children and
 * overlays an outline and a centre cross. Both methods write the shared fields _tagNames,
 * _canvasWidth and _canvasHeight.
 */
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO.Packaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Threading.Tasks;
using Amazon.S3.Transfer;
using IOPath = System.IO.Path;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Utility class for exporting canvas elements to PDF format.
    /// </summary>
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// Renders children in ascending ZIndex order and then drawingcanvasChildren in collection
        /// order, all into gfx with the given scale and translation. A null layer turns layer
        /// filtering off. The bounds argument is only forwarded to the sketch-item recursion.
        /// Elements are skipped one by one rather than failing the whole call, except where a
        /// render routine itself throws.
        /// </summary>
        private async Task RenderAllChildrenAsync(UIElementCollection children,
            UIElementCollection drawingcanvasChildren, XGraphics gfx, int matePointIndex,
            int? layer, Rect bounds, double scale, double translateX, double translateY,
            Rect selectionBounds, PanelControl2D viewCanvas, Canvas DrawingCanvas, LogManager? logManager = null)
        {
            string text;
            // A caller that already has a LogManager passes it in and skips this. Without one, a
            // new logger is opened at OutputDirectory combined with OutputFileName, so every such
            // call builds its path from the same two members.
            if (logManager == null)
            {
                string logFilePath = IOPath.Combine(OutputDirectory, OutputFileName);
                logManager = await LogManager.CreateLogManagerAsync(logFilePath, true);
                await logManager.LogAsync("LogManager initialized. Path: " + logFilePath, LogLevel.Info);
            }

            // Keeps the first 8 of the 32 hex digits of a new GUID ("N" format has no dashes). It
            // appears only in the count-failure message, so that error can be matched to this
            // call.
            string callId = Guid.NewGuid().ToString("N").Substring(0, 8);
            await logManager.LogAsync(string.Format("IsDebugEnabled: {0}", logManager.IsDebugEnabled), LogLevel.Info);
            // The sort key is the Component2D.ZIndex property for components and the attached
            // Panel.ZIndex for everything else. LINQ orderby is stable, so for keys 3, 1, 1 the
            // two 1s keep their collection order and the 3 is drawn last, ending up on top in the
            // PDF.
            List<UIElement> sortedComponents = (from item in children.Cast<UIElement>()
                                                select new
                                                {
                                                    Element = item,
                                                    ZIndex = ((item is Component2D c) ? c.ZIndex : System.Windows.Controls.Panel.GetZIndex(item))
                                                } into item
                                                orderby item.ZIndex
                                                select item.Element).ToList();
            // Starts empty, so if CountObjectTypesAsync throws, the exception is swallowed, only
            // an error line is logged, and the per-type logging loop below runs zero times.
            // Rendering continues either way.
            List<string> objectCounterList = new List<string>();
            try
            {
                objectCounterList = await CountObjectTypesAsync(sortedComponents);
            }
            catch (Exception)
            {
                await logManager.LogAsync("objectCounterList error, CallID: " + callId, LogLevel.Error);
            }

            await logManager.LogAsync(string.Format("Rendering {0} elements, sorted by ZIndex.", (object)sortedComponents.Count), LogLevel.Info);
            if (objectCounterList.Count > 0)
            {
                foreach (string item in objectCounterList)
                {
                    await logManager.LogAsync(item ?? "", LogLevel.Info);
                }
            }

            foreach (UIElement child in sortedComponents)
            {
                // An ellipse is dropped here unless its parent is a SketchCanvasItem. None of the
                // type branches below matches an Ellipse, so one that passes is only measured and
                // logged.
                if (child is Ellipse ellipse && !(ellipse.Parent is SketchCanvasItem))
                {
                    continue;
                }
                // Bounds are taken relative to viewCanvas so they can be compared with
                // selectionBounds in the same space. WPF Rect.IntersectsWith returns false when
                // either rectangle is empty, and counts rectangles that only share an edge as
                // intersecting.
                Rect elementBounds = await GetElementBoundsAsync(child, viewCanvas);
                string elementType = child.GetType().Name;
                bool intersects = elementBounds.IntersectsWith(selectionBounds);
                string boundsText = $"Rendering Element ({elementType}): Bounds X={elementBounds.X}, Y={elementBounds.Y}, Width={elementBounds.Width}, ";
                text = $"Height={elementBounds.Height}, Intersects={intersects}, ZIndex={((child is Component2D c) ? c.ZIndex : System.Windows.Controls.Panel.GetZIndex(child))}";
                await logManager.LogAsync(boundsText + text, LogLevel.Debug);
                if (!elementBounds.IntersectsWith(selectionBounds))
                {
                    continue;
                }

                // Only FrameworkElements carry this check. Both Hidden and Collapsed count as not
                // visible and are skipped.
                if (child is FrameworkElement frameworkElement)
                {
                    bool isVisible = frameworkElement.Visibility == Visibility.Visible;
                    await logManager.LogAsync(string.Format("Visibility: {0}", isVisible), LogLevel.Debug);
                    if (!isVisible)
                    {
                        continue;
                    }
                }

                // A design-tab component is rendered as one unit by RenderComponent2DParentAsync.
                // The tag-exclusion and layer checks of the other branch do not apply to it.
                if (child is Component2D Component)
                {
                    if (IsDesignTabComponent2D(Component))
                    {
                        await logManager.LogAsync("Found DesignTab Component2D: Name=" + (Component.Name ?? "null"), LogLevel.Debug);
                        Canvas contentCanvas = Component.Content as Canvas;
                        Point CanvasTopLeft = Component.CanvasTopLeft;
                        Point CanvasCenter = Component.CenterPoint;
                        Point ComponentInsertionPoint = Component.InsertionPoint;
                        Point CanvasPosition = Component.Position;
                        double CanvasRotation = Component.Rotation;

                        double CTLX_Points = ConvertToPoints(CanvasTopLeft.X);
                        double CTLY_Points = ConvertToPoints(CanvasTopLeft.Y);

                        double AdjX = CTLX_Points * scale;
                        double AdjY = CTLY_Points * scale;
                        // Passes no selection border, so RenderComponent2DParentAsync always takes
                        // its fallback rectangle on this path. translateX and translateY become
                        // its viewport offsets. matePointIndex and layer are not forwarded, so
                        // they take their defaults of 0 and null.
                        await RenderComponent2DParentAsync(gfx, Component, null, scale, translateX, translateY, logManager);
                    }
                    else
                    {
                        Component2D component = Component;
                        await logManager.LogAsync($"Found Component2D: Tag={(component.Tag != null ? component.Tag.ToString() : "null")}, Layer={component.Layer}, " + $"ZIndex={component.ZIndex}, Visibility={component.Visibility}", LogLevel.Debug);
                        // Tag and layer filtering only happens when Tag is a string. A component
                        // with a null or non-string Tag is rendered even if layer is 2 and its
                        // Layer is 3.
                        if (component.Tag is string tag)
                        {
                            bool tagExcluded = _tagsToExclude.Contains(tag);
                            // When layer is null, no component counts as a layer mismatch.
                            bool layerMismatch = layer.HasValue && component.Layer != layer.Value;
                            await logManager.LogAsync($"TagExcluded: {tagExcluded}, LayerMismatch: {layerMismatch}", LogLevel.Debug);
                            if (tagExcluded || layerMismatch)
                            {
                                continue;
                            }
                        }

                        await logManager.LogAsync("Rendering Component2D", LogLevel.Info);
                        // Renders with zero rotation and a default origin point, and gets back the
                        // component's tags. AppendUniqueItems merges them into the shared
                        // _tagNames field, and the result replaces the field.
                        List<string> componentTags = await ProcessComponentForGfxAsync(component, gfx, null, matePointIndex, null, false, false, 0.0, 0.0, scale, translateX, translateY, 0.0, default(Point), logManager);
                        _tagNames = AppendUniqueItems(_tagNames, componentTags);
                        await logManager.LogAsync(string.Format("Component Tags: {0}", string.Join(", ", componentTags)), LogLevel.Debug);
                    }
                }
                else if (child is QuavivanTextBox quavivanTextBox && gfx != null)
                {
                    // This branch is tested before the generic TextBox branch, so a
                    // QuavivanTextBox that is also a TextBox takes this path. Any text element is
                    // skipped when gfx is null.
                    await logManager.LogAsync("Found QuavivanTextBox, delegating to RenderQuavivanTextBox.", LogLevel.Debug);
                    await RenderQuavivanTextBoxAsync(quavivanTextBox, gfx, scale, translateX, translateY, 0.0, default(Point), logManager);
                }
                else if (child is TextBox textBox && gfx != null)
                {
                    // Both branches make the same RenderTextBoxAsync call with zero rotation and a
                    // default origin. Only the log message differs.
                    if (textBox.Parent is SketchCanvasItem ski)
                    {
                        await logManager.LogAsync("Found SketchCanvasItem (TextBox) > RenderTextBox", LogLevel.Debug);
                        await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, 0.0, default(Point), logManager);
                    }
                    else
                    {
                        await logManager.LogAsync("Found TextBox > RenderTextBox.", LogLevel.Debug);
                        await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, 0.0, default(Point), logManager);
                    }
                }
                else if (child is SketchCanvasItem ski)
                {
                    // Only sketch items tagged AUTODIM in any letter case are rendered. Any other
                    // SketchCanvasItem, and an AUTODIM item with no children, is skipped without a
                    // log line.
                    if (ski.Tag != null && ski.Tag.ToString()!.ToUpper() == "AUTODIM")
                    {
                        if (ski.Children.Count > 0)
                        {
                            // Children are ordered by attached ZIndex only to find the first
                            // TextBox in drawing order. Its text is used just for the log message.
                            List<UIElement> sortedChildren = ski.Children.Cast<UIElement>().OrderBy((UIElement ski_child) => System.Windows.Controls.Panel.GetZIndex(ski_child)).ToList();
                            string dimText = string.Empty;
                            TextBox dimTb = null!;
                            foreach (UIElement skichild in sortedChildren)
                            {
                                if (skichild is TextBox tb)
                                {
                                    dimTb = tb;
                                    break;
                                }
                            } // end of foreach
                            if (dimTb != null)
                            {
                                dimText = dimTb.Text;
                                await logManager.LogAsync("Found SketchCanvasItem (Dimension) " + dimText, LogLevel.Debug);
                            }

                            // Passes the item's own Children collection, not the sorted copy, to
                            // RenderChildrenAsync with the same transform, layer, bounds and
                            // selection. This is how the parts of an AUTODIM item reach the page.
                            await RenderChildrenAsync(ski.Children, gfx, matePointIndex, layer, bounds, scale, translateX, translateY, selectionBounds, viewCanvas, logManager);
                            dimTb = null;
                        }
                    }
                }
                else if (child is Line line && gfx != null)
                {
                    // A line inside a sketch item is drawn with zero rotation about (0, 0). This
                    // branch logs through the synchronous Log call rather than LogAsync.
                    if (line.Parent is SketchCanvasItem)
                    {
                        logManager.Log("Found SketchCanvasItem (Line)", LogLevel.Debug);
                        await RenderLineAsync(line, gfx, scale, translateX, translateY, 0.0, new Point(0.0, 0.0), logManager);
                    }
                    else
                    {
                        // When the parent is not a Canvas, cvs is null and the check falls through
                        // to the plain-line branch. A Canvas hosted directly in a Component2D
                        // makes the line follow that component's rotation and insertion point.
                        DependencyObject parentObj = line.Parent!;
                        Canvas cvs = parentObj as Canvas;
                        if (((cvs != null) ? cvs.Parent : null) is Component2D parentComp2D)
                        {
                            // Lines tagged DevMarkings and other lines in the component canvas get
                            // the same RenderLineAsync call. Only the log text tells them apart.
                            if (line.Tag?.ToString() == "DevMarkings")
                            {
                                logManager.Log("Found DevMarkings Line", LogLevel.Debug);
                                await RenderLineAsync(line, gfx, scale, translateX, translateY, parentComp2D.Rotation, parentComp2D.InsertionPoint, logManager);
                            }
                            else
                            {
                                logManager.Log("Found DesignTab Component2D Canvas Line", LogLevel.Debug);
                                await RenderLineAsync(line, gfx, scale, translateX, translateY, parentComp2D.Rotation, parentComp2D.InsertionPoint, logManager);
                            }
                        }
                        else
                        {
                            logManager.Log("Found Line", LogLevel.Debug);
                            await RenderLineAsync(line, gfx, scale, translateX, translateY, 0.0, new Point(0.0, 0.0), logManager);
                        }
                    }
                }
            }

            // This second pass has no ZIndex sort and no visibility check. Only Line and Polygon
            // elements that intersect the selection are drawn, and every other type is measured,
            // logged and skipped.
            await logManager.LogAsync($"Rendering {drawingcanvasChildren.Count} DrawingCanvas elements.", LogLevel.Debug);
            foreach (UIElement child in drawingcanvasChildren)
            {
                Rect elementBounds = await GetElementBoundsAsync(child, viewCanvas);
                string elementType = child.GetType().Name;
                bool intersects = elementBounds.IntersectsWith(selectionBounds);
                string boundsText = $"Rendering Element ({elementType}): Bounds X={elementBounds.X}, Y={elementBounds.Y}, Width={elementBounds.Width}, ";
                text = $"Height={elementBounds.Height}, Intersects={intersects}, ZIndex={((child is Component2D c) ? c.ZIndex : System.Windows.Controls.Panel.GetZIndex(child))}";
                await logManager.LogAsync(boundsText + text, LogLevel.Debug);
                // The empty branch is how elements outside the selection are skipped in this loop.
                if (!elementBounds.IntersectsWith(selectionBounds))
                {
                }
                else if (child is Line line && gfx != null)
                {
                    await logManager.LogAsync("Found a DrawingCanvas Line Element ", LogLevel.Debug);
                    await RenderLineAsync(line, gfx, scale, translateX, translateY, 0.0, new Point(0.0, 0.0), logManager);
                }
                else if (child is Polygon polygon && gfx != null)
                {
                    await RenderPolygonAsync(polygon, gfx, scale, translateX, translateY, logManager);
                }
            }
        }

        /// <summary>
        /// Uses the component's content Canvas to choose a selection rectangle. It then places the
        /// component on the page at (ConvertToPoints(CanvasTopLeft) × scale) plus the viewport
        /// offsets, renders its children through RenderComponent2DChildrenAsync, and draws an
        /// outline and a centre cross on top. Component.Content is expected to be a Canvas.
        /// </summary>
        public async Task RenderComponent2DParentAsync(XGraphics gfx, Component2D Component, System.Windows.Controls.Border? selectionBorder, double scale, double viewportX, double viewportY, LogManager? logManager = null, int matePointIndex = 0, int? layer = null)
        {
            Canvas? contentCanvas = Component.Content as Canvas;
            // The canvas's rendered size serves as the viewport size for the centring offsets
            // computed further down.
            double viewportWidth = contentCanvas.ActualWidth;
            double viewportHeight = contentCanvas.ActualHeight;
            if (contentCanvas == null)
            {
                throw new ArgumentException("contentCanvas must not be null.");
            }

            bool debug = logManager != null;

            // Stores the canvas size in fields that the rest of the partial class can read after
            // this call.
            _canvasWidth = contentCanvas.ActualWidth;
            _canvasHeight = contentCanvas.ActualHeight;

            Rect selectionBounds;
            // Falls back when there is no border, the border is not Visible, or its Width or
            // Height is NaN, which is the value WPF gives an unset (Auto) size. The fallback is a
            // 10000 × 10000 square at the origin, passed through ConvertToPoints.
            if (selectionBorder == null || selectionBorder.Visibility != Visibility.Visible || double.IsNaN(selectionBorder.Width) || double.IsNaN(selectionBorder.Height))
            {
                // Fallback: Use full canvas bounds if SelectionBorder is invalid
                double actualWidth = 10000;
                double actualHeight = 10000;
                double convertedWidth = ConvertToPoints(actualWidth);
                double convertedHeight = ConvertToPoints(actualHeight);
                selectionBounds = new Rect(0, 0, convertedWidth, convertedHeight);
                if (debug) await logManager!.LogAsync("SelectionBorder is invalid; using full canvas bounds.", LogLevel.Info);
            }
            else
            {
                // Use SelectionBorder's Margin for position, Width/Height for size
                double borderX = selectionBorder.Margin.Left;
                double borderY = selectionBorder.Margin.Top;

     
                selectionBounds = new Rect(
                    borderX,
                    borderY,
                    selectionBorder.Width,
                    selectionBorder.Height
                );
            }

            if (debug) await logManager!.LogAsync($"Original SelectionBorder Bounds (WPF units): X={selectionBounds.X}, Y={selectionBounds.Y}, Width={selectionBounds.Width}, Height={selectionBounds.Height}", LogLevel.Debug);

            // Extract ScrollViewer offsets for dynamic positioning
            ScrollViewer? scroller = FindVisualChild<ScrollViewer>(contentCanvas, "Scroller");
            // Offsets stay 0 when no ScrollViewer named "Scroller" is found, which sends the code
            // to the element-bounds path.
            double offsetX = 0;
            double offsetY = 0;
            if (scroller != null)
            {
                offsetX = scroller.HorizontalOffset;
                offsetY = scroller.VerticalOffset;
                if (debug) await logManager!.LogAsync($"ScrollViewer Offsets: HorizontalOffset={offsetX}, VerticalOffset={offsetY}", LogLevel.Debug);
            }
            else
            {
                if (debug) await logManager!.LogAsync("WARNING: ScrollViewer 'Scroller' not found in visual tree. Falling back to dynamic positioning.", LogLevel.Warning);
            }

            // Adjust selectionBounds using ScrollViewer offsets if valid
            bool useScrollViewerAdjustment = scroller != null && (offsetX != 0 || offsetY != 0);
            Rect adjustedSelectionBounds;
            if (useScrollViewerAdjustment)
            {
                adjustedSelectionBounds = new Rect(
                    selectionBounds.X + offsetX,
                    selectionBounds.Y + offsetY,
                    selectionBounds.Width,
                    selectionBounds.Height
                );
                if (debug) await logManager!.LogAsync($"Adjusted SelectionBorder Bounds (using ScrollViewer offsets): X={adjustedSelectionBounds.X}, " +
                    $"Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}",
                    LogLevel.Debug);

                // Check if any elements intersect with adjustedSelectionBounds
                bool anyElementIntersects = false;
                // Stops at the first visible child whose rotated bounds meet the shifted
                // selection. Bounds are computed before the visibility test, so hidden children
                // are still measured.
                foreach (UIElement child in contentCanvas.Children)
                {
                    Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                    if (child is FrameworkElement fe && fe.Visibility != Visibility.Visible)
                        continue;
                    if (elementBounds.IntersectsWith(adjustedSelectionBounds))
                    {
                        anyElementIntersects = true;
                        break;
                    }
                }

                // If no elements intersect, fall back to dynamic positioning
                if (!anyElementIntersects)
                {
                    // If the shifted selection would capture nothing, it is thrown away and
                    // recentred on the content instead, using the same method as the branch below.
                    if (debug) await logManager!.LogAsync("No elements intersect with ScrollViewer-adjusted SelectionBorder. " +
                        "Falling back to dynamic positioning based on element bounds.", LogLevel.Info);

                    // Compute bounding box of visible elements in contentCanvas
                    double minX = double.MaxValue;
                    double minY = double.MaxValue;
                    double maxX = double.MinValue;
                    double maxY = double.MinValue;
                    int elementCount = 0;

                    foreach (UIElement child in contentCanvas.Children)
                    {
                        Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                        if (child is FrameworkElement fe && fe.Visibility != Visibility.Visible)
                            continue;
                        minX = Math.Min(minX, elementBounds.X);
                        minY = Math.Min(minY, elementBounds.Y);
                        maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                        maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                        elementCount++;
                    }

                    // Default to OT_DesignPanel center if no elements found
                    if (elementCount == 0)
                    {
                        minX = 4500; // Approx. (5000 - 1000/2) for 1000x1000 panel centered at 5000,5000
                        maxX = 5500;
                        minY = 4500;
                        maxY = 5500;
                        if (debug) await logManager!.LogAsync("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).", LogLevel.Info);
                    }
                    else
                    {
                        if (debug) await logManager!.LogAsync($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}", LogLevel.Debug);
                    }

                    // Calculate width and height from element bounds
                    double elementsWidth = maxX - minX;
                    double elementsHeight = maxY - minY;

                    // Center adjustedSelectionBounds around element bounding box
                    double centerX = (minX + maxX) / 2.0;
                    double centerY = (minY + maxY) / 2.0;
                    // Keeps the selection's size and moves only its centre onto the content. For
                    // content spanning x 100–300 and y 50–150 with a 400 × 200 selection, the
                    // centre is (200, 100), giving (0, 0, 400, 200).
                    adjustedSelectionBounds = new Rect(
                        centerX - (selectionBounds.Width / 2.0),
                        centerY - (selectionBounds.Height / 2.0),
                        selectionBounds.Width,
                        selectionBounds.Height
                    );

                    if (debug) await logManager!.LogAsync($"Adjusted SelectionBorder Bounds (using element bounds after ScrollViewer failure): X={adjustedSelectionBounds.X}, " +
                        $"Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}",
                        LogLevel.Debug);
                }
            }
            else
            {
                // This path is taken when there is no scroller or both offsets are zero. It uses
                // the same bounding-box recentring as the fallback above.
                if (debug) await logManager!.LogAsync("ScrollViewer adjustment not applicable. Using dynamic positioning based on element bounds.", LogLevel.Info);

                // Compute bounding box of visible elements in contentCanvas
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                int elementCount = 0;

                // Invisible FrameworkElements are left out of the box. Other UIElements always
                // count.
                foreach (UIElement child in contentCanvas.Children)
                {
                    Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                    if (child is FrameworkElement fe && fe.Visibility != Visibility.Visible)
                        continue;
                    minX = Math.Min(minX, elementBounds.X);
                    minY = Math.Min(minY, elementBounds.Y);
                    maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                    maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                    elementCount++;
                }

                // Default to OT_DesignPanel center if no elements found
                if (elementCount == 0)
                {
                    // With no visible elements, the box becomes 4500–5500 on both axes, so the
                    // selection is centred on (5000, 5000).
                    minX = 4500; // Approx. (5000 - 1000/2) for 1000x1000 panel centered at 5000,5000
                    maxX = 5500;
                    minY = 4500;
                    maxY = 5500;
                    if (debug) await logManager!.LogAsync("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).", LogLevel.Info);
                }
                else
                {
                    if (debug) await logManager!.LogAsync($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}", LogLevel.Debug);
                }

                // Calculate width and height from element bounds
                double elementsWidth = maxX - minX;
                double elementsHeight = maxY - minY;

                // Center adjustedSelectionBounds around element bounding box
                double centerX = (minX + maxX) / 2.0;
                double centerY = (minY + maxY) / 2.0;
                // For example, with the default box the centre is (5000, 5000), and a selection of
                // width W and height H starts at (5000 − W/2, 5000 − H/2).
                adjustedSelectionBounds = new Rect(
                    centerX - (selectionBounds.Width / 2.0),
                    centerY - (selectionBounds.Height / 2.0),
                    selectionBounds.Width,
                    selectionBounds.Height
                );

                if (debug) await logManager!.LogAsync($"Adjusted SelectionBorder Bounds (using element bounds): X={adjustedSelectionBounds.X}, " +
                    $"Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}",
                    LogLevel.Debug);
            }

            // bounds comes from a fresh BoundsTracker. When GetBounds reports an empty or
            // zero-sized rectangle, the fallback below takes its size from the adjusted selection
            // instead.
            var boundsTracker = new BoundsTracker();
            var tempTags = new List<string>();
            // Page offset is ConvertToPoints of the top-left coordinate, times scale, plus the
            // viewport offset. If ConvertToPoints gives 100, with scale 0.5 and viewportX 20 the
            // result is 70. scale is used here as passed, before the validity check further down.
            double translateX = (ConvertToPoints(Component.CanvasTopLeft.X) * scale) + viewportX;
            double translateY = (ConvertToPoints(Component.CanvasTopLeft.Y) * scale) + viewportY;
            _tagNames = AppendUniqueItems(_tagNames, tempTags);

            Rect bounds = boundsTracker.GetBounds();

            // Fallback to SelectionBorder size if BoundsTracker is empty
            if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
            {
                if (debug) await logManager!.LogAsync("BoundsTracker is empty; falling back to SelectionBorder size in PDF points.", LogLevel.Info);
                // The fallback rectangle sits at the origin and has the adjusted selection's width
                // and height after ConvertToPoints.
                bounds = new Rect(0, 0, ConvertToPoints(adjustedSelectionBounds.Width), ConvertToPoints(adjustedSelectionBounds.Height));
            }

            if (debug) await logManager!.LogAsync($"Computed Bounds (in points): X={bounds.X}, Y={bounds.Y}, Width={bounds.Width}, Height={bounds.Height}", LogLevel.Debug);

            // Calculate selection dimensions in points
            double selectionWidthInPoints = ConvertToPoints(adjustedSelectionBounds.Width);
            double selectionHeightInPoints = ConvertToPoints(adjustedSelectionBounds.Height);

            // Avoid 0.0 or invalid scale
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0.0)
            {
                // A NaN, infinite, zero or negative scale becomes 1.0 for everything after this
                // point, including component size, pen widths and the child render.
                scale = 1.0;
                if (debug) await logManager!.LogAsync("Scale is invalid; defaulting to 1.0.", LogLevel.Info);
            }

            // Calculate the scaled dimensions of the canvas
            double scaledWidth = selectionWidthInPoints * scale;
            double scaledHeight = selectionHeightInPoints * scale;

            // Calculate offsets to center components
            double offsetRenderX = (viewportWidth - scaledWidth) / 2.0;
            double offsetRenderY = (viewportHeight - scaledHeight) / 2.0;

            // Component size goes through the same ConvertToPoints-and-scale step as the
            // translation, so translateX, translateY and these two values together give the
            // outline rectangle.
            double ComponentWidth = ConvertToPoints(Component.Width) * scale;
            double ComponentHeight = ConvertToPoints(Component.Height) * scale;

            if (debug) await logManager!.LogAsync($"Component Scale: {scale}, TranslateX: {translateX}, TranslateY: {translateY}", LogLevel.Debug);

            // The centre is the page top-left plus half the scaled size. With translate (70, 40)
            // and size 200 × 100 it is (170, 90).
            Point centerPoint = new Point(
                translateX + (ComponentWidth / 2),
                translateY + (ComponentHeight / 2)
            );
            // Children are clipped against the adjusted selection and drawn with the component's
            // own translation. matePointIndex and layer are passed on unchanged.
            await RenderComponent2DChildrenAsync(Component, gfx, matePointIndex, layer, bounds, scale, translateX, translateY, adjustedSelectionBounds, logManager);

            // The flag is a local set to true, so the outline is always drawn. It comes after the
            // children so it sits on top of them, and its pen width equals the validated scale.
            bool DrawComponentBounds = true;
            if (DrawComponentBounds == true)
            {
                XPen bluePen = new XPen(XColors.DeepSkyBlue, scale);
                gfx.DrawRectangle(bluePen, translateX, translateY, ComponentWidth, ComponentHeight);
            }

            bool DrawComponentCenter = true;

            if (DrawComponentCenter == true)
            {
                // The cross arms reach a fixed 10 units each way from the centre and do not grow
                // with scale. Only the green pen's width follows scale.
                XPen greenPen = new XPen(XColors.Green, scale);
                gfx.DrawLine(greenPen, centerPoint.X - 10, centerPoint.Y, centerPoint.X + 10, centerPoint.Y);
                gfx.DrawLine(greenPen, centerPoint.X, centerPoint.Y - 10, centerPoint.X, centerPoint.Y + 10);
            }
            
        }
    }
}
