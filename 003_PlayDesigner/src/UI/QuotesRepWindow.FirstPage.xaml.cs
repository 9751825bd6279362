/*
 * Lays out the first page of a printable quote with PDFsharp, placing every box and string at
 * fixed point coordinates on a page whose origin is the top-left corner and whose y values grow
 * downward. One XTextFormatter is shared by every string, so its Alignment is set again before
 * each draw. The header, the party boxes and the totals read the order argument, while the
 * line-item rows read the window's _CurrentOrder field and split it into priced product lines and
 * optional lines. Quote notes come from a database call, and the logo comes from a local file or
 * an SFTP download. Opaque white boxes are drawn before the text that sits on them.
 */
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using static PlayDesigner.UI.QuotesWindow;

namespace PlayDesigner.UI
{
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// Draws page one of a printable price quote onto a new page appended to the document. It
        /// covers the header, the bill-to and ship-to boxes, the line-item table, the totals, the
        /// notes and the footer. If drawing throws partway, the catch block logs the message,
        /// removes the page from the document and rethrows. A failure therefore leaves no partly
        /// drawn page in the document. TotalPages is printed in the
        /// footer, and it also decides whether optional lines can fit on this page.
        /// </summary>
        private PdfPage CreatePriceQuote_FirstPage(PdfDocument document, Order order, bool ShowDates, int TotalPages)
        {
            // Create an empty page
            PdfPage page = document.AddPage();

            // Any exception from here on is written to the console, the page is removed from the
            // document and the exception is passed on to the caller.
            try
            {
                // Prepare for using PDFSharp
                // https://stackoverflow.com/questions/32488359/how-to-convert-inches-to-points-for-pdfsharp
                double pts = 72;

                // At 72 points per inch this gives 612 by 792 points, a US Letter page. Every
                // coordinate below assumes that size, and the lowest box, the page-number line,
                // ends at 773 + 18 = 791, just inside the bottom edge.
                page.Width = XUnit.FromPoint(8.5 * pts);
                // Both sizes are set before XGraphics.FromPdfPage below, so the graphics object is
                // created for the final page size.
                page.Height = XUnit.FromPoint(11 * pts);

                // Get an XGraphics object for drawing
                XGraphics gfx = XGraphics.FromPdfPage(page);

                // One formatter serves every string on the page. Its Alignment property keeps its
                // last value between calls, so each draw below sets it first. Text is wrapped
                // inside the rectangle it is given, and every call passes XStringFormats.TopLeft,
                // so horizontal placement comes only from Alignment.
                XTextFormatter tf = new XTextFormatter(gfx);

                //Get Logos
                double xPos = 0;
                // xPos and yPos are never changed after this, so they stay 0. Every rectangle adds
                // them, so giving either one a value would shift the whole layout by that many
                // points.
                double yPos = 0;
                // Holds the path of the logo that is finally drawn: first the per-user local copy,
                // then possibly the shared support-folder copy chosen below.
                string imgFilename;

                // The logo file chosen depends on the user class. Only the QUAVIVAN class gets
                // LogoFilename_Quavivan, and all other classes get the reps logo. ToUpper makes
                // the comparison ignore case.
                string logoFilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;

                //Get local filename (prefer local copy vs network)
                imgFilename = global::System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\PlayDesigner\\SUPPORT\\IMAGES\\" + logoFilename;

                // For any user type other than REP, compared without case, the shared
                // support-folder copy is used when it exists. That path is taken only when its
                // file is there, so a file that is still missing at the check below is always at
                // the per-user local path, and that is the folder the download writes into.
                // Example: a REP user always reads the local folder, while another user whose
                // support copy exists skips the download.
                if (PDU.Instance.UserType.ToUpper() != "REP" && File.Exists(_MainWindow.SupportPath + @"IMAGES\" + logoFilename))
                    imgFilename = _MainWindow.SupportPath + @"IMAGES\" + logoFilename;

                // The download target is the same directory that imgFilename was built from above,
                // so once the transfer succeeds the later File.Exists check finds the new file
                // under the same path.
                string localImagesFolder = global::System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\PlayDesigner\\SUPPORT\\IMAGES\\";

                //If the image does not exist, then use SFTP to download the logo
                if (!File.Exists(imgFilename))
                {
                    //Download the file from the SFTP Server (image server)
                    this.Dispatcher.Invoke(() =>
                    {
                        // Dispatcher.Invoke runs this delegate on the window's dispatcher thread
                        // and returns only after it finishes, so the download is done before the
                        // drawing step checks for the file again. The username and password are
                        // used as stored in the settings, and only the host value is decrypted
                        // with the configured salt.
                        string un = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Username;
                        string pw = _MainWindow.PlayDesignerConfigSettings.IMAGES_SFTP_Password;
                        string hoster = Utilities.Security.Decrypt(_MainWindow.PlayDesignerConfigSettings.SFTP_Host, _MainWindow.PlayDesignerConfigSettings.Salt);

                        // The port is fixed at 22, the standard SSH port that SFTP runs over, and
                        // the host is the decrypted settings value.
                        SFTPCredentials sftpcreds = new SFTPCredentials
                        {
                            Host = hoster,
                            Port = 22,
                            UserName = un,
                            Password = pw
                        };

                        // The file is requested by its bare name from the server's root folder "/"
                        // and saved into the local images folder. A false result does not throw
                        // here: the beep is skipped, and the File.Exists check below then leaves
                        // the logo off the page.
                        bool retVal = Utilities.SFTPTransfer.SFTPDownloadFile(sftpcreds, logoFilename, "/", localImagesFolder);
                        // The three-tone beep sounds only when the transfer reports success.
                        if (retVal) Utilities.Utilities.TripleBeep(1400, 1200, 1000);
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }

                //Draw logo
                if (File.Exists(imgFilename))
                {
                    // A logo that is still missing after the download attempt is skipped with no
                    // error, and the rest of the page is drawn without it.
                    XImage img;
                    // The image is drawn into a fixed box whose top-left corner is at (10, 10),
                    // whatever its own pixel size, so an image with a different aspect ratio is
                    // stretched to that box.
                    img = XImage.FromFile(imgFilename);
                    gfx.DrawImage(img, 10 + xPos, 10 + yPos, 160.008223214495, 38.0019530134426);
                }

                //Type text color
                XColor temp3 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp4 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r1 = new XRect(10 + xPos, 80 + yPos, 290, 18);
                // The fill colour has alpha 0, so this white rectangle is fully transparent and
                // leaves no visible mark; only the black text drawn into the same rectangle shows.
                // Many label and value boxes below repeat this pattern: a transparent fill, then
                // an opaque black text brush.
                gfx.DrawRectangle(new XSolidBrush(temp3), r1);
                tf.Alignment = XParagraphAlignment.Left;
                // The three company lines under the logo sit at y = 50, 65 and 80, in 15-point
                // steps. They are drawn from the bottom line upward, which does not change the
                // result because their fills are transparent.
                tf.DrawString("Tel: (555) 010-0100 Fax: (555) 010-0199", xFont_A10, new XSolidBrush(temp4), r1, XStringFormats.TopLeft);

                //Type text color
                XColor temp5 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp6 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r2 = new XRect(10 + xPos, 65 + yPos, 290, 18);
                // Each of these text rectangles is 18 points tall but the lines are only 15 apart,
                // so neighbouring rectangles overlap by 3 points; with transparent fills neither
                // one hides the other.
                gfx.DrawRectangle(new XSolidBrush(temp5), r2);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("100 Example Road", xFont_A10, new XSolidBrush(temp6), r2, XStringFormats.TopLeft);

                //Type text color
                XColor temp7 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp8 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r3 = new XRect(10 + xPos, 50 + yPos, 290, 18);
                gfx.DrawRectangle(new XSolidBrush(temp7), r3);
                tf.Alignment = XParagraphAlignment.Left;
                // The top company line at y = 50 sits just below the logo, which ends at about 10
                // + 38 = 48.
                tf.DrawString("A ZalviRia Company", xFont_A10, new XSolidBrush(temp8), r3, XStringFormats.TopLeft);

                //QUOTE
                XColor temp9 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp10 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                // The title reads QUOTE unless the order has unlocked items. The same
                // HasUnlockedItems flag is checked again near the end to add the preliminary
                // disclaimer under the quote notes.
                string type = "QUOTE";
                if (order.HasUnlockedItems)
                {
                    type = "PRELIMINARY QUOTE";
                    // The longer preliminary title starts at x = 406, 130 points left of the plain
                    // title's 536, to leave room for its extra words in 18-point bold.
                    XRect r4 = new XRect(406 + xPos, 10 + yPos, 300, 26);
                    gfx.DrawRectangle(new XSolidBrush(temp9), r4);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(type, xFont_A18B, new XSolidBrush(temp10), r4, XStringFormats.TopLeft);
                }
                else
                {
                    // The single word needs less room, so its box starts further right at x = 536
                    // and is 170 points wide.
                    XRect r4 = new XRect(536 + xPos, 10 + yPos, 170, 26);
                    gfx.DrawRectangle(new XSolidBrush(temp9), r4);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(type, xFont_A18B, new XSolidBrush(temp10), r4, XStringFormats.TopLeft);
                }

                //Document Date
                XColor temp11 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp12 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // The four bordered boxes of the date and number grid have opaque white fills and
                // a 1.25-point black pen. They must be drawn before the labels and values placed
                // inside them, because an opaque fill drawn later would paint over that text.
                XPen pen = new XPen(temp12, 1.25);
                // Columns start at x = 380 and 489 and are 110 wide, so 380 + 110 = 490 reaches
                // one point into the second box and the two cells share a single border line.
                XRect r5 = new XRect(380 + xPos, 40 + yPos, 110, 30);
                gfx.DrawRectangle(pen, new XSolidBrush(temp11), r5);

                //Document Date
                XColor temp13 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp14 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XPen pen2 = new XPen(temp14, 1.25);
                // Top-right cell of the grid, holding the quote number label and value drawn
                // later.
                XRect r6 = new XRect(489 + xPos, 40 + yPos, 110, 30);
                gfx.DrawRectangle(pen2, new XSolidBrush(temp13), r6);

                //Document Date
                XColor temp15 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp16 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XPen pen3 = new XPen(temp16, 1.25);
                // The second row starts at y = 69, one point above the 40 + 30 = 70 bottom of the
                // first row, so the rows also share a border; it is 25 tall and ends at 94.
                XRect r7 = new XRect(380 + xPos, 69 + yPos, 110, 25);
                gfx.DrawRectangle(pen3, new XSolidBrush(temp15), r7);

                //Document Date
                XColor temp17 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp18 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XPen pen4 = new XPen(temp18, 1.25);
                // Bottom-right cell of the grid, holding the project number value drawn later.
                XRect r8 = new XRect(489 + xPos, 69 + yPos, 110, 25);
                gfx.DrawRectangle(pen4, new XSolidBrush(temp17), r8);

                //Document Date ('Quote')
                XColor temp19 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp20 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // Each label uses 10-point bold in the upper part of its cell, with the value in
                // the C9 font about 12 points lower: here the label is at y = 43 and the value at
                // y = 55, both 7 points inside the cell that starts at x = 380.
                XRect r9 = new XRect(387 + xPos, 43 + yPos, 90, 16);
                gfx.DrawRectangle(new XSolidBrush(temp19), r9);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote Date", xFont_A10B, new XSolidBrush(temp20), r9, XStringFormats.TopLeft);

                XColor temp21 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp22 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XRect r10 = new XRect(387 + xPos, 55 + yPos, 90, 15);
                gfx.DrawRectangle(new XSolidBrush(temp21), r10);
                tf.Alignment = XParagraphAlignment.Left;
                // QuoteDate is already a string on the order and is printed as it is held; no date
                // formatting happens here.
                tf.DrawString(order.QuoteDate, xFont_C9, new XSolidBrush(temp22), r10, XStringFormats.TopLeft);

                //Document Number ('Quote Number')
                XColor temp23 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp24 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // The right column's text starts at x = 500, 11 points inside the cell that begins
                // at 489.
                XRect r11 = new XRect(500 + xPos, 43 + yPos, 90, 16);
                gfx.DrawRectangle(new XSolidBrush(temp23), r11);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Quote No.", xFont_A10B, new XSolidBrush(temp24), r11, XStringFormats.TopLeft);

                //Document Number (replacing 'Quote No' text in header_
                XColor temp25 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp26 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XRect r12 = new XRect(500 + xPos, 55 + yPos, 95, 15);
                gfx.DrawRectangle(new XSolidBrush(temp25), r12);
                tf.Alignment = XParagraphAlignment.Left;
                // QuoteNumber is printed as it is held. Its box is 95 wide, and the formatter
                // wraps text at that width rather than widening the box.
                tf.DrawString(order.QuoteNumber, xFont_C9, new XSolidBrush(temp26), r12, XStringFormats.TopLeft);

                //Project Number ('Project Number')
                XColor temp27 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp28 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // The Project Number label sits at y = 76, inside the lower row that spans 69 to
                // 94; its value to the right is placed at y = 78, two points lower than the label.
                XRect r13 = new XRect(387 + xPos, 76 + yPos, 95, 16);
                gfx.DrawRectangle(new XSolidBrush(temp27), r13);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Project Number", xFont_A10B, new XSolidBrush(temp28), r13, XStringFormats.TopLeft);

                //Project Number (replacing 'Project No' text in header_
                XColor temp29 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp30 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XRect r14 = new XRect(500 + xPos, 78 + yPos, 95, 16);
                gfx.DrawRectangle(new XSolidBrush(temp29), r14);
                tf.Alignment = XParagraphAlignment.Left;
                // ProjectNumber is printed as it is held, in C9 like the other grid values.
                tf.DrawString(order.ProjectNumber, xFont_C9, new XSolidBrush(temp30), r14, XStringFormats.TopLeft);

                //Project Name (Central Black Bar)_ TITLE
                XColor temp35 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp36 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r17 = new XRect(10 + xPos, 100 + yPos, 350, 23);
                // The project name is the largest text on the page, 14-point bold, in a 350-wide
                // box at y = 100 under the company lines.
                gfx.DrawRectangle(new XSolidBrush(temp35), r17);
                tf.Alignment = XParagraphAlignment.Left;
                // ProjectName is printed as it is held. The formatter wraps it at 350 points if it
                // is longer than that.
                tf.DrawString(order.ProjectName, xFont_A14B, new XSolidBrush(temp36), r17, XStringFormats.TopLeft);

                //BILL TO
                XColor temp37 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp38 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // Bill-to frame: an opaque white box from y = 120 to 195 with a black border. Like
                // the grid above, it is drawn before its four text lines so that its fill does not
                // cover them.
                XPen pen5 = new XPen(temp38, 1.25);
                XRect r18 = new XRect(10 + xPos, 120 + yPos, 290, 75);
                gfx.DrawRectangle(pen5, new XSolidBrush(temp37), r18);

                XColor temp39 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp40 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r19 = new XRect(15 + xPos, 125 + yPos, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(temp39), r19);
                tf.Alignment = XParagraphAlignment.Left;
                // Bill-to text sits 5 points inside the frame (x = 15, width 280) at y = 125, 145,
                // 160 and 175: a bold heading, then the distributor's company name, first address
                // line and city line.
                tf.DrawString("Customer", xFont_A10B, new XSolidBrush(temp40), r19, XStringFormats.TopLeft);

                //Body text
                XColor temp41 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp42 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r20 = new XRect(15 + xPos, 145 + yPos, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(temp41), r20);
                tf.Alignment = XParagraphAlignment.Left;
                // The customer block is filled from order.Distributor, so the distributor's
                // company name is the customer shown on the quote.
                tf.DrawString(order.Distributor.CompanyName, xFont_C9, new XSolidBrush(temp42), r20, XStringFormats.TopLeft);

                //Body text
                XColor temp43 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp44 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r21 = new XRect(15 + xPos, 160 + yPos, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(temp43), r21);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.Distributor.Address1, xFont_C9, new XSolidBrush(temp44), r21, XStringFormats.TopLeft);

                //Body text
                XColor temp45 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp46 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r22 = new XRect(15 + xPos, 175 + yPos, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(temp45), r22);
                tf.Alignment = XParagraphAlignment.Left;
                // Builds the city line from the distributor fields. Example: City "Midtown", State
                // "OH", PostalCode "12345" gives "Midtown, OH 12345". Only a City equal to
                // String.Empty takes the shorter form below; a null City does not equal
                // String.Empty, and String.Format prints null as nothing, so it gives ", OH
                // 12345".
                string text = String.Format("{0}, {1} {2}", order.Distributor.City, order.Distributor.State, order.Distributor.PostalCode);
                // With an empty City the comma is dropped as well: State "OH" and PostalCode
                // "12345" give "OH 12345".
                if(order.Distributor.City == String.Empty)
                    text = String.Format("{0} {1}", order.Distributor.State, order.Distributor.PostalCode);
                tf.DrawString(text, xFont_C9, new XSolidBrush(temp46), r22, XStringFormats.TopLeft);

                //'SHIP TO / JOB ADDRESS
                XColor temp47 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp48 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                // The ship-to frame mirrors the bill-to frame 300 points to the right, spanning x
                // = 310 to 600, with the same height and pen.
                XPen pen6 = new XPen(temp48, 1.25);
                XRect r23 = new XRect(310 + xPos, 120 + yPos, 290, 75);
                gfx.DrawRectangle(pen6, new XSolidBrush(temp47), r23);

                XColor temp49 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp50 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r24 = new XRect(315 + xPos, 125 + yPos, 280, 18);
                gfx.DrawRectangle(new XSolidBrush(temp49), r24);
                tf.Alignment = XParagraphAlignment.Left;
                // Ship-to text uses the same y positions as the bill-to text (125, 145, 160, 175)
                // but is read from order.ShippingData.
                tf.DrawString("Ship To", xFont_A10B, new XSolidBrush(temp50), r24, XStringFormats.TopLeft);

                XColor temp51 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp52 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r25 = new XRect(315 + xPos, 145 + yPos, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(temp51), r25);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipName, xFont_C9, new XSolidBrush(temp52), r25, XStringFormats.TopLeft);

                XColor temp53 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp54 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r26 = new XRect(315 + xPos, 160 + yPos, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(temp53), r26);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(order.ShippingData.ShipAddress1, xFont_C9, new XSolidBrush(temp54), r26, XStringFormats.TopLeft);

                XColor temp55 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp56 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r27 = new XRect(315 + xPos, 175 + yPos, 280, 15);
                gfx.DrawRectangle(new XSolidBrush(temp55), r27);
                tf.Alignment = XParagraphAlignment.Left;
                // The text variable from the bill-to block is overwritten here with the same City,
                // State and PostalCode rule applied to the shipping fields, including the dropped
                // comma when ShipCity is exactly empty.
                text = String.Format("{0}, {1} {2}", order.ShippingData.ShipCity, order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                if (order.ShippingData.ShipCity == String.Empty)
                    text = String.Format("{0} {1}", order.ShippingData.ShipState, order.ShippingData.ShipPostalCode);
                tf.DrawString(text, xFont_C9, new XSolidBrush(temp56), r27, XStringFormats.TopLeft);

                //HEADER #3: Contact/Terms
                XColor temp57 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp58 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                // The contact and terms row at y = 200 sits just under the two frames, which end
                // at 195. Labels and values alternate along one line: the contact label at x = 10
                // with its value at 60, and the terms label at 310 with its value at 350.
                XRect r28 = new XRect(10 + xPos, 200 + yPos, 50, 14);
                gfx.DrawRectangle(new XSolidBrush(temp57), r28);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Contact Name", xFont_A10B, new XSolidBrush(temp58), r28, XStringFormats.TopLeft);

                XColor temp59 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp60 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r30 = new XRect(60 + xPos, 201 + yPos, 230, 14);
                gfx.DrawRectangle(new XSolidBrush(temp59), r30);
                tf.Alignment = XParagraphAlignment.Left;
                // ContactName is printed at y = 201, one point lower than its label, in a 230-wide
                // box.
                tf.DrawString(order.ContactName, xFont_C9, new XSolidBrush(temp60), r30, XStringFormats.TopLeft);

                XColor temp61 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp62 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r31 = new XRect(310 + xPos, 200 + yPos, 90, 14);
                gfx.DrawRectangle(new XSolidBrush(temp61), r31);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Terms", xFont_A10B, new XSolidBrush(temp62), r31, XStringFormats.TopLeft);

                XColor temp63 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp64 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r32 = new XRect(350 + xPos, 201 + yPos, 190, 14);
                gfx.DrawRectangle(new XSolidBrush(temp63), r32);
                tf.Alignment = XParagraphAlignment.Left;
                // Terms is printed as held by the order, in a 190-wide box that ends at x = 540.
                tf.DrawString(order.Terms, xFont_C9, new XSolidBrush(temp64), r32, XStringFormats.TopLeft);

                // currY is the top of the table header row. Only the header cells use it: the row
                // loop below keeps its own counter i, and the table frame and the totals use fixed
                // numbers, so changing currY moves just the column titles.
                double currY = 214;

                // CHART HEADER
                //Item (line item number)
                XColor temp65 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp66 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r33 = new XRect(10 + xPos, currY + yPos, 85, 15);
                gfx.DrawRectangle(new XSolidBrush(temp65), r33);
                tf.Alignment = XParagraphAlignment.Left;
                // Column header cells, left to right: model at x = 10, description at 105,
                // quantity at 300, list price at 325, discount percent at 400, discounted unit
                // price at 465 and extended price at 543. The money columns are right-aligned and
                // the two short ones are centered, matching how the row values below are aligned.
                tf.DrawString("Model#", xFont_A10B, new XSolidBrush(temp66), r33, XStringFormats.TopLeft);

                //Description
                XColor temp67 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp68 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r34 = new XRect(105 + xPos, currY + yPos, 175, 15);
                gfx.DrawRectangle(new XSolidBrush(temp67), r34);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Product Description", xFont_A10B, new XSolidBrush(temp68), r34, XStringFormats.TopLeft);

                //Qty
                XColor temp69 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp70 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r35 = new XRect(300 + xPos, currY + yPos, 25, 15);
                gfx.DrawRectangle(new XSolidBrush(temp69), r35);
                //Center text paragraph
                tf.Alignment = XParagraphAlignment.Center;
                // Alignment is now Center and would stay Center for the next string, which is why
                // the list-price header sets Right before drawing.
                tf.DrawString("Qty", xFont_A10B, new XSolidBrush(temp70), r35, XStringFormats.TopLeft);

                //List Price
                XColor temp71 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp72 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r36 = new XRect(325 + xPos, currY + yPos, 70, 15);
                gfx.DrawRectangle(new XSolidBrush(temp71), r36);
                tf.Alignment = XParagraphAlignment.Right;
                // List price is right-aligned so the header lines up with the right-aligned
                // currency values under it.
                tf.DrawString("List Price", xFont_A10B, new XSolidBrush(temp72), r36, XStringFormats.TopLeft);

                //Disc. %
                XColor temp73 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp74 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r37 = new XRect(400 + xPos, currY + yPos, 40, 15);
                gfx.DrawRectangle(new XSolidBrush(temp73), r37);
                //Center text paragraph
                tf.Alignment = XParagraphAlignment.Center;
                // Center alignment is used again for the short discount-percent column.
                tf.DrawString("Disc. %", xFont_A10B, new XSolidBrush(temp74), r37, XStringFormats.TopLeft);

                //Price Each
                XColor temp75 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp76 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r38 = new XRect(465 + xPos, currY + yPos, 70, 15);
                gfx.DrawRectangle(new XSolidBrush(temp75), r38);
                tf.Alignment = XParagraphAlignment.Right;
                tf.DrawString("Disc. Price Ea.", xFont_A10B, new XSolidBrush(temp76), r38, XStringFormats.TopLeft);

                //Extended Price
                XColor temp77 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp78 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r39 = new XRect(543 + xPos, currY + yPos, 50, 15);
                gfx.DrawRectangle(new XSolidBrush(temp77), r39);
                tf.Alignment = XParagraphAlignment.Right;
                // The extended-price header ends at 543 + 50 = 593, the same right edge as the
                // extended-price values in each row.
                tf.DrawString("Ext. Price", xFont_A10B, new XSolidBrush(temp78), r39, XStringFormats.TopLeft);

                //Border around itemised line area
                XColor temp79 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                XColor temp80 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };
                XPen pen7 = new XPen(temp80, 1.25);
                // Table frame from y = 231 to 591 (231 + 360), just below the 15-point header row
                // that ends at 214 + 15 = 229. Rows start at y = 237 inside it. Its fill is
                // opaque, so it has to be drawn before any row, which the order here gives.
                XRect r40 = new XRect(10 + xPos, 231 + yPos, 590, 360);
                gfx.DrawRectangle(pen7, new XSolidBrush(temp79), r40);

                // totalsY = 601 leaves a 10-point gap below the 591 bottom of the table frame. The
                // memo and totals boxes hang from it, but the memo body at y = 623 is a fixed
                // number and does not follow totalsY.
                double totalsY = 601;

                //Type text color
                XColor temp81 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp82 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw border around memo
                XPen pen8 = new XPen(temp82, 1.25);
                // The memo frame spans x = 10 to 290 and y = 601 to 666; the totals frame to its
                // right starts at x = 300, leaving a 10-point gap.
                XRect r41 = new XRect(10 + xPos, totalsY + yPos, 280, 65);
                gfx.DrawRectangle(pen8, new XSolidBrush(temp81), r41);

                XColor temp83 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp84 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r42 = new XRect(15 + xPos, totalsY + 7 + yPos, 60, 14);
                gfx.DrawRectangle(new XSolidBrush(temp83), r42);
                tf.Alignment = XParagraphAlignment.Left;
                // The memo heading sits at totalsY + 7 = 608, on the same line as the first totals
                // row.
                tf.DrawString("Memo", xFont_A10B, new XSolidBrush(temp84), r42, XStringFormats.TopLeft);

                //Memo text
                //Body text
                XColor temp85 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp86 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r43 = new XRect(15 + xPos, 623 + yPos, 270, 35);
                gfx.DrawRectangle(new XSolidBrush(temp85), r43);
                tf.Alignment = XParagraphAlignment.Left;
                // The memo body box is 270 by 35 points. Memo is printed as held, and the
                // formatter wraps it at that width inside the frame.
                tf.DrawString(order.Memo, xFont_C9, new XSolidBrush(temp86), r43, XStringFormats.TopLeft);

                //Type text color
                XColor temp87 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp88 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw border around totals
                XPen pen9 = new XPen(temp88, 1.25);
                XRect r44 = new XRect(300 + xPos, totalsY + yPos, 300, 65);
                // The totals frame spans x = 300 to 600 and has the same 65-point height as the
                // memo frame, so the two bottoms line up at 666.
                gfx.DrawRectangle(pen9, new XSolidBrush(temp87), r44);

                XColor temp89 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp90 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r45 = new XRect(305 + xPos, totalsY + 7 + yPos, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(temp89), r45);
                tf.Alignment = XParagraphAlignment.Left;
                // The totals area has three rows at totalsY + 7, + 25 and + 44 (608, 626, 645).
                // Retail labels are at x = 305 with values right-aligned in 380 to 450; discount
                // labels are at 455 with values in 525 to 595. The discount side has no shipping
                // row, so it has two rows, not three.
                tf.DrawString("Retail Subtotal", xFont_A10B, new XSolidBrush(temp90), r45, XStringFormats.TopLeft);

                XColor temp91 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp92 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r46 = new XRect(305 + xPos, totalsY + 25 + yPos, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(temp91), r46);
                tf.Alignment = XParagraphAlignment.Left;
                // The shipping row is the middle row of the retail side, at 626.
                tf.DrawString("Shipping Est.", xFont_A10B, new XSolidBrush(temp92), r46, XStringFormats.TopLeft);

                //Left totals
                XColor temp93 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp94 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r47 = new XRect(305 + xPos, totalsY + 44 + yPos, 75, 14);
                gfx.DrawRectangle(new XSolidBrush(temp93), r47);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Retail Total", xFont_A10B, new XSolidBrush(temp94), r47, XStringFormats.TopLeft);

                XColor temp97 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp98 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r49 = new XRect(455 + xPos, totalsY + 7 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp97), r49);
                tf.Alignment = XParagraphAlignment.Left;
                // Discount labels occupy 455 to 525, directly left of the discount values that
                // start at 525.
                tf.DrawString("Disc. Subtotal", xFont_A10B, new XSolidBrush(temp98), r49, XStringFormats.TopLeft);

                XColor temp99 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp100 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r50 = new XRect(455 + xPos, totalsY + 44 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp99), r50);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("Disc. Total", xFont_A10B, new XSolidBrush(temp100), r50, XStringFormats.TopLeft);

                //Right
                XColor temp101 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp102 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r51 = new XRect(380 + xPos, totalsY + 7 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp101), r51);
                tf.Alignment = XParagraphAlignment.Right;
                // RetailSubtotalText is drawn as the order gives it; the two totals below are
                // computed here instead.
                tf.DrawString(order.RetailSubtotalText, xFont_C9, new XSolidBrush(temp102), r51, XStringFormats.TopLeft);

                XColor temp103 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp104 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r52 = new XRect(380 + xPos, totalsY + 25 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp103), r52);
                tf.Alignment = XParagraphAlignment.Right;
                // Only a positive estimate is shown; zero or a negative value prints "---". Both
                // totals below still add ShippingEstimate whatever its sign, so with an estimate
                // of 0 they equal their subtotals.
                string shippingPrice = order.ShippingEstimate > 0 ? order.ShippingEstimateText : "---";
                tf.DrawString(shippingPrice, xFont_C9, new XSolidBrush(temp104), r52, XStringFormats.TopLeft);

