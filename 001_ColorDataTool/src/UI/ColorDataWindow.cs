/*
 * Builds and refreshes the window's color-scheme views from data in ColorManager.Instance and the
 * window's own dictionaries. One method lists the built-in schemes and adds any new names to
 * _ColorSchemeDictionary, another lists the custom schemes, a third fills one scheme's rows in a
 * fixed group order, and a fourth lists the color groups for editing. Each scheme row holds a
 * number, the setting name, a color ComboBox and a swatch. The edit methods find a row by the name
 * in its second child and rewrite the ComboBox and swatch in the third and fourth, so row building
 * and editing must keep that child order. Group lookups go through _colorableItems, and bad
 * material or color pairs are collected and shown in a ScrollerMsgBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Interop;
using ColorDataTool.DataStructures;
using PlayDesignerData.COLOR;

namespace ColorDataTool.UI
{
    public partial class ColorDataWindow : Window
    {
        /// <summary>
        /// Fills stack with one row per color setting of the scheme named key. When key is not in
        /// colordictionary, the scheme stays empty, so no rows and no error box appear, yet
        /// ColorSchemeStackPanel has still been cleared.
        /// </summary>
        private void PopulateColorSchemesContentGrid(string key, Dictionary<string, ColorScheme> colordictionary, StackPanel stack)
        {
            AlterSchemeExpander.IsEnabled = true;
            SchemeNameText.Text = key;

            // Tuples compare by value, so Contains below drops repeated prefix, material and color
            // triples.
            List<(string PrefixName, string MaterialName, string ColorName)> ValidationErrors = new List<(string PrefixName, string MaterialName, string ColorName)>();

            // Only the exact string "True" shows as True; any other value, including "true", shows
            // as False. If key is absent, DefaultScheme keeps its previous text.
            foreach (KeyValuePair<string, ColorScheme> key2 in colordictionary)
            {
                if (key2.Key == key)
                {
                    if (key2.Value.Default == "True")
                        DefaultScheme.Text = "True";
                    else DefaultScheme.Text = "False";
                    break;
                }
            }

            ColorSchemeStackPanel.Children.Clear();

            // Stays this empty scheme when no dictionary entry matches key.
            ColorScheme testdictionary = new ColorScheme();

            foreach (KeyValuePair<string, ColorScheme> key2 in colordictionary)
            {
                if (key2.Key == key)
                    testdictionary = key2.Value;
            }

            // These queries are deferred, so GetGroupFromColorSettingName runs only when the union
            // is enumerated in the loop below. It then runs once per setting for each query. Any
            // setting whose group is not named in one of these queries is never shown.
            var colorgroup1 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "Powdercoat1"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup2 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "Powdercoat2"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup3 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "LDPEColor1"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup4 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "LDPEColor2"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup5 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "LDPEColor3"
                              orderby colorsetting.Name
                              select colorsetting;

            var colorgroup6 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "HDPEFaceColor"
                              || GetGroupFromColorSettingName(colorsetting.Name) == "HDPECoreColor"
                              || GetGroupFromColorSettingName(colorsetting.Name) == "HDPESolidColor"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup7 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "PlayTuffColor"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup8 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "NetCableColor"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup9 = from colorsetting in testdictionary
                              where GetGroupFromColorSettingName(colorsetting.Name) == "NetEffectsRopeColor"
                              orderby colorsetting.Name
                              select colorsetting;
            var colorgroup10 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "ShadeCanopyColor"
                               orderby colorsetting.Name
                               select colorsetting;

            // Misc and Fixed settings are sorted by their own Group property, descending, rather
            // than by name.
            var colorgroup11 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "Misc"
                               orderby colorsetting.Group descending
                               select colorsetting;

            var colorgroup12 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "Fixed"
                               orderby colorsetting.Group descending
                               select colorsetting;

            var colorgroup15 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "Theme"
                               orderby colorsetting.Name
                               select colorsetting;
            var colorgroup16 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "Freestanding"
                               orderby colorsetting.Name
                               select colorsetting;
            var colorgroup17 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "Exercraft"
                               orderby colorsetting.Name
                               select colorsetting;
            var colorgroup18 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "SiteFurnishings"
                               orderby colorsetting.Name
                               select colorsetting;
            var colorgroup19 = from colorsetting in testdictionary
                               where GetGroupFromColorSettingName(colorsetting.Name) == "GroundColor"
                               orderby colorsetting.Name
                               select colorsetting;

            // Union keeps the first occurrence of each element in the order given, so the
            // displayed order follows this chain: PlayTuffColor rows come after ShadeCanopyColor
            // rows, not in numeric variable order. Union also removes duplicate settings under
            // ColorSetting's equality.
            var colorgroup = (colorgroup1.Union(colorgroup2)).Union(colorgroup3).Union(colorgroup4).Union(colorgroup5).Union(colorgroup6)
                .Union(colorgroup8).Union(colorgroup9).Union(colorgroup10).Union(colorgroup7)
                .Union(colorgroup11).Union(colorgroup12)
                .Union(colorgroup15).Union(colorgroup16).Union(colorgroup17).Union(colorgroup18).Union(colorgroup19);

            // Row numbers start at 1 and match the row's position in the displayed order.
            int count = 1;
            foreach (ColorSetting item in colorgroup)
            {
                StackPanel colorpanel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };

                // The first row added to an empty stack gets no top margin; every later row is
                // spaced 5 units below the previous one.
                if (stack.Children.Count >= 1)
                    colorpanel.Margin = new System.Windows.Thickness(0, 5, 0, 0);

                Brush groupbrush = GetGroupBrushFromColorName(item.Name);

                // These four calls build children 0 to 3 of the row. ModifyColorSchemeRow and
                // ModifyColorSchemeFromList read Children[1] as TextBox, Children[2] as ComboBox
                // and Children[3] as Rectangle, so the order must not change.
                CreateTextBoxInStack(count.ToString(), String.Format("Number|{0}", item.Name), groupbrush, true, colorpanel, 30, 26, new System.Windows.Thickness(0, 0, 0, 0), System.Windows.HorizontalAlignment.Center);

                CreateTextBoxInStack(item.Name, "ColorName", Brushes.White, true, colorpanel, 200, 26, new System.Windows.Thickness(5, 0, 0, 0), System.Windows.HorizontalAlignment.Left);

                CreateComboBoxInStack(item.Name, item.Material, item.ColorName, colorpanel, 100, 26, new System.Windows.Thickness(5, 0, 0, 0));

                (string PrefixName, string MaterialName, string ColorName) swatchresults = CreateSwatchFromColorNameInStack(item.Name, item.ColorName, item.Material, colorpanel, 20, 26, new System.Windows.Thickness(5, 0, 0, 0));

                // A result counts as an error when either its material or its color name is
                // non-empty; a triple already in the list is not added again.
                if ((swatchresults.MaterialName != string.Empty || swatchresults.ColorName != string.Empty) && ValidationErrors.Contains(swatchresults) == false)
                    ValidationErrors.Add(swatchresults);

                count++;
                stack.Children.Add(colorpanel);
            }
            // Each error becomes one line, for example "Prefix: A, Material: B, Color Name: C".
            if (ValidationErrors.Count > 0)
            {
                String ErrorListText = "";
                var ListOfErrors = from error in ValidationErrors
                                   select error;
                foreach (var error in ListOfErrors)
                {
                    ErrorListText = ErrorListText + "Prefix: " + error.PrefixName + ", Material: " + error.MaterialName + ", Color Name: " + error.ColorName + "\n";
                }
                ScrollerMsgBox validationitmes = new ScrollerMsgBox(key + " Scheme Errors", ErrorListText, "Courier New", Brushes.WhiteSmoke, 800, 600);
                validationitmes.Show();
            }
        }

        /// <summary>
        /// Rebuilds the built-in scheme list, one grid row per scheme, with the row index equal to
        /// count - 1.
        /// </summary>
        private void PopulateColorSchemesGrid()
        {
            // Reloaded on every call, so the manager's current schemes replace any earlier copy.
            _ColorSchemeDictionaryXML = ColorManager.Instance.ColorSchemeDictionary;

            ColorSchemesColorsGrid.Children.Clear();
            ColorSchemesColorsGrid.RowDefinitions.Clear();

            // When the local dictionary has no more entries than the manager's, rows come from the
            // manager and missing names are added locally. For example, with 2 local and 3 manager
            // schemes, the third name is added, leaving 3 and 3. Otherwise rows come from the
            // local dictionary, which then holds schemes the manager lacks.
            if (_ColorSchemeDictionary.Count <= _ColorSchemeDictionaryXML.Count)
            {
                int count = 1;
                bool defaultscheme = false;
                foreach (KeyValuePair<string, ColorScheme> key in _ColorSchemeDictionaryXML)
                {
                    if (key.Value.Default == "True")
                        defaultscheme = true;
                    else defaultscheme = false;

                    CreateTextBox(count.ToString(), true, ColorSchemesColorsGrid, 25, 26, 0, (count - 1), new Thickness(0), System.Windows.HorizontalAlignment.Center);
                    CreateButton(key.Value.Name, ColorSchemesColorsGrid, 155, 26, 0, (count - 1), "COLORSCHEME", new System.Windows.Thickness(30, 0, 0, 0));
                    CreateCheckBox(key.Value.Name, ColorSchemesColorsGrid, 23, 1, (count - 1), new Thickness(0, 0, 0, 0), defaultscheme, true);

                    // A newly added entry copies only Name and Default, not the scheme's color
                    // settings.
                    if (_ColorSchemeDictionary.ContainsKey(key.Value.Name) == false)
                        _ColorSchemeDictionary.Add(key.Value.Name, new ColorScheme() { Name = key.Value.Name, Default = key.Value.Default });

                    count++;
                }
            }
            else
            {
                int count = 1;
                bool defaultscheme = false;
                foreach (KeyValuePair<string, ColorScheme> key in _ColorSchemeDictionary)
                {
                    if (key.Value.Default == "True")
                        defaultscheme = true;
                    else defaultscheme = false;

                    CreateTextBox(count.ToString(), true, ColorSchemesColorsGrid, 25, 26, 0, (count - 1), new Thickness(0), System.Windows.HorizontalAlignment.Center);
                    CreateButton(key.Value.Name, ColorSchemesColorsGrid, 155, 26, 0, (count - 1), "COLORSCHEME", new System.Windows.Thickness(30, 0, 0, 0));
                    // This branch indents the checkbox by 5 units, while the other branch uses 0.
                    CreateCheckBox(key.Value.Name, ColorSchemesColorsGrid, 23, 1, (count - 1), new Thickness(5, 0, 0, 0), defaultscheme, true);

                    count++;
                }
            }
        }

        /// <summary>
        /// Lists the custom schemes the same way as the built-in ones, but with button tag
        /// "CUSTOMCOLORSCHEME" and false as the checkbox's last argument.
        /// </summary>
        private void PopulateCustomColorSchemesGrid()
        {

            // When the dictionary is empty, the grid is neither cleared nor refilled, so any rows
            // it already holds stay in place.
            if (_CustomColorSchemeDictionary.Count > 0)
            {
                CustomColorSchemesColorsGrid.Children.Clear();
                CustomColorSchemesColorsGrid.RowDefinitions.Clear();

                int count = 1;
                bool defaultscheme = false;
                foreach (KeyValuePair<string, ColorScheme> key in _CustomColorSchemeDictionary)
                {
                    if (key.Value.Default == "True")
                        defaultscheme = true;
                    else defaultscheme = false;

                    CreateTextBox(count.ToString(), true, CustomColorSchemesColorsGrid, 25, 26, 0, (count - 1), new Thickness(0), System.Windows.HorizontalAlignment.Center);
                    CreateButton(key.Value.Name, CustomColorSchemesColorsGrid, 155, 26, 0, (count - 1), "CUSTOMCOLORSCHEME", new System.Windows.Thickness(30, 0, 0, 0));
                    CreateCheckBox(key.Value.Name, CustomColorSchemesColorsGrid, 23, 1, (count - 1), new Thickness(0, 0, 0, 0), defaultscheme, false);

                    count++;
                }
            }

        }

        /// <summary>
        /// Lists every color group that has a non-empty Description as a row with a group-colored
        /// bar, the description, a material and color ComboBox and a swatch.
        /// </summary>
        private void PopulateModifyColorSchemesGrid()
        {
            ColorGroupModifierStack.Children.Clear();

            List<string> ValidationErrors = new List<string>();

            // A 5-unit spacer sits above the first group row and ignores hit testing.
            Label space = new Label() { Height = 5, IsHitTestVisible = false };
            ColorGroupModifierStack.Children.Add(space);

            var groupandmaterial = from cg in ColorManager.Instance.ColorGroupDictionary
                                   where cg.Value.Description != string.Empty
                                   select cg;
            foreach (var key in groupandmaterial)
            {
                // The row, its bar and its label all carry the group key as Tag, so the key can be
                // recovered from whichever element is used.
                StackPanel materialStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 3), Tag = key.Key };

                Rectangle groupcolor = new Rectangle
                {
                    Width = 10,
                    Height = 20,
                    Fill = key.Value.GroupColor,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Stroke = new SolidColorBrush(Colors.LightGray),
                    Margin = new Thickness(5, 0, 0, 0),
                    StrokeThickness = 0,
                    Tag = key.Key,
                };
                materialStack.Children.Add(groupcolor);

                Label prefixname = new Label()
                {
                    Content = key.Value.Description,
                    FontSize = 11,
                    FontWeight = FontWeights.Normal,
                    Margin = new Thickness(0, 0, 5, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Width = 125,
                    Height = 26,
                    Tag = key.Key,
                };

                materialStack.Children.Add(prefixname);
                // Keys are appended on every call; this method never clears _ListOfColoredGroups.
                _ListOfColoredGroups.Add(key.Key);

                // The group's Material is passed as both of the first two arguments, with
                // DefaultColor as the initial color.
                CreateModifyComboBoxInStack(key.Value.Material, key.Value.Material, key.Value.DefaultColor, materialStack, 140, 26, new Thickness(0, 0, 5, 0));

                // A non-empty result marks a bad pairing and is read below as "material|color".
                string isMaterialBad = CreateSwatchFromColorNameInStack(key.Value, materialStack, 20, 26, new Thickness(0));

                if (isMaterialBad != string.Empty)
                    ValidationErrors.Add(isMaterialBad);

                ColorGroupModifierStack.Children.Add(materialStack);
            }
            if (ValidationErrors.Count > 0)
            {
                String ErrorListText = "";
                var ListOfErrors = from error in ValidationErrors
                                   select error;
                foreach (var error in ListOfErrors)
                {
                    // Each error must contain a '|'; without one, Split returns a single element
                    // and index 1 throws.
                    String materialname = error.Split('|')[0];
                    String colorname = error.Split('|')[1];

                    ErrorListText = ErrorListText + " Material: " + materialname + ", Color Name: " + colorname + "\n";
                }
                ScrollerMsgBox validationitmes = new ScrollerMsgBox("Color Scheme Errors", ErrorListText, "Courier New", Brushes.WhiteSmoke, 800, 600);
                validationitmes.Show();
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no item in _colorableItems has this name.
        /// Every color setting shown by PopulateColorSchemesContentGrid must therefore exist there.
        /// With duplicate names, the first match's group wins.
        /// </summary>
        private string GetGroupFromColorSettingName(string colorsettingName)
        {
            var group = from colorsetting in _colorableItems
                        where colorsetting.Name == colorsettingName
                        select colorsetting;

            return group.First().Group;
        }

        /// <summary>
        /// Returns the display brush of the group that the named item belongs to. Like
        /// GetGroupFromColorSettingName, it throws when the name is not in _colorableItems.
        /// </summary>
        private Brush GetGroupBrushFromColorName(string colorname)
        {
            var colorgroup = from item in _colorableItems
                             where item.Name == colorname
                             select item;

            string groupname = colorgroup.First().Group;

            // White is kept when the group has no entry in ColorGroupDictionary.
            Brush groupbrush = Brushes.White;
            foreach (KeyValuePair<string, ColorGroupType> key in ColorManager.Instance.ColorGroupDictionary)
            {
                if (key.Key == groupname)
                {
                    groupbrush = key.Value.GroupColor;
                    break;
                }
            }
            return groupbrush;
        }

        /// <summary>
        /// Sets the row whose name matches MaterialPrefixName to ColorName and recolors its swatch.
        /// Every matching row is updated, because the loop does not stop at the first match.
        /// </summary>
        private void ModifyColorSchemeRow(string MaterialPrefixName, string MaterialName, string ColorName)
        {
            // An empty ColorName is replaced by the item's DefaultColor. If no item matches, the
            // name stays empty, and no ComboBox entry is then selected.
            if (ColorName == string.Empty)
            {
                foreach (var item in _colorableItems)
                {
                    if (item.Name == MaterialPrefixName)
                    {
                        ColorName = item.DefaultColor;
                        break;
                    }
                }
            }

            // Only StackPanel children are rows; the cast of Children[1] assumes each row keeps
            // the layout built in PopulateColorSchemesContentGrid.
            foreach (var listitem in ColorSchemeStackPanel.Children)
            {
                if (listitem is StackPanel)
                {
                    StackPanel child = listitem as StackPanel;

                    string c = (child.Children[1] as TextBox).Text;

                    int colorindexitem = -1;
                    if (c == MaterialPrefixName)
                    {
                        ComboBox cb = child.Children[2] as ComboBox;
                        if (cb.Items.Count > 0)
                        {
                            int count = 0;
                            // The cast to ComboBoxItem requires every entry to be a ComboBoxItem,
                            // and entries are matched on their Content text.
                            foreach (ComboBoxItem item in cb.Items)
                            {
                                if (item.Content.ToString() == ColorName)
                                {
                                    colorindexitem = count;
                                    break;
                                }
                                count++;
                            }
                        }
                        // colorindexitem stays -1 when the colour is not in the list or the list is
                        // empty, so the choice is cleared.
                        cb.SelectedIndex = colorindexitem;

                        Rectangle rect = child.Children[3] as Rectangle;
                        // The swatch uses the manager's color for the requested pair even when the
                        // ComboBox found no matching entry.
                        Color colorvalue = ColorManager.Instance.GetMaterialColorByMaterialAndColorName(MaterialName, ColorName);
                        rect.Fill = new SolidColorBrush(colorvalue);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a batch of row changes, scanning every row once for each list entry. Unlike
        /// ModifyColorSchemeRow, an empty ColorName is not replaced by a default.
        /// </summary>
        private void ModifyColorSchemeFromList(List<SchemeColorRow> ModificationList)
        {

            foreach (var item in ModificationList)
            {
                string c = item.MaterialPrefixName;
                string mn = item.MaterialName;
                string cn = item.ColorName;

                foreach (var listitem in ColorSchemeStackPanel.Children)
                {
                    if (listitem is StackPanel)
                    {
                        StackPanel child = listitem as StackPanel;

                        string cv = (child.Children[1] as TextBox).Text;

                        // Starts at 0, so an unmatched color selects the first entry instead of
                        // clearing the choice as ModifyColorSchemeRow does.
                        int colorindexitem = 0;
                        if (cv == c)
                        {
                            ComboBox cb = child.Children[2] as ComboBox;
                            if (cb.Items.Count > 0)
                            {
                                int count = 0;
                                foreach (ComboBoxItem i in cb.Items)
                                {
                                    if (i.Content.ToString() == cn)
                                    {
                                        colorindexitem = count;
                                        break;
                                    }
                                    count++;
                                }
                            }
                            cb.SelectedIndex = colorindexitem;

                            Rectangle rect = child.Children[3] as Rectangle;
                            Color colorvalue = ColorManager.Instance.GetMaterialColorByMaterialAndColorName(mn, cn);
                            rect.Fill = new SolidColorBrush(colorvalue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as GetGroupFromColorSettingName, but an unknown name returns an empty string
        /// instead of throwing.
        /// </summary>
        private string GetColorSchemeGroupFromColorName(string colorname)
        {
            foreach (var item in _colorableItems)
            {
                if (item.Name == colorname)
                    return item.Group;
            }
            return "";
        }
    }
}
