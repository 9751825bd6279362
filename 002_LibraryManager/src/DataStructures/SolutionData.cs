/*
 * Gathers environment, solution name, library URL and the support and library paths for the IT,
 * internal and rep locations into one object. The private constructor sets each property from the
 * static member of the same name in Utilities at build time. ReadSolutionDataFile is the only way
 * to get an instance. It reads no file and returns a new object on each call, so a later change to
 * the static values is seen only by instances built after it.
 */
namespace LibraryManager.DataStructures
{
    public class SolutionData
    {
        public string Environment { get; set; }
        public string SolutionName { get; set; }
        public string LibraryURL { get; set; }
        public string LibraryLocalMinPath { get; set; }
        public string SupportURLIT { get; set; }
        public string SupportURLInternal { get; set; }
        public string SupportURLReps { get; set; }
        public string SupportPathIT { get; set; }
        public string SupportPathInternal { get; set; }
        public string SupportPathReps { get; set; }
        public string LibraryPathIT { get; set; }
        public string LibraryPathInternal { get; set; }
        public string LibraryPathReps { get; set; }

        /// <summary>
        /// Properties are settable, so a caller can change one instance without touching the
        /// Utilities values or other instances.
        /// </summary>
        private SolutionData()
        {
            Environment = LibraryManager.Utilities.Utilities.Environment;
            SolutionName = LibraryManager.Utilities.Utilities.SolutionName;
            LibraryURL = LibraryManager.Utilities.Utilities.LibraryURL;
            LibraryLocalMinPath = LibraryManager.Utilities.Utilities.LibraryLocalMinPath;
            SupportURLIT = LibraryManager.Utilities.Utilities.SupportURLIT;
            SupportURLInternal = LibraryManager.Utilities.Utilities.SupportURLInternal;
            SupportURLReps = LibraryManager.Utilities.Utilities.SupportURLReps;
            SupportPathIT = LibraryManager.Utilities.Utilities.SupportPathIT;
            SupportPathInternal = LibraryManager.Utilities.Utilities.SupportPathInternal;
            SupportPathReps = LibraryManager.Utilities.Utilities.SupportPathReps;
            LibraryPathIT = LibraryManager.Utilities.Utilities.LibraryPathIT;
            LibraryPathInternal = LibraryManager.Utilities.Utilities.LibraryPathInternal;
            LibraryPathReps = LibraryManager.Utilities.Utilities.LibraryPathReps;
        }

        /// <summary>
        /// Nothing is cached, so each call pays for thirteen property reads and returns a separate
        /// object.
        /// </summary>
        public static SolutionData ReadSolutionDataFile()
        {
            return new SolutionData();
        }
    }
}
