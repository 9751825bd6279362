/*
 * Holds one record of settable values: seven boolean flags, then a name, family, count, two
 * revision strings and two more flags. Each property only reads or writes its private field, with
 * no checks, so a new instance reports the field defaults below until set.
 */
namespace LibraryManager.DataStructures
{
    public class LibraryFiles
    {
        public bool XAML2D { get { return _XAML2D; } set { _XAML2D = value; } }
        public bool XAML3D { get { return _XAML3D; } set { _XAML3D = value; } }
        public bool JPG { get { return _JPG; } set { _JPG = value; } }
        public bool ACAD2D { get { return _ACAD2D; } set { _ACAD2D = value; } }
        public bool ACAD3D { get { return _ACAD3D; } set { _ACAD3D = value; } }
        public bool MAX { get { return _MAX; } set { _MAX = value; } }
        public bool THUMBS { get { return _THUMBS; } set { _THUMBS = value; } }

        public string NAME { get { return _NAME; } set { _NAME = value; } }
        public string FAMILY { get { return _FAMILY; } set { _FAMILY = value; } }
        public int COUNT { get { return _COUNT; } set { _COUNT = value; } }
        public string REV { get { return _REV; } set { _REV = value; } }
        public string COMPDATA_REV { get { return _COMPDATA_REV; } set { _COMPDATA_REV = value; } }
        public bool HAS_ATTACHMENTS { get { return _HAS_ATTACHMENTS; } set { _HAS_ATTACHMENTS = value; } }
        public bool OBSOLETE { get { return _OBSOLETE; } set { _OBSOLETE = value; } }

        /// <summary>
        /// Both string fields start as empty rather than null, so FAMILY and NAME read as strings
        /// on a new instance unless null is later assigned.
        /// </summary>
        private string _FAMILY = string.Empty;

        /// <summary>
        /// Every boolean field starts false.
        /// </summary>
        private bool _XAML2D = false;
        private bool _XAML3D = false;
        private bool _JPG = false;
        private bool _ACAD2D = false;
        private bool _ACAD3D = false;
        private bool _MAX = false;
        private bool _THUMBS = false;
        private string _NAME = string.Empty;
        private int _COUNT = 0;
        /// <summary>
        /// Both revision strings start as "0", not empty, so an unset revision reads as the text
        /// zero.
        /// </summary>
        private string _REV = "0";
        private string _COMPDATA_REV = "0";
        private bool _HAS_ATTACHMENTS = false;
        private bool _OBSOLETE = false;
    }
}
