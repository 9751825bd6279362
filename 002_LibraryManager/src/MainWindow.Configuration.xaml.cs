/*
 * Reads the PlayDesigner settings file from the current user's local application data folder and
 * turns it into a PlayDesignerConfig object held in the window's shared static settings field. The
 * file is parsed as XML with LINQ to XML, and each setting is read from a section under the root's
 * Settings element: Version, Server, Paths, Views, DistributorInfo, Credentials, ListDefaults,
 * Pricing, Misc or UI. Some settings are required, and failing to find or convert any of them
 * aborts the load. Others are optional and keep a default or fallback value. Credential values go
 * through Crypto.Decrypt with the config's salt, and colour settings are parsed from
 * comma-separated numbers.
 */
using GraphicsHelper;
using Microsoft.Win32;
using PlayDesignerData;
using Renci.SshNet;
using Security;
using SQLAccess;
using SQLTables;
using StringHelper;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using MenuItem = System.Windows.Controls.MenuItem;


namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {

        #region Configuration functions

        /// <summary>
        /// Returns null when no settings file exists. Otherwise it returns the same object it
        /// stores in _PlayDesignerConfigSettings, so callers may use either the return value or the
        /// field. Each call parses the file afresh, so calling it again picks up edits made since
        /// the last call. Any exception raised while reading is rethrown wrapped in a single
        /// Exception that names the file path.
        /// </summary>
        public static PlayDesignerConfig LoadPlayDesignerConfig()
        {

            // The folder is per user, for example C:\Users\name\AppData\Local on a typical Windows
            // install.
            string userDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string exeName = "PlayDesigner";
            // With company set to a single backslash, the path below becomes
            // \PlayDesigner\PlayDesigner.config, and appending it gives
            // ...\AppData\Local\PlayDesigner\PlayDesigner.config. Any folder name put here must
            // keep that leading backslash, because the full path is built by plain string
            // concatenation.
            string company = @"\";
            string path = $@"{company}{exeName}\{exeName}.config";
            string filePath = userDataFolderPath + path;

            // This one salt is passed to every Crypto.Decrypt call below, both for values taken
            // from the file and for the EncryptionStringValues fallbacks.
            string salt = PlayDesignerConfig.salt;

            // The shared field is replaced before the existence check. So even when the method
            // returns null, the field already holds a new, empty PlayDesignerConfig rather than
            // any earlier settings.
            _PlayDesignerConfigSettings = new PlayDesignerConfig();

            // A missing file is not treated as an error here, so callers must handle the null
            // result themselves.
            if (!File.Exists(filePath))
                return null;

            try
            {
                // XDocument.Load throws on unreadable or malformed XML, and the outer catch turns
                // that into the wrapped exception.
                XDocument document = XDocument.Load(filePath);
                // These three version entries are required. First() throws when the element is
                // missing, and a missing Settings element makes Element return null so the
                // following Descendants call throws. Descendants searches at any depth below the
                // section, and First takes the earliest match in document order, so a duplicate
                // element later in the file is ignored.
                _PlayDesignerConfigSettings.ApplicationVersion = document.Root.Element("Settings").Descendants("Version").Descendants("ApplicationVersion").First().Value;
                _PlayDesignerConfigSettings.ApplicationFilenameIT = document.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameIT").First().Value;
                _PlayDesignerConfigSettings.ApplicationFilenameInternal = document.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameInternal").First().Value;
                // Optional entries count their matches first. When the element is absent, the
                // property is left untouched and keeps whatever default PlayDesignerConfig gives
                // it.
                string ApplicationFilenameRep = string.Empty;
                if (document.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameRep").Count() > 0)
                { ApplicationFilenameRep = document.Root.Element("Settings").Descendants("Version").Descendants("ApplicationFilenameRep").First().Value; _PlayDesignerConfigSettings.ApplicationFilenameRep = ApplicationFilenameRep; }

                string UserTypeOverride = string.Empty;
                if (document.Root.Element("Settings").Descendants("Version").Descendants("UserTypeOverride").Count() > 0)
                    UserTypeOverride = document.Root.Element("Settings").Descendants("Version").Descendants("UserTypeOverride").First().Value;

                // Only a non-empty stored value is decrypted. An empty or missing element leaves
                // UserTypeOverride at its default instead of passing an empty string to
                // Crypto.Decrypt.
                if (UserTypeOverride != null && UserTypeOverride != "")
                    _PlayDesignerConfigSettings.UserTypeOverride = Crypto.Decrypt(UserTypeOverride, salt);


                // The launcher version and filename are optional in the same way as
                // ApplicationFilenameRep, and each is assigned only when its element exists.
                string LauncherVersion = string.Empty;
                if (document.Root.Element("Settings").Descendants("Version").Descendants("LauncherVersion").Count() > 0)
                { LauncherVersion = document.Root.Element("Settings").Descendants("Version").Descendants("LauncherVersion").First().Value; _PlayDesignerConfigSettings.LauncherVersion = LauncherVersion; }
                string LauncherFilename = string.Empty;
                if (document.Root.Element("Settings").Descendants("Version").Descendants("LauncherFilename").Count() > 0)
                { LauncherFilename = document.Root.Element("Settings").Descendants("Version").Descendants("LauncherFilename").First().Value; _PlayDesignerConfigSettings.LauncherFilename = LauncherFilename; }

                // Each SFTP username and password entry uses the same three-way rule. Stored text
                // containing '=' is decrypted with the salt, and if the decrypted text still
                // contains '=', the matching EncryptionStringValues constant is decrypted instead.
                // Stored text without '=' goes straight to the constant. When the element is
                // absent, nothing is assigned and the property keeps its default. So a plain entry
                // like abc in the file yields the constant's decrypted value, not abc.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Username").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Username").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.Update_SFTP_Username.Contains("=")) _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.UPDATE_SFTP_Username, salt); } else _PlayDesignerConfigSettings.Update_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.UPDATE_SFTP_Username, salt); }
                // Same decrypt-or-fallback rule as the username above, using the password constant
                // as the fallback.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Password").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("Update_SFTP_Password").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.Update_SFTP_Password.Contains("=")) _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.UPDATE_SFTP_Password, salt); } else _PlayDesignerConfigSettings.Update_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.UPDATE_SFTP_Password, salt); }
                // The XML server username and password are resolved independently, so one can come
                // from the file while the other comes from its constant.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Username").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Username").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.XML_SFTP_Username.Contains("=")) _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.XML_SFTP_Username, salt); } else _PlayDesignerConfigSettings.XML_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.XML_SFTP_Username, salt); }
                if (document.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Password").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("XML_SFTP_Password").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.XML_SFTP_Password.Contains("=")) _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.XML_SFTP_Password, salt); } else _PlayDesignerConfigSettings.XML_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.XML_SFTP_Password, salt); }
                // Same rule for the library server credentials, each with its own
                // EncryptionStringValues fallback.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Username").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Username").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Username.Contains("=")) _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.LIBRARY_SFTP_Username, salt); } else _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.LIBRARY_SFTP_Username, salt); }
                if (document.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Password").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("LIBRARY_SFTP_Password").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Password.Contains("=")) _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.LIBRARY_SFTP_Password, salt); } else _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.LIBRARY_SFTP_Password, salt); }
                // Same rule for the specs server credentials.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Username").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Username").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.SPECS_SFTP_Username.Contains("=")) _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.SPECS_SFTP_Username, salt); } else _PlayDesignerConfigSettings.SPECS_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.SPECS_SFTP_Username, salt); }
                if (document.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Password").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("SPECS_SFTP_Password").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.SPECS_SFTP_Password.Contains("=")) _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.SPECS_SFTP_Password, salt); } else _PlayDesignerConfigSettings.SPECS_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.SPECS_SFTP_Password, salt); }
                // Same rule for the images server credentials, the last of the eight credential
                // entries.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Username").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Username").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.IMAGES_SFTP_Username.Contains("=")) _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.IMAGES_SFTP_Username, salt); } else _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Crypto.Decrypt(EncryptionStringValues.IMAGES_SFTP_Username, salt); }
                if (document.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Password").Count() > 0)
                { var encrypted = (document.Root.Element("Settings").Descendants("Server").Descendants("IMAGES_SFTP_Password").First().Value); if (encrypted.Contains("=")) { _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt(encrypted, salt); if (_PlayDesignerConfigSettings.IMAGES_SFTP_Password.Contains("=")) _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.IMAGES_SFTP_Password, salt); } else _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Crypto.Decrypt(EncryptionStringValues.IMAGES_SFTP_Password, salt); }

                // The SFTP server's host stays encrypted; it is decrypted where it is used.
                if (document.Root.Element("Settings").Descendants("Server").Descendants("SFTP_Host").Count() > 0)
                    _PlayDesignerConfigSettings.SFTP_Host = document.Root.Element("Settings").Descendants("Server").Descendants("SFTP_Host").First().Value;

                // From here on, the WebAddresses, Paths, Views and most DistributorInfo entries
                // are required. A missing element makes First() throw and the whole load fails,
                // even though the properties already read remain set on the shared field.
                _PlayDesignerConfigSettings.DefaultWebsite = document.Root.Element("Settings").Descendants("WebAddresses").Descendants("DefaultWebsite").First().Value;
                _PlayDesignerConfigSettings.DefaultWebsiteSearch = document.Root.Element("Settings").Descendants("WebAddresses").Descendants("DefaultWebsiteSearch").First().Value;
                _PlayDesignerConfigSettings.QuavivanServerIP = document.Root.Element("Settings").Descendants("WebAddresses").Descendants("QuavivanServerIP").First().Value;

                _PlayDesignerConfigSettings.PlayDesignerInstallPath = document.Root.Element("Settings").Descendants("Paths").Descendants("PlayDesignerInstallPath").First().Value;
                _PlayDesignerConfigSettings.SupportPathReps = document.Root.Element("Settings").Descendants("Paths").Descendants("SupportPathReps").First().Value;
                _PlayDesignerConfigSettings.LibraryPathReps = document.Root.Element("Settings").Descendants("Paths").Descendants("LibraryPathReps").First().Value;
                // SearchDirectory is the only required-style read with its own handler. A missing
                // element, or any other exception from this one read, gives an empty string
                // instead of failing the load.
                try
                {
                    _PlayDesignerConfigSettings.SearchDirectory = document.Root.Element("Settings").Descendants("Paths").Descendants("SearchDirectory").First().Value;
                }
                catch
                {
                    _PlayDesignerConfigSettings.SearchDirectory = string.Empty;
                }

                // The four view entries are kept as raw strings, with no parsing or validation
                // here.
                _PlayDesignerConfigSettings.SWView = document.Root.Element("Settings").Descendants("Views").Descendants("SWView").First().Value;
                _PlayDesignerConfigSettings.SEView = document.Root.Element("Settings").Descendants("Views").Descendants("SEView").First().Value;
                _PlayDesignerConfigSettings.NWView = document.Root.Element("Settings").Descendants("Views").Descendants("NWView").First().Value;
                _PlayDesignerConfigSettings.NEView = document.Root.Element("Settings").Descendants("Views").Descendants("NEView").First().Value;

                _PlayDesignerConfigSettings.CompanyName = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CompanyName").First().Value;
                _PlayDesignerConfigSettings.RepAbbrev = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("RepAbbrev").First().Value;
                _PlayDesignerConfigSettings.LogoImagePath = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("LogoImagePath").First().Value;
                // These five contact entries are optional and fall back to an empty string, unlike
                // the address lines below, which must be present.
                _PlayDesignerConfigSettings.SalesContact = (document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").Count() > 0) ? document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").First().Value : "";
                _PlayDesignerConfigSettings.PhoneNumber = (document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("PhoneNumber").Count() > 0) ? document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("PhoneNumber").First().Value : "";
                _PlayDesignerConfigSettings.CellNumber = (document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").Count() > 0) ? document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").First().Value : "";
                _PlayDesignerConfigSettings.FaxNumber = (document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").Count() > 0) ? document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").First().Value : "";
                _PlayDesignerConfigSettings.EmailAddress = (document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").Count() > 0) ? document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").First().Value : "";

                _PlayDesignerConfigSettings.AddressLine1 = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressLine1").First().Value;
                _PlayDesignerConfigSettings.AddressLine2 = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressLine2").First().Value;
                _PlayDesignerConfigSettings.AddressCity = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressCity").First().Value;
                _PlayDesignerConfigSettings.AddressState = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddressState").First().Value;
                _PlayDesignerConfigSettings.AddresssZip = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("AddresssZip").First().Value;
                _PlayDesignerConfigSettings.ClientLetterBody = document.Root.Element("Settings").Descendants("DistributorInfo").Descendants("ClientLetterBody").First().Value;

                // The serial number and username are stored exactly as read from the file, with no
                // decryption.
                _PlayDesignerConfigSettings.PD_SerialNumber = document.Root.Element("Settings").Descendants("Credentials").Descendants("PD_SerialNumber").First().Value;
                _PlayDesignerConfigSettings.PD_Username = document.Root.Element("Settings").Descendants("Credentials").Descendants("PD_Username").First().Value;

                // Convert.ToInt32 throws FormatException for text such as an empty string or two,
                // and OverflowException beyond the Int32 range. Either one aborts the load through
                // the outer catch, because these list defaults have no fallback.
                _PlayDesignerConfigSettings.AgeRangeDefault = Convert.ToInt32(document.Root.Element("Settings").Descendants("ListDefaults").Descendants("AgeRangeDefault").First().Value);
                _PlayDesignerConfigSettings.MountingTypeDefault = Convert.ToInt32(document.Root.Element("Settings").Descendants("ListDefaults").Descendants("MountingTypeDefault").First().Value);
                _PlayDesignerConfigSettings.SystemTypeDefault = Convert.ToInt32(document.Root.Element("Settings").Descendants("ListDefaults").Descendants("SystemTypeDefault").First().Value);
                _PlayDesignerConfigSettings.ProductTypeDefault = Convert.ToInt32(document.Root.Element("Settings").Descendants("ListDefaults").Descendants("ProductTypeDefault").First().Value);

                _PlayDesignerConfigSettings.PriceAdjustment = Convert.ToDouble(document.Root.Element("Settings").Descendants("Pricing").Descendants("PriceAdjustment").First().Value);

                // Convert.ToBoolean on a string accepts only True or False, in any letter case and
                // with surrounding white space allowed. Values such as 1 or yes throw and fail the
                // load. When UpdateLibraryTree is absent, the property keeps its default.
                if (document.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree") != null && document.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree").Count() > 0)
                    _PlayDesignerConfigSettings.UpdateLibraryTree = Convert.ToBoolean(document.Root.Element("Settings").Descendants("Misc").Descendants("UpdateLibraryTree").First().Value);

                // RoofHeightOverride is optional, whereas ShowPricing and SystemSave just below
                // are required and follow the same True or False parsing rule.
                if (document.Root.Element("Settings").Descendants("Misc").Descendants("RoofHeightOverride").Count() > 0)
                    _PlayDesignerConfigSettings.RoofHeightOverride = Convert.ToInt32(document.Root.Element("Settings").Descendants("Misc").Descendants("RoofHeightOverride").First().Value);
                _PlayDesignerConfigSettings.ShowPricing = Convert.ToBoolean(document.Root.Element("Settings").Descendants("Misc").Descendants("ShowPricing").First().Value);
                _PlayDesignerConfigSettings.SystemSave = Convert.ToBoolean(document.Root.Element("Settings").Descendants("Misc").Descendants("SystemSave").First().Value);

                // OutputMultiplier stays a string with "5" as its default, while the 2D and 3D
                // multipliers below are converted to int with 5 as theirs. So a non-numeric
                // OutputMultiplier passes here, but a non-numeric 2D or 3D value throws.
                _PlayDesignerConfigSettings.OutputMultiplier = (document.Root.Element("Settings").Descendants("Misc").Descendants("OutputMultiplier").Count() != 0) ?
                    document.Root.Element("Settings").Descendants("Misc").Descendants("OutputMultiplier").First().Value : "5";

                _PlayDesignerConfigSettings.Output2DMultiplier = (document.Root.Element("Settings").Descendants("Misc").Descendants("Output2DMultiplier").Count() != 0) ?
                    Convert.ToInt32(document.Root.Element("Settings").Descendants("Misc").Descendants("Output2DMultiplier").First().Value) : 5;

                _PlayDesignerConfigSettings.Output3DMultiplier = (document.Root.Element("Settings").Descendants("Misc").Descendants("Output3DMultiplier").Count() != 0) ?
                    Convert.ToInt32(document.Root.Element("Settings").Descendants("Misc").Descendants("Output3DMultiplier").First().Value) : 5;

                // KCDFilename and LastDataUpdate are required and kept as raw text; LastDataUpdate
                // is not parsed as a date here.
                _PlayDesignerConfigSettings.KCDFilename = document.Root.Element("Settings").Descendants("Misc").Descendants("KCDFilename").First().Value;
                _PlayDesignerConfigSettings.LastDataUpdate = document.Root.Element("Settings").Descendants("Misc").Descendants("LastDataUpdate").First().Value;

                // The single DesignTabBackground entry is used as the 2D background only when no
                // DesignTab2DBackground entry exists. When both are present, this branch is
                // skipped and the next block takes the value from DesignTab2DBackground.
                if (document.Root.Element("Settings").Descendants("UI").Descendants("DesignTabBackground") != null && document.Root.Element("Settings").Descendants("UI").Descendants("DesignTabBackground").Count() > 0 && document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").Count() == 0)
                {
                    // The text is split on commas without trimming. Convert.ToInt32 allows
                    // surrounding white space, so 255, 240, 240, 240 still works, and parts beyond
                    // the fourth are ignored. Fewer than four parts throws
                    // IndexOutOfRangeException and fails the load.
                    string[] argb = document.Root.Element("Settings").Descendants("UI").Descendants("DesignTabBackground").First().Value.ToString().Split(',');
                    int a = Convert.ToInt32(argb[0]); int b = Convert.ToInt32(argb[1]); int c = Convert.ToInt32(argb[2]); int d = Convert.ToInt32(argb[3]);
                    // System.Drawing.Color.FromArgb takes alpha, red, green and blue in that
                    // order, so 255,240,240,240 gives an opaque light grey. Any component outside
                    // 0 to 255 throws ArgumentException.
                    _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb(a, b, c, d);
                }
                // When present, this entry always decides the 2D background, parsed in the same
                // four-part format.
                if (document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground") != null && document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").Count() > 0)
                {
                    string[] argb = document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab2DBackground").First().Value.ToString().Split(',');
                    int a = Convert.ToInt32(argb[0]); int b = Convert.ToInt32(argb[1]); int c = Convert.ToInt32(argb[2]); int d = Convert.ToInt32(argb[3]);
                    _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb(a, b, c, d);
                }



                // Optional. When absent, DesignTab3DBackground keeps its default colour; otherwise
                // it is parsed exactly like the 2D background.
                if (document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground") != null && document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground").Count() > 0)
                {
                    string[] argb = document.Root.Element("Settings").Descendants("UI").Descendants("DesignTab3DBackground").First().Value.ToString().Split(',');
                    int a = Convert.ToInt32(argb[0]); int b = Convert.ToInt32(argb[1]); int c = Convert.ToInt32(argb[2]); int d = Convert.ToInt32(argb[3]);
                    _PlayDesignerConfigSettings.DesignTab3DBackground = System.Drawing.Color.FromArgb(a, b, c, d);
                }

                // Uses the same four-part alpha, red, green, blue format as the backgrounds and is
                // stored in MainMenuBarColor.
                if (document.Root.Element("Settings").Descendants("UI").Descendants("MainMenuBarColor") != null && document.Root.Element("Settings").Descendants("UI").Descendants("MainMenuBarColor").Count() > 0)
                {
                    string[] argb = document.Root.Element("Settings").Descendants("UI").Descendants("MainMenuBarColor").First().Value.ToString().Split(',');
                    int a = Convert.ToInt32(argb[0]); int b = Convert.ToInt32(argb[1]); int c = Convert.ToInt32(argb[2]); int d = Convert.ToInt32(argb[3]);
                    _PlayDesignerConfigSettings.MainMenuBarColor = System.Drawing.Color.FromArgb(a, b, c, d);
                }

            }
            catch (Exception e)
            {
                // The caught exception is kept as InnerException, so its type, message and stack
                // trace stay available to callers; the outer message only names the file.
                throw new Exception("Error reading from " + filePath, e);
            }

            // Reached only when every required entry was read and converted, and the object
            // returned is the shared field itself.
            return _PlayDesignerConfigSettings;
        }
        #endregion

    }
}
