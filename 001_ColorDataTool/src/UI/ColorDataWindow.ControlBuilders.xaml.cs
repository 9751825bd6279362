using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesignerData.COLOR;
using Color = System.Windows.Media.Color;

namespace ColorDataTool.UI
{
    /// <summary>
    /// Interaction logic for ColorDataWindow.xaml: the constructor, the lists the tabs show, the
    /// row builders and the row buttons.
    /// </summary>
    public partial class ColorDataWindow : Window
    {
        #region Variables/Properties
        /// <summary>
        /// The standard schemes as edited in this window; the copy and export handlers write these.
        /// </summary>
        private Dictionary<string, ColorScheme> _ColorSchemeDictionary = new Dictionary<string, ColorScheme>();

        /// <summary>
        /// The standard schemes as read from ColorData.xml.
        /// </summary>
        private Dictionary<string, ColorScheme> _ColorSchemeDictionaryXML = new Dictionary<string, ColorScheme>();

        private Dictionary<string, ColorScheme> _CustomColorSchemeDictionary = new Dictionary<string, ColorScheme>();

        /// <summary>
        /// The dictionary whose scheme ColorSchemeStackPanel shows (standard or custom).
        /// </summary>
        private Dictionary<string, ColorScheme> _ShownSchemeDictionary = null;

        private List<ColorableItem> _colorableItems = new List<ColorableItem>();
        private Dictionary<string, Dictionary<string, Color>> _colorDictionary = new Dictionary<string, Dictionary<string, Color>>();
        private List<ColorPairSetting> _colorPairList = new List<ColorPairSetting>();

        /// <summary>
        /// The colour groups that have a row in the modifier stack.
        /// </summary>
        private List<string> _ListOfColoredGroups = new List<string>();
        #endregion

        #region Constructor
        public ColorDataWindow(MainWindow mainWindow)
        {
            InitializeComponent();

            // mainWindow is not made the Owner: it opens this window from its constructor before it
            // is ever shown, and WPF throws on an Owner that has not been shown.

            foreach (KeyValuePair<string, ColorScheme> scheme in ColorManager.Instance.ColorSchemeDictionary)
            {
                _ColorSchemeDictionary.Add(scheme.Key, scheme.Value.Clone());
            }
            _CustomColorSchemeDictionary = ColorManager.Instance.CustomColorDictionary;
            _colorableItems = new List<ColorableItem>(ColorManager.Instance.ColorableItemsList);
            _colorDictionary = ColorManager.Instance.MaterialColorLists;
            _colorPairList = new List<ColorPairSetting>(ColorManager.Instance.ColorPairNameFromList);

            PopulateColorSchemesGrid();
            PopulateCustomColorSchemesGrid();
            PopulateModifyColorSchemesGrid();
            PopulateMaterialPrefixesGrid("Group");
            PopulateColorGroupsStack();
            PopulateMaterialColorsGrid();
            PopulateColorPairsStack();
        }
        #endregion

        #region Row Builders (StackPanel)
        private void CreateTextBoxInStack(string text, string tag, Brush background, bool isReadOnly, StackPanel stack, double width, double height, Thickness margin, HorizontalAlignment alignment)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Tag = tag,
                Background = background,
                IsReadOnly = isReadOnly,
                Width = width,
                Height = height,
                Margin = margin,
                HorizontalContentAlignment = alignment,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            stack.Children.Add(tb);
        }

        /// <summary>
        /// The button's Tag is the command that RowButton_Click carries out; its CommandParameter
        /// is the key (scheme, material, group, pair or prefix ID) the command works on.
        /// </summary>
        private void CreateButtonInStack(string content, string tag, Brush background, StackPanel stack, double width, double height, string command, Thickness margin, HorizontalAlignment alignment)
        {
            Button btn = new Button()
            {
                Content = content,
                Tag = command,
                CommandParameter = tag,
                Background = background,
                Width = width,
                Height = height,
                Margin = margin,
                HorizontalContentAlignment = alignment,
            };
            btn.Click += RowButton_Click;
            stack.Children.Add(btn);
        }

