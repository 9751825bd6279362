/*
 * Builds and fills the color-selection panels of the design tab. GenerateExpanderForPrefix1 turns
 * one colorable item into an expander of color swatch radio buttons. It uses a texture image
 * instead of a flat color when the material's texture list names a file that exists, and
 * UpdatePathByCredential may switch that file's folder by user type and library.
 * PopulateColorsPanel walks a set of expanders, marks items whose stored colors cannot be
 * resolved, checks the buttons that match the loaded or default scheme, places the expanders in
 * ColorsPanel or ActiveColorsPanel, and then recolors all posts. It shares _MissingPrefixes,
 * _PopulateColorsExecuted, KCD_Data and the ColorManager singleton with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;

using GraphicsHelper;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Color Methods

        /// <summary>
        /// This method generates an expander control for each ColorableItem (prefix) in the expander
        /// header.
        /// </summary>
        /// <param name="prefix">String. Name of the ColorableItem.</param>
        /// <returns></returns>
        private Expander GenerateExpanderForPrefix1(string prefix)
        {
            Expander expander = new Expander();
            expander.Style = FindResource("CustomExpanderStyle") as Style;
            expander.BorderThickness = new Thickness(0);
            expander.Margin = new Thickness(2, 1, 0, 2);
            // The three server paths are gathered once so each texture lookup below can choose
            // among the rep, internal and dev folders.
            PathRecord paths = new PathRecord()
            {
                RepPath = Data_Structures.PDU.Instance.Rep_ServerPath,
                InternalPath = Data_Structures.PDU.Instance.Internal_ServerPath,
                DevPath = Data_Structures.PDU.Instance.Dev_ServerPath
            };
            ColorableItem colorable = ColorManager.Instance.GetColorableItemByPrefix(prefix);
            // A null item, a name containing BERM COLOR in any letter case, or a material missing
            // from MaterialColorDictionary makes the method return null, so callers must handle a
            // null result.
            if (colorable != null)
            {
                //Exclude BERM COLOR and materials that are not active
                if (!colorable.Name.ToUpper().Contains("BERM COLOR") && ColorManager.Instance.MaterialColorDictionary.ContainsKey(colorable.Material))
                {
                    // The header shows the item's Name, and the Tag set after the loop keeps the
                    // whole ColorableItem, so code holding the expander can get back to the item.
                    expander = new Expander() { Header = colorable.Name };
                    expander.Style = FindResource("CustomExpanderStyle") as Style;
                    expander.BorderThickness = new Thickness(0);
                    expander.Margin = new Thickness(2, 1, 0, 2);
                    WrapPanel wrapPanel = new WrapPanel { };
                    // Any exception while building the swatches ends the loop and shows a message
                    // naming the material and prefix; buttons added before the error stay, and the
                    // expander is still returned.
                    try // Added for handling no more than 8 faces allowed for ColorPairName
                    {
                        foreach (var color in ColorManager.Instance.MaterialColorDictionary[colorable.Material])
                        {
                            // A prefix that belongs to a color pair gets only the colors that
                            // FilteredFaceColorList accepts for it; any other prefix gets every
                            // color of its material.
                            if (!ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorable.Prefix)
                                || ColorManager.Instance.ColorPairNameFromList.FilteredFaceColorList(colorable.Prefix, color.Key))
                            {
                                // Each button shows the flat color, names it in the tooltip and
                                // carries the item prefix as a plain string Tag.
                                RadioButton rb = new RadioButton
                                {
                                    Width = 25,
                                    Height = 25,
                                    ToolTip = color.Key,
                                    Tag = colorable.Prefix,
                                    Background = new SolidColorBrush(color.Value.Value)
                                };

                                //Check the TextureColorList for a texture value before going the Value
                                //the path for the texture is also different.
                                if (ColorManager.Instance.TextureColorLists.ContainsKey(colorable.Material)) //Is there a texture for this material?
                                {
                                    // A texture is used only when the material has a texture list,
                                    // that list has this color name, and the entry is neither N/A
                                    // nor null.
                                    if (ColorManager.Instance.TextureColorLists[colorable.Material].ContainsKey(color.Key)) //Is there a shade? if so -> texture exists
                                    {
                                        if (ColorManager.Instance.TextureColorLists[colorable.Material][color.Key] != "N/A") //Is the texture available?
                                        {
                                            string textureName = ColorManager.Instance.TextureColorLists[colorable.Material][color.Key];
                                            if (textureName != null)
                                            {
                                                string rep = paths.RepPath;
                                                string exeFolder = $"IMAGES\\{textureName}";

                                                // The parts are joined with no separator, so RepPath
                                                // must end in a backslash; for example R\ and
                                                // texture T.png give R\IMAGES\T.png.
                                                string imagefile = $"{rep}{exeFolder}";

                                                var credentialPaths = UpdatePathByCredential(paths, textureName);
                                                // A non-empty rep from UpdatePathByCredential
                                                // replaces all three values; an empty one leaves the
                                                // rep path in place.
                                                if (credentialPaths.rep != string.Empty) (rep, exeFolder, imagefile) = credentialPaths;

                                                // When the file does not exist the button keeps its
                                                // flat color and its plain string Tag.
                                                if (File.Exists(imagefile))
                                                {
                                                    var bitmap = new BitmapImage(new Uri(imagefile, UriKind.Absolute));

                                                    Brush textureBrush = new ImageBrush(bitmap);
                                                    rb.Background = textureBrush;
                                                    // The image brush hides the flat color, so Tag
                                                    // becomes a list of the prefix and the color's
                                                    // string form; PopulateColorsPanel reads index 0 as
                                                    // the prefix and turns index 1 back into a brush
                                                    // with GetBrushFromHexString.
                                                    rb.Tag = new List<string> { rb.Tag.ToString(), ColorManager.Instance.MaterialColorDictionary[colorable.Material][color.Key].Value.ToString() };
                                                }
                                            }
                                        }
                                    }
                                }
                                rb.Click += BtnColorChanged_Click;
                                SolidColorBrush b = rb.Background as SolidColorBrush;
                                string prefix_color = string.Empty;
                                if (rb.Tag is string) prefix_color = rb.Tag as string;
                                else if (rb.Tag is List<string>)
                                {
                                    prefix_color = (rb.Tag as List<string>)[0];
                                    b = Converter.GetBrushFromHexString((rb.Tag as List<string>)[1]) as SolidColorBrush;
                                }
                                wrapPanel.Children.Add(rb);
                            }
                        }
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show($"The ColorData file contains errors.\nPlease check the {colorable.Material} / {colorable.Prefix} material.", "ColorData Error");
                    }
                    expander.Content = wrapPanel;
                    //Tag holds the Colorable item
                    expander.Tag = colorable;
                    return expander;
                }
            }
            return null;
        }

        (string rep, string exeFolder, string imagefile) UpdatePathByCredential(PathRecord paths, string colortexture)
        {
            // All three values stay empty unless the user library is AUTO, and the caller treats
            // an empty rep as "keep the rep path".
            string rep = string.Empty;
            string exeFolder = string.Empty;
            string imagefile = string.Empty;

            // Both values are upper-cased before comparing; for example UserType Sold with library
            // auto gives InternalPath plus IMAGES\ plus the texture, while Administrator with auto
            // gives DevPath instead.
            if ((Data_Structures.PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR") &&
                (Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO"))
            {
                rep = paths.DevPath;
                exeFolder = $"IMAGES\\{colortexture}";
                imagefile = $"{rep}{exeFolder}";
            }
            else if (((Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL") ||
                      (Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD")) &&
                     (Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO"))
            {
                rep = paths.InternalPath;
                exeFolder = $"IMAGES\\{colortexture}";
                imagefile = $"{rep}{exeFolder}";
            }
            return (rep, exeFolder, imagefile);
        }

        /*
         *  PopulateColorsPanel combines the color codes of loaded model files with the current color scheme 
            standards. A stored color code that is not known for its material is taken from the base color scheme 
            when one exists; otherwise the colorable item is shown in bold red and recorded in _MissingPrefixes. 
            Afterwards all posts are recolored.
        */
        public void PopulateColorsPanel(bool LoadingKCDFile, bool DoNotPopulateAllColors, bool generateColorButtons)
        {
            // Collects settings whose empty stored color was resolved from the base scheme, so the
            // button pass below can write them onto the scheme it compares against; it lives for
            // one call only.
            ColorScheme BaseColorSchemeColorsAdded = new ColorScheme();
            // The body runs on the first full populate and on every active-only call; once a full
            // populate has finished and set _PopulateColorsExecuted, later full calls skip
            // straight to recoloring the posts.
            if ((!_PopulateColorsExecuted) | DoNotPopulateAllColors)
            {
                // Only ActiveColorsPanel is cleared here; ColorsPanel is not, so the flag is what
                // keeps later full calls from adding a second set of expanders.
                ActiveColorsPanel.Children.Clear();
                //Dictionary for HDPE RadioButtons
                Dictionary<string, RadioButton> HDPE_RadioButtonDictionary = new Dictionary<string, RadioButton>();
                // Active-only calls take the active expanders, and full calls take the complete
                // set.
                if (DoNotPopulateAllColors) { UserSelectedColorExpanders = GetActiveColorExpanders(true); }
                else UserSelectedColorExpanders = GetColorExpanders(false);

                if (generateColorButtons)
                {
                    foreach (var expander in UserSelectedColorExpanders)
                    {
                        // Invoke is synchronous and waits for the delegate, which runs at
                        // ContextIdle priority, so each expander is processed and added, and
                        // HDPE_RadioButtonDictionary is filled, before the code after this loop
                        // reads it.
                        Dispatcher.Invoke(() => {
                            // Any exception in the lookups or the button pass is swallowed, and
                            // the expander is still added to its panel below with whatever buttons
                            // were checked before the failure.
                            try
                            {
                                //Get Expander name = ColorableItem prefix .Name
                                string expanderName = expander.Header.ToString();
                                string colorMaterial = string.Empty, colorscheme = string.Empty, prefix = string.Empty;
                                // First need to check if the colorable item is in the Missing Color Prefixes dictionary
                                // and if we do not have an applicable color scheme (finds the name of any missing
                                // colorable items we do not recognize)
                                if (_MissingPrefixes.ContainsKey(expanderName) && (KCD_Data.BaseColorScheme == string.Empty || KCD_Data.BaseColorScheme == "None"))
                                {
                                    expander.Foreground = Brushes.Red;
                                    expander.FontWeight = FontWeights.Bold;
                                }
                                //Determine if the colorableItem already has a color assigned
                                if (KCD_Data.ColorScheme.Count > 0)
                                {
                                    // Only the first setting whose Name equals the expander header
                                    // is used; when none matches, the material, color name and
                                    // prefix all stay empty.
                                    var settings = KCD_Data.ColorScheme.Where(item => item.Name == expander.Header.ToString());
                                    colorMaterial = (settings.Count() > 0) ? settings.First().Material : string.Empty;
                                    colorscheme = (settings.Count() > 0) ? settings.First().ColorName : string.Empty;
                                    prefix = (settings.Count() > 0) ? settings.First().Prefix : string.Empty;
                                    Dictionary<string, MaterialColor> ColorNames = null;
                                    // ColorNames stays null when the material is empty or unknown,
                                    // and that skips the unknown-color check below.
                                    if (colorMaterial != string.Empty && ColorManager.Instance.MaterialColorDictionary.ContainsKey(colorMaterial))
                                        ColorNames = ColorManager.Instance.GetColorDictionaryForMaterial(colorMaterial);
                                    // When the stored color name is not known for the material, an empty color name is
                                    // taken from the base color scheme if one is set; otherwise the item is marked as missing.

                                    if ((ColorNames != null) && !ColorNames.ContainsKey(colorscheme)) //Is the stored color unknown for this material?
                                    {
                                        // Example: a stored setting with an empty ColorName and
                                        // base scheme B takes the ColorName of the first entry in
                                        // B with the same prefix; if B has no such prefix,
                                        // colorscheme stays empty and the check further down marks
                                        // the item missing.
                                        if ((colorscheme == string.Empty) && (KCD_Data.BaseColorScheme != string.Empty) && (KCD_Data.BaseColorScheme != "None"))
                                        {
                                            // A BaseColorScheme name that is not a key of
                                            // ColorSchemeDictionary throws here, and the
                                            // surrounding catch swallows it.
                                            ColorScheme c_scheme = ColorManager.Instance.ColorSchemeDictionary[KCD_Data.BaseColorScheme];
                                            ColorSetting item = new ColorSetting
                                            {
                                                Prefix = prefix,
                                                Material = colorMaterial,
                                                ColorName = colorscheme,
                                            };
                                            // The recorded item carries the color name as it is at
                                            // this point, before the base scheme loop below
                                            // changes colorscheme.
                                            BaseColorSchemeColorsAdded.Add(item);

                                            foreach (ColorSetting setting in c_scheme)
                                            {
                                                if (setting.Prefix == prefix)
                                                {
                                                    colorscheme = setting.ColorName;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A non-empty stored name that the material does not
                                            // know, or any unknown name when no base scheme is
                                            // set, marks the item missing; its header is added to
                                            // _MissingPrefixes only once, mapped to its prefix.
                                            expander.Foreground = Brushes.Red;
                                            expander.FontWeight = FontWeights.Bold;
                                            string expandername = expander.Header.ToString();
                                            if (!_MissingPrefixes.ContainsKey(expandername)) _MissingPrefixes.Add(expandername, prefix);
                                        }
                                    }
                                    // This catches settings still without a color after the
                                    // fallback, including an empty stored name for a material that
                                    // has no color dictionary.
                                    if (settings.Count() != 0 && colorscheme == string.Empty)
                                    {
                                        expander.Foreground = Brushes.Red;
                                        expander.FontWeight = FontWeights.Bold;
                                        string expandername = expander.Header.ToString();
                                        if (!_MissingPrefixes.ContainsKey(expandername)) _MissingPrefixes.Add(expandername, prefix);
                                    }
                                }
                                // Content must be a WrapPanel; any other content leaves content
                                // null, and the loop then throws into the catch above.
                                WrapPanel content = expander.Content as WrapPanel;

                                // Resets the RadioButton selection checkmark associated with each colorable item.
                                // Set's the color to the RadioButton hosting the shared color Tag (Face Prefix) in the ColorPairList from the ColorManager.
                                // Ensures that the HDPE (transparent/opaque panel_2x) part colors match their panel_x2 counterpart.

                                foreach (UIElement element in content.Children)
                                {
                                    RadioButton rb = element as RadioButton;

                                    if (rb != null)
                                    {
                                        rb.Click += BtnColorChanged_Click;

                                        // Texture buttons have an ImageBrush background, so their
                                        // prefix and color come from the Tag list; flat buttons
                                        // use their SolidColorBrush and their string Tag.
                                        SolidColorBrush myBrush = rb.Background as SolidColorBrush;
                                        string prefix_color = string.Empty;
                                        if (rb.Tag is string) prefix_color = rb.Tag as string;
                                        else if (rb.Tag is List<string>)
                                        {
                                            prefix_color = (rb.Tag as List<string>)[0];
                                            myBrush = Converter.GetBrushFromHexString((rb.Tag as List<string>)[1]) as SolidColorBrush;
                                        }
                                        // name is the color name this swatch stands for under its
                                        // prefix, and both matches below compare against it.
                                        string name = ColorManager.Instance.GetColorNameFromColor(prefix_color, myBrush.Color);
                                        ColorScheme scheme;

                                        // Loading a file or refreshing active colors compares
                                        // against the file's scheme, while any other full populate
                                        // compares against the default scheme; the writes below go
                                        // to the object that Clone returns.
                                        if (LoadingKCDFile || DoNotPopulateAllColors)
                                        {
                                            scheme = KCD_Data.ColorScheme.Clone() as ColorScheme;
                                            if (LoadingKCDFile) scheme.Name = "KCD"; //added since file load can have null name otherwise
                                        }
                                        else
                                        {
                                            scheme = ColorManager.Instance.DefaultColorScheme.Clone() as ColorScheme;

                                        }
                                        // An empty result means the chosen scheme has no color for
                                        // this button's prefix.
                                        string colorName = scheme.GetColorFromPrefix(prefix_color);
                                        // When the scheme lacks the prefix but the file stored a
                                        // color, the stored name decides which button is checked.
                                        if (colorName == string.Empty && colorscheme != string.Empty)
                                        {
                                            if (BaseColorSchemeColorsAdded.Count > 0)
                                            {
                                                // Each recorded item's color name is written onto
                                                // the scheme entries that share its prefix, and this
                                                // repeats for every button that reaches this branch.
                                                foreach (ColorSetting color_v1 in BaseColorSchemeColorsAdded)
                                                {
                                                    foreach (ColorSetting color_v2 in scheme)
                                                    {
                                                        if (color_v2.Prefix == color_v1.Prefix)
                                                        {
                                                            color_v2.ColorName = color_v1.ColorName;
                                                        }
                                                    }
                                                }
                                            }
                                            //Check the RadioButton whose color matches the stored color name.
                                            if (colorscheme == name)
                                            {
                                                // ColorChanged is called with the button and a null
                                                // second argument to apply the checked color.
                                                rb.IsChecked = true; ColorChanged(rb, null);
                                                //Determine whether this the RadioButton has the HDPE shared color tag (Face Prefix).
                                                //Set the color in the HDPE_RadioButtonDictionary if true.
                                                string key = rb.Tag.ToString();
                                                // For texture buttons the face prefix is the first
                                                // Tag element; only the first checked button per
                                                // face prefix is kept in the dictionary.
                                                if (rb.Tag is List<string>)
                                                {
                                                    key = (rb.Tag as List<string>)[0];
                                                }
                                                if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(key))
                                                {
                                                    if (!HDPE_RadioButtonDictionary.ContainsKey(key))
                                                        HDPE_RadioButtonDictionary.Add(key, rb);
                                                }
                                            }
                                        }
                                        else if (scheme.GetColorFromPrefix(prefix_color) == name) //Does the color name match the selected tool scheme name?
                                        {
                                            rb.IsChecked = true; ColorChanged(rb, null); // Updates the color code for the selected tool color scheme.
                                            string key = rb.Tag.ToString();
                                            if (rb.Tag is List<string>)
                                            {
                                                key = (rb.Tag as List<string>)[0];
                                            }
                                            if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(key))
                                            {
                                                if (!HDPE_RadioButtonDictionary.ContainsKey(key))
                                                    HDPE_RadioButtonDictionary.Add(key, rb);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }

                            // Active-only calls fill ActiveColorsPanel, which was cleared above,
                            // and full calls append to ColorsPanel.
                            if (DoNotPopulateAllColors)
                            {
                                ActiveColorsPanel.Children.Add(expander);
                            }
                            else
                            {
                                ColorsPanel.Children.Add(expander);
                            }
                        }, DispatcherPriority.ContextIdle);
                    }
                }
                try
                {
                    // Each face prefix that ended up with a checked button passes that button to
                    // SetSecondaryPanelColorVisibility, targeting ActiveColorsPanel.
                    foreach (KeyValuePair<string, RadioButton> kvp in HDPE_RadioButtonDictionary)
                    {
                        SetSecondaryPanelColorVisibility(kvp.Value, "ActiveColorsPanel", kvp.Key, false);
                    }

                    // Ground colors are added only on full populates.
                    if (!DoNotPopulateAllColors)
                    {
                        PathRecord paths1 = new PathRecord()
                        {
                            RepPath = Data_Structures.PDU.Instance.Rep_ServerPath,
                            InternalPath = Data_Structures.PDU.Instance.Internal_ServerPath,
                            DevPath = Data_Structures.PDU.Instance.Dev_ServerPath
                        };
                        Expander grounds = ColorManager.Instance.GetGroundColorExpander(paths1, Data_Structures.PDU.Instance.UserType, false);
                        // Ground color buttons get their own click handler.
                        foreach (UIElement element in (grounds.Content as WrapPanel).Children)
                        {
                            RadioButton rb = element as RadioButton;
                            if (rb != null)
                            {
                                rb.Click += BtnGroundColorChanged_Click;
                            }
                        }
                        ColorsPanel.Children.Add(grounds);
                        // The flag is set last, so an exception earlier in this block leaves it
                        // false and the next full call runs the body again.
                        _PopulateColorsExecuted = true;
                    }
                }
                catch (Exception ex)
                {
                    // Failures here are only written to the console, and the method goes on to
                    // trim the panel and recolor the posts.
                    Console.WriteLine($"PopulateColorsPanel: {ex.Message}");
                }

                // Children beyond the number of selected expanders are removed; for example, 5
                // children and 3 expanders remove 2 starting at index 3.
                if (ActiveColorsPanel.Children.Count > UserSelectedColorExpanders.Count)
                {
                    ActiveColorsPanel.Children.RemoveRange(UserSelectedColorExpanders.Count, ActiveColorsPanel.Children.Count - UserSelectedColorExpanders.Count);
                }
            }
            // This runs on every call, including calls that skip the body because a full populate
            // has already happened.
            DesignTabFunctions.RecolorAllPosts(this);
        }
        #endregion
    }
}
