namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One line of a design tab's component list (DesignTabInformation.ComponentsString): the
    /// component's file name, how many there are and the retail price of one. Stored as JSON or as
    /// the older 'filename#qty^retail' text.
    /// </summary>
    public class BasicCompData
    {
        public string Filename { get; set; } = string.Empty;
        public double Qty { get; set; }
        public double Retail { get; set; }
    }
}
