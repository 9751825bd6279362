using HelixToolkit.Wpf;
using MathHelper;
using Newtonsoft.Json;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesignerData;
using StringHelper;
using System.IO;
using System.Windows;
using Model3DGroup = System.Windows.Media.Media3D.Model3DGroup;
using Path = System.IO.Path;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Static, so every PDFFunctions part shares one main window reference; it stays null until
        /// assigned somewhere.
        /// </summary>
        private static MainWindow _MainWindow;

        /// <summary>
        /// PDFsharp 6 reads images only from files or streams, so the GDI+ image is written to a
        /// PNG stream and the XImage is read from that stream.
        /// </summary>
        private static XImage FromGdiPlusImage(System.Drawing.Image image)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            return XImage.FromStream(ms);
        }
    }
}
