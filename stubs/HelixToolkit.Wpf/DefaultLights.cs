// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A general lighting of a viewport: three directional lights of falling strength from different
    /// sides and a dim ambient light, so every side of a model is lit.
    /// </summary>
    public class DefaultLights : ModelVisual3D
    {
        public DefaultLights()
        {
            var lights = new Model3DGroup();
            lights.Children.Add(new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(-1, -1, -1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(120, 120, 120), new Vector3D(1, -1, -0.1)));
            lights.Children.Add(new DirectionalLight(Color.FromRgb(60, 60, 60), new Vector3D(0.1, 1, -1)));
            lights.Children.Add(new AmbientLight(Color.FromRgb(30, 30, 30)));
            Content = lights;
        }
    }
}
