/*
 * Adds one ledger-size page to the given PDF document and lays out a 3D site-plan sheet on it. The
 * sheet has a title block, an ADA counts table, system-type and age-range badges, the 3D plan
 * image, a general-notes column and a footer with the project number, date, company, use zone and
 * logo. Display strings come from a single CalculateDrawingData call, and everything after that is
 * drawn at fixed page coordinates through one XGraphics and one XTextFormatter. The method writes
 * the static _MainWindow and _LogoPath fields, reads the static drawBorder flag, and returns the
 * page, which AddPage has already put into the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using System.Printing;
using System.Windows.Markup;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.Advanced;
using Font = System.Drawing.Font;
using System.Windows.Threading;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        public static PdfPage CreateSitePlan3D17x11(String DrawingName, TopViewSiteInformation siteplaninfo, ADACountsType SP_ADA_Counts,
            MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            // The main window is stored in a static field, so each call replaces the value left by
            // the previous call.
            _MainWindow = mw;

            string LogoFilename;
            // The user class is upper-cased before the comparison, so the match ignores case, but
            // a null UserClass would throw here.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                LogoFilename = LogoFilename_Quavivan;
            else
                LogoFilename = LogoFilename_Reps;

            // SupportPath is joined to the relative image path by plain concatenation, so it must
            // already end with a directory separator.
            _LogoPath = mw.SupportPath + String.Format("Images\\{0}", LogoFilename);

            bool _Metric = mw.MetricUnits;

            String sBearingPartNum = String.Empty;
            String sBearingType = String.Empty;
            String sageGroups = "[Mixed]";
            String sProjectNumber = ProjectProperties.Instance.ProjectNumber;
            String sProjectName = ProjectProperties.Instance.ProjectName;
            String sCompanyName = DealerInformation.Instance.CompanyName;
            // This exact company name is printed as Quavivan Systems. The match is exact and
            // case-sensitive, so any other spelling prints unchanged.
            if (sCompanyName == "Belrerio Craft, Inc.")
                sCompanyName = "Quavivan Systems";
            String sSiteDimensions = String.Empty;

            System.Windows.Media.Imaging.RenderTargetBitmap image = TopViewSiteInformation.Instance.SitePlanImage2D;

            string sEC = string.Empty;
            string sAC = string.Empty;
            string sReq_AC = string.Empty;
            string sRC = string.Empty;
            string sReq_RC = string.Empty;
            string sGC = string.Empty;
            string sReq_GC = string.Empty;
            string sGT = string.Empty;
            string sReq_GT = string.Empty;
            String sacttrvlpath = string.Empty;
            String sGeneralNotes = string.Empty;
            Boolean ContainsSF = false;
            Boolean ContainsNonSF = false;
            Boolean NoSystemTypeOrAgeRange = false;
            List<string> SystemTypeList = new List<string>();

            // The strings are passed by value and cannot be changed by the callee, so every
            // derived value comes back through the returned DrawingData and is copied out in the
            // lines below.
            DrawingData dd = CalculateDrawingData(sBearingType, sageGroups, sGeneralNotes, sSiteDimensions,
                ContainsSF, ContainsNonSF, NoSystemTypeOrAgeRange, SystemTypeList, SP_ADA_Counts,
                sEC, sAC, sReq_AC, sRC, sReq_RC, sGC, sReq_GC, sGT, sReq_GT);

            sBearingType = dd.SystemType;
            sageGroups = dd.ageGroups;
            sGeneralNotes = dd.GeneralNotes;
            sSiteDimensions = dd.SiteDimensions;

            sEC = dd.EC;
            sAC = dd.AC;
            sReq_AC = dd.Req_AC;
            sRC = dd.RC;
            sReq_RC = dd.Req_RC;
            sGC = dd.GC;
            sReq_GC = dd.Req_GC;
            sGT = dd.GT;
            sReq_GT = dd.Req_GT;

            ContainsSF = dd.ContainsSF;
            ContainsNonSF = dd.ContainsNonSF;
            NoSystemTypeOrAgeRange = dd.NoSystemTypeOrAgeRange;
            SystemTypeList = dd.SystemTypeList;

            // The caller's ADA counts argument is replaced by the value that CalculateDrawingData
            // returns.
            SP_ADA_Counts = dd.SP_ADA_Counts;

            double margin = 72d;
            PdfPage page = document.AddPage();
            // The page size comes from the ledger constants, and every coordinate below assumes
            // that size.
            page.Width = LedgerPaperSizeWidth;
            page.Height = LedgerPaperSizeHeight;

            // All drawing goes through this XGraphics, and the text formatter wraps it, so both
            // must draw on the same page.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            // With an alpha of 0 this colour is fully transparent, so rectangles filled with
            // _white leave whatever is beneath them visible.
            XColor _white = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor _black = new XColor { A = 255, R = 0, G = 0, B = 0 };

            double xoffset = 0;
            double yoffset = 0;
            // This shifts only the notes column upward, so its heading sits at 102 - 33 = 69 and
            // its body at 116 - 33 = 83.
            double yoffsetnotes = -33;

            XPen border_pen = new XPen(XBlack, 1);
            XSize border_round = new XSize(8, 8);
            int rect_left = Convert.ToInt32(10 + xoffset);
            int rect_top = Convert.ToInt32(10 + yoffset);
            // The sheet border runs from (10,10) to (1215,783) with 8-point rounded corners.
            XRect r4 = new XRect(rect_left, rect_top, 1205, 773);
            gfx.DrawRoundedRectangle(border_pen, r4, border_round);

            //*** _Block01
            XRect rect = new XRect(17 + xoffset, 20 + yoffset, 365, 18);
            // The transparent fill draws nothing visible; only the text drawn into the same
            // rectangle shows.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sProjectName, _BoldFont_Arial14, new XSolidBrush(XBlack), rect, XStringFormats.TopLeft);

            //*** Overview
            XRect rect11 = new XRect(17 + xoffset, 39 + yoffset, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect11);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(DrawingName + " 3D", _BoldFont_Arial12, new XSolidBrush(XBlack), rect11, XStringFormats.TopLeft);
            // Each ADA column is placed at an offset from this left edge: ELEVATED at +-1,
            // ACCESSIBLE at +54, RAMP ACCESSIBLE at +116, GROUND at +188 and TYPES at +228. The
            // heading row and the value row use the same offsets and widths, so a column has to be
            // moved in both places.
            int ADAleft = 835;
            //*** ADA Box
            XRect rect2 = new XRect(ADAleft + xoffset, 21 + yoffset, 275, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect2);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect2, XStringFormats.TopLeft);

            XPen titleline_pen = new XPen(XBlack, 1);
            titleline_pen.LineCap = XLineCap.Round;
            // The zero-height rectangle is drawn as a horizontal rule at y = 35, running from x =
            // 834 to 1109 under the ADA title.
            XRect rec_titleline = new XRect(ADAleft - 1 + xoffset, 35 + yoffset, 275, 0);
            Rect titleline = new Rect(405 + xoffset, 35 + yoffset, 275, 0);
            gfx.DrawRectangle(titleline_pen, new XSolidBrush(XBlack), rec_titleline);
            XRect rect3 = new XRect(ADAleft + 116 + xoffset, 38 + yoffset, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect3);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(_black), rect3, XStringFormats.TopLeft);
            XRect rect32 = new XRect(ADAleft + 188 + xoffset, 38 + yoffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect32);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(_black), rect32, XStringFormats.TopLeft);
            XRect rect33 = new XRect(ADAleft + 228 + xoffset, 38 + yoffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect33);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(_black), rect33, XStringFormats.TopLeft);
            XRect rect34 = new XRect(ADAleft + 54 + xoffset, 38 + yoffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect34);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(_black), rect34, XStringFormats.TopLeft);
            XRect rect35 = new XRect(ADAleft - 1 + xoffset, 39 + yoffset, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect35);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(_black), rect35, XStringFormats.TopLeft);

            XRect rect4 = new XRect(ADAleft - 1 + xoffset, 47 + yoffset, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect4);
            tf.Alignment = XParagraphAlignment.Left;
            // The elevated column prints a single count, while the other four print a pair.
            tf.DrawString(sEC, _RegularFont_Arial6, new XSolidBrush(_black), rect4, XStringFormats.TopLeft);

            XRect rect5 = new XRect(ADAleft + 54 + xoffset, 47 + yoffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect5);
            tf.Alignment = XParagraphAlignment.Left;
            // The count is joined to its Req_ counterpart with a slash, so "1" and "2" print as
            // 1/2.
            String fSP_AC = String.Format("{0}/{1}", sAC, sReq_AC);
            tf.DrawString(fSP_AC, _RegularFont_Arial6, new XSolidBrush(_black), rect5, XStringFormats.TopLeft);

            XRect rect6 = new XRect(ADAleft + 116 + xoffset, 47 + yoffset, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect6);
            tf.Alignment = XParagraphAlignment.Left;
            String fSP_RC = String.Format("{0}/{1}", sRC, sReq_RC);
            tf.DrawString(fSP_RC, _RegularFont_Arial6, new XSolidBrush(_black), rect6, XStringFormats.TopLeft);

            XRect rect7 = new XRect(ADAleft + 188 + xoffset, 47 + yoffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect7);
            tf.Alignment = XParagraphAlignment.Left;
            String fSP_GC = String.Format("{0}/{1}", sGC, sReq_GC);
            tf.DrawString(fSP_GC, _RegularFont_Arial6, new XSolidBrush(_black), rect7, XStringFormats.TopLeft);

            XRect rect8 = new XRect(ADAleft + 228 + xoffset, 47 + yoffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect8);
            tf.Alignment = XParagraphAlignment.Left;
            String fSP_GT = String.Format("{0}/{1}", sGT, sReq_GT);
            tf.DrawString(fSP_GT, _RegularFont_Arial6, new XSolidBrush(_black), rect8, XStringFormats.TopLeft);

            // The system-type badge is drawn only when the flag is false and at least one system
            // type was found. It sits at x = 1120 beside the age-range badge at x = 1165, and both
            // use top 20.
            if ((!NoSystemTypeOrAgeRange) && (SystemTypeList.Count > 0))
            {
                CreateSystemTypeBug(1120 + (int)xoffset, 20 + (int)yoffset, sBearingType, gfx, tf);
            }

            if ((!NoSystemTypeOrAgeRange) && (sageGroups != String.Empty))
            {
                CreateAgeRangeBug(1165 + (int)xoffset, 20 + (int)yoffset, sageGroups, gfx, tf);
            }

            // Site Plan Image - 3D
            try
            {
                // When there is no 3D image the block is skipped and the page is produced without
                // a plan.
                if (siteplaninfo.SitePlanImage3D != null)
                {
                    // The GDI+ bitmap takes the source's pixel size in a 32-bit premultiplied ARGB
                    // format.
                    Bitmap bmp = new Bitmap(siteplaninfo.SitePlanImage3D.PixelWidth, siteplaninfo.SitePlanImage3D.PixelHeight, 
                        System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    var data = bmp.LockBits(
                        new Rectangle(Point.Empty, bmp.Size),
                        ImageLockMode.WriteOnly, bmp.PixelFormat);
                    // Int32Rect.Empty copies the whole source into the locked buffer. The buffer
                    // size and row stride come from the GDI+ bitmap, so the source must also use
                    // four bytes per pixel for the rows to line up.
                    siteplaninfo.SitePlanImage3D.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                    // The bits must be unlocked before the bitmap is converted to an XImage.
                    bmp.UnlockBits(data);

                    int image_width = LedgerSizeWidth;
                    // The width is fixed to the ledger image width, and CalcHeight supplies the
                    // matching height as the first tuple item.
                    var rev = CalcHeight(image_width, bmp.Height, bmp.Width);
                    int image_height = rev.Item1;
                    double ratio = rev.Item2;

                    // The image's top-left corner is placed at (15,78), just below the title and
                    // the ADA block.
                    int image_left = Convert.ToInt32(15 + xoffset);
                    int image_top = Convert.ToInt32(78 + yoffset);

                    XImage ximage3 = FromGdiPlusImage(bmp);
                    gfx.DrawImage(ximage3, image_left, image_top, image_width, image_height);

                    // The optional light-grey outline uses the same 8-point corner radius as the
                    // sheet border and follows the drawn image rectangle exactly.
                    if (drawBorder == true)
                    {
                        XSize border_round3 = new XSize(8, 8);
                        XRect r5 = new XRect(image_left, image_top, image_width, image_height);
                        XPen image_border_pen = new XPen(XLTGray, 1);
                        gfx.DrawRoundedRectangle(image_border_pen, r5, border_round3);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            yoffset = 0;

            // The notes fonts are built from the user's default output font each time the method
            // runs, rather than from the shared Arial fonts.
            XFont headerfont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);
            XRect rect10 = new XRect(1110 + xoffset, 102 + yoffsetnotes, 90, 11);
            gfx.DrawRectangle(new XSolidBrush(_white), rect10);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GENERAL NOTES", headerfont, new XSolidBrush(_black), rect10, XStringFormats.TopLeft);
            XFont generalFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);
            // The notes text wraps inside a column 94 wide and 405 high that starts at x = 1110.
            XRect rect9 = new XRect(1110 + xoffset, 116 + yoffsetnotes, 94, 405);
            gfx.DrawRectangle(new XSolidBrush(_white), rect9);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sGeneralNotes, generalFont, new XSolidBrush(_black), rect9, XStringFormats.TopLeft);
            //*** bottom divider
            XRect rect17 = new XRect(17 + xoffset, 755 + yoffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect17);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect17, XStringFormats.TopLeft);

            XRect rect22 = new XRect(95 + xoffset, 755 + yoffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect22);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect22, XStringFormats.TopLeft);

            //*** second divider
            XRect rect18 = new XRect(17 + xoffset, 768 + yoffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect18);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect18, XStringFormats.TopLeft);

            XRect rect23 = new XRect(95 + xoffset, 768 + yoffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect23);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats the date using the current culture.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), rect23, XStringFormats.TopLeft);

            XFont companyfont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);
            // The company name is drawn in 13-point bold at (557,745), in a box 280 wide and 18
            // high.
            XRect rect19 = new XRect(557 + xoffset, 745 + yoffset, 280, 18);
            gfx.DrawRectangle(new XSolidBrush(_white), rect19);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sCompanyName, companyfont, new XSolidBrush(_black), rect19, XStringFormats.TopLeft);

            //*** third divider
            XRect rect20 = new XRect(557 + xoffset, 768 + yoffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect20);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect20, XStringFormats.TopLeft);

            XRect rect21 = new XRect(637 + xoffset, 768 + yoffset, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect21);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(sSiteDimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), rect21, XStringFormats.TopLeft);


            //Quavivan Logo
            // The logo is loaded from disk on every call. A missing file throws here, outside the
            // image try block, and the whole page fails.
            XImage _logoImage = XImage.FromFile(_LogoPath);
            // The logo's left edge is 1045 + 40 = 1085, its top is 740, and its size comes from
            // the shared logo width and height fields.
            gfx.DrawImage(_logoImage, 1045 + xoffset + 40, 740 + yoffset, _LogoWidth, _LogoHeight);

            // The page has already been added to the document by AddPage, so the caller only
            // receives a reference to it.
            return page;

        }

    }
}
