/*
 * Reads the per-user PlayDesigner settings XML into a fresh PlayDesignerConfigExt, creating the
 * settings folder and file first if either is missing. The single static method stores the result
 * in the static field _PlayDesignerConfigSettings and also returns it. It copies the
 * grid-background and hardware-acceleration flags into the static fields _GridBackground and
 * _HWAcceleration. Required elements are read with First() and throw if absent; optional ones are
 * checked with Count() first, otherwise they get a default. Most encrypted credentials are
 * decrypted here with PlayDesignerConfig.salt through the Security class; the SFTP host and port
 * are not.
 */
#region Usings

using System;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Printing;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.XPath;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Win32;
using PlayDesignerData;
using Renci.SshNet;
using HelixToolkit.Wpf;
using Ionic.Zip;
using HtmlAgilityPack;
using PlayDesigner.Utilities;
using PdfSharp.Drawing;
using PlayDesigner.Data_Structures;
using System.Management;
using System.ComponentModel;
using System.Security.Policy;
using SQLTables;
using GraphicsHelper;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Windows.Markup;
using System.Runtime.Remoting.Messaging;
using System.Windows.Media.TextFormatting;
using System.Security.Cryptography;
using MathHelper;
using System.Runtime.Remoting.Proxies;
using System.Windows.Threading;

#endregion

