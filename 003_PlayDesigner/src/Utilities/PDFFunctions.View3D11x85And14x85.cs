/*
 * Builds one landscape PDF page for a printed 3D view, in two page sizes. The 11x8.5 version is
 * 792x612 points and the 14x8.5 version is 1008x612 points. Each method first sets the shared
 * static fields _MainWindow and _LogoPath, then appends a page to the caller's document. It draws
 * a rounded frame, a header with the project name and view title, and, unless the product type is
 * "Site_Furnishings", the system-type and age-range bugs. It then draws one image taken from
 * PartImage, DrawingImage or a file on disk, followed by a structure/project/date footer and a
 * logo. Both methods read class-level fonts, colours, the drawBorder flag and the logo size, and
 * return the page already attached to the document.
 */
using System;
using System.IO;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

using System.Windows;
using System.Windows.Media.Imaging;
using PlayDesigner.Data_Structures;


namespace PlayDesigner.Utilities {
    public partial class PDFFunctions {


        /// <summary>
        /// The page is created through document.AddPage, so it is already part of the document when
        /// returned; the caller only needs to save. Every call overwrites the static _MainWindow
        /// and _LogoPath, so the last call decides what other members of the class see.
        /// </summary>
        public static PdfPage Create3DView11x85(PrintedView3DInformation printedView, MainWindow mw, DateTime ServerTime, PdfDocument document) {
            _MainWindow = mw;
            // The user class is upper-cased before the comparison, so any casing of the literal
            // selects LogoFilename_Quavivan and every other value selects LogoFilename_Reps; a
            // null UserClass throws at ToUpper.
            string userImageFolder = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // The path is built by plain string concatenation, so SupportPath must already end
            // with a directory separator for "Images\\" to land in the right folder.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", userImageFolder);

            PdfPage pageOnePage = document.AddPage();
            // At 72 points per inch, 792x612 points is 11x8.5 inches in landscape orientation.
            pageOnePage.Width = 792;
            pageOnePage.Height = 612;
            XGraphics graphOnePage = XGraphics.FromPdfPage(pageOnePage);
            XTextFormatter tfOnePage = new XTextFormatter(graphOnePage);

            // These offsets are added to every coordinate below; at zero, all positions on the
            // page are absolute.
            double diffWidth = 0;
            double diffHeight = 0;

            XPen penOnePage = new XPen(XBlack, 1);
            XSize sizeOnePage = new XSize() { Width = 8, Height = 8 };
            int x = Convert.ToInt32(10 + diffWidth);
            int y = Convert.ToInt32(10 + diffHeight);
            // The frame is inset 10 points from the left and top and ends at 780x600, leaving a
            // 12-point margin on the right (792-780) and at the bottom (612-600).
            XRect insidepolyOnePage = new XRect(x, y, 770, 590);
            graphOnePage.DrawRoundedRectangle(penOnePage, insidepolyOnePage, sizeOnePage);

            XRect rectA = new XRect() { X = 17 + diffWidth, Y = 20 + diffHeight, Width = 365, Height = 18 };// Title of Plans
            // The transparent brush makes this rectangle invisible; it only marks the area the
            // project name is wrapped into by the text formatter.
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rectA);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            string upp = ProjectProperties.Instance.ProjectName;
            tfOnePage.DrawString(upp, _BoldFont_Arial14, new XSolidBrush(XBlack), rectA, XStringFormats.TopLeft);

            XRect rectB = new XRect() { X = 17 + diffWidth, Y = 39 + diffHeight, Width = 365, Height = 12 };// Title of Plans
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rectB);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            // The view title is upper-cased, so a null Title throws here before any image is
            // drawn.
            tfOnePage.DrawString(printedView.Title.ToUpper(), _BoldFont_Arial12, new XSolidBrush(XBlack), rectB, XStringFormats.TopLeft);


            // Right side bug (AgeRange and SystemType)...
            int height = 685;

