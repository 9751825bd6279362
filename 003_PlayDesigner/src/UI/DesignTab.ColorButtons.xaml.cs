/*
 * Handles clicks on the design tab's color swatches. Each color handler reads a prefix and a color
 * from the clicked button and turns the color into a name through ColorManager. It writes that
 * name into KCD_Data.ColorScheme, then recolors, recounts, warns and refreshes the structure. The
 * overloads that take an Expander also keep one selected radio button per expander, tracked in
 * _selectedButtonsPerExpander. Prefixes containing the mounds fragment are tied together when
 * switching to or from the no-turf color. The ground handler instead colors or textures the 3D
 * ground plane, and each applied prefix drops its _MissingPrefixes entry and restores its expander
 * header text.
 */
#define DEBUG

using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Color Switchboard
        #region Selection Border Management
        /// <summary>
        /// Handles a swatch click from a radio button inside the given expander. It first makes the
        /// clicked button the only selected one in that expander, then derives the prefix and color
        /// name and applies them, handling the mounds prefixes as a group. Any exception is caught
        /// and written to the debug output, and steps that ran before the failure stay applied.
        /// </summary>
        private void BtnColorChanged_Click(object sender, RoutedEventArgs e, Expander expander)
        {
            try
            {
                Control? passedButton = sender as Control;
                // Only radio buttons are handled; a click from any other control leaves the
                // selection and the color scheme untouched.
                if (passedButton is RadioButton clickedButton)
                {
                    // The header text is the key into _selectedButtonsPerExpander, so two
                    // expanders whose headers give the same text share one remembered selection.
                    string expanderHeader = expander.Header.ToString();

                    // Deselect previously selected button in this expander
                    if (_selectedButtonsPerExpander.ContainsKey(expanderHeader))
                    {
                        // The remembered button is cleared first because it may sit outside the
                        // panels that the sweep below visits.
                        RadioButton? previousButton = _selectedButtonsPerExpander[expanderHeader];
                        if (previousButton != null && previousButton != clickedButton)
                        {
                            previousButton.IsChecked = false;
                            UpdateSelectionBorder(previousButton, false);
                            previousButton.Effect = null;
                        }
                    }

                    // Check for direct WrapPanel (for most items)
                    if (expander.Content is WrapPanel directWrapPanel)
                    {
                        // This sweep unchecks every other radio button directly in the panel, so
                        // the selection stays single even for buttons never recorded in the
                        // dictionary.
                        foreach (UIElement child in directWrapPanel.Children)
                        {
                            if (child is RadioButton radioButton && radioButton != clickedButton)
                            {
                                radioButton.IsChecked = false;
                                UpdateSelectionBorder(radioButton, false);
                                radioButton.Effect = null;
                            }
                        }
                    }
                    // Check for nested WrapPanels inside StackPanel (for grass items)
                    else if (expander.Content is StackPanel stackPanel)
                    {
                        // Grouped layouts put several WrapPanels inside a StackPanel; only
                        // WrapPanels that are direct children of the StackPanel are searched, one
                        // level deep.
                        foreach (UIElement child in stackPanel.Children)
                        {
                            if (child is WrapPanel wrapPanel)
                            {
                                foreach (UIElement radioChild in wrapPanel.Children)
                                {
                                    if (radioChild is RadioButton radioButton && radioButton != clickedButton)
                                    {
                                        radioButton.IsChecked = false;
                                        UpdateSelectionBorder(radioButton, false);
                                        radioButton.Effect = null;
                                    }
                                }
                            }
                        }
                    }

                    // Select the newly clicked button
                    UpdateSelectionBorder(clickedButton, true);
                    // Effect is cleared on the chosen button as well, so only the border set by
                    // UpdateSelectionBorder marks the choice.
                    clickedButton.Effect = null;
                    // Recorded after the sweep so the next click in this expander finds this
                    // button as the previous one.
                    _selectedButtonsPerExpander[expanderHeader] = clickedButton;

                    // Get Color
                    SolidColorBrush? clickedBrush = passedButton.Background as SolidColorBrush;
                    // If Tag is neither a string nor a list of strings, the prefix stays empty and
                    // the brush stays the button background.
                    string prefix = String.Empty;
                    // Tag carries either the bare prefix, or a list whose first entry is the
                    // prefix and whose second is a hex color string; with the list, the color
                    // comes from that string instead of the background.
                    if (passedButton.Tag is string prefixString)
                        prefix = prefixString;
                    else if (passedButton.Tag is List<string> prefixStringList)
                    {
                        prefix = prefixStringList[0];
                        clickedBrush = GraphicsHelper.Converter.GetBrushFromHexString(prefixStringList[1]) as SolidColorBrush; // For G items this sets the Vibrant to the color of Standard because Vibrant inherits from TFHD - needed for INIT
                    }

                    // The name is looked up per prefix, so the same Color can map to different
                    // names for different prefixes.
                    string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, clickedBrush.Color);

                    string noturfColor = PDU.Instance.MoundsNoTurfColor;
                    string moundsPrefixFragment = PDU.Instance.MoundsPrefixFragment;
                    // Prefixes containing the mounds fragment form one group: switching any of
                    // them to or away from the no-turf color moves every mounds prefix in the
                    // scheme together.
                    if (prefix.Contains(moundsPrefixFragment))
                    {
                        // Collects every scheme prefix containing the fragment, the clicked one
                        // included, in scheme order.
                        List<string> moundsPrefixes = new List<string>();
                        foreach (ColorSetting id in KCD_Data.ColorScheme)
                        {
                            if (id.Prefix.Contains(moundsPrefixFragment))
                            {
                                moundsPrefixes.Add(id.Prefix);
                            }
                        }

                        // This flag is set when the clicked prefix currently stores the no-turf
                        // color, meaning the click moves the group away from it.
                        bool hasTurf = false;
                        foreach (ColorSetting id in KCD_Data.ColorScheme)
                        {
                            if (id.Prefix == prefix)
                            {
                                // Only entries whose prefix equals the clicked one are compared;
                                // any such entry holding the no-turf color sets the flag.
                                if (id.ColorName == noturfColor)
                                    hasTurf = true;
                            }
                        }

                        // Example: mounds prefixes A and B both hold a turf color; choosing the
                        // no-turf color on A sets both A and B to it. Choosing a turf color on A
                        // afterwards sets both again, because A's stored color is no-turf. Any
                        // other change on A touches only A.
                        if (colorName == noturfColor | hasTurf)
                        {
                            foreach (string pfx in moundsPrefixes)
                            {
                                // Each mounds prefix runs the full update sequence, so counts,
                                // warnings and the structure refresh are repeated once per prefix
                                // in the group.
                                KCD_Data.ColorScheme.UpdateScheme(pfx, colorName);
                                DesignTabFunctions.RecolorByPrefix(this, pfx, colorName);
                                // The secondary panel is shown only for prefixes that have a
                                // paired face color.
                                if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(pfx))
                                {
                                    SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), pfx, true);
                                    passedButton.Dispatcher.ToString();
                                }
                                DesignTabFunctions.UpdateColorCounts(this);
                                // While Loading is true no warning is raised; the scheme, recolor,
                                // counts and refresh still run.
                                if (!Loading)
                                {
                                    ColorWarning(this, false, true);
                                }
                                DesignTabFunctions.RefreshStructure(this, false, true);

                                // Reset text color
                                string key = ColorManager.Instance.GetColorableItemByPrefix(pfx).Name;
                                if (_MissingPrefixes.ContainsKey(key))
                                {
                                    _MissingPrefixes.Remove(key);
                                    // The expander is found by walking up the visual tree from the
                                    // button, so this also works for buttons inside nested
                                    // WrapPanels.
                                    Expander? parentExpander = FindParentExpander(passedButton);
                                    if (parentExpander != null)
                                    {
                                        // Restores the header from the missing-color highlight to
                                        // black normal-weight text.
                                        parentExpander.Foreground = Brushes.Black;
                                        parentExpander.FontWeight = FontWeights.Normal;
                                    }
                                }
                            }

                            // Runs once, after every mounds prefix has been updated, not once per
                            // prefix.
                            PopulateColorsPanel(false, true, true);
                        }
                        else
                        {
                            // Set the Colorscheme data
                            KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                            DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                            if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                            {
                                SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                                passedButton.Dispatcher.ToString();
                            }
                            DesignTabFunctions.UpdateColorCounts(this);
                            if (!Loading)
                            {
                                ColorWarning(this, false, true);
                            }
                            DesignTabFunctions.RefreshStructure(this, false, true);

                            // Reset text color
                            string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                            if (_MissingPrefixes.ContainsKey(key))
                            {
                                _MissingPrefixes.Remove(key);
                                Expander? parentExpander = FindParentExpander(passedButton);
                                if (parentExpander != null)
                                {
                                    parentExpander.Foreground = Brushes.Black;
                                    parentExpander.FontWeight = FontWeights.Normal;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Set the Colorscheme data
                        KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                        DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                        if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                        {
                            SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                            passedButton.Dispatcher.ToString();
                        }
                        DesignTabFunctions.UpdateColorCounts(this);
                        if (!Loading)
                        {
                            ColorWarning(this, false, true);
                        }
                        DesignTabFunctions.RefreshStructure(this, false, true);

                        // Reset text color
                        string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                        if (_MissingPrefixes.ContainsKey(key))
                        {
                            _MissingPrefixes.Remove(key);
                            Expander? parentExpander = FindParentExpander(passedButton);
                            if (parentExpander != null)
                            {
                                parentExpander.Foreground = Brushes.Black;
                                parentExpander.FontWeight = FontWeights.Normal;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the selection changes and scheme updates made before
                // the failure are not undone.
                Debug.WriteLine("Error in BtnColorChanged_Click: " + ex.Message);
            }
        }
        /// <summary>
        /// Walks up from child through visual parents and returns the first Expander, which may be
        /// child itself; returns null when the top of the tree is reached without one.
        /// </summary>
        private Expander? FindParentExpander(DependencyObject child)
        {
            while (child != null && !(child is Expander))
                child = VisualTreeHelper.GetParent(child);
            return child as Expander;
        }
        /// <summary>
        /// Sparkly swatch click inside an expander. Selection handling matches
        /// BtnColorChanged_Click, but the Tag must be a list holding the prefix and a hex color,
        /// and no mounds grouping applies. Any other Tag leaves everything unchanged, and
        /// exceptions end the handler without logging.
        /// </summary>
        private void BtnSparklyColorChanged_Click(object sender, RoutedEventArgs e, Expander expander)
        {
            Control passedButton;
            List<string> prefixes = default;

            try
            {
                passedButton = sender as Control;
                // The assignment inside the condition both tests and captures the list; a string
                // Tag or any other non-list Tag stops the handler here.
                if (passedButton != null && passedButton.Tag != null && (prefixes = passedButton.Tag as List<string>) != null)
                {
                    // The header text is the same dictionary key used by the plain color handler,
                    // so both handlers share one selection per expander.
                    string expanderHeader = expander.Header.ToString();

                    // Deselect previously selected button in this expander
                    if (_selectedButtonsPerExpander.ContainsKey(expanderHeader))
                    {
                        RadioButton? previousButton = _selectedButtonsPerExpander[expanderHeader];
                        if (previousButton != null && previousButton != passedButton)
                        {
                            previousButton.IsChecked = false;
                            UpdateSelectionBorder(previousButton, false);
                            previousButton.Effect = null;
                        }
                    }

                    // Check for direct WrapPanel (for most items)
                    if (expander.Content is WrapPanel directWrapPanel)
                    {
                        // Sweeps the direct WrapPanel and unchecks every other radio button in it,
                        // keeping one selection in the expander.
                        foreach (UIElement child in directWrapPanel.Children)
                        {
                            if (child is RadioButton radioButton && radioButton != passedButton)
                            {
                                radioButton.IsChecked = false;
                                UpdateSelectionBorder(radioButton, false);
                                radioButton.Effect = null;
                            }
                        }
                    }
                    // Check for nested WrapPanels inside StackPanel (for grass items)
                    else if (expander.Content is StackPanel stackPanel)
                    {
                        // Only WrapPanels that are direct children of the StackPanel are searched.
                        foreach (UIElement child in stackPanel.Children)
                        {
                            if (child is WrapPanel wrapPanel)
                            {
                                foreach (UIElement radioChild in wrapPanel.Children)
                                {
                                    if (radioChild is RadioButton radioButton && radioButton != passedButton)
                                    {
                                        radioButton.IsChecked = false;
                                        UpdateSelectionBorder(radioButton, false);
                                        radioButton.Effect = null;
                                    }
                                }
                            }
                        }
                    }

                    // Select the newly clicked button
                    UpdateSelectionBorder(passedButton as RadioButton, true);
                    passedButton.Effect = null;
                    // The cast gives null when the sender is not a RadioButton; the entry then
                    // holds null, which the previous-button check skips on the next click.
                    _selectedButtonsPerExpander[expanderHeader] = passedButton as RadioButton;

                    string prefix = prefixes[0];
                    // The color comes only from the second list entry; the button background is
                    // not read.
                    SolidColorBrush? clickedBrush = GraphicsHelper.Converter.GetBrushFromHexString(prefixes[1]) as SolidColorBrush; // For G items this sets the Vibrant to the color of Standard because Vibrant inherits from TFHD - needed for INIT
                    
                    // The name lookup uses the prefix from the first list entry, so the same hex
                    // value can name different colors for different prefixes.
                    string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, clickedBrush.Color);

                    // Set the Colorscheme data
                    KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                    DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                    // The secondary panel is shown only when the prefix has a paired face color.
                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                    {
                        SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                        passedButton.Dispatcher.ToString();
                    }
                    DesignTabFunctions.UpdateColorCounts(this);
                    // No warning is raised while Loading is true.
                    if (!Loading)
                    {
                        ColorWarning(this, false, true);
                    }
                    DesignTabFunctions.RefreshStructure(this, false, true);

                    // Reset text color
                    string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                    // Clearing the key marks the item as colored; the highlight is then removed
                    // from the expander passed in, with no tree walk.
                    if (_MissingPrefixes.ContainsKey(key))
                    {
                        _MissingPrefixes.Remove(key);
                        // The highlight is cleared on the expander that holds the button.
                        Expander expnd = expander;
                        expnd.Foreground = Brushes.Black;
                        expnd.FontWeight = FontWeights.Normal;
                    }
                }
            }
            catch (Exception ex) { }
        }
        #endregion

        /// <summary>
        /// Swatch click without an expander argument. It applies the color the same way as the
        /// expander overload, including the mounds grouping, but changes no selection state.
        /// Exceptions end the handler without logging, leaving any steps already run in place.
        /// </summary>
        private void BtnColorChanged_Click(object sender, RoutedEventArgs e)
        {
            // WARNING: Most items using square buttons need an expander argument in the click event to facilitate radio button color change managment

            try
            {
                // sender must be a Control with a SolidColorBrush background or a list Tag;
                // otherwise a null dereference below ends the handler through the catch.
                Control passedButton = sender as Control;
                SolidColorBrush clickedBrush = passedButton.Background as SolidColorBrush;

                string prefix = string.Empty;

                // Same Tag rule as the expander overload: a string is the prefix; a list gives the
                // prefix and a hex color that replaces the background color.
                if (passedButton.Tag is string prefixString)
                    prefix = prefixString;
                else if (passedButton.Tag is List<string> prefixStringList)
                {
                    prefix = prefixStringList[0];
                    clickedBrush = GraphicsHelper.Converter.GetBrushFromHexString(prefixStringList[1]) as SolidColorBrush; // For G items this sets the Vibrant to the color of Standard because Vibrant inherits from TFHD - needed for INIT
                }

                string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, clickedBrush.Color);

                string noturfColor = PDU.Instance.MoundsNoTurfColor;
                string moundsPrefixFragment = PDU.Instance.MoundsPrefixFragment;
                // Mounds prefixes are grouped exactly as in the expander overload: the chosen
                // no-turf color, or a clicked prefix that currently stores it, applies the name to
                // every mounds prefix.
                if (prefix.Contains(moundsPrefixFragment))
                {
                    List<string> moundsPrefixes = new List<string>();
                    foreach (ColorSetting id in KCD_Data.ColorScheme)
                    {
                        if (id.Prefix.Contains(moundsPrefixFragment))
                        {
                            moundsPrefixes.Add(id.Prefix);
                        }
                    }

                    bool hasTurf = false;
                    // Only entries whose prefix equals the clicked one are checked for the stored
                    // no-turf color.
                    foreach (ColorSetting id in KCD_Data.ColorScheme)
                    {
                        if (id.Prefix == prefix)
                        {
                            if (id.ColorName == noturfColor)
                                hasTurf = true;
                        }
                    }

                    if (colorName == noturfColor | hasTurf)
                    {
                        foreach (string pfx in moundsPrefixes)
                        {
                            // Each mounds prefix runs the whole update sequence, so counts,
                            // warning and refresh repeat per prefix.
                            KCD_Data.ColorScheme.UpdateScheme(pfx, colorName);
                            DesignTabFunctions.RecolorByPrefix(this, pfx, colorName);
                            if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(pfx))
                            {
                                SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), pfx, true);
                                passedButton.Dispatcher.ToString();
                            }
                            DesignTabFunctions.UpdateColorCounts(this);
                            if (!Loading)
                            {
                                ColorWarning(this, false, true);
                            }
                            DesignTabFunctions.RefreshStructure(this, false, true);

                            // Reset text color
                            string key = ColorManager.Instance.GetColorableItemByPrefix(pfx).Name;
                            if (_MissingPrefixes.ContainsKey(key))
                            {
                                _MissingPrefixes.Remove(key);
                                // The expander is reached through logical parents, so the button
                                // must sit directly in a WrapPanel that is the Expander's content;
                                // otherwise the throw skips the remaining mounds prefixes and
                                // PopulateColorsPanel.
                                WrapPanel wp = passedButton.Parent as WrapPanel;
                                Expander expnd = wp.Parent as Expander;
                                expnd.Foreground = Brushes.Black;
                                expnd.FontWeight = FontWeights.Normal;
                            }

                        }

                        // Runs once after the whole mounds group has been updated.
                        PopulateColorsPanel(false, true, true);
                    }
                    else
                    {
                        // Set the Colorscheme data
                        KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                        DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                        if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                        {
                            SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                            passedButton.Dispatcher.ToString();
                        }
                        DesignTabFunctions.UpdateColorCounts(this);
                        if (!Loading)
                        {
                            ColorWarning(this, false, true);
                        }
                        DesignTabFunctions.RefreshStructure(this, false, true);

                        // Reset text color
                        string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                        if (_MissingPrefixes.ContainsKey(key))
                        {
                            _MissingPrefixes.Remove(key);
                            // Same parent rule: the button's WrapPanel must be held directly by an
                            // Expander.
                            WrapPanel wp = passedButton.Parent as WrapPanel;
                            Expander expnd = wp.Parent as Expander;
                            expnd.Foreground = Brushes.Black;
                            expnd.FontWeight = FontWeights.Normal;
                        }
                    }
                }
                else
                {
                    // Set the Colorscheme data
                    KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                    DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                    {
                        SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                        passedButton.Dispatcher.ToString();
                    }
                    DesignTabFunctions.UpdateColorCounts(this);
                    if (!Loading)
                    {
                        ColorWarning(this, false, true);
                    }
                    DesignTabFunctions.RefreshStructure(this, false, true);

                    // Reset text color
                    string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                    if (_MissingPrefixes.ContainsKey(key))
                    {
                        _MissingPrefixes.Remove(key);
                        // Same parent rule: the button's WrapPanel must be held directly by an
                        // Expander.
                        WrapPanel wp = passedButton.Parent as WrapPanel;
                        Expander expnd = wp.Parent as Expander;
                        expnd.Foreground = Brushes.Black;
                        expnd.FontWeight = FontWeights.Normal;
                    }
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Ground swatch click, acting only when Tag is the string GROUND_. A solid brush colors
        /// the ground plane; an image brush textures it from an images folder chosen by user type
        /// and library. No catch surrounds it, so sender must be a Control.
        /// </summary>
        private void BtnGroundColorChanged_Click(object sender, RoutedEventArgs e)
        {
            Control passedButton = sender as Control;
            // The upper-case comparison makes the tag match regardless of letter case, so ground_
            // also passes.
            if (passedButton.Tag is string groundTag && groundTag.ToUpper() == "GROUND_")
            {
                SolidColorBrush clickedBrush = passedButton.Background as SolidColorBrush;

                // Background is either a SolidColorBrush or an ImageBrush, so at most one of the
                // two blocks below runs.
                if (clickedBrush != null)
                {
                    Color clickedColor = clickedBrush.Color;

                    // Apply the color to the ground plane (which internally creates a color layer)
                    _groundColor = clickedColor;
                    // The name is looked up under the fixed GroundColor_ prefix, separate from any
                    // scheme prefix.
                    _groundColorName = ColorManager.Instance.GetColorNameFromColor("GroundColor_", clickedColor);

                    _quavivanViewport3D.ColorGroundPlane(clickedColor);
                    DesignTabFunctions.UpdateGroundColorElements(this);
                }

                ImageBrush clickedTexture = passedButton.Background as ImageBrush;

                if (clickedTexture != null)
                {
                    // For textures the name comes from the brush, and _groundColor is set to a
                    // fixed RGB value instead of a color read from the swatch.
                    _groundColorName = ColorManager.Instance.GetGroundTextureNameFromBrush(passedButton.Background as ImageBrush);
                    _groundColor = System.Windows.Media.Color.FromRgb(0, 0, 1);
                    // Only the file name of the image source is kept; its folder is replaced by
                    // the server path chosen below.
                    string textureFileExact = Path.GetFileName(clickedTexture.ImageSource.ToString());
                    // Default folder is under Rep_ServerPath; with library AUTO, administrators
                    // use Dev_ServerPath, and internal or sold users use Internal_ServerPath, all
                    // compared in upper case. Example: UserType administrator with UserLibrary
                    // auto selects Dev_ServerPath.
                    string texturePath = PDU.Instance.Rep_ServerPath + @"IMAGES\";
                    if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        texturePath = PDU.Instance.Dev_ServerPath + @"IMAGES\";
                    }
                    else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                    {
                        texturePath = PDU.Instance.Internal_ServerPath + @"IMAGES\";
                    }
                    // The texture is applied before UpdateGroundColorElements, matching the color
                    // path.
                    _quavivanViewport3D.TextureGroundPlane(texturePath, textureFileExact);

                    DesignTabFunctions.UpdateGroundColorElements(this);
                }
            }

        }
        /// <summary>
        /// Sparkly swatch click without an expander argument. It applies the prefix and hex color
        /// from a list Tag like the expander overload but changes no selection state. Any other Tag
        /// leaves everything unchanged, and exceptions end the handler without logging.
        /// </summary>
        private void BtnSparklyColorChanged_Click(object sender, RoutedEventArgs e)
        {
            Control? passedButton;
            List<string> prefixes = default;

            try
            {
                passedButton = sender as Control;
                if (passedButton != null && passedButton.Tag != null && (prefixes = passedButton.Tag as List<string>) != null)
                {
                    string prefix = prefixes[0];
                    // The color comes only from the second list entry; the button background is
                    // not read.
                    SolidColorBrush? clickedBrush = GraphicsHelper.Converter.GetBrushFromHexString(prefixes[1]) as SolidColorBrush; // For G items this sets the Vibrant to the color of Standard because Vibrant inherits from TFHD - needed for INIT
                    string colorName = ColorManager.Instance.GetColorNameFromColor(prefix, clickedBrush.Color);

                    // Set the Colorscheme data
                    KCD_Data.ColorScheme.UpdateScheme(prefix, colorName);
                    DesignTabFunctions.RecolorByPrefix(this, prefix, colorName);
                    // The secondary panel is shown only when the prefix has a paired face color.
                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(prefix))
                    {
                        SetSecondaryPanelColorVisibility(passedButton, nameof(ActiveColorsPanel), prefix, true);
                        passedButton.Dispatcher.ToString();
                    }
                    DesignTabFunctions.UpdateColorCounts(this);
                    // No warning is raised while Loading is true; the other updates still run.
                    if (!Loading)
                    {
                        ColorWarning(this, false, true);
                    }
                    DesignTabFunctions.RefreshStructure(this, false, true);

                    // Reset text color
                    string key = ColorManager.Instance.GetColorableItemByPrefix(prefix).Name;
                    if (_MissingPrefixes.ContainsKey(key))
                    {
                        _MissingPrefixes.Remove(key);
                        // The expander is reached through logical parents, so the button must sit
                        // directly in a WrapPanel that is the Expander's content; otherwise the
                        // highlight stays and the catch ends the handler.
                        WrapPanel wp = passedButton.Parent as WrapPanel;
                        Expander expnd = wp.Parent as Expander;
                        expnd.Foreground = Brushes.Black;
                        expnd.FontWeight = FontWeights.Normal;
                    }
                }
            }
            catch (Exception ex) { }
        }
        #endregion Color Switchboard
    }
}
