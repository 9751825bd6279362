/*
 * Handles mouse movement on the site-plan drawing canvas and provides the shape-moving, selection,
 * temporary-preview cleanup and line-building helpers it relies on. On each move the cursor is
 * snapped through GetClosestPoint, and the text of ActiveToolTb together with the startpressed and
 * secondPointSelected flags decides what happens. For drawing tools, the previous rubber-band
 * preview tagged "TEMP" is removed with RemoveTempElements and a new one is drawn from the stored
 * start point to the cursor. For the Move tool, the first selected shape is dragged by per-shape
 * last-position dictionaries that feed the Move* helpers. Holding the middle button pans the
 * SitePlan2DScroller, and most handlers catch every exception and write only its message to the
 * console.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Activated Window      
        /// <summary>
        /// Runs for every mouse move over DrawingCanvas, so each drawing branch first removes the
        /// preview drawn by the previous event; otherwise previews would pile up on the canvas.
        /// Only one tool branch runs per event, chosen by ActiveToolTb.Text, and the middle-button
        /// pan check after the chain runs for every tool.
        /// </summary>
        private void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {           
            try
            {
                Point mousePosition = e.GetPosition(DrawingCanvas);
                // Every preview, drag and pan below works on this snapped point, not on the raw
                // cursor position.
                mousePosition = GetClosestPoint(mousePosition);
                if (ActiveToolTb.Text == "Polygon" && startpressed == true)
                {
                    // The preview line is dashed-free, 0.6 opacity and not hit-testable, so it
                    // cannot be picked by later clicks; a polygon is previewed one edge at a time
                    // from the last fixed vertex in start.
                    RemoveTempElements("TEMP");
                    CreateLine(start, mousePosition, .6, 1, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                }
                else if (ActiveToolTb.Text == "Rectangle" && startpressed == true)
                {                    
                    RemoveTempElements("TEMP");                    
                    // CreateRectangle returns the element without adding it, which is why this
                    // branch adds it to the canvas itself, unlike the CreateLine overload used for
                    // polygons and lines.
                    DrawingCanvas.Children.Add(CreateRectangle(start, mousePosition, .6, 1, "TEMP", Brushes.DeepSkyBlue, false));
                }
                else if (ActiveToolTb.Text == "Ellipse" && startpressed == true)
                {                   
                    RemoveTempElements("TEMP");                    
                    DrawingCanvas.Children.Add(CreateEllipse(start, mousePosition, .6, 1, "TEMP", Brushes.DeepSkyBlue, false));
                }
                else if (ActiveToolTb.Text == "Line" && startpressed == true)
                {                    
                    RemoveTempElements("TEMP");                    
                    CreateLine(start, mousePosition, .6, 1, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                }
                else if (ActiveToolTb.Text == "Arc" && startpressed == true)
                {
                    // A two-point arc preview whose radii are the width and height of the box
                    // spanned by start and the cursor; the large-arc and sweep flags come from the
                    // current _LargeArc and _SweepDir settings.
                    RemoveTempElements("TEMP");
                    UtilityMsgTb.Text = string.Empty;
                    // Width is the absolute horizontal distance rounded to whole units, e.g.
                    // start.X 10 and cursor X 73.4 give 63.4, rounded to 63; the two branches just
                    // pick the order that keeps it non-negative.
                    double Width = 0;
                    if (start.X > mousePosition.X)
                        Width = Math.Round(start.X - mousePosition.X, 0);
                    else
                        Width = Math.Round(mousePosition.X - start.X, 0);
                    // Same rule for the vertical distance, e.g. start.Y 40 and cursor Y 12 give
                    // 28, so the arc size would be 63 by 28.
                    double Height = 0;
                    if (start.Y > mousePosition.Y)
                        Height = Math.Round(start.Y - mousePosition.Y, 0);
                    else
                        Height = Math.Round(mousePosition.Y - start.Y, 0);
                    Size size = new Size(Width, Height);                    
                    Path arc = CreateArcSegment("TEMP", start, mousePosition, 1.0, 0.0, size, _LargeArc, _SweepDir, Brushes.DeepSkyBlue);
                    // Turning off hit testing keeps the preview arc from being picked by clicks
                    // while the user is still drawing.
                    arc.IsHitTestVisible = false;
                    DrawingCanvas.Children.Add(arc);
                }
                else if (ActiveToolTb.Text == "Arc3" && startpressed == true && secondPointSelected == false)
                {
                    RemoveTempElements("TEMP");
                    UtilityMsgTb.Text = string.Empty;
                    // The Width and Height computed here follow the same absolute-distance rule as
                    // the two-point arc, but this stage does not pass them on to
                    // CreateThreePointArc.
                    double Width = 0;
                    if (start.X > mousePosition.X)
                        Width = Math.Round(start.X - mousePosition.X, 0);
                    else
                        Width = Math.Round(mousePosition.X - start.X, 0);
                    double Height = 0;
                    if (start.Y > mousePosition.Y)
                        Height = Math.Round(start.Y - mousePosition.Y, 0);
                    else
                        Height = Math.Round(mousePosition.Y - start.Y, 0);
                    Size size = new Size(Width, Height);
                    // The current sweep direction is copied into Arc1SweepDir at this stage so it
                    // is kept alongside the first segment of the three-point arc.
                    Arc1SweepDir = _SweepDir;                    
                    Brush strokeBrush = Brushes.DeepSkyBlue;                    
                    Path arc = CreateThreePointArc("TEMP", start, mousePosition, mousePosition, 1, strokeBrush);
                    arc.IsHitTestVisible = false;
                    DrawingCanvas.Children.Add(arc);
                    // Forces a layout pass so the new preview is measured and shown right away
                    // rather than at the next layout cycle.
                    DrawingCanvas.UpdateLayout();
                }
                else if (ActiveToolTb.Text == "Arc3" && secondPointSelected == true)
                {
                    RemoveTempElements("TEMP");
                    UtilityMsgTb.Text = string.Empty;                    
                    Brush strokeBrush = Brushes.DeepSkyBlue;                    
                    Path arc = CreateThreePointArc("TEMP", start, secondPoint, mousePosition, 1, strokeBrush);
                    arc.IsHitTestVisible = false;
                    DrawingCanvas.Children.Add(arc);
                }
                else if (ActiveToolTb.Text == "Move" && _MoveObject == true)
                {
                    if (_SelectedItems.Count > 0)
                    {
                        if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line || _SelectedItems.First() is Ellipse || _SelectedItems.First() is Path)
                        {                            
                            if (_SelectedItems.First() is Polygon)
                            {
                                Polygon polygon = _SelectedItems.First() as Polygon;                                
                                // The first move event for a polygon only records where the cursor
                                // is and returns without moving it, so the next event has a
                                // reference point; returning here also skips the panning step
                                // below for this event.
                                if (!previousMousePositions.ContainsKey(polygon))
                                {
                                    previousMousePositions[polygon] = mousePosition;
                                    return;
                                }
                                else
                                {
                                    Point previousMousePosition = previousMousePositions[polygon];
                                    // MovePolygon shifts every vertex by the cursor delta and
                                    // writes the current position back through the ref parameter,
                                    // which is then stored for the next event.
                                    MovePolygon(polygon, mousePosition, ref previousMousePosition);
                                    previousMousePositions[polygon] = previousMousePosition;                                    
                                }
                            }
                            else if (_SelectedItems.First() is Ellipse)
                            {
                                Ellipse ellipse = _SelectedItems.First() as Ellipse;
                                // Ellipses keep their own last-position dictionary; like polygons,
                                // the first event only records the cursor and returns.
                                if (!previousMousePositionsEllipse.ContainsKey(ellipse))
                                {
                                    previousMousePositionsEllipse[ellipse] = mousePosition;
                                    return;
                                }
                                else
                                {
                                    // MoveEllipse adds the delta to the ellipse's
                                    // TranslateTransform, so its Width, Height and margin stay
                                    // unchanged while it is dragged.
                                    Point previousMousePosition = previousMousePositionsEllipse[ellipse];
                                    MoveEllipse(ellipse, mousePosition, ref previousMousePosition);
                                    previousMousePositionsEllipse[ellipse] = previousMousePosition;                                    
                                }
                            }
                            else if (_SelectedItems.First() is Line)
                            {
                                // Lines need no stored previous position: the line's first end
                                // point is placed directly on the cursor and the second end point
                                // moves by the same offset.
                                Line line = _SelectedItems.First() as Line;                                
                                Point EndPoint = new Point(mousePosition.X, mousePosition.Y);
                                MoveLine(line, EndPoint);                                
                            }
                            else if (_SelectedItems.First() is Path)
                            {
                                Path path = _SelectedItems.First() as Path;
                                // Paths use a third dictionary keyed by the Path instance, again
                                // recording on the first event and moving from the second event
                                // onward.
                                if (!previousMousePositionsPath.ContainsKey(path))
                                {
                                    previousMousePositionsPath[path] = mousePosition;
                                    return;
                                }
                                else
                                {
                                    Point previousMousePosition = previousMousePositionsPath[path];
                                    // MovePath moves the path through its TranslateTransform, so
                                    // its geometry points keep their original coordinates.
                                    MovePath(path, mousePosition, ref previousMousePosition);
                                    previousMousePositionsPath[path] = previousMousePosition;
                                }
                            }
                        }
                    }
                }

                // Start of a middle-button pan: the anchor point in canvas coordinates is captured
                // once, when _panDC is still false, and stays fixed while it remains true.
                if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null && _panDC == false)
                {
                    _panDC = true;
                    this.temp = e.GetPosition(DrawingCanvas);
                    temp = GetClosestPoint(temp);
                }
                // This also runs in the same event that just set _panDC, where the cursor equals
                // the anchor and the scroll offsets do not change.
                if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null && _panDC == true)
                {
                    Point mouse_position = e.GetPosition(DrawingCanvas);
                    mouse_position = GetClosestPoint(mouse_position);
                    // Both branches equal anchor minus cursor, e.g. anchor X 100 and cursor X 130
                    // give -30; the same rule gives deltaY.
                    double deltaX = mouse_position.X > this.temp.X ? -(mouse_position.X - this.temp.X) : (this.temp.X - mouse_position.X);
                    double deltaY = mouse_position.Y > this.temp.Y ? -(mouse_position.Y - this.temp.Y) : (this.temp.Y - mouse_position.Y);
                    // The delta is scaled by CurrentZoomFactor before it is added to the offset,
                    // so with a delta of -30 and zoom 2 the horizontal offset drops by 60.
                    SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + (deltaX * CurrentZoomFactor));
                    SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + (deltaY * CurrentZoomFactor));
                }
            }
            catch (Exception ex)
            {
                // Any exception from drawing, moving or panning is only written to the console, so
                // a failing move event leaves the canvas as it was at the point of failure.
                Console.WriteLine(ex.Message);
            }

        }
        #endregion

        #region Moveable Objects
        /// <summary>
        /// Translates a polygon by the cursor movement since the last call. Unlike MovePolygon it
        /// does not return on the first call; the delta is just zero and Points is still replaced
        /// with a copy.
        /// </summary>
        public static void MovePolygon1(Polygon polygon, Point currentMousePosition, ref Point previousMousePosition)
        {
            try
            {
                // default(Point) is (0,0), so a stored previous position of exactly the origin is
                // treated as not yet set.
                if (previousMousePosition == default(Point))
                {
                    previousMousePosition = currentMousePosition;
                }
                double xChange = currentMousePosition.X - previousMousePosition.X;
                double yChange = currentMousePosition.Y - previousMousePosition.Y;
                // Points is rebuilt into a new PointCollection and assigned back rather than being
                // edited in place.
                PointCollection originalPoints = polygon.Points;
                PointCollection newPoints = new PointCollection();
                foreach (Point point in originalPoints)
                {
                    Point newPoint = new Point(point.X + xChange, point.Y + yChange);
                    newPoints.Add(newPoint);
                }
                polygon.Points = newPoints;
                previousMousePosition = currentMousePosition;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Translates every polygon vertex by the cursor movement since the previous call and
        /// updates previousMousePosition through ref so the caller can store it for the next event.
        /// </summary>
        public static void MovePolygon(Polygon polygon, Point currentMousePosition, ref Point previousMousePosition)
        {
            try
            {
                // When no previous position is set (it equals (0,0)), the current position is
                // recorded and the method returns without moving, e.g. a first call at (50,60)
                // only stores (50,60).
                if (previousMousePosition == default(Point))
                {
                    previousMousePosition = currentMousePosition;
                    return;
                }
                // e.g. previous (50,60) and current (55,58) give a change of (5,-2), so a vertex
                // at (10,10) moves to (15,8).
                double xChange = currentMousePosition.X - previousMousePosition.X;
                double yChange = currentMousePosition.Y - previousMousePosition.Y;
                PointCollection originalPoints = polygon.Points;
                PointCollection newPoints = new PointCollection();
                foreach (Point point in originalPoints)
                {
                    Point newPoint = new Point(point.X + xChange, point.Y + yChange);
                    newPoints.Add(newPoint);
                }
                polygon.Points = newPoints;
                // Storing the current position makes the next call measure only the movement since
                // this one, so deltas do not add up twice.
                previousMousePosition = currentMousePosition;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Moves a polygon by a fixed offset by rebuilding its Points; used by the arrow-button
        /// nudge where the offset comes from the increment box.
        /// </summary>
        public static void MovePolygon(Polygon polygon, double translateX, double translateY)
        {
            try
            {
                PointCollection originalPoints = polygon.Points;
                PointCollection newPoints = new PointCollection();
                foreach (Point point in originalPoints)
                {
                    Point newPoint = new Point(point.X + translateX, point.Y + translateY);
                    newPoints.Add(newPoint);
                }
                polygon.Points = newPoints;
                // Forces a layout pass on the polygon so its new shape is measured right after
                // Points is replaced.
                polygon.UpdateLayout();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }           
        }
        /// <summary>
        /// Shifts both end points of a line by the same offset, keeping its length and angle.
        /// </summary>
        public static void MoveLine(Line line, double translateX, double translateY)
        {
            line.X1 = line.X1 + translateX;
            line.Y1 = line.Y1 + translateY;
            line.X2 = line.X2 + translateX;
            line.Y2 = line.Y2 + translateY;
        }
        /// <summary>
        /// Places the line's first end point at newFirstPoint and moves the second end point by the
        /// same offset, e.g. a line from (10,10) to (40,20) moved to (15,5) becomes (15,5) to
        /// (45,15).
        /// </summary>
        public static void MoveLine(Line line, Point newFirstPoint)
        {
            Point start = new Point(line.X1, line.Y1);
            Point end = new Point(line.X2, line.Y2);
            Point newStart = new Point();
            Point newEnd = new Point();
            double deltaX = newFirstPoint.X - start.X;
            double deltaY = newFirstPoint.Y - start.Y;
            newStart = new Point(start.X + deltaX, start.Y + deltaY);
            newEnd = new Point(end.X + deltaX, end.Y + deltaY);
            line.X1 = newStart.X;
            line.Y1 = newStart.Y;
            line.X2 = newEnd.X;
            line.Y2 = newEnd.Y;
        }
        /// <summary>
        /// Moves a path by adding to its TranslateTransform, so offsets from repeated calls add up.
        /// </summary>
        public static void MovePath(Path path, double translateX, double translateY)
        {
            try
            {
                if (path.RenderTransform is TranslateTransform transform)
                {
                    transform.X += translateX;
                    transform.Y += translateY;
                }
                else
                {
                    // If RenderTransform is not a TranslateTransform, it is replaced by a new one
                    // holding just this offset, so any other transform on the path is dropped.
                    path.RenderTransform = new TranslateTransform(translateX, translateY);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
           
        }
        /// <summary>
        /// Drags a path by the cursor movement since the previous call, storing the offset in its
        /// TranslateTransform and updating previousMousePosition through ref.
        /// </summary>
        public static void MovePath(Path path, Point currentMousePosition, ref Point previousMousePosition)
        {
            try
            {
                // An unset previous position (0,0) is replaced by the current one, which makes the
                // first change zero instead of jumping by the full cursor position.
                if (previousMousePosition == default(Point))
                {
                    previousMousePosition = currentMousePosition;
                }
                double xChange = currentMousePosition.X - previousMousePosition.X;
                double yChange = currentMousePosition.Y - previousMousePosition.Y;
                // An existing TranslateTransform accumulates the change; any other transform type
                // is replaced below by a translate holding only this change.
                if (path.RenderTransform is TranslateTransform transform)
                {
                    transform.X += xChange;
                    transform.Y += yChange;
                }
                else
                {
                    path.RenderTransform = new TranslateTransform(xChange, yChange);
                }
                previousMousePosition = currentMousePosition;
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
           
        }
        /// <summary>
        /// Drags an ellipse through its TranslateTransform by the cursor movement since the
        /// previous call, in the same way MovePath does for paths.
        /// </summary>
        public static void MoveEllipse(Ellipse ellipse, Point currentMousePosition, ref Point previousMousePosition)
        {
            try
            {
                if (previousMousePosition == default(Point))
                {
                    previousMousePosition = currentMousePosition;
                }
                // e.g. previous (100,100) and current (104,97) add (4,-3) to the translate offset.
                double xChange = currentMousePosition.X - previousMousePosition.X;
                double yChange = currentMousePosition.Y - previousMousePosition.Y;
                if (ellipse.RenderTransform is TranslateTransform transform)
                {
                    transform.X += xChange;
                    transform.Y += yChange;
                }
                else
                {
                    ellipse.RenderTransform = new TranslateTransform(xChange, yChange);
                }
                previousMousePosition = currentMousePosition;
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            
        }
        #endregion

        #region Element Selection & Cleansing
        /// <summary>
        /// Clears the selection list and resets every polygon, line, ellipse and path on
        /// DrawingCanvas to an unselected look: no glow effect and a black stroke.
        /// </summary>
        private void UnSelectAllDrawingCanvasItems()
        {
            _SelectedItems.Clear();
            foreach (UIElement v in DrawingCanvas.Children)
            {
                if (v is Polygon)
                {
                    Polygon polygon = v as Polygon;
                    polygon.Effect = null;
                    // Polygons, lines and ellipses also lose their context menu; for paths only
                    // the effect and stroke are reset.
                    polygon.ContextMenu = null;
                    polygon.Stroke = Brushes.Black;
                }
                else if (v is Line)
                {
                    Line line = v as Line;
                    line.Effect = null;
                    line.ContextMenu = null;
                    line.Stroke = Brushes.Black;
                }
                else if (v is Ellipse)
                {
                    Ellipse ellipse = v as Ellipse;
                    ellipse.Effect = null;
                    ellipse.ContextMenu = null;
                    ellipse.Stroke = Brushes.Black;
                }
                else if (v is Path)
                {
                    Path line = v as Path;
                    line.Effect = null;
                    line.Stroke = Brushes.Black;
                }
            }
        }
        /// <summary>
        /// Same reset as the parameterless overload but on the given canvas, which hides the
        /// DrawingCanvas field inside this method; it also forces a layout pass on each shape and
        /// on the canvas.
        /// </summary>
        private void UnSelectAllDrawingCanvasItems(Canvas DrawingCanvas)
        {
            try
            {
                // _SelectedItems is cleared no matter which canvas is passed in.
                _SelectedItems.Clear();
                foreach (UIElement v in DrawingCanvas.Children)
                {
                    if (v is Polygon)
                    {
                        Polygon polygon = v as Polygon;                     
                        polygon.Effect = null;
                        polygon.ContextMenu = null;
                        polygon.Stroke = Brushes.Black;
                        polygon.UpdateLayout();
                    }
                    else if (v is Line)
                    {
                        Line line = v as Line;
                        line.Effect = null;
                        line.ContextMenu = null;
                        line.Stroke = Brushes.Black;
                        line.UpdateLayout();
                    }
                    else if (v is Ellipse)
                    {
                        Ellipse ellipse = v as Ellipse;
                        ellipse.Effect = null;
                        ellipse.ContextMenu = null;
                        ellipse.Stroke = Brushes.Black;
                        ellipse.UpdateLayout();
                    }
                    else if (v is Path)
                    {
                        Path line = v as Path;
                        line.Effect = null;
                        line.Stroke = Brushes.Black;
                        line.UpdateLayout();
                    }
                }
                DrawingCanvas.UpdateLayout();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }            
        }
        /// <summary>
        /// Highlights one shape: it optionally clears the current selection first, then applies the
        /// glow effect and the given stroke brush and adds the shape to _SelectedItems.
        /// </summary>
        public void SelectDrawingCanvasElement(Brush lineColor, UIElement element, bool unselect)
        {
            try
            {
                // With unselect false the element is added to the selection list as an extra
                // entry; calling it again for an element already in the list adds it a second
                // time.
                if (unselect)
                    UnSelectAllDrawingCanvasItems();
                // The glow is set before the type checks, so even an element that is not one of
                // the four shape types gets the effect and is added to the selection list.
                element.Effect = _GlowEffect;
                if (element is Polygon)
                {
                    Polygon polygon = element as Polygon;
                    // A context menu is attached only while the Select tool is active; under any
                    // other tool an existing menu is removed.
                    if (ActiveToolTb.Text == "Select")
                        polygon.ContextMenu = CreatePolyContextMenu(polygon);
                    else
                        polygon.ContextMenu = null;
                    polygon.Stroke = lineColor;
                }
                else if (element is Line)
                {
                    Line courtline = element as Line;
                    courtline.Stroke = lineColor;
                    if (ActiveToolTb.Text == "Select")
                        courtline.ContextMenu = CreateLineContextMenu(courtline);
                    else
                        courtline.ContextMenu = null;
                }
                else if (element is Ellipse)
                {
                    Ellipse ellipse = element as Ellipse;
                    ellipse.Stroke = lineColor;
                    if (ActiveToolTb.Text == "Select")
                        ellipse.ContextMenu = CreateEllipseContextMenu(ellipse);
                    else
                        ellipse.ContextMenu = null;
                }
                else if (element is Path)
                {
                    Path path = element as Path;
                    path.Stroke = lineColor;
                    if (ActiveToolTb.Text == "Select")
                        path.ContextMenu = CreateArcContextMenu(path);
                    else
                        path.ContextMenu = null;

                }
                // This is the only place a shape is added to _SelectedItems, and the Move tool
                // drags the first entry.
                _SelectedItems.Add(element);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Move Locked Items   
        /// <summary>
        /// Nudges every selected shape when a direction RepeatButton fires; the direction comes
        /// from the button's Tag and the step size from MoveIncrementTb.
        /// </summary>
        private void BtnMoveDrawingCanvasObject_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton RepeatButton && RepeatButton.Tag != null)
                {
                    RepeatButton btn = sender as RepeatButton;
                    string MoveDirection = btn.Tag.ToString();
                    // If the increment text does not parse, TryParse leaves Increment at 0 and
                    // each shape is moved by zero.
                    double.TryParse(MoveIncrementTb.Text.Trim(), out double Increment);

                    foreach (var v in _SelectedItems)
                    {

                        // Polygons and lines are moved by rewriting their coordinates, while
                        // ellipses and paths are moved by changing their Margin, so the two groups
                        // store their offsets in different places.
                        if (v is Polygon)
                        {
                            Polygon polygon = v as Polygon;
                            double pleft = polygon.Margin.Left;
                            double ptop = polygon.Margin.Top;
                            double pright = polygon.Margin.Right;
                            double pbottom = polygon.Margin.Bottom;

                            if (_SelectedItems.Count > 0)
                            {
                                // Temporary "TEMP" previews are cleared before each polygon is
                                // moved.
                                RemoveTempElements("TEMP");
                                // A Tag other than Up, Down, Left or Right matches no case and the
                                // shape is left unchanged.
                                switch (MoveDirection)
                                {
                                    case "Up":
                                        MovePolygon(polygon, 0, Increment);
                                        break;
                                    case "Down":
                                        MovePolygon(polygon, 0, -Increment);
                                        break;
                                    case "Left":
                                        MovePolygon(polygon, Increment, 0);
                                        break;
                                    case "Right":
                                        MovePolygon(polygon, -Increment, 0);
                                        break;
                                }
                            }

                        }
                        else if (v is Line)
                        {
                            Line line = v as Line;
                            double pleft = line.Margin.Left;
                            double ptop = line.Margin.Top;
                            double pright = line.Margin.Right;
                            double pbottom = line.Margin.Bottom;

                            if (_SelectedItems.Count > 0)
                            {
                                switch (MoveDirection)
                                {
                                    case "Up":
                                        // Each direction adds the increment to one axis of both
                                        // end points, using the same signs as the polygon cases.
                                        MoveLine(line, 0, Increment);
                                        break;
                                    case "Down":
                                        MoveLine(line, 0, -Increment);
                                        break;
                                    case "Left":
                                        MoveLine(line, Increment, 0);
                                        break;
                                    case "Right":
                                        MoveLine(line, -Increment, 0);
                                        break;
                                }
                            }
                        }
                        else if (v is Ellipse)
                        {
                            Ellipse ellipse = v as Ellipse;
                            double pleft = ellipse.Margin.Left;
                            double ptop = ellipse.Margin.Top;
                            double pright = ellipse.Margin.Right;
                            double pbottom = ellipse.Margin.Bottom;

                            if (_SelectedItems.Count > 0)
                            {
                                switch (MoveDirection)
                                {
                                    case "Up":
                                        // Only the top or left margin changes, e.g. with an
                                        // increment of 5 the case Up changes a top margin of 20 to
                                        // 25.
                                        ellipse.Margin = new Thickness(pleft, ptop + Increment, pright, pbottom);
                                        break;
                                    case "Down":
                                        ellipse.Margin = new Thickness(pleft, ptop - Increment, pright, pbottom);
                                        break;
                                    case "Left":
                                        ellipse.Margin = new Thickness(pleft + Increment, ptop, pright, pbottom);
                                        break;
                                    case "Right":
                                        ellipse.Margin = new Thickness(pleft - Increment, ptop, pright, pbottom);
                                        break;
                                }
                            }
                        }
                        else if (v is Path)
                        {
                            Path path = v as Path;
                            double pleft = path.Margin.Left;
                            double ptop = path.Margin.Top;
                            double pright = path.Margin.Right;
                            double pbottom = path.Margin.Bottom;
                            if (_SelectedItems.Count > 0)
                            {
                                switch (MoveDirection)
                                {
                                    case "Up":
                                        // Paths shift by Margin here, while dragging with the
                                        // mouse shifts them through their TranslateTransform, so
                                        // both offsets can add up on the same path.
                                        path.Margin = new Thickness(pleft, ptop + Increment, pright, pbottom);
                                        break;
                                    case "Down":
                                        path.Margin = new Thickness(pleft, ptop - Increment, pright, pbottom);
                                        break;
                                    case "Left":
                                        path.Margin = new Thickness(pleft + Increment, ptop, pright, pbottom);
                                        break;
                                    case "Right":
                                        path.Margin = new Thickness(pleft - Increment, ptop, pright, pbottom);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Clear Temp Drawing
        /// <summary>
        /// Removes every line, ellipse, polygon or path on DrawingCanvas whose tag contains the
        /// given text; for example, tag "TEMP" clears all rubber-band previews.
        /// </summary>
        private void RemoveTempElements(string tag)
        {
            if (DrawingCanvas != null)
            {
                // Matches are collected first and removed afterwards, because removing items from
                // Children while enumerating it throws.
                List<UIElement> elementsToRemove = new List<UIElement>();

                foreach (UIElement v in DrawingCanvas.Children)
                {
                    if (v is Line
                        && (v as Line).Tag != null
                        && (v as Line).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Ellipse
                        && (v as Ellipse).Tag != null
                        && (v as Ellipse).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Polygon
                        && (v as Polygon).Tag != null
                        && (v as Polygon).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Path
                        && (v as Path).Tag != null
                        && (v as Path).Tag is List<object> list
                        && list[0].ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                }
                foreach (UIElement element in elementsToRemove)
                {
                    DrawingCanvas.Children.Remove(element);
                    // A window layout pass runs after each removal, once per removed element.
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Same removal as the overload above but on the canvas passed in, which hides the
        /// DrawingCanvas field inside this method.
        /// </summary>
        private void RemoveTempElements(string tag, Canvas DrawingCanvas)
        {
            if (DrawingCanvas != null)
            {
                List<UIElement> elementsToRemove = new List<UIElement>();

                foreach (UIElement v in DrawingCanvas.Children)
                {
                    if (v is Line
                        && (v as Line).Tag != null
                        && (v as Line).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Ellipse
                        && (v as Ellipse).Tag != null
                        && (v as Ellipse).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Polygon
                        && (v as Polygon).Tag != null
                        && (v as Polygon).Tag.ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                    else if (v is Path
                        && (v as Path).Tag != null
                        && (v as Path).Tag is List<object> list
                        && list[0].ToString().Contains(tag))
                    {
                        elementsToRemove.Add(v);
                    }
                }
                foreach (UIElement element in elementsToRemove)
                {
                    DrawingCanvas.Children.Remove(element);
                    this.UpdateLayout();
                }
            }
        }
        #endregion
        #region Drawng Text 
        /// <summary>
        /// Mouse-down handler for the text tool; its body is empty, so pressing the button does
        /// nothing here.
        /// </summary>
        private void TextToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
        #region Draw Tools     
        /// <summary>
        /// Builds a line from pt1 to pt2, adds it to the given canvas and returns the end point
        /// actually used; the measurement text becomes the tooltip.
        /// </summary>
        private Point CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, string measurement, System.Windows.Media.Brush color, System.Windows.Controls.Canvas DrawingCanvas)
        {
            Line myLine = new Line();
            myLine.Stroke = color;
            myLine.Opacity = opacity;
            myLine.StrokeThickness = sw;
            myLine.StrokeStartLineCap = CurrentPenLineCap;
            myLine.StrokeEndLineCap = CurrentPenLineCap;
            Vector diff = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
            // With left Shift held the line snaps to the dominant axis, e.g. pt1 (0,0) and pt2
            // (30,10) give a difference of (-30,-10), so pt2 becomes (30,0) and the line is
            // horizontal; equal magnitudes make it vertical.
            if (_LeftShiftDown)
            {
                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                {
                    pt2.Y = pt1.Y;
                }
                else
                {
                    pt2.X = pt1.X;
                }
            }
            myLine.X1 = pt1.X;
            myLine.Y1 = pt1.Y;
            myLine.X2 = pt2.X;
            myLine.Y2 = pt2.Y;
            // An empty measurement gives no tooltip and makes the line ignore hit testing, so only
            // lines that carry a measurement can be hovered or clicked.
            myLine.ToolTip = measurement != string.Empty ? measurement : null;
            myLine.IsHitTestVisible = measurement == string.Empty ? false : true;
            myLine.Tag = tag;
            DrawingCanvas.Children.Add(myLine);
            // The returned point is pt2 after Shift snapping, so a caller can continue the next
            // segment from the snapped end rather than the raw cursor.
            return pt2;
        }

        /// <summary>
        /// Builds a preview-style line that is always not hit-testable, optionally dashed, adds it
        /// to the canvas and returns the possibly snapped end point.
        /// </summary>
        private Point CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, Brush color, System.Windows.Controls.Canvas DrawingCanvas, bool dashed)
        {
            Line myLine = new Line();
            myLine.Stroke = color;
            myLine.Opacity = opacity;
            myLine.StrokeThickness = sw;
            myLine.StrokeStartLineCap = CurrentPenLineCap;
            myLine.StrokeEndLineCap = CurrentPenLineCap;
            if (dashed)
                myLine.StrokeDashArray = new DoubleCollection(new List<double>() { 10.0, 5.0 });

            Vector diff = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
            // Uses the same left-Shift axis snapping as the other overloads, so live previews and
            // final lines follow the same rule.
            if (_LeftShiftDown)
            {
                if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                {
                    pt2.Y = pt1.Y;
                }
                else
                {
                    pt2.X = pt1.X;
                }
            }
            myLine.X1 = pt1.X;
            myLine.Y1 = pt1.Y;
            myLine.X2 = pt2.X;
            myLine.Y2 = pt2.Y;
            myLine.IsHitTestVisible = false;
            myLine.Tag = tag;
            DrawingCanvas.Children.Add(myLine);
            return pt2;
        }
        /// <summary>
        /// Builds a hit-testable line with Shift snapping but does not add it to any canvas; the
        /// caller owns placing it.
        /// </summary>
        private Line CreateLine(Point pt1, Point pt2, double opacity, double sw, string tag, Brush color)
        {
            Line myLine = new Line();

            // If setting a property throws, the message is printed and the partly set line is
            // still returned.
            try
            {                
                myLine.Stroke = color;
                myLine.Opacity = opacity;
                myLine.StrokeThickness = sw;
                myLine.StrokeStartLineCap = CurrentPenLineCap;
                myLine.StrokeEndLineCap = CurrentPenLineCap;
                Vector diff = new Vector(pt1.X - pt2.X, pt1.Y - pt2.Y);
                if (_LeftShiftDown)
                {
                    if (Math.Abs(diff.X) > Math.Abs(diff.Y))
                    {
                        pt2.Y = pt1.Y;
                    }
                    else
                    {
                        pt2.X = pt1.X;
                    }
                }
                myLine.X1 = pt1.X;
                myLine.Y1 = pt1.Y;
                myLine.X2 = pt2.X;
                myLine.Y2 = pt2.Y;
                myLine.IsHitTestVisible = true;
                // The tag is stored as a plain string, which is what RemoveTempElements tests for
                // lines.
                myLine.Tag = tag;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return myLine;
        }
        #endregion        
    }
}
