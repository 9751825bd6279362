/*
 * Static helpers that move colors between the System.Drawing and WPF System.Windows.Media types,
 * parse color text into WPF colors or brushes, and turn a bitmap gray. Conversions toward
 * System.Drawing.Color and into a new SolidColorBrush drop the alpha channel and give fully opaque
 * colors. The exceptions are ConvertDrawingColorToBrush and the private
 * ConvertDrawingColorToMediaColor, which keep alpha.
 */
using System.Linq;
using System.Windows.Media;

using System.Windows.Controls;
using System.Windows;

namespace PlayDesigner.Utilities
{
    public static class ColorHelper 
    {
        private static System.Windows.Media.Color ConvertDrawingColorToMediaColor(System.Drawing.Color dc)
        {
            byte A = dc.A;
            byte R = dc.R;
            byte G = dc.G;
            byte B = dc.B;

            return System.Windows.Media.Color.FromArgb(A, R, G, B);
        }

        // Converts a System.Drawing.Color to SolidColorBrush
        public static System.Windows.Media.Brush ConvertDrawingColorToBrush(System.Drawing.Color dc)
        {
            byte A = dc.A;
            byte R = dc.R;
            byte G = dc.G;
            byte B = dc.B;

            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(A, R, G, B));
        }

        /// <summary>
        /// Reads only the brush's Color, so its alpha and the brush's Opacity are lost. A null
        /// brush throws.
        /// </summary>
        public static System.Drawing.Color Convert_SolidColorBrush_To_Color(System.Windows.Media.SolidColorBrush color)
        {
            byte R = color.Color.R;
            byte G = color.Color.G;
            byte B = color.Color.B;

            return System.Drawing.Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// The hard cast throws InvalidCastException for any brush that is not a SolidColorBrush,
        /// such as a gradient brush.
        /// </summary>
        public static System.Drawing.Color Convert_Brush_To_Color(this System.Windows.Media.Brush color)
        {
            byte R = ((System.Windows.Media.SolidColorBrush)color).Color.R;
            byte G = ((System.Windows.Media.SolidColorBrush)color).Color.G;
            byte B = ((System.Windows.Media.SolidColorBrush)color).Color.B;

            return System.Drawing.Color.FromArgb(R, G, B);
        }

        public static System.Windows.Media.SolidColorBrush Convert_Color_To_SolidColorBrush(System.Drawing.Color color)
        {
            byte R = color.R;
            byte G = color.G;
            byte B = color.B;
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(R, G, B));
        }

        public static System.Windows.Media.SolidColorBrush Convert_Color_To_SolidColorBrush(System.Windows.Media.Color color)
        {
            byte R = color.R;
            byte G = color.G;
            byte B = color.B;
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(R, G, B));
        }

        /// <summary>
        /// With the as cast, a non-solid brush becomes null and the first property read throws
        /// NullReferenceException. The result is always a new brush, never the one passed in.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush Convert_Brush_To_SolidColorBrush(this System.Windows.Media.Brush color)
        {
            byte R = (color as System.Windows.Media.SolidColorBrush).Color.R;
            byte G = (color as System.Windows.Media.SolidColorBrush).Color.G;
            byte B = (color as System.Windows.Media.SolidColorBrush).Color.B;



            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(R, G, B));
        }

        /// <summary>
        /// Returns Color value from a hexadecimal color text such as #AARRGGBB
        /// </summary>
        /// <param name="hexString">HexDecimal Color</param>
        /// <returns>Color</returns>
        public static System.Windows.Media.Color GetColorFromHexString(string hexString)
        {
            System.Windows.Media.ColorConverter cc = new System.Windows.Media.ColorConverter();
            // Accepts any text ColorConverter can parse, including #RRGGBB as well as #AARRGGBB.
            // Text it cannot parse throws instead of yielding a default color.
            System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hexString);

           
            return color;
        }

        /// <summary>
        /// Returns Brush value from a hexadecimal color text such as #AARRGGBB
        /// </summary>
        /// <param name="hexString">HexDecimal Color</param>
        /// <returns>Brush</returns>
        public static System.Windows.Media.Brush GetBrushFromHexString(this string hexString)
        {
            System.Windows.Media.Brush brush = System.Windows.Media.Brushes.Transparent;
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            // Parses with BrushConverter, so the Transparent starting value is only kept if no
            // exception is thrown and parsing returns it.
            brush = (System.Windows.Media.Brush)converter.ConvertFromString(hexString);

            return brush;
        }

        /// <summary>
        /// Changes the passed bitmap in place and returns that same object. Each pixel becomes the
        /// integer average of its channels, so (255, 0, 0) turns into (85, 85, 85), and alpha is
        /// reset to opaque. GetPixel and SetPixel are called once per pixel.
        /// </summary>
        public static System.Drawing.Bitmap GrayScale(System.Drawing.Bitmap Bmp)
        {
            int rgb;
            System.Drawing.Color c;

            for (int y = 0; y < Bmp.Height; y++)
                for (int x = 0; x < Bmp.Width; x++)
                {
                    c = Bmp.GetPixel(x, y);
                    rgb = (c.R + c.G + c.B) / 3;
                    Bmp.SetPixel(x, y, System.Drawing.Color.FromArgb(rgb, rgb, rgb));
                }
            return Bmp;
        }
    }
}
