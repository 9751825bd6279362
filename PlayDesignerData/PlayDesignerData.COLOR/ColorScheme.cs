using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A named list of colour settings, read from a Scheme element. Default holds the attribute's
    /// text, "True" or "False".
    /// </summary>
    public class ColorScheme : List<ColorSetting>
    {
        #region Getters / Setters
        public string Name { get; set; } = string.Empty;
        public string Default { get; set; } = "False";
        #endregion

        #region Public Methods
        /// <summary>
        /// A copy with copies of every setting, so editing the copy leaves this scheme as it is.
        /// </summary>
        public ColorScheme Clone()
        {
            ColorScheme scheme = new ColorScheme() { Name = Name, Default = Default };
            foreach (ColorSetting setting in this)
            {
                scheme.Add(new ColorSetting() { Name = setting.Name, ColorName = setting.ColorName, Material = setting.Material, Group = setting.Group, Prefix = setting.Prefix, DefaultColor = setting.DefaultColor, ColorValue = setting.ColorValue });
            }
            return scheme;
        }

        /// <summary>
        /// Sets the colour of every setting with this prefix; adds a setting for the prefix when
        /// the scheme has none.
        /// </summary>
        public void UpdateScheme(string prefix, string colorName)
        {
            List<ColorSetting> settings = this.Where(cs => cs.Prefix == prefix).ToList();
            if (settings.Count == 0)
                Add(new ColorSetting() { Prefix = prefix, ColorName = colorName });
            foreach (ColorSetting setting in settings)
            {
                setting.ColorName = colorName;
            }
        }

        /// <summary>
        /// The colour name of the first setting with this prefix, or an empty string.
        /// </summary>
        public string GetColorFromPrefix(string prefix)
        {
            ColorSetting setting = this.FirstOrDefault(cs => cs.Prefix == prefix);
            return setting == null ? string.Empty : setting.ColorName;
        }

        /// <summary>
        /// The colour of the prefix's setting in its material; transparent when there is none.
        /// </summary>
        public SolidColorBrush GetBrushFromPrefix(string prefix)
        {
            ColorSetting setting = this.FirstOrDefault(cs => cs.Prefix == prefix);
            if (setting == null)
                return new SolidColorBrush(Colors.Transparent);
            return new SolidColorBrush(ColorManager.Instance.GetMaterialColorByMaterialAndColorName(setting.Material, setting.ColorName));
        }

        /// <summary>
        /// Each Scheme element under root becomes a ColorScheme in schemes. A setting takes
        /// Material, Group and Prefix from the colourable item of its name; a setting whose name is
        /// no colourable item is left out, and so is a second scheme of the same name.
        /// </summary>
        public static void ReadSchemes(XElement root, List<ColorableItem> items, Dictionary<string, ColorScheme> schemes)
        {
            foreach (XElement schemeElement in root.Descendants("Scheme"))
            {
                ColorScheme scheme = new ColorScheme()
                {
                    Name = (string)schemeElement.Attribute("Name"),
                    Default = (string)schemeElement.Attribute("Default") ?? "False",
                };
                foreach (XElement settingElement in schemeElement.Elements("ColorSetting"))
                {
                    ColorableItem item = items.FirstOrDefault(ci => ci.Name == (string)settingElement.Attribute("Name"));
                    if (item == null)
                        continue;
                    scheme.Add(new ColorSetting()
                    {
                        Name = item.Name,
                        ColorName = (string)settingElement.Attribute("Color") ?? string.Empty,
                        Material = item.Material,
                        Group = item.Group,
                        Prefix = item.Prefix,
                    });
                }
                if (!schemes.ContainsKey(scheme.Name))
                    schemes.Add(scheme.Name, scheme);
            }
        }
        #endregion
    }
}
