/*
 * Wraps a WPF Path and reports its geometry's bounding-box width and height, recomputed and
 * rounded on every read.
 */
using System;
using System.Windows.Shapes;

namespace PlayDesigner.Data_Structures
{
    public class UseZone
    {
        public UseZone(Path path)
        {
            Path = path;
        }

        public Path Path { get; private set; }

        public double Width
        {
            // Math.Round rounds halves to even, so 2.5 becomes 2.
            get { return Math.Round(Path.Data.Bounds.Width); }
        }

        public double Height
        {
            get { return Math.Round(Path.Data.Bounds.Height); }
        }
    }
}
