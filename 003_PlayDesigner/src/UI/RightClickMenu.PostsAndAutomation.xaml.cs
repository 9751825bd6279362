/*
 * Carries the right-click menu's handlers for a selected component: revision notes, a
 * developer-only custom data window, gray tinting of 3D meshes, rotation reset, post rebuilding
 * and mounting-type conversion, mate-vector flipping, post highlighting, cleanup on close, and
 * deck automation. The handlers share the window's _component2D, _DesignTab and _MainWindow
 * fields. Several handlers end by calling Close, so Window_Closed runs after them and may write
 * the attachment combo choices back to the component. Post handlers first recreate posts whose IDs
 * no longer resolve, then queue height, rebuild and recolor work on the dispatcher at ContextIdle.
 * Deck automation collects open mate points, shows AutomationGUI modally, gathers the chosen
 * categories into a dictionary keyed by category name, and passes it to AutomateComponentDrops or
 * AutomateRoofDrops.
 */
#region --- USING STATEMENTS ---
#region --- Native ---
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

#endregion

#region --- Third-Party ---
using PlayDesignerData;
using PlayDesignerData.XML;
using System.Reflection;
using System.Windows.Input;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Automation;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using PlayDesigner.UI.Forms;
using ComponentData = PlayDesigner.Data_Structures.ComponentData;
using PDU = PlayDesigner.Data_Structures.PDU;

