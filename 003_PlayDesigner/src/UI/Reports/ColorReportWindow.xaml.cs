/*
 * Builds color reports for design tabs: each Component2D on a DesignPanel is paired by ID with its
 * Component3D, each mesh name is mapped to a colorable prefix, and the scheme color plus any
 * per-component override is shown as rows of WPF controls or as text copied to the clipboard.
 * Posts and post caps first get a derived override color, kept in a per-call dictionary keyed by
 * component ID. One constructor fills a single panel; the other builds a tab per open DesignTab
 * whose Tag feeds the search, reset, export and PDF handlers. The PDF path reads those controls
 * back by child position and draws 25 rows per page.
 */
using HelixToolkit.Wpf;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

using PlayDesigner.Data_Structures;

using PlayDesignerData;
using PlayDesignerData.COLOR;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using GraphicsHelper;
using System.Diagnostics;
using Microsoft.Win32;
using PlayDesigner.Utilities;
using PlayDesigner.UI.Helpers;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Documents;

namespace PlayDesigner.UI.Reports
{
    /// <summary>
    /// Interaction logic for ColorReportWindow.xaml
    /// </summary>
    public partial class ColorReportWindow : Window
    {
        #region "Class Variables"
        /// <summary>
        /// Owner window; it supplies the support folder used to load color data, its tabControl
        /// items become report tabs in the multi-tab constructor, and it is asked to reload color
        /// data from XML when this window closes.
        /// </summary>
        private MainWindow _MainWindow;
        private bool _AdministratorRights = false;
        private bool _AddItemMode = false;
        private int _PageNumber = 1;
        /// <summary>
        /// Set from the lines combo box in LinesCb_SelectionChanged; a text that does not parse as
        /// an integer leaves TryParse's default of 0 here.
        /// </summary>
        private int _PageSize = 24;
        /// <summary>
        /// LinesCb_SelectionChanged does nothing unless this count is above zero, so the combo box
        /// only repopulates once this holds a positive value.
        /// </summary>
        private int _RecordCount = 0;
        private string _ActiveSearch = "Category";
        private bool _ShowInactive = false;
        private string _SelectedCategory = "All";
        private string _SelectedManufacturer = "All";
        /// <summary>
        /// Static, so one Windows Forms timer is shared by every instance of this window;
        /// DelayTimer_Write starts it and DelayTimer_Tick stops it and clears the status line.
        /// </summary>
        private static Timer DelayTimer = new System.Windows.Forms.Timer();
        private Boolean _AffectMain = false;
        /// <summary>
        /// Set by the single-tab constructor; in the multi-tab window it stays unset until
        /// PrintToPDFBtn_Click assigns each tab in turn, and Generate_ColorListText(bool) reads it
        /// directly.
        /// </summary>
        private DesignTab _DesignTab = null;
        /// <summary>
        /// Chooses between control rows and plain text at construction; when true,
        /// Window_ContentRendered does not wire Enter-to-search on the two search boxes.
        /// </summary>
        private Boolean _TextOnlyReport = false;
        #endregion
        public string ErrorMessage { get; set; }
        #region "Form Functions"
        /// <summary>
        /// Single-tab form. Color data and color schemes must be loaded before any population,
        /// because PopulateColorListStack resolves prefixes, color names and brushes through
        /// ColorManager. The project tabs are collapsed, and that visibility is the switch every
        /// search, reset, export and PDF handler uses to target ColorListStack instead of the
        /// per-tab panels.
        /// </summary>
        public ColorReportWindow(MainWindow mw, DesignTab dt, bool TextOnlyReport)
        {
            this.InitializeComponent();
            this._MainWindow = mw;
            this._DesignTab = dt;
            this._TextOnlyReport = TextOnlyReport;
            // The file name is appended by plain string concatenation, so SupportPath is expected
            // to end with a path separator.
            string filename = this._MainWindow.SupportPath + @"ColorData.xml";
            ColorManager.Instance.ReadListFromXML(filename, false);
            ColorManager.ReadColorSchemesFromXML(this._MainWindow.SupportPath);
            // Collapsed tabs make SearchFunction, ResetSearch, ExportBtn_Click,
            // Color_SearchBtn_Click and PrintToPDFBtn_Click take their single-panel branch and
            // work on _DesignTab with ColorListStack.
            ProjectTabControl.Visibility = Visibility.Collapsed;
            if (!TextOnlyReport)
            {
                // With the tabs collapsed, SearchFunction calls PopulateColorListStack for
                // _DesignTab with textOutput false, so the panel gets control rows and the search
                // boxes, still empty here, filter nothing.
                this.SearchFunction(ColorListStack, true);
            }
            else
            {
                // Text mode: PopulateColorListStack replaces the panel's content with one Courier
                // New TextBox holding the whole report and also puts that text on the clipboard.
                this.PopulateColorListStack(this._DesignTab, ColorListStack, this._ActiveSearch, this._PageNumber, this._TextOnlyReport);
            }
        }
        /// <summary>
        /// Multi-tab form. After loading the same color data, it creates one TabItem per DesignTab
        /// found in the main window's tab control, each with its own scrolling vertical StackPanel,
        /// and fills every tab immediately. The two branches differ only in the textOutput flag
        /// passed to PopulateColorListStack.
        /// </summary>
        public ColorReportWindow(MainWindow mw, Boolean TextOnlyReport)
        {
            this.InitializeComponent();
            this._MainWindow = mw;
            this._TextOnlyReport = TextOnlyReport;
            string filename = this._MainWindow.SupportPath + @"ColorData.xml";
            ColorManager.Instance.ReadListFromXML(filename, false);
            ColorManager.ReadColorSchemesFromXML(this._MainWindow.SupportPath);
            // Visible tabs route every later search, reset, export and PDF request through the
            // per-tab Tag lists instead of ColorListStack.
            ProjectTabControl.Visibility = Visibility.Visible;
            ProjectTabControl.SelectionChanged += this.ProjectTabControl_SelectionChanged;

            if (!TextOnlyReport)
            {
                // Create Separate Tabls for each project
                foreach (var tabitem in mw.tabControl.Items)
                {
                    // Main-window items that are not DesignTab instances come back null from the
                    // cast and get no report tab.
                    DesignTab dt = tabitem as DesignTab;
                    if (dt != null)
                    {
                        TabItem titem = new TabItem() { Header = dt.KCD_Data.HeaderName };
                        StackPanel listpanel = new StackPanel() { Orientation = Orientation.Vertical };
                        ScrollViewer scroller = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible };
                        scroller.Content = listpanel;
                        titem.Content = scroller;
                        // Order matters: index 0 holds the DesignTab and index 1 the StackPanel;
                        // every handler that walks the tabs checks both types at those indexes
                        // before casting, and skips the tab otherwise.
                        titem.Tag = new List<Object>() { dt ,listpanel };

                        // Control rows are built here; each tab's panel later becomes the source
                        // for that tab's PDF in PrintToPDFBtn_Click.
                        PopulateColorListStack(dt, listpanel, this._ActiveSearch, this._PageNumber, false);
                        ProjectTabControl.Items.Add(titem);
                    }
                }
            }
            else
            {
                // Create Separate Tabls for each project
                foreach (var tabitem in mw.tabControl.Items)
                {
                    DesignTab dt = tabitem as DesignTab;
                    if (dt != null)
                    {
                        TabItem titem = new TabItem() { Header = dt.KCD_Data.HeaderName };
                        StackPanel listpanel = new StackPanel() { Orientation = Orientation.Vertical };
                        ScrollViewer scroller = new ScrollViewer() { VerticalScrollBarVisibility = ScrollBarVisibility.Visible };
                        scroller.Content = listpanel;
                        titem.Content = scroller;
                        titem.Tag = new List<Object>() { dt, listpanel };

                        // Text mode per tab: each tab's panel gets a text box, and because each
                        // call also sets the clipboard, the clipboard holds the last tab's text
                        // once the loop finishes.
                        PopulateColorListStack(dt, listpanel, this._ActiveSearch, this._PageNumber, true);
                        ProjectTabControl.Items.Add(titem);
                    }
                }
            }
        }
        private void ProjectTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// Enter-key search is wired to both search boxes only for control-row reports; in
        /// text-only reports the boxes get no KeyDown handler here.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (!this._TextOnlyReport)
            {
                this.PartNumberTb.KeyDown += SearchTb_KeyDown;
                this.NameSearchTb.KeyDown += SearchTb_KeyDown;
            }
        }
        /// <summary>
        /// Enter in either box reruns the search. In multi-tab mode SearchFunction ignores the
        /// panel argument and repopulates every tab's panel from its Tag.
        /// </summary>
        private void SearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SearchFunction(ColorListStack, false);
            }
        }
        /// <summary>
        /// Changing the lines-per-page choice resets to page 1 and repopulates the single panel for
        /// _DesignTab, using the current search text; nothing happens while _RecordCount is zero or
        /// when the sender is not a ComboBox.
        /// </summary>
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && this._RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                // The page size comes from the selected ComboBoxItem's Content text, so the item
                // contents must be numeric strings such as 24.
                string val = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();

                Int32.TryParse(val, out int pageValue);
                this._PageSize = pageValue;
                this._PageNumber = 1;

                this.PopulateColorListStack(this._DesignTab, ColorListStack, this._ActiveSearch, this._PageNumber, false);
            }
        }
        /// <summary>
        /// Reloading the main window's color data on close lets it pick up the color XML that this
        /// window read through ColorManager.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this._MainWindow.GetColorDataFromXML();
        }
        #endregion
        #region "Functions"
        /// <summary>
        /// Creates a read-only, non-hit-testable TextBox whose width, margin and horizontal content
        /// alignment are copied from a template button, so text cells line up with button-styled
        /// column headers. The caller's tagText is stored in Tag for later identification.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, string tagText, Brush foreground, Button button, StackPanel destinationStack)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                IsReadOnly = true,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Foreground = foreground,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
        }
        /// <summary>
        /// Same layout rule as the other overload, but the caller picks background, read-only state
        /// and visibility, and the new TextBox is returned so the caller can change or wire it
        /// after it is added to the panel.
        /// </summary>
        private TextBox CreateTextBoxInStackPanel(string text, string tagText, Brush background, Brush foreground, Boolean isreadonly, Button button, StackPanel destinationStack, Visibility vis)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = button.Width,
                FontWeight = FontWeights.Normal,
                IsReadOnly = isreadonly,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = background,
                Foreground = foreground,
                Visibility = vis,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
            return tb;
        }
        /// <summary>
        /// Clears the target panel, then for each Component2D on the tab's DesignPanel, sorted by
        /// Family, derives any post override color, applies the part-number and name filters, and
        /// emits a header plus one row per mesh whose prefix has a scheme entry. Rows are controls
        /// or, when textOutput is true, lines in one text box copied to the clipboard. Any
        /// exception is caught and written to the console, leaving whatever was already added.
        /// </summary>
        private void PopulateColorListStack(DesignTab _DesignTab, StackPanel ColorListStack, string OrderBy, int pageNumber, Boolean textOutput)
        {
            try
            {
                // Maps a component ID to a dictionary whose only key used here is Posts_, holding
                // a derived post color name. Entries for accessory IDs are added while their post
                // is processed, so an accessory sees its post's color only when it comes after the
                // post in the Family order.
                Dictionary<Guid, Dictionary<string, string>> posts = new Dictionary<Guid, Dictionary<string, string>>();

                ColorListStack.Children.Clear();
                string sOutput = string.Empty;
                int linetype = 0;
                // Every label and text box in a row uses this height, so header and mesh rows
                // share the same 26-unit line height.
                double height = 26;
                // LINQ OrderBy is a stable sort, so components within the same Family keep their
                // DesignPanel child order.
                var ChildrenElements = _DesignTab.DesignPanel.Children.Cast<UIElement>()
                    .Where(elem => elem is Component2D)
                    .OrderBy(elem => (elem as Component2D).Family);
                foreach (var item in ChildrenElements)
                {
                    string meshText = string.Empty;
                    string headerText = string.Empty;
                    StackPanel lineitem = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };
                    Component2D c2d = item as Component2D;
                    c2d.Save();
                    // The 3D counterpart is found by the shared ID; its Geometry dictionary
                    // supplies the mesh names listed for this component.
                    Component3D c3d = DesignTabFunctions.GetComponent3DFromID(_DesignTab, c2d.ID);

                    if (c2d != null)
                    {
                        List<AdvColorData> postList = new List<AdvColorData>();
                        // Only POSTS and POST CAPS families, compared after upper-casing, gather
                        // post color data from their dependent components.
                        if (c2d.Family.ToUpper() == "POSTS" || c2d.Family.ToUpper() == "POST CAPS")
                        {
                            // Dependent components are resolved in the DesignTab found by walking
                            // up from c2d, not through the _DesignTab parameter.
                            DesignTab fDT = Utilities.Utilities.FindParent<DesignTab> (c2d);
                            foreach (Guid postid in c2d.DependentComponents)
                            {
                                Component2D d2d = DesignTabFunctions.GetComponent2DFromID(fDT, postid);
                                if (d2d != null)
                                {
                                    if (d2d.PostLocations.Count > 0)
                                    {
                                        foreach (PostInformation postinfo in d2d.PostLocations)
                                        {
                                            // A post location counts when its PostID string equals
                                            // this component's ID string and it carries a
                                            // non-empty override color.
                                            if (c2d.ID.ToString() == postinfo.PostID.ToString() && postinfo.PostOverrideColor != string.Empty)
                                            {
                                                AdvColorData advData = new AdvColorData()
                                                {
                                                    PostOverrideColor = postinfo.PostOverrideColor,
                                                    Post2D = c2d,
                                                    Dependent2D = d2d
                                                };
                                                if (advData.Post2D != null)
                                                {
                                                    Component3D dataTo3D = DesignTabFunctions.GetComponent3DFromID(fDT, advData.Post2D.ID) as Component3D;
                                                    if (dataTo3D != null)
                                                    {
                                                        advData.Post3D = dataTo3D;
                                                        advData.PostPrefixes = DesignTabFunctions.GetPrefixColorListForComponent(dataTo3D);
                                                    }
                                                    postList.Add(advData);
                                                    // Stops at the first matching location, so each
                                                    // dependent component contributes at most one entry
                                                    // to postList.
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Only components with at least one matching post location get a Posts_
                        // entry, which later drives the post override branch of the mesh rows.
                        if (postList.Count > 0)
                        {
                            if (!posts.ContainsKey(c2d.ID))
                            {
                                posts.Add(c2d.ID, new Dictionary<string, string>());

                            }
                            if (!posts[c2d.ID].ContainsKey("Posts_"))
                            {
                                // One entry: the location's PostOverrideColor is the starting
                                // value, replaced when the first prefix of the 3D component has a
                                // prefix and brush value whose color maps to a non-empty name
                                // under Posts_. For example a location color Red whose 3D brush
                                // maps to Blue stores Blue; with no 3D component the location's
                                // Red is stored.
                                if (postList.Count == 1)
                                {
                                    AdvColorData postData = postList.First();
                                    if (postData.Post3D != null)
                                    {
                                        string prefix = "Posts_";
                                        string prefixCheck = postData.PostPrefixes.First().Prefix;
                                        string brushValue = postData.PostPrefixes.First().BrushValue;
                                        if (prefixCheck != string.Empty && brushValue != string.Empty)
                                        {
                                            string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                            if (colorName != string.Empty)
                                            {
                                                postData.PostOverrideColor = colorName;
                                            }
                                        }
                                    }
                                    posts[c2d.ID].Add("Posts_", postData.PostOverrideColor);
                                    // Only the POSTS family, not POST CAPS, passes its color on to
                                    // accessory IDs, and an accessory already in the map keeps its
                                    // existing entry.
                                    if (c2d.Family.ToUpper() == "POSTS" && c2d.AccessoryLocations.Count > 0) 
                                    {
                                        foreach (var accessory in c2d.AccessoryLocations)
                                        {
                                            if (!posts.ContainsKey(accessory.AccessoryID))
                                            {
                                                posts.Add(accessory.AccessoryID, new Dictionary<string, string>() { { "Posts_", postData.PostOverrideColor } });
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Several entries: the stored color starts empty and each
                                    // entry with a resolvable 3D color overwrites it, so the last
                                    // resolvable one wins. Entries resolving to A, nothing, B
                                    // store B; if none resolve the stored value is an empty
                                    // string, not any location's PostOverrideColor.
                                    string overrideColor = string.Empty;
                                    foreach (AdvColorData postData in postList)
                                    {
                                        if (postData.Post3D != null)
                                        {
                                            string prefix = "Posts_";
                                            string prefixCheck = postData.PostPrefixes.First().Prefix;
                                            string brushValue = postData.PostPrefixes.First().BrushValue;
                                            if (prefixCheck != string.Empty && brushValue != string.Empty)
                                            {
                                                string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                                if (colorName != string.Empty)
                                                {
                                                    overrideColor = colorName;
                                                }
                                            }
                                        }
                                    }
                                    posts[c2d.ID].Add("Posts_", overrideColor);
                                    if (c2d.Family.ToUpper() == "POSTS" && c2d.AccessoryLocations.Count > 0)
                                    {
                                        foreach (var accessory in c2d.AccessoryLocations)
                                        {
                                            if (!posts.ContainsKey(accessory.AccessoryID))
                                            {
                                                posts.Add(accessory.AccessoryID, new Dictionary<string, string>() { { "Posts_", overrideColor } });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Filtering runs after the post map is built, so a component hidden by the
                    // search still adds its own and its accessories' Posts_ entries. Comparisons
                    // upper-case both sides, making them case-insensitive substring tests.
                    if (this.PartNumberTb.Text != string.Empty || this.NameSearchTb.Text != string.Empty)
                    {
                        // With both boxes filled, a component stays when either its PartNumber
                        // contains the part text or its Name contains the name text.
                        if (this.PartNumberTb.Text != string.Empty && this.NameSearchTb.Text != string.Empty)
                        {
                            if (!c2d.PartNumber.ToUpper().Contains(this.PartNumberTb.Text.ToUpper()) && !c2d.Name.ToUpper().Contains(this.NameSearchTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                        else if (this.PartNumberTb.Text != string.Empty && this.NameSearchTb.Text == string.Empty)
                        {
                            // Part number only: the component is skipped unless its PartNumber
                            // contains the text, ignoring case.
                            if (!c2d.PartNumber.ToUpper().Contains(this.PartNumberTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                        else if (this.PartNumberTb.Text == string.Empty && this.NameSearchTb.Text != string.Empty)
                        {
                            // Name only: this branch tests ComponentName, skipping components
                            // whose ComponentName lacks the text.
                            if (!c2d.ComponentName.ToUpper().Contains(this.NameSearchTb.Text.ToUpper()))
                            {
                                continue;
                            }
                        }
                    }
                    // Header row with six children: label and value for ComponentName, PartNumber
                    // and FileName. CreateColorReportPDF treats any row with fewer than eight
                    // children as a title and prints child 1, so the ComponentName value must stay
                    // at that index.
                    if (!textOutput)
                    {
                        StackPanel test = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.LightBlue };
                        Label llNOI = new Label()
                        {
                            Content = string.Format("{0}", "Component Name: "),
                            Height = height,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                        test.Children.Add(llNOI);
                        TextBox tbNOI = new TextBox()
                        {
                            Text = c2d.ComponentName,
                            Height = height,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        test.Children.Add(tbNOI);
                        Label llPN = new Label()
                        {
                            Content = string.Format("{0}", "Part Number: "),
                            Height = height,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                        test.Children.Add(llPN);
                        TextBox tbPN = new TextBox()
                        {
                            Text = c2d.PartNumber,
                            Height = height,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        test.Children.Add(tbPN);
                        Label llFN = new Label()
                        {
                            Content = string.Format("{0}", "Filename: "),
                            Height = height,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 0, 0)
                        };
                        test.Children.Add(llFN);
                        TextBox tbFN = new TextBox()
                        {
                            Text = c2d.FileName,
                            Height = height,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            Background = Brushes.Transparent,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        test.Children.Add(tbFN);
                        // The header is the first child of lineitem, ahead of the mesh rows, which
                        // keeps it first in the PDF row order for this component.
                        lineitem.Children.Add(test); // add initial line at this point
                    }
                    else
                    {
                        // The text header has no trailing newline; each mesh line starts with its
                        // own newline, so the first mesh line lands under the header.
                        headerText += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n");
                        headerText += string.Format("{0}", "Component Name:  ");
                        headerText += string.Format("{0}", c2d.ComponentName);
                        headerText += string.Format("{0}", " Part Number: ");
                        headerText += string.Format("{0}", c2d.PartNumber);
                        headerText += string.Format("{0}", " Filename: ");
                        headerText += string.Format("{0}", c2d.FileName);
                        sOutput += string.Format("{0}", headerText);
                    }

                    // Meshes are listed in order of their mesh name string, the Geometry
                    // dictionary's value.
                    var colors = c3d.Geometry.OrderBy(geo => { return geo.Value; });
                    bool skipit = true;
                    if (skipit)
                    {
                        foreach (KeyValuePair<MeshGeometry3D, string> geo in colors)
                        {
                            // A mesh whose name starts with no known colorable prefix gets no row.
                            string prefix = GetPrefixFromMeshName(geo.Value.ToString());
                            // get color value
                            if (prefix == null) // this name did not find a match in our prefix list. Skip it for now
                            {
                                continue;
                            }

                            // The tab's color scheme is searched for the prefix ignoring case; a
                            // prefix without a scheme entry also yields no row, so only schemed
                            // prefixes appear.
                            var specialWin = _DesignTab.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                            if (!(specialWin.Count() > 0))
                            {
                                continue;
                            }
                            // oldColor is the scheme's color name for this prefix; t is the color
                            // dictionary for the scheme entry's material, used to turn short names
                            // into full names, with Not Colored when the name is not in it.
                            string oldColor = specialWin.First().ColorName;
                            var t = ColorManager.Instance.GetColorDictionaryForMaterial(specialWin.First().Material);
                            string colorWinFullName = t.ContainsKey(oldColor) ? t[oldColor].FullName : "Not Colored";
                            StackPanel meshLine = new StackPanel() { Orientation = Orientation.Horizontal };
                            // Column widths in device-independent units; the swatch margin below
                            // is built from columnWidth and textOwidth, so changing them shifts
                            // the swatches.
                            int sWidth = 80;
                            int prefixWidth = 50;
                            int columnWidth = 50;
                            int colorWidth = 200;
                            int textCwidth = 150;
                            int textOwidth = 160;
                            var priorColor = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                            var specialwin = _DesignTab.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                            Boolean compareColors = false;
                            // compareColors is true when the component's override for this prefix
                            // equals the scheme color; compareOverride is true when an override
                            // exists and does not equal it, which is what shows an override
                            // column.
                            if (((item as Component2D).ColorOverrides.ContainsKey(prefix) && ((item as Component2D).ColorOverrides[prefix] == specialwin.First().ColorName)))
                                compareColors = true;
                            Boolean compareOverride = ((item as Component2D).ColorOverrides.ContainsKey(prefix) && (compareColors == false));

                            // comparePostsOverride is true when the post map has an entry for this
                            // component and its Posts_ value is missing or differs from the scheme
                            // color.
                            Boolean comparePosts = false;
                            if (posts.ContainsKey((item as Component2D).ID) && posts[(item as Component2D).ID].ContainsKey("Posts_") && posts[(item as Component2D).ID]["Posts_"] == specialwin.First().ColorName)
                                comparePosts = true;
                            Boolean comparePostsOverride = posts.ContainsKey((item as Component2D).ID) && (comparePosts == false);
                            Boolean compareOverride2 = (item as Component2D).Family.ToUpper() == "POSTS" || (item as Component2D).Family.ToUpper() == "POST CAPS";
                            // For post overrides, and for any component whose ComponentName
                            // contains Cap with that exact casing, the first 3D prefix color is
                            // written back into the component's own ColorOverrides under Posts_,
                            // changing the model and not only this report. It is added when the
                            // overrides are empty and replaced when Posts_ already exists; other
                            // overrides without Posts_ are left alone.
                            if ((comparePostsOverride) || (item as Component2D).ComponentName.Contains("Cap"))
                            {
                                DesignTab dTab = Utilities.Utilities.FindParent<DesignTab>(c2d);
                                Component3D calc3d = DesignTabFunctions.GetComponent3DFromID(dTab, (item as Component2D).ID);
                                if (calc3d != null)
                                {
                                    List<AdvPrefixColorData> colorList = DesignTabFunctions.GetPrefixColorListForComponent(calc3d);
                                    if (colorList != null)
                                    {
                                        Component2D c = item as Component2D;
                                        if (c.ColorOverrides.Count == 0)
                                        {
                                            Color tx = Converter.GetColorFromHexString(colorList.First().BrushValue);
                                            c.ColorOverrides.Add("Posts_", ColorManager.Instance.GetColorNameFromColor("Posts_", tx));
                                            if (((item as Component2D).ColorOverrides.ContainsKey(prefix) && ((item as Component2D).ColorOverrides[prefix] == specialwin.First().ColorName)))
                                                compareColors = true;
                                            compareOverride = ((item as Component2D).ColorOverrides.ContainsKey(prefix) && (compareColors == false));
                                            // After the write-back, the post flag only requires a
                                            // map entry for this component, no longer that its
                                            // color differs from the scheme.
                                            comparePostsOverride = posts.ContainsKey((item as Component2D).ID);
                                            compareOverride2 = (item as Component2D).Family.ToUpper() == "POSTS" || (item as Component2D).Family.ToUpper() == "POST CAPS";
                                        }
                                        else if (c.ColorOverrides.Count > 0 && c.ColorOverrides.ContainsKey("Posts_"))
                                        {
                                            Color tx = Converter.GetColorFromHexString(colorList.First().BrushValue);
                                            c.ColorOverrides["Posts_"] = ColorManager.Instance.GetColorNameFromColor("Posts_", tx);
                                            if (((item as Component2D).ColorOverrides.ContainsKey(prefix) && ((item as Component2D).ColorOverrides[prefix] == specialwin.First().ColorName)))
                                                compareColors = true;
                                            compareOverride = ((item as Component2D).ColorOverrides.ContainsKey(prefix) && (compareColors == false));
                                            comparePostsOverride = posts.ContainsKey((item as Component2D).ID);
                                            compareOverride2 = (item as Component2D).Family.ToUpper() == "POSTS" || (item as Component2D).Family.ToUpper() == "POST CAPS";
                                        }
                                    }
                                }
                            }
                            // When this is true, the plain MeshName, Prefix and Color text is left
                            // out, so an overridden mesh shows up in text output only through its
                            // OVERRIDE COLOR line.
                            Boolean compareAll = compareOverride || (compareOverride2 && prefix.ToUpper() == "POSTS_" && comparePostsOverride);
                            Label hh = new Label()
                            {
                                Content = string.Format("{0}", "MeshName: "),
                                Height = height,
                                Width = sWidth,
                                FontWeight = FontWeights.Bold,
                                Foreground = Brushes.Black,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                Margin = new Thickness(0, 0, 0, 0)
                            };
                            meshLine.Children.Add(hh);
                            // meshText collects the plain-text form alongside the controls; the
                            // controls are built in both modes but only added to the panel when
                            // textOutput is false.
                            if (compareAll == false) meshText += string.Format("\n{0}", "MeshName: ");
                            TextBox hh2 = new TextBox()
                            {
                                Text = geo.Value.ToString(),
                                Height =height,
                                Width =colorWidth,
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsReadOnly = true
                            };
                            meshLine.Children.Add(hh2);
                            if (compareAll == false) meshText += string.Format("{0}", geo.Value.ToString());
                            Label i1 = new Label()
                            {
                                Content = string.Format("{0}", "Prefix: "),
                                Height = height,
                                Width = prefixWidth,
                                FontWeight = FontWeights.Bold,
                                Foreground = Brushes.Black,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                Margin = new Thickness(0, 0, 0, 0)
                            };
                            meshLine.Children.Add(i1);
                            if (compareAll == false) meshText += string.Format(" {0}", "Prefix: ");
                            TextBox i2 = new TextBox()
                            {
                                Text = prefix,
                                Height = height,
                                Width = textCwidth,
                                FontWeight = FontWeights.Normal,
                                Foreground = Brushes.Black,
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsReadOnly = true
                            };
                            meshLine.Children.Add(i2);
                            if (compareAll == false) meshText += string.Format("{0}", prefix);
                            Label j1 = new Label()
                            {
                                Content = string.Format("{0}", "Color: "),
                                Height = height,
                                Width = columnWidth,
                                FontWeight = FontWeights.Bold,
                                Foreground = Brushes.Black,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                Margin = new Thickness(0, 0, 0, 0)
                            };
                            meshLine.Children.Add(j1);
                            if (compareAll == false) meshText += string.Format(" {0}", "Color: ");
                            // The color cell shows name and full name, except when they match
                            // after trimming and ignoring case: Red with full name RED shows just
                            // Red. A full name of Not Colored turns the cell red and demibold.
                            string adjustedColor = string.Format("{0} ({1})", oldColor, colorWinFullName);
                            if (oldColor.ToUpper().Trim() == colorWinFullName.ToUpper().Trim())
                                adjustedColor = string.Format("{0}", oldColor);
                            // Child 5 of the mesh row; CreateColorReportPDF reads this text as the
                            // current color column.
                            TextBox j2 = new TextBox()
                            {
                                Text = adjustedColor,
                                Height = height,
                                Width = textOwidth,
                                FontWeight = colorWinFullName == "Not Colored" ? FontWeights.DemiBold : FontWeights.Normal,
                                Foreground = colorWinFullName == "Not Colored" ? Brushes.Red : Brushes.Black,
                                Background = Brushes.Transparent,
                                BorderThickness = new Thickness(0),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Left,
                                VerticalContentAlignment = VerticalAlignment.Center,
                                IsReadOnly = true
                            };
                            meshLine.Children.Add(j2);
                            if (compareAll == false) meshText += string.Format("{0}", adjustedColor);
                            // --- marks that no override color applies; the override swatch stays
                            // transparent while this value is kept.
                            string adjustedOverride = "---";
                            string advAdjustedOverride = "---";
                            compareAll = (compareOverride2 && prefix.ToUpper() == "POSTS_") && comparePostsOverride;
                            // Component override branch. The override name is the component's
                            // value for this prefix when the scheme color is non-empty and
                            // differs; a Posts_ entry in the post map then replaces it for every
                            // prefix of this component. The label and text cell are added only
                            // when the final value differs from the scheme color, making the row
                            // ten children instead of eight.
                            if (compareOverride)
                            {
                                Label k1 = new Label()
                                {
                                    Content = string.Format("{0}", "Override Color: "),
                                    Height = height,
                                    Width = columnWidth * 2,
                                    FontWeight = FontWeights.Bold,
                                    Foreground = Brushes.Black,
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Margin = new Thickness(0, 0, 0, 0)
                                };
                                adjustedOverride = "---";
                                // If the scheme color is empty, the override stays ---, and since
                                // --- differs from the empty name the pair is still added and
                                // shows ---.
                                if (oldColor != string.Empty && (item as Component2D).ColorOverrides.ContainsKey(prefix) && oldColor != (item as Component2D).ColorOverrides[prefix])
                                    if ((item as Component2D).ColorOverrides.ContainsKey(prefix))
                                    {
                                        adjustedOverride = (item as Component2D).ColorOverrides[prefix];
                                    }
                                advAdjustedOverride = "---";
                                if (t.ContainsKey(adjustedOverride))
                                    advAdjustedOverride = t[adjustedOverride].FullName;

                                // Full names for post colors are looked up in the current prefix's
                                // material dictionary; a name not found there leaves the previous
                                // full name.
                                Guid idKey = (item as Component2D).ID;
                                if (posts.ContainsKey(idKey))
                                {
                                    Dictionary<string, string> c = posts[idKey];
                                    if (c.ContainsKey("Posts_"))
                                    {
                                        adjustedOverride = c["Posts_"];
                                        if (t.ContainsKey(adjustedOverride))
                                            advAdjustedOverride = t[adjustedOverride].FullName;
                                    }
                                }
                                // For example scheme Red with override Blue whose full name is
                                // Bright Blue shows Blue (Bright Blue); the text line upper-cases
                                // it to BLUE (BRIGHT BLUE).
                                if(adjustedOverride != oldColor)
                                {
                                    string adjustedO = string.Format("{0} ({1})", adjustedOverride, advAdjustedOverride);
                                    if (adjustedOverride.ToUpper().Trim() == advAdjustedOverride.ToUpper().Trim())
                                        adjustedO = string.Format("{0}", adjustedOverride);
                                    TextBox k2 = new TextBox()
                                    {
                                        Text = adjustedO,
                                        Height = height,
                                        Width = textOwidth + 27,
                                        FontWeight = FontWeights.Normal,
                                        Foreground = Brushes.Black,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        HorizontalContentAlignment = HorizontalAlignment.Left,
                                        VerticalContentAlignment = VerticalAlignment.Center,
                                        IsReadOnly = true
                                    };
                                    meshLine.Children.Add(k1);
                                    meshLine.Children.Add(k2);
                                    if (textOutput)
                                    {
                                        meshText += String.Format("\nMeshName: {0} Prefix: {1} Color: {2} >>>> OVERRIDE COLOR: {3}", geo.Value.ToString(), prefix, string.Format("{0} ({1})", oldColor, colorWinFullName), adjustedO.ToUpper());
                                    }
                                }
                                
                            }
                            else if (compareOverride2 && prefix.ToUpper() == "POSTS_" && comparePostsOverride)
                            {
                                // Post branch for POSTS or POST CAPS components on the Posts_
                                // prefix with a post map entry. The branch test upper-cases the
                                // prefix but the dictionary lookup does not, so only a prefix
                                // spelled exactly Posts_ finds the derived color.
                                compareAll = (item as Component2D).ColorOverrides.ContainsKey(prefix);
                                Component2D postComponent = item as Component2D;
                                Dictionary<string, string> c = posts[postComponent.ID];
                                if (c.ContainsKey(prefix))
                                {
                                    
                                    Label k1 = new Label()
                                    {
                                        Content = string.Format("{0}", "Override Color: "),
                                        Height = height,
                                        Width = columnWidth * 2,
                                        FontWeight = FontWeights.Bold,
                                        Foreground = Brushes.Black,
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        HorizontalContentAlignment = HorizontalAlignment.Left,
                                        VerticalContentAlignment = VerticalAlignment.Center,
                                        Margin = new Thickness(0, 0, 0, 0)
                                    };
                                    adjustedOverride = "---";
                                    // The derived color is shown only when the scheme color is
                                    // non-empty and differs from it; otherwise the cell falls back
                                    // to ---.
                                    if (oldColor != string.Empty && c.ContainsKey(prefix) && oldColor != c[prefix])
                                        if (c.ContainsKey(prefix))
                                        {
                                            adjustedOverride = c[prefix];
                                        }
                                    advAdjustedOverride = "---";
                                    if (t.ContainsKey(adjustedOverride))
                                        advAdjustedOverride = t[adjustedOverride].FullName;
                                    if (adjustedOverride != oldColor)
                                    {
                                        string adjustedO = string.Format("{0} ({1})", adjustedOverride, advAdjustedOverride);
                                        if (adjustedOverride.ToUpper().Trim() == advAdjustedOverride.ToUpper().Trim())
                                            adjustedO = string.Format("{0}", adjustedOverride);
                                        TextBox k2 = new TextBox()
                                        {
                                            Text = adjustedO,
                                            Height = height,
                                            Width = textOwidth + 27,
                                            FontWeight = FontWeights.Normal,
                                            Foreground = Brushes.Black,
                                            Background = Brushes.Transparent,
                                            BorderThickness = new Thickness(0),
                                            HorizontalAlignment = HorizontalAlignment.Left,
                                            HorizontalContentAlignment = HorizontalAlignment.Left,
                                            VerticalContentAlignment = VerticalAlignment.Center,
                                            IsReadOnly = true
                                        };
                                        meshLine.Children.Add(k1);
                                        meshLine.Children.Add(k2);
                                        if (textOutput)
                                        {
                                            meshText += String.Format("\nMeshName: {0} Prefix: {1} Color: {2} >>>> OVERRIDE COLOR: {3}", geo.Value.ToString(), prefix, string.Format("{0} ({1})", oldColor, colorWinFullName), adjustedO.ToUpper());
                                        }
                                    }
                                }
                            }
                            // Two 20x20 swatches end every control mesh row: scheme color then
                            // override color, each filled through ColorManager with the prefix and
                            // color name. CreateColorReportPDF reads these fills back as hex
                            // strings, so they must stay the last two children.
                            if (!textOutput)
                            {
                                Rectangle k3 = new Rectangle();
                                // Without an override for this prefix, the first swatch is pushed
                                // right by 2 x 50 + 160 + 53 = 313 units so it sits past the empty
                                // override columns; with one, a 3-unit gap follows the override
                                // cell.
                                k3.Margin = (item as Component2D).ColorOverrides.ContainsKey(prefix) ? new Thickness(3, 0, 0, 0) : new Thickness((columnWidth * 2) + textOwidth + 53, 0, 0, 0);
                                k3.Height = 20;
                                k3.Width = 20;
                                k3.HorizontalAlignment = HorizontalAlignment.Left;
                                if (oldColor != null && oldColor != string.Empty)
                                {
                                    System.Windows.Media.Color tx = ColorManager.Instance.GetColorFromColorName(prefix, oldColor);
                                    k3.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, oldColor);
                                    k3.ToolTip = oldColor;
                                }
                                else
                                    k3.Fill = Brushes.Transparent;
                                meshLine.Children.Add(k3);

                                Rectangle k4 = new Rectangle();
                                k4.Margin = new Thickness(3, 0, 0, 0);
                                k4.Height = 20;
                                k4.Width = 20;
                                k4.HorizontalAlignment = HorizontalAlignment.Left;
                                
                                // The override swatch is filled only for a real override name that
                                // differs from the scheme color; otherwise the first swatch gets
                                // the 313-unit margin regardless of the earlier choice.
                                if (adjustedOverride != "---" && adjustedOverride != oldColor)
                                {
                                    System.Windows.Media.Color tx = ColorManager.Instance.GetColorFromColorName(prefix, adjustedOverride);
                                    k4.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, adjustedOverride);
                                    k4.ToolTip = adjustedOverride;
                                }
                                else
                                {
                                    k3.Margin = new Thickness((columnWidth * 2) + textOwidth + 53, 0, 0, 0);
                                    k4.Fill = Brushes.Transparent;
                                }
                                meshLine.Children.Add(k4);
                            }
                            // A mesh row has eight children without an override pair and ten with
                            // one; the PDF encoder relies on exactly these counts.
                            if (!textOutput)
                                lineitem.Children.Add(meshLine);
                        }
                    }
                    // Each component adds its header and mesh lines followed by one newline to the
                    // text report.
                    if (textOutput)
                    {
                        sOutput += string.Format("{0}\n", meshText);
                    }
                    ++linetype;
                    if (!textOutput)
                        ColorListStack.Children.Add(lineitem);
                }
                // Text mode replaces the panel content with a single monospaced text box, which
                // keeps the dashed separators aligned, and puts the same text on the clipboard as
                // plain text.
                if (textOutput)
                {
                    ColorListStack.Children.Add(new TextBox() { Text = sOutput,FontSize = 11, FontFamily = new System.Windows.Media.FontFamily("Courier New") });
                    Clipboard.SetData(DataFormats.Text, (Object)sOutput);
                }
            }
            catch (System.Exception ex)
            {
                // Failures end the whole report; lineitem is only added at the end of a component,
                // so the component being processed is dropped while earlier ones remain in the
                // panel.
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Returns the first Prefix in ColorManager's ColorableItemsList that begins the mesh name,
        /// compared with ordinal, case-sensitive string equality, or null when none does. List
        /// order decides overlaps: with Post listed before Posts_, a mesh named Posts_Main yields
        /// Post. The length check keeps Substring from running past a short name.
        /// </summary>
        public static string GetPrefixFromMeshName(string meshname)
        {
            var result = from mn in ColorManager.Instance.ColorableItemsList where meshname.Length >= mn.Prefix.Length && meshname.Substring(0, mn.Prefix.Length) == mn.Prefix select mn;
            if (result.Count() > 0)
            {
                return result.First().Prefix;
            }
            return null;
        }
        /// <summary>
        /// Restores the white background when the pointer leaves a row panel; while _AddItemMode is
        /// true the highlight is left as is, and senders that are not StackPanels are ignored.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this._AddItemMode)
            {
                if (sender is StackPanel)
                {
                    StackPanel TabsStack = sender as StackPanel;
                    TabsStack.Background = Brushes.White;
                }
            }
        }
        /// <summary>
        /// Highlights a row panel in a light blue given as an ARGB hex string, under the same
        /// add-item and sender-type conditions as the leave handler.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this._AddItemMode)
            {
                if (sender is StackPanel)
                {
                    StackPanel TabsStack = sender as StackPanel;
                    TabsStack.Background = Converter.GetBrushFromHexString("#FF9FE6FF");
                }
            }
        }
        private void LineItemStack_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Clears both search boxes and returns to page 1 before repopulating, because
        /// PopulateColorListStack reads the boxes directly; in multi-tab mode every tab with a
        /// valid Tag is rebuilt with control rows.
        /// </summary>
        private void ResetSearch()
        {
            if (ProjectTabControl.Visibility == Visibility.Visible)
            {
                foreach (TabItem titem in ProjectTabControl.Items)
                {
                    if (titem != null && titem.Tag is List<Object> && (titem.Tag as List<Object>)[0] is DesignTab && (titem.Tag as List<Object>)[1] is StackPanel)
                    {
                        DesignTab dt = (titem.Tag as List<Object>)[0] as DesignTab;
                        StackPanel lstackpanel = (titem.Tag as List<Object>)[1] as StackPanel;
                        this.PartNumberTb.Text = String.Empty;
                        this.NameSearchTb.Text = String.Empty;
                        this._PageNumber = 1;
                        this.PopulateColorListStack(dt, lstackpanel, this._ActiveSearch, this._PageNumber, false);
                    }
                }
            }
            else
            {
                this.PartNumberTb.Text = String.Empty;
                this.NameSearchTb.Text = String.Empty;
                this._PageNumber = 1;
                this.PopulateColorListStack(this._DesignTab, ColorListStack, this._ActiveSearch, this._PageNumber, false);
            }
    }
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            this.ResetSearch();
        }
        /// <summary>
        /// Stops the shared timer and returns the status line to empty black text, ending a message
        /// shown by DelayTimer_Write.
        /// </summary>
        private void DelayTimer_Tick(object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();
            this.StatusTb.Foreground = Brushes.Black;
            this.StatusTb.Text = string.Empty;
        }
        /// <summary>
        /// Shows a status message that clears when the timer ticks. With command + the delay is
        /// added to the current interval and the text is appended after a space, so a 2000 ms
        /// interval plus 1000 gives 3000; any other command replaces both interval and text.
        /// </summary>
        private void DelayTimer_Write(string text, string command, Brush colorBrush, int delay)
        {
            this.StatusTb.Foreground = colorBrush;
            DelayTimer.Enabled = true;
            if (command == "+")
                DelayTimer.Interval += delay;
            else
                DelayTimer.Interval = delay;
            DelayTimer.Start();
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            if (command == "+")
            {
                if (this.StatusTb.Text != string.Empty)
                    this.StatusTb.Text += " ";
                this.StatusTb.Text += text;

            }
            else
            {
                this.StatusTb.Text = text;
            }
        }
        /// <summary>
        /// Repopulates with control rows. In multi-tab mode every tab's own panel from its Tag is
        /// rebuilt and the colorListStack argument is not used; otherwise colorListStack is filled
        /// from _DesignTab.
        /// </summary>
        private void SearchFunction(StackPanel colorListStack, Boolean silent)
        {
            if (ProjectTabControl.Visibility == Visibility.Visible)
            {
                foreach (TabItem titem in ProjectTabControl.Items)
                {
                    if (titem != null && titem.Tag is List<Object> && (titem.Tag as List<Object>)[0] is DesignTab && (titem.Tag as List<Object>)[1] is StackPanel)
                    {
                        DesignTab dt = (titem.Tag as List<Object>)[0] as DesignTab;
                        StackPanel lstackpanel = (titem.Tag as List<Object>)[1] as StackPanel;
                        this.PopulateColorListStack(dt, lstackpanel, this._ActiveSearch, this._PageNumber, false);
                    }
                }
            }
            else
            {
                this.PopulateColorListStack(this._DesignTab, colorListStack, this._ActiveSearch, this._PageNumber, false);
            }
        }
        /// <summary>
        /// In multi-tab mode this calls SearchFunction once per valid tab, and each call rebuilds
        /// all tabs, so three tabs lead to nine panel rebuilds; in single mode ColorListStack is
        /// searched once.
        /// </summary>
        private void Color_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectTabControl.Visibility == Visibility.Visible)
            {
                foreach (TabItem titem in ProjectTabControl.Items)
                {
                    if (titem != null && titem.Tag is List<Object> && (titem.Tag as List<Object>)[0] is DesignTab && (titem.Tag as List<Object>)[1] is StackPanel)
                    {
                        DesignTab dt = (titem.Tag as List<Object>)[0] as DesignTab;
                        StackPanel lstackpanel = (titem.Tag as List<Object>)[1] as StackPanel;
                        this.SearchFunction(lstackpanel, false);
                    }
                }
            }
            else
            { 
                this.SearchFunction(this.ColorListStack, false);
            }
        }

        /// <summary>
        /// Rebuilds each panel in text mode. Every call sets the clipboard, so after a multi-tab
        /// export it holds the last tab's text, and the panels then hold a TextBox rather than row
        /// StackPanels, leaving nothing for the PDF encoder to read until a search or reset
        /// rebuilds them.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectTabControl.Visibility == Visibility.Visible)
            {
                foreach (TabItem titem in ProjectTabControl.Items)
                {
                    if (titem != null && titem.Tag is List<Object> && (titem.Tag as List<Object>)[0] is DesignTab && (titem.Tag as List<Object>)[1] is StackPanel)
                    {
                        DesignTab dt = (titem.Tag as List<Object>)[0] as DesignTab;
                        StackPanel lstackpanel = (titem.Tag as List<Object>)[1] as StackPanel;
                        this.PopulateColorListStack(dt, lstackpanel, this._ActiveSearch, this._PageNumber, true);
                    }
                }
            }
            else
            {
                this.PopulateColorListStack(this._DesignTab, ColorListStack, this._ActiveSearch, this._PageNumber, true);
            }
        }

        /// <summary>
        /// Builds a text color list for _DesignTab and shows it in a ScrollerMsgBox, closing this
        /// window afterwards only when canClose is true. Compared with PopulateColorListStack it
        /// gathers post colors only for the POSTS family, adds no accessory entries, applies no
        /// search filter and lists meshes in Geometry's own order.
        /// </summary>
        public void Generate_ColorListText(Boolean canClose)
        {
            Dictionary<Guid, Dictionary<string, string>> posts = new Dictionary<Guid, Dictionary<string, string>>();
            // Components are again sorted by Family with a stable sort, so the text order matches
            // the control report's component order.
            var ChildrenElements = _DesignTab.DesignPanel.Children.Cast<UIElement>()
                .Where(elem => elem is Component2D)
                .OrderBy(elem => (elem as Component2D).Family);
            string outString = string.Empty;
            string outStringToClipboard = string.Empty;
            foreach (var item in ChildrenElements)
            {
                Component2D c2d = item as Component2D;
                Component3D c3d = DesignTabFunctions.GetComponent3DFromID(_DesignTab, c2d.ID);

                if (c2d != null)
                {
                    DesignTab fDT = Utilities.Utilities.FindParent<DesignTab>(c2d);
                    List<AdvColorData> postList = new List<AdvColorData>();
                    // Only POSTS, not POST CAPS, is checked here; dependents are resolved in the
                    // DesignTab found above the component.
                    if (c2d.Family.ToUpper() == "POSTS")
                    {
                        foreach (Guid postid in c2d.DependentComponents)
                        {
                            Component2D d2d = DesignTabFunctions.GetComponent2DFromID(fDT, postid);
                            if (d2d != null)
                            {
                                if (d2d.PostLocations.Count > 0)
                                {
                                    foreach (PostInformation postinfo in d2d.PostLocations)
                                    {
                                        if (c2d.ID.ToString() == postinfo.PostID.ToString() && postinfo.PostOverrideColor != string.Empty)
                                        {
                                            AdvColorData advData = new AdvColorData()
                                            {
                                                PostOverrideColor = postinfo.PostOverrideColor,
                                                Post2D = c2d,
                                                Dependent2D = d2d
                                            };
                                            if (advData.Post2D != null)
                                            {
                                                Component3D dataTo3D = DesignTabFunctions.GetComponent3DFromID(fDT, advData.Post2D.ID) as Component3D;
                                                if (dataTo3D != null)
                                                {
                                                    advData.Post3D = dataTo3D;
                                                    advData.PostPrefixes = DesignTabFunctions.GetPrefixColorListForComponent(dataTo3D);
                                                }
                                                postList.Add(advData);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Same selection rule as the control report: one entry keeps the location
                    // color unless the 3D prefix color resolves, several entries keep the last
                    // resolvable color or an empty string.
                    if (postList.Count > 0)
                    {
                        if (!posts.ContainsKey(c2d.ID))
                        {
                            posts.Add(c2d.ID, new Dictionary<string, string>());

                        }
                        if (!posts[c2d.ID].ContainsKey("Posts_"))
                        {
                            if (postList.Count == 1)
                            {
                                AdvColorData postData = postList.First();
                                if (postData.Post3D != null)
                                {
                                    string prefix = "Posts_";
                                    string prefixCheck = postData.PostPrefixes.First().Prefix;
                                    string brushValue = postData.PostPrefixes.First().BrushValue;
                                    if (prefixCheck != string.Empty && brushValue != string.Empty)
                                    {
                                        string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                        if (colorName != string.Empty)
                                        {
                                            postData.PostOverrideColor = colorName;
                                        }
                                    }
                                }
                                posts[c2d.ID].Add("Posts_", postData.PostOverrideColor);
                            }
                            else
                            {
                                string overrideColor = string.Empty;
                                foreach (AdvColorData postData in postList)
                                {
                                    if (postData.Post3D != null)
                                    {
                                        string prefix = "Posts_";
                                        string prefixCheck = postData.PostPrefixes.First().Prefix;
                                        string brushValue = postData.PostPrefixes.First().BrushValue;
                                        if (prefixCheck != string.Empty && brushValue != string.Empty)
                                        {
                                            string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                            if (colorName != string.Empty)
                                            {
                                                overrideColor = colorName;
                                            }
                                        }
                                    }
                                }
                                posts[c2d.ID].Add("Posts_", overrideColor);
                            }
                        }
                    }
                }
                // Each component starts with a dashed separator and its ComponentName, followed by
                // one line per schemed mesh.
                outString += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                outString += string.Format("Component Name: {0}\n", c2d.ComponentName);
                outStringToClipboard += string.Format("{0}\n", c2d.ComponentName);

                // Meshes without a matching prefix or scheme entry are skipped, as in the control
                // report.
                foreach (KeyValuePair<MeshGeometry3D, string> geo in c3d.Geometry)
                {
                    string prefix = GetPrefixFromMeshName(geo.Value.ToString());
                    // get color value
                    if (prefix == null) // this name did not find a match in our prefix list. Skip it for now
                    {
                        continue;
                    }

                    var specialWin = _DesignTab.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                    if (!(specialWin.Count() > 0))
                    {
                        continue;
                    }
                    string oldColor = specialWin.First().ColorName;
                    var t = ColorManager.Instance.GetColorDictionaryForMaterial(specialWin.First().Material);
                    string colorWinFullName = t.ContainsKey(oldColor) ? t[oldColor].FullName : "Not Colored";


                    // Each mesh line reads mesh | prefix | scheme color, and gets | override* when
                    // an override applies, for example Rail_01 | Rail_ | Red | Blue*.
                    outString += string.Format("{0} | {1} | {2} ", geo.Value.ToString(), prefix, oldColor);
                    outStringToClipboard += string.Format("{0}\t{1}\t{2} ", geo.Value.ToString(), prefix, oldColor);
                    // An override is printed only when the scheme color is non-empty and the
                    // component's override for this prefix differs from it.
                    if (oldColor != string.Empty && c2d.ColorOverrides.ContainsKey(prefix) && oldColor != c2d.ColorOverrides[prefix])
                    {
                        string adjustedOverride = c2d.ColorOverrides[prefix];
                        string advAdjustedOverride = string.Empty;
                        // A component carrying a Posts_ override prints the derived post color
                        // from the map in place of its prefix override, when the map has one.
                        if (c2d.ColorOverrides.ContainsKey("Posts_"))
                        {
                            
                            Guid idKey = (item as Component2D).ID;
                            if (posts.ContainsKey(idKey))
                            {
                                Dictionary<string, string> c = posts[idKey];
                                if (c.ContainsKey("Posts_"))
                                {
                                    adjustedOverride = c["Posts_"];
                                    if (t.ContainsKey(adjustedOverride))
                                        advAdjustedOverride = t[adjustedOverride].FullName;
                                }
                            }
                            if (c2d.ColorOverrides.ContainsKey(prefix))
                            {
                                outString += String.Format("| {0}*\n", adjustedOverride);
                                outStringToClipboard += String.Format("\t{0}*\n", adjustedOverride);
                            }
                            else
                            {
                                outString += String.Format("\n");
                                outStringToClipboard += String.Format("\n");
                            }
                        }
                        else
                        {
                            if (c2d.ColorOverrides.ContainsKey(prefix))
                            {
                                outString += String.Format("| {0}*\n", c2d.ColorOverrides[prefix]);
                                outStringToClipboard += String.Format("\t{0}*\n", c2d.ColorOverrides[prefix]);
                            }
                            else
                            {
                                outString += String.Format("\n");
                                outStringToClipboard += String.Format("\n");
                            }
                        }
                    }
                    else
                    {
                        outString += String.Format("\n");
                        outStringToClipboard += String.Format("\n");
                    }
                }
                outStringToClipboard += string.Format("\n");
            }
            // The closing legend explains that an asterisk marks an override color.
            outString += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
            outString += string.Format("* Color Override");
            StackPanel test = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };
            TextBox oS = new TextBox()
            {
                Text = outString,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true
            };
            test.Children.Add(oS);
            string titleText = string.Format("Color List - {0}", _DesignTab.Header);
            // The list is shown in a modal ScrollerMsgBox titled with the tab header; execution
            // continues only after it is dismissed.
            ScrollerMsgBox s = new ScrollerMsgBox(titleText, "Component Prefix/Colors", test, string.Empty, false, 650, 500, MessageBoxButton.OK);
            s.ShowDialog();
            if (canClose)
                this.Close();
        }
        /// <summary>
        /// Writes one PDF per report panel. In multi-tab mode each valid tab gets its own title and
        /// save dialog, and _DesignTab is left pointing at the last tab processed; in single mode
        /// the title is Color Report and ColorListStack is the source.
        /// </summary>
        private void PrintToPDFBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                if (ProjectTabControl.Visibility == Visibility.Visible)
                {
                    foreach (TabItem titem in ProjectTabControl.Items)
                    {
                        if (titem != null && titem.Tag is List<Object> && (titem.Tag as List<Object>)[0] is DesignTab && (titem.Tag as List<Object>)[1] is StackPanel)
                        {
                            DesignTab dt = (titem.Tag as List<Object>)[0] as DesignTab;
                            StackPanel lstackpanel = (titem.Tag as List<Object>)[1] as StackPanel;
                            // The current tab is stored before building its PDF, so later calls to
                            // Generate_ColorListText(bool) use this tab.
                            this._DesignTab = dt;
                            CreateColorReportPDF("Color Report - " + dt.KCD_Data.HeaderName, lstackpanel);
                        }
                    }
                }
                else
                {
                    CreateColorReportPDF(string.Format("Color Report"), ColorListStack);
                }
            }
        }
        /// <summary>
        /// Same text list as the other overload but for the given tab, and it closes this window
        /// after the dialog in every case. Post colors are gathered for both POSTS and POST CAPS,
        /// and dependents are resolved in dt itself.
        /// </summary>
        public void Generate_ColorListText(MainWindow mw, DesignTab dt)
        {
            Dictionary<Guid,Dictionary<string, string>> posts = new Dictionary<Guid, Dictionary<string, string>>();
            var ChildrenElements = dt.DesignPanel.Children.Cast<UIElement>()
                .Where(elem => elem is Component2D)
                .OrderBy(elem => (elem as Component2D).Family);
            string outString = string.Empty;
            string outStringToClipboard = string.Empty;
            foreach (var item in ChildrenElements)
            {
                Component2D c2d = item as Component2D;
                Component3D c3d = DesignTabFunctions.GetComponent3DFromID(dt, c2d.ID);

                if (c2d != null)
                {
                    List<AdvColorData> postList = new List<AdvColorData>();
                    if (c2d.Family.ToUpper() == "POSTS" || c2d.Family.ToUpper() == "POST CAPS")
                    {
                        foreach (Guid postid in c2d.DependentComponents)
                        {
                            // Dependent IDs are looked up in dt, so a dependent outside that tab
                            // contributes no post data.
                            Component2D d2d = DesignTabFunctions.GetComponent2DFromID(dt, postid);
                            if (d2d != null)
                            {
                                if (d2d.PostLocations.Count > 0)
                                {
                                    foreach (PostInformation postinfo in d2d.PostLocations)
                                    {
                                        if (c2d.ID.ToString() == postinfo.PostID.ToString() && postinfo.PostOverrideColor != string.Empty)
                                        {
                                            AdvColorData advData = new AdvColorData()
                                            {
                                                PostOverrideColor = postinfo.PostOverrideColor,
                                                Post2D = c2d,
                                                Dependent2D = d2d
                                            };
                                            if (advData.Post2D != null)
                                            {
                                                Component3D dataTo3D = DesignTabFunctions.GetComponent3DFromID(dt, advData.Post2D.ID) as Component3D;
                                                if (dataTo3D != null)
                                                {
                                                    advData.Post3D = dataTo3D;
                                                    advData.PostPrefixes = DesignTabFunctions.GetPrefixColorListForComponent(dataTo3D);
                                                }
                                                postList.Add(advData);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if(postList.Count > 0)
                    {
                        if (!posts.ContainsKey(c2d.ID))
                        {
                            posts.Add(c2d.ID, new Dictionary<string, string>());

                        }
                        if (!posts[c2d.ID].ContainsKey("Posts_"))
                        {
                            if (postList.Count == 1)
                            {
                                AdvColorData postData = postList.First();
                                if (postData.Post3D != null)
                                {
                                    string prefix = "Posts_";
                                    string prefixCheck = postData.PostPrefixes.First().Prefix;
                                    string brushValue = postData.PostPrefixes.First().BrushValue;
                                    if (prefixCheck != string.Empty && brushValue != string.Empty)
                                    {
                                        string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                        if (colorName != string.Empty)
                                        {
                                            postData.PostOverrideColor = colorName;
                                        }
                                    }
                                }
                                posts[c2d.ID].Add("Posts_", postData.PostOverrideColor);
                            }
                            else
                            {
                                string overrideColor = string.Empty;
                                foreach (AdvColorData postData in postList)
                                {
                                    if (postData.Post3D != null)
                                    {
                                        string prefix = "Posts_";
                                        string prefixCheck = postData.PostPrefixes.First().Prefix;
                                        string brushValue = postData.PostPrefixes.First().BrushValue;
                                        if (prefixCheck != string.Empty && brushValue != string.Empty)
                                        {
                                            string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, Converter.GetColorFromHexString(brushValue));
                                            if (colorName != string.Empty)
                                            {
                                                overrideColor = colorName;
                                            }
                                        }
                                    }
                                }
                                posts[c2d.ID].Add("Posts_", overrideColor);
                            }
                        }
                    }
                }
                outString += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
                outString += string.Format("Component Name: {0}\n", c2d.ComponentName);
                outStringToClipboard += string.Format("{0}\n", c2d.ComponentName);

                foreach (KeyValuePair<MeshGeometry3D,string> geo in c3d.Geometry)
                {
                    string prefix = GetPrefixFromMeshName(geo.Value.ToString());
                    // get color value
                    if (prefix == null) // this name did not find a match in our prefix list. Skip it for now
                    {
                        continue;
                    }
                    
                    var specialWin = dt.KCD_Data.ColorScheme.Where(cs => cs.Prefix.ToUpper() == prefix.ToUpper());
                    if (!(specialWin.Count()>0))
                    {
                        continue;
                    }
                    string oldColor = specialWin.First().ColorName;
                    var t = ColorManager.Instance.GetColorDictionaryForMaterial(specialWin.First().Material);
                    string colorWinFullName = t.ContainsKey(oldColor) ? t[oldColor].FullName : "Not Colored";
                    
                    
                    outString += string.Format("{0} | {1} | {2} ", geo.Value.ToString(), prefix, oldColor);
                    outStringToClipboard += string.Format("{0}\t{1}\t{2} ", geo.Value.ToString(), prefix, oldColor);
                    if (oldColor != string.Empty && c2d.ColorOverrides.ContainsKey(prefix) && oldColor != c2d.ColorOverrides[prefix])
                    {
                        string adjustedOverride = c2d.ColorOverrides[prefix];
                        string advAdjustedOverride = string.Empty;
                        if (c2d.ColorOverrides.ContainsKey("Posts_"))
                        {

                            Guid idKey = (item as Component2D).ID;
                            if (posts.ContainsKey(idKey))
                            {
                                Dictionary<string, string> c = posts[idKey];
                                if (c.ContainsKey("Posts_"))
                                {
                                    adjustedOverride = c["Posts_"];
                                    if (t.ContainsKey(adjustedOverride))
                                        advAdjustedOverride = t[adjustedOverride].FullName;
                                }
                            }
                            if (c2d.ColorOverrides.ContainsKey(prefix))
                            {
                                outString += String.Format("| {0}*\n", adjustedOverride);
                                outStringToClipboard += String.Format("\t{0}*\n", adjustedOverride);
                            }
                            else
                            {
                                outString += String.Format("\n");
                                outStringToClipboard += String.Format("\n");
                            }
                        }
                        else
                        {
                            if (c2d.ColorOverrides.ContainsKey(prefix))
                            {
                                outString += String.Format("| {0}*\n", c2d.ColorOverrides[prefix]);
                                outStringToClipboard += String.Format("\t{0}*\n", c2d.ColorOverrides[prefix]);
                            }
                            else
                            {
                                outString += String.Format("\n");
                                outStringToClipboard += String.Format("\n");
                            }
                        }
                    }
                    else
                    {
                        outString += String.Format("\n");
                        outStringToClipboard += String.Format("\n");
                    }
                }
                outStringToClipboard += string.Format("\n");
            }
            outString += string.Format("- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - \n");
            outString += string.Format("* Color Override");
            StackPanel test = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 5) };
            TextBox oS = new TextBox()
            {
                Text = outString,
                FontWeight = FontWeights.Normal,
                Foreground = Brushes.Black,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true
            };
            test.Children.Add(oS);
            string titleText = string.Format("Color List - {0}", dt.Header);
            ScrollerMsgBox s = new ScrollerMsgBox(titleText, "Component Prefix/Colors", test, string.Empty, false, 650, 500, MessageBoxButton.OK);
            s.ShowDialog();
            // Closing fires Window_Closed, which reloads the main window's color data.
            this.Close();
        }
        #endregion
        #region "PDF Printing"

        /// <summary>
        /// Logo image names inside _ImageSourcePath; CreateColorReportPage picks one per page from
        /// PDU.Instance.UserClass.
        /// </summary>
        private static string Logo_Rep = "QuavivanLogo240x76BW.png";
        private static string Logo_Quavivan = "QuavivanLogo240x76CLR.png";
        /// <summary>
        /// Fonts are created once when the type initializes, using the report font name from
        /// PlayDesignerUserExt; the footer uses _BodyFont.
        /// </summary>
        private static XFont _BodyFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
        private static XFont _BodyFontBold = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Bold);
        private static XFont _TitleFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 18, XFontStyleEx.Bold);
        private static XFont _HeadingFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 16, XFontStyleEx.Bold);

        /// <summary>
        /// Images are read from PlayDesigner\SUPPORT\IMAGES under the user's local application data
        /// folder; the logo files must exist there for a page to be drawn.
        /// </summary>
        private static string _ImageSourcePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
        private static string _PDFDestinationPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        private static XPen _BreakLineColor = XPens.Gray;
        private static XPen _BreakLightLineColor = XPens.LightGray;
        /// <summary>
        /// Light gray at alpha 160 out of 255, used to build the static content background brush.
        /// </summary>
        private static XColor XLightGray = new XColor() { R = 234, G = 234, B = 234, A = 160 };
        private static XBrush _ContentBackColor = new XSolidBrush(XLightGray);
        private static XBrush _FieldBackColor = XBrushes.Transparent;
        /// <summary>
        /// Turns a report panel into PDF row strings by reading its controls back by child
        /// position, splits them into pages of 25, draws the pages and asks where to save. Header
        /// rows become plain text; mesh rows become prefix|color|override name|scheme fill|override
        /// fill. The panel must hold control rows as built by PopulateColorListStack.
        /// </summary>
        private static void CreateColorReportPDF(string title, StackPanel ColorListStack)
        {
            // Create a temporary document
            PdfDocument document = new PdfDocument();
            document.Info.Title = title;

            // Rows per page; header rows count like mesh rows, so a component may start on one
            // page and continue on the next.
            int itemsPerPage = 25; //Content StackPanel items Count for Horizontal

            Dictionary<int, StackPanel> newStackPanel = new Dictionary<int, StackPanel>();
            // Only StackPanel children are read, so a panel holding the text-mode TextBox yields
            // no rows and no pages are added.
            IEnumerable<StackPanel> stList = from xstp2 in ColorListStack.Children.Cast<UIElement>() where xstp2 is StackPanel select xstp2 as StackPanel;
            int totalpages = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(stList.Count() / itemsPerPage)));
            if (totalpages == 0) totalpages = 1;
            int pagenum = 1;
            Dictionary<int, List<string>> stackNumbers = new Dictionary<int, List<string>>();
            int pageCounter = 1;
            int ppageCounter = 1;
            // Each component panel's children are its header row followed by its mesh rows, all
            // StackPanels.
            foreach (StackPanel stpanels in stList)
            {
                foreach (StackPanel stpanel in stpanels.Children)
                {
                    string outputString = string.Empty;
                    // Fewer than eight children is a header row, whose child 1 is the
                    // ComponentName value.
                    if (stpanel.Children.Count < 8)
                    {
                        TextBox ifLine = (TextBox)stpanel.Children[1];
                        outputString = ifLine.Text;
                    }
                    else if (stpanel.Children.Count == 8)
                    {
                        // Eight children: no override pair, so prefix is child 3, color text child
                        // 5 and the swatches children 6 and 7. A brush's ToString gives its color
                        // as #AARRGGBB, and the override name is found by matching that color
                        // within the prefix.
                        TextBox prefixLine = (TextBox)stpanel.Children[3];
                        TextBox oldColorLine = (TextBox)stpanel.Children[5];
                        var specX = (Rectangle)stpanel.Children[6];
                        var specXFill = specX.Fill.ToString();
                        var overrideX = (Rectangle)stpanel.Children[7];
                        string newColor = overrideX.Fill != null ? overrideX.Fill.ToString() : System.Windows.Media.Colors.Transparent.ToString();
                        Color cN = Converter.GetColorFromHexString(newColor);
                        string newColorName = ColorManager.Instance.GetColorNameFromColor(prefixLine.Text, cN);
                        outputString = string.Format("{0}|{1}|{2}|{3}|{4}", prefixLine.Text, oldColorLine.Text, newColorName, specXFill, newColor);
                    }
                    else if (stpanel.Children.Count > 8)
                    {
                        // Ten children: the override TextBox sits at 7 and the swatches move to 8
                        // and 9.
                        TextBox prefixLine = (TextBox)stpanel.Children[3];
                        TextBox oldColorLine = (TextBox)stpanel.Children[5];
                        string override2 = string.Empty;
                        if (stpanel.Children[7] is TextBox) override2 = ((TextBox)stpanel.Children[7]).Text;
                        var specX = (Rectangle)stpanel.Children[8];
                        var specXFill = specX.Fill.ToString();
                        var overrideX = (Rectangle)stpanel.Children[9];
                        string newColor = overrideX.Fill != null ? overrideX.Fill.ToString() : System.Windows.Media.Colors.Transparent.ToString();
                        Color cN = Converter.GetColorFromHexString(newColor);
                        string newColorName = ColorManager.Instance.GetColorNameFromColor(prefixLine.Text, cN);
                        // When the override swatch color resolves to a name, the displayed
                        // override text, such as Blue (Bright Blue), is used in its place.
                        if (newColorName != string.Empty)
                        {
                            if (override2 != string.Empty)
                                newColorName = override2;
                        }
                        outputString = string.Format("{0}|{1}|{2}|{3}|{4}", prefixLine.Text, oldColorLine.Text, newColorName, specXFill, newColor);
                    }
                    // pageCounter counts rows on the current page and ppageCounter is the page
                    // key. With 30 rows, rows 1 to 25 go to page 1; row 26 finds the counter at
                    // 26, resets it and starts page 2, which takes rows 26 to 30.
                    if (pageCounter <= itemsPerPage)
                    {
                        if (!stackNumbers.ContainsKey(ppageCounter))
                        {
                            stackNumbers.Add(ppageCounter, new List<string> {string.Format("{0}", outputString) });
                            pageCounter++;
                        }
                        else
                        {

                            stackNumbers[ppageCounter].Add(string.Format("{0}", outputString));
                            pageCounter++;
                        }
                    }
                    else
                    {
                        // The row that overflows a page becomes the first row of the next page.
                        pageCounter = 1;
                        ppageCounter++;
                        if (!stackNumbers.ContainsKey(ppageCounter))
                        {
                            stackNumbers.Add(ppageCounter, new List<string> { string.Format("{0}", outputString) });
                            pageCounter++;
                        }
                        else
                        {

                            stackNumbers[ppageCounter].Add(string.Format("{0}", outputString));
                            pageCounter++;
                        }
                    }
                }
            }
            // Draws every page group into the document; the document is complete before the save
            // dialog opens.
            var pageCon = CreateColorReportPage(document, title, stackNumbers, pagenum);
            var font = new XFont("Verdana", 10, XFontStyleEx.Regular);
            var format = new XStringFormat();
            format.Alignment = XStringAlignment.Center;
            format.LineAlignment = XLineAlignment.Far;
            try
            {
                // The suggested file name is the report title plus .pdf, and the last folder is
                // restored after the dialog.
                var dlg = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "PDF Files |*.pdf",
                    RestoreDirectory = true,
                    FileName = string.Format("{0}.pdf", title)
                };
                // Only a confirmed dialog saves; the saved file is then started with Process.Start
                // so the system opens it.
                if (dlg.ShowDialog() == true && dlg != null && dlg.FileName != null)
                {
                    document.Save(dlg.FileName);
                    Process.Start(dlg.FileName);
                }
            }
            catch (Exception e)
            {
                // Any failure during dialog, save or launch shows one generic error box with the
                // ServiceNotification option; the exception details are not shown.
                MessageBox.Show("Error writing PDF", "PDF Output Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }

        /// <summary>
        /// Draws one PDF page per dictionary entry: logo, title, three column headings, a rule
        /// line, then one 27-point band per row string. Strings without a pipe are bold component
        /// titles; others are split into component/prefix, color and override cells with color
        /// swatches.
        /// </summary>
        private static List<PdfPage> CreateColorReportPage(PdfDocument document, string title, Dictionary<int, List<string>> data, int pagenum)
        {
            List<PdfPage> t = new List<PdfPage>();
            foreach (var pagegroup in data)
            {
                // Rows start at 95 points after the header rule at 85; at 27 points per row the
                // 25th row starts at 95 + 24 x 27 = 743, leaving room for the footer above the
                // 792-point page bottom.
                int _YStartPosition = 85;
                PdfPage _activePage = document.AddPage();
                // 612 by 792 points is a US Letter page at 72 points per inch.
                _activePage.Width = 612;
                _activePage.Height = 792;
                XGraphics gfx = XGraphics.FromPdfPage(_activePage);
                XTextFormatter tf = new XTextFormatter(gfx);
                // Logo_Rep is used unless the upper-cased UserClass equals one specific value,
                // which selects the other logo field.
                var logo = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? Logo_Rep : Logo_Quavivan;
                var imageURL = $@"{_ImageSourcePath}\{logo}";

                // The logo is scaled into a 120 by 38 point box at the top left.
                XImage image2 = XImage.FromFile(imageURL);
                gfx.DrawImage(image2, 40, 10, 120, 38);
                XColor _ContentBackColor = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                XColor _ContentBackColorfont = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                XFont _TitleFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 18, XFontStyleEx.Bold);
                // The Color Report title sits at the top right, drawn on a white box so it covers
                // whatever is beneath.
                XRect rr = new XRect(475, 10, 120, 26);
                gfx.DrawRectangle(new XSolidBrush(_ContentBackColor), rr);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Color Report", _TitleFont, new XSolidBrush(_ContentBackColorfont), rr, XStringFormats.TopLeft);
                XColor _ContentBackColor1 = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                XColor _ContentBackColor2 = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                XFont _BodyFont1 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                // Column headings at y 65: Component / Prefix at x 40, Color at x 250 and Override
                // Color at x 415, matching the x positions of the row cells below.
                XRect rr1 = new XRect(40, 65, 200, 26);
                gfx.DrawRectangle(new XSolidBrush(_ContentBackColor1), rr1);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Component / Prefix", _BodyFont1, new XSolidBrush(_ContentBackColor2), rr1, XStringFormats.TopLeft);
                XColor UIRed = new XColor() { A = 255, R = 255, G = 255, B = 255 };
                XColor UIRed2 = new XColor() { A = 255, R = 0, G = 0, B = 0 };
                XFont HeaderFont = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                XRect header4 = new XRect(250, 65, 120, 26);
                gfx.DrawRectangle(new XSolidBrush(UIRed), header4);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Color", HeaderFont, new XSolidBrush(UIRed2), header4, XStringFormats.TopLeft);
                XColor UIRed5 = new XColor() { A = 255, R = 255, G = 255, B = 255 };
                XColor UIRed6 = new XColor() { A = 255, R = 0, G = 0, B = 0 };
                XFont HeaderFont5 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 14, XFontStyleEx.Bold);
                XRect header45 = new XRect(415, 65, 120, 26);
                gfx.DrawRectangle(new XSolidBrush(UIRed5), header45);
                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                tf.DrawString("Override Color", HeaderFont5, new XSolidBrush(UIRed6), header45, XStringFormats.TopLeft);
                // The gray rule separates the headings from the rows.
                gfx.DrawLine(_BreakLineColor, 40, _YStartPosition, 600, _YStartPosition); //This line is just bellow the ContentBack Header
                _YStartPosition += 10;
                var _childrenData = pagegroup.Value;
                foreach (var checkNull in _childrenData)
                {
                    // Title rows span 450 points in bold 10-point text with a light rule 16 points
                    // below their top.
                    if (!checkNull.Contains("|"))
                    {
                        XColor _ContentBackColor3 = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                        XColor _ContentBackColor22 = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                        XFont _BodyFont179 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Bold);
                        XRect rr2 = new XRect(40, _YStartPosition, 450, 23);
                        gfx.DrawRectangle(new XSolidBrush(_ContentBackColor3), rr2);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(string.Format("{0}", checkNull), _BodyFont179, new XSolidBrush(_ContentBackColor22), rr2, XStringFormats.TopLeft);
                        gfx.DrawLine(_BreakLightLineColor, 40, _YStartPosition + 16, 600, _YStartPosition + 16);
                        _YStartPosition += 27;
                    }
                    else
                    {
                        // Fields are split on the pipe with no escaping, so each row needs five
                        // fields and no pipe inside the displayed texts.
                        List<string> xyz = checkNull.Split('|').ToList();
                        string component = xyz[0].Trim();
                        string currentColor = xyz[1].Trim() != string.Empty ? xyz[1].Trim() : "---";
                        string advancedColor = xyz[2].Trim() != string.Empty ? xyz[2].Trim() : "---";
                        // A swatch takes its color from the hex fill field only when its text is
                        // not ---; otherwise it is transparent and draws nothing visible.
                        Color cCurrent = currentColor != "---" ? Converter.GetColorFromHexString(xyz[3].Trim()) : Colors.Transparent;
                        Color advColor = advancedColor != "---" ? Converter.GetColorFromHexString(xyz[4].Trim()) : Colors.Transparent;
                        //Create Left Container
                        XColor _ContentBackColor3 = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                        XColor _ContentBackColor22 = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                        XFont _BodyFont179 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 10, XFontStyleEx.Regular);
                        XRect rr2 = new XRect(40, _YStartPosition, 200, 23);
                        gfx.DrawRectangle(new XSolidBrush(_ContentBackColor3), rr2);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(string.Format("{0}", component), _BodyFont179, new XSolidBrush(_ContentBackColor22), rr2, XStringFormats.TopLeft);
                        XColor _ContentBackCurrentColor3 = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                        XColor _ContentBackCurrentColor22 = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                        XFont _BodyFontCurrent179 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 9, XFontStyleEx.Regular);
                        XRect rrCurrent = new XRect(250, _YStartPosition, 120, 23);
                        gfx.DrawRectangle(new XSolidBrush(_ContentBackCurrentColor3), rrCurrent);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(string.Format("{0}", currentColor), _BodyFontCurrent179, new XSolidBrush(_ContentBackCurrentColor22), rrCurrent, XStringFormats.TopLeft);
                        XColor ContentBackCurrentColor0 = new XColor() { A = cCurrent.A, R = cCurrent.R, G = cCurrent.G, B = cCurrent.B };
                        // The current-color swatch at x 375 and the override swatch at x 542 are
                        // raised 5 points to sit level with the 9-point text.
                        XRect ContentBackCurrentColor01 = new XRect(375, _YStartPosition - 5, 23, 18);
                        gfx.DrawRectangle(new XSolidBrush(ContentBackCurrentColor0), ContentBackCurrentColor01);
                        XColor _ContentBackAdvColor3 = new XColor() { R = 255, G = 255, B = 255, A = 255 };
                        XColor _ContentBackAdvColor22 = new XColor() { R = 0, G = 0, B = 0, A = 255 };
                        XFont _BodyFontAdv179 = new XFont(PlayDesignerUserExt.DefaultReportsFont, 9, XFontStyleEx.Regular);
                        XRect rrAdv = new XRect(416, _YStartPosition, 120, 18);
                        gfx.DrawRectangle(new XSolidBrush(_ContentBackAdvColor3), rrAdv);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(string.Format("{0}", advancedColor), _BodyFontAdv179, new XSolidBrush(_ContentBackAdvColor22), rrAdv, XStringFormats.TopLeft);
                        XColor ContentBackAdvColor0 = new XColor() { A = advColor.A, R = advColor.R, G = advColor.G, B = advColor.B };
                        XColor ContentBackAdvColor0Manual = new XColor() { R = 235, G = 235, B = 235, A = 255 };
                        XRect ContentBackAdvColor01 = new XRect(542, _YStartPosition - 5, 23, 18);
                        gfx.DrawRectangle(new XSolidBrush(ContentBackAdvColor0), ContentBackAdvColor01);
                        gfx.DrawLine(_BreakLightLineColor, 40, _YStartPosition + 18, 600, _YStartPosition + 18);
                        // Each mesh row advances 27 points, the same step as title rows.
                        _YStartPosition += 27;
                        // The footer area is the page box shrunk by 10 points at top and bottom;
                        // the text is centered horizontally and aligned to its bottom edge.
                        var page2Rect = _activePage.MediaBox.ToXRect();
                        page2Rect.Inflate(0, -10);
                        var font2 = new XFont("Verdana", 10, XFontStyleEx.Regular);
                        var format2 = new XStringFormat();
                        format2.Alignment = XStringAlignment.Center;
                        format2.LineAlignment = XLineAlignment.Far;
                        // The footer reads title - Page k of n, with n the number of page groups;
                        // it is drawn from the mesh-row branch, so it appears on pages that have
                        // at least one mesh row.
                        gfx.DrawString(String.Format("{0} - Page {1} of {2}", title, pagegroup.Key, data.Count), _BodyFont, XBrushes.Black,
                            page2Rect, format2);
                        pagenum++;
                    }
                }
            }
            return t;
        }
        #endregion
    }
}
