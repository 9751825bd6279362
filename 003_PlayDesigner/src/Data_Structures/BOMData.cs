using System.Collections.Generic;
using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The priced bill of materials of one design tab, as the BOM window shows it.
    /// </summary>
    public class BOMData
    {
        public DesignTab DesignTab { get; set; }

        /// <summary>
        /// Prices and the total are shown only when this is set (user pricing on).
        /// </summary>
        public bool displayPricing { get; set; }

        /// <summary>
        /// Points are shown only for structures.
        /// </summary>
        public bool CalcPoints { get; set; }

        public double LockPrice { get; set; }
        public string LockDate { get; set; } = string.Empty;

        public string StructureNumber { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string ProductType { get; set; } = string.Empty;

        /// <summary>
        /// The sum of the tab's pricing overrides; not part of TotalPrice.
        /// </summary>
        public double PriceOverrides { get; set; }

        public double TotalPrice { get; set; }

        public List<BOMPart> BOMPartsList { get; set; } = new List<BOMPart>();

        /// <summary>
        /// Specification links of each part number that has any.
        /// </summary>
        public Dictionary<string, List<string>> BOMColumnLinksDictionary { get; set; } = new Dictionary<string, List<string>>();
    }
}
