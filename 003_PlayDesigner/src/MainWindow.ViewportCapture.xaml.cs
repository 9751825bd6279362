/*
 * Handles the 3D preview and image-size dialogs, several menu commands, and the capture of a
 * Viewport3D into fixed-size images for the main window. The preview window and the sizing buttons
 * find their controls through Tag lists that are read by position. The maximize and restore
 * handlers share the saved window size in VPN_TempWidth and VPN_TempHeight.
 * Get3DMatrixForComponent and GetOutputComponentsFromDesignTab turn plan-view components into
 * scene transforms and into locked, offset copies. The capture methods render the viewport into a
 * RenderTargetBitmap, copy its pixels into a GDI+ bitmap, flatten it onto white, crop it, and
 * resize it to widths chosen by a quality level and, in one method, by a paper size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using Bitmap = System.Drawing.Bitmap;
using BitmapData = System.Drawing.Imaging.BitmapData;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using GridTab = System.Windows.Controls.Grid;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;


namespace PlayDesigner
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
    {
    #region Data Event Region

    /// <summary>
    /// Event handler for the 3D preview window size changed event.
    /// </summary>
    private void Viewport3DPreviewWindow_SizeChanged( Object sender,
                                                      SizeChangedEventArgs e )
    {
        // Only Window senders are handled. The window's Tag must be a List<Object> whose first
        // item is the ScrollViewer to resize.
        if ( sender is Window )
        {
            Window        win    = sender as Window;
            List<Object>  lstTag = win?.Tag as List<Object>;

            if ( lstTag == null )
            {
                return;
            }

            // If the first Tag item is not a ScrollViewer, the cast yields null and the width
            // assignment below throws, because nothing in this handler catches it.
            ScrollViewer scrollViewer = lstTag[0] as ScrollViewer;

            Double width  = Math.Round( win.Width, 0 );
            Double height = Math.Round( win.Height, 0 );

            // The scroll viewer is kept 50 units narrower and 100 units shorter than the rounded
            // window size. For an 800.4 x 600.6 window it becomes 750 x 501, and the title reads
            // "800x601".
            scrollViewer.Width = width - 50.0;
            scrollViewer.Height = height - 100.0;

            win.Title = $"{width}x{height}";
        }
    }

    /// <summary>
    /// Event handler for the 3D preview window state changed event.
    /// </summary>
    private void Viewport3DPreviewWindow_StateChanged( Object sender,
                                                       EventArgs e )
    {
        if ( sender is Window )
        {
            // TransformToDevice.M11 is the number of device pixels per DIP for this main window,
            // so dividing the primary monitor's pixel size by it gives DIPs. At 150 percent
            // scaling, a 1920 x 1080 monitor yields 1280 x 720. The height is divided by the
            // horizontal factor M11 as well.
            Matrix   matrix      = PresentationSource.FromVisual( this ).CompositionTarget.TransformToDevice;
            Double   actualWidth = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width / matrix.M11;
            Double   actualHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height / matrix.M11;
            Window   win          = sender as Window;

            List<Object>  lstTag = win?.Tag as List<Object>;

            if ( lstTag == null )
            {
                return;
            }

            // Maximizing stores the current size in VPN_TempWidth and VPN_TempHeight before
            // overwriting it, and the Normal branch reads those fields back, so this pair of
            // events shares that state. A Minimized state changes nothing.
            if ( win.WindowState == WindowState.Maximized )
            {
                ScrollViewer scrollViewer = lstTag[0] as ScrollViewer;

                VPN_TempWidth = win.Width;
                VPN_TempHeight = win.Height;

                win.Width = actualWidth;
                // The window is set to the whole primary monitor less 30 units of height. The
                // scroll viewer then gets the same 50 and 100 insets used by the size-changed
                // handler.
                win.Height = actualHeight - 30.0;

                Double width  = Math.Round( win.Width, 0 );
                Double height = Math.Round( win.Height, 0 );

                scrollViewer.Width = width - 50.0;
                scrollViewer.Height = height - 100.0;
            }
            else if ( win.WindowState == WindowState.Normal )
            {
                ScrollViewer scrollViewer = lstTag[0] as ScrollViewer;

                // Restoring puts back the size saved by the last maximize. Changing Width and
                // Height here can also raise SizeChanged, which applies the same insets again.
                win.Width = VPN_TempWidth;
                win.Height = VPN_TempHeight;

                Double width  = Math.Round( win.Width, 0 );
                Double height = Math.Round( win.Height, 0 );

                scrollViewer.Width = width - 50.0;
                scrollViewer.Height = height - 100.0;
            }
        }
    }

    /// <summary>
    /// Toggles the controls of the Tag member of the button.
    /// </summary>
    private void ToggleControlsBtn_Click( Object          sender,
                                          RoutedEventArgs e )
    {
        // Any exception, such as a Tag list in the wrong order or a size text without an 'x', is
        // written to the console and the click does nothing further.
        try
        {
            if ( sender is Button )
            {
                Button btn = sender as Button;

                if ( btn.Tag is List<Object> )
                {
                    // The Tag list is read by position: text-box panels, image panels, the size
                    // combo box, then the window.
                    List<Object> lst = btn.Tag as List<Object>;

                    List<StackPanel> lstStackPanels         = lst[0] as List<StackPanel>;
                    List<StackPanel> lstImageStackPanels    = lst[1] as List<StackPanel>;
                    ComboBox         cbxSizes               = lst[2] as ComboBox;
                    Window           win                    = lst[3] as Window;
                    Boolean          boolTextBoxesVisible   = false;

                    // Each panel is flipped on its own, so boolTextBoxesVisible ends up as the new
                    // state of the last panel in the list. With an empty list it stays false and
                    // no extra height is added.
                    foreach ( StackPanel sp in lstStackPanels )
                    {
                        if ( sp.Visibility == Visibility.Visible )
                        {
                            sp.Visibility = Visibility.Collapsed;
                            boolTextBoxesVisible = false;
                        }
                        else
                        {
                            sp.Visibility = Visibility.Visible;
                            boolTextBoxesVisible = true;
                        }
                    }

                    // The selected size text is split on 'x', so "800 x 600" gives 800 and 600
                    // after trimming. A part that fails to parse leaves its value at 0.
                    String   strComboBoxSize = cbxSizes.SelectionBoxItem.ToString();
                    String[] strComboBoxSizes = strComboBoxSize.Split( 'x' );

                    Double.TryParse( strComboBoxSizes[0].Trim(), out var dblWidth );
                    Double.TryParse( strComboBoxSizes[1].Trim(), out var dblHeight );

                    foreach ( StackPanel sp in lstImageStackPanels )
                    {
                        sp.Width = dblWidth;
                        // When the text boxes are shown, each image panel gets 44 extra units of
                        // height, so a height of 600 becomes 644. When they are hidden it stays
                        // 600.
                        sp.Height = dblHeight + ( boolTextBoxesVisible ? 44 : 0 );
                    }
                }
            }
        }
        catch ( Exception ex )
        {
            Console.WriteLine( ex.Message );
        }
    }

    /// <summary>
    /// Updates the size of the control.
    /// </summary>
    private void UpdateSizeBtn_Click( Object          sender,
                                      RoutedEventArgs e )
    {
        try
        {
            if ( sender is Button )
            {
                Button btn = sender as Button;

                if ( btn.Tag is List<Object> )
                {
                    // Here the Tag order is image grids, image panels, size combo box, text-box
                    // panels, then window. This differs from the order used by the toggle button.
                    List<Object> lst = btn.Tag as List<Object>;

                    List<GridTab> lstImageGrids    = lst[0] as List<GridTab>;
                    List<StackPanel> lstStackPanels          = lst[1] as List<StackPanel>;
                    ComboBox         cbxSizes                = lst[2] as ComboBox;
                    List<StackPanel> lstTextBoxSP            = lst[3] as List<StackPanel>;
                    Window           win                     = lst[4] as Window;
                    // The first text-box panel alone decides the extra height for all image
                    // panels. An empty list throws here, and the exception is caught below.
                    Visibility       visibilityTextFieldArea = lstTextBoxSP[0].Visibility;

                    String strComboBoxSize = cbxSizes.SelectionBoxItem.ToString();
                    String[] strComboBoxSizes = strComboBoxSize.Split( 'x' );

                    Double.TryParse( strComboBoxSizes[0].Trim(), out var dblWidth );
                    Double.TryParse( strComboBoxSizes[1].Trim(), out var dblHeight );

                    foreach ( GridTab g in lstImageGrids )
                    {
                        g.Width = dblWidth;
                        g.Height = dblHeight;

                        // Only a grid with exactly two children whose second child is a TextBox
                        // has that text box stretched to the new width. Its height is left alone.
                        if ( g.Children.Count == 2 && g.Children[1] is TextBox )
                        {
                            TextBox txt = g.Children[1] as TextBox;

                            txt.Width = dblWidth;
                        }
                    }

                    foreach ( StackPanel g in lstStackPanels )
                    {
                        g.Width = dblWidth;
                        // The same 44-unit allowance as the toggle handler is used, so both
                        // buttons give the same panel height for a given size and visibility.
                        g.Height = dblHeight + ( visibilityTextFieldArea == Visibility.Visible ? 44 : 0 );
                    }
                }
            }
        }
        catch ( Exception ex )
        {
            Console.WriteLine( ex.Message );
        }
    }

    /// <summary>
    /// Set File Association.
    /// </summary>
    private void FileAssociation_Click( Object          sender,
                                        RoutedEventArgs e )
    {
        // Ask the user whether to set the file association.
        MessageBoxResult msgResult = MessageBox.Show( "Set File Association to allow PlayDesigner to open KCD files by default?",
                                                      "File Association",
                                                      MessageBoxButton.YesNo,
                                                      MessageBoxImage.Question );

        // Only a Yes answer registers the .kcd extension. It passes the executable in the binaries
        // path, a program identifier and a display description.
        if ( msgResult == MessageBoxResult.Yes )
        {
            // Ensure File Associations.
            FileAssociations.EnsureAssociationsSet( $"{PDU.Instance.BinariesPath}QuavivanDesigner.exe", 
                                                    ".kcd",
                                                    "Quavivan_KCD_File",
                                                    "KCD File" );
        }
    }

    /// <summary>
    /// Site Plan 3D opener.
    /// </summary>
    private void SitePlan3DCmd_Click( Object          sender,
                                      RoutedEventArgs e )
    {
        try
        {
            // The structure properties are a fixed site-plan entry with the print area hidden.
            // They are handed to SitePlan together with the library path.
            StructureProperties sp = new StructureProperties { ModelNumber = "Site Plan" };
            sp.ShowPrintArea = false;

            // Ensure that the wait border is shown.
            WaitBorder.Visibility = Visibility.Visible;

            // Dispatcher.Invoke waits until the delegate has run at ContextIdle priority. So the
            // site plan is built, and any dialog closed, before the wait border is collapsed
            // below.
            Dispatcher.Invoke( () =>
                               {
                                   SitePlan sitePlan = new SitePlan( this, sp, _LibraryPath );

                                   // The dialog is shown only when the user class matches one
                                   // fixed value, compared in upper case, and only when the site
                                   // plan reports it can open. Otherwise the site plan is created
                                   // but never shown.
                                   if ( PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" )
                                   {
                                       // Hide the wait border.

                                       WaitBorder.Visibility = Visibility.Collapsed;

                                       if ( sitePlan.CanOpen )
                                           sitePlan.ShowDialog();
                                   }
                               },
                               DispatcherPriority.ContextIdle );

            // Hide the wait border.
            WaitBorder.Visibility = Visibility.Collapsed;
        }
        catch ( Exception ex )
        {
            Console.WriteLine( ex.Message );
        }
    }

    /// <summary>
    /// Gets a random brush.
    /// </summary>
    /// <returns>
    /// A random brush.
    /// </returns>
    private Brush GetRandomBrush()
    {
        // The calling thread sleeps 30 ms on every call, so each call on the UI thread stalls it
        // for that long.
        System.Threading.Thread.Sleep( 30 );

        List<Brush> lstBrushes = new List<Brush>
        {
            Brushes.Purple,
            Brushes.Red,
            Brushes.Orange,
            Brushes.Yellow,
            Brushes.LawnGreen,
            Brushes.LightGreen,
            Brushes.SkyBlue
        };

        // The index comes from GetRandomInteger, called with 0 and the last index of the
        // seven-brush list.
        Int32 total = Utilities.Utilities.GetRandomInteger( 0, lstBrushes.Count - 1 );

        return lstBrushes[total];
    }

    /// <summary>
    /// Gets the 3D matrix for a component.
    /// </summary>
    /// <returns>
    /// Returns the 3D matrix for a component.
    /// </returns>
    public static Matrix3D Get3DMatrixForComponent( Int32           HeightModifier,
                                                    Component2D     component2D,
                                                    Double          x,
                                                    Double          y )
    {
        // Each Matrix3D call appends its transform, so the component is first turned about its own
        // origin and then moved into place.
        Matrix3D matrix = new Matrix3D();

        // Rotate the component.
        matrix.Rotate( new Quaternion( new Vector3D( 0.0,
                                                     1.0,
                                                     0.0 ),
                                       -component2D.Rotation ) );

        // For posts, HeightModifier is replaced using the dash-separated parts of the file name.
        // When the third part is not "R35F", it becomes 12 minus the sixth part modulo 12, so a
        // sixth part of 40 gives 12 - 4 = 8. A name with fewer than six parts, or a non-numeric
        // sixth part, throws, and nothing here catches it.
        if ( component2D.Family.ToUpper() == "POSTS" )
        {
            String name = component2D.FileName;
            String[] nameParts = name.Split( '-' );

            if ( nameParts[2] == "R5F" || nameParts[2] != "R35F" )
            {
                HeightModifier = 12 - ( Int32.Parse( nameParts[5] ) % 12 );
            }
            else
                HeightModifier = 0;
        }

        // Check if we are attempting to insert a flat cap.
        if ( component2D.FileName.ToUpper() == "FLATCAP-R5F" ||
             component2D.FileName.ToUpper() == "FLATCAP-R35F" )
        {
            // If we are trying to insert a flat cap, we
            // automatically chop off some of its height.
            matrix.Translate( new Vector3D( component2D.Position.X + x,
                                            ( component2D.DesignHeight - HeightModifier ),
                                            component2D.Position.Y + y ) );
        }
        else
        {
            // Translate the object.
            matrix.Translate( new Vector3D( component2D.Position.X + x,
                                            component2D.DesignHeight,
                                            component2D.Position.Y + y ) );
        }

        // Plan X and Y, shifted by x and y, become scene X and Z, and DesignHeight becomes scene
        // Y. A component at (10, 20) with x = 5, y = 0 and DesignHeight 36 ends at (15, 36, 20).
        // Only the two flat cap names are lowered by HeightModifier, so a flat cap with a modifier
        // of 8 ends at (15, 28, 20).
        return matrix;
    }

    /// <summary>
    /// Gets all of the output components from the design tab.
    /// </summary>
    /// <param name="LibraryPath">The library path.</param>
    /// <param name="children">The children of the design tab.</param>
    /// <param name="translateTrans">The translation transform.</param>
    /// <param name="xOffset">The X offset.</param>
    /// <param name="yOffset">The Y offset.</param>
    /// <returns>Returns the list of output components.</returns>
    private List<UIElement> GetOutputComponentsFromDesignTab( String                LibraryPath,
                                                              UIElementCollection children,
                                                              TranslateTransform    translateTrans,
                                                              Double                xOffset,
                                                              Double                yOffset )
    {
        // Only Component2D children are copied. Other elements on the design tab are skipped, and
        // the originals are only read.
        List<UIElement> lstOutput = new List<UIElement>();

        foreach ( UIElement child in children )
        {
            if ( child is Component2D )
            {
                Component2D component2D = child as Component2D;

                // Posts, in either family spelling compared in upper case, skip xOffset and
                // yOffset and get no ZIndex here. Every other component adds the offsets and
                // copies its canvas ZIndex.
                if ( component2D.Family.ToUpper() == "POSTS" ||
                     component2D.Family.ToUpper() == "POSTS - REVOLUTION" )
                {
                    // This is a post, just insert the post.
                    Component2D cCopy = Utilities.Utilities.GetComponent2DTopView( component2D.FileName, LibraryPath );
                    // The copy is a fresh top-view component loaded from the library by file name.
                    // It takes the source's name, ID, actual size, insertion point, dependents,
                    // design height and mount. Its rotation is negated, and it is locked and
                    // excluded from hit testing.
                    cCopy.Position = new Point( component2D.Position.X, component2D.Position.Y );
                    cCopy.Name = component2D.Name;
                    cCopy.Rotation = -( component2D.Rotation );
                    cCopy.Height = component2D.ActualHeight;
                    cCopy.Width = component2D.ActualWidth;
                    cCopy.ID = component2D.ID;
                    cCopy.InsertionPoint = component2D.InsertionPoint;
                    cCopy.DependentComponents = component2D.DependentComponents;
                    cCopy.DesignHeight = component2D.DesignHeight;
                    cCopy.IsHitTestVisible = false;
                    cCopy.Locked = true;
                    // The translate transform is applied last, so a post at (100, 50) with a
                    // translate of (5, 5) ends at (105, 55).
                    cCopy.Position = translateTrans.Transform( cCopy.Position );
                    cCopy.ActiveMount = component2D.ActiveMount;

                    lstOutput.Add( cCopy as UIElement );
                }
                else
                {
                    // This is a component, so we must translate the location
                    // on the canvas to a realworld measurement in model space.
                    Component2D cCopy = Utilities.Utilities.GetComponent2DTopView( component2D.FileName, LibraryPath );

                    // With offsets (10, 20) and a translate of (5, 5), a component at (100, 50)
                    // ends at (115, 75).
                    cCopy.Position = new Point( component2D.Position.X + xOffset,
                                                component2D.Position.Y + yOffset );

                    cCopy.Name = component2D.Name;
                    cCopy.Rotation = -( component2D.Rotation );
                    cCopy.Height = component2D.ActualHeight;
                    cCopy.Width = component2D.ActualWidth;
                    cCopy.ID = component2D.ID;
                    cCopy.ZIndex = Panel.GetZIndex( component2D );
                    cCopy.InsertionPoint = component2D.InsertionPoint;
                    cCopy.DependentComponents = component2D.DependentComponents;
                    cCopy.DesignHeight = component2D.DesignHeight;
                    cCopy.IsHitTestVisible = false;
                    cCopy.Locked = true;
                    cCopy.Position = translateTrans.Transform( cCopy.Position );
                    cCopy.ActiveMount = component2D.ActiveMount;

                    lstOutput.Add( cCopy as UIElement );
                }
            }
        }

        return lstOutput;
    }

    /// <summary>
    /// Get the distributor contacts.
    /// </summary>
    private void GetDistributorContacts()
    {
        // Get the distributors from the application database.
        DistributorContacts = SQL_Quavivan.GetDistributorContacts( "DistributorContacts" );

        // If the distributors could not be brought back.      
        while ( DistributorContacts == null )
        {
            // Thread delay.
            Utilities.Utilities.ThreadDelay();

            // Get the distributors from the application database.
            DistributorContacts = SQL_Quavivan.GetDistributorContacts( "DistributorContacts" );
        }

        // Get the distributor extensions from the application database.
        Dictionary<String, DistributorContact> dctDistributorContactsExt = SQL_Quavivan.GetDistributorContactsExt( "DistributorContacts.Ext" );

        // Both database lookups retry, with a ThreadDelay between attempts, until they return
        // non-null. So this method does not return while either lookup keeps failing.
        while ( dctDistributorContactsExt == null )
        {
            // Thread delay.
            Utilities.Utilities.ThreadDelay();

            // Get the distributor extensions from the application database.
            dctDistributorContactsExt = SQL_Quavivan.GetDistributorContactsExt( "DistributorContacts.Ext" );
        }

        // Each contact whose ID appears in the extension dictionary takes its Sales and Admin
        // values from there. Contacts without an entry keep what the first lookup gave them.
        foreach ( KeyValuePair<String, List<DistributorContact>> pair in DistributorContacts )
        {
            // Iterate through each distributor contact.
            for ( Int32 dCount = 0; dCount < pair.Value.Count(); dCount++ )
            {
                // Grab the distributor contact.
                DistributorContact dist = pair.Value[dCount];

                if ( dctDistributorContactsExt.ContainsKey( dist.ID ) )
                {
                    dist.Sales = dctDistributorContactsExt[dist.ID].Sales;
                    dist.Admin = dctDistributorContactsExt[dist.ID].Admin;
                }
            }
        }
    }

    /// <summary>
    /// Event handler for the bug report button click.
    /// </summary>
    private void BugReportCommand_Click( Object          sender,
                                         RoutedEventArgs e )
    {
        // The feedback executable is looked up in the binaries path and started with a fixed name
        // argument when the file exists. Otherwise the user is shown a message instead.
        String path = $"{PDU.Instance.BinariesPath}PCFeedback.exe";

        if ( File.Exists( path ) )
            Utilities.Utilities.Run( path, "PlayDesigner", false );
        else
            MessageBox.Show( "Cannot find the [User Feedback / Report Bug] application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue." );
    }

    #endregion // End of Data Event Region

    /// <summary>
    /// Updates the display for the passed design tab.
    /// </summary>
    /// <param name="dt">The passed design tab.</param>
    /// <param name="activeDisp">The active display hardware device.</param>
    public void UpdateDisplayDT( DesignTab           dt, 
                                 DisplayHWClass      activeDisp )
    {
        // Nothing is updated unless both the design tab and the display are given.
        if ( dt != null && activeDisp != null )
        {
            dt.DispNameTb.Text = activeDisp.DeviceName;
            // The resolution is shown as "X x Y", for example "1920 x 1080".
            dt.DispResTb.Text = $"{activeDisp.Resolution.X} x {activeDisp.Resolution.Y}";

            Double x  = Math.Round( activeDisp.Bounds.X, 0 );
            Double y  = Math.Round( activeDisp.Bounds.Y, 0 );
            Double h  = Math.Round( activeDisp.Bounds.Width, 0 );
            Double w  = Math.Round( activeDisp.Bounds.Height, 0 );

            // The bounds are rounded to whole units and shown as position, then width by height,
            // for example "X[0], Y[0] (1920 x 1080)".
            dt.DispBoundsTb.Text = $"X[{x}], Y[{y}] ({h} x {w})";

            x = Math.Round( activeDisp.Bounds.X, 0 );
            y = Math.Round( activeDisp.Bounds.Y, 0 );
            h = Math.Round( activeDisp.Bounds.Width, 0 );
            w = Math.Round( activeDisp.Bounds.Height, 0 );

            // The work area text is built from the same rounded Bounds values, in the same format.
            dt.WorkAreaTb.Text = $"X[{x}], Y[{y}] ({h} x {w})";

            dt.PrimaryBoolTb.Text = activeDisp.PrimaryScreen
                                    ? "Yes"
                                    : "No";
        }
    }

    /// <summary>
    /// Captures the 3D Viewport.
    /// </summary>
    /// <param name="viewport3d">The Viewport3D.</param>
    /// <param name="dpi">The DPI.</param>
    /// <param name="scale">The scale.</param>
    /// <param name="transparent">Flag to indicate that the background should be transparent.</param>
    /// <returns>
    /// The captured Viewport3D as an image.
    /// </returns>
    public static RenderTargetBitmap CaptureViewport3D( Viewport3D viewport3d,
                                                        Int32      dpi,
                                                        Int32      scale,
                                                        Boolean    transparent )
    {
        // The bitmap is scale times the viewport's rounded size in pixels, at scale times dpi.
        // With dpi 96 and scale 2, a 400 x 300 viewport gives an 800 x 600 bitmap at 192 DPI,
        // whose area in device-independent units is again 400 x 300.
        RenderTargetBitmap rtb = new RenderTargetBitmap( Convert.ToInt32( viewport3d.ActualWidth ) * scale,
                                                         Convert.ToInt32( viewport3d.ActualHeight ) * scale,
                                                         scale * dpi,
                                                         scale * dpi,
                                                         PixelFormats.Pbgra32 );

        RenderOptions.SetEdgeMode( rtb, EdgeMode.Aliased );
        RenderOptions.SetBitmapScalingMode( rtb, BitmapScalingMode.HighQuality );

        DrawingVisual dv = new DrawingVisual();

        using ( DrawingContext ctx = dv.RenderOpen() )
        {
            // The viewport is painted through a VisualBrush into a DrawingVisual, so that a
            // background rectangle can be drawn beneath it first.
            VisualBrush vb = new VisualBrush( viewport3d );

            vb.Stretch = Stretch.Uniform;
            Rect r = new Rect( 0, 0, viewport3d.ActualWidth * scale, viewport3d.ActualHeight * scale );
            Rect Viewportr = new Rect( new Point( 0, 0 ), new Vector( viewport3d.ActualWidth, viewport3d.ActualHeight ) );

            // The background fills r, which is scale times the viewport size. At 96 DPI, the part
            // beyond the bitmap's own area is clipped. The transparent choice draws nothing,
            // leaving uncovered pixels at zero alpha.
            if ( transparent )
            {
                ctx.DrawRectangle( System.Windows.Media.Brushes.Transparent, null, r );
            }
            else
            {
                ctx.DrawRectangle( Brushes.White, null, r );
            }

            // The brush fills a rectangle of the viewport's unscaled size, and Stretch.Uniform
            // keeps the viewport's aspect ratio inside it.
            ctx.DrawRectangle( vb, null, Viewportr );
        }

        // Rendering comes after the using block, because the DrawingVisual's content is committed
        // only when its drawing context is closed.
        rtb.Render( dv );

        return rtb;
    }

    /// <summary>
    /// Captures the Viewport3D at a specific DPI.
    /// </summary>
    /// <param name="viewport3d">The Viewport3D.</param>
    /// <param name="dpi">The DPI.</param>
    /// <param name="quality">
    /// The quality level (1, 2 or 3).
    /// </param>
    /// <returns>An image of the Viewport3D.</returns>
    public static Image CaptureViewport3DImage( Viewport3D viewport3d,
                                                Int32      dpi,
                                                Double     quality,
                                                Boolean    transparent )
    {
        // The capture is rendered at a fixed factor of 2, that is 192 DPI, and later halved, so
        // the image is supersampled before returning to about the viewport's size.
        Boolean frame = true;
        Double scaleFactor = 2;

        // Add the border value to the actual height and width of 
        // the Viewport3D to ensure that the image does not have 
        // a white area on border edge.
        Int32 x = Convert.ToInt32( ( viewport3d.ActualWidth + 1 ) * scaleFactor );
        // For a 400 x 300 viewport, x is 802 and y is 602, from one extra unit on each side before
        // scaling.
        Int32 y = Convert.ToInt32( ( viewport3d.ActualHeight + 1 ) * scaleFactor );

        // aR is width over height and aR2 is height over width, both taken from the full capture.
        // With 802 / 602 they are about 1.3322 and 0.7506, and the quality sizes below derive one
        // dimension from these.
        Double aR = ( x * 1.0 ) / y;
        Double aR2 = y * 1.0 / x;

        RenderTargetBitmap rtb = new RenderTargetBitmap( x, y, scaleFactor * 96, scaleFactor * 96, PixelFormats.Pbgra32 );

        RenderOptions.SetEdgeMode( rtb, EdgeMode.Aliased );
        RenderOptions.SetBitmapScalingMode( rtb, BitmapScalingMode.HighQuality );

        rtb.Render( viewport3d );

        // Convert RTB to Bitmap.
        Bitmap bitmap = new Bitmap( rtb.PixelWidth, rtb.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb );
        BitmapData data = bitmap.LockBits( new Rectangle( System.Drawing.Point.Empty, bitmap.Size ),
                                           System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                           bitmap.PixelFormat );

        // Pbgra32 and Format32bppPArgb share the same premultiplied byte layout, so the pixels are
        // copied straight into the locked GDI+ buffer. Int32Rect.Empty copies the whole image,
        // into a buffer of stride times height bytes.
        rtb.CopyPixels( Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride );

        // The bits must be unlocked before the bitmap is passed to any drawing or resizing call.
        bitmap.UnlockBits( data );

        // Convert.ToInt32 rounds half to even, so an odd size such as 601 / 2 = 300.5 becomes 300.
        // Here 802 x 602 becomes 401 x 301.
        Int32 halfWidth = Convert.ToInt32( x / 2.0 );
        Int32 halfHeight = Convert.ToInt32( y / 2.0 );

        bitmap = ResizeImage( bitmap,
                              halfWidth,
                              halfHeight,
                              2 );

        Int32 transparentWidth = bitmap.Width;
        Int32 transparentHeight = bitmap.Height;

        Bitmap transparentComposite = null;

        if ( frame )
        {
            // A white bitmap the size of the halved capture serves as the backdrop. Combining the
            // capture onto it at the origin puts the capture over white before cropping.
            Bitmap target = new Bitmap( transparentWidth, transparentHeight );

            Graphics g = Graphics.FromImage( target );
            g.Clear( Color.White );

            transparentComposite = Combine( new List<Bitmap>() { target, bitmap },
                                            new List<System.Drawing.Point>() { System.Drawing.Point.Empty, new System.Drawing.Point( 0, 0 ) } );

            // The composite is passed to CropAndResizeBitmap with white as its colour argument.
            // The checks below then fit the result back into the backdrop size.
            Bitmap cropped = PlayDesignerGraphics.CropAndResizeBitmap( transparentComposite, System.Drawing.Color.White );

            // Fitting runs only when the cropped image is no wider and no taller than the
            // backdrop. Otherwise transparentComposite stays the uncropped white composite.
            if ( transparentWidth >= cropped.Width )
            {
                if ( !( transparentHeight < cropped.Height ) )
                {
                    Double newRatio = Convert.ToDouble( cropped.Height ) / Convert.ToDouble( cropped.Width );

                    // The crop is first scaled to the backdrop width, and if that makes it too
                    // tall it is scaled to the backdrop height instead. For a 300 x 150 crop in a
                    // 401 x 301 backdrop, the ratio 0.5 gives a height of 200, which fits, so the
                    // crop becomes 401 x 200.
                    Int32 resizedH = Convert.ToInt32( transparentWidth * newRatio );

                    if ( resizedH > transparentHeight )
                    {
                        Double newAspectRatio = Convert.ToDouble( cropped.Width ) / Convert.ToDouble( cropped.Height );

                        Int32 scaledWidth = Convert.ToInt32( transparentHeight * newAspectRatio );

                        cropped = ResizeImage( cropped,
                                               scaledWidth,
                                               transparentHeight,
                                               2 );
                    }
                    else
                    {
                        cropped = ResizeImage( cropped,
                                               transparentWidth,
                                               resizedH,
                                               2 );
                    }

                    // The fitted crop is centred using integer division, so the 401 x 200 example
                    // is placed at (0, 50) with white bands above and below.
                    Int32 startLocationWidth = ( transparentWidth - cropped.Width ) / 2;
                    Int32 startLocationHeight = ( transparentHeight - cropped.Height ) / 2;

                    transparentComposite = Combine( new List<Bitmap>() { target, cropped },
                                                    new List<System.Drawing.Point>()
                                                    {
                                                        System.Drawing.Point.Empty,
                                                        new System.Drawing.Point( startLocationWidth,
                                                                                  startLocationHeight )
                                                    } );
                }
            }
        }
        else
            transparentComposite = bitmap;

        Double scaleRatio = aR2;

        Boolean resizeImages = true;

        if ( resizeImages )
        {
            // quality is a Double, so only the exact values 1, 2 and 3 match. Any other value
            // returns the framed image at its halved capture size.
            switch ( quality )
            {
                case 1:
                {
                    Double w;
                    Double h;

                    // For quality 1, a fixed width for the paper size is tried, and if the height
                    // it implies exceeds that paper's limit, the height is capped and the width is
                    // derived from aR. For Letter with a ratio of 0.7506, a width of 760 implies
                    // 570, which is over 425, so the size becomes about 566 x 425.
                    switch ( PrintedViews3DInformation.Instance.PaperSize )
                    {
                        case "Letter":
                        {
                            w = 760;
                            h = Math.Round( w * scaleRatio, 0 );

                            if ( h > 425 )
                            {
                                h = 425;
                                w = h * aR;
                            }
                        }
                            break;

                        case "Legal":
                        {
                            w = 760;
                            h = Math.Round( w * scaleRatio, 0 );

                            if ( h > 425 )
                            {
                                h = 425;
                                w = h * aR;
                            }
                        }
                            break;

                        case "Ledger":
                        {
                            w = 1095;
                            h = Math.Round( w * scaleRatio, 0 );
                            if ( h > 654 )
                            {
                                h = 654;
                                w = h * aR;
                            }
                        }
                            break;

                        case "Arch D":
                        {
                            w = 2540;
                            h = Math.Round( w * scaleRatio, 0 );

                            if ( h > 1514 )
                            {
                                h = 1514;
                                w = h * aR;
                            }
                        }
                            break;

                        default:
                        {
                            w = 760;
                            h = 425;
                        }
                            break;
                    }

                    // Both dimensions are doubled and truncated by the casts, so the Letter
                    // example yields 1132 x 850 pixels. An unlisted paper size uses 760 x 425
                    // whatever the aspect ratio, giving 1520 x 850.
                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)( w * 2 ),
                                                        (Int32)( h * 2 ),
                                                        2 );
                }
                    break;

                case 2:
                {
                    // Quality 2 first enlarges to 6400 wide and then reduces to 2400 wide, each
                    // height taken from scaleRatio. With 0.7506 the steps are 6400 x 4804 and then
                    // 2400 x 1801.
                    Double width = 6400;
                    Double height = Math.Round( width * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)width,
                                                        (Int32)height,
                                                        2 );

                    width = 2400;
                    height = Math.Round( width * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)width,
                                                        (Int32)height,
                                                        2 );
                }
                    break;

                case 3:
                {
                    // Quality 3 follows the same two-step pattern with widths of 9600 and then
                    // 3200. For the example ratio this gives heights of 7206 and then 2402.
                    Double width = 9600;
                    Double height = Math.Round( width * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)width,
                                                        (Int32)height,
                                                        2 );

                    width = 3200;
                    height = Math.Round( width * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)width,
                                                        (Int32)height,
                                                        2 );
                }
                    break;
            }
        }

        return transparentComposite;
    }

    /// <summary>
    /// Captures the Viewport3D at a specific quality level.
    /// </summary>
    /// <param name="viewport3d">The Viewport3D.</param>
    /// <param name="dpi">The DPI.</param>
    /// <param name="scalefactor">The scale factor in DPI.</param>
    /// <param name="quality">
    /// The quality level (1, 2 or 3).
    /// </param>
    /// <returns>An image of the Viewport3D.</returns>
    public static Image CaptureCropped3DImage( Viewport3D viewport3d,
                                               Int32      dpi,
                                               Double     scalefactor,
                                               Double     quality,
                                               Boolean    transparent )
    {
        // scalefactor is a DPI value, so 192 gives a factor of 2 and 96 gives 1. The bitmap is
        // then rendered at exactly that DPI.
        Double scaleFactor = scalefactor / 96;

        // Add the border value to the actual height and width of 
        // the Viewport3D to ensure that the image does not have 
        // a white area on border edge.
        Int32 x = Convert.ToInt32( ( viewport3d.ActualWidth + 1 ) * scaleFactor );
        // With a factor of 2, a 400 x 300 viewport gives 802 x 602 pixels, as in the fixed-factor
        // capture.
        Int32 y = Convert.ToInt32( ( viewport3d.ActualHeight + 1 ) * scaleFactor );

        RenderTargetBitmap rtb = new RenderTargetBitmap( x,
                                                         y,
                                                         scaleFactor * 96,
                                                         scaleFactor * 96,
                                                         PixelFormats.Pbgra32 );

        RenderOptions.SetEdgeMode( rtb, EdgeMode.Aliased );
        RenderOptions.SetBitmapScalingMode( rtb, BitmapScalingMode.HighQuality );

        rtb.Render( viewport3d );

        // Convert RTB to Bitmap.
        Bitmap bitmap = new Bitmap( rtb.PixelWidth, rtb.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb );
        BitmapData data = bitmap.LockBits( new Rectangle( System.Drawing.Point.Empty, 
                                                          bitmap.Size ),
                                                          System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                                          bitmap.PixelFormat );

        // The pixels are copied directly into the premultiplied GDI+ bitmap, as in the
        // fixed-factor capture.
        rtb.CopyPixels( Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride );

        bitmap.UnlockBits( data );

        // Dividing by scaleFactor over quality scales the 96-DPI size by quality. With a factor of
        // 2, quality 1 gives 401 x 301 and quality 2 keeps 802 x 602.
        Int32 width = Convert.ToInt32( x / ( scaleFactor / quality ) );
        Int32 height = Convert.ToInt32( y / ( scaleFactor / quality ) );

        bitmap = ResizeImage( bitmap,
                              width,
                              height,
                              2 );

        Int32 transparentWidth = bitmap.Width;
        Int32 transparentHeight = bitmap.Height;

        Bitmap transparentComposite = null;

        Boolean frame = true;

        if ( frame )
        {
            // A white backdrop is used as in the fixed-factor capture. Here the cropped result
            // replaces the composite directly, with no re-centring, so the output size follows
            // CropAndResizeBitmap.
            Bitmap target = new Bitmap( transparentWidth, transparentHeight );

            Graphics g = Graphics.FromImage( target );
            g.Clear( Color.White );

            transparentComposite = Combine( new List<Bitmap>() { target, bitmap },
                                            new List<System.Drawing.Point>() { System.Drawing.Point.Empty, new System.Drawing.Point( 0, 0 ) } );

            Bitmap cropped = PlayDesignerGraphics.CropAndResizeBitmap( transparentComposite, System.Drawing.Color.White );

            transparentComposite = cropped;
        }
        else
            transparentComposite = bitmap;

        // The ratio comes from the cropped image itself, so the final resize keeps the crop's
        // aspect ratio. A 600 x 300 crop gives 0.5, and quality 1 then yields 1280 x 640.
        Double scaleRatio = Convert.ToDouble( transparentComposite.Height ) / Convert.ToDouble( transparentComposite.Width );

        Boolean resizeImages = true;

        if ( resizeImages )
        {
            // Each quality value maps to one fixed output width, 1280, 2400 or 3200, with the
            // height taken from scaleRatio. Any other value returns the crop at its own size.
            switch ( quality )
            {
                case 1:
                {
                    Double w = 1280;
                    Double h = Math.Round( w * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)w,
                                                        (Int32)h,
                                                        2 );
                }
                    break;

                case 2:
                {
                    Double w = 2400;
                    Double h = Math.Round( w * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)w,
                                                        (Int32)h,
                                                        2 );
                }
                    break;

                case 3:
                {
                    Double w = 3200;
                    Double h = Math.Round( w * scaleRatio, 0 );

                    transparentComposite = ResizeImage( transparentComposite,
                                                        (Int32)w,
                                                        (Int32)h,
                                                        2 );
                }
                    break;
            }
        }

        return transparentComposite;
    }

    }
}
