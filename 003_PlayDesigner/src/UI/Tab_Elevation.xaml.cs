/*
 * Sizes and annotates the elevation images of a 3D design. Page-size ratios set the grid and
 * border dimensions, and measured model extents drive automatic dimension lines and a ground-plane
 * band over the single-image view. CalculatePageSize lays out every border and grid row and
 * column, re-applies stored margin offsets to each image through UpdateImageOffset, then equalizes
 * the image heights. AutoDimensionImage reads the selected design tab's model size and derives a
 * model-units-per-pixel factor from the single image's rendered height. It then places dimension
 * items on SingleImageGrid and redraws the ground plane through DrawGroundPlane, both using the
 * ground offset taken from the viewport's ExtentsModelsCorrection. RemoveDimsFromGrid clears what
 * they add.
 */
using HelixToolkit.Wpf;
using Newtonsoft.Json.Linq;
using PlayDesigner.Data_Structures;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using MathHelper;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// </summary>
    public partial class ElevationTab {

        #region Event Handlers

        #region Measureent Calcs
        /// <summary>
        /// Rounds the distance to whole inches, then splits it into feet and leftover inches, so
        /// for non-negative input the inch part is 0 to 11. For example, 30.4 rounds to 30 and
        /// prints as 2'-6" with a trailing space, and 143.6 rounds to 144 and prints as 12'-0".
        /// </summary>
        string GetArchMeasurementFromXYDistance(double XYDistance) {

            double XYCount = Math.Round(XYDistance, 0);
            double MajorCount = Math.Truncate(XYCount / 12);
            double MinorCount = Math.Round(XYCount - (MajorCount * 12), 0);
            return MajorCount.ToString() + @"'-" + MinorCount.ToString() + @"""" + @" ";
        }

        /// <summary>
        /// Feeds the scaled on-screen distance between two points into the metric formatter at
        /// three decimal places. For example, points 100 pixels apart with scalefactor 0.3 give 30
        /// inches, printed as 0.762m.
        /// </summary>
        string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, double scalefactor) {
            double XYDistance = GetDistance(Pt1, Pt2, scalefactor);
            return GetMetricMeasurementFromXYDistance(XYDistance, 3);
        }

        /// <summary>
        /// Whole feet and leftover inches are both converted: 30 inches gives 2 feet 6 inches,
        /// 30 × 0.0254 = 0.762, which prints as "0.76m" at two decimal places.
        /// </summary>
        string GetMetricMeasurementFromXYDistance(double XYDistance, int decimalplaces) {
            // Rounding to whole inches happens first, so the metric output can only change in
            // steps of 0.0254 m, however many decimal places are asked for.
            double XYCount = Math.Round(XYDistance, 0);
            double MajorCount = Math.Truncate(XYCount / 12);
            double MinorCount = Math.Round(XYCount - (MajorCount * 12), 0);
            return Math.Round((((MajorCount * 12) + MinorCount) * 0.0254), decimalplaces).ToString() + @"m";
        }

        /// <summary>
        /// Plain Euclidean distance in pixel space, multiplied by scalefactor to turn pixels into
        /// model units. For example, (0,0) to (3,4) with scalefactor 2 gives 10.
        /// </summary>
        double GetDistance(Point Pt1, Point Pt2, double scalefactor) {
            return Math.Sqrt(((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X)) + ((Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)))*scalefactor;
        }
        #endregion

        #region Bitmap Width
        /// <summary>
        /// Measures text with GDI+ on a throwaway 1×1 bitmap, because a Graphics object needs a
        /// surface to draw on. The font size is first made a whole point size by Convert.ToInt32,
        /// which rounds halves to even, so 4.5 becomes 4.
        /// </summary>
        public static SizeF GetStringLengthInPixels(string text, string font, double fontSize) {
            var size = new SizeF();
            using (var g = Graphics.FromImage(new Bitmap(1,1))) {
                size = g.MeasureString(text, new Font(font, (float)Convert.ToInt32(fontSize), System.Drawing.FontStyle.Regular, GraphicsUnit.Point));
                // Small sizes get extra width: 4 pt adds 4, 5 pt adds 3 and 6 pt adds 2. These
                // tests compare the original double, so a size such as 4.4 is measured at 4 points
                // but gets no padding.
                if (fontSize == 4) size.Width = size.Width + 4f;
                if (fontSize == 5) size.Width = size.Width + 3f;
                if (fontSize == 6) size.Width = size.Width + 2f;
            }
            return size;
        }

        #endregion

        /// <summary>
        /// Returns degrees in the range above -180 up to 180, counterclockwise positive, with Y
        /// negated because screen Y grows downward. For example, start (0,0) and end (10,-10) give
        /// atan2(10,10) = 45°, a line pointing up and to the right.
        /// </summary>
        public static double Angle(Point start, Point end)
        {
            return Math.Atan2(start.Y - end.Y, end.X - start.X) * 180 / Math.PI;
        }

        /// <summary>
        /// Maps the viewport's model extents to width = X, length = Z and height = Y, each rounded
        /// to a whole number. Any exception is written to the console and all three outputs become
        /// 0, so callers see a zero-size model instead of an exception.
        /// </summary>
        public static void GetModelDimensions(DesignTab dt, out double W, out double L, out double H) {
            try {
                var sizeinfo = dt.ViewPort3d.ExtentsModels.Size;

                double newH = sizeinfo.Y;

                W = Math.Round(sizeinfo.X, 0);
                L = Math.Round(sizeinfo.Z, 0);
                H = Math.Round(newH, 0);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                W = 0;
                L = 0;
                H = 0;
            }
        }

        /// <summary>
        /// Projects the 3D bounds of the given components onto the X–Z plane, with X as the
        /// horizontal and Z as the vertical of the 2D rectangle. For example, location X 2 and Z 5
        /// with SizeX 10 and SizeZ 4 give a rectangle from (2,5) to (12,9).
        /// </summary>
        private Rect GetExtentsRect(DesignTab dt, List<Guid> components) {
            var extents3D = dt._quavivanViewport3D.ExtentsOfComponents(components);
            Point pt1 = new Point(extents3D.Location.X, extents3D.Location.Z);
            Point pt2 = new Point(pt1.X + extents3D.SizeX, pt1.Y + extents3D.SizeZ);
            return new Rect(pt1, pt2);
        }

        #endregion

        #region MainUI Methods
        /// <summary>
        /// Takes the taller of the front and back images and the taller of the left and right
        /// images, then sets all four to the smaller of those two heights. For example, 200/180 and
        /// 150/160 give 200 and 160, so every image becomes 160 high. ActualHeight is the size from
        /// the last layout pass, so nothing changes until both pairs have been laid out with a
        /// nonzero height.
        /// </summary>
        void FactorImagesSizes() {
            var TopHt = FrontImage.ActualHeight;
            var BottomHt = BackImage.ActualHeight;
            var LeftHt = LeftImage.ActualHeight;
            var RightHt = RightImage.ActualHeight;

            var ht1 = Math.Max(TopHt, BottomHt);
            var ht2 = Math.Max(LeftHt, RightHt);

            if (ht1 > 0 && ht2 > 0) {
                if (ht1 < ht2) {
                    FrontImage.Height = ht1;
                    BackImage.Height = ht1;
                    LeftImage.Height = ht1;
                    RightImage.Height = ht1;
                }
                else {
                    FrontImage.Height = ht2;
                    BackImage.Height = ht2;
                    LeftImage.Height = ht2;
                    RightImage.Height = ht2;
                }
            }
        }

        void CalculatePageSize(string pageSize) {

            double heightAdj = 0;

            // Ratio of the paper's short side to its long side, used as height per width. The
            // match ignores case, and any other name leaves the ratio at 0.
            switch (pageSize.ToUpper()) {
                case "LETTER":
                    heightAdj = 8.5 / 11;
                    break;
                case "LEGAL":
                    heightAdj = 8.5 / 14;
                    break;
                case "LEDGER":
                    heightAdj = 11.0 / 17.0;
                    break;
                case "ARCH D":
                    heightAdj = 24.0 / 36.0;
                    break;
            }

            // Worked through for LETTER: height = round(776 × 8.5 / 11) = 600, and single borders
            // are 766 × 590, with 5 px trimmed on each side. Quad cells are 766/2 − 5 = 378 wide
            // and 590/2 − 5 = 290 high. The right column and bottom row use the same formulas, so
            // they also come out at 378 and 290.
            double WHOLEIMAGEWIDTH = 776;
            double WHOLEIMAGEHEIGHT = Math.Round(Convert.ToDouble(WHOLEIMAGEWIDTH) * heightAdj, 0);

            double SINGLEIMAGEBORDERWIDTH = WHOLEIMAGEWIDTH - 10;
            double SINGLEIMAGEBORDERHEIGHT = WHOLEIMAGEHEIGHT - 10;
            double SINGLEIMAGEMARGIN = 5;

            double QUADIMAGEBORDERWIDTH = (WHOLEIMAGEWIDTH - 10) / 2 - SINGLEIMAGEMARGIN;
            double QUADLEFTIMAGEMARGIN = SINGLEIMAGEMARGIN;
            double QUADRIGHTIMAGEMARGIN = (((WHOLEIMAGEWIDTH - 10) / 2) - SINGLEIMAGEMARGIN);

            double QUADIMAGEBORDERHEIGHT = (WHOLEIMAGEHEIGHT - 10) / 2 - SINGLEIMAGEMARGIN;
            double QUADTOPIMAGEMARGIN = SINGLEIMAGEMARGIN;
            double QUADBOTTOMIMAGEMARGIN = (((WHOLEIMAGEHEIGHT - 10) / 2) - SINGLEIMAGEMARGIN);

            // From here on only element sizes are written. Dual-vertical cells take the quad width
            // and the full height, and dual-horizontal cells take the full width and the quad
            // height.
            MainGridCol1.Width = new GridLength(WHOLEIMAGEWIDTH);
            WhiteBackgroundGrid.Width = WHOLEIMAGEWIDTH;
            WhiteBackgroundGrid.Height = WHOLEIMAGEHEIGHT;

            SingleImageBorder.Width = SINGLEIMAGEBORDERWIDTH;
            SingleImageBorder.Height = SINGLEIMAGEBORDERHEIGHT;

            QuadImageBorders.Width = SINGLEIMAGEBORDERWIDTH;
            QuadImageBorders.Height = SINGLEIMAGEBORDERHEIGHT;

            FrontImageBorder.Width = QUADIMAGEBORDERWIDTH;
            FrontImageBorder.Height = QUADIMAGEBORDERHEIGHT;

            BackImageBorder.Width = QUADIMAGEBORDERWIDTH;
            BackImageBorder.Height = QUADIMAGEBORDERHEIGHT;

            LeftImageBorder.Width = QUADIMAGEBORDERWIDTH;
            LeftImageBorder.Height = QUADIMAGEBORDERHEIGHT;

            RightImageBorder.Width = QUADIMAGEBORDERWIDTH;
            RightImageBorder.Height = QUADIMAGEBORDERHEIGHT;

            DualImageBordersV.Width = SINGLEIMAGEBORDERWIDTH;
            DualImageBordersV.Height = SINGLEIMAGEBORDERHEIGHT;

            DIBV_ImageBorderLeft.Width = QUADIMAGEBORDERWIDTH;
            DIBV_ImageBorderLeft.Height = SINGLEIMAGEBORDERHEIGHT;

            DIBV_ImageBorderRight.Width = QUADIMAGEBORDERWIDTH;
            DIBV_ImageBorderRight.Height = SINGLEIMAGEBORDERHEIGHT;

            DualImageBordersH.Width = SINGLEIMAGEBORDERWIDTH;
            DualImageBordersH.Height = SINGLEIMAGEBORDERHEIGHT;

            DIBH_ImageBorderTop.Width = SINGLEIMAGEBORDERWIDTH;
            DIBH_ImageBorderTop.Height = QUADIMAGEBORDERHEIGHT;

            DIBH_ImageBorderBottom.Width = SINGLEIMAGEBORDERWIDTH;
            DIBH_ImageBorderBottom.Height = QUADIMAGEBORDERHEIGHT;

            QuadCol0.Width = new GridLength(QUADIMAGEBORDERWIDTH);
            QuadCol1.Width = new GridLength(QUADLEFTIMAGEMARGIN);
            QuadCol2.Width = new GridLength(QUADRIGHTIMAGEMARGIN);

            QuadRow0.Height = new GridLength(QUADIMAGEBORDERHEIGHT);
            QuadRow1.Height = new GridLength(QUADTOPIMAGEMARGIN);
            QuadRow2.Height = new GridLength(QUADBOTTOMIMAGEMARGIN);

            DIBV_Col0.Width = new GridLength(QUADIMAGEBORDERWIDTH);
            DIBV_Col1.Width = new GridLength(QUADLEFTIMAGEMARGIN);
            DIBV_Col2.Width = new GridLength(QUADRIGHTIMAGEMARGIN);

            DIBV_Row0.Height = new GridLength(SINGLEIMAGEBORDERHEIGHT);

            DIBH_Col0.Width = new GridLength(SINGLEIMAGEBORDERWIDTH);

            DIBH_Row0.Height = new GridLength(QUADIMAGEBORDERHEIGHT);
            DIBH_Row1.Height = new GridLength(QUADTOPIMAGEMARGIN);
            DIBH_Row2.Height = new GridLength(QUADBOTTOMIMAGEMARGIN);

            // Offsets are re-applied after the borders change, and each image's stored base size
            // and margin is restored first so the offsets do not pile up across calls. Height
            // equalization runs last, on the resulting images.
            SingleImage = UpdateImageOffset(SingleImage);

            FrontImage = UpdateImageOffset(FrontImage);
            BackImage = UpdateImageOffset(BackImage);
            LeftImage = UpdateImageOffset(LeftImage);
            RightImage = UpdateImageOffset(RightImage);

            DIBV_LeftImage = UpdateImageOffset(DIBV_LeftImage);
            DIBV_RightImage = UpdateImageOffset(DIBV_RightImage);

            DIBH_TopImage = UpdateImageOffset(DIBH_TopImage);
            DIBH_BottomImage = UpdateImageOffset(DIBH_BottomImage);

            FactorImagesSizes();
        }

        /// <summary>
        /// Empties DimListView first, then removes every SketchCanvasItem child of the grid. The
        /// matches are copied to a list before removal, so the loop does not enumerate the
        /// collection it is changing.
        /// </summary>
        bool RemoveDimsFromGrid(Grid TargetGrid, bool removeLines) {
            DimListView.Items.Clear();
            bool DimsWereDeleted = false;

            //First, remove the dims from the image
            var dims = TargetGrid.Children.Cast<object>().Where(sci => sci is SketchCanvasItem).Select(sci => sci as SketchCanvasItem);
            var DimGroup = dims.ToList();
            if (DimGroup.Count > 0 ) DimsWereDeleted = true;
            foreach (var sketchCanvasItem in DimGroup) {
                TargetGrid.Children.Remove(sketchCanvasItem);
            }

            // With removeLines, every Line child goes too, including the ground-plane lines drawn
            // by DrawGroundPlane.
            if (removeLines) {
                //then, remove the groundplane, if present
                var lines = TargetGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
                var LineGroup = lines.ToList();
                if (LineGroup.Count > 0) {
                    foreach (var line in LineGroup) {
                        TargetGrid.Children.Remove(line);
                    }
                }
            }

            // FixedScaleAmount is reset on every call, even when nothing was removed. The return
            // value reports only sketch items, never lines.
            FixedScaleAmount = 0;
            return DimsWereDeleted;
        }

        /// <summary>
        /// Only the single-image layout (ElevationsCb index 0) is dimensioned. VDim and HDim turn
        /// their dimension on when above 0. The direction RIGHT moves the vertical dimension to the
        /// right edge and TOP moves the horizontal one above the image; any other value keeps left
        /// and below. ClearDims removes earlier sketch items but keeps lines.
        /// </summary>
        void AutoDimensionImage(int VDim, int HDim, string direction, 
            Line leader1, Line leader2, double leaderlength, double scaleamount, bool ClearDims) {

            #region Single Image Dims


            if (ElevationsCb.SelectedIndex == 0) {
                // The design tab is looked up by the text of the selected DesignTabCb item, so
                // that selection must be set before this runs.
                var datasummary = GetDesignTabData(DesignTabCb.SelectedItem.ToString());
                var dt = datasummary.DesignTab;

                GetModelDimensions(dt, out var LocalWidth, out var LocalLength, out var LocalHeight);

                #region Step 1:  ClearDims
                if (ClearDims) {
                    RemoveDimsFromGrid(SingleImageGrid, false);
                }
                #endregion

                if (SingleImageBorder.Width != double.NaN && SingleImageBorder.Height != double.NaN && SingleImage.Width != double.NaN) {
                    // Model height divided by rendered pixel height gives model units per pixel.
                    // For example, a model 120 units high shown 400 px high gives 0.3, and a
                    // ground offset of 6 units then maps to 6 / 0.3 = 20 px.
                    double imagefactor = LocalHeight / SingleImage.ActualHeight;

                    double GroundCorrection = Math.Abs(dt.ViewPort3d.ExtentsModelsCorrection);

                    // The image is centred in its border, so half the leftover width and half the
                    // leftover height are its left and top margins. All six points below are in
                    // border coordinates.
                    double SIB_Left_Margin = (SingleImageBorder.Width - SingleImage.ActualWidth) / 2;
                    double SIB_Top_Margin = (SingleImageBorder.Height - SingleImage.ActualHeight) / 2;

                    Point tl_point = new Point(SIB_Left_Margin, SIB_Top_Margin);
                    Point tr_point = new Point(SIB_Left_Margin + SingleImage.ActualWidth, SIB_Top_Margin);
                    Point bl_point = new Point(SIB_Left_Margin, SIB_Top_Margin + SingleImage.ActualHeight);
                    Point br_point = new Point(SIB_Left_Margin + SingleImage.ActualWidth, SIB_Top_Margin + SingleImage.ActualHeight);

                    // The adjusted points sit on the ground line, which is the image bottom raised
                    // by the ground offset in pixels. Dimensions measured from them therefore
                    // leave out that offset.
                    Point adj_tl_point = new Point(SIB_Left_Margin, SIB_Top_Margin + SingleImage.ActualHeight - (GroundCorrection / imagefactor));
                    Point adj_tr_point = new Point(SIB_Left_Margin + SingleImage.ActualWidth, SIB_Top_Margin + SingleImage.ActualHeight - (GroundCorrection / imagefactor));

                    int Herrors, Hposition, Verrors, Vposition;

                    // Counts of existing dimensions on each side come back from GetDimsOfType.
                    // They pull the leader threshold inward below: 50 px per count for vertical
                    // dimensions and 45 px for horizontal ones.
                    GetDimsOfType(out var DimsInHLocation, out var DimsInVLocation,
                        out Herrors, out Hposition,
                        out Verrors, out Vposition);

                    bool UsingReadableDimFunctionality = true;
                    #region Vertical Dims
                    // A vertical dimension is drawn only when at least 60 px of margin lies beside
                    // the image.
                    if (VDim > 0 && SIB_Left_Margin >= 60) {
                        // The ground plane is rebuilt, not toggled, whenever dimensions are being
                        // cleared or it is not currently shown.
                        if (ClearDims || !GroundPlaneVisible) DrawGroundPlane(dt, false);

                        if (UsingReadableDimFunctionality) {
                            bool TopSelected = true;
                            bool BottomSelected = false;
                            if (direction.ToUpper() == "RIGHT") {
                                TopSelected = false;
                                BottomSelected = true;
                            }

                            // Leaders are passed only when the image fits within the control
                            // point. For example, a border of 766 with no existing vertical
                            // dimensions gives 666, so a 600 px wide image gets leaders. With a
                            // Verrors count of 2 the point drops to 566, and the dimension is
                            // drawn without them.
                            double controlpoint = (DimsInVLocation.Count == 0) ? SingleImageBorder.Width - 100 : (SingleImageBorder.Width + ((DimsInVLocation.Count) * -50)) - 100;
                            if (TopSelected) {
                                controlpoint = (DimsInVLocation.Count == 0) ? SingleImageBorder.Width - 100 : (SingleImageBorder.Width + (Verrors * -50)) - 100;
                                if (SingleImage.ActualWidth <= controlpoint) {
                                    // The left dimension spans from the ground line up to the
                                    // image top.
                                    SketchCanvasItem dim1 = DrawDimensionLine(adj_tl_point, tl_point, imagefactor, "Left", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim1);
                                }
                                else {
                                    SketchCanvasItem dim1 = DrawDimensionLine(tl_point, adj_tl_point, imagefactor, "Left", DimUnits, null, null, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim1);
                                }
                            }
                            if (BottomSelected) {
                                // The right-side dimension uses Vposition instead of Verrors for
                                // its threshold.
                                controlpoint = (DimsInVLocation.Count == 0) ? SingleImageBorder.Width - 100 : (SingleImageBorder.Width + (Vposition * -50)) - 100;
                                if (SingleImage.ActualWidth <= controlpoint) {
                                    SketchCanvasItem dim2 = DrawDimensionLine(tr_point, adj_tr_point, imagefactor, "Right", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim2);
                                }
                                else {
                                    SketchCanvasItem dim2 = DrawDimensionLine(tr_point, adj_tr_point, imagefactor, "Right", DimUnits, null, null, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim2);
                                }
                            }
                        }

                        else {
                            bool TopSelected = true;
                            bool BottomSelected = false;
                            if (direction.ToUpper() == "RIGHT") {
                                TopSelected = false;
                                BottomSelected = true;
                            }

                            if (TopSelected) {
                                // This branch measures the full image height from corner to
                                // corner, with no ground offset.
                                SketchCanvasItem dim1 = DrawDimensionLine(tl_point, bl_point, imagefactor, "Left", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                SingleImageGrid.Children.Add(dim1);

                            }
                            if (BottomSelected) {
                                SketchCanvasItem dim2 = DrawDimensionLine(tr_point, br_point, imagefactor, "Right", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                SingleImageGrid.Children.Add(dim2);
                            }
                        }
                    }
                    #endregion

                    #region Horizontal Dims

                    // Horizontal dimensions need at least 30 px of top margin.
                    if (HDim > 0 && SIB_Top_Margin >= 30) {
                        if (UsingReadableDimFunctionality) {
                            if (ClearDims || !GroundPlaneVisible) DrawGroundPlane(dt, false);

                            bool AboveSelected = false;
                            bool BelowSelected = true;
                            if (direction.ToUpper() == "TOP") {
                                AboveSelected = true;
                                BelowSelected = false;
                            }

                            double controlpoint = (DimsInHLocation.Count == 0) ? SingleImageBorder.Height - 100 : (SingleImageBorder.Height + ((DimsInHLocation.Count) * -35)) - 100;
                            if (AboveSelected) {
                                // Here the threshold is compared against the image height, at 45
                                // px per existing dimension. Herrors sets it for the top dimension
                                // and Hposition for the bottom one.
                                controlpoint = (DimsInHLocation.Count == 0) ? SingleImageBorder.Height - 100 : (SingleImageBorder.Height + (Herrors * -45)) - 100;
                                if (SingleImage.ActualHeight <= controlpoint) {
                                    SketchCanvasItem dim1 = DrawDimensionLine(tl_point, tr_point, imagefactor, "Top", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim1);
                                }
                                else {
                                    SketchCanvasItem dim1 = DrawDimensionLine(tl_point, tr_point, imagefactor, "Top", DimUnits, null, null, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim1);
                                }
                            }
                            if (BelowSelected) {
                                controlpoint = (DimsInHLocation.Count == 0) ? SingleImageBorder.Height - 100 : (SingleImageBorder.Height + (Hposition * -45)) - 100;
                                if (SingleImage.ActualHeight <= controlpoint) {
                                    // The bottom dimension runs along the ground line rather than
                                    // the image bottom, so it lines up with the drawn ground
                                    // plane.
                                    SketchCanvasItem dim2 = DrawDimensionLine(adj_tl_point, adj_tr_point, imagefactor, "Bottom", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim2);
                                }
                                else {
                                    SketchCanvasItem dim2 = DrawDimensionLine(adj_tl_point, adj_tr_point, imagefactor, "Bottom", DimUnits, null, null, leaderlength, scaleamount, "AUTODIM");
                                    SingleImageGrid.Children.Add(dim2);
                                }
                            }
                        }

                        else {
                            bool AboveSelected = false;
                            bool BelowSelected = true;
                            if (direction.ToUpper() == "TOP") {
                                AboveSelected = true;
                                BelowSelected = false;
                            }

                            if (AboveSelected) {
                                SketchCanvasItem dim1 = DrawDimensionLine(tl_point, tr_point, imagefactor, "Top", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                SingleImageGrid.Children.Add(dim1);
                            }
                            if (BelowSelected) {
                                // This branch dimensions along the true bottom corners of the
                                // image.
                                SketchCanvasItem dim2 = DrawDimensionLine(bl_point, br_point, imagefactor, "Bottom", DimUnits, leader1, leader2, leaderlength, scaleamount, "AUTODIM");
                                SingleImageGrid.Children.Add(dim2);
                            }
                        }
                    }
                    #endregion
                }

            }
            #endregion
            #region QuadImages
            else if (ElevationsCb.SelectedIndex == 1) {
                // The quad, dual-vertical and dual-horizontal layouts return without touching any
                // grid.
                return;
            }

            #endregion

            #region V 4 Images
            else if (ElevationsCb.SelectedIndex == 2) {
                return;
            }
            #endregion

            #region H 4 Images
            else if (ElevationsCb.SelectedIndex == 3) {
                return;
            }
            #endregion
        }

        /// <summary>
        /// Keeps each image's base geometry in its Tag as width|height|left|top|right|bottom, so
        /// margin offsets are always added to the base and never to an already offset margin. For
        /// example, a base left margin of 10 with _MarginOffset_Left 5 gives 15 on every call, not
        /// 15, 20, 25.
        /// </summary>
        private Image UpdateImageOffset(Image image) {
            if (image.Tag == null) {
                image.Tag = string.Format("{0}|{1}|{2}|{3}|{4}|{5}", image.Width, image.Height, image.Margin.Left, image.Margin.Top, image.Margin.Right, image.Margin.Bottom);
                image.Margin = new Thickness(image.Margin.Left + _MarginOffset_Left, image.Margin.Top + _MarginOffset_Top,
                    image.Margin.Right + _MarginOffset_Right, image.Margin.Bottom + _MarginOffset_Bottom);
            }
            else {
                // A Tag without a '|' or shorter than 3 characters is left alone, and the image is
                // returned unchanged.
                if (!image.Tag.ToString().Contains("|") || image.Tag.ToString().Length < 3) return image;
                List<string> parts = image.Tag.ToString().Split('|').ToList();
                var imgwid = Convert.ToDouble(parts[0]);
                var imghite = Convert.ToDouble(parts[1]);
                var imgleft = Convert.ToDouble(parts[2]);
                var imgtop = Convert.ToDouble(parts[3]);
                var imgright = Convert.ToDouble(parts[4]);
                var imgbot = Convert.ToDouble(parts[5]);
                // The stored base is restored before it is saved again, so changes to the offset
                // fields take effect on the next call.
                image.Width = imgwid;
                image.Height = imghite;
                image.Margin = new Thickness(imgleft, imgtop, imgright, imgbot);

                image.Tag = string.Format("{0}|{1}|{2}|{3}|{4}|{5}", image.Width, image.Height, image.Margin.Left, image.Margin.Top, image.Margin.Right, image.Margin.Bottom);
                image.Margin = new Thickness(image.Margin.Left + _MarginOffset_Left, image.Margin.Top + _MarginOffset_Top, image.Margin.Right + _MarginOffset_Right, image.Margin.Bottom + _MarginOffset_Bottom);
            }
            // Returns the same instance it was given; callers assign it back to their field.
            return image;
        }
        #endregion

        /// <summary>
        /// With toggleGround false, the ground plane is always rebuilt. With true it acts as a
        /// switch: existing lines are removed, and new ones are drawn only if none were there.
        /// Every Line child of SingleImageGrid is removed, whatever added it.
        /// </summary>
        public void DrawGroundPlane(DesignTab dt, bool toggleGround) {
            double GroundCorrection = Math.Abs(dt.ViewPort3d.ExtentsModelsCorrection);

            bool DataExists = false;
            #region Remove any existing lines from the grid
            var lines = SingleImageGrid.Children.Cast<object>().Where(ln => ln is Line).Select(ln => ln as Line);
            var LineGroup = lines.ToList();
            if (LineGroup.Count > 0) {
                DataExists = true;
                foreach (var line in LineGroup) {
                    SingleImageGrid.Children.Remove(line);
                }
            }
            #endregion
            #region Now, we're either toggling the groundplane on, or we're setting the lines in place
            if (!toggleGround || (toggleGround && !DataExists)) {

                GetModelDimensions(dt, out var LocalWidth, out var LocalLength, out var LocalHeight);
                // This is the same units-per-pixel factor as in AutoDimensionImage, so both place
                // the ground line at the same pixel height.
                double imagefactor = LocalHeight / SingleImage.ActualHeight;


                double anypixelsoffofgroundplane = GroundCorrection / imagefactor;

                double ibSImarginadj = (SingleImageBorder.Height - SingleImage.ActualHeight) / 2;

                double ibSIwidthrightmarginadj = (SingleImageBorder.Width - SingleImage.ActualWidth) / 2;

                bool GreyMeasures = false;
                if (GreyMeasures) {

                    //Top edge
                    var tl_left = new System.Windows.Shapes.Line {
                        X1 = 0 + ibSIwidthrightmarginadj,
                        Y1 = 0 + ibSImarginadj,
                        X2 = SingleImage.ActualWidth + ibSIwidthrightmarginadj,
                        Y2 = 0 + ibSImarginadj,
                        Stroke = Brushes.DeepSkyBlue,
                        StrokeThickness = 1
                    };
                    SingleImageGrid.Children.Add(tl_left);
                    //Bottom edge
                    var tl_right = new System.Windows.Shapes.Line {
                        X1 = 0 + ibSIwidthrightmarginadj,
                        Y1 = SingleImage.ActualHeight + ibSImarginadj,
                        X2 = SingleImage.ActualWidth + ibSIwidthrightmarginadj,
                        Y2 = SingleImage.ActualHeight + ibSImarginadj,
                        Stroke = Brushes.DeepSkyBlue,
                        StrokeThickness = 1
                    };
                    SingleImageGrid.Children.Add(tl_right);
                    //Left edge
                    var tl_up = new System.Windows.Shapes.Line {
                        X1 = 0 + ibSIwidthrightmarginadj,
                        Y1 = 0 + ibSImarginadj,
                        X2 = 0 + ibSIwidthrightmarginadj,
                        Y2 = SingleImage.ActualHeight + ibSImarginadj,
                        Stroke = Brushes.DeepSkyBlue,
                        StrokeThickness = 1
                    };
                    SingleImageGrid.Children.Add(tl_up);
                    //Right edge
                    var tl_down = new System.Windows.Shapes.Line {
                        X1 = SingleImage.ActualWidth + ibSIwidthrightmarginadj,
                        Y1 = 0 + ibSImarginadj,
                        X2 = SingleImage.ActualWidth + ibSIwidthrightmarginadj,
                        Y2 = SingleImage.ActualHeight + ibSImarginadj,
                        Stroke = Brushes.DeepSkyBlue,
                        StrokeThickness = 1
                    };
                    SingleImageGrid.Children.Add(tl_down);
                }

                //Actual Ground Plane
                double groundplane_0_x1 = ibSIwidthrightmarginadj;
                // The white band's stroke is centred on its line, so placing the line half a band
                // below the ground line makes the band cover from the ground line down to the
                // image bottom. For example, an image 400 high with top margin 95 and a 20 px
                // offset gives a line at 485 with thickness 20, spanning 475 to 495.
                var groundplane_0 = new System.Windows.Shapes.Line {
                    X1 = 0 + groundplane_0_x1,
                    Y1 = SingleImage.ActualHeight - anypixelsoffofgroundplane + ibSImarginadj + (anypixelsoffofgroundplane / 2),
                    X2 = SingleImage.ActualWidth + groundplane_0_x1,
                    Y2 = SingleImage.ActualHeight - anypixelsoffofgroundplane + ibSImarginadj + (anypixelsoffofgroundplane / 2),
                    Stroke = Brushes.White,
                    StrokeThickness = anypixelsoffofgroundplane
                };
                SingleImageGrid.Children.Add(groundplane_0);
                //Actual Ground Plane
                double groundplane_1_x1 = ibSIwidthrightmarginadj;
                // The black 2 px ground line is added after the band, so it draws on top of it, at
                // y = 475 in the same example.
                var groundplane_1 = new System.Windows.Shapes.Line {
                    X1 = 0 + groundplane_1_x1,
                    Y1 = SingleImage.ActualHeight - anypixelsoffofgroundplane + ibSImarginadj,
                    X2 = SingleImage.ActualWidth + groundplane_1_x1,
                    Y2 = SingleImage.ActualHeight - anypixelsoffofgroundplane + ibSImarginadj,
                    Stroke = Brushes.Black,
                    StrokeThickness = 2
                };
                SingleImageGrid.Children.Add(groundplane_1);

                // These references are replaced on each rebuild. After a toggle-off they still
                // point at the lines that were just removed.
                _elevationinfo.ImageBorder = SingleImageBorder;
                _elevationinfo.ExtentsModelsCorrection = GroundCorrection;
                _elevationinfo.ScaledExtentsModelsCorrection = anypixelsoffofgroundplane;
                _elevationinfo.GroundPlaneLineWhite = groundplane_0;
                _elevationinfo.GroundPlaneLine = groundplane_1;
            }
            #endregion
        }


    }
}
