/*
 * Builds the right-click menu for a DesignTab header and handles two of its commands: duplicating
 * the tab and editing its design properties. The menu is rebuilt on every right-click and attached
 * to the header TextBlock. Its move items are enabled from the tab's position among the visible
 * DesignTabs. Its lock, unlock and 2D/3D items appear only when MainWindow's EditDesignTab is
 * empty. Duplication saves this tab to XML, has MainWindow replace the GUIDs, adds a new tab,
 * waits briefly, then loads the XML into that tab and gives it a unique structure number. The
 * properties command copies the tab's data into a StructureProperties, shows a dialog, writes back
 * what changed, re-seeds the colour scheme when the base scheme changed, and refreshes the
 * structure when a change needs it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Ionic.Zip;
using PlayDesigner.UI.Settings;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.UI.Forms;
using PlayDesignerData;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Creates a new ContextMenu on every right-click and assigns it to the clicked TextBlock's
        /// ContextMenu property, so item visibility and enablement reflect the tab order and user
        /// state at the moment of the click.
        /// </summary>
        private void HeaderTextBlock_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A failure anywhere in the build is only written to the console, and then the
            // TextBlock keeps whatever menu it had before. One example is visibleTabs.First()
            // throwing when no visible non-"Main" DesignTab exists. Another is a header whose
            // parent is not a StackPanel.
            try
            {
                // Get number of opened DesignTabs
                int numDesignTabs = 0;
                // This count includes hidden DesignTabs and a DesignTab whose header is "Main". It
                // only decides whether "Close all but this" is offered, which needs more than one.
                foreach (object tab in MainWindow.tabControl.Items)
                {
                    if (tab is DesignTab) { numDesignTabs++; }
                }
                
                // If the sender is not a TextBlock, no menu is built and the event is left as is.
                TextBlock tb = sender as TextBlock;
                if (tb != null)
                {
                    // Kept in the _headerTextBlock field, which is also the control that receives
                    // the finished menu at the end of this method.
                    _headerTextBlock = tb;
                    // Assumes the header layout is TextBlock inside a StackPanel whose parent is
                    // the TabItem.
                    TabItem currItem = (_headerTextBlock.Parent as StackPanel).Parent as TabItem;
                    int currIndex = GetTabIndex(currItem, MainWindow.tabControl);
                    // Only visible DesignTabs other than the one headed "Main" count as bounds for
                    // moving. Hidden tabs are skipped, so a hidden tab at either end does not
                    // block a move.
                    IEnumerable<TabItem> visibleTabs = from TabItem dt in MainWindow.tabControl.Items.Cast<TabItem>()
                                                       where dt is DesignTab
                                                       && dt.Header.ToString() != "Main"
                                                       && dt.Visibility == Visibility.Visible
                                                       select dt;
                    // The first and last visible tabs give the bounds that currIndex is compared
                    // with. currIndex comes from the same GetTabIndex call, so all three indices
                    // are measured the same way.
                    int firstVisibleIndex = GetTabIndex(visibleTabs.First(), MainWindow.tabControl);  // tab to the right of "Main"
                    int lastVisibleIndex = GetTabIndex(visibleTabs.Last(), MainWindow.tabControl);  // last tab to the right

                    System.Windows.Controls.ContextMenu SetContext = new System.Windows.Controls.ContextMenu();

                    // Icons load from relative pack URIs and are shown at 20x20. The lock and
                    // unlock icons further down use 12x12.
                    BitmapImage renameIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/RenameHeader.png", UriKind.Relative));
                    MenuItem renameHeader = new MenuItem()
                    {
                        Header = "Rename",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = renameIcon, Width = 20, Height = 20 }
                    };
                    // Renames only this header. "Rename DesignTabs" further down opens a separate
                    // window for all tabs.
                    renameHeader.Click += RenameHeaderTextBlock;
                    SetContext.Items.Add(renameHeader);

                    BitmapImage copyIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/CopyDesignTab.png", UriKind.Relative));
                    MenuItem MergeTab = new MenuItem()
                    {
                        Header = "Duplicate",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = copyIcon, Width = 20, Height = 20 }
                    };
                    // Opens the duplication flow in DuplicateHeader_Click below.
                    MergeTab.Click += DuplicateHeader_Click;
                    SetContext.Items.Add(MergeTab);
                    // Console output only; it does not affect the menu.
                    Console.WriteLine($"TabControls.Count = {_MainWindow.tabControl.Items.Count}");
                    Console.WriteLine($"TabControls.SelectedIndex = {_MainWindow.tabControl.SelectedIndex}");

                    SetContext.Items.Add(new Separator());

                    BitmapImage closeIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/CloseDesignTab.png", UriKind.Relative));
                    MenuItem CloseDesignTab = new MenuItem()
                    {
                        Header = "Close",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = closeIcon, Width = 20, Height = 20 }
                    };
                    CloseDesignTab.Click += CloseDesignTab_Click;
                    SetContext.Items.Add(CloseDesignTab);
                    // The "Close all but this" item reuses the close icon and is added only when
                    // another DesignTab exists to close.
                    if(numDesignTabs > 1)
                    {
                        MenuItem CloseAllButThisDesignTab = new MenuItem()
                        {
                            Header = "Close all but this",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            Icon = new Image { Source = closeIcon, Width = 20, Height = 20 }
                        };
                        CloseAllButThisDesignTab.Click += CloseAllButThisDesignTabItem_Click;
                        SetContext.Items.Add(CloseAllButThisDesignTab);
                    }
                    

                    // Separator - - - - - - - - - - - - - - - - - - - - - - -
                    SetContext.Items.Add(new Separator());

                    //Bitmaps
                    BitmapImage moveToFirstIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/MoveToFront.png", UriKind.Relative));
                    // Each of the four move items carries a Tag string, and MoveDesignTab_Click
                    // uses that string to tell them apart.
                    BitmapImage moveLeftIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/MoveLeft.png", UriKind.Relative));
                    BitmapImage moveRightIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/MoveRight.png", UriKind.Relative));
                    BitmapImage moveToLastIcon = new BitmapImage(new Uri(@"../Images/ContextMenu/MoveToBack.png", UriKind.Relative));

                    //MenuItems     NOTE: setting Tag for each to use in the same Click event handler
                    MenuItem moveToFirstItem = new MenuItem()
                    {
                        Tag = "MoveToFront",
                        Header = "Move to _Front",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = moveToFirstIcon, Width = 20, Height = 20 }
                    };
                    MenuItem moveLeftItem = new MenuItem()
                    {
                        Tag = "MoveLeft",
                        Header = "Move _Left",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = moveLeftIcon, Width = 20, Height = 20 }
                    };
                    MenuItem moveRightItem = new MenuItem()
                    {
                        Tag = "MoveRight",
                        Header = "Move _Right",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = moveRightIcon, Width = 20, Height = 20 }
                    };
                    MenuItem moveToLastItem = new MenuItem()
                    {
                        Tag = "MoveToBack",
                        Header = "Move to _Back",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal,
                        Icon = new Image { Source = moveToLastIcon, Width = 20, Height = 20 }
                    };

                    // Front and Left share the test currIndex > firstVisibleIndex, and Right and
                    // Back share currIndex < lastVisibleIndex. A disabled item is also dimmed to
                    // half opacity, so the IsEnabled and Opacity pairs must be changed together.
                    moveToFirstItem.Click += MoveDesignTab_Click;
                    // For example, with firstVisibleIndex 1 and currIndex 1, the test fails and
                    // the tab cannot move further toward the front.
                    if (currIndex > firstVisibleIndex)
                    {
                        moveToFirstItem.IsEnabled = true;
                        moveToFirstItem.Opacity = 1.0;
                    }
                    else
                    {
                        moveToFirstItem.IsEnabled = false;
                        moveToFirstItem.Opacity = 0.5; 
                    }
                    SetContext.Items.Add(moveToFirstItem);

                    moveLeftItem.Click += MoveDesignTab_Click;
                    // Same condition as Move to Front, so the two items are always enabled or
                    // disabled together.
                    if (currIndex > firstVisibleIndex)
                    {
                        moveLeftItem.IsEnabled = true;
                        moveLeftItem.Opacity = 1.0;
                    }
                    else
                    {
                        moveLeftItem.IsEnabled = false;
                        moveLeftItem.Opacity = 0.5;
                    }
                    SetContext.Items.Add(moveLeftItem);

                    moveRightItem.Click += MoveDesignTab_Click;
                    // For example, with lastVisibleIndex 4 and currIndex 4, the test fails and
                    // Right and Back are both disabled.
                    if (currIndex < lastVisibleIndex)
                    {
                        moveRightItem.IsEnabled = true;
                        moveRightItem.Opacity = 1.0;
                    }
                    else
                    {
                        moveRightItem.IsEnabled = false;
                        moveRightItem.Opacity = 0.5;
                    }
                    SetContext.Items.Add(moveRightItem);

                    moveToLastItem.Click += MoveDesignTab_Click;
                    // Same condition as Move Right.
                    if (currIndex < lastVisibleIndex)
                    {
                        moveToLastItem.IsEnabled = true;
                        moveToLastItem.Opacity = 1.0;
                    }
                    else
                    {
                        moveToLastItem.IsEnabled = false;
                        moveToLastItem.Opacity = 0.5;
                    }
                    SetContext.Items.Add(moveToLastItem);

                    // Separator - - - - - - - - - - - - - - - - - - - - - - -
                    SetContext.Items.Add(new Separator());
                    // "Design Properties" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem designPropertiesItem = new MenuItem()
                    {
                        Tag = "DesignProperties",
                        Header = "Design _Properties",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    // Handled by DesignProperties_MenuItem_Click below, which edits this tab only.
                    designPropertiesItem.Click += DesignProperties_MenuItem_Click;
                    SetContext.Items.Add(designPropertiesItem);
                    // "Rename DesignTab" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem renameDesignTabItem = new MenuItem()
                    {
                        Tag = "RenameDesignTabs",
                        Header = "Rename DesignTabs",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    // Opens DesignTabRenamer for all tabs; see RenameDesignTabs_MenuItem_Click
                    // below.
                    renameDesignTabItem.Click += RenameDesignTabs_MenuItem_Click;
                    SetContext.Items.Add(renameDesignTabItem);

                    //Separator - - - - - - - - - - - - - - - - - - - - - - - -
                    SetContext.Items.Add(new Separator());
                    // "Rebuild Posts" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem rebuildPostsItem = new MenuItem()
                    {
                        Tag = "RebuildPosts",
                        Header = "Rebuild _Posts",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    // Rebuild Posts and Delete All Posts act through their own handlers. They are
                    // offered regardless of tab state.
                    rebuildPostsItem.Click += RebuildPosts_MenuItem_Click;
                    SetContext.Items.Add(rebuildPostsItem);
                    // "Delete All Posts" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem deleteAllPostsItem = new MenuItem()
                    {
                        Tag = "DeletePosts",
                        Header = "Delete _All Posts",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    deleteAllPostsItem.Click += DeleteAllPosts_MenuItem_Click;
                    SetContext.Items.Add(deleteAllPostsItem);

                    //Separator - - - - - - - - - - - - - - - - - - - - - - - -
                    SetContext.Items.Add(new Separator());
                    // "Select Ground Color" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem setGroundColorItem = new MenuItem()
                    {
                        Tag = "GroundColor",
                        Header = "Set Ground Color for all Designtabs",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    // This item uses MouseEnter instead of Click, so its handler runs as soon as
                    // the pointer hovers over the item.
                    setGroundColorItem.MouseEnter += GroundColor_MenuItem_MouseEnter;
                    SetContext.Items.Add(setGroundColorItem);

                    //Separator - - - - - - - - - - - - - - - - - - - - - - - -
                    SetContext.Items.Add(new Separator());
                    // "Select All Components" menu item - - - - - - - - - - - - - - - - - - -
                    MenuItem selectAllItem = new MenuItem()
                    {
                        Tag = "SelectAllComponents",
                        Header = "Select _All Components",
                        HorizontalAlignment = HorizontalAlignment.Left,
                        FontWeight = FontWeights.Normal
                    };
                    // Select All Components is always offered, unlike the attachments item that
                    // follows.
                    selectAllItem.Click += SelectAll_MenuItem_Click;
                    SetContext.Items.Add(selectAllItem);

                    // Scans this tab's DesignPanel and stops at the first Component2D with
                    // HasAttachments. The update item is added only if at least one such component
                    // exists, so an empty panel never shows it.
                    bool has4DResources = false;
                    foreach (UIElement childEl in DesignPanel.Children)
                    {
                        if (childEl is Component2D comp)
                        {
                            if (comp.HasAttachments)
                            {
                                has4DResources = true;
                                break;
                            }
                        }
                    }
                    // has4DResources stays false when the panel holds no Component2D at all.
                    if (has4DResources)
                    {
                        MenuItem updateItemsWAttachments = new MenuItem()
                        {
                            Tag = "UpdateItemsWAttachments",
                            Header = "Update All Components w/ Attachments",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal
                        };
                        updateItemsWAttachments.Click += UpdateItemsWAttachments_MenuItem_Click;
                        SetContext.Items.Add(updateItemsWAttachments);
                    }
                    
                    // This separator is added unconditionally, before the user and edit-state
                    // checks that gate the remaining items.
                    SetContext.Items.Add(new Separator());
                    //LOCKING  for DT
                    if (PDU.Instance.TrueUserType.ToUpper() != "REP" || (PDU.Instance.TrueUserType.ToUpper() == "REP" && PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" && PDU.Instance.User_Name == PDU.Instance.DevUser))
                    {
                        // The lock item needs two conditions. The user type must not be "REP" (any
                        // letter case), or must be the REP case where UserClass is QUAVIVAN and
                        // User_Name equals DevUser. EditDesignTab must also be empty.
                        if (_MainWindow.EditDesignTab == string.Empty)
                        {
                            // The lock and unlock items use 12x12 icons from the DesignTabMenu
                            // image folder.
                            BitmapImage LockallStructure = new BitmapImage(new Uri(@"../Images/DesignTabMenu/CompLock_Locked.png", UriKind.Relative));
                            MenuItem Btn_LockAllStructures = new MenuItem()
                            {
                                Header = "Lock All Structure Tabs",
                                HorizontalAlignment = HorizontalAlignment.Left,
                                FontWeight = FontWeights.Normal,
                                Icon = new Image { Source = LockallStructure, Width = 12, Height = 12 }
                            };
                            // Only the REP-with-exception user sees the lock item in CustomBlue.
                            // Other users who pass the outer check see the default colour.
                            if (PDU.Instance.TrueUserType.ToUpper() == "REP" && PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" && PDU.Instance.User_Name == PDU.Instance.DevUser)
                                Btn_LockAllStructures.Foreground = MainWindow.CustomBlue;

                            // Handled by Btn_LockAllStructures_Click, which applies to all
                            // structure tabs.
                            Btn_LockAllStructures.Click += Btn_LockAllStructures_Click;
                            SetContext.Items.Add(Btn_LockAllStructures);
                        }
                    }

                    // Unlock has no user-type test, only the EditDesignTab check, so any user may
                    // see it while lock stays restricted.
                    if (_MainWindow.EditDesignTab == string.Empty)
                    {
                        BitmapImage UnLockallStructure = new BitmapImage(new Uri(@"../Images/DesignTabMenu/CompLock_UnLocked.png", UriKind.Relative));
                        MenuItem Btn_UnlockAllStructures = new MenuItem()
                        {
                            Header = "UnLock All Structure Tabs",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            Icon = new Image { Source = UnLockallStructure, Width = 12, Height = 12 }
                        };
                        // Handled by Btn_UnlockAllStructures_Click.
                        Btn_UnlockAllStructures.Click += Btn_UnlockAllStructures_Click;
                        SetContext.Items.Add(Btn_UnlockAllStructures);
                    }

                    // The 2D and 3D mode switches act on every DesignTab. They are hidden while
                    // EditDesignTab holds a value, like the lock items.
                    if (_MainWindow.EditDesignTab == string.Empty)
                    {
                        // "All Tabs > 2D Mode" menu item - - - - - - - - - - - - - - - - - - -
                        MenuItem toggle2dModeItem = new MenuItem()
                        {
                            Tag = "Toggle2DMode",
                            Header = "DesignTabs > 2D Mode",
                            ToolTip = "Switch all DesignTabs to 2D Mode",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal
                        };
                        // Handled by Toggle2D_MenuItem_Click.
                        toggle2dModeItem.Click += Toggle2D_MenuItem_Click;
                        SetContext.Items.Add(toggle2dModeItem);
                        // "SetAll Tabs > 3D Mode" menu item - - - - - - - - - - - - - - - - - - -
                        MenuItem toggle3dModeItem = new MenuItem()
                        {
                            Tag = "Toggle3DMode",
                            Header = "DesignTabs > 3D Mode",
                            ToolTip = "Switch all DesignTabs to 3D Mode",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal
                        };
                        // Handled by Toggle3D_MenuItem_Click.
                        toggle3dModeItem.Click += Toggle3D_MenuItem_Click;
                        SetContext.Items.Add(toggle3dModeItem);

                    }

                    // Assigning the menu here replaces the previous one, so the enablement
                    // computed above always matches the current tab order.
                    _headerTextBlock.ContextMenu = SetContext;

                }

            }
            catch (Exception ex)
            {
                // Only the message is printed; the stack trace and exception type are dropped.
                Console.WriteLine(ex.Message);
            }
        }

        // Creates a duplicate of the current DesignTab on a new tab.
        // The new tab is selected and put right next to the duplicate.
        private async void DuplicateHeader_Click(object sender, RoutedEventArgs e)
        {
            // Testing
            Console.WriteLine($"TabControl Items: {_MainWindow.tabControl.Items.Count}");

            // Launch the DesignTab duplication window
            PlayDesigner.UI.Forms.DuplicateDesignTabWindow duplicateWindow = new PlayDesigner.UI.Forms.DuplicateDesignTabWindow(this.KCD_Data.HeaderName, this.KCD_Data.StructureNumber);
            // ShowDialog blocks until the window closes. CancelDuplicate and DuplicateCount are
            // read only afterwards.
            duplicateWindow.ShowDialog();

            // Duplicate the current DesignTab and insert it next to itself
            if (!duplicateWindow.CancelDuplicate)
            {
                // One full save, GUID replacement and load runs per copy. A DuplicateCount of zero
                // or less creates nothing.
                for (int i = 1; i <= duplicateWindow.DuplicateCount; i++)
                {
                    // The wait border is shown and the tab control stops taking mouse input while
                    // this tab is serialized and its GUIDs are replaced.
                    _MainWindow.WaitBorder.Visibility = Visibility.Visible;
                    _MainWindow.tabControl.IsHitTestVisible = false;
                    XElement designTabXML = new XElement("DesignTab");
                    // Every iteration saves this tab afresh. Each copy therefore starts from the
                    // source tab, not from a previous copy, and gets its own GUID replacement.
                    designTabXML = Save(false);
                    string DesignTabHeader = designTabXML.Attribute("Header").Value;

                    (XElement ModifiedDesignTab, Dictionary<string, Dictionary<string, string>> guidMapPerDesignTab) = _MainWindow.ReplaceGuidsInDesignTab(designTabXML);

                    // The wait border is hidden before the new tab is built. Hit testing stays off
                    // until the load below has finished.
                    _MainWindow.WaitBorder.Visibility = Visibility.Collapsed;
                    _MainWindow.UpdateLayout();

                    // The new tab takes its header from the Header attribute of the GUID-replaced
                    // XML and starts with an empty StructureProperties. The XML load later fills
                    // in its data.
                    DesignTab MergeTab = new DesignTab(ModifiedDesignTab.Attribute("Header").Value, new StructureProperties(), _MainWindow, true);

                    // The new tab is appended at the end of Items, and selecting index Count - 1
                    // makes it the active tab before loading starts.
                    _MainWindow.tabControl.Items.Add(MergeTab);
                    _MainWindow.tabControl.SelectedIndex = _MainWindow.tabControl.Items.Count - 1;

                    // Update UI
                    _MainWindow.Dispatcher.Invoke(new Action(() => { }));

                    // *************** Necessary delay ***************
                    // Even though we are not loading a large file we
                    // need to provide a delay. Otherwise while we are
                    // loading all the ages we create "Cannot invoke
                    // a delegate until the application has started."
                    // exceptions which break something in the loading
                    // and things are left out or not queued properly.
                    // In this case it seems we need to delay less than
                    // what we used for the Add2PanelUsingXML delay of
                    // 50ms (tested using 10ms and works).
                    await Task.Delay(100);

                    // Await on a method cost additional 100ms making it
                    // take almost as long as loading a file.
                    // The cause is windows explorer
                    // not updating thumbnails.
                    MergeTab = await DuplicateDesignTab(ModifiedDesignTab, guidMapPerDesignTab, MergeTab);

                    // WaitIndicator, unlike WaitBorder, is hidden here, and input is restored
                    // after each copy. This also runs when DuplicateDesignTab returned null and
                    // MergeTab is null.
                    _MainWindow.WaitIndicator.Visibility = Visibility.Hidden;
                    _MainWindow.tabControl.IsHitTestVisible = true;
                }
            }
        }

        /// <summary>
        /// Loads a tab that is already in the tab control from GUID-replaced XML and finishes its
        /// setup. It returns the tab on success, or removes it and returns null. It also merges the
        /// old-to-new GUID map into MainWindow's shared map.
        /// </summary>
        private async Task<DesignTab> DuplicateDesignTab(XElement dtXML, Dictionary<string, Dictionary<string, string>> guidMapPerDesignTab, DesignTab designTab)
        {
            // The wait message is cleared again only on the success path. On failure the caller
            // hides WaitIndicator.
            _MainWindow.ResetWaitIndicator("Duplicating DesignTab...");

            // An empty shared map is replaced by the new dictionary itself. Otherwise only keys
            // not yet present are added, and an existing key keeps its old inner dictionary
            // without merging.
            if (_MainWindow.GuidMapPerDesignTab.Count == 0)
                _MainWindow.GuidMapPerDesignTab = guidMapPerDesignTab;
            else
            {
                // Update _MainWindow.GuidMapPerDesignTab by adding new entries instead of replacing it with guidMapPerDesignTab if already exists
                foreach (var item in guidMapPerDesignTab)
                {
                    if (!_MainWindow.GuidMapPerDesignTab.ContainsKey(item.Key))
                    {
                        _MainWindow.GuidMapPerDesignTab.Add(item.Key, item.Value);
                    }
                }
            }

            // Structure numbers are collected before the tab is opened. The new tab is already in
            // Items, so whatever number it holds before Open is in the list too.
            List<string> ExistingStructureNumbers = new List<string>();
            foreach (TabItem tabItem in _MainWindow.tabControl.Items)
            {
                if (tabItem is DesignTab)
                {
                    DesignTab dt = tabItem as DesignTab;
                    if (!ExistingStructureNumbers.Contains(dt.KCD_Data.StructureNumber))
                        ExistingStructureNumbers.Add(dt.KCD_Data.StructureNumber);
                }
            }

            //Call the Open method of the class DesignTab which loads the design tab from Xml and pass it KeepGuid = true
            bool didOpen = await designTab.Open(dtXML, true, false);

            // A successful open is followed by making the structure number unique and by the
            // refresh chain. A failed open skips straight to removing the tab.
            if (didOpen)
            {
                //check to see if there is a structure number that matches, if so then change it or if there isnt a model number put the header in
                if (ExistingStructureNumbers.Contains(designTab.KCD_Data.StructureNumber))
                {
                    // For example, if the loaded number "A12" is already used, the tab becomes
                    // "A12_" plus a random number. A new random number is drawn until the result
                    // is not in the list.
                    string tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                    while (ExistingStructureNumbers.Contains(tempnum))
                    {
                        tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                    }
                    designTab.KCD_Data.StructureNumber = tempnum;
                    // The list is kept in step with the number assigned, whether or not it was
                    // changed.
                    ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);
                } 
                else ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);

                // The full refresh runs only after the structure number is final. It is followed
                // by obsolete-component selection, height fields, ADA counts, the lock state and
                // zoom, all on the new tab.
                DesignTabFunctions.RefreshStructure(designTab, true, true);

                designTab.SelectObsoleteComponents(true);
                designTab.RefreshHeightFields();
                DesignTabFunctions.CalculateADAcounts(designTab);
                DesignTabFunctions.CalculateReqADAcounts(designTab);
                DesignTabFunctions.ToggleDesignTabLockElements(designTab);
                DesignTabFunctions.ProcessDesignLock(designTab);
                // RefreshComponentLibrary is called on this source tab, not on designTab.
                RefreshComponentLibrary();
                designTab.ZoomExtents(true);

                // Messages logged in ErrorMessageLog during the load are shown once the tab is set
                // up.
                if (_MainWindow.ErrorMessageLog.Count > 0)
                {
                    _MainWindow.ShowOpenErrorMessages();
                }

                _MainWindow.ResetWaitIndicator("");
                return designTab;
            }

            // The half-loaded tab is taken out again. The caller stores this result back in its tab
            // variable, so a failed open leaves that variable null.
            _MainWindow.tabControl.Items.Remove(designTab);
            return null;
        }

        /// <summary>
        /// Opens the renamer modally for all tabs through MainWindow. Nothing here reads a result.
        /// </summary>
        private void RenameDesignTabs_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DesignTabRenamer renamer = new DesignTabRenamer(_MainWindow);
            renamer.ShowDialog();
        }

        /// <summary>
        /// Copies this tab's data into a StructureProperties, runs DesignPropertiesWindow modally,
        /// and writes back only values that changed. needsRefresh and conversion decide whether a
        /// full refresh and a conversion message follow.
        /// </summary>
        private void DesignProperties_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DesignTab designTab = this;

            // The mounting type is captured as a string before the dialog. It is later compared
            // with propertiesWindow.MountingType to detect a mounting conversion.
            string oldMountingType = designTab.KCD_Data.MountingType.ToString();
            // The dialog's ModelNumber is seeded from StructureNumber and later copied back into
            // it.
            StructureProperties properties = new StructureProperties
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


            // For example, a tab with empty HeaderName and StructureNumber "A12" shows "A12" as
            // its header in the dialog. If accepted unchanged, "A12" is then stored as HeaderName.
            if (designTab.KCD_Data.HeaderName == "") properties.HeaderName = designTab.KCD_Data.StructureNumber;
            else properties.HeaderName = designTab.KCD_Data.HeaderName;

            // DrawnBy comes from the project-wide ProjectProperties singleton, not from the tab.
            properties.DrawnBy = PlayDesigner.Data_Structures.ProjectProperties.Instance.DrawnBy;
            bool needsRefresh = false; // bool to determine if re-load resources is needed
            bool skipConversionWindow = false;
            bool conversion = false;
  
            // Get Details window
            PlayDesigner.UI.Settings.DesignPropertiesWindow propertiesWindow = new PlayDesigner.UI.Settings.DesignPropertiesWindow(this.MainWindow, this, properties, skipConversionWindow);
            // A null or false result counts as cancel. Nothing is then written back, but the
            // refresh check and the library label update still run.
            bool? result = propertiesWindow.ShowDialog();

            if (result.GetValueOrDefault())
            {
                // The age range is written first because the product-type and system-type rules
                // below read the new value.
                if (propertiesWindow.AgeRangeCanChange)
                {
                    if (designTab.KCD_Data.AgeRange != propertiesWindow.StructProperties.AgeRange)
                    {
                        designTab.KCD_Data.AgeRange = propertiesWindow.StructProperties.AgeRange;
                        needsRefresh = true;
                    }
                }

                // The chosen system type is kept only when the product type is STRUCTURE. Any
                // other product type forces "None". This check uses the product type as the change
                // further below sets it.
                if (propertiesWindow.NewSystemType != string.Empty)
                {
                    // For example, after choosing AGE14PLUS with ProductTypeCanChange true,
                    // newProductType becomes FITNESS_EQUIPMENT, so SystemType is set to "None"
                    // whatever was picked.
                    bool forcedFitness = designTab.KCD_Data.AgeRange.ToUpper() == "AGE13PLUS" || designTab.KCD_Data.AgeRange.ToUpper() == "AGE14PLUS";
                    string newProductType = !propertiesWindow.ProductTypeCanChange ? designTab.KCD_Data.ProductType
                        : forcedFitness ? "FITNESS_EQUIPMENT" : propertiesWindow.StructProperties.ProductType;
                    if (newProductType.ToUpper() == "STRUCTURE")
                    {
                        // Only a real change of system type asks for a refresh. Forcing "None"
                        // does not set needsRefresh here.
                        if (designTab.KCD_Data.SystemType != propertiesWindow.NewSystemType) needsRefresh = true;
                        designTab.KCD_Data.SystemType = propertiesWindow.NewSystemType;
                    }
                    else designTab.KCD_Data.SystemType = "None";
                }

                // The system type label is shown when a type is set, but this branch never hides
                // it when the type is "None".
                if (designTab.KCD_Data.SystemType != "None")
                {
                    SystemTypeTb.Text = designTab.KCD_Data.SystemType;
                    SystemTypeDispStack.Visibility = Visibility.Visible;
                }

                // A changed mounting type marks a conversion. The completion message is shown only
                // after the refresh below has run.
                if (oldMountingType != propertiesWindow.MountingType)
                {
                    conversion = true;
                    designTab.KCD_Data.MountingType = propertiesWindow.MountingType;
                    needsRefresh = true;
                }

                // When the dialog allows it, the product type is rewritten and a refresh is
                // requested even if the value is the same. Ages 13+ and 14+ force
                // FITNESS_EQUIPMENT.
                if (propertiesWindow.ProductTypeCanChange)
                {
                    if (designTab.KCD_Data.AgeRange.ToUpper() == "AGE13PLUS" || designTab.KCD_Data.AgeRange.ToUpper() == "AGE14PLUS")
                        designTab.KCD_Data.ProductType = "FITNESS_EQUIPMENT";
                    else
                        designTab.KCD_Data.ProductType = propertiesWindow.StructProperties.ProductType;

                    needsRefresh = true;
                }

                // The post material, header and model number are copied without asking for a
                // refresh.
                if (designTab.KCD_Data.PostMaterial != propertiesWindow.PostMaterial)
                    designTab.KCD_Data.PostMaterial = propertiesWindow.PostMaterial;

                if (designTab.KCD_Data.HeaderName != propertiesWindow.StructProperties.HeaderName)
                    designTab.KCD_Data.HeaderName = propertiesWindow.StructProperties.HeaderName;

                if (designTab.KCD_Data.StructureNumber != propertiesWindow.StructProperties.ModelNumber)
                    designTab.KCD_Data.StructureNumber = propertiesWindow.StructProperties.ModelNumber;

                // When the base scheme changes, per-prefix colours already resolved for meshes on
                // this tab are gathered first, so they can be laid over the new base scheme
                // afterwards.
                if (designTab.KCD_Data.BaseColorScheme != propertiesWindow.BaseColorScheme)
                {
                    // Update components with the new defaults
                    Dictionary<string, string> mapPrefixToColor = new Dictionary<string, string>();
                    // Each Component2D is paired with its Component3D by ID, and that 3D
                    // component's mesh geometry supplies the material prefixes.
                    var comps2D = DesignPanel.Children.Cast<UIElement>().Where(elem => elem is Component2D);
                    foreach (UIElement elem in comps2D)
                    {
                        Component2D comp2D = elem as Component2D;
                        Component3D comp3D = DesignTabFunctions.GetComponent3DFromID(this, comp2D.ID);
                        var GeoKeyValPairs = from KeyValuePair<MeshGeometry3D, string> geo in comp3D.Geometry
                                             orderby geo.Value
                                             select geo;
                        foreach (var geo in GeoKeyValPairs)
                        {
                            // Meshes whose name yields no prefix are skipped.
                            var prefix = ColorManager.Instance.GetPrefixFromMeshName(geo.Value.ToString());
                            if (prefix == null) continue;
                            // Scheme entries are matched to the prefix ignoring letter case.
                            var MatCred = KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                            if (MatCred.Count() > 0)
                            {
                                var ColorName = MatCred.First().ColorName;
                                // An entry with an empty colour name is filled from the current
                                // base scheme. KCD_Data.BaseColorScheme still holds the old scheme
                                // name here, because it is updated only further below.
                                if (ColorName == string.Empty && KCD_Data.BaseColorScheme != string.Empty && KCD_Data.BaseColorScheme != "None")
                                {
                                    ColorScheme selectedScheme = ColorManager.Instance.ColorSchemeDictionary[KCD_Data.BaseColorScheme];
                                    foreach (ColorSetting scheme in selectedScheme)
                                        if (scheme.Prefix == prefix) { ColorName = scheme.ColorName; break; }
                                }

                                // A prefix still without a colour name keeps following the base scheme.
                                if (ColorName == string.Empty) continue;
                                var dict = ColorManager.Instance.GetColorDictionaryForMaterial(MatCred.First().Material);
                                var PlayName = dict.ContainsKey(ColorName) ? dict[ColorName].FullName : null;
                                // Only the first colour found for a prefix is kept, and the name
                                // depends only on the prefix, so later meshes with the same prefix
                                // add nothing.
                                if (!mapPrefixToColor.ContainsKey(prefix)) mapPrefixToColor.Add(prefix, ColorName);
                            }

                        }
                    }

                    // If the chosen scheme name is not in ColorSchemeDictionary, the gathered
                    // colours are discarded and BaseColorScheme keeps its old value.
                    if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(propertiesWindow.BaseColorScheme))

                    {
                        // The tab works on the result of Clone() rather than on the dictionary
                        // entry itself, so the UpdateScheme calls below act on that result.
                        designTab.KCD_Data.ColorScheme = ColorManager.Instance.ColorSchemeDictionary[propertiesWindow.BaseColorScheme].Clone() as ColorScheme;
                        //restore the previous colorscheme after the base color scheme has been set
                        foreach (var KeyValue in mapPrefixToColor)
                        {
                            // For example, if prefix "X" resolved to "Red" under the old scheme,
                            // the new scheme's "X" entry is set back to "Red". Prefixes not in the
                            // map take the new scheme's colour.
                            designTab.KCD_Data.ColorScheme.UpdateScheme(KeyValue.Key, KeyValue.Value);
                        }
                        designTab.KCD_Data.BaseColorScheme = propertiesWindow.BaseColorScheme;
                    }
                }
            }

            // The wait border is made visible and the thread sleeps briefly. The refresh work is
            // then queued on the dispatcher at ContextIdle priority, and Invoke waits until it
            // completes.
            if (needsRefresh)
            {
                designTab.MainWindow.WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(15);
                this.Dispatcher.Invoke(() => {
                    ClearComponentDetails();
                    this.MainWindow.RefreshComponentLibrary();
                    if (PlayDesigner.Data_Structures.PDU.Instance.ShowPricing)
                    { this.MainWindow.RefreshSQLPricing(); }
                    this.MainWindow.GetColorDataFromXML();
                    // Refreshes this tab with false as its second argument, whereas the
                    // duplication path passes true.
                    DesignTabFunctions.RefreshStructure(this, false, true);
                    // The conversion message is shown only after the library, pricing, colour data
                    // and structure have all been refreshed.
                    if (conversion) MessageBox.Show("System Type Conversion Complete", "System Type Conversion", MessageBoxButton.OK, MessageBoxImage.Information);
                    designTab.MainWindow.WaitBorder.Visibility = System.Windows.Visibility.Collapsed;
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
            // The library label is updated whether the dialog was accepted or cancelled.
            DesignTabFunctions.UpdateLibraryLabel(this);
        }
    }
}
