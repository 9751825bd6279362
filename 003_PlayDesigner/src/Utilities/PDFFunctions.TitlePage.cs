/*
 * Builds a single Letter-size cover page and appends it to the given PDF document, drawing
 * straight onto it with PdfSharp. Layout runs top to bottom: a rounded outer frame, the project
 * name and number, an optional cover picture, then a dealer block made of "Presented by", the
 * company name, "and", a logo and a phone line. Project and dealer text come from the
 * ProjectProperties and DealerInformation singletons. The chosen logo path and the window are
 * stored in shared static fields of the partial class before anything is drawn.
 */
namespace PlayDesigner.Utilities
{
    using PdfSharp.Drawing;
    using PdfSharp.Drawing.Layout;
    using PdfSharp.Pdf;
    using PlayDesigner.Data_Structures;
    using System;
    using System.Drawing;

    public partial class PDFFunctions
    {
        public static PdfPage CreateTitlePage(MainWindow mw, System.DateTime ServerTime, Image coverimage, PdfDocument document)
        {
            _MainWindow = mw;

            // Only the match against the upper-cased user class decides the logo, so the
            // comparison ignores the case of the stored value.
            string logoFileToUse = (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN") ? LogoFilename_Quavivan : LogoFilename_Reps;
            _LogoPath = mw.SupportPath + String.Format(@"Images\{0}", logoFileToUse);

            XColor whiteColor = new XColor
            {
                A = 0,
                R = 255,
                G = 255,
                B = 255
            };

            XColor blackColor = new XColor
            {
                A = 255,
                R = 0,
                G = 0,
                B = 0
            };

            var dpi = 72.0;

            PdfPage newPage;

            newPage = document.AddPage();
            // make it as big as possible
            newPage.Width = (XUnit)612; // was 8.5 * 72
            // 612 by 792 points equals 8.5 by 11 inches at 72 points per inch.
            newPage.Height = (XUnit)792; // was 11.0 * 72

            XGraphics gfx = XGraphics.FromPdfPage(newPage);

            XTextFormatter tf = new XTextFormatter(gfx);

            // Offsets correct for the header and footer
            double offsetX = 0;
            // Both offsets stay zero here, so every coordinate below is an absolute position in
            // points.
            double offsetY = 0;

            // Alpha 0 makes this fill fully transparent, so the background rectangles drawn behind
            // each text box leave no visible mark.
            XColor backColor = new XColor
            {
                A = 0,
                R = 255,
                G = 255,
                B = 255
            };

            XColor penColor = new XColor
            {
                A = 255,
                R = 0,
                G = 0,
                B = 0
            };

            XPen penBorder = new XPen(penColor, 2);

            XSize sizeRounded = new XSize
            {
                Width = 16,
                Height = 16
            };

            int borderPosX = Convert.ToInt32((10 + offsetX));
            int borderPosY = Convert.ToInt32((11 + offsetY));

            // The frame starts at (10, 11) and ends at (602, 781), leaving margins of 10 points on
            // the left and right and 11 on the top and bottom.
            XRect rectBorder = new XRect(borderPosX, borderPosY, 592, 770);

            gfx.DrawRoundedRectangle(penBorder, rectBorder, sizeRounded);

            XFont _font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 24, XFontStyleEx.Bold);

            // Text boxes run from x 20 to 590, which is 10 points inside the frame on each side,
            // so centered text lines up with the page center at 306.
            XRect xRect = new XRect(20 + offsetX, 42 + offsetY, 570, 36);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRect);

            tf.Alignment = XParagraphAlignment.Center;

            var boldtext = ProjectProperties.Instance.ProjectName;

            // XTextFormatter accepts only the TopLeft format, so horizontal centering comes from
            // tf.Alignment instead.
            tf.DrawString(boldtext, _font, new XSolidBrush(penColor), xRect, XStringFormats.TopLeft);

            XFont _smallFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Regular);

