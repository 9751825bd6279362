/*
 * Partial window code for a component library manager. It loads the replacement log and
 * revision-note XML from a support folder into dictionaries, and builds a local component list
 * from the shared component data singleton. It also downloads queued new and updated component
 * packages while showing progress, exports those queues as a text report, and handles the audit,
 * link and notes buttons. CheckDevLibraryBtn_Click ties the loaders together: it reloads both XML
 * files, reads component data once from the IT support path, picks a library path by user type and
 * runs the library check. Downloads rely on the shared _DownloadComplete flag and on
 * NewComponentCue and UpdatedComponentCue being filled beforehand, with GetFamilyFromFilename
 * choosing each file's remote family folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using PlayDesignerData.XML;

namespace LibraryManager
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds GlobalReplacementLogXML from ReplacementLog.xml in supportPath, keyed by each
        /// component's FileName attribute. supportPath is joined by plain concatenation, so it must
        /// end with a separator. The dictionary is replaced even when the file is missing, which
        /// leaves it empty. When a FileName repeats, the first entry is kept.
        /// </summary>
        private void GetReplacementLog(string supportPath)
        {
            GlobalReplacementLogXML = new Dictionary<string, ReplacementLogData>();
            if (File.Exists(supportPath + "ReplacementLog.xml"))
            {
                // Loading happens before the try, so only errors raised while walking the elements
                // are caught below.
                XDocument replacementLog = XDocument.Load(supportPath + "ReplacementLog.xml");
                try
                {
                    IEnumerable<XElement> components = from elem in replacementLog.Root.Element("Components").Descendants("Component")
                                                       select elem;
                    foreach (XElement component in components)
                    {
                        // Each attribute is read through .Value, so a Component lacking any of
                        // these five attributes throws. The catch then ends the loop, and the
                        // entries added so far are kept.
                        ReplacementLogData replacement = new ReplacementLogData
                        {
                            Name = component.Attribute("Name").Value.ToString(),
                            PartNumber = component.Attribute("PartNumber").Value.ToString(),
                            Family = component.Attribute("Family").Value.ToString(),
                            FileName = component.Attribute("FileName").Value.ToString(),
                            NewFileName = component.Attribute("NewFileName").Value.ToString()
                        };
                        if (!GlobalReplacementLogXML.ContainsKey(replacement.FileName))
                            GlobalReplacementLogXML.Add(replacement.FileName, replacement);
                    }
                }
                catch (Exception ex)
                {
                    // Errors go only to the console. Nothing is shown to the user, and the partly
                    // filled dictionary stays in place.
                    Console.WriteLine(String.Format("Error reading ReplacementLog.xml file\n\n{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// Rebuilds GlobalRevisionNotes and _ColorChangesData from RevisionNotes.xml in
        /// supportPath. It reads the library version, then per-component notes, then prefix colour
        /// notes, then mesh colour notes, in that order. Both fields are replaced up front, so a
        /// missing file leaves them empty. An exception in any section stops every later section,
        /// while what was already stored stays.
        /// </summary>
        private void GetRevisionNotes(string supportPath)
        {
            // Local switch for the duplicate-key message boxes below. It is set to true here, so
            // each duplicate component, prefix or mesh pops up a message.
            bool showDuplicateWarnings = true;
            GlobalRevisionNotes = new Dictionary<string, ComponentChangesData>();
            _ColorChangesData = new ColorChangesData();
            if (File.Exists(supportPath + "RevisionNotes.xml"))
            {
                XDocument revisionNotes = XDocument.Load(supportPath + "RevisionNotes.xml");
                try
                {
                    // Requires a RevisionNotes root with a Library child carrying Version. If
                    // either is absent, the exception skips all the notes.
                    _RevisionNotesVersion = revisionNotes.Element("RevisionNotes").Element("Library").Attribute("Version").Value;

                    //component changes
                    IEnumerable<XElement> components = from elem in revisionNotes.Root.Element("ComponentChanges").Descendants("Component")
                                                       select elem;
                    foreach (XElement component in components)
                    {
                        ComponentChangesData changes = new ComponentChangesData { FileName = component.Attribute("FileName").Value.ToString() };
                        IEnumerable<XElement> notes = from elem in component.Descendants("Note")
                                                      select elem;
                        // Notes of one component, keyed by Revision. A second note with the same
                        // Revision is dropped, so if Revision 3 appears twice, only the first
                        // note's date, priority and text survive.
                        Dictionary<string, RevisionNote> notesByRevision = new Dictionary<string, RevisionNote>();
                        foreach (XElement note in notes)
                        {
                            RevisionNote lv = new RevisionNote();
                            lv.Revision = note.Attribute("Revision").Value;
                            lv.Date = note.Attribute("Date").Value;
                            lv.Priority = note.Attribute("Priority").Value;
                            lv.Note = note.Value;
                            if (!notesByRevision.ContainsKey(lv.Revision))
                                notesByRevision.Add(lv.Revision, lv);
                        }
                        // Each ComponentChangesData gets a one-entry dictionary keyed by its own
                        // FileName. For example, component file X maps X to its notes-by-revision
                        // dictionary.
                        changes.ComponentNotesDictionary.Add(changes.FileName, notesByRevision);
                        // The first component with a given FileName wins. Later duplicates are
                        // only reported, not merged.
                        if (!GlobalRevisionNotes.ContainsKey(changes.FileName))
                            GlobalRevisionNotes.Add(changes.FileName, changes);
                        else if (showDuplicateWarnings)
                            MessageBox.Show(String.Format("Duplicate Component Change detected: {0}", changes.FileName));
                    }

                    //prefix color changes
                    IEnumerable<XElement> prefixes = from elem in revisionNotes.Root.Element("ColorChanges").Element("PrefixChanges").Descendants("Prefix")
                                                     select elem;
                    Dictionary<string, PrefixNotes> prefixChanges = new Dictionary<string, PrefixNotes>();
                    foreach (XElement prefix in prefixes)
                    {
                        // Prefix notes carry no Revision attribute, so they go into a list instead
                        // of a revision-keyed dictionary.
                        PrefixNotes prefixNotes = new PrefixNotes { Prefix = prefix.Attribute("Value").Value };
                        IEnumerable<XElement> notes = from elem in prefix.Descendants("Note")
                                                      select elem;
                        foreach (XElement note in notes)
                        {
                            RevisionNote revisionNote = new RevisionNote();
                            revisionNote.Date = note.Attribute("Date").Value;
                            revisionNote.Priority = note.Attribute("Priority").Value;
                            revisionNote.Note = note.Value;
                            if (!prefixNotes.PrefixNotesList.Contains(revisionNote))
                                prefixNotes.PrefixNotesList.Add(revisionNote);
                        }
                        if (!prefixChanges.ContainsKey(prefixNotes.Prefix))
                            prefixChanges.Add(prefixNotes.Prefix, prefixNotes);
                        else if (showDuplicateWarnings)
                            MessageBox.Show(String.Format("Duplicate Prefix Change detected: {0}", prefixNotes.Prefix));
                    }
                    // Assigned only after the whole prefix loop finishes. An exception inside the
                    // loop therefore leaves the dictionary that _ColorChangesData was created
                    // with.
                    _ColorChangesData.PrefixChangesDictionary = prefixChanges;

                    //mesh color changes
                    IEnumerable<XElement> meshes = from elem in revisionNotes.Root.Element("ColorChanges").Element("MeshChanges").Descendants("Component")
                                                   select elem;
                    Dictionary<string, MeshNotes> meshChanges = new Dictionary<string, MeshNotes>();
                    foreach (XElement mesh in meshes)
                    {
                        // Mesh notes mirror the component notes: they are keyed by FileName, and
                        // each holds notes keyed by Revision, where the first of equal revisions
                        // is kept.
                        MeshNotes meshNotes = new MeshNotes { FileName = mesh.Attribute("FileName").Value };
                        IEnumerable<XElement> notes = from elem in mesh.Descendants("Note")
                                                      select elem;
                        Dictionary<string, RevisionNote> notesByRevision = new Dictionary<string, RevisionNote>();
                        foreach (XElement note in notes)
                        {
                            RevisionNote revisionNote = new RevisionNote();
                            revisionNote.Revision = note.Attribute("Revision").Value;
                            revisionNote.Date = note.Attribute("Date").Value;
                            revisionNote.Priority = note.Attribute("Priority").Value;
                            revisionNote.Note = note.Value;
                            if (!notesByRevision.ContainsKey(revisionNote.Revision))
                                notesByRevision.Add(revisionNote.Revision, revisionNote);
                        }
                        meshNotes.MeshNotesDictionary = notesByRevision;
                        // Unlike prefixes, mesh entries go straight into _ColorChangesData's
                        // existing dictionary, so meshes read before an exception are kept.
                        if (!_ColorChangesData.MeshChangesDictionary.ContainsKey(meshNotes.FileName))
                            _ColorChangesData.MeshChangesDictionary.Add(meshNotes.FileName, meshNotes);
                        else if (showDuplicateWarnings)
                            MessageBox.Show(String.Format("Duplicate Mesh Change detected: {0}", meshNotes.FileName));
                    }
                }
                catch (Exception ex)
                {
                    // As with the replacement log, failures are logged to the console only.
                    Console.WriteLine(String.Format("Error reading RevisionNotes.xml file\n\n{0}", ex.Message));
                }
            }
        }

        #region Dropdown Get Methods
        /// <summary>
        /// Rebuilds _LocalComponents from the ComponentDataDictionary singleton after loading every
        /// family's XML into it. Each entry maps FileName to Name|Revision|Family, and the count is
        /// shown in LocalCompCount. With SkipObsolete set, components whose Obsolete value prints
        /// as exactly Yes are left out.
        /// </summary>
        private void GetLocalComponentData(bool SkipObsolete)
        {
            _LocalComponents = new Dictionary<string, string>();
            LocalCompCount.Content = "0";
            // Each family is read into the singleton before enumeration. The loop below therefore
            // sees all families plus anything already held in the singleton.
            List<string> FamilyNames = ComponentDataDictionary.Instance.PopulateFamilyNames();
            foreach (string FamilyName in FamilyNames)
            {
                ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);
            }

            foreach (KeyValuePair<string, ComponentData> kvp in ComponentDataDictionary.Instance)
            {
                if (SkipObsolete)
                {
                    if (kvp.Value.Obsolete.ToString() == "Yes")
                    {
                        continue;
                    }
                }
                // Dictionary.Add needs each FileName to be unique in the singleton; a repeat
                // throws ArgumentException. Example value: name N1, revision 4 and family F2 give
                // N1|4|F2.
                _LocalComponents.Add(kvp.Value.FileName, kvp.Value.Name + "|" + kvp.Value.Revision + "|" + kvp.Value.Family);
            }
            // Count() here is the LINQ extension. The label receives an int, replacing the string
            // 0 set at the start.
            LocalCompCount.Content = _LocalComponents.Count();
        }
        #endregion

        /// <summary>
        /// Records the mode in _Mode and shows its name in ModeMessage. It highlights the matching
        /// one of DBtn, TBtn and RBtn in sky blue and sets the other two to white. Any other
        /// CheckMode value changes nothing.
        /// </summary>
        private void SwitchMode(CheckMode mode)
        {
            switch (mode)
            {
                case CheckMode.Debug:
                    ModeMessage.Content = "Debug";
                    _Mode = CheckMode.Debug;
                    DBtn.Background = Brushes.SkyBlue;
                    TBtn.Background = Brushes.White;
                    RBtn.Background = Brushes.White;
                    break;
                case CheckMode.Test:
                    ModeMessage.Content = "Test";
                    _Mode = CheckMode.Test;
                    DBtn.Background = Brushes.White;
                    TBtn.Background = Brushes.SkyBlue;
                    RBtn.Background = Brushes.White;
                    break;
                case CheckMode.Release:
                    ModeMessage.Content = "Release";
                    _Mode = CheckMode.Release;
                    DBtn.Background = Brushes.White;
                    TBtn.Background = Brushes.White;
                    RBtn.Background = Brushes.SkyBlue;
                    break;
                default:
                    break;
            }
        }
        #region Get Revision Changes
        /// <summary>
        /// Finds a component's family by scanning the component dictionary for a key equal to
        /// filename, ignoring case by upper-casing both sides. REP users search
        /// ComponentDataDictionary.Remote; everyone else searches Instance. Returns an empty string
        /// when nothing matches. The download source path then ends in DOWNLOAD// with no family
        /// folder.
        /// </summary>
        private string GetFamilyFromFilename(string filename)
        {
            if (UserInformation.UserType.ToUpper() == "REP")
            {
                foreach (KeyValuePair<string, ComponentData> kvp in PlayDesigner.Data_Structures.ComponentDataDictionary.Remote)
                {
                    if (kvp.Key.ToString().ToUpper() == filename.ToUpper())
                    {
                        return kvp.Value.Family;
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ComponentData> kvp in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance)
                {
                    if (kvp.Key.ToString().ToUpper() == filename.ToUpper())
                    {
                        return kvp.Value.Family;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Same case-insensitive linear scan as GetFamilyFromFilename, but always over Instance
        /// whatever the user type. Returns the revision, or an empty string. The export uses it to
        /// print each queued file's revision.
        /// </summary>
        private string GetRevFromFilename(string filename)
        {
            foreach (KeyValuePair<string, ComponentData> kvp in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance)
            {
                if (kvp.Key.ToString().ToUpper() == filename.ToUpper())
                {
                    return kvp.Value.Revision;
                }
            }
            return String.Empty;
        }
        #endregion
        #region Update
        /// <summary>
        /// Runs for each download progress event. The UI update is marshalled onto the window's
        /// Dispatcher synchronously at SystemIdle priority, so the progress bar and label are
        /// touched only on their own thread.
        /// </summary>
        private void client_ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Action action = delegate
            {
                // Updates stop once the bar reaches 100. They resume only after something resets
                // it to 0, as DownloadNew and DownloadUpdated do for each file.
                if (DownloadProgressBar.Value < 100)
                {
                    Double received = Double.Parse(e.BytesReceived.ToString());
                    Double total = Double.Parse(e.TotalBytesToReceive.ToString());
                    // The percentage is truncated to a whole number. For example, 1536 of 2048
                    // bytes gives 75, shown as 75 % and set as the bar value. The byte counts pass
                    // through ToString and Parse to become doubles.
                    Double percentage = received / total * 100;
                    PercentText.Content = int.Parse(Math.Truncate(percentage).ToString()).ToString() + " %";
                    DownloadProgressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
                    Console.WriteLine(int.Parse(Math.Truncate(percentage).ToString()).ToString() + " %");
                }
            };
            Dispatcher.Invoke(action, System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        /// <summary>
        /// Sets the shared _DownloadComplete flag, which DownloadNew and DownloadUpdated test
        /// before they start their queues.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            _DownloadComplete = true;
        }
        /// <summary>
        /// Fetches every file in NewComponentCue into the NEW folder under
        /// ApplicationDataLocalPath's Temp\PlayDesigner\LIBRARY, each from OriginPath plus
        /// LIBRARY/DOWNLOAD/ plus its family folder. The queue is processed only if
        /// _DownloadComplete is true on entry. Either way, the install, reset and close controls
        /// are enabled afterwards and the download button is greyed out.
        /// </summary>
        private void DownloadNew()
        {
            DownloadProgressBar.Value = 0;
            PercentText.Content = "0%";
            DownloadProgressBar.Visibility = Visibility.Visible;
            PercentText.Visibility = Visibility.Visible;
            string FileSource = "";
            string OnlineLibrarySourcePath = OriginPath + "LIBRARY/DOWNLOAD/";
            // Both the library temp folder and its NEW subfolder are created when absent, so the
            // downloads always have a target folder.
            string LocalTempDownloadPath = ApplicationDataLocalPath + "\\Temp\\PlayDesigner\\LIBRARY\\";
            if (!Directory.Exists(LocalTempDownloadPath))
                Directory.CreateDirectory(LocalTempDownloadPath);
            LocalTempDownloadPath += "\\NEW\\";
            if (!Directory.Exists(LocalTempDownloadPath))
                Directory.CreateDirectory(LocalTempDownloadPath);

            if (_DownloadComplete)
            {
                foreach (string filename in NewComponentCue)
                {
                    // Each file's reset is queued synchronously through the Dispatcher. FileSource
                    // then names this file's family folder, which its package is fetched from.
                    Dispatcher.Invoke(new Action(() =>
                        {
                            _DownloadComplete = false;
                            DownloadProgressBar.Value = 0;
                            PercentText.Content = "0%";
                            //Family filter to link to correct lib
                            FileSource = OnlineLibrarySourcePath + GetFamilyFromFilename(filename) + "/";
                        }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                    DownloadComponentPackage(FileSource, filename, LocalTempDownloadPath);
                }
                // Set back to true after the queue whatever completion events arrived, so the next
                // call processes its queue again.
                _DownloadComplete = true;
            }

            InstallNewBtn.IsEnabled = true; InstallNewBtn.Foreground = Brushes.Black; InstallNewBtn.Opacity = 1;
            DownloadNewBtn.IsEnabled = false; DownloadNewBtn.Foreground = Brushes.Gray; DownloadNewBtn.Opacity = .4;
            ResetNewBtn.IsEnabled = true; ResetNewBtn.Opacity = 1;
            CloseNewStatus.IsEnabled = true; CloseNewStatus.Opacity = 1;
            // Blocks the calling thread for three seconds before hiding and resetting the progress
            // display.
            System.Threading.Thread.Sleep(3000);
            DownloadProgressBar.Visibility = Visibility.Hidden;
            PercentText.Visibility = Visibility.Hidden;
            DownloadProgressBar.Value = 0;
            PercentText.Content = "0%";
        }
        /// <summary>
        /// Same flow as DownloadNew, applied to UpdatedComponentCue and the UPDATED folder. Here
        /// the per-file reset runs directly rather than through the Dispatcher, and the progress
        /// display stays visible for five seconds before it is hidden.
        /// </summary>
        private void DownloadUpdated()
        {
            DownloadProgressBar.Value = 0;
            PercentText.Content = "0%";
            DownloadProgressBar.Visibility = Visibility.Visible;
            PercentText.Visibility = Visibility.Visible;
            string FileSource = "";
            string OnlineLibrarySourcePath = OriginPath + "LIBRARY/DOWNLOAD/";
            string LocalTempDownloadPath = ApplicationDataLocalPath + "\\Temp\\PlayDesigner\\LIBRARY\\";
            if (!Directory.Exists(LocalTempDownloadPath))
                Directory.CreateDirectory(LocalTempDownloadPath);
            LocalTempDownloadPath += "\\UPDATED\\";
            if (!Directory.Exists(LocalTempDownloadPath))
                Directory.CreateDirectory(LocalTempDownloadPath);

            if (_DownloadComplete)
            {
                foreach (string filename in UpdatedComponentCue)
                {

                    _DownloadComplete = false;
                    DownloadProgressBar.Value = 0;
                    PercentText.Content = "0%";
                    //Family filter to link to correct lib
                    FileSource = OnlineLibrarySourcePath + GetFamilyFromFilename(filename) + "/";
                    DownloadComponentPackage(FileSource, filename, LocalTempDownloadPath);
                }
                _DownloadComplete = true;
            }

            InstallUpdatedBtn.IsEnabled = true; InstallUpdatedBtn.Foreground = Brushes.Black; InstallUpdatedBtn.Opacity = 1;
            DownloadUpdatedBtn.IsEnabled = false; DownloadUpdatedBtn.Foreground = Brushes.Gray; DownloadUpdatedBtn.Opacity = .4;
            ResetUpdatedBtn.IsEnabled = true; ResetUpdatedBtn.Opacity = 1;
            CloseUpdatedStatus.IsEnabled = true; CloseUpdatedStatus.Opacity = 1;
            System.Threading.Thread.Sleep(5000);
            DownloadProgressBar.Visibility = Visibility.Hidden;
            PercentText.Visibility = Visibility.Hidden;
            DownloadProgressBar.Value = 0;
            PercentText.Content = "0%";
        }
        /// <summary>
        /// Runs DownloadNew and then DownloadUpdated. Each Dispatcher.Invoke call waits for its
        /// delegate to finish, so the updated queue starts only after the new queue's method has
        /// returned.
        /// </summary>
        private void DownloadAll()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                DownloadNew();
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
            Dispatcher.Invoke(new Action(() =>
            {
                DownloadUpdated();
            }), System.Windows.Threading.DispatcherPriority.SystemIdle);
        }
        #endregion
        /// <summary>
        /// Only acts when _CanExport is set. Writes a text report listing NewComponentCue and then
        /// UpdatedComponentCue, each under a header with its count. For example, New Components (2)
        /// is followed by a dashed line and rows such as file   (Rev: 4). A file not found in
        /// Instance gets an empty Rev.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_CanExport)
            {
                DownloadProgressBar.Value = 0;
                PercentText.Content = "0%";
                string fileExport = string.Empty;
                fileExport += "New Components (" + NewComponentCue.Count.ToString() + ")" + Environment.NewLine + "--------------------------------------------------" + Environment.NewLine;
                foreach (string row in NewComponentCue)
                {
                    fileExport += row + "   (Rev: " + GetRevFromFilename(row) + ")" + Environment.NewLine;
                }
                fileExport += Environment.NewLine;
                fileExport += "Updated Components (" + UpdatedComponentCue.Count.ToString() + ")" + Environment.NewLine + "--------------------------------------------------" + Environment.NewLine;
                foreach (string row in UpdatedComponentCue)
                {
                    fileExport += row + "   (Rev: " + GetRevFromFilename(row) + ")" + Environment.NewLine;
                }

                Microsoft.Win32.SaveFileDialog saveFileD = new Microsoft.Win32.SaveFileDialog();
                saveFileD.Filter = "Text Files |*.txt";
                saveFileD.RestoreDirectory = true;
                saveFileD.ShowDialog();
                // A cancelled dialog leaves FileName empty, so nothing is written.
                if (saveFileD.FileName != "")
                {
                    // The existing file is deleted first. Opening the writer in append mode
                    // therefore still produces a file holding only this report.
                    if (File.Exists(saveFileD.FileName))
                        File.Delete(saveFileD.FileName);
                    using (StreamWriter sw = new StreamWriter(saveFileD.FileName, true))
                    {
                        sw.Write(fileExport);
                    }
                }
            }
        }
        #region Event Handlers
        /// <summary>
        /// Shows the local audit panel in place of the library manager panel, switches to Test mode
        /// and records the local interface type.
        /// </summary>
        private void LocalLibraryAuditBtn_Click(object sender, RoutedEventArgs e)
        {
            SwitchMode(CheckMode.Test);
            LocalLibraryAuditStack.Visibility = Visibility.Visible;
            LibraryManagerInterface.Visibility = Visibility.Collapsed;
            _interfaceType = InterfaceType.Local;
        }
        /// <summary>
        /// Reverse of the audit button: shows the library manager panel, hides the audit panel and
        /// records the advanced interface type, also in Test mode.
        /// </summary>
        private void LibraryManagerBtn_Click(object sender, RoutedEventArgs e)
        {
            SwitchMode(CheckMode.Test);
            LocalLibraryAuditStack.Visibility = Visibility.Collapsed;
            LibraryManagerInterface.Visibility = Visibility.Visible;

            _interfaceType = InterfaceType.Advanced;
        }
        /// <summary>
        /// REP users rebuild folders under the reps library path, and administrators and developers
        /// rebuild by location. Any other user type does nothing.
        /// </summary>
        private void RebuildMissingFamilyFolders_Click(object sender, RoutedEventArgs e)
        {

            if (UserInformation.UserType.ToUpper() == "REP")
                RebuildFamilyFolders(PlayDesignerConfigSettings.LibraryPathReps, true);
            else if (UserInformation.UserType.ToUpper() == "ADMINISTRATOR" || UserInformation.UserType.ToUpper() == "DEVELOPER")
                RebuildFamilyFoldersByLocation();
        }

        /// <summary>
        /// Moves every TextBox and Label in the clicked button's StackPanel one colour step along
        /// Transparent, LightSteelBlue, Teal, Firebrick, Black and back to Transparent. The button
        /// must sit directly in a StackPanel. A control whose background is none of these five
        /// brushes is left as it is.
        /// </summary>
        private void FixedButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button senderbtn = (Button)sender;


                StackPanel parent = (senderbtn.Parent as StackPanel);

                foreach (var child in parent.Children)
                {
                    if (child is TextBox)
                    {
                        TextBox edit = (child as TextBox);
                        if (edit.Background == Brushes.Transparent)
                        {
                            // TextBoxes are bold only while on Teal or Firebrick; every other step
                            // sets them to normal weight.
                            edit.Foreground = Brushes.Black; edit.Background = Brushes.LightSteelBlue; edit.FontWeight = FontWeights.Normal;
                        }
                        else if (edit.Background == Brushes.LightSteelBlue)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Teal; edit.FontWeight = FontWeights.Bold;
                        }
                        else if (edit.Background == Brushes.Teal)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Firebrick; edit.FontWeight = FontWeights.Bold;
                        }
                        else if (edit.Background == Brushes.Firebrick)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Black; edit.FontWeight = FontWeights.Normal;
                        }
                        else if (edit.Background == Brushes.Black)
                        {
                            edit.Foreground = Brushes.Black; edit.Background = Brushes.Transparent; edit.FontWeight = FontWeights.Normal;
                        }

                    }
                    else if (child is Label)
                    {
                        //colors can't just cycle because of bolding effect, so need stepped gradient

                        Label edit = (child as Label);
                        // Label weight depends on Tag. A RowNum label is set bold on entering
                        // LightSteelBlue or Transparent and normal on entering Black, keeping its
                        // weight otherwise. An untagged label is only ever set to normal. A label
                        // with any other tag is set bold on entering Teal and Firebrick and
                        // otherwise keeps its weight.
                        if (edit.Background == Brushes.Transparent)
                        {
                            edit.Foreground = Brushes.Black; edit.Background = Brushes.LightSteelBlue;
                            if (edit.Tag != null && edit.Tag.ToString() == "RowNum")
                                edit.FontWeight = FontWeights.Bold;
                            else if (edit.Tag == null)
                                edit.FontWeight = FontWeights.Normal;
                        }
                        else if (edit.Background == Brushes.LightSteelBlue)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Teal;
                            if (edit.Tag != null)
                                if (edit.Tag.ToString() != "RowNum")
                                    edit.FontWeight = FontWeights.Bold;
                        }
                        else if (edit.Background == Brushes.Teal)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Firebrick;
                            if (edit.Tag != null)
                                if (edit.Tag.ToString() != "RowNum")
                                    edit.FontWeight = FontWeights.Bold;
                        }
                        else if (edit.Background == Brushes.Firebrick)
                        {
                            edit.Foreground = Brushes.White; edit.Background = Brushes.Black;
                            if (edit.Tag != null && edit.Tag.ToString() == "RowNum")
                                edit.FontWeight = FontWeights.Normal;
                            else if (edit.Tag == null)
                                edit.FontWeight = FontWeights.Normal;
                        }
                        else if (edit.Background == Brushes.Black)
                        {
                            edit.Foreground = Brushes.Black; edit.Background = Brushes.Transparent;
                            if (edit.Tag != null && edit.Tag.ToString() == "RowNum")
                                edit.FontWeight = FontWeights.Bold;
                            else if (edit.Tag == null)
                                edit.FontWeight = FontWeights.Normal;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// The button's Tag holds the path handed to OpenDirectory. A button with no Tag throws on
        /// ToString.
        /// </summary>
        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button checkedBox = (Button)sender;
                OpenDirectory(checkedBox.Tag.ToString());

            }
        }



        /// <summary>
        /// Opens RevisionNoteWindow modally with the button's Tag and the button itself. When the
        /// dialog leaves a non-empty NewToolTip, the button takes that tooltip and the dialog's
        /// SenderBtn background.
        /// </summary>
        private void NotesButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button checkedBox = (Button)sender;
                UI.RevisionNoteWindow RevisionDialog = new UI.RevisionNoteWindow(this, checkedBox.Tag.ToString(), checkedBox);
                RevisionDialog.ShowDialog();
                if (RevisionDialog.NewToolTip != String.Empty)
                {
                    checkedBox.ToolTip = RevisionDialog.NewToolTip;
                    checkedBox.Background = RevisionDialog.SenderBtn.Background;
                }

            }
        }
        /// <summary>
        /// Does nothing but beep unless a family is selected. Otherwise it reloads the replacement
        /// log and revision notes from the IT support path and loads ComponentData from that path
        /// the first time the IT location is used. It then picks the library path by user type and
        /// runs CheckLibrary on the selected family, asking first when that family is All.
        /// </summary>
        private void CheckDevLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            if (FamilyFilterCb.SelectedIndex != -1)
            {
                string LibraryPath = ApplicationDataLocalPath + @"\PlayDesigner\SUPPORT\LIBRARY\";
                // _LibraryPath keeps this local path even when the switch below picks a different
                // path for the check.
                _LibraryPath = LibraryPath;

                GetReplacementLog(PlayDesignerConfigSettings.SupportPathIT);

                //need to read these from the location of the IT device using the path set in the config for accurate auditing "PlayDesignerConfigSettings.SupportPathIT"
                GetRevisionNotes(PlayDesignerConfigSettings.SupportPathIT);

                StatusBorder.Visibility = Visibility.Visible;

                // The first entry of XMLFilenames names the component data file inside the IT
                // support folder.
                string componentDatafilePath = PlayDesignerConfigSettings.SupportPathIT + XMLFilenames.First().Value;
                // Invoke waits for the delegate, so the status border hidden below stays up until
                // the check finishes.
                Dispatcher.Invoke(new Action(() =>
                {
                    // _supportpathlocation records that IT data is already loaded, so later clicks
                    // skip re-reading ComponentData.xml. If the file is missing, the flag stays
                    // unset and the next click tries again.
                    if (_supportpathlocation != "IT")
                    {
                        if (File.Exists(componentDatafilePath))
                        {
                            Console.WriteLine("Reading IT ComponentData.xml file...");
                            _supportpathlocation = "IT";
                            Title = String.Format("Libary Manager {0} (IT)", programVersion);
                            ComponentDataDictionary.Instance.ReadComponentDataXML(componentDatafilePath);

                        }
                        else
                            MessageBox.Show(String.Format("Cannot find ComponentData.xml. The {0} will now close.", _SolutionName), String.Format("{0} Error", _SolutionName), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    // REP and unknown user types keep the local path under
                    // ApplicationDataLocalPath. The lambda reassigns the captured LibraryPath
                    // variable.
                    switch (UserInformation.UserType.ToUpper())
                    {
                        case "ADMINISTRATOR":
                        case "DEVELOPER":
                            LibraryPath = Dev_LibraryPath;
                            break;
                        case "INTERNAL":
                        case "SOLD":
                            LibraryPath = Internal_LibraryPath;
                            break;
                        case "REP":
                            break;
                        default:
                            break;
                    }

                    StatusLabel.Content = "Loading...";
                    StatusLabel.Content += string.Format("\nLibrary Path: {0}\nComponentData Path: {1}", LibraryPath, componentDatafilePath);

                    // Selected items must be ComboBoxItems. The All entry is matched ignoring
                    // case, and its check runs only after the user confirms with Yes.
                    if (FamilyFilterCb.SelectedItem != null && (FamilyFilterCb.SelectedItem as ComboBoxItem).Content.ToString().ToUpper() == "ALL")
                    {
                        MessageBoxResult result = MessageBox.Show("Checking all IT families may take a very long time.\nAre you sure you wish to check all families?", "Check All Families", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            CheckLibrary((FamilyFilterCb.SelectedValue as ComboBoxItem).Content.ToString(), LibraryPath);
                        }
                    }
                    else if (FamilyFilterCb.SelectedItem != null)
                    {
                        CheckLibrary((FamilyFilterCb.SelectedValue as ComboBoxItem).Content.ToString(), LibraryPath);
                    }
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                StatusBorder.Visibility = Visibility.Hidden;


                // The filter buttons become usable only if the check produced at least one row in
                // LibraryStatusStack.
                if (LibraryStatusStack.Children.Count > 0)
                {
                    FilterButtons.IsHitTestVisible = true; FilterButtons.Opacity = 1;

                }
            }
            // Beeps at 400 Hz for 100 ms whether or not a family was selected.
            Console.Beep(400, 100);
        }
        #endregion
    }
}
