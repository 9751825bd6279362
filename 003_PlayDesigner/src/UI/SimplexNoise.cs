using System.Windows;
using System.Windows.Media.Effects;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The simplex noise effect laid over a colour tile to give a textured material (version 1 of
    /// CreateRectangleWithSimplexNoise). Size and Intensity go to the pixel shader's first two
    /// constant registers. The compiled pixel shader (.ps) is not in the sources and cannot be
    /// built here, so no PixelShader is set.
    /// </summary>
    public class SimplexNoise : ShaderEffect
    {
        #region Dependency Properties
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double), typeof(SimplexNoise), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty IntensityProperty = DependencyProperty.Register("Intensity", typeof(double), typeof(SimplexNoise), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));
        #endregion

        #region Properties
        public double Size { get { return (double)GetValue(SizeProperty); } set { SetValue(SizeProperty, value); } }
        public double Intensity { get { return (double)GetValue(IntensityProperty); } set { SetValue(IntensityProperty, value); } }
        #endregion

        #region Constructor
        public SimplexNoise()
        {
            UpdateShaderValue(SizeProperty);
            UpdateShaderValue(IntensityProperty);
        }
        #endregion
    }

    /// <summary>
    /// Version 2 of the simplex noise effect (CreateRectangleWithSimplexNoise version 2), with the
    /// same constants as SimplexNoise. Its compiled pixel shader is missing as well.
    /// </summary>
    public class SimplexNoiseVer2 : SimplexNoise
    {
    }
}
