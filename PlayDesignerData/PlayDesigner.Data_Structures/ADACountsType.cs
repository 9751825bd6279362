/*
 * Holds sixteen integer counters in three groups of five (unprefixed, O-prefixed and R-prefixed)
 * plus a separate UI value, all starting at zero. Each is a plain get/set property over a private
 * field, with no validation or link between fields. Empty reads only the unprefixed group, Clear
 * resets every counter, and ClearOverrides resets only the O-prefixed group.
 */
namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Mutable value holder with no constructor logic, so any caller holding a reference can change
    /// any counter at any time.
    /// </summary>
    public class ADACountsType
    {
        /// <summary>
        /// The setter accepts any int, including negative values; no range check is made here.
        /// </summary>
        public int EC
        {
            set
            {
                _EC = value;
            }
            get
            {
                return (_EC);
            }
        }
    
        public int AC
        {
            set
            {
                _AC = value;
            }
            get
            {
                return (_AC);
            }
        }


        public int RC
        {
            set
            {
                _RC = value;
            }
            get
            {
                return (_RC);
            }
        }

        public int GC
        {
            set
            {
                _GC = value;
            }
            get
            {
                return (_GC);
            }
        }

        public int TC
        {
            set
            {
                _TC = value;
            }
            get
            {
                return (_TC);
            }
        }

        /// <summary>
        /// First of the O-prefixed group, stored separately from EC; setting one never changes the
        /// other in this class.
        /// </summary>
        public int OEC
        {
            set
            {
                _OEC = value;
            }
            get
            {
                return (_OEC);
            }
        }

        public int OAC
        {
            set
            {
                _OAC = value;
            }
            get
            {
                return (_OAC);
            }
        }
        public int ORC
        {
            set
            {
                _ORC = value;
            }
            get
            {
                return (_ORC);
            }
        }

        public int OGC
        {
            set
            {
                _OGC = value;
            }
            get
            {
                return (_OGC);
            }
        }

        public int OTC
        {
            set
            {
                _OTC = value;
            }
            get
            {
                return (_OTC);
            }
        }

        /// <summary>
        /// First of the R-prefixed group, which Clear resets but ClearOverrides leaves untouched.
        /// </summary>
        public int REC
        {
            set
            {
                _REC = value;
            }
            get
            {
                return (_REC);
            }
        }

        public int RAC
        {
            set
            {
                _RAC = value;
            }
            get
            {
                return (_RAC);
            }
        }
        public int RRC
        {
            set
            {
                _RRC = value;
            }
            get
            {
                return (_RRC);
            }
        }

        public int RGC
        {
            set
            {
                _RGC = value;
            }
            get
            {
                return (_RGC);
            }
        }

        public int RTC
        {
            set
            {
                _RTC = value;
            }
            get
            {
                return (_RTC);
            }
        }

        /// <summary>
        /// UI belongs to no group: only Clear resets it, and Empty ignores it.
        /// </summary>
        public int UI
        {
            set
            {
                _UI = value;
            }
            get
            {
                return (_UI);
            }
        }

        public bool Empty {
            get {
                // Only the five unprefixed counts decide the result. For example, with all five at
                // zero and OEC = 3, Empty is true; with AC = 1, it is false.
                if (EC == 0 && AC == 0 && RC == 0 && GC == 0 & TC == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Zero initializers mean a newly created instance reports Empty as true.
        /// </summary>
        private int _EC=0;
        private int _AC = 0;
        private int _RC = 0;
        private int _GC = 0;
        private int _TC = 0;

        private int _OEC = 0;
        private int _OAC = 0;
        private int _ORC = 0;
        private int _OGC = 0;
        private int _OTC = 0;

        private int _REC = 0;
        private int _RAC = 0;
        private int _RRC = 0;
        private int _RGC = 0;
        private int _RTC = 0;

        private int _UI = 0;

        /// <summary>
        /// Writes the backing fields directly rather than going through the setters, and afterwards
        /// Empty is true.
        /// </summary>
        public void Clear() {
            _EC = 0;
            _AC = 0;
            _RC = 0;
            _GC = 0;
            _TC = 0;
            _OEC = 0;
            _OAC = 0;
            _ORC = 0;
            _OGC = 0;
            _OTC = 0;
            _REC = 0;
            _RAC = 0;
            _RRC = 0;
            _RGC = 0;
            _RTC = 0;
            _UI = 0;
        }

        /// <summary>
        /// Empty's result does not change here, since it never reads the O-prefixed fields.
        /// </summary>
        public void ClearOverrides()
        {
            _OEC = 0;
            _OAC = 0;
            _ORC = 0;
            _OGC = 0;
            _OTC = 0;
        }
    }
}
