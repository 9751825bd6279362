using System.Windows;

namespace PlayDesignerData
{
    /// <summary>
    /// The custom text or graphic of one side of a custom panel.
    /// </summary>
    public class CustomData
    {
        public string CustomText { get; set; } = string.Empty;
        public string CustomGraphicFilename { get; set; } = string.Empty;
        public HorizontalAlignment Justification { get; set; } = HorizontalAlignment.Center;
        public double FontSize { get; set; }
        public string FontFamily { get; set; } = string.Empty;
        public string Template { get; set; } = string.Empty;
        public string Notes { get; set; } = string.Empty;
    }
}