            XRect xRectP = new XRect(20 + offsetX, 83 + offsetY, 570, 21);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRectP);

            tf.Alignment = XParagraphAlignment.Center;

            tf.DrawString(ProjectProperties.Instance.ProjectNumber, _smallFont, new XSolidBrush(penColor), xRectP, XStringFormats.TopLeft);

            if (coverimage != null)
            {
                int posX;
                int posY;

                // Coverimage fills top half of page
                posX = Convert.ToInt32((20 + offsetX));
                // The picture box spans y 160 to 490, below the project number, which ends at 104.
                posY = Convert.ToInt32((160 + offsetY));
                int Width = 570;
                int Height = 330;

                // DrawImage with an explicit width and height stretches the picture to 570 by 330,
                // so its own aspect ratio is not kept.
                XImage xImage1 = FromGdiPlusImage(coverimage);

                // correct points for upper-left of box
                gfx.DrawImage(xImage1, posX, posY, Width, Height);

                if (drawBorder == true)
                {
                    XSize sizeRounded2 = new XSize
                    {
                        Width = 8,
                        Height = 8
                    };

                    XRect rectBorder2 = new XRect(posX, posY, Width, Height);

                    XPen penBorder2 = new XPen(XLTGray, 1);

                    gfx.DrawRoundedRectangle(penBorder2, rectBorder2, sizeRounded2);
                }
            }

            //
            // Presented by
            //

            XFont _fontpresented = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Regular);

            // Reading down the page, "Presented by" sits at 610, the company name at 641 and "and"
            // at 668, even though the code draws them in a different order.
            XRect xRectpresented = new XRect(20 + offsetX, 610 + offsetY, 570, 26);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRectpresented);

            tf.Alignment = XParagraphAlignment.Center;

            tf.DrawString("Presented by", _fontpresented, new XSolidBrush(penColor), xRectpresented, XStringFormats.TopLeft);

            //
            // And
            //

            XFont _fontand = new XFont(PlayDesignerUserExt.DefaultOutputFont, 14, XFontStyleEx.Regular);

            XRect xRectand = new XRect(20 + offsetX, 668 + offsetY, 570, 20);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRectand);

            tf.Alignment = XParagraphAlignment.Center;

            tf.DrawString("and", _fontand, new XSolidBrush(penColor), xRectand, XStringFormats.TopLeft);

            //
            // Dealer company name
            //

            XFont _fontpdproduct = new XFont(PlayDesignerUserExt.DefaultOutputFont, 16, XFontStyleEx.Bold);

            XRect xRectpdproduct = new XRect(20 + offsetX, 641 + offsetY, 570, 21);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRectpdproduct);

            tf.Alignment = XParagraphAlignment.Center;

            var company = PlayDesigner.Data_Structures.DealerInformation.Instance.CompanyName;
            // An exact, case-sensitive match swaps one stored company name for another display
            // name; any other value is printed unchanged.
            if (company == "Belrerio Craft, Inc.")
                company = "Brightfield Outdoor";

            tf.DrawString(company, _fontpdproduct, new XSolidBrush(penColor), xRectpdproduct, XStringFormats.TopLeft);


            // Logo image

            XImage xImagelogo = XImage.FromFile(_LogoPath);

            // The logo is 150 points wide starting at x 230, so its center is at 305, about the
            // page center.
            gfx.DrawImage(xImagelogo, (230 + offsetX), (690 + offsetY), 150, 47.5019530134426);

            XFont _fontphone = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);

            // This box runs from x 269 to 464 and is left-aligned, so the phone text starts at 269
            // instead of being centered.
            XRect xRectpdphone = new XRect((222 + offsetX) + 47, 745 + offsetY, 195, 14);

            gfx.DrawRectangle(new XSolidBrush(backColor), xRectpdphone);

            tf.Alignment = XParagraphAlignment.Left;

            tf.DrawString("(800) 555-0100", _fontphone, new XSolidBrush(penColor), xRectpdphone, XStringFormats.TopLeft);


            return newPage;
        }
    }
}
