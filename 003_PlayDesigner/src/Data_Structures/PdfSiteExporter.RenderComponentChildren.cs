/*
 * Renders the contents of a Component2D design canvas into a PdfSharp XGraphics page.
 * RenderComponent2DParentAsync1 is the entry point: it reads the component's content canvas and
 * works out a selection rectangle in canvas units, taken from a selection border, scroll offsets
 * or the bounding box of visible children. It also derives pan offsets from the component's
 * CanvasTopLeft, the scale and the viewport, then calls RenderComponent2DChildrenAsync. That
 * method draws the canvas children in ascending ZIndex order, skips hidden children and those
 * outside the selection, and hands each one by type to a component, text box, line or dimension
 * renderer. AUTODIM sketch items recurse through RenderUIElementCollectionAsync, which applies the
 * same type dispatch to a nested collection, while tags returned by processed components
 * accumulate in the shared _tagNames field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PdfSharp.Drawing;

namespace PlayDesigner.Data_Structures
{
    public partial class PdfSiteExporter
    {
        /// <summary>
        /// Draws the qualifying children of Component's content canvas. The component's rotation
        /// and insertion point are passed down so that child renderers and the bounds tests share
        /// one rotation frame. matePointIndex, layer, scale and the translate values are forwarded
        /// unchanged, and selectionBounds, in canvas units, decides which children are drawn at
        /// all.
        /// </summary>
        private async Task RenderComponent2DChildrenAsync(Component2D Component, XGraphics gfx, int matePointIndex, int? layer, Rect bounds, double scale, double translateX, double translateY, Rect selectionBounds, LogManager logManager = null)
        {
            // A null component draws nothing and returns a completed task.
            if (Component == null) return;

            // The parent angle and centre are captured once and reused for every child.
            // GetCanvasElementBounds uses them to place each child before the selection test, and
            // each renderer uses them to rotate its output the same way.
            double parentRotationAngle = Component.Rotation;
            Point parentRotationCenter = Component.InsertionPoint;

            // Content is expected to be a Canvas, and its Children collection is the set of
            // elements walked below.
            var viewCanvas = Component.Content as Canvas;
            var children = viewCanvas.Children;

            // Callers may omit the logger; a LogManager over the output path is created here so
            // the logging calls below always have a target.
            if (logManager == null)
            {
                logManager = new LogManager(Path.Combine(OutputDirectory, OutputFileName),false);
            }

            // Children are ordered by ZIndex, using a Component2D's own ZIndex property and
            // otherwise the Panel.ZIndex attached value, so lower layers are drawn first and later
            // drawing covers them. OrderBy is stable: ZIndex values 2, 0, 2 in collection order
            // yield the middle element first, then the other two in their original order.
            var sortedComponents = children.Cast<UIElement>()
                .Select(element => new
                {
                    Element = element,
                    ZIndex = (element as Component2D)?.ZIndex ?? Panel.GetZIndex(element)
                })
                .OrderBy(item => item.ZIndex)
                .Select(item => item.Element)
                .ToList();

            logManager.Log($"Rendering {sortedComponents.Count} elements, sorted by ZIndex.", LogLevel.Debug);

            foreach (var child in sortedComponents)
            {
                // Bounds are computed in the parent's rotation frame, so the selection test
                // compares each child where it appears on the rotated canvas rather than at its
                // unrotated position.
                var elementBounds = GetCanvasElementBounds(child, viewCanvas, parentRotationAngle, parentRotationCenter);
                var elementType = child.GetType().Name;
                var intersects = elementBounds.IntersectsWith(selectionBounds);
                logManager.Log($"Rendering Element ({elementType}): Bounds X={elementBounds.X}, Y={elementBounds.Y}, Width={elementBounds.Width}, " +
                    $"Height={elementBounds.Height}, Intersects={intersects}, ZIndex={(child as Component2D)?.ZIndex ?? Panel.GetZIndex(child)}", LogLevel.Debug);

                // Children whose bounds miss the selection rectangle are dropped here, before the
                // visibility check and before any type dispatch.
                if (!elementBounds.IntersectsWith(selectionBounds))
                {
                    continue;
                }

                // Only FrameworkElements are checked; anything other than Visible, meaning Hidden
                // or Collapsed, is skipped.
                if (child is FrameworkElement frameworkElement)
                {
                    bool isVisible = frameworkElement.Visibility == Visibility.Visible;
                    logManager.Log($"Visibility: {isVisible}", LogLevel.Debug);
                    if (!isVisible) continue;
                }

                // The type branches below are tried in order and the first match wins, so a child
                // matching an earlier pattern never reaches a later one. This branch has no gfx !=
                // null guard, unlike the text and line branches.
                if (child is Component2D component)
                {
                    logManager.Log($"Found Component2D: Tag={component.Tag?.ToString() ?? "null"}, Layer={component.Layer}, " +
                        $"ZIndex={component.ZIndex}, Visibility={component.Visibility}", LogLevel.Debug);
                    // The tag and layer filters apply only when Tag is a string; a component with
                    // a null or non-string Tag is rendered whatever its layer. A null layer
                    // argument means no layer filter, so only a non-null layer that differs from
                    // component.Layer excludes a component.
                    if (component.Tag is string tag)
                    {
                        bool tagExcluded = _tagsToExclude.Contains(tag);
                        bool layerMismatch = layer.HasValue && component.Layer != layer.Value;
                        logManager.Log($"TagExcluded: {tagExcluded}, LayerMismatch: {layerMismatch}", LogLevel.Debug);
                        if (tagExcluded || layerMismatch) continue;
                    }

                    logManager.Log("Rendering Component2D", LogLevel.Info);

                    // ProcessComponentForGfxAsync draws the nested component using the parent's
                    // rotation frame and the shared scale and translation, and it returns the tags
                    // it found.
                    var componentTags = await ProcessComponentForGfxAsync(
                          component, gfx, null, matePointIndex, 
                          null, false, false, 0, 0, scale, 
                          translateX, translateY, parentRotationAngle, parentRotationCenter,logManager);

                    // The returned tags are merged into the _tagNames field, which is shared state
                    // and so accumulates across every call that reaches this point.
                    _tagNames = AppendUniqueItems(_tagNames, componentTags);
                    logManager.Log("Component Tags: " + string.Join(", ", componentTags), LogLevel.Debug);
                    
                }
                else if (child is PlayDesigner.Utilities.QuavivanTextBox quavivanTextBox && gfx != null)
                {
                   
                    // Because this branch is tested before the plain TextBox branch, a child that
                    // matches both patterns is drawn by RenderQuavivanTextBoxAsync.
                    logManager.Log("Found QuavivanTextBox, delegating to RenderQuavivanTextBox.", LogLevel.Debug);
                    await RenderQuavivanTextBoxAsync(quavivanTextBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                }
                else if (child is System.Windows.Controls.TextBox textBox && gfx != null)
                {
                    // Both branches call RenderTextBoxAsync with identical arguments; the parent
                    // test only changes the log message.
                    if(textBox.Parent is SketchCanvasItem ski)
                    {
                        logManager.Log("Found SketchCanvasItem (TextBox) > RenderTextBox", LogLevel.Debug);
                        
                        await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                    }
                    else
                    {
                        logManager.Log("Found TextBox > RenderTextBox.", LogLevel.Debug);
                        await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                    }
                    
                }
                else if (child is SketchCanvasItem sketchItem)
                {
                    // Only sketch items whose Tag text reads AUTODIM in any letter case are
                    // handled. Any other SketchCanvasItem, including one with a null Tag, is not
                    // drawn by this loop.
                    if (sketchItem.Tag != null && sketchItem.Tag.ToString().ToUpper() == "AUTODIM")
                    {
                        // Empty dimension items are skipped, which also keeps First() below from
                        // throwing on an empty sequence.
                        if (sketchItem.Children.Count > 0)
                        {
                            var childrenItems = sketchItem.Children;

                            // The dimension's children are ordered by the Panel.ZIndex attached
                            // value alone, and the lowest one is examined as the dimension's text
                            // box.
                            var sortedChildren = childrenItems.Cast<UIElement>()
                                .Select(ski_child => new
                                {
                                    ski_child,
                                    Zindex = System.Windows.Controls.Panel.GetZIndex(ski_child)
                                })
                                .OrderBy(item => item.Zindex)
                                .Select(item => item.ski_child)
                                .ToList();

                            string dimText = string.Empty;
                            // If the lowest-ZIndex child is not a TextBox, the as-cast yields null
                            // and dimText stays empty; the text is used only in the log message.
                            var dimTxt = sortedChildren.First() as System.Windows.Controls.TextBox;

                            if (dimTxt != null && dimTxt.Text != string.Empty)
                            {
                                dimText = dimTxt.Text;
                            }
                            logManager.Log($"Found SketchCanvasItem (Dimension) " + dimText, LogLevel.Debug);

                            var panelBounds = GetCanvasElementBounds(sketchItem, viewCanvas, parentRotationAngle, parentRotationCenter);
                            var panelTranslateX = translateX;
                            var panelTranslateY = translateY;
                            // The dimension's children are drawn by RenderUIElementCollectionAsync
                            // with the same translation and the outer component's rotation frame,
                            // not with a frame derived from the sketch item.
                            await RenderUIElementCollectionAsync(sketchItem.Children, gfx, matePointIndex, layer, bounds, scale, panelTranslateX, panelTranslateY, selectionBounds, parentRotationAngle, parentRotationCenter, logManager);

                        }
                    }
                }
                else if (child is System.Windows.Shapes.Line line && gfx != null)
                {
                    // Render Line
                    if (line.Parent is SketchCanvasItem)
                    {
                        logManager.Log($"Found SketchCanvasItem (Line)", LogLevel.Debug);
                        // A line inside a sketch item is drawn in the inherited parent frame, like
                        // the other children.
                        await RenderLineAsync(line, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                    }
                    else if(line.Parent is Canvas cvs && cvs.Parent is Component2D parentComp2D)
                    {
                        // When the line sits in a Canvas whose parent is a Component2D, that
                        // component's own Rotation and InsertionPoint form the rotation frame
                        // instead of the captured parent values.
                        logManager.Log($"Found DesignTab Component2D Canvas Line", LogLevel.Debug);
                        await RenderLineAsync(line, gfx, scale, translateX, translateY, parentComp2D.Rotation, parentComp2D.InsertionPoint, logManager);
                    }
                    else
                    {
                        logManager.Log($"Found Line", LogLevel.Debug);
                        // Any other line uses the inherited parent frame.
                        await RenderLineAsync(line, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                    }
                    

                }
            }
        }

        /// <summary>
        /// Renders a UIElementCollection, such as an AUTODIM item's children, with the same type
        /// dispatch as RenderComponent2DChildrenAsync but in the rotation frame supplied by the
        /// caller. Unlike that method, it performs no selection-bounds test on its children.
        /// selectionBounds and bounds are only forwarded to recursive calls, while layer also
        /// drives the component filter.
        /// </summary>
        private async Task RenderUIElementCollectionAsync(UIElementCollection children, XGraphics gfx, int matePointIndex, int? layer, Rect bounds, double scale, double translateX, double translateY, Rect selectionBounds, double parentRotationAngle, Point parentRotationCenter, LogManager logManager = null)
        {
            // An empty collection does nothing, and no logger is created for it.
            if (children.Count > 0)
            {
                if (logManager == null)
                {
                    logManager = new LogManager(Path.Combine(OutputDirectory, OutputFileName), false); // Fallback if logManager not provided
                }
                // Uses the same ordering as RenderComponent2DChildrenAsync: ascending ZIndex taken
                // from Component2D.ZIndex or Panel.ZIndex, with ties kept in collection order.
                var sortedComponents = children.Cast<UIElement>()
                .Select(element => new
                {
                    Element = element,
                    ZIndex = (element as Component2D)?.ZIndex ?? Panel.GetZIndex(element)
                })
                .OrderBy(item => item.ZIndex)
                .Select(item => item.Element)
                .ToList();

                // Here each log write is awaited through LogAsync, whereas
                // RenderComponent2DChildrenAsync calls the synchronous Log.
                await logManager.LogAsync($"Rendering {sortedComponents.Count} elements, sorted by ZIndex.", LogLevel.Debug);

                foreach (var child in sortedComponents)
                {
                    // Add visibility check for FrameworkElement
                    if (child is FrameworkElement frameworkElement)
                    {
                        bool isVisible = frameworkElement.Visibility == Visibility.Visible;
                        await logManager.LogAsync($"Visibility: {isVisible}", LogLevel.Debug);

                        if (!isVisible)
                        {
                            continue;
                        }
                    }
                  
                    if (child is Component2D component)
                    {
                        // Components for which IsDesignTabComponent2D is true are only logged;
                        // they are neither drawn nor added to _tagNames. The filters and rendering
                        // below apply to the rest.
                        if (IsDesignTabComponent2D(component))
                        {
                            await logManager.LogAsync($"Found DesignTab Component2D: Name={component.Name ?? "null"}", LogLevel.Debug);
                        }
                        else
                        {
                            await logManager.LogAsync($"Found Component2D: Tag={component.Tag?.ToString() ?? "null"}, Layer={component.Layer}, " +
                            $"ZIndex={component.ZIndex}, Visibility={component.Visibility}", LogLevel.Debug);
                            if (component.Tag is string tag)
                            {
                                bool tagExcluded = _tagsToExclude.Contains(tag);
                                bool layerMismatch = layer.HasValue && component.Layer != layer.Value;
                                await logManager.LogAsync($"TagExcluded: {tagExcluded}, LayerMismatch: {layerMismatch}", LogLevel.Debug);

                                if (tagExcluded || layerMismatch) continue;
                            }
                            await logManager.LogAsync("Rendering Component2D", LogLevel.Info);

                            // Calculate the accumulated rotation for the nested Component2D
                            double nestedRotationAngle = parentRotationAngle + (component.SnapAngle - component.Rotation);
                            // The angle adds the component's SnapAngle minus its Rotation to the
                            // parent angle. For example, parent 30, SnapAngle 90 and Rotation 45
                            // give 30 + (90 - 45) = 75, and when SnapAngle equals Rotation the
                            // parent angle passes through unchanged.
                            await logManager.LogAsync($"Accumulated Rotation for nested Component2D: {nestedRotationAngle} degrees (Parent: {parentRotationAngle}, Component: {component.Rotation})", LogLevel.Debug);


                            // The centre is not moved for the nested component, so the combined
                            // angle turns about the outer parent's point rather than the nested
                            // component's InsertionPoint.
                            var nestedRotationCenter = parentRotationCenter; // Use parent’s rotation center
                            await logManager.LogAsync($"Nested Rotation Center: ({nestedRotationCenter.X}, {nestedRotationCenter.Y})", LogLevel.Debug);


                            // This is the only call in this method that passes a frame other than
                            // the one it received; text boxes, lines and recursive calls all use
                            // parentRotationAngle and parentRotationCenter.
                            var componentTags = await ProcessComponentForGfxAsync(
                                component, gfx, null, matePointIndex, null, false, false, 0, 0, scale, 
                                translateX, translateY, 
                                nestedRotationAngle, nestedRotationCenter, logManager);

                            // Tags are merged into the shared _tagNames field, as in
                            // RenderComponent2DChildrenAsync.
                            _tagNames = AppendUniqueItems(_tagNames, componentTags);
                            await logManager.LogAsync("Component Tags: " + string.Join(", ", componentTags), LogLevel.Debug);
                        }
                    }
                    else if (child is PlayDesigner.Utilities.QuavivanTextBox quavivanTextBox && gfx != null)
                    {
                        // Tested before the plain TextBox branch, so a child matching both
                        // patterns is drawn by RenderQuavivanTextBoxAsync.
                        await logManager.LogAsync("Found QuavivanTextBox, delegating to RenderQuavivanTextBox.", LogLevel.Debug);

                        await RenderQuavivanTextBoxAsync(quavivanTextBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                    }
                    else if (child is System.Windows.Controls.TextBox textBox && gfx != null)
                    {
                        // Both branches render identically; the parent check only chooses the log
                        // text.
                        var SKIParent = textBox.Parent;
                        if (SKIParent is SketchCanvasItem ski)
                        {
                            await logManager.LogAsync($"Found SketchCanvasItem (TextBox) > RenderTextBox", LogLevel.Debug);
                            await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                        }
                        else
                        {
                            await logManager.LogAsync("Found TextBox > RenderTextBox.", LogLevel.Debug);
                            await RenderTextBoxAsync(textBox, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                        }

                       
                    }
                    else if (child is SketchCanvasItem sketchItem)
                    {
                        // AUTODIM items recurse into this same method with the unchanged frame, so
                        // the recursion depth follows how deeply AUTODIM items are nested. Sketch
                        // items with any other tag are not drawn.
                        if (sketchItem.Tag != null && sketchItem.Tag.ToString().ToUpper() == "AUTODIM")
                        {
                            // The Count check keeps First() below from throwing.
                            if (sketchItem.Children.Count > 0)
                            {
                                var childrenItems = sketchItem.Children;

                                var sortedChildren = childrenItems.Cast<UIElement>()
                                    .Select(ski_child => new
                                    {
                                        ski_child,
                                        Zindex = System.Windows.Controls.Panel.GetZIndex(ski_child)
                                    })
                                    .OrderBy(item => item.Zindex)
                                    .Select(item => item.ski_child)
                                    .ToList();

                                string dimText = string.Empty;
                                // As in the other method, the lowest-ZIndex child is read as text
                                // only for the log message.
                                var dimTxt = sortedChildren.First() as System.Windows.Controls.TextBox;

                                if (dimTxt != null && dimTxt.Text != string.Empty)
                                {
                                    dimText = dimTxt.Text;
                                }
                                await logManager.LogAsync($"Found SketchCanvasItem (Dimension) " + dimText, LogLevel.Debug);

                                var panelTranslateX = translateX;
                                var panelTranslateY = translateY;
                                await RenderUIElementCollectionAsync(sketchItem.Children, gfx, matePointIndex, layer, bounds, scale, panelTranslateX, panelTranslateY, selectionBounds, parentRotationAngle, parentRotationCenter, logManager);

                            }
                        }
                    }
                    else if (child is System.Windows.Shapes.Line line && gfx != null)
                    {
                        // Render Line
                        if (line.Parent is SketchCanvasItem)
                        {
                            await logManager.LogAsync($"Found SketchCanvasItem (Line)", LogLevel.Debug);
                            // Lines here always use the frame this method received; there is no
                            // Component2D-parent case as in RenderComponent2DChildrenAsync.
                            await RenderLineAsync(line, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                        }
                        else
                        {
                            await logManager.LogAsync($"Found Line", LogLevel.Debug);
                            await RenderLineAsync(line, gfx, scale, translateX, translateY, parentRotationAngle, parentRotationCenter, logManager);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for one component. It works out the selection rectangle in canvas units, the
        /// pan translation and a fallback bounds rectangle, then hands drawing to
        /// RenderComponent2DChildrenAsync. viewportX and viewportY are added after scaling, so they
        /// act as offsets in output units.
        /// </summary>
        public async Task RenderComponent2DParentAsync1(XGraphics gfx, Component2D Component, Border selectionBorder, double scale, double viewportX, double viewportY,  int matePointIndex = 0, int? layer = null, LogManager logManager = null)
        {
            // A Component whose Content is not a Canvas makes the as-cast return null, and that
            // leads to the ArgumentException below.
            var contentCanvas = Component.Content as Canvas;

            if (contentCanvas == null)
            {
                throw new ArgumentException("contentCanvas must not be null.");
            }

            // The laid-out canvas size is read here; it feeds only the centring offsets computed
            // further down.
            double viewportWidth = contentCanvas.ActualWidth;
            double viewportHeight = contentCanvas.ActualHeight;

            bool debug = true; // Debug flag for temporary logging

            // Store canvas dimensions (for optional clipping)
            _canvasWidth = contentCanvas.ActualWidth;
            _canvasHeight = contentCanvas.ActualHeight;

            if (logManager == null)
            {
                logManager = new LogManager(Path.Combine(OutputDirectory, OutputFileName), false); // Fallback if logManager not provided
            }


            // Define selection bounds based on SelectionBorder
            Rect selectionBounds;
            // The border counts as unusable when it is missing or not Visible, or when Width or
            // Height is NaN, which WPF reports when no explicit size was set. In that case a 10000
            // by 10000 size converted through ConvertToPoints is used, with its origin at 0,0.
            if (selectionBorder == null || selectionBorder.Visibility != Visibility.Visible || double.IsNaN(selectionBorder.Width) || double.IsNaN(selectionBorder.Height))
            {
                double actualWidth = 10000;
                double actualHeight = 10000;
                                             
                double convertedWidth = ConvertToPoints(actualWidth);
                double convertedHeight = ConvertToPoints(actualHeight);
          
                selectionBounds = new Rect(0, 0, convertedWidth, convertedHeight);

                if (debug) await logManager.LogAsync("SelectionBorder is invalid; using full canvas bounds.", LogLevel.Info);
            }
            else
            {
                // A usable border's position comes from its Margin, so only a border placed by its
                // left and top margins is located correctly, and its explicit Width and Height
                // give the size.
                double borderX = selectionBorder.Margin.Left;
                double borderY = selectionBorder.Margin.Top;
                selectionBounds = new Rect(
                    borderX,
                    borderY,
                    selectionBorder.Width,
                    selectionBorder.Height);
            }

            // Log the original SelectionBorder bounds (in WPF units)
            if (debug) await logManager.LogAsync($"Original SelectionBorder Bounds (WPF units): X={selectionBounds.X}, Y={selectionBounds.Y}, Width={selectionBounds.Width}, Height={selectionBounds.Height}", LogLevel.Debug);

            // Retrieve ScrollViewer offsets via visual tree
            var scroller = FindVisualChild<ScrollViewer>(contentCanvas, "Scroller");
            // Both offsets stay 0 when no ScrollViewer named Scroller is found under the canvas.
            double offsetX = 0;
            double offsetY = 0;
            if (scroller != null)
            {
                offsetX = scroller.HorizontalOffset;
                offsetY = scroller.VerticalOffset;
                if (debug) await logManager.LogAsync($"ScrollViewer Offsets: HorizontalOffset={offsetX}, VerticalOffset={offsetY}", LogLevel.Debug);
            }
            else
            {
                if (debug) await logManager.LogAsync("WARNING: ScrollViewer 'Scroller' not found in visual tree. Falling back to dynamic positioning.", LogLevel.Warning);
            }

            // Check if ScrollViewer adjustment is feasible
            bool useScrollViewerAdjustment = scroller != null && (offsetX != 0 || offsetY != 0);

            // Adjusted selectionBounds in Canvas coordinates (WPF units)
            Rect adjustedSelectionBounds;

            // Scroll adjustment runs only when a scroller exists and at least one offset is
            // non-zero; a scroller at 0,0 takes the element-bounds path in the else branch. For
            // example, a border margin of 20,30 with offsets 100,50 places the selection at 120,80
            // with the same size.
            if (useScrollViewerAdjustment)
            {
                adjustedSelectionBounds = new Rect(
                    selectionBounds.X + offsetX,
                    selectionBounds.Y + offsetY,
                    selectionBounds.Width,
                    selectionBounds.Height);

                if (debug) await logManager.LogAsync($"Adjusted SelectionBorder Bounds (using ScrollViewer offsets): X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}", LogLevel.Debug);

                // Check if any elements intersect with the adjusted selection bounds
                bool anyElementIntersects = false;
                // The scroll-adjusted rectangle is kept only if some visible child's rotated
                // bounds touch it, and the loop stops at the first hit.
                foreach (UIElement child in contentCanvas.Children)
                {
                    // Bounds are computed before the visibility test, so hidden children cost a
                    // bounds call but never count as a hit.
                    Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                    if (child is FrameworkElement frameworkElement && frameworkElement.Visibility != Visibility.Visible) continue;
                    if (elementBounds.IntersectsWith(adjustedSelectionBounds))
                    {
                        anyElementIntersects = true;
                        break;
                    }
                }

                if (!anyElementIntersects)
                {
                    // No visible child lies under the scrolled rectangle, so the selection is
                    // recentred on the children's combined bounding box instead.
                    if (debug) await logManager.LogAsync("No elements intersect with ScrollViewer-adjusted SelectionBorder. Falling back to dynamic positioning based on element bounds.", LogLevel.Info);
                    // Fallback: Use element bounds to position selectionBounds
                    double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
                    // The minimums start at double.MaxValue and the maximums at double.MinValue,
                    // the most negative double, so the first visible child sets all four.
                    // elementCount shows whether any child did.
                    int elementCount = 0;

                    foreach (UIElement child in contentCanvas.Children)
                    {
                        Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                        if (child is FrameworkElement frameworkElement && frameworkElement.Visibility != Visibility.Visible) continue;
                        minX = Math.Min(minX, elementBounds.X);
                        minY = Math.Min(minY, elementBounds.Y);
                        maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                        maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                        elementCount++;
                    }

                    // With no visible child the box defaults to 4500..5500 on both axes, centred
                    // at 5000,5000.
                    if (elementCount == 0)
                    {
                        // No elements, default to center of OT_DesignPanel
                        minX = 4500;
                        maxX = 5500;
                        minY = 4500;
                        maxY = 5500;
                        if (debug) await logManager.LogAsync("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).", LogLevel.Info);
                    }
                    else
                    {
                        if (debug) await logManager.LogAsync($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}", LogLevel.Debug);
                    }

                    // Center the selectionBounds around the element bounding box
                    double elementsWidth = maxX - minX;
                    double elementsHeight = maxY - minY;
                    // Only the position changes; the width and height stay the selection's own.
                    // Children spanning X 100..300 and Y 50..150 have centre 200,100, so a 400 by
                    // 200 selection becomes the rectangle 0,0,400,200.
                    double centerX = (minX + maxX) / 2;
                    double centerY = (minY + maxY) / 2;
                    adjustedSelectionBounds = new Rect(
                        centerX - selectionBounds.Width / 2,
                        centerY - selectionBounds.Height / 2,
                        selectionBounds.Width,
                        selectionBounds.Height);

                    if (debug) await logManager.LogAsync($"Adjusted SelectionBorder Bounds (using element bounds after ScrollViewer failure): X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}", LogLevel.Debug);
                }
            }
            else
            {
                // Uses the same bounding-box centring as the fallback above, applied directly when
                // there is no scroller or both of its offsets are zero.
                if (debug) await logManager.LogAsync("ScrollViewer adjustment not applicable. Using dynamic positioning based on element bounds.", LogLevel.Info);
                // Fallback: Use element bounds to position selectionBounds
                double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
                int elementCount = 0;

                foreach (UIElement child in contentCanvas.Children)
                {
                    Rect elementBounds = GetCanvasElementBounds(child, contentCanvas, Component.Rotation, Component.InsertionPoint);
                    if (child is FrameworkElement frameworkElement && frameworkElement.Visibility != Visibility.Visible) continue;
                    minX = Math.Min(minX, elementBounds.X);
                    minY = Math.Min(minY, elementBounds.Y);
                    maxX = Math.Max(maxX, elementBounds.X + elementBounds.Width);
                    maxY = Math.Max(maxY, elementBounds.Y + elementBounds.Height);
                    elementCount++;
                }

                // Same default as above: without visible children the box is centred at 5000,5000.
                if (elementCount == 0)
                {
                    // No elements, default to center of OT_DesignPanel
                    minX = 4500;
                    maxX = 5500;
                    minY = 4500;
                    maxY = 5500;
                    if (debug) await logManager.LogAsync("No visible elements found; defaulting to center of OT_DesignPanel (4500, 4500, 1000, 1000).", LogLevel.Info);
                }
                else
                {
                    if (debug) await logManager.LogAsync($"Computed Element Bounding Box: MinX={minX}, MinY={minY}, MaxX={maxX}, MaxY={maxY}", LogLevel.Debug);
                }

                // Center the selectionBounds around the element bounding box
                double elementsWidth = maxX - minX;
                double elementsHeight = maxY - minY;
                double centerX = (minX + maxX) / 2;
                double centerY = (minY + maxY) / 2;
                // For example, children centred at 600,400 with a 200 by 100 selection give a
                // rectangle at 500,350 of size 200 by 100.
                adjustedSelectionBounds = new Rect(
                    centerX - selectionBounds.Width / 2,
                    centerY - selectionBounds.Height / 2,
                    selectionBounds.Width,
                    selectionBounds.Height);

                if (debug) await logManager.LogAsync($"Adjusted SelectionBorder Bounds (using element bounds): X={adjustedSelectionBounds.X}, Y={adjustedSelectionBounds.Y}, Width={adjustedSelectionBounds.Width}, Height={adjustedSelectionBounds.Height}", LogLevel.Debug);
            }

            var boundsTracker = new BoundsTracker();
            var tempTags = new List<string>();

            
           
            // Calculate translate offsets for panning (scaled)
            double translateX = ConvertToPoints(Component.CanvasTopLeft.X) * scale + viewportX;
            // CanvasTopLeft is converted to points, scaled, then shifted by the viewport offset.
            // If ConvertToPoints returns 50 for X, a scale of 2 and a viewportX of 10 give
            // translateX = 50 * 2 + 10 = 110.
            double translateY = ConvertToPoints(Component.CanvasTopLeft.Y) * scale + viewportY;

            _tagNames = AppendUniqueItems(_tagNames, tempTags);

            // Use computed bounds for positioning
            Rect bounds = boundsTracker.GetBounds();
            // When the tracked bounds are empty or have zero width or height, the fallback is the
            // adjusted selection size converted to points, placed at 0,0.
            if (bounds.IsEmpty || bounds.Width == 0 || bounds.Height == 0)
            {
                if (debug) await logManager.LogAsync("BoundsTracker is empty; falling back to SelectionBorder size in PDF points.", LogLevel.Info);
                bounds = new Rect(0, 0, ConvertToPoints(adjustedSelectionBounds.Width), ConvertToPoints(adjustedSelectionBounds.Height));
            }
            if (debug) await logManager.LogAsync($"Computed Bounds (in points): X={bounds.X}, Y={bounds.Y}, Width={bounds.Width}, Height={bounds.Height}", LogLevel.Debug);

            // Convert selection bounds to PDF points
            double selectionWidthInPoints = ConvertToPoints(adjustedSelectionBounds.Width);
            double selectionHeightInPoints = ConvertToPoints(adjustedSelectionBounds.Height);

            // Ensure scale is valid
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0)
            {
                // A NaN, infinite, zero or negative scale is replaced by 1.0 for the scaled sizes
                // and the log that follow.
                scale = 1.0; // Fallback to 1.0 if scale is invalid
                if (debug) await logManager.LogAsync("Scale is invalid; defaulting to 1.0.", LogLevel.Info);
            }

            // Calculate offsets to center content in the selection area (scaled)
            double scaledWidth = selectionWidthInPoints * scale;
            double scaledHeight = selectionHeightInPoints * scale;
            // These offsets centre the scaled selection in the viewport. A viewportWidth of 800
            // and a scaled width of 600 give (800 - 600) / 2 = 100, and a selection wider than the
            // viewport gives a negative offset.
            double offsetRenderX = (viewportWidth - scaledWidth) / 2;
            double offsetRenderY = (viewportHeight - scaledHeight) / 2;
                  

            // Optional: Draw a rectangle using Component2D's actual dimensions (for debugging)
            double ComponentWidth =ConvertToPoints( Component.Width) * scale;
            double ComponentHeight = ConvertToPoints(Component.Height)  * scale;
            bool DrawComponentBounds = false;
            if (DrawComponentBounds)
            {
                // The outline's pen width equals scale, so the stroke thickens with zoom along
                // with the rectangle itself.
                XPen bluePen = new XPen(XColors.DeepSkyBlue, scale);
                gfx.DrawRectangle(bluePen, translateX, translateY, ComponentWidth, ComponentHeight);
            }
            
            // The children are filtered against adjustedSelectionBounds, which is in canvas units
            // like the child bounds it is compared with. The points-based bounds rectangle is
            // forwarded alongside it.
            if (debug) await logManager.LogAsync($"Component Scale: {scale}, TranslateX: {translateX}, TranslateY: {translateY}", LogLevel.Debug);

            // Render design component children
            await RenderComponent2DChildrenAsync(Component, gfx, matePointIndex, layer, bounds, scale, translateX, translateY, adjustedSelectionBounds,logManager);
        }
    }
}
