namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// One section of a twister roto component (a TwisterSection of RotoData.xml): the component
    /// file, the section's name and colour prefix, its number within the component (Tag, from 1)
    /// and, in part lists, its colour.
    /// </summary>
    public class TwisterDataClass
    {
        public string Filename { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Prefix { get; set; } = string.Empty;
        public int Tag { get; set; }
        public string ColorValue { get; set; } = string.Empty;
    }
}
