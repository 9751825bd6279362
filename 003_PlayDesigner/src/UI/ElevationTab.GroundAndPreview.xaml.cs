/*
 * Draws a ground band under each elevation preview, regenerates elevation previews from the
 * selected design tab, and lets the user resize and offset the single-elevation image while
 * reporting its size and pixel scale. PreviewAllClick removes the ground, calls PreviewAll to
 * regenerate the views chosen in ElevationsCb and ElevationViewsCb, then toggles the ground back
 * on. DrawGroundPlane turns the viewport's extents correction into a pixel thickness using the
 * model height from GetModelDimensions, and stores that thickness in _elevationinfo.
 * ScaleBtn_Click resizes SingleImage within the border, replaces the single stored elevation image
 * with a resized copy of the original, then recomputes the pixel scale, redraws the ground and
 * refreshes the size text. Shared state lives in _elevationinfo (ElevationImages, OriginalImages,
 * ScaledExtentsModelsCorrection), the margin offset fields and the DimensionsVisible and
 * GroundPlaneVisible flags.
 */
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using Brushes = System.Windows.Media.Brushes;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        #region Ground + Dimensions

        /// <summary>
        /// Replaces every Line in the chosen elevation's image grid with a white band and a 2-pixel
        /// black line along the band's top edge. The band is as thick as the model's extents
        /// correction converted to image pixels. Elevation is upper-cased and then matched against
        /// FRONT, BACK, LEFT and RIGHT; any other value leaves the grids unchanged. Every branch
        /// writes the same _elevationinfo field, so the last elevation drawn sets the stored
        /// thickness.
        /// </summary>
        public void DrawGroundPlane(DesignTab dt, bool toggleGround, string elevation)
        {
            // Abs keeps the band thickness non-negative whatever sign the viewport reports for the
            // correction.
            double extentsModelsCorrection = Math.Abs(dt.ViewPort3d.ExtentsModelsCorrection);
            bool groundExists = false;
            double xDim, yDim, zDim;
            // Only zDim is used below, because the model's vertical extent is what maps onto the
            // image height.
            GetModelDimensions(dt, out xDim, out yDim, out zDim);

            switch (elevation.ToUpper())
            {
                case "FRONT":
                    {
                        // Every Line child is treated as ground, so any other Line placed in this
                        // grid is removed too. ToList materialises the query first, because
                        // removing from Children while the lazy query is still enumerating it
                        // would throw InvalidOperationException.
                        var yList = FrontImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                        var groundLines = yList.ToList();
                        if (groundLines.Count > 0)
                        {
                            groundExists = true;
                            foreach (Line l in groundLines)
                            {
                                FrontImageGrid.Children.Remove(l);
                            }
                        }

                        // pixelScale is model units per pixel. For example, zDim 120 and an image
                        // height of 400 give 0.3, so a correction of 6 units becomes a 20-pixel
                        // band. Before layout, ActualHeight is 0 and pixelScale is infinite, which
                        // gives a band of zero thickness.
                        double pixelScale = (zDim / FrontImage.ActualHeight);
                        double halfSpanScaled = extentsModelsCorrection / pixelScale;

                        // Calculate scaled border to image size difference
                        double correctionHeightScaled = ((FrontImageBorder.Height - FrontImage.ActualHeight) / 2);
                        // The image is centred inside its border, so half the size difference on
                        // each axis shifts image coordinates into grid coordinates. For example, a
                        // border 800 wide around an image 700 wide gives an offset of 50.
                        double correctionWidthScaled = ((FrontImageBorder.Width - FrontImage.ActualWidth) / 2);
                        double correctionheightScaled_Bis = ((FrontImageBorder.Height - FrontImage.ActualHeight) / 2);

                        // A WPF Line strokes evenly on both sides of its geometry. Placing Y at
                        // the band's top edge plus half the thickness therefore makes the white
                        // band run from that edge down to the image's bottom edge plus the border
                        // offset.
                        Line yLine = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = FrontImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            X2 = (FrontImage.ActualWidth + correctionWidthScaled),
                            Y2 = FrontImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            Stroke = Brushes.White,
                            StrokeThickness = halfSpanScaled
                        };
                        FrontImageGrid.Children.Add(yLine);

                        // With height 400, band 20 and offset 50, this black line sits at Y 430,
                        // the top of the white band that spans 430 to 450.
                        Line yLine_ = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = FrontImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            X2 = (FrontImage.ActualWidth + correctionWidthScaled),
                            Y2 = FrontImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            Stroke = Brushes.Black,
                            StrokeThickness = 2
                        };
                        FrontImageGrid.Children.Add(yLine_);

                        // Keeps the pixel thickness of the band just drawn so other code can use
                        // it.
                        _elevationinfo.ScaledExtentsModelsCorrection = halfSpanScaled;
                    }
                    break;
                // Same steps as the FRONT case, applied to the back image, its border and its
                // grid.
                case "BACK":
                    {
                        var yList = BackImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                        var groundLines = yList.ToList();
                        if (groundLines.Count > 0)
                        {
                            groundExists = true;
                            foreach (Line l in groundLines)
                            {
                                BackImageGrid.Children.Remove(l);
                            }
                        }

                        double pixelScale = (zDim / BackImage.ActualHeight);
                        double halfSpanScaled = extentsModelsCorrection / pixelScale;

                        // Calculate scaled border to image size difference
                        double correctionHeightScaled = ((BackImageBorder.Height - BackImage.ActualHeight) / 2);
                        double correctionWidthScaled = ((BackImageBorder.Width - BackImage.ActualWidth) / 2);
                        double correctionheightScaled_Bis = ((BackImageBorder.Height - BackImage.ActualHeight) / 2);

                        Line yLine = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = BackImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            X2 = (BackImage.ActualWidth + correctionWidthScaled),
                            Y2 = BackImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            Stroke = Brushes.White,
                            StrokeThickness = halfSpanScaled
                        };
                        BackImageGrid.Children.Add(yLine);

                        Line yLine_ = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = BackImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            X2 = (BackImage.ActualWidth + correctionWidthScaled),
                            Y2 = BackImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            Stroke = Brushes.Black,
                            StrokeThickness = 2
                        };
                        BackImageGrid.Children.Add(yLine_);

                        _elevationinfo.ScaledExtentsModelsCorrection = halfSpanScaled;
                    }
                    break;
                // Same steps as the FRONT case, applied to the left image, its border and its
                // grid.
                case "LEFT":
                    {
                        var yList = LeftImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                        var groundLines = yList.ToList();
                        if (groundLines.Count > 0)
                        {
                            groundExists = true;
                            foreach (Line l in groundLines)
                            {
                                LeftImageGrid.Children.Remove(l);
                            }
                        }

                        double pixelScale = (zDim / LeftImage.ActualHeight);
                        double halfSpanScaled = extentsModelsCorrection / pixelScale;

                        // Calculate scaled border to image size difference
                        double correctionHeightScaled = ((LeftImageBorder.Height - LeftImage.ActualHeight) / 2);
                        double correctionWidthScaled = ((LeftImageBorder.Width - LeftImage.ActualWidth) / 2);
                        double correctionheightScaled_Bis = ((LeftImageBorder.Height - LeftImage.ActualHeight) / 2);

                        Line yLine = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = LeftImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            X2 = (LeftImage.ActualWidth + correctionWidthScaled),
                            Y2 = LeftImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            Stroke = Brushes.White,
                            StrokeThickness = halfSpanScaled
                        };
                        LeftImageGrid.Children.Add(yLine);

                        Line yLine_ = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = LeftImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            X2 = (LeftImage.ActualWidth + correctionWidthScaled),
                            Y2 = LeftImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            Stroke = Brushes.Black,
                            StrokeThickness = 2
                        };
                        LeftImageGrid.Children.Add(yLine_);

                        _elevationinfo.ScaledExtentsModelsCorrection = halfSpanScaled;
                    }
                    break;
                // Same steps as the FRONT case, applied to the right image, its border and its
                // grid.
                case "RIGHT":
                    {
                        var yList = RightImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                        var groundLines = yList.ToList();
                        if (groundLines.Count > 0)
                        {
                            groundExists = true;
                            foreach (Line l in groundLines)
                            {
                                RightImageGrid.Children.Remove(l);
                            }
                        }

                        double pixelScale = (zDim / RightImage.ActualHeight);
                        double halfSpanScaled = extentsModelsCorrection / pixelScale;

                        // Calculate scaled border to image size difference
                        double correctionHeightScaled = ((RightImageBorder.Height - RightImage.ActualHeight) / 2);
                        double correctionWidthScaled = ((RightImageBorder.Width - RightImage.ActualWidth) / 2);
                        double correctionheightScaled_Bis = ((RightImageBorder.Height - RightImage.ActualHeight) / 2);

                        Line yLine = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = RightImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            X2 = (RightImage.ActualWidth + correctionWidthScaled),
                            Y2 = RightImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis + (halfSpanScaled / 2),
                            Stroke = Brushes.White,
                            StrokeThickness = halfSpanScaled
                        };
                        RightImageGrid.Children.Add(yLine);

                        Line yLine_ = new Line()
                        {
                            X1 = 0 + correctionWidthScaled,
                            Y1 = RightImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            X2 = (RightImage.ActualWidth + correctionWidthScaled),
                            Y2 = RightImage.ActualHeight - halfSpanScaled + correctionheightScaled_Bis,
                            Stroke = Brushes.Black,
                            StrokeThickness = 2
                        };
                        RightImageGrid.Children.Add(yLine_);

                        _elevationinfo.ScaledExtentsModelsCorrection = halfSpanScaled;
                    }
                    break;
            }
            return;
        }

        #endregion

        #region Preview

        /// <summary>
        /// Regenerates previews according to ElevationsCb. Index 0 clears dimensions from the
        /// single image and previews only the face picked in ElevationViewsCb; 1 previews all four
        /// faces; 2 previews DualLeft and DualRight; 3 previews DualTop and DualBottom. Every call
        /// passes 1 as the second argument together with the output DPI. Afterwards it returns the
        /// design tab to its perspective camera, re-fits the single image and refreshes the size
        /// text.
        /// </summary>
        private void PreviewAll()
        {
            if (ElevationsCb.SelectedIndex == 0)
            {
                RemoveDimsFromGrid(SingleImageGrid, true);

                switch (ElevationViewsCb.SelectedIndex)
                {
                    case 0: // Front ...................................................................................................
                        {
                            PreviewElevation("Front", 1, _OutputDPI);
                        }
                        break;
                    case 1: // Back ...................................................................................................
                        {
                            PreviewElevation("Back", 1, _OutputDPI);
                        }
                        break;
                    case 2: // Left ...................................................................................................
                        {
                            PreviewElevation("Left", 1, _OutputDPI);
                        }
                        break;
                    case 3: // Right ...................................................................................................
                        {
                            PreviewElevation("Right", 1, _OutputDPI);
                        }
                        break;
                }
            }
            else if (ElevationsCb.SelectedIndex == 1) // faces and aerial.
            {
                // The stored elevation images are cleared before the multi-view modes regenerate,
                // unlike index 0.
                _elevationinfo.ElevationImages.Clear();

                PreviewElevation("Front", 1, _OutputDPI);
                PreviewElevation("Back", 1, _OutputDPI);
                PreviewElevation("Left", 1, _OutputDPI);
                PreviewElevation("Right", 1, _OutputDPI);
            }
            else if (ElevationsCb.SelectedIndex == 2)
            {
                _elevationinfo.ElevationImages.Clear();

                PreviewElevation("DualLeft", 1, _OutputDPI);
                PreviewElevation("DualRight", 1, _OutputDPI);
            }
            else if (ElevationsCb.SelectedIndex == 3)
            {
                _elevationinfo.ElevationImages.Clear();

                PreviewElevation("DualTop", 1, _OutputDPI);
                PreviewElevation("DualBottom", 1, _OutputDPI);
            }

            // DesignTabCb must have a selection here, otherwise ToString on a null SelectedItem
            // throws.
            DesignTabDataSummaryExt datasummary = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
            DesignTab dt = datasummary.DesignTab;

            if (dt != null)
            {
                // Skipped when the summary carries no design tab.
                dt.SwitchDesignTabToPerspectiveCam(dt);
            }

            
            // Forces a layout pass so that ActualWidth and ActualHeight, read just below, reflect
            // the freshly previewed image.
            this.UpdateLayout();

            // The width check keeps an image that has not been laid out from being fitted. The
            // aspect ratio is rounded to 4 places: 600x500 gives 1.2, which is below 1.3333, so
            // the window is 200; 800x450 gives 1.7778 and keeps 60.
            if (ElevationsCb.SelectedIndex == 0 && SingleImage.ActualWidth > 0)
            {
                double scopewindow_ = 60;
                if (Math.Round((SingleImage.ActualWidth / SingleImage.ActualHeight),4) < 1.3333)
                {
                    scopewindow_ = 200;
                }
                ScaleImageByPixels(SingleImage, SingleImageBorder, scopewindow_, true);
            }

            UpdateImageSizeInformation();
        }

        /// <summary>
        /// Refreshes all generated elevations after refresh, removes ground and redraw
        /// </summary>
        public void PreviewAllClick()
        {
            // The old ground lines come off before regeneration, so the ground is drawn against
            // the new image sizes.
            RemoveGround(true);
            PreviewAll();

            // Blocks the calling thread for 30 ms; on the UI thread no layout or rendering is
            // processed during the pause.
            Thread.Sleep(30);

            // Ground is restored last, after PreviewAll has laid out the regenerated images.
            ToggleGround();
        }

        #endregion

        /// <summary>
        /// Previews only when the DesignTabCb index is above 0. In single mode the face comes from
        /// ElevationViewsCb and the second argument is 2. In the other modes the face name is the
        /// clicked Button's Tag, and nothing is previewed if the sender is not a Button or has no
        /// Tag. The camera switch at the end runs whatever the index, so it still needs a selected
        /// item.
        /// </summary>
        private void PreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DesignTabCb.SelectedIndex > 0)
            {
                if (ElevationsCb.SelectedIndex == 0)
                {
                    switch (ElevationViewsCb.SelectedIndex)
                    {
                        case 0: // Front ...................................................................................................
                            {
                                PreviewElevation("Front", 2, _OutputDPI);
                            }
                            break;
                        case 1: // Back ...................................................................................................
                            {
                                PreviewElevation("Back", 2, _OutputDPI);
                            }
                            break;
                        case 2: // Left ...................................................................................................
                            {
                                PreviewElevation("Left", 2, _OutputDPI);
                            }
                            break;
                        case 3: // Right ...................................................................................................
                            {
                                PreviewElevation("Right", 2, _OutputDPI);
                            }
                            break;
                    }
                }

                else if (ElevationsCb.SelectedIndex == 1)
                {
                    // The Tag text is used as the view name as it stands, for example "Front" or
                    // "DualLeft".
                    if (sender is Button && (sender as Button).Tag != null)
                    {
                        Button sendingBtn = sender as Button;
                        string tag = sendingBtn.Tag.ToString();

                        PreviewElevation(tag, 1, _OutputDPI);
                    }
                }
                else if (ElevationsCb.SelectedIndex == 2)
                {
                    if (sender is Button && (sender as Button).Tag != null)
                    {
                        Button sendingBtn = sender as Button;
                        string tag = sendingBtn.Tag.ToString();

                        PreviewElevation(tag, 1, _OutputDPI);
                    }
                }

                else if (ElevationsCb.SelectedIndex == 3)
                {
                    if (sender is Button && (sender as Button).Tag != null)
                    {
                        Button sendingBtn = sender as Button;
                        string tag = sendingBtn.Tag.ToString();

                        PreviewElevation(tag, 1, _OutputDPI);
                    }
                }                
            }

            // Runs even when no preview was generated, returning the design tab to its perspective
            // camera.
            DesignTabDataSummaryExt datasummary = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
            DesignTab dt = datasummary.DesignTab;

            if (dt != null)
            {
                dt.SwitchDesignTabToPerspectiveCam(dt);
            }
        }

        /// <summary>
        /// Same refresh as the public entry point: remove the ground, regenerate, then restore the
        /// ground.
        /// </summary>
        private void PreviewAllBtn_Click(object sender, RoutedEventArgs e)
        {
            PreviewAllClick();
        }




        #region Image Methods

        /// <summary>
        /// Reads the left and top margin offsets, normalises the text boxes to the parsed numbers
        /// and stores them in fields. It applies them to the image only in single-elevation mode,
        /// where UpdateImageOffset returns the image that replaces SingleImage.
        /// </summary>
        private void ApplyOffsetBtn_Click(object sender, RoutedEventArgs e)
        {
            // Get Offset Values.......................
            double offsetLeft;
            // The TryParse result is ignored, so invalid text becomes 0. For example, "abc"
            // becomes 0 and the box is rewritten to "0" below. Parsing uses the current culture.
            double.TryParse(MarginOffset_Left.Text.Trim(), out offsetLeft);

            double offsetTop;
            double.TryParse(MarginOffset_Top.Text.Trim(), out offsetTop);

            //Set values............................
            MarginOffset_Left.Text = offsetLeft.ToString();
            MarginOffset_Top.Text = offsetTop.ToString();

            // The fields are set before UpdateImageOffset runs, so the call sees the new values.
            _MarginOffset_Left = offsetLeft;
            _MarginOffset_Top = offsetTop;

            if (ElevationsCb.SelectedIndex == 0)  
            {
                SingleImage = UpdateImageOffset(SingleImage);
            }            
        }      

        /// <summary>
        /// Handles the "+" and "-" RepeatButtons, stepping the single image by 10 pixels per click
        /// or repeat. Resizing happens only in single-elevation mode, after the user confirms
        /// removal of any visible dimensions, and only while the image margin is zero and the image
        /// has been laid out. The pixel scale, ground band and size text are refreshed after either
        /// tag in every mode.
        /// </summary>
        private void ScaleBtn_Click(object sender, RoutedEventArgs e)
        {
            double scale = 10; // increment
            // Captured before anything changes, so a resize needs a zero margin both on entry and
            // after the dimensions are removed.
            bool isNew = (SingleImage.Margin == new Thickness(0));
            bool imageDimsRemoved = false;
            double maxDim = 216;

            if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
            {
                RepeatButton sendingBtn = sender as RepeatButton;
                string tag = sendingBtn.Tag.ToString();
                // The ratio and sizes come from the rendered size before scaling. The ratio,
                // rounded to 4 places, keeps proportions when one side is clamped to the limit.
                double aspectRatio = Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4);
                double widthFirst = Math.Round(SingleImage.ActualWidth,0);
                double heightFirst = Math.Round(SingleImage.ActualHeight, 0);

                switch (tag)
                {
                    case "+":
                        if (ElevationsCb.SelectedIndex == 0)  // scale "All Faces"
                        {
                            MessageBoxResult result = MessageBoxResult.Yes;

                            if (DimensionsVisible)
                            {
                                result = MessageBox.Show(string.Format(
                                "Changing the image scale will remove all dimensions. Proceed?"), "Scale Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            }
                            if (result == MessageBoxResult.Yes)  // remove all dims
                            {
                                imageDimsRemoved = RemoveDimsFromGrid(SingleImageGrid, true);

                                if (isNew && SingleImage.Margin == new Thickness(0) && SingleImage.ActualWidth != 0)
                            {
                                // The growth limit is the border size minus 100 on each axis; for
                                // example, a 900x700 border allows up to 800x600.
                                double fullimagewidth = (SingleImageBorder.Width - 100);
                                double fullimageheight = (SingleImageBorder.Height - 100);

                                // If both sides fit, each grows by 10, which shifts the ratio
                                // slightly (400x300 becomes 410x310). If only the width overflows,
                                // width is clamped and height follows the ratio: with a limit of
                                // 800 and 795x500 at ratio 1.59, the result is 800x503.14. If both
                                // overflow, the size stays unchanged.
                                if ((SingleImage.ActualWidth + scale) <= fullimagewidth && (SingleImage.ActualHeight + scale) <= fullimageheight)
                                        {
                                            SingleImage.Width = SingleImage.ActualWidth + scale;
                                            SingleImage.Height = SingleImage.ActualHeight + scale;
                                        }                       
                                        else if ((SingleImage.ActualWidth + scale) > fullimagewidth && (SingleImage.ActualHeight + scale) <= fullimageheight)
                                        {
                                            SingleImage.Width = fullimagewidth;
                                            SingleImage.Height = SingleImage.Width / aspectRatio;
                                        }
                                        else if ((SingleImage.ActualWidth + scale) <= fullimagewidth && (SingleImage.ActualHeight + scale) > fullimageheight)
                                        {
                                            SingleImage.Height = fullimageheight;
                                            SingleImage.Width = SingleImage.Height * aspectRatio;
                                        }

                                    // backup saved elevation
                                    if (_elevationinfo.ElevationImages.Count == 1)
                                    {
                                        // Width and Height are NaN while the image is auto-sized,
                                        // and the backup is skipped in that case.
                                        if (SingleImage.Width.ToString() != "NaN" && SingleImage.Height.ToString() != "NaN")
                                        {
                                            System.Drawing.Image image = _elevationinfo.OriginalImages.First().Value;
                                            // The casts to int truncate, so a height of 503.14
                                            // produces a 503-pixel bitmap.
                                            Bitmap original = new Bitmap((System.Drawing.Image)(image as System.Drawing.Bitmap), (int)SingleImage.Width, (int)SingleImage.Height);
                                            // The key is read before Clear, and the new image goes
                                            // back under it, so the dictionary keeps a single
                                            // entry with the same key.
                                            string key = _elevationinfo.ElevationImages.First().Key;

                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add(key, (System.Drawing.Image)original);
                                        }
                                    }
                                }
                            }
                        }
                        else if (ElevationsCb.SelectedIndex == 1)  // Scale "All Faces + Airview"
                        {

                        }
                        else if (ElevationsCb.SelectedIndex == 2)  // scale "2xL View"
                        {

                        }
                        else if (ElevationsCb.SelectedIndex == 3)  // scale "2xH View"
                        {

                        }
                        break;
                    case "-":
                        if (ElevationsCb.SelectedIndex == 0)  // scale "All Faces"
                        {
                            MessageBoxResult result = MessageBoxResult.Yes;

                            if (DimensionsVisible)
                            {
                                result = MessageBox.Show(string.Format(
                                "Changing the image scale will remove all dimensions. Proceed?"), "Scale Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            }
                            if (result == MessageBoxResult.Yes)  // remove all dims
                            {
                                imageDimsRemoved = RemoveDimsFromGrid(SingleImageGrid, true);

                                if (isNew && SingleImage.Margin == new Thickness(0) && SingleImage.ActualWidth != 0)
                                {
                                    double fullimagewidth = (SingleImageBorder.Width - 100);
                                    double fullimageheight = (SingleImageBorder.Height - 100);

                                    double minwidth = 80;
                                    double minheight = 62;

                                    // Each side must stay at least 80 by 62 after shrinking, or
                                    // nothing changes; for example, 85x70 would drop to 75 wide
                                    // and is left as is. The clamp branches cover an image already
                                    // over the limit: with a limit of 800, 850x500 becomes 800
                                    // wide and its height follows the ratio.
                                    if ((SingleImage.ActualWidth - scale) <= fullimagewidth && (SingleImage.ActualWidth - scale) >= minwidth && (SingleImage.ActualHeight - scale) <= fullimageheight && (SingleImage.ActualHeight - scale) >= minheight)
                                    {
                                        SingleImage.Width = SingleImage.ActualWidth - scale;
                                        SingleImage.Height = SingleImage.ActualHeight - scale;
                                    }                                   
                                    else if ((SingleImage.ActualWidth - scale) > fullimagewidth && (SingleImage.ActualWidth - scale) >= minwidth && (SingleImage.ActualHeight - scale) <= fullimageheight && (SingleImage.ActualHeight - scale) >= minheight)
                                    {
                                        SingleImage.Width = fullimagewidth;
                                        SingleImage.Height = SingleImage.Width / aspectRatio;
                                    }
                                    else if ((SingleImage.ActualWidth - scale) <= fullimagewidth && (SingleImage.ActualWidth - scale) >= minwidth && (SingleImage.ActualHeight - scale) > fullimageheight && (SingleImage.ActualHeight - scale) >= minheight)
                                    {
                                        SingleImage.Height = fullimageheight;
                                        SingleImage.Width = SingleImage.Height * aspectRatio;
                                    }

                                    // backup saved elevation
                                    if (_elevationinfo.ElevationImages.Count == 1)
                                    {
                                        if (SingleImage.Width.ToString() != "NaN" && SingleImage.Height.ToString() != "NaN")
                                        {
                                            System.Drawing.Image image = _elevationinfo.OriginalImages.First().Value;
                                            Bitmap original = new Bitmap((System.Drawing.Image)(image as System.Drawing.Bitmap), (int)SingleImage.Width, (int)SingleImage.Height);
                                            string key = _elevationinfo.ElevationImages.First().Key;

                                            _elevationinfo.ElevationImages.Clear();
                                            _elevationinfo.ElevationImages.Add(key, (System.Drawing.Image)original);
                                        }
                                    }

                                }
                            }
                        }
                        else if (ElevationsCb.SelectedIndex == 1)  // Scale "All Faces + Airview"
                        {

                        }
                        else if (ElevationsCb.SelectedIndex == 2)  // scale "2xL View"
                        {

                        }
                        else if (ElevationsCb.SelectedIndex == 3)  // scale "2xH View"
                        {

                        }
                        break;
                }

                // Recomputes the scale text after either tag. It redraws the ground only when the
                // ground is shown and no dimensions are visible.
                DesignTabDataSummaryExt datasummary = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                DesignTab dt = datasummary.DesignTab;

                CalculatePixelUnits(datasummary, dt); // scale

                if (GroundPlaneVisible && !DimensionsVisible)
                {
                    DrawGroundPlane(dt, true);
                }

                UpdateImageSizeInformation();
            }
        }

        /// <summary>
        /// Works out how many pixels of the single image's width correspond to one model unit and
        /// writes the result to PixelScaleTb. It falls back to the selected design tab only when
        /// both arguments are null.
        /// </summary>
        private void CalculatePixelUnits(DesignTabDataSummaryExt dtd, DesignTab dt)
        {
            // Forces layout so that ActualWidth reflects a size just set by ScaleBtn_Click.
            this.UpdateLayout();

            if (dtd == null && dt == null)
            {
                dtd = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                dt = dtd.DesignTab;
            }

            double xDim, yDim, zDim;
            GetModelDimensions(dt, out xDim, out yDim, out zDim);

            // k is model width per pixel, obtained by spreading xDim across the rendered image
            // width.
            double k = xDim / SingleImage.ActualWidth;
            double kb = zDim / SingleImage.ActualHeight;

            Point p0 = new Point(0, 0);
            Point p1 = new Point(SingleImage.ActualWidth, 0);

            // d is GetDistance's result for a horizontal span across the full image width, using
            // k.
            double d = GetDistance(p0, p1, k);
            double imageWidthPixels = Math.Round(SingleImage.ActualWidth , 8);
            double imageWidthUnits = Math.Round(d, 8);

            // scaleb is pixels divided by d, rounded to 3 places. For example, if d is 40 for a
            // 400-pixel image, scaleb is 10 and the foot figure is 120.
            double scaleb = Math.Round(imageWidthPixels / imageWidthUnits, 3);

            // The foot figure is scaleb times 12, rounded to a whole number.
            PixelScaleTb.Text = string.Format("{0} units = 1\" [0.0254m] ({1} units = 1' [0.3038m])", scaleb, Math.Round(scaleb * 12, 0));
        }

        /// <summary>
        /// Shows the rendered size, rounded to whole pixels, next to the requested size. A NaN
        /// requested size, meaning auto sizing, is shown as "Auto".
        /// </summary>
        private void UpdateImageSizeInformation()
        {
            SingleImageActualWidthTb.Text = Math.Round(SingleImage.ActualWidth, 0).ToString();
            SingleImageActualHeightTb.Text = Math.Round(SingleImage.ActualHeight, 0).ToString();

            if (SingleImage.Width.ToString() == "NaN") SingleImageWidthTb.Text = "Auto"; else SingleImageWidthTb.Text = Math.Round(SingleImage.Width, 0).ToString();
            if (SingleImage.Height.ToString() == "NaN") SingleImageHeightTb.Text = "Auto"; else SingleImageHeightTb.Text = Math.Round(SingleImage.Height, 0).ToString();
        }

        #endregion
    }
}
