using System.Collections.Generic;

namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// The roto (tube and twister) data that PlayDesigner shares between its windows. The section
    /// dictionaries are keyed by component file name, then by section number ("1", "2"...); PlayDesigner
    /// fills them from RotoData.xml (MainWindow.GetRotoDataFromXML).
    /// The part-number tables map section names, old part numbers and colour names to part numbers
    /// and colour codes. No file of the suite holds their rows, so they start empty and a lookup
    /// falls back as its caller does on a missing key ("---" or the unchanged number).
    /// </summary>
    public static class RotoData
    {
        #region Sections
        public static Dictionary<string, Dictionary<string, TubeDataClass>> RotoTubeDictionary { get; set; } = new Dictionary<string, Dictionary<string, TubeDataClass>>();
        public static Dictionary<string, Dictionary<string, TwisterDataClass>> RotoTwisterDictionary { get; set; } = new Dictionary<string, Dictionary<string, TwisterDataClass>>();
        #endregion

        #region Part numbers
        /// <summary>Tube section name → part number.</summary>
        public static Dictionary<string, string> TubePNFromName { get; set; } = new Dictionary<string, string>();
        /// <summary>Twister section name → part number.</summary>
        public static Dictionary<string, string> TwisterPNFromName { get; set; } = new Dictionary<string, string>();
        /// <summary>Tube part number → section name.</summary>
        public static Dictionary<string, string> TubeNameFromPN { get; set; } = new Dictionary<string, string>();
        /// <summary>Old tube part number → the number that replaced it.</summary>
        public static Dictionary<string, string> NewTubePNFromOldPN { get; set; } = new Dictionary<string, string>();
        /// <summary>Old twister part number → the number that replaced it.</summary>
        public static Dictionary<string, string> NewTwisterPNFromOldPN { get; set; } = new Dictionary<string, string>();
        /// <summary>Tube section name → tube type.</summary>
        public static Dictionary<string, TubeTypeData> TubeTypes { get; set; } = new Dictionary<string, TubeTypeData>();
        /// <summary>Colour name → the colour code appended to the first five characters of a part number.</summary>
        public static Dictionary<string, string> Colors { get; set; } = new Dictionary<string, string>();
        #endregion
    }
}
