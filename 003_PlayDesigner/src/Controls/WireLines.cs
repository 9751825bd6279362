using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Controls
{
    /// <summary>
    /// Straight lines in a 3D scene (crosshairs, marks, selection boxes). Lines holds the end points
    /// in pairs, one pair per line; an unpaired last point is not drawn. Each line is drawn as a
    /// thin square bar of Thickness scene units, in Color, so it shows from every side. Tag lets
    /// the viewports find their temporary lines again.
    /// </summary>
    public class WireLines : ModelVisual3D
    {
        private Point3DCollection _lines = new Point3DCollection();
        private Color _color = Colors.Black;
        private double _thickness = 1.0;

        public WireLines()
        {
            _lines.Changed += Lines_Changed;
            Rebuild();
        }

        #region Properties
        public Point3DCollection Lines
        {
            get { return _lines; }
            set
            {
                if (_lines != null && !_lines.IsFrozen)
                    _lines.Changed -= Lines_Changed;
                _lines = value ?? new Point3DCollection();
                if (!_lines.IsFrozen)
                    _lines.Changed += Lines_Changed;
                Rebuild();
            }
        }

        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                Rebuild();
            }
        }

        public double Thickness
        {
            get { return _thickness; }
            set
            {
                _thickness = value;
                Rebuild();
            }
        }

        public object Tag { get; set; }
        #endregion

        private void Lines_Changed(object sender, EventArgs e)
        {
            Rebuild();
        }

        /// <summary>
        /// Builds one mesh holding a four-sided bar around every line.
        /// </summary>
        private void Rebuild()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            double half = _thickness / 2.0;

            for (int i = 0; i + 1 < _lines.Count; i += 2)
            {
                Point3D start = _lines[i];
                Point3D end = _lines[i + 1];
                Vector3D direction = end - start;
                if (direction.Length == 0)
                    continue;
                direction.Normalize();

                // Two directions across the line: any vector not along it gives the first.
                Vector3D helper = Math.Abs(direction.Y) < 0.9 ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0);
                Vector3D side1 = Vector3D.CrossProduct(direction, helper);
                side1.Normalize();
                Vector3D side2 = Vector3D.CrossProduct(direction, side1);
                side1 *= half;
                side2 *= half;

                int first = mesh.Positions.Count;
                Vector3D[] corners = { side1 + side2, side1 - side2, -side1 - side2, -side1 + side2 };
                foreach (Vector3D corner in corners)
                {
                    mesh.Positions.Add(start + corner);
                    mesh.Positions.Add(end + corner);
                }

                // Each side of the bar joins corner k and corner k+1 at both ends.
                for (int k = 0; k < 4; k++)
                {
                    int a = first + 2 * k;
                    int b = first + 2 * ((k + 1) % 4);
                    mesh.TriangleIndices.Add(a);
                    mesh.TriangleIndices.Add(a + 1);
                    mesh.TriangleIndices.Add(b);
                    mesh.TriangleIndices.Add(b);
                    mesh.TriangleIndices.Add(a + 1);
                    mesh.TriangleIndices.Add(b + 1);
                }
            }

            Material material = new DiffuseMaterial(new SolidColorBrush(_color));
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }
    }
}
