/*
 * Shows, hides, resizes and moves two print-area border overlays (tagged "SB" and "MOT"), and
 * shifts the QuavivanTextBox items gathered by SelectAllQuavivanTextBoxes. Each click handler
 * reads the sender's Tag to pick which overlay to change. It reads a step size from a text box,
 * falling back to a field default, and then edits Width, Height or Margin directly. Resizing keeps
 * each border's aspect ratio and holds its centre still by moving the Left/Top margin by half the
 * change. The move handlers then call UpdateFootingTableData(SitePlan2D). A toggle first
 * auto-sizes a border whose width and height are both zero.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PlayDesigner.UI
{

    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Fills _SelectedItems through SelectAllQuavivanTextBoxes, then moves each QuavivanTextBox
        /// in it by distance along one axis using the Canvas.Left/Top attached properties. The
        /// direction match is case-sensitive: "Left", "Right", "Up" or "Down". Any other string
        /// leaves positions unchanged, but Update is still called on each box. Canvas Y grows
        /// downward, so "Up" subtracts from Top. Example: Left 100, distance 5, "Right" gives Left
        /// 105.
        /// </summary>
        void MoveQuavivanTextBoxes(string direction, int distance)
        {
            // Must run before the loop, because the loop only visits what is in _SelectedItems at
            // this point.
            SelectAllQuavivanTextBoxes();

            // Items that are not QuavivanTextBox instances are skipped without change.
            foreach (var item in _SelectedItems)
            {
                if (item is PlayDesigner.Utilities.QuavivanTextBox)
                {
                    PlayDesigner.Utilities.QuavivanTextBox textBox = item as PlayDesigner.Utilities.QuavivanTextBox;

                    switch (direction)
                    {
                        case "Left":
                            double ML_Left = Convert.ToDouble(textBox.GetValue(Canvas.LeftProperty));
                            double ML_Top = Convert.ToDouble(textBox.GetValue(Canvas.TopProperty));
                            textBox.SetValue(Canvas.LeftProperty, ML_Left - distance);
                            // Top is written back with its own value, so only the horizontal
                            // position changes in this case.
                            textBox.SetValue(Canvas.TopProperty, ML_Top);
                            break;
                        case "Right":
                            double MR_Left = Convert.ToDouble(textBox.GetValue(Canvas.LeftProperty));
                            double MR_Top = Convert.ToDouble(textBox.GetValue(Canvas.TopProperty));
                            // The mirror of the "Left" case: distance is added to Left and Top is
                            // kept.
                            textBox.SetValue(Canvas.LeftProperty, MR_Left + distance);
                            textBox.SetValue(Canvas.TopProperty, MR_Top);
                            break;
                        case "Up":
                            double MU_Left = Convert.ToDouble(textBox.GetValue(Canvas.LeftProperty));
                            double MU_Top = Convert.ToDouble(textBox.GetValue(Canvas.TopProperty));
                            textBox.SetValue(Canvas.LeftProperty, MU_Left);
                            // Subtracting from Top moves the box up the screen; Left is written
                            // back unchanged.
                            textBox.SetValue(Canvas.TopProperty, MU_Top - distance);
                            break;
                        case "Down":
                            double MD_Left = Convert.ToDouble(textBox.GetValue(Canvas.LeftProperty));
                            double MD_Top = Convert.ToDouble(textBox.GetValue(Canvas.TopProperty));
                            textBox.SetValue(Canvas.LeftProperty, MD_Left);
                            // Adding to Top moves the box down; Left is kept.
                            textBox.SetValue(Canvas.TopProperty, MD_Top + distance);
                            break;
                    }

                    // Update runs after the new position is set, once for every text box, whether
                    // or not the direction matched a case.
                    textBox.Update();
                }
            }
            // The selection is emptied after the move, so no text box stays selected once this
            // method returns.
            _SelectedItems.Clear();
        }

        /// <summary>
        /// Handler for repeat buttons whose Tag carries the direction string.
        /// DisableDrawingCanvasTools runs first, even when the sender is not a RepeatButton and
        /// nothing moves.
        /// </summary>
        private void MoveAllText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();

            if (sender is RepeatButton)
            {
                RepeatButton butt = (RepeatButton)sender;
                string direction = butt.Tag.ToString();

                int distance = 0;
                // If MovAmtTb does not parse as an integer, TryParse leaves distance at 0 and the
                // boxes do not move. A negative value reverses the direction: "-3" with "Left"
                // moves right by 3.
                int.TryParse(MovAmtTb.Text, out distance);

                MoveQuavivanTextBoxes(direction, distance);
            }
        }
        /// <summary>
        /// Routes a toggle button to the "SB" or "MOT" print-area toggle by its Tag. A null Tag or
        /// any other tag does nothing.
        /// </summary>
        private void btnTogglePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton)
            {
                if ((sender as ToggleButton).Tag != null)
                {
                    string tag = (sender as ToggleButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            ToggleSelectionBorder();
                            break;
                        case "MOT":
                            ToggleMOTSelectionBorder();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Flips the visibility of SelectionBorder together with its SetPrintArea panel. A border
        /// whose width and height are both zero is treated as not yet sized, so
        /// AutoResizePrintArea("SB") runs before it is shown or hidden.
        /// </summary>
        public void ToggleSelectionBorder()
        {
            //Check for Start up condition    
            if (SelectionBorder.Width == 0 && SelectionBorder.Height == 0)
            {
                AutoResizePrintArea("SB");
            }

            if (SelectionBorder.Visibility == Visibility.Visible)
            {
                TogglePrintArea(SetPrintArea, SelectionBorder, false);
                // The return is needed because hiding sets the border to Hidden. The check below
                // would otherwise see Hidden and show it again at once.
                return;
            }

            if (SelectionBorder.Visibility == Visibility.Collapsed || SelectionBorder.Visibility == Visibility.Hidden)
            {
                // Both Collapsed and Hidden count as off, so a border hidden by another path can
                // still be turned back on here.
                TogglePrintArea(SetPrintArea, SelectionBorder, true);
            }
        }
        /// <summary>
        /// Same toggle as ToggleSelectionBorder, applied to MOTSelectionBorder with the
        /// SetMOTPrintArea panel. On first use it auto-sizes through AutoResizePrintArea("MOT").
        /// </summary>
        public void ToggleMOTSelectionBorder()
        {
            //Check for Start up condition    
            if (MOTSelectionBorder.Width == 0 && MOTSelectionBorder.Height == 0)
            {
                AutoResizePrintArea("MOT");
            }

            if (MOTSelectionBorder.Visibility == Visibility.Visible)
            {
                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);
                // Prevents the Hidden check below from reopening the border that was just hidden.
                return;
            }

            if (MOTSelectionBorder.Visibility == Visibility.Collapsed || MOTSelectionBorder.Visibility == Visibility.Hidden)
            {
                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, true);
            }
        }
        /// <summary>
        /// The parameter names shadow the fields SetPrintArea and SelectionBorder, so the elements
        /// passed in are changed, not the fields. This lets the MOT pair use the same method. On
        /// hide, the panel is Collapsed and gives up its layout space, while the border is Hidden
        /// and keeps its space.
        /// </summary>
        private void TogglePrintArea(StackPanel SetPrintArea, Border SelectionBorder, bool on)
        {
            if (on)
            {
                SetPrintArea.Visibility = Visibility.Visible;
                SelectionBorder.Visibility = Visibility.Visible;
            }
            else
            {
                SetPrintArea.Visibility = Visibility.Collapsed;
                SelectionBorder.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Enlarges the chosen border by one step while keeping its height-to-width ratio. Example:
        /// a 400×300 border with step 20 grows height by 20×0.75 = 15, giving 420×315. Growth is
        /// refused if it would pass MAXPrintAreaWidth or the matching height cap. The step is then
        /// skipped entirely rather than clamped to the limit.
        /// </summary>
        private void IncreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double scale = _ScaleIncrement;
                            try
                            {
                                scale = Convert.ToDouble(ZoomIncrement.Text);
                            }
                            catch
                            {
                                scale = _ScaleIncrement;
                                ZoomIncrement.Text = scale.ToString();
                            }

                            //Measures the ratio of the "SelectionBorder"
                            double additionResultantPercentHeight = scale * (SelectionBorder.Height / SelectionBorder.Width);

                            //Calculates the MAX Width for the "SelectionBorder"
                            double cwidth = MAXPrintAreaWidth;

                            //Calculates the MAX Height for the "SelectionBorder"
                            double cheight = cwidth / (_OutputImageSize.Width / _OutputImageSize.Height);

                            //Does the SelectionBorder resulting addition to width exceed the CalculatedMaxWidth?
                            //No? Increase.
                            if (SelectionBorder.Width + scale <= cwidth
                                && SelectionBorder.Height + additionResultantPercentHeight <= cheight)
                            {
                                // The height cap is MAXPrintAreaWidth divided by the output
                                // image's width/height ratio. Example: with a max of 800 and a
                                // 1600×1200 output, the cap is 800/1.333 = 600. Both the new width
                                // and the new height must fit.
                                SelectionBorder.Width = SelectionBorder.Width + scale;
                                SelectionBorder.Height = SelectionBorder.Height + additionResultantPercentHeight;
                                // Moving Left/Top back by half the growth keeps the border
                                // centred. Example: +20 width and +15 height shift the margins by
                                // −10 and −7.5. Right and Bottom are set to 0 here.
                                SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left - (scale / 2), SelectionBorder.Margin.Top - (additionResultantPercentHeight / 2), 0, 0);
                            }
                            break;
                        // Same growth rule using the MOT fields. The height cap comes from
                        // _OutputMOTImageSize, while the width cap is the same MAXPrintAreaWidth
                        // used for "SB".
                        case "MOT":
                            double MOTscale = _MOTScaleIncrement;
                            try
                            {
                                MOTscale = Convert.ToDouble(MOTZoomIncrement.Text);
                            }
                            catch
                            {
                                MOTscale = _MOTScaleIncrement;
                                // The fallback step is also written back into MOTZoomIncrement.
                                MOTZoomIncrement.Text = MOTscale.ToString();
                            }

                            double MOTadditionResultantPercentHeight = MOTscale * (MOTSelectionBorder.Height / MOTSelectionBorder.Width);
                            double MOTcwidth = MAXPrintAreaWidth;
                            // Height cap for the MOT border: the shared max width divided by the
                            // MOT output's aspect ratio.
                            double MOTcheight = MOTcwidth / (_OutputMOTImageSize.Width / _OutputMOTImageSize.Height);

                            if (MOTSelectionBorder.Width + MOTscale <= MOTcwidth
                                && MOTSelectionBorder.Height + MOTadditionResultantPercentHeight <= MOTcheight)
                            {
                                MOTSelectionBorder.Width = MOTSelectionBorder.Width + MOTscale;
                                MOTSelectionBorder.Height = MOTSelectionBorder.Height + MOTadditionResultantPercentHeight;
                                // Half-step margin shift keeps the MOT border centred while it
                                // grows.
                                MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left - (MOTscale / 2), MOTSelectionBorder.Margin.Top - (MOTadditionResultantPercentHeight / 2), 0, 0);
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shrinks the chosen border by one step while keeping its aspect ratio. This is the
        /// reverse of IncreasePrintArea_Click and uses the same step fallback. Example: 420×315
        /// with step 20 becomes 400×300. A step that would take either side below its minimum is
        /// skipped as a whole.
        /// </summary>
        private void DecreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double scale = _ScaleIncrement;
                            try
                            {
                                scale = Convert.ToDouble(ZoomIncrement.Text);
                            }
                            catch
                            {
                                scale = _ScaleIncrement;
                                ZoomIncrement.Text = scale.ToString();
                            }

                            //Measures the ratio of the "SelectionBorder"
                            double subtractionResultantPercentHeight = scale * (SelectionBorder.Height / SelectionBorder.Width);

                            // The lower bounds are _minPrintAreaWidth and _minPrintAreaHeight.
                            // Both must still hold after subtraction, or nothing changes.
                            if (SelectionBorder.Width - scale >= _minPrintAreaWidth
                                && SelectionBorder.Height - subtractionResultantPercentHeight >= _minPrintAreaHeight)
                            {
                                SelectionBorder.Width = SelectionBorder.Width - scale;
                                SelectionBorder.Height = SelectionBorder.Height - subtractionResultantPercentHeight;
                                // Left/Top move right and down by half the reduction, so the
                                // border shrinks about its centre. Example: margins grow by +10
                                // and +7.5. Right and Bottom are reset to 0.
                                SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left + (scale / 2), SelectionBorder.Margin.Top + (subtractionResultantPercentHeight / 2), 0, 0);
                            }
                            break;
                        case "MOT":
                            double MOTscale = _MOTScaleIncrement;
                            try
                            {
                                MOTscale = Convert.ToDouble(MOTZoomIncrement.Text);
                            }
                            catch
                            {
                                MOTscale = _MOTScaleIncrement;
                                MOTZoomIncrement.Text = MOTscale.ToString();
                            }

                            double MOTdifferenceResultantPercentHeight = MOTscale * (MOTSelectionBorder.Height / MOTSelectionBorder.Width);

                            // The MOT border has its own minimums, _minMOTPrintAreaWidth and
                            // _minMOTPrintAreaHeight.
                            if (MOTSelectionBorder.Width - MOTscale >= _minMOTPrintAreaWidth
                                && MOTSelectionBorder.Height - MOTdifferenceResultantPercentHeight >= _minMOTPrintAreaHeight)
                            {
                                MOTSelectionBorder.Width = MOTSelectionBorder.Width - MOTscale;
                                MOTSelectionBorder.Height = MOTSelectionBorder.Height - MOTdifferenceResultantPercentHeight;
                                // Half-step margin shift keeps the MOT border centred as it
                                // shrinks.
                                MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left + (MOTscale / 2), MOTSelectionBorder.Margin.Top + (MOTdifferenceResultantPercentHeight / 2), 0, 0);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the chosen border left by the step in TranslateIncrement (or
        /// TranslateMOTIncrement). If the text does not parse, it uses _MoveIncrement (or
        /// _MOTMoveIncrement) and writes that value back into the box. No bounds are checked, so
        /// the border can be moved past the canvas edge.
        /// </summary>
        private void MovePrintAreaLeft_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double MoveIncrement = _MoveIncrement;
                            try
                            {
                                MoveIncrement = Convert.ToDouble(TranslateIncrement.Text);
                            }
                            catch
                            {
                                MoveIncrement = _MoveIncrement;
                                TranslateIncrement.Text = MoveIncrement.ToString();
                            }
                            // Only Margin.Left changes. Top, Right and Bottom are copied through
                            // unchanged, unlike the resize handlers, which zero Right and Bottom.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left - MoveIncrement, SelectionBorder.Margin.Top, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                            break;
                        case "MOT":
                            double MOTMoveIncrement = _MOTMoveIncrement;
                            try
                            {
                                MOTMoveIncrement = Convert.ToDouble(TranslateMOTIncrement.Text);
                            }
                            catch
                            {
                                MOTMoveIncrement = _MOTMoveIncrement;
                                TranslateMOTIncrement.Text = MOTMoveIncrement.ToString();
                            }
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left - MOTMoveIncrement, MOTSelectionBorder.Margin.Top, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                            break;
                    }

                    // Runs after the switch for any non-null Tag, including tags that matched no
                    // case.
                    UpdateFootingTableData(SitePlan2D);
                }
            }
        }
        /// <summary>
        /// Mirror of MovePrintAreaLeft_Click: adds the step to Margin.Left, with the same step
        /// fallback and the same table refresh afterward.
        /// </summary>
        private void MovePrintAreaRight_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double MoveIncrement = _MoveIncrement;
                            try
                            {
                                MoveIncrement = Convert.ToDouble(TranslateIncrement.Text);
                            }
                            catch
                            {
                                MoveIncrement = _MoveIncrement;
                                TranslateIncrement.Text = MoveIncrement.ToString();
                            }
                            // A positive step moves the border right; a negative value typed in
                            // the box moves it left instead.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left + MoveIncrement, SelectionBorder.Margin.Top, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                            break;
                        case "MOT":
                            double MOTMoveIncrement = _MOTMoveIncrement;
                            try
                            {
                                MOTMoveIncrement = Convert.ToDouble(TranslateMOTIncrement.Text);
                            }
                            catch
                            {
                                MOTMoveIncrement = _MOTMoveIncrement;
                                TranslateMOTIncrement.Text = MOTMoveIncrement.ToString();
                            }
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left + MOTMoveIncrement, MOTSelectionBorder.Margin.Top, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                            break;
                    }
                    // The table refresh follows every move, whichever border was shifted.
                    UpdateFootingTableData(SitePlan2D);
                }
            }
        }
        /// <summary>
        /// Moves the chosen border up by subtracting the step from Margin.Top, with the same step
        /// fallback as the other move handlers.
        /// </summary>
        private void MovePrintAreaUp_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double MoveIncrement = _MoveIncrement;
                            try
                            {
                                MoveIncrement = Convert.ToDouble(TranslateIncrement.Text);
                            }
                            catch
                            {
                                MoveIncrement = _MoveIncrement;
                                TranslateIncrement.Text = MoveIncrement.ToString();
                            }
                            // Only Margin.Top changes; Left, Right and Bottom are kept.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left, SelectionBorder.Margin.Top - MoveIncrement, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                            break;
                        case "MOT":
                            double MOTMoveIncrement = _MOTMoveIncrement;
                            try
                            {
                                MOTMoveIncrement = Convert.ToDouble(TranslateMOTIncrement.Text);
                            }
                            catch
                            {
                                MOTMoveIncrement = _MOTMoveIncrement;
                                TranslateMOTIncrement.Text = MOTMoveIncrement.ToString();
                            }
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left, MOTSelectionBorder.Margin.Top - MOTMoveIncrement, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                            break;
                    }
                    // Called after the switch, so the data is refreshed once the new margin is
                    // set.
                    UpdateFootingTableData(SitePlan2D);
                }
            }
        }
        /// <summary>
        /// Moves the chosen border down by adding the step to Margin.Top. The step fallback and the
        /// refresh afterward match the other three move handlers.
        /// </summary>
        private void MovePrintAreaDown_Click(object sender, RoutedEventArgs e)
        {

            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    string tag = (sender as RepeatButton).Tag.ToString();

                    switch (tag)
                    {
                        case "SB":
                            double MoveIncrement = _MoveIncrement;
                            try
                            {
                                MoveIncrement = Convert.ToDouble(TranslateIncrement.Text);
                            }
                            catch
                            {
                                MoveIncrement = _MoveIncrement;
                                TranslateIncrement.Text = MoveIncrement.ToString();
                            }
                            // A larger Top places the border lower on the screen; the other
                            // margins are copied through.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left, SelectionBorder.Margin.Top + MoveIncrement, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                            break;
                        case "MOT":
                            double MOTMoveIncrement = _MOTMoveIncrement;
                            try
                            {
                                MOTMoveIncrement = Convert.ToDouble(TranslateMOTIncrement.Text);
                            }
                            catch
                            {
                                MOTMoveIncrement = _MOTMoveIncrement;
                                TranslateMOTIncrement.Text = MOTMoveIncrement.ToString();
                            }
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left, MOTSelectionBorder.Margin.Top + MOTMoveIncrement, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                            break;
                    }
                    // Refreshes the footing table data from SitePlan2D after the downward move.
                    UpdateFootingTableData(SitePlan2D);
                }
            }
        }
    }
}
