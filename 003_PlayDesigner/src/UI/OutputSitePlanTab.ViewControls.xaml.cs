/*
 * Handles the site plan tab's view controls: zooming and panning the design panel, loading and
 * removing a scaled underlay image, renaming the tab header in place, toggling zone, guide,
 * marking and error displays on components, and rotating the selected components. Every zoom path
 * goes through Zoom, which multiplies the LayoutTransform on the scroller's content and keeps
 * CurrentZoomFactor as the running product clamped between MinZoomFactor and MaxZoomFactor.
 * ZoomExtents and ZoomWindow build on Zoom: they measure a region in panel coordinates, pick a
 * zoom that fits it, then scroll so the region is centred. The header editor swaps the element at
 * index 0 of the header StackPanel between a TextBlock and a TextBox, and UpdateDesignTabHeader
 * always puts a TextBlock back. Toggle handlers walk DesignPanel.Children, either the top-level
 * Component2D items or the Component2D items nested one level down in each top-level component's
 * Canvas content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputSitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        #region Zoom Methods / Properties

        /// <summary>
        /// Zooms the panel to display all components
        /// </summary>
        public void ZoomExtents()
        {
            // Any exception thrown while measuring or zooming is caught and dropped, so a failure
            // never reaches the click handler; if it happens after the first Zoom call, the panel
            // stays at that reduced zoom.
            try
            {
                #region If there are not currently any items in the design panel, simply return...

                // With no children there is nothing to fit, so the view is left exactly as it is.
                if (this.DesignPanel.Children.Count == 0) return;

                #endregion

                #region Find the bounding rectangle for all items on the design panel...

                // Lower bounds start at Double.MaxValue so the first component always replaces
                // them; upper bounds start at 0.0, so the right and bottom edges of the box never
                // lie left of or above the panel origin.
                double lowerBoundX = Double.MaxValue;
                double lowerBoundY = Double.MaxValue;
                double upperBoundX = 0.0;
                double upperBoundY = 0.0;

                // Only Component2D children add to the box; any other element on the panel is
                // skipped.
                foreach (UIElement uiElement in this.DesignPanel.Children)
                {
                    if (uiElement is Data_Structures.Component2D)
                    {
                        Data_Structures.Component2D comp = uiElement as Data_Structures.Component2D;

                        #region Rotate each component at one of four corners, grab min max of x/y coordinate list...

                        // The four corners of the component's unrotated rectangle, measured from
                        // its insertion point, which acts as the rotation pivot; e.g. width 100,
                        // height 50, insertion point (50,25) gives (-50,-25), (50,-25), (50,25)
                        // and (-50,25).
                        List<Vector> componentRectangle = new List<Vector>();
                        Matrix rotate = Matrix.Identity;
                        // Matrix.Rotate takes degrees; the corners are turned by the negated
                        // Rotation value.
                        rotate.Rotate(-comp.Rotation);

                        componentRectangle.Add(new Vector(-comp.InsertionPoint.X, -comp.InsertionPoint.Y));
                        componentRectangle.Add(new Vector(comp.ActualWidth - comp.InsertionPoint.X, -comp.InsertionPoint.Y));
                        componentRectangle.Add(new Vector(comp.ActualWidth - comp.InsertionPoint.X, comp.ActualHeight - comp.InsertionPoint.Y));
                        componentRectangle.Add(new Vector(-comp.InsertionPoint.X, comp.ActualHeight - comp.InsertionPoint.Y));

                        // After rotation the axis-aligned box of the four corners is taken; for
                        // the 100×50 example at Rotation 90, the corner (-50,-25) becomes
                        // (-25,50), and the box becomes 50 wide and 100 tall.
                        componentRectangle = componentRectangle.Select(v => rotate.Transform(v)).ToList();

                        Point componentUpperLeft = new Point(componentRectangle.Min(v => v.X), componentRectangle.Min(v => v.Y));
                        double componentWidth = componentRectangle.Max(v => v.X) - componentRectangle.Min(v => v.X);
                        double componentHeight = componentRectangle.Max(v => v.Y) - componentRectangle.Min(v => v.Y);

                        #endregion

                        // The box's top-left corner relative to the insertion point, added to
                        // Position to move the box into panel coordinates.
                        Vector offset = new Vector(componentUpperLeft.X, componentUpperLeft.Y);

                        // Example: Position (200,300), offset (-25,-50), size 50×100 gives a panel
                        // box from x 175 to 225 and y 250 to 350, which widens the running bounds
                        // only where it reaches past them.
                        if (comp.Position.Y + offset.Y < lowerBoundY) lowerBoundY = comp.Position.Y + offset.Y;
                        if (comp.Position.Y + offset.Y + componentHeight > upperBoundY) upperBoundY = comp.Position.Y + offset.Y + componentHeight;

                        if (comp.Position.X + offset.X < lowerBoundX) lowerBoundX = comp.Position.X + offset.X;
                        if (comp.Position.X + offset.X + componentWidth > upperBoundX) upperBoundX = comp.Position.X + offset.X + componentWidth;
                    }
                }

                #endregion

                #region Zoom in the design panel to fit the bounding rectangle, with a small border around items...

                // Zoom multiplies the current zoom by MinZoomFactor and clamps the result into
                // range, so the view is shrunk first; this matters because ZoomWindow only counts
                // upward zoom steps from the current zoom.
                this.Zoom(this.MinZoomFactor);

                // A 70-unit margin in panel coordinates is added on every side, so the box
                // 175..225 becomes a window from 105 to 295.
                this.ZoomWindow(new Point(lowerBoundX - 70, lowerBoundY - 70), new Point(upperBoundX + 70, upperBoundY + 70));

                #endregion
            }
            catch
            {
                // Do nothing
            }
        }

        private void Button_ZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            ZoomExtents();
        }
        #endregion
        #region Underlay UI Functions

        private void Button_AddUnderlay_Click(object sender, RoutedEventArgs e)
        {
            // The limit is 5,000,000 bytes; dividing by 1,000,000 gives 5, the megabyte figure kbs
            // shows in the too-large message.
            double underlayLimit = 5 * Math.Pow(10, 6);
            double kb = Math.Round((underlayLimit / 1000000), 2);
            string kbs = String.Format("{0}", kb);

            // Request files from file output dialog
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Image Files|*.bmp;*.jpg;*.png";
            dialog.RestoreDirectory = true;
            // The dialog's result is not read; a cancelled dialog leaves FileName empty, which the
            // next check treats as nothing to do.
            dialog.ShowDialog();
            if (dialog.FileName != "")
            {
                // Check size of selected files.
                // File.Info returns specified file length in bytes
                var underlayFileSize = new FileInfo(dialog.FileName);
                // An empty file is rejected before the size check, with an error box, and nothing
                // about the current underlay changes.
                if (underlayFileSize.Length == 0)
                {
                    String invalidUnderlaySizeMsg = String.Format("File Size: 0 KB\nThe Underlay file size is zero.");
                    MessageBox.Show(invalidUnderlaySizeMsg, "Underlay Image Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The comparison is strictly greater, so a file of exactly 5,000,000 bytes is
                // accepted; a 7,340,032-byte file is refused and reported as 7.34MB.
                if (underlayFileSize.Length > underlayLimit)
                {
                    var kbFileSize = Convert.ToDouble(underlayFileSize.Length);
                    var kbString = String.Format("{0}", Math.Round((kbFileSize / 1000000), 2));
                    String invalidUnderlayMsg = String.Format("File Size: {0}MB (Maximum Allowed File Size: {1}MB)\nThe Underlay file size exceeds the maximum limit.", kbString, kbs);
                    MessageBox.Show(invalidUnderlayMsg, "Underlay Image Too Large", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else
                {
                    // The chosen file goes to UnderlayWindow along with
                    // PDU.Instance.UnderlayDictionary; any dialog result other than true returns
                    // here and keeps the current underlay.
                    UnderlayWindow underlay = new UnderlayWindow(dialog.FileName, true, PDU.Instance.UnderlayDictionary);

                    if (underlay.ShowDialog() != true) return;

                    try
                    {
                        // A NaN scale factor is reported to the user and the existing underlay, if
                        // any, is kept unchanged.
                        if (double.IsNaN(underlay.UnderlayScaleFactor))
                        {
                            MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                        }
                        else
                        {
                            // The image is decoded with System.Drawing from
                            // underlay.UnderlayFilename and saved as JPEG into memory; the using
                            // blocks close the file before WPF sees the data.
                            MemoryStream myMemoryStream = new MemoryStream();
                            using (FileStream fs = File.OpenRead(underlay.UnderlayFilename))
                            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fs))
                            {
                                bitmap.Save(myMemoryStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            }

                            BitmapImage myBitmapImage = new BitmapImage();
                            myBitmapImage.BeginInit();
                            // The BitmapImage reads from a new MemoryStream over a copy of the
                            // JPEG bytes; that stream is not disposed here, so it stays readable
                            // whenever the image decodes.
                            myBitmapImage.StreamSource = new MemoryStream(myMemoryStream.ToArray());
                            myBitmapImage.EndInit();

                            // The scale factor is kept on the tab and applied as a
                            // LayoutTransform, so layout measures the scaled size and the scroll
                            // area grows with the underlay.
                            this.UnderlayScaleFactor = underlay.UnderlayScaleFactor;
                            UnderlayImage.Source = myBitmapImage;
                            UnderlayImage.Opacity = underlay.imageUnderlay.Opacity;
                            UnderlayImage.LayoutTransform = new ScaleTransform(this.UnderlayScaleFactor, this.UnderlayScaleFactor);
                            UnderlayImage.BringIntoView();

                            // These controls are shown and enabled only once an underlay has
                            // loaded; Button_RemoveUnderlay_Click reverses each of them.
                            btnDeleteUnderlay.Visibility = Visibility.Visible;
                            UnderlayBorder.Visibility = Visibility.Visible;
                            SaveUnderlayToDiskBtn.Opacity = 1;
                            SaveUnderlayToDiskBtn.IsEnabled = true;
                        }
                    }
                    catch (Exception)
                    {
                        //Underlay file selected is not a picture, do nothing and allow for retry
                    }
                }
            }
        }

        private void Button_RemoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            // Clearing Source and the margin removes the picture; UnderlayScaleFactor and the
            // LayoutTransform set when loading are not touched here.
            this.UnderlayImage.Source = null;
            this.UnderlayImage.Margin = new Thickness(0, 0, 0, 0);
            this.UnderlayBorder.Visibility = Visibility.Hidden;
            this.btnDeleteUnderlay.Visibility = Visibility.Hidden;
            this.SaveUnderlayToDiskBtn.Opacity = 0.4;
            this.SaveUnderlayToDiskBtn.IsEnabled = false;
        }
        #endregion
        #region UI Header Methods / Functions

        private void headerTextBlock_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region If the event was triggered by a TextBlock, render a textbox instead...
            // Right-clicking the header text replaces it with a TextBox for renaming; the Header
            // is cast to StackPanel and its first child is assumed to be the text.
            if (sender is TextBlock)
            {
                TextBlock txtBlock = sender as TextBlock;

                TextBox txtBox = new TextBox();
                txtBox.ContextMenu = null;
                txtBox.VerticalAlignment = VerticalAlignment.Center;
                txtBox.KeyDown += new KeyEventHandler(headerTextBox_KeyDown);
                txtBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(headerTextBox_LostKeyboardFocus);
                // Tag keeps the old text so an empty entry can fall back to it when editing ends.
                txtBox.Tag = txtBlock.Text;
                txtBox.Text = txtBlock.Text;
                txtBox.SelectAll();
                ((StackPanel)this.Header).Children.RemoveAt(0);
                ((StackPanel)this.Header).Children.Insert(0, txtBox);

                // UpdateLayout runs before Focus so the newly inserted TextBox is laid out and
                // able to take keyboard focus.
                this.UpdateLayout();
                txtBox.Focus();
            }
            #endregion
        }

        /// <summary>
        /// Leaving the box commits the text through UpdateDesignTabHeader, which puts a TextBlock
        /// back at index 0; empty text restores the name saved in Tag.
        /// </summary>
        private void headerTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox txtBox = sender as TextBox;
                if (txtBox.Text == "")
                {
                    UpdateDesignTabHeader(txtBox.Tag.ToString());
                }
                else
                    UpdateDesignTabHeader(txtBox.Text);
            }
        }

        private void headerTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox txtBox = sender as TextBox;

                switch (e.Key)
                {
                    // Tab and Return commit the same way as losing focus: empty text falls back to
                    // the name in Tag.
                    case Key.Tab:
                    case Key.Return:
                        if (txtBox.Text == "")
                        {
                            UpdateDesignTabHeader(txtBox.Tag.ToString());
                        }
                        else
                            UpdateDesignTabHeader(txtBox.Text);
                        break;
                    // A minus key appends a hyphen to the end of the text and moves the caret
                    // there, whatever the caret position or selection was.
                    case Key.Subtract:
                    case Key.OemMinus:
                        txtBox.Text += "-";
                        txtBox.CaretIndex = txtBox.Text.Length;
                        break;
                }
            }
        }
        #endregion
        #region Scrolling / Panning Methods / Functions

        private void BtnPan_Click(object sender, RoutedEventArgs e)
        {
            // The RepeatButton's Tag string picks the direction and each click scrolls one line; a
            // tag other than the four listed does nothing.
            if (sender is RepeatButton)
            {
                RepeatButton button = (RepeatButton)sender;
                string direction = button.Tag.ToString();

                switch (direction)
                {
                    case "Left":
                        this.Scroller.LineLeft();
                        break;
                    case "Right":
                        this.Scroller.LineRight();
                        break;
                    case "Up":
                        this.Scroller.LineUp();
                        break;
                    case "Down":
                        this.Scroller.LineDown();
                        break;
                }
            }
        }
        #endregion
        #region Zoom In/Zoom Out Actions
        private void TabControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Ensure key listeners respond to this tab when selected
            this.Focus();
        }

        private void Button_ZoomIn2DClick(object sender, RoutedEventArgs e)
        {
            // Zoom in by one ZoomFactor step; Zoom clamps it at MaxZoomFactor.
            this.Zoom(this.ZoomFactor);
        }

        private void Button_ZoomOut2DClick(object sender, RoutedEventArgs e)
        {
            // Zoom out by the reciprocal step; Zoom clamps it at MinZoomFactor.
            this.Zoom(1 / this.ZoomFactor);
        }
        #endregion
        #region GridSplitter events

        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Set minimum width for the left column
            Double gridSplitter = (leftSideColumnDef.Width).Value;
            if (gridSplitter < 200.0)
            {
                leftSideColumnDef.Width = new GridLength(200);
            }
        }

        private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the splitter always resets the left column to 200, whatever its
            // width.
            leftSideColumnDef.Width = new GridLength(200);
        }
        #endregion

        #region Error button controls
        /// <summary>
        /// Change the design panel's ShowErrors property based on the event
        /// </summary>
        private void btnShowErrors_Click(object sender, RoutedEventArgs e)
        {
            // Only true or false changes ShowErrors; a null (indeterminate) state leaves it as it
            // is.
            ToggleButton button = sender as ToggleButton;

            // Update UI
            if (button.IsChecked == true)
            {
                this.DesignPanel.ShowErrors = true;
            }
            else if (button.IsChecked == false)
            {
                this.DesignPanel.ShowErrors = false;
            }
        }
        /// <summary>
        /// Open list of visible/filtered errors when the status bar is clicked
        /// </summary>
        private void statusErrorMessages_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get currently visible errors from the design panel
            String[] errors = this.DesignPanel.GetVisibleErrors().ToArray();

            // Display errors in a new window while passing errors over
            ErrorList eList = new ErrorList(errors);
            eList.ShowDialog();
        }
        #endregion
        private void btnShowCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked value leaves the composite zone display unchanged.
            if (this.btnShowCompositeZone.IsChecked.HasValue)
            {
                if (this.btnShowCompositeZone.IsChecked == true)
                {
                    ShowCompositeZone(true);
                }
                else
                {
                    ShowCompositeZone(false);
                }
            }
        }

        private void btn_ShowClearanceZone_ASTM_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Any state other than checked, including null, hides the zone.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            // Only top-level Component2D children are updated; components nested inside another
            // component's canvas are not visited by this loop.
            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_CZ_ASTMVisibility = visibility;
                }
            }
        }

        private void btn_ShowSlideZone_ASTM_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Same pattern as the ASTM clearance zone: checked shows, anything else hides,
            // top-level components only.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_SLZ_ASTMVisibility = visibility;
                }
            }
        }

        private void btn_ShowSwingZone_ASTM_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Same pattern for the ASTM swing zone on top-level components.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_SWZ_ASTMVisibility = visibility;
                }
            }
        }

        private void btn_ShowClearanceZone_CSA_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Same pattern for the CSA clearance zone on top-level components.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_CZ_CSAVisibility = visibility;
                }
            }
        }

        private void btn_ShowSlideZone_CSA_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Same pattern for the CSA slide zone on top-level components.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_SLZ_CSAVisibility = visibility;
                }
            }
        }

        private void btn_ShowSwingZone_CSA_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            // Same pattern for the CSA swing zone on top-level components.
            Visibility visibility = Visibility.Hidden;

            if (button.IsChecked == true)
            {
                visibility = Visibility.Visible;
            }

            foreach (UIElement uiElement in this.DesignPanel.Children)
            {
                Component2D comp = uiElement as Component2D;

                if (comp != null)
                {
                    comp.Zone_SWZ_CSAVisibility = visibility;
                }
            }
        }

        #region Navigation Methods / Functions

        public void OutputSitePlanTab_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Integer division of Delta by its absolute value gives its sign: Delta 120 yields 1
            // and zooms in by ZoomFactor, while Delta -240 yields -1 and zooms out by its
            // reciprocal.
            double zoomFactor = (e.Delta / Math.Abs(e.Delta) == 1) ? this.ZoomFactor : (1 / this.ZoomFactor);
            this.Zoom(zoomFactor, e);
        }

        public void ScrollToPanelPositionCentered(Point centerPoint, Point CurrentMousePosition)
        {
            // Scroll offsets are in zoomed pixels, so the panel point is multiplied by the zoom
            // and the mouse's viewport position is subtracted to keep that point under the mouse;
            // e.g. point (400,300), zoom 2, mouse (150,100) gives offsets 650 and 500.
            Scroller.ScrollToHorizontalOffset(centerPoint.X * this.CurrentZoomFactor - CurrentMousePosition.X);
            Scroller.ScrollToVerticalOffset(centerPoint.Y * this.CurrentZoomFactor - CurrentMousePosition.Y);
        }

        public void ScrollToPanelPositionCentered(Point centerPoint)
        {
            // Same as the mouse overload but centred in the viewport; e.g. point (400,300), zoom
            // 2, viewport 800×600 gives offsets 400 and 300.
            Scroller.ScrollToHorizontalOffset(centerPoint.X * this.CurrentZoomFactor - (Scroller.ViewportWidth / 2));
            Scroller.ScrollToVerticalOffset(centerPoint.Y * this.CurrentZoomFactor - (Scroller.ViewportHeight / 2));
        }

        public void Zoom(double factor)
        {
            // Before the scroller exists there is nothing to scale, so the call does nothing.
            if (Scroller != null)
            {

                // Get the current center point, the viewport relative to the panel
                Point centerPoint = Scroller.TranslatePoint(new Point(Scroller.ViewportWidth / 2, Scroller.ViewportHeight / 2), DesignPanel);
                // The existing transform matrix is reused so the new scale builds on the current
                // one; CurrentZoomFactor must stay equal to this matrix's scale for the clamps
                // below to hold.
                Matrix scaleMat = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

                // Limit the amount of zoom, if we are already as zoomed out or in as possible
                if (this.CurrentZoomFactor * factor > this.MaxZoomFactor)
                    factor = this.MaxZoomFactor / this.CurrentZoomFactor;

                // Clamp example: at zoom 4 with max 5, a factor of 1.5 would give 6, so it is cut
                // to 1.25 and the zoom lands on exactly 5.
                if (this.CurrentZoomFactor * factor < this.MinZoomFactor)
                    factor = this.MinZoomFactor / this.CurrentZoomFactor;

                // Scale the panel by the requested factor
                scaleMat.Scale(factor, factor);
                ((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(scaleMat);
                // The panel centre was captured before scaling, so scrolling to it after the new
                // transform keeps the same spot in the middle of the view.
                this.CurrentZoomFactor *= factor;

                this.ScrollToPanelPositionCentered(centerPoint);
            }
        }

        public void ZoomWindow(Point upperLeft, Point lowerRight)
        {
            double clientWidth = lowerRight.X - upperLeft.X;
            double clientHeight = lowerRight.Y - upperLeft.Y;
            // Both factors start at 1, so with ZoomFactor above 1 this method only zooms in or
            // stays put; e.g. ZoomFactor 2, zoom 1, width 100, viewport 500: the loop passes at
            // 200 and 400, stops at 800, and possibleZoomX is 4.
            double possibleZoomX = 1.0;
            double possibleZoomY = 1.0;

            // Each pass multiplies by ZoomFactor while the next zoomed width still fits the viewport.
            // The result is therefore the last step that fits, and Zoom's clamp then caps it at
            // MaxZoomFactor.
            for (double zoom = this.CurrentZoomFactor; (clientWidth * zoom * ZoomFactor) < Scroller.ViewportWidth && zoom < this.MaxZoomFactor; zoom = zoom * ZoomFactor)
            {
                possibleZoomX = possibleZoomX * ZoomFactor;
            }

            for (double zoom = this.CurrentZoomFactor; (clientHeight * zoom * ZoomFactor) < Scroller.ViewportHeight && zoom < this.MaxZoomFactor; zoom = zoom * ZoomFactor)
            {
                possibleZoomY = possibleZoomY * ZoomFactor;
            }

            // The smaller factor is used so both the width and the height fit in the viewport.
            Zoom(Math.Min(possibleZoomX, possibleZoomY));

            // Scroll to the centerpoint .. this is assuming we are looking at the scroller's center
            Scroller.ScrollToHorizontalOffset(((upperLeft.X + clientWidth / 2) * this.CurrentZoomFactor) - (Scroller.ViewportWidth / 2));
            Scroller.ScrollToVerticalOffset(((upperLeft.Y + clientHeight / 2) * this.CurrentZoomFactor) - (Scroller.ViewportHeight / 2));
        }
        #endregion

        /// <summary>
        /// Method to increase/decrease the height of the currently selected components
        /// </summary>
        /// <param name="increment">Integer value to adjust the currently selected components</param>
        public void AdjustSelectedComponentsHeightByIncrement(Int32 increment)
        {
            // Passes the increment straight to the design panel, which acts on its own selection.
            this.DesignPanel.AdjustSelectedComponentsHeightByIncrement(increment);
        }

        /// <summary>
        /// Get the degrees that the user wants to rotate the components by during rotations.
        /// </summary>
        private void btnRotationDegrees_Click(Object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 needs the RotationDegrees text to be a whole number, or it throws
            // before the window opens.
            RotationDegreesWindow rotationDegreesWin = new RotationDegreesWindow(100, 300, this._kcdType, Convert.ToInt32(RotationDegrees.Text));
            rotationDegreesWin.ShowDialog();
            // The result is stored both in the field used by the Rotate methods and in the text
            // box that the rotate commands read, so the two paths use the same angle; it is taken
            // whatever way the dialog closed.
            this._rotationDegrees = rotationDegreesWin.Result;
            RotationDegrees.Text = rotationDegreesWin.Result.ToString();
        }
        /// <summary>
        /// Rotate the selected components clockwise and display their new locations
        /// </summary>
        public void RotateComponentsClockwise()
        {
            // Clockwise uses the positive stored angle and counter-clockwise the negated one, both
            // applied to the design panel's current selection.
            this.DesignPanel.RotateSelectedComponents(this._rotationDegrees, this.DesignPanel.SelectedComponent2DList);
        }
        /// <summary>
        /// Rotate the selected components counter-clockwise and display their new locations
        /// </summary>
        public void RotateComponentsCounterClockwise()
        {
            this.DesignPanel.RotateSelectedComponents((-1 * this._rotationDegrees), this.DesignPanel.SelectedComponent2DList);
        }
        /// <summary>
        /// Method to rotate the components by passed in value and display that rotation 
        /// </summary>
        /// <param name="degrees">Value by which to rotate the current components</param>
        public void RotateComponents(Double degrees)
        {
            this.DesignPanel.RotateSelectedComponents(degrees, this.DesignPanel.SelectedComponent2DList);
        }
        #region  Initialization Methods / Functions
        /// <summary>
        /// Update the design tab header given the text.
        /// </summary>
        /// <param name="headerText">The header text.</param>
        private void UpdateDesignTabHeader(String headerText)
        {
            // A new TextBlock replaces the editor at index 0, and the right-click handler is
            // attached again so the header can be renamed later.
            TextBlock tb = new TextBlock();
            tb.Text = headerText;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.MouseRightButtonDown += new MouseButtonEventHandler(headerTextBlock_MouseRightButtonDown);
            ((StackPanel)this.Header).Children.RemoveAt(0);
            ((StackPanel)this.Header).Children.Insert(0, tb);
        }

        private void TabItem_MouseMove(object sender, MouseEventArgs e)
        {
            // GetPosition relative to the design panel gives unzoomed panel coordinates;
            // Math.Round rounds halves to even, so 12.5 shows as 12 and 13.5 as 14.
            Point mousePoint = e.GetPosition(this.DesignPanel);
            Double x = Math.Round(mousePoint.X, 0);
            Double y = Math.Round(mousePoint.Y, 0);
            XPos.Content = x;
            YPos.Content = y;
        }
        /// <summary>
        /// Method to toggle display of the design panel between the 2D view
        /// and the 3D view of the site plan layout
        /// </summary>
        private void Button_Show3D(Object sender, RoutedEventArgs e)
        {
            // Toggle display dependent on current values
            if (this.viewport3DHostingGrid.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.viewport3DHostingGrid.Visibility = System.Windows.Visibility.Visible;
                this.DesignPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (this.viewport3DHostingGrid.Visibility == System.Windows.Visibility.Visible)
            {
                this.viewport3DHostingGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.DesignPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Method to rotate selected components to the left
        /// </summary>
        private void CommandRotateLeft()
        {
            // The angle is read from the text box on each command, and the whole-number value is
            // negated for a left turn.
            Int32 rotationDegrees = Convert.ToInt32(RotationDegrees.Text);

            // Only rotate when components are selected
            if(this.IsComponentSelected)
                this.RotateComponents(-rotationDegrees);
        }
        /// <summary>
        /// Method to rotate selected components to the right
        /// </summary>
        private void CommandRotateRight()
        {
            // The right turn uses the same text box value unnegated.
            Int32 rotationDegrees = Convert.ToInt32(RotationDegrees.Text);

            // Only rotate when components are selected
            if (this.IsComponentSelected)
                this.RotateComponents(rotationDegrees);
        }

        private void SetGUIDEVisibility(Visibility visibility)
        {
            // Only components nested one level inside a top-level component's Canvas content are
            // collected; the top-level components themselves are not changed.
            List<Component2D> comps = new List<Component2D>();

            foreach (UIElement uiElement in DesignPanel.Children)
            {
                if (uiElement is Component2D)
                {
                    Component2D FirstUiElement = uiElement as Component2D;
                    Canvas Content = FirstUiElement.Content as Canvas;
                    foreach (UIElement SecondUiElement in Content.Children)
                    {
                        if (SecondUiElement is Component2D) comps.Add(SecondUiElement as Component2D);
                    }
                }
            }

            // All nested components get the same visibility value, whatever state each had before.
            foreach (Component2D c in comps)
            {
                c.GUIDE_Visibility = visibility;
            }
        }

        private void ToggleGUIDES()
        {
            List<Component2D> comps = new List<Component2D>();

            foreach (UIElement uiElement in DesignPanel.Children)
            {
                if (uiElement is Component2D)
                {
                    Component2D FirstUiElement = uiElement as Component2D;
                    Canvas Content = FirstUiElement.Content as Canvas;
                    // A top-level component whose content is not a Canvas is skipped.
                    if (Content == null) continue;
                    foreach (UIElement SecondUiElement in Content.Children)
                    {
                        if (SecondUiElement is Component2D) comps.Add(SecondUiElement as Component2D);
                    }
                }
            }

            // Each nested component flips on its own, so mixed states stay mixed; Collapsed is
            // neither Hidden nor Visible and is left as it is.
            foreach (Component2D c in comps)
            {
                if (c.GUIDE_Visibility == Visibility.Hidden) c.GUIDE_Visibility = Visibility.Visible;
                else if (c.GUIDE_Visibility == Visibility.Visible) c.GUIDE_Visibility = Visibility.Hidden;
            }
        }

        private void ToggleGuidesBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleGUIDES();
        }

        private void ToggleMarkings()
        {
            // A list of pairs is used rather than a dictionary, so keys may repeat.
            List<KeyValuePair<Point, Component2D>> pntDict = new List<KeyValuePair<Point, Component2D>>();

            foreach (UIElement uiElement in DesignPanel.Children)
            {
                if (uiElement is Component2D)
                {
                    Component2D FirstUiElement = uiElement as Component2D;
                    Canvas Content = FirstUiElement.Content as Canvas;

                    // Create insertion point crosshairs on graphics for all components
                    if (Content != null && this._ShowInsertionPoints)
                    {
                        Line lineHorizontal = new Line();
                        lineHorizontal.Stroke = Brushes.Red;
                        lineHorizontal.StrokeThickness = .5;
                        lineHorizontal.X1 = FirstUiElement.InsertionPoint.X - 10;
                        lineHorizontal.Y1 = FirstUiElement.InsertionPoint.Y;
                        lineHorizontal.X2 = FirstUiElement.InsertionPoint.X + 10;
                        lineHorizontal.Y2 = FirstUiElement.InsertionPoint.Y;
                        // The "TEMP" tag and the InsertionPointLines list both mark these lines as
                        // added by this method; this call itself does not remove any earlier
                        // lines.
                        lineHorizontal.Tag = "TEMP";
                        lineHorizontal.Opacity = 1;
                        
                        Content.Children.Add(lineHorizontal);
                        this.InsertionPointLines.Add(lineHorizontal);

                        Line lineVertical = new Line();
                        lineVertical.Stroke = Brushes.Red;
                        lineVertical.StrokeThickness = .5;
                        lineVertical.X1 = FirstUiElement.InsertionPoint.X;
                        lineVertical.Y1 = FirstUiElement.InsertionPoint.Y -10;
                        lineVertical.X2 = FirstUiElement.InsertionPoint.X;
                        lineVertical.Y2 = FirstUiElement.InsertionPoint.Y + 10;
                        lineVertical.Tag = "TEMP";
                        lineVertical.Opacity = 1;

                        Content.Children.Add(lineVertical);
                        this.InsertionPointLines.Add(lineVertical);

                    }
                    if (Content == null) continue;
                    // These Line objects are not Component2D, so the loop below does not pick them
                    // up.
                    foreach (UIElement SecondUiElement in Content.Children)
                    {
                        // The key is the parent's CanvasTopLeft; a list keeps every nested
                        // component, also several under the same parent or at the same corner.
                        if (SecondUiElement is Component2D) pntDict.Add(new KeyValuePair<Point, Component2D>(FirstUiElement.CanvasTopLeft, SecondUiElement as Component2D));
                    }
                }
            }

            // The markings button's checked state, not the earlier visibility of the markings,
            // decides whether all markings are shown or removed.
            if (this.ToggleMarkingsBtn.IsChecked == true)
            {
                ShowAllMarkings(pntDict);
            }
            else
            {
                RemoveAllMarkings(pntDict);
            }
        }
        private void TogglePostHeightMarkings()
        {
            List<Component2D> comps = new List<Component2D>();

            foreach (UIElement uiElement in DesignPanel.Children)
            {
                if (uiElement is Component2D)
                {
                    Component2D FirstUiElement = uiElement as Component2D;
                    Canvas Content = FirstUiElement.Content as Canvas;
                    // Unlike ToggleGUIDES, there is no check that Content is a Canvas before its
                    // children are read.
                    foreach (UIElement SecondUiElement in Content.Children)
                    {
                        if (SecondUiElement is Component2D) comps.Add(SecondUiElement as Component2D);
                    }
                }
            }

            // The post-height button's checked state decides between creating markers and removing
            // them for the collected nested components.
            if (this.TogglePostHeightBtn.IsChecked == true)
            {
                CreatePostHeightMarkers(comps);
            }
            else
            {
                RemoveAllPostHeightMarkers(comps);
            }
        }

        #endregion
    }
}
