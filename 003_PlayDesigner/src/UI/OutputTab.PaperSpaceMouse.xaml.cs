/*
 * Handles mouse input on the output tab's paper-space canvas: middle-button panning, two-click
 * Shift measurement, dragging out new text boxes and leader lines, moving and resizing existing
 * text boxes, wheel zoom, nudging dimension labels and stepping font sizes. PaperSpace_MouseDown
 * starts an operation by setting a flag such as _textIsRunning, _addLeaderActive or
 * _MiddleButtonDown. PaperSpace_MouseMove updates the matching preview on every move while that
 * flag is set. PaperSpace_MouseUp, or the next left click for text moves and resizes, finishes the
 * operation and clears the flag. Panning keeps its anchor in _DragPoint, where (0,0) means no
 * anchor yet, and MouseUp resets it to that value.
 */
using System;
using HtmlAgilityPack;
using Microsoft.Win32;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class OutputTab : System.Windows.Controls.TabItem
    {
        /// <summary>
        /// Scrolls the Scroller by an amount proportional to the cursor's distance from an anchor
        /// point, so holding the cursor further from the anchor scrolls faster on each move event.
        /// The first call after a reset stores StartingMousePosition in _DragPoint. Later calls
        /// ignore the passed position and measure from that stored anchor.
        /// </summary>
        private void Pan_Viewport(System.Windows.Point StartingMousePosition, System.Windows.Input.MouseEventArgs e)
        {

            // Check if the drag point has already been set
            // If so, we will be using the provided drag point instead
            // of the original mouse position until the drag is reset
            if (_DragPoint == new System.Windows.Point(0, 0))
            {
                _DragPoint = StartingMousePosition;
            }
            else
                StartingMousePosition = _DragPoint;



            // Remove the previous lines from the screen
            if (_Hline.Tag != null) PaperSpace.Children.Remove(_Hline);
            // Each guide is removed only if its Tag is set, and a Tag is only assigned when the
            // guide shapes are built below. A field that was never given a guide shape is
            // therefore skipped.
            if (_Vline.Tag != null) PaperSpace.Children.Remove(_Vline);
            if (_MHline.Tag != null) PaperSpace.Children.Remove(_MHline);
            if (_MVline.Tag != null) PaperSpace.Children.Remove(_MVline);
            if (_VectorLine.Tag != null) PaperSpace.Children.Remove(_VectorLine);


            // Get the current position of the mouse
            System.Windows.Point CurrentMousePosition = e.GetPosition(PaperSpace);
            // These starting values are replaced before use whenever the cursor is off the anchor
            // on that axis. If the cursor is level with the anchor, that axis does not scroll.
            double HorizontalMovement = 20;
            double VerticalMovement = 20;
            double Distance = 100;
            bool drawLines = false;
            bool showTelemetry = false;

            // "?" remains in the telemetry text for any axis that did not move on this event.
            string currentDirectionH = "?";
            string currentDirectionV = "?";
            if (drawLines)
            {
                // The anchor crosshair spans Distance / 2 on each side of the anchor, so each arm
                // is 100 units long with Distance at 100.
                System.Windows.Point start1 = new System.Windows.Point(StartingMousePosition.X - Distance / 2, StartingMousePosition.Y);
                System.Windows.Point end1 = new System.Windows.Point(StartingMousePosition.X + Distance / 2, StartingMousePosition.Y);

                System.Windows.Point start2 = new System.Windows.Point(StartingMousePosition.X, StartingMousePosition.Y - Distance / 2);
                System.Windows.Point end2 = new System.Windows.Point(StartingMousePosition.X, StartingMousePosition.Y + Distance / 2);


                System.Windows.Media.LineGeometry GLineH = new System.Windows.Media.LineGeometry();
                GLineH.StartPoint = start1;
                GLineH.EndPoint = end1;


                System.Windows.Media.LineGeometry GLineV = new System.Windows.Media.LineGeometry();
                GLineV.StartPoint = start2;
                GLineV.EndPoint = end2;


                System.Windows.Shapes.Path HLine = new System.Windows.Shapes.Path();
                HLine.Stroke = System.Windows.Media.Brushes.Green;
                HLine.StrokeThickness = 2;
                HLine.Opacity = 0.8;
                HLine.Data = GLineH;
                HLine.Tag = "H";

                System.Windows.Shapes.Path VLine = new System.Windows.Shapes.Path();
                VLine.Stroke = System.Windows.Media.Brushes.Red;
                VLine.StrokeThickness = 2;
                VLine.Opacity = 0.8;
                VLine.Data = GLineV;
                VLine.Tag = "V";

                _Hline = HLine;
                _Vline = VLine;
                PaperSpace.Children.Add(HLine);
                PaperSpace.Children.Add(VLine);



                // The cursor crosshair uses Distance / 10 on each side, giving 20-unit arms
                // centred on the current mouse position.
                start1 = new System.Windows.Point(CurrentMousePosition.X - Distance / 10, CurrentMousePosition.Y);
                end1 = new System.Windows.Point(CurrentMousePosition.X + Distance / 10, CurrentMousePosition.Y);

                start2 = new System.Windows.Point(CurrentMousePosition.X, CurrentMousePosition.Y - Distance / 10);
                end2 = new System.Windows.Point(CurrentMousePosition.X, CurrentMousePosition.Y + Distance / 10);

                GLineH = new System.Windows.Media.LineGeometry();
                GLineH.StartPoint = start1;
                GLineH.EndPoint = end1;


                GLineV = new System.Windows.Media.LineGeometry();
                GLineV.StartPoint = start2;
                GLineV.EndPoint = end2;


                HLine = new System.Windows.Shapes.Path();
                HLine.Stroke = System.Windows.Media.Brushes.LightGray;
                HLine.Opacity = 0.9;
                HLine.StrokeThickness = 2;
                HLine.Data = GLineH;
                HLine.Tag = "H";

                VLine = new System.Windows.Shapes.Path();
                VLine.Stroke = System.Windows.Media.Brushes.LightGray;
                VLine.Opacity = 0.9;
                VLine.StrokeThickness = 2;
                VLine.Data = GLineV;
                VLine.Tag = "V";

                _MHline = HLine;
                _MVline = VLine;
                PaperSpace.Children.Add(HLine);
                PaperSpace.Children.Add(VLine);



                //Draw the vector line
                System.Windows.Point start3 = new System.Windows.Point(StartingMousePosition.X, StartingMousePosition.Y);
                // The vector line joins the anchor to the cursor and shows the direction and
                // length that set the scroll speed.
                System.Windows.Point end3 = new System.Windows.Point(CurrentMousePosition.X, CurrentMousePosition.Y);


                System.Windows.Media.LineGeometry PathLine = new System.Windows.Media.LineGeometry();
                PathLine.StartPoint = start3;
                PathLine.EndPoint = end3;


                System.Windows.Shapes.Path PLine = new System.Windows.Shapes.Path();
                PLine.Stroke = System.Windows.Media.Brushes.SkyBlue;
                PLine.StrokeThickness = 1;
                VLine.Opacity = 0.8;
                PLine.Data = PathLine;
                PLine.Tag = "X";
                // The shape is kept in _VectorLine so the next call, or a later left click, can
                // remove it from PaperSpace.
                _VectorLine = PLine;


                PaperSpace.Children.Add(PLine);
            }




            // Move the view horizontally
            if (StartingMousePosition.X > CurrentMousePosition.X &&
                StartingMousePosition.X > (CurrentMousePosition.X - Distance))
            {
                // Cursor to the left of the anchor increases the horizontal offset by one tenth of
                // the gap. With anchor X 500 and cursor X 450, the gap is 50, so each move event
                // adds 5 to HorizontalOffset.
                HorizontalMovement = (StartingMousePosition.X - CurrentMousePosition.X) * 0.1;
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + HorizontalMovement);


                if (showTelemetry)
                    currentDirectionH = "Left";
            }
            else if (StartingMousePosition.X < CurrentMousePosition.X &&
                  StartingMousePosition.X < (CurrentMousePosition.X + Distance))
            {

                // Mirror of the branch above: cursor to the right of the anchor reduces the
                // horizontal offset. With anchor X 300 and cursor X 400, each event subtracts 10.
                HorizontalMovement = (CurrentMousePosition.X - StartingMousePosition.X) * 0.1;
                Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - HorizontalMovement);
                if (showTelemetry)
                    currentDirectionH = "Right";
            }



            // Move the view vertically
            if (StartingMousePosition.Y > CurrentMousePosition.Y &&
                StartingMousePosition.Y > (CurrentMousePosition.Y - Distance))
            {
                // Cursor above the anchor increases the vertical offset by one tenth of the
                // vertical gap, the same way as the horizontal case.
                VerticalMovement = (StartingMousePosition.Y - CurrentMousePosition.Y) * 0.1;
                Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset + VerticalMovement);

                if (showTelemetry)
                    currentDirectionV = "Up";
            }
            else if (StartingMousePosition.Y < CurrentMousePosition.Y &&
                StartingMousePosition.Y < (CurrentMousePosition.Y + Distance))
            {
                // Cursor below the anchor reduces the vertical offset by one tenth of the gap.
                // With anchor Y 200 and cursor Y 260, each event subtracts 6.
                VerticalMovement = (CurrentMousePosition.Y - StartingMousePosition.Y) * 0.1;
                Scroller.ScrollToVerticalOffset(Scroller.VerticalOffset - VerticalMovement);
                if (showTelemetry)
                    currentDirectionV = "Down";
            }

            if (showTelemetry)
            {
                // Only the anchor coordinates are scaled by CurrentZoomFactor here. The current
                // position and scroll offsets are shown rounded but unscaled.
                double sVPX = Math.Round(StartingMousePosition.X * CurrentZoomFactor, 0);
                double sVPY = Math.Round(StartingMousePosition.Y * CurrentZoomFactor, 0);

                double cVPX = Math.Round(CurrentMousePosition.X, 0);
                double cVPY = Math.Round(CurrentMousePosition.Y, 0);

                double cScrollHP = Math.Round(Scroller.HorizontalOffset, 0);
                double cScrollVP = Math.Round(Scroller.VerticalOffset, 0);


                MeasureBox.Text = "CurrentMousePosition: " + CurrentMousePosition.X.ToString() + ", " + CurrentMousePosition.Y.ToString() + "(Center X: " + sVPX.ToString() + ", Y: " + sVPY.ToString() + ") - (X: " + cVPX.ToString() + ", Y: " + cVPY.ToString() + ") = " + cScrollHP.ToString() + ", " + cScrollVP.ToString() + "  Going " + currentDirectionH + " and " + currentDirectionV;
            }


            //Exit Condition
            if (e.MiddleButton == System.Windows.Input.MouseButtonState.Released)
            {
                // Clearing the flag makes PaperSpace_MouseMove stop calling this method.
                // _DragPoint is not reset here; only PaperSpace_MouseUp returns it to (0,0).
                _MiddleButtonDown = false;
            }
        }

        /// <summary>
        /// Starts canvas operations depending on the button and Shift state. A plain left click
        /// clears measurement overlays, then starts or finishes text, text-move, text-resize and
        /// leader actions. Shift+left click places measurement points. A middle click either zooms
        /// to 1:1 or begins panning.
        /// </summary>
        private void PaperSpace_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Holds the measured distance and is only set in the second Shift-click branch.
            double d = 0;
            // Reset the Current Caret Position
            System.Windows.Point psp = e.GetPosition(this.PaperSpace);
            // Telemetry is refreshed for every button, including the right button, which otherwise
            // returns without doing anything.
            UpdateTelemetry(psp);

            // Make sure we left click


            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !_LeftShiftDown)
            {
                // Remove any measurements that are on the board

                try
                {
                    // Any exception while removing the pan guides or the leader preview is
                    // swallowed. This lets the removal of the measurement markers below still run.
                    try
                    {
                        if (_Hline.Tag != null && _Hline.Tag.ToString() == "H") PaperSpace.Children.Remove(_Hline);
                        if (_Vline.Tag != null && _Vline.Tag.ToString() == "V") PaperSpace.Children.Remove(_Vline);
                        if (_MHline.Tag != null && _MHline.Tag.ToString() == "H") PaperSpace.Children.Remove(_MHline);
                        if (_MVline.Tag != null && _MVline.Tag.ToString() == "V") PaperSpace.Children.Remove(_MVline);
                        if (_VectorLine.Tag != null && _VectorLine.Tag.ToString() == "X") PaperSpace.Children.Remove(_VectorLine);

                        OT_DesignPanel.Children.Remove(_leaderPath);

                    }
                    catch
                    {

                    }

                    // These three shared shapes are reused for every measurement, so they must be
                    // taken off the canvas before a later Shift-click adds them again.
                    PaperSpace.Children.Remove(StartingPoint);
                    PaperSpace.Children.Remove(MeasurementLine);
                    PaperSpace.Children.Remove(EndingPoint);
                }
                catch { }

                // Resetting Pt1Pressed here means a measurement left half done after one
                // Shift-click starts over with the next Shift-click.
                MeasureBox.Text = "";
                //Just in case..
                Pt1Pressed = false;



                // Check if we have the printAreaActive but have clicked somewhere else off
                // the printareaSelection Border
                if (_SetPrintArea && !_SelectedItems.Contains(SelectionBorder))
                    _SetPrintArea = false;


                // The text rectangle starts only when add-text mode is on and no rectangle is
                // already being dragged. _textIsRunning prevents a second press from starting
                // another one.
                if (_addText && !_textIsRunning)
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    {

                        _textIsRunning = true;


                        //Get the initial text position
                        _textFirstPoint = psp;

                        //Create the textBorder
                        _textBorder = new System.Windows.Controls.Border();

                        // The border starts at zero size at the click point and grows in
                        // PaperSpace_MouseMove. It is used only as a preview and is removed in
                        // PaperSpace_MouseUp after StartText.
                        _textBorder.Width = 0;
                        _textBorder.Height = 0;
                        _textBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
                        _textBorder.BorderThickness = new System.Windows.Thickness(.5);

                        //Set the textboarders position
                        System.Windows.Controls.Canvas.SetTop(_textBorder, _textFirstPoint.Y);
                        System.Windows.Controls.Canvas.SetLeft(_textBorder, _textFirstPoint.X);
                        OT_DesignPanel.Children.Add(_textBorder);
                    }
                }


                // Check if we have mouse left clicked while moving around text.. if so complete the move
                if (_textMoveActive)
                {
                    // This click ends a move begun elsewhere. The box is placed just below and
                    // right of the click, but is clamped so its far edges stay inside PaperSpace.
                    double height = _tbMove.Height;
                    double width = _tbMove.Width;

                    // With a PaperSpace height of 800 and a box height of 50, a click at Y 780
                    // fails this test, so Top becomes 800 - 50 + 1 = 751 instead of 781.
                    if (psp.Y <= this.PaperSpace.Height - height)
                    {
                        _tbMove.SetValue(System.Windows.Controls.Canvas.TopProperty, psp.Y + 1);
                    }
                    else
                    {
                        _tbMove.SetValue(System.Windows.Controls.Canvas.TopProperty, (this.PaperSpace.Height) - height + 1);
                    }

                    if (psp.X <= this.PaperSpace.Width - width)
                    {
                        _tbMove.SetValue(System.Windows.Controls.Canvas.LeftProperty, psp.X + 1);
                    }
                    else
                    {
                        _tbMove.SetValue(System.Windows.Controls.Canvas.LeftProperty, (this.PaperSpace.Width) - width + 1);
                    }

                    // Only QuavivanTextBox instances are asked to Update after their position
                    // changes.
                    if(_tbMove is QuavivanTextBox)(_tbMove as QuavivanTextBox).Update();

                    // Restores the hit testing and text box state that PaperSpace_MouseMove turned
                    // off while the box followed the cursor.
                    _tbMove.IsHitTestVisible = true;
                    ToggleTextBoxEnable(isenabled: true, collection: OT_DesignPanel.Children, makeTransparent: false);
                    _textMoveActive = false;
                }

                if (_textResizeActive)
                {
                    // A resize finishes on the next left click. This re-enables the same state
                    // that PaperSpace_MouseMove disabled while the box was being sized.
                    this._tbMove.IsHitTestVisible = true;
                    ToggleTextBoxEnable(true, OT_DesignPanel.Children, false);
                    _textResizeActive = false;
                }

                if (_addLeaderActive)
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && !_LeftShiftDown)
                    {
                        psp = new System.Windows.Point(psp.X, psp.Y);
                        // Text boxes are disabled and made transparent while the leader is
                        // dragged, and re-enabled in PaperSpace_MouseUp after StartLeader.
                        ToggleTextBoxEnable(isenabled: false, OT_DesignPanel.Children, makeTransparent: true);
                        _leaderPath = new System.Windows.Shapes.Path();
                        _leaderPath.Stroke = System.Windows.Media.Brushes.DeepSkyBlue;
                        _leaderPath.StrokeThickness = 1;
                        // The preview begins as a zero-length line at the click point.
                        // PaperSpace_MouseMove then replaces its geometry to stretch it to the
                        // cursor.
                        _leaderPath.Data = new System.Windows.Media.LineGeometry(psp, psp);


                        OT_DesignPanel.Children.Add(_leaderPath);
                        _leaderFirstPoint = psp;
                    }
                }
            }
            else if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && _LeftShiftDown)
            {
                // Measuring needs _CanMeasure. Without it, Shift+left click does nothing.
                if (_CanMeasure)
                {
                    // The first Shift-click records the start point. Pt1Pressed makes the next
                    // Shift-click complete the measurement instead of restarting it.
                    if (Pt1Pressed == false)
                    {
                        PaperSpace.Children.Remove(StartingPoint);
                        PaperSpace.Children.Remove(MeasurementLine);
                        PaperSpace.Children.Remove(EndingPoint);
                        MeasureBox.Text = "Shift + Left-Click again to measure";

                        // Set the Pt1 point if we havent clicked yet!
                        Pt1 = e.GetPosition(PaperSpace);
                        // Two coordinate frames are stored: Pt1 in PaperSpace coordinates for
                        // drawing the markers, and Pt1m in the tab's coordinates for the distance
                        // calculation.
                        Pt1m = e.GetPosition(this);
                        Pt1Pressed = true;


                        // Draw the 1st point
                        StartingPoint.Opacity = 0.8;
                        StartingPoint.StrokeThickness = 6;
                        StartingPoint.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                        StartingPoint.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                        StartingPoint.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DeepSkyBlue);
                        // The start marker is a zero-length line with a thick round-capped stroke,
                        // placed at Pt1.
                        StartingPoint.X1 = Pt1.X;
                        StartingPoint.Y1 = Pt1.Y;
                        StartingPoint.X2 = Pt1.X;
                        StartingPoint.Y2 = Pt1.Y;
                        PaperSpace.Children.Add(StartingPoint);
                    }
                    else if (Pt1Pressed == true)
                    {
                        // Set the Pt2 if we detect it was pressed once already, then allow the user to release the shift key
                        Pt2 = e.GetPosition(PaperSpace);
                        Pt2m = e.GetPosition(this);
                        // Refresh Pt1m from Pt1 so both points use the current pan and zoom.
                        Pt1m = PaperSpace.TranslatePoint(Pt1, this);
                        // Clearing the flag here means the following Shift-click begins a new
                        // measurement and removes this one.
                        Pt1Pressed = false;


                        // Draw the line!
                        MeasurementLine.Name = "MeasurementLine";
                        MeasurementLine.Opacity = 0.8;
                        MeasurementLine.StrokeThickness = 2;
                        MeasurementLine.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                        MeasurementLine.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                        MeasurementLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DeepSkyBlue);
                        MeasurementLine.X1 = Pt1.X;
                        MeasurementLine.Y1 = Pt1.Y;
                        MeasurementLine.X2 = Pt2.X;
                        MeasurementLine.Y2 = Pt2.Y;
                        MeasurementLine.Visibility = System.Windows.Visibility.Visible;
                        PaperSpace.Children.Add(MeasurementLine);



                        // Draw the 2nd point
                        EndingPoint.Opacity = 0.8;
                        EndingPoint.StrokeThickness = 6;
                        EndingPoint.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                        EndingPoint.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                        EndingPoint.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.DeepSkyBlue);
                        EndingPoint.X1 = Pt2.X;
                        EndingPoint.Y1 = Pt2.Y;
                        EndingPoint.X2 = Pt2.X;
                        EndingPoint.Y2 = Pt2.Y;
                        PaperSpace.Children.Add(EndingPoint);





                        // Calculates the Distance
                        x1 = Pt1m.X;
                        // The distance uses the tab-frame points, so the on-screen length is
                        // divided by the zoom factor to get back to drawing units.
                        y1 = Pt1m.Y;
                        x2 = Pt2m.X;
                        y2 = Pt2m.Y;


                        // Example: the points are 300 tab units apart at zoom 2.5, so d is 120.
                        // Inches is then 120, Feet is 10 and Ins is 0, so the text reads 10'-0".
                        d = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / CurrentZoomFactor;
                        double Inches = Math.Round(d, 0);
                        // Truncate takes whole feet and Ins keeps the remainder. Since Inches is
                        // already rounded, Ins is always a whole number from 0 to 11.
                        double Feet = Math.Truncate(Inches / 12);
                        double Ins = Math.Round(Inches - (Feet * 12), 0);
                        // Meters come from the total inches. 10'-6" gives 126 * 0.0254, which
                        // rounds to 3.2 m.
                        double Meters = Math.Round((Inches * 0.0254), 1);


                        MeasureBox.Text = "Distance: " + Feet.ToString() + "'-" + Ins.ToString() + "\" (Inches: "+ Inches.ToString() + "\"  Meters: " + Meters + "m) - Left-Click or Press Esc to Remove";
                    }
                }
            }
            else if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // A right click changes no state here.
                return;
            }
            else if (e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // A double middle click zooms to 1:1 and marks the event handled. A single middle
                // press only arms panning, which PaperSpace_MouseMove then carries out.
                if (e.ClickCount > 1)
                {
                    ZoomTo(PlayDesignerData.ZoomType.OnePointZero);
                    e.Handled = true;
                }
                else
                    _MiddleButtonDown = true;
            }
        }
        /// <summary>
        /// Updates telemetry and any active preview on each move: panning, the text rectangle, a
        /// text box that follows the cursor or is being resized, and the leader line. Any exception
        /// is swallowed, so a failing step also skips the steps after it for that event.
        /// </summary>
        private void PaperSpace_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Get the current position of the mouse
                System.Windows.Point MousePosition = e.GetPosition(PaperSpace);


                UpdateTelemetry(MousePosition);
                //************************************************************
                // Pan a viewport
                //************************************************************
                if (_MiddleButtonDown)
                {
                    // Runs once per move event while the middle button is held. Each call scrolls
                    // a little more, so holding the cursor still away from the anchor only scrolls
                    // when move events arrive.
                    Pan_Viewport(MousePosition, e);
                }



                //*************************************************
                // Add Text: Draw the textbox rectangle thing
                //*************************************************
                if (_textIsRunning)
                {
                    //Get the width and height (dx and dy)
                    double dx = MousePosition.X - _textFirstPoint.X;
                    // The rectangle always spans from _textFirstPoint to the cursor. When the drag
                    // goes left or up, the border's Left or Top moves to the cursor and the size
                    // becomes the absolute difference.
                    double dy = MousePosition.Y - _textFirstPoint.Y;


                    //Handle the x input value
                    if (dx < 0)
                    {
                        // Example: first point (100,100), cursor (60,130). Left becomes 60, Top
                        // stays 100, and the size is 40 x 30.
                        System.Windows.Controls.Canvas.SetLeft(_textBorder, MousePosition.X);
                    }


                    //Handle the y input value
                    if (dy < 0)
                    {
                        System.Windows.Controls.Canvas.SetTop(_textBorder, MousePosition.Y);
                    }


                    _textBorder.Width = Math.Abs(dx);
                    _textBorder.Height = Math.Abs(dy);
                }

                //*************************************************
                // Move text: Move the text..
                //*************************************************
                if (_textMoveActive)
                {
                    //Reposition the text to be on top again
                    System.Windows.Controls.TextBox tb = this._tbMove;
                    // Removing the box and adding it again puts it last in Children. This runs on
                    // every move event while the move is active.
                    OT_DesignPanel.Children.Remove(_tbMove);
                    this._tbMove = tb;
                    OT_DesignPanel.Children.Add(_tbMove);
                    ToggleTextBoxEnable(isenabled: false, collection: OT_DesignPanel.Children, makeTransparent: true);
                    _tbMove.IsHitTestVisible = false;



                    // The box follows the cursor with a one-unit offset and is not clamped here.
                    // Clamping to the PaperSpace edges only happens on the finishing click in
                    // PaperSpace_MouseDown.
                    _tbMove.SetValue(System.Windows.Controls.Canvas.TopProperty, MousePosition.Y + 1);
                    _tbMove.SetValue(System.Windows.Controls.Canvas.LeftProperty, MousePosition.X + 1);

                    if(_tbMove is QuavivanTextBox)(_tbMove as QuavivanTextBox).Update();
                }

                if (_textResizeActive)
                {
                    ToggleTextBoxEnable(isenabled: false, collection: OT_DesignPanel.Children, makeTransparent: true);
                    _tbMove.IsHitTestVisible = false;



                    // The size is the distance from the box's current Canvas Top/Left to the
                    // cursor. Because Abs is used, dragging to the left of or above the box also
                    // gives a positive size.
                    double height = Math.Abs(MousePosition.Y - (double)_tbMove.GetValue(System.Windows.Controls.Canvas.TopProperty));
                    double width = Math.Abs(MousePosition.X - (double)_tbMove.GetValue(System.Windows.Controls.Canvas.LeftProperty));

                    // The status text shows the raw size before the 10-unit minimum below is
                    // applied.
                    MeasureBox.Text = string.Format("Tb Size: {0} x {1}", Math.Round(width,2), Math.Round(height,2));

                    // Height and width are each kept at 10 or more. For example, a drag that gives
                    // 4 x 25 sets the box to 10 x 25.
                    if (height < 10) height = 10;
                    _tbMove.Height = height;


                    if (width < 10) width = 10;
                    _tbMove.Width = width;
                }

                if (_addLeaderActive)
                {
                    MousePosition = new System.Windows.Point(MousePosition.X, MousePosition.Y);

                    // Replaces the preview geometry with a line from the click point to the
                    // cursor. _leaderFirstPoint stays fixed until PaperSpace_MouseUp clears it.
                    _leaderPath.Data = new System.Windows.Media.LineGeometry(_leaderFirstPoint, MousePosition);
                }
            }
            catch { }
        }
        /// <summary>
        /// Finishes drag operations begun in PaperSpace_MouseDown. It creates the text box or
        /// leader from the stored points, removes their previews, and always ends panning.
        /// </summary>
        private void PaperSpace_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Both text flags are cleared and the end point is stored before StartText runs.
                // After that the preview border is removed and released.
                if (_textIsRunning)
                {
                    _textIsRunning = false;
                    _addText = false;
                    // The end point is read relative to OT_DesignPanel, while _textFirstPoint was
                    // taken relative to PaperSpace.
                    _textSecondPoint = e.GetPosition(OT_DesignPanel);
                    StartText();
                    OT_DesignPanel.Children.Remove(_textBorder);
                    _textBorder = null;
                }

                if (_addLeaderActive)
                {
                    _addLeaderActive = false;
                    // The end point is stored before StartLeader and both points are cleared
                    // afterwards, so StartLeader must read them during the call.
                    _leaderSecondPoint = e.GetPosition(PaperSpace);
                    _leaderSecondPoint = new System.Windows.Point(_leaderSecondPoint.X, _leaderSecondPoint.Y);
                    StartLeader();
                    OT_DesignPanel.Children.Remove(_leaderPath);
                    _leaderFirstPoint = default(System.Windows.Point);
                    _leaderSecondPoint = default(System.Windows.Point);


                    // Undoes the disabling done when the leader drag started in
                    // PaperSpace_MouseDown.
                    ToggleTextBoxEnable(isenabled: true, collection: OT_DesignPanel.Children, makeTransparent: false);
                }

                // When this handler is reached with a TextBox as sender, any text move is
                // cancelled without the clamping and hit-test restore done by a left click on the
                // canvas.
                if (sender is System.Windows.Controls.TextBox)
                {
                    _textMoveActive = false;
                }



                // Stop the middle button panning viewport
                _MiddleButtonDown = false;
                // Setting (0,0) tells Pan_Viewport to take a new anchor at the start of the next
                // middle-button drag.
                _DragPoint = new System.Windows.Point(0, 0);
            }
            catch { }
        }

        public void PaperSpace_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Integer division of Delta by its absolute value gives +1 or -1. Delta 120 zooms by
            // ZoomFactor, while Delta -120 zooms by 1 / ZoomFactor.
            double ZoomChange = (e.Delta / Math.Abs(e.Delta) == 1) ? ZoomFactor : 1 / ZoomFactor;
            Zoom(ZoomChange, e);

            System.Windows.Point MousePosition = e.GetPosition(PaperSpace);
            // Telemetry is read after Zoom so it shows the cursor position at the new zoom.
            UpdateTelemetry(MousePosition);
        }

        /// <summary>
        /// Nudges dimension labels by dimMovement through their Margin. Horizontal-dimension labels
        /// respond only to the MoveHDIM buttons and vertical ones only to the MoveVDIM buttons.
        /// Labels with any other tag are left alone.
        /// </summary>
        private void MoveDIM_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only RepeatButton senders are accepted, so holding a button down applies the nudge
            // repeatedly.
            if (sender is System.Windows.Controls.Primitives.RepeatButton sendr)
            {
                if (_DimCanvas != null && _DimCanvas.Children.Count > 0)
                {
                    foreach (System.Windows.UIElement ctl in _DimCanvas.Children)
                        if (ctl is System.Windows.Controls.Label lbl)
                        {
                            // Every label with a matching tag is moved together, not just one.
                            if (lbl.Tag.ToString() == "DIM_HORIZONTAL")
                            {
                                switch (sendr.Name.ToString())
                                {
                                    case "MoveHDIMLeft":
                                        // Left and Up subtract dimMovement from the Left or Top
                                        // margin, while Right and Down add it. The Right and
                                        // Bottom margins are passed through unchanged.
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left - dimMovement, lbl.Margin.Top, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveHDIMRight":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left + dimMovement, lbl.Margin.Top, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveHDIMUp":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left, lbl.Margin.Top - dimMovement, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveHDIMDown":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left, lbl.Margin.Top + dimMovement, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                }
                            }
                            else if (lbl.Tag.ToString() == "DIM_VERTICAL")
                            {
                                switch (sendr.Name.ToString())
                                {
                                    case "MoveVDIMLeft":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left - dimMovement, lbl.Margin.Top, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveVDIMRight":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left + dimMovement, lbl.Margin.Top, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveVDIMUp":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left, lbl.Margin.Top - dimMovement, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                    case "MoveVDIMDown":
                                        lbl.Margin = new System.Windows.Thickness(lbl.Margin.Left, lbl.Margin.Top + dimMovement, lbl.Margin.Right, lbl.Margin.Bottom);
                                        break;
                                }
                            }
                        }
                }
                else
                    MeasureBox.Text = "Sorry, cannot move dimension. Dimcanvas not found";
            }
            else
                MeasureBox.Text = "Sorry, sender is not a valid button";
        }

        private void ResetUnderlay()
        {
        }
        /// <summary>
        /// Sets the current font size back to _defaultFontSize for every text box on
        /// OT_DesignPanel. When the font-leader lock is on, it also recalculates the leader arrow
        /// settings from that size.
        /// </summary>
        private void ResetFontsToDefaultSize()
        {
            _currentFontSize = _defaultFontSize;
            CurrentFontSizeTxt.Text = _currentFontSize.ToString();

            // Reset all the fonts to the default size
            foreach (System.Windows.UIElement p in OT_DesignPanel.Children)
            {
                // The Quavivan check comes before the plain TextBox check, so those boxes get
                // ResizeQuavivanTextBox rather than ResizeTextBoxToText.
                if (p is Utilities.QuavivanTextBox pTB)
                {



                    // Each Quavivan box also writes back the UI size. With no such boxes, the
                    // value set at the start of the method remains.
                    pTB.FontSize = _defaultFontSize;
                    _currentFontSize = pTB.FontSize;
                    CurrentFontSizeTxt.Text = _currentFontSize.ToString();




                    // A Quavivan box with empty DisplayText only gets its font size. It is not
                    // resized and its context menu is not rebuilt.
                    if (pTB.DisplayText != "")
                    {
                        ResizeQuavivanTextBox(pTB);




                        // A new ContextMenu is assigned before SetQuavivanContextMenu runs for the
                        // box.
                        pTB.ContextMenu = new System.Windows.Controls.ContextMenu();
                        SetQuavivanContextMenu(pTB);
                    }
                }
                else if (p is System.Windows.Controls.TextBox tB)
                {
                    // Plain text boxes are always resized and given a new context menu, whatever
                    // their content.
                    tB.FontSize = _defaultFontSize;
                    ResizeTextBoxToText(tB);


                    tB.ContextMenu = new System.Windows.Controls.ContextMenu();
                    SetTextBoxContextMenu(tB);
                }
            }

            CurrentFontSizeTxt.ToolTip = "Current Font Size: " + CurrentFontSizeTxt.Text;
            if (_FontLeaderLockActive)
            {
                // All four leader values scale from the font size. At size 14.4, the arrow length
                // is 14.4, the width 4.8, the arrow thickness 3 and the leader thickness 1.92.
                _ArrowYOffset = Math.Round(_currentFontSize, 2);
                LeaderArrowLength.Text = _ArrowYOffset.ToString();
                LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
                _ArrowXOffset = Math.Round(_currentFontSize / 3, 2);
                LeaderArrowWidth.Text = _ArrowXOffset.ToString();
                LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
                _LeaderArrowThickness = Math.Round(_currentFontSize * (.03 / 0.144), 2);
                LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
                LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
                _LeaderThickness = Math.Round(_currentFontSize * (0.0192 / 0.144), 2);
                LeaderThickness.Text = _LeaderThickness.ToString();
                LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
            }
        }

        private void ResetFontSizeToDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Confirm to make sure you are sure!?!
            var MsgResult = System.Windows.MessageBox.Show("Are you sure you want to reset all fonts to the default Size (" + _defaultFontSize + ") ?", "Reset Fonts to Default Size", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            // Fonts are reset only when the user answers Yes. No leaves every size as it is.
            if (MsgResult == System.Windows.MessageBoxResult.Yes) ResetFontsToDefaultSize();
        }

        /// <summary>
        /// Raises the font size by one point on all text boxes on OT_DesignPanel. Quavivan boxes
        /// are shifted so they stay centred on their previous position.
        /// </summary>
        private void IncreaseFontSize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If the next step would go past _MaxFontSize, nothing happens at all, including the
            // leader update and the UI text.
            if (_currentFontSize + 1 <= _MaxFontSize)
            {
                _currentFontSize += 1;
                CurrentFontSizeTxt.Text = _currentFontSize.ToString();

                // The leader text boxes are updated before the loop, using the new size.
                if (_FontLeaderLockActive) ModifyLeaderTextBoxes();

                // Increase the font size by one point
                foreach (System.Windows.UIElement p in OT_DesignPanel.Children)
                {
                    if (p is Utilities.QuavivanTextBox pTB)
                    {
                        pTB.FontSize = _currentFontSize;
                        // The old size is read before ResizeQuavivanTextBox runs, so the
                        // difference below measures how much the resize changed the box.
                        double Owidth = pTB.Width;
                        double Oheight = pTB.Height;

                        if (pTB.DisplayText != "")
                        {
                            ResizeQuavivanTextBox(pTB);

                            pTB.ContextMenu = new System.Windows.Controls.ContextMenu();
                            SetQuavivanContextMenu(pTB);
                        }


                        //Arrange content by modifying text box top and left coordinates to maintain Center position 
                        bool reallocateTextboxCoord = true;
                        if (reallocateTextboxCoord)
                        {

                            double Nwidth = pTB.Width;
                            double Nheight = pTB.Height;
                            // Half the size change is added to Left and Top so the centre stays
                            // put. If the width goes from 100 to 120, diffWidth is -10 and the box
                            // moves 10 units left.
                            double diffWidth = (Owidth - Nwidth) / 2;
                            double diffHeight = (Oheight - Nheight) / 2;

                            double left = Convert.ToDouble(pTB.GetValue(System.Windows.Controls.Canvas.LeftProperty));
                            double top = Convert.ToDouble(pTB.GetValue(System.Windows.Controls.Canvas.TopProperty));

                            pTB.SetValue(System.Windows.Controls.Canvas.LeftProperty, left + diffWidth);
                            pTB.SetValue(System.Windows.Controls.Canvas.TopProperty, top + diffHeight);
                        }


                    }
                    else if (p is System.Windows.Controls.TextBox tB)
                    {
                        tB.FontSize = _currentFontSize;
                        ResizeTextBoxToText(tB);

                        tB.ContextMenu = new System.Windows.Controls.ContextMenu();
                        SetTextBoxContextMenu(tB);
                    }
                }
                CurrentFontSizeTxt.ToolTip = "Current Font Size: " + CurrentFontSizeTxt.Text;
            }
        }

        private void DecreaseFontSize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mirror of IncreaseFontSize_Click: nothing happens if the step would go below
            // _MinFontSize.
            if (_currentFontSize - 1 >= _MinFontSize)
            {
                _currentFontSize -= 1;
                CurrentFontSizeTxt.Text = _currentFontSize.ToString();

                if (_FontLeaderLockActive) ModifyLeaderTextBoxes();

                // Decrease the font size by one point
                foreach (System.Windows.UIElement p in OT_DesignPanel.Children)
                {
                    if (p is Utilities.QuavivanTextBox pTB)
                    {
                        pTB.FontSize = _currentFontSize;
                        // The same centring applies here. A box that shrinks from 120 to 100 wide
                        // gets diffWidth +10, so it moves 10 units right.
                        double Owidth = pTB.Width;
                        double Oheight = pTB.Height;
                        if (pTB.DisplayText != "")
                        {
                            ResizeQuavivanTextBox(pTB);
                            pTB.ContextMenu = new System.Windows.Controls.ContextMenu();
                            SetQuavivanContextMenu(pTB);
                        }



                        //Arrange content by modifying text box top and left coordinates to maintain Center position 
                        bool reallocateTextboxCoord = true;
                        if (reallocateTextboxCoord)
                        {

                            double Nwidth = pTB.Width;
                            double Nheight = pTB.Height;
                            double diffWidth = (Owidth - Nwidth) / 2;
                            double diffHeight = (Oheight - Nheight) / 2;

                            double left = Convert.ToDouble(pTB.GetValue(System.Windows.Controls.Canvas.LeftProperty));
                            double top = Convert.ToDouble(pTB.GetValue(System.Windows.Controls.Canvas.TopProperty));

                            pTB.SetValue(System.Windows.Controls.Canvas.LeftProperty, left + diffWidth);
                            pTB.SetValue(System.Windows.Controls.Canvas.TopProperty, top + diffHeight);
                        }
                    }
                    else if (p is System.Windows.Controls.TextBox tB)
                    {
                        tB.FontSize = _currentFontSize;
                        ResizeTextBoxToText(tB);


                        tB.ContextMenu = new System.Windows.Controls.ContextMenu();
                        SetTextBoxContextMenu(tB);
                    }
                }
                CurrentFontSizeTxt.ToolTip = "Current Font Size: " + CurrentFontSizeTxt.Text;
            }
        }

        private void IncreaseDimFontSize_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The bound applies only to the increment. The loop still runs at the maximum and sets
            // every label to the unchanged size.
            if (_currentDimFontSize + 1 <= _MaxDimFontSize) _currentDimFontSize += 1;
            // Every Label in _DimCanvas gets the new size, whatever its tag, so horizontal and
            // vertical dimensions always share one font size.
            foreach (System.Windows.UIElement ctl in _DimCanvas.Children)
            {
                if (ctl is System.Windows.Controls.Label)
                {
                    System.Windows.Controls.Label lbl = ctl as System.Windows.Controls.Label;
                    lbl.FontSize = _currentDimFontSize;
                }
            }
        }
    }
}
