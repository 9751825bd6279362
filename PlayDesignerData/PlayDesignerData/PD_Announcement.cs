using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PlayDesignerData
{
    /// <summary>
    /// An announcement shown to the users at start: its header line and who sees it. Its lines are
    /// PD_Announcement_Subdata rows whose Key is this ID. The From-string helpers turn the texts of
    /// the announcement tables into WPF values.
    /// </summary>
    public class PD_Announcement
    {
        #region Properties
        public string ID { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public string Date { get; set; } = string.Empty;
        public string Header { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string Users { get; set; } = string.Empty;
        public int FontSize { get; set; } = 12;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public Brush FontColor { get; set; } = Brushes.Black;
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
        #endregion

        #region Conversions
        /// <summary>
        /// The font weight named by the text (Bold, Normal...); Normal when the text names none.
        /// </summary>
        public FontWeight GetFontWeightFromString(string fontWeight)
        {
            try
            {
                return (FontWeight)new FontWeightConverter().ConvertFromInvariantString(fontWeight);
            }
            catch
            {
                return FontWeights.Normal;
            }
        }

        /// <summary>
        /// The font family named by the text.
        /// </summary>
        public FontFamily GetFontFamilyFromString(string fontFamily)
        {
            return new FontFamily(fontFamily);
        }

        /// <summary>
        /// The line type named by the text in any letter case (LIST, HYPERLINK, BUTTON, IMAGE);
        /// LIST, a plain text line, when the text names none.
        /// </summary>
        public LineTypeEnum GetLineTypeFromString(string lineType)
        {
            LineTypeEnum result;
            if (Enum.TryParse((lineType ?? string.Empty).Trim(), true, out result) && Enum.IsDefined(typeof(LineTypeEnum), result))
                return result;
            return LineTypeEnum.LIST;
        }

        /// <summary>
        /// A margin from its stored text: four comma-separated numbers, e.g. "5,0,0,2" gives
        /// Thickness(5,0,0,2). Any other count gives a zero margin, and a part that does not parse
        /// becomes 0 (the same rule as the announcement editor).
        /// </summary>
        public Thickness GetThicknessFromString(string margin)
        {
            string[] parts = (margin ?? string.Empty).Split(',');
            if (parts.Length != 4)
                return new Thickness(0);

            double[] values = parts.Select(p =>
            {
                double value;
                double.TryParse(p, out value);
                return value;
            }).ToArray();
            return new Thickness(values[0], values[1], values[2], values[3]);
        }
        #endregion
    }
}
