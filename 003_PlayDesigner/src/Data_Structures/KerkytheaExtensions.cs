/*
 * Turns WPF points, vectors and colors into space-separated number text for a scene file. Each
 * overload formats with the invariant culture, so decimals always use '.' and never the user's
 * locale separator, and no separator other than a single space appears between values.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures
{
    // extensions to format values as Kerkythea strings
    public static class KerkytheaExtensions
    {
        public static string ToKerkytheaString(this Point p)
        {
            // Unlike the 3D overloads, X and Y are written with no fixed digit count, so (1.5, 2)
            // comes out as "1.5 2".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.X, p.Y);
        }
        public static string ToKerkytheaString(this Point3D p)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000}", p.X, p.Y, p.Z);
        }
        public static string ToKerkytheaString(this Vector3D p)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000}", p.X, p.Y, p.Z);
        }
        public static string ToKerkytheaString(this Color c)
        {
            // Each 0–255 byte channel is scaled to 0..1: R=255 gives 1.000000 and R=128 gives
            // 0.501961. Alpha is not written.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000} {2:0.000000}",
                c.R / 255.0, c.G / 255.0, c.B / 255.0);
        }
    }
}
