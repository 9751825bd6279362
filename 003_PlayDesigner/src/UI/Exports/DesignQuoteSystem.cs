/*
 * Draws the first page of a quote PDF with PdfSharp: a fixed letter-size layout of bordered boxes,
 * labels and order values placed at absolute point coordinates, then up to a capped number of
 * line-item rows and a page footer. The logo is read from a local images folder. When it is
 * missing, it is fetched by SFTP on the window's dispatcher, and if it still isn't there it is
 * skipped. Quote notes come from a lookup that is retried once. Line items are read from the
 * window's _CurrentOrder: priced items first, then optional items, but only when the whole quote
 * is one page and every item fits. The page joins the document before drawing starts and is
 * removed again if any step throws.
 */
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.UI.Exports
{
    public partial class DesignQuoteSystem : Window
    {
        /// <summary>
        /// Draws page one of a quote onto a new page of the document and returns that page.
        /// TotalPages only sets the footer count and decides whether optional items may be listed
        /// here. ShowDates is not read in this method.
        /// </summary>
        private PdfPage CreatePriceQuote_FirstPage(PdfDocument document, Order order, bool ShowDates, int TotalPages)
        {
            // The page is added before the try block; if drawing fails partway it is removed from
            // the document again and the exception is passed on to the caller.
            PdfPage page = document.AddPage();		//Create a page

            try
            {
                double printableWidth = 72.0;
                page.Width = XUnit.FromPoint(612);      //8.5" x 72
                page.Height = XUnit.FromPoint(792);     //11"  x 72
                // Every shape and string below goes through this one XGraphics bound to the new
                // page. The text formatter wraps its text inside the rectangle it is given.
                XGraphics gfx = XGraphics.FromPdfPage(page);
                // XTextFormatter.DrawString accepts only XStringFormats.TopLeft, so horizontal
                // placement is set through the Alignment property instead. That property keeps its
                // last value between calls, which is why each draw below sets it again before
                // drawing.
                XTextFormatter tf = new XTextFormatter(gfx);
                // Added to every x and y on the page. At 0 all coordinates are absolute. A
                // positive value shifts the whole layout right and down without resizing anything.
                // For example, at 5 the footer would span y 778 to 796, past the 792-point page
                // height.
                double additionalPageMargin = 0;

                #region Logo Info
                // The same file name serves as the local file to look for and as the remote name
                // to download when the local copy is missing.
                string logoFilename = "";
                // The Quavivan logo is chosen only when UserClass matches "QUAVIVAN"
                // case-insensitively. Every other class gets the rep logo.
                if (PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() == "QUAVIVAN") logoFilename = Logo_Quavivan; else logoFilename = Logo_Rep;
                // Default location is the per-user local application data folder. The download
                // below also writes to this folder.
                string imagePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\" + logoFilename;

                // For any UserType other than REP (compared case-insensitively), a copy in the
                // support folder takes precedence, but only if that copy already exists. REP users
                // always use the local application data path.
                if (PlayDesigner.Data_Structures.PDU.Instance.UserType.ToUpper() != "REP" && System.IO.File.Exists(_MainWindow.SupportPath + @"IMAGES\" + logoFilename)) imagePath = _MainWindow.SupportPath + @"IMAGES\" + logoFilename;

                // Check if file exists before attempting to download
                string localImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\IMAGES\";
                // The path is replaced only when the support-folder file exists. So whenever this
                // branch runs, imagePath still points into localImagesFolder, and a successful
                // download lands exactly where the check further down looks.
                if (!File.Exists(imagePath))
                {
                    // Dispatcher.Invoke returns only after the delegate has run, so the download
                    // has finished or failed before the second existence check. The Background
                    // priority lets higher-priority dispatcher work run first.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        string sftpUsername = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                        string sftpPassword = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                        // Only the host is stored encrypted; it is decrypted with the configured
                        // Salt. The user name and password are used as read from the settings.
                        string sftpHost = Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);
                        SFTPCredentials sftpCredentials = new SFTPCredentials
                        {
                            Host = sftpHost,
                            Port = 22,
                            UserName = sftpUsername,
                            Password = sftpPassword
                        };
                        // Fetches the file named logoFilename from the remote root directory "/"
                        // over port 22 into the local images folder.
                        bool success = SFTPTransfer.SFTPDownloadFile(sftpCredentials, logoFilename, "/", localImagesFolder);
                        // The beep sounds only on a successful download. A failed download makes
                        // no sound here, and the page is drawn without a logo.
                        if (success) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }

                // Checked a second time so that a failed or skipped download leaves the logo off
                // instead of passing a missing path to XImage.FromFile.
                if (File.Exists(imagePath))
                {
                    // Load the image
                    XImage image = XImage.FromFile(imagePath);
                    // Placed near the top-left corner and scaled to this fixed width and height,
                    // whatever the size of the source image.
                    gfx.DrawImage(image, 10+additionalPageMargin, 10 + additionalPageMargin, 160.008223214495, 38.0019530134426);
                }
                #endregion


                //Draw Order Detail Box
                XColor xcWhite = XColor.FromArgb(255, 255, 255, 255);
                // All bordered boxes use a white fill and a 1.25-point black border. They are
                // drawn before any text, because a later opaque fill would hide text already drawn
                // in the same area.
                XColor xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XPen xPenBlack = new XPen(xcBlack, 1.25);
                // The main line-item box runs from y 255 to 615 (255 + 360). The item rows, which
                // start at y 261, are drawn inside it.
                XRect xRectMain = new XRect(10+additionalPageMargin, 255+additionalPageMargin, 590, 360);  
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectMain);

                //Draw CLSO Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                // Bottom-left box, y 625 to 690. It holds the Memo header and the memo text.
                XRect xRectLandmarkBox = new XRect(10 + additionalPageMargin, 625 + additionalPageMargin, 280, 65);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectLandmarkBox);

                //Draw CLSO Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                // Bottom-right box, x 300 to 600. It holds the retail and discounted subtotal and
                // total labels with their values.
                XRect xRectShoppeBox = new XRect(300 + additionalPageMargin, 625 + additionalPageMargin, 300, 65);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectShoppeBox);

                //Draw Date Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                // Top-right box pair: this box at x 380 and the quote box at x 489, each 110 wide,
                // so their borders meet. Labels sit at y 45 and values at y 62.
                XRect xRectProjDateBox = new XRect(380+additionalPageMargin, 40+additionalPageMargin, 110, 40);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectProjDateBox);

                //Draw Ship To Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                // Left address box at x 10. Its Ship To twin at x 310 has the same 290 × 75 size,
                // with a 10-point gap between them.
                XRect xRectBorder = new XRect(10 + additionalPageMargin, 135+additionalPageMargin, 290, 75);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectBorder);

                //Draw Dealer Ship Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                XRect xRectDealerBorder = new XRect(310+additionalPageMargin, 135+additionalPageMargin, 290, 75);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectDealerBorder);

                //Draw Quote Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                XRect xRectQuote = new XRect(489 + additionalPageMargin, 40+additionalPageMargin, 110, 40);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectQuote);

                //Draw Set To Box
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                // Second row of the top-right grid, starting at y 79 just under the 40-tall boxes
                // above. It holds the Project Number label and value.
                XRect xRectSetTo = new XRect(380+additionalPageMargin, 79+additionalPageMargin, 110, 30);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectSetTo);

                //Draw Set To Box 2
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xPenBlack = new XPen(xcBlack, 1.25);
                XRect xRectSetTo2 = new XRect(489+additionalPageMargin, 79+additionalPageMargin, 110, 30);
                gfx.DrawRectangle(xPenBlack, new XSolidBrush(xcWhite), xRectSetTo2);

                //Header Customer
                XColor xcLightGray = XColor.FromArgb(0, 255, 255, 255);
                XColor xcBlack2 = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectTrackHeader1 = new XRect(15 + additionalPageMargin, 140+additionalPageMargin, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectTrackHeader1);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Customer", xFont_A10B, new XSolidBrush(xcBlack2), xRectTrackHeader1, XStringFormats.TopLeft);

                //Header Ship To
                XRect xRectDealerHeader1 = new XRect(315 + additionalPageMargin, 140+additionalPageMargin, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectDealerHeader1);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Ship To", xFont_A10B, new XSolidBrush(xcBlack2), xRectDealerHeader1, XStringFormats.TopLeft);

                //Header Contact Name
                XRect xRectTrackHeader = new XRect(10 + additionalPageMargin, 215+additionalPageMargin, 50, 14);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectTrackHeader);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Contact Name", xFont_A10B, new XSolidBrush(xcBlack2), xRectTrackHeader, XStringFormats.TopLeft);

                //Header Terms
                XRect xRectPriceHeader = new XRect(310 + additionalPageMargin, 215+additionalPageMargin, 90 , 14);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectPriceHeader);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Terms", xFont_A10B, new XSolidBrush(xcBlack2), xRectPriceHeader, XStringFormats.TopLeft);

                //Header Notes
                XRect xRectNotesHeader = new XRect(15 + additionalPageMargin, 632+additionalPageMargin, 60, 14);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectNotesHeader);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Memo", xFont_A10B, new XSolidBrush(xcBlack2), xRectNotesHeader, XStringFormats.TopLeft);

                //QuaviVan Header
                XRect xRectCopyrightHeader = new XRect(10 + additionalPageMargin, 759+additionalPageMargin, 600, 14);
                gfx.DrawRectangle(new XSolidBrush(xcLightGray), xRectCopyrightHeader);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(xcBlack2), xRectCopyrightHeader, XStringFormats.TopLeft);

                //Draw Quote Notes
                var dictionaryResult = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                // Retries the notes lookup once after a pause when it returns null. If it is
                // still null, no notes are drawn.
                if (dictionaryResult == null)
                {
                    // Pauses the calling thread before a single retry. A second null result leaves
                    // the notes area blank.
                    Utilities.Utilities.ThreadDelay();
                    dictionaryResult = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                }

                // An empty or missing result draws no notes. The notes area then stays blank.
                if (dictionaryResult != null && dictionaryResult.Count > 0)
                {
                    //Text Box
                    XColor xcWhiteClear = XColor.FromArgb(0, 255, 255, 255);
                    XColor xcBlackMain = XColor.FromArgb(255, 0, 0, 0);
                    // Notes are ordered by each value's SortOrder; the dictionary keys play no
                    // part in the order.
                    var quotedNotes = from note in dictionaryResult
                                orderby note.Value.SortOrder
                                select note;

                    // The first note starts at x 10, y 695, just under the bottom boxes that end
                    // at y 690.
                    int tbNotesStartPosX = 10;
                    int tbNotesStartPosY = 695;

                    foreach (var note in quotedNotes)
                    {
                        XRect xRectNotes = new XRect(tbNotesStartPosX + additionalPageMargin, tbNotesStartPosY+additionalPageMargin, 590, 10);
                        // The transparent fill paints nothing; only the text of each note shows.
                        gfx.DrawRectangle(new XSolidBrush(xcWhiteClear), xRectNotes);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Non-empty notes get a "* " bullet. An empty note draws no text but still
                        // takes its 10-point slot. For example, notes "A", "" and "B" land at y
                        // 695, a blank at 705, and 715.
                        tf.DrawString(string.Format("{0}{1}", (note.Value.Note!=string.Empty?"* ":""), note.Value.Note), xFont_A9, new XSolidBrush(xcBlackMain), xRectNotes, XStringFormats.TopLeft);

                        // The number of notes is not limited here, so note n starts at y 695 + 10
                        // × (n − 1).
                        tbNotesStartPosY = tbNotesStartPosY + 10;
                    }
                }

                //Items Track
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // Column header row at y 238 with these left edges: model 10, description 105, qty
                // 300, list price 325, disc % 400, disc price each 465, ext price 543. The item
                // rows use their own x positions, set further down.
                XRect xRectQty = new XRect(10 + additionalPageMargin, 238+additionalPageMargin, 85, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectQty);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Model#", xFont_A10B, new XSolidBrush(xcBlack), xRectQty, XStringFormats.TopLeft);

                //Product Description Track
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectDetails = new XRect(105 + additionalPageMargin, 238+additionalPageMargin, 175, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectDetails);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(xcBlack), xRectDetails, XStringFormats.TopLeft);

                //Total ListPrice
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectTotalListPrice = new XRect(325 + additionalPageMargin, 238+additionalPageMargin, 70, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectTotalListPrice);
                // Price headers are right-aligned so they line up with the right-aligned amounts
                // in the rows beneath.
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("List Price", xFont_A10B, new XSolidBrush(xcBlack), xRectTotalListPrice, XStringFormats.TopLeft);

                //Draw Project Name
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectmain = new XRect(10 + additionalPageMargin, 110+additionalPageMargin, 350, 23);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectmain);
                tf.Alignment = XParagraphAlignment.Left;
                // Project name in 14-point bold in a 350-wide band just above the address boxes.
                // Text longer than the band wraps within it.
                tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(xcBlack), xRectmain, XStringFormats.TopLeft);

                //Draw Header
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // The rectangle is wider than the space left on the page. Because the text is
                // short and left-aligned, only its starting x matters.
                XRect xTbQuote = new XRect(536 + additionalPageMargin, 10+additionalPageMargin, 170, 26);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbQuote);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("QUOTE", xFont_A18B, new XSolidBrush(xcBlack), xTbQuote, XStringFormats.TopLeft);

                //Draw Info Layouts
                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // The block under the "Customer" header is filled from order.Distributor: company
                // name, first address line, then city, state and postal code at y 190.
                XRect xTbCompanyName = new XRect(15+ additionalPageMargin, 160+additionalPageMargin, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbCompanyName);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Distributor.CompanyName, xFont_C9, new XSolidBrush(xcBlack), xTbCompanyName, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbAddress = new XRect(15 + additionalPageMargin, 175+additionalPageMargin, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbAddress);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Distributor.Address1, xFont_C9, new XSolidBrush(xcBlack), xTbAddress, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // The contact value starts at x 60, right after the 50-wide label rectangle.
                XRect xTbContactName = new XRect(60 + additionalPageMargin, 216 + additionalPageMargin, 230, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbContactName);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ContactName, xFont_C9, new XSolidBrush(xcBlack), xTbContactName, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // The terms value starts at x 350, to the right of the Terms label rectangle at x
                // 310.
                XRect xTbTerms = new XRect(350 + additionalPageMargin, 216 + additionalPageMargin, 190, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbTerms);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Terms, xFont_C9, new XSolidBrush(xcBlack), xTbTerms, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectDiscPriceEach = new XRect(465 + additionalPageMargin, 238 + additionalPageMargin, 70, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectDiscPriceEach);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(xcBlack), xRectDiscPriceEach, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // Centered over the percentage column, whose row values are also centered.
                XRect xRectDiscPercent = new XRect(400 + additionalPageMargin, 238 + additionalPageMargin, 40, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectDiscPercent);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(xcBlack), xRectDiscPercent, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // Totals block layout: retail labels at x 305 with values at x 380, discounted
                // labels at x 455 with values at x 525. Rows are at y 632, 650 and 669. Only the
                // retail side has a shipping row.
                XRect xTbRetailSubtotalLabel = new XRect(305 + additionalPageMargin, 632 + additionalPageMargin, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbRetailSubtotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Retail Subtotal", xFont_A10B, new XSolidBrush(xcBlack), xTbRetailSubtotalLabel, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbShippingEstLabel = new XRect(305 + additionalPageMargin, 650 + additionalPageMargin, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbShippingEstLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Shipping Est.", xFont_A10B, new XSolidBrush(xcBlack), xTbShippingEstLabel, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbRetailTotalLabel = new XRect(305 + additionalPageMargin, 669 + additionalPageMargin, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbRetailTotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Retail Total", xFont_A10B, new XSolidBrush(xcBlack), xTbRetailTotalLabel, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbDiscSubtotalLabel = new XRect(455 + additionalPageMargin, 632 + additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbDiscSubtotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Disc. Subtotal", xFont_A10B, new XSolidBrush(xcBlack), xTbDiscSubtotalLabel, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbDiscTotalLabel = new XRect(455 + additionalPageMargin, 669 + additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbDiscTotalLabel);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Disc. Total", xFont_A10B, new XSolidBrush(xcBlack), xTbDiscTotalLabel, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectQtyHeader = new XRect(300 + additionalPageMargin, 238 + additionalPageMargin, 25, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectQtyHeader);
                tf.Alignment = XParagraphAlignment.Center;
                tf.DrawString("Qty", xFont_A10B, new XSolidBrush(xcBlack), xRectQtyHeader, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xRectExtPrice = new XRect(543 + additionalPageMargin, 238 + additionalPageMargin, 50, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectExtPrice);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(xcBlack), xRectExtPrice, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbCityStateZip = new XRect(15+ additionalPageMargin, 190+additionalPageMargin, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbCityStateZip);
                tf.Alignment = XParagraphAlignment.Left;
                // Default form is "City, ST 12345".
                string cityStateZip = string.Format("{0}, {1} {2}", order.Distributor.City, order.Distributor.State, order.Distributor.PostalCode);
                // With an empty City the comma is dropped, giving "ST 12345" instead of ", ST
                // 12345".
                if (order.Distributor.City == string.Empty) cityStateZip = string.Format("{0} {1}", order.Distributor.State, order.Distributor.PostalCode);
                tf.DrawString(cityStateZip, xFont_C9, new XSolidBrush(xcBlack), xTbCityStateZip, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbCLName = new XRect(315 + additionalPageMargin, 160+additionalPageMargin, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbCLName);
                tf.Alignment = XParagraphAlignment.Left;
                // The Ship To block is filled from order.ShippingData, not from the distributor.
                tf.DrawString(order.ShippingData.ShipName, xFont_C9, new XSolidBrush(xcBlack), xTbCLName, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbCLAddress = new XRect(315 + additionalPageMargin, 175+additionalPageMargin, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbCLAddress);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipAddress1, xFont_C9, new XSolidBrush(xcBlack), xTbCLAddress, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbCLCityState = new XRect(315 + additionalPageMargin, 190+additionalPageMargin, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbCLCityState);
                tf.Alignment = XParagraphAlignment.Left;
                string cityStateZip2 = string.Format("{0}, {1} {2}", order.ShippingData.ShipCity, order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                // Same empty-city rule as the customer block: no leading comma when ShipCity is
                // empty.
                if (order.ShippingData.ShipCity == string.Empty) cityStateZip2 = string.Format("{0} {1}", order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                tf.DrawString(cityStateZip2, xFont_C9, new XSolidBrush(xcBlack), xTbCLCityState, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                // Label for the quote-number value drawn at x 500, y 62.
                XRect xTbQuoteNo = new XRect(500 + additionalPageMargin, 45+additionalPageMargin, 90, 16);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbQuoteNo);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(xcBlack), xTbQuoteNo, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbQuoteDate = new XRect(387 + additionalPageMargin, 45+additionalPageMargin, 90, 16);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbQuoteDate);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(xcBlack), xTbQuoteDate, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbProjectNumber = new XRect(387 + additionalPageMargin, 86+additionalPageMargin, 95, 16);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbProjectNumber);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(xcBlack), xTbProjectNumber, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbProjectNumberResult = new XRect(500 + additionalPageMargin, 88+additionalPageMargin, 95, 16);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbProjectNumberResult);
                tf.Alignment = XParagraphAlignment.Left;
                // The value sits at x 500 beside the Project Number label at x 387.
                tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(xcBlack), xTbProjectNumberResult, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbQuoteDateResult = new XRect(387 + additionalPageMargin, 62+additionalPageMargin, 90, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbQuoteDateResult);
                tf.Alignment = XParagraphAlignment.Left;
                // The date is drawn as the string the order holds; nothing here formats it.
                tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(xcBlack), xTbQuoteDateResult, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbQuoteNoResult = new XRect(500 + additionalPageMargin, 62+additionalPageMargin, 95, 15);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbQuoteNoResult);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(xcBlack), xTbQuoteNoResult, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbPhone = new XRect(10 + additionalPageMargin, 80+additionalPageMargin, 290, 18);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbPhone);
                tf.Alignment = XParagraphAlignment.Left;
                // The three header lines at y 50, 65 and 80 under the logo are fixed text, not
                // values from the order.
                tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0101", xFont_A10, new XSolidBrush(xcBlack), xTbPhone, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbAddress1 = new XRect(10 + additionalPageMargin, 65+additionalPageMargin, 290, 18);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbAddress1);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("100 Sample Road", xFont_A10, new XSolidBrush(xcBlack), xTbAddress1, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbAddress2 = new XRect(10 + additionalPageMargin, 50 + additionalPageMargin, 290, 18);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbAddress2);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(xcBlack), xTbAddress2, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbShipEst = new XRect(380 + additionalPageMargin, 632+additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbShipEst);
                tf.Alignment = XParagraphAlignment.Right;
                // Despite the rectangle names, this row (y 632) is the retail subtotal value
                // beside the "Retail Subtotal" label. The next row (y 650) is shipping, and the
                // one after (y 669) is the retail total.
                tf.DrawString(order.RetailSubtotalText, xFont_C9, new XSolidBrush(xcBlack), xTbShipEst, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbTax = new XRect(380 + additionalPageMargin, 650+additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbTax);
                tf.Alignment = XParagraphAlignment.Right;
                // A shipping estimate of zero or below is shown as "---" instead of an amount.
                string field = order.ShippingEstimate > 0 ? order.ShippingEstimateText : "---";
                tf.DrawString(field, xFont_C9, new XSolidBrush(xcBlack), xTbTax, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbTotal = new XRect(380 + additionalPageMargin, 669+additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbTotal);
                tf.Alignment = XParagraphAlignment.Right;
                // Shipping is added even when "---" is shown. For example, a subtotal of 1,250
                // with shipping 0 gives a total of 1,250, and with shipping 75 gives 1,325.
                string productTotal = StringHelper.Numbers.ConvertToCurrencyText(order.RetailSubtotal + order.ShippingEstimate);
                tf.DrawString(productTotal, xFont_C9, new XSolidBrush(xcBlack), xTbTotal, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xDiscSubtotal = new XRect(525 + additionalPageMargin, 632+additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xDiscSubtotal);
                tf.Alignment = XParagraphAlignment.Right;
                // The discounted side has no shipping row of its own; only its subtotal and total
                // are printed.
                tf.DrawString(order.DiscountedSubtotalText, xFont_C9, new XSolidBrush(xcBlack), xDiscSubtotal, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xDiscTotal = new XRect(525 + additionalPageMargin, 669+additionalPageMargin, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xDiscTotal);
                tf.Alignment = XParagraphAlignment.Right;
                // Adds the same ShippingEstimate as the retail total. For example, a discounted
                // subtotal of 1,000 with shipping 75 gives 1,075.
                string finalTotal = StringHelper.Numbers.ConvertToCurrencyText(order.DiscountedSubtotal + order.ShippingEstimate);
                tf.DrawString(finalTotal, xFont_C9, new XSolidBrush(xcBlack), xDiscTotal, XStringFormats.TopLeft);

                xcWhite = XColor.FromArgb(0, 255, 255, 255);
                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                XRect xTbNoteText = new XRect(15 + additionalPageMargin, 648+additionalPageMargin, 270, 35);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xTbNoteText);
                tf.Alignment = XParagraphAlignment.Left;
                // The memo wraps inside a 270 × 35 box under the Memo header.
                tf.DrawString(order.Memo, xFont_C9, new XSolidBrush(xcBlack), xTbNoteText, XStringFormats.TopLeft);

                //Order Line Items
                double hPosRow = 261;

                // Line items come from the _CurrentOrder field, not the order parameter used for
                // the header values. Enumerable.OrderBy is a stable sort, so the second OrderBy
                // becomes the primary key: products whose upper-cased ProductNum contains
                // "NE-PIP-BOX" sort after all others, and each group keeps its SortOrder. For
                // example, sort orders 1 "ne-pip-box-a", 2 "X", 3 "Y" come out as X, Y, then the
                // box item.
                IOrderedEnumerable<OrderDetail> orderDetailsFactored =
                    _CurrentOrder.OrderDetails.Values
                    .Where(od => od.FactorPrice == true)
                    .OrderBy(od => od.SortOrder)
                    .OrderBy(od => od.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);
                // Non-factored items are the optional ones. They are listed only in the
                // single-page case below.
                IOrderedEnumerable<OrderDetail> orderDetailsNonFactored = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);
                // Caps the priced rows at MaxLinesPerFirstPage; priced items beyond the cap get no
                // row on this page. This is a lazy query, so it is evaluated again by the loop
                // below, by ToList and by each Count() call.
                var orderDetails = orderDetailsFactored.Take(MaxLinesPerFirstPage);
                // includesNonKCD is set true only when the order is not Loaded and at least one
                // capped priced item has NonPDItem false. includesCustomerProvided is set by any
                // drawn row whose NonPDItem is true. Together they decide the blue colouring, the
                // "**" markers and the footnote.
                bool includesNonKCD = false;
                bool includesCustomerProvided = false;
                if (!order.Loaded) { foreach (var detail in orderDetails) { if (!detail.NonPDItem) includesNonKCD = true; } }

                // Materialised once so the row loop works on a fixed list.
                List<OrderDetail> orderDetailList = orderDetails.ToList();
                foreach (OrderDetail od in orderDetailList)
                {
                    // Every item here passed the FactorPrice == true filter, so itemChecked stays
                    // true and these rows use the black regular font, unless the blue override
                    // below applies.
                    bool itemChecked = true;
                    if (od.FactorPrice == false) itemChecked = false;
                    // Any priced row with NonPDItem set arms the footnote condition checked after
                    // the rows are drawn.
                    if (od.NonPDItem) includesCustomerProvided = true;

                    #region Model Number
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    // Gray used for unchecked (optional) rows.
                    XColor xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectAItem = new XRect(15 + additionalPageMargin, hPosRow+additionalPageMargin, 80, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAItem);
                    tf.Alignment = XParagraphAlignment.Left;

                    // The order matters: gray is applied first, then blue replaces it, so a
                    // NonPDItem row is blue even when unchecked.
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    // The "**" prefix appears exactly on the rows coloured blue, matching the "**"
                    // footnote drawn further down.
                    string originalModelNumber = includesNonKCD && od.NonPDItem ? string.Format("**{0}", od.ProductNum) : od.ProductNum;
                    tf.DrawString(originalModelNumber, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAItem, XStringFormats.TopLeft);
                    #endregion

                    #region Product Description
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    // The description cell runs from x 105 to 295, just short of the quantity cell
                    // at x 300. Long descriptions wrap inside its 16-point height.
                    XRect xRectADetail = new XRect(105 + additionalPageMargin, hPosRow+additionalPageMargin, 190, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADetail);
                    tf.Alignment = XParagraphAlignment.Left;
                    string productDescription = string.Format("{0}", od.ProductDesc);

                    // Only items with FactorPrice false get the "[Optional]" prefix.
                    if (!od.FactorPrice) { productDescription = string.Format("[Optional] {0}", od.ProductDesc); }
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;

                    tf.DrawString(productDescription, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADetail, XStringFormats.TopLeft);
                    #endregion

                    #region Quantity
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectAQty = new XRect(300 + additionalPageMargin, hPosRow+additionalPageMargin, 25, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAQty);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    // Quantity is drawn centered in a 25-wide cell at x 300.
                    tf.DrawString(od.Qty.ToString(), itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAQty, XStringFormats.TopLeft);
                    #endregion

                    #region Unit Price
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectAUnitPrice = new XRect(330 + additionalPageMargin, hPosRow+ additionalPageMargin, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAUnitPrice);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The list price column shows UnitPrice plus PriceOverride; the override is
                    // added to the unit price, not used in place of it.
                    string unitPrice = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);

                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    tf.DrawString(unitPrice, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAUnitPrice, XStringFormats.TopLeft);
                    #endregion

                    #region Perc Discount
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectAPercentDiscount = new XRect(405 + additionalPageMargin, hPosRow+ additionalPageMargin, 30, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAPercentDiscount);
                    tf.Alignment = XParagraphAlignment.Center;
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    // The percentage column shows the DiscountPercent text as stored. The prices
                    // below are computed from the numeric Discount member instead.
                    tf.DrawString(od.DiscountPercent, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAPercentDiscount, XStringFormats.TopLeft);
                    #endregion

                    #region Discounted Unit Price
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectADiscountedUnitPrice = new XRect(445 + additionalPageMargin, hPosRow + additionalPageMargin, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADiscountedUnitPrice);
                    tf.Alignment = XParagraphAlignment.Right;

                    // Example: UnitPrice 200, PriceOverride 0, Discount 15 gives 200 × 85 / 100 =
                    // 170 per unit.
                    double convertedToDouble = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                    string unitPriceConverted = Numbers.ConvertToCurrencyText(convertedToDouble);
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    tf.DrawString(unitPriceConverted, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADiscountedUnitPrice, XStringFormats.TopLeft);
                    #endregion

                    #region Discounted Extended Price
                    xcWhite = XColor.FromArgb(0, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 0, 0);
                    xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                    XRect xRectADiscountedExtendedPrice = new XRect(523 + additionalPageMargin, hPosRow+ additionalPageMargin, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADiscountedExtendedPrice);
                    tf.Alignment = XParagraphAlignment.Right;
                    double convToDouble = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                    // The extended price is the discounted unit price times Qty; for the example
                    // above with Qty 3 that is 170 × 3 = 510. The totals block prints order fields
                    // and does not sum these rows.
                    string convertedPrice = Numbers.ConvertToCurrencyText(convToDouble * od.Qty);
                    if (!itemChecked) xcBlack = xcFontGrayforeColor;
                    if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                    tf.DrawString(convertedPrice, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADiscountedExtendedPrice, XStringFormats.TopLeft);
                    #endregion
                    // Moves down one row. Rows are LineItemVSpacing points apart, starting at y
                    // 261.
                    hPosRow = hPosRow + LineItemVSpacing;
                }

                // Optional items are listed on this page only when the whole quote is a single
                // page.
                if (TotalPages == 1)
                {
                    // All or nothing. Using 20 as an example for MaxLinesPerFirstPage: 12 priced
                    // plus 6 optional = 18 are all drawn, while 12 plus 9 = 21 draws no optional
                    // row at all. If the priced rows alone reach the cap, none are drawn.
                    if (orderDetails.Count() < MaxLinesPerFirstPage && (orderDetails.Count() + orderDetailsNonFactored.Count()) <= MaxLinesPerFirstPage)
                    {
                        // Optional rows continue from hPosRow, directly below the last priced row.
                        foreach (OrderDetail od in orderDetailsNonFactored)
                        {
                            bool itemChecked = true;
                            // Every item here has FactorPrice false, so itemChecked is always
                            // false: gray italic text and an "[Optional]" description.
                            if (od.FactorPrice == false) itemChecked = false;
                            // This can arm includesCustomerProvided, but includesNonKCD depends
                            // only on the priced items checked earlier.
                            if (od.NonPDItem) includesCustomerProvided = true;

                            #region Model Number
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            XColor xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectAItem = new XRect(15 + additionalPageMargin, hPosRow+additionalPageMargin, 80, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAItem);
                            tf.Alignment = XParagraphAlignment.Left;

                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            // The blue override still beats gray for optional NonPDItem rows, as
                            // in the priced loop.
                            if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            string originalModelNumber = includesNonKCD && od.NonPDItem? string.Format("**{0}", od.ProductNum):od.ProductNum;
                            tf.DrawString(originalModelNumber, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAItem, XStringFormats.TopLeft);
                            #endregion

                            #region Product Description
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectADetail = new XRect(105 + additionalPageMargin, hPosRow+additionalPageMargin, 190, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADetail);
                            tf.Alignment = XParagraphAlignment.Left;
                            string productDescription = string.Format("{0}", od.ProductDesc);

                            if (!od.FactorPrice) { productDescription = string.Format("[Optional] {0}", od.ProductDesc); }
                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;

                            tf.DrawString(productDescription, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADetail, XStringFormats.TopLeft);
                            #endregion

                            #region Quantity
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectAQty = new XRect(300 + additionalPageMargin, hPosRow+ additionalPageMargin, 25, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAQty);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            tf.DrawString(od.Qty.ToString(), itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAQty, XStringFormats.TopLeft);
                            #endregion

                            #region Unit Price
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectAUnitPrice = new XRect(330 + additionalPageMargin, hPosRow+ additionalPageMargin, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAUnitPrice);
                            tf.Alignment = XParagraphAlignment.Right;
                            string unitPrice = StringHelper.Numbers.ConvertToCurrencyText(od.UnitPrice + od.PriceOverride);

                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if (includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            tf.DrawString(unitPrice, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAUnitPrice, XStringFormats.TopLeft);
                            #endregion

                            #region Perc Discount
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectAPercentDiscount = new XRect(405 + additionalPageMargin, hPosRow+ additionalPageMargin, 30, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectAPercentDiscount);
                            tf.Alignment = XParagraphAlignment.Center;
                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if(includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            tf.DrawString(od.DiscountPercent, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectAPercentDiscount, XStringFormats.TopLeft);
                            #endregion

                            #region Discounted Unit Price
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectADiscountedUnitPrice = new XRect(445 + additionalPageMargin, hPosRow + additionalPageMargin, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADiscountedUnitPrice);
                            tf.Alignment = XParagraphAlignment.Right;

                            // Same calculation as for priced rows: (UnitPrice + PriceOverride) ×
                            // (100 − Discount) / 100.
                            double convertedToDouble = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                            string unitPriceConverted = Numbers.ConvertToCurrencyText(convertedToDouble);
                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if(includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            tf.DrawString(unitPriceConverted, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADiscountedUnitPrice, XStringFormats.TopLeft);
                            #endregion

                            #region Discounted Extended Price
                            xcWhite = XColor.FromArgb(0, 255, 255, 255);
                            xcBlack = XColor.FromArgb(255, 0, 0, 0);
                            xcFontGrayforeColor = XColor.FromArgb(255, 154, 154, 154);

                            XRect xRectADiscountedExtendedPrice = new XRect(523 + additionalPageMargin, hPosRow+ additionalPageMargin, 70, 16);
                            gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectADiscountedExtendedPrice);
                            tf.Alignment = XParagraphAlignment.Right;
                            double convToDouble = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                            // The extended amount for an optional row is computed and shown the
                            // same way as for a priced row.
                            string convertedPrice = Numbers.ConvertToCurrencyText(convToDouble * od.Qty);
                            if (!itemChecked) xcBlack = xcFontGrayforeColor;
                            if(includesNonKCD && od.NonPDItem) xcBlack = xTbNonKCD_ForegroundColor;
                            tf.DrawString(convertedPrice, itemChecked ? xFont_C8 : xFont_C8i, new XSolidBrush(xcBlack), xRectADiscountedExtendedPrice, XStringFormats.TopLeft);
                            #endregion
                            // Advances by the same spacing as the priced rows, so both groups form
                            // one continuous list.
                            hPosRow = hPosRow + LineItemVSpacing;
                        }
                    }
                }

                // The footnote appears only when the order is not Loaded and the drawn rows
                // include both NonPDItem and non-NonPDItem priced entries.
                if (includesNonKCD && includesCustomerProvided)
                {
                    //Text Box 1
                    xcWhite = XColor.FromArgb(255, 255, 255, 255);
                    // The footnote text uses the same blue family as the marked rows (alpha 255,
                    // RGB 0, 90, 255).
                    xcBlack = XColor.FromArgb(255, 0, 90, 255);
                    // A fresh 9-point regular font built from the default quote font name, rather
                    // than one of the shared font fields used elsewhere.
                    XFont xFont = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 9, XFontStyleEx.Regular);
                    // Sits at the right end of the notes area starting at y 695. It is drawn after
                    // the notes, so its opaque white fill covers anything the notes drew in this
                    // rectangle.
                    XRect xRectNonKCD1 = new XRect(450 + additionalPageMargin, 695 + additionalPageMargin, 150, 10);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectNonKCD1);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("** Blue line items will not be present", xFont, new XSolidBrush(xcBlack), xRectNonKCD1, XStringFormats.TopLeft);

                    //Text Box 2
                    xcWhite = XColor.FromArgb(255, 255, 255, 255);
                    xcBlack = XColor.FromArgb(255, 0, 90, 255);
                    xFont = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 9, XFontStyleEx.Regular);
                    // The second footnote line is 10 points lower and indented 10 points from the
                    // first.
                    XRect xRectNonKCD = new XRect(460 + additionalPageMargin, 705 + additionalPageMargin, 150, 10);
                    gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectNonKCD);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("in the audited KCD.", xFont, new XSolidBrush(xcBlack), xRectNonKCD, XStringFormats.TopLeft);
                }

                //QuaviVan Footer
                string pageNumber = string.Format("{0}", "1");

                xcBlack = XColor.FromArgb(255, 0, 0, 0);
                xcWhite = XColor.FromArgb(255, 255, 255, 255);
                // The footer band runs from y 773 to 791, inside the 792-point page height.
                XRect xRectFooter = new XRect(10 + additionalPageMargin, 773+additionalPageMargin, 590, 18);
                gfx.DrawRectangle(new XSolidBrush(xcWhite), xRectFooter);
                tf.Alignment = XParagraphAlignment.Center;
                // This page is always numbered 1. The total comes from TotalPages, for example
                // "Page 1 of 3".
                tf.DrawString(string.Format("Page {0} of {1}", pageNumber, TotalPages), xFont_A10, new XSolidBrush(xcBlack), xRectFooter, XStringFormats.TopLeft);
            }
            catch (Exception e)
            {
                // Any exception is written to the console, the page is removed from the document
                // and the exception is passed on to the caller.
                Console.WriteLine(e.Message);
                document.Pages.Remove(page);
                throw;
            }

            // The page already belongs to the document; it is returned so the caller can keep
            // working with it.
            return page;
        }
    }
}
