/*
 * Builds a tab-delimited report that lists, for each non-obsolete component in a chosen library
 * source and family, the color prefixes matched by the mesh resource keys in its 3D XAML file. The
 * constructor stores the user type and then fills the source and family combo boxes, because the
 * user type decides which sources appear and which one is preselected. Clicking the create button
 * picks a support path from the source choice, loads color data from that path, reads the family
 * data, and turns each component into a line item by parsing its XAML. The line items are joined
 * into text and either copied to the clipboard or written to a file chosen in a save dialog, which
 * is then passed to Process.Start. The FileSaved field carries the dialog's confirmation from its
 * FileOk handler back to the report method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.IO;

using static StringHelper.Strings;

using LibraryManager.DataStructures;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;
using System.Diagnostics;
using System.ComponentModel;
namespace LibraryManager.UI
{
    /// <summary>
    /// Interaction logic for PrefixReportWindow.xaml
    /// </summary>
    public partial class PrefixReportWindow : Window
    {
        #region Private Fields

        /// <summary>
        /// The support paths are used as plain string prefixes: "ColorData.xml" and "Library\\" are
        /// appended with no separator, so each path must end with a backslash for the combined
        /// paths to resolve.
        /// </summary>
        string _Internal_SupportPath = string.Empty;
        string _Dev_SupportPath = string.Empty;
        string _Rep_SupportPath = string.Empty;
        /// <summary>
        /// Reassigned on every report run, either from the rep path or from the selected library
        /// source.
        /// </summary>
        string _SupportPath = string.Empty;
        /// <summary>
        /// Always compared in upper case, so any casing of the passed user type matches the switch
        /// cases.
        /// </summary>
        string _UserType = "Rep";
        /// <summary>
        /// Reset before each save dialog and set to true only by Savefile_FileOk, so it is true
        /// only when the user confirmed a file name.
        /// </summary>
        bool FileSaved = false;

        #endregion

        public PrefixReportWindow(string usertype, string reppath, string internalpath, string devpath)
        {
            InitializeComponent();
            // Must be assigned before PopulateComboBoxes, which filters and preselects the source
            // items from it.
            _UserType = usertype;
            PopulateComboBoxes();
            _Rep_SupportPath = reppath;
            _Internal_SupportPath = internalpath;
            _Dev_SupportPath = devpath;
        }

        private void PopulateComboBoxes()
        {
            List<string> Destinations = new List<string>()
            {
                { "Local" },
                { "Internal" },
                { "Dev" },
            };
            foreach (string library in Destinations)
            {
                // Only REP and DEVELOPER users get the "Local" item; for any other user type the
                // list is Internal, Dev, which shifts the indexes used below.
                if (_UserType.ToUpper() != "REP" && _UserType.ToUpper() != "DEVELOPER")
                    if (library == "Local")
                        continue;
                ComboBoxItem cbi = new ComboBoxItem() { Content = library };
                LibrarySourceCb.Items.Add(cbi);
            }
            // Indexes refer to the filtered list: for REP, index 0 is Local; for INTERNAL and
            // SOLD, index 0 is Internal; for ADMINISTRATOR, index 1 is Dev; for DEVELOPER, index 2
            // is Dev. Any other user type leaves no selection, so the report only beeps until a
            // source is chosen.
            switch (_UserType.ToUpper())
            {
                case "REP":
                    LibrarySourceCb.SelectedIndex = 0;
                    LibrarySourceCb.IsEnabled = false;
                    break;
                case "INTERNAL":
                case "SOLD":
                    LibrarySourceCb.SelectedIndex = 0;
                    LibrarySourceCb.IsEnabled = false;
                    break;
                case "ADMINISTRATOR":
                    LibrarySourceCb.SelectedIndex = 1;
                    break;
                case "DEVELOPER":
                    LibrarySourceCb.SelectedIndex = 2;
                    break;
            }

            // Populate Families Comboxbox
            List<string> FamilyNames = ComponentDataDictionary.Instance.PopulateFamilyNames();
            foreach (string family in FamilyNames)
            {
                ComboBoxItem cbi = new ComboBoxItem() { Content = family };
                FamilyFilterCb.Items.Add(cbi);
            }
            // "All" is appended after the families, so index 0 selects the first family, or "All"
            // when there are no family names.
            ComboBoxItem allCbi = new ComboBoxItem() { Content = "All" };
            FamilyFilterCb.Items.Add(allCbi);
            FamilyFilterCb.SelectedIndex = 0;
        }

        /// <summary>
        /// Geometry maps each mesh to the resource key it was stored under in
        /// GetPrefixReportLineItem, so this returns those keys, one per mesh, duplicates included.
        /// </summary>
        public List<string> GetMeshListForComponent(Component3D component3D)
        {
            IEnumerable<string> keys = component3D.Geometry.Select(mesh => mesh.Value.ToString());
            return keys.ToList();
        }

        public string GetPrefixFromMesh(string mesh)
        {
            // Returns the first prefix, in ColorableItemsList order, that the mesh key starts
            // with; the length check keeps Substring from throwing. Example: key "ABC_1" with
            // prefixes "AB" then "ABC" gives "AB". Returns null when no prefix matches.
            IEnumerable<ColorableItem> prefixes = ColorManager.Instance.ColorableItemsList.Where(mn => (mesh.Length >= mn.Prefix.Length) && (mesh.Substring(0, mn.Prefix.Length) == mn.Prefix));
            if (prefixes.Count() > 0) return prefixes.First().Prefix;
            else return null;
        }

        /// <summary>
        /// The path is LibraryFolder + Family\FileName\FileName-3D.xaml, so family "Slides" and
        /// file "S100" give Library\Slides\S100\S100-3D.xaml. If that file does not exist, the
        /// placeholder prefix list set below is what gets returned.
        /// </summary>
        private Component3DData GetPrefixReportLineItem(KeyValuePair<string, ComponentData> item, string LibraryFolder)
        {
            List<string> prefixes = new List<string>();
            string comPath = LibraryFolder + item.Value.Family + "\\" + item.Value.FileName + "\\";
            string cPath = comPath + item.Value.FileName + "-3D.xaml";
            string key = item.Key;
            ComponentData data = item.Value;
            Component3D component = new Component3D(default(Guid));

            Component3DData lineItem = new Component3DData()
            {
                Filename = item.Key,
                ComponentName = item.Value.Name,
                PartNumber = item.Value.Partnumber,
                Family = item.Value.Family,
                Category = item.Value.Category,
                PrefixList = new List<string>() { "[Cannot Locate XAML]" },
            };

            if (System.IO.File.Exists(cPath))
            {
                using (System.IO.StreamReader sr =
                    new System.IO.StreamReader(cPath))
                {
                    string xaml = sr.ReadToEnd();
                    // StaticResource references are resolved while the XAML is parsed rather than
                    // deferred, and this rewrite affects the xaml text that is searched for the
                    // mirror transform below.
                    xaml = xaml.Replace("DynamicResource", "StaticResource");
                    sr.Close();
                    try
                    {
                        // The root must be a Viewport3D whose first child is a ModelVisual3D. Any
                        // parse or cast failure, or any exception up to the end of the resource
                        // loop, falls into the catch, which shows a message and returns an error
                        // line item.
                        Viewport3D viewport = (Viewport3D)XamlReader.Parse(xaml);
                        ModelVisual3D child = (ModelVisual3D)viewport.Children[0];
                        MeshManager.Instance.AddMesh(cPath, viewport);

                        component.Content = child.Content;
                        if (child.Content is Model3DGroup)
                        {
                            Model3DGroup group = child.Content as Model3DGroup;
                            if (group.Children.Count > 0)
                            {
                                if (group.Children[0].Transform is Transform3DGroup)
                                {
                                    Transform3DGroup grp3D = group.Children[0].Transform as Transform3DGroup;
                                    // Mirroring is detected by an exact text match, so a scale
                                    // transform written with different spacing or attribute order
                                    // is not detected.
                                    if (xaml.Contains("<ScaleTransform3D ScaleX=\"-1\" ScaleY=\"-1\" ScaleZ=\"-1\" />")) component.Mirrored = true;
                                    component.YOffset = grp3D.Value.OffsetY;
                                }
                            }
                        }
                        component.FileName = data.FileName;
                        component.Transform = new MatrixTransform3D(new Matrix3D());

                        // Only MeshGeometry3D objects in the viewport's resource dictionary are
                        // collected, each with its key cast to string; meshes declared inline in
                        // the models are not seen.
                        foreach (System.Collections.DictionaryEntry mesh in viewport.Resources)
                        {
                            if (mesh.Value is MeshGeometry3D)
                            {
                                component.Geometry.Add((MeshGeometry3D)mesh.Value, (string)mesh.Key);
                            }
                        }
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show($"There was an error reading from the file:\n{item.Value.FileName}");
                        Component3DData errorData = new Component3DData()
                        {
                            Filename = item.Value.FileName,
                            ComponentName = item.Value.Name,
                            PartNumber = item.Value.Partnumber,
                            Family = item.Value.Family,
                            Category = item.Value.Category,
                            PrefixList = new List<string>() { "[The 3D XAML file contains errors - please report the error]" },
                        };
                        return errorData;
                    }
                }
                // Prefixes are kept distinct and in first-seen order. All unmatched meshes
                // together add a single null entry, and a file with no mesh resources yields an
                // empty list.
                List<string> Keys = GetMeshListForComponent(component);
                foreach (string key2 in Keys)
                {
                    string prefix = GetPrefixFromMesh(key2);
                    if (!prefixes.Contains(prefix)) prefixes.Add(prefix);
                }
                lineItem = new Component3DData()
                {
                    Filename = item.Key,
                    ComponentName = item.Value.Name,
                    PartNumber = item.Value.Partnumber,
                    Family = item.Value.Family,
                    Category = item.Value.Category,
                    PrefixList = prefixes,
                };
            }
            return lineItem;
        }

        private void CreateLibraryPrefixReport()
        {
            // All three combo boxes need a selection; otherwise the method only gives a default
            // beep.
            if ((OutputDestinationCb.SelectedIndex != -1) && (LibrarySourceCb.SelectedIndex != -1) && (FamilyFilterCb.SelectedIndex != -1))
            {
                // REP users always use the rep path whatever the source box shows, and the box is
                // locked back to its first item.
                _SupportPath = _Rep_SupportPath;
                if (_UserType.ToUpper() != "REP")
                {
                    ComboBoxItem cbi = LibrarySourceCb.Items[LibrarySourceCb.SelectedIndex] as ComboBoxItem;
                    string source = cbi.Content.ToString().ToUpper();
                    // A source name outside these three cases leaves the rep path assigned above.
                    switch (source)
                    {
                        case "LOCAL":
                            _SupportPath = _Rep_SupportPath;
                            break;
                        case "INTERNAL":
                            _SupportPath = _Internal_SupportPath;
                            break;
                        case "DEV":
                            _SupportPath = _Dev_SupportPath;
                            break;
                    }
                }
                else
                {
                    LibrarySourceCb.IsEnabled = false;
                    LibrarySourceCb.SelectedIndex = 0;
                }


                // Must run before any line item is built, because GetPrefixFromMesh matches
                // against the color list loaded here.
                ColorManager.Instance.ReadListFromXML(_SupportPath + "ColorData.xml");

                // Keyed by each component's FileName, while the line item's Filename comes from
                // the entry key; Dictionary.Add throws if a FileName repeats.
                Dictionary<string, Component3DData> ComponentDataDictionary = new Dictionary<string, Component3DData>();
                ComboBoxItem cbi2 = FamilyFilterCb.Items[FamilyFilterCb.SelectedIndex] as ComboBoxItem;
                string family = cbi2.Content.ToString();
                bool hasHit = false;
                // For "All", every family is read first, so the count shown in the confirmation
                // covers every loaded component. Answering No leaves hasHit false, which produces
                // the two-tone beep.
                if (family == "All")
                {
                    foreach (string FamilyName in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.FamilyNames)
                    {
                        PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ReadFamilyFromXML(FamilyName);
                    }
                    MessageBoxResult result = MessageBox.Show($"This operation will process the entire PlayDesigner Dev Library and place a large amount of data into memory.\nThis operation will process {PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.Count} components. Are you sure you wish to proceed?", "Library Prefix Report", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        hasHit = true;
                        ComponentDataDictionary.Clear();
                        foreach (var item in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance)
                        {
                            if (item.Value.Obsolete == "Yes") continue;
                            Component3DData lineItem = GetPrefixReportLineItem(item, _SupportPath + "Library\\");
                            if(lineItem != null)ComponentDataDictionary.Add(item.Value.FileName, lineItem);
                        }
                    }
                }
                else
                {
                    hasHit = true;
                    ComponentDataDictionary.Clear();
                    // The singleton can still hold families loaded earlier, so entries are
                    // filtered by family below.
                    PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.ReadFamilyFromXML(family);
                    foreach (var item in PlayDesigner.Data_Structures.ComponentDataDictionary.Instance)
                    {
                        if (item.Value.Family != family) continue;
                        if (item.Value.Obsolete == "Yes") continue;
                        Component3DData lineItem = GetPrefixReportLineItem(item, _SupportPath + "Library\\");
                        if (lineItem != null) ComponentDataDictionary.Add(item.Value.FileName, lineItem);
                    }
                }
                if (hasHit)
                {
                    // One header row with six columns; each component row has five fields followed
                    // by its prefixes, each in its own column. Example: prefixes "AB", "CD" end
                    // the row with "\tAB\tCD\n", and a null prefix prints as an empty field.
                    string prefixReport = $"Filename\tComponent Name\tPart Number\tFamily\tCategory\tPrefixes\n";
                    foreach (var item in ComponentDataDictionary)
                    {
                        prefixReport += $"{item.Value.Filename}\t{item.Value.ComponentName}\t{item.Value.PartNumber}\t{item.Value.Family}\t{item.Value.Category}\t";
                        foreach (string prefix in item.Value.PrefixList)
                        {
                            prefixReport += $"{prefix}";
                            // Because the prefixes are distinct, only the last entry equals
                            // Last(), so the row ends with a newline instead of a trailing tab.
                            if(prefix != item.Value.PrefixList.Last()) prefixReport += $"\t";
                            else prefixReport += $"\n";
                        }
                        // An empty prefix list would leave the row without a line break, so one is
                        // added here.
                        if (!item.Value.PrefixList.Any()) prefixReport += $"\n";
                    }
                    ComboBoxItem cbiDest = OutputDestinationCb.Items[OutputDestinationCb.SelectedIndex] as ComboBoxItem;
                    string destination = cbiDest.Content.ToString().ToUpper();
                    // Only items reading "Clipboard" or "File" in any case produce output; any
                    // other destination does nothing.
                    switch (destination)
                    {
                        case "CLIPBOARD":
                            Clipboard.SetData(DataFormats.Text, prefixReport);
                            Console.Beep(1200, 39);
                            break;
                        case "FILE":
                            FileSaved = false;
                            Microsoft.Win32.SaveFileDialog Savefile = new Microsoft.Win32.SaveFileDialog
                            {
                                Filter = @"Tab-Delimited Text File|*.txt",
                                DefaultExt = ".txt",
                                FileName = family != "All" ? ScrubString(family, new char[] { ' ' }) : string.Empty,
                            };
                            Savefile.FileOk += Savefile_FileOk;
                            Savefile.ShowDialog();
                            if (FileSaved)
                            {
                                if (Savefile.FileName != string.Empty)
                                {
                                    FileInfo fi = new FileInfo(Savefile.FileName);
                                    // The existing file is deleted first, so opening the writer in
                                    // append mode still produces a file holding only this report,
                                    // and WriteLine adds one more line break after the last row.
                                    if (File.Exists(Savefile.FileName)) File.Delete(Savefile.FileName);
                                    StreamWriter writer = new StreamWriter($"{Savefile.FileName}", true);
                                    writer.WriteLine(prefixReport);
                                    writer.Close();
                                    // The result of Run is not checked, so a failure to start the
                                    // file produces no message.
                                    Run(Savefile.FileName);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    Console.Beep(1000, 40);
                    Console.Beep(600, 40);
                }
            }
            else
                Console.Beep();
        }

        /// <summary>
        /// The dialog raises FileOk only when the user accepts a file name, so cancelling leaves
        /// FileSaved false and nothing is written.
        /// </summary>
        private void Savefile_FileOk(object sender, CancelEventArgs e)
        {
            FileSaved = true;

        }

        private bool Run(string fileName)
        {

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.FileName = fileName;
            try
            {
                // Only Win32Exception is caught and turned into false; any other exception from
                // Process.Start reaches the caller.
                Process.Start(processInfo);
            }
            catch (Win32Exception)
            {
                return false;
            }
            return true;
        }

        private void CreateReportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Every click rebuilds the report from the current combo box selections.
            CreateLibraryPrefixReport();
        }
    }
}
