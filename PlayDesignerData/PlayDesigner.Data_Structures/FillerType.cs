/*
 * Plain data record describing a filler item by group, file name, height, a Long flag and system
 * type. Each property reads and writes its own backing field with no checks. Strings start empty
 * rather than null, Height starts at 0 and Long at false.
 */
namespace PlayDesigner.Data_Structures
{
    public class FillerType
    {
        public string GroupName
        {
            get { return _GroupName; }
            set { _GroupName = value; }
        }

        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        public bool Long
        {
            get { return _Long; }
            set { _Long = value; }
        }

        public string SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }

        private string _GroupName = string.Empty;
        private string _FileName = string.Empty;
        private int _Height = 0;
        private bool _Long = false;
        private string _SystemType = string.Empty;
    }
}
