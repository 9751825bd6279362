/*
 * Builds one landscape site-plan page for a play-area PDF. CreateSitePlan11x85 adds a page to the
 * caller's document and draws on it in this order: a header, an ADA accessibility count table,
 * system-type and age-range badges, and either the 2D top-view image or the footing-plan image. It
 * then adds a general-notes sidebar on top-view sheets only, and a footer with the project number,
 * date, company name, site dimensions and logo. The header and table values come from
 * CalculateDrawingData, which scans the design tabs of the window held in the static _MainWindow,
 * so that field must be set before it runs. Its results travel back only through the DrawingData
 * object it returns, and every position on the page is a fixed coordinate in points.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Drawing = System.Drawing;
using System.Windows;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using Ionic.Zip;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;

using HelixToolkit.Wpf;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        #region //// CALCULATE DRAWING DATA ////
        #region CalculateDrawingData
        /// <summary>
        /// Derives the page's summary values from the open design tabs and the ADA counts: a single
        /// system type or "[Mixed]", an age-group label, the ADA existing/required count strings,
        /// the fixed general notes and the site dimension string. The string and bool parameters
        /// are ordinary value parameters, so assigning them here never changes the caller's
        /// variables; the caller must read everything back from the returned DrawingData.
        /// SystemTypeList is a reference, though, so the types added here also land in the caller's
        /// list object.
        /// </summary>
        private static DrawingData CalculateDrawingData(string SystemType
                                                      , string ageGroups
                                                      , string GeneralNotes
                                                      , string SiteDimensions
                                                      , bool ContainsSF
                                                      , bool ContainsNonSF
                                                      , bool NoSystemTypeOrAgeRange
                                                      , List<string> SystemTypeList
                                                      , PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts
                                                      , string EC
                                                      , string AC
                                                      , string Req_AC
                                                      , string RC
                                                      , string Req_RC
                                                      , string GC
                                                      , string Req_GC
                                                      , string GT
                                                      , string Req_GT)
        {
            #region calculate system type and age range for the drawing bug within as well as if the page contains non-SF tabs and SF tabs or just one not both
            // Collects each distinct age range from non-site-furnishing tabs; its count decides
            // later whether a single age label can be shown.
            List<string> RangeList = new List<string>();
            var age_range_string = string.Empty;

            // Reads the tab control of _MainWindow, so CreateSitePlan11x85 must assign that field
            // before calling this method.
            foreach (var item in _MainWindow.tabControl.Items)
            {
                // Tab control items that are not DesignTab instances contribute nothing to the
                // type list, the age ranges or the SF/non-SF flags.
                if (item is DesignTab)
                {
                    DesignTab tab = item as DesignTab;

                    // Site-furnishing tabs carry no system type, so only other product types feed
                    // the type tally below; duplicates are kept, one entry per tab.
                    if (tab.KCD_Data.ProductType != "Site_Furnishings")
                        SystemTypeList.Add(tab.KCD_Data.SystemType);

                    // Each design tab sets exactly one of the two flags, so a mix of furnishings
                    // and structures ends with both true.
                    if (tab.KCD_Data.ProductType == "Site_Furnishings")
                        ContainsSF = true; else ContainsNonSF = true;

                    if (tab.KCD_Data.ProductType != "Site_Furnishings")
                    {
                        // Keeps RangeList free of duplicates, and age_range_string holds the first
                        // range seen, which is the only one used when exactly one distinct range
                        // exists.
                        if (!RangeList.Contains(tab.KCD_Data.AgeRange))
                        {
                            if (age_range_string == string.Empty)
                                age_range_string = tab.KCD_Data.AgeRange;

                            RangeList.Add(tab.KCD_Data.AgeRange);
                        }
                    }
                }
            }

            // When every design tab is a site furnishing, no system type or age badge applies; the
            // single & evaluates both operands but gives the same result as &&.
            if (!ContainsNonSF & ContainsSF)
                NoSystemTypeOrAgeRange = true;

            // Per-type tallies over SystemTypeList; any string other than the five checked below
            // is not counted by any of them.
            int R5_counter = 0;
            int R35_counter = 0;
            int RH3_counter = 0;
            int RH5_counter = 0;
            int RV5_counter = 0;

            // An unrecognised type string is skipped, so ["R5", "X"] still counts as pure R5,
            // while an empty list leaves every counter at zero.
            foreach (var item in SystemTypeList)
            {
                if (item == "R5")
                    R5_counter++;
                else if (item == "R35")
                    R35_counter++;
                else if (item == "RH3")
                    RH3_counter++;
                else if (item == "RH5")
                    RH5_counter++;
                else if (item == "RV5")
                    RV5_counter++;
            }

            // "[Mixed]" stays unless exactly one of the five counters is nonzero. Example: tabs
            // R5, R5 give R5_counter = 2 with the others 0, so the result is "R5"; tabs R5 and RH3
            // match no branch and stay "[Mixed]".
            SystemType = "[Mixed]";

            if (R5_counter > 0 && R35_counter == 0 && RH3_counter == 0 && RH5_counter == 0 && RV5_counter == 0)
                SystemType = "R5";
            else if (R5_counter == 0 && R35_counter > 0 && RH3_counter == 0 && RH5_counter == 0 && RV5_counter == 0)
                SystemType = "R35";
            else if (R5_counter == 0 && R35_counter == 0 && RH3_counter > 0 && RH5_counter == 0 && RV5_counter == 0)
                SystemType = "RH3";

            // This second chain starts a new if, but its conditions exclude those of the first
            // chain, so at most one assignment across both chains ever fires.
            if (R5_counter == 0 && R35_counter == 0 && RH3_counter == 0 && RH5_counter > 0 && RV5_counter == 0)
                SystemType = "RH5";
            else if (R5_counter == 0 && R35_counter == 0 && RH3_counter == 0 && RH5_counter == 0 && RV5_counter > 0)
                SystemType = "RV5";

            // With one distinct range, the converted label replaces the incoming ageGroups; with
            // two or more, neither branch runs and the caller's default (here "[Mixed]") is kept.
            if (RangeList.Count() == 1)
            {
                string age_range_selected = age_range_string;

                var AgeString = Utilities.ConvertAgeRange(age_range_selected);

                // An empty conversion result leaves ageGroups at its incoming value instead of
                // blanking it.
                if (AgeString != string.Empty)
                    ageGroups = string.Format("{0}", AgeString);
            }
            else if (RangeList.Count() == 0)
            {
                // No non-furnishing tabs means no age label; CreateSitePlan11x85 skips the age
                // badge when this string is empty.
                ageGroups = string.Empty;
            }

            #endregion


            #region //// CALCULATE THE AMOUNT OF GROUND, RAMP, AND GROUND ////
            // CALCULATE THE NUMBER OF ACCESSIBLE - EXISTING + OPTION
            EC = (SP_ADA_Counts.EC + SP_ADA_Counts.OEC).ToString();

            // CALCULATE THE NUMBER OF ACCESSIBLE - EXISTING + OPTION
            AC = (SP_ADA_Counts.AC + SP_ADA_Counts.OAC).ToString();
            // Each "existing" figure is the base count plus its option count, and each required
            // figure is copied as is. Example: AC = 3, OAC = 1, RAC = 5 gives AC "4" and Req_AC
            // "5", drawn later as "4/5"; EC has no required counterpart.
            Req_AC = SP_ADA_Counts.RAC.ToString();

            // CALCULATE THE NUMBER OF RAMPS - EXISTING + OPTION
            RC = (SP_ADA_Counts.RC + SP_ADA_Counts.ORC).ToString();
            // Ramp figures follow the same existing-plus-option and required pattern as the
            // accessible ones.
            Req_RC = SP_ADA_Counts.RRC.ToString();

            // CALCULATE THE NUMBER OF GROUND - EXISTING + OPTION
            GC = (SP_ADA_Counts.GC + SP_ADA_Counts.OGC).ToString();
            Req_GC = SP_ADA_Counts.RGC.ToString();

            // CALCULATE THE NUMBER OF CRITICAL ELEMENT GROUND - EXISTING + OPTION
            GT = (SP_ADA_Counts.TC + SP_ADA_Counts.OTC).ToString();
            // The last pair sums TC and OTC for the critical-element ground figure and takes RTC
            // as its requirement.
            Req_GT = SP_ADA_Counts.RTC.ToString();

            #endregion

            // The incoming GeneralNotes value is always replaced by this fixed three-paragraph
            // text, so callers cannot supply their own notes through the parameter.
            GeneralNotes = "This Preliminary Site Plan is based on measurements that were provided in the initial planning phase. All dimensions must be verified prior to the submission of a purchase order. Quavivan Systems will not be held responsible for any discrepancies between actual dimensions and dimensions submitted in the planning phase.\n\r\n"
                         + "The Minimum Use Zone for a play structure is based on the product design at the time of proposal. Components and structure designs may be subject to change which may affect dimensions. Therefore, before preparing the site, we strongly recommend obtaining final drawings from the factory (available after the order is placed and included in the Assembly Manual).\n\r\n"
                         + "WARNING: Accessible safety surfacing material is required beneath and around this equipment that has a critical height value (Fall Height) appropriate for the highest accessible part of this equipment. Refer to the CPSC'S Handbook For Public Playground Safety, Section 4: Surfacing.";

            // display this on the drawing report along with the site dimensions and units
            string Width = string.Format("{0}' x {1}'", Math.Ceiling(TopViewSiteInformation.Instance.Width), Math.Ceiling(TopViewSiteInformation.Instance.Length));
            // Site size comes from the TopViewSiteInformation singleton rather than a parameter.
            // Feet are rounded up, and metres use 0.3048 per foot rounded to three places.
            // Example: 30.2 by 40 feet gives "31' x 40'" and "(9.205m x 12.192m)".
            string Metric = string.Format("({0}m x {1}m)", Math.Round(TopViewSiteInformation.Instance.Width * 0.3048, 3), Math.Round(TopViewSiteInformation.Instance.Length * 0.3048, 3));
            // Combined dimension text such as "31' x 40' (9.205m x 12.192m)"; the caller prints it
            // under the MIN. USE ZONE label.
            SiteDimensions = string.Format("{0} {1}", Width, Metric);

            // Gathers every computed value into one object because the return value is the only
            // way results reach the caller.
            DrawingData dd = new DrawingData()
            {
                 SystemType = SystemType, 
                    ageGroups = ageGroups,
                 GeneralNotes = GeneralNotes,
                 SiteDimensions = SiteDimensions,
                 EC = EC,
                 AC = AC,
                 Req_AC = Req_AC,
                 RC = RC,
                 Req_RC = Req_RC,
                 GC = GC,
                 Req_GC = Req_GC,
                 GT = GT,
                 Req_GT = Req_GT,
                 ContainsSF = ContainsSF,
                 ContainsNonSF = ContainsNonSF,
                 NoSystemTypeOrAgeRange = NoSystemTypeOrAgeRange,
                 SystemTypeList = SystemTypeList,
                 SP_ADA_Counts = SP_ADA_Counts
            };

            return dd;
        }
        #endregion
        #endregion




        #region **** CREATE PDF FUNCTIONS ****
        #region CreateSitePlan11x85
        /**
        * Create a new site plan page within the passed-in document from multiple parameters
        *
        *  @param DrawingName      The page title for this drawing that helps differentiate what breed this type is in regards to the stacking/overlapping setup of each item
        *  @param siteplaninfo     Represents the instance of the TOP VIEW - Site Information helping to pull the most recent 2D and 3D site drawings
        *  @param SP_ADA_Counts    Represents the instance of the ADA counts giving the amount of ramps/ground/ec lengths for example for this drawing
        *  @param mw               Represents the instance of the current running MainWindow for data retrieval
        *  @param ServerTime       The current precalculated DateTime so that it doesn't have to be performed every single PDF creation to be performant and consistent per printout
        *  @param document         The PDF document containing the current set of pages to be drawn onto for output to the user (DO NOT SAVE DOCUMENT WITHIN A DIFFERENT METHOD CALL, SAVE WITHIN THE FUNCTION HIERARCHY)
        *  @param FootingPlan      Represents the boolean that toggles whether to draw a Footing Plan (with sand around it like an outline) v. a safety surfacing drawing report that doesn't use the outline option to showcase the extra information
        *
        *  @return PdfPage The newly instantiated PdfPage that is placed within the writable PDF upon each function call as the document accumuates all the separate pages
        */
        public static PdfPage CreateSitePlan11x85(string DrawingName
                                                , TopViewSiteInformation siteplaninfo
                                                , PlayDesigner.Data_Structures.ADACountsType SP_ADA_Counts
                                                , MainWindow mw
                                                , DateTime ServerTime
                                                , PdfDocument document
                                                , bool FootingPlan)
        {
            #region MAIN WINDOW 7 13 2017
            // Stores the window in the static field that CalculateDrawingData reads, so this
            // assignment must precede that call.
            _MainWindow = mw;

            // Any user class other than the one fixed value (compared upper-cased) selects the
            // reps logo, including an empty class string.
            bool is_reps = PlayDesigner.Data_Structures.PDU.Instance.UserClass.ToUpper() != "QUAVIVAN";
            string logoReference = is_reps ? LogoFilename_Reps : LogoFilename_Quavivan;
            // The logo path is kept in a static field and loaded at the end of this method;
            // SupportPath is concatenated directly, so it needs its own trailing separator.
            _LogoPath = mw.SupportPath + string.Format(@"Images\{0}", logoReference);

            bool metric = mw.MetricUnits;

            #region //// HEADER INFORMATION AND YOUR COMPANY INFORMATION ////
            string SystemType = string.Empty;
            // Starts as "[Mixed]" so that a page with several distinct age ranges keeps this label
            // when CalculateDrawingData changes nothing.
            string ageGroups = "[Mixed]";
            string projectNumber = ProjectProperties.Instance.ProjectNumber;
            string projectName = ProjectProperties.Instance.ProjectName;
            string yourCompanyName = DealerInformation.Instance.CompanyName;
            // One exact dealer company name is shown under a different fixed name in the footer;
            // any other name passes through unchanged.
            if (yourCompanyName == "Belrerio Craft, Inc.") yourCompanyName = "Quavivan Systems";
            string part2Summary = string.Empty;

            var tModel = TopViewSiteInformation.Instance.SitePlanImage2D;
            #endregion

            #region //// ADA INFO : GROUND, RAMP, GROUND ////
            // These blanks are only passed in to satisfy the signature; their real values are
            // copied back from drawData below.
            string EC = string.Empty;
            string AC = string.Empty;
            string Req_AC = string.Empty;
            string RC = string.Empty;
            string Req_RC = string.Empty;
            string GC = string.Empty;
            string Req_GC = string.Empty;
            string GT = string.Empty;
            string Req_GT = string.Empty;
            string GeneralNotes = string.Empty;
            bool ContainsSF = false;
            bool ContainsNonSF = false;
            bool NoSystemTypeOrAgeRange = false;
            // A fresh list per page, so system types from an earlier page never accumulate here.
            List<string> SystemTypeList = new List<string>();
            #endregion

            /// -----------------
            DrawingData drawData = CalculateDrawingData(SystemType
                                                      , ageGroups
                                                      , GeneralNotes
                                                      , part2Summary
                                                      , ContainsSF
                                                      , ContainsNonSF
                                                      , NoSystemTypeOrAgeRange
                                                      , SystemTypeList
                                                      , SP_ADA_Counts
                                                      , EC
                                                      , AC
                                                      , Req_AC
                                                      , RC
                                                      , Req_RC
                                                      , GC
                                                      , Req_GC
                                                      , GT
                                                      , Req_GT);

            // Copies the computed values back into locals, since the call could not change the
            // variables it was given.
            SystemType = drawData.SystemType;
            ageGroups = drawData.ageGroups;
            GeneralNotes = drawData.GeneralNotes;
            // part2Summary now holds the site dimension string printed in the footer.
            part2Summary = drawData.SiteDimensions;
            EC = drawData.EC;
            AC = drawData.AC;
            Req_AC = drawData.Req_AC;
            RC = drawData.RC;
            Req_RC = drawData.Req_RC;
            GC = drawData.GC;
            Req_GC = drawData.Req_GC;
            GT = drawData.GT;
            Req_GT = drawData.Req_GT;
            ContainsSF = drawData.ContainsSF;
            ContainsNonSF = drawData.ContainsNonSF;
            NoSystemTypeOrAgeRange = drawData.NoSystemTypeOrAgeRange;
            SystemTypeList = drawData.SystemTypeList;
            SP_ADA_Counts = drawData.SP_ADA_Counts;

            #region Drawing Page 1 Values

            #region //// ADD A LARGE PAGE 1 RECTANGLE FROM (0,0) - (792,612) ////
            var ratio = 72.0;

            #region //// CREATE NEW PDF PAGE IN LANDSCAPE/LETTER SIZE, GET REFERENCE, SET SOME INITIAL PAGE PROPERTIES - INTERPOLATION/SMOOTHING/RENDERING AND MORE ////

            // AddPage appends the page to the document immediately, so the returned page is
            // already part of it and saving stays with the caller.
            PdfPage page1 = document.AddPage();
            page1.Width = LetterPaperSizeWidth;
            page1.Height = LetterPaperSizeHeight;

            XGraphics graph1 = XGraphics.FromPdfPage(page1);
            graph1.SmoothingMode = XSmoothingMode.HighQuality;

            // One formatter is shared by every text block below, and its Alignment is reset before
            // each DrawString.
            XTextFormatter tf = new XTextFormatter(graph1);

            // Alpha 0 makes this fully transparent, so every rectangle filled with it draws
            // nothing visible behind its text.
            XColor LightWhite = new XColor();
            LightWhite.A = 0;
            LightWhite.R = 255;
            LightWhite.G = 255;
            LightWhite.B = 255;

            // Alpha 255 with RGB all zero makes this opaque black, so text drawn with it appears
            // black.
            XColor White = new XColor();
            White.A = 255;
            White.R = 0;
            White.G = 0;
            White.B = 0;

            // Both offsets are zero, so every coordinate below is an absolute page position in
            // points. BorderTLY is added to x values and BorderTLX to y values, so changing either
            // one moves the whole layout along that axis.
            double BorderTLY = 0.0;   //PAGE BORDER TOP LEFT - Y
            double BorderTLX = 0.0;   //PAGE BORDER TOP LEFT - X

            XPen XP_NormalBlack = new XPen(XBlack, 1.0);
            XSize XS_Round = new XSize(8, 8);

            int rect_x1 = Convert.ToInt32(10 + BorderTLY);
            int rect_y1 = Convert.ToInt32(10 + BorderTLX);
            // Page frame: a rounded rectangle inset 10 points from the top-left corner, 770 wide
            // by 590 high, with 8-point corner radii.
            XRect outer = new XRect(rect_x1, rect_y1, 770, 590);
            graph1.DrawRoundedRectangle(XP_NormalBlack, outer, XS_Round);

            #endregion **** END OF NEW PAGE ****

            #region Project Title

            // Project name in the top-left header band, 365 points wide, with the drawing name in
            // the 12-point band just below.
            XRect project_name_header_rect = new XRect(17 + BorderTLY, 20 + BorderTLX, 365, 18);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), project_name_header_rect);
            tf.Alignment = XParagraphAlignment.Left;

            tf.DrawString(projectName
                        , _BoldFont_Arial14
                        , new XSolidBrush(XBlack)
                        , project_name_header_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region Drawing Title

            XRect drawing_name_header_rect = new XRect(17 + BorderTLY, 39 + BorderTLX, 365, 12);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), drawing_name_header_rect);
            tf.Alignment = XParagraphAlignment.Left;

            tf.DrawString(DrawingName
                        , _BoldFont_Arial12
                        , new XSolidBrush(XBlack)
                        , drawing_name_header_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Accessibility Guidelines

            // Heading over the ADA count table, which sits in the header from x 404 to roughly x
            // 680.
            XRect ADA_label_rect = new XRect(405 + BorderTLY, 21 + BorderTLX, 275, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), ADA_label_rect);
            tf.Alignment = XParagraphAlignment.Left;

            tf.DrawString("ADA ACCESSIBILITY GUIDELINES - ADAAG CONFORMANCE"
                        , _BoldFont_Arial9
                        , new XSolidBrush(XBlack)
                        , ADA_label_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region //// DRAW A LINE ACROSS THE SIDEBAR ////
            XPen XPln = new XPen(XBlack, 1.0);
            XPln.LineCap = XLineCap.Round;   // use rounded ends
            // A rectangle of zero height drawn with a pen renders as a horizontal rule at y 35
            // under the ADA heading.
            XRect line_rect = new XRect(404 + BorderTLY, 35 + BorderTLX, 275, 0);   // width of sidebar
            Rect SRect = new Rect(405 + BorderTLY, 35 + BorderTLX, 275, 0);         // width of sidebar
            graph1.DrawRectangle(XPln, new XSolidBrush(XBlack), line_rect);
            #endregion
            #endregion **** END OF ADAAG LINE ****

            #region //// ROW 1 : DRAW THE LABELS/TITLES : RAMP, GROUND, TYPES ////

            #region Ramp Accessable

            // Row 1 labels sit at y 38 in columns starting at x 459, 521, 593 and 633; each value
            // in row 2 below, at y 47, uses the same x and width as its label.
            XRect ramp_a_rect = new XRect(521 + BorderTLY, 38 + BorderTLX, 63, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), ramp_a_rect);
            XFont ramp_a_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("RAMP ACCESSIBLE"
                        , ramp_a_font
                        , new XSolidBrush(White)
                        , ramp_a_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region Ground Accessible

            XRect ground_a_rect = new XRect(593 + BorderTLY, 38 + BorderTLX, 35, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), ground_a_rect);
            XFont ground_a_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("GROUND"
                        , ground_a_font
                        , new XSolidBrush(White)
                        , ground_a_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region System Types

            XRect types_a_rect = new XRect(633 + BorderTLY, 38 + BorderTLX, 35, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), types_a_rect);
            XFont types_a_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("TYPES"
                        , types_a_font
                        , new XSolidBrush(White)
                        , types_a_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Required EC

            // The ACCESSIBLE column holds the accessible existing/required pair; it is drawn last
            // in this row but sits second from the left.
            XRect ada_req_ec_rect = new XRect(459 + BorderTLY, 38 + BorderTLX, 59, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), ada_req_ec_rect);
            XFont ada_req_ec_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ACCESSIBLE"
                        , ada_req_ec_font
                        , new XSolidBrush(White)
                        , ada_req_ec_rect
                        , XStringFormats.TopLeft);

            #endregion
            #endregion **** END OF ROW 1 LABELS ****

            #region //// ROW 2 : DRAW THE VALUES FROM TOP TO BOTTOM : EC, GC, RC, GC ////

            #region ADA Existing Ground Accessible Critical Elements - EC

            // The first column's label is at y 39, one point lower than the other row-1 labels,
            // and its value below shows only the existing count.
            XRect g_accessible_ecX_rect = new XRect(404 + BorderTLY, 39 + BorderTLX, 49, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), g_accessible_ecX_rect);
            XFont g_accessible_ecX_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("ELEVATED"
                        , g_accessible_ecX_font
                        , new XSolidBrush(White)
                        , g_accessible_ecX_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Existing Ground Accessible Critical Elements - EC
            // EC is a single number with no required figure, unlike the other four columns.
            XRect g_accessible_ecAC_rect = new XRect(404 + BorderTLY, 47 + BorderTLX, 49, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), g_accessible_ecAC_rect);
            XFont g_accessible_ecAC_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(EC
                        , g_accessible_ecAC_font
                        , new XSolidBrush(White)
                        , g_accessible_ecAC_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Required Ground Accessible Critical Elements - EC

            XRect g_accessible_ek_rect = new XRect(459 + BorderTLY, 47 + BorderTLX, 59, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), g_accessible_ek_rect);
            XFont g_accessible_ek_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            // Existing over required, for example "4/5" when 4 accessible elements exist against 5
            // required.
            string ek = string.Format("{0}/{1}", AC, Req_AC);
            tf.DrawString(ek
                        , g_accessible_ek_font
                        , new XSolidBrush(White)
                        , g_accessible_ek_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Required Ground Accessible Critical Elements - RC

            XRect r_ecCount_rect = new XRect(521 + BorderTLY, 47 + BorderTLX, 63, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), r_ecCount_rect);
            XFont r_ecCount_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            // Ramp column in the same "existing/required" form, for example "0/2".
            string rc = string.Format("{0}/{1}", RC, Req_RC);
            tf.DrawString(rc
                        , r_ecCount_font
                        , new XSolidBrush(White)
                        , r_ecCount_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Required Ground Accessible Unique Critical Elements - GC

            XRect g_ecCount_rect = new XRect(593 + BorderTLY, 47 + BorderTLX, 35, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), g_ecCount_rect);
            XFont g_ecCount_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            // Ground column, same "existing/required" form as the others.
            string gc = string.Format("{0}/{1}", GC, Req_GC);
            tf.DrawString(gc
                        , g_ecCount_font
                        , new XSolidBrush(White)
                        , g_ecCount_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region ADA Required Ground Accessible Unique Critical Elements - GT

            XRect triangle_ecCount_rect = new XRect(633 + BorderTLY, 47 + BorderTLX, 35, 11);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), triangle_ecCount_rect);
            XFont triangle_ecCount_font = _RegularFont_Arial6;

            tf.Alignment = XParagraphAlignment.Left;
            // TYPES column, filled from the GT and Req_GT pair.
            string gt = string.Format("{0}/{1}", GT, Req_GT);
            tf.DrawString(gt
                        , triangle_ecCount_font
                        , new XSolidBrush(White)
                        , triangle_ecCount_rect
                        , XStringFormats.TopLeft);

            #endregion
            #endregion **** END OF ROW 2 VALUES ****
            #endregion **** END OF ADAAG SECTION ****

            #region //// DRAW THE BUGS TO THE UPPER RIGHT OF THE PAGE 1 SHAPE HEADER ////

            // Pages holding only site furnishings draw neither badge.
            if (NoSystemTypeOrAgeRange == false)
            {
                // The list is empty when every tab is a furnishing or no design tab exists;
                // otherwise a badge is drawn even when SystemType is "[Mixed]".
                if (SystemTypeList.Count > 0)
                    CreateSystemTypeBug((int)(685 + BorderTLY), (int)(20 + BorderTLX), SystemType, graph1, tf);

                // An empty string means no age ranges were found, so no badge; "[Mixed]" or a
                // converted label is drawn at x 730.
                if (ageGroups != string.Empty)
                    CreateAgeRangeBug((int)(730 + BorderTLY), (int)(20 + BorderTLX), ageGroups, graph1, tf);
            }
            #endregion

            #region //// DRAW THE DRAWINGS ONTO THE SHEET : FOOTING PLAN V. TOP VIEW 2D

            #region TOP VIEW DRAWING : GET MARGINS/ADAPT BITMAP TO WRITABLE OBJECT/STORE ASPECT RATIO/CENTER/DRAW
            // Top-view sheets place the 2D site image; footing sheets take the else branch and
            // place the footing image lower and wider.
            if (!FootingPlan)
            {
                try
                {
                    if (siteplaninfo.SitePlanImage2D != null)
                    {
                        // Converts the WPF image into a GDI+ bitmap of the same pixel size in
                        // premultiplied 32-bit ARGB so it can be handed to PDFsharp.
                        var bitmap = new Drawing.Bitmap(
                            siteplaninfo.SitePlanImage2D.PixelWidth,
                            siteplaninfo.SitePlanImage2D.PixelHeight,
                            Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        // Locks the whole bitmap for writing; the pixel buffer at Scan0 is valid
                        // only until UnlockBits.
                        var data = bitmap.LockBits(
                            new Drawing.Rectangle(Drawing.Point.Empty, bitmap.Size),
                            Drawing.Imaging.ImageLockMode.WriteOnly,
                            bitmap.PixelFormat);
                        // Int32Rect.Empty copies the full image. CopyPixels writes in the source's
                        // own pixel format, so the layout matches only for a 32-bit-per-pixel
                        // source; with any other format the picture is wrong or the buffer size
                        // check throws, and that exception is caught below.
                        siteplaninfo.SitePlanImage2D.CopyPixels(
                            System.Windows.Int32Rect.Empty,
                            data.Scan0,
                            data.Stride * data.Height,
                            data.Stride);
                        // Unlocking must come before the bitmap is converted and drawn.
                        bitmap.UnlockBits(data);

                        /// margin
                        int xPosition = Convert.ToInt32(15 + BorderTLY);
                        int yPosition = Convert.ToInt32(58 + BorderTLX);
                        // Image width is fixed, and the height follows from the image's aspect
                        // ratio through CalcHeight.
                        int width = LetterSizeWidth - 15;

                        // Passes the target width with the bitmap's height and width, and uses
                        // Item1 of the returned pair as the drawn height.
                        var temp = CalcHeight(
                            width,
                            bitmap.Height,
                            bitmap.Width);
                        int height = temp.Item1;
                        double ratio_topview = temp.Item2;

                        XImage xImage = FromGdiPlusImage(bitmap);

                        // The image is stretched to exactly this width and height, starting 58
                        // points down so it clears the header.
                        graph1.DrawImage(
                            xImage,
                            xPosition,
                            yPosition,
                            width,
                            height);

                        // With the static drawBorder flag set, a light gray rounded frame traces
                        // the image bounds.
                        if (drawBorder)
                        {
                            XSize xSize = new XSize(8, 8);
                            XRect rectangle1 = new XRect(xPosition, yPosition, width, height);
                            XPen xPen_Border = new XPen(XLTGray, 1.0);
                            graph1.DrawRoundedRectangle(xPen_Border, rectangle1, xSize);
                        }
                    }
                }
                catch (Exception ex) // if the image doesn't exist.. print out an error message and it doesn't display
                {
                    // Any failure while converting or drawing leaves the page without its image;
                    // the rest of the page is still drawn and returned.
                    Console.WriteLine(ex.Message);
                }
            }
            #endregion

            #region FOOTING PLAN : GET MARGINS/ADAPT BITMAP TO WRITABLE OBJECT/STORE ASPECT RATIO/CENTER/DRAW

            else if (FootingPlan)
            {
                try
                {
                    if (siteplaninfo.SitePlanFootingImage != null)
                    {
                        // Same conversion as the top-view branch, applied to the footing image,
                        // with the same 32-bit pixel-format precondition.
                        var bitmap = new Drawing.Bitmap(
                            siteplaninfo.SitePlanFootingImage.PixelWidth,
                            siteplaninfo.SitePlanFootingImage.PixelHeight,
                            Drawing.Imaging.PixelFormat.Format32bppPArgb);

                        var data = bitmap.LockBits(
                            new Drawing.Rectangle(Drawing.Point.Empty, bitmap.Size),
                            Drawing.Imaging.ImageLockMode.WriteOnly,
                            bitmap.PixelFormat);
                        siteplaninfo.SitePlanFootingImage.CopyPixels(
                            System.Windows.Int32Rect.Empty,
                            data.Scan0,
                            data.Stride * data.Height,
                            data.Stride);
                        bitmap.UnlockBits(data);

                        int xPosition = Convert.ToInt32(15 + BorderTLY);
                        // The footing image starts at y 68, ten points lower than the top-view
                        // image.
                        int yPosition = Convert.ToInt32(68 + BorderTLX);
                        // 110 points wider than the top-view image; footing sheets draw no
                        // general-notes sidebar.
                        int width = LetterSizeWidth + 95;

                        // add drawing area for footing plan
                        var temp = CalcHeight(
                            width,
                            bitmap.Height,
                            bitmap.Width);
                        int height = temp.Item1;
                        double ratio_footing = temp.Item2;

                        XImage xImage = FromGdiPlusImage(bitmap);

                        graph1.DrawImage(
                            xImage,
                            xPosition,
                            yPosition,
                            width,
                            height);

                        if (drawBorder)
                        {
                            XSize xSize = new XSize(8, 8);
                            XRect rectangle1 = new XRect(xPosition, yPosition, width, height);
                            XPen xPen_Border = new XPen(XLTGray, 1.0);
                            graph1.DrawRoundedRectangle(xPen_Border, rectangle1, xSize);
                        }
                    }
                }
                catch (Exception ex) // if the image doesn't exist.. print out an error message and it doesn't display
                {
                    Console.WriteLine(ex.Message);
                }
            }
            #endregion
            #endregion **** END OF DRAWING SECTION ****

            #region //// DRAW THE RIGHT HAND SIDEBAR IN THE TOP VIEW DRAWING ////
            // The notes sidebar at x 680 appears on top-view sheets only.
            if (!FootingPlan)
            {
                #region GENERAL NOTES
                XFont notestitle = new XFont(PlayDesignerUserExt.DefaultOutputFont, 8, XFontStyleEx.Bold);

                XRect notestitle_rect = new XRect(680 + BorderTLY, 69 + BorderTLX, 90, 11);
                graph1.DrawRectangle(new XSolidBrush(LightWhite), notestitle_rect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString("GENERAL NOTES", notestitle, new XSolidBrush(White), notestitle_rect, XStringFormats.TopLeft);
                #endregion

                #region GENERAL NOTES
                XFont notes = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7, XFontStyleEx.Regular);

                // The formatter wraps the notes inside this 94 by 405 point box, and text that
                // does not fit within its height is not shown.
                XRect notes_rect = new XRect(680 + BorderTLY, 83 + BorderTLX, 94, 405);
                graph1.DrawRectangle(new XSolidBrush(LightWhite), notes_rect);
                tf.Alignment = XParagraphAlignment.Left;
                tf.DrawString(GeneralNotes, notes, new XSolidBrush(White), notes_rect, XStringFormats.TopLeft);
                #endregion
            }
            #endregion **** END OF SIDEBAR ****

            #region //// DRAW THE BOTTOM - PROJECT NUMBER, DATE, ETC ////

            #region PROJECT NUMBER TITLE

            // The footer has two rows at y 572 and 583: labels start at x 17 with values at x 95,
            // and the company name and site size block starts at x 287.
            XRect ProjectNumber_Tile_rect = new XRect(17 + BorderTLY, 572 + BorderTLX, 80, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), ProjectNumber_Tile_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("PROJECT #"
                        , _BoldFont_Arial9
                        , new XSolidBrush(XBlack)
                        , ProjectNumber_Tile_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region PROJECT NUMBER VALUE

            XRect ProjectNumber_rect = new XRect(95 + BorderTLY, 572 + BorderTLX, 80, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), ProjectNumber_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(projectNumber
                        , _RegularFont_Arial9
                        , new XSolidBrush(XBlack)
                        , ProjectNumber_rect
                        , XStringFormats.TopLeft);

            #endregion


            #region DATE TITLE

            XRect date_Tile_rect = new XRect(17 + BorderTLY, 583 + BorderTLX, 80, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), date_Tile_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("DATE"
                        , _BoldFont_Arial9
                        , new XSolidBrush(XBlack)
                        , date_Tile_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region DATE VALUE

            XRect date_rect = new XRect(95 + BorderTLY, 583 + BorderTLX, 80, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), date_rect);
            tf.Alignment = XParagraphAlignment.Left;
            // ToShortDateString uses the current culture's short date pattern, so the printed
            // format depends on the machine's settings.
            tf.DrawString(ServerTime.ToShortDateString()
                        , _RegularFont_Arial9
                        , new XSolidBrush(XBlack)
                        , date_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region YOUR COMPANY NAME

            // The company name uses the default output font at 13-point bold, occupying the footer
            // band from y 565.
            XFont companyName_font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 13, XFontStyleEx.Bold);

            XRect companyName_rect = new XRect(287 + BorderTLY, 565 + BorderTLX, 280, 18);
            graph1.DrawRectangle(new XSolidBrush(LightWhite), companyName_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(yourCompanyName
                        , companyName_font
                        , new XSolidBrush(White)
                        , companyName_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region MIN USE ZONE TITLE

            XRect MinUseZoneTile_rect = new XRect(287 + BorderTLY, 583 + BorderTLX, 80, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), MinUseZoneTile_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("MIN. USE ZONE"
                        , _BoldFont_Arial9
                        , new XSolidBrush(XBlack)
                        , MinUseZoneTile_rect
                        , XStringFormats.TopLeft);

            #endregion

            #region MIN USE ZONE VALUE

            // Prints the dimension string computed in CalculateDrawingData, 170 points wide,
            // beside its label.
            XRect part2SummaryX_rect = new XRect(367 + BorderTLY, 583 + BorderTLX, 170, 11);
            graph1.DrawRectangle(new XSolidBrush(XTransparent), part2SummaryX_rect);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString(part2Summary
                        , _RegularFont_Arial9
                        , new XSolidBrush(XBlack)
                        , part2SummaryX_rect
                        , XStringFormats.TopLeft);

            #endregion
            #endregion


            #region //// QUAVIVAN LOGO ////

            // The logo load sits outside any try block, so a missing or unreadable file throws out
            // of this method, although the page has already been added to the document.
            var img = XImage.FromFile(_LogoPath);
            double xLogo = 615 + BorderTLY + 40;
            double yLogo = 555 + BorderTLX;
            graph1.DrawImage(img, xLogo, yLogo, _LogoWidth, _LogoHeight);
            #endregion

            // The page is returned for the caller's use; it is already in the document, so the
            // caller must not add it again.
            return page1;
            #endregion
        }
        #endregion
        #endregion
    }
}
