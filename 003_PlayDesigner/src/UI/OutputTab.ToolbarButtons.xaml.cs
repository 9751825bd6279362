/*
 * Backs the output tab's toolbar, working on the design panel, the dimension canvas and the
 * print-area border. Several handlers act at once: font size, unit switching, zoom, pan,
 * print-area size and position, the dimension toggle and underlay display. Others only get a
 * placement started: they set a mode flag or create a text box, store it in _tbMove, and set a
 * pointer cursor or a status prompt asking the user to click and drag. Unit switching sets both
 * MetricUnits flags, rebuilds markings for whichever marking toggles are checked, then rewrites
 * the use- and slide-zone labels between metric and imperial wording. Each print-area change
 * updates SelectionBorder's size or margin and then calls UpdateTelemetry.
 */
using SQLTables;
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using Image = System.Windows.Controls.Image;
using PlayDesigner.Tools2D;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using Point = System.Windows.Point;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Size = System.Windows.Size;
using Brushes = System.Windows.Media.Brushes;

namespace PlayDesigner.UI
{
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Shrinks dimension labels by one point, never below _MinDimFontSize, then writes the
        /// current size to every Label on _DimCanvas. The labels are rewritten even when the size
        /// did not change.
        /// </summary>
        private void DecreaseDimFontSize_Click(object sender, RoutedEventArgs e)
        {
            // The step is taken only if the result stays at or above the minimum. With a size of
            // 8.5 and a minimum of 8, 7.5 fails the test and the size stays 8.5. It never snaps
            // down to the minimum.
            if ((_currentDimFontSize - 1.0) >= _MinDimFontSize)
                _currentDimFontSize--;

            // Only Label children change size. Any other element on the dimension canvas keeps its
            // font.
            foreach (UIElement uiElement in _DimCanvas.Children)
            {
                if (uiElement is Label)
                {
                    var label = (uiElement as Label);
                    label.FontSize = _currentDimFontSize;
                }
            }
        }

