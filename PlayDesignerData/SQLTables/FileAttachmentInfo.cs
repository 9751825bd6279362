namespace SQLTables
{
    /// <summary>
    /// A row of the file attachments table, the base of PlayDesigner's FileAttachmentInfoExt. No
    /// caller reads a column of its own here; the members in use are the extension's.
    /// </summary>
    public class FileAttachmentInfo
    {
    }
}
