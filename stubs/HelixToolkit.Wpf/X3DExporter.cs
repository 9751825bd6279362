// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Writes the meshes of a viewport as an X3D scene: one Shape per mesh, its positions placed by
    /// their transforms in an IndexedTriangleSet, with the diffuse colour as its Material.
    /// </summary>
    public class X3DExporter
    {
        public void Export(Viewport3D viewport, Stream stream)
        {
            Write(ViewportModels.GetMeshes(viewport), stream);
        }

        private static void Write(List<ViewportMesh> meshes, Stream stream)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            XElement scene = new XElement("Scene");
            foreach (ViewportMesh item in meshes)
            {
                Matrix3D m = item.Transform.Value;
                Color c = ViewportModels.GetDiffuseColor(item.Material);
                IEnumerable<int> indices = item.Mesh.TriangleIndices.Count > 0 ? item.Mesh.TriangleIndices : Enumerable.Range(0, item.Mesh.Positions.Count);
                string points = string.Join(" ", item.Mesh.Positions.Select(p => m.Transform(p)).Select(p => string.Format(inv, "{0} {1} {2}", p.X, p.Y, p.Z)));

                scene.Add(new XElement("Shape", new XAttribute("DEF", item.Name),
                    new XElement("Appearance",
                        new XElement("Material",
                            new XAttribute("diffuseColor", string.Format(inv, "{0} {1} {2}", c.R / 255.0, c.G / 255.0, c.B / 255.0)),
                            new XAttribute("transparency", string.Format(inv, "{0}", 1 - c.A / 255.0)))),
                    new XElement("IndexedTriangleSet",
                        new XAttribute("index", string.Join(" ", indices)),
                        new XElement("Coordinate", new XAttribute("point", points)))));
            }

            XDocument doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement("X3D", new XAttribute("profile", "Interchange"), new XAttribute("version", "3.2"), scene));
            doc.Save(stream);
        }
    }
}
