namespace PlayDesignerData.XML
{
    /// <summary>
    /// The version of each support XML file, as read from the local files or from the server's
    /// version row. An unread version is empty.
    /// </summary>
    public class VersionList
    {
        public string ComponentData { get; set; } = string.Empty;
        public string FillerData { get; set; } = string.Empty;
        public string ColorData { get; set; } = string.Empty;
        public string MateTypeRules { get; set; } = string.Empty;
        public string ReplacementLog { get; set; } = string.Empty;
        public string RevisionNotes { get; set; } = string.Empty;
        public string RotoData { get; set; } = string.Empty;
        public string AXData { get; set; } = string.Empty;
        public string CustomData { get; set; } = string.Empty;

        /// <summary>
        /// Forgets every version, so the next load reads them all again.
        /// </summary>
        public void Clear()
        {
            ComponentData = string.Empty;
            FillerData = string.Empty;
            ColorData = string.Empty;
            MateTypeRules = string.Empty;
            ReplacementLog = string.Empty;
            RevisionNotes = string.Empty;
            RotoData = string.Empty;
            AXData = string.Empty;
            CustomData = string.Empty;
        }
    }
}
