/*
 * Holds the one shared set of criteria and results for the local .kcd search, reached through
 * Instance. The private constructor stops any other instance from being made, so every reader and
 * writer sees the same values. Criteria stay set between searches until something changes them.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The one shared set of criteria of the local .kcd search, and the files it found. A count
    /// or size of 0 and an empty text mean "any".
    /// </summary>
    public class SearchInformation
    {
        private static readonly SearchInformation _Instance = new SearchInformation();

        /// <summary>
        /// Private, so Instance is the only way to reach the criteria.
        /// </summary>
        private SearchInformation()
        {
        }

        public static SearchInformation Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// The folder the search starts from; SearchSubDirectories decides whether its subfolders
        /// are searched too.
        /// </summary>
        public string RootDirectory { get; set; } = string.Empty;
        public bool SearchSubDirectories { get; set; }
        /// <summary>
        /// Starts empty. Nothing in this class clears it, so it keeps whatever was last put into
        /// it.
        /// </summary>
        public List<string> FoundFiles { get; set; } = new List<string>();

        public string ProjectName { get; set; } = string.Empty;
        public string ProjectNumber { get; set; } = string.Empty;
        public string StructureNumber { get; set; } = string.Empty;
        public string SystemType { get; set; } = string.Empty;
        public string AgeRange { get; set; } = string.Empty;
        public string LockState { get; set; } = string.Empty;

        public int ElevatedCount { get; set; }
        public int AccessibleCount { get; set; }
        public int RampAccessibleCount { get; set; }
        public int GroundCount { get; set; }
        public int TypeCount { get; set; }

        public int MaxUseZoneLength { get; set; }
        public int MaxUseZoneWidth { get; set; }
        public int MinPrice { get; set; }
        public int MaxPrice { get; set; }

        /// <summary>
        /// Starts as an empty dictionary keyed by string.
        /// </summary>
        public Dictionary<string, ComponentData> SpecificEventsList { get; set; } = new Dictionary<string, ComponentData>();
    }
}
