/*
 * Fits a print-area border (MOTSelectionBorder or SelectionBorder) around the equipment on the 2D
 * site plan, or around its underlay image, at a paper's proportions. AutoResizePrintArea takes a
 * height-to-width ratio from the chosen paper size. It collects the axis-aligned extents of every
 * Component2D after undoing each one's rotation, and passes those corners, and the underlay's,
 * through RotatePoint with the underlay rotation. AdjustPoints then grows the box to the page
 * ratio plus a margin and reports how far each edge moved, and the caller turns this into the
 * border's Width, Height and Margin. AutoResizePrintArea1 instead sizes the border from
 * GetImageBounds, keeps the border's current shape and zooms to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using Rectangle = System.Windows.Shapes.Rectangle;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D
    {
        /// <summary>
        /// selectionBox picks the target: "MOT" uses MOTSelectionBorder and the MOT paper sizes,
        /// "SB" uses SelectionBorder and the plain sizes. Any other value still runs the bounds
        /// pass but resizes no border.
        /// </summary>
        private void AutoResizePrintArea(string selectionBox)
        {
            // The defaults come from LetterSize, with aspectRatio as height over width and
            // reverseRatio as its inverse. For a size of X=850, Y=1100 that gives 1100/850 ≈ 1.294
            // and 850/1100 ≈ 0.773.
            double aspectRatio = LetterSize.Y / LetterSize.X;
            double reverseRatio = LetterSize.X / LetterSize.Y;
            // The paper name lives in the ComboBoxItem's Tag. A SelectedIndex of -1 makes the
            // Items indexer throw, and an entry that is not a ComboBoxItem or has no Tag makes the
            // .Tag access throw.
            string AreaSize = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
            switch (selectionBox)
            {
                case "MOT":
                    AreaSize = (PaperSize2DCb.Items[MOTPaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                    // Names are compared upper-cased, so "Letter" and "LETTER" both match. A name
                    // outside these four keeps the ratios taken from LetterSize above.
                    switch (AreaSize.ToUpper())
                    {
                        case "LETTER":
                            aspectRatio = MOT_LetterSize.Y / MOT_LetterSize.X;
                            reverseRatio = MOT_LetterSize.X / MOT_LetterSize.Y;
                            break;
                        case "LEGAL":
                            aspectRatio = MOT_LegalSize.Y / MOT_LegalSize.X;
                            reverseRatio = MOT_LegalSize.X / MOT_LegalSize.Y;
                            break;
                        case "LEDGER":
                            aspectRatio = MOT_LedgerSize.Y / MOT_LedgerSize.X;
                            reverseRatio = MOT_LedgerSize.X / MOT_LedgerSize.Y;
                            break;
                        case "ARCH D":
                            aspectRatio = MOT_ArchDSize.Y / MOT_ArchDSize.X;
                            reverseRatio = MOT_ArchDSize.X / MOT_ArchDSize.Y;
                            break;
                    }
                    break;
                case "SB":
                    // The SB case reads the same list as the default above and switches to the
                    // non-MOT size set.
                    AreaSize = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                    switch (AreaSize.ToUpper())
                    {
                        case "LETTER":
                            aspectRatio = LetterSize.Y / LetterSize.X;
                            reverseRatio = LetterSize.X / LetterSize.Y;
                            break;
                        case "LEGAL":
                            aspectRatio = LegalSize.Y / LegalSize.X;
                            reverseRatio = LegalSize.X / LegalSize.Y;
                            break;
                        case "LEDGER":
                            aspectRatio = LedgerSize.Y / LedgerSize.X;
                            reverseRatio = LedgerSize.X / LedgerSize.Y;
                            break;
                        case "ARCH D":
                            aspectRatio = ArchDSize.Y / ArchDSize.X;
                            reverseRatio = ArchDSize.X / ArchDSize.Y;
                            break;
                    }
                    break;
            }
            // Layout is refreshed first so the ActualWidth and ActualHeight values read below from
            // the components and the underlay are current.
            UpdateLayout();
            bool DrawTempZEBounds = false;
            // An empty canvas has nothing to frame, so the method returns before any border is
            // touched.
            if (SitePlan2D.Children.Count == 0) return;
            // The minimums start at double.MaxValue so the first component always lowers them. The
            // maximums start at 0, so a component lying wholly at negative coordinates never
            // raises them.
            double Xmin = double.MaxValue;
            double Ymin = double.MaxValue;
            double Xmax = 0;
            double Ymax = 0;
            double minXpos = 0;
            double minYpos = 0;
            double maxXpos = 0;
            double maxYpos = 0;
            // SelectedUnderlayImage may give null. With no image or no Source, imageWidth and
            // imageHeight are 0 and the underlay block further down is skipped.
            var underlayImage = SelectedUnderlayImage(false);
            // data falls back to a new UnderlayData when there is no image or its Tag holds
            // another type, so the scale, rotation and axis reads below always have an object.
            UnderlayData data = new UnderlayData();
            if (underlayImage != null)
            {
                if (underlayImage.Tag is UnderlayData)
                {
                    data = underlayImage.Tag as UnderlayData;
                }
            }
            // The image's size on the canvas is its laid-out size times UnderlayScaleFactor. For
            // example, ActualWidth 1000 with a factor of 0.5 gives 500.
            double imageWidth = (underlayImage != null && underlayImage.Source != null) ? (underlayImage.ActualWidth * data.UnderlayScaleFactor) : 0;
            double imageHeight = (underlayImage != null && underlayImage.Source != null) ? (underlayImage.ActualHeight * data.UnderlayScaleFactor) : 0;
            double XminImage = 0;
            double YminImage = 0;
            double XmaxImage = 0;
            double YmaxImage = 0;
            Point topLeftImage = new Point();
            Point topRightImage = new Point();
            Point bottomLeftImage = new Point();
            Point bottomRightImage = new Point();
            Point topLeftBounds = new Point();
            Point topRightBounds = new Point();
            Point bottomLeftBounds = new Point();
            Point bottomRightBounds = new Point();
            // These two fixed points are overwritten with the padded underlay bounds when an
            // underlay with a Source is present.
            Point p1_ZE = new Point(3834, 4668);
            Point p2_ZE = new Point(4514, 4668);
            foreach (var child in SitePlan2D.Children)
            {
                // Only Component2D children count toward the equipment extents; other child types
                // are skipped.
                if (child is Component2D)
                {
                    Component2D comp = child as Component2D;
                    // Each corner is taken relative to InsertionPoint, the pivot, so the rotation
                    // below turns the box about that pivot and not about its own top-left.
                    List<Vector> rotP = new List<Vector>();

                    Matrix unRotateMatrix = Matrix.Identity;
                    // Rotating by -Rotation turns each corner back by the component's angle.
                    // Matrix.Rotate takes degrees.
                    unRotateMatrix.Rotate(-comp.Rotation);

                    rotP.Add(new Vector(-comp.InsertionPoint.X, -comp.InsertionPoint.Y)); //bottomLeft - - pivot
                    rotP.Add(new Vector(comp.ActualWidth - comp.InsertionPoint.X, -comp.InsertionPoint.Y)); //bottomRight - pivot
                    rotP.Add(new Vector((comp.ActualWidth - comp.InsertionPoint.X), (comp.ActualHeight - comp.InsertionPoint.Y)));  //topRight
                    rotP.Add(new Vector(-comp.InsertionPoint.X, (comp.ActualHeight - comp.InsertionPoint.Y)));//topLeft

                    rotP = rotP.Select(v => unRotateMatrix.Transform(v)).ToList();

                    // The rotated corners are no longer axis-aligned, so their minimum and maximum
                    // give the box that holds them. With a 100×50 component, pivot (0,0) and
                    // Rotation 90, the corners become (0,0), (0,-100), (50,-100) and (50,0). That
                    // gives min (0,-100), width 50 and height 100.
                    Point min = new Point(rotP.Min(v => v.X), rotP.Min(v => v.Y));
                    double width = rotP.Max(v => v.X) - rotP.Min(v => v.X);
                    double height = rotP.Max(v => v.Y) - rotP.Min(v => v.Y);
                    Vector minV = new Vector(min.X, min.Y);

                    // The box sits at Position plus its min corner, and each side can only widen
                    // the running extents. Position (2000,3000) with the box above spans X
                    // 2000..2050 and Y 2900..3000.
                    if (comp.Position.Y + minV.Y < Ymin)
                    {
                        Ymin = comp.Position.Y + minV.Y;
                    }
                    if (comp.Position.Y + minV.Y + height > Ymax)
                    {
                        Ymax = comp.Position.Y + minV.Y + height;
                    }
                    if (comp.Position.X + minV.X < Xmin)
                    {
                        Xmin = comp.Position.X + minV.X;
                    }
                    if (comp.Position.X + minV.X + width > Xmax)
                    {
                        Xmax = comp.Position.X + minV.X + width;
                    }
                }
            }


            // With no Component2D there are no equipment bounds, so only the underlay can be framed.
            if (Xmin == double.MaxValue && !(ZoomToUnderlay && underlayImage != null && underlayImage.Source != null)) return;

            // data is read again from the image's Tag under the same fallback rule as before.
            data = new UnderlayData();
            if (underlayImage != null)
            {
                if (underlayImage.Tag is UnderlayData)
                {
                    data = underlayImage.Tag as UnderlayData;
                }
            }

            // pointShift pads the rotated equipment bounds by 160 on every side, so X 2000..2050
            // becomes 1840..2210.
            double pointShift = 160;

            // The four extent corners go through RotatePoint with the underlay's rotation and
            // axis, so the frame follows a rotated underlay. With no underlay, a default
            // UnderlayData supplies those values.
            topLeftBounds = RotatePoint(new Point(Xmin, Ymin), data.UnderlayRotation, data.UnderlayAxis);
            topRightBounds = RotatePoint(new Point(Xmax, Ymin), data.UnderlayRotation, data.UnderlayAxis);
            bottomLeftBounds = RotatePoint(new Point(Xmin, Ymax), data.UnderlayRotation, data.UnderlayAxis);
            bottomRightBounds = RotatePoint(new Point(Xmax, Ymax), data.UnderlayRotation, data.UnderlayAxis);

            List<Point> points = new List<Point> { topLeftBounds, topRightBounds, bottomLeftBounds, bottomRightBounds };

            var (minPoint, maxPoint) = CalculateBounds(points);

            // A min and max both at (0,0) from CalculateBounds counts as no result: the method
            // beeps and returns, leaving the border as it was.
            if (minPoint == new Point(0, 0) && maxPoint == new Point(0, 0))
            {
                System.Console.Beep(1000, 60);
                return;
            }

            // The padding is applied to both corners, moving min down and max up by pointShift.
            minPoint = new Point(minPoint.X - pointShift, minPoint.Y - pointShift);
            maxPoint = new Point(maxPoint.X + pointShift, maxPoint.Y + pointShift);

            // RemoveLines("Temp") always runs before the optional DrawZEBoundsToSitePlan2D call,
            // so any drawing begins after the cleanup.
            RemoveLines("Temp");
            if (DrawTempZEBounds)
            {
                DrawZEBoundsToSitePlan2D(topLeftBounds, topRightBounds, bottomLeftBounds, bottomRightBounds, (minPoint, maxPoint));
            }
            // GetDistance between adjacent rotated corners gives the box's side lengths, which
            // rotation leaves unchanged.
            minXpos = GetDistance(topLeftBounds, topRightBounds);
            minYpos = GetDistance(topLeftBounds, bottomLeftBounds);

            // The underlay is framed the same way as the equipment. Its Margin gives its top-left
            // on the canvas, its size is the scaled image size, its corners are rotated with the
            // underlay rotation, and its bounds are padded by 40 instead of 160.
            if (underlayImage != null && underlayImage.Source != null)
            {
                double ueDistOffsetWidth = 40;
                // Margin (500, 800) with imageWidth 1200 and imageHeight 900 gives X 500..1700 and
                // Y 800..1700 before rotation.
                XminImage = underlayImage.Margin.Left;
                YminImage = underlayImage.Margin.Top;
                XmaxImage = underlayImage.Margin.Left + imageWidth;
                YmaxImage = underlayImage.Margin.Top + imageHeight;

                data = new UnderlayData();
                if (underlayImage != null)
                {
                    if (underlayImage.Tag is UnderlayData)
                    {
                        data = underlayImage.Tag as UnderlayData;
                    }
                }
                topLeftImage = RotatePoint(new Point(XminImage, YminImage), data.UnderlayRotation, data.UnderlayAxis);
                topRightImage = RotatePoint(new Point(XmaxImage, YminImage), data.UnderlayRotation, data.UnderlayAxis);
                bottomLeftImage = RotatePoint(new Point(XminImage, YmaxImage), data.UnderlayRotation, data.UnderlayAxis);
                bottomRightImage = RotatePoint(new Point(XmaxImage, YmaxImage), data.UnderlayRotation, data.UnderlayAxis);

                List<Point> pointsU = new List<Point> { topLeftImage, topRightImage, bottomLeftImage, bottomRightImage };

                var (minPointImage, maxPointImage) = CalculateBounds(pointsU);
                // As with the equipment bounds, (0,0) for both points stops the method with a
                // beep.
                if (minPointImage == new Point(0, 0) && maxPointImage == new Point(0, 0))
                {
                    System.Console.Beep(1000, 60);
                    return;
                }

                minPointImage = new Point(minPointImage.X - ueDistOffsetWidth, minPointImage.Y - ueDistOffsetWidth);
                maxPointImage = new Point(maxPointImage.X + ueDistOffsetWidth, maxPointImage.Y + ueDistOffsetWidth);

                RemoveLines("Temp");
                if (DrawTempZEBounds)
                {
                    DrawZEBoundsToSitePlan2D(topLeftImage, topRightImage, bottomLeftImage, bottomRightImage, (minPointImage, maxPointImage));
                }
                // From here on, the image extents hold the padded, rotated bounds, which the
                // ZoomToUnderlay branches use for the border margin.
                XminImage = minPointImage.X;
                YminImage = minPointImage.Y;
                XmaxImage = maxPointImage.X;
                YmaxImage = maxPointImage.Y;

                maxXpos = GetDistance(topLeftImage, topRightImage);
                maxYpos = GetDistance(topLeftImage, bottomLeftImage);
                // The padded underlay bounds replace the two fixed points.
                p1_ZE = minPointImage;
                p2_ZE = maxPointImage;
            }

            // scale goes to AdjustPoints as its offset, adding 100 to the width and to the
            // ratio-derived height. offsetX and offsetY push the underlay-framed border 40 right
            // and 40 down.
            double scale = 100;
            double adjustX = 0;
            double adjustY = 0;
            double offsetX = 40;
            double offsetY = 40;
            switch (selectionBox)
            {
                case "MOT":
                    // When ZoomToUnderlay is set and an underlay is loaded, the rotated image
                    // corners are framed; otherwise the rotated equipment corners are.
                    if (ZoomToUnderlay && underlayImage != null && underlayImage.Source != null)
                    {
                        var (topLeft6, topRight6, bottomLeft6, bottomRight6, adjustMar6X, adjustMar6Y) = AdjustPoints(topLeftImage, topRightImage, bottomLeftImage, bottomRightImage, aspectRatio, scale);
                        topLeftImage = topLeft6; topRightImage = topRight6; bottomLeftImage = bottomLeft6; bottomRightImage = bottomRight6;
                        double adjustMarX6 = adjustMar6X; double adjustMarY6 = adjustMar6Y;

                        // The border width is the adjusted horizontal span, which is the image
                        // span plus 100.
                        MOTSelectionBorder.Width = GetDistance(topLeftImage, topRightImage);
                        var newHeight6 = GetDistance(topLeftImage, bottomLeftImage);
                        // The height is forced to Width × aspectRatio so the border keeps the
                        // paper's proportions.
                        MOTSelectionBorder.Height = MOTSelectionBorder.Width * aspectRatio;
                        // Half the gap between this height and AdjustPoints' height is used to
                        // centre vertically. With span 1000 and ratio 1.294, AdjustPoints gives
                        // 1394, Height is 1100 × 1.294 ≈ 1423.4, and the shift is ≈ 14.7.
                        adjustMarY6 = ((Math.Max(newHeight6, MOTSelectionBorder.Height) - Math.Min(newHeight6, MOTSelectionBorder.Height)) / 2);
                        // The border starts at the padded image top-left plus the 40 offsets, then
                        // moves back by the horizontal growth and the centring shift.
                        MOTSelectionBorder.Margin = new Thickness((XminImage) + offsetX - adjustMarX6, (YminImage) + offsetY - adjustMarY6, 0, 0);
                        SelectionBorder.UpdateLayout();
                        // The final size and margin are written to the console.
                        Console.WriteLine($"WxH: {Math.Round(MOTSelectionBorder.Width, 0)}x{Math.Round(MOTSelectionBorder.Height, 0)} Margin: {MOTSelectionBorder.Margin.ToString()}");
                    }
                    else
                    {
                        // AdjustPoints' results go into the image corner variables. p7..p10 keep
                        // the unadjusted equipment corners for measuring dX and dY.
                        var (topLeft6, topRight6, bottomLeft6, bottomRight6, adjustMar6X, adjustMar6Y) = AdjustPoints(topLeftBounds, topRightBounds, bottomLeftBounds, bottomRightBounds, aspectRatio, scale);

                        var p7 = topLeftBounds;
                        var p8 = topRightBounds;
                        var p9 = bottomLeftBounds;
                        var p10 = bottomRightBounds;
                        topLeftImage = topLeft6; topRightImage = topRight6; bottomLeftImage = bottomLeft6; bottomRightImage = bottomRight6;
                        double adjustMarX6 = adjustMar6X; double adjustMarY6 = adjustMar6Y;

                        MOTSelectionBorder.Width = GetDistance(topLeftImage, topRightImage);
                        var newHeight6 = GetDistance(topLeftImage, bottomLeftImage);
                        MOTSelectionBorder.Height = MOTSelectionBorder.Width * aspectRatio;
                        double heightDiff6 = (Math.Max(newHeight6, MOTSelectionBorder.Height) - Math.Min(newHeight6, MOTSelectionBorder.Height)) / 2;

                        // dX and dY are the unpadded width and height of the rotated equipment
                        // box.
                        var dX = Math.Abs(p8.X - p7.X);
                        var dY = Math.Abs(p9.Y - p7.Y);

                        // newHeight6 is span × aspectRatio + 100 and Height is (span + 100) ×
                        // aspectRatio, so this branch runs exactly when aspectRatio < 1, that is,
                        // when the paper is wider than tall. The border is then rebuilt from a
                        // height, with width set to height × reverseRatio.
                        if (newHeight6 > MOTSelectionBorder.Height)
                        {
                            // If the raw equipment height dY is larger than AdjustPoints' height,
                            // dY sets the size and no vertical shift is applied.
                            if (dY > newHeight6)
                            {
                                adjustMarY6 = 0;
                                MOTSelectionBorder.Width = dY * reverseRatio;
                                MOTSelectionBorder.Height = dY;

                            }
                            else
                            {
                                MOTSelectionBorder.Width = newHeight6 * reverseRatio;
                                MOTSelectionBorder.Height = newHeight6;
                            }
                            // If the rebuilt width is wider than the equipment, half the excess
                            // becomes the left shift, which centres the box: width 1500 over dX
                            // 1000 gives 250.
                            if (dX < MOTSelectionBorder.Width)
                                adjustMarX6 = (MOTSelectionBorder.Width - dX) / 2;
                            // The margin is measured from the unrotated extents Xmin and Ymin, not
                            // from the rotated corners.
                            MOTSelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                        }
                        else
                        {
                            // When the paper is taller than wide, AdjustPoints' vertical shift is
                            // reduced by half the height gap. dX 1000, dY 1200 and ratio 1.294
                            // give a shift of (1394 − 1200) / 2 = 97, minus ≈ 14.7, which is ≈
                            // 82.3.
                            adjustMarY6 -= heightDiff6;
                            if (dX < MOTSelectionBorder.Width)
                                adjustMarX6 = (MOTSelectionBorder.Width - dX) / 2;
                            MOTSelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                        }
                        SelectionBorder.UpdateLayout();
                        Console.WriteLine($"WxH: {Math.Round(MOTSelectionBorder.Width, 0)}x{Math.Round(MOTSelectionBorder.Height, 0)} Margin: {MOTSelectionBorder.Margin.ToString()}");
                    }
                    break;
                case "SB":
                    // The SB underlay branch uses the same arithmetic as the MOT underlay branch,
                    // applied to SelectionBorder.
                    if (ZoomToUnderlay && underlayImage != null && underlayImage.Source != null)
                    {
                        var (topLeft2, topRight2, bottomLeft2, bottomRight2, adjustMar2X, adjustMar2Y) = AdjustPoints(topLeftImage, topRightImage, bottomLeftImage, bottomRightImage, aspectRatio, scale);
                        topLeftImage = topLeft2; topRightImage = topRight2; bottomLeftImage = bottomLeft2; bottomRightImage = bottomRight2;
                        double adjustMarX6 = adjustMar2X; double adjustMarY6 = adjustMar2Y;

                        SelectionBorder.Width = GetDistance(topLeftImage, topRightImage);
                        var newHeight2 = GetDistance(topLeftImage, bottomLeftImage);
                        SelectionBorder.Height = SelectionBorder.Width * aspectRatio;
                        adjustMarY6 = ((Math.Max(newHeight2, SelectionBorder.Height) - Math.Min(newHeight2, SelectionBorder.Height)) / 2);
                        SelectionBorder.Margin = new Thickness((XminImage) + offsetX - adjustMarX6, (YminImage) + offsetY - adjustMarY6, 0, 0);
                        SelectionBorder.UpdateLayout();
                        Console.WriteLine($"WxH: {Math.Round(SelectionBorder.Width, 0)}x{Math.Round(SelectionBorder.Height, 0)} Margin: {SelectionBorder.Margin.ToString()}");
                    }
                    else
                    {
                        // Unlike the MOT case, this branch overwrites the bounds corners with the
                        // adjusted ones. It also refuses to resize when the adjusted width is over
                        // MAXPrintAreaWidth.
                        var (topLeft2, topRight2, bottomLeft2, bottomRight2, adjustMar2X, adjustMar2Y) = AdjustPoints(topLeftBounds, topRightBounds, bottomLeftBounds, bottomRightBounds, aspectRatio, scale);

                        var p3 = topLeftBounds;
                        var p4 = topRightBounds;
                        var p5 = bottomLeftBounds;
                        var p6 = bottomRightBounds;
                        topLeftBounds = topLeft2; topRightBounds = topRight2; bottomLeftBounds = bottomLeft2; bottomRightBounds = bottomRight2;
                        double adjustMarX6 = adjustMar2X; double adjustMarY6 = adjustMar2Y;

                        // printAreaWidth is the rotated equipment width plus the 100 from
                        // AdjustPoints.
                        var printAreaWidth = GetDistance(topLeftBounds, topRightBounds);
                        if (printAreaWidth <= MAXPrintAreaWidth)
                        {
                            SelectionBorder.Width = printAreaWidth;
                            var tempHeight = GetDistance(topLeftBounds, bottomLeftBounds);
                            SelectionBorder.Height = SelectionBorder.Width * aspectRatio;
                            var heightDiff = (Math.Max(tempHeight, SelectionBorder.Height) - Math.Min(tempHeight, SelectionBorder.Height)) / 2;

                            var dX = Math.Abs(p4.X - p3.X);
                            // As in the MOT branch, this is true exactly when aspectRatio < 1.
                            if (tempHeight > SelectionBorder.Height)
                            {
                                // For Letter, the border keeps its width-derived size and only
                                // moves by AdjustPoints' shifts less half the height gap. Other
                                // papers are rebuilt from the taller height, as in the MOT branch.
                                if (AreaSize.ToUpper() == "LETTER" && selectionBox == "SB")
                                {
                                    adjustMarX6 = adjustMar2X;
                                    adjustMarY6 = adjustMar2Y;
                                    adjustMarY6 -= heightDiff;
                                    SelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                                }
                                else
                                {
                                    SelectionBorder.Width = tempHeight * reverseRatio;
                                    SelectionBorder.Height = tempHeight;
                                    if (dX < SelectionBorder.Width)
                                        adjustMarX6 = (SelectionBorder.Width - dX) / 2;
                                    SelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                                }
                            }
                            else
                            {
                                adjustMarY6 -= heightDiff;
                                if (dX < SelectionBorder.Width)
                                    adjustMarX6 = (SelectionBorder.Width - dX) / 2;
                                SelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                            }
                            // The margin is set once more from whichever adjustments the branches
                            // above left, so every path ends with the same formula.
                            SelectionBorder.Margin = new Thickness((Xmin) - adjustMarX6, (Ymin) - adjustMarY6, 0, 0);
                            SelectionBorder.UpdateLayout();
                            Console.WriteLine($"WxH: {Math.Round(SelectionBorder.Width, 0)}x{Math.Round(SelectionBorder.Height, 0)} Margin: {SelectionBorder.Margin.ToString()}");

                            // After resizing, the view zooms to MinZoomFactor and then calls
                            // ZoomToExtents with the current ZoomToUnderlay setting.
                            Zoom(MinZoomFactor);
                            (topLeftBounds, topRightBounds, bottomLeftBounds, bottomRightBounds) = ZoomToExtents(ZoomToUnderlay);
                        }
                        else
                        {
                            // Handle the case when the print area width exceeds MAXPrintAreaWidth
                            MessageBox.Show("Cannot Auto-Resize Print Area because the equipment is placed too far apart.", "Auto-Resize Failed", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// length is the horizontal span and width the vertical one. The result is centred on the
        /// input, with the horizontal span plus offset and the vertical span × aspectRatio +
        /// offset. For corners 0..1000 by 0..800, ratio 1.25 and offset 100, the box is 1100×1100
        /// around (500,400), from (-50,-150) to (1050,950).
        /// </summary>
        private (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight) AdjustPoints1(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            double length = Math.Abs(topRight.X - topLeft.X);
            double width = Math.Abs(bottomLeft.Y - topLeft.Y);

            double centerX = (topLeft.X + topRight.X) / 2;
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            double newLength = length;
            double newWidth = width;

            newWidth = width * aspectRatio;

            // Add the offset
            newLength += offset;
            newWidth += offset;

            Point newTopLeft = new Point(centerX - newLength / 2, centerY - newWidth / 2);
            Point newTopRight = new Point(centerX + newLength / 2, centerY - newWidth / 2);
            Point newBottomLeft = new Point(centerX - newLength / 2, centerY + newWidth / 2);
            Point newBottomRight = new Point(centerX + newLength / 2, centerY + newWidth / 2);

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight);
        }

        /// <summary>
        /// The measured vertical span is kept and offset × aspectRatio is added to it, while the
        /// horizontal span grows by offset. 1000×800 with ratio 1.25 and offset 100 gives 1100×925,
        /// centred on (500,400).
        /// </summary>
        public (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight) AdjustPoints2(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            double length = Math.Abs(topRight.X - topLeft.X);
            double width = Math.Abs(bottomLeft.Y - topLeft.Y);

            double centerX = (topLeft.X + topRight.X) / 2;
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            double newLength = length;
            double newWidth = width;

            // Add the offset
            newLength += offset;
            newWidth += offset * aspectRatio;

            Point newTopLeft = new Point(centerX - newLength / 2, centerY - newWidth / 2);
            Point newTopRight = new Point(centerX + newLength / 2, centerY - newWidth / 2);
            Point newBottomLeft = new Point(centerX - newLength / 2, centerY + newWidth / 2);
            Point newBottomRight = new Point(centerX + newLength / 2, centerY + newWidth / 2);

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight);
        }

        /// <summary>
        /// The input height is ignored when sizing. The new height is the horizontal span ×
        /// aspectRatio + offset and the new width is span + offset, both centred on the input
        /// centre. The two extra values say how far each edge moved outward. For 1000×800, ratio
        /// 1.294 and offset 100, the result is 1100×1394 with dX 50 and dY 297. A taller input,
        /// such as height 1600, makes dY negative (−103).
        /// </summary>
        public (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double adjustMarX, double adjustMarY) AdjustPoints(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            // Only topLeft, topRight and bottomLeft are read, so the span and centre come from
            // their X and Y differences.
            double length = Math.Abs(topRight.X - topLeft.X);
            double width = Math.Abs(bottomLeft.Y - topLeft.Y);

            double centerX = (topLeft.X + topRight.X) / 2;
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            double newLength = length;
            double newWidth = width;
            newLength = length + offset;
            newWidth = length * aspectRatio + offset;

            Point newTopLeft = new Point(centerX - newLength / 2, centerY - newWidth / 2);
            Point newTopRight = new Point(centerX + newLength / 2, centerY - newWidth / 2);
            Point newBottomLeft = new Point(centerX - newLength / 2, centerY + newWidth / 2);
            Point newBottomRight = new Point(centerX + newLength / 2, centerY + newWidth / 2);

            var dX = (newLength - length) / 2; 
            var dY = (newWidth - width) / 2;

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight, dX, dY);
        }


        /// <summary>
        /// Sizes the chosen border around the image bounds plus a 20-unit gap while keeping the
        /// border's current shape. It then offsets the border from the fixed coordinate 5000,
        /// clears TEMP rectangles and zooms to the matching print area.
        /// </summary>
        private void AutoResizePrintArea1(string selectionBox)
        {
            // For any selectionBox other than "MOT" or "SB", selBorder is a new Border outside the
            // tree. Its Width and Height are NaN by default, which makes pageRatio NaN.
            Border selBorder = new Border();
            switch (selectionBox)
            {
                case "MOT":
                    selBorder = MOTSelectionBorder;
                    break;
                case "SB":
                    selBorder = SelectionBorder;
                    break;
            }
            var dontExceed = false;
            var drawAreaAroundStructure = false;
            // pageRatio is width over height, the inverse of aspectRatio in AutoResizePrintArea,
            // and comes from the border's current size. A 1100×850 border gives ≈ 1.294.
            var pageRatio = selBorder.Width / selBorder.Height;
            Rect imgoldSize = GetImageBounds(false);
            // imgSize is the image bounds grown by 1 in width and height, the same size as the
            // outline points built below.
            Rect imgSize = new Rect(imgoldSize.TopLeft.X, imgoldSize.TopLeft.Y, imgoldSize.Width + 1, imgoldSize.Height + 1);
            // The polygon is a red, 40% opaque outline of those bounds that ignores hit testing
            // and is closed by repeating p1.
            System.Windows.Shapes.Polygon p = new System.Windows.Shapes.Polygon();
            p.Stroke = Brushes.Red;
            p.Opacity = .4;
            p.StrokeThickness = 1;
            p.StrokeStartLineCap = CurrentPenLineCap;
            p.StrokeEndLineCap = CurrentPenLineCap;
            p.Fill = Brushes.Transparent;
            var p1 = new Point(imgoldSize.TopLeft.X, imgoldSize.TopLeft.Y);
            var p2 = new Point(imgoldSize.TopLeft.X + imgoldSize.Width + 1, imgoldSize.TopLeft.Y);
            var p3 = new Point(imgoldSize.TopLeft.X + imgoldSize.Width + 1, imgoldSize.TopLeft.Y + imgoldSize.Height + 1);
            var p4 = new Point(imgoldSize.TopLeft.X, imgoldSize.TopLeft.Y + imgoldSize.Height + 1);
            p.Points = new System.Windows.Media.PointCollection { p1, p2, p3, p4, p1 };
            p.IsHitTestVisible = false;
            p.Tag = "TEMP";
            var wgap = 20;
            // Square or taller-than-wide bounds let the height plus gap drive the size, with width
            // following pageRatio. 600×900 at 1.294 gives 920 tall and ≈ 1190 wide.
            if (imgSize.Width == imgSize.Height)
            {
                selBorder.Height = imgSize.Height + wgap;
                selBorder.Width = selBorder.Height * pageRatio;
            }
            else if (imgSize.Width < imgSize.Height)
            {
                selBorder.Height = imgSize.Height + wgap;
                selBorder.Width = selBorder.Height * pageRatio;
            }
            else if (imgSize.Height < imgSize.Width)
            {
                // For wider bounds, the two ratios decide which side drives. If the page is
                // relatively wider, the height drives; otherwise the width does, so the image
                // always fits inside. 1200×600 (ratio 2) at 1.294 gives 1220 wide and ≈ 943 tall.
                var imgAspectRatio = imgSize.Width / imgSize.Height;
                if (pageRatio == imgAspectRatio)
                {
                    selBorder.Width = imgSize.Width + wgap;
                    selBorder.Height = selBorder.Width / pageRatio;
                }
                else if (pageRatio > imgAspectRatio)
                {
                    selBorder.Height = imgSize.Height + wgap;
                    selBorder.Width = selBorder.Height * pageRatio;
                }
                else if (pageRatio < imgAspectRatio)
                {
                    selBorder.Width = imgSize.Width + wgap;
                    selBorder.Height = selBorder.Width / pageRatio;
                }
            }
            // Math.Round rounds halves to even, so TopLeft (4600,4700) with size 1001×401 gives a
            // centre of (5100,4900) and not (5101,4901).
            var center = new Point(Math.Round(imgSize.TopLeft.X + (imgSize.Width / 2), 0), Math.Round(imgSize.TopLeft.Y + (imgSize.Height / 2), 0));
            // The margin changes only when the centre is off (5000,5000). The left margin is twice
            // the signed X offset and the top margin is the Y offset minus 50, so centre
            // (5100,4900) gives margin (200,−150).
            if (center.X != 5000 || center.Y != 5000)
            {
                double DeltaVarLeftWidth = 0;
                // Both branches store center minus 5000, so the delta keeps its sign, and it stays
                // 0 when the coordinate equals 5000.
                if (center.X < 5000)
                    DeltaVarLeftWidth = center.X - 5000;
                if (center.X > 5000)
                    DeltaVarLeftWidth = center.X - 5000;
                double DeltaVarTopHeight = 0;
                if (center.Y < 5000)
                    DeltaVarTopHeight = center.Y - 5000;
                if (center.Y > 5000)
                    DeltaVarTopHeight = center.Y - 5000;

                var gap = 0;
                var topOff = -50;
                // Width and height are rounded to whole units only when the margin is reset here.
                selBorder.Width = Math.Round(selBorder.Width, 0);
                selBorder.Height = Math.Round(selBorder.Height, 0);
                selBorder.Margin = new Thickness(((DeltaVarLeftWidth) * 2) + gap, (DeltaVarTopHeight) + topOff, 0, 0);
            }
            drawAreaAroundStructure = false;

            // With drawAreaAroundStructure set, TEMP rectangles are swapped for an outline of the
            // image bounds plus optional markers; otherwise they are only removed.
            if (drawAreaAroundStructure)
            {
                // Removals are gathered first because Children cannot be changed while it is being
                // enumerated.
                List<UIElement> removeObjs = new List<UIElement>();
                foreach (object obj in SitePlan2D.Children)
                {
                    if (obj is Rectangle)
                        if ((obj as Rectangle).Tag.ToString() == "TEMP")
                            removeObjs.Add(obj as Rectangle);
                }
                foreach (UIElement uie in removeObjs) SitePlan2D.Children.Remove(uie);

                var displayDebugInfo = false;
                if (displayDebugInfo)
                {
                    //center of equipment
                    Rectangle topLeftCrnr = new Rectangle()
                    {
                        Height = 2,
                        Width = 2,
                        Stroke = Brushes.Red,
                        StrokeThickness = 1,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(center.X, center.Y, 0, 0),
                        ToolTip = "Structure(s)\n" + "X = " + center.X.ToString() + ", Y = " + center.Y.ToString(),
                        Tag = "TEMP"
                    };
                    SitePlan2D.Children.Add(topLeftCrnr);
                }

                if (displayDebugInfo)
                {
                    //center of printarea
                    Rectangle topLeftCrnr2 = new Rectangle();
                    topLeftCrnr2.Height = 3;
                    topLeftCrnr2.Width = 3;
                    topLeftCrnr2.Stroke = Brushes.DeepSkyBlue;
                    topLeftCrnr2.StrokeThickness = 1;
                    topLeftCrnr2.VerticalAlignment = VerticalAlignment.Top;
                    topLeftCrnr2.HorizontalAlignment = HorizontalAlignment.Left;
                    topLeftCrnr2.Margin = new Thickness(5000 + selBorder.Margin.Left, 5000 + selBorder.Margin.Top, 0, 0);
                    topLeftCrnr2.ToolTip = "Printer Area\n" + "X = " + 5000 + selBorder.Margin.Left + ", Y = " + 5000 + selBorder.Margin.Top;
                    topLeftCrnr2.Tag = "TEMP";
                    SitePlan2D.Children.Add(topLeftCrnr2);
                }

                // The outline uses the +1-sized bounds at their top-left and is tagged TEMP so the
                // removal pass of the next run clears it.
                Rectangle topLeftCrnr3 = new Rectangle();
                topLeftCrnr3.Height = imgSize.Height;
                topLeftCrnr3.Width = imgSize.Width;
                topLeftCrnr3.Stroke = Brushes.DeepSkyBlue;
                topLeftCrnr3.StrokeThickness = 1;
                topLeftCrnr3.VerticalAlignment = VerticalAlignment.Top;
                topLeftCrnr3.HorizontalAlignment = HorizontalAlignment.Left;
                topLeftCrnr3.Margin = new Thickness(imgSize.TopLeft.X, imgSize.TopLeft.Y, 0, 0);
                topLeftCrnr3.Tag = "TEMP";
                SitePlan2D.Children.Add(topLeftCrnr3);
            }
            else
            {
                // The same two-pass removal clears every Rectangle tagged TEMP.
                List<UIElement> removeObjs = new List<UIElement>();
                foreach (object obj in SitePlan2D.Children)
                {
                    if (obj is Rectangle)
                        if ((obj as Rectangle).Tag.ToString() == "TEMP")
                            removeObjs.Add(obj as Rectangle);
                }
                foreach (UIElement uie in removeObjs) SitePlan2D.Children.Remove(uie);
            }

            // ZoomTo gets the print-area name that matches the border just resized; any other
            // selectionBox value zooms nowhere.
            if (selectionBox == "SB") ZoomTo("PrintArea");
            else if (selectionBox == "MOT") ZoomTo("MOTPrintArea");
        }
    }
}
