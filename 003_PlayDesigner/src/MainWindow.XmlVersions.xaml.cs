/*
 * Keeps the main window's design tabs and reference XML data in step with current settings. One
 * group of methods walks every DesignTab in tabControl to reapply the 2D background (a solid brush
 * or a tiled grid image), the 3D backdrop and the pricing totals; RefreshSQLPricing reloads
 * component prices first and shuts the application down if that fails. A second group handles the
 * support XML files. LoadXML, for one keyword, records the local version into LocalVersions beside
 * the matching RemoteVersions entry, fetches a missing file over SFTP for Rep users, then hands
 * the file to the reader that fills the matching in-memory store. The file paths all come from
 * _SupportPath joined with PDU.Instance.XMLFilenames.
 */
#region Using

using GraphicsHelper;
using HelixToolkit.Wpf;
using HtmlAgilityPack;
using MathHelper;
using Microsoft.Win32;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PlayDesignerData.UTILITIES;
using PlayDesignerData.XML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.Serialization;
using Components = PlayDesigner.Data_Structures.ComponentDataDictionary;
using Component = PlayDesigner.Data_Structures.ComponentData;
using PDU = PlayDesigner.Data_Structures.PDU;
using Renci.SshNet;
using SQLTables;

#endregion Using

namespace PlayDesigner
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;
    /// <summary>
    ///     Main window.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Public Properties

        /// <summary>
        ///     A boolean to create a background grid in the 2D view.
        /// </summary>
        /// <returns></returns>
        public Boolean GridBackground { get { return _GridBackground; } set { _GridBackground = value; } }

        /// <summary>
        ///     Versions on the local computer.
        /// </summary>
        /// <returns></returns>
        public VersionList LocalVersions { get { return _LocalVersions; } set { _LocalVersions = value; } }

        /// <summary>
        ///     Versions on the FTP server.
        /// </summary>
        /// <returns></returns>
        public VersionList RemoteVersions { get { return _RemoteVersions; } set { _RemoteVersions = value; } }

        /// <summary>
        ///     Configuration settings.
        /// </summary>
        /// <returns></returns>
        public PlayDesignerConfigExt PlayDesignerConfigSettings { get { return _PlayDesignerConfigSettings; } set { _PlayDesignerConfigSettings = value; } }

        #endregion Public Properties

        #region Refresh all tabs

        /// <summary>
        ///     Refresh the background color in the 2D view in all design tabs.
        /// </summary>
        /// <returns></returns>
        public void refreshAllDesignTab2DBackgroundColors(SolidColorBrush newbackgroundColor)
        {
            // Only items that are DesignTab instances are changed; any other tab in the control is
            // passed over.
            foreach (TabItem item in tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab dt = item as DesignTab;

                    // The scroller and its border both take the solid brush first, so the border
                    // keeps the plain colour even when the grid image replaces the scroller
                    // background below.
                    dt.Scroller.Background = newbackgroundColor;
                    dt.ScrollerBorder.Background = newbackgroundColor;
                    dt.ScrollerBorder.UpdateLayout();
                    // The chosen brush is stored only inside the loop, so when there is no
                    // DesignTab the field keeps its previous value.
                    _DesignTab2DBackgroundColor = newbackgroundColor;

                    // The grid is applied only when GridBackground is set and Grid64x64.png exists
                    // in the IMAGES folder under _SupportPath; otherwise the solid colour stays.
                    if (GridBackground)
                    {
                        // Add a tiled grid background.
                        string GridImagePath = _SupportPath + @"IMAGES\" + "Grid64x64.png";
                        if (File.Exists(GridImagePath))
                        {
                            var GridImageBrush = new ImageBrush();
                            GridImageBrush.ImageSource = new BitmapImage(new Uri(GridImagePath, UriKind.Relative));
                            GridImageBrush.TileMode = System.Windows.Media.TileMode.Tile;
                            // Absolute viewport units make each tile exactly 64 by 64
                            // device-independent pixels, whatever the scroller's size, so the
                            // image repeats instead of stretching.
                            GridImageBrush.ViewportUnits = BrushMappingMode.Absolute;
                            GridImageBrush.Viewport = new Rect(0, 0, 64, 64);
                            // At 0.45 opacity the tiles are partly transparent, so the grid reads
                            // as lines over the scroller area rather than a solid picture.
                            GridImageBrush.Opacity = 0.45;
                            dt.Scroller.Background = GridImageBrush;
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Refresh the background color of all viewport3d in all design tabs.
        /// </summary>
        /// <returns></returns>
        public void refreshAllDesignTab3DBackgroundColors(SolidColorBrush newbackgroundColor)
        {
            foreach (TabItem item in tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab dt = item as DesignTab;
                    // The popup backdrop is set only when a 3D popup window exists; the hosting
                    // grid below is updated for every design tab either way.
                    if (dt.Viewport3DPopupWindow != null)
                    {
                        // The brush is turned back into a Color through its hex string so that its
                        // channels can be read as numbers.
                        Color nc = GraphicsHelper.Converter.GetColorFromHexString(newbackgroundColor.ToString());
                        double NC_R = nc.R;
                        double NC_G = nc.G;
                        double NC_B = nc.B;

                        // Each channel is lightened by 20 only if all three stay at or below 255;
                        // otherwise all three are kept. For example #336699 (51, 102, 153) becomes
                        // (71, 122, 173), while (240, 100, 100) is left as it is because 260 would
                        // overflow a byte.
                        byte R = Convert.ToByte((NC_R + 20 <= 255 && NC_G + 20 <= 255 && NC_B + 20 <= 255) ? NC_R + 20 : NC_R);
                        byte G = Convert.ToByte((NC_R + 20 <= 255 && NC_G + 20 <= 255 && NC_B + 20 <= 255) ? NC_G + 20 : NC_G);
                        byte B = Convert.ToByte((NC_R + 20 <= 255 && NC_G + 20 <= 255 && NC_B + 20 <= 255) ? NC_B + 20 : NC_B);
                        // Color.FromRgb sets alpha to 255, so any transparency in the incoming
                        // brush is dropped for the lighter popup colour.
                        Color color = Color.FromRgb(R, G, B);
                        SolidColorBrush lighterBrush = new SolidColorBrush(color);

                        // Set the color of the hosting popup window behind the 3D.
                        (dt.Viewport3DPopupWindow.Content as Grid).Background = lighterBrush;
                    }

                    // Set the color the viewing background behind the 3D hosting border.
                    dt.viewport3DHostingGrid.Background = newbackgroundColor;
                    // As with the 2D colour, the field is written only when at least one DesignTab
                    // exists.
                    _DesignTab3DBackgroundColor = newbackgroundColor;
                }
            }
        }

        /// <summary>
        ///     Refresh pricing.
        /// </summary>
        /// <returns></returns>
        public void refreshAllDesignTabPricing()
        {
            // Pricing is recalculated only when the Pricing setting is the string "1"; for any
            // other value, tab prices and their status text are left untouched.
            if (PDU.Instance.Pricing == "1")
            {
                foreach (TabItem item in tabControl.Items)
                {
                    if (item is DesignTab)
                    {
                        DesignTab dt = item as DesignTab;
                        // The calculated price is stored on the tab before the overrides are
                        // summed; the override total here is used only to pick the text colour.
                        dt.Price = DesignTabFunctions.CalculatePricing(dt, true);
                        double Override = 0;

                        foreach (PricingOverride PO in dt.PricingOverrides)
                        {
                            // Overrides are summed with their signs, so amounts of 10 and -15 give
                            // -5, which leaves the text black.
                            Override += PO.Override;
                        }

                        // The "C" format writes the price in the current culture's currency
                        // format.
                        dt.statusPrice.Text = dt.Price.ToString("C");
                        dt.UpdateLayout();
                        // Blue text marks a tab whose overrides add up to more than zero; a zero
                        // or negative total shows black.
                        if (Override > 0)
                            dt.statusPrice.Foreground = Brushes.Blue;
                        else
                            dt.statusPrice.Foreground = Brushes.Black;
                    }
                }
            }
        }

        /// <summary>
        ///     Refresh pricing from SQL.
        /// </summary>
        /// <returns></returns>
        public void RefreshSQLPricing()
        {
            try
            {
                if (PDU.Instance.Pricing == "1")
                {
                    // The pricing list is reloaded from the table named by AltTableName before the
                    // tabs are recalculated, so each tab prices against the new figures.
                    ComponentPricing.AddList(GetPricingTable(AltTableName));
                    refreshAllDesignTabPricing();
                }
            }
            catch (Exception e)
            {
                // With more than one tab item open, the user's work is saved before the
                // application exits; otherwise it closes straight away.
                if (tabControl.Items.Count > 1)
                {
                    // Only the inner exception goes into the message; when it is null,
                    // string.Format leaves that part of the text empty.
                    MessageBox.Show(string.Format("There was an error getting component pricing.\r\n" + "{0}", e.InnerException), "Component Pricing", MessageBoxButton.OK, MessageBoxImage.Warning);

                    string message = string.Format("PlayDesigner will now save and close.");
                    PlayDesigner.Utilities.SpeechFunctions.Speech.Say(message, 1);

                    // The false argument is passed through to SaveWorkAndKillApp unchanged.
                    SaveWorkAndKillApp(false);
                }
                else
                {
                    MessageBox.Show(string.Format("There was an error getting component pricing.\r\n" + "{0}", e.InnerException), "Component Pricing", MessageBoxButton.OK, MessageBoxImage.Warning);

                    string message = string.Format("PlayDesigner will now close.");
                    PlayDesigner.Utilities.SpeechFunctions.Speech.Say(message, 1);

                    KillApp("Pricing Error");
                }
            }
        }

        #endregion Refresh all tabs

        #region Get local and remote VERSIONS from XMLs

        /// <summary>
        ///     Decrypt an encrypted XML file.
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        static XDocument DecryptXML(string FilePath)
        {
            // The decrypted text builds up here; it stays empty if the path is null, empty or not
            // an existing file.
            string data = string.Empty;

            if (FilePath != null && FilePath != string.Empty)
            {
                if (File.Exists(FilePath))
                {
                    FileInfo FI = new FileInfo(FilePath);
                    string FileName = FI.Name;

                    List<string> _values = new List<string>();

                    List<string> allLines = new List<string>();
                    allLines = File.ReadAllLines(FilePath).ToList();

                    // The file's last line carries the key for the other lines, and it is itself
                    // encrypted.
                    string zh_data = allLines.Last();

                    // The password that unlocks the key line comes from decrypting a fixed string
                    // with the Salt of a freshly built PlayDesignerConfig.
                    string zh_pword = Security.Decrypt("ENCRYPTED_PASSWORD_PLACEHOLDER", new PlayDesignerConfig().Salt);

                    string value;

                    // The decrypted last line becomes the key for every remaining line.
                    value = Security.Decrypt(zh_data, zh_pword);

                    if (Security.Decrypt(zh_data, zh_pword) == value)
                    {
                        // The key line is removed from the list so that it is not decrypted and
                        // added to the XML text as data.
                        allLines.Remove(zh_data);

                        foreach (var item in allLines)
                        {
                            // Each remaining line is decrypted separately and joined with a
                            // newline, so the original line structure is rebuilt before parsing.
                            string dec = Security.Decrypt(item, value);
                            _values.Add(dec);

                            string result = string.Format("{0}\n", dec);

                            data += result;
                        }
                    }
                }
            }

            // When no lines were decrypted, data is still empty and XDocument.Parse throws on it,
            // so the caller gets an exception instead of an empty document.
            XDocument xdoc = XDocument.Parse(data);

            return xdoc;
        }

        /// <summary>
        ///     Get version number of the local XML file.
        /// </summary>
        /// <param name="xmlname">Keyword: MateTypeRules, ComponentData, ColorData, ReplacementLog, RevisionNotes</param>
        /// <returns></returns>
        void GetSetLocalVersionOfXML(string xmlname, out string localVersion, out string remoteVersion, out string runtimeLogMessage)
        {
            // The path is built before the switch, so the keyword must have an entry in
            // XMLFilenames even when it matches none of the cases.
            string FilePath = _SupportPath + PDU.Instance.XMLFilenames[xmlname];

            // These defaults reach the caller unchanged when the keyword matches no case, or when
            // a guarded case fails before its assignments.
            localVersion = "#.#.#.#";
            remoteVersion = "#.#.#.#";
            runtimeLogMessage = "GetLocalVersionOfXML Error";
            switch (xmlname)
            {
                case "ComponentData":
                    try
                    {
                        // The version read is stored into the shared LocalVersions object, so
                        // other code sees it even if later lines in this case fail.
                        LocalVersions.ComponentData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.ComponentData == "ERROR")
                        {
                            // A file whose version reads as "ERROR" is deleted only for Rep users,
                            // so LoadXML's later existence check fails and it reports the file as
                            // unreadable.
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.ComponentData;
                        // The remote version is read from RemoteVersions, which must already be
                        // populated; if that throws, the empty catch leaves the default log
                        // message.
                        remoteVersion = RemoteVersions.ComponentData;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "FillerData":
                    try
                    {
                        LocalVersions.FillerData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.FillerData == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.FillerData;
                        remoteVersion = RemoteVersions.FillerData;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "ColorData":
                    try
                    {
                        LocalVersions.ColorData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.ColorData == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.ColorData;
                        remoteVersion = RemoteVersions.ColorData;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "MateTypeRules":
                    try
                    {
                        LocalVersions.MateTypeRules = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.MateTypeRules == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.MateTypeRules;
                        remoteVersion = RemoteVersions.MateTypeRules;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }

                    break;
                case "ReplacementLog":
                    try
                    {
                        LocalVersions.ReplacementLog = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.ReplacementLog == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.ReplacementLog;
                        remoteVersion = RemoteVersions.ReplacementLog;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "RevisionNotes":
                    try
                    {
                        LocalVersions.RevisionNotes = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.RevisionNotes == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.RevisionNotes;
                        remoteVersion = RemoteVersions.RevisionNotes;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "RotoData":
                    try
                    {
                        LocalVersions.RotoData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                        if (LocalVersions.RotoData == "ERROR")
                        {
                            if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                                File.Delete(FilePath);
                        }
                        localVersion = LocalVersions.RotoData;
                        remoteVersion = RemoteVersions.RotoData;
                        runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);
                    }
                    catch { }
                    break;
                case "AXData":
                    // Unlike the cases above, AXData and CustomData have no try/catch, so an
                    // exception here passes up to the caller; inside LoadXML it lands in the catch
                    // that adds a fatal error.
                    LocalVersions.AXData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                    if (LocalVersions.AXData == "ERROR")
                    {
                        if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                            File.Delete(FilePath);
                    }
                    localVersion = LocalVersions.AXData;
                    remoteVersion = RemoteVersions.AXData;
                    runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);

                    break;
                case "CustomData":
                    LocalVersions.CustomData = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);
                    if (LocalVersions.CustomData == "ERROR")
                    {
                        if (PDU.Instance.UserType == "Rep" && File.Exists(FilePath))
                            File.Delete(FilePath);
                    }
                    localVersion = LocalVersions.CustomData;
                    remoteVersion = RemoteVersions.CustomData;
                    runtimeLogMessage = String.Format("Set LocalVersions.{0} to: {1}", xmlname, localVersion);

                    break;
            }
        }

        /// <summary>
        ///     Get version number of the local XML file.
        /// </summary>
        /// <param name="xmlname">Keyword: MateTypeRules, ComponentData, ColorData, ReplacementLog, RevisionNotes</param>
        /// <returns></returns>
        string GetLocalVersionOfXML(string xmlname)
        {
            // This method only reads and returns a version: it leaves LocalVersions as it is and
            // never deletes a file.
            var FilePath = _SupportPath + PDU.Instance.XMLFilenames[xmlname];

            switch (xmlname)
            {
                case "ComponentData":
                    var version0 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version0;

                case "FillerData":
                    var version1 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version1;

                case "ColorData":
                    var version2 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version2;

                case "MateTypeRules":
                    var version3 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version3;

                case "ReplacementLog":
                    var version4 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version4;

                case "RevisionNotes":
                    var version5 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version5;

                case "RotoData":
                    var version6 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version6;

                case "AXData":
                    var version7 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version7;

                case "CustomData":
                    var version8 = PlayDesignerData.UTILITIES.GET.GetXMLVersion(FilePath);

                    return version8;
            }

            return "0.0.0.0";
        }

        /// <summary>
        ///     Get version number of the remote XML file.
        /// </summary>
        /// <param name="xmlname">
        ///     Keyword: MateTypeRules, ComponentData, ColorData, ReplacementLog, RevisionNotes, RotoData, CustomData,
        ///     AXData
        /// </param>
        /// <returns></returns>
        string GetRemoteVersionOfXML(string xmlname)
        {
            // Reads only the cached RemoteVersions values and does no network work.
            switch (xmlname)
            {
                case "ComponentData":
                    var version0 = RemoteVersions.ComponentData;
                    // An empty string is shown as "---"; a null value is not equal to
                    // string.Empty, so it is returned as null.
                    if (version0 == string.Empty)
                        return "---";
                    else
                        return version0;

                case "FillerData":
                    var version1 = RemoteVersions.FillerData;
                    if (version1 == string.Empty)
                        return "---";
                    else
                        return version1;

                case "ColorData":
                    var version2 = RemoteVersions.ColorData;
                    if (version2 == string.Empty)
                        return "---";
                    else
                        return version2;

                case "MateTypeRules":
                    var version3 = RemoteVersions.MateTypeRules;
                    if (version3 == string.Empty)
                        return "---";
                    else
                        return version3;

                case "ReplacementLog":
                    var version4 = RemoteVersions.ReplacementLog;
                    if (version4 == string.Empty)
                        return "---";
                    else
                        return version4;

                case "RevisionNotes":
                    var version5 = RemoteVersions.RevisionNotes;
                    if (version5 == string.Empty)
                        return "---";
                    else
                    {
                        return version5;
                    }
                case "AXData":
                    var version8 = RemoteVersions.AXData;
                    if (version8 == string.Empty)
                        return "---";
                    else
                        return version8;

                case "RotoData":
                    var version6 = RemoteVersions.RotoData;
                    if (version6 == string.Empty)
                        return "---";
                    else
                        return version6;

                case "CustomData":
                    var version7 = RemoteVersions.CustomData;
                    if (version7 == string.Empty)
                        return "---";
                    else
                        return version7;

                default:
                    return "0.0.0.0";
            }
        }

        /// <summary>
        ///     Load the designated XML file. Download from remote if missing.
        /// </summary>
        /// <param name="xmlname"></param>
        public void LoadXML(string xmlname, out List<string> runtimeLog, out List<string> errorList)
        {
            // Both lists are created first, so the caller always gets non-null lists, even when
            // everything below fails.
            runtimeLog = new List<string>();
            errorList = new List<string>();

            string localVersion = string.Empty;
            string remoteVersion = string.Empty;
            string FilePath = _SupportPath + PDU.Instance.XMLFilenames[xmlname];

            try
            {
                // An existing local file has its version recorded first; the loading step further
                // down runs in both branches.
                if (File.Exists(FilePath))
                {
                    string runtimeLogMessage = string.Empty;
                    // This call fills LocalVersions for this keyword and may delete a file whose
                    // version reads as "ERROR", for Rep users.
                    GetSetLocalVersionOfXML(xmlname, out localVersion, out remoteVersion, out runtimeLogMessage);
                    runtimeLog.Add(runtimeLogMessage);

                    bool CompareXMLVersions = false;

                    //Rep Only - Compare LocalFile Version against RemoteFile Version
                    if (CompareXMLVersions && remoteVersion != localVersion && PDU.Instance.UserType.ToUpper() == "REP")
                    {
                        //Triple Beep
                        PlayDesigner.Utilities.Utilities.TripleBeep(1400, 1200, 1300);

                        File.Delete(_SupportPath + PDU.Instance.XMLFilenames[xmlname]);

                        string SFTP_Username = PlayDesignerConfigSettings.XML_SFTP_Username;
                        string SFTP_Password = PlayDesignerConfigSettings.XML_SFTP_Password;
                        string SFTP_Host = Security.Decrypt(PlayDesignerConfigSettings.SFTP_Host, PlayDesignerConfigSettings.Salt);
                        string SFTP_Port = Security.Decrypt(PlayDesignerConfigSettings.SFTP_Port, PlayDesignerConfigSettings.Salt);

                        SFTPCredentials credentials = new SFTPCredentials
                        {
                            Host = SFTP_Host,
                            Port = 22,
                            UserName = SFTP_Username,
                            Password = SFTP_Password
                        };

                        //Download from Remote
                        PlayDesigner.Utilities.SFTPTransfer.SFTPDownloadFile(credentials, PDU.Instance.XMLFilenames[xmlname], "/", _SupportPath);

                        if (remoteVersion == string.Empty)
                        {
                            runtimeLog.Add(string.Format("The published online version {0} is not the same as the local version {1}.\n" +
                                                        "Deleted {2}\n" +
                                                        "Downloaded the {3} file from the Downloads\\XML folder.", remoteVersion, localVersion, FilePath, PDU.Instance.XMLFilenames[xmlname]));
                        }
                        else
                        {
                            remoteVersion = localVersion;
                        }

                        if (File.Exists(FilePath))
                        {
                            runtimeLogMessage = string.Empty;
                            GetSetLocalVersionOfXML(xmlname, out localVersion, out remoteVersion, out runtimeLogMessage);
                            runtimeLog.Add(runtimeLogMessage);
                            runtimeLog.Add(string.Format("Found {0}\nSet LocalVersions.{1} to: {2}", FilePath, xmlname, localVersion));
                        }
                    }
                    else
                    {
                        // The file is checked again because the version call above may have just
                        // deleted it.
                        if (File.Exists(FilePath))
                        {
                            runtimeLogMessage = string.Empty;
                            GetSetLocalVersionOfXML(xmlname, out localVersion, out remoteVersion, out runtimeLogMessage);
                            runtimeLog.Add(runtimeLogMessage);
                            // Two log entries are added here, the one from the version call and a
                            // summary naming the path and version.
                            runtimeLog.Add(string.Format("Found {0}\nSet LocalVersions.{1} to: {2}", FilePath, xmlname, localVersion));
                        }
                    }
                }
                else //there was no local XML file.
                {
                    //Rep Only - Download the file since the file does not exist locally
                    if (PDU.Instance.UserType.ToUpper() == "REP")
                    {
                        //Triple Beep
                        PlayDesigner.Utilities.Utilities.TripleBeep(1400, 1200, 1300);

                        string SFTP_Username = PlayDesignerConfigSettings.XML_SFTP_Username;
                        string SFTP_Password = PlayDesignerConfigSettings.XML_SFTP_Password;
                        // The host is stored encrypted in the configuration and is decrypted with
                        // the configuration's Salt before use.
                        string SFTP_Host = Security.Decrypt(PlayDesignerConfigSettings.SFTP_Host, PlayDesignerConfigSettings.Salt);
                        string SFTP_Port = Security.Decrypt(PlayDesignerConfigSettings.SFTP_Port, PlayDesignerConfigSettings.Salt);

                        SFTPCredentials credentials = new SFTPCredentials
                        {
                            Host = SFTP_Host,
                            Port = 22,
                            UserName = SFTP_Username,
                            Password = SFTP_Password
                        };

                        //Download from Remote
                        PlayDesigner.Utilities.SFTPTransfer.SFTPDownloadFile(credentials, PDU.Instance.XMLFilenames[xmlname], "/", _SupportPath);

                        runtimeLog.Add(String.Format("Could not find the {0} file locally.\n" +
                                                     "Downloaded the {0} file from the Downloads\\XML folder.", PDU.Instance.XMLFilenames[xmlname]));

                        // The version is recorded only if the download produced the file; if it
                        // did not, the load step below reports the error.
                        if (File.Exists(FilePath))
                        {
                            string runtimeLogMessage = string.Empty;
                            GetSetLocalVersionOfXML(xmlname, out localVersion, out remoteVersion, out runtimeLogMessage);
                            runtimeLog.Add(runtimeLogMessage);
                            runtimeLog.Add(string.Format("Found {0}\nSet LocalVersions.{1} to: {2}", FilePath, xmlname, localVersion));
                        }
                    }
                }

                //Load the XML file
                if (File.Exists(FilePath))
                {
                    switch (xmlname)
                    {
                        case "ComponentData":
                            // Component definitions are loaded into the shared
                            // ComponentDataDictionary singleton.
                            Components.Instance.ReadComponentDataXML(FilePath);

                            runtimeLog.Add(string.Format("Found {0}\nRead all of the ComponentData into the ComponentDataDictionary.", FilePath));
                            break;

                        case "FillerData":
                            // The filler reader also receives this window instance as well as the
                            // file path.
                            FillerManager.Instance.ReadListFromXML(this, _SupportPath + PDU.Instance.XMLFilenames["FillerData"]);

                            runtimeLog.Add(string.Format("Found {0}\nRead FillerData into the FillerManager.", FilePath));
                            break;

                        case "ColorData":
                            // The colour list is read from the fixed name ColorData.xml in the
                            // support folder.
                            ColorManager.Instance.ReadListFromXML(_SupportPath + "ColorData.xml");

                            runtimeLog.Add(string.Format("Found {0}\nRead ColorData into the ColorManager.", FilePath));

                            // Custom colour schemes are optional: they are read after the main
                            // colour list only if the file exists, and a missing file is not
                            // reported.
                            string CustomsColorSchemePath = _SupportPath + "CustomColorSchemes.xml";
                            if (File.Exists(CustomsColorSchemePath))
                            {
                                ReadCustomColorSchemesFromXML(CustomsColorSchemePath);
                            }

                            break;

                        case "MateTypeRules":
                            // The mate type rules reader is given the support folder, not the full
                            // file path.
                            Components.Instance.ReadMateTypeRulesFromXML(_SupportPath);
                            runtimeLog.Add(string.Format("Found {0}\nRead MateTypeRules into the ComponentDataDictionary.", FilePath));
                            break;

                        case "ReplacementLog":
                            // The replacement log is only confirmed to exist here; nothing is read
                            // from it.
                            runtimeLog.Add(string.Format("Found {0}", FilePath));
                            break;

                        case "RevisionNotes":
                            GetRevisionNotesFromXML();
                            runtimeLog.Add(string.Format("Found {0}\nRead RevisionNotes into _RevisionNotesXML.", FilePath));
                            break;

                        case "CustomData":
                            // Custom data is not loaded now; the log text records that it is read
                            // when the user drags in a custom item.
                            runtimeLog.Add(String.Format("Found {0}\nCustomData is ready. When the user drag-in a custom item, PlayDesigner will read the information in the CustomData XML file.", FilePath));
                            break;

                        case "RotoData":
                            GetRotoDataFromXML();
                            runtimeLog.Add(string.Format("Found {0}\nRead RotoData into RotoTubeDictionary.", FilePath));
                            break;

                        case "AXData":
                            // Each of these readers reads its own file with no path passed in, so
                            // each relies on its own paths.
                            GetAXDataFromXML();
                            runtimeLog.Add(string.Format("Found {0}\nRead AXData.", FilePath));
                            break;
                    }
                }
                else
                {
                    // File was not found.
                    errorList.Add(string.Format("There was a fatal error reading from {0}.", PDU.Instance.XMLFilenames[xmlname]));
                }
            }
            catch
            {
                // Any exception in version checks, download or reading ends up here with the same
                // message, so the error list does not say which step failed.
                errorList.Add(string.Format("There was a fatal error reading from {0}.", PDU.Instance.XMLFilenames[xmlname]));
            }
        }

        #endregion Get local and remote VERSIONS from XMLs
    }
}
