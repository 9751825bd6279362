/*
 * Stores viewport size, model dimensions, camera settings and a center point for a 3D view as
 * plain settable values. No member computes one value from another, except centerX, centerY and
 * centerZ, which read the components of Center. All numbers start at 0 and all points at the
 * origin, so any derived value, such as mCoeffecient or CameraPosition, must be worked out and
 * assigned by the caller.
 */
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures
{
    public class DataViewPort3D
    {
        private double _ViewportWidth = 0;
        private double _ViewportHeight = 0;
        private double _modelWidth = 0;
        private double _modelLength = 0;
        private double _modelHeight = 0;
        /// <summary>
        /// mW, mH, r, g and ad are stored as given, with no link to any other field.
        /// </summary>
        private double _mW = 0;
        private double _mH = 0;
        private double _mCoeffecient = 0;
        private double _ZDistance = 0;
        private double _r = 0;
        private double _g = 0;
        private double _ad = 0;
        /// <summary>
        /// ViewportRotationAngle and CameraAngle are stored as given; nothing here brings them into
        /// a range or fixes their unit.
        /// </summary>
        private double _ViewportRotationAngle = 0;
        private double _CameraDistance = 0;
        private double _CameraAngle = 0;
        /// <summary>
        /// Point3D is a struct, so CameraPosition, Target and Center return copies; a point read
        /// into a local and changed leaves the stored value alone until the whole point is assigned
        /// back.
        /// </summary>
        private Point3D _CameraPosition = new Point3D(0, 0, 0);
        private Point3D _CameraTarget = new Point3D(0, 0, 0);
        private double _CameraWidth = 0;
        private Point3D _Center = new Point3D(0, 0, 0);

        public double ViewportWidth
        {
            get { return _ViewportWidth; }
            set { _ViewportWidth = value; }
        }
        public double ViewportHeight
        {
            get { return _ViewportHeight; }
            set { _ViewportHeight = value; }
        }
        public double modelWidth
        {
            get { return _modelWidth; }
            set { _modelWidth = value; }
        }
        public double modelLength
        {
            get { return _modelLength; }
            set { _modelLength = value; }
        }
        public double modelHeight
        {
            get { return _modelHeight; }
            set { _modelHeight = value; }
        }
        public double mW
        {
            get { return _mW; }
            set { _mW = value; }
        }
        public double mH
        {
            get { return _mH; }
            set { _mH = value; }
        }
        public double mCoeffecient
        {
            get { return _mCoeffecient; }
            set { _mCoeffecient = value; }
        }
        public double ZDistance
        {
            get { return _ZDistance; }
            set { _ZDistance = value; }
        }
        public double r
        {
            get { return _r; }
            set { _r = value; }
        }
        public double g
        {
            get { return _g; }
            set { _g = value; }
        }
        public double ad
        {
            get { return _ad; }
            set { _ad = value; }
        }
        public double ViewportRotationAngle
        {
            get { return _ViewportRotationAngle; }
            set { _ViewportRotationAngle = value; }
        }
        public double CameraDistance
        {
            get { return _CameraDistance; }
            set { _CameraDistance = value; }
        }
        public double CameraAngle
        {
            get { return _CameraAngle; }
            set { _CameraAngle = value; }
        }
        public Point3D CameraPosition
        {
            get { return _CameraPosition; }
            set { _CameraPosition = value; }
        }
        /// <summary>
        /// Target reads and writes the _CameraTarget field.
        /// </summary>
        public Point3D Target
        {
            get { return _CameraTarget; }
            set { _CameraTarget = value; }
        }
        public double CameraWidth
        {
            get { return _CameraWidth; }
            set { _CameraWidth = value; }
        }
        public Point3D Center
        {
            get { return _Center; }
            set { _Center = value; }
        }
        /// <summary>
        /// Read-only shortcuts into Center: after Center = new Point3D(1, 2, 3), centerY returns 2.
        /// They have no setters, so moving the center means assigning Center.
        /// </summary>
        public double centerX { get { return Center.X; } }
        public double centerY { get { return Center.Y; } }
        public double centerZ { get { return Center.Z; } }
    }
}
