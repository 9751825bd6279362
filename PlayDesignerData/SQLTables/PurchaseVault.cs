namespace SQLTables
{
    /// <summary>
    /// A row of the purchase vault: one revision of a purchased design file and its check-in/check-out state.
    /// UserDeletable and UserModifiable are integers as stored (1 true, 0 false).
    /// </summary>
    public class PurchaseVault
    {
        public string PurchaseID { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public int Revision { get; set; }
        public string Status { get; set; } = string.Empty;
        public string CheckInDate { get; set; } = string.Empty;
        public string CheckIn_User { get; set; } = string.Empty;
        public string CheckIn_Notes { get; set; } = string.Empty;
        public string CheckOutDate { get; set; } = string.Empty;
        public string CheckOut_User { get; set; } = string.Empty;
        public string CheckOut_Notes { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
        public int UserDeletable { get; set; }
        public int UserModifiable { get; set; }
    }
}
