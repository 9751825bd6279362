using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// The image helpers that drive the main window and the design tabs: the title page image,
    /// the render files and the tab thumbnail. The captures themselves are the main window's.
    /// </summary>
    public static partial class PlayDesignerGraphics
    {
        #region Methods
        /// <summary>
        /// The image on the title page and the equipment manual cover: the view named in
        /// ProjectOutput.TitlePageView ("tab - view"), or the SW view of the first design tab when
        /// none is named, drawn as the printed 3D views are. The list of printed views is left as
        /// it was. Null when there is no such tab or view.
        /// </summary>
        public static Image CreateTitleDrawingImageForPrinting(MainWindow mw, int quality)
        {
            string titleView = ProjectOutput.Instance.TitlePageView;
            if (titleView == string.Empty)
            {
                DesignTab firstTab = mw.tabControl.Items.OfType<DesignTab>().FirstOrDefault();
                if (firstTab == null) return null;
                titleView = string.Format("{0} - SW View", DesignTabName(firstTab));
            }

            List<PrintedView3DInformation> printedViews = new List<PrintedView3DInformation>(PrintedViews3DInformation.Instance.Views);
            List<Image> images = mw.CreateDrawingImagesForPrinting(quality, new List<string>() { titleView }, false);
            PrintedViews3DInformation.Instance.Views.Clear();
            PrintedViews3DInformation.Instance.Views.AddRange(printedViews);

            return images.FirstOrDefault();
        }

        /// <summary>
        /// Draws the named view of every design tab at the render quality and saves each as a
        /// Render_n.png file in the output folder, asking for the folder once as the 3D printed
        /// views do. The list of printed views is left as it was.
        /// </summary>
        public static void CreateRenderImage(MainWindow mw, string viewName)
        {
            List<string> views = mw.tabControl.Items.OfType<DesignTab>().Select(dt => string.Format("{0} - {1}", DesignTabName(dt), viewName)).ToList();
            if (views.Count == 0) return;

            List<PrintedView3DInformation> printedViews = new List<PrintedView3DInformation>(PrintedViews3DInformation.Instance.Views);
            List<Image> images = mw.CreateDrawingImagesForPrinting(PrintedViews3DInformation.Instance.RenderQuality, views, false);
            PrintedViews3DInformation.Instance.Views.Clear();
            PrintedViews3DInformation.Instance.Views.AddRange(printedViews);
            if (images.Count == 0) return;

            if (mw.OutputDir == string.Empty)
            {
                System.Windows.Forms.FolderBrowserDialog fld = new System.Windows.Forms.FolderBrowserDialog()
                {
                    Description = "Select the directory where you want to save your render files.",
                    ShowNewFolderButton = false,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    SelectedPath = mw.OutputDir
                };
                if (fld.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                mw.OutputDir = fld.SelectedPath;
            }

            foreach (Image image in images)
            {
                string newFilename = string.Format(mw.OutputDir + "\\Render_{0}.png", Utilities.GenerateRandomNumber());
                mw.SaveImage(image, newFilename, false);
            }
        }

        /// <summary>
        /// The tab's 3D view as PNG bytes for the saved thumbnail: captured at quality times the
        /// screen resolution, cropped to the model and fitted, centred on white, into width by
        /// height pixels. With swView the camera (already turned to the SW view by the caller) is
        /// first zoomed to the model as thumbnails are. scaleFactor is taken but nothing in the
        /// code shows what it scaled: it is not used.
        /// </summary>
        public static byte[] GetThumbnailImage(DesignTab dt, int width, int height, int quality, double scaleFactor, bool swView)
        {
            if (swView) dt.ZoomToExtents3DForThumbnail();
            dt.ViewPort3d.UpdateLayout();

            RenderTargetBitmap rtb = MainWindow.CaptureViewport3D(dt.ViewPort3d, 96, quality, false);

            Bitmap captured = new Bitmap(rtb.PixelWidth, rtb.PixelHeight, PixelFormat.Format32bppPArgb);
            BitmapData data = captured.LockBits(new Rectangle(System.Drawing.Point.Empty, captured.Size), ImageLockMode.WriteOnly, captured.PixelFormat);
            rtb.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
            captured.UnlockBits(data);

            Bitmap cropped = CropAndResizeBitmap(captured, Color.White);

            // The tighter side decides the fit, so the whole model shows.
            double fit = Math.Min((double)width / cropped.Width, (double)height / cropped.Height);
            int fitWidth = Math.Max(1, Convert.ToInt32(cropped.Width * fit));
            int fitHeight = Math.Max(1, Convert.ToInt32(cropped.Height * fit));

            using (Bitmap thumbnail = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(thumbnail))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(cropped, (width - fitWidth) / 2, (height - fitHeight) / 2, fitWidth, fitHeight);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    thumbnail.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// The tab's name as its header shows it (the first TextBlock of the header panel), the
        /// name the printed view list uses.
        /// </summary>
        private static string DesignTabName(DesignTab dt)
        {
            StackPanel header = dt.Header as StackPanel;
            return ((header.Children[0] as TextBlock).Text).Trim();
        }
        #endregion
    }
}
