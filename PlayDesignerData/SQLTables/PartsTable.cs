using System.Collections.Generic;

namespace SQLTables
{
    /// <summary>
    /// A row of the parts table: a sellable part with its price, limits and sub-items.
    /// </summary>
    public class PartsTable
    {
        public string ID { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public double Price { get; set; }
        public double Weight { get; set; }
        public double Discount { get; set; }
        public double MaxQty { get; set; }
        public double Qty { get; set; }
        public string Material { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string Selectable { get; set; } = string.Empty;
        /// <summary>
        /// The sub-item rows whose parent is this part.
        /// </summary>
        public List<PurchasesPartsDetail> SubItems { get; set; } = new List<PurchasesPartsDetail>();
    }
}
