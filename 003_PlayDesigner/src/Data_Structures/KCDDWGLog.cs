/*
 * Holds one log entry as settable properties, with ID defaulting to -1 and every text field to
 * empty.
 */
namespace PlayDesigner.Data_Structures
{
    public class KCDDWGLog
    {
        private int _ID = -1;
        public int ID { get => _ID; set => _ID = value; }

        private string _Date = string.Empty;
        /// <summary>
        /// Date and FileSize are kept as strings, so no parsing or formatting happens here, and
        /// sorting on them compares text.
        /// </summary>
        public string Date { get => _Date; set => _Date = value; }

        private string _UserName = string.Empty;
        public string UserName { get => _UserName; set => _UserName = value; }

        private string _CompanyAbbrev = string.Empty;
        public string CompanyAbbrev { get => _CompanyAbbrev; set => _CompanyAbbrev = value; }

        private string _FileName = string.Empty;
        public string FileName { get => _FileName; set => _FileName = value; }

        private string _SourceDirectory = string.Empty;
        public string SourceDirectory { get => _SourceDirectory; set => _SourceDirectory = value; }

        private string _FileSize = string.Empty;
        public string FileSize { get => _FileSize; set => _FileSize = value; }
    }


}
