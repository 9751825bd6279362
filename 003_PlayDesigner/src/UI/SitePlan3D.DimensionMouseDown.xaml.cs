/*
 * Completes a dimension annotation on the 2D site plan once two points have been picked into
 * TempPt1 and TempPt2. Three left-click handlers share one flow: snap the click through
 * GetClosestPoint, pick a side relative to the picked points, work out a length, then build a
 * SketchCanvasItem through DrawDimensionLine and add it to SitePlan2D.
 * SitePlan2D_MouseLeftButtonDown makes an aligned dimension with leader lines it builds itself.
 * SitePlan2D_VDim_MouseLeftButtonDown and SitePlan2D_HDim_MouseLeftButtonDown make vertical and
 * horizontal dimensions and shift the leader lines DrawDimensionLine returns. After a dimension is
 * added, each handler resets the shared fields and detaches itself from
 * SitePlan2D.MouseLeftButtonDown, so it must be attached there with both points set before the
 * click. DevMarkingsVisible is a separate scan for visible lines tagged "DevMarkings" inside
 * components.
 */
using HelixToolkit.Wpf;
using PlayDesigner.Data;
using PlayDesigner.Data_Structures;
using PlayDesigner.Helpers;
using PlayDesignerData;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Point = System.Windows.Point;
using SQLTables;
using Size = System.Windows.Size;
using PlayDesignerData_PRO.Data_Classes.EditorData;
using PenLineCap = System.Windows.Media.PenLineCap;
using System.Windows.Forms;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {

        #region Dimensions

        /// <summary>
        /// Builds an aligned dimension between TempPt1 and TempPt2. IsPointAboveLine compares the
        /// click with the picked segment and decides whether the leaders are offset by a positive
        /// or a negative distance. The two gray leader lines are built here and passed to
        /// DrawDimensionLine ready-made. Nothing happens until both points are set, and nothing is
        /// torn down unless DrawDimensionLine returns an item.
        /// </summary>
        private void SitePlan2D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A default Point (0,0) is the "not picked" marker. A real point picked exactly at the
            // origin therefore counts as unset, and the click is ignored.
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var clickPosition = e.GetPosition(SitePlan2D);

                // Snapping happens before any geometry, so the side test and every offset below
                // use the snapped position, not the raw mouse position.
                clickPosition = GetClosestPoint(clickPosition);

                // done picks the branch. When true, the parallel lines are generated with positive
                // offsets. When false, the same offsets are negated, which mirrors the leaders to
                // the other side of the picked segment.
                var done = this.IsPointAboveLine(TempPt1, TempPt2, clickPosition);

                double length;
                // TryParse sets length to 0 when the text is not a number, so an empty or invalid
                // box gives zero-length leaders plus only the offset distance.
                double.TryParse(LeaderLengthTb.Text.Trim(), out length);

                // When a forced length is set, length ends up as the horizontal distance between
                // TempPt1.X and the click X. Convert.ToInt32 rounds it to the nearest whole
                // number, with halves going to the even number. Example: TempPt1.X 40 and click X
                // 95.4 give 55.4, which becomes 55. The _ForcedLL value assigned first is replaced
                // by the next line.
                if (this._ForcedLL != 0)
                {
                    length = this._ForcedLL;
                    length = Convert.ToInt32(Math.Max(TempPt1.X, clickPosition.X) - Math.Min(TempPt1.X, clickPosition.X));
                }

                // Both branches below assign this, so it is null afterwards only if
                // DrawDimensionLine itself returns null. In that case the handler stays attached
                // and the picked points are kept.
                SketchCanvasItem dimensionLine = null;

                if (done)
                {
                    // Both flags are always true here, so both leader-styling blocks always run. A
                    // leader whose block were skipped would be a bare Line with no stroke and zero
                    // coordinates.
                    var isLeaderLine1Visible = true;
                    var isLeaderLine2Visible = true;

                    var CurrentColor1 = Brushes.Gray;
                    var CurrentColor2 = Brushes.Gray;

                    var line1 = this.GenerateParallelLine(this.TempPt1, this.TempPt2, length);
                    var p3 = line1.Item1;
                    var p4 = line1.Item2;

                    // The outer ends of the leaders come from a second parallel line, pushed
                    // _LeaderOffsetDistance past the first. Example: length 30 and offset 5 put
                    // the leader ends 35 units from the picked segment.
                    var line2 = this.GenerateParallelLine(TempPt1, TempPt2, length + this._LeaderOffsetDistance);
                    var p3forLL1 = line2.Item1;
                    var p4forLL1 = line2.Item2;

                    // Leader 1 runs from TempPt1 to the first end of the offset line, and leader 2
                    // runs from TempPt2 to the second end. Each leader therefore stays attached to
                    // its own picked point.
                    var UseLL1Pt1 = new Point(TempPt1.X, TempPt1.Y);
                    var UseLL1Pt2 = new Point(p3forLL1.X, p3forLL1.Y);

                    var UseLL2Pt1 = new Point(TempPt2.X, TempPt2.Y);
                    var UseLL2Pt2 = new Point(p4forLL1.X, p4forLL1.Y);


                    var leaderLine1 = new Line();
                    var leaderLine2 = new Line();

                    // Leaders are gray, one unit thick, and use the window's current line cap.
                    // They are not hit-testable, so clicks pass through them to the canvas. The
                    // "AUTODIM" tag marks them the same way as the dimension item itself.
                    if(isLeaderLine1Visible)
                    {
                        leaderLine1.Stroke = CurrentColor1;
                        leaderLine1.StrokeThickness = 1;
                        leaderLine1.StrokeStartLineCap = this.CurrentPenLineCap;
                        leaderLine1.StrokeEndLineCap = this.CurrentPenLineCap;
                        leaderLine1.IsHitTestVisible = false;
                        leaderLine1.Tag = "AUTODIM";
                        leaderLine1.X1 = UseLL1Pt1.X;
                        leaderLine1.Y1 = UseLL1Pt1.Y;
                        leaderLine1.X2 = UseLL1Pt2.X;
                        leaderLine1.Y2 = UseLL1Pt2.Y;
                    }

                    if(isLeaderLine2Visible)
                    {
                        leaderLine2.Stroke = CurrentColor2;
                        leaderLine2.StrokeThickness = 1;
                        leaderLine2.StrokeStartLineCap = this.CurrentPenLineCap;
                        leaderLine2.StrokeEndLineCap = this.CurrentPenLineCap;
                        leaderLine2.IsHitTestVisible = false;
                        leaderLine2.Tag = "AUTODIM";
                        leaderLine2.X1 = UseLL2Pt1.X;
                        leaderLine2.Y1 = UseLL2Pt1.Y;
                        leaderLine2.X2 = UseLL2Pt2.X;
                        leaderLine2.Y2 = UseLL2Pt2.Y;
                    }

                    // Passes the picked points in their original order together with the finished
                    // leaders, the length and the current DimUnits.
                    dimensionLine = DrawDimensionLine(TempPt1, TempPt2, 1, this.DimUnits, leaderLine1, leaderLine2, length, 1, "AUTODIM");
                }
                
                else
                {
                    var isLeaderLine1Visible = true;
                    var isLeaderLine2Visible = true;

                    var CurrentColor1 = Brushes.Gray;
                    var CurrentColor2 = Brushes.Gray;

                    // Mirror of the branch above: the offsets are negated, so the leaders fall on
                    // the opposite side of the picked segment from the positive case.
                    var line1 = this.GenerateParallelLine(this.TempPt1, this.TempPt2, -length);
                    var p3 = line1.Item1;
                    var p4 = line1.Item2;

                    var line2 = GenerateParallelLine(TempPt1, TempPt2, -length - this._LeaderOffsetDistance);
                    var p3forLL1 = line2.Item1;
                    var p4forLL1 = line2.Item2;

                    var UseLL1Pt1 = new Point(TempPt1.X, TempPt1.Y);
                    var UseLL1Pt2 = new Point(p3forLL1.X, p3forLL1.Y);

                    var UseLL2Pt1 = new Point(TempPt2.X, TempPt2.Y);
                    var UseLL2Pt2 = new Point(p4forLL1.X, p4forLL1.Y);


                    var leaderLine1 = new Line();
                    var leaderLine2 = new Line();

                    if (isLeaderLine1Visible)
                    {
                        leaderLine1.Stroke = CurrentColor1;
                        leaderLine1.StrokeThickness = 1;
                        leaderLine1.StrokeStartLineCap = this.CurrentPenLineCap;
                        leaderLine1.StrokeEndLineCap = this.CurrentPenLineCap;
                        leaderLine1.IsHitTestVisible = false;
                        leaderLine1.Tag = "AUTODIM";
                        leaderLine1.X1 = UseLL1Pt1.X;
                        leaderLine1.Y1 = UseLL1Pt1.Y;
                        leaderLine1.X2 = UseLL1Pt2.X;
                        leaderLine1.Y2 = UseLL1Pt2.Y;
                    }

                    if (isLeaderLine2Visible)
                    {
                        leaderLine2.Stroke = CurrentColor2;
                        leaderLine2.StrokeThickness = 1;
                        leaderLine2.StrokeStartLineCap = this.CurrentPenLineCap;
                        leaderLine2.StrokeEndLineCap = this.CurrentPenLineCap;
                        leaderLine2.IsHitTestVisible = false;
                        leaderLine2.Tag = "AUTODIM";
                        leaderLine2.X1 = UseLL2Pt1.X;
                        leaderLine2.Y1 = UseLL2Pt1.Y;
                        leaderLine2.X2 = UseLL2Pt2.X;
                        leaderLine2.Y2 = UseLL2Pt2.Y;
                    }

                    // The endpoints are passed as TempPt2 then TempPt1 in this branch, while
                    // leader 1 still starts at TempPt1 and leader 2 at TempPt2.
                    dimensionLine = DrawDimensionLine(TempPt2, TempPt1, 1, this.DimUnits, leaderLine1, leaderLine2, length, 1, "AUTODIM");
                }

                // Teardown runs only when a dimension was produced. The forced length is cleared
                // so the next dimension reads the text box again. The item is added to SitePlan2D,
                // the picked points go back to the unset marker, and the prompts are emptied.
                if (dimensionLine != null)
                {
                    this._ForcedLL = 0;
                    this.SitePlan2D.Children.Add(dimensionLine);

                    this.TempPt1 = new Point();
                    this.TempPt2 = new Point();
                    this.UtilityMsgTb.Text = string.Empty;
                    // The handler detaches itself so later clicks no longer create dimensions, and
                    // SitePlan2D_MouseDown is attached to take over ordinary mouse handling.
                    this.SitePlan2D.MouseLeftButtonDown -= SitePlan2D_MouseLeftButtonDown;
                    this.SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    // Temporary preview lines are removed only after the handler swap, once the
                    // new dimension is already on the canvas.
                    RemoveTempLines();

                    this.X1Y1_2D.Text = string.Empty;
                    this.X2Y2_2D.Text = string.Empty;
                    this.CreateDimensionPromptsBtn.Content = string.Empty;
                    this.CreateDimButtonPressed = false;

                    // When dimensioning was started from the menu item, the drawing canvas and the
                    // selection tool are switched back on and the flag is cleared, so this restore
                    // happens once.
                    if (_LineDimensionedMenuItem)
                    {
                        this.DrawingCanvasBtn.IsChecked = true;
                        this.DrawingCanvas.IsHitTestVisible = true;
                        this.SelectionToolBtn.IsChecked = true;
                        this._LineDimensionedMenuItem = false;

                    }
                }
                
            }
            
        }

        /// <summary>
        /// Builds a vertical dimension placed to the left or right of the picked points, depending
        /// on which side of their midpoint X the click falls. DrawDimensionLine is called with null
        /// leaders, and the X1 of each returned leader is then moved by _LeaderOffsetDistance
        /// toward the click's side. The result and its LeaderLine1 and LeaderLine2 are used at
        /// once, so DrawDimensionLine must return both leaders when it is given none.
        /// </summary>
        private void SitePlan2D_VDim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var clickPosition = e.GetPosition(SitePlan2D);

                clickPosition = GetClosestPoint(clickPosition);

                // DimPt1.X, the left/right test line, sits halfway between the two X values.
                // Example: (100, 50) and (160, 130) give X = 130.
                // When both X are equal it is that shared X.
                var DimLength = Math.Abs(TempPt1.X - TempPt2.X);
                var DimPt1 = new Point();
                var DimPt2 = new Point();
                if(TempPt1.X < TempPt2.X)
                {
                    DimPt1 = new Point(TempPt1.X + (DimLength / 2), Math.Min(TempPt1.Y, TempPt2.Y));
                    DimPt2 = new Point(TempPt1.X + (DimLength / 2), Math.Max(TempPt1.Y, TempPt2.Y));
                }
                else if(TempPt1.X > TempPt2.X)
                {
                    DimPt1 = new Point(TempPt2.X + (DimLength / 2), Math.Min(TempPt1.Y,TempPt2.Y));
                    DimPt2 = new Point(TempPt2.X + (DimLength / 2), Math.Max(TempPt1.Y, TempPt2.Y));
                }
                else if(TempPt1.X == TempPt2.X)
                {
                    DimPt1 = new Point(TempPt1.X, TempPt1.Y);
                    DimPt2 = new Point(TempPt2.X, TempPt2.Y);
                }


                // True when the click lies left of the midpoint X. Example: with a midpoint of
                // 130, a click at X 40 goes to the left branch and a click at X 200 to the right
                // branch.
                var far_from_dimension_line = clickPosition.X < DimPt1.X;

                double length;
                // The parsed value is replaced on the next line, so the length of a vertical
                // dimension always comes from the click geometry and never from the text box.
                double.TryParse(LeaderLengthTb.Text.Trim(), out length);
                // Initial length is the horizontal gap between the larger picked X and the click
                // X, rounded to an integer. Example: points (100, 50) and (160, 130) with a click
                // at X 200 give 40. The right branch keeps this value.
                length = Convert.ToInt32(Math.Max(Math.Max(TempPt1.X, TempPt2.X), clickPosition.X) - Math.Min(Math.Max(TempPt1.X, TempPt2.X), clickPosition.X));

                SketchCanvasItem dimensionLine = null;

                if (far_from_dimension_line)
                {

                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        var line1Pt = new Point();
                        var line2Pt = new Point();


                        // Left branch. The length is measured again from the smaller picked X: a
                        // click at X 40 gives 100 − 40 = 60. line1Pt is the upper end (smaller Y)
                        // at the smaller X, and line2Pt is the lower end. The two unequal-Y
                        // branches compute the same values.
                        if (TempPt1.Y > TempPt2.Y)
                        {
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X) - Math.Min(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X));
                            var lowY = Math.Min(TempPt1.X, TempPt2.X);
                            var topY = Math.Min(TempPt1.Y, TempPt2.Y);
                            var bottomY = Math.Max(TempPt1.Y, TempPt2.Y);

                            line1Pt = new Point(lowY, topY);
                            line2Pt = new Point(lowY, bottomY);

                        }
                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X) - Math.Min(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X));
                            var lowY = Math.Min(TempPt1.X, TempPt2.X);
                            var topY = Math.Min(TempPt1.Y, TempPt2.Y);
                            var bottomY = Math.Max(TempPt1.Y, TempPt2.Y);

                            line1Pt = new Point(lowY, topY);
                            line2Pt = new Point(lowY, bottomY);
                        }
                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            // With equal Y the raw points are used, but no drawing case below
                            // matches equal Y. No dimension is made, and the handler stays
                            // attached for another click.
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X) - Math.Min(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X));
                            line1Pt = new Point(TempPt1.X, TempPt1.Y);
                            line2Pt = new Point(TempPt2.X, TempPt2.Y);
                        }


                        // In every left-branch case, LeaderLine1 takes the X of the picked point
                        // with the smaller Y, matching line1Pt, and LeaderLine2 takes the X of the
                        // other point. Both are moved _LeaderOffsetDistance to the left. Example:
                        // TempPt1 (100, 50) with offset 5 gives X1 = 95.
                        if (TempPt1.Y > TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y > TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt1.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt2.X - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt1.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt2.X - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X == TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y > TempPt2.Y && TempPt1.X == TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X - this._LeaderOffsetDistance;
                        }
                    }
                }
                else
                {

                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        var line1Pt = new Point();
                        var line2Pt = new Point();


                        // Right branch. line1Pt is the lower end (larger Y) at the larger X, and
                        // line2Pt is the upper end. This is the reverse of the left branch, so the
                        // first point passed to DrawDimensionLine is the bottom end here.
                        if (TempPt1.X > TempPt2.X)
                        {
                            var highX = Math.Max(TempPt1.X, TempPt2.X);
                            var topY = Math.Max(TempPt1.Y, TempPt2.Y);
                            var bottomY = Math.Min(TempPt1.Y, TempPt2.Y);

                            line1Pt = new Point(highX, topY);
                            line2Pt = new Point(highX, bottomY);
                        }

                        else if (TempPt1.X < TempPt2.X)
                        {
                            var highX = Math.Max(TempPt1.X, TempPt2.X);
                            var topY = Math.Max(TempPt1.Y, TempPt2.Y);
                            var bottomY = Math.Min(TempPt1.Y, TempPt2.Y);

                            line1Pt = new Point(highX, topY);
                            line2Pt = new Point(highX, bottomY);
                        }


                        else if (TempPt1.X == TempPt2.X)
                        {
                            // With equal X this recomputes the length from the shared X, which
                            // gives the same value as the initial calculation. line1Pt and line2Pt
                            // keep the picked order.
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X) - Math.Min(Math.Min(TempPt1.X, TempPt2.X), clickPosition.X));
                            line1Pt = new Point(TempPt1.X, TempPt1.Y);
                            line2Pt = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // In the right branch, LeaderLine1 takes the X of the picked point with
                        // the larger Y, and both leaders are moved _LeaderOffsetDistance to the
                        // right. Example: TempPt1 (160, 130) with offset 5 gives X1 = 165.
                        if (TempPt1.Y > TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt1.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt2.X + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y > TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt1.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt2.X + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X == TempPt2.X)
                        {
                            // The arguments are swapped because line1Pt is TempPt1, the upper
                            // point, in this case. Passing line2Pt first keeps the lower end
                            // first, as in the other right-branch cases.
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y > TempPt2.Y && TempPt1.X == TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.X1 = TempPt2.X + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.X1 = TempPt1.X + this._LeaderOffsetDistance;
                        }
                    }
                }

                // Same teardown as the aligned handler, except that this handler detaches itself.
                // Equal-Y picks never reach it, because no dimension is built for them.
                if (dimensionLine != null)
                {
                    this._ForcedLL = 0;
                    this.SitePlan2D.Children.Add(dimensionLine);

                    this.TempPt1 = new Point();
                    this.TempPt2 = new Point();
                    this.UtilityMsgTb.Text = string.Empty;
                    this.SitePlan2D.MouseLeftButtonDown -= SitePlan2D_VDim_MouseLeftButtonDown;
                    this.SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    RemoveTempLines();

                    this.X1Y1_2D.Text = string.Empty;
                    this.X2Y2_2D.Text = string.Empty;
                    this.CreateDimensionPromptsBtn.Content = string.Empty;
                    this.CreateDimButtonPressed = false;

                    if (_LineDimensionedMenuItem)
                    {
                        this.DrawingCanvasBtn.IsChecked = true;
                        this.DrawingCanvas.IsHitTestVisible = true;
                        this.SelectionToolBtn.IsChecked = true;
                        this._LineDimensionedMenuItem = false;

                    }


                }


            }
        }

        /// <summary>
        /// Builds a horizontal dimension placed above or below the picked points, depending on
        /// which side of their midpoint Y the click falls. DrawDimensionLine is called with null
        /// leaders, and the Y1 of each returned leader is then moved by _LeaderOffsetDistance
        /// toward the click's side. Picks with equal X match none of the drawing cases, so no
        /// dimension results and the handler stays attached.
        /// </summary>
        private void SitePlan2D_HDim_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TempPt1 != new Point() && TempPt2 != new Point())
            {
                var clickPosition = e.GetPosition(SitePlan2D);

                clickPosition = GetClosestPoint(clickPosition);

                // DimPt1.Y lies halfway between the two Y values. Example: (40, 100)
                // and (120, 160) give Y = 130. When both Y are equal it is that
                // shared Y.
                var DimLength = Math.Abs(TempPt1.Y - TempPt2.Y);
                var DimPt1 = new Point();
                var DimPt2 = new Point();
                if(TempPt1.Y < TempPt2.Y)
                {
                    DimPt1 = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt1.Y + (DimLength / 2));
                    DimPt2 = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt1.Y + (DimLength / 2));
                }
                else if(TempPt1.Y > TempPt2.Y)
                { 
                     DimPt1 = new Point(Math.Min(TempPt1.X, TempPt2.X), TempPt2.Y + (DimLength / 2));
                     DimPt2 = new Point(Math.Max(TempPt1.X, TempPt2.X), TempPt2.Y + (DimLength / 2));
                }
                else if(TempPt1.Y == TempPt2.Y)
                {
                    DimPt1 = new Point(TempPt1.X, TempPt2.Y);
                    DimPt2 = new Point(TempPt2.X, TempPt2.Y);
                }


                // True when the click is above the midpoint. WPF Y grows downward, so above means
                // a smaller Y. Example: with a midpoint of 130, a click at Y 70 goes to the upper
                // branch and one at Y 190 to the lower.
                var far_from_dimension_line = clickPosition.Y < DimPt1.Y; 

                double length;
                double.TryParse(LeaderLengthTb.Text.Trim(), out length);
                // Initial length is the vertical gap between the larger picked Y and the click Y,
                // rounded. Example: points (40, 100) and (120, 160) with a click at Y 190 give 30.
                // The lower branch keeps this value.
                length = Convert.ToInt32(Math.Max(Math.Max(TempPt1.Y, TempPt2.Y), clickPosition.Y) - Math.Min(Math.Max(TempPt1.Y, TempPt2.Y), clickPosition.Y));

                SketchCanvasItem dimensionLine = null;

                if (far_from_dimension_line)
                {

                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        var line1Pt = new Point();
                        var line2Pt = new Point();


                        if (TempPt1.Y > TempPt2.Y)
                        {
                            // Upper branch. The length is measured again from the smaller picked
                            // Y: a click at Y 70 gives 100 − 70 = 30. Both line points sit on the
                            // smaller Y, one at each X extreme. Their order differs between the
                            // two unequal-Y branches, so the drawing cases below swap the
                            // arguments as needed.
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.Y, TempPt2.Y), clickPosition.Y) - Math.Min(Math.Min(TempPt1.Y, TempPt2.Y), clickPosition.Y));
                            var topY = Math.Min(TempPt1.Y, TempPt2.Y);
                            var lowX = Math.Min(TempPt1.X, TempPt2.X);
                            var highX = Math.Max(TempPt1.X, TempPt2.X);

                            line1Pt = new Point(lowX, topY);
                            line2Pt = new Point(highX, topY);
                        }
                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            length = Convert.ToInt32(Math.Max(Math.Min(TempPt1.Y, TempPt2.Y), clickPosition.Y) - Math.Min(Math.Min(TempPt1.Y, TempPt2.Y), clickPosition.Y));
                            var topY = Math.Min(TempPt1.Y, TempPt2.Y);
                            var highX = Math.Max(TempPt1.X, TempPt2.X);
                            var lowX = Math.Min(TempPt1.X, TempPt2.X);

                            line1Pt = new Point(highX, topY);
                            line2Pt = new Point(lowX, topY);
                        }
                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            // With equal Y the raw points are used. The initial length already
                            // measured from that shared Y, so it stays correct without
                            // recomputing.
                            line1Pt = new Point(TempPt1.X, TempPt1.Y);
                            line2Pt = new Point(TempPt2.X, TempPt2.Y);
                        }


                        // In every upper-branch case, the first point passed to DrawDimensionLine
                        // is the end with the larger X. LeaderLine1 gets the Y of the picked point
                        // at that X, and both leaders move up by _LeaderOffsetDistance. Example:
                        // (40, 100) and (120, 160) with offset 5 give LeaderLine1.Y1 = 155.
                        if (TempPt1.Y > TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            System.Console.WriteLine("high to low \\");
                            dimensionLine.LeaderLine1.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y > TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            System.Console.WriteLine("high to low \\");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            System.Console.WriteLine("high to low \\");
                            dimensionLine.LeaderLine1.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y < TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            System.Console.WriteLine("high to low \\");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y == TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y == TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y - this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y - this._LeaderOffsetDistance;
                        }
                    }
                }
                else
                {

                    if (TempPt1 != new Point() && TempPt2 != new Point())
                    {
                        var line1Pt = new Point();
                        var line2Pt = new Point();


                        // Lower branch. Both line points sit on the larger Y, even though the
                        // local is named lowY. Their left-to-right order depends on which picked
                        // point is lower on screen.
                        if (TempPt1.Y > TempPt2.Y)
                        {
                            var lowY = Math.Max(TempPt1.Y, TempPt2.Y);
                            var topX = Math.Max(TempPt1.X, TempPt2.X);
                            var bottomX = Math.Min(TempPt1.X, TempPt2.X);

                            line1Pt = new Point(topX , lowY);
                            line2Pt = new Point(bottomX , lowY);
                        }

                        else if (TempPt1.Y < TempPt2.Y)
                        {
                            var lowY = Math.Max(TempPt1.Y, TempPt2.Y);
                            var topX = Math.Min(TempPt1.X, TempPt2.X);
                            var bottomX = Math.Max(TempPt1.X, TempPt2.X);

                            line1Pt = new Point(topX, lowY);
                            line2Pt = new Point(bottomX, lowY);
                        }


                        else if (TempPt1.Y == TempPt2.Y)
                        {
                            line1Pt = new Point(TempPt1.X, TempPt1.Y);
                            line2Pt = new Point(TempPt2.X, TempPt2.Y);
                        }

                        // In every lower-branch case, the first point passed is the end with the
                        // smaller X. This is the reverse of the upper branch. LeaderLine1 gets the
                        // Y of the picked point at that X, and both leaders move down by
                        // _LeaderOffsetDistance.
                        if (TempPt1.X > TempPt2.X && TempPt1.Y > TempPt2.Y)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.X > TempPt2.X && TempPt1.Y < TempPt2.Y)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.X < TempPt2.X && TempPt1.Y > TempPt2.Y)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.X < TempPt2.X && TempPt1.Y < TempPt2.Y)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y == TempPt2.Y && TempPt1.X > TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line2Pt, line1Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                        }

                        else if (TempPt1.Y == TempPt2.Y && TempPt1.X < TempPt2.X)
                        {
                            dimensionLine = DrawDimensionLine(line1Pt, line2Pt, 1, this.DimUnits, null, null, length, 1, "AUTODIM");
                            dimensionLine.LeaderLine1.Y1 = TempPt1.Y + this._LeaderOffsetDistance;
                            dimensionLine.LeaderLine2.Y1 = TempPt2.Y + this._LeaderOffsetDistance;
                        }
                    }
                }

                // Same teardown as the other handlers, except that this handler is the one
                // detached from SitePlan2D.
                if (dimensionLine != null)
                {
                    this._ForcedLL = 0;
                    this.SitePlan2D.Children.Add(dimensionLine);

                    this.TempPt1 = new Point();
                    this.TempPt2 = new Point();
                    this.UtilityMsgTb.Text = string.Empty;
                    this.SitePlan2D.MouseLeftButtonDown -= SitePlan2D_HDim_MouseLeftButtonDown;
                    this.SitePlan2D.MouseDown += SitePlan2D_MouseDown;

                    RemoveTempLines();

                    this.X1Y1_2D.Text = string.Empty;
                    this.X2Y2_2D.Text = string.Empty;
                    this.CreateDimensionPromptsBtn.Content = string.Empty;
                    this.CreateDimButtonPressed = false;

                    if (_LineDimensionedMenuItem)
                    {
                        this.DrawingCanvasBtn.IsChecked = true;
                        this.DrawingCanvas.IsHitTestVisible = true;
                        this.SelectionToolBtn.IsChecked = true;
                        this._LineDimensionedMenuItem = false;

                    }
                }
            }
        }
        /// <summary>
        /// Snaps a point to drawing geometry when the snap switch is on, and otherwise returns it
        /// unchanged. Each DrawingCanvas child is asked in turn through GetSnapPoint. The first
        /// answer that differs from the input is used, so the result follows child order rather
        /// than being the nearest snap across all children.
        /// </summary>
        private Point GetClosestPoint(Point pt)
        {
            var clickPosition = pt;

            double snapRadius;
            // An unparsable radius becomes 0 through TryParse and is still passed to GetSnapPoint.
            double.TryParse(SnapRadiusTb.Text.Trim(), out snapRadius);

            // IsChecked is a nullable bool. Both false and null (indeterminate) skip snapping.
            if (SnapSwitch.IsChecked == true)
            {
                foreach (var item in DrawingCanvas.Children)
                {
                    var snapped = this.GetSnapPoint(item, snapRadius, pt);
                    if (snapped != pt)
                    {
                        clickPosition = snapped;
                        break;
                    }
                }

            }
            

            return clickPosition;
        }


        /// <summary>
        /// Reports whether any Component2D on SitePlan2D shows a visible Line tagged "DevMarkings"
        /// inside the Canvas that is its Content. Returns false when there are no components or no
        /// such lines.
        /// </summary>
        private bool DevMarkingsVisible()
        {
            bool devMarkingsVisible = false;
            foreach (var child in SitePlan2D.Children)
            {
                if (child is Component2D)
                {

                    var comp = child as Component2D;

                    var obj = comp.Content;
                    var canv = obj as Canvas;
                    foreach (var child2 in canv.Children)
                    {

                        // The tag is compared through ToString, so any tag object whose text is
                        // "DevMarkings" matches, not only a string.
                        if ((child2 is Line) && (child2 as Line).Tag != null && (child2 as Line).Tag.ToString() == "DevMarkings")
                        {
                            if ((child2 as Line).Visibility == Visibility.Visible)
                            {
                                devMarkingsVisible = true;
                                // break leaves only the inner loop. The outer loop goes on
                                // scanning the other components, but the result cannot change back
                                // to false.
                                break;
                            }
                        }

                    }
                }
            }

            return devMarkingsVisible;

        }


        #endregion Dimensions
    }
}
