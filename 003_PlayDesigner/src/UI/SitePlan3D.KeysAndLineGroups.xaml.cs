/*
 * Keyboard handling and the line-group commands for the site plan window's 2D drawing canvas.
 * Grid_KeyDown sends each key down one of three paths. When MainGrid has focus it only records
 * Shift and Ctrl. When DrawingCanvasBtn is checked, keys drive the drawing tools: cancelling
 * polygons and shapes, deleting, moving line end points with M, and toggling arc flags. Otherwise
 * keys capture dimension points and rotate components. The line handlers share LineDictionary,
 * whose keys take the form "X1,Y1|X2,Y2", with _LineGroup and the selection fields.
 * ConvertLineGroupToPolygonBtn_Click turns the collected lines into one Polygon.
 */
using HelixToolkit.Wpf;
using MathHelper;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.MiscData.Types;
using PlayDesigner.Models;
using PlayDesigner.Tools2D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the dimension tools; the non-canvas Escape path clears this flag together with
        /// the two aligned-dimension flags below.
        /// </summary>
        private bool CreateDimButtonPressed = false;

        private bool CreateAlignedHDimButtonPressed = false;

        private bool CreateAlignedVDimButtonPressed = false;

        /// <summary>
        /// The Escape paths make the tool at index 0 the current tool of SitePlan2D and set its
        /// cursor.
        /// </summary>
        private readonly Tool[] _tools;

        /// <summary>
        /// Dimension scratch points; the non-canvas Escape path resets both to the default Point.
        /// </summary>
        private Point TempPt1;

        private Point TempPt2;

        private bool _textMoveActive = false;

        /// <summary>
        /// Maps the text "X1,Y1|X2,Y2" to the Line with those end points. The Delete key rebuilds
        /// this text from a line's coordinates to find its entry, and the M key re-keys an entry
        /// after it moves an end point.
        /// </summary>
        private Dictionary<string, Line> LineDictionary = new Dictionary<string, Line>();

        /// <summary>
        /// Flipped by every Right Shift press in canvas mode, whatever tool is active.
        /// </summary>
        private bool _LargeArc = false;

        /// <summary>
        /// Flipped by Left Shift, but only while an arc or three-point arc is being built.
        /// </summary>
        private SweepDirection _SweepDir = SweepDirection.Counterclockwise;

        /// <summary>
        /// Used as the start and end cap of the Polygon built from the line group.
        /// </summary>
        private PenLineCap CurrentPenLineCap = PenLineCap.Round;

        /// <summary>
        /// The Escape path treats (0,0) as "no point yet": a polygon is closed only if both
        /// startPoint and endPoint differ from it.
        /// </summary>
        private Point startPoint = new Point();

        private Point endPoint = new Point();

        /// <summary>
        /// Number of polygon vertices placed so far, mirrored in PolyCountTb. Escape closes the
        /// polygon only when it is greater than 2.
        /// </summary>
        private int polycount = 0;

        /// <summary>
        /// True once the active tool has taken its first point. Escape uses it to decide whether
        /// there is work in progress to cancel.
        /// </summary>
        private bool startpressed = false;

        /// <summary>
        /// Marks the second point of a three-point arc, so Escape and Left Shift still act after
        /// startpressed.
        /// </summary>
        private bool secondPointSelected = false;

        /// <summary>
        /// Set by Left Shift and cleared by the two buttons that add all lines to the line group or
        /// clear it.
        /// </summary>
        private bool _LeftShiftDown = false;

        /// <summary>
        /// Cleared when the Delete key removes the selection.
        /// </summary>
        private bool _MoveObject = false;

        /// <summary>
        /// Vertices of the polygon being drawn. Escape clones them into the finished Polygon and
        /// then clears this collection for the next one.
        /// </summary>
        private PointCollection PolygonPoints = new PointCollection();

        private List<UIElement> _SelectedItems = new List<UIElement>();

        /// <summary>
        /// LineDictionary key of the line whose end point the first M press picked. The second M
        /// press reads it to know which entry to replace.
        /// </summary>
        private string _SelectedKey = string.Empty;

        /// <summary>
        /// The picked end point in Point.ToString form. The second M press splits it on commas to
        /// get its X and Y.
        /// </summary>
        private string _SelectedPoint = string.Empty;

        private Line _SelectedLine = null;

        /// <summary>
        /// False means the next M press picks an end point; true means the next press moves it.
        /// </summary>
        private bool M_Pressed = false;

        /// <summary>
        /// Lines collected for conversion into a Polygon. Lines are added one at a time or all
        /// together, and Delete also removes a line from here.
        /// </summary>
        private List<Line> _LineGroup = new List<Line>();

        public bool LeftShiftButtonPressed { get; set; } = false;

        public bool CTRLButtonPressed { get; set; } = false;

        #region 2D Tools

        /// <summary>
        /// After a Yes answer, removes from SitePlan2D every SketchCanvasItem whose Tag text is
        /// "AUTODIM". Other children are left in place.
        /// </summary>
        private void DeleteDimsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete All Dimensions in the Site Plan?", "Delete All Dimensions",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                DisableDrawingCanvasTools();
                // Matches are gathered first and removed in a second loop, because the Children
                // collection cannot change while it is being enumerated.
                List<SketchCanvasItem> itemsToRemove = new List<SketchCanvasItem>();
                foreach (var item in SitePlan2D.Children)
                {
                    if (item is SketchCanvasItem && (item as SketchCanvasItem).Tag.ToString() == "AUTODIM") itemsToRemove.Add(item as SketchCanvasItem);
                }
                foreach (var item in itemsToRemove)
                {
                    SitePlan2D.Children.Remove(item);
                }
            }
        }

        /// <summary>
        /// Emptying both end-point boxes returns the D-key capture to its first step, so the next D
        /// press fills X1Y1_2D again.
        /// </summary>
        private void ClearDimText()
        {
            X1Y1_2D.Text = string.Empty;
            X2Y2_2D.Text = string.Empty;
        }

        private void ClearDimTbsBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearDimText();
        }

        /// <summary>
        /// Point is a struct, so the parameters are copies and the caller's variables stay
        /// unchanged. For example, (1,2) and (3,4) come back as ((3,4),(1,2)).
        /// </summary>
        private (Point Pt1, Point Pt2) SwapPoints(Point Pt1, Point Pt2)
        {
            Point temp = Pt1;
            Pt1 = Pt2;
            Pt2 = temp;
            return (Pt1, Pt2);
        }

        /// <summary>
        /// The focus test comes first: MainGrid focus records modifiers only. Otherwise the
        /// DrawingCanvasBtn state chooses between the canvas tool keys and the dimension and
        /// rotation keys.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (MainGrid.IsFocused)
            {
                // Any exception raised while recording the modifier keys is ignored.
                try
                {
                    switch (e.Key)
                    {
                        case Key.LeftShift:
                            LeftShiftButtonPressed = true;
                            _LeftShiftDown = true;
                            break;
                        case Key.RightCtrl:
                        case Key.LeftCtrl:
                            CTRLButtonPressed = true;
                            break;
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (DrawingCanvasBtn.IsChecked == true)
                {
                    switch (e.Key)
                    {
                        // Escape first returns SitePlan2D to the tool at index 0 and then cancels
                        // whatever the checked tool was building.
                        case Key.Escape:
                            _textMoveActive = false;
                            SitePlan2D.CurrentTool = _tools[0];
                            SitePlan2D.CurrentTool.SetCursor(SitePlan2D);
                            if (PolygonToolBtn.IsChecked == true && startpressed)
                            {
                                // A polygon needs both points set and at least three vertices.
                                // Appending startPoint again makes the last vertex match the
                                // first, and a closing line tagged FINAL joins the last point back
                                // to the start.
                                if (startPoint != new Point(0, 0) && endPoint != new Point(0, 0) && polycount > 2)
                                {
                                    PolygonPoints.Add(new Point(startPoint.X, startPoint.Y));
                                    CreateLine(startPoint, endPoint, 1, 1, "FINAL", Brushes.DeepSkyBlue, DrawingCanvas, false);
                                    startpressed = false;
                                    startPoint = new Point(0, 0);
                                    endPoint = new Point(0, 0);
                                    Polygon poly = new Polygon
                                    {
                                        StrokeThickness = 1,
                                        Stroke = Brushes.Black,
                                        StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                        StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                        StrokeLineJoin = System.Windows.Media.PenLineJoin.Round,
                                        Fill = Brushes.Transparent,
                                        Tag = Guid.NewGuid()
                                    };
                                    // A clone is needed because PolygonPoints is cleared a few
                                    // lines below. Without it the new polygon would lose its
                                    // vertices.
                                    poly.Points = PolygonPoints.Clone();
                                    RemoveTempElements("TEMP");
                                    RemoveTempElements("FINAL");
                                    DrawingCanvas.Children.Add(poly);
                                    polycount = 0;
                                    // polycount was just set to 0, so this always empties the
                                    // counter box.
                                    PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                                    PolygonPoints.Clear();
                                }
                                else
                                {
                                    // Too few vertices or an unset point: the partial polygon is
                                    // discarded and no Polygon is added.
                                    startpressed = false;
                                    startPoint = new Point(0, 0);
                                    endPoint = new Point(0, 0);
                                    PolygonPoints.Clear();
                                    polycount = 0;
                                    PolyCountTb.Text = "";
                                }
                                RemoveTempElements("TEMP");
                                ActiveToolInstructionsTb.Text = string.Empty;
                            }
                            if (PolygonToolBtn.IsChecked == true && startpressed)
                                startpressed = false;

                            if (SelectionToolBtn.IsChecked == true)
                            {
                                UnSelectAllDrawingCanvasItems();
                            }
                            // && binds tighter than ||, so a checked Line tool is reset even with
                            // no point taken. The Arc tool is reset only after its start point,
                            // and the three-point Arc after its first or second point.
                            if ((LineToolBtn.IsChecked == true || ArcToolBtn.IsChecked == true && startpressed) ||
                                (Arc3ToolBtn.IsChecked == true && (startpressed || secondPointSelected)))
                            {
                                startpressed = false;
                                secondPointSelected = false;
                                RemoveTempElements("TEMP");
                                UtilityMsgTb.Text = string.Empty;
                                ActiveToolInstructionsTb.Text = string.Empty;
                            }
                            // Rectangle and ellipse drawing is cancelled only once its first
                            // corner or centre has been taken.
                            if ((RectangleToolBtn.IsChecked == true || EllipseToolBtn.IsChecked == true) && startpressed)
                            {
                                startpressed = false;
                                RemoveTempElements("TEMP");
                                UtilityMsgTb.Text = string.Empty;
                                ActiveToolInstructionsTb.Text = string.Empty;
                            }
                            break;

                        case Key.Delete:
                            // Each selected Line's key is rebuilt in the same "X1,Y1|X2,Y2" form
                            // used for LineDictionary. For example, a line from (10,20) to (30,40)
                            // gives "10,20|30,40". The matching entry is dropped, along with any
                            // line-group membership, before the element leaves the canvas.
                            // Elements that are not lines are just removed.
                            foreach (var item in _SelectedItems)
                            {
                                if (item is Line)
                                {
                                    var lineitem = item as Line;
                                    string key = string.Format("{0},{1}|{2},{3}", lineitem.X1, lineitem.Y1, lineitem.X2, lineitem.Y2);
                                    if (LineDictionary.ContainsKey(key)) LineDictionary.Remove(key);
                                    if (_LineGroup.Contains(lineitem)) _LineGroup.Remove(lineitem);
                                }
                                DrawingCanvas.Children.Remove(item);
                            }
                            _MoveObject = false;
                            UnSelectAllDrawingCanvasItems();
                            break;

                        case Key.LeftShift:
                            LeftShiftButtonPressed = true;
                            _LeftShiftDown = true;
                            // Each Left Shift press during arc construction flips the sweep
                            // direction, so pressing it twice restores the original direction.
                            if ((ArcToolBtn.IsChecked == true || Arc3ToolBtn.IsChecked == true) && (startpressed || secondPointSelected))
                            {
                                if (_SweepDir == SweepDirection.Clockwise) _SweepDir = SweepDirection.Counterclockwise;
                                else _SweepDir = SweepDirection.Clockwise;
                            }
                            break;

                        case Key.RightShift:
                            _LargeArc = !_LargeArc;
                            break;

                        case Key.B: // CLEAR THE POINT SELECTION 'B'
                            ClearSelectedPoint();
                            break;

                        // M works in two presses. The first press picks the line end point nearest
                        // the crosshairs and marks it. The second press moves that end to the
                        // current crosshair position, snapping it if snapping is on.
                        case Key.M:   // MOVE A LINE END POINT
                            if (!M_Pressed)
                            {
                                M_Pressed = true;
                                // GET THE SELECTED POINT CLOSEST TO THE CROSSHAIRS
                                Point closestPoint = new Point();
                                double SnapRadius = 0;
                                // If SnapRadiusTb does not parse, the radius stays 0, so only an
                                // exact coordinate match counts as a hit.
                                double.TryParse(SnapRadiusTb.Text.Trim(), out SnapRadius);
                                var lines = DrawingCanvas.Children.Cast<UIElement>().Where(child => child is Line)
                                    .Select(child => child as Line);
                                foreach (var line in lines)
                                {
                                    // The crosshair position is read from the Tag of XPos and
                                    // YPos, and an axis with no Tag counts as 0.
                                    double MouseX = XPos.Tag != null ? Convert.ToDouble(XPos.Tag.ToString()) : 0;
                                    double MouseY = YPos.Tag != null ? Convert.ToDouble(YPos.Tag.ToString()) : 0;
                                    // closestPoint is reset to the mouse position for every line.
                                    // A later line whose test matches a key can therefore replace
                                    // the selection made by an earlier one.
                                    closestPoint = new Point(MouseX, MouseY);
                                    // Hit test against a square of half-width SnapRadius around
                                    // each end. For example, with a radius of 5 and the mouse at
                                    // (102,48), the end (100,50) hits, since 95≤102≤105 and
                                    // 45≤48≤55. The first end is compared exactly; the second end
                                    // is compared after rounding to whole numbers.
                                    if (closestPoint.X >= (line.X1 - SnapRadius) && closestPoint.X <= (line.X1 + SnapRadius) &&
                                        closestPoint.Y >= (line.Y1 - SnapRadius) && closestPoint.Y <= (line.Y1 + SnapRadius))
                                    {
                                        closestPoint = new Point(line.X1, line.Y1);
                                    }
                                    else if (closestPoint.X >= (Math.Round(line.X2, 0) - SnapRadius) && closestPoint.X <= (Math.Round(line.X2, 0) + SnapRadius) &&
                                        closestPoint.Y >= (Math.Round(line.Y2, 0) - SnapRadius) && closestPoint.Y <= (Math.Round(line.Y2, 0) + SnapRadius))
                                    {
                                        closestPoint = new Point(line.X2, line.Y2);
                                    }
                                    foreach (string key in LineDictionary.Keys)
                                    {
                                        // Each end point in the key is compared in full with
                                        // Point.ToString(), and the first key in enumeration
                                        // order wins.
                                        if (key.Split('|').Contains(closestPoint.ToString()))
                                        {
                                            _SelectedKey = key;
                                            _SelectedPoint = closestPoint.ToString();
                                            _SelectedLine = LineDictionary[_SelectedKey];
                                            SelectDrawingCanvasElement(Brushes.DeepSkyBlue, _SelectedLine, true);
                                            break;
                                        }
                                    }
                                }
                                // A selection was found: a zero-length TEMP line is drawn at the
                                // point GetSnapPoint returns, to mark the picked end. With no
                                // selection, every mark is cleared.
                                if (_SelectedPoint != string.Empty && _SelectedLine != null)
                                {
                                    var p = GetSnapPoint(_SelectedLine, SnapRadius, closestPoint);
                                    CreateLine(p, p, 0.5, 4, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                                }
                                else
                                {
                                    UnSelectAllDrawingCanvasItems();
                                    RemoveTempElements("TEMP");
                                    ClearSelectedPoint();
                                }
                            }
                            else if (M_Pressed && _SelectedKey != string.Empty && _SelectedPoint != string.Empty && _SelectedLine != new Line())
                            {
                                Line newLine = new Line();
                                Point movedPoint = new Point();
                                double X = XPos.Tag != null ? Convert.ToDouble(XPos.Tag.ToString()) : 0;
                                double Y = YPos.Tag != null ? Convert.ToDouble(YPos.Tag.ToString()) : 0;
                                movedPoint = new Point(X, Y);
                                double SnapRadius = 0;
                                double.TryParse(SnapRadiusTb.Text.Trim(), out SnapRadius);

                                // The replacement copies the stroke, caps, opacity, margin and tag
                                // of the selected line. It is a new object, so other references to
                                // the old line, such as an entry in _LineGroup, still point at the
                                // one removed below.
                                newLine = new Line
                                {
                                    X1 = _SelectedLine.X1,
                                    Y1 = _SelectedLine.Y1,
                                    X2 = _SelectedLine.X2,
                                    Y2 = _SelectedLine.Y2,
                                    Stroke = _SelectedLine.Stroke,
                                    StrokeThickness = _SelectedLine.StrokeThickness,
                                    StrokeStartLineCap = _SelectedLine.StrokeStartLineCap,
                                    StrokeEndLineCap = _SelectedLine.StrokeEndLineCap,
                                    Opacity = _SelectedLine.Opacity,
                                    Margin = _SelectedLine.Margin,
                                    IsHitTestVisible = true,
                                    Tag = _SelectedLine.Tag
                                };
                                string Pts = string.Empty;
                                foreach (var key in LineDictionary)
                                {
                                    // Contains is a substring test, so the selected key matches
                                    // itself. The four numbers are then parsed back out of the
                                    // "X1,Y1|X2,Y2" text.
                                    if (key.Key.Contains(_SelectedKey))
                                    {
                                        var strs = _SelectedKey.Split('|').ToList();
                                        if (strs.Count == 2)
                                        {
                                            var strs1 = strs[0].Split(',').ToList();
                                            var strs2 = strs[1].Split(',').ToList();
                                            double Ax1 = Convert.ToDouble(strs1[0].Trim());
                                            double Ay1 = Convert.ToDouble(strs1[1].Trim());
                                            double Ax2 = Convert.ToDouble(strs2[0].Trim());
                                            double Ay2 = Convert.ToDouble(strs2[1].Trim());
                                            var SelectedStrs = _SelectedPoint.Split(',').ToList();
                                            double SPx = Convert.ToDouble(SelectedStrs[0].Trim());
                                            double SPy = Convert.ToDouble(SelectedStrs[1].Trim());
                                            // THE LINE POINT TO MOVE
                                            double X1 = Ax1;
                                            double Y1 = Ay1;
                                            double X2 = Ax2;
                                            double Y2 = Ay2;
                                            Console.WriteLine($"X1({X1}),Y1({Y1})");
                                            Console.WriteLine($"X2({X2}),Y2({Y2})");
                                            Console.WriteLine($"SX2({SPx}),SY2({SPy})");
                                            // The picked point is compared with each parsed end
                                            // using the same square test as the first press. Only
                                            // the end that contains it is replaced with the
                                            // crosshair position. If neither end matches, the line
                                            // keeps its coordinates.
                                            if (SPx >= (X1 - SnapRadius) && SPx <= (X1 + SnapRadius) && SPy >= (Y1 - SnapRadius) && SPy <= (Y1 + SnapRadius))
                                            {
                                                Console.WriteLine($"{SPx} >= {X1} - {SnapRadius} [{X1 - SnapRadius}] && {SPx} <= {X1} + {SnapRadius} [{X1 + SnapRadius}]");
                                                Console.WriteLine($"{SPy} >= {Y1} - {SnapRadius} [{Y1 - SnapRadius}] && {SPy} <= {Y1} + {SnapRadius} [{Y1 + SnapRadius}]");
                                                Console.WriteLine("****** [X1,Y1] ******");
                                                newLine.X1 = movedPoint.X;
                                                newLine.Y1 = movedPoint.Y;
                                                // IF SNAP IS ON SET TO CLOSEST POINT ON LINE
                                                if (SnapSwitch.IsChecked == true)
                                                {
                                                    // With snapping on, the end goes to the point
                                                    // FindClosestLinePoint returns when that result is
                                                    // not null. Otherwise it stays at the raw crosshair
                                                    // position.
                                                    var lpt = FindClosestLinePoint(movedPoint, SnapRadius, DrawingCanvas);
                                                    if (lpt != null)
                                                    {
                                                        newLine.X1 = lpt.Value.X;
                                                        newLine.Y1 = lpt.Value.Y;
                                                    }
                                                }
                                            }
                                            else if (SPx >= (X2 - SnapRadius) && SPx <= (X2 + SnapRadius) && SPy >= (Y2 - SnapRadius) && SPy <= (Y2 + SnapRadius))
                                            {
                                                Console.WriteLine($"{SPx} >= {X2} - {SnapRadius} [{X2 - SnapRadius}] && {SPx} <= {X2} + {SnapRadius} [{X2 + SnapRadius}]");
                                                Console.WriteLine($"{SPy} >= {Y2} - {SnapRadius} [{Y2 - SnapRadius}] && {SPy} <= {Y2} + {SnapRadius} [{Y2 + SnapRadius}]");
                                                Console.WriteLine("****** [X2,Y2] ******");
                                                newLine.X2 = movedPoint.X;
                                                newLine.Y2 = movedPoint.Y;
                                                // IF SNAP IS ON SET TO CLOSEST POINT ON LINE
                                                if (SnapSwitch.IsChecked == true)
                                                {
                                                    var lpt = FindClosestLinePoint(movedPoint, SnapRadius, DrawingCanvas);
                                                    if (lpt != null)
                                                    {
                                                        newLine.X2 = lpt.Value.X;
                                                        newLine.Y2 = lpt.Value.Y;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // DO NOTHING
                                            }
                                            Point p1 = new Point(newLine.X1, newLine.Y1);
                                            Point p2 = new Point(newLine.X2, newLine.Y2);
                                            // The new key is built from Point.ToString of both
                                            // ends, the same form the first M press compares
                                            // against.
                                            Pts = string.Format("{0}|{1}", p1, p2);
                                        }
                                    }
                                }
                                // Pts stays empty unless some key contained the selected key; in
                                // that case nothing is replaced. Removing the old entry before
                                // adding the new key keeps Add from failing when neither end moved
                                // and the key is unchanged.
                                if (Pts != string.Empty)
                                {
                                    DrawingCanvas.Children.Remove(_SelectedLine);
                                    LineDictionary.Remove(_SelectedKey);
                                    LineDictionary.Add(Pts, newLine);
                                    DrawingCanvas.Children.Add(newLine);
                                    RemoveTempElements("TEMP");
                                    DrawingCanvas.UpdateLayout();
                                    this.UpdateLayout();
                                    ClearSelectedPoint();
                                }
                            }
                            else
                            {
                                // Any other M state simply clears the point selection, the
                                // highlights and the temporary marks.
                                ClearSelectedPoint();
                                UnSelectAllDrawingCanvasItems();
                                RemoveTempElements("TEMP");
                            }
                            break;

                        case Key.V: // SHOW VERTEX MARKS ON THE SELECTED LINE OR ALL LINES
                            ShowVertexMarksForLines();
                            break;
                    }
                }
                else
                {
                    switch (e.Key)
                    {
                        // Outside canvas mode, D captures the crosshair as a dimension end point,
                        // first into X1Y1_2D and then into X2Y2_2D.
                        case Key.D:                          
                            if (DimensionExp.IsExpanded != true)
                            {
                                DimensionExp.IsExpanded = true;
                            }
                            // Capture is skipped while any coordinate box has focus, so typing a
                            // "d" or "c" into a box does not overwrite it.
                            if(X1Y1_2D.IsFocused == false && X2Y2_2D.IsFocused == false && XY_2D.IsFocused == false)
                            {
                                double x;
                                // Here the position comes from the Content of XPos and YPos, not
                                // their Tag, and unparsable text gives 0.
                                double.TryParse(XPos.Content.ToString(), out x);
                                double y;
                                double.TryParse(YPos.Content.ToString(), out y);
                                Point Pt = new Point(x, y);
                                if (SnapSwitch.IsChecked == true)
                                {
                                    double SnapRadius = 0;
                                    double.TryParse(SnapRadiusTb.Text.Trim(), out SnapRadius);
                                    // Each child's snap result is passed on to the next call, so
                                    // every element on the canvas gets a chance to move the point.
                                    foreach (var child in DrawingCanvas.Children)
                                    {
                                        Pt = GetSnapPoint(child, SnapRadius, Pt);
                                    }
                                }
                                // Coordinates are rounded to whole numbers, so (12.6, 7.4) is
                                // written as "13,7". When X1Y1_2D is empty but X2Y2_2D is filled,
                                // none of these branches runs and nothing is written.
                                if (X1Y1_2D.Text == string.Empty && X2Y2_2D.Text == string.Empty)
                                {
                                    string s1 = Math.Round(Pt.X, 0).ToString();
                                    string s2 = Math.Round(Pt.Y, 0).ToString();
                                    X1Y1_2D.Text = string.Format("{0},{1}", s1, s2);
                                }
                                else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text == string.Empty)
                                {
                                    string s1 = Math.Round(Pt.X, 0).ToString();
                                    string s2 = Math.Round(Pt.Y, 0).ToString();
                                    X2Y2_2D.Text = string.Format("{0},{1}", s1, s2);
                                }
                                else if (X1Y1_2D.Text != string.Empty && X2Y2_2D.Text != string.Empty)
                                {
                                    // With both ends filled, a new D press starts over: the second
                                    // end is cleared and the first end is overwritten with the new
                                    // point.
                                    X2Y2_2D.Text = string.Empty;
                                    X2Y2_2D.Text = string.Empty;
                                    string s1 = Math.Round(Pt.X, 0).ToString();
                                    string s2 = Math.Round(Pt.Y, 0).ToString();
                                    X1Y1_2D.Text = string.Format("{0},{1}", s1, s2);
                                }
                            }                            
                            break;
                        // C writes the snapped crosshair position to XY_2D without rounding.
                        case Key.C:
                            if (X1Y1_2D.IsFocused == false && X2Y2_2D.IsFocused == false && XY_2D.IsFocused == false)
                            {
                                double x;
                                double.TryParse(XPos.Content.ToString(), out x);
                                double y;
                                double.TryParse(YPos.Content.ToString(), out y);
                                Point Pt = new Point(x, y);
                                if (SnapSwitch.IsChecked == true)
                                {
                                    double SnapRadius = 0;
                                    double.TryParse(SnapRadiusTb.Text.Trim(), out SnapRadius);
                                    foreach (var child in DrawingCanvas.Children)
                                    {
                                        Pt = GetSnapPoint(child, SnapRadius, Pt);
                                    }
                                }
                                XY_2D.Text = string.Format("{0},{1}", Pt.X, Pt.Y);                               
                            }                                                      
                            break;
                        // Escape leaves the dimension tools: it clears the captured end points and
                        // all three dimension flags, and detaches their mouse handlers.
                        case Key.Escape:
                            _textMoveActive = false;
                            SitePlan2D.CurrentTool = _tools[0];
                            SitePlan2D.CurrentTool.SetCursor(SitePlan2D);
                            X1Y1_2D.Text = string.Empty;
                            X2Y2_2D.Text = string.Empty;
                            TempPt1 = new Point();
                            TempPt2 = new Point();
                            CreateDimensionPromptsBtn.Content = string.Empty;
                            CreateAlignedHDimButtonPressed = false;
                            CreateAlignedVDimButtonPressed = false;
                            CreateDimButtonPressed = false;
                            // Removing a handler that was never attached does nothing. Removing
                            // all of them and then adding SitePlan2D_MouseDown once leaves exactly
                            // one subscription, provided there was at most one before.
                            SitePlan2D.MouseDown -= SitePlan2D_MouseDown;
                            SitePlan2D.MouseLeftButtonDown -= SitePlan2D_MouseLeftButtonDown;
                            SitePlan2D.MouseLeftButtonDown -= SitePlan2D_HDim_MouseLeftButtonDown;
                            SitePlan2D.MouseLeftButtonDown -= SitePlan2D_VDim_MouseLeftButtonDown;
                            SitePlan2D.MouseDown += SitePlan2D_MouseDown;
                            RemoveLines("TEMP");
                            break;
                        case Key.LeftShift:
                            LeftShiftButtonPressed = true;
                            _LeftShiftDown = true;
                            break;
                        // The comma and period keys rotate the selected components left and right.
                        case Key.OemComma:
                            List<Component2D> lc = GetSelectedComponents();
                            RotateComponentsByDirection("Left", lc);
                            break;
                        case Key.OemPeriod:
                            List<Component2D> rc = GetSelectedComponents();
                            RotateComponentsByDirection("Right", rc);
                            break;                        
                    }
                }
            }
        }

        /// <summary>
        /// After a Yes answer, the group is emptied but its lines stay on the canvas. The Left
        /// Shift flag is cleared as well.
        /// </summary>
        private void RemoveAllLinesFromLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Clear the LineGroup of all Lines?", "Clear LineGroup",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _LineGroup.Clear();
                _LeftShiftDown = false;
            }
        }

        private void RemoveLineFromLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the selection is exactly one Line. Any other selection leaves the
            // group unchanged.
            if (_SelectedItems.Count == 1 && _SelectedItems.First() is Line)
            {
                var line = _SelectedItems.First() as Line;
                if (_LineGroup.Contains(line)) _LineGroup.Remove(line);
            }
        }

        private void ShowAllLinesInLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowLinesInLineGroup(true, true);          
        }

        /// <summary>
        /// linecount counts every Line on the canvas, while count counts only those newly added.
        /// With 5 lines of which 3 are already grouped, the message reports 2. When every line is
        /// already grouped, it reports 0 rather than the "none exist" message.
        /// </summary>
        private void AddAllLinesToLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Add all Lines in DrawingCanvas to LineGroup?", "Add All Lines",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                int count = 0;
                int linecount = 0;
                foreach (var child in DrawingCanvas.Children)
                {
                    if (child is Line) linecount++;
                    if (child is Line && !_LineGroup.Contains(child as Line))
                    {
                        _LineGroup.Add(child as Line);
                        count++;
                    }
                }
                if (linecount == 0 && count == 0)
                {
                    MessageBox.Show("No Lines could be added because none exist in the Site Plan Drawing Canvas.", "No Lines Added");
                }
                else
                {
                    MessageBox.Show($"{count} Lines were added to the Line Group", "Lines Added");
                }
                _LeftShiftDown = false;
            }
        }

        private void AddLineToLineGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only a single selected Line is added, and the Contains check stops it from being
            // added twice.
            if (_SelectedItems.Count == 1 && _SelectedItems.First() is Line)
            {
                var line = _SelectedItems.First() as Line;
                if (_LineGroup.Contains(line) == false)
                {
                    _LineGroup.Add(line);
                }
            }
        }

        /// <summary>
        /// Converts the line group into one closed Polygon. An empty group does nothing. The user
        /// confirms twice: once to build the polygon and once to delete the source lines.
        /// </summary>
        private void ConvertLineGroupToPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            UnSelectAllDrawingCanvasItems();
            RemoveTempElements("TEMP");
            RemoveTempElements("FINAL");
            if (_LineGroup.Count > 0)
            {
                List<(double, double, double, double)> dupLines = new List<(double, double, double, double)>();
                foreach (var line in _LineGroup)
                {
                    double X1 = line.X1;
                    double Y1 = line.Y1;
                    double X2 = line.X2;
                    double Y2 = line.Y2;
                    // NoDecimal is always true, so coordinates are always rounded. Math.Round
                    // rounds halves to even: (10.4, 20.6, 30.5, 40) becomes (10, 21, 30, 40).
                    bool NoDecimal = true;
                    if(NoDecimal) // CONVERTS TO INT
                    {
                        X1 = Math.Round(line.X1, 0);
                        Y1 = Math.Round(line.Y1, 0);
                        X2 = Math.Round(line.X2, 0);
                        Y2 = Math.Round(line.Y2, 0);
                    }
                    (double, double, double, double) lineVal = (X1, Y1, X2, Y2);
                    dupLines.Add(lineVal);
                }
                ShowLinesInLineGroup(false, false);
                MessageBoxResult result = MessageBox.Show("Create a new Polygon from the selected lines?", "Create Polygon",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // The rounded coordinates go to GetUnattachedLines4, and Item1 of its result
                    // is the set that canvas lines are compared against below.
                    var uals = GetUnattachedLines4(dupLines);
                    var uaLines = uals.Item1;
                    var uLines = uals.Item2;
                    List<Line> removeLines = new List<Line>();
                    foreach (var item in DrawingCanvas.Children)
                    {
                        if (item is Line)
                        {
                            var line = item as Line;
                            var (X1, Y1, X2, Y2) = (line.X1, line.Y1, line.X2, line.Y2);
                            (double, double, double, double) lineVal = (X1, Y1, X2, Y2);
                            // Canvas lines are compared by their exact coordinates. The entries in
                            // uaLines were built from rounded values, so a line with fractional
                            // end points never matches one. Every group line that is not found in
                            // uaLines is recoloured and queued for removal. Lines outside the
                            // group are left alone.
                            if (_LineGroup.Contains(line) && uaLines.Contains(lineVal) == false)
                            {
                                line.Stroke = Brushes.DeepSkyBlue;
                                removeLines.Add(line);
                            }
                        }
                    }
                    // _LineGroup has at least one line here, so First() supplies the stroke
                    // thickness of the new polygon.
                    Polygon poly = new Polygon
                    {
                        Stroke = Brushes.Black,
                        StrokeThickness = _LineGroup.First().StrokeThickness,
                        Fill = Brushes.Transparent,
                        StrokeStartLineCap = CurrentPenLineCap,
                        StrokeEndLineCap = CurrentPenLineCap,
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    // SortLines returns the ordered points and a list of lines. A non-empty list
                    // aborts the conversion: those lines are highlighted red and the polygon is
                    // never added.
                    var sortedLines = SortLines(_LineGroup);
                    var polygonPoints = sortedLines.Item1;
                    if (sortedLines.Item2 != null && sortedLines.Item2.Count > 0)
                    {
                        UnSelectAllDrawingCanvasItems();
                        foreach (var item in sortedLines.Item2)
                        {
                            SelectDrawingCanvasElement(Brushes.Red, item, true);
                        }
                        DrawingCanvas.UpdateLayout();
                        MessageBox.Show("Cannot convert the selected Lines to a Polygon because some of the lines are not connected.", "Convert to Polygon Failed");
                    }
                    else
                    {
                        // A null point collection is also treated as unconnected lines, so no
                        // polygon is added.
                        if (polygonPoints != null)
                        {
                            poly.Points = polygonPoints;
                            // A new Guid tag is given to each polygon, as in the Escape path that
                            // closes a drawn polygon.
                            poly.Tag = Guid.NewGuid();
                            DrawingCanvas.Children.Add(poly);
                            MessageBoxResult result2 = MessageBox.Show("Remove the lines used to create the new Polygon?", "Remove Lines",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);
                            if (result2 == MessageBoxResult.Yes)
                            {
                                // Only the lines queued in removeLines are removed from the
                                // canvas, and then the group is emptied. If the user answers No,
                                // the polygon stays and the group is kept.
                                foreach (var line in removeLines)
                                {
                                    DrawingCanvas.Children.Remove(line);
                                }
                                _LineGroup.Clear();
                            }
                        }
                        else
                        {
                            MessageBox.Show("Cannot convert the selected Lines to a Polygon because some of the lines are not connected.", "Convert to Polygon Failed");
                        }

                    }
                }
                else
                {
                    // The first prompt was declined, so the preview is undone: temporary lines and
                    // elements are removed and the selection is cleared.
                    RemoveTempLines();
                    RemoveTempElements("TEMP");
                    UnSelectAllDrawingCanvasItems();
                }
            }
        }

        #endregion
    }
}
