/*
 * Collects a user's choice of catalog components for four families (climbers, plastic slides,
 * metal slides, elevated panels), driven by a required count per family and a required count per
 * height. The constructor fills the family counters and copies the per-height requirements into
 * HeightDictionary, which then holds what is still open. Each Add button appends a pending row
 * with a height dropdown; picking a height builds a product dropdown from the catalog, and picking
 * a product turns the row into a read-only line item, records it in _CurrentOrder and in the
 * family's Selected* dictionary, and lowers both counters. Delete reverses one line item and Reset
 * restores the starting state. Submit closes with Ok set to true only when every height count has
 * reached zero, after which callers read Ok and the Selected* dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Converters;
using PlayDesignerData;
using GraphicsHelper;
using HtmlAgilityPack;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
namespace PlayDesigner.UI.Automation
{
    /// <summary>
    /// Interaction logic for CompSelectionWindow.xaml
    /// </summary>
	public partial class CompSelectionWindow : Window
	{
        #region "     V A R I A B L E S "
        /// <summary>
        /// Remaining count per height, keyed by height. It starts as a copy of ReqHeights, is
        /// decremented when a product of that height is chosen and incremented on delete, and only
        /// heights whose value is above zero appear in a new row's height dropdown.
        /// </summary>
        public Dictionary<int, int> HeightDictionary {
            get { return _HeightDictionary; }
            set { _HeightDictionary = value; }
        }
        private Dictionary<int, int> _HeightDictionary = new Dictionary<int, int>();
        private Dictionary<int, List<ComponentData>> _ClimbersDictionary = new Dictionary<int, List<ComponentData>>();
        /// <summary>
        /// Chosen climbers grouped by height: each chosen product adds its catalog ComponentData to
        /// the list for its height, and a delete removes one occurrence again, dropping the height
        /// key when its list becomes empty.
        /// </summary>
        public Dictionary<int, List<ComponentData>> SelectedClimbers {
            get { return _SelectedClimbers; }
            set { _SelectedClimbers = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedClimbers = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _SlidesPlasticDictionary = new Dictionary<int, List<ComponentData>>();
        /// <summary>
        /// Same shape and upkeep as SelectedClimbers, for line items whose family is SLIDES -
        /// PLASTIC.
        /// </summary>
        public Dictionary<int, List<ComponentData>> SelectedSlidesPlastic {
            get { return _SelectedSlidesPlastic; }
            set { _SelectedSlidesPlastic = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedSlidesPlastic = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _SlidesMetalDictionary = new Dictionary<int, List<ComponentData>>();
        /// <summary>
        /// Same shape and upkeep as SelectedClimbers, for line items whose family is SLIDES -
        /// METAL.
        /// </summary>
        public Dictionary<int, List<ComponentData>> SelectedSlidesMetal {
            get { return _SelectedSlidesMetal; }
            set { _SelectedSlidesMetal = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedSlidesMetal = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _PanelsElevatedDictionary = new Dictionary<int, List<ComponentData>>();
        /// <summary>
        /// Same shape and upkeep as SelectedClimbers, for line items whose family is PANELS -
        /// ELEVATED.
        /// </summary>
        public Dictionary<int, List<ComponentData>> SelectedPanelsElevated {
            get { return _SelectedPanelsElevated; }
            set { _SelectedPanelsElevated = value;}
        }
        private Dictionary<int, List<ComponentData>> _SelectedPanelsElevated = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _RoofsPlasticDictionary = new Dictionary<int, List<ComponentData>>();
        public Dictionary<int, List<ComponentData>> SelectedRoofsPlastic {
            get { return _SelectedRoofsPlastic; }
            set {_SelectedRoofsPlastic = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedRoofsPlastic = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _RoofsMetalDictionary = new Dictionary<int, List<ComponentData>>();
        public Dictionary<int, List<ComponentData>> SelectedRoofsMetal {
            get {return _SelectedRoofsMetal; }
            set { _SelectedRoofsMetal = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedRoofsMetal = new Dictionary<int, List<ComponentData>>();
        private Dictionary<int, List<ComponentData>> _ShadeCanopiesDictionary = new Dictionary<int, List<ComponentData>>();
        public Dictionary<int, List<ComponentData>> SelectedShadeCanopies {
            get { return _SelectedShadeCanopies; }
            set {_SelectedShadeCanopies = value; }
        }
        private Dictionary<int, List<ComponentData>> _SelectedShadeCanopies = new Dictionary<int, List<ComponentData>>();

        private Dictionary<int, List<ComponentData>> _TransferStationDictionary = new Dictionary<int, List<ComponentData>>();
        public Dictionary<int, List<ComponentData>> TransferStationDictionary {
            get { return _TransferStationDictionary; }
            set { _TransferStationDictionary = value; }
        }

        private Dictionary<int, List<ComponentData>> _SelectedComponents = new Dictionary<int, List<ComponentData>>();

        public Dictionary<int, List<ComponentData>> SelectedComponents {
            get { return _SelectedComponents; }
            set { _SelectedComponents = value; }
        }
        
        private MainWindow _MainWindow;
        private DesignTab _DesignTab;
        /// <summary>
        /// Shared row height for dropdowns and line item boxes; the sort order box inside a line
        /// item uses this value minus 10.
        /// </summary>
        private double LineItemRowHeight = 26;
        /// <summary>
        /// Source of CompData keys. It starts at 1 and grows by one after each chosen product, so
        /// keys are not reused within one window, including after a reset.
        /// </summary>
        private int KeyCounter = 1;
        /// <summary>
        /// Result flag for the caller, true only after SubmitBtn_Click found every height count at
        /// zero.
        /// </summary>
        public bool Ok {
            get { return _Ok; }
            set { _Ok = value; }
        }
        private int ActiveHeight = 0;
        private bool _Ok = false;

        /// <summary>
        /// Required count per family, keyed by the family labels "Climbers", "Slides - Plastic",
        /// "Slides - Metal" and "Panels - Elevated". It seeds the visible counters, caps them when
        /// a delete adds one back, and gates which families get height choices.
        /// </summary>
        public Dictionary<string, double> SliderCounts {
            get { return _SliderCounts; }
            set { _SliderCounts = value; }
        }
        private Dictionary<string, double> _SliderCounts = new Dictionary<string, double>();
        /// <summary>
        /// Required count per height as handed in. It is never changed here, so it serves as the
        /// upper bound when a delete raises a HeightDictionary entry and as the source for a reset.
        /// </summary>
        public Dictionary<int, int> ReqHeights {
            get { return _ReqHeights; }
            set { _ReqHeights = value; }
        }
        private Dictionary<int, int> _ReqHeights = new Dictionary<int, int>();
        
        /// <summary>
        /// Every chosen line item of this window, keyed by CompData.Key. Sort order, delete and
        /// line item rebuilding all work from this collection.
        /// </summary>
        private ComponentSelectionClass _CurrentOrder = new ComponentSelectionClass();
        /// <summary>
        /// Holds the chosen line items as a string-keyed dictionary of CompData.
        /// </summary>
        public class ComponentSelectionClass
        {
            public Dictionary<string, CompData> CompDictionary {
                get { return _CompDictionary; }
                set {_CompDictionary = value; }
            }
            private Dictionary<string, CompData> _CompDictionary = new Dictionary<string, CompData>();

            public ComponentSelectionClass()
            { }
        }
        
        
        /// <summary>
        /// One chosen line item as shown in the list, built from the six fields carried in a
        /// product dropdown item's Tag plus a key and a sort order.
        /// </summary>
        public class CompData
        {
            /// <summary>
            /// String form of KeyCounter at the time the item was chosen; also its key in
            /// _CurrentOrder.CompDictionary.
            /// </summary>
            public string Key { get; set; }
            /// <summary>
            /// Height the row was created with; used to find the HeightDictionary entry and the
            /// Selected* list to restore on delete.
            /// </summary>
            public int Height { get; set; }
            /// <summary>
            /// Catalog file name; the lookup key into ComponentDataDictionary.Instance for the
            /// Selected* dictionaries.
            /// </summary>
            public string Filename { get; set; }
            public string ProductNum { get; set; }
            public string Name { get; set; }
            public string Family { get; set; }
            public string Manufacturer { get; set; }
            /// <summary>
            /// Position in the list, 1-based. A new item gets the current highest value plus one,
            /// so with items at 1, 2 and 3 the next gets 4.
            /// </summary>
            public int SortOrder { get; set; }

            public CompData()
            { }
        }
        
        #endregion

        #region "     C O N S T H U B"
        /// <summary>
        /// False when there is nothing to choose from (no category was asked for), so the caller
        /// does not show the window.
        /// </summary>
        public bool CanOpen { get { return _SliderCounts.Count > 0; } }

        /// <summary>
        /// Opened from the design tab without the automation's counts: no category is asked for.
        /// </summary>
        public CompSelectionWindow(DesignTab dt) : this(dt, new Dictionary<string, double>(), new Dictionary<int, int>())
        {
        }

        /// <summary>
        /// Stores the design tab and both count dictionaries, seeds HeightDictionary from
        /// reqHeights, draws the height columns and writes each known family count into its counter
        /// box. Both dictionaries are kept by reference.
        /// </summary>
        public CompSelectionWindow(DesignTab dt, Dictionary<string, double> sliderCounts, Dictionary<int, int> reqHeights)
		{
            // Must run first, because every named control used below (MateHeightsStack, the
            // counter boxes) is created by it.
            InitializeComponent();
            _DesignTab = dt;
            _MainWindow = dt.MainWindow;
            _SliderCounts = sliderCounts;
            _ReqHeights = reqHeights;
            _CurrentOrder = new ComponentSelectionClass();
            // Copies the requirements instead of sharing the dictionary, so decrementing remaining
            // counts leaves ReqHeights intact for delete caps and resets.
            foreach( KeyValuePair<int, int> kvp in reqHeights) {
                if( !HeightDictionary.ContainsKey(kvp.Key)) {
                    HeightDictionary.Add(kvp.Key, kvp.Value);
                }
            }
            // At start remaining equals required, so drawing from ReqHeights shows the same
            // numbers HeightDictionary holds.
            CreateMateHeights(ReqHeights);
           
            // Only the four family labels are recognized; any other key is ignored here. A counter
            // whose key is absent keeps the text it was created with.
            foreach (KeyValuePair<string, double> kvp in sliderCounts) {

                switch (kvp.Key) {
                    case "Climbers":
                        // The double is written with ToString, so a count of 3.0 shows as "3"; the
                        // Add buttons later compare this text with "0".
                        ClimbersCountTb.Text = kvp.Value.ToString();
                        break;
                    case "Slides - Plastic":
                        SlidesPlasticCountTb.Text = kvp.Value.ToString();
                        break;
                    case "Slides - Metal":
                        SlidesMetalCountTb.Text = kvp.Value.ToString();
                        break;
                    case "Panels - Elevated":
                        PanelsElevatedCountTb.Text = kvp.Value.ToString();
                        break;
                }
            }
		}
        /// <summary>
        /// Redraws the height strip from scratch: one narrow column per entry, with the height on a
        /// gray box above and the count on a light box below. Called with ReqHeights at start and
        /// reset, and with HeightDictionary after each change, so the lower box shows what is still
        /// open.
        /// </summary>
        private void CreateMateHeights(Dictionary<int, int> ReqHeights) {
            int count = 0;
            MateHeightsStack.Children.Clear();
            foreach (KeyValuePair<int, int> kvp in ReqHeights) {
                // Every column but the first gets a 5-unit left margin so columns sit apart
                // without a leading gap.
                StackPanel sp = new StackPanel() {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    Margin = new Thickness(count == 0 ? 0 : 5, 0, 0, 0)
                };
                
                // Top box of the column: the height itself, read-only.
                TextBox CompHeightTb = new TextBox() {
                    Text = kvp.Key.ToString(),
                    Width = 32,
                    Height = 18,
                    FontWeight = FontWeights.Normal,

                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Converter.GetBrushFromHexString("#FFBBBBBB"),
                    IsReadOnly = true
                };

                sp.Children.Add(CompHeightTb);

                // Bottom box of the column: the count for that height, read-only.
                TextBox CompReqTb = new TextBox() {
                    Text = kvp.Value.ToString(),
                    Width = 32,
                    Height = 18,
                    FontWeight = FontWeights.Normal,

                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.WhiteSmoke,
                    IsReadOnly = true
                };
                sp.Children.Add(CompReqTb);
                MateHeightsStack.Children.Add(sp);
                count++;
            }
        }

        /// <summary>
        /// Shared handler for the four Add buttons, told apart by control name. Each appends a
        /// fresh pending row to its family's stack and scrolls to it, unless the family counter
        /// reads exactly "0", in which case it only beeps.
        /// </summary>
        private void AddCompBtn_Click(object sender, RoutedEventArgs e) {
            if (sender is Button) {
                Button btn = sender as Button;
                switch (btn.Name.ToString()) {
                    case "AddCompBtn1":
                        // Compares the counter text, not a number: the count is lowered in
                        // ProductNumberCb_SelectionChanged and never goes below zero, so "0" means
                        // nothing more may be added for this family.
                        if( ClimbersCountTb.Text != "0") {
                            // add stack to child panels in stack 1
                            try {
                                // The button's Tag becomes the row's family filter and must match
                                // one of the upper-case labels in AddNewComponent's switch,
                                // otherwise the row's height dropdown stays empty.
                                StackPanel sp = AddNewComponent(btn.Tag.ToString());
                                ComponentsStack1.Children.Add(sp);
                                // Keeps the new row in view when the stack is taller than its
                                // scroller.
                                ComponentsScroller1.ScrollToBottom();
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                            }
                        } else {
                            // A short beep is the only feedback that the family is already full.
                            Console.Beep(1000, 39);
                        }
                        break;
                    case "AddCompBtn2":
                        if (SlidesPlasticCountTb.Text != "0") {
                            // add stack to child panels in stack 2
                            try {
                                StackPanel sp = AddNewComponent(btn.Tag.ToString());
                                ComponentsStack2.Children.Add(sp);
                                ComponentsScroller2.ScrollToBottom();
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                            }
                        } else {
                            Console.Beep(1000, 39);
                        }
                        break;
                    case "AddCompBtn3":
                        if (SlidesMetalCountTb.Text != "0") {
                            // add stack to child panels in stack 3
                            try {
                                StackPanel sp = AddNewComponent(btn.Tag.ToString());
                                ComponentsStack3.Children.Add(sp);
                                ComponentsScroller3.ScrollToBottom();
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                            }
                        } else {
                            Console.Beep(1000, 39);
                        }
                        break;
                    case "AddCompBtn4":
                        if (PanelsElevatedCountTb.Text != "0") {
                            // add stack to child panels in stack 4
                            try {
                                StackPanel sp = AddNewComponent(btn.Tag.ToString());
                                ComponentsStack4.Children.Add(sp);
                                ComponentsScroller4.ScrollToBottom();
                            } catch (Exception ex) {
                                Console.WriteLine(ex.Message);
                            }
                        } else {
                            Console.Beep(1000, 39);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Builds a pending row: a horizontal container holding a "Height" caption, a delete button
        /// and a height dropdown. The container and the family tag travel on the controls' Tags so
        /// later handlers can find and replace the row.
        /// </summary>
        private StackPanel AddNewComponent(string tag) {
            // The returned container is what the Add handler puts into a stack; it is returned
            // even if building its content threw, in which case it may be empty.
            StackPanel containerStack = new StackPanel() {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Background = Brushes.White
            };
            try {
                

                StackPanel HeightControlVSP = new StackPanel() {
                    Orientation = System.Windows.Controls.Orientation.Vertical,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 5, 0, 0),
                };

                TextBox tb = new TextBox() {
                    IsHitTestVisible = false,
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Text = "Height",
                    Margin = new Thickness(0, 0, 0, 5),
                };
                HeightControlVSP.Children.Add(tb);

                StackPanel HeightControlHSP = new StackPanel() {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 0),
                };

                // Removes this pending row through CancelBtn_Click. Its Tag pairs the row
                // container with the family tag so the handler knows which stack to remove it
                // from.
                Button DeleteBtn = new Button() {
                    Content = "\ue106",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = new List<object>() { containerStack, tag }
                };
                DeleteBtn.Click += CancelBtn_Click;

                HeightControlHSP.Children.Add(DeleteBtn);
                
                // The Tag holds the row container and the family tag; HeightCb_SelectionChanged
                // reads both to build the product column and to filter the catalog.
                ComboBox HeightDropdown = new ComboBox() {
                    Width = 150,
                    Height = LineItemRowHeight,
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    Tag = new List<object>() { containerStack, tag }

                };
                // Each family gets height choices only when SliderCounts asked for it. For
                // example, with no "Slides - Metal" entry, a SLIDES - METAL row offers no heights
                // and so can never turn into a line item.
                switch (tag) {
                    case "CLIMBERS":
                       if(SliderCounts.ContainsKey("Climbers")) {
                            foreach (var kvp in HeightDictionary) {
                                // Only heights with open slots are offered. With HeightDictionary
                                // {8:0, 10:2}, the dropdown lists just 10.
                                if (kvp.Value > 0) {
                                    ComboBoxItem item = new ComboBoxItem() {
                                        Content = kvp.Key,
                                    };
                                    HeightDropdown.Items.Add(item);
                                }
                            }
                        }

                        break;
                    case "SLIDES - PLASTIC":
                        if (SliderCounts.ContainsKey("Slides - Plastic")) {
                            foreach (var kvp in HeightDictionary) {
                                if (kvp.Value > 0) {
                                    ComboBoxItem item = new ComboBoxItem() {
                                        Content = kvp.Key,
                                    };
                                    HeightDropdown.Items.Add(item);
                                }
                            }
                        }
                        break;
                    case "SLIDES - METAL":
                        if (SliderCounts.ContainsKey("Slides - Metal")) {
                            foreach (var kvp in HeightDictionary) {
                                if (kvp.Value > 0) {
                                    ComboBoxItem item = new ComboBoxItem() {
                                        Content = kvp.Key,
                                    };
                                    HeightDropdown.Items.Add(item);
                                }
                            }
                        }
                        break;
                    case "PANELS - ELEVATED":
                        if (SliderCounts.ContainsKey("Panels - Elevated")) {
                            foreach (var kvp in HeightDictionary) {
                                if (kvp.Value > 0) {
                                    ComboBoxItem item = new ComboBoxItem() {
                                        Content = kvp.Key,
                                    };
                                    HeightDropdown.Items.Add(item);
                                }
                            }
                        }
                        break;
                }

                // The handler builds the product column for this row from the chosen height.
                HeightDropdown.SelectionChanged += HeightCb_SelectionChanged;
                
                HeightControlHSP.Children.Add(HeightDropdown);
                HeightControlVSP.Children.Add(HeightControlHSP);
               
                containerStack.Children.Add(HeightControlVSP);

            } catch (Exception ex) {
                Console.WriteLine(String.Format("{0}", ex.Message));
            }
            // The container is returned even when building failed, so the caller always gets a
            // panel to add.
            return containerStack;
        }
        /// <summary>
        /// Reacts to a height choice in a pending row: queries the catalog for the row's family at
        /// that height, for the design's system type and age range, and replaces anything after the
        /// height column with a fresh product dropdown.
        /// </summary>
        private void HeightCb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
              
                if(sender is ComboBox && (sender as ComboBox).Tag is List<object>) {
                    ComboBox comboBox = (ComboBox)sender;
                    
                    List<object> tagList = (List<object>)comboBox.Tag;
                    // The Tag was set in AddNewComponent as {row container, family tag}; each part
                    // is type-checked before use.
                    StackPanel parentStackPanel = tagList[0] is StackPanel ? tagList[0] as StackPanel : null;
                    string filterType = tagList[1] is string ? tagList[1].ToString() : null;

                   

                    StackPanel ProductNumberVSP = new StackPanel() {
                        Orientation = System.Windows.Controls.Orientation.Vertical,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                        Margin = new Thickness(0, 5, 0, 0),
                    };

                    TextBox tb = new TextBox() {
                        IsHitTestVisible = false,
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Text = "Select Product",
                        Margin = new Thickness(5, 0, 0, 5),
                    };
                    ProductNumberVSP.Children.Add(tb);


                    // The product dropdown's Tag is the row container alone, which
                    // ProductNumberCb_SelectionChanged uses to remove the pending row once a
                    // product is chosen.
                    ComboBox ProdNumbersDropdown = new ComboBox() {
                        Width = 150,
                        Height = LineItemRowHeight,
                        FontWeight = FontWeights.Normal,
                        FontSize = 11,
                        Margin = new Thickness(5, 0, 0, 0),
                        Padding = new Thickness(3, 0, 3, 0),
                        BorderBrush = Brushes.LightGray,
                        BorderThickness = new Thickness(1, 1, 1, 1),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Background = Brushes.Transparent,
                        Tag = parentStackPanel
                        
                    };

                   
                    List<ComponentData> options = new List<ComponentData>();
                    // Height values were added as int Content, so the text is parsed back; if
                    // parsing fails selHt stays 0 and the catalog is queried for height 0.
                    string ht_text = (comboBox.Items[comboBox.SelectedIndex] as ComboBoxItem).Content.ToString();
                    int selHt = 0;
                    int.TryParse(ht_text, out selHt);
                    // ActiveHeight is window-wide state: it holds the height of the most recently
                    // picked row. Later steps read the height stored on the product item instead.
                    ActiveHeight = selHt;

                    string activeSysType = this._DesignTab.KCD_Data.SystemType;

                    // Folds several system type codes into the form the catalog query expects: R5
                    // and RH5 become "R5", R35 and RH3 become "R35". Any other code, RV5 included,
                    // is passed through as it is.
                    switch(this._DesignTab.KCD_Data.SystemType) {
                        case "R5":
                        case "RH5":
                            activeSysType = "R5";
                            break;
                        case "R35":
                        case "RH3":
                            activeSysType = "R35";
                            break;
                        case "RV5":
                            activeSysType = "RV5";
                            break;
                    }

                    // The family tag is upper-cased and passed as a one-item family list, together
                    // with the height, the folded system type and the design's age range.
                    options = ComponentDataDictionary.Instance.GetCompsByFamilyHeightSystem(new List<string>() { filterType.ToUpper() }, selHt, activeSysType, this._DesignTab.KCD_Data.AgeRange);

                    // Products are listed by part number.
                    var orderedOptions = options.OrderBy(comp => comp.Partnumber);
                    foreach (ComponentData opt in orderedOptions) {

                        ComboBoxItem item = new ComboBoxItem {
                            Content = $"{opt.Partnumber} | {opt.Name}",
                            Tag = $"{opt.Partnumber} | {opt.Name} | {opt.Family} | {opt.FileName} | {opt.Manufacturer} | {selHt}"
                        };
                        ProdNumbersDropdown.Items.Add(item);
                    }

                    ProdNumbersDropdown.SelectionChanged += ProductNumberCb_SelectionChanged;
                    // Keeps only the first child, the height column, so picking another height
                    // replaces the product column instead of stacking a second one.
                    parentStackPanel.Children.RemoveRange(1, parentStackPanel.Children.Count - 1);
                    ProductNumberVSP.Children.Add(ProdNumbersDropdown);
                    parentStackPanel.Children.Add(ProductNumberVSP);

                }
            }
            catch(Exception ex) {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Turns a pending row into a committed line item: it unpacks the chosen product's Tag,
        /// stores a new CompData in _CurrentOrder, lowers the height and family counters, records
        /// the catalog entry in the family's Selected* dictionary, and swaps the pending row for a
        /// read-only line item in the family's stack.
        /// </summary>
        private void ProductNumberCb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                if (sender is ComboBox && (sender as ComboBox).Tag is StackPanel) {
                    ComboBox comboBox = (ComboBox)sender;
                    StackPanel parentStackPanel = (StackPanel)comboBox.Tag;
                    int selIndex = comboBox.SelectedIndex;
                    // Splitting on '|' gives the six fields in the order written in
                    // HeightCb_SelectionChanged; each is trimmed because the separator includes
                    // spaces.
                    List<string> compValuesList = (comboBox.Items[selIndex] as ComboBoxItem).Tag.ToString().Split(new char[] { '|' }).ToList();

                    string ProdNum = compValuesList[0].Trim();
                    string CompName = compValuesList[1].Trim();
                    string Family = compValuesList[2].Trim();
                    string fileName = compValuesList[3].Trim();
                    string man = compValuesList[4].Trim();
                    // The height comes from the item's own Tag, so rows picked at different
                    // heights each keep their own value.
                    int selHt = Convert.ToInt32( compValuesList[5].Trim() );
                    


                    // Highest numeric key already stored, taken before the new item is added; it
                    // only feeds the margin test below. Keys are KeyCounter strings, so each
                    // parses as an int.
                    int highestIndex = 0;
                    foreach (KeyValuePair<string, CompData> kvp in _CurrentOrder.CompDictionary) {
                        int tempKeyInt = Convert.ToInt32(kvp.Key);
                        if (highestIndex < tempKeyInt ) highestIndex = tempKeyInt;
                    }
                    string tempKey = highestIndex.ToString();

                    // SortOrder is computed before the item is added, so it lands one past the
                    // current last item.
                    CompData currentCompData = new CompData() {
                        Name = CompName,
                        ProductNum = ProdNum,
                        Height = selHt,
                        Family = Family,
                        Key = KeyCounter.ToString(),
                        Filename = fileName,
                        SortOrder = GetLastSortOrder() + 1,
                        Manufacturer = man
                    };
                    // KeyCounter values do not repeat, so the ContainsKey guard normally lets
                    // every new item in.
                    if ( !_CurrentOrder.CompDictionary.ContainsKey(currentCompData.Key)) _CurrentOrder.CompDictionary.Add(currentCompData.Key, currentCompData);

                    StackPanel LineItemSP = CreateCompLineItem(currentCompData);
                    // Gives every line item but the first a 5-unit top gap. First pick: the
                    // dictionary was empty, highestIndex is 0 and the only key is "1", which
                    // equals "1", so no margin. Second pick: highestIndex is 1, "2" differs from
                    // the first key "1", so the margin is set.
                    if (_CurrentOrder.CompDictionary.Keys.Count > 0 && (highestIndex + 1).ToString() != _CurrentOrder.CompDictionary.Keys.First()) {
                        
                        LineItemSP.Margin = new Thickness(0, 5, 0, 0);
                    }

                    // Reduce remaining component height count - only if height greater than 0
                    if (selHt > 0 && HeightDictionary.ContainsKey(selHt)) {
                        // Never takes a height below zero; at zero the pick is still recorded but
                        // the height strip is not redrawn.
                        if( (HeightDictionary[selHt] - 1) >= 0) {
                            HeightDictionary[selHt] = HeightDictionary[selHt] - 1;
                            // Redraws from HeightDictionary so the lower boxes show what remains.
                            CreateMateHeights(HeightDictionary);
                        }
                    }

                    // The catalog family of the chosen product, upper-cased, decides which counter
                    // is lowered and which stack receives the line item.
                    switch (Family.ToUpper()) {
                        case "CLIMBERS":
                            int tempClimberCount = 0;
                            int.TryParse(ClimbersCountTb.Text, out tempClimberCount);
                            // The family counter is decremented but never below zero. The Add button
                            // only checks for the exact text "0", so it blocks new rows once the
                            // count reaches zero.
                            ClimbersCountTb.Text = Math.Max(tempClimberCount - 1, 0).ToString();
                            
                            // The Selected* dictionary is only updated when the file name is a
                            // catalog key; otherwise the line item still shows and the counters
                            // still drop.
                            if( ComponentDataDictionary.Instance.ContainsKey(fileName)) {
                             
                                if (!SelectedClimbers.ContainsKey(selHt)) {
                                    SelectedClimbers.Add(selHt, new List<ComponentData>() { ComponentDataDictionary.Instance[fileName] });
                                } else {
                                    SelectedClimbers[selHt].Add(ComponentDataDictionary.Instance[fileName]);
                                }
                            }
                            // The finished line item goes to the end of the family stack and the
                            // pending row is removed, so committed items move below any rows still
                            // pending.
                            ComponentsStack1.Children.Add(LineItemSP);
                            ComponentsStack1.Children.Remove(parentStackPanel);
                            break;
                        case "SLIDES - PLASTIC":
                            int tempSlPlasticCount = 0;
                            int.TryParse(SlidesPlasticCountTb.Text, out tempSlPlasticCount);
                            SlidesPlasticCountTb.Text = Math.Max(tempSlPlasticCount - 1, 0).ToString();

                            if (ComponentDataDictionary.Instance.ContainsKey(fileName)) {

                                if (!SelectedSlidesPlastic.ContainsKey(selHt)) {
                                    SelectedSlidesPlastic.Add(selHt, new List<ComponentData>() { ComponentDataDictionary.Instance[fileName] });
                                } else {
                                    SelectedSlidesPlastic[selHt].Add(ComponentDataDictionary.Instance[fileName]);
                                }
                            }
                            ComponentsStack2.Children.Add(LineItemSP);
                            ComponentsStack2.Children.Remove(parentStackPanel);
                            break;
                        case "SLIDES - METAL":
                            int tempSlMetalCount = 0;
                            int.TryParse(SlidesMetalCountTb.Text, out tempSlMetalCount);
                            SlidesMetalCountTb.Text = Math.Max(tempSlMetalCount - 1, 0).ToString();

                            if (ComponentDataDictionary.Instance.ContainsKey(fileName)) {

                                if (!SelectedSlidesMetal.ContainsKey(selHt)) {
                                    SelectedSlidesMetal.Add(selHt, new List<ComponentData>() { ComponentDataDictionary.Instance[fileName] });
                                } else {
                                    SelectedSlidesMetal[selHt].Add(ComponentDataDictionary.Instance[fileName]);
                                }
                            }
                            ComponentsStack3.Children.Add(LineItemSP);
                            ComponentsStack3.Children.Remove(parentStackPanel);
                            break;
                        case "PANELS - ELEVATED":
                            int tempPanElCount = 0;
                            int.TryParse(PanelsElevatedCountTb.Text, out tempPanElCount);
                            PanelsElevatedCountTb.Text = Math.Max(tempPanElCount - 1, 0).ToString();

                            if (ComponentDataDictionary.Instance.ContainsKey(fileName)) {

                                if (!SelectedPanelsElevated.ContainsKey(selHt)) {
                                    SelectedPanelsElevated.Add(selHt, new List<ComponentData>() { ComponentDataDictionary.Instance[fileName] });
                                } else {
                                    SelectedPanelsElevated[selHt].Add(ComponentDataDictionary.Instance[fileName]);
                                }
                            }
                            ComponentsStack4.Children.Add(LineItemSP);
                            ComponentsStack4.Children.Remove(parentStackPanel);
                            break;
                    }

                    // Advanced only after a successful commit, so the next item gets a fresh key.
                    KeyCounter++;
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }

        private void CancelBtn_Click1(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// Removes a pending row from its family stack. Nothing was counted for a pending row, so
        /// no counters or dictionaries change.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            try {
                if (sender is Button && (sender as Button).Tag is List<object>) {
                    List<object> tagList = (sender as Button).Tag as List<object>;
                    StackPanel parentStackPanel = tagList[0] is StackPanel ? tagList[0] as StackPanel : null;
                    string filterType = tagList[1] is string ? tagList[1].ToString() : null;
                    // The family tag from the button picks the stack; an unknown tag removes
                    // nothing.
                    switch (filterType) {
                        case "CLIMBERS":
                            ComponentsStack1.Children.Remove(parentStackPanel);
                            break;
                        case "SLIDES - PLASTIC":
                            ComponentsStack2.Children.Remove(parentStackPanel);
                            break;
                        case "SLIDES - METAL":
                            ComponentsStack3.Children.Remove(parentStackPanel);
                            break;
                        case "PANELS - ELEVATED":
                            ComponentsStack4.Children.Remove(parentStackPanel);
                            break;
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Builds dropdown items from the names of the pType enum after passing each through
        /// HumanizeConverter, skipping any whose humanized text is in omitions and any repeat of
        /// text already added.
        /// </summary>
        public List<ComboBoxItem> EnumToComboBoxItemsList(List<string> omitions) {
            List<ComboBoxItem> list = new List<ComboBoxItem>();
            try {
                List<string> enumsStrings = Enum.GetNames(typeof(pType)).ToList<string>();
                List<string> itemsStrings = new List<string>();
                HumanizeConverter hc = new HumanizeConverter();
                foreach (string val in enumsStrings) {
                    string item = hc.Humanize(val);
                    // The omit list is matched against the humanized text, not the raw enum name.
                    if (!omitions.Contains(item)) {
                        ComboBoxItem cbi = new ComboBoxItem() {
                            Content = item
                        };
                        // Two enum names that humanize to the same text yield one item.
                        if (!itemsStrings.Contains(item)) {
                            itemsStrings.Add(item);
                            list.Add(cbi);
                        }
                    }
                }

            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// Clears ComponentsStack1 and refills it with a line item for every entry of _CurrentOrder
        /// in ascending SortOrder, each with a 5-unit top margin.
        /// </summary>
        private void PopulateCompLineItems() {

            try {
                ComponentsStack1.Children.Clear();
                List<CompData> tempCompList = new List<CompData>();
                var query = from od in _CurrentOrder.CompDictionary.Values
                            orderby od.SortOrder ascending
                            select od;
                tempCompList = query.ToList<CompData>();

                foreach (CompData lineItem in tempCompList) {
                    StackPanel LineItemSP = CreateCompLineItem(lineItem);
                    LineItemSP.Margin = new Thickness(0, 5, 0, 0);

                    ComponentsStack1.Children.Add(LineItemSP);

                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Builds one read-only line item row: product number, family, height and name boxes sized
        /// to the column header labels, then a gray strip with the sort order and a delete button.
        /// The row's Tag is the CompData it shows.
        /// </summary>
        private StackPanel CreateCompLineItem(CompData lineItem) {
            Brush b = Converter.GetBrushFromHexString("#FFEBEBEB");
            StackPanel outerContainerSP = new StackPanel() {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Background = Brushes.White,
                Margin = new Thickness(0, 0, 0, 0),
                Tag = lineItem
            };
            try {

                // Widths come from the header labels (PCNumLbl1, FamilyLbl1, CompHeightLbl1,
                // CompNameLbl1), so line items line up with the column headings.
                TextBox ProductNumberTextBox = new TextBox() {
                    Text = lineItem.ProductNum,
                    Width = PCNumLbl1.Width,
                    Height = LineItemRowHeight,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,



                    IsReadOnly = true,
                };
                outerContainerSP.Children.Add(ProductNumberTextBox);

                TextBox FamilyTextBox = new TextBox() {
                    Width = FamilyLbl1.Width,
                    Height = LineItemRowHeight,
                    Text = lineItem.Family,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    FontStyle = FontStyles.Normal,
                    IsReadOnly = false,

                };
                outerContainerSP.Children.Add(FamilyTextBox);

                TextBox HeightTextBox = new TextBox() {
                    Width = CompHeightLbl1.Width,
                    Height = LineItemRowHeight,
                    Text = lineItem.Height.ToString(),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    FontStyle = FontStyles.Normal,
                    IsReadOnly = false,

                };
                outerContainerSP.Children.Add(HeightTextBox);

                TextBox CompNameTextBox = new TextBox() {
                    Width = CompNameLbl1.Width,
                    Height = LineItemRowHeight,
                    Text = lineItem.Name,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    FontStyle = FontStyles.Normal,
                    IsReadOnly = false,

                };
                CompNameTextBox.Tag = new List<object>() { outerContainerSP, lineItem };
                outerContainerSP.Children.Add(CompNameTextBox);

                StackPanel BtnStackPanel = new StackPanel() {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    Background = Brushes.LightGray,
                    Height = 26,
                    Width = 140
                };

                // Shows the item's SortOrder as a small label that cannot be clicked or focused.
                TextBox SortOrderTb = new TextBox() {
                    Width = 20,
                    Height = LineItemRowHeight - 10,
                    Text = lineItem.SortOrder.ToString(),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 9,
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = b,
                    IsHitTestVisible = false,

                };
                BtnStackPanel.Children.Add(SortOrderTb);

                // The delete button's Tag is {row, CompData}; DeleteBtn_Click needs the row to
                // remove it and the CompData to restore counts.
                Button btn = new Button() {
                    Content = "\ue106",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    ToolTip = "Delete",
                    Tag = new List<object>() { outerContainerSP, lineItem }
                };
                btn.Click += DeleteBtn_Click;
                BtnStackPanel.Children.Add(btn);

                outerContainerSP.Children.Add(BtnStackPanel);
            } catch (Exception ex) {
                Console.WriteLine(String.Format("{0}", ex.Message));
            }
            return outerContainerSP;
        }
        /// <summary>
        /// Moves an item one place later by swapping SortOrder with the item holding the next
        /// value, then rebuilds the list. Nothing happens when the item already holds the highest
        /// sort order.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e) {

            try {
                if (sender is RepeatButton) {
                    RepeatButton btn = (RepeatButton)sender;
                    if (btn.Tag is List<object>) {
                        List<object> tagList = btn.Tag as List<object>;
                        StackPanel sp = tagList[0] as StackPanel;
                        OrderDetail od = tagList[1] as OrderDetail;
                        int lastSortOrder = GetLastSortOrder();
                        // Example: with sort orders 1, 2, 3 and the item at 2, the item at 3
                        // becomes 2 and this item becomes 3.
                        if (od.SortOrder != lastSortOrder) {
                            int currentSortOrder = od.SortOrder;
                            int downSortOrder = od.SortOrder + 1;
                            foreach (CompData compItem in _CurrentOrder.CompDictionary.Values) {
                                if (compItem.SortOrder == downSortOrder) {
                                    compItem.SortOrder = currentSortOrder;
                                    break;
                                }
                            }
                            od.SortOrder = downSortOrder;

                            PopulateCompLineItems();
                        }
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Moves an item one place earlier by swapping SortOrder with the item holding the value
        /// one lower, then rebuilds the list with PopulateCompLineItems.
        /// </summary>
        private void UpBtn_Click(object sender, RoutedEventArgs e) {
            try {
                if (sender is RepeatButton) {
                    RepeatButton btn = (RepeatButton)sender;
                    if (btn.Tag is List<object>) {
                        List<object> tagList = btn.Tag as List<object>;
                        StackPanel sp = tagList[0] as StackPanel;
                        CompData cd = tagList[1] as CompData;

                        // An item at position 1 stays put. Example: with the item at 3, the item
                        // at 2 becomes 3 and this one becomes 2.
                        if (cd.SortOrder - 1 >= 1) {
                            int currentSortOrder = cd.SortOrder;
                            int upSortOrder = cd.SortOrder - 1;

                            foreach (CompData compItem in _CurrentOrder.CompDictionary.Values) {
                                if (compItem.SortOrder == upSortOrder) {
                                    compItem.SortOrder = currentSortOrder;
                                    break;
                                }
                            }
                            cd.SortOrder = upSortOrder;

                            PopulateCompLineItems();
                        }
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// After a Yes confirmation, undoes one committed line item: it raises the family counter
        /// back toward its SliderCounts limit, removes the row and its Selected* entry, raises the
        /// height count back toward its ReqHeights limit and drops the CompData from _CurrentOrder.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e) {
            try {
                if (sender is Button) {
                    Button btn = (Button)sender;
                    if (btn.Tag is List<object>) {
                        List<object> tagList = btn.Tag as List<object>;
                        StackPanel sp = tagList[0] as StackPanel;
                        CompData cd = tagList[1] as CompData;

                        string msg = string.Format("Delete the line item: {0} {1}?", cd.ProductNum, cd.Name);
                        // Nothing changes unless the user answers Yes.
                        MessageBoxResult result = MessageBox.Show(msg, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes) {
                            switch (cd.Family.ToUpper()) {
                                case "CLIMBERS":
                                    int tempClimberCount = 0;
                                    int.TryParse(ClimbersCountTb.Text, out tempClimberCount);
                                    // The counter is raised by one but not past the requested
                                    // total. With a requested total of 3 and the counter at 2, it
                                    // becomes 3; at 3 it stays 3.
                                    if( (tempClimberCount + 1) <= SliderCounts["Climbers"] ) {
                                        ClimbersCountTb.Text = (tempClimberCount + 1).ToString();
                                    }
                                    ComponentsStack1.Children.Remove(sp);
                                    // Removes one occurrence of this product's catalog entry at
                                    // this height from the family's selections.
                                    RemoveFromSelected(SelectedClimbers, cd);
                                    break;
                                case "SLIDES - PLASTIC":
                                    int tempSlPlasticCount = 0;
                                    int.TryParse(SlidesPlasticCountTb.Text, out tempSlPlasticCount);
                                    if( (tempSlPlasticCount + 1) <= SliderCounts["Slides - Plastic"] ) {
                                        SlidesPlasticCountTb.Text = (tempSlPlasticCount + 1).ToString();
                                    }
                                    ComponentsStack2.Children.Remove(sp);
                                    RemoveFromSelected(SelectedSlidesPlastic, cd);
                                    break;
                                case "SLIDES - METAL":
                                    int tempSlMetalCount = 0;
                                    int.TryParse(SlidesMetalCountTb.Text, out tempSlMetalCount);
                                    if( (tempSlMetalCount + 1) <= SliderCounts["Slides - Metal"] ) {
                                        SlidesMetalCountTb.Text = (tempSlMetalCount + 1).ToString();
                                    }
                                    ComponentsStack3.Children.Remove(sp);
                                    RemoveFromSelected(SelectedSlidesMetal, cd);
                                    break;
                                case "PANELS - ELEVATED":
                                    int tempPanElCount = 0;
                                    int.TryParse(PanelsElevatedCountTb.Text, out tempPanElCount);
                                    if( (tempPanElCount + 1) <= SliderCounts["Panels - Elevated"] ) {
                                        PanelsElevatedCountTb.Text = (tempPanElCount + 1).ToString();
                                    }
                                    ComponentsStack4.Children.Remove(sp);
                                    RemoveFromSelected(SelectedPanelsElevated, cd);
                                    break;
                            }
                            // Restore remaining component height count
                            if (cd.Height > 0 && HeightDictionary.ContainsKey(cd.Height)) {
                                // ReqHeights has every key HeightDictionary has, since
                                // HeightDictionary was copied from it. With 2 required and 1
                                // remaining, remaining becomes 2; at 2 it stays 2.
                                if ((HeightDictionary[cd.Height] + 1) <= ReqHeights[cd.Height]) {
                                    HeightDictionary[cd.Height] = HeightDictionary[cd.Height] + 1;
                                    CreateMateHeights(HeightDictionary);
                                }
                            }
                            
                            // The entry is found by reference and not by key, because the line
                            // item only carries its CompData. Its Selected* entry was removed in
                            // the family switch above.
                            string keyToDelete = string.Empty;
                            foreach (KeyValuePair<string, CompData> kvp in _CurrentOrder.CompDictionary) {
                                if (kvp.Value == cd) {
                                    keyToDelete = kvp.Key;
                                    break;
                                }
                            }
                            if( keyToDelete != string.Empty) {
                                _CurrentOrder.CompDictionary.Remove(keyToDelete);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Highest SortOrder among current items, or 0 when there are none, so the first new item
        /// gets 1.
        /// </summary>
        private int GetLastSortOrder() {
            int lastOrder = 0;
            foreach (CompData od in _CurrentOrder.CompDictionary.Values) {
                if (od.SortOrder > lastOrder) lastOrder = od.SortOrder;
            }
            return lastOrder;
        }
        /// <summary>
        /// Removes the catalog entry for cd from the list stored under cd.Height, and the height
        /// key itself once its list is empty. Nothing happens if the file name is not a catalog key
        /// or no list exists for that height.
        /// </summary>
        private void RemoveFromSelected(Dictionary<int, List<ComponentData>> selected, CompData cd) {
            if (ComponentDataDictionary.Instance.ContainsKey(cd.Filename) && selected.ContainsKey(cd.Height)) {
                // List.Remove drops only the first equal element, so when the same product was
                // chosen twice at one height, one delete removes one of them.
                selected[cd.Height].Remove(ComponentDataDictionary.Instance[cd.Filename]);
                if (selected[cd.Height].Count == 0) selected.Remove(cd.Height);
            }
        }
        /// <summary>
        /// Closes with Ok set to true only when every remaining height count is zero; otherwise it
        /// beeps and stays open.
        /// </summary>
        private void SubmitBtn_Click(object sender, RoutedEventArgs e) {
            bool allFilled = true;
            // Family counters are not checked, only heights. With HeightDictionary empty the loop
            // never runs and the window closes with Ok true.
            foreach(KeyValuePair<int,int> kvp in HeightDictionary) {
                if(kvp.Value != 0) {
                    allFilled = false;
                    break;
                }
            }
            if(allFilled) {
                _Ok = true;
                Close();
            } else
                Console.Beep();
        }
        /// <summary>
        /// After a Yes confirmation, returns the form to its opening state: the remaining heights
        /// are copied again from ReqHeights, the strip is redrawn, the chosen items and selections
        /// are cleared, and each family counter is reset from SliderCounts.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e) {
            MessageBoxResult result = MessageBox.Show("Reset the form and clear all components?", "Reset Form", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes) {
                // Cleared and refilled instead of replaced, so the dictionary instance exposed
                // through HeightDictionary stays the same.
                HeightDictionary.Clear();
                foreach (KeyValuePair<int, int> kvp in ReqHeights) {
                    if (!HeightDictionary.ContainsKey(kvp.Key)) {
                        HeightDictionary.Add(kvp.Key, kvp.Value);
                    }
                }
                // Right after the refill, remaining and required are equal, so drawing from
                // ReqHeights shows the current counts.
                CreateMateHeights(ReqHeights);

                // Clears the visible rows, _CurrentOrder and the Selected* dictionaries.
                // KeyCounter and ActiveHeight keep their values across a reset.
                _CurrentOrder.CompDictionary.Clear();
                SelectedClimbers.Clear();
                SelectedSlidesPlastic.Clear();
                SelectedSlidesMetal.Clear();
                SelectedPanelsElevated.Clear();
                ComponentsStack1.Children.Clear();
                ComponentsStack2.Children.Clear();
                ComponentsStack3.Children.Clear();
                ComponentsStack4.Children.Clear();

                // Same mapping as in the constructor: only the four known family labels reset a
                // counter.
                foreach (KeyValuePair<string, double> kvp in SliderCounts) {

                    switch (kvp.Key) {
                        case "Climbers":
                            ClimbersCountTb.Text = kvp.Value.ToString();
                            break;
                        case "Slides - Plastic":
                            SlidesPlasticCountTb.Text = kvp.Value.ToString();
                            break;
                        case "Slides - Metal":
                            SlidesMetalCountTb.Text = kvp.Value.ToString();
                            break;
                        case "Panels - Elevated":
                            PanelsElevatedCountTb.Text = kvp.Value.ToString();
                            break;
                    }
                }
            }
        }
        private void CancelSelectionBtn_Click(object sender, RoutedEventArgs e) {
            // Closes only after a Yes; a No leaves the window and all choices as they are.
            MessageBoxResult result = MessageBox.Show("Cancel Component Selection?","Cancel", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if(result == MessageBoxResult.Yes) {
                // Callers read Ok to tell a cancel from a submit. Ok is only set true by a
                // completed submit, so closing the window any other way leaves it false.
                _Ok = false;
                Close();
            }
        }
        #endregion

    }
}
