/*
 * Builds one PDF page for a 3D site plan drawing, adds it to the caller's document and returns it.
 * Project and dealer details come from shared instances. CalculateDrawingData supplies the values
 * for the ADA conformance table, the system type and age range badges, the general notes and the
 * minimum use zone line. The 3D image is copied from the site plan's bitmap into a GDI+ bitmap,
 * converted for PdfSharp and scaled to a fixed width. If that fails, the error is logged and the
 * rest of the page is still drawn. All other elements sit at fixed point coordinates.
 */
#region **** USING STATEMENTS ****
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.XPath;

using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;

using SQLTables;

using StringHelper;

using PlayDesigner.Data_Structures;
using RectangleF = System.Drawing.RectangleF;
using XColor = PdfSharp.Drawing.XColor;
using XFont = PdfSharp.Drawing.XFont;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;
using XImage = PdfSharp.Drawing.XImage;
using XPen = PdfSharp.Drawing.XPen;
using PlayDesignerData;
#endregion

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        #region 11x85 docs
        /// <summary>
        /// create a page for a 3D drawing. requires a siteplan object and a document already
        /// </summary>
        /// <param name="DrawingName"></param>
        /// <param name="siteplaninfo"></param>
        /// <param name="SP_ADA_Counts"></param>
        /// <param name="mw"></param>
        /// <param name="ServerTime"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        public static PdfPage CreateSitePlan3D11x85(string DrawingName, TopViewSiteInformation siteplaninfo, ADACountsType SP_ADA_Counts, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            // The window is stored in a shared static field before drawing starts; _LogoPath is
            // also set here and is read at the end when the logo is placed.
            _MainWindow = mw;
            // Any user class other than "QUAVIVAN", compared in upper case, gets the reps logo.
            string LogoFilename = ((PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan);
            // SupportPath is joined directly to "Images\\" with nothing in between, so it must
            // already end with a backslash for the logo file to be found.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", LogoFilename);
            // MetricUnits
            bool useMetric = mw.MetricUnits;
            // -- variables --
            string SystemType = string.Empty;
            string ageGroups = "[Mixed]";
            string ProjectNumber = ProjectProperties.Instance.ProjectNumber;
            string ProjectName = ProjectProperties.Instance.ProjectName;
            string CompanyName = DealerInformation.Instance.CompanyName;
            // This exact company name is printed on the sheet as "Quavivan Systems" instead.
            if (CompanyName == "Belrerio Craft, Inc.")
                CompanyName = "Quavivan Systems";
            string SiteDimensions = String.Empty;
            RenderTargetBitmap image = TopViewSiteInformation.Instance.SitePlanImage2D;
            string EC = string.Empty;
            string AC = string.Empty;
            string Req_AC = string.Empty;
            string RC = string.Empty;
            string Req_RC = string.Empty;
            string GC = string.Empty;
            string Req_GC = string.Empty;
            string GT = string.Empty;
            string Req_GT = string.Empty;
            string GeneralNotes = string.Empty;
            bool ContainsSF = false;
            bool ContainsNonSF = false;
            bool NoSystemTypeOrAgeRange = false;
            List<string> SystemTypeList = new List<string>();
            // CalculateDrawingData receives the empty defaults and returns a DrawingData whose
            // fields replace every local below, including the caller's ADA counts; since no
            // argument is passed by ref, only the returned object carries results.
            DrawingData ddata = CalculateDrawingData(SystemType, ageGroups, GeneralNotes, SiteDimensions, ContainsSF, ContainsNonSF, NoSystemTypeOrAgeRange, SystemTypeList, SP_ADA_Counts, EC, AC, Req_AC, RC, Req_RC, GC, Req_GC, GT, Req_GT);

            SystemType = ddata.SystemType;
            ageGroups = ddata.ageGroups;
            GeneralNotes = ddata.GeneralNotes;
            SiteDimensions = ddata.SiteDimensions;
            EC = ddata.EC;
            AC = ddata.AC;
            Req_AC = ddata.Req_AC;
            RC = ddata.RC;
            Req_RC = ddata.Req_RC;
            GC = ddata.GC;
            Req_GC = ddata.Req_GC;
            GT = ddata.GT;
            Req_GT = ddata.Req_GT;
            ContainsSF = ddata.ContainsSF;
            ContainsNonSF = ddata.ContainsNonSF;
            NoSystemTypeOrAgeRange = ddata.NoSystemTypeOrAgeRange;
            SystemTypeList = ddata.SystemTypeList;
            SP_ADA_Counts = ddata.SP_ADA_Counts;
            // --- Paper ---
            double PaperSizeMargin = 72;
            // The page is appended to the caller's document here, so it belongs to the document
            // even if later drawing throws.
            PdfPage page = document.AddPage();
            page.Width = LetterPaperSizeWidth; //for a large 3D drawing
            page.Height = LetterPaperSizeHeight;


            // All drawing below goes through this one XGraphics, and the text formatter wraps each
            // string inside the rectangle it is given.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            var txtFormatter = new XTextFormatter(gfx);
            // colors 
            XColor BestColor = new XColor { A = 0, R = 255, G = 255, B = 255 };
            // The white above has alpha 0, so boxes filled with it are fully transparent and leave
            // the page visible beneath their text; this black is opaque and used for that text.
            XColor bw = new XColor { A = 255, R = 0, G = 0, B = 0 };
            // offset
            double xOffset = 0;
            double yOffset = 0;

            // Page Border
            double borderOffset = -33;
            XPen p = new XPen(XBlack, 1);
            XSize cornerSize = new XSize(8, 8);

            int x = Convert.ToInt32(10 + xOffset);
            int y = Convert.ToInt32(10 + yOffset);
            // Outer frame: 770 by 590 points starting at (10,10), so it reaches x 780 and y 600,
            // with 8 point rounded corners.
            XRect border = new XRect(x, y, 770, 590);
            gfx.DrawRoundedRectangle(p, border, cornerSize);

            // Title block at the top left: project name in 14 point bold, with the drawing name
            // plus " 3D" on the next line.
            XRect titleArea = new XRect(17 + xOffset, 20 + yOffset, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleArea);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString(ProjectName, _BoldFont_Arial14, new XSolidBrush(XBlack), titleArea, XStringFormats.TopLeft);

            XRect titleArea2 = new XRect(17 + xOffset, 39 + yOffset, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleArea2);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString(DrawingName + " 3D", _BoldFont_Arial12, new XSolidBrush(XBlack), titleArea2, XStringFormats.TopLeft);

            // ADA
            XRect adaTitle = new XRect(405 + xOffset, 21 + yOffset, 275, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), adaTitle);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), adaTitle, XStringFormats.TopLeft);

            // The underline is a zero-height rectangle, so the rounded-cap pen stroke alone gives
            // a 275 point horizontal line under the ADA heading.
            XPen adaLine = new XPen(XBlack, 1);
            adaLine.LineCap = XLineCap.Round;
            XRect ADAUnderline = new XRect(404 + xOffset, 35 + yOffset, 275, 0);
            Rect ADAUnderline2 = new Rect(405 + xOffset, 35 + yOffset, 275, 0);
            gfx.DrawRectangle(adaLine, new XSolidBrush(XBlack), ADAUnderline);

            // adaRatios
            XRect adaCat1 = new XRect(521 + xOffset, 38 + yOffset, 63, 11);
            // ADA table: the row near y 38 holds labels in five columns at x 404, 459, 521, 593
            // and 633, and the row at y 47 holds the matching values in the same columns.
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat1);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(bw), adaCat1, XStringFormats.TopLeft);
            XRect adaCat2 = new XRect(593 + xOffset, 38 + yOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat2);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(bw), adaCat2, XStringFormats.TopLeft);
            XRect adaCat3 = new XRect(633 + xOffset, 38 + yOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat3);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(bw), adaCat3, XStringFormats.TopLeft);


            XRect adaCat4 = new XRect(459 + xOffset, 38 + yOffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat4);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(bw), adaCat4, XStringFormats.TopLeft);

            XRect adaCat5 = new XRect(404 + xOffset, 39 + yOffset, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat5);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(bw), adaCat5, XStringFormats.TopLeft);

            XRect adaCat6 = new XRect(404 + xOffset, 47 + yOffset, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat6);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            // The ELEVATED column shows EC on its own, while the other four columns each show a
            // count over its required count.
            txtFormatter.DrawString(EC, _RegularFont_Arial6, new XSolidBrush(bw), adaCat6, XStringFormats.TopLeft);

            XRect adaCat7 = new XRect(459 + xOffset, 47 + yOffset, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat7);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            // For example, an AC of 3 and a Req_AC of 2 print as 3/2; if both strings are empty
            // the box shows just a slash.
            string combinedStatement7 = AC + "/" + Req_AC;
            txtFormatter.DrawString(combinedStatement7, _RegularFont_Arial6, new XSolidBrush(bw), adaCat7, XStringFormats.TopLeft);

            XRect adaCat8 = new XRect(521 + xOffset, 47 + yOffset, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat8);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            string combinedStatement8 = RC + "/" + Req_RC;
            txtFormatter.DrawString(combinedStatement8, _RegularFont_Arial6, new XSolidBrush(bw), adaCat8, XStringFormats.TopLeft);

            XRect adaCat9 = new XRect(593 + xOffset, 47 + yOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat9);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            string combinedStatement9 = GC + "/" + Req_GC;
            txtFormatter.DrawString(combinedStatement9, _RegularFont_Arial6, new XSolidBrush(bw), adaCat9, XStringFormats.TopLeft);

            XRect adaCat10 = new XRect(633 + xOffset, 47 + yOffset, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), adaCat10);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            string combinedStatement10 = GT + "/" + Req_GT;
            txtFormatter.DrawString(combinedStatement10, _RegularFont_Arial6, new XSolidBrush(bw), adaCat10, XStringFormats.TopLeft);


            // Both badges are skipped when CalculateDrawingData sets the flag, and each also needs
            // its own value: a non-empty system type list, or a non-empty age group string.
            if (!NoSystemTypeOrAgeRange)
            {
                if (SystemTypeList.Count > 0)
                    CreateSystemTypeBug(685 + (int)(xOffset), 20 + (int)(yOffset), SystemType, gfx, txtFormatter);

                if (ageGroups != string.Empty)
                    CreateAgeRangeBug(730 + (int)(xOffset), 20 + (int)(yOffset), ageGroups, gfx, txtFormatter);
            }

            // insert siteplanimage area

            try
            {
                // With no 3D image the page is still produced, and the image area is left blank.
                if (siteplaninfo.SitePlanImage3D != null)
                {
                    // The pixels are copied into a GDI+ bitmap of the same size at 32 bits per
                    // pixel, premultiplied ARGB; Int32Rect.Empty copies the whole source into a
                    // buffer of stride times height bytes.
                    System.Drawing.Bitmap siteplanbmp = new System.Drawing.Bitmap(siteplaninfo.SitePlanImage3D.PixelWidth, siteplaninfo.SitePlanImage3D.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    System.Drawing.Imaging.BitmapData bmpdata = siteplanbmp.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, siteplanbmp.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, siteplanbmp.PixelFormat);
                    siteplaninfo.SitePlanImage3D.CopyPixels(System.Windows.Int32Rect.Empty, bmpdata.Scan0, bmpdata.Stride * bmpdata.Height, bmpdata.Stride);
                    // The bits must be unlocked before FromGdiPlusImage reads the bitmap,
                    // or GDI+ rejects it as in use.
                    siteplanbmp.UnlockBits(bmpdata);

                    // The image width is fixed at 5 points less than LetterSizeWidth; CalcHeight
                    // returns the height to draw at that width together with a ratio used for
                    // vertical centring.
                    var width = LetterSizeWidth - 5;

                    var CalcedDim = CalcHeight(width, siteplanbmp.Height, siteplanbmp.Width);
                    var imgHeight = CalcedDim.Item1;
                    // When the ratio, rounded to four places, is below 0.6879, the next step sets
                    // yOffset to half the gap between width × 0.6879 and the image height. For
                    // example, a width of 600 and a height of 300 give (412.74 − 300) / 2 = 56.37,
                    // rounded to 56, which moves the image top from y 78 to 134.
                    var ratio = CalcedDim.Item2;

                    // y align (could eventually break out for landscape)
                    if (Math.Round(ratio, 4) < 0.6879)
                        yOffset = Convert.ToInt32((width* 0.6879 - imgHeight) / 2);

                    // The image is drawn at x 15 and y 78, plus any centring offset set above.
                    int xXpos = Convert.ToInt32(15 + xOffset);
                    int xYpos = Convert.ToInt32(78 + yOffset);

                    var image1 = FromGdiPlusImage(siteplanbmp);

                    gfx.DrawImage(image1, (double)xXpos, (double)xYpos, width, imgHeight);
                    #region border

                    // When drawBorder is set, a light gray rounded rectangle is drawn with exactly
                    // the image's position and size.
                    if (drawBorder)
                    {
                        var imgCornerRadius = new XSize(8, 8);
                        var imgBorderRect = new XRect(xXpos, xYpos, width, imgHeight);
                        var pdfp = new XPen(XLTGray, 1);
                        gfx.DrawRoundedRectangle(pdfp, imgBorderRect, imgCornerRadius);

                    }
                    #endregion
                }
            }
            catch (Exception xcp)
            {
                // Any error in converting or drawing the image is only written to the console; the
                // method carries on and returns the page without the image.
                Console.WriteLine(xcp.Message);
            }


            // The reset is needed because centring may have changed yOffset; without it the notes
            // and footer would shift down with the image.
            yOffset = 0;
            // GENERAL NOTES
            XFont oFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyle.Bold);
            // Only the general notes block uses borderOffset, which lifts it 33 points: the banner
            // sits at y 69 instead of 102, and the 94 by 405 point text box below it starts at y
            // 83.
            XRect notesBanner = new XRect(680 + xOffset, 102 + yOffset + borderOffset, 90, 11);
            gfx.DrawRectangle(new XSolidBrush(BestColor), notesBanner);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("GENERAL NOTES", oFont, new XSolidBrush(bw), notesBanner, XStringFormats.TopLeft);

            XFont sFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyle.Regular);
            XRect notesArea = new XRect(680 + xOffset, 116 + yOffset + borderOffset, 94, 405);
            gfx.DrawRectangle(new XSolidBrush(BestColor), notesArea);

            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString(GeneralNotes, sFont, new XSolidBrush(bw), notesArea, XStringFormats.TopLeft);

            yOffset = 0;
            // Project
            XRect ProjectBoxText = new XRect(17 + xOffset, 572 + yOffset, 80, 11);
            // Footer rows: bold labels at x 17 with values at x 95, the project number at y 572
            // and the date at y 583.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), ProjectBoxText);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), ProjectBoxText, XStringFormats.TopLeft);

            XRect ProjectBoxNumber = new XRect(95 + xOffset, 572 + yOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), ProjectBoxNumber);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString(ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), ProjectBoxNumber, XStringFormats.TopLeft);

            XRect DateBox = new XRect(17 + xOffset, 583 + yOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), DateBox);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), DateBox, XStringFormats.TopLeft);

            XRect DateBox2 = new XRect(95 + xOffset, 583 + yOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), DateBox2);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats with the current culture, so the order of day and month
            // follows the machine's settings.
            txtFormatter.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), DateBox2, XStringFormats.TopLeft);
            
            XFont fFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyle.Bold);
            // The company name, after the substitution made at the top, is printed in 13 point
            // bold just above the minimum use zone row.
            XRect CompanyBox = new XRect(287 + xOffset, 565 + yOffset, 280, 18);
            gfx.DrawRectangle(new XSolidBrush(BestColor), CompanyBox);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString(CompanyName, fFont, new XSolidBrush(bw), CompanyBox, XStringFormats.TopLeft);

            XRect MUZ = new XRect(287 + xOffset, 583 + yOffset, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), MUZ);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            txtFormatter.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), MUZ, XStringFormats.TopLeft);

            XRect MUZ2 = new XRect(367 + xOffset, 583 + yOffset, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), MUZ2);
            txtFormatter.Alignment = XParagraphAlignment.Left;
            // SiteDimensions comes from CalculateDrawingData and is printed as given, in a 170
            // point wide box.
            txtFormatter.DrawString(SiteDimensions, _RegularFont_Arial9, new XSolidBrush(XBlack), MUZ2, XStringFormats.TopLeft);

            // This load sits outside the try block, so an exception from it, such as a missing
            // logo file, leaves this method and no page is returned.
            XImage image2 = XImage.FromFile(_LogoPath);
            // The logo is placed at x 655 and y 555 at the fixed _LogoWidth and _LogoHeight,
            // whatever the image's own proportions are.
            gfx.DrawImage(image2, xOffset + 615 + 40, (double)555 + yOffset, (double)_LogoWidth, (double)_LogoHeight);

            return page;
        }
        #endregion
    }
}