        /// <summary>
        /// A combo of the material's colour names with colorname selected; nothing is selected when
        /// the colour is blank or not in the material. In a scheme row a new choice is written to
        /// the shown scheme's setting and recolours the row's swatch.
        /// </summary>
        private void CreateComboBoxInStack(string name, string material, string colorname, StackPanel stack, double width, double height, Thickness margin)
        {
            ComboBox cb = CreateColorNameComboBox(name, material, colorname, width, height, margin);
            cb.SelectionChanged += (s, e) =>
            {
                if (cb.SelectedItem == null || stack.Parent != ColorSchemeStackPanel || _ShownSchemeDictionary == null || !_ShownSchemeDictionary.ContainsKey(SchemeNameText.Text))
                    return;

                string chosen = (cb.SelectedItem as ComboBoxItem).Content.ToString();
                foreach (ColorSetting setting in _ShownSchemeDictionary[SchemeNameText.Text].Where(cs => cs.Name == name))
                {
                    setting.ColorName = chosen;
                }
                if (stack.Children.Count > 3 && stack.Children[3] is Rectangle)
                    (stack.Children[3] as Rectangle).Fill = new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(material, chosen));
            };
            stack.Children.Add(cb);
        }

        /// <summary>
        /// The modifier row's combo: a new colour is set on every row of the shown scheme whose
        /// item is in this row's colour group (the row's Tag), and on the row's own swatch.
        /// </summary>
        private void CreateModifyComboBoxInStack(string name, string material, string colorname, StackPanel stack, double width, double height, Thickness margin)
        {
            ComboBox cb = CreateColorNameComboBox(name, material, colorname, width, height, margin);
            cb.SelectionChanged += (s, e) =>
            {
                if (cb.SelectedItem == null)
                    return;

                string chosen = (cb.SelectedItem as ComboBoxItem).Content.ToString();
                string group = stack.Tag.ToString();
                foreach (ColorableItem item in _colorableItems.Where(ci => ci.Group == group))
                {
                    ModifyColorSchemeRow(item.Name, item.Material, chosen);
                }
                if (stack.Children.Count > 3 && stack.Children[3] is Rectangle)
                    (stack.Children[3] as Rectangle).Fill = new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(material, chosen));
            };
            stack.Children.Add(cb);
        }

        private ComboBox CreateColorNameComboBox(string name, string material, string colorname, double width, double height, Thickness margin)
        {
            ComboBox cb = new ComboBox() { Tag = name, Width = width, Height = height, Margin = margin, VerticalContentAlignment = VerticalAlignment.Center };
            if (material != null && _colorDictionary.ContainsKey(material))
            {
                foreach (string color in _colorDictionary[material].Keys)
                {
                    cb.Items.Add(new ComboBoxItem() { Content = color });
                }
            }
            cb.SelectedIndex = cb.Items.Cast<ComboBoxItem>().ToList().FindIndex(item => item.Content.ToString() == colorname);
            return cb;
        }

        /// <summary>
        /// A combo of every material, with material selected.
        /// </summary>
        private void CreateMaterialComboBoxInStack(string material, StackPanel stack, double width, double height, Thickness margin)
        {
            ComboBox cb = new ComboBox() { Width = width, Height = height, Margin = margin, VerticalContentAlignment = VerticalAlignment.Center };
            List<string> materials = _colorDictionary.Keys.OrderBy(key => key).ToList();
            if (!materials.Contains(material)) materials.Add(material);
            foreach (string mat in materials)
            {
                cb.Items.Add(new ComboBoxItem() { Content = mat });
            }
            cb.SelectedIndex = materials.IndexOf(material);
            stack.Children.Add(cb);
        }

        /// <summary>
        /// A combo of the colour groups and the groups the prefixes name, with group selected.
        /// </summary>
        private void CreateColorGroupComboBoxInStack(string group, StackPanel stack, double width, double height, Thickness margin)
        {
            ComboBox cb = new ComboBox() { Width = width, Height = height, Margin = margin, VerticalContentAlignment = VerticalAlignment.Center };
            List<string> groups = ColorManager.Instance.ColorGroupDictionary.Keys.Union(_colorableItems.Select(ci => ci.Group)).ToList();
            if (!groups.Contains(group)) groups.Add(group);
            foreach (string grp in groups)
            {
                cb.Items.Add(new ComboBoxItem() { Content = grp });
            }
            cb.SelectedIndex = groups.IndexOf(group);
            stack.Children.Add(cb);
        }

        private Rectangle CreateSwatch(Brush fill, object tag, StackPanel stack, double width, double height, Thickness margin)
        {
            Rectangle rect = new Rectangle()
            {
                Width = width,
                Height = height,
                Fill = fill,
                Stroke = new SolidColorBrush(Colors.LightGray),
                StrokeThickness = 1,
                Margin = margin,
                VerticalAlignment = VerticalAlignment.Center,
                Tag = tag,
            };
            stack.Children.Add(rect);
            return rect;
        }

        /// <summary>
        /// Adds the swatch of colorname in material. Returns the prefix, material and colour when
        /// the material or the colour is unknown, else three empty strings. A blank colour is no
        /// error: Find Blanks shows those rows.
        /// </summary>
        private (string PrefixName, string MaterialName, string ColorName) CreateSwatchFromColorNameInStack(string name, string colorname, string material, StackPanel stack, double width, double height, Thickness margin)
        {
            CreateSwatch(new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(material, colorname)), name, stack, width, height, margin);

            if (string.IsNullOrEmpty(colorname) || (material != null && _colorDictionary.ContainsKey(material) && _colorDictionary[material].ContainsKey(colorname)))
                return (string.Empty, string.Empty, string.Empty);
            return (name, material, colorname);
        }

        /// <summary>
        /// Adds the swatch of the group's default colour. Returns "material|colour" when that colour
        /// is not in the material, else an empty string.
        /// </summary>
        private string CreateSwatchFromColorNameInStack(ColorGroupType group, StackPanel stack, double width, double height, Thickness margin)
        {
            CreateSwatch(new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(group.Material, group.DefaultColor)), group.Name, stack, width, height, margin);

            if (_colorDictionary.ContainsKey(group.Material) && _colorDictionary[group.Material].ContainsKey(group.DefaultColor))
                return string.Empty;
            return $"{group.Material}|{group.DefaultColor}";
        }

        /// <summary>
        /// colorvalue is the colour's text, e.g. "#FF8B4513".
        /// </summary>
        private void CreateSwatchInStack(string colorvalue, string material, StackPanel stack, double width, double height, Thickness margin)
        {
            CreateSwatch((Brush)new BrushConverter().ConvertFromString(colorvalue), material, stack, width, height, margin);
        }

        /// <summary>
        /// faceorcore ("FACE" or "CORE") picks the material the colour is looked up in.
        /// </summary>
        private void CreateColorPairSwatchFromNameInStack(string colorname, string faceMaterial, string coreMaterial, string faceorcore, StackPanel stack, double width, double height, Thickness margin)
        {
            string material = faceorcore == "FACE" ? faceMaterial : coreMaterial;
            CreateSwatch(new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(material, colorname)), colorname, stack, width, height, margin);
        }
        #endregion

        #region Row Builders (Grid)
        private void AddGridRow(Grid grid, int row)
        {
            while (grid.RowDefinitions.Count <= row)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });
            }
        }

        private void CreateTextBox(string text, bool isReadOnly, Grid grid, double width, double height, int column, int row, Thickness margin, HorizontalAlignment alignment)
        {
            AddGridRow(grid, row);
            TextBox tb = new TextBox()
            {
                Text = text,
                IsReadOnly = isReadOnly,
                Width = width,
                Height = height,
                Margin = margin,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = alignment,
                VerticalContentAlignment = VerticalAlignment.Center,
            };
            Grid.SetColumn(tb, column);
            Grid.SetRow(tb, row);
            grid.Children.Add(tb);
        }

        private void CreateButton(string content, Grid grid, double width, double height, int column, int row, string command, Thickness margin)
        {
            AddGridRow(grid, row);
            Button btn = new Button()
            {
                Content = content,
                Tag = command,
                CommandParameter = content,
                Width = width,
                Height = height,
                Margin = margin,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
            };
            btn.Click += RowButton_Click;
            Grid.SetColumn(btn, column);
            Grid.SetRow(btn, row);
            grid.Children.Add(btn);
        }

        /// <summary>
        /// The Default checkbox of a scheme row; ticking it sets the standard scheme's Default.
        /// </summary>
        private void CreateCheckBox(string name, Grid grid, double width, int column, int row, Thickness margin, bool isChecked, bool isEnabled)
        {
            AddGridRow(grid, row);
            CheckBox chk = new CheckBox()
            {
                Tag = name,
                Width = width,
                Margin = margin,
                IsChecked = isChecked,
                IsEnabled = isEnabled,
                VerticalAlignment = VerticalAlignment.Center,
            };
            chk.Checked += (s, e) => { if (_ColorSchemeDictionary.ContainsKey(name)) _ColorSchemeDictionary[name].Default = "True"; };
            chk.Unchecked += (s, e) => { if (_ColorSchemeDictionary.ContainsKey(name)) _ColorSchemeDictionary[name].Default = "False"; };
            Grid.SetColumn(chk, column);
            Grid.SetRow(chk, row);
            grid.Children.Add(chk);
        }
        #endregion

        #region Row Buttons
        /// <summary>
        /// Carries out the command in the clicked row button's Tag on the key in its
        /// CommandParameter.
        /// </summary>
        private void RowButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string key = btn.CommandParameter.ToString();

            switch (btn.Tag.ToString())
            {
                case "COLORSCHEME":
                    _ShownSchemeDictionary = _ColorSchemeDictionary;
                    PopulateColorSchemesContentGrid(key, _ColorSchemeDictionary, ColorSchemeStackPanel);
                    break;

                case "CUSTOMCOLORSCHEME":
                    _ShownSchemeDictionary = _CustomColorSchemeDictionary;
                    PopulateColorSchemesContentGrid(key, _CustomColorSchemeDictionary, ColorSchemeStackPanel);
                    break;

                case "MATERIALCOLOR":
                    PopulateMaterialColorsContentGrid(key);
                    break;

                case "COLORPAIR":
                    PopulateColorPairsContentGrid(key);
                    break;

                case "VIEW INCLUDES":
                    string includes = string.Empty;
                    foreach (ColorableItem ci in _colorableItems.Where(ci => ci.Group == key).OrderBy(ci => ci.Name))
                    {
                        includes += $"{ci.Name}  ({ci.Material}, {ci.Prefix})\n";
                    }
                    ScrollerMsgBox includesBox = new ScrollerMsgBox(key + " Includes", includes, "Courier New", Brushes.WhiteSmoke, 600, 400);
                    includesBox.Show();
                    break;

                case "DELETE COLORGROUP":
                    ColorManager.Instance.ColorGroupDictionary.Remove(key);
                    PopulateColorGroupsStack();
                    break;

                case "DELETE PREFIX":
                    _colorableItems.RemoveAll(ci => ci.ID.ToString() == key);
                    // Every setting name in a scheme must be a colourable item
                    // (GetGroupFromColorSettingName), so the settings of a deleted prefix leave the
                    // held schemes.
                    foreach (ColorScheme scheme in _ColorSchemeDictionary.Values.Concat(_CustomColorSchemeDictionary.Values))
                    {
                        scheme.RemoveAll(cs => !_colorableItems.Any(ci => ci.Name == cs.Name));
                    }
                    UIElement prefixRow = ColorPrefixesStack.Children.OfType<StackPanel>().FirstOrDefault(sp => sp.Tag.ToString() == key);
                    if (prefixRow != null) ColorPrefixesStack.Children.Remove(prefixRow);
                    break;

                case "DELETE COLORPAIR":
                    _colorPairList.RemoveAll(cp => cp.Name == key);
                    PopulateColorPairsStack();
                    if (MaterialNameText.Text == key) ColorPairDetailStack.Children.Clear();
                    break;
            }
        }

        /// <summary>
        /// Recolours the number box of every shown scheme row whose item is in the group.
        /// </summary>
        private void UpdateColorSchemeNumbers(string group)
        {
            if (!ColorManager.Instance.ColorGroupDictionary.ContainsKey(group)) return;

            foreach (StackPanel sp in ColorSchemeStackPanel.Children.OfType<StackPanel>())
            {
                TextBox number = sp.Children[0] as TextBox;
                string tag = number.Tag.ToString();
                if (tag.StartsWith("Number|") && GetColorSchemeGroupFromColorName(tag.Substring("Number|".Length)) == group)
                    number.Background = ColorManager.Instance.ColorGroupDictionary[group].GroupColor;
            }
        }
        #endregion
    }
}
