namespace SQLTables
{
    /// <summary>
    /// A row of the purchase detail table: one part line of a purchase, with the values as stored text.
    /// </summary>
    public class PurchasesDetail
    {
        public string ID { get; set; } = string.Empty;
        public string PurchaseID { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Qty { get; set; } = string.Empty;
        public string MSRP { get; set; } = string.Empty;
        public string Discount { get; set; } = string.Empty;
        public string DistributorCost { get; set; } = string.Empty;
        public string TotalCost { get; set; } = string.Empty;
    }
}
