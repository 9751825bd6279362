/*
 * Draws the first page of a price quote into a PdfSharp document: it adds a Letter page, places a
 * logo image (fetched over SFTP when no local copy is found), draws fixed frames and labels, and
 * fills in header, address, memo, total and quote-note text. It lists line items in a priced
 * table. Header and totals are read from the order argument, but line items are read from
 * CurrentOrder. Factor-priced items come first and are capped at MaxLinesPerFirstPage. Items
 * without a factor price are added only on a one-page quote where every item fits. All drawing
 * goes through one XGraphics and one XTextFormatter, whose Alignment carries from one text call to
 * the next, so every text block sets it first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for QuotesWindow.xaml
    /// </summary>
    public partial class QuotesWindow : Window
    {
        /// <summary>
        /// Adds one US Letter page (612 x 792 points) to the document and draws the whole first
        /// page of the quote on it. If drawing throws part way, the page is removed from the
        /// document and the exception is passed on to the caller. ShowDates is not read here.
        /// </summary>
        PdfPage CreatePriceQuote_FirstPage(PdfDocument document, Order order, Boolean ShowDates, int TotalPages)
        {
            // AddPage appends the page to the document at once, before anything is drawn. That is
            // why the catch block below has to take it out again; otherwise a failed call would
            // leave a blank or half-drawn page in the caller's document.
            PdfPage page = document.AddPage();
            try {
                double DocMargin = 72.0;
                // Width and Height are set before XGraphics.FromPdfPage is called, so drawing
                // starts on a page that is already Letter size. Every coordinate below is in
                // points, with the origin at the top-left corner and y growing downward.
                page.Width = 612;
                page.Height = 792;

                // This single XGraphics draws every rectangle, the logo and, through the formatter
                // on the next line, every piece of text on the page. Anything drawn later paints
                // over anything drawn earlier in the same area.
                XGraphics gfx = XGraphics.FromPdfPage(page);
                // The formatter wraps text inside the rectangle it is given. Its Alignment
                // property is kept between calls, so each text block below sets Alignment just
                // before DrawString; removing one of those assignments would make that block
                // inherit the previous block's alignment.
                XTextFormatter tf = new XTextFormatter(gfx);
                // Every X and Y below adds CenterLineX or CenterLineY. Both are zero, so the
                // numbers written in the code are absolute page positions; changing either value
                // shifts the whole layout, line-item rows included, by that amount.
                double CenterLineX = 0;
                double CenterLineY = 0;

                // A UserClass other than "QUAVIVAN" (compared after ToUpper) gets
                // LogoFilename_Reps. Only that exact class gets LogoFilename_Quavivan.
                string ImageFilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan);
                // Only when UserType, uppercased, is not "REP" does the code look in
                // _MainWindow.SupportPath. That copy replaces the LocalApplicationData path only
                // if the file is there. SupportPath is joined directly to "IMAGES\", so it must
                // end with a path separator: a SupportPath of C:\Data\SUPPORT\ gives
                // C:\Data\SUPPORT\IMAGES\ followed by the logo name.
                if (PDU.Instance.UserType.ToUpper() != "REP") {
                    if (File.Exists(_MainWindow.SupportPath + @"IMAGES\" + (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan)))
                        ImageFilename = _MainWindow.SupportPath + @"IMAGES\" + (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan);
                }

                // This is the same folder used to build the default ImageFilename. A file
                // downloaded into it therefore lands exactly at the path that ImageFilename
                // already holds whenever the download branch runs.
                string LocalImageFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                // This branch can only run with ImageFilename pointing into LocalApplicationData,
                // because the SupportPath copy is chosen only when it exists. The download below
                // writes the same file name into that folder, so the second File.Exists check can
                // find it.
                if (!File.Exists(ImageFilename)) {
                    // Dispatcher.Invoke runs the delegate on the window's dispatcher thread and
                    // does not return until the delegate has finished. The download is therefore
                    // complete, or has failed, before the File.Exists check below. Background
                    // priority lets dispatcher work of higher priority that is already queued run
                    // first.
                    this.Dispatcher.Invoke(() => {
                        var sftpUsername = (_MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username);
                        var sftpPassword = (_MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password);
                        // Only the host goes through Utilities.Security.Decrypt, with the Salt
                        // setting. The user name and password are passed exactly as stored in the
                        // settings. The port is fixed at 22.
                        var sftpHost = Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);
                        SFTPCredentials SFTPCreds = new SFTPCredentials {Host = sftpHost, Port = 22, UserName = sftpUsername, Password = sftpPassword};
                        // The remote file name is picked by the same UserClass test as
                        // ImageFilename. It is read from the remote directory "/" and saved into
                        // LocalImageFolder. The call reports its outcome as a bool, which is used
                        // only for the beep.
                        bool DownloadSuccessful = SFTPTransfer.SFTPDownloadFile(SFTPCreds, PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan, "/", LocalImageFolder);
                        // A successful download only gives an audible signal. A failed one is
                        // silent here; the page is then simply drawn without a logo.
                        if(DownloadSuccessful)
                            Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                        
                    }, DispatcherPriority.Background);
                }

                // If the logo is still missing after the download attempt, this block is skipped
                // and the page renders without it. No error is raised for a missing logo.
                if (File.Exists(ImageFilename)) {
                    XImage image = XImage.FromFile(ImageFilename);
                    // The logo is scaled into a box at (10, 10) about 160 by 38 points. Its bottom
                    // edge, near y 48, sits just above the first fixed text line at y 50.
                    gfx.DrawImage(image, 10 + CenterLineX, 10 + CenterLineY, 160.008223214495, 38.0019530134426);

                }

                // The frame boxes from here down to rectColor8 share one pattern: an opaque white
                // fill and a black 1.25-point border. Each block builds its own colour, brush and
                // pen although the values match. They are drawn before any text, so the white fill
                // never hides labels or values that sit inside them.
                XColor bgColor = new XColor();
                bgColor.A = 255f;
                bgColor.R = 255;
                bgColor.G = 255;
                bgColor.B = 255;
                XBrush xbColor = new XSolidBrush(bgColor);
                XColor boreColor = new XColor();
                boreColor.A = 255;
                boreColor.R = 0;
                boreColor.G = 0;
                boreColor.B = 0;
                XPen penBorder = new XPen(boreColor, 1.25);
                // The main table frame spans x 10 to 600 and y 255 to 615. The column headings at
                // y 238 sit just above it, and line-item rows begin at 261 inside it. Rows placed
                // below 615 fall outside the frame.
                XRect rectSummaryArea = new XRect(10 + CenterLineX, 255 + CenterLineY, (590), 360);
                gfx.DrawRectangle(penBorder, xbColor, rectSummaryArea);

                XColor bgColor1 = new XColor();
                bgColor1.A = 255f;
                bgColor1.R = 255;
                bgColor1.G = 255;
                bgColor1.B = 255;
                XBrush xbColor1 = new XSolidBrush(bgColor1);
                XColor boreColor1 = new XColor();
                boreColor1.A = 255;
                boreColor1.R = 0;
                boreColor1.G = 0;
                boreColor1.B = 0;
                XPen penBorder1 = new XPen(boreColor1, 1.25);
                // The memo frame spans x 10 to 290 and y 625 to 690. The "Memo" label at 632 and
                // the memo text at 648 both sit inside it.
                XRect rectColor1 = new XRect(10 + CenterLineX, 625 + CenterLineY, (280), 65);
                gfx.DrawRectangle(penBorder1, xbColor1, rectColor1);

                XColor bgColor2 = new XColor();
                bgColor2.A = 255f;
                bgColor2.R = 255;
                bgColor2.G = 255;
                bgColor2.B = 255;
                XBrush xbColor2 = new XSolidBrush(bgColor2);
                XColor boreColor2 = new XColor();
                boreColor2.A = 255;
                boreColor2.R = 0;
                boreColor2.G = 0;
                boreColor2.B = 0;
                XPen penBorder2 = new XPen(boreColor2, 1.25);
                // The totals frame spans x 300 to 600 and y 625 to 690. It holds three label rows
                // at x 305, with retail values at 380, discounted labels at 455 and discounted
                // values at 525.
                XRect rectColor2 = new XRect(300 + CenterLineX, 625 + CenterLineY, (300), 65);
                gfx.DrawRectangle(penBorder2, xbColor2, rectColor2);

                XColor bgColor3 = new XColor();
                bgColor3.A = 255f;
                bgColor3.R = 255;
                bgColor3.G = 255;
                bgColor3.B = 255;
                XBrush xbColor3 = new XSolidBrush(bgColor3);
                XColor boreColor3 = new XColor();
                boreColor3.A = 255;
                boreColor3.R = 0;
                boreColor3.G = 0;
                boreColor3.B = 0;
                XPen penBorder3 = new XPen(boreColor3, 1.25);
                // The four boxes at x 380 and 489 form a two-by-two header grid. The columns run
                // 380 to 490 and 489 to 599, and the rows run 40 to 80 and 79 to 109. The
                // one-point overlaps let neighbouring boxes share a border line instead of drawing
                // two lines side by side.
                XRect rectColor3 = new XRect(380 + CenterLineX, 40 + CenterLineY, (110), 40);
                gfx.DrawRectangle(penBorder3, xbColor3, rectColor3);

                XColor bgColor4 = new XColor();
                bgColor4.A = 255f;
                bgColor4.R = 255;
                bgColor4.G = 255;
                bgColor4.B = 255;
                XBrush xbColor4 = new XSolidBrush(bgColor4);
                XColor boreColor4 = new XColor();
                boreColor4.A = 255;
                boreColor4.R = 0;
                boreColor4.G = 0;
                boreColor4.B = 0;
                XPen penBorder4 = new XPen(boreColor4, 1.25);
                // The customer frame spans x 10 to 300 and y 135 to 210. The "Customer" label and
                // three distributor lines at y 160, 175 and 190 are drawn inside it.
                XRect rectColor4 = new XRect(10 + CenterLineX, 135 + CenterLineY, (290), 75);
                gfx.DrawRectangle(penBorder4, xbColor4, rectColor4);

                XColor bgColor5 = new XColor();
                bgColor5.A = 255f;
                bgColor5.R = 255;
                bgColor5.G = 255;
                bgColor5.B = 255;
                XBrush xbColor5 = new XSolidBrush(bgColor5);
                XColor boreColor5 = new XColor();
                boreColor5.A = 255;
                boreColor5.R = 0;
                boreColor5.G = 0;
                boreColor5.B = 0;
                XPen penBorder5 = new XPen(boreColor5, 1.25);
                // The ship-to frame mirrors the customer frame, shifted 300 points to the right.
                // It spans x 310 to 600 and holds the "Ship To" label and three shipping lines.
                XRect rectColor5 = new XRect(310 + CenterLineX, 135 + CenterLineY, (290), 75);
                gfx.DrawRectangle(penBorder5, xbColor5, rectColor5);

                XColor bgColor6 = new XColor();
                bgColor6.A = 255f;
                bgColor6.R = 255;
                bgColor6.G = 255;
                bgColor6.B = 255;
                XBrush xbColor6 = new XSolidBrush(bgColor6);
                XColor boreColor6 = new XColor();
                boreColor6.A = 255;
                boreColor6.R = 0;
                boreColor6.G = 0;
                boreColor6.B = 0;
                XPen penBorder6 = new XPen(boreColor6, 1.25);
                XRect rectColor6 = new XRect(489 + CenterLineX, 40 + CenterLineY, (110), 40);
                gfx.DrawRectangle(penBorder6, xbColor6, rectColor6);

                XColor bgColor7 = new XColor();
                bgColor7.A = 255f;
                bgColor7.R = 255;
                bgColor7.G = 255;
                bgColor7.B = 255;
                XBrush xbColor7 = new XSolidBrush(bgColor7);
                XColor boreColor7 = new XColor();
                boreColor7.A = 255;
                boreColor7.R = 0;
                boreColor7.G = 0;
                boreColor7.B = 0;
                XPen penBorder7 = new XPen(boreColor7, 1.25);
                XRect rectColor7 = new XRect(380 + CenterLineX, 79 + CenterLineY, (110), 30);
                gfx.DrawRectangle(penBorder7, xbColor7, rectColor7);

                XColor bgColor8 = new XColor();
                bgColor8.A = 255f;
                bgColor8.R = 255;
                bgColor8.G = 255;
                bgColor8.B = 255;
                XBrush xbColor8 = new XSolidBrush(bgColor8);
                XColor boreColor8 = new XColor();
                boreColor8.A = 255;
                boreColor8.R = 0;
                boreColor8.G = 0;
                boreColor8.B = 0;
                XPen penBorder8 = new XPen(boreColor8, 1.25);
                XRect rectColor8 = new XRect(489 + CenterLineX, 79 + CenterLineY, (110), 30);
                gfx.DrawRectangle(penBorder8, xbColor8, rectColor8);

                // Text blocks from here on use a fill with alpha 0, so DrawRectangle leaves no
                // visible mark. The rectangle matters only as the area the formatter wraps the
                // text within. The text itself is drawn with the separate black brush.
                XColor bgColor9 = new XColor();
                bgColor9.A = 00f;
                bgColor9.R = 255;
                bgColor9.G = 255;
                bgColor9.B = 255;
                XBrush xbColor9 = new XSolidBrush(bgColor9);
                XColor boreColor9 = new XColor();
                boreColor9.A = 255;
                boreColor9.R = 0;
                boreColor9.G = 0;
                boreColor9.B = 0;
                XRect rectColor9 = new XRect(15 + CenterLineX, 140 + CenterLineY, (280), 18);
                gfx.DrawRectangle(xbColor9, rectColor9);
                // Labels pass XStringFormats.TopLeft, while their horizontal placement comes from
                // tf.Alignment. The same holds for every DrawString call on the formatter in this
                // method.
                tf.Alignment = XParagraphAlignment.Left;
                // Every fixed label uses the xFont_A10B field. Values taken from the order use
                // xFont_C9, so labels and data differ in font throughout the page.
                tf.DrawString(@"Customer", xFont_A10B, new XSolidBrush(boreColor9), rectColor9, XStringFormats.TopLeft);

                XColor bgColor10 = new XColor();
                bgColor10.A = 00f;
                bgColor10.R = 255;
                bgColor10.G = 255;
                bgColor10.B = 255;
                XBrush xbColor10 = new XSolidBrush(bgColor10);
                XColor boreColor10 = new XColor();
                boreColor10.A = 255;
                boreColor10.R = 0;
                boreColor10.G = 0;
                boreColor10.B = 0;
                XRect rectColor10 = new XRect(315 + CenterLineX, 140 + CenterLineY, (280), 18);
                gfx.DrawRectangle(xbColor10, rectColor10);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Ship To", xFont_A10B, new XSolidBrush(boreColor10), rectColor10, XStringFormats.TopLeft);

                XColor bgColor11 = new XColor();
                bgColor11.A = 00f;
                bgColor11.R = 255;
                bgColor11.G = 255;
                bgColor11.B = 255;
                XBrush xbColor11 = new XSolidBrush(bgColor11);
                XColor boreColor11 = new XColor();
                boreColor11.A = 255;
                boreColor11.R = 0;
                boreColor11.G = 0;
                boreColor11.B = 0;
                // The label sits at x 10 to 60 on row 215. The contact name value starts at x 60
                // on row 216, directly to its right.
                XRect rectColor11 = new XRect(10 + CenterLineX, 215 + CenterLineY, (50), 14);
                gfx.DrawRectangle(xbColor11, rectColor11);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Contact Name", xFont_A10B, new XSolidBrush(boreColor11), rectColor11, XStringFormats.TopLeft);

                XColor bgColor12 = new XColor();
                bgColor12.A = 00f;
                bgColor12.R = 255;
                bgColor12.G = 255;
                bgColor12.B = 255;
                XBrush xbColor12 = new XSolidBrush(bgColor12);
                XColor boreColor12 = new XColor();
                boreColor12.A = 255;
                boreColor12.R = 0;
                boreColor12.G = 0;
                boreColor12.B = 0;
                // The "Terms" label starts at x 310. The terms value is drawn at x 350 on row 216,
                // so the two share one line inside the ship-to column.
                XRect rectColor12 = new XRect(310 + CenterLineX, 215 + CenterLineY, (90), 14);
                gfx.DrawRectangle(xbColor12, rectColor12);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Terms", xFont_A10B, new XSolidBrush(boreColor12), rectColor12, XStringFormats.TopLeft);

                XColor bgColor13 = new XColor();
                bgColor13.A = 00f;
                bgColor13.R = 255;
                bgColor13.G = 255;
                bgColor13.B = 255;
                XBrush xbColor13 = new XSolidBrush(bgColor13);
                XColor boreColor13 = new XColor();
                boreColor13.A = 255;
                boreColor13.R = 0;
                boreColor13.G = 0;
                boreColor13.B = 0;
                // The memo label sits in the top of the memo frame at y 632. The memo text is
                // placed 16 points lower, at 648.
                XRect rectColor13 = new XRect(15 + CenterLineX, 632 + CenterLineY, (60), 14);
                gfx.DrawRectangle(xbColor13, rectColor13);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Memo", xFont_A10B, new XSolidBrush(boreColor13), rectColor13, XStringFormats.TopLeft);

                XColor bgColor14 = new XColor();
                bgColor14.A = 00f;
                bgColor14.R = 255;
                bgColor14.G = 255;
                bgColor14.B = 255;
                XBrush xbColor14 = new XSolidBrush(bgColor14);
                XColor boreColor14 = new XColor();
                boreColor14.A = 255;
                boreColor14.R = 0;
                boreColor14.G = 0;
                boreColor14.B = 0;
                // This notice line spans the page at y 759. It lies below the quote-note rows and
                // above the page-number footer at 773.
                XRect rectColor14 = new XRect(10 + CenterLineX, 759 + CenterLineY, (600), 14);
                gfx.DrawRectangle(xbColor14, rectColor14);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. " + "QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(boreColor14), rectColor14, XStringFormats.TopLeft);

                // The first note row starts at 695, just under the memo and totals frames, which
                // end at 690. YPosition only grows from here.
                int YPosition = 695;
                var allQuoteNotes = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                // A null result makes this retry once after ThreadDelay. If GetQuoteNotes still
                // returns null, or returns an empty list, no notes are drawn.
                if (allQuoteNotes == null) {
                    // ThreadDelay blocks the thread running this method before the single retry. A
                    // slow or failed note lookup therefore lengthens the time taken to build the
                    // page.
                    Utilities.Utilities.ThreadDelay();
                    allQuoteNotes = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                }

                if (allQuoteNotes != null && allQuoteNotes.Count > 0) {
                    XColor bgColor20 = new XColor();
                    bgColor20.A = 00f;
                    bgColor20.R = 255;
                    bgColor20.G = 255;
                    bgColor20.B = 255;
                    XBrush xbColor20 = new XSolidBrush(bgColor20);
                    XColor boreColor20 = new XColor();
                    boreColor20.A = 255;
                    boreColor20.R = 0;
                    boreColor20.G = 0;
                    boreColor20.B = 0;

                    // Notes are drawn in ascending SortOrder of their values. OrderBy is a stable
                    // sort, so notes with equal SortOrder keep the order in which the collection
                    // enumerates them.
                    var strQuoteText = allQuoteNotes.OrderBy(note => note.Value.SortOrder);
                    int XPosition = 10;
                    foreach (var quoteNote in strQuoteText) {
                        // Each note gets one 10-point row across the full width, so rows do not
                        // grow for long text. Three notes are drawn at y 695, 705 and 715. Six
                        // notes end at 755; a seventh would start at 755 and run into the notice
                        // line at 759.
                        XRect rectColor20 = new XRect(XPosition + CenterLineX, YPosition + CenterLineY, (590), 10);
                        gfx.DrawRectangle(xbColor20, rectColor20);
                        tf.Alignment = XParagraphAlignment.Left;
                        // A note equal to string.Empty is drawn with no "* " prefix, giving a
                        // blank spacer row that still moves YPosition down by 10. Any other note
                        // gets the prefix, so "Freight not included" prints as "* Freight not
                        // included".
                        tf.DrawString((quoteNote.Value.Note != string.Empty ? "* " : "") + quoteNote.Value.Note, xFont_A9, new XSolidBrush(boreColor20), rectColor20, XStringFormats.TopLeft);
                        YPosition += 10;
                    }
                }

                XColor bgColor15 = new XColor();
                bgColor15.A = 00f;
                bgColor15.R = 255;
                bgColor15.G = 255;
                bgColor15.B = 255;
                XBrush xbColor15 = new XSolidBrush(bgColor15);
                XColor boreColor15 = new XColor();
                boreColor15.A = 255;
                boreColor15.R = 0;
                boreColor15.G = 0;
                boreColor15.B = 0;
                // The column headings are laid out on row 238 to line up with the line-item cells
                // drawn later. Model# and Product Description are left aligned; Qty and Disc. %
                // are centred; the price headings are right aligned. A column shift needs the
                // heading and the matching cell moved together.
                XRect rectColor15 = new XRect(10 + CenterLineX, 238 + CenterLineY, (85), 15);
                gfx.DrawRectangle(xbColor15, rectColor15);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Model#", xFont_A10B, new XSolidBrush(boreColor15), rectColor15, XStringFormats.TopLeft);

                XColor bgColor16 = new XColor();
                bgColor16.A = 00f;
                bgColor16.R = 255;
                bgColor16.G = 255;
                bgColor16.B = 255;
                XBrush xbColor16 = new XSolidBrush(bgColor16);
                XColor boreColor16 = new XColor();
                boreColor16.A = 255;
                boreColor16.R = 0;
                boreColor16.G = 0;
                boreColor16.B = 0;
                XRect rectColor16 = new XRect(105 + CenterLineX, 238 + CenterLineY, (175), 15);
                gfx.DrawRectangle(xbColor16, rectColor16);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Product Description", xFont_A10B, new XSolidBrush(boreColor16), rectColor16, XStringFormats.TopLeft);

                XColor bgColor17 = new XColor();
                bgColor17.A = 00f;
                bgColor17.R = 255;
                bgColor17.G = 255;
                bgColor17.B = 255;
                XBrush xbColor17 = new XSolidBrush(bgColor17);
                XColor boreColor17 = new XColor();
                boreColor17.A = 255;
                boreColor17.R = 0;
                boreColor17.G = 0;
                boreColor17.B = 0;
                XRect rectColor17 = new XRect(325 + CenterLineX, 238 + CenterLineY, (70), 15);
                gfx.DrawRectangle(xbColor17, rectColor17);
                // The heading ends at x 395, while the unit-price cells below are right aligned
                // inside 330 to 400. The two right edges differ by five points.
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(@"List Price", xFont_A10B, new XSolidBrush(boreColor17), rectColor17, XStringFormats.TopLeft);

                XColor bgColor18 = new XColor();
                bgColor18.A = 00f;
                bgColor18.R = 255;
                bgColor18.G = 255;
                bgColor18.B = 255;
                XBrush xbColor18 = new XSolidBrush(bgColor18);
                XColor boreColor18 = new XColor();
                boreColor18.A = 255;
                boreColor18.R = 0;
                boreColor18.G = 0;
                boreColor18.B = 0;
                XRect rectColor18 = new XRect(10 + CenterLineX, 110 + CenterLineY, (350), 23);
                gfx.DrawRectangle(xbColor18, rectColor18);
                tf.Alignment = XParagraphAlignment.Left;
                // The project name uses the larger xFont_A14B field in a 23-point-tall area at y
                // 110. This places it between the fixed text lines ending near 98 and the customer
                // and ship-to frames starting at 135.
                tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(boreColor18), rectColor18, XStringFormats.TopLeft);

                XColor bgColor19 = new XColor();
                bgColor19.A = 00f;
                bgColor19.R = 255;
                bgColor19.G = 255;
                bgColor19.B = 255;
                XBrush xbColor19 = new XSolidBrush(bgColor19);
                XColor boreColor19 = new XColor();
                boreColor19.A = 255;
                boreColor19.R = 0;
                boreColor19.G = 0;
                boreColor19.B = 0;
                XRect rectColor19 = new XRect(536 + CenterLineX, 10 + CenterLineY, (170), 26);
                gfx.DrawRectangle(xbColor19, rectColor19);
                tf.Alignment = XParagraphAlignment.Left;
                // "QUOTE" is drawn left aligned from x 536 in the xFont_A18B field, on the top row
                // beside the logo.
                tf.DrawString(@"QUOTE", xFont_A18B, new XSolidBrush(boreColor19), rectColor19, XStringFormats.TopLeft);

                XColor bgColor21 = new XColor();
                bgColor21.A = 00f;
                bgColor21.R = 255;
                bgColor21.G = 255;
                bgColor21.B = 255;
                XBrush xbColor21 = new XSolidBrush(bgColor21);
                XColor boreColor21 = new XColor();
                boreColor21.A = 255;
                boreColor21.R = 0;
                boreColor21.G = 0;
                boreColor21.B = 0;
                XRect rectColor21 = new XRect(15 + CenterLineX, 160 + CenterLineY, (280), 18);
                gfx.DrawRectangle(xbColor21, rectColor21);
                tf.Alignment = XParagraphAlignment.Left;
                // The three distributor lines stack at y 160, 175 and 190 inside the customer
                // frame: company name, Address1, then the city, state and postal line built below.
                tf.DrawString(order.Distributor.CompanyName, xFont_C9, new XSolidBrush(boreColor21), rectColor21, XStringFormats.TopLeft);

                XColor bgColor22 = new XColor();
                bgColor22.A = 00f;
                bgColor22.R = 255;
                bgColor22.G = 255;
                bgColor22.B = 255;
                XBrush xbColor22 = new XSolidBrush(bgColor22);
                XColor boreColor22 = new XColor();
                boreColor22.A = 255;
                boreColor22.R = 0;
                boreColor22.G = 0;
                boreColor22.B = 0;
                XRect rectColor22 = new XRect(60 + CenterLineX, 216 + CenterLineY, (230), 14);
                gfx.DrawRectangle(xbColor22, rectColor22);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ContactName, xFont_C9, new XSolidBrush(boreColor22), rectColor22, XStringFormats.TopLeft);

                XColor bgColor24 = new XColor();
                bgColor24.A = 00f;
                bgColor24.R = 255;
                bgColor24.G = 255;
                bgColor24.B = 255;
                XBrush xbColor24 = new XSolidBrush(bgColor24);
                XColor boreColor24 = new XColor();
                boreColor24.A = 255;
                boreColor24.R = 0;
                boreColor24.G = 0;
                boreColor24.B = 0;
                XRect rectColor24 = new XRect(350 + CenterLineX, 216 + CenterLineY, (190), 14);
                gfx.DrawRectangle(xbColor24, rectColor24);
                tf.Alignment = XParagraphAlignment.Left;
                // The terms value is left aligned in the area from x 350 to 540, next to the
                // "Terms" label.
                tf.DrawString(order.Terms, xFont_C9, new XSolidBrush(boreColor24), rectColor24, XStringFormats.TopLeft);

                XColor bgColor25 = new XColor();
                bgColor25.A = 00f;
                bgColor25.R = 255;
                bgColor25.G = 255;
                bgColor25.B = 255;
                XBrush xbColor25 = new XSolidBrush(bgColor25);
                XColor boreColor25 = new XColor();
                boreColor25.A = 255;
                boreColor25.R = 0;
                boreColor25.G = 0;
                boreColor25.B = 0;
                XRect rectColor25 = new XRect(465 + CenterLineX, 238 + CenterLineY, (70), 15);
                gfx.DrawRectangle(xbColor25, rectColor25);
                // Right alignment makes this heading end at x 535. The discounted unit-price cells
                // beneath end at 515.
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(@"Disc. Price Ea.", xFont_A10B, new XSolidBrush(boreColor25), rectColor25, XStringFormats.TopLeft);

                XColor bgColor26 = new XColor();
                bgColor26.A = 00f;
                bgColor26.R = 255;
                bgColor26.G = 255;
                bgColor26.B = 255;
                XBrush xbColor26 = new XSolidBrush(bgColor26);
                XColor boreColor26 = new XColor();
                boreColor26.A = 255;
                boreColor26.R = 0;
                boreColor26.G = 0;
                boreColor26.B = 0;
                XRect rectColor26 = new XRect(400 + CenterLineX, 238 + CenterLineY, (40), 15);
                gfx.DrawRectangle(xbColor26, rectColor26);
                // Centred inside x 400 to 440. The discount text in each row is centred inside 405
                // to 435, so both centres fall at x 420.
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(@"Disc. %", xFont_A10B, new XSolidBrush(boreColor26), rectColor26, XStringFormats.TopLeft);

                XColor bgColor27 = new XColor();
                bgColor27.A = 00f;
                bgColor27.R = 255;
                bgColor27.G = 255;
                bgColor27.B = 255;
                XBrush xbColor27 = new XSolidBrush(bgColor27);
                XColor boreColor27 = new XColor();
                boreColor27.A = 255;
                boreColor27.R = 0;
                boreColor27.G = 0;
                boreColor27.B = 0;
                XRect rectColor27 = new XRect(305 + CenterLineX, 632 + CenterLineY, (75), 14);
                gfx.DrawRectangle(xbColor27, rectColor27);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Retail Subtotal", xFont_A10B, new XSolidBrush(boreColor27), rectColor27, XStringFormats.TopLeft);

                XColor bgColor28 = new XColor();
                bgColor28.A = 00f;
                bgColor28.R = 255;
                bgColor28.G = 255;
                bgColor28.B = 255;
                XBrush xbColor28 = new XSolidBrush(bgColor28);
                XColor boreColor28 = new XColor();
                boreColor28.A = 255;
                boreColor28.R = 0;
                boreColor28.G = 0;
                boreColor28.B = 0;
                XRect rectColor28 = new XRect(305 + CenterLineX, 650 + CenterLineY, (75), 14);
                gfx.DrawRectangle(xbColor28, rectColor28);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Shipping Est.", xFont_A10B, new XSolidBrush(boreColor28), rectColor28, XStringFormats.TopLeft);

                XColor bgColor29 = new XColor();
                bgColor29.A = 00f;
                bgColor29.R = 255;
                bgColor29.G = 255;
                bgColor29.B = 255;
                XBrush xbColor29 = new XSolidBrush(bgColor29);
                XColor boreColor29 = new XColor();
                boreColor29.A = 255;
                boreColor29.R = 0;
                boreColor29.G = 0;
                boreColor29.B = 0;
                XRect rectColor29 = new XRect(305 + CenterLineX, 669 + CenterLineY, (75), 14);
                gfx.DrawRectangle(xbColor29, rectColor29);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Retail Total", xFont_A10B, new XSolidBrush(boreColor29), rectColor29, XStringFormats.TopLeft);

                XColor bgColor30 = new XColor();
                bgColor30.A = 00f;
                bgColor30.R = 255;
                bgColor30.G = 255;
                bgColor30.B = 255;
                XBrush xbColor30 = new XSolidBrush(bgColor30);
                XColor boreColor30 = new XColor();
                boreColor30.A = 255;
                boreColor30.R = 0;
                boreColor30.G = 0;
                boreColor30.B = 0;
                XRect rectColor30 = new XRect(455 + CenterLineX, 632 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor30, rectColor30);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Disc. Subtotal", xFont_A10B, new XSolidBrush(boreColor30), rectColor30, XStringFormats.TopLeft);

                XColor bgColor31 = new XColor();
                bgColor31.A = 00f;
                bgColor31.R = 255;
                bgColor31.G = 255;
                bgColor31.B = 255;
                XBrush xbColor31 = new XSolidBrush(bgColor31);
                XColor boreColor31 = new XColor();
                boreColor31.A = 255;
                boreColor31.R = 0;
                boreColor31.G = 0;
                boreColor31.B = 0;
                XRect rectColor31 = new XRect(455 + CenterLineX, 669 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor31, rectColor31);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Disc. Total", xFont_A10B, new XSolidBrush(boreColor31), rectColor31, XStringFormats.TopLeft);

                XColor bgColor32 = new XColor();
                bgColor32.A = 00f;
                bgColor32.R = 255;
                bgColor32.G = 255;
                bgColor32.B = 255;
                XBrush xbColor32 = new XSolidBrush(bgColor32);
                XColor boreColor32 = new XColor();
                boreColor32.A = 255;
                boreColor32.R = 0;
                boreColor32.G = 0;
                boreColor32.B = 0;
                XRect rectColor32 = new XRect(300 + CenterLineX, 238 + CenterLineY, (25), 15);
                gfx.DrawRectangle(xbColor32, rectColor32);
                // The Qty heading and the quantity cells use the same area, x 300 to 325, both
                // centred, so they line up exactly.
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(@"Qty", xFont_A10B, new XSolidBrush(boreColor32), rectColor32, XStringFormats.TopLeft);

                XColor bgColor33 = new XColor();
                bgColor33.A = 00f;
                bgColor33.R = 255;
                bgColor33.G = 255;
                bgColor33.B = 255;
                XBrush xbColor33 = new XSolidBrush(bgColor33);
                XColor boreColor33 = new XColor();
                boreColor33.A = 255;
                boreColor33.R = 0;
                boreColor33.G = 0;
                boreColor33.B = 0;
                // The heading is right aligned to x 593. The extended-price cells are right
                // aligned inside 523 to 593, so both end on the same edge.
                XRect rectColor33 = new XRect(543 + CenterLineX, 238 + CenterLineY, (50), 15);
                gfx.DrawRectangle(xbColor33, rectColor33);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(@"Ext. Price", xFont_A10B, new XSolidBrush(boreColor33), rectColor33, XStringFormats.TopLeft);

                XColor bgColor23 = new XColor();
                bgColor23.A = 00f;
                bgColor23.R = 255;
                bgColor23.G = 255;
                bgColor23.B = 255;
                XBrush xbColor23 = new XSolidBrush(bgColor23);
                XColor boreColor23 = new XColor();
                boreColor23.A = 255;
                boreColor23.R = 0;
                boreColor23.G = 0;
                boreColor23.B = 0;
                XRect rectColor23 = new XRect(15 + CenterLineX, 175 + CenterLineY, (280), 15);
                gfx.DrawRectangle(xbColor23, rectColor23);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Distributor.Address1, xFont_C9, new XSolidBrush(boreColor23), rectColor23, XStringFormats.TopLeft);

                XColor bgColor34 = new XColor();
                bgColor34.A = 00f;
                bgColor34.R = 255;
                bgColor34.G = 255;
                bgColor34.B = 255;
                XBrush xbColor34 = new XSolidBrush(bgColor34);
                XColor boreColor34 = new XColor();
                boreColor34.A = 255;
                boreColor34.R = 0;
                boreColor34.G = 0;
                boreColor34.B = 0;
                XRect rectColor34 = new XRect(15 + CenterLineX, 190 + CenterLineY, (280), 15);
                gfx.DrawRectangle(xbColor34, rectColor34);
                tf.Alignment = XParagraphAlignment.Left;
                // With City "Springfield", State "IL" and PostalCode "62701" this gives
                // "Springfield, IL 62701". An empty city drops the city and its comma, giving "IL
                // 62701".
                var strCityStateZip = String.Format("{0}, {1} {2}", order.Distributor.City, order.Distributor.State, order.Distributor.PostalCode);
                // Only an exact match with string.Empty takes the short form. A null City still
                // uses the first format, which renders the null as empty text and yields ", IL
                // 62701".
                if (order.Distributor.City == string.Empty)
                    strCityStateZip = String.Format("{0} {1}", order.Distributor.State, order.Distributor.PostalCode);
                tf.DrawString(strCityStateZip, xFont_C9, new XSolidBrush(boreColor34), rectColor34, XStringFormats.TopLeft);

                XColor bgColor35 = new XColor();
                bgColor35.A = 00f;
                bgColor35.R = 255;
                bgColor35.G = 255;
                bgColor35.B = 255;
                XBrush xbColor35 = new XSolidBrush(bgColor35);
                XColor boreColor35 = new XColor();
                boreColor35.A = 255;
                boreColor35.R = 0;
                boreColor35.G = 0;
                boreColor35.B = 0;
                XRect rectColor35 = new XRect(315 + CenterLineX, 160 + CenterLineY, (280), 15);
                gfx.DrawRectangle(xbColor35, rectColor35);
                tf.Alignment = XParagraphAlignment.Left;
                // The ship-to lines are taken from order.ShippingData and stack at y 160, 175 and
                // 190, the same rows as the distributor lines.
                tf.DrawString(order.ShippingData.ShipName, xFont_C9, new XSolidBrush(boreColor35), rectColor35, XStringFormats.TopLeft);

                XColor bgColor36 = new XColor();
                bgColor36.A = 00f;
                bgColor36.R = 255;
                bgColor36.G = 255;
                bgColor36.B = 255;
                XBrush xbColor36 = new XSolidBrush(bgColor36);
                XColor boreColor36 = new XColor();
                boreColor36.A = 255;
                boreColor36.R = 0;
                boreColor36.G = 0;
                boreColor36.B = 0;
                XRect rectColor36 = new XRect(315 + CenterLineX, 175 + CenterLineY, (280), 15);
                gfx.DrawRectangle(xbColor36, rectColor36);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipAddress1, xFont_C9, new XSolidBrush(boreColor36), rectColor36, XStringFormats.TopLeft);

                XColor bgColor37 = new XColor();
                bgColor37.A = 00f;
                bgColor37.R = 255;
                bgColor37.G = 255;
                bgColor37.B = 255;
                XBrush xbColor37 = new XSolidBrush(bgColor37);
                XColor boreColor37 = new XColor();
                boreColor37.A = 255;
                boreColor37.R = 0;
                boreColor37.G = 0;
                boreColor37.B = 0;
                XRect rectColor37 = new XRect(315 + CenterLineX, 190 + CenterLineY, (280), 15);
                gfx.DrawRectangle(xbColor37, rectColor37);
                tf.Alignment = XParagraphAlignment.Left;

                var strCityStateZip1 = String.Format("{0}, {1} {2}", order.ShippingData.ShipCity, order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                // The same empty-city rule as the distributor address applies, based on ShipCity
                // alone. A null ShipCity likewise keeps the leading comma.
                if (order.ShippingData.ShipCity == string.Empty)
                    strCityStateZip1 = String.Format("{0} {1}", order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                tf.DrawString(strCityStateZip1, xFont_C9, new XSolidBrush(boreColor37), rectColor37, XStringFormats.TopLeft);

                XColor bgColor38 = new XColor();
                bgColor38.A = 00f;
                bgColor38.R = 255;
                bgColor38.G = 255;
                bgColor38.B = 255;
                XBrush xbColor38 = new XSolidBrush(bgColor38);
                XColor boreColor38 = new XColor();
                boreColor38.A = 255;
                boreColor38.R = 0;
                boreColor38.G = 0;
                boreColor38.B = 0;
                // The two header labels sit on row 45: "Quote Date" at x 387 and "Quote No." at x
                // 500. Their values are drawn 17 points lower, on row 62.
                XRect rectColor38 = new XRect(500 + CenterLineX, 45 + CenterLineY, (90), 16);
                gfx.DrawRectangle(xbColor38, rectColor38);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Quote No.", xFont_A10B, new XSolidBrush(boreColor38), rectColor38, XStringFormats.TopLeft);

                XColor bgColor39 = new XColor();
                bgColor39.A = 00f;
                bgColor39.R = 255;
                bgColor39.G = 255;
                bgColor39.B = 255;
                XBrush xbColor39 = new XSolidBrush(bgColor39);
                XColor boreColor39 = new XColor();
                boreColor39.A = 255;
                boreColor39.R = 0;
                boreColor39.G = 0;
                boreColor39.B = 0;
                XRect rectColor39 = new XRect(387 + CenterLineX, 45 + CenterLineY, (90), 16);
                gfx.DrawRectangle(xbColor39, rectColor39);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Quote Date", xFont_A10B, new XSolidBrush(boreColor39), rectColor39, XStringFormats.TopLeft);

                XColor bgColor40 = new XColor();
                bgColor40.A = 00f;
                bgColor40.R = 255;
                bgColor40.G = 255;
                bgColor40.B = 255;
                XBrush xbColor40 = new XSolidBrush(bgColor40);
                XColor boreColor40 = new XColor();
                boreColor40.A = 255;
                boreColor40.R = 0;
                boreColor40.G = 0;
                boreColor40.B = 0;
                // The "Project Number" label is on row 86, while its value is drawn at x 500 on
                // row 88, two points lower.
                XRect rectColor40 = new XRect(387 + CenterLineX, 86 + CenterLineY, (95), 16);
                gfx.DrawRectangle(xbColor40, rectColor40);

                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Project Number", xFont_A10B, new XSolidBrush(boreColor40), rectColor40, XStringFormats.TopLeft);

                XColor bgColor41 = new XColor();
                bgColor41.A = 00f;
                bgColor41.R = 255;
                bgColor41.G = 255;
                bgColor41.B = 255;
                XBrush xbColor41 = new XSolidBrush(bgColor41);
                XColor boreColor41 = new XColor();
                boreColor41.A = 255;
                boreColor41.R = 0;
                boreColor41.G = 0;
                boreColor41.B = 0;
                XRect rectColor41 = new XRect(500 + CenterLineX, 88 + CenterLineY, (95), 16);
                gfx.DrawRectangle(xbColor41, rectColor41);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(boreColor41), rectColor41, XStringFormats.TopLeft);

                XColor bgColor42 = new XColor();
                bgColor42.A = 00f;
                bgColor42.R = 255;
                bgColor42.G = 255;
                bgColor42.B = 255;
                XBrush xbColor42 = new XSolidBrush(bgColor42);
                XColor boreColor42 = new XColor();
                boreColor42.A = 255;
                boreColor42.R = 0;
                boreColor42.G = 0;
                boreColor42.B = 0;
                XRect rectColor42 = new XRect(387 + CenterLineX, 62 + CenterLineY, (90), 15);
                gfx.DrawRectangle(xbColor42, rectColor42);
                tf.Alignment = XParagraphAlignment.Left;
                // QuoteDate is drawn exactly as the order holds it; no date formatting is applied
                // here.
                tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(boreColor42), rectColor42, XStringFormats.TopLeft);

                XColor bgColor43 = new XColor();
                bgColor43.A = 00f;
                bgColor43.R = 255;
                bgColor43.G = 255;
                bgColor43.B = 255;
                XBrush xbColor43 = new XSolidBrush(bgColor43);
                XColor boreColor43 = new XColor();
                boreColor43.A = 255;
                boreColor43.R = 0;
                boreColor43.G = 0;
                boreColor43.B = 0;
                XRect rectColor43 = new XRect(500 + CenterLineX, 62 + CenterLineY, (95), 15);
                gfx.DrawRectangle(xbColor43, rectColor43);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(boreColor43), rectColor43, XStringFormats.TopLeft);

                XColor bgColor44 = new XColor();
                bgColor44.A = 00f;
                bgColor44.R = 255;
                bgColor44.G = 255;
                bgColor44.B = 255;
                XBrush xbColor44 = new XSolidBrush(bgColor44);
                XColor boreColor44 = new XColor();
                boreColor44.A = 255;
                boreColor44.R = 0;
                boreColor44.G = 0;
                boreColor44.B = 0;
                // These three fixed text lines stack upward from y 80 to 65 to 50 under the logo.
                // They use transparent fills, so the order in which they are drawn makes no
                // visible difference.
                XRect rectColor44 = new XRect(10 + CenterLineX, 80 + CenterLineY, (290), 18);
                gfx.DrawRectangle(xbColor44, rectColor44);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(boreColor44), rectColor44, XStringFormats.TopLeft);

                XColor bgColor45 = new XColor();
                bgColor45.A = 00f;
                bgColor45.R = 255;
                bgColor45.G = 255;
                bgColor45.B = 255;
                XBrush xbColor45 = new XSolidBrush(bgColor45);
                XColor boreColor45 = new XColor();
                boreColor45.A = 255;
                boreColor45.R = 0;
                boreColor45.G = 0;
                boreColor45.B = 0;
                XRect rectColor45 = new XRect(10 + CenterLineX, 65 + CenterLineY, (290), 18);
                gfx.DrawRectangle(xbColor45, rectColor45);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"100 Sample Avenue" + "", xFont_A10, new XSolidBrush(boreColor45), rectColor45, XStringFormats.TopLeft);

                XColor bgColor46 = new XColor();
                bgColor46.A = 00f;
                bgColor46.R = 255;
                bgColor46.G = 255;
                bgColor46.B = 255;
                XBrush xbColor46 = new XSolidBrush(bgColor46);
                XColor boreColor46 = new XColor();
                boreColor46.A = 255;
                boreColor46.R = 0;
                boreColor46.G = 0;
                boreColor46.B = 0;
                XRect rectColor46 = new XRect(10 + CenterLineX, 50 + CenterLineY, (290), 18);
                gfx.DrawRectangle(xbColor46, rectColor46);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(@"A ZalviRia Company" + "", xFont_A10, new XSolidBrush(boreColor46), rectColor46, XStringFormats.TopLeft);

                XColor bgColor47 = new XColor();
                bgColor47.A = 00f;
                bgColor47.R = 255;
                bgColor47.G = 255;
                bgColor47.B = 255;
                XBrush xbColor47 = new XSolidBrush(bgColor47);
                XColor boreColor47 = new XColor();
                boreColor47.A = 255;
                boreColor47.R = 0;
                boreColor47.G = 0;
                boreColor47.B = 0;
                XRect rectColor47 = new XRect(380 + CenterLineX, 632 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor47, rectColor47);
                tf.Alignment = XParagraphAlignment.Right;
                // The retail subtotal is printed from the order's RetailSubtotalText as given. The
                // retail total below is formatted here from the numbers instead.
                tf.DrawString(order.RetailSubtotalText, xFont_C9, new XSolidBrush(boreColor47), rectColor47, XStringFormats.TopLeft);

                XColor bgColor48 = new XColor();
                bgColor48.A = 00f;
                bgColor48.R = 255;
                bgColor48.G = 255;
                bgColor48.B = 255;
                XBrush xbColor48 = new XSolidBrush(bgColor48);
                XColor boreColor48 = new XColor();
                boreColor48.A = 255;
                boreColor48.R = 0;
                boreColor48.G = 0;
                boreColor48.B = 0;
                XRect rectColor48 = new XRect(380 + CenterLineX, 650 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor48, rectColor48);
                tf.Alignment = XParagraphAlignment.Right;
                // A shipping estimate of zero or below prints as "---". The retail and discounted
                // totals below still add the raw ShippingEstimate value.
                var strShipping = order.ShippingEstimate > 0 ? order.ShippingEstimateText : "---";
                tf.DrawString(strShipping, xFont_C9, new XSolidBrush(boreColor48), rectColor48, XStringFormats.TopLeft);

                XColor bgColor49 = new XColor();
                bgColor49.A = 00f;
                bgColor49.R = 255;
                bgColor49.G = 255;
                bgColor49.B = 255;
                XBrush xbColor49 = new XSolidBrush(bgColor49);
                XColor boreColor49 = new XColor();
                boreColor49.A = 255;
                boreColor49.R = 0;
                boreColor49.G = 0;
                boreColor49.B = 0;
                XRect rectColor49 = new XRect(380 + CenterLineX, 669 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor49, rectColor49);
                tf.Alignment = XParagraphAlignment.Right;
                // The retail total is RetailSubtotal plus ShippingEstimate, formatted by
                // ConvertToCurrencyText. A subtotal of 1000 with shipping of 50 gives the currency
                // text for 1050.
                var strRetailTotal = StringHelper.Numbers.ConvertToCurrencyText(order.RetailSubtotal + order.ShippingEstimate);
                tf.DrawString(strRetailTotal, xFont_C9, new XSolidBrush(boreColor49), rectColor49, XStringFormats.TopLeft);

                XColor bgColor50 = new XColor();
                bgColor50.A = 00f;
                bgColor50.R = 255;
                bgColor50.G = 255;
                bgColor50.B = 255;
                XBrush xbColor50 = new XSolidBrush(bgColor50);
                XColor boreColor50 = new XColor();
                boreColor50.A = 255;
                boreColor50.R = 0;
                boreColor50.G = 0;
                boreColor50.B = 0;
                XRect rectColor50 = new XRect(525 + CenterLineX, 632 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor50, rectColor50);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString(order.DiscountedSubtotalText, xFont_C9, new XSolidBrush(boreColor50), rectColor50, XStringFormats.TopLeft);

                XColor bgColor51 = new XColor();
                bgColor51.A = 00f;
                bgColor51.R = 255;
                bgColor51.G = 255;
                bgColor51.B = 255;
                XBrush xbColor51 = new XSolidBrush(bgColor51);
                XColor boreColor51 = new XColor();
                boreColor51.A = 255;
                boreColor51.R = 0;
                boreColor51.G = 0;
                boreColor51.B = 0;
                XRect rectColor51 = new XRect(525 + CenterLineX, 669 + CenterLineY, (70), 14);
                gfx.DrawRectangle(xbColor51, rectColor51);
                tf.Alignment = XParagraphAlignment.Right;
                // The discounted total follows the same rule with DiscountedSubtotal. A discounted
                // subtotal of 850 with shipping of 50 gives the currency text for 900.
                var strDiscountedTotal = StringHelper.Numbers.ConvertToCurrencyText(order.DiscountedSubtotal + order.ShippingEstimate);
                tf.DrawString(strDiscountedTotal, xFont_C9, new XSolidBrush(boreColor51), rectColor51, XStringFormats.TopLeft);

                XColor bgColor52 = new XColor();
                bgColor52.A = 00f;
                bgColor52.R = 255;
                bgColor52.G = 255;
                bgColor52.B = 255;
                XBrush xbColor52 = new XSolidBrush(bgColor52);
                XColor boreColor52 = new XColor();
                boreColor52.A = 255;
                boreColor52.R = 0;
                boreColor52.G = 0;
                boreColor52.B = 0;
                XRect rectColor52 = new XRect(15 + CenterLineX, 648 + CenterLineY, (270), 35);
                gfx.DrawRectangle(xbColor52, rectColor52);
                tf.Alignment = XParagraphAlignment.Left;
                // The memo is wrapped inside a 270 by 35 area starting at y 648, which lies within
                // the memo frame that ends at 690.
                tf.DrawString(order.Memo, xFont_C9, new XSolidBrush(boreColor52), rectColor52, XStringFormats.TopLeft);

                // Rows start at 261, six points under the top of the table frame at 255. Each
                // drawn row then moves RowOffset down by LineItemVSpacing.
                double RowOffset = 261;
                // Line items come from CurrentOrder.OrderDetails, not from the order parameter.
                // The header and totals, however, come from order. Both lists are sorted by
                // SortOrder. Factor-priced items always come first; items without a factor price
                // follow only under the condition below.
                var FactorPriceODList = CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice).OrderBy(od => od.SortOrder);
                var NoFactorPriceODList = CurrentOrder.OrderDetails.Values.Where(od => !od.FactorPrice).OrderBy(od => od.SortOrder);
                // These LINQ queries are deferred. Each foreach and each Count() below runs the
                // Where, OrderBy and Take again over CurrentOrder.OrderDetails, so every pass sees
                // the same items only as long as that collection is not changed while the page is
                // being drawn.
                var ODGridCollection = FactorPriceODList.Take(MaxLinesPerFirstPage);
                // NonPDItemsToDisplay becomes true as soon as any drawn row has NonPDItem set, in
                // either loop. Together with IncludesKCD it decides whether the notice near y 695
                // is drawn.
                Boolean NonPDItemsToDisplay = false;
                Boolean IncludesKCD = false;

                // IncludesKCD is worked out only for an order whose Loaded flag is false, and only
                // from the factor-priced rows on this page. With Loaded true it stays false, so
                // rows get no "**" marker, no override colour and no notice.
                if (!order.Loaded) {
                    foreach (OrderDetail OD in ODGridCollection) {
                        if (!OD.NonPDItem) IncludesKCD = true;
                    }
                }

                // Every item in this collection has FactorPrice set, so FactorPadPrice is always
                // true here. Rows use xFont_C8 and black text unless the IncludesKCD override
                // below applies; the grey colour and the "[Optional]" prefix never show in this
                // loop.
                foreach (OrderDetail OD in ODGridCollection) {

                    Boolean FactorPadPrice = true;
                    if (!OD.FactorPrice) FactorPadPrice = false;
                    if (OD.NonPDItem) NonPDItemsToDisplay = true;

                    XColor bgColor61 = new XColor();
                    bgColor61.A = 00f;
                    bgColor61.R = 255;
                    bgColor61.G = 255;
                    bgColor61.B = 255;
                    XBrush xbColor61 = new XSolidBrush(bgColor61);
                    XColor borderColor61 = new XColor();
                    borderColor61.A = 255;
                    borderColor61.R = 0;
                    borderColor61.G = 0;
                    borderColor61.B = 0;

                    // The grey of 154, 154, 154 is applied only to rows whose FactorPadPrice is
                    // false, which happens in the second loop below.
                    var ForegroundColor61 = new XColor();
                    ForegroundColor61.A = 255;
                    ForegroundColor61.R = 154;
                    ForegroundColor61.G = 154;
                    ForegroundColor61.B = 154;

                    XRect rectColor61 = new XRect(15 + CenterLineX, RowOffset + CenterLineY, (80), 16);
                    gfx.DrawRectangle(xbColor61, rectColor61);
                    tf.Alignment = XParagraphAlignment.Left;
                    if (!FactorPadPrice) borderColor61 = ForegroundColor61;
                    // When IncludesKCD is true and the row is a NonPDItem, every cell of the row
                    // takes the xTbNonKCD_ForegroundColor field instead of black or grey. Only the
                    // product-number cell also gets the "**" marker on the next line.
                    if (IncludesKCD && OD.NonPDItem) borderColor61 = xTbNonKCD_ForegroundColor;
                    // Product number "AB-100" on such a row prints as "**AB-100". All other rows
                    // print the product number unchanged.
                    var strPN = (IncludesKCD && OD.NonPDItem) ? string.Format("**{0}", OD.ProductNum) : OD.ProductNum;
                    tf.DrawString(@strPN, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor61), rectColor61, XStringFormats.TopLeft);

                    XColor bgColor62 = new XColor();
                    bgColor62.A = 00f;
                    bgColor62.R = 255;
                    bgColor62.G = 255;
                    bgColor62.B = 255;
                    XBrush xbColor62 = new XSolidBrush(bgColor62);
                    XColor borderColor62 = new XColor();
                    borderColor62.A = 255;
                    borderColor62.R = 0;
                    borderColor62.G = 0;
                    borderColor62.B = 0;

                    var ForegroundColor62 = new XColor();
                    ForegroundColor62.A = 255;
                    ForegroundColor62.R = 154;
                    ForegroundColor62.G = 154;
                    ForegroundColor62.B = 154;

                    XRect rectColor62 = new XRect(105 + CenterLineX, RowOffset + CenterLineY, (190), 16);
                    gfx.DrawRectangle(xbColor62, rectColor62);
                    tf.Alignment = XParagraphAlignment.Left;
                    String strDesc = string.Format("{0}", OD.ProductDesc);
                    if (!OD.FactorPrice) {
                        strDesc = string.Format("[Optional] {0}", OD.ProductDesc);
                    }
                    if (!FactorPadPrice) borderColor62 = ForegroundColor62;
                    if (IncludesKCD && OD.NonPDItem) borderColor62 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(@"" + strDesc, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor62), rectColor62, XStringFormats.TopLeft);

                    XColor bgColor63 = new XColor();
                    bgColor63.A = 00f;
                    bgColor63.R = 255;
                    bgColor63.G = 255;
                    bgColor63.B = 255;
                    XBrush xbColor63 = new XSolidBrush(bgColor63);
                    XColor borderColor63 = new XColor();
                    borderColor63.A = 255;
                    borderColor63.R = 0;
                    borderColor63.G = 0;
                    borderColor63.B = 0;

                    var ForegroundColor63 = new XColor();
                    ForegroundColor63.A = 255;
                    ForegroundColor63.R = 154;
                    ForegroundColor63.G = 154;
                    ForegroundColor63.B = 154;

                    XRect rectColor63 = new XRect(300 + CenterLineX, RowOffset + CenterLineY, (25), 16);
                    gfx.DrawRectangle(xbColor63, rectColor63);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!FactorPadPrice) borderColor63 = ForegroundColor63;
                    if (IncludesKCD && OD.NonPDItem) borderColor63 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(@"" + OD.Qty.ToString(), FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor63), rectColor63, XStringFormats.TopLeft);

                    XColor bgColor64 = new XColor();
                    bgColor64.A = 00f;
                    bgColor64.R = 255;
                    bgColor64.G = 255;
                    bgColor64.B = 255;
                    XBrush xbColor64 = new XSolidBrush(bgColor64);
                    XColor borderColor64 = new XColor();
                    borderColor64.A = 255;
                    borderColor64.R = 0;
                    borderColor64.G = 0;
                    borderColor64.B = 0;

                    var ForegroundColor64 = new XColor();
                    ForegroundColor64.A = 255;
                    ForegroundColor64.R = 154;
                    ForegroundColor64.G = 154;
                    ForegroundColor64.B = 154;

                    XRect rectColor64 = new XRect(330 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                    gfx.DrawRectangle(xbColor64, rectColor64);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The list-price cell shows UnitPrice plus PriceOverride. With UnitPrice 200
                    // and PriceOverride 25 it prints the currency text for 225.
                    var strUnitPrice = StringHelper.Numbers.ConvertToCurrencyText(OD.UnitPrice + OD.PriceOverride);
                    if (!FactorPadPrice) borderColor64 = ForegroundColor64;
                    if (IncludesKCD && OD.NonPDItem) borderColor64 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(strUnitPrice, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor64), rectColor64, XStringFormats.TopLeft);

                    XColor bgColor65 = new XColor();
                    bgColor65.A = 00f;
                    bgColor65.R = 255;
                    bgColor65.G = 255;
                    bgColor65.B = 255;
                    XBrush xbColor65 = new XSolidBrush(bgColor65);
                    XColor borderColor65 = new XColor();
                    borderColor65.A = 255;
                    borderColor65.R = 0;
                    borderColor65.G = 0;
                    borderColor65.B = 0;

                    var ForegroundColor65 = new XColor();
                    ForegroundColor65.A = 255;
                    ForegroundColor65.R = 154;
                    ForegroundColor65.G = 154;
                    ForegroundColor65.B = 154;

                    XRect rectColor65 = new XRect(405 + CenterLineX, RowOffset + CenterLineY, (30), 16);
                    gfx.DrawRectangle(xbColor65, rectColor65);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!FactorPadPrice) borderColor65 = ForegroundColor65;
                    if (IncludesKCD && OD.NonPDItem) borderColor65 = xTbNonKCD_ForegroundColor;
                    // The printed discount comes from the DiscountPercent text field. The prices
                    // in the next two cells are computed from the numeric Discount field instead,
                    // so the two are only consistent if the order keeps them in step.
                    tf.DrawString(OD.DiscountPercent, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor65), rectColor65, XStringFormats.TopLeft);

                    XColor bgColor66 = new XColor();
                    bgColor66.A = 00f;
                    bgColor66.R = 255;
                    bgColor66.G = 255;
                    bgColor66.B = 255;
                    XBrush xbColor66 = new XSolidBrush(bgColor66);
                    XColor borderColor66 = new XColor();
                    borderColor66.A = 255;
                    borderColor66.R = 0;
                    borderColor66.G = 0;
                    borderColor66.B = 0;

                    var ForegroundColor66 = new XColor();
                    ForegroundColor66.A = 255;
                    ForegroundColor66.R = 154;
                    ForegroundColor66.G = 154;
                    ForegroundColor66.B = 154;

                    XRect rectColor66 = new XRect(445 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                    gfx.DrawRectangle(xbColor66, rectColor66);
                    tf.Alignment = XParagraphAlignment.Right;
                    // Discount is taken as a percentage. UnitPrice 200, PriceOverride 0 and
                    // Discount 15 give 200 × 85 / 100 = 170. A Discount of 0 leaves the price
                    // unchanged, and 100 gives 0.
                    var produnitCost = (OD.UnitPrice + OD.PriceOverride) * (100d - OD.Discount) / 100d;
                    var strPerUnitCost = StringHelper.Numbers.ConvertToCurrencyText(produnitCost);
                    if (!FactorPadPrice) borderColor66 = ForegroundColor66;
                    if (IncludesKCD && OD.NonPDItem) borderColor66 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(strPerUnitCost, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor66), rectColor66, XStringFormats.TopLeft);

                    XColor bgColor67 = new XColor();
                    bgColor67.A = 00f;
                    bgColor67.R = 255;
                    bgColor67.G = 255;
                    bgColor67.B = 255;
                    XBrush xbColor67 = new XSolidBrush(bgColor67);
                    XColor borderColor67 = new XColor();
                    borderColor67.A = 255;
                    borderColor67.R = 0;
                    borderColor67.G = 0;
                    borderColor67.B = 0;

                    var ForegroundColor67 = new XColor();
                    ForegroundColor67.A = 255;
                    ForegroundColor67.R = 154;
                    ForegroundColor67.G = 154;
                    ForegroundColor67.B = 154;

                    XRect rectColor67 = new XRect(523 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                    gfx.DrawRectangle(xbColor67, rectColor67);
                    tf.Alignment = XParagraphAlignment.Right;
                    var strUnitCost = (OD.UnitPrice + OD.PriceOverride) * (100d - OD.Discount) / 100d;
                    // The extended price is the discounted unit price times Qty. A discounted unit
                    // price of 170 with Qty 3 gives the currency text for 510.
                    var strExtPrice = StringHelper.Numbers.ConvertToCurrencyText(strUnitCost * OD.Qty);
                    if (!FactorPadPrice) borderColor67 = ForegroundColor67;
                    if (IncludesKCD && OD.NonPDItem) borderColor67 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(strExtPrice, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor67), rectColor67, XStringFormats.TopLeft);

                    // Rows have no wrap handling. A product description longer than its 190-point
                    // cell wraps within a 16-point-tall area, while the next row still starts
                    // exactly LineItemVSpacing lower.
                    RowOffset += LineItemVSpacing;
                }

                // Items without a factor price are appended only on a one-page quote where the
                // first-page factor-priced list is below the cap. The check on the next line
                // further requires that all of them fit.
                if (TotalPages == 1 && ODGridCollection.Count() < MaxLinesPerFirstPage) {
                    // All or none: if MaxLinesPerFirstPage were 20, 12 factor-priced items plus 8
                    // others (20 in total) would all be drawn, while 12 plus 9 (21 in total) would
                    // draw none of the 9. There is no partial list.
                    if (ODGridCollection.Count() + NoFactorPriceODList.Count() <= MaxLinesPerFirstPage) {
                        // Every item here has FactorPrice false, so each row is grey, uses the
                        // italic xFont_C8i field and has its description prefixed with "[Optional]
                        // ".
                        foreach (OrderDetail OD in NoFactorPriceODList) {

                            Boolean FactorPadPrice = true;
                            if (!OD.FactorPrice) FactorPadPrice = false;
                            // A NonPDItem in this loop can still turn on the notice flag, although
                            // IncludesKCD was computed only from the factor-priced rows.
                            if (OD.NonPDItem) NonPDItemsToDisplay = true;

                            XColor bgColor61 = new XColor();
                            bgColor61.A = 00f;
                            bgColor61.R = 255;
                            bgColor61.G = 255;
                            bgColor61.B = 255;
                            XBrush xbColor61 = new XSolidBrush(bgColor61);
                            XColor borderColor61 = new XColor();
                            borderColor61.A = 255;
                            borderColor61.R = 0;
                            borderColor61.G = 0;
                            borderColor61.B = 0;

                            var ForegroundColor61 = new XColor();
                            ForegroundColor61.A = 255;
                            ForegroundColor61.R = 154;
                            ForegroundColor61.G = 154;
                            ForegroundColor61.B = 154;

                            XRect rectColor61 = new XRect(15 + CenterLineX, RowOffset + CenterLineY, (80), 16);
                            gfx.DrawRectangle(xbColor61, rectColor61);
                            tf.Alignment = XParagraphAlignment.Left;
                            if (!FactorPadPrice) borderColor61 = ForegroundColor61;
                            // The xTbNonKCD_ForegroundColor override replaces the grey, but the
                            // font chosen below stays italic because FactorPadPrice is false for
                            // every row in this loop.
                            if (IncludesKCD && OD.NonPDItem) borderColor61 = xTbNonKCD_ForegroundColor;
                            var strPN = (IncludesKCD && OD.NonPDItem) ? string.Format("**{0}", OD.ProductNum) : OD.ProductNum;
                            tf.DrawString(strPN, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor61), rectColor61, XStringFormats.TopLeft);

                            XColor bgColor62 = new XColor();
                            bgColor62.A = 00f;
                            bgColor62.R = 255;
                            bgColor62.G = 255;
                            bgColor62.B = 255;
                            XBrush xbColor62 = new XSolidBrush(bgColor62);
                            XColor borderColor62 = new XColor();
                            borderColor62.A = 255;
                            borderColor62.R = 0;
                            borderColor62.G = 0;
                            borderColor62.B = 0;

                            var ForegroundColor62 = new XColor();
                            ForegroundColor62.A = 255;
                            ForegroundColor62.R = 154;
                            ForegroundColor62.G = 154;
                            ForegroundColor62.B = 154;

                            XRect rectColor62 = new XRect(105 + CenterLineX, RowOffset + CenterLineY, (190), 16);
                            gfx.DrawRectangle(xbColor62, rectColor62);
                            tf.Alignment = XParagraphAlignment.Left;
                            String strDesc = string.Format("{0}", OD.ProductDesc);
                            if (!OD.FactorPrice) {
                                strDesc = string.Format("[Optional] {0}", OD.ProductDesc);
                            }
                            if (!FactorPadPrice) borderColor62 = ForegroundColor62;
                            if (IncludesKCD && OD.NonPDItem) borderColor62 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(@"" + strDesc, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor62), rectColor62, XStringFormats.TopLeft);

                            XColor bgColor63 = new XColor();
                            bgColor63.A = 00f;
                            bgColor63.R = 255;
                            bgColor63.G = 255;
                            bgColor63.B = 255;
                            XBrush xbColor63 = new XSolidBrush(bgColor63);
                            XColor borderColor63 = new XColor();
                            borderColor63.A = 255;
                            borderColor63.R = 0;
                            borderColor63.G = 0;
                            borderColor63.B = 0;

                            var ForegroundColor63 = new XColor();
                            ForegroundColor63.A = 255;
                            ForegroundColor63.R = 154;
                            ForegroundColor63.G = 154;
                            ForegroundColor63.B = 154;

                            XRect rectColor63 = new XRect(300 + CenterLineX, RowOffset + CenterLineY, (25), 16);
                            gfx.DrawRectangle(xbColor63, rectColor63);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!FactorPadPrice) borderColor63 = ForegroundColor63;
                            if (IncludesKCD && OD.NonPDItem) borderColor63 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(@"" + OD.Qty.ToString(), FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor63), rectColor63, XStringFormats.TopLeft);

                            XColor bgColor64 = new XColor();
                            bgColor64.A = 00f;
                            bgColor64.R = 255;
                            bgColor64.G = 255;
                            bgColor64.B = 255;
                            XBrush xbColor64 = new XSolidBrush(bgColor64);
                            XColor borderColor64 = new XColor();
                            borderColor64.A = 255;
                            borderColor64.R = 0;
                            borderColor64.G = 0;
                            borderColor64.B = 0;

                            var ForegroundColor64 = new XColor();
                            ForegroundColor64.A = 255;
                            ForegroundColor64.R = 154;
                            ForegroundColor64.G = 154;
                            ForegroundColor64.B = 154;

                            XRect rectColor64 = new XRect(330 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                            gfx.DrawRectangle(xbColor64, rectColor64);
                            tf.Alignment = XParagraphAlignment.Right;
                            var strUnitPrice = StringHelper.Numbers.ConvertToCurrencyText(OD.UnitPrice + OD.PriceOverride);
                            if (!FactorPadPrice) borderColor64 = ForegroundColor64;
                            if (IncludesKCD && OD.NonPDItem) borderColor64 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(strUnitPrice, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor64), rectColor64, XStringFormats.TopLeft);

                            XColor bgColor65 = new XColor();
                            bgColor65.A = 00f;
                            bgColor65.R = 255;
                            bgColor65.G = 255;
                            bgColor65.B = 255;
                            XBrush xbColor65 = new XSolidBrush(bgColor65);
                            XColor borderColor65 = new XColor();
                            borderColor65.A = 255;
                            borderColor65.R = 0;
                            borderColor65.G = 0;
                            borderColor65.B = 0;

                            var ForegroundColor65 = new XColor();
                            ForegroundColor65.A = 255;
                            ForegroundColor65.R = 154;
                            ForegroundColor65.G = 154;
                            ForegroundColor65.B = 154;

                            XRect rectColor65 = new XRect(405 + CenterLineX, RowOffset + CenterLineY, (30), 16);
                            gfx.DrawRectangle(xbColor65, rectColor65);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!FactorPadPrice) borderColor65 = ForegroundColor65;
                            if (IncludesKCD && OD.NonPDItem) borderColor65 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(OD.DiscountPercent, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor65), rectColor65, XStringFormats.TopLeft);

                            XColor bgColor66 = new XColor();
                            bgColor66.A = 00f;
                            bgColor66.R = 255;
                            bgColor66.G = 255;
                            bgColor66.B = 255;
                            XBrush xbColor66 = new XSolidBrush(bgColor66);
                            XColor borderColor66 = new XColor();
                            borderColor66.A = 255;
                            borderColor66.R = 0;
                            borderColor66.G = 0;
                            borderColor66.B = 0;

                            var ForegroundColor66 = new XColor();
                            ForegroundColor66.A = 255;
                            ForegroundColor66.R = 154;
                            ForegroundColor66.G = 154;
                            ForegroundColor66.B = 154;

                            XRect rectColor66 = new XRect(445 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                            gfx.DrawRectangle(xbColor66, rectColor66);
                            tf.Alignment = XParagraphAlignment.Right;
                            var produnitCost = (OD.UnitPrice + OD.PriceOverride) * (100d - OD.Discount) / 100d;
                            var strPerUnitCost = StringHelper.Numbers.ConvertToCurrencyText(produnitCost);
                            if (!FactorPadPrice) borderColor66 = ForegroundColor66;
                            if (IncludesKCD && OD.NonPDItem) borderColor66 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(strPerUnitCost, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor66), rectColor66, XStringFormats.TopLeft);

                            XColor bgColor67 = new XColor();
                            bgColor67.A = 00f;
                            bgColor67.R = 255;
                            bgColor67.G = 255;
                            bgColor67.B = 255;
                            XBrush xbColor67 = new XSolidBrush(bgColor67);
                            XColor borderColor67 = new XColor();
                            borderColor67.A = 255;
                            borderColor67.R = 0;
                            borderColor67.G = 0;
                            borderColor67.B = 0;

                            var ForegroundColor67 = new XColor();
                            ForegroundColor67.A = 255;
                            ForegroundColor67.R = 154;
                            ForegroundColor67.G = 154;
                            ForegroundColor67.B = 154;

                            XRect rectColor67 = new XRect(523 + CenterLineX, RowOffset + CenterLineY, (70), 16);
                            gfx.DrawRectangle(xbColor67, rectColor67);
                            tf.Alignment = XParagraphAlignment.Right;
                            var strUnitCost = (OD.UnitPrice + OD.PriceOverride) * (100d - OD.Discount) / 100d;
                            var strExtPrice = StringHelper.Numbers.ConvertToCurrencyText(strUnitCost * OD.Qty);
                            if (!FactorPadPrice) borderColor67 = ForegroundColor67;
                            if (IncludesKCD && OD.NonPDItem) borderColor67 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(strExtPrice, FactorPadPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(borderColor67), rectColor67, XStringFormats.TopLeft);

                            RowOffset += LineItemVSpacing;
                        }
                    }
                }

                // The single & evaluates both flags. Since both are plain local booleans, the
                // outcome matches && exactly. The notice is drawn only when an IncludesKCD order
                // also had a NonPDItem row on this page.
                if (IncludesKCD & NonPDItemsToDisplay) {
                    // Unlike the label blocks, the notice areas have an opaque white fill. Because
                    // they are drawn after the quote notes, they cover any note text lying under x
                    // 450 to 600 on the rows at 695 and 705.
                    XColor bgColor68 = new XColor();
                    bgColor68.A = 255f;
                    bgColor68.R = 255;
                    bgColor68.G = 255;
                    bgColor68.B = 255;
                    XBrush xbColor68 = new XSolidBrush(bgColor68);
                    XColor boreColor68 = new XColor();
                    boreColor68.A = 255;
                    boreColor68.R = 0;
                    boreColor68.G = 90;
                    // The notice text is drawn in red 0, green 90, blue 255.
                    boreColor68.B = 255;
                    // Despite its name, this local font is plain Arial at 9 points. It is created
                    // here and not taken from the class's font fields.
                    XFont xFont_C8b = new XFont("Arial", 9, XFontStyleEx.Regular);
                    XRect rectData68 = new XRect(450 + CenterLineX, 695 + CenterLineY, (150), 10);
                    gfx.DrawRectangle(xbColor68, rectData68);
                    tf.Alignment = XParagraphAlignment.Left;

                    tf.DrawString(@"** Blue line items will not be present", xFont_C8b, new XSolidBrush(boreColor68), rectData68, XStringFormats.TopLeft);

                    XColor bgColor69 = new XColor();
                    bgColor69.A = 255f;
                    bgColor69.R = 255;
                    bgColor69.G = 255;
                    bgColor69.B = 255;
                    XBrush xbColor69 = new XSolidBrush(bgColor69);
                    XColor boreColor69 = new XColor();
                    boreColor69.A = 255;
                    boreColor69.R = 0;
                    boreColor69.G = 90;
                    boreColor69.B = 255;
                    XFont xFont_C8b1 = new XFont("Arial", 9, XFontStyleEx.Regular);
                    XRect rectData69 = new XRect(460 + CenterLineX, 705 + CenterLineY, (150), 10);
                    gfx.DrawRectangle(xbColor69, rectData69);
                    tf.Alignment = XParagraphAlignment.Left;

                    tf.DrawString(@"in the audited KCD.", xFont_C8b1, new XSolidBrush(boreColor69), rectData69, XStringFormats.TopLeft);
                }

                // The first page always prints as page 1; only the total comes from the TotalPages
                // argument.
                string intPageNumber = "1";

                XColor bgColor53 = new XColor();
                bgColor53.A = 255f;
                bgColor53.R = 255;
                bgColor53.G = 255;
                bgColor53.B = 255;
                XBrush xbColor53 = new XSolidBrush(bgColor53);
                XColor boreColor53 = new XColor();
                boreColor53.A = 255;
                boreColor53.R = 0;
                boreColor53.G = 0;
                boreColor53.B = 0;
                // The footer spans x 10 to 600 at y 773 with centred text. With TotalPages 3 it
                // reads "Page 1 of 3".
                XRect rectColor53 = new XRect(10 + CenterLineX, 773 + CenterLineY, (590), 18);
                gfx.DrawRectangle(xbColor53, rectColor53);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString(string.Format("Page {0} of {1}", intPageNumber, TotalPages), xFont_A10, new XSolidBrush(boreColor53), rectColor53, XStringFormats.TopLeft);

            } catch (Exception ex) {
                // Any exception while drawing is written to the console, the page is removed from
                // the document and the exception is passed on to the caller.
                Console.WriteLine(ex.Message);
                document.Pages.Remove(page);
                // A bare throw rethrows the same exception object with its original stack trace,
                // so the caller sees where the drawing failed rather than this catch block.
                throw;
            }

            // The returned page is the one already added to the document by AddPage. The caller
            // receives a reference to it and does not need to add it again.
            return page;
        }

    }

}
