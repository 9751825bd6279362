/*
 * Draws a one-page cover sheet for a playground equipment manual on a new page added to the given
 * PDF document, and returns that page. Order details come from the ProjectProperties and
 * ProjectOutput singletons. The drawing and the product data come from the dictionary entry's
 * value, and all of it is gathered into one info object before any drawing. The drawing is
 * cropped, scaled and centred on a white canvas. Text rows, optional system-type and age-range
 * badges, a contents list and a logo are then placed at fixed point coordinates. The method also
 * writes the shared fields _MainWindow, _LogoPath and drawBorder, and leaves drawBorder false on
 * return.
 */
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PdfSharp.Drawing.Layout;
using PlayDesigner.Controls;





namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        #region PDF Manual
        /// <summary>
        /// Reads dti.Value.DrawingImage and dti.Value.DT.KCD_Data, so the pair's value and those
        /// members must be non-null. Each call adds exactly one page to document.
        /// </summary>
        public static PdfPage CreateManualCoverPage(MainWindow mw, DateTime ServerTime, KeyValuePair<string, PEMData> dti, PdfDocument document)
        {
            // Stores the window in the shared field first. SupportPath is also read from mw below,
            // so a null mw fails here at the start.
            _MainWindow = mw;

            // Upper-casing the user class makes the comparison ignore case. Any spelling of that
            // one value picks the alternate logo file, and every other class gets the default
            // file.
            var LogoFilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            

            // The path is built by plain concatenation, so SupportPath must already end with a
            // directory separator for the Images folder to resolve. The file is opened near the
            // end by XImage.FromFile.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", LogoFilename);

            // Alpha 0 makes this "white" fully transparent. The white rectangles painted behind
            // each text box below therefore leave the border and the image underneath visible.
            XColor XWhite = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor XBlack = new XColor() { A = 255, R = 0, G = 0, B = 0 };
            // Collects every value the page prints. Later blocks read ManualData rather than the
            // singletons.
            PlaygroundEquipmentManual_Info ManualData = new PlaygroundEquipmentManual_Info
            {
                DrawingImage = dti.Value.DrawingImage,
                ProjectName = ProjectProperties.Instance.ProjectName,
                PurchaseID = ProjectOutput.Instance.PurchaseID,
                Distributor = ProjectProperties.Instance.DealerInformation_CompanyName,
                SONumber = ProjectOutput.Instance.SONumber,
                PONumber = ProjectOutput.Instance.PONumber,
                OrderDate = ProjectOutput.Instance.OrderDate,
                ProductType = dti.Value.DT.KCD_Data.ProductType
            };

            // System type and the converted age range are used only by the badge helpers near the
            // end, and only when the product type is not Site_Furnishings.
            string SystemType = dti.Value.DT.KCD_Data.SystemType;
            string AgeRange = Utilities.ConvertAgeRange(dti.Value.DT.KCD_Data.AgeRange);

            // Moving is added to every x coordinate and MovingHeaderDown to every y coordinate
            // below. Both are 0 here, so each position equals its literal value, and changing one
            // shifts the whole layout at once.
            double Moving = 0;

            // A page must exist before XGraphics.FromPdfPage can draw on it. 612 by 792 points is
            // US Letter, 8.5 by 11 inches at 72 points per inch.
            PdfPage page = document.AddPage();
            page.Width = 612;
            page.Height = 792;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            // One text formatter is reused for every string. Its Alignment persists between calls,
            // which is why each block sets it again before drawing.
            XTextFormatter tf = new XTextFormatter(gfx);

            #region Controls

            double AgeWidthAdjustmentMoving;

            AgeWidthAdjustmentMoving = 0;

            double MovingHeaderDown;

            // MovingHeaderDown is derived from AgeWidthAdjustmentMoving, so both are 0 with the
            // current values.
            MovingHeaderDown = 0 + AgeWidthAdjustmentMoving;

            #endregion

            #region Border
            // Project Designer Border
            PdfSharp.Drawing.XColor HighlightXWhite = new PdfSharp.Drawing.XColor() { A = 0, R = 255, G = 255, B = 255 };
            PdfSharp.Drawing.XColor HighlightXBlack = new PdfSharp.Drawing.XColor() { A = 255, R = 0, G = 0, B = 0 };
            XPen XPen_Project = new XPen(HighlightXBlack, 2);
            PdfSharp.Drawing.XSize WXSize = new PdfSharp.Drawing.XSize(16, 16);
            // XRect takes x first, so YTop (10) is the left edge and XTop (11) is the top edge.
            // The 592 by 770 box then ends at x 602 and y 781, about 10 points inside each edge of
            // the 612 by 792 page.
            int YTop = Convert.ToInt32(10 + Moving);
            int XTop = Convert.ToInt32(11 + MovingHeaderDown);
            XRect Rect = new XRect(YTop, XTop, 592, 770);
            // The frame uses a 2 point black pen with 16 by 16 rounded corners.
            gfx.DrawRoundedRectangle(XPen_Project, Rect, WXSize);
            #endregion

            #region Text
            #region Title
            XFont Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Bold);
            // A 570 point wide box starting at x 20 has its centre at x 305, so centre alignment
            // puts the 24 point title in the middle of the page.
            PdfSharp.Drawing.XRect Rect_XFont = new XRect(20 + Moving, 32 + MovingHeaderDown, 570, 36);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Center;
            tf.DrawString("Playground Equipment Manual", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);
            #endregion

            #region Instructions
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The 12 point instruction line sits in a 21 point high box starting at y 73, just
            // below the title box, which ends at y 68.
            Rect_XFont = new XRect(20 + Moving, 73 + MovingHeaderDown, 570, 21);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Center;
            tf.DrawString("This manual and all of it's contents must be kept on hand at the Playground Equipment Site.", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);
            #endregion

            #endregion

            // The drawing fills a 410 by 240 point box with its top-left corner at (100, 115). The
            // same box sizes the grey frame drawn after it.
            int LeftPosit = Convert.ToInt32(100 + Moving);
            int TopPosit = Convert.ToInt32(115 + MovingHeaderDown);
            int BitMapWidth = 410; // Line Up width with top measurement
            int BitMapHeight = 240;
            Bitmap _BitMap = null;

            // With this flag true, the cropped and recentred bitmap is built, and the image is
            // then drawn from _BitMap instead of the raw drawing.
            bool DefaultTopView = true;

            if (DefaultTopView == true)
            {
                // Crop Image
                Bitmap DefaultImage = PlayDesignerGraphics.CropAndResizeBitmap(ManualData.DrawingImage as Bitmap, System.Drawing.Color.White);

                // A wide image is first tried at the full box width. If its scaled height fits
                // under 240, it is centred vertically. Otherwise it falls through to the
                // height-limited path, the same one used for tall and square images.
                if (DefaultImage.Width > DefaultImage.Height)
                {
                    double ToBitmapHeight = (double)DefaultImage.Height / (double)DefaultImage.Width;

                    // Example: a 1000 by 400 crop gives a ratio of 0.4 and a height of 164 at
                    // width 410. That is under 240, so this branch is taken.
                    int ToBitmapHeight_Integer = (int)(BitMapWidth * ToBitmapHeight);

                    if (ToBitmapHeight_Integer < BitMapHeight)
                    {
                        // After resizing to 410 by 164, the offset below becomes ((410-410)/2,
                        // (240-164)/2) = (0, 38), which centres the drawing on the 410 by 240
                        // white background. Integer division drops any odd half pixel.
                        DefaultImage = ResizeImage(DefaultImage, BitMapWidth, ToBitmapHeight_Integer, 2);

                        Bitmap BackgroundBitmap = new Bitmap(BitMapWidth, BitMapHeight);
                        Graphics grBackgroundBitmap = System.Drawing.Graphics.FromImage(BackgroundBitmap);
                        grBackgroundBitmap.Clear(System.Drawing.Color.White);

                        // Combine receives parallel lists. Index 0 pairs the white background with
                        // the origin, and index 1 pairs the drawing with its centring offset, so
                        // both lists must keep the same length and order.
                        List<Bitmap> Bitmaps = new List<Bitmap>();
                        Bitmaps.Add(BackgroundBitmap);
                        Bitmaps.Add(DefaultImage);

                        int WidthBounds = (BitMapWidth - DefaultImage.Width) / 2;
                        int HeightBounds = (BitMapHeight - DefaultImage.Height) / 2;

                        List<System.Drawing.Point> XYOffsets = new List<System.Drawing.Point>();
                        XYOffsets.Add(System.Drawing.Point.Empty);
                        XYOffsets.Add(new System.Drawing.Point(WidthBounds, HeightBounds));

                        _BitMap = Combine(Bitmaps, XYOffsets);
                    }
                    else
                    {

                        // ReScale and Try again
                        double HeightBoundTest = (double)DefaultImage.Height / (double)DefaultImage.Width;
                        // This is the width that keeps the aspect ratio at a height of 240.
                        // Example: a 1000 by 800 crop has a ratio of 0.8, which gives 328 at width
                        // 410 and is too tall, so the width becomes 240 / 0.8 = 300.
                        int HeightBoundsInt = (int)(240 / HeightBoundTest);

                        DefaultImage = PlayDesignerGraphics.CropAndResizeBitmap(ManualData.DrawingImage as Bitmap, System.Drawing.Color.White);

                        // This path works at double resolution. The 1000 by 800 example is resized
                        // to 600 by 480 and placed on an 820 by 480 canvas, which DrawImage later
                        // fits into the 410 by 240 point box, halving both sides evenly.
                        DefaultImage = ResizeImage(DefaultImage, HeightBoundsInt * 2, 240 * 2, 2);

                        Bitmap BackgroundBitmapEZ = new Bitmap(410 * 2, 240 * 2);
                        Graphics grBackgroundBitmapEZ = System.Drawing.Graphics.FromImage(BackgroundBitmapEZ);
                        grBackgroundBitmapEZ.Clear(System.Drawing.Color.White);

                        List<Bitmap> BitmapsEZ = new List<Bitmap>();
                        BitmapsEZ.Add(BackgroundBitmapEZ);
                        BitmapsEZ.Add(DefaultImage);

                        // These are the centring offsets on the doubled canvas. For the 600 by 480
                        // example they are (110, 0), so the drawing touches the top and bottom and
                        // is padded left and right.
                        int WidthBoundsEZ = ((410 * 2) - DefaultImage.Width) / 2;
                        int HeightBoundsEZ = ((240 * 2) - DefaultImage.Height) / 2;

                        List<System.Drawing.Point> XYOffsetsEZ = new List<System.Drawing.Point>();
                        XYOffsetsEZ.Add(System.Drawing.Point.Empty);
                        XYOffsetsEZ.Add(new System.Drawing.Point(WidthBoundsEZ, HeightBoundsEZ));

                        _BitMap = Combine(BitmapsEZ, XYOffsetsEZ);

                    }
                }
                else
                {
                    // ReScale and Try again
                    double HeightBoundTest = (double)DefaultImage.Height / (double)DefaultImage.Width;
                    // Same height-limited computation for images whose width does not exceed their
                    // height. Example: a 400 by 1000 crop has a ratio of 2.5, so the width at
                    // height 240 is 96, and the resize below asks for 192 by 480.
                    int HeightBoundsInt = (int)(240 / HeightBoundTest);

                    DefaultImage = PlayDesignerGraphics.CropAndResizeBitmap(ManualData.DrawingImage as Bitmap, System.Drawing.Color.White);

                    DefaultImage = ResizeImage(DefaultImage, HeightBoundsInt * 2, 240 * 2, 2);

                    Bitmap BackgroundBitmapEZ = new Bitmap(410 * 2, 240 * 2);
                    Graphics grBackgroundBitmapEZ = System.Drawing.Graphics.FromImage(BackgroundBitmapEZ);
                    grBackgroundBitmapEZ.Clear(System.Drawing.Color.White);

                    List<Bitmap> BitmapsEZ = new List<Bitmap>();
                    BitmapsEZ.Add(BackgroundBitmapEZ);
                    BitmapsEZ.Add(DefaultImage);

                    // For the 192 by 480 example the offsets are ((820-192)/2, 0) = (314, 0),
                    // centring the narrow drawing horizontally. A square crop (ratio 1) also lands
                    // here: it is resized to 480 by 480 and placed at offset (170, 0).
                    int WidthBoundsEZ = ((410 * 2) - DefaultImage.Width) / 2;
                    int HeightBoundsEZ = ((240 * 2) - DefaultImage.Height) / 2;

                    List<System.Drawing.Point> XYOffsetsEZ = new List<System.Drawing.Point>();
                    XYOffsetsEZ.Add(System.Drawing.Point.Empty);
                    XYOffsetsEZ.Add(new System.Drawing.Point(WidthBoundsEZ, HeightBoundsEZ));

                    _BitMap = Combine(BitmapsEZ, XYOffsetsEZ);
                }

            }

            // ------------------ Bitmap Drawing Options
            #region Bitmap Drawing Options
            XImage xPictureBitmap = FromGdiPlusImage(ManualData.DrawingImage);

            // The raw drawing is converted first as a fallback and is replaced whenever
            // composition produced a bitmap. DrawImage stretches the chosen image to 410 by 240
            // points, and both composites share that 410:240 proportion, so the drawing is not
            // distorted.
            if (_BitMap != null) xPictureBitmap = FromGdiPlusImage(_BitMap);// assign the Bitmap
            gfx.DrawImage(xPictureBitmap, LeftPosit, TopPosit, BitMapWidth, BitMapHeight);

            // drawBorder is a shared field. It is set just for this frame and cleared right after,
            // so it is false when the method returns.
            drawBorder = true;
            PdfSharp.Drawing.XSize WXBoxSize;
            XRect TRect;
            PdfSharp.Drawing.XPen RBorderPen;

            if (drawBorder == true)
            {
                WXBoxSize = new PdfSharp.Drawing.XSize(8, 8);
                TRect = new XRect(LeftPosit, TopPosit, BitMapWidth, BitMapHeight);
                RBorderPen = new XPen(XLTGray, 1);       // Grey 1px bolder
                // The frame is a 1 point grey outline with 8 by 8 rounded corners, drawn around
                // exactly the image box.
                gfx.DrawRoundedRectangle(RBorderPen, TRect, WXBoxSize);
            }
            drawBorder = false;

            #endregion

            #region Project Name, Distributor, Purchase ID

            // Labels start at x 105 in a 105 point wide column, and values start 5 points past
            // that column at x 215. Rows sit at y 382, 403, 424, 445, 465 and 486, each 16 points
            // high.
            double WidthSpace = 40 + 65;
            double MiddleSpace = 105;

            double Project_Distributor_Y;

            Project_Distributor_Y = 382;

            ///// ------------- Project Name Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Project Name", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            // Project name and distributor values get 300 point boxes reaching x 515. The lower
            // four rows use 150 point boxes ending at x 365, which keeps them left of the badges
            // drawn from x 425 at y 460.
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + MovingHeaderDown, 300, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ManualData.ProjectName, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            ///// ------------- Distributor Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + 21 + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Distributor", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + 21 + MovingHeaderDown, 300, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ManualData.Distributor, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            ///// ------------- Purchase ID Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + 42 + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Purchase ID", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + 42 + MovingHeaderDown, 150, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            string PurchaseID = (ManualData.PurchaseID != string.Empty) ? ManualData.PurchaseID : "";
            tf.DrawString(PurchaseID, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            ///// ------------- SO Number Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + 63 + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("SO Number", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + 63 + MovingHeaderDown, 150, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            string SONumber = (ManualData.SONumber != string.Empty) ? ManualData.SONumber : "";
            tf.DrawString(SONumber, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            ///// ------------- PO Number Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + 83 + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PO Number", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + 83 + MovingHeaderDown, 150, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            string PONumber = (ManualData.PONumber != string.Empty) ? ManualData.PONumber : "";
            tf.DrawString(PONumber, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            ///// ------------- Order Date Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            Rect_XFont = new XRect(WidthSpace + Moving, Project_Distributor_Y + 104 + MovingHeaderDown, MiddleSpace, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Order Date", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Regular);
            Rect_XFont = new XRect(WidthSpace + MiddleSpace + 5 + Moving, Project_Distributor_Y + 104 + MovingHeaderDown, 150, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            string OrderDate = (ManualData.OrderDate != string.Empty) ? ManualData.OrderDate : "";
            tf.DrawString(OrderDate, Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            #endregion

            #region System Type, Age Range


            double SystemTypeX = 300 + 125;
            double SystemTypeY = 460;

            // Both badges are skipped for the exact, case-sensitive product type Site_Furnishings.
            // The age-range badge sits 45 points right of the system-type badge, at (470, 460).
            if (ManualData.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((int)(SystemTypeX + Moving), (int)(SystemTypeY + MovingHeaderDown), SystemType, gfx, tf);

            if (ManualData.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((int)(SystemTypeX + 45 + Moving), (int)(SystemTypeY + MovingHeaderDown), AgeRange, gfx, tf);

            #endregion

            #region Contents

            #region Line

            double StartX = 110;

            XColor xAge = new XColor() { A = 255, R = 255, G = 255, B = 255 };
            XColor xAll = new XColor() { A = 255, R = 0, G = 0, B = 0 };
            XPen xPen = new XPen(xAll, 1);

            // The divider is a 410 by 1 point rectangle filled black at (105, 510). It is filled
            // with a brush, so no pen width adds to its size.
            XRect xRec = new XRect(StartX - 5 + Moving, 510 + MovingHeaderDown, 410, 1);
            XSize BWXBoxSize = new XSize(0, 0);
            Rect bmp_contentsLine = new Rect(95 + Moving, 510 + MovingHeaderDown, 410, 1);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XBlack), xRec);
            #endregion

            #region Contents Header
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 15, XFontStyleEx.Bold);
            // The Contents heading sits 6 points under the divider at y 516 and shares the
            // divider's left edge at x 105. List items start 5 points further in, at x 110.
            Rect_XFont = new XRect(StartX - 5 + Moving, 516 + MovingHeaderDown, 120, 16);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Contents", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);
            #endregion

            #region Contents List
            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            // The first item is written as two separate strings. Its continuation at y 551 is
            // indented 7 points to x 117.
            Rect_XFont = new XRect(StartX + Moving, 538 + MovingHeaderDown, 320, 31);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("- Packing List and Installation Guide for every component in", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            Rect_XFont = new XRect(StartX + 7 + Moving, 551 + MovingHeaderDown, 320, 31);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("your Playground Equipment.", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            // The remaining items are single lines in 480 wide, 12 high boxes, spaced 15 to 16
            // points apart from y 566 to y 613.
            Rect_XFont = new XRect(StartX + Moving, 566 + MovingHeaderDown, 480, 12);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("- Warning and Age Appropriate Labels.", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            Rect_XFont = new XRect(StartX + Moving, 582 + MovingHeaderDown, 480, 12);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("- Installation Manual", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            Rect_XFont = new XRect(StartX + Moving, 598 + MovingHeaderDown, 480, 12);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("- Construction Views (Top View, Site Plan, Perspective Views).", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            Rect_XFont = new XRect(StartX + Moving, 613 + MovingHeaderDown, 480, 12);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("- Maintenance Manual w/ Safety and Repair Information.", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);
            #endregion



            #endregion

            // The logo is loaded from the path set at the start, so that file must exist under the
            // Images folder. It is drawn 150 points wide from x 230, which centres it at x 305,
            // near the page middle.
            XImage ImageTest = PdfSharp.Drawing.XImage.FromFile(_LogoPath);
            gfx.DrawImage(ImageTest, 230 + Moving, 690 + MovingHeaderDown, 150, 47.5019530134426);

            Text_XFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            // The line under the logo starts at x 269 (222 + 47), about 7.5 points below the
            // logo's bottom edge at roughly y 737.5.
            Rect_XFont = new XRect(222 + Moving + 47, 745 + MovingHeaderDown, 195, 14);
            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(XWhite), Rect_XFont);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("(800) 555-0199", Text_XFont, new XSolidBrush(XBlack), Rect_XFont, XStringFormats.TopLeft);


            // The returned page was already added to document by AddPage, so the caller does not
            // need to add it again.
            return page;
        }
        #endregion
    }
}
