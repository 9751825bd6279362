using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GraphicsHelper
{
    /// <summary>
    /// Image text for the design files (underlays are kept as Base64 text) and PNG saving.
    /// </summary>
    public static class Imaging
    {
        /// <summary>
        /// The image bytes held in a stream as Base64 text, for storing in XML.
        /// </summary>
        public static string ConvertImageToString(MemoryStream imageStream)
        {
            return Convert.ToBase64String(imageStream.ToArray());
        }

        /// <summary>
        /// The image bytes of Base64 text written by ConvertImageToString, as a stream at its
        /// start.
        /// </summary>
        public static MemoryStream ConvertStringToImage(string imageText)
        {
            return new MemoryStream(Convert.FromBase64String(imageText));
        }

        /// <summary>
        /// Saves the bitmap as a PNG file and returns the saved pixel size as "WIDTHxHEIGHT". When
        /// resize is true the image is first scaled to width × height; otherwise it is saved at
        /// its own pixel size.
        /// </summary>
        public static string SavePNGImage(BitmapSource bitmap, string fileName, int width, int height, bool resize)
        {
            BitmapSource image = bitmap;
            if (resize && width > 0 && height > 0 && (bitmap.PixelWidth != width || bitmap.PixelHeight != height))
            {
                image = new TransformedBitmap(bitmap, new ScaleTransform((double)width / bitmap.PixelWidth, (double)height / bitmap.PixelHeight));
            }

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                encoder.Save(fs);
            }

            return string.Format("{0}x{1}", image.PixelWidth, image.PixelHeight);
        }
    }
}
