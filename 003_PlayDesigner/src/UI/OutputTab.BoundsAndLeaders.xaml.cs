/*
 * Partial OutputTab code for the output layout view: it places a use-zone caption, toggles zone
 * and guide overlays, measures drawn components, finds tagged canvases, scrolls the view and edits
 * font and leader sizes. GetImageBounds walks OT_DesignPanel's children, recursing through nested
 * canvases. Each Component2D's outline is mapped into panel coordinates and folded into a shared
 * min/max box that is padded and clamped. The font and leader text boxes each have a matching
 * backing field that holds the last accepted value; input outside its min/max range, or input that
 * fails to parse, puts that value back in the box. Committing a font size also rederives all four
 * leader values while the leader bar is visible and _FontLeaderLockActive is false.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Data_Structures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using FontStyle = System.Windows.FontStyle;
using TabItem = System.Windows.Controls.TabItem;
using PlayDesigner.Controls;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Adds a new caption text box to the design panel and leaves it in _tbMove with
        /// _textMoveActive set and both text points reset to the origin. Any exception is
        /// swallowed, so a failure leaves no status message and may leave a partly added box.
        /// </summary>
        private void btnAddUseZoneText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProjectOutput.Instance.OutputStatus = "Place Use Zone text";
                _textMoveActive = true;
                // A fixed 70 by 70 wrapping, centred, transparent box. Z-index 9999 keeps it above
                // the other panel children, and tb_LostFocus is hooked before the box joins the
                // tree.
                TextBox tb = new TextBox();
                tb.Height = 70;
                tb.Width = 70;
                tb.BorderThickness = new Thickness(0.5);
                tb.BorderBrush = new SolidColorBrush(Colors.LightGray);
                tb.TextWrapping = TextWrapping.Wrap;
                tb.Background = Brushes.Transparent;
                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
                tb.TextAlignment = TextAlignment.Center;
                tb.FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                // The caption depends on two switches, metric units and ASTMUseZone, giving one of
                // four fixed strings. Inside each branch the else-if tests the negation of the
                // first test, so exactly one text is set.
                if (_MainWindow.MetricUnits)
                {
                    if (ProjectProperties.Instance.ASTMUseZone) tb.Text = (@"1.83M MINIMUM USE   ZONE");
                    else if (!ProjectProperties.Instance.ASTMUseZone) tb.Text = ("1.8M MINIMUM USE   ZONE");
                }
                else
                {
                    if (ProjectProperties.Instance.ASTMUseZone) tb.Text = (@"6 FT MINIMUM USE   ZONE");
                    else if (!ProjectProperties.Instance.ASTMUseZone) tb.Text = ("5 FT - 11 IN MINIMUM USE   ZONE");
                }

                // Only creates a menu when none exists; SetTextBoxContextMenu then fills it.
                if (tb.ContextMenu == null) tb.ContextMenu = new ContextMenu();
                SetTextBoxContextMenu(tb);

                // The box is added before _tbMove is assigned, so the box held in _tbMove is
                // already part of OT_DesignPanel.
                OT_DesignPanel.Children.Add(tb);
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;
                tb.BorderBrush = new SolidColorBrush(Colors.Transparent);
            }
            catch { }
        }
        /// <summary>
        /// Delegates entirely to DisplayBubblesClick.
        /// </summary>
        private void Button_Bubbles_Click(object sender, RoutedEventArgs e)
        {
            DisplayBubblesClick();
        }
        /// <summary>
        /// Applies the three overlay switches to every Component2D that sits directly inside a
        /// Canvas child of OT_DesignPanel. Components nested deeper, or placed straight on the
        /// panel, are not touched.
        /// </summary>
        private void ShowZone(bool ShowASTM, bool ShowCSA, bool ShowGuide)
        {
            foreach (UIElement uie in OT_DesignPanel.Children)
            {
                Canvas canvas = uie as Canvas;
                if (canvas != null)
                {
                    foreach (var element in canvas.Children)
                    {
                        Component2D comp2d = element as Component2D;
                        if (comp2d != null)
                        {
                            // The _ShowingASTM, _ShowingCSA and _ShowGuide fields are written
                            // inside the loop. They change only when at least one matching
                            // component exists; with none, they keep their previous values.
                            if (ShowASTM)
                            {
                                _ShowingASTM = true;
                                comp2d.Zone_UZ_ASTMVisibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowingASTM = false;
                                comp2d.Zone_UZ_ASTMVisibility = Visibility.Collapsed;
                            }
                            if (ShowCSA)
                            {
                                _ShowingCSA = true;
                                comp2d.Zone_UZ_CSAVisibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowingCSA = false;
                                comp2d.Zone_UZ_CSAVisibility = Visibility.Collapsed;
                            }
                            if (ShowGuide)
                            {
                                _ShowGuide = true;
                                comp2d.GUIDE_Visibility = Visibility.Visible;
                            }
                            else
                            {
                                _ShowGuide = false;
                                comp2d.GUIDE_Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
        }
        #region Properties
        /// <summary>
        /// Returns the panel-space rectangle that covers every component outline, plus the
        /// composite use zone when includeUseZone is true. The box is padded by XBias and YBias on
        /// each side, and each edge is clamped to 0..10000. Example: one outline from (100,200) to
        /// (300,400) with the default bias of 50 gives Rect(50,150,300,300). A fixed fallback
        /// rectangle is returned when the panel is not a PanelControl2D, when nothing is found,
        /// when the padded width or height rounds to 0, or when an exception occurs.
        /// </summary>
        public Rect GetImageBounds(bool includeUseZone, double XBias = 50, double YBias = 50)
        {
            try
            {
                // Initialize bounds with extreme values
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                bool elementsFound = false; // Track whether we found any elements

                // Include the use zone in the bounds if the parameter is true
                if (includeUseZone)
                {
                    // The use zone seeds the box before any component is seen. Even with no
                    // components, this case yields a result built from the zone alone.
                    Rect compositeUseZoneRect = ComputeCompositeUseZone(true);
                    minX = Math.Min(minX, compositeUseZoneRect.X);
                    minY = Math.Min(minY, compositeUseZoneRect.Y);
                    maxX = Math.Max(maxX, compositeUseZoneRect.Right);
                    maxY = Math.Max(maxY, compositeUseZoneRect.Bottom);
                    elementsFound = true; // Set to true since we found the use zone
                }

                // Ensure the DesignPanel is of the correct type
                if (OT_DesignPanel is not PanelControl2D designPanel)
                {
                    // This check runs after the use zone has been merged. A panel of the wrong
                    // type therefore still returns the fallback, discarding the zone.
                    Console.WriteLine("OT_DesignPanel is not a PanelControl2D, returning default bounds.");
                    return new Rect(4510, 4673, 973, 649); // Return default bounds if DesignPanel is null or not of the correct type
                }

                // Only direct children are examined here. Component2D children contribute their
                // outline, and Canvas children are searched recursively by ProcessCanvasBounds;
                // other element types are ignored.
                foreach (UIElement child in OT_DesignPanel.Children)
                {
                    if (child is Component2D comp2D)
                    {
                        ProcessComponentBounds(comp2D, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound);
                    }
                    else if (child is Canvas canvas)
                    {
                        // Get the canvas position
                        double parentLeft = GetCanvasPosition(canvas, Canvas.LeftProperty);
                        // Canvas.Left and Canvas.Top default to NaN when unset, and NaN is a
                        // double, so GetCanvasPosition returns it unchanged; the next two lines
                        // turn it into 0.
                        double parentTop = GetCanvasPosition(canvas, Canvas.TopProperty);

                        // Handle NaN values
                        parentLeft = double.IsNaN(parentLeft) ? 0 : parentLeft;
                        parentTop = double.IsNaN(parentTop) ? 0 : parentTop;

                        ProcessCanvasBounds(canvas, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound, parentLeft, parentTop);
                    }
                }

                // The min/max tests guard against the case where elementsFound is true but the
                // sentinels were never replaced.
                if (elementsFound && minX != double.MaxValue && maxX != double.MinValue)
                {
                    // Apply custom bias offset values if provided (default 50 px on all sides)
                    minX = SanitizeCoordinate(minX - XBias, 0, 10000);
                    // Padding is applied before clamping. Example: a minX of 20 with a bias of 50
                    // gives -30, which clamps to 0.
                    minY = SanitizeCoordinate(minY - YBias, 0, 10000);
                    maxX = SanitizeCoordinate(maxX + XBias, 0, 10000);
                    maxY = SanitizeCoordinate(maxY + YBias, 0, 10000);

                    // Calculate width and height
                    double width = Math.Max(0, Math.Round(maxX - minX));
                    // Width and height are rounded to whole units. A zero in either one falls
                    // through to the fallback rectangle.
                    double height = Math.Max(0, Math.Round(maxY - minY));

                    if (width != 0 && height != 0)
                    {
                        Console.WriteLine($"Final Bounds (with Bias X: {XBias}, Y: {YBias}) - X: {minX}, Y: {minY}, Width: {width}, Height: {height}");
                        return new Rect(minX, minY, width, height);
                    }
                }

                Console.WriteLine("No valid bounds found, returning default bounds");
                return new Rect(4510, 4673, 973, 649); // Return default bounds if no valid bounds were found
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error. No valid bounds found, returning default bounds");
                return new Rect(4510, 4673, 973, 649);
            }
        }
        /// <summary>
        /// Depth-first walk of one canvas. Each nested canvas's offset is added to its parent's
        /// accumulated offset, so a canvas at Left 30 inside one at Left 100 passes 130 down the
        /// chain.
        /// </summary>
        private void ProcessCanvasBounds(Canvas canvas, PanelControl2D designPanel, ref double minX, ref double minY, ref double maxX, ref double maxY, ref bool elementsFound, double parentLeft = 0, double parentTop = 0)
        {
            foreach (UIElement element in canvas.Children)
            {
                if (element is Component2D component)
                {
                    ProcessComponentBounds(component, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound, parentLeft, parentTop);
                }
                else if (element is Canvas nestedCanvas)
                {
                    // Get nested canvas position and add parent offsets
                    double nestedCanvasLeft = parentLeft + GetCanvasPosition(nestedCanvas, Canvas.LeftProperty);
                    // If either offset is NaN, the sum is NaN and is reset to 0. This discards the
                    // parent's accumulated offset for that axis as well.
                    double nestedCanvasTop = parentTop + GetCanvasPosition(nestedCanvas, Canvas.TopProperty);

                    // Handle NaN values
                    nestedCanvasLeft = double.IsNaN(nestedCanvasLeft) ? 0 : nestedCanvasLeft;
                    nestedCanvasTop = double.IsNaN(nestedCanvasTop) ? 0 : nestedCanvasTop;

                    // The same ref accumulators are threaded through every recursion level, so all
                    // components at any depth fold into one box.
                    ProcessCanvasBounds(nestedCanvas, designPanel, ref minX, ref minY, ref maxX, ref maxY, ref elementsFound, nestedCanvasLeft, nestedCanvasTop);
                }
            }
        }

        /// <summary>
        /// Widens the shared min/max box by one component's outline. Nothing changes when the
        /// outline path is missing, has empty or non-positive bounds, or none of its corners can be
        /// mapped to the panel.
        /// </summary>
        private void ProcessComponentBounds(Component2D component, PanelControl2D designPanel, ref double minX, ref double minY, ref double maxX, ref double maxY, ref bool elementsFound, double parentLeft = 0, double parentTop = 0)
        {
            // The outline comes from GetBoundingPathFromComponent2D under the "OUTLINE" key; a
            // null result skips the component silently.
            Path path = GetBoundingPathFromComponent2D(component, "OUTLINE");
            if (path != null)
            {
                // Force full layout
                path.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Measuring with infinite space and then arranging at the desired size lays out
                // the path before GetDescendantBounds reads its geometry.
                path.Arrange(new Rect(path.DesiredSize));

                // These bounds are in the path's own local space; the corners below are mapped
                // into panel space afterwards.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(path);
                // Ensure valid bounds
                if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
                {
                    Console.WriteLine($"Invalid bounds for component: {component}, Bounds: {bounds}");
                    return;
                }

                // Width, height and the top-left corner are read from the local bounds, and the
                // four corners below are built from them.
                double componentWidth = bounds.Width;
                double componentHeight = bounds.Height;
                double componentLeft = bounds.Left;
                double componentTop = bounds.Top;

                Console.WriteLine($"Component: {component}, Bounds: {bounds}, " +
                                  $"Width: {componentWidth}, Height: {componentHeight}, " +
                                  $"Left: {componentLeft}, Top: {componentTop}");

                #region Bounding path
                // 1. Create bounding outline rectangle
                bool createRedBoundingPath = false; // Set to true to visualize the bounding path with an outline rectangle
                if (createRedBoundingPath == true)
                {
                    double localBottom = bounds.Bottom;  // Store before offsetting

                    bounds.Offset(-componentLeft, -componentTop);  // Normalize bounds to (0,0)

                    Brush redOutlineColor = Brushes.MediumTurquoise;

                    double rectWidth = componentWidth;
                    double rectHeight = componentHeight;

                    Rectangle uInnerRect = DrawRectangleInComp2D(rectWidth, rectHeight, redOutlineColor, component);

                    Canvas.SetLeft(uInnerRect, componentLeft);
                    Canvas.SetTop(uInnerRect, componentTop);

                    Canvas contentInnerCanvas = null;
                    if (component.Content is Canvas canvas)
                    {
                        contentInnerCanvas = canvas;
                    }
                    else
                    {
                        Console.WriteLine($"Component {component} content is not a Canvas, attempting to create or find a suitable container");
                        contentInnerCanvas = new Canvas();
                        component.Content = contentInnerCanvas;
                    }

                    contentInnerCanvas.Children.Add(uInnerRect);
                    #endregion
                }
                // 2. Define relevant points
                var localPoints = new List<Point>
                {
                    new Point(componentLeft, componentTop),
                    new Point(componentLeft + componentWidth, componentTop),
                    new Point(componentLeft, componentTop + componentHeight),
                    new Point(componentLeft + componentWidth, componentTop + componentHeight)
                };

                // 3. Transform points to canvas coordinates manually
                var canvasPoints = new List<Point>();
                // Each of the four local corners is mapped separately through
                // GetRelativeMatePoint. If the component is rotated or scaled, the result is then
                // the axis-aligned box around the mapped corners, not the untransformed rectangle.
                foreach (var localPoint in localPoints)
                {
                    Point canvasPoint = GetRelativeMatePoint(designPanel, component, localPoint);
                    // A point of exactly (-1,-1) is treated as a failed mapping and dropped. The
                    // remaining corners still count, so one failure only narrows the box.
                    if (canvasPoint.X == -1 && canvasPoint.Y == -1)
                    {
                        Console.WriteLine($"Failed to transform point for component: {component}, LocalPoint: {localPoint}");
                        continue;
                    }
                    canvasPoints.Add(canvasPoint);
                    Console.WriteLine($"Transformed Point - X: {canvasPoint.X}, Y: {canvasPoint.Y}");
                }

                // Check if any points were successfully transformed
                if (canvasPoints.Count == 0)
                {
                    // With all four corners dropped, the component contributes nothing and
                    // elementsFound keeps its previous value.
                    Console.WriteLine($"No valid canvas points for component: {component}");
                    return;
                }

                // 4. Compute final canvas bounds
                double compLeft = canvasPoints.Min(p => SanitizeCoordinate(p.X, 0, 10000));
                // Each mapped coordinate is clamped to 0..10000 (NaN or infinity becomes 0) before
                // the min and max are taken, so one bad corner cannot stretch the box.
                double compTop = canvasPoints.Min(p => SanitizeCoordinate(p.Y, 0, 10000));
                double compRight = canvasPoints.Max(p => SanitizeCoordinate(p.X, 0, 10000));
                double compBottom = canvasPoints.Max(p => SanitizeCoordinate(p.Y, 0, 10000));

                Console.WriteLine($"Component Bounds (Transformed) - Left: {compLeft}, Top: {compTop}\n" +
                                  $"Width: {compRight - compLeft}, Height: {compBottom - compTop}");

                // 5. Update overall bounds
                minX = Math.Min(minX, compLeft);
                // Min and max merging makes the result independent of the order in which
                // components are visited.
                minY = Math.Min(minY, compTop);
                maxX = Math.Max(maxX, compRight);
                maxY = Math.Max(maxY, compBottom);
                // Marks that at least one real component widened the box.
                elementsFound = true;
            }
        }

        /// <summary>
        /// Returns the attached property value when it is a double, including NaN. Any other value
        /// becomes 0.
        /// </summary>
        private double GetCanvasPosition(UIElement element, DependencyProperty property)
        {
            var value = element.GetValue(property);
            return value is double ? (double)value : 0;
        }
        /// <summary>
        /// Example with the 0..10000 range used here: 12000 gives 10000, -5 gives 0, and NaN or
        /// either infinity gives 0. Invalid values map to min, not to the nearer limit.
        /// </summary>
        private double SanitizeCoordinate(double value, double min, double max)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                Console.WriteLine($"Sanitizing invalid value {value} to default {min}");
                return min;
            }
            // Clamps by applying max first and then min, which assumes min is not greater than
            // max.
            return Math.Max(min, Math.Min(max, value));
        }
        #endregion

        /// <summary>
        /// Finds the dimension canvas by shape. A match is a Canvas child with exactly 16 children
        /// whose children at index 14 and 15 are Labels with "DIM_" in their Tag.
        /// </summary>
        private void GetDimensions()
        {
            foreach (var item in OT_DesignPanel.Children)
            {
                // The index checks rely on the && short-circuit, so Children[14] and [15] are only
                // read once the count is confirmed as 16.
                if (item is Canvas && (item as Canvas).Children.Count == 16 &&
                    (item as Canvas).Children[14] is Label && ((item as Canvas).Children[14] as Label).Tag.ToString().Contains("DIM_") &&
                    (item as Canvas).Children[15] is Label && ((item as Canvas).Children[15] as Label).Tag.ToString().Contains("DIM_"))
                {
                    // The loop does not stop at the first match, so if several canvases qualify,
                    // the last one in child order is kept. If none qualifies, _DimCanvas is left
                    // unchanged.
                    _DimCanvas = item as Canvas;
                }
            }
        }
        /// <summary>
        /// Returns null when no match exists or when the search throws, so callers must handle
        /// null.
        /// </summary>
        private Canvas? GetUnderlay()
        {
            try
            {
                // look through each child in OT_DesignPanel and return the first Canvas whose Tag is "UNDERLAY_IMAGE"
                foreach (UIElement element in OT_DesignPanel.Children)
                {
                    if (element is Canvas && ((element as Canvas).Tag != null) && (element as Canvas).Tag.ToString() == "UNDERLAY_IMAGE")
                    {
                        return element as Canvas;
                    }
                }
            }
            catch { }
            // Reached both when no canvas is tagged and after a swallowed exception.
            return null;
        }
        /// <summary>
        /// Searches the panel passed in, which need not be OT_DesignPanel, and compares
        /// Tag.ToString() to "OUTPUTCANVAS" exactly. Returns null when nothing matches.
        /// </summary>
        private Canvas? GetOutputCanvas(PanelControl2D DesignPanel)
        {
            // look through each child in OT_DesignPanel and return the first Canvas whose Tag is "OUTPUTCANVAS"
            Canvas? outputCanvas = DesignPanel.Children.Cast<UIElement>()
                .Where(child => child is Canvas canvas && canvas.Tag?.ToString() == "OUTPUTCANVAS")
                .FirstOrDefault() as Canvas;
            // Only the first match in child order is returned, even when several output canvases
            // exist.
            return outputCanvas;
        }
        /// <summary>
        /// Returns a deferred LINQ query over the panel's children. It is re-evaluated each time it
        /// is enumerated, so it reflects the children present at that moment, not at call time.
        /// </summary>
        private IEnumerable<Canvas> GetAllOutputCanvas(PanelControl2D DesignPanel)
        {
            IEnumerable<Canvas?>? canvases = DesignPanel.Children.Cast<UIElement>()
                .Where(uie =>
                {
                    if (uie is Canvas canvas && canvas.Tag?.ToString() == "OUTPUTCANVAS")
                    {
                        return true;
                    }
                    return false;
                }).Select(uie => uie as Canvas);
            // Only tagged Canvas elements pass the filter, so the `as Canvas` projection yields no
            // nulls.
            return (IEnumerable<Canvas?>)canvases;
        }
        /// <summary>
        /// Also deferred, like the overload without an id. The id is only compared against
        /// Component2D objects that are direct children of each output canvas.
        /// </summary>
        private IEnumerable<Canvas> GetAllOutputCanvas(PanelControl2D DesignPanel, Guid id)
        {
            // Only output canvases that hold a Component2D with the given ID qualify.
            // Output canvases without it are excluded.
            IEnumerable<Canvas?>? canvases = DesignPanel.Children.Cast<UIElement>()
                .Where(uie =>
                {
                    if (uie is Canvas canvas && canvas.Tag?.ToString() == "OUTPUTCANVAS")
                    {
                        return canvas.Children.OfType<Component2D>().Any(component2D => component2D.ID == id);
                    }
                    return false;
                }).Select(uie => uie as Canvas);
            return (IEnumerable<Canvas?>)canvases;
        }
        /// <summary>
        /// Returns the first TextBox child of OT_DesignPanel tagged exactly "LEGEND", or null when
        /// there is none or the search throws.
        /// </summary>
        private TextBox GetLegendTextBox()
        {
            TextBox outputLegend = null;
            try
            {
                // look through each child in OT_DesignPanel and return the first TextBox whose Tag is "LEGEND"
                outputLegend = (OT_DesignPanel.Children.Cast<UIElement>()
                .Where(element => element is TextBox && (element as TextBox)?.Tag != null && (element as TextBox).Tag.ToString() == "LEGEND")
                .FirstOrDefault() as TextBox);
            }
            catch { }
            return outputLegend;
        }
        /// <summary>
        /// Scrolls so that a point in unzoomed panel coordinates sits under the given viewport
        /// position. The point is scaled by CurrentZoomFactor to get its content offset, and the
        /// mouse position is subtracted.
        /// </summary>
        public void ScrollToPanelPositionCentered(Point centerPoint, Point CurrentMousePosition)
        {
            // Example: with a point at (500,300), zoom 2 and the mouse at (100,50), the offsets
            // become 900 and 550.
            Scroller.ScrollToHorizontalOffset((centerPoint.X * CurrentZoomFactor) - CurrentMousePosition.X);
            Scroller.ScrollToVerticalOffset((centerPoint.Y * CurrentZoomFactor) - (CurrentMousePosition.Y));
        }
        /// <summary>
        /// Centres the point in the viewport by subtracting half the viewport size from its zoomed
        /// offset.
        /// </summary>
        public void ScrollToPanelPositionCentered(Point centerPoint)
        {
            // Example: with a point at (500,300), zoom 2 and an 800 by 600 viewport, the offsets
            // become 600 and 300.
            Scroller.ScrollToHorizontalOffset((centerPoint.X * CurrentZoomFactor) - Scroller.ViewportWidth / 2);
            Scroller.ScrollToVerticalOffset((centerPoint.Y * CurrentZoomFactor) - (Scroller.ViewportHeight / 2));
        }
        /// <summary>
        /// Commits the font size box to _currentFontSize when it lies in [_MinFontSize,
        /// _MaxFontSize], inclusive. Text that is out of range or unparsable is replaced with the
        /// last accepted size.
        /// </summary>
        private void SetNewFontSize()
        {
            try
            {
                if (Convert.ToDouble(CurrentFontSizeTxt.Text) >= _MinFontSize && Convert.ToDouble(CurrentFontSizeTxt.Text) <= _MaxFontSize)
                {
                    _currentFontSize = Convert.ToDouble(CurrentFontSizeTxt.Text);
                }
                else
                {
                    CurrentFontSizeTxt.Text = _currentFontSize.ToString();
                }
            }
            catch
            {
                // Restoring the text keeps the box and _currentFontSize in step, so later readers
                // of the box see an accepted value.
                CurrentFontSizeTxt.Text = _currentFontSize.ToString();
            }
        }
        /// <summary>
        /// Only Return commits. Other keys leave the text uncommitted until it is committed by
        /// Return or by losing focus.
        /// </summary>
        private void CurrentFontSizeTxt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SetNewFontSize();
                // SetNewFontSize runs first, so the leader values are derived from the accepted or
                // restored size, never from rejected input.
                if (!_FontLeaderLockActive && LeaderButtonBar.Visibility == Visibility.Visible) ModifyLeaderTextBoxes();
                CurrentFontSizeTxt.ToolTip = ("Current Font Size: " + CurrentFontSizeTxt.Text);
            }
        }
        /// <summary>
        /// Same commit steps as the Return key, so a typed size takes effect whichever way editing
        /// ends.
        /// </summary>
        private void CurrentFontSizeTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            SetNewFontSize();
            if (!_FontLeaderLockActive && LeaderButtonBar.Visibility == Visibility.Visible) ModifyLeaderTextBoxes();
            CurrentFontSizeTxt.ToolTip = ("Current Font Size: " + CurrentFontSizeTxt.Text);
        }
        /// <summary>
        /// Derives all four leader settings from the font size box. Example for size 12: arrow
        /// length 12, arrow width 4, arrow thickness 12 × 0.20833333333333 rounded to 2.5, and
        /// leader thickness 12 × 0.13333333333333 rounded to 1.6. These values are not checked
        /// against the leader min/max fields.
        /// </summary>
        private void ModifyLeaderTextBoxes()
        {
            try
            {
                // Each setting has its own try block, so a failure while updating one box does not
                // stop the others.
                _ArrowYOffset = Math.Round(Convert.ToDouble(CurrentFontSizeTxt.Text), 2);
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
                LeaderArrowLength.ToolTip = ("Current Leader Arrow Length: " + LeaderArrowLength.Text);
            }
            catch { }
            try
            {
                // The width is a third of the font size, rounded to two decimals; for example,
                // size 10 gives 3.33.
                _ArrowXOffset = Math.Round(Convert.ToDouble(CurrentFontSizeTxt.Text) / 3, 2);
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                LeaderArrowWidth.ToolTip = ("Current Leader Arrow Width: " + LeaderArrowWidth.Text);
            }
            catch { }
            try
            {
                // Fixed scale factor applied to the size, with the product rounded to two
                // decimals.
                _LeaderArrowThickness = Math.Round(Convert.ToDouble(CurrentFontSizeTxt.Text) * 0.20833333333333, 2);
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                LeaderArrowThickness.ToolTip = ("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
                Console.WriteLine("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
                Console.WriteLine("CurrentFontSizeTxt * .20833333333333 (Rounded) = " + ((Convert.ToDouble(CurrentFontSizeTxt.Text) * 0.20833333333333).ToString()));
            }
            catch { }
            try
            {
                // Same pattern with a smaller factor; for example, size 15 gives 2.
                _LeaderThickness = Math.Round(Convert.ToDouble(CurrentFontSizeTxt.Text) * 0.13333333333333, 2);
                LeaderThickness.Text = _LeaderThickness.ToString();
                LeaderThickness.ToolTip = ("Current Leader Thickness: " + LeaderThickness.Text);
                Console.WriteLine("Current Leader Thickness: " + LeaderThickness.Text);
                Console.WriteLine("CurrentFontSizeTxt * .13333333333333 (Rounded) = " + ((Convert.ToDouble(CurrentFontSizeTxt.Text) * 0.13333333333333).ToString()));
            }
            catch { }
        }
        /// <summary>
        /// Validates all four leader boxes on every call, whichever box triggered it. Each value in
        /// its inclusive min/max range is rounded to two decimals and stored. Out-of-range or
        /// unparsable text is replaced with the stored value.
        /// </summary>
        private void ModifyLeader()
        {
            try
            {
                // Each field is checked in its own try block, so one bad entry does not block the
                // others.
                if (Convert.ToDouble(LeaderArrowLength.Text) >= _Min_LeaderArrowLength && Convert.ToDouble(LeaderArrowLength.Text) <= _Max_LeaderArrowLength)
                {
                    _ArrowYOffset = Math.Round(Convert.ToDouble(LeaderArrowLength.Text), 2);
                }
                else
                {
                    LeaderArrowLength.Text = _ArrowYOffset.ToString();
                }
            }
            catch
            {
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
            }
            try
            {
                if (Convert.ToDouble(LeaderArrowWidth.Text) >= _Min_LeaderArrowWidth && Convert.ToDouble(LeaderArrowWidth.Text) <= _Max_LeaderArrowWidth)
                {
                    _ArrowXOffset = Math.Round(Convert.ToDouble(LeaderArrowWidth.Text), 2);
                }
                else
                {
                    LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                }
            }
            catch
            {
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
            }
            try
            {
                if (Convert.ToDouble(LeaderArrowThickness.Text) >= _Min_LeaderArrowThickness && Convert.ToDouble(LeaderArrowThickness.Text) <= _Max_LeaderArrowThickness)
                {
                    _LeaderArrowThickness = Math.Round(Convert.ToDouble(LeaderArrowThickness.Text), 2);
                }
                else
                {
                    LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                }
            }
            catch
            {
                // Only the two thickness fields beep on a parse failure; out-of-range thickness
                // input is restored silently.
                Console.Beep(1300, 40);
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
            }
            try
            {
                if (Convert.ToDouble(LeaderThickness.Text) >= _Min_LeaderThickness && Convert.ToDouble(LeaderThickness.Text) <= _Max_LeaderThickness)
                {
                    _LeaderThickness = Math.Round(Convert.ToDouble(LeaderThickness.Text), 2);
                }
                else
                {
                    LeaderThickness.Text = _LeaderThickness.ToString();
                }
            }
            catch
            {
                Console.Beep(1300, 40);
                LeaderThickness.Text = _LeaderThickness.ToString();
            }
        }
        /// <summary>
        /// As with the font size box, Return and losing focus both run the same ModifyLeader pass.
        /// </summary>
        private void LeaderArrowLength_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyLeader();
                LeaderArrowLength.ToolTip = ("Current Leader Arrow Length: " + LeaderArrowLength.Text);
            }
        }
        private void LeaderArrowLength_LostFocus(object sender, RoutedEventArgs e)
        {
            ModifyLeader();
            LeaderArrowLength.ToolTip = ("Current Leader Arrow Length: " + LeaderArrowLength.Text);
        }
        private void LeaderArrowWidth_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyLeader();
                LeaderArrowWidth.ToolTip = ("Current Leader Arrow Width: " + LeaderArrowWidth.Text);
            }
        }
        private void LeaderArrowWidth_LostFocus(object sender, RoutedEventArgs e)
        {
            ModifyLeader();
            LeaderArrowWidth.ToolTip = ("Current Leader Arrow Width: " + LeaderArrowWidth.Text);
        }
        private void LeaderArrowThickness_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyLeader();
                LeaderArrowThickness.ToolTip = ("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
            }
        }
        private void LeaderArrowThickness_LostFocus(object sender, RoutedEventArgs e)
        {
            ModifyLeader();
            LeaderArrowThickness.ToolTip = ("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
        }
        private void LeaderThickness_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ModifyLeader();
                LeaderThickness.ToolTip = ("Current Leader Thickness: " + LeaderThickness.Text);
            }
        }
        private void LeaderThickness_LostFocus(object sender, RoutedEventArgs e)
        {
            ModifyLeader();
            LeaderThickness.ToolTip = ("Current Leader Thickness: " + LeaderThickness.Text);
        }
        /// <summary>
        /// The step buttons move their value by 0.01 only when the result stays within the
        /// inclusive limit; otherwise the value is left unchanged. The text and tooltip are
        /// refreshed in both cases.
        /// </summary>
        private void btnIncreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
        {
            // Example: with _ArrowYOffset at 4.995 and a maximum of 5, adding 0.01 would exceed
            // the limit, so the value stays at 4.995.
            if (_ArrowYOffset + 0.01 <= _Max_LeaderArrowLength) _ArrowYOffset += 0.01;
            LeaderArrowLength.Text = _ArrowYOffset.ToString();
            LeaderArrowLength.ToolTip = ("Current Leader Arrow Length: " + LeaderArrowLength.Text);
        }
        private void btnDecreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
        {
            if (_ArrowYOffset - 0.01 >= _Min_LeaderArrowLength) _ArrowYOffset -= 0.01;
            LeaderArrowLength.Text = _ArrowYOffset.ToString();
            LeaderArrowLength.ToolTip = ("Current Leader Arrow Length: " + LeaderArrowLength.Text);
        }
        private void btnIncreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
        {
            if (_ArrowXOffset + 0.01 <= _Max_LeaderArrowWidth) _ArrowXOffset += 0.01;
            LeaderArrowWidth.Text = _ArrowXOffset.ToString();
            LeaderArrowWidth.ToolTip = ("Current Leader Arrow Width: " + LeaderArrowWidth.Text);
        }
        private void btnDecreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
        {
            if (_ArrowXOffset - 0.01 >= _Min_LeaderArrowWidth) _ArrowXOffset -= 0.01;
            LeaderArrowWidth.Text = _ArrowXOffset.ToString();
            LeaderArrowWidth.ToolTip = ("Current Leader Arrow Width: " + LeaderArrowWidth.Text);
        }
        private void btnIncreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
        {
            if (_LeaderArrowThickness + 0.01 <= _Max_LeaderArrowThickness) _LeaderArrowThickness += 0.01;
            LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
            LeaderArrowThickness.ToolTip = ("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
        }
        private void btnDecreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
        {
            if (_LeaderArrowThickness - 0.01 >= _Min_LeaderArrowThickness) _LeaderArrowThickness -= 0.01;
            LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
            LeaderArrowThickness.ToolTip = ("Current Leader Arrow Thickness: " + LeaderArrowThickness.Text);
        }
        private void btnIncreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
        {
            if (_LeaderThickness + 0.01 <= _Max_LeaderThickness) _LeaderThickness += 0.01;
            LeaderThickness.Text = _LeaderThickness.ToString();
            LeaderThickness.ToolTip = ("Current Leader Thickness: " + LeaderThickness.Text);
        }
        private void btnDecreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
        {
            if (_LeaderThickness - 0.01 >= _Min_LeaderThickness) _LeaderThickness -= 0.01;
            LeaderThickness.Text = _LeaderThickness.ToString();
            LeaderThickness.ToolTip = ("Current Leader Thickness: " + LeaderThickness.Text);
        }
    }
}
