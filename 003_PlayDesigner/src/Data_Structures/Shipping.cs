/*
 * Holds one order's ship-to address and freight as plain properties. OrderID ties a row to its
 * order, the text fields start empty rather than null, and FreightCharge starts at 0.
 */
namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The ship-to address and freight of an order.
    /// </summary>
    public class Shipping
    {
        public string ID { get; set; } = string.Empty;
        public string OrderID { get; set; } = string.Empty;

        public string ShipName { get; set; } = string.Empty;
        public string ShipAddress1 { get; set; } = string.Empty;
        public string ShipAddress2 { get; set; } = string.Empty;
        public string ShipCity { get; set; } = string.Empty;
        public string ShipState { get; set; } = string.Empty;
        public string ShipPostalCode { get; set; } = string.Empty;
        public string ShipCountry { get; set; } = string.Empty;

        /// <summary>
        /// Kept as text, not as a parsed date.
        /// </summary>
        public string ShipDate { get; set; } = string.Empty;
        public string ShipMethod { get; set; } = string.Empty;
        public double FreightCharge { get; set; }
    }
}
