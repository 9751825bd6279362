namespace PlayDesignerData
{
    /// <summary>
    /// The header, structure number, system type and age range of a design tab, for choosing it in a list.
    /// </summary>
    public class DesignTabDataSummary
    {
        public string Header { get; set; } = string.Empty;
        public string StructureNumber { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string AgeRange { get; set; } = string.Empty;
    }
}
