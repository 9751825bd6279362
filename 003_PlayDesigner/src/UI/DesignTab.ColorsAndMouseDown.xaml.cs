/*
 * Covers several parts of the design tab: surcharge warnings when too many colors are used,
 * starting drags of library parts from the two tree views, showing or hiding color swatches by
 * face prefix, setting up the 3D ground plane, handling viewport presses and the right-click menu,
 * and reacting to tab switches. The tree-view press handlers store the pressed tree in
 * _treeviewsender and the item's ComponentData in _draggedComponentData and
 * _ActivedraggedComponentData. The drag handlers then read those fields, so a press must come
 * before any drag. The right-click path edits or deletes the selected component through the
 * RightClickMenu dialog and then rebuilds posts, attachments and pricing. A delete can also place
 * a substitute swing bay and up to two seats.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

using PlayDesignerData;
using PlayDesignerData.COLOR;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows one "Color Surcharge" message box when the design has more than four powder coat
        /// colors or more than two PlayTuff colors. The warning appears only if the config setting
        /// ColorWarning is on and the panel holds more than one Component2D. It adds up the
        /// surcharge part prices for each limit that is exceeded.
        /// </summary>
        public void ColorWarning(DesignTab dt, bool openingKCD, bool refreshOverrideCounts)
        {
            // When openingKCD is true the method returns at once, without refreshing counts and
            // without warning.
            if (!openingKCD)
            {
                // The counts are refreshed before the comparisons below, so the Count values
                // reflect the current overrides on dt.
                if (refreshOverrideCounts)
                    DesignTabFunctions.RefreshDesignTabColorOverrideCount(dt);

                // The limits are compared with a strict greater-than, so 5 powder coat colors warn
                // and exactly 4 do not. Likewise 3 PlayTuff colors warn and 2 do not.
                int maxPowderCoatColors = 4;
                int maxPlayTuffColors = 2;

                // Collects every DesignPanel child that is a Component2D. The query is lazy, so
                // Count() below re-enumerates the children at the moment it is called.
                IEnumerable<Component2D> designComponents = dt.DesignPanel.Children.Cast<UIElement>().
                    Where(child => child is Component2D).Select(child => child as Component2D);

                //checking if more than one, to disregard the mat or pea pea
                if (MainWindow.PlayDesignerConfigSettings.ColorWarning && designComponents.Count() > 1)
                {
                    // The outer test passes if either limit is exceeded; the two inner tests then
                    // decide which product names and prices are added.
                    if (dt.ColorableItem_Powdercoat.Count > maxPowderCoatColors || dt.ColorableItem_PlayTuff.Count > maxPlayTuffColors)
                    {
                        // productType collects the names for the message text, and totalPrice adds
                        // up the surcharge part price for each exceeded kind.
                        string productType = string.Empty;
                        double totalPrice = 0.0;

                        // Powdercoat is always added first, so the name order in the message is
                        // fixed.
                        if (dt.ColorableItem_Powdercoat.Count > maxPowderCoatColors)
                        {
                            productType = productType + "Powdercoat";
                            totalPrice = totalPrice + DesignTabFunctions.GetPriceForPart("SC_Powdercoat");
                        }

                        // Example: with 5 powder coat and 3 PlayTuff colors, productType becomes
                        // "Powdercoat" here and then "Powdercoat and PlayTuff" below.
                        if (ColorableItem_PlayTuff.Count > maxPlayTuffColors)
                        {
                            totalPrice += DesignTabFunctions.GetPriceForPart("SC_PlayTuff");

                            // The joining word " and " is added only when Powdercoat is already in
                            // the text, so PlayTuff alone reads just "PlayTuff".
                            if (productType == string.Empty) productType = productType + "PlayTuff";
                            else productType = productType + " and PlayTuff";
                        }

                        // The message box appears only when at least one product name was added.
                        if (productType != string.Empty)
                        {
                            // The format uses {0} twice, so the same product text fills both the
                            // limit sentence and the BOM surcharge sentence.
                            MessageBox.Show(string.Format("You have exceeded the limit for {0} colors. Please check your Bill of Materials (BOM) for {0} Surcharges.", productType),
                                "Color Surcharge");
                        }
                    }
                }
            }
        }

        #region TreeView Events
        /// <summary>
        /// Runs on a left press in the parts library tree, before the tree handles it. It keeps the
        /// tree as the drag source, finds the TreeViewItem under the cursor, and stores that item's
        /// ComponentData for the drag handlers. It then passes the item, which may be null, on to
        /// TVI_Family_MouseDown.
        /// </summary>
        private void TrvLibraryParts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                
                TreeView _treeview = sender as TreeView;

                if (_treeview != null)
                {
                    // TrvLibraryParts_DragImage reads _treeviewsender later and uses it as the
                    // source of DoDragDrop, so it must be set during the press.
                    _treeviewsender = _treeview;
                    if (_treeview != null)
                    {
                        // Hit-tests at the cursor position relative to the tree. The "as" cast
                        // gives null when no TreeViewItem lies under the point.
                        TreeViewItem item = Utilities.Utilities.GetUIElementFromParent(typeof(TreeViewItem), _treeview, e.GetPosition(_treeview)) as TreeViewItem;
                        if (item != null)
                        {
                            if (item.Tag != null)
                            {
                                // The "as" cast gives null for an item whose Tag holds something
                                // other than ComponentData, and then neither drag field is
                                // changed.
                                ComponentData testItemDataType = item.Tag as ComponentData;

                                if (testItemDataType != null)
                                {
                                    if (testItemDataType != null)
                                    {
                                        // Both fields get the same data, but they have different
                                        // lifetimes. Each drag handler clears
                                        // _draggedComponentData once its drag is done, while
                                        // _ActivedraggedComponentData stays set. PreviewMouseMove
                                        // needs both fields, so one press starts at most one drag
                                        // from mouse movement.
                                        _draggedComponentData = testItemDataType;
                                        _ActivedraggedComponentData = testItemDataType;
                                    }
                                }
                            }
                        }

                        // Called even when no item was hit or the Tag was not ComponentData, so
                        // TVI_Family_MouseDown must accept a null item.
                        TVI_Family_MouseDown(item, e);
                    }
                    else
                    {
                        _draggedComponentData = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the press handling is only written to the console, and the
                // event goes on as normal.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as the parts tree handler, for the theme parts tree. It differs in three
        /// ways: _treeviewsender is set before the null check, the press is passed to
        /// TVI_ThemeFamily_MouseDown, and a sender that is not a TreeView clears
        /// _draggedComponentData.
        /// </summary>
        private void TrvLibraryThemeParts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TreeView _treeview = sender as TreeView;

                // Because this assignment comes before the null check, a sender that is not a
                // TreeView leaves _treeviewsender null for a later drag.
                _treeviewsender = _treeview;

                if (_treeview != null)
                {
                    TreeViewItem item = Utilities.Utilities.GetUIElementFromParent(typeof(TreeViewItem), _treeview, e.GetPosition(_treeview)) as TreeViewItem;
                    if (item != null)
                    {
                        if (item.Tag != null)
                        {
                            ComponentData testItemDataType = item.Tag as ComponentData;

                            if (testItemDataType != null)
                            {
                                if (testItemDataType != null)
                                {
                                    _draggedComponentData = testItemDataType;
                                    _ActivedraggedComponentData = testItemDataType;
                                }
                            }
                        }
                    }
                    // As in the parts tree, the family handler gets the item even when it is null.
                    TVI_ThemeFamily_MouseDown(item, e);
                }
                else
                {
                    _draggedComponentData = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Starts a drag from the stored _treeviewsender, using the part kept in
        /// _ActivedraggedComponentData by the last tree press. It loads a new Component2D from the
        /// library file and gives it the preferred design height for the current age range. After
        /// the drop it refreshes the height fields.
        /// </summary>
        private void TrvLibraryParts_DragImage(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int designHeight;

                // Looks up the part's preferred design height for KCD_Data.AgeRange. Example: if
                // the dictionary has no entry for that range, designHeight is 0.
                designHeight = _ActivedraggedComponentData.AgeSettings.PrefDesignHeight.ContainsKey(KCD_Data.AgeRange) ? _ActivedraggedComponentData.AgeSettings.PrefDesignHeight[KCD_Data.AgeRange] : 0;

     
                if (_ActivedraggedComponentData != null)
                {
                    string _filename = _ActivedraggedComponentData.FileName;
                    // A new Component2D is loaded from the library file for each drag, so the
                    // dropped object is separate from the tree's ComponentData.
                    PlayDesigner.Data_Structures.Component2D _tempComponent = PlayDesigner.Utilities.Utilities.LoadComponent2D(_filename, _LibraryPath);
 
                    // The height is applied only when the age range, upper-cased, exactly equals
                    // one of the ValidAgeRanges enum names. Otherwise the loaded component keeps
                    // its own DesignHeight.
                    var lsNames = Enum.GetNames(typeof(PlayDesignerData.ValidAgeRanges)).ToList();

                    if (_tempComponent != null)
                    {
                        if (lsNames.Contains(KCD_Data.AgeRange.ToUpper()))
                            _tempComponent.DesignHeight = designHeight;

                        Mouse.SetCursor(Cursors.Wait);
                        // DoDragDrop blocks until the drop finishes or is cancelled, so
                        // RefreshHeightFields below runs only after the drop is complete.
                        DragDrop.DoDragDrop(_treeviewsender, _tempComponent, DragDropEffects.Move);

                        RefreshHeightFields();
                    }
                    // Clearing this field stops PreviewMouseMove from starting a second drag for
                    // the same press. _ActivedraggedComponentData keeps its value.
                    _draggedComponentData = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Starts a drag as soon as the mouse moves over a tree while both drag fields are set,
        /// which after a press on a part item is right away. The file comes from
        /// _draggedComponentData and the height from _ActivedraggedComponentData. The same load,
        /// height and refresh steps as DragImage follow.
        /// </summary>
        private void TrvLibraryParts_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_ActivedraggedComponentData != null && sender is TreeView)
                {
                    int designHeight;

                    // The same height lookup as in DragImage: the preferred height for
                    // KCD_Data.AgeRange, or 0 when there is no entry.
                    designHeight = _ActivedraggedComponentData.AgeSettings.PrefDesignHeight.ContainsKey(KCD_Data.AgeRange) ? _ActivedraggedComponentData.AgeSettings.PrefDesignHeight[KCD_Data.AgeRange] : 0;

                    TreeView _treeview = sender as TreeView;
                    // _draggedComponentData is null after an earlier drag or after a press that
                    // did not hit a part item, and then no drag starts.
                    if (_treeview != null && _draggedComponentData != null)
                    {
                        string _filename = _draggedComponentData.FileName;
                        string family = _draggedComponentData.Family;
                        PlayDesigner.Data_Structures.Component2D _tempComponent = PlayDesigner.Utilities.Utilities.LoadComponent2D(_filename, _LibraryPath);

                        var lsNames = Enum.GetNames(typeof(PlayDesignerData.ValidAgeRanges)).ToList();

                        if (_tempComponent != null)
                        {
                            if (lsNames.Contains(KCD_Data.AgeRange.ToUpper()))
                                _tempComponent.DesignHeight = designHeight;

                            Mouse.SetCursor(Cursors.Wait);
                            // This drag uses the tree that raised the move event, not
                            // _treeviewsender.
                            DragDrop.DoDragDrop(_treeview, _tempComponent, DragDropEffects.Move);

                            RefreshHeightFields();
                        }
                        // Cleared after the drag so that further moves while the button is still
                        // held do not start another drag.
                        _draggedComponentData = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region ColorOverrides

        /// <summary>
        /// Shows only the override swatches that are valid for a face. For each color pair setting
        /// of the face prefix, it gets the core colors for the material named in the control's
        /// tooltip. It finds the OverridePanel expander whose header equals the core name and hides
        /// each radio button with no matching color. When reset is set, it checks the first visible
        /// button and applies it through BtnOverrideChanged_Click.
        /// </summary>
        private void SyncOverrideFaceWithCore(Control control, string facePrefix, bool reset)
        {
            try
            {
                // exp is declared outside the loop, so a setting with no matching expander reuses
                // the expander found for the previous setting.
                Expander exp = null;
                List<ColorPairSetting> pairs = ColorManager.Instance.ColorPairNameFromList.LookupColorSettingsFromFacePrefix(facePrefix);
                foreach (ColorPairSetting setting in pairs)
                {
                    String coreMaterial = ColorManager.Instance.ColorPairNameFromList.LookupCoreMaterialFromFacePrefix(facePrefix);

                    // The control's tooltip text is used as the material name when looking up the
                    // core colors.
                    List<KeyValuePair<string, Color>> cpList = ColorManager.Instance.GetCoreColors(control.ToolTip.ToString(), setting.CoreName, setting.CoreMaterial);

                    // If several expanders have the same header, the last one wins.
                    foreach (UIElement child in OverridePanel.Children)
                    {
                        if (child is Expander)
                        {
                            Expander e = child as Expander;
                            if (e != null)
                            {
                                if (e.Header.ToString() == setting.CoreName)
                                    exp = e;
                            }
                        }
                    }

                    // When no expander has been found, the empty WrapPanel makes the button loop
                    // below do nothing.
                    WrapPanel wrapPanel = new WrapPanel();

                    if (exp != null)
                        wrapPanel = exp.Content as WrapPanel;

                    bool set = true;

                    foreach (UIElement eui in wrapPanel.Children)
                    {
                        RadioButton button = eui as RadioButton;

                        if (button != null)
                        {
                            // A button matches when the text of a core color equals the text of
                            // its Background brush, or when the color's name key equals its
                            // tooltip.
                            var test = cpList.Where(color => color.Value.ToString() == button.Background.ToString() || color.Key == button.ToolTip.ToString());

                            // Hidden keeps the button's layout space, so the other swatches do not
                            // move.
                            if (test.Count() == 0)
                                button.Visibility = Visibility.Hidden;
                            else
                            {
                                button.Visibility = Visibility.Visible;

                                if (reset)
                                {
                                    // The set flag makes sure only the first visible button of
                                    // each setting is checked and applied; later visible buttons
                                    // keep their state.
                                    if (set)
                                    {
                                        button.IsChecked = true;
                                        BtnOverrideChanged_Click(button, null);
                                        set = false;
                                    }
                                }
                            }
                        }
                    }

                  }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining settings and is only written to the console.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as SyncOverrideFaceWithCore for ColorsPanel or ActiveColorsPanel, chosen
        /// by the panel string. First it turns the control's tooltip, a full color name, into the
        /// short color Name, using the material of the colorable item for the face prefix. With
        /// reset set, the first visible swatch of each setting is checked, applied through
        /// ColorChanged and given a selection border, and the other visible swatches lose their
        /// border.
        /// </summary>
        private void SetSecondaryPanelColorVisibility(Control control, string panel, string facePrefix, bool reset)
        {
            try
            {
                Expander exp = null;

                string materialName = control.ToolTip.ToString();
                // This default instance is replaced only when an item exists for the prefix. If
                // none exists, matNameTest stays an empty string, and that empty string is what
                // gets passed to GetCoreColors.
                ColorableItem colorableItem = new ColorableItem();
                string matNameTest = string.Empty;
                if (ColorManager.Instance.GetColorableItemByPrefix(facePrefix) != null)
                {
                    colorableItem = ColorManager.Instance.GetColorableItemByPrefix(facePrefix);
                    string mtlName = colorableItem.Material;

                    if (ColorManager.Instance.MaterialColorDictionary.ContainsKey(mtlName))
                    {
                        Dictionary<string, MaterialColor> colors = ColorManager.Instance.MaterialColorDictionary[mtlName];

                        // Finds the material color whose FullName equals the tooltip text. If more
                        // than one matches, the last match's Name is used.
                        foreach (KeyValuePair<string, MaterialColor> kvp in colors)
                        {
                            if (kvp.Value.FullName == materialName)
                                matNameTest = kvp.Value.Name;
                        }

                        // Falls back to the tooltip text when no FullName matched.
                        if (matNameTest == string.Empty)
                            matNameTest = materialName;
                    }
                    else
                        matNameTest = materialName;
                }

                // Nothing is shown or hidden when the pair list is empty.
                if (ColorManager.Instance.ColorPairNameFromList.Count > 0)
                {
                    // This inner try has an empty catch, so any exception in the pair loop ends
                    // all remaining settings silently, without a console message.
                    try
                    {
                        if (ColorManager.Instance.ColorPairNameFromList.LookupColorSettingsFromFacePrefix(facePrefix).Count > 0)
                        {
                            List<ColorPairSetting> pairs = ColorManager.Instance.ColorPairNameFromList.LookupColorSettingsFromFacePrefix(facePrefix);
                            foreach (ColorPairSetting colorSetting in pairs)
                            {
                                
                                String coreMaterial = ColorManager.Instance.ColorPairNameFromList.LookupCoreMaterialFromFacePrefix(facePrefix);
                                List<KeyValuePair<string, Color>> cpList = ColorManager.Instance.GetCoreColors(matNameTest, colorSetting.CoreName, colorSetting.CoreMaterial);

                                // Any other panel value leaves exp as it was, which is null or the
                                // expander from the previous setting.
                                if (panel == "ColorsPanel")
                                {
                                    // First() throws when no expander has the core name as its
                                    // header, and Cast<Expander> throws when ColorsPanel holds a
                                    // child that is not an Expander. Either exception lands in the
                                    // empty catch above.
                                    exp = ColorsPanel.Children.Cast<Expander>().Where(expander => expander.Header.ToString() == colorSetting.CoreName).First();
                                }
                                else if (panel == "ActiveColorsPanel")
                                {
                                    // Unlike the ColorsPanel branch, this loop skips children that
                                    // are not expanders and never throws. If headers repeat, the
                                    // last match wins.
                                    foreach (UIElement child in ActiveColorsPanel.Children)
                                    {
                                        if (child is Expander && (child as Expander).Header.ToString() == colorSetting.CoreName)
                                            exp = child as Expander;
                                    }
                                }

                                WrapPanel wrapPanel = new WrapPanel();

                                if (exp != null)
                                    wrapPanel = exp.Content as WrapPanel;

                                // Guards against an expander whose Content is not a WrapPanel.
                                if (wrapPanel != null)
                                {
                                    bool set = true;

                                    foreach (UIElement eui in wrapPanel.Children)
                                    {

                                        RadioButton button = eui as RadioButton;

                                        if (button != null)
                                        {
                                            var test = cpList.Where(color => color.Value.ToString() == button.Background.ToString() || color.Key == button.ToolTip.ToString());

                                            if (test.Count() == 0)
                                                button.Visibility = Visibility.Hidden;
                                            else
                                            {
                                                button.Visibility = Visibility.Visible;

                                                if (reset)
                                                {
                                                    if (set)
                                                    {
                                                        // The button is checked before ColorChanged runs, so
                                                        // that handler sees it as the selected swatch.
                                                        button.IsChecked = true;
                                                        ColorChanged(button, null);
                                                        // Gives the newly checked button its border based on
                                                        // its checked state, with null treated as false.
                                                        UpdateSelectionBorder(button, button.IsChecked.GetValueOrDefault());
                                                        set = false;
                                                    }
                                                    else
                                                    {
                                                        // Clears the border on the other visible buttons.
                                                        // Hidden buttons are not touched.
                                                        UpdateSelectionBorder(button, false);
                                                    }

                                                }
                                                
                                            }
                                        }

                                        
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Sets the 3D ground plane. With a design open, it uses either a texture or the stored
        /// ground color. With no design open, it uses light gray, RGB 211,211,211, and also stores
        /// that in _groundColor.
        /// </summary>
        private void InitGroundColor()
        {
            if (KCDOpen)
            {
                // When _groundColor is exactly RGB (0,0,1), the ground gets the texture for
                // _groundColorName instead of a plain color.
                if (_groundColor == Color.FromRgb(0, 0, 1))
                {
                    // The images folder depends on the user. An ADMINISTRATOR with library AUTO
                    // uses the Dev path. INTERNAL or SOLD users with library AUTO use the Internal
                    // path. Everyone else uses the Rep path. Example: UserType "Sold" and
                    // UserLibrary "auto" are upper-cased and give the Internal path.
                    string texturePath = PDU.Instance.Rep_ServerPath + @"IMAGES\";
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        texturePath = PDU.Instance.Dev_ServerPath + @"IMAGES\";
                    }
                    else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        texturePath = PDU.Instance.Internal_ServerPath + @"IMAGES\";
                    }
                    _quavivanViewport3D.TextureGroundPlane(texturePath, ColorManager.Instance.GetGroundTexture(_groundColorName));
                }
                else
                    _quavivanViewport3D.ColorGroundPlane(_groundColor);
            }
            else
            {
                Color _ground = Color.FromRgb(211, 211, 211);

                // Stored so that later reads of _groundColor match the plane that is drawn.
                _groundColor = _ground;

                _quavivanViewport3D.ColorGroundPlane(_ground);
            }
        }

        #endregion

        #region ViewPort Events

        /// <summary>
        /// Every press is passed to the viewport first, so selection is updated before the
        /// right-click menu reads it. The menu opens only while the design is not locked.
        /// </summary>
        private void PassthroughViewport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _quavivanViewport3D.MouseDown(e);
            
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if(DesignLock != LockState.Locked)
                {
                    // Collects the IDs of the selected viewport items that are Component3D. Only
                    // the first ID is used below.
                    var list = _quavivanViewport3D.SelectedComponents.AsEnumerable().Where(modelVisual3D => modelVisual3D is Component3D)
                    .Select(modelVisual3D => (modelVisual3D as Component3D).ID);
                    if (list.ToList().Count >= 1)
                    {
                        // Finds the 2D component that matches the selected 3D item.
                        PlayDesigner.Data_Structures.Component2D _selectedComponent = DesignTabFunctions.GetComponent2DFromID(this, list.First());

                        try
                        {
                            // The menu does not open for attachments or for components whose file
                            // is not in the library dictionary.
                            if (_selectedComponent != null && !_selectedComponent.IsAttachment)
                            {
                                if (ComponentDataDictionary.Instance.ContainsKey(_selectedComponent.FileName))
                                {
                                    // Kept so that a change of attachment made in the dialog can
                                    // be detected after it closes.
                                    string originalCompAttFileName = _selectedComponent.AttachmentFilename;

                                    RightClickMenu w = new RightClickMenu(this, _selectedComponent, true, e);
                                    // ShowDialog is modal. All the results below are read from the
                                    // dialog's properties after it closes.
                                    w.ShowDialog();

                                    if (w.MoveComponents)
                                    {
                                        // A move request only calls NumPad5_Custom; none of the
                                        // dialog's other changes are applied.
                                        NumPad5_Custom();
                                    }
                                    else
                                    {

                                        #region Delete if Delete
                                        if (!w.DeleteComponent)
                                        {
                                            // Copies the edits back to the component: the event
                                            // type, the ground type only when it is not empty, and
                                            // the active mount from the dialog's modified
                                            // component.
                                            _selectedComponent.EventType = w.ModifiedEventType;
                                            if (w.ModifiedGroundType != String.Empty)
                                                _selectedComponent.GroundType = w.ModifiedGroundType;
                                            _selectedComponent.ActiveMount = w.ModifiedComponent2D.ActiveMount;

                                            // The structure is refreshed before attachments and
                                            // posts are handled, so those steps work on the
                                            // updated component.
                                            DesignTabFunctions.RefreshStructure(this, false, true);

                                            // When the attachment file changed, the old attachment
                                            // is deleted and the new one added, and UpdatePosts is
                                            // forced on so the posts are rebuilt too.
                                            if (originalCompAttFileName != w.ModifiedComponent2D.AttachmentFilename)
                                            {
                                                DesignTabFunctions.DeleteAttachmentForComponent(this, w.ModifiedComponent2D);
                                                UpdateAttachments5(this, w.ModifiedComponent2D);
                                                w.UpdatePosts = true;
                                            }

                                            // Post positions are updated first, then their
                                            // heights, then the posts are rebuilt and all of them
                                            // recolored.
                                            if (w.UpdatePosts)
                                            {
                                                DesignPanel.UpdatePosts(_selectedComponent, true, 1);
                                                DesignPanel.UpdatePostHeights(DesignPanel, _selectedComponent, string.Empty);

                                                DesignTabFunctions.RebuildPosts(this, new List<PlayDesigner.Data_Structures.Component2D>() { _selectedComponent }, false);
                                                DesignTabFunctions.RecolorAllPosts(this);
                                            }
                                            // Components with attachments are updated after every
                                            // edit, whether or not the attachment changed.
                                            UpdateAllComponentsWithAttachments(this, true);
                                            // Removing the 3D component and adding it again puts
                                            // it at the end of the viewport's Children collection.
                                            if (w.ResolveClear)
                                            {
                                                PlayDesigner.Data_Structures.Component3D _tempComponent = DesignTabFunctions.GetComponent3DFromID(this, list.First());
                                                if (_tempComponent != null)
                                                {
                                                    _quavivanViewport3D.Children.Remove(_tempComponent);
                                                    _quavivanViewport3D.Children.Add(_tempComponent);
                                                }
                                            }

                                            // Pricing is recalculated after each edit by calling
                                            // the refresh button handler with null arguments.
                                            BtnRefreshPricing_Click(null, null);

                                        }
                                        else
                                        {
                                            // The component is deleted first, and then a swing
                                            // substitute may be placed. If the substitute bay is
                                            // not in the library dictionary or fails to load,
                                            // nothing replaces it.
                                            DesignTabFunctions.DeleteComponentByGUID(this, _selectedComponent.ID, false, false);

                                            // Seats are keyed by their canvas point, and a seat
                                            // whose point is already a key is not added. Example:
                                            // if the bay has only one usable mate point, First()
                                            // and Last() below give the same point, so Seat2 is
                                            // skipped.
                                            Dictionary<Point, SwingComponent2D> swingList = new Dictionary<Point, Data_Structures.SwingComponent2D>();
                                            PlayDesigner.Data_Structures.Component2D _Bay = null;

                                            if (ComponentDataDictionary.Instance.ContainsKey(w.SwingSubtitutionData.Bay))
                                            {
                                                _Bay = PlayDesigner.Utilities.Utilities.LoadComponent2D(w.SwingSubtitutionData.Bay, _LibraryPath);
                                            }

                                            if (_Bay != null)
                                            {
                                                //Place Bay Component

                                                DesignPanel.SetComponentsPositionWithSnapping(_Bay, w.SwingSubtitutionData.OriginalPosition);
                                                // The bay is positioned with snapping, added to the
                                                // panel, registered through Canvas_Drop and then
                                                // rotated to the original angle. The seat points are
                                                // read after this rotation.
                                                DesignPanel.Children.Add(_Bay);
                                                DesignTabFunctions.Canvas_Drop(this, _Bay);
                                                DesignTabFunctions.RotateComponent(this, _Bay, w.SwingSubtitutionData.OriginalAngle);
                                                // Both the component's ZIndex and the panel's
                                                // attached ZIndex are set to -1, so the bay is drawn
                                                // behind the other panel children.
                                                _Bay.ZIndex = -1;
                                                DockPanel.SetZIndex(_Bay, -1);


                                                
                                                PlayDesigner.Data_Structures.Component2D _Seat1 = null;
                                                // A seat is placed only when its name is not empty
                                                // and the file is in the library dictionary.
                                                if(w.SwingSubtitutionData.Seat1 != String.Empty && ComponentDataDictionary.Instance.ContainsKey(w.SwingSubtitutionData.Seat1))
                                                {
                                                    _Seat1 = PlayDesigner.Utilities.Utilities.LoadComponent2D(w.SwingSubtitutionData.Seat1, _LibraryPath);
                                            

                                                    List<MatePoint> sortedMatePoints2 = new List<MatePoint>();
                                                    Point relativePoint2;
                                                    GeneralTransform gt2;

                                                    foreach (var mp in _Bay.MatePoints)
                                                    {
                                                        // Mate points of type FEMALE, MALE, SWB1 or SWB2, in
                                                        // any case, are left out. Seat 1 takes the first
                                                        // remaining point.
                                                        if (mp.MateType.ToUpper() == "FEMALE" || mp.MateType.ToUpper() == "MALE" || mp.MateType.ToUpper() == "SWB1" || mp.MateType.ToUpper() == "SWB2")
                                                        {
                                                            //skip placement
                                                        }
                                                        else
                                                        {
                                                            sortedMatePoints2.Add(mp);
                                                        }
                                                    }

                                                    // First() throws when every mate point was left out.
                                                    // The outer catch then only logs the error, and the
                                                    // deletion above stays in effect.
                                                    MatePoint matePoint2 = sortedMatePoints2.First();

                                                    // Find the relative location to the 2D canvas...
                                                    gt2 = _Bay.TransformToVisual(DesignPanel);
                                                    // TransformToVisual turns the bay's local mate point
                                                    // into DesignPanel coordinates, including the bay's
                                                    // position and rotation.
                                                    relativePoint2 = gt2.Transform(matePoint2.Point);

                                                    _Seat1.Layer = _Bay.Layer;
                                                    _Seat1.IsAttachment = false;
                                                    _Seat1.DesignHeight = _Bay.DesignHeight;
                                                    // The seat copies the bay's layer and design height.
                                                    // Its z-index is one above the design height.
                                                    _Seat1.ZIndex = _Bay.DesignHeight + 1;
                                                    // The revision comes from the library entry for the
                                                    // seat's file.
                                                    _Seat1.Revision = ComponentDataDictionary.Instance[_Seat1.FileName].Revision;
                                                    _Seat1.DesignTab = this;
                                                    // A seat with mounting type ANY takes the design's
                                                    // IN_GROUND or SURFACE_MOUNT mount. Any other design
                                                    // mounting type leaves ActiveMount unchanged.
                                                    if (_Seat1.MountingType.ToUpper() == "ANY")
                                                    {
                                                        switch (KCD_Data.MountingType.ToUpper())
                                                        {
                                                            case "IN_GROUND":
                                                                _Seat1.ActiveMount = ActiveMountEnum.InGround;
                                                                break;
                                                            case "SURFACE_MOUNT":
                                                                _Seat1.ActiveMount = ActiveMountEnum.SurfaceMount;
                                                                break;
                                                        }
                                                    }

                                                    if (!swingList.ContainsKey(relativePoint2))
                                                        swingList.Add(relativePoint2, new PlayDesigner.Data_Structures.SwingComponent2D() { Bay = _Bay, Seat = _Seat1, RelPoint = relativePoint2});
                                                }
                                                
                                                PlayDesigner.Data_Structures.Component2D _Seat2 = null;
                                                // Seat 2 follows the same steps as seat 1, except
                                                // that it uses the last usable mate point of the
                                                // bay.
                                                if(w.SwingSubtitutionData.Seat2 != String.Empty && ComponentDataDictionary.Instance.ContainsKey(w.SwingSubtitutionData.Seat2))
                                                {
                                                    _Seat2 = PlayDesigner.Utilities.Utilities.LoadComponent2D(w.SwingSubtitutionData.Seat2, _LibraryPath);


                                                    List<MatePoint> sortedMatePoints2 = new List<MatePoint>();
                                                    Point relativePoint2;
                                                    GeneralTransform gt2;

                                                    foreach (var mp in _Bay.MatePoints)
                                                    {
                                                        if (mp.MateType.ToUpper() == "FEMALE" || mp.MateType.ToUpper() == "MALE" || mp.MateType.ToUpper() == "SWB1" || mp.MateType.ToUpper() == "SWB2")
                                                        {

                                                        }
                                                        else
                                                        {
                                                            sortedMatePoints2.Add(mp);
                                                        }
                                                    }
                                                    // The last usable point, so with two or more usable
                                                    // points the seats go to the two ends of the list.
                                                    MatePoint matePoint2 = sortedMatePoints2.Last();

                                                    // Find the relative location to the 2D canvas...
                                                    gt2 = _Bay.TransformToVisual(DesignPanel);
                                                    relativePoint2 = gt2.Transform(matePoint2.Point);

                                                    _Seat2.Layer = _Bay.Layer;
                                                    _Seat2.IsAttachment = false;
                                                    _Seat2.DesignHeight = _Bay.DesignHeight;
                                                    _Seat2.ZIndex = _Bay.DesignHeight + 1;
                                                    _Seat2.Revision = ComponentDataDictionary.Instance[_Seat2.FileName].Revision;
                                                    _Seat2.DesignTab = this;
                                                    if (_Seat2.MountingType.ToUpper() == "ANY")
                                                    {
                                                        switch (KCD_Data.MountingType.ToUpper())
                                                        {
                                                            case "IN_GROUND":
                                                                _Seat2.ActiveMount = ActiveMountEnum.InGround;
                                                                break;
                                                            case "SURFACE_MOUNT":
                                                                _Seat2.ActiveMount = ActiveMountEnum.SurfaceMount;
                                                                break;
                                                        }
                                                    }

                                                    if (!swingList.ContainsKey(relativePoint2))
                                                        swingList.Add(relativePoint2, new PlayDesigner.Data_Structures.SwingComponent2D() { Bay = _Bay, Seat = _Seat2, RelPoint = relativePoint2 });
                                                }
                                            }

                                            // The seats are placed only after both have been
                                            // worked out, each with the same snapping, add and
                                            // Canvas_Drop steps as the bay.
                                            if (swingList.Count > 0)
                                            {

                                                //Place seats

                                                foreach (KeyValuePair<Point, PlayDesigner.Data_Structures.SwingComponent2D> kvp in swingList)
                                                {
                                                    SwingComponent2D swing = kvp.Value;
                                                    PlayDesigner.Data_Structures.Component2D _Seat = swing.Seat;
                                                    Point _RelPoint = swing.RelPoint;

                                                    DesignPanel.SetComponentsPositionWithSnapping(_Seat, _RelPoint);
                                                    DesignPanel.Children.Add(_Seat);
                                                    DesignTabFunctions.Canvas_Drop(this, _Seat);
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception here is only logged, so steps already done, such as a
                            // delete or a placed bay, are not rolled back.
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Public entry point that shows the bill of materials through DisplayBOM.
        /// </summary>
        public void BOM_View()
        {
            DisplayBOM();
        }

        /// <summary>
        /// Gives the tab focus, then acts on the sub-tab that was chosen. Index 0 builds the scheme
        /// panel, and index 3 filters the color override panel to the current component.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.Focus();

            TabControl _tab = sender as TabControl;

            if(_tab != null)
            {
                if (_tab.SelectedIndex == 0)
                {
                    // The scheme panel is built only while it has no children, so later visits to
                    // index 0 keep the panel already built. The argument 120 is passed to
                    // PopulateSchemePanel.
                    if (SchemePanel.Children.Count == 0)
                    {
                        SchemePanel.Children.Clear();
                        PopulateSchemePanel(120);
                    }
                }
                else if (_tab.SelectedIndex == 3)
                {
                    FilterColorOverridePanelByComponent(this);
                }
            }
        }
    }
}
