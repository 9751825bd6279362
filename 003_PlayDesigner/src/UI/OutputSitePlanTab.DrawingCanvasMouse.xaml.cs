/*
 * Handles mouse and button input on the site-plan drawing canvas. It covers two-click drawing of
 * arcs, lines, rectangles, ellipses and polygons, plus selection, distance measurement, dragging
 * shapes by their margins, middle-button panning, wheel zoom and nudging the underlay image. The
 * handlers share state fields: startpressed marks that a first point has been taken, start holds
 * the anchor point, _SelectedItems and _MovePoly drive the move cycle, and _panDC with temp drive
 * panning. MouseDown commits shapes and advances these states, while MouseMove reads the same
 * state to draw rubber-band previews tagged "TEMP", which each later step removes through
 * RemoveTempElements before drawing again. The text of ActiveToolTb chooses which branch runs.
 */
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using StringHelper;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        #region PlanTab Actions

        #region Button Clicks

        /// <summary>
        /// Nudges the underlay image by changing its margin. Each RepeatButton carries its
        /// direction in Tag ("Up", "Down", "Left" or "Right"), and the step size comes from
        /// MoveIncrementTb.
        /// </summary>
        private void BtnMoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                RepeatButton btn = sender as RepeatButton;
                string direction = btn.Tag.ToString();
                double incr = 0d;
                // TryParse leaves incr at 0 on unparsable text, so a bad increment makes every
                // click a no-op rather than an error.
                double.TryParse(MoveIncrementTb.Text.Trim(), out incr);

                Thickness current = UnderlayImage.Margin;
                // Only Top and Left are ever changed, and Right and Bottom keep their values. "Up"
                // adds to Top and "Down" subtracts; "Left" adds to Left and "Right" subtracts. For
                // example, Top 10 with increment 5 becomes 15 after "Up". An unknown tag falls
                // through, and the margin is stored unchanged.
                switch (direction)
                {
                    case "Up":
                        UnderlayImage.Margin = new Thickness(current.Left, current.Top + incr, current.Right, current.Bottom);
                        break;

                    case "Down":
                        UnderlayImage.Margin = new Thickness(current.Left, current.Top - incr, current.Right, current.Bottom);
                        break;

                    case "Left":
                        UnderlayImage.Margin = new Thickness(current.Left + incr, current.Top, current.Right, current.Bottom);
                        break;

                    case "Right":
                        UnderlayImage.Margin = new Thickness(current.Left - incr, current.Top, current.Right, current.Bottom);
                        break;
                }

                // The resulting margin is copied into _StructProperties so the underlay offset is
                // kept with the plan's other properties.
                _StructProperties.UnderlayMargin = UnderlayImage.Margin;
            }
        }

        #endregion Button Clicks

        #region Capture Shapes

        /// <summary>
        /// Dispatches a canvas click by the active tool, and only handles clicks with exactly one
        /// button down. Left alone drives drawing, measuring and moving; right alone only reselects
        /// under the Select tool. Drawing tools use startpressed as a two-click state: the first
        /// click stores start, and the second builds the shape from start to the click and clears
        /// startpressed.
        /// </summary>
        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            /* left mouse button */
            if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released && e.MiddleButton == MouseButtonState.Released)
            {
                double snapRadius = 0;
                // A missing or unparsable snap radius becomes 0 and is passed to GetToolStart and
                // GetToolEnd as it is.
                double.TryParse(SnapRediusTb.Text.Trim(), out snapRadius);

                //Draw an arc
                if (ActiveToolTb.Text == "Arc")
                {
                    if (startpressed == false)
                    {
                        Console.Beep(600, 40);
                        start = e.GetPosition(DrawingCanvas);
                        if (SnapSwitch.IsChecked == true)
                        {
                            // Snapping folds over every canvas child in order. Each GetToolStart
                            // call receives the point left by the previous one, so a later child
                            // can move the point again.
                            foreach (var item in DrawingCanvas.Children)
                            {
                                start = GetToolStart(item, snapRadius, start);
                            }
                        }
                        // startPoint keeps a copy of the snapped first point alongside start.
                        startPoint = new Point(start.X, start.Y);
                        startpressed = true;
                    }
                    else
                    {
                        Console.Beep(900, 40);
                        /* Remove the old drag element */
                        RemoveTempElements("TEMP");
                        Point end = e.GetPosition(DrawingCanvas);

                        if (SnapSwitch.IsChecked == true)
                        {
                            foreach (var item in DrawingCanvas.Children)
                            {
                                end = GetToolEnd(item, snapRadius, end);
                            }
                        }

                        // Arc size is the absolute rounded difference of the endpoints; for
                        // example, start (10, 20) and end (40, 5.4) give size (30, 15).
                        double sizeX = 0;
                        if (start.X > end.X) sizeX = Math.Round((start.X - end.X), 0); else sizeX = Math.Round((end.X - start.X), 0);
                        double sizeY = 0;
                        if (start.Y > end.Y) sizeY = Math.Round((start.Y - end.Y), 0); else sizeY = Math.Round((end.Y - start.Y), 0);

                        Size size = new Size(sizeX, sizeY);
                        // Arcs are always built as small arcs with the sweep direction held in
                        // _SweepDir. The preview in MouseMove uses the same values, so the
                        // committed arc matches what was shown.
                        bool isLargeArc = false;

                        UtilityMsgTb.Text = String.Empty;

                        var arc = CreateArcSegment("ARC", start, end, 1d, 0d, size, isLargeArc, _SweepDir, Brushes.Black);
                        // Resetting endPoint and startpressed returns the tool to waiting for a
                        // new first click.
                        endPoint = new Point();
                        startpressed = false;
                        DrawingCanvas.Children.Add(arc);
                    }
                }

                //Draw a line
                else if (ActiveToolTb.Text == "Line")
                {
                    if (startpressed == false)
                    {
                        Console.Beep(600, 40);
                        start = e.GetPosition(DrawingCanvas);
                        if (SnapSwitch.IsChecked == true)
                        {
                            foreach (var item in DrawingCanvas.Children)
                            {
                                start = GetToolStart(item, snapRadius, start);
                            }
                        }
                        startPoint = new Point(start.X, start.Y);
                        startpressed = true;
                    }
                    else
                    {
                        Console.Beep(900, 40);
                        RemoveTempElements("TEMP");
                        Point end = e.GetPosition(DrawingCanvas);
                        if (SnapSwitch.IsChecked == true)
                        {
                            foreach (var item in DrawingCanvas.Children)
                            {
                                end = GetToolEnd(item, snapRadius, end);
                            }
                        }

                        // Lines snap at both ends and are tagged "LINE".
                        Line line = CreateLine(start, end, 1d, 1d, "LINE", Brushes.Black);
                        endPoint = new Point();
                        startpressed = false;
                        DrawingCanvas.Children.Add(line);
                    }
                }

                //Draw a rectangle
                else if (ActiveToolTb.Text == "Rectangle")
                {
                    if (startpressed == false)
                    {
                        // A preset size in _RectangleWidth and _RectangleHeight turns the
                        // rectangle into a single-click placement; with both at zero, the usual
                        // two-click drag is used.
                        if (_RectangleWidth == 0 && _RectangleHeight == 0)
                        {
                            Console.Beep(600, 40);
                            start = e.GetPosition(DrawingCanvas);
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    start = GetToolStart(item, snapRadius, start);
                                }
                            }
                            startPoint = new Point(start.X, start.Y);
                            startpressed = true;
                        }

                        else
                        {
                            // The preset path runs both clicks' steps at once. The click becomes
                            // the corner without snapping, and the opposite corner is the click
                            // plus the preset size; only that corner is snapped. For example, a
                            // click at (100, 50) with a 40 by 20 preset gives an end of (140, 70).
                            Console.Beep(600, 40);
                            start = e.GetPosition(DrawingCanvas);
                            startPoint = new Point(start.X, start.Y);
                            startpressed = true;

                            Console.Beep(900, 40);
                            RemoveTempElements("TEMP");
                            Point end = new Point(start.X + _RectangleWidth, start.Y + _RectangleHeight);
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    end = GetToolEnd(item, snapRadius, end);
                                }
                            }

                            Polygon poly = CreateRectangle(start, end, 1d, 1d, "RECTANGLE", Brushes.Black, true);
                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(poly);

                            // The preset is used up, so the next rectangle goes back to the
                            // interactive two-click mode unless a size is set again.
                            _RectangleWidth = 0;
                            _RectangleHeight = 0;
                        }
                    }
                    else
                    {
                        // On the second click of an interactive rectangle, the end point is taken
                        // as clicked, without snapping.
                        Console.Beep(900, 40);
                        RemoveTempElements("TEMP");
                        Point end = e.GetPosition(DrawingCanvas);

                        Polygon poly = CreateRectangle(start, end, 1d, 1d, "RECTANGLE", Brushes.Black, true);
                        endPoint = new Point();
                        startpressed = false;
                        DrawingCanvas.Children.Add(poly);
                    }
                }

                //Draw an ellipse
                else if (ActiveToolTb.Text == "Ellipse")
                {
                    if (startpressed == false)
                    {
                        // Ellipses follow the same rules as rectangles: a preset in _EllipseWidth
                        // and _EllipseHeight places one at the click, and otherwise two clicks are
                        // used.
                        if (_EllipseWidth == 0 && _EllipseHeight == 0)
                        {
                            Console.Beep(600, 40);
                            start = e.GetPosition(DrawingCanvas);
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    start = GetToolStart(item, snapRadius, start);
                                }
                            }
                            startPoint = new Point(start.X, start.Y);
                            startpressed = true;
                        }
                        else
                        {
                            Console.Beep(600, 40);
                            start = e.GetPosition(DrawingCanvas);
                            startPoint = new Point(start.X, start.Y);
                            startpressed = true;

                            Console.Beep(900, 40);
                            RemoveTempElements("TEMP");
                            Point end = new Point(start.X + _EllipseWidth, start.Y + _EllipseHeight);
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    end = GetToolEnd(item, snapRadius, end);
                                }
                            }

                            Ellipse ellipse = CreateEllipse(start, end, 1d, 1d, "ELLIPSE", Brushes.Black, true);
                            endPoint = new Point();
                            startpressed = false;
                            DrawingCanvas.Children.Add(ellipse);

                            // As with rectangles, the preset is used once and then cleared.
                            _EllipseWidth = 0;
                            _EllipseHeight = 0;
                        }
                    }
                    else
                    {
                        // The second click of an interactive ellipse is also used without
                        // snapping.
                        Console.Beep(900, 40);
                        RemoveTempElements("TEMP");
                        Point end = e.GetPosition(DrawingCanvas);

                        Ellipse ellipse = CreateEllipse(start, end, 1d, 1d, "ELLIPSE", Brushes.Black, true);
                        endPoint = new Point();
                        startpressed = false;
                        DrawingCanvas.Children.Add(ellipse);
                    }
                }

                //Draw a polygon
                else if (ActiveToolTb.Text == "Polygon")
                {
                    // A polygon is collected vertex by vertex into PolygonPoints, with polycount
                    // shown in PolyCountTb.
                    if (startpressed == false)
                    {
                        Console.Beep(600, 40);
                        start = e.GetPosition(DrawingCanvas);
                        if (SnapSwitch.IsChecked == true)
                        {
                            foreach (var item in DrawingCanvas.Children)
                            {
                                // Only existing polygons are snap targets for the first vertex,
                                // while later vertices snap against every child.
                                if (item is Polygon) start = GetToolStart(item, snapRadius, start);
                            }
                        }
                        startPoint = new Point(start.X, start.Y);
                        PolygonPoints.Add(new Point(start.X, start.Y));
                        polycount = 1;
                        PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                        startpressed = true;
                    }
                    else
                    {
                        Console.Beep(900, 40);
                        RemoveTempElements("TEMP");
                        Point end = e.GetPosition(DrawingCanvas);
                        if (SnapSwitch.IsChecked == true)
                        {
                            foreach (var item in DrawingCanvas.Children)
                            {
                                end = GetToolEnd(item, snapRadius, end);
                            }
                        }

                        // This CreateLine overload adds the segment to DrawingCanvas itself and
                        // returns a point that replaces end, so the stored vertex is whatever the
                        // overload returns. Segments are tagged "FINAL" and drawn in blue.
                        end = CreateLine(start, end, 1d, 1d, "FINAL", Brushes.DeepSkyBlue, DrawingCanvas);
                        endPoint = new Point(end.X, end.Y);
                        PolygonPoints.Add(new Point(end.X, end.Y));
                        polycount++;
                        PolyCountTb.Text = polycount > 0 ? polycount.ToString() : string.Empty;
                        // Moving start to the new vertex makes both the next segment and the
                        // rubber band in MouseMove begin here. startpressed stays true in this
                        // handler, so every further click adds another vertex.
                        start = new Point(end.X, end.Y);
                    }
                }

                //Select an Element
                else if (ActiveToolTb.Text == "Select")
                {
                    // Clearing TEMP and FINAL here also discards any unfinished polygon segments.
                    UnSelectAll();
                    RemoveTempElements("TEMP");
                    RemoveTempElements("FINAL");

                    // SelectElement is called with unselect true, so each hit clears the previous
                    // one. When shapes overlap under the cursor, only the last one in Children
                    // order stays selected.
                    foreach (UIElement element in DrawingCanvas.Children)
                    {
                        if (element.IsMouseOver)
                        {
                            SelectElement(element, true);
                        }
                    }
                }

                //Select the Measure Element
                else if (ActiveToolTb.Text == "Measure")
                {
                    // With _MeasurePoly false, the Measure tool only selects the element under the
                    // cursor, as Select does; with it true, it measures between two clicked
                    // points.
                    if (_MeasurePoly == false)
                    {
                        UnSelectAll();
                        RemoveTempElements("TEMP");
                        RemoveTempElements("FINAL");

                        foreach (UIElement element in DrawingCanvas.Children)
                        {
                            if (element.IsMouseOver)
                            {
                                SelectElement(element, true);
                            }
                        }
                    }
                    else
                    {
                        /*If start point is not set - start the setting process */
                        if (startpressed == false)
                        {
                            UtilityMsgTb.Text = "Click on a drawing element to set the measurement end point.";
                            Point sp = e.GetPosition(DrawingCanvas);
                            start = sp;
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    start = GetToolStart(item, snapRadius, start);
                                }
                            }
                            // A zero-length red line marks the snapped start point. It is tagged
                            // "TEMP" so it is removed once the measurement is shown.
                            CreateLine(start, start, 1d, 4d, "TEMP", Brushes.Red, DrawingCanvas);
                            startpressed = true;
                        }

                        /*Else finish the measurement */
                        else
                        {
                            Point ep = e.GetPosition(DrawingCanvas);
                            endPoint = ep;
                            if (SnapSwitch.IsChecked == true)
                            {
                                foreach (var item in DrawingCanvas.Children)
                                {
                                    endPoint = GetToolEnd(item, snapRadius, endPoint);
                                }
                            }
                            CreateLine(endPoint, endPoint, 1d, 4d, "TEMP", Brushes.Red, DrawingCanvas);
                            CreateLine(start, endPoint, 1d, 2d, "TEMP", Brushes.Red, DrawingCanvas);

                            startpressed = false;
                            double measurement = GetDistance(start, endPoint);
                            // Canvas units are treated as inches: the distance is divided by 12
                            // for feet and multiplied by 0.3048 for meters, so 120 gives 10 feet
                            // and 3.048 m.
                            double measurementM = (measurement / 12) * 0.3048;

                            string txt = String.Format("Distance(Inches):\t{0}\"\nDistance (Feet):\t{1}\nDistance (Meters):\t{2}",
                                                        Math.Round(measurement, 0),
                                                        StringHelper.Numbers.ConvertToArchitecturalText(measurement, 1.0),
                                                        Math.Round(measurementM, 4).ToString() + "m");
                            // MessageBox.Show is modal, so the red markers stay visible until the
                            // dialog is closed and are removed only after that.
                            MessageBox.Show(txt, "Measure Distance", MessageBoxButton.OK);

                            Thread.Sleep(60);

                            RemoveTempElements("TEMP");
                            UtilityMsgTb.Text = String.Empty;
                        }
                    }
                }

                //Move
                else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count == 0 && _MovePoly == false)
                {
                    /* deselect previously selected items and select the item mouse is over*/
                    UnSelectAll();
                    // Move runs as a three-state cycle chosen by _SelectedItems.Count and
                    // _MovePoly: pick and start dragging, start dragging an existing selection, or
                    // drop. In this first state nothing is selected, so the element under the
                    // cursor is selected here.
                    RemoveTempElements("TEMP");
                    RemoveTempElements("FINAL");
                    foreach (UIElement element in DrawingCanvas.Children)
                    {
                        if (element.IsMouseOver) SelectElement(element, true);
                    }

                    /* get the items initial start point */
                    Console.Beep(900, 40);
                    Point sp = e.GetPosition(DrawingCanvas);

                    if (_SelectedItems.Count > 0)
                    {
                        // start is stored as the click minus the shape's current margin, so
                        // MouseMove can set the margin to cursor minus start without a jump. With
                        // Margin.Left 30 and a click at X 100, start.X is 70, and moving to 110
                        // sets Margin.Left to 40. Ellipses can be selected but are not handled
                        // here or in MouseMove, so they do not follow the cursor.
                        if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line || _SelectedItems.First() is Path)
                        {
                            if (_SelectedItems.First() is Polygon)
                            {
                                Polygon poly = _SelectedItems.First() as Polygon;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }

                            else if (_SelectedItems.First() is Line)
                            {
                                Line poly = _SelectedItems.First() as Line;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }

                            else if (_SelectedItems.First() is Path)
                            {
                                Path poly = _SelectedItems.First() as Path;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }
                        }
                    }

                    // Dragging begins only if the click actually hit an element; otherwise the
                    // tool stays in this state.
                    if (_SelectedItems.Count > 0) _MovePoly = true;
                    else _MovePoly = false;
                }

                else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count > 0 && _MovePoly == false)
                {
                    // Second state: a selection already exists, for instance from another tool, so
                    // the click only records the offset and starts dragging.
                    Console.Beep(900, 40);
                    Point sp = e.GetPosition(DrawingCanvas);

                    if (_SelectedItems.Count > 0)
                    {
                        if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line || _SelectedItems.First() is Path)
                        {
                            if (_SelectedItems.First() is Polygon)
                            {
                                Polygon poly = _SelectedItems.First() as Polygon;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }

                            else if (_SelectedItems.First() is Line)
                            {
                                Line poly = _SelectedItems.First() as Line;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }

                            else if (_SelectedItems.First() is Path)
                            {
                                Path poly = _SelectedItems.First() as Path;
                                double ofx = poly.Margin.Left, ofy = poly.Margin.Top;
                                start = new Point(sp.X - ofx, sp.Y - ofy);
                            }
                        }
                    }
                    _MovePoly = true;
                }

                else if (ActiveToolTb.Text == "Move" && _SelectedItems.Count > 0 && _MovePoly == true)
                {
                    // Third state: a click while dragging drops the shape where it is. Its margin
                    // keeps the offset, and the selection is cleared so the next click starts a
                    // new pick.
                    Console.Beep(600, 40);
                    start = new Point();
                    _MovePoly = false;
                    UnSelectAll();
                }
            }

            /* right mouse button*/
            else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed && e.MiddleButton == MouseButtonState.Released)
            {
                //Select
                if (ActiveToolTb.Text == "Select")
                {
                    // Right-click under Select repeats the left-click selection, so the element
                    // under the cursor is selected and, through SelectElement, gets its context
                    // menu.
                    UnSelectAll();
                    RemoveTempElements("TEMP");
                    RemoveTempElements("FINAL");

                    foreach (UIElement element in DrawingCanvas.Children)
                    {
                        if (element.IsMouseOver)
                        {
                            SelectElement(element, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a middle-button pan. The check is on the middle button's state, so releasing any
        /// button while the middle one is up also clears _panDC.
        /// </summary>
        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Released)
            {
                _panDC = false;
            }
        }

        /// <summary>
        /// Draws the preview for the active drawing tool, drags the shape being moved and pans with
        /// the middle button. Previews are redrawn from scratch on every move: the old "TEMP"
        /// element is removed, and a new one is built from start to the raw cursor position,
        /// without snapping.
        /// </summary>
        private void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point end = e.GetPosition(DrawingCanvas);

            if (ActiveToolTb.Text == "Polygon" && startpressed == true)
            {
                RemoveTempElements("TEMP");
                CreateLine(start, end, 0.6, 1.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
            }

            else if (ActiveToolTb.Text == "Rectangle" && startpressed == true)
            {
                RemoveTempElements("TEMP");
                // The final argument is false here and true when the rectangle is committed in
                // MouseDown.
                Polygon poly = CreateRectangle(start, end, 0.6, 1.0, "TEMP", Brushes.DeepSkyBlue, false);
                DrawingCanvas.Children.Add(poly);
            }

            else if (ActiveToolTb.Text == "Ellipse" && startpressed == true)
            {
                RemoveTempElements("TEMP");
                Ellipse ellipse = CreateEllipse(start, end, 0.6, 1.0, "TEMP", Brushes.DeepSkyBlue, false);
                DrawingCanvas.Children.Add(ellipse);
            }

            else if (ActiveToolTb.Text == "Line" && startpressed == true)
            {
                RemoveTempElements("TEMP");
                CreateLine(start, end, 0.6, 1.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
            }

            else if (ActiveToolTb.Text == "Arc" && startpressed == true)
            {
                RemoveTempElements("TEMP");

                UtilityMsgTb.Text = String.Empty;

                double sizeX = 0;
                if (start.X > end.X) sizeX = Math.Round((start.X - end.X), 0); else sizeX = Math.Round((end.X - start.X), 0);
                double sizeY = 0;
                if (start.Y > end.Y) sizeY = Math.Round((start.Y - end.Y), 0); else sizeY = Math.Round((end.Y - start.Y), 0);

                Size size = new Size(sizeX, sizeY);
                bool isLargeArc = false;

                // The arc's size, sweep direction and large-arc flag are shown in UtilityMsgTb
                // while dragging; MouseDown clears the text when the arc is committed.
                UtilityMsgTb.Text = string.Format("xsize: {0} ysize: {1} sweepdir: {2} islarge: {3} rotation angle: {4}",
                                                  sizeX,
                                                  sizeY,
                                                  (_SweepDir == SweepDirection.Clockwise) ? "CW" : "CCW",
                                                  (isLargeArc == true) ? "yes" : "no",
                                                  0);

                var arc = CreateArcSegment("TEMP", start, end, 1d, 0d, size, isLargeArc, _SweepDir, Brushes.DeepSkyBlue);
                // The preview is excluded from hit testing, so it does not take mouse events or
                // IsMouseOver from the canvas elements beneath it.
                arc.IsHitTestVisible = false;
                DrawingCanvas.Children.Add(arc);
            }

            else if (ActiveToolTb.Text == "Move" && _MovePoly == true)
            {
                if (_SelectedItems.Count > 0)
                {
                    if (_SelectedItems.First() is Polygon || _SelectedItems.First() is Line || _SelectedItems.First() is Path)
                    {
                        if (_SelectedItems.First() is Polygon)
                        {
                            Polygon poly = _SelectedItems.First() as Polygon;

                            // Magnitude and sign are computed separately, but the result on each
                            // axis is end minus start. With start (70, 20) and the cursor at (110,
                            // 5), the margin becomes (40, -15).
                            double xgap = (end.X > start.X) ? end.X - start.X : start.X - end.X;
                            double ygap = (end.Y > start.Y) ? end.Y - start.Y : start.Y - end.Y;
                            if (end.X < start.X) xgap *= -1;
                            if (end.Y < start.Y) ygap *= -1;

                            // The margin is replaced outright, setting Right and Bottom to 0
                            // whatever they were before.
                            poly.Margin = new Thickness(xgap, ygap, 0, 0);
                        }

                        else if (_SelectedItems.First() is Line)
                        {
                            Line poly = _SelectedItems.First() as Line;

                            double xgap = (end.X > start.X) ? end.X - start.X : start.X - end.X;
                            double ygap = (end.Y > start.Y) ? end.Y - start.Y : start.Y - end.Y;
                            if (end.X < start.X) xgap *= -1;
                            if (end.Y < start.Y) ygap *= -1;

                            poly.Margin = new Thickness(xgap, ygap, 0, 0);
                        }

                        else if (_SelectedItems.First() is Path)
                        {
                            Path poly = _SelectedItems.First() as Path;

                            double xgap = (end.X > start.X) ? end.X - start.X : start.X - end.X;
                            double ygap = (end.Y > start.Y) ? end.Y - start.Y : start.Y - end.Y;
                            if (end.X < start.X) xgap *= -1;
                            if (end.Y < start.Y) ygap *= -1;

                            poly.Margin = new Thickness(xgap, ygap, 0, 0);
                        }
                    }
                }
            }

            /* if zoomed in allow panning it*/
            if (e.MiddleButton == MouseButtonState.Pressed && Scroller != null)
            {
                // The first move with the middle button down records the anchor in temp. The next
                // block then runs in the same event with current equal to temp, so that first pan
                // step is zero.
                if (_panDC == false)
                {
                    _panDC = true;
                    temp = e.GetPosition(DrawingCanvas);
                }
            }

            if (e.MiddleButton == MouseButtonState.Pressed && Scroller != null)
            {
                if (_panDC == true)
                {
                    Point current = e.GetPosition(DrawingCanvas);
                    // Both branches reduce to temp minus current, so dragging right by 10 gives
                    // -10 and scrolls the view left. The step is scaled by CurrentZoomFactor
                    // before being added to the scroll offsets.
                    double xpan = current.X > temp.X ? -(current.X - temp.X) : temp.X - current.X;
                    double ypan = current.Y > temp.Y ? -(current.Y - temp.Y) : temp.Y - current.Y;

                    Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + (xpan * CurrentZoomFactor));
                    Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset + (ypan * CurrentZoomFactor));
                }
            }
        }

        /// <summary>
        /// Positive wheel deltas zoom by ZoomFactor and negative ones by its inverse. The integer
        /// division of Delta by its absolute value yields 1 or -1, so wheel speed does not change
        /// the step.
        /// </summary>
        private void DrawingCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double angle = e.Delta / Math.Abs(e.Delta) == 1 ? ZoomFactor : 1 / ZoomFactor;
            Zoom(angle, e);
        }

        /// <summary>
        /// Clears the selection list and resets every Polygon, Line, Ellipse and Path on the
        /// canvas, selected or not, to a black stroke with no glow effect. Context menus are
        /// removed from polygons, lines and ellipses, but a Path keeps its menu.
        /// </summary>
        private void UnSelectAll()
        {
            _SelectedItems.Clear();

            foreach (UIElement element in DrawingCanvas.Children)
            {
                if (element is Polygon)
                {
                    Polygon e = element as Polygon;
                    e.Effect = null;
                    e.ContextMenu = null;
                    e.Stroke = Brushes.Black;
                }
                else if (element is Line)
                {
                    Line e = element as Line;
                    e.Effect = null;
                    e.ContextMenu = null;
                    e.Stroke = Brushes.Black;
                }
                else if (element is Ellipse)
                {
                    Ellipse e = element as Ellipse;
                    e.Effect = null;
                    e.ContextMenu = null;
                    e.Stroke = Brushes.Black;
                }
                else if (element is Path)
                {
                    Path e = element as Path;
                    e.Effect = null;
                    e.Stroke = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Highlights one element with _GlowEffect and a blue stroke and appends it to
        /// _SelectedItems. With unselect true, the earlier selection is cleared first, so only this
        /// element remains. The glow is applied and the element stored whatever its type.
        /// </summary>
        public void SelectElement(UIElement element, bool unselect)
        {
            if (unselect) UnSelectAll();

            element.Effect = _GlowEffect;

            if (element is Polygon)
            {
                Polygon p = element as Polygon;
                // Context menus are attached only under the Select tool. Under Move or Measure a
                // selected shape gets none, so right-click editing is tied to Select.
                if (ActiveToolTb.Text == "Select") p.ContextMenu = CreatePolyContextMenu(p);
                else p.ContextMenu = null;
                p.Stroke = Brushes.DeepSkyBlue;
            }

            else if (element is Line)
            {
                Line p = element as Line;
                p.Stroke = Brushes.DeepSkyBlue;
                if (ActiveToolTb.Text == "Select") p.ContextMenu = CreateLineContextMenu(p);
                else p.ContextMenu = null;
            }

            else if (element is Ellipse)
            {
                Ellipse p = element as Ellipse;
                p.Stroke = Brushes.DeepSkyBlue;
                if (ActiveToolTb.Text == "Select") p.ContextMenu = CreateEllipseContextMenu(p);
                else p.ContextMenu = null;
            }

            else if (element is Path)
            {
                Path p = element as Path;
                p.Stroke = Brushes.DeepSkyBlue;
                if (ActiveToolTb.Text == "Select") p.ContextMenu = CreateArcContextMenu(p);
                else p.ContextMenu = null;
            }

            _SelectedItems.Add(element);
        }

        #endregion Capture Shapes

        #endregion PlanTab Actions
    }
}
