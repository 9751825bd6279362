/*
 * Handles a mouse press on the 2D site plan canvas. The press is routed by whichever mode flags
 * are set: setting the underlay axis, highlighting a movable structure, starting a text box or
 * leader, placing a moved text box, and building plain, aligned-horizontal, aligned-vertical or
 * combined dimensions over two clicks. The two point text boxes X1Y1_2D and X2Y2_2D hold the
 * dimension state between presses. A dimension's second click draws a dashed preview line,
 * subscribes a direction handler and unsubscribes this one, so the next click goes to that handler
 * instead. A middle press pans the scroller or, on double click, zooms to extents.
 */
#region

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using PlayDesigner.Data_Structures;
using QuavivanTextBox = PlayDesigner.Utilities.QuavivanTextBox;


#endregion

namespace PlayDesigner.UI
{
    public partial class SitePlan : INotifyPropertyChanged
    {
        /// <summary>
        /// Runs in a fixed order: the underlay axis step runs for any button, then the left-button
        /// or middle-button branch runs. Within the left branch, every mode block is a separate if,
        /// so more than one can act on a single press.
        /// </summary>
        private void SitePlan2D_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared at the start of every press, before any branch below can run.
            DoNotUnSelect = false;

            var ptInit2D = e.GetPosition(SitePlan2D);
            // Every later step uses this position as GetClosestPoint returns it, not the raw mouse
            // position.
            ptInit2D = GetClosestPoint(ptInit2D);

            // One-shot mode: the flag is cleared at the end of this block. Execution then falls
            // through to the normal button handling for the same press.
            if (_SetUnderlayAxis)
            {
                if (SnapSwitch.IsChecked.GetValueOrDefault())
                {

       var ptInit = ptInit2D;
                    double snapRadius;
                    // TryParse leaves snapRadius at 0 when the text is not a number, so only an
                    // exact endpoint hit will snap.
                    double.TryParse(SnapRadiusTb.Text.Trim(), out snapRadius);

                    var DrawLines = DrawingCanvas.Children.Cast<UIElement>().Where(child => child is Line).Select(child => child as Line);
                    var found = false;

                    var img = SelectedUnderlayImage(false);
                    var u = new UnderlayData();
                    // The as operator means UnderlayData is a reference type, so setting
                    // UnderlayAxis changes the object stored in the image's Tag. With no matching
                    // image, u is a new object that nothing shown here keeps.
                    if ((img != null) && img.Tag is UnderlayData) u = img.Tag as UnderlayData;

                    // ptInit carries over from one line to the next, so each later line is tested
                    // against the point as already snapped by earlier lines.
                    foreach (var ln in DrawLines)
                    {
                        // Tests a square window, not a circle. With radius 5 and a line starting
                        // at (100,200), a click at (103,196) snaps to (100,200).
                        if ((ptInit.X >= (ln.X1 - snapRadius)) && (ptInit.X <= (ln.X1 + snapRadius)) && (ptInit.Y >= (ln.Y1 - snapRadius)) && (ptInit.Y <= (ln.Y1 + snapRadius)))
                        {
                            ptInit = new Point(ln.X1, ln.Y1);
                        }
                        else if ((ptInit.X >= Math.Round(ln.X2, 0) - snapRadius) && (ptInit.X <= Math.Round(ln.X2, 0) + snapRadius) && (ptInit.Y >= Math.Round(ln.Y2, 0) - snapRadius) && (ptInit.Y <= Math.Round(ln.Y2, 0) + snapRadius))
                        {
                            ptInit = new Point(ln.X2, ln.Y2);
                        }


                        // A key matches when it contains ptInit's ToString text, so keys must use
                        // the same number formatting. The break leaves only this key loop, so the
                        // outer loop keeps scanning lines and a later match can overwrite
                        // UnderlayAxis.
                        foreach (var key in LineDictionary.Keys)
                        {
                            if (key.Contains(ptInit.ToString()))
                            {
                                u.UnderlayAxis = ptInit;
                                found = true;
                                break;
                            }
                        }
                    }

                    // With no key match, the axis falls back to the unsnapped position, even if a
                    // line endpoint moved ptInit.
                    if (!found) u.UnderlayAxis = ptInit2D;
                }
                else
                {
                    var img = SelectedUnderlayImage(false);
                    var u = new UnderlayData();
                    if ((img != null) && img.Tag is UnderlayData) u = img.Tag as UnderlayData;
                    u.UnderlayAxis = ptInit2D;
                }

                // Clearing the flag first means the next click is handled normally. Old axis lines
                // are then removed before a fresh crosshair is drawn.
                _SetUnderlayAxis = false;
                var LinesToRemove = GetLines("UnderlayAxis");
                if (LinesToRemove.Count > 0) RemoveLines("UnderlayAxis");
                DrawUnderlayAxisCrosshair(false);
            }