#endregion
#endregion

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for RightClickMenu.xaml
    /// </summary>
    public partial class RightClickMenu : Window
    {
        /// <summary>
        /// Builds a text report for the selected component's file from the main window's
        /// revision-notes data and shows it in a modal tool window. Nothing is shown when the file
        /// name is in neither the component changes nor the mesh color changes. The clicked
        /// button's Content is read as an integer revision number.
        /// </summary>
        private void RevNotesButton_Click(object sender, RoutedEventArgs e)
        {
            // Each note overwrites this value, so after the loops it holds the revision of the
            // last note enumerated, not necessarily the highest; it stays 0 when there are no
            // notes.
            int intCurrentRevision = 0;
            string strRevNotes = string.Empty;
            bool bComponents = false, bColors = false;

            if (_MainWindow.RevisionNotesXML.ComponentChanges.ContainsKey(_component2D.FileName))
            {
                bComponents = true;
                strRevNotes = string.Format("Component Changes:\n");

                Dictionary<string, Dictionary<string, RevisionNote>> dictTemp = _MainWindow.RevisionNotesXML.ComponentChanges[_component2D.FileName].ComponentNotesDictionary;
                foreach (KeyValuePair<string, Dictionary<string, RevisionNote>> pair in dictTemp)
                {
                    Dictionary<string, RevisionNote> dictRevisions = pair.Value;
                    foreach (KeyValuePair<string, RevisionNote> childPair in dictRevisions)
                    {
                        strRevNotes += string.Format("{0} - {1}\n", childPair.Value.Revision, childPair.Value.Note);
                        // Convert.ToInt32 needs the Revision value to be numeric; a non-numeric
                        // value throws FormatException.
                        intCurrentRevision = Convert.ToInt32(childPair.Value.Revision);
                    }
                }
                // Compares the button's revision with the last recorded one. For example, if the
                // notes end at revision 3 and the button shows 5, the line "5 - [Missing]" is
                // appended.
                if (intCurrentRevision < Convert.ToInt32((sender as Button).Content))
                {
                    strRevNotes += string.Format("{0} - {1}\n", (sender as Button).Content, "[Missing]");
                }
            }
            // The mesh entry is looked up by the file name, and its MeshNotesDictionary is then
            // indexed by the same file name, so both levels must hold that key.
            if (_MainWindow.RevisionNotesXML.ColorChanges.MeshChangesDictionary.ContainsKey(_component2D.FileName))
            {
                bColors = true;

                Dictionary<string, RevisionNote> meshColorList = _MainWindow.RevisionNotesXML.ColorChanges.MeshChangesDictionary[_component2D.FileName].MeshNotesDictionary[_component2D.FileName];
                // When component notes were already written, the mesh heading is appended after a
                // blank line; otherwise it replaces the empty string.
                if (bComponents)
                    strRevNotes += string.Format("\nMesh Changes:\n");
                else
                    strRevNotes = string.Format("Mesh Changes:\n");

                foreach (KeyValuePair<string, RevisionNote> pair in meshColorList)
                {
                    strRevNotes += string.Format("{0} - {1}\n", pair.Value.Revision, pair.Value.Note);
                }

                // Every mesh name is checked against every prefix key it contains, and each match
                // appends a whole "Prefix Changes" section, so the same section can appear more
                // than once.
                foreach (string strMeshName in _MeshList)
                {
                    foreach (KeyValuePair<string, PrefixNotes> pair in _MainWindow.RevisionNotesXML.ColorChanges.PrefixChangesDictionary)
                    {
                        if (strMeshName.Contains(pair.Key))
                        {
                            strRevNotes += string.Format("\nPrefix Changes:\n");

                            foreach (KeyValuePair<string, Dictionary<string, RevisionNote>> childpair in pair.Value.PrefixNotesDictionary)
                            {
                                Dictionary<string, RevisionNote> prefixColorList = childpair.Value;
                                // Each line reads "outerKey - innerKey > note". It uses the two
                                // dictionary keys rather than the note's Revision field.
                                foreach (KeyValuePair<string, RevisionNote> childPair in prefixColorList)
                                    strRevNotes += string.Format("{0} - {1} > {2}\n", childpair.Key, childPair.Key, childPair.Value.Note);
                            }
                        }
                    }
                }
            }

            // The non-short-circuit | gives the same result as || here because both operands are
            // plain bool locals.
            if (bComponents | bColors)
            {
                StackPanel stackPanel = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Background = Brushes.LightGray
                };

                // Only the height is fixed here. The window pins its width to 575 with equal
                // MinWidth and MaxWidth, so SizeToContent.Width cannot widen it.
                ScrollViewer scrollViewer = new ScrollViewer()
                {
                    Height = 255
                };

                TextBox textBox = new TextBox()
                {
                    Text = string.Format("{0}", strRevNotes),
                    Margin = new Thickness(5),
                    BorderThickness = new Thickness(0)
                };
                scrollViewer.Content = textBox;

                stackPanel.Children.Add(scrollViewer);

                Window newWindow = new Window()
                {
                    Title = "Revision Notes",
                    Height = 300,
                    MaxHeight = 300,
                    MinHeight = 303,
                    MaxWidth = 575,
                    MinWidth = 575,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Content = stackPanel,
                    SizeToContent = SizeToContent.Width,
                    WindowStyle = WindowStyle.ToolWindow,
                    Topmost = true
                };
                // The shared stylesheet is applied before ShowDialog so its styles are in place
                // when the window first renders.
                Utilities.Utilities.ApplyStylesheet(newWindow, "pack://application:,,,/Styles.xaml");
                // ShowDialog blocks until the notes window is closed.
                newWindow.ShowDialog();
            }
        }

        //Developer-Specific Additions
        private void CustomWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the user whose User_Name equals PDU.Instance.DevUser gets past this check; for
            // anyone else the click does nothing.
            bool onlyDev = false;
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                onlyDev = true;

            if (onlyDev)
            {
                // The custom data window opens only when the loaded XML data has an entry for the
                // selected component's file name.
                Dictionary<string, PlayDesignerData.CustomComponentData> dictCustomData = DesignTabFunctions.GetCustomDataFromXML(_MainWindow, true);
                if (dictCustomData.ContainsKey(_component2D.FileName))
                {
                    CustomDataWindow win = new CustomDataWindow(_component2D, dictCustomData);
                    win.ShowDialog();
                    // After the modal window closes, its Component replaces the menu's current
                    // component, so later handlers and Window_Closed work on that object.
                    _component2D = win.Component;
                }
            }
        }

        /// <summary>
        /// Walks the model tree depth first. Nested Model3DGroups are recursed into and each
        /// GeometryModel3D leaf is handed to ColorSelectGeometry; other child types, such as
        /// lights, are skipped.
        /// </summary>
        private void ColorSelectGroup(Component3D component3D, Model3DGroup group, string prefix, Color color)
        {
            foreach (var child in group.Children)
            {
                if (child is Model3DGroup)
                {
                    ColorSelectGroup(component3D, child as Model3DGroup, prefix, color);
                }
                else if (child is GeometryModel3D)
                {
                    ColorSelectGeometry(child as GeometryModel3D, component3D.FileName, prefix, color);
                }
            }
        }

        /// <summary>
        /// Recolors one geometry whose registered mesh name starts with prefix. The MaterialGroup
        /// is cloned, every DiffuseMaterial in the clone gets a new solid brush of the given color
        /// at opacitySetting, and the clone is assigned back. Cloning gives an unfrozen copy, so
        /// brushes can be set even when the original material is frozen or shared. A material that
        /// is not a MaterialGroup is left unchanged.
        /// </summary>
        private void ColorSelectGeometry(GeometryModel3D child, string filename, string prefix, Color color)
        {
            try
            {
                GeometryModel3D g = child;
                // The hard cast throws for any Geometry3D that is not a MeshGeometry3D. The empty
                // catch below turns that into a silent skip, as it does any other exception in
                // this method.
                MeshGeometry3D mg = (MeshGeometry3D)g.Geometry;

                // The mesh name comes from MeshManager's registry for this file, so an
                // unregistered mesh leaves the model unchanged through the catch.
                string strMeshName = Data_Structures.MeshManager.Instance.GetMeshName(filename, mg);

                if (strMeshName.StartsWith(prefix))
                {
                    if (g.Material is MaterialGroup)
                    {
                        MaterialGroup mgroup;
                        mgroup = (MaterialGroup)g.Material.Clone();
                        foreach (var mat in mgroup.Children)
                        {
                            if (mat is DiffuseMaterial)
                            {
                                DiffuseMaterial dMat = (DiffuseMaterial)mat;
                                dMat.Brush = new SolidColorBrush(color);
                                // Opacity is set on the freshly created brush, which is not
                                // frozen, so the assignment is allowed.
                                dMat.Brush.Opacity = opacitySetting;
                            }
                        }
                        g.Material = mgroup;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Tints a component gray. Each Geometry entry's string value is used as the prefix, so the
        /// whole model tree is walked once per entry. A null component does nothing.
        /// </summary>
        private void ChangeOpacity(Component3D component3d)
        {
            if (component3d != null)
            {
                foreach (KeyValuePair<MeshGeometry3D, string> entry in component3d.Geometry)
                {
                    // Content is read as a Model3DGroup, the root that ColorSelectGroup recurses
                    // from.
                    ColorSelectGroup(component3d, component3d.Content as Model3DGroup, entry.Value, Colors.Gray);
                }
            }
        }

        /// <summary>
        /// Applies the same gray tint as ChangeOpacity to every Component3D in the 3D viewport, not
        /// only the selected one.
        /// </summary>
        private void btnToggleOpacity_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _DesignTab._quavivanViewport3D.Children)
            {
                if (item is Component3D)
                {
                    Component3D component3d = item as Component3D;
                    foreach (KeyValuePair<MeshGeometry3D, string> entry in component3d.Geometry)
                    {
                        ColorSelectGroup(component3d, component3d.Content as Model3DGroup, entry.Value, Colors.Gray);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the component's whole RenderTransform with an identity matrix, which also drops
        /// any translation or scale it held, and sets Rotation to 0.
        /// </summary>
        private void BtnResetRotation_Click(object sender, RoutedEventArgs e)
        {
            _component2D.RenderTransform = new MatrixTransform(new System.Windows.Media.Matrix());
            _component2D.Rotation = 0;
            // UpdateLayout forces a synchronous measure and arrange, so the calls that follow see
            // the unrotated layout.
            _component2D.UpdateLayout();
            _DesignTab.DesignPanel.InvokeComponentModified(_component2D);

            // Posts and their heights are refreshed only when the component has normal or RV post
            // locations. The rotation text is reset to "0°" only in that case too.
            if (_component2D.PostLocations.Count > 0 || _component2D.RVPostLocations.Count > 0)
            {
                _DesignTab.DesignPanel.UpdatePosts(_component2D, true, string.Empty);
                _DesignTab.DesignPanel.UpdatePostHeights(_DesignTab.DesignPanel, _component2D, string.Empty);
                DevCompRotation.Text = "0°";
            }
        }

        /// <summary>
        /// Recreates, on the given design tab, each post of the dependent whose ID no longer
        /// resolves, leaving existing posts alone. It then sets UpdatePosts.
        /// </summary>
        public void RebuildPosts(DesignTab dt, Component2D dependent)
        {
            foreach (Data_Structures.PostInformation pi in dependent.PostLocations)
            {
                Component2D post = DesignTabFunctions.GetComponent2DFromID(dt, pi.PostID);
                if (post == null)
                {
                    dt.DesignPanel.AddPost(dependent, pi, dependent.PostCap, true);
                }
            }
            this.UpdatePosts = true;
        }

        /// <summary>
        /// Same as RebuildPosts, but for RV post locations, which are added through AddRVPost
        /// without a post cap.
        /// </summary>
        public void RebuildRVPosts(DesignTab dt, Component2D dependent)
        {
            foreach (Data_Structures.PostInformation pi in dependent.RVPostLocations)
            {
                Component2D post = DesignTabFunctions.GetComponent2DFromID(dt, pi.PostID);
                if (post == null)
                {
                    dt.DesignPanel.AddRVPost(dependent, pi, true);
                }
            }
            this.UpdatePosts = true;
        }

        //Convert post mounting type to in ground
        private void ConvertPostMountingType(Guid postID)
        {
            // The dependents are read before the deletion, so the list reflects the post as it was
            // before it was removed.
            List<Component2D> dependents = DesignTabFunctions.GetDependentItemsForPostID(_DesignTab, postID);
            DesignTabFunctions.DeleteComponentByGUID(_DesignTab, postID, false, false);

            foreach (Component2D dependent in dependents)
            {
                //Normal Posts
                if (dependent.PostLocations.Count > 0)
                {
                    // Any post of this dependent whose ID no longer resolves is recreated with the
                    // dependent's PostCap. That includes the deleted post if the lookup no longer
                    // finds it.
                    foreach (Data_Structures.PostInformation pi in dependent.PostLocations)
                    {
                        Component2D post = DesignTabFunctions.GetComponent2DFromID(_DesignTab, pi.PostID);
                        if (post == null)
                        {
                            _DesignTab.DesignPanel.AddPost(dependent, pi, dependent.PostCap, true);
                        }
                    }

                    // Dispatcher.Invoke blocks until the delegate has run. At ContextIdle, pending
                    // higher-priority work such as layout and render runs first, so the new posts
                    // are in place before heights are set for the "In_Ground" type.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        _DesignTab.DesignPanel.UpdatePosts(dependent, true, 1, "In_Ground");
                        _DesignTab.DesignPanel.UpdatePostHeights(_DesignTab.DesignPanel, dependent, "In_Ground");
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }

                //RV Posts
                if (dependent.RVPostLocations.Count > 0)
                {
                    // RV posts are rebuilt through DesignTabFunctions.RebuildPosts for this single
                    // dependent, also after higher-priority dispatcher work has run.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        DesignTabFunctions.RebuildPosts(_DesignTab, new List<Component2D> { dependent }, false);
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
            
            // All posts are recolored only when the tab is not in 2D mode.
            if (!_DesignTab.Mode2D)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    DesignTabFunctions.RecolorAllPosts(_DesignTab);
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// The button's Tag must hold the post's GUID as text, because new Guid throws
        /// FormatException for any other string. After the conversion, post counts are recalculated
        /// and the menu closes, which runs Window_Closed.
        /// </summary>
        private void ConvertPostMountingTypeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = (sender as Button);

                if (b.Tag != null)
                {
                    Guid postGuid = new Guid(b.Tag.ToString());
                    ConvertPostMountingType(postGuid);

                    DesignTabFunctions.ReCalcPostSMCounts(_DesignTab);
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Reverses every mate point's direction vector. For example, (1, 0) becomes (-1, 0) and
        /// (0.5, -2) becomes (-0.5, 2).
        /// </summary>
        private void ModifyVectorsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_component2D.MatePoints.Count > 0)
            {
                foreach (MatePoint mp in _component2D.MatePoints)
                {
                    double x = mp.Vector.X * -1;
                    double y = mp.Vector.Y * -1;
                    mp.Vector = new System.Windows.Vector(x, y);
                }
            }
            // Markings are removed in both branches. When ShowSpecialMarkings is on, they are
            // drawn again so they show the flipped vectors.
            if (!_MainWindow.ShowSpecialMarkings)
                DesignTabFunctions.RemoveAllMarkings(_DesignTab);
            else
            {
                DesignTabFunctions.RemoveAllMarkings(_DesignTab);
                DesignTabFunctions.ShowAllMarkings(_DesignTab);
                _MainWindow.ShowSpecialMarkings = true;
            }
            this.Close();
        }
        /// <summary>
        /// Shows the selected name with the window position rounded to whole units. For example,
        /// Left 120.6 and Top 45.2 give "Name (121, 45)".
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            double x = Math.Round(this.Left, 0);
            double y = Math.Round(this.Top, 0);

            string strLocationResults = string.Format("{0}, {1}", x, y);
            this.Title = string.Format("{0} ({1})", SelectedComponentName, strLocationResults);
        }

        /// <summary>
        /// Cycles the selected component's "Posts_" color: Red goes to Yellow, Purple to Lime
        /// Green, Lime Green to Purple, and anything else, including Yellow, goes to Red. A
        /// per-component override in ColorOverrides takes priority over the scheme color.
        /// Components without a "Posts_" prefix are untouched, and any exception is swallowed.
        /// </summary>
        private void HighlightPostsBtn_Click(object sender, RoutedEventArgs e)
        { 
            try
            {
                Component3D thisComponent3D = DesignTabFunctions.GetComponent3DFromID(_DesignTab, _component2D.ID);

                List<String> ColorOptions = DesignTabFunctions.GetPrefixListForComponent(thisComponent3D);
                if (ColorOptions.Contains("Posts_"))
                {
                    string CurrentPostColor = _DesignTab.KCD_Data.ColorScheme.GetColorFromPrefix("Posts_");

                    if (_component2D.ColorOverrides.ContainsKey("Posts_"))
                        CurrentPostColor = _component2D.ColorOverrides["Posts_"];

                    switch (CurrentPostColor)
                    {
                        case "Red":
                            DesignTabFunctions.RecolorComponentByPrefix(_DesignTab, thisComponent3D, "Posts_", "Yellow");
                            break;
                        case "Purple":
                            DesignTabFunctions.RecolorComponentByPrefix(_DesignTab, thisComponent3D, "Posts_", "Lime Green");
                            break;
                        case "Lime Green":
                            DesignTabFunctions.RecolorComponentByPrefix(_DesignTab, thisComponent3D, "Posts_", "Purple");
                            break;
                        default: //Use Red as default
                            DesignTabFunctions.RecolorComponentByPrefix(_DesignTab, thisComponent3D, "Posts_", "Red");
                            break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Undoes the menu's temporary effects on close. It restores the canvas background and
        /// opacity, clears markings unless they are switched on, and hides the use zone and guides
        /// when their toggles are visible but unchecked. It then copies the attachment selection
        /// onto the component.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                this._component2D.CanvasBackground = System.Windows.Media.Brushes.Transparent;
                if (this._component2D.Content is Canvas)
                {
                    (this._component2D.Content as Canvas).Opacity = 1;
                }
                if (!this._MainWindow.ShowSpecialMarkings)
                    DesignTabFunctions.RemoveAllMarkings(this._DesignTab);

                //Hide the Use Zone
                if ((this._DesignTab.btnASTMZone.Visibility == Visibility.Visible && this._DesignTab.btnASTMZone.IsChecked == false) ||
                    (this._DesignTab.btnCSAZone.Visibility == Visibility.Visible && this._DesignTab.btnCSAZone.IsChecked == false))
                {
                    // The use zone is hidden, and the ASTMUseZone project setting is passed along
                    // as the check state.
                    bool UseChecked = false;
                    if (Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                        UseChecked = true;
                    this._DesignTab.RefreshUseZone(Visibility.Hidden, UseChecked);
                }

                // Guides are hidden on every Component2D in the panel only when the guides toggle
                // is visible and unchecked.
                if (this._DesignTab.btnShowGuides.Visibility == Visibility.Visible && this._DesignTab.btnShowGuides.IsChecked == false)   //If toggle show guides not active, hide all guides
                {
                    foreach (var child in this._DesignTab.DesignPanel.Children)
                    {
                        if (child is Component2D)
                        {
                            Component2D cmp = child as Component2D;
                            if (cmp != null)
                            {
                                cmp.GUIDE_Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }

                //Update Attachment Information
                if (this.PopulateAttachmentCb)
                {
                    if (this.AttachmentCb.SelectedIndex >= 0)
                    {
                        // The type text is the part after the first colon of the selected item's
                        // ToString. For a ComboBoxItem with content "Bolt-On", ToString gives
                        // "System.Windows.Controls.ComboBoxItem: Bolt-On", which yields "Bolt-On".
                        this._component2D.AttachmentType = this.AttachmentTypeCb.Items[this.AttachmentTypeCb.SelectedIndex].ToString().Split(':')[1].TrimStart();
                        if ((this.AttachmentCb.Items[this.AttachmentCb.SelectedIndex] as ComboBoxItem) != null)
                            if ((this.AttachmentCb.Items[this.AttachmentCb.SelectedIndex] as ComboBoxItem).Tag != null)
                                this._component2D.AttachmentFilename = (this.AttachmentCb.Items[this.AttachmentCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                        // ModifiedComponent2D points at the same component object. Every one of
                        // its attachment points then receives the chosen type and filename.
                        this.ModifiedComponent2D = this._component2D;
                        foreach (AttachmentPoint ap in this.ModifiedComponent2D.AttachmentPoints)
                        {
                            ap.Type = this._component2D.AttachmentType;
                            ap.Filename = this._component2D.AttachmentFilename;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the console, and the cleanup steps after the failing
                // one are skipped.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Climbs a fixed chain of parents from the design panel: Border, Grid, ScrollViewer,
        /// Border, Grid, Grid, Border, then DesignTab. Any change to that nesting in the XAML
        /// changes what this returns.
        /// </summary>
        DesignTab GetDesignTabFromDesignPanel(PanelControl2D dp)
        {
            Border border = dp.Parent is Border 
                ? ((((((dp.Parent as Border).Parent as Grid).Parent as ScrollViewer).Parent as Border).Parent as Grid).Parent as Grid).Parent as Border 
                : null;
            return border.Parent as DesignTab;
        }

        private void AutomationBtn_Click(object sender, RoutedEventArgs e)
        {
            // The selected component's parent is taken to be the 2D design panel, and the tab is
            // found from it.
            PanelControl2D dp2d = this._component2D.Parent as PanelControl2D;
            DesignTab dt = null;
            dt = GetDesignTabFromDesignPanel(dp2d);

            // Maps a category name such as "Climbers" to the data the GUI selected for that
            // category. Each key is added at most once.
            Dictionary<string, Dictionary<int, List<ComponentData>>> AutomationDataCollection = new Dictionary<string, Dictionary<int, List<ComponentData>>>();

            // Only components of the "Decks" family automate. For any other family the click just
            // closes the menu.
            if (this._component2D.Family == "Decks")
            {
                //Determine Mate Points Shared between components
                Dictionary<Guid, Component2D> SharingItemList = dp2d.GetComponentsThatShareMatesWith(new Data_Structures.ComponentType(this._component2D), true); //clean the component list so there are no duplicate decks

                //First Deck
                if (SharingItemList.Count == 0)
                {
                    // With no neighbouring components, the deck's own mate points are offered.
                    // Each one's Parent is set to the deck so downstream code knows its owner.
                    foreach (MatePoint mp in this._component2D.MatePoints)
                        mp.Parent = this._component2D;

                    // ShowDialog blocks, so the switches and text boxes read below hold the user's
                    // final choices.
                    AutomationGUI cleanAG = new AutomationGUI(dt, this._component2D.MatePoints);

                    cleanAG.ShowDialog();

                    // Roof categories are collected even when CanAutomate is false, so roofs can
                    // still be placed on their own.
                    if (cleanAG.RoofsPlasticSwitch.IsChecked == true)
                    {
                        if (!AutomationDataCollection.ContainsKey("Roofs - Plastic"))
                            AutomationDataCollection.Add("Roofs - Plastic", cleanAG.SelectedRoofsPlastic);
                    }
                    if (cleanAG.RoofsMetalSwitch.IsChecked == true)
                    {
                        if (!AutomationDataCollection.ContainsKey("Roofs - Metal"))
                            AutomationDataCollection.Add("Roofs - Metal", cleanAG.SelectedRoofsMetal);
                    }
                    if (cleanAG.CanAutomate)
                    {
                        if (cleanAG.TransferStationSwitch.IsChecked == true)
                        {
                            if (!AutomationDataCollection.ContainsKey("Access Components"))
                                AutomationDataCollection.Add("Access Components", cleanAG.TransferStationDictionary);
                        }
                        // Counts are compared with the literal "0". An empty box or "00" counts as
                        // non-zero and adds the category.
                        if (cleanAG.ClimbersEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Climbers"))
                                AutomationDataCollection.Add("Climbers", cleanAG.SelectedClimbers);
                        }
                        if (cleanAG.SlidesPlasticEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Slides - Plastic"))
                                AutomationDataCollection.Add("Slides - Plastic", cleanAG.SelectedSlidesPlastic);
                        }
                        if (cleanAG.SlidesMetalEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Slides - Metal"))
                                AutomationDataCollection.Add("Slides - Metal", cleanAG.SelectedSlidesMetal);
                        }
                        if (cleanAG.PanelsElevatedEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Panels - Elevated"))
                                AutomationDataCollection.Add("Panels - Elevated", cleanAG.SelectedPanelsElevated);
                        }

                        AutomateComponentDrops(this._component2D, dt, this._component2D.MatePoints, AutomationDataCollection, cleanAG);
                    }
                    // AutomateComponentDrops places the roofs itself, so roofs run here only when
                    // it does not.
                    else if (cleanAG.RoofsPlasticSwitch.IsChecked == true || cleanAG.RoofsMetalSwitch.IsChecked == true)
                    {
                        AutomateRoofDrops(this._component2D, dt, AutomationDataCollection, cleanAG);
                    }
                }

                //More than 1 deck
                else
                {
                    // Keys are mate points in the selected deck's coordinates. The first
                    // dictionary lists every component with a mate at that point, the second keeps
                    // the first mate found there, and CalcOffsets stores each component's mate
                    // heights by point.
                    Dictionary<System.Windows.Point, List<Component2D>> TranslatedMatePointDictionary = new Dictionary<System.Windows.Point, List<Component2D>>();
                    Dictionary<System.Windows.Point, MatePoint> TranslatedMateDataDictionary = new Dictionary<System.Windows.Point, MatePoint>();
                    Dictionary<Guid, Dictionary<System.Windows.Point, double>> CalcOffsets = new Dictionary<Guid, Dictionary<System.Windows.Point, double>>();

                    // Post families are compared in upper case and never take part in the mate
                    // search.
                    List<string> ExceptionList = new List<string> 
                    { 
                        "POSTS", 
                        "POST CAPS", 
                        "POSTS - REVOLUTION", 
                        "POSTS - REVOLUTION - NO CAP" 
                    };

                    // Scans every non-post component on the panel; the earlier sharing list only
                    // decides which branch runs.
                    IEnumerable<Component2D> NewSharingItemList = from child in dp2d.Children.Cast<UIElement>()
                                                                  where child is Component2D
                                                                  && !ExceptionList.Contains((child as Component2D).Family.ToUpper())
                                                                  select child as Component2D;
                    List<Component2D> NewSharingItems = NewSharingItemList.ToList();
                    foreach (Component2D item in NewSharingItems)
                    {
                        foreach (var mp in item.MatePoints)
                        {
                            // The mate is mapped into the selected deck's coordinates and rounded
                            // so that nearly matching points share a key. For example, (100.4,
                            // 50.6) and (99.6, 51.2) both become (100, 51).
                            System.Windows.Point p = item.TranslatePoint(mp.Point, this._component2D);
                            p.X = Math.Round(p.X, 0);
                            p.Y = Math.Round(p.Y, 0);
                            // mp2 refers to the same mate point object, so TranslatedPoint is
                            // stored on the component's own mate point.
                            MatePoint mp2 = mp;
                            mp2.TranslatedPoint = p;

                            if (!TranslatedMatePointDictionary.ContainsKey(p))
                            {
                                // The first component seen at a point also supplies the mate data
                                // kept for that point.
                                TranslatedMatePointDictionary.Add(p, new List<Component2D> { item });

                                if(!TranslatedMateDataDictionary.ContainsKey(p))
                                {
                                    TranslatedMateDataDictionary.Add(p, mp2 );
                                }
                            }
                            else
                            {
                                TranslatedMatePointDictionary[p].Add(item);
                            }

                            //Calculate offset to be used later.
                            if (!CalcOffsets.ContainsKey(item.ID))
                                CalcOffsets.Add(item.ID, new Dictionary<System.Windows.Point, double>() { { p, mp.Height } });
                            else
                            {
                                // Only the first height seen at each rounded point is kept per
                                // component.
                                if (!CalcOffsets[item.ID].ContainsKey(p))
                                    CalcOffsets[item.ID].Add(p, mp.Height);
                            }
                        }
                    }

                    // A deck's mate point goes into the result only when
                    // EvaluateComponentMatePoint returns false for it. The same point can appear
                    // once for each deck at that location.
                    List<MatePoint> FilteredMatePointResultList = new List<MatePoint>();
                    foreach (KeyValuePair<System.Windows.Point, List<Component2D>> pair in TranslatedMatePointDictionary)
                    {
                        foreach (Component2D child in pair.Value)
                        {
                            //skip calculating these components
                            if (ExceptionList.Contains(child.Family.ToUpper()) || child.Family.ToUpper().Contains("REVOLUTION"))
                                continue;

                            //Skip calculating for missing ramps
                            if (child.Family.ToUpper() == "RAMPS" && child.DesignHeight == 0)
                                continue;

                            //Let the decks component automate within automation
                            if (child.Family.ToUpper() != "DECKS")
                                continue;

                            string matchingIDs = string.Empty;
                            if (!dp2d.EvaluateComponentMatePoint(child, pair.Key, pair.Value,
                                CalcOffsets, ref matchingIDs))
                            {
                                // The new mate point carries only the point, its owning deck, and
                                // the vector copied from the first mate recorded there.
                                MatePoint temp = new MatePoint()
                                {
                                    Point = pair.Key,
                                    Parent = child
                                };
                                if (TranslatedMateDataDictionary.ContainsKey(temp.Point))
                                    temp.Vector = TranslatedMateDataDictionary[temp.Point].Vector;
                                FilteredMatePointResultList.Add(temp);
                            }
                        }
                    }

                    // From here the flow matches the single-deck branch, but the GUI and drops
                    // work on the filtered mate points.
                    AutomationGUI ag = new AutomationGUI(dt, FilteredMatePointResultList);
                    ag.ShowDialog();

                    if (ag.RoofsPlasticSwitch.IsChecked == true)
                    {
                        if (!AutomationDataCollection.ContainsKey("Roofs - Plastic"))
                            AutomationDataCollection.Add("Roofs - Plastic", ag.SelectedRoofsPlastic);
                    }
                    if (ag.RoofsMetalSwitch.IsChecked == true)
                    {
                        if (!AutomationDataCollection.ContainsKey("Roofs - Metal"))
                            AutomationDataCollection.Add("Roofs - Metal", ag.SelectedRoofsMetal);
                    }
                    if (ag.CanAutomate)
                    {
                        if (ag.TransferStationSwitch.IsChecked == true)
                        {
                            if (!AutomationDataCollection.ContainsKey("Access Components"))
                                AutomationDataCollection.Add("Access Components", ag.TransferStationDictionary);
                        }
                        if (ag.ClimbersEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Climbers"))
                                AutomationDataCollection.Add("Climbers", ag.SelectedClimbers);
                        }
                        if (ag.SlidesPlasticEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Slides - Plastic"))
                                AutomationDataCollection.Add("Slides - Plastic", ag.SelectedSlidesPlastic);
                        }
                        if (ag.SlidesMetalEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Slides - Metal"))
                                AutomationDataCollection.Add("Slides - Metal", ag.SelectedSlidesMetal);
                        }
                        if (ag.PanelsElevatedEVTb.Text != "0")
                        {
                            if (!AutomationDataCollection.ContainsKey("Panels - Elevated"))
                                AutomationDataCollection.Add("Panels - Elevated", ag.SelectedPanelsElevated);
                        }

                        AutomateComponentDrops(this._component2D, dt, FilteredMatePointResultList, AutomationDataCollection, ag);
                    }
                    else if (ag.RoofsPlasticSwitch.IsChecked == true || ag.RoofsMetalSwitch.IsChecked == true)
                    {
                        AutomateRoofDrops(this._component2D, dt, AutomationDataCollection, ag);
                    }
                }
            }
            // The menu closes whether or not automation ran, which triggers Window_Closed.
            this.Close();
        }
    }
}
