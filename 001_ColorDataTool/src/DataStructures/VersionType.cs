/*
 * Collects version information in nine lists of strings and four plain strings. The lists start as
 * new empty lists and the strings as empty, so a new instance can be iterated and read without
 * null checks until a setter stores null. The class has no methods: callers add to the lists
 * through the getters, which hand back the live list, or swap a whole list through a setter.
 * Nothing relates the lists to one another, so their lengths and contents can diverge.
 */
using System.Collections.Generic;

namespace ColorDataTool.DataStructures
{
    public class VersionType
    {
        #region Getters / Setters

        /// <summary>
        /// Because the getter returns the stored list itself, Add or Clear on it changes this
        /// instance, and a list assigned through the setter is shared with whoever passed it in.
        /// </summary>
        private List<string> _Application_Version_Cue = new List<string>();
        public List<string> Application_Version_Cue
        {
            get
            {
                return _Application_Version_Cue;
            }
            set
            {
                _Application_Version_Cue = value;
            }
        }

        /// <summary>
        /// The Internal version, filename and date lists are separate. A caller pairing them by
        /// index must check Count first: if the version list has 3 items and the date list has 2,
        /// reading index 2 of the date list throws ArgumentOutOfRangeException.
        /// </summary>
        private List<string> _Internal_Application_Version_Cue = new List<string>();
        public List<string> Internal_Application_Version_Cue
        {
            get
            {
                return _Internal_Application_Version_Cue;
            }
            set
            {
                _Internal_Application_Version_Cue = value;
            }
        }

        private List<string> _Internal_Application_Filename_Cue = new List<string>();
        public List<string> Internal_Application_Filename_Cue
        {
            get
            {
                return _Internal_Application_Filename_Cue;
            }
            set
            {
                _Internal_Application_Filename_Cue = value;
            }
        }

        private List<string> _Internal_Application_Date_Cue = new List<string>();
        public List<string> Internal_Application_Date_Cue
        {
            get
            {
                return _Internal_Application_Date_Cue;
            }
            set
            {
                _Internal_Application_Date_Cue = value;
            }
        }

        /// <summary>
        /// The IT version, filename and date lists follow the same pattern as the Internal ones,
        /// with no shared length or ordering enforced.
        /// </summary>
        private List<string> _IT_Application_Version_Cue = new List<string>();
        public List<string> IT_Application_Version_Cue
        {
            get
            {
                return _IT_Application_Version_Cue;
            }
            set
            {
                _IT_Application_Version_Cue = value;
            }
        }

        private List<string> _IT_Application_Filename_Cue = new List<string>();
        public List<string> IT_Application_Filename_Cue
        {
            get
            {
                return _IT_Application_Filename_Cue;
            }
            set
            {
                _IT_Application_Filename_Cue = value;
            }
        }

        private List<string> _IT_Application_Date_Cue = new List<string>();
        public List<string> IT_Application_Date_Cue
        {
            get
            {
                return _IT_Application_Date_Cue;
            }
            set
            {
                _IT_Application_Date_Cue = value;
            }
        }

        private List<string> _Library_Version_Cue = new List<string>();
        public List<string> Library_Version_Cue
        {
            get
            {
                return _Library_Version_Cue;
            }
            set
            {
                _Library_Version_Cue = value;
            }
        }

        /// <summary>
        /// The launcher and library lists stand alone, with no link to the application lists above.
        /// </summary>
        private List<string> _Launcher_Version_Cue = new List<string>();
        public List<string> Launcher_Version_Cue
        {
            get
            {
                return _Launcher_Version_Cue;
            }
            set
            {
                _Launcher_Version_Cue = value;
            }
        }

        /// <summary>
        /// The updated and update size values are text, empty by default; a size must be parsed
        /// before arithmetic, and empty text will not parse.
        /// </summary>
        private string _Application_Updated = string.Empty;
        public string Application_Updated
        {
            get
            {
                return _Application_Updated;
            }
            set
            {
                _Application_Updated = value;
            }
        }

        private string _Application_Update_Size = string.Empty;
        public string Application_Update_Size
        {
            get
            {
                return _Application_Update_Size;
            }
            set
            {
                _Application_Update_Size = value;
            }
        }

        private string _Library_Updated = string.Empty;
        public string Library_Updated
        {
            get
            {
                return _Library_Updated;
            }
            set
            {
                _Library_Updated = value;
            }
        }

        private string _Library_Update_Size = string.Empty;
        public string Library_Update_Size
        {
            get
            {
                return _Library_Update_Size;
            }
            set
            {
                _Library_Update_Size = value;
            }
        }
        #endregion
    }
}
