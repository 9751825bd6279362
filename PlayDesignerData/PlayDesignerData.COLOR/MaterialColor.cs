using System.Windows.Media;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// One colour of a material palette, read from a Color element of a MaterialColor: Name is its
    /// Name attribute, Value the element's hex text. FullName and Category come from the optional
    /// attributes of those names (FullName defaults to Name).
    /// </summary>
    public class MaterialColor
    {
        #region Getters / Setters
        public string Name { get; set; } = string.Empty;
        public string FullName { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public Color Value { get; set; }
        #endregion
    }
}
