/*
 * Writes the tab's underlay image to a file the user picks, and holds static table caption
 * strings. The click handler returns at once when no image is loaded; otherwise it opens a save
 * dialog, encodes the image's single frame as PNG or JPEG into memory, then writes those bytes to
 * the chosen path. Any exception from these steps is shown in an error message box.
 */
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Path = System.Windows.Shapes.Path;
using Ellipse = System.Windows.Shapes.Ellipse;
using Point = System.Windows.Point;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using System.IO;
using System.Net.Http;

namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so these table titles and header text are shared by every instance of the tab.
        /// </summary>
        private static string FT_Title = "MOUNT LOCATIONS TABLE";
        private static string FOT_Title = "MOUNT ORDINATE TABLE";
        private static string Qty_Header = "LOCATIONS";

        /// <summary>
        /// Saves the Underlay image to disk.
        /// </summary>
        private void SaveUnderlayToDiskBtn_Click(object sender, RoutedEventArgs e)
        {
            if (UnderlayImage.Source == null) return;
            var dlg = new SaveFileDialog
            {
                Filter = "Image Files|*.jpg;*.png",
                RestoreDirectory = true,
                FileName = string.Empty
            };

            try
            {
                if (dlg.ShowDialog() == true) {
                    // The format is chosen by a case-insensitive substring test, not by the
                    // extension: "site.png.jpg" gets PNG, while "site.jpg" or a name without an
                    // extension gets JPEG.
                    if (dlg.FileName.ToUpper().Contains(".PNG"))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        MemoryStream memoryStream = new MemoryStream();
                        encoder.Frames.Add(BitmapFrame.Create((BitmapSource)UnderlayImage.Source as BitmapImage));
                        encoder.Save(memoryStream);
                        // WriteAllBytes creates or overwrites the chosen file with the whole
                        // encoded image in one call.
                        File.WriteAllBytes(dlg.FileName, memoryStream.ToArray());
                    }
                    else {
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        MemoryStream memoryStream = new MemoryStream();
                        encoder.Frames.Add(BitmapFrame.Create((BitmapSource)UnderlayImage.Source as BitmapImage));
                        encoder.Save(memoryStream);
                        File.WriteAllBytes(dlg.FileName, memoryStream.ToArray());
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The chosen path is cleared before the error is reported.
                dlg.FileName = string.Empty;
                MessageBox.Show(ex.Message, "Save Underlay", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
