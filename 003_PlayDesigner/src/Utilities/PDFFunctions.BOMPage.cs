/*
 * Renders a bill of materials into a PdfSharp document, one US Letter page per BOMPage, and
 * provides static helpers that turn a count of elevated events into required counts of other event
 * kinds. CreateBOMPage first stores the main window and the chosen logo path in class-level static
 * fields. It then walks bomInfo.BOMPages in order: the first page gets a full header with logo,
 * project name and number, and date, and later pages get a shorter "(Continued)" header. Both
 * layouts draw a striped item/description/quantity table and a "Page X of Y" footer. The four
 * Get... methods are pure arithmetic with no shared state. The ground-level and ground-type rules
 * take the ramp-accessible count as an input, which GetRequiredNumberOfRampAccessibleEvents can
 * supply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using HelixToolkit.Wpf;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PlayDesigner.Data_Structures;
using System.Windows;
using PdfSharp.Drawing.Layout;
using System.Printing;
using HtmlAgilityPack;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {

        /// <summary>
        /// Row splitting is already decided by the caller: every BOMPart in a BOMPage is drawn on
        /// that page at fixed 16-point steps. ServerTime supplies only the first-page date. An
        /// empty BOMPages list adds nothing to the document and returns an empty list.
        /// </summary>
        public static List<PdfPage> CreateBOMPage(BOMInformation bomInfo, MainWindow mw, DateTime ServerTime, PdfDocument document)
        {
            List<PdfPage> myRetVal = new List<PdfPage>();

            // Used for all
            _MainWindow = mw;

            // Logo
            string userClass = PDU.Instance.UserClass.ToUpper();
            // ToUpper makes the comparison case-insensitive; users whose class matches this one
            // constant get the alternate logo, and every other class gets the reps logo.
            string logo = userClass != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // Built by plain concatenation, so SupportPath must already end with a path separator.
            // The value lives in a static field, so it is shared across the class and stays set
            // after the call returns.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", logo);

            // Alpha 0 makes this fill invisible, so the DrawRectangle calls using it before each
            // text cell leave no visible mark.
            XColor transparentColor = new XColor
            {
                A = 0,
                R = 255,
                G = 255,
                B = 255
            };

            XColor blackText = new XColor
            {
                A = 255,
                R = 0,
                G = 0,
                B = 0
            };

            double Adj = 72;

            // Fixed before the loop, so every footer shows the same total, e.g. "Page 2 of 3" on
            // the second of three BOMPages.
            string TotalPages = bomInfo.BOMPages.Count.ToString();
            // 1-based; the value 1 selects the first-page layout, and the counter also feeds the
            // footer text.
            int pageCount = 1;

            foreach (BOMPage bomPage in bomInfo.BOMPages)
            {
                // AddPage attaches the page to document at once, so it is part of the document
                // whether or not the caller uses the returned list.
                PdfPage Page = document.AddPage();

                // 612 x 792 points is US Letter portrait at 72 points per inch; every hard-coded
                // coordinate below assumes this size.
                Page.Width = 612;
                Page.Height = 792;

                // Get an XGraphics object for drawing
                XGraphics graph = XGraphics.FromPdfPage(Page);

                // Create a formatter
                XTextFormatter tf = new XTextFormatter(graph);

                //draw
                double offsetRightSideNotice = 0;
                // Both offsets are added to the x and y positions of the header and text cells so
                // the layout can be shifted; at 0 the raw coordinates apply.
                double offsetTopSideNotice = 0;

                // Gates the background striping pass in both layouts; the text pass runs
                // regardless.
                bool inc = true;
                var white = new XColor
                {
                    A = 255,
                    R = 255,
                    G = 255,
                    B = 255
                };
                var dimWhite = new XColor
                {
                    A = 255,
                    R = 230,
                    G = 230,
                    B = 230
                };

                // Row fills alternate: even row numbers get white and odd ones light grey (230),
                // so the first table row is grey.
                XBrush lW = new XSolidBrush(white);
                XBrush lG = new XSolidBrush(dimWhite);

                // The first page carries the full header. Its column headings sit at y 134 and its
                // first data row at 156.
                if (pageCount == 1)
                {
                    XImage image;
                    XRect rect;
                    XFont font;
                    XPen xPen;

                    image = XImage.FromFile(_LogoPath);
                    // On the first page the logo is drawn at 150 x 47 points; continuation pages
                    // draw it at a different size.
                    graph.DrawImage(image, 12 + offsetRightSideNotice, 15 + offsetTopSideNotice, 150, 47);

                    // Font sizes follow a fixed scheme: 16 for titles, 14 for labels and column
                    // headings, and 11 for table rows and the footer.
                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    // The row at y 100 holds "Project #" and its value on the left and "Date" and
                    // its value on the right; the project name sits above it at y 76.
                    rect = new XRect(15 + offsetRightSideNotice, 100 + offsetTopSideNotice, 65, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Project #", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Regular);
                    rect = new XRect(82 + offsetRightSideNotice, 100 + offsetTopSideNotice, 169, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(ProjectProperties.Instance.ProjectNumber, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Bold);
                    rect = new XRect(15 + offsetRightSideNotice, 76 + offsetTopSideNotice, 415, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString(ProjectProperties.Instance.ProjectName, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Bold);
                    rect = new XRect(475 + offsetRightSideNotice, 12 + offsetTopSideNotice, 125, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    // The formatter is shared across all cells and keeps its last alignment, so
                    // Alignment must be set before each DrawString.
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString("Bill of Materials", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(484 + offsetRightSideNotice, 100 + offsetTopSideNotice, 39, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Date", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Regular);
                    rect = new XRect(527 + offsetRightSideNotice, 100 + offsetTopSideNotice, 81, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    // ToShortDateString uses the current culture's short date pattern, so the
                    // printed date format varies by locale.
                    tf.DrawString(ServerTime.ToShortDateString(), font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    XColor temp = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    XColor temp2 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    xPen = new XPen(temp2, 1);
                    // A 1-point-high rectangle outlined with the black pen serves as the
                    // horizontal rule under the header block at y 125.
                    var r = new XRect((int)(10 + offsetRightSideNotice), (int)(125 + offsetTopSideNotice), 590, 1);
                    graph.DrawRectangle(xPen, r);


                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(15 + offsetRightSideNotice, 134 + offsetTopSideNotice, 170, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Item / Part Number", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(190 + offsetRightSideNotice, 134 + offsetTopSideNotice, 340, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Description", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(530 + offsetRightSideNotice, 134 + offsetTopSideNotice, 70, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Qty", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                    // The footer box spans y 766 to 787, which stays inside the 792-point page
                    // height.
                    rect = new XRect(505 + offsetRightSideNotice, 766 + offsetTopSideNotice, 100, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString(string.Format("Page {0} of {1}", pageCount, TotalPages), font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    // Row n (1-based) starts at 140 + n*16, so the first data row is at 156, just
                    // below the headings at 134 to 153. For example, the third row starts at 188.
                    double yOffsetTable = 140;
                    double yHeaderHeight = 16;
                    int objectCount = 1;

                    if (inc)
                    {
                        foreach (BOMPart bomPart in bomPage.Parts)
                        {
                            xPen = new XPen(transparentColor, 1);
                            // Stripes are 15 high on a 16-point pitch, which leaves a 1-point gap
                            // between rows. The pen is transparent, so only the fill shows.
                            XRect r2 = new XRect((int)(15 + offsetRightSideNotice), (int)(objectCount * yHeaderHeight + yOffsetTable + offsetTopSideNotice), 580, 15);
                            // Stripes are painted in their own pass before any text, so the text
                            // of every row lands on top of them.
                            graph.DrawRectangle(xPen, objectCount % 2 == 0 ? lW : lG, r2);
                            objectCount++;
                        }
                    }
                    // Reset so the text pass numbers its rows the same way the stripe pass did.
                    objectCount = 1;
                    foreach (BOMPart bomPart in bomPage.Parts)
                    {
                        // A Count of 0 marks a heading row. Its item is drawn bold in square
                        // brackets and it gets no quantity cell; nonzero counts are drawn as
                        // normal parts.
                        if (bomPart.Count != 0)
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                            // The text box is 19 high against a 16-point row pitch, so each cell
                            // box overlaps the next row by 3 points.
                            rect = new XRect(15 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 170, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString(bomPart.Item, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }
                        else
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Bold);
                            rect = new XRect(15 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 170, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString("[" + bomPart.Item + "]", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }

                        font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                        rect = new XRect(190 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 340, 19);
                        graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                        tf.Alignment = XParagraphAlignment.Left;
                        // The description is drawn for every row, including heading rows with a
                        // Count of 0.
                        tf.DrawString(bomPart.Description, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                        if (bomPart.Count != 0)
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                            rect = new XRect(530 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 70, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Center;
                            // The quantity is centred in its 70-point column that starts at x 530.
                            tf.DrawString(bomPart.Count.ToString(), font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }
                        objectCount++;
                    }
                }

                else
                {
                    // Continuation pages use a compact header. "(Continued)" goes under the title,
                    // the project name is right-aligned at y 64, the rule is at y 85, the headings
                    // are at y 94, and rows start at y 119.
                    XImage image;
                    XRect rect;
                    XFont font;
                    XPen xPen;

                    image = XImage.FromFile(_LogoPath);
                    graph.DrawImage(image, 12 + offsetRightSideNotice, 15 + offsetTopSideNotice, 160.008223214495, 38.0019530134426);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                    rect = new XRect(37 + offsetRightSideNotice, 55 + offsetTopSideNotice, 120, 14);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    // A fixed tagline under the logo appears only on continuation pages.
                    tf.DrawString("A ZalviRia Company", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Bold);
                    rect = new XRect(475 + offsetRightSideNotice, 12 + offsetTopSideNotice, 125, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString("Bill of Materials", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Bold);
                    rect = new XRect(475 + offsetRightSideNotice, 33 + offsetTopSideNotice, 125, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString("(Continued)", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(300 + offsetRightSideNotice, 64 + offsetTopSideNotice, 300, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Right;
                    tf.DrawString(ProjectProperties.Instance.ProjectName, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    XColor temp = new XColor
                    {
                        A = 0,
                        R = 255,
                        G = 255,
                        B = 255
                    };
                    XColor temp2 = new XColor
                    {
                        A = 255,
                        R = 0,
                        G = 0,
                        B = 0
                    };
                    xPen = new XPen(temp2, 1);
                    // The rule sits 40 points higher than on the first page, which lets the table
                    // start sooner.
                    var r = new XRect((int)(10 + offsetRightSideNotice), (int)(85 + offsetTopSideNotice), 590, 1);
                    graph.DrawRectangle(xPen, r);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(15 + offsetRightSideNotice, 94 + offsetTopSideNotice, 170, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Item / Part Number", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(190 + offsetRightSideNotice, 94 + offsetTopSideNotice, 340, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Left;
                    tf.DrawString("Description", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Bold);
                    rect = new XRect(530 + offsetRightSideNotice, 94 + offsetTopSideNotice, 70, 19);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    tf.DrawString("Qty", font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                    rect = new XRect(505 + offsetRightSideNotice, 766 + offsetTopSideNotice, 100, 21);
                    graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                    tf.Alignment = XParagraphAlignment.Center;
                    // The page number uses the same footer box and format as on the first page.
                    tf.DrawString(string.Format("Page {0} of {1}", pageCount, TotalPages), font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                    // Row n starts at 103 + n*16, so the first row is at 119, just under the
                    // headings at 94 to 113.
                    double yOffsetTable = 103;
                    double yHeaderHeight = 16;
                    int objectCount = 1;

                    if (inc)
                    {
                        foreach (BOMPart bomPart in bomPage.Parts)
                        {
                            xPen = new XPen(transparentColor, 1);
                            // Unlike the text rows, this y leaves out offsetTopSideNotice, so
                            // stripes and text share positions only while that offset is 0.
                            XRect r2 = new XRect((int)(15 + offsetRightSideNotice), (int)(objectCount * yHeaderHeight + yOffsetTable), 580, 15);
                            graph.DrawRectangle(xPen, objectCount % 2 == 0 ? lW : lG, r2);
                            objectCount++;
                        }
                    }
                    objectCount = 1;
                    foreach (BOMPart bomPart in bomPage.Parts)
                    {
                        // Count 0 rows are bold here too, but unlike on the first page the item
                        // text is drawn without brackets.
                        if (bomPart.Count != 0)
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                            rect = new XRect(15 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 170, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString(bomPart.Item, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }
                        else
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Bold);
                            rect = new XRect(15 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 170, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Left;
                            tf.DrawString(bomPart.Item, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }

                        font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                        rect = new XRect(190 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 340, 19);
                        graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                        tf.Alignment = XParagraphAlignment.Left;
                        tf.DrawString(bomPart.Description, font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);

                        if (bomPart.Count != 0)
                        {
                            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
                            rect = new XRect(530 + offsetRightSideNotice, (objectCount * yHeaderHeight) + yOffsetTable + offsetTopSideNotice, 70, 19);
                            graph.DrawRectangle(new XSolidBrush(transparentColor), rect);
                            tf.Alignment = XParagraphAlignment.Center;
                            tf.DrawString(bomPart.Count.ToString(), font, new XSolidBrush(blackText), rect, XStringFormats.TopLeft);
                        }
                        objectCount++;
                    }
                }
                // Collected once drawing is finished; pageCount then advances, so every later
                // iteration takes the continuation layout.
                myRetVal.Add(Page);
                pageCount++;
            }
            return myRetVal;
        }

        /// <summary>
        /// The rule halves the elevated count below 20 and quarters it from 20 on, so the result
        /// drops from 10 at 19 to 5 at 20. Negative input passes through the lower branch.
        /// </summary>
        public static int GetRequiredNumberOfAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents >= 20)
            {
                // Math.Round defaults to banker's rounding, so halves go to the even neighbour: 22
                // → 5.5 → 6, 26 → 6.5 → 6, 30 → 7.5 → 8.
                return (int)Math.Round(numberOfElevatedEvents / 4.0);
            }

            // Floor(x + 0.5) rounds halves up, unlike the branch above: 5 → 3, 4 → 2, 19 → 10.
            return (int)Math.Floor(numberOfElevatedEvents / 2.0 + 0.5);
        }

        /// <summary>
        /// Below 20 elevated events the result is 0. From 20 on it gives the same banker's-rounded
        /// n/4 as the accessible-event rule, e.g. 20 → 5 and 26 → 6.
        /// </summary>
        public static int GetRequiredNumberOfRampAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents >= 20)
            {
                return (int)Math.Round(numberOfElevatedEvents / 4.0);
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 when both exemption conditions hold; otherwise it requires one ground-level
        /// event per three elevated events beyond the first.
        /// </summary>
        public static int GetRequiredNumberOfGroundLevelEvents(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            // n/2 is integer division: with n = 5 half is 2, so 3 ramp-accessible events already
            // exceed it. At least three unique items must also be listed.
            if (numberOfRampAccessibleEvents > numberOfElevatedEvents / 2 && UniqueItemsListCount >= 3)
            {
                return 0;
            }

            // Ceiling((n - 1) / 3): 1 → 0, 4 → 1, 5 → 2, 10 → 3, 11 → 4. For n = 0, Ceiling(-0.33)
            // is 0, so the result is not negative there.
            return (int)Math.Ceiling((numberOfElevatedEvents - 1) / 3.0);
        }

        /// <summary>
        /// Uses the same exemption as the ground-level count; otherwise the result comes from a
        /// step table over the elevated count.
        /// </summary>
        public static int GetRequiredNumberOfGroundTypes(int numberOfElevatedEvents, int numberOfRampAccessibleEvents, int UniqueItemsListCount)
        {
            if (numberOfRampAccessibleEvents > numberOfElevatedEvents / 2 && UniqueItemsListCount >= 3)
            {
                return 0;
            }

            // The steps are: up to 1 → 0, 2 to 4 → 1, 5 to 7 → 2, 8 to 19 → 3, 20 to 25 → 4, and
            // 26 and up → 5. For example, 12 elevated events need 3 ground types.
            return numberOfElevatedEvents <= 1
                ? 0
                : numberOfElevatedEvents <= 4 ? 1 : numberOfElevatedEvents <= 7 ? 2 : numberOfElevatedEvents <= 19 ? 3 : numberOfElevatedEvents <= 25 ? 4 : 5;
        }
    }
}
