using System.Windows;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One footing hole of the site plan with its distances from the origin, each as a number and
    /// as text in feet-inches, inches and metres. X and Y are those of Point.
    /// </summary>
    public class XYD
    {
        public int HoleNumber { get; set; }

        public Point Point { get; set; }

        public Point LocalPoint { get; set; }

        public double X
        {
            get { return Point.X; }
        }

        public double Y
        {
            get { return Point.Y; }
        }

        public Component2D Structure2D { get; set; }

        public FootingPoint Footing_Point { get; set; } = new FootingPoint();

        public double X_Distance { get; set; }
        public double Y_Distance { get; set; }
        public double Diag_Distance { get; set; }

        public string X_DistanceText { get; set; } = string.Empty;
        public string Y_DistanceText { get; set; } = string.Empty;
        public string Diag_DistanceText { get; set; } = string.Empty;

        public string X_Inch_DistanceText { get; set; } = string.Empty;
        public string Y_Inch_DistanceText { get; set; } = string.Empty;
        public string Diag_Inch_DistanceText { get; set; } = string.Empty;

        public string X_M_DistanceText { get; set; } = string.Empty;
        public string Y_M_DistanceText { get; set; } = string.Empty;
        public string Diag_M_DistanceText { get; set; } = string.Empty;
    }
}
