/*
 * Handles the button and window events of a color data editor window holding color schemes,
 * material prefixes, color groups, material colors and color pairs. Most save handlers walk an
 * in-memory collection or the rows of a UI stack, build XML text by string concatenation and put
 * it on the clipboard; only the custom-scheme creator writes a file. The row-based handlers read
 * each row StackPanel's children by position, so they depend on the child order used when rows are
 * built. The material-prefix and color-group saves also push the edited rows back into
 * _colorableItems and the shared ColorManager dictionary. Search handlers filter rows by toggling
 * Visibility, and exiting or closing ends the process.
 */
namespace ColorDataTool.UI
{
    #region Using Directives

    using ColorDataTool.DataStructures;
    using PlayDesignerData.COLOR;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Color = System.Windows.Media.Color;
    using TextBox = System.Windows.Controls.TextBox;

    using Control = System.Windows.Controls.Control;
    using Image = System.Windows.Controls.Image;
    using System.IO;
    using File = System.IO.File;
    using Path = System.IO.Path;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for ColorDataWindow.xaml
    /// </summary>
    public partial class ColorDataWindow : Window
    {
        #region Public Methods

        #region Color Manager
        /// <summary>
        /// Builds a count comment followed by one Scheme element per entry of
        /// _ColorSchemeDictionary, each with a ColorSetting child for every setting it enumerates,
        /// and puts the text on the clipboard. No XML declaration or root element is added, so the
        /// result is a fragment rather than a whole document. For example, one scheme with two
        /// settings yields the count line, an opening Scheme tag, two indented ColorSetting lines
        /// and a closing tag followed by a blank line.
        /// </summary>
        private void btnSaveStandardColorSchemes_Click(object sender, RoutedEventArgs e)
        {
            string insert = $"<!-- Color Schemes Count: {_ColorSchemeDictionary.Count} -->" + "\n";

            foreach (var set in _ColorSchemeDictionary)
            {
                // The value is cast to ColorScheme so its settings can be enumerated, while
                // Default is read straight from set.Value.
                ColorScheme setting = (ColorScheme)set.Value;

                string sch = $"<Scheme Name=\"{set.Key}\" Default=\"{set.Value.Default}\">" + "\n";

                foreach (ColorSetting se in setting)
                {
                    sch += $"\t<ColorSetting Name=\"{se.Name}\" Color=\"{se.ColorName}\" />" + "\n";
                }

                sch += $"</Scheme>" + "\n\n";

                insert += sch;
            }

            // SetData with DataFormats.Text replaces whatever the clipboard held; nothing is
            // written to disk here.
            Clipboard.SetData(DataFormats.Text, insert);
        }

        /// <summary>
        /// Produces the same shape as the standard-scheme save but draws from
        /// _CustomColorSchemeDictionary; an empty dictionary still yields the count comment with 0.
        /// </summary>
        private void btnSaveCustomColorSchemes_Click(object sender, RoutedEventArgs e)
        {
            string insert = $"<!-- Custom Color Schemes Count: {_CustomColorSchemeDictionary.Count} -->" + "\n";

            foreach (var set in _CustomColorSchemeDictionary)
            {
                ColorScheme setting = (ColorScheme)set.Value;

                string sch = $"<Scheme Name=\"{set.Key}\" Default=\"{set.Value.Default}\">" + "\n";

                foreach (ColorSetting se in setting)
                {
                    sch += $"\t<ColorSetting Name=\"{se.Name}\" Color=\"{se.ColorName}\" />" + "\n";
                }

                sch += $"</Scheme>" + "\n\n";

                insert += sch;
            }

            Clipboard.SetData(DataFormats.Text, insert);
        }

