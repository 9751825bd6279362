/*
 * Draws two-elevation sheets as single PDF pages, one method for 17 by 11 inch paper and one for
 * 36 by 24 inch paper, each adding a page to the caller's document and returning it. Each method
 * follows the same path: rounded page border, project name, system-type and age-range badges, the
 * first elevation image centred on the page, a translucent band and a ground line under it, then
 * the logo. Both methods write the class's static _MainWindow and _LogoPath before drawing, so
 * each call overwrites what the previous call left. The logo path is read back at the end of the
 * same call. Only the first entry of each image dictionary is used.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using System.Windows.Media.Effects;
using Ionic.Zip;
using System.Xml.Serialization;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        /// <summary>
        /// PdfDocument.AddPage already attaches the page to the document, so the returned page
        /// needs no further adding; all drawing goes through one XGraphics made from it.
        /// </summary>
        public static PdfPage Create2Elevation17x11(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;

            // The user class is upper-cased first, so the match is case-insensitive. Any class
            // other than QUAVIVAN gets the rep logo. A null UserClass throws here.
            var logofilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

            // The path is joined by plain concatenation, so SupportPath must end with a separator
            // for the Images folder to resolve.
            _LogoPath = mw.SupportPath + $@"Images\{logofilename}";

            double dpi = 72;

            PdfPage page = document.AddPage();
            // At 72 points per inch, 1224 by 792 points is 17 by 11 inches.
            page.Width = 1224;
            page.Height = 792;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            XColor White = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor Black = new XColor { A = 255, R = 0, G = 0, B = 0 };
            double leftborder = 0;
            double topborder = 0;
            XPen pen = new XPen(XBlack, 1);
            XSize cornerradius = new XSize(8, 8);
            var top = Convert.ToInt32(10 + leftborder);
            var left = Convert.ToInt32(10 + topborder);
            // With zero borders the rectangle starts at (10, 10) and ends at (1215, 783), leaving
            // 9 points on the right and bottom of the 1224 by 792 page.
            var borderRect = new XRect(top, left, 1205, 773);

            gfx.DrawRoundedRectangle(pen, borderRect, cornerradius);

            XRect textrect = new XRect(17 + leftborder, 20 + topborder, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), textrect);
            tf.Alignment = XParagraphAlignment.Left;
            var projectname = ProjectProperties.Instance.ProjectName;
            // The title box is 365 by 18 points with its corner at (17, 20), so a long project
            // name is laid out within that width.
            tf.DrawString(projectname, _BoldFont_Arial14, new XSolidBrush(XBlack), textrect, XStringFormats.TopLeft);

            int systemTypeLeft = 1120;

            // Site furnishings get neither badge; otherwise the system type sits at x 1120 and the
            // age range 45 points to its right, both 20 points from the top.
            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug(Convert.ToInt32(systemTypeLeft + leftborder), Convert.ToInt32(20 + topborder), elevView.dt.KCD_Data.SystemType, gfx, tf);

            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug(Convert.ToInt32(systemTypeLeft + 45 + leftborder), Convert.ToInt32(20 + topborder), elevView.dt.KCD_Data.AgeRange, gfx, tf);



            int imageLeft = 0;
            int imageTop = 0;
            int imageWidth = 0;
            int imageHeight = 0;

            // First() throws on an empty dictionary. A null first entry skips the image, leaving
            // all four placement values at zero, so the lines below are drawn at the page's
            // top-left corner.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origImg = elevView.OriginalImages.Values.First();

                // Convert.ToInt32 rounds halves to even. For example, a 1001-point-wide image
                // gives (1224 - 1001) / 2 = 111.5, which becomes 112.
                imageLeft = Convert.ToInt32(((page.Width - (img.Width)) / 2));
                imageTop = Convert.ToInt32(((page.Height - (img.Height)) / 2));
                imageWidth = img.Width;
                imageHeight = img.Height;

                // The pixels come from the first original image, stretched into the size of the
                // first elevation image.
                XImage ximg = FromGdiPlusImage(origImg);
                gfx.DrawImage(ximg, imageLeft, imageTop, imageWidth, imageHeight);

                // drawBorder is a class-level switch shared by both page sizes.
                if (drawBorder)
                {
                    XSize cr = new XSize(8, 8);
                    var rect = new XRect(imageLeft, imageTop, imageWidth, imageHeight);
                    XPen xpen = new XPen(XLTGray, 1);

                    gfx.DrawRoundedRectangle(xpen, rect, cr);
                }
            }

            // Both lines are skipped when GroundPlaneLine is null, as on the single-elevation
            // sheets. With no correction the fence band is skipped, and the ground line falls
            // on the image's bottom edge.
            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                // The line sits the scaled correction above the image's bottom edge. With imageTop
                // 100, height 500 and correction 40, it is at y 560.
                double fenceline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

                XColor frose = new XColor { A = 120, R = 255, G = 255, B = 255 };

                // A 50.8-point pen centred 25.4 points below the line puts the band's top edge on
                // the line, so in the example it covers y 560 to 610.8. Its white colour has alpha
                // 120 of 255, so the image shows through.
                XPen fence = new XPen(frose, 50.8);

                gfx.DrawLine(fence, new XPoint(imageLeft - 1, (float)(fenceline + 25.4)), new XPoint((imageLeft + imageWidth + 1), (float)(fenceline + 25.4)));
            }

            // The line runs one point past each side of the image, from imageLeft - 1 to imageLeft
            // + imageWidth + 1.
            double grourndline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

            if (elevView.GroundPlaneLine != null)
            {
                // The pen width comes from the ground line object's StrokeThickness, so the line
                // keeps the thickness that object has.
                XPen groundline = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);

                gfx.DrawLine(groundline, new XPoint(imageLeft - 1, (float)grourndline), new XPoint((imageLeft + imageWidth + 1), (float)grourndline));
            }


            // The placement is recomputed from the same first images, so this pass draws at the
            // same coordinates as the one above.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origImg = elevView.OriginalImages.Values.First();

                imageLeft = Convert.ToInt32(((page.Width - (img.Width)) / 2));
                imageTop = Convert.ToInt32(((page.Height - (img.Height)) / 2));
                imageWidth = img.Width;
                imageHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origImg);
                gfx.DrawImage(ximg, imageLeft, imageTop, imageWidth, imageHeight);

                if (drawBorder)
                {
                    XSize cr = new XSize(8, 8);
                    var rect = new XRect(imageLeft, imageTop, imageWidth, imageHeight);
                    XPen xpen = new XPen(XLTGray, 1);

                    gfx.DrawRoundedRectangle(xpen, rect, cr);
                }
            }

            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double fenceline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

                XColor frose = new XColor { A = 120, R = 255, G = 255, B = 255 };

                XPen fence = new XPen(frose, 50.8);

                gfx.DrawLine(fence, new XPoint(imageLeft - 1, (float)(fenceline + 25.4)), new XPoint((imageLeft + imageWidth + 1), (float)(fenceline + 25.4)));
            }

            double grourndline2 = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

            if (elevView.GroundPlaneLine != null)
            {
                XPen groundline2 = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);

                gfx.DrawLine(groundline2, new XPoint(imageLeft - 1, (float)grourndline2), new XPoint((imageLeft + imageWidth + 1), (float)grourndline2));
            }

            // The logo goes at (1085, 740) at the class's logo size. XImage.FromFile reads the
            // path set at the start of this call.
            XImage img2 = XImage.FromFile(_LogoPath);
            gfx.DrawImage(img2, 1045 + leftborder + 40, 740 + topborder, _LogoWidth, _LogoHeight);

            return page;
        }

        /// <summary>
        /// Follows the same steps as the 17 by 11 method, with 10-point borders and badges, title
        /// and logo moved to suit the larger page.
        /// </summary>
        public static PdfPage Create2Elevation36x24(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;

            var logofilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

            _LogoPath = mw.SupportPath + $@"Images\{logofilename}";

            double dpi = 72;

            PdfPage page = document.AddPage();
            // At 72 points per inch, 2592 by 1728 points is 36 by 24 inches.
            page.Width = 2592;
            page.Height = 1728;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            XColor White = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor Black = new XColor { A = 255, R = 0, G = 0, B = 0 };
            double leftborder = 10;
            double topborder = 10;
            XPen pen = new XPen(XBlack, 1);
            XSize cornerradius = new XSize(8, 8);
            var top = Convert.ToInt32(10 + leftborder);
            var left = Convert.ToInt32(10 + topborder);
            // With 10-point borders the rectangle runs from (20, 20) to (2570, 1708), leaving 22
            // points on the right and 20 on the bottom.
            var borderRect = new XRect(top, left, 2550, 1688);

            gfx.DrawRoundedRectangle(pen, borderRect, cornerradius);

            // This local font shadows nothing in the class. It is a 24-point regular face in the
            // default output font, used only for the title here.
            XFont _BoldFont_Arial24 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Regular);

            XRect textrect = new XRect(17 + leftborder, 20 + topborder, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), textrect);
            tf.Alignment = XParagraphAlignment.Left;
            var projectname = ProjectProperties.Instance.ProjectName;
            tf.DrawString(projectname, _BoldFont_Arial24, new XSolidBrush(XBlack), textrect, XStringFormats.TopLeft);

            // These two values only anchor the badges and the logo. The badges land at x 2475 and
            // 2522, at y 30.
            int systemTypeLeft = 2165;
            int systemTypeTop = 1657;

            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug(Convert.ToInt32(systemTypeLeft + 300 + leftborder), Convert.ToInt32(20 + topborder), elevView.dt.KCD_Data.SystemType, gfx, tf);

            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug(Convert.ToInt32(systemTypeLeft + 347 + leftborder), Convert.ToInt32(20 + topborder), elevView.dt.KCD_Data.AgeRange, gfx, tf);



            int imageLeft = 0;
            int imageTop = 0;
            int imageWidth = 0;
            int imageHeight = 0;

            // As on the smaller page, First() throws on an empty dictionary, and a null entry
            // leaves the placement at zero.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origImg = elevView.OriginalImages.Values.First();

                imageLeft = Convert.ToInt32(((page.Width - (img.Width)) / 2));
                imageTop = Convert.ToInt32(((page.Height - (img.Height)) / 2));
                imageWidth = img.Width;
                imageHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origImg);
                gfx.DrawImage(ximg, imageLeft, imageTop, imageWidth, imageHeight);

                if (drawBorder)
                {
                    XSize cr = new XSize(8, 8);
                    var rect = new XRect(imageLeft, imageTop, imageWidth, imageHeight);
                    XPen xpen = new XPen(XLTGray, 1);

                    gfx.DrawRoundedRectangle(xpen, rect, cr);
                }
            }

            // The band and line geometry match the smaller page in points, so they take up a
            // smaller share of this sheet.
            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double fenceline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

                XColor frose = new XColor { A = 120, R = 255, G = 255, B = 255 };

                XPen fence = new XPen(frose, 50.8);

                gfx.DrawLine(fence, new XPoint(imageLeft - 1, (float)(fenceline + 25.4)), new XPoint((imageLeft + imageWidth + 1), (float)(fenceline + 25.4)));
            }

            double grourndline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

            if (elevView.GroundPlaneLine != null)
            {
                XPen groundline = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);

                gfx.DrawLine(groundline, new XPoint(imageLeft - 1, (float)grourndline), new XPoint((imageLeft + imageWidth + 1), (float)grourndline));
            }


            // The placement is recomputed from the same first images, giving the same coordinates
            // as the first pass.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origImg = elevView.OriginalImages.Values.First();

                imageLeft = Convert.ToInt32(((page.Width - (img.Width)) / 2));
                imageTop = Convert.ToInt32(((page.Height - (img.Height)) / 2));
                imageWidth = img.Width;
                imageHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origImg);
                gfx.DrawImage(ximg, imageLeft, imageTop, imageWidth, imageHeight);

                if (drawBorder)
                {
                    XSize cr = new XSize(8, 8);
                    var rect = new XRect(imageLeft, imageTop, imageWidth, imageHeight);
                    XPen xpen = new XPen(XLTGray, 1);

                    gfx.DrawRoundedRectangle(xpen, rect, cr);
                }
            }

            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double fenceline = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

                XColor frose = new XColor { A = 120, R = 255, G = 255, B = 255 };

                XPen fence = new XPen(frose, 50.8);

                gfx.DrawLine(fence, new XPoint(imageLeft - 1, (float)(fenceline + 25.4)), new XPoint((imageLeft + imageWidth + 1), (float)(fenceline + 25.4)));
            }

            double grourndline2 = imageTop + imageHeight - elevView.ScaledExtentsModelsCorrection;

            if (elevView.GroundPlaneLine != null)
            {
                XPen groundline2 = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);

                gfx.DrawLine(groundline2, new XPoint(imageLeft - 1, (float)grourndline2), new XPoint((imageLeft + imageWidth + 1), (float)grourndline2));
            }

            XImage img2 = XImage.FromFile(_LogoPath);
            // The logo lands at x 2165 + 220 + 10 + 40 = 2435 and y 1657 - 8 + 10 = 1659.
            gfx.DrawImage(img2, systemTypeLeft + 220 + leftborder + (40), systemTypeTop - 8 + topborder, _LogoWidth, _LogoHeight);

            return page;
        }

    }
}
