/*
 * Moves the Design tab's 3D viewport into a separate topmost window with its own bottom toolbar,
 * captures that viewport to a System.Drawing bitmap, and offers static helpers that resize and
 * layer bitmaps. CaptureViewport3D detaches the viewport and its transparent pass-through label
 * from the tab's hosting grid. It rebuilds them in a two-row grid above a row of toolbar buttons,
 * moves the selection handlers over and stores the window in Viewport3DPopupWindow.
 * CaptureViewport3DImage can switch the ground to transparent for the export and then puts the
 * saved ground color back, so those two steps must stay paired around the export. ResizeImage and
 * both Combine overloads take bitmaps as input and build a new Bitmap on each call.
 * AllowUIToUpdate runs queued render work before it returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using GraphicsHelper;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.Controls;
using System.Windows.Documents;
using StringHelper;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// 2020 - Updated / Copied for new "View" features: Tab <-> Popup with 2D <-> 3D views
        /// 
        /// Does NOT include the buttons in the Control Panel on the Design Tab!!
        /// 
        /// Creates a pop-up window containing a copy of the 3D view of the "Design" tab.
        /// Should be synchronized to the current "camera perspective" and "selection" in the "Design" tab.
        /// Uses standard WPF window object to display window,
        /// which is set to "Topmost", can be "maximized," and supports drag "resizing".
        /// User can click to select components in this window too.
        /// </summary>
        public Window CaptureViewport3D(DesignTab dt, double width, double height)
        {
            // NaN is WPF's value for automatic size, so ButtonStack on this tab sizes to its
            // content instead of keeping a fixed width.
            ButtonStack.Width = Double.NaN;

            System.Windows.Media.Brush myBrush = Converter.Convert_Color_To_SolidColorBrush(
                dt.MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground);

            var red = dt.MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.R;
            var green = dt.MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.G;
            var blue = dt.MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.B;

            // Lightens the configured 3D background by 20 per channel for the pop-up. Red gets the
            // +20 only when red, green and blue all stay at or under 255 after adding it. For
            // example, a background of (30, 30, 30) becomes (50, 50, 50), while a red of 250 stays
            // 250. Convert.ToByte cannot overflow on this line because the sum is used only when
            // it is at most 255.
            byte r = (Convert.ToByte(((red + 20) <= 255 && (green + 20) <= 255 && (blue + 20) <= 255) ? red + 20 : red));
            byte gr = (Convert.ToByte(((green + 20) <= 255 && (green + 20) <= 255 && (blue + 20) <= 255) ? green + 20 : green));
            byte b = (Convert.ToByte(((blue + 20) <= 255 && (green + 20) <= 255 && (blue + 20) <= 255) ? blue + 20 : blue));

            // The lightened color replaces the brush built above, so the window and the grid both
            // get the lighter shade.
            System.Windows.Media.Color grayscale = System.Windows.Media.Color.FromRgb(r, gr, b);
            myBrush = new SolidColorBrush(grayscale);

            // A width or height of 0 means no size was requested: the window then opens maximized,
            // with 1920 or 1080 as its restore size. Otherwise the height gets 90 extra, room for
            // the 52-pixel toolbar row under a viewport sized to exactly height. MinWidth 695 and
            // MinHeight 310 are the smallest size a drag-resize can reach.
            Window wnd = new Window
            {
                Width = width == 0 ? 1920 : width,
                MinWidth = 695,
                Height = height == 0 ? 1080 : height + 90,
                MinHeight = 310,
                WindowState = width == 0 || height == 0 ? WindowState.Maximized : WindowState.Normal,
                Background = myBrush,
                Topmost = true,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            // StateChanged is attached before the try block, so it stays hooked even if building
            // the content fails.
            wnd.StateChanged += dt.Viewport3DWindow_StateChanged;
            try
            {
                // Closing is routed to the DesignTab passed in, not to this instance.
                wnd.Closing += dt.Viewport3DWindow_Closing;

                // The selection handlers are taken off here and attached again further down. A
                // selection event therefore raises each handler once instead of stacking a second
                // subscription.
                dt._quavivanViewport3D.ComponentSelected -= dt._quavivanViewport3D_ComponentSelected;
                dt._quavivanViewport3D.ComponentDeselected -= dt._quavivanViewport3D_ComponentDeselected;
                // A WPF element can have only one parent panel. The viewport must leave the tab's
                // hosting grid before the pop-up grid can take it as a child; adding it while it
                // is still attached throws InvalidOperationException.
                viewport3DHostingGrid.Children.Remove(dt._quavivanViewport3D);

                // The tab's pass-through label is dropped together with its mouse handler; a new
                // transparent label is built for the pop-up instead of moving this one.
                dt.PassthroughLabel.MouseDown -= dt.PassthroughViewport_MouseDown;
                dt.viewport3DHostingGrid.Children.Remove(dt.PassthroughLabel);

                Grid g = new Grid
                {
                    Background = myBrush,
                    Margin = new Thickness(0)
                };

                // Row 0 sizes to its content, which is the viewport and the overlay label; row 1
                // is fixed at 52 pixels for the toolbar.
                RowDefinition row1 = new RowDefinition { Height = GridLength.Auto };
                RowDefinition row2 = new RowDefinition { Height = new GridLength(52) };
                g.RowDefinitions.Add(row1);
                g.RowDefinitions.Add(row2);

                // The toolbar is horizontal and centered, and it takes the same width that was
                // requested for the viewport.
                StackPanel sp1 = new StackPanel
                {
                    Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                    Width = width,
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    Margin = new Thickness(0, 0, 0, 0),
                    Visibility = Visibility.Visible
                };

                // Insert buttons into the popup window's bottom toolbar...

                // Update Colors Button
                Button updateColorsButton = new Button
                {
                    Template = (ControlTemplate)FindResource("ReColorTemplate"),
                    Margin = new Thickness(20, 0, 0, 0), // 20 doesn't go over to edge of toolbar
                    ToolTip = "Update Colors"
                };
                updateColorsButton.Click += UpdateColorsBtn_Click;
                // Every button below is added in turn to this one horizontal panel, so the order
                // of the code is the left-to-right order on screen.
                sp1.Children.Add(updateColorsButton);

                // Zoom To Extents Button
                Button zoomToExtentsButton = new Button
                {
                    Style = (Style)FindResource("ZoomExtPolyBtn"),
                    Margin = new Thickness(2),
                    FontWeight = FontWeights.DemiBold,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    ToolTip = "Zoom to Extents",
                    Tag = this
                };
                // Tag carries this DesignTab, where the Click handler can read it from the sender.
                zoomToExtentsButton.Click += this.ZoomToExtents_Click;
                sp1.Children.Add(zoomToExtentsButton);

                // Zoom In / Zoom Out Buttons

                StackPanel zoomButtonStackPanel = new StackPanel
                {
                    Width = 16,
                    Height = 32,
                    Margin = new Thickness(2, 2, 0, 0),
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                // Zoom In Button
                RepeatButton zoomInButton = new RepeatButton
                {
                    Style = (Style)FindResource("TinyPlusPolyRB"),
                    Height = 12,
                    Width = 12,
                    Margin = new Thickness(0, 1, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Zoom In",
                    Tag = this
                };
                // Delay 200 and Interval 15 mean a held button first repeats Click after 200 ms
                // and then every 15 ms, roughly 66 zoom steps per second.
                zoomInButton.Click += this.ZoomIn3DClick;
                zoomButtonStackPanel.Children.Add(zoomInButton);

                // Zoom Out Button
                RepeatButton zoomOutButton = new RepeatButton
                {
                    Style = (Style)FindResource("TinyMinusPolyRB"),
                    Height = 12,
                    Width = 12,
                    Margin = new Thickness(0, 2, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Zoom Out",
                    Tag = this
                };
                zoomOutButton.Click += this.ZoomOut3DClick;
                zoomButtonStackPanel.Children.Add(zoomOutButton);

                sp1.Children.Add(zoomButtonStackPanel);

                // Rotate Camera Left/Right Buttons

                // Rotate Camera Left Button
                RepeatButton rotateCameraLeftButton = new RepeatButton
                {
                    Style = (Style)FindResource("RotateCounterClockwisePolyRB"),
                    Margin = new Thickness(2),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Rotate camera left",
                    Tag = this
                };
                // Uses the same 200/15 repeat timing as zoom, so holding the button fires the
                // handler about 66 times a second.
                rotateCameraLeftButton.Click += this.RotateCameraLeft_Click;
                sp1.Children.Add(rotateCameraLeftButton);

                // Rotate Camera Right Button
                RepeatButton rotateCameraRightButton = new RepeatButton
                {
                    Style = (Style)FindResource("RotateClockwisePolyRB"),
                    Margin = new Thickness(2),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Rotate camera right",
                    Tag = this
                };
                rotateCameraRightButton.Click += this.RotateCameraRight_Click;
                sp1.Children.Add(rotateCameraRightButton);

                // Move Camera Up/Down Buttons
                // Move Camera Up Button
                RepeatButton cameraUpBtn = new RepeatButton
                {
                    Style = (Style)FindResource("CameraUpPolyRB"),
                    Margin = new Thickness(2),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 240,
                    Interval = 30,
                    ToolTip = "Move camera up",
                    Tag = this
                };
                // The camera up and down buttons repeat more slowly: first after 240 ms, then
                // every 30 ms, about 33 clicks per second while held.
                cameraUpBtn.Click += this.CameraUpBtn_Click;
                sp1.Children.Add(cameraUpBtn);

                // Move Camera Down Button
                RepeatButton cameraDownBtn = new RepeatButton
                {
                    Style = (Style)FindResource("CameraDownPolyRB"),
                    Margin = new Thickness(2),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 240,
                    Interval = 30,
                    ToolTip = "Move camera down",
                    Tag = this
                };
                cameraDownBtn.Click += this.CameraDownBtn_Click;
                sp1.Children.Add(cameraDownBtn);

                // Seperator
                Button seperatorButton = new Button
                {
                    Template = (ControlTemplate)FindResource("ToolbarSeperatorTemplate"),
                    Margin = new Thickness(2)
                };
                // Separators are buttons with a separator template and no Click handler; they
                // serve as visual dividers in the row.
                sp1.Children.Add(seperatorButton);

                // Modify Comp Height Buttons

                // Modify Comp Height Button
                Button modifyCompHeightButton = new Button
                {
                    Style = (Style)FindResource("ModifyCompHeightPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "Modify selected component height"
                };
                // Unlike the camera buttons, the component buttons get no Tag.
                modifyCompHeightButton.Click += new RoutedEventHandler(BtnModifyCompHeight_Click);
                sp1.Children.Add(modifyCompHeightButton);

                // Raise / Lower Component Buttons

                // Panel to hold Raise / Lower Comp Buttons
                StackPanel raiseLowerButtonStackPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 16,
                    Height = 32
                };

                // Raise Component Button
                RepeatButton raiseCompBtn = new RepeatButton
                {
                    Template = (ControlTemplate)FindResource("Plus12x12Template"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Raise Component",
                    Margin = new Thickness(0, 3, 0, 0),
                    Height = 12,
                    Width = 12,
                };
                // Raise and lower use the same layout as zoom: two 12x12 repeat buttons in a 16x32
                // vertical panel, repeating every 15 ms after a 200 ms hold.
                raiseCompBtn.Click += new RoutedEventHandler(BtnRaiseComponent_Click);
                raiseLowerButtonStackPanel.Children.Add(raiseCompBtn);

                // Lower Component Button
                RepeatButton lowerCompBtn = new RepeatButton
                {
                    Template = (ControlTemplate)FindResource("Minus12x12Template"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Lower Component",
                    Margin = new Thickness(0, 2, 0, 0),
                    Height = 12,
                    Width = 12,
                };
                lowerCompBtn.Click += new RoutedEventHandler(BtnLowerComponent_Click);
                raiseLowerButtonStackPanel.Children.Add(lowerCompBtn);
                sp1.Children.Add(raiseLowerButtonStackPanel);

                // Rotate Component Left / Right Buttons

                // Rotate Comp Left Button
                Button rotateCompLeftButton = new Button
                {
                    Style = (Style)FindResource("RotateComponentLeftPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "Rotate Selected Component Counterclockwise"
                };
                rotateCompLeftButton.Click += new RoutedEventHandler(BtnRotateCompLeft_Click);
                sp1.Children.Add(rotateCompLeftButton);

                // Rotate Comp Right Button
                Button rotateCompRightButton = new Button
                {
                    Style = (Style)FindResource("RotateComponentRightPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "Rotate Selected Component Clockwise"
                };
                rotateCompRightButton.Click += new RoutedEventHandler(BtnRotateCompRight_Click);
                sp1.Children.Add(rotateCompRightButton);

                // Delete Component Button
                Button deleteCompButton = new Button
                {
                    Style = (Style)FindResource("DeleteComponentPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "Deleted Selected Component(s)"
                };
                deleteCompButton.Click += new RoutedEventHandler(BtnDeleteSelectedComponent_Click);
                sp1.Children.Add(deleteCompButton);

                // Seperator
                Button seperator1Button = new Button
                {
                    Template = (ControlTemplate)FindResource("ToolbarSeperatorTemplate"),
                    Margin = new Thickness(2)
                };
                sp1.Children.Add(seperator1Button);

                // Cut Post Button
                Button cutPostButton = new Button
                {
                    Style = (Style)FindResource("CutPostPolyBtn"),
                    Margin = new Thickness(0, 2, 2, 2),
                    ToolTip = "Cut Selected Posts"
                };
                cutPostButton.Click += BtnCutPosts_Click;
                sp1.Children.Add(cutPostButton);

                // Modify Post Button
                Button modifyPostButton = new Button
                {
                    Style = (Style)FindResource("ModifyPostHeightPolyBtn"),
                    Margin = new Thickness(0, 2, 2, 2),
                    ToolTip = "Modify Post Size",

                };
                modifyPostButton.Click += BtnModifyPostSize_Click;
                sp1.Children.Add(modifyPostButton);

                // Dual Arrow Buttons to Inc/Dec Post Size
                StackPanel postSizeChangeStackPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 2, 0, 0),
                    Width = 16,
                    Height = 32
                };

                // Increase Post Size Button
                RepeatButton increasePostSizeBtn = new RepeatButton
                {
                    Style = (Style)FindResource("TinyPlusPolyRB"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Increase Post Size",
                    Margin = new Thickness(0, 2, 0, 0),
                    Height = 12,
                    Width = 12,
                };
                // Same 200/15 repeat timing, so a held button keeps firing its post-size handler
                // until it is released.
                increasePostSizeBtn.Click += BtnIncreasePostSize_Click;
                postSizeChangeStackPanel.Children.Add(increasePostSizeBtn);

                // Decrease Post Size Button
                RepeatButton decreasePostSizeBtn = new RepeatButton
                {
                    Style = (Style)FindResource("TinyMinusPolyRB"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Delay = 200,
                    Interval = 15,
                    ToolTip = "Decrease Post Size",
                    Margin = new Thickness(0, 2, 0, 0),
                    Height = 12,
                    Width = 12,
                };
                decreasePostSizeBtn.Click += BtnDecreasePostSize_Click;
                postSizeChangeStackPanel.Children.Add(decreasePostSizeBtn);
                sp1.Children.Add(postSizeChangeStackPanel);

                // Seperator
                Button seperator2Button = new Button
                {
                    Template = (ControlTemplate)FindResource("ToolbarSeperatorTemplate"),
                    Margin = new Thickness(2)
                };
                sp1.Children.Add(seperator2Button);

                // View Manager Button
                Button viewManagerBtn = new Button
                {
                    Style = (Style)FindResource("EditCameraPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "View Manager"
                };
                viewManagerBtn.Click += new RoutedEventHandler(BtnViewManager);
                sp1.Children.Add(viewManagerBtn);

                // Save View Button
                Button saveViewBtn = new Button
                {
                    Style = (Style)FindResource("SaveCameraPolyBtn"),
                    Margin = new Thickness(2),
                    ToolTip = "Save View"
                };
                saveViewBtn.Click += new RoutedEventHandler(Btn_SaveCurrentViewClick);
                sp1.Children.Add(saveViewBtn);

                // Options Menu to view each saved view
                ComboBox optionsComboBox = new ComboBox
                {
                    DisplayMemberPath = "Name",
                    Style = (Style)FindResource("ViewsUpComboBoxStyle")
                };

                optionsComboBox.ItemsSource = null;
                // Nulling ItemsSource first and then assigning _viewList binds the combo box to
                // the saved views list; DisplayMemberPath makes each entry show its Name property.
                optionsComboBox.ItemsSource = _viewList;

                optionsComboBox.SelectionChanged += new SelectionChangedEventHandler(Viewport3DWindow_SelectedViewChanged);
                sp1.Children.Add(optionsComboBox);
                //End of views

                dt._quavivanViewport3D.Tag = dt._quavivanViewport3D.CameraDistance;

                // The viewport gets the requested size; the window's extra 90 pixels in height
                // leave room for the toolbar row below it.
                dt._quavivanViewport3D.Width = width;
                dt._quavivanViewport3D.Height = height;

                // Row 0 is the Auto row, so the top area of the grid grows to the viewport's
                // height.
                Grid.SetRow(dt._quavivanViewport3D, 0);
                g.Children.Add(dt._quavivanViewport3D);

                // A transparent background, unlike a null one, makes the label hit-testable, so it
                // can catch mouse presses. It has no row set and therefore shares row 0 with the
                // viewport. Because it is added later, it is drawn over the viewport and gets the
                // press first.
                Label l = new Label
                {
                    Background = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent,
                };
                l.MouseDown += PassthroughViewport_MouseDown;
                g.Children.Add(l);

                // Selection events now go to this instance's handlers while the viewport sits in
                // the pop-up.
                dt._quavivanViewport3D.ComponentSelected += _quavivanViewport3D_ComponentSelected;
                dt._quavivanViewport3D.ComponentDeselected += _quavivanViewport3D_ComponentDeselected;


                // Each selected 2D component's ID is used to find the matching 3D component, which
                // is then passed to BoxModel on the moved viewport; null entries in the selection
                // list are skipped.
                foreach (var component2D in dt.DesignPanel.SelectedComponent2DList)
                {

                    if (component2D != null)
                    {
                        var component3D = DesignTabFunctions.GetComponent3DFromID(dt, component2D.ID);
                        dt._quavivanViewport3D.BoxModel(component3D);
                    }
                }

                // The toolbar goes in the fixed 52-pixel bottom row.
                Grid.SetRow(sp1, 1);
                g.Children.Add(sp1);

                // The grid's Tag holds the source DesignTab.
                g.Tag = dt;
                wnd.Content = g;

                // The window's Tag holds the grid, toolbar, width and height at indexes 0 to 3.
                // Code that reads these back by position depends on this order, and the width and
                // height are boxed doubles.
                wnd.Tag = new List<object> { g, sp1, width, height };

                // The handlers are attached before Show, so the first size and mouse events after
                // opening reach them.
                wnd.SizeChanged += Viewport3DWindow_SizeChanged;
                wnd.MouseEnter += Viewport3DWindow_MouseEnter;
                wnd.MouseLeave += Viewport3DWindow_MouseLeave;
                wnd.MouseWheel += Viewport3DWindow_MouseWheel;
                // Show is non-modal, so this method returns while the window stays open.
                wnd.Show();
            }
            catch (Exception error)
            {
                // Any failure while building is only written to the console. The window is still
                // stored and returned below, and if the failure came before Show, this method does
                // not show it.
                Console.WriteLine(error.Message);
            }

            // Viewport3DPopupWindow is set on this instance, which need not be the dt that was
            // passed in.
            Viewport3DPopupWindow = wnd;
            return wnd;
        }

        /// <summary>
        /// Captures an image from the 3D viewport via BitMap exporter
        /// </summary>
        /// <param name="TranspGround"> Whether or not the viewport's ground should be transparent</param>
        /// <param name="quality">Oversampling Multiplier</param>
        /// <returns>Bitmaps corresponding to the image captured from the 3D viewport</returns>
        public System.Drawing.Image CaptureViewport3DImage(DesignTab dt, bool TranspGround , int quality)
        {
            // Saved first because the transparent capture overwrites the ground color, which has
            // to be put back after the export.
            System.Windows.Media.Color GroundColorBeforeCapture = dt.GroundColor; //use GroundColor to restore the color after transp ground

            System.Drawing.Image viewportCapture = null;
            //If we want to capture a screenshot with the ground transparent, we have to make the ground transparent in the viewport
            if (TranspGround)
            {
                // The ground plane in ViewPort3d and the related ground elements are both set to
                // transparent, and both are restored the same way below.
                System.Windows.Media.Color ColorTransp = System.Windows.Media.Colors.Transparent;
                dt.ViewPort3d.ColorGroundPlane(ColorTransp);
                DesignTabFunctions.UpdateGroundColorElements(dt, ColorTransp);
            }

            //Captures screenshot of Viewport Renders a screenshot then copies it into a Bitmap Image (viewportbitmap) due to WPF bitmap-specific properties
            #region HelixToolkit Bitmap Exporting
            BitmapExporter converter = new BitmapExporter(); // we need to get a bitmap out of the viewport - convert viewport3D to a bitmap
            converter.Format = BitmapExporter.OutputFormat.Png; 
            converter.Background = System.Windows.Media.Brushes.White;
            // quality is passed straight through as the exporter's oversampling multiplier.
            converter.OversamplingMultiplier = quality;
            MemoryStream memoryStream = new MemoryStream();
            // The using block closes the stream after export. MemoryStream.ToArray still returns
            // the bytes of a closed stream, which is what lets the decode step below read them.
            using (MemoryStream stream = memoryStream) //Render current Viewport 3D to memory stream 
            {                    
                converter.Export(dt._quavivanViewport3D, stream); // memory stream will be filled with the capture
            }

            // Decoding the PNG bytes into a BitmapImage gives the pixel dimensions and raw pixel
            // access through CopyPixels.
            var viewportImage = new System.Windows.Media.Imaging.BitmapImage(); // switching to a bitmapimage to take advantage of native wpf descriptions
            viewportImage.BeginInit();
            viewportImage.StreamSource = new MemoryStream(memoryStream.ToArray()); //loading via a memory stream
            viewportImage.EndInit();

            // The stride assumes 4 bytes per pixel with no row padding. For example, an 800x600
            // capture gives a stride of 3200 and a buffer of 1,920,000 bytes.
            var stride = viewportImage.PixelWidth * 4; //allocating memory to store our viewport's image once it's inputted as a bitmapimage
            var pixels = new byte[stride * viewportImage.PixelHeight];
            viewportImage.CopyPixels(pixels, stride, 0);
            // Format32bppArgb also uses 4 bytes per pixel, and at that size its rows need no
            // padding, so the Bitmap's row layout matches the buffer and one copy of the whole
            // array fills it.
            var viewportbitmap = new Bitmap(viewportImage.PixelWidth, viewportImage.PixelHeight,
                              System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // LockBits exposes the Bitmap's pixel memory through Scan0; UnlockBits must follow the
            // copy before the Bitmap can be used again.
            var data = viewportbitmap.LockBits( // locking all pixel data into our bitmap
              new System.Drawing.Rectangle(0, 0, viewportbitmap.Width, viewportbitmap.Height),
              System.Drawing.Imaging.ImageLockMode.WriteOnly,
              viewportbitmap.PixelFormat);
            Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            viewportbitmap.UnlockBits(data); // bitmap has been created properly
            #endregion

            //Return final bitmap
            viewportCapture = viewportbitmap;

            //Restoring the viewport ground to it's original color
            if (TranspGround)
            {
                // Puts back the color saved before the capture, in the same two places where it
                // was cleared.
                dt.ViewPort3d.ColorGroundPlane(GroundColorBeforeCapture);
                DesignTabFunctions.UpdateGroundColorElements(dt, GroundColorBeforeCapture);
            }

            // Each call returns a new Bitmap, which the caller then owns and disposes.
            return viewportCapture;
        }

        #region Resize, Combine & Crop Methods
        /// <summary>
        /// Resizes an image using the given quality setting (1-3)
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height, int quality)
        {
            // The output is exactly width by height pixels whatever the source's aspect ratio, so
            // a ratio that does not match stretches the image.
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // Out-of-range quality is clamped instead of rejected: 0 becomes 1 and 5 becomes 3, so
            // the switch below always finds a case.
            if (quality < 1 || quality > 3)
            {
                if(quality < 1)
                    quality = 1;
                if(quality > 3)
                    quality = 3;
            }

            // Copies the source's DPI so the resized image reports the same resolution.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // All three cases draw the whole source, in pixels, into destRect; they differ
                // only in the Graphics settings.
                switch (quality)
                {
                    //https://stackoverflow.com/questions/17768748/which-is-the-correct-way-to-use-graphics-smoothingmode-highspeed-and-graphicsm
                    //Places based on what quality option setting was chosen (quality options fall between case 1-3, 1 most performant) 
                    //Note: Quality setting is based on Compositing Mode, Compositing Quality, Interpolation Mode, Smoothing Mode & Pixel Offset Mode
                    case 1: //Low quality setting
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy; //deactivates blending, gives max performance
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed; //graphic details are suppressed, gives max performance
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        // A half-pixel offset moves sampling to pixel centers, which keeps the
                        // scaled image from shifting by half a pixel.
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

                        using (var wrapMode = new ImageAttributes())
                        {
                            // TileFlipXY mirrors the image past its edges for sampling. Border
                            // pixels then blend with copies of themselves instead of transparent
                            // black, which avoids a faint halo around the edges.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode); // this is done in an unmanaged way
                        }
                        break;
                    case 2: //Medium quality setting (Interpolation set to HighQualityBicubic, Smoothing Mode refers to Antialiasing)
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (var wrapMode = new ImageAttributes())
                        {
                            // Same edge mirroring as in the low setting.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode); // this is done in an unmanaged way
                        }
                        break;
                    case 3: //High quality setting (Smoothing Mode set to Antialising instead of HighQuality => no visible difference intuitively, antialise works by default with DrawImage())
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (var wrapMode = new ImageAttributes())
                        {
                            // Same edge mirroring as in the other settings.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode); // this is done in an unmanaged way
                        }
                        break;
                }
            }

            // The Graphics is disposed on leaving the using block, and destImage is returned for
            // the caller to own.
            return destImage;
        }

        /// <summary>
        /// Combines multiple .NET Bitmaps
        /// </summary>
        /// <returns>New combined bitmap</returns>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources)
        {
            // The sizes are collected first so the canvas can fit the widest and the tallest
            // source. For example, sources of 800x600 and 400x900 give an 800x900 result.
            List<int> HeightSource = new List<int>();
            List<int> WidthSource = new List<int>();
            foreach (System.Drawing.Bitmap image in sources)
            {
                HeightSource.Add(image.Height);
                WidthSource.Add(image.Width);
            }
            // An empty list makes Max throw InvalidOperationException, so at least one bitmap is
            // needed.
            Bitmap result = new Bitmap(WidthSource.Max(), HeightSource.Max());
            using (Graphics g = Graphics.FromImage(result))
            {
                // Each image is drawn at (0,0) in list order. Later bitmaps cover earlier ones
                // where they overlap, and earlier ones show only where later ones are transparent
                // or smaller.
                foreach (System.Drawing.Bitmap image in sources)
                    g.DrawImage(image, System.Drawing.Point.Empty);
            }
            return result;
        }

        /// <summary>
        /// Combine two bitmaps on a prespecified position
        /// </summary>
        /// <param name="sources">Two bitmaps to be combined according to given point</param>
        /// <param name="points"> Position of second bitmap with respect to the first</param>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources, List<System.Drawing.Point > points)
        {
            // The canvas size comes from the largest sources alone, not from the offsets, so an
            // image placed away from the origin is clipped. For example, an 800x600 base with a
            // 400x300 image at (600, 0) keeps only the left 200 pixels of the second image.
            List<int> HeightSource = new List<int>();
            List<int> WidthSource = new List<int>();
            foreach (System.Drawing.Bitmap image in sources)
            {
                HeightSource.Add(image.Height);
                WidthSource.Add(image.Width);
            }
            Bitmap result = new Bitmap(WidthSource.Max(), HeightSource.Max());
            using (Graphics g = Graphics.FromImage(result))
            {
                // x indexes points in step with sources, so points needs at least as many entries
                // as sources or the indexer throws ArgumentOutOfRangeException; the loop handles
                // any count, not just two.
                int x = 0;
                foreach (System.Drawing.Bitmap image in sources)
                {
                    g.DrawImage(image, points[x]);
                    x++;
                }
            }
            return result;
        }
        #endregion
        /// <summary>
        /// Lets the dispatcher process pending UI rendering
        /// </summary>
        private void AllowUIToUpdate()
        {
            // A nested message loop: PushFrame keeps running dispatcher work until frame.Continue
            // turns false.
            DispatcherFrame frame = new DispatcherFrame();
            // The callback is queued at Render priority. Work already queued at Render or higher
            // priority runs first, and then the callback ends the frame and lets PushFrame return.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
            {
                frame.Continue = false;
                return null;
            }), null);
            // Blocks the caller until that callback has run. It uses the dispatcher of the current
            // thread, so it must be called on the UI thread for that thread's pending rendering to
            // be processed.
            Dispatcher.PushFrame(frame);
        }
    }
}
