using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace MathHelper
{
    /// <summary>
    /// Plan angles and rotations. Angles are in degrees and turn the way WPF's RotateTransform
    /// does (clockwise on screen, Y pointing down).
    /// </summary>
    public static class Trigonometry
    {
        /// <summary>
        /// The angle that turns local +Y (the way the mate and attachment arrows are drawn) onto
        /// the vector, from 0 up to 360. For example, (0,1) gives 0, (-1,0) gives 90 and (1,0)
        /// gives 270.
        /// </summary>
        public static double VectorToAngle(Vector vector)
        {
            // The signed angle from (0,1) to the vector, as WPF's Vector.AngleBetween gives it:
            // atan2 of their cross and dot products.
            double cross = 0 * vector.Y - 1 * vector.X;
            double dot = 0 * vector.X + 1 * vector.Y;
            return AngleChk(Math.Atan2(cross, dot) * 180 / Math.PI);
        }

        /// <summary>
        /// Maps an angle into the 0–360 range. For example, -90 gives 270 and 450 gives 90. Note
        /// that -360 gives 360, not 0.
        /// </summary>
        public static double AngleChk(double angle)
        {
            return (angle % 360) + (angle < 0 ? 360 : 0);
        }

        /// <summary>
        /// Turns the point about the center by the given degrees, the same way Matrix.RotateAt
        /// turns it. For example, (10,0) about (0,0) by 90 gives (0,10).
        /// </summary>
        public static Point Orbit(Point point, Point center, double degrees)
        {
            Matrix m = Matrix.Identity;
            m.RotateAt(degrees, center.X, center.Y);
            return m.Transform(point);
        }

        /// <summary>
        /// Rounds both coordinates to the given decimals, so points that differ only by
        /// floating-point drift compare equal.
        /// </summary>
        public static Point RoundPoint(Point point, int decimals)
        {
            return new Point(Math.Round(point.X, decimals), Math.Round(point.Y, decimals));
        }

        /// <summary>
        /// The render transform text of a component turned by rotation about its insertion point,
        /// as saved in the design file: the matrix terms "M11,M12,M21,M22,OffsetX,OffsetY" (or
        /// "Identity"), readable by Transform.Parse. The matrix turns by -rotation, as the design
        /// panel does (PanelControl2D.MatingRules).
        /// </summary>
        public static string CalculateTransform(Point insertionPoint, double rotation)
        {
            Matrix m = Matrix.Identity;
            m.RotateAt(-rotation, insertionPoint.X, insertionPoint.Y);
            return m.ToString(CultureInfo.InvariantCulture);
        }
    }
}
