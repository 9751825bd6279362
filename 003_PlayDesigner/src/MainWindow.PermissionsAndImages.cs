/*
 * Sets up the main window from the user's profile and fetches the support files the window needs.
 * ProcessPermissions reads the shared PDU.Instance profile and config settings to show or hide
 * menu items, and starts a connection check either on a repeating timer or once.
 * GetRequiredImages, for REP users or users with a LOCAL library, gets its image list from
 * ReadImageFilesFromColorDataXML. That method first replaces ColorData.xml over SFTP when its
 * version differs from the expected one, then loads the opacity settings into PDU.Instance.
 * Missing or empty images are then downloaded one at a time, and a missing system font is offered
 * for install.
 */
using SQLTables;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Media;
using System.Windows;
using System.Windows.Resources;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

namespace PlayDesigner
{
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Opens the update dialog modally. _UpdateWindowOpen is set before ShowDialog and cleared
        /// after it returns. A second call made while the dialog is still open, since ShowDialog
        /// keeps a message loop running, opens nothing and only beeps when DebugBeep is on.
        /// </summary>
        private void AutoUpdatePlayDesignerWindow()
        {
            try
            {
                if (!_UpdateWindowOpen)
                {
                    _UpdateWindowOpen = true;
                    UI.AutoUpdatePlayDesigner UpdateWindow = new UI.AutoUpdatePlayDesigner(this);
                    UpdateWindow.ShowDialog();
                    _UpdateWindowOpen = false;
                }
                else if(PlayDesigner.Data_Structures.PDU.Instance.DebugBeep)
                    Console.Beep(600, 40);
            }
            catch (Exception ex)
            {
                // Any failure building or showing the dialog is written to the console and not
                // rethrown, so the caller carries on.
                Console.WriteLine(string.Format("AutoUpdatePlayDesigner Error:\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// Applies the user's permissions to the menus and starts the connection check. When
        /// timeresults is true the whole method is timed and the elapsed time is written to the
        /// console at the end.
        /// </summary>
        private void ProcessPermissions(bool timeresults)
        {
            Stopwatch ps = new Stopwatch();
            if (timeresults) ps.Start();

            #region PDM User Access
            // The PDM items are only made visible here. When access is anything but 1, their
            // visibility is left as it was.
            if (PlayDesigner.Data_Structures.PDU.Instance.Permissions.PDMAccess == 1)
            {
                PDMSep1.Visibility = Visibility.Visible;
                menuItemCheckOutKCD.Visibility = Visibility.Visible;
            }
            #endregion PDM User Access
            #region Production Management
            // Like the PDM block, this only shows the command. Any PM value other than the exact
            // string "1" leaves it untouched.
            if (PlayDesigner.Data_Structures.PDU.Instance.PM == "1")
            {
                this.CreatePMIconCmd.Visibility = Visibility.Visible;
            }
            #endregion Production Management

            #region External Software Specific
            // Any AX value other than "1", including other case or spacing, collapses the whole
            // group of sales-order export items and their separators.
            if (Data_Structures.PDU.Instance.AX != "1")
            {
                ExportSalesOrder.Visibility = System.Windows.Visibility.Collapsed;
                SO_ExportReport.Visibility = System.Windows.Visibility.Collapsed;
                ExternalSeparator.Visibility = Visibility.Collapsed;
                OpenAXDataXML.Visibility = Visibility.Collapsed;
                SO_ExportTxtRpt.Visibility = Visibility.Collapsed;
                SO_Separator.Visibility = Visibility.Collapsed;
            }
            #endregion External Software Specific

            // Non-REP users and the "Quavivan" class get the _QuavivanSeconds interval.
            // Whole-number division truncates, so 150 seconds gives 2 minutes and 0 hours. The
            // UserClass test here is case-sensitive, unlike the upper-cased tests elsewhere.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() != "REP" || PlayDesigner.Data_Structures.PDU.Instance.UserClass == "Quavivan")
            {
                // REP users outside that class keep whatever values _TimerSeconds, _TimerMinutes
                // and _TimerHours already hold.
                _TimerSeconds = _QuavivanSeconds;
                _TimerMinutes = _TimerSeconds / 60;
                _TimerHours = _TimerMinutes / 60;
            }

            #region Timer Section
            // This tests the UserTypeOverride config setting, not the profile's UserType used
            // above, so the two can lead different ways. REP starts a repeating check; any other
            // value gets one check plus the pricing rule.
            if (PlayDesignerConfigSettings.UserTypeOverride.ToUpper() == "REP")
            {
                // Minutes win over seconds. For example, 7200 seconds gives 120 minutes and 2
                // hours, so the minute timer starts and the hour message prints. 3599 seconds
                // gives 59 minutes and the minute message.
                if (_TimerMinutes > 0)
                {
                    CheckConnectionMinutes(_TimerMinutes);
                    if (_TimerMinutes >= 60)
                    {
                        Console.WriteLine("-----------------------------------------------------------------------");
                        Console.WriteLine("Timer Active: Checking connection every " + _TimerHours.ToString() + " hours.");
                        Console.WriteLine("-----------------------------------------------------------------------");
                    }
                    else
                    {
                        Console.WriteLine("-----------------------------------------------------------------------");
                        Console.WriteLine("Timer Active: Checking connection every " + _TimerMinutes.ToString() + " minutes.");
                        Console.WriteLine("-----------------------------------------------------------------------");
                    }
                }
                else if (_TimerMinutes < 1 && _TimerSeconds > 0)
                {
                    // Reached only for intervals under a minute, such as 45 seconds, which
                    // truncates to 0 minutes. An interval of 0 seconds starts no timer at all.
                    CheckConnectionSeconds(_TimerSeconds);
                    Console.WriteLine("-----------------------------------------------------------------------");
                    Console.WriteLine("Timer Active: Checking connection every " + _TimerSeconds.ToString() + " seconds.");
                    Console.WriteLine("-----------------------------------------------------------------------");
                }

                // For REP the roto and post reports are hidden and the four colour reports shown,
                // whatever the timer outcome above.
                this.RotoTubeReport.Visibility = Visibility.Collapsed;
                this.RotoTwisterReport.Visibility = Visibility.Collapsed;
                this.RotoSeparator.Visibility = Visibility.Collapsed;
                PostReport.Visibility = Visibility.Collapsed;
                PostSeparator.Visibility = Visibility.Collapsed;
                ColorReport1.Visibility = Visibility.Visible;
                ColorReport2.Visibility = Visibility.Visible;
                ProjectColorReport1.Visibility = Visibility.Visible;
                ProjectColorReport2.Visibility = Visibility.Visible;
                ColorSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                #region Pricing
                if (PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL" || PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD")
                {
                    // Internal and sold users lose the library manager; other user types keep its
                    // current visibility.
                    LibraryManagerMenuItem.Visibility = Visibility.Collapsed;
                }
                #endregion Pricing
                // Non-REP sessions check the connection once instead of on a timer.
                CheckConnectionOnce();
            }
            #endregion Timer Section

            #region Functions Menu
            // DevUser is the first entry, so the developer account also passes the department test
            // below, as do the fixed test accounts listed after it.
            List<string> DesignerList = new List<string> { PDU.Instance.DevUser, "Jordan.Test" , "Jordan.PC", "Jordan.Asus" };

            // The DevUser is let in even without the QUAVIVAN class. Its quote items are coloured
            // CustomBlue to set it apart.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" || PlayDesigner.Data_Structures.PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                // Within the allowed group, only the design department or the listed accounts get
                // the quote create and search items. The rep-quote create item stays hidden even
                // for them.
                if (PlayDesigner.Data_Structures.PDU.Instance.Department.ToUpper() == "DESIGN" || DesignerList.Contains(PlayDesigner.Data_Structures.PDU.Instance.User_Name))
                {
                    this.FunctionseMenu.Visibility = Visibility.Visible;
                    this.CreateQuoteFunction.Visibility = Visibility.Visible;
                    this.SearchQuoteFunction.Visibility = Visibility.Visible;
                    this.FunctionSep1.Visibility = Visibility.Visible;
                    this.CreateRepQuoteFunction.Visibility = Visibility.Collapsed;
                    if (PlayDesigner.Data_Structures.PDU.Instance.User_Name == PDU.Instance.DevUser)
                    {
                        CreateQuoteFunction.Foreground = CustomBlue;
                        SearchQuoteFunction.Foreground = CustomBlue;
                        FunctionSep1.Foreground = CustomBlue;
                    }
                }
                else
                {
                    // Other members of the group still see the Functions menu, but with none of
                    // the quote items.
                    this.FunctionseMenu.Visibility = Visibility.Visible;
                    this.CreateQuoteFunction.Visibility = Visibility.Collapsed;
                    this.SearchQuoteFunction.Visibility = Visibility.Collapsed;
                    this.FunctionSep1.Visibility = Visibility.Collapsed;
                    this.CreateRepQuoteFunction.Visibility = Visibility.Collapsed;
                }
            }
            else if (PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
            {
                // Every user not handled above lands here: outside that class and not DevUser.
                // They get the Functions menu with only rep-quote search visible, which no other
                // branch shows.
                this.FunctionseMenu.Visibility = Visibility.Visible;
                this.CreateQuoteFunction.Visibility = Visibility.Collapsed;
                this.SearchQuoteFunction.Visibility = Visibility.Collapsed;
                this.FunctionSep1.Visibility = Visibility.Collapsed;
                this.CreateRepQuoteFunction.Visibility = Visibility.Collapsed;

                this.SearchRepQuoteFunction.Visibility = Visibility.Visible;
            }
            #endregion Functions Menu


            if (timeresults)
            {
                ps.Stop();
                Utilities.Utilities.WriteTimeToConsole(ps, "ProcessPermissions");
            }
        }

        /// <summary>
        /// Makes sure the image files listed in ColorData.xml exist locally, then checks for a
        /// required font. Without an internet connection it returns at once, and no time is
        /// reported even when timeresults is true.
        /// </summary>
        private void GetRequiredImages(bool timeresults)
        {
            if (!this.IsInternetAvailable)
                return;

            Stopwatch fd = new Stopwatch();
            if (timeresults) fd.Start();
            var usertype = PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper();

            // Only REP users or users whose library is LOCAL keep local copies; everyone else goes
            // straight to the timing output.
            if (usertype == "REP" || PlayDesigner.Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
            {
                string imagePath = SupportPath + @"IMAGES\";
                // CreateDirectory succeeds when the folder already exists, so this runs on every
                // call.
                System.IO.Directory.CreateDirectory(imagePath);

                // Clearing first means that when ColorData.xml is absent the loop sees no files,
                // not a list left over from an earlier call.
                RequiredImageFiles.Clear();

                if (File.Exists(_SupportPath + "ColorData.xml"))
                {
                    // Besides returning the list, this call may replace ColorData.xml from the
                    // server and reloads the opacity settings into PDU.Instance.
                    RequiredImageFiles = ReadImageFilesFromColorDataXML(_SupportPath + @"ColorData.xml");
                }

                foreach (string file in RequiredImageFiles)
                {
                    // A file counts as missing when absent or zero bytes long. An empty file is
                    // deleted first so the download writes a fresh copy.
                    if (!File.Exists(imagePath + file) || new FileInfo(imagePath + file).Length == 0)
                    {
                        if (File.Exists(imagePath + file)) File.Delete(imagePath + file);

                        // Invoke waits for the delegate to finish, so files are fetched one after
                        // another on the dispatcher thread and the loop does not move on until
                        // each download returns.
                        Dispatcher.Invoke(
                            delegate
                            {
                                var PlayDesignerConfig_Staged = new PlayDesignerData.PlayDesignerConfig();
                                SFTPCredentials creds = new SFTPCredentials
                                {
                                    Host = Utilities.Security.Decrypt(PlayDesignerConfigSettings.SFTP_Host, PlayDesignerConfigSettings.Salt),
                                    Port = 22,
                                    UserName = Utilities.Security.Decrypt("HQkMSguof1GqyxV5sAbzQw==", PlayDesignerConfig_Staged.Salt),
                                    Password = Utilities.Security.Decrypt("HOxo+/GFq086UXou/u7F0bcmHV+TuthT6WY1lL2f1TK=", PlayDesignerConfig_Staged.Salt)
                                };
                                // Downloads from the server's root directory into the images
                                // folder under the same name. A failed download is not reported;
                                // the file stays missing and is tried again on the next call.
                                bool success = SFTPTransfer.SFTPDownloadFile(creds, file, "/", imagePath);

                                if (success) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                            },
                               System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
                #region Fonts

                // Path of the Windows fonts folder with a trailing separator, so the font name can
                // be appended directly.
                string fonts = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\";

                // When the font is missing, the user is told and the copy in the images folder is
                // opened so Windows can install it. If that copy has not been downloaded there,
                // the viewer is not opened.
                if (!File.Exists(fonts + "segmdl2.ttf"))
                {
                    System.Windows.MessageBox.Show(string.Format("Your operating system is missing the font Segoe MDL2 Assets. PlayDesigner needs this font to function properly. After clicking okay, Windows will open the FontViewer so that you can install this required font. Please click the Install button in the Font Viewer to install the font."), "Missing Font Detected", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    var info = new ProcessStartInfo
                    {
                        FileName = imagePath + "segmdl2.ttf",
                    };
                    if (File.Exists(info.FileName))
                        Process.Start(info);
                }

                #endregion Fonts
            }
            if (timeresults)
            {
                fd.Stop();
                Utilities.Utilities.WriteTimeToConsole(fd, "GetRequiredImages");
            }
        }


        /// <summary>
        /// Returns the image file names listed in ColorData.xml at filepath, after making sure the
        /// local copy matches the ColorData version the application expects. It also loads the
        /// opacity settings from the same document. An absent file yields an empty list.
        /// </summary>
        public List<string> ReadImageFilesFromColorDataXML(string filepath)
        {
            #region Login Info
            // The host, user name and password are each decrypted with one shared salt on every
            // call; the port is fixed at 22.
            string key = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";

            string Username = "3I+9D2QBH5KZgRCCH/IICw==";
            string Password = "eEdAUi/PgIOhF6GXC39unEe4/ffEm7LLL573CJ2mWfj=";

            string UN = Utilities.Security.Decrypt(Username, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            string PW = Utilities.Security.Decrypt(Password, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            string host = Utilities.Security.Decrypt(key, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            int port = 22;

            SFTPCredentials creds = new SFTPCredentials
            {
                Host = host,
                Port = port,
                UserName = UN,
                Password = PW
            };

            #endregion Login Info

            // GetXMLVersion returns "ERROR" for a missing or unreadable file, which differs from
            // an ordinary version string, so an absent ColorData.xml is downloaded here as well.
            string xmlVersion = GetXMLVersion(filepath);
            string PDVersion = this.PlayDesignerVersion.ColorDataVersion;
            if (xmlVersion != PDVersion)
            {
                Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                try
                {
                    // Delete failures are ignored so that the download is still attempted.
                    File.Delete(filepath);
                }
                catch { }

                // The copy is written to _SupportPath as ColorData.xml. The result is not checked;
                // a failure shows up only through the File.Exists test below.
                bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, "ColorData.xml", "/", _SupportPath);
            }

            List<string> imageFiles = new List<string>();

            if (File.Exists(filepath))
            {
                // Load sits outside the try, so malformed XML throws to the caller instead of
                // being logged.
                System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Load(filepath);
                try
                {
                    // The null-conditional steps turn a missing ColorData or ImageFiles element
                    // into null, leaving the list empty. For example, <ColorData><ImageFiles><File
                    // FileName="a.png"/></ImageFiles></ColorData> yields one entry, "a.png".
                    IEnumerable<System.Xml.Linq.XElement> files = xdoc.Element("ColorData")?.Element("ImageFiles")?.Elements("File");

                    if (files != null)
                    {
                        foreach (System.Xml.Linq.XElement file in files)
                        {
                            string filename = file.Attribute("FileName")?.Value;
                            // File elements without a FileName attribute are skipped; duplicate
                            // names are kept.
                            if (filename != null)
                            {
                                imageFiles.Add(filename);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading ImageFiles from XML: " + ex.Message);
                }

                // Runs even when reading the image list failed, because that exception is caught
                // above.
                GetOpacitySettingsFromColorDataXML(xdoc);
            }

            return imageFiles;
        }

        /// <summary>
        /// Refreshes two shared lists in PDU.Instance from an already loaded ColorData document.
        /// Each section has its own try, so a failure in the overrides still lets the keywords be
        /// read.
        /// </summary>
        public void GetOpacitySettingsFromColorDataXML(System.Xml.Linq.XDocument ColorDataXML)
        {
            // Reading Prefix Opacity Overrides
            try
            {
                IEnumerable<System.Xml.Linq.XElement> tags = ColorDataXML.Element("ColorData")?.Element("PrefixOpacity")?.Elements("Setting");

                if (tags != null)
                {
                    // The list is cleared only when the PrefixOpacity section exists. A document
                    // without it leaves the previous overrides in place.
                    PlayDesigner.Data_Structures.PDU.Instance.PrefixOpacityOverridesList.Clear();
                    foreach (System.Xml.Linq.XElement tag in tags)
                    {
                        // A missing attribute gives null; a present one is stored upper-cased.
                        string prefix = tag.Attribute("Prefix")?.Value.ToUpper();
                        string prefixContains = tag.Attribute("PrefixContains")?.Value.ToUpper();
                        string filename = tag.Attribute("Filename")?.Value.ToUpper();
                        string filenameContains = tag.Attribute("FilenameContains")?.Value.ToUpper();
                        double opacity = Convert.ToDouble(tag.Attribute("Opacity")?.Value);

                        PrefixOpacityOverrides model = new PrefixOpacityOverrides()
                        {
                            Prefix = prefix,
                            PrefixContains = prefixContains,
                            Filename = filename,
                            FilenameContains = filenameContains,
                            Opacity = opacity
                        };

                        PlayDesigner.Data_Structures.PDU.Instance.PrefixOpacityOverridesList.Add(model);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading PrefixOpacityOverridesList from XML: " + ex.Message);
            }

            // Reading OpacityKeywords
            try
            {
                IEnumerable<System.Xml.Linq.XElement> tags = ColorDataXML.Element("ColorData")?.Element("OpacityKeywords")?.Elements("Setting");

                if (tags != null)
                {
                    // As with the overrides, the keywords are cleared only when the
                    // OpacityKeywords section exists.
                    PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Clear();
                    foreach (System.Xml.Linq.XElement tag in tags)
                    {
                        string keyword = tag.Attribute("Keyword")?.Value.ToUpper();

                        // Keywords are upper-cased before the duplicate check, so "Tree" and
                        // "TREE" are stored once as "TREE". A missing Keyword attribute gives
                        // null, which is added at most once.
                        if (!PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Contains(keyword))
                            PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Add(keyword);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading OpacityKeywords from XML: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks the version of ColorData.xml at filepath and downloads it again on a mismatch. It
        /// then parses the same two opacity sections as the XDocument overload, with the same
        /// rules, but does not read the image list.
        /// </summary>
        public void GetOpacitySettingsFromColorDataXML(string filepath)
        {
            #region Login Info
            string key = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";

            string Username = "3I+9D2QBH5KZgRCCH/IICw==";
            string Password = "eEdAUi/PgIOhF6GXC39unEe4/ffEm7LLL573CJ2mWfj=";

            string UN = Utilities.Security.Decrypt(Username, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            string PW = Utilities.Security.Decrypt(Password, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            string host = Utilities.Security.Decrypt(key, PlayDesigner.Utilities.SQL_Quavivan.Salt);
            int port = 22;

            SFTPCredentials creds = new SFTPCredentials
            {
                Host = host,
                Port = port,
                UserName = UN,
                Password = PW
            };

            #endregion Login Info

            string xmlVersion = GetXMLVersion(filepath);
            string PDVersion = this.PlayDesignerVersion.ColorDataVersion;
            if (xmlVersion != PDVersion)
            {
                Utilities.Utilities.TripleBeep(1000, 1400, 1200);
                try
                {
                    File.Delete(filepath);
                }
                catch { }

                // The result is unused. If the download fails after the delete, the file is gone,
                // nothing below runs, and both opacity lists keep their previous contents.
                bool success = Utilities.SFTPTransfer.SFTPDownloadFile(creds, "ColorData.xml", "/", _SupportPath);
            }
            if (File.Exists(filepath))
            {
                // Load is outside the try blocks, so malformed XML reaches the caller.
                System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Load(filepath);

                // Reading Prefix Opacity Overrides
                try
                {
                    IEnumerable<System.Xml.Linq.XElement> tags = xdoc.Element("ColorData")?.Element("PrefixOpacity")?.Elements("Setting");

                    if (tags != null)
                    {
                        // Cleared only when the section exists, as in the other overload.
                        PlayDesigner.Data_Structures.PDU.Instance.PrefixOpacityOverridesList.Clear();
                        foreach (System.Xml.Linq.XElement tag in tags)
                        {
                            string prefix = tag.Attribute("Prefix")?.Value.ToUpper();
                            string prefixContains = tag.Attribute("PrefixContains")?.Value.ToUpper();
                            string filename = tag.Attribute("Filename")?.Value.ToUpper();
                            string filenameContains = tag.Attribute("FilenameContains")?.Value.ToUpper();
                            // A missing Opacity attribute gives 0; unparsable text throws and ends
                            // this section's loop.
                            double opacity = Convert.ToDouble(tag.Attribute("Opacity")?.Value);

                            PrefixOpacityOverrides model = new PrefixOpacityOverrides()
                            {
                                Prefix = prefix,
                                PrefixContains = prefixContains,
                                Filename = filename,
                                FilenameContains = filenameContains,
                                Opacity = opacity
                            };

                            PlayDesigner.Data_Structures.PDU.Instance.PrefixOpacityOverridesList.Add(model);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading PrefixOpacityOverridesList from XML: " + ex.Message);
                }

                // Reading OpacityKeywords
                try
                {
                    IEnumerable<System.Xml.Linq.XElement> tags = xdoc.Element("ColorData")?.Element("OpacityKeywords")?.Elements("Setting");

                    if (tags != null)
                    {
                        PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Clear();
                        foreach (System.Xml.Linq.XElement tag in tags)
                        {
                            // Upper-casing before the duplicate check makes keywords match
                            // regardless of case.
                            string keyword = tag.Attribute("Keyword")?.Value.ToUpper();

                            if (!PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Contains(keyword))
                                PlayDesigner.Data_Structures.PDU.Instance.OpacityKeywords.Add(keyword);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading OpacityKeywords from XML: " + ex.Message);
                }
            }
        }
    }
}
