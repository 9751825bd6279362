/*
 * Keeps the local copies of the XML support files current and launches the updater.
 * DownloadXMLFilesAsNeeded picks a local folder with GetSupportPath and first fetches any support
 * file that is missing or empty over SFTP. It then compares each known file's version, read by
 * GetXMLVersion, with the version PlayDesignerVersion expects and replaces stale copies. Files
 * that fail in that second pass are gathered and reported in one message box. DownloadUpdate
 * starts an external update program and then closes the application.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace PlayDesigner
{
    public partial class MainWindow
    {
        /// <summary>
        /// Runs only with an internet connection. SupportURL serves as the remote directory for
        /// every download, and the file names come from the Value of each XMLFilenames entry in
        /// PDU.Instance.
        /// </summary>
        private void DownloadXMLFilesAsNeeded(string SupportURL)
        {
            if (this.IsInternetAvailable)
            {
                // Users whose UserClass is QUAVIVAN are skipped unless their library is set to
                // LOCAL. Both sides are upper-cased, so case in the stored values does not matter.
                if (Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" || Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                {
                    // The local folder is chosen from the profile's user type; an unrecognised
                    // type gives an empty path.
                    string localSupportPath = GetSupportPath(Data_Structures.PDU.Instance);
                    // Collects the remote paths of failed downloads, one per line, so they are
                    // shown in a single message at the end.
                    string filenamelist = string.Empty;

                    #region Download XML Files

                    var PlayDesignerConfig_Staged = new PlayDesignerData.PlayDesignerConfig();
                    // The host is decrypted from the config setting, while the user name and
                    // password are taken from config as they are.
                    string SFTPHost = Utilities.Security.Decrypt(PlayDesignerConfigSettings.SFTP_Host, PlayDesignerConfig_Staged.Salt);
                    string SFTPPort = Utilities.Security.Decrypt(PlayDesignerConfigSettings.SFTP_Port, PlayDesignerConfig_Staged.Salt);

                    var creds = new Data_Structures.SFTPCredentials
                    {
                        Host = SFTPHost,
                        Port = 22,
                        UserName = PlayDesignerConfigSettings.XML_SFTP_Username,
                        Password = PlayDesignerConfigSettings.XML_SFTP_Password
                    };

                    // First pass: fetch any file that is absent or zero bytes long. Invoke waits
                    // until the dispatcher has run the delegate at ContextIdle priority, so every
                    // download here has returned before the version checks start. Failures in this
                    // pass are not recorded, and a file still missing is skipped by the second
                    // pass.
                    Dispatcher.Invoke(
                        delegate
                        {
                            foreach (var XMLFile in Data_Structures.PDU.Instance.XMLFilenames)
                            {
                                if (!File.Exists(localSupportPath + XMLFile.Value) || new FileInfo(localSupportPath + XMLFile.Value).Length == 0)
                                {
                                    string filename = SupportURL + XMLFile.Value;

                                    Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                }
                            }
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                    // Second pass, for files present locally. Each case compares the file's
                    // version with its matching PlayDesignerVersion property. On a mismatch it
                    // beeps, deletes the copy, downloads it again, and adds the remote path to
                    // filenamelist if that download fails.
                    foreach (var XMLFile in Data_Structures.PDU.Instance.XMLFilenames)
                    {
                        if (File.Exists(localSupportPath + XMLFile.Value))
                        {
                            switch (XMLFile.Value)
                            {
                                case "ComponentData.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.ComponentDataVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            // No separator is inserted, so the reported path is
                                            // the plain concatenation; with SupportURL "/data/"
                                            // this reads "/data/ComponentData.xml".
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "FillerData.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.FillerDataVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "ColorData.xml": 
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.ColorDataVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "CustomColorSchemes.xml":
                                    {
                                        if (!File.Exists(localSupportPath + XMLFile.Value))
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "MateTypeRules.xml": 
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.MateTypeRulesVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "ReplacementLog.xml": 
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.ReplacementLogVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "RevisionNotes.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.RevisionNotesVersion;
                                        if (XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;

                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "CustomData.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.CustomDataVersion;
                                        // For CustomData, RotoData and AXData an empty expected
                                        // version turns the check off, and the local copy is kept
                                        // whatever version it holds.
                                        if (PDVersion != string.Empty && XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;
                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "RotoData.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.RotoDataVersion;
                                        if (PDVersion != string.Empty && XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;
                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;
                                case "AXData.xml":
                                    {
                                        string XMLVersion = GetXMLVersion(localSupportPath + XMLFile.Value);
                                        string PDVersion = this.PlayDesignerVersion.AXDataVersion;
                                        if (PDVersion != string.Empty && XMLVersion != PDVersion)
                                        {
                                            Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                                            File.Delete(localSupportPath + XMLFile.Value);
                                            string filename = SupportURL + XMLFile.Value;
                                            bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, XMLFile.Value, SupportURL, localSupportPath);

                                            if (!success) filenamelist += string.Format("{0}\n", filename);
                                        }
                                    }
                                    break;

                                // File names not listed here are only fetched in the first pass,
                                // when missing or empty, and are never version-checked.
                                default: break;
                            }
                        }
                    }
                    // Shown only when at least one version-driven download failed; first-pass
                    // failures never appear here.
                    if (filenamelist != string.Empty)
                    {
                        MessageBox.Show(filenamelist, "Download Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    #endregion Download XML Files
                }
            }
        }
        /// <summary>
        /// Maps the upper-cased user type to a server path held in PDU.Instance. DEVELOPER and REP
        /// share Rep_ServerPath, INTERNAL and SOLD share Internal_ServerPath, and ADMINISTRATOR
        /// gets Dev_ServerPath. Any other type returns an empty string, so later paths become bare
        /// file names relative to the working directory.
        /// </summary>
        private string GetSupportPath(SQLTables.PlayDesignerUser UserInformation)
        {
            string SupportDir = string.Empty;
            string usertype = UserInformation.UserType.ToUpper();

            switch (usertype)
            {
                case "DEVELOPER": SupportDir = Data_Structures.PDU.Instance.Rep_ServerPath; break;
                case "ADMINISTRATOR": SupportDir = Data_Structures.PDU.Instance.Dev_ServerPath; break;
                case "INTERNAL": SupportDir = Data_Structures.PDU.Instance.Internal_ServerPath; break;
                case "SOLD": SupportDir = Data_Structures.PDU.Instance.Internal_ServerPath; break;
                case "REP": SupportDir = Data_Structures.PDU.Instance.Rep_ServerPath; break;
            }
            return SupportDir;
        }
        /// <summary>
        /// Reads a version string from an XML file, trying in order: the first attribute of a
        /// Library element under the root, the text of a Version element under the root, then the
        /// root's own first attribute. For example,
        /// &lt;ColorData&gt;&lt;Version&gt;4.1&lt;/Version&gt;&lt;/ColorData&gt; gives "4.1" and
        /// &lt;Data ver="7"/&gt; gives "7". A missing file or any exception gives "ERROR".
        /// </summary>
        public static string GetXMLVersion(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    System.Xml.Linq.XDocument xdoc;
                    xdoc = System.Xml.Linq.XDocument.Load(fileName);
                    if (xdoc != null && xdoc.Root.Element("Library") != null)
                    {
                        return xdoc.Root.Element("Library").FirstAttribute.Value;
                    }
                    else if (xdoc != null && xdoc.Root.Element("Version") != null)
                    {
                        return xdoc.Root.Element("Version").Value;
                    }
                    else if (xdoc != null)
                    {
                        // When the root, or a Library element above, has no attributes,
                        // FirstAttribute is null; the resulting exception is swallowed and "ERROR"
                        // is returned.
                        return xdoc.Root.FirstAttribute.Value;
                    }
                    else
                    {
                        return "ERROR";
                    }
                }
                catch { } // We don't care if an exception is thrown, as we are trying to catch libraries that do not contain a version in the first place.
            }
            return "ERROR";
        }
        #region Update Functions
        /// <summary>
        /// Runs PDForceUpdate.exe from the PDU folder under BinariesPath and then shuts down
        /// through KillApp. The updater is started before the shutdown, so it is already running
        /// when the application exits.
        /// </summary>
        public void DownloadUpdate()
        {
            string PlayDesignerInstalledFolder = Data_Structures.PDU.Instance.BinariesPath + @"PDU\";
            string filepath = PlayDesignerInstalledFolder + "PDForceUpdate.exe";
            if (File.Exists(filepath))
            {
                Utilities.Utilities.Run(filepath, "", false);
                KillApp("Closed to run update");
            }
            else
            {
                // Without the updater the application stays open and only reports the error.
                MessageBox.Show("PlayDesigner Update Software not found. Please contact Quavivan IT for assistance.", "Update Software Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Update Functions
    }
}