            //...Write SystemType bug....
            //    SystemType is needed to display the appropriate SystemType bug on the 3D views... Rings or Musical...
            if (printedView.ProductType != "Site_Furnishings") {
                CreateSystemTypeBug((int)(height + diffWidth), (int)(20 + diffHeight), printedView.SystemType, graphOnePage, tfOnePage);
            }

            //  AgeRange Bug
            if (printedView.ProductType != "Site_Furnishings") {
                CreateAgeRangeBug((int)(730 + diffWidth), (int)(20 + diffHeight), printedView.AgeRange, graphOnePage, tfOnePage);
            }


            // Only one of the three image branches can run. When both PartImage and DrawingImage
            // are set, no branch matches and the page gets no image. With both null, the file
            // branch needs a non-empty filename that exists.
            BitmapSource Isource = printedView.PartImage;
            int sourceWidth, sourceHeight, diff;
            if (printedView.PartImage != null && printedView.DrawingImage == null) {
                // The GDI+ bitmap matches the WPF image pixel for pixel in 32bpp premultiplied
                // ARGB. CopyPixels writes straight into the locked buffer, which is stride*height
                // bytes, with Int32Rect.Empty meaning the whole source.
                System.Drawing.Bitmap source = new System.Drawing.Bitmap(Isource.PixelWidth, Isource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                System.Drawing.Imaging.BitmapData data = source.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, source.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, source.PixelFormat);
                Isource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                source.UnlockBits(data);
                x = Convert.ToInt32(15 + diffWidth);
                y = Convert.ToInt32(95 + diffHeight);
                // No scaling is applied: each source pixel becomes one point, so a 760-pixel-wide
                // image exactly fills the 760-point area that starts at x 15.
                sourceWidth = Isource.PixelWidth;
                sourceHeight = Isource.PixelHeight;
                diff = 0;
                // Narrow images are centred in the 760-point width: a 500-pixel width gives diff
                // (760-500)/2 = 130 and is drawn at x 145. Widths of 760 or more get no offset.
                if (sourceWidth < 760) {
                    diff = Convert.ToInt32((760 - sourceWidth) / 2.0);
                }//if (sourceWidth < 760 ) 
                XImage ximageFinal = FromGdiPlusImage(source);
                graphOnePage.DrawImage(ximageFinal, (x + diff), y, sourceWidth, sourceHeight);

                // The light grey rounded outline uses the same rectangle the image was drawn into,
                // so it hugs the image exactly.
                if (drawBorder) {
                    XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                    XRect insidePolyFinal = new XRect((x + diff), y, sourceWidth, sourceHeight);
                    XPen xpfinal = new XPen(XLTGray, 1);
                    graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                }
            } else if (printedView.PartImage == null && printedView.DrawingImage != null) {
                x = Convert.ToInt32(15 + diffWidth);
                y = Convert.ToInt32(95 + diffHeight);
                // The drawing image is drawn at half its Size. For example, 1200x800 becomes
                // 600x400, diff becomes (760-600)/2 = 80 and x becomes 95.
                sourceWidth = Convert.ToInt32(printedView.DrawingImage.Size.Width / 2.0);
                sourceHeight = Convert.ToInt32(printedView.DrawingImage.Size.Height / 2.0);
                diff = 0;
                if (sourceWidth < 760) {
                    diff = Convert.ToInt32((760 - sourceWidth) / 2.0);
                }//if (sourceWidth < 760 ) 
                XImage ximageFinal = FromGdiPlusImage(printedView.DrawingImage as System.Drawing.Image);
                graphOnePage.DrawImage(ximageFinal, (x + diff), y, sourceWidth, sourceHeight);

                if (drawBorder) {
                    XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                    XRect insidePolyFinal = new XRect((x + diff), y, sourceWidth, sourceHeight);
                    XPen xpfinal = new XPen(XLTGray, 1);
                    graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                }
            } else if (printedView.PartImage == null && printedView.DrawingImage == null && printedView.ImageFilename != String.Empty) {

                if (File.Exists(printedView.ImageFilename)) {
                    Utilities.GetJpegDimension(printedView.ImageFilename, out sourceWidth, out sourceHeight);
                    if (sourceWidth > 0 && sourceHeight > 0) {
                        System.Drawing.Image sx = System.Drawing.Image.FromFile(printedView.ImageFilename);
                        System.Drawing.Bitmap source = new System.Drawing.Bitmap(sx);
                        System.Drawing.Imaging.BitmapData data = source.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, source.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, source.PixelFormat);
                        source.UnlockBits(data);

                        x = Convert.ToInt32(15 + diffWidth);
                        y = Convert.ToInt32(95 + diffHeight);
                        // sRatio is width/height and eRatio is height/width, each rounded to four
                        // decimals, used to fit the image into a 760x425 area.
                        double sRatio = Math.Round(((double)(source.Size.Width) / (double)(source.Size.Height)), 4);
                        double eRatio = Math.Round((double)(source.Size.Height) / (double)(source.Size.Width), 4);

                        int gapX = 0;
                        int gapY = 0;

                        // The fit first tries a height of 425. If the resulting width is under
                        // 760, the image keeps height 425 and is centred horizontally. For
                        // example, 1600x1200 gives sRatio 1.3333 and nX 566.65; gapX is
                        // Convert.ToInt32(96.675) = 97.
                        double nX = 425 * sRatio;
                        double nY = 760 * eRatio;
                        if ((nX < 760)) {
                            gapX = Convert.ToInt32((760.0 - (double)(nX)) / 2.0);
                            nY = 425;
                        } else if (nX > 760) {
                            nX = 760.0;
                            nY = 760 * eRatio;
                            if (nY < 425) {
                                gapY = Convert.ToInt32((425.0 - (double)(nY)) / 2.0);
                            }
                        }
                        XImage ximageFinal = FromGdiPlusImage(source);
                        graphOnePage.DrawImage(ximageFinal, (x + gapX), (y + gapY), nX, nY);

                        if (drawBorder) {
                            XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                            // The border rounds nX and nY to whole points, so it can differ by up
                            // to half a point from the drawn image.
                            XRect insidePolyFinal = new XRect((x + gapX), (y + gapY), Convert.ToInt32(nX), Convert.ToInt32(nY));
                            XPen xpfinal = new XPen(XLTGray, 1);
                            graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                        }
                    }
                }//if ( File.Exists(fn ) )
            }




            // The footer holds three rows at y 562, 572 and 583, with bold labels at x 17 and
            // regular values at x 95. All rectangles are transparent and serve only as text boxes.
            XRect rect6A = new XRect() { X = 17 + diffWidth, Y = 562 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect6A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect6A, XStringFormats.TopLeft);

            XRect rect6B = new XRect() { X = 95 + diffWidth, Y = 562 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect6B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(printedView.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect6B, XStringFormats.TopLeft);

            XRect rect7A = new XRect() { X = 17 + diffWidth, Y = 572 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect7A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect7A, XStringFormats.TopLeft);

            XRect rect7B = new XRect() { X = 95 + diffWidth, Y = 572 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect7B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect7B, XStringFormats.TopLeft);

            XRect rect8A = new XRect() { X = 17 + diffWidth, Y = 583 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect8A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect8A, XStringFormats.TopLeft);

            XRect rect8B = new XRect() { X = 95 + diffWidth, Y = 583 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect8B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats ServerTime with the current thread culture, so the printed
            // date order follows the machine settings.
            tfOnePage.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), rect8B, XStringFormats.TopLeft);

            // The logo is reloaded from disk on every call and placed at x 655, y 555 in the
            // bottom-right corner, at the class-level logo size.
            XImage Ilogo = XImage.FromFile(_LogoPath);
            graphOnePage.DrawImage(Ilogo, (615.0 + diffWidth + 40), (555.0 + diffHeight), _LogoWidth, _LogoHeight);

            return pageOnePage;
        }




        /// <summary>
        /// This method follows the same sequence as Create3DView11x85 on a 14-inch-wide page. It
        /// differs in three ways: the frame is wider, the bugs and logo sit further right, and the
        /// image area starts at x 125, y 78. A file-based image is also re-rendered through WPF
        /// before drawing.
        /// </summary>
        public static PdfPage Create3DView14x85(PrintedView3DInformation printedView, MainWindow mw, DateTime ServerTime, PdfDocument document) {
            _MainWindow = mw;
            string userImageFolder = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", userImageFolder);

            PdfPage pageOnePage = document.AddPage();
            // At 72 points per inch, 1008 points is 14 inches; the height stays at 8.5 inches.
            pageOnePage.Width = 1008;
            pageOnePage.Height = 612;
            XGraphics graphOnePage = XGraphics.FromPdfPage(pageOnePage);
            XTextFormatter tfOnePage = new XTextFormatter(graphOnePage);


            double diffWidth = 0;
            double diffHeight = 0;

            XPen penOnePage = new XPen(XBlack, 1);
            XSize sizeOnePage = new XSize() { Width = 8, Height = 8 };
            int x = Convert.ToInt32(10 + diffWidth);
            int y = Convert.ToInt32(10 + diffHeight);
            // A 990-point-wide frame starting at x 10 ends at 1000, leaving an 8-point margin on
            // the right.
            XRect insidepolyOnePage = new XRect(x, y, 990, 590);
            graphOnePage.DrawRoundedRectangle(penOnePage, insidepolyOnePage, sizeOnePage);

            XRect rectA = new XRect() { X = 17 + diffWidth, Y = 20 + diffHeight, Width = 365, Height = 18 };// Title of Plans
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rectA);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            string upp = ProjectProperties.Instance.ProjectName;
            tfOnePage.DrawString(upp, _BoldFont_Arial14, new XSolidBrush(XBlack), rectA, XStringFormats.TopLeft);

            XRect rectB = new XRect() { X = 17 + diffWidth, Y = 39 + diffHeight, Width = 365, Height = 12 };// Title of Plans
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rectB);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(printedView.Title.ToUpper(), _BoldFont_Arial12, new XSolidBrush(XBlack), rectB, XStringFormats.TopLeft);


            // Right side bug (AgeRange and SystemType)...
            int height = 628;

            //...Write SystemType bug....
            //    SystemType is needed to display the appropriate SystemType bug on the 3D views... Rings or Musical...
            if (printedView.ProductType != "Site_Furnishings") {
                CreateSystemTypeBug((int)(height + 280 + diffWidth), (int)(20 + diffHeight), printedView.SystemType, graphOnePage, tfOnePage);
            }

            //  AgeRange Bug
            if (printedView.ProductType != "Site_Furnishings") {
                CreateAgeRangeBug((int)(height + 325 + diffWidth), (int)(20 + diffHeight), printedView.AgeRange, graphOnePage, tfOnePage);
            }


            BitmapSource Isource = printedView.PartImage;
            if (printedView.PartImage != null && printedView.DrawingImage == null) {
                System.Drawing.Bitmap source = new System.Drawing.Bitmap(Isource.PixelWidth, Isource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                System.Drawing.Imaging.BitmapData data = source.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, source.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, source.PixelFormat);
                Isource.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                source.UnlockBits(data);
                // The image origin moves to x 125, y 78. The centring still assumes a
                // 760-point-wide area, which here spans x 125 to 885 on the wider page.
                x = Convert.ToInt32(125 + diffWidth);
                y = Convert.ToInt32((78) + diffHeight);
                int sourceWidth = Isource.PixelWidth;
                int sourceHeight = Isource.PixelHeight;
                int diff = 0;
                if (sourceWidth < 760) {
                    diff = Convert.ToInt32((760 - sourceWidth) / 2.0);
                }//if (sourceWidth < 760 ) 
                XImage ximageFinal = FromGdiPlusImage(source);
                graphOnePage.DrawImage(ximageFinal, (x + diff), y, sourceWidth, sourceHeight);

                if (drawBorder) {
                    XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                    XRect insidePolyFinal = new XRect((x + diff), y, sourceWidth, sourceHeight);
                    XPen xpfinal = new XPen(XLTGray, 1);
                    graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                }
            } else if (printedView.PartImage == null && printedView.DrawingImage != null) {
                x = Convert.ToInt32(125 + diffWidth);
                y = Convert.ToInt32(78 + diffHeight);
                // As in the smaller layout, the drawing image is drawn at half size and centred in
                // 760 points. For example, a 1000-unit width becomes 500, with diff 130 and x 255.
                int sourceWidth = Convert.ToInt32(printedView.DrawingImage.Size.Width / 2.0);
                int sourceHeight = Convert.ToInt32(printedView.DrawingImage.Size.Height / 2.0);
                int diff = 0;
                if (sourceWidth < 760) {
                    diff = Convert.ToInt32((760 - sourceWidth) / 2.0);
                }//if (sourceWidth < 760 ) 
                XImage ximageFinal = FromGdiPlusImage(printedView.DrawingImage as System.Drawing.Image);
                graphOnePage.DrawImage(ximageFinal, (x + diff), y, sourceWidth, sourceHeight);

                if (drawBorder) {
                    XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                    XRect insidePolyFinal = new XRect((x + diff), y, sourceWidth, sourceHeight);
                    XPen xpfinal = new XPen(XLTGray, 1);
                    graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                }
            } else if (printedView.PartImage == null && printedView.DrawingImage == null && printedView.ImageFilename != String.Empty) {

                if (File.Exists(printedView.ImageFilename)) {
                    // The dimensions are declared inline here, so they exist only inside this
                    // branch.
                    Utilities.GetJpegDimension(printedView.ImageFilename, out int sourceWidth, out int sourceHeight);
                    if (sourceWidth > 0 && sourceHeight > 0) {


                        System.Drawing.Image sx = System.Drawing.Image.FromFile(printedView.ImageFilename);
                        System.Drawing.Bitmap source = new System.Drawing.Bitmap(sx);
                        BitmapSource img;
                        // GetHbitmap creates a new GDI bitmap handle that the garbage collector
                        // does not release. DeleteObject must run once
                        // CreateBitmapSourceFromHBitmap has produced the WPF copy, or each call
                        // leaks a GDI object.
                        IntPtr hBitmap = source.GetHbitmap();
                        img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        DeleteObject(hBitmap);
                        // Stretch.None keeps the image at its natural size. Arranging the canvas
                        // to the image's pixel size lays it out without a visual tree, so it can
                        // be rendered off-screen.
                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        image.Stretch = System.Windows.Media.Stretch.None;
                        image.Source = img;

                        System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
                        canvas.Children.Add(image);
                        canvas.Arrange(new Rect(0, 0, img.PixelWidth, img.PixelHeight));

                        // The render target uses the dimensions from GetJpegDimension at 96 DPI,
                        // where one WPF unit equals one pixel. Content outside those dimensions is
                        // cut off, and any uncovered area stays empty.
                        System.Windows.Media.Imaging.RenderTargetBitmap rbmp = new System.Windows.Media.Imaging.RenderTargetBitmap(sourceWidth, sourceHeight, 96, 96, System.Windows.Media.PixelFormats.Default);
                        rbmp.Render(canvas);
                        // The rendered pixels are copied into a premultiplied ARGB GDI+ bitmap the
                        // same way as in the PartImage branch. The fit ratios below therefore come
                        // from the render-target size, not the loaded file.
                        System.Drawing.Bitmap source2 = new System.Drawing.Bitmap(rbmp.PixelWidth, rbmp.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        System.Drawing.Imaging.BitmapData data = source2.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, source2.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, source2.PixelFormat);
                        rbmp.CopyPixels(Int32Rect.Empty, data.Scan0, data.Stride * data.Height, data.Stride);
                        source2.UnlockBits(data);
                        
                        x = Convert.ToInt32(125 + diffWidth);
                        y = Convert.ToInt32((78) + diffHeight);
                        double sRatio = Math.Round(((double)(source2.Size.Width) / (double)(source2.Size.Height)), 4);
                        double eRatio = Math.Round((double)(source2.Size.Height) / (double)(source2.Size.Width), 4);

                        int gapX = 0;
                        int gapY = 0;

                        // This uses the same 760x425 fitting as the 11x8.5 page. A 1600x1200 image
                        // is drawn at 566.65x425 with gapX 97, which here starts at x 222.
                        double nX = 425 * sRatio;
                        double nY = 760 * eRatio;
                        if ((nX < 760)) {
                            gapX = Convert.ToInt32((760.0 - (double)(nX)) / 2.0);
                            nY = 425;
                        } else if (nX > 760) {
                            nX = 760.0;
                            nY = 760 * eRatio;
                            if (nY < 425) {
                                gapY = Convert.ToInt32((425.0 - (double)(nY)) / 2.0);
                            }
                        }


                        XImage ximageFinal = FromGdiPlusImage(source2);
                        graphOnePage.DrawImage(ximageFinal, (x + gapX), (y + gapY), nX, nY);

                        if (drawBorder) {
                            XSize sizeFinal = new XSize() { Width = 8, Height = 8 };
                            // The outline rounds the fitted size to whole points and matches the
                            // drawing origin x+gapX, y+gapY.
                            XRect insidePolyFinal = new XRect(x + gapX, y + gapY, Convert.ToInt32(nX), Convert.ToInt32(nY));
                            XPen xpfinal = new XPen(XLTGray, 1);
                            graphOnePage.DrawRoundedRectangle(xpfinal, insidePolyFinal, sizeFinal);
                        }
                    }
                }//if ( File.Exists(fn ) )
            }




            // The footer block repeats the 11x8.5 layout unchanged, so its left-hand positions do
            // not depend on the wider page.
            XRect rect6A = new XRect() { X = 17 + diffWidth, Y = 562 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect6A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect6A, XStringFormats.TopLeft);

            XRect rect6B = new XRect() { X = 95 + diffWidth, Y = 562 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect6B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(printedView.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect6B, XStringFormats.TopLeft);

            XRect rect7A = new XRect() { X = 17 + diffWidth, Y = 572 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect7A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), rect7A, XStringFormats.TopLeft);

            XRect rect7B = new XRect() { X = 95 + diffWidth, Y = 572 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect7B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), rect7B, XStringFormats.TopLeft);

            XRect rect8A = new XRect() { X = 17 + diffWidth, Y = 583 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect8A);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), rect8A, XStringFormats.TopLeft);

            XRect rect8B = new XRect() { X = 95 + diffWidth, Y = 583 + diffHeight, Width = 80, Height = 11 };
            graphOnePage.DrawRectangle(new XSolidBrush(XTransparent), rect8B);
            tfOnePage.Alignment = XParagraphAlignment.Left;
            tfOnePage.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), rect8B, XStringFormats.TopLeft);

            XImage Ilogo = XImage.FromFile(_LogoPath);
            // The logo moves to x 870, 215 points right of its 11x8.5 position, matching the
            // 216-point difference in page width.
            graphOnePage.DrawImage(Ilogo, (830.0 + diffWidth + 40), (555.0 + diffHeight), _LogoWidth, _LogoHeight);

            // As with the smaller page, the returned page is already in the document and needs no
            // further AddPage call.
            return pageOnePage;
        }

    }
}
