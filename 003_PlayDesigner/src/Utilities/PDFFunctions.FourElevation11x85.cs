/*
 * Builds one landscape letter-size PDF page with four elevation images of a design in a two-by-two
 * grid. The project name and the system-type and age-range badges sit at the top, and a structure,
 * project-number and date footer sits beside a logo at the bottom. Each image is scaled into a 293
 * by 220 point cell, centred, and overlaid with a ground line and, for a non-zero correction, a
 * translucent white band. Which row an image is sized in depends on image heights: images may be
 * swapped between rows for sizing, then swapped back with their computed boxes moved before
 * drawing. The method writes the static _MainWindow and _LogoPath fields, so after a call they
 * hold this call's values.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using System;
using System.Linq;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Appends a new page to document, draws everything on it and returns it, so the page stays
        /// in document whether or not the caller uses the result. elevView.ElevationImages must
        /// hold at least four values, because indexes 0 to 3 of its value list are read directly
        /// and ToList()[i] throws ArgumentOutOfRangeException otherwise. The first four values in
        /// enumeration order are treated as front, back, left and right.
        /// </summary>
        public static PdfPage Create4Elevation11x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            // Stored in a static field before anything is drawn; the SupportPath of the same
            // window roots the logo path below.
            _MainWindow = mw;
            // The user class is upper-cased before comparing, so any casing of the compared name
            // selects LogoFilename_Quavivan; every other value selects LogoFilename_Reps.
            var filename = PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // SupportPath is concatenated directly, so it must end with a path separator for the
            // result to point inside its Images folder.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", filename);

            // 792 by 612 points is 11 by 8.5 inches at PDF's 72 points per inch, i.e. landscape
            // letter; every coordinate below is in these points, measured from the top-left
            // corner.
            var page = document.AddPage();
            page.Width = 792;
            page.Height = 612;

            var graph = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
            var formatter = new PdfSharp.Drawing.Layout.XTextFormatter(graph);

            // Both offsets are added to most positions on the page, so changing them shifts the
            // layout together; at 0.0 they leave coordinates as written.
            var pageRoundErgonomics = 0.0;
            var pageRoundTop = 0.0;
            
            // The border is a 770 by 590 rounded rectangle inset 10 points, ending at x 780 and y
            // 600, which leaves 12 points on the right and bottom.
            var top_bounds = new XPen(XBlack, 1);
            var topCorner_bounds = new XSize(8, 8);
            int bounds_left = Convert.ToInt32(10 + pageRoundErgonomics+0);
            int bounds_top = Convert.ToInt32(10 + pageRoundTop+0);
            var rect_bounds = new XRect(bounds_left, bounds_top, 770, 590);
            graph.DrawRoundedRectangle(top_bounds, rect_bounds, topCorner_bounds);



            // The title band spans 365 points along the top-left inside the border, with the
            // project name centred in 14-point bold inside an 18-point-high box.
            var titleBounds = new PdfSharp.Drawing.XRect(17 + pageRoundErgonomics, 20 + pageRoundTop, 365, 18);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), titleBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            var titleText = PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectName;
            formatter.DrawString(titleText, _BoldFont_Arial14, new PdfSharp.Drawing.XSolidBrush(XBlack), titleBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            // Both badges sit in the top-right corner at x 685 and 730; they are skipped for the
            // Site_Furnishings product type, and that string comparison is case-sensitive.
            var xSpot = 685;
            if (elevView.ProductType != "Site_Furnishings") CreateSystemTypeBug((int)(xSpot + pageRoundErgonomics), (int)(20 + pageRoundTop), elevView.dt.KCD_Data.SystemType, graph, formatter);
            if (elevView.ProductType != "Site_Furnishings") CreateAgeRangeBug((int)(730 + pageRoundErgonomics), (int)(20 + pageRoundTop), elevView.dt.KCD_Data.AgeRange, graph, formatter);



            // posX1 and posY1 are shared by all four cell blocks; each block resets them to its
            // own cell corner before adding centring offsets.
            int posX1 = 0, posY1 = 0;
            // Each cell is 293 by 220 points; the second column starts 335 points right of the
            // first and the second row 245 points below the first, leaving 42-point and 25-point
            // gaps between cells.
            int maxWidth = 293, maxHeight = 220;
            int firstImage_TLX = 80, firstImage_TLY = 75;

            // tlx = 415 and tly = 320 are the top-left of the second column and the second row.
            var tlx = firstImage_TLX + 335;
            var tly = firstImage_TLY + 245;

            // Holds the front cell's final scaled size; its height becomes the target height for
            // the left and right cells.
            double elevation01Actual_Width = 0, elevation01Actual_Height = 0;

            // Changed only while sizing the front cell, then copied into all four per-cell
            // corrections; it stays 0 unless the front image had to be narrowed.
            double diagonalCorrection = 0.0;
            // hitTest is never changed below, so the ground-line drawing always runs.
            bool hitTest = true;

            double thickness = 1.0;

            // Values.ToList() is evaluated separately for each index; the order is the
            // collection's enumeration order.
            var img_elev1 = elevView.ElevationImages.Values.ToList()[0];
            var img_elev2 = elevView.ElevationImages.Values.ToList()[1];
            var img_elev3 = elevView.ElevationImages.Values.ToList()[2];
            var img_elev4 = elevView.ElevationImages.Values.ToList()[3];

            // Heights are captured before any swap, so the later restore can test the same
            // condition on the original images.
            var elev1_height = img_elev1.Height;

            var elev3_height = img_elev3.Height;
            var elev2_height = img_elev2.Height;
            var elev4_height = img_elev4.Height;



            // If a top-row image is taller than the one below it in either column, both columns
            // swap rows together, even a column whose top image was not taller. For example,
            // heights 800, 400, 400, 600 swap because 800 > 400, which also puts the 600-high
            // right image in the back slot for sizing.
            if ((img_elev1.Height > img_elev3.Height) || (img_elev2.Height > img_elev4.Height))
            {
                //R e v e r s e
                var temp1 = img_elev1;
                var temp2 = img_elev2;
                var temp3 = img_elev3;
                var temp4 = img_elev4;

                var _temp1 = temp3;
                var _temp2 = temp4;
                var _temp3 = temp1;
                var _temp4 = temp2;

                img_elev1 = _temp1;
                img_elev2 = _temp2;
                img_elev3 = _temp3;
                img_elev4 = _temp4;
            }


            // Each cell keeps a caption box, caption text, top-left corner, size and correction;
            // these stay zero when their sizing block does not run.
            var frontBounds = new XRect();
            var frontCaption = "Front Elevation";
            var front_TLX = 0;
            var front_TLY = 0;
            var front_Width = 0;
            var front_Height = 0;
            var scaledExtentsCorrection = 0.0;

            var backBounds = new XRect();
            var backCaption = "Back Elevation";
            var back_TLX = 0;
            var back_TLY = 0;
            var back_Width = 0;
            var back_Height = 0;
            var scaledExtentsCorrection_2 = 0.0;


            var leftBounds = new XRect();
            var leftCaption = "Left Elevation";
            var left_TLX = 0;
            var left_TLY = 0;
            var left_Width = 0;
            var left_Height = 0;
            var scaledExtentsCorrection_3 = 0.0;

            var rightBounds = new XRect();
            var rightCaption = "Right Elevation";
            var right_TLX = 0;
            var right_TLY = 0;
            var right_Width = 0;
            var right_Height = 0;
            var scaledExtentsCorrection_4 = 0.0;



            if (elevView.ElevationImages.Values.ToList()[0] != null)
            {
                
                // The caption box is the 14 points directly above the cell and as wide as the
                // cell.
                frontBounds = new XRect((firstImage_TLX), firstImage_TLY - 14, maxWidth, 14);

                posX1 = firstImage_TLX;
                posY1 = firstImage_TLY;

                // Images are drawn at a quarter of their pixel size, and integer division drops
                // any remainder, e.g. 1603 by 801 pixels gives 400 by 200.
                var scaled_elevationViewWidth01 = img_elev1.Width / 4;
                var scaled_elevationViewHeight01 = img_elev1.Height / 4;
                // Height is clamped first, keeping the aspect ratio; the width check after it can
                // only lower height further, so the final box always fits 293 by 220. For example,
                // 200 by 300 becomes 146 by 220 (220 × 0.667 = 146.7, truncated).
                if (scaled_elevationViewHeight01 > maxHeight)
                {
                    var _ratio = (double)scaled_elevationViewWidth01 / (double)scaled_elevationViewHeight01;

                    scaled_elevationViewHeight01 = maxHeight;
                    scaled_elevationViewWidth01 = (int)(scaled_elevationViewHeight01 * _ratio);
                }
                // Trace: a 1600 by 800 image scales to 400 by 200, passes the height test, then
                // its width becomes 293 and its height (int)(293 / 2.0) = 146.
                if (scaled_elevationViewWidth01 > maxWidth)
                {
                    var ratio_01 = (double)scaled_elevationViewWidth01 / (double)scaled_elevationViewHeight01;
                    scaled_elevationViewWidth01 = maxWidth;
                    var prevHeight01 = scaled_elevationViewHeight01;
                    scaled_elevationViewHeight01 = (int)(scaled_elevationViewWidth01 / ratio_01);
                    // Only for a positive ScaledExtentsModelsCorrection: half the height lost by
                    // narrowing, minus one. In the trace, (200 − 146) / 2 = 27, so
                    // diagonalCorrection becomes 26.
                    if (elevView.ScaledExtentsModelsCorrection > 0.0) diagonalCorrection = (int)(((double)prevHeight01 - scaled_elevationViewHeight01) / 2) - 1;
                    // Resets the value to 0 when ScaledExtentsModelsCorrection minus 2 is below
                    // it: with 20, 18 < 26 gives 0; with 40, 38 is not below 26, so 26 stays.
                    if (elevView.ScaledExtentsModelsCorrection != 0.0 && elevView.ScaledExtentsModelsCorrection - 2.0 < diagonalCorrection) diagonalCorrection = 0;
                }
                // Centres the box in its cell. The half is truncated, so an odd leftover puts the
                // extra point on the right or bottom; a height of 146 leaves (220 − 146) / 2 = 37,
                // placing the image at y 75 + 37 = 112.
                if (maxWidth > scaled_elevationViewWidth01)
                {
                    var halfSpaceWidth = ((double)maxWidth - (double)scaled_elevationViewWidth01) / 2;
                    posX1 += (int)halfSpaceWidth;
                }
                if (maxHeight > scaled_elevationViewHeight01)
                {
                    var halfSpaceHeight = ((double)maxHeight - (double)scaled_elevationViewHeight01) / 2;
                    posY1 += (int)halfSpaceHeight;
                }

                // Saved after both clamps, so the left and right cells inherit a height of at most
                // 220.
                elevation01Actual_Width = (double)scaled_elevationViewWidth01;
                elevation01Actual_Height = (double)scaled_elevationViewHeight01;

                front_TLX = posX1;
                front_TLY = posY1;
                front_Width = scaled_elevationViewWidth01;
                front_Height = scaled_elevationViewHeight01;
                // Whatever diagonalCorrection holds at this point is copied; the three later cells
                // copy the same value.
                scaledExtentsCorrection = diagonalCorrection;
            }


            if (elevView.ElevationImages.Values.ToList()[1] != null)
            {
                // Back cell: second column, top row, sized like the front but without computing a
                // correction of its own.
                backBounds = new XRect(tlx, firstImage_TLY - 14, maxWidth, 14);

                posX1 = tlx;
                posY1 = firstImage_TLY;

                var scaled_elevationViewWidth02 = img_elev2.Width / 4;
                var scaled_elevationViewHeight02 = img_elev2.Height / 4;
                if (scaled_elevationViewHeight02 > maxHeight)
                {
                    var ratio_02 = (double)scaled_elevationViewWidth02 / (double)scaled_elevationViewHeight02;

                    scaled_elevationViewHeight02 = maxHeight;
                    scaled_elevationViewWidth02 = (int)(scaled_elevationViewHeight02 * ratio_02);
                }
                if (scaled_elevationViewWidth02 > maxWidth)
                {
                    var ratio_02 = (double)scaled_elevationViewWidth02 / (double)scaled_elevationViewHeight02;

                    scaled_elevationViewWidth02 = maxWidth;
                    scaled_elevationViewHeight02 = (int)(scaled_elevationViewWidth02 / ratio_02);
                }
                if (maxWidth > scaled_elevationViewWidth02)
                {
                    var halfSpaceWidth = ((double)maxWidth - (double)scaled_elevationViewWidth02) / 2;
                    posX1 += (int)halfSpaceWidth;
                }
                if (maxHeight > scaled_elevationViewHeight02)
                {
                    var halfSpaceHeight = ((double)maxHeight - (double)scaled_elevationViewHeight02) / 2;
                    posY1 += (int)halfSpaceHeight;
                }

                back_TLX = posX1;
                back_TLY = posY1;
                back_Width = scaled_elevationViewWidth02;
                back_Height = scaled_elevationViewHeight02;
                // Takes the front's diagonalCorrection unchanged.
                scaledExtentsCorrection_2 = diagonalCorrection;
            }

            if (elevView.ElevationImages.Values.ToList()[2] != null)
            {
                // Left cell: first column, second row, with its caption box at y 306.
                leftBounds = new XRect(firstImage_TLX, tly - 14, maxWidth, 14);
                posX1 = firstImage_TLX;
                posY1 = tly;

                var scaled_elevationViewWidth03 = img_elev3.Width / 4;
                var scaled_elevationViewHeight03 = img_elev3.Height / 4;
                    // The ratio comes from the truncated quarter-size dimensions and is taken
                    // before the height is overwritten, so it can differ slightly from the pixel
                    // ratio.
                    var ratio03 = (double)scaled_elevationViewWidth03 / (double)scaled_elevationViewHeight03;

                // Left and right are forced to the front view's final scaled height so both rows
                // share one height, and width follows the image's own aspect ratio. For example,
                // with a front height of 146 and a 1200x600 image (ratio 2.0), the width is 292.
                // A view wider than its 293-pt column is narrowed to fit it.
                scaled_elevationViewHeight03 = (int)elevation01Actual_Height;
                scaled_elevationViewWidth03 = (int)(scaled_elevationViewHeight03 * ratio03);
                if (scaled_elevationViewWidth03 > maxWidth)
                {
                    scaled_elevationViewWidth03 = maxWidth;
                    scaled_elevationViewHeight03 = (int)(scaled_elevationViewWidth03 / ratio03);
                }
                if (maxWidth > scaled_elevationViewWidth03)
                {
                    var halfSpaceWidth = ((double)maxWidth - (double)scaled_elevationViewWidth03) / 2;
                    posX1 += (int)halfSpaceWidth;
                }
                if (maxHeight > scaled_elevationViewHeight03)
                {
                    var halfSpaceHeight = ((double)maxHeight - (double)scaled_elevationViewHeight03) / 2;
                    posY1 += (int)halfSpaceHeight;
                }

                left_TLX = posX1;
                left_TLY = posY1;
                left_Width = scaled_elevationViewWidth03;
                left_Height = scaled_elevationViewHeight03;
                scaledExtentsCorrection_3 = diagonalCorrection;
            }


            if (elevView.ElevationImages.Values.ToList()[3] != null)
            {
                // Right cell: second column, second row; like the left cell it takes the front's
                // height, not the back's.
                rightBounds = new XRect(tlx, tly - 14, maxWidth, 14);
                posX1 = tlx;
                posY1 = tly;

                var scaled_elevationViewWidth04 = img_elev4.Width / 4;
                var scaled_elevationViewHeight04 = img_elev4.Height / 4;
                    var ratio04 = (double)scaled_elevationViewWidth04 / (double)scaled_elevationViewHeight04;

                // Same forced height as the left cell, so both lower images share the front's
                // height unless one of them is narrowed.
                scaled_elevationViewHeight04 = (int)elevation01Actual_Height;
                scaled_elevationViewWidth04 = (int)(scaled_elevationViewHeight04 * ratio04);
                if (scaled_elevationViewWidth04 > maxWidth)
                {
                    scaled_elevationViewWidth04 = maxWidth;
                    scaled_elevationViewHeight04 = (int)(scaled_elevationViewWidth04 / ratio04);
                }
                if (maxWidth > scaled_elevationViewWidth04)
                {
                    var halfSpaceWidth = ((double)maxWidth - (double)scaled_elevationViewWidth04) / 2;
                    posX1 += (int)halfSpaceWidth;
                }
                if (maxHeight > scaled_elevationViewHeight04)
                {
                    var halfSpaceHeight = ((double)maxHeight - (double)scaled_elevationViewHeight04) / 2;
                    posY1 += (int)halfSpaceHeight;
                }

                right_TLX = posX1;
                right_TLY = posY1;
                right_Width = scaled_elevationViewWidth04;
                right_Height = scaled_elevationViewHeight04;
                scaledExtentsCorrection_4 = diagonalCorrection;
            }




            // Each image is converted to an XImage for drawing; without a swap these pair directly
            // with the boxes computed above.
            var _img_elevation1 = FromGdiPlusImage(img_elev1);
            var _img_elevation2 = FromGdiPlusImage(img_elev2);
            var _img_elevation3 = FromGdiPlusImage(img_elev3);
            var _img_elevation4 = FromGdiPlusImage(img_elev4);

            // This uses the heights captured before the swap at line 80, so it fires exactly when
            // that swap did. It restores the original images to their named
            // slots and swaps the computed boxes, moved by the 245 point row step, so each image is
            // drawn in the box sized and centred for it.
            // Both tests at line 80, front/left and back/right, are repeated here.
            if ((elev1_height > elev3_height) || (elev2_height > elev4_height))
            {
                _img_elevation1 = FromGdiPlusImage(img_elev3);
                _img_elevation2 = FromGdiPlusImage(img_elev4);
                _img_elevation3 = FromGdiPlusImage(img_elev1);
                _img_elevation4 = FromGdiPlusImage(img_elev2);

                // Within each column the boxes trade rows: front takes the X, width and height
                // computed in the left slot and left takes the front's, and likewise for back and
                // right. The four correction values are each written back to their own slot.
                var temp01 = left_TLX;
                var temp02 = front_TLY;
                var temp03 = left_Width;
                var temp04 = left_Height;
                var temp05 = scaledExtentsCorrection;

                var temp06 = right_TLX;
                var temp07 = back_TLY;
                var temp08 = right_Width;
                var temp09 = right_Height;
                var temp10 = scaledExtentsCorrection_2;

                var temp11 = front_TLX;
                var temp12 = left_TLY;
                var temp13 = front_Width;
                var temp14 = front_Height;
                var temp15 = scaledExtentsCorrection_3;

                var temp16 = back_TLX;
                var temp17 = right_TLY;
                var temp18 = back_Width;
                var temp19 = back_Height;
                var temp20 = scaledExtentsCorrection_4;




                // For example, if sizing put the front box at y 112 and the left box at y 343,
                // after this the left image is drawn at 112 + 245 = 357 and the front at 343 − 245
                // = 98, each with the height computed for it.
                left_TLX = temp11;
                left_TLY = temp02 + 245;
                left_Width = temp13;
                left_Height = temp14;
                scaledExtentsCorrection_3 = temp15;

                right_TLX = temp16;
                right_TLY = temp07 + 245;
                right_Width = temp18;
                right_Height = temp19;
                scaledExtentsCorrection_4 = temp20;

                front_TLX = temp01;
                front_TLY = temp12 - 245;
                front_Width = temp03;
                front_Height = temp04;
                scaledExtentsCorrection = temp05;

                back_TLX = temp06;
                back_TLY = temp17 - 245;
                back_Width = temp08;
                back_Height = temp09;
                scaledExtentsCorrection_2 = temp10;
            }




            // Each cell draws in the same order, caption then image then band and line, so the
            // lines land on top of the image.
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), frontBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString(frontCaption, _BoldFont_Arial12, new PdfSharp.Drawing.XSolidBrush(XBlack), frontBounds, PdfSharp.Drawing.XStringFormats.TopLeft);
            // The image is stretched to its computed box, whose aspect ratio matches the image's
            // apart from integer truncation.
            graph.DrawImage(_img_elevation1, front_TLX, front_TLY, front_Width, front_Height);
            // The ground line sits ScaledExtentsModelsCorrection points above the bottom of the
            // image box, moved down by the cell's correction.
            if (hitTest)
            {
                // The band is drawn only for a non-zero correction; the black line below is drawn
                // even at zero, where it lies at the box's bottom edge plus the cell's correction.
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // Example: y 112, height 146, ScaledExtentsModelsCorrection 40 and correction
                    // 26 give 112 + 146 − 40 + 26 = 244.
                    double topLineBorder = front_TLY + front_Height - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection;

                    // White at alpha 120 of 255, about 47 percent opaque, so whatever it covers is
                    // lightened but stays visible.
                    var line_top = new PdfSharp.Drawing.XColor
                    {
                        A = 120,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    var topLinePen = new PdfSharp.Drawing.XPen(line_top, (50.8));

                    // The band extends one point past each side of the image box, matching the
                    // black line.
                    graph.DrawLine(topLinePen,
                                   new XPoint(front_TLX - 1, (float)(topLineBorder + 25.4)),
                                   new XPoint(front_TLX + front_Width + 1, (float)(topLineBorder + 25.4)));
                }


                // Same y as the band's top edge, so the black line marks the band's upper
                // boundary.
                double nextLineBorder = (front_TLY + front_Height) - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection;

                var thinLinePen = new PdfSharp.Drawing.XPen(XBlack, thickness);
                graph.DrawLine(thinLinePen,
                               new XPoint(front_TLX - 1, (float)nextLineBorder),
                               new XPoint(front_TLX + front_Width + 1, (float)nextLineBorder));
            }


            // Back cell, drawn like the front with its own box and correction.
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), backBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString(backCaption, _BoldFont_Arial12, new PdfSharp.Drawing.XSolidBrush(XBlack), backBounds, PdfSharp.Drawing.XStringFormats.TopLeft);
            graph.DrawImage(_img_elevation2, back_TLX, back_TLY, back_Width, back_Height);
            if (hitTest)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    double topLineBorder = back_TLY + back_Height - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_2;

                    var line_top = new PdfSharp.Drawing.XColor
                    {
                        A = 120,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    var topLinePen = new PdfSharp.Drawing.XPen(line_top, (50.8));

                    graph.DrawLine(topLinePen,
                                   new XPoint(back_TLX - 1, (float)(topLineBorder + 25.4)),
                                   new XPoint(back_TLX + back_Width + 1, (float)(topLineBorder + 25.4)));
                }

                double nextLineBorder = (back_TLY + back_Height) - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_2;

                var thinLinePen = new PdfSharp.Drawing.XPen(XBlack, thickness);
                graph.DrawLine(thinLinePen,
                               new XPoint(back_TLX - 1, (float)nextLineBorder),
                               new XPoint(back_TLX + back_Width + 1, (float)nextLineBorder));
            }


            // Left cell, second row, drawn like the front.
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), leftBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString(leftCaption, _BoldFont_Arial12, new PdfSharp.Drawing.XSolidBrush(XBlack), leftBounds, PdfSharp.Drawing.XStringFormats.TopLeft);
            graph.DrawImage(_img_elevation3, left_TLX, left_TLY, left_Width, left_Height);
            if (hitTest)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    double topLineBorder = left_TLY + left_Height - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_3;

                    var line_top = new PdfSharp.Drawing.XColor
                    {
                        A = 120,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    var topLinePen = new PdfSharp.Drawing.XPen(line_top, (50.8));

                    graph.DrawLine(topLinePen,
                                   new XPoint(left_TLX - 1, (float)(topLineBorder + 25.4)),
                                   new XPoint(left_TLX + left_Width + 1, (float)(topLineBorder + 25.4)));
                }

                double nextLineBorder = (left_TLY + left_Height) - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_3;

                var thinLinePen = new PdfSharp.Drawing.XPen(XBlack, thickness);
                graph.DrawLine(thinLinePen,
                               new XPoint(left_TLX - 1, (float)nextLineBorder),
                               new XPoint(left_TLX + left_Width + 1, (float)nextLineBorder));
            }


            // Right cell, second row, drawn like the front.
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), rightBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString(rightCaption, _BoldFont_Arial12, new PdfSharp.Drawing.XSolidBrush(XBlack), rightBounds, PdfSharp.Drawing.XStringFormats.TopLeft);
            graph.DrawImage(_img_elevation4, right_TLX, right_TLY, right_Width, right_Height);
            if (hitTest)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    double topLineBorder = right_TLY + right_Height - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_4;

                    var line_top = new PdfSharp.Drawing.XColor
                    {
                        A = 120,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    var topLinePen = new PdfSharp.Drawing.XPen(line_top, (50.8));

                    graph.DrawLine(topLinePen,
                                   new XPoint(right_TLX - 1, (float)(topLineBorder + 25.4)),
                                   new XPoint(right_TLX + right_Width + 1, (float)(topLineBorder + 25.4)));
                }

                double nextLineBorder = (right_TLY + right_Height) - elevView.ScaledExtentsModelsCorrection + scaledExtentsCorrection_4;

                var thinLinePen = new PdfSharp.Drawing.XPen(XBlack, thickness);
                graph.DrawLine(thinLinePen,
                               new XPoint(right_TLX - 1, (float)nextLineBorder),
                               new XPoint(right_TLX + right_Width + 1, (float)nextLineBorder));
            }



            // The footer has three label and value rows at y 562, 572 and 583: bold labels at x 17
            // and regular 9-point values at x 95, each box 80 wide and 11 high.
            var structureTextBounds = new PdfSharp.Drawing.XRect(17 + pageRoundErgonomics, 562 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), structureTextBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString("STRUCTURE #", _BoldFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), structureTextBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            var structureBounds = new PdfSharp.Drawing.XRect(95 + pageRoundErgonomics, 562 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), structureBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            // The structure number comes from AssociatedDesignTab, while the badges above read
            // elevView.dt.
            formatter.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), structureBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            var projectNumberTextBounds = new PdfSharp.Drawing.XRect(17 + pageRoundErgonomics, 572 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), projectNumberTextBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString("PROJECT #", _BoldFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), projectNumberTextBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            var projectNumberBounds = new PdfSharp.Drawing.XRect(95 + pageRoundErgonomics, 572 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), projectNumberBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString(PlayDesigner.Data_Structures.ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), projectNumberBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            var dateTextBounds = new PdfSharp.Drawing.XRect(17 + pageRoundErgonomics, 583 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), dateTextBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            formatter.DrawString("DATE", _BoldFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), dateTextBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            var dateBounds = new PdfSharp.Drawing.XRect(95 + pageRoundErgonomics, 583 + pageRoundTop, 80, 11);
            graph.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XTransparent), dateBounds);
            formatter.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            // ToShortDateString uses the current thread culture, so the date's layout follows the
            // machine's regional settings.
            formatter.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new PdfSharp.Drawing.XSolidBrush(XBlack), dateBounds, PdfSharp.Drawing.XStringFormats.TopLeft);

            // Loaded from the path built at the start of this call, so the file is read again each
            // time a page is created.
            var logo2 = PdfSharp.Drawing.XImage.FromFile(_LogoPath);
            // Placed bottom-right at x 655, y 555 and stretched to _LogoWidth by _LogoHeight
            // regardless of the file's own proportions.
            graph.DrawImage(logo2, 615 + pageRoundErgonomics + 40, 555 + pageRoundTop, _LogoWidth, _LogoHeight);

            // Returns the same page that was already appended to document.
            return page;
        }


    }
}
