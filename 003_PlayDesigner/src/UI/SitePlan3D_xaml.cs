/*
 * Handles mouse presses on the 2D site plan canvas and sends each press to whichever modes are
 * active. Fields and the X1Y1_2D and X2Y2_2D text boxes carry those modes across clicks. A left
 * press can, in order: place the underlay axis, select a hovered component, start a text box,
 * collect dimension points, drop a moved text box, or start an annotation leader. A middle press
 * zooms to extents on a double click and otherwise starts panning. The dimension modes need two
 * clicks and then pass the next left press to another handler by swapping event subscriptions, so
 * this method stops receiving MouseDown until that handler subscribes it again.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;

namespace PlayDesigner.UI {
    public partial class SitePlan3D : Window, INotifyPropertyChanged {
        /// <summary>
        /// Works from the position snapped by GetClosestPoint for nearly every step, while
        /// initialMousePosition keeps the raw position for dragging. Several independent if blocks
        /// can run on one press, in source order. The dimension blocks and the leader block may
        /// also unsubscribe this method or return early.
        /// </summary>
        private void SitePlan2D_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reset on every press, before any branch can return.
            DoNotUnSelect = false;

            System.Windows.Point clickPoint = e.GetPosition((IInputElement)SitePlan2D);

            // pt is the snapped click that every mode below uses unless the axis snapping replaces
            // it with a line end.
            System.Windows.Point pt = GetClosestPoint(clickPoint);

            // _SetUnderlayAxis is a one-shot flag: the axis is placed on this press and the flag
            // is cleared below, so the next press behaves normally.
            if (_SetUnderlayAxis)
            {
                if (SnapSwitch.IsChecked == true)
                {
                    Point p = pt;
                    double radius = 0;
                    // An empty or unreadable radius leaves radius at 0, so a line end is only
                    // matched when the click lands exactly on it.
                    double.TryParse(SnapRadiusTb.Text.Trim(), out radius);

                    // Get all the lines from the drawing canvas.
                    IEnumerable<Line> copyOfLines = DrawingCanvas.Children.Cast<UIElement>().Where(child => child is Line).Select(child => child as Line);

                    // Loop through all the lines & find points that overlap the mouse clickpoint
                    bool axisSet = false;
                    // UnderlayData is used with the as operator, so it is a reference type. When
                    // the selected image's Tag holds one, udata is that same object and setting
                    // UnderlayAxis changes the image's data directly.
                    var imageSelected = SelectedUnderlayImage(false);
                    UnderlayData udata = new UnderlayData();
                    if (imageSelected != null && imageSelected.Tag is UnderlayData)
                        udata = imageSelected.Tag as UnderlayData;

                    // p carries over between iterations, so once it snaps to one line's end it
                    // stays there for the test against later lines. Example: radius 5, a click at
                    // (102,98) and a line with X1,Y1 = (100,100) move p to (100,100).
                    foreach (Line line in copyOfLines)
                    {
                        // See if the click point's x,y coorinates fall within a line that is being explored by the loop
                        if (p.X >= line.X1 - radius && p.X <= line.X1 + radius && p.Y >= line.Y1 - radius && p.Y <= line.Y1 + radius)
                        {
                            p = new System.Windows.Point(line.X1, line.Y1);
                        }
                        else if (p.X >= Math.Round(line.X2) - radius && p.X <= Math.Round(line.X2) + radius && p.Y >= Math.Round(line.Y2) - radius && p.Y <= Math.Round(line.Y2) + radius)
                        {
                            // The X2/Y2 end is matched against rounded coordinates while X1/Y1 is
                            // not, but p still takes the unrounded end values.
                            p = new System.Windows.Point(line.X2, line.Y2);
                        }

                        // The axis counts as set when any LineDictionary key contains the text
                        // form of p. The break only leaves the key loop; the outer line loop keeps
                        // running.
                        foreach (string str in LineDictionary.Keys)
                        {
                            if (str.Contains(p.ToString()))
                            {
                                udata.UnderlayAxis = p;
                                axisSet = true;
                                break;
                            }
                        }
                    }

                    // With no matching key, the axis falls back to the GetClosestPoint result
                    // instead of a raw line end.
                    if (!axisSet)
                    {
                        udata.UnderlayAxis = pt;
                    }
                }
                else
                {
                    // Without snapping, the snapped click point becomes the axis of the selected
                    // image's data.
                    var image = SelectedUnderlayImage(false);
                    UnderlayData undata = new UnderlayData();
                    if (image != null && image.Tag is UnderlayData)
                        undata = image.Tag as UnderlayData;
                    undata.UnderlayAxis = pt;
                }

                // Cleared before redrawing so the next press does not place the axis again.
                _SetUnderlayAxis = false;

                // Existing UnderlayAxis lines are removed first so only one crosshair is on the
                // canvas after DrawUnderlayAxisCrosshair runs.
                List<Line> lines = GetLines("UnderlayAxis");
                // Remove any lines that contain UnderlayAxis
                if (lines.Count > 0)
                {
                    RemoveLines("UnderlayAxis");
                }

                DrawUnderlayAxisCrosshair(false);
            }

            // Only isDoubleClick is used below, for the middle-button zoom.
            bool isDoubleClick = e.ClickCount > 1;
            bool isSingleClick = e.ClickCount == 1;

            // Everything from here to the unselect step runs only for a left press.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Marks a drag start; initialMousePosition is the unsnapped position so a drag
                // measures real mouse movement.
                isDragging = true;
                initialMousePosition = e.GetPosition((IInputElement)SitePlan2D);

                // Counts hovered component canvases; if it stays 0 the press landed on empty space
                // and all 2D selections are cleared at the end of this branch.
                int opsiteCounter = 0;

                foreach (var child in SitePlan2D.Children)
                {
                    // Selection only happens while _CanMoveStructure is set and only for
                    // Component2D children.
                    if (_CanMoveStructure && child is Component2D)
                    {
                        Component2D comp = child as Component2D;
                        Site3DStructure structure = GetStructureFromSiteID(comp.SiteID);

                        // A border is hoverable only if it has children in it or if its a non-structure (ie. a Line element) wrapped in a Component2D
                        if (comp.Content is Canvas && (comp.Content as Canvas).IsMouseOver && (comp.Content as Canvas).Children.Count > 0)
                        {
                            // The canvas must be under the mouse and hold children, which keeps
                            // empty wrappers from being picked.
                            Canvas c = comp.Content as Canvas;
                            // Counted before the Effect test, so hovering an already glowing
                            // component still blocks the unselect at the end.
                            opsiteCounter++;
                            
                            // A canvas with no effect is not yet selected; it becomes the one to
                            // move and its starting position is stored for the drag.
                            if (c.Effect == null)
                            {
                                initialComponentPosition = comp.Position;

                                // No glow while a leader is being added, so picking a leader start
                                // does not look like a selection.
                                if (!_addLeaderActive)
                                {
                                    c.Effect = _GlowEffect;
                                    c.Background = System.Windows.Media.Brushes.Transparent;
                                }
                                // Stops after the first newly selected component, so one press
                                // selects at most one.
                                break;
                            }
                        }
                    }
                }

                // _textIsRunning blocks a second text box from starting until it is cleared
                // elsewhere.
                if (_addText && !_textIsRunning)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        _textIsRunning = true;
                        _textFirstPoint = pt;

                        // The text box outline starts with zero size at the snapped first point.
                        _textBorder = new Border();
                        _textBorder.Width = 0;
                        _textBorder.Height = 0;
                        _textBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
                        _textBorder.BorderThickness = new Thickness(0.5);
                        Canvas.SetTop(_textBorder, _textFirstPoint.Y);
                        Canvas.SetLeft(_textBorder, _textFirstPoint.X);
                        SitePlan2D.Children.Add(_textBorder);
                    }
                }

                // Plain dimension: the first click fills X1Y1_2D, the second fills X2Y2_2D, and
                // the text boxes keep the first point between presses.
                if (CreateDimButtonPressed)
                {
                    // Both boxes empty means no point is picked yet, so this click is point 1.
                    if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X1Y1_2D.Text = pt.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        // The points travel as Point text and are split on the comma back into X
                        // and Y; a part that fails to parse becomes 0.
                        X2Y2_2D.Text = pt.ToString();

                        string d1 = X1Y1_2D.Text.Trim();
                        string d2 = X2Y2_2D.Text.Trim();

                        // Both strings need a comma and at least three characters, the shortest
                        // form like "1,2", before they are split and indexed.
                        if (d1.Contains(",") && d1.Length >= 3 && d2.Contains(",") && d2.Length >= 3)
                        {
                            List<string> p1Str = d1.Split(new char[] { ',' }).ToList();
                            List<string> p2Str = d2.Split(new char[] { ',' }).ToList();

                            double x1, y1, x2, y2;
                            double.TryParse(p1Str[0], out x1);
                            double.TryParse(p1Str[1], out y1);
                            double.TryParse(p2Str[0], out x2);
                            double.TryParse(p2Str[1], out y2);

                            TempPt1 = new System.Windows.Point(x1, y1);
                            TempPt2 = new System.Windows.Point(x2, y2);

                            // Dashed red preview tagged TEMP, so RemoveTempLines can find and
                            // clear it once the dimension is finished.
                            Line box = new Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Red,
                                StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                                StrokeThickness = 4.0,
                                X1 = TempPt1.X,
                                Y1 = TempPt1.Y,
                                X2 = TempPt2.X,
                                Y2 = TempPt2.Y,
                                Tag = "TEMP",
                                Opacity = 0.6
                            };

                            SitePlan2D.Children.Add(box);

                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Passes the next left press, the direction pick, to
                            // SitePlan2D_MouseLeftButtonDown and unsubscribes this method so the
                            // pick is not read again as a new point.
                            SitePlan2D.MouseLeftButtonDown += new MouseButtonEventHandler(SitePlan2D_MouseLeftButtonDown);
                            SitePlan2D.MouseDown -= new MouseButtonEventHandler(SitePlan2D_MouseDown);
                        }

                    }
                }

                // Aligned horizontal mode, taken only while the vertical flag is clear; both flags
                // together select the combined branch further down.
                if (CreateAlignedHDimButtonPressed && !CreateAlignedVDimButtonPressed)
                {
                    if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X1Y1_2D.Text = pt.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X2Y2_2D.Text = pt.ToString();

                        string d1 = X1Y1_2D.Text.Trim();
                        string d2 = X2Y2_2D.Text.Trim();

                        if (d1.Contains(",") && d1.Length >= 3 && d2.Contains(",") && d2.Length >= 3)
                        {
                            List<string> p1Str = d1.Split(new char[] { ',' }).ToList();
                            List<string> p2Str = d2.Split(new char[] { ',' }).ToList();

                            double x1, y1, x2, y2;
                            double.TryParse(p1Str[0], out x1);
                            double.TryParse(p1Str[1], out y1);
                            double.TryParse(p2Str[0], out x2);
                            double.TryParse(p2Str[1], out y2);

                            TempPt1 = new System.Windows.Point(x1, y1);
                            TempPt2 = new System.Windows.Point(x2, y2);

                            // To draw the line: simply figure out which point has the smaller x-value & then make THAT the starting point.
                            // Draw the line from left to right.
                            var p1 = new System.Windows.Point(TempPt1.X, TempPt1.Y);
                            // p1 and p2 share TempPt1's X and differ only in Y, so dist spans the
                            // vertical gap between the picks.
                            var p2 = new System.Windows.Point(TempPt1.X, TempPt2.Y);

                            var dist = GetDistance(p1, p2);

                            System.Windows.Point pI1 = TempPt1;
                            System.Windows.Point pI2 = TempPt2;
                            // The preview runs left to right at the vertical midpoint. Example:
                            // picks (10,20) and (50,60) give dist 40 if GetDistance is the
                            // straight-line length, so the line runs from (10,40) to (50,40).
                            if (TempPt1.Y < TempPt2.Y)
                            {
                                pI1 = new System.Windows.Point(Math.Min(TempPt1.X, TempPt2.X), TempPt1.Y + dist / 2);
                                pI2 = new System.Windows.Point(Math.Max(TempPt1.X, TempPt2.X), TempPt1.Y + dist / 2);
                            }
                            else if (TempPt1.Y > TempPt2.Y)
                            {
                                // Same as above but measured from TempPt2, the higher pick. When
                                // both Y values are equal neither branch runs and the preview
                                // joins the raw picks.
                                pI1 = new System.Windows.Point(Math.Min(TempPt1.X, TempPt2.X), TempPt2.Y + dist / 2);
                                pI2 = new System.Windows.Point(Math.Max(TempPt1.X, TempPt2.X), TempPt2.Y + dist / 2);
                            }

                            Line box = new Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Red,
                                StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                                StrokeThickness = 4.0,
                                X1 = pI1.X,
                                Y1 = pI1.Y,
                                X2 = pI2.X,
                                Y2 = pI2.Y,
                                Tag = "TEMP",
                                Opacity = 0.6
                            };

                            SitePlan2D.Children.Add(box);

                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Hands the direction pick to the horizontal dimension handler.
                            SitePlan2D.MouseLeftButtonDown += new MouseButtonEventHandler(SitePlan2D_HDim_MouseLeftButtonDown);
                            SitePlan2D.MouseDown -= new MouseButtonEventHandler(SitePlan2D_MouseDown);
                        }

                    }

                }

                // Aligned vertical mode, the mirror of the horizontal one: the preview is vertical
                // at the horizontal midpoint between the picks.
                if (!CreateAlignedHDimButtonPressed && CreateAlignedVDimButtonPressed)
                {
                    if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X1Y1_2D.Text = pt.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X2Y2_2D.Text = pt.ToString();

                        string d1 = X1Y1_2D.Text.Trim();
                        string d2 = X2Y2_2D.Text.Trim();

                        if (d1.Contains(",") && d1.Length >= 3 && d2.Contains(",") && d2.Length >= 3)
                        {
                            List<string> p1Str = d1.Split(new char[] { ',' }).ToList();
                            List<string> p2Str = d2.Split(new char[] { ',' }).ToList();

                            double x1, y1, x2, y2;
                            double.TryParse(p1Str[0], out x1);
                            double.TryParse(p1Str[1], out y1);
                            double.TryParse(p2Str[0], out x2);
                            double.TryParse(p2Str[1], out y2);

                            TempPt1 = new System.Windows.Point(x1, y1);
                            TempPt2 = new System.Windows.Point(x2, y2);

                            var p1 = new System.Windows.Point(TempPt1.X, TempPt1.Y);
                            // p1 and p2 share TempPt1's Y, so dist spans only the horizontal gap.
                            var p2 = new System.Windows.Point(TempPt2.X, TempPt1.Y);

                            var dist = GetDistance(p1, p2);

                            System.Windows.Point pI1 = TempPt1;
                            System.Windows.Point pI2 = TempPt2;
                            // Example: picks (10,20) and (50,60) give a vertical preview at x = 30
                            // from y = 20 to y = 60. Equal X values leave the raw picks as the
                            // line ends.
                            if (TempPt1.X < TempPt2.X)
                            {
                                pI1 = new System.Windows.Point(TempPt1.X + dist / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                                pI2 = new System.Windows.Point(TempPt1.X + dist / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                            }
                            else if (TempPt1.X > TempPt2.X)
                            {
                                pI1 = new System.Windows.Point(TempPt2.X + dist / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                                pI2 = new System.Windows.Point(TempPt2.X + dist / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                            }

                            Line box = new Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Red,
                                StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                                StrokeThickness = 4.0,
                                X1 = pI1.X,
                                Y1 = pI1.Y,
                                X2 = pI2.X,
                                Y2 = pI2.Y,
                                Tag = "TEMP",
                                Opacity = 0.6
                            };

                            SitePlan2D.Children.Add(box);

                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Hands the direction pick to the vertical dimension handler.
                            SitePlan2D.MouseLeftButtonDown += new MouseButtonEventHandler(SitePlan2D_VDim_MouseLeftButtonDown);
                            SitePlan2D.MouseDown -= new MouseButtonEventHandler(SitePlan2D_MouseDown);
                        }
                    }
                }

                // Combined mode: with the H and V flags both set, the second click first adds a
                // finished horizontal dimension. It then reuses the first pick to stage a vertical
                // one.
                if (CreateAlignedHDimButtonPressed && CreateAlignedVDimButtonPressed)
                {
                    // Read before this click changes the boxes; xyString is used further down to
                    // restore the first pick.
                    var xyString = X1Y1_2D.Text.Trim();
                    var xyString2 = X2Y2_2D.Text.Trim();
                    var xyClick = pt;
                    var p3 = pt.ToString();

                    // First click only stores point 1, as in the other modes.
                    if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X1Y1_2D.Text = pt.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                    {
                        X2Y2_2D.Text = pt.ToString();

                        string d1 = X1Y1_2D.Text.Trim();
                        string d2 = X2Y2_2D.Text.Trim();

                        if (d1.Contains(",") && d1.Length >= 3 && d2.Contains(",") && d2.Length >= 3)
                        {
                            List<string> p1Str = d1.Split(new char[] { ',' }).ToList();
                            List<string> p2Str = d2.Split(new char[] { ',' }).ToList();

                            double x1, y1, x2, y2;
                            double.TryParse(p1Str[0], out x1);
                            double.TryParse(p1Str[1], out y1);
                            double.TryParse(p2Str[0], out x2);
                            double.TryParse(p2Str[1], out y2);

                            TempPt1 = new System.Windows.Point(x1, y1);
                            TempPt2 = new System.Windows.Point(x2, y2);

                            Line box = new Line()
                            {
                                Stroke = System.Windows.Media.Brushes.Red,
                                StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                                StrokeThickness = 4.0,
                                X1 = TempPt1.X,
                                Y1 = TempPt1.Y,
                                X2 = TempPt2.X,
                                Y2 = TempPt2.Y,
                                Tag = "TEMP",
                                Opacity = 0.6
                            };

                            SitePlan2D.Children.Add(box);

                            // A pick at the origin equals the default Point, so it is treated as
                            // missing and no leader is drawn.
                            if (TempPt1 != new System.Windows.Point() && TempPt2 != new System.Windows.Point())
                            {
                                #region Draw Leader Line

                                // LL is the leader length from LeaderLengthTb; unreadable text
                                // gives 0.
                                bool leader = true;
                                double LL = 0;
                                double.TryParse(LeaderLengthTb.Text.Trim(), out LL);

                                SketchCanvasItem leaderLine = null;
                                if (leader)
                                {
                                    System.Windows.Point p1 = new System.Windows.Point();
                                    System.Windows.Point p2 = new System.Windows.Point();
                                    // Projects the picks onto a horizontal segment at the larger
                                    // Y, so it lies lower on the canvas. Example: (10,20) and
                                    // (50,80) give p1 (10,80) and p2 (50,80), and _ForcedLL is
                                    // their separation.
                                    if (TempPt1.Y < TempPt2.Y && TempPt1.X != TempPt2.X)
                                    {
                                        p1 = new System.Windows.Point(TempPt1.X, TempPt2.Y);
                                        p2 = new System.Windows.Point(TempPt2.X, TempPt2.Y);

                                        _ForcedLL = GetDistance(p1, p2);
                                    }
                                    else if (TempPt1.Y > TempPt2.Y && TempPt1.X != TempPt2.X)
                                    {
                                        // Here TempPt1 is lower, so the segment sits at TempPt1's
                                        // Y and runs from TempPt2's X to TempPt1's X.
                                        p1 = new System.Windows.Point(TempPt2.X, TempPt1.Y);
                                        p2 = new System.Windows.Point(TempPt1.X, TempPt1.Y);

                                        _ForcedLL = GetDistance(p1, p2);
                                    }
                                    else
                                    {
                                        // Equal X or equal Y values give no dimension, so the pick is
                                        // dropped and the method returns, skipping everything
                                        // after it, including unselection. Only the H flag is
                                        // cleared, so while the V flag stays set the next press
                                        // goes to the vertical-only branch.
                                        TempPt1 = new System.Windows.Point();
                                        TempPt2 = new System.Windows.Point();

                                        _ForcedLL = GetDistance(p1, p2);
                                        UtilityMsgTb.Text = string.Empty;

                                        RemoveTempLines();

                                        X1Y1_2D.Text = string.Empty;
                                        X2Y2_2D.Text = string.Empty;
                                        CreateDimensionPromptsBtn.Content = string.Empty;
                                        CreateAlignedHDimButtonPressed = false;

                                        Console.Beep(500, 40);

                                        return;
                                    }

                                    // The argument order depends on the quadrant of TempPt2
                                    // relative to TempPt1, so the same pair of ends can be passed
                                    // in either order.
                                    if (TempPt1.Y < TempPt2.Y && TempPt1.X < TempPt2.X)
                                        leaderLine = DrawDimensionLine(p1, p2, 1.0, DimUnits, null, null, LL, 1.0, "AUTODIM", null);

                                    else if (TempPt1.Y < TempPt2.Y && TempPt1.X > TempPt2.X)
                                        leaderLine = DrawDimensionLine(p2, p1, 1.0, DimUnits, null, null, LL, 1.0, "AUTODIM", null);

                                    else if (TempPt1.Y > TempPt2.Y && TempPt1.X < TempPt2.X)
                                        leaderLine = DrawDimensionLine(p2, p1, 1.0, DimUnits, null, null, LL, 1.0, "AUTODIM", null);

                                    else if (TempPt1.Y > TempPt2.Y && TempPt1.X > TempPt2.X)
                                        leaderLine = DrawDimensionLine(p1, p2, 1.0, DimUnits, null, null, LL, 1.0, "AUTODIM", null);

                                    // Adjust leader legs.
                                    double padding = 10.0;
                                    // Each leg's Y1 is moved to 10 below one of the original
                                    // picks. Example: (10,20) and (50,80) take the last branch, so
                                    // LeaderLine1.Y1 becomes 30 and LeaderLine2.Y1 becomes 90.
                                    if (leaderLine != null)
                                    {
                                        if (TempPt1.Y > TempPt2.Y && TempPt1.X > TempPt2.X)
                                        {
                                            // Legs are pointing up; make them pointing down.
                                            leaderLine.LeaderLine2.Y1 = TempPt1.Y + padding;
                                            leaderLine.LeaderLine1.Y1 = TempPt2.Y + padding;
                                        }
                                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X > TempPt2.X)
                                        {
                                            // leader2 is correct.
                                            leaderLine.LeaderLine2.Y1 = TempPt1.Y + padding;
                                            leaderLine.LeaderLine1.Y1 = TempPt2.Y + padding;
                                        }
                                        else
                                        {
                                            // Legs are pointing down. Correct these.
                                            leaderLine.LeaderLine1.Y1 = TempPt1.Y + padding;
                                            leaderLine.LeaderLine2.Y1 = TempPt2.Y + padding;
                                        }
                                    }
                                }

                                #endregion Draw Leader Line

                                // On success the dimension goes on the canvas and the pick state
                                // is reset. Clearing only the H flag leaves V set, so this press
                                // continues into the vertical staging below.
                                if (leaderLine != null)
                                {
                                    SitePlan2D.Children.Add(leaderLine);

                                    TempPt1 = new System.Windows.Point();
                                    TempPt2 = new System.Windows.Point();
                                    UtilityMsgTb.Text = string.Empty;

                                    RemoveTempLines();

                                    X1Y1_2D.Text = string.Empty;
                                    X2Y2_2D.Text = string.Empty;
                                    CreateDimensionPromptsBtn.Content = string.Empty;
                                    CreateAlignedHDimButtonPressed = false;
                                }
                            }
                        }

                        // Puts point 1 back into X1Y1_2D. When the reset above emptied X2Y2_2D,
                        // the next test passes and the vertical dimension is staged on this same
                        // click.
                        X1Y1_2D.Text = xyString;

                        if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                        {
                            // Takes the Y of point 1 and pairs it with the click's X, making a
                            // vertical segment. Example: point 1 (10,20) and click (50,80) give
                            // (50,20) to (50,80).
                            double _s = Convert.ToDouble(X1Y1_2D.Text.Split(new char[] { ',' }).ToList()[1]);
                            double x = xyClick.X;
                            X1Y1_2D.Text = new System.Windows.Point(x, _s).ToString();

                            X2Y2_2D.Text = pt.ToString();

                            d1 = X1Y1_2D.Text.Trim();
                            d2 = X2Y2_2D.Text.Trim();

                            if (d1.Contains(",") && d1.Length >= 3 && d2.Contains(",") && d2.Length >= 3)
                            {
                                List<string> p1Str = d1.Split(new char[] { ',' }).ToList();
                                List<string> p2Str = d2.Split(new char[] { ',' }).ToList();

                                double x1, y1, x2, y2;
                                double.TryParse(p1Str[0], out x1);
                                double.TryParse(p1Str[1], out y1);
                                double.TryParse(p2Str[0], out x2);
                                double.TryParse(p2Str[1], out y2);

                                TempPt1 = new System.Windows.Point(x1, y1);
                                TempPt2 = new System.Windows.Point(x2, y2);

                                Line box2 = new Line()
                                {
                                    Stroke = System.Windows.Media.Brushes.Red,
                                    StrokeDashArray = new DoubleCollection(new double[] { 5, 5 }),
                                    StrokeThickness = 4.0,
                                    X1 = TempPt1.X,
                                    Y1 = TempPt1.Y,
                                    X2 = TempPt2.X,
                                    Y2 = TempPt2.Y,
                                    Tag = "TEMP",
                                    Opacity = 0.6
                                };

                                SitePlan2D.Children.Add(box2);

                                CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                // Like the plain mode, the direction pick for the vertical part
                                // goes to SitePlan2D_MouseLeftButtonDown and this method stops
                                // receiving presses.
                                SitePlan2D.MouseLeftButtonDown += new MouseButtonEventHandler(SitePlan2D_MouseLeftButtonDown);
                                SitePlan2D.MouseDown -= new MouseButtonEventHandler(SitePlan2D_MouseDown);
                            }
                        }

                    }

                }

                // Drops a moved text box at the click, clamped so it stays inside the canvas.
                if (_textMoveActive)
                {
                    double height = _tbMove.Height;
                    double width = _tbMove.Width;

                    // Example: canvas height 1000 and box height 50 give maxHeight 950; a click at
                    // y = 980 places the top at 951, since 1 is always added.
                    var maxHeight = SitePlan2D.Height - height;
                    var maxWidth = SitePlan2D.Width - width;
                    if (pt.Y <= maxHeight)
                    {
                        _tbMove.SetValue(Canvas.TopProperty, pt.Y + 1);
                    }
                    else
                    {
                        _tbMove.SetValue(Canvas.TopProperty, maxHeight + 1);
                    }

                    if (pt.X <= maxWidth)
                    {
                        _tbMove.SetValue(Canvas.LeftProperty, pt.X + 1);
                    }
                    else
                    {
                        _tbMove.SetValue(Canvas.LeftProperty, maxWidth + 1);
                    }

                    // QuavivanTextBox instances refresh themselves after being placed.
                    if (_tbMove is QuavivanTextBox)
                        (_tbMove as QuavivanTextBox).Update();

                    // Hit testing is turned back on for the moved box and the others, so they take
                    // mouse input again once the move ends.
                    _tbMove.IsHitTestVisible = true;
                    ToggleTextBoxEnable(true, SitePlan2D.Children, false);

                    _textMoveActive = false;
                }
                // A resize ends on the next left press in the same way, with hit testing restored.
                if (_textResizeActive)
                {
                    _tbMove.IsHitTestVisible = true;
                    ToggleTextBoxEnable(true, SitePlan2D.Children, false);

                    _textResizeActive = false;
                }

                // Starting a leader is skipped while the left Shift flag is set.
                if (_addLeaderActive)
                {
                    if (e.LeftButton == MouseButtonState.Pressed && !_LeftShiftDown)
                    {
                        pt = new System.Windows.Point(pt.X, pt.Y);

                        //Prevent textboxes from capturing any mouse events & messing with my annotation code
                        //Flip off the IsHitTestVisible on ALL the textboxes.
                        ToggleTextBoxEnable(false, SitePlan2D.Children, true);

                        // The leader starts as a zero-length line at the click, and
                        // _leaderFirstPoint keeps its anchor.
                        _leaderPath = new System.Windows.Shapes.Path();
                        _leaderPath.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                        _leaderPath.StrokeThickness = 1;
                        _leaderPath.Data = new LineGeometry(pt, pt);

                        SitePlan2D.Children.Add(_leaderPath);

                        _leaderFirstPoint = pt;
                    }
                }

                // Runs after all the mode blocks, so a press on empty space still clears the
                // selection even when a text, dimension or leader step ran on the same press.
                if (opsiteCounter == 0)
                {
                    UnSelectAll2D();
                    _SelectedStructures.Clear();
                }
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                if (isDoubleClick)
                {
                    _panDC = false;
                    (System.Windows.Point TL, System.Windows.Point TR, System.Windows.Point BL, System.Windows.Point BR) = ZoomToExtents(ZoomToUnderlay);
                    // The corner points returned by ZoomToExtents are kept in fields for later
                    // use.
                    this.TL = TL;
                    this.TR = TR;
                    this.BL = BL;
                    this.BR = BR;
                    e.Handled = true;
                }
                else
                {
                    #region Pan

                    // The first middle press records the start position, taken in the 3D hosting
                    // grid when the 3D row is visible and otherwise in DrawingCanvas.
                    if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null && !_panDC)
                    {
                        _panDC = true;

                        if (Row3D.ActualHeight > 0)
                            temp = e.GetPosition(SitePlan3DHostingGrid);
                        else
                            temp = e.GetPosition(DrawingCanvas);
                    }

                    // Runs on the same press right after the start is recorded, so both positions
                    // match and the scroll change is zero. Each offset works out to temp minus
                    // temp1. Example: a start at x = 100 and a current x = 130 give −30, scaled by
                    // CurrentZoomFactor.
                    if (e.MiddleButton == MouseButtonState.Pressed && SitePlan2DScroller != null && _panDC)
                    {
                        if (Row3D.ActualHeight > 0)
                        {
                            System.Windows.Point temp1 = e.GetPosition(SitePlan3DHostingGrid);

                            double newHorizontalOffset = temp1.X > temp.X ? -1 * (temp1.X - temp.X) : temp.X - temp1.X;
                            double newVerticalOffset = temp1.Y > temp.Y ? -1 * (temp1.Y - temp.Y) : temp.Y - temp1.Y;

                            SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + newHorizontalOffset * CurrentZoomFactor);
                            SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + newVerticalOffset * CurrentZoomFactor);
                        }
                        else
                        {
                            System.Windows.Point temp1 = e.GetPosition(DrawingCanvas);

                            double newHorizontalOffset = temp1.X > temp.X ? -1 * (temp1.X - temp.X) : temp.X - temp1.X;
                            double newVerticalOffset = temp1.Y > temp.Y ? -1 * (temp1.Y - temp.Y) : temp.Y - temp1.Y;

                            SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + newHorizontalOffset * CurrentZoomFactor);
                            SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + newVerticalOffset * CurrentZoomFactor);
                        }
                    }

                    if (e.MiddleButton == MouseButtonState.Released)
                    {
                        _panDC = false;
                    }

                    #endregion Pan
                }
            }
        }
    }
}
