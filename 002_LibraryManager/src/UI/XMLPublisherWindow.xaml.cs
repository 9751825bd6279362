/*
 * Lets a developer or administrator pick XML data files, raise their version numbers, and publish
 * them. The constructor checks the user's rights and fills a list with one row per file. Each row
 * shows the published, internal-server and developer-server versions, plus hidden preview columns
 * that its checkbox reveals. PublishCheckedBtn_Click reads the checked rows by their child
 * positions. For each file it backs up, edits and saves both the internal and the developer
 * copies, then merges the new versions into the SQL application record, uploads the internal
 * copies over SFTP and rebuilds the list. The static _ConfirmChanges flag decides whether every
 * save, database write and upload first asks for a Yes/No confirmation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Xml.Linq;
using SQLAccess;
using PlayDesigner.Data_Structures;
using LibraryManager.Utilities;
using Security;
using System.Threading;
using StringHelper;

namespace LibraryManager.UI
{
    /// <summary>
    /// Interaction logic for XMLPublisherWindow.xaml
    /// </summary>
    public partial class XMLPublisherWindow : Window
    {
        /// <summary>
        /// Static field, so the initializer runs once when the type is first used, creating a new
        /// PlayDesignerConfig just to read its Salt.
        /// </summary>
        private static string _Salt = new PlayDesignerData.PlayDesignerConfig().Salt;
        /// <summary>
        /// Assigned only when the constructor accepts the user; for a rejected user it keeps its
        /// empty default.
        /// </summary>
        private string _SupportPath = string.Empty;
        /// <summary>
        /// Owner window that supplies the user details, file-name map, version records, support
        /// paths, SQL table name and SFTP credentials; its own progress panel is reset by the
        /// constructor.
        /// </summary>
        private MainWindow _MainWindow;

        /// <summary>
        /// Static and shared by every instance; with false, each confirmation branch takes its else
        /// path, so files, the database and the upload are written without any prompt. Setting it
        /// true inserts a Yes/No dialog before each of those writes.
        /// </summary>
        private static bool _ConfirmChanges = false;

        /// <summary>
        /// Receives the owning main window; every later version lookup and publish step reads its
        /// state through _MainWindow.
        /// </summary>
        public XMLPublisherWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;
            // The local progress label and scroller stay hidden until a publish is accepted, and
            // the log panel starts empty for this window.
            ProgressLbl.Visibility = Visibility.Hidden;
            ProgressScroller.Visibility = Visibility.Hidden;
            ProgressStack.Children.Clear();
            // Resets the main window's own progress panel to a fixed size with empty text so it
            // starts from a known blank state.
            _MainWindow.ProgressStackPanel.Visibility = Visibility.Hidden;
            _MainWindow.ProgressStackPanel.Width = 300;
            _MainWindow.ProgressStackPanel.Height = 200;
            _MainWindow.ProgressText.Width = 250;
            _MainWindow.ProgressSV.Height = 200;
            _MainWindow.ProgressText.Text = string.Empty;


            // The role test upper-cases UserType, so any casing of "administrator" passes, while
            // the user-name test against DevUser is an exact, case-sensitive match.
            if (_MainWindow.UserInformation.User_Name == _MainWindow.DevUser
                || _MainWindow.UserInformation.UserType.ToUpper() == "ADMINISTRATOR")
            {
                // The support path is copied only for accepted users, and the list is cleared
                // before it is filled so rows are not added twice.
                _SupportPath = mw.SupportPath;
                XMLListStack.Children.Clear();
                PopulateXMLListStack();
            }
            else
            {
                // A rejected user gets a console beep and the window's Close is called from inside
                // the constructor, before anything is listed.
                System.Console.Beep();
                Close();
            }
        }

        /// <summary>
        /// Returns the server's "internal|IT" version pair for a file name, matched
        /// case-insensitively through ToUpper. For example, ComponentData with internal 1.2.3.4.5
        /// and IT 1.2.3.4.7 gives "1.2.3.4.5|1.2.3.4.7". For RevisionNotes the first half comes
        /// from RevisionNotesVersion. A name outside the eight cases returns an empty string with
        /// no separator.
        /// </summary>
        private string GetInternalDevVersion(string xmlfile, VersionType XMLFilesOnServerVersions)
        {
            switch (xmlfile.ToUpper())
            {
                case "COMPONENTDATA":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.ComponentDataInternalVersion, XMLFilesOnServerVersions.ComponentDataITVersion);
                case "FILLERDATA":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.FillerDataInternalVersion, XMLFilesOnServerVersions.FillerDataITVersion);
                case "COLORDATA":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.ColorDataInternalVersion, XMLFilesOnServerVersions.ColorDataITVersion);
                case "MATETYPERULES":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.MateTypeRulesInternalVersion, XMLFilesOnServerVersions.MateTypeRulesITVersion);
                case "REPLACEMENTLOG":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.ReplacementLogInternalVersion, XMLFilesOnServerVersions.ReplacementLogITVersion);
                case "REVISIONNOTES":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.RevisionNotesVersion, XMLFilesOnServerVersions.RevisionNotesITVersion);
                case "ROTODATA":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.RotoDataInternalVersion, XMLFilesOnServerVersions.RotoDataITVersion);
                case "AXDATA":
                    return string.Format("{0}|{1}", XMLFilesOnServerVersions.AXDataInternalVersion, XMLFilesOnServerVersions.AXDataITVersion);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds one horizontal row per listed file and asks the main window for the server
        /// versions once per call. Child order in each row is fixed: 0 checkbox, 1 name, 2
        /// published version, 3 internal server version, 4 hidden new version, 5 "---" placeholder,
        /// 6 IT server version, 7 hidden new IT version. The publish and check handlers find
        /// controls by positions 0, 1 and 3, so reordering the Add calls below breaks them.
        /// </summary>
        private void PopulateXMLListStack()
        {
            VersionType XMLFilesOnServerVersions = _MainWindow.GetXMLFileVersions();
            foreach (KeyValuePair<string, string> kv in _MainWindow.XMLFilenames)
            {

                // Skips any key containing "Custom" (case-sensitive) and any file whose mapped
                // name contains ".dat", so those entries never get a row and can never be
                // published from here.
                if (kv.Key.ToString().Contains("Custom") || kv.Value.Contains(".dat"))
                {
                    continue;
                }

                StackPanel sp = new StackPanel()
                {
                    Orientation = Orientation.Horizontal
                };

                // Shows the version the main window currently treats as published; after a
                // publish, the main window's record is replaced, so this column shows the new
                // value on rebuild.
                TextBox oldversion = new TextBox()
                {
                    Text = GetPublishedVersion(kv.Key)
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.LightGreen
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                // Fixed "---" text that fills the IT-side slot matching the published column,
                // keeping the IT values under their headings.
                TextBox oldITversion = new TextBox()
                {
                    Text = "---"
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.LightGreen
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                // Preview of the version a publish is expected to produce. It starts hidden and is
                // shown or hidden by Chkbox_Checked.
                TextBox newversion = new TextBox()
                {
                    Text = GetNewVersion(kv.Key)
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.LightBlue
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                    ,
                    Visibility = Visibility.Hidden
                };

                // Each key must be one of the eight names GetInternalDevVersion knows. An unknown
                // key returns an empty string, Split gives a single element, and the [1] index on
                // the next line throws. The pair is fetched and split once for each half.
                string internalDevversion = GetInternalDevVersion(kv.Key, XMLFilesOnServerVersions).Split('|')[0].Trim();
                string internalDevITversion = GetInternalDevVersion(kv.Key, XMLFilesOnServerVersions).Split('|')[1].Trim();

                TextBox internalDevServerVersion = new TextBox()
                {
                    Text = internalDevversion
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.WhiteSmoke
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                if (internalDevServerVersion.Text != oldversion.Text)
                    internalDevServerVersion.Foreground = Brushes.Red;

                // Preview of the next IT version, padded to length 9 first, so a server IT value
                // of 1.2.3.4.5 shows as 1.2.3.4.6.
                TextBox newITversion = new TextBox()
                {
                    Text = IncrementVersion(internalDevITversion, 9)
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.LightBlue
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                    ,
                    Visibility = Visibility.Hidden
                };

                TextBox internalDevITServerVersion = new TextBox()
                {
                    Text = internalDevITversion
                    ,
                    Width = 60
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(0, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.WhiteSmoke
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Right
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                // The Tag carries the row's two hidden preview boxes, in the order new version
                // then new IT version, so the handler can reach them without searching the row.
                CheckBox chkbox = new CheckBox()
                {
                    Margin = new Thickness(0)
                    ,
                    Height = 26
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                    ,
                    IsChecked = false
                    ,
                    Tag = new List<TextBox>() { newversion, newITversion }
                };

                // Checked and Unchecked share one handler, which flips visibility instead of
                // reading IsChecked. The previews stay in step because WPF raises one of these
                // events on each real change of state.
                chkbox.Checked += new RoutedEventHandler(this.Chkbox_Checked);
                chkbox.Unchecked += new RoutedEventHandler(this.Chkbox_Checked);

                // Publishing reads this Text back as the key into XMLFilenames. Since it is an
                // editable TextBox, a name changed by hand that no longer matches a key is skipped
                // when publishing.
                TextBox name = new TextBox()
                {
                    Text = kv.Key
                    ,
                    Width = 125
                    ,
                    Height = 26
                    ,
                    Margin = new Thickness(5, 0, 0, 0)
                    ,
                    FontWeight = FontWeights.Normal
                    ,
                    FontSize = 12
                    ,
                    BorderThickness = new Thickness(0)
                    ,
                    Background = Brushes.Transparent
                    ,
                    Foreground = Brushes.WhiteSmoke
                    ,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                    ,
                    VerticalContentAlignment = VerticalAlignment.Center
                };

                // These Add calls set the child indices that CheckToggle, CheckCompRevBtn_Click
                // and PublishCheckedBtn_Click depend on.
                sp.Children.Add(chkbox);
                sp.Children.Add(name);
                sp.Children.Add(oldversion);
                sp.Children.Add(internalDevServerVersion);
                sp.Children.Add(newversion);
                sp.Children.Add(oldITversion);
                sp.Children.Add(internalDevITServerVersion);
                sp.Children.Add(newITversion);

                XMLListStack.Children.Add(sp);
            }
        }

        /// <summary>
        /// Flips each preview box between Visible and Hidden. A box left Collapsed is not touched,
        /// and a Tag that is missing or of another type makes the handler do nothing.
        /// </summary>
        private void Chkbox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox chk = sender as CheckBox;
                if (chk.Tag != null && chk.Tag is List<TextBox>)
                {
                    List<TextBox> tbs = chk.Tag as List<TextBox>;

                    // Index 0 is the new-version box and index 1 the new-IT box, matching the
                    // order the list was built in PopulateXMLListStack.
                    TextBox newversion = tbs[0];
                    if (newversion.Visibility == Visibility.Visible)
                        newversion.Visibility = Visibility.Hidden;
                    else if (newversion.Visibility == Visibility.Hidden)
                        newversion.Visibility = Visibility.Visible;

                    TextBox newITversion = tbs[1];
                    if (newITversion.Visibility == Visibility.Visible)
                        newITversion.Visibility = Visibility.Hidden;
                    else if (newITversion.Visibility == Visibility.Hidden)
                        newITversion.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Maps a key to the main window's published version with exact, case-sensitive matching,
        /// unlike GetInternalDevVersion. Any other key leaves the default "0.0.0.0.0".
        /// </summary>
        private string GetPublishedVersion(string key)
        {
            string ver = "0.0.0.0.0";
            switch (key)
            {
                case "ComponentData":
                    ver = _MainWindow.PlayDesignerVersion.ComponentDataVersion;
                    break;
                case "FillerData":
                    ver = _MainWindow.PlayDesignerVersion.FillerDataVersion;
                    break;
                case "ColorData":
                    ver = _MainWindow.PlayDesignerVersion.ColorDataVersion;
                    break;
                case "MateTypeRules":
                    ver = _MainWindow.PlayDesignerVersion.MateTypeRulesVersion;
                    break;
                case "ReplacementLog":
                    ver = _MainWindow.PlayDesignerVersion.ReplacementLogVersion;
                    break;
                case "RevisionNotes":
                    ver = _MainWindow.PlayDesignerVersion.RevisionNotesVersion;
                    break;
                case "RotoData":
                    ver = _MainWindow.PlayDesignerVersion.RotoDataITVersion;
                    break;
                case "AXData":
                    ver = _MainWindow.PlayDesignerVersion.AXDataVersion;
                    break;
            }

            return ver;
        }

        /// <summary>
        /// Same key mapping as GetPublishedVersion, but each value is passed through
        /// IncrementVersion with length 9. For example, "1.2.3.4.5" becomes "1.2.3.4.6", while an
        /// unknown key returns "0.0.0.0.0" without any increment.
        /// </summary>
        private string GetNewVersion(string key)
        {
            string ver = "0.0.0.0.0";
            switch (key)
            {
                case "ComponentData":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.ComponentDataVersion, 9);
                    break;
                case "FillerData":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.FillerDataVersion, 9);
                    break;
                case "ColorData":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.ColorDataVersion, 9);
                    break;
                case "MateTypeRules":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.MateTypeRulesVersion, 9);
                    break;
                case "ReplacementLog":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.ReplacementLogVersion, 9);
                    break;
                case "RevisionNotes":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.RevisionNotesVersion, 9);
                    break;
                case "RotoData":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.RotoDataITVersion, 9);
                    break;
                case "AXData":
                    ver = IncrementVersion(_MainWindow.PlayDesignerVersion.AXDataVersion, 9);
                    break;
            }

            return ver;
        }

        public static int ConvertVersionToInt(string numberstring, int length)
        {
            // to get the desired length add .0 to the version string
            if (numberstring.Length < length)
                numberstring += ".0";

            string[] numbers = numberstring.Split('.');
            string v = string.Empty;
            foreach (string s in numbers)
            {
                v += s;
            }

            return int.Parse(v);
        }

        public static string ConvertVersionIntToString(int number)
        {
            int count = number.ToString().Length;
            char[] s_version = number.ToString().ToCharArray();
            string version = string.Empty;
            for (int j = 0; j < count; j++)
            {
                version += s_version[j].ToString();
                if (j < count - 1)
                    version += ".";
            }

            return version;
        }

        /// <summary>
        /// Adds one to the last digit and keeps the number of parts, including leading zeros.
        /// </summary>
        private static string IncrementVersion(string numberstring, int length)
        {
            if (numberstring.Length < length)
                numberstring += ".0";

            string digits = (ConvertVersionToInt(numberstring, numberstring.Length) + 1).ToString().PadLeft(numberstring.Split('.').Length, '0');
            return string.Join<char>(".", digits);
        }


        /// <summary>
        /// Sets the checkbox at position 0 of every row to the given state, which raises Checked or
        /// Unchecked only for rows whose state actually changes, so their previews flip along with
        /// them.
        /// </summary>
        private void CheckToggle(bool check)
        {
            foreach (UIElement element in XMLListStack.Children)
            {
                if (element is StackPanel)
                {
                    if ((element as StackPanel).Children[0] is CheckBox)
                    {
                        CheckBox chk = (element as StackPanel).Children[0] as CheckBox;
                        chk.IsChecked = check;
                    }
                }
            }
        }

        /// <summary>
        /// Checks every row, revealing the previews of rows that were unchecked.
        /// </summary>
        private void CheckAllBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckToggle(true);
        }

        /// <summary>
        /// Unchecks every row, hiding the previews of rows that were checked.
        /// </summary>
        private void UnCheckAllBtn_Click(object sender, RoutedEventArgs e)
        {
            CheckToggle(false);
        }

        /// <summary>
        /// Checks only the ComponentData and RevisionNotes rows, matched case-insensitively on the
        /// name at position 1. Other rows keep their current state and are never unchecked here.
        /// </summary>
        private void CheckCompRevBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement element in XMLListStack.Children)
            {
                if (element is StackPanel)
                {
                    if ((element as StackPanel).Children[0] is CheckBox)
                    {
                        CheckBox chk = (element as StackPanel).Children[0] as CheckBox;
                        TextBox name = (element as StackPanel).Children[1] as TextBox;
                        if (name.Text.ToUpper() == "COMPONENTDATA"
                            || name.Text.ToUpper() == "REVISIONNOTES")
                            chk.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Appends one progress line in a monospace font with the given colour: green for steps,
        /// red for errors. The panel is cleared only in the constructor, so lines from several
        /// publishes in one window accumulate.
        /// </summary>
        private void UpdateProgressStack(string text, System.Windows.Media.Brush foreground)
        {
            TextBox updateTxt = new TextBox()
            {
                Text = text
                ,
                Height = 26
                ,
                TextWrapping = TextWrapping.WrapWithOverflow
                ,
                FontFamily = new System.Windows.Media.FontFamily("Courier New")
                ,
                Margin = new Thickness(0, 0, 0, 0)
                ,
                Padding = new Thickness(5)
                ,
                FontWeight = FontWeights.Normal
                ,
                FontSize = 12
                ,
                BorderThickness = new Thickness(0)
                ,
                Background = System.Windows.Media.Brushes.Transparent
                ,
                Foreground = foreground
                ,
                HorizontalContentAlignment = HorizontalAlignment.Left
                ,
                VerticalContentAlignment = VerticalAlignment.Top
            };

            ProgressStack.Children.Add(updateTxt);
        }

        /// <summary>
        /// Runs the whole publish for the checked rows: confirm, then per-file backup, increment
        /// and save of both copies, then the SQL record update, the SFTP upload and a rebuild of
        /// the list. The four local flags are all true here and are passed down as switches for
        /// each stage.
        /// </summary>
        private void PublishCheckedBtn_Click(object sender, RoutedEventArgs e)
        {
            bool savechanges = true;
            bool updateOriginalXMLfile = true;
            bool updatePlayDesignerDatabase = true;
            bool saveBackupXMLfile = true;

            // Collects only the version fields of files processed in this run;
            // UpdatePlayDesignerApplicationTable copies just those fields into the record read
            // from the database.
            VersionType XMLFileVersionsUpdate = new VersionType();

            List<string> XMLFilesToPublish = new List<string>();
            string message = string.Empty;
            foreach (UIElement element in XMLListStack.Children)
            {
                if (element is StackPanel)
                {
                    if ((element as StackPanel).Children[0] is CheckBox)
                    {
                        CheckBox chk = (element as StackPanel).Children[0] as CheckBox;
                        if (chk.IsChecked.GetValueOrDefault())
                        {
                            TextBox name = (element as StackPanel).Children[1] as TextBox;
                            // Position 3 is the internal server version, so the confirmation
                            // message lists the current server version of each file, not the
                            // incremented one.
                            TextBox version = (element as StackPanel).Children[3] as TextBox;
                            XMLFilesToPublish.Add(name.Text);
                            message += string.Format("{0} [{1}]\n", name.Text, version.Text);
                        }
                    }
                }
            }

            // With nothing checked the handler does nothing and shows no message.
            if (XMLFilesToPublish.Count > 0)
            {
                MessageBoxResult mbr = MessageBox.Show(string.Format("publish the following XML files?\n\n{0}", message), "Publish XML Files", MessageBoxButton.YesNo);
                if (mbr == MessageBoxResult.Yes)
                {
                    //// User Accepted... Begin Publishing XML files...
                    ProgressLbl.Visibility = Visibility.Visible;
                    ProgressScroller.Visibility = Visibility.Visible;

                    // The file name is appended directly to these configured paths, so each path
                    // must already end with a directory separator.
                    string internalPath = _MainWindow.PlayDesignerConfigSettings.SupportPathInternal;
                    string developerPath = _MainWindow.PlayDesignerConfigSettings.SupportPathIT;

                    foreach (var xmlfile in XMLFilesToPublish)
                    {
                        // Skips a name that is no longer a key, for example a name column edited
                        // by hand.
                        if (!_MainWindow.XMLFilenames.ContainsKey(xmlfile))
                        {
                            continue;
                        }

                        string internalFullPath = internalPath + _MainWindow.XMLFilenames[xmlfile];
                        string developerFullPath = developerPath + _MainWindow.XMLFilenames[xmlfile];

                        bool internalPathExists = File.Exists(internalFullPath);
                        bool developerPathExists = File.Exists(developerFullPath);

                        // Both copies must exist before anything for this file is touched;
                        // otherwise the else branch below ends the publish.
                        if (internalPathExists && developerPathExists)
                        {
                            // Display Message that the file has been located...
                            UpdateProgressStack(string.Format("Located the {0} file in the Internal and Dev Support directories.", xmlfile), Brushes.LightGreen);

                            UpdateProgressStack(string.Format("Loading the {0} XML file into memory.", xmlfile), Brushes.LightGreen);
                            // The internal copy is loaded here for the AXData and RotoData
                            // branches, while the common branches reload it inside
                            // UpdateCommonXMLFile. A name matching no case is loaded and logged,
                            // but nothing is written.
                            XDocument xmlDoc = XDocument.Load(internalFullPath);

                            switch (xmlfile)
                            {
                                // AXData keeps its version as the text of a Version element
                                // directly under the root, unlike the attribute-based files.
                                case "AXData":

                                    string oldversion = xmlDoc.Root.Element("Version").Value;
                                    // Passing the string's own length stops IncrementVersion from
                                    // padding, so the number of parts stays the same: "1.2.3"
                                    // becomes "1.2.4".
                                    string newversion = IncrementVersion(oldversion, oldversion.Length);

                                    // The new internal version is stored as both the published and
                                    // the internal AXData version for the later database merge.
                                    XMLFileVersionsUpdate.AXDataVersion = newversion;
                                    XMLFileVersionsUpdate.AXDataInternalVersion = newversion;

                                    UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", xmlfile), Brushes.LightGreen);
                                    xmlDoc.Root.Element("Version").Value = newversion;

                                    // Save Changes...
                                    if (savechanges)
                                    {
                                        // The backup goes to a BACKUP folder under the support
                                        // path, named after the key with a .bak extension. Any old
                                        // backup is deleted first because File.Copy without
                                        // overwrite throws when the target exists.
                                        if (saveBackupXMLfile)
                                        {
                                            if (!Directory.Exists(internalPath + "BACKUP\\"))
                                            {
                                                UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", internalPath + "BACKUP\\"), Brushes.LightGreen);
                                                Directory.CreateDirectory(internalPath + "BACKUP\\");
                                            }

                                            string backuppath = internalPath + "BACKUP\\" + xmlfile + ".bak";
                                            if (File.Exists(backuppath))
                                            {
                                                UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                                                File.Delete(backuppath);
                                            }

                                            UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", internalFullPath, internalPath + "BACKUP\\"), Brushes.LightGreen);
                                            // The copy is taken from the file on disk, which still
                                            // holds the old version, because the edited document
                                            // has not been saved yet.
                                            File.Copy(internalFullPath, backuppath);
                                        }

                                        if (updateOriginalXMLfile)
                                        {
                                            // With _ConfirmChanges false, the else branch saves
                                            // straight away; with it true, answering No leaves the
                                            // internal file unchanged on disk even though its
                                            // backup was made.
                                            if (_ConfirmChanges)
                                            {
                                                MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", internalFullPath), "Update XML", MessageBoxButton.YesNo);
                                                if (localMBR == MessageBoxResult.Yes)
                                                {
                                                    UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, internalPath), Brushes.LightGreen);
                                                    xmlDoc.Save(internalFullPath);
                                                }
                                            }
                                            else
                                            {
                                                UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, internalPath), Brushes.LightGreen);
                                                xmlDoc.Save(internalFullPath);
                                            }
                                        }
                                    }

                                    // The developer file was already found to exist above, so this
                                    // directory check only fails if the folder disappears in
                                    // between.
                                    if (Directory.Exists(developerPath))
                                    {
                                        UpdateProgressStack(string.Format("Loading the {0} XML file into memory.", xmlfile), Brushes.LightGreen);
                                        XDocument xmlDocDev = XDocument.Load(developerFullPath);

                                        // The developer copy's own current version is read and
                                        // incremented separately, so the internal and developer
                                        // versions can differ.
                                        string oldDevVerstion = xmlDocDev.Root.Element("Version").Value;
                                        string newDevVersion = IncrementVersion(oldDevVerstion, oldDevVerstion.Length);

                                        // This incremented developer value is what gets recorded
                                        // as the AXData IT version.
                                        XMLFileVersionsUpdate.AXDataITVersion = newDevVersion;

                                        UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", xmlfile), Brushes.LightGreen);
                                        xmlDocDev.Root.Element("Version").Value = newversion;

                                        // Save Changes...
                                        if (savechanges)
                                        {
                                            if (saveBackupXMLfile)
                                            {
                                                if (!Directory.Exists(developerPath + "BACKUP\\"))
                                                {
                                                    UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", developerPath + "BACKUP\\"), Brushes.LightGreen);
                                                    Directory.CreateDirectory(developerPath + "BACKUP\\");
                                                }

                                                string backuppath = developerPath + "BACKUP\\" + xmlfile + ".bak";
                                                if (File.Exists(backuppath))
                                                {
                                                    UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                                                    File.Delete(backuppath);
                                                }

                                                UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", developerFullPath, developerPath + "BACKUP\\"), Brushes.LightGreen);
                                                File.Copy(developerFullPath, backuppath);
                                            }

                                            if (updateOriginalXMLfile)
                                            {
                                                if (_ConfirmChanges)
                                                {
                                                    MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", developerFullPath), "Update XML", MessageBoxButton.YesNo);
                                                    if (localMBR == MessageBoxResult.Yes)
                                                    {
                                                        UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, developerPath), Brushes.LightGreen);
                                                        xmlDocDev.Save(developerFullPath);
                                                    }
                                                }
                                                else
                                                {
                                                    UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, developerPath), Brushes.LightGreen);
                                                    xmlDocDev.Save(developerFullPath);
                                                }
                                            }
                                        }
                                    }

                                    break;
                                // UpdateCommonXMLFile returns "internal|developer", e.g.
                                // "1.2.3.4.6|1.2.3.4.8". The developer half is empty when the
                                // developer directory is missing, and Split still yields two parts
                                // because the separator is always present.
                                case "ColorData":
                                    string colorDataInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile], 
                                        internalFullPath, developerFullPath, internalPath, developerPath, 
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string colorDataInternalVer = colorDataInternalVersion.Split('|')[0].Trim();
                                    string colorDataDeveloperVer = colorDataInternalVersion.Split('|')[1].Trim();
                                    // The internal half fills both the published and the internal
                                    // ColorData versions, and the developer half fills the IT
                                    // version.
                                    XMLFileVersionsUpdate.ColorDataVersion = colorDataInternalVer;
                                    XMLFileVersionsUpdate.ColorDataInternalVersion = colorDataInternalVer;
                                    XMLFileVersionsUpdate.ColorDataITVersion = colorDataDeveloperVer;
                                    break;
                                case "ComponentData":
                                    // Same pattern as ColorData: one call bumps and saves both
                                    // copies, and the returned pair is split into the three
                                    // ComponentData fields.
                                    string compDataInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile],
                                        internalFullPath, developerFullPath, internalPath, developerPath,
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string compDataInternalVer = compDataInternalVersion.Split('|')[0].Trim();
                                    string compDataDeveloperVer = compDataInternalVersion.Split('|')[1].Trim();

                                    XMLFileVersionsUpdate.ComponentDataVersion = compDataInternalVer;
                                    XMLFileVersionsUpdate.ComponentDataInternalVersion = compDataInternalVer;
                                    XMLFileVersionsUpdate.ComponentDataITVersion = compDataDeveloperVer;
                                    break;
                                case "FillerData":
                                    // FillerData uses the common routine; its internal half
                                    // becomes both the published and the internal version.
                                    string fillDataInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile],
                                        internalFullPath, developerFullPath, internalPath, developerPath,
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string fillDataInternalVer = fillDataInternalVersion.Split('|')[0].Trim();
                                    string fillDataDeveloperVer = fillDataInternalVersion.Split('|')[1].Trim();

                                    XMLFileVersionsUpdate.FillerDataVersion = fillDataInternalVer;
                                    XMLFileVersionsUpdate.FillerDataInternalVersion = fillDataInternalVer;
                                    XMLFileVersionsUpdate.FillerDataITVersion = fillDataDeveloperVer;
                                    break;
                                case "MateTypeRules":
                                    // MateTypeRules uses the common routine; the developer half
                                    // becomes its IT version.
                                    string mateInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile],
                                        internalFullPath, developerFullPath, internalPath, developerPath,
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string mateInternalVer = mateInternalVersion.Split('|')[0].Trim();
                                    string mateDeveloperVer = mateInternalVersion.Split('|')[1].Trim();

                                    XMLFileVersionsUpdate.MateTypeRulesVersion = mateInternalVer;
                                    XMLFileVersionsUpdate.MateTypeRulesInternalVersion = mateInternalVer;
                                    XMLFileVersionsUpdate.MateTypeRulesITVersion = mateDeveloperVer;
                                    break;
                                case "ReplacementLog":
                                    // ReplacementLog uses the common routine, and its three
                                    // version fields are filled from the returned pair.
                                    string replLogInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile],
                                        internalFullPath, developerFullPath, internalPath, developerPath,
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string replLogInternalVer = replLogInternalVersion.Split('|')[0].Trim();
                                    string replLogDeveloperVer = replLogInternalVersion.Split('|')[1].Trim();

                                    XMLFileVersionsUpdate.ReplacementLogVersion = replLogInternalVer;
                                    XMLFileVersionsUpdate.ReplacementLogInternalVersion = replLogInternalVer;
                                    XMLFileVersionsUpdate.ReplacementLogITVersion = replLogDeveloperVer;
                                    break;
                                case "RevisionNotes":
                                    // RevisionNotes gets only the published and IT fields,
                                    // matching the two fields UpdatePlayDesignerApplicationTable
                                    // copies for it.
                                    string revNoteInternalVersion = UpdateCommonXMLFile(xmlfile, _MainWindow.XMLFilenames[xmlfile],
                                        internalFullPath, developerFullPath, internalPath, developerPath,
                                        savechanges, updateOriginalXMLfile, saveBackupXMLfile);

                                    string revNoteInternalVer = revNoteInternalVersion.Split('|')[0].Trim();
                                    string revNoteDeveloperVer = revNoteInternalVersion.Split('|')[1].Trim();

                                    XMLFileVersionsUpdate.RevisionNotesVersion = revNoteInternalVer;
                                    XMLFileVersionsUpdate.RevisionNotesITVersion = revNoteDeveloperVer;
                                    break;
                                // RotoData keeps its version on the root Components element. It is
                                // read through FirstAttribute but written through
                                // Attribute("Version"), so Version must be the first attribute for
                                // the read and the write to refer to the same value.
                                case "RotoData":


                                    string rotoInternalVersion = xmlDoc.Element("Components").FirstAttribute.Value;
                                    string destinationRotoVersion = IncrementVersion(rotoInternalVersion, rotoInternalVersion.Length);

                                    // The incremented internal value becomes both the published
                                    // and the internal RotoData version.
                                    XMLFileVersionsUpdate.RotoDataVersion = destinationRotoVersion;
                                    XMLFileVersionsUpdate.RotoDataInternalVersion = destinationRotoVersion;

                                    UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", xmlfile), Brushes.LightGreen);
                                    xmlDoc.Element("Components").Attribute("Version").Value = destinationRotoVersion;

                                    // Save Changes...
                                    if (savechanges)
                                    {
                                        // The backup steps are the same as in the AXData branch:
                                        // the old .bak is deleted, then the unchanged disk file is
                                        // copied.
                                        if (saveBackupXMLfile)
                                        {
                                            if (!Directory.Exists(internalPath + "BACKUP\\"))
                                            {
                                                UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", internalPath + "BACKUP\\"), Brushes.LightGreen);
                                                Directory.CreateDirectory(internalPath + "BACKUP\\");
                                            }

                                            string backuppath = internalPath + "BACKUP\\" + xmlfile + ".bak";
                                            if (File.Exists(backuppath))
                                            {
                                                UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                                                File.Delete(backuppath);
                                            }

                                            UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", internalFullPath, internalPath + "BACKUP\\"), Brushes.LightGreen);
                                            File.Copy(internalFullPath, backuppath);
                                        }

                                        if (updateOriginalXMLfile)
                                        {
                                            if (_ConfirmChanges)
                                            {
                                                MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", internalFullPath), "Update XML", MessageBoxButton.YesNo);
                                                if (localMBR == MessageBoxResult.Yes)
                                                {
                                                    UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, internalPath), Brushes.LightGreen);
                                                    xmlDoc.Save(internalFullPath);
                                                }
                                            }
                                            else
                                            {
                                                UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, internalPath), Brushes.LightGreen);
                                                xmlDoc.Save(internalFullPath);
                                            }
                                        }
                                    }

                                    // The developer copy is incremented from its own current value
                                    // and saved with its own backup, independently of the internal
                                    // copy.
                                    if (Directory.Exists(developerPath))
                                    {
                                        UpdateProgressStack(string.Format("Loading the {0} XML file into memory.", xmlfile), Brushes.LightGreen);
                                        XDocument xmlDocDev = XDocument.Load(developerFullPath);

                                        string oldDevVerstion = xmlDocDev.Element("Components").FirstAttribute.Value;
                                        string newDevVersion = IncrementVersion(oldDevVerstion, oldDevVerstion.Length);

                                        // Records the developer copy's incremented version as the
                                        // RotoData IT version for the database merge.
                                        XMLFileVersionsUpdate.RotoDataITVersion = newDevVersion;

                                        UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", xmlfile), Brushes.LightGreen);
                                        xmlDocDev.Element("Components").Attribute("Version").Value = newDevVersion;

                                        // Save Changes...
                                        if (savechanges)
                                        {
                                            if (saveBackupXMLfile)
                                            {
                                                if (!Directory.Exists(developerPath + "BACKUP\\"))
                                                {
                                                    UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", developerPath + "BACKUP\\"), Brushes.LightGreen);
                                                    Directory.CreateDirectory(developerPath + "BACKUP\\");
                                                }

                                                string backuppath = developerPath + "BACKUP\\" + xmlfile + ".bak";
                                                if (File.Exists(backuppath))
                                                {
                                                    UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                                                    File.Delete(backuppath);
                                                }

                                                UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", developerFullPath, developerPath + "BACKUP\\"), Brushes.LightGreen);
                                                File.Copy(developerFullPath, backuppath);
                                            }

                                            if (updateOriginalXMLfile)
                                            {
                                                if (_ConfirmChanges)
                                                {
                                                    MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", internalFullPath), "Update XML", MessageBoxButton.YesNo);
                                                    if (localMBR == MessageBoxResult.Yes)
                                                    {
                                                        UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, developerPath), Brushes.LightGreen);
                                                        xmlDocDev.Save(developerFullPath);
                                                    }
                                                }
                                                else
                                                {
                                                    UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", xmlfile, developerPath), Brushes.LightGreen);
                                                    xmlDocDev.Save(developerFullPath);
                                                }
                                            }
                                        }
                                    }

                                    break;
                            }
                        }
                        else
                        {
                            // A missing copy logs a red error naming the directory that lacks it,
                            // and the return below ends the whole handler.
                            if (internalPathExists && !developerPathExists)
                            {
                                // Display error message that dev support directory can not be located...
                                UpdateProgressStack(string.Format("ERROR: Cannot locate the {0} file in the Dev Support directory.", xmlfile), Brushes.Red);
                            }
                            else if (!internalPathExists && developerPathExists)
                            {
                                // Display error message that internal support directory can not be located...
                                UpdateProgressStack(string.Format("ERROR: Cannot locate the {0} file in the Internal Support directory.", xmlfile), Brushes.Red);
                            }
                            else if (!internalPathExists && !developerPathExists)
                            {
                                // Display error message that both support directories could not be located...
                                UpdateProgressStack(string.Format("ERROR: Cannot locate the {0} file in the Dev or Internal Support directory.", xmlfile), Brushes.Red);
                            }

                            // Files processed earlier in this loop stay saved on disk, but the
                            // database update, the SFTP upload and the list rebuild are all
                            // skipped.
                            return;
                        }
                    }

                    // The merged record returned by the database step replaces the main window's
                    // version record, which is what GetPublishedVersion reads when the list is
                    // rebuilt.
                    _MainWindow.PlayDesignerVersion = UpdatePlayDesignerApplicationTable(XMLFilesToPublish, XMLFileVersionsUpdate, developerPath, updatePlayDesignerDatabase);

                    //// Upload to the SFTP server
                    if (_ConfirmChanges)
                    {
                        MessageBoxResult mbrSFTP = MessageBox.Show(string.Format("Upload XML files to SFTP server?\n\n{0}", message), "Upload XML Files", MessageBoxButton.YesNo);
                        if (mbrSFTP == MessageBoxResult.Yes)
                        {
                            // A fixed encrypted value is decrypted with the SQL salt and passed as
                            // the first argument of the upload, together with port 22, the
                            // standard SSH port, and the main window's SFTP user name and
                            // password.
                            string sftppasswordenc = Security.Crypto.Decrypt("MB/llejn1OjkTg1PMFyEK2IXv2b9YwkQUaQYsslXGd7=", LibraryManager.Utilities.SQL.salt);
                            string sftpUser = _MainWindow.XML_SFTP_Username;
                            string sftpPassword = _MainWindow.XML_SFTP_Password;
                            // Each published file is uploaded from the internal support path, not
                            // the developer path, to the remote root "/".
                            foreach (string xmlfile in XMLFilesToPublish)
                            {
                                if (_MainWindow.XMLFilenames.ContainsKey(xmlfile))
                                {
                                    SFTPTransfer.SFTPUploadFile(sftppasswordenc, 22, sftpUser, sftpPassword, _MainWindow.XMLFilenames[xmlfile], internalPath, "/");
                                }

                            }

                        }
                    }
                    else
                    {
                        // Same upload as the confirmed branch, run without a prompt while
                        // _ConfirmChanges is false.
                        string sftppasswordenc = Security.Crypto.Decrypt("MB/llejn1OjkTg1PMFyEK2IXv2b9YwkQUaQYsslXGd7=", LibraryManager.Utilities.SQL.salt);
                        string sftpUser = _MainWindow.XML_SFTP_Username;
                        string sftpPassword = _MainWindow.XML_SFTP_Password;
                        foreach (string xmlfile in XMLFilesToPublish)
                        {
                            if (_MainWindow.XMLFilenames.ContainsKey(xmlfile))
                            {
                                SFTPTransfer.SFTPUploadFile(sftppasswordenc, 22, sftpUser, sftpPassword, _MainWindow.XMLFilenames[xmlfile], internalPath, "/");
                            }
                        }
                    }

                    // clear stacks and repopulate
                    XMLListStack.Children.Clear();
                    // This runs on the UI thread, so the window stops responding for that second
                    // before the list is rebuilt.
                    Thread.Sleep(1000); // let versions populate 

                    // Rebuilding asks the main window for fresh server versions and reads its
                    // replaced version record, so the columns show the post-publish state.
                    PopulateXMLListStack();
                }
            }
        }

        /// <summary>
        /// Publishes a file whose version is an attribute of the Library element under the root. It
        /// bumps the internal copy, then the developer copy from its own value, with a backup and a
        /// save for each. It returns "internal|developer", and the developer half stays empty when
        /// DeveloperPath does not exist. The Library element's first attribute must be Version,
        /// since it is read through FirstAttribute and written through Attribute("Version").
        /// </summary>
        private string UpdateCommonXMLFile(string key, string value, 
            string internalfullpath, string devfullpath, string InternalPath, string DeveloperPath,
            bool SaveChanges, bool UpdateOriginalXMLFiles, bool SaveBackup)
        {
            string developerversion = string.Empty;
            UpdateProgressStack(string.Format("Loading the {0} XML file into memory.", key), Brushes.LightGreen);
            // The internal file is read fresh from disk here, independently of the document the
            // caller loaded.
            XDocument xmlDoc = XDocument.Load(internalfullpath);

            string oldversion = xmlDoc.Root.Element("Library").FirstAttribute.Value;
            // Passing the string's own length means no padding: "1.2.3.4.5" becomes "1.2.3.4.6"
            // and keeps its five parts.
            string newversion = IncrementVersion(oldversion, oldversion.Length);
                        
            UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", key), Brushes.LightGreen);
            xmlDoc.Root.Element("Library").Attribute("Version").Value = newversion;

            // Save Changes...
            if (SaveChanges)
            {
                // The old .bak is deleted before copying because File.Copy without overwrite
                // throws if the target exists; the copy still holds the pre-increment content.
                if (SaveBackup)
                {
                    if (!Directory.Exists(InternalPath + "BACKUP\\"))
                    {
                        UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", InternalPath + "BACKUP\\"), Brushes.LightGreen);
                        Directory.CreateDirectory(InternalPath + "BACKUP\\");
                    }

                    string backuppath = InternalPath + "BACKUP\\" + key + ".bak";
                    if (File.Exists(backuppath))
                    {
                        UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                        File.Delete(backuppath);
                    }

                    UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", internalfullpath, InternalPath + "BACKUP\\"), Brushes.LightGreen);
                    File.Copy(internalfullpath, backuppath);
                }

                if (UpdateOriginalXMLFiles)
                {
                    // When confirmation is on and the answer is No, the internal file keeps its
                    // old version, yet the incremented value is still returned to the caller.
                    if (_ConfirmChanges)
                    {
                        MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", internalfullpath), "Update XML", MessageBoxButton.YesNo);
                        if (localMBR == MessageBoxResult.Yes)
                        {
                            UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", key, InternalPath), Brushes.LightGreen);
                            xmlDoc.Save(internalfullpath);
                        }
                    }
                    else
                    {
                        UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", key, InternalPath), Brushes.LightGreen);
                        xmlDoc.Save(internalfullpath);
                    }
                }
            }

            // Without the developer directory, the developer copy is neither read nor written and
            // developerversion stays empty.
            if (Directory.Exists(DeveloperPath))
            {
                UpdateProgressStack(string.Format("Loading the {0} XML file into memory.", key), Brushes.LightGreen);
                XDocument xmlDocDev = XDocument.Load(devfullpath);

                string oldDevVerstion = xmlDocDev.Root.Element("Library").FirstAttribute.Value;
                // The developer version is incremented from the developer file's own value, so
                // "1.2.3.4.7" there becomes "1.2.3.4.8" whatever the internal copy holds.
                developerversion = IncrementVersion(oldDevVerstion, oldDevVerstion.Length);
                UpdateProgressStack(string.Format("Updating the {0} XML file in memory.", key), Brushes.LightGreen);
                xmlDocDev.Root.Element("Library").Attribute("Version").Value = developerversion;

                // Save Changes...
                if (SaveChanges)
                {
                    // The developer copy is backed up into its own BACKUP folder, separate from
                    // the internal one, with the same delete-then-copy order.
                    if (SaveBackup)
                    {
                        if (!Directory.Exists(DeveloperPath + "BACKUP\\"))
                        {
                            UpdateProgressStack(string.Format("Creating the backup folder in path: {0}", DeveloperPath + "BACKUP\\"), Brushes.LightGreen);
                            Directory.CreateDirectory(DeveloperPath + "BACKUP\\");
                        }

                        string backuppath = DeveloperPath + "BACKUP\\" + key + ".bak";
                        if (File.Exists(backuppath))
                        {
                            UpdateProgressStack(string.Format("Deleting existing backup for the XML file: {0}", backuppath), Brushes.LightGreen);
                            File.Delete(backuppath);
                        }

                        UpdateProgressStack(string.Format("Making a backup of: {0} to the backup folder: {1}", devfullpath, DeveloperPath + "BACKUP\\"), Brushes.LightGreen);
                        File.Copy(devfullpath, backuppath);
                    }

                    if (UpdateOriginalXMLFiles)
                    {
                        if (_ConfirmChanges)
                        {
                            MessageBoxResult localMBR = MessageBox.Show(string.Format("Update {0}?", devfullpath), "Update XML", MessageBoxButton.YesNo);
                            if (localMBR == MessageBoxResult.Yes)
                            {
                                UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", key, DeveloperPath), Brushes.LightGreen);
                                xmlDocDev.Save(devfullpath);
                            }
                        }
                        else
                        {
                            UpdateProgressStack(string.Format("Updating the {0} XML file in the location: {1}", key, DeveloperPath), Brushes.LightGreen);
                            xmlDocDev.Save(devfullpath);
                        }
                    }
                }
            }

            // Example result: "1.2.3.4.6|1.2.3.4.8", or "1.2.3.4.6|" when the developer directory
            // was missing.
            return string.Format("{0}|{1}", newversion, developerversion);
        }

        /// <summary>
        /// Reads the current application record from the named SQL table, overwrites the version
        /// fields of the files just published, writes the record back unless the user declines, and
        /// returns the merged record. Files not published keep the values the database already
        /// held.
        /// </summary>
        private VersionType UpdatePlayDesignerApplicationTable(List<string> XMLFilesToPublish, VersionType VersionUpdate, string sourceDevPath, bool UpdateDatabase)
        {
            VersionType FilesNeedUpdating = SQLAccess.SQL.GetPlayDesignerApplicationData(_MainWindow.PD_AppDataTable);
            // A missing developer directory only logs a red warning; the merge below still runs,
            // but it skips the IT fields it guards with the same check.
            if (!Directory.Exists(sourceDevPath))
            {
                UpdateProgressStack(string.Format("The PlayDesigner Developer XML Directory cannot be accessed. The Developer Versions will not be updated."), Brushes.Red);
            }

            // Update Entire FilesNeedUpdating data structure for the files that were updated...
            foreach (string s in XMLFilesToPublish)
            {
                switch (s)
                {
                    case "AXData":
                        FilesNeedUpdating.AXDataVersion = VersionUpdate.AXDataVersion;
                        FilesNeedUpdating.AXDataInternalVersion = VersionUpdate.AXDataVersion;
                        FilesNeedUpdating.AXDataITVersion = VersionUpdate.AXDataVersion;
                        break;
                    case "ColorData":
                        // The published and internal ColorData versions are always taken from this
                        // run, while the IT version is taken only when the developer directory is
                        // reachable; otherwise the database value stays.
                        FilesNeedUpdating.ColorDataVersion = VersionUpdate.ColorDataVersion;
                        FilesNeedUpdating.ColorDataInternalVersion = VersionUpdate.ColorDataInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.ColorDataITVersion = VersionUpdate.ColorDataITVersion;
                        break;
                    case "ComponentData":
                        // ComponentData follows the same rule: the IT version is replaced only
                        // when the developer directory is reachable.
                        FilesNeedUpdating.ComponentDataVersion = VersionUpdate.ComponentDataVersion;
                        FilesNeedUpdating.ComponentDataInternalVersion = VersionUpdate.ComponentDataInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.ComponentDataITVersion = VersionUpdate.ComponentDataITVersion;
                        break;
                    case "FillerData":
                        // FillerData follows the same rule, keeping the stored IT version when the
                        // developer directory cannot be reached.
                        FilesNeedUpdating.FillerDataVersion = VersionUpdate.FillerDataVersion;
                        FilesNeedUpdating.FillerDataInternalVersion = VersionUpdate.FillerDataInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.FillerDataITVersion = VersionUpdate.FillerDataITVersion;
                        break;
                    case "MateTypeRules":
                        // MateTypeRules follows the same rule for its three fields.
                        FilesNeedUpdating.MateTypeRulesVersion = VersionUpdate.MateTypeRulesVersion;
                        FilesNeedUpdating.MateTypeRulesInternalVersion = VersionUpdate.MateTypeRulesInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.MateTypeRulesITVersion = VersionUpdate.MateTypeRulesITVersion;
                        break;
                    case "ReplacementLog":
                        // ReplacementLog follows the same rule for its three fields.
                        FilesNeedUpdating.ReplacementLogVersion = VersionUpdate.ReplacementLogVersion;
                        FilesNeedUpdating.ReplacementLogInternalVersion = VersionUpdate.ReplacementLogInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.ReplacementLogITVersion = VersionUpdate.ReplacementLogITVersion;
                        break;
                    case "RevisionNotes":
                        // RevisionNotes has only a published and an IT field here, and the IT
                        // field is likewise guarded by the directory check.
                        FilesNeedUpdating.RevisionNotesVersion = VersionUpdate.RevisionNotesVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.RevisionNotesITVersion = VersionUpdate.RevisionNotesITVersion;
                        break;
                    case "RotoData":
                        // RotoData follows the same three-field rule as the common files.
                        FilesNeedUpdating.RotoDataVersion = VersionUpdate.RotoDataVersion;
                        FilesNeedUpdating.RotoDataInternalVersion = VersionUpdate.RotoDataInternalVersion;
                        if (Directory.Exists(sourceDevPath))
                            FilesNeedUpdating.RotoDataITVersion = VersionUpdate.RotoDataITVersion;
                        break;
                }
            }

            // The caller always passes true. When confirmation is on and the answer is No, nothing
            // is written, but the merged record is still returned and installed on the main
            // window.
            if (UpdateDatabase)
            {
                if (_ConfirmChanges)
                {
                    MessageBoxResult localMBR = MessageBox.Show(string.Format("Update SQL Database?"), "Update SQL", MessageBoxButton.YesNo);
                    if (localMBR == MessageBoxResult.Yes)
                    {
                        UpdateProgressStack(string.Format("Updating the {0} table in the SQL database.", _MainWindow.PD_AppDataTable), Brushes.LightGreen);
                        LibraryManager.Utilities.SQL.UpdatePlayDesignerAppData(FilesNeedUpdating, _MainWindow.PD_AppDataTable);
                    }

                }
                else
                {
                    UpdateProgressStack(string.Format("Updating the {0} table in the SQL database.", _MainWindow.PD_AppDataTable), Brushes.LightGreen);
                    LibraryManager.Utilities.SQL.UpdatePlayDesignerAppData(FilesNeedUpdating, _MainWindow.PD_AppDataTable);
                }
            }

            // The caller assigns this record to the main window, so the rebuilt list reflects it
            // whether or not the database write ran.
            return FilesNeedUpdating;
        }
    }
}
