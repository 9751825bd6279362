/*
 * A plain holder of settings values with no logic of its own; each property is read and set
 * directly.
 */
namespace PlayDesigner.UI.Settings
{
    /// <summary>
    /// The program settings as ProgramSettingsWindow saves them: the distributor details, paths and
    /// display options taken from the config, with the username in plain text.
    /// </summary>
    public class ProgramDataType
    {
        #region Distributor
        /// <summary>
        /// Every text property starts as an empty string, so a reader gets "" rather than null
        /// before anything is loaded.
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;
        public string RepAbbrev { get; set; } = string.Empty;
        public string SalesContact { get; set; } = string.Empty;
        public string EmailAddress { get; set; } = string.Empty;
        public string PhoneNumber { get; set; } = string.Empty;
        public string FaxNumber { get; set; } = string.Empty;
        public string AddressLine1 { get; set; } = string.Empty;
        public string AddressLine2 { get; set; } = string.Empty;
        public string AddressCity { get; set; } = string.Empty;
        public string AddressState { get; set; } = string.Empty;
        public string AddresssZip { get; set; } = string.Empty;
        public string LogoImagePath { get; set; } = string.Empty;
        public string ClientLetterBody { get; set; } = string.Empty;
        #endregion

        #region Program
        public string CurrentSupportPath { get; set; } = string.Empty;
        public string PD_Username { get; set; } = string.Empty;
        public string AgeRangeDefault { get; set; } = string.Empty;
        public string MountingTypeDefault { get; set; } = string.Empty;
        /// <summary>
        /// Starts at zero, since no initial value is given.
        /// </summary>
        public int RoofHeightOverride { get; set; }
        /// <summary>
        /// Starts at 1, the only numeric setting not left at its type's zero.
        /// </summary>
        public double PriceAdjustment { get; set; } = 1;
        /// <summary>
        /// Both flags start false.
        /// </summary>
        public bool GridBackground { get; set; }
        public bool ShowPricing { get; set; }
        /// <summary>
        /// These are System.Drawing colours, not WPF Media colours, and hold the default Color
        /// value until set.
        /// </summary>
        public System.Drawing.Color DesignTab2DBackground { get; set; }
        public System.Drawing.Color DesignTab3DBackground { get; set; }
        public System.Drawing.Color MainMenuBarColor { get; set; }
        #endregion
    }
}
