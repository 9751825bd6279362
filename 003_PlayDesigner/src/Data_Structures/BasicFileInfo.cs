/*
 * Describes a stored file by id, name, size and an active flag; a new instance has empty strings,
 * size 0 and Active set to true.
 */
namespace PlayDesigner.Data_Structures
{
    public class BasicFileInfo
    {
        private string _ID = string.Empty;
        private string _Filename = string.Empty;
        /// <summary>
        /// Size is an int, so it holds values only up to int.MaxValue.
        /// </summary>
        private int _FileSize = 0;
        private bool _Active = true;

        public BasicFileInfo()
        {
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public int FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; }
        }
    }
}
