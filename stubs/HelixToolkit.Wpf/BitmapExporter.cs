// Stand-in for HelixToolkit.Wpf, which no package registry serves here (see HelixToolkit.Wpf.csproj).
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Writes what a viewport shows as an image. The view is drawn OversamplingMultiplier times
    /// larger in each direction over the Background and then scaled back to the viewport's size,
    /// which smooths the edges.
    /// </summary>
    public class BitmapExporter
    {
        public enum OutputFormat
        {
            Png,
        }

        public OutputFormat Format { get; set; } = OutputFormat.Png;

        /// <summary>
        /// Drawn under the view; areas the model does not cover keep it (transparent gives alpha 0).
        /// </summary>
        public Brush Background { get; set; } = Brushes.White;

        public int OversamplingMultiplier { get; set; } = 1;

        public void Export(Visual viewport, Stream stream)
        {
            FrameworkElement element = viewport as FrameworkElement;
            double width = element != null ? element.ActualWidth : 0;
            double height = element != null ? element.ActualHeight : 0;
            if (width <= 0 || height <= 0)
                throw new InvalidOperationException("The viewport has no size to export.");

            int m = Math.Max(1, OversamplingMultiplier);

            // A VisualBrush draws the viewport at the origin whatever its place in its parent.
            DrawingVisual drawing = new DrawingVisual();
            using (DrawingContext dc = drawing.RenderOpen())
            {
                Rect area = new Rect(0, 0, width, height);
                if (Background != null)
                    dc.DrawRectangle(Background, null, area);
                dc.DrawRectangle(new VisualBrush(viewport) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top }, null, area);
            }

            RenderTargetBitmap large = new RenderTargetBitmap((int)Math.Ceiling(width * m), (int)Math.Ceiling(height * m), 96.0 * m, 96.0 * m, PixelFormats.Pbgra32);
            large.Render(drawing);

            BitmapSource image = large;
            if (m > 1)
                image = new TransformedBitmap(large, new ScaleTransform(1.0 / m, 1.0 / m));

            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
        }
    }
}
