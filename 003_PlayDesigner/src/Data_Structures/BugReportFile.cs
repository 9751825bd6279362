/*
 * Holds an attached file's id, report number, name, size and raw bytes; ID starts at -1, strings
 * empty and FileSize at 0.
 */
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Data_Structures
{
    public class BugReportFile
    {
        private int _ID = -1;
        private string _BRNumber = string.Empty;
        private string _Filename = string.Empty;
        private double _FileSize = 0;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string BRNumber
        {
            get { return _BRNumber; }
            set { _BRNumber = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public double FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }
        /// <summary>
        /// Null until set; FileSize is not derived from its length, so the two can differ.
        /// </summary>
        public byte[] ByteArray { get; set; }
    }
}
