/*
 * Handles start-up identity and role checks for the main window and the support XML files those
 * roles use. InitializeSecurityCheck builds a hardware profile, finds the matching user and offers
 * developer mode to the DevUser account. It then sets window size, buttons and support, library
 * and template paths by user type; for reps it first fetches missing or outdated XML files. It
 * ends by loading component data from the first configured XML file and closes the app on any
 * failure. The other methods read and compare XML versions, download files over SFTP or S3, save
 * revision notes and create missing family folders.
 */
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SQLAccess;
using Renci.SshNet;
using System.Threading.Tasks;
using Amazon.S3;
using LibraryManager.Utilities;
using GraphicsHelper;
using SQLTables;
using System.Drawing;
using Security;
using Amazon;
using System.Xml.Linq;
using PlayDesigner.Utilities;
using System.Windows.Controls.Primitives;
using PlayDesignerData;
using LibraryManager.UI;
using LibraryManager.Helpers;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Initialize Methods

        /// <summary>
        /// The steps run in a fixed order: the hardware profile comes before the user lookup, the
        /// user type before the paths, and the paths before the component XML is loaded. Any
        /// exception thrown inside goes to the catch at the end, which shows its message and calls
        /// KillApp.
        /// </summary>
        private void InitializeSecurityCheck()
        {
            InitializeUserInformation();

            try
            {
                // The user table is loaded only while the field is null and is then kept. The
                // lookup runs synchronously through the window's dispatcher at ContextIdle
                // priority, with its key decrypted from a stored constant using the SQL salt.
                if (this.PlayDesignerUsers == null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        string currentkey = Security.Crypto.Decrypt("pD53bATQG+JMOqiMprAWAUdyhJ26CVY1EmsFr09kE+k=", Utilities.SQL.salt);
                        var results = SQLAccess.SQL.GetPlayDesignerUserDictionaryData(currentkey, "User_Name");
                        PlayDesignerUsers = Utilities.Utilities.ConvertDictionary(results);
                    }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
                // The lookup receives the hardware-only profile and the user table, and its result
                // replaces UserInformation; a null result is handled below as a failed
                // registration.
                UserInformation = Utilities.SQL.GetPlayDesignerUserData(UserInformation, PlayDesignerUsers, this);

                // not null and is equal
                if (UserInformation != null && UserInformation.User_Name == DevUser)
                {
                    // do a prompt
                    MessageBoxResult dresult = MessageBox.Show("Would you like to switch to Developer Mode?", "Developer Mode", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (dresult == MessageBoxResult.Yes)
                    {
                        DevMode = true;
                        DevTextBoxesStack.Visibility = Visibility.Visible;
                        ToggleDevTools(true);
                    }
                    else
                    {
                        DevMode = false;
                        DevTextBoxesStack.Visibility = Visibility.Hidden;
                        ToggleDevTools(false);
                    }
                }

                // not null and not equal
                else if (UserInformation != null)
                {
                    // This will be ALL users INCLUDING reps
                    DevMode = false;
                    // The two update combo boxes start at index 0 when the local DWG library
                    // folder exists and at index 1 when it does not.
                    if (Directory.Exists(_DWGLibraryDirectory))
                    {
                        UpdateDWGCb.SelectedIndex = 0;
                        UpdateMAXCb.SelectedIndex = 0;
                    }
                    else
                    {
                        UpdateDWGCb.SelectedIndex = 1;
                        UpdateMAXCb.SelectedIndex = 1;
                    }
                    
                    DevTextBoxesStack.Visibility = Visibility.Hidden;
                    ToggleDevTools(false);
                }

                // null
                else
                {
                    // failed product key - kill app
                    DevMode = false;
                    UpdateDWGCb.SelectedIndex = 1;
                    DevTextBoxesStack.Visibility = Visibility.Hidden;
                    ToggleDevTools(false);

                    System.Windows.MessageBox.Show("There was a problem with your PlayDesigner registration. This program will shut down.", "Registration Error", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    KillApp();
                }

                // Set application UI paths
                if (UserInformation.UserType.ToUpper() == "INTERNAL")
                {
                    this.Width = 1360;
                    this.Height = 805;

                    _SupportPath = PlayDesignerConfigSettings.SupportPathInternal;
                    // Library and template folders are built by plain concatenation onto the
                    // internal support path, so support path X\ gives X\LIBRARY\ and X\Templates\.
                    // The setting therefore needs its trailing backslash.
                    _LibraryPath = $"{PlayDesignerConfigSettings.SupportPathInternal}LIBRARY\\";
                    _TemplatePath = $"{PlayDesignerConfigSettings.SupportPathInternal}Templates\\";
                    _supportpathlocation = "Design";

                    CheckLocalFilesBtn.Visibility = Visibility.Visible;
                    CheckDevLibraryBtn.Visibility = Visibility.Hidden;
                    CheckInternalFilesBtn.Visibility = Visibility.Visible;
                }
                else if (UserInformation.UserType.ToUpper() == "ADMINISTRATOR" || UserInformation.UserType.ToUpper() == "DEVELOPER")
                {
                    // extra admin buttons
                    this.Width = 1390;
                    // The window gets a fixed width, but the scroller and header grow by 30 from
                    // their current widths.
                    LibraryStatusScroller.Width += 30;
                    LibraryHeaderStack.Width += 30;
                    this.Height = 805;

                    _SupportPath = PlayDesignerConfigSettings.SupportPathIT;
                    _LibraryPath = PlayDesignerConfigSettings.LibraryPathIT;
                    _TemplatePath = $"{PlayDesignerConfigSettings.SupportPathIT}" + $"Templates\\";
                    _supportpathlocation = "IT";

                    CheckLocalFilesBtn.Visibility = Visibility.Visible;
                    CheckDevLibraryBtn.Visibility = Visibility.Visible;
                    CheckInternalFilesBtn.Visibility = Visibility.Visible;
                }
                else if (UserInformation.UserType.ToUpper() == "REP")
                {
                    // Rep paths are built under the local application data folder and the app
                    // name, and are written back into the config settings object. Later reads of
                    // SupportPathReps and LibraryPathReps from that object get these folders.
                    string localappdatafolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    PlayDesignerConfigSettings.SupportPathReps = $"{localappdatafolder}\\{this._appName}\\SUPPORT\\";
                    PlayDesignerConfigSettings.LibraryPathReps = $"{localappdatafolder}\\{this._appName}\\SUPPORT\\LIBRARY\\";

                    _SupportPath = PlayDesignerConfigSettings.SupportPathReps;
                    _LibraryPath = PlayDesignerConfigSettings.LibraryPathReps;
                    _TemplatePath = _SupportPath + $"TEMPLATES\\";
                    _supportpathlocation = "Local";

                    CheckLocalFilesBtn.Visibility = Visibility.Visible;

                    // This runs before the first XML file is checked below, so a missing or
                    // outdated rep copy can be downloaded before it is loaded.
                    DownloadXMLFilesAsNeeded(XMLPath);

                    // DevMode is true here when the DevUser account chose Yes above. In that case
                    // a rep account gets the larger layout and the dev library and internal file
                    // buttons.
                    if (DevMode == false)
                    {
                        this.Width = 1270;
                        LibraryStatusScroller.Width += 65;
                        LibraryHeaderStack.Width += 65;
                        this.Height = 700;

                        CheckDevLibraryBtn.Visibility = Visibility.Hidden;
                        CheckInternalFilesBtn.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.Width = 1367;
                        LibraryStatusScroller.Width += 30;
                        LibraryHeaderStack.Width += 30;
                        this.Height = 805;

                        CheckDevLibraryBtn.Visibility = Visibility.Visible;
                        CheckInternalFilesBtn.Visibility = Visibility.Visible;
                    }
                }

                // check file
                if (File.Exists(_SupportPath + XMLFilenames.First().Value))
                {
                    // Fills the ComponentDataDictionary singleton from the
                    // PlayDesigner.Data_Structures namespace, not the class of the same name in
                    // LibraryManager.DataStructures.
                    PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ReadComponentDataXML(_SupportPath + XMLFilenames.First().Value);
                }
                else
                {
                    System.Windows.MessageBox.Show($"Cannot find ComponentData.xml. The {_SolutionName} will now close.", $"{_SolutionName} Error", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    KillApp();
                }
            }
            catch (Exception exSec)
            {
                // Exceptions from the user lookup, the path setup, the downloads and the XML load
                // all end here with the same shutdown.
                System.Windows.MessageBox.Show($"{exSec.Message}\n\n The {_SolutionName} will now close.", $"{_SolutionName} Error", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                KillApp();
            }
        }

        private void InitializeUserInformation()
        {
            // Credentials are read for drive C. The new profile holds only hardware fields and is
            // the input to the user lookup.
            HardwareCredentials hardwarecredentials = Security.Hardware.GetPlayDesignerCredentials("C");
            UserInformation = new PlayDesignerUserExt
            {
                HardwareID = hardwarecredentials.HardwareID,
                CPU_ID = hardwarecredentials.CPUID,
                HDD_Name = hardwarecredentials.HDD_Name,
                HDD_Serial = hardwarecredentials.HDD_Serial,
                BIOS_SM = hardwarecredentials.BIOS_SM,
                BIOS_Serial = hardwarecredentials.HDD_Serial,
                BIOS_Caption = hardwarecredentials.BIOS_Caption,
                BIOS_Maker = hardwarecredentials.BIOS_Maker
            };
        }

        /// <summary>
        /// Shows or hides the same nine controls together: two family-folder checks, the remote
        /// directory reader, two zip builders, the DWG installer and three separators. Hidden keeps
        /// their layout space, unlike Collapsed.
        /// </summary>
        private void ToggleDevTools(bool showtools)
        {
            if (showtools)
            {
                CheckFamilyFolder.Visibility = Visibility.Visible;
                CheckAllFamilyFolders.Visibility = Visibility.Visible;
                DevToolsSep1.Visibility = Visibility.Visible;

                ReadRemoteDir.Visibility = Visibility.Visible;
                DevToolsSep2.Visibility = Visibility.Visible;

                CreateFamilyZip.Visibility = Visibility.Visible;
                CreateAllFamilyZips.Visibility = Visibility.Visible;
                DevToolsSep3.Visibility = Visibility.Visible;

                InstallDWGLibrary.Visibility = Visibility.Visible;
            }
            else
            {
                CheckFamilyFolder.Visibility = Visibility.Hidden;
                CheckAllFamilyFolders.Visibility = Visibility.Hidden;
                DevToolsSep1.Visibility = Visibility.Hidden;
                ReadRemoteDir.Visibility = Visibility.Hidden;

                DevToolsSep2.Visibility = Visibility.Hidden;
                CreateFamilyZip.Visibility = Visibility.Hidden;
                CreateAllFamilyZips.Visibility = Visibility.Hidden;
                DevToolsSep3.Visibility = Visibility.Hidden;

                InstallDWGLibrary.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The last line of the file is a check block. It is decrypted with a salt that is itself
        /// decrypted from a stored constant, and the result is the password for every other line.
        /// Each line is decrypted and joined with newline characters into the XML text, which is
        /// then parsed. If the path is null, empty or not an existing file, no text is built and
        /// XDocument.Parse throws.
        /// </summary>
        private static XDocument DecryptXML(string FilePath)
        {
            string text = string.Empty;
            if (FilePath != null && FilePath != string.Empty && File.Exists(FilePath))
            {
                FileInfo fi = new FileInfo(FilePath);
                string name = fi.Name;
                List<string> decrypted = new List<string>();
                List<string> filelines = new List<string>();
                filelines = File.ReadAllLines(FilePath).ToList();
                string verblock = filelines.Last();

                string salt = Crypto.Decrypt("PHJiVxJO6h8WHfnvEQeeLg==", new PlayDesignerConfig().Salt);
                string pw = Crypto.Decrypt(verblock, salt);
                string key = Security.Crypto.Decrypt(verblock, salt);
                if (key == pw)
                {
                    // Remove deletes the first line equal to the check block, so if an earlier
                    // line has the same text, that line is removed and the check block is
                    // decrypted as data.
                    filelines.Remove(verblock);
                    foreach(string line in filelines)
                    {
                        string encline = Crypto.Decrypt(line, pw);
                        decrypted.Add(encline);
                        text += $"{encline}\n";
                    };

                }
            }
            return XDocument.Parse(text);
        }

        /// <summary>
        /// Looks for the version in three places, in order: the first attribute of a Library child
        /// of the root, then the text of a Version child, then the root's own first attribute. For
        /// example, &lt;RevisionNotes&gt;&lt;Library Version="7"/&gt;&lt;/RevisionNotes&gt; gives
        /// 7, which is the shape SaveRevisionNotesXML writes. A missing file gives ---, and so does
        /// a parse error or a chosen element without attributes, through the catch.
        /// </summary>
        public static string GetXMLVersion(string fileName)
        {
            string version = "---";
            if (File.Exists(fileName))
            {
                try
                {
                    XDocument doc = XDocument.Load(fileName);
                    if (doc != null && doc.Root.Element("Library") != null)
                    {
                        version = doc.Root.Element("Library").FirstAttribute.Value;
                    }
                    else if (doc != null && doc.Root.Element("Version") != null)
                    {
                        version = doc.Root.Element("Version").Value;
                    }
                    else if (doc != null)
                    {
                        string value = doc.Root.FirstAttribute.Value;
                        version = value;
                    }
                    else
                    {
                        version = "---";
                    }
                }

                // need to alleviate a possibly corrupted RevisionNotes.xml
                catch { version = "---"; }
            }
            return version;
        }

        /// <summary>
        /// Any local copy is deleted before the transfer, so after a failed download the old file
        /// is gone and the next check treats it as missing. The file is fetched from the remote
        /// root folder on port 22 with the XML account credentials and a host decrypted from the
        /// settings.
        /// </summary>
        private bool DownloadXML(string filename, string destination)
        {
            string username = _PlayDesignerConfigSettings.XML_SFTP_Username;
            string password = _PlayDesignerConfigSettings.XML_SFTP_Password;
            string host = Crypto.Decrypt(_PlayDesignerConfigSettings.SFTP_Host, new PlayDesignerConfig().Salt);
            File.Delete(destination + filename);
            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(host, 22, username, password, filename, "/", destination);
            return success;
        }

        /// <summary>
        /// The SFTP branch uses the library account and returns the transfer's own result, with
        /// nothing awaited. The S3 branch returns true once the awaited download completes, and an
        /// exception from it reaches the caller. Any other server type returns false.
        /// </summary>
        private async Task<bool> DownloadLibraryComponent(string filename, string remotepath, string destination, PlayDesigner.Data_Structures.ServerType servertype)
        {
            if (servertype == PlayDesigner.Data_Structures.ServerType.SFTP)
            {
                string username = _PlayDesignerConfigSettings.LIBRARY_SFTP_Username;
                string password = _PlayDesignerConfigSettings.LIBRARY_SFTP_Password;
                string host = Crypto.Decrypt(_PlayDesignerConfigSettings.SFTP_Host, new PlayDesignerConfig().Salt);
                bool success = Utilities.SFTPTransfer.SFTPDownloadFile(host, 22, username, password, filename, remotepath, destination);
                return success;
            }
            else if (servertype == PlayDesigner.Data_Structures.ServerType.S3)
            {
                AWSConnection access = new AWSConnection
                {
                    BucketName = "playdesignervault",
                    Region = RegionEndpoint.USEast1
                };

                // The leading character of remotepath is dropped to form the key prefix. For
                // example, /Library/Swings/ and file a.zip give the object key
                // Library/Swings/a.zip. An empty remotepath makes Substring throw.
                string itemplatepath = remotepath.Substring(1, remotepath.Length - 1);
                string flist = itemplatepath + filename;
                AmazonS3Client s3Client = new AmazonS3Client(access.Credentials, access.Region);

                await AWS.S3DownloadFileAsync(s3Client, access.BucketName, flist, destination + filename);

                return true;
            }
            else
            {
                return false;
            }
        }

        public PlayDesigner.Data_Structures.VersionType GetXMLFileVersions()
        {
            // DEVELOPER is not accepted here, although GetSupportPath treats it like
            // ADMINISTRATOR; a REP type counts only for the DevUser account.
            bool isDev = UserInformation.UserType.ToUpper() == "ADMINISTRATOR" ||
                ((UserInformation.UserType.ToUpper() == "REP" && UserInformation.User_Name == DevUser));
            if (!isDev) return null;

            string internalSupport = GetSupportPath("Internal");
            // GetSupportPath upper-cases its argument, so Administrator selects the IT support
            // path and Internal the internal one.
            string itSupport = GetSupportPath("Administrator");

            PlayDesigner.Data_Structures.VersionType xmlfileVersions = new PlayDesigner.Data_Structures.VersionType();

            foreach (KeyValuePair<string, string> xmlData in XMLFilenames)
            {
                if (File.Exists(internalSupport + xmlData.Value) == false)
                {
                    System.Windows.MessageBox.Show($"{internalSupport + xmlData.Value} not found.");
                }
                if (File.Exists(itSupport + xmlData.Value) == false)
                {
                    System.Windows.MessageBox.Show($"{itSupport + xmlData.Value} not found.");
                }
                // Returns null at the first file missing from either folder, after a message for
                // each missing copy of that file; files later in XMLFilenames are not read.
                if (!File.Exists(internalSupport + xmlData.Value) || !File.Exists(itSupport + xmlData.Value))
                    return null;

                // File names not listed in the switch, such as CustomColorSchemes.xml, leave no
                // version in the result.
                switch (xmlData.Value)
                {
                    case "ComponentData.xml":
                        string ComponentDataInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.ComponentDataInternalVersion = ComponentDataInternalVersion;

                        string ComponentDataITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.ComponentDataITVersion = ComponentDataITVersion;

                        break;
                    case "FillerData.xml":
                        string FillerDataInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.FillerDataInternalVersion = FillerDataInternalVersion;

                        string FillerDataITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.FillerDataITVersion = FillerDataITVersion;

                        break;
                    case "ColorData.xml":
                        string ColorDataInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.ColorDataInternalVersion = ColorDataInternalVersion;

                        string ColorDataITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.ColorDataITVersion = ColorDataITVersion;

                        break;
                    case "MateTypeRules.xml":
                        string MateTypeRulesInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.MateTypeRulesInternalVersion = MateTypeRulesInternalVersion;

                        string MateTypeRulesITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.MateTypeRulesITVersion = MateTypeRulesITVersion;

                        break;
                    case "ReplacementLog.xml":
                        string ReplacementLogInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.ReplacementLogInternalVersion = ReplacementLogInternalVersion;

                        string ReplacementLogITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.ReplacementLogITVersion = ReplacementLogITVersion;

                        break;
                    // RevisionNotes stores its internal version in RevisionNotesVersion, not in a
                    // property ending in InternalVersion like the other files.
                    case "RevisionNotes.xml":
                        string revisionNotesInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.RevisionNotesVersion = revisionNotesInternalVersion;

                        string revisionNotesITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.RevisionNotesITVersion = revisionNotesITVersion;

                        break;
                    case "RotoData.xml":
                        string rotoDataInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.RotoDataInternalVersion = rotoDataInternalVersion;

                        string rotoDataITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.RotoDataITVersion = rotoDataITVersion;

                        break;
                    case "AXData.xml":
                        string axDataInternalVersion = GetXMLVersion(internalSupport + xmlData.Value);
                        xmlfileVersions.AXDataInternalVersion = axDataInternalVersion;

                        string axDataITVersion = GetXMLVersion(itSupport + xmlData.Value);
                        xmlfileVersions.AXDataITVersion = axDataITVersion;

                        break;
                }
            }
            return xmlfileVersions;
        }

        /// <summary>
        /// Runs only for REP users whose support URL does not contain the host text in the check.
        /// For each file in XMLFilenames, a missing local copy is downloaded, and an existing copy
        /// is downloaded again when its version differs from the expected version in
        /// PlayDesignerVersion. SupportURL is used only for that check and the failure text; files
        /// come through DownloadXML. Each successful replacement beeps, and all failures are shown
        /// together in one message at the end.
        /// </summary>
        private void DownloadXMLFilesAsNeeded(string SupportURL)
        {
            if (UserInformation.UserType.ToUpper() == "REP" && SupportURL.ToUpper().IndexOf("SUPPORTHOST.EXAMPLE") == -1)
            {
                string supportfolder = GetSupportPath(UserInformation.UserType);
                string downloadfailed = string.Empty;
                foreach (KeyValuePair<string, string> xmlData in XMLFilenames)
                {
                    if (!File.Exists(supportfolder + xmlData.Value))
                    {
                        string url = SupportURL + xmlData.Value;
                        bool downloaded = DownloadXML(xmlData.Value, supportfolder);
                        if (!downloaded) downloadfailed += $"{url}\n";
                    }
                    else if (File.Exists(supportfolder + xmlData.Value))
                    {
                        switch (xmlData.Value)
                        {
                            case "ComponentData.xml":
                                string componentDataRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string componentDataITVersion = PlayDesignerVersion.ComponentDataVersion;
                                // Any difference counts as outdated, not only an older version.
                                // For example, a local 12 against an expected 11 still downloads,
                                // and a local file that gives --- differs from any expected
                                // version other than ---.
                                if (componentDataRepVersion != componentDataITVersion)
                                {
                                    bool componentdataupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!componentdataupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "FillerData.xml":
                                string fillerDataRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string fillerDataITVersion = PlayDesignerVersion.FillerDataVersion;
                                if (fillerDataRepVersion != fillerDataITVersion)
                                {
                                    bool fillerdataupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!fillerdataupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "ColorData.xml":
                                string colorDataRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string colorDataITVersion = PlayDesignerVersion.ColorDataVersion;
                                if (colorDataRepVersion != colorDataITVersion)
                                {
                                    bool colordataupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!colordataupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            // An existing CustomColorSchemes.xml is kept whatever its content;
                            // only a missing copy is fetched, by the first branch above.
                            case "CustomColorSchemes.xml":
                                if (!File.Exists(supportfolder + xmlData.Value))
                                {
                                    bool colordataupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!colordataupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "MateTypeRules.xml":
                                string mateTypeRulesRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string mateTypeRulesITVersion = PlayDesignerVersion.MateTypeRulesVersion;
                                if (mateTypeRulesRepVersion != mateTypeRulesITVersion)
                                {
                                    bool matetypeupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!matetypeupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "ReplacementLog.xml":
                                string replacementLogRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string replacementLogITVersion = PlayDesignerVersion.ReplacementLogVersion;
                                if (replacementLogRepVersion != replacementLogITVersion)
                                {
                                    bool replacementlogupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!replacementlogupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "RevisionNotes.xml":
                                string revisionNotesRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string revisionNotesITVersion = PlayDesignerVersion.RevisionNotesVersion;
                                if (revisionNotesRepVersion != revisionNotesITVersion)
                                {
                                    bool revisionnotesupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!revisionnotesupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "RotoData.xml":
                                string rotoDataRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string rotoDataITVersion = PlayDesignerVersion.RotoDataVersion;

                                // added here in case it's not set while debugging and the
                                // rotodata.xml file doesn't exist
                                if (rotoDataITVersion != string.Empty &&
                                    rotoDataRepVersion != rotoDataITVersion)
                                {
                                    bool rotodataupdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!rotodataupdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;
                            case "AXData.xml":
                                string axDataRepVersion = GetXMLVersion(supportfolder + xmlData.Value);
                                string axDataITVersion = PlayDesignerVersion.AXDataVersion;

                                // added here in case it's not set while debugging and the
                                // axdata.xml file doesn't exist
                                if (axDataITVersion != string.Empty &&
                                    axDataRepVersion != axDataITVersion)
                                {
                                    bool axDataUpdated = DownloadXML(xmlData.Value, supportfolder);
                                    if (!axDataUpdated) downloadfailed += $"{xmlData.Value}\n";
                                    else Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                }
                                break;

                        }
                    }
                }
                // The message has one line per failure: the full URL for a missing file, or only
                // the file name for a failed update.
                if (downloadfailed != string.Empty)
                {
                    System.Windows.MessageBox.Show(downloadfailed, "Download Error", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// SOLD maps to the internal path like INTERNAL, and DEVELOPER to the IT path like
        /// ADMINISTRATOR. Any other type returns an empty string, so callers that append a file
        /// name get the bare file name. A null userType throws when ToUpper is called.
        /// </summary>
        private string GetSupportPath(string userType)
        {
            string supportpath = string.Empty;

            switch (userType.ToUpper())
            {
                case "DEVELOPER":
                case "ADMINISTRATOR":
                    supportpath = _PlayDesignerConfigSettings.SupportPathIT;
                    break;
                case "INTERNAL":
                case "SOLD":
                    supportpath = _PlayDesignerConfigSettings.SupportPathInternal;
                    break;
                case "REP":
                    supportpath = _PlayDesignerConfigSettings.SupportPathReps;
                    break;
            }
            return supportpath;
        }

        /// <summary>
        /// Rebuilds the whole file from memory on each call. The root is RevisionNotes with a
        /// Library element whose Version attribute is _RevisionNotesVersion. ComponentChanges
        /// follows, built from GlobalRevisionNotes, and then ColorChanges with PrefixChanges and
        /// MeshChanges from _ColorChangesData. Each note becomes a Note element with Revision, Date
        /// and Priority attributes and its text as content. Any exception is shown in a message box
        /// and not rethrown.
        /// </summary>
        public void SaveRevisionNotesXML(string filepath)
        {
            try
            {
                XDocument doc = new XDocument(new XElement("RevisionNotes"));
                XElement proghead = new XElement("Library", new XAttribute("Version", _RevisionNotesVersion));

                doc.Root.Add(proghead);

                XElement componentchangeshead = new XElement("ComponentChanges");

                // component notes
                foreach (ComponentChangesData component in GlobalRevisionNotes.Values)
                {
                    // Components whose file name is the empty string are left out of the file.
                    if (component.FileName == string.Empty) continue;

                    XElement componentElem = new XElement("Component", new XAttribute("FileName", component.FileName));
                    // Notes come from the component's own ComponentNotesDictionary entry under its
                    // file name and are sorted by Revision. A component without that key throws
                    // KeyNotFoundException and stops the whole save in the catch.
                    var componentItems = component.ComponentNotesDictionary[component.FileName].Values.OrderBy(item => item.Revision);
                    foreach (RevisionNote note in componentItems)
                    {
                        XElement noteElem = new XElement(
                            "Note",
                            new XAttribute("Revision", note.Revision),
                            new XAttribute("Date", note.Date),
                            new XAttribute("Priority", note.Priority));
                        noteElem.Value = note.Note;
                        componentElem.Add(noteElem);
                    }

                    componentchangeshead.Add(componentElem);
                }
                doc.Root.Add(componentchangeshead);


                XElement colorchangeshead = new XElement("ColorChanges");
                XElement prefixchangeshead = new XElement("PrefixChanges");

                // prefix notes
                foreach (PrefixNotes notes in _ColorChangesData.PrefixChangesDictionary.Values)
                {
                    // Prefix notes are written in list order, unsorted, unlike component and mesh
                    // notes, and a prefix with no notes still gets an empty Prefix element.
                    XElement prefElem = new XElement("Prefix", new XAttribute("Value", notes.Prefix));
                    foreach (RevisionNote note in notes.PrefixNotesList)
                    {
                        XElement noteElem = new XElement(
                            "Note",
                            new XAttribute("Revision", note.Revision),
                            new XAttribute("Date", note.Date),
                            new XAttribute("Priority", note.Priority));
                        noteElem.Value = note.Note;
                        prefElem.Add(noteElem);
                    }

                    prefixchangeshead.Add(prefElem);
                }
                colorchangeshead.Add(prefixchangeshead);

                XElement meshchangeshead = new XElement("MeshChanges");

                // mesh notes
                foreach (MeshNotes component in _ColorChangesData.MeshChangesDictionary.Values)
                {
                    if (component.FileName == string.Empty) continue;

                    XElement componentElem = new XElement("Component", new XAttribute("FileName", component.FileName));

                    // Mesh notes are sorted by Revision, and a component with no notes is written
                    // as an empty Component element.
                    var componentItems = component.MeshNotesDictionary.Values.OrderBy(item => item.Revision);
                    foreach (RevisionNote note in componentItems)
                    {
                        XElement noteElem = new XElement(
                            "Note",
                            new XAttribute("Revision", note.Revision),
                            new XAttribute("Date", note.Date),
                            new XAttribute("Priority", note.Priority));
                        noteElem.Value = note.Note;
                        componentElem.Add(noteElem);
                    }

                    meshchangeshead.Add(componentElem);
                }
                colorchangeshead.Add(meshchangeshead);
                
                doc.Root.Add(colorchangeshead);

                // Save replaces any existing file at filepath, and nothing is written when an
                // earlier step has thrown.
                doc.Save(filepath);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error writing to RevisionNotes_Test.xml.\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Maps the chosen label to a library path: IT to LibraryPathIT, Design to
        /// LibraryPathInternal and Local to LibraryPathReps. These are the same labels
        /// InitializeSecurityCheck stores in _supportpathlocation. Any other choice does nothing,
        /// and the rebuild always asks for confirmation.
        /// </summary>
        private void RebuildFamilyFoldersByLocation()
        {
            MultipleChoiceWindow multiple = new MultipleChoiceWindow("Re-build Family Folders", "Pick a location to update:", 300,
                new List<string>
                {
                    "IT",
                    "Design",
                    "Local"
                }
            );
            multiple.ShowDialog();
            switch (multiple.Choice)
            {
                case "IT":
                    // it library path
                    RebuildFamilyFolders(PlayDesignerConfigSettings.LibraryPathIT, true);
                    break;
                case "Design":
                    // internal library path
                    RebuildFamilyFolders(PlayDesignerConfigSettings.LibraryPathInternal, true);
                    break;
                case "Local":
                    // local library path
                    RebuildFamilyFolders(PlayDesignerConfigSettings.LibraryPathReps, true);
                    break;
            }
        }

        /// <summary>
        /// Family names come from the component data singleton, so that data must be loaded first
        /// or no folders are checked. Each folder path is libraryPath plus the family name with no
        /// separator, so libraryPath needs a trailing backslash. With confirm, the missing names
        /// are listed and created only on Yes; without it they are created at once.
        /// </summary>
        private void RebuildFamilyFolders(string libraryPath, bool confirm)
        {
            List<string> familyNames = PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.PopulateFamilyNames();
            List<string> missingFolders = new List<string>();
            string missingList = string.Empty;

            foreach (string family in familyNames)
            {
                if (!Directory.Exists(libraryPath + family))
                {
                    missingFolders.Add(family);
                    missingList += $"{family}";
                    // Missing names are separated by newlines. For example, with families A, B and
                    // C where only A and B are missing, the list is A, newline, B, newline,
                    // because B is not the last family.
                    if (family != familyNames.Last())
                    {
                        missingList += $"\n";
                    }
                }
            }

            if (missingFolders.Count > 0)
            {
                if (confirm)
                {
                    ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox(missingList, "Missing Family Folders", "Create these missing folders?", 300, 150, MessageBoxButton.YesNo);
                    scrollerMsgBox.ShowDialog();
                    if (scrollerMsgBox.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        // Existence is checked again before each CreateDirectory, and
                        // CreateDirectory also succeeds for a folder that already exists.
                        foreach (string family in familyNames)
                        {
                            if (!Directory.Exists(libraryPath + family))
                            {
                                Directory.CreateDirectory(libraryPath + family);
                            }
                        }
                    }
                }
                else
                {
                    foreach (string family in familyNames)
                    {
                        if (!Directory.Exists(libraryPath + family))
                        {
                            Directory.CreateDirectory(libraryPath + family);
                        }
                    }
                }
            }
            else if (confirm)
            {
                // This message appears only when confirm is set; without it, a complete library
                // produces no output.
                System.Windows.MessageBox.Show("Your library is complete and does not need additional family folders.", "No Changes needed");
            }
        }

        #endregion
    }
}
