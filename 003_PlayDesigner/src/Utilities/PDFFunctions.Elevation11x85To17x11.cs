/*
 * Each method builds one PDF page that shows a structure's elevation view, for 11x8.5, 14x8.5 or
 * 17x11 inch paper. A method adds a page to the given document and sizes it in points (72 per
 * inch). It then draws the project title, optional system-type and age-range badges, the elevation
 * image centred on the page, a ground line with an optional whitening band, dimension annotations,
 * a structure/project/date block, the logo and a rounded page border. Before drawing, each method
 * sets the shared static fields _MainWindow and _LogoPath. The ground line and dimensions are
 * placed relative to the image's centred position.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Xml.XPath;
using PlayDesigner.Data_Structures;
using System.Windows;

using SQLTables;
using HtmlAgilityPack;
using System.IO.Compression;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Builds a landscape letter page, 792 by 612 points. ElevationImages must hold at least
        /// one entry, since First throws on an empty collection. The original image is found under
        /// that first entry's key.
        /// </summary>
        public static PdfPage CreateElevation11x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;

            // Any user class other than QUAVIVAN, compared without regard to case, gets the reps
            // logo. UserClass must not be null, since ToUpper is called on it.
            String Logo = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;

            // SupportPath is joined by plain concatenation, so it must already end with a path
            // separator for the Images folder to resolve.
            _LogoPath = mw.SupportPath + @"Images\" + Logo;

            PdfPage p = document.AddPage();
            p.Width = 11 * 72;
            p.Height = 8.5 * 72;

            XGraphics gfx = XGraphics.FromPdfPage(p);

            PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);

            // Both offsets are zero, so every coordinate below is an absolute point position from
            // the page's top-left corner.
            double xOff = 0;
            double yOff = 0;

            // The title box is 365 by 18 points at (17, 20).
            XRect r = new XRect(17 + xOff, 20 + yOff, 365, 18);
            // This box is filled with XTransparent. It places nothing visible and only marks where
            // the formatter lays out the text.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
            string s = ProjectProperties.Instance.ProjectName;
            tf.DrawString(s, _BoldFont_Arial14, new XSolidBrush(XBlack), r, PdfSharp.Drawing.XStringFormats.TopLeft);

            // The second heading line sits at y = 20 + 14 + 5 = 39, below the 14-point title with
            // a 5-point gap.
            XRect r2 = new XRect(17 + xOff, 20 + 14 + 5 + yOff, 365, 12);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r2);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
            // The first image key, uppercased, names the view. For example, a key of "front"
            // prints "FRONT ELEVATION".
            tf.DrawString(elevView.ElevationImages.Keys.First().ToUpper() + " ELEVATION", _BoldFont_Arial12, new XSolidBrush(XBlack), r2, PdfSharp.Drawing.XStringFormats.TopLeft);

            Int32 NewXLoc = 685;

            // Site furnishings get neither badge. The comparison is an ordinal, case-sensitive
            // string match.
            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((Int32)(NewXLoc + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((Int32)(730 + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.AgeRange, gfx, tf);

            // These stay zero when the first image is null. The ground line and dimensions are
            // then measured from the page's top-left corner.
            Int32 ImageXLoc = 0;
            Int32 ImageYLoc = 0;
            int desiredWidth = 0;
            int desiredHeight = 0;

            if (elevView.ElevationImages.Values.First() != null)
            {
                string k = elevView.ElevationImages.Keys.First();
                System.Drawing.Image bitmap = elevView.ElevationImages.Values.First();
                // The original image is looked up by the same key as the scaled one, so
                // OriginalImages must contain that key or the indexer throws.
                System.Drawing.Image bitmap_Orig = elevView.OriginalImages[k];

                // Centres the scaled image on the page. For a 500-pixel-wide image: (792 - 500) /
                // 2 = 146. Convert.ToInt32 rounds halves to even, so (792 - 501) / 2 = 145.5
                // becomes 146. An image wider than the page gets a negative position.
                ImageXLoc = System.Convert.ToInt32(((p.Width - (bitmap.Width)) / 2));
                ImageYLoc = System.Convert.ToInt32(((p.Height - (bitmap.Height)) / 2));
                // The scaled image's pixel size is used directly as its size in points.
                desiredWidth = bitmap.Width;
                desiredHeight = bitmap.Height;

                // The original image is drawn but stretched into the scaled image's footprint. Its
                // placement and size therefore come from the scaled image, while the pixels come
                // from the original.
                XImage img = FromGdiPlusImage(bitmap_Orig);
                gfx.DrawImage(img, ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);

                // drawBorder is a shared flag. On this page size the image frame is a 1-point
                // light-gray line with a 1-point corner radius, where the other two sizes use 8.
                if (drawBorder == true)
                {
                    XSize CornerRadius2 = new XSize(1, 1);
                    XRect GP_Exterior_Adj = new XRect(ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);
                    XPen MemberPen = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(MemberPen, GP_Exterior_Adj, CornerRadius2);
                }
            }

            if (elevView.GroundPlaneLine != null)
            {
                // The whitening band is drawn only when the correction is nonzero. The ground line
                // itself is drawn either way.
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // The ground sits above the image bottom by the correction. For example,
                    // ImageYLoc 100, height 400 and correction 30 give y = 470.
                    double CurrentYLoc_Adj = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                    // Alpha 120 out of 255 makes this white about 47 percent opaque.
                    var White_20Per = new XColor { A = 120, R = 255, G = 255, B = 255 };

                    // A 100-point pen is centred 50 points below the ground line. The band
                    // therefore covers exactly the 100 points under it and lightens whatever is
                    // drawn there. Both the band and the ground line extend 1 point past each side
                    // of the image.
                    XPen GroundLineShadowPen = new XPen(White_20Per, 100.0);
                    gfx.DrawLine(GroundLineShadowPen, new XPoint((float)(ImageXLoc - 1), (float)(CurrentYLoc_Adj + 50.0)), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)(CurrentYLoc_Adj + 50.0)));
                }

                // Same y as the band's top edge, so the black line is drawn over the band's upper
                // boundary.
                double CurrentYLoc = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                // The line thickness is copied from the on-screen ground line's StrokeThickness.
                XPen GroundLinePen = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(GroundLinePen, new XPoint((float)(ImageXLoc - 1), (float)CurrentYLoc), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)CurrentYLoc));
            }

            // Each dimension is drawn relative to the image's top-left corner and tagged with the
            // paper name for this page size. The cast throws if an item is not a SketchCanvasItem.
            if(elevView.Dimensions.Count > 0)
            {
                foreach (var v in elevView.Dimensions)
                {
                    CreateDimension(ImageXLoc, ImageYLoc, "Letter", (SketchCanvasItem)v, gfx, tf);
                }
            }

            // Labels sit at x = 17 and values at x = 95. The 80-point boxes therefore overlap by 2
            // points. Rows start at y = 562, 572 and 583.
            XRect r3 = new XRect(17 + xOff, 562 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r3);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), r3, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r4 = new XRect(17 + 78 + xOff, 562 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r4);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            // The structure number comes from the associated design tab, while the badges above
            // read from dt.
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r4, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r5 = new XRect(17 + xOff, 572 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r5);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), r5, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r6 = new XRect(17 + 78 + xOff, 572 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r6);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r6, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r7 = new XRect(17 + xOff, 583 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r7);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), r7, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r8 = new XRect(17 + 78 + xOff, 583 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r8);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            // ToShortDateString formats with the current culture, so the printed date pattern
            // depends on the machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), r8, PdfSharp.Drawing.XStringFormats.TopLeft);

            // The logo is read from disk on every call, and the call throws if the file is
            // missing.
            XImage i = XImage.FromFile(_LogoPath);
            // The logo sits at x = 655, y = 555, scaled to the shared logo size.
            gfx.DrawImage(i, 615 + xOff + 40, 555 + yOff, _LogoWidth, _LogoHeight);

            XPen pen = new XPen(XBlack, 1);
            XSize CornerRadius = new XSize(8, 8);

            Int32 BorderRectX = System.Convert.ToInt32(10 + xOff);
            Int32 BorderRectY = System.Convert.ToInt32(10 + yOff);

            // A 770 by 590 border starting at (10, 10) ends at (780, 600). This leaves 12-point
            // margins on the right (792 - 780) and bottom (612 - 600).
            XRect pageR = new XRect(BorderRectX, BorderRectY, 770, 590);
            gfx.DrawRoundedRectangle(pen, pageR, CornerRadius);

            return p;
        }

        /// <summary>
        /// Builds a landscape legal page, 1008 by 612 points. Unlike the letter page, it draws the
        /// border first, prints no view-name line under the title, and takes the original image as
        /// the first value rather than by key.
        /// </summary>
        public static PdfPage CreateElevation14x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;

            String Logo = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;

            _LogoPath = mw.SupportPath + @"Images\" + Logo;

            PdfPage p = document.AddPage();
            p.Width = 14 * 72;
            p.Height = 8.5 * 72;

            XGraphics gfx = XGraphics.FromPdfPage(p);

            PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);

            double xOff = 0;
            double yOff = 0;

            XPen pen = new XPen(XBlack, 1);
            XSize CornerRadius = new XSize(8, 8);

            Int32 BorderRectX = System.Convert.ToInt32(10 + xOff);
            Int32 BorderRectY = System.Convert.ToInt32(10 + yOff);

            // Ends at x = 1000, leaving an 8-point right margin and a 12-point bottom margin.
            XRect pageR = new XRect(BorderRectX, BorderRectY, 990, 590);
            gfx.DrawRoundedRectangle(pen, pageR, CornerRadius);

            XRect r = new XRect(17 + xOff, 20 + yOff, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
            string s = ProjectProperties.Instance.ProjectName;
            tf.DrawString(s, _BoldFont_Arial14, new XSolidBrush(XBlack), r, PdfSharp.Drawing.XStringFormats.TopLeft);
            
            // Badges land at x = 628 + 280 = 908 and x = 628 + 325 = 953, again 45 points apart.
            Int32 NewXLoc = 628;

            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((Int32)(NewXLoc + 280 + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((Int32)(NewXLoc + 325 + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.AgeRange, gfx, tf);

            Int32 ImageXLoc = 0;
            Int32 ImageYLoc = 0;
            int desiredWidth = 0;
            int desiredHeight = 0;

            // ElevationImages must be non-empty, since First throws on an empty collection.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image bitmap = elevView.ElevationImages.Values.First();
                // Pairing relies on both dictionaries yielding their entries in matching order,
                // because the first value of each is taken independently.
                System.Drawing.Image bitmap_Orig = elevView.OriginalImages.Values.First();

                // Centring on the 1008-point width. For a 600-pixel image: (1008 - 600) / 2 = 204.
                ImageXLoc = System.Convert.ToInt32(((p.Width - (bitmap.Width)) / 2));
                ImageYLoc = System.Convert.ToInt32(((p.Height - (bitmap.Height)) / 2));
                desiredWidth = bitmap.Width;
                desiredHeight = bitmap.Height;

                XImage img = FromGdiPlusImage(bitmap_Orig);
                gfx.DrawImage(img, ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);

                if (drawBorder == true)
                {
                    // The image frame here has an 8-point corner radius.
                    XSize CornerRadius2 = new XSize(8, 8);
                    XRect GP_Exterior_Adj = new XRect(ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);
                    XPen MemberPen = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(MemberPen, GP_Exterior_Adj, CornerRadius2);
                }
            }
            
            if (elevView.GroundPlaneLine != null)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    double CurrentYLoc_Adj = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                    var White_20Per = new XColor { A = 120, R = 255, G = 255, B = 255 };

                    // The pen is 50.8 points wide and centred 25.4 points below the ground line,
                    // so the band covers the 50.8 points under it.
                    XPen GroundLineShadowPen = new XPen(White_20Per, 50.8);
                    gfx.DrawLine(GroundLineShadowPen, new XPoint((float)(ImageXLoc - 1), (float)(CurrentYLoc_Adj + 25.4)), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)(CurrentYLoc_Adj + 25.4)));
                }

                // Same y as the band's top edge, so the black line is drawn over the band's upper
                // boundary.
                double CurrentYLoc = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                XPen GroundLinePen = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(GroundLinePen, new XPoint((float)(ImageXLoc - 1), (float)CurrentYLoc), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)CurrentYLoc));
            }

            if (elevView.Dimensions.Count > 0)
            {
                foreach (var v in elevView.Dimensions)
                {
                    // Dimensions are tagged "Legal" for this page size.
                    CreateDimension(ImageXLoc, ImageYLoc, "Legal", (SketchCanvasItem)v, gfx, tf);
                }
            }

            // Same label/value layout as the letter page, at the same y positions, since both
            // pages are 612 points tall.
            XRect r3 = new XRect(17 + xOff, 562 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r3);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), r3, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r4 = new XRect(17 + 78 + xOff, 562 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r4);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r4, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r5 = new XRect(17 + xOff, 572 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r5);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), r5, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r6 = new XRect(17 + 78 + xOff, 572 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r6);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r6, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r7 = new XRect(17 + xOff, 583 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r7);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), r7, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r8 = new XRect(17 + 78 + xOff, 583 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r8);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            // ToShortDateString formats with the current culture, so the printed date pattern
            // depends on the machine's regional settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), r8, PdfSharp.Drawing.XStringFormats.TopLeft);

            XImage i = XImage.FromFile(_LogoPath);
            // The logo sits at x = 870, y = 555.
            gfx.DrawImage(i, 830 + xOff + 40, 555 + yOff, _LogoWidth, _LogoHeight);

            return p;
        }

        /// <summary>
        /// Builds a landscape 17x11 page, 1224 by 792 points. It follows the legal page's order:
        /// border first, no view-name line, and the original image taken as the first value.
        /// </summary>
        public static PdfPage CreateElevation17x11(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            _MainWindow = mw;

            String Logo = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;

            _LogoPath = mw.SupportPath + @"Images\" + Logo;

            PdfPage p = document.AddPage();
            p.Width = 17 * 72;
            p.Height = 11 * 72;

            XGraphics gfx = XGraphics.FromPdfPage(p);

            PdfSharp.Drawing.Layout.XTextFormatter tf = new PdfSharp.Drawing.Layout.XTextFormatter(gfx);

            double xOff = 0;
            double yOff = 0;

            XPen pen = new XPen(XBlack, 1);
            XSize CornerRadius = new XSize(8, 8);
            
            Int32 BorderRectX = System.Convert.ToInt32(10 + xOff);
            Int32 BorderRectY = System.Convert.ToInt32(10 + yOff);

            // Ends at (1215, 783), leaving 9-point margins on the right and bottom.
            XRect pageR = new XRect(BorderRectX, BorderRectY, 1205, 773);
            gfx.DrawRoundedRectangle(pen, pageR, CornerRadius);

            XRect r = new XRect(17 + xOff, 20 + yOff, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
            string s = ProjectProperties.Instance.ProjectName;
            tf.DrawString(s, _BoldFont_Arial14, new XSolidBrush(XBlack), r, PdfSharp.Drawing.XStringFormats.TopLeft);

            // Badges sit at x = 1120 and x = 1165, 45 points apart.
            Int32 NewXLoc = 1120;
            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((Int32)(NewXLoc + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((Int32)(NewXLoc + 45 + xOff), (Int32)(20 + yOff), elevView.dt.KCD_Data.AgeRange, gfx, tf);

            Int32 ImageXLoc = 0;
            Int32 ImageYLoc = 0;
            int desiredWidth = 0;
            int desiredHeight = 0;

            // ElevationImages must be non-empty, since First throws on an empty collection.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image bitmap = elevView.ElevationImages.Values.First();
                // Pairing relies on both dictionaries yielding their entries in matching order,
                // because the first value of each is taken independently.
                System.Drawing.Image bitmap_Orig = elevView.OriginalImages.Values.First();

                // Centring on the 1224 by 792 page. For an 800 by 500 image: x = 212, y = 146.
                ImageXLoc = System.Convert.ToInt32(((p.Width - (bitmap.Width)) / 2));
                ImageYLoc = System.Convert.ToInt32(((p.Height - (bitmap.Height)) / 2));
                desiredWidth = bitmap.Width;
                desiredHeight = bitmap.Height;

                XImage img = FromGdiPlusImage(bitmap_Orig);
                gfx.DrawImage(img, ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);

                if (drawBorder == true)
                {
                    XSize CornerRadius2 = new XSize(8, 8);
                    XRect GP_Exterior_Adj = new XRect(ImageXLoc, ImageYLoc, desiredWidth, desiredHeight);
                    XPen MemberPen = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(MemberPen, GP_Exterior_Adj, CornerRadius2);
                }
            }

            if (elevView.GroundPlaneLine != null)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    double CurrentYLoc_Adj = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                    var White_20Per = new XColor { A = 120, R = 255, G = 255, B = 255 };

                    // Same 50.8-point band centred 25.4 points below the ground line as on the
                    // legal page.
                    XPen GroundLineShadowPen = new XPen(White_20Per, 50.8);
                    gfx.DrawLine(GroundLineShadowPen, new XPoint((float)(ImageXLoc - 1), (float)(CurrentYLoc_Adj + 25.4)), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)(CurrentYLoc_Adj + 25.4)));
                }

                double CurrentYLoc = ImageYLoc + desiredHeight - elevView.ScaledExtentsModelsCorrection;

                XPen GroundLinePen = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(GroundLinePen, new XPoint((float)(ImageXLoc - 1), (float)CurrentYLoc), new XPoint((float)(ImageXLoc + desiredWidth + 1), (float)CurrentYLoc));
            }

            if (elevView.Dimensions.Count > 0)
            {
                foreach (var v in elevView.Dimensions)
                {
                    // Dimensions are tagged "Ledger" for this page size.
                    CreateDimension(ImageXLoc, ImageYLoc, "Ledger", (SketchCanvasItem)v, gfx, tf);
                }
            }

            // On the taller page the block rows are 13 points apart, at y = 742, 755 and 768.
            XRect r3 = new XRect(17 + xOff, 742 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r3);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), r3, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r4 = new XRect(17 + 78 + xOff, 742 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r4);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r4, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r5 = new XRect(17 + xOff, 755 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r5);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), r5, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r6 = new XRect(17 + 78 + xOff, 755 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r6);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), r6, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r7 = new XRect(17 + xOff, 768 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r7);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), r7, PdfSharp.Drawing.XStringFormats.TopLeft);

            XRect r8 = new XRect(17 + 78 + xOff, 768 + yOff, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), r8);
            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), r8, PdfSharp.Drawing.XStringFormats.TopLeft);

            // The logo is read from disk on every call, and the call throws if the file is
            // missing.
            XImage i = XImage.FromFile(_LogoPath);
            // The logo sits at x = 1085, y = 740, above the bottom border line at 783.
            gfx.DrawImage(i, 1045 + xOff + 40, 740 + yOff, _LogoWidth, _LogoHeight);

            return p;
        }
    }
}
