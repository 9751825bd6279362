/*
 * Generates and shows print previews of building elevations, and builds the editable list of
 * dimensions for the elevation tab. PreviewElevation maps a view tag to a selected view name and
 * has the main window render that view as a bitmap. It places the bitmap in the image control for
 * the current layout and, in the single and 2 x 2 layouts, records it in _elevationinfo. It then
 * recalculates the page size and the image sizes. CreateDimListViewItem adds a row of buttons for
 * one dimension canvas, and RefreshDimensions rebuilds ElevationInfo.Dimensions from those rows.
 */
using GraphicsHelper;
using Ionic.Zip;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        #region Methods 

        /// <summary>
        /// Renders one elevation view for the given slot tag and shows it in the layout picked in
        /// ElevationsCb. Index 0 is the single view, 1 the 2 x 2 grid, 2 the vertical dual pair and
        /// 3 the horizontal dual pair. The quality and dpi values are passed straight to the main
        /// window's image generator.
        /// </summary>
        private void  PreviewElevation(string tag, int quality, double dpi)
        {
            // Index 0 of DesignTabCb means no design tab is chosen, so nothing is rendered or
            // resized.
            if (this.DesignTabCb.SelectedIndex > 0)
            {
                // With a null or empty tag the rendering is skipped, but the page size and image
                // sizing below still run.
                if (tag != null && tag != string.Empty)
                {
                    string ViewName = string.Empty;

                    // Looks up the chosen design tab by its structure number. A new empty summary
                    // comes back when there is no match.
                    DesignTabDataSummaryExt dedx = GetDesignTabData(this.DesignTabCb.SelectedItem.ToString());
                    DesignTab dt = dedx.DesignTab;

                    // The single-view image is cleared for every tag, so a stale single preview
                    // never stays visible while another slot is rendered.
                    SingleImage.Source = null;
                    // Clears the target slot's image and picks the view name stored for that side.
                    // The dual slots reuse the side selections: DualLeft and DualRight take the
                    // left and right views, and DualTop and DualBottom take the front and back
                    // views. An unknown tag leaves ViewName empty, so no rendering happens.
                    switch (tag)
                    {
                        case "Front":
                            FrontImage.Source = null;
                            ViewName = _FrontViewSelectedView;
                            break;
                        case "Back":
                            BackImage.Source = null;
                            ViewName = _BackViewSelectedView;
                            break;
                        case "Left":
                            LeftImage.Source = null;
                            ViewName = _LeftViewSelectedView;
                            break;
                        case "Right":
                            RightImage.Source = null;
                            ViewName = _RightViewSelectedView;
                            break;
                        case "DualLeft":
                            DIBV_LeftImage.Source = null;
                            ViewName = _LeftViewSelectedView;
                            break;
                        case "DualRight":
                            DIBV_RightImage.Source = null;
                            ViewName = _RightViewSelectedView;
                            break;
                        case "DualTop":
                            DIBH_TopImage.Source = null;
                            ViewName = _FrontViewSelectedView;
                            break;
                        case "DualBottom":
                            DIBH_BottomImage.Source = null;
                            ViewName = _BackViewSelectedView;
                            break;
                    }

                    // WaitBorder is shown before the synchronous render and collapsed once Invoke
                    // returns, so it covers the whole image generation.
                    if (ViewName != string.Empty)
                    {
                        this.WaitBorder.Visibility = Visibility.Visible;
                        // ContextIdle ranks below the dispatcher's layout and render priorities.
                        // Work queued at those priorities is therefore handled before this
                        // delegate, and Invoke returns only after the delegate has finished.
                        this.Dispatcher.Invoke(() =>
                        {

                            // The full view name is the design tab's header name, then " - ", then
                            // the selected view. For example "Tower 12" and "North" give "Tower 12
                            // - North".
                            string viewName = dt.KCD_Data.HeaderName + " - " + ViewName;

                            //*********
                            // GENERATE THE PREVIEW BITMAPS FOR THIS ELEVATION 
                            //*********
                            List<string> viewNames = new List<string>
                            {
                                viewName
                            };
                            // Asks for images for a one-item list of view names. The preview is
                            // only updated when exactly one image comes back; with none or
                            // several, every slot keeps the source it was cleared to.
                            List<System.Drawing.Image> CanvasDrawingImages = _MainWindow.CreateElevationImagesForPrinting(quality, dpi, viewNames, false);

                            //Should only ever get one
                            if (CanvasDrawingImages.Count() == 1)
                            {
                                // Makes the preview area visible once an image exists.
                                this.ElevationPreviewStack.Visibility = Visibility.Visible;

                                // Converts the System.Drawing image into a WPF BitmapImage by
                                // saving it as PNG into memory and decoding it from there.
                                MemoryStream ms = new MemoryStream();
                                CanvasDrawingImages.First().Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                                BitmapImage bimage = new BitmapImage();
                                bimage.BeginInit();
                                // OnLoad makes the BitmapImage decode the whole stream during
                                // EndInit, so the image does not need the stream to be read again
                                // later.
                                bimage.CacheOption = BitmapCacheOption.OnLoad;
                                bimage.StreamSource = ms;
                                bimage.EndInit();

                                string PreviewFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

                                bool showDebugInformation = false;

                                // The second switch on the same tag decides where the bitmap goes,
                                // given the layout in ElevationsCb. A slot whose layout is not the
                                // current one is left empty.
                                switch (tag)
                                {
                                    case "Front":

                                        if(showDebugInformation)
                                            this.FrontImageBorder.Background = Brushes.Transparent;

                                        // In single mode both dictionaries are cleared first, so
                                        // they hold only this one view under its side key.
                                        if (this.ElevationsCb.SelectedIndex == 0) //single elevation preview
                                        {
                                            if (showDebugInformation)
                                                this.SingleImageBorder.Background = Brushes.Transparent;

                                            SingleImage.Source = bimage;

                                            // ElevationImages and OriginalImages get the same
                                            // image object. Any later edit made through one
                                            // dictionary's entry is also seen through the other
                                            // until one of them is replaced.
                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add("Front", CanvasDrawingImages.First());

                                            _elevationinfo.OriginalImages.Clear();
                                            _elevationinfo.OriginalImages.Add("Front", CanvasDrawingImages.First());
                                        }
                                        else if (this.ElevationsCb.SelectedIndex > 0)//2 x 2 Preview
                                        {
                                            // In the grid, existing entries for other sides are
                                            // kept, and only this side's key is added or
                                            // overwritten. This lets the four sides be rendered
                                            // one after another into the same dictionaries.
                                            FrontImage.Source = bimage;

                                            if (!_elevationinfo.ElevationImages.ContainsKey("Front"))
                                                _elevationinfo.ElevationImages.Add("Front", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.ElevationImages["Front"] = CanvasDrawingImages.First();

                                            // Adds or replaces the "Front" entry in OriginalImages
                                            // in the same way as in ElevationImages above.
                                            if (!_elevationinfo.OriginalImages.ContainsKey("Front"))
                                                _elevationinfo.OriginalImages.Add("Front", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.OriginalImages["Front"] = CanvasDrawingImages.First();

                                        }
                                        break;
                                    case "Back":

                                        if (showDebugInformation)
                                            this.BackImageBorder.Background = Brushes.Transparent;

                                        if (this.ElevationsCb.SelectedIndex == 0) //single elevation preview
                                        {
                                            if (showDebugInformation)
                                                this.SingleImageBorder.Background = Brushes.Transparent;

                                            SingleImage.Source = bimage;

                                            // Same single-mode reset as for "Front", keyed "Back".
                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add("Back", CanvasDrawingImages.First());

                                            _elevationinfo.OriginalImages.Clear();
                                            _elevationinfo.OriginalImages.Add("Back", CanvasDrawingImages.First());
                                        }
                                        else if (this.ElevationsCb.SelectedIndex == 1) 
                                        {
                                            BackImage.Source = bimage;

                                            // Adds or replaces the "Back" entry in both
                                            // dictionaries while keeping the other sides.
                                            if (!_elevationinfo.ElevationImages.ContainsKey("Back"))
                                                _elevationinfo.ElevationImages.Add("Back", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.ElevationImages["Back"] = CanvasDrawingImages.First();

                                            if (!_elevationinfo.OriginalImages.ContainsKey("Back"))
                                                _elevationinfo.OriginalImages.Add("Back", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.OriginalImages["Back"] = CanvasDrawingImages.First();

                                        }
                                        break;
                                    case "Left":

                                        if (showDebugInformation)
                                            this.LeftImageBorder.Background = Brushes.Transparent;

                                        if (this.ElevationsCb.SelectedIndex == 0) //single elevation preview
                                        {
                                            if (showDebugInformation)
                                                this.SingleImageBorder.Background = Brushes.Transparent;

                                            SingleImage.Source = bimage;

                                            // Same single-mode reset, keyed "Left".
                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add("Left", CanvasDrawingImages.First());

                                            _elevationinfo.OriginalImages.Clear();
                                            _elevationinfo.OriginalImages.Add("Left", CanvasDrawingImages.First());
                                        }
                                        else if (this.ElevationsCb.SelectedIndex == 1)
                                        {
                                            LeftImage.Source = bimage;

                                            // Adds or replaces the "Left" entry while keeping the
                                            // other sides.
                                            if (!_elevationinfo.ElevationImages.ContainsKey("Left"))
                                                _elevationinfo.ElevationImages.Add("Left", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.ElevationImages["Left"] = CanvasDrawingImages.First();

                                            if (!_elevationinfo.OriginalImages.ContainsKey("Left"))
                                                _elevationinfo.OriginalImages.Add("Left", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.OriginalImages["Left"] = CanvasDrawingImages.First();

                                        }
                                        break;
                                    case "Right":

                                        if (showDebugInformation)
                                            this.RightImageBorder.Background = Brushes.Transparent;

                                        if (this.ElevationsCb.SelectedIndex == 0) //single elevation preview
                                        {
                                            if (showDebugInformation)
                                                this.SingleImageBorder.Background = Brushes.Transparent;

                                            SingleImage.Source = bimage;

                                            // Same single-mode reset, keyed "Right".
                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add("Right", CanvasDrawingImages.First());

                                            _elevationinfo.OriginalImages.Clear();
                                            _elevationinfo.OriginalImages.Add("Right", CanvasDrawingImages.First());
                                        }
                                        else if (this.ElevationsCb.SelectedIndex == 1) //2 x 2 Preview
                                        {
                                            RightImage.Source = bimage;

                                            // Adds or replaces the "Right" entry while keeping the
                                            // other sides.
                                            if (!_elevationinfo.ElevationImages.ContainsKey("Right"))
                                                _elevationinfo.ElevationImages.Add("Right", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.ElevationImages["Right"] = CanvasDrawingImages.First();

                                            if (!_elevationinfo.OriginalImages.ContainsKey("Right"))
                                                _elevationinfo.OriginalImages.Add("Right", CanvasDrawingImages.First());
                                            else
                                                _elevationinfo.OriginalImages["Right"] = CanvasDrawingImages.First();

                                        }
                                        break;
                                    // The four dual slots only set an image source. They write
                                    // nothing to _elevationinfo, so the dictionaries keep whatever
                                    // the single or grid layouts last stored.
                                    case "DualLeft":

                                        if (showDebugInformation)
                                            this.DIBV_ImageBorderLeft.Background = Brushes.Transparent;

                                        // The vertical pair is shown only when ElevationsCb index
                                        // 2 is selected.
                                        if (this.ElevationsCb.SelectedIndex == 2)
                                        {
                                            DIBV_LeftImage.Source = bimage;
                                        }
                                        break;
                                    case "DualRight":

                                        if (showDebugInformation)
                                            this.DIBV_ImageBorderRight.Background = Brushes.Transparent;

                                        if (this.ElevationsCb.SelectedIndex == 2)
                                        {
                                            DIBV_RightImage.Source = bimage;
                                        }
                                        break;
                                    case "DualTop":

                                        if (showDebugInformation)
                                            this.DIBH_ImageBorderTop.Background = Brushes.Transparent;

                                        // The horizontal pair is shown only when ElevationsCb
                                        // index 3 is selected.
                                        if (this.ElevationsCb.SelectedIndex == 3)
                                        {
                                            DIBH_TopImage.Source = bimage;
                                        }
                                        break;
                                    case "DualBottom":

                                        if (showDebugInformation)
                                            this.DIBH_ImageBorderBottom.Background = Brushes.Transparent;

                                        if (this.ElevationsCb.SelectedIndex == 3)
                                        {
                                            DIBH_BottomImage.Source = bimage;
                                        }
                                        break;
                                }

                            }
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                        // Runs after Invoke has returned, so the wait overlay is hidden only once
                        // the bitmap has been placed or skipped.
                        this.WaitBorder.Visibility = Visibility.Collapsed;
                    }



                }

                // Maps the PaperSizeCb index to a paper name for CalculatePageSize, from 0 for
                // LETTER through 3 for ARCH D. Any other index calls nothing, so the earlier page
                // size stays.
                switch (PaperSizeCb.SelectedIndex)
                {
                    case 0:
                        CalculatePageSize("LETTER");
                        break;
                    case 1:
                        CalculatePageSize("LEGAL");
                        break;
                    case 2:
                        CalculatePageSize("LEDGER");
                        break;
                    case 3:
                        CalculatePageSize("ARCH D");
                        break;
                }

                // Called after the page size is set, so the preview images are sized against the
                // current paper.
                FactorImagesSizes();
            }
        }

        /// <summary>
        /// Replaces the tab's header text. Header must be a StackPanel with at least one child,
        /// because the first child is removed and the new TextBlock takes index 0. Any other
        /// children, such as a close button after it, stay in place.
        /// </summary>
        public void UpdateElevationTabHeader(String headerText)
        {
            var textblock = new TextBlock();
            textblock.Text = headerText;
            textblock.VerticalAlignment = VerticalAlignment.Center;

            (this.Header as StackPanel).Children.RemoveAt(0);
            (this.Header as StackPanel).Children.Insert(0, textblock);
        }

        /// <summary>
        /// Blanks all nine preview image controls across the single, 2 x 2 and both dual layouts.
        /// It does not touch the image dictionaries in _elevationinfo.
        /// </summary>
        private void ClearElevationImagesSource()
        {
            List<System.Windows.Controls.Image> PreviewImages = new List<System.Windows.Controls.Image>{
                        SingleImage, FrontImage, BackImage, LeftImage,
                        RightImage, DIBV_LeftImage, DIBV_RightImage, DIBH_TopImage,DIBH_BottomImage};

            foreach (System.Windows.Controls.Image img in PreviewImages)
                img.Source = null;
        }

        /// <summary>
        /// Returns the first summary whose StructureNumber equals target exactly, with case
        /// counting. "None" and any target without a match both give a new empty summary.
        /// </summary>
        private DesignTabDataSummaryExt GetDesignTabData(string target)
        {
            foreach (var dtExt in _DesignTabDataList)
            {
                // This check sits inside the loop, so "None" returns on the first pass; with an
                // empty list the final return gives the same result.
                if (target == "None")
                    return new DesignTabDataSummaryExt();

                if (dtExt.StructureNumber == target)
                {
                    return dtExt;
                }
            }
            return new DesignTabDataSummaryExt();
        }

        /// <summary>
        /// Formats a file's length in Kb below 1000 kilobytes and in Mb from there up, and returns
        /// an empty string when the file does not exist. Length / 1024 is long division, so the
        /// kilobyte count is whole before rounding.
        /// </summary>
        private string GetFileSizeFromFilename(String filename)
        {
            FileInfo info = null;
            long filesize = 0;
            string size = "Kb";
            string returnValue = string.Empty;

            if (File.Exists(filename))
            {
                info = new FileInfo(filename);
                filesize = info.Length;

                double fileSizeReturnValue = 0;

                // For example, 500000 bytes gives 500000 / 1024 = 488, so the result is "488 Kb".
                if ((filesize / 1024) < 1000)
                {
                    fileSizeReturnValue = Math.Round(Convert.ToDouble(filesize / 1024), 2);
                    return fileSizeReturnValue + " " + size;
                }
                else if ((filesize / 1024) >= 1000)
                {
                    // For example, 1536000 bytes gives 1500 kilobytes, and 1500 / 1000 = 1.5 gives
                    // "1.5 Mb". This step divides by 1000, not 1024.
                    fileSizeReturnValue = Math.Round(Convert.ToDouble((filesize / 1024)) / 1000, 2);
                    size = "Mb";
                    return fileSizeReturnValue + " " + size;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds one row in DimListView for a dimension canvas. The row holds two point-move
        /// button pairs, a label, leader-move buttons, a settings button, an optional split button
        /// and a delete button. The canvas is stored in the row's Tag, and RefreshDimensions then
        /// copies every tagged canvas into ElevationInfo.Dimensions.
        /// </summary>
        private void CreateDimListViewItem(SketchCanvasItem DimCanvas, string direction, string tag)
        {
            this.DimensionsListStack.Visibility = Visibility.Visible;

            ListViewItem lvi = new ListViewItem { Tag = DimCanvas };

            StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };

            // The row number is the current item count plus one. With two rows already present,
            // the new label starts "HDim3" or "VDim3".
            int count = this.DimListView.Items.Count + 1;

            // Left and right dimensions measure vertically and become VDim. Every other direction,
            // including top and bottom, becomes HDim. The comparison is case-insensitive through
            // ToUpper.
            string dimType = (direction.ToUpper() == "LEFT" || direction.ToUpper() == "RIGHT") ? "VDim" : "HDim";
            string pt11 = dimType == "HDim" ? "Pt1|Left" : "Pt1|Top";
            string pt12 = dimType == "HDim" ? "Pt1|Right" : "Pt1|Bottom";
            string pt21 = dimType == "HDim" ? "Pt2|Left" : "Pt2|Top";
            string pt22 = dimType == "HDim" ? "Pt2|Right" : "Pt2|Bottom";

            // For a right-hand dimension the point assignments are swapped. "Left" gives Pt1|Top,
            // Pt1|Bottom, Pt2|Top and Pt2|Bottom in button order, while "Right" gives Pt2|Top,
            // Pt2|Bottom, Pt1|Top and Pt1|Bottom.
            if (direction.ToUpper() == "RIGHT")
            {
                pt11 = "Pt2|Top";
                pt12 = "Pt2|Bottom";
                pt21 = "Pt1|Top";
                pt22 = "Pt1|Bottom";
            }

            // Each generated button copies its size, margin, font and style from a template
            // control in the XAML. Its glyph is chosen by orientation. The Tag carries the canvas
            // and a "PtN|Side" string for DimMovePointBtn_Click to read.
            RepeatButton dim1Left1Btn = new RepeatButton { Width = Dim1LeftBtn1.Width, Height = Dim1LeftBtn1.Height, Margin = Dim1LeftBtn1.Margin, FontFamily = Dim1LeftBtn1.FontFamily, Content = dimType == "HDim" ? "\uE00E" : "\uE010", Style = Dim1LeftBtn1.Style, Tag = new List<object> { DimCanvas, pt11 } };
            dim1Left1Btn.Click += DimMovePointBtn_Click;
            dim1Left1Btn.MouseEnter += DimMovePoint_MouseEnter;
            dim1Left1Btn.MouseLeave += DimMovePoint_MouseLeave;
            sp.Children.Add(dim1Left1Btn);

            RepeatButton dim1Right1Btn = new RepeatButton { Width = Dim1RightBtn1.Width, Height = Dim1RightBtn1.Height, Margin = Dim1RightBtn1.Margin, FontFamily = Dim1RightBtn1.FontFamily, Content = dimType == "HDim" ? "\uE00F" : "\uE011", Style = Dim1RightBtn1.Style, Tag = new List<object> { DimCanvas, pt12 } };
            dim1Right1Btn.Click += DimMovePointBtn_Click;
            dim1Right1Btn.MouseEnter += DimMovePoint_MouseEnter;
            dim1Right1Btn.MouseLeave += DimMovePoint_MouseLeave;
            sp.Children.Add(dim1Right1Btn);

            // The label reads dimType, row number and the direction as passed, for example
            // "VDim2|Left". This same text goes into the split and delete buttons' Tags.
            System.Windows.Controls.Label lbl = new System.Windows.Controls.Label { Content = string.Format("{0}{1}|{2}", dimType, count, direction), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Width = 80, Padding = new Thickness(0), Margin = new Thickness(5, 0, 0, 0) };
            sp.Children.Add(lbl);

            RepeatButton dim1Left2Btn = new RepeatButton { Width = Dim1LeftBtn2.Width, Height = Dim1LeftBtn2.Height, Margin = Dim1LeftBtn2.Margin, FontFamily = Dim1LeftBtn2.FontFamily, Content = dimType == "HDim" ? "\uE00E" : "\uE010", Style = Dim1LeftBtn2.Style, Tag = new List<object> { DimCanvas, pt21 } };
            dim1Left2Btn.Click += DimMovePointBtn_Click;
            dim1Left2Btn.MouseEnter += DimMovePoint_MouseEnter;
            dim1Left2Btn.MouseLeave += DimMovePoint_MouseLeave;
            sp.Children.Add(dim1Left2Btn);

            RepeatButton dim1Right2Btn = new RepeatButton { Width = Dim1RightBtn2.Width, Height = Dim1RightBtn2.Height, Margin = Dim1RightBtn2.Margin, FontFamily = Dim1RightBtn2.FontFamily, Content = dimType == "HDim" ? "\uE00F" : "\uE011", Style = Dim1RightBtn2.Style, Tag = new List<object> { DimCanvas, pt22 } };
            dim1Right2Btn.Click += DimMovePointBtn_Click;
            dim1Right2Btn.MouseEnter += DimMovePoint_MouseEnter;
            dim1Right2Btn.MouseLeave += DimMovePoint_MouseLeave;
            sp.Children.Add(dim1Right2Btn);

            bool doTheDims = true;

            if (doTheDims)
            {
                // Vertical dimensions get left and right leader buttons, and horizontal ones get
                // up and down buttons. The Tag's second item names the move direction for
                // DimLeaderMove_Click.
                if (dimType == "VDim")
                {
                    RepeatButton DimLeaderLeftButton = new RepeatButton { Width = Dim1LeaderLeftBtn.Width, Height = Dim1LeaderLeftBtn.Height, Margin = Dim1LeaderLeftBtn.Margin, FontFamily = Dim1LeaderLeftBtn.FontFamily, Content = Dim1LeaderLeftBtn.Content, Style = Dim1LeaderLeftBtn.Style };
                    if (direction.ToUpper() == "LEFT")
                        DimLeaderLeftButton.Tag = new List<object> { DimCanvas, "Left" };
                    else if (direction.ToUpper() == "RIGHT")
                        DimLeaderLeftButton.Tag = new List<object> { DimCanvas, "Left" };
                    DimLeaderLeftButton.Click += DimLeaderMove_Click;
                    sp.Children.Add(DimLeaderLeftButton);

                    RepeatButton DimLeaderRightButton = new RepeatButton { Width = Dim1LeaderRightBtn.Width, Height = Dim1LeaderRightBtn.Height, Margin = Dim1LeaderRightBtn.Margin, FontFamily = Dim1LeaderRightBtn.FontFamily, Content = Dim1LeaderRightBtn.Content, Style = Dim1LeaderRightBtn.Style };
                    if (direction.ToUpper() == "LEFT")
                        DimLeaderRightButton.Tag = new List<object> { DimCanvas, "Right" };
                    else if (direction.ToUpper() == "RIGHT")
                        DimLeaderRightButton.Tag = new List<object> { DimCanvas, "Right" };
                    DimLeaderRightButton.Click += DimLeaderMove_Click;
                    sp.Children.Add(DimLeaderRightButton);
                }
                else if (dimType == "HDim")
                {
                    RepeatButton DimLeaderUpButton = new RepeatButton { Width = Dim1LeaderUpBtn.Width, Height = Dim1LeaderUpBtn.Height, Margin = Dim1LeaderUpBtn.Margin, FontFamily = Dim1LeaderUpBtn.FontFamily, Content = Dim1LeaderUpBtn.Content, Style = Dim1LeaderUpBtn.Style };
                    if (direction.ToUpper() == "TOP")
                        DimLeaderUpButton.Tag = new List<object> { DimCanvas, "Up" };
                    else if (direction.ToUpper() == "BOTTOM")
                        DimLeaderUpButton.Tag = new List<object> { DimCanvas, "Up" };
                    DimLeaderUpButton.Click += DimLeaderMove_Click;
                    sp.Children.Add(DimLeaderUpButton);

                    RepeatButton DimLeaderDownButton = new RepeatButton { Width = Dim1LeaderDownBtn.Width, Height = Dim1LeaderDownBtn.Height, Margin = Dim1LeaderDownBtn.Margin, FontFamily = Dim1LeaderDownBtn.FontFamily, Content = Dim1LeaderDownBtn.Content, Style = Dim1LeaderDownBtn.Style };
                    if (direction.ToUpper() == "TOP")
                        DimLeaderDownButton.Tag = new List<object> { DimCanvas, "Down" };
                    else if (direction.ToUpper() == "BOTTOM")
                        DimLeaderDownButton.Tag = new List<object> { DimCanvas, "Down" };
                    DimLeaderDownButton.Click += DimLeaderMove_Click;
                    sp.Children.Add(DimLeaderDownButton);
                }

                // The settings button's Tag is the canvas itself, not a list like the move buttons
                // use.
                Button DimDataButton = new Button { Width = Dim1DataBtn.Width, Height = Dim1DataBtn.Height, Margin = Dim1DataBtn.Margin, FontFamily = Dim1DataBtn.FontFamily, Content = Dim1DataBtn.Content, Style = Dim1DataBtn.Style, Tag = DimCanvas };
                DimDataButton.Click += DimConfigBtn_Click;
                sp.Children.Add(DimDataButton);
            }

            // Only rows created with the "AUTODIM" tag can get a split button.
            if (tag == "AUTODIM")
            {
                // A split button appears only when half the scaled distance still reaches the
                // minimum for that orientation. For example, a distance of 10 against a minimum of
                // 4 gives 5 >= 4, so the button is added; against a minimum of 6 it is not.
                if ((direction.ToUpper() == "TOP" || direction.ToUpper() == "BOTTOM") && DimCanvas.ScaledXYDistance / 2 >= MinimumHDistance)
                {
                    Button splitAutoDim = new Button { Width = Dim1DataBtn.Width, Height = Dim1DataBtn.Height, Margin = Dim1DataBtn.Margin, FontFamily = Dim1DataBtn.FontFamily, Content = "\uE746", Style = Dim1DataBtn.Style, Tag = new List<object> { DimCanvas, lbl.Content } };
                    splitAutoDim.Click += SplitDimBtn_Click;
                    sp.Children.Add(splitAutoDim);
                }
                else if ((direction.ToUpper() == "LEFT" || direction.ToUpper() == "RIGHT") && DimCanvas.ScaledXYDistance / 2 >= MinimumVDistance)
                {
                    Button splitAutoDim2 = new Button { Width = Dim1DataBtn.Width, Height = Dim1DataBtn.Height, Margin = Dim1DataBtn.Margin, FontFamily = Dim1DataBtn.FontFamily, Content = "\uE745", Style = Dim1DataBtn.Style, Tag = new List<object> { DimCanvas, lbl.Content } };
                    splitAutoDim2.Click += SplitDimBtn_Click;
                    sp.Children.Add(splitAutoDim2);
                }
            }

            // The delete button carries the canvas and the label text so DimDeleteBtn_Click can
            // find both the drawing and its row.
            Button deletebtn = new Button { Width = DeleteDimBtn.Width, Height = DeleteDimBtn.Height, Margin = DeleteDimBtn.Margin, FontFamily = DeleteDimBtn.FontFamily, Content = DeleteDimBtn.Content, Style = DeleteDimBtn.Style, Tag = new List<object> { DimCanvas, lbl.Content } };
            deletebtn.Click += DimDeleteBtn_Click;
            sp.Children.Add(deletebtn);

            // Hover handlers on the whole row are added after all the buttons, so the row reacts
            // to the mouse anywhere across its width.
            lvi.Content = sp;
            lvi.MouseEnter += Dimlvi_MouseEnter;
            lvi.MouseLeave += Dimlvi_MouseLeave;
            this.DimListView.Items.Add(lvi);

            // Resyncs ElevationInfo.Dimensions right after the row is added, so the new canvas is
            // included straight away.
            RefreshDimensions();

        }

        /// <summary>
        /// Rebuilds ElevationInfo.Dimensions from scratch in list order, so its order always
        /// follows the rows. Items whose Tag is missing or is not a SketchCanvasItem are skipped.
        /// </summary>
        private void RefreshDimensions()
        {
            ElevationInfo.Dimensions.Clear();

            foreach (Object x in this.DimListView.Items)
            {
                // The `is` check also fails for a null Tag, so this one test leaves out both
                // untagged and wrongly tagged items.
                if (x is ListViewItem && (x as ListViewItem).Tag != null && (x as ListViewItem).Tag is SketchCanvasItem)
                {
                    ElevationInfo.Dimensions.Add((x as ListViewItem).Tag as SketchCanvasItem);
                }
            }
        }
        #endregion
    }
}
