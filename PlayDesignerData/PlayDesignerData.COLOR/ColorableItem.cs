using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A material prefix: meshes whose name starts with Prefix are coloured from the Material
    /// palette. Read from a Prefix element; ID is new for each item read.
    /// </summary>
    public class ColorableItem
    {
        #region Getters / Setters
        public Guid ID { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public string Group { get; set; } = string.Empty;
        public string Prefix { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string DefaultColor { get; set; } = string.Empty;

        /// <summary>
        /// The file name of the component the item was last counted for.
        /// </summary>
        public string Filename { get; set; } = string.Empty;

        /// <summary>
        /// The colour value chosen for the prefix where a part lists its prefixes.
        /// </summary>
        public string ColorValue { get; set; } = string.Empty;
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds an item for each Prefix element of the MaterialPrefixes section; the element's text is the prefix.
        /// </summary>
        public static void ReadList(XElement root, List<ColorableItem> items)
        {
            foreach (XElement prefix in root.Descendants("MaterialPrefixes").Elements("Prefix"))
            {
                items.Add(new ColorableItem()
                {
                    Name = (string)prefix.Attribute("Name"),
                    Material = (string)prefix.Attribute("Material") ?? string.Empty,
                    Group = (string)prefix.Attribute("Group") ?? string.Empty,
                    DefaultColor = (string)prefix.Attribute("DefaultColor") ?? string.Empty,
                    Prefix = prefix.Value.Trim(),
                });
            }
        }
        #endregion
    }
}
