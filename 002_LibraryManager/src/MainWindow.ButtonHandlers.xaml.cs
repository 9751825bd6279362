/*
 * Event handlers and helpers behind the main window's buttons, covering library checks, downloads,
 * installs, cache purges, restoring from backup, file verification and filtering of result rows.
 * Both library checks follow the same order. They record the library path, load the replacement
 * log and revision notes from the matching support path, and read the ComponentData file only when
 * the support location changes. They then run CheckLibrary on the dispatcher for the family picked
 * in FamilyFilterCb. Results land in LibraryStatusStack as StackPanel rows whose child background
 * brushes encode a status. The Show*Btn handlers rely on this, first making every row visible and
 * then collapsing rows that do not carry the chosen brush.
 */
using Ionic.Zip;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using LibraryManager.Utilities;
using Microsoft.Win32;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Checks the internal (Design) library for the family selected in FamilyFilterCb; with
        /// nothing selected (SelectedIndex -1) it only beeps.
        /// </summary>
        private void CheckInternalFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex != -1)
            {
                // Guards the block near the end that enables the revised, missing and easy
                // buttons; only code inside this method can change it.
                bool AdjustButtons = false;
                string LibraryPath = MainWindow.Internal_LibraryPath;
                // CheckLocalFiles writes the same _LibraryPath field, so the field holds the path
                // of whichever library was checked last.
                _LibraryPath = LibraryPath;
                // The replacement log and revision notes are loaded from the internal support path
                // before the check runs, so that data comes from the same location as the library
                // being checked.
                GetReplacementLog(PlayDesignerConfigSettings.SupportPathInternal);
                GetRevisionNotes(PlayDesignerConfigSettings.SupportPathInternal);
                StatusBorder.Visibility = Visibility.Visible;
                // The first entry of XMLFilenames supplies the file name, which is appended
                // directly to the support path; the support path therefore needs its trailing
                // separator for the result to be a valid file path.
                string componentDatafilePath = PlayDesignerConfigSettings.SupportPathInternal + XMLFilenames.First().Value;
                // Dispatcher.Invoke blocks until the delegate has run, but queuing it at
                // ContextIdle lets higher-priority pending work, such as rendering the
                // StatusBorder just made visible, run first, so the status panel appears before
                // the long check starts.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // _supportpathlocation records which support location's ComponentData is
                    // currently loaded into ComponentDataDictionary.Instance, so repeated Design
                    // checks skip re-reading the XML and only a switch from another location
                    // triggers a reload.
                    if (_supportpathlocation != "Design")
                    {
                        if (File.Exists(componentDatafilePath))
                        {
                            Console.WriteLine("Reading Design ComponentData.xml file...");
                            // The location marker is set only when the file exists; if it is
                            // missing, the marker keeps its old value and the next click tries to
                            // load the file again.
                            _supportpathlocation = "Design";
                            this.Title = string.Format("Libary Manager {0} (Design)",programVersion);
                            // Loads the component data into the shared singleton, which the check
                            // below and other views read from.
                            ComponentDataDictionary.Instance.ReadComponentDataXML(componentDatafilePath);
                        }
                        else
                            MessageBox.Show(string.Format("Cannot find ComponentData.xml. The {0} will now close.", _SolutionName), string.Format("{0} Error", _SolutionName), MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // Replaces any earlier status text, then appends the two paths in use so the
                    // user can see which library and data file are being compared.
                    StatusLabel.Content = "Loading...";
                    StatusLabel.Content += $"\nLibrary Path: {LibraryPath}\nComponentData Path: {componentDatafilePath}";

                    // The cast assumes the combo box holds ComboBoxItem entries; the "ALL" entry
                    // is matched case-insensitively through ToUpper and needs a confirmation
                    // first, because it walks every family.
                    if (FamilyFilterCb.SelectedItem != null && (((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedItem).Content).ToString().ToUpper() == "ALL")
                    {
                        MessageBoxResult result = MessageBox.Show("Checking all Design families may take a very long time.\nAre you sure you wish to check all families?", "Check All Families", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // With ComboBoxItem entries and no SelectedValuePath, SelectedValue is
                            // the same item as SelectedItem, so the family name passed is the
                            // item's text, including "ALL" itself.
                            CheckLibrary(((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedValue).Content.ToString(), LibraryPath);
                        }
                    }
                    else if (FamilyFilterCb.SelectedItem != null)
                    {
                        // Any other selected entry is checked directly without a prompt.
                        CheckLibrary(((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedValue).Content.ToString(), LibraryPath);
                    }

                }), DispatcherPriority.ContextIdle);
                // Runs only after the synchronous Invoke has returned, so the status panel stays
                // up for the whole check.
                StatusBorder.Visibility = Visibility.Hidden;

                // The filter buttons become clickable only when the check produced at least one
                // row to filter.
                if (LibraryStatusStack.Children.Count > 0)
                {
                    FilterButtons.IsHitTestVisible = true;
                    FilterButtons.Opacity = 1;
                }

                if (AdjustButtons)
                {
                    RevisedComponentsBtn.IsEnabled = true;
                    RevisedComponentsBtn.Opacity = 1.0;
                    MissingComponentsBtn.IsEnabled = true;
                    MissingComponentsBtn.Opacity = 1.0;
                    EasyButton.IsEnabled = true;
                    EasyButton.Opacity = 1.0;
                }
            }
            else
            {
                // Audible cue (400 Hz for 100 ms) that a family must be chosen first.
                System.Console.Beep(400, 100);
            }
        }
        /// <summary>
        /// Checks the local reps library and differs from the internal check in three ways: it
        /// requires the library folder to exist, it enables the action buttons whenever
        /// CheckLibrary ran, and it adds a red row for each missing file.
        /// </summary>
        private void CheckLocalFiles()
        {
            string LibraryPath = PlayDesignerConfigSettings.LibraryPathReps;
            bool AdjustButtons = false;
            // Without a local library folder nothing is loaded or changed and only a message is
            // shown.
            if (Directory.Exists(LibraryPath))
            {
                _LibraryPath = LibraryPath;
                // Log and notes come from the reps support path, matching the library path read
                // above.
                GetReplacementLog(PlayDesignerConfigSettings.SupportPathReps);
                GetRevisionNotes(PlayDesignerConfigSettings.SupportPathReps);
                StatusBorder.Visibility = Visibility.Visible;
                string componentDatafilePath = PlayDesignerConfigSettings.SupportPathReps + XMLFilenames.First().Value;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Same load-once rule as the Design check, keyed on "Local", so alternating
                    // between the two checks reloads ComponentData each time.
                    if (_supportpathlocation != "Local")
                    {
                        if (File.Exists(componentDatafilePath))
                        {
                            Console.WriteLine("Reading Local ComponentData.xml file...");
                            _supportpathlocation = "Local";
                            this.Title = string.Format("Libary Manager {0} (Local)", programVersion);
                            ComponentDataDictionary.Instance.ReadComponentDataXML(componentDatafilePath);
                        }
                        else
                            MessageBox.Show(string.Format("Cannot find ComponentData.xml. The {0} will now close.", _SolutionName), string.Format("{0} Error", _SolutionName), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    StatusLabel.Content = "Loading...";
                    StatusLabel.Content += $"\nLibrary Path: {LibraryPath}\nComponentData Path: {componentDatafilePath}";
                    // SelectedIndex is tested before the cast, so an empty selection skips both
                    // the "ALL" prompt and the single-family check.
                    if (FamilyFilterCb.SelectedIndex != -1 && (((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedItem).Content).ToString().ToUpper() == "ALL")
                    {
                        MessageBoxResult result = MessageBox.Show("Checking all Local families may take a very long time.\nAre you sure you wish to check all families?", "Check All Families", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            CheckLibrary(((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedValue).Content.ToString(), LibraryPath);
                            // AdjustButtons is a captured local; because Invoke is synchronous,
                            // the value set here is already visible to the test after Invoke
                            // returns.
                            AdjustButtons = true;
                        }
                    }
                    else
                    {
                        if (FamilyFilterCb.SelectedIndex != -1)
                        {
                            CheckLibrary(((System.Windows.Controls.ComboBoxItem)FamilyFilterCb.SelectedValue).Content.ToString(), LibraryPath);
                            // Declining the "ALL" prompt leaves AdjustButtons false, so the action
                            // buttons stay as they were.
                            AdjustButtons = true;
                        }
                    }
                }), DispatcherPriority.ContextIdle);
                // Hidden only after the check completes, for the same reason as in the internal
                // check.
                StatusBorder.Visibility = Visibility.Hidden;
                if (AdjustButtons)
                {
                    RevisedComponentsBtn.IsEnabled = true;
                    RevisedComponentsBtn.Opacity = 1.0;
                    MissingComponentsBtn.IsEnabled = true;
                    MissingComponentsBtn.Opacity = 1.0;
                    EasyButton.IsEnabled = true;
                    EasyButton.Opacity = 1.0;
                }

                string MissingItems = string.Empty;
                int MissingFileCount;
                // Each key of the returned dictionary is a missing file name that becomes a row
                // appended after the rows CheckLibrary produced.
                var MissingItemsDictionary = GetMissingFilenamesDictionary(out MissingItems, out MissingFileCount, true);
                // Row numbering continues from the existing rows; for example, with 12 rows
                // already present the first missing file gets index "12", the next "13", and so
                // on.
                int count = LibraryStatusStack.Children.Count;
                foreach (var FilesItem in MissingItemsDictionary)
                {
                    // The row value is the file name followed by "||", the pipe-separated form
                    // with its remaining fields left empty, and the row is painted Brushes.Red,
                    // which is the brush ShowMissingItemsBtn_Click filters on.
                    string Status = AddToLibraryStatusStack(this.UserInformation.UserType, count, Brushes.Red, FontWeights.Normal, new KeyValuePair<string, string>(count.ToString(), FilesItem.Key + "||"), LibraryPath);
                    // The index advances only for rows that were actually added, so the numbers
                    // stay contiguous when an entry is reported "Invalid".
                    if (Status != "Invalid") count++;
                }
            }
            else
            {
                MessageBox.Show(string.Format("There is no local library on this computer."));
            }
        }
        /// <summary>
        /// Rebuilds the family folders of the local reps library before checking it, so the check
        /// runs against the current folder layout.
        /// </summary>
        private void CheckLocalFilesAction()
        {
            if (FamilyFilterCb.SelectedIndex != -1)
            {
                RebuildFamilyFolders(_PlayDesignerConfigSettings.LibraryPathReps, false);
                CheckLocalFiles();
                // Filter buttons are enabled only when rows exist, as in the internal check.
                if (LibraryStatusStack.Children.Count > 0)
                {
                    FilterButtons.IsHitTestVisible = true;
                    FilterButtons.Opacity = 1;
                }
            }
            else
            {
                // With no family selected, the user gets a spoken prompt instead of a check.
                Speech.Say( "Select a family.", 1 );
            }
        }
        private void CheckLocalFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckLocalFilesAction();
        }
        /// <summary>
        /// Does nothing unless _CanExport is set; the clicked button's Tag picks which download
        /// runs, and any other Tag is ignored.
        /// </summary>
        private void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_CanExport)
            {
                if (sender is System.Windows.Controls.Button)
                {
                    switch (((System.Windows.Controls.Button)sender).Tag.ToString())
                    {
                        case "New":
                            DownloadNew();
                            break;
                        case "Updated":
                            DownloadUpdated();
                            break;
                        case "All":
                            DownloadAll();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the parameterless CheckLibrary overload, which takes no family or path from this
        /// handler.
        /// </summary>
        private void CheckBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckLibrary();
        }
        private void InstallNewBtn_Click(object sender, RoutedEventArgs e)
        {
            // SystemIdle is a very low priority, so the install waits until other pending
            // dispatcher work, including rendering, has run; Invoke still blocks until the install
            // finishes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                InstallNewComponents();
            }), DispatcherPriority.SystemIdle);
        }
        private void InstallUpdatedBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same deferred, blocking dispatch as the install-new handler, for updated components.
            this.Dispatcher.Invoke(new Action(() =>
            {
                InstallUpdatedComponents();
            }), DispatcherPriority.SystemIdle);
        }
        private void UpdateLibBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        private void ViewLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the LIBRARY folder under the PlayDesigner SUPPORT folder in the local
            // application data path.
            OpenDirectory(ApplicationDataLocalPath + "\\PlayDesigner\\SUPPORT\\LIBRARY\\");
        }
        private void ResetNewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Re-arms the download-new button; the reset button then greys itself out at 0.4
            // opacity until it is needed again.
            DownloadNewBtn.IsEnabled = true;
            DownloadNewBtn.Opacity = 1.0;
            DownloadNewBtn.Foreground = System.Windows.Media.Brushes.Black;
            ResetNewBtn.IsEnabled = false;
            ResetNewBtn.Opacity = 0.4;
        }
        private void ResetUpdatedBtn_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the new-download reset for the updated-download pair.
            DownloadUpdatedBtn.IsEnabled = true;
            DownloadUpdatedBtn.Opacity = 1.0;
            DownloadUpdatedBtn.Foreground = System.Windows.Media.Brushes.Black;
            ResetUpdatedBtn.IsEnabled = false;
            ResetUpdatedBtn.Opacity = 0.4;
        }
        private void PurgeNewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Purging runs only after a Yes answer; "NEW" selects which cache set PurgeZipFiles
            // clears.
            MessageBoxResult result = MessageBox.Show("Purge downloaded cache files?", "Purge Cache", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
                PurgeZipFiles("NEW");

        }
        private void PurgeUpdatedBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same confirmation flow, passing "UPDATED" to clear the other cache set.
            MessageBoxResult result = MessageBox.Show("Purge downloaded cache files?", "Purge Cache", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
                PurgeZipFiles("UPDATED");
        }
        /// <summary>
        /// Shows or hides the new-items status and its close button together; Collapsed also
        /// removes both from layout, so no empty space is left behind.
        /// </summary>
        private void HideNewStatus(bool hide)
        {
            if (hide)
            {
                NewStatus.Visibility = System.Windows.Visibility.Collapsed;
                CloseNewStatus.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                NewStatus.Visibility = Visibility.Visible;
                CloseNewStatus.Visibility = Visibility.Visible;
            }
        }
        private void CloseNewStatus_Click(object sender, RoutedEventArgs e)
        {
            HideNewStatus(true);
        }
        private void CloseUpdatedStatus_Click(object sender, RoutedEventArgs e)
        {
            // Hides the updated status pair directly instead of going through a helper like
            // HideNewStatus.
            UpdatedStatus.Visibility = System.Windows.Visibility.Collapsed;
            CloseUpdatedStatus.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Moves the backed-up LIBRARY folder and three data XML files from SUPPORT\BACKUP into
        /// SUPPORT, asking before anything that already exists is replaced; items are moved, not
        /// copied, so the backup copy is used up.
        /// </summary>
        private void RestoreLibraryFromBackupBtn_Click(object sender, RoutedEventArgs e)
        {
            string SolutionDirectory = ApplicationDataLocalPath + "\\PlayDesigner\\SUPPORT\\";
            string BackupDirectory = SolutionDirectory + "BACKUP";
            string LibraryDirectory = SolutionDirectory + "LIBRARY";
            string componentDataFilename = "ComponentData.xml";
            string colorDataFilename = "ColorData.xml";
            string fillerDataFilename = "FillerData.xml";

            // Counts the items actually moved and sets how many confirmation beeps play at the
            // end.
            int TransferCount = 0;

            if (System.IO.Directory.Exists(BackupDirectory))
            {
                MessageBoxResult result = MessageBox.Show("Restore Backup Library?", "Restore Backup Library", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Both the current and the backup library exist, so the current one must be
                    // removed first, because Directory.Move fails when the destination already
                    // exists.
                    if (System.IO.Directory.Exists(LibraryDirectory) && System.IO.Directory.Exists(BackupDirectory + "\\LIBRARY"))
                    {
                        // Counts only the library's top-level subfolders; a non-empty library
                        // needs a second confirmation, and declining it skips the library but
                        // still goes on to the XML files.
                        int FolderCount = Directory.GetDirectories(LibraryDirectory).Count();
                        if (FolderCount > 0)
                        {
                            MessageBoxResult result2 = MessageBox.Show(String.Format("Your library contains {0} folders, continue?", FolderCount), "Delete Library", MessageBoxButton.YesNo);
                            if (result2 == MessageBoxResult.Yes)
                            {
                                Console.WriteLine($"Deleting folder ({LibraryDirectory})");
                                // The delete is recursive, so the library's whole contents go
                                // before the backup folder is moved in.
                                System.IO.Directory.Delete(LibraryDirectory, true);
                                if (System.IO.Directory.Exists(BackupDirectory + "\\LIBRARY"))
                                {
                                    Console.WriteLine($"Moving Library from Backup to Support folder...");
                                    System.IO.Directory.Move(BackupDirectory + "\\LIBRARY", SolutionDirectory + "\\LIBRARY");
                                    TransferCount++;
                                }
                            }
                        }
                        else
                        {
                            // An empty library is deleted without asking; this path moves the
                            // backup library but does not add to TransferCount, so it produces no
                            // beep.
                            Console.WriteLine($"Deleting folder ({LibraryDirectory})");
                            System.IO.Directory.Delete(LibraryDirectory, true);
                            if (System.IO.Directory.Exists(BackupDirectory + "\\LIBRARY"))
                            {
                                Console.WriteLine($"Moving Library from Backup to Support folder...");
                                System.IO.Directory.Move(BackupDirectory + "\\LIBRARY", SolutionDirectory + "\\LIBRARY");
                            }
                        }
                    }
                    else
                    {
                        // Either no current library exists or the backup has no LIBRARY folder, so
                        // the backup library is moved in when present and nothing is deleted.
                        if (System.IO.Directory.Exists(BackupDirectory + "\\LIBRARY"))
                        {
                            Console.WriteLine($"Moving Library from Backup to Support folder...");
                            System.IO.Directory.Move(BackupDirectory + "\\LIBRARY", SolutionDirectory + "\\LIBRARY");
                            TransferCount++;
                        }
                    }
                    // Each of the three XML files follows the same pattern: if the backup holds a
                    // copy, an existing support file is overwritten only after a Yes, and it is
                    // deleted first because File.Move does not overwrite.
                    if (System.IO.File.Exists(BackupDirectory + "\\" + componentDataFilename))
                    {
                        if (File.Exists(SolutionDirectory + componentDataFilename))
                        {
                            MessageBoxResult result3 = MessageBox.Show($"The file {componentDataFilename} already exists in your support folder, overwrite?", "Restore ComponentData", MessageBoxButton.YesNo);
                            if (result3 == MessageBoxResult.Yes)
                            {
                                Console.WriteLine($"Deleting file ({SolutionDirectory + componentDataFilename})");
                                File.Delete(SolutionDirectory + componentDataFilename);
                                Console.Write($"Moving {componentDataFilename} from Backup to Support folder...\n");
                                System.IO.File.Move(BackupDirectory + "\\" + componentDataFilename, SolutionDirectory + componentDataFilename);
                                TransferCount++;
                            }
                        }
                        else
                        {
                            Console.Write($"Moving {componentDataFilename} from Backup to Support folder...\n");
                            System.IO.File.Move(BackupDirectory + "\\" + componentDataFilename, SolutionDirectory + componentDataFilename);
                            TransferCount++;
                        }
                    }
                    else
                        Console.WriteLine($"Cannot find file ({SolutionDirectory + componentDataFilename})");
                    // ColorData is restored with the same confirm, delete and move steps as
                    // ComponentData.
                    if (System.IO.File.Exists(BackupDirectory + "\\" + colorDataFilename))
                    {
                        if (File.Exists(SolutionDirectory + colorDataFilename))
                        {
                            MessageBoxResult result3 = MessageBox.Show($"The file {colorDataFilename} already exists in your support folder, overwrite?", "Restore ColorData", MessageBoxButton.YesNo);
                            if (result3 == MessageBoxResult.Yes)
                            {
                                Console.WriteLine($"Deleting file ({SolutionDirectory + colorDataFilename})");
                                File.Delete(SolutionDirectory + colorDataFilename);
                                Console.Write($"Moving {colorDataFilename} from Backup to Support folder...\n");
                                System.IO.File.Move(BackupDirectory + "\\" + colorDataFilename, SolutionDirectory + colorDataFilename);
                                TransferCount++;
                            }
                        }
                        else
                        {
                            Console.Write($"Moving {colorDataFilename} from Backup to Support folder...\n");
                            System.IO.File.Move(BackupDirectory + "\\" + colorDataFilename, SolutionDirectory + colorDataFilename);
                            TransferCount++;
                        }
                    }
                    else
                        Console.WriteLine($"Cannot find file ({SolutionDirectory + colorDataFilename})");
                    // FillerData is restored with the same confirm, delete and move steps.
                    if (System.IO.File.Exists(BackupDirectory + "\\" + fillerDataFilename))
                    {
                        if (File.Exists(SolutionDirectory + fillerDataFilename))
                        {
                            MessageBoxResult result3 = MessageBox.Show($"The file {fillerDataFilename} already exists in your support folder, overwrite?", "Restore FillerData", MessageBoxButton.YesNo);
                            if (result3 == MessageBoxResult.Yes)
                            {
                                Console.WriteLine($"Deleting file ({SolutionDirectory + fillerDataFilename})");
                                File.Delete(SolutionDirectory + fillerDataFilename);
                                Console.Write($"Moving {fillerDataFilename} from Backup to Support folder...\n");
                                System.IO.File.Move(BackupDirectory + "\\" + fillerDataFilename, SolutionDirectory + fillerDataFilename);
                                TransferCount++;
                            }
                        }
                        else
                        {
                            Console.Write($"Moving {fillerDataFilename} from Backup to Support folder...\n");
                            System.IO.File.Move(BackupDirectory + "\\" + fillerDataFilename, SolutionDirectory + fillerDataFilename);
                            TransferCount++;
                        }
                    }
                    else
                        Console.WriteLine($"Cannot find file ({SolutionDirectory + fillerDataFilename})");
                    // One tone per restored item; at most four items are counted (library plus
                    // three files), which matches the four entries, so for example a restored
                    // library and ComponentData give a 1300 Hz and then a 1200 Hz beep, 40 ms
                    // each.
                    List<Int32> examples = new List<Int32> { 1300, 1200, 1400, 1000 };
                    for (int i = 0; i < TransferCount; i++)
                    {
                        Console.Beep(examples[i], 40);
                    }
                    Console.WriteLine($"\nRestore Complete");
                }
            }
            else
                MessageBox.Show($"There is no backup directory on your computer");
        }
        /// <summary>
        /// The single-letter caption of the clicked button picks the check mode: D for Debug, T for
        /// Test, R for Release; any other caption is ignored.
        /// </summary>
        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                Button button = sender as Button;
                switch (button.Content.ToString())
                {
                    case "D":
                        SwitchMode(CheckMode.Debug);
                        break;
                    case "T":
                        SwitchMode(CheckMode.Test);
                        break;
                    case "R":
                        SwitchMode(CheckMode.Release);
                        break;
                    default:
                        break;
                }
            }
        }
        private void BasicToggleBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Confirms that each local component has its .xaml, -3D.xaml and .jpg files in the local
        /// library and lists the missing ones in a message box.
        /// </summary>
        private void VerifyComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Component data is read only when the collection is empty; the synchronous SystemIdle
            // Invoke ensures it is filled before the loop below runs.
            if (_LocalComponents.Count == 0)
            {
                this.StatusMessage.Content = "Reading component data";
                this.Dispatcher.Invoke(new Action(() =>
                {
                    GetLocalComponentData(true);
                }), DispatcherPriority.SystemIdle);
            }

            string MissingFilenamesText = string.Empty;

            foreach (var item in _LocalComponents)
            {
                try
                {
                    // Each value is pipe-separated with the revision number, revised flag and
                    // family in the first three fields; an entry with fewer fields throws here and
                    // is skipped by the empty catch.
                    string[] temp = item.Value.Split('|');
                    string RevisionNumber = temp[0];
                    string Revised = temp[1];
                    string Family = temp[2];
                    string fileLibrarypath = ApplicationDataLocalPath + "\\PlayDesigner\\SUPPORT\\LIBRARY\\";
                    // Paths are built as LIBRARY\Family\Key\Key plus a suffix; for example, key
                    // ABC in family Gates maps to ...\LIBRARY\Gates\ABC\ABC.xaml, ABC-3D.xaml and
                    // ABC.jpg.
                    string xamlFilename = fileLibrarypath + Family + "\\" + item.Key + "\\" + item.Key + ".xaml";
                    string xaml3DFilename = fileLibrarypath + Family + "\\" + item.Key + "\\" + item.Key + "-3D.xaml";
                    string jpgFilename = fileLibrarypath + Family + "\\" + item.Key + "\\" + item.Key + ".jpg";

                    List<string> FolderExceptions = new List<string> { "Posts", "Fillers", "Post Caps" };

                    if (!File.Exists(xamlFilename))
                    {
                        MissingFilenamesText += string.Format("{0}\n", item.Key + ".xaml");
                    }
                    if (!File.Exists(xaml3DFilename))
                    {
                        MissingFilenamesText += string.Format("{0}\n", item.Key + "-3D.xaml");
                    }
                    if (!File.Exists(jpgFilename))
                    {
                        // Components in the Posts, Fillers and Post Caps families are not reported
                        // when the .jpg is absent; both .xaml files are still required for them.
                        if (!FolderExceptions.Contains(Family))
                        {
                            MissingFilenamesText += string.Format("{0}\n", item.Key + ".jpg");
                        }
                    }
                }
                catch { }
            }
            // The reported count is the number of component entries, not the number of files
            // tested, which is up to three per entry.
            string Results = "Checked " + _LocalComponents.Count.ToString() + " files" + Environment.NewLine;
            string Missing = "Missing files: None";
            string resultsText = string.Empty;
            if (MissingFilenamesText.Length > 0)
            {
                Missing = "Missing files:" + Environment.NewLine + MissingFilenamesText;
            }
            resultsText = Results + Missing;
            MessageBox.Show(resultsText);
        }
        /// <summary>
        /// Makes every StackPanel row visible again; each filter calls this first, so filters
        /// replace one another instead of narrowing the previous result.
        /// </summary>
        private void ShowAll()
        {
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        sp.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                this.UpdateLayout();
            }
        }
        private void ShowAllItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the search text along with the rows makes the list match the empty search
            // box.
            SearchTb.Text = string.Empty;
            ShowAll();
        }
        /// <summary>
        /// Keeps rows marked Firebrick. A TextBox or Label child with any other background
        /// collapses the row, and a "&gt;" button with a Firebrick background makes it visible
        /// again. Children are handled in order, so the last matching child decides the result.
        /// </summary>
        private void ShowRedItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        foreach (var spchild in sp.Children)
                        {
                            if (spchild is TextBox)
                            {
                                TextBox tb = spchild as TextBox;
                                // Backgrounds are compared by reference with the shared Brushes
                                // instance, so a row matches only when it was painted with that
                                // same static brush, not with a new brush of the same color.
                                if (tb.Background != Brushes.Firebrick)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Label)
                            {
                                Label l = spchild as Label;
                                if (l.Background != Brushes.Firebrick)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Button && (spchild as Button).Content.ToString() == ">")
                            {
                                Button bt = spchild as Button;
                                if (bt.Background == Brushes.Firebrick)
                                {
                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        /// <summary>
        /// Relies on fixed child positions in each row: child 2 and child 3 hold the two revision
        /// numbers, and child 1 carries the Teal marker.
        /// </summary>
        private void ShowRevErrorsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        string CustRevNum = (sp.Children[2] as TextBox).Text;
                        string ServerRevNum = (sp.Children[3] as TextBox).Text;
                        // && binds tighter than ||, so the row collapses when the revisions are
                        // equal and child 1 is a TextBox, or when child 1 is not Teal; for
                        // example, revisions "3" and "4" with a Teal child 1 keep the row visible.
                        if (CustRevNum == ServerRevNum && sp.Children[1] is TextBox || (sp.Children[1] as TextBox).Background != System.Windows.Media.Brushes.Teal)
                        {
                            sp.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        private void ShowReplItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            // Same row rule as the red filter, with LightSteelBlue as the marker brush.
            System.Windows.Media.Brush mybrush = System.Windows.Media.Brushes.LightSteelBlue;
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        foreach (var spchild in sp.Children)
                        {
                            if (spchild is TextBox)
                            {
                                TextBox tb = spchild as TextBox;
                                if (tb.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Label)
                            {
                                Label l = spchild as Label;
                                if (l.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Button && (spchild as Button).Content.ToString() == ">")
                            {
                                Button bt = spchild as Button;
                                if (bt.Background == mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        private void ShowDuplItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            // Same row rule as the red filter, with LightBlue as the marker brush.
            System.Windows.Media.Brush mybrush = System.Windows.Media.Brushes.LightBlue;
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        foreach (var spchild in sp.Children)
                        {
                            if (spchild is TextBox)
                            {
                                TextBox tb = spchild as TextBox;
                                if (tb.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Label)
                            {
                                Label l = spchild as Label;
                                if (l.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Button && (spchild as Button).Content.ToString() == ">")
                            {
                                Button bt = spchild as Button;
                                if (bt.Background == mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        private void ShowObsoleteItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same row rule as the red filter, with Black as the marker brush.
            ShowAll();
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        foreach (var spchild in sp.Children)
                        {
                            if (spchild is TextBox)
                            {
                                TextBox tb = spchild as TextBox;
                                if (tb.Background != Brushes.Black)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Label)
                            {
                                Label l = spchild as Label;
                                if (l.Background != Brushes.Black)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Button && (spchild as Button).Content.ToString() == ">")
                            {
                                Button bt = spchild as Button;
                                if (bt.Background == Brushes.Black)
                                {
                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        private void ShowMissingItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            // Brushes.Red is the brush CheckLocalFiles uses for the missing-file rows it appends,
            // so this filter shows those rows along with any others painted Red.
            System.Windows.Media.Brush mybrush = Brushes.Red;
            if (LibraryStatusStack.Children.Count > 0)
            {
                foreach (var item in LibraryStatusStack.Children)
                {
                    if (item is StackPanel)
                    {
                        StackPanel sp = item as StackPanel;
                        foreach (var spchild in sp.Children)
                        {
                            if (spchild is TextBox)
                            {
                                TextBox tb = spchild as TextBox;
                                if (tb.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Label)
                            {
                                Label l = spchild as Label;
                                if (l.Background != mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            else if (spchild is Button && (spchild as Button).Content.ToString() == ">")
                            {
                                Button bt = spchild as Button;
                                if (bt.Background == mybrush)
                                {
                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                        }
                    }
                }
                this.UpdateLayout();
            }
        }
        private void DownloadAndInstallTempaltesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Downloads and extracts the templates in one step.
            DownloadAndExtractTemplates();
        }
        private void DownloadAndInstallImagesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Downloads and extracts the images in one step.
            DownloadAndExtractImages();
        }
    }
}
