/*
 * Lays out one 36 by 24 inch PDF page holding four elevation views of a design, plus a title,
 * product bugs, a footer and a logo. PDFsharp measures in points at 72 per inch, so the 2592 by
 * 1728 page size gives that sheet. The views fill a two by two grid of 293 by 220 cells, and each
 * one has a caption above it. The front view is fitted to its cell first, and its final height is
 * then given to the left and right views. Every call writes the static _MainWindow and _LogoPath
 * fields, and each view block that runs leaves the shared drawBorder field false.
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
        public static PdfPage Create4Elevation36x24(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;
            // The logo file is picked by comparing the upper-cased user class with one fixed name,
            // so the match ignores the case of the stored value.
            string filename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // SupportPath is joined to the relative part with no separator, so it must already end
            // with a backslash.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", filename);
            // The page is appended to the caller's document here, so it stays in the document even
            // if drawing fails further down.
            PdfPage page = document.AddPage();
            page.Width = 2592;
            page.Height = 1728;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            //Draws PunchMargin
            double printMarginX = 10;
            double printMarginY = 10;
            XPen xp = new XPen(XBlack, 1);
            XSize xs = new XSize(8, 8);
            // The outer border starts at 20,20 and is 2550 by 1688, so its right edge is at 2570
            // and its bottom at 1708. That leaves about 20 points inside each page edge.
            XRect r = new XRect(Convert.ToInt32(10 + printMarginX), Convert.ToInt32(10 + printMarginY), 2550, 1688);
            gfx.DrawRoundedRectangle(xp, r, xs);

            //Project Name
            XFont BoldFont_Arial24 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24.0, XFontStyleEx.Regular);
            XRect titleRect = new XRect(17 + printMarginX, 20 + printMarginY, 365, 18);
            // The transparent fill leaves no visible mark. Only the text drawn into the rectangle
            // shows.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect);
            tf.Alignment = XParagraphAlignment.Left;
            string titlenocrlf = ProjectProperties.Instance.ProjectName;
            tf.DrawString(titlenocrlf, BoldFont_Arial24, new XSolidBrush(XBlack), titleRect, XStringFormats.TopLeft);

            //Draws System Type bug
            int rightbugsetx = 2165;
            // The same base point places the product bugs at the top right, the logo at the bottom
            // right and the footer rows at the bottom left.
            int rightbugsety = 1657;
            if (elevView.ProductType != "Site_Furnishings")
            {
                // At x 2165 + 300 + 10 = 2475 and y 30, the system type bug sits in the top right
                // corner. It is not drawn for the Site_Furnishings product type.
                CreateSystemTypeBug((int)(rightbugsetx + 300 + printMarginX), (int)(20 + printMarginY), elevView.dt.KCD_Data.SystemType, gfx, tf);
            }
            //Draws Age Range bug
            if (elevView.ProductType != "Site_Furnishings")
            {
                // The age range bug is placed 47 points to the right of the system type bug, at x
                // 2522.
                CreateAgeRangeBug((int)(rightbugsetx + 300 + 47 + printMarginX), (int)(20 + printMarginY), elevView.dt.KCD_Data.AgeRange, gfx, tf);
            }
            //Set Front Elevation image locataion
            int imagexstart = 0;
            int imageystart = 0;
            int imagewidth = 293;
            // The caption of each view uses this 293 width, and each cell's border uses both
            // values.
            int imageheight = 220;

            //The X and Y of the frame around the model
            int framex = 80;
            int framey = 75;

            //The Frame around the model
            int framewidth = framex + 335;
            // Despite their names, these two values are the left edge of the right column (80 +
            // 335 = 415) and the top edge of the lower row (75 + 245 = 320).
            int framehight = framey + 245;

            //The setting for the new Height and width after scaling
            double newimagewidth = 0;
            double newimageheight = 0;
            // This is filled only by the front view block. The left and right views read it later
            // to match the front view's height. If the front view is missing it stays 0, and the
            // side views are then drawn at zero size.
            double newYHeight = 0;

            // Because this is true, each view sets drawBorder to true before its border check and
            // false after it. So the borders always draw, and the field's earlier value is lost.
            bool forceBorder = true;

            //Draws Front elevation view
            if (elevView.ElevationImages.Values.ToList()[0] != null)
            {
                XRect framename = new XRect(framex, framey - 14, imagewidth, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), framename);
                tf.Alignment = XParagraphAlignment.Left;
                string temp = "Front Elevation";
                tf.DrawString(temp, _BoldFont_Arial12, new XSolidBrush(XBlack), framename, XStringFormats.TopLeft);

                var img = elevView.ElevationImages.Values.ToList()[0];
                // The size is worked out from the ElevationImages entry, but the picture drawn
                // comes from OriginalImages at the same position. The original image is scaled to
                // that size.
                var viewPortImage = elevView.OriginalImages.Values.ToList()[0];

                imagexstart = framex;
                imageystart = framey;

                // The view starts at a quarter of the source size, then is shrunk to fit the 293
                // by 220 cell with its ratio kept. For example, 1600 by 1200 gives 400 by 300. The
                // height is over 220, so it becomes 220 and the width becomes (int)(220 × 1.333) =
                // 293.
                newimagewidth = img.Width / 4;
                newimageheight = img.Height / 4;
                if (newimageheight > imageheight)
                {
                    double tempw = newimagewidth / newimageheight;
                    newimageheight = imageheight;
                    newimagewidth = (int)(newimageheight * tempw);
                }
                // The width check runs after the height check, so a view that is still too wide
                // shrinks again. For example, 500 by 200 becomes 293 wide and (int)(293 / 2.5) =
                // 117 high.
                if (newimagewidth > imagewidth)
                {
                    double temph = newimagewidth / newimageheight;
                    newimagewidth = imagewidth;
                    newimageheight = (int)(newimagewidth / temph);
                }
                if (imagewidth > newimagewidth)
                {
                    // The subtraction is all int, so halving it rounds down. For 117 high, the
                    // view moves down (220 − 117) / 2 = 51 points to sit centred in its cell.
                    double ovr = (imagewidth - (int)newimagewidth) / 2;
                    imagexstart = imagexstart + (int)ovr;
                }
                if (imageheight > newimageheight)
                {
                    double ovr = (imageheight - (int)newimageheight) / 2;
                    imageystart = imageystart + (int)ovr;
                }

                // The front view's fitted height is stored here, and the left and right views take
                // it in place of their own fit.
                newYHeight = (int)newimageheight;

                XImage ximg = FromGdiPlusImage(viewPortImage);
                gfx.DrawImage(ximg, imagexstart, imageystart, (int)newimagewidth, (int)newimageheight);

                //Draws frame around front elevation
                if (forceBorder) drawBorder = true;
                // The inner border follows the drawn view, and the outer one outlines the full
                // cell. They differ only where the view was centred with a gap.
                if (drawBorder)
                {
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(imagexstart, imageystart, (int)newimagewidth, (int)newimageheight), new XSize(1, 1));
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(framex, framey, imagewidth, imageheight), new XSize(1, 1));
                }
                if (forceBorder) drawBorder = false;
            }

            //Draws back elevation view
            if (elevView.ElevationImages.Values.ToList()[1] != null)
            {
                XRect framename = new XRect(framewidth, framey - 14, imagewidth, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), framename);
                tf.Alignment = XParagraphAlignment.Left;
                string temp = "Back Elevation";
                tf.DrawString(temp, _BoldFont_Arial12, new XSolidBrush(XBlack), framename, XStringFormats.TopLeft);

                var img = elevView.ElevationImages.Values.ToList()[1];
                var viewPortImage = elevView.OriginalImages.Values.ToList()[1];

                // The back view goes in the right column of the top row. It uses the same fit and
                // centring as the front view, but its height is not stored.
                imagexstart = framewidth;
                imageystart = framey;

                newimagewidth = img.Width / 4;
                newimageheight = img.Height / 4;
                if (newimageheight > imageheight)
                {
                    double tempw = newimagewidth / newimageheight;
                    newimageheight = imageheight;
                    newimagewidth = (int)(newimageheight * tempw);
                }
                if (newimagewidth > imagewidth)
                {
                    double temph = newimagewidth / newimageheight;
                    newimagewidth = imagewidth;
                    newimageheight = (int)(newimagewidth / temph);
                }
                if (imagewidth > newimagewidth)
                {
                    double ovr = (imagewidth - (int)newimagewidth) / 2;
                    imagexstart = imagexstart + (int)ovr;
                }
                if (imageheight > newimageheight)
                {
                    double ovr = (imageheight - (int)newimageheight) / 2;
                    imageystart = imageystart + (int)ovr;
                }

                XImage ximg = FromGdiPlusImage(viewPortImage);
                gfx.DrawImage(ximg, imagexstart, imageystart, (int)newimagewidth, (int)newimageheight);

                //Draws frame around back elevation
                if (forceBorder) drawBorder = true;
                if (drawBorder)
                {
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(imagexstart, imageystart, (int)newimagewidth, (int)newimageheight), new XSize(1, 1));
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(framewidth, framey, imagewidth, imageheight), new XSize(1, 1));
                }
                if (forceBorder) drawBorder = false;
            }

            //Draws left elevation view
            if (elevView.ElevationImages.Values.ToList()[2] != null)
            {
                // The caption is 14 points high, so it sits just above the lower row, which starts
                // at y 320.
                XRect framename = new XRect(framex, framehight - 14, imagewidth, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), framename);
                tf.Alignment = XParagraphAlignment.Left;
                string temp = "Left Elevation";
                tf.DrawString(temp, _BoldFont_Arial12, new XSolidBrush(XBlack), framename, XStringFormats.TopLeft);

                var img = elevView.ElevationImages.Values.ToList()[2];
                var viewPortImage = elevView.OriginalImages.Values.ToList()[2];

                imagexstart = framex;
                imageystart = framehight;

                newimagewidth = img.Width / 4;
                newimageheight = img.Height / 4;

                // The left and right views skip the fit-to-cell step. They take the front view's
                // height and keep their own ratio, so the side views match the front view's
                // height. A view wider than 293 is narrowed to fit it.
                double orginalRatio = newimagewidth / newimageheight;

                // For example, with a front height of 220, a side view of 800 by 1000 becomes 200
                // by 250 with a ratio of 0.8. It is then drawn 176 wide and moved right (293 −
                // 176) / 2 = 58 points.
                newimageheight = (int)newYHeight;
                newimagewidth = (int)(newimageheight * orginalRatio);
                if (newimagewidth > imagewidth)
                {
                    newimagewidth = imagewidth;
                    newimageheight = (int)(newimagewidth / orginalRatio);
                }

                if (imagewidth > newimagewidth)
                {
                    double ovr = (imagewidth - (int)newimagewidth) / 2;
                    imagexstart = imagexstart + (int)ovr;
                }
                if (imageheight > newimageheight)
                {
                    double ovr = (imageheight - (int)newimageheight) / 2;
                    imageystart = imageystart + (int)ovr;
                }

                XImage ximg = FromGdiPlusImage(viewPortImage);
                gfx.DrawImage(ximg, imagexstart, imageystart, (int)newimagewidth, (int)newimageheight);

                //Draws frame around left elevation
                if (forceBorder) drawBorder = true;
                if (drawBorder)
                {
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(imagexstart, imageystart, (int)newimagewidth, (int)newimageheight), new XSize(1, 1));
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(framex, framehight, imagewidth, imageheight), new XSize(1, 1));
                }
                if (forceBorder) drawBorder = false;
            }

            //Draws right elevation view
            if (elevView.ElevationImages.Values.ToList()[3] != null)
            {
                XRect framename = new XRect(framewidth, framehight - 14, imagewidth, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), framename);
                tf.Alignment = XParagraphAlignment.Left;
                string temp = "Right Elevation";
                tf.DrawString(temp, _BoldFont_Arial12, new XSolidBrush(XBlack), framename, XStringFormats.TopLeft);

                var img = elevView.ElevationImages.Values.ToList()[3];
                var viewPortImage = elevView.OriginalImages.Values.ToList()[3];

                imagexstart = framewidth;
                imageystart = framehight;

                newimagewidth = img.Width / 4;
                newimageheight = img.Height / 4;

                double orginalRatio = newimagewidth / newimageheight;

                // Same rule as the left view. For example, a view of 2400 by 600 gives a ratio of
                // 4, so a height of 220 would make it 880 wide. It is held to 293 wide and
                // (int)(293 / 4) = 73 high, then centred down by 73 points.
                newimageheight = (int)newYHeight;
                newimagewidth = (int)(newimageheight * orginalRatio);
                if (newimagewidth > imagewidth)
                {
                    newimagewidth = imagewidth;
                    newimageheight = (int)(newimagewidth / orginalRatio);
                }

                if (imagewidth > newimagewidth)
                {
                    double ovr = (imagewidth - (int)newimagewidth) / 2;
                    imagexstart = imagexstart + (int)ovr;
                }
                if (imageheight > newimageheight)
                {
                    double ovr = (imageheight - (int)newimageheight) / 2;
                    imageystart = imageystart + (int)ovr;
                }

                XImage ximg = FromGdiPlusImage(viewPortImage);
                gfx.DrawImage(ximg, imagexstart, imageystart, (int)newimagewidth, (int)newimageheight);

                //Draws frame around right elevation
                if (forceBorder) drawBorder = true;
                if (drawBorder)
                {
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(imagexstart, imageystart, (int)newimagewidth, (int)newimageheight), new XSize(1, 1));
                    gfx.DrawRoundedRectangle(new XPen(XLTGray, 1), new XRect(framewidth, framehight, imagewidth, imageheight), new XSize(1, 1));
                }
                if (forceBorder) drawBorder = false;
            }

            //Structure # Text
            XRect structurenobug = new XRect(17 + printMarginX, rightbugsety + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structurenobug);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), structurenobug, XStringFormats.TopLeft);

            //Structure # Db
            XRect structureno = new XRect(95 + printMarginX, rightbugsety + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structureno);
            tf.Alignment = XParagraphAlignment.Left;
            // The structure number comes from the view's associated design tab, while the bugs
            // above read the dt object's data.
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), structureno, XStringFormats.TopLeft);

            //Project # Text
            XRect projectnobug = new XRect(17 + printMarginX, rightbugsety + 10 + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectnobug);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), projectnobug, XStringFormats.TopLeft);

            //Project # Db
            XRect projectno = new XRect(95 + printMarginX, rightbugsety + 10 + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectno);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), projectno, XStringFormats.TopLeft);

            //Drawing Date Text
            XRect drawingdatebug = new XRect(17 + printMarginX, rightbugsety + 21 + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), drawingdatebug);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), drawingdatebug, XStringFormats.TopLeft);

            //Drawing Date Db
            XRect drawingdate = new XRect(95 + printMarginX, rightbugsety + 21 + printMarginY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), drawingdate);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString uses the current culture, so the order of day and month follows
            // the machine's settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), drawingdate, XStringFormats.TopLeft);

            //Draws Logo
            // Reads the file on every call. A missing logo file makes the whole page fail.
            XImage img3 = XImage.FromFile(_LogoPath);
            // The logo lands at x 2165 + 220 + 10 + 40 = 2435 and y 1657 − 8 + 10 = 1659, to the
            // right of the footer line. _LogoWidth and _LogoHeight set its size, whatever the size
            // of the file itself.
            gfx.DrawImage(img3, rightbugsetx + 220 + printMarginX + 40, rightbugsety - 8 + printMarginY, _LogoWidth, _LogoHeight);

            // The graphics object is not disposed before the page is returned, so the caller gets
            // the page with all its drawing in place.
            return page;
        }
    }
}
