using System.Collections.Generic;
using System.Linq;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// The colour pairs read from ColorData.xml, in file order.
    /// </summary>
    public class ColorPairList : List<ColorPairSetting>
    {
        #region Public Methods
        /// <summary>
        /// Whether a pair has this face prefix, i.e. the prefix's colours are limited to the
        /// pair's face colours.
        /// </summary>
        public bool HasColorPairFacePrefix(string prefix)
        {
            return this.Any(cps => cps.FacePrefix == prefix);
        }

        /// <summary>
        /// Whether colorName is a face colour of a pair with this face prefix.
        /// </summary>
        public bool FilteredFaceColorList(string prefix, string colorName)
        {
            return this.Any(cps => cps.FacePrefix == prefix && cps.FaceCoreList.Any(pc => pc.Face == colorName));
        }

        public List<ColorPairSetting> LookupColorSettingsFromFacePrefix(string facePrefix)
        {
            return this.Where(cps => cps.FacePrefix == facePrefix).ToList();
        }

        /// <summary>
        /// The core material of the first pair with this face prefix, or an empty string.
        /// </summary>
        public string LookupCoreMaterialFromFacePrefix(string facePrefix)
        {
            ColorPairSetting cps = this.FirstOrDefault(pair => pair.FacePrefix == facePrefix);
            return cps == null ? string.Empty : cps.CoreMaterial;
        }
        #endregion
    }
}
