/*
 * Handles the actions of the right-click menu for one selected component on a design panel:
 * automated placement of access items, slides, panels and roofs, deletion of mated components or
 * of all roofs, swing conversion, moving, copying, PIP box flags and layer assignment. The
 * automation methods pass the UsedFilenames list and the running mate count into each
 * DesignTabFunctions.MateComponent call and store the returned tuple, so each placement sees the
 * results of the ones before it. Several handlers do not act directly; they set a result field
 * (DeleteComponent, SwingSubtitutionData, MoveComponents, CopiedComponent) and close the window.
 * Mating uses the passed DesignTab, while deck lookup, 3D refresh and the copy, move and layer
 * handlers use the _DesignTab field.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Automation;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for RightClickMenu.xaml
    /// </summary>
    public partial class RightClickMenu : Window
    {
        //Automating component drops.
        private async void AutomateComponentDrops(Component2D component2D, DesignTab dt, List<MatePoint> UnMatedPoints, Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary, AutomationGUI agui)
        {
            // Only the mating calls use this tab's panel; the deck search and 3D refresh further
            // down go through _DesignTab.
            var DesignPanel = dt.DesignPanel;
            // These two values are replaced by each MateComponent result; the count starts at the
            // number of unmated points.
            List<string> UsedFilenames = new List<string>();
            int mateCount = UnMatedPoints.Count;
            int pos = 0;
            DesignPanel.ClearSelected();

            // TryParse leaves the quantity at 0 for empty or non-numeric text such as "abc", so
            // that category is then skipped entirely.
            int.TryParse(agui.ClimbersEVTb.Text, out int climberQty);
            int.TryParse(agui.SlidesPlasticEVTb.Text, out int slidesPlasticQty);
            int.TryParse(agui.SlidesMetalEVTb.Text, out int slidesMetalQty);
            int.TryParse(agui.PanelsElevatedEVTb.Text, out int panelsQty);

            // The roof and canopy switches act as on/off flags: a quantity of 1 when checked and 0
            // otherwise.
            int roofsPlasticQty = 0;
            int roofsMetalQty = 0;
            int shadeCanopiesQty = 0;
            if (agui.RoofsPlasticSwitch.IsChecked == true) roofsPlasticQty = 1;
            if (agui.RoofsMetalSwitch.IsChecked == true) roofsMetalQty = 1;
            if (agui.CanopiesSwitch.IsChecked == true) shadeCanopiesQty = 1;

            // Each counter tracks how many items of its category have been placed so far, for
            // comparison with the requested quantity.
            int climberCount = 0, slidesPlasticCount = 0, slidesMetalCount = 0, panelsCount = 0;

            //Treat Transfer Stations differently.
            bool transferapplied = false, transferSouth = true;
            // transferSouth starts true and is never changed here, so the search below always
            // runs.
            MatePoint transferMP = null;
            if (transferSouth)
            {
                // Finds the first unmated point whose direction vector, rounded to two decimals,
                // is exactly (0, 1); the rounding lets values like 0.9999999 still match.
                foreach (MatePoint mate in UnMatedPoints)
                {
                    double mx = Math.Round(mate.Vector.X, 2);
                    double my = Math.Round(mate.Vector.Y, 2);
                    if (mx == 0 && my == 1)
                    {
                        transferMP = mate;
                        break;
                    }
                }
                // A single Access Components item is mated only when such a point exists and the
                // transfer station switch is on. It sits at the design height of the component
                // that owns the point, and transferapplied keeps it to one placement.
                if (transferMP != null && agui.TransferStationSwitch.IsChecked == true)
                    if (transferMP != null)
                    {
                        int desiredHeight = transferMP.Parent.DesignHeight;
                        if (agui.TransferStationSwitch.IsChecked == true && !transferapplied)
                        {
                            transferapplied = true;
                            (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(transferMP, desiredHeight, "Access Components", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        }
                    }
            }

            // The remaining points are filled in a fixed priority order: climbers, then plastic
            // slides, then metal slides, then elevated panels, with at most one item per point.
            // Example: 5 points with climbers 2, plastic slides 1 and panels 3 give climbers on
            // points 1–2, a slide on point 3 and panels on points 4–5. The third panel is not
            // placed because no point is left.
            foreach (MatePoint mate in UnMatedPoints)
            {
                // Skips the point already taken by the transfer station. Points are matched by ID.
                if (transferMP != null && agui.TransferStationSwitch.IsChecked == true)
                    if (mate.ID == transferMP.ID)
                        continue;
                // Each item is placed at the design height of the component that owns the mate
                // point.
                int desiredHeight = mate.Parent.DesignHeight;
                if (climberQty > 0 && climberCount < climberQty)
                {
                    if (climberCount < climberQty)
                    {
                        climberCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Climbers", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (slidesPlasticQty > 0 && slidesPlasticCount < slidesPlasticQty)
                {
                    if (slidesPlasticCount < slidesPlasticQty)
                    {
                        slidesPlasticCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Slides - Plastic", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (slidesMetalQty > 0 && slidesMetalCount < slidesMetalQty)
                {
                    if (slidesMetalCount < slidesMetalQty)
                    {
                        slidesMetalCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Slides - Metal", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                        continue;
                    }
                }
                if (panelsQty > 0 && panelsCount < panelsQty)
                {
                    if (panelsCount < panelsQty)
                    {
                        panelsCount++;
                        (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(mate, desiredHeight, "Panels - Elevated", dt, component2D, ComponentsDataDictionary, UsedFilenames, mateCount);
                    }
                }
            }
            // Every square deck on the _DesignTab panel then gets a roof on its MatePoints[1] at
            // height 0. Plastic is used only when plastic is on and metal off, and metal only in
            // the reverse case; both on or both off places no roofs. Index 1 needs every square
            // deck to have at least two mate points.
            var decks = _DesignTab.DesignPanel.FindAllDecksOnly("Square").ToList();
            foreach (Component2D deck in decks)
            {
                if (roofsPlasticQty != 0 && roofsMetalQty == 0)
                    (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Plastic", dt, deck, ComponentsDataDictionary, UsedFilenames, mateCount);
                else if (roofsPlasticQty == 0 && roofsMetalQty != 0)
                    (UsedFilenames, mateCount) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Metal", dt, deck, ComponentsDataDictionary, UsedFilenames, mateCount);
            }
            // In 3D mode the colours panel and the ground plane are rebuilt after the additions.
            if (!_DesignTab.Mode2D)
            {
                _DesignTab.PopulateColorsPanel(false, true, true);
                DesignTabFunctions.ClearAndCreateGroundPlane(_DesignTab, _DesignTab.GroundPlaneOffset);
            }
        }

        /// <summary>
        /// Runs only the roof step of AutomateComponentDrops. It passes 1 as the mate count on
        /// every call and discards the returned count, keeping only UsedFilenames.
        /// </summary>
        private async void AutomateRoofDrops(Component2D component2D, DesignTab dt, Dictionary<string, Dictionary<int, List<ComponentData>>> ComponentsDataDictionary, AutomationGUI agui)
        {
            var DesignPanel = dt.DesignPanel;
            List<string> UsedFilenames = new List<string>();
            int pos = 0;
            DesignPanel.ClearSelected();

            int roofsPlasticQty = 0;
            int roofsMetalQty = 0;
            if (agui.RoofsPlasticSwitch.IsChecked == true) roofsPlasticQty = 1;
            if (agui.RoofsMetalSwitch.IsChecked == true) roofsMetalQty = 1;

            var decks = _DesignTab.DesignPanel.FindAllDecksOnly("Square").ToList();
            foreach (Component2D deck in decks)
            {
                if (roofsPlasticQty != 0 && roofsMetalQty == 0)
                    (UsedFilenames, _) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Plastic", dt, deck, ComponentsDataDictionary, UsedFilenames, 1);
                else if (roofsPlasticQty == 0 && roofsMetalQty != 0)
                    (UsedFilenames, _) = await DesignTabFunctions.MateComponent(deck.MatePoints[1], 0, "Roofs - Metal", dt, deck, ComponentsDataDictionary, UsedFilenames, 1);
            }
            if (!_DesignTab.Mode2D)
            {
                _DesignTab.PopulateColorsPanel(false, true, true);
                DesignTabFunctions.ClearAndCreateGroundPlane(_DesignTab, _DesignTab.GroundPlaneOffset);
            }
        }

        /// <summary>
        /// Acts only when the menu's component is in the Decks family.
        /// </summary>
        private void DeleteConnectedBtn_Click(object sender, RoutedEventArgs e)
        {
            PanelControl2D DesignPanel = _component2D.Parent as PanelControl2D;
            DesignTab dt = null;
            dt = GetDesignTabFromDesignPanel(DesignPanel);
            List<string> excludeAccess = new List<string> { "DECKS", "BRIDGES AND LINKS", "ACCESS COMPONENTS", "ACCESS COMPONENTS - ELEVATED" };
            if (_component2D.Family == "Decks")
            {
                MessageBoxResult confirmResult = MessageBox.Show(
                                           String.Format("Delete Mated components?"),
                                           "Delete Mated Components",
                                           System.Windows.MessageBoxButton.YesNo,
                                           System.Windows.MessageBoxImage.Question);
                // The window closes only on Yes; on No it stays open.
                if (confirmResult == MessageBoxResult.Yes)
                {
                    // On Yes, every component sharing mates with this deck is deleted except those
                    // whose family is listed in excludeAccess.
                    var Shares = DesignPanel.GetComponentsThatShareMatesWith(new ComponentType(_component2D), true);
                    foreach (var item in Shares.Values)
                    {
                        // Families are upper-cased before the lookup, so "Decks" and "DECKS" both
                        // match the exclusion list.
                        if (!excludeAccess.Contains(item.Family.ToUpper()))
                        {
                            DesignTabFunctions.DeleteComponentByGUID(dt, item.ID, true, false);
                        }
                    }
                    Close();
                }
            }
        }

        private void DeleteRoofsBtn_Click(object sender, RoutedEventArgs e)
        {
            PanelControl2D DesignPanel = _component2D.Parent as PanelControl2D;
            DesignTab dt = null;
            dt = GetDesignTabFromDesignPanel(DesignPanel);
            // The confirmation covers all roof-type components on the panel, not only those
            // attached to this component.
            MessageBoxResult confirmResult = MessageBox.Show(
                                        String.Format("Delete all Roofs and Shade Canopies?"),
                                        "Delete all Roofs",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question);
            if (confirmResult == MessageBoxResult.Yes)
            {
                List<Component2D> children = new List<Component2D>();
                // Matching components are collected first and deleted afterwards, because removing
                // items from Children while enumerating it would throw.
                foreach (var child in DesignPanel.Children)
                {
                    if (child is Component2D C2D)
                    {
                        // Families are compared upper-cased against this list, so any casing of
                        // the listed names counts as a roof.
                        List<string> myRoofs = new List<string> { "ROOFS - PLASTIC", "ROOFS - METAL", "ROOFS - METAL POST MOUNTED", "SHADE CANOPIES", "NFUSE - POST MOUNTED" };
                        if (!myRoofs.Contains(C2D.Family.ToUpper())) continue;
                        children.Add(C2D);
                    }
                }
                if (children.Count > 0)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        // Each deletion has its own try/catch, so one failure is written to the
                        // console and the loop moves on to the next component.
                        try
                        {
                            Component2D c2d = children[i];
                            DesignTabFunctions.DeleteComponentByGUID(dt, c2d.ID, false, false);
                        }
                        catch (Exception exc)
                        {
                            Console.WriteLine(exc.Message);
                        }
                    }
                }
            }
            // Closes whether or not the user confirmed.
            Close();
        }

        private void ConvertSwingBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only components whose file name has an entry in SwingSubXML can be converted;
            // otherwise nothing happens and the window stays open.
            if (_MainWindow != null && _component2D != null && _MainWindow.SwingSubXML.ContainsKey(_component2D.FileName))
            {
                MessageBoxResult confirmResult = MessageBox.Show(
                                        String.Format("Delete the selected Swing and update it to the latest version?"),
                                        "Supdate Swing",
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question);
                if (confirmResult == MessageBoxResult.Yes)
                {
                    //Automatically Delete Existing Swing and Place Updated Swing.
                    DeleteComponent = true;
                    //Need to generate "original position" based on angle and orientation.
                    _MainWindow.SwingSubXML[_component2D.FileName].OriginalAngle = _component2D.Rotation * -1;
                    // The entry records the current position and the negated rotation. The entry
                    // is changed in place in the dictionary before it is handed out.
                    _MainWindow.SwingSubXML[_component2D.FileName].OriginalPosition = _component2D.Position;
                    // For the "L" orientation, the stored position shifts left by 95 when Seat2 is
                    // empty or by 150 otherwise, and down by 60. Example: a position of (500, 300)
                    // with one seat becomes (405, 360).
                    if (_MainWindow.SwingSubXML[_component2D.FileName].Orientation == "L")
                    {
                        double dxto = (_MainWindow.SwingSubXML[_component2D.FileName].Seat2 == String.Empty) ? 95d : 150d;
                        double dyto = 60d;
                        _MainWindow.SwingSubXML[_component2D.FileName].OriginalPosition = new Point(_component2D.Position.X - dxto, _component2D.Position.Y + dyto);
                    }

                    // The prepared entry is exposed through SwingSubtitutionData together with
                    // DeleteComponent = true, and the window then closes.
                    SwingSubtitutionData = _MainWindow.SwingSubXML[_component2D.FileName];
                    Close();
                }
            }
        }

        private void MoveBtn_Click(object sender, RoutedEventArgs e)
        {
            // MoveComponents is set only when the tab is not in viewport popup mode; the window
            // closes either way.
            if (!_DesignTab.ViewPortPopup)
                MoveComponents = true;
            Close();
        }

        private void PIPBOX4_Checked(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state onto NEPIPBOX4. An indeterminate (null) state leaves the
            // flag unchanged.
            if (PIPBOX4.IsChecked == true)
            {
                _component2D.NEPIPBOX4 = true;
            }
            else if (PIPBOX4.IsChecked == false)
            {
                _component2D.NEPIPBOX4 = false;
            }
        }

        private void PIPBOX6_Checked(object sender, RoutedEventArgs e)
        {
            // Same mapping for NEPIPBOX6: null leaves the flag as it was.
            if (PIPBOX6.IsChecked == true)
            {
                _component2D.NEPIPBOX6 = true;
            }
            else if (PIPBOX6.IsChecked == false)
            {
                _component2D.NEPIPBOX6 = false;
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            string Filename = _component2D.FileName;
            // The copy is a fresh load of the same file from the tab's library path, not a clone,
            // so only the properties set below carry over.
            Component2D NewComponent = PlayDesigner.Utilities.Utilities.LoadComponent2D(Filename, _component2D.DesignTab.LibraryPath);
            NewComponent.DesignHeight = _component2D.DesignHeight;
            // ZIndex takes the design height, so the copy stacks at the same level as its source.
            NewComponent.ZIndex = _component2D.DesignHeight;
            NewComponent.EC = _component2D.EC;
            NewComponent.GC = _component2D.GC;
            NewComponent.GT = _component2D.GT;
            // Offsets the copy by 10 in X and Y before snapping. Example: a source at (200, 150)
            // requests (210, 160).
            var NewPosition_x = _component2D.Position.X + 10;
            var NewPosition_y = _component2D.Position.Y + 10;
            _DesignTab.DesignPanel.SetComponentPositionWithSnapping(NewComponent, new Point(NewPosition_x, NewPosition_y));
            _DesignTab.DesignPanel.Children.Add(NewComponent);
            // Canvas_Drop runs only after the copy is in Children, so it sees the component on the
            // panel.
            DesignTabFunctions.Canvas_Drop(_DesignTab, NewComponent);
            // Toggle text is hidden and then shown again only when the height toggle is checked.
            _DesignTab.ModifyToggleTextVisibility(Visibility.Hidden);
            if (_DesignTab.btnToggleHeight.IsChecked == true)
                _DesignTab.ModifyToggleTextVisibility(Visibility.Visible);
            // Posts and their heights are rebuilt only for components that have post or RV post
            // locations.
            if (NewComponent.PostLocations.Count > 0 || NewComponent.RVPostLocations.Count > 0)
            {
                _DesignTab.DesignPanel.UpdatePosts(NewComponent, true, string.Empty);
                _DesignTab.DesignPanel.UpdatePostHeights(_DesignTab.DesignPanel, NewComponent, string.Empty);
            }
            // The copy is rotated by the source's rotation negated.
            DesignTabFunctions.RotateComponent(_DesignTab, NewComponent, -_component2D.Rotation);
            // The copy is exposed through CopiedComponent before the window closes.
            CopiedComponent = NewComponent;
            Close();
        }

        private void AddLayerBtn_Click(object sender, RoutedEventArgs e)
        {
            // Adds a layer by passing the current layer count. Every layer combo box is then
            // rebound to the updated list.
            LayerManager.Instance.AddLayer(LayerManager.Instance.Layers.Count);
            foreach (var kvp in LayerCBS)
            {
                if (kvp.Key.FileName != string.Empty)
                {
                    var comp = kvp.Key;
                    var cb = kvp.Value;
                    // The handler is detached while ItemsSource and SelectedItem are reset, so the
                    // rebinding does not fire LayerCb_SelectionChanged and reassign layers; it is
                    // attached again afterwards.
                    cb.SelectionChanged -= LayerCb_SelectionChanged;
                    cb.ItemsSource = LayerManager.Instance.Layers;
                    cb.SelectedItem = comp.Layer;
                    cb.SelectionChanged += LayerCb_SelectionChanged;
                }
                else
                {
                    // Combos whose component has an empty file name only get the new list, with no
                    // selection restored.
                    var cb = kvp.Value;
                    cb.ItemsSource = LayerManager.Instance.Layers;
                }
            }
        }

        private void LayerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.ComboBox)
            {
                var cb = sender as System.Windows.Controls.ComboBox;
                // The chosen layer always goes to the menu's own component, whichever combo raised
                // the event.
                if (_component2D != null)
                {
                    // Expects a selected item whose text parses as an integer layer number. The
                    // value is applied only if that layer still exists.
                    int newLayer = int.Parse(cb.Items[cb.SelectedIndex].ToString());
                    if (LayerManager.Instance.Layers.Contains(newLayer))
                    {
                        _component2D.Layer = newLayer;
                        // If the component has an attachment file, it looks for attachment
                        // components with that file name that list this component's ID among their
                        // dependents.
                        if (_component2D.HasAttachments && _component2D.AttachmentFilename != string.Empty)
                        {
                            var attachedComponents = _DesignTab.DesignPanel.Children.Cast<UIElement>().Where(pc => pc is Component2D && (pc as Component2D).IsAttachment && (pc as Component2D).FileName == _component2D.AttachmentFilename && (pc as Component2D).DependentComponents.Contains(_component2D.ID)).Select(pc => pc as Component2D);
                            if (attachedComponents.Count() > 0)
                            {
                                // Only the first match is updated. Its combo's SelectedIndex is
                                // set to the layer number, which picks the matching item when
                                // layers are numbered by their position.
                                var attachment = attachedComponents.First();
                                foreach (var kvp in LayerCBS)
                                {
                                    if (kvp.Key.ID != attachment.ID)
                                        continue;
                                    kvp.Value.SelectedIndex = newLayer;
                                    attachment.Layer = newLayer;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
