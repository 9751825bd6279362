/*
 * Appends one letter-size page to the given PDF document and draws a customer letter on it at
 * fixed point positions. It draws the date, a salutation, the letter body, a signature block, the
 * company address, a logo and a phone line, in that order. Text comes from the project, letter and
 * user singletons and from the main window's configuration settings. The method first stores the
 * main window and the chosen logo path in the class's static fields, overwriting whatever an
 * earlier call left there, and returns the page so the caller can keep adding to the document.
 */
using System;
using PlayDesigner.Data_Structures;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        internal static PdfPage CreateClientLetter(MainWindow mw, DateTime serverTime, PdfDocument document)
        {
            _MainWindow = mw;

            // The user class is upper-cased before comparison, so one class value selects the
            // alternate logo in any letter case; every other value gets the default logo.
            string LogoFilename = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // SupportPath is joined by plain concatenation, so it must already end with a path
            // separator for the Images subfolder to resolve.
            _LogoPath = mw.SupportPath + string.Format(@"Images\{0}", LogoFilename);

            // This fill colour has alpha zero, while the text brush below is opaque black.
            XColor color = new XColor { A = 0.0, R = 255, G = 255, B = 255 };
            XColor colorBlack = new XColor { A = 255, R = 0, G = 0, B = 0 };

            // generate the letter page
            PdfPage page = document.AddPage();
            page.Width = 612;  // 8.5 inches
            page.Height = 792; // and 11 inches since we are using 72 dpi
            XGraphics gfx = XGraphics.FromPdfPage(page);
            XTextFormatter tf = new XTextFormatter(gfx);

            // draw the output text
            double x = 0;
            // x and y are offsets added to every box and to the image; both are zero, so all
            // coordinates are absolute page points, and changing them shifts the whole layout
            // together.
            double y = 0;

            // set the font
            XFont font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // Each field follows the same pattern: a fixed box, a rectangle drawn with the fill
            // colour, then left-aligned text laid out by the formatter inside that box.
            XRect boundary = new XRect(36 + x, 50 + y, 70, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            // The date uses the current culture's short date format, so its printed form depends
            // on the machine's regional settings.
            tf.DrawString(serverTime.ToShortDateString(), font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 96 + y, 35, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Dear", font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The name box starts at 71, which is the 36 left margin plus the 35-wide "Dear" box,
            // so the name sits right after the salutation on the same line.
            boundary = new XRect(71 + x, 96 + y, 90, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            // An empty customer name falls back to the word Customer, and the trailing comma is
            // added in both cases.
            string PersonCustomerName = string.Format("{0},", (ProjectProperties.Instance.CustomerName != string.Empty ? ProjectProperties.Instance.CustomerName : "Customer"));
            tf.DrawString(PersonCustomerName, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The body box is 540 wide, which is 612 minus a 36 margin on each side, and it runs
            // from 120 down to 531, leaving room above the closing at 547.
            boundary = new XRect(36 + x, 120 + y, 540, 411);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            string LetterBodyText = ClientLetterInformation.Instance.LetterBody;
            tf.DrawString(LetterBodyText, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 547 + y, 120, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Sincerely,", font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 613 + y, 215, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            var SalesResponsibleName = string.Format("{0} {1}", ProjectProperties.Instance.SalesResponsibleFirstName, ProjectProperties.Instance.SalesResponsibleLastName);
            tf.DrawString(SalesResponsibleName, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 627 + y, 215, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            string SalesResponsibleTitle = ProjectProperties.Instance.SalesResponsibleTitle != string.Empty ?
                ProjectProperties.Instance.SalesResponsibleTitle : "Sales Associate";
            // For the developer user this replaces the title unconditionally, even when a sales
            // title is set.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser) SalesResponsibleTitle = "Software Developer";
            tf.DrawString(SalesResponsibleTitle, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 640 + y, 215, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            var CompanyName = _MainWindow.PlayDesignerConfigSettings.CompanyName;
            // One specific configured company name is swapped for a different display name; any
            // other name prints unchanged.
            if (CompanyName == "Belrerio Craft, Inc.") CompanyName = "Quavivan Systems";
            tf.DrawString(CompanyName, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 655 + y, 215, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(_MainWindow.PlayDesignerConfigSettings.AddressLine1, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            boundary = new XRect(36 + x, 670 + y, 215, 16);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            var PlayDesignerConfig = _MainWindow.PlayDesignerConfigSettings;
            // Produces the form "City, State Zip" from the three configuration fields.
            string CompanyAddress1 = string.Format("{0}, {1} {2}", PlayDesignerConfig.AddressCity, PlayDesignerConfig.AddressState,
                PlayDesignerConfig.AddresssZip);
            tf.DrawString(CompanyAddress1, font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            // Draw Logo image below
            XImage image = XImage.FromFile(_LogoPath);
            // The image is 150 points wide starting at 230, so its centre at 305 sits close to the
            // page's horizontal centre of 306.
            gfx.DrawImage(image, 230 + x, 690 + y, 150, 47.5019530134426);

            // set the font
            font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            // The box starts at 269 (222 + 47) and sits at 745, just below the logo, which ends
            // near 737.5.
            boundary = new XRect(222 + x + 47, 745 + y, 195, 14);
            gfx.DrawRectangle(new XSolidBrush(color), boundary);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("(800) 555-0100", font, new XSolidBrush(colorBlack), boundary, XStringFormats.TopLeft);

            return page;
        }

    }
}