namespace PlayDesigner
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the settings object from the config file and returns it. The settings object is
        /// also kept in the static field, so the caller and the field share the same instance.
        /// Because the method is static, every field it touches must be static too. Any missing
        /// required element or malformed number or colour throws out of this method, and nothing is
        /// caught except around SearchDirectory.
        /// </summary>
        public static PlayDesignerConfigExt LoadPlayDesignerConfig( )
        {
            // The base folder is the local (non-roaming) application data folder of the current
            // Windows user, so each user has a separate settings file.
            string FolderSettingsDir = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
            string FolderSettingsFilename = "PlayDesigner";

            // The folder and file share one name. The result is
            // "<LocalAppData>\PlayDesigner\PlayDesigner.config", with the leading backslash
            // joining it to the base folder.
            string FolderSettingsSubPath = @"\" + FolderSettingsFilename + @"\" + FolderSettingsFilename + ".config";

            string SettingsFileLocation = FolderSettingsDir + FolderSettingsSubPath;

            string salt = PlayDesignerConfig.salt;

            // A new instance replaces whatever the static field held before. Properties whose
            // optional elements are absent keep this instance's defaults rather than values from
            // an earlier load.
            _PlayDesignerConfigSettings = new PlayDesignerConfigExt();

            // The folder must exist before the default file can be written into it.
            if ( !Directory.Exists( FolderSettingsDir + @"\" + FolderSettingsFilename ) )
            {
                Directory.CreateDirectory( FolderSettingsDir + @"\" + FolderSettingsFilename );
            }

            if ( !File.Exists( SettingsFileLocation ) )
            {
                // This runs only when no file exists. The load below requires a file at this path,
                // or XDocument.Load throws FileNotFoundException.
                StaticSavePlayDesignerConfig();
            }

            XDocument settingsFile = XDocument.Load( SettingsFileLocation );

            // These three version values are required. If Root has no Settings child, Element
            // returns null and the chain throws NullReferenceException. A missing Version or
            // ApplicationVersion makes First() throw InvalidOperationException.
            _PlayDesignerConfigSettings.ApplicationVersion = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "ApplicationVersion" ).First().Value;
            _PlayDesignerConfigSettings.ApplicationFilenameIT = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "ApplicationFilenameIT" ).First().Value;
            _PlayDesignerConfigSettings.ApplicationFilenameInternal = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "ApplicationFilenameInternal" ).First().Value;

            string applicationRepVersion = String.Empty;
            // ApplicationFilenameRep is optional. Counting first lets older files without it load,
            // leaving the property at its default.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "ApplicationFilenameRep" ).Count() > 0 )
            {
                applicationRepVersion = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "ApplicationFilenameRep" ).First().Value;
                _PlayDesignerConfigSettings.ApplicationFilenameRep = applicationRepVersion;
            }

            string encryptUserType = String.Empty;
            // The override is stored encrypted. It is decrypted only when the element exists and
            // has non-empty text; otherwise UserTypeOverride keeps its default.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "UserTypeOverride" ).Count() > 0 ) encryptUserType = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "UserTypeOverride" ).First().Value;
            if (encryptUserType != null && encryptUserType != string.Empty )_PlayDesignerConfigSettings.UserTypeOverride = Security.Decrypt( encryptUserType, salt );

            string launcherRepVersion = String.Empty;
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "LauncherVersion" ).Count() > 0 )
            {
                launcherRepVersion = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "LauncherVersion" ).First().Value;
                _PlayDesignerConfigSettings.LauncherVersion = launcherRepVersion;
            }
            string launcherRepFilename = String.Empty;
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "LauncherFilename" ).Count() > 0 )
            {
                launcherRepFilename = settingsFile.Root.Element( "Settings" ).Descendants( "Version" ).Descendants( "LauncherFilename" ).First().Value;
                _PlayDesignerConfigSettings.LauncherFilename = launcherRepFilename;
            }

            // Each of the ten SFTP username and password elements follows the same pattern. The
            // element is optional. Its text is decrypted only if it contains '='. If the decrypted
            // text still contains '=', it is discarded and replaced with the result of the
            // empty-string call, which is also what text without '=' gets. When the element is
            // absent, the property keeps its default.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "Update_SFTP_Username" ).Count() > 0 )
            {
                string Encrypted_Update_SFTP_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "Update_SFTP_Username" ).First().Value;
                if (Encrypted_Update_SFTP_Username.Contains("="))
                {
                    _PlayDesignerConfigSettings.Update_SFTP_Username = Security.Decrypt(Encrypted_Update_SFTP_Username, salt);
                    if (_PlayDesignerConfigSettings.Update_SFTP_Username.Contains("="))
                        _PlayDesignerConfigSettings.Update_SFTP_Username = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.Update_SFTP_Username = Security.Decrypt("", salt);
            }

            // Same rule as the update username: '=' in the stored text gates decryption, and '='
            // in the decrypted result discards it.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "Update_SFTP_Password" ).Count() > 0 )
            {
                string Encrypted_Update_SFTP_Password = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "Update_SFTP_Password" ).First().Value;
                if (Encrypted_Update_SFTP_Password.Contains("="))
                {
                    _PlayDesignerConfigSettings.Update_SFTP_Password = Security.Decrypt(Encrypted_Update_SFTP_Password, salt);
                    if (_PlayDesignerConfigSettings.Update_SFTP_Password.Contains("="))
                        _PlayDesignerConfigSettings.Update_SFTP_Password = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.Update_SFTP_Password = Security.Decrypt("", salt);
            }

            // Credentials for the XML server follow the same optional, '='-gated decryption as the
            // update pair above.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "XML_SFTP_Username" ).Count() > 0 )
            {
                string Encrypted_XML_SFTP_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "XML_SFTP_Username" ).First().Value;
                if (Encrypted_XML_SFTP_Username.Contains("="))
                {
                    _PlayDesignerConfigSettings.XML_SFTP_Username = Security.Decrypt(Encrypted_XML_SFTP_Username, salt);
                    if (_PlayDesignerConfigSettings.XML_SFTP_Username.Contains("="))
                        _PlayDesignerConfigSettings.XML_SFTP_Username = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.XML_SFTP_Username = Security.Decrypt("", salt);
            }

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "XML_SFTP_Password" ).Count() > 0 )
            {
                string Encrypted_XML_SFTP_Password = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "XML_SFTP_Password" ).First().Value;
                if (Encrypted_XML_SFTP_Password.Contains("="))
                {
                    _PlayDesignerConfigSettings.XML_SFTP_Password = Security.Decrypt(Encrypted_XML_SFTP_Password, salt);
                    if (_PlayDesignerConfigSettings.XML_SFTP_Password.Contains("="))
                        _PlayDesignerConfigSettings.XML_SFTP_Password = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.XML_SFTP_Password = Security.Decrypt("", salt);
            }

            // Library server credentials follow the same optional, '='-gated decryption.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "LIBRARY_SFTP_Username" ).Count() > 0 )
            {
                string Encrypted_LIBRARY_SFTP_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "LIBRARY_SFTP_Username" ).First().Value;
                if (Encrypted_LIBRARY_SFTP_Username.Contains("="))
                {
                    _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Security.Decrypt(Encrypted_LIBRARY_SFTP_Username, salt);
                    if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Username.Contains("="))
                        _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.LIBRARY_SFTP_Username = Security.Decrypt("", salt);
            }

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "LIBRARY_SFTP_Password" ).Count() > 0 )
            {
                string Encrypted_LIBRARY_SFTP_Password = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "LIBRARY_SFTP_Password" ).First().Value;
                if (Encrypted_LIBRARY_SFTP_Password.Contains("="))
                {
                    _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Security.Decrypt(Encrypted_LIBRARY_SFTP_Password, salt);
                    if (_PlayDesignerConfigSettings.LIBRARY_SFTP_Password.Contains("="))
                        _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.LIBRARY_SFTP_Password = Security.Decrypt("", salt);
            }

            // Specs server credentials follow the same optional, '='-gated decryption.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SPECS_SFTP_Username" ).Count() > 0 )
            {
                string Encrypted_SPECS_SFTP_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SPECS_SFTP_Username" ).First().Value;
                if (Encrypted_SPECS_SFTP_Username.Contains("="))
                {
                    _PlayDesignerConfigSettings.SPECS_SFTP_Username = Security.Decrypt(Encrypted_SPECS_SFTP_Username, salt);
                    if (_PlayDesignerConfigSettings.SPECS_SFTP_Username.Contains("="))
                        _PlayDesignerConfigSettings.SPECS_SFTP_Username = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.SPECS_SFTP_Username = Security.Decrypt("", salt);
            }

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SPECS_SFTP_Password" ).Count() > 0 )
            {
                string Encrypted_SPECS_SFTP_Password = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SPECS_SFTP_Password" ).First().Value;
                if (Encrypted_SPECS_SFTP_Password.Contains("="))
                {
                    _PlayDesignerConfigSettings.SPECS_SFTP_Password = Security.Decrypt(Encrypted_SPECS_SFTP_Password, salt);
                    if (_PlayDesignerConfigSettings.SPECS_SFTP_Password.Contains("="))
                        _PlayDesignerConfigSettings.SPECS_SFTP_Password = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.SPECS_SFTP_Password = Security.Decrypt("", salt);
            }

            // Images server credentials follow the same optional, '='-gated decryption.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "IMAGES_SFTP_Username" ).Count() > 0 )
            {
                string Encrypted_IMAGES_SFTP_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "IMAGES_SFTP_Username" ).First().Value;
                if (Encrypted_IMAGES_SFTP_Username.Contains("="))
                {
                    _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Security.Decrypt(Encrypted_IMAGES_SFTP_Username, salt);
                    if (_PlayDesignerConfigSettings.IMAGES_SFTP_Username.Contains("="))
                        _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.IMAGES_SFTP_Username = Security.Decrypt("", salt);
            }

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "IMAGES_SFTP_Password" ).Count() > 0 )
            {
                string Encrypted_IMAGES_SFTP_Password = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "IMAGES_SFTP_Password" ).First().Value;
                if (Encrypted_IMAGES_SFTP_Password.Contains("="))
                {
                    _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Security.Decrypt(Encrypted_IMAGES_SFTP_Password, salt);
                    if (_PlayDesignerConfigSettings.IMAGES_SFTP_Password.Contains("="))
                        _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Security.Decrypt("", salt);
                }
                else
                    _PlayDesignerConfigSettings.IMAGES_SFTP_Password = Security.Decrypt("", salt);
            }


            // The SFTP server's host and port are kept as written, encrypted; they are decrypted
            // with the salt where they are used.
            XElement sftpHost = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SFTP_Host" ).FirstOrDefault();
            XElement sftpPort = settingsFile.Root.Element( "Settings" ).Descendants( "Server" ).Descendants( "SFTP_Port" ).FirstOrDefault();
            // FirstOrDefault plus the null test makes both elements optional. An absent element
            // leaves the property at the new instance's default.
            if ( sftpHost != null ) _PlayDesignerConfigSettings.SFTP_Host = sftpHost.Value;
            if ( sftpPort != null ) _PlayDesignerConfigSettings.SFTP_Port = sftpPort.Value;

            // The web addresses, paths, views, distributor identity, address lines, credentials,
            // list defaults, price adjustment, KCDFilename and LastDataUpdate below are all read
            // with First(). A file missing any one of them stops the load with
            // InvalidOperationException.
            _PlayDesignerConfigSettings.DefaultWebsite = settingsFile.Root.Element( "Settings" ).Descendants( "WebAddresses" ).Descendants( "DefaultWebsite" ).First().Value;
            _PlayDesignerConfigSettings.DefaultWebsiteSearch = settingsFile.Root.Element( "Settings" ).Descendants( "WebAddresses" ).Descendants( "DefaultWebsiteSearch" ).First().Value;
            _PlayDesignerConfigSettings.QuavivanServerIP = settingsFile.Root.Element( "Settings" ).Descendants( "WebAddresses" ).Descendants( "QuavivanServerIP" ).First().Value;

            _PlayDesignerConfigSettings.PlayDesignerInstallPath = settingsFile.Root.Element( "Settings" ).Descendants( "Paths" ).Descendants( "PlayDesignerInstallPath" ).First().Value;
            _PlayDesignerConfigSettings.SupportPathReps = settingsFile.Root.Element( "Settings" ).Descendants( "Paths" ).Descendants( "SupportPathReps" ).First().Value;
            _PlayDesignerConfigSettings.LibraryPathReps = settingsFile.Root.Element( "Settings" ).Descendants( "Paths" ).Descendants( "LibraryPathReps" ).First().Value;
            // SearchDirectory is the only value whose read is wrapped in try/catch. A missing
            // element, or any other failure in that chain, yields an empty string instead of an
            // exception.
            try
            {
                _PlayDesignerConfigSettings.SearchDirectory = settingsFile.Root.Element( "Settings" ).Descendants( "Paths" ).Descendants( "SearchDirectory" ).First().Value;
            }
            catch
            {
                _PlayDesignerConfigSettings.SearchDirectory = string.Empty;
            }

            _PlayDesignerConfigSettings.SWView = settingsFile.Root.Element( "Settings" ).Descendants( "Views" ).Descendants( "SWView" ).First().Value;
            _PlayDesignerConfigSettings.SEView = settingsFile.Root.Element( "Settings" ).Descendants( "Views" ).Descendants( "SEView" ).First().Value;
            _PlayDesignerConfigSettings.NWView = settingsFile.Root.Element( "Settings" ).Descendants( "Views" ).Descendants( "NWView" ).First().Value;
            _PlayDesignerConfigSettings.NEView = settingsFile.Root.Element( "Settings" ).Descendants( "Views" ).Descendants( "NEView" ).First().Value;

            _PlayDesignerConfigSettings.CompanyName = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CompanyName").First().Value;
            _PlayDesignerConfigSettings.RepAbbrev = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("RepAbbrev").First().Value;
            _PlayDesignerConfigSettings.LogoImagePath = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("LogoImagePath").First().Value;
            // The four contact values and SalesContact are optional and fall back to an empty
            // string. The address lines that follow are required.
            _PlayDesignerConfigSettings.SalesContact = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").Count() > 0 ? settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("SalesContact").First().Value : "";

            _PlayDesignerConfigSettings.PhoneNumber = settingsFile.Root.Element( "Settings" ).Descendants("DistributorInfo").Descendants("PhoneNumber").Count() > 0 ? settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("PhoneNumber").First().Value : "";
            _PlayDesignerConfigSettings.CellNumber = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").Count() > 0 ? settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("CellNumber").First().Value : "";
            _PlayDesignerConfigSettings.FaxNumber = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").Count() > 0 ? settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("FaxNumber").First().Value : "";
            _PlayDesignerConfigSettings.EmailAddress = settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").Count() > 0 ? settingsFile.Root.Element("Settings").Descendants("DistributorInfo").Descendants("EmailAddress").First().Value : "";

            _PlayDesignerConfigSettings.AddressLine1 = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "AddressLine1" ).First().Value;
            _PlayDesignerConfigSettings.AddressLine2 = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "AddressLine2" ).First().Value;
            _PlayDesignerConfigSettings.AddressCity = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "AddressCity" ).First().Value;
            _PlayDesignerConfigSettings.AddressState = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "AddressState" ).First().Value;
            // The element name is read exactly as spelled, with three s's. A file that spells it
            // otherwise fails at First().
            _PlayDesignerConfigSettings.AddresssZip = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "AddresssZip" ).First().Value;
            _PlayDesignerConfigSettings.ClientLetterBody = settingsFile.Root.Element( "Settings" ).Descendants( "DistributorInfo" ).Descendants( "ClientLetterBody" ).First().Value;

            _PlayDesignerConfigSettings.PD_SerialNumber = settingsFile.Root.Element( "Settings" ).Descendants( "Credentials" ).Descendants( "PD_SerialNumber" ).First().Value;
            _PlayDesignerConfigSettings.PD_Username = settingsFile.Root.Element( "Settings" ).Descendants( "Credentials" ).Descendants( "PD_Username" ).First().Value;

            // The four list defaults must parse as whole numbers. Convert.ToInt32 throws
            // FormatException on text such as "2.0" or an empty element, and OverflowException
            // beyond the Int32 range.
            _PlayDesignerConfigSettings.AgeRangeDefault = Convert.ToInt32( settingsFile.Root.Element( "Settings" ).Descendants( "ListDefaults" ).Descendants( "AgeRangeDefault" ).First().Value );
            _PlayDesignerConfigSettings.MountingTypeDefault = Convert.ToInt32( settingsFile.Root.Element( "Settings" ).Descendants( "ListDefaults" ).Descendants( "MountingTypeDefault" ).First().Value );
            _PlayDesignerConfigSettings.SystemTypeDefault = Convert.ToInt32( settingsFile.Root.Element( "Settings" ).Descendants( "ListDefaults" ).Descendants( "SystemTypeDefault" ).First().Value );
            _PlayDesignerConfigSettings.ProductTypeDefault = Convert.ToInt32( settingsFile.Root.Element( "Settings" ).Descendants( "ListDefaults" ).Descendants( "ProductTypeDefault" ).First().Value );

            _PlayDesignerConfigSettings.PriceAdjustment = Convert.ToDouble( settingsFile.Root.Element( "Settings" ).Descendants( "Pricing" ).Descendants( "PriceAdjustment" ).First().Value );

            // Count() decides whether each Misc flag is present. When absent, the property keeps
            // its default. Convert.ToBoolean accepts "true" or "false" in any letter case and
            // throws FormatException on anything else, such as "1" or "yes".
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "UpdateLibraryTree" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "UpdateLibraryTree" ).Count() > 0 )
                _PlayDesignerConfigSettings.UpdateLibraryTree = Convert.ToBoolean( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "UpdateLibraryTree" ).First().Value );

            // RoofHeightOverride must be a whole number when present.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "RoofHeightOverride" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "RoofHeightOverride" ).Count() > 0 )
                _PlayDesignerConfigSettings.RoofHeightOverride = Convert.ToInt32( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "RoofHeightOverride" ).First().Value );

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "ShowPricing" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "ShowPricing" ).Count() > 0 )
                _PlayDesignerConfigSettings.ShowPricing = Convert.ToBoolean( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "ShowPricing" ).First().Value );

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "SystemSave" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "SystemSave" ).Count() > 0 )
                _PlayDesignerConfigSettings.SystemSave = Convert.ToBoolean( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "SystemSave" ).First().Value );

            // OutputMultiplier is kept as text and defaults to "5". The 2D and 3D multipliers are
            // parsed to int and default to 5. An element that is present but empty or non-numeric
            // still throws.
            _PlayDesignerConfigSettings.OutputMultiplier = settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("OutputMultiplier").Count() != 0 ? settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("OutputMultiplier").First().Value : "5";
            _PlayDesignerConfigSettings.Output2DMultiplier = settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("Output2DMultiplier").Count() != 0 ? Convert.ToInt32( settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("Output2DMultiplier").First().Value ) : 5;
            _PlayDesignerConfigSettings.Output3DMultiplier = settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("Output3DMultiplier").Count() != 0 ? Convert.ToInt32(settingsFile.Root.Element("Settings").Descendants("Misc").Descendants("Output3DMultiplier").First().Value) : 5;

            _PlayDesignerConfigSettings.KCDFilename = settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "KCDFilename" ).First().Value;

            // Unlike the Convert.ToBoolean flags above, ColorWarning and GridBackground compare
            // against "true" exactly. So "True" or "TRUE" yields false rather than throwing. When
            // the element is absent, the property keeps its default.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "ColorWarning" ).Count() > 0 )
                _PlayDesignerConfigSettings.ColorWarning = settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "ColorWarning" ).First().Value == "true" ? true : false;

            if ( settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "GridBackground" ).Count() > 0 )
            {
                string gridbackground = settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "GridBackground" ).First().Value;
                _PlayDesignerConfigSettings.GridBackground = gridbackground == "true" ? true : false;
                // The grid flag is mirrored into a static field only when the element exists.
                // Otherwise _GridBackground keeps whatever value it held before this call.
                _GridBackground = _PlayDesignerConfigSettings.GridBackground;
            }

            _PlayDesignerConfigSettings.LastDataUpdate = settingsFile.Root.Element( "Settings" ).Descendants( "Misc" ).Descendants( "LastDataUpdate" ).First().Value;

            // The older DesignTabBackground element is used only when the file has no
            // DesignTab2DBackground. Colours are stored as "A,R,G,B"; for example,
            // "255,240,240,240" gives an opaque light grey. Fewer than four parts throws
            // IndexOutOfRangeException, and a component outside 0 to 255 makes FromArgb throw
            // ArgumentException.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTabBackground" ).Count() > 0 && settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab2DBackground" ).Count() == 0 )
            {
                string[] Split = settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTabBackground" ).First().Value.ToString().Split( ',' );
                int A = Convert.ToInt32( Split[ 0 ] );
                int R = Convert.ToInt32( Split[ 1 ] );
                int G = Convert.ToInt32( Split[ 2 ] );
                int B = Convert.ToInt32( Split[ 3 ] );
                _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb( A, R, G, B );
            }

            // When DesignTab2DBackground is present, it sets the 2D background from the same
            // "A,R,G,B" format, and the older element is ignored.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab2DBackground" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab2DBackground" ).Count() > 0 )
            {
                string[] Split = settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab2DBackground" ).First().Value.ToString().Split( ',' );
                int A = Convert.ToInt32( Split[ 0 ] );
                int R = Convert.ToInt32( Split[ 1 ] );
                int G = Convert.ToInt32( Split[ 2 ] );
                int B = Convert.ToInt32( Split[ 3 ] );
                _PlayDesignerConfigSettings.DesignTab2DBackground = System.Drawing.Color.FromArgb( A, R, G, B );
            }

            // The 3D background is read separately, with the same four-part format and the same
            // exceptions on malformed text.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab3DBackground" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab3DBackground" ).Count() > 0 )
            {
                string[] Split = settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "DesignTab3DBackground" ).First().Value.ToString().Split( ',' );
                int A = Convert.ToInt32( Split[ 0 ] );
                int R = Convert.ToInt32( Split[ 1 ] );
                int G = Convert.ToInt32( Split[ 2 ] );
                int B = Convert.ToInt32( Split[ 3 ] );
                _PlayDesignerConfigSettings.DesignTab3DBackground = System.Drawing.Color.FromArgb( A, R, G, B );
            }

            // The menu bar colour uses the same "A,R,G,B" format. When absent, the property keeps
            // its default.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "MainMenuBarColor" ).Count() > 0 )
            {
                string[] Split = settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "MainMenuBarColor" ).First().Value.ToString().Split( ',' );
                int A = Convert.ToInt32( Split[ 0 ] );
                int R = Convert.ToInt32( Split[ 1 ] );
                int G = Convert.ToInt32( Split[ 2 ] );
                int B = Convert.ToInt32( Split[ 3 ] );
                _PlayDesignerConfigSettings.MainMenuBarColor = System.Drawing.Color.FromArgb( A, R, G, B );
            }

            // Unlike the grid flag, hardware acceleration always updates the static
            // _HWAcceleration. The value comes from the file when present and is false otherwise,
            // so a file without the element turns acceleration off.
            if ( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "HWAcceleration" ) != null && settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "HWAcceleration" ).Count() > 0 )
            {
                _PlayDesignerConfigSettings.HWAcceleration = Convert.ToBoolean( settingsFile.Root.Element( "Settings" ).Descendants( "UI" ).Descendants( "HWAcceleration" ).First().Value );
                _HWAcceleration = _PlayDesignerConfigSettings.HWAcceleration;
            }
            else
            {
                _PlayDesignerConfigSettings.HWAcceleration = false;
                _HWAcceleration = _PlayDesignerConfigSettings.HWAcceleration;
            }

            // MOT_XY_to_0 is the only flag here that defaults to true when its element is missing.
            if (settingsFile.Root.Element("Settings").Descendants("UI").Descendants("MOT_XY_to_0") != null && settingsFile.Root.Element("Settings").Descendants("UI").Descendants("MOT_XY_to_0").Count() > 0)
            {
                _PlayDesignerConfigSettings.MOT_XY_to_0 = Convert.ToBoolean(settingsFile.Root.Element("Settings").Descendants("UI").Descendants("MOT_XY_to_0").First().Value);
            }
            else
            {
                _PlayDesignerConfigSettings.MOT_XY_to_0 = true;
            }

            // The returned object is the same instance now held in _PlayDesignerConfigSettings.
            // Changes made through either reference are seen by both.
            return _PlayDesignerConfigSettings;

        }
    }
}
