using System;
using System.Windows;
using System.Reflection;


namespace PlayDesigner.Data_Structures
{
    static class Global
    {      
        /// Creates a new pack URI using the specified assembly and resource path ending with and WITHOUT a '/' and extension
        public static Uri MakePackUri(string relativeFile)
        {
            string uriString = "pack://application:,,,/" + AssemblyShortName + ";component/" + relativeFile;
            // Throws UriFormatException when the built string is not a valid URI.
            return new Uri(uriString);
        }

        // This string must be the short name of the assembly in order to be used in a pack URI.
        // This could be done more flexibly by extracting the short name out of the full name,
        // which is dependent on the executing assembly having being loaded through Assembly.Load
        // instead of being an AppDomain default assembly.
        private static string _assemblyShortName;
        private static string AssemblyShortName
        {
            get
            {
                // Worked out once on first use and cached. There is no lock, so two threads may
                // both compute it, but they store the same value.
                if (_assemblyShortName == null)
                {
                    Assembly a = typeof(Global).Assembly;

                    // Pull out the short name.
                    _assemblyShortName = a.ToString().Split(',')[0];
                }
                return _assemblyShortName;
            }
        }
    }
}
