/*
 * Adds a visibility string, an ATTID and an optional AttachmentData to the table record.
 */
namespace PlayDesigner.Data_Structures
{
    public class FileAttachmentInfoExt : SQLTables.FileAttachmentInfo
    {
        private string _VisibleTo = string.Empty;
        public string VisibleTo { get => _VisibleTo; set => _VisibleTo = value; }

        private string _ATTID = string.Empty;
        /// <summary>
        /// Kept apart from Attachment.ATTID; setting one doesn't update the other.
        /// </summary>
        public string ATTID {get { return _ATTID; } set {  _ATTID = value; } }
        public AttachmentData? Attachment { get; set; }
    }
}
