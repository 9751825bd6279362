/*
 * Holds one attachment note as five string values, each paired with an untyped object property of
 * the same name plus "Obj". The string values start empty, except NoteType, which starts as
 * "Internal".
 */
namespace LibraryManager.DataStructures
{
    public class AttachmentNotes
    {
        private string _LineNumber = string.Empty;
        public string LineNumber
        {
            get { return _LineNumber; }
            set { _LineNumber = value; }
        }

        /// <summary>
        /// The object companions are auto-properties with no initializer, so each starts null and
        /// is not linked to its string; setting LineNumber does not change LineNumberObj, and the
        /// reverse holds too.
        /// </summary>
        public object LineNumberObj
        {
            get; set;
        }

        private string _Reference = string.Empty;
        public string Reference
        {
            get { return _Reference; }
            set { _Reference = value; }
        }

        public object ReferenceObj
        {
            get; set;
        }

        private string _NoteType = "Internal";
        public string NoteType
        {
            get { return _NoteType; }
            set { _NoteType = value; }
        }

        public object NoteTypeObj
        {
            get; set;
        }

        private string _Note = string.Empty;
        public string Note
        {
            get { return _Note; }
            set { _Note = value; }
        }

        public object NoteObj
        {
            get; set;
        }


        private string _Memo = string.Empty;
        public string Memo
        {
            get { return _Memo; }
            set { _Memo = value; }
        }

        public object MemoObj
        {
            get; set;
        }
    }
}
