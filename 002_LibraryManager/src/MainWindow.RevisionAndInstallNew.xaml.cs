/*
 * Shows a library component's 2D XAML details and can rewrite its revision number, rebuilds the
 * library status list, and installs queued new components from zip archives. The revision path
 * runs: locate the XAML from the button's row data, read values from it, ask the user, back up the
 * file and save the edited document, then optionally update ComponentData and restyle the row.
 * CheckLibrary fills _LocalComponentFiles through GetLocalComponentData and SearchLibraryForFiles
 * before it walks that collection, and it resolves each entry with GetLibraryFile against
 * LocalLibrary. InstallNewComponents extracts archives from the temporary NEW folder and then
 * enables the purge button, and PurgeZipFiles later deletes that temporary folder and greys out
 * both buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using LibraryManager.UI;
using Label = System.Windows.Controls.Label;

namespace LibraryManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The sender must be a Button whose Tag is a List&lt;object&gt;, with index 0 holding the
        /// row's LibraryFiles and index 1 holding a Dictionary&lt;string, object&gt; of that row's
        /// controls under keys such as "RevTb", "CompRevTb", "rowNumber" and "LinkButton". Any
        /// other sender or Tag shape does nothing. A missing key or a control of another type
        /// throws, and the catch at the end shows that exception's message.
        /// </summary>
        private void X2DButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                try
                {
                    // This colour is used only when the row is reset to the matching-revision
                    // style: black by default, or blue when the file has attachments.
                    Brush brush = Brushes.Black;
                    var button = sender as Button;

                    if (button.Tag != null)
                    {
                        if (button.Tag is List<object>)
                        {
                            var buttonTag = button.Tag as List<object>;
                            var libfile = buttonTag[0] as LibraryFiles;
                            if (libfile.HAS_ATTACHMENTS)
                                brush = Brushes.Blue;
                            var sbLabel = buttonTag[1] as Dictionary<string, object>;
                            var localrev = sbLabel["RevTb"] as TextBox;
                            var compdatarev = sbLabel["CompRevTb"] as TextBox;

                          // The library root depends on _supportpathlocation: "IT" selects
                          // Dev_LibraryPath, "Design" selects Internal_LibraryPath, and any other
                          // value keeps _LibraryPath.
                          string LibPath = _LibraryPath;
                         if (_supportpathlocation == "IT")
                           LibPath = Dev_LibraryPath;
                        else if (_supportpathlocation == "Design")
                           LibPath = Internal_LibraryPath;


                            // No separator is inserted between the root and the family, so the
                            // root must end with one. For example, root "C:\Lib\", FAMILY "Posts"
                            // and NAME "P100" give "C:\Lib\Posts\P100\P100.xaml". If that file
                            // does not exist, the click does nothing and shows no message.
                            string xamlFilename = string.Format(@"{0}{1}\{2}\{2}.xaml", LibPath, libfile.FAMILY, libfile.NAME);

                            if (System.IO.File.Exists(xamlFilename))
                            {
                                // The FileInfo is only used later to build the backup path in the
                                // same folder.
                                System.IO.FileInfo fi = new System.IO.FileInfo(xamlFilename);
                                var xsource = System.Xml.Linq.XDocument.Load(xamlFilename);
                                // These defaults appear in the summary dialog when the matching
                                // element is missing. The two counters stay at "0" when no entries
                                // are found.
                                var partNumI = "Unknown";
                                var revisionI = "Unknown";
                                var insptInfo = "Unknown";
                                var desiHeight = "Unknown";
                                var postLoctr = "0";
                                var mPointCtr = "0";
                                // Every search below matches on the element's full name string,
                                // which for namespaced elements includes the namespace in braces.
                                // The first match in document order wins. The query is deferred,
                                // so each Count and First walks the loaded document again, and
                                // later edits through it change the same in-memory document that
                                // is saved.
                                var descendants = xsource.Elements().Descendants();
                                var partNumElm = from idpress in descendants where idpress.Name.ToString().Contains("PartNumber") select idpress.Value;
                                if (partNumElm.Count() > 0) partNumI = partNumElm.First();

                                // A revision element is required: if none is found, the method
                                // shows an error and returns before any dialog or edit.
                                var revisionElm = from rev in descendants where rev.Name.ToString().Contains("Revision") select rev.Value;
                                if (revisionElm.Count() > 0) revisionI = revisionElm.First();
                                else
                                {
                                    System.Windows.MessageBox.Show("Error. Cannot find the Revision Tag in the 2D XAML.", "Revision Tag Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }

                                // The insertion point is read from the first child element under
                                // the matched elements. Its first and last attributes are
                                // formatted in name="value" form. For example, a child with X="10"
                                // Y="5" gives X="10", Y="5". A child with a single attribute shows
                                // that attribute twice.
                                var insertionPointElm = from inspt in descendants where inspt.Name.ToString().Contains("InsertionPoint") select inspt;
                                if (insertionPointElm.Count() > 0)
                                {
                                    var attributes1 = from inspt in insertionPointElm.Elements() select inspt.Attributes();
                                    if (attributes1.FirstOrDefault() != null && attributes1.First().Any())
                                    {
                                        var attributesElm = attributes1.First();
                                        insptInfo = string.Format("{0}, {1}", attributesElm.First(), attributesElm.Last());
                                    }
                                }
                                var desiHeightElm = from dh in descendants where dh.Name.ToString().Contains("DesignHeight") select dh.Value;
                                if (desiHeightElm.Count() > 0) desiHeight = desiHeightElm.First();

                                // The post count is the number of direct children of the matched
                                // PostLocations elements whose names contain "PostInformation".
                                // For example, three such children give "3".
                                var postLoctrElm = from pl in descendants where pl.Name.ToString().Contains("PostLocations") select pl;
                                if (postLoctrElm.Descendants().Count() > 0)
                                {
                                    var tmp = from pl in postLoctrElm.Elements() where pl != null && (pl.Name.ToString().Contains("PostInformation")) select pl.Elements();
                                    if (tmp.Count() > 0)
                                    {
                                        postLoctr = tmp.Count().ToString();
                                    }

                                }
                                // The mate point count works the same way, counting direct
                                // children of the matched MatePoints elements whose names contain
                                // "MatePoint".
                                var mPointCtrElm = from mp in descendants where mp.Name.ToString().Contains("MatePoints") select mp;
                                if (mPointCtrElm.Descendants().Count() > 0)
                                {
                                    var tmp = from mp in mPointCtrElm.Elements() where mp != null && (mp.Name.ToString().Contains("MatePoint")) select mp.Elements();
                                    if (tmp.Count() > 0)
                                    {
                                        mPointCtr = tmp.Count().ToString();
                                    }
                                }

                                // Only Yes leads to the revision editor. No ends the handler with
                                // the file untouched.
                                MessageBoxResult result = System.Windows.MessageBox.Show(
                                $"Filename: {partNumI}\n" +
                                                       $"Revision: {revisionI}\n" +
                                                       $"Insertion Point: {insptInfo}\n" +
                                                       $"DesignHeight: {desiHeight}\n" +
                                                       $"Post Locations: {postLoctr}\n" +
                        $"Mate Points: {mPointCtr}\n\n" +
                                                       $"Edit the Revision Number ({revisionI})?",
                                                       "2D XAML",
                                                              MessageBoxButton.YesNo,
                                                       MessageBoxImage.None);
                                if (result == MessageBoxResult.Yes)
                                {

                                    // ShowDialog blocks until the editor closes, and the result is
                                    // then read from its NewRevNumber and OriginalRevNumber.
                                    EditRevisionNumberWindow wnd = new EditRevisionNumberWindow(partNumI, revisionI);
                                    wnd.ShowDialog();

                                    // The file is written only when a non-empty new revision
                                    // differs from the original. Equal values show "not changed".
                                    // An empty new revision that differs from the original ends
                                    // silently.
                                    if (wnd.NewRevNumber != string.Empty && wnd.OriginalRevNumber != wnd.NewRevNumber)
                                    {
                                        // The last four characters of the file name ("xaml") are
                                        // replaced with "bak", so "P100.xaml" becomes "P100.bak"
                                        // in the same directory.
                                        string backupPath = string.Format(@"{0}\{1}", fi.DirectoryName, fi.Name.Substring(0, fi.Name.ToString().Length - 4) + "bak");
                                        MessageBoxResult confirmResult =
                                            System.Windows.MessageBox.Show($"You want to change the Rev from {wnd.OriginalRevNumber} to {wnd.NewRevNumber}?\n\nBackup Path:\n{backupPath}\n\nWrite Path:\n{xamlFilename}",
                                                     "Confirmation",
                                                MessageBoxButton.YesNo, MessageBoxImage.Question);
                                        // The steps are ordered: delete any old backup, copy the
                                        // current file to it, and delete the original only once
                                        // the backup exists. The document already loaded into
                                        // memory is then edited and saved back to the original
                                        // path, so deleting the file does not lose its content.
                                        if (confirmResult == MessageBoxResult.Yes)
                                        {
                                            // store the original in a backup file
                                            if (File.Exists(backupPath))
                                                File.Delete(backupPath);
                                            File.Copy(xamlFilename, backupPath);

                                            if (File.Exists(backupPath))
                                                File.Delete(xamlFilename);

                                            // The same revision element found earlier is located
                                            // again in the loaded document. Assigning Value
                                            // replaces that element's content with the new text
                                            // before Save writes the whole document.
                                            var xsourceRev = from rev in descendants where rev.Name.ToString().Contains("Revision") select rev;
                                            if (xsourceRev.Count() > 0)
                                            {
                                                xsourceRev.First().Value = wnd.NewRevNumber;
                                                xsource.Save(xamlFilename);
                                            }
                                            else
                                            {
                                                System.Windows.MessageBox.Show("Error. Cannot find the Revision Tag in the 2D XAML.", "Revision Tag Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return;
                                            }
                                            MessageBoxResult confirmResult2 =
                                            System.Windows.MessageBox.Show($"Update the ComponentData XML?",
                                                "Update ComponentData XML", MessageBoxButton.YesNo);
                                            // UpdateComponentData receives a single
                                            // "partNumber|revision" entry, for example "P100|C".
                                            // The shared ComponentDataDictionary is then cleared
                                            // and reread from the file named by the first
                                            // XMLFilenames entry, so later lookups see the updated
                                            // data.
                                            if (confirmResult2 == MessageBoxResult.Yes)
                                            {
                                                UpdateComponentData(_SupportPath + @"ComponentData.xml",
                                                                               new List<string> { $"{partNumI}|{wnd.NewRevNumber}" });
                                                //Clear and re-initialize the dictionary
                                                ComponentDataDictionary.Instance.Clear();
                                                ComponentDataDictionary.Instance.ReadComponentDataXML(_SupportPath + XMLFilenames.First().Value);
                                                // The ComponentData revision cell changes only when
                                                // the user agreed to update ComponentData. If they
                                                // declined, the local cell changes alone and the two
                                                // cells may now differ.
                                                compdatarev.Text = wnd.NewRevNumber;
                                            }
                                            localrev.Text = wnd.NewRevNumber;

                                            // When the revisions differ, every cell in the row is
                                            // shown white on teal. The row number's Tag is set to
                                            // "OldRev" to mark that state, and the link button is
                                            // kept at height 26.
                                            if (localrev.Text != compdatarev.Text)
                                            {
                                                var lightColor = System.Windows.Media.Brushes.Teal;
                                                var rownum = sbLabel["rowNumber"] as Label;
                                                rownum.Tag = "OldRev";
                                                rownum.Foreground = System.Windows.Media.Brushes.White;
                                                rownum.Background = lightColor;
                                                rownum.FontWeight = FontWeights.Bold;

                                                var libfilename = sbLabel["libfilename"] as System.Windows.Controls.TextBox;
                                                libfilename.Foreground = System.Windows.Media.Brushes.White;
                                                libfilename.Background = lightColor;
                                                libfilename.FontWeight = FontWeights.Bold;

                                                localrev.Foreground = System.Windows.Media.Brushes.White;
                                                localrev.Background = lightColor;
                                                localrev.FontWeight = FontWeights.Bold;

                                                var comprev = sbLabel["CompRevTb"] as System.Windows.Controls.TextBox;
                                                comprev.Foreground = System.Windows.Media.Brushes.White;
                                                comprev.Background = lightColor;
                                                comprev.FontWeight = FontWeights.Bold;

                                                var family = sbLabel["family"] as System.Windows.Controls.TextBox;
                                                family.Foreground = System.Windows.Media.Brushes.White;
                                                family.Background = lightColor;
                                                family.FontWeight = FontWeights.Bold;

                                                var xaml2dlabel = sbLabel["xaml2dlbl"] as Label;
                                                xaml2dlabel.Foreground = System.Windows.Media.Brushes.White;
                                                xaml2dlabel.Background = lightColor;
                                                xaml2dlabel.FontWeight = FontWeights.Bold;

                                                var xaml3dlabel = sbLabel["xaml3dlbl"] as Label;
                                                xaml3dlabel.Foreground = System.Windows.Media.Brushes.White;
                                                xaml3dlabel.Background = lightColor;
                                                xaml3dlabel.FontWeight = FontWeights.Bold;

                                                var jpglabel = sbLabel["jpglbl"] as Label;
                                                jpglabel.Foreground = System.Windows.Media.Brushes.White;
                                                jpglabel.Background = lightColor;
                                                jpglabel.FontWeight = FontWeights.Bold;

                                                var compdatapItem = sbLabel["compdatalbl"] as Label;
                                                compdatapItem.FontWeight = FontWeights.Bold;
                                                compdatapItem.Background = lightColor;
                                                compdatapItem.Foreground = System.Windows.Media.Brushes.White;

                                                var linkButton = sbLabel["LinkButton"] as Button;
                                                linkButton.Foreground = System.Windows.Media.Brushes.White;
                                                linkButton.Background = lightColor;
                                                linkButton.FontWeight = FontWeights.Normal;
                                                linkButton.Height = 26;
                                            }
                                            else if (localrev.Text == compdatarev.Text)
                                            {
                                                // When the revisions match, the row returns to a
                                                // transparent background with the
                                                // attachment-dependent colour and normal weight. The
                                                // row number stays bold with Tag "RowNum", and the
                                                // link button gets a light gray background.
                                                var lightColor = System.Windows.Media.Brushes.Transparent;
                                                var rownum = sbLabel["rowNumber"] as Label;
                                                rownum.Tag = "RowNum";
                                                rownum.Foreground = brush;
                                                rownum.Background = lightColor;
                                                rownum.FontWeight = FontWeights.Bold;

                                                var libfilename = sbLabel["libfilename"] as System.Windows.Controls.TextBox;
                                                libfilename.Foreground = brush;
                                                libfilename.Background = lightColor;
                                                libfilename.FontWeight = FontWeights.Normal;

                                                localrev.Foreground = brush;
                                                localrev.Background = lightColor;
                                                localrev.FontWeight = FontWeights.Normal;

                                                compdatarev.Foreground = brush;
                                                compdatarev.Background = lightColor;
                                                compdatarev.FontWeight = FontWeights.Normal;

                                                var family = sbLabel["family"] as System.Windows.Controls.TextBox;
                                                family.Foreground = brush;
                                                family.Background = lightColor;
                                                family.FontWeight = FontWeights.Normal;

                                                var xaml2dlabel = sbLabel["xaml2dlbl"] as Label;
                                                xaml2dlabel.Foreground = brush;
                                                xaml2dlabel.Background = lightColor;
                                                xaml2dlabel.FontWeight = FontWeights.Normal;

                                                var xaml3dlabel = sbLabel["xaml3dlbl"] as Label;
                                                xaml3dlabel.Foreground = brush;
                                                xaml3dlabel.Background = lightColor;
                                                xaml3dlabel.FontWeight = FontWeights.Normal;

                                                var jpglabel = sbLabel["jpglbl"] as Label;
                                                jpglabel.Foreground = brush;
                                                jpglabel.Background = lightColor;
                                                jpglabel.FontWeight = FontWeights.Normal;

                                                var compdatapItem = sbLabel["compdatalbl"] as Label;
                                                compdatapItem.FontWeight = FontWeights.Normal;
                                                compdatapItem.Background = lightColor;
                                                compdatapItem.Foreground = brush;

                                                var linkButton = sbLabel["LinkButton"] as Button;
                                                linkButton.Foreground = brush;
                                                linkButton.Background = System.Windows.Media.Brushes.LightGray;
                                                linkButton.FontWeight = FontWeights.Normal;
                                                linkButton.Height = 26;
                                            }
                                        }


                                    }


                                    else if (wnd.OriginalRevNumber == wnd.NewRevNumber)
                                        System.Windows.MessageBox.Show($"The Revision number was not changed.", "Edit Revision Result");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above is reported only by its message text. The
                    // XAML file or its backup may already have been changed by then.
                    System.Windows.MessageBox.Show($"{ex.Message}");
                }
            }
        }

        /// <summary>
        /// The row panel and both caches are emptied first. All reloading and row building then
        /// runs inside Dispatcher.Invoke at Render priority, and Invoke returns only after that
        /// work has finished. Family "ALL", in any letter case, disables the family filter.
        /// </summary>
        private void CheckLibrary(string Family, string LibraryPath)
        {
            _LocalComponentFiles.Clear();
            _ComponentFilesWithAttachments.Clear();

            LibraryStatusStack.Children.Clear();

            // The flag is set to true just above, so the block always runs.
            var checkLibraryThread = true;
            if (checkLibraryThread)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Local component data and the file search must run before the loop, because
                    // the loop walks the _LocalComponentFiles collection they fill.
                    GetLocalComponentData(false);
                    SearchLibraryForFiles(Family, LibraryPath);
                    int libraryCount = 0;
                    foreach (KeyValuePair<string, string> item in _LocalComponentFiles)
                    {
                        LibraryFiles libFile = new LibraryFiles();
                        if (GetLibraryFile(item) != new LibraryFiles()) libFile = GetLibraryFile(item);
                        else
                        {
                            continue;
                        }
                        // Family comparison ignores letter case. Entries from other families are
                        // skipped without using up a row number.
                        if (Family.ToUpper() != "ALL" && libFile.FAMILY.ToUpper() != Family.ToUpper())
                        {
                            continue;
                        }
                        // libraryCount is passed as the row index before it is incremented, so the
                        // first valid row gets index 0. An "Invalid" result is not counted. A
                        // "Yes" result also records the file in _ComponentFilesWithAttachments
                        // under the same key.
                        string retval = AddToLibraryStatusStack(UserInformation.UserType, libraryCount, Brushes.Black, FontWeights.Normal, item, LibraryPath);
                        if (retval != "Invalid")
                            libraryCount++;
                        if (retval == "Yes")
                            _ComponentFilesWithAttachments.Add(item.Key, GetLibraryFile(item));
                        // The scroll position and the result count are refreshed after every
                        // entry, so the count label ends at the number of non-invalid rows.
                        LibraryStatusScroller.ScrollToTop();
                        ResultCountLbl.Content = libraryCount.ToString();
                    }
                }, System.Windows.Threading.DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// A linear scan over LocalLibrary values returns the first entry whose NAME equals the
        /// key, compared with case. When nothing matches, a newly constructed LibraryFiles is
        /// returned.
        /// </summary>
        private LibraryFiles GetLibraryFile(KeyValuePair<string, string> item)
        {
            LibraryFiles library = new LibraryFiles();
            foreach (var localItem in LocalLibrary)
            {
                if (localItem.Value.NAME == item.Key.ToString())
                {
                    return localItem.Value;
                }
            }
            return library;
        }

        /// <summary>
        /// Visibility, IsEnabled and Opacity are all set, so the close button is shown, clickable
        /// and fully opaque.
        /// </summary>
        private void EnableCloseNewStatusButton()
        {
            CloseNewStatus.Visibility = Visibility.Visible;
            CloseNewStatus.IsEnabled = true;
            CloseNewStatus.Opacity = 1.0;
        }

        /// <summary>
        /// The folder "&lt;ApplicationDataLocalPath&gt;\Temp\PlayDesigner\LIBRARY\&lt;dir&gt;\" and
        /// everything in it is deleted. With dir "NEW" this is the folder InstallNewComponents
        /// reads from. Both buttons are then greyed out.
        /// </summary>
        private void PurgeZipFiles(string dir)
        {
            try
            {
                var extractPath = ApplicationDataLocalPath + "\\Temp\\PlayDesigner\\LIBRARY\\" + dir + @"\";

                // Cleanup
                if (System.IO.Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }

                PurgeNewBtn.IsEnabled = false;
                PurgeNewBtn.Foreground = System.Windows.Media.Brushes.Gray;
                PurgeNewBtn.Opacity = 0.4;

                InstallNewBtn.IsEnabled = false;
                InstallNewBtn.Foreground = System.Windows.Media.Brushes.Gray;
                InstallNewBtn.Opacity = 0.4;
            }
            catch (Exception ex)
            {
                // If the delete throws, the buttons keep their current state. Only users whose
                // type is "DEVELOPER", in any case, see the exception.
                if (UserInformation.UserType.ToUpper() == "DEVELOPER")
                    System.Windows.MessageBox.Show($"Exception - {ex}");
            }
        }

        /// <summary>
        /// The path is passed to the shared Run utility. Failures are hidden except from developer
        /// users.
        /// </summary>
        private void OpenDirectory(string path)
        {
            try
            {
                LibraryManager.Utilities.Utilities.Run(path);
            }
            catch (Exception ex)
            {
                if (UserInformation.UserType.ToUpper() == "DEVELOPER")
                    System.Windows.MessageBox.Show($"Exception - {ex}");
            }
        }

        /// <summary>
        /// Each name in NewComponentCue is installed from
        /// "&lt;local&gt;\Temp\PlayDesigner\LIBRARY\NEW\&lt;name&gt;.zip" into
        /// "&lt;local&gt;\PlayDesigner\SUPPORT\LIBRARY\&lt;family&gt;\", with the family taken from
        /// GetFamilyFromFilename. A name whose zip is missing is skipped without a status row.
        /// </summary>
        private void InstallNewComponents()
        {
            var DDestinationPath = ApplicationDataLocalPath + @"\PlayDesigner\SUPPORT\LIBRARY\";
            string DestinationPath = DDestinationPath;
            string sourcePath = ApplicationDataLocalPath + @"\Temp\PlayDesigner\LIBRARY\NEW\";
            string source = sourcePath;
            string familyName = "";
            
            if (!System.IO.Directory.Exists(DestinationPath)) System.IO.Directory.CreateDirectory(DestinationPath);

            // The install button is disabled before the loop and is not re-enabled here. Only the
            // purge button is turned back on at the end.
            InstallNewBtn.IsEnabled = false;
            InstallNewBtn.Foreground = System.Windows.Media.Brushes.Gray;
            InstallNewBtn.Opacity = 0.4;

            HideNewStatus(false);
            NewStatusStack.Children.Clear();

            foreach (string filename in NewComponentCue)
            {
                source = sourcePath;
                familyName = GetFamilyFromFilename(filename);
                // The family folder is created even when the component's zip turns out to be
                // absent.
                if (!System.IO.Directory.Exists(DestinationPath + familyName + @"\")) System.IO.Directory.CreateDirectory(DestinationPath + familyName + @"\");
                try
                {
                    var source2 = sourcePath + filename + ".zip";
                    var fileToExtract = filename + ".zip";

                    if (System.IO.File.Exists(source2))
                    {
                        // Each installed component gets one status row showing the zip name beside
                        // its family. The family label's tooltip repeats the family name in case
                        // it is cut off at width 180.
                        Label librarystatuslabel = new Label();
                        librarystatuslabel.Content = fileToExtract;
                        librarystatuslabel.Width = 300;
                        librarystatuslabel.FontSize = 11;
                        librarystatuslabel.BorderThickness = new Thickness(0);
                        librarystatuslabel.BorderBrush = System.Windows.Media.Brushes.Gray;
                        librarystatuslabel.Foreground = System.Windows.Media.Brushes.Black;

                        Label familystatuslabel = new Label();
                        familystatuslabel.Content = GetFamilyFromFilename(filename);
                        familystatuslabel.Width = 180;
                        familystatuslabel.FontSize = 11;
                        familystatuslabel.Margin = new Thickness(5, 0, 0, 0);
                        familystatuslabel.BorderThickness = new Thickness(0);
                        familystatuslabel.BorderBrush = System.Windows.Media.Brushes.Gray;
                        familystatuslabel.Foreground = System.Windows.Media.Brushes.Black;
                        familystatuslabel.ToolTip = familystatuslabel.Content.ToString();

                        StackPanel librarystatus = new StackPanel();
                        librarystatus.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        librarystatus.Children.Add(librarystatuslabel);
                        librarystatus.Children.Add(familystatuslabel);

                        NewStatusStack.Children.Add(librarystatus);

                        NewStatusScroller.ScrollToEnd();

                        // Invoke at SystemIdle priority waits for this delegate, so each archive
                        // is fully extracted before the next name is handled. The existing .xaml,
                        // -3D.xaml and .jpg files are deleted first, so old copies do not survive
                        // when an archive lacks one of them.
                        this.Dispatcher.Invoke(() =>
                         {
                             // Check for Files first and delete them
                             if (System.IO.File.Exists(DestinationPath + familyName + @"\" + filename + ".xaml"))
                             {
                                 Console.WriteLine("Deleting " + DestinationPath + familyName + @"\" + filename + ".xaml");
                                 File.Delete(DestinationPath + familyName + @"\" + filename + ".xaml");
                             }
                             if (System.IO.File.Exists(DestinationPath + familyName + @"\" + filename + "-3D.xaml"))
                             {
                                 Console.WriteLine("Deleting " + DestinationPath + familyName + @"\" + filename + "-3D.xaml");
                                 File.Delete(DestinationPath + familyName + @"\" + filename + "-3D.xaml");
                             }
                             if (System.IO.File.Exists(DestinationPath + familyName + @"\" + filename + ".jpg"))
                             {
                                 Console.WriteLine("Deleting " + DestinationPath + familyName + @"\" + filename + ".jpg");
                                 File.Delete(DestinationPath + familyName + @"\" + filename + ".jpg");
                             }

                             LibraryManager.Utilities.DotNetZip.ExtractFiles(UserInformation.UserType, source, fileToExtract, DestinationPath + familyName + @"\");
                         }, DispatcherPriority.SystemIdle);
                        // A layout pass runs so the newly added status row can be shown while the
                        // loop continues.
                        this.UpdateLayout();
                    }
                }
            catch (Exception ex)
                {
                    if (UserInformation.UserType.ToUpper() == "DEVELOPER")
                        System.Windows.MessageBox.Show("Error extracting component\n\n" + ex.Message);
                }

            }

            // Purging is enabled only after every queued name has been processed. It later removes
            // the extracted temporary files through PurgeZipFiles.
            PurgeNewBtn.IsEnabled = true;
            PurgeNewBtn.Foreground = System.Windows.Media.Brushes.Black;
            PurgeNewBtn.Opacity = 1.0;
        }
    }
}
