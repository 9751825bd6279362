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

        /// <summary>
        /// A new opaque brush of the brush's colour; only a SolidColorBrush is accepted.
        /// </summary>
        public static SolidColorBrush Convert_Brush_To_SolidColorBrush(Brush brush)
        {
            return ColorHelper.Convert_Brush_To_SolidColorBrush(brush);
        }

        /// <summary>
        /// The opaque drawing colour of a SolidColorBrush.
        /// </summary>
        public static System.Drawing.Color Convert_Brush_To_Color(Brush brush)
        {
            return ColorHelper.Convert_Brush_To_Color(brush);
        }

        public static SolidColorBrush Convert_Color_To_SolidColorBrush(System.Drawing.Color color)
        {
            return ColorHelper.Convert_Color_To_SolidColorBrush(color);
        }

        public static SolidColorBrush Convert_Color_To_SolidColorBrush(Color color)
        {
            return ColorHelper.Convert_Color_To_SolidColorBrush(color);
        }

        #endregion
    }
}
