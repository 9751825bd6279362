/*
 * Loads an image as an underlay, lets the user click two points on it and type the real distance
 * between them, and turns that into an inches-per-image-unit scale stored in an UnderlayData. The
 * constructor reads the file, fills the name and size fields and prepares an UnderlayData with
 * starting values. imageUnderlay_MouseDown takes the first and second click in VisualGrid
 * coordinates and draws markers on MeasurementCanvas. Done, reached by the button or by Return in
 * the measurement box, works out the scale and opacity, adds the entry to the dictionary passed in
 * by the caller and closes with DialogResult true. Reset clears the points and drawing, and runs
 * before a new image is loaded or a size preset is applied.
 */
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;
using System.Windows.Interop;
using System.Text.RegularExpressions;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for UnderlayWindow.xaml
    /// </summary>
    public partial class UnderlayWindow : Window
    {
        /// <summary>
        /// The dictionary is kept by reference, so an entry added in Done is seen by the caller,
        /// and its current count picks the default name. AddToUnderlaydictionary only shows or
        /// hides the name box and its header.
        /// </summary>
        public UnderlayWindow(string underlayImagePath, bool AddToUnderlaydictionary, Dictionary<string,UnderlayData> underlayDictionary)
        {
            InitializeComponent();
            Topmost = true;
            _UnderlayDictionary = underlayDictionary;
            if (AddToUnderlaydictionary)
            {
                UnderlayNameTb.Visibility = Visibility.Visible;
                UnderlayHeader.Visibility = Visibility.Visible;
            }
            else
            {
                UnderlayNameTb.Visibility = Visibility.Hidden;
                UnderlayHeader.Visibility = Visibility.Hidden;
            }
            _FilePath = underlayImagePath;
            FileInfo fInfo = new FileInfo(underlayImagePath);
            string filename = System.IO.Path.GetFileName(underlayImagePath);
            double fileSize = Convert.ToDouble(fInfo.Length);
            // Size in decimal megabytes rounded to two places: 2,345,678 bytes gives 2.35.
            double fileSizeMb = Math.Round(fileSize / 1000000, 2);
            FilenameTb.Text = $"{filename} ({fileSizeMb}MB)";
            // Shows Width and Height as they are set at this point; Window_SizeChanged keeps the
            // text current afterwards.
            WindowSizeTb.Text = $"{Width} x {Height}";
            spMeasurement.Visibility = Visibility.Collapsed;


            if (!File.Exists(underlayImagePath))
            {
                Close();
            }

            _bitmapImage = new BitmapImage(new Uri(underlayImagePath));
            imageUnderlay.Source = _bitmapImage;

            // The default name counts on from the entries already present, so with 2 entries it is
            // "Underlay3". It is not checked against existing keys here; Done adds only when the
            // key is absent.
            if (_UnderlayDictionary.Count == 0)
            {
                _DefaultName = "Underlay1";
                UnderlayNameTb.Text = _DefaultName;
            }
            else
            {
                if (_UnderlayDictionary.Count > 0)
                {
                    _DefaultName = $"Underlay{_UnderlayDictionary.Count+1}";
                    UnderlayNameTb.Text = _DefaultName;
                }
            }
            // Starting values of opacity 0.75 and scale 0; Done overwrites the name, opacity and
            // scale with the values it works out.
            _UnderlayData = new UnderlayData()
            {
                UnderlayName = _DefaultName,
                UnderlaySortOrder = 0,
                UnderlayFileSize = fileSizeMb.ToString(),
                UnderlayFilename = filename,
                UnderlayImagePath = underlayImagePath,
                UnderlayOpacity = 0.75,
                UnderlayScaleFactor = 0.0
            };

        }

        #region Variables

        /// <summary>
        /// _firstPointSet tells imageUnderlay_MouseDown whether the next click is Point 1 or Point
        /// 2. Both points are in VisualGrid coordinates.
        /// </summary>
        private bool _firstPointSet = false;
        private Point _firstPoint = new();
        private Point _secondPoint = new();

        private Point Pt1 = new Point(0, 0);
        private Point Pt2 = new Point(0, 0);

        private Point Pt1m = new Point(0, 0);
        private Point Pt2m = new Point(0, 0);

        private Point OriginalPosition = new Point(0, 0);

        /// <summary>
        /// These three lines are reused until Reset replaces them. A zero-length line with round
        /// caps and thickness 10 draws as a dot.
        /// </summary>
        private Line MeasurementLine = new Line();
        private Line StartingPoint = new Line();
        private Line EndingPoint = new Line();

        /// <summary>
        /// Goes false once the line and both dots are on screen, so later clicks do not add the
        /// same elements again; Reset sets it back to true.
        /// </summary>
        private bool _CanDraw = true;

        /// <summary>
        /// Holds the markers. It is added to VisualGrid only on the second click, and Reset removes
        /// it and creates a new one.
        /// </summary>
        private Canvas MeasurementCanvas = new Canvas()
        {
            Background = Brushes.Red,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top
        };

        private BitmapImage _bitmapImage;

        private string _FilePath = string.Empty;

        private UnderlayData _UnderlayData = new UnderlayData();
        private string _DefaultName = string.Empty;
        /// <summary>
        /// Replaced in the constructor by the caller's dictionary.
        /// </summary>
        private Dictionary<string, UnderlayData> _UnderlayDictionary = new Dictionary<string, UnderlayData>();
        #endregion Variables

        #region Properties
        /// <summary>
        /// Measurement, Units and UnderlayScaleFactor are set by Done from the typed distance, the
        /// units box and the computed scale.
        /// </summary>
        public double Measurement { get; private set; }
        public string Units { get; private set; }

        public double UnderlayScaleFactor { get; private set; }

        /// <summary>
        /// Done and NewImageBtn_Click store the full path here, not only the file name.
        /// </summary>
        public string UnderlayFilename { get; set; }

        public UnderlayData UnderlayData
        {
            get { return _UnderlayData; }
            set { _UnderlayData = value; }
        }

        public Dictionary<string, UnderlayData> UnderlayDictionary
        {
            get { return _UnderlayDictionary; }
            set { _UnderlayDictionary = value; }
        }

        #endregion Properties
        /// <summary>
        /// The first click stores Point 1, locks resizing and draws its dot. A second click at a
        /// different spot stores Point 2, draws the line and end dot, shows the measurement panel
        /// and focuses the text box. A second click exactly on Point 1 is ignored. After Point 2,
        /// further clicks still replace _secondPoint, which Done uses, while the drawn line stays
        /// where it was.
        /// </summary>
        private void imageUnderlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_firstPointSet)
            {
                _firstPoint = e.GetPosition(VisualGrid);

                _firstPointSet = true;

                textInstructions.Text = "Click to select Point 2";

                // Locking the size keeps imageUnderlay's displayed size, which Done divides into
                // the bitmap size, the same as when the points were picked.
                ResizeMode = ResizeMode.NoResize;
                if (_CanDraw)
                {
                    StartingPoint.Name = "StartingPoint";
                    StartingPoint.Opacity = 0.8;
                    StartingPoint.StrokeThickness = 10;
                    StartingPoint.StrokeStartLineCap = PenLineCap.Round;
                    StartingPoint.StrokeEndLineCap = PenLineCap.Round;
                    StartingPoint.Stroke = new SolidColorBrush(Colors.DeepSkyBlue);

                    StartingPoint.X1 = _firstPoint.X;
                    StartingPoint.Y1 = _firstPoint.Y;
                    StartingPoint.X2 = _firstPoint.X;
                    StartingPoint.Y2 = _firstPoint.Y;
                    // StartingPoint goes into MeasurementCanvas now but shows only once the canvas
                    // joins VisualGrid on the second click.
                    MeasurementCanvas.Children.Add(StartingPoint);
                }
            }
            else
            {
                if (e.GetPosition(VisualGrid) != _firstPoint)               
                {
                    _secondPoint = e.GetPosition(VisualGrid);

                    if (_CanDraw)
                    {


                        MeasurementLine.Name = "MeasurementLine";
                        MeasurementLine.Opacity = 0.8;
                        MeasurementLine.StrokeThickness = 4;
                        MeasurementLine.StrokeStartLineCap = PenLineCap.Round;
                        MeasurementLine.StrokeEndLineCap = PenLineCap.Round;
                        MeasurementLine.Stroke = new SolidColorBrush(Colors.DeepSkyBlue);

                        MeasurementLine.X1 = _firstPoint.X;
                        MeasurementLine.Y1 = _firstPoint.Y;
                        MeasurementLine.X2 = _secondPoint.X;
                        MeasurementLine.Y2 = _secondPoint.Y;

                        MeasurementLine.Visibility = Visibility.Visible;
                        MeasurementCanvas.Children.Add(MeasurementLine);

                        EndingPoint.Name = "EndingPoint";
                        EndingPoint.Opacity = 0.8;
                        EndingPoint.StrokeThickness = 10;
                        EndingPoint.StrokeStartLineCap = PenLineCap.Round;
                        EndingPoint.StrokeEndLineCap = PenLineCap.Round;
                        EndingPoint.Stroke = new SolidColorBrush(Colors.DeepSkyBlue);

                        EndingPoint.X1 = _secondPoint.X;
                        EndingPoint.Y1 = _secondPoint.Y;
                        EndingPoint.X2 = _secondPoint.X;
                        EndingPoint.Y2 = _secondPoint.Y;
                        MeasurementCanvas.Children.Add(EndingPoint);

                        // The canvas is added to the grid only here, so it appears with all three
                        // markers at once.
                        VisualGrid.Children.Add(MeasurementCanvas);
                        _CanDraw = false;
                    }
                    spMeasurement.Visibility = Visibility.Visible;

                    textInstructions.Text = "Enter the distance from Point 1 to Point 2";

                    // Handled stops the click from travelling further up the element tree.
                    e.Handled = true;

                    textMeasurement.Focus();

                }
            }

        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Done();
        }

        /// <summary>
        /// Returns to the state before Point 1. New Line objects and a new canvas are created, and
        /// the old canvas is taken off VisualGrid. ResizeMode is not set back here;
        /// WindowSizeBtn_Click sets it after calling Reset.
        /// </summary>
        private void Reset()
        {
            _firstPoint = new();
            _secondPoint = new();
            _firstPointSet = false;
            Pt1 = new Point(0, 0);
            Pt2 = new Point(0, 0);

            Pt1m = new Point(0, 0);
            Pt2m = new Point(0, 0);

            OriginalPosition = new Point(0, 0);

            MeasurementLine = new Line();
            StartingPoint = new Line();
            EndingPoint = new Line();
            textInstructions.Text = "Click to select Point 1";
            spMeasurement.Visibility = Visibility.Collapsed;
            VisualGrid.Children.Remove(MeasurementCanvas);
            MeasurementCanvas = new Canvas()
            {
                Background = Brushes.Red,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top
            };

            _CanDraw = true;
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void textMeasurement_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Done();
            }
        }

        /// <summary>
        /// Runs only when the measurement box holds non-empty text. Any exception in the
        /// calculation clears the measurement box and leaves the dialog open.
        /// </summary>
        private void Done()
        {
            if (textMeasurement.Text.Trim() != string.Empty)
            {
                try
                {
                    UnderlayFilename = _FilePath;
                    // Text that cannot be parsed leaves the dialog open without saving.
                    if (!double.TryParse(textMeasurement.Text.Trim(), out var measurement))
                        return;

                    Measurement = measurement;
                    Units = cbUnits.Text;

                    // Distances between the two clicks, in VisualGrid units.
                    double xDistance = System.Math.Abs(_firstPoint.X - _secondPoint.X);
                    double yDistance = System.Math.Abs(_firstPoint.Y - _secondPoint.Y);

                    double measureXDistance = System.Math.Sqrt(System.Math.Pow(Measurement,2)/(1+System.Math.Pow(yDistance,2)/System.Math.Pow(xDistance,2)));

                    // Converts displayed units to bitmap units by the larger of the two axis
                    // ratios. For example, a 2000 x 1000 bitmap shown at 800 x 400 gives 2.5.
                    double scaleFactor = System.Math.Max(_bitmapImage.Width / imageUnderlay.ActualWidth, _bitmapImage.Height / imageUnderlay.ActualHeight);
                    double scaledXDistance = xDistance*scaleFactor;

                    double F = 1; //Initialize to 1 footer to be multiplied by measurement, 0.3048 meters to convert to meters.

                    // The opacity box is read as a whole percentage. Text with any non-digit, such
                    // as "60.5" or "-10", keeps the default of 100.
                    double opacity = 100;

                    try
                    {
                        if (!Regex.IsMatch(UnderlayOpacityTb.Text, "[^0-9]"))
                            opacity = Convert.ToDouble(UnderlayOpacityTb.Text);
                    }
                    catch { }

                    // Only values from 0 to 100 change the image: "60" gives 0.6. A value such as
                    // "150" leaves the current opacity, and that current opacity is what gets
                    // saved.
                    if(opacity/100 <= 1 && opacity / 100 >= 0)
                    {
                        imageUnderlay.Opacity = opacity / 100;
                    }

                    if (Units == "Meters")
                        F = 0.3048;

                    // Inches per image unit when the entry is in feet: 12 / 1 * 10 / 1000 = 0.12.
                    // With "Meters", 12 / 0.3048 turns each metre into about 39.37 inches.
                    // "Inches" and "Centimeters" get no factor here and are handled as feet.
                    UnderlayScaleFactor = (12 / F) * Measurement / (System.Math.Sqrt(xDistance * xDistance + yDistance * yDistance) * scaleFactor);

                    string underlayName = UnderlayNameTb.Text;

                    // An empty name box falls back to the name chosen in the constructor.
                    if (underlayName == string.Empty)
                        underlayName = _DefaultName;

                    _UnderlayData.UnderlayName = underlayName;
                    _UnderlayData.UnderlayOpacity = imageUnderlay.Opacity;
                    _UnderlayData.UnderlayScaleFactor = UnderlayScaleFactor;

                    // A name already in the dictionary, or an UnderlayImageValue equal to
                    // string.Empty, returns without closing, so the user can change the entry and
                    // try again.
                    if (!_UnderlayDictionary.ContainsKey(underlayName) && _UnderlayData.UnderlayImageValue!= string.Empty)
                    {
                        _UnderlayDictionary.Add(underlayName, _UnderlayData);                     
                    }
                    else
                        return;

                    // Setting DialogResult tells the code that opened the window with ShowDialog
                    // that an entry was added.
                    DialogResult = true;
                    Close();

                }
                catch (Exception ex)
                {
                    textMeasurement.Text = "";
                }


            }

        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shows the new size rounded to whole units.
            WindowSizeTb.Text = $"{Math.Round(Width,0)} x {Math.Round(Height, 0)}";
        }

        /// <summary>
        /// Clears any picked points first, because they were taken against the old image's layout.
        /// Only the file fields of _UnderlayData change here; the name, opacity and scale stay
        /// until Done. FilenameTb shows the file name without the size in this case.
        /// </summary>
        private void NewImageBtn_Click(object sender, RoutedEventArgs e)
        {
            Reset();
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files|*.bmp;*.jpg;*.png";
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == true)
            {
                if (openFileDialog.FileName != string.Empty)
                {
                    _FilePath = openFileDialog.FileName;
                    UnderlayFilename = _FilePath;
                    FilenameTb.Text = System.IO.Path.GetFileName(_FilePath);
                    WindowSizeTb.Text = $"{Width} x {Height}";
                    spMeasurement.Visibility = Visibility.Collapsed;
                    if (!File.Exists(_FilePath))
                    {
                        Close();
                    }
                    // The shown image and the stored file name, path and size follow the new file.
                    _bitmapImage = new BitmapImage(new Uri(_FilePath));
                    imageUnderlay.Source = _bitmapImage;
                    _UnderlayData.UnderlayFilename = System.IO.Path.GetFileName(_FilePath);
                    _UnderlayData.UnderlayImagePath = _FilePath;
                    _UnderlayData.UnderlayFileSize = Math.Round(Convert.ToDouble(new FileInfo(_FilePath).Length) / 1000000, 2).ToString();
                }
            }
        }

        private void CenterWindow()
        {
            // EnsureHandle creates the window handle if none exists yet, so the monitor lookup
            // works even before the window is shown.
            IntPtr mainWindowPtr = new WindowInteropHelper(this).EnsureHandle();
            IntPtr mainWindowSrc = NativeMethods.MonitorFromWindow(mainWindowPtr, NativeMethods.MONITOR_DEFAULTTONEAREST);

            IntPtr primaryWindowPtr = NativeMethods.MonitorFromWindow(IntPtr.Zero, NativeMethods.MONITOR_DEFAULTTOPRIMARY);

            // The window counts as "left" when the monitor nearest to it is the same handle as the
            // one returned for the primary flag.
            bool isLeft = mainWindowSrc == primaryWindowPtr ? true : false;

            if (isLeft)
                CenterWindowOnLeftScreen();
            else
                CenterWindowOnRightScreen();
        }

        /// <summary>
        /// Centres on the primary screen, raised by 20 units. On a 1920 x 1080 screen a 1024 x 768
        /// window gets Left 448 and Top 136.
        /// </summary>
        private void CenterWindowOnLeftScreen()
        {
            double left = SystemParameters.PrimaryScreenWidth;
            double top = SystemParameters.PrimaryScreenHeight;
            double windowWidth = Width;
            double windowHeight = Height;
            this.Left = left / 2 - windowWidth / 2;
            this.Top = top / 2 - windowHeight / 2 - 20;
            UpdateLayout();
        }
        /// <summary>
        /// Centres the window in a band one primary-screen width to the right of the primary, using
        /// the primary height for Top. With a 2560-wide primary, a 1024-wide window gets Left 3840
        /// - 512 = 3328. Primary widths up to 1920 leave the position unchanged.
        /// </summary>
        private void CenterWindowOnRightScreen()
        {
            double left = SystemParameters.PrimaryScreenWidth;
            double top = SystemParameters.PrimaryScreenHeight;
            double windowWidth = Width;
            double windowHeight = Height;

            double screenWidth = SystemParameters.PrimaryScreenWidth;
            if (screenWidth > 1920)
            {
                this.Left = left * 1.5 - windowWidth / 2;
                this.Top = top / 2 - windowHeight / 2 - 20;
                UpdateLayout();
            }
        }

        /// <summary>
        /// Content "S", "M" or "L" picks 900 x 640, 1024 x 768 or 1440 x 960. Any other content
        /// keeps the size but still resets and recentres the window. Reset drops points picked at
        /// the old size, and CanMinimize allows minimising but not resizing by dragging.
        /// </summary>
        private void WindowSizeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var buttonSent = sender as Button;
                switch (buttonSent.Content.ToString())
                {
                    case "S":
                        Width = 900;
                        Height = 640;
                        break;
                    case "M":
                        Width = 1024;
                        Height = 768;
                        break;
                    case "L":
                        Width = 1440;
                        Height = 960;
                        break;
                    default:
                        break;
                }

                Reset();
                CenterWindow();
                ResizeMode = ResizeMode.CanMinimize;
            }
        }
    }
}
