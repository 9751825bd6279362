/*
 * Builds one PDF page showing a printed 3D view, sized either as a 17 × 11 inch sheet or a 36 × 24
 * inch sheet, adds it to the caller's document and returns it. Both methods follow the same path.
 * They store the main window and logo path in class-level fields and size the page in points. They
 * then draw a rounded outer border, the project name and view title, and the system-type and
 * age-range markers. Next comes at most one picture, then a three-row footer and a logo. The
 * picture comes from the first source that fits: a WPF bitmap drawn at pixel size, a GDI+ image
 * drawn at half size, or a JPEG file scaled to fit a fixed box.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PdfSharp;
using PdfSharp.Fonts;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        //  Variables

        //  PDF Object Handler

        public static PdfPage Create3DView17x11(PrintedView3DInformation printedView, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
        {
            // Stored in a class-level field before any drawing, so other members of this partial
            // class can reach the window during this call; each call overwrites it.
            _MainWindow = mw;

            //  Version 1.5.5.130 - Logo Gets set here
            string LogoFilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // The logo filename is chosen by comparing the upper-cased user class with a fixed
            // name, then joined to SupportPath by plain concatenation, so SupportPath must end
            // with a path separator. The result goes into the shared _LogoPath field, which the
            // logo draw at the end of this method reads.
            _LogoPath = mw.SupportPath + String.Format("Images\\{0}", LogoFilename);
            
            //  Working space height and width
            double BaseWidth = 72d; //  Inches
            // PDF units are points, 72 per inch, so this sheet is 17 × 72 = 1224 points wide and
            // 11 × 72 = 792 points high.
            double pageWidth = BaseWidth * 17.0d;
            double pageHeight = BaseWidth * 11.0d;

            // AddPage appends the page to the document, so the returned page already belongs to
            // it; the size is set before a graphics context is opened on the page.
            PdfPage page = document.AddPage();
            page.Width = pageWidth;
            page.Height = pageHeight;

            // All drawing below goes through this one XGraphics. tf wraps it for boxed text, and
            // because tf is shared, its Alignment is set again before each string.
            XGraphics graph = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(graph);

            XColor _xTransparent = new XColor { A = (double)0x00, R = 0xff, G = 0xff, B = 0xff };
            XColor _xBlack = new XColor { A = (double)0xff, R = 0x00, G = 0x00, B = 0x00 };

            // Every coordinate adds these offsets; on this sheet they are zero, so positions are
            // absolute points from the top-left corner.
            double leadingOffset = 0;
            double topOffset = 0;

            //  Outside Boundary
            XPen pen = new XPen(XBlack, 1);
            XSize round = new XSize(8, 8);
            int x = Convert.ToInt32(10 + leadingOffset);
            int y = Convert.ToInt32(10 + topOffset);
            // The border starts at (10,10) and is 1205 × 773, so it ends at (1215,783), leaving 9
            // points to the right and bottom edges of the 1224 × 792 page.
            XRect rect = new XRect(x, y, 1205, 773);
            graph.DrawRoundedRectangle(pen, rect, round);

            //  Project name
            XRect xRect0 = new XRect(17 + leadingOffset, 20 + topOffset, 365, 18);
            // The fill uses the transparent colour, so only the text is seen; the same rectangle
            // is the box the formatter lays the name into.
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect0);
            tf.Alignment = XParagraphAlignment.Left;
            String ProjectName = ProjectProperties.Instance.ProjectName;
            tf.DrawString(ProjectName, _BoldFont_Arial14, new XSolidBrush(XBlack), xRect0, XStringFormats.TopLeft);

            XRect xRect1a = new XRect(17 + leadingOffset, 39 + topOffset, 365, 12);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect1a);
            tf.Alignment = XParagraphAlignment.Left;
            // The view title is printed upper-cased in a 12-point-high box just under the project
            // name; Title must be non-null for ToUpper.
            tf.DrawString(printedView.Title.ToUpper(), _BoldFont_Arial12, new XSolidBrush(XBlack), xRect1a, XStringFormats.TopLeft);

            //  Location for rectangle box
            Int32 xPos = (Int32)pageWidth - 104;

            // xPos is 1224 − 104 = 1120, so the system-type marker sits at x 1120 and the
            // age-range marker 45 points further right at 1165, both 20 points from the top.
            // Neither is drawn when the product type is Site_Furnishings.
            if( printedView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((Int32)(xPos + leadingOffset), (Int32)(20 + topOffset), printedView.SystemType, graph, tf);
            if (printedView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((Int32)(xPos + 45 + leadingOffset), (Int32)(20 + topOffset), printedView.AgeRange, graph, tf);

            //  Add the Image IF there is an Image
            if(printedView.PartImage != null && printedView.DrawingImage == null)
            {
                //  Cast bitmapSourceImage to gdiImge for XGraphics usage
                Bitmap partGdiImage;
                // First picture source: a WPF BitmapSource with no GDI+ image beside it. When both
                // PartImage and DrawingImage are set, none of the three branches matches and no
                // picture is drawn. The pixels are moved into a GDI+ bitmap because XImage is
                // built here from a GDI+ image.
                partGdiImage = new Bitmap(printedView.PartImage.PixelWidth, printedView.PartImage.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                BitmapData data = partGdiImage.LockBits(new Rectangle(System.Drawing.Point.Empty, partGdiImage.Size), ImageLockMode.WriteOnly, partGdiImage.PixelFormat);
                // Int32Rect.Empty copies the whole source straight into the locked buffer of
                // Stride × Height bytes. The copy is raw, so the source rows must have the same
                // four-bytes-per-pixel layout as Format32bppPArgb to line up.
                printedView.PartImage.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                // The written pixels are committed to the bitmap on unlock, which must happen
                // before FromGdiPlusImage reads it.
                partGdiImage.UnlockBits(data);

                // The picture area starts at (65,78) and is 1095 points wide, reaching x 1160,
                // inside the border's right edge at 1215.
                Int32 imgXpos = Convert.ToInt32(65 + leadingOffset);
                Int32 imgYPos = Convert.ToInt32(78 + topOffset);
                Int32 imgXSize = partGdiImage.Size.Width;
                Int32 imgYSize = partGdiImage.Size.Height;

                Int32 imgXOffset = 0;
                // Narrower images are centred in the 1095-point column: a 795-pixel image gets
                // (1095 − 795) / 2 = 150 and is drawn at x 215. An image 1095 pixels or wider
                // keeps offset 0 and is drawn from x 65 at its full pixel width.
                if(imgXSize < 1095)
                    imgXOffset = Convert.ToInt32((1095d - imgXSize) / 2d);
                XImage xImage = FromGdiPlusImage(partGdiImage);
                // Each pixel becomes one point, so the size on paper follows the bitmap's pixel
                // count.
                graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);

                // drawBorder is a class member; when it is set, a 1-point light-grey rounded frame
                // with 8-point corners traces exactly the drawn image bounds.
                if (drawBorder == true)
                {
                    XSize xSize = new XSize(8, 8);
                    XRect drawingRectangle = new XRect(imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);
                    XPen xPen = new XPen(XLTGray, 1);
                    graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                }
            }
            else if(printedView.PartImage == null && printedView.DrawingImage != null)
            {
                // Second source: a GDI+ image, passed to FromGdiPlusImage directly with no pixel
                // copy and drawn at half its pixel size.
                Int32 imgXpos = Convert.ToInt32(65 + leadingOffset);
                Int32 imgYPos = Convert.ToInt32(78 + topOffset);
                // Halving is rounded by Convert.ToInt32, which rounds .5 to even, so a 1600 × 1001
                // image draws at 800 × 500. Centring then gives (1095 − 800) / 2 = 147.5, which
                // also rounds to 148.
                Int32 imgXSize = Convert.ToInt32(printedView.DrawingImage.Size.Width / 2d);
                Int32 imgYSize = Convert.ToInt32(printedView.DrawingImage.Size.Height / 2d);

                Int32 imgXOffset = 0;
                if (imgXSize < 1095)
                    imgXOffset = Convert.ToInt32((1095d - imgXSize) / 2d);
                XImage xImage = FromGdiPlusImage(printedView.DrawingImage);
                graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);

                if (drawBorder == true)
                {
                    XSize xSize = new XSize(8, 8);
                    XRect drawingRectangle = new XRect(imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);
                    XPen xPen = new XPen(XLTGray, 1);
                    graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                }
            }
            else if (printedView.PartImage == null && printedView.DrawingImage == null && printedView.ImageFilename != String.Empty)
            {
                //  Exisiting image is overlaid drawin image.
                if (File.Exists(printedView.ImageFilename))
                {
                    // Third source, used only when neither image is set and the filename is not
                    // empty: a JPEG file on disk. A null filename passes the empty-string test,
                    // but File.Exists returns false for null, so nothing is drawn. A missing file
                    // likewise leaves the page without a picture.
                    Int32 width_pixels = 0;
                    Int32 height_pixels = 0;

                    // Dimensions are read from the JPEG data; if either comes back as zero or
                    // less, the file is skipped and the page has no picture.
                    Utilities.GetJpegDimension(printedView.ImageFilename, out width_pixels, out height_pixels);

                    if (width_pixels > 0 && height_pixels > 0)
                    {
                        // The file is loaded through GDI+ and copied into a new Bitmap so that a
                        // bitmap handle can be taken from it.
                        System.Drawing.Image image1 = System.Drawing.Image.FromFile(printedView.ImageFilename);
                        Bitmap _bitmap = new Bitmap(image1);

                        //  Convert to WPF from GDI
                        IntPtr hBitmap = _bitmap.GetHbitmap();
                        // GetHbitmap creates a new GDI handle owned by the caller. The WPF
                        // BitmapSource is built from that handle, and DeleteObject then frees it
                        // once the WPF copy exists.
                        BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap,
                            IntPtr.Zero,
                            Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        DeleteObject(hBitmap);

                        // The source goes into an Image with Stretch.None inside a Canvas,
                        // arranged at its pixel size, so it lays out at natural size with no
                        // scaling before rendering.
                        System.Windows.Controls.Image  _image = new System.Windows.Controls.Image ();
                        _image.Stretch = System.Windows.Media.Stretch.None;
                        _image.Source = src;

                        System.Windows.Controls.Canvas foo = new System.Windows.Controls.Canvas ();
                        foo .Children.Add(_image);
                        foo.Arrange(new Rect(0, 0, src.PixelWidth, src.PixelHeight));

                        // The render target takes the JPEG header dimensions. At 96 dpi, one
                        // device-independent unit is one pixel, so the arranged image maps onto
                        // the target pixel for pixel.
                        RenderTargetBitmap rtb = new RenderTargetBitmap(
                            width_pixels,
                            height_pixels,
                            96,  // dpi - very common to use 96
                            96,  // dpi - very common to use 96
                            PixelFormats.Default);
                        rtb.Render(foo);

                        System.Drawing.Bitmap bitmap;
                        // WPF renders into premultiplied BGRA, which has the same byte order in
                        // memory as GDI+'s Format32bppPArgb, so a raw copy into the locked buffer
                        // gives a matching GDI+ bitmap.
                        bitmap = new System.Drawing.Bitmap(rtb.PixelWidth, rtb.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
                        rtb.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                        bitmap.UnlockBits(data);

                        //  Do the PDF Page
                        Int32 imgXpos = Convert.ToInt32(65 + leadingOffset);
                        Int32 imgYPos = Convert.ToInt32(78 + topOffset);

                        // heightOverWidth_Ratio holds width ÷ height and widthOverHeight_Ratio
                        // holds height ÷ width, each rounded to four places. The sizing below uses
                        // them to fit the bitmap inside a 1095 × 654 box while keeping its shape.
                        double heightOverWidth_Ratio = Math.Round((double)bitmap.Size.Width / (double)bitmap.Size.Height, 4);
                        double widthOverHeight_Ratio = Math.Round((double)bitmap.Size.Height / (double)bitmap.Size.Width, 4);

                        double maxDrawnHeight = 654;
                        double maxDrawnWidth = 1095;
                        double maxDrawnHeightWidthRatio = Math.Round(maxDrawnWidth / maxDrawnHeight, 4);
                        double maxDrawnWidthHeightRatio = Math.Round(maxDrawnHeight / maxDrawnWidth, 4);

                        Int32 imgXOffset = 0;
                        Int32 imgYOffset = 0;

                        // imgXSize is the width the image would have at the box's full 654-point
                        // height; imgYSize starts as its height at the full 1095-point width.
                        // Whichever limit is exceeded decides whether height or width bounds the
                        // image.
                        double imgXSize = maxDrawnHeight * heightOverWidth_Ratio;
                        double imgYSize = maxDrawnWidth * widthOverHeight_Ratio;;

                        // Height-bound case: an 800 × 600 bitmap gives 654 × 1.3333 ≈ 872 wide,
                        // which is under 1095. It is drawn 872 × 654 and shifted right by (1095 −
                        // 872) / 2 ≈ 112 to centre it.
                        if (imgXSize < maxDrawnWidth)
                        {
                            imgXOffset = Convert.ToInt32((maxDrawnWidth - imgXSize) / 2);
                            imgYSize = maxDrawnHeight;
                        }
                        else if (imgXSize > maxDrawnWidth)
                        {
                            // Width-bound case: a 2000 × 800 bitmap gives 654 × 2.5 = 1635, which
                            // is over 1095. Width becomes 1095 and height 1095 × 0.4 = 438, and
                            // the image is pushed down by (654 − 438) / 2 = 108 to centre it
                            // vertically.
                            imgXSize = maxDrawnWidth;
                            imgYSize = maxDrawnWidth * widthOverHeight_Ratio;
                            if (imgYSize < maxDrawnHeight)
                            {
                                imgYOffset = Convert.ToInt32((maxDrawnHeight - imgYSize) / 2);
                            }
                        }

                        // If imgXSize equals 1095 exactly, neither branch runs; both offsets stay
                        // 0 and the starting sizes already match the box within the four-place
                        // rounding.
                        XImage xImage = FromGdiPlusImage(bitmap);
                        // The image is shifted by imgXOffset and imgYOffset, as the border
                        // rectangle below is, so it is centred in the box.
                        graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos + imgYOffset, imgXSize, imgYSize);

                        // The frame covers the drawn area including both offsets; its size is
                        // rounded to whole points, so its edge can sit up to half a point from the
                        // image edge.
                        if (drawBorder == true)
                        {
                            XSize xSize = new XSize(8, 8);
                            XRect drawingRectangle = new XRect(imgXpos + imgXOffset,
                                                                       imgYPos + imgYOffset,
                                                                       System.Convert.ToInt32(imgXSize),
                                                                       System.Convert.ToInt32(imgYSize));
                            XPen xPen = new XPen(XLTGray, 1);
                            graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                        }
                    }
                }
            }

            // The footer starts 50 points above the page bottom, at y 742. The picture box ends at
            // 78 + 654 = 732, which leaves a 10-point gap.
            Int32 StartingY = (Int32)(pageHeight - 50);
            //  Structure #
            XRect xRect1 = new XRect(17 + leadingOffset, StartingY + topOffset, 80, 11);
            // Three label/value rows follow, each 13 points below the last, with bold labels at x
            // 17 and regular values at x 95, in 80 × 11 boxes filled with the transparent colour.
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect1, XStringFormats.TopLeft);

            XRect xRect2 = new XRect(95 + leadingOffset, StartingY + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect2);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(printedView.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), xRect2, XStringFormats.TopLeft);

            //  Project #
            XRect xRect3 = new XRect(17 + leadingOffset, StartingY + 13 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect3);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect3, XStringFormats.TopLeft);

            XRect xRect4 = new XRect(95 + leadingOffset, StartingY + 13 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect4);
            tf.Alignment = XParagraphAlignment.Left;
            // The project number comes from the shared project settings, not from the printed
            // view.
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), xRect4, XStringFormats.TopLeft);

            //  Date
            XRect xRect5 = new XRect(17 + leadingOffset, StartingY + 26 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect5);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect5, XStringFormats.TopLeft);

            XRect xRect6 = new XRect(95 + leadingOffset, StartingY + 26 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect6);
            tf.Alignment = XParagraphAlignment.Left;
            // The date is printed in the current culture's short date format, taken from the
            // ServerTime argument rather than the local clock.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), xRect6, XStringFormats.TopLeft);

            //  Version 1.5.5.130 - Logo text may be shown differently based on program requirements, mask them here as to not muck up the other areas
            XImage xImage1 = XImage.FromFile(_LogoPath);
            // The logo, loaded from the path set at the start of the method, lands at x 1224 − 179
            // + 40 = 1085 and y 740, level with the footer rows. _LogoWidth and _LogoHeight are
            // class-level sizes shared by both sheets.
            graph.DrawImage(xImage1, pageWidth - 179 + leadingOffset + 40, StartingY - 2 + topOffset, _LogoWidth, _LogoHeight);

            // Everything is drawn through graph before returning; the page already belongs to the
            // document, so the caller does not add it again.
            return page;
        }

        /// <summary>
        /// Same layout as the tabloid sheet, enlarged for a 36 × 24 inch page. Every coordinate
        /// gets a 10-point offset, the heading fonts are larger, and the picture box is 2540 ×
        /// 1514.
        /// </summary>
        public static PdfPage Create3DView36x24(PrintedView3DInformation printedView, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
        {
            // As on the tabloid sheet, this call overwrites the shared window field.
            _MainWindow = mw;

            //  Version 1.5.5.130 - Logo Gets set here
            string LogoFilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

            // Same logo choice and path rule as the tabloid sheet; SupportPath must end with a
            // separator.
            _LogoPath = mw.SupportPath + String.Format("Images\\{0}", LogoFilename);

            //  Working space height and width
            double BaseWidth = 72d; //  Inches
            // 24 × 72 = 1728 points high and 36 × 72 = 2592 points wide.
            double pageHeight = BaseWidth * 24.0d;
            double pageWidth = BaseWidth * 36.0d;

            PdfPage page = document.AddPage();
            page.Width = pageWidth;
            page.Height = pageHeight;

            XGraphics graph = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(graph);

            XColor _xTransparent = new XColor { A = (double)0x00, R = 0xff, G = 0xff, B = 0xff };
            XColor _xBlack = new XColor { A = (double)0xff, R = 0x00, G = 0x00, B = 0x00 };

            // Unlike the tabloid sheet, every coordinate here is pushed 10 points right and 10
            // points down.
            double leadingOffset = 10;
            double topOffset = 10;

            //  Outside Boundary
            XPen pen = new XPen(XBlack, 1);
            XSize round = new XSize(8, 8);
            int x = Convert.ToInt32(10 + leadingOffset);
            int y = Convert.ToInt32(10 + topOffset);
            // With the offsets, the border starts at (20,20) and is 2550 × 1688, ending at
            // (2570,1708), which is 22 points from the right edge and 20 from the bottom.
            XRect rect = new XRect(x, y, 2550, 1688);
            graph.DrawRoundedRectangle(pen, rect, round);

            //  Project name
            XFont xFont1 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Regular);
            XRect xRect0 = new XRect(17 + leadingOffset, 20 + topOffset, 365, 18);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect0);
            tf.Alignment = XParagraphAlignment.Left;
            String ProjectName = ProjectProperties.Instance.ProjectName;
            tf.DrawString(ProjectName, xFont1, new XSolidBrush(XBlack), xRect0, XStringFormats.TopLeft);

            XFont xFont3 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 20, XFontStyleEx.Regular);
            XRect xRect1a = new XRect(17 + leadingOffset, 58 + topOffset, 365, 12);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect1a);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(printedView.Title.ToUpper(), xFont3, new XSolidBrush(XBlack), xRect1a, XStringFormats.TopLeft);

            //  Location for rectangle box
            Int32 xPos = 2165;
            // xPos anchors the markers and the logo near the right edge. yPos is the footer's
            // first row, at 1657 + 10 = 1667, which is 61 points above the page bottom.
            Int32 yPos = 1657;
            //  The hard, shadowed boxes
            if (printedView.ProductType != "Site_Furnishings")
                CreateSystemTypeBug((Int32)(xPos + 300 + leadingOffset), (Int32)(20 + topOffset), printedView.SystemType, graph, tf);
            // The system-type marker sits at x 2165 + 300 + 10 = 2475 and the age-range marker 47
            // points further right at 2522, both at y 30. Both are skipped for Site_Furnishings.
            if (printedView.ProductType != "Site_Furnishings")
                CreateAgeRangeBug((Int32)(xPos + 347 + leadingOffset), (Int32)(20 + topOffset), printedView.AgeRange, graph, tf);

            //  Add the Image IF there is an Image
            if (printedView.PartImage != null && printedView.DrawingImage == null)
            {
                //  Cast bitmapSourceImage to gdiImge for XGraphics usage
                Bitmap partGdiImage;
                // The three picture sources are tried in the same order as on the tabloid sheet. A
                // WPF bitmap is copied into GDI+ by the same raw pixel copy.
                partGdiImage = new Bitmap(printedView.PartImage.PixelWidth, printedView.PartImage.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                BitmapData data = partGdiImage.LockBits(new Rectangle(System.Drawing.Point.Empty, partGdiImage.Size), ImageLockMode.WriteOnly, partGdiImage.PixelFormat);
                printedView.PartImage.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                partGdiImage.UnlockBits(data);

                //  Do the PDF Page
                Int32 imgXpos = Convert.ToInt32(15 + leadingOffset);
                Int32 imgYPos = Convert.ToInt32(118 + topOffset);
                Int32 imgXSize = partGdiImage.Size.Width;
                Int32 imgYSize = partGdiImage.Size.Height;

                Int32 imgXOffset = 0;
                // A 2000-pixel image is centred with (2540 − 2000) / 2 = 270 and drawn from x 295;
                // an image 2540 pixels or wider keeps offset 0.
                if (imgXSize < 2540)
                    imgXOffset = Convert.ToInt32((2540d - imgXSize) / 2d);
                XImage xImage = FromGdiPlusImage(partGdiImage);
                graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);

                if (drawBorder == true)
                {
                    XSize xSize = new XSize(8, 8);
                    XRect drawingRectangle = new XRect(imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);
                    XPen xPen = new XPen(XLTGray, 1);
                    graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                }
            }
            else if (printedView.PartImage == null && printedView.DrawingImage != null)
            {
                Int32 imgXpos = Convert.ToInt32(15 + leadingOffset);
                Int32 imgYPos = Convert.ToInt32(118 + topOffset);
                // Halved with round-half-to-even as on the tabloid sheet: a 3000 × 2000 image
                // draws at 1500 × 1000 with offset (2540 − 1500) / 2 = 520.
                Int32 imgXSize = Convert.ToInt32(printedView.DrawingImage.Size.Width / 2d);
                Int32 imgYSize = Convert.ToInt32(printedView.DrawingImage.Size.Height / 2d);

                Int32 imgXOffset = 0;
                if (imgXSize < 2540)
                    imgXOffset = Convert.ToInt32((2540d - imgXSize) / 2d);
                XImage xImage = FromGdiPlusImage(printedView.DrawingImage);
                graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);

                if (drawBorder == true)
                {
                    XSize xSize = new XSize(8, 8);
                    XRect drawingRectangle = new XRect(imgXpos + imgXOffset, imgYPos, imgXSize, imgYSize);
                    XPen xPen = new XPen(XLTGray, 1);
                    graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                }
            }
            else if (printedView.PartImage == null && printedView.DrawingImage == null && printedView.ImageFilename != String.Empty)
            {
                //  Exisiting image is overlaid drawin image.
                if (File.Exists(printedView.ImageFilename))
                {
                    Int32 width_pixels = 0;
                    Int32 height_pixels = 0;

                    // Same JPEG path as the tabloid sheet: a dimension check, a GDI+ load, a round
                    // trip through WPF, then fitting into a 2540 × 1514 box.
                    Utilities.GetJpegDimension(printedView.ImageFilename, out width_pixels, out height_pixels);

                    if (width_pixels > 0 && height_pixels > 0)
                    {
                        System.Drawing.Image image1 = System.Drawing.Image.FromFile(printedView.ImageFilename);
                        Bitmap _bitmap = new Bitmap(image1);

                        //  Convert to WPF from GDI
                        IntPtr hBitmap = _bitmap.GetHbitmap();
                        BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap,
                            IntPtr.Zero,
                            Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        // Frees the handle created by GetHbitmap once the WPF copy exists.
                        DeleteObject(hBitmap);

                        System.Windows.Controls.Image _image = new System.Windows.Controls.Image();
                        _image.Stretch = System.Windows.Media.Stretch.None;
                        _image.Source = src;

                        System.Windows.Controls.Canvas foo = new System.Windows.Controls.Canvas();
                        foo.Children.Add(_image);
                        foo.Arrange(new Rect(0, 0, src.PixelWidth, src.PixelHeight));

                        RenderTargetBitmap rtb = new RenderTargetBitmap(
                            width_pixels,
                            height_pixels,
                            96,  // dpi - very common to use 96
                            96,  // dpi - very common to use 96
                            PixelFormats.Default);
                        rtb.Render(foo);

                        System.Drawing.Bitmap bitmap;
                        bitmap = new System.Drawing.Bitmap(rtb.PixelWidth, rtb.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
                        rtb.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                        bitmap.UnlockBits(data);

                        //  Do the PDF Page
                        Int32 imgXpos = Convert.ToInt32(15 + leadingOffset);
                        Int32 imgYPos = Convert.ToInt32(118 + topOffset);

                        double heightOverWidth_Ratio = Math.Round((double)bitmap.Size.Width / (double)bitmap.Size.Height, 4);
                        double widthOverHeight_Ratio = Math.Round((double)bitmap.Size.Height / (double)bitmap.Size.Width, 4);
                        double maxDrawnHeight = 1514;
                        double maxDrawnWidth = 2540;
                        double maxDrawnHeightWidthRatio = Math.Round(maxDrawnWidth / maxDrawnHeight, 4);
                        double maxDrawnWidthHeightRatio = Math.Round(maxDrawnHeight / maxDrawnWidth, 4);
                        Int32 imgXOffset = 0;
                        Int32 imgYOffset = 0;

                        // Height-bound example: an 800 × 600 bitmap gives 1514 × 1.3333 ≈ 2019
                        // wide, which is under 2540, so it draws 2019 × 1514, shifted right by
                        // about 261.
                        double imgXSize = maxDrawnHeight * heightOverWidth_Ratio;
                        double imgYSize = maxDrawnWidth * widthOverHeight_Ratio; ;

                        if (imgXSize < maxDrawnWidth)
                        {
                            imgXOffset = Convert.ToInt32((maxDrawnWidth - imgXSize) / 2);
                            imgYSize = maxDrawnHeight;
                        }
                        else if (imgXSize > maxDrawnWidth)
                        {
                            // Width-bound example: a 2000 × 800 bitmap gives 1514 × 2.5 = 3785,
                            // which is over 2540, so it draws 2540 × 1016 and drops by (1514 −
                            // 1016) / 2 = 249.
                            imgXSize = maxDrawnWidth;
                            imgYSize = maxDrawnWidth * widthOverHeight_Ratio;
                            if (imgYSize < maxDrawnHeight)
                            {
                                imgYOffset = Convert.ToInt32((maxDrawnHeight - imgYSize) / 2);
                            }
                        }

                        XImage xImage = FromGdiPlusImage(bitmap);
                        // As on the tabloid sheet, the offsets shift the drawn image and the
                        // border alike.
                        graph.DrawImage(xImage, imgXpos + imgXOffset, imgYPos + imgYOffset, imgXSize, imgYSize);

                        if (drawBorder == true)
                        {
                            XSize xSize = new XSize(8, 8);
                            XRect drawingRectangle = new XRect(imgXpos + imgXOffset,
                                                                       imgYPos + imgYOffset,
                                                                       System.Convert.ToInt32(imgXSize),
                                                                       System.Convert.ToInt32(imgYSize));
                            XPen xPen = new XPen(XLTGray, 1);
                            graph.DrawRoundedRectangle(xPen, drawingRectangle, xSize);
                        }
                    }
                }
            }

            //  Structure #
            XRect xRect1 = new XRect(17 + leadingOffset, yPos + topOffset, 80, 11);
            // The footer rows here are 10 and 11 points apart, against 13 on the tabloid sheet.
            // They start at y 1667, 25 points below the picture box's bottom at 128 + 1514 = 1642.
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect1, XStringFormats.TopLeft);

            XRect xRect2 = new XRect(95 + leadingOffset, yPos + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect2);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(printedView.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), xRect2, XStringFormats.TopLeft);

            //  Project #
            XRect xRect3 = new XRect(17 + leadingOffset, yPos + 10 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect3);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect3, XStringFormats.TopLeft);

            XRect xRect4 = new XRect(95 + leadingOffset, yPos + 10 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect4);
            tf.Alignment = XParagraphAlignment.Left;
            // As on the tabloid sheet, the number comes from the shared project settings.
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), xRect4, XStringFormats.TopLeft);

            //  Date
            XRect xRect5 = new XRect(17 + leadingOffset, yPos + 21 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect5);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), xRect5, XStringFormats.TopLeft);

            XRect xRect6 = new XRect(95 + leadingOffset, yPos + 21 + topOffset, 80, 11);
            graph.DrawRectangle(new XSolidBrush(XTransparent), xRect6);
            tf.Alignment = XParagraphAlignment.Left;
            // The date again uses the current culture's short format and the ServerTime argument.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), xRect6, XStringFormats.TopLeft);

            //  Finally, add a logo

            //  Version 1.5.5.130 - Logo text may be shown differently based on program requirements, mask them here as to not muck up the other areas
            XImage xImage1 = XImage.FromFile(_LogoPath);
            // The logo goes to x 2165 + 220 + 10 + 40 = 2435 and y 1657 − 8 + 10 = 1659, which is
            // 8 points above the footer's first row.
            graph.DrawImage(xImage1, xPos + 220 + leadingOffset + 40, yPos - 8 + topOffset, _LogoWidth, _LogoHeight);

            // The finished page is returned and is already part of the document.
            return page;
        }
    }
}
