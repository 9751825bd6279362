/*
 * Handles the site plan window's controls for nudging all text boxes and for showing, resizing and
 * moving two rectangular print areas: the SB pair (SelectionBorder with SetPrintArea) and the MOT
 * pair (MOTSelectionBorder with SetMOTPrintArea). Each print-area handler reads the button's Tag
 * to choose the pair, so one set of handlers serves both. Step sizes come from text boxes, falling
 * back to a stored default that is written back when the text won't parse. An area's position
 * lives in its border's Margin left and top, and resizing keeps the width-to-height ratio while
 * shifting the margin by half the change.
 */
#region Using Directives

using System;
using System.Printing;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Drawing.Imaging;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PlayDesigner.Utilities;

#endregion

namespace PlayDesigner.UI
{
	/// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every QuavivanTextBox is moved by the same amount in one direction. Other selected
        /// elements are skipped, and the selection is cleared when the move is done.
        /// </summary>
        private void MoveQuavivanTextBoxes(string direction, int distance)
        {
            // The loop walks whatever _SelectedItems holds once SelectAllQuavivanTextBoxes has
            // run, so that call has to come before the loop.
            DisableDrawingCanvasTools();
            SelectAllQuavivanTextBoxes();
            foreach (UIElement u in _SelectedItems)
            {
                if (u is QuavivanTextBox)
                {
                    QuavivanTextBox tb = u as QuavivanTextBox;
                    // Direction strings must match exactly, case included; any other value leaves
                    // the box in place, but Update is still called on it.
                    switch (direction)
                    {
                        case "Left":
                            // Left and Top are both read and both written back with only one of
                            // them changed, e.g. a box at Left 120 moved "Left" by 5 ends at 115
                            // while Top stays.
                            double xLeft = Convert.ToDouble(tb.GetValue(Canvas.LeftProperty));
                            double yLeft = Convert.ToDouble(tb.GetValue(Canvas.TopProperty));
                            tb.SetValue(Canvas.LeftProperty, (xLeft - distance));
                            tb.SetValue(Canvas.TopProperty, (yLeft));
                            break;
                        case "Right":
                            double xRight = Convert.ToDouble(tb.GetValue(Canvas.LeftProperty));
                            double yRight = Convert.ToDouble(tb.GetValue(Canvas.TopProperty));
                            tb.SetValue(Canvas.LeftProperty, (xRight + distance));
                            tb.SetValue(Canvas.TopProperty, (yRight));
                            break;
                        case "Up":
                            double xUp = Convert.ToDouble(tb.GetValue(Canvas.LeftProperty));
                            double yUp = Convert.ToDouble(tb.GetValue(Canvas.TopProperty));
                            tb.SetValue(Canvas.LeftProperty, (xUp));
                            // Up lowers Top because canvas y grows downward; Down below raises it.
                            tb.SetValue(Canvas.TopProperty, (yUp - distance));
                            break;
                        case "Down":
                            double xDown = Convert.ToDouble(tb.GetValue(Canvas.LeftProperty));
                            double yDown = Convert.ToDouble(tb.GetValue(Canvas.TopProperty));
                            tb.SetValue(Canvas.LeftProperty, (xDown));
                            tb.SetValue(Canvas.TopProperty, (yDown + distance));
                            break;
                    }
                    tb.Update();
                }
            }
            _SelectedItems.Clear();
        }

