/*
 * Partial of the SitePlan3D window that handles zooming of the 2D site plan and the raster
 * underlay images placed beneath it. ZoomToExtents measures every Component2D on SitePlan2D,
 * including its rotation about its insertion point, and hands the padded box to ZoomWindow.
 * Underlays are loaded by BtnAddUnderlay_Click into an Image whose Tag holds an UnderlayData
 * record, and are then rotated, inspected, re-sorted, removed or given a new axis. These methods
 * share _UnderlayDictionary, keyed by the image Name, as the store of each underlay's axis and
 * sort order; the Tag record serves as a fallback. GetTopLeftRelativeToCanvas supplies the axis
 * point that rotation pivots on and that the crosshair markers are drawn at.
 */
using ABI.Document;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.Modules;
using PlayDesigner.Utilities;
using PlayDesigner.UI.Editors;
using PlayDesigner.UI.Forms;
using PlayDesigner.UI.Helpers;
using SQLTables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ZoomCanvas;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Help Methods - Private
        /// <summary>
        /// Draws two outlines on SitePlan2D, all lines tagged "Temp": a red quadrilateral through
        /// the four given corners in the order TL, TR, BR, BL and back to TL, so it follows any
        /// rotation, and a purple axis-aligned rectangle spanning bounds.Min to bounds.Max. For
        /// example, corners rotated 45 degrees give a red diamond, and CalculateBounds of those
        /// same corners gives the purple box around it.
        /// </summary>
        private void DrawZEBoundsToSitePlan2D(Point TL, Point TR, Point BL, Point BR,
            (Point Min, Point Max) bounds)
        {
            try
            {
                // Each edge runs from the end point of the previous one, so the four red lines
                // form a closed loop; round caps hide the gaps where the 1-pixel strokes meet at
                // the corners.
                Line top = new Line()
                {
                    X1 = TL.X,
                    Y1 = TL.Y,
                    X2 = TR.X,
                    Y2 = TR.Y,
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(top);

                Line right = new Line()
                {
                    X1 = TR.X,
                    Y1 = TR.Y,
                    X2 = BR.X,
                    Y2 = BR.Y,
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(right);

                Line bot = new Line()
                {
                    X1 = BR.X,
                    Y1 = BR.Y,
                    X2 = BL.X,
                    Y2 = BL.Y,
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(bot);

                Line left = new Line()
                {
                    X1 = BL.X,
                    Y1 = BL.Y,
                    X2 = TL.X,
                    Y2 = TL.Y,
                    Stroke = Brushes.Red,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(left);

                // The four purple lines walk the box Min.X/Min.Y, then Max.X/Min.Y, then
                // Max.X/Max.Y, then Min.X/Max.Y and back to the start; the variable names minX,
                // minY, maxX and maxY label these edges only loosely.
                Line minX = new Line()
                {
                    X1 = bounds.Min.X,
                    Y1 = bounds.Min.Y,
                    X2 = bounds.Max.X,
                    Y2 = bounds.Min.Y,
                    Stroke = Brushes.Purple,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(minX);

                Line minY = new Line()
                {
                    X1 = bounds.Max.X,
                    Y1 = bounds.Min.Y,
                    X2 = bounds.Max.X,
                    Y2 = bounds.Max.Y,
                    Stroke = Brushes.Purple,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(minY);

                Line maxX = new Line()
                {
                    X1 = bounds.Max.X,
                    Y1 = bounds.Max.Y,
                    X2 = bounds.Min.X,
                    Y2 = bounds.Max.Y,
                    Stroke = Brushes.Purple,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(maxX);

                Line maxY = new Line()
                {
                    X1 = bounds.Min.X,
                    Y1 = bounds.Max.Y,
                    X2 = bounds.Min.X,
                    Y2 = bounds.Min.Y,
                    Stroke = Brushes.Purple,
                    StrokeThickness = 1,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Tag = "Temp"
                };
                SitePlan2D.Children.Add(maxY);
            }
            catch (Exception ex)
            {
                // Any failure is only written to the console, so lines added before the exception
                // stay on the canvas.
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rotates point around rotationAxis by rotationAngle degrees with the standard 2D rotation
        /// matrix. Example: point (2,1) about (1,1) by 90 is moved to (1,0), rotated to (0,1) and
        /// moved back to (1,2). On a WPF canvas, where Y grows downward, a positive angle therefore
        /// turns clockwise on screen.
        /// </summary>
        public static Point RotatePoint(Point point, double rotationAngle, Point rotationAxis)
        {
            try
            {
                // The angle arrives in degrees, but Math.Cos and Math.Sin take radians.
                double angleInRadians = rotationAngle * (Math.PI / 180);
                double cosTheta = Math.Cos(angleInRadians);
                double sinTheta = Math.Sin(angleInRadians);

                // The point is moved so that the axis sits at the origin, because the rotation
                // formula below only turns points about (0,0).
                double translatedX = point.X - rotationAxis.X;
                double translatedY = point.Y - rotationAxis.Y;

                // x' = x·cosθ − y·sinθ and y' = x·sinθ + y·cosθ; after this the axis offset is
                // added back.
                double rotatedX = translatedX * cosTheta - translatedY * sinTheta;
                double rotatedY = translatedX * sinTheta + translatedY * cosTheta;

                double x = rotatedX + rotationAxis.X;
                double y = rotatedY + rotationAxis.Y;
                return new Point(x, y);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // On an exception the input point is returned unchanged rather than a partial
                // result.
                return point;
            }
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of points as its two extreme corners. A null or
        /// empty list yields (0,0),(0,0). Example: (3,5), (1,7), (4,2) gives Min (1,2) and Max
        /// (4,7); neither corner needs to be one of the inputs.
        /// </summary>
        public static (Point Min, Point Max) CalculateBounds(List<Point> points)
        {
            try
            {
                // This guard is what makes points[0] below valid.
                if (points == null || points.Count == 0) return (new Point(), new Point());
                // Point is a struct, so MinPoint and MaxPoint are independent copies of the first
                // point that can be shrunk and grown separately.
                Point MinPoint = points[0];
                Point MaxPoint = points[0];
                // X and Y are tracked on their own, so each coordinate of Min and Max can come
                // from a different point.
                foreach (Point p in points)
                {
                    if (p.X < MinPoint.X)
                        MinPoint.X = p.X;
                    if (p.Y < MinPoint.Y)
                        MinPoint.Y = p.Y;
                    if (p.X > MaxPoint.X)
                        MaxPoint.X = p.X;
                    if (p.Y > MaxPoint.Y)
                        MaxPoint.Y = p.Y;
                }
                return (MinPoint, MaxPoint);
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return (new Point(), new Point());
        }

        /// <summary>
        /// Fits the view to all Component2D children of SitePlan2D. For each one it takes the four
        /// corners of its ActualWidth × ActualHeight box relative to its InsertionPoint, rotates
        /// them by −Rotation, and adds the axis-aligned box of the result to Position. It then
        /// resets the zoom and frames the union, padded by 160 units, into a vpW × vpH viewport.
        /// Other kinds of children are ignored.
        /// </summary>
        public void ZoomToExtents(double vpW, double vpH)
        {
            try
            {
                // UpdateLayout runs first so that ActualWidth and ActualHeight hold measured
                // sizes; before a layout pass they can still be zero.
                UpdateLayout();
                if (SitePlan2D.Children.Count == 0) return;

                // The min values start at double.MaxValue so that the first component sets them.
                // The max values start at 0.0, so the far edge of the extents is never less than
                // 0.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = 0.0;
                double maxY = 0.0;

                foreach (UIElement child in SitePlan2D.Children)
                {
                    // Only Component2D elements count toward the extents; other children of
                    // SitePlan2D are skipped.
                    if (child is Component2D)
                    {
                        Component2D comp2d = child as Component2D;
                        List<System.Windows.Vector> corners = new List<System.Windows.Vector>();

                        // Matrix.Rotate(θ) maps (x,y) to (x·cosθ − y·sinθ, x·sinθ + y·cosθ), and
                        // here θ is the component's negated rotation.
                        System.Windows.Media.Matrix rotationMatrix = System.Windows.Media.Matrix.Identity;
                        rotationMatrix.Rotate(-comp2d.Rotation);

                        // Corners are offsets from the insertion point, which is the pivot the
                        // component's Position refers to. So a 100×50 component with insertion
                        // point (50,25) gives corners (−50,−25), (50,−25), (50,25) and (−50,25).
                        corners.Add(new System.Windows.Vector(-comp2d.InsertionPoint.X, -comp2d.InsertionPoint.Y)); // top left
                        corners.Add(new System.Windows.Vector(comp2d.ActualWidth - comp2d.InsertionPoint.X, -comp2d.InsertionPoint.Y)); // top right
                        corners.Add(new System.Windows.Vector(comp2d.ActualWidth - comp2d.InsertionPoint.X, comp2d.ActualHeight - comp2d.InsertionPoint.Y)); // bottom right
                        corners.Add(new System.Windows.Vector(-comp2d.InsertionPoint.X, comp2d.ActualHeight - comp2d.InsertionPoint.Y)); // bottom left

                        // Continuing the example with Rotation 90, the corners rotated by −90
                        // become (−25,50), (−25,−50), (25,−50) and (25,50). Their box has its
                        // minimum at (−25,−50) and measures 50 wide and 100 high, so the
                        // component's footprint is taller than it is wide.
                        corners = corners.Select(v => rotationMatrix.Transform(v)).ToList();

                        // The smallest X and Y of the rotated corners give the box's offset from
                        // Position, and the width and height below are the spread of those
                        // corners.
                        Point p = new Point(corners.Min(v => v.X), corners.Min(v => v.Y));

                        double width = corners.Max(v => v.X) - corners.Min(v => v.X);
                        double height = corners.Max(v => v.Y) - corners.Min(v => v.Y);

                        System.Windows.Vector translatedPoint = new System.Windows.Vector(p.X, p.Y);

                        // Each component's box is Position plus offset, extended by width and
                        // height, and it only grows the running extents.
                        if (comp2d.Position.Y + translatedPoint.Y < minY) minY = comp2d.Position.Y + translatedPoint.Y;
                        if (comp2d.Position.Y + translatedPoint.Y + height > maxY) maxY = comp2d.Position.Y + translatedPoint.Y + height;
                        if (comp2d.Position.X + translatedPoint.X < minX) minX = comp2d.Position.X + translatedPoint.X;
                        if (comp2d.Position.X + translatedPoint.X + width > maxX) maxX = comp2d.Position.X + translatedPoint.X + width;
                    }
                }

                // The ratio MinZoomFactor / CurrentZoomFactor is passed to Zoom in the same
                // relative form the zoom buttons use with ZoomFactor and its reciprocal, so
                // ZoomWindow starts from the minimum zoom level.
                Zoom(MinZoomFactor / CurrentZoomFactor);

                // A margin of 160 canvas units is added on every side so that components on the
                // edge are not flush with the viewport border.
                double offset = 160.0;
                ZoomWindow(new Point(minX - offset, minY - offset), new Point(maxX + offset, maxY + offset), vpW, vpH);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        #endregion Help Methods - Private
        #region Event Methods - Buttons
        /// <summary>
        /// Zooms to the extents through the ZoomToExtents overload that takes ZoomToUnderlay, and
        /// stores the four returned corners in TL, TR, BL and BR.
        /// </summary>
        private void BtnZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            // Exceptions are only written to the console, so a failed zoom leaves the view and the
            // stored corners as they were.
            try
            {
                (TL, TR, BL, BR) = ZoomToExtents(ZoomToUnderlay);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void BtnZoomWindow_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Zoom receives a relative factor, so repeated clicks compound; the zoom-out button passes
        /// the reciprocal so that one in and one out cancel.
        /// </summary>
        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            Zoom(ZoomFactor);
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // 1 / ZoomFactor undoes one zoom-in step; with a ZoomFactor of 1.25, for example, this
            // passes 0.8.
            Zoom(1 / ZoomFactor);
        }

        #endregion Event Methods - Buttons
        #region Event Methods - Underlay Features
        /// <summary>
        /// Loads an image file as a new underlay. It checks the file size, lets UnderlayWindow name
        /// and scale the image, re-encodes the image to JPEG in memory, places it centred on
        /// UnderlayCanvas, and stores an UnderlayData record in the image's Tag. Any exception
        /// after the dialog is swallowed, so a failed load adds nothing further.
        /// </summary>
        private void BtnAddUnderlay_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            // The limit is 5,000,000 bytes, measured in decimal megabytes (1000², not 1024²).
            double MAX_UNDERLAY_SIZE = 5000 * 1000.0;

            // Converts the byte limit to MB for the message: 5,000,000 / 1,000,000 = 5, rounded to
            // 2 decimals, then formatted and parsed back, giving 5.
            double fileMaxSize = Convert.ToDouble(string.Format("{0}", (double)Math.Round((double)(MAX_UNDERLAY_SIZE / Math.Pow(1000, 2)), 2)));

            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Image Files|*.bmp;*.jpg;*.png";
            openFileDialog.RestoreDirectory = true;
            // The result of ShowDialog is not checked; a cancelled dialog leaves FileName empty,
            // and the test below treats that as nothing to do.
            openFileDialog.ShowDialog();

            // An empty FileName means no file was picked, and the method falls through to its
            // final return.
            if (openFileDialog.FileName != "")
            {
                FileInfo fileInfo = new FileInfo(openFileDialog.FileName);
                // size is a readonly property on FileInfo.

                if (fileInfo.Length == 0)
                {
                    // An empty file is rejected before the size limit check and before the image
                    // is ever opened.
                    string message = "File Size: 0 KB\nThe Underlay file size is zero.";
                    MessageBox.Show(message, "Underlay Image Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Example: a 7,345,678-byte file is rejected and reported as 7.35MB against the
                // 5MB maximum.
                if (fileInfo.Length > MAX_UNDERLAY_SIZE)
                {
                    double len = Convert.ToDouble(fileInfo.Length);
                    string mb = string.Format("{0}", (double)Math.Round((double)(len / Math.Pow(1000, 2)), 2));
                    string fileSize = string.Format("File Size: {0}MB (Maximum Allowed File Size: {1}MB)\nThe Underlay file size exceeds the maximum limit.", mb, fileMaxSize);
                    MessageBox.Show(fileSize, "Underlay Image Too Large", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // UnderlayWindow receives the shared _UnderlayDictionary and returns the name,
                // file path, opacity and scale factor used below; anything but an explicit OK
                // (true) abandons the add.
                UnderlayWindow underlayWindow = new UnderlayWindow(openFileDialog.FileName, true, _UnderlayDictionary);
                bool? result = underlayWindow.ShowDialog();

                if (result != true)
                {
                    return;
                }

                try
                {
                    // A NaN scale factor is how UnderlayWindow's result is checked here for
                    // reference points too close to scale; no image is created in that case.
                    if (double.IsNaN(underlayWindow.UnderlayScaleFactor))
                    {
                        MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                        return;
                    }
                    // The underlay name is added to UnderlaySelectionCb as a ComboBoxItem, and the
                    // selection then moves to the entry whose tag text matches that name.
                    ComboBoxItem item = new ComboBoxItem { Content = underlayWindow.UnderlayData.UnderlayName };
                    if (!UnderlaySelectionCb.Items.Contains(underlayWindow.UnderlayData.UnderlayName))
                        UnderlaySelectionCb.Items.Add(item);
                    UnderlaySelectionCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTagText(UnderlaySelectionCb, underlayWindow.UnderlayData.UnderlayName);
                    BitmapImage bmi = new BitmapImage();
                    // The file is decoded with System.Drawing, re-encoded as JPEG into a
                    // MemoryStream, and the BitmapImage is fed a new MemoryStream made from those
                    // bytes. That second stream is not in a using block, so it stays open after
                    // the file and the first buffer are disposed, and it is read again below as
                    // StreamSource for UnderlayImageValue.
                    using (FileStream fs = File.OpenRead(underlayWindow.UnderlayFilename))
                    using (var image = new System.Drawing.Bitmap(fs))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        image.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                        bmi.BeginInit();
                        bmi.StreamSource = new MemoryStream(ms.ToArray());
                        bmi.EndInit();
                    }
                    double scaleFactor = underlayWindow.UnderlayScaleFactor;

                    Image selectedUnderlay = SelectedUnderlayImage(true);
                    selectedUnderlay.Name = underlayWindow.UnderlayData.UnderlayName;
                    selectedUnderlay.Source = bmi;
                    selectedUnderlay.Opacity = underlayWindow.imageUnderlay.Opacity;
                    // The scale goes in LayoutTransform, not RenderTransform, so RenderTransform
                    // stays free for the MatrixTransform that RotateUnderlayDegrees builds.
                    selectedUnderlay.LayoutTransform = new ScaleTransform(scaleFactor, scaleFactor);
                    selectedUnderlay.UpdateLayout();
                    selectedUnderlay.Margin = new Thickness(0);
                    System.Windows.Media.Matrix trans = new System.Windows.Media.Matrix(1, 0, 0, 1, 0, 0);
                    // The image is centred within a 10000 × 10000 area; GetTopLeftRelativeToCanvas
                    // has (5000,5000), the middle of that area, as its own default corner.
                    CenterImageOnCanvas(selectedUnderlay, 10000, 10000);
                    selectedUnderlay.BringIntoView();
                    selectedUnderlay.UpdateLayout();
                    RenderOptions.SetBitmapScalingMode(selectedUnderlay, BitmapScalingMode.HighQuality);
                    var image2 = selectedUnderlay.Source as BitmapImage;
                    double len2 = Convert.ToDouble(fileInfo.Length);
                    // The size text uses the same decimal-MB rounding as the limit check, for
                    // example "3.27MB".
                    string mbImage = string.Format("{0}MB", (double)Math.Round((double)(len2 / Math.Pow(1000, 2)), 2));
                    // The record starts with sort order 0, rotation 0 and transform "Identity".
                    // The image bytes are stored as a string from the BitmapImage's stream. The
                    // axis is the image's current top-left, from GetTopLeftRelativeToCanvas, and
                    // is the pivot for later rotations.
                    UnderlayData data = new UnderlayData()
                    {
                        UnderlayName = selectedUnderlay.Name,
                        UnderlayFilename = underlayWindow.UnderlayData.UnderlayFilename,
                        UnderlayImagePath = underlayWindow.UnderlayData.UnderlayImagePath,
                        UnderlayFileSize = mbImage,
                        UnderlaySortOrder = 0,
                        UnderlayImage = selectedUnderlay,
                        UnderlayRasterImage = image2,
                        UnderlayWidth = image2.Width,
                        UnderlayHeight = image2.Height,
                        UnderlayMargin = new Thickness(0),
                        UnderlayScaleFactor = scaleFactor,
                        UnderlayRotation = 0,
                        UnderlayOpacity = selectedUnderlay.Opacity,
                        UnderlayAxis = GetTopLeftRelativeToCanvas(selectedUnderlay),
                        UnderlayImageValue = GraphicsHelper.Imaging.ConvertImageToString(image2.StreamSource as MemoryStream),
                        UnderlayTransformValue = "Identity",
                    };
                    // Storing the record in Tag is what lets the rotate, info and crosshair
                    // methods find this underlay's data when the dictionary has no entry for its
                    // name.
                    selectedUnderlay.Tag = data;
                    UnderlayCanvas.Children.Add(selectedUnderlay);
                    // The per-underlay controls are enabled and drawn fully opaque; removing an
                    // underlay sets them back to 0.4 opacity and turns off hit testing.
                    ActiveUnderlayControlsStack.IsHitTestVisible = true;
                    ActiveUnderlayControlsStack.Opacity = 1.0;
                }
                catch (Exception)
                {
                }
            }
            return;
        }

        /// <summary>
        /// After a Yes/No confirmation, clears the selected underlay. Its Source is cleared and its
        /// transform and margin are reset, axis marker lines are removed, the underlay controls are
        /// dimmed, its dictionary entry is dropped by name, and the combo box is rebuilt from the
        /// dictionary.
        /// </summary>
        private void BtnRemoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            Image image = SelectedUnderlayImage(false);
            if (image != null)
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you want to delete the underlay " + image.Name + "?", "Delete Underlay", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The Image element itself is not taken off UnderlayCanvas here; only its
                        // bitmap, transform and margin are cleared.
                        image.Source = null;
                        image.RenderTransform = Transform.Identity;
                        image.Margin = new Thickness(0, 0, 0, 0);
                        // All lines tagged "UnderlayAxis" are removed, which takes down the
                        // crosshairs of every underlay, not only this one.
                        RemoveLines("UnderlayAxis");
                        ActiveUnderlayControlsStack.IsHitTestVisible = false;
                        ActiveUnderlayControlsStack.Opacity = 0.4;
                        // Removal is keyed on image.Name, the same key BtnAddUnderlay_Click gives
                        // the image and that the other underlay methods use for lookups.
                        if (_UnderlayDictionary.ContainsKey(image.Name)) _UnderlayDictionary.Remove(image.Name);
                        UpdateUnderlayComboBox(_UnderlayDictionary);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the selected underlay by degrees about its stored UnderlayAxis and adds the turn
        /// to the current RenderTransform matrix, so successive calls compound. The imageWidth and
        /// imageHeight arguments are not used in the calculation. With UpdateUnderlayRotation set,
        /// the running total in UnderlayData.UnderlayRotation also grows; it is not wrapped, and
        /// the info dialog shows it modulo 360.
        /// </summary>
        private void RotateUnderlayDegrees(double degrees, double imageWidth, double imageHeight, bool UpdateUnderlayRotation)
        {
            Image selectedUnderlay = SelectedUnderlayImage(false);
            if (selectedUnderlay != null)
            {
                try
                {
                    // If the Tag holds no UnderlayData, a blank record is used; the pivot then
                    // comes from its default axis, and the rotation total is added to a record
                    // that is thrown away.
                    UnderlayData data = new UnderlayData();
                    if (selectedUnderlay != null && selectedUnderlay.Tag is UnderlayData)
                    {
                        data = selectedUnderlay.Tag as UnderlayData;
                    }
                    // The current RenderTransform matrix is taken as the base, so this rotation is
                    // added on top of earlier rotations instead of replacing them.
                    System.Windows.Media.Matrix m = selectedUnderlay.RenderTransform.Value;
                    // UnderlayAxis is in canvas terms, while RenderTransform works in the image's
                    // own space offset by its Margin. Subtracting Margin.Left and Margin.Top
                    // converts the pivot; for example, axis (300,200) with margin (100,50) pivots
                    // at (200,150).
                    m.RotateAt(degrees, data.UnderlayAxis.X - selectedUnderlay.Margin.Left, data.UnderlayAxis.Y - selectedUnderlay.Margin.Top);
                    selectedUnderlay.RenderTransform = new MatrixTransform(m);
                    // Only the stored total is updated here; the visible turn has already been
                    // applied through the matrix whether or not this flag is set.
                    if (UpdateUnderlayRotation) data.UnderlayRotation += degrees;
                    selectedUnderlay.UpdateLayout();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Rotates the selected underlay left (counter-clockwise on screen) by the step held in
        /// _UnderlayRotationDegrees, passing the negated step; the right-hand button below passes
        /// it positive. Both record the turn in UnderlayRotation.
        /// </summary>
        private void btnRotLeftUnderlay_Click(object sender, RoutedEventArgs e)
        {
            Image selectedUnderlay = SelectedUnderlayImage(false);
            if (selectedUnderlay != null)
            {
                try
                {
                    // A negative angle is a counter-clockwise turn on the Y-down canvas.
                    RotateUnderlayDegrees(-_UnderlayRotationDegrees, selectedUnderlay.ActualWidth, selectedUnderlay.ActualHeight, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private void btnRotRightUnderlay_Click(object sender, RoutedEventArgs e)
        {
            Image selectedUnderlay = SelectedUnderlayImage(false);
            if (selectedUnderlay != null)
            {
                try
                {
                    // A positive angle is a clockwise turn on the Y-down canvas.
                    RotateUnderlayDegrees(_UnderlayRotationDegrees, selectedUnderlay.ActualWidth, selectedUnderlay.ActualHeight, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Prompts for the step size that the rotate-left and rotate-right buttons use, stores it
        /// in _UnderlayRotationDegrees and shows it in UnderlayRotationDegrees. The dialog is
        /// seeded from the RotationDegrees text.
        /// </summary>
        private void btnRotateUnderlayDegrees_Click(object sender, RoutedEventArgs e)
        {
            Image selectedUnderlay = SelectedUnderlayImage(false);
            if (selectedUnderlay != null)
            {
                try
                {
                    string Description = string.Empty;
                    // Convert.ToInt32 throws on text that is not a whole number; the catch below
                    // then skips the dialog, and the step stays unchanged.
                    RotationDegreesWindow rotationDegreesWindow = new RotationDegreesWindow(100, 300, Description, Convert.ToInt32(RotationDegrees.Text));
                    rotationDegreesWindow.ShowDialog();
                    // The dialog's Result is taken whatever way the dialog was closed.
                    _UnderlayRotationDegrees = rotationDegreesWindow.Result;
                    UnderlayRotationDegrees.Text = rotationDegreesWindow.Result.ToString();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Keeps the underlay move-amount box to allowed text. When IsTextAllowed rejects the
        /// trimmed text, the box reverts to the text in its Tag, or to "10" when Tag is null.
        /// </summary>
        private void UnderlayMovAmtTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    // Setting Text below raises TextChanged again, and that second pass finds the
                    // restored value and leaves it as it is.
                    if (!IsTextAllowed(tb.Text.Trim()))
                    {
                        if (tb.Tag != null)
                        {
                            tb.Text = tb.Tag.ToString();
                        }
                        else
                            tb.Text = "10";
                        // The caret is placed after the restored text so that typing continues at
                        // the end.
                        tb.SelectionStart = tb.Text.Length + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Shows a read-only summary of the selected underlay: name, file, size, scale, axis,
        /// margin, rotation and transform. Only Opacity and Sort Order can be edited; the edited
        /// values are written back to the image, its Tag record and the dictionary entry, and the
        /// canvas is re-sorted.
        /// </summary>
        private void UnderlayInformationBtn_Click(object sender, RoutedEventArgs e)
        {
            Image selectedUnderlay = SelectedUnderlayImage(false);
            if (selectedUnderlay != null)
            {
                try
                {
                    // The layout passes refresh ActualWidth and ActualHeight before they are
                    // reported.
                    this.UpdateLayout();
                    selectedUnderlay.UpdateLayout();
                    UnderlayData data = new UnderlayData();
                    if (selectedUnderlay != null && selectedUnderlay.Tag is UnderlayData)
                    {
                        data = selectedUnderlay.Tag as UnderlayData;
                    }
                    string underlayScaleFactor = data.UnderlayScaleFactor.ToString();
                    string underlaySize = string.Format("{0} x {1}", selectedUnderlay.ActualWidth, selectedUnderlay.ActualHeight);
                    string underlayScaledSize = string.Format("{0} x {1}", selectedUnderlay.ActualWidth * data.UnderlayScaleFactor, selectedUnderlay.ActualHeight * data.UnderlayScaleFactor);
                    string underlayLeft = selectedUnderlay.Margin.Left.ToString();
                    string underlayTop = selectedUnderlay.Margin.Top.ToString();
                    string underlayTransform = selectedUnderlay.RenderTransform.ToString();
                    string underlayAxis = string.Format("{0}, {1}", data.UnderlayAxis.X, data.UnderlayAxis.Y);
                    string underlayMarginValue = selectedUnderlay.Margin.ToString();
                    string underlayFilename = data.UnderlayFilename;
                    string underlayImagePath = data.UnderlayImagePath;
                    string underlayFileSize = data.UnderlayFileSize;
                    // Every field except UnderlayOpacity and UnderlaySortOrder is marked ReadOnly,
                    // so only those two are read back after the dialog closes. Rotation is shown
                    // modulo 360, so a total of 450 appears as 90.
                    List<FieldType> fields = new List<FieldType>
                    {
                    new FieldType() { Name = "UnderlayName", Description = "Underlay Name", FieldWidth = 300, Value = selectedUnderlay.Name, ReadOnly = true },
                    new FieldType() { Name = "UnderlayFilename", Description = "Underlay Filename", FieldWidth = 300, Value = underlayFilename, ReadOnly = true },
                    new FieldType() { Name = "UnderlayImagePath", Description = "Underlay Image Path", FieldWidth = 400, Value = underlayImagePath, ReadOnly = true },
                    new FieldType() { Name = "UnderlayFileSize", Description = "Underlay File Size", FieldWidth = 150, Value = underlayFileSize, ReadOnly = true },
                    new FieldType() { Name = "UnderlaySize", Description = "Underlay Size", FieldWidth = 300, Value = underlaySize, ReadOnly = true },
                    new FieldType() { Name = "UnderlayScaledSize", Description = "Underlay Scaled Size", FieldWidth = 300, Value = underlayScaledSize, ReadOnly = true },
                    new FieldType() { Name = "UnderlayScaleFactor", Description = "Underlay Scale Factor", FieldWidth = 300, Value = underlayScaleFactor, ReadOnly = true },
                    new FieldType() { Name = "UnderlayAxis", Description = "Underlay Axis", FieldWidth = 400, Value = underlayAxis, ReadOnly = true },
                    new FieldType() { Name = "UnderlayMargin", Description = "Underlay Margin", FieldWidth = 400, Value = underlayMarginValue, ReadOnly = true },
                    new FieldType() { Name = "UnderlayRotation", Description = "Underlay Rotation", FieldWidth = 150, Value = (data.UnderlayRotation % 360).ToString(), ReadOnly = true },
                    new FieldType() { Name = "UnderlayRenderTransform", Description = "Underlay Render Transform", FieldWidth = 400, Value = underlayTransform, ReadOnly = true },
                    new FieldType() { Name = "UnderlayOpacity", Description = "Underlay Opacity", FieldWidth = 150, Value = selectedUnderlay.Opacity.ToString(), ReadOnly = false },
                    new FieldType() { Name = "UnderlaySortOrder", Description = "Underlay Sort Order", FieldWidth = 150, Value = data.UnderlaySortOrder.ToString(), ReadOnly = false },
                    };
                    UserPromptWindow userPromptWindow = new UserPromptWindow("Underlay Information", fields, false, false, 350, 530);
                    userPromptWindow.ShowDialog();
                    // TryParse leaves 0 when parsing fails, so text that cannot be parsed and an
                    // entry of 0 both leave the opacity unchanged. For example, "0.5" is applied,
                    // while "abc" or "0" is ignored.
                    double.TryParse(userPromptWindow.Fields["UnderlayOpacity"].Value, out double opacity);
                    if (opacity != 0)
                    {
                        selectedUnderlay.Opacity = opacity;
                        data.UnderlayOpacity = opacity;
                        selectedUnderlay.UpdateLayout();
                    }
                    // Sort order is always written back; text that cannot be parsed becomes 0, the
                    // value a new underlay starts with.
                    int.TryParse(userPromptWindow.Fields["UnderlaySortOrder"].Value, out int sortOrder);
                    data.UnderlaySortOrder = sortOrder;

                    // The dictionary entry is updated as well as the Tag record, since
                    // SortImagesInCanvas is given the dictionary.
                    if (_UnderlayDictionary.ContainsKey(data.UnderlayName))
                    {
                        _UnderlayDictionary[data.UnderlayName].UnderlaySortOrder = sortOrder;
                    }

                    // The canvas is re-sorted after every close of the dialog, even when nothing
                    // was changed.
                    SortImagesInCanvas(UnderlayCanvas, _UnderlayDictionary);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Recomputes the selected underlay's axis as its current top-left from
        /// GetTopLeftRelativeToCanvas. The new axis is saved in the Tag record and in the
        /// dictionary entry, the old crosshair lines are removed, and the crosshairs are redrawn
        /// only when the dev markings are visible.
        /// </summary>
        private void ResetUnderlayAxis()
        {
            try
            {
                UnderlayData data = new UnderlayData();
                Image selectedUnderlay = SelectedUnderlayImage(false);
                // The axis is recomputed only when the underlay has a bitmap; otherwise the
                // dictionary is given the blank record's axis.
                if (selectedUnderlay.Source != null)
                {
                        if (selectedUnderlay != null && selectedUnderlay.Tag is UnderlayData)
                        {
                            data = selectedUnderlay.Tag as UnderlayData;
                        }

                        // After a rotation, GetTopLeftRelativeToCanvas returns where the matrix
                        // maps the image origin, so the new pivot follows the rotated corner.
                        data.UnderlayAxis = GetTopLeftRelativeToCanvas(selectedUnderlay);
                }
                if (_UnderlayDictionary.ContainsKey(selectedUnderlay.Name)) _UnderlayDictionary[selectedUnderlay.Name].UnderlayAxis = data.UnderlayAxis;
                // The removal is only attempted when lines tagged "UnderlayAxis" exist.
                List<Line> lines = GetLines("UnderlayAxis");
                if(lines.Count > 0)
                {
                    RemoveLines("UnderlayAxis");
                }
                // Passing false leaves the choice to DevMarkingsVisible.
                DrawUnderlayAxisCrosshair(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Draws an axis crosshair of diameter _UnderlayCrosshairDiameter for every Image on
        /// UnderlayCanvas when drawOverride is true or the dev markings are visible. Each axis
        /// comes from _UnderlayDictionary by image Name, or else from the UnderlayData in the
        /// image's Tag; images with neither get no crosshair.
        /// </summary>
        private void DrawUnderlayAxisCrosshair(bool drawOverride)
        {

            // A true argument forces drawing; a false one means drawing depends on
            // DevMarkingsVisible.
            if (!drawOverride)
            {
                drawOverride = DevMarkingsVisible();
            }

            if (drawOverride)
            {
                foreach (object child in UnderlayCanvas.Children)
                {
                    if (child is Image)
                    {
                        Image underlayImage = child as Image;
                        // A dictionary entry takes precedence over the Tag record, so an axis
                        // saved by ResetUnderlayAxis wins over the one stored when the underlay
                        // was added.
                        if (_UnderlayDictionary.ContainsKey(underlayImage.Name))
                        {
                            
                            Point UnderlayAxis = _UnderlayDictionary[underlayImage.Name].UnderlayAxis;
                            DrawUnderlayAxisCrosshair(UnderlayAxis, _UnderlayCrosshairDiameter);
                            
                        }
                        else
                        {
                            //else check the image tag for legacy support (no Dev Markings)
                            if (underlayImage.Tag != null && underlayImage.Tag is UnderlayData data2)
                            {
                                //get properties from the tag (legacy)
                                Point UnderlayAxis = data2.UnderlayAxis;
                                DrawUnderlayAxisCrosshair(UnderlayAxis, _UnderlayCrosshairDiameter);    
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the point used as an underlay's axis. If the image's RenderTransform is a
        /// MatrixTransform, it returns where that matrix maps (0,0): its translation, or the
        /// rotated origin after RotateUnderlayDegrees. Otherwise it returns Canvas.Left and
        /// Canvas.Top (NaN read as 0), each moved back by the scaled width or height when the image
        /// is centre-aligned on that axis.
        /// </summary>
        public Point GetTopLeftRelativeToCanvas(System.Windows.Controls.Image image)
        {
            // The scale factor comes from the dictionary entry when there is one, and is 1
            // otherwise; for a newly added underlay that is not yet in the dictionary, that means
            // 1.
            UnderlayData UnderlayData = null;
            //find the underlay data in the dictionary
            if (_UnderlayDictionary.ContainsKey(image.Name)) UnderlayData = _UnderlayDictionary[image.Name];

            //set a default scale factor
            double scaleFactor = 1;

            //when underlay data is not null, set the scale factor in variable
            if (UnderlayData != null) scaleFactor = UnderlayData.UnderlayScaleFactor;

            //set default topleft
            Point topLeft = new Point(5000, 5000);

            // (5000,5000) is returned only when image is null.
            if (image != null)
            {
                //get the rendertransform (containing .net transforms applied to underlay image)
                MatrixTransform renderTransform = (image.RenderTransform as MatrixTransform);

                //get any canvas transforms applied
                double left = Canvas.GetLeft(image);
                // Canvas.GetLeft and GetTop return NaN when they were never set, so they are
                // replaced with 0 to keep the arithmetic below finite.
                double top = Canvas.GetTop(image);
                if (double.IsNaN(left)) left = 0;
                if (double.IsNaN(top)) top = 0;

                //account for potential scale factor, used precalculated value above
                double width = image.ActualWidth * scaleFactor;
                double height = image.ActualHeight * scaleFactor;

                //reset placement to original 0,0 of underlay image
                if (image.HorizontalAlignment == HorizontalAlignment.Center)
                    left -= width;

                // Example: Canvas.Top 300, ActualHeight 100, scale 2 and centre alignment give 300
                // − 200 = 100. The full scaled size is subtracted, not half of it.
                if (image.VerticalAlignment == VerticalAlignment.Center)
                    top -= height;

                //when there are .net Transforms to the underlay, need to
                //account for them - set the topLeft to those
                if (renderTransform != null)
                {
                    // Once any MatrixTransform is present, the canvas left/top and alignment
                    // adjustments above are not used for the result.
                    topLeft = renderTransform.Matrix.Transform(new Point(0, 0));
                    return topLeft;
                }
                else
                {
                    //when no .net render transform is there, simply return the canvas left & top
                    //adjusted if alignment set to center
                    return new Point(left, top);
                }
            }
            return topLeft;
        }



        /// <summary>
        /// Sets the selected underlay's axis to its current top-left and refreshes the crosshairs,
        /// through ResetUnderlayAxis.
        /// </summary>
        private void ResetUnderlayAxisBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetUnderlayAxis();
        }

        #endregion Event Methods - Underlay Features
    }
}
