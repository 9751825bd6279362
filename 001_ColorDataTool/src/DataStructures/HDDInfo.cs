/*
 * Holds eleven attributes of a disk volume as strings, each starting at "Unknown" and replaced
 * only through its setter with no check or conversion. The class has no methods, so any parsing or
 * comparison of these values happens in callers.
 */
namespace ColorDataTool.DataStructures
{
    public class HDDInfo
    {
        #region Getters / Setters

        /// <summary>
        /// The serial is text; two instances never given one both hold "Unknown" and so match each
        /// other if compared on this field.
        /// </summary>
        private string _VolumeSerialNumber = "Unknown";
        public string VolumeSerialNumber
        {
            get
            {
                return _VolumeSerialNumber;
            }
            set
            {
                _VolumeSerialNumber = value;
            }
        }

        private string _Name = "Unknown";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        private string _SystemName = "Unknown";
        public string SystemName
        {
            get
            {
                return _SystemName;
            }
            set
            {
                _SystemName = value;
            }
        }

        private string _Description = "Unknown";
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        /// <summary>
        /// Size and FreeSpace are independent text, and nothing keeps FreeSpace at or below Size.
        /// Large counts exceed int's 2,147,483,647, so long.TryParse suits them, whereas int.Parse
        /// would throw OverflowException.
        /// </summary>
        private string _Size = "Unknown";
        public string Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }

        private string _FreeSpace = "Unknown";
        public string FreeSpace
        {
            get
            {
                return _FreeSpace;
            }
            set
            {
                _FreeSpace = value;
            }
        }

        private string _FileSystem = "Unknown";
        public string FileSystem
        {
            get
            {
                return _FileSystem;
            }
            set
            {
                _FileSystem = value;
            }
        }

        private string _VolumeName = "Unknown";
        public string VolumeName
        {
            get
            {
                return _VolumeName;
            }
            set
            {
                _VolumeName = value;
            }
        }

        private string _MediaType = "Unknown";
        public string MediaType
        {
            get
            {
                return _MediaType;
            }
            set
            {
                _MediaType = value;
            }
        }

        /// <summary>
        /// DriveType and MediaType are kept as strings rather than enums, so code that maps them to
        /// categories must handle "Unknown" and unexpected text.
        /// </summary>
        private string _DriveType = "Unknown";
        public string DriveType
        {
            get
            {
                return _DriveType;
            }
            set
            {
                _DriveType = value;
            }
        }

        /// <summary>
        /// This is a string, whereas GetMemory.DisplayTotalRam returns a UInt32, so storing that
        /// result requires converting it to text first.
        /// </summary>
        private string _SystemMemory = "Unknown";
        public string SystemMemory
        {
            get
            {
                return _SystemMemory;
            }
            set
            {
                _SystemMemory = value;
            }
        }
        #endregion
    }
}
