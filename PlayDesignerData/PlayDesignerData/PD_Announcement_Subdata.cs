using System.Windows;
using System.Windows.Media;

namespace PlayDesignerData
{
    /// <summary>
    /// One line of an announcement: the announcement it belongs to (Key), its place, how it is shown
    /// and its content (text, "text|link", "caption|action" or an image address).
    /// </summary>
    public class PD_Announcement_Subdata
    {
        public string ID { get; set; } = string.Empty;
        public string Key { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public LineTypeEnum LineType { get; set; } = LineTypeEnum.LIST;
        public string RowNumber { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        public Thickness Margin { get; set; } = new Thickness(0);
        public int Width { get; set; }
        public int Height { get; set; }
        public int FontSize { get; set; } = 12;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public Brush FontColor { get; set; } = Brushes.Black;
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
    }
}
