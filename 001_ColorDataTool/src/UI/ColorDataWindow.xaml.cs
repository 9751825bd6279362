/*
 * Builds the rows of several tabs in the color data window from the shared color data: color
 * groups from the ColorManager singleton, colorable items from _colorableItems, material palettes
 * from _colorDictionary and face/core pairs from _colorPairList. Each Populate method clears its
 * target StackPanel and adds one horizontal StackPanel row per entry, numbered from 1, with cells
 * made by the Create*InStack helpers. Row Tags and cell tags hold each entry's key, name or ID,
 * and the button action strings ("DELETE PREFIX", "COLORPAIR", and so on) are passed with them.
 * Clicking a color group swatch opens a ColorPicker, writes the chosen brush back to the
 * dictionary and rebuilds the affected views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ColorDataTool.DataStructures;
using PlayDesignerData.COLOR;
using Color = System.Windows.Media.Color;

namespace ColorDataTool.UI
{
	/// <summary>
	/// Interaction logic for ColorDataWindow.xaml
	/// </summary>
	public partial class ColorDataWindow : Window
	{
		#region Precombinded Colors Tab
		/// <summary>
		/// Rebuilds the color group list, one row per ColorGroupDictionary entry in the
		/// dictionary's enumeration order. The row Tag and every cell tag are the group key, so
		/// handlers can find the dictionary entry again. The name, description, material and
		/// default color cells take their widths from the matching header buttons, which keeps the
		/// columns aligned with the header when those buttons are resized.
		/// </summary>
		private void PopulateColorGroupsStack()
        {

			ColorGroupsStack.Children.Clear();


			// Display number only; it follows enumeration order and is not stored anywhere.
			int i = 1;
			foreach (KeyValuePair<string, ColorGroupType> ColorGroup in ColorManager.Instance.ColorGroupDictionary)
			{

				StackPanel pair_sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = ColorGroup.Key };
				CreateTextBoxInStack(i.ToString(), "Number", Brushes.White, true, pair_sp, 27, 26, new Thickness(0), HorizontalAlignment.Center);
				CreateTextBoxInStack(ColorGroup.Key, ColorGroup.Key, Brushes.LightGray, true,
					pair_sp, ColorGroupNameBtn.Width, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
				CreateTextBoxInStack(ColorGroup.Value.Description, ColorGroup.Key, Brushes.WhiteSmoke, true, pair_sp,
					ColorGroupDescBtn.Width, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
				CreateTextBoxInStack(ColorGroup.Value.Material, ColorGroup.Key, Brushes.WhiteSmoke, true, pair_sp,
					ColorGroupMaterialBtn.Width, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
				CreateTextBoxInStack(ColorGroup.Value.DefaultColor, ColorGroup.Key, Brushes.WhiteSmoke, true, pair_sp,
					ColorGroupDefMaterialBtn.Width, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);



				// The swatch carries the group key in its Tag, which Swatch_MouseDown uses to
				// write the picked color back to the right group.
				Rectangle rec = new Rectangle
				{
					Width = 20,
					Height = 26,
					Fill = ColorGroup.Value.GroupColor,
					VerticalAlignment = VerticalAlignment.Center,
					Stroke = new SolidColorBrush(Colors.LightGray),
					Margin = new Thickness(5, 0, 0, 0),
					StrokeThickness = 0,
					Tag = ColorGroup.Key
				};

				rec.MouseDown += Swatch_MouseDown;

				pair_sp.Children.Add(rec);
				// Both buttons receive the group key as their tag and an action string that tells
				// the shared button handling which operation to run.
				CreateButtonInStack("View Includes", ColorGroup.Key, Brushes.WhiteSmoke, pair_sp, 26, 26, "VIEW INCLUDES", new Thickness(5, 0, 0, 0), HorizontalAlignment.Center);
				CreateButtonInStack("X", ColorGroup.Key, Brushes.WhiteSmoke, pair_sp, 26, 26, "DELETE COLORGROUP", new Thickness(5, 0, 0, 0), HorizontalAlignment.Center);
				


				ColorGroupsStack.Children.Add(pair_sp);


				i++;

			}



		}
        /// <summary>
        /// Lets the user recolor a group by clicking its swatch. ShowDialog is modal, so
        /// HexColorValue is read only after the picker closes, and the picker starts from the
        /// swatch's current fill.
        /// </summary>
        private void Swatch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle)
            {
                Rectangle sRect = (sender as Rectangle)!;

                ColorPicker picker = new ColorPicker(sRect.Fill);
                picker.ShowDialog();
                Brush color = picker.HexColorValue!;

                // Writing to the dictionary first matters because PopulateColorGroupsStack below
                // rebuilds every swatch from GroupColor; setting only sRect.Fill would be lost on
                // the rebuild.
                if (sRect.Tag != null)
                {
                    (ColorManager.Instance.ColorGroupDictionary[sRect.Tag.ToString()!]).GroupColor = color;
                }

                // The rebuild replaces the clicked rectangle with a new one, so sRect is used
                // below only for its Tag, not as a live element.
                PopulateColorGroupsStack();
                UpdateColorSchemeNumbers(sRect.Tag.ToString()!);

                #region Update Displayed Colors Grid

                // Base groups are those with an empty Description; their rows in the modifier
                // stack are left untouched.
                List<string> baseColorGroups = new List<string>();
                foreach (KeyValuePair<string, ColorGroupType> ColorPair in ColorManager.Instance.ColorGroupDictionary)
                {
                    if (ColorPair.Value.Description == string.Empty)
                    {
                        baseColorGroups.Add(ColorPair.Key.ToString());
                    }
                }

                StackPanel bg = new StackPanel();
                // Finds the first modifier row whose Tag equals the clicked group key and recolors
                // its first child, which is the swatch rectangle of that row. Children that are
                // not StackPanels fail both checks and are passed over.
                foreach (var w in ColorGroupModifierStack.Children) // go through all items in the stack of colors
                {
                    if (w is StackPanel && baseColorGroups.Contains((w as StackPanel)!.Tag!.ToString()!))
                    { // if the item in the stack of colors is a basecolor in the dictionary, skip it
                        continue;
                    }
                    if (w is StackPanel && (w as StackPanel)!.Tag!.ToString() == sRect.Tag.ToString())
                    { // update the color in the modifier stack created from the dictionary
                        bg = (w as StackPanel)!;
                        Rectangle rectangle = bg.Children[0] as Rectangle;
                        rectangle.Fill = color;
                        break; // found it so dont continue to other events
                    }
                }
                #endregion

            }

        }
        #endregion
        #region PrefixTab

        /// <summary>
        /// Rebuilds the prefix list sorted by the clicked column header. For any header text not
        /// listed, the list stays empty, so the stack is cleared and shows no rows.
        /// </summary>
        private void PopulateMaterialPrefixesGrid(string header)
        {
            ColorPrefixesStack.Children.Clear();

            List<ColorableItem> colorFamilyTuples = new List<ColorableItem>();
            switch (header)
            {
                case "Prefix Name":
                    var orderedcolorFamilyTuples = _colorableItems.OrderBy(colorsetting => colorsetting.Name);
                    colorFamilyTuples = orderedcolorFamilyTuples.ToList();
                    break;
                case "Material":
                    var OrderedBYMaterial = _colorableItems.OrderBy(colorsetting => colorsetting.Material);
                    colorFamilyTuples = OrderedBYMaterial.ToList();
                    break;

                // Builds one filtered, ordered bucket per group family and joins them in a fixed
                // display order: Powdercoat, LDPE, HDPE face, HDPE core, other HDPE, net cable,
                // net effects, shade canopy, PlayTuff, Misc, Fixed, groups not in
                // _ListOfColoredGroups, site furnishings, then ground color.
                case "Group":
                    var OrderedBYGroup = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("Powdercoat")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByLDPE = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("LDPE")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByHDPEFace = _colorableItems.Where(colorsetting => colorsetting.Group == "HDPEFaceColor").OrderBy(colorsetting => colorsetting.Group);
                    var orderedByHDPECore = _colorableItems.Where(colorsetting => colorsetting.Group == "HDPECoreColor").OrderBy(colorsetting => colorsetting.Group);
                    // Excludes the two exact HDPE names already taken by the previous buckets, so
                    // those items are placed with their own bucket rather than here.
                    var orderedByOtherHDPE = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("HDPE") && colorsetting.Group != "HDPEFaceColor" && colorsetting.Group != "HDPECoreColor").OrderBy(colorsetting => colorsetting.Group);
                    var orderedByNetCable = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("NetCable")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByNetEffects = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("NetEffects")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByShadeCanopy = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("ShadeCanopy")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByPlayTuff = _colorableItems.Where(colorsetting => colorsetting.Group!.Contains("PlayTuff")).OrderBy(colorsetting => colorsetting.Group);
                    var orderedByMisc = _colorableItems.Where(colorsetting => colorsetting.Group == "Misc").OrderBy(colorsetting => colorsetting.Group);
                    var orderedByFixed = _colorableItems.Where(colorsetting => colorsetting.Group == "Fixed").OrderBy(colorsetting => colorsetting.Group);
                    // Catches any group that is not in _ListOfColoredGroups and is not one of the
                    // named groups handled by their own buckets, so those sort just before site
                    // furnishings.
                    var orderedByNonColorGroups = _colorableItems.Where(colorsetting => !_ListOfColoredGroups.Contains(colorsetting.Group!) && colorsetting.Group != "Misc" && colorsetting.Group != "Fixed" && colorsetting.Group != "SiteFurnishings" && colorsetting.Group != "GroundColor").OrderBy(colorsetting => colorsetting.Group);
                    var orderedBySiteFurnishings = _colorableItems.Where(colorsetting => colorsetting.Group == "SiteFurnishings").OrderBy(colorsetting => colorsetting.Group);
					var orderedByGroundColor = _colorableItems.Where(colorsetting => colorsetting.Group == "GroundColor").OrderBy(colorsetting => colorsetting.Group);
                    // Union keeps each item at its first position and drops later repeats, so an
                    // item matched by two buckets appears once, in the earlier bucket. An item
                    // whose Group matches none of the filters is not in the result.
                    var union = OrderedBYGroup.Union(orderedByLDPE).Union(orderedByHDPEFace).Union(orderedByHDPECore).Union(orderedByOtherHDPE).Union(orderedByNetCable).Union(orderedByNetEffects).Union(orderedByShadeCanopy).Union(orderedByPlayTuff).Union(orderedByMisc).Union(orderedByFixed).Union(orderedByNonColorGroups).Union(orderedBySiteFurnishings).Union(orderedByGroundColor);

                    colorFamilyTuples = union.ToList();
                    break;
                case "Prefix":
                    var whenSaved = _colorableItems.OrderBy(colorsetting => colorsetting.Prefix);
                    colorFamilyTuples = whenSaved.ToList();
                    break;
            }

            int i = 1;
            foreach (ColorableItem prefix in colorFamilyTuples)
            {



                // The Tag is the item ID, which is unique per item, unlike the name; the delete
                // button gets the same ID.
                StackPanel pair_sp = new StackPanel { Orientation = Orientation.Horizontal, Tag = prefix.ID.ToString() };

				// Only rows after the first get a top margin, so the list starts flush with the
				// header.
				if (ColorPrefixesStack.Children.Count >= 1)
				{
					pair_sp.Margin = new Thickness(0, 3, 0, 0);
				}

				CreateTextBoxInStack(i.ToString(), "Number", Brushes.White, true, pair_sp, 27, 26,
					new Thickness(0), HorizontalAlignment.Center);
				CreateTextBoxInStack(prefix.Name, "ColorName", Brushes.LightGray, true, pair_sp,
					200, 26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
				CreateMaterialComboBoxInStack(prefix.Material, pair_sp, 150, 26, new Thickness(5, 0, 0, 0));
				CreateColorGroupComboBoxInStack(prefix.Group, pair_sp, 150, 26, new Thickness(5, 0, 0, 0));
				CreateTextBoxInStack(prefix.Prefix, "Prefix", Brushes.White, true, pair_sp, 240,
					26, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
				// The default color combo gets the name and material as well as the current
				// default.
				CreateComboBoxInStack(prefix.Name, prefix.Material, prefix.DefaultColor, pair_sp, 110, 26, new Thickness(5, 0, 0, 0));
				CreateButtonInStack("X", prefix.ID.ToString(), Brushes.WhiteSmoke, pair_sp, 26, 26, "DELETE PREFIX", new Thickness(5, 0, 0, 0), HorizontalAlignment.Center);
				

				ColorPrefixesStack.Children.Add(pair_sp);

				i++;
            }
			// Sorting rebuilds every row, so the view is moved back to the top.
			PrefixesScrollViewer.ScrollToHome();
		}
		#endregion
		#region Materials Tab
		/// <summary>
		/// Lists every color of one material, keyed by color name. An indexer lookup is used, so a
		/// key not in _colorDictionary throws KeyNotFoundException.
		/// </summary>
		private void PopulateMaterialColorsContentGrid(string key)
        {
            MaterialColorsContentStack.Children.Clear();

            int i = 1;
            foreach (KeyValuePair<string, System.Windows.Media.Color> ColorPair in _colorDictionary[key])
            {

                StackPanel pair_sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = ColorPair.Key };
				
				CreateTextBoxInStack(i.ToString(), ColorPair.Key, Brushes.White, true, pair_sp, 30, 20, new Thickness(0), HorizontalAlignment.Center);
                CreateTextBoxInStack(ColorPair.Key, ColorPair.Key, Brushes.LightGray, true, pair_sp, 170, 20, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
                // Color.ToString gives a hex string with an alpha byte, for example opaque red
                // becomes "#FFFF0000"; the swatch below is built from this same string.
                CreateTextBoxInStack(ColorPair.Value.ToString(), ColorPair.Key, Brushes.White, true, pair_sp, 70, 20, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
                CreateSwatchInStack(ColorPair.Value.ToString(), key, pair_sp, 20, 20, new Thickness(5, 0, 0, 0));
				
				MaterialColorsContentStack.Children.Add(pair_sp);

				i++;
            }
            
        }
        /// <summary>
        /// Lists the materials alphabetically by name, each as a button whose tag and action string
        /// "MATERIALCOLOR" let a click open that material's colors.
        /// </summary>
        private void PopulateMaterialColorsGrid()
        {
            MaterialColorStack.Children.Clear();
            

            var orderedMaterials = _colorDictionary.OrderBy(colorsetting => colorsetting.Key);

            int i = 1;
            foreach (KeyValuePair<string, Dictionary<string, Color>> material in orderedMaterials)
            {
                StackPanel pair_sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3) };
                CreateTextBoxInStack(i.ToString(), material.Key, Brushes.White, true, pair_sp, 27, 26, new Thickness(0), HorizontalAlignment.Center);
                CreateButtonInStack(material.Key, material.Key, Brushes.LightGray, pair_sp, 150, 26, "MATERIALCOLOR", new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
                i++;
                MaterialColorStack.Children.Add(pair_sp);
            }
        }
        #endregion
        #region ColorPairsTab

        /// <summary>
        /// Shows the detail of one color pair chosen by name. Leading spaces are trimmed first, and
        /// the lookup is an exact, case-sensitive name match that stops at the first hit.
        /// </summary>
        private void PopulateColorPairsContentGrid(string key)
        {
            key = key.TrimStart();
            ColorPairDetailStack.Children.Clear();
            


            string faceMaterial = "";
            string coreMaterial = "";

            // Stands in when no pair has the given name; the material strings then stay empty, so
            // neither combo box selection changes.
            ColorPairSetting temp_cps = new ColorPairSetting();

            foreach (ColorPairSetting colorPairItem in _colorPairList)
            {
                if (colorPairItem.Name == key)
                {
                    temp_cps = colorPairItem;
                    faceMaterial = colorPairItem.FaceMaterial!;
                    coreMaterial = colorPairItem.CoreMaterial!;
                    
                    break;
                }
            }

            int i = 1;
            int j = 0;
            // Finds the combo index whose text equals the pair's face material by counting items;
            // if none matches, the previous selection is kept.
            foreach (ComboBoxItem item in FaceMaterialCb.Items)
            {
                if (item.Content.ToString() == faceMaterial)
                {
                    FaceMaterialCb.SelectedIndex = j;
                    break;
                }
                j++;
            }
            int k = 0;
            foreach (ComboBoxItem item in CoreMaterialCb.Items)
            {
                if (item.Content.ToString() == coreMaterial)
                {
                    CoreMaterialCb.SelectedIndex = k;
                    break;
                }
                k++;
            }

            // Each face/core entry becomes one row. Both swatches receive both materials plus
            // "FACE" or "CORE" to say which of the two names is being colored.
            foreach (PairColors pair in temp_cps.FaceCoreList!)
            {
                StackPanel pair_sp = new StackPanel { Orientation = Orientation.Horizontal };
				if(ColorPairDetailStack.Children.Count >= 1)
				{
					pair_sp.Margin = new Thickness(0, 5, 0, 0);
				}
                CreateTextBoxInStack(i.ToString(), "Number", Brushes.White, true, pair_sp, 30, 20, new Thickness(0, 0, 0, 0), HorizontalAlignment.Left);
                CreateTextBoxInStack(pair.Face, "Face Color", Brushes.White, true, pair_sp, 100, 20, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
                CreateColorPairSwatchFromNameInStack(pair.Face!, faceMaterial, coreMaterial, "FACE", pair_sp, 20, 20, new Thickness(5, 0, 0, 0));
                CreateTextBoxInStack(pair.Core, "Core Color", Brushes.White, true, pair_sp, 100, 20, new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);
                CreateColorPairSwatchFromNameInStack(pair.Core!, faceMaterial, coreMaterial, "CORE", pair_sp, 20, 20, new Thickness(5, 0, 0, 0));
                i++;

                ColorPairDetailStack.Children.Add(pair_sp);
            }

            MaterialNameText.Text = temp_cps.Name;
            FaceNameText.Text = temp_cps.FaceName;
            CoreNameText.Text = temp_cps.CoreName;
            
        }
        /// <summary>
        /// Adds every material to both the face and the core combo boxes in dictionary order.
        /// Separate ComboBoxItem objects are needed because a WPF element can belong to only one
        /// items control at a time.
        /// </summary>
        private void PopulateColorPairFaceCoreCb()
        {
            foreach (KeyValuePair<string, Dictionary<string, Color>> material in _colorDictionary)
            {
                ComboBoxItem temp_cbi = new ComboBoxItem
                {
                    Content = material.Key.ToString()
                };
                FaceMaterialCb.Items.Add(temp_cbi);

                ComboBoxItem temp_cbi2 = new ComboBoxItem
                {
                    Content = material.Key.ToString()
                };
                CoreMaterialCb.Items.Add(temp_cbi2);
            }
        }

        /// <summary>
        /// Rebuilds the pair list, one row per pair in _colorPairList order, tagged with the pair
        /// name. The name button opens the pair's detail view and the X button deletes it by name.
        /// </summary>
        private void PopulateColorPairsStack()
        {
            ColorPairsStack.Children.Clear();


            int i = 1;
            foreach (ColorPairSetting temp_cps in _colorPairList)
            {

                StackPanel temp_sp = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 3), Tag = temp_cps.Name };
                CreateTextBoxInStack(i.ToString(), "Number", Brushes.White, true, temp_sp,
                    26, 26, new Thickness(0, 0, 0, 0), HorizontalAlignment.Center);

                CreateButtonInStack(temp_cps.Name, temp_cps.Name, Brushes.LightGray, temp_sp, 180, 26, "COLORPAIR", new Thickness(5, 0, 0, 0), HorizontalAlignment.Left);

                CreateButtonInStack("X", temp_cps.Name, Brushes.WhiteSmoke, temp_sp, 26, 26, "DELETE COLORPAIR", new Thickness(5, 0, 0, 0), HorizontalAlignment.Center);
				

				ColorPairsStack.Children.Add(temp_sp);

                i++;

            }

            // Filled after the list so the face and core material choices are ready before a
            // pair's detail is shown.
            PopulateColorPairFaceCoreCb();

        }
        #endregion
    }
}
