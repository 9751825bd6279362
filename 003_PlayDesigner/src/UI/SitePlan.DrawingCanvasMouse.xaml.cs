/*
 * Turns mouse clicks on the drawing canvas into drafting actions for the site-plan window,
 * choosing the behavior from the text of the active-tool box. Multi-click tools such as arcs,
 * lines, rectangles, ellipses, polygons and measurements keep their progress in shared fields like
 * startpressed, secondPointSelected, start and endPoint, so each click either records a point or
 * completes a shape and resets those flags. Points usually pass through GetClosestPoint before
 * use, while the measure tool can instead snap to shapes or footing holes within the typed snap
 * radius. Move clicks alternate between picking up a selection and folding its margin offset into
 * the shape, and mouse-up ends middle-button panning.
 */
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Acts only on a pure left-button press or a pure right-button press; chords such as left
        /// plus right match neither test and do nothing. Any exception from a branch is caught and
        /// written to the console, so flags changed before the failure keep their new values and
        /// the next click continues from that state.
        /// </summary>
        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed
                    && e.RightButton == MouseButtonState.Released
                    && e.MiddleButton == MouseButtonState.Released)
                {
                    double s;
                    // A snap radius that fails to parse leaves s at 0; s is read only by the
                    // measure tool's snapping further down.
                    Double.TryParse(SnapRadiusTb.Text.Trim(), out s);

                    // Two-click arc: the first click stores the snapped start point, and the
                    // second builds the arc and clears startpressed so the next click begins a new
                    // arc.
                    if (ActiveToolTb.Text == "Arc")
                    {
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Shift to Invert, Esc to Cancel)";
                            // Get the start point, round it off and adjust it for the snap aid
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);

                            // This is so we can pass the point around to other components
                            startPoint = new System.Windows.Point(start.X, start.Y);
                            // startpressed is one flag shared by every tool in this handler, so if
                            // it is still true when the active tool changes, the next click takes
                            // the new tool's second-click branch with the old start point.
                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = string.Empty;
                            RemoveTempElements("TEMP");

                            // Get the second point, round it off and adjust it for the snap aid
                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);

                            // Calculate the Width and Height of the arc based on the x and y coordinates of the points
                            double CRRsizeW = 0;
                            if (start.X > endpoint.X)
                                CRRsizeW = Math.Round(start.X - endpoint.X, 0);
                            else
                                CRRsizeW = Math.Round(endpoint.X - start.X, 0);

                            double CRRsizeH = 0;
                            if (start.Y > endpoint.Y)
                                CRRsizeH = Math.Round(start.Y - endpoint.Y, 0);
                            else
                                CRRsizeH = Math.Round(endpoint.Y - start.Y, 0);
                            // The large-arc and sweep-direction choices are not taken from the
                            // clicks; _LargeArc and _SweepDir are read at the moment of the second
                            // click, so a change to them between clicks still applies to this arc.
                            Size size = new Size(CRRsizeW, CRRsizeH);

                            // Clear out the messages
                            UtilityMsgTb.Text = string.Empty;

                            // Create the arc
                            System.Windows.Shapes.Path arcSegment = CreateArcSegment("ARC", start, endpoint, 1, 0, size, _LargeArc, _SweepDir, Brushes.Black);

                            // Remove arc from other memory
                            endPoint = new Point();
                            // Clearing startpressed returns the arc tool to its first-click state.
                            startpressed = false;

                            // Add arc to the drawing canvas
                            DrawingCanvas.Children.Add(arcSegment);

                        }
                    }
                    else if (ActiveToolTb.Text == "Arc3")
                    {
                        // Three-click arc: startpressed marks that point one exists and
                        // secondPointSelected marks point two, so only the third click creates
                        // geometry.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);

                            // This is so we can pass the point around to other components
                            startPoint = new System.Windows.Point(start.X, start.Y);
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
                            // Get the second point, round it off and adjust it for the snap aid
                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);

                            // The sweep setting is copied into Arc2SweepDir at the third click,
                            // just before CreateThreePointArc runs.
                            Arc2SweepDir = _SweepDir;

                            // Create the arc
                            Brush StandardLineColour = Brushes.Black;
                            System.Windows.Shapes.Path arcSegment = CreateThreePointArc("ARC", start, secondPoint, endpoint, 1, StandardLineColour);

                            // Add the arc to the canvas
                            DrawingCanvas.Children.Add(arcSegment);

                            // Reset all of the items
                            startpressed = false;
                            // Both flags have to be cleared together; if secondPointSelected
                            // stayed true, the next arc would go from its first click straight to
                            // the third-click branch and reuse the stale secondPoint.
                            secondPointSelected = false;

                            endPoint = new Point();
                            // Get rid of the temp items
                            ActiveToolInstructionsTb.Text = "Select Pt1";
                            // Unlike the two-click arc, which clears TEMP items before building,
                            // this branch removes them after the new arc is already on the canvas.
                            RemoveTempElements("TEMP");
                        }
                    }
                    else if (ActiveToolTb.Text == "Line")
                    {
                        // Two-click line tool; the instruction text alternates between the Pt2 and
                        // Pt1 prompts as startpressed flips.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);

                            // This is so we can pass the point around to other components
                            startPoint = new System.Windows.Point(start.X, start.Y);
                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            // Remove all the temp items
                            RemoveTempElements("TEMP");

                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);
                            Line line = new Line();

                            // A positive _LineLength selects the CreateLine overload that also
                            // takes that length, and the length is reset to 0 right after, so a
                            // typed length applies to one line only.
                            if (_LineLength > 0)
                            {
                                line = CreateLine(start, endpoint, _LineLength, 1, 1, "LINE", Brushes.Black);
                                _LineLength = 0;
                            }
                            else
                                line = CreateLine(start, endpoint, 1, 1, "LINE", Brushes.Black);

                            // Add the line to a dictionary
                            string starting = string.Format("{0},{1}", start.X, start.Y);
                            string ending = string.Format("{0},{1}", endpoint.X, endpoint.Y);
                            // The key joins the two coordinate pairs, so start (10,20) and end
                            // (30,40) give "10,20|30,40"; the same segment drawn in the opposite
                            // direction produces a different key.
                            string LineID = string.Format("{0}|{1}", starting, ending);
                            // An exact repeat of a key is left out of LineDictionary, but the line
                            // is still added to the canvas below.
                            if (!LineDictionary.ContainsKey(LineID))
                                LineDictionary.Add(LineID, line);

                            // Add line to the drawing canvas
                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(line);

                        }
                    }
                    else if (ActiveToolTb.Text == "Rectangle")
                    {
                        // The rectangle tool picks its mode at the first click: with no typed size
                        // it waits for a second click, otherwise it finishes in one click.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            // The typed-size mode is taken unless both width and height are zero,
                            // so a size with only one nonzero side also takes the one-click path.
                            if (_RectangleWidth == 0 && _RectangleHeight == 0)
                            {
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);

                                // This is so we can pass the point around to other components
                                startPoint = new System.Windows.Point(start.X, start.Y);
                                startpressed = true;
                            }
                            else
                            {
                                // In the typed-size path both the start point and the opposite
                                // corner go through GetClosestPoint.
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);
                                // This is so we can pass the point around to other components
                                startPoint = new System.Windows.Point(start.X, start.Y);
                                startpressed = true;
                                RemoveTempElements("TEMP");
                                // The opposite corner is the start offset by the typed size; start
                                // (100,40) with width 30 and height 20 gives (130,60) before
                                // snapping.
                                Point test = new System.Windows.Point(start.X + _RectangleWidth, start.Y + _RectangleHeight);
                                test = GetClosestPoint(test);
                                Polygon poly = CreateRectangle(start, test, 1, 1, "RECTANGLE", Brushes.Black, true);

                                endPoint = new Point();
                                // startpressed is set and cleared within the same click, so the
                                // tool ends ready for a fresh first click.
                                startpressed = false;
                                DrawingCanvas.Children.Add(poly);
                                // The typed size is consumed by one rectangle; zeroing it sends
                                // the next rectangle back to two-click mode.
                                _RectangleWidth = 0;
                                _RectangleHeight = 0;
                            }
                        }
                        else
                        {
                            // The second click uses the stored start and the snapped click as
                            // opposite corners of the rectangle.
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            // Remove all the temp items
                            RemoveTempElements("TEMP");
                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);
                            Polygon poly = CreateRectangle(start, endpoint, 1, 1, "RECTANGLE", Brushes.Black, true);

                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(poly);
                        }
                    }
                    else if (ActiveToolTb.Text == "Ellipse")
                    {
                        // Mirrors the rectangle tool, with _EllipseWidth and _EllipseHeight as the
                        // typed size and CreateEllipse building the shape from the two corner
                        // points.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt2 (Esc to Cancel)";
                            if (_EllipseWidth == 0 && _EllipseHeight == 0)
                            {
                                // Get the start point and adjust it: round it off, adjust it for a snap aid
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);

                                // This is so we can pass the point around to other components
                                startPoint = new System.Windows.Point(start.X, start.Y);
                                startpressed = true;
                            }
                            else
                            {
                                start = e.GetPosition(DrawingCanvas);
                                start = GetClosestPoint(start);

                                // This is so we can pass the point around to other components
                                startPoint = new System.Windows.Point(start.X, start.Y);
                                startpressed = true;
                                RemoveTempElements("TEMP");
                                // The typed size offsets the far corner the same way as for
                                // rectangles; start (50,50) with width 20 and height 10 gives
                                // (70,60) before snapping.
                                Point test = new System.Windows.Point(start.X + _EllipseWidth, start.Y + _EllipseHeight);
                                test = GetClosestPoint(test);
                                Ellipse eShape = CreateEllipse(start, test, 1, 1, "ELLIPSE", Brushes.Black, true);

                                endPoint = new Point();
                                startpressed = false;
                                DrawingCanvas.Children.Add(eShape);
                                // Zeroing the typed size limits it to this one ellipse, like the
                                // rectangle tool.
                                _EllipseWidth = 0;
                                _EllipseHeight = 0;
                            }
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select Pt1 (Esc to Cancel)";
                            // Remove all the temp items
                            RemoveTempElements("TEMP");
                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);
                            Ellipse eShape = CreateEllipse(start, endpoint, 1, 1, "ELLIPSE", Brushes.Black, true);

                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(eShape);
                        }
                    }
                    else if (ActiveToolTb.Text == "Polygon")
                    {
                        // The polygon tool accumulates vertices: the first click seeds
                        // PolygonPoints and the count, and each later click draws a FINAL-tagged
                        // edge from the last vertex and appends a new one.
                        if (!startpressed)
                        {
                            ActiveToolInstructionsTb.Text = "Select another point (Esc to Cancel)";
                            start = e.GetPosition(DrawingCanvas);
                            start = GetClosestPoint(start);

                            // This is so we can pass the point around to other components
                            startPoint = new System.Windows.Point(start.X, start.Y);
                            PolygonPoints.Add(new Point(start.X, start.Y));
                            // The count is set to 1 instead of incremented because this click
                            // starts a new chain of vertices.
                            polycount = 1;
                            PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                            startpressed = true;
                        }
                        else
                        {
                            ActiveToolInstructionsTb.Text = "Select another point (Esc to Cancel)";
                            // Only TEMP items are removed here, so the FINAL edges from earlier
                            // clicks stay visible while the polygon grows.
                            RemoveTempElements("TEMP");

                            Point endpoint = e.GetPosition(DrawingCanvas);
                            endpoint = GetClosestPoint(endpoint);

                            // Create a temp line
                            endpoint = CreateLine(start, endpoint, 1, 1, "FINAL", Brushes.DeepSkyBlue, DrawingCanvas, false);

                            // endpoint now holds the point returned by CreateLine rather than the
                            // raw snapped click, and that returned point becomes both the stored
                            // vertex and the start of the next edge.
                            endPoint = new Point(endpoint.X, endpoint.Y);
                            PolygonPoints.Add(new Point(endpoint.X, endpoint.Y));
                            // After three clicks the count reads 3 and PolygonPoints holds three
                            // vertices; startpressed stays true, so every further click adds
                            // another vertex.
                            polycount += 1;
                            PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;

                            // Set the next start point
                            start = new Point(endpoint.X, endpoint.Y);
                        }
                    }
                    else if (ActiveToolTb.Text == "Select")
                    {
                        // Holding CTRL keeps the current selection so the click adds to it;
                        // without CTRL the previous selection is cleared first.
                        if (!CTRLButtonPressed)
                            UnSelectAllDrawingCanvasItems();
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");
                        int selCount = 0;
                        foreach (UIElement child in DrawingCanvas.Children)
                        {
                            // Every child under the pointer is selected, so all overlapping shapes
                            // at the click join the selection; this path passes false where the
                            // Measure, Move and right-click paths pass true.
                            if (child.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(Brushes.DeepSkyBlue, child, false);
                                selCount++;
                            }
                        }
                    }
                    else if (ActiveToolTb.Text == "Measure")
                    {
                        // Without _MeasurePoly a measure click only selects what lies under the
                        // pointer; with it set, two clicks measure between two snapped points.
                        if (!_MeasurePoly)
                        {
                            UnSelectAllDrawingCanvasItems();
                            RemoveTempElements("TEMP");
                            RemoveTempElements("FINAL");
                            foreach (UIElement child in DrawingCanvas.Children)
                            {
                                if (child.IsMouseOver)
                                {
                                    SelectDrawingCanvasElement(Brushes.DeepSkyBlue, child, true);
                                }
                            }
                        }
                        else
                        {
                            if (!startpressed)
                            {
                                UtilityMsgTb.Text = "Click on a drawing element to set the measurement end point.";
                                System.Windows.Point newStartPt = e.GetPosition(DrawingCanvas);
                                start = newStartPt;
                                // Snapping runs only when SnapSwitch is checked; an unchecked or
                                // indeterminate switch keeps the raw click position.
                                if (SnapSwitch.IsChecked.GetValueOrDefault())
                                {
                                    if (FootingSnapSwitch.IsChecked.GetValueOrDefault())
                                    {
                                        // A coordinate of 9999 is treated as no footing found, and
                                        // either coordinate at 9999 skips the footing comparison
                                        // below.
                                        Point footingStartPt = GetClosestFootingPoint(start, s);
                                        if (footingStartPt.X != 9999 && footingStartPt.Y != 9999)
                                        {
                                            foreach (object child in DrawingCanvas.Children)
                                            {
                                                // Each GetSnapPoint call receives the result of the
                                                // previous one, so the final point comes from
                                                // passing the click through every canvas child in
                                                // order.
                                                start = GetSnapPoint(child, s, start);
                                            }
                                            // check distance of snap point and footing point - use whichever is closest from the actual line point
                                            double d1 = GetDistanceFromPoints(newStartPt, footingStartPt, 1);
                                            double d2 = GetDistanceFromPoints(newStartPt, start, 1);
                                            // Whichever of the footing point and the shape snap
                                            // point lies nearer the raw click is used; a tie keeps
                                            // the shape snap point. With no shape snap point (the
                                            // click came back unchanged) the footing point is used.
                                            if (_FootingHoleDictionary.Count > 0 && (start == newStartPt || d1 < d2))
                                            {
                                                start = footingStartPt;
                                            }
                                        }
                                        else
                                            endPoint = e.GetPosition(DrawingCanvas);
                                    }
                                    else
                                    {
                                        foreach (object child in DrawingCanvas.Children)
                                        {
                                            start = GetSnapPoint(child, s, start);
                                        }
                                    }
                                }

                                // A zero-length red TEMP line drawn at the start point marks it on
                                // screen until TEMP items are cleared.
                                CreateLine(start, start, 1, 4, "TEMP", Brushes.Red, DrawingCanvas, false);

                                // startpressed now means a measurement start exists, so the next
                                // click completes the measurement.
                                startpressed = true;
                            }
                            else
                            {
                                // Get the second point, round it off and adjust it for the snap aid
                                System.Windows.Point newEndPt = e.GetPosition(DrawingCanvas);
                                endPoint = newEndPt;
                                // The end point is snapped by the same rules as the start: footing
                                // points compared with shape snaps when both switches are on,
                                // otherwise shape snaps alone.
                                if (SnapSwitch.IsChecked.GetValueOrDefault())
                                {
                                    if (FootingSnapSwitch.IsChecked.GetValueOrDefault())
                                    {
                                        Point footingEndPt = GetClosestFootingPoint(endPoint, s);
                                        if (footingEndPt.X != 9999 && footingEndPt.Y != 9999)
                                        {
                                            foreach (object child in DrawingCanvas.Children)
                                            {
                                                endPoint = GetSnapPoint(child, s, endPoint);
                                            }
                                            // check distance of snap point and footing point - use whichever is closest from the actual line point
                                            double d1 = GetDistanceFromPoints(newEndPt, footingEndPt, 1);
                                            double d2 = GetDistanceFromPoints(newEndPt, endPoint, 1);
                                            if (_FootingHoleDictionary.Count > 0 && (endPoint == newEndPt || d1 < d2))
                                            {
                                                endPoint = footingEndPt;
                                            }
                                        }
                                        else
                                            endPoint = e.GetPosition(DrawingCanvas);
                                    }
                                    else
                                    {
                                        foreach (object child in DrawingCanvas.Children)
                                        {
                                            endPoint = GetSnapPoint(child, s, endPoint);
                                        }
                                    }
                                }
                                CreateLine(endPoint, endPoint, 1, 4, "TEMP", Brushes.Red, DrawingCanvas, false);

                                // The end gets the same red marker, and a red TEMP line joins the
                                // two measured points.
                                CreateLine(start, endPoint, 1, 2, "TEMP", Brushes.Red, DrawingCanvas, false);
                                double x1c = 0;
                                double x2c = 0;
                                double yc1 = 0;
                                double yc2 = 0;

                                // Each quadrant case draws the two legs of a right triangle; for
                                // start (0,0) and end (24,12) the horizontal leg runs from (0,12)
                                // to (24,12) and the vertical leg from (0,0) to (0,12). When the
                                // points share an X or a Y, none of the four tests match and no
                                // legs are drawn.
                                if (start.X < endPoint.X && start.Y < endPoint.Y)
                                {
                                    x1c = start.X;
                                    x2c = endPoint.X;
                                    Point testaa = new Point(x1c, endPoint.Y);
                                    Point testbb = new Point(x2c, endPoint.Y);
                                    CreateLine(testaa, testbb, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                    yc1 = start.Y;
                                    yc2 = endPoint.Y;
                                    Point testz = new Point(start.X, yc1);
                                    Point testzz = new Point(start.X, yc2);
                                    CreateLine(testz, testzz, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                }
                                // End to the left of the start and lower on screen (Y grows
                                // downward): the horizontal leg lies at the start's Y and the
                                // vertical leg at the end's X.
                                if (start.X > endPoint.X && start.Y < endPoint.Y)
                                {
                                    x2c = start.X;
                                    x1c = endPoint.X;
                                    Point testaa = new Point(x1c, start.Y);
                                    Point testbb = new Point(x2c, start.Y);
                                    CreateLine(testaa, testbb, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                    yc1 = start.Y;
                                    yc2 = endPoint.Y;
                                    Point testz = new Point(endPoint.X, yc1);
                                    Point testzz = new Point(endPoint.X, yc2);
                                    CreateLine(testz, testzz, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                }
                                // End to the right of the start and higher on screen: the
                                // horizontal leg lies at the end's Y and the vertical leg at the
                                // start's X.
                                if (start.X < endPoint.X && start.Y > endPoint.Y)
                                {
                                    x1c = start.X;
                                    x2c = endPoint.X;
                                    Point testaa = new Point(x1c, endPoint.Y);
                                    Point testbb = new Point(x2c, endPoint.Y);
                                    CreateLine(testaa, testbb, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                    yc2 = start.Y;
                                    yc1 = endPoint.Y;
                                    Point testz = new Point(start.X, yc1);
                                    Point testzz = new Point(start.X, yc2);
                                    CreateLine(testz, testzz, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                }
                                // End to the left of the start and higher on screen: the
                                // horizontal leg lies at the start's Y and the vertical leg at the
                                // end's X.
                                if (start.X > endPoint.X && start.Y > endPoint.Y)
                                {
                                    x2c = start.X;
                                    x1c = endPoint.X;
                                    Point testaa = new Point(x1c, start.Y);
                                    Point testbb = new Point(x2c, start.Y);
                                    CreateLine(testaa, testbb, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                    yc2 = start.Y;
                                    yc1 = endPoint.Y;
                                    Point testz = new Point(endPoint.X, yc1);
                                    Point testzz = new Point(endPoint.X, yc2);
                                    CreateLine(testz, testzz, 0.5, 1, "TEMP", Brushes.Red, DrawingCanvas, true);
                                }

                                // The flag is cleared before the modal dialog below, so the next
                                // click after closing it begins a new measurement.
                                startpressed = false;

                                // Canvas units are treated as inches: dm divides by 12 for feet
                                // and multiplies by 0.3048 for meters, so d = 24 gives 2 feet and
                                // 0.6096 m.
                                double d = GetDistance(start, endPoint);

                                // Get the meters at the bottom of the screen
                                double dm = (d / 12) * 0.3048;

                                // Get the x1c and x2c are the x-axis points of the line -- these points are
                                // used to create the horizontal label and draw the lines
                                double x1d = 0;
                                double x2d = 0;
                                // The X values are ordered smallest first, so start.X 30 and end.X
                                // 10 give x1d = 10 and x2d = 30.
                                if (start.X > endPoint.X)
                                {
                                    x1d = endPoint.X;
                                    x2d = start.X;
                                }
                                else
                                {
                                    x1d = start.X;
                                    x2d = endPoint.X;
                                }
                                // The span is the distance between two points on the same axis,
                                // which equals the plain coordinate difference; dividing by 1
                                // leaves it unchanged and the result is rounded to four decimals.
                                double value = Math.Round(GetDistance(new Point(x1d, 0), new Point(x2d, 0)) / 1, 4);
                                double unit = (value / 12) * 0.3048;

                                // Numbers.ConvertToArchitecturalText from StringHelper supplies
                                // the text for the horizontal line of the message.
                                string unit2 = Numbers.ConvertToArchitecturalText(value, 1);

                                // Get the y1c and y2c axis points of the line -- these points are
                                // used to create the vertical label and draw the lines
                                double yd1 = 0;
                                double yd2 = 0;
                                if (start.Y > endPoint.Y)
                                {
                                    yd1 = endPoint.Y;
                                    yd2 = start.Y;
                                }
                                else
                                {
                                    yd1 = start.Y;
                                    yd2 = endPoint.Y;
                                }
                                // The vertical span uses the same method, placing the Y values as
                                // X coordinates of two points on one axis.
                                double value2 = Math.Round(GetDistance(new Point(yd1, 0), new Point(yd2, 0)) / 1, 4);
                                double unit3 = (value2 / 12) * 0.3048;

                                string unit4 = Numbers.ConvertToArchitecturalText(value2, 1);

                                // The total distance is formatted the same way for the feet line
                                // of the message.
                                string unit5 = Numbers.ConvertToArchitecturalText(d, 1);

                                // The placeholders map as {0} rounded inches, {1} the formatted
                                // total, {2} meters to four decimals, {3} and {4} the horizontal
                                // text and meters, and {5} and {6} the vertical text and meters;
                                // for a drag 24 across and 12 down, the horizontal meters are
                                // 0.6096 and the vertical 0.3048.
                                string msg = string.Format("Delta Distance (Inches):\t{0}\"\nDelta Distance (Meters):\t{2}m\n\nDelta Distance (Feet):\t{1}\nDistance (Horizontal):\t{3} ({4}m)\nDistance (Vertical):\t\t{5} ({6}m)", Math.Round(d, 0), unit5, Math.Round(dm, 4), unit2, Math.Round(unit, 4), unit4, Math.Round(unit3, 4));
                                // MessageBox.Show is modal, so the red guide lines stay on screen
                                // until the dialog is dismissed, and only then are the TEMP items
                                // removed.
                                MessageBox.Show(msg, "Measure Distance", MessageBoxButton.OK);

                                // The 60 ms pause blocks the UI thread briefly before the guide
                                // lines are cleared.
                                Thread.Sleep(60);
                                RemoveTempElements("TEMP");
                                UtilityMsgTb.Text = string.Empty;
                            }
                        }
                    }
                    else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count == 0 && !_MoveObject)
                    {
                        // The move tool runs as a three-state cycle keyed on _SelectedItems.Count
                        // and _MoveObject: with nothing selected a click picks what is under the
                        // pointer and starts a move, with a selection but no move a click starts
                        // moving it, and a click during a move ends it.
                        UnSelectAllDrawingCanvasItems();
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");
                        foreach (UIElement child in DrawingCanvas.Children)
                        {
                            if (child.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(Brushes.DeepSkyBlue, child, true);
                            }
                        }

                        Point endpoint = e.GetPosition(DrawingCanvas);
                        endpoint = GetClosestPoint(endpoint);
                        if (_SelectedItems.Count > 0)
                        {
                            if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line)
                            {
                                if (_SelectedItems.First() is Polygon)
                                {
                                    Polygon poly = _SelectedItems.First() as Polygon;
                                    double shiftValueX = poly.Margin.Left;
                                    double shiftValueY = poly.Margin.Top;
                                    // start holds the click minus the first selected item's
                                    // current margin, so a click at (100,50) on a polygon with
                                    // margin (10,5) stores (90,45); only polygons and lines set
                                    // start here.
                                    start = new System.Windows.Point(endpoint.X - shiftValueX, endpoint.Y - shiftValueY);
                                }
                                else if (_SelectedItems.First() is Line)
                                {
                                    Line line = _SelectedItems.First() as Line;
                                    double shiftValueX = line.Margin.Left;
                                    double shiftValueY = line.Margin.Top;
                                    start = new System.Windows.Point(endpoint.X - shiftValueX, endpoint.Y - shiftValueY);
                                }
                            }
                        }
                        // _MoveObject turns on only when the click actually selected something, so
                        // a click on empty canvas stays in the picking state.
                        if (_SelectedItems.Count > 0)
                            _MoveObject = true;
                        else
                            _MoveObject = false;
                    }
                    else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count > 0 && !_MoveObject)
                    {
                        // A selection made earlier, such as with the Select tool, is used here;
                        // the offset is recorded the same way, and the move begins even when the
                        // first item is neither a polygon nor a line.
                        Point endpoint = e.GetPosition(DrawingCanvas);
                        endpoint = GetClosestPoint(endpoint);
                        if (_SelectedItems.Count > 0)
                        {
                            if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line)
                            {
                                if (_SelectedItems.First() is Polygon)
                                {
                                    Polygon poly = _SelectedItems.First() as Polygon;
                                    double shiftValueX = poly.Margin.Left;
                                    double shiftValueY = poly.Margin.Top;
                                    start = new System.Windows.Point(endpoint.X - shiftValueX, endpoint.Y - shiftValueY);
                                }
                                else if (_SelectedItems.First() is Line)
                                {
                                    Line line = _SelectedItems.First() as Line;
                                    double shiftValueX = line.Margin.Left;
                                    double shiftValueY = line.Margin.Top;
                                    start = new System.Windows.Point(endpoint.X - shiftValueX, endpoint.Y - shiftValueY);
                                }
                            }
                        }
                        _MoveObject = true;
                    }
                    else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count > 0 && _MoveObject)
                    {
                        // The finishing click resets start and leaves move mode before the offset
                        // is applied.
                        start = new System.Windows.Point();
                        _MoveObject = false;
                        // The margin is folded into the shape only when exactly one polygon or
                        // line is selected; with several items selected, their margins are left as
                        // they are.
                        if (_SelectedItems.Count == 1)
                        {
                            if (_SelectedItems.First() is Polygon)
                            {
                                Polygon poly = _SelectedItems.First() as Polygon;
                                if (poly.Margin.Left != 0 || poly.Margin.Top != 0)
                                {
                                    double shiftValueX = poly.Margin.Left;
                                    double shiftValueY = poly.Margin.Top;
                                    // The margin is passed as the X and Y shift and then zeroed,
                                    // so with a margin of (15,-5) the shape is not offset a second
                                    // time by a leftover margin.
                                    MovePolygon(poly, shiftValueX, shiftValueY);
                                    poly.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                                }
                            }
                            else if (_SelectedItems.First() is Line)
                            {
                                Line line = _SelectedItems.First() as Line;
                                if (line.Margin.Left != 0 || line.Margin.Top != 0)
                                {
                                    double shiftValueX = line.Margin.Left;
                                    double shiftValueY = line.Margin.Top;
                                    MoveLine(line, shiftValueX, shiftValueY);
                                    line.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                                }
                            }
                        }
                        // Every item is unselected at the end, including any that were not
                        // shifted.
                        UnSelectAllDrawingCanvasItems();
                    }
                }
                else if (e.LeftButton == MouseButtonState.Released
                    && e.RightButton == MouseButtonState.Pressed
                    && e.MiddleButton == MouseButtonState.Released)
                {
                    // Right-click with the Select tool replaces the selection with the items under
                    // the pointer, ignoring CTRL and passing true where the left-click path passes
                    // false.
                    if (ActiveToolTb.Text == "Select")
                    {
                        UnSelectAllDrawingCanvasItems();
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");
                        foreach (UIElement child in DrawingCanvas.Children)
                        {
                            if (child.IsMouseOver)
                            {
                                SelectDrawingCanvasElement(Brushes.DeepSkyBlue, child, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the user sees no message for a failed
                // click.
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Picks an arc sweep direction from the diagonal between two points in canvas coordinates,
        /// where Y grows downward: an end down-right or up-left of the start gives
        /// Counterclockwise, the other two diagonals give Clockwise, and a shared X or Y falls back
        /// to Clockwise. For start (0,0) and end (10,10) the result is Counterclockwise.
        /// </summary>
        private SweepDirection GetSweepDirection(Point start, Point end)
        {
            SweepDirection s = SweepDirection.Clockwise;

            // This gets the angle density
            if (start.X < end.X && start.Y < end.Y)
                s = SweepDirection.Counterclockwise;
            else if (start.X > end.X && start.Y < end.Y)
                s = SweepDirection.Clockwise;
            else if (start.X < end.X && start.Y > end.Y)
                s = SweepDirection.Clockwise;
            else if (start.X > end.X && start.Y > end.Y)
                s = SweepDirection.Counterclockwise;

            return s;
        }

        /// <summary>
        /// Any mouse-up while the middle button is not held clears _panDC, so releasing the middle
        /// button stops panning, and so does releasing another button once the middle one is
        /// already up.
        /// </summary>
        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Released)
            {
                _panDC = false;
            }
        }
    }
}
