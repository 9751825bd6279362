/*
 * Plain record of an item's name, file name, material and prefix, each null until set.
 */
namespace LibraryManager.DataStructures
{
    public class ColorableItem
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public string Material { get; set; }
        public string Prefix { get; set; }
    }
}
