using System.Drawing;
using System.Drawing.Imaging;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Image helpers for the printed and exported views.
    /// </summary>
    public static class PlayDesignerGraphics
    {
        #region Methods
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
