namespace SQLTables
{
    /// <summary>
    /// A row of a list table (project types, standards...): the text shown and its flags.
    /// The flags are integers as stored (1 true, 0 false).
    /// </summary>
    public class ListType
    {
        public string ID { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public int Active { get; set; }
        public int UserDeletable { get; set; }
        public int UserModifiable { get; set; }
    }
}
