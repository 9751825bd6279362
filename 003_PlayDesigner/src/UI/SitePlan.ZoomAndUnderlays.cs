/*
 * Zooms the site plan to fit its components, and manages raster underlay images: loading, scaling,
 * rotating, inspecting and removing them. Zoom-to-extents measures every Component2D on
 * SitePlan2D, rotating its outline about its insertion point, then fits the padded box into the
 * viewport. An underlay is read from disk, scaled through UnderlayWindow, re-encoded as JPEG and
 * added to UnderlayCanvas with an UnderlayData record in its Tag. The rotate, information,
 * axis-reset and remove handlers find the image through SelectedUnderlayImage, read that Tag and
 * keep _UnderlayDictionary in step. Each underlay rotates about its stored axis point, which
 * GetTopLeftRelativeToCanvas derives from the image's current render transform.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Draws two outlines on SitePlan2D. The first is a red quadrilateral that joins the corner
        /// points in the order TL, TR, BR, BL and may be rotated. The second is a purple
        /// axis-aligned rectangle built from bounds, where Item1 is the minimum corner and Item2
        /// the maximum corner, as CalculateBounds returns them. For bounds ((0,0),(200,100)) the
        /// purple edges run (0,0)-(200,0)-(200,100)-(0,100) and back. Errors are only written to
        /// the console, so a partial outline may remain on the canvas.
        /// </summary>
        private void DrawZEBoundsToSitePlan2D(Point TL, Point TR, Point BL, Point BR, (Point, Point) bounds)
        {
            try
            {
                //Boundaries that define extents of specific components / (ZE zone).
                Line DEBUG_Line_TL_TR = new Line { X1 = TL.X, Y1 = TL.Y, X2 = TR.X, Y2 = TR.Y, Stroke = Brushes.Red, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_TL_TR);
                Line DEBUG_Line_TR_BR = new Line { X1 = TR.X, Y1 = TR.Y, X2 = BR.X, Y2 = BR.Y, Stroke = Brushes.Red, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_TR_BR);
                Line DEBUG_Line_BR_BL = new Line { X1 = BR.X, Y1 = BR.Y, X2 = BL.X, Y2 = BL.Y, Stroke = Brushes.Red, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_BR_BL);
                Line DEBUG_Line_BL_TL = new Line { X1 = BL.X, Y1 = BL.Y, X2 = TL.X, Y2 = TL.Y, Stroke = Brushes.Red, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_BL_TL);
                //Boundaries for the entire figure in the output window that are used to zoom to extents
                Line DEBUG_Line_Top = new Line { X1 = bounds.Item1.X, Y1 = bounds.Item1.Y, X2 = bounds.Item2.X, Y2 = bounds.Item1.Y, Stroke = Brushes.Purple, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_Top);
                Line DEBUG_Line_Right = new Line { X1 = bounds.Item2.X, Y1 = bounds.Item1.Y, X2 = bounds.Item2.X, Y2 = bounds.Item2.Y, Stroke = Brushes.Purple, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_Right);
                Line DEBUG_Line_Bot = new Line { X1 = bounds.Item2.X, Y1 = bounds.Item2.Y, X2 = bounds.Item1.X, Y2 = bounds.Item2.Y, Stroke = Brushes.Purple, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_Bot);
                Line DEBUG_Line_Left = new Line { X1 = bounds.Item1.X, Y1 = bounds.Item2.Y, X2 = bounds.Item1.X, Y2 = bounds.Item1.Y, Stroke = Brushes.Purple, StrokeThickness = 1, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round, Tag = "Temp", };
                SitePlan2D.Children.Add(DEBUG_Line_Left);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rotates point about rotationAxis by rotationAngle degrees. It shifts the point so the
        /// axis becomes the origin, applies the 2D rotation matrix, then shifts back. In WPF
        /// coordinates, where Y grows downward, a positive angle turns the point clockwise on
        /// screen. Example: point (10,0), axis (0,0) and angle 90 give x2 ≈ 0 and y2 = 10, so the
        /// result is about (0,10), with tiny floating-point residue from cos 90°. On any exception
        /// the input point is returned unchanged.
        /// </summary>
        public static Point RotatePoint(Point point, double rotationAngle, Point rotationAxis)
        {
            //Implementation of the rotational transformation matrix.
            try
            {
                //express the rotation angle in radians
                double angle = rotationAngle * Math.PI / 180;
                //define the components of the vector that we will rotate. This will be equal to the difference between the point to rotate and the rotation axis.
                double x1 = point.X - rotationAxis.X;
                double y1 = point.Y - rotationAxis.Y;
                //compute the x and y components of the new vector
                double x2 = x1 * Math.Cos(angle) - y1 * Math.Sin(angle);
                double y2 = x1 * Math.Sin(angle) + y1 * Math.Cos(angle);
                //compute the new point position by adding back the position of the rotation axis
                double xPoint = x2 + rotationAxis.X;
                double yPoint = y2 + rotationAxis.Y;
                //assign the new position of the point and return it
                Point newPointPosition = new Point(xPoint, yPoint);
                return newPointPosition;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return point;
            }
        }

        /// <summary>
        /// Returns the axis-aligned bounding box of points as (minimum X and Y, maximum X and Y);
        /// these corners need not be actual input points. Both corners start as the first point, so
        /// no sentinel values are needed. Null or empty input returns two (0,0) points. Example:
        /// (3,8), (5,2) and (1,4) give TopLeft (1,2) and BottomRight (5,8).
        /// </summary>
        public static (Point, Point) CalculateBounds(List<Point> points)
        {
            //Calculate the bounds (top left and bottom right) of the points list.
            try
            {
                if (points == null || points.Count == 0)
                    return (new Point(), new Point());
                // Point is a struct, so TopLeft and BottomRight are copies, and changing their X
                // or Y leaves the list untouched.
                Point TopLeft = points[0];
                Point BottomRight = points[0];
                foreach (Point p in points)
                {
                    if (p.X < TopLeft.X)
                        TopLeft.X = p.X;
                    if (p.Y < TopLeft.Y)
                        TopLeft.Y = p.Y;
                    if (p.X > BottomRight.X)
                        BottomRight.X = p.X;
                    if (p.Y > BottomRight.Y)
                        BottomRight.Y = p.Y;
                }
                return (TopLeft, BottomRight);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return (new Point(), new Point());
        }

        /// <summary>
        /// Fits all Component2D children of SitePlan2D into a viewport of vpW by vpH. Other
        /// children are ignored when measuring, and nothing happens when the canvas has no
        /// children.
        /// </summary>
        public void ZoomToExtents(double vpW, double vpH)
        {

            try
            {
                // Forces a layout pass so each component's ActualWidth and ActualHeight are
                // current before they are measured.
                UpdateLayout();
                if (SitePlan2D.Children.Count == 0)
                {
                    return;
                }
                //Find the edges of the bounding rectangle that contains all the montage components.
                //Start by setting the current extents to maximum or minimum values. We will want to zoom to the bounding rectangle that surrounds all component rectangles on the site plan.
                double XtntsMin = Double.MaxValue;
                double YtntsMin = Double.MaxValue;
                // The maxima start at 0, not at a negative sentinel, so the computed right and
                // bottom extents are never less than 0.
                double XtntsMax = 0;
                double YtntsMax = 0;

                foreach (var element in SitePlan2D.Children)
                {
                    if (element is Component2D)
                    {
                        Component2D component = element as Component2D;

                        var vectors = new List<Vector>() { };

                        // Each outline is rotated about the component's insertion point. The four
                        // corner vectors are taken relative to InsertionPoint, rotated by the
                        // negated Rotation, and then the axis-aligned box of the result is
                        // measured. Example: a 100 x 50 component with insertion point (0,0) and
                        // Rotation 90 gives corners (0,0), (0,-100), (50,-100) and (50,0), so the
                        // offset is (0,-100), w is 50 and h is 100.
                        Matrix mtx = Matrix.Identity;
                        mtx.Rotate(-component.Rotation); //Rotate about the (0,0) or "Insertion Point"
                        vectors.Add(new Vector(-component.InsertionPoint.X, -component.InsertionPoint.Y));
                        vectors.Add(new Vector(component.ActualWidth - component.InsertionPoint.X, -component.InsertionPoint.Y));
                        vectors.Add(new Vector(component.ActualWidth - component.InsertionPoint.X, component.ActualHeight - component.InsertionPoint.Y));
                        vectors.Add(new Vector(-component.InsertionPoint.X, component.ActualHeight - component.InsertionPoint.Y));
                        vectors = vectors.Select(v => mtx.Transform(v)).ToList();

                        // The smallest rotated X and Y give the offset of the rotated box's
                        // top-left corner from the insertion point; adding Position below places
                        // that box on the canvas.
                        Point rotatedPoint = new Point(vectors.Min(v => v.X), vectors.Min(v => v.Y));

                        double w = vectors.Max(v => v.X) - vectors.Min(v => v.X); //Width of the rectangle after rotation occurs
                        double h = vectors.Max(v => v.Y) - vectors.Min(v => v.Y); //Height of the rectangle after rotation occurs

                        // Each side of the component's canvas box (Position plus offset, extended
                        // by w and h) widens the running extents only if it lies further out than
                        // the sides seen so far.
                        Vector rotOffset = new Vector(rotatedPoint.X, rotatedPoint.Y);

                        //Calculate the corner points for the rectangle of an individual component
                        if (component.Position.Y + rotOffset.Y < YtntsMin)
                        {
                            YtntsMin = component.Position.Y + rotOffset.Y;
                        }
                        if (component.Position.Y + rotOffset.Y + h > YtntsMax)
                        {
                            YtntsMax = component.Position.Y + rotOffset.Y + h;
                        }
                        if (component.Position.X + rotOffset.X < XtntsMin)
                        {
                            XtntsMin = component.Position.X + rotOffset.X;
                        }
                        if (component.Position.X + rotOffset.X + w > XtntsMax)
                        {
                            XtntsMax = component.Position.X + rotOffset.X + w;
                        }
                    }
                }
                // Zoom is applied with MinZoomFactor first, then ZoomWindow fits the box grown by
                // overhang on every side. Example: extents of 0..1000 by 0..500 become the window
                // (-160,-160) to (1160,660).
                Zoom(MinZoomFactor);
                double overhang = 160;

                ZoomWindow(new Point(XtntsMin - overhang, YtntsMin - overhang), new Point(XtntsMax + overhang, YtntsMax + overhang), vpW, vpH);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Calls the ZoomToExtents overload that takes ZoomToUnderlay, not the viewport-size method
        /// above, and keeps the four points of its returned tuple in fields. If that call throws,
        /// the exception is written to the console and the fields keep their earlier values.
        /// </summary>
        private void BtnZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var boundTuple = ZoomToExtents(ZoomToUnderlay);
                TL = boundTuple.Item1;
                TR = boundTuple.Item2;
                BL = boundTuple.Item3;
                BR = boundTuple.Item4;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void BtnZoomWindow_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            Zoom(ZoomFactor);
        }

        /// <summary>
        /// Zoom in applies ZoomFactor directly, and zoom out applies its reciprocal; with a factor
        /// of 1.25, zoom out passes 0.8.
        /// </summary>
        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            Zoom(1 / ZoomFactor);
        }

        /// <summary>
        /// Loads an underlay image in stages. The user picks a file, its size is checked,
        /// UnderlayWindow collects the name and scale, and the image is re-encoded, placed on
        /// UnderlayCanvas and tagged with a new UnderlayData record. Every rejection before the
        /// scale check returns before anything is added to the canvas or the combo box.
        /// </summary>
        private void BtnAddUnderlay_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools(); // Required to display images on the sitePlan2D - necessary for underlay image use.

            // The limit uses decimal units: 5,000,000 bytes, which underlayMaxFileSizeMB shows as
            // 5.
            double MB = (double)5000000; //5MB file restriction exists for underlays because the default timeout limit for uploads to the AWS database is 15 seconds.
            var underlayMaxFileSizeMB = Math.Round((MB / 1000000.0), 2);
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Image Files|*.bmp;*.jpg;*.png";
            dlg.RestoreDirectory = true;
            dlg.ShowDialog();

            // FileName stays empty when the dialog is cancelled, so nothing further happens in
            // that case.
            if (dlg.FileName != "")
            {
                FileInfo underlayFileInfo = new FileInfo(dlg.FileName);

                if (underlayFileInfo.Length == (long)0)
                {
                    //Avoid exception if we open and close the file open dialog without selecting a file.
                    string messageBoxText = string.Format("File Size: 0 KB\nThe Underlay file size is zero.");
                    MessageBox.Show(messageBoxText, "Underlay Image Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Example: a file of 7,340,032 bytes exceeds the limit and is reported as "File
                // Size: 7.34MB (Maximum Allowed File Size: 5MB)".
                if (underlayFileInfo.Length > MB)
                {
                    double readableFileSize = Convert.ToDouble(underlayFileInfo.Length);
                    var fileSizeMB = string.Format("{0}", Math.Round((readableFileSize / 1000000.0), 2));
                    string messageBoxText = string.Format("File Size: {0}MB (Maximum Allowed File Size: {1}MB)\nThe Underlay file size exceeds the maximum limit.", fileSizeMB, underlayMaxFileSizeMB);
                    MessageBox.Show(messageBoxText, "Underlay Image Too Large", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The dialog receives _UnderlayDictionary and must return true; closing it any
                // other way abandons the load.
                UnderlayWindow underlayWindow = new UnderlayWindow(dlg.FileName, true, _UnderlayDictionary);
                if (underlayWindow.ShowDialog() != true)
                {
                    return;
                }

                // Any exception while building or placing the image is caught and discarded, so
                // the handler then ends without a message.
                try
                {
                    // A NaN scale factor from UnderlayWindow is rejected here, before any image or
                    // combo box entry is created.
                    if (double.IsNaN(underlayWindow.UnderlayScaleFactor))
                    {
                        MessageBox.Show("The points you selected are too close to scale the underlay image. Please try again.");
                        return;
                    }

                    ComboBoxItem underlay_cbi = new ComboBoxItem() { Content = underlayWindow.UnderlayData.UnderlayName };
                    if (!UnderlaySelectionCb.Items.Contains(underlayWindow.UnderlayData.UnderlayName))
                        UnderlaySelectionCb.Items.Add(underlay_cbi);
                    UnderlaySelectionCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTagText(UnderlaySelectionCb, underlayWindow.UnderlayData.UnderlayName);

                    // Whatever its file type, the image is decoded with System.Drawing and
                    // re-encoded as JPEG into memory. The file stream and the bitmap are disposed
                    // before the WPF image is built. The BitmapImage reads from a fresh
                    // MemoryStream over those bytes, and that same stream is later converted into
                    // UnderlayImageValue.
                    MemoryStream ms = new MemoryStream();
                    using (var imageStream = File.OpenRead(underlayWindow.UnderlayFilename))
                    using (var bitmap = new System.Drawing.Bitmap(imageStream))
                    {
                        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    var bimg = new System.Windows.Media.Imaging.BitmapImage();
                    
                    bimg.BeginInit();
                    bimg.StreamSource = new MemoryStream(ms.ToArray());
                    bimg.EndInit();

                    double scaleFactor = underlayWindow.UnderlayScaleFactor;
                    // SelectedUnderlayImage(true) supplies the Image control to fill. If it
                    // returns null, the underlay name has already gone into the combo box but
                    // nothing is drawn.
                    var newImage = SelectedUnderlayImage(true);
                    
                    if (newImage != null)
                    {
                        newImage.Name = underlayWindow.UnderlayData.UnderlayName;
                        newImage.Source = bimg;
                        newImage.Opacity = underlayWindow.imageUnderlay.Opacity;
                        // The scale goes into LayoutTransform, so the canvas lays the image out at
                        // its scaled size. The rotation handlers later change only
                        // RenderTransform, so scale and rotation stay in separate transforms.
                        newImage.LayoutTransform = new ScaleTransform(scaleFactor, scaleFactor);
                        newImage.UpdateLayout();
                        newImage.Margin = new Thickness(0.0);

                        //Set ImageUnderlay transform to identity.
                        Matrix transform = new Matrix(1.0, 0.0, 0.0, 1.0, 0.0, 0.0);
                        newImage.BringIntoView();
                        newImage.UpdateLayout();

                        // HighQuality scaling controls how the bitmap is resampled under the scale
                        // transform.
                        System.Windows.Media.RenderOptions.SetBitmapScalingMode(newImage, System.Windows.Media.BitmapScalingMode.HighQuality);
                        var bsrc = (newImage.Source as System.Windows.Media.Imaging.BitmapImage);
                        double readableFileSize = Convert.ToDouble(underlayFileInfo.Length);
                        string underlayFileSize = string.Format("{0}MB", Math.Round((readableFileSize / 1000000.0), 2));

                        // The record starts with rotation 0, sort order 0 and an "Identity"
                        // transform value. Its axis comes from GetTopLeftRelativeToCanvas,
                        // computed before the image joins UnderlayCanvas.
                        UnderlayData underlayData = new UnderlayData()
                        {
                            UnderlayName = newImage.Name,
                            UnderlayFilename = underlayWindow.UnderlayData.UnderlayFilename,
                            UnderlayImagePath = underlayWindow.UnderlayData.UnderlayImagePath,
                            UnderlayFileSize = underlayFileSize,
                            UnderlaySortOrder = 0,
                            UnderlayImage = newImage,
                            UnderlayRasterImage = bsrc,
                            UnderlayWidth = bsrc.Width,
                            UnderlayHeight = bsrc.Height,
                            UnderlayMargin = new Thickness(0.0),
                            UnderlayScaleFactor = scaleFactor,
                            UnderlayRotation = 0,
                            UnderlayOpacity = newImage.Opacity,
                            UnderlayAxis = GetTopLeftRelativeToCanvas(newImage),
                            UnderlayImageValue = GraphicsHelper.Imaging.ConvertImageToString(bsrc.StreamSource as MemoryStream),
                            UnderlayTransformValue = "Identity"
                        };
                        // Storing the record in Tag lets the rotate, information and axis-reset
                        // handlers read this image's scale factor, axis and rotation.
                        newImage.Tag = underlayData;
                        
                        UnderlayCanvas.Children.Add(newImage);
                        CenterImageOnCanvas(newImage, underlayData, 10000, 10000);
                        // Enables the active-underlay controls; BtnRemoveUnderlay_Click reverses
                        // this by turning hit testing off and setting their opacity to 0.4.
                        ActiveUnderlayControlsStack.IsHitTestVisible = true;
                        ActiveUnderlayControlsStack.Opacity = 1.0;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Clears the selected underlay after the user answers Yes. The Image control stays in
        /// UnderlayCanvas, with its Source set to null and its transform and margin reset. Its
        /// entry is removed from _UnderlayDictionary and the combo box is rebuilt from that
        /// dictionary. ResetUnderlayAxis skips images whose Source is null, so a cleared underlay
        /// gets no new axis.
        /// </summary>
        private void BtnRemoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            var selectedUnderlayMessageImage = SelectedUnderlayImage(false);
            if (selectedUnderlayMessageImage != null)
            {
                // For some indecipherable reason, the MessageBox does not display on top of the SitePlan window.
                Window win = new Window()
                {
                    Width = 0,
                    Height = 0,
                    WindowStyle = WindowStyle.None,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Visibility = Visibility.Hidden
                };
                // The hidden, topmost, zero-size window serves only as the message box owner and
                // is closed right after the answer is read.
                win.Show();
                MessageBoxResult msgBoxRes = MessageBox.Show(win, "Are you sure you want to delete the underlay " + selectedUnderlayMessageImage.Name + "?", "Delete Underlay", MessageBoxButton.YesNo, MessageBoxImage.Question);
                win.Close();
                if (msgBoxRes == MessageBoxResult.Yes)
                {
                    try
                    {
                        var selectedUnderlayImage = selectedUnderlayMessageImage;
                        selectedUnderlayImage.Source = null;
                        selectedUnderlayImage.RenderTransform = Transform.Identity;
                        selectedUnderlayImage.Margin = new Thickness(0, 0, 0, 0);
                        RemoveLines("UnderlayAxis");
                        ActiveUnderlayControlsStack.IsHitTestVisible = false;
                        ActiveUnderlayControlsStack.Opacity = 0.4;
                        if (_UnderlayDictionary.ContainsKey(selectedUnderlayImage.Name))
                            _UnderlayDictionary.Remove(selectedUnderlayImage.Name);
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
        /// Rotates the selected underlay by degrees about its stored UnderlayAxis. The rotation is
        /// composed onto the existing RenderTransform, so repeated calls add up.
        /// UpdateUnderlayRotation decides whether this turn counts in the running UnderlayRotation
        /// total. When the Tag holds no UnderlayData, a blank record is used instead, so the pivot
        /// is (0,0) and the total is not kept.
        /// </summary>
        private void RotateUnderlayDegrees(double degrees, double imageWidth, double imageHeight, bool UpdateUnderlayRotation)
        {
            var selectedUnderlayImage = SelectedUnderlayImage(false);
            if (selectedUnderlayImage != null)
            {
                try
                {
                    UnderlayData underlayData = new UnderlayData();
                    if (selectedUnderlayImage != null) // match underlayCB table with underlayCB images.
                    {
                        if (selectedUnderlayImage.Tag is UnderlayData)
                        {
                            underlayData = selectedUnderlayImage.Tag as UnderlayData;
                        }
                    }
                    
                    Matrix m = selectedUnderlayImage.RenderTransform.Value;

                    // The axis is stored in canvas coordinates, but the render transform works in
                    // the image's own coordinates, which start at its margin. Subtracting
                    // Margin.Left and Margin.Top converts between the two. Example: axis (300,200)
                    // with a margin of left 100 and top 50 pivots at (200,150).
                    m.RotateAt(degrees, underlayData.UnderlayAxis.X - selectedUnderlayImage.Margin.Left, underlayData.UnderlayAxis.Y - selectedUnderlayImage.Margin.Top);
                    selectedUnderlayImage.RenderTransform = new MatrixTransform(m);
                    if(UpdateUnderlayRotation)
                        underlayData.UnderlayRotation += degrees;
                    selectedUnderlayImage.UpdateLayout();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// A negative angle turns the underlay counterclockwise on screen, because WPF's Y axis
        /// points down. The step size is _UnderlayRotationDegrees, set through
        /// btnRotateUnderlayDegrees_Click.
        /// </summary>
        private void btnRotLeftUnderlay_Click(object sender, RoutedEventArgs e)
        {
            var selectedUnderlayImage = SelectedUnderlayImage(false);
            if (selectedUnderlayImage != null)
            {
                try
                {
                    RotateUnderlayDegrees(-_UnderlayRotationDegrees, selectedUnderlayImage.ActualWidth, selectedUnderlayImage.ActualHeight, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// A positive _UnderlayRotationDegrees turns the underlay clockwise on screen.
        /// </summary>
        private void btnRotRightUnderlay_Click(object sender, RoutedEventArgs e)
        {
            var selectedUnderlayImage = SelectedUnderlayImage(false);
            if (selectedUnderlayImage != null)
            {
                try
                {
                    RotateUnderlayDegrees(_UnderlayRotationDegrees, selectedUnderlayImage.ActualWidth, selectedUnderlayImage.ActualHeight, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks for a new underlay rotation step and stores it in _UnderlayRotationDegrees and the
        /// UnderlayRotationDegrees box. The dialog's start value comes from the RotationDegrees
        /// box. If that text is not an integer, Convert.ToInt32 throws, the exception is logged and
        /// the step stays unchanged.
        /// </summary>
        private void btnRotateUnderlayDegrees_Click(object sender, RoutedEventArgs e)
        {
            var selectedUnderlayImage = SelectedUnderlayImage(false);
            if (selectedUnderlayImage != null)
            {
                try
                {
                    string tempString = string.Empty;
                    RotationDegreesWindow degreesInput = new RotationDegreesWindow(100, 300, tempString, Convert.ToInt32(RotationDegrees.Text));
                    degreesInput.ShowDialog();
                    _UnderlayRotationDegrees = degreesInput.Result;
                    UnderlayRotationDegrees.Text = degreesInput.Result.ToString();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reverts the movement-amount box when its trimmed text fails IsTextAllowed. The box's Tag
        /// text is restored, or "10" when there is no Tag. Assigning Text raises TextChanged again,
        /// so the restored value passes through the same check, and the caret is then placed after
        /// it.
        /// </summary>
        private void UnderlayMovAmtTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = sender as TextBox;
                    if (!IsTextAllowed(tb.Text.Trim()))
                    {
                        if (tb.Tag != null)
                        {
                            tb.Text = tb.Tag.ToString();
                        }
                        else
                            tb.Text = "10";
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
        /// Shows a dialog of the selected underlay's properties, in which only opacity and sort
        /// order can be edited. Both are written back before the canvas is re-sorted. The rotation
        /// field shows UnderlayRotation modulo 360 and keeps its sign, so 365 shows as 5 and -30
        /// stays -30.
        /// </summary>
        private void UnderlayInformationBtn_Click(object sender, RoutedEventArgs e)
        {
            var selectedUnderlayImage = SelectedUnderlayImage(false);
            if (selectedUnderlayImage != null)
            {
                try
                {
                    // Layout passes run first so ActualWidth and ActualHeight are current when
                    // they are read.
                    UpdateLayout();
                    selectedUnderlayImage.UpdateLayout();
                    UnderlayData underlayData = new UnderlayData();
                    if (selectedUnderlayImage != null)
                    {
                        if (selectedUnderlayImage.Tag is UnderlayData)
                        {
                            underlayData = selectedUnderlayImage.Tag as UnderlayData;
                        }
                    }
                    string underlayScaleFactor = underlayData.UnderlayScaleFactor.ToString();
                    string underlaySize = string.Format("{0} x {1}", selectedUnderlayImage.ActualWidth, selectedUnderlayImage.ActualHeight);
                    // ActualWidth and ActualHeight do not include the LayoutTransform scale, which
                    // is why the scaled size multiplies the factor in; 800 x 600 at 0.5 reads "400
                    // x 300".
                    string underlayScaledSize = string.Format("{0} x {1}", selectedUnderlayImage.ActualWidth * underlayData.UnderlayScaleFactor, selectedUnderlayImage.ActualHeight * underlayData.UnderlayScaleFactor);
                    string underlayTopLeftCornerX = selectedUnderlayImage.Margin.Left.ToString();
                    string underlayTopLeftCornerY = selectedUnderlayImage.Margin.Top.ToString();
                    string underlayRenderTransform = selectedUnderlayImage.RenderTransform.ToString();
                    string underlayAxis = string.Format("{0}, {1}", underlayData.UnderlayAxis.X, underlayData.UnderlayAxis.Y);
                    string underlayMargin = selectedUnderlayImage.Margin.ToString();
                    string underlayFilename = underlayData.UnderlayFilename;
                    string underlayImagePath = underlayData.UnderlayImagePath;
                    string underlayFileSize = underlayData.UnderlayFileSize;
                    //Create a list of required fields to pass as input to the UserPromptWindow   
                    List<FieldType> fields = new List<FieldType>()
                    {
                        new FieldType(){ Name = "UnderlayName", Description = "Underlay Name", FieldWidth = 300, Value = selectedUnderlayImage.Name, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayFilename", Description = "Underlay Filename", FieldWidth = 300, Value = underlayFilename, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayImagePath", Description = "Underlay Image Path", FieldWidth = 400, Value = underlayImagePath, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayFileSize", Description = "Underlay File Size", FieldWidth = 150, Value = underlayFileSize, ReadOnly = true},
                        new FieldType(){ Name = "UnderlaySize", Description = "Underlay Size", FieldWidth = 300, Value = underlaySize, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayScaledSize", Description = "Underlay Scaled Size", FieldWidth = 300, Value = underlayScaledSize, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayScaleFactor", Description = "Underlay Scale Factor", FieldWidth = 300, Value = underlayScaleFactor, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayAxis", Description = "Underlay Axis", FieldWidth = 400, Value = underlayAxis, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayMargin", Description = "Underlay Margin", FieldWidth = 400, Value = underlayMargin, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayRotation", Description = "Underlay Rotation", FieldWidth = 150, Value = (underlayData.UnderlayRotation%360).ToString(), ReadOnly = true},
                        new FieldType(){ Name = "UnderlayRenderTransform", Description = "Underlay Render Transform", FieldWidth = 400, Value = underlayRenderTransform, ReadOnly = true},
                        new FieldType(){ Name = "UnderlayOpacity", Description = "Underlay Opacity", FieldWidth = 150, Value = selectedUnderlayImage.Opacity.ToString(), ReadOnly = false},
                        new FieldType(){ Name = "UnderlaySortOrder", Description = "Underlay Sort Order", FieldWidth = 150, Value = underlayData.UnderlaySortOrder.ToString(), ReadOnly = false}
                    };

                    //Instantiate the input window with the previously created parameters (prompt, list of fields, width, height)
                    UserPromptWindow userInput = new UserPromptWindow("Underlay Information", fields, false, false, 350.0, 530.0);
                    userInput.ShowDialog();
                    // An opacity that fails to parse leaves 0, and 0 counts as no change, so this
                    // dialog cannot set opacity to exactly 0; both "abc" and "0" keep the current
                    // value.
                    double updatedOpacity = 0.0F;
                    Double.TryParse(userInput.Fields["UnderlayOpacity"].Value, out updatedOpacity);
                    if (updatedOpacity != 0)
                    {
                        selectedUnderlayImage.Opacity = updatedOpacity;
                        underlayData.UnderlayOpacity = updatedOpacity;
                        selectedUnderlayImage.UpdateLayout();
                    }
                    int updatedSortOrder;
                    // A sort order that fails to parse becomes 0 and is still applied.
                    Int32.TryParse(userInput.Fields["UnderlaySortOrder"].Value, out updatedSortOrder);
                    underlayData.UnderlaySortOrder = updatedSortOrder;
                    // Both the Tag record and the dictionary entry are updated, and
                    // SortImagesInCanvas then reorders UnderlayCanvas from the dictionary.
                    if (_UnderlayDictionary.ContainsKey(underlayData.UnderlayName))
                    {
                        _UnderlayDictionary[underlayData.UnderlayName].UnderlaySortOrder = updatedSortOrder;
                    }
                    SortImagesInCanvas(UnderlayCanvas, _UnderlayDictionary);
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

        }

        /// <summary>
        /// Moves the selected underlay's rotation axis to the image's current origin, as computed
        /// by GetTopLeftRelativeToCanvas. The new axis is written to both its Tag record and
        /// _UnderlayDictionary, so later rotations pivot there. Images with a null Source are
        /// skipped. The crosshair lines are then removed, and they are drawn again only if dev
        /// markings are visible.
        /// </summary>
        private void ResetUnderlayAxis()
        {
            try
            {
                UnderlayData underlayData = new UnderlayData();
                
                var selectedUnderlayImage = SelectedUnderlayImage(false);
                if (selectedUnderlayImage != null && selectedUnderlayImage.Source != null)
                {
                    if (selectedUnderlayImage != null ) // match underlayCB table with underlayCB images.
                    {
                        if (selectedUnderlayImage.Tag is UnderlayData)
                        {
                            underlayData = selectedUnderlayImage.Tag as UnderlayData;
                        }
                    }

                    underlayData.UnderlayAxis = GetTopLeftRelativeToCanvas(selectedUnderlayImage);
                    if (_UnderlayDictionary.ContainsKey(selectedUnderlayImage.Name))
                        _UnderlayDictionary[selectedUnderlayImage.Name].UnderlayAxis = underlayData.UnderlayAxis;
                }

                var axisLinesList = GetLines("UnderlayAxis");
                if (axisLinesList.Count > 0)
                {
                    RemoveLines("UnderlayAxis");
                }
                
                DrawUnderlayAxisCrosshair(false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Draw Underlay Crosshair based on override or dev markings settings
        /// </summary>
        /// <param name="drawOverride"></param>
        private void DrawUnderlayAxisCrosshair(bool drawOverride)
        {
            // Without an override, DevMarkingsVisible decides whether the crosshair is drawn.
            if (!drawOverride)
            {
                drawOverride = DevMarkingsVisible();
            }

            if (drawOverride)
            {
                var selectedUnderlayImage = SelectedUnderlayImage(false);
                if (selectedUnderlayImage != null)
                {
                    UnderlayData underlayData = new UnderlayData();
                    if (selectedUnderlayImage.Tag is UnderlayData)
                    {
                        underlayData = selectedUnderlayImage.Tag as UnderlayData;
                    }
                    // If the Tag holds no UnderlayData, the crosshair is drawn at the blank
                    // record's axis, (0,0).
                    RemoveLines("UnderlayAxis");
                    DrawUnderlayAxisCrosshair(underlayData.UnderlayAxis, _UnderlayCrosshairDiameter);
                }
            }
        }

        /// <summary>
        /// Returns the canvas point where the image's local origin lands. When RenderTransform is a
        /// MatrixTransform, that point is the matrix applied to (0,0), which is its translation
        /// part, and the canvas position, alignment and scale values worked out before are not
        /// used. Otherwise it returns Canvas.Left and Canvas.Top, each reduced by the full scaled
        /// width or height when the image is centered on that axis.
        /// </summary>
        public Point GetTopLeftRelativeToCanvas(Image image)
        {
            UnderlayData underlayData = null;
            if (_UnderlayDictionary.ContainsKey(image.Name))
                underlayData = _UnderlayDictionary[image.Name];
            // The scale factor comes from the dictionary entry for the image's name, and is 1.0
            // when there is no entry.
            double scaleFactor = 1.0;
            if (underlayData != null)
                scaleFactor = underlayData.UnderlayScaleFactor;
           
            Point topLeftRelativeToCanvas = new Point(5000, 5000);
            if (image != null)
            {
                var origin = image.RenderTransform as MatrixTransform;

                double left = Canvas.GetLeft(image);
                double top = Canvas.GetTop(image);

                // Canvas.GetLeft and GetTop return NaN when no position was set, so unset
                // coordinates count as 0.
                if (double.IsNaN(left))
                    left = 0.0F;
                if (double.IsNaN(top))
                    top = 0.0F;

                double width = image.ActualWidth * scaleFactor;
                double height = image.ActualHeight * scaleFactor;

                if (image.HorizontalAlignment == HorizontalAlignment.Center)
                {
                    left = left - width;
                }
                if (image.VerticalAlignment == VerticalAlignment.Center)
                {
                    top = top - height;
                }

                if (origin != null)
                {
                    // Example: after RotateAt(90, 50, 50) on an identity matrix, (0,0) maps to
                    // (100,0), so the axis follows the rotated corner.
                    topLeftRelativeToCanvas = origin.Matrix.Transform(new Point(0, 0));
                    return topLeftRelativeToCanvas;
                }
                else
                    return new Point(left, top);
            }
            return topLeftRelativeToCanvas;
        }

        private void ResetUnderlayAxisBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetUnderlayAxis();
        }
    }
}
