/*
 * Builds the application's main window and runs its whole startup sequence. The constructor loads
 * the config settings. When the internet is reachable, it fetches design-manager and
 * price-increase data from the database, retrying on null until the user gives up. It then loads
 * fall-height pricing, sets the developer user and runs the security check and permissions.
 * Depending on whether an update is needed, it either loads list data, EULA, announcements, quote
 * items, images, custom items and distributor contacts, or starts downloading the update. The many
 * dictionary, list and flag fields hold this loaded data and window state for the rest of the
 * partial class, and custom color schemes are read from XML into the shared ColorManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using Ionic.Zip;
using IWshRuntimeLibrary;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Diagnostics;
using PlayDesignerData.COLOR;
using System.Drawing.Drawing2D;
using PlayDesignerData.XML;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows.Controls.Primitives;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Printing;
using System.Speech.Synthesis;

namespace PlayDesigner
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private string _PlayDesignerName = "PlayDesigner";
        /// <summary>
        /// Folder of the running assembly, worked out once when the window object is created.
        /// </summary>
        private readonly string _applicationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        private readonly string _appVersion = "1.7.4.8.0";


        /// <summary>
        /// Field initializers run before the constructor body, so this copies the server path the
        /// PDU singleton holds at construction time.
        /// </summary>
        private string _SupportPath = PDU.Instance.Rep_ServerPath;
        /// <summary>
        /// This reads the static config in a field initializer, so it takes the value the config
        /// had before the constructor calls LoadPlayDesignerConfig.
        /// </summary>
        private string _LibraryPath = _PlayDesignerConfigSettings.LibraryPathReps;
        private bool _PreventPostMates = false;
        public int DesignTabCount = 3;
        private string _alphaBuild = "K";
        private System.Windows.Media.Brush BackgroundColor = System.Windows.Media.Brushes.White;

        #region Internet Connection Lost
        /// <summary>
        /// Starts false, so no grace period is active until other code sets it.
        /// </summary>
        public bool InternetOfflineGracePeriodActive = false;
        public bool SaveInProgress = false; // Prevent multiple saves.
        #endregion

        private double VPN_TempWidth = 0;
        private double VPN_TempHeight = 0;

        private Dictionary<string, FieldType> _PriceIncreaseInformation = new Dictionary<string, FieldType>();

        private Dictionary<string, PD_Announcement> _Announcements = new Dictionary<string, PD_Announcement>();
        
        private Dictionary<string, List<PD_Announcement_Subdata>> _AnnouncementSubdata = new Dictionary<string, List<PD_Announcement_Subdata>>();

        private Dictionary<string, List<DistributorContact>> _DistributorContacts = new Dictionary<string, List<DistributorContact>>();

        // PlayspaceComponentPricing
        private Dictionary<string, PlayDesignerPricingExt> _CompExtDictionary = new Dictionary<string, PlayDesignerPricingExt>();

        // CustomComponent
        private Dictionary<string, CustomComponentData> _CustomItemDictionary = new Dictionary<string, CustomComponentData>();

        // QuoteItems
        private Dictionary<string, List<ComponentData>> _QuoteItemsDictionary = new Dictionary<string, List<ComponentData>>();
        private Dictionary<string, AXSubCompCorrection> _SubComponentCorrections = new Dictionary<string, AXSubCompCorrection>();
        private Dictionary<string, Dictionary<string, string>> _RotoTubePrefixDictionary = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, PlayDesignerSubAssemblies> _PD_SubAssembliesDictionary = new Dictionary<string, PlayDesignerSubAssemblies>();
        private Dictionary<string, PlayDesignerSubComponents> _PD_SubComponentsDictionary = new Dictionary<string, PlayDesignerSubComponents>();
        private Dictionary<string, string> _LongPrefixes = new Dictionary<string, string>();
        private Dictionary<string, AXPartPrefixCorrection> _PartSpecificPrefixChanges = new Dictionary<string, AXPartPrefixCorrection>();
        private Dictionary<string, List<string>> _SuffixDictionary = new Dictionary<string, List<string>>();
        private Dictionary<string, string> _FilenameSuffixDictionary = new Dictionary<string, string>();

        // PlayspaceNonClimberMaterial
        private Dictionary<string, ColorsType> _HDPE_Layered_Dictionary = new Dictionary<string, ColorsType>();
        private Dictionary<string, ColorsType> _HDPE_Solid_Dictionary = new Dictionary<string, ColorsType>();
        private Dictionary<string, ColorsType> _LDPE_Dictionary = new Dictionary<string, ColorsType>();
        private Dictionary<string, ColorsType> _PlayTuff_Dictionary = new Dictionary<string, ColorsType>();

        // PlayspaceStructurePowderCode
        private Dictionary<string, ColorsType> _Powdercoat_Dictionary = new Dictionary<string, ColorsType>();

        private Dictionary<string, ColorsType> _Shrooms_Dictionary = new Dictionary<string, ColorsType>();
        private Dictionary<string, ColorsType> _Vendor_Dictionary = new Dictionary<string, ColorsType>();

        // ADA Counts
        private Dictionary<string, ADACountsType> _DT_ADA_Counts_Dictionary = new Dictionary<string, ADACountsType>();


        private ADACountsType _SP_ADA_Counts = new ADACountsType();
        private bool _MetricUnits = false;
        private RevisionNotesData _RevisionNotesXML = new RevisionNotesData();
        private VersionType _PlayDesignerVersion = new VersionType();
        private bool _ShowSpecialMarkings = false;
        private bool _ShowPostMarkers = false;
        private bool _ShowMateMarkers = false;
        /// <summary>
        /// Readonly fixes only the dictionary reference, so entries can still be added and removed.
        /// </summary>
        private readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();

        public Dictionary<string, ReplacementLogData> ReplacementLogXML = new Dictionary<string, ReplacementLogData>();
        public Dictionary<string, SwingSubData> SwingSubXML = new Dictionary<string, SwingSubData>();

        private Dictionary<string, ComponentData> _specificEventsList = new Dictionary<string, ComponentData>();
        private Dictionary<string, OutputTabSettings> _OutputSettings = new Dictionary<string, OutputTabSettings>();        
        public Dictionary<string, PlayDesignerPricingExt> _PlayDesignerPricingDictionary = new Dictionary<string, PlayDesignerPricingExt>();

        private List<string> _UpchargePowdercoatings = new List<string>();
        private List<string> _RequiredImageFiles = new List<string>();

        private List<string> _MissingExportItems = new List<string>();
        private List<string> _TaggedItems = new List<string>();

        private List<string> _missingPricesList = new List<string>();
        private List<string> _DoubleClickFilenames = new List<string>();
        private List<string> _DesignTabHeaderList = new List<string>();
        private List<PrintedView3DInformation> _CustomViewTabList = new List<PrintedView3DInformation>();
        private List<PrintedView3DInformation> _PosterViewTabList = new List<PrintedView3DInformation>();
        /// <summary>
        /// Keyed by Guid rather than by tab name, so two elevation tabs with the same header still
        /// get separate entries.
        /// </summary>
        private Dictionary<Guid, ElevationViewInformation> _ElevationTabDictionary = new Dictionary<Guid, ElevationViewInformation>();
        private Dictionary<Guid, ElevationViewInformation> _TempElevationTabDictionary = new Dictionary<Guid, ElevationViewInformation>();

        // Error Log
        private List<MessageClass> _ErrorMessageLog = new List<MessageClass>();
        private List<string> _errorList = new List<string>();

        // Pop-out Windows

        private OutputWindow _outputWindow = null;

        // XChecks

        private List<string> _runtimeLog = new List<string>();

        private List<ListType> _CompOrgList = new List<ListType>();
        private List<ListType> _CompStdList = new List<ListType>();

        // Canvas Dimensions
        private double _CanvasWidth = 10000;
        /// <summary>
        /// Both canvas sides default to 10000, giving a square drawing area until these are
        /// changed.
        /// </summary>
        private double _CanvasHeight = 10000;

        // File States
        private bool _OpeningFile = false;

        // Color
        SolidColorBrush _DesignTab2DBackgroundColor = new SolidColorBrush(Color.FromRgb(235, 235, 235));
        /// <summary>
        /// The 3D tab background is plain white, while the 2D colour (235, 235, 235) is a light
        /// grey that the constructor applies to FrontImageBorder and tabControl.
        /// </summary>
        SolidColorBrush _DesignTab3DBackgroundColor = new SolidColorBrush(Color.FromRgb(255, 255, 255));

        // Submit
        private SubmitDataType _SubmitData = new SubmitDataType();

        // Background

        private BackgroundWorker _backgroundWorker = new BackgroundWorker();

        #region Wait Window
        /// <summary>
        /// Stays null until a wait window is created, so code using it must check for null first.
        /// </summary>
        private PlayDesigner.UI.WaitWindow _WaitWindow = null;
        /// <summary>
        /// Hidden rather than Collapsed, so a bound element keeps its layout space while invisible.
        /// </summary>
        private Visibility _WaitVisibility = Visibility.Hidden;
        #endregion

        private Visibility _AdminCommandsVisibility = Visibility.Collapsed;
        private Visibility _DesignTabOpenVisibility = Visibility.Collapsed;

        private Boolean _NoPricingPerDb = false;

        private string _LastUpdatedDate = string.Empty;

        // KCD Logs
        private string _KCD_WORK_Path = string.Concat(_PM_Appdata_Path, "WORK\\");
        private string _OriginPath = string.Empty;
        /// <summary>
        /// Starts false, and the constructor reads it at the end to choose between loading data and
        /// downloading an update. Only code run before that check can make it true.
        /// </summary>
        private Boolean _UpdateNeeded = false;
        /// <summary>
        /// The constructor sets this to true before each KillApp call, so closing is not blocked at
        /// those points.
        /// </summary>
        private Boolean _CanClose = true;
        private Boolean _UpdateWindowOpen = false;
        private Boolean _UpdateReminder = true;
        private string AltTableName = string.Empty;

        /// <summary>
        /// Starts at the MaxFCLimit value and can be lowered or raised later per instance.
        /// </summary>
        private int _FCLimit = MaxFCLimit;
        private XDocument _KCD_Document = new XDocument();
        private Dictionary<string, Dictionary<string, String>> _GuidMapPerDesignTab = new Dictionary<string, Dictionary<string, string>>();

        private string _filename = String.Empty;

        private Dictionary<string, bool> _HideEnabledTabs = new Dictionary<string, bool>();

        private string _EditDesignTab = String.Empty;
        private string _OutputDocumentLog = String.Empty;

        private Boolean _SaveRevision = false;
        private int _RoofHeightOverride = 0;

        private bool _UpdateUser = false;
        private Brush _CustomBlue = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");

        private string _TrueUserType = String.Empty;
        private int _rotationDegrees = 30;

        double _PriceAdjustment = 1;

        private Boolean _Debug = false;
        private VersionList _LocalVersions = new VersionList();
        private VersionList _RemoteVersions = new VersionList();
        private TreeView _tvSpecificEvents = new TreeView();

        private Boolean _AutoCalcSitePlanCounts = true;

        private Boolean _InternetStatusOverride = false;
        private Boolean _InternetConnected = false;

        private Boolean _DecryptFields = false;
        private string _authorizedID = string.Empty;

        private Boolean _requireKCDSubmit = false;

        public MainWindow()
        {
            // Must run first, because the steps below read and change XAML controls such as
            // PriceQuoteLabel2 and tabControl.
            InitializeComponent();
            // The handlers are attached once here, so later RunWorkerAsync calls reuse them
            // without attaching them again.
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            Title = "PlayDesigner";
            bool priceIncreaseAvailable = false;
            // Lowering the data-binding trace switch to Critical keeps routine binding warnings
            // out of the trace output.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Critical;
            // The config is loaded before anything else because OnSourceInitialized and the later
            // steps read its settings, such as Salt and HWAcceleration.
            _PlayDesignerConfigSettings = LoadPlayDesignerConfig();

            if (IsInternetAvailable)
            {
                _DesignMgrs = SQL_Quavivan.GetDesignMgrs(PlayDesignerUserExt.PDA_TableName);
                // This retries until the lookup returns non-null. A null result is treated as a
                // transient database failure. After each failed retry the user may choose to close
                // the application instead of waiting.
                while (_DesignMgrs == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _DesignMgrs = SQL_Quavivan.GetDesignMgrs(PlayDesignerUserExt.PDA_TableName);
                    // Because of the short-circuit, the dialog appears only when the retry still
                    // returned null, and a Yes answer loops again.
                    if (_DesignMgrs == null && MessageBox.Show("PlayDesigner could not load the design manager data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        _CanClose = true;
                        KillApp("Design manager data not available");
                        break;
                    }
                }

                _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
                // This retries the same way as the design-manager lookup. An empty dictionary is
                // accepted at once, while null is retried until the user chooses to close.
                while (_PriceIncreaseInformation == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
                    if (_PriceIncreaseInformation == null && MessageBox.Show("PlayDesigner could not load the price increase data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        _CanClose = true;
                        KillApp("Price increase data not available");
                        break;
                    }
                }

                // A non-null but empty dictionary leaves priceIncreaseAvailable false, so the
                // notice label is collapsed further down.
                if (_PriceIncreaseInformation.Count > 0)
                    priceIncreaseAvailable = true;
            }
            else
            {
                string message = "PlayDesigner requires an internet connection to function.\nPlayDesigner will now close.";
                ScrollerMsgBox msgBox = new ScrollerMsgBox("Internet Not Available", message, "", Brushes.WhiteSmoke, 240, 40);
                msgBox.Topmost = true;
                msgBox.ShowDialog();
                KillApp("No Internet connection");
            }

            // These two lists load whichever branch ran above, and they feed the CompOrgList and
            // CompStdList properties.
            CompOrgList = SQL_Quavivan.GetListTypeFromDatabase("CompOrg");
            CompStdList = SQL_Quavivan.GetListTypeFromDatabase("CompStd");

            if (priceIncreaseAvailable)
            {
                // When the dictionary is non-empty it must hold all four keys. A missing one
                // throws KeyNotFoundException here.
                string startDateText = _PriceIncreaseInformation["PriceIncreaseStartDate"].Value;
                string endDateText = _PriceIncreaseInformation["PriceIncreaseEndDate"].Value;
                string percentText = _PriceIncreaseInformation["PriceIncreasePercent"].Value;
                PriceQuoteLabel2.Content = _PriceIncreaseInformation["PriceIncreaseMainNote"].Description;

                // DateTime.Parse uses the current culture and throws FormatException if the stored
                // text cannot be read as a date.
                DateTime startDate = DateTime.Parse(startDateText);
                DateTime endDate = DateTime.Parse(endDateText);
                DateTime serverTime = SQL_Quavivan.GetSQLServerTime();
                // Formatting as a short date and parsing again drops the time of day, so the check
                // compares whole dates by server time. For example, with a start of the 1st and an
                // end of the 10th, any time on the 1st shows the label, but 09:00 on the 10th
                // becomes the 10th itself, which fails the end test, so the label is collapsed.
                DateTime today = DateTime.Parse(serverTime.ToShortDateString());

                if (today >= startDate && today < endDate)
                    PriceQuoteLabel2.Visibility = Visibility.Visible;
                else
                    PriceQuoteLabel2.Visibility = Visibility.Collapsed;
            }
            else
            {
                PriceQuoteLabel2.Visibility = Visibility.Collapsed;
            }

            // This is another retry on null, like the lookups above. It must finish before the
            // security check and permissions run.
            CompExtDictionary = SQL_Quavivan.GetChildCapFallHeight(PDU.Instance.PlayDesignerPricingTable);
            // The lookup uses the PDU singleton's pricing table name, so that table name must be
            // set before this point.
            while (CompExtDictionary == null)
            {
                Utilities.Utilities.ThreadDelay();
                CompExtDictionary = SQL_Quavivan.GetChildCapFallHeight(PDU.Instance.PlayDesignerPricingTable);
                if (CompExtDictionary == null && MessageBox.Show("PlayDesigner could not load the fall height data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    _CanClose = true;
                    KillApp("Fall height data not available");
                    break;
                }
            }

            // The short assembly name, without version or culture, is kept in _appName.
            _appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

            // The developer user is decrypted before the security check and permissions, which
            // compare the user name with it, as LibraryManager's start does.
            PDU.Instance.DevUser = Utilities.Security.Decrypt("dAvbEkWqwL12CmrhoTE0Rw==", PlayDesignerConfigSettings.Salt);

            // Runs after DevUser is set and before permissions, so ProcessPermissions sees the
            // result of the security check.
            InitializeSecurityCheck(true, true);
            ProcessPermissions(true);

            // Running processes with these two names are closed before the version check and
            // downloads below.
            Utilities.Utilities.CloseProcesses("PDUpdater");
            Utilities.Utilities.CloseProcesses("PDForceUpdate");

            // Upper-casing makes the "LOCAL" match case-insensitive. UserLibrary must not be null
            // here.
            if (PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
            {
                // The download compares each file with the published versions, so they are
                // fetched first.
                GetPlayDesignerVersion();
                // The "/" argument is passed as the starting folder for the downloads.
                DownloadXMLFilesAsNeeded("/");
            }

            // _SupportPath is joined to the file name with no separator, so it must end with one.
            // If the file is missing, opacity settings are not loaded.
            if (System.IO.File.Exists(_SupportPath + "ColorData.xml"))
            {
                GetOpacitySettingsFromColorDataXML(_SupportPath + "ColorData.xml");
            }

            // The user-name test upper-cases the stored name, so any casing matches. In the else
            // branch only ColorDataCommand is collapsed, and the report item and separator keep
            // the visibility set in XAML.
            if (PDU.Instance.Dev || PDU.Instance.User_Name.ToUpper() == "JOHN.DOE")
            {
                MissingGroundTypeReport.Visibility = Visibility.Visible;
                MissingSeparator.Visibility = Visibility.Visible;
                ColorDataCommand.Visibility = Visibility.Visible;
            }
            else
            {
                ColorDataCommand.Visibility = Visibility.Collapsed;
            }

            if (!_UpdateNeeded)
            {
                // The stopwatch times only the MetaluxeColors query, and WriteTimeToConsole
                // reports the elapsed time under that label.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                List<ListType> metaluxeColors = SQL_Quavivan.GetListTypeFromDatabase("MetaluxeColors");
                // An empty result leaves UpchargePowdercoatings as it was instead of replacing it
                // with an empty list.
                if (metaluxeColors.Count > 0)
                {
                    UpchargePowdercoatings = Utilities.Utilities.ConvertListTypeToStringList(metaluxeColors);
                }
                stopwatch.Stop();
                Utilities.Utilities.WriteTimeToConsole(stopwatch, "GetListTypeFromDatabase (MetaluxeColors)");

                GetPlayDesignerEULA(true);
                GetPlayDesignerAnnouncements(true);
                GetQuoteItemsData(true);
                GetRequiredImages(true);
                // The window passes itself so the helper can reach its state while building the
                // custom item dictionary from XML.
                CustomItemDictionary = DesignTabFunctions.GetCustomDataFromXML(this, true);
                GetDistributorContacts();

                // The light-grey 2D colour is set on the front image border and on the tab control
                // at startup.
                FrontImageBorder.Background = _DesignTab2DBackgroundColor;
                tabControl.Background = _DesignTab2DBackgroundColor;
            }
            else
            {
                // The update download starts only when the internet is reachable. Without a
                // connection, the branch further up has already shown a message and called
                // KillApp.
                if (IsInternetAvailable)
                    DownloadUpdate();
            }
        }

        /// <summary>
        /// Reads custom color schemes from an XML file into the shared ColorManager. A missing file
        /// does nothing. The document must have a ColorSchemes element under its root, and
        /// Descendants finds Scheme elements at any depth below it.
        /// </summary>
        public void ReadCustomColorSchemesFromXML(string fileName)
        {
            Dictionary<string, ColorScheme> schemes = new Dictionary<string, ColorScheme>();

            if (System.IO.File.Exists(fileName))
            {
                XDocument document = XDocument.Load(fileName);
                foreach (XElement schemeElement in document.Root.Element("ColorSchemes").Descendants("Scheme"))
                {
                    ColorScheme scheme = new ColorScheme();
                    // The explicit string cast on an attribute gives null when the attribute is
                    // absent rather than throwing.
                    scheme.Name = (string)schemeElement.Attribute("Name");
                    scheme.Default = (string)schemeElement.Attribute("Default");

                    foreach (XElement settingElement in schemeElement.Descendants("ColorSetting"))
                    {
                        ColorSetting setting = new ColorSetting();
                        string settingName = (string)settingElement.Attribute("Name");
                        setting.Name = settingName;
                        string colorName = (string)settingElement.Attribute("Color");

                        // Only settings whose name matches a known colorable item are kept. Any
                        // others are dropped without a message.
                        ColorableItem colorableItem = ColorManager.Instance.GetColorableItemByName(setting.Name);
                        if (colorableItem != null)
                        {
                            // If reading Material throws, the setting's name is shown in a message
                            // box, and the setting is still added with its prefix and colour.
                            try
                            {
                                setting.Material = colorableItem.Material;
                            }
                            catch
                            {
                                MessageBox.Show(setting.Name ?? "");
                            }
                            setting.Prefix = colorableItem.Prefix;
                            setting.ColorName = colorName;
                            scheme.Add(setting);
                        }
                    }

                    // Within one file the first scheme with a given name wins, and later ones are
                    // reported and skipped. A scheme with no Name attribute has a null key, and
                    // ContainsKey then throws ArgumentNullException.
                    if (!schemes.ContainsKey(scheme.Name))
                    {
                        schemes.Add(scheme.Name, scheme);
                    }
                    else
                    {
                        MessageBox.Show("There is already a color scheme named " + scheme.Name + " in your Color Scheme Dictionary. Duplicate color schemes will not be loaded. Be sure to give all of your custom color schemes unique names.");
                    }

                    // This runs after each scheme and copies into ColorManager only names it does
                    // not already hold. A scheme already registered there keeps its existing entry
                    // and is not overwritten by the file.
                    foreach (KeyValuePair<string, ColorScheme> pair in schemes)
                    {
                        if (!ColorManager.Instance.ColorSchemeDictionary.ContainsKey(pair.Key))
                            ColorManager.Instance.ColorSchemeDictionary.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The window handle exists at this point, so the render mode is set before the first
        /// frame. HWAcceleration in the config chooses Default, which allows hardware rendering, or
        /// SoftwareOnly.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            if (hwndSource != null)
            {
                if (_PlayDesignerConfigSettings.HWAcceleration)
                    hwndSource.CompositionTarget.RenderMode = RenderMode.Default;
                else
                    hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// The window is maximized only after its content has rendered for the first time, not when
        /// it is first created.
        /// </summary>
        private void mainWindow_ContentRendered(object sender, EventArgs e)
        {
            WindowState = WindowState.Maximized;
        }
    }
}
