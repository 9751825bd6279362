using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PlayDesigner.UI.RayTracing
{
    /// <summary>
    /// Render options for the view presets: one tab of Viewport3DStack per preset viewport, the
    /// render size boxes and the specular sampling button that RayTracer.ExportToKerkyThea reads.
    /// </summary>
    public partial class RenderOptionsWindow : Window
    {
        #region Properties

        /// <summary>
        /// The preset viewports in the tab order of Viewport3DStack.
        /// </summary>
        public List<SiteViewport3D> Viewport3dList { get; set; } = new List<SiteViewport3D>();

        /// <summary>
        /// The previews keyed by their viewport's ViewName, added in the tab order of Viewport3DStack.
        /// </summary>
        public Dictionary<string, ViewPort3DPreview> QuavivanViewport3DDictionary { get; set; } = new Dictionary<string, ViewPort3DPreview>();

        #endregion

        #region Functions

        public RenderOptionsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Captures a preview viewport at the given DPI and scale, on an opaque background.
        /// </summary>
        public RenderTargetBitmap CaptureViewport3D(SiteViewport3D viewport, int dpi, int scale)
        {
            return MainWindow.CaptureViewport3D(viewport, dpi, scale, false);
        }

        #endregion
    }
}
