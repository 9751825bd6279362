/*
 * Builds the continuation pages of a price quotation PDF, one page for each page after the first,
 * and returns them in page order. For each page it re-queries the line items of the _CurrentOrder
 * field, splits them into factored and non-factored sets, and takes this page's slice of the
 * factored set by offset. It then draws a fixed header, the quote notes, a footer, the page number
 * and one row per item with PdfSharp's XGraphics and XTextFormatter, taking header text from the
 * order argument. Non-factored items are added only on the last page, and only when they fit below
 * its factored rows. A missing logo is fetched over SFTP on demand, and a page that fails while
 * drawing is removed from the document again.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Drawing.Layout;
using System.Windows.Controls;

namespace PlayDesigner.UI.Exports
{
    public partial class DesignQuoteSystem : Window
    {
        #region Methods

        // Create quote PDF
        private List<PdfSharp.Pdf.PdfPage> CreatePriceQuote_AdditionalPage(PdfSharp.Pdf.PdfDocument document, Order order, Boolean ShowDates, int TotalPages)
        {
            // Variables
            List<PdfSharp.Pdf.PdfPage> pages = new List<PdfSharp.Pdf.PdfPage>();
            // TotalPages includes the first page, which is drawn elsewhere, so TotalPages 3 gives
            // 2 additional pages here. A TotalPages of 1 or less skips the loop, and an empty list
            // is returned.
            int IntAdditionalPages = TotalPages - 1;
            // Declared outside the page loop and never reset, so once any page sets it to true it
            // stays true for every later page. It controls the "**" model prefix, the alternate
            // row colour and the two-line legend.
            Boolean containsNonPDItems = false;
            
            // More than 1 additional page
            if(IntAdditionalPages > 0)
            {
                // Create 'IntAdditionalPages' many additional pages
                for (int pageNum = 1; pageNum <= IntAdditionalPages; pageNum++)
                {
                    // LINQ OrderBy is a stable sort, so the second OrderBy only moves items whose
                    // upper-cased ProductNum contains "NE-PIP-BOX" (key 10000) after all others
                    // (key -1). Both groups keep their SortOrder sequence. The query is deferred
                    // and runs again each time it is enumerated.
                    var factoredOrderDetailEnumerable = _CurrentOrder.OrderDetails.Values.
                        Where(od => od.FactorPrice == true).
                        OrderBy(od => od.SortOrder).
                        // Have playground infrastructure be listed last on the quote
                        OrderBy(od => od.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);

                    // Optional items are never paginated. They are drawn only by the price
                    // exclusion block, and only on the final page when the whole set fits there.
                    var nonFactoredOrderDetailEnumerable = _CurrentOrder.OrderDetails.Values.
                        Where(od => od.FactorPrice == false).
                        OrderBy(od => od.SortOrder);
                    // The flag is evaluated only for an order whose Loaded is false. In that case
                    // it becomes true as soon as one factored detail has NonPDItem false. For a
                    // loaded order it is left as it was.
                    if (!order.Loaded)
                    {
                        foreach (OrderDetail od in factoredOrderDetailEnumerable)
                        {
                            if (!od.NonPDItem)
                                containsNonPDItems = true;
                        }
                    }

                    // Reset for each page, and set when a row drawn on this page has NonPDItem
                    // true. The Skip/Take below picks this page's slice. With MaxLinesPerFirstPage
                    // 20 and MaxLinesPerAdditionalPage 25, pageNum 2 skips 20 + 25 = 45 items and
                    // takes items 46 to 70.
                    Boolean nonpricedItemFlag = false;

                    #region Line Item Pagination

                    //  Get 'MaxLinesPerAdditionalPage' maximum factored detail line items to be added to the current page
                    IEnumerable<OrderDetail> currentPageOrderDetailCollection = factoredOrderDetailEnumerable.Skip(MaxLinesPerFirstPage + ((pageNum - 1) * MaxLinesPerAdditionalPage)).Take(MaxLinesPerAdditionalPage);

                    #endregion

                    // Create a new PDF page 
                    PdfPage newWorksheetPage = document.AddPage();
                    // The page is added to the document before drawing. A failed page is removed
                    // from the document again.
                    try
                    {


                        // Page settings
                        double fDocMarginX = 72;
                        // Sizes are in PDF points at 72 per inch, so 612 × 792 is 8.5 × 11 inches.
                        // All XRect coordinates below are measured from the top-left corner, with
                        // y growing downward.
                        newWorksheetPage.Width = 612; // 612 wide by 792 high = portrait 8.5" by 11.0"
                        newWorksheetPage.Height = 792;

                        // Get an XGraphics object for drawing on this page
                        XGraphics gfx = XGraphics.FromPdfPage(newWorksheetPage);

                        // Create a text formatter
                        XTextFormatter tf = new XTextFormatter(gfx);

                        #region Layour variables

                        // Sets the x,y offset values for drawing content
                        double xoffset = 0; // Standard = 0
                        // Both offsets are added to every coordinate on the page, so changing them
                        // shifts the whole layout as one block.
                        double yoffset = 0; // Standard = 0

                        #endregion

                        #region Page Layout

                        #region Header Layout

                        // Draw top-left logo
                        {
                            // The Quavivan logo is chosen only for user class "QUAVIVAN". Every
                            // other class gets Logo_Rep.
                            string logoFilename = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN" ? Logo_Quavivan : Logo_Rep;
                            // Default location is the per-user local application data images
                            // folder.
                            string fullLogoImageFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + logoFilename;
                            // For any user type other than REP, a copy in the program's support
                            // IMAGES folder is preferred, but only when that file exists.
                            if (PDU.Instance.UserType.ToUpper() != "REP")
                                if (File.Exists(_MainWindow.SupportPath + @"IMAGES\" + logoFilename)) fullLogoImageFilePath = _MainWindow.SupportPath + @"IMAGES\" + logoFilename;
                            // This folder is the download target. The path above switches to the
                            // support folder only when that file exists, so a missing logo always
                            // resolves to a path in this folder, where the download lands.
                            string localImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                            if (!File.Exists(fullLogoImageFilePath))
                            {
                                // Dispatcher.Invoke blocks until the delegate has run, so the
                                // download has finished or failed before the File.Exists check
                                // below. Background priority lets higher-priority queued
                                // dispatcher work run first.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    string username = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                                    string pwd = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                                    // The host is kept encrypted in the config settings and
                                    // decrypted with the configured Salt. Username and password
                                    // are used as stored, and the port is fixed at 22.
                                    string sftpHost = Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);
                                    SFTPCredentials credentials = new SFTPCredentials()
                                    {
                                        Host = sftpHost,
                                        Port = 22,
                                        UserName = username,
                                        Password = pwd
                                    };
                                    // Fetches the file named logoFilename from the remote root "/"
                                    // into localImagesFolder. A true result gives an audible
                                    // triple beep. Any other result is silent, and the page is
                                    // drawn without a logo.
                                    var downloadResult = Utilities.SFTPTransfer.SFTPDownloadFile(credentials, logoFilename, "/", localImagesFolder);
                                    if (downloadResult == true)
                                        Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                                }), System.Windows.Threading.DispatcherPriority.Background);
                            }
                            // Checked a second time because the download above may have created
                            // the file. If it is still absent, the logo is skipped and the rest of
                            // the page is drawn as usual.
                            if (File.Exists(fullLogoImageFilePath))
                            {
                                // The image is loaded from disk again for every additional page.
                                // It is drawn 160 × 38 points at the top-left corner.
                                XImage image = XImage.FromFile(fullLogoImageFilePath);

                                // Draw the logo
                                gfx.DrawImage(image, 10 + xoffset, 10 + yoffset, 160.008223214495, 38.0019530134426);
                            }
                        }

                        // Draw outer page portion
                        gfx.DrawRectangle(new XPen(XColors.Black, 1.25), new XSolidBrush(XColors.White),
                            new XRect(10 + xoffset, 155 + yoffset, 590, 530));

                        // Draw top text elements
                        gfx.DrawRectangle(new XPen(XColors.Black, 1.25), new XSolidBrush(XColors.White),
                            new XRect(380 + xoffset, 40 + yoffset, 110, 40));
                        // The four header boxes form a 2 × 2 grid. Columns start at 380 and 489
                        // and are 110 wide, and rows run 40–80 and 79–109, so neighbouring borders
                        // overlap by one point and draw as a single line.
                        gfx.DrawRectangle(new XPen(XColors.Black, 1.25), new XSolidBrush(XColors.White),
                            new XRect(489 + xoffset, 40 + yoffset, 110, 40));
                        gfx.DrawRectangle(new XPen(XColors.Black, 1.25), new XSolidBrush(XColors.White),
                            new XRect(380 + xoffset, 79 + yoffset, 110, 30));
                        gfx.DrawRectangle(new XPen(XColors.Black, 1.25), new XSolidBrush(XColors.White),
                            new XRect(489 + xoffset, 79 + yoffset, 110, 30));

                        #region Line Item Header Row
                        
                        // Draw line item table header/column row
                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 138 + yoffset, 85, 15));
                        // Each label is preceded by a rectangle filled with alpha 0, which leaves
                        // no visible mark; the text position comes from the XRect given to
                        // DrawString. XTextFormatter keeps its Alignment between calls, so it is
                        // set again before each string.
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Model#", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 138 + yoffset, 85, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(105 + xoffset, 138 + yoffset, 175, 15));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(105 + xoffset, 138 + yoffset, 175, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(325 + xoffset, 138 + yoffset, 70, 15));
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("List Price", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(325 + xoffset, 138 + yoffset, 70, 15), XStringFormats.TopLeft);

                        // The title sits above the header grid, in the top-right corner at y
                        // 10–36, across from the logo.
                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(430 + xoffset, 10 + yoffset, 170, 26));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("PRICE QUOTATION", xFont_A18B, new XSolidBrush(XColors.Black), new XRect(430 + xoffset, 10 + yoffset, 170, 26), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(395 + xoffset, 138 + yoffset, 40, 15));
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(395 + xoffset, 138 + yoffset, 40, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(300 + xoffset, 138 + yoffset, 25, 15));
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString("Qty", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(300 + xoffset, 138 + yoffset, 25, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(523 + xoffset, 138 + yoffset, 70, 15));
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(523 + xoffset, 138 + yoffset, 70, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(500 + xoffset, 45 + yoffset, 90, 16));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(500 + xoffset, 45 + yoffset, 90, 16), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(387 + xoffset, 45 + yoffset, 90, 16));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(387 + xoffset, 45 + yoffset, 90, 16), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(387 + xoffset, 86 + yoffset, 95, 16));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(387 + xoffset, 86 + yoffset, 95, 16), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 80 + yoffset, 290, 18));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 80 + yoffset, 290, 18), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(445 + xoffset, 138 + yoffset, 70, 15));
                        tf.Alignment = XParagraphAlignment.Right;
                        tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(XColors.Black), new XRect(445 + xoffset, 138 + yoffset, 70, 15), XStringFormats.TopLeft);

                        // Notes are read again for every additional page, so each page costs at
                        // least one query and up to two.
                        var currentAvailNotes = PlayDesigner.Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                        // Retries once after a ThreadDelay pause when GetQuoteNotes returns null.
                        // If it is still null, the page is built without notes.
                        if (currentAvailNotes == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            currentAvailNotes = PlayDesigner.Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                        }
                        if (currentAvailNotes != null && currentAvailNotes.Count > 0)
                        {
                            // Notes are ordered by the SortOrder of each value; the dictionary
                            // keys play no part in the order.
                            var quoteNotesSortedEnumerable = currentAvailNotes.OrderBy(note => note.Value.SortOrder);

                            int XNoteLocationModifier = 10;
                            // Notes start at y 695, below the outer box that ends at 155 + 530 =
                            // 685, and each note moves 10 points lower. With 4 notes they land at
                            // 695, 705, 715 and 725. The count is not capped, so from the seventh
                            // note on (y 755) they reach the footer at 759 and the page number at
                            // 773.
                            int YNoteLocationModifier = 695;
                            foreach (KeyValuePair<int, QuoteNote> note in quoteNotesSortedEnumerable)
                            {
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(XNoteLocationModifier + xoffset, YNoteLocationModifier + yoffset, 590, 10));
                                tf.Alignment = XParagraphAlignment.Left;
                                // The "* " prefix is added only to a non-empty note. An empty note
                                // draws nothing but still takes up its 10-point row.
                                tf.DrawString(string.Format("{0}{1}", note.Value.Note != string.Empty ? "* " : "", note.Value.Note), xFont_A9, new XSolidBrush(XColors.Black), new XRect(XNoteLocationModifier + xoffset, YNoteLocationModifier + yoffset, 590, 10), XStringFormats.TopLeft);

                                YNoteLocationModifier += 10;
                            }
                        }


                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 65 + yoffset, 290, 18));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("456 Example Avenue", xFont_A10, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 65 + yoffset, 290, 18), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 50 + yoffset, 290, 18));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 50 + yoffset, 290, 18), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 759 + yoffset, 600, 14));
                        tf.Alignment = XParagraphAlignment.Left;
                        // The footer has two bands: this notice at y 759 and the page number at y
                        // 773, near the bottom edge of the 792-point page.
                        tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 759 + yoffset, 600, 14), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 110 + yoffset, 350, 23));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 110 + yoffset, 350, 23), XStringFormats.TopLeft);

                        // Project number
                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(500 + xoffset, 88 + yoffset, 95, 16));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(XColors.Black), new XRect(500 + xoffset, 88 + yoffset, 95, 16), XStringFormats.TopLeft);

                        // Quote date
                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(387 + xoffset, 62 + yoffset, 90, 15));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(XColors.Black), new XRect(387 + xoffset, 62 + yoffset, 90, 15), XStringFormats.TopLeft);

                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(500 + xoffset, 62 + yoffset, 95, 15));
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(XColors.Black), new XRect(500 + xoffset, 62 + yoffset, 95, 15), XStringFormats.TopLeft);

                        // Draw page number annotation
                        int currentPage = pageNum+1;
                        // The first page is numbered by other code, so pageNum 1 prints "Page 2 of
                        // N". With TotalPages 3 the two pages here read "Page 2 of 3" and "Page 3
                        // of 3".
                        gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                            new XRect(10 + xoffset, 773 + yoffset, 590, 18));
                        tf.Alignment = XParagraphAlignment.Center;
                        tf.DrawString(string.Format("Page {0} of {1}", currentPage, TotalPages), xFont_A10B, new XSolidBrush(XColors.Black), new XRect(10 + xoffset, 773 + yoffset, 590, 18), XStringFormats.TopLeft);

                        #endregion

                        #endregion

                        // MAIN LINE ITEM LAYOUT
                        #region Line Item Page Layout

                        // Order Detail
                        {
                            // Variables for line items
                            double lineItemStartY = 161;

                           
                            // Rows begin at y 161, just inside the top of the outer box at 155 and
                            // below the column header row at 138–153. Each row moves down by
                            // LineItemVSpacing.
                            foreach (OrderDetail od in currentPageOrderDetailCollection)
                            {
                                // A priceItem row uses the regular font; otherwise the italic font
                                // and gray (154,154,154) text are used.
                                Boolean priceItem = true;
                                if (od.FactorPrice == false)
                                    priceItem = false;
                                if (od.NonPDItem)
                                    nonpricedItemFlag = true;

                                // Model
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(15 + xoffset, lineItemStartY + yoffset, 80, 16));
                                tf.Alignment = XParagraphAlignment.Left;
                                XColor color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                // Colour rules are applied in order, so the alternate colour for
                                // NonPDItem rows overrides gray whenever containsNonPDItems is
                                // true. The same three lines repeat before each column because
                                // each column resets color to black.
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                // The "**" prefix marks the same rows as the alternate colour, and
                                // it ties to the "**" legend drawn at the bottom of the page.
                                string modelNumber = containsNonPDItems && od.NonPDItem ? string.Format("**{0}", od.ProductNum ) : od.ProductNum;
                                tf.DrawString(modelNumber, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(15 + xoffset, lineItemStartY + yoffset, 80, 16), XStringFormats.TopLeft);

                                // Description
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(105 + xoffset, lineItemStartY + yoffset, 190, 16));
                                tf.Alignment = XParagraphAlignment.Left;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                string productDescription = string.Format("{0}", od.ProductDesc);
                                if (od.FactorPrice == false)
                                {
                                    productDescription = string.Format("[Optional] {0}", od.ProductDesc);
                                }
                                tf.DrawString(productDescription, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(105 + xoffset, lineItemStartY + yoffset, 190, 16), XStringFormats.TopLeft);

                                // Quantity
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(300 + xoffset, lineItemStartY + yoffset, 25, 16));
                                tf.Alignment = XParagraphAlignment.Center;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                tf.DrawString(od.Qty.ToString(), priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(300 + xoffset, lineItemStartY + yoffset, 25, 16), XStringFormats.TopLeft);

                                // Unit Price
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(330 + xoffset, lineItemStartY + yoffset, 70, 16));
                                tf.Alignment = XParagraphAlignment.Right;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                // PriceOverride is added to UnitPrice, not used in its place.
                                // UnitPrice 100 with PriceOverride 20 shows 120.
                                string price = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                                tf.DrawString(price, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(330 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                // Disc. %
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(405 + xoffset, lineItemStartY + yoffset, 30, 16));
                                tf.Alignment = XParagraphAlignment.Center;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                tf.DrawString(od.DiscountPercent, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(405 + xoffset, lineItemStartY + yoffset, 30, 16), XStringFormats.TopLeft);

                                // Disc. Price Ea.
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(445 + xoffset, lineItemStartY + yoffset, 70, 16));
                                tf.Alignment = XParagraphAlignment.Right;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                // The discount is a percentage of the adjusted price. UnitPrice
                                // 100, PriceOverride 20 and Discount 15 give 120 × 85 / 100 = 102.
                                double unitPriceWithDisc = (od.UnitPrice + od.PriceOverride) * (100.0 - od.Discount) / 100.0;
                                string pwd = StringHelper.Numbers.ConvertToCurrencyText(unitPriceWithDisc);
                                tf.DrawString(pwd, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(445 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                // Ext. Price
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                    new XRect(523 + xoffset, lineItemStartY + yoffset, 70, 16));
                                tf.Alignment = XParagraphAlignment.Right;
                                color = XColors.Black;
                                if (!priceItem) color = XColor.FromArgb(154, 154, 154);
                                if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                // Computed the same way as the discounted unit price and then
                                // multiplied by Qty. With the numbers above and Qty 3 this shows
                                // 102 × 3 = 306.
                                double extendedPrice = (od.UnitPrice + od.PriceOverride) * (100.0 - od.Discount) / 100.0;
                                string ep = StringHelper.Numbers.ConvertToCurrencyText(extendedPrice * od.Qty);
                                tf.DrawString(ep, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                    new XRect(523 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                // The vertical position moves on after every row, so the optional
                                // rows below continue straight after the last factored row.
                                lineItemStartY += LineItemVSpacing;
                            }
                            #region PriceExclusionLogic
                            // Iterate through price exclusion items if there is space on the external detail page and the current page is the last detail page
                            if (currentPageOrderDetailCollection.Count() < MaxLinesPerAdditionalPage && (currentPageOrderDetailCollection.Count() + nonFactoredOrderDetailEnumerable.Count() <= MaxLinesPerAdditionalPage) && pageNum == IntAdditionalPages)
                            {
                                // Reached only on the last additional page, and only when that
                                // page is not full and its factored rows plus every optional item
                                // fit within MaxLinesPerAdditionalPage. With a limit of 25 and 18
                                // factored rows, 5 optional items are drawn (23 ≤ 25) but 8 are
                                // not (26 > 25), and no optional row appears on the page.
                                foreach (OrderDetail od in nonFactoredOrderDetailEnumerable)
                                {
                                    // Every item here comes from the FactorPrice-false set, so
                                    // priceItem is false. The italic font is used, and every
                                    // column except Model takes the gray brush. Model is drawn
                                    // with color.
                                    Boolean priceItem = true;
                                    if (od.FactorPrice == false)
                                        priceItem = false;

                                    // color is set once per item. The repeated checks further down
                                    // give the same result, because nothing in between changes it.
                                    XColor color = XColors.Black;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;

                                    // Model
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(15 + xoffset, lineItemStartY + yoffset, 80, 16));
                                    tf.Alignment = XParagraphAlignment.Left;
                                    string modelNumber = containsNonPDItems && od.NonPDItem ? string.Format("**{0}", od.ProductNum) : od.ProductNum;
                                    tf.DrawString(modelNumber, priceItem ? xFont_C8 : xFont_C8i, new XSolidBrush(color),
                                        new XRect(15 + xoffset, lineItemStartY + yoffset, 80, 16), XStringFormats.TopLeft);

                                    // Description
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(105 + xoffset, lineItemStartY + yoffset, 190, 16));
                                    tf.Alignment = XParagraphAlignment.Left;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    string productDescription = string.Format("{0}", od.ProductDesc);
                                    if (od.FactorPrice == false)
                                    {
                                        productDescription = string.Format("[Optional] {0}", od.ProductDesc);
                                    }
                                    tf.DrawString(productDescription, priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(105 + xoffset, lineItemStartY + yoffset, 190, 16), XStringFormats.TopLeft);

                                    // Quantity
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(300 + xoffset, lineItemStartY + yoffset, 25, 16));
                                    tf.Alignment = XParagraphAlignment.Center;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    tf.DrawString(od.Qty.ToString(), priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(300 + xoffset, lineItemStartY + yoffset, 25, 16), XStringFormats.TopLeft);

                                    // Unit Price
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(330 + xoffset, lineItemStartY + yoffset, 70, 16));
                                    tf.Alignment = XParagraphAlignment.Right;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    string price = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);
                                    tf.DrawString(price, priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(330 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                    // Disc. %
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(405 + xoffset, lineItemStartY + yoffset, 30, 16));
                                    tf.Alignment = XParagraphAlignment.Center;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    tf.DrawString(od.DiscountPercent, priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(405 + xoffset, lineItemStartY + yoffset, 30, 16), XStringFormats.TopLeft);

                                    // Disc. Price Ea.
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(445 + xoffset, lineItemStartY + yoffset, 70, 16));
                                    tf.Alignment = XParagraphAlignment.Right;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    double unitPriceWithDisc = (od.UnitPrice + od.PriceOverride) * (100.0 - od.Discount) / 100.0;
                                    string pwd = StringHelper.Numbers.ConvertToCurrencyText(unitPriceWithDisc);
                                    tf.DrawString(pwd, priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(445 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                    // Ext. Price
                                    gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(0, 255, 255, 255)),
                                        new XRect(523 + xoffset, lineItemStartY + yoffset, 70, 16));
                                    tf.Alignment = XParagraphAlignment.Right;
                                    if (containsNonPDItems && od.NonPDItem) color = xTbNonKCD_ForegroundColor;
                                    double extendedPrice = (od.UnitPrice + od.PriceOverride) * (100.0 - od.Discount) / 100.0;
                                    string ep = StringHelper.Numbers.ConvertToCurrencyText(extendedPrice * od.Qty);
                                    tf.DrawString(ep, priceItem ? xFont_C8 : xFont_C8i, priceItem ? new XSolidBrush(color) : new XSolidBrush(XColor.FromArgb(154, 154, 154)),
                                        new XRect(523 + xoffset, lineItemStartY + yoffset, 70, 16), XStringFormats.TopLeft);

                                    // Advances the row position after each optional item, in the
                                    // same way as the factored rows.
                                    lineItemStartY += LineItemVSpacing;
                                }
                            }

                            #endregion
                            // The legend is drawn only when the shared containsNonPDItems flag is
                            // set and this page drew at least one NonPDItem row. Its rectangles
                            // have alpha 255 and are drawn after the notes. They paint opaque
                            // white over x 450–600 of the note rows at y 695 and 705, so the
                            // legend is readable on top of the notes.
                            if(containsNonPDItems && nonpricedItemFlag)
                            {
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255, 255)),
                                    new XRect(450 + xoffset, 695 + yoffset, 150, 10));
                                tf.Alignment = XParagraphAlignment.Left;
                                // A new 9-point font is built from DefaultQuoteFont for each line.
                                // The legend is split over two lines, and the second line is
                                // indented 10 points.
                                tf.DrawString("** Blue line items will not be present", new XFont(Data_Structures.PlayDesignerUserExt.DefaultQuoteFont, 9, XFontStyleEx.Regular), new XSolidBrush(XColor.FromArgb(255, 0, 90, 255)), new XRect(450 + xoffset, 695 + yoffset, 150, 10), XStringFormats.TopLeft);
                                gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(255, 255, 255, 255)),
                                    new XRect(460 + xoffset, 705 + yoffset, 150, 10));
                                tf.Alignment = XParagraphAlignment.Left;
                                tf.DrawString("in the audited KCD.", new XFont(Data_Structures.PlayDesignerUserExt.DefaultQuoteFont, 9, XFontStyleEx.Regular), new XSolidBrush(XColor.FromArgb(255, 0, 90, 255)), new XRect(460 + xoffset, 705 + yoffset, 150, 10), XStringFormats.TopLeft);
                            }
                        }

                        #endregion

                        #endregion

                        // Add page to collection when everything is drawn on the page
                        pages.Add(newWorksheetPage);
                    }
                    catch (Exception ex)
                    {
                        // A drawing failure writes to the console, removes the page from the
                        // document and passes the error on to the caller.
                        System.Console.WriteLine(ex.Message);
                        // Only the page that failed is taken out. Pages completed in earlier
                        // iterations stay in the document, but the list holding them is lost when
                        // the exception is rethrown.
                        document.Pages.Remove(newWorksheetPage);
                        throw;
                    }
                }
            }

            // Each returned page has already been added to the document by AddPage, and the list
            // gives them in page order for the caller.
            return pages;
        }

        #endregion
    }
}
