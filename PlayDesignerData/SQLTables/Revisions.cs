namespace SQLTables
{
    /// <summary>
    /// A row of the revisions table: one revision of a purchased design file.
    /// </summary>
    public class Revisions
    {
        public string PurchaseID { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public int Revision { get; set; }
        public string RevDate { get; set; } = string.Empty;
        public string RevBy { get; set; } = string.Empty;
        public string RevNotes { get; set; } = string.Empty;
    }
}
