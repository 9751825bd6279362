using System.Windows.Media;
using PlayDesigner.Utilities;

namespace GraphicsHelper
{
    /// <summary>
    /// Colour and brush conversions. The colour work is done by PlayDesigner's ColorHelper.
    /// </summary>
    public static class Converter
    {
        #region Colors and Brushes

        /// <summary>
        /// Brush from a colour text such as #AARRGGBB, #RRGGBB or a colour name. Invalid text
        /// throws.
        /// </summary>
        public static Brush GetBrushFromHexString(string hexString)
        {
            return ColorHelper.GetBrushFromHexString(hexString);
        }

        /// <summary>
        /// Colour from a colour text such as #AARRGGBB, #RRGGBB or a colour name. Invalid text
        /// throws.
        /// </summary>
        public static Color GetColorFromHexString(string hexString)
        {
            return ColorHelper.GetColorFromHexString(hexString);
        }

        public static SolidColorBrush Convert_Color_To_SolidColorBrush(System.Drawing.Color color)
        {
            return ColorHelper.Convert_Color_To_SolidColorBrush(color);
        }

        #endregion
    }
}