        /// <summary>
        /// Writes a complete XML document of the custom schemes to CustomColorSchemes.xml in a
        /// SUPPORT subfolder of the user's local application data folder. The body matches the
        /// custom clipboard save with one more tab level, wrapped in ColorData and ColorSchemes
        /// elements under a UTF-8 declaration.
        /// </summary>
        private void btnCreateCustomColorSchemes_Click(object sender, RoutedEventArgs e)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // StreamWriter does not create missing folders, so this SUPPORT folder is created
            // before the write below.
            folder += "\\PlayDesigner\\SUPPORT\\";

            string fullPath = folder + "CustomColorSchemes.xml";

            // When the file exists the user must confirm; answering No returns before anything is
            // built or written, so the existing file stays untouched.
            if (File.Exists(fullPath))
            {
                MessageBoxResult confirm = MessageBox.Show("The file CustomColorSchemes.xml already exists, overwrite it?", "Confirm Overwrite", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (confirm == MessageBoxResult.No) return;
            }

            // The declared encoding agrees with StreamWriter's default, which writes UTF-8 without
            // a byte order mark.
            string clip = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "\n";

            clip += "<ColorData>" + "\n";
            clip += "\t<!-- Custom Color Schemes Count: " + $"{_CustomColorSchemeDictionary.Count}" + " -->" + "\n";
            clip += "\t<ColorSchemes>" + "\n";

            foreach (var set in _CustomColorSchemeDictionary)
            {
                ColorScheme setting = (ColorScheme)set.Value;

                string sch = $"\t<Scheme Name=\"{set.Key}\" Default=\"{set.Value.Default}\">" + "\n";

                foreach (ColorSetting se in setting)
                {
                    sch += $"\t\t<ColorSetting Name=\"{se.Name}\" Color=\"{se.ColorName}\" />" + "\n";
                }

                sch += $"\t</Scheme>" + "\n\n";

                clip += sch;
            }

            clip += "\t</ColorSchemes>" + "\n";
            clip += "</ColorData>";

            StringBuilder sb = new StringBuilder();

            // CreateDirectory does nothing when the folder already exists and otherwise creates
            // every missing folder along the path.
            Directory.CreateDirectory(folder);

            // The false argument overwrites rather than appends, and the using block flushes and
            // closes the file even if Write throws.
            using (StreamWriter outputFile = new StreamWriter(fullPath, false))
            {
                outputFile.Write(clip);
            }
        }
        #endregion Color Manager

        #region Material Prefixes
        /// <summary>
        /// The clicked button's caption is passed as the sort key, so changing a sort button's
        /// Content changes the key PopulateMaterialPrefixesGrid receives.
        /// </summary>
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            PopulateMaterialPrefixesGrid((sender as Button).Content.ToString());
        }

