#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.UI.Exports {
    
    
    /// <summary>
    /// RepQuoteSystem
    /// </summary>
    public partial class RepQuoteSystem : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Draws page one of a rep price quote onto a new Letter page added to the document.
        /// Coordinates are in points from the top-left corner. The page is added before the try
        /// block; if drawing fails partway it is removed from the document again and the
        /// exception is passed on to the caller.
        /// </summary>
        private PdfSharp.Pdf.PdfPage CreatePriceQuote_FirstPage(PdfSharp.Pdf.PdfDocument document, Data_Structures.Order order, bool ShowDates, int TotalPages)
        {
            // Add a page to the document to be printed.
            PdfSharp.Pdf.PdfPage page = document.AddPage();

            // Every element is placed at a fixed offset plus x/y. Both are set to zero below, so
            // changing them shifts the whole layout at once.
            double x, y;

            // Any exception here is written to the console, the page is removed from the document
            // and the exception is passed on to the caller.
            try
            {
                // Set the page size = Letter
                page.Width = PdfSharp.Drawing.XUnit.FromPoint(612);
                // 612 x 792 points is 8.5 x 11 inches at 72 points per inch, which is US Letter.
                // All fixed coordinates below assume this size.
                page.Height = PdfSharp.Drawing.XUnit.FromPoint(792);

                // Get an XGraphics object for drawing.
                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);

                // Create an XTextFormatter for formatted text.
                PdfSharp.Drawing.Layout.XTextFormatter tf =
                    new PdfSharp.Drawing.Layout.XTextFormatter(gfx);

                // With x at 0, the literals below are the final positions in points. For example,
                // the Bill To box at 10.0 + x spans 10 to 300 and the Ship To box at 310.0 + x
                // spans 310 to 600, leaving a 12-point margin to the 612 page edge.
                x = 0.0;
                // y is added to every vertical position, including the running lineY and noteY
                // values, so a non-zero y moves the item rows and notes together with the fixed
                // blocks. The 792 page height does not change with it, so any y above 1 pushes the
                // footer band (773 to 791) past the page bottom.
                y = 0.0;

                // Picture
                {
                    // LogoFilename_Reps is used as a bare file name twice. It is appended straight
                    // after the trailing backslash of the cache folder, and it is passed as the
                    // remote file name for the download, so the same name serves both sides of the
                    // cache.
                    string logoURI = LogoFilename_Reps;
                    // The logo is read from a local cache under LocalApplicationData. It is only
                    // fetched remotely when the file is missing, so later runs reuse the cached
                    // copy.
                    string logoFilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + logoURI;
                    // This is the same folder string that logoFilename starts with, ending in a
                    // backslash. The download writes into it, and the logo is drawn only if the
                    // file lands exactly at localImagesFolder + logoURI, which is the path the
                    // second File.Exists check tests.
                    string localImagesFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                    // Existence is checked both before and after the download. A failed download
                    // simply leaves the page without a logo instead of throwing.
                    if (!System.IO.File.Exists(logoFilename))
                    {
                        // Dispatcher.Invoke blocks until the delegate finishes, so the second
                        // File.Exists check below sees the downloaded file. The delegate runs on
                        // the UI thread at Background priority.
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            // The user name and password are read inside the delegate, so they are
                            // taken from _MainWindow's settings at the moment the delegate runs on
                            // the UI thread.
                            string userName = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                            string password = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                            // Only the host is stored encrypted and decrypted with the configured
                            // salt. The user name and password are read from settings as they are.
                            string host = PlayDesigner.Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);
                            // Port is fixed at 22, the usual SSH port that SFTP runs over; host,
                            // user name and password are the only connection values taken from
                            // settings.
                            Data_Structures.SFTPCredentials sftpCredentials = new Data_Structures.SFTPCredentials { Host = host, Port = 22, UserName = userName, Password = password };
                            // The file is requested by the same name as the cached file, from the
                            // remote root "/", into the local images folder. The returned flag
                            // only controls the audible signal.
                            bool downloaded = Utilities.SFTPTransfer.SFTPDownloadFile(sftpCredentials, logoURI, "/", localImagesFolder);
                            if (downloaded) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    // If the file is still absent after the download attempt, the logo is skipped
                    // and the rest of the page is drawn as usual.
                    if (System.IO.File.Exists(logoFilename))
                    {
                        // XImage.FromFile reads the cached file. If the file exists but cannot be
                        // read as an image, the exception goes to the outer catch, so the whole
                        // page is removed and the export fails instead of just skipping the logo.
                        PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromFile(logoFilename);
                        // The fixed width and height scale the image into the header slot whatever
                        // its pixel size, so a logo with a different aspect ratio will be
                        // stretched.
                        gfx.DrawImage(image, 10.0 + x, 10.0 + y, 160.008223214495, 38.0019530134426);
                    }
                }

                // Tel #
                {
                    // A backColor with alpha 0 gives a fully transparent fill. These rectangles
                    // cover nothing drawn earlier; they only mark the text area.
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    // Opaque black, used for nearly all text on the page. Only the item rows may
                    // switch to grey or xTbNonKCD_ForegroundColor, and the KCD warning uses its
                    // own blue.
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The header lines are drawn bottom-up: Tel at 80, street at 65, tagline at
                    // 50. Each is 15 points below the previous one, under the 10-point-high logo
                    // band.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 80.0 + y, 290.0, 18.0);
                    // With only a brush and no XPen, DrawRectangle fills without a border. This is
                    // how these text rects differ from the outlined boxes further down, which pass
                    // a pen as well.
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    // tf is shared by every text block and keeps its last Alignment. Each block
                    // sets alignment itself so that reordering blocks does not change how text is
                    // aligned.
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // XTextFormatter lays the text out inside the rect, wrapping at its width, and
                    // accepts only XStringFormats.TopLeft as the format argument. Horizontal
                    // placement therefore comes from tf.Alignment, never from the format passed
                    // here.
                    tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Street address
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The street line's 18-point rect runs from 65 to 83, so it overlaps the Tel
                    // rect starting at 80 by three points. Both rects are transparent, so the
                    // overlap hides nothing and only the text heights decide whether the lines
                    // touch.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 65.0 + y, 290.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(@"100 Example Parkway", xFont_A10, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // A ZalviRia Company
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The logo ends at 10 + 38.0 = 48 points, so this first text line at 50 starts
                    // two points below it. A taller size in the DrawImage call would run into this
                    // line.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 50.0 + y, 290.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(@"A ZalviRia Company", xFont_A10, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // QUOTE/PRELIM QTE
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // HasUnlockedItems on the order parameter is read twice on this page: here for
                    // the title, and near the bottom to add the disclaimer lines after the notes.
                    string quoteTypeText = @"QUOTE";
                    // The wider "PRELIMINARY QUOTE" title starts at 406 instead of 536. This moves
                    // it left so the longer text fits before the right edge of the page.
                    if (order.HasUnlockedItems)
                    {
                        quoteTypeText = @"PRELIMINARY QUOTE";
                        // Width 300 takes the rect out to 706, beyond the 612 page edge.
                        // Left-aligned text only uses its own width, so the title stays on the
                        // page as long as it is narrower than 612 − 406 = 206 points.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(406.0 + x, 10.0 + y, 300.0, 26.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        // Both branches draw with the same font, brush and alignment and differ
                        // only in the rect's left edge and width, so a style change has to be made
                        // in both.
                        tf.DrawString(quoteTypeText, xFont_A18B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    else
                    {
                        // At 536 the plain title has 612 − 536 = 76 points before the page edge.
                        // The rect's 170 width, like the one above, runs past the page and does
                        // not limit the text.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(536.0 + x, 10.0 + y, 170.0, 26.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(quoteTypeText, xFont_A18B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                }

                // Quote Date/Quote No./Project Number boxes
                {
                    // These boxes use alpha 255, which gives an opaque white fill. They must be
                    // drawn before the labels and values inside them, or they would paint over
                    // that text.
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The boxes at 380 and 489 are 110 wide, so they overlap by one point and
                    // share a border. The rows at 40 (height 30) and 69 overlap the same way.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(380.0 + x, 40.0 + y, 110.0, 30.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // This box spans 489 to 599, leaving 13 points to the page edge; the Bill To,
                    // Ship To and totals boxes end at 600, one point further right.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(489.0 + x, 40.0 + y, 110.0, 30.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The second row is 25 high and ends at 94, six points above the project name
                    // line at 100.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(380.0 + x, 69.0 + y, 110.0, 25.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // Each box fills with opaque white before stroking, so a later box paints over
                    // any part of an earlier border that lies inside it and then draws its own.
                    // The order of these four boxes therefore decides which strokes remain at the
                    // shared edges.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(489.0 + x, 69.0 + y, 110.0, 25.0));
                }

                // Quote Date/Quote No.
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The label rect at 387 is inset 7 points from the box edge at 380. The date
                    // value below uses the same 387, so label and value share a left edge.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(387.0 + x, 43.0 + y, 90.0, 16.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // Labels throughout the header, address and totals use the bold xFont_A10B,
                    // while the values under them use xFont_C9.
                    tf.DrawString("Quote Date", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The label rect (43 to 59) and this value rect (55 to 70) overlap by four
                    // points. Both are transparent, so the gap between the two lines depends on
                    // the fonts' line heights, not on these rects.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(387.0 + x, 55.0 + y, 90.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // QuoteDate is printed as the order holds it, without formatting here.
                    // ShowDates is not consulted anywhere on this page.
                    tf.DrawString(order.QuoteDate, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // Quote No. uses a left edge of 500, 11 points inside its box at 489, so the
                    // right column's inset is larger than the left column's 7.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(500.0 + x, 43.0 + y, 90.0, 16.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Quote No.", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The value rect is 95 wide, five more than its label, and ends at 595, still
                    // inside the box edge at 599.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(500.0 + x, 55.0 + y, 95.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // QuoteNumber is printed as the order holds it. A value wider than 95 points
                    // wraps, and the 15-point rect leaves room for only the first line.
                    tf.DrawString(order.QuoteNumber, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                // Project Number
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // Project Number sits in the second row (69 to 94). At 95 wide its label rect
                    // ends at 482, eight points inside the box edge at 490.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(387.0 + x, 76.0 + y, 95.0, 16.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Project Number", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The value is placed at 78, two points below its label at 76. The first-row
                    // values sit 12 points below their labels instead (43 and 55).
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(500.0 + x, 78.0 + y, 95.0, 16.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The 16-point rect starting at 78 ends at 94, flush with the bottom edge of
                    // the second-row boxes.
                    tf.DrawString(order.ProjectNumber, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Name
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The project name at y 100 with height 23 reaches into the Bill To box, which
                    // starts at 120. That box is opaque and drawn next, so a name tall enough to
                    // wrap is covered by it.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 100.0 + y, 350.0, 23.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // Only the project name uses xFont_A14B. Its 350-point rect ends at 360,
                    // twenty points short of the quote boxes at 380, so a long name wraps instead
                    // of running under them.
                    tf.DrawString(order.ProjectName, xFont_A14B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // BILL TO
                {
                    // The opaque Bill To and Ship To boxes are drawn before their text lines, for
                    // the same reason as the quote boxes above.
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The box spans 120 to 195. The heading and three rows inside it start at 125,
                    // 145, 160 and 175, and the last one ends at 190, five points above the bottom
                    // edge.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(10.0 + x, 120.0 + y, 290.0, 75.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The Bill To heading reads "Customer". The rows under it come from
                    // order.Distributor, while the Ship To block reads order.ShippingData.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, 125.0 + y, 280.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Customer", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, 145.0 + y, 280.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // CompanyName gets an 18-point row while Address1 and the city line get 15.
                    // The rows at 145, 160 and 175 are 15 apart, so this rect overlaps the next
                    // one by three points without hiding it.
                    tf.DrawString(order.Distributor.CompanyName, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, 160.0 + y, 280.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // Only Address1 is drawn for the distributor. A line wider than 280 points
                    // wraps, and XTextFormatter leaves out lines that no longer fit the 15-point
                    // height.
                    tf.DrawString(order.Distributor.Address1, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, 175.0 + y, 280.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // Example: "Springfield, IL 62701". When City equals string.Empty the comma is
                    // dropped, giving "IL 62701". A null City does not match string.Empty, so it
                    // keeps the leading ", ".
                    string cityStateZip = $"{order.Distributor.City}, {order.Distributor.State} {order.Distributor.PostalCode}";
                    // The test is an exact match, so a City of one space keeps the comma and
                    // prints " , IL 62701". State and PostalCode are inserted as they are: with
                    // City Springfield and an empty State the line reads "Springfield,  62701",
                    // with two spaces.
                    if (order.Distributor.City == string.Empty) cityStateZip = $"{order.Distributor.State} {order.Distributor.PostalCode}";
                    tf.DrawString(cityStateZip, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // SHIP TO
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The Ship To box starts at 310, ten points right of the Bill To edge at 300,
                    // and has the same 290 × 75 size, so the two address blocks mirror each other.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(310.0 + x, 120.0 + y, 290.0, 75.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(315.0 + x, 125.0 + y, 280.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // Text positions in this block are the Bill To positions shifted right by 300
                    // (15 becomes 315), which keeps the heading and rows aligned across the two
                    // boxes.
                    tf.DrawString("Ship To", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(315.0 + x, 145.0 + y, 280.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The ship-to name row is 15 high, three less than the matching CompanyName
                    // row on the left. Both start at 145, so the first lines still align.
                    tf.DrawString(order.ShippingData.ShipName, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(315.0 + x, 160.0 + y, 280.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString(order.ShippingData.ShipAddress1, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(315.0 + x, 175.0 + y, 280.0, 15.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The same city/state/postal rule as Bill To, applied to the ship-to fields.
                    string cityStateZip = $"{order.ShippingData.ShipCity}, {order.ShippingData.ShipState} {order.ShippingData.ShipPostalCode}";
                    if (order.ShippingData.ShipCity == string.Empty) cityStateZip = $"{order.ShippingData.ShipState} {order.ShippingData.ShipPostalCode}";
                    tf.DrawString(cityStateZip, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Contact
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The "Contact Name" label box is only 50 wide and the value starts at 60. A
                    // longer label wraps inside the formatter rather than running into the value.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 200.0 + y, 50.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Contact Name", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The value starts one point lower than its label (201 against 200) and ends
                    // at 290, twenty points before the Terms label at 310.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(60.0 + x, 201.0 + y, 230.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // ContactName comes from the order parameter, like every header value on this
                    // page.
                    tf.DrawString(order.ContactName, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                // Terms
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(310.0 + x, 200.0 + y, 90.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Terms", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The Terms value starts at 350, inside the 90-wide label box that begins at
                    // 310. It relies on the short "Terms" label ending before 350.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(350.0 + x, 201.0 + y, 190.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The Terms value ends at 350 + 190 = 540. Longer terms wrap, and the 14-point
                    // rect leaves room for a single line.
                    tf.DrawString(order.Terms, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Model#/Description/Qty/List Price/Disc%/Disc Price/Ext
                double headerY = 214.0;
                {
                    {
                        // headerY 214 puts the column titles in the band from 214 to 229. That is
                        // just under the Contact and Terms row that starts at 200 and two points
                        // above the item box top at 231.
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // The column header x positions and widths line up with the item cells
                        // drawn in the loops below. Moving a header column means moving the
                        // matching cell in both loops.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, headerY + y, 85.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString("Model#", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // The title rect is 175 wide while the description cells below are 190
                        // wide. Both start at 105 and are left-aligned, so the text starts line up
                        // regardless.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(105.0 + x, headerY + y, 175.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString("Product Description", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // The Qty title and the Qty cells both use 300 with width 25 and centre
                        // alignment, so titles and quantities share the centre at 312.5.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(300.0 + x, headerY + y, 25.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                        tf.DrawString("Qty", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // Right-aligned, this title ends at 395, while the List Price cells below
                        // (330, width 70) end at 400. The amounts' right edge therefore lies 5
                        // points right of the title's.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(325.0 + x, headerY + y, 70.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        tf.DrawString("List Price", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // The 40-wide title at 400 and the 30-wide cells at 405 both have their
                        // centre at 420, so centred text lines up despite the different widths.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(400.0 + x, headerY + y, 40.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                        tf.DrawString("Disc. %", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // This title ends at 535, while the per-unit price cells (445, width 70)
                        // end at 515. With right alignment, the two right edges are 20 points
                        // apart.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(465.0 + x, headerY + y, 70.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        tf.DrawString("Disc. Price Ea.", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // The 50-wide title at 543 and the 70-wide cells at 523 both end at 593,
                        // so the right-aligned extended prices line up under this title.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(543.0 + x, headerY + y, 50.0, 15.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        tf.DrawString("Ext. Price", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Box
                    {
                        // The item box spans y 231 to 591. It is opaque and drawn before any item
                        // rows, so rows starting at lineY 237 appear on top of it. The box must
                        // stay ahead of both loops.
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                        // The box runs from x 10 to 600. The 16-point item cells start 5 points
                        // inside it at x 15.
                        gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(10.0 + x, 231.0 + y, 590.0, 360.0));
                    }
                }

                // Memo
                double totalsY = 601.0;
                // Box
                {
                    // totalsY 601 starts the memo and totals boxes ten points below the item box
                    // bottom at 591. Both boxes are 65 high and end at 666, five points above the
                    // first note row at 671.
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The memo box spans 10 to 290, and the totals box starts at 300, leaving a
                    // 10-point gap between them.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(10.0 + x, totalsY + y, 280.0, 65.0));
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The Memo label sits at totalsY + 7 = 608, the same row offset the first
                    // totals line uses.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, totalsY + 7.0 + y, 60.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Memo", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The memo text area is fixed at y 623, which equals totalsY + 22. It does not
                    // follow totalsY if that value changes.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, 623.0 + y, 270.0, 35.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The memo wraps within 270 points. The 35-point rect holds only a few lines
                    // of xFont_C9, and XTextFormatter does not draw lines that would pass its
                    // bottom edge.
                    tf.DrawString(order.Memo, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Retail Subtotal/Freight Est/Retail Total/Disc SubTotal/Dist Total
                // Box
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XPen fg = new PdfSharp.Drawing.XPen(foreColor, 1.25);
                    // The totals box spans 300 to 600 and holds two label and value columns:
                    // labels at 305 and 455, values right-aligned in rects ending at 450 and 595.
                    gfx.DrawRectangle(fg, new PdfSharp.Drawing.XSolidBrush(backColor), new PdfSharp.Drawing.XRect(300.0 + x, totalsY + y, 300.0, 65.0));
                }
                // Titles
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // Rows sit at totalsY + 7, + 25 and + 44, which is 608, 626 and 645 with
                    // totalsY at 601.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(305.0 + x, totalsY + 7.0 + y, 75.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Retail Subtotal", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(305.0 + x, totalsY + 25.0 + y, 75.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Shipping Est.", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(305.0 + x, totalsY + 44.0 + y, 75.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Retail Total", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The right column only has rows at + 7 and + 44. Shipping appears once, on
                    // the left, and is added into both the retail and the discounted totals.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(455.0 + x, totalsY + 7.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Disc. Subtotal", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(455.0 + x, totalsY + 44.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    tf.DrawString("Disc. Total", xFont_A10B, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                // Currency
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(380.0 + x, totalsY + 7.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // The subtotal uses the order's own text property, while the Retail Total
                    // below is formatted here from the numeric RetailSubtotal, so the two amounts
                    // come from different code.
                    tf.DrawString(order.RetailSubtotalText, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(380.0 + x, totalsY + 25.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // A zero or negative estimate shows "---" instead of an amount. The totals
                    // below still add ShippingEstimate as it is.
                    string shippingText = (order.ShippingEstimate > 0.0) ? order.ShippingEstimateText : "---";
                    tf.DrawString(shippingText, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(380.0 + x, totalsY + 44.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // Retail total = retail subtotal + shipping. For example, 1,250.00 + 85.00
                    // prints as 1,335.00.
                    string totalText = StringHelper.Numbers.ConvertToCurrencyText((order.RetailSubtotal + order.ShippingEstimate));
                    tf.DrawString(totalText, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(525.0 + x, totalsY + 7.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // As in the retail column, the subtotal is the order's text, and the total
                    // below is computed from the numeric DiscountedSubtotal.
                    tf.DrawString(order.DiscountedSubtotalText, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(525.0 + x, totalsY + 44.0 + y, 70.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                    // Discounted total = discounted subtotal + the same shipping estimate. For
                    // example, 1,000.00 + 85.00 prints as 1,085.00.
                    string totalText = StringHelper.Numbers.ConvertToCurrencyText((order.DiscountedSubtotal + order.ShippingEstimate));
                    tf.DrawString(totalText, xFont_C9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Print Details
                double lineY = 237.0;

                // Items are taken from _CurrentOrder, not from the order parameter. The totals and
                // header fields above use the parameter.
                IOrderedEnumerable<Data_Structures.OrderDetail> pricedItems = _CurrentOrder.OrderDetails.Values
                    .Where(od => od.FactorPrice)
                    .OrderBy(od => od.SortOrder)
                    .OrderBy(od => od.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);
                // Items whose FactorPrice is false are kept apart. They are printed only when the
                // whole quote fits on this page; see the condition below.
                IOrderedEnumerable<Data_Structures.OrderDetail> optionalItems = _CurrentOrder.OrderDetails.Values
                    .Where(od => !od.FactorPrice)
                    .OrderBy(od => od.SortOrder);
                // At most MaxLinesPerFirstPage priced items are printed here. firstPageItems is a
                // deferred query, so it is re-evaluated on each use below.
                IEnumerable<Data_Structures.OrderDetail> firstPageItems = pricedItems.Take(MaxLinesPerFirstPage);

                // Set inside both row loops whenever a printed row has NonPDItem true. It is read
                // only by the KCD warning condition further down.
                bool hasNonPDItems = false;
                // Stays false for orders whose Loaded is true, so those orders get no ** prefix,
                // no recolouring and no warning, whatever their NonPDItem values.
                bool printKCDWatermark = false;
                // The blue "**" marking only applies to orders that are not Loaded. It is switched
                // on when at least one first-page priced item has NonPDItem false.
                if (!order.Loaded)
                {
                    // This flag must be settled before any row is drawn, because every cell below
                    // reads it. Optional items do not affect it.
                    foreach (Data_Structures.OrderDetail item in firstPageItems)
                    {
                        // Example: first-page items with NonPDItem true, true, false turn the flag
                        // on because of the third item, and the first two rows are then drawn with
                        // ** in xTbNonKCD_ForegroundColor. If all three are true, the flag stays
                        // off and no row is marked.
                        if (!item.NonPDItem) printKCDWatermark = true;
                    }
                }

                // This enumerates firstPageItems again, re-running the filter and both sorts. Rows
                // start at lineY 237 and step by LineItemVSpacing, so row n (counting from 1)
                // starts at 237 + (n − 1) × LineItemVSpacing.
                foreach (Data_Structures.OrderDetail item in firstPageItems)
                {
                    // In this loop every item has FactorPrice true, so isMain stays true. The grey
                    // italic branch only takes effect for the optional items.
                    bool isMain = true;
                    if (!item.FactorPrice) isMain = false;
                    // Every printed NonPDItem row sets this, whether or not it is recoloured, so
                    // the warning also needs printKCDWatermark.
                    if (item.NonPDItem) hasNonPDItems = true;

                    // Model#
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        // lineColor is an opaque mid grey (154, 154, 154), applied only when
                        // isMain is false.
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        // Cells are 16 high and start 5 points right of the Model# title at 10.
                        // The cell ends at 95, ten points before the description column at 105.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, lineY + y, 80.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        // Colour precedence: grey for non-main items, then the non-KCD colour for
                        // NonPDItem rows when marking is on. The later assignment wins.
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        // The "**" prefix ties these rows to the "** Blue line items" warning
                        // printed near the bottom of the page.
                        string prodNum = (printKCDWatermark && item.NonPDItem) ? $"**{item.ProductNum}" : item.ProductNum;
                        // The font depends only on isMain: xFont_C8 for priced rows and xFont_C8i
                        // for optional rows, even when a NonPDItem colour overrides the grey.
                        tf.DrawString(prodNum, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Product Description
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(105.0 + x, lineY + y, 190.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        // Interpolating ProductDesc turns a null description into an empty string
                        // rather than passing null to DrawString.
                        string prodDesc = $"{item.ProductDesc}";
                        // In this loop FactorPrice is always true, so the [Optional] prefix only
                        // takes effect in the optional loop below.
                        if (!item.FactorPrice)
                        {
                            prodDesc = $"[Optional] {item.ProductDesc}";
                        }
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        tf.DrawString(prodDesc, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Qty
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(300.0 + x, lineY + y, 25.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        // Qty is drawn through its own ToString with no padding or extra
                        // formatting. The Ext. Price column uses the same Qty value as its
                        // multiplier.
                        tf.DrawString(item.Qty.ToString(), isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // List Price
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(330.0 + x, lineY + y, 70.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        // The list price includes PriceOverride. For example, unit 100.00 +
                        // override 20.00 shows 120.00.
                        string posFix = StringHelper.Numbers.ConvertToCurrencyText(item.UnitPrice + item.PriceOverride);
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Disc %
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(405.0 + x, lineY + y, 30.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        // DiscountPercent is printed as stored text. The price columns compute
                        // from the numeric Discount instead, so the two can differ if they
                        // disagree.
                        tf.DrawString(item.DiscountPercent, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Disc Price Ea.
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        // The cell runs from 445 to 515, so its right-aligned amount ends 8 points
                        // left of the Ext. Price cell that starts at 523.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(445.0 + x, lineY + y, 70.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        // Discount is a percentage. For example, (100 + 20) × (100 − 15) / 100 =
                        // 102.00 each.
                        double discPriceEa = (((item.UnitPrice + item.PriceOverride) * (100.0 - item.Discount)) / 100.0);
                        string posFix = StringHelper.Numbers.ConvertToCurrencyText(discPriceEa);
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    // Ext Price
                    {
                        // draw background color
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                        PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(523.0 + x, lineY + y, 70.0, 16.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                        // This repeats the per-unit computation from the previous column, then
                        // multiplies by Qty. For example, 102.00 × 3 = 306.00.
                        double discPriceEa = (((item.UnitPrice + item.PriceOverride) * (100.0 - item.Discount)) / 100.0);
                        // The unrounded per-unit value is multiplied by Qty, so the extended price
                        // is not computed from the per-unit text printed in the previous column.
                        string posFix = StringHelper.Numbers.ConvertToCurrencyText(discPriceEa * item.Qty);
                        if (!isMain) foreColor = lineColor;
                        if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                        tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }

                    // The loop does not check lineY against the item box bottom at 591. Capacity
                    // comes only from MaxLinesPerFirstPage combined with LineItemVSpacing.
                    lineY += LineItemVSpacing;
                }

                // Optional items print only on a single-page quote with room for all of them. For
                // example, with a maximum of 20, 12 priced + 5 optional = 17 prints them all; 12 +
                // 9 = 21 prints none. A full page of 20 priced items also prints none.
                if (TotalPages == 1 && firstPageItems.Count() < MaxLinesPerFirstPage && !((firstPageItems.Count() + optionalItems.Count()) > MaxLinesPerFirstPage))
                {
                    // Rows continue from the lineY left by the priced loop, so optional items
                    // follow directly after the priced ones.
                    foreach (Data_Structures.OrderDetail item in optionalItems)
                    {
                        bool isMain = true;
                        // Every optional item has FactorPrice false, so isMain is false for all of
                        // them. They take lineColor and the italic xFont_C8i, and only the
                        // NonPDItem colour can replace the grey.
                        if (!item.FactorPrice) isMain = false;
                        // Optional NonPDItem rows can turn on hasNonPDItems. printKCDWatermark was
                        // settled from priced rows only, so these rows cannot turn on the marking
                        // themselves.
                        if (item.NonPDItem) hasNonPDItems = true;

                        // Model#
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(15.0 + x, lineY + y, 80.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            // With the marking on, optional NonPDItem rows get the ** prefix and
                            // xTbNonKCD_ForegroundColor too, while keeping the italic font.
                            string prodNum = (printKCDWatermark && item.NonPDItem) ? $"**{item.ProductNum}" : item.ProductNum;
                            // The same cell layout as the priced loop. Changing one loop's columns
                            // without the other makes the rows misalign.
                            tf.DrawString(prodNum, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // Product Description
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(105.0 + x, lineY + y, 190.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            string prodDesc = $"{item.ProductDesc}";
                            if (!item.FactorPrice)
                            {
                                // Every item in this loop has FactorPrice false, so all of them
                                // get the "[Optional]" prefix along with grey italic text.
                                prodDesc = $"[Optional] {item.ProductDesc}";
                            }
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(prodDesc, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // Qty
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(300.0 + x, lineY + y, 25.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(item.Qty.ToString(), isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // List Price
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(330.0 + x, lineY + y, 70.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                            // Optional rows show the same computed list price as priced rows:
                            // UnitPrice plus PriceOverride.
                            string posFix = StringHelper.Numbers.ConvertToCurrencyText(item.UnitPrice + item.PriceOverride);
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // Disc %
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(405.0 + x, lineY + y, 30.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(item.DiscountPercent, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // Disc Price Ea.
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(445.0 + x, lineY + y, 70.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                            // Per-unit and extended prices for optional rows use the same formula
                            // as the priced loop. They are printed, but this method does not add
                            // them to any total.
                            double discPriceEa = (((item.UnitPrice + item.PriceOverride) * (100.0 - item.Discount)) / 100.0);
                            string posFix = StringHelper.Numbers.ConvertToCurrencyText(discPriceEa);
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }
                        // Ext Price
                        {
                            // draw background color
                            PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                            PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                            PdfSharp.Drawing.XColor lineColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 154, G = 154, B = 154 };
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(523.0 + x, lineY + y, 70.0, 16.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;
                            double discPriceEa = (((item.UnitPrice + item.PriceOverride) * (100.0 - item.Discount)) / 100.0);
                            string posFix = StringHelper.Numbers.ConvertToCurrencyText(discPriceEa * item.Qty);
                            if (!isMain) foreColor = lineColor;
                            if (printKCDWatermark && item.NonPDItem) foreColor = xTbNonKCD_ForegroundColor;
                            tf.DrawString(posFix, isMain ? xFont_C8 : xFont_C8i, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                        }

                        lineY += LineItemVSpacing;

                    }

                }

                // Remarks
                {
                    // The note query is retried once if it returns null. If it is still null,
                    // the notes are skipped.
                    var noteList = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                    // Only a null result triggers the retry. An empty list is accepted at once
                    // and, by the check below, prints nothing.
                    if (noteList == null)
                    {
                        // The second query runs after ThreadDelay returns, on the same thread that
                        // is drawing the page, so the drawing waits for it.
                        Utilities.Utilities.ThreadDelay();
                        // Called with the same arguments. If this also returns null, the notes
                        // block is skipped and drawing goes on with the warning and footer.
                        noteList = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                    }
                    // An empty note list skips both the notes and the preliminary-quote
                    // disclaimer, even when the order has unlocked items.
                    if (noteList != null && noteList.Count > 0)
                    {
                        // These two colours are declared once and reused by every note row and
                        // every disclaimer row below.
                        PdfSharp.Drawing.XColor backColor23 = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor23 = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };

                        // noteX is an int; it converts to double when it is added to x in each
                        // rect.
                        int noteX = 10;
                        // Each note takes one 8-point row starting at 671. For example, 5 notes
                        // fill 671 to 711, and the disclaimer then starts at 715.
                        int noteY = 671;
                        // Notes are ordered by the SortOrder of each entry's Value. OrderBy is
                        // stable, so notes with equal SortOrder keep the order in which noteList
                        // enumerates them.
                        foreach (var note in noteList.OrderBy(entry => entry.Value.SortOrder))
                        {
                            // Each note rect is 590 wide and 8 high for the 7-point xFont_A7. A
                            // note long enough to wrap needs a second line that the 8-point rect
                            // does not hold.
                            PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(noteX + x, noteY + y, 590.0, 8.0);
                            gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor23), rect);
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            // Empty notes get no "* " bullet but still take a row, so they act as
                            // blank spacer lines.
                            tf.DrawString($"{(note.Value.Note != string.Empty ? "* " : "")}{note.Value.Note}\n", xFont_A7, new PdfSharp.Drawing.XSolidBrush(foreColor23), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                            noteY += 8;
                        }

                        // Uses the same HasUnlockedItems flag as the title, so the disclaimer goes
                        // with pages titled PRELIMINARY QUOTE, provided there is at least one
                        // note.
                        if (order.HasUnlockedItems)
                        {
                            // A 4-point gap separates the disclaimer from the notes. Its four
                            // fixed lines are pre-split to fit the 590-point row width in the
                            // 7-point font.
                            noteY += 4;
                            // With n notes, the disclaimer's last line ends at 671 + 8n + 4 + 32.
                            // For 6 notes that is 755, above the IMPORTANT line at 759; for 7
                            // notes it reaches 763 and overlaps that line.
                            List<string> businessCriticalMessages = new List<string>{
                            $"This Preliminary Quote contains unlocked Structure DesignTabs which have not been audited by the Quavivan Design Department. Quavivan assumes no responsibility for any changes",
                            $"that may need to be made to the designs quoted in order for them to be compliant with all applicable safety standards. This Preliminary Quote is being provided in order to",
                            $"assist you in estimating your costs and will need to be converted to a Quote prior to selling. The freight charge is also an estimate and subject to change due to freight cost",
                            $"fluctuations or required design changes."
                            };
                            foreach (string bcm in businessCriticalMessages)
                            {
                                // The disclaimer rows reuse noteX, continue the same noteY and use
                                // the same 590 × 8 rects as the notes.
                                PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(noteX + x, noteY + y, 590.0, 8.0);
                                gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor23), rect);
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                                // $"{bcm}" yields the same text as bcm. These lines are drawn
                                // exactly as listed, with no "* " bullet, unlike the notes.
                                tf.DrawString($"{bcm}", xFont_A7, new PdfSharp.Drawing.XSolidBrush(foreColor23), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                                noteY += 8;
                            }
                        }

                    }
                }

                // KCD warning
                if (printKCDWatermark && hasNonPDItems)
                {
                    // Both flags are needed. printKCDWatermark means some first-page priced row
                    // has NonPDItem false, and hasNonPDItems means some printed row has it true,
                    // so the warning appears only when recoloured ** rows are on the page.
                    string kcdMessage1 = "** Blue line items will not be present";
                    string kcdMessage2 = "in the audited KCD.";
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        // This blue (0, 90, 255) is set here directly and is a separate value from
                        // the xTbNonKCD_ForegroundColor used for the rows.
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 90, B = 255 };
                        // A new 9-point regular Arial font is created in each of the two blocks
                        // rather than taken from the xFont_ fields used elsewhere.
                        PdfSharp.Drawing.XFont kcdWarningFont = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
                        // The warning sits at a fixed position (695 and 705) on the right side.
                        // Enough notes, plus the disclaimer, reach these y values and overlap it.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(450.0 + x, 695.0 + y, 150.0, 10.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(kcdMessage1, kcdWarningFont, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                    {
                        PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                        PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 90, B = 255 };
                        PdfSharp.Drawing.XFont kcdWarningFont = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
                        // The second line is indented 10 points further than the first (460
                        // against 450). At 150 wide it ends at 610, just inside the 612 page edge.
                        PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(460.0 + x, 705.0 + y, 150.0, 10.0);
                        gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                        tf.DrawString(kcdMessage2, kcdWarningFont, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                    }
                }

                // Important
                {
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 0.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    // The 600-wide rect runs 10 points past the 600 right edge of the boxes above.
                    // This gives the long line room before the formatter wraps it.
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 759.0 + y, 600.0, 14.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                    // The notice uses xFont_A9 in a 14-point rect from 759 to 773, which ends
                    // exactly where the page-number band begins.
                    tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

                // Page n of m
                {
                    // This method only ever draws the first page, so the page number is always 1.
                    // TotalPages comes from the caller.
                    string pageText = @"1";
                    // Unlike the other text rects, this one is filled opaque white. Anything drawn
                    // earlier in the band from 773 to 791 across x 10 to 600 is painted over
                    // before the page number is written.
                    PdfSharp.Drawing.XColor backColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 255, G = 255, B = 255 };
                    PdfSharp.Drawing.XColor foreColor = new PdfSharp.Drawing.XColor() { A = 255.0, R = 0, G = 0, B = 0 };
                    PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect(10.0 + x, 773.0 + y, 590.0, 18.0);
                    gfx.DrawRectangle(new PdfSharp.Drawing.XSolidBrush(backColor), rect);
                    tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                    // With TotalPages 3 this prints "Page 1 of 3", centred in the 590-point band.
                    // TotalPages is printed as passed, so 0 gives "Page 1 of 0".
                    tf.DrawString($@"Page {pageText} of {TotalPages}", xFont_A10, new PdfSharp.Drawing.XSolidBrush(foreColor), rect, PdfSharp.Drawing.XStringFormats.TopLeft);
                }

            }
            catch (Exception ex)
            {
                // Only the message goes to the console; the stack trace is kept by the rethrow
                // below.
                Console.WriteLine(ex.Message);
                // Removing the page leaves the document without the page this call added, so a
                // caller that catches the exception does not find a half-drawn page in it.
                document.Pages.Remove(page);
                // throw; without an argument rethrows the same exception object with its original
                // stack trace.
                throw;
            }
            // The returned page is the one already added to the document, so the caller gets it
            // for further use without adding it again.
            return page;

        }
    }
}
