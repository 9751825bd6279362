/*
 * Handles the elevation tab's buttons for resetting the image scale, nudging the image sideways,
 * auto-dimensioning, deleting dimensions, closing the tab and toggling ground lines. The reset and
 * auto-dimension paths resize SingleImage against SingleImageBorder, then clear or redraw
 * dimensions and call CalculatePixelUnits and UpdateImageSizeInformation so the derived figures
 * match the new size. Ground lines are recognised as exactly two Line children of an image grid,
 * one white-stroked and one black-stroked. ElevationsCb index 0 works on the single adjusted
 * image, and index 1 works on the front, back, left and right grids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PDC = PlayDesigner.Converters;

namespace PlayDesigner.UI
{
    public partial class ElevationTab : TabItem
    {
        #region User Interaction

        //*****************************************************
        // Elevation Settings GroupBox Logic
        // *****************************************************

        // Reset / Recenter the elevation image
        private void ScaleResetBtn_Click(object sender, RoutedEventArgs e)
        {
            // Defaults to Yes so that, when no dimensions are showing, the reset goes ahead
            // without a prompt.
            MessageBoxResult result = MessageBoxResult.Yes;

            // Both ratios are rounded to four decimals so that the comparisons below are made at
            // that precision. The image ratio comes from its laid-out size, while the border ratio
            // comes from its set Width and Height.
            double AspectRatio = Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4);
            double ActualWidth = Math.Round(SingleImage.ActualWidth, 0);
            double ActualHeight = Math.Round(SingleImage.ActualHeight, 0);

            double TargetBorderAspectRatio = Math.Round(SingleImageBorder.Width / SingleImageBorder.Height, 4);

            // The image is fitted inside the border with 100 units of margin. An image whose aspect
            // ratio is at least the border's fixes the width and derives the height, and a narrower
            // one does the reverse. For example, a border 900 wide and an aspect ratio of 1.6 give a
            // width of 800 and a height of 500. If the width equals the height, no branch matches
            // and both defaults of border minus 100 are kept.
            double TargetOutputWidth = SingleImageBorder.Width - 100;
            double TargetOutputHeight = SingleImageBorder.Height - 100;

            // Both of the first two branches fit to the width. The second one can only match when
            // the border itself is taller than it is wide. For example, a 700 tall border with a
            // ratio of 1.2857 and an image ratio of 1.2 takes the third branch, which gives a
            // height of 600 and a width of 720.
            if (ActualWidth > ActualHeight && AspectRatio >= TargetBorderAspectRatio)
            {
                TargetOutputWidth = SingleImageBorder.Width - 100;
                TargetOutputHeight = TargetOutputWidth / AspectRatio;
            }
            else if (ActualWidth < ActualHeight && AspectRatio >= TargetBorderAspectRatio)
            {
                TargetOutputWidth = SingleImageBorder.Width - 100;
                TargetOutputHeight = TargetOutputWidth / AspectRatio;
            }
            else if (ActualWidth > ActualHeight && AspectRatio < TargetBorderAspectRatio)
            {
                TargetOutputHeight = SingleImageBorder.Height - 100;
                TargetOutputWidth = TargetOutputHeight * AspectRatio;
            }
            else if (ActualWidth < ActualHeight && AspectRatio < TargetBorderAspectRatio)
            {
                TargetOutputHeight = SingleImageBorder.Height - 100;
                TargetOutputWidth = TargetOutputHeight * AspectRatio;
            }


            // Declining this prompt leaves the image, its margins and its dimensions untouched.
            if (DimensionsVisible)
            {
                result = MessageBox.Show(string.Format("Reset the Image Scale and remove all dimensions?"), "Reset Image Scale", MessageBoxButton.YesNo, MessageBoxImage.Question); 
            }
            
            if (result == MessageBoxResult.Yes)
            {
                // Setting Width to NaN returns the image to automatic sizing. The margin and both
                // offset boxes are zeroed together so the text stays in step with the real margin.
                SingleImage.Width = Double.NaN;
                SingleImage.Margin = new Thickness(0);

                this.MarginOffset_Left.Text = "0";
                this.MarginOffset_Top.Text = "0";

                // Clears both the dimensions and the ground lines before the image is resized.
                bool RemovedDims = RemoveDimsFromGrid(SingleImageGrid, removeLines: true);

                // No layout pass has run since Width was reset, so ActualWidth still holds the
                // size the targets were computed from. Zero means the image has never been laid
                // out, and in that case no resize happens.
                if (SingleImage.ActualWidth != 0)
                {
                    SingleImage.Width = TargetOutputWidth;
                    SingleImage.Height = TargetOutputHeight;

                    // Rebuilds the working bitmap from the first original image at the target
                    // size, truncated to whole pixels. ElevationImages is then left with a single
                    // entry under its first key. Both dictionaries must be non-empty or First()
                    // throws.
                    var bmp = _elevationinfo.OriginalImages.First().Value as Bitmap;
                    var resizedbitmap = new Bitmap(bmp, new System.Drawing.Size((int)SingleImage.Width, (int)SingleImage.Height));

                    string key = _elevationinfo.ElevationImages.First().Key;
                    _elevationinfo.ElevationImages.Clear();
                    _elevationinfo.ElevationImages.Add(key, resizedbitmap);

                    // Dimensions are cleared again after the resize. Pixel units are then
                    // recomputed from the new size before the size readout is refreshed.
                    RemoveDimsFromGrid(SingleImageGrid, removeLines: true);
                    CalculatePixelUnits(null, null);
                    UpdateImageSizeInformation();
                }
            }
        }

        // Move Image Left / Right
        private void ModifyMarginBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each click moves the image by 10 units.
            double offset = 10;

            // Only the tags "+Left" and "-Left" do anything, and only in the single-image view.
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button btn = sender as Button;
                string tag = btn.Tag.ToString();

                switch (tag)
                {
                    case "+Left":
                        if (ElevationsCb.SelectedIndex == 0)
                        {
                            if (SingleImage.ActualWidth + offset < SingleImageBorder.Width)
                            {
                                // The left margin grows only while the image width plus the step
                                // plus the current margin still fits in the border. For example,
                                // with a border of 900, a width of 700 and a margin of 190: 700 +
                                // 10 + 190 = 900 is allowed and the margin becomes 200, but the
                                // next click would reach 910 and is ignored.
                                if (SingleImage.ActualWidth + offset + SingleImage.Margin.Left <= SingleImageBorder.Width)
                                {
                                    SingleImage.Margin = new Thickness(SingleImage.Margin.Left + offset, SingleImage.Margin.Top, SingleImage.Margin.Right, SingleImage.Margin.Bottom);
                                    this.MarginOffset_Left.Text = $"{SingleImage.Margin.Left}";
                                }
                            }
                        }
                        break;
                    case "-Left":
                        if (ElevationsCb.SelectedIndex == 0)
                        {
                            if (SingleImage.ActualWidth < SingleImageBorder.Width)
                            {
                                // The margin may go negative. With a width of 700, a border of 900
                                // and a margin of -190, the check gives 700 + 190 = 890 < 900, so
                                // the margin becomes -200. The next check gives 900, which is not
                                // less than 900, so the image stops there.
                                if (SingleImage.ActualWidth - SingleImage.Margin.Left < SingleImageBorder.Width)
                                {
                                    SingleImage.Margin = new Thickness(SingleImage.Margin.Left - offset, SingleImage.Margin.Top, SingleImage.Margin.Right, SingleImage.Margin.Bottom);
                                    this.MarginOffset_Left.Text = $"{SingleImage.Margin.Left}";
                                }
                            }   
                        }
                        break;
                }
            }
        }

        private void AutoDimensionBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SingleImage.Source != null)
            {
                // Hides LoadDimsBtn once auto-dimensioning starts.
                LoadDimsBtn.Visibility = Visibility.Collapsed;

                double XAxisDim = 0;

                // && binds tighter than ||. The branch is therefore taken when the single view
                // still has an automatic width, or when the image reaches within 130 of the
                // border's width or within 60 of its height, in any view.
                if (ElevationsCb.SelectedIndex == 0 && SingleImage.Width.ToString() == "NaN" || SingleImage.ActualWidth >= SingleImageBorder.Width - 130 || SingleImage.ActualHeight >= SingleImageBorder.Height - 60)
                {

                    // Paper size index 1 passes 160 as XAxisDim and any other index passes 130.
                    // Images narrower than 4:3 pass 200 instead. For example, 800x600 gives
                    // 1.3333, which is not below the threshold and keeps 160 or 130, while 800x700
                    // gives 1.1429 and passes 200.
                    if (PaperSizeCb.SelectedIndex == 1)
                    {
                        XAxisDim = 160;

                        if (Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                        {
                            XAxisDim = 200;
                        }

                        ScaleImageByPixels(SingleImage, SingleImageBorder, XAxisDim, true);
                    }
                    else
                    {
                        XAxisDim = 130;

                        if (Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                        {
                            XAxisDim = 200;
                        }

                        ScaleImageByPixels(SingleImage, SingleImageBorder, XAxisDim, true);
                    }

                    // Forces a layout pass so that the image's actual size reflects the rescale
                    // before dimensioning and the size readout run.
                    this.UpdateLayout();

                    AutoDimensionImage(1, 1, "", null, null, 25, XAxisDim, false);
                    UpdateImageSizeInformation();

                }
                else
                {
                    // The image already fits here, so it is rescaled only for paper size index 1.
                    // For other paper sizes XAxisDim stays 0 when it is passed to
                    // AutoDimensionImage.
                    if (PaperSizeCb.SelectedIndex == 1)
                    {
                        // Layout is updated first so that the aspect ratio below is read from the
                        // current size.
                        this.UpdateLayout();
                        XAxisDim = 160;
                        
                        if (Math.Round(SingleImage.ActualWidth / SingleImage.ActualHeight, 4) < 1.3333)
                        {
                            XAxisDim = 200;
                        }

                        ScaleImageByPixels(SingleImage, SingleImageBorder, XAxisDim, true);
                        this.UpdateLayout();

                        UpdateImageSizeInformation();
                    }

                    AutoDimensionImage(1, 1, "", null, null, 25, XAxisDim, false);
                    UpdateImageSizeInformation();
                }
            }
        }
        
        private void DeleteDimensionsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (SingleImage.Source != null)
            {
                // This keeps the ground lines (removeLines false), unlike the reset path. Pixel units are then
                // recalculated before the remaining dimensions are refreshed.
                RemoveDimsFromGrid(SingleImageGrid, false);
                CalculatePixelUnits(null, null);
                RefreshDimensions();
            }
        }

        /// <summary>
        /// Asks for confirmation, then drops this tab's entry from the main window's dictionary
        /// before detaching the tab. If no parent TabControl is found, the dictionary entry is
        /// still removed but the tab stays.
        /// </summary>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                MessageBoxResult result = MessageBox.Show(string.Format("Delete this Elevation Tab?"),
                "Delete Elevation Tab",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    TabControl tc = Utilities.Utilities.FindParent<TabControl>(this);

                    // Remove associated elevation view content from Dictionary
                    if (_MainWindow.ElevationTabDictionary.ContainsKey(_elevationinfo.ID)) _MainWindow.ElevationTabDictionary.Remove(_elevationinfo.ID);

                    if (tc != null)
                    {
                        string header = ((this.Header as StackPanel).Children[0] as TextBlock).Text;
                        tc.Items.Remove(this);
                    }
                }
            }
        }
        /// <summary>
        /// Finds a ground pair in each relevant grid by stroke colour. With RemoveLines true the
        /// pair is deleted. With RemoveLines false it is moved to just after the grid's first
        /// child. Any grid that holds anything other than exactly two lines is left alone.
        /// </summary>
        private void RemoveGround(bool RemoveLines)
        {
            // The single view acts only while dimensions are visible. The four-view branch has no
            // such check.
            if (ElevationsCb.SelectedIndex == 0 && DimensionsVisible == true)
            {
                IEnumerable<Line> lines = SingleImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                List<Line> Lines = lines.ToList();

                Line yAxis = null;
                Line yAxisRev = null;

                if (Lines.Count == 2)
                {
                    foreach (Line ln in Lines)
                    {
                        // Stroke colours are matched through the brush's ARGB string: white marks
                        // the reversed line and black marks the main line.
                        if (ln.Stroke.ToString() == "#FFFFFFFF")
                        {
                            yAxisRev = ln;
                        }
                        else if (ln.Stroke.ToString() == "#FF000000")
                        {
                            yAxis = ln;
                        }
                    }

                    if (yAxis != null && yAxisRev != null)
                    {
                        SingleImageGrid.Children.Remove(yAxis);
                        SingleImageGrid.Children.Remove(yAxisRev);

                        // Inserting black and then white at index 1 leaves white at index 1 and
                        // black at index 2. The black line is therefore drawn over the white one,
                        // and both sit above child 0 and below every later child.
                        if (RemoveLines == false)
                        {
                            SingleImageGrid.Children.Insert(1, yAxis);
                            SingleImageGrid.Children.Insert(1, yAxisRev);
                        }
                    }
                }
            }
            else if (ElevationsCb.SelectedIndex == 1)
            {
                IEnumerable<Line> linesf = FrontImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                List<Line> Linesf = linesf.ToList();

                IEnumerable<Line> linesb = BackImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                List<Line> Linesb = linesb.ToList();

                IEnumerable<Line> linesl = LeftImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                List<Line> Linesl = linesl.ToList();

                IEnumerable<Line> linesr = RightImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                List<Line> Linesr = linesr.ToList();

                // Each of the four grids is checked on its own, so a grid without a complete pair
                // does not stop the others from being handled.
                if (Linesf.Count == 2)
                {
                    Line yAxis = null;
                    Line yAxisRev = null;

                    foreach (Line ln in Linesf)
                    {
                        if (ln.Stroke.ToString() == "#FFFFFFFF")
                        {
                            yAxisRev = ln;
                        }
                        else if (ln.Stroke.ToString() == "#FF000000")
                        {
                            yAxis = ln;
                        }
                    }

                    if (yAxis != null && yAxisRev != null)
                    {
                        FrontImageGrid.Children.Remove(yAxis);
                        FrontImageGrid.Children.Remove(yAxisRev);

                        if (RemoveLines == false)
                        {
                            FrontImageGrid.Children.Insert(1, yAxis);
                            FrontImageGrid.Children.Insert(1, yAxisRev);
                        }
                    }
                }
                if (Linesb.Count == 2)
                {
                    Line yAxis = null;
                    Line yAxisRev = null;

                    foreach (Line ln in Linesb)
                    {
                        if (ln.Stroke.ToString() == "#FFFFFFFF")
                        {
                            yAxisRev = ln;
                        }
                        else if (ln.Stroke.ToString() == "#FF000000")
                        {
                            yAxis = ln;
                        }
                    }

                    if (yAxis != null && yAxisRev != null)
                    {
                        BackImageGrid.Children.Remove(yAxis);
                        BackImageGrid.Children.Remove(yAxisRev);

                        if (RemoveLines == false)
                        {
                            BackImageGrid.Children.Insert(1, yAxis);
                            BackImageGrid.Children.Insert(1, yAxisRev);
                        }
                    }
                }
                if (Linesl.Count == 2)
                {
                    Line yAxis = null;
                    Line yAxisRev = null;

                    foreach (Line ln in Linesl)
                    {
                        if (ln.Stroke.ToString() == "#FFFFFFFF")
                        {
                            yAxisRev = ln;
                        }
                        else if (ln.Stroke.ToString() == "#FF000000")
                        {
                            yAxis = ln;
                        }
                    }

                    if (yAxis != null && yAxisRev != null)
                    {
                        LeftImageGrid.Children.Remove(yAxis);
                        LeftImageGrid.Children.Remove(yAxisRev);

                        if (RemoveLines == false)
                        {
                            LeftImageGrid.Children.Insert(1, yAxis);
                            LeftImageGrid.Children.Insert(1, yAxisRev);
                        }
                    }
                }
                if (Linesr.Count == 2)
                {
                    Line yAxis = null;
                    Line yAxisRev = null;

                    foreach (Line ln in Linesr)
                    {
                        if (ln.Stroke.ToString() == "#FFFFFFFF")
                        {
                            yAxisRev = ln;
                        }
                        else if (ln.Stroke.ToString() == "#FF000000")
                        {
                            yAxis = ln;
                        }
                    }

                    if (yAxis != null && yAxisRev != null)
                    {
                        RightImageGrid.Children.Remove(yAxis);
                        RightImageGrid.Children.Remove(yAxisRev);

                        if (RemoveLines == false)
                        {
                            RightImageGrid.Children.Insert(1, yAxis);
                            RightImageGrid.Children.Insert(1, yAxisRev);
                        }
                    }
                }
            }
        }

        private void ToggleGround()
        {
            bool removelines = false;
            // Looks up the design tab data by the text of the selected design tab. If it has no
            // DesignTab, nothing is drawn or removed, but pixel units are still recalculated.
            PlayDesigner.Data_Structures.DesignTabDataSummaryExt ds = this.GetDesignTabData(DesignTabCb.SelectedItem.ToString());
            DesignTab dt = ds.DesignTab;

            if (dt != null)
            {
                // The absolute value of the model extents correction is used as the ground
                // distance. Zero suppresses drawing in both views.
                double Distance = Math.Abs(dt.ViewPort3d.ExtentsModelsCorrection);

                if (this.ElevationsCb.SelectedIndex == 0) // Default View (Image Adjusted)
                {
                    // The single view draws ground only when the distance falls inside the image
                    // height. removelines stays false here, so the RemoveGround call that follows
                    // only moves an existing pair into place.
                    if (Distance > 0 && Distance < SingleImage.ActualHeight)
                    {
                        DrawGroundPlane(dt, true);
                    }
                }
                else if (this.ElevationsCb.SelectedIndex == 1 && Distance > 0) // Front View
                {
                    IEnumerable<Line> lines = FrontImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);

                    // Only the front grid decides the toggle. When it has no lines, ground is
                    // drawn on all four grids and then reordered; otherwise every complete pair is
                    // removed.
                    if (lines.Count() == 0)
                    {
                        DrawGroundPlane(dt, true, "FRONT");
                        DrawGroundPlane(dt, true, "BACK");
                        DrawGroundPlane(dt, true, "LEFT");
                        DrawGroundPlane(dt, true, "RIGHT");
                    }
                    else
                        removelines = true;
                }

                // Reorders freshly drawn ground lines, or deletes them when the toggle is
                // switching ground off.
                RemoveGround(removelines);
            }

            // Runs after every toggle, including when no design tab was found, so pixel units
            // always reflect the grids' current contents.
            CalculatePixelUnits(null, null);
        }
        /// <summary>
        /// Delegates to ToggleGround.
        /// </summary>
        private void ToggleGroundBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleGround();
        }
        #endregion
    }
}
