namespace PlayDesignerData
{
    /// <summary>
    /// The counts and properties of a design tab that its price rests on.
    /// </summary>
    public class DesignTabCounts
    {
        public string SystemType { get; set; } = string.Empty;
        public string ProductType { get; set; } = string.Empty;
        public int CollarCount { get; set; }
        public int EHW { get; set; }
        public int EHW_Override { get; set; }
        public int DTD_HW2_Count { get; set; }
        public int DTD_HW3_Count { get; set; }
        public int ETE_HW_Count { get; set; }
        public int PlayTuff_Colors { get; set; }
        public int Powdercoat_Colors { get; set; }
    }
}
