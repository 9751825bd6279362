/*
 * Builds one site-plan page in PdfSharp, appends it to the caller's PdfDocument and returns it,
 * with either the 2D site plan or the footing image depending on FootingPlan. The method first
 * sets the static _MainWindow and _LogoPath, then takes its summary values from
 * CalculateDrawingData, and only then draws. The values fill the title block, the ADA conformance
 * table, the optional system-type and age-range bugs and the footer. The WPF bitmap is copied into
 * a GDI+ bitmap and then into an XImage, and image failures are caught so the page is still
 * returned without the picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        public static PdfPage CreateSitePlan17x11(string DrawingName, TopViewSiteInformation siteplaninfo, ADACountsType SP_ADA_Counts, MainWindow mw,
            DateTime ServerTime, PdfDocument document, bool FootingPlan)
        {
            // Stored in a static field, so each call replaces the window seen by the other members
            // of this partial class.
            _MainWindow = mw;

            // Any user class other than QUAVIVAN, compared case-insensitively through ToUpper,
            // gets the reps logo.
            string filename = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;

            // Plain concatenation, so SupportPath must already end with a path separator for the
            // Images folder to resolve.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", filename);

            bool metric = mw.MetricUnits;
            string SystemType = string.Empty; //display bug value
            string age = "[Mixed]";  //display bug value
            string projno = ProjectProperties.Instance.ProjectNumber;
            string projectname = ProjectProperties.Instance.ProjectName;
            string company = DealerInformation.Instance.CompanyName;
            // Only this exact, case-sensitive dealer name is swapped for the fixed display name;
            // any other name prints unchanged.
            if (company == @"Belrerio Craft, Inc.") company = "Quavivan Systems";
            string dimensions = string.Empty;
            RenderTargetBitmap sitePlanImage = TopViewSiteInformation.Instance.SitePlanImage2D;

            string ec = string.Empty;
            string ac = string.Empty;
            string req_ac = string.Empty;
            string rc = string.Empty;
            string req_rc = string.Empty;
            string gc = string.Empty;
            string req_gc = string.Empty;
            string gt = string.Empty;
            string req_gt = string.Empty;
            string GeneralNotes = string.Empty;


            bool contains5f = false;
            bool containsNon5f = false;
            bool NoSystemTypeOrAgeRange = false;
            List<string> SystemTypeList = new List<string>();

            // Need to recalculate the calculations using the bug variables (SystemType, age & SystemTypeList
            DrawingData CalcData = CalculateDrawingData(SystemType, age, GeneralNotes, dimensions, contains5f, containsNon5f, NoSystemTypeOrAgeRange, SystemTypeList, SP_ADA_Counts, ec, ac,
                req_ac, rc, req_rc, gc, req_gc, gt, req_gt);

            // The locals went into CalculateDrawingData by value, so nothing comes back through
            // them. Each one is reassigned from the returned DrawingData, including the
            // SP_ADA_Counts parameter, and everything drawn below must read these reassigned
            // values.
            SystemType = CalcData.SystemType;
            age = CalcData.ageGroups;
            GeneralNotes = CalcData.GeneralNotes;
            dimensions = CalcData.SiteDimensions;
            ec = CalcData.EC;
            ac = CalcData.AC;
            req_ac = CalcData.Req_AC;
            rc = CalcData.RC;
            req_rc = CalcData.Req_RC;
            gc = CalcData.GC;
            req_gc = CalcData.Req_GC;
            gt = CalcData.GT;
            req_gt = CalcData.Req_GT;
            contains5f = CalcData.ContainsSF;
            containsNon5f = CalcData.ContainsNonSF;
            NoSystemTypeOrAgeRange = CalcData.NoSystemTypeOrAgeRange;
            SystemTypeList = CalcData.SystemTypeList;
            SP_ADA_Counts = CalcData.SP_ADA_Counts;
            // end recalc

            double inchHeight = 72; // 96 or 72

            // build a pdf page here and return in into the main - finished 
            PdfPage page = document.AddPage();
            // The size is set before XGraphics is created from the page, so every coordinate below
            // is in points on a page of this size.
            page.Width = LedgerPaperSizeWidth;
            page.Height = LedgerPaperSizeHeight;
            //variables for the main design of the page
            XGraphics gfx = XGraphics.FromPdfPage(page);
            // One formatter is shared by every text box, which is why Alignment is set again
            // before each DrawString.
            XTextFormatter tf = new XTextFormatter(gfx);
            // Alpha 0 makes every cRect fill fully transparent, so those boxes only position text
            // and never cover the image or lines underneath.
            XColor cRect = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor cText = new XColor() { A = 255, R = 0, G = 0, B = 0 };
            double offset_x = 0.0;
            double offset_y = 0.0;
            XPen p_thick_1 = new XPen(XBlack, 1);
            int x;
            XSize size = new XSize(8, 8);
            // With both offsets at 0.0 this gives x = 10 and y = 10. The offsets shift the whole
            // layout together if they are ever changed.
            x = Convert.ToInt32(10 + offset_x);
            int y = Convert.ToInt32(10 + offset_y);
            // The outer rounded frame is 1205 by 773 points, and all the hard-coded boxes below
            // sit inside it.
            XRect rect = new XRect(x, y, 1205, 773);
            gfx.DrawRoundedRectangle(p_thick_1, rect, size);
            // Project-name title, top left, 14 pt bold, followed by the drawing name 19 points
            // lower in 12 pt bold.
            XRect box01 = new XRect(17 + offset_x, 20 + offset_y, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), box01);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(projectname, _BoldFont_Arial14, new XSolidBrush(XBlack), box01, XStringFormats.TopLeft);

            XRect box02 = new XRect(17 + offset_x, 39 + offset_y, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), box02);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(DrawingName, _BoldFont_Arial12, new XSolidBrush(XBlack), box02, XStringFormats.TopLeft);

            // The ADA block starts at x = 835, and every cell below is placed relative to that
            // value.
            XRect box03 = new XRect(835 + offset_x, 21 + offset_y, 275, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), box03);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), box03, XStringFormats.TopLeft);

            XPen p_ada = new XPen(XBlack, 1);
            p_ada.LineCap = XLineCap.Round;

            // Zero height makes this rectangle a 275-point horizontal rule at y = 35, drawn by the
            // round-capped pen, under the ADA heading.
            XRect Rectangle01 = new XRect(835 - 1 + offset_x, 35 + offset_y, 275, 0);
            Rect rectWindows01 = new Rect(405 + offset_x, 35 + offset_y, 275, 0);
            gfx.DrawRectangle(p_ada, new XSolidBrush(XBlack), Rectangle01);

            // The header cells sit at y = 38–39 in five columns: ELEVATED at 834, ACCESSIBLE at
            // 889, RAMP ACCESSIBLE at 951, GROUND at 1023 and TYPES at 1063. The value cells at y
            // = 47 reuse the same x positions and widths, so a column keeps its header and value
            // aligned only if both are moved together.
            XRect Rectangle02 = new XRect(835 + 116 + offset_x, 38 + offset_y, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle02);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(cText), Rectangle02, XStringFormats.TopLeft);
            XRect Rectangle03 = new XRect(835 + 188 + offset_x, 38 + offset_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle03);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(cText), Rectangle03, XStringFormats.TopLeft);
            XRect Rectangle04 = new XRect(835 + 228 + offset_x, 38 + offset_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle04);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(cText), Rectangle04, XStringFormats.TopLeft);
            XRect Rectangle05 = new XRect(835 + 54 + offset_x, 38 + offset_y, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle05);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(cText), Rectangle05, XStringFormats.TopLeft);
            XRect Rectangle06 = new XRect(835 - 1 + offset_x, 39 + offset_y, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle06);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(cText), Rectangle06, XStringFormats.TopLeft);
            XRect Rectangle07 = new XRect(835 - 1 + offset_x, 47 + offset_y, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle07);
            tf.Alignment = XParagraphAlignment.Left;
            // The elevated column shows the single ec value, while the other four show a
            // "count/required" pair.
            tf.DrawString(ec, _RegularFont_Arial6, new XSolidBrush(cText), Rectangle07, XStringFormats.TopLeft);
            XRect Rectangle08 = new XRect(835 + 54 + offset_x, 47 + offset_y, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle08);
            tf.Alignment = XParagraphAlignment.Left;
            // For example, ac = "3" and req_ac = "2" print as "3/2". Empty strings print as "/".
            string ac_val = string.Format("{0}/{1}", ac, req_ac);
            tf.DrawString(ac_val, _RegularFont_Arial6, new XSolidBrush(cText), Rectangle08, XStringFormats.TopLeft);
            XRect Rectangle09 = new XRect(835 + 116 + offset_x, 47 + offset_y, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle09);
            tf.Alignment = XParagraphAlignment.Left;
            string rc_val = string.Format("{0}/{1}", rc, req_rc);
            tf.DrawString(rc_val, _RegularFont_Arial6, new XSolidBrush(cText), Rectangle09, XStringFormats.TopLeft);
            XRect Rectangle10 = new XRect(835 + 188 + offset_x, 47 + offset_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle10);
            tf.Alignment = XParagraphAlignment.Left;
            string gc_val = string.Format("{0}/{1}", gc, req_gc);
            tf.DrawString(gc_val, _RegularFont_Arial6, new XSolidBrush(cText), Rectangle10, XStringFormats.TopLeft);
            XRect Rectangle11 = new XRect(835 + 228 + offset_x, 47 + offset_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(cRect), Rectangle11);
            tf.Alignment = XParagraphAlignment.Left;
            string gt_val = string.Format("{0}/{1}", gt, req_gt);
            tf.DrawString(gt_val, _RegularFont_Arial6, new XSolidBrush(cText), Rectangle11, XStringFormats.TopLeft);

            // The system-type bug at x = 1120 needs the flag to be false and at least one entry in
            // the recalculated SystemTypeList.
            if ((!NoSystemTypeOrAgeRange) && (SystemTypeList.Count > 0))
                CreateSystemTypeBug(1120 + Convert.ToInt32(offset_x), 20 + Convert.ToInt32(offset_y), SystemType, gfx, tf);

            // The age bug at x = 1165 is skipped when ageGroups comes back empty, even if system
            // types exist.
            if ((!NoSystemTypeOrAgeRange) && (age != string.Empty))
                CreateAgeRangeBug(1165 + Convert.ToInt32(offset_x), 20 + Convert.ToInt32(offset_y), age, gfx, tf);

            // Only one image is drawn per page: the 2D site plan here, or the footing image in the
            // branch below.
            if (!FootingPlan)
            {
                try
                {
                    // A null image skips drawing without raising an error, leaving the page area
                    // blank.
                    if (siteplaninfo.SitePlanImage2D != null)
                    {
                        // CopyPixels writes raw bytes, so the source must be 32 bits per pixel in
                        // premultiplied BGRA order, which is the in-memory layout of
                        // Format32bppPArgb.
                        System.Drawing.Bitmap spi = new System.Drawing.Bitmap(siteplaninfo.SitePlanImage2D.PixelWidth,
                            siteplaninfo.SitePlanImage2D.PixelHeight,
                            System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        // The bits stay locked only for the CopyPixels call. UnlockBits must run
                        // before the bitmap is handed to FromGdiPlusImage.
                        BitmapData spi_Data = spi.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty,
                            spi.Size), ImageLockMode.WriteOnly, spi.PixelFormat);

                        // Int32Rect.Empty copies the whole source. The buffer size passed is
                        // stride × height, which matches the locked bitmap exactly.
                        siteplaninfo.SitePlanImage2D.CopyPixels(System.Windows.Int32Rect.Empty,
                            spi_Data.Scan0, spi_Data.Stride * spi_Data.Height, spi_Data.Stride);

                        spi.UnlockBits(spi_Data);

                        int picture_top_left_x = Convert.ToInt32(15 + offset_x);
                        int picture_top_left_y = Convert.ToInt32(63 + offset_y);
                        // The width is fixed at LedgerSizeWidth − 10. CalcHeight derives the
                        // height from that width and the bitmap's pixel height and width, so the
                        // image is sized to fit that width rather than by its pixel count.
                        int site_plan_width = LedgerSizeWidth - 10;
                        (int calculatedHeight, double calculatedRatio) = CalcHeight(site_plan_width, spi.Height, spi.Width);
                        int site_plan_height = calculatedHeight;
                        double aspect_ratio = calculatedRatio;

                        XImage image = FromGdiPlusImage(spi);
                        gfx.DrawImage(image, picture_top_left_x, picture_top_left_y, site_plan_width, site_plan_height);

                        // The optional border is a light-gray rounded rectangle over the exact
                        // image bounds.
                        if (drawBorder)
                        {
                            XSize size2 = new XSize(8, 8);
                            XRect rect2 = new XRect(picture_top_left_x,
                                picture_top_left_y, site_plan_width, site_plan_height);
                            XPen p_thick = new XPen(XLTGray, 1);
                            gfx.DrawRoundedRectangle(p_thick, rect2, size2);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is only written to the console, so the page continues and is
                    // returned without this image.
                    Console.WriteLine(e.Message);
                }
            }
            else if (FootingPlan)
            {
                try
                {
                    // The footing branch repeats the conversion with its own geometry.
                    if (siteplaninfo.SitePlanFootingImage != null)
                    {
                        System.Drawing.Bitmap spi = new System.Drawing.Bitmap(siteplaninfo.SitePlanFootingImage.PixelWidth,
                            siteplaninfo.SitePlanFootingImage.PixelHeight,
                            PixelFormat.Format32bppPArgb);
                        BitmapData spi_Data = spi.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty,
                            spi.Size), ImageLockMode.WriteOnly, spi.PixelFormat);

                        siteplaninfo.SitePlanFootingImage.CopyPixels(System.Windows.Int32Rect.Empty,
                            spi_Data.Scan0, spi_Data.Stride * spi_Data.Height, spi_Data.Stride);

                        spi.UnlockBits(spi_Data);

                        int picture_top_left_x = Convert.ToInt32(15 + offset_x);
                        // Compared with the site plan, the footing image starts 5 points lower (y
                        // = 68) and is 110 points wider (LedgerSizeWidth + 100).
                        int picture_top_left_y = Convert.ToInt32(68 + offset_y);
                        int site_plan_width = LedgerSizeWidth + 100;
                        (int calculatedHeight, double calculatedRatio) = CalcHeight(site_plan_width, spi.Height, spi.Width);
                        int site_plan_height = calculatedHeight;
                        double aspect_ratio = calculatedRatio;

                        XImage image = FromGdiPlusImage(spi);
                        gfx.DrawImage(image, picture_top_left_x, picture_top_left_y, site_plan_width, site_plan_height);

                        if (drawBorder)
                        {
                            XSize size2 = new XSize(8, 8);
                            XRect rect2 = new XRect(picture_top_left_x,
                                picture_top_left_y, site_plan_width, site_plan_height);
                            XPen p_thick = new XPen(XLTGray, 1);
                            gfx.DrawRoundedRectangle(p_thick, rect2, size2);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            // The general-notes column at x = 1110 is drawn only on the site-plan page, so the
            // wider footing image has no notes column beside it.
            if (!FootingPlan)
            {
                XFont generalNotesFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);
                XRect generalNotesRectangleHeader = new XRect(1110 + offset_x, 69 + offset_y, 90, 11);
                gfx.DrawRectangle(new XSolidBrush(cRect), generalNotesRectangleHeader);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("GENERAL NOTES", generalNotesFont, new XSolidBrush(cText), generalNotesRectangleHeader, XStringFormats.TopLeft);
                XFont myFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);
                // The 94 by 405 box gives XTextFormatter a fixed width, so GeneralNotes wraps
                // inside the column.
                XRect box = new XRect(1110 + offset_x, 83 + offset_y, 94, 405);
                gfx.DrawRectangle(new XSolidBrush(cRect), box);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(GeneralNotes, myFont, new XSolidBrush(cText), box, XStringFormats.TopLeft);
            }

            // project number label at botton left
            XRect projectNumberRectangleLabel = new XRect(17 + offset_x, 755 + offset_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectNumberRectangleLabel);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), projectNumberRectangleLabel, XStringFormats.TopLeft);
            XRect projectNumberRectangleLabelValue = new XRect(95 + offset_x, 755 + offset_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectNumberRectangleLabelValue);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(projno, _RegularFont_Arial9, new XSolidBrush(XBlack), projectNumberRectangleLabelValue, XStringFormats.TopLeft);

            // date label at bottom left
            XRect dateRectangleLabel = new XRect(17 + offset_x, 768 + offset_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), dateRectangleLabel);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), dateRectangleLabel, XStringFormats.TopLeft);
            XRect dateRectangleLabelValue = new XRect(95 + offset_x, 768 + offset_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), dateRectangleLabelValue);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString follows the current culture's short date pattern, so the printed
            // format depends on the machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), dateRectangleLabelValue, XStringFormats.TopLeft);

            // company info at bottom middle 
            XFont SiteInspectorlabel = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);

            XRect companyNameHeader = new XRect(557 + offset_x, 745 + offset_y, 280, 18);
            gfx.DrawRectangle(new XSolidBrush(cRect), companyNameHeader);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(company, SiteInspectorlabel, new XSolidBrush(cText), companyNameHeader, XStringFormats.TopLeft);

            XRect minUseZoneLabelRect = new XRect(557 + offset_x, 768 + offset_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), minUseZoneLabelRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), minUseZoneLabelRect, XStringFormats.TopLeft);

            XRect minUseZoneInfoRect = new XRect(637 + offset_x, 768 + offset_y, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), minUseZoneInfoRect);
            tf.Alignment = XParagraphAlignment.Left;
            // dimensions is the SiteDimensions value returned by CalculateDrawingData.
            tf.DrawString(dimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), minUseZoneInfoRect, XStringFormats.TopLeft);

            // page 1 logo at bottom right
            // The logo is loaded from disk every time the page is built. A missing file throws
            // here, because this call is outside any try block.
            XImage PHE_logo = XImage.FromFile(_LogoPath);
            // The logo's left edge is at 1085 (1045 + 40) and its top at 740, with its size taken
            // from _LogoWidth and _LogoHeight rather than the image file.
            gfx.DrawImage(PHE_logo, (1045 + offset_x) + 40, (740 + offset_y), _LogoWidth, _LogoHeight); // length & height

            // The page has already been added to the document, so the caller receives a reference
            // to a page that is already in place.
            return page;
        }
    }
}
