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
    /// Writes the meshes of a viewport as a COLLADA 1.4.1 document: a geometry (positions and
    /// triangles) and a Lambert effect of its diffuse colour per mesh, placed in one visual scene
    /// by their transforms.
    /// </summary>
    public class ColladaExporter
    {
        private static readonly XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";

        public void Export(Viewport3D viewport, Stream stream)
        {
            Write(ViewportModels.GetMeshes(viewport), stream);
        }

        private static void Write(List<ViewportMesh> meshes, Stream stream)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            XElement effects = new XElement(ns + "library_effects");
            XElement materials = new XElement(ns + "library_materials");
            XElement geometries = new XElement(ns + "library_geometries");
            XElement scene = new XElement(ns + "visual_scene", new XAttribute("id", "Scene"));

            int n = 0;
            foreach (ViewportMesh item in meshes)
            {
                n++;
                string id = "mesh" + n;
                Color c = ViewportModels.GetDiffuseColor(item.Material);
                string color = string.Format(inv, "{0} {1} {2} {3}", c.R / 255.0, c.G / 255.0, c.B / 255.0, c.A / 255.0);

                effects.Add(new XElement(ns + "effect", new XAttribute("id", id + "-effect"),
                    new XElement(ns + "profile_COMMON",
                        new XElement(ns + "technique", new XAttribute("sid", "common"),
                            new XElement(ns + "lambert", new XElement(ns + "diffuse", new XElement(ns + "color", color)))))));
                materials.Add(new XElement(ns + "material", new XAttribute("id", id + "-material"),
                    new XElement(ns + "instance_effect", new XAttribute("url", "#" + id + "-effect"))));

                IList<int> indices = item.Mesh.TriangleIndices.Count > 0 ? (IList<int>)item.Mesh.TriangleIndices : Enumerable.Range(0, item.Mesh.Positions.Count).ToList();
                string positions = string.Join(" ", item.Mesh.Positions.Select(p => string.Format(inv, "{0} {1} {2}", p.X, p.Y, p.Z)));
                geometries.Add(new XElement(ns + "geometry", new XAttribute("id", id),
                    new XElement(ns + "mesh",
                        new XElement(ns + "source", new XAttribute("id", id + "-positions"),
                            new XElement(ns + "float_array", new XAttribute("id", id + "-positions-array"), new XAttribute("count", item.Mesh.Positions.Count * 3), positions),
                            new XElement(ns + "technique_common",
                                new XElement(ns + "accessor", new XAttribute("source", "#" + id + "-positions-array"), new XAttribute("count", item.Mesh.Positions.Count), new XAttribute("stride", 3),
                                    new XElement(ns + "param", new XAttribute("name", "X"), new XAttribute("type", "float")),
                                    new XElement(ns + "param", new XAttribute("name", "Y"), new XAttribute("type", "float")),
                                    new XElement(ns + "param", new XAttribute("name", "Z"), new XAttribute("type", "float"))))),
                        new XElement(ns + "vertices", new XAttribute("id", id + "-vertices"),
                            new XElement(ns + "input", new XAttribute("semantic", "POSITION"), new XAttribute("source", "#" + id + "-positions"))),
                        new XElement(ns + "triangles", new XAttribute("material", "material"), new XAttribute("count", indices.Count / 3),
                            new XElement(ns + "input", new XAttribute("semantic", "VERTEX"), new XAttribute("source", "#" + id + "-vertices"), new XAttribute("offset", 0)),
                            new XElement(ns + "p", string.Join(" ", indices.Take(indices.Count / 3 * 3)))))));

                // COLLADA matrices are written row by row for column vectors: WPF's row-vector
                // matrix transposed.
                Matrix3D m = item.Transform.Value;
                string matrix = string.Format(inv, "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14} {15}",
                    m.M11, m.M21, m.M31, m.OffsetX, m.M12, m.M22, m.M32, m.OffsetY, m.M13, m.M23, m.M33, m.OffsetZ, m.M14, m.M24, m.M34, m.M44);
                scene.Add(new XElement(ns + "node", new XAttribute("id", id + "-node"), new XAttribute("name", item.Name),
                    new XElement(ns + "matrix", matrix),
                    new XElement(ns + "instance_geometry", new XAttribute("url", "#" + id),
                        new XElement(ns + "bind_material",
                            new XElement(ns + "technique_common",
                                new XElement(ns + "instance_material", new XAttribute("symbol", "material"), new XAttribute("target", "#" + id + "-material")))))));
            }

            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(ns + "COLLADA", new XAttribute("version", "1.4.1"),
                    new XElement(ns + "asset", new XElement(ns + "up_axis", "Y_UP")),
                    effects, materials, geometries,
                    new XElement(ns + "library_visual_scenes", scene),
                    new XElement(ns + "scene", new XElement(ns + "instance_visual_scene", new XAttribute("url", "#Scene")))));
            doc.Save(stream);
        }
    }
}
