/*
 * Renders the continuation pages of a PDF price quotation with PdfSharp, one US Letter page for
 * each page after the first. The line items are paged by skipping the factored rows that earlier
 * pages already showed. Each page gets the logo, fixed header boxes, column headings, footer
 * notices, a page number, then its slice of factored rows. The logo is fetched over SFTP when it
 * is missing locally. Non-factored rows are added only on the last continuation page, and only
 * when they fit. Layout limits, fonts and CurrentOrder live elsewhere in the partial QuotesWindow
 * class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Ionic.Zip;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PDU = PlayDesigner.Data_Structures.PDU;
using StringHelper;

namespace PlayDesigner.UI
{
    /// <summary>
    ///     Interaction logic for QuotesWindow.xaml
    /// </summary>
    public partial class QuotesWindow : Window
    {
        /// <summary>
        /// Builds pages 2 through TotalPages of the quote and returns them in order. Each page is
        /// attached to document by AddPage before any drawing, so the returned list refers to pages
        /// the document already holds. Header text comes from the order argument, while line items
        /// and their paging are read from CurrentOrder. A TotalPages of 1 or less adds no pages and
        /// returns an empty list.
        /// </summary>
        private List<PdfPage> CreatePriceQuote_AdditionalPage(PdfDocument document,
            Order order,
            bool ShowDates,
            int TotalPages)
        {
            // Holds only pages whose drawing finished. If drawing throws, the page stays in the
            // document but is left out of this list, because the Add at the end of the try block
            // is skipped.
            var additionalPages = new List<PdfPage>();
            // The first page is drawn outside this method, so there is one continuation page fewer
            // than the total; TotalPages = 3 gives 2 pages, printed as pages 2 and 3.
            var totalNumOfAdditionalPages = TotalPages - 1;
            // A count of zero or less skips the loop entirely, so the empty list is returned.
            if (totalNumOfAdditionalPages > 0)
                for (var pageNum = 1; pageNum <= totalNumOfAdditionalPages; pageNum++)
                {
                    // Factored items in SortOrder are the rows that get paged. Both queries are
                    // deferred, so each later Count() or foreach re-reads
                    // CurrentOrder.OrderDetails.
                    var myPriceQuoteAdditional = CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice)
                        .OrderBy(od => od.SortOrder);
                    // Non-factored items in SortOrder; they can appear only on the last
                    // continuation page, under the factored rows.
                    var myPriceQuoteAdditionalNonDetails = CurrentOrder.OrderDetails.Values.Where(od => !od.FactorPrice)
                        .OrderBy(od => od.SortOrder);

                    // Set to true by any row on this page with NonPDItem set; it is declared
                    // inside the loop so the footnote check at the bottom of the page sees only
                    // this page's rows.
                    var containsOptionalItem = false;
                    // The slice skips every factored row shown on the first page and on earlier
                    // continuation pages. With MaxLinesPerFirstPage 20 and
                    // MaxLinesPerAdditionalPage 30, pageNum 1 skips 20 and takes rows 21-50, and
                    // pageNum 2 skips 50 and takes rows 51-80. A final slice past the end simply
                    // holds fewer rows or none.
                    var buffOrderDetail = myPriceQuoteAdditional
                        .Skip(MaxLinesPerFirstPage + (pageNum - 1) * MaxLinesPerAdditionalPage)
                        .Take(MaxLinesPerAdditionalPage);

                    // The page is created and attached before any drawing, so it exists in the
                    // output even when a later step throws.
                    var page = document.AddPage();

                    // Any exception while drawing this page is caught at the end of the block, and
                    // the loop goes on with the next page number.
                    try
                    {
                        var ptsPerInch = 72.0;
                        // 612 x 792 points is 8.5 x 11 inches at 72 points per inch. XGraphics
                        // measures from the top-left corner with y growing downward, so every
                        // rectangle below uses that frame.
                        page.Width = 612;
                        page.Height = 792;
                        // All drawing for this page goes through gfx, and tf lays text out inside
                        // rectangles on top of it. tf.Alignment persists between calls, so it is
                        // set again before each string.
                        var gfx = XGraphics.FromPdfPage(page);
                        var tf = new XTextFormatter(gfx);
                        // primX and primY are added to every rectangle on the page; both stay zero
                        // here, so the layout sits at the literal coordinates.
                        var primX = 0.0;
                        var primY = 0.0;

                        //logo
                        {
                            // The QUAVIVAN user class gets its own logo file. Every other class
                            // uses the reps logo.
                            var logoFilename = Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN"
                                ? LogoFilename_Reps
                                : LogoFilename_Quavivan;

                            // The default logo location is the per-user local application data
                            // images folder, which is also where a downloaded logo is written.
                            var logoPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                           @"\PlayDesigner\SUPPORT\IMAGES\" + logoFilename;

                            // Users whose type is not REP prefer the logo in the application
                            // support folder when that file exists; REP users keep the local
                            // folder path. Both sides are upper-cased first, so the comparison
                            // ignores case.
                            if (Data_Structures.PDU.Instance.UserType.ToUpper() != "REP" &&
                                File.Exists(_MainWindow.SupportPath + @"IMAGES\" + logoFilename))
                                logoPath = _MainWindow.SupportPath + @"IMAGES\" + logoFilename;

                            // Target folder for the download. It is the same folder as the default
                            // logoPath, so a successful download makes the later File.Exists check
                            // pass.
                            var localImagesFolder = Environment.GetFolderPath(
                                                        Environment.SpecialFolder
                                                            .LocalApplicationData) +
                                                    @"\PlayDesigner\SUPPORT\IMAGES\";

                            // download if they don't exist locally
                            if (!File.Exists(logoPath))
                                Dispatcher.Invoke(new Action(() =>
                                {
                                    // Dispatcher.Invoke runs the delegate synchronously on the
                                    // window's dispatcher thread and waits for it, so the download
                                    // has finished before the logo is checked again. The host
                                    // setting is decrypted with the configured Salt; the user name
                                    // and password are passed as read from the config settings.
                                    var sftpUser = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                                    var sftpPassword = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                                    var sftpHost = PlayDesigner.Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host,
                                        _MainWindow.PlayDesignerConfigSettings.Salt);
                                    // Port 22 is the standard SSH/SFTP port.
                                    var sftpCredentials = new SFTPCredentials
                                    { Host = sftpHost, Port = 22, UserName = sftpUser, Password = sftpPassword };

                                    // Requests logoFilename from the server's root directory and
                                    // saves it into localImagesFolder; the boolean result only
                                    // drives the beep below.
                                    var sftpSuccess = SFTPTransfer.SFTPDownloadFile(sftpCredentials,
                                        logoFilename, "/", localImagesFolder);

                                    // The beep only signals a successful download. A failed
                                    // download leaves no file, so the page is drawn without a
                                    // logo.
                                    if (sftpSuccess) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                                }), DispatcherPriority.Background);

                            // Checked again because the download may have just created the file;
                            // when the logo is still missing, nothing is drawn here.
                            if (File.Exists(logoPath))
                            {
                                // XImage.FromFile loads the logo from disk each time a page is
                                // built.
                                var objImage = XImage.FromFile(logoPath);
                                // Drawn at the 10-point top-left margin and scaled to about 160 x
                                // 38 points, whatever the image's own size.
                                gfx.DrawImage(objImage, 10 + primX, 10 + primY, 160.008223214495, 38.0019530134426);
                            }
                        }

                        //****************************************************************
                        //
                        //  Page Layout of Price Quote (XRect of each block)
                        //
                        //****************************************************************

                        XRect XR_PaperAll;// Box around the entire page

                        XRect XR_QuoteDateBox;// Border around Quote Date
                        XRect XR_QuoteNumberBox;// Border around Quote Number
                        XRect XR_ProjectNumberBox;// Border around Project Number header
                        XRect XR_ProjectNumberValueBox;// Border around Project Number

                        XRect XR_ProductHeader;// Box around Product Number
                        XRect XR_DescriptionHeader;// Box around Product Description

                        XRect XR_ExtPriceHeader;// Box around Ext. Price
                        XRect XR_QtyHeader;// Box around Qty
                        XRect XR_DiscountHeader;// Box around Discount
                        XRect XR_ListPriceHeader;// Box around List Price

                        XRect XR_Title;// Price Quote Title
                        XRect XR_CompanySubTitle;// Company Phone and Fax
                        XRect XR_ParentCompany;// Parent company line

                        XRect XR_QuoteNumberHeader;// Box around Quote Number
                        XRect XR_QuoteDateHeader;// Box around Quote Date
                        XRect XR_ProjectNumberHeader;// Box around Project Number

                        XRect XR_QuoteNumberText;// Box around Quote Number
                        XRect XR_QuoteDateText;// Box around Quote Date
                        XRect XR_ProjectNumberText;// Box around Project Number

                        XRect XR_DiscPriceHeader;// Box around Disc. Price Header

                        XRect XR_Compliance0;// Box around Street Address
                        XRect XR_Compliance1;// Box around Quote Expiration Section
                        XRect XR_Compliance2;// Box around Year-End Pricing Notice
                        XRect XR_Compliance3;// Box around KCD Submission Reminder
                        XRect XR_Compliance4;// Box around Excluded Charges Notice
                        XRect XR_Compliance5;// Box around Freight Margin Reminder
                        XRect XR_Compliance6;// Factoring Notice

                        XRect XR_Address1;// Box around Review Disclaimer
                        XRect XR_Address2;// Box around Project Name

                        // Second Page Elements
                        XRect XR_PageNumber;// Box around Page Number

                        // centerY anchors the table. Column headings sit 12 points above it at
                        // y=138 and are subH tall, ending at 153. The table border starts 5 points
                        // below it at y=155.
                        var centerY = 150.0;
                        var subH = 15.0;

                        // The table border runs from y=155 to y=685 and is 590 points wide, ending
                        // just above the first compliance line at 695.
                        XR_PaperAll = new XRect(10 + primX, centerY + 5 + primY, 590, 530);

                        // The quote date and quote number boxes sit side by side from y=40 to 80.
                        // They overlap by one point at x=489-490, so their borders share a line.
                        // The project number label and value boxes repeat that pair from y=79 to
                        // 109, overlapping the upper row by one point.
                        XR_QuoteDateBox = new XRect(380 + primX, 40 + primY, 110, 40);
                        XR_QuoteNumberBox = new XRect(489 + primX, 40 + primY, 110, 40);
                        XR_ProjectNumberBox = new XRect(380 + primX, 79 + primY, 110, 30);
                        XR_ProjectNumberValueBox = new XRect(489 + primX, 79 + primY, 110, 30);

                        // The column headings share one row, and their x positions must line up
                        // with the row cells drawn in the loops below. For example, the Ext. Price
                        // heading and the extended price cell both start at 523 and are 70 wide.
                        XR_ProductHeader = new XRect(10 + primX, centerY - 12 + primY, 85, subH);
                        XR_DescriptionHeader = new XRect(105 + primX, centerY - 12 + primY, 175, subH);
                        // Headings are not created in screen order: the Discount heading and the
                        // Disc. Price Ea. heading are set further down. Together the columns run
                        // 10, 105, 300, 325, 395, 445 and 523 from left to right.
                        XR_ExtPriceHeader = new XRect(523 + primX, centerY - 12 + primY, 70, subH);
                        XR_QtyHeader = new XRect(300 + primX, centerY - 12 + primY, 25, subH);
                        XR_ListPriceHeader = new XRect(325 + primX, centerY - 12 + primY, 70, subH);

                        // The title sits at the top right, from x=430 to 600, above the date and
                        // number boxes that start at y=40.
                        XR_Title = new XRect(430 + primX, 10 + primY, 170, 26);

                        // The Discount heading spans x=395 to 435, between List Price (325-395)
                        // and the discounted price column at 445.
                        XR_DiscountHeader = new XRect(395 + primX, centerY - 12 + primY, 40, subH);

                        XR_CompanySubTitle = new XRect(10 + primX, 80 + primY, 290, 18);
                        // Six notice lines stack 10 points apart from y=695 to 755. Each is 10
                        // points high and 590 wide, sharing the left edge of the table border.
                        XR_Compliance1 = new XRect(10 + primX, 695 + primY, 590, 10);
                        XR_Compliance2 = new XRect(10 + primX, 705 + primY, 590, 10);
                        XR_Compliance3 = new XRect(10 + primX, 715 + primY, 590, 10);
                        XR_Compliance4 = new XRect(10 + primX, 725 + primY, 590, 10);
                        XR_Compliance5 = new XRect(10 + primX, 735 + primY, 590, 10);
                        XR_Compliance6 = new XRect(10 + primX, 745 + primY, 590, 10);

                        // Quote labels sit at y=45, five points inside the upper boxes that start
                        // at y=40. The project number label sits at y=86 inside the left lower
                        // box.
                        XR_QuoteNumberHeader = new XRect(500 + primX, 45 + primY, 90, 16);
                        XR_QuoteDateHeader = new XRect(387 + primX, 45 + primY, 90, 16);
                        XR_ProjectNumberHeader = new XRect(387 + primX, 86 + primY, 95, 16);

                        // Values sit under their labels at y=62 in the upper boxes. The project
                        // number value goes in the right lower box at x=500, y=88.
                        XR_QuoteNumberText = new XRect(500 + primX, 62 + primY, 95, 15);
                        XR_QuoteDateText = new XRect(387 + primX, 62 + primY, 90, 15);
                        XR_ProjectNumberText = new XRect(500 + primX, 88 + primY, 95, 16);
                        XR_DiscPriceHeader = new XRect(445 + primX, centerY - 12 + primY, 70, subH);

                        // The company lines run down the left side under the logo: parent line at
                        // y=50, street line at y=65 and contact line at y=80.
                        XR_Compliance0 = new XRect(10 + primX, 65 + primY, 290, 18);
                        XR_ParentCompany = new XRect(10 + primX, 50 + primY, 290, 18);

                        // The disclaimer line at y=759 is 600 points wide, wider than the 590 used
                        // elsewhere. It sits just below the last notice line, which ends at 755.
                        XR_Address1 = new XRect(10 + primX, 759 + primY, 600, 14);
                        // The project name block at y=110 is 23 points tall, ending at 133, just
                        // above the column headings at 138.
                        XR_Address2 = new XRect(10 + primX, 110 + primY, 350, 23);

                        // The page number bar at y=773 is the lowest element, ending at 791, one
                        // point inside the 792-point page height.
                        XR_PageNumber = new XRect(10 + primX, 773 + primY, 590, 18);

                        // Draw Text
                        {
                            // An opaque white fill with a 1.25-point black pen gives these boxes a
                            // white background and a border. The text blocks further down use
                            // white with alpha 0, so their DrawRectangle calls leave nothing
                            // visible.
                            var whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            var blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};

                            // The pen and brush are built before the rectangles, and each box is
                            // drawn before any label that lands on it, so the labels end up on
                            // top.
                            var borderSize = new XPen(blackBorder, 1.25);
                            //Paper border
                            gfx.DrawRectangle(borderSize, new XSolidBrush(whiteBorder), XR_PaperAll);

                            //Quote date border
                            var XR_color = new XColor {A = 255, R = 255, G = 255, B = 255};
                            var Brd_color = new XColor {A = 255, R = 0, G = 0, B = 0};
                            var Brd = new XPen(Brd_color, 1.25);

                            // Each of the four header boxes is drawn with a freshly built but
                            // identical black pen and white brush.
                            gfx.DrawRectangle(Brd, new XSolidBrush(XR_color), XR_QuoteDateBox);
                            //Quote number border
                            whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            borderSize = new XPen(blackBorder, 1.25);
                            gfx.DrawRectangle(borderSize, new XSolidBrush(whiteBorder), XR_QuoteNumberBox);
                            //Project number header border
                            whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            borderSize = new XPen(blackBorder, 1.25);
                            gfx.DrawRectangle(borderSize, new XSolidBrush(whiteBorder), XR_ProjectNumberBox);

                            //Project number border
                            whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            borderSize = new XPen(blackBorder, 1.25);
                            gfx.DrawRectangle(borderSize, new XSolidBrush(whiteBorder), XR_ProjectNumberValueBox);

                            //Model Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            // With alpha 0 this rectangle is invisible; only the heading string
                            // drawn into it shows.
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProductHeader);
                            // Text headings are left-aligned. Money headings switch to Right and
                            // the Disc. % and Qty headings to Center, matching how the row values
                            // are aligned.
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("Model#", xFont_A10B, new XSolidBrush(blackBorder), XR_ProductHeader,
                                XStringFormats.TopLeft);

                            //Description Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_DescriptionHeader);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_DescriptionHeader, XStringFormats.TopLeft);

                            //List Price Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ListPriceHeader);
                            // Right alignment keeps the heading flush with the right-aligned list
                            // prices drawn beneath it.
                            tf.Alignment = XParagraphAlignment.Right;
                            tf.DrawString("List Price", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_ListPriceHeader, XStringFormats.TopLeft);

                            //Title
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Title);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The title uses its own font, xFont_A18B, unlike the column headings,
                            // which all use xFont_A10B.
                            tf.DrawString("PRICE QUOTATION", xFont_A18B, new XSolidBrush(blackBorder),
                                XR_Title, XStringFormats.TopLeft);

                            //Disc Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_DiscountHeader);
                            // Disc. % and Qty are centered because their row values are drawn
                            // centered too.
                            tf.Alignment = XParagraphAlignment.Center;
                            tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_DiscountHeader, XStringFormats.TopLeft);

                            //Qty Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_QtyHeader);
                            tf.Alignment = XParagraphAlignment.Center;
                            tf.DrawString("Qty", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_QtyHeader, XStringFormats.TopLeft);

                            //Ext Price Col Header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ExtPriceHeader);
                            tf.Alignment = XParagraphAlignment.Right;
                            // Ext. Price is right-aligned over the right-aligned extended price
                            // cell at the same x and width.
                            tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_ExtPriceHeader, XStringFormats.TopLeft);

                            //Quote number header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_QuoteNumberHeader);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_QuoteNumberHeader, XStringFormats.TopLeft);

                            //Quote date header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_QuoteDateHeader);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_QuoteDateHeader, XStringFormats.TopLeft);


                            //Project number header
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProjectNumberHeader);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_ProjectNumberHeader, XStringFormats.TopLeft);

                            //Phone and fax
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_CompanySubTitle);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The contact line is fixed text and is the same on every page and for
                            // every user class.
                            tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10,
                                new XSolidBrush(blackBorder), XR_CompanySubTitle,
                                XStringFormats.TopLeft);

                            //DISC PRICE TEXT
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            // The Disc. Price Ea. heading covers x=445 to 515, the same span as
                            // the per-row discounted price cell.
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_DiscPriceHeader);
                            tf.Alignment = XParagraphAlignment.Right;
                            tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(blackBorder),
                                XR_DiscPriceHeader, XStringFormats.TopLeft);

                            // Compliance section 1
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance1);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The six notices are fixed strings in xFont_A9, each drawn into its
                            // own 10-point-high band.
                            tf.DrawString("* This price quote is valid for 30 days from the date but only up to the end of the fiscal year.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance1,
                                XStringFormats.TopLeft);

                            // Compliance section 2
                            whiteBorder = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            blackBorder = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance2);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("* All quoted pricing issued in the previous year is invalid at the beginning of the new year.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance2,
                                XStringFormats.TopLeft);

                            // Compliance section 3
                            whiteBorder = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            blackBorder = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance3);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("* Online orders must be submitted with a PlayDesigner KCD file. Only Structure tabs must be locked.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance3,
                                XStringFormats.TopLeft);

                            // Compliance section 4
                            whiteBorder = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            blackBorder = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance4);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("* Prices may not include shipping, installation, safety surfacing or applicable taxes.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance4,
                                XStringFormats.TopLeft);

                            // Compliance section 5
                            whiteBorder = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            blackBorder = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance5);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance5,
                                XStringFormats.TopLeft);

                            // Compliance section 6
                            whiteBorder = new XColor { A = 0, R = 255, G = 255, B = 255 };
                            blackBorder = new XColor { A = 255, R = 0, G = 0, B = 0 };
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance6);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("* Optional item prices are not factored into the quote totals and may not include freight and other charges. Please call for more information.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Compliance6,
                                XStringFormats.TopLeft);

                            //Street address
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Compliance0);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The street line is fixed text at y=65 between the parent line and
                            // the contact line.
                            tf.DrawString("123 North Valley Drive", xFont_A10, new XSolidBrush(blackBorder),
                                XR_Compliance0,
                                XStringFormats.TopLeft);

                            //Sub title
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ParentCompany);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The parent company line sits at y=50, the topmost of the left-side
                            // company lines.
                            tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(blackBorder),
                                XR_ParentCompany,
                                XStringFormats.TopLeft);

                            // Disclaimer
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Address1);
                            tf.Alignment = XParagraphAlignment.Left;
                            // The disclaimer is fixed text drawn in xFont_A9 across the full-width
                            // band at y=759.
                            tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.",
                                xFont_A9, new XSolidBrush(blackBorder), XR_Address1, XStringFormats.TopLeft);

                            // Project name
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Address2);
                            tf.Alignment = XParagraphAlignment.Left;
                            // Header values come from the order argument and are passed to
                            // DrawString as they are, with no formatting step.
                            tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(blackBorder),
                                XR_Address2,
                                XStringFormats.TopLeft);

                            // Project number
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProjectNumberText);
                            tf.Alignment = XParagraphAlignment.Left;
                            // ProjectNumber, QuoteDate and QuoteNumber are all strings, each drawn
                            // left-aligned into its value rectangle.
                            tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(blackBorder),
                                XR_ProjectNumberText, XStringFormats.TopLeft);

                            // Quote date
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_QuoteDateText);
                            tf.Alignment = XParagraphAlignment.Left;
                            // QuoteDate is printed in whatever text form the order stores it.
                            tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(blackBorder),
                                XR_QuoteDateText, XStringFormats.TopLeft);

                            // Quote number
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_QuoteNumberText);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(blackBorder),
                                XR_QuoteNumberText, XStringFormats.TopLeft);

                            // The first continuation page is page 2 of the quote, so the printed
                            // number is pageNum + 1. With TotalPages = 3, the loop prints "Page 2
                            // of 3" and then "Page 3 of 3".
                            var hit = pageNum + 1;
                            // Page number bar
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            // The page number bar spans the page width and is centered, so the
                            // text sits mid-page.
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_PageNumber);
                            tf.Alignment = XParagraphAlignment.Center;
                            // TotalPages is printed as passed in, so the "of" figure matches the
                            // caller's count of pages.
                            tf.DrawString(string.Format("Page {0} of {1}", hit, TotalPages),
                                xFont_A10B, new XSolidBrush(blackBorder), XR_PageNumber,
                                XStringFormats.TopLeft);
                        }
                        //Table content

                        var containsNonKCD = false;

                        //body (main)
                        if (!order.Loaded)
                            foreach (var myOrder in buffOrderDetail)
                                if (!myOrder.NonPDItem)
                                    containsNonKCD = true;

                        // Rows start at y=161, just inside the table border at 155, and each row
                        // moves down by LineItemVSpacing. The containsNonKCD flag set just above
                        // is computed only for orders that are not Loaded; it becomes true when
                        // any row in this page's slice has NonPDItem false.
                        var primTopPos = 161.0;
                        // Each row is seven cells at fixed x positions matching the headings. The
                        // colors are rebuilt before every cell, so each cell's overrides start
                        // again from black.
                        foreach (var od in buffOrderDetail)
                        {
                            // The flag mirrors od.FactorPrice. A non-factored row is drawn with
                            // the gray brush and the xFont_C8i font instead of black and xFont_C8.
                            var blnFactorPrice = true;
                            if (!od.FactorPrice)
                                blnFactorPrice = false;
                            //Code Box
                            if (od.NonPDItem) containsOptionalItem = true;

                            var whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            var blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            // The color named blueBorder is the gray 154,154,154 used for
                            // non-factored rows.
                            var blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                            // The product number cell is at x=15 and 80 wide, five points inside
                            // the Model# heading that starts at x=10.
                            var XR_ProductNumber = new XRect(15 + primX, primTopPos + primY, 80, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProductNumber);
                            tf.Alignment = XParagraphAlignment.Left;
                            // Color precedence for a cell: black by default, gray for a
                            // non-factored row, and xTbNonKCD_ForegroundColor for a NonPDItem row
                            // when containsNonKCD is set. The last one wins because it is applied
                            // last.
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            // This same pair of override lines is repeated for every cell, so a
                            // marked row is colored consistently across all seven columns.
                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            // On a marked row, a ProductNum of "AB-12" prints as "**AB-12",
                            // matching the ** footnote drawn at the foot of the page.
                            var strProductNumber = containsNonKCD && od.NonPDItem
                                ? string.Format("**{0}", od.ProductNum)
                                : od.ProductNum;

                            // The brush is built from blackBorder after the overrides, so it
                            // carries whichever color won.
                            tf.DrawString(strProductNumber, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_ProductNumber, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                            // The description cell is at x=105 and 190 wide, reaching 295, just
                            // short of the quantity cell at 300.
                            var XR_ProductDescription = new XRect(105 + primX, primTopPos + primY, 190, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProductDescription);
                            tf.Alignment = XParagraphAlignment.Left;
                            var strProdDesc = string.Format("{0}", od.ProductDesc);
                            // Non-factored rows get an [Optional] prefix before the description.
                            if (!od.FactorPrice) strProdDesc = string.Format("[Optional] {0}", od.ProductDesc);
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            tf.DrawString(strProdDesc, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_ProductDescription, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                            var XR_ListPrice = new XRect(300 + primX, primTopPos + primY, 25, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ListPrice);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            // This cell holds the quantity, centered in x=300-325 under the Qty
                            // heading.
                            tf.DrawString(od.Qty.ToString(), blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_ListPrice, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                            // This cell holds the list price, right-aligned from x=330 to 400
                            // under the List Price heading at 325-395.
                            var XR_Quantity = new XRect(330 + primX, primTopPos + primY, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Quantity);
                            tf.Alignment = XParagraphAlignment.Right;

                            // The list price is UnitPrice plus PriceOverride, so an override is
                            // added to the base price rather than replacing it. For example, 200
                            // and 50 show as the currency text for 250.
                            var strListPrice =
                                Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            // Numbers.ConvertToCurrencyText turns each money value into its
                            // display text; the same helper formats the discounted and extended
                            // prices.
                            tf.DrawString(strListPrice, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_Quantity, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                            // The discount cell prints the stored DiscountPercent text, while the
                            // price math below uses the numeric Discount field.
                            var XR_Discount = new XRect(405 + primX, primTopPos + primY, 30, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Discount);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            tf.DrawString(od.DiscountPercent, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_Discount, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};


                            // The discounted price cell at x=445 to 515 is right-aligned under the
                            // Disc. Price Ea. heading.
                            var XR_Discounted = new XRect(445 + primX, primTopPos + primY, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Discounted);
                            tf.Alignment = XParagraphAlignment.Right;

                            // The discounted unit price is (UnitPrice + PriceOverride) * (100 -
                            // Discount) / 100. With 200, 50 and a Discount of 10, this is 250 * 90
                            // / 100 = 225. A Discount of 0 keeps 250, and 100 gives 0.
                            var price = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;

                            var disc_price = Numbers.ConvertToCurrencyText(price);
                            if (!blnFactorPrice) blackBorder = blueBorder;
                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            tf.DrawString(disc_price, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_Discounted, XStringFormats.TopLeft);

                            //Code Box
                            whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                            blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};


                            // The extended price cell uses the same x and width as the Ext. Price
                            // heading, 523 to 593.
                            var XR_ExtPrice = new XRect(523 + primX, primTopPos + primY, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ExtPrice);
                            tf.Alignment = XParagraphAlignment.Right;

                            // The same discounted unit price is recomputed for the extended total.
                            var disc_PriceEach = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;

                            // With the values above and a Qty of 3, the extended price is 225 * 3
                            // = 675.
                            var strExtPrice = Numbers.ConvertToCurrencyText(disc_PriceEach * od.Qty);
                            if (!blnFactorPrice) blackBorder = blueBorder;

                            if (containsNonKCD && od.NonPDItem) blackBorder = xTbNonKCD_ForegroundColor;

                            tf.DrawString(strExtPrice, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                new XSolidBrush(blackBorder), XR_ExtPrice, XStringFormats.TopLeft);

                            // Moves down one row. The optional rows below continue from this
                            // position, so they follow directly after the factored rows.
                            primTopPos += LineItemVSpacing;
                        }


                        // Optional rows are drawn only on the last continuation page, and only
                        // when the factored slice left room for all of them. With a limit of 30,
                        // 25 factored rows plus 4 optional (29) are drawn, but 27 plus 4 (31) are
                        // not. In that case this method draws no optional rows at all.
                        if (buffOrderDetail.Count() < MaxLinesPerAdditionalPage &&
                            buffOrderDetail.Count() + myPriceQuoteAdditionalNonDetails.Count() <= MaxLinesPerAdditionalPage)
                            if (pageNum == totalNumOfAdditionalPages)
                                foreach (var od in myPriceQuoteAdditionalNonDetails)
                                {
                                    // Here the color depends only on FactorPrice. Every row comes
                                    // from the non-factored query, so each is drawn with the gray
                                    // brush and xFont_C8i. The NonPDItem marking and ** prefix
                                    // used above are not applied.
                                    var blnFactorPrice = true;
                                    if (!od.FactorPrice)
                                        blnFactorPrice = false;

                                    // The white fill keeps alpha 0, as in the main rows, so the
                                    // cell rectangles stay invisible.
                                    var whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    var blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};

                                    //Code Box
                                    var blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};
                                    // The cells use the same x positions and widths as the
                                    // factored rows, so both groups line up in one table.
                                    var XR_ProductNumber = new XRect(15 + primX, primTopPos + primY, 80, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProductNumber);
                                    tf.Alignment = XParagraphAlignment.Left;

                                    // The brush is chosen inline rather than by reassigning
                                    // blackBorder, which gives the same gray-or-black result.
                                    tf.DrawString(od.ProductNum, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_ProductNumber, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                                    var XR_ProductDescription = new XRect(105 + primX, primTopPos + primY, 190, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ProductDescription);
                                    tf.Alignment = XParagraphAlignment.Left;
                                    var strProdDesc = string.Format("{0}", od.ProductDesc);
                                    // Every row here is non-factored, so each description gets the
                                    // [Optional] prefix.
                                    if (!od.FactorPrice)
                                        strProdDesc = string.Format("[Optional] {0}", od.ProductDesc);

                                    tf.DrawString(strProdDesc, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_ProductDescription, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                                    // This cell holds the quantity, centered in the same column as
                                    // the factored rows.
                                    var XR_ListPrice = new XRect(300 + primX, primTopPos + primY, 25, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ListPrice);
                                    tf.Alignment = XParagraphAlignment.Center;

                                    tf.DrawString(od.Qty.ToString(), blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_ListPrice, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                                    var XR_Quantity = new XRect(330 + primX, primTopPos + primY, 70, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Quantity);
                                    tf.Alignment = XParagraphAlignment.Right;

                                    // The list price is again UnitPrice plus PriceOverride.
                                    var strListPrice =
                                        Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);

                                    tf.DrawString(strListPrice, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_Quantity, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};

                                    var XR_Discount = new XRect(405 + primX, primTopPos + primY, 30, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Discount);
                                    tf.Alignment = XParagraphAlignment.Center;


                                    tf.DrawString(od.DiscountPercent, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_Discount, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};


                                    var XR_Discounted = new XRect(445 + primX, primTopPos + primY, 70, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_Discounted);
                                    tf.Alignment = XParagraphAlignment.Right;

                                    // The discounted unit price uses the same formula as the
                                    // factored rows; 250 at a Discount of 10 gives 225.
                                    var price = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;

                                    var disc_price = Numbers.ConvertToCurrencyText(price);

                                    tf.DrawString(disc_price, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_Discounted, XStringFormats.TopLeft);

                                    //Code Box
                                    whiteBorder = new XColor {A = 0, R = 255, G = 255, B = 255};
                                    blackBorder = new XColor {A = 255, R = 0, G = 0, B = 0};
                                    blueBorder = new XColor {A = 255, R = 154, G = 154, B = 154};


                                    var XR_ExtPrice = new XRect(523 + primX, primTopPos + primY, 70, 16);
                                    gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_ExtPrice);
                                    tf.Alignment = XParagraphAlignment.Right;

                                    // The extended price is computed per row exactly as above:
                                    // discounted unit price times Qty.
                                    var disc_PriceEach = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;

                                    var strExtPrice = Numbers.ConvertToCurrencyText(disc_PriceEach * od.Qty);


                                    tf.DrawString(strExtPrice, blnFactorPrice ? xFont_C8 : xFont_C8i,
                                        blnFactorPrice ? new XSolidBrush(blackBorder) : new XSolidBrush(blueBorder),
                                        XR_ExtPrice, XStringFormats.TopLeft);

                                    // Advances by the same spacing, so rows stay evenly spaced
                                    // after the switch from factored to optional items.
                                    primTopPos += LineItemVSpacing;
                                }


                        // The two-line footnote appears only when containsNonKCD was set (an order
                        // that is not Loaded, with a non-NonPDItem row on the page) and this page
                        // also has a NonPDItem row.
                        if (containsNonKCD && containsOptionalItem)
                        {
                            // An opaque white fill blanks the box before the text goes on top. The
                            // text color 0,90,255 is a blue.
                            var whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            var blackBorder = new XColor {A = 255, R = 0, G = 90, B = 255};
                            // Both footnote fonts are built on the spot as regular 9-point Arial
                            // rather than taken from the shared font fields.
                            var xFont_SmallB = new XFont("Arial", 9, XFontStyleEx.Regular);
                            // The footnote boxes lie in the same bands as the first two notice
                            // lines (y=695 and 705), toward their right end.
                            var XR_BlueLineNot = new XRect(450 + primX, 695 + primY, 150, 10);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_BlueLineNot);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("** Blue line items will not be present", xFont_SmallB,
                                new XSolidBrush(blackBorder), XR_BlueLineNot,
                                XStringFormats.TopLeft);

                            whiteBorder = new XColor {A = 255, R = 255, G = 255, B = 255};
                            blackBorder = new XColor {A = 255, R = 0, G = 90, B = 255};
                            var xFont_Small = new XFont("Arial", 9, XFontStyleEx.Regular);
                            // The second half of the footnote starts 10 points further right than
                            // the first line and one band lower.
                            var XR_KCD = new XRect(460 + primX, 705 + primY, 150, 10);
                            gfx.DrawRectangle(new XSolidBrush(whiteBorder), XR_KCD);
                            tf.Alignment = XParagraphAlignment.Left;

                            // This text continues the first footnote line as one sentence.
                            tf.DrawString("in the audited KCD.",
                                xFont_Small, new XSolidBrush(blackBorder), XR_KCD,
                                XStringFormats.TopLeft);
                        }
                        // Reached only when every drawing step for this page succeeded.
                        additionalPages.Add(page);
                    }
                    catch (Exception ex)
                    {
                        // Failures are only written to the console. The caller gets no error, and
                        // the returned list is simply shorter.
                        Console.WriteLine(ex.Message);
                    }
                }

            // The list holds pages in drawing order, one for each continuation page that
            // completed.
            return additionalPages;
        }
    }
}
