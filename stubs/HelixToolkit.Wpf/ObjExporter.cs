// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Writes the meshes of a viewport as a Wavefront OBJ file (positions placed by their
    /// transforms, normals, texture coordinates, triangles), and their materials to MaterialsFile as
    /// an MTL file. The OBJ names the materials file as "mtllib ./" followed by MaterialsFile.
    /// </summary>
    public class ObjExporter
    {
        /// <summary>
        /// Path of the .mtl file; without one no materials are written or named.
        /// </summary>
        public string MaterialsFile { get; set; }

        public void Export(Viewport3D viewport, Stream stream)
        {
            Write(ViewportModels.GetMeshes(viewport), stream);
        }

        private void Write(List<ViewportMesh> meshes, Stream stream)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            var materialNames = new Dictionary<Material, string>();
            var writer = new StreamWriter(stream);
            writer.WriteLine("# Exported from a WPF Viewport3D");
            if (!string.IsNullOrEmpty(MaterialsFile))
                writer.WriteLine("mtllib ./" + MaterialsFile);

            int positionBase = 1, normalBase = 1, textureBase = 1;
            foreach (ViewportMesh item in meshes)
            {
                MeshGeometry3D mesh = item.Mesh;
                Matrix3D m = item.Transform.Value;
                writer.WriteLine("o " + item.Name);

                foreach (Point3D p in mesh.Positions)
                {
                    Point3D t = m.Transform(p);
                    writer.WriteLine(string.Format(inv, "v {0} {1} {2}", t.X, t.Y, t.Z));
                }
                bool hasNormals = mesh.Normals.Count == mesh.Positions.Count && mesh.Normals.Count > 0;
                foreach (Vector3D n in mesh.Normals)
                {
                    Vector3D t = m.Transform(n);
                    if (t.Length > 0) t.Normalize();
                    writer.WriteLine(string.Format(inv, "vn {0} {1} {2}", t.X, t.Y, t.Z));
                }
                bool hasTexture = mesh.TextureCoordinates.Count == mesh.Positions.Count && mesh.TextureCoordinates.Count > 0;
                foreach (System.Windows.Point uv in mesh.TextureCoordinates)
                    writer.WriteLine(string.Format(inv, "vt {0} {1}", uv.X, 1 - uv.Y));

                if (!string.IsNullOrEmpty(MaterialsFile) && item.Material != null)
                {
                    if (!materialNames.ContainsKey(item.Material))
                        materialNames.Add(item.Material, "mat" + (materialNames.Count + 1));
                    writer.WriteLine("usemtl " + materialNames[item.Material]);
                }

                // Without indices every three positions make a triangle.
                int count = mesh.TriangleIndices.Count > 0 ? mesh.TriangleIndices.Count : mesh.Positions.Count;
                for (int i = 0; i + 2 < count; i += 3)
                {
                    writer.Write("f");
                    for (int k = 0; k < 3; k++)
                    {
                        int index = mesh.TriangleIndices.Count > 0 ? mesh.TriangleIndices[i + k] : i + k;
                        string v = (positionBase + index).ToString(inv);
                        if (hasTexture && hasNormals) v += "/" + (textureBase + index) + "/" + (normalBase + index);
                        else if (hasTexture) v += "/" + (textureBase + index);
                        else if (hasNormals) v += "//" + (normalBase + index);
                        writer.Write(" " + v);
                    }
                    writer.WriteLine();
                }

                positionBase += mesh.Positions.Count;
                normalBase += mesh.Normals.Count;
                textureBase += mesh.TextureCoordinates.Count;
            }
            writer.Flush();

            if (!string.IsNullOrEmpty(MaterialsFile))
                WriteMaterials(materialNames);
        }

        private void WriteMaterials(Dictionary<Material, string> materialNames)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            using (var writer = new StreamWriter(File.Create(MaterialsFile)))
            {
                foreach (KeyValuePair<Material, string> pair in materialNames)
                {
                    Color c = ViewportModels.GetDiffuseColor(pair.Key);
                    writer.WriteLine("newmtl " + pair.Value);
                    writer.WriteLine(string.Format(inv, "Ka {0} {1} {2}", c.R / 255.0, c.G / 255.0, c.B / 255.0));
                    writer.WriteLine(string.Format(inv, "Kd {0} {1} {2}", c.R / 255.0, c.G / 255.0, c.B / 255.0));
                    SpecularMaterial specular = ViewportModels.GetSpecular(pair.Key);
                    if (specular != null)
                    {
                        Color s = specular.Brush is SolidColorBrush sb ? sb.Color : specular.Color;
                        writer.WriteLine(string.Format(inv, "Ks {0} {1} {2}", s.R / 255.0, s.G / 255.0, s.B / 255.0));
                        writer.WriteLine(string.Format(inv, "Ns {0}", specular.SpecularPower));
                    }
                    writer.WriteLine(string.Format(inv, "d {0}", c.A / 255.0));
                    writer.WriteLine();
                }
            }
        }
    }
}
