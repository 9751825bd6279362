/*
 * Builds the continuation pages of a price-quote PDF, one letter-size page per pass of a loop that
 * starts after the cover page the caller has already drawn. Each pass adds a page to the document
 * and draws a logo, a fixed header with quote date, quote number, project name and number, the
 * column titles, any quote notes, one slice of the factor-priced line items and a page footer.
 * Line items are read from _CurrentOrder, while header text comes from the order argument.
 * Optional items follow the factor slice only on the last page, and only when both groups fit
 * there. Finished pages are returned in page order; a drawing error takes the current page back
 * out and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Speech.Synthesis;
using System.Runtime.InteropServices;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using StringHelper;

using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for RepQuoteSystem.xaml
    /// </summary>
    public partial class RepQuoteSystem : Window
    {
        /// <summary>
        /// Returns up to TotalPages - 1 pages, each already added to document. The cover counts as
        /// page 1, so these pages are numbered 2 to TotalPages. With TotalPages of 3, the loop runs
        /// for i = 1 and i = 2, and the footers read Page 2 of 3 and Page 3 of 3.
        /// </summary>
        private List<PdfPage> CreatePriceQuote_AdditionalPage(PdfDocument document, Order order, bool ShowDates, int TotalPages)
        {
            // Receives each page only after it has been drawn completely, so a page whose drawing
            // failed is never in this list.
            List<PdfPage> pages = new List<PdfPage>();

            int TotalPages2 = TotalPages - 1;  // Because the "cover" page is already created by the calling program.

            // Starts false and is only ever switched on. It is computed from the whole factor list
            // rather than from a page slice, so every pass gets the same value.
            bool DisplayFootnote = false;

            // When TotalPages is 1 or less, nothing is drawn and the empty list is returned.
            if (TotalPages2 > 0)
            {
                for (int i = 1; i <= TotalPages2; i++)
                {
                    // Both queries are rebuilt on each pass and are lazy LINQ. Each Count() or
                    // foreach below enumerates OrderDetails again. Items are split by FactorPrice,
                    // with true in ods1 and false in ods2, and each group is ordered by SortOrder.
                    var ods1 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice).OrderBy(od => od.SortOrder);
                    var ods2 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);

                    // Only an order that is not marked Loaded can turn the footnote on. One
                    // factor-priced item with NonPDItem false is enough to set it.
                    if (!order.Loaded)
                    {
                        foreach (var od in ods1)
                        {
                            if (!od.NonPDItem)
                                DisplayFootnote = true;    // No footnote on designs loaded from the database.
                        }
                    }

                    // Reset on each pass. It records whether this page's factor slice holds a
                    // NonPDItem and, together with DisplayFootnote, decides whether the two-line
                    // footnote is drawn. Items from the optional list never set it.
                    Boolean Non_PDI = false;
                    // The cover holds MaxLinesPerFirstPage items and each later page holds
                    // MaxLinesPerAdditionalPage. Pass i skips the cover's share plus i - 1 full
                    // pages. For example, with 20 and 30, pass i = 2 skips 20 + 30 = 50 items and
                    // takes items 51 to 80. Skip and Take past the end give an empty slice, not an
                    // error.
                    IEnumerable<OrderDetail> subitems1 = ods1.Skip(MaxLinesPerFirstPage + ((i - 1) * MaxLinesPerAdditionalPage)).Take(MaxLinesPerAdditionalPage);

                    // The page is added to the document before drawing starts. If drawing then
                    // throws, the page is removed from the document again.
                    PdfPage page = document.AddPage();
                    // Everything from page setup to pages.Add sits inside this try, so the catch
                    // can remove a half-drawn page from the document.
                    try
                    {
                        double MarginDistance = 72;
                        page.Width = 612; page.Height = 792;  // 8.5 x 11 with 1 inch borders
                        // All drawing on the page goes through gfx and the tf formatter built on
                        // it. tf.Alignment is one shared setting, which is why it is set again
                        // before each DrawString.
                        XGraphics gfx = XGraphics.FromPdfPage(page);

                        XTextFormatter tf = new XTextFormatter(gfx);
                        // Every coordinate below adds these offsets, so changing them shifts the
                        // whole layout together. Both are zero, so positions are page points
                        // measured from the top-left corner.
                        double HorizontalOffset = 0; double VerticalOffset = 0;

                        #region "Draw Logo"
                        {
                            // Users whose class is QUAVIVAN get their own logo file. Everyone else
                            // gets the reps logo. The comparison ignores case.
                            string logoFilename = (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan;
                            // The default location is the images folder under the user's local
                            // application data.
                            string logoImagePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + logoFilename;

                            // A non-rep user switches to the copy under the main window's support
                            // path, but only when that file already exists there. A rep always
                            // keeps the local path.
                            if (PDU.Instance.UserType.ToUpper() != "REP" && File.Exists(_MainWindow.SupportPath + @"IMAGES\" + logoFilename))
                                logoImagePath = _MainWindow.SupportPath + @"IMAGES\" + logoFilename;

                            // This is the folder the download writes into. It is the same folder
                            // logoImagePath points into whenever the download branch below runs.
                            string localImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";

                            // This branch is reached only while logoImagePath is the local path,
                            // because the support path is chosen only when its file exists.
                            if (!File.Exists(logoImagePath))
                            {
                                // Dispatcher.Invoke runs the download on the window's dispatcher
                                // thread and waits for it to return. The existence check after
                                // this block therefore sees a file the download has just written.
                                this.Dispatcher.Invoke(() =>
                                {
                                    string username = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                                    string password = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                                    // Only the host is stored encrypted and is decrypted with the
                                    // configured salt. The user name and password are used as
                                    // stored.
                                    string host = PlayDesigner.Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);

                                    SFTPCredentials credentials = new SFTPCredentials() { Host = host, Port = 22, UserName = username, Password = password };

                                    // Fetches the logo's file name from the server's root folder
                                    // into the local images folder. The result only decides
                                    // whether the beep sounds.
                                    bool success = SFTPTransfer.SFTPDownloadFile(credentials, logoFilename, "/", localImagesFolder);

                                    if (success) PlayDesigner.Utilities.Utilities.TripleBeep(1400, 1200, 1000);

                                }, System.Windows.Threading.DispatcherPriority.Background);
                            }

                            // Checked again after any download attempt. If the file is still
                            // missing, the page is drawn without a logo instead of failing.
                            if (File.Exists(logoImagePath))
                            {
                                XImage imageLogoGT = XImage.FromFile(logoImagePath);
                                // The logo is always drawn at this fixed width and height in
                                // points, whatever the image's own size.
                                double h = 38.0019530134426;
                                double w = 160.008223214495;

                                gfx.DrawImage(imageLogoGT, 10 + HorizontalOffset, 10 + VerticalOffset, w, h);  // PDF renderer
                            }
                        }
                        #endregion

                        // These boxes use an opaque white fill with a black 1.25-point border. The
                        // large box at y 155 frames the line-item area, and the four smaller boxes
                        // form the two-by-two grid behind the quote date, quote number, project
                        // number label and project number value.
                        XColor xClearWhite = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor xBlack = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XPen xPen = new XPen(xBlack, 1.25);
                        // At 530 points high, the box runs from y 155 to y 685, so it ends above
                        // the notes that start at y 695.
                        gfx.DrawRectangle(xPen, new XSolidBrush(xClearWhite), new XRect(10 + HorizontalOffset, 155 + VerticalOffset, 590, 530));

                        XColor xClearWhite2 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor xBlack2 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XPen xPen2 = new XPen(xBlack2, 1.25);
                        gfx.DrawRectangle(xPen2, new XSolidBrush(xClearWhite2), new XRect(380 + HorizontalOffset, 40 + VerticalOffset, 110, 40));

                        XColor xClearWhite3 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor xBlack3 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XPen xPen3 = new XPen(xBlack3, 1.25);
                        gfx.DrawRectangle(xPen3, new XSolidBrush(xClearWhite3), new XRect(489 + HorizontalOffset, 40 + VerticalOffset, 110, 40));

                        XColor xClearWhite4 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor xBlack4 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XPen xPen4 = new XPen(xBlack4, 1.25);
                        gfx.DrawRectangle(xPen4, new XSolidBrush(xClearWhite4), new XRect(380 + HorizontalOffset, 79 + VerticalOffset, 110, 30));

                        XColor xClearWhite5 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                        XColor xBlack5 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        XPen xPen5 = new XPen(xBlack5, 1.25);
                        gfx.DrawRectangle(xPen5, new XSolidBrush(xClearWhite5), new XRect(489 + HorizontalOffset, 79 + VerticalOffset, 110, 30));
                        // Alpha 0 makes these label backgrounds fully transparent. Each such
                        // DrawRectangle paints nothing visible, and the text sits directly on the
                        // page or on the box beneath it.
                        XColor xClearWhite6 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack6 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite6), new XRect(10 + HorizontalOffset, 138 + VerticalOffset, 85, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        // Column headings sit at y 138, just above the item box. Their x positions
                        // roughly match the per-item columns drawn at 15, 105, 300, 330, 405, 445
                        // and 523.
                        tf.DrawString("Model#", xFont_A10B, new XSolidBrush(xBlack6), new XRect(10 + HorizontalOffset, 138 + VerticalOffset, 85, 15), XStringFormats.TopLeft);
                        XColor xClearWhite8 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack8 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite8), new XRect(105 + HorizontalOffset, 138 + VerticalOffset, 175, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(xBlack8), new XRect(105 + HorizontalOffset, 138 + VerticalOffset, 175, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite10 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack10 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite10), new XRect(325 + HorizontalOffset, 138 + VerticalOffset, 70, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                        tf.DrawString("List Price", xFont_A10B, new XSolidBrush(xBlack10), new XRect(325 + HorizontalOffset, 138 + VerticalOffset, 70, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite11 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack11 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        // The title is drawn in the top-right corner, in the 18-point bold font,
                        // above the date and number grid.
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite11), new XRect(430 + HorizontalOffset, 10 + VerticalOffset, 170, 26));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("PRICE QUOTATION", xFont_A18B, new XSolidBrush(xBlack11), new XRect(430 + HorizontalOffset, 10 + VerticalOffset, 170, 26), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite12 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack12 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite12), new XRect(395 + HorizontalOffset, 138 + VerticalOffset, 40, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;

                        tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(xBlack12), new XRect(395 + HorizontalOffset, 138 + VerticalOffset, 40, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite13 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack13 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite13), new XRect(300 + HorizontalOffset, 138 + VerticalOffset, 25, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;

                        tf.DrawString("Qty", xFont_A10B, new XSolidBrush(xBlack13), new XRect(300 + HorizontalOffset, 138 + VerticalOffset, 25, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite14 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack14 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite14), new XRect(523 + HorizontalOffset, 138 + VerticalOffset, 70, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                        tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(xBlack14), new XRect(523 + HorizontalOffset, 138 + VerticalOffset, 70, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite15 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack15 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite15), new XRect(500 + HorizontalOffset, 45 + VerticalOffset, 90, 16));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        // Header labels go at the top of each grid cell, and the matching values
                        // from the order are drawn a few points lower in the same cells further
                        // down.
                        tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(xBlack15), new XRect(500 + HorizontalOffset, 45 + VerticalOffset, 90, 16), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite16 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack16 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite16), new XRect(387 + HorizontalOffset, 45 + VerticalOffset, 90, 16));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(xBlack16), new XRect(387 + HorizontalOffset, 45 + VerticalOffset, 90, 16), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite17 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack17 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite17), new XRect(387 + HorizontalOffset, 86 + VerticalOffset, 95, 16));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(xBlack17), new XRect(387 + HorizontalOffset, 86 + VerticalOffset, 95, 16), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite18 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack18 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        // The contact and address lines on the left under the logo are fixed text,
                        // drawn in the same place on every page.
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite18), new XRect(10 + HorizontalOffset, 80 + VerticalOffset, 290, 18));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(xBlack18), new XRect(10 + HorizontalOffset, 80 + VerticalOffset, 290, 18), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite19 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack19 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite19), new XRect(445 + HorizontalOffset, 138 + VerticalOffset, 70, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                        tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(xBlack19), new XRect(445 + HorizontalOffset, 138 + VerticalOffset, 70, 15), PdfSharp.Drawing.XStringFormats.TopLeft);

                        // Fetched fresh for this page. The dictionary is keyed by int, but the
                        // drawing order comes from each note's SortOrder, not from the key.
                        Dictionary<int, QuoteNote> Notes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                        // Retried once after a pause; if it is still null, no notes are drawn. It
                        // runs again for every page.
                        if (Notes == null)
                        {
                            PlayDesigner.Utilities.Utilities.ThreadDelay();
                            Notes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false) ?? new Dictionary<int, QuoteNote>();
                        }

                        // An empty dictionary skips the notes block entirely. That includes the
                        // empty dictionary substituted after a second null.
                        if (Notes.Count > 0)
                        {

                            XColor xClearWhite20 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack20 = new XColor { A = 255, R = 0, G = 0, B = 0 };

                            // OrderBy is a stable sort, so notes with equal SortOrder keep the
                            // order in which the dictionary enumerates them.
                            var notes = Notes
                            .OrderBy((note) => { return note.Value.SortOrder; });

                            // Notes start at y 695, below the item box that ends at 685. Each note
                            // moves the next one down 10 points, so the third note is drawn at y
                            // 715.
                            int xdrPt = 10;
                            int ydrPt = 695;

                            foreach (KeyValuePair<int, QuoteNote> line in notes)
                            {

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite20), new XRect(xdrPt + HorizontalOffset, ydrPt + VerticalOffset, 590, 10));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                                // A non-empty note gets a "* " prefix. An empty note prints
                                // nothing but still uses its 10-point row, so it acts as a spacer.
                                tf.DrawString(string.Format("{0}{1}", (line.Value.Note != string.Empty) ? "* " : "", line.Value.Note), xFont_A9, new XSolidBrush(xBlack20), new XRect(xdrPt + HorizontalOffset, ydrPt + VerticalOffset, 590, 10), PdfSharp.Drawing.XStringFormats.TopLeft);
                                ydrPt = ydrPt + 10;
                            }
                        }

                        XColor xClearWhite21 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack21 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite21), new XRect(10 + HorizontalOffset, 65 + VerticalOffset, 290, 18));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("123 North Valley Drive", xFont_A10, new XSolidBrush(xBlack21), new XRect(10 + HorizontalOffset, 65 + VerticalOffset, 290, 18), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite22 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack22 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite22), new XRect(10 + HorizontalOffset, 50 + VerticalOffset, 290, 18));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(xBlack22), new XRect(10 + HorizontalOffset, 50 + VerticalOffset, 290, 18), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite23 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack23 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        // The review disclaimer is fixed footer text at y 759, just above the
                        // page-number line at 773.
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite23), new XRect(10 + HorizontalOffset, 759 + VerticalOffset, 600, 14));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(xBlack23), new XRect(10 + HorizontalOffset, 759 + VerticalOffset, 600, 14), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite24 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack24 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite24), new XRect(10 + HorizontalOffset, 110 + VerticalOffset, 350, 23));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        // The project name, project number, quote date and quote number all come
                        // from the order argument. The line items below come from _CurrentOrder
                        // instead.
                        tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(xBlack24), new XRect(10 + HorizontalOffset, 110 + VerticalOffset, 350, 23), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite25 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack25 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite25), new XRect(500 + HorizontalOffset, 88 + VerticalOffset, 95, 16));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(xBlack25), new XRect(500 + HorizontalOffset, 88 + VerticalOffset, 95, 16), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite26 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack26 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite26), new XRect(387 + HorizontalOffset, 62 + VerticalOffset, 90, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        // QuoteDate is drawn as the order's string, with no date formatting
                        // applied here.
                        tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(xBlack26), new XRect(387 + HorizontalOffset, 62 + VerticalOffset, 90, 15), PdfSharp.Drawing.XStringFormats.TopLeft);
                        XColor xClearWhite27 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack27 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite27), new XRect(500 + HorizontalOffset, 62 + VerticalOffset, 95, 15));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                        tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(xBlack27), new XRect(500 + HorizontalOffset, 62 + VerticalOffset, 95, 15), PdfSharp.Drawing.XStringFormats.TopLeft);

                        // The cover is page 1, so pass i prints as page i + 1. The total shown is
                        // the TotalPages argument, which includes the cover, so pass 1 of a
                        // three-page quote reads Page 2 of 3.
                        int PageNo = i + 1;
                        XColor xClearWhite28 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                        XColor xBlack28 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                        gfx.DrawRectangle(new XSolidBrush(xClearWhite28), new XRect(10 + HorizontalOffset, 773 + VerticalOffset, 590, 18));
                        tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;

                        tf.DrawString(string.Format("Page {0} of {1}", PageNo, TotalPages), xFont_A10B, new XSolidBrush(xBlack28), new XRect(10 + HorizontalOffset, 773 + VerticalOffset, 590, 18), PdfSharp.Drawing.XStringFormats.TopLeft);

                        #region Line Items

                        // Items start at y 161, six points inside the item box that begins at 155.
                        // Each item moves the next row down by LineItemVSpacing.
                        double yValue = 161;

                        foreach (var item in subitems1)
                        {
                            // Follows item.FactorPrice and chooses between the C8 font and the C8i
                            // variant for every cell of the row.
                            bool IsForFactor = true;
                            if (item.FactorPrice == false) IsForFactor = false;
                            // Any NonPDItem in this page's slice arms the footnote, but it is
                            // drawn only when DisplayFootnote is also set.
                            if (item.NonPDItem) Non_PDI = true;

                            XColor xClearWhite40 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack40 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray40 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite40), new XRect(15 + HorizontalOffset, yValue + VerticalOffset, 80, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            // Each cell's text color is black by default and gray (154) when the
                            // item is not factor-priced. xTbNonKCD_ForegroundColor replaces either
                            // one when the footnote is on and the item is NonPDItem, because that
                            // assignment runs last.
                            if (!IsForFactor) xBlack40 = xGray40;
                            if (DisplayFootnote && item.NonPDItem) xBlack40 = xTbNonKCD_ForegroundColor;

                            // Flagged items get a ** prefix on the model number, the same marker
                            // the footnote text starts with.
                            var labelText = (DisplayFootnote && item.NonPDItem) ? string.Format("**{0}", item.ProductNum) : item.ProductNum;
                            tf.DrawString(labelText, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack40), new XRect(15 + HorizontalOffset, yValue + VerticalOffset, 80, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite42 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack42 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray42 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite42), new XRect(105 + HorizontalOffset, yValue + VerticalOffset, 190, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                            // An item that is not factor-priced gets an [Optional] prefix on its
                            // description. The description column is 190 points wide, and tf wraps
                            // text inside its rectangle.
                            var labelText2 = string.Format("{0}", item.ProductDesc);
                            if (!IsForFactor)
                            {
                                labelText2 = string.Format("[Optional] {0}", item.ProductDesc);
                            }

                            if (!IsForFactor) xBlack42 = xGray42;
                            if (DisplayFootnote && item.NonPDItem) xBlack42 = xTbNonKCD_ForegroundColor;

                            tf.DrawString(labelText2, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack42), new XRect(105 + HorizontalOffset, yValue + VerticalOffset, 190, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite44 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack44 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray44 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite44), new XRect(300 + HorizontalOffset, yValue + VerticalOffset, 25, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                            if (!IsForFactor) xBlack44 = xGray44;
                            if (DisplayFootnote && item.NonPDItem) xBlack44 = xTbNonKCD_ForegroundColor;

                            tf.DrawString(item.Qty.ToString(), IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack44), new XRect(300 + HorizontalOffset, yValue + VerticalOffset, 25, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite46 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack46 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray46 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite46), new XRect(330 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                            // The list price is the unit price plus any override, before discount.
                            // For example, 200 plus 50 shows as 250.
                            string ListPrice = Numbers.ConvertToCurrencyText((item.UnitPrice + item.PriceOverride));

                            if (!IsForFactor) xBlack46 = xGray46;
                            if (DisplayFootnote && item.NonPDItem) xBlack46 = xTbNonKCD_ForegroundColor;
                            tf.DrawString(ListPrice, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack46), new XRect(330 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite48 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack48 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray48 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite48), new XRect(405 + HorizontalOffset, yValue + VerticalOffset, 30, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;

                            if (!IsForFactor) xBlack48 = xGray48;
                            if (DisplayFootnote && item.NonPDItem) xBlack48 = xTbNonKCD_ForegroundColor;

                            // DiscountPercent is printed exactly as stored. The price arithmetic
                            // below uses the separate Discount field.
                            tf.DrawString(item.DiscountPercent, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack48), new XRect(405 + HorizontalOffset, yValue + VerticalOffset, 30, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite50 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack50 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray50 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite50), new XRect(445 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                            // The discounted unit price is (UnitPrice + PriceOverride) * (100 -
                            // Discount) / 100, with the division applied last. With 250 and a
                            // Discount of 10, that is 250 * 90 / 100 = 225.
                            var priceEA = ((item.UnitPrice + item.PriceOverride) * (100 - item.Discount) / 100);
                            string priceDisplay = Numbers.ConvertToCurrencyText(priceEA);
                            if (!IsForFactor) xBlack50 = xGray50;
                            if (DisplayFootnote && item.NonPDItem) xBlack50 = xTbNonKCD_ForegroundColor;

                            tf.DrawString(priceDisplay, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack50), new XRect(445 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            XColor xClearWhite54 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            XColor xBlack54 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            XColor xGray54 = new XColor { A = 255, R = 154, G = 154, B = 154 };
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite54), new XRect(523 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                            // Computes the same discounted price again and multiplies it by Qty
                            // for the extended price. For example, 225 * 3 = 675.
                            var priceEA2 = ((item.UnitPrice + item.PriceOverride) * (100 - item.Discount) / 100);
                            string priceDisplay2 = Numbers.ConvertToCurrencyText(priceEA2 * item.Qty);

                            if (!IsForFactor) xBlack54 = xGray54;
                            if (DisplayFootnote && item.NonPDItem) xBlack54 = xTbNonKCD_ForegroundColor;

                            tf.DrawString(priceDisplay2, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack54), new XRect(523 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                            // Every item takes exactly one LineItemVSpacing step, whether or not
                            // its description wraps.
                            yValue += LineItemVSpacing;
                        }
                        #endregion

                        #region Second List Continues
                        // Optional items print only on the last page, only when that page's factor
                        // slice is not full, and only when the slice plus all optional items fit
                        // within MaxLinesPerAdditionalPage. With room for 30 and a last slice of
                        // 25, five optional items qualify, but six do not, and then none of them
                        // are drawn by this method.
                        if (subitems1.Count() < MaxLinesPerAdditionalPage
                            && subitems1.Count() + ods2.Count() <= MaxLinesPerAdditionalPage 
                            && i == TotalPages2)
                        {
                            // Drawn directly below the factor items, continuing from the current
                            // yValue.
                            foreach (var item in ods2)
                            {
                                bool IsForFactor = true;
                                // ods2 holds only items with FactorPrice false, so IsForFactor is
                                // false for each of them. The C8i font and the [Optional] prefix
                                // therefore apply to every row here.
                                if (item.FactorPrice == false) IsForFactor = false;

                                XColor xClearWhite40 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack40 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray40 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                // In this loop the model number is not switched to gray. It stays
                                // black or takes the footnote color, while the remaining columns
                                // choose their brush through the IsForFactor test inside each
                                // DrawString call.
                                if (DisplayFootnote && item.NonPDItem) xBlack40 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite40), new XRect(15 + HorizontalOffset, yValue + VerticalOffset, 80, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                                var labelText = (DisplayFootnote && item.NonPDItem) ? string.Format("**{0}", item.ProductNum) : item.ProductNum;
                                tf.DrawString(labelText, IsForFactor ? xFont_C8 : xFont_C8i, new XSolidBrush(xBlack40), new XRect(15 + HorizontalOffset, yValue + VerticalOffset, 80, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite42 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack42 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray42 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack42 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite42), new XRect(105 + HorizontalOffset, yValue + VerticalOffset, 190, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;

                                var labelText2 = string.Format("{0}", item.ProductDesc);
                                if (!IsForFactor)
                                {
                                    labelText2 = string.Format("[Optional] {0}", item.ProductDesc);
                                }

                                // The IsForFactor test in the brush argument decides this color.
                                // Because IsForFactor is false here, the gray brush is passed.
                                tf.DrawString(labelText2, IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack42) : new XSolidBrush(xGray42), new XRect(105 + HorizontalOffset, yValue + VerticalOffset, 190, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite44 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack44 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray44 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack44 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite44), new XRect(300 + HorizontalOffset, yValue + VerticalOffset, 25, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                                tf.DrawString(item.Qty.ToString(), IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack44) : new XSolidBrush(xGray44), new XRect(300 + HorizontalOffset, yValue + VerticalOffset, 25, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite46 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack46 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray46 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack46 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite46), new XRect(330 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                                // Uses the same list-price and discount arithmetic as the factor
                                // loop, so both lists show matching figures for identical inputs.
                                string ListPrice = Numbers.ConvertToCurrencyText((item.UnitPrice + item.PriceOverride));

                                tf.DrawString(ListPrice, IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack46) : new XSolidBrush(xGray46), new XRect(330 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite48 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack48 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray48 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack48 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite48), new XRect(405 + HorizontalOffset, yValue + VerticalOffset, 30, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Center;
                                tf.DrawString(item.DiscountPercent, IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack48) : new XSolidBrush(xGray48), new XRect(405 + HorizontalOffset, yValue + VerticalOffset, 30, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite50 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack50 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray50 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack50 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite50), new XRect(445 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                                var priceEA = ((item.UnitPrice + item.PriceOverride) * (100 - item.Discount) / 100);
                                string priceDisplay = Numbers.ConvertToCurrencyText(priceEA);

                                tf.DrawString(priceDisplay, IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack50) : new XSolidBrush(xGray50), new XRect(445 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                XColor xClearWhite54 = new XColor { A = 0, R = 255, G = 255, B = 255 };
                                XColor xBlack54 = new XColor { A = 255, R = 0, G = 0, B = 0 };
                                XColor xGray54 = new XColor { A = 255, R = 154, G = 154, B = 154 };

                                if (DisplayFootnote && item.NonPDItem) xBlack54 = xTbNonKCD_ForegroundColor;

                                gfx.DrawRectangle(new XSolidBrush(xClearWhite54), new XRect(523 + HorizontalOffset, yValue + VerticalOffset, 70, 16));
                                tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Right;

                                var priceEA2 = ((item.UnitPrice + item.PriceOverride) * (100 - item.Discount) / 100);
                                string priceDisplay2 = Numbers.ConvertToCurrencyText(priceEA2 * item.Qty);

                                tf.DrawString(priceDisplay2, IsForFactor ? xFont_C8 : xFont_C8i, IsForFactor ? new XSolidBrush(xBlack54) : new XSolidBrush(xGray54), new XRect(523 + HorizontalOffset, yValue + VerticalOffset, 70, 16), PdfSharp.Drawing.XStringFormats.TopLeft);

                                // yValue keeps advancing after the factor slice. The fit check
                                // above keeps the total row count within one page's allowance.
                                yValue += LineItemVSpacing;

                            }
                        }
                        #endregion

                        // The footnote appears only when the order raised DisplayFootnote and this
                        // page's factor slice contained a NonPDItem. The non-short-circuit & on
                        // two bools gives the same result as &&. It is drawn as two lines of RGB
                        // 0, 90, 255 text at y 695 and y 705 near the right edge.
                        if (DisplayFootnote & Non_PDI)
                        {
                            // Reuses the variables from the address label. The header text was
                            // already drawn with the earlier values, so reassigning them here
                            // leaves it unchanged.
                            xClearWhite21 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                            xBlack21 = new XColor { A = 255, R = 0, G = 90, B = 255 };
                            var tfFontNote = new XFont("Arial", 9d, XFontStyleEx.Regular);
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite21), new XRect(450 + HorizontalOffset, 695 + VerticalOffset, 150, 10));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            tf.DrawString("** Blue line items will not be present", tfFontNote, new XSolidBrush(xBlack21), new XRect(450 + HorizontalOffset, 695 + VerticalOffset, 150, 10), PdfSharp.Drawing.XStringFormats.TopLeft);

                            xClearWhite19 = new XColor { A = 255, R = 255, G = 255, B = 255 };
                            xBlack19 = new XColor { A = 255, R = 0, G = 90, B = 255 };
                            var tfFontNote2 = new XFont("Arial", 9d, XFontStyleEx.Regular);
                            gfx.DrawRectangle(new XSolidBrush(xClearWhite19), new XRect(460 + HorizontalOffset, 705 + VerticalOffset, 150, 10));
                            tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
                            tf.DrawString("in the audited KCD.", tfFontNote2, new XSolidBrush(xBlack19), new XRect(460 + HorizontalOffset, 705 + VerticalOffset, 150, 10), PdfSharp.Drawing.XStringFormats.TopLeft);
                        }

                        // A page reaches the returned list only after every step above has
                        // finished without an exception.
                        pages.Add(page);
                    }
                    catch (Exception ex)
                    {
                        // A drawing failure writes to the console, removes the page from the
                        // document and passes the error on to the caller.
                        Console.WriteLine(ex.Message);
                        // Only the failing page is removed. Pages finished on earlier passes of
                        // this call stay in the document, even though the exception means this
                        // method's list is never returned to the caller.
                        document.Pages.Remove(page);
                        throw;
                    }
                }
            }

            // Pages are in pass order, which is also their printed page order.
            return pages;
        }

    }
}
