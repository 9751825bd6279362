/*
 * Builds one US letter page in the given PDF document: a dated design summary with an opening
 * paragraph, a six-row label and value table, a closing paragraph, a thank-you line, and a logo
 * and phone number at the foot. Before drawing, it walks the main window's tabs to total user
 * capacity, find the greatest fall height and decide whether an age range applies. The age range
 * itself comes from the top view's structures, and the site size from the site information, as
 * feet and inches or meters. Each block is a rectangle filled with a fully transparent brush, with
 * text wrapped into it by one shared text formatter. The method also sets the partial class's
 * _MainWindow and _LogoPath fields, and returns the added page.
 */
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;
using Renci.SshNet;
using StringHelper;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        internal static PdfPage CreateDesignSummary(MainWindow mw, DateTime serverTime, PdfDocument document)
        {
            // Kept in a static field of the partial class, so each call replaces the window stored
            // by the previous one.
            _MainWindow = mw;
            // The user class is upper-cased first, so the comparison ignores case; only that one
            // class gets the second logo file and every other class gets the reps logo.
            string Logo = PDU.Instance.UserClass.ToUpper() != "QUAVIVAN" ? LogoFilename_Reps : LogoFilename_Quavivan;
            // SupportPath is joined by plain concatenation, so it must already end with a path
            // separator for the Images folder to resolve.
            _LogoPath = mw.SupportPath + string.Format(@"Images\{0}", Logo);
            // Alpha 0 makes every background rectangle below invisible; they only mark where each
            // text block sits.
            XColor myTransparentWhite = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor myAlmostBlack = new XColor() { A = 255, R = 0, G = 0, B = 0 };

            #region Create the Design Summary Document

            // The page is 612 by 792 points, which is 8.5 by 11 inches at 72 points per inch.
            PdfPage newpage = document.AddPage();
            newpage.Width = XUnit.FromPoint(612);
            newpage.Height = XUnit.FromPoint(792);

            XGraphics xgfx = XGraphics.FromPdfPage(newpage);
            // The formatter wraps text inside a rectangle; its alignment is set again before each
            // block, always to left.
            XTextFormatter tf = new XTextFormatter(xgfx);

            // Read once, so the whole page uses the same unit system.
            bool MetricMeasurements = mw.MetricUnits;
            string SiteSize = string.Empty;
            bool UseSiteFurnishingProductInformationWarning = false;
            bool UseSlideProductInformationWarning = false;
            bool KidsAgeGroup = false;
            double ProjectUserCapacity = 0;
            double MaxFallHeight = 0;

            // SXPos and SYPos shift whole groups of blocks; FPos is the top of the summary table.
            double SXPos;
            double SYPos;
            double FPos;

            foreach (TabItem tabItem in mw.tabControl.Items)
            {
                // Tabs that are not design tabs add nothing to the flags, the capacity or the fall
                // height.
                if (tabItem is DesignTab)
                {
                    DesignTab dt = tabItem as DesignTab;
                    if (dt != null)
                    {
                        // Any product type other than site furnishings counts as a play product,
                        // so one furnishing tab and one slide tab set both flags.
                        if (dt.KCD_Data.ProductType == "Site_Furnishings")
                            UseSiteFurnishingProductInformationWarning = true;
                        else
                            UseSlideProductInformationWarning = true;

                        if (dt.KCD_Data.CC != 0)
                        {
                            // Capacity is a plain sum over design tabs; tabs with 12 and 8 users
                            // give 20.
                            ProjectUserCapacity += dt.KCD_Data.CC;
                        }
                        // The maximum starts at 0, so with no design tabs, or only negative
                        // heights, the table shows 0.
                        if (MaxFallHeight < dt.KCD_Data.MFH)
                        {
                            MaxFallHeight = dt.KCD_Data.MFH;
                        }
                    }
                }
            }

            // An age range is shown only when no design tab is a site furnishing, as site
            // furnishings carry no age range. Mixed tabs, or no design tabs at all, leave this
            // false, and the value becomes "N/A" at the Age Groups row.
            if (UseSlideProductInformationWarning && !UseSiteFurnishingProductInformationWarning)
                KidsAgeGroup = true;

            if (!MetricMeasurements)
            {
                // Width and length are multiplied by 12 and then treated as inches, so they are
                // stored in feet; a width of 30 gives 360 inches, printed as 30'-0".
                SiteSize = string.Format("{0} x {1}", Utilities.ConvertInchesToArchitectural(TopViewSiteInformation.Instance.Width * 12, true),
                    Utilities.ConvertInchesToArchitectural(TopViewSiteInformation.Instance.Length * 12, true));
            }
            else
            {
                // The same inches are turned into meters with two decimals, so 360 inches gives
                // "9.14 m".
                SiteSize = string.Format("{0} x {1}", Utilities.ConvertInchesToMetricUnits(TopViewSiteInformation.Instance.Width * 12),
                    Utilities.ConvertInchesToMetricUnits(TopViewSiteInformation.Instance.Length * 12));
            }

            // "[Mixed]" stays when the structures have more than one distinct age range, when
            // there are no structures (count 0), or when the single range converts to an empty
            // string.
            string KidsAgeRanges = "[Mixed]";
            // The range is taken from the top view's structures through each one's design tab, not
            // from the tab loop above.
            int AgeGroupCount = (from si in TopViewStructures.Instance.StructureInformation
                                 select si.AssociatedDesignTab.KCD_Data.AgeRange).Distinct().Count();
            if (AgeGroupCount == 1)
            {
                // With exactly one distinct range, the first structure's range stands for all of
                // them.
                string Age_Group = TopViewStructures.Instance.StructureInformation[0].AssociatedDesignTab.KCD_Data.AgeRange;
                string s = Utilities.ConvertAgeRange(Age_Group);
                if (s != string.Empty)
                    KidsAgeRanges = string.Format("{0}", s);
            }

            // Header blocks use no offset, so their coordinates are absolute page points.
            SXPos = 0;
            SYPos = 0;

            XFont SFont2 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The date sits at the 36-point (half-inch) left margin; ToShortDateString formats it
            // with the current culture.
            XRect WidgetRect2empty1 = new XRect((36) + SXPos, (50) + SYPos, 70, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect2empty1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(serverTime.ToShortDateString(), SFont2, new XSolidBrush(myAlmostBlack),
                WidgetRect2empty1, XStringFormats.TopLeft);

            XFont SFont1 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRect1empty2 = new XRect((36) + SXPos, (96) + SYPos, 125, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect1empty2);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DESIGN SUMMARY", SFont1, new XSolidBrush(myAlmostBlack),
                WidgetRect1empty2, XStringFormats.TopLeft);

            // From here on every block is pushed down 10 points, so the paragraph below starts at
            // 130 rather than 120.
            SYPos = 10;
            XFont SFont3 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The width of 540 is the page width of 612 less two 36-point margins; 81 points leave
            // room for several wrapped lines.
            XRect WidgetRect3 = new XRect((36) + SXPos, (120) + SYPos, 540, 81);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect3);
            tf.Alignment = XParagraphAlignment.Left;

            string theCompanyName = ProjectProperties.Instance.DealerInformation_CompanyName;
            // When the dealer company name equals this one value, a fixed display name is printed
            // instead; every other name is printed as entered.
            if (theCompanyName == "Belrerio Craft, Inc.")
                theCompanyName = "Quavivan Systems";

            // Only the company, project name and install city change; the rest of the paragraph is
            // fixed text.
            string statemt = string.Format("{0} is very pleased to present this Proposal for consideration for the {1} located in {2}. " +
                "Quavivan Systems has been providing recreational playground equipment for over 25 years and has developed the right mix of world-class capabilities " +
                "to meet the initial and continuing needs of their customers. We believe our proposal will meet or exceed your project’s requirements and will deliver the " +
                "greatest value to you.", theCompanyName, ProjectProperties.Instance.ProjectName, ProjectProperties.Instance.InstallCity);
            tf.DrawString(statemt, SFont3, new XSolidBrush(myAlmostBlack),
                WidgetRect3, XStringFormats.TopLeft);

            XFont SFont4 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRect4Blank = new XRect((36) + SXPos, (206) + SYPos, 540, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect4Blank);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("The following is a summary of some of the key elements of our Proposal:", SFont4, new XSolidBrush(myAlmostBlack),
                WidgetRect4Blank, XStringFormats.TopLeft);

            // Row n of the table has its top at FPos + 19n + SYPos, so the Age Groups row (n = 2)
            // is at 240 + 38 + 10 = 288. Labels sit at x = 141 and are 105 wide, values at x = 251
            // and are 220 wide.
            FPos = 240;
            double FFactor = 19;
            XFont FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxJorfv = new XRect((141) + SXPos, (FPos + (FFactor * 0)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxJorfv);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Project Name", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxJorfv, XStringFormats.TopLeft);

            XFont NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxNDI0 = new XRect((251) + SXPos, (FPos + (FFactor * 0)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxNDI0);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectProperties.Instance.ProjectName, NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxNDI0, XStringFormats.TopLeft);

            // Each row builds new fonts of the same family and size: bold for the label and
            // regular for the value.
            FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxgD0 = new XRect((141) + SXPos, (FPos + (FFactor * 1)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxgD0);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Project #", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxgD0, XStringFormats.TopLeft);

            NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxngD0 = new XRect((251) + SXPos, (FPos + (FFactor * 1)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxngD0);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(ProjectProperties.Instance.ProjectNumber, NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxngD0, XStringFormats.TopLeft);

            FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxqCf = new XRect((141) + SXPos, (FPos + (FFactor * 2)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxqCf);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Age Groups", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxqCf, XStringFormats.TopLeft);

            NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxCf = new XRect((251) + SXPos, (FPos + (FFactor * 2)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxCf);
            tf.Alignment = XParagraphAlignment.Left;
            // This runs after the age range was computed, so "N/A" overrides any converted range
            // whenever the tabs are not all play structures.
            if (!KidsAgeGroup)
                KidsAgeRanges = "N/A";
            tf.DrawString(KidsAgeRanges, NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxCf, XStringFormats.TopLeft);

            FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxZD = new XRect((141) + SXPos, (FPos + (FFactor * 3)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxZD);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Dimensions", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxZD, XStringFormats.TopLeft);

            NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxNJRD = new XRect((251) + SXPos, (FPos + (FFactor * 3)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxNJRD);
            tf.Alignment = XParagraphAlignment.Left;
            // SiteSize is already in the units chosen at the top, so this row follows the metric
            // setting.
            tf.DrawString(SiteSize, NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxNJRD, XStringFormats.TopLeft);

            FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxGlCf = new XRect((141) + SXPos, (FPos + (FFactor * 4)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxGlCf);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("User Capacity", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxGlCf, XStringFormats.TopLeft); ;

            NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxCapq0 = new XRect((251) + SXPos, (FPos + (FFactor * 4)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxCapq0);
            tf.Alignment = XParagraphAlignment.Left;
            // The capacity is a double printed with default formatting, so 20 prints as "20" and a
            // fractional sum keeps its decimals.
            tf.DrawString(string.Format("{0}", ProjectUserCapacity), NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxCapq0, XStringFormats.TopLeft);

            FFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Bold);
            XRect WidgetRectBoxFh = new XRect((141) + SXPos, (FPos + (FFactor * 5)) + SYPos, 105, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxFh);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Max Fall Height", FFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxFh, XStringFormats.TopLeft);

            NFont = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxFh2 = new XRect((251) + SXPos, (FPos + (FFactor * 5)) + SYPos, 220, 16);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxFh2);
            tf.Alignment = XParagraphAlignment.Left;
            // The fall height is printed as the raw number, with no unit text or conversion,
            // whatever the metric setting.
            tf.DrawString(string.Format("{0}", MaxFallHeight), NFont, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxFh2, XStringFormats.TopLeft);

            XFont SFont5 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // The closing paragraph takes row slot 7, leaving slot 6 empty as a gap: 240 + 133 +
            // 10 = 383, with 91 points of height for wrapped lines.
            XRect WidgetRect5empty3 = new XRect((36) + SXPos, (FPos + (FFactor * 7)) + SYPos, 540, 91);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect5empty3);
            tf.Alignment = XParagraphAlignment.Left;
            // Only the project name is filled in; the remaining sentences are fixed text.
            string statemt2 = string.Format("Quavivan Systems has developed a custom playground configuration based on " +
                "the requirements as they have been presented for the {0} playground project. Our custom design will provide a safe and " +
                "affordable playground environment that is aesthetically pleasing, full of fun for all users and uniquely satisfies your specific " +
                "requirements. In addition, this proposal has been designed with a focus on safety, and is fully compliant with ASTM F1487 and CPSC playground safety standards.", ProjectProperties.Instance.ProjectName);
            tf.DrawString(statemt2, SFont5, new XSolidBrush(myAlmostBlack),
                WidgetRect5empty3, XStringFormats.TopLeft);

            XFont f = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            XRect WidgetRectBoxf = new XRect((36) + SXPos, (FPos + 204) + SYPos, 540, 36);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRectBoxf);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("", f, new XSolidBrush(myAlmostBlack),
                WidgetRectBoxf, XStringFormats.TopLeft);

            XFont SFont7 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 12, XFontStyleEx.Regular);
            // This block uses an absolute 503 plus the 10-point shift, so it does not move with
            // FPos or FFactor.
            XRect WidgetRect7empty3 = new XRect((36) + SXPos, 503 + SYPos, 540, 21);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect7empty3);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Thank you in advance for giving us the opportunity to make this project a success.", SFont7, new XSolidBrush(myAlmostBlack),
                WidgetRect7empty3, XStringFormats.TopLeft);

            // Reset so the logo and phone line are placed at absolute page positions near the
            // bottom.
            SYPos = 0;
            // The logo at the bottom of the page
            XImage PH2 = XImage.FromFile(_LogoPath);
            // The image starts at x = 230 and is 150 wide, so its center at 305 is close to the
            // page center at 306.
            xgfx.DrawImage(PH2, 230 + SXPos, 690 + SYPos, 150, 47.5019530134426);

            XFont SFont9 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 11, XFontStyleEx.Regular);
            // 222 + 47 puts the phone text at x = 269, just under the logo, in an 11-point font.
            XRect WidgetRect4empty1 = new XRect((222) + SXPos + 47, 745 + SYPos, 195, 14);
            xgfx.DrawRectangle(new XSolidBrush(myTransparentWhite), WidgetRect4empty1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("(800) 555-0100", SFont9, new XSolidBrush(myAlmostBlack),
                WidgetRect4empty1, XStringFormats.TopLeft);

            #endregion Create the Design Summary Document

            // The same page was added to the caller's document, which still owns it; returning it
            // lets the caller work on it further.
            return newpage;
        }
    }
}
