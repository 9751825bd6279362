// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// One mesh of a viewport with the transform that places it in the scene and its material.
    /// </summary>
    internal class ViewportMesh
    {
        public string Name;
        public MeshGeometry3D Mesh;
        public Transform3D Transform;
        public Material Material;
    }

    /// <summary>
    /// Walks the visuals of a viewport and collects every GeometryModel3D with a MeshGeometry3D,
    /// with the transforms of the visuals and groups above it combined.
    /// </summary>
    internal static class ViewportModels
    {
        public static List<ViewportMesh> GetMeshes(Viewport3D viewport)
        {
            var meshes = new List<ViewportMesh>();
            foreach (Visual3D visual in viewport.Children)
                AddVisual(visual, Transform3D.Identity, meshes);
            return meshes;
        }

        /// <summary>
        /// All models of the viewport in one group, each under its combined transform.
        /// </summary>
        public static Model3DGroup GetModelGroup(Viewport3D viewport)
        {
            var group = new Model3DGroup();
            foreach (Visual3D visual in viewport.Children)
                AddModels(visual, Transform3D.Identity, group);
            return group;
        }

        private static void AddVisual(Visual3D visual, Transform3D parent, List<ViewportMesh> meshes)
        {
            Transform3D transform = Combine(GetTransform(visual), parent);
            Model3D content = GetContent(visual);
            if (content != null)
                AddModel(content, transform, meshes, visual.GetValue(FrameworkElement.NameProperty) as string);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                if (VisualTreeHelper.GetChild(visual, i) is Visual3D child)
                    AddVisual(child, transform, meshes);
            }
        }

        private static void AddModel(Model3D model, Transform3D parent, List<ViewportMesh> meshes, string name)
        {
            Transform3D transform = Combine(model.Transform, parent);
            if (model is Model3DGroup group)
            {
                foreach (Model3D child in group.Children)
                    AddModel(child, transform, meshes, name);
            }
            else if (model is GeometryModel3D geometryModel && geometryModel.Geometry is MeshGeometry3D mesh)
            {
                meshes.Add(new ViewportMesh
                {
                    Name = string.IsNullOrEmpty(name) ? "mesh" + (meshes.Count + 1) : name,
                    Mesh = mesh,
                    Transform = transform,
                    Material = geometryModel.Material,
                });
            }
        }

        private static void AddModels(Visual3D visual, Transform3D parent, Model3DGroup group)
        {
            Transform3D transform = Combine(GetTransform(visual), parent);
            Model3D content = GetContent(visual);
            if (content != null)
            {
                Model3D copy = content.Clone();
                copy.Transform = Combine(content.Transform, transform);
                group.Children.Add(copy);
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                if (VisualTreeHelper.GetChild(visual, i) is Visual3D child)
                    AddModels(child, transform, group);
            }
        }

        private static Model3D GetContent(Visual3D visual)
        {
            if (visual is ModelVisual3D modelVisual)
                return modelVisual.Content;
            if (visual is ModelUIElement3D element)
                return element.Model;
            return null;
        }

        private static Transform3D GetTransform(Visual3D visual)
        {
            return visual.Transform;
        }

        /// <summary>
        /// The child's transform followed by the parent's.
        /// </summary>
        private static Transform3D Combine(Transform3D child, Transform3D parent)
        {
            Matrix3D m = (child ?? Transform3D.Identity).Value;
            m.Append((parent ?? Transform3D.Identity).Value);
            return new MatrixTransform3D(m);
        }

        /// <summary>
        /// The diffuse colour of a material (the first diffuse one of a group), or grey.
        /// </summary>
        public static Color GetDiffuseColor(Material material)
        {
            if (material is DiffuseMaterial diffuse)
                return BrushColor(diffuse.Brush, diffuse.Color);
            if (material is MaterialGroup group)
            {
                foreach (Material child in group.Children)
                {
                    if (child is DiffuseMaterial || child is MaterialGroup)
                        return GetDiffuseColor(child);
                }
            }
            return Colors.Gray;
        }

        /// <summary>
        /// The specular colour and power of a material, when it has a specular part.
        /// </summary>
        public static SpecularMaterial GetSpecular(Material material)
        {
            if (material is SpecularMaterial specular)
                return specular;
            if (material is MaterialGroup group)
            {
                foreach (Material child in group.Children)
                {
                    SpecularMaterial found = GetSpecular(child);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private static Color BrushColor(Brush brush, Color fallback)
        {
            if (brush is SolidColorBrush solid)
            {
                Color c = solid.Color;
                return Color.FromArgb((byte)(c.A * brush.Opacity), c.R, c.G, c.B);
            }
            if (brush is GradientBrush gradient && gradient.GradientStops.Count > 0)
                return gradient.GradientStops[0].Color;
            return fallback;
        }
    }
}
