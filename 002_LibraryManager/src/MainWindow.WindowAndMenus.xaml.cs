using Amazon.S3.Model;
using LibraryManager.DataStructures;
using LibraryManager.Helpers;
using LibraryManager.Information;
using LibraryManager.UI;
using LibraryManager.Utilities;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace LibraryManager
{
    /// <summary>
    /// The handlers that MainWindow.Layout wires and the members the other pieces call.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Window

        /// <summary>
        /// The status list sits in a vertical stack, which gives a scroller all the height it asks
        /// for; its height follows the window so the rows scroll inside it.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FitStatusScroller();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            FitStatusScroller();
        }

        /// <summary>
        /// Nothing is written on the way out: revision notes are saved by their own window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void FitStatusScroller()
        {
            if (LibraryStatusScroller == null || !IsLoaded) return;
            double top = LibraryStatusScroller.TranslatePoint(new Point(0, 0), this).Y;
            // Below the list sit the result count, the family buttons, the filter buttons and the
            // developer buttons: about 160 of height with the window frame.
            double height = ActualHeight - top - 160;
            if (height > 0) LibraryStatusScroller.Height = height;
        }

        /// <summary>
        /// Ends the program at once. The registration check relies on it not returning.
        /// </summary>
        private void KillApp()
        {
            Process.GetCurrentProcess().Kill();
            GC.Collect();
        }

        #endregion

        #region Menus

        private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The publisher closes itself in its constructor for users who may not publish; showing
        /// a closed window throws, and that refusal is the end of it.
        /// </summary>
        private void XMLPublisherCommand_Click(object sender, RoutedEventArgs e)
        {
            XMLPublisherWindow xmlPublisher = new XMLPublisherWindow(this);
            try
            {
                xmlPublisher.ShowDialog();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Fetches the support XML files whose version differs from the server's row, then reads
        /// the component data again.
        /// </summary>
        private void UpdateXMLFiles_Click(object sender, RoutedEventArgs e)
        {
            DownloadXMLFilesAsNeeded(XMLPath);
            if (File.Exists(_SupportPath + XMLFilenames.First().Value))
                ComponentDataDictionary.Instance.ReadComponentDataXML(_SupportPath + XMLFilenames.First().Value);
        }

        /// <summary>
        /// Lists the DWG and MAX files of the selected family that are missing or empty under
        /// the DWG library root, whatever the combo boxes say.
        /// </summary>
        private void CheckDWGLibrary_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex == -1)
            {
                Speech.Say("Select a family.", 1);
                return;
            }
            int dwgIndex = UpdateDWGCb.SelectedIndex;
            int maxIndex = UpdateMAXCb.SelectedIndex;
            UpdateDWGCb.SelectedIndex = 0;
            UpdateMAXCb.SelectedIndex = 0;
            string missingFiles;
            int missingCount;
            GetMissingFilenamesDictionary(out missingFiles, out missingCount, false);
            UpdateDWGCb.SelectedIndex = dwgIndex;
            UpdateMAXCb.SelectedIndex = maxIndex;

            string dwgMissing = string.Join("\n", missingFiles.Split('\n').Where(f => f.EndsWith(".dwg") || f.EndsWith(".max")));
            ShowMissingFiles("DWG Library", $"{missingCount} DWG and MAX files missing under {DWGLibraryRootTb.Text.Trim()}", dwgMissing);
        }

        private void CheckFamilyFolder_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex == -1)
            {
                Speech.Say("Select a family.", 1);
                return;
            }
            string missingFiles;
            int missingCount;
            Dictionary<string, List<string>> missing = GetMissingFilenamesDictionary(out missingFiles, out missingCount, true);
            string family = (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString();
            ShowMissingFiles("Family Folder", $"{family}: {missing.Count} components with missing files", missingFiles);
        }

        /// <summary>
        /// Runs the family folder check for every family in the filter, one selection at a time,
        /// then puts the selection back.
        /// </summary>
        private void CheckAllFamilyFolders_Click(object sender, RoutedEventArgs e)
        {
            int selected = FamilyFilterCb.SelectedIndex;
            string report = string.Empty;
            int componentCount = 0;
            for (int i = 0; i < FamilyFilterCb.Items.Count; i++)
            {
                string family = (FamilyFilterCb.Items[i] as ComboBoxItem).Content.ToString();
                if (family.ToUpper() == "ALL") continue;
                FamilyFilterCb.SelectedIndex = i;
                string missingFiles;
                int missingCount;
                Dictionary<string, List<string>> missing = GetMissingFilenamesDictionary(out missingFiles, out missingCount, true);
                if (missing.Count == 0) continue;
                componentCount += missing.Count;
                report += $"[{family}]\n{missingFiles}\n";
            }
            FamilyFilterCb.SelectedIndex = selected;
            ShowMissingFiles("All Family Folders", $"{componentCount} components with missing files", report);
        }

        private void ShowMissingFiles(string title, string summary, string files)
        {
            if (files.Trim() == string.Empty)
            {
                MessageBox.Show($"{summary}.", title, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ScrollerMsgBox smb = new ScrollerMsgBox($"{summary}:\n\n{files}", title, 600, 400, "Courier New", MessageBoxButton.OK);
            smb.ShowDialog();
        }

        private void ReadRemoteLibDir_Click(object sender, RoutedEventArgs e)
        {
            SFTP.ReadRemoteLibraryDirectory(PlayDesignerConfigSettings);
        }

        /// <summary>
        /// Zips the selected family folder of the library into the library folder, as
        /// &lt;family&gt;.zip.
        /// </summary>
        private void CreateFamilyZip_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex == -1 || (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString().ToUpper() == "ALL")
            {
                Speech.Say("Select a family.", 1);
                return;
            }
            string family = (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString();
            new DotNetZip().CreateZipFromFolder(UserEnum.Developer, _LibraryPath + family, _LibraryPath, family + ".zip");
        }

        private void CreateZipForAllFamilies_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show($"Create a zip file for every family folder in {_LibraryPath}?", "Create Zips For All Families", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes || !Directory.Exists(_LibraryPath)) return;
            DotNetZip zip = new DotNetZip();
            foreach (string folder in Directory.GetDirectories(_LibraryPath))
            {
                string family = Path.GetFileName(folder);
                zip.CreateZipFromFolder(UserEnum.Developer, folder, _LibraryPath, family + ".zip");
            }
        }

        /// <summary>
        /// Looks up the current DWG library archive in the application table, downloads it from
        /// the vault into the temp folder and extracts it into the local DWG library.
        /// </summary>
        private async void InstallDWGLibrary_Click(object sender, RoutedEventArgs e)
        {
            string zipFilename = SQL.GetDWGLibraryZipFilename(_DWGMode);
            if (zipFilename == string.Empty)
            {
                MessageBox.Show("The DWG library archive is not listed on the server.", "Install DWG Library", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            MessageBoxResult result = MessageBox.Show($"Download {zipFilename} and install it in {_DWGLibraryDirectory}?", "Install DWG Library", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            string tempPath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";
            Directory.CreateDirectory(tempPath);
            bool downloaded = false;
            try
            {
                downloaded = await DownloadLibraryComponent(zipFilename, "/DWGLIBRARY/", tempPath, ServerType.S3);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error downloading {zipFilename}\n\n{ex.Message}", "Install DWG Library", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (downloaded && File.Exists(tempPath + zipFilename))
            {
                Directory.CreateDirectory(_DWGLibraryDirectory);
                DotNetZip.UnZipFile(tempPath + zipFilename, _DWGLibraryDirectory);
                DWGLibraryRootTb.Text = _DWGLibraryDirectory + "\\";
                DevTextBoxesStack.Visibility = Visibility.Visible;
                MessageBox.Show($"{zipFilename} was installed in {_DWGLibraryDirectory}.", "Install DWG Library");
            }
        }

        /// <summary>
        /// Shows the archive names the server lists for each DWG library and what the local DWG
        /// library holds.
        /// </summary>
        private void GetlDWGLibraryInfo_Click(object sender, RoutedEventArgs e)
        {
            string info = $"2D3D: {SQL.GetDWGLibraryZipFilename("2D3D")}\n" +
                          $"2D: {SQL.GetDWGLibraryZipFilename("2D")}\n" +
                          $"3D: {SQL.GetDWGLibraryZipFilename("3D")}\n\n";
            if (Directory.Exists(_DWGLibraryDirectory))
            {
                FileInfo[] files = new DirectoryInfo(_DWGLibraryDirectory).GetFiles("*", SearchOption.AllDirectories);
                double size = files.Sum(f => (double)f.Length);
                info += $"Local DWG library: {_DWGLibraryDirectory}\n{files.Length} files, {Utilities.Utilities.GetFormattedFileSizeFromDouble(size, 2)}";
            }
            else
                info += $"There is no local DWG library ({_DWGLibraryDirectory}).";
            MessageBox.Show(info, "DWG Library Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        #region S3 Tools

        /// <summary>
        /// The bucket the S3 tools list: the one that AWS.cs's rename and delete on these lists
        /// act on and list again.
        /// </summary>
        private AWSConnection GetMediaBucketConnection()
        {
            return new AWSConnection() { BucketName = "example-media-bucket", Region = Amazon.RegionEndpoint.USEast1 };
        }

        private void CheckS3Vault_Click(object sender, RoutedEventArgs e)
        {
            AWS.ListViewS3DirectoryContents(string.Empty, GetMediaBucketConnection());
        }

        /// <summary>
        /// Lists every key of the media bucket (GetMediaBucketConnection) and keeps each Thumbs.db
        /// object, grouped by its folder, for Manage Thumbs.db Files.
        /// </summary>
        private async void CheckVaultForThumbsData_Click(object sender, RoutedEventArgs e)
        {
            await ReadVaultThumbs();
            int count = _S3Dictionary.Values.Sum(folder => folder.Count);
            MessageBox.Show($"{count} Thumbs.db files found in {_S3Dictionary.Count} folders of the bucket.", "Check S3 Vault For Thumbs.db", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private async Task ReadVaultThumbs()
        {
            AWSConnection connection = await AWS.GetAllS3BucketContents(GetMediaBucketConnection());
            _S3Dictionary.Clear();
            foreach (S3ObjectData data in connection.S3Objects)
            {
                if (!data.FileName.Equals("Thumbs.db", StringComparison.OrdinalIgnoreCase)) continue;
                string folder = data.FilePath.Substring(0, data.FilePath.Length - data.FileName.Length);
                if (!_S3Dictionary.ContainsKey(folder)) _S3Dictionary.Add(folder, new Dictionary<string, S3Object>());
                _S3Dictionary[folder][data.FilePath] = data.S3Object;
            }
        }

        private void ReadRemoteS3Dir_Click(object sender, RoutedEventArgs e)
        {
            List<FieldType> fieldTypes = new List<FieldType>()
            {
                new FieldType() { Name = "RemotePath", Description = "Remote Path", FieldWidth = 400, Value = "LIBRARY/" }
            };
            UserPromptWindow upw = new UserPromptWindow("Read Remote S3 Directory", fieldTypes, false, true);
            upw.ShowDialog();
            if (!upw.Cancel && upw.Fields["RemotePath"].Value != string.Empty)
                AWS.ListViewS3DirectoryContents(upw.Fields["RemotePath"].Value, GetMediaBucketConnection());
        }

        private async void ManageThumbsDBFiles_Click(object sender, RoutedEventArgs e)
        {
            if (_S3Dictionary.Count == 0) await ReadVaultThumbs();
            AWS.ListViewS3DictionaryContents(_S3Dictionary, GetMediaBucketConnection());
        }

        #endregion

        #region Reports and Help

        private void DevPrefixReportCommand_Click(object sender, RoutedEventArgs e)
        {
            PrefixReportWindow prefixReport = new PrefixReportWindow(UserInformation.UserType, PlayDesignerConfigSettings.SupportPathReps, Internal_SupportPath, Dev_SupportPath);
            prefixReport.ShowDialog();
        }

        private void VersionCommand_Click(object sender, RoutedEventArgs e)
        {
            DevelopmentLog developmentLog = new DevelopmentLog();
            developmentLog.ShowDialog();
        }

        #endregion

        #region Search and Library Paths

        /// <summary>
        /// Shows only the rows whose file name contains the search text, in any case. An empty
        /// search shows every row.
        /// </summary>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            string search = SearchTb.Text.Trim().ToUpper();
            foreach (var item in LibraryStatusStack.Children)
            {
                if (!(item is StackPanel)) continue;
                StackPanel sp = item as StackPanel;
                TextBox filename = sp.Children.OfType<TextBox>().FirstOrDefault(tb => (tb.Tag as string) == "FILENAME");
                if (filename == null) continue;
                sp.Visibility = search == string.Empty || filename.Text.ToUpper().Contains(search) ? Visibility.Visible : Visibility.Collapsed;
            }
            this.UpdateLayout();
        }

        /// <summary>
        /// Switches between hiding and showing the unused and obsolete rows, and checks the
        /// library again so the list follows.
        /// </summary>
        private void ShowAllLineItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowAllLineItems = !ShowAllLineItems;
            ShowAllLineItemsBtn.Content = ShowAllLineItems ? "Hide Unused Line Items" : "Show All Line Items";
            if (LibraryStatusStack.Children.Count > 0 && FamilyFilterCb.SelectedIndex != -1)
                CheckLibrary(((ComboBoxItem)FamilyFilterCb.SelectedItem).Content.ToString(), _LibraryPath);
        }

        /// <summary>
        /// Switches the root that the DWG and MAX files are looked for under between the local
        /// DWG library and the library being checked.
        /// </summary>
        private void ToggleDWGLibraryPathBtn_Click(object sender, RoutedEventArgs e)
        {
            string dwgLibraryRoot = _DWGLibraryDirectory + "\\";
            DWGLibraryRootTb.Text = DWGLibraryRootTb.Text.Trim() == dwgLibraryRoot ? _LibraryPath : dwgLibraryRoot;
        }

        private void DWGFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            string path = DWGLibraryRootTb.Text.Trim();
            if (FamilyFilterCb.SelectedIndex != -1 && (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString().ToUpper() != "ALL"
                && Directory.Exists(path + (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString()))
                path += (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString();
            OpenDirectory(path);
        }

        #endregion

        #region Audit Buttons

        /// <summary>
        /// Asks which ComponentData.xml to read (Design or IT) and reads it, with the family
        /// filter rebuilt from it.
        /// </summary>
        private void RefreshCompDataBtn_Click(object sender, RoutedEventArgs e)
        {
            PickComponentData pick = new PickComponentData();
            pick.ShowDialog();
            string supportPath;
            switch (pick.Department)
            {
                case "Design":
                    supportPath = Internal_SupportPath;
                    break;
                case "IT":
                    supportPath = Dev_SupportPath;
                    break;
                default:
                    return;
            }
            string componentDataFile = supportPath + XMLFilenames.First().Value;
            if (!File.Exists(componentDataFile))
            {
                MessageBox.Show($"Cannot find {componentDataFile}.", $"{_SolutionName} Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            ComponentDataDictionary.Instance.Clear();
            ComponentDataDictionary.Instance.ReadComponentDataXML(componentDataFile);
            _supportpathlocation = pick.Department;
            Title = string.Format("Library Manager {0} ({1})", programVersion + _alpha, _supportpathlocation);

            ReadFamilyNames();
            FamilyFilterCb.Items.Clear();
            foreach (string item in FamilyNames)
                FamilyFilterCb.Items.Add(new ComboBoxItem() { Content = item });
            FamilyFilterCb.Items.Add(new ComboBoxItem() { Content = "All" });
        }

        private void OpenFamilyFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex == -1 || (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString().ToUpper() == "ALL")
                OpenDirectory(_LibraryPath);
            else
                OpenDirectory(_LibraryPath + (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString());
        }

        /// <summary>
        /// Lists the checked components whose revision in the library differs from the one in
        /// ComponentData.
        /// </summary>
        private void RevisedComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            string revised = string.Empty;
            int count = 0;
            foreach (KeyValuePair<string, string> item in _LocalComponentFiles)
            {
                LibraryFiles libFile = GetLibraryFile(item);
                if (libFile.NAME == string.Empty || libFile.COMPDATA_REV == "0") continue;
                if (libFile.REV.ToUpper() == libFile.COMPDATA_REV.ToUpper()) continue;
                revised += $"{libFile.NAME}  library rev {libFile.REV}, ComponentData rev {libFile.COMPDATA_REV}\n";
                count++;
            }
            ShowMissingFiles("Revised Components", $"{count} revised components", revised);
        }

        private void MissingComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckFamilyFolder_Click(sender, e);
        }

        /// <summary>
        /// The easy view: only the rows that need work stay in the list. A row's number label
        /// keeps the Tag "RowNum" unless a state (Duplicate, Replacement, OldRev, Error,
        /// Obsolete) was found for it.
        /// </summary>
        private void EasyButton_Click(object sender, RoutedEventArgs e)
        {
            ShowAll();
            foreach (var item in LibraryStatusStack.Children)
            {
                if (!(item is StackPanel)) continue;
                StackPanel sp = item as StackPanel;
                Label rowNumber = sp.Children.OfType<Label>().FirstOrDefault();
                if (rowNumber != null && (rowNumber.Tag as string) == "RowNum")
                    sp.Visibility = Visibility.Collapsed;
            }
            this.UpdateLayout();
        }

        private void ClearStackBtn_Click(object sender, RoutedEventArgs e)
        {
            LibraryStatusStack.Children.Clear();
            ResultCountLbl.Content = "0";
            SearchTb.Text = string.Empty;
            FilterButtons.IsHitTestVisible = false;
            FilterButtons.Opacity = 0.5;
        }

        /// <summary>
        /// Backs the local library up (Restore Library From Backup brings it back), downloads the
        /// library archive into the temp folder and extracts it when the download completes.
        /// </summary>
        private void DownloadAndExtractLibrary_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Back up the local library and install the latest library?", "Download And Extract Library", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            BackupLibraryAndXML();

            string tempPath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\";
            Directory.CreateDirectory(tempPath);
            if (File.Exists(tempPath + "LIBRARY.exe")) File.Delete(tempPath + "LIBRARY.exe");

            _ExeType = ExecutableType.Library;
            System.Net.WebClient client = new System.Net.WebClient();
            client.DownloadProgressChanged += Library_DownloadProgressChanged;
            client.DownloadFileCompleted += Library_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(OriginPath + "LIBRARY/LIBRARY.exe"), tempPath + "LIBRARY.exe");
        }

        /// <summary>
        /// Downloads every new and updated component, checking against the server first when no
        /// check has filled the queues yet.
        /// </summary>
        private void FullLibraryDownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!_CanExport) CheckLibrary();
            if (_CanExport) DownloadAll();
        }

        /// <summary>
        /// The Library Manager check: the installed library (the local library Install writes to,
        /// read as the audit reads it: family folders and the revision in each component's 2D
        /// XAML) against the server's ComponentData.xml (fetched like the other support XML
        /// files). A component the server lists and the library lacks is new; one whose installed
        /// revision is older is updated. Both lists fill the status boxes and the download queues.
        /// </summary>
        private void CheckLibrary()
        {
            string remotePath = $"{ApplicationDataLocalPath}\\Temp\\PlayDesigner\\REMOTE\\";
            Directory.CreateDirectory(remotePath);
            if (!DownloadXML(XMLFilenames.First().Value, remotePath))
            {
                MessageBox.Show($"Cannot read the server's {XMLFilenames.First().Value}.", _SolutionName, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            ComponentDataDictionary.Remote.Clear();
            ComponentDataDictionary.Remote.ReadComponentDataXML(remotePath + XMLFilenames.First().Value);
            SearchLibraryForFiles("All", ApplicationDataLocalPath + @"\PlayDesigner\SUPPORT\LIBRARY\");

            _RemoteComponents = new Dictionary<string, string>();
            NewComponentCue.Clear();
            UpdatedComponentCue.Clear();
            NewStatusStack.Children.Clear();
            UpdatedStatusStack.Children.Clear();
            foreach (ComponentData remote in ComponentDataDictionary.Remote.Values.Where(c => c.Obsolete != "Yes").OrderBy(c => c.FileName))
            {
                _RemoteComponents.Add(remote.FileName, remote.Name + "|" + remote.Revision + "|" + remote.Family);
                if (!_LocalComponentFiles.ContainsKey(remote.FileName))
                {
                    NewComponentCue.Add(remote.FileName);
                    NewStatusStack.Children.Add(new Label() { Content = $"{remote.FileName} ({remote.Family})", FontSize = 11 });
                    continue;
                }
                string localRevision = _LocalComponentFiles[remote.FileName].Split('|')[1];
                if (int.TryParse(localRevision, out int local) && int.TryParse(remote.Revision, out int server) && local < server)
                {
                    UpdatedComponentCue.Add(remote.FileName);
                    UpdatedStatusStack.Children.Add(new Label() { Content = $"{remote.FileName} (rev {localRevision} > {remote.Revision})", FontSize = 11 });
                }
            }
            LocalCompCount.Content = _LocalComponentFiles.Count;
            RemoteCompCount.Content = _RemoteComponents.Count;
            NewCompCount.Content = NewComponentCue.Count;
            UpdatedCompCount.Content = UpdatedComponentCue.Count;
            _CanExport = NewComponentCue.Count + UpdatedComponentCue.Count > 0;
        }

        /// <summary>
        /// Fetches one component package (&lt;file name&gt;.zip) into the folder Install reads.
        /// client_ProgressChanged moves the bar and client_DownloadFileCompleted marks the package
        /// done; the window keeps handling its events until then, so the loop's next package
        /// starts after this one. A package that cannot be fetched is named on the console and
        /// left out.
        /// </summary>
        private void DownloadComponentPackage(string fileSource, string filename, string destination)
        {
            System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
            System.Net.WebClient client = new System.Net.WebClient();
            client.DownloadProgressChanged += client_ProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            client.DownloadFileCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    Console.WriteLine($"Cannot download {filename}.zip: {e.Error.Message}");
                    File.Delete(destination + filename + ".zip");
                }
                frame.Continue = false;
            };
            client.DownloadFileAsync(new Uri(fileSource + filename + ".zip"), destination + filename + ".zip");
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            client.Dispose();
        }

        #endregion

        #region Library scan

        /// <summary>
        /// The column headers of the audit list, in the order and widths of the rows that
        /// AddToLibraryStatusStack builds.
        /// </summary>
        private void CreateLocalHeaders()
        {
            LibraryHeaderStack.Children.Clear();
            var headers = new List<KeyValuePair<string, double>>()
            {
                new KeyValuePair<string, double>("#", RowNumWidth),
                new KeyValuePair<string, double>("Filename", FilenameWidth),
                new KeyValuePair<string, double>("Rev", RevWidth),
                new KeyValuePair<string, double>("C.Rev", CompRevWidth),
                new KeyValuePair<string, double>("Family", FamilyWidth),
                new KeyValuePair<string, double>("2D", Xaml2DWidth),
                new KeyValuePair<string, double>("3D", Xaml3DWidth),
                new KeyValuePair<string, double>("JPG", JPGWidth),
                new KeyValuePair<string, double>("ACAD2D", ACAD2DWidth),
                new KeyValuePair<string, double>("ACAD3D", ACAD3DWidth),
                new KeyValuePair<string, double>("MAX", MAXWidth),
                new KeyValuePair<string, double>("CompData", CompatWidth),
            };
            foreach (var header in headers)
            {
                LibraryHeaderStack.Children.Add(new Label()
                {
                    Content = header.Key,
                    Width = header.Value,
                    FontSize = 11,
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(5, 0, 0, 0)
                });
            }
        }

        /// <summary>
        /// Scans the library (LibraryPath\family\component\) and fills LocalLibrary, one record
        /// per component folder, and _LocalComponentFiles, keyed by component as
        /// "file name|revision|family". The drawings and the model are looked for under the DWG
        /// library root. A component found in a second family folder is listed again as
        /// "(DUPLICATE)".
        /// </summary>
        private void SearchLibraryForFiles(string Family, string LibraryPath)
        {
            LocalLibrary.Clear();
            _LocalComponentFiles.Clear();
            if (!Directory.Exists(LibraryPath)) return;

            string dwgRoot = DWGLibraryRootTb.Text.Trim();
            IEnumerable<string> familyFolders = Directory.GetDirectories(LibraryPath)
                .Where(folder => Family.ToUpper() == "ALL" || Path.GetFileName(folder).ToUpper() == Family.ToUpper());

            foreach (string familyFolder in familyFolders)
            {
                string family = Path.GetFileName(familyFolder);
                foreach (string componentFolder in Directory.GetDirectories(familyFolder))
                {
                    string name = Path.GetFileName(componentFolder);
                    string dwgFolder = $"{dwgRoot}{family}\\{name}\\";
                    LibraryFiles libFile = new LibraryFiles()
                    {
                        NAME = name,
                        FAMILY = family,
                        XAML2D = File.Exists($"{componentFolder}\\{name}.xaml"),
                        XAML3D = File.Exists($"{componentFolder}\\{name}-3D.xaml"),
                        JPG = File.Exists($"{componentFolder}\\{name}.jpg"),
                        ACAD2D = File.Exists($"{dwgFolder}{name}_A2D.dwg"),
                        ACAD3D = File.Exists($"{dwgFolder}{name}_A3D.dwg"),
                        MAX = File.Exists($"{dwgFolder}{name}.max"),
                        THUMBS = File.Exists($"{componentFolder}\\Thumbs.db"),
                        COUNT = Directory.GetFiles(componentFolder).Length,
                        REV = GetXamlRevision($"{componentFolder}\\{name}.xaml"),
                    };
                    if (ComponentDataDictionary.Instance.ContainsKey(name))
                    {
                        ComponentData data = ComponentDataDictionary.Instance[name];
                        libFile.COMPDATA_REV = data.Revision;
                        libFile.OBSOLETE = data.Obsolete.ToUpper() == "YES";
                        libFile.HAS_ATTACHMENTS = data.AllowedAttachments.Count > 0;
                    }

                    string key = name;
                    if (_LocalComponentFiles.ContainsKey(key))
                    {
                        key = $"{name} (DUPLICATE)";
                        libFile.NAME = key;
                    }
                    if (_LocalComponentFiles.ContainsKey(key)) continue;
                    _LocalComponentFiles.Add(key, $"{key}|{libFile.REV}|{family}");
                    LocalLibrary.Add(componentFolder, libFile);
                }
            }
        }

        /// <summary>
        /// The revision written in a component's 2D XAML: the first element whose name holds
        /// "Revision", as the revision editor reads it. "0" when the file or the element is
        /// missing or the file does not parse.
        /// </summary>
        private static string GetXamlRevision(string xamlFilename)
        {
            if (!File.Exists(xamlFilename)) return "0";
            try
            {
                XDocument xsource = XDocument.Load(xamlFilename);
                XElement revision = xsource.Elements().Descendants().FirstOrDefault(element => element.Name.ToString().Contains("Revision"));
                return revision != null ? revision.Value : "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// Writes new revisions into a ComponentData.xml. Each entry is "partnumber|revision";
        /// every component with that part number gets the revision. The file is saved only when
        /// something changed.
        /// </summary>
        private void UpdateComponentData(string componentDataFile, List<string> partRevisions)
        {
            XDocument componentData = XDocument.Load(componentDataFile);
            bool changed = false;
            foreach (string partRevision in partRevisions)
            {
                string[] parts = partRevision.Split('|');
                if (parts.Length != 2) continue;
                foreach (XElement component in componentData.Root.Element("Components").Descendants("Component")
                    .Where(c => c.Attribute("PartNumber") != null && c.Attribute("PartNumber").Value == parts[0]))
                {
                    if (component.Element("Revision") != null)
                        component.Element("Revision").Value = parts[1];
                    else
                        component.Add(new XElement("Revision", parts[1]));
                    changed = true;
                }
            }
            if (changed) componentData.Save(componentDataFile);
        }

        #endregion
    }
}
