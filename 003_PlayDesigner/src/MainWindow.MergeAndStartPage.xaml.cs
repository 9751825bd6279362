/*
 * Merges one named design tab from a saved file into the open project. The file is read as plain
 * XML or decrypted, its GUIDs are remapped into the shared GuidMapPerDesignTab, and the tab is
 * opened, given a structure number no other open design tab uses, then refreshed. Start page
 * handlers build the component-family search tree, track checked components, open or merge files
 * chosen through local search, launch the library manager and web pages, and stop other running
 * instances. GetLatestXMLFiles refreshes the support XML files over SFTP and restores the old copy
 * when a download fails. The ADA helpers derive required counts from each tab's counts and write
 * them back into that tab's data.
 */
namespace PlayDesigner
{
    using Data_Structures;
    using HelixToolkit.Wpf;
    using HtmlAgilityPack;
    using Ionic.Zip;
    using Microsoft.CSharp;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using PdfSharp.Pdf.IO;
    using PlayDesigner.Utilities;
    using PlayDesigner.UI;
    using Renci.SshNet;
    using SQLTables;
    using System;
    using System.CodeDom.Compiler;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Xml.Linq;

    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Loads one named DesignTab element from a saved file into a new tab. Returns the new tab,
        /// or null when no element has a Header equal to designtabname or the tab fails to load;
        /// only the first match is merged.
        /// </summary>
        private async Task<UI.DesignTab> MergeDesignTab(string filename, string designtabname)
        {
            int maxLayer = 0;
            XDocument xdoc = null;
            var filetest = Utilities.Utilities.ReadTxtListFromFile(filename);
            // Plain files start with an XML declaration; anything else goes through decryption,
            // an empty file or a first line shorter than five characters as well.
            string testLine = (filetest.FirstOrDefault() ?? string.Empty).PadRight(5).Substring(0, 5);
            if (testLine != "<?xml")
            {
                string salt = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", SQL_Quavivan.Salt);
                xdoc = AES.DecryptKCDToMemory(filename, salt);
            }
            // A null result from decryption, or a file that starts with an XML declaration, makes
            // the file load straight from disk.
            XDocument xDocument = xdoc == null ? XDocument.Load(filename) : xdoc;
            (var xdocSwap, var transientGuidMapper) = ReplaceGuidsInDesignTabs(xDocument);
            // From here on only the rewritten copy with replaced GUIDs is read, so every element
            // opened below carries the new GUIDs.
            xDocument = xdocSwap;
            // The first merge takes the new map whole. Later merges add only keys not yet present,
            // so an entry already in the shared map always wins over a new one with the same key.
            if (GuidMapPerDesignTab.Count == 0)
                GuidMapPerDesignTab = transientGuidMapper;
            else
            {
                foreach (var item in transientGuidMapper)
                {
                    if (!GuidMapPerDesignTab.ContainsKey(item.Key))
                    {
                        GuidMapPerDesignTab.Add(item.Key, item.Value);
                    }
                }
            }

            var designTabElements = xDocument.Root.Elements("DesignTab").Select(element => element);
            // Structure numbers of every open design tab, gathered once before the merge, so the
            // merged tab can be checked against them after it opens.
            List<string> ExistingStructureNumbers = new List<string>();
            foreach (var TabObj in tabControl.Items)
            {
                if (TabObj is UI.DesignTab)
                {
                    var tab = TabObj as UI.DesignTab;
                    if (!ExistingStructureNumbers.Contains(tab.KCD_Data.StructureNumber))
                        ExistingStructureNumbers.Add(tab.KCD_Data.StructureNumber);
                }
            }
            foreach (var designTabElement in designTabElements)
            {
                // The Header must match designtabname exactly, case included. The method returns
                // on the first match, so later elements with the same header are never read.
                if (designTabElement.Attribute("Header").Value == designtabname)
                {
                    // The tab joins the tab control and is selected before Open runs, so it loads
                    // while it is the visible tab.
                    var designTab = new UI.DesignTab(designTabElement.Attribute("Header").Value, new StructureProperties(), this, true);
                    tabControl.Items.Add(designTab);
                    tabControl.SelectedIndex = tabControl.Items.Count - 1;
                    // If opening fails, only the failed tab is taken out again and null is
                    // returned; the design tabs already open stay as they are.
                    bool didOpen = await designTab.Open(designTabElement, true, true);
                    if (!didOpen)
                    {
                        tabControl.Items.Remove(designTab);
                        return null;
                    }
                    else if (ExistingStructureNumbers.Contains(designTab.KCD_Data.StructureNumber))
                    {
                        // On a clash the number gets "_" and a random number appended, for example
                        // "A12" becomes "A12_" plus that number. A new one is drawn until no open
                        // tab and no earlier merge in this call uses it, and the result is
                        // recorded so a later merged tab cannot reuse it.
                        string tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                        while (ExistingStructureNumbers.Contains(tempnum))
                        {
                            tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                        }
                        designTab.KCD_Data.StructureNumber = tempnum;
                        ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);
                    }
                    else
                        ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);
                    // Setting the indicator text and then clearing it straight away leaves the
                    // wait indicator blank once the merge is done.
                    ResetWaitIndicator("Merging KCD File...");
                    ResetWaitIndicator("");
                    maxLayer = Math.Max(maxLayer, designTab.MaxLayer);
                    // These refresh steps run only after the structure number is final. The order
                    // matches the open path: rebuild the structure, flag obsolete parts, update
                    // heights, compute actual and then required ADA counts, apply the design lock,
                    // refresh the library and fit the view.
                    DesignTabFunctions.RefreshStructure(designTab, true, true);
                    designTab.SelectObsoleteComponents(true);
                    designTab.RefreshHeightFields();
                    DesignTabFunctions.CalculateADAcounts(designTab);
                    DesignTabFunctions.CalculateReqADAcounts(designTab);
                    DesignTabFunctions.ToggleDesignTabLockElements(designTab);
					DesignTabFunctions.ProcessDesignLock(designTab);
                    RefreshComponentLibrary();
                    designTab.ZoomExtents(true);
                    // Errors gathered in ErrorMessageLog while the tab opened are shown together
                    // once the tab is ready.
                    if (ErrorMessageLog.Count > 0)
                    {
                        ShowOpenErrorMessages();
                    }
                    return designTab;
                }
            }
            return null;
        }
        /// <summary>
        /// Same merge as MergeDesignTab, but the wait indicator is reset before the tab is added,
        /// and the selection and layout pass run through the dispatcher before Open. After Open,
        /// the refresh steps run only if the last tab is still the selected one.
        /// </summary>
        private async Task<UI.DesignTab> MergeNewDesignTab(string filename, string designtabname)
        {

            int maxLayer = 0;
            XDocument xdoc = null;
            var filetest = Utilities.Utilities.ReadTxtListFromFile(filename);
            string testLine = (filetest.FirstOrDefault() ?? string.Empty).PadRight(5).Substring(0, 5);
            if (testLine != "<?xml")
            {
                string salt = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", SQL_Quavivan.Salt);
                xdoc = AES.DecryptKCDToMemory(filename, salt);
            }
            XDocument xDocument = xdoc == null ? XDocument.Load(filename) : xdoc;
            (var xdocSwap, var transientGuidMapper) = ReplaceGuidsInDesignTabs(xDocument);
            xDocument = xdocSwap;
            if (GuidMapPerDesignTab.Count == 0)
                GuidMapPerDesignTab = transientGuidMapper;
            else
            {
                foreach (var item in transientGuidMapper)
                {
                    if (!GuidMapPerDesignTab.ContainsKey(item.Key))
                    {
                        GuidMapPerDesignTab.Add(item.Key, item.Value);
                    }
                }
            }

            var designTabElements = xDocument.Root.Elements("DesignTab").Select(element => element);
            List<string> ExistingStructureNumbers = new List<string>();
            foreach (var TabObj in tabControl.Items)
            {
                if (TabObj is UI.DesignTab)
                {
                    var tab = TabObj as UI.DesignTab;
                    if (!ExistingStructureNumbers.Contains(tab.KCD_Data.StructureNumber))
                        ExistingStructureNumbers.Add(tab.KCD_Data.StructureNumber);
                }
            }
            foreach (var designTabElement in designTabElements)
            {
                if (designTabElement.Attribute("Header").Value == designtabname)
                {
                    var designTab = new UI.DesignTab(designTabElement.Attribute("Header").Value, new StructureProperties(), this, true);
                    ResetWaitIndicator("Merging KCD File...");
                    ResetWaitIndicator("");

                    tabControl.Items.Add(designTab);
                    // Selecting the new tab and forcing a layout pass through the dispatcher makes
                    // the tab's controls measured and arranged before Open loads content into
                    // them.
                    tabControl.Dispatcher.Invoke((Action)(() => { tabControl.SelectedIndex = tabControl.Items.Count - 1; }));                    
                    tabControl.Dispatcher.Invoke((Action)(() => { tabControl.UpdateLayout(); }));
                    bool didOpen = await designTab.Open(designTabElement, true, true);
                    if (!didOpen)
                    {
                        tabControl.Items.Remove(designTab);
                        return null;
                    }
                    else if (ExistingStructureNumbers.Contains(designTab.KCD_Data.StructureNumber))
                    {
                        string tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                        while (ExistingStructureNumbers.Contains(tempnum))
                        {
                            tempnum = designTab.KCD_Data.StructureNumber + "_" + Utilities.Utilities.GenerateRandomNumber();
                        }
                        designTab.KCD_Data.StructureNumber = tempnum;
                        ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);
                    }
                    else
                        ExistingStructureNumbers.Add(designTab.KCD_Data.StructureNumber);
                    maxLayer = Math.Max(maxLayer, designTab.MaxLayer);
                    // When another tab became selected while Open was awaited, the refresh, lock
                    // and zoom steps are skipped. The tab is still returned, with its structure
                    // number already made unique.
                    if(tabControl.SelectedIndex == tabControl.Items.Count - 1)
                    {
                        DesignTabFunctions.RefreshStructure(designTab, true, true);
                        designTab.SelectObsoleteComponents(true);
                        designTab.RefreshHeightFields();
                        DesignTabFunctions.CalculateADAcounts(designTab);
                        DesignTabFunctions.CalculateReqADAcounts(designTab);
                        DesignTabFunctions.ToggleDesignTabLockElements(designTab);
                        DesignTabFunctions.ProcessDesignLock(designTab);
                        RefreshComponentLibrary();
                        designTab.ZoomExtents(true);
                        if (ErrorMessageLog.Count > 0)
                        {
                            ShowOpenErrorMessages();
                        }
                    }
                    // The tab is returned whether or not the refresh block ran.
                    return designTab;
                }
            }
            return null;
        }
        private void SearchSystemType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                // The tree and the family lookup are rebuilt from scratch on each change of system
                // type, so no family nodes from the previous type remain.
                tvSpecificEvents.Items.Clear();
            _masterTreeViewItems.Clear();
            if (SearchDataDictionary.Instance.Count == 0) return;

            // A component matches when its SystemType is "ALL" in any letter case, or equals the
            // current search system type exactly, case included. Sorting by family and then name
            // puts the check boxes under each family in name order.
            var filteredFamilies = SearchDataDictionary.Instance
                .Where(kvp => kvp.Value.SystemType.ToUpper() == "ALL" || kvp.Value.SystemType == SearchInformation.Instance.SystemType)
                .OrderBy(kvp => kvp.Value.Family)
                .ThenBy(kvp => kvp.Value.Name)
                .Select(kvp => kvp.Value);

            var dictionaryList = SearchDataDictionary.Instance.PopulateFamilyNames();

            foreach (var component in filteredFamilies)
            {
                TreeViewItem treeTeam;
                CheckBox checkBox;
                // _masterTreeViewItems holds one tree node per family, so components of the same
                // family share a node. For example, two "Slides" components end up under one
                // "Slides" header.
                if (_masterTreeViewItems.ContainsKey(component.Family))
                {
                    treeTeam = _masterTreeViewItems[component.Family];
                }
                else
                {
                    treeTeam = new TreeViewItem { Header = component.Family };
                    _masterTreeViewItems.Add(component.Family, treeTeam);
                }

                // The component sits in Tag so CheckBox_Checked can read it back. The same handler
                // serves both Checked and Unchecked.
                checkBox = new CheckBox { Content = component.Name, Tag = component };
                checkBox.Checked += CheckBox_Checked;
                checkBox.Unchecked += CheckBox_Checked;
                
                    treeTeam.Items.Add(checkBox);
            }


            // Family nodes go into the tree only after all check boxes are built, in the order
            // _masterTreeViewItems enumerates them.
            foreach (var item in _masterTreeViewItems)
            {
                tvSpecificEvents.Items.Add(item.Value);
            }
        }

        /// <summary>
        /// Keeps _specificEventsList in step with the boxes, keyed by part number. Checking adds
        /// the component and unchecking removes it by that key.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            var item = checkBox.Tag as ComponentData;
            if (checkBox.IsChecked.GetValueOrDefault())
                _specificEventsList.Add(item.Partnumber, item);
            else
                _specificEventsList.Remove(item.Partnumber);
        }

        private void BtnNewDesign_Click(object sender, RoutedEventArgs e)
        {
            NewProjectFunction();
        }

        private void BtnOpenExisting_Click(object sender, RoutedEventArgs e)
        {
            CommandOpen_Executed(null, null);
        }

        /// <summary>
        /// Shows the local search dialog modally and acts on its flags once it closes. The open and
        /// merge checks are separate, so both run when both flags are set. Either one needs a
        /// non-empty file name that exists on disk.
        /// </summary>
        private void SearchLocal()
        {
            LocalSearchWindow lsw = new LocalSearchWindow(this);
            lsw.ShowDialog();
            if (lsw.OpenFile && lsw.Filename != string.Empty && File.Exists(lsw.Filename))
            {
                // The design tab the search window shows is the one opened.
                if (lsw.OpenSelect) OpenPlayDesignerFile(lsw.Filename, true, lsw.TabNameTb.Text);
                else OpenPlayDesignerFile(lsw.Filename, false);
            }
            if (lsw.MergeFile && lsw.Filename != string.Empty && File.Exists(lsw.Filename))
            {
                MergeDesignTab(lsw.Filename);
            }
        }

        private void BtnSearchLocal_Click(object sender, RoutedEventArgs e)
        {
            SearchLocal();
        }

        private void menuItemSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchLocal();
        }

        private void BtnSearchDesignLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with an address opens it with the system's default handler.
            string website = "https://www.quavivansystems.com/structures/browse";
            Process.Start(website);
        }

        private void LibraryManagerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // BinariesPath is joined by plain concatenation, so it must end with a path separator
            // for the file check to find the executable.
            string file = PDU.Instance.BinariesPath + "LibraryManager.exe";
            if (File.Exists(file))
                Utilities.Utilities.Run(file, "", false);
            else
                MessageBox.Show("Cannot find the Library Manager application in your PlayDesigner folder. Please contact the Quavivan Software Development Department to resolve this issue.");
        }

        private void BtnClosePlayDesingerInstancesCommand_Click(object sender, RoutedEventArgs e)
        {
            // Other PlayDesigner instances are found by process name, and this process is excluded
            // by its ID, so only other copies get killed.
            Process currentProcess = Process.GetCurrentProcess();
            int currentID = currentProcess.Id;
            Process[] allProcesses = Process.GetProcessesByName("PlayDesigner");

            var otherProcesses = new List<Process>();
            foreach (Process proc in allProcesses)
                if (proc.Id != currentID)
                    otherProcesses.Add(proc);

            if (otherProcesses.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you wish to close all other instances of PlayDesigner?"), "Close PlayDesigner Instances", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (Process proc in otherProcesses)
                        proc.Kill();

                    // After the kills, a garbage collection runs and a three-tone beep plays
                    // before the confirmation message.
                    GC.Collect();
                    Utilities.Utilities.TripleBeep(1400, 1200, 1300);
                    MessageBox.Show("All other instances of PlayDesigner have been closed.");
                }
            }
            else
            {
                // With no other instance running, the button instead prints the ID, start time and
                // state of each thread in this process to the console.
                GC.Collect();
                ProcessThreadCollection currentThreads = Process.GetCurrentProcess().Threads;
                Console.WriteLine(string.Format("-------------------------------------------------------------------------"));
                Console.WriteLine(string.Format("Active Threads"));
                Console.WriteLine(string.Format("-------------------------------------------------------------------------"));
                foreach (System.Diagnostics.ProcessThread thread in currentThreads)
                {
                    Console.WriteLine(string.Format("ID: {0}, Start Time: {1}, State: {2}", thread.Id, thread.StartTime, thread.ThreadState.ToString()));
                }
                Console.WriteLine(string.Format("-------------------------------------------------------------------------"));
                MessageBox.Show("No other instances of PlayDesigner are running.");
            }
        }

        /// <summary>
        /// Fetches one file from the SFTP root directory into DestinationPath, using the host
        /// decrypted from the settings, port 22 and the XML account. DestinationPath must end with
        /// a separator, because the existence check joins it to filename directly.
        /// </summary>
        public bool DownloadXMLFile(string DestinationPath, string filename)
        {
            var creds = new SFTPCredentials
            {
                Host = Security.Decrypt(PlayDesignerConfigSettings.SFTP_Host, PlayDesignerConfigSettings.Salt),
                Port = 22,
                UserName = PlayDesignerConfigSettings.XML_SFTP_Username,
                Password = PlayDesignerConfigSettings.XML_SFTP_Password
            };

            var downloaded = SFTPTransfer.SFTPDownloadFile(creds, filename, "/", DestinationPath);
            // Success and failure are only written to the console; nothing is shown to the user.
            if (downloaded)
            {
                if (System.IO.File.Exists(DestinationPath + filename))
                {
                    Console.WriteLine(string.Format("Update Successful: {0} updated", filename));
                }
                else
                {
                    Console.WriteLine(string.Format("Update Failed: You may need to update the XML files manually."));
                }
            }
            else
            {
                Console.WriteLine(string.Format("Update Failed: You may need to update the XML files manually."));
            }
            // The result is the transfer's own result. A file missing afterwards is logged, but it
            // does not turn true into false.
            return downloaded;
        }
        /// <summary>
        /// Downloads every file named in PDU.Instance.XMLFilenames into the SUPPORT folder under
        /// the user's local application data.
        /// </summary>
        public void GetLatestXMLFiles()
        {
            string PDPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\";
            try
            {
                foreach (var filename in PDU.Instance.XMLFilenames.Values)
                {
                    // The local copy is deleted before downloading. If the download fails (it
                    // leaves an empty or partial file), the previous copy is restored. An
                    // exception stops the loop for the remaining files and is only logged.
                    if (File.Exists(PDPath + filename))
                    {
                        string backupFile = PDPath + filename + ".bak";
                        // The backup overwrites any .bak left from before, so it always holds the
                        // copy that was current just before this download.
                        File.Copy(PDPath + filename, backupFile, true);
                        File.Delete(PDPath + filename);
                        //file deleted, now download a new one.
                        bool downloaded = false;
                        try
                        {
                            downloaded = DownloadXMLFile(PDPath, filename);
                        }
                        finally
                        {
                            // The finally block restores the backup even when DownloadXMLFile
                            // throws. The backup is deleted in every case, so no .bak files are
                            // left behind.
                            if (!downloaded)
                                File.Copy(backupFile, PDPath + filename, true);
                            File.Delete(backupFile);
                        }
                    }
                    else
                    {
                        //just download but not delete
                        DownloadXMLFile(PDPath, filename);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private void BtnWebsite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(PlayDesignerConfigSettings.DefaultWebsite);
        }

        private void BtnBidDocs_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://www.quavivansystems.com/user-portal/marketing-materials/bid-documents");
        }

        /// <summary>
        /// Index 0 is treated as the page that is not a design tab. There the design properties
        /// menu is greyed out and disabled, and the wait indicator is shown while a file is being
        /// opened.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl.SelectedIndex == 0)
            {
                if (_OpeningFile)
                    WaitIndicator.Visibility = System.Windows.Visibility.Visible;

                this.menuItemDesignProperties.Foreground = System.Windows.Media.Brushes.Gray;
                this.menuItemDesignProperties.IsEnabled = false;

            }
            else
            {
                // Only a selected DesignTab is refreshed and re-enables the design properties
                // menu; selecting any other kind of tab item leaves the menu as it was.
                if (tabControl.SelectedItem is UI.DesignTab)
                {
                    ((DesignTab)tabControl.SelectedItem).RefreshTab(true);
                    this.menuItemDesignProperties.Foreground = System.Windows.Media.Brushes.Black;
                    this.menuItemDesignProperties.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Returns false, leaving every tab open, as soon as it meets a modified design tab. Popup
        /// 3D windows of tabs up to and including that one have already been closed by then.
        /// Returns true after removing all design tabs.
        /// </summary>
        private bool CloseKCD()
        {
            foreach (var TabObj in tabControl.Items)
            {
                if (TabObj is UI.DesignTab)
                {
                    var tab = TabObj as UI.DesignTab;
                    if (tab.Viewport3DPopupWindow != null)
                        tab.Viewport3DPopupWindow.Close();
                    if (tab.IsDirty)
                    {
                        //KCD modified. Clean-up canceled to let user prompt resolve
                        return false;
                    }
                }
            }

            // Removing from the end backwards keeps the remaining indices valid. Items that are
            // not DesignTabs stay in the control.
            for (int i = tabControl.Items.Count - 1; i >= 0; i--)
            {
                if (tabControl.Items[i] is UI.DesignTab)
                {
                    tabControl.Items.RemoveAt(i);
                }
            }

            return true;
        }

        /// <summary>
        /// Prepares each design tab for the bill of materials and then builds one document over all
        /// tab items.
        /// </summary>
        public void DisplayBOMWindow()
        {
            foreach (var TabObj in tabControl.Items)
            {
                if (TabObj is UI.DesignTab)
                {
                    var tab = TabObj as UI.DesignTab;
                    var BillOfMaterials = new BOMData
                    {
                        DesignTab = tab,
                    };
                    if (PDU.Instance.Pricing == "1")
                        BillOfMaterials.displayPricing = true;
                    // The FunctionCalls keys are compared as exact strings. A cleanup step runs
                    // here only when the tab does not already have a call with that exact text, so
                    // the text must match the key written elsewhere, character for character.
                    if (!tab.FunctionCalls.Keys.ToList().Contains("CleanupOrphanPostCaps(true, false, true)"))
                        DesignTabFunctions.CleanupOrphanPostCaps(tab, true, false, true);
                    if (!tab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedPosts(false)"))
                        DesignTabFunctions.DeleteOrphanedPosts(tab, false);
                    if (!tab.FunctionCalls.Keys.ToList().Contains("DeleteOrphanedAttachments(false)"))
                        DesignTabFunctions.DeleteOrphanedAttachments(tab, false);
                    // Surface-mount post counts are recalculated on every display, without a
                    // FunctionCalls check.
                    if (tab.KCD_Data.MountingType == "Surface_Mount")
                        DesignTabFunctions.ReCalcPostSMCounts(tab);
                    if (!tab.FunctionCalls.Keys.ToList().Contains("UpdateColorCounts"))
                        DesignTabFunctions.UpdateColorCounts(tab);
                    if (!tab.FunctionCalls.Keys.ToList().Contains("RefreshStructure(false, true)"))
                        DesignTabFunctions.RefreshStructure(tab, false, true);
                    tab.UpdateAllComponentsWithAttachments(tab, false);
                    // The queued function calls run after the direct cleanups, so both kinds have
                    // been applied before the document is built.
                    tab.ExecuteFunctionCalls(tab, 0);
                }
            }
            // Pricing is refreshed on every design tab after the document is created.
            Output.Instance.CreateBOMDocumentForDisplay(this, this.tabControl.Items, _PriceAdjustment, true, true);
            refreshAllDesignTabPricing();
        }

        /// <summary>
        /// Asks whether to save before the project is replaced or closed. Every path returns true,
        /// so a caller cannot learn from the result whether the user chose to save.
        /// </summary>
        public bool SaveProjectPrompt()
        {
            bool CheckOutStatus = false;
            PurchaseVault v = new PurchaseVault();

            if (ProjectProperties.Instance.PurchaseID != string.Empty)
            {
                v = SQL_Operations.GetPurchaseVaultEntryByPurchaseID(ProjectProperties.Instance.PurchaseID, PDU.Instance.VaultTableName);
                // With a purchase ID set, the vault lookup repeats, with a delay each time, until
                // an entry comes back. Without a purchase ID, the status is read from a new
                // PurchaseVault.
                while (v == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    v = SQL_Operations.GetPurchaseVaultEntryByPurchaseID(ProjectProperties.Instance.PurchaseID, PDU.Instance.VaultTableName);
                }
            }

            // A "CHECKED-OUT" status in any letter case turns the prompt into save and check-in:
            // _SaveRevision is set and CommandSave runs in place of the plain save command.
            if (v.Status.ToUpper() == "CHECKED-OUT")
            {
                CheckOutStatus = true;
            }

            if (!CheckOutStatus)
            {
                MessageBoxResult result = MessageBox.Show("Would you like to save the current project?",
                    "Save Project", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    CommandSave_Executed(null, null);
                }
                else if (result == MessageBoxResult.No)
                {
                    return true;
                }
            }
            else
            {
                MessageBoxResult result = MessageBox.Show("This KCD is checked-out. Would you like to save the current project and check-in the KCD?",
                    "Save Project", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    _SaveRevision = true;
                    CommandSave(false, true, true);
                }
                else if (result == MessageBoxResult.No)
                {
                    return true;
                }
            }

            return true;
        }


        /// <summary>
        /// Turns a count type and EC into a required count; an unknown type gives 0. EC is rounded
        /// to a half with halves going up: EC=5 gives Floor(3.0)=3, EC=4 gives Floor(2.5)=2.
        /// </summary>
        public int Calc_ReqADA(string type, int EC, int RC, int UniqueItemsListCount)
        {
            switch (type.ToUpper())
            {
                case "EC":
                    return (int)Math.Floor(EC / 2.0 + 0.5);
                case "AC":
                    // From 20 up, AC and RC use EC/4 with Math.Round's default round-half-to-even:
                    // EC=22 gives 5.5, which becomes 6, and EC=26 gives 6.5, which becomes 6.
                    if (EC >= 20)
                        return (int)Math.Round((double)EC / 4);
                    return (int)Math.Floor(EC / 2.0 + 0.5);
                case "RC":
                    if (EC >= 20)
                        return (int)Math.Round((double)EC / 4);
                    // Below 20, RC breaks out of the switch and returns 0.
                    break;
                case "GC":
                    // EC/2 is integer division, so EC=9 compares RC with 4. Both GC and TC drop to
                    // 0 when RC exceeds that and there are at least three unique items.
                    if (RC > EC / 2 && UniqueItemsListCount >= 3)
                        return 0;
                    // Ceiling of (EC-1)/3: EC=10 gives 3, and EC=11 gives 3.33, which becomes 4.
                    // EC=0 gives Ceiling(-0.33), which is 0.
                    return (int)Math.Ceiling((double)(EC - 1) / 3);
                case "TC":
                    if (RC > EC / 2 && UniqueItemsListCount >= 3)
                        return 0;
                    // TC uses steps: 0 for EC up to 1, then 1 up to 4, 2 up to 7, 3 up to 19, 4 up
                    // to 25 and 5 above.
                    if (EC <= 1)
                        return 0;
                    if (EC <= 4)
                        return 1;
                    if (EC <= 7)
                        return 2;
                    if (EC <= 19)
                        return 3;
                    if (EC <= 25)
                        return 4;
                    if (EC > 25)
                        return 5;
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Copies only the five required fields into the tab's data; the tab's actual counts are
        /// left as they were.
        /// </summary>
        private void UpdateReqDT_ADA_Counts(DesignTab dt, PlayDesigner.Data_Structures.ADACountsType dtCounts)
        {
            dt.KCD_Data.ADA_Counts.REC = dtCounts.REC;
            dt.KCD_Data.ADA_Counts.RAC = dtCounts.RAC;
            dt.KCD_Data.ADA_Counts.RRC = dtCounts.RRC;
            dt.KCD_Data.ADA_Counts.RGC = dtCounts.RGC;
            dt.KCD_Data.ADA_Counts.RTC = dtCounts.RTC;
        }

        /// <summary>
        /// Builds a counts record from a tab's counts. Every required field uses EC+OEC as its
        /// base, while GC and TC take only RC for the roof test, without ORC. Each actual total is
        /// the base count plus its O-prefixed counterpart.
        /// </summary>
        private PlayDesigner.Data_Structures.ADACountsType GetDesignTabCounts(PlayDesigner.Data_Structures.ADACountsType DTOT, int UniqueItemCount)
        {
            var DTcounts = new PlayDesigner.Data_Structures.ADACountsType();

            var legalPerches = DTOT.EC;
            DTcounts.REC = Calc_ReqADA("EC", DTOT.EC + DTOT.OEC, 0, 0);

            var assistPerches = DTOT.AC;
            DTcounts.RAC = Calc_ReqADA("AC", DTOT.EC + DTOT.OEC, 0, 0);

            var roofPerches = DTOT.RC;
            DTcounts.RRC = Calc_ReqADA("RC", DTOT.EC + DTOT.OEC, 0, 0);

            var ground = DTOT.GC;
            DTcounts.RGC = Calc_ReqADA("GC", DTOT.EC + DTOT.OEC, DTOT.RC, UniqueItemCount);

            var talk = DTOT.TC;
            DTcounts.RTC = Calc_ReqADA("TC", DTOT.EC + DTOT.OEC, DTOT.RC, UniqueItemCount);

            var uniqueItems = UniqueItemCount;

            // For example, EC=6 and OEC=2 give EC=8 and REC=Calc_ReqADA("EC", 8)=4.
            DTcounts.EC = legalPerches + DTOT.OEC;
            DTcounts.REC = DTcounts.REC;
            DTcounts.AC = assistPerches + DTOT.OAC;
            DTcounts.RAC = DTcounts.RAC;
            DTcounts.RC = roofPerches + DTOT.ORC;
            DTcounts.RRC = DTcounts.RRC;
            DTcounts.GC = ground + DTOT.OGC;
            DTcounts.RGC = DTcounts.RGC;
            DTcounts.TC = talk + DTOT.OTC;
            DTcounts.RTC = DTcounts.RTC;
            DTcounts.UI = uniqueItems;
            return DTcounts;
        }

        /// <summary>
        /// Returns one record per design tab that has elements on its design panel, in tab order.
        /// Skipped tabs leave no entry, so list positions need not match tab positions.
        /// </summary>
        private List<PlayDesigner.Data_Structures.ADACountsType> GetAllDesignTabCounts()
        {
            var DTcounts = new List<PlayDesigner.Data_Structures.ADACountsType>();

            foreach (var TabObj in tabControl.Items)
            {
                if (TabObj is UI.DesignTab)
                {
                    var tab = TabObj as UI.DesignTab;

                    if(tab.DesignPanel.Children.Count == 0)
                    {
                        continue;
                    }

                    var c = GetDesignTabCounts(tab.KCD_Data.ADA_Counts, tab.UniqueItemList.Count);
                    DTcounts.Add(c);
                    // Each record's required counts are also written back into its tab, so calling
                    // this updates the tabs as well as returning the list.
                    UpdateReqDT_ADA_Counts(tab, c);
                }
            }

            return DTcounts;
        }
    }
}
