/*
 * Finishes the vertical, horizontal and aligned dimension tools when the user clicks on the
 * SitePlan2D canvas, and adds two helpers: one snaps a click and one checks marking visibility.
 * Each handler acts only once both TempPt1 and TempPt2 hold non-origin points. It snaps the click
 * through GetClosestPoint, finds which side of the measured points the click falls on, and takes a
 * leader length from the click's distance. It then builds a SketchCanvasItem with
 * DrawDimensionLine, places its leader lines, adds it to SitePlan2D and tears the tool down. That
 * teardown clears the points, empties the prompts, removes the temporary lines and swaps its own
 * MouseLeftButtonDown subscription back to SitePlan2D_MouseDown. Along the way it reads or resets
 * window state such as _ForcedLL, _LeaderOffsetDistance, DimUnits and _LineDimensionedMenuItem.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        //Event handler for the aligned Dimension tool
        private void SitePlan2D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A default Point (0,0) marks an unpicked point, so the click is ignored until both
            // measured points have been captured; a point picked exactly at the origin also counts
            // as unpicked.
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var currentPoint = e.GetPosition(SitePlan2D);
                // The click is taken relative to SitePlan2D and snapped first, so the side test
                // and the leader length below both use the snapped position, not the raw mouse
                // position.
                currentPoint = GetClosestPoint(currentPoint);

                // The side of the TempPt1–TempPt2 line the click falls on picks the direction of
                // the dimension: the two branches below differ only in the sign of the offsets
                // passed to GenerateParallelLine and in the point order given to
                // DrawDimensionLine.
                var isAbove = IsPointAboveLine(TempPt1, TempPt2, currentPoint);
                var leaderLength = 0.0;

                // If the box is blank or not a number, TryParse writes 0, so leaderLength starts
                // at 0.
                double.TryParse(LeaderLengthTb.Text.Trim(), out leaderLength);

                if (_ForcedLL != 0)
                {
                    leaderLength = _ForcedLL;
                    // While a forced leader length is pending, the length becomes the horizontal
                    // gap between TempPt1 and the click, rounded to a whole number by
                    // Convert.ToInt32, which rounds halves to even: TempPt1.X 10 and a click at X
                    // 47.6 give 37.6, stored as 38.
                    leaderLength = Convert.ToInt32(Math.Max(TempPt1.X, currentPoint.X) - Math.Min(TempPt1.X, currentPoint.X));
                }

                SketchCanvasItem item = null;

                if (isAbove)
                {
                    var createLeftLeaderLine = true;
                    var createRightLeaderLine = true;
                    var leftBrush = Brushes.Gray;
                    var rightBrush = Brushes.Gray;

                    var (parallelLine1Pt1, parallelLine1Pt2) = GenerateParallelLine(TempPt1, TempPt2, leaderLength);
                    // The leader ends come from a second parallel made with leaderLength plus
                    // _LeaderOffsetDistance, so they are offset by more than the leader length
                    // alone; with leaderLength 20 and offset 5 that call receives 25.
                    var (parallelLine2Pt1, parallelLine2Pt2) = GenerateParallelLine(TempPt1, TempPt2,
                        leaderLength + _LeaderOffsetDistance);

                    Point p1 = new Point(TempPt1.X, TempPt1.Y);
                    Point p2 = new Point(parallelLine2Pt1.X, parallelLine2Pt1.Y);
                    Point p3 = new Point(TempPt2.X, TempPt2.Y);
                    Point p4 = new Point(parallelLine2Pt2.X, parallelLine2Pt2.Y);

                    // Both leader lines are prepared here and handed to DrawDimensionLine: the
                    // left one runs from TempPt1 to the first end of the outer parallel, the right
                    // one from TempPt2 to its second end.
                    Line leftLine = new Line();
                    Line rightLine = new Line();

                    if (createLeftLeaderLine)
                    {
                        leftLine.Stroke = leftBrush;
                        leftLine.StrokeThickness = 1;

                        leftLine.StrokeStartLineCap = CurrentPenLineCap;
                        leftLine.StrokeEndLineCap = CurrentPenLineCap;

                        // With hit testing off, later clicks pass through the leader lines to the
                        // canvas beneath, so the lines never capture a tool or selection click.
                        leftLine.IsHitTestVisible = false;

                        // The "AUTODIM" tag matches the tag passed to DrawDimensionLine, so the
                        // leader lines carry the same marker as the dimension they belong to.
                        leftLine.Tag = "AUTODIM";

                        leftLine.X1 = p1.X;
                        leftLine.Y1 = p1.Y;
                        leftLine.X2 = p2.X;
                        leftLine.Y2 = p2.Y;
                    }

                    if (createRightLeaderLine)
                    {
                        rightLine.Stroke = rightBrush;
                        rightLine.StrokeThickness = 1;

                        rightLine.StrokeStartLineCap = CurrentPenLineCap;
                        rightLine.StrokeEndLineCap = CurrentPenLineCap;

                        rightLine.IsHitTestVisible = false;

                        rightLine.Tag = "AUTODIM";

                        rightLine.X1 = p3.X;
                        rightLine.Y1 = p3.Y;
                        rightLine.X2 = p4.X;
                        rightLine.Y2 = p4.Y;
                    }

                    // Above the line, the points go in picked order, with the positive offsets
                    // used for the parallels.
                    item = DrawDimensionLine(TempPt1, TempPt2, 1, DimUnits, leftLine, rightLine, leaderLength, 1,
                        "AUTODIM");
                }
                else
                {
                    var createLeftLeaderLine = true;
                    var createRightLeaderLine = true;
                    var leftBrush = Brushes.Gray;
                    var rightBrush = Brushes.Gray;

                    // Below the line, the offsets are negated so the parallels fall on the other
                    // side of the segment from the above case.
                    var (parallelLine1Pt1, parallelLine1Pt2) = GenerateParallelLine(TempPt1, TempPt2, -leaderLength);
                    var (parallelLine2Pt1, parallelLine2Pt2) = GenerateParallelLine(TempPt1, TempPt2,
                        -leaderLength - _LeaderOffsetDistance);

                    Point p1 = new Point(TempPt1.X, TempPt1.Y);
                    Point p2 = new Point(parallelLine2Pt1.X, parallelLine2Pt1.Y);
                    Point p3 = new Point(TempPt2.X, TempPt2.Y);
                    Point p4 = new Point(parallelLine2Pt2.X, parallelLine2Pt2.Y);

                    Line leftLine = new Line();
                    Line rightLine = new Line();

                    if (createLeftLeaderLine)
                    {
                        leftLine.Stroke = leftBrush;
                        leftLine.StrokeThickness = 1;

                        leftLine.StrokeStartLineCap = CurrentPenLineCap;
                        leftLine.StrokeEndLineCap = CurrentPenLineCap;

                        leftLine.IsHitTestVisible = false;

                        leftLine.Tag = "AUTODIM";

                        leftLine.X1 = p1.X;
                        leftLine.Y1 = p1.Y;
                        leftLine.X2 = p2.X;
                        leftLine.Y2 = p2.Y;
                    }

                    if (createRightLeaderLine)
                    {
                        rightLine.Stroke = rightBrush;
                        rightLine.StrokeThickness = 1;

                        rightLine.StrokeStartLineCap = CurrentPenLineCap;
                        rightLine.StrokeEndLineCap = CurrentPenLineCap;

                        rightLine.IsHitTestVisible = false;

                        rightLine.Tag = "AUTODIM";

                        rightLine.X1 = p3.X;
                        rightLine.Y1 = p3.Y;
                        rightLine.X2 = p4.X;
                        rightLine.Y2 = p4.Y;
                    }

                    // The below case also passes TempPt2 first, while each leader line keeps its
                    // TempPt1 or TempPt2 pairing from above.
                    item = DrawDimensionLine(TempPt2, TempPt1, 1, DimUnits, leftLine,
                        rightLine, leaderLength, 1, "AUTODIM");
                }

                // A null item leaves all tool state as it is: the handler stays subscribed and the
                // next click tries again.
                if (item != null)
                {
                    // Clearing _ForcedLL means the next dimension goes back to the text-box leader
                    // length unless a forced length is set again.
                    _ForcedLL = 0;

                    SitePlan2D.Children.Add(item);

                    // Resetting both points to default re-arms the guard at the top, so a stray
                    // click before new points are picked does nothing.
                    TempPt1 = new Point();
                    TempPt2 = new Point();

                    UtilityMsgTb.Text = String.Empty;

                    // The tool works for one dimension only: it unsubscribes itself and hands left
                    // clicks back to SitePlan2D_MouseDown, so each new dimension needs the tool
                    // started again.
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_MouseLeftButtonDown;
                    SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    // The preview lines drawn while the points were picked are removed only after
                    // the finished item is on the canvas.
                    RemoveTempLines();

                    X1Y1_2D.Text = String.Empty;
                    X2Y2_2D.Text = String.Empty;
                    CreateDimensionPromptsBtn.Content = String.Empty;

                    CreateDimButtonPressed = false;

                    // If the dimension was started from the line menu item, the drawing canvas is
                    // switched back on with the selection tool, and the flag is cleared so this
                    // restore happens once.
                    if (_LineDimensionedMenuItem)
                    {
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;

                        SelectionToolBtn.IsChecked = true;
                        _LineDimensionedMenuItem = false;
                    }
                }
            }
        }

        //Event handler for the Vertical Dimension tool

        private void SitePlan2D_VDim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same guard as the aligned tool: both picked points must differ from the default
            // origin point.
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var currentPoint = e.GetPosition(SitePlan2D);
                currentPoint = GetClosestPoint(currentPoint);

                // The midpoint X is the leftmost X plus half the X gap, halfway between the two X
                // values. For example, (0,0) and (30,40) give a reference X of 15.
                var distance = Math.Abs(TempPt1.X - TempPt2.X);

                var firstPt = new Point();
                var secondPt = new Point();

                if (TempPt1.X < TempPt2.X)
                {
                    firstPt = new Point(TempPt1.X + distance / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                    secondPt = new Point(TempPt1.X + distance / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                }
                else if (TempPt1.X > TempPt2.X)
                {
                    firstPt = new Point(TempPt2.X + distance / 2, Math.Min(TempPt1.Y, TempPt2.Y));
                    secondPt = new Point(TempPt2.X + distance / 2, Math.Max(TempPt1.Y, TempPt2.Y));
                }
                else if (TempPt1.X == TempPt2.X)
                {
                    // When both X values match there is no gap, so the raw points serve as the
                    // reference and isleft compares against their shared X.
                    firstPt = new Point(TempPt1.X, TempPt1.Y);
                    secondPt = new Point(TempPt2.X, TempPt2.Y);
                }

                // isleft is true only when the click is strictly left of the midpoint X; a click
                // exactly on it goes to the right branch. Points at X 10 and 50 give midpoint 30,
                // so a click at X 30 draws on the right.
                var isleft = currentPoint.X < firstPt.X;
                var leaderLength = 0.0;
                double.TryParse(LeaderLengthTb.Text.Trim(), out leaderLength);

                // The default leader length is the horizontal gap between the rightmost measured X
                // and the click, rounded to an integer: points at X 10 and 50 with a click at X 80
                // give 30.
                leaderLength = Convert.ToInt32(Math.Max(Math.Max(TempPt1.X, TempPt2.X), currentPoint.X) -
                    Math.Min(Math.Max(TempPt1.X, TempPt2.X), currentPoint.X));

                // item stays null unless one of the point-order cases below creates it, and only a
                // non-null item runs the finishing block.
                SketchCanvasItem item = null;

                if (isleft)
                {
                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        Point onebetter = new Point();
                        Point onebetters = new Point();

                        // In the left branch the dimension sits at the leftmost X and spans from
                        // the smallest to the largest Y. The leader length is measured again from
                        // that leftmost X: points at X 10 and 50 with a click at X 0 give 10.
                        if (TempPt1.Y > TempPt2.Y)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X) -
                                Math.Min(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X));

                            var bt = Math.Min(TempPt1.X, TempPt2.X);
                            var z1 = Math.Min(TempPt1.Y, TempPt2.Y);
                            var z2 = Math.Max(TempPt1.Y, TempPt2.Y);

                            onebetter = new Point(bt, z1);
                            onebetters = new Point(bt, z2);
                        }
                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X) -
                                Math.Min(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X));

                            var fzoneoffset = Math.Min(TempPt1.X, TempPt2.X);
                            var fzone_min = Math.Min(TempPt1.Y, TempPt2.Y);
                            var fzone_max = Math.Max(TempPt1.Y, TempPt2.Y);

                            onebetter = new Point(fzoneoffset, fzone_min);
                            onebetters = new Point(fzoneoffset, fzone_max);
                        }
                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X) -
                                Math.Min(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X));

                            // With equal Y values the raw points pass through in picked order.
                            onebetter = new Point(TempPt1.X, TempPt1.Y);
                            onebetters = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // Each case pairs LeaderLine1 with the point of smaller Y and LeaderLine2
                        // with the point of larger Y, matching onebetter (min Y) and onebetters
                        // (max Y). Each line's X1 is moved to that point's own X minus
                        // _LeaderOffsetDistance. Example: TempPt1 (10,80), TempPt2 (50,20) and
                        // offset 5 give a dimension along X 10 from Y 20 to 80, with
                        // LeaderLine1.X1 at 45 and LeaderLine2.X1 at 5.
                        if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt1.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt2.X - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt1.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt2.X - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X == TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X == TempPt2.X))
                        {
                            // This is the last left case. If TempPt1.Y equals TempPt2.Y, no case
                            // matches, item stays null and the finishing block is skipped.
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X - _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X - _LeaderOffsetDistance;
                        }
                    }
                }
                else
                {
                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        Point onetail = new Point();
                        Point onetails = new Point();

                        // In the right branch both X orders place the dimension at the rightmost
                        // X, with onetail at the largest Y and onetails at the smallest Y; the
                        // leader length measured from the rightmost X above is kept.
                        if (TempPt1.X > TempPt2.X)
                        {
                            var right = Math.Max(TempPt1.X, TempPt2.X);
                            var right_oneend = Math.Max(TempPt1.Y, TempPt2.Y);
                            var right_twoend = Math.Min(TempPt1.Y, TempPt2.Y);

                            onetail = new Point(right, right_oneend);
                            onetails = new Point(right, right_twoend);
                        }
                        else if (TempPt1.X < TempPt2.X)
                        {
                            var left = Math.Max(TempPt1.X, TempPt2.X);
                            var left_oneend = Math.Max(TempPt1.Y, TempPt2.Y);
                            var left_twoend = Math.Min(TempPt1.Y, TempPt2.Y);

                            onetail = new Point(left, left_oneend);
                            onetails = new Point(left, left_twoend);
                        }
                        else if (TempPt1.X == TempPt2.X)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X) -
                                Math.Min(Math.Min(TempPt1.X, TempPt2.X), currentPoint.X));
                            // With equal X values the raw points are used in picked order.
                            onetail = new Point(TempPt1.X, TempPt1.Y);
                            onetails = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // Here LeaderLine1 pairs with the larger-Y point and LeaderLine2 with the
                        // smaller-Y point, matching onetail and onetails. Each X1 is moved to that
                        // point's X plus _LeaderOffsetDistance. Example: TempPt1 (10,80), TempPt2
                        // (50,20), a click at X 70 and offset 5 give leader length 20, a dimension
                        // along X 50, LeaderLine1.X1 at 15 and LeaderLine2.X1 at 55.
                        if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt1.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt2.X + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt1.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt2.X + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X == TempPt2.X))
                        {
                            // Only this equal-X case passes onetails first; since both points
                            // share an X, the two X1 assignments give the same value whichever
                            // point feeds which line.
                            item = DrawDimensionLine(onetails, onetail, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X == TempPt2.X))
                        {
                            // Equal Y values match no case in this branch either, which leaves
                            // item null and the tool still subscribed.
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.X1 = TempPt2.X + _LeaderOffsetDistance;
                            item.LeaderLine2.X1 = TempPt1.X + _LeaderOffsetDistance;
                        }
                    }
                }

                // The finishing steps mirror the aligned tool, in the same order.
                if (item != null)
                {
                    _ForcedLL = 0;
                    SitePlan2D.Children.Add(item);

                    TempPt1 = new Point();
                    TempPt2 = new Point();

                    UtilityMsgTb.Text = String.Empty;

                    // The handler removed here must be this vertical handler, the one that was
                    // subscribed for the tool; removing a different one would leave this tool
                    // answering later clicks.
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_VDim_MouseLeftButtonDown;

                    SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    RemoveTempLines();

                    X1Y1_2D.Text = String.Empty;
                    X2Y2_2D.Text = String.Empty;
                    CreateDimensionPromptsBtn.Content = String.Empty;
                    CreateDimButtonPressed = false;

                    if (_LineDimensionedMenuItem == true)
                    {
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;

                        SelectionToolBtn.IsChecked = true;
                        _LineDimensionedMenuItem = false;
                    }
                }
            }
        }

        //Event for the Horizontal Dimension tool

        private void SitePlan2D_HDim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same guard as the other tools: both picked points must differ from the default
            // origin point.
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var currentPoint = e.GetPosition(SitePlan2D);
                currentPoint = GetClosestPoint(currentPoint);

                // The reference Y is the smaller Y plus half the Y gap, halfway between the two Y
                // values. For example, (0,10) and (30,50) give a reference Y of 30.
                var distance = Math.Abs(TempPt1.Y - TempPt2.Y);

                var firstPt = new Point();
                var secondPt = new Point();

                if (TempPt1.Y < TempPt2.Y)
                {
                    firstPt = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt1.Y + distance / 2);
                    secondPt = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt1.Y + distance / 2);
                }
                else if (TempPt1.Y > TempPt2.Y)
                {
                    firstPt = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt2.Y + distance / 2);
                    secondPt = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt2.Y + distance / 2);
                }
                else if (TempPt1.Y == TempPt2.Y)
                {
                    // With equal Y values the raw points are the reference, so isleft compares
                    // against their shared Y.
                    firstPt = new Point(TempPt1.X, TempPt2.Y);
                    secondPt = new Point(TempPt2.X, TempPt2.Y);
                }

                // Canvas Y grows downward, so isleft here means the click is above the midpoint Y;
                // a click exactly on it goes to the lower branch. Y values 20 and 50 give a
                // midpoint of 35.
                var isleft = currentPoint.Y < firstPt.Y;

                var leaderLength = 0.0;
                double.TryParse(LeaderLengthTb.Text.Trim(), out leaderLength);

                // The default leader length is the vertical gap between the lower measured point
                // (largest Y) and the click: Y values 20 and 50 with a click at Y 80 give 30.
                leaderLength = Convert.ToInt32(Math.Max(Math.Max(TempPt1.Y, TempPt2.Y), currentPoint.Y) -
                    Math.Min(Math.Max(TempPt1.Y, TempPt2.Y), currentPoint.Y));

                SketchCanvasItem item = null;

                if (isleft)
                {
                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        Point onebetter = new Point();
                        Point onebetters = new Point();

                        // In the upper branch the dimension runs along the smallest Y, and the
                        // leader length is measured again from it: Y values 20 and 50 with a click
                        // at Y 0 give 20.
                        if (TempPt1.Y > TempPt2.Y)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.Y, TempPt2.Y), currentPoint.Y) -
                                Math.Min(Math.Min(TempPt1.Y, TempPt2.Y), currentPoint.Y));

                            var bt = Math.Min(TempPt1.Y, TempPt2.Y);
                            var z1 = Math.Min(TempPt1.X, TempPt2.X);
                            var z2 = Math.Max(TempPt1.X, TempPt2.X);

                            onebetter = new Point(z1, bt);
                            onebetters = new Point(z2, bt);
                        }
                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            leaderLength = Convert.ToInt32(Math.Max(Math.Min(TempPt1.Y, TempPt2.Y), currentPoint.Y) -
                                Math.Min(Math.Min(TempPt1.Y, TempPt2.Y), currentPoint.Y));

                            var fzone_min = Math.Min(TempPt1.Y, TempPt2.Y);
                            var z2 = Math.Max(TempPt1.X, TempPt2.X);
                            var z3 = Math.Min(TempPt1.X, TempPt2.X);

                            // This order lists the largest-X end first, the reverse of the case
                            // above, and the calls below swap arguments to match, so the largest-X
                            // end always reaches DrawDimensionLine first.
                            onebetter = new Point(z2, fzone_min);
                            onebetters = new Point(z3, fzone_min);
                        }
                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            // With equal Y values the raw points are used, and the leader length
                            // measured from the largest Y stands, which equals the smallest-Y
                            // measure here.
                            onebetter = new Point(TempPt1.X, TempPt1.Y);
                            onebetters = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // In every case here the first point given to DrawDimensionLine is the
                        // largest-X end. LeaderLine1 takes the Y of the point with the larger X
                        // and LeaderLine2 the other, each minus _LeaderOffsetDistance. Example:
                        // TempPt1 (10,50), TempPt2 (60,20) and offset 5 give a dimension along Y
                        // 20, with LeaderLine1.Y1 at 15 and LeaderLine2.Y1 at 45.
                        if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetters, onebetter, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            // This console line is trace output only and does not change the item.
                            Console.WriteLine("high to low \\");
                            item.LeaderLine1.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y > TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetters, onebetter, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            Console.WriteLine("high to low \\");
                            item.LeaderLine1.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            Console.WriteLine("high to low \\");
                            item.LeaderLine1.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y < TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            Console.WriteLine("high to low \\");
                            item.LeaderLine1.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y == TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            item = DrawDimensionLine(onebetters, onebetter, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y == TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            // This is the last upper case. Equal X values with different Y match
                            // none of these cases, so item stays null.
                            item = DrawDimensionLine(onebetter, onebetters, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y - _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y - _LeaderOffsetDistance;
                        }
                    }
                }
                else
                {
                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        Point onetail = new Point();
                        Point onetails = new Point();

                        // In the lower branch the dimension runs along the largest Y and keeps the
                        // leader length measured from it; the two Y orders list the X ends in
                        // opposite order.
                        if (TempPt1.Y > TempPt2.Y)
                        {
                            var right = Math.Max(TempPt1.Y, TempPt2.Y);
                            var right_oneend = Math.Max(TempPt1.X, TempPt2.X);
                            var right_twoend = Math.Min(TempPt1.X, TempPt2.X);

                            onetail = new Point(right_oneend, right);
                            onetails = new Point(right_twoend, right);
                        }
                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            var left = Math.Max(TempPt1.Y, TempPt2.Y);
                            var left_oneend = Math.Min(TempPt1.X, TempPt2.X);
                            var left_twoend = Math.Max(TempPt1.X, TempPt2.X);

                            onetail = new Point(left_oneend, left);
                            onetails = new Point(left_twoend, left);
                        }
                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            onetail = new Point(TempPt1.X, TempPt1.Y);
                            onetails = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // In every case here the first point given to DrawDimensionLine is the
                        // smallest-X end. LeaderLine1 takes the Y of the point with the smaller X,
                        // each plus _LeaderOffsetDistance. Example: TempPt1 (10,20), TempPt2
                        // (60,50), a click at Y 80 and offset 5 give leader length 30 and a
                        // dimension along Y 50. LeaderLine1.Y1 is then 25 and LeaderLine2.Y1 is
                        // 55.
                        if ((TempPt1.X > TempPt2.X) && (TempPt1.Y > TempPt2.Y))
                        {
                            item = DrawDimensionLine(onetails, onetail, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.X > TempPt2.X) && (TempPt1.Y < TempPt2.Y))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.X < TempPt2.X) && (TempPt1.Y > TempPt2.Y))
                        {
                            item = DrawDimensionLine(onetails, onetail, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.X < TempPt2.X) && (TempPt1.Y < TempPt2.Y))
                        {
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y == TempPt2.Y) && (TempPt1.X > TempPt2.X))
                        {
                            item = DrawDimensionLine(onetails, onetail, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                        }
                        else if ((TempPt1.Y == TempPt2.Y) && (TempPt1.X < TempPt2.X))
                        {
                            // Equal X values with different Y reach none of these cases, so item
                            // stays null and the tool stays active.
                            item = DrawDimensionLine(onetail, onetails, 1, DimUnits, null, null, leaderLength, 1,
                                "AUTODIM");
                            item.LeaderLine1.Y1 = TempPt1.Y + _LeaderOffsetDistance;
                            item.LeaderLine2.Y1 = TempPt2.Y + _LeaderOffsetDistance;
                        }
                    }
                }

                // The finishing steps mirror the other two tools.
                if (item != null)
                {
                    _ForcedLL = 0;
                    SitePlan2D.Children.Add(item);

                    TempPt1 = new Point();
                    TempPt2 = new Point();

                    UtilityMsgTb.Text = String.Empty;

                    // The handler removed is this horizontal one, so the next left click goes only
                    // to SitePlan2D_MouseDown.
                    SitePlan2D.MouseLeftButtonDown -= SitePlan2D_HDim_MouseLeftButtonDown;
                    SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    RemoveTempLines();

                    X1Y1_2D.Text = String.Empty;
                    X2Y2_2D.Text = String.Empty;
                    CreateDimensionPromptsBtn.Content = String.Empty;

                    CreateDimButtonPressed = false;

                    if (_LineDimensionedMenuItem)
                    {
                        DrawingCanvasBtn.IsChecked = true;
                        DrawingCanvas.IsHitTestVisible = true;

                        SelectionToolBtn.IsChecked = true;
                        _LineDimensionedMenuItem = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the click itself, or the first snap point found among the DrawingCanvas children
        /// when snapping is on; all three dimension handlers pass their click through here before
        /// measuring.
        /// </summary>
        private Point GetClosestPoint(Point pt)
        {
            var returnPoint = pt;

            var snap = 0.0;
            // Snap radius text that fails to parse becomes 0 and is passed on to GetSnapPoint
            // unchanged.
            double.TryParse(SnapRadiusTb.Text.Trim(), out snap);

            // IsChecked is a nullable bool, so a switch in the indeterminate state counts as off.
            if (SnapSwitch.IsChecked == true)
            {
                // The first child that snaps the click gives the result. With no children, or
                // none within the radius, the click passes through unchanged.
                foreach (var child in DrawingCanvas.Children)
                {
                    var snapped = GetSnapPoint(child, snap, pt);
                    // A snap counts only when GetSnapPoint returns a point that differs from the
                    // click; a snap landing exactly on the click looks the same as no snap, so the
                    // search moves on.
                    if (snapped != pt)
                    {
                        returnPoint = snapped;
                        break;
                    }
                }
            }

            return returnPoint;
        }

        /// <summary>
        /// Reports whether any Component2D on SitePlan2D holds a visible line tagged "DevMarkings";
        /// with no such components or lines it returns false.
        /// </summary>
        private bool DevMarkingsVisible()
        {
            var devMarkingVisible = false;

            // Check visibility only of the lines tagged as DevMarkings.
            foreach (var child in SitePlan2D.Children)
            {
                if (child is Component2D)
                {
                    var dataItem = child as Component2D;
                    // Each Component2D's Content is read as a Canvas, and only that canvas's
                    // direct children are checked; lines nested deeper are not searched.
                    var dataItemCanvas = dataItem.Content as Canvas;

                    foreach (var inner in dataItemCanvas.Children)
                    {
                        if (inner is Line && (inner as Line).Tag != null &&
                            (inner as Line).Tag.ToString() == "DevMarkings")
                        {
                            if ((inner as Line).Visibility == Visibility.Visible)
                            {
                                devMarkingVisible = true;
                                // The break leaves only the inner loop; the outer loop keeps
                                // scanning other components, but once set true the result cannot
                                // go back to false.
                                break;
                            }
                        }
                    }
                }
            }

            return devMarkingVisible;
        }
    }
}
