using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// Holds the colour data of ColorData.xml: material palettes, colour groups, material prefixes
    /// (colourable items), colour pairs and colour schemes, plus the custom schemes of
    /// CustomColorSchemes.xml. The layout is the one ColorDataTool copies out of its tabs; a Color
    /// element may also carry FullName, Category and Texture attributes, and an AXColors section
    /// maps AX colour IDs to "#hex" or "#hex,#hex" text.
    /// </summary>
    public class ColorManager
    {
        #region Singleton
        private static readonly ColorManager _Instance = new ColorManager();
        public static ColorManager Instance { get { return _Instance; } }
        private ColorManager()
        {
        }
        #endregion

        #region Getters / Setters
        /// <summary>
        /// Material name, then colour name, to the colour (MaterialColors section).
        /// </summary>
        public Dictionary<string, Dictionary<string, Color>> MaterialColorLists { get; } = new Dictionary<string, Dictionary<string, Color>>();

        /// <summary>
        /// Material name, then colour name, to the colour with its full name and category.
        /// </summary>
        public Dictionary<string, Dictionary<string, MaterialColor>> MaterialColorDictionary { get; } = new Dictionary<string, Dictionary<string, MaterialColor>>();

        /// <summary>
        /// Material name, then colour name, to the texture image file ("N/A" when there is none).
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> TextureColorLists { get; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// AX colour ID to its hex value, or two hex values joined by a comma for a pair.
        /// </summary>
        public Dictionary<string, string> AXColorValueDictionary { get; } = new Dictionary<string, string>();

        public Dictionary<string, ColorGroupType> ColorGroupDictionary { get; } = new Dictionary<string, ColorGroupType>();

        public List<ColorableItem> ColorableItemsList { get; } = new List<ColorableItem>();

        /// <summary>
        /// The colourable items by prefix; the first item of a prefix wins.
        /// </summary>
        public Dictionary<string, ColorableItem> ColorableItemDictionary { get; } = new Dictionary<string, ColorableItem>();

        public ColorPairList ColorPairNameFromList { get; } = new ColorPairList();

        public Dictionary<string, ColorScheme> ColorSchemeDictionary { get; } = new Dictionary<string, ColorScheme>();

        public Dictionary<string, ColorScheme> CustomColorDictionary { get; } = new Dictionary<string, ColorScheme>();

        /// <summary>
        /// The scheme marked Default="True", or an empty scheme when none is.
        /// </summary>
        public ColorScheme DefaultColorScheme
        {
            get { return ColorSchemeDictionary.Values.FirstOrDefault(cs => cs.Default == "True") ?? new ColorScheme(); }
        }
        #endregion

        #region Read XML
        /// <summary>
        /// Reads ColorData.xml, replacing what was read before. With readColorSchemes false the
        /// schemes already held are kept.
        /// </summary>
        public void ReadListFromXML(string filename, bool readColorSchemes = true)
        {
            XElement root = XDocument.Load(filename).Root;

            MaterialColorLists.Clear();
            MaterialColorDictionary.Clear();
            TextureColorLists.Clear();
            foreach (XElement material in root.Descendants("MaterialColors").Elements("MaterialColor"))
            {
                string materialName = (string)material.Attribute("Name");
                Dictionary<string, Color> colors = new Dictionary<string, Color>();
                Dictionary<string, MaterialColor> materialColors = new Dictionary<string, MaterialColor>();
                Dictionary<string, string> textures = new Dictionary<string, string>();
                foreach (XElement color in material.Elements("Color"))
                {
                    string name = (string)color.Attribute("Name");
                    Color value = (Color)ColorConverter.ConvertFromString(color.Value.Trim());
                    colors[name] = value;
                    materialColors[name] = new MaterialColor()
                    {
                        Name = name,
                        FullName = (string)color.Attribute("FullName") ?? name,
                        Category = (string)color.Attribute("Category") ?? string.Empty,
                        Value = value,
                    };
                    if (color.Attribute("Texture") != null)
                        textures[name] = (string)color.Attribute("Texture");
                }
                MaterialColorLists[materialName] = colors;
                MaterialColorDictionary[materialName] = materialColors;
                if (textures.Count > 0)
                    TextureColorLists[materialName] = textures;
            }

            AXColorValueDictionary.Clear();
            foreach (XElement axColor in root.Descendants("AXColors").Elements("AXColor"))
            {
                AXColorValueDictionary[(string)axColor.Attribute("ID")] = axColor.Value.Trim();
            }

            ColorGroupDictionary.Clear();
            foreach (XElement group in root.Descendants("ColorGroups").Elements("ColorGroup"))
            {
                ColorGroupType cgt = new ColorGroupType()
                {
                    Name = (string)group.Attribute("Name"),
                    Description = (string)group.Attribute("Description") ?? string.Empty,
                    Material = (string)group.Attribute("Material") ?? string.Empty,
                    DefaultColor = (string)group.Attribute("DefaultColor") ?? string.Empty,
                };
                if (group.Attribute("Color") != null)
                    cgt.GroupColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString((string)group.Attribute("Color")));
                ColorGroupDictionary[cgt.Name] = cgt;
            }

            ColorableItemsList.Clear();
            ColorableItem.ReadList(root, ColorableItemsList);
            ColorableItemDictionary.Clear();
            foreach (ColorableItem item in ColorableItemsList)
            {
                if (!ColorableItemDictionary.ContainsKey(item.Prefix))
                    ColorableItemDictionary.Add(item.Prefix, item);
            }

            ColorPairNameFromList.Clear();
            ColorPairSetting.ReadList(root, ColorPairNameFromList);

            if (readColorSchemes)
            {
                ColorSchemeDictionary.Clear();
                ColorScheme.ReadSchemes(root, ColorableItemsList, ColorSchemeDictionary);
            }
        }

        /// <summary>
        /// Reads the schemes of CustomColorSchemes.xml into CustomColorDictionary. Read
        /// ColorData.xml first: settings take their material from its prefixes.
        /// </summary>
        public void ReadCustomListFromXML(string filename)
        {
            CustomColorDictionary.Clear();
            ColorScheme.ReadSchemes(XDocument.Load(filename).Root, ColorableItemsList, CustomColorDictionary);
        }


        /// <summary>
        /// Reads the schemes of supportPath's ColorData.xml, then adds those of
        /// CustomColorSchemes.xml that are not there yet (they are also kept in
        /// CustomColorDictionary). The prefixes must have been read already.
        /// </summary>
        public static void ReadColorSchemesFromXML(string supportPath)
        {
            Instance.ColorSchemeDictionary.Clear();
            ColorScheme.ReadSchemes(XDocument.Load(supportPath + "ColorData.xml").Root, Instance.ColorableItemsList, Instance.ColorSchemeDictionary);
            if (File.Exists(supportPath + "CustomColorSchemes.xml"))
            {
                Instance.ReadCustomListFromXML(supportPath + "CustomColorSchemes.xml");
                foreach (KeyValuePair<string, ColorScheme> scheme in Instance.CustomColorDictionary)
                {
                    if (!Instance.ColorSchemeDictionary.ContainsKey(scheme.Key))
                        Instance.ColorSchemeDictionary.Add(scheme.Key, scheme.Value);
                }
            }
        }
        #endregion

        #region Lookups
        public ColorableItem GetColorableItemByName(string name)
        {
            return ColorableItemsList.FirstOrDefault(ci => ci.Name == name);
        }

        /// <summary>
        /// The colour named in the material's palette; transparent when either is unknown.
        /// </summary>
        public Color GetMaterialColorByMaterialAndColorName(string material, string colorname)
        {
            if (material != null && colorname != null && MaterialColorLists.ContainsKey(material) && MaterialColorLists[material].ContainsKey(colorname))
                return MaterialColorLists[material][colorname];
            return Colors.Transparent;
        }

        public List<string> GetSchemeList()
        {
            return ColorSchemeDictionary.Keys.ToList();
        }

        /// <summary>
        /// The item with this prefix, or null.
        /// </summary>
        public ColorableItem GetColorableItemByPrefix(string prefix)
        {
            return ColorableItemsList.FirstOrDefault(ci => ci.Prefix == prefix);
        }

        /// <summary>
        /// The first prefix in ColorableItemsList order that begins the mesh name, or null.
        /// </summary>
        public string GetPrefixFromMeshName(string meshname)
        {
            ColorableItem item = ColorableItemsList.FirstOrDefault(ci => meshname.Length >= ci.Prefix.Length && meshname.Substring(0, ci.Prefix.Length) == ci.Prefix);
            return item == null ? null : item.Prefix;
        }

        /// <summary>
        /// The material's colours, or an empty dictionary for an unknown material.
        /// </summary>
        public Dictionary<string, MaterialColor> GetColorDictionaryForMaterial(string material)
        {
            if (material != null && MaterialColorDictionary.ContainsKey(material))
                return MaterialColorDictionary[material];
            return new Dictionary<string, MaterialColor>();
        }

        /// <summary>
        /// The colour named colorName in the material of the prefix's item; transparent when
        /// either is unknown.
        /// </summary>
        public Color GetColorFromColorName(string prefix, string colorName)
        {
            ColorableItem item = GetColorableItemByPrefix(prefix);
            return item == null ? Colors.Transparent : GetMaterialColorByMaterialAndColorName(item.Material, colorName);
        }

        public Brush GetBrushFromColorName(string prefix, string colorName)
        {
            return new SolidColorBrush(GetColorFromColorName(prefix, colorName));
        }

        /// <summary>
        /// The name of the colour with this value in the material of the prefix's item, or an
        /// empty string.
        /// </summary>
        public string GetColorNameFromColor(string prefix, Color color)
        {
            ColorableItem item = GetColorableItemByPrefix(prefix);
            if (item == null)
                return string.Empty;
            MaterialColor match = GetColorDictionaryForMaterial(item.Material).Values.FirstOrDefault(mc => mc.Value == color);
            return match == null ? string.Empty : match.Name;
        }

        /// <summary>
        /// The core colours allowed with the face colour faceColorName in the pairs named
        /// coreName, each with its colour in coreMaterial.
        /// </summary>
        public List<KeyValuePair<string, Color>> GetCoreColors(string faceColorName, string coreName, string coreMaterial)
        {
            List<KeyValuePair<string, Color>> coreColors = new List<KeyValuePair<string, Color>>();
            foreach (ColorPairSetting cps in ColorPairNameFromList.Where(pair => pair.CoreName == coreName))
            {
                foreach (PairColors pc in cps.FaceCoreList.Where(fc => fc.Face == faceColorName))
                {
                    coreColors.Add(new KeyValuePair<string, Color>(pc.Core, GetMaterialColorByMaterialAndColorName(coreMaterial, pc.Core)));
                }
            }
            return coreColors;
        }
        #endregion

        #region Ground
        /// <summary>
        /// The Ground colour of this name; light grey (the ground's default) when it is unknown.
        /// </summary>
        public Color GetGroundColor(string name)
        {
            Dictionary<string, MaterialColor> grounds = GetColorDictionaryForMaterial("Ground");
            return grounds.ContainsKey(name) ? grounds[name].Value : Colors.LightGray;
        }

        /// <summary>
        /// The name of the Ground colour with this value, or an empty string.
        /// </summary>
        public string GetGroundColorName(Color color)
        {
            MaterialColor match = GetColorDictionaryForMaterial("Ground").Values.FirstOrDefault(mc => mc.Value == color);
            return match == null ? string.Empty : match.Name;
        }

        /// <summary>
        /// The texture image file of the Ground colour of this name, or an empty string.
        /// </summary>
        public string GetGroundTexture(string name)
        {
            if (TextureColorLists.ContainsKey("Ground") && name != null && TextureColorLists["Ground"].ContainsKey(name))
                return TextureColorLists["Ground"][name];
            return string.Empty;
        }

        /// <summary>
        /// The name of the Ground colour whose texture file the brush shows, or an empty string.
        /// </summary>
        public string GetGroundTextureNameFromBrush(ImageBrush brush)
        {
            if (brush == null || brush.ImageSource == null || !TextureColorLists.ContainsKey("Ground"))
                return string.Empty;
            string file = Path.GetFileName(brush.ImageSource.ToString());
            return TextureColorLists["Ground"].FirstOrDefault(t => string.Equals(t.Value, file, StringComparison.OrdinalIgnoreCase)).Key ?? string.Empty;
        }

        /// <summary>
        /// An expander whose WrapPanel holds a radio button per Ground colour (tooltip the colour
        /// name, Tag "GroundColor_"). A textured colour shows its image from IMAGES\ under the
        /// folder for the user type (administrator: dev, internal or sold: internal, else rep) and
        /// is left out when the image is not there.
        /// </summary>
        public Expander GetGroundColorExpander(PathRecord paths, string userType, bool isExpanded)
        {
            Expander expander = new Expander() { Header = "Ground Color", IsExpanded = isExpanded };
            WrapPanel wrapPanel = new WrapPanel();

            string folder = paths.RepPath;
            if (userType.ToUpper() == "ADMINISTRATOR")
                folder = paths.DevPath;
            else if (userType.ToUpper() == "INTERNAL" || userType.ToUpper() == "SOLD")
                folder = paths.InternalPath;

            foreach (KeyValuePair<string, MaterialColor> ground in GetColorDictionaryForMaterial("Ground"))
            {
                RadioButton rb = new RadioButton()
                {
                    Width = 25,
                    Height = 25,
                    ToolTip = ground.Key,
                    Tag = "GroundColor_",
                    Background = new SolidColorBrush(ground.Value.Value),
                };

                string texture = GetGroundTexture(ground.Key);
                if (texture != string.Empty && texture != "N/A")
                {
                    string imagefile = folder + @"IMAGES\" + texture;
                    if (!File.Exists(imagefile))
                        continue;
                    rb.Background = new ImageBrush(new BitmapImage(new Uri(imagefile, UriKind.Absolute)));
                }
                wrapPanel.Children.Add(rb);
            }

            expander.Content = wrapPanel;
            return expander;
        }
        #endregion
    }
}
