/*
 * Manages the elevation tab's dimension and text controls: it filters the dimension list by
 * direction, switches the units used for dimension labels, steps the dimension and text font sizes
 * within their bounds, tracks the left Shift key, and resizes the displayed elevation image. These
 * handlers share the partial class's state: DimUnits, DimFontSize, TxtFontSize, _elevationinfo and
 * LeftShiftButtonPressed. UpdateDimText reads DimUnits, so callers set the unit before calling it.
 * ScaleImageByPixels first resizes the Image control and forces a layout pass. Only then, for the
 * first elevation, does it replace the stored bitmap of the selected view with a copy at the new
 * pixel size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using PlayDesigner.Data_Structures;
using System.Drawing;
using PdfSharp.Drawing;
using System.Windows.Threading;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf.Content.Objects;
using System.Windows.Ink;

using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        /// <summary>
        /// The button Tag holds a filter key such as "Horizontal|Top" or "All"; the part after the
        /// bar is matched against each dimension's Direction.
        /// </summary>
        private void FilterDimsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if ((sender as Button).Tag != null)
                {
                    Button b = sender as Button;

                    string FilterType = b.Tag.ToString();
                    // Every item is collapsed first, so only items matching the chosen case end up
                    // visible; a Tag that matches no case leaves the whole list hidden.
                    foreach (ListViewItem lvi in DimListView.Items)
                    {
                        lvi.Visibility = Visibility.Collapsed;
                    }
                    switch (FilterType)
                    {
                        case ("Horizontal|Top"):
                            foreach (ListViewItem lvi in DimListView.Items)
                            {
                                if (lvi.Tag is SketchCanvasItem)
                                {
                                    SketchCanvasItem sc = lvi.Tag as SketchCanvasItem;
                                    // Upper-casing makes the match ignore case, so a Direction of
                                    // "top" or "Top" both pass.
                                    if (sc.Direction.ToUpper() == "TOP")
                                    {
                                        lvi.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            break;
                        case ("Horizontal|Bottom"):
                            foreach (ListViewItem lvi in DimListView.Items)
                            {
                                if (lvi.Tag is SketchCanvasItem)
                                {
                                    SketchCanvasItem sc = lvi.Tag as SketchCanvasItem;
                                    if (sc.Direction.ToUpper() == "BOTTOM")
                                    {
                                        lvi.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            break;
                        case ("Vertical|Left"):
                            foreach (ListViewItem lvi in DimListView.Items)
                            {
                                if (lvi.Tag is SketchCanvasItem)
                                {
                                    SketchCanvasItem sc = lvi.Tag as SketchCanvasItem;
                                    if (sc.Direction.ToUpper() == "LEFT")
                                    {
                                        lvi.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            break;
                        case ("Vertical|Right"):
                            foreach (ListViewItem lvi in DimListView.Items)
                            {
                                if (lvi.Tag is SketchCanvasItem)
                                {
                                    SketchCanvasItem sc = lvi.Tag as SketchCanvasItem;
                                    if (sc.Direction.ToUpper() == "RIGHT")
                                    {
                                        lvi.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            break;
                        // "All" shows every item, including any whose Tag is not a
                        // SketchCanvasItem, which the directional cases never show.
                        case ("All"):
                            foreach (ListViewItem lvi in DimListView.Items)
                            {
                                lvi.Visibility = Visibility.Visible;
                            }
                            break;
                    }
                }
            }
        }
        private void AddTextBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Rebuilds every dimension label from its stored DistanceXY in the current DimUnits and
        /// records that unit on the item, so labels and items stay in step after a unit switch.
        /// </summary>
        private void UpdateDimText()
        {
            foreach (Object o in DimListView.Items)
            {
                if (o is ListViewItem)
                {
                    ListViewItem lvi = o as ListViewItem;
                    if (lvi.Tag is SketchCanvasItem)
                    {
                        SketchCanvasItem item = lvi.Tag as SketchCanvasItem;

                        // Feet gives an architectural feet/inches string; any other unit gives a
                        // metric string rounded to decimalplaces.
                        string sTxt = DimUnits == DimUnitType.Feet ? this.GetArchMeasurementFromXYDistance(item.DistanceXY) : this.GetMetricMeasurementFromXYDistance(item.DistanceXY, decimalplaces);
                        item.DimTextBox.Text = sTxt;
                        item.DimUnits = DimUnits;
                    }
                }
            }
        }
        /// <summary>
        /// Toggles units by reading the button's current caption, which names the unit now in use;
        /// any caption other than "Feet/Inches" switches back to feet.
        /// </summary>
        private void UnitsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
               
                Button b = sender as Button;

                string t = b.Content.ToString();

                if (t == "Feet/Inches")
                {
                    b.Content = "Meters";
                    // DimUnits must be set before UpdateDimText runs, because that method reads it
                    // to choose the format.
                    DimUnits = DimUnitType.Meters;
                    UpdateDimText();
                }
                else
                {
                    b.Content = "Feet/Inches";
                    DimUnits = DimUnitType.Feet;
                    UpdateDimText();
                }
            }
        }
        /// <summary>
        /// scaleValue is a margin in device-independent pixels subtracted from the border size; the
        /// landscape and portrait branches size against SingleImageBorder, while the last branch
        /// uses the imageBorder argument.
        /// </summary>
        public void ScaleImageByPixels(System.Windows.Controls.Image image, Border imageBorder, double scaleValue, bool UpdateImage)
        {

            // A zero or negative value changes nothing, neither the control nor any stored bitmap.
            if (scaleValue > 0)
            {
                // Landscape case, for example with border width 1000, scaleValue 50 and an 800x400
                // image: 800 > 400, 750 > 50 and 750 < 1000 all hold, so Width becomes 950 and
                // Height becomes 950 / 2 = 475.
                if (image.ActualWidth > image.ActualHeight && image.ActualWidth - scaleValue > scaleValue && image.ActualWidth - scaleValue < SingleImageBorder.Width)
                {
                    image.Width = SingleImageBorder.Width - scaleValue;
                    double d = image.ActualWidth / image.ActualHeight;
                    image.Height = image.Width / d;

                }
                else if (image.ActualHeight > image.ActualWidth && image.Height.ToString() == "NaN" && image.ActualHeight - scaleValue > scaleValue && image.ActualHeight - scaleValue < SingleImageBorder.Height)
                {
                    double d = image.ActualHeight / image.ActualWidth;
                    image.Height = SingleImageBorder.Height - scaleValue;
                    image.Width = image.Height / d;
                }
                else if (image.ActualWidth - scaleValue > imageBorder.Width - scaleValue)
                {
                    image.Width = imageBorder.Width - scaleValue;
                }
                // The layout pass refreshes ActualWidth and ActualHeight so the size information
                // and bitmap sizes below use the new dimensions.
                this.UpdateLayout();
                UpdateImageSizeInformation();
                // Stored bitmaps are replaced only for the first elevation and only when the
                // caller asks for it.
                if (ElevationsCb.SelectedIndex == 0)
                {
                    if (UpdateImage)
                    {
                        // The view index maps 0 to "Front", 1 to "Back", 2 to "Left" and 3 to
                        // "Right"; a view with no stored bitmap is left alone.
                        switch (ElevationViewsCb.SelectedIndex)
                        {
                            case (0):

                                {
                                    if (_elevationinfo.ElevationImages.ContainsKey("Front"))
                                    {
                                        // h works out to ActualWidth divided by (ActualWidth /
                                        // ActualHeight), which is the rounded ActualHeight; a
                                        // 950x475 control gives ratio 2 and h = 475. The width is
                                        // truncated by the cast, and this Bitmap constructor
                                        // scales the old image to that size.
                                        double aspectRatio = image.ActualWidth / image.ActualHeight;
                                        int h = Convert.ToInt32(image.ActualWidth / aspectRatio);
                                        Bitmap nb = new Bitmap(_elevationinfo.ElevationImages["Front"] as Bitmap, (int)image.ActualWidth, h);
                                        _elevationinfo.ElevationImages["Front"] = nb;



                                    }
                                }
                                break;
                            case (1):

                                {
                                    if (_elevationinfo.ElevationImages.ContainsKey("Back"))
                                    {
                                        double aspectRatio = image.ActualWidth / image.ActualHeight;
                                        int h = Convert.ToInt32(image.ActualWidth / aspectRatio);
                                        Bitmap nb = new Bitmap(_elevationinfo.ElevationImages["Back"] as Bitmap, (int)image.ActualWidth, h);

                                        _elevationinfo.ElevationImages["Back"] = nb;

                                    }
                                }
                                break;

                            // Left
                            case (2):

                                {
                                    if (_elevationinfo.ElevationImages.ContainsKey("Left"))
                                    {
                                        double aspectRatio = image.ActualWidth / image.ActualHeight;
                                        int h = Convert.ToInt32(image.ActualWidth / aspectRatio);
                                        Bitmap nb = new Bitmap(_elevationinfo.ElevationImages["Left"] as Bitmap, (int)image.ActualWidth, h);

                                        _elevationinfo.ElevationImages["Left"] = nb;

                                    }
                                }
                                break;

                                // Right
                            case (3):

                                {
                                    if (_elevationinfo.ElevationImages.ContainsKey("Right"))
                                    {
                                        double aspectRatio = image.ActualWidth / image.ActualHeight;
                                        int h = Convert.ToInt32(image.ActualWidth / aspectRatio);
                                        Bitmap nb = new Bitmap(_elevationinfo.ElevationImages["Right"] as Bitmap, (int)image.ActualWidth, h);

                                        _elevationinfo.ElevationImages["Right"] = nb;

                                    }
                                }
                                break;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Only Left Shift sets the flag and is marked handled; every other key passes through
        /// untouched, and Right Shift is not tracked.
        /// </summary>
        private void TabItem_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case (Key.LeftShift):
                        {
                            LeftShiftButtonPressed = true;
                            e.Handled = true;
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Clears the flag set in TabItem_KeyDown, so it stays true only while Left Shift is held
        /// down in this tab.
        /// </summary>
        private void TabItem_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case (Key.LeftShift):
                        {
                            LeftShiftButtonPressed = false;
                            e.Handled = true;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Processes the dimensions for the current elevation, then inserts or overwrites the main
        /// window's entry under its ID. The button is hidden afterwards, so this runs once per
        /// showing.
        /// </summary>
        private void LoadDimsBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ProcessDimensions(_elevationinfo);
            if (!_MainWindow.ElevationTabDictionary.ContainsKey(_elevationinfo.ID))
                _MainWindow.ElevationTabDictionary.Add(_elevationinfo.ID, _elevationinfo);
            else
            {
                _MainWindow.ElevationTabDictionary[_elevationinfo.ID] = _elevationinfo;
            }
            LoadDimsBtn.Visibility = Visibility.Collapsed;
        }
        #region Dimension Line Size Controls
        /// <summary>
        /// Restores the default dimension font size and its text box only; unlike
        /// DimScaleBtn_Click, it does not redraw the dimensions.
        /// </summary>
        private void ResetDimScaleBtn_Click(object sender, RoutedEventArgs e)
        {
            DimFontSize = this.DefaultDimFontSize;
            DimFontSizeTb.Text = DimFontSize.ToString();
        }
        /// <summary>
        /// A RepeatButton fires repeatedly while held, and each firing moves the size by 1 within
        /// [MinDimFontSize, MaxDimFontSize]; at a bound the size simply stays put.
        /// </summary>
        private void DimScaleBtn_Click(object sender, RoutedEventArgs e)
        {

            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    RepeatButton b = sender as RepeatButton;

                    string scaleType = b.Tag.ToString();
                    switch (scaleType)
                    {
                        case ("+"):

                            if ((DimFontSize + 1) <= MaxDimFontSize)
                                DimFontSize = DimFontSize + 1;

                            break;
                        case ("-"):

                            if ((DimFontSize - 1) >= MinDimFontSize)
                                DimFontSize = DimFontSize - 1;

                            break;

                    }
                }
            }
            // This runs even when the sender is not a RepeatButton or has no Tag, so the text box
            // and redraw still reflect the current size.
            DimFontSizeTb.Text = DimFontSize.ToString();
            if (DimensionsVisible)
            {
                // Redraws the dimensions with the new font size, but only while they are shown;
                // hidden dimensions pick it up on their next draw.
                this.AutoDimensionImage(1, 1, "", null, null, 25, 0, true);
                UpdateImageSizeInformation();
            }

        }
        #endregion
        #region Text Field Controls
        /// <summary>
        /// Applies the default size only to TextBoxes that are direct children of SingleImageGrid;
        /// text boxes nested inside other elements keep their size.
        /// </summary>
        private void ResetTxtScaleBtn_Click(object sender, RoutedEventArgs e)
        {
            TxtFontSize = this.DefaultTxtFontSize;
            var textBoxes = SingleImageGrid.Children
            .Cast<object>()
            .Where(sci => sci is TextBox)
            .Select(sci => sci as TextBox);
            List<TextBox> lst = textBoxes.ToList();

            for (int x = 0; x < lst.Count(); x++)
            {
                lst[x].FontSize = TxtFontSize;
            }
        }
        #endregion
        #region Text Field Controls
        /// <summary>
        /// Steps TxtFontSize by 1 within [MinTxtFontSize, MaxTxtFontSize] and shows it. Unlike the
        /// reset handler, it does not apply the size to the existing text boxes.
        /// </summary>
        private void TxtScaleBtn_Click(object sender, RoutedEventArgs e)
        {

            if (sender is RepeatButton)
            {
                if ((sender as RepeatButton).Tag != null)
                {
                    RepeatButton b = sender as RepeatButton;

                    string scaleType = b.Tag.ToString();
                    switch (scaleType)
                    {
                        case ("+"):

                            if ((TxtFontSize + 1) <= MaxTxtFontSize)
                                TxtFontSize = TxtFontSize + 1;

                            break;
                        case ("-"):

                            if ((TxtFontSize - 1) >= MinTxtFontSize)
                                TxtFontSize = TxtFontSize - 1;

                            break;

                    }
                }
            }
            TxtFontSizeTb.Text = TxtFontSize.ToString();

        }
        #endregion
    }
}
