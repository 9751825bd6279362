using System.Drawing;

namespace PlayDesignerData
{
    /// <summary>
    /// The settings read from %LOCALAPPDATA%\PlayDesigner\PlayDesigner.config by each program's
    /// LoadPlayDesignerConfig. The SFTP values and UserTypeOverride are held decrypted; SFTP_Host and
    /// SFTP_Port are held encrypted and decrypted with Salt where they are used.
    /// </summary>
    public class PlayDesignerConfig
    {
        #region Salt
        /// <summary>
        /// The salt the config values are encrypted with. Kept hidden as the code hides it.
        /// </summary>
        private static string _salt = "SALT_PLACEHOLDER";
        public static string salt { get => _salt; set => _salt = value; }
        public string Salt { get => _salt; }
        #endregion

        #region Version
        public string ApplicationVersion { get; set; } = string.Empty;
        public string ApplicationFilenameIT { get; set; } = string.Empty;
        public string ApplicationFilenameInternal { get; set; } = string.Empty;
        public string ApplicationFilenameRep { get; set; } = string.Empty;
        public string UserTypeOverride { get; set; } = string.Empty;
        public string LauncherVersion { get; set; } = string.Empty;
        public string LauncherFilename { get; set; } = string.Empty;
        #endregion

        #region Server
        public string SFTP_Host { get; set; } = string.Empty;
        public string SFTP_Port { get; set; } = string.Empty;
        public string Update_SFTP_Username { get; set; } = string.Empty;
        public string Update_SFTP_Password { get; set; } = string.Empty;
        public string XML_SFTP_Username { get; set; } = string.Empty;
        public string XML_SFTP_Password { get; set; } = string.Empty;
        public string LIBRARY_SFTP_Username { get; set; } = string.Empty;
        public string LIBRARY_SFTP_Password { get; set; } = string.Empty;
        public string SPECS_SFTP_Username { get; set; } = string.Empty;
        public string SPECS_SFTP_Password { get; set; } = string.Empty;
        public string IMAGES_SFTP_Username { get; set; } = string.Empty;
        public string IMAGES_SFTP_Password { get; set; } = string.Empty;
        #endregion

        #region WebAddresses
        public string DefaultWebsite { get; set; } = string.Empty;
        public string DefaultWebsiteSearch { get; set; } = string.Empty;
        public string QuavivanServerIP { get; set; } = string.Empty;
        #endregion

        #region Paths
        public string PlayDesignerInstallPath { get; set; } = string.Empty;
        // The IT and Internal support and library paths (these two and the two library ones below)
        // stay PDU's Dev_ and Internal_ server paths: no loader reads them from the config file.
        public string SupportPathIT { get; set; } = PlayDesigner.Data_Structures.PDU.Instance.Dev_ServerPath;
        public string SupportPathInternal { get; set; } = PlayDesigner.Data_Structures.PDU.Instance.Internal_ServerPath;
        // The reps' paths are the local support folders (as LibraryManager sets them for a rep and
        // PDU's Rep_ServerPath holds them) until the config file names others.
        public string SupportPathReps { get; set; } = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\";
        public string LibraryPathIT { get; set; } = PlayDesigner.Data_Structures.PDU.Instance.Dev_LibraryServerPath;
        public string LibraryPathInternal { get; set; } = PlayDesigner.Data_Structures.PDU.Instance.Internal_LibraryServerPath;
        public string LibraryPathReps { get; set; } = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\LIBRARY\";
        public string SearchDirectory { get; set; } = string.Empty;
        #endregion

        #region Views
        public string SWView { get; set; } = string.Empty;
        public string SEView { get; set; } = string.Empty;
        public string NWView { get; set; } = string.Empty;
        public string NEView { get; set; } = string.Empty;
        #endregion

        #region DistributorInfo
        public string CompanyName { get; set; } = string.Empty;
        public string RepAbbrev { get; set; } = string.Empty;
        public string LogoImagePath { get; set; } = string.Empty;
        public string SalesContact { get; set; } = string.Empty;
        public string PhoneNumber { get; set; } = string.Empty;
        public string CellNumber { get; set; } = string.Empty;
        public string FaxNumber { get; set; } = string.Empty;
        public string EmailAddress { get; set; } = string.Empty;
        public string AddressLine1 { get; set; } = string.Empty;
        public string AddressLine2 { get; set; } = string.Empty;
        public string AddressCity { get; set; } = string.Empty;
        public string AddressState { get; set; } = string.Empty;
        public string AddresssZip { get; set; } = string.Empty;
        public string ClientLetterBody { get; set; } = string.Empty;
        #endregion

        #region Credentials
        public string PD_SerialNumber { get; set; } = string.Empty;
        public string PD_Username { get; set; } = string.Empty;
        #endregion

        #region ListDefaults and Pricing
        public int AgeRangeDefault { get; set; }
        public int MountingTypeDefault { get; set; }
        public int SystemTypeDefault { get; set; }
        public int ProductTypeDefault { get; set; }
        public double PriceAdjustment { get; set; } = 1;
        #endregion

        #region Misc
        public bool UpdateLibraryTree { get; set; }
        public int RoofHeightOverride { get; set; }
        public bool ShowPricing { get; set; }
        public bool SystemSave { get; set; }
        public string OutputMultiplier { get; set; } = "5";
        public int Output2DMultiplier { get; set; } = 5;
        public int Output3DMultiplier { get; set; } = 5;
        public string KCDFilename { get; set; } = string.Empty;
        public bool ColorWarning { get; set; }
        public bool GridBackground { get; set; }
        public bool MetricUnits { get; set; }
        public string LastDataUpdate { get; set; } = string.Empty;
        #endregion

        #region UI
        // The design tab backgrounds start as PlayDesigner's main window holds them (light grey 2D,
        // white 3D) until the config file names others.
        public Color DesignTab2DBackground { get; set; } = Color.FromArgb(255, 235, 235, 235);
        public Color DesignTab3DBackground { get; set; } = Color.FromArgb(255, 255, 255, 255);
        public Color MainMenuBarColor { get; set; }
        public bool HWAcceleration { get; set; }
        #endregion

        #region Hardware
        public string CPUproperties { get; set; } = string.Empty;
        public string HDDproperties { get; set; } = string.Empty;
        #endregion
    }
}
