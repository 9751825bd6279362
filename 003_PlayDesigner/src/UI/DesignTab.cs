/*
 * Handles the Design tab's pop-out 3D viewport window, its camera and zoom input, and the color
 * scheme and color override buttons. The popup window's Tag holds a List<object>: item 0 is the
 * hosting Grid, item 1 is the button StackPanel, and items 2 and 3 are size doubles. The window's
 * content Grid holds the SiteViewport3D as child 0. The state and size handlers resize that
 * viewport from the window, and ReleaseViewport3D moves it back into viewport3DHostingGrid when
 * the window closes. The Viewing3D flag, set by mouse enter and leave or by the focus buttons,
 * decides whether the wheel drives the 3D camera or the 2D zoom. Color handlers write into
 * KCD_Data.ColorScheme or clear override lists, recolor through DesignTabFunctions, and then
 * refresh counts, structure and the color warning.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PlayDesigner.UI;

/// <summary>
///     This is an item of the Design tab.
///     There can be multiple instances of this, each of them acts as a project.
/// </summary>
public partial class DesignTab : TabItem, INotifyPropertyChanged
{
    /// <summary>
    /// Keeps the popup viewport window sized for each state. Minimizing is undone and the window
    /// goes back to 640 by 480, Normal also restores 640 by 480, and Maximized sizes the window
    /// from the display under the mouse and lets the viewport stretch.
    /// </summary>
    private void Viewport3DWindow_StateChanged(object sender, EventArgs e)
    {
        if (sender is Window Viewport3DWindow)
            switch (Viewport3DWindow.WindowState)
            {
                case WindowState.Minimized:
                    // Setting the state back to Normal here means the popup is not left minimized.
                    Viewport3DWindow.WindowState = WindowState.Normal;

                    // NaN is WPF's Auto size, so the tab's own button stack sizes to its content
                    // again.
                    ButtonStack.Width = double.NaN;

                    #region Resize ViewPort3d

                    // The Tag must be a List<object> with at least two items. A null Tag or a
                    // shorter list throws here.
                    var SizeDefaults3D = Viewport3DWindow.Tag as List<object>;
                    Grid viewport3dHostingGridNew = null;
                    if (SizeDefaults3D[0] is Grid)
                        viewport3dHostingGridNew = SizeDefaults3D[0] as Grid;

                    StackPanel buttonStackNew = null;
                    if (SizeDefaults3D[1] is StackPanel)
                        buttonStackNew = SizeDefaults3D[1] as StackPanel;

                    // Fixed restore size, the same 640 by 480 that the Normal branch uses.
                    double width = 640, height = 480;

                    Viewport3DWindow.Width = width;
                    Viewport3DWindow.Height = height;

                    if (Viewport3DWindow.Content is Grid &&
                        (Viewport3DWindow.Content as Grid).Children[0] is SiteViewport3D)
                    {
                        var viewport = (SiteViewport3D)(Viewport3DWindow.Content as Grid).Children[0];
                        viewport.Width = Viewport3DWindow.Width;
                        // 90 pixels are taken off the height, so a 480-high window gives a
                        // 390-high viewport.
                        viewport.Height = Viewport3DWindow.Height - 90;

                        // The button stack matches the window width so it spans the popup.
                        if (buttonStackNew != null) buttonStackNew.Width = Viewport3DWindow.Width;
                    }

                    Viewport3DWindow.WindowState = WindowState.Normal;

                    #endregion Resize ViewPort3d

                    break;

                case WindowState.Normal:
                    ButtonStack.Width = double.NaN;

                    #region Resize ViewPort3d

                    // Same Tag layout as in the Minimized branch.
                    var SizeDefaults3D_Normal = Viewport3DWindow.Tag as List<object>;
                    Grid viewport3dHostingGridNormal = null;
                    if (SizeDefaults3D_Normal[0] is Grid)
                        viewport3dHostingGridNormal = SizeDefaults3D_Normal[0] as Grid;

                    StackPanel buttonStackNormal = null;
                    if (SizeDefaults3D_Normal[1] is StackPanel)
                        buttonStackNormal = SizeDefaults3D_Normal[1] as StackPanel;

                    double widthNormal = 640, heightNormal = 480;

                    Viewport3DWindow.Width = widthNormal;
                    Viewport3DWindow.Height = heightNormal;

                    if (Viewport3DWindow.Content is Grid &&
                        (Viewport3DWindow.Content as Grid).Children[0] is SiteViewport3D)
                    {
                        var viewport = (SiteViewport3D)(Viewport3DWindow.Content as Grid).Children[0];
                        viewport.Width = Viewport3DWindow.Width;
                        viewport.Height = Viewport3DWindow.Height - 90;
                        if (buttonStackNormal != null) buttonStackNormal.Width = Viewport3DWindow.Width;
                    }

                    #endregion Resize ViewPort3d

                    break;

                case WindowState.Maximized:
                    ButtonStack.Width = double.NaN;

                    #region Resize ViewPort3d

                    var SizeDefaults3D_Max = Viewport3DWindow.Tag as List<object>;
                    Grid viewport3dHostingGridMax = null;
                    if (SizeDefaults3D_Max[0] is Grid)
                        viewport3dHostingGridMax = SizeDefaults3D_Max[0] as Grid;

                    StackPanel buttonStackMax = null;
                    if (SizeDefaults3D_Max[1] is StackPanel)
                        buttonStackMax = SizeDefaults3D_Max[1] as StackPanel;

                    // get the custom resolution value
                    var displayData = GetDisplayData(this);
                    // Display data comes from the monitor at the current mouse position. If none
                    // is found, the window keeps its previous size. 25 pixels come off the height,
                    // so a 1920 by 1080 resolution gives a 1920 by 1055 window.
                    if (displayData != null)
                    {
                        Viewport3DWindow.Width = displayData.Resolution.X;
                        Viewport3DWindow.Height = displayData.Resolution.Y - 25;
                    }

                    if (Viewport3DWindow.Content is Grid hostingGrid &&
                        hostingGrid.Children[0] is SiteViewport3D)
                    {
                        var hg = Viewport3DWindow.Content as Grid;

                        var viewport = (SiteViewport3D)hg.Children[0];
                        // NaN lets the viewport stretch to fill the maximized grid instead of
                        // keeping the fixed 640-based size.
                        viewport.Width = double.NaN;
                        viewport.Height = double.NaN;
                        if (buttonStackMax != null) buttonStackMax.Width = Viewport3DWindow.Width;
                    }

                    // Refits the camera to the model extents once the window has its maximized
                    // size.
                    ZoomToExtents3D(this, false, 0);
                    ZoomToExtents3D(this, false, 0);

                    #endregion Resize ViewPort3d

                    break;
            }
    }

    /// <summary>
    /// Looks up display hardware data for the screen under the current mouse position. The overload
    /// below takes an explicit point, and both defer to PlayDesignerGraphics.
    /// </summary>
    public DisplayHWClass GetDisplayData(DesignTab dt)
    {
        var mousePos = GetMousePosition();

        return PlayDesignerGraphics.GetDisplayData(dt, mousePos);
    }

    public DisplayHWClass GetDisplayData(DesignTab dt, Point pt)
    {
        return PlayDesignerGraphics.GetDisplayData(dt, pt);
    }

    /// <summary>
    /// Applies a saved camera view picked from the combo box to the main 3D viewport.
    /// </summary>
    private void Viewport3DWindow_SelectedViewChanged(object sender, SelectionChangedEventArgs e)
    {
        var cmb = sender as ComboBox;
        if (cmb != null && cmb.SelectedIndex != -1)
        {
            var selectedVI_cmb = sender as ComboBox;
            var viewInformation = selectedVI_cmb.SelectedItem as ViewInformation;

            if (viewInformation != null)
            {
                // Target, position, distance, camera angle and rotation angle are all taken from
                // the chosen view.
                _quavivanViewport3D.Target = viewInformation.Target;
                _quavivanViewport3D.CameraPosition = viewInformation.CameraPosition;
                _quavivanViewport3D.CameraDistance = viewInformation.CameraDistance;
                _quavivanViewport3D.CameraAngle = viewInformation.CameraAngle;
                _quavivanViewport3D.RotationAngle = viewInformation.RotationAngle;

                // Clearing the selection lets the same view be picked again. It re-raises this
                // event, which the SelectedIndex -1 check above then ignores.
                selectedVI_cmb.SelectedIndex = -1;

                // A view whose camera position equals the default Point3D (the origin) is treated
                // as having no set position, so the camera is fitted to the model extents instead.
                if (viewInformation.CameraPosition == new Point3D())
                {
                    ZoomToExtents3D(this, false, 0);
                    ZoomToExtents3D(this, false, 0);
                }
            }
        }
    }

    /// <summary>
    /// Viewing3D records whether the pointer is over the popup 3D window. The wheel handler reads
    /// it to choose between the 3D camera and the 2D zoom.
    /// </summary>
    private void Viewport3DWindow_MouseLeave(object sender, MouseEventArgs e)
    {
        Viewing3D = false;
    }

    private void Viewport3DWindow_MouseEnter(object sender, MouseEventArgs e)
    {
        Viewing3D = true;
    }

    /// <summary>
    /// Sends wheel input to the 3D camera or to the 2D design zoom depending on Viewing3D, then
    /// reports the view through UpdateViewDataToConsole.
    /// </summary>
    public void Viewport3DWindow_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (Viewing3D)
        {
            // With left Shift held, each wheel event rotates the camera 5 degrees: positive for a
            // forward delta, negative otherwise.
            if (LeftShiftButtonPressed)
            {
                if (e.Delta > 0)
                    _quavivanViewport3D.RotateCameraByDegrees(5);
                else
                    _quavivanViewport3D.RotateCameraByDegrees(-5);
            }
            else
            {
                // Delta divided by its absolute value gives 1 or -1, so only the direction counts.
                // With a factor of 1.1, a forward wheel turns a distance of 100 into 110, and a
                // backward wheel turns it into about 90.9.
                var zoomFactor = e.Delta / Math.Abs(e.Delta) == 1 ? _zoomFactor3D : 1 / _zoomFactor3D;
                _quavivanViewport3D.CameraDistance *= zoomFactor;
            }
        }
        else
        {
            // Same sign test for the 2D canvas: ZoomFactor or its reciprocal is passed to Zoom
            // together with the event.
            var zoomFactor = e.Delta / Math.Abs(e.Delta) == 1 ? ZoomFactor : 1.0 / ZoomFactor;

            Zoom(zoomFactor, e);
        }

        UpdateViewDataToConsole(null, this, "Viewport3DWindow_MouseWheel", false);
    }

    /// <summary>
    /// Buttons carry "2D" or "3D" in their Tag to force which view the wheel drives. Any other tag
    /// is ignored.
    /// </summary>
    private void ChangeViewportFocusBtn_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button && (sender as Button).Tag != null)
            switch ((sender as Button).Tag.ToString())
            {
                case "2D":
                    Viewing3D = false;
                    break;
                case "3D":
                    Viewing3D = true;
                    break;
            }
    }

    /// <summary>
    /// Rebuilds the ground plane at GroundPlaneOffset before updating the 3D components, then
    /// refills the colors panel and reapplies the override panel filter.
    /// </summary>
    private void UpdateColorsBtn_Click(object sender, RoutedEventArgs e)
    {
        DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
        DesignTabFunctions.UpdateAll3DComponents(this);
        PopulateColorsPanel(KCDOpen, true, true);

        DesignTabFunctions.FilterColorOverridePanel(this);
    }

    /// <summary>
    /// Follows live resizing of the popup: the viewport takes the window width and the window
    /// height minus 90, and the button stack matches the window width.
    /// </summary>
    private void Viewport3DWindow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (sender is Window Viewport3DWindow)
        {
            var SizeDefaults3D = Viewport3DWindow.Tag as List<object>;
            Grid viewport3dHostingGridNormal = null;
            if (SizeDefaults3D[0] is Grid)
                viewport3dHostingGridNormal = SizeDefaults3D[0] as Grid;

            StackPanel buttonStack = null;
            if (SizeDefaults3D[1] is StackPanel)
                buttonStack = SizeDefaults3D[1] as StackPanel;

            double widthOrig = 0, heightOrig = 0;
            if (SizeDefaults3D[2] is double)
                widthOrig = Convert.ToDouble(SizeDefaults3D[2]);

            if (SizeDefaults3D[3] is double)
                heightOrig = Convert.ToDouble(SizeDefaults3D[3]);

            if (Viewport3DWindow.Content is Grid &&
                (Viewport3DWindow.Content as Grid).Children[0] is SiteViewport3D)
            {
                var viewport = (SiteViewport3D)(Viewport3DWindow.Content as Grid).Children[0];
                viewport.Width = Viewport3DWindow.Width;
                viewport.Height = Viewport3DWindow.Height - 90;

                if (buttonStack != null) buttonStack.Width = Viewport3DWindow.Width;
            }
        }
    }

    /// <summary>
    /// Moves the SiteViewport3D out of the popup window and back into viewport3DHostingGrid,
    /// restores the camera distance kept in its Tag, and clears the popup state. Any exception is
    /// written to the console and stops the release at that step.
    /// </summary>
    public void ReleaseViewport3D(Window Viewport3DWindow)
    {
        if (Viewport3DWindow != null)
            try
            {
                SiteViewport3D viewport = null;

                // Content must be a Grid, or the null result throws into the catch. If child 0 is
                // not a SiteViewport3D, nothing is moved.
                if ((Viewport3DWindow.Content as Grid).Children[0] is SiteViewport3D)
                {
                    viewport = (SiteViewport3D)(Viewport3DWindow.Content as Grid).Children[0];

                    viewport.ClearSelected();

                    // The viewport's Tag holds the camera distance to return to. A Tag that
                    // Convert cannot turn into a double throws, and the catch ends the release.
                    viewport.CameraDistance = Convert.ToDouble(viewport.Tag);

                    (Viewport3DWindow.Content as Grid).Children.Remove(viewport);
                    // A WPF element can have only one parent, so the viewport is detached from the
                    // window grid before it is added to viewport3DHostingGrid.
                    Viewport3DWindow.Content = null;

                    // Auto size so the viewport fills the docked grid instead of keeping the
                    // popup's dimensions.
                    viewport.Width = double.NaN;
                    viewport.Height = double.NaN;

                    // The selection events are hooked to this tab's handlers again so picks in the
                    // docked viewport reach them.
                    viewport.ComponentSelected += _quavivanViewport3D_ComponentSelected;
                    viewport.ComponentDeselected += _quavivanViewport3D_ComponentDeselected;

                    viewport3DHostingGrid.Children.Add(viewport);

                    // Added after the viewport, this transparent label lies above it in the grid
                    // and passes mouse downs to PassthroughViewport_MouseDown.
                    var LabelToDisable3DRemoteControl = new Label
                    {
                        Background = Brushes.Transparent
                    };
                    LabelToDisable3DRemoteControl.MouseDown += PassthroughViewport_MouseDown;
                    viewport3DHostingGrid.Children.Add(LabelToDisable3DRemoteControl);

                    ButtonStack.Width = double.NaN;

                    // Resets the popup flag and drops the window reference once the viewport is
                    // docked.
                    _ViewPortPopup = false;

                    Viewport3DPopupWindow = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
    }

    /// <summary>
    /// Closing the popup window docks the viewport back into the tab.
    /// </summary>
    private void Viewport3DWindow_Closing(object sender, CancelEventArgs e)
    {
        if (sender is Window) ReleaseViewport3D(sender as Window);
    }

    /// <summary>
    /// Applies the scheme named by the button's content to this tab only. It asks for confirmation
    /// first and may clear this tab's color overrides.
    /// </summary>
    private void BtnSchemeChanged_Click(object sender, RoutedEventArgs e)
    {
        var result = MessageBox.Show($"Are you sure you wish to change the color scheme?",
            "Apply Color Scheme to DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
            try
            {
                // The override question is asked only when this tab has overrides. Answering No
                // keeps them in place.
                if (ComponentsWithColorOverrides.Count != 0)
                {
                    var alsoRemoveColorOverrides = MessageBox.Show(
                        $"This DesignTab contains color overrides. Would you like to remove all color overrides from this DesignTab before changing your color scheme?",
                        "Color Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (alsoRemoveColorOverrides == MessageBoxResult.Yes) ClearDTColorOverrides(this, false);
                }

                // The missing-prefix record starts empty for the new scheme. The color swatch
                // handler removes names from it as they get colors.
                _MissingPrefixes = new Dictionary<string, string>();
                var button = sender as Button;
                tabItemScheme.Focus();
                if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(button.Content.ToString()))
                {
                    // The tab stores the Clone() result of the dictionary entry and records the
                    // button text as its base scheme. If the name is not found, the current scheme
                    // is kept but still reapplied below.
                    KCD_Data.ColorScheme =
                        ColorManager.Instance.ColorSchemeDictionary[button.Content.ToString()].Clone() as PlayDesignerData.COLOR.ColorScheme;
                    KCD_Data.BaseColorScheme = button.Content.ToString();
                }

                // Recolors all components, then refreshes the panel, counts, warning and
                // structure. Any exception here is swallowed without a message.
                DesignTabFunctions.RecolorAllUsingScheme(this, KCD_Data.ColorScheme);
                PopulateColorsPanel(KCDOpen, true, true);
                DesignTabFunctions.UpdateColorCounts(this);
                ColorWarning(this, false, true);
                DesignTabFunctions.RefreshStructure(this, false, true);
            }
            catch (Exception)
            {
            }
    }

    /// <summary>
    /// Applies a scheme across every DesignTab in the project. Here the scheme name comes from the
    /// button's Tag, trimmed, and clearing overrides is not offered.
    /// </summary>
    private void BtnGlobalSchemeChanged_Click(object sender, RoutedEventArgs e)
    {
        var message = $"Are you sure you wish to apply this color scheme to all DesignTabs?";
        var result = MessageBox.Show(message, "Apply Color Scheme to All DesignTabs", MessageBoxButton.YesNo,
                MessageBoxImage.Question);
        if (result == MessageBoxResult.Yes)
            try
            {
                var button = sender as Button;
                tabItemScheme.Focus();
                var schemeName = button.Tag.ToString().Trim();

                if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(schemeName))
                    KCD_Data.ColorScheme =
                        (ColorManager.Instance.ColorSchemeDictionary[schemeName].Clone() as PlayDesignerData.COLOR.ColorScheme);

                // ApplySchemeToProject is given MainWindow to reach the other tabs. This tab's
                // counts, override count, structure and warning are refreshed afterwards.
                DesignTabFunctions.ApplySchemeToProject(KCD_Data.ColorScheme, schemeName, MainWindow);

                DesignTabFunctions.UpdateColorCounts(this);

                DesignTabFunctions.RefreshDesignTabColorOverrideCount(this);

                DesignTabFunctions.RefreshStructure(this, false, true);

                ColorWarning(this, false, true);
            }
            catch (Exception)
            {
            }
    }

    /// <summary>
    /// Removes color overrides from each component selected in the 3D viewport, including linked
    /// posts, caps, accessories and attachments, and recolors each one from the current scheme.
    /// </summary>
    private void Btn_ClearSelected_Click(object sender, RoutedEventArgs e)
    {
        // isPost is declared outside the loop, so once any selected component sets it, it stays
        // true for the rest of the selection.
        var isPost = false;

        if (_quavivanViewport3D.SelectedComponents.Count() > 0)
        {
            foreach (var selectedComponent in _quavivanViewport3D.SelectedComponents)
                try
                {
                    var component = selectedComponent as Component3D;
                    // Each 3D component is matched to its 2D component by ID. If any step fails,
                    // the exception is logged and the loop moves to the next selected component.
                    var data = DesignTabFunctions.GetComponent2DFromID(this, component.ID);

                    var meshes = DesignTabFunctions.GetMeshListForComponent(component);

                    // An attachment's dependent IDs lose their entries in
                    // GlobalAttachmentColorOverrides.
                    if (data.IsAttachment)
                        if (data.DependentComponents.Count > 0)
                            foreach (var id in data.DependentComponents)
                                GlobalAttachmentColorOverrides.Remove(id);

                    #region post caps

                    // For a post cap, the post carrying it is found by scanning each POSTS
                    // component's AccessoryLocations for the cap's ID.
                    if (data.Family.ToUpper() == "POST CAPS")
                    {
                        var posts = DesignPanel.Children.Cast<UIElement>()
                            .Where(child => child is Component2D &&
                                            (child as Component2D).Family.ToUpper() == "POSTS")
                            .Select(child => child as Component2D);

                        // Placeholder until a match is found; postFound guards its use below.
                        Component2D post = new();

                        var postFound = false;

                        foreach (var p in posts)
                        {
                            // Stops scanning further posts once the inner loop has matched.
                            if (postFound) break;

                            foreach (var loc in p.AccessoryLocations)
                                if (loc.AccessoryID == data.ID)
                                {
                                    post = p;
                                    postFound = true;
                                    break;
                                }
                        }

                        if (postFound)
                        {
                            var postComponent3D = DesignTabFunctions.GetComponent3DFromID(this, post.ID);

                            post.ColorOverrides.Clear();

                            //check the items that depend on this post
                            var dependants = DesignTabFunctions.GetDependentItemsForPostID(this, postComponent3D.ID);
                            // Each item that depends on the post loses its post override color.
                            // isPost becomes true when any dependant has a mesh whose name
                            // contains POSTS_.
                            foreach (var dependant in dependants)
                            {
                                if (dependant.PostLocations.Count > 0)
                                    foreach (var loc in dependant.PostLocations)
                                        loc.PostOverrideColor = string.Empty;

                                var dependantComponent3D =
                                    DesignTabFunctions.GetComponent3DFromID(this, dependant.ID);

                                var meshes3D = DesignTabFunctions.GetMeshListForComponent(dependantComponent3D);

                                foreach (var mesh in meshes3D)
                                    if (mesh.ToUpper().Contains("POSTS_"))
                                    {
                                        isPost = true;
                                        break;
                                    }
                            }

                            //we get an isPost of true, as long as something besides the cap is attached to the post
                            if (!isPost)
                                if (data.AccessoryLocations.Count > 0)
                                {
                                    // get second post cap to adjust as well
                                    var caps2D = DesignTabFunctions.GetComponent2DFromID(this,
                                        data.AccessoryLocations[0].AccessoryID);
                                    // Only the cap's first accessory location is reset and
                                    // recolored.
                                    var caps3D =
                                        DesignTabFunctions.GetComponent3DFromID(this,
                                            caps2D.ID); // no longer just Post Caps, so not necessarily caps3D
                                    caps2D.ColorOverrides.Clear();

                                    ComponentsWithColorOverrides.Remove(caps3D);

                                    DesignTabFunctions.RecolorComponentUsingScheme(this, caps3D,
                                        KCD_Data.ColorScheme);

                                    caps2D.IsSelected = false; //just in case
                                }

                            // The post itself leaves the override list, is recolored from the
                            // scheme and is deselected.
                            ComponentsWithColorOverrides.Remove(postComponent3D);

                            DesignTabFunctions.RecolorComponentUsingScheme(this, postComponent3D,
                                KCD_Data.ColorScheme);

                            post.IsSelected = false; //just in case
                        }
                    }

                    #endregion post caps

                    #region posts

                    else if (data.Family.ToUpper() == "POSTS")
                    {
                        // For a selected post, dependants lose their post override color in the
                        // same way as in the cap branch.
                        var dependants = DesignTabFunctions.GetDependentItemsForPostID(this, component.ID);
                        foreach (var dependant in dependants)
                        {
                            if (dependant.PostLocations.Count > 0)
                                foreach (var loc in dependant.PostLocations)
                                    loc.PostOverrideColor = string.Empty;

                            var dependantComponent3D =
                                DesignTabFunctions.GetComponent3DFromID(this, dependant.ID);

                            var meshes3D = DesignTabFunctions.GetMeshListForComponent(dependantComponent3D);

                            foreach (var mesh in meshes3D)
                                if (mesh.ToUpper().Contains("POSTS_"))
                                {
                                    isPost = true;
                                    break;
                                }
                        }

                        // Unlike the cap branch, the first accessory is reset here whether or not
                        // isPost was set.
                        if (data.AccessoryLocations.Count > 0)
                        {
                            // get second post cap to adjust as well
                            var caps2D =
                                DesignTabFunctions.GetComponent2DFromID(this, data.AccessoryLocations[0].AccessoryID);
                            var caps3D =
                                DesignTabFunctions.GetComponent3DFromID(this,
                                    caps2D.ID); // no longer just Post Caps, so not necessarily caps3D
                            caps2D.ColorOverrides.Clear();
                            ComponentsWithColorOverrides.Remove(caps3D);
                            DesignTabFunctions.RecolorComponentUsingScheme(this, caps3D, KCD_Data.ColorScheme);
                            caps2D.IsSelected = false; //just in case
                        }
                    }

                    #endregion posts

                    // The selected component's own overrides are cleared for every family, after
                    // the family-specific work above.
                    data.ColorOverrides.Clear();

                    #region Attachments

                    // A host component that is not itself an attachment clears its attachments'
                    // overrides and drops its own entry from GlobalAttachmentColorOverrides.
                    if (!data.IsAttachment && data.HasAttachments)
                    {
                        foreach (var att in data.AttachmentPoints)
                        {
                            var att2D = DesignTabFunctions.GetComponent2DFromID(this, att.ID);
                            att2D.ColorOverrides.Clear();
                        }

                        GlobalAttachmentColorOverrides.Remove(data.ID);
                    }

                    // This second pass over attachments also deselects each one and recolors its
                    // 3D form. A failure here is logged with a fixed message, and the component's
                    // remaining cleanup still runs.
                    try
                    {
                        if (data.HasAttachments)
                            foreach (var att in data.AttachmentPoints)
                            {
                                var att2D = DesignTabFunctions.GetComponent2DFromID(this, att.ID);

                                var att3D = DesignTabFunctions.GetComponent3DFromID(this, att.ID);

                                att2D.ColorOverrides.Clear();
                                att2D.IsSelected = false;

                                ComponentsWithColorOverrides.Remove(att3D);

                                DesignTabFunctions.RecolorComponentUsingScheme(this, att3D, KCD_Data.ColorScheme);
                            }
                    }
                    catch
                    {
                        Console.WriteLine("Error: Attachment cannot convert to Componet2D.");
                    }

                    #endregion Attachments

                    data.IsSelected = false;

                    // Panels are refiltered before the component leaves the override list and is
                    // recolored.
                    DesignTabFunctions.FilterColorOverridePanel(this);
                    FilterColorPanelByComponent(true);

                    ComponentsWithColorOverrides.Remove(component);

                    DesignTabFunctions.RecolorComponentUsingScheme(this, component, KCD_Data.ColorScheme);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

            // The clear-DesignTab button stays enabled at full opacity only while any overrides
            // remain; otherwise it is disabled and dimmed to 0.3.
            if (ComponentsWithColorOverrides.Count > 0)
            {
                Button_ClearDesignTab.IsEnabled = true;
                Button_ClearDesignTab.Opacity = 1;
            }
            else
            {
                Button_ClearDesignTab.IsEnabled = false;
                Button_ClearDesignTab.Opacity = .3;
            }
        }

        // These refreshes run even when nothing was selected.
        DesignTabFunctions.UpdateColorCounts(this);

        DesignTabFunctions.RefreshStructure(this, false, true);

        ColorWarning(this, false, true);
    }

    private void Btn_ClearDesignTab_Click(object sender, RoutedEventArgs e)
    {
        ClearDTColorOverrides(this, false);
    }

    /// <summary>
    /// Clears overrides on each DesignTab that has any, then restores the tab selection recorded
    /// before the loop.
    /// </summary>
    private void Btn_ClearAllOverrides_Click(object sender, RoutedEventArgs e)
    {
        var tabselected = MainWindow.tabControl.SelectedIndex;
        var result = MessageBox.Show(
            $"Are you sure you wish to clear all color overrides\nfor the entire project (all DesignTabs)?",
            "Clear all Color Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);

        if (result == MessageBoxResult.Yes)
        {
            foreach (var item in MainWindow.tabControl.Items)
            {
                var design = item as DesignTab;
                if (design != null)
                    if (design.ComponentsWithColorOverrides.Count > 0)
                    {
                        ClearDTColorOverrides(design, false);
                        // Toggle2D3D is called with the tab's current mode and its negation for
                        // each cleared tab.
                        design.Toggle2D3D(design, design.Mode2D, !design.Mode2D, true);
                    }
            }

            MainWindow.tabControl.SelectedIndex = tabselected;
        }
    }

    /// <summary>
    /// Handles a color swatch radio button inside an expander. It makes the button the only
    /// selection in that expander, then writes the chosen color into the scheme for the button's
    /// prefix and recolors the matching components.
    /// </summary>
    private void BtnColorChanged_Click1(object sender, RoutedEventArgs e, Expander expander)
    {
        try
        {
            if (sender is Control control && control is RadioButton radioButton)
            {
                // The expander's header text is the key in _selectedButtonsPerExpander, so
                // expanders with the same header share one remembered selection.
                var expanderHeader = expander.Header.ToString();

                //capture selection
                if (_selectedButtonsPerExpander.ContainsKey(expanderHeader))
                {
                    var previouslySelected = _selectedButtonsPerExpander[expanderHeader];
                    if (previouslySelected != null && previouslySelected != radioButton)
                    {
                        previouslySelected.IsChecked = false;
                        UpdateSelectionBorder(previouslySelected, false);
                        previouslySelected.Effect = null;
                    }
                }


                // Swatches sit either directly in a WrapPanel or in WrapPanels stacked inside a
                // StackPanel. Other content layouts get no unchecking pass.
                var enumerable = expander.Content as WrapPanel;
                if (enumerable != null)
                {
                    foreach (var item in enumerable.Children)
                        if (item is RadioButton)
                        {
                            var rdBtn = item as RadioButton;
                            if (rdBtn != control) //only for non-clicked buttons
                            {
                                rdBtn.IsChecked = false;
                                UpdateSelectionBorder(rdBtn, false);
                                rdBtn.Effect = null;
                            }
                        }

                }
                else
                {
                    var stackPanel = expander.Content as StackPanel;
                    if (stackPanel != null)
                    {
                        foreach (var item in stackPanel.Children)
                            if (item is WrapPanel)
                            {
                                var wrapPanel = item as WrapPanel;
                                foreach (var item1stacked in wrapPanel.Children)
                                    if (item1stacked is RadioButton)
                                    {
                                        var rdBtn = item1stacked as RadioButton;
                                        if (rdBtn != control) //only for non-clicked buttons
                                        {
                                            rdBtn.IsChecked = false;
                                            UpdateSelectionBorder(rdBtn, false);
                                            rdBtn.Effect = null;
                                        }
                                    }
                            }
                    }
                }
                //Toggle border/button capture..
                UpdateSelectionBorder(radioButton, true);
                radioButton.Effect = null;

                // Remembered after the others are cleared, so the next click in this expander can
                // uncheck it.
                _selectedButtonsPerExpander[expanderHeader] = radioButton;

                //Color Changed logic
                var secondParam = control.Background as SolidColorBrush;

                // The Tag holds either the prefix name alone, with the color taken from the button
                // background, or a list of prefix name and hex color. With any other Tag, the name
                // stays empty.
                var colorName = string.Empty;

                if (control.Tag is string)
                {
                    colorName = control.Tag as string;
                }
                else
                {
                    var colorTagLst = control.Tag as List<string>;
                    if (colorTagLst != null)
                    {
                        colorName = colorTagLst[0];
                        secondParam =
                            GraphicsHelper.Converter.GetBrushFromHexString(colorTagLst[1]) as SolidColorBrush;
                    }
                }

                // ColorManager turns the prefix name and brush color into the color name stored in
                // the scheme.
                var colorToSelect = ColorManager.Instance.GetColorNameFromColor(colorName, secondParam.Color);

                var turfColor = PDU.Instance.MoundsNoTurfColor;
                var moundsPrefix = PDU.Instance.MoundsPrefixFragment;

                // Mound prefixes are linked. Picking the no-turf color, or changing a mound that
                // currently has it, sets every mound prefix to the chosen color.
                if (colorName.Contains(moundsPrefix))
                {
                    var mounds = new List<string>();
                    // Collects each scheme prefix that contains the mound fragment.
                    foreach (var item in KCD_Data.ColorScheme)
                        if (item.Prefix.Contains(moundsPrefix))
                            mounds.Add(item.Prefix);

                    var hasMound = false;
                    foreach (var item in KCD_Data.ColorScheme)
                        if (item.Prefix == colorName)
                            if (item.ColorName == turfColor)
                                hasMound = true;


                    // For example, if this mound is in the no-turf color and green is picked,
                    // every mound prefix becomes green. If neither side is the no-turf color, only
                    // this prefix changes.
                    if (colorToSelect == turfColor | hasMound)
                    {
                        foreach (var item in mounds)
                        {
                            KCD_Data.ColorScheme.UpdateScheme(item, colorToSelect);
                            DesignTabFunctions.RecolorByPrefix(this, item, colorToSelect);

                            #region Add secondard panel color as necessary

                            // Prefixes that are part of a color pair face also show their second
                            // color in ActiveColorsPanel.
                            if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(item))
                            {
                                SetSecondaryPanelColorVisibility(control, "ActiveColorsPanel", item, true);
                            }

                            #endregion Add secondard panel color as necessary
                            DesignTabFunctions.UpdateColorCounts(this);
                            // While Loading, the color warning is skipped; counts and structure
                            // are still refreshed.
                            if (!Loading)
                            {
                                ColorWarning(this, false, true);
                            }
                            DesignTabFunctions.RefreshStructure(this, false, true);

                            var name = ColorManager.Instance.GetColorableItemByPrefix(item).Name;
                            // Once a prefix that was missing gets a colour, its expander's warning
                            // style is cleared on the expander that holds the swatch.
                            if (_MissingPrefixes.ContainsKey(name))
                            {
                                _MissingPrefixes.Remove(name);
                                var expdr = expander;
                                expdr.Foreground = Brushes.Black;
                                expdr.FontWeight = FontWeights.Normal;
                            }
                        }

                        // The colors panel is rebuilt once after all mound prefixes have changed.
                        PopulateColorsPanel(false, true, true);
                    }
                    else
                    {
                        // Only this mound prefix is updated, the same as for any other prefix.
                        KCD_Data.ColorScheme.UpdateScheme(colorName, colorToSelect);
                        DesignTabFunctions.RecolorByPrefix(this, colorName, colorToSelect);

                        #region Add secondard panel color as necessary

                        if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorName))
                        {
                            SetSecondaryPanelColorVisibility(control, "ActiveColorsPanel", colorName, true);
                        }

                        #endregion Add secondard panel color as necessary
                        DesignTabFunctions.UpdateColorCounts(this);
                        if (!Loading)
                        {
                            ColorWarning(this, false, true);
                        }
                        DesignTabFunctions.RefreshStructure(this, false, true);

                        var name = ColorManager.Instance.GetColorableItemByPrefix(colorName).Name;
                        // A prefix listed as missing is removed once it has a color, and the
                        // expander is set back to black, normal-weight text.
                        if (_MissingPrefixes.ContainsKey(name))
                        {
                            _MissingPrefixes.Remove(name);
                            var expdr = expander;
                            expdr.Foreground = Brushes.Black;
                            expdr.FontWeight = FontWeights.Normal;
                        }
                    }
                }
                else
                {
                    // Ordinary prefixes go through the same steps: update the scheme entry,
                    // recolor by prefix, show the paired color if any, refresh, and clear any
                    // missing-prefix styling.
                    KCD_Data.ColorScheme.UpdateScheme(colorName, colorToSelect);
                    DesignTabFunctions.RecolorByPrefix(this, colorName, colorToSelect);

                    #region Add secondard panel color as necessary

                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorName))
                    {
                        SetSecondaryPanelColorVisibility(control, "ActiveColorsPanel", colorName, true);
                    }

                    #endregion Add secondard panel color as necessary
                    DesignTabFunctions.UpdateColorCounts(this);
                    if (!Loading)
                    {
                        ColorWarning(this, false, true);
                    }
                    DesignTabFunctions.RefreshStructure(this, false, true);

                    var name = ColorManager.Instance.GetColorableItemByPrefix(colorName).Name;
                    if (_MissingPrefixes.ContainsKey(name))
                    {
                        _MissingPrefixes.Remove(name);
                        var expdr = expander;
                        expdr.Foreground = Brushes.Black;
                        expdr.FontWeight = FontWeights.Normal;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
