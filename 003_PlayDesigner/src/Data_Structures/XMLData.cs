namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One value read from an XML block: the element name, its text, and the element itself so
    /// that an edit can be written back into the source document.
    /// </summary>
    public class XMLData
    {
        public string Key { get; set; } = string.Empty;

        public string Content { get; set; } = string.Empty;

        public object Object { get; set; }
    }
}