                XColor temp105 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp106 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r53 = new XRect(380 + xPos, totalsY + 44 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp105), r53);
                tf.Alignment = XParagraphAlignment.Right;
                // Retail total = retail subtotal + shipping estimate, then formatted by
                // ConvertToCurrencyText. Example: 1,000 + 150 = 1,150.
                string retailTotal = StringHelper.Numbers.ConvertToCurrencyText(order.RetailSubtotal + order.ShippingEstimate);
                tf.DrawString(retailTotal, xFont_C9, new XSolidBrush(temp106), r53, XStringFormats.TopLeft);

                //Right side
                XColor temp107 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp108 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r54 = new XRect(525 + xPos, totalsY + 7 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp107), r54);
                tf.Alignment = XParagraphAlignment.Right;
                // DiscountedSubtotalText is drawn as the order gives it, in the top-right value
                // cell.
                tf.DrawString(order.DiscountedSubtotalText, xFont_C9, new XSolidBrush(temp108), r54, XStringFormats.TopLeft);

                XColor temp109 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp110 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                XRect r55 = new XRect(525 + xPos, totalsY + 44 + yPos, 70, 14);
                gfx.DrawRectangle(new XSolidBrush(temp109), r55);
                tf.Alignment = XParagraphAlignment.Right;
                // The discounted total adds the same shipping estimate to the discounted subtotal,
                // so shipping is not discounted. Example: a discounted subtotal of 800 with a 150
                // estimate gives 950.
                string discountTotal = StringHelper.Numbers.ConvertToCurrencyText(order.DiscountedSubtotal + order.ShippingEstimate);
                tf.DrawString(discountTotal, xFont_C9, new XSolidBrush(temp110), r55, XStringFormats.TopLeft);

                // i is the top y of the next line-item row. It starts 6 points below the top of
                // the table frame (231), grows by LineItemVSpacing after each row, and is shared
                // by the product loop and the option loop so that options continue below the last
                // product row.
                double i = 237;

                // The rows come from the window's _CurrentOrder, not from the order parameter used
                // for the header and totals. Lines with FactorPrice true are the priced product
                // lines; the rest are options. Both sets are sorted by SortOrder. These LINQ
                // queries are deferred, so each foreach or Count() below runs the filter and sort
                // again over OrderDetails.
                IOrderedEnumerable<OrderDetail> ProdLines = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice).OrderBy(od => od.SortOrder);
                // The option query has no Take; whether any option is drawn on this page is
                // decided by the fit test after the product loop.
                IOrderedEnumerable<OrderDetail> OptLines = _CurrentOrder.OrderDetails.Values.Where(od => !od.FactorPrice).OrderBy(od => od.SortOrder);
                // At most MaxLinesPerFirstPage product lines go on this page; Take returns fewer
                // when fewer exist, and none for an empty order.
                IEnumerable<OrderDetail> CurrentLines = ProdLines.Take(MaxLinesPerFirstPage);

                // Set by any drawn line, product or option, that is a NonPDItem. Together with
                // printWarning it decides whether the footnote near the bottom of the page is
                // drawn.
                bool HasNonPDItems = false;
                // Marking applies only to an order that is not Loaded and only when at least one
                // shown product line has NonPDItem false. Example: on an unloaded order, line A
                // (NonPDItem false) and line B (NonPDItem true) set printWarning, so B is later
                // drawn as "**B" in the warning colour. If every shown line is a NonPDItem,
                // nothing is marked. Option lines take no part in this check.
                bool printWarning = false;
                if (!order.Loaded)
                {
                    // Only the product lines on this page are scanned. Once set, the flag stays
                    // true; later lines cannot clear it.
                    foreach (OrderDetail card in CurrentLines)
                    {
                        if (!card.NonPDItem) printWarning = true;
                    }
                }

                // Each product row draws seven cells at the same y = i: model number, description,
                // quantity, list price, discount percent, discounted unit price and extended
                // price. Each cell first paints its transparent box, then sets alignment, picks a
                // colour and draws.
                foreach (OrderDetail card in CurrentLines)
                {
                    // Every line in ProdLines has FactorPrice true, so in this loop the regular C8
                    // font and black text are used unless the warning colour applies.
                    bool FactorPrice = true;
                    if (!card.FactorPrice) FactorPrice = false;

                    //Model's line item
                    if (card.NonPDItem) HasNonPDItems = true;
                    //Type text color
                    XColor temp138 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp139 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    // Mid-grey (154, 154, 154) is the text colour for lines that are not
                    // factor-priced. Each cell below builds its own copy and chooses between
                    // black, grey and the warning colour.
                    XColor temp140 = new XColor();
                    temp140.A = 255;
                    temp140.R = 154;
                    temp140.G = 154;
                    temp140.B = 154;

                    //Draw text box around text
                    XRect r69 = new XRect(15 + xPos, i + yPos, 80, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp138), r69);
                    tf.Alignment = XParagraphAlignment.Left;
                    if (FactorPrice == false) temp139 = temp140;
                    // The warning colour is assigned after the grey choice, so for a marked line
                    // it takes precedence over grey.
                    if (printWarning && card.NonPDItem) temp139 = xTbNonKCD_ForegroundColor;
                    // Marked lines get a "**" prefix on the model number only, which ties them to
                    // the footnote near the bottom of the page; the other cells change colour but
                    // keep their text.
                    string productNumText = printWarning && card.NonPDItem ? String.Format("**{0}", card.ProductNum) : card.ProductNum;
                    // Italic C8i is chosen for lines that are not factor-priced and regular C8
                    // otherwise; every cell of the row uses the same rule.
                    tf.DrawString(productNumText, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp139), r69, XStringFormats.TopLeft);

                    //Item/Line Description
                    XColor temp141 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp142 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp143 = new XColor();
                    temp143.A = 255;
                    temp143.R = 154;
                    temp143.G = 154;
                    temp143.B = 154;

                    //Draw text box around text
                    XRect r70 = new XRect(105 + xPos, i + yPos, 190, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp141), r70);
                    tf.Alignment = XParagraphAlignment.Left;
                    // The description gets an "[Optional] " prefix when the line is not
                    // factor-priced; otherwise it is the product description as held.
                    string desc = String.Format("{0}", card.ProductDesc);
                    if (!card.FactorPrice) {
                        desc = String.Format("[Optional] {0}", card.ProductDesc);
                    }

                    if (FactorPrice == false) temp142 = temp143;
                    // The description cell follows the same colour order as the model cell: grey
                    // for non-priced lines, then the warning colour for marked lines.
                    if (printWarning && card.NonPDItem) temp142 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(desc, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp142), r70, XStringFormats.TopLeft);

                    //Qty
                    XColor temp144 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp145 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp146 = new XColor();
                    temp146.A = 255;
                    temp146.R = 154;
                    temp146.G = 154;
                    temp146.B = 154;

                    //Draw text box around text
                    XRect r71 = new XRect(300 + xPos, i + yPos, 25, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp144), r71);
                    //Center text paragraph
                    tf.Alignment = XParagraphAlignment.Center;
                    if (FactorPrice == false) temp145 = temp146;
                    if (printWarning && card.NonPDItem) temp145 = xTbNonKCD_ForegroundColor;
                    // Qty is printed with its default ToString, centered in a 25-point cell at x =
                    // 300.
                    tf.DrawString(card.Qty.ToString(), FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp145), r71, XStringFormats.TopLeft);

                    //list price
                    XColor temp147 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp148 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp149 = new XColor();
                    temp149.A = 255;
                    temp149.R = 154;
                    temp149.G = 154;
                    temp149.B = 154;

                    //Draw text box around text
                    XRect r72 = new XRect(330 + xPos, i + yPos, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp147), r72);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The list price shown is UnitPrice plus PriceOverride, so the override is an
                    // amount added to the unit price. Example: 500 + 25 prints as 525 in currency
                    // form.
                    string price = StringHelper.Numbers.ConvertToCurrencyText(card.UnitPrice+card.PriceOverride);
                    if (FactorPrice == false) temp148 = temp149;
                    if (printWarning && card.NonPDItem) temp148 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(price, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp148), r72, XStringFormats.TopLeft);

                    //Disc %
                    XColor temp150 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp151 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp152 = new XColor();
                    temp152.A = 255;
                    temp152.R = 154;
                    temp152.G = 154;
                    temp152.B = 154;

                    //Draw text box around text
                    XRect r73 = new XRect(405 + xPos, i + yPos, 30, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp150), r73);
                    //Center text paragraph
                    tf.Alignment = XParagraphAlignment.Center;
                    if (FactorPrice == false) temp151 = temp152;
                    if (printWarning && card.NonPDItem) temp151 = xTbNonKCD_ForegroundColor;
                    // DiscountPercent is a ready-made display string, while the price math below
                    // uses the numeric Discount; they are separate properties, and the printed
                    // percent comes only from DiscountPercent.
                    tf.DrawString(card.DiscountPercent, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp151), r73, XStringFormats.TopLeft);

                    //Disc. Each
                    XColor temp153 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp154 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp155 = new XColor();
                    temp155.A = 255;
                    temp155.R = 154;
                    temp155.G = 154;
                    temp155.B = 154;

                    //Draw text box around text
                    XRect r74 = new XRect(445 + xPos, i + yPos, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp153), r74);
                    tf.Alignment = XParagraphAlignment.Right;
                    // Discounted unit price = (UnitPrice + PriceOverride) × (100 − Discount) /
                    // 100. Example: (500 + 25) × (100 − 10) / 100 = 472.50. The 100.0 literal
                    // makes the arithmetic double-precision.
                    double discPrice = (card.UnitPrice + card.PriceOverride) * (100.0 - card.Discount) / 100;
                    string discprice = StringHelper.Numbers.ConvertToCurrencyText(discPrice);
                    if (FactorPrice == false) temp154 = temp155;
                    if (printWarning && card.NonPDItem) temp154 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(discprice, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp154), r74, XStringFormats.TopLeft);

                    //Ext. Price
                    XColor temp156 = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp157 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    XColor temp158 = new XColor();
                    temp158.A = 255;
                    temp158.R = 154;
                    temp158.G = 154;
                    temp158.B = 154;

                    //Draw text box around text
                    XRect r75 = new XRect(523 + xPos, i + yPos, 70, 16);
                    gfx.DrawRectangle(new XSolidBrush(temp156), r75);
                    tf.Alignment = XParagraphAlignment.Right;
                    // The extended price works out the discounted unit price again and multiplies
                    // it by Qty before formatting, so the unformatted double is multiplied rather
                    // than the displayed unit price. Example: 472.50 × 3 = 1,417.50.
                    double price2 = (card.UnitPrice + card.PriceOverride) * (100.0 - card.Discount) / 100;
                    string extPrice = StringHelper.Numbers.ConvertToCurrencyText(price2 * card.Qty);
                    if (FactorPrice == false) temp157 = temp158;
                    if (printWarning && card.NonPDItem) temp157 = xTbNonKCD_ForegroundColor;
                    tf.DrawString(extPrice, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp157), r75, XStringFormats.TopLeft);

                    // The number of rows is bounded by the Take limit above, not by measuring the
                    // space left in the frame.
                    i += LineItemVSpacing;
                }

                //Second loop for Options
                if ((TotalPages == 1) && CurrentLines.Count() < MaxLinesPerFirstPage && (CurrentLines.Count() + OptLines.Count() <= MaxLinesPerFirstPage))
                {
                    // Reached only on a one-page quote, when the product lines leave room and when
                    // all options fit; otherwise no option is drawn here. Example with a limit of
                    // 20: 15 products and 5 options draws all 20 rows, 15 and 6 draws no options,
                    // and 20 products draws no options because the page is full.
                    foreach (OrderDetail card in OptLines)
                    {
                        // Every option line has FactorPrice false, so each cell here uses italic
                        // C8i, grey text and the "[Optional] " description prefix, unless the
                        // warning colour replaces the grey.
                        bool FactorPrice = true;
                        if (!card.FactorPrice) FactorPrice = false;
                        //Model's line item
                        if (card.NonPDItem) HasNonPDItems = true;

                        //Type text color
                        XColor temp159 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp160 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp161 = new XColor();
                        temp161.A = 255;
                        temp161.R = 154;
                        temp161.G = 154;
                        temp161.B = 154;

                        //Draw text box around text
                        XRect r76 = new XRect(15 + xPos, i + yPos, 80, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp159), r76);
                        tf.Alignment = XParagraphAlignment.Left;
                        if (FactorPrice == false) temp160 = temp161;
                        if (printWarning && card.NonPDItem) temp160 = xTbNonKCD_ForegroundColor;
                        // printWarning was set from product lines only, but when it is on, option
                        // lines that are NonPDItem are still marked with "**" and the warning
                        // colour.
                        string productNumText = printWarning && card.NonPDItem ? String.Format("**{0}", card.ProductNum) : card.ProductNum;
                        tf.DrawString(productNumText, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp160), r76, XStringFormats.TopLeft);

                        //Item/Line Description
                        XColor temp162 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp163 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp164 = new XColor();
                        temp164.A = 255;
                        temp164.R = 154;
                        temp164.G = 154;
                        temp164.B = 154;

                        //Draw text box around text
                        XRect r77 = new XRect(105 + xPos, i + yPos, 190, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp162), r77);
                        tf.Alignment = XParagraphAlignment.Left;
                        // Option descriptions always take the "[Optional] " prefix, since OptLines
                        // holds only lines with FactorPrice false.
                        string desc = String.Format("{0}", card.ProductDesc);
                        if (!card.FactorPrice) {
                            desc = String.Format("[Optional] {0}",card.ProductDesc);
                        }
                        if (FactorPrice == false) temp163 = temp164;
                        if (printWarning && card.NonPDItem) temp163 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(desc, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp163), r77, XStringFormats.TopLeft);

                        //Qty
                        XColor temp165 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp166 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp167 = new XColor();
                        temp167.A = 255;
                        temp167.R = 154;
                        temp167.G = 154;
                        temp167.B = 154;

                        //Draw text box around text
                        XRect r78 = new XRect(300 + xPos, i + yPos, 25, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp165), r78);
                        //Center text paragraph
                        tf.Alignment = XParagraphAlignment.Center;
                        if (FactorPrice == false) temp166 = temp167;
                        if (printWarning && card.NonPDItem) temp166 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(card.Qty.ToString(), FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp166), r78, XStringFormats.TopLeft);

                        //list price
                        XColor temp168 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp169 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp170 = new XColor();
                        temp170.A = 255;
                        temp170.R = 154;
                        temp170.G = 154;
                        temp170.B = 154;

                        //Draw text box around text
                        XRect r79 = new XRect(330 + xPos, i + yPos, 70, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp168), r79);
                        tf.Alignment = XParagraphAlignment.Right;
                        // Option rows use the same list-price sum as product rows: UnitPrice plus
                        // PriceOverride.
                        string price = StringHelper.Numbers.ConvertToCurrencyText(card.UnitPrice+card.PriceOverride);
                        if (FactorPrice == false) temp169 = temp170;
                        if (printWarning && card.NonPDItem) temp169 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(price, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp169), r79, XStringFormats.TopLeft);

                        //Disc %
                        XColor temp171 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp172 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp173 = new XColor();
                        temp173.A = 255;
                        temp173.R = 154;
                        temp173.G = 154;
                        temp173.B = 154;

                        //Draw text box around text
                        XRect r80 = new XRect(405 + xPos, i + yPos, 30, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp171), r80);
                        //Center text paragraph
                        tf.Alignment = XParagraphAlignment.Center;
                        if (FactorPrice == false) temp172 = temp173;
                        if (printWarning && card.NonPDItem) temp172 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(card.DiscountPercent, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp172), r80, XStringFormats.TopLeft);

                        //Disc. Each
                        XColor temp174 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp175 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp176 = new XColor();
                        temp176.A = 255;
                        temp176.R = 154;
                        temp176.G = 154;
                        temp176.B = 154;

                        //Draw text box around text
                        XRect r81 = new XRect(445 + xPos, i + yPos, 70, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp174), r81);
                        tf.Alignment = XParagraphAlignment.Right;
                        // Same discounted unit price formula as the product rows.
                        double discPrice = (card.UnitPrice + card.PriceOverride) * (100.0 - card.Discount) / 100;
                        string discprice = StringHelper.Numbers.ConvertToCurrencyText(discPrice);
                        if (FactorPrice == false) temp175 = temp176;
                        if (printWarning && card.NonPDItem) temp175 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(discprice, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp175), r81, XStringFormats.TopLeft);

                        //Ext. Price
                        XColor temp177 = new XColor
                        {
                            A = 0,
                            R = 255,
                            G = 255,
                            B = 255
                        };

                        //Text color
                        XColor temp178 = new XColor
                        {
                            A = 255,
                            R = 0,
                            G = 0,
                            B = 0
                        };
                        XColor temp179 = new XColor();
                        temp179.A = 255;
                        temp179.R = 154;
                        temp179.G = 154;
                        temp179.B = 154;

                        //Draw text box around text
                        XRect r82 = new XRect(523 + xPos, i + yPos, 70, 16);
                        gfx.DrawRectangle(new XSolidBrush(temp177), r82);
                        tf.Alignment = XParagraphAlignment.Right;
                        // Same extended price formula as the product rows: discounted unit price
                        // times Qty.
                        double price2 = (card.UnitPrice + card.PriceOverride) * (100.0 - card.Discount) / 100;
                        string extPrice = StringHelper.Numbers.ConvertToCurrencyText(price2 * card.Qty);
                        if (FactorPrice == false) temp178 = temp179;
                        if (printWarning && card.NonPDItem) temp178 = xTbNonKCD_ForegroundColor;
                        tf.DrawString(extPrice, FactorPrice ? xFont_C8 : xFont_C8i, new XSolidBrush(temp178), r82, XStringFormats.TopLeft);

                        // i continues from where the product rows ended, so options sit directly
                        // below them in the same frame.
                        i += LineItemVSpacing;
                    }
                }

                // This comes from the database on every call. A null result is asked for once
                // more after a delay; if it is still null, no notes are drawn.
                IEnumerable<KeyValuePair<int, QuoteNote>> QuoteNotes = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                if (QuoteNotes == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    QuoteNotes = Utilities.SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                }

                // Notes are drawn only when at least one exists. The preliminary disclaimer lines
                // are inside this block too, so with no notes the disclaimer is not drawn, even
                // for an order with unlocked items.
                if(QuoteNotes != null && QuoteNotes.Count() > 0)
                {
                    //Type text color
                    XColor quote_type_color = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor quote_text_color = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };

                    // Notes are ordered by each note's SortOrder value, not by the dictionary key.
                    IOrderedEnumerable<KeyValuePair<int, QuoteNote>> notes = QuoteNotes.OrderBy(note => note.Value.SortOrder);
                    int sx = 10;
                    // Notes start at y = 671, 5 points below the 666 bottom of the memo and totals
                    // frames; each takes 8 points of 7-point text across the full 590-point width.
                    // Example: three notes land at 671, 679 and 687, leaving sy at 695.
                    int sy = 671;
                    foreach (KeyValuePair<int, QuoteNote> note in notes)
                    {
                        XRect nr = new XRect(sx + xPos, sy + yPos, 590, 8);
                        gfx.DrawRectangle(new XSolidBrush(quote_type_color), nr);
                        tf.Alignment = XParagraphAlignment.Left;
                        // A non-empty note is prefixed with "* ". An empty note prints nothing but
                        // still uses its 8-point line, so it works as a blank spacer.
                        tf.DrawString(String.Format("{0}{1}", note.Value.Note != String.Empty ? "* " : "", note.Value.Note), xFont_A7, new XSolidBrush(quote_text_color), nr, XStringFormats.TopLeft);
                        sy += 8;
                    }

                    if(order.HasUnlockedItems)
                    {
                        // A 4-point gap separates the notes from the fixed disclaimer lines.
                        // Continuing the example, the four lines land at 699, 707, 715 and 723.
                        sy += 4;

                        // The disclaimer is held as four separate strings, and each one gets its
                        // own 8-point line.
                        List<string> otherNotes = new List<string> {
                            "Please note that this Preliminary Quote was created from an unlocked KCD file that has not been reviewed / audited by the Quavivan Design Department. Quavivan assumes no responsibility",
                            "for any changes that may need to be made to the designs quoted in order for them to be compliant with all applicable safety standards. This Preliminary Quote is being provided in order",
                            "to assist you in estimating your costs and will need to be converted to a Quote prior to selling. The freight charge is also an estimate and subject to change due to freight cost",
                            "fluctuations or required design changes."
                        };

                        foreach(string s in otherNotes)
                        {
                            // Disclaimer lines reuse the notes' x position, width, font,
                            // transparent fill and black text.
                            XRect nr = new XRect(sx + xPos, sy + yPos, 590, 8);
                            gfx.DrawRectangle(new XSolidBrush(quote_type_color), nr);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString(String.Format("{0}", s), xFont_A7, new XSolidBrush(quote_text_color), nr, XStringFormats.TopLeft);
                            sy += 8;
                        }
                    }
                }

                // The footnote that explains the "**" marks is drawn only when marking was on and
                // at least one NonPDItem line was actually drawn.
                if (printWarning && HasNonPDItems)
                {
                    XColor temp181 = new XColor
                    {
                        A = 255,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp182 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 90,
                        B = 255
                    };

                    // A new 9-point Arial font is built here instead of using a shared font field.
                    // The footnote text uses the (0, 90, 255) brush in two short lines, the second
                    // one indented 10 points and placed 10 points lower.
                    XFont xFont31 = new XFont("Arial", 9, XFontStyleEx.Regular);

                    //Draw text box around text
                    XRect r832 = new XRect(450 + xPos, 695 + yPos, 150, 10);
                    // Unlike the transparent label boxes, this fill is opaque white, so it paints
                    // over anything drawn earlier in x = 450 to 600, y = 695 to 705.
                    gfx.DrawRectangle(new XSolidBrush(temp181), r832);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("** Blue line items will not be present", xFont31, new XSolidBrush(temp182), r832, XStringFormats.TopLeft);

                    //Type text color
                    XColor temp183 = new XColor
                    {
                        A = 255,
                        R = 255,
                        G = 255,
                        B = 255
                    };

                    //Text color
                    XColor temp184 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 90,
                        B = 255
                    };

                    XFont xFont41 = new XFont("Arial", 9, XFontStyleEx.Regular);

                    //Draw text box around text
                    XRect r83 = new XRect(460 + xPos, 705 + yPos, 150, 10);
                    // The second footnote box is also opaque white and covers x = 460 to 610, y =
                    // 705 to 715.
                    gfx.DrawRectangle(new XSolidBrush(temp183), r83);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("in the audited KCD.", xFont41, new XSolidBrush(temp184), r83, XStringFormats.TopLeft);
                }

                //Page Number & Notes// Bottom Border
                XColor temp185 = new XColor
                {
                    A = 0,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp186 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r84 = new XRect(10 + xPos, 759 + yPos, 600, 14);
                gfx.DrawRectangle(new XSolidBrush(temp185), r84);
                tf.Alignment = XParagraphAlignment.Left;
                // The footer disclaimer sits at y = 759 across the page width in 9-point text.
                tf.DrawString("IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.", xFont_A9, new XSolidBrush(temp186), r84, XStringFormats.TopLeft);

                //Create number
                string pageNumber = "1";
                // The page number is always "1" here; only the total comes from the caller. The
                // page-number box has an opaque white fill from y = 773 to 791.
                XColor temp187 = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };

                //Text color
                XColor temp188 = new XColor
                {
                    A = 255,
                    R = 0,
                    G = 0,
                    B = 0
                };

                //Draw text box around text
                XRect r85 = new XRect(10 + xPos, 773 + yPos, 590, 18);
                gfx.DrawRectangle(new XSolidBrush(temp187), r85);
                //Center text paragraph
                tf.Alignment = XParagraphAlignment.Center;
                // Example: TotalPages 3 prints "Page 1 of 3", centered in the 590-wide box.
                tf.DrawString(String.Format("Page {0} of {1}",pageNumber,TotalPages), xFont_A10, new XSolidBrush(temp188), r85, XStringFormats.TopLeft);
            }
            catch (Exception ex)
            {
                // Only the message is written to the console; the exception itself is passed on
                // below.
                Console.WriteLine(ex.Message);
                // Pages.Remove is given the same PdfPage object that AddPage returned at the
                // start.
                document.Pages.Remove(page);
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller sees where the drawing failed.
                throw;
            }

            // This return is reached only when the whole page was drawn.
            return page;
        }
    }
}
