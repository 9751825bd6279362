/*
 * Runs the DesignTab's header and toolbar menu commands: ground colour choice, deleting and
 * rebuilding posts, selection, closing tabs, 2D/3D switching, renaming and reordering tabs, and 3D
 * zoom. Most handlers ask a Yes/No question first. They then act on this tab or pass the request
 * to the owning MainWindow, which applies it to every DesignTab. The tab header must be a
 * StackPanel whose first child is the title TextBlock: renaming swaps that child for a TextBox,
 * and the close and move handlers read the title from the same slot. RebuildAllPosts turns the
 * access-rule and pricing overlays off while posts are deleted and re-created, then restores them
 * to match their toolbar buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlayDesignerData.COLOR;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the ground submenu from the current "Ground" entries each time the pointer
        /// enters the item, so the list matches the colour dictionary at that moment; clearing
        /// first keeps entries from earlier visits from piling up.
        /// </summary>
        private void GroundColor_MenuItem_MouseEnter (object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            menuItem.Items.Clear();

            foreach (string groundCol in ColorManager.Instance.MaterialColorDictionary["Ground"].Keys)
            {
                MenuItem menuitem = new MenuItem();
                // The header holds the colour name only, and GroundColor_Click reads it back as
                // the name to apply.
                menuitem.Header = $"{ groundCol ?? ""}";
                menuitem.Click += GroundColor_Click;

                // A name with no colour value keeps this transparent default and gets a
                // see-through swatch.
                Color clr = Colors.Transparent;
                if (ColorManager.Instance.MaterialColorDictionary.ContainsKey("Ground") &&
                    ColorManager.Instance.MaterialColorDictionary["Ground"].ContainsKey(groundCol))
                    clr = ColorManager.Instance.MaterialColorDictionary["Ground"][groundCol].Value;

                // The exact colour 0,0,1 switches the icon from a flat swatch to a texture image
                // loaded from a server IMAGES folder.
                if (clr == Color.FromRgb(0, 0, 1))
                {
                    // Folder choice, compared case-insensitively through ToUpper: administrators
                    // with library AUTO use the Dev path, internal or sold users with AUTO use the
                    // Internal path, and every other user keeps the Rep path.
                    string path = PDU.Instance.Rep_ServerPath + @"IMAGES\";
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        path = PDU.Instance.Dev_ServerPath + @"IMAGES\";
                    }
                    else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") &&
                        PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        path = PDU.Instance.Internal_ServerPath + @"IMAGES\";
                    }
                    BitmapImage image = DesignTabFunctions.GetGroundTexture(path, ColorManager.Instance.GetGroundTexture(groundCol));
                    Image imgLogo = new Image() { Source = image, Width = 20, Height = 20 };
                    menuitem.Icon = imgLogo;
                }
                else
                {
                    // Every other entry gets a 20x20 bitmap filled with its colour.
                    BitmapImage image = Utilities.Utilities.CreateBitmapImageFromColor(clr, 20, 20);
                    Image imgLogo = new Image() { Source = image, Width = 20, Height = 20 };
                    menuitem.Icon = imgLogo;
                }
                menuItem.Items.Add(menuitem);
            }
        }


        /// <summary>
        /// The clicked item's header is the colour name; after one confirmation the main window
        /// applies it to every open DesignTab, not just this one.
        /// </summary>
        private void GroundColor_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem mi = sender as MenuItem;
                var groundCol = mi.Header.ToString();
                MessageBoxResult result = System.Windows.MessageBox.Show($"Set Ground to {groundCol} for all DesignTabs?", "Set Ground Color", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    _MainWindow.ChangeAllDesignTabGroundToColorName(groundCol);
                }
            }
        }


        private void UpdateItemsWAttachments_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // On Yes, components with attachments in this tab are refreshed; the second argument
            // is passed as true.
            MessageBoxResult result = System.Windows.MessageBox.Show($"Update all compoents with Attachments?", "Update Items w/ Attachments", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                UpdateAllComponentsWithAttachments(this, true);
            }
        }


        /// <summary>
        /// Two different tests are used: hasPosts is set by a component whose family contains POSTS
        /// or that has post locations, but the prompt counts only POSTS-family components, so a tab
        /// with locations and no post components gets the "no posts" message.
        /// </summary>
        private void DeleteAllPosts_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            bool hasPosts = false;
            foreach (var item in DesignPanel.Children)
            {
                if (item is Component2D comp)
                {
                    if (comp.Family.ToUpper().Contains("POSTS") || comp.PostLocations.Count > 0)
                    {
                        hasPosts = true;
                        break;
                    }
                }
            }

            if (hasPosts)
            {
                int postct = 0;
                foreach (var item in DesignPanel.Children)
                {
                    if (item is Component2D comp && comp.Family.ToUpper().Contains("POSTS"))
                        postct++;
                }

                if (postct > 0)
                {
                    // Wording follows the count: 1 reads "delete the 1 post", 3 reads "delete all
                    // 3 posts".
                    var po = "post";
                    if (postct > 1) po = "posts";
                    var all = "all";
                    if (postct == 1) all = "the";
                    MessageBoxResult result = System.Windows.MessageBox.Show($"Are you sure you wish to delete {all} {postct} {po} in this DesignTab?\n\nNote: You can re-build any deleted post(s) by clicking on the blue (P) button in the toolbar",
                        "Delete Posts", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                    if (result == System.Windows.MessageBoxResult.Yes)
                    {
                        // After deleting, the rebuild-posts toggle is unchecked and the layout
                        // refreshed so the panel shows the posts gone at once.
                        DesignTabFunctions.DeleteAllPosts(this);
                        btnRebuildPosts.IsChecked = false;
                        this.UpdateLayout();
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show($"There are no posts in this DesignTab to delete.",
                        "Delete Posts", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                }
            }
            else
            {
                // When no component qualified, the rebuild toggle is cleared and is set again only
                // if the loop below finds a POSTS-family component.
                btnRebuildPosts.IsChecked = false;
                foreach (var item in DesignPanel.Children)
                {
                    if (item is Component2D comp)
                    {
                        if (comp.Family.ToUpper().Contains("POSTS"))
                        {
                            btnRebuildPosts.IsChecked = true;
                            
                            break;
                        }
                    }
                }
            }
            
        }


        private void SelectAll_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first means the selection ends up as exactly the Component2D children;
            // other child types are left alone.
            DesignPanel.ClearSelected();
            foreach (var item in DesignPanel.Children)
            {
                var comp = item as Component2D;
                if (comp != null)
                    comp.IsSelected = true;
            }
        }

        private void CloseDesignTab_Click(object sender, RoutedEventArgs e)
        {
            // Lines are taken off the panel before the save prompt, whatever its answer; the tab
            // itself is removed only when SaveProjectPrompt returns true.
            MessageBoxResult result = System.Windows.MessageBox.Show("Close this DesignTab?", "Confirm Close", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                RemoveLinesFromDesignPanel();

                if (this.MainWindow.SaveProjectPrompt())
                {
                    var tabControl = this.MainWindow.tabControl;
                    // The main window keeps running totals of obsolete and revised events across
                    // tabs, so this tab's share is subtracted before it goes.
                    this.MainWindow.obsoleteCount -= this.DesignPanel.FindObsoleteEvents().Count();
                    this.MainWindow.revisedCount -= this.DesignPanel.FindRevisedEvents().Count();

                    if (tabControl != null)
                    {
                        if (Viewport3DPopupWindow != null)
                            Viewport3DPopupWindow.Close();

                        // Relies on the header layout (StackPanel, TextBlock at slot 0); any other
                        // header shape throws here. Removing the text keeps the main window's
                        // header list in line with the open tabs.
                        string header = ((this.Header as StackPanel).Children[0] as TextBlock).Text;
                        this.MainWindow.DesignTabHeaderList.Remove(header);

                        tabControl.Items.Remove(this);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps this tab, any other tab whose title equals this one's, and any item that is not a
        /// DesignTab; every other DesignTab has its 3D popup closed and is removed, all after a
        /// single save prompt.
        /// </summary>
        private void CloseAllButThisDesignTabItem_Click(object sender, RoutedEventArgs e)
        {
            TextBlock header = default(TextBlock);
            MessageBoxResult result = System.Windows.MessageBox.Show("Close all but this DesignTab?", "Confirm Close", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                RemoveLinesFromDesignPanel();

                if (this.MainWindow.SaveProjectPrompt())
                {
                    var tabControl = this.MainWindow.tabControl;

                    if (tabControl != null)
                    {
                        string header1 = ((this.Header as StackPanel).Children[0] as TextBlock).Text;
                        // Tabs are gathered first and removed in a second loop, because removing
                        // from tabControl.Items inside the foreach would change the collection the
                        // loop is walking.
                        var removeList = new List<DesignTab>();

                        foreach (var item in tabControl.Items)
                        {
                            if (item is DesignTab dt1 && item != (object)this && (dt1.Header as StackPanel)?.Children[0] is TextBlock header2 && header2.Text != header1)
                            {
                                if (dt1.Viewport3DPopupWindow != null)
                                    dt1.Viewport3DPopupWindow.Close();

                                removeList.Add(dt1);
                            }
                        }

                        foreach (var item in removeList)
                        {
                            if (item.Header is StackPanel stackPanel && (header = stackPanel.Children[0] as TextBlock) != null)
                            {
                                // Each removal updates the header list and the obsolete and
                                // revised totals the same way a single close does.
                                this.MainWindow.DesignTabHeaderList.Remove(header.Text);
                                this.MainWindow.obsoleteCount -= item.DesignPanel.FindObsoleteEvents().Count();
                                this.MainWindow.revisedCount -= item.DesignPanel.FindRevisedEvents().Count();
                                tabControl.Items.Remove(item);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Steps run in this order: overlays off, snapshot of the host components, delete all
        /// posts, rebuild per component, clean orphan caps, recolour (3D only), recount
        /// surface-mount, optional summary, then overlays back on. An exception partway leaves the
        /// overlays off; RebuildPosts_MenuItem_Click restores them in its catch.
        /// </summary>
        public void RebuildAllPosts(DesignTab dt, bool showSummary)
        {
            ToggleAccessRules(dt, false);
            TogglePricing(dt, false);

            // Each step's unit label starts as seconds and becomes minutes when that step's time
            // passes 60; a 90-second delete is reported as 1.5 minutes.
            var dsec = "seconds";
            var rsec = "seconds";
            var csec = "seconds";
            var pcsec = "seconds";
            var scsec = "seconds";
            double occttime = 0;
            double rebuildtime = 0;
            double mbtime = 0;
            double srtime = 0;
            double dtime = 0;

            // Hosts are the non-attachment components with surface (PostLocations) or recessed
            // (RVPostLocations) post locations.
            var postsRebuild = from comp in dt.DesignPanel.Children.Cast<UIElement>()
                                where comp is Component2D && 
                                       !(comp as Component2D).IsAttachment && 
                                       ((comp as Component2D).PostLocations.Count > 0 ||
                                       (comp as Component2D).RVPostLocations.Count > 0)
                                select comp as Component2D;

            // This query is deferred, so posts.Count() in the summary runs after the rebuild and
            // counts the posts that exist then.
            var posts = from comp in dt.DesignPanel.Children.Cast<UIElement>()
                         where comp is Component2D && (comp as Component2D).Family.ToUpper().Contains("POSTS")
                         select comp as Component2D;

            // ToList fixes the host list now, before DeleteAllPosts changes the panel's children.
            List<Component2D> comp2DList = postsRebuild.ToList();
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            DesignTabFunctions.DeleteAllPosts(dt);
            this.UpdateLayout();
            sw.Stop();
            dtime = sw.Elapsed.TotalSeconds;
            if (dtime > 60)
            {
                dtime /= 60;
                dsec = "minutes";
            }

            sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            {
                foreach (Component2D comp2D in comp2DList)
                {
                    var rebuilt = false;
                    // rebuild surface mounted posts

                    if (comp2D.PostLocations.Count > 0)
                    {
                        // rebuilt keeps RebuildPosts's result, so a component with both kinds of
                        // location is rebuilt once when the surface pass succeeds.
                        rebuilt = DesignTabFunctions.RebuildPosts(dt, new List<Component2D> { comp2D }, false);

                        // After a surface rebuild the panel refreshes this component's post
                        // positions and heights, and UpdateLayout runs before the next component.
                        dt.DesignPanel.UpdatePosts(comp2D, true, 1);

                        dt.DesignPanel.UpdatePostHeights(dt.DesignPanel, comp2D, string.Empty);
                        this.UpdateLayout();
                    }

                    // rebuild recessed posts
                    if (comp2D.RVPostLocations.Count > 0)
                    {
                        // Recessed-only components, or ones whose surface rebuild returned false,
                        // are rebuilt here.
                        if (!rebuilt)
                            DesignTabFunctions.RebuildPosts(dt, new List<Component2D> { comp2D }, false);

                        this.UpdateLayout();
                    }
                }
            }
            sw.Stop();
            rebuildtime = sw.Elapsed.TotalSeconds;
            if (rebuildtime > 60)
            {
                rebuildtime /= 60;
                rsec = "minutes";
            }

            // cleanPostCaps, and resetSMCts below, are set to true right here, so both steps run
            // on every call.
            var cleanPostCaps = true;
            if (cleanPostCaps)
            {
                sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                DesignTabFunctions.CleanupOrphanPostCaps(dt, true, true, false);
                sw.Stop();
                occttime = sw.Elapsed.TotalSeconds;
                if (occttime > 60)
                {
                    occttime /= 60;
                    csec = "minutes";
                }
            }

            // recolor any posts
            if (!Mode2D)
            {
                // Runs only outside 2D mode; in 2D mbtime stays 0, which also keeps the recolour
                // line out of the summary.
                sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                DesignTabFunctions.RecolorAllPosts(dt);
                sw.Stop();
                mbtime = sw.Elapsed.TotalSeconds;
                if (mbtime > 60)
                {
                    mbtime /= 60;
                    pcsec = "minutes";
                }
            }
            else
            {
            }

            // recalculate smcounts for all surface-mount posts above surface
            var resetSMCts = true;
            if (resetSMCts)
            {
                sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                // Recounts surface-mount posts after recolouring, so the counts reflect the
                // rebuilt set.
                DesignTabFunctions.ReCalcPostSMCounts(dt);
                sw.Stop();
                srtime = sw.Elapsed.TotalSeconds;
                if (srtime > 60)
                {
                    srtime /= 60;
                    scsec = "minutes";
                }
            }

            if (showSummary)
            {
                // Step times are rounded to 10 decimal places for display.
                int dec = 10;
                var msg = $"● Delete all posts ({Math.Round(dtime, dec)} {dsec})\n\n" +
                    $"● Rebuild all ({posts.Count()}) posts ({Math.Round(rebuildtime, dec)} {rsec})\n\n" +
                    $"● Clean Orphan Post Caps ({Math.Round(occttime, dec)} {csec})";

                // The recolour line appears only when that step ran and took measurable time.
                if (!Mode2D && mbtime > 0)
                {
                    msg += $"\n\n● Recolor all posts ({Math.Round(mbtime, dec)} {pcsec})";
                }

                if (srtime > 0)
                {
                    msg += $"\n\n● Refactor Surface-mount counts ({Math.Round(srtime, dec)} {scsec})";
                }

                // The total adds the five step values as they stand; above 60 it is shown divided
                // by 60 as minutes, so 120 reads "2 minutes".
                double ctime = Math.Round(dtime + rebuildtime + occttime + mbtime + srtime, dec);
                msg += $"\n\nTotal Time ({(ctime < 60 ? ctime : ctime / 60)} {(ctime > 60 ? "minutes" : "seconds")})";
                MessageBox.Show(msg, "Post Re-Build Complete");
            }

            // Overlays come back only if their toolbar buttons are still checked, so the panel
            // ends in the state the buttons show.
            if (dt.btnShowAccess.IsChecked == true)
                ToggleAccessRules(dt, true);

            if (dt.btnShowPricing.IsChecked == true)
                TogglePricing(dt, true);
        }

        private void RebuildPosts_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show($"Warning: Rebuilding all posts will reset all cut posts, and set heights to the default required height.\n\nRebuild all posts?",
                "Rebuild Posts", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                try
                {
                    // Runs with the summary dialog; any exception from any step lands in the catch
                    // below.
                    RebuildAllPosts(this, true);
                }
                catch (Exception ex)
                {
                    // An exception is written to the console and shown to the user, and the
                    // overlays are restored to match their toolbar buttons.
                    Console.WriteLine(ex.Message);
                    MessageBox.Show($"Post re-build did not complete: {ex.Message}\n\nPosts may be missing; use the blue (P) button to re-build them.",
                        "Rebuild Posts", MessageBoxButton.OK, MessageBoxImage.Error);
                    if (btnShowAccess.IsChecked == true)
                        ToggleAccessRules(this, true);
                    if (btnShowPricing.IsChecked == true)
                        TogglePricing(this, true);
                }

            }
        }


        private void Toggle2D_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you wish to switch all DesignTabs to 2D mode?", "Switch to 2D Mode", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            // true asks the main window for 2D on every tab; the 3D handler below passes false.
            if (result == System.Windows.MessageBoxResult.Yes)
                this.MainWindow.ChangeDesignTabViewMode(true);
        }

        private void Toggle3D_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure you wish to switch all DesignTabs to 3D mode?", "Switch to 3D Mode", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            if (result == System.Windows.MessageBoxResult.Yes)
                this.MainWindow.ChangeDesignTabViewMode(false);
        }


        /// <summary>
        /// Starts an in-place rename: the title TextBlock at header slot 0 is replaced by a TextBox
        /// with the same text. Tag keeps that text for Escape, _HeaderToRemove records the old
        /// name, and HeaderHasFocus is set before focus moves into the box.
        /// </summary>
        private void RenameHeaderTextBlock(object sender, RoutedEventArgs e)
        {
            if (_headerTextBlock != new TextBlock())
            {
                TextBox tb = new TextBox 
                {
                    ContextMenu = null,
                    Text = _headerTextBlock.Text,
                    VerticalAlignment = VerticalAlignment.Center,
                    Tag = _headerTextBlock.Text
                };
                tb.KeyDown += HeaderTextBox_KeyDown;
                tb.LostKeyboardFocus += HeaderTextBox_LostKeyboardFocus;
                // Selecting all the text lets the first keystroke replace the whole name.
                tb.SelectAll();

                (this.Header as StackPanel).Children.RemoveAt(0);
                _HeaderToRemove = _headerTextBlock.Text;
                (this.Header as StackPanel).Children.Insert(0, tb);
                this.UpdateLayout();

                HeaderHasFocus = true;
                tb.Focus();
            }
        }

        /// <summary>
        /// tabIndexes counts every item in tabControl.Items but stores only TabItems, so stored
        /// values match Items positions even when other items are mixed in.
        /// </summary>
        private void MoveTabItem(TabItem ti, string direction)
        {
            var tabIndexes = new Dictionary<TabItem, int>();
            int tabct = 0;

            foreach (object item in this.MainWindow.tabControl.Items)
            {
                var dt = item as TabItem;
                if (dt != null) tabIndexes.Add(dt, tabct);
                tabct++;
            }

            if (tabIndexes.ContainsKey(ti))
            {
                int movePosition = 0;
                switch (direction)
                {
                    case "MoveLeft":
                        // MoveLeft moves only from index 2 or later: index 3 goes to 2, while a
                        // tab at index 1 stays, so whatever is at index 0 is never displaced.
                        movePosition = tabIndexes[ti] - 1 > 0 ? -1 : 0;
                        break;
                    case "MoveRight":
                        // MoveRight moves when index+1 is at most the last TabItem's index;
                        // otherwise the offset stays 0.
                        movePosition = tabIndexes[ti] + 1 <= tabIndexes.Values.Last() ? 1 : 0;
                        break;
                    case "MoveToFront":
                        // The ±9999 values only mark which branch below runs; they are never used
                        // as positions.
                        movePosition = -9999;
                        break;
                    case "MoveToBack":
                        movePosition = 9999;
                        break;
                    default: break;
                }

                // MoveRight takes this branch even with an offset of 0, removing and reinserting
                // the tab at the same index and reselecting it.
                if ((movePosition != 0 && direction == "MoveLeft") || direction == "MoveRight")
                {
                    int oldPosition = this.MainWindow.tabControl.Items.IndexOf(ti);
                    int newPosition = tabIndexes[ti] + movePosition;
                    // After RemoveAt, later items shift down one, so inserting at old+1 puts the
                    // tab just after its former right neighbour.
                    this.MainWindow.tabControl.Items.RemoveAt(oldPosition);
                    this.MainWindow.tabControl.Items.Insert(newPosition, ti);
                    this.MainWindow.tabControl.SelectedIndex = newPosition;
                }
                else if (movePosition == -9999 && direction == "MoveToFront")
                {
                    int oldPosition = this.MainWindow.tabControl.Items.IndexOf(ti);
                    // Front means index 1, which leaves the item at index 0 in place.
                    int newPosition = 1;
                    this.MainWindow.tabControl.Items.RemoveAt(oldPosition);
                    this.MainWindow.tabControl.Items.Insert(newPosition, ti);
                    this.MainWindow.tabControl.SelectedIndex = newPosition;
                }
                else if (movePosition == 9999 && direction == "MoveToBack")
                {
                    int oldPosition = this.MainWindow.tabControl.Items.IndexOf(ti);
                    // Back is the last TabItem's original index; once the tab is removed that is
                    // the end of the list, when the last item is a TabItem.
                    int newPosition = tabIndexes.Values.Last();
                    this.MainWindow.tabControl.Items.RemoveAt(oldPosition);
                    this.MainWindow.tabControl.Items.Insert(newPosition, ti);
                    this.MainWindow.tabControl.SelectedIndex = newPosition;
                }
            }
        }

        private void MoveDesignTab_Click(object sender, RoutedEventArgs e)
        {
            // The direction string comes from the menu item's Tag; the tab is found by walking up
            // from _headerTextBlock through its StackPanel to the TabItem.
            MenuItem menuItem = sender as MenuItem;
            TabItem dt = (_headerTextBlock.Parent as StackPanel).Parent as TabItem;
            MoveTabItem(dt, menuItem.Tag.ToString());
        }

        /// <summary>
        /// Returns the tab's position, or 0 when there are fewer than two items or the tab is
        /// absent, so 0 also means "not found". The foreach casts every item to TabItem, so any
        /// other item type throws InvalidCastException.
        /// </summary>
        private int GetTabIndex(TabItem tabitem, TabControl tabcontrol)
        {
            if (tabcontrol.Items.Count > 1)
            {
                int idx = 0;
                foreach (TabItem item in tabcontrol.Items)
                {
                    if (item == tabitem)
                        return idx;
                    idx++;
                }
            }
            return 0;
        }

        private void HeaderTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // printMsg is a local switch for the debug line below and is off.
            bool printMsg = false;

            if (printMsg)
                Console.WriteLine("Header lost keyboard focus");

            // Losing focus commits the rename the same way Enter does, but only while
            // _HeaderToRemove is non-empty.
            if (sender is TextBox && _HeaderToRemove != string.Empty)
            {
                ProcessHeaderText(sender);
            }
        }

        private void HeaderTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        // Enter clears the editing flag and commits; Escape restores the original
                        // name kept in the TextBox's Tag.
                        HeaderHasFocus = false;
                        ProcessHeaderText(sender);
                        break;
                    case Key.Escape:
                        UpdateDesignTabHeader(tb.Tag.ToString());
                        HeaderHasFocus = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Zooms the DesignTab stored in the button's Tag, which may not be this tab; non-button
        /// senders or a Tag that is not a DesignTab do nothing.
        /// </summary>
        public void ZoomToExtents_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            
            if (button != null)
            {
                DesignTab dt = default(DesignTab);

                if (button.Tag != null && (dt = button.Tag as DesignTab) != null)
                {
                    ZoomToExtents3D(dt);
                }
            }
        }

        private void ZoomToExtents3D(DesignTab dt)
        {
            // The three-argument overload is run twice in a row with the same arguments.
            ZoomToExtents3D(dt, false, 0);
            ZoomToExtents3D(dt, false, 0);
        }

        private void ZoomToExtents3D_Click(object sender, RoutedEventArgs e)
        {
            ZoomToExtents3D(this);
        }

        /// <summary>
        /// Derives a camera distance from viewport and object sizes. Example: viewport 800x600 and
        /// object width 100, length 50, height 40 give vpAspect 1.333, objectAspect 2.5 and
        /// objectSize 119. That gives fov ≈ 0.467 and sizeDist ≈ 185.2, so the result is about
        /// 200.2, with no later adjustment applying.
        /// </summary>
        public double CalculateCameraDistance1(double vpWidth, double vpHeight, double objectWidth, double objectLength, double objectHeight)
        {
            // Aspects are rounded to three decimals; a zero vpHeight or objectHeight makes the
            // double division infinite, so sizes should be positive.
            double vpAspect = Math.Round(vpWidth / vpHeight, 3);
            double objectAspect = Math.Round(objectWidth / objectHeight, 3);
            // objectSize is the 3D diagonal, rounded to whole units.
            double objectSize = Math.Round(Math.Sqrt(objectWidth * objectWidth + objectHeight * objectHeight + objectLength * objectLength / 1), 0);
            double distance = 1000;

            double height = objectHeight;

            // Base angle: half the diagonal over 2.5 times the larger of width and height.
            double fov = 2 * Math.Atan(objectSize / (2 * Math.Max(objectWidth, height) * 2.5));

            if (vpAspect > objectAspect)
            {
                double aspectDiff = vpAspect - objectAspect;
                // When the viewport is wider than the object, the multiplier is 2 for a gap over
                // 0.8 and 2.4 otherwise.
                double pow = aspectDiff > 0.8 ? 2 : 2.4;

                // For gaps just over 0.1 up to 0.25 on objects under 150 high, truncation gives 1
                // or 2; a gap of 0.18 gives 1.
                if (aspectDiff <= 0.25 && aspectDiff > 0.1 && objectHeight < 150)
                    pow = Math.Truncate(aspectDiff * 10);

                fov = pow * Math.Atan(Math.Tan(fov / 2) / vpAspect);
            }
            else
            {
                double aspectDiff = objectAspect - vpAspect;
                // A near-equal aspect (gap under 0.04) uses 2.6 instead of 2.5, giving a slightly
                // narrower angle and so a longer distance.
                if (aspectDiff < 0.04)
                {
                    fov = 2 * Math.Atan(objectSize / (2 * Math.Max(objectWidth, height) * 2.6));
                }
            }

            // Each size is turned into a distance with the same divisor, 2.7·tan(fov/2); the base
            // distance is sizeDist plus 15.
            double sizeDist = (objectSize / (2.7 * Math.Tan(fov / 2)));
            double widthDist = (objectWidth / (2.7 * Math.Tan(fov / 2)));
            double lengthDist = (objectLength / (2.7 * Math.Tan(fov / 2)));
            double heightDist = (objectHeight / (2.7 * Math.Tan(fov / 2)));
            distance = sizeDist + 15;

            // Wide, shallow objects (width distance above height and more than four times length)
            // are pulled closer by 100, 150 or 200 as the width-to-length ratio grows.
            if (widthDist > heightDist && widthDist > lengthDist * 4)
            {
                double ratio = widthDist / lengthDist;
                double decr = ratio >= 6 ? 200 : ratio >= 4.97 ? 150 : 100;
                distance -= decr;
            }

            // Objects within 72 wide, 56 long and 45 high are capped at a distance of 154.
            if (objectWidth <= 72 && objectLength <= 56 && objectHeight <= 45 && distance > 154)
                distance = 154;


            // Diagnostic output; the last line prints the final fov next to the base angle from
            // the start for comparison.
            Console.WriteLine(string.Format("- - - - - - - - - - - - - - - - - - -", 0));
            Console.WriteLine(string.Format("vpAspect = {0}", vpAspect));
            Console.WriteLine(string.Format("objectAspect = {0}", objectAspect));
            Console.WriteLine(string.Format("objectSize = {0}", objectSize));
            Console.WriteLine(string.Format("sizeDist = {0}", sizeDist));
            Console.WriteLine(string.Format("vpAspect > objectAspect = {0}", vpAspect > objectAspect));
            Console.WriteLine(string.Format("fov = {0} ({1})", fov, (2 * Math.Atan(objectSize / (2 * Math.Max(objectWidth, height) * 2.5)))));

            // Returns the adjusted distance unchanged.
            return distance * 1;
        }
    }
}
