using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace PlayDesigner
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;

    /// <summary>
    /// Start-up and upkeep of the main window: the registration check, the data the start loads
    /// from the server, the config file, the connection checks and the wait indicator.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Fields

        private List<string> _EULA = new List<string>();
        private System.Threading.Timer _connectionTimer = null;

        #endregion

        #region Permissions

        /// <summary>
        /// The values of the permission columns of the users' Permissions table: the PDM menu
        /// items show for a PDMAccess of 1, and their handlers ask for FULL_ACCESS.
        /// </summary>
        public enum PermissionStatus
        {
            NO_ACCESS = 0,
            FULL_ACCESS = 1
        }

        #endregion

        #region Security

        /// <summary>
        /// The registration check of the start. The hardware identity of this machine is read
        /// into PDU first (the user row is looked up by it), then SecurityCheck matches it.
        /// </summary>
        private void InitializeSecurityCheck(bool readHardware, bool startUp)
        {
            if (readHardware)
            {
                string systemDrive = Path.GetPathRoot(Environment.SystemDirectory);
                HardwareCredentials hardware = global::Security.Hardware.GetPlayDesignerCredentials(systemDrive);
                PDU.Instance.HardwareID = hardware.HardwareID;
                PDU.Instance.CPU_ID = hardware.CPUID;
                PDU.Instance.HDD_Name = hardware.HDD_Name;
                PDU.Instance.HDD_Serial = hardware.HDD_Serial;
                PDU.Instance.BIOS_SM = hardware.BIOS_SM;
                PDU.Instance.BIOS_Serial = hardware.BIOS_Serial;
                PDU.Instance.BIOS_Caption = hardware.BIOS_Caption;
                PDU.Instance.BIOS_Maker = hardware.BIOS_Maker;
            }
            SecurityCheck(startUp);
        }

        /// <summary>
        /// Looks up the user row registered to this machine (matched on HardwareID, HDD_Serial and
        /// HDD_Name, and its Cypher checked against User_Name) and makes it the current user. A
        /// machine with no matching row, or a row whose Cypher fails, ends the program.
        /// </summary>
        public void SecurityCheck(bool startUp)
        {
            PlayDesignerUserExt userData = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);
            if (userData == null || userData.User_Name == string.Empty)
            {
                MessageBox.Show("This computer is not registered to use PlayDesigner.\nPlayDesigner will now close.", "PlayDesigner Registration", MessageBoxButton.OK, MessageBoxImage.Stop);
                _CanClose = true;
                KillApp("Not registered");
                return;
            }

            PDU.Clone(userData);
            // The user's rights (PDM access...) are the user's row of the Permissions table; a
            // failed read keeps the default, no access.
            SQLTables.PlayDesignerPermissions permissions = SQL_Quavivan.GetPlayDesignerPermissions(_PermissionsTableName, PDU.Instance);
            if (permissions != null)
                PDU.Instance.Permissions = permissions;
            _authorizedID = PDU.Instance.HardwareID;
            _TrueUserType = userData.TrueUserType;

            double priceAdjustment;
            if (double.TryParse(PDU.Instance.PriceAdjustment, out priceAdjustment))
                _PriceAdjustment = priceAdjustment;
            _NoPricingPerDb = PDU.Instance.Pricing != "1";

            if (startUp)
                GetKCDToDWGSettings();
        }

        /// <summary>
        /// Asks for the user name and serial number until the user gives the ones registered to
        /// this machine; a good pair is stored (encrypted) in the config. True when they match.
        /// </summary>
        private bool AskUserToEnterGoodCredentials()
        {
            List<FieldType> fields = new List<FieldType>
            {
                new FieldType { Name = "UserName", Description = "User Name", FieldWidth = 250, Value = string.Empty },
                new FieldType { Name = "SerialNumber", Description = "Serial Number", FieldWidth = 250, Value = string.Empty }
            };
            global::LibraryManager.Helpers.UserPromptWindow upw = new global::LibraryManager.Helpers.UserPromptWindow("Enter your PlayDesigner credentials", fields, true, false, 400, 200);
            upw.ShowDialog();

            string userName = upw.Fields["UserName"].Value.Trim();
            string serialNumber = upw.Fields["SerialNumber"].Value.Trim();
            // The pair is checked against the user row registered to this machine, not against
            // the name just typed in the settings.
            PlayDesignerUserExt registered = SQL_Quavivan.GetPlayDesignerUserData(PDU.Instance.PDUsersTableName, PDU.Instance, this);
            if (registered != null && userName.ToUpper() == registered.User_Name.ToUpper() && serialNumber == registered.SerialNumber)
            {
                PDU.Instance.User_Name = registered.User_Name;
                PlayDesignerConfigSettings.PD_Username = Security.Encrypt(PDU.Instance.User_Name, PlayDesignerConfigSettings.Salt);
                PlayDesignerConfigSettings.PD_SerialNumber = Security.Encrypt(registered.SerialNumber, PlayDesignerConfigSettings.Salt);
                SavePlayDesignerConfig();
                return true;
            }
            MessageBox.Show("The user name or serial number does not match the registration of this computer.", "PlayDesigner Credentials", MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        /// <summary>
        /// The KCD to DWG conversion is offered only while the service reports it active and to
        /// users whose registration allows it; an inactive service clears the user's flag.
        /// </summary>
        public void GetKCDToDWGSettings()
        {
            if (!SQL_Quavivan.KCDToDWGActive())
                PDU.Instance.KCDDWG = false;
            Visibility kcdToDwg = PDU.Instance.KCDDWG ? Visibility.Visible : Visibility.Collapsed;
            ConvertKCDtoDWG.Visibility = kcdToDwg;
            KCDToDWGSep.Visibility = kcdToDwg;
        }

        #endregion

        #region Server data

        private void GetPlayDesignerEULA(bool showTime)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            _EULA = SQL_Quavivan.Get_PD_EULA();
            while (_EULA == null)
            {
                Utilities.Utilities.ThreadDelay();
                _EULA = SQL_Quavivan.Get_PD_EULA();
                if (_EULA == null && MessageBox.Show("PlayDesigner could not load the EULA data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    _CanClose = true;
                    KillApp("EULA data not available");
                    break;
                }
            }
            stopwatch.Stop();
            if (showTime) Utilities.Utilities.WriteTimeToConsole(stopwatch, "GetPlayDesignerEULA");
        }

        private void GetPlayDesignerAnnouncements(bool showTime)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            _Announcements = SQL_Quavivan.Get_PD_Announcements(PDU.Instance.AnnouncementsTable);
            while (_Announcements == null)
            {
                Utilities.Utilities.ThreadDelay();
                _Announcements = SQL_Quavivan.Get_PD_Announcements(PDU.Instance.AnnouncementsTable);
                if (_Announcements == null && MessageBox.Show("PlayDesigner could not load the announcements data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    _CanClose = true;
                    KillApp("Announcements data not available");
                    break;
                }
            }
            _AnnouncementSubdata = SQL_Quavivan.Get_PD_Announcement_Subdata(PDU.Instance.AnnouncementsSubTable);
            while (_AnnouncementSubdata == null)
            {
                Utilities.Utilities.ThreadDelay();
                _AnnouncementSubdata = SQL_Quavivan.Get_PD_Announcement_Subdata(PDU.Instance.AnnouncementsSubTable);
                if (_AnnouncementSubdata == null && MessageBox.Show("PlayDesigner could not load the announcement detail data.\nTry again?", "Data Not Available", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    _CanClose = true;
                    KillApp("Announcement detail data not available");
                    break;
                }
            }
            stopwatch.Stop();
            if (showTime) Utilities.Utilities.WriteTimeToConsole(stopwatch, "GetPlayDesignerAnnouncements");
        }

        /// <summary>
        /// Reloads the pricing from the server, with the progress shown in the wait indicator.
        /// </summary>
        private void RefreshPlayDesignerData()
        {
            DesignTabFunctions.RefreshData(this, true, true);
        }

        /// <summary>
        /// Every open design tab rebuilds its component library.
        /// </summary>
        public void RefreshComponentLibrary()
        {
            foreach (object item in tabControl.Items)
            {
                if (item is DesignTab)
                    (item as DesignTab).RefreshComponentLibrary();
            }
        }

        /// <summary>
        /// The distributor of the open KCD becomes the distributor of the config.
        /// </summary>
        private PlayDesignerConfigExt GetDistributorInfoFromDealerInformation(PlayDesignerConfigExt config)
        {
            config.CompanyName = ProjectProperties.Instance.DealerInformation_CompanyName;
            config.RepAbbrev = ProjectProperties.Instance.DealerInformation_RepAbbrev;
            config.SalesContact = ProjectProperties.Instance.DealerInformation_SalesContactName;
            return config;
        }

        #endregion

        #region Config file

        public void SavePlayDesignerConfig()
        {
            StaticSavePlayDesignerConfig();
        }

        /// <summary>
        /// Writes the settings to %LOCALAPPDATA%\PlayDesigner\PlayDesigner.config in the layout that
        /// LoadPlayDesignerConfig reads. The server credentials and the user type override are
        /// written encrypted with the config's salt, as they are read; the SFTP host and port are
        /// held encrypted and written as held.
        /// </summary>
        public static void StaticSavePlayDesignerConfig()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayDesigner");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            PlayDesignerConfigExt c = _PlayDesignerConfigSettings;
            string salt = PlayDesignerConfig.salt;
            Func<string, string> encrypt = value => string.IsNullOrEmpty(value) ? string.Empty : Security.Encrypt(value, salt);
            Func<System.Drawing.Color, string> argb = color => string.Format("{0},{1},{2},{3}", color.A, color.R, color.G, color.B);

            XDocument settingsFile = new XDocument(
                new XElement("PlayDesigner",
                    new XElement("Settings",
                        new XElement("Version",
                            new XElement("ApplicationVersion", c.ApplicationVersion ?? string.Empty),
                            new XElement("ApplicationFilenameIT", c.ApplicationFilenameIT ?? string.Empty),
                            new XElement("ApplicationFilenameInternal", c.ApplicationFilenameInternal ?? string.Empty),
                            new XElement("ApplicationFilenameRep", c.ApplicationFilenameRep ?? string.Empty),
                            new XElement("UserTypeOverride", encrypt(c.UserTypeOverride)),
                            new XElement("LauncherVersion", c.LauncherVersion ?? string.Empty),
                            new XElement("LauncherFilename", c.LauncherFilename ?? string.Empty)),
                        new XElement("Server",
                            new XElement("SFTP_Host", c.SFTP_Host ?? string.Empty),
                            new XElement("SFTP_Port", c.SFTP_Port ?? string.Empty),
                            new XElement("Update_SFTP_Username", encrypt(c.Update_SFTP_Username)),
                            new XElement("Update_SFTP_Password", encrypt(c.Update_SFTP_Password)),
                            new XElement("XML_SFTP_Username", encrypt(c.XML_SFTP_Username)),
                            new XElement("XML_SFTP_Password", encrypt(c.XML_SFTP_Password)),
                            new XElement("LIBRARY_SFTP_Username", encrypt(c.LIBRARY_SFTP_Username)),
                            new XElement("LIBRARY_SFTP_Password", encrypt(c.LIBRARY_SFTP_Password)),
                            new XElement("SPECS_SFTP_Username", encrypt(c.SPECS_SFTP_Username)),
                            new XElement("SPECS_SFTP_Password", encrypt(c.SPECS_SFTP_Password)),
                            new XElement("IMAGES_SFTP_Username", encrypt(c.IMAGES_SFTP_Username)),
                            new XElement("IMAGES_SFTP_Password", encrypt(c.IMAGES_SFTP_Password))),
                        new XElement("WebAddresses",
                            new XElement("DefaultWebsite", c.DefaultWebsite ?? string.Empty),
                            new XElement("DefaultWebsiteSearch", c.DefaultWebsiteSearch ?? string.Empty),
                            new XElement("QuavivanServerIP", c.QuavivanServerIP ?? string.Empty)),
                        new XElement("Paths",
                            new XElement("PlayDesignerInstallPath", c.PlayDesignerInstallPath ?? string.Empty),
                            new XElement("SupportPathReps", c.SupportPathReps ?? string.Empty),
                            new XElement("LibraryPathReps", c.LibraryPathReps ?? string.Empty),
                            new XElement("SearchDirectory", c.SearchDirectory ?? string.Empty)),
                        new XElement("Views",
                            new XElement("SWView", c.SWView),
                            new XElement("SEView", c.SEView),
                            new XElement("NWView", c.NWView),
                            new XElement("NEView", c.NEView)),
                        new XElement("DistributorInfo",
                            new XElement("CompanyName", c.CompanyName ?? string.Empty),
                            new XElement("RepAbbrev", c.RepAbbrev ?? string.Empty),
                            new XElement("LogoImagePath", c.LogoImagePath ?? string.Empty),
                            new XElement("SalesContact", c.SalesContact ?? string.Empty),
                            new XElement("PhoneNumber", c.PhoneNumber ?? string.Empty),
                            new XElement("CellNumber", c.CellNumber ?? string.Empty),
                            new XElement("FaxNumber", c.FaxNumber ?? string.Empty),
                            new XElement("EmailAddress", c.EmailAddress ?? string.Empty),
                            new XElement("AddressLine1", c.AddressLine1 ?? string.Empty),
                            new XElement("AddressLine2", c.AddressLine2 ?? string.Empty),
                            new XElement("AddressCity", c.AddressCity ?? string.Empty),
                            new XElement("AddressState", c.AddressState ?? string.Empty),
                            new XElement("AddresssZip", c.AddresssZip ?? string.Empty),
                            new XElement("ClientLetterBody", c.ClientLetterBody ?? string.Empty)),
                        new XElement("Credentials",
                            new XElement("PD_SerialNumber", c.PD_SerialNumber ?? string.Empty),
                            new XElement("PD_Username", c.PD_Username ?? string.Empty)),
                        new XElement("ListDefaults",
                            new XElement("AgeRangeDefault", c.AgeRangeDefault),
                            new XElement("MountingTypeDefault", c.MountingTypeDefault),
                            new XElement("SystemTypeDefault", c.SystemTypeDefault),
                            new XElement("ProductTypeDefault", c.ProductTypeDefault)),
                        new XElement("Pricing",
                            // In the culture's own format, which the loader's Convert.ToDouble reads.
                            new XElement("PriceAdjustment", c.PriceAdjustment.ToString())),
                        new XElement("Misc",
                            new XElement("UpdateLibraryTree", c.UpdateLibraryTree),
                            new XElement("RoofHeightOverride", c.RoofHeightOverride),
                            new XElement("ShowPricing", c.ShowPricing),
                            new XElement("SystemSave", c.SystemSave),
                            new XElement("OutputMultiplier", c.OutputMultiplier ?? "5"),
                            new XElement("Output2DMultiplier", c.Output2DMultiplier),
                            new XElement("Output3DMultiplier", c.Output3DMultiplier),
                            new XElement("KCDFilename", c.KCDFilename ?? string.Empty),
                            new XElement("ColorWarning", c.ColorWarning ? "true" : "false"),
                            new XElement("GridBackground", c.GridBackground ? "true" : "false"),
                            new XElement("LastDataUpdate", c.LastDataUpdate ?? string.Empty)),
                        new XElement("UI",
                            new XElement("DesignTab2DBackground", argb(c.DesignTab2DBackground)),
                            new XElement("DesignTab3DBackground", argb(c.DesignTab3DBackground)),
                            new XElement("MainMenuBarColor", argb(c.MainMenuBarColor)),
                            new XElement("HWAcceleration", c.HWAcceleration),
                            new XElement("MOT_XY_to_0", c.MOT_XY_to_0)))));

            settingsFile.Save(Path.Combine(folder, "PlayDesigner.config"));
        }

        #endregion

        #region Internet connection

        /// <summary>
        /// True when a network is up and the internet override (toggled from the menu) is off.
        /// </summary>
        public bool IsInternetAvailable
        {
            get
            {
                _InternetConnected = !_InternetStatusOverride && NetworkInterface.GetIsNetworkAvailable();
                return _InternetConnected;
            }
        }

        /// <summary>
        /// A lost connection offers to save the project and closes the program unless the
        /// connection is back by then. Checks that come while that question is open are skipped.
        /// </summary>
        private void CheckConnectionOnce()
        {
            if (InternetOfflineGracePeriodActive || IsInternetAvailable)
                return;

            InternetOfflineGracePeriodActive = true;
            SaveWorkAndKillApp(false);
            InternetOfflineGracePeriodActive = false;
        }

        private void CheckConnectionSeconds(int seconds)
        {
            StartConnectionTimer(TimeSpan.FromSeconds(seconds));
        }

        private void CheckConnectionMinutes(int minutes)
        {
            StartConnectionTimer(TimeSpan.FromMinutes(minutes));
        }

        /// <summary>
        /// The timer ticks on a pool thread; the check itself runs on the UI thread.
        /// </summary>
        private void StartConnectionTimer(TimeSpan interval)
        {
            if (_connectionTimer != null)
                _connectionTimer.Dispose();
            _connectionTimer = new System.Threading.Timer(state => Dispatcher.Invoke(new Action(CheckConnectionOnce)), null, interval, interval);
        }

        #endregion

        #region Wait indicator

        /// <summary>
        /// Empties the wait indicator's log and starts it with the given text.
        /// </summary>
        public void ResetWaitIndicator(string text)
        {
            WriteToMainWindow("|CLR|", Brushes.White);
            if (text != string.Empty)
                WriteToMainWindow(text, Brushes.White);
        }

        /// <summary>
        /// Places the wait indicator beside the tab that is working.
        /// </summary>
        public void SetWaitIndicator(double width, double height, Thickness margin, VerticalAlignment verticalAlignment, Brush background, int tabIndex = -1)
        {
            WaitIndicator.Width = width;
            WaitIndicator.Height = height;
            WaitIndicator.Margin = margin;
            WaitIndicator.VerticalAlignment = verticalAlignment;
            WaitIndicator.Background = background;
            loadingbox.Background = background;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The cursor in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            DesignTab.Win32Point w32Mouse = new DesignTab.Win32Point();
            DesignTab.GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }

        /// <summary>
        /// The project's KCD reports need an open project.
        /// </summary>
        private void ShowHideKCDReports(bool hide)
        {
            ColorReport1.IsEnabled = !hide;
            ColorReport2.IsEnabled = !hide;
            ProjectColorReport1.IsEnabled = !hide;
            ProjectColorReport2.IsEnabled = !hide;
            RotoTubeReport.IsEnabled = !hide;
            RotoTwisterReport.IsEnabled = !hide;
            PostReport.IsEnabled = !hide;
        }

        #endregion
    }
}