            // Used only by the middle-button branch.
            var doubleCLick = e.ClickCount > 1;


            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Set on every left press, before any mode-specific block runs.
                isDragging = true;
                initialMousePosition = e.GetPosition(SitePlan2D);

                // Counts structures found under the mouse. If it is still zero at the end of the
                // left branch, the click landed on empty space and the selection is cleared.
                var noChildContainText = 0;
                foreach (var child in SitePlan2D.Children)
                {
                    if (_CanMoveStructure && child is Component2D)
                    {
                        var c2D = child as Component2D;
                        var site3d = GetStructureFromSiteID(c2D.SiteID);
                        // A structure qualifies only when its content is a non-empty Canvas under
                        // the mouse and structure moving is enabled.
                        if ((c2D.Content is Canvas) && (c2D.Content as Canvas).IsMouseOver && (c2D.Content as Canvas).Children.Count > 0)
                        {
                            var roll = c2D.Content as Canvas;
                            noChildContainText++;
                            // An already glowing structure is counted but not recorded again, and
                            // the loop continues. The first structure without a glow gets
                            // recorded, and the break stops the search there.
                            if (roll.Effect == null)
                            {
                                this.initialComponentPosition = c2D.Position;
                                // While a leader is being added, the start position is still
                                // recorded, but no glow or background change is applied.
                                if (!_addLeaderActive)
                                {
                                    roll.Effect = _GlowEffect;
                                    roll.Background = Brushes.Transparent;
                                }
                                break;
                            }
                        }
                    }
                }


