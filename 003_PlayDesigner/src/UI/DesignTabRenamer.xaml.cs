/*
 * Builds a dialog with one row for each DesignTab in the main window's tab control. Each row holds
 * an editable structure number and structure name, a read-only list of the tab's components other
 * than posts, caps and fillers, and per-row buttons. Each row button keeps its target text boxes,
 * part numbers and tab in its Tag list, so its click handler can rewrite those boxes without
 * searching the visual tree. Nothing reaches the tabs until Save: ValidateChanges reads every row
 * back by fixed child positions and splits repeated numbers into numbered keys, then
 * SaveChangesBtn_Click writes those keys and names into each tab's KCD_Data and header. Reset
 * rebuilds the rows from the tabs, which drops unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTabRenamer.xaml
    /// </summary>
    public partial class DesignTabRenamer : Window
    {
        #region Private fields
        /// <summary>
        /// Source of the tabs. It is set once in the constructor and read only while rows are
        /// built.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Distinct structure numbers and header names, in first-seen order, collected while
        /// PopulateDesignTabStack walks the tabs.
        /// </summary>
        private List<string> StructureNumbers = new List<string>();
        private List<string> HeaderNames = new List<string>();
        /// <summary>
        /// State left by the last GetRandomNum call: the integer drawn, and its decimal and hex
        /// text.
        /// </summary>
        private int _CurrentSeed = 0;
        private string _CurrentHex = string.Empty;
        private string _SeedNumber = string.Empty;
        private string _HexNumber = string.Empty;
        /// <summary>
        /// Revision letter appended to every number GetRandomNum returns.
        /// </summary>
        private string _CurrentRev = "A";
        #endregion

        #region Ctors
        public DesignTabRenamer(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // The three XAML buttons serve only as templates, since each row's buttons copy their
            // Content and Style. They are hidden here so they do not appear on their own.
            CopyStNumToNameBtn.Visibility = Visibility.Collapsed;
            AutoRenameBtn.Visibility = Visibility.Collapsed;
            AutoGenerateBtn.Visibility = Visibility.Collapsed;
            // Must run after InitializeComponent, because it needs DesignTabStack and the template
            // buttons to exist.
            PopulateDesignTabStack();

        }
        #endregion

        #region Methods

        private void PopulateDesignTabStack()
        {
            // Rows alternate between these two backgrounds by the row counter x: even rows are
            // light blue, odd rows are light grey.
            Brush brush1 = Brushes.LightBlue;
            Brush brush2 = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            int x = 0;
            // Items that are not a DesignTab are skipped and do not advance x, so the stripe
            // pattern counts rows only.
            foreach (var item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab curtab = item as DesignTab;
                    #region Structure Number and Names
                    if (!StructureNumbers.Contains(curtab.KCD_Data.StructureNumber))
                        StructureNumbers.Add(curtab.KCD_Data.StructureNumber);
                    if (!HeaderNames.Contains(curtab.KCD_Data.HeaderName))
                        HeaderNames.Add(curtab.KCD_Data.HeaderName);
                    #endregion

                    // The row's Tag holds its tab, and ValidateChanges finds the tab through it.
                    // The child order built below (name block first, then the button and part-list
                    // panel) is the layout that ValidateChanges and EasyButtonBtn_Click index by
                    // position.
                    StackPanel tabContent = new StackPanel() { Orientation = Orientation.Horizontal, Tag = curtab };
                    double labWidth = 110.0;
                    double tbWidth = 150.0;
                    double tbHeight = 24.0;
                    if (x % 2 == 0) tabContent.Background = brush1;
                    else tabContent.Background = brush2;

                    #region Labels and Text Boxes for Structure Numbers, Structure Names
                    StackPanel spStackAndName = new StackPanel() { Orientation = Orientation.Vertical };
                    StackPanel spStructure = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0) };
                    Label labStructure = new Label() { Content = "Structure #", Width = labWidth, Height = tbHeight, FontFamily = new FontFamily(Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontWeight = FontWeights.DemiBold, IsTabStop = false };
                    spStructure.Children.Add(labStructure);
                    // The number box is child 1 of spStructure, after its label; ValidateChanges
                    // reads it at exactly that index.
                    TextBox tbStructure = new TextBox()
                    {
                        Text = curtab.KCD_Data.StructureNumber,
                        Width = tbWidth,
                        Height = tbHeight,
                        FontFamily = new FontFamily(Data_Structures.PlayDesignerUserExt.DefaultPromptFont),
                        FontWeight = FontWeights.Normal,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsReadOnly = false,
                        IsHitTestVisible = true,
                        IsTabStop = true
                    };
                    spStructure.Children.Add(tbStructure);
                    spStackAndName.Children.Add(spStructure);
                    StackPanel spHeader = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 0) };
                    Label labHeader = new Label() { Content = "Structure Name", Width = labWidth, Height = tbHeight, FontFamily = new FontFamily(Data_Structures.PlayDesignerUserExt.DefaultPromptFont), FontWeight = FontWeights.DemiBold, IsTabStop = false };
                    spHeader.Children.Add(labHeader);
                    // The name box is child 1 of spHeader; ValidateChanges reads it at that index
                    // as well.
                    TextBox tbHeader = new TextBox()
                    {
                        Text = curtab.KCD_Data.HeaderName,
                        Width = tbWidth,
                        Height = tbHeight,
                        FontFamily = new FontFamily(Data_Structures.PlayDesignerUserExt.DefaultPromptFont),
                        FontWeight = FontWeights.Normal,
                        BorderThickness = new Thickness(0),
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        IsReadOnly = false,
                        IsHitTestVisible = true,
                        IsTabStop = true
                    };
                    spHeader.Children.Add(tbHeader);
                    spStackAndName.Children.Add(spHeader);
                    tabContent.Children.Add(spStackAndName);
                    #endregion

                    #region Buttons and Text Box for Copy Num to Name, Auto Rename, and Part List respectively
                    StackPanel spButtonsAndPartList = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 2.5), Height = (tbHeight * 2) };
                    // Tag index 0 is the number box and index 1 is the name box, which is the
                    // order CopyNumToName_Click reads.
                    Button btnCopyStNumToName = new Button()
                    {
                        Name = "CopyNumToName",
                        Margin = new Thickness(3, 0, 3, 0),
                        FontSize = 9.5,
                        Width = 32,
                        Height = 45,
                        Content = CopyStNumToNameBtn.Content,
                        Style = CopyStNumToNameBtn.Style,
                        VerticalAlignment = VerticalAlignment.Top,
                        Tag = new List<object>() { tbStructure, tbHeader }
                    };
                    btnCopyStNumToName.Click += CopyNumToName_Click;
                    spButtonsAndPartList.Children.Add(btnCopyStNumToName);


                    // EasyButtonBtn_Click finds this button by the Name "AutoRename". It is only
                    // added to the row in the cases chosen below, so some rows have none.
                    Button btnAutoRename = new Button()
                    {
                        Name = "AutoRename",
                        Margin = new Thickness(0, 0, 3, 0),
                        FontSize = 9,
                        Width = 45,
                        Height = 45,
                        Content = AutoRenameBtn.Content,
                        VerticalAlignment = VerticalAlignment.Top,
                        Style = AutoRenameBtn.Style
                    };
                    btnAutoRename.Click += AutoRenameBtn_Click;

                    // EasyButtonBtn_Click finds this button by the Name "AutoGenerate". It is only
                    // added to the row for STRUCTURE tabs.
                    Button btnAutoGenerate = new Button()
                    {
                        Name = "AutoGenerate",
                        Margin = new Thickness(0, 0, 3, 0),
                        FontSize = 9,
                        Width = 45,
                        Height = 45,
                        Content = AutoGenerateBtn.Content,
                        VerticalAlignment = VerticalAlignment.Top,
                        Style = AutoGenerateBtn.Style
                    };
                    btnAutoGenerate.Click += AutoGenerate_Click;


                    #region Determine which component list to send
                    string partlist = string.Empty;
                    TextBox tbPartList = new TextBox()
                    {
                        Text = "",
                        Width = 470,
                        Height = (tbHeight * 2),
                        FontSize = 11,
                        FontFamily = new FontFamily(Data_Structures.PlayDesignerUserExt.DefaultPromptFont),
                        FontWeight = FontWeights.Normal,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        TextWrapping = TextWrapping.Wrap,
                        BorderThickness = new Thickness(0),
                        Background = Brushes.Transparent,
                        IsReadOnly = true,
                        IsHitTestVisible = true,
                        IsTabStop = true
                    };
                    // Components whose upper-cased Family is in this list are left out of the
                    // count, the part list and the part numbers. For example, a tab with one post
                    // and one slide counts 1.
                    List<string> Families = new List<string>(new string[] {
                       "POSTS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP", "POST CAPS", "FILLERS"
                    });
                    int compCount = 0;
                    List<string> components = new List<string>();
                    foreach (var child in curtab.DesignPanel.Children)
                    {
                        if (child is Data_Structures.Component2D)
                        {
                            Data_Structures.Component2D Comp = child as Data_Structures.Component2D;
                            if (Families.Contains(Comp.Family.ToUpper()))
                                continue;
                            compCount++;
                            // Each entry reads "(part) name, ", so the shown list ends with a
                            // comma and a space.
                            partlist += $"({Comp.PartNumber}) {Comp.ComponentName}, ";
                            components.Add(Comp.PartNumber);
                        }
                    }
                    tbPartList.Text = partlist;
                    // An AutoRename button is added when exactly one component is counted, or when
                    // the tab is SWINGS with more than one. A SWINGS tab with zero counted
                    // components matches neither inner branch and gets no button.
                    if (compCount == 1 || curtab.KCD_Data.ProductType.ToUpper() == "SWINGS") //Single components will be in the list, "unless a swing seat not in place yet" hence the OR 
                    {
                        if (compCount == 1)
                        {
                            // Tag layout is 0 number box, 1 name box, 2 part numbers, 3 tab, which
                            // is what AutoRenameBtn_Click indexes.
                            btnAutoRename.Tag = new List<object>() { tbStructure, tbHeader, components, curtab };
                            spButtonsAndPartList.Children.Add(btnAutoRename);
                        }
                        else if (compCount > 1) //Could be a swing with only seats in place
                        {
                            btnAutoRename.Tag = new List<object>() { tbStructure, tbHeader, components, curtab };
                            spButtonsAndPartList.Children.Add(btnAutoRename);
                        }
                    }

                    // This check is independent of the component count, so a STRUCTURE row with
                    // one counted component shows both AutoRename and AutoGenerate.
                    if (curtab.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                    {
                        btnAutoGenerate.Tag = new List<object>() { tbStructure, tbHeader, curtab };
                        spButtonsAndPartList.Children.Add(btnAutoGenerate);
                    }
                    #endregion

                    //Children added to the parent and grandparent
                    spButtonsAndPartList.Children.Add(tbPartList);
                    tabContent.Children.Add(spButtonsAndPartList);
                    DesignTabStack.Children.Add(tabContent);
                    // Advances only after a row is added, so the stripes stay in step with the
                    // visible rows.
                    x++;
                    #endregion

                }
            }
        }

        private void AutoGenerate_Click(object sender, RoutedEventArgs e)
        {
            // Tag layout is 0 number box, 1 name box, 2 tab.
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is List<object>)
            {
                List<object> children = (sender as Button).Tag as List<object>;
                TextBox tbStructure = children[0] as TextBox;
                TextBox tbHeader = children[1] as TextBox;
                DesignTab Tab = children[2] as DesignTab;

                string rnd = GetRandomNum();
                // Example: a SystemType of "r5" upper-cases to "R5", becomes "R50", and with a
                // random part "1E240A" the number box reads "R501E240A".
                string prodType = Tab.KCD_Data.SystemType.ToUpper();
                if (prodType == "R5") prodType = "R50";
                tbStructure.Text = $"{prodType}{rnd}";
                // The name is set equal to the new number.
                tbHeader.Text = tbStructure.Text.Trim();
            }
        }

        private void AutoRenameBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is List<object>)
            {
                List<object> children = (sender as Button).Tag as List<object>;
                TextBox tbStructure = children[0] as TextBox;
                TextBox tbHeader = children[1] as TextBox;
                List<string> components = children[2] as List<string>;
                // With one part number the name comes straight from that number. Any other count
                // takes the swing path in the else branch.
                if (components.Count == 1)
                {
                    string pnum = components[0];
                    // Replace removes every "A2-" or "A3-" in the string, not only the leading
                    // one. Example: "A2-SL-200" becomes "SL-200".
                    if (pnum.StartsWith("A2-"))
                        pnum = pnum.Replace("A2-", "");
                    else if (pnum.StartsWith("A3-"))
                        pnum = pnum.Replace("A3-", "");
                    DesignTab Tab = children[3] as DesignTab;
                    string structTypeID = string.Empty;
                    // Taken together, the three tests give "FRE" for any product type other than
                    // STRUCTURE, SITE_FURNISHINGS or SWINGS, "SWG" for SWINGS, and "STA" for
                    // SITE_FURNISHINGS. STRUCTURE leaves the prefix empty.
                    if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() != "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() == "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() != "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "FRE";
                    }
                    else if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() != "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() != "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() == "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() != "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "SWG";
                    }
                    else if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() != "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() != "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() != "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "STA";
                    }
                    // Dashes, underscores and spaces are removed after upper-casing. Example:
                    // "SL-200" on a FREESTANDING tab gives "FRESL200".
                    tbStructure.Text = $"{structTypeID}{pnum.ToUpper().Replace("-", "").Replace("_", "").Replace(" ", "")}";
                    tbHeader.Text = tbStructure.Text.Trim();
                }
                else
                {
                    // Uses the same product-type-to-prefix mapping as the single-part branch
                    // above.
                    DesignTab Tab = children[3] as DesignTab;
                    string structTypeID = string.Empty;
                    if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() != "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() == "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() != "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "FRE";
                    }
                    else if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() != "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() != "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() == "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() != "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "SWG";
                    }
                    else if (Tab.KCD_Data.ProductType.ToUpper() != "STRUCTURE"
                        && Tab.KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS"
                        && (Tab.KCD_Data.ProductType.ToUpper() != "FREESTANDING"
                            || Tab.KCD_Data.ProductType.ToUpper() != "SWINGS"
                            || Tab.KCD_Data.ProductType.ToUpper() != "FITNESS_EQUIPMENT"
                        )
                    )
                    {
                        structTypeID = "STA";
                    }

                    string partNumberBase = string.Empty;
                    bool isAB = false;
                    // The part numbers already exclude post, cap and filler families, because
                    // PopulateDesignTabStack filtered them out.
                    foreach (string pnum in components)
                    {
                        // Looks up the design panel's Component2D children whose part number
                        // matches, ignoring case, to get each one's Family.
                        IEnumerable<Data_Structures.Component2D> comps = Tab.DesignPanel.Children.Cast<UIElement>().Where((UIElement item) => item is Data_Structures.Component2D && (item as Data_Structures.Component2D).PartNumber.ToUpper() == pnum.ToUpper()).Select((UIElement item) => item as Data_Structures.Component2D);
                        if (comps.Count() >= 1)
                        {
                            foreach (Data_Structures.Component2D comp in comps)
                            {
                                // The first swing-family part without "-AB" becomes the base. Any
                                // later match is ignored because the base is no longer empty.
                                if (Data_Structures.ComponentDataDictionary.Instance.SwingFamilyNames.Contains(comp.Family.ToUpper())
                                    && !comp.PartNumber.ToUpper().Contains("-AB")) //Not AB Retainers (Dynamics for instance)
                                {
                                    if (partNumberBase == string.Empty)
                                        partNumberBase = comp.PartNumber;
                                }
                                // Any part containing "-AB" sets the flag, whether or not it is in
                                // a swing family.
                                if (comp.PartNumber.ToUpper().Contains("-AB"))
                                    isAB = true;
                            }
                        }
                    }
                    // The suffix is added only when a base was found. The "+" survives the cleanup
                    // below: "A2-SW-100" plus an AB part gives "SWGSW100+AB".
                    if ((isAB && partNumberBase != string.Empty)) //AB Retainers need to be at the end
                        partNumberBase += $"+AB";

                    if (partNumberBase.StartsWith("A2-"))
                        partNumberBase = partNumberBase.Replace("A2-", "");
                    else if (partNumberBase.StartsWith("A3-"))
                        partNumberBase = partNumberBase.Replace("A3-", "");

                    // If no swing-family base was found, the number is the prefix alone, for
                    // example "SWG".
                    tbStructure.Text = $"{structTypeID}{partNumberBase.ToUpper().Replace("-", "").Replace("_", "").Replace(" ", "")}";
                    tbHeader.Text = tbStructure.Text.Trim();
                }
            }
        }

        private void CopyNumToName_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is List<object>)
            {
                List<object> children = (sender as Button).Tag as List<object>;
                TextBox tbStructure = children[0] as TextBox;
                TextBox tbHeader = children[1] as TextBox;

                // Only the name box changes; the number box keeps its untrimmed text.
                tbHeader.Text = tbStructure.Text.Trim();
            }
        }

        private string GetRandomNum()
        {
            // GetRandomNumber already returns a whole number, so the conversion is exact. Values
            // from 100000 to 999999 always give five upper-case hex digits.
            _CurrentSeed = Convert.ToInt32(GetRandomNumber(100000, 999999));
            _SeedNumber = _CurrentSeed.ToString();
            _CurrentHex = _CurrentSeed.ToString("X"); // "1F0C" hexadecimal
            _HexNumber = _CurrentHex.ToString();

            // Example: a draw of 123456 is hex "1E240", so the result is "1E240A".
            return _CurrentHex.ToString() + _CurrentRev;
        }

        public static double GetRandomNumber(double minimum, double maximum)
        {
            // Each call creates a new Random instance.
            Random random = new Random();
            // NextDouble falls in [0, 1), so the scaled value falls in [minimum, maximum).
            // Rounding to zero decimals makes maximum itself reachable.
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 0);
        }

        /// <summary>
        /// Reads every row back into a map from structure number to (name, tab, number box, name
        /// box). A number used by only one row is its own key. A number shared by several rows is
        /// split into keys "number\1", "number\2" and so on, in row order, skipping any key already
        /// taken by another row. For example, three rows
        /// all reading "X" become "X\1", "X\2" and "X\3". Running this again on those boxes finds
        /// no repeats, so the keys stay the same.
        /// </summary>
        private Dictionary<string, (string, DesignTab, TextBox, TextBox)> ValidateChanges()
        {
            // One entry per row holds the trimmed number and name, the tab, and both boxes, so
            // later steps can write back without walking the tree again.
            List<(string StructNum, string StructName, DesignTab Tab, TextBox StructNumTextBox, TextBox StructNameTextBox)> tupList = new List<(string StructNum, string StructName, DesignTab Tab, TextBox StructNumTextBox, TextBox StructNameTextBox)>();
            Dictionary<string, (string, DesignTab, TextBox, TextBox)> SN_SN_TB_TB = new Dictionary<string, (string, DesignTab, TextBox, TextBox)>();
            foreach (var item in DesignTabStack.Children)
            {
                string ST_Num = string.Empty;
                string ST_Name = string.Empty;
                if (item is StackPanel)
                {
                    StackPanel sp3 = item as StackPanel;
                    DesignTab Tab = null;
                    if (sp3.Tag != null && sp3.Tag is DesignTab)
                        Tab = (DesignTab)sp3.Tag;
                    if (Tab != null)
                    {
                        StackPanel sp41 = null;
                        StackPanel sp42 = null;
                        TextBox structNumTextBox = null;
                        StackPanel sp51 = null;
                        TextBox structNameTextBox = null;
                        // This positional walk mirrors the layout built in PopulateDesignTabStack:
                        // row, then name block, then number panel and name panel, each with its
                        // text box at index 1.
                        if (sp3 != null && sp3.Children[0] is StackPanel)
                        {
                            sp41 = sp3.Children[0] as StackPanel;
                            sp42 = sp41.Children[0] as StackPanel;
                            structNumTextBox = sp42.Children[1] as TextBox;
                            // Values are trimmed here. The duplicate test below compares these
                            // trimmed strings exactly, so "x" and "X" count as different numbers.
                            ST_Num = structNumTextBox.Text.Trim();
                            sp51 = sp41.Children[1] as StackPanel;
                            structNameTextBox = sp51.Children[1] as TextBox;
                            ST_Name = structNameTextBox.Text.Trim();
                            tupList.Add((ST_Num, ST_Name, Tab, structNumTextBox, structNameTextBox));
                        }
                    }
                }
            }
            // Records each repeated number, so its whole group is split once on its first row.
            // Later rows of the same group are skipped because they are already in the map.
            List<string> ColorFlagged = new List<string>();
            foreach ((string StructNum, string StructName, DesignTab Tab, TextBox StructNumTextBox, TextBox StructNameTextBox) SN in tupList) //New Tuple for change tracking
            {
                var SN_Dups = tupList.Where(SN_DUP => SN_DUP.StructNum == SN.StructNum);
                if (SN_Dups.Count() > 1) //SN Dup found
                {
                    if (!ColorFlagged.Contains(SN.StructNum))
                    {
                        ColorFlagged.Add(SN.StructNum);
                        int dupNum = 1;
                        foreach (var s in SN_Dups)
                        {
                            string sn = $"{s.StructNum}\\{dupNum}";
                            // Skips keys already in the map or held by any row. Example: rows "X",
                            // "X", "X\2" give "X\1" for the first row and "X\3" for the second,
                            // while the third row keeps "X\2".
                            while (SN_SN_TB_TB.ContainsKey(sn) || tupList.Any(t => t.StructNum == sn))
                            {
                                dupNum++;
                                sn = $"{s.StructNum}\\{dupNum}";
                            }
                            // The counter rises after every key, so rows in one group get
                            // increasing suffixes in row order.
                            dupNum++;
                            SN_SN_TB_TB.Add(sn, (s.StructName, s.Tab, s.StructNumTextBox, s.StructNameTextBox));
                        }
                    }
                }
                else //Not a dup just return original value
                {
                    // A number held by only one row, including an empty one, is used as its key
                    // unchanged.
                    SN_SN_TB_TB.Add(SN.StructNum, (SN.StructName, SN.Tab, SN.StructNumTextBox, SN.StructNameTextBox));
                }
            }

            return SN_SN_TB_TB;
        }

        private void SaveChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            // CheckSN runs before the confirmation, so the split keys and trimmed names are
            // written into the boxes even if the user answers No.
            Dictionary<string, (string, DesignTab, TextBox, TextBox)> SN_SN_TB_TB = CheckSN();
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn != null && btn.Tag != null)
                {
                    // A Tag of "Close" closes the window after a Yes; any other Tag keeps it open.
                    // A button without a Tag does nothing past CheckSN.
                    string FromTag = btn.Tag.ToString();
                    MessageBoxResult result = MessageBox.Show($"Save changes?", "Save Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        if (SN_SN_TB_TB.Count > 0)
                        {
                            foreach (var sn in SN_SN_TB_TB)
                            {
                                // Item3 is the number box, Item2 the tab, Item4 the name box, and
                                // Item1 the trimmed name.
                                sn.Value.Item3.Text = sn.Key;
                                sn.Value.Item2.KCD_Data.StructureNumber = sn.Key;
                                sn.Value.Item4.Text = sn.Value.Item1;
                                // The visible tab header and KCD_Data.HeaderName are both set from
                                // the trimmed name.
                                sn.Value.Item2.UpdateDesignTabHeader(sn.Value.Item1);
                                sn.Value.Item2.KCD_Data.HeaderName = sn.Value.Item1;
                            }
                        }
                        if (FromTag == "Close") Close();
                    }
                }
            }
        }

        private Dictionary<string, (string, DesignTab, TextBox, TextBox)> CheckSN()
        {
            // Writes the keys back into the number boxes and the trimmed names into the name
            // boxes, so the user sees the split numbers before saving.
            Dictionary<string, (string, DesignTab, TextBox, TextBox)> SN_SN_TB_TB = ValidateChanges();
            if (SN_SN_TB_TB.Count > 0)
            {
                foreach (var sn in SN_SN_TB_TB)
                {
                    sn.Value.Item3.Text = sn.Key;
                    sn.Value.Item4.Text = sn.Value.Item1;
                }
            }
            return SN_SN_TB_TB;
        }
        #endregion

        #region Buttons
        private void ValidateChangesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only rewrites the boxes; the tabs stay unchanged until Save.
            CheckSN();
        }

        private void CopyNumToNameBtn_Click(object sender, RoutedEventArgs e)
        {
            // Works like CheckSN except that each name box receives the key as well, so every name
            // equals its number, numbered suffix included.
            Dictionary<string, (string, DesignTab, TextBox, TextBox)> SN_SN_TB_TB = ValidateChanges();
            if (SN_SN_TB_TB.Count > 0)
            {
                foreach (var sn in SN_SN_TB_TB)
                {
                    sn.Value.Item3.Text = sn.Key;
                    sn.Value.Item4.Text = sn.Key;
                }
            }
        }

        private void EasyButtonBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in DesignTabStack.Children)
            {
                // Child 1 of a row is its button and part-list panel, which holds the copy button
                // and the part list plus any auto buttons.
                if (item is StackPanel && (item as StackPanel).Children[1] is StackPanel && ((item as StackPanel).Children[1] as StackPanel).Children.Count > 1)
                {
                    StackPanel sp = (item as StackPanel).Children[1] as StackPanel;
                    foreach (var c in sp.Children)
                    {
                        // Pauses 30 ms for each child on the UI thread, so the window does not
                        // respond during the loop.
                        System.Threading.Thread.Sleep(30);
                        if (c is Button && (c as Button).Name == "AutoRename")
                        {
                            // Passing null for the event args works because neither handler reads
                            // them.
                            AutoRenameBtn_Click((c as Button), null);
                        }
                        else if (c is Button && (c as Button).Name == "AutoGenerate")
                        {
                            AutoGenerate_Click((c as Button), null);
                        }
                    }
                }
            }
            // After every row is auto-named, the numbers are de-duplicated and copied into the
            // names, the same as CopyNumToNameBtn_Click.
            Dictionary<string, (string, DesignTab, TextBox, TextBox)> SN_SN_TB_TB = ValidateChanges();
            if (SN_SN_TB_TB.Count > 0)
            {
                foreach (var sn in SN_SN_TB_TB)
                {
                    sn.Value.Item3.Text = sn.Key;
                    sn.Value.Item4.Text = sn.Key;
                }
            }
        }
        #endregion

        #region UI
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the scroll viewer 120 units shorter than the window.
            DesignTabScrollViewer.Height = this.Height - 120;
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            // The rows are rebuilt from each tab's KCD_Data, so any edits not yet saved are
            // discarded.
            DesignTabStack.Children.Clear();
            PopulateDesignTabStack();
        }
        #endregion
    }
}
