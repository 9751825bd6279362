/*
 * Searches a root folder for .kcd design files, keeps those whose project and per-tab values pass
 * the criteria held in the SearchInformation singleton, and lists their file names. Selecting a
 * listed name parses that file into DesignTabInformation records with thumbnails, lock state and a
 * computed retail price, shown one tab at a time through the navigation buttons.
 * _MatchingFullnames runs parallel to the displayed list, so a list index maps back to a full
 * path. _currentDT indexes both _DesignTabData and _byteArrayList. The action buttons store the
 * chosen full path and a flag, then close the window; callers read them through Filename,
 * OpenFile, OpenSelect and MergeFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using GraphicsHelper;
using PlayDesigner.Data_Structures;
using DT=PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using StringHelper;
using System.Windows.Data;
using PlayDesignerData;
using PlayDesigner.UI.Helpers;

namespace PlayDesigner.UI
{
    // The class, not the Security namespace of the shared library.
    using Security = PlayDesigner.Utilities.Security;

    /// <summary>
    /// Interaction logic for LocalSearchWindow.xaml
    /// </summary>
    public partial class LocalSearchWindow : Window
    {
        /// <summary>
        /// Owning window, set once in the constructor. It supplies the saved search directory and
        /// config saving, the tab control that decides whether merging is offered, the edit state
        /// that blocks merging, the library path and replacement log used when components are
        /// rebuilt, and the specific-events tree that Reset unchecks.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Checked component filters, keyed by part number and filled by CheckBox_Checked.
        /// searchForKCDFiles hands it to SearchInformation.Instance.SpecificEventsList before each
        /// search, and Reset clears that singleton entry.
        /// </summary>
        private Dictionary<string, ComponentData> _specificEventsList = new Dictionary<string, ComponentData>();
        /// <summary>
        /// Design tabs of the file selected in the list, rebuilt by Open from GetDesignTabData.
        /// Navigation and UpdateDesignTabInfo index it with _currentDT, and NextBtn and LastBtn
        /// take their bounds from its count.
        /// </summary>
        private List<DesignTabInformation> _DesignTabData = new List<DesignTabInformation>();
        /// <summary>
        /// Project-level values of the selected file, replaced on every Open. Its ProjectPrice
        /// starts at 0.0 and then receives the CurrentPriceValue of every tab. UpdateDesignTabInfo
        /// shows its name, number, dealer and contact.
        /// </summary>
        private ProjectData _ProjectData = new ProjectData();
        /// <summary>
        /// Static accessors over the static lists declared below, so every instance of this window
        /// sees the same two lists.
        /// </summary>
        public static List<string> SurfaceMountPostPlates { get { return _SurfaceMountPostPlates; } set { _SurfaceMountPostPlates = value; } }
        public static List<string> SurfaceMountPlatePN { get { return _SurfaceMountPlatePN; } set { _SurfaceMountPlatePN = value; } }
        /// <summary>
        /// While a row is selected this returns only the displayed file name. The open and merge
        /// buttons replace it with the full path just before closing, so callers that read it
        /// afterwards get a path. An empty value means nothing was chosen.
        /// </summary>
        public string Filename 
        {
            get { return _SelectedFile; }
        } // if this is empty, there was no file selected
        /// <summary>
        /// Holds the displayed text of the selected row. ClearFoundFiles, the empty-row branch of
        /// the selection handler and the mouse-down handler reset it. The action buttons overwrite
        /// it with the full path once File.Exists confirms the file.
        /// </summary>
        private string _SelectedFile = string.Empty; // selected file that is found from the search result
        /// <summary>
        /// Set in lbFoundFiles_SelectionChanged only when the row index falls inside
        /// _MatchingFullnames and the file name at that index equals the displayed text; otherwise
        /// it is empty. Every button that opens, merges or shows a folder starts from this value.
        /// </summary>
        private string _SelectedFullname = string.Empty; // full path recorded for the selected list entry
        /// <summary>
        /// Zero-based index of the tab on display. NavTb shows it plus one, so index 0 appears as
        /// "1".
        /// </summary>
        private int _currentDT = 0; // current DesignTab
        /// <summary>
        /// Set to true only by the two open buttons, right before Close, so a caller can tell an
        /// open request from a plain close.
        /// </summary>
        private bool _OpenFile = false;
        public bool OpenFile
        {
            get { return _OpenFile; }
        }
        /// <summary>
        /// Always set together with _OpenFile and only by BtnOpenDesignTab_Click, so a true value
        /// here also implies OpenFile is true.
        /// </summary>
        private bool _OpenSelect = false; // used to signal if the extract was opened by double clicking the select designtab
        public bool OpenSelect { get { return _OpenSelect; } }
        /// <summary>
        /// Set only by the merge button, and only while MainWindow.EditDesignTab is empty.
        /// </summary>
        private bool _MergeFile = false;
        public bool MergeFile { get { return _MergeFile; } }
        
        public string _viewName { get; set; }
        /// <summary>
        /// Thumbnail bytes of the selected file. GetDesignTabData appends one entry, in tab order,
        /// for each tab that has a ThumbnailImage element. Navigation reads
        /// _byteArrayList[_currentDT] inside a try that swallows index errors.
        /// </summary>
        public List<byte[]> _byteArrayList { get; set; }
        private static List<string> _SurfaceMountPostPlates = new List<string>(); // Used for tagging posts with Surface Mounts
        private static List<string> _SurfaceMountPlatePN = new List<string>(); // Used for pulling the Postplate PartNumer from the surface mount parts for tagging
        
        /// <summary>
        /// Family name mapped to the tree node holding that family's filter checkboxes. The field
        /// is readonly, so SearchSystemType_SelectionChanged clears and refills the same dictionary
        /// instead of replacing it.
        /// </summary>
        private readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();
        /// <summary>
        /// File name mapped to the folder where it was first found. When two folders contain the
        /// same file name, the name is listed twice but only the first folder is kept here.
        /// </summary>
        private Dictionary<string, string> _FileTreeDictionary = new Dictionary<string, string>(); // This holds the files and the directory path that I can search for gotit
        /// <summary>
        /// Filled in the same order as the names published to
        /// SearchInformation.Instance.FoundFiles. A list box index is therefore also an index into
        /// this list, which is how a selected name is turned into a full path.
        /// </summary>
        private List<string> _MatchingFullnames = new List<string>(); // This holds the fullname, but we only display the filenames in the listview
        private List<DesignTabCounts> _DesignTabCountsList = new List<DesignTabCounts>();

        /// <summary>
        /// Result of one criterion. IGNORE marks a criterion the user left blank, at zero or at
        /// "Any". Only FALSE rejects a tab, so TRUE and IGNORE count the same. TRUE is the first
        /// member, so it is also the default value of every Status property.
        /// </summary>
        private enum Status
        {
            TRUE,
            FALSE,
            IGNORE
        }

        /// <summary>
        /// Outcome of each criterion for one design tab in FindMatches. Properties that FindMatches
        /// never assigns keep the default TRUE; Price and SelectedComponents are two of them, so
        /// they never reject a tab. FileName is recorded but plays no part in Match.
        /// </summary>
        private class SearchCriteria
        {
            public Status ProjectName { get; set; }
            public Status ProjectNumber { get; set; }
            public Status LockState { get; set; }
            public Status AgeRange { get; set; }
            public Status Price { get; set; }
            public Status ModelNumber { get; set; }
            public Status SystemType { get; set; }
            public Status UseZoneLength { get; set; }
            public Status UseZoneWidth { get; set; }
            public Status ElevatedCount { get; set; }
            public Status AccessibleCount { get; set; }
            public Status RampAccessibleCount { get; set; }
            public Status GroundCount { get; set; }
            public Status TypeCount { get; set; }
            public Status SelectedComponents { get; set; }
            public string FileName { get; set; }

            public bool Match { get { return MatchTest(); } }

            /// <summary>
            /// The checks are independent, so their order does not matter; any single FALSE returns
            /// false. A freshly constructed instance matches, because every Status property
            /// defaults to TRUE.
            /// </summary>
            private bool MatchTest()
            {
                if (ProjectName == Status.FALSE) return false;
                if (ProjectNumber == Status.FALSE) return false;
                if (LockState == Status.FALSE) return false;
                if (AgeRange == Status.FALSE) return false;
                if (Price == Status.FALSE) return false;
                if (ModelNumber == Status.FALSE) return false;
                if (SystemType == Status.FALSE) return false;
                if (UseZoneLength == Status.FALSE) return false;
                if (UseZoneWidth == Status.FALSE) return false;
                if (ElevatedCount == Status.FALSE) return false;
                if (AccessibleCount == Status.FALSE) return false;
                if (RampAccessibleCount == Status.FALSE) return false;
                if (GroundCount == Status.FALSE) return false;
                if (TypeCount == Status.FALSE) return false;
                if (SelectedComponents == Status.FALSE) return false;

                return true;
            }
        }
        /// <summary>
        /// The setup order matters. The controls must exist before they are reset. The data
        /// provider must point at the singleton before values are written to it. The filter tree is
        /// built before any search runs. The saved directory is loaded last so that a search can
        /// start right away. Any exception is written to the console, and the window still opens.
        /// </summary>
        public LocalSearchWindow(MainWindow mw)
        {
            InitializeComponent();

            try
            {
                ClearFoundFiles();
                _currentDT = 0;
                ThumbnailNavButtons.Opacity = .4;
                ThumbnailNavButtons.IsEnabled = false;
                ThumbnailNavButtons.IsHitTestVisible = false;

                _MainWindow = mw;

                // The XAML bindings go through this provider, so pointing it at the singleton
                // makes every search field read and write SearchInformation.Instance directly. A
                // null provider throws here and skips the rest of the setup through the catch
                // below.
                ObjectDataProvider objectData = this.FindResource("DataStructures") as ObjectDataProvider;
                objectData.ObjectInstance = SearchInformation.Instance;

                // Called directly with null arguments to build the component filter nodes once.
                // The handler reads neither the sender nor the event arguments.
                SearchSystemType_SelectionChanged(null, null);

                tbRootDirectory.Text = _MainWindow.PlayDesignerConfigSettings.SearchDirectory;
                // Only a non-empty saved directory replaces the singleton's RootDirectory; an
                // empty one keeps whatever value the singleton already holds.
                if (tbRootDirectory.Text != string.Empty) SearchInformation.Instance.RootDirectory = tbRootDirectory.Text;

                // The merge button starts disabled and is enabled only when the main tab control
                // holds more than one item. Nothing here disables it again.
                if (_MainWindow.tabControl.Items.Count > 1)
                {
                    btnMergeSearchFile.Opacity = 1;
                    btnMergeSearchFile.IsEnabled = true;
                }

                // Searching on open reads every .kcd file in the remembered folder tree right
                // away, so the results list is filled before the user clicks Search.
                if (tbRootDirectory.Text != string.Empty)
                    searchForKCDFiles();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region Form Events

        /// <summary>
        /// Shows a WinForms folder dialog owned by this WPF window through the handle from
        /// WpfExtensions. The dialog result is ignored: Cancel leaves SelectedPath empty,
        /// Directory.Exists("") is false, and so RootDirectory stays unchanged.
        /// </summary>
        private void BtnGetDirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                System.Windows.Forms.DialogResult result = folderBrowser.ShowDialog(WpfExtensions.GetIWin32Window(this));

                if (Directory.Exists(folderBrowser.SelectedPath))
                    SearchInformation.Instance.RootDirectory = folderBrowser.SelectedPath;

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Clears the result list, passes the checked component filters to the singleton and runs
        /// StartSearch. The check for an empty folder uses the text box, while StartSearch itself
        /// reads SearchInformation.Instance.RootDirectory.
        /// </summary>
        private void searchForKCDFiles()
        {
            try
            {
                // Clear the file dialog
                SearchInformation.Instance.FoundFiles = new List<string>();
                
                SearchInformation.Instance.SpecificEventsList = _specificEventsList;

                // Validate the root directory
                if (tbRootDirectory.Text == string.Empty)
                {
                    // The error text is shown as a list entry. It is not added to
                    // _MatchingFullnames, so selecting it gives an empty _SelectedFullname and
                    // opens nothing.
                    List<string> msg = new List<string> { "Invalid Root Folder" };

                    SearchInformation.Instance.FoundFiles = msg;

                    return;
                }

                // Check Search Terms
                
                StartSearch();
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Saves the typed directory to the PlayDesigner config before searching, so the next
        /// window starts from it. An empty text box does nothing at all.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (tbRootDirectory.Text != string.Empty)
                {
                    _MainWindow.PlayDesignerConfigSettings.SearchDirectory = tbRootDirectory.Text;
                    _MainWindow.SavePlayDesignerConfig();

                    searchForKCDFiles();                 
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Puts every criterion back to the value that matching treats as IGNORE: empty strings,
        /// zero counts and "Any". The result list and the selected file are left untouched.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchInformation.Instance.ProjectName = string.Empty;
                SearchInformation.Instance.ProjectNumber = string.Empty;
                SearchInformation.Instance.StructureNumber = string.Empty;
                SearchInformation.Instance.ElevatedCount = 0;
                SearchInformation.Instance.AccessibleCount = 0;
                SearchInformation.Instance.RampAccessibleCount = 0;
                SearchInformation.Instance.GroundCount = 0;
                SearchInformation.Instance.TypeCount = 0;
                SearchInformation.Instance.MinPrice = 0;
                SearchInformation.Instance.MaxPrice = 0;
                SearchInformation.Instance.MaxUseZoneLength= 0;
                SearchInformation.Instance.MaxUseZoneWidth= 0;
                SearchInformation.Instance.AgeRange = "Any";
                SearchInformation.Instance.SystemType = "Any";
                SearchInformation.Instance.LockState = "Any";
                // Clears the singleton's component filter dictionary, then unchecks the checkboxes
                // in the main window's specific-events tree, one level below each root
                // TreeViewItem.
                SearchInformation.Instance.SpecificEventsList.Clear();
                foreach (var tvItem in _MainWindow.tvSpecificEvents.Items)
                {
                    if (tvItem is TreeViewItem)
                    {
                        TreeViewItem item = tvItem as TreeViewItem;

                        foreach (var citem in item.Items)
                        {
                            if (citem is CheckBox)
                            {
                                (citem as CheckBox).IsChecked = false;
                            }
                        }
                    }
                }

                // Setting index 0 raises the combo box SelectionChanged handlers, which write the
                // first item's converted text back into the singleton. These fields therefore end
                // with whatever the first items hold, not with the literals assigned above.
                cbAgeRange.SelectedIndex = 0;
                cbType.SelectedIndex = 0;
                LockStateCb.SelectedIndex = 0;
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Confirms that the recorded full path is still among the current results and exists on
        /// disk. It then replaces _SelectedFile with that path, raises _OpenFile and closes. If the
        /// path is not found or the file is missing, the window stays open and nothing changes.
        /// </summary>
        private void BtnOpenSearchFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_SelectedFile != string.Empty)
                {
                    string Fullname = string.Empty;
                    // Duplicate entries hold the same string, so keeping the last match gives the
                    // same result as keeping the first.
                    foreach (string foundFile in _MatchingFullnames)
                    {
                        // The selected entry is only a file name, so the full path recorded for
                        // the selected list position is used.
                        if (foundFile == _SelectedFullname)
                        {
                            Fullname = foundFile;
                        }
                    }

                    if (File.Exists(Fullname))
                    {
                        _SelectedFile = Fullname;
                        _OpenFile = true;
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the folder that contains the selected file through Utilities.Run. It does nothing
        /// when no full path was recorded, because Path.GetDirectoryName is skipped and
        /// Directory.Exists("") is false.
        /// </summary>
        private void BtnOpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_SelectedFile != string.Empty)
                {

                    // The folder of the full path recorded for the selected list entry.
                    string directory = _SelectedFullname != string.Empty ? Path.GetDirectoryName(_SelectedFullname) : string.Empty;

                    if (Directory.Exists(directory))
                    {
                        if (sender is Button)
                        {
                            Button currentBtn = sender as Button;

                            OpenDirectory(directory);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        // Merge File
        private void BtnMergeSearchFile_Click(object sender, RoutedEventArgs e)
        {
            // Merging is refused while a single design tab is being edited and a message explains
            // why. Otherwise the same path check as Open applies, and the search directory is also
            // saved to the config before closing with _MergeFile set.
            if (_MainWindow.EditDesignTab == string.Empty) // If not currently editing a DesignTab
            {
                try
                {
                    if (_SelectedFile != string.Empty)
                    {
                        string Fullname = string.Empty;
                        foreach (string foundFile in _MatchingFullnames)
                        {
                            if (foundFile == _SelectedFullname)
                            {
                                Fullname = foundFile;
                            }
                        }

                        if (File.Exists(Fullname))
                        {
                            _SelectedFile = Fullname;
                            _MergeFile = true;
                            _MainWindow.PlayDesignerConfigSettings.SearchDirectory = tbRootDirectory.Text;
                            _MainWindow.SavePlayDesignerConfig();
                            Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            else 
                System.Windows.MessageBox.Show(string.Format("You cannot merge in a DesignTab because you are editing a select DesignTab. When you save this KCD file, it will save the changes to this specific designtab as well as preserve the other designtabs in the KCD. Please save this KCD and click File > Open to open the full KCD file."), "Merge DesignTab", MessageBoxButton.OK);
        }

        /// <summary>
        /// Hands the folder path to Utilities.Run with empty arguments and false for its third
        /// argument. Errors are only written to the console.
        /// </summary>
        private void OpenDirectory(string path)
        {
            try
            {
                PlayDesigner.Utilities.Utilities.Run(path, "", false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Resets the per-file view: tab index, thumbnail list and image, tab data, selected name,
        /// navigation controls and the info panel. It also empties the published result list.
        /// _MatchingFullnames and _FileTreeDictionary are left alone, so StartSearch replaces them
        /// itself.
        /// </summary>
        private void ClearFoundFiles()
        {
            try
            {
                _currentDT = 0;
                _viewName = string.Empty;
                _byteArrayList = new List<byte[]>();
                _DesignTabData = new List<DesignTabInformation>();
                _SelectedFile = string.Empty;

                SelectedKCDThumnailImage.Source = null;

                ThumbnailNavButtons.Opacity = .4;
                ThumbnailNavButtons.IsEnabled = false;
                ThumbnailNavButtons.IsHitTestVisible = false;

                NavTb.Text = string.Empty;

                SearchInformation.Instance.FoundFiles = new List<string>();
                DesignTabInfo.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void BtnClearResults_Click(object sender, RoutedEventArgs e)
        {
            ClearFoundFiles();
        }

        #region DesignTab Navigation
        /// <summary>
        /// Steps back one tab. At index 0 the guard stops, so the first tab is a hard stop. Errors
        /// while loading the thumbnail are swallowed so that the text fields are still refreshed.
        /// </summary>
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currentDT - 1 >= 0)
                {
                    _currentDT--;

                    // dispay the next thumbnail
                    NavTb.Text = (_currentDT + 1).ToString();

                    try
                    {
                        if (_byteArrayList.Count() > 0)
                            SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                        else
                            SelectedKCDThumnailImage.Source = null;
                    }
                    catch { }

                    UpdateDesignTabInfo();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Steps forward while another tab exists. For example, with 3 tabs index 2 is the last
        /// one, and 2 + 1 &lt; 3 is false, so nothing happens.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currentDT + 1 < _DesignTabData.Count())
                {
                    _currentDT++;

                    // dispay the next thumbnail
                    NavTb.Text = (_currentDT + 1).ToString();

                    try
                    {
                        if (_byteArrayList.Count() > 0)
                            SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                        else
                            SelectedKCDThumnailImage.Source = null;
                    }
                    catch { }

                    UpdateDesignTabInfo();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Jumps to index 0 without checking the tab count. With no tabs loaded,
        /// UpdateDesignTabInfo hits an index error, which it catches and logs.
        /// </summary>
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _currentDT = 0;

                NavTb.Text = (_currentDT + 1).ToString();

                try
                {
                    if (_byteArrayList.Count() > 0) 
                        SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                    else
                        SelectedKCDThumnailImage.Source = null;
                }
                catch { }

                UpdateDesignTabInfo();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Jumps to the last tab. For example, 4 tabs give index 3 and NavTb shows "4". With no
        /// tabs the index becomes -1, and the thumbnail and text updates fail inside their own
        /// catches.
        /// </summary>
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _currentDT = _DesignTabData.Count() - 1;

                NavTb.Text = (_currentDT + 1).ToString();

                try
                {
                    if (_byteArrayList.Count() > 0) 
                        SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                    else
                        SelectedKCDThumnailImage.Source = null;
                }
                catch { }

                UpdateDesignTabInfo();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Turns the 1-based number typed in NavTb into _currentDT; for example "2" gives index 1.
        /// Text that is not a number throws in Convert.ToInt32, and the outer catch clears the box.
        /// There is no range check here: a number past the end leaves the old thumbnail through the
        /// inner catch and keeps the text fields through UpdateDesignTabInfo's catch.
        /// </summary>
        private void Submit()
        {
            try
            {
                _currentDT = Convert.ToInt32(NavTb.Text) - 1;

                try
                {
                    if (_byteArrayList.Count() > 0) 
                        SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                    else
                        SelectedKCDThumnailImage.Source = null;
                }
                catch { }

                UpdateDesignTabInfo();
            }
            catch 
            {
                NavTb.Text = string.Empty;
            }
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            Submit();
        }

        #endregion

        /// <summary>
        /// Turns the clicked row into a full path, resets the view to the first tab and parses the
        /// file with Open to fill the info panel. Any exception from reading or parsing the file,
        /// including failed decryption, reaches the outer catch and is written to the console.
        /// </summary>
        private void lbFoundFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ListBox)
                {
                    ListBox currentLB = sender as ListBox;

                    if (currentLB.SelectedIndex != -1)
                    {
                        if (currentLB.Items.Count != 0 && currentLB.SelectedItem.ToString() != string.Empty)
                        {
                            _SelectedFile = currentLB.SelectedItem.ToString();
                            // The row index is trusted only if the file name at the same index of
                            // _MatchingFullnames equals the displayed text. For example, row 2
                            // showing "Park.kcd" keeps _MatchingFullnames[2] when that path ends
                            // in Park.kcd; any mismatch leaves the full path empty.
                            _SelectedFullname = currentLB.SelectedIndex < _MatchingFullnames.Count && Path.GetFileName(_MatchingFullnames[currentLB.SelectedIndex]) == _SelectedFile ? _MatchingFullnames[currentLB.SelectedIndex] : string.Empty;

                            // Set before Open runs, because GetDesignTabData displays
                            // _byteArrayList[_currentDT] while it collects thumbnails.
                            _currentDT = 0;
                            NavTb.Text = (_currentDT + 1).ToString();

                            string Fullname = string.Empty;
                            foreach (string foundFile in _MatchingFullnames)
                            {
                                if (foundFile == _SelectedFullname)
                                {
                                    Fullname = foundFile;
                                }
                            }

                            if (File.Exists(Fullname))
                            {
                                Open(Fullname);
                            }
                        }
                        else
                        {
                            // Reached when the selected row's text is empty. The selection and
                            // thumbnail are cleared, but the tab data and info panel from the
                            // previous file are kept.
                            _SelectedFile = string.Empty;
                            _viewName = string.Empty;
                            _byteArrayList = new List<byte[]>();
                            SelectedKCDThumnailImage.Source = null;

                            this.UpdateLayout();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds one tree node per component family, each holding one checkbox per component.
        /// Only components whose SystemType is "ALL" (any case) or equals the current search system
        /// type are included. Each call creates new nodes, so checkboxes from an earlier call are
        /// not reused.
        /// </summary>
        private void SearchSystemType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Clear Items
                _masterTreeViewItems.Clear();

                _currentDT = 0;

                // With no component data the map stays empty after the Clear above.
                if (SearchDataDictionary.Instance.Count == 0) return;

                // Order Keys
                var itemsOrdered =  SearchDataDictionary.Instance
                    .Where(kvp => kvp.Value.SystemType.ToUpper() == "ALL" || kvp.Value.SystemType == SearchInformation.Instance.SystemType)
                    .OrderBy(kvp => kvp.Value.Family)
                    .ThenBy(kvp => kvp.Value.Name)
                    .Select(kvp => kvp.Value);
                
                List<string> listOfFamilies = SearchDataDictionary.Instance.PopulateFamilyNames();

                // Build Tree
                foreach (var kvp in itemsOrdered)
                {
                    TreeViewItem tvRootItem;
                    // Components come sorted by family and then by name. The first component of a
                    // family creates that family's node, and later ones join it in name order.
                    if (_masterTreeViewItems.ContainsKey(kvp.Family))
                    {
                        tvRootItem = _masterTreeViewItems[kvp.Family];
                    }
                    else
                    {
                        tvRootItem = new TreeViewItem { Header = kvp.Family };
                        _masterTreeViewItems.Add(kvp.Family, tvRootItem);
                    }

                    // The Tag carries the ComponentData so the shared handler can read its part
                    // number. Checked and Unchecked both go to CheckBox_Checked, which decides by
                    // IsChecked.
                    CheckBox cb = new CheckBox { Content = kvp.Name, Tag = kvp };
                    cb.Checked += new RoutedEventHandler(CheckBox_Checked);
                    cb.Unchecked += new RoutedEventHandler(CheckBox_Checked);
                    tvRootItem.Items.Add(cb);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Adds the component to the filter dictionary when checked and removes it when unchecked,
        /// keyed by Partnumber. Adding a part number that is already present throws
        /// ArgumentException, which is logged, and the earlier entry stays. Removing an absent key
        /// simply returns false.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox cb = sender as CheckBox;
                ComponentData kvp = cb.Tag as ComponentData;
                
                if (cb.IsChecked == true)
                    _specificEventsList.Add(kvp.Partnumber, kvp);
                else
                    _specificEventsList.Remove(kvp.Partnumber);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region Search Criteria

        /// <summary>
        /// Does nothing when the singleton's root directory does not exist. Otherwise it collects
        /// the folders to scan, clears the view, tests each .kcd file with FindMatches, and
        /// publishes the matching names once at the end. File names and full paths are added in the
        /// same order, which keeps list rows and _MatchingFullnames aligned.
        /// </summary>
        public void StartSearch()
        {
            try
            {
                if (Directory.Exists(SearchInformation.Instance.RootDirectory))
                {
                    // Get the directories
                    List<string> directories = GetDirectories(SearchInformation.Instance.RootDirectory);
                    List<string> foundFoldersFiles = new List<string>();
                    _MatchingFullnames = new List<string>();
                    _FileTreeDictionary = new Dictionary<string, string>();

                    // clear
                    ClearFoundFiles();

                    // goes through each directory then goes through each kcd file in those directories
                    foreach (string dir in directories)
                    {
                        DirectoryInfo di = new DirectoryInfo(dir);

                        // Only this folder is scanned, not its subfolders, because GetDirectories
                        // has already expanded the tree. With a three-letter extension, a .NET
                        // search pattern also matches longer extensions that begin with kcd.
                        FileInfo[] fileInfoArray = di.GetFiles("*.kcd");

                        foreach (FileInfo fInfo in fileInfoArray)
                        {
                            // FindMatches parses every file in full. A file it cannot read causes
                            // a message box, which blocks the loop until it is dismissed.
                            if (FindMatches(fInfo) == true)
                            {
                                // adds the file to the found folders files
                                foundFoldersFiles.Add(fInfo.Name);
                                _MatchingFullnames.Add(fInfo.FullName);
                                // The dictionary keeps the first folder for a name. The lists
                                // above still receive every duplicate, so both rows appear in the
                                // results.
                                if (!_FileTreeDictionary.ContainsKey(fInfo.Name))
                                    _FileTreeDictionary.Add(fInfo.Name, fInfo.DirectoryName);
                            }
                        }
                    }

                    // Set the file results
                    SearchInformation.Instance.FoundFiles = foundFoldersFiles;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Judges a file with exact equality for project name and number, and for every tab adds
        /// one Status per criterion to a single shared list. Because statuses from the project
        /// fields and from earlier tabs stay in that list, a tab returns true only if nothing
        /// evaluated so far is FALSE. Any exception returns false.
        /// </summary>
        private bool CheckMatch(FileInfo file)
        {
            try
            {
                var matchCriteria = new List<Status>();

                // Reset any stale reference
                XDocument kcdDocument = null;

                // Load our KCD
                List<string> kcdLines = Utilities.Utilities.ReadTxtListFromFile(file.FullName);

                // KCD Files no longer need to be opened using streamreader or recompiled. They can be read as XML using the below XDocument.
                string compareKCD = kcdLines[0].Substring(0, 5);
                // A file whose first five characters are "<?xml" is loaded as plain XML. Anything
                // else is decrypted in memory through AES.DecryptKCDToMemory. A first line shorter
                // than five characters makes Substring throw, and the file is rejected by the
                // catch.
                if (compareKCD != "<?xml")
                {
                    string pwd = Security.Decrypt("<KCD_PASSWORD_ENCRYPTED>", PlayDesigner.Utilities.SQL_Quavivan.Salt);
                    kcdDocument = AES.DecryptKCDToMemory(file.FullName, pwd);
                }
                else
                    kcdDocument = XDocument.Load(file.FullName);

                // Only direct children of the root are used. First() on a missing
                // ProjectProperties element throws, and the outer catch then returns false.
                var xrootDesignTab = from element in kcdDocument.Root.Elements("DesignTab") select element;
                var xrootProjProps = from element in kcdDocument.Root.Elements("ProjectProperties") select element;

                // Comparisons here use ==, which is case-sensitive. An empty search field
                // therefore matches only a file whose project name is empty too.
                string projectName = xrootProjProps.First().Attribute("ProjectName").Value;
                if (SearchInformation.Instance.ProjectName == projectName)
                    matchCriteria.Add(Status.TRUE);
                else
                    matchCriteria.Add(Status.FALSE);

                string projNumber = xrootProjProps.First().Attribute("ProjectNumber").Value;
                if (SearchInformation.Instance.ProjectNumber == projNumber)
                    matchCriteria.Add(Status.TRUE);
                else
                    matchCriteria.Add(Status.FALSE);

                // Go through each DesignTab in the KCD
                foreach (XElement dt in xrootDesignTab)
                {
                    // A tab without StructureProperties makes First() throw. The inner catch skips
                    // its remaining checks, but the statuses gathered so far are still tested
                    // after the catch.
                    var xrootStructProps = dt.Elements("StructureProperties");
                    try
                    {
                        XElement selectedStrucProp = xrootStructProps.First();

                        //Policy 10 changes
                        if (SearchInformation.Instance.AgeRange == selectedStrucProp.Attribute("AgeRange").Value)
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // PRICE
                        if (SearchInformation.Instance.MaxPrice == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.MaxPrice >= Convert.ToDouble(selectedStrucProp.Attribute("Price").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // PRICE
                        if (SearchInformation.Instance.MinPrice == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.MinPrice <= Convert.ToDouble(selectedStrucProp.Attribute("Price").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // An empty search term is ignored. Otherwise the term must equal the
                        // ModelNumber attribute or, failing that, the StructureNumber attribute; a
                        // missing attribute is simply skipped.
                        if (SearchInformation.Instance.StructureNumber == string.Empty)
                            matchCriteria.Add(Status.IGNORE);
                        else if (selectedStrucProp.Attribute("ModelNumber") != null && SearchInformation.Instance.StructureNumber == selectedStrucProp.Attribute("ModelNumber").Value)
                            matchCriteria.Add(Status.TRUE);
                        else if (selectedStrucProp.Attribute("StructureNumber") != null && SearchInformation.Instance.StructureNumber == selectedStrucProp.Attribute("StructureNumber").Value)
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // This matcher ignores an empty system type, whereas FindMatches ignores
                        // "Any". The value "Any" would be compared here literally.
                        if (SearchInformation.Instance.SystemType == string.Empty)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.SystemType == selectedStrucProp.Attribute("SystemType").Value)
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // The maximum use zone is compared with the raw attribute value, without
                        // the rounding FindMatches applies.
                        if (SearchInformation.Instance.MaxUseZoneLength == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.MaxUseZoneLength >= Convert.ToDouble(selectedStrucProp.Attribute("UseZoneLength").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        if (SearchInformation.Instance.MaxUseZoneWidth == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.MaxUseZoneWidth >= Convert.ToDouble(selectedStrucProp.Attribute("UseZoneWidth").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // Counts are minimums. For example, a search count of 2 passes a tab with
                        // "3", fails a tab with "1", and a search count of 0 is ignored.
                        if (SearchInformation.Instance.ElevatedCount == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.ElevatedCount <= Convert.ToInt32(selectedStrucProp.Attribute("ElevatedCount").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        if (SearchInformation.Instance.AccessibleCount == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.AccessibleCount <= Convert.ToInt32(selectedStrucProp.Attribute("AccessibleCount").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        if (SearchInformation.Instance.RampAccessibleCount == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.RampAccessibleCount <= Convert.ToInt32(selectedStrucProp.Attribute("RampAccessibleCount").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        if (SearchInformation.Instance.GroundCount == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.GroundCount <= Convert.ToInt32(selectedStrucProp.Attribute("GroundCount").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        if (SearchInformation.Instance.TypeCount == 0)
                            matchCriteria.Add(Status.IGNORE);
                        else if (SearchInformation.Instance.TypeCount <= Convert.ToInt32(selectedStrucProp.Attribute("TypeCount").Value))
                            matchCriteria.Add(Status.TRUE);
                        else
                            matchCriteria.Add(Status.FALSE);

                        // Adds one status per checked part number. A tab passes only if every
                        // checked part number appears as the value of some PartNumber descendant
                        // under its Component2D elements.
                        Dictionary<string, DT.ComponentData> selectedItemsList = SearchInformation.Instance.SpecificEventsList;
                        foreach (var kvp in selectedItemsList)
                        {
                            // The query is rebuilt for each checked part and enumerated by
                            // Count(), so the tab's elements are scanned once per checked part.
                            var filterComponent = from B in dt.Elements("Component2D").Descendants("PartNumber")
                                                  where (B.Value == kvp.Key.ToString())
                                                  select B;

                            if (filterComponent.Count() > 0)
                                matchCriteria.Add(Status.TRUE);
                            else
                                matchCriteria.Add(Status.FALSE);
                        }
                    }
                    catch
                    {
                        // This is if the DesignTab is empty 
                    }

                    // The first tab reached with no FALSE in the shared list returns true for the
                    // whole file.
                    if (matchCriteria.Contains(Status.FALSE))
                        continue;
                    else
                        return true;
                }

                // Reached only when no tab returned early. For example, a file with no DesignTab
                // elements and matching project fields returns true.
                if (matchCriteria.Contains(Status.FALSE))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                // Any parsing or conversion failure counts as no match, so an unreadable file is
                // left out of the results without a message.
                return false;
            }
            
        }

        /// <summary>
        /// The matcher StartSearch uses. It loads the file as in CheckMatch and judges project name
        /// and number once, by case-insensitive substring. It then builds a fresh SearchCriteria
        /// for each tab and keeps only tabs whose checks all ran without an exception. The file
        /// matches when any kept tab matches, or when no tab was kept. Failures outside the per-tab
        /// block show a "corrupt" message and exclude the file.
        /// </summary>
        private bool FindMatches(FileInfo file)
        {
            string filename = string.Empty;
            
            // This first instance only carries the project statuses into the loop. Each tab then
            // copies them into its own new instance.
            SearchCriteria currentDTCriteria = new SearchCriteria();
            var matchingDesignTabs = new List<SearchCriteria>();

            filename = file.FullName;

            // Reset any stale reference
            XDocument kcdDocument = null;
            
            try
            {
                // Load our KCD
                List<string> kcdLines = Utilities.Utilities.ReadTxtListFromFile(file.FullName);

                // KCD Files no longer need to be opened using streamreader or recompiled. They can be read as XML using the below XDocument.
                string compareKCD = kcdLines[0].Substring(0, 5);
                // Same format test as CheckMatch: a leading "<?xml" means plain XML, anything else
                // is decrypted in memory first.
                if (compareKCD != "<?xml")
                {
                    string pwd = Security.Decrypt("<KCD_PASSWORD_ENCRYPTED>", PlayDesigner.Utilities.SQL_Quavivan.Salt);
                    kcdDocument = AES.DecryptKCDToMemory(file.FullName, pwd);
                }
                else
                    kcdDocument = XDocument.Load(file.FullName);

                // A missing ProjectProperties element makes First() below throw. The outer catch
                // reports the file as corrupt and it is excluded.
                var xrootDesignTab = from element in kcdDocument.Root.Elements("DesignTab") select element;
                var xrootProjProps = from element in kcdDocument.Root.Elements("ProjectProperties") select element;

                string projectName = xrootProjProps.First().Attribute("ProjectName").Value;
                // Whether to ignore is read from the text box, while the term is read from the
                // singleton. Both are upper-cased before the Contains test, so "park" matches
                // "CENTRAL PARK".
                if (tbProjectName.Text == string.Empty)
                    currentDTCriteria.ProjectName = Status.IGNORE;
                else if (projectName.ToUpper().Contains(SearchInformation.Instance.ProjectName.ToUpper()))
                    currentDTCriteria.ProjectName = Status.TRUE;
                else
                    currentDTCriteria.ProjectName = Status.FALSE;

                string projectNumber = xrootProjProps.First().Attribute("ProjectNumber").Value;
                // Same rule as the project name: a blank box is ignored, otherwise a
                // case-insensitive substring test against the ProjectNumber attribute.
                if (tbProjectNumber.Text == string.Empty)
                    currentDTCriteria.ProjectNumber = Status.IGNORE;
                else if (projectNumber.ToUpper().Contains(SearchInformation.Instance.ProjectNumber.ToUpper()))
                    currentDTCriteria.ProjectNumber = Status.TRUE;
                else
                    currentDTCriteria.ProjectNumber = Status.FALSE;

                // Go through each DesignTab in the KCD
                foreach (XElement dt in xrootDesignTab)
                {
                    var xrootStructProps = dt.Elements("StructureProperties");
                    // The project statuses are saved before currentDTCriteria is replaced, so each
                    // tab is judged with the same file-level results.
                    Status projectNameStatus = currentDTCriteria.ProjectName;
                    Status projectNumberStatus = currentDTCriteria.ProjectNumber;
                    currentDTCriteria = new SearchCriteria();
                    currentDTCriteria.FileName = file.Name;
                    currentDTCriteria.ProjectName = projectNameStatus;
                    currentDTCriteria.ProjectNumber = projectNumberStatus;

                    // Inside this block the tab's lock state is "Locked" when a DesignLock child
                    // has a non-empty LockValue attribute, and "Unlocked" otherwise. That value is
                    // compared with the singleton's LockState unless the filter is "Any". Any
                    // exception in the block drops the tab.
                    try
                    {
                        // A tab without StructureProperties, a missing attribute or a value that
                        // is not a number throws. The catch then skips adding the tab, so it can
                        // neither match nor reject the file.
                        XElement selectedStrucProp = xrootStructProps.First();

                        // Save writes a lock value into DesignLock only for a locked tab.
                        if (SearchInformation.Instance.LockState == "Any")
                            currentDTCriteria.LockState = Status.IGNORE;
                        else if (SearchInformation.Instance.LockState == (dt.Element("DesignLock") != null && dt.Element("DesignLock").Attribute("LockValue") != null && dt.Element("DesignLock").Attribute("LockValue").Value != string.Empty ? "Locked" : "Unlocked"))
                            currentDTCriteria.LockState = Status.TRUE;
                        else
                            currentDTCriteria.LockState = Status.FALSE;

                        //Policy 10 changes
                        if (SearchInformation.Instance.AgeRange == "Any")
                            currentDTCriteria.AgeRange = Status.IGNORE;
                        else if (SearchInformation.Instance.AgeRange == selectedStrucProp.Attribute("AgeRange").Value)
                            currentDTCriteria.AgeRange = Status.TRUE;
                        else
                            currentDTCriteria.AgeRange = Status.FALSE;

                        // An empty structure search is ignored. Otherwise it is a case-insensitive
                        // substring test against ModelNumber or StructureNumber, and a missing
                        // attribute counts as empty text. For example, "1234" matches a model
                        // number of "ab-1234-x".
                        if (SearchInformation.Instance.StructureNumber == string.Empty)
                            currentDTCriteria.ModelNumber = Status.IGNORE;
                        else
                        {
                            // Missing attributes become empty strings. A non-empty search term is
                            // never found inside an empty string, so a missing attribute simply
                            // fails that half of the test.
                            string modelNo = selectedStrucProp.Attribute("ModelNumber") != null ? selectedStrucProp.Attribute("ModelNumber").Value.ToUpper() : string.Empty;
                            string strucNr = selectedStrucProp.Attribute("StructureNumber") != null ? selectedStrucProp.Attribute("StructureNumber").Value.ToUpper() : string.Empty;
                            string searchTerm =  SearchInformation.Instance.StructureNumber.ToUpper();
                            if (modelNo.Contains(searchTerm) || strucNr.Contains(searchTerm))
                                currentDTCriteria.ModelNumber = Status.TRUE;
                            else
                                currentDTCriteria.ModelNumber = Status.FALSE;
                        }

                        // The singleton holds the converted code from CbType_SelectionChanged,
                        // such as "R5" for "Round 5", and it is compared exactly with the tab's
                        // SystemType attribute.
                        if (SearchInformation.Instance.SystemType == "Any")
                            currentDTCriteria.SystemType = Status.IGNORE;
                        else if (SearchInformation.Instance.SystemType == selectedStrucProp.Attribute("SystemType").Value)
                            currentDTCriteria.SystemType = Status.TRUE;
                        else
                            currentDTCriteria.SystemType = Status.FALSE;

                        // The tab's use zone is rounded to whole feet with Math.Round, which
                        // rounds halves to the even number by default. With a maximum of 30, a tab
                        // of 30.4 rounds to 30 and passes, 30.6 rounds to 31 and fails, and 30.5
                        // rounds to 30 and passes.
                        if (SearchInformation.Instance.MaxUseZoneLength == 0)
                            currentDTCriteria.UseZoneLength = Status.IGNORE;
                        else if (SearchInformation.Instance.MaxUseZoneLength >= Math.Round(Convert.ToDouble(selectedStrucProp.Attribute("UseZoneLength").Value),0))
                            currentDTCriteria.UseZoneLength = Status.TRUE;
                        else
                            currentDTCriteria.UseZoneLength = Status.FALSE;

                        if (SearchInformation.Instance.MaxUseZoneWidth == 0)
                            currentDTCriteria.UseZoneWidth = Status.IGNORE;
                        else if (SearchInformation.Instance.MaxUseZoneWidth >= Math.Round(Convert.ToDouble(selectedStrucProp.Attribute("UseZoneWidth").Value),0))
                            currentDTCriteria.UseZoneWidth = Status.TRUE;
                        else
                            currentDTCriteria.UseZoneWidth = Status.FALSE;

                        // The five count filters are minimums, and zero means ignore. For example,
                        // a search of 2 passes a tab with "2" or more, and Convert.ToInt32 throws
                        // on text that is not a number, dropping the tab.
                        if (SearchInformation.Instance.ElevatedCount == 0)
                            currentDTCriteria.ElevatedCount = Status.IGNORE;
                        else if (SearchInformation.Instance.ElevatedCount <= Convert.ToInt32(selectedStrucProp.Attribute("ElevatedCount").Value))
                            currentDTCriteria.ElevatedCount = Status.TRUE;
                        else
                            currentDTCriteria.ElevatedCount = Status.FALSE;

                        if (SearchInformation.Instance.AccessibleCount == 0)
                            currentDTCriteria.AccessibleCount = Status.IGNORE;
                        else if (SearchInformation.Instance.AccessibleCount <= Convert.ToInt32(selectedStrucProp.Attribute("AccessibleCount").Value))
                            currentDTCriteria.AccessibleCount = Status.TRUE;
                        else
                            currentDTCriteria.AccessibleCount = Status.FALSE;

                        if (SearchInformation.Instance.RampAccessibleCount == 0)
                            currentDTCriteria.RampAccessibleCount = Status.IGNORE;
                        else if (SearchInformation.Instance.RampAccessibleCount <= Convert.ToInt32(selectedStrucProp.Attribute("RampAccessibleCount").Value))
                            currentDTCriteria.RampAccessibleCount = Status.TRUE;
                        else
                            currentDTCriteria.RampAccessibleCount = Status.FALSE;

                        if (SearchInformation.Instance.GroundCount == 0)
                            currentDTCriteria.GroundCount = Status.IGNORE;
                        else if (SearchInformation.Instance.GroundCount <= Convert.ToInt32(selectedStrucProp.Attribute("GroundCount").Value))
                            currentDTCriteria.GroundCount = Status.TRUE;
                        else
                            currentDTCriteria.GroundCount = Status.FALSE;

                        if (SearchInformation.Instance.TypeCount == 0)
                            currentDTCriteria.TypeCount = Status.IGNORE;
                        else if (SearchInformation.Instance.TypeCount <= Convert.ToInt32(selectedStrucProp.Attribute("TypeCount").Value))
                            currentDTCriteria.TypeCount = Status.TRUE;
                        else
                            currentDTCriteria.TypeCount = Status.FALSE;

                        // Reached only when every attribute above was found and parsed, so the
                        // list holds only tabs that could be fully judged.
                        matchingDesignTabs.Add(currentDTCriteria);
                    }
                    catch
                    {
                        // This is if the DesignTab is empty 
                    }
                }
                // If any of the designtabs meet the critera, keep
                foreach (var structure in matchingDesignTabs)
                {
                    // Returns at the first matching tab. A non-matching tab ends the search only
                    // when it is the last element, compared by reference. For example, tabs [fail,
                    // match] give true at the second tab, and [fail, fail] give false at the
                    // second.
                    if (structure.Match)
                    {
                        return true;
                    }
                    else if (!structure.Match && structure == matchingDesignTabs.Last())
                    {
                        return false;
                    }
                }
                // Reached only when no tab was kept, either because the file has no DesignTab
                // elements or because every tab threw. Such a file is listed whatever its
                // project-name and project-number results were.
                return true; // defaults to true if no criteria
            }
            catch
            {
                // Covers load and decrypt failures, a first line shorter than five characters, and
                // a missing ProjectProperties element or ProjectName or ProjectNumber attribute.
                // One message box appears per such file during the search.
                MessageBox.Show(string.Format("The file {0} appears to be corrupt. Ignoring file.", filename));
            }
            return false;
        }

        // Added a handler in case user scrolled inside the catagory and crashed app on drop down menus
        private void LockStateCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the ComboBoxItem text unchanged. FindMatches ignores the filter for "Any" and
            // otherwise compares it with "Locked" or "Unlocked".
            SearchInformation.Instance.LockState = (LockStateCb.SelectedItem as ComboBoxItem).Content.ToString();
        }

        private void CbAgeRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the displayed range into the value stored in the files, for example "2-5"
            // becomes "Age2_5". Unknown text becomes empty, which is not "Any", so only tabs whose
            // AgeRange attribute is empty would then match.
            SearchInformation.Instance.AgeRange = ConvertFriendlyAgeRangeToEnum((cbAgeRange.SelectedItem as ComboBoxItem).Content.ToString());
        }

        private void CbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Converts the displayed name into the system code stored in the files, for example
            // "Revolution" becomes "RV5". Unknown names become empty, which FindMatches compares
            // literally rather than ignoring.
            SearchInformation.Instance.SystemType = ConvertFriendlySystemTypeToEnum((cbType.SelectedItem as ComboBoxItem).Content.ToString());
        }


        /// <summary>
        /// Lookup from displayed system names to file codes. "Any" is passed through unchanged so
        /// the matchers can recognise it, and every other unknown name returns empty.
        /// </summary>
        private string ConvertFriendlySystemTypeToEnum(string systype)
        {
            try
            {
                switch (systype)
                {
                    case "Any":
                        return "Any";
                    case "Round 5":
                        return "R5";
                    case "Round 3.5":
                        return "R35";
                    case "Revolution":
                        return "RV5";
                    case "Revolution Hybrid 5":
                        return "RH5";
                    case "Revolution Hybrid 3":
                        return "RH3";
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Inverse of the table above. "Any" has no entry here, so it returns an empty string like
        /// any other unknown code.
        /// </summary>
        private string ConvertEnumSystemTypeToFriendly(string systype)
        {
            try
            {
                switch (systype)
                {
                    case "R5":
                        return "Round 5";
                    case "R35":
                        return "Round 3.5";
                    case "RV5":
                        return "Revolution";
                    case "RH5":
                        return "Revolution Hybrid 5";
                    case "RH3":
                        return "Revolution Hybrid 3";
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Lookup from displayed age ranges to the values stored in StructureProperties. Unknown
        /// text breaks out of the switch and reaches the final empty return.
        /// </summary>
        private string ConvertFriendlyAgeRangeToEnum(string agerange)
        {
            try
            {
                switch (agerange)
                {
                    case "Any":
                        return "Any";
                    case "6-23":
                        return "Age6_23";
                    case "2-5":
                        return "Age2_5";
                    case "2-12":
                        return "Age2_12";
                    case "5-12":
                        return "Age5_12";
                    case "9-14":
                        return "Age9_14";
                    case "13+":
                        return "Age13plus";
                    case "14+":
                        return "Age14plus";
                    default:
                        // Breaking here instead of returning sends unknown ranges to the empty
                        // return below.
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Inverse of the age table. Unknown values keep the initial empty string.
        /// </summary>
        private string ConvertEnumAgeRangeToFriendly(string agerange)
        {
            string returnString = string.Empty;
            try
            {
                switch (agerange)
                {
                    case "Age6_23":
                        returnString = "6-23";
                        break;
                    case "Age2_5":
                        returnString = "2-5";
                        break;
                    case "Age2_12":
                        returnString = "2-12";
                        break;
                    case "Age5_12":
                        returnString = "5-12";
                        break;
                    case "Age9_14":
                        returnString = "9-14";
                        break;
                    case "Age13plus":
                        returnString = "13+";
                        break;
                    case "Age14plus":
                        returnString = "14+";
                        break;
                }

                return returnString;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the root folder and, when sub-directory search is on, its direct subfolders plus
        /// their direct subfolders: two levels, not a full recursion. For example, a root with 10
        /// project folders holding 5 folders each yields 1 + 10 + 50 = 61 folders. The argument is
        /// used only for the existence check; the listing uses the singleton's RootDirectory.
        /// </summary>
        private List<string> GetDirectories(string rootDirectory)
        {
            List<string> fullDirectoryList = new List<string>();

            try
            {
                // A missing folder falls through to the final return with the empty list created
                // above.
                if (Directory.Exists(rootDirectory))
                {
                    // First get each project directory (project number directory container)
                    fullDirectoryList = new List<string> { SearchInformation.Instance.RootDirectory };

                    // Get All Directories (project number folders) in the current directory
                    string[] sub_dirs = Directory.GetDirectories(SearchInformation.Instance.RootDirectory);

                    // Go through all the directories (project number folders) and add all directories within each to the directories list
                    List<string[]> dirsWithoutSub = new List<string[]>();
                    // The second level is listed even when sub-directory search is off. A folder
                    // that cannot be read throws, and the catch then returns the list as it stood:
                    // only the root.
                    foreach (string dir in sub_dirs)
                    {
                        dirsWithoutSub.Add(Directory.GetDirectories(dir));
                    }

                    // if user chose to search sub directories and there are any
                    if (SearchInformation.Instance.SearchSubDirectories && sub_dirs.Count() > 0)
                    {

                        // Second-level folders follow all first-level folders in the list, not
                        // their own parents.
                        fullDirectoryList.AddRange(sub_dirs);
                        foreach (string[] dir in dirsWithoutSub)
                        {
                            fullDirectoryList.AddRange(dir);
                        }
                    }

                    // More than 1000 folders cancels the search: after the message an empty list
                    // is returned, so StartSearch scans nothing.
                    if (fullDirectoryList.Count > 1000)
                    {
                        System.Windows.MessageBox.Show("Directory search returned too many directories. Please narrow your search parameters.", "Too many results");
                        return new List<string>();
                    }


                    return fullDirectoryList;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return fullDirectoryList;
        }

        #endregion

        /// <summary>
        /// Copies the tab at _currentDT and the project values into the info panel. Structure-only
        /// rows are hidden for other product types, and the lock state is coloured. Any exception,
        /// such as an index outside the tab list, is written to the console and the panel keeps its
        /// earlier values.
        /// </summary>
        private void UpdateDesignTabInfo()
        {
            
            try
            {
                #region UI Data
                // Non-structure products hide mounting, system and post material. Age range is
                // also hidden for SITE_FURNISHINGS, and shown for every other product type.
                if (_DesignTabData[_currentDT].ProductType.ToUpper() != "STRUCTURE")
                {
                    MountingTypeStack.Visibility = Visibility.Hidden;
                    SystemTypeStack.Visibility = Visibility.Hidden;
                    PostMaterialStack.Visibility = Visibility.Hidden;

                    // Site Furnishings have no Age Range
                    if (_DesignTabData[_currentDT].ProductType.ToUpper() == "SITE_FURNISHINGS")
                        AgeRangeStack.Visibility = Visibility.Hidden;
                    else
                        AgeRangeStack.Visibility = Visibility.Visible;
                }
                else
                {
                    MountingTypeStack.Visibility = Visibility.Visible;
                    AgeRangeStack.Visibility = Visibility.Visible;
                    SystemTypeStack.Visibility = Visibility.Visible;
                    PostMaterialStack.Visibility = Visibility.Visible;
                }

                ProjectNameTb.Text = _ProjectData.ProjectName.ToUpper();

                // Names of 30 characters or more drop to an 11-point font. For example, a
                // 32-character name is shown at 11 and a 29-character name at 12.
                if (ProjectNameTb.Text.Length >= 30)
                    ProjectNameTb.FontSize = 11;
                else
                    ProjectNameTb.FontSize = 12;

                ProjectNumTb.Text = _ProjectData.ProjectNumber;
                RepNameTb.Text = _ProjectData.DealerCompanyName;
                ContactTb.Text = _ProjectData.SalesContactName;
                ProjectPriceTb.Text = _ProjectData.ProjectPrice.ConvertToCurrencyText();
                DesignTabCountTb.Text = string.Format("{0} of {1}", _currentDT + 1, _DesignTabData.Count());
                AgeRangeTb.Text = _DesignTabData[_currentDT].ConvertedAgeRange();
                TabNameTb.Text = _DesignTabData[_currentDT].Header;
                ModelNumberTb.Text = _DesignTabData[_currentDT].StructureNumber;
                SystemTypeTb.Text = _DesignTabData[_currentDT].SystemType;
                MountingTypeTb.Text = _DesignTabData[_currentDT].MountingType;
                ProductTypeTb.Text = _DesignTabData[_currentDT].ProductType;
                // An empty post material is shown as "Steel".
                PostMaterialTb.Text = _DesignTabData[_currentDT].PostMaterial == string.Empty ? PostMaterialTb.Text = "Steel" : PostMaterialTb.Text = _DesignTabData[_currentDT].PostMaterial;
                UZ_LengthTb.Text = _DesignTabData[_currentDT].UseZoneLength;
                UZ_WidthTb.Text = _DesignTabData[_currentDT].UseZoneWidth;
                ElevatedLbl.Content = _DesignTabData[_currentDT].ElevatedCount;
                AccessibleLbl.Content = _DesignTabData[_currentDT].AccessibleCount;
                RampAccessibleLbl.Content = _DesignTabData[_currentDT].RampAccessibleCount;
                GroundCountLbl.Content = _DesignTabData[_currentDT].GroundCount;
                GroundTypesLbl.Content = _DesignTabData[_currentDT].TypeCount;

                // Only colorLocked and colorPutOnHold reach the border below.
                Brush colorLocked = Brushes.LightGreen;
                Brush colorPutOnHold = GraphicsHelper.Converter.GetBrushFromHexString("#FFFFD02B");
                Brush colorInvalid = GraphicsHelper.Converter.GetBrushFromHexString("#FFFA6A6C");
                Brush colorUnlocked = _DesignTabData[_currentDT].LockState == "Locked" ? colorLocked : colorPutOnHold;

                // Lock State
                LockStateTb.Content = _DesignTabData[_currentDT].LockState;
                // Any state other than "LOCKED", compared after upper-casing, gets the hold
                // colour, including "Unlocked".
                if (LockStateTb.Content != null && LockStateTb.Content.ToString().ToUpper() == "LOCKED")
                    LockStateBorder.Background = colorLocked;
                else
                    LockStateBorder.Background = colorPutOnHold;

                // A null lock date or lock price is shown as "---".
                LockDateLbl.Content = _DesignTabData[_currentDT].LockDate == null ? LockDateLbl.Content = "---" : LockDateLbl.Content = _DesignTabData[_currentDT].LockDate;
                LockPriceLbl.Content = _DesignTabData[_currentDT].LockPrice == null ? LockPriceLbl.Content = "---" : LockPriceLbl.Content = _DesignTabData[_currentDT].LockPrice;

                CurrentPriceLbl.Content = _DesignTabData[_currentDT].CurrentPrice;
                #endregion
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Clears the thumbnail image and the whole thumbnail list, not just the entry for one tab.
        /// </summary>
        private void Clearthumbnail()
        {
            _viewName = string.Empty;
            SelectedKCDThumnailImage.Source = null;
            _byteArrayList = new List<byte[]>();
        }

        /// <summary>
        /// Parses one file for the preview panel. A name containing no ".KCD" in any case gets
        /// ".kcd" appended. Reading and decrypting run outside any try, so their exceptions go to
        /// the caller. Project and dealer fields come next, where failures are swallowed. Then
        /// GetDesignTabData, the total price, the custom label and the navigation state; a failure
        /// there returns with the panel partly updated.
        /// </summary>
        private void Open(string filename)
        {
            string designTabCreatorVersion = "Unknown";
            string fileName = filename;

            // Contains matches ".KCD" anywhere in the upper-cased name, so a name that has it
            // before another suffix is left unchanged.
            if (!filename.ToUpper().Contains(".KCD"))
                fileName = filename + ".kcd";

            // Reset Document
            XDocument kcdDocument = null;

            // Load our KCD
            List<string> kcdLines = Utilities.Utilities.ReadTxtListFromFile(fileName);

            // KCD Files no longer need to be opened using streamreader or recompiled. They can be read as XML using the below XDocument.
            string compareKCD = kcdLines[0].Substring(0, 5);
            if (compareKCD != "<?xml")
            {
                string pwd = Security.Decrypt("<KCD_PASSWORD_ENCRYPTED>", PlayDesigner.Utilities.SQL_Quavivan.Salt);
                kcdDocument = AES.DecryptKCDToMemory(fileName, pwd);
            }
            else
                kcdDocument = XDocument.Load(fileName);

            // A null document returns before any state is reset, so the previous file's tabs stay
            // on screen.
            if (kcdDocument == null)
                return;

            // Initialize Design Tab Data
            _byteArrayList = new List<byte[]>();
            
            // Both lists are reset here, before GetDesignTabData, because it appends thumbnails to
            // _byteArrayList rather than replacing it.
            _DesignTabData = new List<DesignTabInformation>();

            // The price starts at zero because each tab's CurrentPriceValue is added to it below.
            _ProjectData = new ProjectData { ProjectPrice = 0.0 };

            try
            {
                // Two child elements with the same name make ToDictionary throw. The whole project
                // block is then skipped and the project fields keep their defaults.
                Dictionary<string, XElement> xrootProjProps = kcdDocument.Root.Elements("ProjectProperties").Elements().ToDictionary(p => p.Name.LocalName);
                Dictionary<string, XAttribute> xrootProjProps2 = kcdDocument.Root.Elements("ProjectProperties").Attributes().ToDictionary(p => p.Name.LocalName);

                _ProjectData.ProjectName = xrootProjProps.ContainsKey("ProjectName") ? xrootProjProps["ProjectName"].Value : string.Empty;
                _ProjectData.ProjectNumber = xrootProjProps.ContainsKey("ProjectNumber") ? xrootProjProps["ProjectNumber"].Value : string.Empty;
                // Project name and number are taken from child elements first and from attributes
                // only when the element form left them empty.
                if (_ProjectData.ProjectName == string.Empty) _ProjectData.ProjectName = xrootProjProps2.ContainsKey("ProjectName") ? xrootProjProps2["ProjectName"].Value : string.Empty;
                if (_ProjectData.ProjectNumber == string.Empty) _ProjectData.ProjectNumber = xrootProjProps2.ContainsKey("ProjectNumber") ? xrootProjProps2["ProjectNumber"].Value : string.Empty;

                // Only the exact text "Yes" turns the Playground Adventures flag on; a missing
                // attribute or any other value leaves it off.
                _ProjectData.PlaygroundAdventure = (xrootProjProps2.ContainsKey("PlayGrndAdv") ? xrootProjProps2["PlayGrndAdv"].Value == "Yes" ? 1 : 0 : 0) == 1;

                if (xrootProjProps.ContainsKey("DealerInformation"))
                {
                    XElement dealerInformation = xrootProjProps["DealerInformation"];

                    // Dealer attributes are read first, and a child element with the same name
                    // fills a field only if the attribute left it empty.
                    foreach (var attrib in dealerInformation.Attributes())
                    {
                        switch (attrib.Name.LocalName)
                        {
                            case "CompanyName":
                                _ProjectData.DealerCompanyName = attrib.Value;
                                break;
                            case "SalesContactName":
                                _ProjectData.SalesContactName = attrib.Value;
                                break;
                        }
                    }

                    var dealerInformationChildren = dealerInformation.Elements().ToDictionary(p => p.Name.LocalName);

                    if (_ProjectData.DealerCompanyName == string.Empty) _ProjectData.DealerCompanyName = dealerInformationChildren.ContainsKey("CompanyName") ? dealerInformationChildren["CompanyName"].Value : string.Empty;
                    if (_ProjectData.SalesContactName == string.Empty) _ProjectData.SalesContactName = dealerInformationChildren.ContainsKey("SalesContactName") ? dealerInformationChildren["SalesContactName"].Value : string.Empty;
                }

                // Element returns null when GeneralOutput is absent, and Elements then throws. The
                // catch leaves PDVerLbl showing its previous content.
                var xrootGeneral = kcdDocument.Root.Element("GeneralOutput");
                var xrootGeneralOutput = from elem in xrootGeneral.Elements() select elem;
                var xrootGeneralOutputList = xrootGeneralOutput.ToList();
                var xrootGeneralDictionary = xrootGeneralOutputList.ToDictionary(p => p.Name.LocalName);

                if (xrootGeneralDictionary.ContainsKey("OutputReports"))
                {
                    XElement xrootOutputReports = xrootGeneralDictionary["OutputReports"];
                    var xrootOutputReportsChildren = from elem in xrootOutputReports.Elements() select elem;
                    var xrootInnerList = xrootOutputReportsChildren.ToList();
                    var xrootInnerDictionary = xrootInnerList.ToDictionary(p => p.Name.LocalName);

                    var xrootOutputReportsAttribs = from attrib in xrootOutputReports.Attributes() select attrib;
                    var xrootAttribListX = xrootOutputReportsAttribs.ToList();
                    var xrootAttribDictionary = xrootAttribListX.ToDictionary(p => p.Name.LocalName);
                    // A missing PlayDesignerVersion attribute gives null here, and reading .Value
                    // throws into the same catch.
                    XAttribute xrootAttributeListX = xrootAttribDictionary.ContainsKey("PlayDesignerVersion") ? xrootAttribDictionary["PlayDesignerVersion"] : null;

                    designTabCreatorVersion = xrootAttributeListX.Value;

                    // "PurchaseManager" inside the version text is shortened to "PM" for the
                    // label.
                    if (designTabCreatorVersion.Contains("PurchaseManager"))
                        designTabCreatorVersion = designTabCreatorVersion.Replace("PurchaseManager", "PM");

                    PDVerLbl.Content = designTabCreatorVersion;
                }
                
            }
            catch
            {
                
            }

            try
            {
                // custom can only become true inside the showBOM block.
                bool custom = false;
                _DesignTabData = GetDesignTabData(kcdDocument);

                // CurrentPriceValue is defined on DesignTabInformation; this sum is what the panel
                // shows as the project price.
                foreach (DesignTabInformation dt in _DesignTabData)
                {
                    _ProjectData.ProjectPrice += dt.CurrentPriceValue;
                }

                // With showBOM false the listing block never runs, so custom stays false and the
                // Custom label always reads "No".
                var showBOM = false;
                if (showBOM)
                {
                    string bomList = "BOM List\n--------------------------------------------------------------------\n";
                    foreach (DesignTabInformation dt in _DesignTabData)
                    {
                        _ProjectData.ProjectPrice += dt.CurrentPriceValue;
                        bomList += string.Format("{0}" + " " + "- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n", dt.StructureNumber);
                        foreach (var comp in dt.DesignTabComponentList)
                        {
                            double price = DesignTabFunctions.GetPriceForPart(comp.Value.PartNumber);
                            bomList += string.Format("[{0}] {1} {2}\n", comp.Value.PartNumber, comp.Value.ComponentName, price);
                            if (comp.Value.PartNumber.ToUpper().Contains("CUST"))
                            {
                                custom = true;
                            }
                        }
                    }
                    var msg = new ScrollerMsgBox("BOM List", bomList, "Courier New", Brushes.WhiteSmoke, 800, 600);
                    msg.ShowDialog();


                }
                // Custom designs are highlighted in bold white on red; otherwise the label returns
                // to plain black on transparent.
                if (custom)
                {
                    CustomTb.Content = "Yes";
                    CustomTb.Background = Brushes.Red;
                    CustomTb.Foreground = Brushes.White;
                    CustomTb.FontWeight = FontWeights.Bold;

                }
                else
                {
                    CustomTb.Content = "No";
                    CustomTb.Background = Brushes.Transparent;
                    CustomTb.Foreground = Brushes.Black;
                    CustomTb.FontWeight = FontWeights.Normal;
                }
                    
                
                // Runs after _DesignTabData is filled, so the panel shows tab _currentDT, which is
                // 0 after a new selection.
                UpdateDesignTabInfo();

                // The navigation buttons are useful only when there is more than one tab, so one
                // tab or none leaves them dimmed and disabled.
                if (_DesignTabData.Count() > 1)
                {
                    ThumbnailNavButtons.IsEnabled = true;
                    ThumbnailNavButtons.IsHitTestVisible = true;
                    ThumbnailNavButtons.Opacity = 1;
                }
                else
                {
                    ThumbnailNavButtons.IsEnabled = false;
                    ThumbnailNavButtons.IsHitTestVisible = false;
                    ThumbnailNavButtons.Opacity = .4;
                }

                DesignTabInfo.Visibility = Visibility.Visible;
            }
            catch { return; }
        }

        /// <summary>
        /// Builds one DesignTabInformation per DesignTab element. A tab gets its properties, lock
        /// state, thumbnail, colour scheme, price overrides, components, surface-mount totals,
        /// counts and price. Children are read by position: the first must carry the structure
        /// attributes and the second the lock attributes. A missing required key or element throws
        /// out of this method, and Open's catch then drops the whole file. As a side effect
        /// thumbnails are appended to _byteArrayList and shown.
        /// </summary>
        private List<DesignTabInformation> GetDesignTabData(XDocument xDocument)
        {
            string designTabCreatorVersion = "Unknown";
            var returnList = new List<DesignTabInformation>();

            // Only direct children of the root named exactly "DesignTab" are taken, in document
            // order; that order becomes the navigation order.
            var xrootDesignTab = (from elem in xDocument.Root.Elements()
                                  where elem.Name == "DesignTab"
                                  select elem);

            var xrootDesignTabList = xrootDesignTab.ToList();

            int IDcounter = 0;

            // Files from earlier PlayDesigner Versions may not have this data
            var xrootGeneral = xDocument.Root.Element("GeneralOutput");
            var xrootGeneralOutput = from elem in xrootGeneral.Elements() select elem;
            var xrootGeneralOutputList = xrootGeneralOutput.ToList();
            var xrootGeneralDictionary = xrootGeneralOutputList.ToDictionary(p => p.Name.LocalName);

            // The version is read only when OutputReports exists; otherwise every tab records
            // "Unknown".
            if (xrootGeneralDictionary.ContainsKey("OutputReports"))
            {   
                XElement xrootOutputReports = xrootGeneralDictionary["OutputReports"];
                var xrootOutputReportsChildren = from elem in xrootOutputReports.Elements() select elem;
                var xrootInnerList = xrootOutputReportsChildren.ToList();
                var xrootInnerDictionary = xrootInnerList.ToDictionary(p => p.Name.LocalName);

                var xrootOutputReportsAttribs = from attrib in xrootOutputReports.Attributes() select attrib;
                var xrootAttribListX = xrootOutputReportsAttribs.ToList();
                var xrootAttribDictionary = xrootAttribListX.ToDictionary(p => p.Name.LocalName);
                XAttribute xrootAttributeListX = xrootAttribDictionary.ContainsKey("PlayDesignerVersion") ? xrootAttribDictionary["PlayDesignerVersion"] : null;
                
                designTabCreatorVersion = xrootAttributeListX.Value;
            }

            // Tabs are handled one at a time, and each one's result is appended to returnList at
            // the end of its loop pass.
            foreach (var dt in xrootDesignTabList)
            {
                var childElements = from elem in dt.Elements() select elem;

                var returnDT = new DesignTabInformation();

                var childList = childElements.ToList();
                // The first child element supplies the structure attributes, whatever its name.
                // Its attribute names become dictionary keys, and the lookups below throw
                // KeyNotFoundException for any missing key.
                var structPropAttribList = childList[0].Attributes().ToList();
                Dictionary<string, string> structData = new Dictionary<string, string>();

                foreach (var attrib in structPropAttribList)
                {
                    structData.Add(attrib.Name.ToString(), attrib.Value);
                }

                // Files without DrawnBy get "---" so the lookup below cannot fail.
                if (!structData.ContainsKey("DrawnBy")) // Version 2.0
                {
                    structData.Add("DrawnBy", "---");
                }

                // The second child element is taken as the lock record. Its first attribute is
                // read as the lock value and its second, if present, as the lock date.
                var designLockAttribList = childList[1].Attributes().ToList();
                returnDT.PlayDesignerVer = designTabCreatorVersion;
                // The tab's first attribute supplies both the header and, further down, the
                // StructureName used in the tag.
                returnDT.Header = dt.Attributes().First() != null ? dt.Attributes().First().Value.ToString() : "";
                returnDT.AgeRange = structData["AgeRange"];
                returnDT.PostMaterial = structData["PostMaterial"];

                // Playground Adventures option from Project Properties, set through the KCD Extract
                if (structData.ContainsKey("PlayGrndAdv"))
                {
                    // Text that cannot be parsed leaves value at 0, so no Playground Adventures
                    // sign is added further down.
                    Double.TryParse(structData["PlayGrndAdv"], out double value);
                    returnDT.PlaygroundAdvPrice = value;
                }

                returnDT.StructureNumber = structData["StructureNumber"];
                returnDT.DrawnBy = structData["DrawnBy"];
                returnDT.SystemType = structData["SystemType"];
                returnDT.ProductType = structData["ProductType"];
                
                // Non structures report no system type
                if (returnDT.ProductType.ToUpper() != "STRUCTURE")
                    returnDT.SystemType = "None";

                returnDT.MountingType = structData["MountingType"];

                string width = structData["UseZoneWidth"];
                string length = structData["UseZoneLength"];
                double width_ceiling = Math.Ceiling(Convert.ToDouble(width));
                double length_ceiling = Math.Ceiling(Convert.ToDouble(length));
                returnDT.UseZone = string.Format("{0}' x {1}'", width_ceiling, length_ceiling);
                returnDT.UseZoneLength = Math.Round(length_ceiling,0).ToString() + " FT";
                returnDT.UseZoneWidth = Math.Round(width_ceiling,0).ToString() + " FT";
                returnDT.ElevatedCount = structData["ElevatedCount"];
                returnDT.AccessibleCount = structData["AccessibleCount"];
                returnDT.RampAccessibleCount = structData["RampAccessibleCount"];
                returnDT.GroundCount = structData["GroundCount"];
                returnDT.TypeCount = structData["TypeCount"];

                // These stay empty for unlocked tabs.
                string priceFromKCD = string.Empty;
                string dateFromKCD = string.Empty;
                // An empty lock value means unlocked. Otherwise the value is decrypted with
                // Security.Decrypt, split on '~', and only the first field is used as the locked
                // price.
                if (designLockAttribList[0].Value.ToString() != "")
                {
                    // The salt without its last three characters
                    string salt = PlayDesigner.Utilities.SQL_Quavivan.Salt.Substring(0, PlayDesigner.Utilities.SQL_Quavivan.Salt.Length - 3);
                    string dlEnc = designLockAttribList[0].Value;
                    string dlDec = Security.Decrypt(dlEnc, salt);
                    string[] dlValues = dlDec.Split('~');
                    string dlVal = dlValues[0];
                    // An empty first field is priced at zero, which the test below treats as no
                    // lock.
                    priceFromKCD = dlVal != string.Empty ? Convert.ToDouble(dlVal).ConvertToCurrencyText() : 0.0.ConvertToCurrencyText();

                    string DT_LockDate = string.Empty;
                    // The lock date is optional; without a second attribute it stays empty and the
                    // tab counts as unlocked.
                    if (designLockAttribList.Count > 1) DT_LockDate = designLockAttribList[1].Value;

                    if (DT_LockDate != string.Empty)
                    {
                        string dateEnc = DT_LockDate;
                        string dateDec = Security.Decrypt(dateEnc, salt);
                        string[] dateValues = dateDec.Split('~');
                        string dlDate = dateValues[0];
                        dateFromKCD = dlDate;
                    }
                    else
                        dateFromKCD = string.Empty;

                    // A tab is Locked only with both a non-empty date and a price text other than
                    // "$0.00". For example, a price of 1500 with no date gives Unlocked, and
                    // LockDate and LockPrice are then not set.
                    if (dateFromKCD != string.Empty && priceFromKCD != "$0.00")
                    {
                        returnDT.DesignLock = true;
                        returnDT.LockState = "Locked";
                        returnDT.LockDate = dateFromKCD;
                        returnDT.LockPrice = priceFromKCD;
                    }
                    else
                    {
                        returnDT.DesignLock = false;
                        returnDT.LockState = "Unlocked";
                    }
                }
                else { returnDT.DesignLock = false; returnDT.LockState = "Unlocked"; }
                
                // Capture the StructureName from the DT Tag
                string structureName = dt.Attributes().First() != null ? dt.Attributes().First().Value.ToString() : "";
                returnDT.StructureName = structureName;

                // PULL THUMBNAIL STUFF
                var xrootThumbnailESC = dt.Elements("ThumbnailImage");
                var xrootThumbnail = xrootThumbnailESC != null ? xrootThumbnailESC : null;

                var thumbnailAttribs = from data in xrootThumbnail.Descendants("ByteArray").Attributes() select data;

                // A tab has a thumbnail when it has a ThumbnailImage element. The base64 text is
                // the first attribute of the first ByteArray descendant; without one, First()
                // throws and the whole file is dropped.
                if (xrootThumbnail.Count() > 0)
                {
                    returnDT.ByteArray = Convert.FromBase64String(thumbnailAttribs.First().Value);
                    returnDT.StructureImage.Source = ByteToImage(returnDT.ByteArray);
                    RenderOptions.SetBitmapScalingMode(returnDT.StructureImage, BitmapScalingMode.HighQuality);
                    _byteArrayList.Add(Convert.FromBase64String(thumbnailAttribs.First().Value));
                    // Each tab redraws the preview from _byteArrayList[_currentDT]; with
                    // _currentDT at 0 that is the first thumbnail collected.
                    SelectedKCDThumnailImage.Source = ByteToImage(_byteArrayList[_currentDT]);
                    RenderOptions.SetBitmapScalingMode(SelectedKCDThumnailImage, BitmapScalingMode.HighQuality);
                }
                else
                {
                    // Clearthumbnail empties _byteArrayList, so a tab without a thumbnail also
                    // discards the thumbnails collected for earlier tabs.
                    Clearthumbnail();
                }
                
                IDcounter++;

                #region Color Scheme
                // Each row under ColorScheme is read positionally, prefix from its first attribute
                // and colour from its last. A repeated prefix keeps its first colour.
                var xrootColorsetting = from colorsetting in dt.Elements()
                                        where colorsetting.Name == "ColorScheme"
                                        select colorsetting;

                foreach (var colorrow in xrootColorsetting.Elements())
                {
                    string colorprefix = colorrow.Attributes().First().Value;
                    string colorvalue = colorrow.Attributes().Last().Value;

                    PlayDesignerData.COLOR.ColorableItem designTabColorableItem = new PlayDesignerData.COLOR.ColorableItem
                    {
                        Prefix = colorprefix,
                        ColorValue = colorvalue
                    };

                    if (!returnDT.DesignTabColorScheme.ContainsKey(colorprefix))
                        returnDT.DesignTabColorScheme.Add(colorprefix, designTabColorableItem);
                }
                #endregion
                #region Component 2D

                var xrootComponent = from comp2d in dt.Elements()
                                     where comp2d.Name == "Component2D"
                                     select comp2d;

                // Defaults kept when the overrides carry no such values; the values read below are
                // held only in these locals.
                string PriceCode = "0";
                string totalPrice = "0";
                string CostCode = string.Empty;

                var xrootPO = dt.Elements("PriceOverrides");

                // The block runs only when some PriceOverrides element has child elements.
                if (xrootPO != null && xrootPO.Elements("LineItem") != null)
                {
                    if (xrootPO.Elements().Count() > 0)
                    {
                        // Two storage layouts exist. With more than one attribute, each named
                        // attribute is decrypted on its own. With a single attribute, its
                        // decrypted text is split on '|' and every part is decrypted again, and
                        // positions 2 to 4 supply total, cost percent and cost code.
                        foreach (var attrib in xrootPO.Attributes())
                        {
                            // Values are either stored in separate attributes or packed into a single one
                            if (xrootPO.Attributes().Count() > 1)
                            {
                                switch (attrib.Name.ToString())
                                {
                                    case "Total":
                                        totalPrice = Security.Decrypt(attrib.Value, "<PRICE_OVERRIDE_KEY>");
                                        break;

                                    case "CostPercent":
                                        PriceCode = Security.Decrypt(attrib.Value, "<PRICE_OVERRIDE_KEY>");
                                        break;

                                    case "CostCode":
                                        CostCode = Security.Decrypt(attrib.Value, "<PRICE_OVERRIDE_KEY>");
                                        break;
                                }
                            }
                            else
                            {
                                // The split needs at least five parts; fewer make the indexing
                                // below throw, which the caller's catch turns into a dropped file.
                                List<string> unscrew = Security.Decrypt(attrib.Value, "<PRICE_OVERRIDE_KEY>").Split('|').ToList();
                                List<string> displayValues = new List<string>();
                                foreach (var item in unscrew)
                                {
                                    displayValues.Add(Security.Decrypt(item, "<PRICE_OVERRIDE_KEY>"));
                                }

                                totalPrice = displayValues[2];
                                PriceCode = displayValues[3];
                                CostCode = displayValues[4];
                            }
                        }

                        // A placeholder entry so the log is never empty when it is not refreshed
                        // from the database.
                        List<PricingOverride> lastOverrideLog = new List<PricingOverride> { new PricingOverride() };

                        // Here to bypass code in development mode
                        bool verifyPricingData = false;

                        // With verifyPricingData false the database check is skipped and PriceCode
                        // keeps the value read from the file.
                        if (verifyPricingData)
                        {
                            lastOverrideLog = Utilities.SQL_Quavivan.GetPricingOverrideLog();

                            // A null log is retried with a ThreadDelay between calls until a list
                            // comes back.
                            while (lastOverrideLog == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                lastOverrideLog = Utilities.SQL_Quavivan.GetPricingOverrideLog();
                            }

                            string checkPrice = "0";
                            if (lastOverrideLog.Count > 0 && lastOverrideLog[0] != null)
                                checkPrice = lastOverrideLog[0].CostPercent.ToString();
                            else
                                lastOverrideLog = new List<PricingOverride> { new PricingOverride() };

                            if (PriceCode != checkPrice) { PriceCode = checkPrice; }
                        }

                        // Position of the line item, used to pair it with the same position in the
                        // override log.
                        int lineItemCount = 0;
                        foreach (var lineItem in xrootPO.Elements("LineItem"))
                        {
                            // The element name is always "LineItem" here, so every override
                            // records that text as its DesignTab.
                            var pOv = new PricingOverride { DesignTab = lineItem.Name.ToString() };
                            string LIdesc = string.Empty;
                            string LIovr = string.Empty;
                            string LIperc = string.Empty;

                            // A first attribute named "Data" holds the packed form: decrypt, split
                            // on '|', decrypt each part, then positions 2, 3 and 4 give
                            // description, override and percent. Otherwise each field has its own
                            // encrypted attribute.
                            if (lineItem.Attributes().First().Name == "Data")
                            {
                                var xrootLineItemData = lineItem.Attributes().First();
                                var unscrewData = Security.Decrypt(xrootLineItemData.Value, "<PRICE_OVERRIDE_KEY>").Split('|').ToList();

                                List<string> outsInTheOpen = new List<string>();
                                foreach (var item in unscrewData)
                                {
                                    outsInTheOpen.Add(Security.Decrypt(item, "<PRICE_OVERRIDE_KEY>"));
                                }

                                LIdesc = outsInTheOpen[2];
                                LIovr = outsInTheOpen[3];
                                LIperc = outsInTheOpen[4];
                            }
                            else
                            {
                                // Each separate attribute is optional; a missing one leaves its
                                // field empty, and the raw attribute is tried below.
                                if (lineItem.Attribute("Description") != null) LIdesc = Security.Decrypt(lineItem.Attribute("Description").Value, "<PRICE_OVERRIDE_KEY>");
                                if (lineItem.Attribute("Override") != null) LIovr = Security.Decrypt(lineItem.Attribute("Override").Value, "<PRICE_OVERRIDE_KEY>");
                                if (lineItem.Attribute("Percent") != null) LIperc = Security.Decrypt(lineItem.Attribute("Percent").Value, "<PRICE_OVERRIDE_KEY>");
                            }

                            // Description - might not exist in KCDs
                            if (LIdesc == string.Empty && lineItem.Attribute("Description") != null) pOv.Description = lineItem.Attribute("Description").Value;
                            else { pOv.Description = LIdesc; }
                            // Override
                            if (LIovr == string.Empty) pOv.Override = Convert.ToDouble(lineItem.Attribute("Override").Value);
                            else
                            {
                                // Decrypted text is parsed as the override. The raw Override
                                // attribute is used only when decryption yielded empty text, and
                                // it must exist then or Convert throws.
                                pOv.Override = Convert.ToDouble(LIovr);

                                if (verifyPricingData)
                                {
                                    double verifyOverride = 0.0;
                                    try
                                    {
                                        if (lastOverrideLog.Count >= lineItemCount - 1)
                                            verifyOverride = lastOverrideLog[lineItemCount].Override;
                                    }
                                    catch { }

                                    // this is not for a designlock - this is to see if the overrides don't match
                                    if (pOv.Override != verifyOverride)
                                    {
                                        string message = string.Format
                                            ("The Price Override in the KCD does not match the database. Update Price override with the value listing in the database?");
                                        MessageBoxResult result = System.Windows.MessageBox.Show(message, "Price Override Discrepancy", MessageBoxButton.YesNo, MessageBoxImage.Question);

                                        if (result == MessageBoxResult.Yes)
                                        {
                                            System.Windows.MessageBox.Show(string.Format
                                            ("The pricing override in the KCD file does not match the pricing override logged in the database. Setting the override amount from {0} to {1}", LIovr, verifyOverride));
                                            pOv.Override = verifyOverride;
                                        }
                                    }
                                }
                            }
                            // Percent
                            if (LIperc == string.Empty)
                            {
                                // Same fallback for the percent: the raw attribute when no
                                // decrypted value exists.
                                pOv.Percent = Convert.ToDouble(lineItem.Attribute("Percent").Value);
                            }
                            else
                            {
                                pOv.Percent = Convert.ToDouble(LIperc);
                            }

                            // Each line item replaces the list with a one-element list, so after
                            // the loop PricingOverrides holds only the last line item.
                            returnDT.DT_Counts.PricingOverrides = new List<PricingOverride> { pOv };
                            lineItemCount++;
                        }
                    }
                }

                // Components are loaded from this library folder by file name.
                string playLibraryPath = _MainWindow.LibraryPath;

                foreach (var comp in xrootComponent)
                {
                    // PULL FILENAME
                    string fileName = comp.Element("FileName").Value;

                    // PULL REVISION NUMBER FROM FILE
                    string fileNameRevision = "0";
                    // The lookup uses the file name as saved, before the replacement log below
                    // renames it. A component that is not found ends with a message and is
                    // skipped.
                    var foundComp = Utilities.Utilities.LoadComponent2D(fileName, playLibraryPath);

                    if (foundComp != null)
                        fileNameRevision = foundComp.Revision;

                    // PULL FAMILY
                    string family = ComponentDataDictionary.Instance.ContainsKey(fileName) ? ComponentDataDictionary.Instance[fileName].Family : string.Empty;

                    // PULL ACTIVEMOUNTENUM
                    string tempMount = comp.Element("ActiveMount").Value;

                    // PULL DESIGN HEIGHT
                    int designHeight = Convert.ToInt32(comp.Element("DesignHeight").Value.ToString());

                    // PULL QTY OVERRIDE
                    int quantityOverride = comp.Element("QtyOverride") == null ? 0 : Convert.ToInt32(comp.Element("QtyOverride").Value.ToString());

                    // PULL ID
                    Guid componentID = new System.Guid(comp.Element("ID").Value);

                    // PULL FLAG
                    string flag = comp.Element("Flag") != null ? comp.Element("Flag").Value : string.Empty;

                    // PULL FLAG COLOR
                    string flagColor = comp.Element("FlagColor") != null ? comp.Element("FlagColor").Value : string.Empty;
                    // Add Pipe Box
                    string pipeBoxSetting = comp.Element("NEPIPBOX") != null ? comp.Element("NEPIPBOX").Value : "0";
                    // PULL ACTIVEMOUNTENUM
                    ActiveMountEnum ame = ActiveMountEnum.NONE;
                    // Mount text is compared in upper case; unknown text keeps NONE.
                    switch (tempMount.ToUpper())
                    {
                        case "IN_GROUND": { ame = ActiveMountEnum.IN_GROUND; } break;
                        case "SURFACE_MOUNT": { ame = ActiveMountEnum.SURFACE_MOUNT; } break;
                        case "NONE": { ame = ActiveMountEnum.NONE; } break;
                    }

                    // PULL PARTNUMBER
                    string partNumb = comp.Element("PartNumber").Value.ToString();

                    // REPLACE COMPONENT IF THERE WAS A FILE REVISION
                    if (_MainWindow.ReplacementLogXML.ContainsKey(fileName))
                        fileName = _MainWindow.ReplacementLogXML[fileName].NewFileName;

                    // The library component supplies family, footings and posts, while the file
                    // supplies ID, height, quantity override, flag and mount.
                    var returnComp = foundComp;

                    // Missing library files are reported one message box at a time and left out of
                    // the tab.
                    if (returnComp == null)
                    {
                        System.Windows.MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fileName));
                        continue;
                    }

                    // Surface-mount parts are totalled only for non-post families, or for post
                    // families whose file name contains "-SM" or whose mounting type is "Any".
                    // They are grouped by part number first within this component, then across the
                    // tab in SurfaceMountDictionary.
                    if (ame == ActiveMountEnum.SURFACE_MOUNT)
                    {
                        // Non-post components, or posts made for surface mount
                        if (!returnComp.Family.Contains("Posts") || (returnComp.Family.Contains("Posts") && (returnComp.FileName.Contains("-SM") || returnComp.MountingType == "Any")))
                        {
                            //only adds footing files with -SM tag, unless AnyPost
                            Dictionary<string, SurfaceMountType> dict = new Dictionary<string, SurfaceMountType>();

                            // For example, two EFO footing points of part P with quantities 2 and
                            // 3: the first creates P with Qty 2, the second adds 3, and after
                            // grouping Quantity becomes 5.
                            foreach (var sm in returnComp.FootingPoints)
                            {
                                SurfaceMountType smt = new SurfaceMountType { PartNumber = sm.SM_PartNumber, SystemType = returnComp.SystemType, Description = sm.SM_Description, Dependents = new Dictionary<Guid, string> { { returnComp.ID, returnComp.ComponentName } } };
                                // Extended footings (EFO, EFR) copy the quantity into Qty. A zero
                                // quantity is raised to 1 unless the part is "None".
                                smt.Quantity = Convert.ToInt32(sm.SM_Qty);

                                // Extended footings carry the actual quantity
                                if (sm.FootingType == "EFO" || sm.FootingType == "EFR") smt.Qty = smt.Quantity;

                                // if this isnt already set to one, the concrete calc will change and mess up all of the PostCaps
                                if (smt.Quantity == 0 && smt.PartNumber != "None") smt.Quantity = 1;

                                // Within one component, a repeated part adds its Quantity to the
                                // first entry's Qty and records this component as a dependent
                                // once.
                                if (!dict.ContainsKey(smt.PartNumber))
                                    dict.Add(sm.SM_PartNumber, smt);
                                else
                                {
                                    dict[sm.SM_PartNumber].Qty += smt.Quantity;

                                    if (!dict[sm.SM_PartNumber].Dependents.ContainsKey(returnComp.ID))
                                        dict[sm.SM_PartNumber].Dependents.Add(returnComp.ID, returnComp.ComponentName);
                                }
                            }

                            // "None" parts are dropped here, and Quantity is set from the
                            // accumulated Qty, truncated to an integer.
                            foreach (var sm in dict)
                            {
                                if (sm.Key.ToString() == "None") continue;
                                else
                                {
                                    // The cast truncates; for example a Qty of 4.8 gives a
                                    // Quantity of 4.
                                    sm.Value.Quantity = (int)sm.Value.Qty;
                                    // A new part number is added with its dependents. An existing
                                    // one gains this component's Qty. In both cases the dependent
                                    // is recorded once.
                                    if (!returnDT.DT_Counts.SurfaceMountDictionary.ContainsKey(sm.Key))
                                    {
                                        returnDT.DT_Counts.SurfaceMountDictionary.Add(sm.Key, sm.Value);
                                        if (!returnDT.DT_Counts.SurfaceMountDictionary[sm.Key].Dependents.ContainsKey(sm.Value.Dependents.First().Key))
                                            returnDT.DT_Counts.SurfaceMountDictionary[sm.Key].Dependents.Add(sm.Value.Dependents.First().Key, sm.Value.Dependents.First().Value);
                                    }
                                    else
                                        returnDT.DT_Counts.SurfaceMountDictionary[sm.Key].Qty += sm.Value.Qty;

                                    //add dependents even if it found the matching SM_PN
                                    if (!returnDT.DT_Counts.SurfaceMountDictionary[sm.Key].Dependents.ContainsKey(sm.Value.Dependents.First().Key))
                                        returnDT.DT_Counts.SurfaceMountDictionary[sm.Key].Dependents.Add(sm.Value.Dependents.First().Key, sm.Value.Dependents.First().Value);
                                }
                            }
                        }
                    }

                    // Footings and posts come from the library component, with empty lists when it
                    // has none.
                    var component2D = new Component2D
                    {
                        ID = componentID,
                        FileName = fileName,
                        Flag = flag,
                        Revision = fileNameRevision,
                        PartNumber = partNumb,
                        DesignHeight = designHeight,
                        QtyOverride = quantityOverride,
                        ActiveMount = ame,
                        FootingPoints = returnComp.FootingPoints != null ? returnComp.FootingPoints : new List<DT.FootingPoint>(),
                        PostLocations = returnComp.PostLocations != null ? returnComp.PostLocations : new List<DT.PostInformation>(),
                    };

                    // "4" and "6" each set exactly one pipe-box flag; "0" and any other value
                    // leave both untouched.
                    if (pipeBoxSetting != "0")
                    {
                        if (pipeBoxSetting == "4") { component2D.NEPIPBOX4 = true; component2D.NEPIPBOX6 = false; }
                        else if (pipeBoxSetting == "6") { component2D.NEPIPBOX4 = false; component2D.NEPIPBOX6 = true; }
                    }

                    if (flagColor != string.Empty)
                    {
                        // A colour string the converter rejects falls back to black.
                        try { component2D.FlagColor = GraphicsHelper.Converter.GetBrushFromHexString(flagColor); }
                        catch { component2D.FlagColor = System.Windows.Media.Brushes.Black; }
                    }

                    // Saved PostIDs are applied by position only when the file lists exactly as
                    // many posts as the library component. The first saved ID goes to the first
                    // post location, and so on. A count mismatch keeps the library's IDs.
                    var XpostLocationsESC = comp.Element("PostLocations");
                    
                    if (XpostLocationsESC != null)
                    {
                        // If the File doesnt have PostID saved, update it to match the current returnComp
                        List<Guid> listofGuids = new List<Guid>();

                        foreach (var compPostID in XpostLocationsESC.Elements("PostInformation"))
                        {
                            // POST ID
                            Guid postID = new System.Guid(compPostID.Element("PostID").Value);

                            listofGuids.Add(postID);
                        }

                        if (listofGuids.Count == component2D.PostLocations.Count)
                        {
                            // This is a KCD that was saved with PostIDs.  Replace what is in returnComp.PostLocations.
                            var pPostInfo = new List<DT.PostInformation>();
                            for (int po = 0; po < component2D.PostLocations.Count; po++)
                            {
                                var nPostInfo = component2D.PostLocations[po];
                                nPostInfo.PostID = listofGuids[po];
                                pPostInfo.Add(nPostInfo);
                            }

                            component2D.PostLocations = pPostInfo;
                        }
                    }

                    // For a known file, the library part number replaces the saved one unless the
                    // saved one ends in "-NT"; for example "X-NT" is kept as saved. Unknown files
                    // are reported and skipped. Substring needs at least three characters in the
                    // saved part number.
                    if (ComponentDataDictionary.Instance.ContainsKey(fileName) && partNumb.Substring(partNumb.Length - 3, 3) != "-NT")
                        component2D.PartNumber = ComponentDataDictionary.Instance[fileName].Partnumber;
                    else if (ComponentDataDictionary.Instance.ContainsKey(fileName) && partNumb.Substring(partNumb.Length - 3, 3) == "-NT")
                        component2D.PartNumber = partNumb;
                    else
                    {
                        System.Windows.MessageBox.Show(string.Format("Cannot find the file: {0}. This KCD file contains invalid or discontinued files.", fileName));
                        continue;
                    }

                    // AccessoryLocations must exist. Only its first entry is used: an ID looked up
                    // among this tab's components, which, when found, becomes a single
                    // AccessoryInformation.
                    var accLocations = comp.Element("AccessoryLocations").Elements();
                    if (accLocations.Count() > 0)
                    {
                        // The accessory value must be the text of another component's ID element
                        // in the same tab, or no accessory is recorded.
                        string PostCapID = accLocations.First().Value;
                        var findPostElements = from cap in xrootComponent
                                               where cap.Element("ID").Value == PostCapID
                                               select cap;
                        if (findPostElements.Count() > 0)
                            component2D.AccessoryLocations = new List<AccessoryInformation> { new AccessoryInformation { AccessoryID = new Guid(findPostElements.First().Element("ID").Value) } };
                    }

                    #region Color Overrides

                    // Colour overrides start empty and are filled only when the component has a
                    // ColorOverrides element; the first colour per prefix wins.
                    component2D.ColorOverrides = new Dictionary<string, string>();
                    if (comp.Element("ColorOverrides") != null)
                    {
                        var componentColorList = comp.Element("ColorOverrides").Elements().ToList();
                        foreach (var elem in componentColorList)
                        {
                            string compPrefix = elem.Attribute("Prefix").Value;
                            string compColor = elem.Attribute("Color").Value;
                            if (!component2D.ColorOverrides.ContainsKey(compPrefix)) component2D.ColorOverrides.Add(compPrefix, compColor);
                        }


                        // The mesh entry is read only inside the ColorOverrides block.
                        string EMeshBrushName = string.Empty;
                        string EMeshColorPrefix = string.Empty;

                        if (comp.Element("MeshColors") != null)
                        {
                            if (comp.Element("MeshColors").Attribute("BrushName") != null)
                            {
                                EMeshBrushName = comp.Element("MeshColors").Attribute("BrushName").Value;
                            }
                            if (comp.Element("MeshColors").Attribute("Prefix") != null)
                            {
                                EMeshColorPrefix = comp.Element("MeshColors").Attribute("Prefix").Value;
                            }
                            // The mesh brush replaces the colour of an existing prefix only; it
                            // never adds a new prefix.
                            if (EMeshColorPrefix != string.Empty && EMeshBrushName != string.Empty)
                            {
                                if (component2D.ColorOverrides.ContainsKey(EMeshColorPrefix))
                                {
                                    component2D.ColorOverrides[EMeshColorPrefix] = EMeshBrushName;
                                }
                            }
                        }


                    }

                    // Components are keyed by their ID text; a repeated ID keeps the first
                    // component.
                    if (!returnDT.DesignTabComponentList.ContainsKey(component2D.ID.ToString()))
                    {
                        returnDT.DesignTabComponentList.Add(component2D.ID.ToString(), component2D);
                    }
                    #endregion
                }
                #endregion

                #region Merge 540407 into one line item
                // All 540407 parts, and the 540407x5 packs counted as 5 each, are collapsed into
                // one line. For example, one 540407 with Qty 3 and one 540407x5 give 8, stored as
                // Qty 1 plus QtyOverride 7 so that Qty + QtyOverride is still 8.
                var posts540 = new List<Component2D>();
                int totalPosts540 = 0;
                foreach (Component2D comp in returnDT.DesignTabComponentList.Values)
                {
                    if (comp.PartNumber == "540407")
                    {
                        totalPosts540 += comp.Qty + comp.QtyOverride;
                        posts540.Add(comp);
                    }
                    else if (comp.PartNumber == "540407x5")
                    {
                        totalPosts540 += 5;
                        posts540.Add(comp);
                    }
                }
                // The originals are removed by ID before the merged line is added under a new
                // GUID.
                if (posts540.Count() > 0)
                {
                    foreach (Component2D post in posts540)
                    {
                        returnDT.DesignTabComponentList.Remove(post.ID.ToString());
                    }
                    // The merged line has fixed name, file and part number and carries no mount,
                    // so no surface-mount price is added for it.
                    Component2D mergePosts540 = new Component2D
                    {
                        ID = Guid.NewGuid(),
                        ComponentName = "Border Timber w/ Stake",
                        FileName = "540400-BorderTimber_FemalePivot",
                        PartNumber = "540407",
                        Qty = 1,
                        QtyOverride = totalPosts540 - 1,
                    };
                    returnDT.DesignTabComponentList.Add(mergePosts540.ID.ToString(), mergePosts540);
                }
                #endregion

                // PULL COUNTS
                // Some files may be missing Structure Properties if the file came from an external source
                try
                {
                    // These counts feed the hardware lines of GetDesignTabCounts. A missing
                    // attribute or element throws part-way, keeping the counts already set and
                    // leaving the rest at their defaults; the error is only logged. CollarCountR35
                    // is optional and becomes 0 when absent.
                    returnDT.DT_Counts.CollarCount = Convert.ToInt32(dt.Element("StructureProperties").Attribute("CollarCount").Value);

                    //Inserted as blank field for file backward and forward compatibility
                    if (dt.Element("StructureProperties").Attribute("CollarCountR35") != null)
                        returnDT.DT_Counts.CollarCountR35 = Convert.ToInt32(dt.Element("StructureProperties").Attribute("CollarCountR35").Value);
                    else
                        returnDT.DT_Counts.CollarCountR35 = 0;

                    returnDT.DT_Counts.DTD_HW2_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("DTD_HW2_Count").Value);
                    returnDT.DT_Counts.DTD_HW3_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("DTD_HW3_Count").Value);
                    returnDT.DT_Counts.ETE_HW_Count = Convert.ToInt32(dt.Element("StructureProperties").Attribute("ETE_HW_Count").Value);
                    returnDT.DT_Counts.EHW = Convert.ToInt32(dt.Element("StructureProperties").Attribute("EHW").Value);
                    returnDT.DT_Counts.EHW_Override = Convert.ToInt32(dt.Element("StructureProperties").Attribute("EHW_Override").Value);
                    returnDT.DT_Counts.Powdercoat_Colors = Convert.ToInt32(dt.Element("ColorCounts").Attribute("Powdercoat_Colors").Value);
                    returnDT.DT_Counts.PlayTuff_Colors = Convert.ToInt32(dt.Element("ColorCounts").Attribute("PlayTuff_Colors").Value);
                    returnDT.DT_Counts.SystemType = dt.Element("StructureProperties").Attribute("SystemType").Value;
                    returnDT.DT_Counts.ProductType = dt.Element("StructureProperties").Attribute("ProductType").Value;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                // Playground Adventures option from Project Properties, set through the KCD Extract
                if (returnDT.PlaygroundAdvPrice > 0)
                {
                    // A positive Playground Adventures price adds one sign line whose
                    // PriceOverride is that price.
                    Component2D PGA = new Component2D
                    {
                        ID = Guid.NewGuid(),
                        ComponentName = "Playground Adventures Sign w/ Subscription",
                        FileName = "A2-1313-SUB",
                        PartNumber = "A2-1313-SUB",
                        PriceOverride = returnDT.PlaygroundAdvPrice,
                        Qty = 1,
                    };
                    returnDT.DesignTabComponentList.Add(PGA.ID.ToString(), PGA);
                }

                // The tag pairs name and number with the same random suffix. For example, "Tower",
                // "S-100" and 12345 give "Tower_12345|S-100_12345". GetDesignTabCounts uses it as
                // the BOM header name.
                double rand = PlayDesigner.Utilities.Utilities.GetRandomNumber(10000, 99999);
                string designTabTag = string.Format("{0}_{2}|{1}_{2}", returnDT.StructureName, returnDT.StructureNumber, rand);
                returnDT.Tag = designTabTag;

                // GetDesignTabCounts returns dt.DT_Counts itself, so this keeps the same object,
                // now holding the price text and BOM.
                returnDT.DT_Counts = GetDesignTabCounts(returnDT);
                returnDT.CurrentPrice = returnDT.DT_Counts.CurrentRetailPrice;

                returnList.Add(returnDT);
            }

            return returnList;
        }

        /// <summary>
        /// Prices a tab. It adds collars, three tube hardware lines, elliptical hardware by system
        /// type, powder-coat and PlayTuff charges, then each component's price times quantity plus
        /// its surface-mount parts. The summed price overrides are added at the end. The formatted
        /// total and the component list are written into dt.DT_Counts, which is returned.
        /// </summary>
        public DesignTabDataCounts GetDesignTabCounts(DesignTabInformation dt)
        {
            string designTabName = dt.Tag.ToString();

            // GetPriceForPartNumber receives the main window through dt.MainWindow, so it is set
            // first.
            dt.MainWindow = _MainWindow;

            // Return Object
            double instanceOfPrice = 0.0;
            // Surface-mount amounts are kept here as well as in the main total, for the summary
            // text below.
            double surfaceMountTotal = 0.0;

            // Price To DPN Sales Dictionary
            Dictionary<string, PartsTableExt> PriceComparisonDictionary = new Dictionary<string, PartsTableExt>();

            // Collar 
            double collarTotal = 44.0;
            // Collars cost 44.0 unless the system type selects a catalogue price. R5 and RH5 use
            // the round-5 collar, R35 and RH3 the 3.5 collar, and any other type, such as RV5,
            // keeps 44.0.
            double collar35Total = DesignTabFunctions.GetPriceForPart("HS-1004-R35");
            double collar5Total = DesignTabFunctions.GetPriceForPart("HS-1004-R");

            if (dt.SystemType == "R5" || dt.SystemType == "RH5") collarTotal = collar5Total;
            else if (dt.SystemType == "R35" || dt.SystemType == "RH3") collarTotal = collar35Total;

            // For example, an R5 tab with 6 collars at price p contributes 6p.
            double returnCollarCount = collarTotal * dt.DT_Counts.CollarCount;

            // Backwards compatibility of DT_Counts V4.0 and V5.0 resulted in missing CollarCountR35
            if (dt.DT_Counts.CollarCountR35 > 0) returnCollarCount += collar35Total * dt.DT_Counts.CollarCountR35;

            // CollarCountR35 collars are always priced at the 3.5 collar rate on top of the main
            // count.
            instanceOfPrice += returnCollarCount;

            // LJ Tube
            double HW2pricing = DesignTabFunctions.GetPriceForPart("HS-1100-2");
            string HW2pricingStr = HW2pricing.ConvertToCurrencyText();
            string HW2hwqtyStr = (HW2pricing * dt.DT_Counts.DTD_HW2_Count).ConvertToCurrencyText();
            // Each tube line is its part price times the tab's count, for example 4 tubes at 10.0
            // add 40.0.
            double returnHW2 = HW2pricing * dt.DT_Counts.DTD_HW2_Count;
            instanceOfPrice += returnHW2;

            // 2.0x3.5 Tube
            double HW3pricing = DesignTabFunctions.GetPriceForPart("HS-1100-3");
            string HW3pricingStr = HW3pricing.ConvertToCurrencyText();
            string HW3hwqtyStr = (HW3pricing * dt.DT_Counts.DTD_HW3_Count).ConvertToCurrencyText();
            double returnHW3 = HW3pricing * dt.DT_Counts.DTD_HW3_Count;
            instanceOfPrice += returnHW3;

            // 2.5" OD Tube
            double ETE_H2_pricing = DesignTabFunctions.GetPriceForPart("1236-H2");
            string ETE_H2_pricingStr = ETE_H2_pricing.ConvertToCurrencyText();
            string ETE_H2hwqtyStr = (ETE_H2_pricing * dt.DT_Counts.ETE_HW_Count).ConvertToCurrencyText();
            double returnETE = ETE_H2_pricing * dt.DT_Counts.ETE_HW_Count;
            instanceOfPrice += returnETE;

            // Ellipticals
            double PP = 99999;
            // The elliptical price depends on the system type in DT_Counts. Any other type keeps
            // 99999, which is then multiplied by EHW; an EHW of 0 still adds nothing.
            if (dt.DT_Counts.SystemType == "R5") PP = DesignTabFunctions.GetPriceForPart("HS-1007-R5");
            else if (dt.DT_Counts.SystemType == "R35") PP = DesignTabFunctions.GetPriceForPart("HS-1007-R35");
            else if (dt.DT_Counts.SystemType == "RH3" || dt.DT_Counts.SystemType == "RH5") PP = DesignTabFunctions.GetPriceForPart("HS-1007-RH");
            else if (dt.DT_Counts.SystemType == "RV5") PP = DesignTabFunctions.GetPriceForPart("HS-1007-RV");
            string PPstr = PP.ConvertToCurrencyText();
            string EPPQtystr = (PP * dt.DT_Counts.EHW).ConvertToCurrencyText();
            // EHW_Override is read by GetDesignTabData but is not part of this product.
            double returnSYS = PP * dt.DT_Counts.EHW;
            instanceOfPrice += returnSYS;

            double priceOverride = 0.0;

            // One override is taken as is; several are summed. The total is added after all other
            // items, and a negative override lowers the price.
            if (dt.DT_Counts.PricingOverrides.Count > 0)
            {
                priceOverride = dt.DT_Counts.PricingOverrides.First().Override;

                if (dt.DT_Counts.PricingOverrides.Count > 1)
                {
                    priceOverride = 0.0;
                    foreach (var poItem in dt.DT_Counts.PricingOverrides)
                    {
                        priceOverride += poItem.Override;
                    }
                }

                string printPriceOverride = priceOverride.ConvertToCurrencyText();
            }

            // Powder Coat
            double powderPrice = 0.0;
            // Each charge is a single flat price added once: powder coat above 4 colours, PlayTuff
            // above 2. For example, 5 powder-coat colours add one SC_Powdercoat price, and 4 add
            // nothing.
            if (dt.DT_Counts.Powdercoat_Colors > 4)
                powderPrice = DesignTabFunctions.GetPriceForPart("SC_Powdercoat");

            // Play Tuff
            double playTuffPrice = 0.0;
            if (dt.DT_Counts.PlayTuff_Colors > 2)
                playTuffPrice = DesignTabFunctions.GetPriceForPart("SC_PlayTuff");

            instanceOfPrice += powderPrice + playTuffPrice;

            // BOM
            var componentList = dt.DesignTabComponentList.Values.ToList();
            int lineCounter = 1;
            // Every component adds price × (Qty + QtyOverride) plus its surface-mount parts;
            // quantity overrides do not scale surface-mount parts.
            foreach (Component2D comp in componentList)
            {
                StackPanel sp = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };

                string comp2DName = "Unknown";
                // The display name falls back to "Unknown" when the file is not in the component
                // dictionary or has no name.
                if (ComponentDataDictionary.Instance.ContainsKey(comp.FileName) && ComponentDataDictionary.Instance[comp.FileName].Name != null) comp2DName = ComponentDataDictionary.Instance[comp.FileName].Name;
                string nameStr = comp.FileName;
                string hStr = comp.DesignHeight.ToString();
                string revStr = comp.Revision;
                string qtyStr = comp.Qty.ToString();
                // The component's own price comes from DesignTabFunctions, while surface-mount
                // parts are priced through GetPriceForPartNumber.
                double price = DesignTabFunctions.GetPriceForPart(comp.PartNumber);

                #region Officially Get Surface MT Price
                List<PartsTableExt> listOfSurfaceMountItems = new List<PartsTableExt>();
                double smPrice = 0.0;
                // Only surface-mounted components with footing points add mount parts. Post
                // families count only when the file name contains "-SM"; other post files add
                // nothing, and non-post families always count.
                if (comp.ActiveMount == ActiveMountEnum.SURFACE_MOUNT)
                {
                    if (comp.FootingPoints.Count() > 0)
                    {
                        //pull back a list of surface mounts
                        foreach (var sm in comp.FootingPoints)
                        {
                            var s = sm;
                            // Family is upper-cased, so "Posts" and "POSTS" are treated alike,
                            // while the "-SM" file-name test is case-sensitive.
                            if (comp.Family.ToUpper().Contains("POSTS") && comp.FileName.Contains("-SM"))
                            {
                                double smQty = s.Qty * Convert.ToInt32(comp.Qty);
                                // The tab's system type is passed so that the round-5 post plate
                                // can add its under-coat price.
                                double smSubPrice = GetPriceForPartNumber(dt.MainWindow, sm.SM_PartNumber, dt.SystemType);
                                PartsTableExt pText = new PartsTableExt { PartNumber = sm.SM_PartNumber, Price = smSubPrice, Qty = smQty };
                                if (sm.SM_PartNumber.ToUpper() != "NONE" && smSubPrice != 99999)
                                {
                                    // Parts named "NONE" and parts returning the 99999 not-found
                                    // price are skipped. For example, a part at 20.0 with SM_Qty 4
                                    // on a component of Qty 2 adds 160.0.
                                    smPrice += smSubPrice * Convert.ToDouble(s.SM_Qty) * Convert.ToInt32(comp.Qty);
                                    listOfSurfaceMountItems.Add(pText);
                                }
                            }
                            else if (!comp.Family.ToUpper().Contains("POSTS"))
                            {
                                double smQty = s.Qty * Convert.ToInt32(comp.Qty);
                                double smSubPrice = GetPriceForPartNumber(dt.MainWindow, sm.SM_PartNumber, dt.SystemType);
                                PartsTableExt pText = new PartsTableExt { PartNumber = sm.SM_PartNumber, Price = smSubPrice, Qty = smQty };
                                if (sm.SM_PartNumber.ToUpper() != "NONE" && smSubPrice != 99999)
                                {
                                    smPrice += smSubPrice * Convert.ToDouble(s.SM_Qty) * Convert.ToInt32(comp.Qty);
                                    listOfSurfaceMountItems.Add(pText);
                                }
                            }
                        }

                        //financials could be different for each designtab so wont reference the financial data pulled from its product
                        //pulled directly from the footings
                        foreach (var smItem in listOfSurfaceMountItems)
                        {
                            // Repeated surface-mount part numbers are merged into one entry with
                            // their quantities summed.
                            if (smItem.PartNumber.ToUpper() != "NONE")
                            {
                                if (!PriceComparisonDictionary.ContainsKey(smItem.PartNumber))
                                    PriceComparisonDictionary.Add(smItem.PartNumber, smItem);
                                else
                                    PriceComparisonDictionary[smItem.PartNumber].Qty += smItem.Qty;
                            }
                        }
                    }
                }
                #endregion
                // Diagnostic console listing, which runs only when printTest is true.
                var printTest = false;
                if (printTest)
                {
                    Console.WriteLine(string.Format("{0} {1}", comp.ComponentName, price));
                    if (listOfSurfaceMountItems.Count > 0)
                    {
                        Console.WriteLine(string.Format("Surface Mount Items:"));
                        foreach (var sm in listOfSurfaceMountItems)
                            Console.WriteLine(string.Format("{0} {1}", sm.PartNumber, sm.Price));
                    }
                }


                // The component price and its surface-mount amount both enter the tab total; the
                // surface-mount amount is also kept separately.
                instanceOfPrice += price * (comp.Qty + comp.QtyOverride);
                instanceOfPrice += smPrice;
                surfaceMountTotal += smPrice;

                lineCounter++;
            }

            string collarTotalStr = returnCollarCount.ConvertToCurrencyText();
            string HW2totalStr = HW2hwqtyStr;
            string HW3totalStr = HW3hwqtyStr;
            string ETE_H2totalStr = ETE_H2hwqtyStr;
            string EPPTotalStr = EPPQtystr;
            string strOverride = priceOverride.ConvertToCurrencyText();
            string powderStr = powderPrice.ConvertToCurrencyText();
            string tuffStr = playTuffPrice.ConvertToCurrencyText();
            string surfaceStr = surfaceMountTotal.ConvertToCurrencyText();
            // The overrides are applied last. For example, 1000.0 of parts with a -150.0 override
            // gives a price text for 850.0.
            string priceString = string.Format("{0}", (instanceOfPrice + priceOverride).ConvertToCurrencyText());
            string BOMheader = string.Format("BOM - {0}", designTabName);

            // The price is stored as formatted text; GetDesignTabData copies it into CurrentPrice.
            dt.DT_Counts.CurrentRetailPrice = priceString;
            dt.DT_Counts.BOM = componentList;
            return dt.DT_Counts;
        }

        /// <summary>
        /// Returns 99999 as the not-found price when the part has no price or pricing is hidden.
        /// TOOL-, BERM and UC_METALUXE parts cost 0.0, matched in upper case. The round-5 post
        /// plate AE-7190-R5 on R5 or RH5 systems adds its under-coat part price. An exception
        /// returns the price reached so far.
        /// </summary>
        public static double GetPriceForPartNumber(MainWindow mw, string partNumber, string SystemType)
        {
            double price = 99999;
            try
            {
                // Containment, not equality, so any part number containing these texts, in any
                // case, is free.
                if (partNumber.ToUpper().Contains("TOOL-") || partNumber.ToUpper().Contains("BERM"))
                    price = 0.0;
                else if (partNumber.ToUpper().Contains("UC_METALUXE"))
                    price = 0.0;
                else
                {
                    // The catalogue price is used only when the part is listed and pricing is
                    // switched on in PDU.Instance.
                    if (ComponentPricing.ComponentPrices.ContainsKey(partNumber) && PDU.Instance.ShowPricing)
                        price = ComponentPricing.ComponentPrices[partNumber];

                    // Round 5 post plates include the under coat
                    if ((SystemType.ToUpper() == "R5" || SystemType.ToUpper() == "RH5") && partNumber == "AE-7190-R5")
                    {
                        // For example, a plate at 100.0 with an under coat at 15.0 returns 115.0
                        // for R5 or RH5, and 100.0 for other systems.
                        double underCoatPrice = DesignTabFunctions.GetPriceForPart("AE-7190-R5UC");
                        return price + underCoatPrice;
                    }

                    return price;
                }
            }
            catch { }

            return price;
        }

        /// <summary>
        /// Reads the tab's structure attributes, then its DesignLock attributes. Each lock value is
        /// decrypted and split on '~'. Field 0 holds the value, and fields 1 to 4 must equal
        /// structure number, system type, project name and project number. Any exception, including
        /// fewer than five fields, returns "---".
        /// </summary>
        private string GetLockStateFromString(XElement dt)
        {
            var xroot = dt.Elements("StructureProperties");
            var xrootProjProps = (from element in xroot.Attributes() select element);

            var structAttribList = xrootProjProps.ToList();

            DesignTabDataExt ddext = new DesignTabDataExt();
            // Only the attribute names listed in the switch are stored; any other attribute is
            // ignored.
            foreach (var attrib in structAttribList)
            {
                ddext.PostMaterial = "Steel";
                switch (attrib.Name.ToString())
                {
                    case "AgeRange": ddext.AgeRange = attrib.Value; break;
                    case "StructureNumber": ddext.StructureNumber = attrib.Value; break;
                    case "DrawnBy": ddext.DrawnBy = attrib.Value; break;
                    case "SystemType": ddext.SystemType = attrib.Value; break;
                    case "MountingType": ddext.MountingType = attrib.Value; break;
                    case "PostMaterial": ddext.PostMaterial = attrib.Value; break;
                    case "UseZoneLength": ddext.UseZoneLength = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT"; break;
                    case "UseZoneWidth": ddext.UseZoneWidth = Math.Round(Convert.ToDouble(attrib.Value), 0).ToString() + " FT"; break;
                    case "ElevatedCount": ddext.ElevatedCount = attrib.Value; break;
                    case "AccessibleCount": ddext.AccessibleCount = attrib.Value; break;
                    case "RampAccessibleCount": ddext.RampAccessibleCount = attrib.Value; break;
                    case "GroundCount": ddext.GroundCount = attrib.Value; break;
                    case "TypeCount": ddext.TypeCount = attrib.Value; break;

                }
            }

            var xroot2 = dt.Elements("DesignLock");
            var dlElems = xroot2 != null ? xroot2 : null;

            try
            {
                // A tab without DesignLock skips the check and returns the default LockState of
                // the new DesignTabDataExt.
                if (dlElems.Count() != 0)
                {
                    bool matchDTInfo = false;
                    bool matchByLogCheck = false;
                    string kcdPrice = string.Empty;
                    string kcdDate = string.Empty;

                    // Only the first DesignLock element's attributes are read.
                    foreach (var attrib in dlElems.First().Attributes())
                    {
                        switch (attrib.Name.LocalName)
                        {
                            case "LockValue":

                                if (attrib.Value != string.Empty)
                                {
                                    ddext.LockState = "Locked";
                                    string priceEncrypted = attrib.Value;
                                    kcdPrice = priceEncrypted;

                                    // The price field is the first element of the split result;
                                    // fields 1 to 4 identify the tab and project the lock was
                                    // written for.
                                    string priceDecrypted = Security.Decrypt(priceEncrypted, "<DESIGN_LOCK_KEY>");
                                    string[] priceValues = priceDecrypted.Split('~');
                                    string priceVal = priceValues[0];

                                    // _ProjectData must already hold the current file's project
                                    // name and number, or this comparison fails.
                                    if (priceValues[1].ToString() == ddext.StructureNumber && priceValues[2].ToString() == ddext.SystemType && priceValues[3].ToString() == _ProjectData.ProjectName && priceValues[4].ToString() == _ProjectData.ProjectNumber)
                                        matchDTInfo = true;
                                }

                                break;

                            case "LockDate":

                                if (attrib.Value != string.Empty)
                                {
                                    string dateEncrypted = attrib.Value;
                                    kcdDate = dateEncrypted;

                                    string dateDecrypted = Security.Decrypt(dateEncrypted, "<DESIGN_LOCK_KEY>");
                                    string[] dateValues = dateDecrypted.Split('~');
                                    string dateVal = dateValues[0];
                                    if (dateVal != string.Empty)
                                        ddext.LockDate = dateVal;

                                    // The date carries the same four identifying fields, checked
                                    // separately so that each half of the lock is verified.
                                    if (dateValues[1].ToString() == ddext.StructureNumber && dateValues[2].ToString() == ddext.SystemType && dateValues[3].ToString() == _ProjectData.ProjectName && dateValues[4].ToString() == _ProjectData.ProjectNumber)
                                        matchByLogCheck = true;
                                }

                                break;
                        }

                        // The state is recomputed after each attribute. For example, with
                        // LockValue read first, the price is set and the date is still empty, so
                        // no branch applies and "Locked" from above stays. After LockDate, both
                        // are set: any field mismatch gives "Invalid DesignLock", full agreement
                        // gives "Locked".
                        if (kcdPrice != string.Empty && kcdDate != string.Empty && (matchDTInfo == false || matchByLogCheck == false)) { ddext.LockState = "Invalid DesignLock"; }
                        else if (kcdPrice == string.Empty && kcdDate == string.Empty) { ddext.LockState = "Unlocked"; }
                        else if (kcdPrice != string.Empty && kcdDate != string.Empty && matchDTInfo != false && matchByLogCheck != false) { ddext.LockState = "Locked"; }
                    }
                }

                // If only one of price and date is set after the last attribute, the earlier
                // "Locked" or the default state is returned unchanged.
                return ddext.LockState;
            }
            catch { return "---"; }
        }

        /// <summary>
        /// Decodes image bytes into a BitmapImage. Empty input returns null, null input throws
        /// inside Count and returns null through the catch, and data that cannot be decoded is
        /// logged and returns null.
        /// </summary>
        public static ImageSource ByteToImage(byte[] imageData)
        {
            try
            {
                // Count() here is the LINQ extension, equivalent to Length for an array.
                if (imageData.Count() != 0)
                {
                    BitmapImage biImg = new BitmapImage();
                    // The stream is not disposed, because a BitmapImage with the default cache
                    // option may still read from it after EndInit.
                    MemoryStream ms = new MemoryStream(imageData);
                    biImg.BeginInit();
                    biImg.StreamSource = ms;
                    biImg.EndInit();

                    return biImg;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                return null;
            }
        }

        /// <summary>
        /// A mouse press on the list clears the selection and hides the preview and navigation
        /// controls.
        /// </summary>
        private void lbFoundFiles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListBox)
                {
                    ListBox lb = sender as ListBox;

                    // Setting the index to -1 raises SelectionChanged, whose handler ignores index
                    // -1, so nothing is reopened.
                    lb.SelectedIndex = -1;
                    _SelectedFile = string.Empty;
                    Clearthumbnail();

                    DesignTabInfo.Visibility = Visibility.Hidden;
                    ThumbnailNavButtons.Opacity = .4;
                    ThumbnailNavButtons.IsEnabled = false;
                    ThumbnailNavButtons.IsHitTestVisible = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Pressing Enter while NavTb has focus jumps to the typed tab number; an empty box is
        /// ignored and other keys are not handled.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (NavTb.IsFocused)
                {
                    switch (e.Key)
                    {
                        case Key.Return:
                            {
                                if (NavTb.Text != string.Empty)
                                    Submit();
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Same path check and close as the Open button, but also raises _OpenSelect so the caller
        /// can tell that a single design tab was requested.
        /// </summary>
        private void BtnOpenDesignTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_SelectedFile != string.Empty)
                {
                    string Fullname = string.Empty;
                    foreach (string foundFile in _MatchingFullnames)
                    {
                        if (foundFile == _SelectedFullname)
                        {
                            Fullname = foundFile;
                        }
                    }

                    if (File.Exists(Fullname))
                    {
                        _SelectedFile = Fullname;
                        _OpenFile = true;
                        // OpenSelect is raised together with OpenFile, so callers that test
                        // OpenFile alone still see an open request.
                        _OpenSelect = true;
                        Close();
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion     
    }
}