                // Starts a text area as a zero-size border anchored at the click. _textIsRunning
                // stops another border from being created on a later press until the flag is
                // cleared.
                if (_addText && !_textIsRunning)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        _textIsRunning = true;
                        _textFirstPoint = ptInit2D;
                        _textBorder = new Border();
                        _textBorder.Width = 0;
                        _textBorder.Height = 0;
                        _textBorder.BorderBrush = new SolidColorBrush(Colors.LightGray);
                        _textBorder.BorderThickness = new Thickness(.5);
                        Canvas.SetTop(_textBorder, _textFirstPoint.Y);
                        Canvas.SetLeft(_textBorder, _textFirstPoint.X);
                        SitePlan2D.Children.Add(_textBorder);
                    }
                }

                // the CreateDimButtonPressed triggers Dimensioning two points based on the Create Dimension Button
                if (CreateDimButtonPressed)
                {
                    // The two text boxes act as the click state. Both empty means this is the
                    // first point. A filled first box and an empty second box means this is the
                    // second point. When both are filled, the press does nothing here.
                    if ((X1Y1_2D.Text == string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X1Y1_2D.Text = ptInit2D.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if ((X1Y1_2D.Text != string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X2Y2_2D.Text = ptInit2D.ToString();
                        var pt1 = X1Y1_2D.Text.Trim();
                        var pt2 = X2Y2_2D.Text.Trim();

                        // Each string must contain a comma, so Split yields at least two fields
                        // and indexes 0 and 1 exist. Any field that fails TryParse becomes 0.
                        if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                        {
                            var c = pt1.Split(',').ToList();
                            var d = pt2.Split(',').ToList();
                            double x;
                            double y;
                            double x2;
                            double y2;
                            double.TryParse(c[0], out x);
                            double.TryParse(c[1], out y);
                            double.TryParse(d[0], out x2);
                            double.TryParse(d[1], out y2);
                            TempPt1 = new Point(x, y);
                            TempPt2 = new Point(x2, y2);
                            // Dashed, semi-transparent red preview between the two clicked points.
                            // The TEMP tag marks it as temporary.
                            var line = new Line();
                            line.Stroke = System.Windows.Media.Brushes.Red;
                            line.StrokeDashArray = new DoubleCollection(new double[] { 5, 5 });
                            line.StrokeThickness = 4;
                            line.X1 = TempPt1.X;
                            line.Y1 = TempPt1.Y;
                            line.X2 = TempPt2.X;
                            line.Y2 = TempPt2.Y;
                            line.Tag = "TEMP";
                            line.Opacity = 0.6;
                            var connector = line;

                            SitePlan2D.Children.Add(connector);
                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Hands the next left click to the direction handler and detaches this
                            // handler. Until it is subscribed again, presses no longer reach this
                            // method.
                            SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                            SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                        }
                    }
                }

                // Horizontal-only mode. This block is skipped when both aligned flags are set,
                // because the combined block below handles that case.
                if (CreateAlignedHDimButtonPressed && !CreateAlignedVDimButtonPressed)
                {
                    if ((X1Y1_2D.Text == string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X1Y1_2D.Text = ptInit2D.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if ((X1Y1_2D.Text != string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X2Y2_2D.Text = ptInit2D.ToString();
                        var pt1 = X1Y1_2D.Text.Trim();
                        var pt2 = X2Y2_2D.Text.Trim();

                        if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                        {
                            var c = pt1.Split(',').ToList();
                            var d = pt2.Split(',').ToList();
                            double x;
                            double y;
                            double x2;
                            double y2;
                            double.TryParse(c[0], out x);
                            double.TryParse(c[1], out y);
                            double.TryParse(d[0], out x2);
                            double.TryParse(d[1], out y2);
                            TempPt1 = new Point(x, y);
                            TempPt2 = new Point(x2, y2);

                            var ptI = new Point(TempPt1.X, TempPt1.Y);
                            var ptJ = new Point(TempPt1.X, TempPt2.Y);
                            // Both points share TempPt1.X, so d1 measures the vertical separation
                            // of the two clicks.
                            var d1 = GetDistance(ptI, ptJ);

                            var pt1New = TempPt1;
                            var pt2New = TempPt2;
                            // The preview runs horizontally at the Y halfway between the clicks,
                            // from the smaller X to the larger. For (10,20) and (50,60), d1 is 40
                            // if GetDistance returns straight-line length, giving a line from
                            // (10,40) to (50,40). Equal Y values keep the clicked points
                            // unchanged.
                            if (TempPt1.Y < TempPt2.Y)
                            {
                                pt1New = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt1.Y + d1 / 2);
                                pt2New = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt1.Y + d1 / 2);
                            }
                            else if (TempPt1.Y > TempPt2.Y)
                            {
                                pt1New = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt2.Y + d1 / 2);
                                pt2New = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt2.Y + d1 / 2);
                            }


                            var line = new Line();
                            line.Stroke = System.Windows.Media.Brushes.Red;
                            line.StrokeDashArray = new DoubleCollection(new double[] { 5, 5 });
                            line.StrokeThickness = 4;
                            line.X1 = pt1New.X;
                            line.Y1 = pt1New.Y;
                            line.X2 = pt2New.X;
                            line.Y2 = pt2New.Y;
                            line.Tag = "TEMP";
                            line.Opacity = 0.6;
                            var connector = line;

                            SitePlan2D.Children.Add(connector);
                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Same hand-off as the plain dimension, but to the horizontal
                            // direction handler.
                            SitePlan2D.MouseLeftButtonDown += SitePlan2D_HDim_MouseLeftButtonDown;
                            SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                        }
                    }

                }

                // Vertical-only mode, the mirror of the horizontal case with X and Y swapped.
                if (!CreateAlignedHDimButtonPressed && CreateAlignedVDimButtonPressed)
                {
                    if ((X1Y1_2D.Text == string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X1Y1_2D.Text = ptInit2D.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if ((X1Y1_2D.Text != string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X2Y2_2D.Text = ptInit2D.ToString();
                        var pt1 = X1Y1_2D.Text.Trim();
                        var pt2 = X2Y2_2D.Text.Trim();

                        if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                        {
                            var c = pt1.Split(',').ToList();
                            var d = pt2.Split(',').ToList();
                            double x;
                            double y;
                            double x2;
                            double y2;
                            double.TryParse(c[0], out x);
                            double.TryParse(c[1], out y);
                            double.TryParse(d[0], out x2);
                            double.TryParse(d[1], out y2);
                            TempPt1 = new Point(x, y);
                            TempPt2 = new Point(x2, y2);

                            var ptI = new Point(TempPt1.X, TempPt1.Y);
                            var ptJ = new Point(TempPt2.X, TempPt1.Y);
                            var d1 = GetDistance(ptI, ptJ);

                            var pt1New = TempPt1;
                            var pt2New = TempPt2;
                            // The preview runs vertically at the X halfway between the clicks,
                            // from the smaller Y to the larger. For (10,20) and (50,60), it runs
                            // from (30,20) to (30,60). Equal X values keep the clicked points.
                            if (TempPt1.X < TempPt2.X)
                            {
                                pt1New = new Point(TempPt1.X + d1 / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                                pt2New = new Point(TempPt1.X + d1 / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                            }
                            else if (TempPt1.X > TempPt2.X)
                            {
                                pt1New = new Point(TempPt2.X + d1 / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                                pt2New = new Point(TempPt2.X + d1 / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                            }


                            var line = new Line();
                            line.Stroke = System.Windows.Media.Brushes.Red;
                            line.StrokeDashArray = new DoubleCollection(new double[] { 5, 5 });
                            line.StrokeThickness = 4;
                            line.X1 = pt1New.X;
                            line.Y1 = pt1New.Y;
                            line.X2 = pt2New.X;
                            line.Y2 = pt2New.Y;
                            line.Tag = "TEMP";
                            line.Opacity = 0.6;
                            var connector = line;

                            SitePlan2D.Children.Add(connector);
                            CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                            // Hands the next left click to the vertical direction handler.
                            SitePlan2D.MouseLeftButtonDown += SitePlan2D_VDim_MouseLeftButtonDown;
                            SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                        }
                    }
                }

                if (CreateAlignedHDimButtonPressed && CreateAlignedVDimButtonPressed)
                {
                    // Captured before this click changes the box. After the second click it is
                    // used to restore the first point and start a follow-on preview.
                    var oldX1Y1 = X1Y1_2D.Text.Trim();
                    var pClick = ptInit2D;
                    if ((X1Y1_2D.Text == string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X1Y1_2D.Text = ptInit2D.ToString();
                        CreateDimensionPromptsBtn.Content = "Select Pt2";
                    }
                    else if ((X1Y1_2D.Text != string.Empty) && (X2Y2_2D.Text == string.Empty))
                    {
                        X2Y2_2D.Text = ptInit2D.ToString();
                        var pt1 = X1Y1_2D.Text.Trim();
                        var pt2 = X2Y2_2D.Text.Trim();

                        if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                        {
                            var c = pt1.Split(',').ToList();
                            var d = pt2.Split(',').ToList();
                            double x;
                            double y;
                            double x2;
                            double y2;
                            double.TryParse(c[0], out x);
                            double.TryParse(c[1], out y);
                            double.TryParse(d[0], out x2);
                            double.TryParse(d[1], out y2);
                            TempPt1 = new Point(x, y);
                            TempPt2 = new Point(x2, y2);
                            var line = new Line();
                            line.Stroke = System.Windows.Media.Brushes.Red;
                            line.StrokeDashArray = new DoubleCollection(new double[] { 5, 5 });
                            line.StrokeThickness = 4;
                            line.X1 = TempPt1.X;
                            line.Y1 = TempPt1.Y;
                            line.X2 = TempPt2.X;
                            line.Y2 = TempPt2.Y;
                            line.Tag = "TEMP";
                            line.Opacity = 0.6;
                            var connector = line;

                            SitePlan2D.Children.Add(connector);

                            // A point at exactly (0,0) counts as unset, so no dimension is made.
                            // X2Y2 then stays filled, which also skips the follow-on block further
                            // down.
                            if ((TempPt1 != new Point(0, 0)) && (TempPt2 != new Point(0, 0)))
                            {
                                // Always true here, so the offset block always runs.
                                var ddHOffset = true;

                                var forcedLL = 0.0;
                                // Leader length from the text box, or 0 if it does not parse. It
                                // is passed to DrawDimensionLine and is separate from _ForcedLL.
                                double.TryParse(LeaderLengthTb.Text.Trim(), out forcedLL);

                                SketchCanvasItem item = null;
                                if (ddHOffset)
                                {
                                    Point ptI = new Point(), ptJ = new Point();
                                    // ptI and ptJ lie on the horizontal through the point with the
                                    // larger Y and span both X values. For pt1 (10,20) and pt2
                                    // (50,60), ptI is (10,60) and ptJ is (50,60).
                                    if (TempPt1.Y < TempPt2.Y && TempPt1.X != TempPt2.X)
                                    {
                                        ptI = new Point(TempPt1.X, TempPt2.Y);
                                        ptJ = new Point(TempPt2.X, TempPt2.Y);

                                        _ForcedLL = GetDistance(ptI, ptJ);
                                    }
                                    else if (TempPt1.Y > TempPt2.Y && TempPt1.X != TempPt2.X)
                                    {
                                        ptI = new Point(TempPt2.X, TempPt1.Y);
                                        ptJ = new Point(TempPt1.X, TempPt1.Y);

                                        _ForcedLL = GetDistance(ptI, ptJ);
                                    }
                                    else
                                    {
                                        // Equal X or equal Y values leave no span for the
                                        // dimension. The state is reset, a short beep sounds, and
                                        // the handler exits.
                                        TempPt1 = new Point();
                                        TempPt2 = new Point();

                                        _ForcedLL = GetDistance(ptI, ptJ);

                                        UtilityMsgTb.Text = string.Empty;
                                        RemoveTempLines();
                                        X1Y1_2D.Text = string.Empty;
                                        X2Y2_2D.Text = string.Empty;
                                        CreateDimensionPromptsBtn.Content = string.Empty;
                                        CreateAlignedHDimButtonPressed = false;

                                        System.Console.Beep(500,40);

                                        return;
                                    }


                                    // The argument order always puts the point with the smaller X
                                    // first. Equal X values were dropped above.
                                    if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X < TempPt2.X))
                                        item = DrawDimensionLine(ptI, ptJ, 1, DimUnits, null, null, forcedLL, 1, "AUTODIM");
                                    else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X > TempPt2.X))
                                        item = DrawDimensionLine(ptJ, ptI, 1, DimUnits, null, null, forcedLL, 1, "AUTODIM");
                                    else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X < TempPt2.X))
                                        item = DrawDimensionLine(ptJ, ptI, 1, DimUnits, null, null, forcedLL, 1, "AUTODIM");
                                    else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X > TempPt2.X))
                                        item = DrawDimensionLine(ptI, ptJ, 1, DimUnits, null, null, forcedLL, 1, "AUTODIM");

                                    var offsetFromBase = 10;
                                    if (item != null)
                                    {
                                        // LeaderLine1 takes the Y of the point with the smaller X,
                                        // which is the first argument above, and LeaderLine2 takes
                                        // the other. For pt1 (80,90) and pt2 (20,30),
                                        // LeaderLine1.Y1 becomes 40 and LeaderLine2.Y1 becomes
                                        // 100.
                                        if((TempPt1.Y > TempPt2.Y) && (TempPt1.X > TempPt2.X))
                                        {
                                            item.LeaderLine2.Y1 = TempPt1.Y + offsetFromBase;
                                            item.LeaderLine1.Y1 = TempPt2.Y + offsetFromBase;
                                        }
                                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X > TempPt2.X))
                                        {
                                            item.LeaderLine2.Y1 = TempPt1.Y + offsetFromBase;
                                            item.LeaderLine1.Y1 = TempPt2.Y + offsetFromBase;
                                        }
                                        else
                                        {
                                            item.LeaderLine1.Y1 = TempPt1.Y + offsetFromBase;
                                            item.LeaderLine2.Y1 = TempPt2.Y + offsetFromBase;
                                        }
                                    }
                                }

                                // On success, the dimension is added and the points, texts and
                                // prompt are reset. Only the horizontal flag is cleared here; the
                                // vertical flag stays set.
                                if (item != null)
                                {
                                    SitePlan2D.Children.Add(item);
                                    TempPt1 = new Point();
                                    TempPt2 = new Point();

                                    UtilityMsgTb.Text = string.Empty;
                                    RemoveTempLines();
                                    X1Y1_2D.Text = string.Empty;
                                    X2Y2_2D.Text = string.Empty;
                                    CreateDimensionPromptsBtn.Content = string.Empty;
                                    CreateAlignedHDimButtonPressed = false;
                                }
                            }
                        }

                        // Restores the first point's text. After a successful dimension, X2Y2 was
                        // just emptied, so the block below runs. If no item was made, X2Y2 still
                        // holds this click and the block is skipped.
                        X1Y1_2D.Text = oldX1Y1;
                        if ((X1Y1_2D.Text != string.Empty) && (X2Y2_2D.Text == string.Empty))
                        {
                            // Takes the second field, the Y value, of the old first point,
                            // splitting on ';' when present and otherwise on ','.
                            var vpX = Convert.ToDouble(X1Y1_2D.Text.Split(X1Y1_2D.Text.Contains(";") ? ';' : ',').ToList()[1]);
                            // The new first point uses this click's X with the old first point's
                            // Y. For an old first point (10,20) and a click at (50,60), the
                            // preview runs from (50,20) to (50,60).
                            X1Y1_2D.Text = new Point(pClick.X, vpX).ToString();
                            X2Y2_2D.Text = ptInit2D.ToString();
                            pt1 = X1Y1_2D.Text.Trim();
                            pt2 = X2Y2_2D.Text.Trim();

                            if (pt1.Contains(",") && pt1.Length >= 3 && pt2.Contains(",") && pt2.Length >= 3)
                            {
                                var c = pt1.Split(',').ToList();
                                var d = pt2.Split(',').ToList();
                                double x;
                                double y;
                                double x2;
                                double y2;
                                double.TryParse(c[0], out x);
                                double.TryParse(c[1], out y);
                                double.TryParse(d[0], out x2);
                                double.TryParse(d[1], out y2);
                                TempPt1 = new Point(x, y);
                                TempPt2 = new Point(x2, y2);
                                var line = new Line();
                                line.Stroke = System.Windows.Media.Brushes.Red;
                                line.StrokeDashArray = new DoubleCollection(new double[] { 5, 5 });
                                line.StrokeThickness = 4;
                                line.X1 = TempPt1.X;
                                line.Y1 = TempPt1.Y;
                                line.X2 = TempPt2.X;
                                line.Y2 = TempPt2.Y;
                                line.Tag = "TEMP";
                                line.Opacity = 0.6;
                                var connector2 = line;

                                SitePlan2D.Children.Add(connector2);
                                CreateDimensionPromptsBtn.Content = "Click a point to indicate the direction of the dimension";

                                // Hands the next left click to the same direction handler as the
                                // plain dimension.
                                SitePlan2D.MouseLeftButtonDown += SitePlan2D_MouseLeftButtonDown;
                                SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                            }
                        }

                    }

                }


                // Places the text box being moved one unit past the click, clamped so it stays
                // inside the canvas.
                if (_textMoveActive)
                {
                    var h = _tbMove.Height;
                    var w = _tbMove.Width;
                    // With a canvas Height of 1000 and a box height of 50, a click at Y 980 gives
                    // a Top of 951 instead of 981.
                    if (ptInit2D.Y <= (SitePlan2D.Height - h))
                    {
                        _tbMove.SetValue(Canvas.TopProperty, ptInit2D.Y + 1);

                    }
                    else
                    {
                        _tbMove.SetValue(Canvas.TopProperty, (SitePlan2D.Height - h + 1));
                    }


                    if (ptInit2D.X <= (SitePlan2D.Width - w))
                    {
                        _tbMove.SetValue(Canvas.LeftProperty, ptInit2D.X + 1);
                    }
                    else
                    {
                        _tbMove.SetValue(Canvas.LeftProperty, (SitePlan2D.Width - w+1));
                    }
                    // Only the QuavivanTextBox type gets its Update call.
                    if (_tbMove is QuavivanTextBox) (_tbMove as QuavivanTextBox).Update();
                    _tbMove.IsHitTestVisible = true;
                    // Finishes the move: text boxes are re-enabled and the flag is cleared, so the
                    // move applies to a single click.
                    ToggleTextBoxEnable(true, SitePlan2D.Children, false);
                    _textMoveActive = false;
                }

                if (_textResizeActive)
                {
                    // Ends a resize on the next press by restoring hit testing and re-enabling
                    // text boxes.
                    _tbMove.IsHitTestVisible = true;
                    ToggleTextBoxEnable(true, SitePlan2D.Children, false);
                    _textResizeActive = false;
                }

                if (_addLeaderActive)
                {
                    // A new leader starts only when Left Shift is not held.
                    if ((e.LeftButton == MouseButtonState.Pressed) && (!_LeftShiftDown))
                    {
                        var pt2 = new Point(ptInit2D.X, ptInit2D.Y);
                        ToggleTextBoxEnable(false, SitePlan2D.Children, true);
                        _leaderPath = new Path();
                        _leaderPath.Stroke = Brushes.DeepSkyBlue;
                        _leaderPath.StrokeThickness = 1;
                        // Zero-length geometry at the click. _leaderFirstPoint stores its start.
                        _leaderPath.Data = new LineGeometry(pt2, pt2);


                        SitePlan2D.Children.Add(_leaderPath);
                        _leaderFirstPoint = pt2;
                    }
                }


                // Runs after every mode block, so clicking empty space also drops the current
                // selection.
                if (noChildContainText == 0)
                {
                    UnSelectAll2D();
                    _SelectedStructures.Clear();
                }
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)  //PAN on middle button
            {
                // A middle double click zooms to extents, stores the four returned corners, ends
                // any pan and stops event routing.
                if (doubleCLick)
                {
                    _panDC = false;
                    var results = ZoomToExtents(this.ZoomToUnderlay);

                    this.TL = results.Item1;
                    this.TR = results.Item2;
                    this.BL = results.Item3;
                    this.BR = results.Item4;

                    e.Handled = true;
                    return;
                }



                // The first middle press records the pan anchor. It is taken relative to the 3D
                // hosting grid when the 3D row has height, and relative to the drawing canvas
                // otherwise.
                if ((e.MiddleButton == MouseButtonState.Pressed) && (SitePlan2DScroller != null) && (_panDC == false))
                {
                    _panDC = true;
                    if (Row3D.ActualHeight > 0) temp = e.GetPosition(this.SitePlan3DHostingGrid);
                    else temp = e.GetPosition(this.DrawingCanvas);
                }

                // This also runs in the same call right after the anchor is set. newLoc then
                // equals temp, so the first press scrolls by 0. Later presses, with _panDC still
                // true, scroll by their distance from the anchor.
                if ((e.MiddleButton == MouseButtonState.Pressed) && (SitePlan2DScroller != null) && (_panDC == true))
                {
                    if (Row3D.ActualHeight > 0)
                    {
                        Point newLoc = e.GetPosition(this.SitePlan3DHostingGrid);
                        // Both arms evaluate to temp minus newLoc. With temp.X at 100 and newLoc.X
                        // at 130, moveAmntX is -30.
                        double moveAmntX = (newLoc.X > temp.X) ? -(newLoc.X - temp.X) : (temp.X - newLoc.X);
                        double moveAmntY = (newLoc.Y > temp.Y) ? -(newLoc.Y - temp.Y) : (temp.Y - newLoc.Y);

                        // The move is scaled by CurrentZoomFactor. With a zoom of 2, -30 lowers
                        // the horizontal offset by 60.
                        SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + moveAmntX * CurrentZoomFactor);
                        SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + moveAmntY * CurrentZoomFactor);
                    }
                    else
                    {
                        Point newLoc = e.GetPosition(this.DrawingCanvas);
                        double moveAmntX = (newLoc.X > temp.X) ? -(newLoc.X - temp.X) : (temp.X - newLoc.X);
                        double moveAmntY = (newLoc.Y > temp.Y) ? -(newLoc.Y - temp.Y) : (temp.Y - newLoc.Y);

                        SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2DScroller.HorizontalOffset + moveAmntX * CurrentZoomFactor);
                        SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2DScroller.VerticalOffset + moveAmntY * CurrentZoomFactor);
                    }

                }

                if ((e.MiddleButton == MouseButtonState.Released))
                {
                    _panDC = false;
                }
            }
        }
    }
}
