/*
 * Switches design tabs between locked and unlocked and keeps each tab's toolbar, library panels
 * and lock tooltip in step with that state. Every lock or unlock path first sets dt.DesignLock and
 * then calls ToggleDesignTabLockElements and ProcessDesignLock, which read that field to show,
 * hide, dim or restore controls. Locking records a lock date from GetSQLTime and a LockPrice built
 * from the recomputed tab price, the summed pricing overrides and three upcharges. It then builds
 * a text report for each tab, and the bulk methods join those reports into one dialog. Unlocking
 * clears the lock date, lock price and tooltip.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using StringHelper;
using static StringHelper.Numbers;
using static GraphicsHelper.Converter;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {

        /// <summary>
        /// Procedure to determine how to process a DesignLock based on the DesignLock value in the XML.
        /// </summary>
        public static void ProcessDesignLock(DesignTab dt)
        {
            // Any DesignLock value other than Locked goes to the else branch and restores the
            // editing controls, so this method only dims controls for an exact Locked state.
            if (dt.DesignLock == LockState.Locked)
            {
                dt.DL_StateTb.Text = "LOCKED";
                dt.DL_StateBorder.Background = Brushes.Red;
                dt.DL_StateTb.Foreground = Brushes.White;
                dt.DL_LockTb.Text = "\uE72E"; // locked
                // Collapsed removes these two panels from layout. The library buttons below use
                // Hidden instead, which keeps their space so nearby controls do not shift.
                dt.SystemTypeDispStack.Visibility = Visibility.Collapsed;
                dt.AIExpander.Visibility = Visibility.Collapsed;


                // Clears the selection on every 2D component on the canvas so nothing stays
                // selected once the tab is locked; other child element types are left alone.
                foreach (UIElement c in dt.DesignPanel.Children)
                {
                    if (c is Component2D)
                        (c as Component2D).IsSelected = false;
                }

                dt.btnRefreshLibrary.Visibility = Visibility.Hidden;
                dt.BtnCollapseTreeview.Visibility = Visibility.Hidden;
                dt.LibraryBtnStack.Visibility = Visibility.Hidden;

                // These buttons are disabled by turning off hit testing and dropping opacity to .3
                // rather than through IsEnabled. They still draw but ignore mouse input.
                dt.btnLayerManager.IsHitTestVisible = false; dt.btnLayerManager.Opacity = .3;
                dt.btnLayerFilter.IsHitTestVisible = false; dt.btnLayerFilter.Opacity = .3;
                dt.SelectionBtn.IsHitTestVisible = false; dt.SelectionBtn.Opacity = .3;
                dt.btnAddUnderlay.IsHitTestVisible = false; dt.btnAddUnderlay.Opacity = .3;
                dt.AttachmentTypeStack.Visibility = Visibility.Hidden;

                //COMPONENTS
                dt.btnModifyCompHeight.IsHitTestVisible = false; dt.btnModifyCompHeight.Opacity = .3;
                dt.btnRaiseComponent.IsHitTestVisible = false; dt.btnRaiseComponent.Opacity = .3;
                dt.btnLowerComponent.IsHitTestVisible = false; dt.btnLowerComponent.Opacity = .3;
                dt.btnRotateComponentDegrees.IsHitTestVisible = false; dt.btnRotateComponentDegrees.Opacity = .3;
                dt.RotationDegrees.IsHitTestVisible = false; dt.RotationDegrees.Opacity = .3;
                dt.btnRotateComponentLeft.IsHitTestVisible = false; dt.btnRotateComponentLeft.Opacity = .3;
                dt.btnRotateComponentRight.IsHitTestVisible = false; dt.btnRotateComponentRight.Opacity = .3;
                dt.btnDeleteComponent.IsHitTestVisible = false; dt.btnDeleteComponent.Opacity = .3;

                //POSTS
                dt.btnCutPosts.IsHitTestVisible = false; dt.btnCutPosts.Opacity = .3;
                dt.btnModifyPostSize.IsHitTestVisible = false; dt.btnModifyPostSize.Opacity = .3;
                dt.btnIncreasePostSize.IsHitTestVisible = false; dt.btnIncreasePostSize.Opacity = .3;
                dt.btnDecreasePostSize.IsHitTestVisible = false; dt.btnDecreasePostSize.Opacity = .3;

                //CLEANUP
                dt.btnShowGuides.IsHitTestVisible = false; dt.btnShowGuides.Opacity = .3;
                dt.btnShowFillers.IsHitTestVisible = false; dt.btnShowFillers.Opacity = .3;
                dt.btnCleanup.IsHitTestVisible = false; dt.btnCleanup.Opacity = .3;
                dt.btnRebuildPosts.IsHitTestVisible = false; dt.btnRebuildPosts.Opacity = .3;

                //CAPS  
                dt.CapsTab.IsEnabled = false; dt.CapsTab.Opacity = .5;
                // CapsTab and FillersTab are disabled through IsEnabled at .5 opacity, which also
                // blocks keyboard access to their contents, unlike the hit-test approach used for
                // the buttons.
                dt.FillersTab.IsEnabled = false; dt.FillersTab.Opacity = .5;

            }
            else
            {
                // Each control dimmed in the locked branch is restored here to full opacity and
                // hit testing. A control added to one branch must also be added to the other, or
                // lock and unlock stop mirroring each other.
                dt.btnRefreshLibrary.Visibility = Visibility.Visible;
                dt.BtnCollapseTreeview.Visibility = Visibility.Visible;
                dt.LibraryBtnStack.Visibility = Visibility.Visible;
                dt.SystemTypeDispStack.Visibility = Visibility.Visible;
                // The AI expander is shown again only when the Dev flag is set. Otherwise its
                // visibility stays as it was, which after a lock is Collapsed.
                if (PDU.Instance.Dev)
                    dt.AIExpander.Visibility = Visibility.Visible;
                dt.DL_StateTb.Text = "UNLOCKED";
                // The unlocked border colour comes from a hex ARGB string converted to a brush,
                // while the locked state uses the stock red brush.
                dt.DL_StateBorder.Background = GetBrushFromHexString("#FFFFD800");
                dt.DL_StateTb.Foreground = Brushes.Black;
                dt.DL_LockTb.Text = "\uE1F7"; // Unlocked
                dt.AttachmentTypeStack.Visibility = Visibility.Visible;

                dt.btnLayerManager.IsHitTestVisible = true; dt.btnLayerManager.Opacity = 1;
                dt.btnLayerFilter.IsHitTestVisible = true; dt.btnLayerFilter.Opacity = 1;
                dt.SelectionBtn.IsHitTestVisible = true; dt.SelectionBtn.Opacity = 1;
                dt.btnAddUnderlay.IsHitTestVisible = true; dt.btnAddUnderlay.Opacity = 1;

                //COMPONENTS
                dt.btnModifyCompHeight.IsHitTestVisible = true; dt.btnModifyCompHeight.Opacity = 1;
                dt.btnRaiseComponent.IsHitTestVisible = true; dt.btnRaiseComponent.Opacity = 1;
                dt.btnLowerComponent.IsHitTestVisible = true; dt.btnLowerComponent.Opacity = 1;
                dt.btnRotateComponentDegrees.IsHitTestVisible = true; dt.btnRotateComponentDegrees.Opacity = 1;
                dt.RotationDegrees.IsHitTestVisible = true; dt.RotationDegrees.Opacity = 1;
                dt.btnRotateComponentLeft.IsHitTestVisible = true; dt.btnRotateComponentLeft.Opacity = 1;
                dt.btnRotateComponentRight.IsHitTestVisible = true; dt.btnRotateComponentRight.Opacity = 1;
                dt.btnDeleteComponent.IsHitTestVisible = true; dt.btnDeleteComponent.Opacity = 1;

                //POSTS
                dt.btnCutPosts.IsHitTestVisible = true; dt.btnCutPosts.Opacity = 1;
                dt.btnModifyPostSize.IsHitTestVisible = true; dt.btnModifyPostSize.Opacity = 1;
                dt.btnIncreasePostSize.IsHitTestVisible = true; dt.btnIncreasePostSize.Opacity = 1;
                dt.btnDecreasePostSize.IsHitTestVisible = true; dt.btnDecreasePostSize.Opacity = 1;

                //CLEANUP
                dt.btnShowGuides.IsHitTestVisible = true; dt.btnShowGuides.Opacity = 1;
                dt.btnCleanup.IsHitTestVisible = true; dt.btnCleanup.Opacity = 1;
                dt.btnRebuildPosts.IsHitTestVisible = true; dt.btnRebuildPosts.Opacity = 1;
                dt.btnShowFillers.IsHitTestVisible = true; dt.btnShowFillers.Opacity = 1;

                //CAPS  
                dt.CapsTab.IsEnabled = true; dt.CapsTab.Opacity = 1;
                dt.FillersTab.IsEnabled = true; dt.FillersTab.Opacity = 1;

            }



        }
        /// <summary>
        /// Shows or hides the locked warning and the library side of the tab (filter expander,
        /// active tree view, image expander) according to dt.DesignLock, so it must be called after
        /// DesignLock has been changed.
        /// </summary>
        public static void ToggleDesignTabLockElements(DesignTab dt)
        {
            if (dt.DesignLock == LockState.Unlocked)
            {
                dt.LockedWarning.Visibility = Visibility.Collapsed;
                dt.FilterExpander.Visibility = Visibility.Visible;

                // Only the tree view matching the current TreeViewMode is touched, and the other
                // keeps whatever visibility it had. A mode other than _2D or _3D changes neither.
                if (dt.TreeViewMode == LibraryMode._2D)
                    dt.trvLibraryParts.Visibility = Visibility.Visible;
                else if (dt.TreeViewMode == LibraryMode._3D)
                    dt.trvLibraryThemeParts.Visibility = Visibility.Visible;

                dt.ImageExpander1.Visibility = Visibility.Visible;
                // UpdateLayout forces a synchronous measure and arrange so the visibility changes
                // take effect before the caller goes on.
                dt.UpdateLayout();
            }
            else if (dt.DesignLock == LockState.Locked)
            {
                dt.LockedWarning.Visibility = Visibility.Visible;
                // Hidden rather than Collapsed keeps the library area's size, so the locked
                // warning appears without the panel layout shrinking.
                dt.FilterExpander.Visibility = Visibility.Hidden;

                if (dt.TreeViewMode == LibraryMode._2D)
                    dt.trvLibraryParts.Visibility = Visibility.Hidden;
                else if (dt.TreeViewMode == LibraryMode._3D)
                    dt.trvLibraryThemeParts.Visibility = Visibility.Hidden;

                dt.ImageExpander1.Visibility = Visibility.Hidden;
                dt.UpdateLayout();
            }

        }
        /// <param name="confirmLock">Confirm with the user before toggling Unlocked or Locked</param>
        public static void DesignLockToggle(DesignTab dt, bool confirmLock)
        {
            // The dev user, or any user whose UserFeatures is not "REP" in any letter case, can
            // both lock and unlock. A REP user can only unlock and is always asked to confirm,
            // whatever confirmLock says. A null UserFeatures for a non-dev user throws inside the
            // try, and the catch only logs it, so nothing changes.
            try
            {
                if (PDU.Instance.User_Name == PDU.Instance.DevUser || PDU.Instance.UserFeatures.ToUpper() != "REP")
                {
                    // The state is set before the UI refresh because ToggleDesignTabLockElements
                    // and ProcessDesignLock both read dt.DesignLock. Lock price, date and tooltip
                    // are then cleared so no stale lock details stay on the button.
                    if (dt.DesignLock == LockState.Locked)//unlock the DesignTab
                    {
                        if (confirmLock)
                        {
                            MessageBoxResult result = MessageBox.Show("Are you sure you wish to unlock this DesignTab?", "Unlock DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                dt.DesignLock = LockState.Unlocked;
                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                                ToggleDesignTabLockElements(dt);
                                ProcessDesignLock(dt);
                                dt.LockPrice = 0;
                                dt.LockDate = string.Empty;
                                dt.BtnToggleDesignTabLock.ToolTip = null;
                            }
                        }
                        else
                        {
                            // Same unlock sequence as above without the prompt, used when
                            // confirmLock is false.
                            dt.DesignLock = LockState.Unlocked;
                            Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                            ToggleDesignTabLockElements(dt);
                            ProcessDesignLock(dt);
                            dt.LockPrice = 0;
                            dt.LockDate = string.Empty;
                            dt.BtnToggleDesignTabLock.ToolTip = null;
                        }
                    }
                    else if (dt.DesignLock == LockState.Unlocked)
                    {
                        // With confirmation, custom component data and engineering approval data
                        // are fetched before the prompt. The failure message below replaces the
                        // prompt only when engApprovalFail is set.
                        if (confirmLock)//lock the DesignTab
                        {
                            Dictionary<string, PlayDesignerData.CustomComponentData> customData = GetCustomDataFromXML(dt.MainWindow, true);
                            Dictionary<string, PlayDesignerData.EngApprovalData> engApprovalData = new Dictionary<string, PlayDesignerData.EngApprovalData>();

                            // Replaces the empty dictionary created above with the one returned by
                            // the database query.
                            engApprovalData = SQL_Quavivan.GetEngApprovalData();

                            bool engApprovalFail = false;

                            bool skipTempLock = true;  //Skip to allow locking with custom panels.

                            if (!skipTempLock)
                            {
                                foreach (UIElement c in dt.DesignPanel.Children)
                                {
                                    if (c is Component2D)
                                    {
                                        Component2D comp = c as Component2D;

                                        //get eng approval data
                                        string engApprovalNum = string.Empty;
                                        foreach (PlayDesignerData.EngApprovalData designApprovalData in engApprovalData.Values)
                                        {
                                            if (designApprovalData.Filename == comp.FileName)
                                            {
                                                engApprovalNum = designApprovalData.ApprovalNum;
                                                break;
                                            }
                                        }

                                        if (customData.ContainsKey(comp.FileName))
                                        {
                                            if (comp.CustomPanelData.EngApprovNum == string.Empty || (comp.CustomPanelData.EngApprovNum != engApprovalNum))
                                                engApprovalFail = true;
                                        }
                                    }
                                }
                            }

                            if (engApprovalFail  &&  (dt.DesignLock== LockState.Unlocked))
                            {
                                Utilities.Utilities.TripleBeep(800, 600, 400);
                                MessageBox.Show("DesignLock failed because this DesignTab contains custom components which are not approved by engineering.", "DesignLock Failure");
                            }
                            else
                            {
                                // The lock itself, with cleanup, pricing and tooltip, is done by
                                // LockSpecificStructureDT with displayReport true, so its report
                                // dialog follows at once. That method acts only on STRUCTURE tabs,
                                // so confirming on any other product type leaves the tab unlocked.
                                MessageBoxResult result = MessageBox.Show("Are you sure you wish to lock this DesignTab?", "Lock DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    string designLockReport;
                                    LockSpecificStructureDT(dt, true, out designLockReport);
                                }
                            }
                        }
                        else
                        {
                            // Without confirmation the tab is locked at once. The report string is
                            // not used here because LockSpecificStructureDT already shows it.
                            string designLockReport;
                            LockSpecificStructureDT(dt, true, out designLockReport);
                        }
                    }
                }
                else if (PDU.Instance.UserFeatures.ToUpper() == "REP")
                {
                    // REP users get only this unlock branch. Answering No leaves a locked tab as
                    // it was, and an unlocked tab is untouched because there is no lock path here.
                    if (dt.DesignLock == LockState.Locked)//unlock the DesignTab
                    {
                            MessageBoxResult result = MessageBox.Show("Are you sure you wish to unlock this DesignTab?", "Unlock DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                dt.DesignLock = LockState.Unlocked;
                                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                                ToggleDesignTabLockElements(dt);
                                ProcessDesignLock(dt);
                                // This REP unlock sets LockDate to null, where the unlock paths
                                // above set string.Empty.
                                dt.LockDate = null;
                                dt.LockPrice = 0;
                                dt.BtnToggleDesignTabLock.ToolTip = null;


                                //REP UNLOCK -- RUN CLEANUP AND REMOVE OVERRIDES.
                                if (dt.MainWindow.TrueUserType.ToUpper() == "REP" )
                                {
                                    // When cleanup functions are not enabled, orphaned post caps,
                                    // posts and attachments are removed before repricing, so the
                                    // new price reflects the cleaned design.
                                    if (!dt.CleanFunctionsEnabled)
                                    {
                                        CleanupOrphanPostCaps(dt, false, true, true);
                                        DeleteOrphanedPosts(dt, false);
                                        DeleteOrphanedAttachments(dt, false);
                                    }
                                // With the overrides cleared, the recomputed price is the plain
                                // tab price. It is shown as currency text in black.
                                dt.PricingOverrides.Clear();
                                dt.Price = CalcualteDesignTabPrice(dt);
                                dt.statusPrice.Text = Numbers.ConvertToCurrencyText(dt.Price);
                                dt.statusPrice.Foreground = Brushes.Black;
                                CalculateProjectPrice2(dt.MainWindow);
                                }
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception here is written to the console and swallowed, leaving any state
                // changes made before it in place.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Unlocks one tab with no prompt, cleanup or repricing. A null tab or one that is not
        /// Locked is ignored, so repeated calls change nothing after the first.
        /// </summary>
        public static void UnlockSpecificDesignTab(DesignTab dt)
        {
            if (dt != null && dt.DesignLock == LockState.Locked)
            {
                dt.DesignLock = LockState.Unlocked;
                dt.LockDate = null;
                dt.LockPrice = 0;
                dt.BtnToggleDesignTabLock.ToolTip = null;
                ToggleDesignTabLockElements(dt);
                ProcessDesignLock(dt);
                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
            }
        }

        /// <summary>
        /// Walks the main tab control's items and unlocks each DesignTab, skipping other tab types.
        /// An exception stops the remaining tabs and is only logged to the console.
        /// </summary>
        public static void UnlockAllDesignTabs(MainWindow mw)
        {
            try
            {
                foreach (TabItem tab in mw.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        UnlockSpecificDesignTab(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public static void UnlockAllStructureDesignTabs(MainWindow mw)
        {
            try
            {
                foreach (TabItem tab in mw.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        // Same steps as UnlockSpecificDesignTab, limited to tabs whose product
                        // type is STRUCTURE in any letter case. A null ProductType throws and ends
                        // the loop through the catch.
                        if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE" && dt.DesignLock == LockState.Locked)
                        {
                            dt.DesignLock = LockState.Unlocked;
                            dt.LockDate = null;
                            dt.LockPrice = 0;
                            dt.BtnToggleDesignTabLock.ToolTip = null;
                            ToggleDesignTabLockElements(dt);
                            ProcessDesignLock(dt);
                            Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Locks every unlocked DesignTab regardless of product type, unlike
        /// LockSpecificStructureDT, and runs no orphan cleanup. Each newly locked tab's report is
        /// added to one string, shown in a single dialog at the end.
        /// </summary>
        public static void LockAllDesignTabs(MainWindow mw)
        {
            string DesignLockReport = string.Empty;
            try
            {
                foreach (TabItem tab in mw.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        // Price and status text are refreshed for every DesignTab, including ones
                        // already locked, before the lock state is checked.
                        dt.Price = CalcualteDesignTabPrice(dt);
                        dt.statusPrice.Text = Numbers.ConvertToCurrencyText(dt.Price);

                        if (dt.DesignLock == LockState.Unlocked)
                        {
                            dt.DesignLock = LockState.Locked;

                            // Overrides are summed as signed values, so negative ones lower the
                            // total. With no overrides the sum is 0.
                            double totalPriceOverrides = 0;
                            foreach (PricingOverride item in dt.PricingOverrides)
                            {
                                totalPriceOverrides += item.Override;
                            }

                            // As in LockSpecificStructureDT, the upcharges are taken out of
                            // LockPrice. The report built below adds them back for its
                            // total line.
                            dt.LockPrice = dt.Price + totalPriceOverrides - dt.PowdercoatFinishUpcharge - dt.PowdercoatUpcharge - dt.PlayTuffUpcharge;
                            // GetSQLTime falls back to the local clock if the server query throws,
                            // so LockDate always gets a value.
                            dt.LockDate = GetSQLTime();
                            // The override line is added only for a positive sum. A net negative
                            // override still counts in LockPrice but does not show in the tooltip.
                            if (totalPriceOverrides > 0)
                                dt.BtnToggleDesignTabLock.ToolTip = $"Lock Date: {dt.LockDate}\nLock Price: {Numbers.ConvertToCurrencyText(dt.LockPrice)}\nPricing Override: {totalPriceOverrides}";
                            else
                                dt.BtnToggleDesignTabLock.ToolTip = $"Lock Date: {dt.LockDate}\nLock Price: {Numbers.ConvertToCurrencyText(dt.LockPrice)}";

                            string designLockReport = GenerateDesignLockReport(dt, totalPriceOverrides);
                            DesignLockReport += designLockReport;

                            ToggleDesignTabLockElements(dt);
                            ProcessDesignLock(dt);
                            Utilities.Utilities.TripleBeep(1300, 1200, 1400);
                        }

                    }
                }
                CalculateProjectPrice2(mw);

                // No dialog appears when every tab was already locked, because then no report text
                // was added.
                if (DesignLockReport != string.Empty)
                {
                    var designLockReportWindow = new ScrollerMsgBox("DesignLock Report", DesignLockReport, new StackPanel(), string.Empty, false, 400, 400, MessageBoxButton.OK);
                    designLockReportWindow.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// When AgentsOfDiscovery is set, adds 1200 to the displayed text of the first entry whose
        /// text parses to at least 25000 and stores 1200.00 in its Tag. If no entry qualifies, it
        /// adds 2900 to the first entry in enumeration order, with Tag 2900.00. Only the TextBlock
        /// changes, never the double in the tuple. For entries of 18000 and 30000, the 30000 text
        /// becomes 31200; with only 18000 and 20000, the 18000 text becomes 20900. An empty
        /// dictionary is left as is.
        /// </summary>
        public static void UpdateDictionary(Dictionary<string, (double, TextBlock)> TotalDictionary)
        {
            if (PDU.Instance.AgentsOfDiscovery)
            {
                bool foundMatch = false;

                // Try to add to a value of 25000 or higher specifically
                foreach (var kvp in TotalDictionary)
                {
                    // The amount is parsed back from the formatted currency text. For entries
                    // built by CalculateProjectPrice, that text includes pricing overrides, unlike
                    // the tuple's price.
                    double currentValue = Numbers.GetDoubleFromCurrency(kvp.Value.Item2.Text);
                    if (currentValue >= 25000)
                    {
                        // Update the existing key
                        kvp.Value.Item2.Text = Numbers.ConvertToCurrencyText(currentValue + 1200);
                        kvp.Value.Item2.Tag = 1200.00;
                        foundMatch = true;
                        break;
                    }
                }

                // If no value found with 25000 or higher, add to the first element
                if (!foundMatch)
                {
                    foreach (var kvp in TotalDictionary)
                    {
                        double currentValue = Numbers.GetDoubleFromCurrency(kvp.Value.Item2.Text);
                        // Update the first key
                        kvp.Value.Item2.Text = Numbers.ConvertToCurrencyText(currentValue + 2900);
                        kvp.Value.Item2.Tag = 2900.00;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one entry per Structure DesignTab, keyed by structure number. The tuple's price
        /// leaves out overrides while the TextBlock text includes them: a price of 10000 with
        /// overrides of 500 and -200 stores 10000 and shows the currency text for 10300. Add throws
        /// if two structure tabs share a structure number.
        /// </summary>
        public static Dictionary<string, (double price, TextBlock tb)> CalculateProjectPrice(MainWindow mw)
        {
            Dictionary<string, (double, TextBlock)> TotalDictionary = new Dictionary<string, (double, TextBlock)>();

            foreach (var tab in mw.tabControl.Items)
            {
                if (tab is DesignTab)
                {
                    DesignTab dt = tab as DesignTab;
                    double price = CalcualteDesignTabPrice(dt);

                    double totalPriceOverrides = 0;
                    foreach (PricingOverride item in dt.PricingOverrides)
                    {
                        totalPriceOverrides += item.Override;
                    }

                    string sPrice = Numbers.ConvertToCurrencyText(price + totalPriceOverrides);
                    TextBlock priceTextBlock = new TextBlock { Text = sPrice };

                    // Compared with exact case, unlike the ToUpper checks elsewhere, so only
                    // "Structure" spelled this way is added. The price is still computed for every
                    // DesignTab.
                    if (dt.KCD_Data.ProductType == "Structure")
                        TotalDictionary.Add(dt.KCD_Data.StructureNumber, (price, priceTextBlock));
                }
            }

            UpdateDictionary(TotalDictionary);
            return TotalDictionary;
        }
        public static void CalculateProjectPrice2(MainWindow mw)
        {
        }

        /// <summary>
        /// Calls LockSpecificStructureDT for every DesignTab with displayReport false, so no
        /// per-tab dialog appears. Non-structure tabs and tabs already locked return an empty
        /// report and add nothing to the combined text.
        /// </summary>
        public static void LockAllStructureDesignTabs(MainWindow mw)
        {
            string DesignLockReport = string.Empty;
            try
            {
                foreach (TabItem tab in mw.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        string designLockReport;
                        LockSpecificStructureDT(dt, false, out designLockReport);
                        DesignLockReport += designLockReport;

                    }
                }



                // The combined report is shown once, with a reminder to save the lock and a note
                // that upcharges are not part of the lock price.
                if (DesignLockReport != string.Empty)
                {
                    var designLockReportWindow = new ScrollerMsgBox("DesignLock Report", DesignLockReport,
                        new StackPanel(), "Please remember to save the KCD to save the new \nDesignLock information." +
                        "\n\nNote: The DesignLock no longer contains the Powdercoat\nor PlayTuff upcharges/surcharges. These charges are factored" +
                        "\ninto the DesignTab price and the BOM and will appear on quotes.", false, 600, 300, MessageBoxButton.OK);
                    designLockReportWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Locks one unlocked STRUCTURE tab and computes its lock details; for any other tab it
        /// does nothing and DesignLockReport stays empty. The out value is assigned first, so it is
        /// set even if the try body throws.
        /// </summary>
        public static void LockSpecificStructureDT(DesignTab dt, bool displayReport, out string DesignLockReport)
        {
            DesignLockReport = string.Empty;

            try
            {
                if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE" && dt.DesignLock == LockState.Unlocked)
                {
                    // State and date are set before the UI refresh because
                    // ToggleDesignTabLockElements and ProcessDesignLock read DesignLock.
                    dt.DesignLock = LockState.Locked;
                    dt.LockDate = GetSQLTime();


                    ToggleDesignTabLockElements(dt);
                    ProcessDesignLock(dt);
                    //ADDED FOR NEW WAY OF LOCKING MULTIPLE DT's  04-25-2022
                    if (!dt.CleanFunctionsEnabled)
                    {
                        // Cleanup runs before the price is computed, so removed orphans are not
                        // counted in Price or LockPrice.
                        CleanupOrphanPostCaps(dt, false, true, true);
                        DeleteOrphanedPosts(dt, false);
                        DeleteOrphanedAttachments(dt, false);
                    }


                    double totalPriceOverrides = 0;
                    foreach (PricingOverride item in dt.PricingOverrides)
                    {
                        totalPriceOverrides += item.Override;
                    }

                    // Example: a Price of 10000, overrides summing to 500 and powdercoat finish,
                    // powdercoat and PlayTuff upcharges of 300, 200 and 100 give LockPrice 10000 +
                    // 500 - 600 = 9900.
                    dt.Price = CalcualteDesignTabPrice(dt);
                    dt.LockPrice = dt.Price + totalPriceOverrides - dt.PowdercoatFinishUpcharge - dt.PowdercoatUpcharge - dt.PlayTuffUpcharge;   //04-05-2022 REMOVE SURCHARGES.
                    if (totalPriceOverrides > 0)
                        dt.BtnToggleDesignTabLock.ToolTip = $"Lock Date: {dt.LockDate}\nLock Price: {Numbers.ConvertToCurrencyText(dt.LockPrice)}\nPricing Override: {totalPriceOverrides}";
                    else
                        dt.BtnToggleDesignTabLock.ToolTip = $"Lock Date: {dt.LockDate}\nLock Price: {Numbers.ConvertToCurrencyText(dt.LockPrice)}";

                    CalculateProjectPrice2(dt.MainWindow);

                    //04-12-2022 REMOVED COST DETAILS FROM DESIGNLOCK REPORT  AND REFLECT THAT IN DESIGNLOCK METHOD.
                    DesignLockReport = GenerateDesignLockReport(dt, totalPriceOverrides);

                    Utilities.Utilities.TripleBeep(1300, 1200, 1400);
                }

                // The dialog appears only when the caller asks for it and a report was made, so
                // bulk callers can pass false and show one combined dialog.
                if (displayReport && DesignLockReport != string.Empty)
                {
                    var designLockReportWindow = new ScrollerMsgBox("DesignLock Report", DesignLockReport,
                        new StackPanel(), "Please remember to save the KCD to save the new \nDesignLock information." +
                        "\n\nNote: The DesignLock no longer contains the Powdercoat\nor PlayTuff upcharges/surcharges. These charges are factored" +
                        "\ninto the DesignTab price and the BOM and will appear on quotes.", false, 500, 180, MessageBoxButton.OK);
                    designLockReportWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Formats one block of report text from the tab's current LockPrice, so it must run after
        /// LockPrice is set. The total line adds the three upcharges back: with LockPrice 9900 and
        /// upcharges of 300, 200 and 100, it shows the currency text for 10500, then 9900 + 600 in
        /// parentheses. Each block ends with a blank line so joined reports stay apart.
        /// </summary>
        private static string GenerateDesignLockReport(DesignTab dt, double totalPriceOverrides)
        {
            string report = string.Empty;

            string coatingandSupplementals = Numbers.ConvertToCurrencyText(dt.PowdercoatUpcharge + dt.PlayTuffUpcharge + dt.PowdercoatFinishUpcharge);
            string totalPrice = Numbers.ConvertToCurrencyText(dt.LockPrice + dt.PowdercoatUpcharge + dt.PlayTuffUpcharge + dt.PowdercoatFinishUpcharge);
            string lockPrice = Numbers.ConvertToCurrencyText(dt.LockPrice);


            report = $"Project Name: {ProjectProperties.Instance.ProjectName}\nProject Number: {ProjectProperties.Instance.ProjectNumber}\nStructure Number: {dt.KCD_Data.StructureNumber}\nSystem Type: {dt.KCD_Data.SystemType}\nPrice Overrides: {Numbers.ConvertToCurrencyText(totalPriceOverrides)}\nLockPrice: {totalPrice} ({lockPrice} + {coatingandSupplementals})\nLockDate: {dt.LockDate}\n\n";


            return report;


        }

        /// <summary>
        /// Returns the lock timestamp as text from the database server's clock. If that query
        /// throws, it beeps and falls back to the local clock. Either way the text uses the current
        /// culture's default DateTime format.
        /// </summary>
        public static string GetSQLTime()
        {
            DateTime time = DateTime.Now;

            try
            {
                time = SQL_Quavivan.GetSQLServerTime();
            }
            catch
            {
                Console.Beep();
            }

            return time.ToString();
        }


    }
}
