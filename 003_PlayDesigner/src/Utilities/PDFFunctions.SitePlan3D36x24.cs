/*
 * Builds one poster-sized PDF page that shows a 3D site plan image with a title, an accessibility
 * count grid, optional badges, general notes, a footer block and a logo. It also computes the
 * count totals and required minimums behind such grids. CreateSitePlan3D36x24 gets all display
 * strings from CalculateDrawingData, appends a page to the given document, then draws each element
 * with one XGraphics and one shared XTextFormatter at fixed point coordinates. CalcHeight scales
 * the bitmap to a fixed width while keeping its aspect ratio. Calc_SP_ADA_Counts sums per-entry
 * counts from a dictionary and hands the totals to UpdateSpRequiredCounts, which fills each
 * required field through Calc_Required_Count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesignerData;


namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Draws onto a new page appended to document and returns that page; saving the document is
        /// left to the caller. siteplaninfo supplies the 3D bitmap, ServerTime the printed date,
        /// and mw the support folder and units flag.
        /// </summary>
        public static PdfPage CreateSitePlan3D36x24(string DrawingName, TopViewSiteInformation siteplaninfo, ADACountsType SP_ADA_Counts, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            // The static _MainWindow and _LogoPath fields are overwritten on every call, so they
            // hold the values from the most recent page built.
            _MainWindow = mw;
            // The user class is upper-cased before the comparison, so the match ignores case; one
            // fixed class gets its own logo file and every other class gets the reps logo.
            string _LogoFilename = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", _LogoFilename);

            bool bMetricUnits = mw.MetricUnits;
            string _SystemType = string.Empty;
            string _ageGroups = "[Mixed]";

            string _GeneralNotes = string.Empty;

            string _ProjectNumber = ProjectProperties.Instance.ProjectNumber;
            string _ProjectName = ProjectProperties.Instance.ProjectName;
            string _CustomerName = DealerInformation.Instance.CompanyName;
            // When the dealer company name exactly matches one fixed string, a fixed display name
            // is printed in its place; any other name is printed unchanged.
            if (_CustomerName == "Belrerio Craft, Inc.") _CustomerName = "Quavivan Systems";
            string _SiteDimensions = string.Empty;

            System.Windows.Media.Imaging.RenderTargetBitmap SitePlanBitmap = TopViewSiteInformation.Instance.SitePlanImage2D;

            string _EC = string.Empty;
            string _AC = string.Empty;
            string _Req_AC = string.Empty;
            string _RC = string.Empty;
            string _Req_RC = string.Empty;
            string _GC = string.Empty;
            string _Req_GC = string.Empty;
            string _TC = string.Empty;
            string _Req_TC = string.Empty;

            bool _ContainsSF = false;
            bool _ContainsNonSF = false;
            bool _NoSystemTypeOrAgeRange = false;

            List<string> _SystemTypeList = new List<string>();


            // The locals go in at their initial values and every display value comes back through
            // drawingData, so the reassignments below must follow this call before anything is
            // drawn.
            DrawingData drawingData = CalculateDrawingData(_SystemType, _ageGroups, _GeneralNotes, _SiteDimensions, _ContainsSF, _ContainsNonSF,
                _NoSystemTypeOrAgeRange, _SystemTypeList, SP_ADA_Counts, _EC, _AC, _Req_AC, _RC, _Req_RC, _GC, _Req_GC, _TC, _Req_TC);

            _SystemType = drawingData.SystemType;
            _ageGroups = drawingData.ageGroups;
            _GeneralNotes = drawingData.GeneralNotes;
            _SiteDimensions = drawingData.SiteDimensions;
            _EC = drawingData.EC;
            _AC = drawingData.AC;
            _Req_AC = drawingData.Req_AC;
            _RC = drawingData.RC;
            _Req_RC = drawingData.Req_RC;
            _GC = drawingData.GC;
            _Req_GC = drawingData.Req_GC;
            _TC = drawingData.GT;
            _Req_TC = drawingData.Req_GT;
            _ContainsSF = drawingData.ContainsSF;
            _ContainsNonSF = drawingData.ContainsNonSF;
            _NoSystemTypeOrAgeRange = drawingData.NoSystemTypeOrAgeRange;
            _SystemTypeList = drawingData.SystemTypeList;
            // The caller's count object is replaced by the one CalculateDrawingData returns.
            SP_ADA_Counts = drawingData.SP_ADA_Counts;

            const double dpi = 72; // For PDFs, DPI should be 72, not 96.

            // AddPage appends the page to the document, so it appears in the output even if the
            // caller ignores the return value.
            PdfPage page = document.AddPage();

            // The outer border ends at x 2570 and y 1708 (20 plus 2550, 20 plus 1688), so these
            // poster size constants must be at least that large for the border to show in full.
            page.Width = PosterPaperSizeWidth;
            page.Height = PosterPaperSizeHeight;

            // Get an XGraphics object for drawing
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // One formatter is reused for every text block, so its Alignment is set again before
            // each DrawString. XTextFormatter only accepts XStringFormats.TopLeft, which is why
            // every call passes it.
            XTextFormatter tf = new XTextFormatter(gfx);


            // Filling a rectangle with a fully transparent brush leaves no visible mark, so the
            // DrawRectangle calls that use it only outline where the text box is placed.
            XColor XTransparentLocal = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor XBlackLocal = new XColor() { A = 255, R = 0, G = 0, B = 0 };

            var _Margin_H = 10;
            double OffsetX = 10;
            double OffsetY = 10;

            double Border1Y_Offset = -33;

            // DRAW OUTER BORDER
            XPen pen1 = new XPen(XBlack, 1);
            XSize roundedCorners = new XSize(8, 8);

            int posterBorderWidth = 2550;
            int posterBorderHeight = 1688;

            // Margin 10 plus offset 10 puts the border's top-left corner at (20, 20) in PDF
            // points.
            XRect rect = new XRect(1 * _Margin_H + Convert.ToInt32(OffsetX), 1 * _Margin_H + Convert.ToInt32(OffsetY), posterBorderWidth, posterBorderHeight);
            gfx.DrawRoundedRectangle(pen1, rect, roundedCorners);

            // ADD TITLE
            int _HeaderFontSize = 24;
            XFont HeaderFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, _HeaderFontSize);
            // The project name is drawn at (27, 30), and the subtitle at (27, 68) sits below it.
            XRect r1 = new XRect(17 + OffsetX, 20 + OffsetY, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_ProjectName, HeaderFont, new XSolidBrush(XBlack), r1, XStringFormats.TopLeft);

            int _HeaderFontSize2 = 20;
            XFont HeaderFont2 = new XFont(PlayDesignerUserExt.DefaultOutputFont, _HeaderFontSize2);
            XRect r2 = new XRect(17 + OffsetX, 58 + OffsetY, 365, 12);


            gfx.DrawRectangle(new XSolidBrush(XTransparent), r2);
            tf.Alignment = XParagraphAlignment.Left;
            // The subtitle is the caller's drawing name followed by " 3D".
            tf.DrawString(DrawingName + " 3D", HeaderFont2, new XSolidBrush(XBlack), r2, XStringFormats.TopLeft);

            // ADD Conformance Header
            int conf_x = 2165;
            // conf_x2 is used only as a vertical base for the footer rows, not as an x position.
            int conf_x2 = 1657;

            int conf_y = 20;
            int conf_width = 275;

            // The conformance block starts at x 2175 (conf_x plus OffsetX). Its labels sit 18
            // points below conf_y, and its values 9 points lower again.
            XRect conformance_header = new XRect(conf_x + OffsetX, conf_y + 1 + OffsetY, conf_width, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), conformance_header);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), conformance_header, XStringFormats.TopLeft);

            XPen thinPenS = new XPen(XBlack, 1);
            thinPenS.LineCap = XLineCap.Round;
            // A zero-height rectangle stroked with the pen draws a 275-point horizontal rule under
            // the header at y 45.
            XRect thinLine1 = new XRect(conf_x - 1 + OffsetX, conf_y + 15 + OffsetY, conf_width, 0);
            System.Windows.Rect thinLine2 = new System.Windows.Rect(405 + OffsetX, conf_y + 15 + OffsetY, conf_width, 0);
            gfx.DrawRectangle(thinPenS, new XSolidBrush(XBlack), thinLine1);

            XRect rtIcon = new XRect(conf_x + 116 + OffsetX, conf_y + 18 + OffsetY, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), rtIcon);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(XBlackLocal), rtIcon, XStringFormats.TopLeft);
            XRect geIcon = new XRect(conf_x + 188 + OffsetX, conf_y + 18 + OffsetY, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), geIcon);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(XBlackLocal), geIcon, XStringFormats.TopLeft);

            XRect taIcon = new XRect(conf_x + 228 + OffsetX, conf_y + 18 + OffsetY, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), taIcon);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(XBlackLocal), taIcon, XStringFormats.TopLeft);

            // The labels are laid out from left to right at column offsets -1, 54, 116, 188 and
            // 228 from conf_x, and each value cell further down reuses its label's offset.
            XRect accessibleCount = new XRect(conf_x + 54 + OffsetX, conf_y + 18 + OffsetY, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), accessibleCount);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(XBlackLocal), accessibleCount, XStringFormats.TopLeft);

            XRect elevatedLabel = new XRect(conf_x - 1 + OffsetX, conf_y + 18 + 1 + OffsetY, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), elevatedLabel);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(XBlackLocal), elevatedLabel, XStringFormats.TopLeft);

            XRect elevatedValue = new XRect(conf_x - 1 + OffsetX, conf_y + 18 + 9 + OffsetY, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), elevatedValue);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_EC, _RegularFont_Arial6, new XSolidBrush(XBlackLocal), elevatedValue, XStringFormats.TopLeft);

            XRect accessibleCountValue = new XRect(conf_x + 54 + OffsetX, conf_y + 18 + 9 + OffsetY, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), accessibleCountValue);
            tf.Alignment = XParagraphAlignment.Left;
            // Each grid cell is printed as "count/required"; for example "3" and "4" give "3/4",
            // and two empty strings give a bare "/".
            string ACvalue = string.Format("{0}/{1}", _AC, _Req_AC);
            tf.DrawString(ACvalue, _RegularFont_Arial6, new XSolidBrush(XBlackLocal), accessibleCountValue, XStringFormats.TopLeft);

            XRect rampCountValue = new XRect(conf_x + 116 + OffsetX, conf_y + 18 + 9 + OffsetY, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), rampCountValue);
            tf.Alignment = XParagraphAlignment.Left;
            string RCvalue = string.Format("{0}/{1}", _RC, _Req_RC);
            tf.DrawString(RCvalue, _RegularFont_Arial6, new XSolidBrush(XBlackLocal), rampCountValue, XStringFormats.TopLeft);

            XRect groundActiveCountValue = new XRect(conf_x + 188 + OffsetX, conf_y + 18 + 9 + OffsetY, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), groundActiveCountValue);
            tf.Alignment = XParagraphAlignment.Left;
            string GCvalue = string.Format("{0}/{1}", _GC, _Req_GC);
            tf.DrawString(GCvalue, _RegularFont_Arial6, new XSolidBrush(XBlackLocal), groundActiveCountValue, XStringFormats.TopLeft);

            XRect crawlTunnelCountValue = new XRect(conf_x + 228 + OffsetX, conf_y + 18 + 9 + OffsetY, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), crawlTunnelCountValue);
            tf.Alignment = XParagraphAlignment.Left;
            string GTvalue = string.Format("{0}/{1}", _TC, _Req_TC);
            tf.DrawString(GTvalue, _RegularFont_Arial6, new XSolidBrush(XBlackLocal), crawlTunnelCountValue, XStringFormats.TopLeft);

            // The badges are drawn only when CalculateDrawingData did not flag a missing system
            // type or age range. The system type badge also needs a non-empty list, and the age
            // badge needs a non-empty string. The "[Mixed]" default has already been replaced by
            // the returned value.
            if (!_NoSystemTypeOrAgeRange)
            {
                if (_SystemTypeList.Count > 0)
                {
                    // The system type badge goes at x 2475 and the age badge at x 2522, both at y
                    // 30, to the right of the count grid.
                    CreateSystemTypeBug((int)(conf_x + 300 + OffsetX), (int)(20 + OffsetY), _SystemType, gfx, tf);
                }

                if (_ageGroups != string.Empty)
                {
                    CreateAgeRangeBug((int)(conf_x + 347 + OffsetX), (int)(20 + OffsetY), _ageGroups, gfx, tf);
                }
            }

            // Add SitePlanBitmap
            try
            {
                // The image comes from the siteplaninfo argument. When it is null, no image is
                // drawn and the rest of the page is still built.
                if ((siteplaninfo.SitePlanImage3D) != null)
                {
                    Bitmap image2;

                    // A GDI+ bitmap with the same pixel size as the WPF bitmap receives the
                    // pixels, because FromGdiPlusImage works from a System.Drawing image.
                    image2 = new Bitmap(siteplaninfo.SitePlanImage3D.PixelWidth, siteplaninfo.SitePlanImage3D.PixelHeight,
                                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                    var data = image2.LockBits(new Rectangle(Point.Empty, image2.Size),
                                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                                image2.PixelFormat);

                    // Int32Rect.Empty copies the whole source. The buffer size is stride times
                    // height, so the copy fills exactly the locked region; UnlockBits must run
                    // before the bitmap is used.
                    siteplaninfo.SitePlanImage3D.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);

                    image2.UnlockBits(data);

                    int w = PosterSizeWidth;

                    // The width is fixed by PosterSizeWidth and the height follows the source
                    // aspect ratio. The image's top-left corner is at (25, 128).
                    var (h, bitmapHeightRatio) = CalcHeight(w, image2.Height, image2.Width);

                    int x = Convert.ToInt32(15 + OffsetX);
                    int y = Convert.ToInt32(118 + OffsetY);

                    XImage img = FromGdiPlusImage(image2);
                    gfx.DrawImage(img, x, y, w, h);
                    // A light gray rounded outline matching the image bounds is drawn only when
                    // the drawBorder flag is set.
                    if (drawBorder)
                    {
                        XSize roundedCornersS = new XSize(8, 8);
                        XRect rectS = new XRect(x, y, w, h);
                        XPen pen2 = new XPen(XLTGray, 1);
                        gfx.DrawRoundedRectangle(pen2, rectS, roundedCornersS);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while converting or drawing the image is only written to the
                // console, and the page is still returned without the image.
                Console.WriteLine(ex.Message);
            }



            XFont NoteHeaderFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);
            // The notes use Border1Y_Offset rather than OffsetY, so the header lands at y 79 (112
            // minus 33) and the text box at y 93, at the right edge near x 2475.
            XRect r11 = new XRect(2465 + OffsetX, 112 + Border1Y_Offset, 90, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), r11);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GENERAL NOTES", NoteHeaderFont, new XSolidBrush(XBlackLocal), r11, XStringFormats.TopLeft);

            XFont NoteTextFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);

            int noteWidth = 94;
            int noteHeight = 405;
            // XTextFormatter wraps the notes to the 94-point width inside a box 405 points tall.
            XRect r22 = new XRect(2465 + OffsetX, 126 + Border1Y_Offset, noteWidth, noteHeight);
            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), r22);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_GeneralNotes, NoteTextFont, new XSolidBrush(XBlackLocal), r22, XStringFormats.TopLeft);

            // The footer rows use conf_x2 as their y base: PROJECT # at y 1677 and DATE at y 1688.
            // Labels start at x 27 and values at x 105.
            XRect r12 = new XRect(17 + OffsetX, conf_x2 + 10 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r12);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), r12, XStringFormats.TopLeft);
            XRect r14 = new XRect(95 + OffsetX, conf_x2 + 10 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r14);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r14, XStringFormats.TopLeft);
            XRect r13 = new XRect(17 + OffsetX, conf_x2 + 21 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r13);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), r13, XStringFormats.TopLeft);
            XRect r15 = new XRect(95 + OffsetX, conf_x2 + 21 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r15);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats the date with the current culture, so the printed form
            // depends on the machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), r15, XStringFormats.TopLeft);
            XFont HeaderFont3 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);

            // The customer name is drawn in 13-point bold at (297, 1670), above the minimum use
            // zone row at y 1688.
            XRect r4 = new XRect(287 + OffsetX, conf_x2 + 3 + OffsetY, 280, 18);

            gfx.DrawRectangle(new XSolidBrush(XTransparentLocal), r4);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_CustomerName, HeaderFont3, new XSolidBrush(XBlackLocal), r4, XStringFormats.TopLeft);

            XRect r5 = new XRect(287 + OffsetX, conf_x2 + 21 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r5);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), r5, XStringFormats.TopLeft);
            XRect r37 = new XRect(367 + OffsetX, conf_x2 + 21 + OffsetY, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r37);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_SiteDimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), r37, XStringFormats.TopLeft);


            // The logo file is loaded on every call and sits outside the try block, so a missing
            // or unreadable file throws out of this method. It is placed at x 2435 and y 1659.
            XImage jpg = XImage.FromFile(_LogoPath);
            gfx.DrawImage(jpg, conf_x + 220 + OffsetX + 40, conf_x2 - 8 + OffsetY, _LogoWidth, _LogoHeight);

            return page;

        }

        /// <summary>
        /// Keeps the aspect ratio. For example, w 2000 with a 1600 by 1200 bitmap gives a ratio of
        /// 0.75 and a height of 1500. Convert.ToInt32 rounds halves to even, and a zero bitmapWidth
        /// makes the ratio non-finite, which makes Convert.ToInt32 throw.
        /// </summary>
        public static (int, double) CalcHeight(int w, int bitmapHeight, int bitmapWidth)
        {
            double bitmapHeightRatio = Convert.ToDouble(bitmapHeight) / Convert.ToDouble(bitmapWidth);
            int h = Convert.ToInt32(w * bitmapHeightRatio);
            return (h, bitmapHeightRatio);
        }

        /// <summary>
        /// Builds totals in a new count object rather than changing the dictionary entries; an
        /// empty dictionary adds nothing to it.
        /// </summary>
        public ADACountsType Calc_SP_ADA_Counts(ADACountsType SP_Counts_Temp, Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary)
        {
            bool bUseAdvancedADA = true;

            bool thisLocalizeSalesRep = true;

            ADACountsType ADACounts = new ADACountsType();

            // Each dictionary entry adds its own counts to the running totals, and the order of
            // entries does not affect the sums.
            foreach (KeyValuePair<string, ADACountsType> DT_ADA_Row in DT_ADA_Counts_Dictionary)
            {
                ADACounts.EC += DT_ADA_Row.Value.EC;
                ADACounts.AC += DT_ADA_Row.Value.AC;
                ADACounts.RC += DT_ADA_Row.Value.RC;
                ADACounts.GC += DT_ADA_Row.Value.GC;
                ADACounts.TC += DT_ADA_Row.Value.TC;
                ADACounts.UI += DT_ADA_Row.Value.UI;

                if (bUseAdvancedADA)
                {
                    ADACounts.OEC += DT_ADA_Row.Value.OEC;
                    ADACounts.OAC += DT_ADA_Row.Value.OAC;
                    ADACounts.ORC += DT_ADA_Row.Value.ORC;
                    ADACounts.OGC += DT_ADA_Row.Value.OGC;
                    ADACounts.OTC += DT_ADA_Row.Value.OTC;
                    ADACounts.UI += DT_ADA_Row.Value.UI;
                }
            }

            if (!bUseAdvancedADA)
            {
                ADACounts.OEC = SP_Counts_Temp.OEC;
                ADACounts.OAC = SP_Counts_Temp.OAC;
                ADACounts.ORC = SP_Counts_Temp.ORC;
                ADACounts.OGC = SP_Counts_Temp.OGC;
                ADACounts.OTC = SP_Counts_Temp.OTC;
            }

            // EC / 2 is integer division before Math.Ceiling; for example, EC 7 gives a threshold
            // of 3. When RC reaches that threshold, the RGC and RTC fields are cleared.
            if (ADACounts.RC >= Convert.ToInt32(Math.Ceiling(Convert.ToDouble(ADACounts.EC / 2))))
            {
                ADACounts.RGC = 0;
                ADACounts.RTC = 0;
            }

            if (thisLocalizeSalesRep)
            {
                // Required counts are derived from the summed totals through
                // UpdateSpRequiredCounts.
                SP_Counts_Temp = UpdateSpRequiredCounts(ADACounts);
                UpdateADAPreview(ADACounts);
            }
            else
            {
                ADACounts.REC = Calc_Required_Count("EC", ADACounts.EC + ADACounts.OEC, ADACounts.RC + ADACounts.ORC, ADACounts.UI);
                ADACounts.RAC = Calc_Required_Count("AC", ADACounts.EC + ADACounts.OEC, ADACounts.RC + ADACounts.ORC, ADACounts.UI);
                ADACounts.RRC = Calc_Required_Count("RC", ADACounts.EC + ADACounts.OEC, ADACounts.RC + ADACounts.ORC, ADACounts.UI);
                ADACounts.RGC = Calc_Required_Count("GC", ADACounts.EC + ADACounts.OEC, ADACounts.RC + ADACounts.ORC, ADACounts.UI);
                ADACounts.RTC = Calc_Required_Count("TC", ADACounts.EC + ADACounts.OEC, ADACounts.RC + ADACounts.ORC, ADACounts.UI);
            }

            return ADACounts;
        }

        /// <summary>
        /// Each required field is computed from the combined totals, EC plus OEC and RC plus ORC,
        /// with UI passed through. The same object is then handed to UpdateADAPreview and returned.
        /// </summary>
        public ADACountsType UpdateSpRequiredCounts(ADACountsType SP_Count)
        {
            SP_Count.REC = Calc_Required_Count("EC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RAC = Calc_Required_Count("AC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RRC = Calc_Required_Count("RC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RGC = Calc_Required_Count("GC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RTC = Calc_Required_Count("TC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);

            string SP_ADA_AC_Value = SP_Count.RAC.ToString();
            string SP_ADA_RC_Value = SP_Count.RRC.ToString();
            string SP_ADA_GC_Value = SP_Count.RGC.ToString();
            string SP_ADA_TC_Value = SP_Count.RTC.ToString();

            UpdateADAPreview(SP_Count);

            return SP_Count;
        }

        /// <summary>
        /// Maps fieldName to a required minimum computed from the EC and RC totals. Math.Round uses
        /// its default rounding, which sends halves to the even number.
        /// </summary>
        public int Calc_Required_Count(string fieldName, int EC, int RC, int UniqueItemsListCount)
        {
            switch (fieldName)
            {
                case "EC":
                    // Half of EC, rounded up; for example, EC 7 gives 4.
                    return (int)Math.Ceiling(EC / 2.0);
                case "AC":
                    // Below 20 this is half of EC rounded up, for example EC 9 gives 5. From 20
                    // upward it is a quarter of EC rounded, for example EC 30 gives 7.5 and then
                    // 8, while EC 26 gives 6.5 and then 6.
                    return (EC < 20) ? (int)Math.Ceiling(EC / 2.0) : (int)Math.Round(EC * 0.25);
                case "RC":
                    // Zero below 20; otherwise the same quarter as AC, for example EC 22 gives 5.5
                    // and then 6.
                    return (EC < 20) ? 0 : (int)Math.Round(EC * 0.25);
                case "GC":
                    // EC / 2 is integer division. For example, EC 10 with RC 4 passes because 4 is
                    // less than 5 and returns the ceiling of 9 / 3, which is 3, while RC 5 returns
                    // 0.
                    return (RC < EC / 2) ? (int)Math.Ceiling((EC - 1) / 3.0) : 0;
                case "TC":
                    // This uses the same integer-half test as GC. When RC is below it, the result
                    // steps by EC: 0 up to 1, 1 up to 4, 2 up to 7, 3 up to 19, 4 up to 25 and 5
                    // above. For example, EC 10 with RC 2 gives 3.
                    if (RC < EC / 2)
                    {
                        if (EC <= 1)
                            return 0;
                        else
                            if (EC <= 4)
                            return 1;
                        else
                                if (EC <= 7)
                            return 2;
                        else
                                    if (EC <= 19)
                            return 3;
                        else
                                        if (EC <= 25)
                            return 4;
                        else
                            return 5;
                    }
                    else
                        return 0;
                // An unrecognized field name gives 0 rather than an error.
                default:
                    return 0;
            }
        }

        public void UpdateADAPreview(ADACountsType SP_Count)
        {
        }
    }
}