        private void RefreshMaterialPrefixesBtn_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the prefix rows with the fixed key "Group", the same key a sort button
            // captioned Group would pass.
            PopulateMaterialPrefixesGrid("Group");
        }

        /// <summary>
        /// Adds one placeholder ColorableItem to _colorableItems and appends a matching editable
        /// row to the bottom of ColorPrefixesStack. The row's children are made in a fixed order
        /// (number, name, material, group, prefix, default color, delete button), and both
        /// BtnSaveMaterialPrefixes_Click and the ColorPrefix search read them back by those
        /// positions, so the order must be kept.
        /// </summary>
        private void AddMaterialPrefixBtn_Click(object sender, RoutedEventArgs e)
        {
            ColorableItem ci = new ColorableItem()
            {
                ID = Guid.NewGuid(),
                Name = "New Material Prefix",
                Group = "Powdercoat1",
                Prefix = "_New",
                Material = "Powdercoat",
                DefaultColor = "Brown",
            };

            _colorableItems.Add(ci);

            // The count is taken after the Add, so the number box shows the new item's one-based
            // position; with three items already present it shows 4.
            int cnt = _colorableItems.Count;

            // Define the row
            StackPanel nsp = new StackPanel();
            nsp.Orientation = Orientation.Horizontal;
            // The row Tag holds the item's Guid; the prefix save reads it back with new
            // Guid(sp.Tag.ToString()) so the ID survives a save.
            nsp.Tag = ci.ID;

            // Only rows after the first get a 5-pixel top margin, so the first row sits flush with
            // the top of the stack.
            if (ColorPrefixesStack.Children.Count >= 1) nsp.Margin = new Thickness(0, 5, 0, 0);

            // Populate the children of the row
            CreateTextBoxInStack($"{cnt}", "Number", Brushes.White, false, nsp, 27, 26, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center);
            CreateTextBoxInStack($"{ci.Name}", "ColorName", Brushes.LightGray, false, nsp, 200, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
            CreateMaterialComboBoxInStack($"{ci.Material}", nsp, 150, 26, new Thickness(5, 0, 0, 0));
            // The group combo starts on the first entry of _ListOfColoredGroups rather than on
            // ci.Group, so that list must hold at least one entry or the index throws.
            CreateColorGroupComboBoxInStack($"{_ListOfColoredGroups[0]}", nsp, 150, 26, new Thickness(5, 0, 0, 0));
            CreateTextBoxInStack($"{ci.Prefix}", "Prefix", Brushes.White, false, nsp, 240, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
            CreateComboBoxInStack("Brown", ci.Material, "Brown", nsp, 110, 26, new Thickness(5, 0, 0, 0));

            // The delete button carries the ID as text, the same value as the row Tag, which ties
            // the button to its row.
            CreateButtonInStack("X", ci.ID.ToString(), Brushes.WhiteSmoke, nsp, 26, 26, "DELETE PREFIX", new Thickness(5, 0, 0, 0), HorizontalAlignment.Center);

            // Add the row to the collection
            ColorPrefixesStack.Children.Add(nsp);

            // Scroll viewer to end
            PrefixesScrollViewer.ScrollToEnd();
        }
        #endregion Material Prefixes

        #region Color Groups
        private void RefreshColorGroupsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateColorGroupsStack();
        }

        /// <summary>
        /// Plays three descending tones at freq, freq-200 and freq-300 hertz for dur milliseconds
        /// each; with 800 and 40 they are 800, 600 and 500 Hz. Console.Beep accepts 37 to 32767 Hz,
        /// so any freq below 337 makes the third call throw. The calls block, so the UI thread
        /// waits about three times dur.
        /// </summary>
        private void TripleBeep(int freq, int dur)
        {
            Console.Beep(freq, dur);
            Console.Beep(freq - 200, dur);
            Console.Beep(freq - 300, dur);
        }

        /// <summary>
        /// Only plays the tone; no color group is added.
        /// </summary>
        private void AddColorGroupBtn_Click(object sender, RoutedEventArgs e)
        {
            TripleBeep(800, 40);
        }
        #endregion Color Groups

        #region Material Colors
        private void RefreshMaterialsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateMaterialColorsGrid();
        }

        /// <summary>
        /// Only plays the tone; no material is added.
        /// </summary>
        private void AddMaterialBtn_Click(object sender, RoutedEventArgs e)
        {
            TripleBeep(800, 40);
        }
        #endregion Material Colors

        #region Color Pairs
        private void RefreshColorPairsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateColorPairsStack();
        }

        /// <summary>
        /// Only plays the tone; no color pair is added.
        /// </summary>
        private void AddColorPairBtn_Click(object sender, RoutedEventArgs e)
        {
            TripleBeep(800, 40);
        }
        #endregion Color Pairs

        #region Save XML Material Prefixes
        /// <summary>
        /// Rebuilds the MaterialPrefixes XML from the rows in ColorPrefixesStack, after a block of
        /// explanatory notes, copies it to the clipboard and replaces _colorableItems with items
        /// rebuilt from the rows. Rows hidden by a search are still included, since searching only
        /// changes visibility.
        /// </summary>
        private void BtnSaveMaterialPrefixes_Click(object sender, RoutedEventArgs e)
        {
            List<ColorableItem> cilist = new List<ColorableItem>();

            string insert = $"\t<!-- //////////////////////////////////////////////////////////// {"Notes"} //////////////////////////////////////////////////////////// -->" + "\n\n";
            insert += $"\t<!--" + "\n";
            // The count is every child of the stack, hidden rows included, taken before any row is
            // read.
            insert += $"\tThere are {ColorPrefixesStack.Children.Count} Material Prefixes in PlayDesigner. The Ground Color Prefix at the bottom of the page " + "\n";
            insert += $"\tis only used to color the ground element and the berm elements within PlayDesigner." + "\n\n";
            insert += $"\tDefinitions:" + "\n";
            insert += $"\tName = A friendly name that represents what the prefix colors." + "\n";
            insert += $"\tMaterial is the palette which is listed in the Material Colors Section." + "\n";
            insert += $"\tGroup and DefaultColor has nothing to do with PlayDesigner." + "\n";
            insert += $"\tThe Prefix Name is the value between the > <." + "\n\n";
            insert += $"\t<Prefix Name=\"Posts\" Material=\"Powdercoat\" Group=\"Powdercoat1\" DefaultColor=\"Brown\">Posts_</Prefix>" + "\n\n";
            insert += $"\tIn the example above, here are the values:" + "\n";
            insert += $"\tName = Posts" + "\n";
            insert += $"\tMaterial = Powdercoat" + "\n";
            insert += $"\tPrefix = Posts_" + "\n\n";
            insert += $"\tIf you lookup the Powdercoat Material under the Material Colors Section, you will see 20 color choices for powdercoat" + "\n";
            insert += $"\t-->" + "\n\n";
            insert += $"\t<!-- //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////// -->" + "\n\n";

            insert += $"<MaterialPrefixes>" + "\n";

            // prevgroup holds the last group written, so a group banner comment appears only when
            // the group changes between neighbouring rows. Rows are not regrouped: groups A, A, B,
            // A yield three banners, so the output clusters by group only when the rows are
            // already in that order.
            string prevgroup = string.Empty;

            foreach (UIElement el in ColorPrefixesStack.Children)
            {
                if (el is StackPanel)
                {
                    StackPanel sp = el as StackPanel;

                    // Children are read by the positions set when the row was built: 1 name, 2
                    // material, 3 group, 4 prefix, 5 default color; a row built in another order
                    // gives wrong values or a null reference here.
                    string tbname = (sp.Children[1] as TextBox).Text;
                    // SelectionBoxItem is the item shown in the closed combo box, so the saved
                    // value is what the user sees.
                    string cmaterial = (sp.Children[2] as ComboBox).SelectionBoxItem.ToString();
                    string cgroupname = (sp.Children[3] as ComboBox).SelectionBoxItem.ToString();

                    if (prevgroup != cgroupname)
                    {
                        prevgroup = cgroupname;
                        insert += $"\n\t<!-- ////////////////////////////////////////////////////// {cgroupname} ////////////////////////////////////////////////////// -->" + "\n\n";
                    }

                    string cdefaultcolor = (sp.Children[5] as ComboBox).SelectionBoxItem.ToString();
                    string tbprefix = (sp.Children[4] as TextBox).Text;

                    insert += $"\t<Prefix Name=\"{tbname}\" Material=\"{cmaterial}\" Group=\"{cgroupname}\" DefaultColor=\"{cdefaultcolor}\">{tbprefix}</Prefix>" + "\n";

                    // The rebuilt item takes its ID, name, material, group, prefix and default
                    // color from the row.
                    cilist.Add(new ColorableItem()
                    {
                        ID = new Guid(sp.Tag.ToString()),
                        Name = tbname,
                        Material = cmaterial,
                        Group = cgroupname,
                        Prefix = tbprefix,
                        DefaultColor = cdefaultcolor
                    });
                }
            }

            insert += $"</MaterialPrefixes>";

            // The clipboard is set before _colorableItems is replaced, and the new list holds the
            // same rows in the same order as the copied XML.
            Clipboard.SetData(DataFormats.Text, insert);

            // Update the ColorableItems
            _colorableItems = cilist;
        }
        #endregion Save XML Material Prefixes

        #region Save XML Color Pairs
        /// <summary>
        /// Writes each entry of _colorPairList as a Pair element with one ColorPair child per
        /// face/core entry in FaceCoreList, then copies the text to the clipboard. Unlike the
        /// prefix and group saves it reads the in-memory list, not the UI rows, so edits reach the
        /// output only once they are stored in _colorPairList.
        /// </summary>
        private void BtnSavColorPairs_Click(object sender, RoutedEventArgs e)
        {
            // Count() is evaluated before the loop, so the comment reports the list size at the
            // moment of the click.
            string insert = $"<!-- ColorPairs Count: {_colorPairList.Count()} -->" + "\n" + "<ColorPairs>" + "\n";

            foreach (var cp in _colorPairList)
            {
                // The Pair start tag spans three lines and closes with > after the core
                // attributes, so the ColorPair children follow on their own lines.
                insert += $"\t<Pair Name=\"{cp.Name}\"\n";

                insert += $"\t\tFaceName=\"{cp.FaceName}\" FaceMaterial=\"{cp.FaceMaterial}\" FacePrefix=\"{cp.FacePrefix}\"\n";

                insert += $"\t\tCoreName=\"{cp.CoreName}\" CoreMaterial=\"{cp.CoreMaterial}\" CorePrefix=\"{cp.CorePrefix}\">\n";

                foreach (PairColors fpklc in cp.FaceCoreList)
                {
                    insert += $"\t\t\t<ColorPair Face=\"{fpklc.Face}\" Core=\"{fpklc.Core}\"/>" + "\n";
                }

                insert += $"\t</Pair>" + "\n\n";
            }

            insert += $"</ColorPairs>";

            Clipboard.SetData(DataFormats.Text, insert);
        }
        #endregion Save XML Color Pairs

        #region Save XML Color Groups

        /// <summary>
        /// Rebuilds the ColorGroups XML from the rows in ColorGroupsStack, copies it to the
        /// clipboard, then reloads ColorManager.Instance.ColorGroupDictionary from the same rows.
        /// Each row is read by position: 1 name, 2 description, 3 material and 4 default color, all
        /// text boxes, and 5 a Rectangle whose Fill is the group color.
        /// </summary>
        private void BtnSaveColorGroups_Click(object sender, RoutedEventArgs e)
        {
            List<ColorGroupType> cgtlist = new List<ColorGroupType>();

            string insert = $"<!-- ColorGroups Count: {ColorGroupsStack.Children.Count} -->" + "\n" + "<ColorGroups>" + "\n";

            foreach (UIElement el in ColorGroupsStack.Children)
            {
                if (el is StackPanel)
                {
                    StackPanel sp = el as StackPanel;

                    string cname = (sp.Children[1] as TextBox).Text;
                    string cdesc = (sp.Children[2] as TextBox).Text;
                    string cmaterial = (sp.Children[3] as TextBox).Text;
                    string ccolor = (sp.Children[4] as TextBox).Text;

                    // The brush object itself goes into the rebuilt ColorGroupType, while the XML
                    // gets its hex form from GetHexValueFromBrush.
                    Brush cbrush = (sp.Children[5] as Rectangle).Fill;

                    string chex = Utilities.Utilities.GetHexValueFromBrush(cbrush);

                    // DefaultColor comes from the text box and Color from the rectangle fill, so
                    // the two attributes are independent of each other.
                    insert += $"\t<ColorGroup Name=\"{cname}\" Description=\"{cdesc}\" Material=\"{cmaterial}\" DefaultColor=\"{ccolor}\" Color=\"{chex}\"/>" + "\n";

                    cgtlist.Add(new ColorGroupType()
                    {
                        Name = cname,
                        Description = cdesc,
                        Material = cmaterial,
                        DefaultColor = ccolor,
                        GroupColor = cbrush
                    });
                }
            }

            insert += $"</ColorGroups>";

            Clipboard.SetData(DataFormats.Text, insert);

            // The shared dictionary is cleared only after the clipboard is set, and only when
            // every group name is distinct.
            if (cgtlist.Select(c => c.Name).Distinct().Count() != cgtlist.Count)
            {
                // Dictionary.Add throws on a repeated key, so this check keeps the dictionary from
                // being left half-rebuilt; for names A, B, A the distinct count is 2 against 3
                // rows, the user is warned and the old entries remain, although the clipboard
                // already holds the XML with both A rows.
                MessageBox.Show("Each color group needs a distinct name.", "Duplicate Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Clearing first means groups removed from the stack also leave the dictionary, which
            // is shared through the ColorManager.Instance singleton.
            ColorManager.Instance.ColorGroupDictionary.Clear();

            foreach (ColorGroupType cgt in cgtlist)
            {
                ColorManager.Instance.ColorGroupDictionary.Add(cgt.Name, cgt);
            }
        }

        #endregion Save XML Color Groups

        #region Save XML Material Color
        /// <summary>
        /// Writes each material from _colorDictionary as a MaterialColor element with one Color
        /// child per named color, formatted by GetHexValueFromColor. Materials are sorted by key
        /// with OrderBy's default ordering, while colors inside a material keep the inner
        /// dictionary's enumeration order.
        /// </summary>
        private void BtnSaveMaterials_Click(object sender, RoutedEventArgs e)
        {
            // OrderBy is deferred, so the sort runs once for Count() and again for the foreach;
            // both see the same keys as long as _colorDictionary is not changed in between.
            var resultList = _colorDictionary.OrderBy(colorsetting =>
            {
                var ks = colorsetting;
                return ks.Key;
            });

            string insert = $"<!-- MaterialColors Count: {resultList.Count()} -->" + "\n" + $"<MaterialColors>" + "\n";

            string mc = string.Empty;

            foreach (var dictset in resultList)
            {
                mc = dictset.Key;

                insert += $"\t<MaterialColor Name=\"{mc}\">" + "\n";

                // The inner dictionary is looked up again by key rather than taken from
                // dictset.Value; both give the same entries.
                foreach (var set in _colorDictionary[mc])
                {
                    string hex = Utilities.Utilities.GetHexValueFromColor(set.Value);

                    insert += $"\t\t<Color Name=\"{set.Key}\">{hex}</Color>" + "\n";
                }

                insert += $"\t</MaterialColor>" + "\n";
            }

            insert += $"</MaterialColors>";

            Clipboard.SetData(DataFormats.Text, insert);
        }

        #endregion Save XML Material Color

        #region Dev Color Tool
        /// <summary>
        /// Starts an external DevColorTool.exe from a fixed development folder when it exists
        /// there, otherwise from the user's desktop folder; when neither copy exists the click does
        /// nothing and shows no message.
        /// </summary>
        private void DevColorToolCommand_Click(object sender, RoutedEventArgs e)
        {
            var path = "D:\\Visual Studio 2022\\Projects\\Misc\\MySourceCode\\DevColorTool\\DevColorTool\\bin\\Debug\\";
            var exe = "DevColorTool.exe";
            string file = $"{path}{exe}";

            if (File.Exists($"{path}{exe}"))
            {
                Utilities.Utilities.Run(file);
            }
            else
            {
                // DesktopDirectory is the physical desktop folder, and the trailing backslash lets
                // the file name be joined directly.
                path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";
                file = $"{path}{exe}";

                if (File.Exists(file))
                    Utilities.Utilities.Run(file);
            }
        }
        #endregion Dev Color Tool

        #region Exit Command
        /// <summary>
        /// KillApp ends the process at once, so data not yet saved or copied is lost without a
        /// prompt.
        /// </summary>
        private void ExitCommand_Click(object sender, RoutedEventArgs e)
        {
            // This is a bit drastic
            KillApp();
        }
        #endregion Exit Command

        #region Search Button Events
        /// <summary>
        /// Filters one list of rows by the search box that matches the clicked button's Tag:
        /// ColorScheme, ColorPair, Material, ColorGroup or ColorPrefix; a null or other Tag does
        /// nothing. Matching is a case-insensitive substring test done by trimming and upper-casing
        /// both sides. A non-empty search only collapses rows that miss, never showing rows hidden
        /// earlier, so narrowing works but widening needs an empty search or the clear button,
        /// whose branches make every row visible.
        /// </summary>
        private void btnColorDataSearch_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag != null)
                {
                    switch (btn.Tag.ToString())
                    {
                        case "ColorScheme":
                            if (SearchTb.Text.Trim() != string.Empty)
                            {
                                foreach (var obj in ColorSchemeStackPanel.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        TextBox sctb = sp.Children[0] as TextBox;
                                        TextBox sctbx = sp.Children[1] as TextBox;
                                        ComboBox scds = sp.Children[2] as ComboBox;

                                        // Schemes match on the second child text box; with search
                                        // text "blu", a row text " Blue " becomes BLUE, contains
                                        // BLU and keeps its visibility.
                                        if (!sctbx.Text.Trim().ToUpper().Contains(SearchTb.Text.Trim().ToUpper()))
                                        {
                                            sp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var obj in ColorSchemeStackPanel.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        sp.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            break;

                        case "ColorPair":
                            if (SearchColorPairsTb.Text.Trim() != string.Empty)
                            {
                                foreach (var obj in ColorPairsStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        TextBox cptxt = sp.Children[0] as TextBox;
                                        Button cpbtn = sp.Children[1] as Button;

                                        // Color pairs match on the Content text of the row's
                                        // button at child 1, as do materials below.
                                        if (!cpbtn.Content.ToString().Trim().ToUpper().Contains(SearchColorPairsTb.Text.Trim().ToUpper()))
                                        {
                                            sp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var obj in ColorPairsStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        sp.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            break;

                        case "Material":
                            if (SearchMaterialTb.Text.Trim() != string.Empty)
                            {
                                foreach (var obj in MaterialColorStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        TextBox mat = sp.Children[0] as TextBox;
                                        Button matbtn = sp.Children[1] as Button;

                                        if (!matbtn.Content.ToString().Trim().ToUpper().Contains(SearchMaterialTb.Text.Trim().ToUpper()))
                                        {
                                            sp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var obj in MaterialColorStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        sp.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            break;

                        case "ColorGroup":
                            // Color groups match on the text box at child 1, the same name box the
                            // group save reads.
                            if (SearchColorGroupTb.Text.Trim() != string.Empty)
                            {
                                foreach (var obj in ColorGroupsStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        TextBox cg = sp.Children[0] as TextBox;
                                        TextBox cgtb = sp.Children[1] as TextBox;

                                        if (!cgtb.Text.ToString().Trim().ToUpper().Contains(SearchColorGroupTb.Text.Trim().ToUpper()))
                                        {
                                            sp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var obj in ColorGroupsStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        sp.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            break;

                        case "ColorPrefix":
                            if (SearchColorPrefixTb.Text.Trim() != string.Empty)
                            {
                                foreach (var obj in ColorPrefixesStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        TextBox cpcnt = sp.Children[0] as TextBox;
                                        TextBox cptb = sp.Children[1] as TextBox;
                                        TextBox cptbpre = sp.Children[4] as TextBox;

                                        // A prefix row stays visible if either the name box (child
                                        // 1) or the prefix box (child 4) contains the text; it is
                                        // collapsed only when both miss.
                                        if (!cptb.Text.ToString().Trim().ToUpper().Contains(SearchColorPrefixTb.Text.Trim().ToUpper()))
                                        {
                                            if (!cptbpre.Text.ToString().Trim().ToUpper().Contains(SearchColorPrefixTb.Text.Trim().ToUpper()))
                                                sp.Visibility = System.Windows.Visibility.Collapsed;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var obj in ColorPrefixesStack.Children)
                                {
                                    if (obj is StackPanel)
                                    {
                                        StackPanel sp = obj as StackPanel;

                                        sp.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Empties the search box for the list named by the button Tag and makes every row of that
        /// list visible, undoing both a search and the blank finder.
        /// </summary>
        private void btnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                if (btn.Tag != null)
                {
                    switch (btn.Tag.ToString())
                    {
                        case "ColorScheme":
                            SearchTb.Text = string.Empty;
                            foreach (var obj in ColorSchemeStackPanel.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;

                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                            break;

                        case "ColorPair":
                            SearchColorPairsTb.Text = string.Empty;
                            foreach (var obj in ColorPairsStack.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;

                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                            break;

                        case "Material":
                            SearchMaterialTb.Text = string.Empty;
                            foreach (var obj in MaterialColorStack.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;

                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                            break;

                        case "ColorGroup":
                            SearchColorGroupTb.Text = string.Empty;
                            foreach (var obj in ColorGroupsStack.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;

                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                            break;

                        case "ColorPrefix":
                            SearchColorPrefixTb.Text = string.Empty;
                            foreach (var obj in ColorPrefixesStack.Children)
                            {
                                if (obj is StackPanel)
                                {
                                    StackPanel sp = obj as StackPanel;

                                    sp.Visibility = System.Windows.Visibility.Visible;
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves visible only the scheme rows whose combo box at child 2 has no selection
        /// (SelectedIndex -1), collapsing the rest. It does not unhide rows hidden before, so after
        /// a search it shows unselected rows only among those still visible.
        /// </summary>
        private void btnFindBlanks_Click(object sender, RoutedEventArgs e)
        {
            foreach (var obj in ColorSchemeStackPanel.Children)
            {
                if (obj is StackPanel)
                {
                    StackPanel sp = obj as StackPanel;

                    ComboBox scds = sp.Children[2] as ComboBox;

                    if (scds.SelectedIndex != -1)
                    {
                        sp.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion Search Button Events
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Resizes scroll viewers and grids to the window height minus fixed offsets, skipping any
        /// whose result would not be positive, since WPF rejects a negative Height. For a 600-pixel
        /// window PrefixesScrollViewer and ColorGroupsScroller get 429, the main grids 495 and
        /// ColorSchemesColorsSV 127; at 473 or less that last viewer keeps its previous height.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Height - 171 > 0)
            {
                PrefixesScrollViewer.Height = this.Height - 171;
                ColorGroupsScroller.Height = this.Height - 171;
            }

            if (this.Height - 105 > 0)
            {
                MaterialPrefixesMainGrid.Height = this.Height - 105;
                ColorGroupMainGrid.Height = this.Height - 105;
            }

            if (this.Height - 168 > 0)
            {
                MaterialColorsSV.Height = this.Height - 168;
            }

            if (this.Height - 198 > 0)
            {
                MaterialColorsContentSV.Height = this.Height - 198;
            }

            if (this.Height - 165 > 0)
            {
                ColorsPairsSV.Height = this.Height - 165;
            }

            if (this.Height - 197 > 0)
            {
                ColorPairContentSV.Height = this.Height - 197;
            }

            if (this.Height - 205 > 0)
            {
                ColorSchemeScroller.Height = this.Height - 205;
            }

            if (this.Height - 473 > 0)
            {
                ColorSchemesColorsSV.Height = this.Height - 473;
            }
        }

        #region Kill App (Closing)
        /// <summary>
        /// Ends the app by calling Process.Kill on the current process rather than letting WPF
        /// close the windows one by one.
        /// </summary>
        private void KillApp()
        {
            // KILL THE APP
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            GC.Collect();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Every close of this window ends the whole process; the close is not canceled and no save
        /// prompt is shown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            KillApp();
        }
        #endregion Kill App (Closing)
        #endregion Private Methods
    }
}
