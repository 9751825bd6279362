// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Writes the scene of a viewport as XAML: a Viewport3D holding a copy of its camera and one
    /// ModelVisual3D with all its models under their combined transforms.
    /// </summary>
    public class XamlExporter
    {
        public void Export(Viewport3D viewport, Stream stream)
        {
            Viewport3D copy = new Viewport3D();
            if (viewport.Camera != null)
                copy.Camera = viewport.Camera.Clone();
            copy.Children.Add(new ModelVisual3D { Content = ViewportModels.GetModelGroup(viewport) });
            XamlWriter.Save(copy, stream);
        }
    }
}
