/*
 * Runs the program settings window. The constructor reads the main window's real user type and
 * flags on PDU.Instance to choose which user-type override expanders, admin stacks and pricing
 * controls appear; then SetInitialValues and PopulatePlayDesignerConfig copy the current values
 * from MainWindow, its PlayDesignerConfigSettings and PDU.Instance into the controls. Units,
 * pricing, colors, grid, hardware acceleration and several checkboxes take effect at once through
 * their handlers, which write straight into MainWindow and the shared config object.
 * SaveExitBtn_Click checks the output multipliers and works out RefreshPricing, then
 * SaveProgramSettings copies the remaining values into the config and
 * MainWindow.SavePlayDesignerConfig writes it. A user type button instead reloads the main window
 * for the chosen type, saves and closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Input;
using System.Diagnostics;

namespace PlayDesigner.UI.Settings
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;

    public partial class ProgramSettingsWindow : Window
    {
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Set to the typed password-box value when settings are saved, and reset to the decrypted
        /// stored username on cancel and whenever the window closes.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The owning window; nearly every handler reads or writes its state and its
        /// PlayDesignerConfigSettings object directly.
        /// </summary>
        private MainWindow _MainWindow;

        /// <summary>
        /// The 2D and 3D background choices made in this window. A color click applies them to
        /// MainWindow at once; SaveProgramSettings converts them to System.Drawing colors for the
        /// config.
        /// </summary>
        private SolidColorBrush _Current2DBackgroundColor = new SolidColorBrush();
        private SolidColorBrush _Current3DBackgroundColor = new SolidColorBrush();
        /// <summary>
        /// The menu bar color in System.Drawing form, compared by
        /// HighlightMainWindowBarColorSettings and stored by SaveProgramSettings.
        /// </summary>
        private System.Drawing.Color _MainMenuBarColor = new System.Drawing.Color();
        private bool _RefreshPricing = false;
        /// <summary>
        /// Read after closing. SaveExitBtn_Click sets it true only when pricing was off as the
        /// window opened and the switch is on at save.
        /// </summary>
        public bool RefreshPricing { get { return _RefreshPricing; } set { _RefreshPricing = value; } }
        private bool _ShowPricing = false;
        private bool _PricingEnabled = false;
        /// <summary>
        /// A snapshot of PDU.Instance.ShowPricing taken in the constructor. It is later compared
        /// against the switch to decide RefreshPricing.
        /// </summary>
        public bool PricingEnabled { get { return _PricingEnabled; } set { _PricingEnabled = value; } }
        private string _InitialPAValue = string.Empty;
        /// <summary>
        /// True until the constructor has loaded every control. The color-warning, library-update
        /// and selection-dims handlers check it, so the values loaded into those boxes are not
        /// written back as if the user had changed them.
        /// </summary>
        private bool initializingSettings = true;

        /// <summary>
        /// Builds the window for the main window's user: it sets expander and button visibility
        /// from TrueUserType, PDU.Instance.UserType and the Dev flag, sets the title, locks or
        /// unlocks the pricing switch, then loads every control. initializingSettings stays true
        /// until SetInitialValues has returned.
        /// </summary>
        public ProgramSettingsWindow(MainWindow mw)
        {
            InitializeComponent();

            _MainWindow = mw;
            // When the pricing mode is "0", the pricing section is relabelled because it then only
            // holds measurement settings.
            if(PDU.Instance.Pricing == "0")
                PricingExpander.Header = "Measurements";
            Server_NameTb.IsEnabled = false;
            Server_IPTb.IsEnabled = false;
            Company_NameTb.IsEnabled = false;
            Salt_Tb.IsEnabled = false;

            // QA is a Rep true user running a Dev build. Such a user gets the admin override
            // controls in blue plus the internal and dev path stacks, while ordinary Reps get
            // neither.
            bool QA = (mw.TrueUserType.ToUpper() == "REP" && PDU.Instance.Dev) ? true : false;

            // The internal override expander is shown to a true Internal user, or to a true Sold
            // user whose effective type is Internal, Sold or Rep. For example, a true Sold user
            // currently overridden to Rep still sees it.
            if (mw.TrueUserType.ToUpper() == "INTERNAL" || (mw.TrueUserType.ToUpper() == "SOLD" && (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD" || PDU.Instance.UserType.ToUpper() == "REP")))
            {
                InternalUserTypeOverrideExpander.Visibility = Visibility.Visible;
                UserTypeOverrideExpander.Visibility = Visibility.Collapsed;
            }
            else
            {
                InternalUserTypeOverrideExpander.Visibility = Visibility.Collapsed;
                UserTypeOverrideExpander.Visibility = Visibility.Collapsed;
                // Dev builds, Administrators and QA get the full override expander. For
                // Administrators and Dev builds without QA it is drawn in black and the internal
                // and dev path stacks stay hidden.
                if (PDU.Instance.Dev || mw.TrueUserType.ToUpper() == "ADMINISTRATOR" || QA)
                {
                    UserTypeOverrideExpander.Visibility = Visibility.Visible;
                    if (QA)
                    {
                        UserTypeOverrideExpander.Foreground = mw.CustomBlue;
                        AdminButtonStack.IsHitTestVisible = true;
                        AdminButtonStack.Opacity = 1;
                        InternalPathStack.Visibility = Visibility.Visible;
                        DevPathStack.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UserTypeOverrideExpander.Foreground = System.Windows.Media.Brushes.Black;
                        AdminButtonStack.IsHitTestVisible = true;
                        AdminButtonStack.Opacity = 1;
                        InternalPathStack.Visibility = Visibility.Collapsed;
                        DevPathStack.Visibility = Visibility.Collapsed;
                    }
                }
                // A plain Rep cannot change server configuration; QA Reps skip this line, and the
                // later block re-enables ServerConfig for them anyway.
                if (mw.TrueUserType.ToUpper() == "REP" && !QA)
                {
                    ServerConfig.IsEnabled = false;
                }
            }
            BlackRect.Visibility = Visibility.Collapsed;
            // Captured before the next block forces the override to "Rep" for true Rep users, so
            // the title and button highlighting show the override as it was when the window
            // opened.
            string userTypeOverride = mw.PlayDesignerConfigSettings.UserTypeOverride;


            // This runs before the Dev, Administrator and QA block, so for a QA Rep the standard
            // expander ends up visible again, while a plain Rep keeps both expanders collapsed.
            if (mw.TrueUserType.ToUpper() == "REP")
            {
                mw.PlayDesignerConfigSettings.UserTypeOverride = "Rep";
                InternalUserTypeOverrideExpander.Visibility = Visibility.Collapsed;
                UserTypeOverrideExpander.Visibility = Visibility.Collapsed;
            }
            // Only these users get the override in the title and the five-button highlight. Among
            // the rest, Internal and Sold get the override in the title and the internal buttons
            // highlighted. Internal users cannot pick the Sold button. Any other type gets a title
            // without the override.
            if (PDU.Instance.Dev || mw.TrueUserType.ToUpper() == "ADMINISTRATOR" || QA)
            {
                Title = string.Format("PlayDesigner {0}{1} Settings ({2})", mw.AppVersion, mw.AlphaBuild, userTypeOverride);
                UserTypeOverrideExpander.Visibility = Visibility.Visible;
                ServerConfig.IsEnabled = true;
                SwitchButtonStyles(userTypeOverride);
                DeveloperBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                Title = "PlayDesigner " + mw.AppVersion + mw.AlphaBuild + " Settings";
                if (mw.TrueUserType.ToUpper() == "INTERNAL")
                {
                    Title = string.Format("PlayDesigner {0}{1} Settings ({2})", mw.AppVersion, mw.AlphaBuild, userTypeOverride);
                    InternalSoldBtn.Opacity = 0.3;
                    InternalSoldBtn.IsEnabled = false;
                    SwitchInternalButtonStyles(userTypeOverride);
                }
                else if (mw.TrueUserType.ToUpper() == "SOLD")
                {
                    Title = string.Format("PlayDesigner {0}{1} Settings ({2})", mw.AppVersion, mw.AlphaBuild, userTypeOverride);
                    InternalSoldBtn.Opacity = 1;
                    InternalSoldBtn.IsEnabled = true;
                    SwitchInternalButtonStyles(userTypeOverride);
                }

            }
            // The switch is locked, greyed and the multiplier hidden when the database allows
            // pricing and the hardware is authorised, or when the pricing mode is "0". Otherwise
            // the user may toggle it. In both cases PricingEnabled records whether pricing was
            // shown at open.
            if ((!_MainWindow.NoPricingPerDb && PDU.Instance.HardwareID != "Unauthorized") || PDU.Instance.Pricing == "0")
            {
                if (PDU.Instance.ShowPricing)
                    PricingEnabled = true;
                else
                    PricingEnabled = false;
                PricingSwitch.IsEnabled = false;
                PricingSwitch.Opacity = 0.5;
                PricingMultiplierStack.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (PDU.Instance.ShowPricing)
                    PricingEnabled = true;
                else
                    PricingEnabled = false;
                PricingSwitch.IsEnabled = true;
                PricingSwitch.Opacity = 1;
                PricingMultiplierStack.Visibility = Visibility.Visible;
            }

            // Attached before SetInitialValues, so when that method sets PricingSwitch.IsChecked
            // and the state changes, these handlers run at once. With ShowPricing true, every
            // design tab's price is recomputed as the window opens.
            PricingSwitch.Checked += PricingSwitch_Checked;
            PricingSwitch.Unchecked += PricingSwitch_Unchecked;
            // Loads the controls before initializingSettings is cleared. The guarded handlers
            // therefore ignore the changes made while loading.
            SetInitialValues();
            initializingSettings = false;
            // For any user class other than the one compared here, the config's company name is
            // replaced by the trimmed company name from PDU.Instance. SaveExitBtn_Click repeats
            // this before saving.
            if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
                _MainWindow.PlayDesignerConfigSettings.CompanyName = PDU.Instance.Company_Name.Trim();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }
        private void MeasurementUnitsSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            // The MetricUnits value is the inverse of the switch as the question is worded.
            _MainWindow.MetricUnits = false;
        }

        private void MeasurementUnitsSwitch_Checked(object sender, RoutedEventArgs e)
        {
            _MainWindow.MetricUnits = true;
        }
        private void SitePlan3DSwitch_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void SitePlan3DSwitch_Checked(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Gives all five override buttons the unselected style, then the selected style to the one
        /// whose upper-cased name matches. For example, "sold" highlights SoldBtn. An unknown value
        /// leaves all five unselected.
        /// </summary>
        private void SwitchButtonStyles(string useroverride)
        {
            RepBtn.Style = UnSelectedTemplate.Style;
            SoldBtn.Style = UnSelectedTemplate.Style;
            InternalBtn.Style = UnSelectedTemplate.Style;
            AdministratorBtn.Style = UnSelectedTemplate.Style;
            DeveloperBtn.Style = UnSelectedTemplate.Style;
            switch (useroverride.ToUpper())
            {
                case "REP":
                    RepBtn.Style = SelectedTemplate.Style;
                    break;
                case "SOLD":
                    SoldBtn.Style = SelectedTemplate.Style;
                    break;
                case "INTERNAL":
                    InternalBtn.Style = SelectedTemplate.Style;
                    break;
                case "ADMINISTRATOR":
                    AdministratorBtn.Style = SelectedTemplate.Style;
                    break;
                case "DEVELOPER":
                    DeveloperBtn.Style = SelectedTemplate.Style;
                    break;
            }
        }

        /// <summary>
        /// Resets the same five admin buttons as SwitchButtonStyles, but highlights the matching
        /// Internal-prefixed button instead. Only Rep, Sold and Internal are matched. The
        /// Internal-prefixed buttons themselves are not reset here.
        /// </summary>
        private void SwitchInternalButtonStyles(string useroverride)
        {
            RepBtn.Style = UnSelectedTemplate.Style;
            SoldBtn.Style = UnSelectedTemplate.Style;
            InternalBtn.Style = UnSelectedTemplate.Style;
            AdministratorBtn.Style = UnSelectedTemplate.Style;
            DeveloperBtn.Style = UnSelectedTemplate.Style;
            switch (useroverride.ToUpper())
            {
                case "REP":
                    InternalRepBtn.Style = SelectedTemplate.Style;
                    break;
                case "SOLD":
                    InternalSoldBtn.Style = SelectedTemplate.Style;
                    break;
                case "INTERNAL":
                    InternalInternalBtn.Style = SelectedTemplate.Style;
                    break;
            }
        }
        /// <summary>
        /// Fills the window's own controls from MainWindow and PDU.Instance, attaches handlers that
        /// must not fire on these first assignments, and finishes with PopulatePlayDesignerConfig
        /// for the configuration fields.
        /// </summary>
        private void SetInitialValues()
        {
            // The switch is set before its handlers are attached, so loading does not write
            // MetricUnits back. Checked means imperial, so MetricUnits false checks the switch.
            MeasurementUnitsSwitch.IsChecked = !_MainWindow.MetricUnits;
            MeasurementUnitsSwitch.Checked += MeasurementUnitsSwitch_Checked;
            MeasurementUnitsSwitch.Unchecked += MeasurementUnitsSwitch_Unchecked;

            // Keeps the config's string form as it stood at open; SaveExitBtn_Click compares it
            // with the price adjustment box.
            _InitialPAValue = _MainWindow.PlayDesignerConfigSettings.ToString();

            tbCOMPID.Text = PDU.Instance.HardwareID;
            PD_CPUID.Text = PDU.Instance.CPU_ID;
            PD_CPUScore.Text = PDU.Instance.CPU_Score;
            PD_HDDName.Text = PDU.Instance.HDD_Name;
            PD_HDDSerial.Text = PDU.Instance.HDD_Serial;
            // A two-digit multiplier means image export is on, with the digit repeated. A stored
            // 33 checks the switch and shows "3"; a stored 3 leaves it unchecked and shows "3".
            // SaveExitBtn_Click builds the doubled form again.
            if (_MainWindow.PlayDesignerConfigSettings.Output2DMultiplier.ToString().Length == 2)
            {
                Export2DImagesSwitch.IsChecked = true;
                tb2DOutputMultiplier.Text = _MainWindow.PlayDesignerConfigSettings.Output2DMultiplier.ToString().Substring(0, 1);
            }
            else
            {
                Export2DImagesSwitch.IsChecked = false;
                tb2DOutputMultiplier.Text = _MainWindow.PlayDesignerConfigSettings.Output2DMultiplier.ToString();
            }
            if (_MainWindow.PlayDesignerConfigSettings.Output3DMultiplier.ToString().Length == 2)
            {
                Export3DImagesSwitch.IsChecked = true;
                tb3DOutputMultiplier.Text = _MainWindow.PlayDesignerConfigSettings.Output3DMultiplier.ToString().Substring(0, 1);
            }
            else
            {
                Export3DImagesSwitch.IsChecked = false;
                tb3DOutputMultiplier.Text = _MainWindow.PlayDesignerConfigSettings.Output3DMultiplier.ToString();
            }
            RoofHeightOverrideTb.Text = _MainWindow.PlayDesignerConfigSettings.RoofHeightOverride.ToString();

            // Shows the support and library paths for the effective user type, upper-cased.
            // Administrator maps to the Dev paths, Internal and Sold to the Internal paths, and
            // Rep to the Rep paths. Any other type leaves both boxes as the markup set them.
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
            {
                SupportPath.Text = PDU.Instance.Dev_ServerPath.ToUpper();
                LocalLibraryLocation.Text = PDU.Instance.Dev_LibraryServerPath.ToUpper();
                ApplicationFilenameInternal_Stack.Visibility = Visibility.Collapsed;
                ApplicationFilenameRep_Stack.Visibility = Visibility.Collapsed;
                ConfigurationScroller.IsHitTestVisible = true;
                ConfigurationScroller.Opacity = 1;
            }
            else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
            {
                SupportPath.Text = PDU.Instance.Internal_ServerPath.ToUpper();
                LocalLibraryLocation.Text = PDU.Instance.Internal_LibraryServerPath.ToUpper();
                ApplicationFilenameIT_Stack.Visibility = Visibility.Collapsed;
                ApplicationFilenameRep_Stack.Visibility = Visibility.Collapsed;
                KCDFilename_Stack.Visibility = Visibility.Collapsed;
                SupportPathIT_Stack.Visibility = Visibility.Collapsed;
                SupportPathReps_Stack.Visibility = Visibility.Collapsed;
                LibraryPathIT_Stack.Visibility = Visibility.Collapsed;
                LibraryPathReps_Stack.Visibility = Visibility.Collapsed;
            }
            else if (PDU.Instance.UserType.ToUpper() == "REP")
            {
                SupportPath.Text = PDU.Instance.Rep_ServerPath.ToUpper();
                LocalLibraryLocation.Text = PDU.Instance.Rep_LibraryServerPath.ToUpper();
                ApplicationFilenameIT_Stack.Visibility = Visibility.Collapsed;
                ApplicationFilenameInternal_Stack.Visibility = Visibility.Collapsed;
                ApplicationFilenameRep_Stack.Visibility = Visibility.Visible;
                KCDFilename_Stack.Visibility = Visibility.Collapsed;
                SupportPathReps_Lbl.Content = "Support Path";
                LibraryPathReps_Lbl.Content = "Library Path";
                SupportPathIT_Stack.Visibility = Visibility.Collapsed;
                SupportPathInternal_Stack.Visibility = Visibility.Collapsed;
                LibraryPathIT_Stack.Visibility = Visibility.Collapsed;
                LibraryPathInternal_Stack.Visibility = Visibility.Collapsed;
                SupportPathReps_Stack.Margin = new Thickness(0, 10, 0, 0);
                QuavivanServerIP_Stack.Visibility = Visibility.Collapsed;
            }
            // The local AppData PlayDesigner folder, upper-cased and ending in a backslash.
            // OpenBtn_Click opens it in Explorer.
            AppdataPath.Text = (System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\").ToUpper();
            // The stored username is kept encrypted in the config and is decrypted with the class
            // salt for display. SaveProgramSettings encrypts it again with the same salt.
            PD_Username.Password = Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.PD_Username, salt);
            // Administrators, Developers and the dev user name see the price multiplier in blue,
            // even when the constructor hid it.
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.UserType.ToUpper() == "DEVELOPER" || PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                PricingSwitch.Margin = new Thickness(15, 0, 0, 0);
                PricingMultiplierStack.Visibility = Visibility.Visible;
                PriceAdjLabel.Foreground = _MainWindow.CustomBlue;
                tbPriceAdjustment.Foreground = _MainWindow.CustomBlue;
            }

            // Shows MainWindow's current multiplier. SaveProgramSettings stores this box into the
            // config when it is not empty.
            tbPriceAdjustment.Text = _MainWindow.PriceAdjustment.ToString();
            _Current2DBackgroundColor = _MainWindow.DesignTab2DBackgroundColor;
            _Current3DBackgroundColor = _MainWindow.DesignTab3DBackgroundColor;
            // The colors are copied before highlighting, because each highlight method compares
            // swatches against these fields.
            _MainMenuBarColor = _MainWindow.MainWindowMenuBar.Background.Convert_Brush_To_Color();
            HighlightColorSettings();
            // The pricing tooltip shows the adjustment to everyone but Reps.
            _ShowPricing = PDU.Instance.ShowPricing;
            if (_ShowPricing)
            {
                PricingSwitch.IsChecked = true;
                if (_MainWindow.TrueUserType.ToUpper() != "REP")
                    PricingSwitch.ToolTip = _MainWindow.PriceAdjustment.ToString();
            }
            else
            {
                PricingSwitch.IsChecked = false;
            }

            // The switch is set before its handlers are attached, and they also check
            // initializingSettings, so loading never writes UpdateLibraryTree.
            if (_MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree)
            {
                AutoUpdateLibrarySwitch.IsChecked = true;
            }
            else
            {
                AutoUpdateLibrarySwitch.IsChecked = false;
            }
            AutoUpdateLibrarySwitch.Checked += AutoUpdateLibrarySwitch_Checked;
            AutoUpdateLibrarySwitch.Unchecked += AutoUpdateLibrarySwitch_Unchecked;

            PopulatePlayDesignerConfig();
        }
        /// <summary>
        /// Copies the configuration fields, path strings and flags into the configuration panel's
        /// text boxes and checkboxes. Several checkboxes are assigned twice, and the later
        /// assignment decides what is shown.
        /// </summary>
        private void PopulatePlayDesignerConfig()
        {
            PlayDesignerConfigExt pd = _MainWindow.PlayDesignerConfigSettings;
            ApplicationVersion_Tb.Text = pd.ApplicationVersion;
            ApplicationFilenameIT_Tb.Text = pd.ApplicationFilenameIT;
            ApplicationFilenameInternal_Tb.Text = pd.ApplicationFilenameInternal;
            ApplicationFilenameRep_Tb.Text = pd.ApplicationFilenameRep;
            LauncherVersion_Tb.Text = pd.LauncherVersion;
            LauncherFilename_Tb.Text = pd.LauncherFilename;
            CPUInfo_Tb.Text = pd.CPUproperties;
            HDDInfo_Tb.Text = pd.HDDproperties;
            SFTP_Host_Tb.Text = pd.SFTP_Host;
            SFTP_Port_Tb.Text = pd.SFTP_Port.ToString();
            // Every SFTP credential box shows the config value after a pass through
            // Security.Encrypt with the class salt.
            Update_SFTP_Username_Tb.Text = Security.Encrypt(pd.Update_SFTP_Username, salt);
            Update_SFTP_Password_Tb.Text = Security.Encrypt(pd.Update_SFTP_Password, salt);
            XML_SFTP_Username_Tb.Text = Security.Encrypt(pd.XML_SFTP_Username, salt);
            XML_SFTP_Password_Tb.Text = Security.Encrypt(pd.XML_SFTP_Password, salt);
            LIBRARY_SFTP_Username_Tb.Text = Security.Encrypt(pd.LIBRARY_SFTP_Username, salt);
            LIBRARY_SFTP_Password_Tb.Text = Security.Encrypt(pd.LIBRARY_SFTP_Password, salt);
            SPECS_SFTP_Username_Tb.Text = Security.Encrypt(pd.SPECS_SFTP_Username, salt);
            SPECS_SFTP_Password_Tb.Text = Security.Encrypt(pd.SPECS_SFTP_Password, salt);
            IMAGES_SFTP_Username_Tb.Text = Security.Encrypt(pd.IMAGES_SFTP_Username, salt);
            IMAGES_SFTP_Password_Tb.Text = Security.Encrypt(pd.IMAGES_SFTP_Password, salt);
            DefaultWebsite_Tb.Text = pd.DefaultWebsite;
            DefaultWebsiteSearch_Tb.Text = pd.DefaultWebsiteSearch;
            QuavivanServerIP_Tb.Text = pd.QuavivanServerIP;
            SupportPathInternal_Tb.Text = PDU.Instance.Internal_ServerPath;
            SupportPathIT_Tb.Text = PDU.Instance.Dev_ServerPath;
            SupportPathReps_Tb.Text = PDU.Instance.Rep_ServerPath;
            LibraryPathInternal_Tb.Text = PDU.Instance.Internal_LibraryServerPath;
            LibraryPathIT_Tb.Text = PDU.Instance.Dev_LibraryServerPath;
            LibraryPathReps_Tb.Text = PDU.Instance.Rep_LibraryServerPath;
            SWView_Tb.Text = pd.SWView;
            SEView_Tb.Text = pd.SEView;
            NWView_Tb.Text = pd.NWView;
            NEView_Tb.Text = pd.NEView;
            CompanyName_Tb.Text = pd.CompanyName;
            RepAbbrev_Tb.Text = pd.RepAbbrev;
            LogoImagePath_Tb.Text = pd.LogoImagePath;
            SalesContact_Tb.Text = pd.SalesContact;
            PhoneNumber_Tb.Text = pd.PhoneNumber;
            FaxNumber_Tb.Text = pd.FaxNumber;
            EmailAddress_Tb.Text = pd.EmailAddress;
            AddressLine1_Tb.Text = pd.AddressLine1;
            AddressLine2_Tb.Text = pd.AddressLine2;
            AddressCity_Tb.Text = pd.AddressCity;
            AddressState_Tb.Text = pd.AddressState;
            AddresssZip_Tb.Text = pd.AddresssZip;
            ClientLetterBody_Tb.Text = pd.ClientLetterBody;
            PD_SerialNumber_Tb.Text = pd.PD_SerialNumber;
            PD_Username_Tb.Text = pd.PD_Username;
            AgeRangeDefault_Tb.Text = pd.AgeRangeDefault.ToString();
            MountingTypeDefault_Tb.Text = pd.MountingTypeDefault.ToString();
            SystemTypeDefault_Tb.Text = pd.SystemTypeDefault.ToString();
            ProductTypeDefault_Tb.Text = pd.ProductTypeDefault.ToString();
            // Shows the config's adjustment with MainWindow's current one in brackets, for example
            // "1.2 [1.35]".
            PriceAdjustment_Tb.Text = string.Format("{0} [{1}]", pd.PriceAdjustment, _MainWindow.PriceAdjustment);
            ShowPricing_Tb.Text = pd.ShowPricing.ToString();
            // Set again from the same config value further down; the second assignment is the one
            // that stands.
            if (_MainWindow.PlayDesignerConfigSettings.ColorWarning)
                ColorWarningCheckBox.IsChecked = true;
            else
                ColorWarningCheckBox.IsChecked = false;
            if (PDU.Instance.Show3DSelectionDims)
                SelectinBoxDimsCheckBox.IsChecked = true;
            else
                SelectinBoxDimsCheckBox.IsChecked = false;
            SystemSave_Tb.Text = pd.SystemSave.ToString();
            KCDFilename_Tb.Text = pd.KCDFilename;
            LastDataUpdate_Tb.Text = pd.LastDataUpdate;
            DesignTab2DBackground_Tb.Text = pd.DesignTab2DBackground.ToString();
            DesignTab2DBackground_Rect.Fill = ColorHelper.ConvertDrawingColorToBrush(pd.DesignTab2DBackground);
            DesignTab3DBackground_Tb.Text = pd.DesignTab3DBackground.ToString();
            DesignTab3DBackground_Rect.Fill = ColorHelper.ConvertDrawingColorToBrush(pd.DesignTab3DBackground);
            MainMenuBarColor_Tb.Text = pd.MainMenuBarColor.ToString();
            MainMenuBarColor_Rect.Fill = ColorHelper.ConvertDrawingColorToBrush(pd.MainMenuBarColor);
            if (pd.ColorWarning)
                ColorWarningCheckBox.IsChecked = true;
            else
                ColorWarningCheckBox.IsChecked = false;
            if (pd.GridBackground)
                GridCheckBox2D.IsChecked = true;
            else
                GridCheckBox2D.IsChecked = false;
            if (pd.HWAcceleration)
                HWACheckBox.IsChecked = true;
            else
                HWACheckBox.IsChecked = false;
            // These two override the grid and acceleration boxes just set from the config, so
            // MainWindow's live flags decide what is shown.
            if (_MainWindow.GridBackground)
                GridCheckBox2D.IsChecked = true;
            else
                GridCheckBox2D.IsChecked = false;
            if (_MainWindow.HWAcceleration)
                HWACheckBox.IsChecked = true;
            else
                HWACheckBox.IsChecked = false;
            if (pd.MOT_XY_to_0)
                FootingOrdinateSwitch.IsChecked = true;
            else
                FootingOrdinateSwitch.IsChecked = false;
        }

        /// <summary>
        /// Outlines each 2D swatch whose fill matches the current 2D color in red, green and blue,
        /// ignoring alpha, with a 2-pixel cyan stroke. All other swatches get a 1-pixel light grey
        /// stroke. Every child of the panel is cast to Rectangle, so any other element throws
        /// during the loop.
        /// </summary>
        private void HighlightDesignTab2DColorSettings()
        {
            foreach (Rectangle child in DesignTab2DBackgroundColors.Children)
            {
                if (child.Fill.Convert_Brush_To_SolidColorBrush().Color.R == _Current2DBackgroundColor.Color.R && 
                        child.Fill.Convert_Brush_To_SolidColorBrush().Color.G == _Current2DBackgroundColor.Color.G && 
                        child.Fill.Convert_Brush_To_SolidColorBrush().Color.B == _Current2DBackgroundColor.Color.B)
                {
                    child.StrokeThickness = 2;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 200, 255));
                }
                else
                {
                    child.StrokeThickness = 1;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                }
            }
        }

        /// <summary>
        /// Same as the 2D version but for the 3D swatch panel and the current 3D color.
        /// </summary>
        private void HighlightDesignTab3DColorSettings()
        {
            foreach (Rectangle child in DesignTab3DBackgroundColors.Children)
            {
                if (child.Fill.Convert_Brush_To_SolidColorBrush().Color.R == _Current3DBackgroundColor.Color.R && 
                        child.Fill.Convert_Brush_To_SolidColorBrush().Color.G == _Current3DBackgroundColor.Color.G && 
                        child.Fill.Convert_Brush_To_SolidColorBrush().Color.B == _Current3DBackgroundColor.Color.B)
                {
                    child.StrokeThickness = 2;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 200, 255));
                }
                else
                {
                    child.StrokeThickness = 1;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                }
            }
        }

        /// <summary>
        /// Unlike the design tab versions, this compares whole System.Drawing.Color values with ==
        /// rather than separate channels.
        /// </summary>
        private void HighlightMainWindowBarColorSettings()
        {
            foreach (Rectangle child in MainWindowMenuColors.Children)
            {
                if (child.Fill.Convert_Brush_To_Color() == _MainMenuBarColor)
                {
                    child.StrokeThickness = 2;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 200, 255));
                }
                else
                {
                    child.StrokeThickness = 1;
                    child.Stroke = new SolidColorBrush(System.Windows.Media.Colors.LightGray);
                }
            }
        }

        /// <summary>
        /// Refreshes all three swatch groups; the constructor calls it once the current colors are
        /// known.
        /// </summary>
        private void HighlightColorSettings()
        {
            HighlightDesignTab2DColorSettings();
            HighlightDesignTab3DColorSettings();
            HighlightMainWindowBarColorSettings();
        }

        /// <summary>
        /// Resizes an expander and the window from its Tag, written as "height|delta|sign". With
        /// "300|270|+", expanding sets the expander to 300 and grows the window by 270. After the
        /// collapse handler sets the sign to "-", the expander drops to 30, the window shrinks by
        /// 270 and the sign is reset to "+". A Tag with fewer than three parts, or non-numeric
        /// sizes, throws. A null Tag is skipped.
        /// </summary>
        private void SettingsExpander(Expander exp)
        {
            if (exp.Tag != null)
            {
                List<string> tagValues = exp.Tag.ToString().Split('|').ToList();
                double exp1 = Convert.ToDouble(tagValues[0]);
                double exp2 = Convert.ToDouble(tagValues[1]);

                exp.Height = exp1;
                string s = tagValues[2];
                switch (s)
                {
                    case "+":
                        Height = Height + exp2;
                        break;
                    // The expander height is first set to the tag height above and then to 30, so
                    // a collapsed expander is always 30 high.
                    case "-":
                        exp.Height = 30;
                        Height = Height - exp2;
                        string cv = exp.Tag.ToString();
                        List<string> cvs = cv.Split('|').ToList();
                        // Restoring "+" readies the tag for the next expand, so each
                        // expand/collapse pair changes the window height by zero overall.
                        exp.Tag = string.Format("{0}|{1}|{2}", cvs[0], cvs[1], "+");
                        break;
                }
            }
        }

        /// <summary>
        /// Tags are read as given, so the window grows only while the tag sign is "+".
        /// </summary>
        private void SettingsExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender is Expander)
            {
                Expander exp = sender as Expander;
                SettingsExpander(exp);
            }
        }

        /// <summary>
        /// Marks the tag "-" so SettingsExpander shrinks rather than grows, then lets
        /// SettingsExpander restore "+".
        /// </summary>
        private void SettingsExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (sender is Expander)
            {
                Expander exp = sender as Expander;
                if (exp.Tag != null)
                {
                    string cv = exp.Tag.ToString();
                    List<string> cvs = cv.Split('|').ToList();
                    exp.Tag = string.Format("{0}|{1}|{2}", cvs[0], cvs[1], "-");
                    SettingsExpander(exp);
                }
            }
        }

        /// <summary>
        /// Switches the effective user type to the clicked button's caption, after a confirmation,
        /// and only while the tab control holds no more than one tab. It then reloads the main
        /// window's data for that type, saves the config and closes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_MainWindow.tabControl.Items.Count > 1)
            {
                MessageBox.Show("Close the current project before attempting to change UserType.", "Cannot switch UserType");
            }
            else
            {
                MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you wish to switch the UserType to {0}?", (sender as Button).Content.ToString()), "Switch UserType", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    string userType = (sender as Button).Content.ToString();

                    SwitchButtonStyles(userType);

                    // An empty caption leaves the config override unchanged, but
                    // PDU.Instance.UserType below is still set to it.
                    if (userType != string.Empty)
                    {
                        _MainWindow.PlayDesignerConfigSettings.UserTypeOverride = userType;
                    }
                    // This retries once, after a delay, if no user data comes back. A second null
                    // leaves the fetched data unapplied.
                    PlayDesignerUserExt pdue = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, _MainWindow);
                    if (pdue == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        pdue = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, _MainWindow);
                    }
                    if (pdue != null)
                    {
                        PDU.Clone(pdue);
                        _MainWindow.GetKCDToDWGSettings();
                    }
                    // Assigned after any Clone, so PDU.Instance ends with the chosen type whatever
                    // the fetched data held.
                    PDU.Instance.UserType = userType;
                    // The reload order is kept: security and the main load first, then the
                    // library, mate rules, replacement log, pricing and colors, then the wait
                    // indicator is cleared and the main panel re-enabled before the config is
                    // saved.
                    _MainWindow.SecurityCheck(false);
                    _MainWindow.LoadMain(false);
                    _MainWindow.RefreshComponentLibrary();
                    ComponentDataDictionary.Instance.ReadMateTypeRulesFromXML(_MainWindow.SupportPath);
                    _MainWindow.GetReplacementLogFromXML();
                    _MainWindow.RefreshSQLPricing();
                    _MainWindow.GetColorDataFromXML();
                    _MainWindow.ResetWaitIndicator("");
                    _MainWindow.WaitIndicator.Visibility = Visibility.Hidden;
                    _MainWindow.PlayDesignerMain.IsEnabled = true;
                    _MainWindow.SavePlayDesignerConfig();

                    MessageBox.Show(string.Format("The UserType has been set to {0}", userType), "UserType Set", MessageBoxButton.OK);
                    Close();
                }
            }
        }

        /// <summary>
        /// Applies a swatch at once by its Tag. "2D" updates the 2D field, the highlights, every
        /// design tab's 2D background, the tab control and the front image border. "3D" updates the
        /// 3D field, the highlights and every design tab's 3D background. Any other tag, or none,
        /// is ignored.
        /// </summary>
        private void ColorBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender is Rectangle) && (sender as Rectangle).Tag != null)
            {
                string printType = (sender as Rectangle).Tag.ToString();

                switch (printType)
                {
                    case "2D":
                        _Current2DBackgroundColor = (sender as Rectangle).Fill.Convert_Brush_To_SolidColorBrush();
                        HighlightDesignTab2DColorSettings();
                        _MainWindow.refreshAllDesignTab2DBackgroundColors(_Current2DBackgroundColor);
                        _MainWindow.DesignTab2DBackgroundColor = _Current2DBackgroundColor;
                        _MainWindow.tabControl.Background = _Current2DBackgroundColor;
                        _MainWindow.FrontImageBorder.Background = _Current2DBackgroundColor;
                        break;

                    case "3D":
                        _Current3DBackgroundColor = (sender as Rectangle).Fill.Convert_Brush_To_SolidColorBrush();
                        HighlightDesignTab3DColorSettings();
                        _MainWindow.refreshAllDesignTab3DBackgroundColors(_Current3DBackgroundColor);
                        _MainWindow.DesignTab3DBackgroundColor = _Current3DBackgroundColor;
                        break;
                }
            }
        }

        /// <summary>
        /// Repaints the main menu bar with the clicked swatch's brush at once. The System.Drawing
        /// copy is kept for saving.
        /// </summary>
        private void MainColorBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _MainMenuBarColor = (sender as Rectangle).Fill.Convert_Brush_To_Color();
            HighlightMainWindowBarColorSettings();
            _MainWindow.MainWindowMenuBar.Background = (sender as Rectangle).Fill;
        }

        private void InformUser()
        {
        }

        /// <summary>
        /// Turns pricing on in PDU.Instance and the status labels, then re-prices every open design
        /// tab. Nothing happens when the database forbids pricing, though the switch itself stays
        /// checked.
        /// </summary>
        private void PricingSwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (!_MainWindow.NoPricingPerDb)
            {
                _ShowPricing = true;
                PDU.Instance.ShowPricing = true;
                _MainWindow.lblPricingStatus.Content = "Pricing Enabled";
                _MainWindow.ExchangeRateLbl.Content = string.Format("0 : {0}", _MainWindow.PlayDesignerConfigSettings.PriceAdjustment);
                foreach (TabItem tab in _MainWindow.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        dt.PDPricingHStack.Opacity = 1;
                        dt.statusPrice.Opacity = 1;
                        dt.btnRefreshPricing.IsEnabled = true;

                        // The tab's manual overrides are added to the calculated price. With
                        // overrides of 50 and 25 on a calculated 1000, the tab shows 1075 in the
                        // current culture's currency format.
                        double finalPricingOverride = 0.0d;
                        foreach (PlayDesignerData.PricingOverride p in dt.PricingOverrides)
                        {
                            finalPricingOverride += p.Override;
                        }
                        double val = (double)0;
                        // Pricing mode "1" calculates with the true flag, and any other mode
                        // except "0" with false. With mode "0" and ShowPricing true, none of these
                        // branches runs and the price text is left as it was.
                        if (PDU.Instance.Pricing == "1" && PDU.Instance.ShowPricing)
                        {
                            val = DesignTabFunctions.CalculatePricing(dt, true);
                            dt.statusPrice.Text = (val + finalPricingOverride).ToString("C");
                        }
                        else if (PDU.Instance.Pricing != "0" && PDU.Instance.ShowPricing)
                        {
                            val = DesignTabFunctions.CalculatePricing(dt, false);
                            dt.statusPrice.Text = (val + finalPricingOverride).ToString("C");
                        }
                        else if (PDU.Instance.Pricing == "0" && !PDU.Instance.ShowPricing)
                            dt.statusPrice.Text = val.ToString("C");

                        // The price is drawn in blue only when both the override total and the
                        // calculated value are positive; otherwise it is drawn in black.
                        if (finalPricingOverride > 0 && val > 0)
                        {
                            dt.statusPrice.Foreground = System.Windows.Media.Brushes.Blue;
                        }
                        else dt.statusPrice.Foreground = System.Windows.Media.Brushes.Black;

                        dt.btnShowPricing.IsChecked = true;
                        dt.btnShowPricing.IsHitTestVisible = true;
                        dt.btnShowPricing.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Turns pricing off in PDU.Instance and the labels, then hides, zeroes and disables the
        /// pricing controls on every open design tab. It is skipped when the database forbids
        /// pricing.
        /// </summary>
        private void PricingSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!_MainWindow.NoPricingPerDb)
            {
                _ShowPricing = false;
                PDU.Instance.ShowPricing = false;
                _MainWindow.lblPricingStatus.Content = "Pricing Disabled";
                _MainWindow.ExchangeRateLbl.Content = string.Format("0 : 0.00");
                PDU.Instance.ShowPricing = false;
                foreach (TabItem tab in _MainWindow.tabControl.Items)
                {
                    if (tab is DesignTab)
                    {
                        DesignTab dt = tab as DesignTab;
                        dt.PDPricingHStack.Opacity = 0;
                        dt.btnRefreshPricing.IsEnabled = false;
                        dt.statusPrice.Opacity = 0;
                        dt.statusPrice.Text = "0";
                        dt.btnShowPricing.IsChecked = false;
                        dt.btnShowPricing.IsHitTestVisible = false;
                        dt.btnShowPricing.Opacity = 0.3;
                    }
                }
            }
        }

        private void SupportPathSaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved unless the typed directory exists. Only a Rep's path is written,
            // into the Rep support path; other user types save the config without it.
            if (System.IO.Directory.Exists(SupportPath.Text))
            {
                if (PDU.Instance.UserType.ToUpper() == "REP")
                    _MainWindow.PlayDesignerConfigSettings.SupportPathReps = SupportPath.Text;
                _MainWindow.SavePlayDesignerConfig();
            }
            else
                MessageBox.Show("The Support Path you entered does not exist. Please correct the path and try saving again. ", "Cannot Save Support Path", MessageBoxButton.OK, MessageBoxImage.Stop);
        }

        /// <summary>
        /// ApplicationSettingsBase.Upgrade copies the user's settings from the previous application
        /// version into the current one.
        /// </summary>
        private void PropertiesUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult updateSettings = MessageBox.Show("Copy the Program Settings from the previous Version?", "Update Program Settings", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (updateSettings == MessageBoxResult.Yes)
            {
                PlayDesigner.Properties.Settings.Default.Upgrade();
            }
        }

        /// <summary>
        /// Dispatches on the button's Name and opens Explorer at the path shown in the matching
        /// text box; other names do nothing.
        /// </summary>
        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as Button).Name)
            {
                case "OpenAppdataBtn":
                    Process.Start("explorer", AppdataPath.Text);
                    break;
                case "OpenLibraryBtn":
                    Process.Start("explorer", LocalLibraryLocation.Text);
                    break;
            }
        }

        /// <summary>
        /// Writes the window's remaining values into PlayDesignerConfigSettings and MainWindow,
        /// mirroring most of them into a ProgramDataType, then saves the config. It runs only from
        /// SaveExitBtn_Click, after the multipliers and company name are set.
        /// </summary>
        private void SaveProgramSettings()
        {
            ProgramDataType pdt = new ProgramDataType
            {
                AddressCity = _MainWindow.PlayDesignerConfigSettings.AddressCity,
                AddressLine1 = _MainWindow.PlayDesignerConfigSettings.AddressLine1,
                AddressLine2 = _MainWindow.PlayDesignerConfigSettings.AddressLine2,
                AddressState = _MainWindow.PlayDesignerConfigSettings.AddressState,
                AddresssZip = _MainWindow.PlayDesignerConfigSettings.AddresssZip,
                CompanyName = _MainWindow.PlayDesignerConfigSettings.CompanyName,
                RepAbbrev = _MainWindow.PlayDesignerConfigSettings.RepAbbrev,
                EmailAddress = _MainWindow.PlayDesignerConfigSettings.EmailAddress,
                PhoneNumber = _MainWindow.PlayDesignerConfigSettings.PhoneNumber,
                FaxNumber = _MainWindow.PlayDesignerConfigSettings.FaxNumber,
                SalesContact = _MainWindow.PlayDesignerConfigSettings.SalesContact,
                LogoImagePath = _MainWindow.PlayDesignerConfigSettings.LogoImagePath
            };
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR")
            {
                pdt.CurrentSupportPath = PDU.Instance.Dev_ServerPath;
            }
            else if (PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD")
            {
                pdt.CurrentSupportPath = PDU.Instance.Internal_ServerPath;
            }
            else if (PDU.Instance.UserType.ToUpper() != "REP")
            {
                pdt.CurrentSupportPath = PDU.Instance.Rep_ServerPath;
            }
            pdt.ClientLetterBody = _MainWindow.PlayDesignerConfigSettings.ClientLetterBody;
            pdt.AgeRangeDefault = _MainWindow.PlayDesignerConfigSettings.AgeRangeDefault.ToString();
            pdt.MountingTypeDefault = _MainWindow.PlayDesignerConfigSettings.MountingTypeDefault.ToString();
            // The config keeps the username encrypted with the class salt, while the
            // ProgramDataType and the Username property get the plain value.
            _MainWindow.PlayDesignerConfigSettings.PD_Username = Security.Encrypt(PD_Username.Password, salt);
            pdt.PD_Username = PD_Username.Password;
            Username = PD_Username.Password;
            // The box is kept within 0 to 3 by its TextChanged handler. Convert.ToInt32 rounds
            // half to even, so 2.5 is stored as 2 and 1.5 as 2.
            pdt.RoofHeightOverride = Convert.ToInt32(Convert.ToDouble(RoofHeightOverrideTb.Text));
            _MainWindow.RoofHeightOverride = pdt.RoofHeightOverride;
            _MainWindow.PlayDesignerConfigSettings.RoofHeightOverride = pdt.RoofHeightOverride;

            // The chosen WPF brushes are converted to System.Drawing colors, because the config
            // stores colors in that form.
            System.Drawing.Color color2D = ColorHelper.Convert_SolidColorBrush_To_Color(_Current2DBackgroundColor);
            _MainWindow.PlayDesignerConfigSettings.DesignTab2DBackground = color2D;
            pdt.DesignTab2DBackground = color2D;

            System.Drawing.Color color3D = ColorHelper.Convert_SolidColorBrush_To_Color(_Current3DBackgroundColor);
            _MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground = color3D;
            pdt.DesignTab3DBackground = color3D;

            _MainWindow.PlayDesignerConfigSettings.MainMenuBarColor = _MainMenuBarColor;
            pdt.MainMenuBarColor = _MainMenuBarColor;
            // Each checkbox is read with GetValueOrDefault, so an indeterminate state saves as
            // false.
            if (ColorWarningCheckBox.IsChecked.GetValueOrDefault())
                _MainWindow.PlayDesignerConfigSettings.ColorWarning = true;
            else
                _MainWindow.PlayDesignerConfigSettings.ColorWarning = false;

            if (GridCheckBox2D.IsChecked.GetValueOrDefault())
            {
                _MainWindow.PlayDesignerConfigSettings.GridBackground = true;
                _MainWindow.GridBackground = true;
            }
            else
            {
                _MainWindow.PlayDesignerConfigSettings.GridBackground = false;
                _MainWindow.GridBackground = false;
            }

            if (HWACheckBox.IsChecked.GetValueOrDefault())
            {
                _MainWindow.PlayDesignerConfigSettings.HWAcceleration = true;
            }
            else
            {
                _MainWindow.PlayDesignerConfigSettings.HWAcceleration = false;
            }

            if (FootingOrdinateSwitch.IsChecked.GetValueOrDefault())
            {
                _MainWindow.PlayDesignerConfigSettings.MOT_XY_to_0 = true;
            }
            else
            {
                _MainWindow.PlayDesignerConfigSettings.MOT_XY_to_0 = false;
            }

            try
            {
                // An empty box keeps the previous adjustment. Text that does not parse shows an
                // error, but the rest of the save still runs.
                if (tbPriceAdjustment.Text != "")
                {
                    _MainWindow.PlayDesignerConfigSettings.PriceAdjustment = Convert.ToDouble(tbPriceAdjustment.Text);
                    pdt.PriceAdjustment = Convert.ToDouble(tbPriceAdjustment.Text);
                }
            }
            catch
            {
                MessageBox.Show("Error converting text to double", "Conversion Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            if (GridCheckBox2D.IsChecked.GetValueOrDefault())
                pdt.GridBackground = true;
            else
                pdt.GridBackground = false;
            // _ShowPricing follows the pricing switch handlers, so this stores the switch state
            // whenever the database allowed pricing.
            _MainWindow.PlayDesignerConfigSettings.ShowPricing = _ShowPricing;
            pdt.ShowPricing = _ShowPricing;

            _MainWindow.SavePlayDesignerConfig();
        }

        /// <summary>
        /// Commits the settings: it pushes the pricing state and units into the config, stores the
        /// validated 2D and 3D multipliers, sets RefreshPricing for the caller, saves through
        /// SaveProgramSettings and closes.
        /// </summary>
        private void SaveExitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Set before GetUserPricingInformation runs, so that call sees the final switch state.
            PDU.Instance.ShowPricing = _ShowPricing;
            _MainWindow.GetUserPricingInformation();
            _MainWindow.PlayDesignerConfigSettings.MetricUnits = _MainWindow.MetricUnits;
            int c2D = 5;
            int c3D = 5;
            // Digits only; any other character skips the block and leaves the stored multiplier
            // unchanged. An empty box passes the check, TryParse sets 0, and 0 is stored. A value
            // over 5 is capped: "7" becomes 5 and the box shows "5".
            if(!System.Text.RegularExpressions.Regex.IsMatch(tb2DOutputMultiplier.Text, "[^0-9]")) // check to see if the string has any non numeric charaters in it
            {
                int.TryParse(tb2DOutputMultiplier.Text.Trim(), out c2D);
                if (c2D > 5)
                {
                    c2D = 5;
                    tb2DOutputMultiplier.Text = c2D.ToString();
                }
                // With export on, the single digit is doubled, so "3" is stored as 33. This is the
                // two-digit form SetInitialValues reads back. A two-digit entry such as "12" was
                // already capped to 5 above.
                if (Export2DImagesSwitch.IsChecked.GetValueOrDefault() && tb2DOutputMultiplier.Text.Trim().Length == 1)
                    int.TryParse(tb2DOutputMultiplier.Text.Trim() + tb2DOutputMultiplier.Text.Trim(), out c2D);
                _MainWindow.PlayDesignerConfigSettings.Output2DMultiplier = c2D;
                _MainWindow.PlayDesignerConfigSettings.OutputMultiplier = c2D.ToString();
            }
            // Same rules as the 2D multiplier, except no OutputMultiplier string is written for
            // 3D.
            if(!System.Text.RegularExpressions.Regex.IsMatch(tb3DOutputMultiplier.Text, "[^0-9]")) // check to see if the string has any non numeric charaters in it
            {
                int.TryParse(tb3DOutputMultiplier.Text.Trim(), out c3D); 
                if (c3D > 5)
                {
                    c3D = 5;
                    tb3DOutputMultiplier.Text = c3D.ToString();
                }
                if (Export3DImagesSwitch.IsChecked.GetValueOrDefault() && tb3DOutputMultiplier.Text.Trim().Length == 1)
                    int.TryParse(tb3DOutputMultiplier.Text.Trim() + tb3DOutputMultiplier.Text.Trim(), out c3D);
                _MainWindow.PlayDesignerConfigSettings.Output3DMultiplier = c3D;
            }
            if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
                _MainWindow.PlayDesignerConfigSettings.CompanyName = PDU.Instance.Company_Name.Trim();
            // RefreshPricing is true only when pricing was off as the window opened and the switch
            // is now on.
            if ((!PricingEnabled) && PricingSwitch.IsChecked.GetValueOrDefault())
            {
                RefreshPricing = true;
            }
            else
                RefreshPricing = false;
            SaveProgramSettings();
            if (_InitialPAValue != tbPriceAdjustment.Text)
                InformUser();
            Close();
        }

        /// <summary>
        /// Discards the typed username by restoring it from the stored encrypted value. Other
        /// changes already applied by handlers stay in MainWindow and the config.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Username = Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.PD_Username, salt);
            Close();
        }

        /// <summary>
        /// Runs after every Close, including from Save and Cancel, so Username always ends as the
        /// decrypted stored value.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Username = Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.PD_Username, salt);
            GC.Collect();
        }

        /// <summary>
        /// Color-warning changes go straight to the config once loading is finished; changes made
        /// while loading are ignored.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if(!initializingSettings) _MainWindow.PlayDesignerConfigSettings.ColorWarning = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if(!initializingSettings) _MainWindow.PlayDesignerConfigSettings.ColorWarning = false;
        }

        /// <summary>
        /// Stores the library auto-update choice in the config, except during loading.
        /// </summary>
        private void AutoUpdateLibrarySwitch_Checked(object sender, RoutedEventArgs e)
        {
            if (!initializingSettings)
            {
                _MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree = true;
            }
        }

        private void AutoUpdateLibrarySwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!initializingSettings)
            {
                _MainWindow.PlayDesignerConfigSettings.UpdateLibraryTree = false;
            }
        }

        /// <summary>
        /// Keeps the roof height between 0 and 3. "2.5" stays 2.5, while "5", "-1" or unparseable
        /// text such as "abc" all become "0", since TryParse yields 0 on failure.
        /// </summary>
        private void RoofHeightOverrideTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                double p;
                double.TryParse(RoofHeightOverrideTb.Text, out p);
                if (p <= 3 && p >= 0)
                    tb.Text = string.Format("{0}", p);
                else
                    tb.Text = "0";
            }
        }

        /// <summary>
        /// Applies the grid at once and redraws every 2D design tab. Unlike the guarded checkbox
        /// handlers, it does not consult initializingSettings.
        /// </summary>
        private void GridCheckBox2D_Checked(object sender, RoutedEventArgs e)
        {
            _MainWindow.GridBackground = true;
            _MainWindow.PlayDesignerConfigSettings.GridBackground = true;
            _MainWindow.refreshAllDesignTab2DBackgroundColors(_Current2DBackgroundColor);
        }

        private void GridCheckBox2D_Unchecked(object sender, RoutedEventArgs e)
        {
            _MainWindow.GridBackground = false;
            _MainWindow.PlayDesignerConfigSettings.GridBackground = false;
            _MainWindow.refreshAllDesignTab2DBackgroundColors(_Current2DBackgroundColor);
        }

        /// <summary>
        /// Applies hardware acceleration to MainWindow and the config at once. It does not consult
        /// initializingSettings.
        /// </summary>
        private void HWACheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _MainWindow.HWAcceleration = true;
            _MainWindow.PlayDesignerConfigSettings.HWAcceleration = true;
        }

        private void HWACheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _MainWindow.HWAcceleration = false;
            _MainWindow.PlayDesignerConfigSettings.HWAcceleration = false;
        }

        /// <summary>
        /// Shows or hides selection-box dimensions through PDU.Instance once loading is finished.
        /// </summary>
        private void SelectinBoxDimsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if(!initializingSettings)PDU.Instance.Show3DSelectionDims = true;
        }

        private void SelectinBoxDimsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!initializingSettings)PDU.Instance.Show3DSelectionDims = false;
        }

        /// <summary>
        /// The salt passed to every Security.Encrypt and Security.Decrypt call in this class.
        /// Changing it means values stored under the old one no longer decrypt.
        /// </summary>
        private static string salt = "SALT_PLACEHOLDER";
    }
}