        /// <summary>
        /// Each RepeatButton's Tag carries the direction string passed to MoveQuavivanTextBoxes;
        /// any other sender does nothing beyond disabling the canvas tools.
        /// </summary>
        private void MoveAllText_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            if (sender is System.Windows.Controls.Primitives.RepeatButton)
            {
                System.Windows.Controls.Primitives.RepeatButton btn = (System.Windows.Controls.Primitives.RepeatButton)sender;
                string direction = btn.Tag.ToString();
                int distance = 0;
                // If MovAmtTb holds no whole number, TryParse leaves distance at 0, so the boxes
                // are selected, updated and released without moving; text such as 2.5 also gives
                // 0.
                Int32.TryParse(MovAmtTb.Text, out distance);
                MoveQuavivanTextBoxes(direction, distance);
            }
        }

        /// <summary>
        /// Tag "SB" toggles the main print area and "MOT" the second one; a missing or unknown tag
        /// does nothing.
        /// </summary>
        private void btnTogglePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton && (sender as ToggleButton).Tag != null)
            {
                string name = (sender as ToggleButton).Tag.ToString();
                switch (name)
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

        /// <summary>
        /// A border with both width and height at 0 is first sized by AutoResizePrintArea so it
        /// doesn't appear empty. A visible border turns the pair off, and a Collapsed or Hidden one
        /// turns it on.
        /// </summary>
        public void ToggleSelectionBorder()
        {
            if ((SelectionBorder.Width == 0) && (SelectionBorder.Height == 0))
                AutoResizePrintArea("SB");
            if (SelectionBorder.Visibility == System.Windows.Visibility.Visible)
                TogglePrintArea(SetPrintArea, SelectionBorder, false);
            else if (SelectionBorder.Visibility == System.Windows.Visibility.Collapsed || SelectionBorder.Visibility == System.Windows.Visibility.Hidden)
                TogglePrintArea(SetPrintArea, SelectionBorder, true);
        }

        /// <summary>
        /// Same steps as ToggleSelectionBorder, applied to the MOT pair, with "MOT" passed to
        /// AutoResizePrintArea.
        /// </summary>
        public void ToggleMOTSelectionBorder()
        {
            if ((MOTSelectionBorder.Width == 0) && (MOTSelectionBorder.Height == 0))
                AutoResizePrintArea("MOT");
            if (MOTSelectionBorder.Visibility == System.Windows.Visibility.Visible)
                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);
            else if (MOTSelectionBorder.Visibility == System.Windows.Visibility.Collapsed || MOTSelectionBorder.Visibility == System.Windows.Visibility.Hidden)
                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, true);
        }

        /// <summary>
        /// The parameter names match the SB fields, so inside this method they mean whichever pair
        /// the caller passes. Turning off collapses the panel but only hides the border, which
        /// still takes its layout space and keeps its Width, Height and Margin for the next time it
        /// is shown.
        /// </summary>
        private void TogglePrintArea(StackPanel SetPrintArea, System.Windows.Controls.Border SelectionBorder, bool on)
        {
            if (on)
            {
                SetPrintArea.Visibility = System.Windows.Visibility.Visible;
                SelectionBorder.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SetPrintArea.Visibility = System.Windows.Visibility.Collapsed;
                SelectionBorder.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void IncreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double heightAdj = 0;
                        double width = _ScaleIncrement;
                        // Blank or non-numeric ZoomIncrement text falls back to _ScaleIncrement,
                        // and that value is written back so the box shows the step in use; parsing
                        // follows the current culture.
                        try { width = System.Convert.ToDouble(ZoomIncrement.Text); } catch { width = _ScaleIncrement; ZoomIncrement.Text = width.ToString(); }
                        // The height step keeps the border's current ratio: a 200 by 100 border
                        // grown by 10 gets heightAdj = 10 × 100 / 200 = 5.
                        heightAdj = width * (SelectionBorder.Height / SelectionBorder.Width);
                        double MAXWidth = this.MAXPrintAreaWidth;
                        // The height limit follows the output image's aspect ratio, not the
                        // border's: with MAXPrintAreaWidth 800 and an output 1600 by 1200,
                        // MAXHeight is 800 / 1.333 = 600.
                        double MAXHeight = MAXWidth / (_OutputImageSize.Width / _OutputImageSize.Height);
                        // The step is all or nothing: if either side would pass its limit the
                        // border is left unchanged, so in the example growth stops before
                        // exceeding 800 wide or 600 high.
                        if (((SelectionBorder.Width + width) <= MAXWidth) && ((SelectionBorder.Height + heightAdj) <= MAXHeight))
                        {
                            SelectionBorder.Width += width;
                            SelectionBorder.Height += heightAdj;
                            // Left and top move back by half the growth (5 and 2.5 in the example)
                            // so the centre stays fixed; right and bottom are set to 0.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left - (width / 2), SelectionBorder.Margin.Top - (heightAdj / 2), 0, 0);
                        }
                        break;
                    // The MOT case repeats the SB steps with MOTZoomIncrement, _MOTScaleIncrement
                    // and _OutputMOTImageSize, but shares MAXPrintAreaWidth with SB.
                    case "MOT":
                        double heightAdjMOT = 0;
                        double widthMOT = _MOTScaleIncrement;
                        try { widthMOT = System.Convert.ToDouble(MOTZoomIncrement.Text); } catch { widthMOT = _MOTScaleIncrement; MOTZoomIncrement.Text = widthMOT.ToString(); }
                        heightAdjMOT = widthMOT * (MOTSelectionBorder.Height / MOTSelectionBorder.Width);
                        double MAXWidthMOT = this.MAXPrintAreaWidth;
                        double MAXHeightMOT = MAXWidthMOT / (_OutputMOTImageSize.Width / _OutputMOTImageSize.Height);
                        if (((MOTSelectionBorder.Width + widthMOT) <= MAXWidthMOT) && ((MOTSelectionBorder.Height + heightAdjMOT) <= MAXHeightMOT))
                        {
                            MOTSelectionBorder.Width += widthMOT;
                            MOTSelectionBorder.Height += heightAdjMOT;
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left - (widthMOT / 2), MOTSelectionBorder.Margin.Top - (heightAdjMOT / 2), 0, 0);
                        }
                        break;
                }
            }
        }

        private void DecreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double heightAdj = 0;
                        double width = _ScaleIncrement;
                        // Same parsing and fallback as when growing, so a bad entry here also
                        // resets ZoomIncrement to _ScaleIncrement.
                        try { width = System.Convert.ToDouble(ZoomIncrement.Text); } catch { width = _ScaleIncrement; ZoomIncrement.Text = width.ToString(); }
                        heightAdj = width * (SelectionBorder.Height / SelectionBorder.Width);
                        // Shrinking is all or nothing as well: the 200 by 100 border shrunk by 10
                        // becomes 190 by 95 only if both sides stay at or above _minPrintAreaWidth
                        // and _minPrintAreaHeight.
                        if (((SelectionBorder.Width - width) >= _minPrintAreaWidth) && ((SelectionBorder.Height - heightAdj) >= _minPrintAreaHeight))
                        {
                            SelectionBorder.Width -= width;
                            SelectionBorder.Height -= heightAdj;
                            // Left and top move forward by half the shrink (5 and 2.5 in the
                            // example) so the centre stays put.
                            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left + (width / 2), SelectionBorder.Margin.Top + (heightAdj / 2), 0, 0);
                        }
                        break;
                    // The MOT case checks against its own minimums, _minMOTPrintAreaWidth and
                    // _minMOTPrintAreaHeight.
                    case "MOT":
                        double heightAdjMOT = 0;
                        double widthMOT = _MOTScaleIncrement;
                        try { widthMOT = System.Convert.ToDouble(MOTZoomIncrement.Text); } catch { widthMOT = _MOTScaleIncrement; MOTZoomIncrement.Text = widthMOT.ToString(); }
                        heightAdjMOT = widthMOT * (MOTSelectionBorder.Height / MOTSelectionBorder.Width);
                        if (((MOTSelectionBorder.Width - widthMOT) >= _minMOTPrintAreaWidth) && ((MOTSelectionBorder.Height - heightAdjMOT) >= _minMOTPrintAreaHeight))
                        {
                            MOTSelectionBorder.Width -= widthMOT;
                            MOTSelectionBorder.Height -= heightAdjMOT;
                            MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left + (widthMOT / 2), MOTSelectionBorder.Margin.Top + (heightAdjMOT / 2), 0, 0);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A move changes only the margin's left or top, by the TranslateIncrement step or its
        /// _MoveIncrement fallback, and keeps right and bottom as they were; no bounds are checked.
        /// </summary>
        private void MovePrintAreaLeft_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double moveD = _MoveIncrement;
                        try { moveD = System.Convert.ToDouble(TranslateIncrement.Text); } catch { moveD = _MoveIncrement; TranslateIncrement.Text = moveD.ToString(); }
                        SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left - moveD, SelectionBorder.Margin.Top, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                        break;
                    case "MOT":
                        double moveDMOT = _MOTMoveIncrement;
                        // The MOT step comes from TranslateMOTIncrement with _MOTMoveIncrement as
                        // its fallback, independent of the SB step.
                        try { moveDMOT = System.Convert.ToDouble(TranslateMOTIncrement.Text); } catch { moveDMOT = _MOTMoveIncrement; TranslateMOTIncrement.Text = moveDMOT.ToString(); }
                        MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left - moveDMOT, MOTSelectionBorder.Margin.Top, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                        break;
                }
                // UpdateFootingTableData runs after the switch for any tagged RepeatButton,
                // including an unknown tag that moved nothing.
                UpdateFootingTableData(SitePlan2D);
            }
        }

        /// <summary>
        /// Mirror of the left move: the step is added to the margin's left.
        /// </summary>
        private void MovePrintAreaRight_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double moveD = _MoveIncrement;
                        try { moveD = System.Convert.ToDouble(TranslateIncrement.Text); } catch { moveD = _MoveIncrement; TranslateIncrement.Text = moveD.ToString(); }
                        SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left + moveD, SelectionBorder.Margin.Top, SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                        break;
                    case "MOT":
                        double moveDMOT = _MOTMoveIncrement;
                        try { moveDMOT = System.Convert.ToDouble(TranslateMOTIncrement.Text); } catch { moveDMOT = _MOTMoveIncrement; TranslateMOTIncrement.Text = moveDMOT.ToString(); }
                        MOTSelectionBorder.Margin = new Thickness(MOTSelectionBorder.Margin.Left + moveDMOT, MOTSelectionBorder.Margin.Top, MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                        break;
                }
                UpdateFootingTableData(SitePlan2D);
            }
        }

        /// <summary>
        /// Up subtracts the step from the margin's top, since y grows downward.
        /// </summary>
        private void MovePrintAreaUp_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double moveD = _MoveIncrement;
                        try { moveD = System.Convert.ToDouble(TranslateIncrement.Text); } catch { moveD = _MoveIncrement; TranslateIncrement.Text = moveD.ToString(); }
                        SelectionBorder.Margin = new Thickness((SelectionBorder.Margin.Left), (SelectionBorder.Margin.Top - moveD), SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                        break;
                    case "MOT":
                        double moveDMOT = _MOTMoveIncrement;
                        try { moveDMOT = System.Convert.ToDouble(TranslateMOTIncrement.Text); } catch { moveDMOT = _MOTMoveIncrement; TranslateMOTIncrement.Text = moveDMOT.ToString(); }
                        MOTSelectionBorder.Margin = new Thickness((MOTSelectionBorder.Margin.Left), (MOTSelectionBorder.Margin.Top - moveDMOT), MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                        break;
                }
                UpdateFootingTableData(SitePlan2D);
            }
        }

        /// <summary>
        /// Down adds the step to the margin's top; left, right and bottom stay unchanged.
        /// </summary>
        private void MovePrintAreaDown_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                string name = (sender as RepeatButton).Tag.ToString();
                switch (name)
                {
                    case "SB":
                        double moveD = _MoveIncrement;
                        try { moveD = System.Convert.ToDouble(TranslateIncrement.Text); } catch { moveD = _MoveIncrement; TranslateIncrement.Text = moveD.ToString(); }
                        SelectionBorder.Margin = new Thickness((SelectionBorder.Margin.Left), (SelectionBorder.Margin.Top + moveD), SelectionBorder.Margin.Right, SelectionBorder.Margin.Bottom);
                        break;
                    case "MOT":
                        double moveDMOT = _MOTMoveIncrement;
                        try { moveDMOT = System.Convert.ToDouble(TranslateMOTIncrement.Text); } catch { moveDMOT = _MOTMoveIncrement; TranslateMOTIncrement.Text = moveDMOT.ToString(); }
                        MOTSelectionBorder.Margin = new Thickness((MOTSelectionBorder.Margin.Left), (MOTSelectionBorder.Margin.Top + moveDMOT), MOTSelectionBorder.Margin.Right, MOTSelectionBorder.Margin.Bottom);
                        break;
                }
                // As with the other moves, the footing table refresh follows the move whichever
                // pair was shifted.
                UpdateFootingTableData(SitePlan2D);
            }
        }
    }
}
