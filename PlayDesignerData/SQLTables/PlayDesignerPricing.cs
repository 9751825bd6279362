namespace SQLTables
{
    /// <summary>
    /// A row of the pricing table: a part number with its price, discount and freight settings.
    /// FreightOverride and Surcharge texts are kept as stored; callers parse them.
    /// </summary>
    public class PlayDesignerPricing
    {
        public int ID { get; set; }
        public string Part_Number { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string ItemCategory { get; set; } = string.Empty;
        public string DiscountType { get; set; } = string.Empty;
        public string Manufacturer { get; set; } = string.Empty;
        public string LeadTime { get; set; } = string.Empty;
        public string FreightOverride { get; set; } = string.Empty;
        public string AddEngTime { get; set; } = string.Empty;
        public string TimeStamp { get; set; } = string.Empty;
        public double Price { get; set; }
        public double LegacyPrice { get; set; }
        public double Weight { get; set; }
        public double Discount { get; set; }
    }
}
