using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Small helpers shared by the designer's windows: waits, beeps, starting programs, file and
    /// string conversions, combo box look-ups, visual tree searches and text measuring.
    /// </summary>
    public static partial class Utilities
    {
        #region Fields
        private static readonly Random _random = new Random();

        /// <summary>
        /// The pause between two tries of a server call that returned null.
        /// </summary>
        private const int _threadDelayMilliseconds = 1000;

        /// <summary>
        /// What a TextBox adds around its text (padding, border and text margin on both sides).
        /// </summary>
        private const double _textBoxChrome = 8;
        #endregion

        #region Threads and processes
        /// <summary>
        /// Pauses the calling thread between two tries of a call that has not answered yet.
        /// </summary>
        public static void ThreadDelay()
        {
            Thread.Sleep(_threadDelayMilliseconds);
        }

        /// <summary>
        /// Three short beeps, one at each frequency.
        /// </summary>
        public static void TripleBeep(int freq1, int freq2, int freq3)
        {
            LibraryManager.Utilities.Utilities.TripleBeep(freq1, freq2, freq3);
        }

        /// <summary>
        /// Starts a program, or opens a file or folder with its program, passing the arguments.
        /// With elevated the program runs as administrator. False when Windows cannot start it.
        /// </summary>
        public static bool Run(string fileName, string arguments, bool elevated)
        {
            var processInfo = new ProcessStartInfo()
            {
                FileName = fileName,
                Arguments = arguments ?? string.Empty,
            };
            if (elevated) processInfo.Verb = "runas";

            try
            {
                Process.Start(processInfo);
            }
            catch (Win32Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ends every running process with this name (without ".exe").
        /// </summary>
        public static void CloseProcesses(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("CloseProcesses {0}: {1}", processName, ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes how long a stopped stopwatch ran, under the given name.
        /// </summary>
        public static void WriteTimeToConsole(Stopwatch stopwatch, string name)
        {
            Console.WriteLine("{0}: {1} ms", name, stopwatch.ElapsedMilliseconds);
        }
        #endregion

        #region Numbers
        /// <summary>
        /// True when value lies between min and max, both ends included.
        /// </summary>
        public static bool IsBetween(this double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        /// <summary>
        /// A random whole number for file and structure name suffixes.
        /// </summary>
        public static int GenerateRandomNumber()
        {
            lock (_random)
            {
                return _random.Next(100000, 1000000);
            }
        }

        /// <summary>
        /// A random integer from min to max, both included.
        /// </summary>
        public static int GetRandomInteger(int min, int max)
        {
            lock (_random)
            {
                return _random.Next(min, max + 1);
            }
        }

        /// <summary>
        /// A random whole number from min to max, as a double (e.g. 10000 to 99999 gives 48213).
        /// </summary>
        public static double GetRandomNumber(double min, double max)
        {
            lock (_random)
            {
                return Math.Round(min + _random.NextDouble() * (max - min));
            }
        }

        /// <summary>
        /// Order of a run of letters, counted like spreadsheet columns: a = 1, z = 26, aa = 27.
        /// No letters gives 0; case is ignored.
        /// </summary>
        public static int GetLetterOrder(string letters)
        {
            int order = 0;
            foreach (char c in (letters ?? string.Empty).ToLower())
            {
                if (c < 'a' || c > 'z') continue;
                order = order * 26 + (c - 'a' + 1);
            }
            return order;
        }

        /// <summary>
        /// Straight-line distance between two 3D points.
        /// </summary>
        public static double Get3DDistanceFrom(Point3D from, Point3D to)
        {
            return (to - from).Length;
        }

        /// <summary>
        /// True when the two points are no further apart than tolerance along X and along Y.
        /// </summary>
        public static bool ComparePointsWithTolerance(Point first, Point second, double tolerance)
        {
            return Math.Abs(first.X - second.X) <= tolerance && Math.Abs(first.Y - second.Y) <= tolerance;
        }

        /// <summary>
        /// Currency text ("$1,234.50") as a number.
        /// </summary>
        public static double GetDoubleFromCurrency(string currency)
        {
            return StringHelper.Numbers.GetDoubleFromCurrency(currency);
        }
        #endregion

        #region Units
        /// <summary>
        /// Inches as feet and inches, e.g. 360 gives 30'-0". With wholeInches the inches are
        /// rounded to whole inches, else to sixteenths.
        /// </summary>
        public static string ConvertInchesToArchitectural(double inches, bool wholeInches)
        {
            return StringHelper.Numbers.ConvertToArchitecturalText(inches, wholeInches ? 1d : 1d / 16d);
        }

        /// <summary>
        /// Feet as feet and inches, e.g. 30.5 gives 30'-6". A use zone is a minimum area, so its
        /// inches are rounded up instead of to the nearest inch.
        /// </summary>
        public static string ConvertFeetToArchitectural(double feet, bool isUseZone = false)
        {
            double inches = feet * 12;
            if (isUseZone) inches = Math.Ceiling(Math.Round(inches, 4));
            return StringHelper.Numbers.ConvertToArchitecturalText(inches, 1d);
        }

        /// <summary>
        /// Inches as meters with two decimals, e.g. 72 gives "1.83 m".
        /// </summary>
        public static string ConvertInchesToMetricUnits(double inches)
        {
            return string.Format("{0} m", Math.Round(inches * 0.0254, 2));
        }

        /// <summary>
        /// The stored age range (Age5_12, AGE2_5...) as printed text (5-12, 2-5...). Unknown
        /// ranges give an empty string.
        /// </summary>
        public static string ConvertAgeRange(string ageRange)
        {
            return new PlayDesignerData.DesignTabData { AgeRange = ageRange }.ConvertedAgeRange();
        }
        #endregion

        #region Strings
        /// <summary>
        /// Each word with a capital first letter and the rest lower case ("JOHN smith" gives
        /// "John Smith").
        /// </summary>
        public static string CapitalizeWords(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }

        /// <summary>
        /// A line of box-drawing dashes of the given length, for tooltips.
        /// </summary>
        public static string DLine(int length)
        {
            return new string('─', Math.Max(0, length));
        }

        /// <summary>
        /// The strings of the list that contain the fragment.
        /// </summary>
        public static List<string> FindStringsContainingFragment(List<string> strings, string fragment)
        {
            return strings.Where(s => s != null && s.Contains(fragment)).ToList();
        }

        /// <summary>
        /// The strings of the list that contain any of the fragments, each once.
        /// </summary>
        public static List<string> FindStringsContainingFragments(List<string> strings, List<string> fragments)
        {
            return strings.Where(s => s != null && fragments.Any(f => !string.IsNullOrEmpty(f) && s.Contains(f))).Distinct().ToList();
        }

        /// <summary>
        /// True when the part number is part of any of the strings.
        /// </summary>
        public static bool ContainsAnyPart(List<string> strings, string partNumber)
        {
            return strings.Any(s => s != null && s.Contains(partNumber));
        }

        /// <summary>
        /// The Type text of each list row, e.g. the names of the upcharge colours.
        /// </summary>
        public static List<string> ConvertListTypeToStringList(List<SQLTables.ListType> listTypes)
        {
            return listTypes.Select(lt => lt.Type).ToList();
        }

        /// <summary>
        /// Width and height in pixels of the text in this font.
        /// </summary>
        public static System.Drawing.SizeF GetStringlengthInPixels(string text, string fontFamily, double fontSize)
        {
            return StringHelper.Strings.GetStringLengthInPixels(text, fontFamily, fontSize);
        }

        /// <summary>
        /// Bytes as text for a database column, and back.
        /// </summary>
        public static string EncodeToString(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] DecodeToBytes(string text)
        {
            return Convert.FromBase64String(text);
        }
        #endregion

        #region Files
        /// <summary>
        /// Post height in inches from the fifth dash-separated field of a post's file name
        /// (e.g. "P-1-S-G-48-x" gives 48); an RV post adds 42.
        /// </summary>
        public static int GetPostHeightfromFilename(string filename, bool RVPost)
        {
            return PlayDesignerData.UTILITIES.GET.GetPostHeightfromFilename(filename, RVPost);
        }

        public static int GetPostHeightfromFilename(string filename)
        {
            return PlayDesignerData.UTILITIES.GET.GetPostHeightfromFilename(filename);
        }

        /// <summary>
        /// The whole height of a post from its file name, RV5 posts counted as RV posts.
        /// </summary>
        public static int GetAbsPostHeightfromFile(string filename, string systemType)
        {
            return GetPostHeightfromFilename(filename, (systemType ?? string.Empty).ToUpper() == "RV5");
        }

        /// <summary>
        /// Every line of a text file.
        /// </summary>
        public static List<string> ReadTxtListFromFile(string fileName)
        {
            return File.ReadAllLines(fileName).ToList();
        }

        /// <summary>
        /// Width and height in pixels of a JPEG, read from its frame header without decoding the
        /// image. Both are 0 when the file holds no frame header.
        /// </summary>
        public static void GetJpegDimension(string fileName, out int width, out int height)
        {
            width = 0;
            height = 0;
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (reader.ReadByte() != 0xFF || reader.ReadByte() != 0xD8) return;

                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    if (reader.ReadByte() != 0xFF) continue;
                    byte marker = reader.ReadByte();
                    while (marker == 0xFF) marker = reader.ReadByte();

                    // Markers without a length: start of image, end of image, restarts.
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) continue;
                    if (marker == 0xD9 || marker == 0xDA) return;

                    int length = (reader.ReadByte() << 8) | reader.ReadByte();

                    // Start of frame (all but DHT C4, JPG C8 and DAC CC): precision, height, width.
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        reader.ReadByte();
                        height = (reader.ReadByte() << 8) | reader.ReadByte();
                        width = (reader.ReadByte() << 8) | reader.ReadByte();
                        return;
                    }

                    reader.BaseStream.Seek(length - 2, SeekOrigin.Current);
                }
            }
        }
        #endregion

        #region Components
        /// <summary>
        /// The component's 2D drawing from the library, LibraryPath\Family\FileName\FileName.xaml,
        /// the family taken from the component data. Null when the component, its file or its
        /// drawing cannot be read.
        /// </summary>
        public static Data_Structures.Component2D LoadComponent2D(string fileName, string libraryPath)
        {
            if (!Data_Structures.ComponentDataDictionary.Instance.ContainsKey(fileName))
            {
                Console.WriteLine("LoadComponent2D: {0} is not in the component data", fileName);
                return null;
            }
            string family = Data_Structures.ComponentDataDictionary.Instance[fileName].Family;
            return LoadComponent2DCanvas(string.Format("{0}{1}\\{2}\\", libraryPath, family, fileName), fileName + ".xaml");
        }

        /// <summary>
        /// The component the 2D XAML file in the folder describes: the library's drawings are
        /// saved Component2D elements whose Content is the drawing's Canvas. Null when the file
        /// is missing or holds no component.
        /// </summary>
        public static Data_Structures.Component2D LoadComponent2DCanvas(string folderPath, string xamlFileName)
        {
            string path = Path.Combine(folderPath, xamlFileName);
            if (!File.Exists(path)) return null;

            try
            {
                // DynamicResource becomes StaticResource so that XamlReader.Parse can resolve
                // resources defined in the same file without a live resource tree.
                string xamlContents = File.ReadAllText(path).Replace("DynamicResource", "StaticResource");
                return XamlReader.Parse(xamlContents) as Data_Structures.Component2D;
            }
            catch (Exception ex)
            {
                Console.WriteLine("LoadComponent2DCanvas {0}: {1}", path, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// A new copy of the component's 2D drawing for a top view (site plan, output): the
        /// design's 2D drawing is the view from above.
        /// </summary>
        public static Data_Structures.Component2D GetComponent2DTopView(string fileName, string libraryPath)
        {
            return LoadComponent2D(fileName, libraryPath);
        }
        #endregion

        #region Combo boxes
        /// <summary>
        /// Index of the first item whose Tag or, lacking a Tag, whose text equals the value; -1
        /// when none does.
        /// </summary>
        public static int GetSelectedIndexFromTagText(ComboBox comboBox, string value)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                object item = comboBox.Items[i];
                if (item is ComboBoxItem cbi)
                {
                    string tagText = cbi.Tag != null ? cbi.Tag.ToString() : cbi.Content?.ToString();
                    if (tagText == value) return i;
                }
                else if (item != null && item.ToString() == value)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Selects the first item whose text equals the value and returns its index (-1 and no
        /// selection when none does).
        /// </summary>
        public static int GetSelectedIndexFromTextValue(ComboBox comboBox, string value)
        {
            int index = -1;
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (GetSelectedValueFromIndex(comboBox, i) == value)
                {
                    index = i;
                    break;
                }
            }
            comboBox.SelectedIndex = index;
            return index;
        }

        /// <summary>
        /// Text of the item at the index (a ComboBoxItem's content), or an empty string.
        /// </summary>
        public static string GetSelectedValueFromIndex(ComboBox comboBox, int index)
        {
            if (index < 0 || index >= comboBox.Items.Count) return string.Empty;
            object item = comboBox.Items[index];
            if (item is ComboBoxItem cbi) item = cbi.Content;
            return item?.ToString() ?? string.Empty;
        }
        #endregion

        #region Visual tree
        /// <summary>
        /// The nearest ancestor of the given type, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null)
            {
                if (parent is T found) return found;
                parent = GetParent(parent);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null) return null;
            DependencyObject parent = null;
            if (child is Visual || child is Visual3D) parent = VisualTreeHelper.GetParent(child);
            if (parent == null) parent = LogicalTreeHelper.GetParent(child);
            if (parent == null && child is FrameworkElement fe) parent = fe.Parent;
            return parent;
        }

        /// <summary>
        /// The element of the given type under the point (in parent's coordinates): the hit
        /// element or its nearest ancestor of that type inside parent; null when none.
        /// </summary>
        public static UIElement GetUIElementFromParent(Type type, UIElement parent, Point point)
        {
            DependencyObject hit = parent.InputHitTest(point) as DependencyObject;
            while (hit != null && hit != parent)
            {
                if (type.IsInstanceOfType(hit)) return hit as UIElement;
                hit = GetParent(hit);
            }
            return null;
        }

        /// <summary>
        /// The monitor under the point, see PlayDesignerGraphics.GetDisplayData.
        /// </summary>
        public static Data_Structures.DisplayHWClass GetDisplayData(Visual visual, Point screenPoint)
        {
            return PlayDesignerGraphics.GetDisplayData(visual, screenPoint);
        }

        /// <summary>
        /// A point given in the element's coordinates, in relativeTo's coordinates.
        /// </summary>
        public static Point GetPointRelativeTo(UIElement element, Point point, UIElement relativeTo)
        {
            return element.TranslatePoint(point, relativeTo);
        }
        #endregion

        #region Text boxes
        /// <summary>
        /// Size (width, height) a TextBox needs to show the text in this font at the display's
        /// DPI. A width or height above 0 is the least size returned; a width above 0 also wraps
        /// the text at that width.
        /// </summary>
        public static (double, double) CalculateTextBoxSize(string text, string fontFamily, double fontSize, double width, double height, double dpi)
        {
            var formattedText = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(fontFamily), fontSize, Brushes.Black, dpi > 0 ? dpi / 96.0 : 1.0);
            if (width > 0) formattedText.MaxTextWidth = width;

            double textWidth = formattedText.WidthIncludingTrailingWhitespace + _textBoxChrome;
            double textHeight = formattedText.Height + _textBoxChrome;
            return (Math.Max(width, textWidth), Math.Max(height, textHeight));
        }

        /// <summary>
        /// Sets the TextBox's width and height to what its text needs.
        /// </summary>
        public static void ResizeTextBoxToText(TextBox textBox, double dpi)
        {
            (double width, double height) = CalculateTextBoxSize(textBox.Text, textBox.FontFamily.ToString(), textBox.FontSize, 0, 0, dpi);
            textBox.Width = width;
            textBox.Height = height;
        }
        #endregion

        #region Graphics
        /// <summary>
        /// The transform as XAML (null for no transform), e.g. to store it in a saved file.
        /// </summary>
        public static XElement SerializeRenderTransform(this Transform transform)
        {
            if (transform == null) return null;
            return XElement.Parse(XamlWriter.Save(transform));
        }

        /// <summary>
        /// The transform stored by SerializeRenderTransform, held by this element either as a
        /// child element or as its text; text that is not XAML is read as a matrix
        /// ("1,0,0,1,0,0" or "Identity").
        /// </summary>
        public static Transform DeserializeRenderTransform(this XElement element)
        {
            string xaml = element.HasElements ? element.Elements().First().ToString() : element.Value.Trim();
            if (string.IsNullOrWhiteSpace(xaml)) return Transform.Identity;
            if (!xaml.StartsWith("<")) return new MatrixTransform(Matrix.Parse(xaml));
            return (Transform)XamlReader.Parse(xaml);
        }

        /// <summary>
        /// A rendered bitmap as a BitmapImage (encoded as PNG in memory).
        /// </summary>
        public static BitmapImage ConvertRenderTargetBitmap(BitmapSource bitmap)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var bitmapImage = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
            }
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// A width by height image filled with the colour, e.g. for a menu icon.
        /// </summary>
        public static BitmapImage CreateBitmapImageFromColor(Color color, int width, int height)
        {
            var visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(new SolidColorBrush(color), null, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return ConvertRenderTargetBitmap(bitmap);
        }

        /// <summary>
        /// Adds the resource dictionary at the URI to the window's resources.
        /// </summary>
        public static void ApplyStylesheet(Window window, string uri)
        {
            try
            {
                var dictionary = new ResourceDictionary() { Source = new Uri(uri, UriKind.RelativeOrAbsolute) };
                window.Resources.MergedDictionaries.Add(dictionary);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ApplyStylesheet {0}: {1}", uri, ex.Message);
            }
        }

        /// <summary>
        /// The font weight, font family and line type named by the texts of the announcement
        /// tables, by PD_Announcement's rules.
        /// </summary>
        public static FontWeight GetFontWeightFromString(string fontWeight)
        {
            return new PlayDesignerData.PD_Announcement().GetFontWeightFromString(fontWeight);
        }

        public static FontFamily GetFontFamilyFromString(string fontFamily)
        {
            return new PlayDesignerData.PD_Announcement().GetFontFamilyFromString(fontFamily);
        }

        public static PlayDesignerData.LineTypeEnum GetLineTypeFromString(string lineType)
        {
            return new PlayDesignerData.PD_Announcement().GetLineTypeFromString(lineType);
        }
        #endregion
    }
}
