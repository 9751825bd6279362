// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Sunlight for a viewport: a white directional light from above and a little behind, with a
    /// dim ambient light so the shaded sides are not black.
    /// </summary>
    public class SunLight : ModelVisual3D
    {
        public SunLight()
        {
            var lights = new Model3DGroup();
            lights.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-0.3, -0.4, -1)));
            lights.Children.Add(new AmbientLight(Color.FromRgb(40, 40, 40)));
            Content = lights;
        }
    }
}
