/*
 * Builds one 14 by 8.5 inch site plan or footing plan page inside a caller-supplied PdfDocument
 * and returns it after adding it. The method picks a logo by user class and calls
 * CalculateDrawingData for the ADA counts, system type, age groups, general notes and site
 * dimensions. It then draws every element at fixed point coordinates through one XGraphics and
 * XTextFormatter: border, titles, the ADA table and its bugs, the plan image, the notes column and
 * the title block with the logo. It writes the shared static fields _MainWindow and _LogoPath, and
 * reads fonts, colors and sizes held elsewhere in the partial class.
 */
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Drawing;
using PdfSharp.Drawing.Layout;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using PlayDesignerData;
using HtmlAgilityPack;
using System.Printing;
using System.Drawing.Imaging;
using System.Windows.Annotations;
using Application = System.Windows.Application;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        /// <summary>
        /// Used as the alpha of WHITE below, so the WHITE fills behind the header and notes cells
        /// do not cover anything already drawn there, unlike BLACK with alpha 255.
        /// </summary>
        private const int _BackgroundTransparent = 0;

        //***************************************************************************************
        // STANDARD 14"x8.5" Site Plan
        //***************************************************************************************
        public static PdfPage CreateSitePlan14x85(string DrawingName, TopViewSiteInformation siteplaninfo, PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts, MainWindow mw, DateTime ServerTime, PdfDocument document, bool FootingPlan)
        {
            // Stored in the class's static field, because this method is static. Other
            // PDFFunctions members that read _MainWindow see the window of the latest call.
            _MainWindow = mw;

            string logo_filename;
            // ToUpper makes the user class test case-insensitive. Any class other than the one
            // fixed value gets the reps logo.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
                logo_filename = LogoFilename_Reps;
            else
                logo_filename = LogoFilename_Quavivan;

            // SupportPath is joined by plain concatenation, so it has to end with a directory
            // separator for the logo file to be found when it is loaded at the end.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", logo_filename);

            bool MetricUnits = mw.MetricUnits;
            string CGVersion = "";
            string POVersion = "";
            string MinUseZone = "[Mixed]";
            string ProjectNumber = ProjectProperties.Instance.ProjectNumber;
            string ProjectName = ProjectProperties.Instance.ProjectName;
            string CompanyName = PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName;
            // One fixed dealer company name is swapped for a different fixed display name before
            // it is printed in the title block.
            if (CompanyName == "Belrerio Craft, Inc.") CompanyName = "Quavivan Systems";

            string SiteDimensions = "";

            RenderTargetBitmap siteplanimage = TopViewSiteInformation.Instance.SitePlanImage2D;

            string _EC = string.Empty;
            string _AC = string.Empty;
            string _Req_AC = string.Empty;
            string _RC = string.Empty;
            string _Req_RC = string.Empty;
            string _GC = string.Empty;
            string _Req_GC = string.Empty;
            string _GT = string.Empty;
            string _Req_GT = string.Empty;
            string GeneralNotes = string.Empty;

            bool containsSF = false;
            bool containsNonSF = false;
            bool NoSystemTypeOrAgeRange = false;
            List<string> listofsts = new List<string>();

            // The locals are passed by value, so their starting values are only inputs. Everything
            // the page prints comes from the fields of the returned result, which are copied back
            // one by one below. This call has to come before any drawing, because the ADA table,
            // bugs, notes and dimensions all read the copied values.
            var result = CalculateDrawingData(CGVersion, MinUseZone, GeneralNotes, SiteDimensions, containsSF, containsNonSF, NoSystemTypeOrAgeRange, listofsts, SP_ADA_Counts, _EC, _AC, _Req_AC, _RC, _Req_RC, _GC, _Req_GC, _GT, _Req_GT);
            CGVersion = result.SystemType;
            MinUseZone = result.ageGroups;
            GeneralNotes = result.GeneralNotes;
            SiteDimensions = result.SiteDimensions;
            _EC = result.EC;
            _AC = result.AC;
            _Req_AC = result.Req_AC;
            _RC = result.RC;
            _Req_RC = result.Req_RC;
            _GC = result.GC;
            _Req_GC = result.Req_GC;
            _GT = result.GT;
            _Req_GT = result.Req_GT;
            containsSF = result.ContainsSF;
            containsNonSF = result.ContainsNonSF;
            NoSystemTypeOrAgeRange = result.NoSystemTypeOrAgeRange;
            listofsts = result.SystemTypeList;
            // The caller's ADA counts object is replaced by the one CalculateDrawingData returns.
            SP_ADA_Counts = result.SP_ADA_Counts;
            double unitconv = 72;

            //#####################################################################################################################
            // Create new Layout (portrait or landscape):
            //#####################################################################################################################
            PdfPage page = document.AddPage();
            // Page size comes from shared constants. All coordinates below are absolute points on
            // this page, not fractions of its size.
            page.Width = LegalPaperSizeWidth;
            page.Height = LegalPaperSizeHeight;
            // All drawing for this page goes through gfx. tf wraps text inside each target
            // rectangle, and its Alignment is reset before every DrawString because the same
            // formatter is reused.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);
            XColor WHITE = new XColor { A = _BackgroundTransparent, R = 255, G = 255, B = 255 };
            XColor BLACK = new XColor { A = 255, R = 0, G = 0, B = 0 };
            // Both offsets are zero. Every coordinate adds them, so changing one value would shift
            // the entire layout together.
            double XOffset = 0;
            double YOffset = 0;

            // Outer Border
            PdfSharp.Drawing.XPen bppen = new PdfSharp.Drawing.XPen(XBlack, 1);

            // The 8 by 8 size rounds the corners of both the outer border and the optional image
            // outline.
            XSize rcsize = new XSize(8, 8);

            int x = Convert.ToInt32(10 + XOffset);
            int y = Convert.ToInt32(10 + YOffset);
            // The border spans x 10 to 1000 and y 10 to 600. Every other element is placed inside
            // that frame.
            XRect rect = new XRect(x, y, 990, 590);
            gfx.DrawRoundedRectangle(bppen, rect, rcsize);

            // Job Number
            XRect rect_projnumber = new XRect(17 + XOffset, 20 + YOffset, 365, 18);
            // The transparent fill leaves only the text visible. The same pattern is used for
            // every title block cell.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_projnumber);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectName, _BoldFont_Arial14, new XSolidBrush(XBlack), rect_projnumber, XStringFormats.TopLeft);
            // Drawing Name
            XRect rect_JobName = new XRect(17 + XOffset, 39 + YOffset, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_JobName);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(DrawingName, _BoldFont_Arial12, new XSolidBrush(XBlack), rect_JobName, XStringFormats.TopLeft);

            // Every ADA column is positioned relative to this value: ELEVATED at -1, ACCESSIBLE at
            // +54, RAMP at +116, GROUND at +188, TYPES at +228, the system type bug at +280 and
            // the age range bug at +325. For example, the RAMP ACCESSIBLE column starts at 628 +
            // 116 = 744.
            int ADA_XOffset = 628;


            XRect rect_badacompliance = new XRect(ADA_XOffset + XOffset, 21 + YOffset, 275, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_badacompliance);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect_badacompliance, XStringFormats.TopLeft);

            PdfSharp.Drawing.XPen topline = new PdfSharp.Drawing.XPen(XBlack, 1);
            topline.LineCap = XLineCap.Round;
            // A rectangle with zero height, stroked with the round-capped pen, draws a 275 point
            // horizontal rule at y 35 beneath the ADA heading.
            XRect rect_badacompliance_line = new XRect(ADA_XOffset - 1 + XOffset, 35 + YOffset, 275, 0);
            Rect rect_badacompliance_line_top = new Rect(405 + XOffset, 35 + YOffset, 275, 0);
            gfx.DrawRectangle(topline, new XSolidBrush(XBlack), rect_badacompliance_line);

            // ADA HEADERS
            XRect BADA_RampAccessible_Header = new XRect(ADA_XOffset + 116 + XOffset, 38 + YOffset, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_RampAccessible_Header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_RampAccessible_Header, XStringFormats.TopLeft);

            XRect BADA_Ground_Header = new XRect(ADA_XOffset + 188 + XOffset, 38 + YOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_Ground_Header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_Ground_Header, XStringFormats.TopLeft);

            XRect BADA_Types_Header = new XRect(ADA_XOffset + 228 + XOffset, 38 + YOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_Types_Header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_Types_Header, XStringFormats.TopLeft);

            XRect BADA_AccessibleSpaces_Header = new XRect(ADA_XOffset + 54 + XOffset, 38 + YOffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_AccessibleSpaces_Header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_AccessibleSpaces_Header, XStringFormats.TopLeft);


            // The ELEVATED header sits one point lower (y 39) than the other headers (y 38). Its
            // width of 49 matches the value cell below it.
            XRect BADA_Elevated_Header = new XRect(ADA_XOffset - 1 + XOffset, 39 + YOffset, 35+14, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_Elevated_Header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_Elevated_Header, XStringFormats.TopLeft);

            // Header labels sit in the row at y 38 or 39, and their values sit in the row at y 47,
            // directly beneath in the same column.
            XRect BADA_AC_Header = new XRect(ADA_XOffset - 1 + XOffset, 47 + YOffset, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_AC_Header);
            tf.Alignment = XParagraphAlignment.Left;
            // The elevated column prints a single value. The other three columns print a pair.
            tf.DrawString(_EC, _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_AC_Header, XStringFormats.TopLeft);

            XRect BADA_AS_Header = new XRect(ADA_XOffset + 54 + XOffset, 47 + YOffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_AS_Header);
            tf.Alignment = XParagraphAlignment.Left;
            // Each pair is printed as "value/required". For example, _AC "2" and _Req_AC "3" print
            // "2/3". Empty strings print just "/".
            string BADA_2_3_Text = string.Format("{0}/{1}", _AC, _Req_AC);
            tf.DrawString(BADA_2_3_Text, _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_AS_Header, XStringFormats.TopLeft);

            XRect BADA_RampAccessible_Header_4 = new XRect(ADA_XOffset + 116 + XOffset, 47 + YOffset, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_RampAccessible_Header_4);
            tf.Alignment = XParagraphAlignment.Left;
            string BADA_4_5_Text = string.Format("{0}/{1}", _RC, _Req_RC);
            tf.DrawString(BADA_4_5_Text, _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_RampAccessible_Header_4, XStringFormats.TopLeft);

            XRect BADA_Ground_Header_6 = new XRect(ADA_XOffset + 188 + XOffset, 47 + YOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_Ground_Header_6);
            tf.Alignment = XParagraphAlignment.Left;
            string BADA_6_7_Text = string.Format("{0}/{1}", _GC, _Req_GC);
            tf.DrawString(BADA_6_7_Text, _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_Ground_Header_6, XStringFormats.TopLeft);

            XRect BADA_Types_Header_8 = new XRect(ADA_XOffset + 228 + XOffset, 47 + YOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(WHITE), BADA_Types_Header_8);
            tf.Alignment = XParagraphAlignment.Left;
            string BADA_8_9_Text = string.Format("{0}/{1}", _GT, _Req_GT);
            tf.DrawString(BADA_8_9_Text, _RegularFont_Arial6, new XSolidBrush(BLACK), BADA_Types_Header_8, XStringFormats.TopLeft);

            // The system type bug needs both a non-empty system type list and the flag to be
            // false. The age range bug below instead needs a non-empty MinUseZone, which holds
            // result.ageGroups rather than its initial "[Mixed]".
            if (!NoSystemTypeOrAgeRange && listofsts.Count > 0)
                CreateSystemTypeBug(Convert.ToInt32(ADA_XOffset + 280 + XOffset), Convert.ToInt32(20 + YOffset), CGVersion, gfx, tf);
            if (!NoSystemTypeOrAgeRange && MinUseZone != string.Empty)
                CreateAgeRangeBug(Convert.ToInt32(ADA_XOffset + 325 + XOffset), Convert.ToInt32(20 + YOffset), MinUseZone, gfx, tf);

            //////////////////////////// Add site plan to the empty PdfSharp file (new page)
            if (!FootingPlan)
            {
                // The WPF bitmap is converted to a GDI+ bitmap because FromGdiPlusImage takes a
                // System.Drawing image.
                try
                {
                    if (siteplaninfo.SitePlanImage2D!=null)
                    {
                        // 32bpp premultiplied ARGB matches the 4-byte pixel layout that CopyPixels
                        // writes, so the raw copy needs no conversion.
                        System.Drawing.Bitmap bImage = new System.Drawing.Bitmap(siteplaninfo.SitePlanImage2D.PixelWidth, siteplaninfo.SitePlanImage2D.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        BitmapData bData = bImage.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bImage.Size), ImageLockMode.WriteOnly, bImage.PixelFormat);
                        // Int32Rect.Empty copies the whole source bitmap. The buffer size is
                        // stride times height, the exact size of the locked region.
                        siteplaninfo.SitePlanImage2D.CopyPixels(Int32Rect.Empty, bData.Scan0, bData.Stride * bData.Height, bData.Stride);
                        // The bits must be unlocked before the bitmap is wrapped as an XImage.
                        // Drawing a locked GDI+ bitmap fails.
                        bImage.UnlockBits(bData);
                        int pl = Convert.ToInt32(15 + XOffset);
                        int pt = Convert.ToInt32(58 + YOffset);
                        // The image is drawn LegalSizeWidth + 5 points wide, starting at x 15 and
                        // y 58 below the header rows.
                        int plr = LegalSizeWidth + 5;
                        (int pwidth, double pscale) = CalcHeight(plr, bImage.Height, bImage.Width);
                        int pheight = pwidth;
                        double pheightconvert = pscale;
                        XImage image = FromGdiPlusImage(bImage);
                        gfx.DrawImage(image, pl, pt, plr, pheight);
                        // drawBorder is a shared setting. When it is set, a light gray rounded
                        // outline traces exactly the rectangle the image fills.
                        if (drawBorder)
                        {
                            XSize srcsize = new XSize(8, 8);
                            XRect srcrect = new XRect(pl, pt, plr, pheight);
                            PdfSharp.Drawing.XPen srcrectpen = new PdfSharp.Drawing.XPen(XLTGray, 1);
                            gfx.DrawRoundedRectangle(srcrectpen, srcrect, srcsize);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while converting or drawing the image is only written to the
                    // console. The page is still finished and returned, just without the plan
                    // image.
                    Console.WriteLine(ex.Message);
                }
            }
            else if (FootingPlan)
            {
                try
                {
                    if (siteplaninfo.SitePlanFootingImage!=null)
                    {
                        // The footing image follows the same conversion steps as the site plan
                        // image, from SitePlanFootingImage instead.
                        System.Drawing.Bitmap bImage = new System.Drawing.Bitmap(siteplaninfo.SitePlanFootingImage.PixelWidth, siteplaninfo.SitePlanFootingImage.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        BitmapData bData = bImage.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bImage.Size), ImageLockMode.WriteOnly, bImage.PixelFormat);
                        siteplaninfo.SitePlanFootingImage.CopyPixels(Int32Rect.Empty, bData.Scan0, bData.Stride * bData.Height, bData.Stride);
                        bImage.UnlockBits(bData);
                        int pl = Convert.ToInt32(15 + XOffset);
                        // The footing image starts 15 points lower than the site plan image, at y
                        // 73.
                        int pt = Convert.ToInt32(58 + YOffset + 15);
                        // This is 110 points wider than the site plan image. The general notes
                        // column at x 900 is drawn only when FootingPlan is false.
                        int plr = LegalSizeWidth + 115;
                        (int pwidth, double pscale) = CalcHeight(plr, bImage.Height, bImage.Width);
                        int pheight = pwidth;
                        double pheightconvert = pscale;
                        XImage image = FromGdiPlusImage(bImage);
                        gfx.DrawImage(image, pl, pt, plr, pheight);
                        if (drawBorder)
                        {
                            XSize srcsize = new XSize(8, 8);
                            XRect srcrect = new XRect(pl, pt, plr, pheight);
                            PdfSharp.Drawing.XPen srcrectpen = new PdfSharp.Drawing.XPen(XLTGray, 1);
                            gfx.DrawRoundedRectangle(srcrectpen, srcrect, srcsize);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the site plan branch, an exception here only goes to the console, and
                    // the page is returned without the footing image.
                    Console.WriteLine(ex.Message);
                }
            }

            if (!FootingPlan)
            {
                // Create Title Block Font
                XFont font_general_notes = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);
                // The notes column sits at x 900, to the right of the site plan image, with an 8
                // point bold heading.
                XRect title_general_notes = new XRect(900 + XOffset, 69 + YOffset, 90, 11);
                gfx.DrawRectangle(new XSolidBrush(WHITE), title_general_notes);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("GENERAL NOTES", font_general_notes, new XSolidBrush(BLACK), title_general_notes, XStringFormats.TopLeft);

                XFont font_general_notes_text = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);
                // The 94 by 405 box runs from y 83 to y 488. The formatter wraps the notes to the
                // box's width, and text past its bottom edge is not shown.
                XRect title_general_notes_text = new XRect(900 + XOffset, 83 + YOffset, 94, 405);
                gfx.DrawRectangle(new XSolidBrush(WHITE), title_general_notes_text);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(GeneralNotes, font_general_notes_text, new XSolidBrush(BLACK), title_general_notes_text, XStringFormats.TopLeft);
            }

            // The title block rows at y 572 and 583 put bold labels at x 17 and their values at x
            // 95.
            XRect rect_projnumbertitle = new XRect(17 + XOffset, 572 + YOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_projnumbertitle);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect_projnumbertitle, XStringFormats.TopLeft);

            XRect rect_projnumberdata = new XRect(95 + XOffset, 572 + YOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_projnumberdata);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect_projnumberdata, XStringFormats.TopLeft);

            XRect rect_datetitle = new XRect(17 + XOffset, 583 + YOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_datetitle);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect_datetitle, XStringFormats.TopLeft);

            XRect rect_datedata = new XRect(95 + XOffset, 583 + YOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_datedata);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats the server-supplied time in the current culture's short
            // date pattern, so the printed order of day and month follows the machine's culture.
            string SPPDrawingDateString = ServerTime.ToShortDateString();
            tf.DrawString(SPPDrawingDateString, _RegularFont_Arial9, new XSolidBrush(XBlack), rect_datedata, XStringFormats.TopLeft);

            // The dealer name uses the default output font at 13 bold, placed in the title block's
            // middle column at x 387.
            XFont dealerfont = new XFont(PlayDesigner.Data_Structures.PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);
            XRect rect_dealer = new XRect(387 + XOffset, 565 + YOffset, 280, 18);
            gfx.DrawRectangle(new XSolidBrush(WHITE), rect_dealer);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(CompanyName, dealerfont, new XSolidBrush(BLACK), rect_dealer, XStringFormats.TopLeft);


            XRect rect_use_header = new XRect(387 + XOffset, 583 + YOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_use_header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect_use_header, XStringFormats.TopLeft);

            XRect rect_use_data = new XRect(467 + XOffset, 583 + YOffset, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rect_use_data);
            tf.Alignment = XParagraphAlignment.Left;
            // The value printed beside the MIN. USE ZONE label is SiteDimensions from
            // CalculateDrawingData. MinUseZone only feeds the age range bug.
            tf.DrawString(SiteDimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), rect_use_data, XStringFormats.TopLeft);


            // The logo is loaded outside any try block, so an exception from loading the file
            // built at the start is not caught in this method.
            XImage logoimg = XImage.FromFile(_LogoPath);
            // The logo's left edge is at 830 + 40 = 870, at y 555, with its size taken from the
            // shared _LogoWidth and _LogoHeight.
            gfx.DrawImage(logoimg, 830 + XOffset + 40, 555 + YOffset, _LogoWidth, _LogoHeight);

            // The page is already part of the document from AddPage, so callers do not add it
            // again.
            return page;
        }
    }
}
