/*
 * Holds one attachment's record as plain settable properties with no validation or logic:
 * identifiers, sender and subject text, two timestamps kept as raw strings, a file name, path and
 * size, and optionally the file's bytes.
 */
namespace PlayDesigner.Data_Structures
{
    public class AttachmentData
    {
        /// <summary>
        /// Defaults to -1 until assigned. The string fields default to empty, not null, unless a
        /// caller sets null.
        /// </summary>
        private int _ID = -1;
        public int ID { get => _ID; set => _ID = value; }

        private string _EmailID = string.Empty;
        public string EmailID { get => _EmailID; set => _EmailID = value; }

        private string _Username = string.Empty;
        public string Username { get => _Username; set => _Username = value; }

        private string _AppName = string.Empty;
        public string AppName { get => _AppName; set => _AppName = value; }

        private string _Subject = string.Empty;
        public string Subject { get => _Subject; set => _Subject = value; }

        private string _CueTimestamp = string.Empty;
        public string CueTimestamp { get => _CueTimestamp; set => _CueTimestamp = value; }

        private string _SMTPTimestamp = string.Empty;
        public string SMTPTimestamp { get => _SMTPTimestamp; set => _SMTPTimestamp = value; }

        private string _Filename = string.Empty;
        public string Filename { get => _Filename; set => _Filename = value; }

        private string _FullPath = string.Empty;
        public string FullPath { get => _FullPath; set => _FullPath = value; }

        /// <summary>
        /// Stored as a double with no unit conversion here; it is 0 until set.
        /// </summary>
        private double _FileSize = 0;
        public double FileSize { get => _FileSize; set => _FileSize = value; }
        private string _ATTID = string.Empty;
        public string ATTID { get => _ATTID; set => _ATTID = value; }

        /// <summary>
        /// The only member without a default, so it stays null until a caller loads the contents.
        /// </summary>
        public byte[]? ByteArray { get; set; }
    }
}
