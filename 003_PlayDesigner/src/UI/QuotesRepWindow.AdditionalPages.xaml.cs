/*
 * Builds the continuation pages of a PDF price quote with PdfSharp: one page for each quote page
 * after the first, returned in the order drawn. Each page repeats the logo, letterhead, header
 * boxes, column titles, footnotes and a page number. It then draws the next slice of the order's
 * factored line items, sorted by SortOrder, starting where the first page's MaxLinesPerFirstPage
 * rows end. Optional (non-factored) items are appended only on the last continuation page, and
 * only when they fit beside that page's factored rows. If no logo file is found locally, the logo
 * is fetched over SFTP on the window's UI thread before drawing. Fonts, line limits, spacing, the
 * non-KCD colour and the current order come from other members of the partial QuotesRepWindow
 * class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Point = System.Windows.Point;
using PlayDesigner.UI;
using static PlayDesigner.UI.QuotesWindow;

namespace PlayDesigner.UI
{
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Interaction logic for QuotesRepWindow.xaml
    /// </summary>
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// Adds TotalPages - 1 pages to document and returns them in the same order. When
        /// TotalPages is 1 or less, nothing is added and the list comes back empty. Line items are
        /// read from _CurrentOrder, while the project name, project number, quote date and quote
        /// number printed in the header come from the order parameter. ShowDates is not read here,
        /// so the quote date is always printed.
        /// </summary>
        private List<PdfPage> CreatePriceQuote_AdditionalPage(PdfDocument document, Order order, Boolean ShowDates, Int32 TotalPages)
        {
            // Holds only the pages whose drawing finished without an exception; see the catch at
            // the end of the loop body.
            List<PdfPage> NewPages = new List<PdfPage>();

            // ---------------------------------------------------
            // I. ADDITIONAL PAGE(S)
            // ---------------------------------------------------

            Int32 AdditionalPagesNeeded = TotalPages - 1;
            if (AdditionalPagesNeeded > 0)
            {
                // PageNum counts continuation pages from 1. Quote page 1 is never drawn here; it
                // is PageNum 0 in the skip arithmetic below.
                for (Int32 PageNum = 1; PageNum <= AdditionalPagesNeeded; PageNum++)
                {
                    // Both lists are deferred LINQ queries over the order details dictionary. They
                    // are rebuilt on each pass of the loop and re-evaluated every time they are
                    // enumerated or counted below, rather than stored once.
                    IOrderedEnumerable<OrderDetail> OrderDetailList1 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == true).OrderBy(od => od.SortOrder);
                    // Optional items, sorted the same way. They are never split across pages; they
                    // are appended only to the last continuation page, and only when all of them
                    // fit there.
                    IOrderedEnumerable<OrderDetail> OrderDetailList2 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);

                    // Set only while drawing this page's factored rows. At the end of the page it
                    // decides, together with FirstReport, whether the blue ** footnote is drawn.
                    bool ItemsHaveNonPDItems = false;

                    // Skips the rows printed on the first page plus those printed on earlier
                    // continuation pages. Example with MaxLinesPerFirstPage 20 and
                    // MaxLinesPerAdditionalPage 30: PageNum 1 skips 20 and takes rows 21 to 50,
                    // and PageNum 2 skips 50 and takes rows 51 to 80. Near the end of the list,
                    // Take yields fewer rows or none, and the page still gets its full header and
                    // footer.
                    IEnumerable<OrderDetail> odList = OrderDetailList1.Skip((MaxLinesPerFirstPage) + ((PageNum - 1) * MaxLinesPerAdditionalPage)).Take(MaxLinesPerAdditionalPage);
                    // The page is appended to document before any drawing. If the try block below
                    // throws, the page stays in the document but is left out of NewPages.
                    PdfPage page = document.AddPage();

                    try
                    {
                        Double horizontalOffset = 72d;
                        // 612 by 792 points is US Letter (8.5 by 11 inches at 72 points per inch).
                        // Every hard-coded coordinate on this page assumes that size, measured
                        // from the top-left corner.
                        page.Width = 612.00;
                        page.Height = 792.00;
                        // One XGraphics and one XTextFormatter serve the whole page. tf.Alignment
                        // is set again before each DrawString because the formatter keeps whatever
                        // alignment was last assigned.
                        XGraphics gfx = XGraphics.FromPdfPage(page);
                        XTextFormatter tf = new XTextFormatter(gfx);

                        // ----------------------
                        // Logo & Customer Locator
                        // ----------------------
                        double HAdjustment = 0;
                        // Both adjustments are added to every x and y drawn on the page, so
                        // changing them shifts the whole layout together. At zero, the literal
                        // coordinates are used as written.
                        double VAdjustment = 0;

                        // Users whose UserClass is not QUAVIVAN, compared without regard to case,
                        // get the rep logo. Only that class gets the Quavivan logo.
                        string logoFilename = ((PDU.Instance.UserClass.ToUpper() != "QUAVIVAN") ? LogoFilename_Reps : LogoFilename_Quavivan);

                        // Default logo location under the local application data folder. It is the
                        // same directory that localImagesFolder names below.
                        String ProductLogoFilename = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + logoFilename;
                        // Users whose UserType is not REP (compared in upper case) use the copy in
                        // the main window's support folder when that file exists. Reps, and anyone
                        // without that copy, keep the local application data path.
                        if (PDU.Instance.UserType.ToUpper() != "REP" && File.Exists(_MainWindow.SupportPath + "IMAGES\\" + logoFilename))
                            ProductLogoFilename = _MainWindow.SupportPath + "IMAGES\\" + logoFilename;

                        // Download target for a missing logo. It matches the directory of the
                        // default ProductLogoFilename, so a successful download makes the second
                        // File.Exists check find the file.
                        var localImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";

                        // Reached only when neither the chosen support-folder copy nor the local
                        // copy exists.
                        if (!File.Exists(ProductLogoFilename))
                        {
                            // Dispatcher.Invoke runs the delegate on the window's UI thread and
                            // blocks until it finishes, so the download has completed or failed
                            // before the existence check below. The Background priority only
                            // queues it behind pending higher-priority dispatcher work.
                            this.Dispatcher.Invoke(() =>
                            {
                                var userName = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                                var password = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                                // Only the host name is stored encrypted; it is decrypted with the
                                // configured salt. The user name and password are passed on
                                // exactly as read from the settings.
                                var hostname = PlayDesigner.Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);

                                // Port 22 is the standard SSH/SFTP port.
                                SFTPCredentials creds = new SFTPCredentials()
                                {
                                    Host = hostname,
                                    Port = 22,
                                    UserName = userName,
                                    Password = password
                                };

                                // Fetches logoFilename from the remote root folder "/" into
                                // localImagesFolder. The returned flag is used only to decide
                                // whether to beep.
                                var result = SFTPTransfer.SFTPDownloadFile(creds, logoFilename, "/", localImagesFolder);

                                // Audible confirmation on success. A failed download gives no
                                // signal; the page is then drawn without a logo.
                                if (result)
                                    PlayDesigner.Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                            }, System.Windows.Threading.DispatcherPriority.Background);

                        }

                        // Checked again because the download may have failed. Without this check,
                        // XImage.FromFile would throw, the catch would run, and this page would be
                        // dropped from the returned list.
                        if (File.Exists(ProductLogoFilename))
                        {
                            XImage xlogo = XImage.FromFile(ProductLogoFilename);
                            // Drawn at the top-left corner (10, 10) and scaled to about 160 by 38
                            // points, whatever the image's own pixel size.
                            gfx.DrawImage(xlogo, (10.00d + HAdjustment), (10.00d + VAdjustment), 160.008223214495d, 38.0019530134426d);
                        }

                        XColor newWhiteColor = new XColor() { A = 255.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };            // ***
                        XPen newBlackPen = new XPen(newBlackColor, 1.25d);
                        // Bordered white frame running from y 155 down to y 685 behind the line
                        // item rows. It is drawn before the rows so the row text lands on top of
                        // it.
                        XRect xr1 = new XRect((10.00d + HAdjustment), (155.00d + VAdjustment), (590.00), (530.00));
                        gfx.DrawRectangle(newBlackPen, new XSolidBrush(newWhiteColor), xr1);

                        XColor newWhiteColor2 = new XColor() { A = 255.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor2 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };            // ***
                        XPen newBlackPen2 = new XPen(newBlackColor2, 1.25d);
                        // Together with the next three boxes, this forms a two-by-two grid at the
                        // upper right. Columns sit at x 380 and 489, each 110 wide, so they
                        // overlap by one point. Rows sit at y 40 (40 tall) and y 79 (30 tall). The
                        // quote date, quote number and project number labels and values below are
                        // positioned inside this grid.
                        XRect xr8 = new XRect((380.00d + HAdjustment), (40.00d + VAdjustment), (110.00), (40.00));
                        gfx.DrawRectangle(newBlackPen2, new XSolidBrush(newWhiteColor2), xr8);

                        XColor newWhiteColor3 = new XColor() { A = 255.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };            // ***
                        XPen newBlackPen3 = new XPen(newBlackColor3, 1.25d);
                        // Upper right box of the grid, holding the Quote No. label and value.
                        XRect xr9 = new XRect((489.00d + HAdjustment), (40.00d + VAdjustment), (110.00), (40.00));
                        gfx.DrawRectangle(newBlackPen3, new XSolidBrush(newWhiteColor3), xr9);

                        XColor newWhiteColor10 = new XColor() { A = 255.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor10 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };            // ***
                        XPen newBlackPen4 = new XPen(newBlackColor10, 1.25d);
                        // Lower left box of the grid, holding the Project Number label.
                        XRect xr10 = new XRect((380.00d + HAdjustment), (79.00d + VAdjustment), (110.00), (30.00));
                        gfx.DrawRectangle(newBlackPen4, new XSolidBrush(newWhiteColor10), xr10);

                        XColor newWhiteColor5 = new XColor() { A = 255.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor5 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };            // ***
                        XPen newBlackPen5 = new XPen(newBlackColor5, 1.25d);
                        XRect xr11 = new XRect((489.00d + HAdjustment), (79.00d + VAdjustment), (110.00), (30.00));
                        gfx.DrawRectangle(newBlackPen5, new XSolidBrush(newWhiteColor5), xr11);

                        // 2nd row header bar
                        XColor newWhiteColor8 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor8 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Header x positions line up with the row cells drawn later: Model# 10 and
                        // 15, description 105, Qty 300, List Price 325 and 330, Disc. % 395 and
                        // 405, Disc. Price Ea. 445, Ext. Price 523. Moving a header without its
                        // cells misaligns the table.
                        XRect xr37 = new XRect((10.00d + HAdjustment), (138.00d + VAdjustment), (85.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor8), xr37);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Model#", xFont_A10B, new XSolidBrush(newBlackColor8), xr37, XStringFormats.TopLeft);

                        // Product Description header bar
                        XColor newWhiteColor9 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor9 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // The description column is 175 wide here, while its row cells are 190
                        // wide and reach to x 295, just short of the Qty column at 300.
                        XRect xr81 = new XRect((105.00d + HAdjustment), (138.00d + VAdjustment), (175.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor9), xr81);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(newBlackColor9), xr81, XStringFormats.TopLeft);

                        // List $ Header bar
                        XColor newWhiteColor13 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor13 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Right-aligned so it lines up with the right-aligned unit prices beneath
                        // it.
                        XRect xr115 = new XRect((325.00d + HAdjustment), (138.00d + VAdjustment), (70.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor13), xr115);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("List Price", xFont_A10B, new XSolidBrush(newBlackColor13), xr115, XStringFormats.TopLeft);

                        // style bar
                        XColor newWhiteColor17 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor17 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Title drawn in the 18-point bold font at the top right, above the grid
                        // of header boxes.
                        XRect xr161 = new XRect((430.00d + HAdjustment), (10.00d + VAdjustment), (170.00), (26));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor17), xr161);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("PRICE QUOTATION", xFont_A18B, new XSolidBrush(newBlackColor17), xr161, XStringFormats.TopLeft);

                        // Disc. % Header bar
                        XColor newWhiteColor19 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor19 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Centered over the discount percent cells, which are also centered.
                        XRect xr179 = new XRect((395.00d + HAdjustment), (138.00d + VAdjustment), (40.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor19), xr179);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(newBlackColor19), xr179, XStringFormats.TopLeft);

                        // Qty Header bar
                        XColor newWhiteColor22 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor22 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // A narrow 25-point column, so only short quantities fit on one line.
                        XRect xr211 = new XRect((300.00d + HAdjustment), (138.00d + VAdjustment), (25.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor22), xr211);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Qty", xFont_A10B, new XSolidBrush(newBlackColor22), xr211, XStringFormats.TopLeft);

                        // Ext. Price Header bar
                        XColor newWhiteColor26 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor26 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Right-aligned to match the extended totals, whose cells end at x 593.
                        XRect xr249 = new XRect((523.00d + HAdjustment), (138.00d + VAdjustment), (70.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor26), xr249);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(newBlackColor26), xr249, XStringFormats.TopLeft);

                        // quote #
                        XColor newWhiteColor33 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor33 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Label in the upper right grid box. Its value is drawn at y 62 beneath
                        // it, still inside the same box.
                        XRect xr315 = new XRect((500.00d + HAdjustment), (45.00d + VAdjustment), (90.00), (16.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor33), xr315);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(newBlackColor33), xr315, XStringFormats.TopLeft);

                        // quote date
                        XColor newWhiteColor2a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor2a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Label in the upper left grid box, with the date value drawn at y 62
                        // beneath it.
                        XRect xr316 = new XRect((387.00d + HAdjustment), (45.00d + VAdjustment), (90.00), (16.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor2a), xr316);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(newBlackColor2a), xr316, XStringFormats.TopLeft);

                        // project #
                        XColor newWhiteColor32 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor32 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Label in the lower left grid box. Its value is drawn at x 500, which
                        // falls in the lower right box.
                        XRect xr314 = new XRect((387.00d + HAdjustment), (86.00d + VAdjustment), (95.00), (16.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor32), xr314);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(newBlackColor32), xr314, XStringFormats.TopLeft);

                        // Tel Fax
                        XColor newWhiteColor40 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 }; // ***
                        XColor newBlackColor40 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 }; // ***
                        // Letterhead line at y 80, the lowest of three text lines stacked under
                        // the logo.
                        XRect xr325 = new XRect((10.00d + HAdjustment), (80.00d + VAdjustment), (290.00), (18.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor40), xr325);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(newBlackColor40), xr325, XStringFormats.TopLeft);

                        // Disc. Price Ea. Header bar
                        XColor newWhiteColor6a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108h = new XRect((445.00d + HAdjustment), (138.00d + VAdjustment), (70.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6a), xr108h);
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(newBlackColor6a), xr108h, XStringFormats.TopLeft);

                        // Asterisk * notes
                        XColor newWhiteColor6b = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6b = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // The six footnotes start at y 695, ten points below the bottom of the
                        // framed box, and step down by 10 points each to y 745. Each is drawn into
                        // a 10-point-tall strip 590 wide.
                        XRect xr108i = new XRect((10.00d + HAdjustment), (695.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6b), xr108i);
                        tf.Alignment = XParagraphAlignment.Left;

                        // Nine-point regular font, shared by all the footnotes and the closing
                        // notice.
                        tf.DrawString("* This price quote is valid for 30 days from the date but only up to the end of the fiscal year.", xFont_A9, new XSolidBrush(newBlackColor6b), xr108i, XStringFormats.TopLeft);

                        XColor newWhiteColor6c = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6c = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108c = new XRect((10.00d + HAdjustment), (705.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6c), xr108c);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Second footnote strip, at y 705.
                        tf.DrawString("* All quoted pricing issued in the previous year is invalid at the beginning of the new year.", xFont_A9, new XSolidBrush(newBlackColor6c), xr108c, XStringFormats.TopLeft);

                        XColor newWhiteColor6d = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6d = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108d = new XRect((10.00d + HAdjustment), (715.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6d), xr108d);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Third footnote strip, at y 715.
                        tf.DrawString("* Online orders must be submitted with a PlayDesigner KCD file. Only Structure tabs must be locked.", xFont_A9, new XSolidBrush(newBlackColor6d), xr108d, XStringFormats.TopLeft);

                        XColor newWhiteColor6e = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6e = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108e = new XRect((10.00d + HAdjustment), (725.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6e), xr108e);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Fourth footnote strip, at y 725.
                        tf.DrawString("* Prices may not include shipping, installation, safety surfacing or applicable taxes.", xFont_A9, new XSolidBrush(newBlackColor6e), xr108e, XStringFormats.TopLeft);

                        XColor newWhiteColor6f = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6f = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108f = new XRect((10.00d + HAdjustment), (735.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6f), xr108f);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Fifth footnote strip, at y 735.
                        tf.DrawString("* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.", xFont_A9, new XSolidBrush(newBlackColor6f), xr108f, XStringFormats.TopLeft);

                        XColor newWhiteColor6g = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6g = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        XRect xr108g = new XRect((10.00d + HAdjustment), (745.00d + VAdjustment), (590), (10.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6g), xr108g);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Sixth and last footnote strip, at y 745. This text is the longest, and
                        // XTextFormatter wraps it within the strip's width.
                        tf.DrawString("* Optional item prices are not factored into the quote totals and may not include freight and other charges. Please call for more information.", xFont_A9, new XSolidBrush(newBlackColor6g), xr108g, XStringFormats.TopLeft);


                        XColor newWhiteColor3a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Middle letterhead line at y 65, between the lines at 50 and 80.
                        XRect xr3 = new XRect((10.00d + HAdjustment), (65.00d + VAdjustment), (290.00), (18.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor3a), xr3);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("100 Sample Road", xFont_A10, new XSolidBrush(newBlackColor3a), xr3, XStringFormats.TopLeft);

                        XColor newWhiteColor6 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor6 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Top letterhead line at y 50, just beneath the logo, which ends near y
                        // 48.
                        XRect xr32 = new XRect((10.00d + HAdjustment), (50.00d + VAdjustment), (290.00), (18.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor6), xr32);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(newBlackColor6), xr32, XStringFormats.TopLeft);

                        XColor newWhiteColor11 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor11 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Closing notice across the bottom at y 759, below the last footnote
                        // strip.
                        XRect xr29 = new XRect((10.00d + HAdjustment), (759.00d + VAdjustment), (600.00), (14.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor11), xr29);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(newBlackColor11), xr29, XStringFormats.TopLeft);

                        XColor newWhiteColor3b = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3b = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Project name in 14-point bold across the left half at y 110, between the
                        // letterhead and the column titles.
                        XRect xr34 = new XRect((10.00d + HAdjustment), (110.00d + VAdjustment), (350.00), (23.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor3b), xr34);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(newBlackColor3b), xr34, XStringFormats.TopLeft);

                        XColor newWhiteColor3d = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3d = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Project number value drawn in the lower right grid box, across from its
                        // label in the lower left box.
                        XRect xr36 = new XRect((500.00d + HAdjustment), (88.00d + VAdjustment), (95.00), (16.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor3d), xr36);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(newBlackColor3d), xr36, XStringFormats.TopLeft);

                        XColor newWhiteColor3e = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3e = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Quote date value under its label in the upper left box. It is drawn
                        // whatever ShowDates holds.
                        XRect xr37a = new XRect((387.00d + HAdjustment), (62.00d + VAdjustment), (90.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor3e), xr37a);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(newBlackColor3e), xr37a, XStringFormats.TopLeft);

                        XColor newWhiteColor3f = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor3f = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Quote number value under its label in the upper right box.
                        XRect xr38 = new XRect((500.00d + HAdjustment), (62.00d + VAdjustment), (95.00), (15.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor3f), xr38);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(newBlackColor3f), xr38, XStringFormats.TopLeft);

                        // Works out to PageNum + 1, because AdditionalPagesNeeded is TotalPages -
                        // 1. With TotalPages 4, PageNum 1 prints "Page 2 of 4" and PageNum 3
                        // prints "Page 4 of 4".
                        int printedPageNumber = TotalPages - AdditionalPagesNeeded + PageNum;
                        XColor newWhiteColor2e = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                        XColor newBlackColor2e = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                        // Centered across the foot of the page at y 773, the lowest text on the
                        // page.
                        XRect xr43 = new XRect((10.00d + HAdjustment), (773.00 + VAdjustment), (590.00), (18.00));
                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor2e), xr43);
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString(string.Format("Page {0} of {1}", printedPageNumber, TotalPages), xFont_A10B,
                            new XSolidBrush(newBlackColor2e), xr43, XStringFormats.TopLeft);


                        // True only for an order that is not Loaded and whose current page holds
                        // at least one row that is not a NonPDItem. It is computed separately for
                        // each page, so the ** marking can differ between pages of the same quote.
                        Boolean FirstReport = false;
                        if (!order.Loaded)
                        {
                            // First enumeration of odList on this page. The drawing loop below
                            // runs the query again.
                            foreach (OrderDetail od in odList)
                            {
                                if (!od.NonPDItem)
                                    FirstReport = true;
                            }
                        }

                        // -------------------
                        // order detail lines
                        // -------------------
                        double jog = 161.00;
                        // jog is the top y of the current row. It starts at 161, six points inside
                        // the framed box, and grows by LineItemVSpacing after each row.
                        foreach (OrderDetail od in odList)
                        {
                            // Fixed mirrors FactorPrice. True selects the regular C8 font and
                            // black text; false selects italic C8i and grey.
                            Boolean Fixed = true;
                            if (!od.FactorPrice) Fixed = false;
                            // Any NonPDItem among the factored rows on this page enables the **
                            // footnote, but only when FirstReport is also true.
                            if (od.NonPDItem)
                                ItemsHaveNonPDItems = true;

                            XColor newWhiteColor4 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor4 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                            // Grey used for optional rows.
                            XColor newGreyColor4 = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***

                            XRect xr5 = new XRect((15.00d + HAdjustment), (jog + VAdjustment), (80.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor4), xr5);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The colour is chosen in two steps: grey for optional rows first,
                            // then the non-KCD colour for marked rows. A row that is both ends up
                            // in the non-KCD colour.
                            if (!Fixed) newBlackColor4 = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor4 = xTbNonKCD_ForegroundColor;

                            // Marked rows get a ** prefix on the model number, matching the **
                            // footnote drawn near the bottom of the page.
                            String ProductNumPrecursor = ((FirstReport && od.NonPDItem) ? string.Format("**{0}", od.ProductNum) : od.ProductNum);
                            tf.DrawString(ProductNumPrecursor, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor4), xr5, XStringFormats.TopLeft);

                            XColor newWhiteColor4a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor4a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***

                            // The description cell is 190 wide and 16 tall, one row's height at
                            // the shared font size.
                            XRect xr8a = new XRect((105.00d + HAdjustment), (jog + VAdjustment), (190.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor4a), xr8a);
                            tf.Alignment = XParagraphAlignment.Left;

                            // Rows with FactorPrice false are labelled with an "[Optional]" prefix
                            // before the description.
                            String TextToShow = String.Format("{0}", od.ProductDesc);
                            if (!od.FactorPrice)
                            {
                                TextToShow = String.Format("[Optional] {0}", od.ProductDesc);
                            }
                            if (!Fixed) newBlackColor4a = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor4a = xTbNonKCD_ForegroundColor;

                            tf.DrawString(TextToShow, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor4a), xr8a, XStringFormats.TopLeft);


                            XColor newWhiteColor7a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor7a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                            // Quantity is centered in the 25-wide Qty column.
                            XRect xr27a = new XRect((300.00d + HAdjustment), (jog + VAdjustment), (25.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor7a), xr27a);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!Fixed) newBlackColor7a = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor7a = xTbNonKCD_ForegroundColor;

                            tf.DrawString(od.Qty.ToString(), Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor7a), xr27a, XStringFormats.TopLeft);

                            XColor newWhiteColor7 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor7 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                            // List price cell. It is right-aligned, like its header.
                            XRect xr27 = new XRect((330.00d + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor7), xr27);
                            tf.Alignment = XParagraphAlignment.Right;
                            if (!Fixed) newBlackColor7 = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor7 = xTbNonKCD_ForegroundColor;

                            // The list price shown is UnitPrice plus PriceOverride. The override
                            // is added, not substituted, so an override of zero leaves the unit
                            // price unchanged.
                            String ThisNRC = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                            tf.DrawString(ThisNRC, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor7), xr27, XStringFormats.TopLeft);

                            XColor newWhiteColor5a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor5a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***

                            // Discount percent cell, 30 wide, centered under the Disc. % header.
                            XRect xr24 = new XRect((405.00d + HAdjustment), (jog + VAdjustment), (30.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor5a), xr24);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!Fixed) newBlackColor5a = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor5a = xTbNonKCD_ForegroundColor;

                            // DiscountPercent is printed as stored text, while the price
                            // arithmetic uses the numeric Discount field. The printed percent
                            // matches the printed prices only when the two agree.
                            tf.DrawString(od.DiscountPercent, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor5a), xr24, XStringFormats.TopLeft);

                            XColor newWhiteColor5b = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor5b = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                            XRect xr108a = new XRect((445.00d + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor5b), xr108a);
                            tf.Alignment = XParagraphAlignment.Right;
                            // Discount is a percentage taken off the overridden price. Example:
                            // UnitPrice 200, PriceOverride 50 and Discount 10 give 250 * 90 / 100
                            // = 225. A Discount of 100 gives zero, and anything above 100 gives a
                            // negative price.
                            Double DiscountedPrice = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100);
                            String ThisRowDiscountedPrice = StringHelper.Numbers.ConvertToCurrencyText(DiscountedPrice);
                            if (!Fixed) newBlackColor5b = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor5b = xTbNonKCD_ForegroundColor;

                            tf.DrawString(ThisRowDiscountedPrice, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor5b), xr108a, XStringFormats.TopLeft);

                            XColor newWhiteColor5c = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlackColor5c = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                            // Extended price cell, the rightmost column, ending at x 593.
                            XRect xr108b = new XRect((523.00 + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor5c), xr108b);
                            tf.Alignment = XParagraphAlignment.Right;
                            // Recomputes the same per-unit discounted figure, then multiplies it
                            // by Qty for the line total. Example: 225 * 3 = 675.
                            Double ExtPrice = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100);
                            String ThisRowExtPrice = StringHelper.Numbers.ConvertToCurrencyText(ExtPrice * od.Qty);
                            if (!Fixed) newBlackColor5c = newGreyColor4;
                            if (FirstReport && od.NonPDItem) newBlackColor5c = xTbNonKCD_ForegroundColor;

                            tf.DrawString(ThisRowExtPrice, Fixed ? xFont_C8 : xFont_C8i, new XSolidBrush(newBlackColor5c), xr108b, XStringFormats.TopLeft);

                            // There is no bottom-of-page check while drawing rows.
                            // MaxLinesPerAdditionalPage times LineItemVSpacing, starting from 161,
                            // must keep the rows above the footnotes at y 695.
                            jog += LineItemVSpacing;
                        }

                        // Optional items are considered only when this page's factored rows did
                        // not fill it.
                        if (odList.Count() < MaxLinesPerAdditionalPage)
                        {
                            // The whole optional list must fit beside this page's factored rows.
                            // When it does not fit, no optional item is printed on any
                            // continuation page, since only the last page is checked.
                            if (odList.Count() + OrderDetailList2.Count() <= MaxLinesPerAdditionalPage)
                            {
                                // Only the final continuation page receives the optional rows,
                                // even when an earlier page had room for them.
                                if (PageNum == AdditionalPagesNeeded)
                                {
                                    // These rows continue at the current jog, directly after the
                                    // factored rows. They are never given the ** prefix or the
                                    // non-KCD colour, and they do not set ItemsHaveNonPDItems.
                                    foreach (OrderDetail od in OrderDetailList2)
                                    {
                                        // Every item in OrderDetailList2 has FactorPrice false, so
                                        // Fixed is false here and each row is drawn in italic
                                        // grey.
                                        Boolean Fixed = true;
                                        if (!od.FactorPrice) Fixed = false;
                                        XColor newWhiteColor4 = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor4 = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor4 = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***
                                        // Same cell geometry as the factored rows, so both groups
                                        // share the column layout.
                                        XRect xr5 = new XRect((15.00d + HAdjustment), (jog + VAdjustment), (80.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor4), xr5);
                                        tf.Alignment = XParagraphAlignment.Left;
                                        // The brush is chosen inline here, instead of overwriting
                                        // the black colour as the factored loop does.
                                        tf.DrawString(od.ProductNum, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor4) : new XSolidBrush(newGreyColor4), xr5, XStringFormats.TopLeft);

                                        XColor newWhiteColor4a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor4a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor4a = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***
                                        XRect xr8a = new XRect((105.00d + HAdjustment), (jog + VAdjustment), (190.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor4a), xr8a);
                                        tf.Alignment = XParagraphAlignment.Left;
                                        String TextToShow = String.Format("{0}", od.ProductDesc);
                                        if (!od.FactorPrice)
                                        {
                                            TextToShow = String.Format("[Optional] {0}", od.ProductDesc);
                                        }
                                        // Optional rows always get the "[Optional]" prefix,
                                        // because every item in this list has FactorPrice false.
                                        tf.DrawString(TextToShow, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor4a) : new XSolidBrush(newGreyColor4a), xr8a, XStringFormats.TopLeft);

                                        XColor newWhiteColor7a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor7a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor7a = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***
                                        XRect xr27a = new XRect((300.00d + HAdjustment), (jog + VAdjustment), (25.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor7a), xr27a);
                                        tf.Alignment = XParagraphAlignment.Center;
                                        tf.DrawString(od.Qty.ToString(), Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor7a) : new XSolidBrush(newGreyColor7a), xr27a, XStringFormats.TopLeft);

                                        XColor newWhiteColor7b = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor7b = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor7b = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***

                                        // Unit price cell, including any PriceOverride, matching
                                        // the factored rows.
                                        XRect xr27b = new XRect((330.00d + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor7b), xr27b);
                                        tf.Alignment = XParagraphAlignment.Right;
                                        String ThisNRC1 = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                                        tf.DrawString(ThisNRC1, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor7b) : new XSolidBrush(newGreyColor7b), xr27b, XStringFormats.TopLeft);

                                        XColor newWhiteColor7b_a = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor7b_a = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor7b_a = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***

                                        XRect xr27b_a = new XRect((405.00d + HAdjustment), (jog + VAdjustment), (30.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor7b_a), xr27b_a);
                                        tf.Alignment = XParagraphAlignment.Center;
                                        // The discount percent text is printed as stored, as in
                                        // the factored loop.
                                        tf.DrawString(od.DiscountPercent, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor7b_a) : new XSolidBrush(newGreyColor7b_a), xr27b_a, XStringFormats.TopLeft);

                                        XColor newWhiteColor7b_b = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor7b_b = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor7b_b = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***

                                        XRect xr108cb = new XRect((445.00d + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor7b_b), xr108cb);
                                        tf.Alignment = XParagraphAlignment.Right;
                                        // Same discount formula as the factored rows: (UnitPrice +
                                        // PriceOverride) * (100 - Discount) / 100.
                                        Double CalcDiscount = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100);
                                        String ThisRowDiscountedPr1 = StringHelper.Numbers.ConvertToCurrencyText(CalcDiscount);

                                        tf.DrawString(ThisRowDiscountedPr1, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor7b_b) : new XSolidBrush(newGreyColor7b_b), xr108cb, XStringFormats.TopLeft);

                                        XColor newWhiteColor7b_c = new XColor() { A = 0.00, R = 255, G = 255, B = 255 };      // ***
                                        XColor newBlackColor7b_c = new XColor() { A = 255.00, R = 0, G = 0, B = 0 };       // ***
                                        XColor newGreyColor7b_c = new XColor() { A = 255.00, R = 154, G = 154, B = 154 };       // ***

                                        XRect xr108cc = new XRect((523.00d + HAdjustment), (jog + VAdjustment), (70.00), (16.00));
                                        gfx.DrawRectangle(new XSolidBrush(newWhiteColor7b_c), xr108cc);
                                        tf.Alignment = XParagraphAlignment.Right;
                                        Double CalcDiscount1 = ((od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100);
                                        // Line total is the per-unit discounted price times Qty,
                                        // the same as for factored rows. The optional prefix
                                        // suggests these items are meant to stay out of quote
                                        // totals.
                                        String ThisRowExtPrice1 = StringHelper.Numbers.ConvertToCurrencyText(CalcDiscount1 * od.Qty);
                                        tf.DrawString(ThisRowExtPrice1, Fixed ? xFont_C8 : xFont_C8i, Fixed ? new XSolidBrush(newBlackColor7b_c) : new XSolidBrush(newGreyColor7b_c), xr108cc, XStringFormats.TopLeft);

                                        // Advances past each optional row, with the same spacing
                                        // as the factored rows.
                                        jog += LineItemVSpacing;
                                    }
                                }
                            }
                        }

                        // The two-line blue note is drawn only when this page marks rows with **
                        // and at least one factored row on it was a NonPDItem. Both conditions are
                        // evaluated per page.
                        if (FirstReport && ItemsHaveNonPDItems)
                        {
                            XColor newWhiteColor23 = new XColor() { A = 255, R = 255, G = 255, B = 255 };      // ***
                            // The green component evaluates to 90, giving a blue tone. This is a
                            // separate colour value from xTbNonKCD_ForegroundColor, which is used
                            // for the row text.
                            XColor newBlueColor107 = new XColor() { A = 255, R = 0, G = 0xFF * 90 / 255, B = 255 };        // ***

                            // A 9-point Arial font created here rather than taken from the shared
                            // xFont fields.
                            XFont XFontFN18 = new XFont("Arial", 9, XFontStyleEx.Regular);

                            // Placed at the right end of the first footnote strip (y 695). This
                            // white-filled box is opaque and is drawn after the footnote, so it
                            // covers whatever footnote text reaches past x 450.
                            XRect xr108a = new XRect(450.00d + HAdjustment, 695.00d + VAdjustment, 150, 10.00);
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor23), xr108a);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("** Blue line items will not be present", XFontFN18, new XSolidBrush(newBlueColor107), xr108a, XStringFormats.TopLeft);

                            XColor newWhiteColor23a = new XColor() { A = 255, R = 255, G = 255, B = 255 };      // ***
                            XColor newBlueColor107a = new XColor() { A = 255, R = 0, G = 0xFF * 90 / 255, B = 255 };        // ***

                            XFont XFontFN18a = new XFont("Arial", 9, XFontStyleEx.Regular);

                            // Second line at y 705, indented ten points further, over the right
                            // end of the second footnote strip.
                            XRect xr108b = new XRect(460.00d + HAdjustment, 705.00d + VAdjustment, 150, 10.00);
                            gfx.DrawRectangle(new XSolidBrush(newWhiteColor23a), xr108b);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("in the audited KCD.", XFontFN18a, new XSolidBrush(newBlueColor107a), xr108b, XStringFormats.TopLeft);
                        }

                        // Reached only when every drawing step on this page succeeded.
                        NewPages.Add(page);

                    }
                    catch (Exception e)
                    {
                        // The exception message goes to the console and the loop continues with
                        // the next page. The failed page remains in document but is missing from
                        // NewPages, and the caller is not told.
                        Console.WriteLine(e.Message);
                    }
                }
            }

            // Can be shorter than TotalPages - 1 when a page failed. It is empty when TotalPages
            // is 1 or less.
            return NewPages;
        }
    }
}
