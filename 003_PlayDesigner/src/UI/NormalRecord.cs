/*
 * Holds a mutable set of six doubles and two 3D vectors, each behind a property with a private
 * backing field and no checks or change notification.
 */
using System.Windows;

using GraphicsHelper;
using HelixToolkit.Wpf;

namespace PlayDesigner.UI
{
    /// <summary>
    /// A class, so every holder of a reference sees property changes made through any other.
    /// </summary>
    public class NormalRecord
    {
        private double _u1 = 0.0;
        public double u1 { get { return this._u1; } set { _u1 = value; } }

        private double _u2 = 0.0;
        public double u2 { get { return this._u2; } set { _u2 = value; } }

        private double _u3 = 0.0;
        public double u3 { get { return this._u3; } set { _u3 = value; } }

        private double _v1TexCoord = 0.0;
        public double v1TexCoord { get { return this._v1TexCoord; } set { this._v1TexCoord = value; } }

        private double _v2TexCoord = 0.0;
        public double v2TexCoord { get { return this._v2TexCoord; } set { this._v2TexCoord = value; } }

        private double _v3TexCoord = 0.0;
        public double v3TexCoord { get { return this._v3TexCoord; } set { this._v3TexCoord = value; } }

        private System.Windows.Media.Media3D.Vector3D _normal = default(System.Windows.Media.Media3D.Vector3D);
        /// <summary>
        /// Vector3D is a struct, so this getter returns a copy; to change one component, read the
        /// vector, edit it and assign it back.
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D normal { get { return this._normal; } set { this._normal = value; } }

        private System.Windows.Media.Media3D.Vector3D _N = default(System.Windows.Media.Media3D.Vector3D);
        public System.Windows.Media.Media3D.Vector3D N { get { return this._N; } set { this._N = value; } }
    }
}
