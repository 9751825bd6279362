/*
 * Fits a print-selection rectangle on the 2D site plan canvas around the placed equipment or the
 * selected underlay image, at the aspect ratio of the chosen paper. AutoResizePrintArea reads the
 * paper ratio from a combo box tag and measures each Component2D's rotated footprint. It turns
 * that box and the underlay's box through the underlay's rotation, pads them with AdjustPoints,
 * and writes Width, Height and Margin onto SelectionBorder ("SB") or MOTSelectionBorder ("MOT");
 * the SB equipment path then zooms to extents. AutoResizePrintArea1 is a separate fit that keeps
 * the border's current proportions around GetImageBounds and then calls ZoomTo. AdjustPoints1 and
 * AdjustPoints2 grow a box about its centre in other ways, and every method works by changing the
 * shared border controls and the SitePlan2D children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Linq;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using Colors = System.Windows.Media.Colors;
using Line = System.Windows.Shapes.Line;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using RotateTransform = System.Windows.Media.RotateTransform;

using Path = System.IO.Path;
using Pen = System.Windows.Media.Pen;
using Polygon = System.Windows.Shapes.Polygon;
using Rectangle = System.Windows.Shapes.Rectangle;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// selectionBox chooses the target: "MOT" sizes MOTSelectionBorder from the MOT_* paper
        /// sizes, "SB" sizes SelectionBorder from the plain sizes, and any other string measures
        /// bounds but sets neither border. SizeRatio is paper height over width and InvertRatio is
        /// its reciprocal, so a border Width times SizeRatio gives the matching Height and a Height
        /// times InvertRatio gives the matching Width.
        /// </summary>
        private void AutoResizePrintArea(string selectionBox)
        {
            #region Get Paper Size

            // height is Y and width is X;
            double SizeRatio = LetterSize.Y / LetterSize.X;
            double InvertRatio = LetterSize.X / LetterSize.Y;

            // The ComboBoxItem's Tag, not its displayed text, names the paper. The Letter ratios
            // set just above stay in effect when the tag matches none of the four cases below, and
            // for a selectionBox other than MOT or SB.
            string paperSize = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

            switch (selectionBox)
            {
                case "MOT":
                    // The MOT case looks up the item in PaperSize2DCb at the index selected in
                    // MOTPaperSize2DCb, so that index must also be valid for PaperSize2DCb's item
                    // list.
                    paperSize = (PaperSize2DCb.Items[MOTPaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                    // Upper-casing makes the match case-insensitive; for example, a tag of "Arch
                    // D" or "legal" still lands in its case.
                    switch ((paperSize).ToUpper())
                    {//Set the correct paper size/ratio for usage below
                        case "LETTER":
                            SizeRatio = MOT_LetterSize.Y / MOT_LetterSize.X;
                            InvertRatio = MOT_LetterSize.X / MOT_LetterSize.Y;
                            break;
                        case "LEGAL":
                            SizeRatio = MOT_LegalSize.Y / MOT_LegalSize.X;
                            InvertRatio = MOT_LegalSize.X / MOT_LegalSize.Y;
                            break;
                        case "LEDGER":
                            SizeRatio = MOT_LedgerSize.Y / MOT_LedgerSize.X;
                            InvertRatio = MOT_LedgerSize.X / MOT_LedgerSize.Y;
                            break;
                        case "ARCH D":
                            SizeRatio = MOT_ArchDSize.Y / MOT_ArchDSize.X;
                            InvertRatio = MOT_ArchDSize.X / MOT_ArchDSize.Y;
                            break;
                    }
                    break;
                case "SB":
                    // SB reads the same selection as the default above, so paperSize is unchanged
                    // here; it is tested again near the end to give Letter its own fitting rule.
                    paperSize = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                    switch ((paperSize).ToUpper())
                    {//Set the correct paper size/ratio for usage below
                        case "LETTER":
                            SizeRatio = LetterSize.Y / LetterSize.X;
                            InvertRatio = LetterSize.X / LetterSize.Y;
                            break;
                        case "LEGAL":
                            SizeRatio = LegalSize.Y / LegalSize.X;
                            InvertRatio = LegalSize.X / LegalSize.Y;
                            break;
                        case "LEDGER":
                            SizeRatio = LedgerSize.Y / LedgerSize.X;
                            InvertRatio = LedgerSize.X / LedgerSize.Y;
                            break;
                        case "ARCH D":
                            SizeRatio = ArchDSize.Y / ArchDSize.X;
                            InvertRatio = ArchDSize.X / ArchDSize.Y;
                            break;
                    }
                    break;
            }
            #endregion

            #region Find edges of components and underlays inclusive of component sizes

            // ensures any recently added components/underlays are included in the equations
            this.UpdateLayout();

            // Enables the DrawZEBoundsToSitePlan2D overlays of the equipment and underlay boxes;
            // RemoveLines("Temp") runs whether or not they are drawn.
            bool DrawDebugLines = false;
            // An empty canvas returns before any border or zoom changes.
            if (SitePlan2D.Children.Count == 0) return;

            // Top and Left start at Double.MaxValue so the first component sets them; Bottom and
            // Right start at 0 and take any larger value. If LeftEquipment still equals
            // Double.MaxValue after the loop, the code takes that to mean no Component2D was
            // found.
            double TopEquipment = Double.MaxValue;
            double LeftEquipment = Double.MaxValue;
            double BottomEquipment = 0;
            double RightEquipment = 0;
            double BorderLeft = 0;
            double BorderTop = 0;
            double BorderRight = 0;
            double BorderBottom = 0;

            // underlay with which we are dealing with, to be used below
            Data_Structures.UnderlayData fileData = new Data_Structures.UnderlayData();
            // The selected underlay's footprint is its laid-out size times UnderlayScaleFactor;
            // for example, ActualWidth 800 at factor 1.5 gives 1200. With no image, no Source, or
            // a Tag that is not UnderlayData, both sizes stay 0.
            Image SelectedImage = SelectedUnderlayImage(false);
            double widthOfImage = 0;
            double heightOfImage = 0;
            if (SelectedImage != null && SelectedImage.Tag is Data_Structures.UnderlayData)
            {
                fileData = SelectedImage.Tag as Data_Structures.UnderlayData;
                widthOfImage = SelectedImage != null && SelectedImage.Source != null ? SelectedImage.ActualWidth * fileData.UnderlayScaleFactor : 0;
                heightOfImage = SelectedImage != null && SelectedImage.Source != null ? SelectedImage.ActualHeight * fileData.UnderlayScaleFactor : 0;
            }

            double wideResult = 0;
            double tallResult = 0;
            double underlayWideResult = 0;
            double underlayTallResult = 0;
            Point newTopLeftS = new Point();
            Point newTopRightS = new Point();
            Point newBottomLeftS = new Point();
            Point newBottomRightS = new Point();
            Point newTopLeftU = new Point();
            Point newTopRightU = new Point();
            Point newBottomLeftU = new Point();
            Point newBottomRightU = new Point();
            // loop through all of the general stuff
            Point upperLeft = new Point(3834, 4668); // this is the lowest zoom value for 2D plan
            Point lowerRight = new Point(4514, 4668); // 680
            List<Point> pointsList;
            (Point Min, Point Max) bounds;
            // Only Component2D children widen the equipment box; other child types are passed
            // over.
            foreach (UIElement obj in SitePlan2D.Children)
            {
                if (obj is Data_Structures.Component2D)
                {
                    // The code treats Position as the canvas location of InsertionPoint. The four
                    // corners are written as offsets from it, so rotating them turns the footprint
                    // about that point rather than about a corner or the centre.
                    Data_Structures.Component2D c2d = obj as Data_Structures.Component2D;

                    // calculate all four pair points
                    List<Vector> originalPoints = new List<Vector> {
                        new Vector(-c2d.InsertionPoint.X, -c2d.InsertionPoint.Y),
                        new Vector(c2d.ActualWidth - c2d.InsertionPoint.X, -c2d.InsertionPoint.Y),
                        new Vector(c2d.ActualWidth - c2d.InsertionPoint.X, c2d.ActualHeight - c2d.InsertionPoint.Y),
                        new Vector(-c2d.InsertionPoint.X, c2d.ActualHeight - c2d.InsertionPoint.Y)
                    };

                    // apply the rotation to each point
                    Matrix rotationMatrix = Matrix.Identity;
                    // Matrix.Rotate takes degrees, and the sign is flipped before rotating.
                    // Traced: a 100 x 50 component with InsertionPoint (50,25) and Rotation 90 has
                    // corner offsets (-50,-25), (50,-25), (50,25) and (-50,25). These become
                    // (-25,50), (-25,-50), (25,-50) and (25,50).
                    rotationMatrix.Rotate(-c2d.Rotation); // Rotate clockwise by theta
                    List<Vector> rotatedPoints = originalPoints.Select(v => rotationMatrix.Transform(v)).ToList();

                    // find the minimum x and y values of the rotated points
                    Point minimumXY = new Point(rotatedPoints.Min(v => v.X), rotatedPoints.Min(v => v.Y));
                    // The smallest rotated offset locates the axis-aligned box's top-left relative
                    // to Position, and max minus min gives its size. For the traced component,
                    // that is min (-25,-50) and a 50 x 100 box.
                    double maximumX = rotatedPoints.Max(v => v.X);
                    double maximumY = rotatedPoints.Max(v => v.Y);
                    double boundingBoxWidth = maximumX - rotatedPoints.Min(v => v.X);
                    double boundingBoxHeight = maximumY - rotatedPoints.Min(v => v.Y);

                    Vector adjustment = new Vector(minimumXY.X, minimumXY.Y);

                    // Each component widens the running extremes with its own box. Continuing the
                    // trace with Position (1000,2000) gives top 1950, bottom 2050, left 975 and
                    // right 1025.
                    if (c2d.Position.Y + adjustment.Y < TopEquipment)
                        TopEquipment = c2d.Position.Y + adjustment.Y;
                    if (c2d.Position.Y + adjustment.Y + boundingBoxHeight > BottomEquipment)
                        BottomEquipment = c2d.Position.Y + adjustment.Y + boundingBoxHeight;
                    if (c2d.Position.X + adjustment.X < LeftEquipment)
                        LeftEquipment = c2d.Position.X + adjustment.X;
                    if (c2d.Position.X + adjustment.X + boundingBoxWidth > RightEquipment)
                        RightEquipment = c2d.Position.X + adjustment.X + boundingBoxWidth;
                }
            }

            // With no Component2D there are no equipment bounds, so only the underlay can be framed.
            if (LeftEquipment == Double.MaxValue && !(this.ZoomToUnderlay && SelectedImage != null && SelectedImage.Source != null)) return;

            // fileData is read again from the selected image. Without a tagged image it is a new
            // UnderlayData, and its UnderlayRotation and UnderlayAxis feed the RotatePoint calls
            // below either way.
            fileData = new UnderlayData();
            if (SelectedImage != null && SelectedImage.Tag is UnderlayData)
            {
                fileData = SelectedImage.Tag as UnderlayData;
            }



            // borderBuffer pads the rotated equipment bounds by 160 on every side; for example, a
            // Min of (975,1950) becomes (815,1790) and a Max of (1025,2050) becomes (1185,2210).
            double borderBuffer = 160;
            // The four equipment corners are turned about UnderlayAxis by UnderlayRotation, so the
            // equipment is measured in the same frame as the rotated underlay. CalculateBounds
            // then reduces the four results to a (Min, Max) pair.
            newTopLeftS = RotatePoint(new Point(LeftEquipment, TopEquipment), fileData.UnderlayRotation, fileData.UnderlayAxis);
            newTopRightS = RotatePoint(new Point(RightEquipment, TopEquipment), fileData.UnderlayRotation, fileData.UnderlayAxis);
            newBottomLeftS = RotatePoint(new Point(LeftEquipment, BottomEquipment), fileData.UnderlayRotation, fileData.UnderlayAxis);
            newBottomRightS = RotatePoint(new Point(RightEquipment, BottomEquipment), fileData.UnderlayRotation, fileData.UnderlayAxis);

            pointsList = new List<Point> { newTopLeftS, newTopRightS, newBottomLeftS, newBottomRightS };
            bounds = CalculateBounds(pointsList);
            // A pair of two default points is the failure result: the method beeps and returns,
            // leaving both borders as they were.
            if (bounds == (new Point(), new Point()))
            {
                Console.Beep(1000, 60);
                return;
            }
            // Apply the buffer to this area as well.
            bounds.Min = new Point(bounds.Min.X - borderBuffer, bounds.Min.Y - borderBuffer);
            bounds.Max = new Point(bounds.Max.X + borderBuffer, bounds.Max.Y + borderBuffer);

            // Just need to clear out the red rectangle
            RemoveLines("Temp");

            if (DrawDebugLines)
            {
                DrawZEBoundsToSitePlan2D(newTopLeftS, newTopRightS, newBottomLeftS, newBottomRightS, bounds);
            }

            // Get the width of the buffer
            wideResult = GetDistance(newTopLeftS, newTopRightS);
            tallResult = GetDistance(newTopLeftS, newBottomLeftS);


            if (SelectedImage != null && SelectedImage.Source != null)
            {
                // The underlay gets a 40 pad rather than the 160 used for equipment.
                double underlayBorderBuffer = 40;

                // Get the rectangle bounding box of the buiding
                BorderLeft = SelectedImage.Margin.Left;
                BorderTop = SelectedImage.Margin.Top;
                // Margin.Left and Margin.Top serve as the image's canvas origin, and the scaled
                // size from above is added for the far edges. For example, Margin (200,300) and a
                // 1000 x 500 scaled image give Left 200, Top 300, Right 1200 and Bottom 800.
                BorderRight = SelectedImage.Margin.Left + widthOfImage;
                BorderBottom = SelectedImage.Margin.Top + heightOfImage;

                fileData = new UnderlayData();
                if (SelectedImage != null && SelectedImage.Tag is UnderlayData)
                {
                    fileData = SelectedImage.Tag as UnderlayData;
                }
                newTopLeftU = RotatePoint(new Point(BorderLeft, BorderTop), fileData.UnderlayRotation, fileData.UnderlayAxis);
                newTopRightU = RotatePoint(new Point(BorderRight, BorderTop), fileData.UnderlayRotation, fileData.UnderlayAxis);
                newBottomLeftU = RotatePoint(new Point(BorderLeft, BorderBottom), fileData.UnderlayRotation, fileData.UnderlayAxis);
                newBottomRightU = RotatePoint(new Point(BorderRight, BorderBottom), fileData.UnderlayRotation, fileData.UnderlayAxis);
                pointsList = new List<Point> { newTopLeftU, newTopRightU, newBottomLeftU, newBottomRightU };
                bounds = CalculateBounds(pointsList);

                if (bounds == (new Point(), new Point()))
                {
                    Console.Beep(1000, 60);
                    return;
                }
                // Apply the 40px buffer to this area as well.
                bounds.Min = new Point(bounds.Min.X - underlayBorderBuffer, bounds.Min.Y - underlayBorderBuffer);
                // Bounds of (200,300)-(1200,800), for example, become (160,260)-(1240,840) after
                // this pad.
                bounds.Max = new Point(bounds.Max.X + underlayBorderBuffer, bounds.Max.Y + underlayBorderBuffer);

                // From here the Border values hold the padded, rotated underlay box; the
                // zoom-to-underlay branches below anchor their margins on BorderLeft and
                // BorderTop.
                BorderLeft = bounds.Min.X;
                BorderTop = bounds.Min.Y;
                BorderRight = bounds.Max.X;
                BorderBottom = bounds.Max.Y;

                // Again just need to clear out the red rectangle
                RemoveLines("Temp");

                if (DrawDebugLines)
                {
                    DrawZEBoundsToSitePlan2D(newTopLeftU, newTopRightU, newBottomLeftU, newBottomRightU, bounds);
                }

                // Get the width of the buffer
                underlayWideResult = GetDistance(newTopLeftU, newTopRightU);
                underlayTallResult = GetDistance(newTopLeftU, newBottomLeftU);

                // Update the screen coordinates with the underlay buffer which can be larger than what we already have
                upperLeft = bounds.Min;
                lowerRight = bounds.Max;
            }

            #endregion Find edges of component  and image

            #region Draw Rectangles on Canvas + adjust

            // Total print area
            double percent4xMaxPrintWidth = 100d;
            // percent4xMaxPrintWidth is the offset every AdjustPoints call below receives. Each
            // fitted box therefore gains 100 in width, 50 on each side, and 100 on top of its
            // ratio-derived height.
            double newMinimumWidth = 0;
            double newMinimumHeight = 0;

            // Adding 40 to BorderLeft and BorderTop cancels the 40 underlay pad taken off earlier.
            // The zoom-to-underlay margins therefore start from the unpadded rotated corner before
            // the AdjustPoints offsets pull them up and left.
            double xMovement = 40;
            double yMovement = 40;
            // move and resize the rectangle that represents Available Window Area
            // we have select a item in the listBox, but we want the selectionBox
            // to conform to the total available print area
            switch (selectionBox)
            {
                case "MOT":

                    // Zoom-to-underlay fitting, traced with a 1000 x 400 box and a SizeRatio of
                    // 0.5: AdjustPoints returns a 1100 x 600 box with offsets 50 and 100. The
                    // border becomes 1100 wide and 550 tall, newOffsetY is recomputed to (600 -
                    // 550) / 2 = 25, and the margin is (BorderLeft + 40 - 50, BorderTop + 40 -
                    // 25).
                    if (this.ZoomToUnderlay && SelectedImage.Source != null)
                    {
                        // use the image position

                        // Set the borders of both rectangles
                        var points = AdjustPoints(newTopLeftU, newTopRightU, newBottomLeftU, newBottomRightU, SizeRatio, percent4xMaxPrintWidth);
                        newTopLeftU = points.topLeft;
                        newTopRightU = points.topRight;
                        newBottomLeftU = points.bottomLeft;
                        newBottomRightU = points.bottomRight;
                        double newOffsetX = points.offsetX;
                        double newOffsetY = points.offsetY;

                        // The adjusted top corners share a Y, so as a straight-line distance this
                        // is the newWidth from AdjustPoints. Likewise, newStructureH is its
                        // newHeight.
                        MOTSelectionBorder.Width = GetDistance(newTopLeftU, newTopRightU);
                        double newStructureH = GetDistance(newTopLeftU, newBottomLeftU);
                        MOTSelectionBorder.Height = MOTSelectionBorder.Width * SizeRatio;
                        // Larger height minus smaller, halved: this is half the absolute gap
                        // between the padded structure height and the ratio-derived border height,
                        // used here as the vertical shift.
                        newOffsetY = ((newStructureH > MOTSelectionBorder.Height ?
                             newStructureH : MOTSelectionBorder.Height)
                             - (newStructureH > MOTSelectionBorder.Height ?
                             MOTSelectionBorder.Height : newStructureH)) / 2;

                        // Move the selection rectangle
                        MOTSelectionBorder.Margin = new Thickness(BorderLeft + xMovement - newOffsetX, BorderTop + yMovement - newOffsetY, 0, 0);

                        SelectionBorder.UpdateLayout();
                        Console.WriteLine($"WxH: {Math.Round(MOTSelectionBorder.Width, 0)}x{Math.Round(MOTSelectionBorder.Height, 0)} Margin: {MOTSelectionBorder.Margin.ToString()}");
                    }
                    else
                    {
                        // Adjust points
                        var points = AdjustPoints(newTopLeftS, newTopRightS, newBottomLeftS, newBottomRightS, SizeRatio, percent4xMaxPrintWidth);
                        // The unpadded corners are kept because XMin and YMin below need the size
                        // from before AdjustPoints grew it.
                        Point topLeftS = newTopLeftS;
                        Point topRightS = newTopRightS;
                        Point bottomLeftS = newBottomLeftS;
                        Point bottomRightS = newBottomRightS;
                        newTopLeftS = points.topLeft;
                        newTopRightS = points.topRight;
                        newBottomLeftS = points.bottomLeft;
                        newBottomRightS = points.bottomRight;
                        double newOffsetX = points.offsetX;
                        double newOffsetY = points.offsetY;

                        // Set width and height based on the ratio

                        MOTSelectionBorder.Width = GetDistance(newTopLeftS, newTopRightS);
                        double newStructureH = GetDistance(newTopLeftS, newBottomLeftS);
                        MOTSelectionBorder.Height = MOTSelectionBorder.Width * SizeRatio;

                        // This is the same half-gap as in the zoom-to-underlay branch, kept
                        // separately so newOffsetY still holds the AdjustPoints value.
                        double newOffsetWidth = ((newStructureH > MOTSelectionBorder.Height ?
                              newStructureH : MOTSelectionBorder.Height)
                              - (newStructureH > MOTSelectionBorder.Height ?
                              MOTSelectionBorder.Height : newStructureH)) / 2;

                        double XMin = Math.Abs(topRightS.X - topLeftS.X);
                        double YMin = Math.Abs(bottomLeftS.Y - topLeftS.Y);

                        // With the distances noted above, newStructureH exceeds Height by 100 -
                        // 100 * SizeRatio whatever the content width. This branch therefore runs
                        // exactly when SizeRatio is below 1, that is, when the paper is wider than
                        // tall.
                        if (newStructureH > MOTSelectionBorder.Height)
                        {
                            // Content taller than the padded height keeps its own height with no
                            // vertical shift, and the width follows from InvertRatio.
                            if (YMin > newStructureH)
                            {
                                newOffsetY = 0;
                                MOTSelectionBorder.Width = YMin * InvertRatio;
                                MOTSelectionBorder.Height = YMin;
                            }
                            else
                            {
                                // X is greater
                                MOTSelectionBorder.Width = newStructureH * InvertRatio;
                                MOTSelectionBorder.Height = newStructureH;
                            }

                            // Traced with 1000 x 400 content and SizeRatio 0.5: 600 > 550 and YMin
                            // 400 is not above 600, so the border is 1200 x 600. XMin 1000 gives
                            // newOffsetX (1200 - 1000) / 2 = 100, and the kept newOffsetY is 100,
                            // centring the content with 100 on each side.
                            if (XMin < MOTSelectionBorder.Width)
                                newOffsetX = (MOTSelectionBorder.Width - XMin) / 2;
                            // The margin is anchored on the unrotated equipment extremes, not on
                            // the rotated corners used for sizing.
                            MOTSelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                        }
                        else
                        {
                            // When SizeRatio is 1 or more, the border keeps Width * SizeRatio as
                            // its height, and the vertical shift is the AdjustPoints offsetY less
                            // the half-gap.
                            newOffsetY = newOffsetY - newOffsetWidth;
                            if (XMin < MOTSelectionBorder.Width)
                                newOffsetX = (MOTSelectionBorder.Width - XMin) / 2;
                            MOTSelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                        }

                        SelectionBorder.UpdateLayout();
                        Console.WriteLine($"WxH: {Math.Round(MOTSelectionBorder.Width, 0)}x{Math.Round(MOTSelectionBorder.Height, 0)} Margin: {MOTSelectionBorder.Margin.ToString()}");
                    }

                    break;

                case "SB":

                    // This is the same fitting as the MOT zoom-to-underlay branch, applied to
                    // SelectionBorder.
                    if (this.ZoomToUnderlay && SelectedImage.Source != null)
                    {
                        // use the image position
                        var points = AdjustPoints(newTopLeftU, newTopRightU, newBottomLeftU, newBottomRightU, SizeRatio, percent4xMaxPrintWidth);
                        newTopLeftU = points.topLeft;
                        newTopRightU = points.topRight;
                        newBottomLeftU = points.bottomLeft;
                        newBottomRightU = points.bottomRight;
                        double newOffsetX = points.offsetX;
                        double newOffsetY = points.offsetY;

                        SelectionBorder.Width = GetDistance(newTopLeftU, newTopRightU);
                        double newStructureH = GetDistance(newTopLeftU, newBottomLeftU);
                        SelectionBorder.Height = SelectionBorder.Width * SizeRatio;
                        newOffsetY = ((newStructureH > SelectionBorder.Height ?
                             newStructureH : SelectionBorder.Height)
                             - (newStructureH > SelectionBorder.Height ?
                             SelectionBorder.Height : newStructureH)) / 2;

                        // Move the selection rectangle
                        SelectionBorder.Margin = new Thickness(BorderLeft + xMovement - newOffsetX, BorderTop + yMovement - newOffsetY, 0, 0);

                        SelectionBorder.UpdateLayout();
                        Console.WriteLine($"WxH: {Math.Round(SelectionBorder.Width, 0)}x{Math.Round(SelectionBorder.Height, 0)} Margin: {SelectionBorder.Margin.ToString()}");

                    }
                    else
                    {
                        // Adjust points
                        var points = AdjustPoints(newTopLeftS, newTopRightS, newBottomLeftS, newBottomRightS, SizeRatio, percent4xMaxPrintWidth);
                        Point topLeftS = newTopLeftS;
                        Point topRightS = newTopRightS;
                        Point bottomLeftS = newBottomLeftS;
                        Point bottomRightS = newBottomRightS;
                        newTopLeftS = points.topLeft;
                        newTopRightS = points.topRight;
                        newBottomLeftS = points.bottomLeft;
                        newBottomRightS = points.bottomRight;
                        double newOffsetX = points.offsetX;
                        double newOffsetY = points.offsetY;

                        // Check if we will exceed the print area:
                        double tmp = GetDistance(newTopLeftS, newTopRightS);
                        // Only a padded width within MAXPrintAreaWidth is fitted and zoomed. A
                        // wider one leaves SelectionBorder unchanged and shows the message
                        // instead.
                        if (tmp <= MAXPrintAreaWidth)
                        {
                            // Set width and height based on the ratio
                            SelectionBorder.Width = tmp;
                            double tmp2 = GetDistance(newTopLeftS, newBottomLeftS);
                            SelectionBorder.Height = SelectionBorder.Width * SizeRatio;
                            // This is the same half-gap between padded content height and ratio
                            // height as in the MOT branch.
                            double newOffsetWidth = ((tmp2 > SelectionBorder.Height ?
                                 tmp2 : SelectionBorder.Height)
                                 - (tmp2 > SelectionBorder.Height ?
                                 SelectionBorder.Height : tmp2)) / 2;

                            double XMin = Math.Abs(topRightS.X - topLeftS.X);

                            // As in MOT, this is true exactly when SizeRatio is below 1.
                            if (tmp2 > SelectionBorder.Height)
                            {
                                // Letter keeps the width-derived border and only shifts the margin
                                // up by half the gap. With 1000 x 400 content and a SizeRatio of
                                // 0.5, the border stays 1100 x 550 and the margin is
                                // (LeftEquipment - 50, TopEquipment - 75). The selectionBox test
                                // always holds inside the SB case.
                                if (paperSize.ToUpper() == "LETTER" && selectionBox == "SB")
                                {
                                    newOffsetX = points.offsetX;
                                    newOffsetY = points.offsetY;
                                    newOffsetY -= newOffsetWidth;
                                    SelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                                }
                                else
                                {
                                    // Other papers grow the border to the padded content height,
                                    // for example 600 tall and 600 * InvertRatio wide, and
                                    // re-centre horizontally on the unpadded width.
                                    SelectionBorder.Width = tmp2 * InvertRatio;
                                    SelectionBorder.Height = tmp2;
                                    if (XMin < SelectionBorder.Width)
                                        newOffsetX = (SelectionBorder.Width - XMin) / 2;
                                    SelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                                }
                            }
                            else
                            {
                                newOffsetY -= newOffsetWidth;
                                if (XMin < SelectionBorder.Width)
                                    newOffsetX = (SelectionBorder.Width - XMin) / 2;
                                SelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                            }

                            // Whichever branch ran, the margin is written once more from the final
                            // offsets before layout and logging.
                            SelectionBorder.Margin = new Thickness(LeftEquipment - newOffsetX, TopEquipment - newOffsetY, 0, 0);
                            SelectionBorder.UpdateLayout();
                            Console.WriteLine($"WxH: {Math.Round(SelectionBorder.Width, 0)}x{Math.Round(SelectionBorder.Height, 0)} Margin: {SelectionBorder.Margin.ToString()}");

                            // Zoom out to fit the rectangle
                            Zoom(MinZoomFactor);

                            // fit to bounding box
                            (Point topLeftSitePlan, Point topRightSitePlan, Point bottomLeftSitePlan, Point bottomRightSitePlan) = ZoomToExtents(ZoomToUnderlay);

                            newTopLeftS = topLeftSitePlan;
                            newTopRightS = topRightSitePlan;
                            newBottomLeftS = bottomLeftSitePlan;
                            newBottomRightS = bottomRightSitePlan;

                        }
                        else
                        {
                            // Otherwise show error
                            MessageBox.Show("Cannot Auto-Resize Print Area because the equipment is placed too far apart.", "Auto-Resize Failed", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                    }
                    break;
            }

            #endregion Draw Rectangles on Canvas + adjust
        }
        /// <summary>
        /// Grows a box about its centre: height is first scaled by aspectRatio, then offset is
        /// added to both dimensions. For example, a 200 x 100 box with aspectRatio 0.5 and offset
        /// 10 becomes 210 x 60 around the same centre. Width is read from the top edge and height
        /// from the left edge, so the corners are taken as an axis-aligned box.
        /// </summary>
        private (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight) AdjustPoints1(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            // Calculate original width and height
            double width = Math.Abs(topRight.X - topLeft.X);
            double height = Math.Abs(bottomLeft.Y - topLeft.Y);

            // Calculate center
            double centerX = (topLeft.X + topRight.X) / 2;
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            // Adjust width and height by offset
            double newWidth = width;
            double newHeight = height;

            // Adjust based on aspect ratio
            newHeight = height * aspectRatio;

            newWidth += offset;
            newHeight += offset;

            // Calculate new points
            Point newTopLeft = new Point(centerX - newWidth / 2, centerY - newHeight / 2);
            Point newTopRight = new Point(centerX + newWidth / 2, centerY - newHeight / 2);
            Point newBottomLeft = new Point(centerX - newWidth / 2, centerY + newHeight / 2);
            Point newBottomRight = new Point(centerX + newWidth / 2, centerY + newHeight / 2);

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight);
        }

        /// <summary>
        /// Adds offset to the width and offset * aspectRatio to the height, keeping the centre. For
        /// example, 200 x 100 with aspectRatio 0.5 and offset 100 becomes 300 x 150, so only the
        /// added amounts, not the result, follow aspectRatio.
        /// </summary>
        public (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight) AdjustPoints2(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            // Calculate the original width and height
            double width = Math.Abs(topRight.X - topLeft.X);
            double height = Math.Abs(bottomLeft.Y - topLeft.Y);

            // Calculate the center point
            double centerX = (topLeft.X + topRight.X) / 2;
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            // Extend width and height by the offset
            double newWidth = width + offset;
            double newHeight = height + (offset * aspectRatio);

            // Calculate the new points based on the new width, height, and center point
            Point newTopLeft = new Point(centerX - newWidth / 2, centerY - newHeight / 2);
            Point newTopRight = new Point(centerX + newWidth / 2, centerY - newHeight / 2);
            Point newBottomLeft = new Point(centerX - newWidth / 2, centerY + newHeight / 2);
            Point newBottomRight = new Point(centerX + newWidth / 2, centerY + newHeight / 2);

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight);
        }

        /// <summary>
        /// Builds a box centred where the input box is. Its width is the input width plus offset,
        /// and its height is the input width times aspectRatio plus offset, so the input height
        /// affects only the centre and the returned offsets. The offsets are how far the new box
        /// extends past the old one on each side; for example, 1000 x 400 with aspectRatio 0.5 and
        /// offset 100 gives 1100 x 600, offsetX 50 and offsetY 100. Content taller than width *
        /// aspectRatio + offset yields a negative offsetY.
        /// </summary>
        public (Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double offsetX, double offsetY) AdjustPoints(Point topLeft, Point topRight, Point bottomLeft, Point bottomRight, double aspectRatio, double offset)
        {
            // Calculate the original width and height
            double width = Math.Abs(topRight.X - topLeft.X);
            double height = Math.Abs(bottomLeft.Y - topLeft.Y);

            // Calculate the center point
            double centerX = (topLeft.X + topRight.X) / 2;
            // The centre X comes from the top edge and the centre Y from the left edge, so rotated
            // corners are reduced to those two edges.
            double centerY = (topLeft.Y + bottomLeft.Y) / 2;

            // Extend width and height by the offset
            double newWidth = width + offset;
            double newHeight = (width * aspectRatio) + offset;

            // Calculate the new points based on the new width, height, and center point
            Point newTopLeft = new Point(centerX - newWidth / 2, centerY - newHeight / 2);
            Point newTopRight = new Point(centerX + newWidth / 2, centerY - newHeight / 2);
            Point newBottomLeft = new Point(centerX - newWidth / 2, centerY + newHeight / 2);
            Point newBottomRight = new Point(centerX + newWidth / 2, centerY + newHeight / 2);

            double newOffsetX = (newWidth - width) / 2;
            double newOffsetY = (newHeight - height) / 2;

            return (newTopLeft, newTopRight, newBottomLeft, newBottomRight, newOffsetX, newOffsetY);
        }

        /// <summary>
        /// Alternative fit: keeps the target border's current width-to-height ratio and sizes it
        /// around GetImageBounds(false) plus a 20 pad. It then sets the margin from how far the
        /// content centre lies from 5000 on each axis, removes "TEMP" rectangles and zooms to the
        /// matching print area.
        /// </summary>
        private void AutoResizePrintArea1(string selectionBox)
        {
            // Any selectionBox other than MOT or SB leaves this new Border as the target, so the
            // sizing below touches no control on the window and no zoom follows.
            Border TargetBorder = new Border();
            // we have selected an item in the listBox, but we want
            // a selectionBox to conform to the total available print area
            switch (selectionBox)
            {
                case "MOT":
                    TargetBorder = MOTSelectionBorder;
                    break;
                case "SB":
                    TargetBorder = SelectionBorder;
                    break;
            }

            bool useFitting = false;
            bool drawEquipmentRect = false;
            // border_ratio is width over height, the inverse of SizeRatio in AutoResizePrintArea.
            // It comes from the border's current size, so the border needs a non-zero size for its
            // proportions to carry over.
            double border_ratio = TargetBorder.Width / TargetBorder.Height;
            Rect imageRect = GetImageBounds(false);
            Rect adjustedRect = new Rect(imageRect.TopLeft.X, imageRect.TopLeft.Y, imageRect.Width + 1, imageRect.Height + 1); // for some reason the width/2 = 5, but 5 + 1 =6 (converted down to 5 at the end), however a gap still exists. So we add rect.width+1
            // This is a red, 40% opaque closed outline of the enlarged rectangle, tagged "TEMP"
            // and excluded from hit testing; the fifth point repeats the first to close it.
            Polygon linearRect = new Polygon();
            linearRect.Stroke = Brushes.Red;
            linearRect.Opacity = 0.4;
            linearRect.StrokeThickness = 1;
            linearRect.StrokeStartLineCap = CurrentPenLineCap;
            linearRect.StrokeEndLineCap = CurrentPenLineCap;
            linearRect.Fill = Brushes.Transparent;
            PointCollection pc = new PointCollection();
            Point pointUpperLeft = new Point(imageRect.TopLeft.X, imageRect.TopLeft.Y);
            Point pointUpperRight = new Point(imageRect.TopLeft.X + imageRect.Width + 1, imageRect.TopLeft.Y);
            Point pointLowerRight = new Point(imageRect.TopLeft.X + imageRect.Width + 1, imageRect.TopLeft.Y + imageRect.Height + 1);
            Point pointLowerLeft = new Point(imageRect.TopLeft.X, imageRect.TopLeft.Y + imageRect.Height + 1);
            linearRect.Points = new PointCollection()
            {
                pointUpperLeft, // upper left
                pointUpperRight, // upper right
                pointLowerRight, // lower right
                pointLowerLeft, // lower left
                pointUpperLeft // completes the polyline
            };
            linearRect.IsHitTestVisible = false;
            linearRect.Tag = "TEMP";

            // simplified to not deal with MAXWidth
            double pad = 20;
            // Square and portrait content fit the border by height: Height is the content height
            // plus 20, and Width follows from border_ratio.
            if (adjustedRect.Width == adjustedRect.Height)
            {
                // Square bounding box
                TargetBorder.Height = adjustedRect.Height + pad;
                TargetBorder.Width = TargetBorder.Height * border_ratio;
            }
            else if (adjustedRect.Width < adjustedRect.Height)
            {
                // Tall Bounding Box (portrait)
                TargetBorder.Height = adjustedRect.Height + pad;
                TargetBorder.Width = TargetBorder.Height * border_ratio;
            }
            else if (adjustedRect.Height < adjustedRect.Width)
            {
                // Wide Bounding Box (landscape)
                double target_ratio = adjustedRect.Width / adjustedRect.Height;
                // Landscape content compares proportions: a border relatively wider than the
                // content is fitted by height, and a narrower or equal one by width. For example,
                // a 1100 x 850 border (ratio about 1.294) around 1000 x 500 content (ratio 2)
                // takes Width 1020 and Height 1020 / 1.294, about 788.
                if (border_ratio == target_ratio)
                {
                    TargetBorder.Width = adjustedRect.Width + pad;
                    TargetBorder.Height = TargetBorder.Width / border_ratio;
                }
                else if (border_ratio > target_ratio)
                {
                    TargetBorder.Height = adjustedRect.Height + pad;
                    TargetBorder.Width = TargetBorder.Height * border_ratio;
                }
                else if (border_ratio < target_ratio)
                {
                    TargetBorder.Width = adjustedRect.Width + pad;
                    TargetBorder.Height = TargetBorder.Width / border_ratio;
                }
            }

            // This is the centre of the enlarged rectangle, rounded to whole units; the margin
            // step runs only when it is off (5000, 5000).
            Point structureCenter = new Point(Math.Round(adjustedRect.TopLeft.X + (adjustedRect.Width / 2)), Math.Round(adjustedRect.TopLeft.Y + (adjustedRect.Height / 2)));
            if (structureCenter.X != 5000 || structureCenter.Y != 5000)
            {
                // Make sure that the margin calculations for present print area and autoresize are in sync
                // When preparing the print area, we do the following:
                // 1. Set the margins of the textbox/canvas to adhere to the minimum width and height margins
                double printX = 0;
                // Both branches yield the negative distance from 5000 on that axis, so a centre X
                // of 4800 or 5200 gives printX -200, and an axis exactly at 5000 gives 0.
                if (structureCenter.X < 5000) printX = (structureCenter.X) - 5000;
                if (structureCenter.X > 5000) printX = 5000 - structureCenter.X;

                double printY = 0;
                if (structureCenter.Y < 5000) printY = (structureCenter.Y) - 5000;
                if (structureCenter.Y > 5000) printY = 5000 - structureCenter.Y;

                double moveExtra = 0;
                double moveUp = -50;

                // Rounding happens only on this path, so content centred exactly on (5000, 5000)
                // leaves fractional sizes and the old margin in place.
                TargetBorder.Width = Math.Round(TargetBorder.Width, 0);
                TargetBorder.Height = Math.Round(TargetBorder.Height, 0);

                // The horizontal offset is doubled and the vertical one is raised by 50. For
                // example, a centre of (4800, 5300) gives printX -200, printY -300 and a margin of
                // (-400, -350).
                TargetBorder.Margin = new Thickness((printX * 2) + moveExtra, printY + moveUp, 0, 0);
            }

            // if you actually want to see the interior rectangle that was calculated and the bounds
            drawEquipmentRect = false;
            if (drawEquipmentRect)
            {
                // remove the previous remnents of the rectangle
                List<UIElement> rectanglesToRemove = new List<UIElement>();
                // Matches are collected first and removed in a second loop, because removing from
                // SitePlan2D.Children while enumerating it would throw.
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Rectangle && (child as Rectangle).Tag.ToString() == "TEMP")
                        rectanglesToRemove.Add(child as Rectangle);
                }
                foreach (var element in rectanglesToRemove)
                    SitePlan2D.Children.Remove(element);

                bool drawMinRectangle = false;
                if (drawMinRectangle)
                {
                    Rectangle rectMinimum = new Rectangle()
                    {
                        Height = 2,
                        Width = 2,
                        Stroke = Brushes.Red,
                        StrokeThickness = 1,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        Margin = new Thickness((structureCenter.X), (structureCenter.Y), 0, 0),
                        ToolTip = $"Structure(s)\nX = {structureCenter.X.ToString()}, Y = {structureCenter.Y.ToString()}",
                        Tag = "TEMP"
                    };
                    SitePlan2D.Children.Add(rectMinimum);
                }
                bool drawBorderUsageRect = false;
                if (drawBorderUsageRect)
                {
                    Rectangle rectUsage = new Rectangle()
                    {
                        Height = 3,
                        Width = 3,
                        Stroke = Brushes.DeepSkyBlue,
                        StrokeThickness = 1,
                        VerticalAlignment = System.Windows.VerticalAlignment.Top,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                        Margin = new Thickness(5000 + TargetBorder.Margin.Left, 5000 + TargetBorder.Margin.Top, 0, 0),
                        ToolTip = $"Printer Area\nX = {5000.ToString() + TargetBorder.Margin.Left.ToString()}, Y = {5000.ToString() + TargetBorder.Margin.Top.ToString()}",
                        Tag = "TEMP"
                    };
                    SitePlan2D.Children.Add(rectUsage);
                }

                Rectangle rect = new Rectangle()
                {
                    Height = adjustedRect.Height,
                    Width = adjustedRect.Width,
                    Stroke = Brushes.DeepSkyBlue,
                    StrokeThickness = 1,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    Margin = new Thickness(adjustedRect.TopLeft.X, adjustedRect.TopLeft.Y, 0, 0),
                    Tag = "TEMP"
                };
                SitePlan2D.Children.Add(rect);

            }
            else
            {
                // remove the previous remnents of the rectangle
                List<UIElement> rectanglesToRemove = new List<UIElement>();
                // This is the same two-pass removal of TEMP-tagged Rectangle children as above.
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Rectangle && (child as Rectangle).Tag.ToString() == "TEMP")
                        rectanglesToRemove.Add(child as Rectangle);
                }
                foreach (var rect in rectanglesToRemove)
                    SitePlan2D.Children.Remove(rect);
            }

            // SB and MOT each zoom to their own named print area; any other value ends without
            // zooming.
            if (selectionBox == "SB")
                // Zoom the view to the new areas
                ZoomTo("PrintArea");
            else if (selectionBox == "MOT")
                ZoomTo("MOTPrintArea");
        }
    }
}
