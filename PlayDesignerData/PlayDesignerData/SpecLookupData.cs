namespace PlayDesignerData
{
    /// <summary>
    /// A row of the spec links table: a part number and the spec assembly it links to.
    /// </summary>
    public class SpecLookupData
    {
        public int ID { get; set; }
        public int SpecID { get; set; }
        public string SpecAssemblyNum { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
    }
}
