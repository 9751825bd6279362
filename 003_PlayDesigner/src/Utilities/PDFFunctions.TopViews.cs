/*
 * Builds one PDF page showing a play structure's top view, with an ADA count table, type and age
 * badges, notes and a bottom title block. Four public wrappers each pass a paper width, paper
 * height and maximum image width to the private CreateTopView. CreateTopView adds a page to the
 * caller's PdfDocument and draws on it through one XGraphics and one XTextFormatter. Most
 * positions are fixed offsets from the top-left corner or from x_off and y_off, which are measured
 * back from the right and bottom edges, so one layout fits each paper size. The structure image is
 * drawn only for the two top-view drawing names, and an error while drawing it is printed and
 * skipped so the rest of the page still renders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using PlayDesigner.Data_Structures;
using Ionic.Zip;
using System.Net.Http;
using System.Speech.Synthesis;
using Amazon.S3;
using System.Printing;
using Amazon.S3.Model;
using Amazon;
using Renci.SshNet;
using System.Management;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Windows.Media.Media3D;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        /// <summary>
        /// Poster wrapper: passes the poster constants to CreateTopView and returns the page it
        /// added to document. The three wrappers below differ from it only in the three size
        /// constants they pass.
        /// </summary>
        public static PdfPage CreateTopView36x24(string DrawingName, TopViewStructureInformation tvsi, MainWindow mw, DateTime ServerTime, 
            PdfDocument document)
        {
            return CreateTopView(DrawingName, tvsi, mw, ServerTime, document, PosterPaperSizeWidth, PosterPaperSizeHeight, PosterSizeWidth);
        }

        /// <summary>
        /// The top view page on Letter (11 x 8.5 in, landscape), the layout of CreateTopView36x24
        /// laid out on the smaller page.
        /// </summary>
        public static PdfPage CreateTopView11x85(string DrawingName, TopViewStructureInformation tvsi, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            return CreateTopView(DrawingName, tvsi, mw, ServerTime, document, LetterPaperSizeWidth, LetterPaperSizeHeight, LetterSizeWidth);
        }

        /// <summary>
        /// The top view page on Legal (14 x 8.5 in, landscape).
        /// </summary>
        public static PdfPage CreateTopView14x85(string DrawingName, TopViewStructureInformation tvsi, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            return CreateTopView(DrawingName, tvsi, mw, ServerTime, document, LegalPaperSizeWidth, LegalPaperSizeHeight, LegalSizeWidth);
        }

        /// <summary>
        /// The top view page on Ledger (17 x 11 in, landscape).
        /// </summary>
        public static PdfPage CreateTopView17x11(string DrawingName, TopViewStructureInformation tvsi, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            return CreateTopView(DrawingName, tvsi, mw, ServerTime, document, LedgerPaperSizeWidth, LedgerPaperSizeHeight, LedgerSizeWidth);
        }

        /// <summary>
        /// Lays out one top view page of paperWidth x paperHeight points. The ADA table, notes,
        /// title block and logo are placed from the right and bottom edges, and the image is drawn
        /// at most sizeWidth wide, narrower where it would reach the title block.
        /// </summary>
        private static PdfPage CreateTopView(string DrawingName, TopViewStructureInformation tvsi, MainWindow mw, DateTime ServerTime,
            PdfDocument document, int paperWidth, int paperHeight, int sizeWidth)
        {
            // Stored in a static field shared by the partial class, so after this line it holds
            // the window from the latest call.
            _MainWindow = mw;

            // The Quavivan logo is used only when the user class, upper-cased, equals "QUAVIVAN";
            // every other class gets the reps logo. UserClass must not be null here, because
            // ToUpper would throw.
            string logoName = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // The logo path is the support folder plus Images\ plus the chosen file name. It is
            // only read at the end of the method, when the logo is drawn.
            _LogoPath = mw.SupportPath + string.Format($@"Images\{logoName}");

            // Each point equals 1/72 inch or 1/2.54 cm.
            // http://pdfsharp.net/wiki/Innovation.ashx
            double databaseScale = 72;

            // Create an empty page in this document.
            PdfPage page = document.AddPage();
            // Page size and all coordinates below are in PDF points, 72 per inch. The inner border
            // is 42 by 40 smaller than the page and offset by 20 on each axis.
            page.Width = paperWidth;
            page.Height = paperHeight;

            // Get an XGraphics object for drawing on this page.
            XGraphics gfx = XGraphics.FromPdfPage(page);

            XTextFormatter tf = new XTextFormatter(gfx);

            // Alpha 0 makes this fill invisible, so the background rectangles filled with it only
            // mark where each text block goes. The visible text is painted by the formatter.
            XColor XTransparentWhite = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor XRed = new XColor { A = 255, R = 0, G = 0, B = 0 };

            // Nearly every rectangle below, including the image and the logo, adds these 10-point
            // offsets, so changing them shifts the whole layout together.
            double crop_x = 10;
            double crop_y = 10;

            XPen XBlackPen = new XPen(XBlack, 1);
            XSize XBlackRounded = new XSize(8.0, 8.0);

            int x = Convert.ToInt32(10 + crop_x);
            int y = Convert.ToInt32(10 + crop_y);

            XRect innerBorder = new XRect(x, y, paperWidth - 42, paperHeight - 40);
            gfx.DrawRoundedRectangle(XBlackPen, innerBorder, XBlackRounded);

            // Project name in 24 point, then the drawing name below it in 20 point. Both boxes
            // start 27 points from the left edge (17 plus crop_x) and are 365 wide.
            XFont DealerFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Regular);
            XRect DealerRect = new XRect(17 + crop_x, 20 + crop_y, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), DealerRect);
            tf.Alignment = XParagraphAlignment.Left;
            string ProjectName = ProjectProperties.Instance.ProjectName;
            tf.DrawString(ProjectName, DealerFont, new XSolidBrush(XBlack), DealerRect, XStringFormats.TopLeft);

            XFont ProjFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 20, XFontStyleEx.Regular);
            XRect ProjRect = new XRect(17 + crop_x, 58 + crop_y, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), ProjRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(DrawingName, ProjFont, new XSolidBrush(XBlack), ProjRect, XStringFormats.TopLeft);

            // x_off and y_off anchor the right-side ADA table and the bottom title block. Example:
            // a 792 by 612 point page gives x_off 365 and y_off 541, so the ADA heading starts at
            // x 375 and the first title row at y 551.
            int x_off = paperWidth - 427;
            int y_off = paperHeight - 71;

            // The ADA table is a heading, a rule under it at y 45, a row of column names at y 48
            // to 49 and a row of counts at y 57. Its columns sit at x_off − 1, +54, +116, +188 and
            // +228, each with a fixed width.
            XRect adaAccess = new XRect(x_off + crop_x, 21 + crop_y, 275, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), adaAccess);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE", _BoldFont_Arial9, new XSolidBrush(XBlack), adaAccess, 
                            XStringFormats.TopLeft);

            // A rectangle of zero height stroked with a round-capped pen renders as a single
            // 275-point horizontal rule under the heading.
            XPen XLine = new XPen(XBlack, 1) { LineCap = XLineCap.Round };
            XRect lineRect1 = new XRect(x_off - 1 + crop_x, 35 + crop_y, 275, 0);
            var lineRect2 = new Rect(405 + crop_x, 35 + crop_y, 275, 0);
            gfx.DrawRectangle(XLine, new XSolidBrush(XBlack), lineRect1);

            XRect ramp = new XRect(x_off + 116 + crop_x, 38 + crop_y, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), ramp);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(XRed), ramp, XStringFormats.TopLeft);

            XRect ground = new XRect(x_off + 188 + crop_x, 38 + crop_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), ground);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND", _RegularFont_Arial6, new XSolidBrush(XRed), ground, XStringFormats.TopLeft);

            XRect types = new XRect(x_off + 228 + crop_x, 38 + crop_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), types);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES", _RegularFont_Arial6, new XSolidBrush(XRed), types, XStringFormats.TopLeft);

            XRect guidelines = new XRect(x_off + 54 + crop_x, 38 + crop_y, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), guidelines);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE", _RegularFont_Arial6, new XSolidBrush(XRed), guidelines, XStringFormats.TopLeft);

            XRect column1 = new XRect(x_off - 1 + crop_x, 39 + crop_y, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED", _RegularFont_Arial6, new XSolidBrush(XRed), column1, XStringFormats.TopLeft);

            // Each cell in the count row shows a value summed from two ADA_Counts fields. All
            // cells except the first also show, after a slash, the number returned by the matching
            // GetRequired method.
            int personCount = 0;
            int accessibleCount = 0;
            int rampCount = 0;
            int totalAccessNeeded = 0;
            int totalRampNeeded = 0;
            List<string> terms = new List<string>();
            int totalGroundNeeded;
            int totalTypesNeeded;

            XRect column2 = new XRect(x_off - 1 + crop_x, 47 + crop_y, 49, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column2);
            tf.Alignment = XParagraphAlignment.Left;
            // The ELEVATED cell prints only the sum EC + OEC, with no required value. This same
            // sum is the input to every GetRequired call below.
            personCount = tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.EC + tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.OEC;
            tf.DrawString(personCount.ToString(), _RegularFont_Arial6, new XSolidBrush(XRed), column2, XStringFormats.TopLeft);

            XRect column3 = new XRect(x_off + 54 + crop_x, 47 + crop_y, 59, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column3);
            tf.Alignment = XParagraphAlignment.Left;
            accessibleCount = tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.AC + tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.OAC;
            // Example: with 3 in accessibleCount and 5 returned here, the cell reads "3/5".
            totalAccessNeeded = GetRequiredNumberOfAccessibleEvents(personCount);

            string ca = $"{accessibleCount}/{totalAccessNeeded}";
            tf.DrawString(ca, _RegularFont_Arial6, new XSolidBrush(XRed), column3, XStringFormats.TopLeft);

            XRect column4 = new XRect(x_off + 116 + crop_x, 47 + crop_y, 63, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column4);
            tf.Alignment = XParagraphAlignment.Left;
            rampCount = tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.RC + tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.ORC;
            totalRampNeeded = GetRequiredNumberOfRampAccessibleEvents(personCount);

            string cc = $"{rampCount}/{totalRampNeeded}";
            tf.DrawString(cc, _RegularFont_Arial6, new XSolidBrush(XRed), column4, XStringFormats.TopLeft);

            XRect column5 = new XRect(x_off + 188 + crop_x, 47 + crop_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column5);
            tf.Alignment = XParagraphAlignment.Left;
            int groundCount = tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.GC + tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.OGC;
            // terms is still empty at this point, so both this call and the types call below
            // receive 0 as their third argument, together with personCount and rampCount.
            totalGroundNeeded = GetRequiredNumberOfGroundLevelEvents(personCount, rampCount, terms.Count);

            string cd = $"{groundCount}/{totalGroundNeeded}";
            tf.DrawString(cd, _RegularFont_Arial6, new XSolidBrush(XRed), column5, XStringFormats.TopLeft);

            XRect column6 = new XRect(x_off + 228 + crop_x, 47 + crop_y, 35, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), column6);
            tf.Alignment = XParagraphAlignment.Left;
            int typesCount = tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.TC + tvsi.AssociatedDesignTab.KCD_Data.ADA_Counts.OTC;
            totalTypesNeeded = GetRequiredNumberOfGroundTypes(personCount, rampCount, terms.Count);

            string column6String = $"{typesCount}/{totalTypesNeeded}";
            tf.DrawString(column6String, _RegularFont_Arial6, new XSolidBrush(XRed), column6, XStringFormats.TopLeft);

            // The system type and age range badges sit on the top row at x_off + 300 and x_off +
            // 347. Both are left out when ProductType is exactly "Site_Furnishings"; the
            // comparison is case-sensitive.
            if (tvsi.AssociatedDesignTab.KCD_Data.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((int)(x_off + 300 + crop_x), (int)(20 + crop_y), tvsi.AssociatedDesignTab.KCD_Data.SystemType, gfx, tf);

            if (tvsi.AssociatedDesignTab.KCD_Data.ProductType != "Site_Furnishings")
            {
                string ageRange = tvsi.AssociatedDesignTab.KCD_Data.AgeRange;
                string convertedAgeRange = Utilities.ConvertAgeRange(ageRange);
                // An empty result from ConvertAgeRange keeps the stored value, so the badge falls
                // back to the raw AgeRange text.
                if (convertedAgeRange != string.Empty) ageRange = convertedAgeRange;
                CreateAgeRangeBug((int)(x_off + 347 + crop_x), (int)(20 + crop_y), ageRange, gfx, tf);
            }

            // The try covers only the image. Any exception inside it, such as a null
            // StructureImage or a failed pixel copy, is written to the console, and the page is
            // still finished without the image.
            try
            {
                // Only these two exact names draw an image; any other DrawingName gets the table
                // and title block but no picture. The two branches do the same steps.
                if (DrawingName == "TOP VIEW")
                {
                    // The WPF bitmap is copied into a GDI+ bitmap of the same pixel size, 32 bits
                    // per pixel with premultiplied alpha. The PDF image is then made from that
                    // GDI+ bitmap.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(
                    tvsi.StructureImage.PixelWidth,
                    tvsi.StructureImage.PixelHeight,
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                    // LockBits exposes the bitmap's pixel memory for writing. CopyPixels with
                    // Int32Rect.Empty copies the whole source into it, using a buffer size of
                    // stride times height. UnlockBits must run before the bitmap is used again.
                    BitmapData data = bitmap.LockBits(
                    new Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                    ImageLockMode.WriteOnly,
                    bitmap.PixelFormat);
                    tvsi.StructureImage.CopyPixels(
                        Int32Rect.Empty,
                        data.Scan0,
                        data.Stride * data.Height,
                        data.Stride);
                    bitmap.UnlockBits(data);

                    // The image's top-left corner is at 25, 128. The available height runs from
                    // there to two points above the title block, y_off + 10 − 2 − 128, which is
                    // paperHeight − 191. That height times the aspect ratio gives a width, and the
                    // smaller of that width and sizeWidth is used. Example: paperHeight 612 leaves
                    // 421 points; a 2000 x 1000 bitmap then gives 842, so with a sizeWidth of 700
                    // the image is drawn 700 wide.
                    int scan_x = Convert.ToInt32(15 + crop_x);
                    int scan_y = Convert.ToInt32(118 + crop_y);

                    // Narrowed where the image would run into the title block (Letter, Legal, Ledger).
                    var targetWidth = Math.Min(sizeWidth, (int)((y_off + crop_y - 2 - scan_y) * bitmap.Width / (double)bitmap.Height));

                    // CalcHeight takes the target width, then height, then width of the bitmap;
                    // Item1 is the drawn height in points and Item2 is the scale. The image is
                    // drawn at the width above and its height follows from the aspect ratio.
                    var Results_int_double = CalcHeight(targetWidth, bitmap.Height, bitmap.Width);

                    int targetHeight = Results_int_double.Item1;
                    double targetScale = Results_int_double.Item2;

                    XImage TopViewImage = FromGdiPlusImage(bitmap);
                    gfx.DrawImage(TopViewImage, scan_x, scan_y, targetWidth, targetHeight);

                    // drawBorder is a flag held outside this method. When it is set, a light gray
                    // rounded outline is drawn exactly over the image rectangle.
                    if (drawBorder)
                    {
                        XSize XRoundness = new XSize(8, 8);
                        XRect XScanRec = new XRect(scan_x, scan_y, targetWidth, targetHeight);
                        XPen XLightgray = new XPen(XLTGray, 1);
                        gfx.DrawRoundedRectangle(XLightgray, XScanRec, XRoundness);
                    }
                }
                else if (DrawingName == "TOP VIEW (Footings)")
                {
                    // Same steps as the TOP VIEW branch; a change to image placement has to be
                    // made in both branches.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(
                    tvsi.StructureImage.PixelWidth,
                    tvsi.StructureImage.PixelHeight,
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                    BitmapData data = bitmap.LockBits(
                    new Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                    ImageLockMode.WriteOnly,
                    bitmap.PixelFormat);
                    tvsi.StructureImage.CopyPixels(
                        Int32Rect.Empty,
                        data.Scan0,
                        data.Stride * data.Height,
                        data.Stride);
                    bitmap.UnlockBits(data);

                    int scan_x = Convert.ToInt32(15 + crop_x);
                    int scan_y = Convert.ToInt32(118 + crop_y);

                    // Narrowed where the image would run into the title block (Letter, Legal, Ledger).
                    var targetWidth = Math.Min(sizeWidth, (int)((y_off + crop_y - 2 - scan_y) * bitmap.Width / (double)bitmap.Height));

                    var Results_int_double = CalcHeight(targetWidth, bitmap.Height, bitmap.Width);

                    int targetHeight = Results_int_double.Item1;
                    double targetScale = Results_int_double.Item2;

                    XImage TopViewImage = FromGdiPlusImage(bitmap);
                    gfx.DrawImage(TopViewImage, scan_x, scan_y, targetWidth, targetHeight);

                    if (drawBorder)
                    {
                        XSize XRoundness = new XSize(8, 8);
                        XRect XScanRec = new XRect(scan_x, scan_y, targetWidth, targetHeight);
                        XPen XLightgray = new XPen(XLTGray, 1);
                        gfx.DrawRoundedRectangle(XLightgray, XScanRec, XRoundness);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed, and the method goes on to return a page, so the
                // caller gets no signal that the image was skipped.
                Console.WriteLine(ex.Message);
            }

            // The notes and warning sit at x_off + 300, to the right of the table columns that start at
            // x_off. Their rectangles have fixed sizes, so XTextFormatter wraps the text
            // inside them and clips any text that does not fit.
            if (DrawingName == "TOP VIEW")
            {
                // General Notes title
                XFont GeneralNotesTitleFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);
                // The general notes and the warning are drawn only for "TOP VIEW", not for the
                // footings view. The notes title sits at y 79, the notes body at y 93 (94 x 105),
                // and the warning at y 185 (84 x 112).
                XRect GeneralNotesTitleRect = new XRect(x_off + 300 + crop_x, 69 + crop_y, 90, 11);
                gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), GeneralNotesTitleRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("GENERAL NOTES", GeneralNotesTitleFont, new XSolidBrush(XRed), GeneralNotesTitleRect, XStringFormats.TopLeft);

                // This conceptual plan is based on information provided prior to construction.
                XFont ConceptualPlanFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);
                XRect ConceptualPlanRect = new XRect(x_off + 300 + crop_x, 83 + crop_y, 94, 105);
                gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), ConceptualPlanRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("This conceptual plan is based on information provided prior to construction. " +
                                        "Detailed site information, including the following, should be obtained, evaluated, and utilized " +
                                        "in the final project design. Exact site dimensions, topography, existing utilities, soil conditions and drainage solutions.",
                                        ConceptualPlanFont, new XSolidBrush(XRed), ConceptualPlanRect, XStringFormats.TopLeft);

                XFont WARNINGFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);
                XRect WARNINGRect = new XRect(x_off + 300 + crop_x, 175 + crop_y, 84, 112);
                gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), WARNINGRect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("WARNING: Accessible safety surfacing material is required beneath and around this equipment" +
                                        " that has a critical height value (Fall Height) appropriate for the highest accessible part of this equipment." +
                                        " Refer to the CPSC'S Handbook For Public Playground Safety, Section 4: Surfacing.",
                                        WARNINGFont, new XSolidBrush(XRed), WARNINGRect, XStringFormats.TopLeft);
            }

            // The title block at the bottom left has three rows at y_off, y_off + 10 and y_off +
            // 21 (plus crop_y). Bold labels sit at x 27 and their values at x 105.
            XRect totalUsers = new XRect(17 + crop_x, y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), totalUsers);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), totalUsers, XStringFormats.TopLeft);

            XRect totalUsers1 = new XRect(95 + crop_x, y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), totalUsers1);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(tvsi.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), totalUsers1, 
                XStringFormats.TopLeft);

            XRect totalUsage = new XRect(17 + crop_x, 10 + y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), totalUsage);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), totalUsage, XStringFormats.TopLeft);

            XRect totalUsage1 = new XRect(95 + crop_x, 10 + y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), totalUsage1);            
            tf.Alignment = XParagraphAlignment.Left;
            // The project number comes from the same ProjectProperties singleton as the project
            // name at the top of the page.
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), totalUsage1, 
                XStringFormats.TopLeft);

            // Date 
            XRect date = new XRect(17 + crop_x, 21 + y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), date);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), date, XStringFormats.TopLeft);

            XRect date1 = new XRect(95 + crop_x, y_off + 21 + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), date1);            
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats ServerTime with the current culture, so the date layout
            // follows the machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), date1, 
                XStringFormats.TopLeft);

            XFont DealerFontEDIT = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);
            // The dealer name, bold 13 point, starts at x 297 in a box 280 wide and 18 tall, level
            // with the top of the title block.
            XRect rectDealerTitle = new XRect(287 + crop_x, 3 + y_off + crop_y, 280, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparentWhite), rectDealerTitle);
            tf.Alignment = XParagraphAlignment.Left;
            string keysString = DealerInformation.Instance.CompanyName;
            // This company name is printed as "Quavivan Systems"; every other dealer name prints
            // as stored.
            if (keysString == "Belrerio Craft, Inc.") keysString = "Quavivan Systems";
            tf.DrawString(keysString, DealerFontEDIT, new XSolidBrush(XRed), rectDealerTitle, XStringFormats.TopLeft);

            XRect rectMinUseZoneTitle = new XRect(287 + crop_x, 21 + y_off + crop_y, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rectMinUseZoneTitle);            
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE", _BoldFont_Arial9, new XSolidBrush(XBlack), rectMinUseZoneTitle, XStringFormats.TopLeft);
            
            // The use-zone value box starts 80 points to the right of its label, on the DATE row.
            XRect rectMinUseZone = new XRect(367 + crop_x, 21 + y_off + crop_y, 170, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), rectMinUseZone);            
            tf.Alignment = XParagraphAlignment.Left;
            // Feet are rounded up to whole numbers, but meters are computed from the unrounded
            // feet (times 0.3048) and rounded to three places. Example: a width of 30.2 and a
            // length of 40 print as "31' x 40' (9.205m x 12.192m)".
            string UseZVals = $"{Math.Ceiling(tvsi.AssociatedDesignTab.KCD_Data.UseZoneWidth)}' x {Math.Ceiling(tvsi.AssociatedDesignTab.KCD_Data.UseZoneLength)}'";
            string UseZValsMetric = $"({Math.Round(tvsi.AssociatedDesignTab.KCD_Data.UseZoneWidth*0.3048,3)}m x {Math.Round(tvsi.AssociatedDesignTab.KCD_Data.UseZoneLength*0.3048,3)}m)";
            tf.DrawString($"{UseZVals} {UseZValsMetric}", _RegularFont_Arial9, new XSolidBrush(XBlack), rectMinUseZone,
                XStringFormats.TopLeft);

            // The logo is loaded from the _LogoPath set at the start of the method. It is drawn at
            // x_off + 270, y_off + 2, and its size comes from _LogoWidth and _LogoHeight rather
            // than from the image itself.
            XImage image = XImage.FromFile(_LogoPath);
            gfx.DrawImage(image, x_off + 220 + crop_x + 40, y_off - 8 + crop_y, _LogoWidth, _LogoHeight);

            // AddPage already made the page part of document; returning it lets the caller work
            // with it further.
            return page;

        }

    }
}
