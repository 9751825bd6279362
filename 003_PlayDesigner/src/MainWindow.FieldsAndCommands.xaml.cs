/*
 * Holds the main window's shared, class-level state: file paths, table names, timer intervals,
 * display flags, a settings object and a set of routed commands. Every field is static, so all
 * MainWindow instances share one copy, and the initializers run once, in the order written, when
 * the type is first used. The commands are empty RoutedCommand objects that only take effect once
 * a CommandBinding handles them. A small native-method class declares the shell32 icon extraction
 * call.
 */
namespace PlayDesigner {
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged {

        /// <summary>
        /// Starts at 0; as a double, dividing by it before another value is stored gives infinity
        /// or NaN rather than an exception.
        /// </summary>
        private static double _MainDPI = 0;

        /// <summary>
        /// Empty by default, so any path built from it before assignment resolves relative to the
        /// current directory.
        /// </summary>
        private static string _outputDir = string.Empty;

        private static bool NewUpdateSystem = true;

        /// <summary>
        /// Three table names declared together; only the permissions name carries a dot-separated
        /// prefix.
        /// </summary>
        private static string _DistributorCompaniesTable = "DistributorCompanies", _DistributorContactsTable = "DistributorContacts",
                      _PermissionsTableName = "PlayDesignerUsers.Permissions";

        /// <summary>
        /// Resolved once at type initialization for the current Windows user.
        /// </summary>
        private static string _LocalAppDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// Joined with no separator, so BinariesPath must already end in a backslash; reading it
        /// also forces the PDU singleton to exist during this type's static initialization.
        /// </summary>
        private static string _PM_ApplicationPath = PlayDesigner.Data_Structures.PDU.Instance.BinariesPath + @"PurchaseManager.exe";

        /// <summary>
        /// Depends on _LocalAppDataPath being initialized first, which holds because it is declared
        /// earlier in this file; the result ends with a trailing backslash so file names can be
        /// appended directly.
        /// </summary>
        private static string _PM_Appdata_Path = _LocalAppDataPath + @"\PurchaseManager\";

        /// <summary>
        /// A plain static int, not const, so it can be changed at run time.
        /// </summary>
        private static int MaxFCLimit = 500;

        private static bool _GridBackground = false;
        private static bool _HWAcceleration = true;

        /// <summary>
        /// Starts empty and is shared by every window instance.
        /// </summary>
        private static System.Collections.Generic.List<string> _DesignMgrs = new System.Collections.Generic.List<string>();

        /// <summary>
        /// 86400 equals 24 × 3600, the number of seconds in 24 hours.
        /// </summary>
        private static int _QuavivanSeconds = 86400;
        private static int _TimerSeconds = 900;
        /// <summary>
        /// Computed once from the initial value: 900 / 60 = 15. Changing _TimerSeconds later does
        /// not update this field.
        /// </summary>
        private static int _TimerMinutes = _TimerSeconds / 60;
        /// <summary>
        /// Set on its own rather than derived from _QuavivanSeconds, so the two can drift apart if
        /// only one is edited.
        /// </summary>
        private static int _TimerHours = 24;

        /// <summary>
        /// A single configuration object created at type initialization and shared across all
        /// instances.
        /// </summary>
        private static PlayDesigner.Data_Structures.PlayDesignerConfigExt _PlayDesignerConfigSettings = new PlayDesigner.Data_Structures.PlayDesignerConfigExt();

        /// <summary>
        /// Each command here has no name and no input gestures; with no CommandBinding handling it,
        /// CanExecute reports false and any control bound to it is disabled.
        /// </summary>
        public static System.Windows.Input.RoutedCommand ExitCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand ProgramSettingsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand ProjectPropertiesCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand DealerInformationCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand OutputSelectionCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand UserSettingsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand ApplicationSettingsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand QuickHelpCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand AboutCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SubmitOrderCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SubmitForPricingCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand HelpCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand GetUserData = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand DatabaseViewer = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand ToggleInternet = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand OpenToolsWindow = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand OpenSketchCanvas = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SetIGP15 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SetIGP150 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchLocalProjectsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchOnlineProjectsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand PlayDesignerMergeToolCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand PlayDesignerLibraryCheckerCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand Quavivan_TeamviewerCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand ClosePlayDesignerInstancesCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand QuavivanWebsiteCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand QuavivanBidDocumentsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand PlayDesignerUpdateCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand RotateLeftCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand RotateRightCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand RaiseComponentCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand LowerComponentCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand BOMCommand = new System.Windows.Input.RoutedCommand();

        /// <summary>
        /// Named after keys but built without InputGestures, so these names alone attach no keys;
        /// key handling has to be added through an InputBinding.
        /// </summary>
        public static System.Windows.Input.RoutedCommand NumPad8 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand NumPad2 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand NumPad4 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand NumPad5 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand NumPad6 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand F10 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand F11 = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand F12 = new System.Windows.Input.RoutedCommand();

        /// <summary>
        /// Lighting-related commands, constructed the same way as those above.
        /// </summary>
        public static System.Windows.Input.RoutedCommand NoLightsCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand FrontLeftCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand FrontRightCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand FrontCommand = new System.Windows.Input.RoutedCommand();
        public static System.Windows.Input.RoutedCommand SetComponentLayerCommand = new System.Windows.Input.RoutedCommand();

        // P/Invoke:
        internal struct Win32Point { public int X; public int Y; };

        /// <summary>
        /// Kept in a private nested class so the native entry point stays internal to MainWindow.
        /// With the default marshalling, the string is passed as ANSI and the runtime resolves the
        /// A-suffixed export. A non-null handle returned from ExtractIcon is a Win32 icon resource
        /// that the caller must free with DestroyIcon.
        /// </summary>
        private static class NativeMethods {
            [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "ExtractIcon")]
            public static extern System.IntPtr ExtractIcon(System.IntPtr hInst, string lpszExeFileName, int nIconIndex);
        }
    }
}
