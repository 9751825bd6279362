using System.Collections.Generic;
using System.Xml.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A face/core colour pair set, read from a Pair element: the face and core names, materials
    /// and prefixes, and the allowed face/core colour combinations.
    /// </summary>
    public class ColorPairSetting
    {
        #region Getters / Setters
        public string Name { get; set; } = string.Empty;
        public string FaceName { get; set; } = string.Empty;
        public string FaceMaterial { get; set; } = string.Empty;
        public string FacePrefix { get; set; } = string.Empty;
        public string CoreName { get; set; } = string.Empty;
        public string CoreMaterial { get; set; } = string.Empty;
        public string CorePrefix { get; set; } = string.Empty;
        public List<PairColors> FaceCoreList { get; set; } = new List<PairColors>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds a setting for each Pair element of the ColorPairs section, with its ColorPair children as the
        /// face/core list.
        /// </summary>
        public static void ReadList(XElement root, List<ColorPairSetting> pairs)
        {
            foreach (XElement pair in root.Descendants("ColorPairs").Elements("Pair"))
            {
                ColorPairSetting cps = new ColorPairSetting()
                {
                    Name = (string)pair.Attribute("Name"),
                    FaceName = (string)pair.Attribute("FaceName") ?? string.Empty,
                    FaceMaterial = (string)pair.Attribute("FaceMaterial") ?? string.Empty,
                    FacePrefix = (string)pair.Attribute("FacePrefix") ?? string.Empty,
                    CoreName = (string)pair.Attribute("CoreName") ?? string.Empty,
                    CoreMaterial = (string)pair.Attribute("CoreMaterial") ?? string.Empty,
                    CorePrefix = (string)pair.Attribute("CorePrefix") ?? string.Empty,
                };
                foreach (XElement colors in pair.Elements("ColorPair"))
                {
                    cps.FaceCoreList.Add(new PairColors() { Face = (string)colors.Attribute("Face"), Core = (string)colors.Attribute("Core") });
                }
                pairs.Add(cps);
            }
        }
        #endregion
    }
}
