namespace PlayDesignerData.ROTO
{
    /// <summary>
    /// One tube section of a roto component (a TubeSection of RotoData.xml): the component file, the
    /// section's name, trim/drill note and colour prefix, its number within the component (Tag,
    /// from 1) and, in part lists, its colour.
    /// </summary>
    public class TubeDataClass
    {
        public string Filename { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string TrimDrill { get; set; } = string.Empty;
        public string Prefix { get; set; } = string.Empty;
        public int Tag { get; set; }
        public string ColorValue { get; set; } = string.Empty;
    }
}
