using System.Windows.Media;

namespace PlayDesignerData.COLOR
{
    /// <summary>
    /// A colour group, read from a ColorGroup element. GroupColor is the swatch colour the tool
    /// shows for the group's rows.
    /// </summary>
    public class ColorGroupType
    {
        #region Getters / Setters
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Material { get; set; } = string.Empty;
        public string DefaultColor { get; set; } = string.Empty;
        public Brush GroupColor { get; set; } = Brushes.White;
        #endregion
    }
}
