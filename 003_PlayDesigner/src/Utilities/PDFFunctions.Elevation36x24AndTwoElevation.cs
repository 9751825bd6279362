/*
 * Builds single PDF pages that each show one elevation image of a design: a 36 by 24 inch sheet,
 * and 11 by 8.5 and 14 by 8.5 inch sheets. Each method sets the shared static fields _MainWindow
 * and _LogoPath, then adds a page to the caller's document. It draws a rounded frame, the project
 * name, the system type and age range bugs, the first elevation image centred on the page, a
 * ground line with a lightening bar, and the logo, and returns the page. Only the large sheet also
 * draws dimensions and a footer with structure number, project number and date. Placement comes
 * from ElevationImages while pixels come from OriginalImages, so both dictionaries need a first
 * entry.
 */
using System;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using System.Windows;
using System.Windows.Media;

using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Lays out the large sheet in PDF points with every element shifted 10 points right and
        /// down, then returns the page that AddPage has already attached to the document.
        /// </summary>
        public static PdfSharp.Pdf.PdfPage CreateElevation36x24(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
        {
            // Stored in a class-wide static field shared by this partial class; each of the three
            // methods overwrites it on every call.
            _MainWindow = mw;


            // The logo file depends on UserClass, compared after ToUpper, so any letter case of
            // "QUAVIVAN" picks LogoFilename_Quavivan. A null UserClass throws here, before any
            // page is added.
            string appName = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // SupportPath is concatenated directly with the Images subfolder, so it must end with
            // a path separator. The result goes into the static _LogoPath, which this method reads
            // back only at the very end when loading the logo.
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", appName);

            // The value is multiplied by the inch counts below, so at 72 points per inch the page
            // is 36*72 = 2592 by 24*72 = 1728 points.
            double pixelsPerCM = 72;

            // Create a new page 24x36"
            PdfSharp.Pdf.PdfPage page = document.AddPage();
            page.Width = 36 * pixelsPerCM;
            page.Height = 24 * pixelsPerCM;

            // All drawing goes through gfx. The tf formatter wraps text inside rectangles, and its
            // Alignment is reset before each string it draws.
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);


            // NormalFill has alpha 0, so it is fully transparent; NormalStroke is opaque black.
            XColor NormalFill = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor NormalStroke = new XColor { A = 255, R = 0, G = 0, B = 0 };
            // Both offsets are added to every position on this sheet: leftAdjust to horizontal
            // coordinates and rightAdjust to vertical ones.
            double leftAdjust = 10;
            double rightAdjust = 10;
            XPen borderPen = new XPen(XBlack, 1);
            XSize borderRound = new XSize(8.0, 8.0);

            int left = System.Convert.ToInt32(10 + leftAdjust);
            int top = System.Convert.ToInt32(10 + rightAdjust);
            // The frame starts at (20, 20) and is 2550 by 1688 points. Its right edge falls at
            // 2570 and its bottom at 1708, which leaves 22 and 20 points to the page edges.
            XRect border = new XRect(left, top, 2550, 1688);
            gfx.DrawRoundedRectangle(borderPen, border, borderRound);

            // This 24-point font is built locally for the large sheet only. The smaller sheets use
            // the shared _BoldFont_Arial14 for their title.
            XFont _BoldFont_Arial24 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Regular);

            // The title box sits at (27, 30) and is 365 points wide and 18 high.
            XRect projInfoRect = new XRect(17 + leftAdjust, 20 + rightAdjust, 365, 18);
            // The brush is transparent, so this fill leaves no visible mark; the title text is
            // drawn into the same rectangle next.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projInfoRect);
            tf.Alignment = XParagraphAlignment.Left;
            string strXML = ProjectProperties.Instance.ProjectName;

            tf.DrawString(strXML, _BoldFont_Arial24, new XSolidBrush(XBlack), projInfoRect, XStringFormats.TopLeft);



            //Add SystemType and AgeRange bugs
            double vertLineLoc = 2165, headerY = 1657;
            // The bugs are skipped only when ProductType is exactly "Site_Furnishings", compared
            // case-sensitively. Here the system type bug lands at x = 2165+300+10 = 2475, y = 30.
            // The bug data is read from dt.KCD_Data, while the footer reads
            // AssociatedDesignTab.KCD_Data.
            if (elevView.ProductType != "Site_Furnishings") CreateSystemTypeBug((int)(vertLineLoc + 300 + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.SystemType, gfx, tf);
            // Placed 47 points right of the system type bug, at x = 2522.
            if (elevView.ProductType != "Site_Furnishings") CreateAgeRangeBug((int)(vertLineLoc + 347 + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.AgeRange, gfx, tf);



            //Add image
            int imgLocX = 0, imgLocY = 0;
            // These stay 0 when there is no image, so the ground line below is then positioned
            // from the page origin.
            int imgWidth = 0, imgHeight = 0;

            // Values.First() throws InvalidOperationException on an empty dictionary. A null first
            // value instead skips both the image and its outline.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origimg = elevView.OriginalImages.Values.First();

                // Centres the image on the page, e.g. a 2000-point-wide image gives (2592-2000)/2
                // = 296. An image wider than the page gives a negative offset and is cut off at
                // both sides.
                imgLocX = System.Convert.ToInt32((page.Width - img.Width) / 2.0);
                imgLocY = System.Convert.ToInt32((page.Height - img.Height) / 2.0);

                imgWidth = img.Width;
                imgHeight = img.Height;

                // The image size comes from the elevation image, but the drawn pixels come from
                // the original image, which DrawImage scales into that size.
                XImage ximg = FromGdiPlusImage(origimg);
                gfx.DrawImage(ximg, imgLocX, imgLocY, imgWidth, imgHeight);

                //Add border
                if (drawBorder)
                {
                    // The light grey outline traces the image rectangle exactly. It is drawn only
                    // when the class-level drawBorder flag is set.
                    XSize borderRound1 = new XSize(8.0, 8.0);
                    XRect border1 = new XRect(imgLocX, imgLocY, imgWidth, imgHeight);
                    XPen borderPen1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(borderPen1, border1, borderRound1);
                }
            }

            // On this sheet the black ground line is drawn whenever GroundPlaneLine exists. The
            // translucent bar is added only when the correction is non-zero.
            if (elevView.GroundPlaneLine != null)
            {
                if (elevView.ScaledExtentsModelsCorrection != 0)
                {
                    // With imgLocY 300, imgHeight 1000 and a correction of 40, the line sits at y
                    // = 1260.
                    double yLoc = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                    XColor trans = new XColor { A = 120, R = 255, G = 255, B = 255 };
                    // A 50.8-point pen centred 25.4 points below yLoc covers the band from yLoc to
                    // yLoc+50.8. Its white at alpha 120 lightens the part of the image under the
                    // ground line.
                    XPen translucentBar = new XPen(trans, 50.8);
                    // Both ends extend 1 point past the image's left and right edges.
                    gfx.DrawLine(translucentBar, new XPoint((float)(imgLocX - 1), (float)(yLoc + 25.4)), new XPoint((float)(imgLocX + imgWidth + 1), (float)(yLoc + 25.4)));
                }
                double yLoc1 = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                // StrokeThickness is used unchanged as the pen width in points.
                XPen thickline = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                // Drawn after the bar, so the black line stays on top of the lightened band.
                gfx.DrawLine(thickline, new XPoint((float)(imgLocX - 1), (float)yLoc1), new XPoint((float)(imgLocX + imgWidth + 1), (float)yLoc1));
            }

            if (elevView.Dimensions.Count > 0)
            {
                foreach (SketchCanvasItem s in elevView.Dimensions)
                {
                    // Each dimension gets the image's top-left corner, so its coordinates are
                    // placed relative to the image rather than the page.
                    CreateDimension(imgLocX, imgLocY, "Arch D", s, gfx, tf);
                }
            }

            //Structure #, Project #, Date portion of footer

            //"STRUCTURE #"
            XRect structureHeadRect = new XRect(17 + leftAdjust, headerY + rightAdjust, 80, 11);
            // The footer rows are 10 and 11 points apart: labels at x = 27, values at x = 105, and
            // rows at y = 1667, 1677 and 1688.
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structureHeadRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("STRUCTURE #", _BoldFont_Arial9, new XSolidBrush(XBlack), structureHeadRect, XStringFormats.TopLeft);
            
            //Struct Number
            XRect structureRect = new XRect(95 + leftAdjust, headerY + rightAdjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), structureRect);
            tf.Alignment = XParagraphAlignment.Left;
            // If StructureNumber is empty, the label is drawn with nothing beside it.
            tf.DrawString(elevView.AssociatedDesignTab.KCD_Data.StructureNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), structureRect, XStringFormats.TopLeft);

            //"PROJECT #"
            XRect projectHeadRect = new XRect(17 + leftAdjust, headerY + 10 + rightAdjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectHeadRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #", _BoldFont_Arial9, new XSolidBrush(XBlack), projectHeadRect, XStringFormats.TopLeft);

            //Project #
            XRect projectIDRect = new XRect(95 + leftAdjust, headerY + 10 + rightAdjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projectIDRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _RegularFont_Arial9, new XSolidBrush(XBlack), projectIDRect, XStringFormats.TopLeft);

            //"DATE"
            XRect dateHeadRect = new XRect(17 + leftAdjust, headerY + 21 + rightAdjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), dateHeadRect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE", _BoldFont_Arial9, new XSolidBrush(XBlack), dateHeadRect, XStringFormats.TopLeft);

            //Date
            XRect dateRect = new XRect(95 + leftAdjust, headerY + 21 + rightAdjust, 80, 11);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), dateRect);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString formats the date with the current culture, so the footer's date
            // order depends on the machine's settings.
            tf.DrawString(ServerTime.ToShortDateString(), _RegularFont_Arial9, new XSolidBrush(XBlack), dateRect, XStringFormats.TopLeft);

            //Draw logo
            // XImage.FromFile throws if the logo file is missing under SupportPath\Images.
            XImage logo = XImage.FromFile(_LogoPath);

            // The logo's top-left corner lands at x = 2165+220+10+40 = 2435, y = 1657-8+10 = 1659.
            // Its size comes from the shared _LogoWidth and _LogoHeight.
            gfx.DrawImage(logo, vertLineLoc + 220 + leftAdjust + 40.0, headerY - 8 + rightAdjust, _LogoWidth, _LogoHeight);

            return page;
        }

        /// <summary>
        /// Builds an 11 by 8.5 inch page with a frame, title, bugs, the elevation image with its
        /// ground line, and the logo. It draws no footer or dimensions.
        /// </summary>
        public static PdfSharp.Pdf.PdfPage Create2Elevation11x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
        {
            _MainWindow = mw;

            // The logo file is chosen from UserClass by the same test as on the large sheet.
            string appName = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", appName);

            double pixelsPerCM = 72;

            // Create a new page 11x8.5
            PdfSharp.Pdf.PdfPage page = document.AddPage();
            // At 72 points per inch this gives 792 by 612 points.
            page.Width = 11 * pixelsPerCM;
            page.Height = 8.5 * pixelsPerCM;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);


            XColor NormalFill = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor NormalStroke = new XColor { A = 255, R = 0, G = 0, B = 0 };
            // With both offsets zero, every coordinate on this sheet is absolute.
            double leftAdjust = 0;
            double rightAdjust = 0;
            XPen borderPen = new XPen(XBlack, 1);
            XSize borderRound = new XSize(8.0, 8.0);

            int left = System.Convert.ToInt32(10 + leftAdjust);
            int top = System.Convert.ToInt32(10 + rightAdjust);
            // The frame starts at (10, 10); its right edge lands at 780 and its bottom at 600,
            // leaving 12 points to each page edge.
            XRect border = new XRect(left, top, 770, 590);
            gfx.DrawRoundedRectangle(borderPen, border, borderRound);

            XRect projInfoRect = new XRect(17 + leftAdjust, 20 + rightAdjust, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projInfoRect);
            tf.Alignment = XParagraphAlignment.Left;
            string strXML = ProjectProperties.Instance.ProjectName;

            // The title uses the shared 14-point bold font inside the same 365 by 18 box as the
            // large sheet.
            tf.DrawString(strXML, _BoldFont_Arial14, new XSolidBrush(XBlack), projInfoRect, XStringFormats.TopLeft);


            //Add bugs
            double vertLineLoc = 685;
            // The system type bug sits at x = 685, and the age range bug at the fixed x = 730,
            // both at y = 20.
            if (elevView.ProductType != "Site_Furnishings") CreateSystemTypeBug((int)(vertLineLoc + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings") CreateAgeRangeBug((int)(730 + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.AgeRange, gfx, tf);



            //Add image
            int imgLocX = 0, imgLocY = 0;
            int imgWidth = 0, imgHeight = 0;

            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origimg = elevView.OriginalImages.Values.First();

                // Convert.ToInt32 rounds halves to even, e.g. (792-501)/2 = 145.5 becomes 146.
                imgLocX = System.Convert.ToInt32((page.Width - img.Width) / 2.0);
                imgLocY = System.Convert.ToInt32((page.Height - img.Height) / 2.0);

                imgWidth = img.Width;
                imgHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origimg);
                gfx.DrawImage(ximg, imgLocX, imgLocY, imgWidth, imgHeight);

                //Add border
                if (drawBorder)
                {
                    // On this sheet the outline uses a corner radius of 1 rather than 8.
                    XSize borderRound1 = new XSize(1.0, 1.0);
                    XRect border1 = new XRect(imgLocX, imgLocY, imgWidth, imgHeight);
                    XPen borderPen1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(borderPen1, border1, borderRound1);
                }
            }


            // As on the large sheet, the ground line and its bar are skipped when GroundPlaneLine
            // is null.
            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double yLoc = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                XColor trans = new XColor { A = 120, R = 255, G = 255, B = 255 };
                XPen translucentBar = new XPen(trans, 50.8);
                gfx.DrawLine(translucentBar, new XPoint((float)(imgLocX - 1), (float)(yLoc + 25.4)), new XPoint((float)(imgLocX + imgWidth + 1), (float)(yLoc + 25.4)));
            }
            // Computed even without a ground line; with no image both imgLocY and imgHeight are 0,
            // giving y = -correction.
            double yLoc1 = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
            if (elevView.GroundPlaneLine != null)
            {
                XPen thickline = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(thickline, new XPoint((float)(imgLocX - 1), (float)yLoc1), new XPoint((float)(imgLocX + imgWidth + 1), (float)yLoc1));
            }



            // Reads the first entries of both dictionaries again and draws them with the same
            // centring rules, so the position and size match the block above.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origimg = elevView.OriginalImages.Values.First();

                imgLocX = System.Convert.ToInt32((page.Width - img.Width) / 2.0);
                imgLocY = System.Convert.ToInt32((page.Height - img.Height) / 2.0);

                imgWidth = img.Width;
                imgHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origimg);
                gfx.DrawImage(ximg, imgLocX, imgLocY, imgWidth, imgHeight);

                //Add border
                if (drawBorder)
                {
                    XSize borderRound1 = new XSize(1.0, 1.0);
                    XRect border1 = new XRect(imgLocX, imgLocY, imgWidth, imgHeight);
                    XPen borderPen1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(borderPen1, border1, borderRound1);
                }
            }

            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double yLoc = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                XColor trans = new XColor { A = 120, R = 255, G = 255, B = 255 };
                XPen translucentBar = new XPen(trans, 50.8);
                gfx.DrawLine(translucentBar, new XPoint((float)(imgLocX - 1), (float)(yLoc + 25.4)), new XPoint((float)(imgLocX + imgWidth + 1), (float)(yLoc + 25.4)));
            }
            double yLoc2 = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
            if (elevView.GroundPlaneLine != null)
            {
                XPen thickline2 = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(thickline2, new XPoint((float)(imgLocX - 1), (float)yLoc2), new XPoint((float)(imgLocX + imgWidth + 1), (float)yLoc2));
            }


            //Draw logo
            XImage logo = XImage.FromFile(_LogoPath);

            // The logo's top-left corner is at (655, 555), inside the frame's bottom edge at 600.
            gfx.DrawImage(logo, 615 + leftAdjust + 40.0, 555 + rightAdjust, _LogoWidth, _LogoHeight);

            return page;
        }

        /// <summary>
        /// Builds a 14 by 8.5 inch page in the same way as the 11 by 8.5 sheet. Only the page
        /// width, the frame, the bug and logo positions and the outline corner radius differ.
        /// </summary>
        public static PdfSharp.Pdf.PdfPage Create2Elevation14x85(ElevationViewInformation elevView, MainWindow mw, DateTime ServerTime, PdfSharp.Pdf.PdfDocument document)
        {
            _MainWindow = mw;

            string appName = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            _LogoPath = mw.SupportPath + string.Format("Images\\{0}", appName);

            double pixelsPerCM = 72;

            // Create a new page 14x8.5
            PdfSharp.Pdf.PdfPage page = document.AddPage();
            // This gives 1008 by 612 points.
            page.Width = 14 * pixelsPerCM;
            page.Height = 8.5 * pixelsPerCM;

            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);


            XColor NormalFill = new XColor { A = 0, R = 255, G = 255, B = 255 };
            XColor NormalStroke = new XColor { A = 255, R = 0, G = 0, B = 0 };
            double leftAdjust = 0;
            double rightAdjust = 0;
            XPen borderPen = new XPen(XBlack, 1);
            XSize borderRound = new XSize(8.0, 8.0);

            int left = System.Convert.ToInt32(10 + leftAdjust);
            int top = System.Convert.ToInt32(10 + rightAdjust);
            // The frame's right edge falls at 1000 and its bottom at 600.
            XRect border = new XRect(left, top, 990, 590);
            gfx.DrawRoundedRectangle(borderPen, border, borderRound);


            XRect projInfoRect = new XRect(17 + leftAdjust, 20 + rightAdjust, 365, 18);
            gfx.DrawRectangle(new XSolidBrush(XTransparent), projInfoRect);
            tf.Alignment = XParagraphAlignment.Left;
            string strXML = ProjectProperties.Instance.ProjectName;

            tf.DrawString(strXML, _BoldFont_Arial14, new XSolidBrush(XBlack), projInfoRect, XStringFormats.TopLeft);
            


            //Add bugs
            double vertLineLoc = 628;
            // The system type bug sits at x = 628+280 = 908 and the age range bug at x = 628+325 =
            // 953, both at y = 20.
            if (elevView.ProductType != "Site_Furnishings") CreateSystemTypeBug((int)(vertLineLoc + 280 + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.SystemType, gfx, tf);
            if (elevView.ProductType != "Site_Furnishings") CreateAgeRangeBug((int)(vertLineLoc + 325 + leftAdjust), (int)(20 + rightAdjust), elevView.dt.KCD_Data.AgeRange, gfx, tf);



            //Add image
            int imgLocX = 0, imgLocY = 0;
            int imgWidth = 0, imgHeight = 0;

            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origimg = elevView.OriginalImages.Values.First();

                // For example, a 600-point-wide image starts at x = (1008-600)/2 = 204.
                imgLocX = System.Convert.ToInt32((page.Width - img.Width) / 2.0);
                imgLocY = System.Convert.ToInt32((page.Height - img.Height) / 2.0);

                imgWidth = img.Width;
                imgHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origimg);
                gfx.DrawImage(ximg, imgLocX, imgLocY, imgWidth, imgHeight);

                //Add border
                if (drawBorder)
                {
                    // Unlike the 11-inch sheet, this outline uses a corner radius of 8.
                    XSize borderRound1 = new XSize(8.0, 8.0);
                    XRect border1 = new XRect(imgLocX, imgLocY, imgWidth, imgHeight);
                    XPen borderPen1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(borderPen1, border1, borderRound1);
                }
            }


            // As on the letter sheet, the ground line and its bar are skipped when GroundPlaneLine
            // is null, and an absent image leaves the line positioned from 0.
            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double yLoc = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                XColor trans = new XColor { A = 120, R = 255, G = 255, B = 255 };
                XPen translucentBar = new XPen(trans, 50.8);
                gfx.DrawLine(translucentBar, new XPoint((float)(imgLocX - 1), (float)(yLoc + 25.4)), new XPoint((float)(imgLocX + imgWidth + 1), (float)(yLoc + 25.4)));
            }
            // Like the line above, this is placed relative to the image's bottom edge, minus
            // ScaledExtentsModelsCorrection.
            double yLoc1 = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
            if (elevView.GroundPlaneLine != null)
            {
                XPen thickline = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(thickline, new XPoint((float)(imgLocX - 1), (float)yLoc1), new XPoint((float)(imgLocX + imgWidth + 1), (float)yLoc1));
            }



            // Reads the same first entries again, so the image is drawn at the same centred
            // position as before.
            if (elevView.ElevationImages.Values.First() != null)
            {
                System.Drawing.Image img = elevView.ElevationImages.Values.First();
                System.Drawing.Image origimg = elevView.OriginalImages.Values.First();

                imgLocX = System.Convert.ToInt32((page.Width - img.Width) / 2.0);
                imgLocY = System.Convert.ToInt32((page.Height - img.Height) / 2.0);

                imgWidth = img.Width;
                imgHeight = img.Height;

                XImage ximg = FromGdiPlusImage(origimg);
                gfx.DrawImage(ximg, imgLocX, imgLocY, imgWidth, imgHeight);

                //Add border
                if (drawBorder)
                {
                    XSize borderRound1 = new XSize(8.0, 8.0);
                    XRect border1 = new XRect(imgLocX, imgLocY, imgWidth, imgHeight);
                    XPen borderPen1 = new XPen(XLTGray, 1);
                    gfx.DrawRoundedRectangle(borderPen1, border1, borderRound1);
                }
            }

            if (elevView.GroundPlaneLine != null && elevView.ScaledExtentsModelsCorrection != 0)
            {
                double yLoc = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
                XColor trans = new XColor { A = 120, R = 255, G = 255, B = 255 };
                XPen translucentBar = new XPen(trans, 50.8);
                gfx.DrawLine(translucentBar, new XPoint((float)(imgLocX - 1), (float)(yLoc + 25.4)), new XPoint((float)(imgLocX + imgWidth + 1), (float)(yLoc + 25.4)));
            }

            double yLoc2 = imgLocY + imgHeight - elevView.ScaledExtentsModelsCorrection;
            if (elevView.GroundPlaneLine != null)
            {
                XPen thickline2 = new XPen(XBlack, elevView.GroundPlaneLine.StrokeThickness);
                gfx.DrawLine(thickline2, new XPoint((float)(imgLocX - 1), (float)yLoc2), new XPoint((float)(imgLocX + imgWidth + 1), (float)yLoc2));
            }



            //Draw logo
            XImage logo = XImage.FromFile(_LogoPath);

            // The logo's top-left corner lands at (870, 555), 215 points further right than on the
            // 11-inch sheet to follow the wider frame.
            gfx.DrawImage(logo, 830 + leftAdjust + 40.0, 555 + rightAdjust, _LogoWidth, _LogoHeight);

            return page;
        }
    }
}
