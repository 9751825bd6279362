using System;
using System.Drawing;
using System.Drawing.Imaging;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Image helpers for the printed and exported views.
    /// </summary>
    public static partial class PlayDesignerGraphics
    {
        #region Methods
        /// <summary>
        /// The monitor under the point (screen pixels, as GetCursorPos gives them): its name,
        /// bounds and work area in pixels, whether it is the primary one, and the DPI the visual
        /// is drawn at. Null when the screens cannot be read.
        /// </summary>
        public static DisplayHWClass GetDisplayData(System.Windows.Media.Visual visual, System.Windows.Point screenPoint)
        {
            try
            {
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(
                    new System.Drawing.Point(Convert.ToInt32(screenPoint.X), Convert.ToInt32(screenPoint.Y)));

                return new DisplayHWClass()
                {
                    DeviceName = screen.DeviceName,
                    Bounds = new DispBounds() { X = screen.Bounds.X, Y = screen.Bounds.Y, Width = screen.Bounds.Width, Height = screen.Bounds.Height },
                    WorkArea = new DispBounds() { X = screen.WorkingArea.X, Y = screen.WorkingArea.Y, Width = screen.WorkingArea.Width, Height = screen.WorkingArea.Height },
                    PrimaryScreen = screen.Primary,
                    DPI = System.Windows.Media.VisualTreeHelper.GetDpi(visual).PixelsPerInchX
                };
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetDisplayData: {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The part of the bitmap inside the bounding box of every pixel that differs from the
        /// background colour; the whole bitmap when every pixel is background.
        /// </summary>
        public static Bitmap CropAndResizeBitmap(Bitmap bitmap, Color background)
        {
            int left = bitmap.Width, top = bitmap.Height, right = -1, bottom = -1;
            int backgroundArgb = background.ToArgb();

            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (bitmap.GetPixel(x, y).ToArgb() == backgroundArgb) continue;
                    if (x < left) left = x;
                    if (x > right) right = x;
                    if (y < top) top = y;
                    if (y > bottom) bottom = y;
                }
            }

            if (right < 0) return new Bitmap(bitmap);

            Rectangle bounds = new Rectangle(left, top, right - left + 1, bottom - top + 1);
            return bitmap.Clone(bounds, PixelFormat.Format32bppArgb);
        }
        #endregion
    }
}
