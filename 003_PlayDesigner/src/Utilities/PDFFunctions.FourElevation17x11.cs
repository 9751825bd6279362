/*
 * Draws one landscape PDF sheet showing a structure's four elevation views (front, back, left and
 * right) in a two by two grid of 293 by 220 point cells. The sheet also carries a rounded frame, a
 * project-name title, system-type and age-range bugs, a footer with structure number, project
 * number and date, and a logo. The single static method adds the page to the caller's document,
 * draws everything through one XGraphics and XTextFormatter, and returns the page. Front and back
 * views are shrunk to fit and centred in their cells. The end views then reuse the front's fitted
 * height, or the back's when there is no front, so all four read at a similar scale. Along the way
 * it writes the static fields _MainWindow, _LogoPath and drawBorder, which the rest of the partial
 * class shares.
 */
using System;
using System.Linq;

using System.Drawing;
using System.Drawing.Printing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Windows.Media;
using System.Drawing.Drawing2D;
using System.Windows.Media.Effects;
using PlayDesigner.Data_Structures;
using System.Windows.Threading;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using System.Windows.Xps.Serialization;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        /// <summary>
        /// The page is appended to the caller's document, which this method neither saves nor
        /// closes. ElevationImages and OriginalImages on elevView must each hold at least four
        /// values.
        /// </summary>
        public static PdfPage Create4Elevation17x11(Data_Structures.ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            // Kept in a static field shared by the partial class, so each call replaces the window
            // stored by the previous one.
            _MainWindow = mw;

            // The user class is upper-cased before the comparison, so the match ignores case;
            // every other user class gets the reps logo.
            string LogoFilename = Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

            // SupportPath is concatenated as is, so it must end with a path separator for the
            // Images folder to resolve; the file itself is opened only at the end, when the logo
            // is drawn.
            _LogoPath = mw.SupportPath + string.Format(@"Images\{0}", LogoFilename);

            double thicknessCorrection = 72; //logical inch  72 for PDF and 96 for screen

            // Create an empty page
            PdfPage page = document.AddPage();
            // PDF units are points at 72 per inch, so 1224 by 792 is a 17 by 11 inch landscape
            // sheet.
            page.Width = 1224;
            page.Height = 792;

            // Get an XGraphics object for drawing
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            XColor colorT = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor colorB = new XColor { A = 255, R = 0, G = 0, B = 0 };

            double widthOffset = 0;
            double heightOffset = 0;

            XPen boundaryPen = new XPen(XBlack, 1);
            XSize cornerSize = new XSize(8, 8);
            int x0 = Convert.ToInt32(10 + widthOffset);
            int y0 = Convert.ToInt32(10 + heightOffset);
            // The frame starts 10 points in from the top-left and leaves 9 points on the right
            // (1224 - 10 - 1205) and 9 at the bottom (792 - 10 - 773).
            XRect boundaryRect = new XRect(x0, y0, 1205, 773);

            gfx.DrawRoundedRectangle(boundaryPen, boundaryRect, cornerSize);

            // widthOffset and heightOffset are both 0, so every position is an absolute page
            // coordinate; changing them would move the frame, title, bugs, footer and logo but not
            // the four views, whose positions never use them.
            XRect titleblockrect = new XRect(17 + widthOffset, 20 + heightOffset, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleblockrect);
            tf.Alignment = XParagraphAlignment.Left;
            string projectName = ProjectProperties.Instance.ProjectName;
            tf.DrawString(projectName, _BoldFont_Arial14, new XSolidBrush(XBlack), titleblockrect, XStringFormats.TopLeft);

            // The bugs sit in the top-right corner at x 1120 and 1165, the age-range one 45 points
            // right of the system-type one; site furnishings get neither.
            int offsetBugs = 1120;

            if (elevView.ProductType != "Site_Furnishings") CreateSystemTypeBug((int)(offsetBugs + widthOffset), (int)(20 + heightOffset), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings") CreateAgeRangeBug((int)(offsetBugs + 45 + widthOffset), (int)(20 + heightOffset), elevView.dt.KCD_Data.AgeRange, gfx, tf);

            int side1X = 0;
            int side1Y = 0;
            int side1Width = 0;
            int side1Height = 0;

            int side2X = 0;
            int side2Y = 0;
            int side2Width = 0;
            int side2Height = 0;

            int end1X = 0;
            int end1Y = 0;
            int end1Width = 0;
            int end1Height = 0;

            int end2X = 0;
            int end2Y = 0;
            int end2Width = 0;
            int end2Height = 0;

            // Every view cell is 293 points wide and 220 high; the end cells below use their own
            // copies of the same two numbers.
            int baseXSide1 = 293;
            int baseYSide1 = 220;

            int baseXEnd1 = 293;
            int baseYEnd1 = 220;

            // Cell origins: front at (80, 75), back at (415, 75), left at (80, 320) and right at
            // (415, 320). The 335 step leaves a 42 point gap after each 293 point cell, and the
            // 245 step leaves 25 points under each 220 point row, 14 of which hold the next row's
            // title.
            int baseSide1X = 80;
            int baseSide1Y = 75;

            int baseSide2X = baseSide1X + 335;
            int baseSide2Y = baseSide1Y;

            int baseEnd1X = 80;
            int baseEnd1Y = baseSide1Y + 245;

            int baseEnd2X = baseEnd1X + 335;
            int baseEnd2Y = baseEnd1Y;

            // These hold the fitted front height, or the back height when the front image is null,
            // so the end views can reuse it. They stay 0 when both images are null.
            double ratioAdjustedWidth = 0;
            double ratioAdjustedHeight = 0;

            // As a local that is always true, this makes every drawn view switch drawBorder on,
            // draw the grey outlines, then switch it off again.
            bool drawBorderImages = true;

            // Views are chosen by position in Values.ToList(): 0 front, 1 back, 2 left, 3 right,
            // with OriginalImages read at the same position. A null entry skips that view and its
            // title, while a list shorter than four throws ArgumentOutOfRangeException.
            if (elevView.ElevationImages.Values.ToList()[0] != null)
            {
                XRect titleblockrect1sta = new XRect(baseSide1X, baseSide1Y - 14, baseXSide1, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleblockrect1sta);
                tf.Alignment = XParagraphAlignment.Left;
                string sideTitle = "Front Elevation";
                tf.DrawString(sideTitle, _BoldFont_Arial12, new XSolidBrush(XBlack), titleblockrect1sta, XStringFormats.TopLeft);
                // The elevation image only supplies the size; the picture actually drawn is the
                // matching original image, stretched into the fitted rectangle.
                System.Drawing.Image newImage = (System.Drawing.Image)elevView.ElevationImages.Values.ToList()[0];
                System.Drawing.Image origImage = (System.Drawing.Image)elevView.OriginalImages.Values.ToList()[0];
                side1X = baseSide1X;
                side1Y = baseSide1Y;
                // The starting size is a quarter of the image's pixel size, truncated by integer
                // division.
                side1Width = newImage.Width / 4;
                side1Height = newImage.Height / 4;


                // Fitting runs in two passes: first cap the height at 220 keeping the ratio, then
                // cap the width at 293 and derive the height again. Example: a 1600 by 800 image
                // starts at 400 by 200; the height already fits, so the width becomes 293 and the
                // height 293 / 2 = 146.
                if (side1Height > baseYSide1)
                {
                    var ratio = (double)side1Width / (double)side1Height;
                    side1Height = baseYSide1;
                    side1Width = (int)(side1Height * ratio);
                }

                // This pass works on the size left by the height pass, so it can only shrink the
                // view further; each cast to int can drop up to a point.
                if (side1Width > baseXSide1)
                {
                    var ratio = (double)side1Width / (double)side1Height;
                    side1Width = baseXSide1;
                    side1Height = (int)(side1Width / ratio);

                }

                // Leftover space is split evenly on both sides. In the 293 by 146 example x stays
                // 80 and y moves by (220 - 146) / 2 = 37 to 112. An 800 by 1200 image (200 by 300,
                // fitted to 146 by 220) instead moves x by 73 to 153.
                if (baseXSide1 > side1Width)
                {
                    double Space = ((double)baseXSide1 - (double)side1Width) / 2;
                    side1X += (int)Space;
                }

                if (baseYSide1 > side1Height)
                {
                    double Space = ((double)baseYSide1 - (double)side1Height) / 2;
                    side1Y += (int)Space;
                }

                // The fitted front height is what the end views copy; ratioAdjustedWidth is set
                // here but never read later in this method.
                ratioAdjustedWidth = side1Width;
                ratioAdjustedHeight = side1Height;
                XImage image;

                image = FromGdiPlusImage(origImage);
                // Coordinates and sizes here are page points, so the image is scaled to the fitted
                // rectangle whatever its pixel size.
                gfx.DrawImage(image, side1X, side1Y, side1Width, side1Height);

                // Draw Border on Edge of Images - only for adjusting page size
                if (drawBorderImages) drawBorder = true;
                // Two light grey outlines are drawn: one tight around the image and one around the
                // whole 293 by 220 cell, so the margin left by centring is visible.
                if (drawBorder)
                {
                    XSize cornerSizeImg = new XSize(1, 1);
                    XRect boundaryRectImgs = new XRect(side1X, side1Y, side1Width, side1Height);
                    XPen boundaryPenImgs = new XPen(XLTGray, 1 * 1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectImgs, cornerSizeImg);

                    XSize cornerSizeBorder = new XSize(1, 1);
                    XRect boundaryRectBorder = new XRect(baseSide1X, baseSide1Y, baseXSide1, baseYSide1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectBorder, cornerSizeBorder);
                }
                // Switching the shared flag off again leaves it false for anything else in the
                // class that reads it after this view.
                if (drawBorderImages) drawBorder = false;

            }

            #region Add right image

            // The back view uses the same fitting as the front. It sets ratioAdjustedHeight only
            // when the front image is null, so the end views follow the front height when present.
            if (elevView.ElevationImages.Values.ToList()[1] != null)
            {
                XRect titleblockrect2nda = new XRect(baseSide2X, baseSide2Y - 14, baseXSide1, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleblockrect2nda);
                tf.Alignment = XParagraphAlignment.Left;
                string sideTitle = "Back Elevation";
                tf.DrawString(sideTitle, _BoldFont_Arial12, new XSolidBrush(XBlack), titleblockrect2nda, XStringFormats.TopLeft);
                System.Drawing.Image newImage = (System.Drawing.Image)elevView.ElevationImages.Values.ToList()[1];
                System.Drawing.Image origImage = (System.Drawing.Image)elevView.OriginalImages.Values.ToList()[1];

                side2X = baseSide2X;
                side2Y = baseSide2Y;
                side2Width = newImage.Width / 4;
                side2Height = newImage.Height / 4;


                // The back view repeats the front's two-pass fit and centring in its own cell,
                // using the same 293 by 220 limits.
                if (side2Height > baseYSide1)
                {
                    var ratio = (double)side2Width / (double)side2Height;
                    side2Height = baseYSide1;
                    side2Width = (int)(side2Height * ratio);
                }

                if (side2Width > baseXSide1)
                {
                    var ratio = (double)side2Width / (double)side2Height;
                    side2Width = baseXSide1;
                    side2Height = (int)(side2Width / ratio);

                }

                if (baseXSide1 > side2Width)
                {
                    double Space = ((double)baseXSide1 - (double)side2Width) / 2;
                    side2X += (int)Space;
                }

                if (baseYSide1 > side2Height)
                {
                    double Space = ((double)baseYSide1 - (double)side2Height) / 2;
                    side2Y += (int)Space;
                }

                if (ratioAdjustedHeight == 0) ratioAdjustedHeight = side2Height;


                XImage image;

                image = FromGdiPlusImage(origImage);
                gfx.DrawImage(image, side2X, side2Y, side2Width, side2Height);

                // Draw Border on Edge of Images - only for adjusting page size
                if (drawBorderImages) drawBorder = true;
                if (drawBorder)
                {
                    XSize cornerSizeImg = new XSize(1, 1);
                    XRect boundaryRectImgs = new XRect(side2X, side2Y, side2Width, side2Height);
                    XPen boundaryPenImgs = new XPen(XLTGray, 1 * 1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectImgs, cornerSizeImg);

                    XSize cornerSizeBorder = new XSize(1, 1);
                    XRect boundaryRectBorder = new XRect(baseSide2X, baseSide2Y, baseXSide1, baseYSide1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectBorder, cornerSizeBorder);
                }
                if (drawBorderImages) drawBorder = false;

            }
            #endregion

            #region Add ends of structures

            #region Add Left image

            if (elevView.ElevationImages.Values.ToList()[2] != null)
            {
                XRect titleblockrect1stb = new XRect(baseEnd1X, baseEnd1Y - 14, baseXSide1, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleblockrect1stb);
                tf.Alignment = XParagraphAlignment.Left;
                string sideTitle = "Left Elevation";
                tf.DrawString(sideTitle, _BoldFont_Arial12, new XSolidBrush(XBlack), titleblockrect1stb, XStringFormats.TopLeft);
                System.Drawing.Image newImage = (System.Drawing.Image)elevView.ElevationImages.Values.ToList()[2];
                // As with the front, the elevation image sets the size and the original image is
                // what gets drawn.
                System.Drawing.Image origImage = (System.Drawing.Image)elevView.OriginalImages.Values.ToList()[2];
                end1X = baseEnd1X;
                end1Y = baseEnd1Y;
                end1Width = newImage.Width / 4;
                end1Height = newImage.Height / 4;

                // The end views take the front (or back) view's fitted height and keep their own
                // aspect ratio. A wide end view is narrowed to the 293 point cell width. If the
                // front and back images were both null, the height is 0 and the view draws with no
                // size.
                var ratio1 = (double)end1Width / (double)end1Height;
                end1Height = (int)ratioAdjustedHeight; // make same as front or back
                end1Width = (int)(end1Height * ratio1);
                // Example: with a front height of 146 and an 800 by 1000 left image (200 by 250,
                // ratio 0.8), the view becomes 116 by 146. A ratio of 3 would give 438, which is
                // cut back to 293 with height 97.
                if (end1Width > baseXEnd1)
                {
                    end1Width = baseXEnd1;
                    end1Height = (int)(end1Width / ratio1);
                }

                // Centring only applies when the view is smaller than the cell.
                if (baseXEnd1 > end1Width)
                {
                    double Space = ((double)baseXEnd1 - (double)end1Width) / 2;
                    // Continuing the 116 by 146 example, x moves by (293 - 116) / 2 = 88 to 168,
                    // and y below moves by 37 to 357.
                    end1X += (int)Space;
                }

                if (baseYEnd1 > end1Height)
                {
                    double Space = ((double)baseYEnd1 - (double)end1Height) / 2;
                    end1Y += (int)Space;
                }


                XImage image;

                image = FromGdiPlusImage(origImage);
                gfx.DrawImage(image, end1X, end1Y, end1Width, end1Height);

                // Draw Border on Edge of Images - only for adjusting page size
                if (drawBorderImages) drawBorder = true;
                if (drawBorder)
                {
                    XSize cornerSizeImg = new XSize(1, 1);
                    XRect boundaryRectImgs = new XRect(end1X, end1Y, end1Width, end1Height);
                    XPen boundaryPenImgs = new XPen(XLTGray, 1 * 1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectImgs, cornerSizeImg);

                    XSize cornerSizeBorder = new XSize(1, 1);
                    XRect boundaryRectBorder = new XRect(baseEnd1X, baseEnd1Y, baseXEnd1, baseYEnd1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectBorder, cornerSizeBorder);
                }
                if (drawBorderImages) drawBorder = false;
            }
            #endregion

            #region Add Right image

            // The right view is sized and centred like the left one, but in the cell at (415,
            // 320).
            if (elevView.ElevationImages.Values.ToList()[3] != null)
            {
                XRect titleblockrect2ndb = new XRect(baseEnd2X, baseEnd2Y - 14, baseXSide1, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleblockrect2ndb);
                tf.Alignment = XParagraphAlignment.Left;
                string sideTitle = "Right Elevation";
                tf.DrawString(sideTitle, _BoldFont_Arial12, new XSolidBrush(XBlack), titleblockrect2ndb, XStringFormats.TopLeft);
                System.Drawing.Image newImage = (System.Drawing.Image)elevView.ElevationImages.Values.ToList()[3];
                System.Drawing.Image origImage = (System.Drawing.Image)elevView.OriginalImages.Values.ToList()[3];

                end2X = baseEnd2X;
                end2Y = baseEnd2Y;
                end2Width = newImage.Width / 4;
                end2Height = newImage.Height / 4;

                // The right view matches the left: its height is the front (or back) view's fitted height,
                // and its width follows its own ratio.
                var ratio1 = (double)end2Width / (double)end2Height;
                end2Height = (int)ratioAdjustedHeight; // make same as front or back
                end2Width = (int)(end2Height * ratio1);
                // baseXEnd1 equals the side cell width, so a wide right view is narrowed to 293
                // and its height recomputed from its own ratio.
                if (end2Width > baseXEnd1)
                {
                    end2Width = baseXEnd1;
                    end2Height = (int)(end2Width / ratio1);
                }

                if (baseXEnd1 > end2Width)
                {
                    double Space = ((double)baseXEnd1 - (double)end2Width) / 2;
                    end2X += (int)Space;
                }

                if (baseYEnd1 > end2Height)
                {
                    double Space = ((double)baseYEnd1 - (double)end2Height) / 2;
                    end2Y += (int)Space;
                }


                XImage image;

                image = FromGdiPlusImage(origImage);
                gfx.DrawImage(image, end2X, end2Y, end2Width, end2Height);

                // Draw Border on Edge of Images - only for adjusting page size
                if (drawBorderImages) drawBorder = true;
                if (drawBorder)
                {
                    XSize cornerSizeImg = new XSize(1, 1);
                    XRect boundaryRectImgs = new XRect(end2X, end2Y, end2Width, end2Height);
                    XPen boundaryPenImgs = new XPen(XLTGray, 1 * 1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectImgs, cornerSizeImg);

                    XSize cornerSizeBorder = new XSize(1, 1);
                    XRect boundaryRectBorder = new XRect(baseEnd2X, baseEnd2Y, baseXEnd1, baseYEnd1);
                    gfx.DrawRoundedRectangle(boundaryPenImgs, boundaryRectBorder, cornerSizeBorder);
                }
                if (drawBorderImages) drawBorder = false;
            }

            #endregion


            #endregion


            #region Add Structure #

            // Footer labels sit in a column at x 17 with their values at x 95, on 11 point rows at
            // y 742, 755 and 768; 742 is written as 772 - 30.
            XRect structurenum = new XRect(17 + widthOffset, -30 + 772 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenum);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), structurenum, XStringFormats.TopLeft);

            XRect structurenumb = new XRect(95 + widthOffset, -30 + 772 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenumb);
            tf.Alignment = XParagraphAlignment.Left;
            // The structure number is read from the associated design tab, whereas the bugs read
            // elevView.dt.
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), structurenumb, XStringFormats.TopLeft);

            #endregion

            #region Add Project #

            XRect structurenum2 = new XRect(17 + widthOffset, 755 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenum2);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), structurenum2, XStringFormats.TopLeft);

            XRect structurenumb2 = new XRect(95 + widthOffset, 755 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenumb2);
            tf.Alignment = XParagraphAlignment.Left;
            // The project number comes from the same ProjectProperties singleton as the project
            // name in the title.
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), structurenumb2, XStringFormats.TopLeft);

            #endregion

            #region Add Date

            XRect structurenum3 = new XRect(17 + widthOffset, 768 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenum3);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), structurenum3, XStringFormats.TopLeft);

            XRect structurenumb3 = new XRect(95 + widthOffset, 768 + heightOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenumb3);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats with the current culture, so the date layout follows the
            // machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), structurenumb3, XStringFormats.TopLeft);
            #endregion

            #region Add Logo

            // The logo is loaded from _LogoPath only here, after the page has already been added
            // to the document and drawn on.
            XImage logo = XImage.FromFile(_LogoPath);
            // The logo is placed at x 1085 (1045 + 40) and y 740, and its size comes from
            // _LogoWidth and _LogoHeight. With the frame's right edge at 1215 and bottom at 783, a
            // logo wider than 130 or taller than 43 points would cross the frame.
            gfx.DrawImage(logo, 1045 + widthOffset + 40, 740 + heightOffset, _LogoWidth, _LogoHeight);

            #endregion


            // This is the same page object already appended to document, so the caller does not
            // add it again.
            return page;
        }
    }
}
