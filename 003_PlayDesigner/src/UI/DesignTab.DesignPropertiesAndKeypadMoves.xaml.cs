/*
 * Applies the structure settings chosen in the design properties dialog to this tab's KCD_Data,
 * and then, when anything that needs a reload changed, rebuilds the library, pricing, colour data
 * and structure on the dispatcher behind the wait border. Other members handle the guide layer,
 * saved camera views, two camera rotation controls, a four-state filter button and numeric-keypad
 * moves of the selected components. A keypad move gathers the dependents of a component's posts
 * before snapping it, so UpdateAfterComponentMoved can rebuild posts on them once the component
 * has moved. UpdateAfterComponentMoved ends with UpdateComponentWithAttachment, which rebuilds the
 * attached components and applies any pending snap angle. UpdateAllComponentsWithAttachments does
 * the same rebuild for every attachment-bearing child of DesignPanel at once.
 */
namespace PlayDesigner.UI
{
    using HelixToolkit.Wpf;
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Media;
    using System.Net.Http;
    using System.Runtime.InteropServices;
    using System.Speech.Synthesis;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Threading;
    using PlayDesigner.Data_Structures;
    using PlayDesigner.Utilities;
    using PlayDesigner.UI.Settings;

    using Path = System.IO.Path;
    using System.Xml.Linq;
    using PlayDesignerData;
    using SQLTables;
    using PlayDesignerData.COLOR;
    using GraphicsHelper;

    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Design Properties
        /// </summary>
        public void DesignProperties(DesignTab designTab)
        {
            // Snapshot taken before the dialog can change anything, so a mounting change can be
            // detected after the dialog closes by comparing it with dpw.MountingType.
            string MountingType = designTab.KCD_Data.MountingType.ToString();
            // The dialog edits this copy of the current settings; once it is accepted, the results
            // are read back from dpw.StructProperties and from dpw's own properties.
            StructureProperties structProperties = new StructureProperties
            {
                AgeRange = designTab.KCD_Data.AgeRange,
                SystemType = designTab.KCD_Data.SystemType,
                ProductType = designTab.KCD_Data.ProductType,
                MountingType = designTab.KCD_Data.MountingType,
                SurfacingType = designTab.KCD_Data.SurfacingType,
                SurfacingDepth = designTab.KCD_Data.SurfacingDepth,
                SurfacingDepthLF = designTab.KCD_Data.SurfacingDepthLF,
                PostMaterial = designTab.KCD_Data.PostMaterial,
                ModelNumber = designTab.KCD_Data.StructureNumber
            };
            // An empty header name falls back to the structure number. For example, HeaderName ""
            // with StructureNumber "X" shows "X", and if the dialog returns "X" unchanged, the
            // check further down stores "X" as the header name.
            if (designTab.KCD_Data.HeaderName == "")
                structProperties.HeaderName = designTab.KCD_Data.StructureNumber;
            else structProperties.HeaderName = designTab.KCD_Data.HeaderName;
            structProperties.DrawnBy = ProjectProperties.Instance.DrawnBy;

            // Collects whether any accepted change needs the full reload at the end. Age range,
            // system type, mounting type and product type changes set it.
            bool showPlatformSelection = false;
            bool kcdNeeds_SystemType_Platform_ProductType_Saved = false;

            // Set only when the mounting type changes, and used after the reload to show the
            // conversion message.
            bool conversion = false;
            DesignPropertiesWindow dpw = new DesignPropertiesWindow(this.MainWindow, this, structProperties, showPlatformSelection);

            // Nothing is applied unless the dialog returns true. On cancel, KCD_Data is untouched,
            // the reload flag stays false, and only the library label update at the end runs.
            if (dpw.ShowDialog() == true)
            {
                // The age range is written before the system type is handled, so the
                // forced-fitness test just below already sees the new age range.
                if (dpw.AgeRangeCanChange)
                {
                    if (designTab.KCD_Data.AgeRange != dpw.StructProperties.AgeRange)
                    {
                        designTab.KCD_Data.AgeRange = dpw.StructProperties.AgeRange;
                        kcdNeeds_SystemType_Platform_ProductType_Saved = true;
                    }
                }
                // An empty NewSystemType leaves the system type alone. Otherwise the product type
                // is worked out here the same way as further down, before KCD_Data.ProductType is
                // written. Only a STRUCTURE product keeps a system type; for example, AGE14PLUS
                // with ProductTypeCanChange gives FITNESS_EQUIPMENT, so SystemType becomes "None".
                if (dpw.NewSystemType != String.Empty)
                {
                    bool forcedFitness = designTab.KCD_Data.AgeRange.ToUpper() == "AGE13PLUS" || designTab.KCD_Data.AgeRange.ToUpper() == "AGE14PLUS";
                    string newProductType = !dpw.ProductTypeCanChange ? designTab.KCD_Data.ProductType
                        : forcedFitness ? "FITNESS_EQUIPMENT" : dpw.StructProperties.ProductType;
                    if (newProductType.ToUpper() == "STRUCTURE")
                    {
                        if (designTab.KCD_Data.SystemType != dpw.NewSystemType)
                            kcdNeeds_SystemType_Platform_ProductType_Saved = true;
                        designTab.KCD_Data.SystemType = dpw.NewSystemType;
                    }
                    else designTab.KCD_Data.SystemType = "None";
                }
                // The system type label is only made visible here, and only for a value other than
                // "None".
                if (designTab.KCD_Data.SystemType != "None")
                {
                    SystemTypeTb.Text = designTab.KCD_Data.SystemType;
                    SystemTypeDispStack.Visibility = Visibility.Visible;
                }
                if (MountingType != dpw.MountingType)
                {
                    conversion = true; //conversion will always be false if there is no previous setting
                    designTab.KCD_Data.MountingType = dpw.MountingType;
                    kcdNeeds_SystemType_Platform_ProductType_Saved = true;
                }
                // Whenever the product type may change, the reload flag is set even if the value
                // stays the same. The age ranges AGE13PLUS and AGE14PLUS, compared after ToUpper,
                // override the dialog's choice with FITNESS_EQUIPMENT.
                if (dpw.ProductTypeCanChange)
                {
                    if (designTab.KCD_Data.AgeRange.ToUpper() == "AGE13PLUS" || designTab.KCD_Data.AgeRange.ToUpper() == "AGE14PLUS")
                        designTab.KCD_Data.ProductType = "FITNESS_EQUIPMENT";
                    else
                        designTab.KCD_Data.ProductType = dpw.StructProperties.ProductType;

                    kcdNeeds_SystemType_Platform_ProductType_Saved = true;
                }
                if (designTab.KCD_Data.PostMaterial != dpw.PostMaterial) //no kcdNeedsSaved required
                    designTab.KCD_Data.PostMaterial = dpw.PostMaterial;
                if (designTab.KCD_Data.HeaderName != dpw.StructProperties.HeaderName) //no kcdNeedsSaved required
                    designTab.KCD_Data.HeaderName = dpw.StructProperties.HeaderName;
                if (designTab.KCD_Data.StructureNumber != dpw.StructProperties.ModelNumber) //no kcdNeedsSaved required
                    designTab.KCD_Data.StructureNumber = dpw.StructProperties.ModelNumber;
                // On a base scheme change, every Component2D's 3D meshes are walked to collect,
                // per colourable prefix, the colour name now in effect. That name is the explicit
                // one in KCD_Data.ColorScheme, or else the old base scheme's. The new base scheme
                // then gets those names re-applied.
                if (designTab.KCD_Data.BaseColorScheme != dpw.BaseColorScheme)
                {
                    // Keyed by prefix, so the first colour name found for a prefix wins and later
                    // meshes with the same prefix are skipped by the ContainsKey check.
                    Dictionary<string, string> SchemeNeedsUpdating = new Dictionary<string, string>();
                    //Prefix of Color Scheme, Color Category

                    var components = DesignPanel.Children.Cast<UIElement>()
                        .Where(elem => elem is Component2D);
                    foreach (var component in components)
                    {
                        Component2D component2D = component as Component2D;
                        Component3D c3d = DesignTabFunctions.GetComponent3DFromID(this, component2D.ID);
                        // Each geometry entry pairs a mesh with its name, and the entries are
                        // walked in name order.
                        var orderedGeo = c3d.Geometry.Cast<KeyValuePair<MeshGeometry3D, String>>().OrderBy(geo => geo.Value);

                        foreach (var keyvfaluepair in orderedGeo)
                        {
                            // The colour prefix comes from the mesh name; a null prefix means this
                            // mesh takes no colour and is skipped.
                            string cleanPrefix = ColorManager.Instance.GetPrefixFromMeshName(keyvfaluepair.Value.ToString());
                            if (cleanPrefix == null) continue; //not colorable on this component

                            //is this prefix included in our current colored scheme?
                            var matches = KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == cleanPrefix.ToUpper());
                            // Prefixes are matched case-insensitively, and only the first matching
                            // entry's colour name and material are used.
                            if (matches.Count() > 0)
                            {
                                string ColorName = matches.First().ColorName;
                                // Get the color dictionary based on the material
                                var colorDictionary = ColorManager.Instance.GetColorDictionaryForMaterial(matches.First().Material);
                                // An empty colour name falls back to the old base scheme.
                                // KCD_Data.BaseColorScheme still holds the old name here, because
                                // it is only overwritten once the new scheme has been applied.
                                if (ColorName == string.Empty)
                                {
                                    if (KCD_Data.BaseColorScheme != string.Empty && KCD_Data.BaseColorScheme != "None")
                                    {
                                        // Get the default color scheme
                                        var defaultColorScheme = ColorManager.Instance.ColorSchemeDictionary[KCD_Data.BaseColorScheme];
                                        // Find the prefix in the default color scheme
                                        foreach (ColorSetting colorSetting in defaultColorScheme)
                                        {
                                            if (colorSetting.Prefix == cleanPrefix)
                                            {
                                                ColorName = colorSetting.ColorName;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A prefix still without a colour name keeps following the base scheme.
                                if (ColorName == string.Empty) continue;
                                // Get the color from the dictionary
                                string color = colorDictionary[ColorName].FullName;

                                //does color scheme need updating
                                if (!SchemeNeedsUpdating.ContainsKey(cleanPrefix))
                                    SchemeNeedsUpdating.Add(cleanPrefix, ColorName);
                            }
                        }

                    }

                    // The new scheme is applied only if its name is a key in
                    // ColorSchemeDictionary. Otherwise the tab keeps its current ColorScheme and
                    // BaseColorScheme, and the collected names are dropped.
                    if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(dpw.BaseColorScheme))
                    {
                        // The tab works on the result of Clone() rather than on the dictionary
                        // entry itself, then re-applies each collected prefix and colour name pair
                        // to it.
                        designTab.KCD_Data.ColorScheme = ColorManager.Instance.ColorSchemeDictionary[dpw.BaseColorScheme].Clone() as ColorScheme; ;
                        foreach (var prefix_category in SchemeNeedsUpdating)
                        {
                            designTab.KCD_Data.ColorScheme.UpdateScheme(prefix_category.Key, prefix_category.Value);
                        }
                        designTab.KCD_Data.BaseColorScheme = dpw.BaseColorScheme;
                    }
                }

            }
            // The wait border is shown first and the rebuild is queued at ContextIdle priority.
            // Dispatcher work of higher priority, such as layout and rendering, therefore runs
            // before the rebuild starts.
            if (kcdNeeds_SystemType_Platform_ProductType_Saved)
            {
                designTab.MainWindow.WaitBorder.Visibility = Visibility.Visible; //use mainWindow reference
                Thread.Sleep(15);

                this.Dispatcher.Invoke(() =>
                    {
                        // Order inside the rebuild: clear the component details, refresh the
                        // library, refresh SQL pricing only when pricing is shown, reload colour
                        // data from XML, then refresh the structure.
                        ClearComponentDetails(); //causes kcd NOT to be saved

                        //This will fully reload and color the structure using new colorschemes
                        this.MainWindow.RefreshComponentLibrary();
                        if (PDU.Instance.ShowPricing)
                        {
                            this.MainWindow.RefreshSQLPricing();
                        }

                        this.MainWindow.GetColorDataFromXML();

                        DesignTabFunctions.RefreshStructure(this, false, true); //do not hide timewarning / do clear sourcesave

                        // MessageBox.Show is modal, so the wait border stays visible until the
                        // conversion message is dismissed.
                        if (conversion) MessageBox.Show("System Type Conversion Complete", "System Type Conversion",
                                     MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        designTab.MainWindow.WaitBorder.Visibility = Visibility.Hidden; //use mainWindow reference
                    }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
            // Runs on every call, whether the dialog was accepted or not.
            DesignTabFunctions.UpdateLibraryLabel(this);
        }

        /// <summary>
        /// Toggles the grid.
        /// </summary>
        public void ToggleGuideLayer()
        {
            // Guides stay hidden unless btnShowGuides is checked; a null IsChecked counts as
            // unchecked. Only Component2D children of DesignPanel are changed.
            Visibility visibility = System.Windows.Visibility.Hidden;
            if (btnShowGuides.IsChecked == true) visibility = System.Windows.Visibility.Visible;
            foreach (var control in this.DesignPanel.Children)
            {
                if (control is Component2D component2D)
                {
                    if (component2D != null)
                        component2D.GUIDE_Visibility = visibility;
                }
            }
        }

        /// <summary>
        /// Saves the view.
        /// </summary>
        /// <param name="viewname">The viewname.</param>
        /// <param name="vp3d">The VP3d.</param>
        /// <param name="render">if set to <c>true</c> [render].</param>
        public void SaveOverPresetView(string viewname, ViewPort3DPreview vp3d, bool render)
        {
            // Captures the viewport's current target, camera distance, camera angle and rotation
            // angle under the given name.
            ViewInformation viewinfo = new ViewInformation
            {
                Name = viewname,
                Target = vp3d.QuavivanViewport3D.Target,
                CameraDistance = vp3d.QuavivanViewport3D.CameraDistance,
                CameraAngle = vp3d.QuavivanViewport3D.CameraAngle,
                RotationAngle = vp3d.QuavivanViewport3D.RotationAngle,
                Render = render
            };

            //check if the viewname exists and remove
            ViewInformation vi_purge = new ViewInformation();
            // Names are compared case-insensitively, and only the first matching view is taken.
            foreach (ViewInformation vi in vp3d.DesignTab.ViewList)
            {
                if (vi.Name.ToUpper() == viewname.ToUpper())
                {
                    vi_purge = vi;
                    break;
                }
            }
            // A match counts as found only when vi_purge no longer equals a freshly constructed
            // ViewInformation under its Equals. In that case the old view is removed before the
            // new one is added.
            if (!vi_purge.Equals(new ViewInformation()))
            {
                vp3d.DesignTab.ViewList.Remove(vi_purge);
            }

            // A replaced view goes to the end of the list with the new spelling of its name. For
            // example, saving "top" over "TOP" leaves one entry named "top" at the end.
            vp3d.DesignTab.ViewList.Add(viewinfo);
            Utilities.TripleBeep(1400, 1200, 1300);
        }

        /// <summary>
        /// Cycles the clicked button's content Any → I/G → S/M → None → Any. Any other content is
        /// left unchanged. The result is then copied to both ThemeSM_or_IG_Btn and SM_or_IG_Btn, so
        /// they match whichever one was clicked.
        /// </summary>
        private void SM_or_IG_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton tgl)
            {
                string[] tmp = { "Any", "I/G", "S/M", "None" };
                if (tgl.Content.ToString() == "Any")
                {
                    tgl.Content = "I/G";
                }
                else if (tgl.Content.ToString() == "I/G")
                {
                    tgl.Content = "S/M";
                }
                else if (tgl.Content.ToString() == "S/M")
                {
                    tgl.Content = "None";
                }
                else if (tgl.Content.ToString() == "None")
                {
                    tgl.Content = "Any";
                }

                ThemeSM_or_IG_Btn.Content = tgl.Content;
                SM_or_IG_Btn.Content = tgl.Content;
            }
        }

        private void Rotate_Camera_Left_Click(object sender, RoutedEventArgs e)
        {
            // Turns this tab's viewport camera by 5 degrees (negative here, positive for the right
            // button) and then reports the view data.
            _quavivanViewport3D.RotateCameraByDegrees(-5);
            UpdateViewDataToConsole(null, this, "Rotate_Camera_Left_Click");
        }

        private void Rotate_Camera_Right_Click(object sender, RoutedEventArgs e)
        {
            _quavivanViewport3D.RotateCameraByDegrees(5);
            UpdateViewDataToConsole(null, this, "Rotate_Camera_Right_Click");
        }

        /// <summary>
        /// Rotates the camera left.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void RotateCameraLeft_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton btnButton)
                if (btnButton.Tag is DesignTab designTab)
                {
                    designTab._quavivanViewport3D.RotateCameraByDegrees(-5);
                    UpdateViewDataToConsole(null, this, "RotateCameraLeft_Click");
                }
        }

        /// <summary>
        /// Rotates the camera right.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void RotateCameraRight_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RepeatButton btnButton)
                if (btnButton.Tag is DesignTab designTab)
                {
                    designTab._quavivanViewport3D.RotateCameraByDegrees(5);
                    UpdateViewDataToConsole(null, this, "RotateCameraRight_Click");
                }
        }

        /// <summary>
        /// Moves the component by key.
        /// </summary>
        /// <param name="keyPressed">The key pressed.</param>
        public void MoveComponentByKey(System.Windows.Input.Key keyPressed)
        {
            // Keypad moves only happen while the design is Modifiable; otherwise the call does
            // nothing.
            if (this.DesignLock == LockState.Modifiable)
            {
                // A positive custom increment wins; otherwise the step comes from the system type.
                // For example, _customMoveIncrement 0 uses
                // GetIncrementFromSystemType(KCD_Data.SystemType).
                int distance = _customMoveIncrement > 0 ? _customMoveIncrement : DesignTabFunctions.GetIncrementFromSystemType(KCD_Data.SystemType);

                List<string> acceptableOpositComponents = new List<string> { "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP", "POSTS", "POST CAPS", "FILLERS" };


                // The same dictionary is passed into and returned from GetAllDependentsForPosts
                // for each selected component. It therefore builds up the dependents of every
                // component handled so far, while includesFloorMatAndTrack is overwritten each
                // time.
                Dictionary<Guid, Component2D> componentsToSLIDE = new Dictionary<Guid, Component2D>();
                bool includesFloorMatAndTrack = false;
                foreach (var component in DesignPanel.SelectedComponent2DList)
                {
                    //Sigma platforms type attachment check
                    componentsToSLIDE = DesignTabFunctions.GetAllDependentsForPosts(this, component, componentsToSLIDE,
                        out includesFloorMatAndTrack);

                    bool hasMovedComponent = false;
                    component.Tag = new Vector(0, 0);
                    // NumPad8 moves up (Y smaller), 2 down, 4 left and 6 right, each by distance.
                    // The target snaps from the old position; for example, distance 6 from
                    // (100,50) with NumPad8 targets (100,44). Any other key moves nothing and
                    // skips the update.
                    switch (keyPressed)
                    {
                        case System.Windows.Input.Key.NumPad8:
                            Point key_8_pt = new Point(component.Position.X, component.Position.Y - distance);
                            DesignPanel.SnapComponentIntoPosition(component, key_8_pt, component.Position, true, false);
                            hasMovedComponent = true;
                            break;

                        case System.Windows.Input.Key.NumPad2:
                            Point key_2_pt = new Point(component.Position.X, component.Position.Y + distance);
                            DesignPanel.SnapComponentIntoPosition(component, key_2_pt, component.Position, true, false);
                            hasMovedComponent = true;
                            break;

                        case System.Windows.Input.Key.NumPad4:
                            Point key_4_pt = new Point(component.Position.X - distance, component.Position.Y);
                            DesignPanel.SnapComponentIntoPosition(component, key_4_pt, component.Position, true, false);
                            hasMovedComponent = true;
                            break;

                        case System.Windows.Input.Key.NumPad6:
                            Point key_6_pt = new Point(component.Position.X + distance, component.Position.Y);
                            DesignPanel.SnapComponentIntoPosition(component, key_6_pt, component.Position, true, false);
                            hasMovedComponent = true;
                            break;
                    }
                    if (hasMovedComponent)
                        UpdateAfterComponentMoved(component, componentsToSLIDE);
                }
            }
        }

        /// <summary>
        /// Brings the tab up to date after a component has moved, by the keypad or by a drag of
        /// the pointer: a post insertable takes its accessories along, the fillers (when shown),
        /// its posts and those of the dependents gathered before the move are rebuilt, orphaned
        /// posts are deleted, its attachments are rebuilt (applying the angle a snap left
        /// pending), and the pricing and the ground plane (when a 3D view shows) are refreshed.
        /// </summary>
        /// <param name="component">The component that moved.</param>
        /// <param name="componentsToSLIDE">The dependents of its posts, gathered before the move.</param>
        public void UpdateAfterComponentMoved(Component2D component, Dictionary<Guid, Component2D> componentsToSLIDE)
        {
            DesignPanel.InvokeComponentModified(component);

            // Each accessory of a post insertable is moved onto it and given a height from the
            // insertable's file name. The third '-'-separated part of FileName is read, so
            // FileName needs at least three parts or the index throws. R5 and R35 get the full
            // height, and any other value gets 2 less.
            if (component.Family.ToUpper() == "POST INSERTABLE")
            {
                if (component.AccessoryLocations.Count > 0)
                {
                    foreach (var accPt in component.AccessoryLocations)
                    {
                        Component2D post_component = DesignTabFunctions.GetComponent2DFromID(this, accPt.AccessoryID);
                        if (post_component != null)
                        {
                            post_component.Position = component.Position;
                            string[] name = component.FileName.Split('-');
                            if (name[2] == "R5" || name[2] == "R35")
                                post_component.DesignHeight = Utilities.GetPostHeightfromFilename(component.FileName);
                            else post_component.DesignHeight = Utilities.GetPostHeightfromFilename(component.FileName) - 2;
                            post_component.UpdateLayout();
                            PanelControl2D parentPanel = DesignPanel;
                            parentPanel.InvokeComponentModified(post_component);
                        }
                    }
                }
            }
            if (DesignPanel.ShowFillers)
                DesignTabFunctions.UpdateFillersByDeck(this, component);

            //Remove Posts
            var isMated = Utilities.IsMated(component, this);
            bool attachment = false;
            if (isMated && component.AttachmentType != "No Attachment") attachment = true;
            if (!attachment)
                if (component.InherittedPosts.Count > 0 &&
                    component.InherittedPosts.Count <= 2)
                {
                    foreach (PostInformation postInformation in component.InherittedPosts)
                    {
                        DesignTabFunctions.DeleteComponentByGUID(this, postInformation.PostID, false, false);
                    }
                    component.InherittedPosts.Clear();
                }

            // The component's own posts are deleted when its file name is not in the fixed-post
            // list, it has attachments, and it has post locations.
            bool hasFixedPosts = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance
                    .CompsWithFixedPostLocations.Contains(component.FileName);
            if (!hasFixedPosts && component.HasAttachments && component.PostLocations.Count > 0)
            {
                foreach (PostInformation postLocation in component.PostLocations)
                {
                    DesignTabFunctions.DeleteComponentByGUID(this, postLocation.PostID, false, false);
                }
            }

            //Replace Posts
            if (component.PostLocations.Count > 0)
            {
                // Posts are rebuilt on the dependents gathered before the move, whose posts may
                // have been deleted above. They are also rebuilt on the component itself when its
                // posts are at fixed locations, and then all posts are recoloured.
                DesignPanel.UpdatePosts(component, true, 1);
                DesignPanel.UpdatePostHeights(DesignPanel, component, string.Empty);
                //we need to rebuild anything that might have had a post that got killed
                List<Component2D> componentsToRebuildPostsOn = new List<Component2D>();
                if (componentsToSLIDE.Count > 0)
                {
                    foreach (var item in componentsToSLIDE.Values)
                        componentsToRebuildPostsOn.Add(item); // we killed posts in this object
                }
                if (hasFixedPosts)
                    componentsToRebuildPostsOn.Add(component); //we killed posts in this object
                DesignTabFunctions.RebuildPosts(this, componentsToRebuildPostsOn, false);//false==showMessage
                DesignTabFunctions.RecolorAllPosts(this);
            }

            // Runs after the post rebuild, so any post left without an owner by the move is
            // removed.
            DesignTabFunctions.DeleteOrphanedPosts(this, false);

            //Rebuild Attachments + Another check on if component is specified with fixed attachment points
            UpdateComponentWithAttachment(this, component);
            // Pricing is refreshed by calling the button handler directly with null arguments. The
            // ground plane is rebuilt only when a 3D view shows.
            BtnRefreshPricing_Click(null, null);
            if (ViewPortPopup || !Mode2D)
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
        }

        /// <summary>
        /// Updates the component with attachment.
        /// </summary>
        /// <param name="designTab">The design tab.</param>
        /// <param name="component">The component.</param>
        public void UpdateComponentWithAttachment(DesignTab designTab, Component2D component)
        {
            // Posts are updated first, so they are in place before the pending rotation and the
            // attachment rebuild below.
            if (component.PostLocations.Count > 0 || component.RVPostLocations.Count > 0)
            {
                designTab.DesignPanel.UpdatePosts(component, true, string.Empty);
            }

            //this is only for fixed angled placements through Properties
            if (component.SnapAngle != 0)
            {
                // The pending snap angle is applied once and then reset to 0, so a later call does
                // not rotate the component again.
                designTab.DesignPanel.RotateComponent(component, component.SnapAngle);
                component.SnapAngle = 0;
                component.UpdateLayout();
            }

            // Each attached component is removed from the 2D panel and the 3D viewport. Every
            // attachment-bearing child's point that referenced it, including this component's own
            // point, then has its ID reset to new Guid() before UpdateAttachments6 rebuilds and
            // colours the attachments. A missing attached component is skipped.
            if (component.HasAttachments)
            {
                foreach (var ap in component.AttachmentPoints)
                {
                    Component2D comp = DesignTabFunctions.GetComponent2DFromID(designTab, ap.ID);
                    if (comp == null) continue;
                    designTab.DesignPanel.Children.Remove(comp);
                    designTab._quavivanViewport3D.DeleteComponent3D(DesignTabFunctions.GetComponent3DFromID(designTab, ap.ID));

                    //Any component2D's in the panel that has the cutGUID
                    //purge remaining ref
                    var components = designTab.DesignPanel.Children.Cast<UIElement>()
                    .Where(child => child is Component2D && (child as Component2D).HasAttachments)
                    .Select(child => child as Component2D);

                    //get all parents
                    List<Guid> parentCutIDs = new List<Guid>();
                    foreach (var cmpnt in components)
                    {
                        foreach (var cutpt in cmpnt.AttachmentPoints)
                        {
                            if (cutpt.ID == ap.ID) parentCutIDs.Add(cmpnt.ID);
                        }
                    }

                    //purge relationship with parent
                    foreach (Guid cutID in parentCutIDs)
                    {
                        Component2D parent = DesignTabFunctions.GetComponent2DFromID(designTab, cutID);
                        foreach (var parentCut in parent.AttachmentPoints)
                        {
                            if (parentCut.ID == ap.ID) parentCut.ID = new Guid();
                        }
                    }
                }
            }
            if (component.HasAttachments) UpdateAttachments6(component, designTab, true); //replace and color
            component.UpdateLayout();
            designTab.DesignPanel.InvokeComponentModified(component);
            ExecuteFunctionCalls(this, 0);
            DesignTabFunctions.RecolorSpecificAttachment(designTab, component);
        }

        /// <summary>
        /// Updates all components with attachments.
        /// </summary>
        /// <param name="designTab">The design tab.</param>
        /// <param name="replaceAttachments">if set to <c>true</c> [replace attachments].</param>
        public void UpdateAllComponentsWithAttachments(DesignTab designTab, bool replaceAttachments)
        {
            // Collects the parents first, so the removals below change DesignPanel.Children only
            // after its enumeration has finished.
            List<Component2D> CompsWithAttachments = new List<Component2D>();
            //get all list of GUIDS for parent components - have attachments
            foreach (var comp in designTab.DesignPanel.Children)
            {
                if (comp is Component2D c2d)
                {
                    if (c2d.HasAttachments)
                    {
                        CompsWithAttachments.Add(c2d);
                    }
                }
            }

            foreach (var component in CompsWithAttachments)
            {
                if (component.PostLocations.Count > 0 || component.RVPostLocations.Count > 0)
                {
                    designTab.DesignPanel.UpdatePosts(component, true, string.Empty);
                }

                if (component.SnapAngle != 0)
                {
                    designTab.DesignPanel.RotateComponent(component, component.SnapAngle);
                    component.SnapAngle = 0;
                    component.UpdateLayout();
                }

                // With replaceAttachments false, each parent only gets its posts updated, any
                // pending snap angle applied, and a layout update with a modified notification.
                // Its attached components are left in place.
                if (replaceAttachments)
                {
                    if (component.HasAttachments)
                    {
                        foreach (var ap in component.AttachmentPoints)
                        {
                            Component2D comp = DesignTabFunctions.GetComponent2DFromID(designTab, ap.ID);
                            if (comp == null) continue;
                            designTab.DesignPanel.Children.Remove(comp);
                            designTab._quavivanViewport3D.DeleteComponent3D(DesignTabFunctions.GetComponent3DFromID(designTab, ap.ID));

                            //Any component2D's in the panel that has the cutGUID
                            //purge remaining ref
                            var components = designTab.DesignPanel.Children.Cast<UIElement>()
                            .Where(child => child is Component2D && (child as Component2D).HasAttachments)
                            .Select(child => child as Component2D);

                            //get all parents
                            List<Guid> parentCutIDs = new List<Guid>();
                            foreach (var cmpnt in components)
                            {
                                foreach (var cutpt in cmpnt.AttachmentPoints)
                                {
                                    if (cutpt.ID == ap.ID) parentCutIDs.Add(cmpnt.ID);
                                }
                            }

                            //purge relationship with parent
                            foreach (Guid cutID in parentCutIDs)
                            {
                                Component2D parent = DesignTabFunctions.GetComponent2DFromID(designTab, cutID);
                                foreach (var parentCut in parent.AttachmentPoints)
                                {
                                    if (parentCut.ID == ap.ID) parentCut.ID = new Guid();
                                }
                            }
                        }
                    }
                    if (component.HasAttachments) UpdateAttachments6(component, designTab, false); //replace and color
                }
                component.UpdateLayout();
                designTab.DesignPanel.InvokeComponentModified(component);
            }
            // In 3D, or while the viewport popup is open, the colours panel is repopulated when
            // attachments were replaced. In every mode, RecolorAllAttachments also runs after
            // ExecuteFunctionCalls.
            if (!this.Mode2D || ViewPortPopup)
            {
                if (replaceAttachments) PopulateColorsPanel(this.Loading, true, true);
                DesignTabFunctions.RecolorAllAttachments(designTab);
            }
            ExecuteFunctionCalls(this, 0);
            DesignTabFunctions.RecolorAllAttachments(designTab);
        }
    }
}