        /// <summary>
        /// Toggles each zone label on the design panel between its metric and imperial wording:
        /// 1.83M and 6 FT, 1.8M and 5 FT - 11 IN, for both USE and SLIDE zones. The direction comes
        /// from the current text, not from the unit setting, so running it twice restores the
        /// original. Matching is case-insensitive through ToUpper, but the replacement is always
        /// upper case. The triple space in "USE   ZONE" must match exactly. Text boxes holding any
        /// other text are left alone.
        /// </summary>
        private void SwitchSitePlanUZSZText()
        {
           foreach (UIElement uiElement in OT_DesignPanel.Children)
           {
              if (uiElement is TextBox)
              {
                 // The else-if chain converts each box at most once per pass. Separate ifs would
                 // turn 1.83M into 6 FT and then straight back into 1.83M.
                 if ((uiElement as TextBox).Text.ToUpper() == "1.83M MINIMUM USE   ZONE")
                    (uiElement as TextBox).Text = "6 FT MINIMUM USE   ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "1.83M MINIMUM SLIDE ZONE")
                    (uiElement as TextBox).Text = "6 FT MINIMUM SLIDE ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "1.8M MINIMUM USE   ZONE")
                    (uiElement as TextBox).Text = "5 FT - 11 IN MINIMUM USE   ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "1.8M MINIMUM SLIDE ZONE")
                    (uiElement as TextBox).Text = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "6 FT MINIMUM USE   ZONE")
                    (uiElement as TextBox).Text = "1.83M MINIMUM USE   ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "6 FT MINIMUM SLIDE ZONE")
                    (uiElement as TextBox).Text = "1.83M MINIMUM SLIDE ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "5 FT - 11 IN MINIMUM USE   ZONE")
                    (uiElement as TextBox).Text = "1.8M MINIMUM USE   ZONE";
                 else if ((uiElement as TextBox).Text.ToUpper() == "5 FT - 11 IN MINIMUM SLIDE ZONE")
                    (uiElement as TextBox).Text = "1.8M MINIMUM SLIDE ZONE";
              }
           }
        }
        /// <summary>
        /// Same mapping as SwitchSitePlanUZSZText, in a form the async unit handler can await. The
        /// work is queued from a pool thread, but the loop itself runs on the UI thread.
        /// </summary>
        private async Task SwitchSitePlanUZSZTextAsync()
        {
           await Task.Run(() =>
           {
              // The panel's children and their Text can only be touched on the dispatcher thread.
              // Invoke blocks the pool thread until the loop finishes, so the awaiting caller
              // resumes only after every label has been rewritten.
              Application.Current.Dispatcher.Invoke(() =>
              {
                 foreach (UIElement uiElement in OT_DesignPanel.Children)
                 {
                    if (uiElement is TextBox)
                    {
                       if ((uiElement as TextBox).Text.ToUpper() == "1.83M MINIMUM USE   ZONE")
                          (uiElement as TextBox).Text = "6 FT MINIMUM USE   ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "1.83M MINIMUM SLIDE ZONE")
                          (uiElement as TextBox).Text = "6 FT MINIMUM SLIDE ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "1.8M MINIMUM USE   ZONE")
                          (uiElement as TextBox).Text = "5 FT - 11 IN MINIMUM USE   ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "1.8M MINIMUM SLIDE ZONE")
                          (uiElement as TextBox).Text = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "6 FT MINIMUM USE   ZONE")
                          (uiElement as TextBox).Text = "1.83M MINIMUM USE   ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "6 FT MINIMUM SLIDE ZONE")
                          (uiElement as TextBox).Text = "1.83M MINIMUM SLIDE ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "5 FT - 11 IN MINIMUM USE   ZONE")
                          (uiElement as TextBox).Text = "1.8M MINIMUM USE   ZONE";
                       else if ((uiElement as TextBox).Text.ToUpper() == "5 FT - 11 IN MINIMUM SLIDE ZONE")
                          (uiElement as TextBox).Text = "1.8M MINIMUM SLIDE ZONE";
                    }
                 }
              });
           });
        }
        /// <summary>
        /// Switches the project between imperial and metric units. Both MetricUnits flags are set
        /// before any marking is regenerated, so the rebuild calls run with the new unit in place.
        /// The two toggle blocks are independent; when both toggles are checked, both rebuild
        /// sequences run in turn. SetUnitsAsync and the zone-label flip always come last. If any
        /// step throws, the empty catch ends the handler and every later step is skipped.
        /// </summary>
        private async void Button_SetUnits_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Tag is read but never changed here. Only the exact string "English" selects
                // imperial; any other value takes the metric branch.
                if (btnSetUnits.Tag.ToString() == "English")
                {
                    // set MainWindow flag to false, set Metric to false
                    _MainWindow.MetricUnits = false;
                    DimensionInformation.Instance.MetricUnits = false;

                    // GetValueOrDefault treats an unchecked or indeterminate toggle (null) as
                    // false.
                    if (ToggleMarkingsGeoBtn.IsChecked.GetValueOrDefault())
               {
                        // Markings are removed before footings are labelled and geometry is
                        // hidden. They are then shown again and the footings labelled a second
                        // time, so the final labels follow the freshly shown markings.
                        await RemoveAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
                        await HideGeometryAsync(false);
                        await ShowAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
               }
                    // This block is not an else of the one above. With both toggles checked, the
                    // markings are removed and rebuilt a second time.
                    if (ToggleMarkingsBtn.IsChecked.GetValueOrDefault())
               {
                        await RemoveAllMarkingsAsync();
                        await ShowAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
               }
            }
            else
            {
                    // set MainWindow flag to true, set Metric to true 
                    _MainWindow.MetricUnits = true;
                    DimensionInformation.Instance.MetricUnits = true;

                    if (ToggleMarkingsGeoBtn.IsChecked.GetValueOrDefault())
               {
                        await RemoveAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
                        await HideGeometryAsync(false);
                        await ShowAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
               }
                    if (ToggleMarkingsBtn.IsChecked.GetValueOrDefault())
               {
                        await RemoveAllMarkingsAsync();
                        await ShowAllMarkingsAsync();
                        await AutoLabelFootingsAsync();
               }
            }
                // The zone labels flip by their current content. This step therefore assumes the
                // labels are still in the unit being switched away from.
                await SetUnitsAsync();
                await SwitchSitePlanUZSZTextAsync();
            }
            catch { }
        }

        /// <summary>
        /// Creates no text box itself. It sets _addText, shows a pointer cursor over the design
        /// panel and posts a click-and-drag prompt in the output status.
        /// </summary>
        private void AddTextBox()
        {
            try
            {
                ProjectOutput.Instance.OutputStatus = "Click and drag to place a text box. Best practice: Top left (click) to bottom right (click).";
                _addText = true;
                var PT = new ToolPointer();
                PT.SetCursor(OT_DesignPanel);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Toolbar entry point for the same text-placement mode used by AddTextBox.
        /// </summary>
        private void ButtonAddText_Click(object sender, RoutedEventArgs e)
        {
            AddTextBox();
        }

        /// <summary>
        /// Enters leader-placement mode the same way: the _addLeaderActive flag, a pointer cursor
        /// and a status prompt. No leader is drawn here.
        /// </summary>
        private void ButtonLeaderArrow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProjectOutput.Instance.OutputStatus = "Click and drag to place a leader. The arrow will point away from where you originally click.";
                _addLeaderActive = true;

                var PT = new ToolPointer();
                PT.SetCursor(OT_DesignPanel);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Inserts a scaled raster image on the design panel. The file is picked, then scaled in
        /// UnderlayWindow, then decoded from the file that window names. It is re-encoded as JPEG
        /// in memory and wrapped in a tagged Canvas placed behind other content at the paper's
        /// centre. The new canvas is added to _InsertedImagesList and becomes _SelectedImage.
        /// Errors while loading or building the image are swallowed, and nothing is added.
        /// </summary>
        private void Button_AddImage_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog open = new Microsoft.Win32.OpenFileDialog();

            open.Filter = "Image Files|*.bmp;*.jpg;*.png";
            open.RestoreDirectory = true;
            open.ShowDialog();

            // The dialog's return value is ignored. An empty FileName is what marks a cancelled
            // pick.
            if (open.FileName != "")
            {
                UnderlayWindow UW = new UnderlayWindow(open.FileName, true, PDU.Instance.UnderlayDictionary);
                // A false or null result, meaning cancelled or closed, abandons the insert before
                // any file is read.
                if (UW.ShowDialog().GetValueOrDefault() == false)
                    return;
                try
                {
                    // A NaN scale is what UnderlayWindow returns when the two reference points are
                    // too close, according to the message shown.
                    if (double.IsNaN(UW.UnderlayScaleFactor))
                        MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                    else
                    {
                        FileStream newFS = File.OpenRead(UW.UnderlayFilename);
                        string imgName = System.IO.Path.GetFileNameWithoutExtension(UW.UnderlayFilename);
                        // System.Drawing decodes any of the filtered formats (bmp, jpg, png) into
                        // a GDI+ bitmap before conversion.
                        Bitmap bmp = new Bitmap(newFS);

                        MemoryStream bS = new MemoryStream();
                        // Every image is re-encoded as JPEG, whatever its source format. JPEG has
                        // no alpha channel.
                        bmp.Save(bS, System.Drawing.Imaging.ImageFormat.Jpeg);

                        System.Windows.Media.Imaging.BitmapImage bmpi = new System.Windows.Media.Imaging.BitmapImage();
                        bmpi.BeginInit();
                        // A fresh stream over the saved bytes starts at position 0. After Save, bS
                        // sits at its end, so passing it directly would give the decoder nothing
                        // to read.
                        bmpi.StreamSource = new MemoryStream(bS.ToArray());
                        bmpi.EndInit();

                        // The shared UnderlayScaleFactor field is overwritten, so it holds the
                        // factor of the most recently inserted image.
                        UnderlayScaleFactor = UW.UnderlayScaleFactor;

                        Image img = new Image();
                        img.Source = bmpi;
                        img.Opacity = UW.imageUnderlay.Opacity;
                        // Scales both axes equally. A factor of 0.5 lays a 2000-pixel-wide image
                        // out at 1000 units.
                        img.LayoutTransform = new ScaleTransform(UnderlayScaleFactor, UnderlayScaleFactor);
                        img.BringIntoView();

                        Canvas newImage = new Canvas();
                        // The "INSERTED_IMAGE" tag marks this wrapper canvas, and the tooltip
                        // shows the file name without its extension.
                        newImage.Tag = "INSERTED_IMAGE";
                        newImage.ToolTip = imgName;
                        newImage.Children.Add(img);
                        newImage.IsHitTestVisible = true;
                        // Z-index -1 keeps the image under children at the default 0 and far under
                        // text boxes at 9999.
                        Panel.SetZIndex(newImage, -1);
                        OT_DesignPanel.Children.Add(newImage);
                        // The canvas's top-left corner, not the image centre, is moved to the
                        // paper centre. On 1100 by 850 paper it lands at (550, 425).
                        newImage.RenderTransform = new TranslateTransform(PaperSpace.Width / 2, PaperSpace.Height / 2);
                        _InsertedImagesList.Add(newImage);
                        _SelectedImage = newImage;
                    }
                }
                catch (Exception)
                { }
            }
        }
        /// <summary>
        /// Flips _displayBubbles and shows only the button that switches back. In bubble mode the
        /// text-box button is visible, and the reverse in text-box mode. It then switches the
        /// text-box display and calls ResetVisibility.
        /// </summary>
        public void DisplayBubblesClick()
        {
            _displayBubbles = !_displayBubbles;

            if (_displayBubbles)
            {
                btnDisplayBubbles.Visibility = Visibility.Collapsed;
                btnDisplayTextboxes.Visibility = Visibility.Visible;
            }
            else
            {
                btnDisplayBubbles.Visibility = Visibility.Visible;
                btnDisplayTextboxes.Visibility = Visibility.Collapsed;
            }

            SwitchQuavivanTextBoxDisplay();
            ResetVisibility();
        }

        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom in uses ZoomFactor; zoom out below uses its reciprocal, so the two buttons
            // apply inverse factors.
            Zoom(ZoomFactor, true);
        }

        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            Zoom(1.0 / ZoomFactor, true);
        }

        private void btnAutoSizePrintArea_Click(object sender, RoutedEventArgs e)
        {
            // UpdateTelemetry below runs whether or not the user confirms the resize.
            MessageBoxResult res = MessageBox.Show("Are you sure you want to auto-resize the print area?", "Auto-Resize Print Area", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                AutoResizePrintArea();
            }

            UpdateTelemetry();
        }

        private void btnZoomToPrintArea_Click(object sender, RoutedEventArgs e)
        {
            // Fits the view to the print area; the next handler fits it to the placed UI elements
            // instead.
            ZoomTo(ZoomType.PrintArea);
        }

        private void btnZoomToUIElements_Click(object sender, RoutedEventArgs e)
        {
            ZoomTo(ZoomType.UIElements);
        }

        private void btnPanUp_Click(object sender, RoutedEventArgs e)
        {
            // The four pan buttons each scroll one line step in their direction through Scroller.
            Scroller.LineUp();
        }

        private void btnPanDown_Click(object sender, RoutedEventArgs e)
        {
            Scroller.LineDown();
        }

        private void btnPanLeft_Click(object sender, RoutedEventArgs e)
        {
            Scroller.LineLeft();
        }

        private void btnPanRight_Click(object sender, RoutedEventArgs e)
        {
            Scroller.LineRight();
        }

        /// <summary>
        /// SetPrintArea follows SelectionBorder's state; its own visibility is never checked. A
        /// visible border hides both controls. A collapsed or hidden border shows both.
        /// </summary>
        private void btnTogglePrintArea_Click(object sender, RoutedEventArgs e)
        {
            if (SelectionBorder.Visibility == Visibility.Visible)
            {
                SelectionBorder.Visibility = Visibility.Collapsed;
                SetPrintArea.Visibility = Visibility.Collapsed;
            }
            else if (SelectionBorder.Visibility == Visibility.Collapsed)
            {
                SetPrintArea.Visibility = Visibility.Visible;
                SelectionBorder.Visibility = Visibility.Visible;
            }
            else if (SelectionBorder.Visibility == Visibility.Hidden)
            {
                SetPrintArea.Visibility = Visibility.Visible;
                SelectionBorder.Visibility = Visibility.Visible;
            }

            UpdateTelemetry();
        }

        /// <summary>
        /// Grows the print-area border by a width step read from ZoomIncrement, keeping its aspect
        /// ratio. The growth is refused, not clamped, if either new dimension would pass its limit.
        /// </summary>
        private void IncreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            double ScaleIncrement = _ScaleIncrement;
            try
            {
                ScaleIncrement = Convert.ToDouble(ZoomIncrement.Text);
            }
            catch
            {
                ScaleIncrement = _ScaleIncrement;
                ZoomIncrement.Text = ScaleIncrement.ToString();
            }
            // The height step keeps the current proportions. A 400 by 300 border with a step of 20
            // grows by 20 in width and 15 in height.
            double ScaleIncrementHeight = ScaleIncrement * (SelectionBorder.Height / SelectionBorder.Width);

            double maximumWidth = PaperSpace.Width;
            // The height cap follows from the paper width and the output image's aspect. Paper
            // 1100 wide with a 1600 by 1200 output gives a cap of 1100 / 1.333 = 825.
            double maximumHeight = maximumWidth / (_OutputImageSize.Width / _OutputImageSize.Height);

            if (((SelectionBorder.Width + ScaleIncrement) <= maximumWidth) && ((SelectionBorder.Height + ScaleIncrementHeight) <= maximumHeight))
            {
                SelectionBorder.Width += ScaleIncrement;
                SelectionBorder.Height += ScaleIncrementHeight;
            }

            UpdateTelemetry();
        }

        /// <summary>
        /// Shrinks the border by the same proportional step, refusing the change if either
        /// dimension would drop below _minPrintAreaWidth or _minPrintAreaHeight. For example, 400
        /// by 300 with a step of 20 becomes 380 by 285 only if both minimums allow it.
        /// </summary>
        private void DecreasePrintArea_Click(object sender, RoutedEventArgs e)
        {
            double ScaleIncrement = _ScaleIncrement;
            try
            {
                // Bad input falls back to _ScaleIncrement exactly as in IncreasePrintArea_Click.
                ScaleIncrement = Convert.ToDouble(ZoomIncrement.Text);
            }
            catch
            {
                ScaleIncrement = _ScaleIncrement;
                ZoomIncrement.Text = ScaleIncrement.ToString();
            }
            double ScaleIncrementHeight = ScaleIncrement * (SelectionBorder.Height / SelectionBorder.Width);

            if (((SelectionBorder.Width - ScaleIncrement) >= _minPrintAreaWidth) && ((SelectionBorder.Height - ScaleIncrementHeight) >= _minPrintAreaHeight))
            {
                SelectionBorder.Width -= ScaleIncrement;
                SelectionBorder.Height -= ScaleIncrementHeight;
            }

            UpdateTelemetry();
        }

        /// <summary>
        /// Moves the print-area border left by a step read from TranslateIncrement, falling back to
        /// _MoveIncrement and rewriting the box when the text isn't a number. Only the left margin
        /// changes; Top, Right and Bottom are carried over.
        /// </summary>
        private void MovePrintAreaLeft_Click(object sender, RoutedEventArgs e)
        {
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
            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left - MoveIncrement,
                                                SelectionBorder.Margin.Top,
                                                SelectionBorder.Margin.Right,
                                                SelectionBorder.Margin.Bottom);

            UpdateTelemetry();
        }

        /// <summary>
        /// Same as moving left, but adds the step to the left margin.
        /// </summary>
        private void MovePrintAreaRight_Click(object sender, RoutedEventArgs e)
        {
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
            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left + MoveIncrement,
                                                SelectionBorder.Margin.Top,
                                                SelectionBorder.Margin.Right,
                                                SelectionBorder.Margin.Bottom);

            UpdateTelemetry();
        }

        /// <summary>
        /// Moves the border up by reducing only the top margin.
        /// </summary>
        private void MovePrintAreaUp_Click(object sender, RoutedEventArgs e)
        {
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
            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left,
                                                SelectionBorder.Margin.Top - MoveIncrement,
                                                SelectionBorder.Margin.Right,
                                                SelectionBorder.Margin.Bottom);

            UpdateTelemetry();
        }

        /// <summary>
        /// Moves the border down by increasing only the top margin.
        /// </summary>
        private void MovePrintAreaDown_Click(object sender, RoutedEventArgs e)
        {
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
            SelectionBorder.Margin = new Thickness(SelectionBorder.Margin.Left,
                                                SelectionBorder.Margin.Top + MoveIncrement,
                                                SelectionBorder.Margin.Right,
                                                SelectionBorder.Margin.Bottom);

            UpdateTelemetry();
        }

        /// <summary>
        /// Shows or hides the dimension overlay and its controls, and swaps the button's template
        /// between the show and hide resources. GetDimensions runs first, so the child-count check
        /// sees the refreshed canvas. A canvas in the Collapsed state matches neither branch and is
        /// left unchanged.
        /// </summary>
        private void btnToggleDims_Click(object sender, RoutedEventArgs e)
        {
            GetDimensions();
            if (_DimCanvas.Children.Count > 0)     // only toggle if there is something to display
            {
                if (_DimCanvas.Visibility == Visibility.Hidden)
                {
                    // The button shows the hide template while dimensions are visible, so it
                    // offers the opposite action.
                    btnToggleDims.Template = this.FindResource("HideDimsTemplate") as ControlTemplate;
                    _DimCanvas.Visibility = Visibility.Visible;
                    DimControls.Visibility = Visibility.Visible;
                }
                else if (_DimCanvas.Visibility == Visibility.Visible)
                {
                    btnToggleDims.Template = this.FindResource("ShowDimsTemplate") as ControlTemplate;
                    _DimCanvas.Visibility = Visibility.Hidden;
                    DimControls.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Replaces the sender button's template with a bare Border around a ContentPresenter,
        /// which drops its default chrome.
        /// </summary>
        private void AssignAButtonControlTemplateProgrammatically(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The presentation xmlns inside the string is what lets XamlReader.Parse resolve
            // ControlTemplate, Border and ContentPresenter.
            String s = "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType=\"Button\"><Border><ContentPresenter/></Border></ControlTemplate>";

            btn.Template = (ControlTemplate)XamlReader.Parse(s);
        }

        /// <summary>
        /// Turns a notes combo-box pick into a preset text insert. AddPresetText reads only the
        /// Tag, so a throwaway Button carrying the selected item's Tag stands in for a real toolbar
        /// button.
        /// </summary>
        private void SoldNotesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null && cb.SelectedIndex != -1)
            {
                Button tempSender = new Button() { Tag = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Tag };
                AddPresetText(tempSender);

                //reset combo box without triggering this handler again
                cb.SelectionChanged -= SoldNotesCb_SelectionChanged;
                cb.SelectedIndex = -1;
                cb.SelectionChanged += SoldNotesCb_SelectionChanged;
            }
        }

        /// <summary>
        /// Creates a preset note text box and makes it the text being moved, via _textMoveActive
        /// and _tbMove. The text and the box size are chosen by the sender's Tag. Standard names
        /// are loaded from the "ProjectStandard" list, and the last entry containing each keyword
        /// replaces the built-in default. A tag that matches no case leaves the text empty and the
        /// size 0 by 0. Any exception, including a failed database read, is swallowed before the
        /// box is added.
        /// </summary>
        private void AddPresetText(object sender)
        {
            try
            {
                _textMoveActive = true;

                string cstr = string.Empty;
                int bw = 0, bh = 0;

                string ConditionStringType = string.Empty;

                string standardASTM = "ASTM F1487-21";
                string standardCSA = "CSA Z614-20";

                var standard = SQL_Quavivan.GetAllListTypesFromDatabase("ProjectStandard");
                // Every matching entry overwrites the previous one, so the last match in the list
                // wins.
                foreach (ListType l in standard)
                {
                    if (l.Type.Contains("ASTM")) standardASTM = l.Type;
                    if (l.Type.Contains("CSA")) standardCSA = $"{l.Type}";
                }

                //switch(style of text)
                if ((sender as Button).Tag != null)
                {
                    ConditionStringType = (sender as Button).Tag.ToString();
                    // The tag is upper-cased for matching, so "!general" and "!GENERAL" select the
                    // same note.
                    switch ((sender as Button).Tag.ToString().ToUpper())
                    {
                        //if showing liability waiver language (i.e. General)
                        case "!GENERAL":
                            // Both item-4 lines contain {0}, and both are filled with the ASTM
                            // standard name from the loop above.
                            cstr = string.Format("NOTES:\n\n" +
                                                 "1. Post footing dimensions are from centers of support posts.\n" +
                                                 "2. Deck heights shown are finished heights at top of decks above ground cover. Adjust footing depth of support posts, compensating for required ground cover depth.\n" +
                                                 "3. This structure is NOT accessible by transfer point.\n" +
                                                 "4. It is the opinion of the manufacturer that this design does not meet the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n" +
                                                 "4. It is the opinion of the manufacturer that this design meets the accessibility requirements of the ADAAG and {0} when properly installed over accessible surfacing.\n" +
                                                 "5. This structure meets the USCPSC and ASTM guidelines for playground safety.\n" +
                                                 "6. This equipment was designed for use by children 2-5-12 years of age.\n" +
                                                 "7. WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.", standardASTM);
                            // These sizes are fixed per preset; the text wraps inside them at the
                            // current font size.
                            bw = 105; bh = 230;
                            break;

                        //if showing BRATEDOR language
                        case "!BRATEDOR":
                            cstr = string.Format("Please Note:\n\n" +
                            "This play structure does not fit within the given area.\n\n" +
                            "Please carefully review this proof copy of your sign to be sure that all lettering and dimensions are correct. Quavivan Systems will not be responsible for any unreported errors or discrepancies.\n\n" +
                            "Your signature below indicates your approval of the sign exactly as presented on this proof.");
                            bw = 135; bh = 99;
                            break;

                        //if showing installation language
                        case "!NOT":
                            cstr = string.Format("Please Note:\n\n" +
                                "Quavivan Systems is not responsible for the installation and/or modification of equipment shown and it is the sole responsibility of the project owner and distributor (i.e. Distributor Name). Any equipment modifications voids the warranty.");
                            bw = 133; bh = 67;
                            break;
                        //if showing Berm language
                        case "!BERM":
                            cstr = string.Format("Please Note:\n\n" +
                                "This play structure requires the additiion of a berm with the appropriate guard rails or walls for wheelchair access.\n\n" +
                                "Quavivan Systems is not responsible for the provision or installation of the berm or related equipment.");
                            bw = 126; bh = 64;
                            break;
                        //if showing customer signature
                        case "!SIGNATURE":
                            // The signature line is a run of underscores over a caption, sized to
                            // a single wide, short box.
                            cstr = string.Format("______________________________________________________\n Signature                                      Date");
                            bw = 190; bh = 19;
                            break;
                        //if showing surfacing warning
                        case "!SURFACING":
                            cstr = string.Format("WARNING: An impact absorbing safety surfacing is required under and around all playground equipment.");
                            bw = 150; bh = 19;
                            break;
                        // The (BELOW) and (ABOVE) presets produce small inline labels rather than
                        // notes.
                        case "(BELOW)":
                            cstr = string.Format("(below)");
                            bw = 26; bh = 9;
                            break;
                        case "(ABOVE)":
                            cstr = string.Format("(above)");
                            bw = 26; bh = 9;
                            break;
                    }
                }
                else
                    cstr = (sender as Button).Tag.ToString();

                // Tag keeps the original, un-upper-cased tag string, so each placed box stays
                // linked to the preset that made it.
                TextBox tb = new TextBox()
                {
                    BorderThickness = new Thickness(0.5),
                    BorderBrush = new SolidColorBrush(Colors.Transparent),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Left,
                    Background = Brushes.Transparent,
                    FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont),
                    FontSize = _currentFontSize,
                    Text = cstr,
                    Width = bw,
                    Height = bh,
                    Tag = ConditionStringType
                };

                // Z-index 9999 keeps notes above drawings and inserted images.
                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += tb_LostFocus;
                // A newly built TextBox has no context menu, so one is always created here before
                // SetTextBoxContextMenu fills it.
                if (tb.ContextMenu == null) tb.ContextMenu = new ContextMenu();
                SetTextBoxContextMenu(tb);
                OT_DesignPanel.Children.Add(tb);

                // Both text points reset to the origin for the next placement.
                _textFirstPoint = new Point(0.0, 0.0);
                _textSecondPoint = new Point(0.0, 0.0);

                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;
            }
            catch
            {
            }
        }

        private void btnAddPresetText_Click(object sender, RoutedEventArgs e)
        {
            AddPresetText(sender);
        }

        /// <summary>
        /// Applies an underlay command picked from a combo box whose item 0 acts as a placeholder.
        /// Show acts only when the underlay is Hidden. Hide and the three opacity commands act only
        /// when the cached _UnderlayImage is Visible. Show and Hide also swap which menu items are
        /// offered. Hide and the opacity commands check the cached field before refreshing it from
        /// GetUnderlay.
        /// </summary>
        private void UnderlayCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && (sender as ComboBox).SelectedIndex != 0)
            {
                ComboBox cb = sender as ComboBox;
                if (cb.SelectedIndex != 0)
                {
                    switch ((cb.Items[cb.SelectedIndex] as ComboBoxItem).Tag.ToString())
                    {
                        case "Show":
                            _UnderlayImage = GetUnderlay();
                            // A Collapsed underlay fails this test, so Show leaves it and the menu
                            // unchanged.
                            if (_UnderlayImage.Visibility == Visibility.Hidden)
                            {
                                ShowUnderlayCbi.Visibility = Visibility.Collapsed;
                                HideUnderlayCbi.Visibility = Visibility.Visible;
                                MoveUnderlayCbi.Visibility = Visibility.Visible;

                                OpacityUnderlayCbi100.Visibility = Visibility.Visible;
                                OpacityUnderlayCbi70.Visibility = Visibility.Visible;
                                OpacityUnderlayCbi50.Visibility = Visibility.Visible;

                                _UnderlayImage.Visibility = Visibility.Visible;
                                UpdateUnderlayData();
                            }
                            break;
                        case "Hide":
                            if (_UnderlayImage.Visibility == Visibility.Visible)
                            {
                                ShowUnderlayCbi.Visibility = Visibility.Visible;
                                HideUnderlayCbi.Visibility = Visibility.Collapsed;
                                MoveUnderlayCbi.Visibility = Visibility.Collapsed;

                                OpacityUnderlayCbi100.Visibility = Visibility.Collapsed;
                                OpacityUnderlayCbi70.Visibility = Visibility.Collapsed;
                                OpacityUnderlayCbi50.Visibility = Visibility.Collapsed;

                                _UnderlayImage = GetUnderlay();
                                _UnderlayImage.Visibility = Visibility.Hidden;

                            }
                            break;
                        case "Opacity100":
                            if (_UnderlayImage.Visibility == Visibility.Visible)
                            {
                                _UnderlayImage = GetUnderlay();
                                _UnderlayImage.Opacity = 1.0;
                            }
                            break;
                        case "Opacity70":
                            if (_UnderlayImage.Visibility == Visibility.Visible)
                            {
                                _UnderlayImage = GetUnderlay();
                                _UnderlayImage.Opacity = 0.7;
                            }
                            break;
                        case "Opacity50":
                            if (_UnderlayImage.Visibility == Visibility.Visible)
                            {
                                _UnderlayImage = GetUnderlay();
                                _UnderlayImage.Opacity = 0.5;
                            }
                            break;
                    }
                    // Setting the index back to 0 raises SelectionChanged again. The index-0 guard
                    // at the top makes that nested call do nothing.
                    cb.SelectedIndex = 0;
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Creates a 70 by 70 slide-zone label and makes it the text being moved. The wording
        /// depends on the units and on ASTMUseZone: metric gives 1.83M or 1.8M, and imperial gives
        /// 6 FT or 5 FT - 11 IN. Each wording is one that SwitchSitePlanUZSZText recognises, so a
        /// later unit switch rewrites the label. Errors are swallowed and no label is added.
        /// </summary>
        private void btnAddSlideText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProjectOutput.Instance.OutputStatus = "Place Slide Zone text";
                _textMoveActive = true;

                TextBox tb = new TextBox();
                tb.Height = 70.0;
                tb.Width = 70.0;
                tb.BorderThickness = new Thickness(0.5);
                tb.BorderBrush = new SolidColorBrush(Colors.LightGray);
                tb.TextWrapping = TextWrapping.Wrap;
                tb.Background = Brushes.Transparent;
                tb.SetValue(Panel.ZIndexProperty, 9999);
                tb.LostFocus += tb_LostFocus;
                tb.TextAlignment = TextAlignment.Center;
                tb.FontFamily = new System.Windows.Media.FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                if ((_MainWindow.MetricUnits == true))
                {
                    if (ProjectProperties.Instance.ASTMUseZone == true)
                        tb.Text = "1.83M MINIMUM SLIDE ZONE";
                    else if (ProjectProperties.Instance.ASTMUseZone == false)
                        tb.Text = "1.8M MINIMUM SLIDE ZONE";
                }
                else
                {
                    if (ProjectProperties.Instance.ASTMUseZone == true)
                        tb.Text = "6 FT MINIMUM SLIDE ZONE";
                    else if (ProjectProperties.Instance.ASTMUseZone == false)
                        tb.Text = "5 FT - 11 IN MINIMUM SLIDE ZONE";
                }
                if (tb.ContextMenu == null) tb.ContextMenu = new ContextMenu();
                SetTextBoxContextMenu(tb);
                OT_DesignPanel.Children.Add(tb);

                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);

                ProjectOutput.Instance.OutputStatus = string.Empty;
                _tbMove = tb;

                // The label ends with a transparent border; the light-gray brush set above does
                // not remain.
                tb.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            catch
            {
                //do nothing if the slide zone text can't be placed
            }
        }
    }
}
