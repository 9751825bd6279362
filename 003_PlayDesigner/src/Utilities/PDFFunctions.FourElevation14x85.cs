/*
 * Builds one 14 by 8.5 inch landscape PDF page that shows up to four elevation views of a
 * structure in a two-by-two grid. The page also carries the project name, system-type and
 * age-range badges, a footer with structure number, project number and date, and a logo. Each
 * view's box is sized from its elevation image at a quarter of its pixel size, fitted into a 293
 * by 220 point cell and centred there, and the matching original image is drawn into that box. The
 * front view's final height is kept so the left and right views can be scaled to match it. Fonts,
 * colours, logo sizes and the drawBorder flag are static members of the partial class shared
 * across its methods.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Drawing;
using System.Linq;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Adds a page to document, draws onto it and returns it, so the page is already part of
        /// document when returned. ElevationImages and OriginalImages must each hold at least four
        /// values, since entries 0 to 3 are read by position as front, back, left and right. A null
        /// ElevationImages entry skips that view's title and picture.
        /// </summary>
        public static PdfPage Create4Elevation14x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime,
            PdfDocument document)
        {
            // The window and the logo path are kept in static fields, so they stay set after this
            // call returns.
            _MainWindow = mw;
            // One of two logo files is chosen from the upper-cased user class, and its path is
            // built under the support folder's Images directory.
            string logoFile = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            _LogoPath = mw.SupportPath + $"Images\\{logoFile}";

            double RectDelta1 = 72;

            PdfPage page = document.AddPage();
            // PDF units are points at 72 per inch, so the page is 1008 by 612 points.
            page.Width = 14 * 72;
            page.Height = 8.5 * 72;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            XColor vcvWhite = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor vcvBlack = new XColor() { A = 255, R = 0, G = 0, B = 0 };

            // These offsets are added to most positions to shift the layout as a whole; at zero
            // everything sits at the fixed coordinates below.
            double horiz_adjust = 0;
            double vert_adjust = 0;

            XPen border = new XPen(XBlack, 1.00);
            XSize xsize1 = new XSize(8, 8);

            int DbordX = Convert.ToInt32(10 + horiz_adjust);
            int DbordY = Convert.ToInt32(10 + vert_adjust);

            // Page border is 990 by 590 from (10,10), leaving 10 points left and top, 8 right and
            // 12 bottom on the 1008 by 612 page.
            XRect drawingBorder = new XRect(DbordX,
                DbordY, 990, 590);
            gfx.DrawRoundedRectangle(border, drawingBorder, xsize1);

            XRect xrectStructName = new XRect(17 + horiz_adjust, 20 + vert_adjust, 365, 18);
            // The rectangle is filled with a transparent brush, so it leaves no visible mark
            // before the text is drawn into it.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectStructName);
            tf.Alignment = XParagraphAlignment.Left;
            string sName = ProjectProperties.Instance.ProjectName;
            tf.DrawString(sName, _BoldFont_Arial14, new XSolidBrush(XBlack), xrectStructName, XStringFormats.TopLeft);

            var bugX = 628;
            // Both badges are drawn only for products other than site furnishings, at x 908 and
            // 953 along the top edge.
            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((int) (bugX + 280 + horiz_adjust), (int) (20 + vert_adjust), elevView.dt.KCD_Data.SystemType,
                    gfx, tf);
            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((int) (bugX + 325 + horiz_adjust), (int) (20 + vert_adjust), elevView.dt.KCD_Data.AgeRange,
                    gfx, tf);

            int bmpX = 0;
            int bmpY = 0;
            int newW = 0;
            int newH = 0;
            // Every view is fitted inside a cell of this size in points.
            int maxW = 293;
            int maxH = 220;

            // Cell top-left corners are front (80,75), back (415,75), left (80,320) and right
            // (415,320); each title sits in a 14-point strip just above its cell.
            int scoreX = 80;
            int scoreY = 75;

            int scoreX2 = scoreX + 335;
            int scoreY2 = scoreY + 245;

            // origHeight is only set by the front view and stays 0 without one, which tells the
            // left and right views to fall back to their own cell limit.
            double origWidth = 0;
            double origHeight = 0;

            bool debugImageOrig = true;

            if (elevView.ElevationImages.Values.ToList()[0] != null)
            {
                XRect xrectTitle1 =
                    new XRect(scoreX + horiz_adjust, (scoreY - 14) + vert_adjust, maxW, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectTitle1);
                tf.Alignment = XParagraphAlignment.Left;
                string title1 = "Front Elevation";
                tf.DrawString(title1, _BoldFont_Arial12, new XSolidBrush(XBlack), xrectTitle1, XStringFormats.TopLeft);

                Image bi = elevView.ElevationImages.Values.ToList()[0];
                Image biOrig = elevView.OriginalImages.Values.ToList()[0];
                bmpX = scoreX;
                bmpY = scoreY;
                // Each view starts at a quarter of its pixel size; an image 1600 by 1200 gives 400
                // by 300.
                newW = (bi.Width / 4);
                newH = (bi.Height / 4);
                // Height is capped first, then width, each time keeping the aspect ratio. For 400
                // by 300 the ratio is 1.333, so height becomes 220 and width (int)293.3 = 293,
                // which passes the width check.
                if (newH > maxH)
                {
                    double ratio = (double)newW / (double)newH;
                    newH = maxH;
                    newW = (int)(newH * ratio);
                }

                if (newW > maxW)
                {
                    double ratio = (double)newW / (double)newH;
                    newW = maxW;
                    newH = (int)(newW / ratio);
                }

                // Leftover space is split evenly to centre the box in the cell. An 800 by 1200
                // image gives 200 by 300, then 146 by 220, so xOffset is (293-146)/2 = 73.5 and
                // bmpX becomes 80+73 = 153.
                if (maxW > newW)
                {
                    var xOffset = (maxW - newW) / 2.00;
                    bmpX += (int) (xOffset);
                }

                if (maxH > newH)
                {
                    double yOffset = (maxH - newH) / 2.00;
                    bmpY += (int) (yOffset);
                }

                // The front view's final size is recorded for the left and right views below.
                origWidth = newW;
                origHeight = newH;

                // The box was sized from the elevation image, but the matching original image is
                // the one drawn, stretched into that box.
                XImage xImage1 = FromGdiPlusImage(biOrig);
                gfx.DrawImage(xImage1, bmpX, bmpY, newW, newH);

                // While drawBorder is set, light gray outlines go around both the drawn image and
                // its full cell; with debugImageOrig true the shared flag is switched on here and
                // turned off after the outlines.
                if (debugImageOrig) drawBorder = true;
                if (drawBorder)
                {
                    XSize xsize2 = new XSize(1, 1);
                    XRect imageBorder1 = new XRect(bmpX, bmpY, newW,
                        newH);
                    XPen border1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(border1, imageBorder1, xsize2);

                    XSize xsize3 = new XSize(1, 1);
                    XRect imageBorder4 = new XRect(scoreX, scoreY, maxW, maxH);
                    gfx.DrawRoundedRectangle(border1, imageBorder4, xsize3);
                }

                if (debugImageOrig) drawBorder = false;
            }

            // The back view is sized and placed like the front, in the right-hand top cell, but
            // does not record its size.
            if (elevView.ElevationImages.Values.ToList()[1] != null)
            {
                XRect xrectTitle2 = new XRect(scoreX2 + horiz_adjust, (scoreY - 14) + vert_adjust, maxW,
                    14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectTitle2);
                tf.Alignment = XParagraphAlignment.Left;
                string title2 = "Back Elevation";
                tf.DrawString(title2, _BoldFont_Arial12, new XSolidBrush(XBlack), xrectTitle2, XStringFormats.TopLeft);

                Image bi2 = elevView.ElevationImages.Values.ToList()[1];
                Image biOrig = elevView.OriginalImages.Values.ToList()[1];
                bmpX = scoreX2;
                bmpY = scoreY;
                newW = (bi2.Width / 4);
                newH = (bi2.Height / 4);
                if (newH > maxH)
                {
                    double ratio = (double)newW / (double)newH;
                    newH = maxH;
                    newW = (int)(newH * ratio);
                }

                if (newW > maxW)
                {
                    double ratio = (double)newW / (double)newH;
                    newW = maxW;
                    newH = (int)(newW / ratio);
                }

                if (maxW > newW)
                {
                    var xOffset = (maxW - newW) / 2.00;
                    bmpX += (int) (xOffset);
                }

                if (maxH > newH)
                {
                    double yOffset = (maxH - newH) / 2.00;
                    bmpY += (int) (yOffset);
                }

                XImage xImage2 = FromGdiPlusImage(biOrig);
                gfx.DrawImage(xImage2, bmpX, bmpY, newW, newH);

                if (debugImageOrig) drawBorder = true;
                if (drawBorder)
                {
                    XSize xsize2 = new XSize(1, 1);
                    XRect imageBorder2 = new XRect(bmpX, bmpY, newW,
                        newH);
                    XPen border2 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(border2, imageBorder2, xsize2);

                    XSize xsize3 = new XSize(1, 1);
                    XRect imageBorder5 =
                        new XRect(scoreX2, scoreY, maxW, maxH);
                    gfx.DrawRoundedRectangle(border2, imageBorder5, xsize3);
                }

                if (debugImageOrig) drawBorder = false;
            }

            // The left view fills the lower-left cell, with its height taken from the front view
            // when there is one.
            if (elevView.ElevationImages.Values.ToList()[2] != null)
            {
                XRect xrectTitle3 = new XRect(scoreX + horiz_adjust, (scoreY2 - 14) + vert_adjust, maxW, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectTitle3);
                tf.Alignment = XParagraphAlignment.Left;
                string title3 = "Left Elevation";
                tf.DrawString(title3, _BoldFont_Arial12, new XSolidBrush(XBlack), xrectTitle3, XStringFormats.TopLeft);

                Image bi3 = elevView.ElevationImages.Values.ToList()[2];
                Image biOrig = elevView.OriginalImages.Values.ToList()[2];
                bmpX = scoreX;
                bmpY = scoreY2;
                newW = (bi3.Width / 4);
                newH = (bi3.Height / 4);

                // When there is a front view, the left view takes its height and keeps its own
                // aspect ratio, so both rows line up in height; otherwise its height is capped at
                // the cell height. A view wider than the cell is narrowed to fit it.
                double ratio = (double)newW / (double)newH;
                // Example with a front height of 220: a 2000 by 800 image gives 500 by 200 and
                // ratio 2.5, so height 220 and width 550. That exceeds 293, so width becomes 293
                // and height (int)117.2 = 117, and the vertical offset (220-117)/2 = 51.5 moves
                // bmpY to 320+51 = 371.
                newH = origHeight > 0 ? (int)origHeight : Math.Min(newH, maxH);
                newW = (int)(newH * ratio);
                if (newW > maxW)
                {
                    newW = maxW;
                    newH = (int)(newW / ratio);
                }

                if (maxW > newW)
                {
                    var xOffset = (maxW - newW) / 2.00;
                    bmpX += (int) xOffset;
                }

                if (maxH > newH)
                {
                    double yOffset = (maxH - newH) / 2.00;
                    bmpY += (int) yOffset;
                }

                XImage xImage3 = FromGdiPlusImage(biOrig);
                gfx.DrawImage(xImage3, bmpX, bmpY, newW, newH);

                if (debugImageOrig) drawBorder = true;
                if (drawBorder)
                {
                    XSize xsize2 = new XSize(1, 1);
                    XRect imageBorder3 = new XRect(bmpX, bmpY, newW,
                        newH);
                    XPen border3 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(border3, imageBorder3, xsize2);

                    XSize xsize3 = new XSize(1, 1);
                    XRect imageBorder6 = new XRect(scoreX, scoreY2, maxW,
                        maxH);
                    gfx.DrawRoundedRectangle(border3, imageBorder6, xsize3);
                }

                if (debugImageOrig) drawBorder = false;
            }

            // The right view fills the lower-right cell with the same sizing rules as the left.
            if (elevView.ElevationImages.Values.ToList()[3] != null)
            {
                XRect xrectTitle4 = new XRect(scoreX2 + horiz_adjust,
                    (scoreY2 - 14) + vert_adjust,
                    maxW, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectTitle4);
                tf.Alignment = XParagraphAlignment.Left;
                string title4 = "Right Elevation";
                tf.DrawString(title4, _BoldFont_Arial12, new XSolidBrush(XBlack), xrectTitle4, XStringFormats.TopLeft);

                Image bi4 = elevView.ElevationImages.Values.ToList()[3];
                Image biOrig = elevView.OriginalImages.Values.ToList()[3];
                bmpX = scoreX2;
                bmpY = scoreY2;
                newW = (bi4.Width / 4);
                newH = (bi4.Height / 4);

                // Like the left view, the right view is scaled to the front view's height when
                // there is one, rather than to its own cell.
                double ratio = (double)newW / (double)newH;
                newH = origHeight > 0 ? (int)origHeight : Math.Min(newH, maxH);
                newW = (int)(newH * ratio);
                if (newW > maxW)
                {
                    newW = maxW;
                    newH = (int)(newW / ratio);
                }

                if (maxW > newW)
                {
                    var xOffset = (maxW - newW) / 2.00;
                    bmpX += (int) (xOffset);
                }

                if (maxH > newH)
                {
                    double yOffset = (maxH - newH) / 2.00;
                    bmpY += (int) (yOffset);
                }

                XImage xImage4 = FromGdiPlusImage(biOrig);
                gfx.DrawImage(xImage4, bmpX, bmpY, newW, newH);

                if (debugImageOrig) drawBorder = true;
                if (drawBorder)
                {
                    XSize xsize2 = new XSize(1, 1);
                    XRect imageBorder4 = new XRect(bmpX, bmpY, newW,
                        newH);
                    XPen border4 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(border4, imageBorder4, xsize2);

                    XSize xsize3 = new XSize(1, 1);
                    XRect imageBorder6 = new XRect(scoreX2, scoreY2,
                        maxW, maxH);
                    gfx.DrawRoundedRectangle(border4, imageBorder6, xsize3);
                }

                if (debugImageOrig) drawBorder = false;
            }

            // Footer holds three label and value rows at y 562, 572 and 583; labels are bold at x
            // 17 and values regular at x 95, each in an 80 by 11 box.
            XRect xrectSet = new XRect(17 + horiz_adjust, 562 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectSet);
            tf.Alignment = XParagraphAlignment.Left;
            string sSet = "STRUCTURE #";
            tf.DrawString(sSet, _BoldFont_Arial9, new XSolidBrush(XBlack), xrectSet, XStringFormats.TopLeft);

            XRect xrectSet2 = new XRect(95 + horiz_adjust, 562 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectSet2);
            tf.Alignment = XParagraphAlignment.Left;
            // The structure number is read from the associated design tab's data, while the badges
            // above read from elevView.dt.
            string sSet2 = elevView.AssociatedDesignTab.KCD_Data.StructureNumber;
            tf.DrawString(sSet2, _RegularFont_Arial9, new XSolidBrush(XBlack), xrectSet2, XStringFormats.TopLeft);

            XRect xrectProj = new XRect(17 + horiz_adjust, 572 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectProj);
            tf.Alignment = XParagraphAlignment.Left;
            string sProj = "PROJECT #";
            tf.DrawString(sProj, _BoldFont_Arial9, new XSolidBrush(XBlack), xrectProj, XStringFormats.TopLeft);

            XRect xrectProj2 = new XRect(95 + horiz_adjust, 572 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectProj2);
            tf.Alignment = XParagraphAlignment.Left;
            string sProj2 = ProjectProperties.Instance.ProjectNumber;
            tf.DrawString(sProj2, _RegularFont_Arial9, new XSolidBrush(XBlack), xrectProj2, XStringFormats.TopLeft);

            XRect xrectDate = new XRect(17 + horiz_adjust, 583 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectDate);
            tf.Alignment = XParagraphAlignment.Left;
            string sDate = "DATE";
            tf.DrawString(sDate, _BoldFont_Arial9, new XSolidBrush(XBlack), xrectDate, XStringFormats.TopLeft);

            XRect xrectDate2 = new XRect(95 + horiz_adjust, 583 + vert_adjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), xrectDate2);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats the date with the current culture's short date pattern.
            string sDate2 = ServerTime.ToShortDateString();
            tf.DrawString(sDate2, _RegularFont_Arial9, new XSolidBrush(XBlack), xrectDate2, XStringFormats.TopLeft);

            // Logo is loaded from the path set at the top and drawn at x 870, y 555 in the
            // bottom-right corner, at the class's fixed logo width and height.
            XImage xImage5 = XImage.FromFile(_LogoPath);
            gfx.DrawImage(xImage5, 830 + horiz_adjust +
                                   40,
                555 + vert_adjust, _LogoWidth, _LogoHeight);

            // The caller gets back the same page that AddPage already placed in document.
            return page;
        }
    }
}
