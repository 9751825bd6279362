/*
 * Handles the design tab's toolbar and panel buttons, and keeps the 3D viewport's selection in
 * step with the 2D design panel. The largest handler takes a prefix and color from the clicked
 * control and resolves them to a color name. It stores that name as an override on each selected
 * component and on related posts, post caps and attachment children, and recolors their 3D meshes.
 * It then updates color counts, refreshes the structure and re-checks color warnings. The other
 * handlers pan the underlay, toggle use and composite zones, open the view manager, zoom, collapse
 * the part trees, rebuild posts after confirmation, show the BOM, size the expander rows, commit
 * text on Enter and mirror 3D selection events onto 2D components. Shared state includes
 * ComponentsWithColorOverrides, GlobalAttachmentColorOverrides and the Component2D children of
 * DesignPanel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using GraphicsHelper;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using Component3D = PlayDesigner.Data_Structures.Component3D;
using Utilities = PlayDesigner.Utilities.Utilities;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        //Color Override Events
        private void BtnOverrideChanged_Click(object sender, RoutedEventArgs e)
        {

            bool rec = false;
            // Declared outside the selection loop and cleared for each selected component, so
            // prefixes gathered for one component are applied only to that component.
            List<string> secondaryReplacementPrexifes = new List<string>();
            // Any exception in reading the tag, resolving the color or the face/core sync lands in
            // the outer catch. The button-state, count, refresh and warning steps after it still
            // run.
            try
            {
                Control CTRLSender = sender as Control;
                RadioButton rb = CTRLSender as RadioButton;
                // A radio-button sender is unchecked right away, so it does not stay checked after
                // the click.
                if (rb != null) rb.IsChecked = false;

                // convert brush to a solidcolor
                SolidColorBrush userSelectedBrush = new SolidColorBrush();

                // set default override color based on the control that was just used
                if (CTRLSender.Tag != null && (CTRLSender.Tag is string || CTRLSender.Tag is List<string>))
                {
                    // this would be the prefix
                    string senderPrefix = string.Empty;

                    // A list Tag carries the prefix as its first item and a hex color string as
                    // its second. The brush is built from that string rather than taken from the
                    // control's background.
                    if (CTRLSender.Tag is List<string> listOfStrings)
                    {
                        // Handle the case where CTRLSender.Tag is a List<string>
                        // For example, access the first item in the list
                        senderPrefix = listOfStrings[0];

                        // convert the 2nd string to the brush color to use
                        userSelectedBrush = Converter.GetBrushFromHexString(listOfStrings[1]) as SolidColorBrush;

                    }
                    else if (CTRLSender.Tag is string singleString)
                    {
                        // A plain string Tag is only the prefix. The color then comes from the
                        // control's own Background, which must be a SolidColorBrush for the Color
                        // read below.
                        senderPrefix = singleString;

                        // check if the background is a solidcolor
                        userSelectedBrush = CTRLSender.Background as SolidColorBrush;

                    }

                    // The prefix and color are resolved to a color name once, before the loop.
                    // That same name is written to every selected component and to every related
                    // post handled below.
                    string colorName = ColorManager.Instance.GetColorNameFromColor(senderPrefix, userSelectedBrush.Color);
                    string moundsNoTurf = Data_Structures.PDU.Instance.MoundsNoTurfColor;
                    // This fragment is matched with Contains against the clicked prefix and
                    // against the component's own prefixes. It decides whether the mounds rules
                    // below apply.
                    string moundsPrefixFragment = Data_Structures.PDU.Instance.MoundsPrefixFragment;

                    // Each selected visual gets its own try, so an exception on one component
                    // skips only the rest of that component's work.
                    foreach (ModelVisual3D s3d in _quavivanViewport3D.SelectedComponents)
                    {

                        try
                        {
                            secondaryReplacementPrexifes.Clear();
                            // A direct cast is used here. A selected visual that is not a
                            // Component3D throws and is skipped by the inner catch.
                            Component3D c3d = (Component3D)s3d;
                            // The 2D counterpart is found by the shared ID. Overrides are recorded
                            // on the 2D component and rendered on the 3D one, so both are needed.
                            Component2D c2d = DesignTabFunctions.GetComponent2DFromID(this, c3d.ID);

                            List<string> meshes = new List<string>();
                            meshes = DesignTabFunctions.GetMeshListForComponent(c3d);

                            // hasPostMesh is set when any mesh name contains "POSTS_" in any
                            // letter case. For example, "Frame_Posts_Left" upper-cases to
                            // "FRAME_POSTS_LEFT" and matches.
                            bool hasPostMesh = false;
                            foreach (string mesh in meshes)
                                if (mesh.ToUpper().Contains("POSTS_")) //if it contains a Posts_Mesh
                                {
                                    hasPostMesh = true;
                                    break;
                                }

                            //if its a POST CAP, and it is a sole post attachment Post Cap
                            if (c2d.Family.ToUpper() == "POST CAPS")
                            {
                                // The query is lazy. It is evaluated as the loop below walks it,
                                // and the post it finds is the first POSTS-family child whose
                                // accessory list holds this cap's ID.
                                var postSlab = DesignPanel.Children
                                .Cast<UIElement>()
                                .Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "POSTS")
                                .Select(child => child as Component2D);

                                // This placeholder only gives the variable a value. It is read
                                // only when foundValidPostSlab is true, and by then it has been
                                // replaced by the matching post.
                                Component2D cache2DComponent = new Component2D();
                                bool foundValidPostSlab = false;
                                foreach (Component2D ps in postSlab)
                                {
                                    // The inner break only leaves the accessory loop. This check
                                    // stops the outer loop at the first post that lists the cap.
                                    if (foundValidPostSlab)
                                    {
                                        break;
                                    }

                                    foreach (AccessoryInformation a in ps.AccessoryLocations)
                                    {
                                        if (a.AccessoryID == c2d.ID)
                                        {
                                            cache2DComponent = ps;
                                            foundValidPostSlab = true;
                                            break;
                                        }
                                    }
                                }

                                //if found, skip the mesh checking
                                if (foundValidPostSlab) // If it is a pole top or ball top, then update the pole tube...
                                {

                                    // get the post to Posts_ to the selectedColor
                                    Component3D c3D = DesignTabFunctions.GetComponent3DFromID(this, cache2DComponent.ID);
                                    if (c3D != null) ComponentsWithColorOverrides.Add(c3D);
                                    // The Posts_ override is stored on the post's 2D model and
                                    // then applied to its 3D meshes, so the saved state and the
                                    // rendered color agree.
                                    cache2DComponent.UpdateColorOverride("Posts_", colorName);
                                    DesignTabFunctions.RecolorComponentByPrefix(this, c3D, "Posts_", colorName);
                                }
                            }

                            //if this is ball or pole top, then get the parent attachment, and get the post to Posts_ to the selectedColor
                            if (c2d.Family.ToUpper() == "POSTS")
                            {
                                // Only the first accessory location is followed. The component it
                                // names has its Posts_ override and meshes set to the chosen
                                // color, and it is added to ComponentsWithColorOverrides when its
                                // 3D counterpart is found.
                                if (c2d.AccessoryLocations.Count > 0)
                                {
                                    Component2D lastPostSlab = DesignTabFunctions.GetComponent2DFromID(this, c2d.AccessoryLocations[0].AccessoryID);

                                    Component3D lastPost3D = DesignTabFunctions.GetComponent3DFromID(this, lastPostSlab.ID);
                                    if (lastPost3D != null) ComponentsWithColorOverrides.Add(lastPost3D);
                                    lastPostSlab.UpdateColorOverride("Posts_", colorName);
                                    DesignTabFunctions.RecolorComponentByPrefix(this, lastPost3D, "Posts_", colorName);
                                }
                            }

                            //if this has a posts mesh, then set all of the posts to match
                            if (hasPostMesh && senderPrefix == "Posts_")
                            {
                                //if us a post slot with multiple posts, then edit those instead
                                if (c2d.PostLocations.Count > 0)
                                {

                                    foreach (PostInformation pInfo in c2d.PostLocations)
                                    {
                                        Component2D post2D = DesignTabFunctions.GetComponent2DFromID(this, pInfo.PostID);
                                        Component3D post3D = DesignTabFunctions.GetComponent3DFromID(this, pInfo.PostID);

                                        post2D.UpdateColorOverride("Posts_", colorName);
                                        DesignTabFunctions.RecolorComponentByPrefix(this, post3D, "Posts_", colorName);
                                    }
                                }
                                //Else if it is a post on its own, color it
                                else if (c2d.Family.ToUpper().Contains("POSTS"))
                                {
                                    Component3D post3D = DesignTabFunctions.GetComponent3DFromID(this, c2d.ID);

                                    c2d.UpdateColorOverride("Posts_", colorName);
                                    DesignTabFunctions.RecolorComponentByPrefix(this, post3D, "Posts_", colorName);
                                }
                            }



                            // truthy value to see if we found any posts
                            bool wasPostFound = false;
                            // The dependents of this component are checked for post meshes. If any
                            // dependent has one, this component's own override is not stored in
                            // this block, but the 3D recolor further down still runs.
                            if (c3d != null)
                            {
                                // check dependent components
                                List<Component2D> processedComponents = DesignTabFunctions.GetDependentItemsForPostID(this, c3d.ID);

                                // iterate over the 2d components
                                foreach (Component2D dc2D in processedComponents)
                                {
                                    // get the 3d component
                                    Component3D dc3D = DesignTabFunctions.GetComponent3DFromID(this, dc2D.ID);

                                    // get the meshes from the dc3d
                                    List<string> dcMeshes = DesignTabFunctions.GetMeshListForComponent(dc3D);

                                    // interate over the meshes looking for a post mesh
                                    foreach (string mesh in dcMeshes)
                                    {
                                        // The break only leaves the mesh loop. The dependent loop
                                        // keeps going, but once wasPostFound is true it stays
                                        // true.
                                        if (mesh.ToUpper().Contains("POSTS_")) //if it contains a Posts_Mesh
                                        {
                                            wasPostFound = true;
                                            break;
                                        }
                                    }
                                }

                                //if no posts found, then just edit the parent component itself
                                if (!wasPostFound)
                                {
                                    ComponentsWithColorOverrides.Add(c3d);

                                    // This collects existing override values on the component that
                                    // contain "No Turf". A non-empty result means some mounds
                                    // prefix holds the no-turf color, so a new mounds color must
                                    // replace all mounds prefixes together.
                                    List<string> overridenValName = Utilities.Utilities.FindStringsContainingFragment(c2d.ColorOverrides.Values.ToList(), "No Turf");

                                    // get an override base color 
                                    if (senderPrefix.Contains(moundsPrefixFragment))
                                    {

                                        if (colorName == Data_Structures.PDU.Instance.MoundsNoTurfColor)
                                        {
                                            // iterate over the c3d meshes/dependents to find color overridable components
                                            List<string> prefixes = DesignTabFunctions.GetPrefixListForComponent(c3d);
                                            // The prefixes gathered here also drive the final
                                            // recolor, which loops over them instead of the
                                            // clicked prefix.
                                            foreach (string p in prefixes)
                                            {
                                                if (p.Contains(moundsPrefixFragment))
                                                {
                                                    secondaryReplacementPrexifes.Add(p);
                                                }
                                            }

                                            // iterate over the secondaryReplacementPrexifes
                                            foreach (string s in secondaryReplacementPrexifes)
                                            {
                                                c2d.UpdateColorOverride(s, colorName);
                                            }
                                        }
                                        else
                                        {
                                            // No "No Turf" value is present yet, so only the
                                            // clicked mounds prefix is changed, through the else
                                            // below.
                                            if (overridenValName.Count > 0)
                                            {
                                                // iterate over the c3d meshes/dependents to find color overridable components
                                                List<string> prefixes = DesignTabFunctions.GetPrefixListForComponent(c3d);
                                                foreach (string p in prefixes)
                                                {
                                                    if (p.Contains(moundsPrefixFragment))
                                                    {
                                                        secondaryReplacementPrexifes.Add(p);
                                                    }
                                                }

                                                // iterate over the secondaryReplacementPrexifes
                                                foreach (string s in secondaryReplacementPrexifes)
                                                {
                                                    c2d.UpdateColorOverride(s, colorName);
                                                }

                                            }
                                            else c2d.UpdateColorOverride(senderPrefix, colorName);
                                        }
                                    }
                                    else c2d.UpdateColorOverride(senderPrefix, colorName);
                                }

                            }


                            // This gate decides whether the attachment mapping and the 3D recolor
                            // run for the current component.
                            if (!rec)
                            {
                                // Record if we are adjusting dependents on an attachment, 
                                // we will need to recolor all children because all of this is explicit and not inheritence based for rendering purposes.                            
                                if (c2d.IsAttachment && c2d.DependentComponents.Count > 0)
                                {

                                    foreach (Guid childComponentID in c2d.DependentComponents)
                                    {
                                        //if contains childComponent guid, with different attachmentID then remove
                                        if (GlobalAttachmentColorOverrides.ContainsKey(childComponentID))
                                        {
                                            // Removing the entry first means Add never meets a key
                                            // that is already present.
                                            GlobalAttachmentColorOverrides.Remove(childComponentID);
                                        }

                                        GlobalAttachmentColorOverrides.Add(childComponentID, c2d.ColorOverrides);
                                    }


                                }

                                // With no gathered mounds prefixes, only meshes of the clicked
                                // prefix are recolored. Otherwise each gathered prefix is
                                // recolored with the same color name.
                                if (secondaryReplacementPrexifes.Count == 0) DesignTabFunctions.RecolorComponentByPrefix(this, c3d, senderPrefix, colorName);
                                else
                                {
                                    foreach (string s in secondaryReplacementPrexifes)
                                    {
                                        DesignTabFunctions.RecolorComponentByPrefix(this, c3d, s, colorName);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                    }

                    //check against the core colors
                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(senderPrefix))
                    {
                        SyncOverrideFaceWithCore(CTRLSender, senderPrefix, true);

                        //Filter for just core color overrides
                        FilterColorOverridePanelByComponent(this);
                    }

                }
            }
            catch (Exception)
            {
            }

            // The clear button is enabled once any component is listed with an override. This
            // handler never disables it.
            if (ComponentsWithColorOverrides.Count > 0)
            {
                Button_ClearDesignTab.IsEnabled = true;
                Button_ClearDesignTab.Opacity = 1;
            }

            // These three steps run even when nothing was selected or the outer catch was taken,
            // so counts, structure and warnings always reflect the latest state.
            DesignTabFunctions.UpdateColorCounts(this);

            DesignTabFunctions.RefreshStructure(this, false, true);

            ColorWarning(this, false, true);

        }

        //Property events
        private void BtnPanUnderlayUp_Click(object sender, RoutedEventArgs e)
        {
            // "Up" adds 20 to the top margin of every Image in UnderlayGrid. Other child types are
            // ignored, and the left, right and bottom margins are kept.
            foreach (var item in UnderlayGrid.Children)
            {
                if (item is Image)
                {
                    var image = item as Image;
                    var test = image.Margin.Top + 20;
                    image.Margin = new System.Windows.Thickness(image.Margin.Left, test, image.Margin.Right, image.Margin.Bottom);
                }
            }

        }

        /// <summary>
        /// "Down" is the exact reverse of the Up handler: it subtracts 20 from each image's top
        /// margin.
        /// </summary>
        private void BtnPanUnderlayDown_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in UnderlayGrid.Children)
            {
                if (item is Image)
                {
                    var image = item as Image;
                    var test = image.Margin.Top - 20;
                    image.Margin = new System.Windows.Thickness(image.Margin.Left, test, image.Margin.Right, image.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// "Right" subtracts 20 from the left margin, the opposite sign of the Left handler below.
        /// Repeated Left and Right clicks therefore cancel each other out.
        /// </summary>
        private void BtnPanUnderlayRight_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in UnderlayGrid.Children)
            {
                if (item is Image)
                {
                    var image = item as Image;
                    var test = image.Margin.Left - 20;
                    image.Margin = new System.Windows.Thickness(test, image.Margin.Top, image.Margin.Right, image.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// "Left" adds 20 to the left margin of each underlay Image and leaves the other margins
        /// unchanged.
        /// </summary>
        private void BtnPanUnderlayLeft_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in UnderlayGrid.Children)
            {
                if (item is Image)
                {
                    var image = item as Image;
                    var test = image.Margin.Left + 20;
                    image.Margin = new System.Windows.Thickness(test, image.Margin.Top, image.Margin.Right, image.Margin.Bottom);
                }
            }
        }

        private void BtnShowGuides_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleGuideLayer();
        }

        /// <summary>
        /// The button's Name selects the zone; any other name does nothing. Unchecking uses Hidden
        /// rather than Collapsed. RefreshUseZone gets true for the ASTM zone and false for the CSA
        /// zone.
        /// </summary>
        private void BtnUseZone_Toggle(string usezoneName, bool Checked)
        {
            if (usezoneName == "btnASTMZone")
            {
                this.DesignPanel.ShowASTM = false;
                Visibility visToggle = Visibility.Hidden;
                if (Checked)
                {
                    this.DesignPanel.ShowASTM = true;
                    visToggle = Visibility.Visible;
                }
                this.RefreshUseZone(visToggle, true);
            }
            ///CSA MOUNDS
            else if (usezoneName == "btnCSAZone")
            {
                this.DesignPanel.ShowCSA = false;
                Visibility visToggle = Visibility.Hidden;
                if (Checked)
                {
                    this.DesignPanel.ShowCSA = true;
                    visToggle = Visibility.Visible;
                }
                this.RefreshUseZone(visToggle, false);
            }
        }

        private void BtnUseZone_Click(object sender, RoutedEventArgs e)
        {
            bool toggled = false;
            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton != null)
            {
                // A null IsChecked, the indeterminate state, counts as unchecked, so the zone is
                // hidden.
                if (toggleButton.IsChecked.GetValueOrDefault())
                    toggled = true;

                this.BtnUseZone_Toggle(toggleButton.Name, toggled);
            }
        }

        private void BtnDesignProperties(object sender, RoutedEventArgs e)
        {
            this.DesignProperties(this);
        }

        /// <summary>
        /// An indeterminate button does nothing. Otherwise the panel's composite zone is toggled,
        /// and for each Component2D the project's ASTMUseZone setting picks which of the two
        /// composite-zone visibilities changes. The other visibility is left as it was.
        /// </summary>
        private void BtnShowCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            //Composite (CZ) Zones (width and depth)
            if (btnShowCompositeZone.IsChecked.HasValue)
            {
                if (btnShowCompositeZone.IsChecked.GetValueOrDefault())
                {
                    //Toggles the Component2D panels.
                    this.DesignPanel.ShowCompositeZone(true);
                    //Toggle all children with Ped zones.
                    foreach (var u in this.DesignPanel.Children)
                    {
                        Component2D component = u as Component2D;
                        if (component != null && PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        {
                            component.Zone_CZ_ASTMVisibility = System.Windows.Visibility.Visible;
                        }
                        if (component != null && !PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        {
                            component.Zone_CZ_CSAVisibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    this.DesignPanel.ShowCompositeZone(false);
                    //Toggle all children with Ped zones.
                    foreach (var u in this.DesignPanel.Children)
                    {
                        Component2D component = u as Component2D;
                        if (component != null && PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        {
                            component.Zone_CZ_ASTMVisibility = System.Windows.Visibility.Hidden;
                        }
                        if (component != null && !PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        {
                            component.Zone_CZ_CSAVisibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
        }

        #region Views
        /// <summary>
        /// ShowDialog blocks until the manager closes, so the edited list is read back only
        /// afterwards. Setting ItemsSource to null first makes the combobox re-read the list even
        /// when it is the same instance.
        /// </summary>
        public void BtnViewManager(object sender, RoutedEventArgs e)
        {
            ViewManager viewManager = new ViewManager(this._viewList);

            viewManager.ShowDialog();
            this._viewList = viewManager.ViewList;

            //Forces a combobox refresh
            this.cmbViews.ItemsSource = null;
            this.cmbViews.ItemsSource = this._viewList;
        }
        #endregion

        #region Zoom
        /// <summary>
        /// Zoom in and zoom out pass ZoomFactor and its reciprocal. For a factor of 1.25, zoom out
        /// passes 0.8.
        /// </summary>
        private void BtnZoomIn2DClick(object sender, RoutedEventArgs e)
        {
            Zoom(ZoomFactor);
        }

        private void BtnZoomOut2DClick(object sender, RoutedEventArgs e)
        {
            Zoom(1 / ZoomFactor);
        }
        #endregion

        /// <summary>
        /// Only the top-level items of both part trees are collapsed, and each item is cast to
        /// TreeViewItem.
        /// </summary>
        private void BtnCollapseTreeview_Click(object sender, RoutedEventArgs e)
        {
            foreach (TreeViewItem item in trvLibraryParts.Items)
                item.IsExpanded = false;

            foreach (TreeViewItem item in trvLibraryThemeParts.Items)
                item.IsExpanded = false;
        }


        /// <summary>
        /// The first component is the reference. With "X", every other component takes the first
        /// one's X and keeps its own Y; "Y" does the reverse. For example, a reference at (10,5)
        /// and another component at (30,40) gives (10,40) for "X". Fewer than two components, or
        /// any other axis string, changes nothing.
        /// </summary>
        private void AlignComponents(List<Component2D> components, string axis)
        {
            if (components.Count > 1)
            {
                Component2D firstComponent = components.First();
                List<Component2D> secondaryComponents = new List<Component2D>();

                for (int i = 1; i < components.Count; i++)
                {
                    Component2D component = components[i];
                    switch (axis)
                    {
                        case "X":
                            component.Position = new Point(firstComponent.Position.X, component.Position.Y);
                            break;
                        case "Y":
                            component.Position = new Point(component.Position.X, firstComponent.Position.Y);
                            break;

                    }

                }
            }
        }


        //Rebuilds Posts as default.
        private void BtnRebuildPosts_Click(object sender, RoutedEventArgs e)
        {
            //Check the Rebuild Posts button, if it has posts.
            this.btnRebuildPosts.IsChecked = false;
            // The first pass checks the button only if a POSTS-family component exists. The second
            // pass also counts components that own post locations, so the two passes can disagree.
            foreach (var item in this.DesignPanel.Children)
            {
                var cmp = item as Component2D;
                if (cmp != null && cmp.Family.ToUpper().Contains("POSTS"))
                {
                    this.btnRebuildPosts.IsChecked = true;
                    break;
                }
            }


            try
            {
                bool postsExist = false;

                foreach (var item in this.DesignPanel.Children)
                {
                    var s2D = item as Component2D;
                    if (s2D != null)
                        if (s2D.Family.ToUpper().Contains("POSTS") || s2D.PostLocations.Count > 0)
                        {
                            postsExist = true;
                            break;
                        }
                }


                // A rebuild happens only on Yes, which also leaves the button checked. Any other
                // answer keeps the state set by the first pass.
                if (postsExist)
                {
                    string message = string.Format("Warning: Rebuilding all posts will reset all cut posts, and set heights to the default required height.\n\nRebuild all posts?");
                    MessageBoxResult showmessageBox = MessageBox.Show(message, "Rebuild Posts", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    switch (showmessageBox)
                    {
                        case MessageBoxResult.Yes:
                            this.RebuildAllPosts(this, true);
                            this.btnRebuildPosts.IsChecked = true;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // With no posts at all, the user is told and the button is unchecked.
                    MessageBox.Show("Cannot rebuild posts. This DesignTab does not contain any components with posts.", "Rebuild Posts");
                    this.btnRebuildPosts.IsChecked = false;
                }

            }
            catch (Exception ex)
            {
                // As in the Rebuild Posts menu item, the user is told and the overlays are
                // restored to match their toolbar buttons.
                Console.WriteLine(ex.Message);
                MessageBox.Show($"Post re-build did not complete: {ex.Message}\n\nPosts may be missing; use the blue (P) button to re-build them.",
                    "Rebuild Posts", MessageBoxButton.OK, MessageBoxImage.Error);
                if (btnShowAccess.IsChecked == true)
                    ToggleAccessRules(this, true);
                if (btnShowPricing.IsChecked == true)
                    TogglePricing(this, true);
            }
        }


        //Events
        public void DisplayBOM()
        {
            // The wait border is shown and the calling thread sleeps 15 ms. Invoke then waits for
            // the delegate at ContextIdle priority, so queued higher-priority work such as
            // rendering can run first. The border is hidden just before the BOM window opens.
            this.MainWindow.WaitBorder.Visibility = Visibility.Visible;
            System.Threading.Thread.Sleep(15);
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.MainWindow.WaitBorder.Visibility = Visibility.Hidden;
                this.MainWindow.DisplayBOMWindow();
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        public void DisplayBOM_Click(object sender, RoutedEventArgs e)
        {
            DisplayBOM();
        }


        #region AI Builder
        /// <summary>
        /// Each expander resizes its grid row: the filter row to 140 when open, the AI row to 400.
        /// Both rows return to 24 when collapsed.
        /// </summary>
        private void FilterExpander_Expanded(object sender, RoutedEventArgs e)
        {
            FilterExpanderRow.Height = new GridLength(140);
        }

        private void FilterExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            FilterExpanderRow.Height = new GridLength(24);
        }

        private void AIExpander_Expanded(object sender, RoutedEventArgs e)
        {
            AIExpanderRow.Height = new GridLength(400);
        }

        private void AIExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            AIExpanderRow.Height = new GridLength(24);
        }

        /// <summary>
        /// Enter pushes the TextBox's Text binding to its source at once, then applies the library
        /// filter. Without a binding, nothing happens and the filter is not applied.
        /// </summary>
        private void TextBox_KeyEnterUpdate(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox tBox = (TextBox)sender;
                DependencyProperty prop = TextBox.TextProperty;

                BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
                if (binding != null) { binding.UpdateSource(); BtnApplyLibraryFilter_Enter(); }
            }
        }

        /// <summary>
        /// A 3D selection marks its 2D counterpart selected and updates the switch filler under the
        /// switch lock. Color-selection tab 2 filters the color panel, and tab 3 filters the
        /// override panel. A 3D visual with no 2D counterpart is deleted from the viewport.
        /// </summary>
        private void _quavivanViewport3D_ComponentSelected(object sender, ModelVisual3D modelVisual3D)
        {
            Component3D component3D = modelVisual3D as Component3D;
            if (component3D != null)
            {
                Component2D component2d = DesignTabFunctions.GetComponent2DFromID(this, component3D.ID);
                if (component2d != null)
                {
                    component2d.IsSelected = true;
                    if (this.DesignLock == LockState.Switch) DesignTabFunctions.UpdateSwitchFiller(this);

                    //Color Panel Filter if on the ComponentColor Selection (2nd Index)
                    if (this.tcColorSelection.SelectedIndex == 2)
                    {
                        FilterColorPanelByComponent(false);
                    }

                    if (this.tcColorSelection.SelectedIndex == 3)
                    {
                        //Color Panel Filter
                        FilterColorOverridePanelByComponent(this);
                    }

                }
                else _quavivanViewport3D.DeleteComponent3D(component3D);
            }
        }

        /// <summary>
        /// Deselection mirrors selection, but both color panels are refiltered whatever tab is
        /// shown. A 3D visual with no 2D counterpart is left in place.
        /// </summary>
        private void _quavivanViewport3D_ComponentDeselected(object sender, ModelVisual3D modelVisual3D)
        {
            Component3D component3D = modelVisual3D as Component3D;
            if (component3D != null)
            {
                Component2D component2d = DesignTabFunctions.GetComponent2DFromID(this, component3D.ID);
                if (component2d != null)
                {
                    component2d.IsSelected = false;
                    if (this.DesignLock == LockState.Switch) DesignTabFunctions.UpdateSwitchFiller(this);

                    //Color Panel Filter
                    //Filter for just core color overrides
                    DesignTabFunctions.FilterColorOverridePanel(this);
                    
                    FilterColorPanelByComponent(true);
                }
            }
        }
        #endregion
    }
}
