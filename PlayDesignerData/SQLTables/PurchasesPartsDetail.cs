namespace SQLTables
{
    /// <summary>
    /// A sub-item row of the parts table: a part that belongs to the parent part ParentPartNum.
    /// </summary>
    public class PurchasesPartsDetail
    {
        public string ID { get; set; } = string.Empty;
        public string ParentPartNum { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public double Weight { get; set; }
        public int Qty { get; set; }
        public double MSRP { get; set; }
        public double Discount { get; set; }
    }
}
