using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Security;
using System.Security.Cryptography;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;
using SQLAccess;
using GraphicsHelper;
using PlayDesignerData;
using StringHelper;
using System.Security.Principal;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using Ionic.Zip;
using LibraryManager.Utilities;
using Security;
using Renci.SshNet;
using LibraryManager.DataStructures;
using System.Windows.Media.Effects;
using Amazon.S3.Model;
using Amazon.Runtime.Internal.Transform;
using Renci.SshNet.Sftp;
using System.Reflection;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly string _SolutionName = "Library Manager";
        private readonly string _appName = "PlayDesigner";
        private readonly string _alpha = "";
        /// <summary>
        /// Both values are decrypted with the shared salt once, when the window is constructed.
        /// </summary>
        private readonly string DLU = Crypto.Decrypt("JypEBpxkaHGGSAxZc5imUgizRAasllzZBQIdP6wsyM0=", Utilities.SQL.salt);
        private readonly string DLP = Crypto.Decrypt("fhgLsQ6x2Et3wtAwWaBSFWijQT8vsykOFSI4bSd6qbw=", Utilities.SQL.salt);

        private string _XML_SFTP_Username = Crypto.Decrypt("3I+9D2QBH5KZgRCCH/IICw==", Utilities.SQL.salt);

        private string _XML_SFTP_Password = Crypto.Decrypt("eEgSVr/NoIHpX0DCU11clTb9/ddLn1ZXO423NC9sDfj=", Utilities.SQL.salt);

        public string XML_SFTP_Username { get => _XML_SFTP_Username; set => _XML_SFTP_Username = value; }
        public string XML_SFTP_Password { get => _XML_SFTP_Password; set => _XML_SFTP_Password = value; }

        public string DWGMode { get => _DWGMode; set => _DWGMode = value; }
        private bool _ShowAllLineItems = false;
        public bool ShowAllLineItems { get => _ShowAllLineItems; set => _ShowAllLineItems = value; }
        private bool _DevMode = false;
        public bool DevMode { get => _DevMode; set => _DevMode = value; }

        private Dictionary<string, PlayDesignerUserExt> _PlayDesignerUsers;

        public string ApplicationDataPath { get => ApplicationDataLocalPath; }
        public string SupportPath { get => _SupportPath; set => _SupportPath = value; }

        public VersionType PlayDesignerVersion { get => _PlayDesignerVersion; set => _PlayDesignerVersion = value; }

        public PlayDesignerConfig PlayDesignerConfigSettings { get => _PlayDesignerConfigSettings; set => _PlayDesignerConfigSettings = value; }

        public Dictionary<string, PlayDesignerUserExt> PlayDesignerUsers { get => _PlayDesignerUsers; set => _PlayDesignerUsers = value; }
        public PlayDesignerUserExt UserInformation { get => _UserInformation; set => _UserInformation = value; }
        public string TrueUserType { get => _TrueUserType; set => _TrueUserType = value; }
        public string UserTypeOverride { get => _UserTypeOverride; set => _UserTypeOverride = value; }
        public string Internal_SupportPath { get => _Internal_SupportPath; set => _Internal_SupportPath = value; }
        public string Dev_SupportPath { get => _Dev_SupportPath; set => _Dev_SupportPath = value; }
        public static string Internal_LibraryPath { get => _Internal_LibraryPath; set => _Internal_LibraryPath = value; }
        public static string Dev_LibraryPath { get => _Dev_LibraryPath; set => _Dev_LibraryPath = value; }
        public ProgressBar InstallProgressbar { get => _InstallProgressBar; set => _InstallProgressBar = value; }
        public Label InstallProgressBarLabel { get => _InstallProgressBarLbl; set => _InstallProgressBarLbl = value; }
        public CheckBox LibCheckBox { get => _LibCb; set => _LibCb = value; }
        public CheckBox TemCheckBox { get => _TemCb; set => _TemCb = value; }
        public CheckBox ImgCheckBox { get => _ImgCb; set => _ImgCb = value; }
        public Dictionary<string, PlayDesigner.Data_Structures.UserType> DataCache { get => _DataCache; set => _DataCache = value; }
        public ColorChangesData ColorChanges_Data { get => _ColorChangesData; set => _ColorChangesData = value; }        
        public string PD_AppDataTable { get => _PD_AppDataTable; set => _PD_AppDataTable = value; }
        public string DevUser { get => _DevUser; set => _DevUser = value; }

        Dictionary<string, LibraryFiles> LocalLibrary = new Dictionary<string, LibraryFiles>();

        Dictionary<string, string> _LocalComponents = new Dictionary<string, string>();
        Dictionary<string, string> _LocalComponentFiles = new Dictionary<string, string>();
        Dictionary<string, LibraryFiles> _ComponentFilesWithAttachments = new Dictionary<string, LibraryFiles>();

        Dictionary<string, string> _RemoteComponents = new Dictionary<string, string>();
        Dictionary<string, FileType> _LibraryFilesNeeded = new Dictionary<string, FileType>();

        /// <summary>
        /// Maps each support data key to its file name. Code that looks up these files by key
        /// depends on the keys staying unchanged.
        /// </summary>
        public Dictionary<string, string> XMLFilenames = new Dictionary<string, string>()
        {
            { "ComponentData", "ComponentData.xml" },
            { "FillerData", "FillerData.xml" },
            { "ColorData", "ColorData.xml" },
            { "MateTypeRules", "MateTypeRules.xml" },
            { "ReplacementLog", "ReplacementLog.xml" },
            { "RevisionNotes", "RevisionNotes.xml" },
            { "RotoData", "RotoData.xml" },
            { "AXData", "AXData.xml" }
        };
        /// <summary>
        /// Starts as the rep path. The comment says it will change for internal users.
        /// </summary>
        string _SupportPath = _PlayDesignerConfigSettings.SupportPathReps;    // This will change based on Internal or Rep status

        string _LibraryPath = _PlayDesignerConfigSettings.LibraryPathReps;    // This will change based on Internal or Rep status

        private string _TemplatePath = _PlayDesignerConfigSettings.SupportPathReps + $@"Templates\";

        private Brush CustomBlue = Brushes.LightSteelBlue;

        VersionType _PlayDesignerVersion = new VersionType();
        List<string> NewComponentCue = new List<string>();
        List<string> UpdatedComponentCue = new List<string>();
        PlayDesignerUserExt _UserInformation = new PlayDesignerUserExt();
        private string _TrueUserType = string.Empty;
        private string _UserTypeOverride = string.Empty;
        bool _CanExport = false;
        bool _DownloadComplete = true;

        private CheckMode _Mode = CheckMode.Test;
        InterfaceType _interfaceType = InterfaceType.Basic;
        ProgressBar _InstallProgressBar = new ProgressBar();
        Label _InstallProgressBarLbl = new Label();

        CheckBox _LibCb = new CheckBox();
        CheckBox _TemCb = new CheckBox();
        CheckBox _ImgCb = new CheckBox();

        Dictionary<string, PlayDesigner.Data_Structures.UserType> _DataCache = new Dictionary<string, PlayDesigner.Data_Structures.UserType>();
        string _supportpathlocation = "IT";

        public Dictionary<string, ReplacementLogData> GlobalReplacementLogXML = new Dictionary<string, ReplacementLogData>();
        public Dictionary<string, ComponentChangesData> GlobalRevisionNotes = new Dictionary<string, ComponentChangesData>();

        private ColorChangesData _ColorChangesData = new ColorChangesData();

        private string _RevisionNotesVersion = string.Empty;
        /// <summary>
        /// The version is read from the executing assembly and later shown in the window title,
        /// followed by _alpha.
        /// </summary>
        string programVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public ExecutableType _ExeType = ExecutableType.Library;

        private string _PD_AppDataTable = Crypto.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", _Salt);
        private string DevUserEnc = "dAvbEkWqwL12CmrhoTE0Rw==";
        private string _DevUser;

        List<string> FamilyNames = new List<string>();


        // set column widths for Local and Remote Components
        private double RowNumWidth = 37;
        /// <summary>
        /// The widths are in device-independent units. The local and remote component headers both
        /// use them, so changing one value changes both views.
        /// </summary>
        private double FilenameWidth = 415;
        private double RevWidth = 35;
        private double CompRevWidth = 45;
        private double FamilyWidth = 180;
        private double Xaml2DWidth = 60;
        private double Xaml3DWidth = 60;
        private double JPGWidth = 50;
        private double CompatWidth = 55;
        private double ACAD2DWidth = 55;
        private double ACAD3DWidth = 55;
        private double MAXWidth = 55;

        private Dictionary<string, Dictionary<string, S3Object>> _S3Dictionary = new Dictionary<string, Dictionary<string, S3Object>>();
        public MainWindow()
        {
            // InitializeComponent must run first, because every named control used below, the menu
            // icons included, is created by it.
            InitializeComponent();
            // Runs before the role checks, so each menu item already has its icon whether it ends
            // up shown, hidden or disabled.
            InitializeMenuIcons();

            // Must be decrypted before the role checks, which compare the logged-in user name
            // against DevUser.
            DevUser = Crypto.Decrypt(DevUserEnc, _Salt);
            // Loads the application record from the table named by _PD_AppDataTable. The internal
            // and IT support paths below are taken from it, so this call has to come first.
            PlayDesignerVersion = SQLAccess.SQL.GetPlayDesignerApplicationData(_PD_AppDataTable);
            Internal_SupportPath = PlayDesignerVersion.Internal_XML_Path;
            Dev_SupportPath = PlayDesignerVersion.IT_XML_Path;
            // The addresses SolutionData snapshots.
            Utilities.Utilities.LibraryURL = OriginPath + @"LIBRARY/DOWNLOAD/";
            Utilities.Utilities.SupportURLReps = XMLPath;
            Utilities.Utilities.SupportURLInternal = Internal_SupportPath;
            Utilities.Utilities.SupportURLIT = Dev_SupportPath;

            //Populate the Application Data Library Path Textbox for Dev use
            string dwgLibraryRoot = ApplicationDataLocalPath + $@"\PlayDesigner\DWGLIBRARY\";
            // The developer text boxes are shown only when the local DWGLIBRARY folder already
            // exists under the application data path. Otherwise the stack is collapsed.
            if (Directory.Exists(dwgLibraryRoot))
            {
                DWGLibraryRootTb.Text = dwgLibraryRoot;
                DevTextBoxesStack.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DevTextBoxesStack.Visibility = System.Windows.Visibility.Collapsed;
            }



            // The role checks below read UserInformation, so the security check has to run before
            // them.
            InitializeSecurityCheck();

            DevButtons.Visibility = System.Windows.Visibility.Hidden;
            _interfaceType = InterfaceType.Local;


            // The window always opens in Test mode with the local audit view and its headers,
            // whatever the user's role.
            SwitchMode(CheckMode.Test);
            LocalLibraryAuditStack.Visibility = System.Windows.Visibility.Visible;
            CreateLocalHeaders();
            // Hidden by default. Only the administrator, developer and DevUser branches below turn
            // it back on.
            S3ToolsMenu.Visibility = System.Windows.Visibility.Collapsed;
            // Role names are compared after ToUpper, so case in the stored type does not matter. A
            // user whose name matches DevUser enters this branch whatever their type.
            if ((UserInformation.UserType.ToUpper() == @"ADMINISTRATOR") || (UserInformation.UserType.ToUpper() == @"DEVELOPER") || UserInformation.User_Name == DevUser)
            {
                // Turn on Reports menu Dev Mode
                if (UserInformation.User_Name == DevUser)
                {
                    _supportpathlocation = "Local";

                    CheckDevLibraryBtn.Visibility = System.Windows.Visibility.Visible;

                    CheckInternalFilesBtn.Visibility = System.Windows.Visibility.Visible;

                    // Devs get all reports; new format still in the works
                    ReportsMenu.Visibility = System.Windows.Visibility.Visible;

                    // Devs get access to the S3 Buckets
                    S3ToolsMenu.Visibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    // Administrators and developers other than DevUser keep the "IT" location and
                    // also get the XML publisher command.
                    _supportpathlocation = "IT";

                    CheckDevLibraryBtn.Visibility = System.Windows.Visibility.Visible;

                    CheckInternalFilesBtn.Visibility = System.Windows.Visibility.Visible;

                    // Admins get the Reports and can use the SFTP update feature
                    ReportsMenu.Visibility = System.Windows.Visibility.Visible;
                    XMLPublisherCommand.Visibility = System.Windows.Visibility.Visible;
                    XMLPublisherCommand.IsEnabled = true;

                    S3ToolsMenu.Visibility = System.Windows.Visibility.Visible;
                }

                

            }
            else if ((UserInformation.UserType.ToUpper() == @"SOLD") || (UserInformation.UserType.ToUpper() == @"INTERNAL"))
            {
                // Turn off Reports menu and notifications for Play SOLD and Internal users
                ReportsMenu.Visibility = System.Windows.Visibility.Collapsed;
                XMLPublisherCommand.Visibility = System.Windows.Visibility.Collapsed;
                XMLPublisherCommand.IsEnabled = false;
            }
            else if (UserInformation.UserType.ToUpper() == @"REP")
            {
                // Sold and Internal users never reach this assignment, so their title keeps the
                // default "IT".
                _supportpathlocation = "Local";
                // Turn off Dev Library and Internal Files for Rep users
                CheckDevLibraryBtn.Visibility = System.Windows.Visibility.Collapsed;
                CheckInternalFilesBtn.Visibility = System.Windows.Visibility.Collapsed;

                // Turn off Reports menu and notifications for Revit Reps users except those that have DevMode enabled in INIT.

                if (!DevMode)
                {
                    // If not DevMode, for Rep User, turn off the Reports and Report commmand

                    ReportsMenu.Visibility = System.Windows.Visibility.Collapsed;
                    XMLPublisherCommand.Visibility = System.Windows.Visibility.Collapsed;
                    XMLPublisherCommand.IsEnabled = false;
                }
                else if (DevMode)
                {
                    // if the rep has DevMode turn on View Library, Check Dev Library and Internal XMLs. Change color to convey intent


                    ReportsMenu.Foreground = Brushes.SkyBlue;

                    // With DevMode on, a rep sees these buttons at 0.3 opacity with IsEnabled
                    // false, so they are visible but cannot be used.
                    CheckDevLibraryBtn.Visibility = System.Windows.Visibility.Visible;
                    CheckDevLibraryBtn.Opacity = 0.3;
                    CheckDevLibraryBtn.IsEnabled = false;

                    CheckInternalFilesBtn.Visibility = System.Windows.Visibility.Visible;
                    CheckInternalFilesBtn.Opacity = 0.3;
                    CheckInternalFilesBtn.IsEnabled = false;

                    // This is the only tool a DevMode rep can use. The dark blue, demi-bold text
                    // marks it apart from the dimmed buttons.
                    XMLPublisherCommand.Visibility = System.Windows.Visibility.Visible;
                    XMLPublisherCommand.IsEnabled = true;
                    XMLPublisherCommand.Opacity = 1;
                    XMLPublisherCommand.Foreground = Brushes.DarkBlue;
                    XMLPublisherCommand.FontWeight = FontWeights.DemiBold;
                }
            }




            // Replaces the placeholder controls created in the field initializers with the ones
            // from the XAML. After this, the public properties point at the visible progress bar
            // and label.
            _InstallProgressBar = InstallProgressBar;
            _InstallProgressBarLbl = InstallProgressBarLbl;

            Title = string.Format("Libary Manager {0} ({1})", programVersion + _alpha, _supportpathlocation);

            // FamilyNames must be filled before the combo box loop runs. Families with no current
            // components have already been removed from it.
            ReadFamilyNames();

            foreach (string item in FamilyNames)
            {
                ComboBoxItem cbItem = new ComboBoxItem() { Content = item, };

                FamilyFilterCb.Items.Add(cbItem);
            }

            // "All" is added after every family name, so it is always the last entry in the
            // filter.
            ComboBoxItem myItem = new ComboBoxItem() { Content = "All" };

            FamilyFilterCb.Items.Add(myItem);

            // Sold users cannot update XMVLFiles or access production site on stage
            if ((UserInformation.UserType.ToUpper() == @"INTERNAL") || (UserInformation.UserType.ToUpper() == @"SOLD") || (UserInformation.UserType.ToUpper() == @"ADMINISTRATOR"))
            {
                // Dimmed and made hit-test invisible rather than collapsed. The item stays visible
                // but ignores clicks.
                UpdateXMLFiles.Opacity = 0.3;
                UpdateXMLFiles.IsHitTestVisible = false;
            }
        }
        #region Form
        /// <summary>
        /// Builds the family list for the filter. A family is kept only if at least one component
        /// that is non-null and not marked obsolete belongs to it.
        /// </summary>
        private void ReadFamilyNames()
        {
            FamilyNames = ComponentDataDictionary.Instance.PopulateFamilyNames();    // Retrieves a list of family names as a list<string>

            List<string> FailedFamilyNames = new List<string>();

            foreach (string family in FamilyNames)
            {
                // Obsolete is compared to "Yes" exactly, so any other value, including a different
                // case or null, counts as current.
                IEnumerable<string> query = ComponentDataDictionary.Instance.Values
                                  .Where(component => component != null && component.Family == family && component.Obsolete != "Yes")
                                  .OrderBy(component => component.FileName)
                                  .Select(component => component.FileName);

                List<string> Check = query.Distinct().ToList();

                // Empty families are gathered first and removed afterwards. Removing them inside
                // the foreach would change FamilyNames while it is being enumerated and throw.
                if (Check.Count == 0) FailedFamilyNames.Add(family);

            }

            if (FailedFamilyNames.Count > 0)
            {
                foreach (string f in FailedFamilyNames) { FamilyNames.Remove(f); }
            }
        }
        /// <summary>
        /// Assigns a 20 by 20 image to each menu item. The paths are relative URIs resolved against
        /// the application's own resources.
        /// </summary>
        private void InitializeMenuIcons()
        {
            // Create an instance of the BitmapImage class with the desired image file path
            Uri exclamationUri = new Uri("/Images/Exclamation.png", UriKind.Relative);
            BitmapImage exclamationImgSource = new BitmapImage(exclamationUri);

            // Create an instance of the Image class and set its source
            VersionCommand.Icon = new System.Windows.Controls.Image
            {
                Source = exclamationImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };


            // Create an instance of the BitmapImage class with the desired image file path
            Uri ReportUri = new Uri("/Images/Report.png", UriKind.Relative);
            BitmapImage ReportImgSource = new BitmapImage(ReportUri);

            // Create an instance of the Image class and set its source
            DevPrefixReportCommand.Icon = new System.Windows.Controls.Image
            {
                Source = ReportImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };


            // Create an instance of the BitmapImage class with the desired image file path
            Uri gearGrayUri = new Uri("/Images/Gear_Gray.png", UriKind.Relative);
            // One gray and one blue bitmap are shared by several menu items. Each item still gets
            // its own Image control, because a WPF element can only have one parent.
            Uri gearBlueUri = new Uri("/Images/Gear_Blue.png", UriKind.Relative);

            BitmapImage gearGrayImgSource = new BitmapImage(gearGrayUri);
            BitmapImage gearBlueImgSource = new BitmapImage(gearBlueUri);

            // Create an instance of the Image class and set its source
            CheckDWGLibrary.Icon = new System.Windows.Controls.Image
            {
                Source = gearGrayImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };

            // Create an instance of the Image class and set its source
            XMLPublisherCommand.Icon = new System.Windows.Controls.Image
            {
                Source = gearBlueImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };


            // Create an instance of the Image class and set its source
            CheckS3Vault.Icon = new System.Windows.Controls.Image
            {
                Source = gearBlueImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };

            // Create an instance of the Image class and set its source
            ReadRemoteS3Dir.Icon = new System.Windows.Controls.Image
            {
                Source = gearBlueImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };


            // Create an instance of the Image class and set its source
            UpdateXMLFiles.Icon = new System.Windows.Controls.Image
            {
                Source = gearGrayImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };

            // Create an instance of the Image class and set its source
            RebuildMissingFamilyFolders.Icon = new System.Windows.Controls.Image
            {
                Source = gearGrayImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };

            // Create an instance of the BitmapImage class with the desired image file path
            Uri ExitUri = new Uri("/Images/Exit.png", UriKind.Relative);
            BitmapImage ExitImgSource = new BitmapImage(ExitUri);

            // Create an instance of the Image class and set its source
            ExitCommand.Icon = new System.Windows.Controls.Image
            {
                Source = ExitImgSource,
                Width = 20, // Set the desired width for the icon
                Height = 20, // Set the desired height for the icon
                Stretch = Stretch.UniformToFill
            };
        }
        #endregion
    }
}
