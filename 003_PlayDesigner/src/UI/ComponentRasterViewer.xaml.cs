using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Threading;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Creates a window to allow for magnification of component image.
    /// </summary>
    public partial class ComponentRasterViewer : Window
    {
        /// <summary>
        /// Holds locally the library path.
        /// </summary>
        private string _LibraryPath;
        /// <summary>
        /// Holds locally the component image width.
        /// </summary>
        private int _ImageWidth = 640;
        /// <summary>
        /// Holds locally the component image height.
        /// </summary>
        private int _ImageHeight = 394;
        /// <summary>
        /// Holds locally a double value for the aspect ratio.
        /// </summary>
        private double _AspectRatio = 0.0;
        /// <summary>
        /// Holds locally the image source.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage _SourceImage = new System.Windows.Media.Imaging.BitmapImage();
        /// <summary>
        /// Holds locally the component.
        /// </summary>
        private Data_Structures.Component2D _SelectedComp2d = null;

        /// <summary>
        /// Main class constructor.
        /// </summary>
        /// <param name="mw">Holds the MainWindow object.</param>
        /// <param name="Selectedcomponent2D">Holds the component that the mouse is pointing at so we can grab the name and image.</param>
        /// <param name="left">Holds a double value for the left position of the mouse.</param>
        /// <param name="top">Holds a double value for the top position of the mouse.</param>
        public ComponentRasterViewer(MainWindow mw, Data_Structures.Component2D Selectedcomponent2D, double left, double top)
        {
            InitializeComponent();

            _SelectedComp2d = Selectedcomponent2D;

            // Set base library path.
            _LibraryPath = mw.PlayDesignerConfigSettings.LibraryPathReps;
            // Library choice only changes when UserLibrary is "AUTO", compared case-insensitively
            // through ToUpper. Administrators get the IT path, internal and sold users get the
            // internal path, and every other combination keeps the reps path set just above.
            if (Data_Structures.PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                // The constructor's image path and the path the Save button copies from are both
                // built from _LibraryPath, so they always point to the same file.
                _LibraryPath = mw.PlayDesignerConfigSettings.LibraryPathIT;
            }
            else if ((Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL" || Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD") && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                _LibraryPath = mw.PlayDesignerConfigSettings.LibraryPathInternal;
            }

            // Set the display window parameters
            this.Left = left + 330.0;
            // The window opens 330 units to the right of and 5 units above the given point.
            this.Top = top - 5.0;
            // The path is the library root, then Family, then a folder and file both named after
            // FileName. For example, Family "Slides" and FileName "S100" give root +
            // "Slides\S100\S100.jpg". The root must end with a separator, because none is inserted
            // here.
            _SourceImage = new BitmapImage(new Uri(_LibraryPath + String.Format("{0}\\{1}\\{1}.jpg", Selectedcomponent2D.Family, Selectedcomponent2D.FileName), UriKind.Absolute));

            this.Title = Selectedcomponent2D.ComponentName;
            
            _AspectRatio = _ImageWidth/_ImageHeight;

            // set the image source;
            this.ComponentImage.Source = _SourceImage;
            
        }

        /// <summary>
        /// Main class constructor.
        /// </summary>
        /// <param name="bmi">Holds a BitmapImage object for the image to be displayed.</param>
        public ComponentRasterViewer(System.Windows.Media.Imaging.BitmapImage bmi, string imageTitle)
        {
            InitializeComponent();

            // Set the display window parameters
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
            _SourceImage = bmi;

            this.Title = imageTitle;

            _AspectRatio = bmi.Width / bmi.Height;

            // set the image source;
            this.ComponentImage.Source = _SourceImage;

        }

        /// <summary>
        /// Main class constructor takes in a width parameter to adjust the size of the window. Useful if the component image is smaller.
        /// </summary>
        /// <param name="bmi">Holds a BitmapImage object for the image to be displayed.</param>
        public ComponentRasterViewer(System.Windows.Media.Imaging.BitmapImage bmi, string imageTitle, double Width)
        {
            InitializeComponent();

            // Set the display window parameters
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Topmost = true;
            _SourceImage = bmi;

            this.Title = imageTitle;

            _AspectRatio = bmi.Width / bmi.Height;

            // set the image source;
            this.ComponentImage.Source = _SourceImage;

            this.Width = Width;
            // Height keeps the image's proportions at the requested width. For example, a 1000 by
            // 500 image shown at width 600 gives a window height of 600 * 500 / 1000 = 300.
            double newHeight = Width * (bmi.Height / bmi.Width);
            this.Height = newHeight;
            // The grid is sized as well as the window, so the image fills it from the start rather
            // than waiting for a resize event.
            RasterGrid.Width = Width;
            RasterGrid.Height = newHeight;
        }

        /// <summary>
        /// Resizing event for window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            // Each window resize passes the window's outer size to the grid, which then raises
            // RasterGrid_SizeChanged.
            RasterGrid.Width = this.Width;
            RasterGrid.Height = this.Height;

        }

        /// <summary>
        /// Resizing event for the grid housing the image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RasterGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The image takes the grid's size. Stretch="Uniform" in the XAML keeps its proportions
            // inside that box.
            ComponentImage.Width = RasterGrid.Width;
            ComponentImage.Height = RasterGrid.Height;

        }

        /// <summary>
        /// Click event for the save button to save the image from within the raster viewer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SavePictureBtn_Click(object sender, RoutedEventArgs e)
        {
            // A viewer built from a library component copies the original JPG file byte for byte.
            // A viewer built from a BitmapImage has no component and saves the displayed bitmap as
            // PNG instead.
            if (_SelectedComp2d != null)
            {
                // SAVE A COMPONENT IMAGE.
                bool? Savedialog = false;
                // This must build the same path as the constructor, so the copied file is the one
                // being shown.
                string sourceFilePath = _LibraryPath + String.Format("{0}\\{1}\\{1}.jpg", _SelectedComp2d.Family, _SelectedComp2d.FileName);
                System.IO.FileInfo fi = new System.IO.FileInfo(sourceFilePath);
                string fn = string.Empty;
                if (fi != null)
                    fn = fi.Name;


                Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

                saveFileDialog1.Filter = "JPG Files |*.jpg";
                saveFileDialog1.RestoreDirectory = true;
                // The suggested name is the library file's own name, such as "S100.jpg".
                saveFileDialog1.FileName = fn;

                try
                {
                    Savedialog = saveFileDialog1.ShowDialog();
                    if (Savedialog == true)
                    {
                        // File.Copy without an overwrite flag throws when the target exists, so an
                        // existing file is deleted first.
                        if (!System.IO.File.Exists(saveFileDialog1.FileName))
                            System.IO.File.Copy(sourceFilePath, saveFileDialog1.FileName);
                        else
                        {
                            System.IO.File.Delete(saveFileDialog1.FileName);
                            System.IO.File.Copy(sourceFilePath, saveFileDialog1.FileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                // SAVE WHATEVER IS SHOWING AS A PNG.
                bool? Savedialog = false;
                string fn = string.Empty;


                Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();

                saveFileDialog1.Filter = "PNG Files |*.png";
                saveFileDialog1.RestoreDirectory = true;
                saveFileDialog1.FileName = fn;

                try
                {
                    // Cancelling leaves the result false or null, and nothing is written.
                    Savedialog = saveFileDialog1.ShowDialog();
                    if (Savedialog == true)
                    {
                        System.Windows.Media.Imaging.BitmapImage src = _SourceImage;
                        System.IO.MemoryStream outStream = new System.IO.MemoryStream();
                        PngBitmapEncoder enc = new PngBitmapEncoder();
                        // The in-memory source is encoded to PNG and then reloaded as a
                        // System.Drawing.Bitmap, which is what writes the file.
                        enc.Frames.Add(BitmapFrame.Create(src));
                        enc.Save(outStream);
                        System.Drawing.Bitmap bmp;


                        // The memory stream is disposed once the Bitmap built from it has been
                        // saved.
                        using (outStream)
                        {
                            bmp = new System.Drawing.Bitmap(outStream);

                            if (!System.IO.File.Exists(saveFileDialog1.FileName))
                            {
                                if (bmp != null)
                                    bmp.Save(saveFileDialog1.FileName);
                            }
                            else
                            {
                                // As in the JPG branch, an existing target is deleted before the
                                // bitmap is saved under that name.
                                System.IO.File.Delete(saveFileDialog1.FileName);
                                if (bmp != null)
                                    bmp.Save(saveFileDialog1.FileName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                }

        }
    }
}
