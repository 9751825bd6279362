/*
 * Holds a purchase's delivery details as settable text properties. Each starts as an empty string,
 * so a field that is never set reads as "" rather than null.
 */
namespace SQLTables
{
    /// <summary>
    /// A row of the purchase delivery table: where and to whom a purchase is delivered.
    /// </summary>
    public class PurchasesDelivery
    {
        public string PurchaseID { get; set; } = string.Empty;
        /// <summary>
        /// Kept as text, unlike Purchases, which also offers its Date as a DateTime.
        /// StringHelper.Strings.ConvertStringToDateTime reads it and gives DateTime.MinValue for
        /// text that is no date.
        /// </summary>
        public string Date { get; set; } = string.Empty;
        public string DeliveryName { get; set; } = string.Empty;
        public string DeliveryContactName { get; set; } = string.Empty;
        public string DeliveryContactPhone { get; set; } = string.Empty;
        public string DeliveryAddress1 { get; set; } = string.Empty;
        public string DeliveryAddress2 { get; set; } = string.Empty;
        public string DeliveryCity { get; set; } = string.Empty;
        public string DeliveryState { get; set; } = string.Empty;
        public string DeliveryZip { get; set; } = string.Empty;
        public string DeliveryCountry { get; set; } = string.Empty;
        public string DeliveryNotes { get; set; } = string.Empty;
    }
}
