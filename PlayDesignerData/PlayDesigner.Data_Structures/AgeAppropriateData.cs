/*
 * Holds age-related settings for a design: a map from each eAgeRange name to a "No" flag by
 * default, plus three string-keyed integer maps for minimum, maximum and preferred design height,
 * which start empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    public class AgeAppropriateData
    {
        /// <summary>
        /// Adds one key per name in eAgeRange, each with the value "No". Enum names are unique, so
        /// Add never meets a duplicate key.
        /// </summary>
        private static Dictionary<string, string> GetAgeRangeEnumerations()
        {
            Dictionary<string, string> Ages = new Dictionary<string, string>();
            List<string> AgeRanges = System.Enum.GetNames(typeof(eAgeRange)).ToList<string>();

            foreach(string ar in AgeRanges)
            {
                Ages.Add(ar, "No");
            }

            return Ages;
        }

        /// <summary>
        /// The static builder runs for each new instance, so every object gets its own dictionary
        /// rather than sharing one. The setter can replace the map with one whose keys differ from
        /// the enum names.
        /// </summary>
        private Dictionary<string, string> _AllowedForAges = GetAgeRangeEnumerations();
        public Dictionary<string, string> AgeAppropriateFor
        {
            get { return _AllowedForAges; }
            set { _AllowedForAges = value; }
        }

        /// <summary>
        /// The setter is private, so outside code can change the map's entries but cannot replace
        /// the map; the maximum and preferred height maps below follow the same rule.
        /// </summary>
        private Dictionary<string, int> _MinDesignHeight = new Dictionary<string, int>();
        public Dictionary<string, int> MinDesignHeight
        {
            get { return _MinDesignHeight; }
            private set { _MinDesignHeight = value; }
        }

        private Dictionary<string, int> _MaxDesignHeight = new Dictionary<string, int>();
        public Dictionary<string, int> MaxDesignHeight
        {
            get { return _MaxDesignHeight; }
            private set { _MaxDesignHeight = value; }
        }

        private Dictionary<string, int> _PrefDesignHeight = new Dictionary<string, int>();
        public Dictionary<string, int> PrefDesignHeight
        {
            get { return _PrefDesignHeight; }
            private set { _PrefDesignHeight = value; }
        }
    }
}
