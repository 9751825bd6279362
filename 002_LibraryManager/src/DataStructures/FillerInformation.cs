/*
 * Holds two settable values: a LongLength flag and a Height.
 */
namespace LibraryManager.DataStructures
{
    public class FillerInformation
    {
        public bool LongLength { get; set; }
        public double Height { get; set; }
    }
}
