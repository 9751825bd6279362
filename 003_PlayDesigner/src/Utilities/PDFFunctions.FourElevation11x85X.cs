/*
 * Builds one landscape PDF page that shows four elevation images of a structure in a two-by-two
 * grid and returns it to the caller. The page gets a rounded outer border, the project name, two
 * badges, a bold title and a ground reference line for each view, a footer with structure number,
 * project number and date, and a logo. The four image slots are drawn in a fixed order:
 * upper-left, upper-right, lower-left, lower-right. The slots share the locals FV_X, FV_Y,
 * imgWidth, imgHeight, markdown and imgHeightRef, so the upper-left slot must run first. Its final
 * height sets the scale of the lower row, and its markdown feeds every reference line.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;

using Image = System.Drawing.Image;
using XFont = PdfSharp.Drawing.XFont;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;
using XGraphics = PdfSharp.Drawing.XGraphics;
using XImage = PdfSharp.Drawing.XImage;
using XPen = PdfSharp.Drawing.XPen;
using XSize = PdfSharp.Drawing.XSize;
using XSolidBrush = PdfSharp.Drawing.XSolidBrush;
using XStringFormats = PdfSharp.Drawing.XStringFormats;
using XTextFormatter = PdfSharp.Drawing.Layout.XTextFormatter;
using XColor = PdfSharp.Drawing.XColor;
using XRect = PdfSharp.Drawing.XRect;
using XPoint = PdfSharp.Drawing.XPoint;
using XUnit = PdfSharp.Drawing.XUnit;
using XParagraphAlignment = PdfSharp.Drawing.Layout.XParagraphAlignment;
using PdfPage = PdfSharp.Pdf.PdfPage;
using PdfDocument = PdfSharp.Pdf.PdfDocument;

using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Appends a new page to document and returns it after drawing. elevView.ElevationImages
        /// must yield at least four values, or the positional indexing below throws. elevView.dt
        /// and elevView.AssociatedDesignTab are dereferenced without null checks. ServerTime
        /// supplies only the printed date, and mw supplies the support folder used to find the
        /// logo.
        /// </summary>
        public static PdfPage Create4Elevation11x85X(
            ElevationViewInformation elevView,
            MainWindow mw,
            DateTime ServerTime,
            PdfDocument document
        )
        {
            _MainWindow = mw;

            string SupportPath = mw.SupportPath;

            string UserClassCategory = PDU.Instance.UserClass;

            // The user class is upper-cased before the comparison, so any letter case of that one
            // name selects the second logo file name. Every other class gets the reps logo.
            string imagePath = (UserClassCategory.ToUpper() != "QUAVIVAN")
                ? LogoFilename_Reps
                : LogoFilename_Quavivan;

            // Plain concatenation adds no separator before "Images", so SupportPath must already
            // end with a backslash for the logo to load at the end of the method.
            _LogoPath = SupportPath + $@"Images\{imagePath}";

            double verInch = 72; // roughly 72 points in one inch of 2D drawing. 

            // At 72 points per inch, 792 by 612 points is 11 by 8.5 inches, which gives the
            // landscape page this method is built for.
            PdfPage page = document.AddPage();
            page.Width = XUnit.FromPoint(792);
            page.Height = XUnit.FromPoint(612);
            // Every drawing call below goes through this one XGraphics, and tf wraps that same
            // surface for the wrapped, aligned text blocks.
            XGraphics gfx = XGraphics.FromPdfPage(page);

            XTextFormatter tf = new XTextFormatter(gfx);

            XColor localTransparent = new XColor();
            localTransparent.A = 0;
            localTransparent.R = 255;
            localTransparent.G = 255;
            localTransparent.B = 255;
            XColor localBlack = new XColor();
            localBlack.A = 255;
            localBlack.R = 0;
            localBlack.G = 0;
            localBlack.B = 0;

            // The offsets shift the header, badges and footer as one unit. They are 0 here, so the
            // literal coordinates below are the final page positions.
            double OffsetX = 0;
            double OffsetY = 0;

            XPen BoxOutletPen = new XPen(XBlack, 1); // outlet black standard.
            XSize BoxOutletCurvePen = new XSize(8, 8);
            Int32 _EBX = Convert.ToInt32(10 + OffsetX);
            Int32 _EBY = Convert.ToInt32(10 + OffsetY);
            // The border starts at (10, 10) and is 770 by 590, so it ends at x 780 and y 600. That
            // leaves 12 points to the right and below on the 792 by 612 page.
            XRect _EB = new XRect(_EBX, _EBY, 770, 590);
            gfx.DrawRoundedRectangle(BoxOutletPen, _EB, BoxOutletCurvePen);

            XRect titleRect1 = new XRect(17 + OffsetX, 20 + OffsetY, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect1);
            tf.Alignment = XParagraphAlignment.Left;
            string tmpProjectName = ProjectProperties.Instance.ProjectName;
            // XTextFormatter.DrawString in PDFsharp accepts only XStringFormats.TopLeft, so
            // alignment is set through tf.Alignment instead. A 365 by 18 point rectangle holds the
            // project name in 14 point bold.
            tf.DrawString(tmpProjectName, _BoldFont_Arial14, new XSolidBrush(XBlack), titleRect1, XStringFormats.TopLeft);

            // The two badges sit at x 685 and 730 on the header line. Both are skipped when the
            // product type is exactly "Site_Furnishings", and the comparison is case-sensitive.
            int BadgeX = 0685;
            if (elevView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug(
                    (int)(BadgeX + OffsetX),
                    (int)(20 + OffsetY),
                    elevView.dt.KCD_Data.SystemType,
                    gfx,
                    tf
                );
            if (elevView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug(
                    (int)(730 + OffsetX),
                    (int)(20 + OffsetY),
                    elevView.dt.KCD_Data.AgeRange,
                    gfx,
                    tf
                );

            // Each image slot is 293 by 220 points. The upper row starts at (80, 75) and (415,
            // 75), and the lower row at (80, 320) and (415, 320). The columns span x 80 to 373 and
            // x 415 to 708, with a 42 point gap between them. The rows span y 75 to 295 and y 320
            // to 540.
            int FV_X = 0;
            int FV_Y = 0;
            int imgWidth = 0;
            int imgHeight = 0;
            int width = 293;
            int height = 220;
            int frontX = 080;
            int frontY = 075;
            int backX = frontX + 335;
            int backY = frontY + 245;
            // imgHeightRef takes the fitted height of the upper-left image, and both lower slots
            // read it as their target height.
            double imgWidthRef = 0;
            double imgHeightRef = 0;
            bool showBorder = false;
            // markdown is computed only in the upper-left block, and all four reference lines add
            // it.
            int markdown = 0;
            double groundLineWidth = 1;

            // The four views are taken by position in Values: indexes 0 to 3 become front, back,
            // left and right. Changing the order of the collection changes which view lands in
            // which slot.
            Image ElevationFront = elevView.ElevationImages.Values.ToList()[0];
            Image ElevationBack = elevView.ElevationImages.Values.ToList()[1];
            Image ElevationLeft = elevView.ElevationImages.Values.ToList()[2];
            Image ElevationRight = elevView.ElevationImages.Values.ToList()[3];

            // A null image counts as 0 wide and 0 high. So a missing left view with any present
            // front view makes the height test below true, and the rows swap.
            double ElevationFront_Width = ElevationFront?.Width ?? 0;
            double ElevationFront_Height = ElevationFront?.Height ?? 0;
            double ElevationBack_Width = ElevationBack?.Width ?? 0;
            double ElevationBack_Height = ElevationBack?.Height ?? 0;
            double ElevationLeft_Width = ElevationLeft?.Width ?? 0;
            double ElevationLeft_Height = ElevationLeft?.Height ?? 0;
            double ElevationRight_Width = ElevationRight?.Width ?? 0;
            double ElevationRight_Height = ElevationRight?.Height ?? 0;

            // When the front view is taller than the left, or the back is taller than the right,
            // the front/back pair moves to the lower row and the left/right pair to the upper row.
            // The titles follow the images, and the later null checks test the images as
            // placed.
            bool swappedRows = false;
            if (ElevationFront_Height > ElevationLeft_Height || ElevationBack_Height > ElevationRight_Height)
            {
                // need to swap display places to avoid problems
                swappedRows = true;
                var tG = ElevationFront;
                var tH = ElevationBack;
                var tI = ElevationLeft;
                var tJ = ElevationRight;

                var tI2 = tI;
                var tJ2 = tJ;
                var tG2 = tG;
                var tH2 = tH;

                // Front and back images move to the lower slots, and left and right move to the
                // upper slots. For example, a front 500 pixels high with a left 400 pixels high
                // triggers the swap even if back and right are equal. The test uses raw pixel
                // heights, before the division by 4.
                ElevationFront = tI2;
                ElevationBack = tJ2;
                ElevationLeft = tG2;
                ElevationRight = tH2;
            }

            // The null check reads the image as placed after any swap.
            if (ElevationFront != null)
            {
                XRect titleRect2 = new XRect(frontX, frontY - 14, width, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect2);
                tf.Alignment = XParagraphAlignment.Left;
                // When rows are swapped the upper-left slot holds the left image, so its title
                // follows the image rather than the slot.
                string SetText2 = swappedRows ? "Left Elevation" : "Front Elevation";
                tf.DrawString(
                    SetText2,
                    _BoldFont_Arial12,
                    new XSolidBrush(XBlack),
                    titleRect2,
                    XStringFormats.TopLeft
                );
                Image FV = ElevationFront;

                FV_X = frontX;
                FV_Y = frontY;
                // Pixel size is divided by 4 with integer division, then capped to 220 points high
                // keeping the aspect ratio. For example, 1600 by 1200 pixels gives 400 by 300. The
                // height cap makes 220 high and (int)(220 × 1.333) = 293 wide, which then passes
                // the width test unchanged.
                imgWidth = FV.Width / 4;
                imgHeight = FV.Height / 4;

                if (imgHeight > height)
                {
                    var origRatio = (double)imgWidth / (double)imgHeight;
                    imgHeight = height;
                    imgWidth = (int)(imgHeight * origRatio);
                }

                // A second cap keeps the width within 293, recomputing the height from the current
                // ratio. For example, 1200 by 400 pixels gives 300 by 100. That becomes 293 wide
                // and (int)(293 / 3) = 97 high, with tHeight keeping the 100.
                if (imgWidth > width)
                {
                    var wRatio = (double)imgWidth / (double)imgHeight;

                    imgWidth = width;
                    int tHeight = imgHeight;
                    imgHeight = (int)(imgWidth / wRatio);

                    // markdown is half the height lost to the width cap, minus 1, and it is set
                    // only when the correction is positive. For example, 200 shrinking to 150
                    // gives (int)25 - 1 = 24.
                    if (elevView.ScaledExtentsModelsCorrection > 0)
                        markdown = (int)(((double)tHeight - imgHeight) / 2.0) - 1;

                    // The third test implies the second, so markdown survives only when the
                    // correction is positive and markdown ≤ correction - 2. The value 24 from the
                    // example above is kept only for a correction of 26 or more. If the width cap
                    // does not run, markdown stays at its earlier value of 0.
                    if (
                        elevView.ScaledExtentsModelsCorrection == 0
                        || elevView.ScaledExtentsModelsCorrection < markdown
                        || elevView.ScaledExtentsModelsCorrection - 2 < markdown
                    )
                        markdown = 0;
                }

                // align based on xcompare width and ycompare height
                if (width > imgWidth)
                {
                    // Leftover space is split evenly, so the image is centred in the slot. In the
                    // 293 by 97 example the width needs no shift, and extraV = 123 moves FV_Y down
                    // by (int)61.5 = 61.
                    var extraL = (double)width - imgWidth;
                    FV_X += (int)(extraL / 2);
                }

                if (height > imgHeight)
                {
                    var extraV = (double)height - imgHeight;
                    FV_Y += (int)(extraV / 2);
                }

                // The stored height has already passed the 220 cap, so the lower row copies a
                // height that never exceeds its slot.
                imgWidthRef = imgWidth;
                imgHeightRef = imgHeight;

                // The System.Drawing image is passed through FromGdiPlusImage to get the XImage,
                // which is drawn stretched to the fitted points size.
                XImage frontImage = FromGdiPlusImage(FV);
                gfx.DrawImage(frontImage, FV_X, FV_Y, imgWidth, imgHeight);

                // showBorder set to true forces the shared drawBorder field on for this slot only
                // and clears it afterwards. With showBorder false, as here, whatever drawBorder
                // already holds decides. Two light gray outlines are drawn: one round the placed
                // image and one round the whole 293 by 220 slot.
                if (showBorder)
                    drawBorder = true;
                if (drawBorder)
                {
                    // drawing box around frame
                    XSize oBoxCurvePen1 = new XSize(1, 1);
                    XRect oBox1 = new XRect(
                        FV_X,
                        FV_Y,
                        imgWidth,
                        imgHeight
                    );
                    XPen CLBlackSmall_Border = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, oBox1, oBoxCurvePen1);

                    // draw box that outlines format
                    XSize OutputBoxCurvePen1 = new XSize(1, 1);
                    XRect OutputBox1 = new XRect(
                        frontX,
                        frontY,
                        width,
                        height
                    );
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, OutputBox1, OutputBoxCurvePen1);
                }
                if (showBorder)
                    drawBorder = false;
            }

            bool DrawModelReferenceLine = true;
            if (DrawModelReferenceLine)
            {
                // The reference line reads FV_X, FV_Y, imgWidth and imgHeight as the block above
                // left them. It runs even when that block was skipped for a null image, so it must
                // stay directly after the block for the same slot.
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // draw a background holder is Extents correction is set - 1 inch up
                    // to avoid a print issue - mostly affects models with sand levels.
                    var refenceLineY = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                    XColor clrTransparent = new XColor();
                    clrTransparent.A = 120;
                    clrTransparent.R = 255;
                    clrTransparent.G = 255;
                    clrTransparent.B = 255;

                    // The 50.8 point stroke centred 25.4 points below the reference line covers
                    // the band from the line itself down to 50.8 points under it. It is white with
                    // alpha 120, over the image width plus 1 point each side, and is drawn before
                    // the black line so that line stays on top.
                    XPen bgHolderPen = new XPen(clrTransparent, 50.8);
                    gfx.DrawLine(
                        bgHolderPen,
                        new XPoint((float)(FV_X - 1), (float)(refenceLineY + 25.4)),
                        new XPoint((float)(FV_X + imgWidth + 1), (float)(refenceLineY + 25.4))
                    );
                }

                // The ground line sits at the image bottom, raised by the correction and lowered
                // by markdown. For example, FV_Y 136, height 97, correction 10 and markdown 0 put
                // it at y 223.
                var refenceLineYBase = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                XPen GroundLevelLine = new XPen(XBlack, groundLineWidth);
                gfx.DrawLine(
                    GroundLevelLine,
                    new XPoint((float)(FV_X - 1), (float)refenceLineYBase),
                    new XPoint((float)(FV_X + imgWidth + 1), (float)refenceLineYBase)
                );
            }

            // The upper-right slot is fitted with the same two caps as the upper-left slot but
            // never changes markdown, imgHeightRef or imgWidthRef. Its height is therefore
            // independent of the left column.
            if (ElevationBack != null)
            {
                XRect titleRect3 = new XRect(backX, frontY - 14, width, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect3);
                tf.Alignment = XParagraphAlignment.Left;
                string SetText3 = swappedRows ? "Right Elevation" : "Back Elevation";
                tf.DrawString(
                    SetText3,
                    _BoldFont_Arial12,
                    new XSolidBrush(XBlack),
                    titleRect3,
                    XStringFormats.TopLeft
                );

                Image BV = ElevationBack;
                Image Oldval = ElevationBack;

                // FV_X and FV_Y are reset to the slot origin before centring, because they still
                // hold the upper-left image's centred position.
                FV_X = backX;
                FV_Y = frontY;
                imgWidth = BV.Width / 4;
                imgHeight = BV.Height / 4;

                if (imgHeight > height)
                {
                    var origRatio = (double)imgWidth / (double)imgHeight;
                    imgHeight = height;
                    imgWidth = (int)(imgHeight * origRatio);
                }
                // As in the upper-left slot, a 1200 by 400 pixel image ends at 293 by 97. It is
                // then centred 61 points down in its slot.
                if (imgWidth > width)
                {
                    var wRatio = (double)imgWidth / (double)imgHeight;

                    imgWidth = width;
                    imgHeight = (int)(imgWidth / wRatio);
                }

                // align based on xcompare width and ycompare height
                if (width > imgWidth)
                {
                    var extraL = (double)width - imgWidth;
                    FV_X += (int)(extraL / 2);
                }

                if (height > imgHeight)
                {
                    var extraV = (double)height - imgHeight;
                    FV_Y += (int)(extraV / 2);
                }

                XImage backImage = FromGdiPlusImage(Oldval);
                gfx.DrawImage(backImage, FV_X, FV_Y, imgWidth, imgHeight);

                if (showBorder)
                    drawBorder = true;
                if (drawBorder)
                {
                    // drawing box around frame
                    XSize oBoxCurvePen2 = new XSize(1, 1);
                    XRect oBox2 = new XRect(
                        FV_X,
                        FV_Y,
                        imgWidth,
                        imgHeight
                    );
                    XPen CLBlackSmall_Border = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, oBox2, oBoxCurvePen2);

                    // draw box that outlines format
                    XSize OutputBoxCurvePen2 = new XSize(1, 1);
                    XRect OutputBox2 = new XRect(
                        backX,
                        frontY,
                        width,
                        height
                    );
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, OutputBox2, OutputBoxCurvePen2);
                }
                if (showBorder)
                    drawBorder = false;
            }

            // This line adds the markdown computed for the upper-left image, not one derived from
            // the upper-right image.
            bool DrawModelReferenceLine2 = true;
            if (DrawModelReferenceLine2)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // draw a background holder is Extents correction is set - 1 inch up
                    // to avoid a print issue - mostly affects models with sand levels.
                    var refenceLineY = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                    XColor clrTransparent = new XColor();
                    clrTransparent.A = 120;
                    clrTransparent.R = 255;
                    clrTransparent.G = 255;
                    clrTransparent.B = 255;

                    XPen bgHolderPen = new XPen(clrTransparent, 50.8);
                    gfx.DrawLine(
                        bgHolderPen,
                        new XPoint((float)(FV_X - 1), (float)(refenceLineY + 25.4)),
                        new XPoint((float)(FV_X + imgWidth + 1), (float)(refenceLineY + 25.4))
                    );
                }

                var refenceLineYBase = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                XPen GroundLevelLine = new XPen(XBlack, groundLineWidth);
                gfx.DrawLine(
                    GroundLevelLine,
                    new XPoint((float)(FV_X - 1), (float)refenceLineYBase),
                    new XPoint((float)(FV_X + imgWidth + 1), (float)refenceLineYBase)
                );
            }

            if (ElevationLeft != null)
            {
                XRect titleRect4 = new XRect(frontX, backY - 14, width, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect4);
                tf.Alignment = XParagraphAlignment.Left;
                // With swapped rows the lower-left slot holds the original front image, so its
                // title reads Front Elevation.
                string SetText4 = swappedRows ? "Front Elevation" : "Left Elevation";
                tf.DrawString(
                    SetText4,
                    _BoldFont_Arial12,
                    new XSolidBrush(XBlack),
                    titleRect4,
                    XStringFormats.TopLeft
                );
                Image FV = ElevationLeft;
                Image oldval = ElevationLeft;

                FV_X = frontX;
                FV_Y = backY;
                imgWidth = FV.Width / 4;
                imgHeight = FV.Height / 4;
                // The quarter-size width and height serve only to get the aspect ratio. The height
                // itself is then replaced by the upper-left fitted height.
                var ratio = (double)imgWidth / (double)imgHeight;
                // The left view takes the front view's final height so both share one vertical
                // scale unless it is too wide, and its width follows its own aspect ratio.
                // imgHeightRef is set only inside the front block, so it stays 0 when the front
                // image is null. A view wider than the 293 point slot is narrowed to fit it.
                imgHeight = (int)imgHeightRef;
                imgWidth = (int)(imgHeight * ratio);
                // For example, with imgHeightRef 220 and a 2:1 image, the width 440 exceeds 293.
                // So the width becomes 293 and the height (int)146.5 = 146, and centring then
                // moves it 37 points down.
                if (imgWidth > width)
                {
                    imgWidth = width;
                    imgHeight = (int)(imgWidth / ratio);
                }

                // align based on xcompare width and ycompare height
                if (width > imgWidth)
                {
                    var extraL = (double)width - imgWidth;
                    FV_X += (int)(extraL / 2);
                }

                if (height > imgHeight)
                {
                    var extraV = (double)height - imgHeight;
                    FV_Y += (int)(extraV / 2);
                }

                XImage leftImage = FromGdiPlusImage(oldval);
                gfx.DrawImage(leftImage, FV_X, FV_Y, imgWidth, imgHeight);

                if (showBorder)
                    drawBorder = true;
                if (drawBorder)
                {
                    // drawing box around frame
                    XSize oBoxCurvePen3 = new XSize(1, 1);
                    XRect oBox3 = new XRect(
                        FV_X,
                        FV_Y,
                        imgWidth,
                        imgHeight
                    );
                    XPen CLBlackSmall_Border = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, oBox3, oBoxCurvePen3);

                    // draw box that outlines format
                    XSize OutputBoxCurvePen3 = new XSize(1, 1);
                    XRect OutputBox3 = new XRect(
                        frontX,
                        backY,
                        width,
                        height
                    );
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, OutputBox3, OutputBoxCurvePen3);
                }
                if (showBorder)
                    drawBorder = false;
            }

            bool DrawModelReferenceLine3 = true;
            if (DrawModelReferenceLine3)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // draw a background holder is Extents correction is set - 1 inch up
                    // to avoid a print issue - mostly affects models with sand levels.
                    var refenceLineY = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                    XColor clrTransparent = new XColor();
                    clrTransparent.A = 120;
                    clrTransparent.R = 255;
                    clrTransparent.G = 255;
                    clrTransparent.B = 255;

                    XPen bgHolderPen = new XPen(clrTransparent, 50.8);
                    gfx.DrawLine(
                        bgHolderPen,
                        new XPoint((float)(FV_X - 1), (float)(refenceLineY + 25.4)),
                        new XPoint((float)(FV_X + imgWidth + 1), (float)(refenceLineY + 25.4))
                    );
                }

                var refenceLineYBase = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                XPen GroundLevelLine = new XPen(XBlack, groundLineWidth);
                gfx.DrawLine(
                    GroundLevelLine,
                    new XPoint((float)(FV_X - 1), (float)refenceLineYBase),
                    new XPoint((float)(FV_X + imgWidth + 1), (float)refenceLineYBase)
                );
            }

            if (ElevationRight != null)
            {
                XRect titleRect5 = new XRect(backX, backY - 14, width, 14);
                gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRect5);
                tf.Alignment = XParagraphAlignment.Left;
                string SetText5 = swappedRows ? "Back Elevation" : "Right Elevation";
                tf.DrawString(
                    SetText5,
                    _BoldFont_Arial12,
                    new XSolidBrush(XBlack),
                    titleRect5,
                    XStringFormats.TopLeft
                );

                Image BV = ElevationRight;
                Image tOldval = ElevationRight;

                FV_X = backX;
                FV_Y = backY;
                imgWidth = BV.Width / 4;
                imgHeight = BV.Height / 4;
                var ratio = (double)imgWidth / (double)imgHeight;
                // The lower-right slot follows the same rule as the lower-left slot, so both lower
                // images share the upper-left height unless one is too wide for its slot.
                imgHeight = (int)imgHeightRef;
                imgWidth = (int)(imgHeight * ratio);
                if (imgWidth > width)
                {
                    imgWidth = width;
                    imgHeight = (int)(imgWidth / ratio);
                }

                // align based on xcompare width and ycompare height
                if (width > imgWidth)
                {
                    var extraL = (double)width - imgWidth;
                    FV_X += (int)(extraL / 2);
                }

                if (height > imgHeight)
                {
                    var extraV = (double)height - imgHeight;
                    FV_Y += (int)(extraV / 2);
                }

                XImage rightImage = FromGdiPlusImage(tOldval);
                gfx.DrawImage(rightImage, FV_X, FV_Y, imgWidth, imgHeight);

                if (showBorder)
                    drawBorder = true;
                if (drawBorder)
                {
                    // drawing box around frame
                    XSize oBoxCurvePen4 = new XSize(1, 1);
                    XRect oBox4 = new XRect(
                        FV_X,
                        FV_Y,
                        imgWidth,
                        imgHeight
                    );
                    XPen CLBlackSmall_Border = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, oBox4, oBoxCurvePen4);

                    // draw box that outlines format
                    XSize OutputBoxCurvePen4 = new XSize(1, 1);
                    XRect OutputBox4 = new XRect(
                        backX,
                        backY,
                        width,
                        height
                    );
                    gfx.DrawRoundedRectangle(CLBlackSmall_Border, OutputBox4, OutputBoxCurvePen4);
                }
                if (showBorder)
                    drawBorder = false;
            }

            // This reference line uses the lower-right image's last placement and the upper-left
            // markdown, like the three before it.
            bool DrawModelReferenceLine4 = true;
            if (DrawModelReferenceLine4)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // draw a background holder is Extents correction is set - 1 inch up
                    // to avoid a print issue - mostly affects models with sand levels.
                    var refenceLineY = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                    XColor clrTransparent = new XColor();
                    clrTransparent.A = 120;
                    clrTransparent.R = 255;
                    clrTransparent.G = 255;
                    clrTransparent.B = 255;

                    XPen bgHolderPen = new XPen(clrTransparent, 50.8);
                    gfx.DrawLine(
                        bgHolderPen,
                        new XPoint((float)(FV_X - 1), (float)(refenceLineY + 25.4)),
                        new XPoint((float)(FV_X + imgWidth + 1), (float)(refenceLineY + 25.4))
                    );
                }

                var refenceLineYBase = FV_Y + imgHeight - elevView.ScaledExtentsModelsCorrection + markdown;
                XPen GroundLevelLine = new XPen(XBlack, groundLineWidth);
                gfx.DrawLine(
                    GroundLevelLine,
                    new XPoint((float)(FV_X - 1), (float)refenceLineYBase),
                    new XPoint((float)(FV_X + imgWidth + 1), (float)refenceLineYBase)
                );
            }

            // display tag information
            XRect titleRectA1OBJ = new XRect(17 + OffsetX, 562 + OffsetY, 80, 11);
            // The footer uses two columns of 80 by 11 point rectangles: bold labels at x 17 and
            // regular values at x 95. The three rows sit at y 562, 572 and 583, inside the
            // border's bottom edge at y 600.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectA1OBJ);
            tf.Alignment = XParagraphAlignment.Left;
            string SetA1OBJ = "STRUCTURE #";
            tf.DrawString(
                SetA1OBJ,
                _BoldFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectA1OBJ,
                XStringFormats.TopLeft
            );
            XRect titleRectFRMT = new XRect(95 + OffsetX, 562 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectFRMT);
            tf.Alignment = XParagraphAlignment.Left;
            // The structure number comes from AssociatedDesignTab, not from elevView.dt, which
            // supplied the badge data.
            var tmpTAGNUM = elevView.AssociatedDesignTab.KCD_Data.StructureNumber;
            tf.DrawString(
                tmpTAGNUM,
                _RegularFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectFRMT,
                XStringFormats.TopLeft
            );

            XRect titleRectA1OBJ2 = new XRect(17 + OffsetX, 572 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectA1OBJ2);
            tf.Alignment = XParagraphAlignment.Left;
            string SetA1OBJ2 = "PROJECT #";
            tf.DrawString(
                SetA1OBJ2,
                _BoldFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectA1OBJ2,
                XStringFormats.TopLeft
            );
            XRect titleRectFRMT2 = new XRect(95 + OffsetX, 572 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectFRMT2);
            tf.Alignment = XParagraphAlignment.Left;
            // The project number comes from the same ProjectProperties instance that supplied the
            // project name in the header.
            var PrintJobNum = ProjectProperties.Instance.ProjectNumber;
            tf.DrawString(
                PrintJobNum,
                _RegularFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectFRMT2,
                XStringFormats.TopLeft
            );

            XRect titleRectA1OBJ3 = new XRect(17 + OffsetX, 583 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectA1OBJ3);
            tf.Alignment = XParagraphAlignment.Left;
            string SetA1OBJ3 = "DATE";
            tf.DrawString(
                SetA1OBJ3,
                _BoldFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectA1OBJ3,
                XStringFormats.TopLeft
            );
            XRect titleRectFRMT3 = new XRect(95 + OffsetX, 583 + OffsetY, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), titleRectFRMT3);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats with the current culture, so the printed date pattern
            // depends on the machine that renders the page.
            var FilePrintDate = ServerTime.ToShortDateString();
            tf.DrawString(
                FilePrintDate,
                _RegularFont_Arial9,
                new XSolidBrush(XBlack),
                titleRectFRMT3,
                XStringFormats.TopLeft
            );

            // The logo is loaded from the path built at the top, so a missing file fails here
            // after all other drawing has been done. It is placed at x 655 and y 555, sized by the
            // _LogoWidth and _LogoHeight fields.
            var image = XImage.FromFile(_LogoPath);
            gfx.DrawImage(image, 615 + OffsetX + 40, 555 + OffsetY, _LogoWidth, _LogoHeight);

            // The page has already been added to document by AddPage, so the caller receives a
            // page that is part of that document.
            return page;
        }
    }
}
