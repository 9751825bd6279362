using PlayDesigner.Data_Structures;

namespace PlayDesignerData
{
    /// <summary>
    /// A design tab as read from a design file without opening it: its structure properties and counts
    /// as text (for lists and labels), its counts as numbers, its lock and its thumbnail.
    /// </summary>
    public class DesignTabData
    {
        public string Header { get; set; } = string.Empty;
        public string StructureNumber { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string ProductType { get; set; } = string.Empty;
        public string AgeRange { get; set; } = string.Empty;
        public string MountingType { get; set; } = string.Empty;
        public string PostMaterial { get; set; } = string.Empty;
        public string DrawnBy { get; set; } = string.Empty;
        public string UseZoneWidth { get; set; } = string.Empty;
        public string UseZoneLength { get; set; } = string.Empty;
        public string TypeCount { get; set; } = string.Empty;
        public string GroundCount { get; set; } = string.Empty;
        public string ElevatedCount { get; set; } = string.Empty;
        public string AccessibleCount { get; set; } = string.Empty;
        public string RampAccessibleCount { get; set; } = string.Empty;
        public string EHW { get; set; } = string.Empty;
        public string EHW_Override { get; set; } = string.Empty;
        public string DTD_HW2_Count { get; set; } = string.Empty;
        public string DTD_HW3_Count { get; set; } = string.Empty;
        public string ETE_HW_Count { get; set; } = string.Empty;
        public int CollarCount { get; set; }
        public int EHW_Count { get; set; }
        public int EHW_Count_Override { get; set; }
        public int DTD_HW2 { get; set; }
        public int DTD_HW3 { get; set; }
        public ADACountsType ADA_Counts { get; set; } = new ADACountsType();
        public string LockState { get; set; } = "Unlocked";
        public string LockDate { get; set; } = string.Empty;
        public string LockPrice { get; set; } = string.Empty;
        public byte[] ThumbnailByteArray { get; set; }

        /// <summary>
        /// The age range as shown, e.g. "Age5_12" gives "5-12" and "Age13plus" gives "13+"; a range
        /// that is not listed gives an empty string.
        /// </summary>
        public string ConvertedAgeRange()
        {
            switch ((AgeRange ?? string.Empty).ToUpper())
            {
                case "AGE6_23":
                    return "6-23";
                case "AGE2_5":
                    return "2-5";
                case "AGE5_12":
                    return "5-12";
                case "AGE2_12":
                    return "2-12";
                case "AGE9_14":
                    return "9-14";
                case "AGE13PLUS":
                    return "13+";
                case "AGE14PLUS":
                    return "14+";
                default:
                    return string.Empty;
            }
        }
    }
}
