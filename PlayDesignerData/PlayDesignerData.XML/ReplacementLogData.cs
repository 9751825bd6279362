namespace PlayDesignerData.XML
{
    /// <summary>
    /// One Component of ReplacementLog.xml: the library file FileName that NewFileName replaced.
    /// </summary>
    public class ReplacementLogData
    {
        public string Name { get; set; } = string.Empty;
        public string PartNumber { get; set; } = string.Empty;
        public string Family { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string NewFileName { get; set; } = string.Empty;
    }
}
