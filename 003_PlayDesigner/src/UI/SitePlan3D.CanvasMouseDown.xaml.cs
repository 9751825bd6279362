/*
 * Handles clicks on the drawing canvas of the site plan window and dispatches on the text of
 * ActiveToolTb to the arc, three-point arc, line, rectangle, ellipse, polygon, select, measure and
 * move tools. Each tool works as a small multi-click state machine. Fields such as startpressed,
 * secondPointSelected, _MoveObject, start and endPoint carry progress from one click to the next.
 * Preview and guide shapes are tagged "TEMP" or "FINAL" and are cleared through RemoveTempElements
 * before new shapes are added or a selection is made. The mouse-up handler only clears the _panDC
 * flag, and GetSweepDirection maps the relative position of two points to an arc sweep direction.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using SQLTables;
using StringHelper;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        //-------------------------------------------------------------------------------------------------------------
        #region Event: DrawingCanvas_MouseDown
        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any exception is written to the console and swallowed. Flags already changed earlier
            // in the same click stay changed, so a tool can be left partway through its click
            // sequence.
            try
            {
                // Only a plain left click (right and middle released) drives the tools, and a
                // plain right click is handled below. Chorded clicks with several buttons down
                // match neither branch and do nothing.
                if (e.LeftButton == MouseButtonState.Pressed
                    && e.RightButton == MouseButtonState.Released
                    && e.MiddleButton == MouseButtonState.Released)
                {


                    // When the text box is empty or not a number, TryParse leaves snapRadius at 0.
                    // Only the Measure tool reads this value.
                    double snapRadius = 0;
                    double.TryParse(SnapRadiusTb.Text.Trim(), out snapRadius);

                    // The arc tool takes two clicks: the first stores the start point, and the
                    // second builds the arc from start to the clicked point.
                    if (ActiveToolTb.Text == "Arc")
                    {
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Shift to Invert, Esc to Cancel)";
                            // Positions are taken relative to the canvas and passed through
                            // GetClosestPoint. The result is kept in start, and a separate copy is
                            // kept in startPoint.
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);
                            startPoint = new Point(start.X, start.Y);

                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "";
                            RemoveTempElements("TEMP");
                            Point second = e.GetPosition(DrawingCanvas);
                            second = GetClosestPoint(second);

                            // The arc size is the absolute X and Y distance between the two
                            // points, rounded to whole units. For example, start (10,40) and
                            // second (70,20) give deltaX 60 and deltaY 20, so the size is 60x20.
                            double deltaX = 0;
                            if (start.X > second.X)
                                deltaX = Math.Round(start.X - second.X, 0);
                            else
                                deltaX = Math.Round(second.X - start.X, 0);

                            double deltaY = 0;

                            if (start.Y > second.Y)
                                deltaY = Math.Round(start.Y - second.Y, 0);
                            else
                                deltaY = Math.Round(second.Y - start.Y, 0);

                            Size size = new Size(deltaX, deltaY);

                            UtilityMsgTb.Text = string.Empty;
                            // The current _LargeArc and _SweepDir values at the time of the second
                            // click decide which of the possible arcs through the two points is
                            // drawn.
                            Path arc = CreateArcSegment("ARC", start, second,
                                                        1, 0, size, _LargeArc, _SweepDir,
                                                        System.Windows.Media.Brushes.Black);

                            // endPoint is reset and startpressed is cleared so the next click
                            // begins a new arc rather than extending this one.
                            endPoint = new Point();

                            startpressed = false;
                            DrawingCanvas.Children.Add(arc);

                        }
                    }
                    else if (ActiveToolTb.Text == "Arc3")
                    {

                        // The three-point arc uses two flags in turn. startpressed marks that Pt1
                        // is taken, and secondPointSelected marks that Pt2 is taken, so the third
                        // click falls into the final else.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);
                            startPoint = new Point(start.X, start.Y);

                            startpressed = true;

                        }
                        else if (!secondPointSelected)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt3";

                            secondPoint = e.GetPosition(DrawingCanvas);
                            secondPoint = GetClosestPoint(secondPoint);
                            secondPointSelected = true;

                        }
                        else
                        {
                            Point third = e.GetPosition(DrawingCanvas);
                            third = GetClosestPoint(third);

                            // The current _SweepDir is copied into Arc2SweepDir just before the
                            // three-point arc is built.
                            Arc2SweepDir = _SweepDir;

                            Brush brush = System.Windows.Media.Brushes.Black;
                            Path arc = CreateThreePointArc("ARC", start, secondPoint, third, 1, brush);
                            DrawingCanvas.Children.Add(arc);

                            // Both flags are reset and the prompt returns to Pt1, so the tool is
                            // ready for a fresh arc. Preview elements are removed only after the
                            // finished arc is on the canvas.
                            startpressed = false;
                            secondPointSelected = false;
                            endPoint = new Point();
                            ActiveToolInstructionsTb.Text = "Select Pt1";
                            RemoveTempElements("TEMP");

                        }

                    }
                    else if (ActiveToolTb.Text == "Line")
                    {
                        // The line tool takes two clicks. After the second click it is immediately
                        // ready for another line, as the prompt says.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);
                            startPoint = new Point(start.X, start.Y);

                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            RemoveTempElements("TEMP");
                            Point end = e.GetPosition(DrawingCanvas);
                            end = GetClosestPoint(end);

                            System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                            // A positive _LineLength selects the CreateLine overload that takes a
                            // length. _LineLength is then zeroed, so a preset length applies to
                            // exactly one line.
                            if (_LineLength > 0)
                            {
                                line = CreateLine(start, end, _LineLength, 1, 1, "LINE", System.Windows.Media.Brushes.Black);
                                _LineLength = 0;
                            }
                            else
                                line = CreateLine(start, end, 1, 1, "LINE", System.Windows.Media.Brushes.Black);

                            // The dictionary key joins both endpoints. For example, start (10,20)
                            // and end (30,40) give "10,20|30,40"; the same line drawn in the other
                            // direction gives a different key.
                            string p1 = string.Format("{0},{1}", start.X, start.Y);
                            string p2 = string.Format("{0},{1}", end.X, end.Y);
                            string dictionaryItemName = string.Format("{0}|{1}", p1, p2);
                            
                            // When the key already exists, the new line is still added to the
                            // canvas, but the dictionary keeps the earlier Line object under that
                            // key.
                            if (!LineDictionary.ContainsKey(dictionaryItemName))
                                LineDictionary.Add(dictionaryItemName, line);
                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(line);
                        }
                    }
                    else if (ActiveToolTb.Text == "Rectangle")
                    {
                        // The rectangle tool either takes two corner clicks, or a single click
                        // when a preset width or height has been set.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            // Two-click mode is used only when both presets are zero. If either
                            // one is nonzero, the preset path runs, and a zero in the other
                            // dimension is used as is.
                            if (_RectangleWidth == 0 && _RectangleHeight == 0)
                            {
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);
                                startPoint = new Point(start.X, start.Y);

                                startpressed = true;
                            }
                            else
                            {
                                // In the preset path both the start corner and the computed
                                // opposite corner go through GetClosestPoint.
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);
                                startPoint = new Point(start.X, start.Y);

                                startpressed = true;
                                RemoveTempElements("TEMP");
                                // The opposite corner is the start offset by the presets. For
                                // example, start (100,100) with width 50 and height 30 gives
                                // (150,130) before GetClosestPoint.
                                Point end = new Point(start.X + _RectangleWidth, start.Y + _RectangleHeight);
                                end = GetClosestPoint(end);
                                Polygon rectangle = CreateRectangle(start, end, 1, 1, "RECTANGLE", System.Windows.Media.Brushes.Black, true);

                                endPoint = new Point();

                                startpressed = false;
                                DrawingCanvas.Children.Add(rectangle);

                                // The presets are cleared after use, so the next rectangle goes
                                // back to two-click mode unless new values are set.
                                _RectangleWidth = 0;
                                _RectangleHeight = 0;
                            }
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            RemoveTempElements("TEMP");
                            Point end = e.GetPosition(DrawingCanvas);
                            end = GetClosestPoint(end);

                            // In two-click mode, the first and second clicks give opposite
                            // corners, in whatever order the user picks them.
                            Polygon rectangle = CreateRectangle(start, end, 1, 1, "RECTANGLE", System.Windows.Media.Brushes.Black, true);
                            endPoint = new Point();

                            startpressed = false;
                            DrawingCanvas.Children.Add(rectangle);
                        }
                    }
                    else if (ActiveToolTb.Text == "Ellipse")
                    {
                        // The ellipse tool follows the same rules as the rectangle tool, using
                        // _EllipseWidth and _EllipseHeight as the one-shot preset size.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            if (_EllipseWidth == 0 && _EllipseHeight == 0)
                            {
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);
                                startPoint = new Point(start.X, start.Y);

                                startpressed = true;
                            }
                            else
                            {
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);
                                startPoint = new Point(start.X, start.Y);

                                startpressed = true;
                                RemoveTempElements("TEMP");
                                // The end corner is start plus the preset size. For example, start
                                // (40,60) with width 20 and height 10 gives (60,70) before
                                // snapping.
                                Point end = new Point(start.X + _EllipseWidth, start.Y + _EllipseHeight);      
                                end = GetClosestPoint(end);

                                Ellipse ellipse = CreateEllipse(start, end, 1, 1, "ELLIPSE", System.Windows.Media.Brushes.Black, true);
                                endPoint = new Point();

                                startpressed = false;
                                DrawingCanvas.Children.Add(ellipse);

                                // Resetting the presets makes the size apply to one ellipse only.
                                _EllipseWidth = 0;
                                _EllipseHeight = 0;
                            }
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            RemoveTempElements("TEMP");
                            Point end = e.GetPosition(DrawingCanvas);
                            end = GetClosestPoint(end);

                            Ellipse ellipse = CreateEllipse(start, end, 1, 1, "ELLIPSE", System.Windows.Media.Brushes.Black, true);
                            endPoint = new Point();

                            startpressed = false;
                            DrawingCanvas.Children.Add(ellipse);
                        }
                    }
                    else if (ActiveToolTb.Text == "Polygon")
                    {
                        // Each click adds a vertex to PolygonPoints and a segment from the
                        // previous vertex. No click in this handler finishes the polygon, so
                        // startpressed stays true after the first vertex.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select another point (Esc to Cancel)";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);
                            startPoint = new Point(start.X, start.Y);
                            // The first vertex starts the count at 1. Since polycount is always
                            // positive here, PolyCountTb always shows the number.
                            PolygonPoints.Add(new Point(start.X, start.Y));
                            polycount = 1;
                            PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select another point (Esc to Cancel)";
                            RemoveTempElements("TEMP");
                            Point end = e.GetPosition(DrawingCanvas);
                            end = GetClosestPoint(end);
                            // The Point returned by CreateLine, not the clicked point, becomes the
                            // new vertex and the start of the next segment. Segments are tagged
                            // "FINAL" and drawn in DeepSkyBlue.
                            end = CreateLine(start, end, 1, 1, "FINAL", System.Windows.Media.Brushes.DeepSkyBlue, DrawingCanvas, false);
                            endPoint = new Point(end.X, end.Y);
                            PolygonPoints.Add(new Point(end.X, end.Y));
                            polycount++;
                            PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                            start = new Point(end.X, end.Y);
                        }
                    }
                    else if (ActiveToolTb.Text == "Select")
                    {
                        // Holding Ctrl keeps the current selection, so a Ctrl+click adds to it. A
                        // plain click replaces it.
                        if (!CTRLButtonPressed)
                            UnSelectAllDrawingCanvasItems();

                        // Preview and segment shapes are removed before hit testing, so they
                        // cannot be picked up as selected elements.
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");

                        int itemCount = 0;
                        // Every element under the pointer is selected, so overlapping shapes at
                        // the click position are all selected together.
                        foreach (UIElement elementInCanvas in DrawingCanvas.Children)
                        {
                            if (elementInCanvas.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, elementInCanvas, false);
                                itemCount++;
                            }
                        }
                    }
                    else if (ActiveToolTb.Text == "Measure")
                    {
                        // When _MeasurePoly is false, the Measure tool only selects whatever is
                        // under the pointer, replacing any previous selection.
                        if (!_MeasurePoly)
                        {
                            UnSelectAllDrawingCanvasItems();

                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");


                            foreach (UIElement elementInCanvas in DrawingCanvas.Children)
                            {
                                if (elementInCanvas.IsMouseOver)
                                {
                                    SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, elementInCanvas, true);
                                }
                            }
                        }
                        else
                        {
                            // Point-to-point measuring takes two clicks. The first fixes start and
                            // leaves a red marker; the second fixes endPoint and reports the
                            // distances.
                            if (!startpressed)
                            {
                                UtilityMsgTb.Text = "Click on a drawing element to set the measurement end point.";
                                // The raw click position r is kept unchanged so the snapped and
                                // footing candidates can each be compared against it.
                                var r = e.GetPosition(DrawingCanvas);
                                start = r;

                                // IsChecked is nullable, so comparing with true treats an
                                // indeterminate or null state as off, and the raw click is then
                                // used unchanged.
                                if (SnapSwitch.IsChecked == true)
                                {
                                    if (FootingSnapSwitch.IsChecked == true)
                                    {
                                        // The footing candidate is used only when neither of its
                                        // coordinates is 9999.
                                        Point footingPoint = GetClosestFootingPoint(start, snapRadius);
                                        if (footingPoint.X != 9999 && footingPoint.Y != 9999)
                                        {
                                            // GetSnapPoint is called once per canvas child, and
                                            // each call receives the result of the previous one.
                                            // The final start is therefore the outcome of chaining
                                            // over all children in canvas order.
                                            foreach (var pt in DrawingCanvas.Children)
                                            {
                                                start = GetSnapPoint(pt, snapRadius, start);
                                            }

                                            // Both candidates are measured from the raw click. The
                                            // footing point can replace the snapped point only
                                            // when _FootingHoleDictionary has entries and dist
                                            // exceeds distPt.
                                            var dist = GetDistanceFromPoints(r, footingPoint, 1);
                                            var distPt = GetDistanceFromPoints(r, start, 1);
                                            if (_FootingHoleDictionary.Count > 0)
                                            {
                                                if (dist > distPt)
                                                {
                                                    start = footingPoint;
                                                }
                                            }
                                        }
                                        else
                                            endPoint = e.GetPosition(DrawingCanvas);
                                    }
                                    else
                                    {
                                        // Without footing snapping, only the chained GetSnapPoint
                                        // pass over the canvas children adjusts the start point.
                                        foreach (var pt in DrawingCanvas.Children)
                                        {
                                            start = GetSnapPoint(pt, snapRadius, start);
                                        }
                                    }
                                }

                                // A zero-length red line from start to start serves as a visible
                                // marker for the first measurement point.
                                Point tempPoint = CreateLine(start, start, 1, 4, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, false);
                                startpressed = true;
                            }
                            else
                            {
                                // The end point goes through the same snapping rules as the start
                                // point, using the raw click r for the distance comparison.
                                var r = e.GetPosition(DrawingCanvas);
                                endPoint = r;

                                if (SnapSwitch.IsChecked == true)
                                {
                                    if (FootingSnapSwitch.IsChecked == true)
                                    {
                                        Point footingPoint = GetClosestFootingPoint(endPoint, snapRadius);
                                        if (footingPoint.X != 9999 && footingPoint.Y != 9999)
                                        {
                                            foreach (var pt in DrawingCanvas.Children)
                                            {
                                                endPoint = GetSnapPoint(pt, snapRadius, endPoint);
                                            }

                                            var dist = GetDistanceFromPoints(r, footingPoint, 1);
                                            var distPt = GetDistanceFromPoints(r, endPoint, 1);
                                            if (_FootingHoleDictionary.Count > 0)
                                            {
                                                if (dist > distPt)
                                                {
                                                    endPoint = footingPoint;
                                                }
                                            }
                                        }
                                        else endPoint = e.GetPosition(DrawingCanvas);
                                    }
                                    else
                                    {
                                        foreach (var pt in DrawingCanvas.Children)
                                        {
                                            endPoint = GetSnapPoint(pt, snapRadius, endPoint);
                                        }
                                    }
                                }

                                // The end marker and the red measured line are drawn before the
                                // dialog opens, so they stay visible while the result is read.
                                Point tempPoint = CreateLine(endPoint, endPoint, 1, 4, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, false);
                                Point tempPoint1 = CreateLine(start, endPoint, 1, 2, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, false);

                                // The four cases below draw two thin red guides, one horizontal
                                // and one vertical, meeting at a corner. For example, start (0,0)
                                // and end (30,40) put the corner at (0,40). If the points share an
                                // X or a Y value, no case matches and no guides are drawn.
                                double d1 = 0;
                                double d2 = 0;
                                double d3 = 0;
                                double d4 = 0;
                                //X start < end
                                //Y start < end
                                if (start.X < endPoint.X && start.Y < endPoint.Y)
                                {
                                    d1 = start.X;
                                    d2 = endPoint.X;
                                    Point p1 = new Point(d1, endPoint.Y);
                                    Point p2 = new Point(d2, endPoint.Y);
                                    Point tempPoint2 = CreateLine(p1, p2, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);

                                    d3 = start.Y;
                                    d4 = endPoint.Y;
                                    Point p3 = new Point(start.X, d3);
                                    Point p4 = new Point(start.X, d4);
                                    Point tempPoint3 = CreateLine(p3, p4, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);
                                }

                                //X start > end
                                //Y start < end
                                if (start.X > endPoint.X && start.Y < endPoint.Y)
                                {
                                    d2 = start.X;
                                    d1 = endPoint.X;
                                    Point p1 = new Point(d1, start.Y);
                                    Point p2 = new Point(d2, start.Y);
                                    CreateLine(p1, p2, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);

                                    d3 = start.Y;
                                    d4 = endPoint.Y;
                                    Point p3 = new Point(endPoint.X, d3);
                                    Point p4 = new Point(endPoint.X, d4);
                                    Point tempPoint3 = CreateLine(p3, p4, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);
                                }
                                //X start < end
                                //Y start > end
                                if (start.X < endPoint.X && start.Y > endPoint.Y)
                                {
                                    d1 = start.X;
                                    d2 = endPoint.X;
                                    Point p1 = new Point(d1, endPoint.Y);
                                    Point p2 = new Point(d2, endPoint.Y);
                                    Point tempPoint2 = CreateLine(p1, p2, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);

                                    d3 = start.Y;
                                    d4 = endPoint.Y;
                                    Point p3 = new Point(start.X, d4);
                                    Point p4 = new Point(start.X, d3);
                                    Point tempPoint3 = CreateLine(p3, p4, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);
                                }

                                //X start > end
                                //Y start > end
                                if (start.X > endPoint.X && start.Y > endPoint.Y)
                                {
                                    d2 = start.X;
                                    d1 = endPoint.X;
                                    Point p1 = new Point(d1, start.Y);
                                    Point p2 = new Point(d2, start.Y);
                                    CreateLine(p1, p2, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);

                                    d3 = start.Y;
                                    d4 = endPoint.Y;
                                    Point p3 = new Point(endPoint.X, d4);
                                    Point p4 = new Point(endPoint.X, d3);
                                    Point tempPoint3 = CreateLine(p3, p4, 0.5, 1, "TEMP", System.Windows.Media.Brushes.Red, DrawingCanvas, true);
                                }


                                // startpressed is cleared before the report, so the next click
                                // starts a new measurement.
                                startpressed = false;
                                var distance = GetDistance(start, endPoint);
                                // Distances are treated as inches, as the message labels show.
                                // Dividing by 12 gives feet, and multiplying by 0.3048 gives
                                // meters; for example, 120 gives 10 feet and 3.048 m.
                                var metricDistance = ((distance / 12) * 0.30480);

                                // The X values are ordered so that d5 is the smaller and d6 the
                                // larger, whichever point the user clicked first.
                                double d5;
                                double d6;
                                if (start.X > endPoint.X)
                                {
                                    d5 = endPoint.X;
                                    d6 = start.X;
                                }
                                else
                                {
                                    d5 = start.X;
                                    d6 = endPoint.X;
                                }

                                // Both points are given a Y of 0, so they differ only in X.
                                // Dividing by 1 leaves the value unchanged, and the result is
                                // rounded to 4 decimals. A horizDist of 60 gives 60 / 12 * 0.3048
                                // = 1.524 m.
                                double horizDist = Math.Round((GetDistance(new Point(d5, 0), new Point(d6, 0)) / 1), 4);
                                double horizMetricDist = ((horizDist / 12) * 0.30480);
                                string horizDistText = StringHelper.Numbers.ConvertToArchitecturalText(horizDist, 1);

                                double d7;
                                double d8;
                                if (start.Y > endPoint.Y)
                                {
                                    d7 = endPoint.Y;
                                    d8 = start.Y;
                                }
                                else
                                {
                                    d7 = start.Y;
                                    d8 = endPoint.Y;
                                }

                                // The Y values are placed in the X slot with Y set to 0, so the
                                // same one-axis measurement gives the vertical span.
                                double verticalDist = Math.Round((GetDistance(new Point(d7, 0), new Point(d8, 0)) / 1), 4);
                                double verticalMetricDist = ((verticalDist / 12) * 0.30480);
                                string verticalDistText = StringHelper.Numbers.ConvertToArchitecturalText(verticalDist, 1);

                                string deltaText = StringHelper.Numbers.ConvertToArchitecturalText(distance, 1);

                                // The placeholders are not in argument order. {0} is the rounded
                                // inch distance, {2} the meters and {1} the architectural feet
                                // text, so changing the argument list means renumbering the
                                // template.
                                string msg = string.Format(
                                    "Delta Distance (Inches):\t{0}\"\n" +
                                    "Delta Distance (Meters):\t{2}m\n\n" +
                                    "Delta Distance (Feet):\t{1}\n" +
                                    "Distance (Horizontal):\t{3} ({4}m)\n" +
                                    "Distance (Vertical):\t\t{5} ({6}m)"
                                    , Math.Round(distance, 0)
                                    , deltaText
                                    , Math.Round(metricDistance, 4)
                                    , horizDistText
                                    , Math.Round(horizMetricDist, 4)
                                    , verticalDistText
                                    , Math.Round(verticalMetricDist, 4)
                                    );

                                // MessageBox.Show is modal, so the markers and guides remain until
                                // the user presses OK. The thread then sleeps 60 ms before the
                                // "TEMP" shapes are removed.
                                MessageBox.Show(msg, "Measure Distance", MessageBoxButton.OK);
                                System.Threading.Thread.Sleep(60);
                                RemoveTempElements("TEMP");
                                UtilityMsgTb.Text = string.Empty;
                            }
                        }
                    }
                    else if (ActiveToolTb.Text == "Move" && (_SelectedItems.Count == 0 && !_MoveObject))
                    {
                        // First Move click with nothing selected: it selects what is under the
                        // pointer. If that gives a selection, the tool enters the moving state.
                        UnSelectAllDrawingCanvasItems();

                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");

                        foreach (UIElement elementInCanvas in DrawingCanvas.Children)
                        {
                            if (elementInCanvas.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, elementInCanvas, true);
                            }
                        }

                        // start is stored as the click position minus the element's current
                        // Margin. For example, a click at (100,50) on a polygon with Margin left
                        // 20 and top 10 gives start (80,40).
                        var r = e.GetPosition(DrawingCanvas);
                        r = GetClosestPoint(r);

                        if (_SelectedItems.Count > 0)
                        {
                            // Only the first selected item is inspected. A Polygon is tried first,
                            // and a Line is the fallback; any other shape leaves start unchanged.
                            if (_SelectedItems.First() is System.Windows.Shapes.Polygon || _SelectedItems.First() is System.Windows.Shapes.Line)
                            {
                                Polygon selectedPoly = _SelectedItems.First() as Polygon;
                                if (selectedPoly != null)
                                {
                                    double getMarginLeft = selectedPoly.Margin.Left;
                                    double getMarginTop = selectedPoly.Margin.Top;
                                    start = new Point(r.X - getMarginLeft, r.Y - getMarginTop);
                                }
                                else
                                {
                                    System.Windows.Shapes.Line line = _SelectedItems.First() as System.Windows.Shapes.Line;
                                    if (line != null)
                                    {
                                        double getMarginLeft = line.Margin.Left;
                                        double getMarginTop = line.Margin.Top;
                                        start = new Point(r.X - getMarginLeft, r.Y - getMarginTop);
                                    }
                                }
                            }
                        }

                        // _MoveObject is set only if the click actually selected something, so a
                        // click on empty canvas keeps the tool in this first state.
                        if (_SelectedItems.Count > 0)
                            _MoveObject = true;
                        else
                            _MoveObject = false;
                    }
                    else if (ActiveToolTb.Text == "Move" && (_SelectedItems.Count > 0 && !_MoveObject))
                    {
                        // Move click when items were already selected, for example with the Select
                        // tool: it records the same margin-relative start and enters the moving
                        // state.
                        var r = e.GetPosition(DrawingCanvas);
                        r = GetClosestPoint(r);

                        if (_SelectedItems.Count > 0)
                        {
                            if (_SelectedItems.First() is System.Windows.Shapes.Polygon || _SelectedItems.First() is System.Windows.Shapes.Line)
                            {
                                Polygon selectedPoly = _SelectedItems.First() as Polygon;
                                if (selectedPoly != null)
                                {
                                    double getMarginLeft = selectedPoly.Margin.Left;
                                    double getMarginTop = selectedPoly.Margin.Top;
                                    start = new Point(r.X - getMarginLeft, r.Y - getMarginTop);
                                }
                                else
                                {
                                    System.Windows.Shapes.Line line = _SelectedItems.First() as System.Windows.Shapes.Line;
                                    if (line != null)
                                    {
                                        double getMarginLeft = line.Margin.Left;
                                        double getMarginTop = line.Margin.Top;
                                        start = new Point(r.X - getMarginLeft, r.Y - getMarginTop);
                                    }
                                }
                            }
                        }

                        // The moving state is entered unconditionally here, because this branch is
                        // reached only when the selection is not empty.
                        _MoveObject = true;
                    }
                    else if (ActiveToolTb.Text == "Move" && (_SelectedItems.Count > 0 && _MoveObject))
                    {
                        // The click that ends a move clears start and _MoveObject, applies the
                        // offset, and then clears the selection.
                        start = new Point();

                        _MoveObject = false;
                        // The margin offset is applied only when exactly one item is selected.
                        // With several items selected, this click only unselects them.
                        if (_SelectedItems.Count == 1)
                        {
                            if (_SelectedItems.First() is System.Windows.Shapes.Polygon)
                            {
                                Polygon selectedPoly = _SelectedItems.First() as Polygon;
                                if (selectedPoly != null)
                                {
                                    // The Margin offset is passed to MovePolygon, and the Margin
                                    // is then set back to zero. A polygon whose Margin is already
                                    // zero is left untouched.
                                    if (selectedPoly.Margin.Left != 0 || selectedPoly.Margin.Top != 0)
                                    {
                                        double offsetX = selectedPoly.Margin.Left;
                                        double offsetY = selectedPoly.Margin.Top;
                                        MovePolygon(selectedPoly, offsetX, offsetY);
                                        selectedPoly.Margin = new Thickness(0, 0, 0, 0);
                                    }
                                }
                            }
                            if (_SelectedItems.First() is System.Windows.Shapes.Line)
                            {
                                System.Windows.Shapes.Line line = _SelectedItems.First() as System.Windows.Shapes.Line;
                                if (line != null)
                                {
                                    // Lines follow the same rule: a nonzero Margin is handed to
                                    // MoveLine as the offset, and the Margin is then cleared.
                                    if (line.Margin.Left != 0 || line.Margin.Top != 0)
                                    {
                                        double offsetX = line.Margin.Left;
                                        double offsetY = line.Margin.Top;
                                        MoveLine(line, offsetX, offsetY);
                                        line.Margin = new Thickness(0, 0, 0, 0);
                                    }
                                }
                            }
                        }

                        UnSelectAllDrawingCanvasItems();
                    }
                }
                else if (e.LeftButton == MouseButtonState.Released
                    && e.RightButton == MouseButtonState.Pressed
                    && e.MiddleButton == MouseButtonState.Released)
                {
                    // A right click with the Select tool always replaces the selection, even with
                    // Ctrl held. It also passes true to SelectDrawingCanvasElement, where the
                    // left-click path passes false.
                    if (ActiveToolTb.Text == "Select")
                    {
                        UnSelectAllDrawingCanvasItems();
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");

                        foreach (UIElement elementInCanvas in DrawingCanvas.Children)
                        {
                            if (elementInCanvas.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, elementInCanvas, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns Counterclockwise when X and Y both increase or both decrease from start to end,
        /// and Clockwise otherwise. For example, (0,0) to (10,10) gives Counterclockwise, (0,0) to
        /// (10,-5) gives Clockwise, and (0,0) to (10,0) falls back to the Clockwise default.
        /// </summary>
        SweepDirection GetSweepDirection(Point start, Point end)
        {
            SweepDirection dir = SweepDirection.Clockwise;
            if (start.X < end.X && start.Y < end.Y)
                dir = SweepDirection.Counterclockwise;

            else if (start.X > end.X && start.Y < end.Y)
                dir = SweepDirection.Clockwise;

            else if (start.X < end.X && start.Y > end.Y)
                dir = SweepDirection.Clockwise;

            else if (start.X > end.X && start.Y > end.Y)
                dir = SweepDirection.Counterclockwise;

            return dir;
        }
        #endregion

        //-------------------------------------------------------------------------------------------------------------
        #region Event: DrawingCanvas_MouseUp
        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any button release that happens while the middle button is up clears _panDC, not
            // only a middle-button release.
            if (e.MiddleButton == MouseButtonState.Released)
            {
                _panDC = false;
            }
        }
        #endregion
    }
}
