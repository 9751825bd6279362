/*
 * Draws annotation graphics onto PdfSharp pages for a play design: a colored system-type badge, an
 * outlined age-range badge, and dimension callouts made of lines and a measurement label. It also
 * holds helpers for point distance, feet-and-inch and metric label text, GDI+ text measurement,
 * line angle, bitmap resizing and bitmap stacking. CreateDimension is the main flow: it computes
 * two distances, writes them back onto the SketchCanvasItem, picks page offsets from the paper
 * size, calls CreateDimensionLines, then draws the label for one side. Each drawing method takes
 * the caller's XGraphics and XTextFormatter and sets the formatter's Alignment before every
 * DrawString, since the formatter is shared between calls.
 */
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Media;
using System.Linq;

using PlayDesignerData;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.Utilities
{
    public partial class PDFFunctions
    {
        /// <summary>
        /// Draws a 40x40 rounded badge at (x, y) whose fill color depends on the system type, then
        /// writes a short white code over it. For example "Round 3.5" becomes "R35", gets a red
        /// fill and the label "R35". Colors named XRed, XBlue, XTeal and XLTGray are read from
        /// elsewhere in the class.
        /// </summary>
        private static void CreateSystemTypeBug(int x, int y, string SystemType, XGraphics _gfx, XTextFormatter _tf)
        {
            // This local XWhite has alpha 0, so the rectangles filled with it below are fully
            // transparent and the badge color shows behind the text.
            XColor XWhite = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor XBlack = new XColor() { A = 255, R = 0, G = 0, B = 0 };

            int xoffset = 4;
            int yoffset = 11;

            // Maps long display names to short codes; any string not listed, including "[Mixed]"
            // and codes already in short form, passes through unchanged.
            switch (SystemType)
            {
                case "Round 5":
                    SystemType = "R5";
                    break;
                case "R3.5":
                case "Round 3.5":
                    SystemType = "R35";
                    break;
                case "Revolution":
                    SystemType = "RV5";
                    break;
                case "RV Hybrid 5":
                case "Revolution Hybrid 5":
                    SystemType = "RH5";
                    break;
                case "RV Hybrid 3":
                case "RV Hybrid 3.5":
                case "Revolution Hybrid 3":
                    SystemType = "RH3";
                    break;

            }

            // Badge geometry: 8x8 corner radius on a 40x40 square at the caller's position.
            XSize elli2 = new XSize(8, 8);
            XRect rect2 = new XRect(x, y, 40, 40);

            // Chooses the fill from the normalized code; the three Revolution codes share teal.
            // Any value outside these cases draws no badge, though its text is still written
            // below.
            switch (SystemType)
            {
                case "R35":
                    var empty_pen2 = new XPen(XRed, 1);
                    _gfx.DrawRoundedRectangle(empty_pen2, new XSolidBrush(XRed), (XRect)rect2, elli2);
                    break;
                case "R5":
                    var empty_pen3 = new XPen(XBlue, 1);
                    _gfx.DrawRoundedRectangle(empty_pen3, new XSolidBrush(XBlue), (XRect)rect2, elli2);
                    break;
                case "RV5":
                case "RH5":
                case "RH3":
                    var empty_pen4 = new XPen(XTeal, 1);
                    _gfx.DrawRoundedRectangle(empty_pen4, new XSolidBrush(XTeal), (XRect)rect2, elli2);
                    break;
                case "[Mixed]":
                    var empty_pen5 = new XPen(XLTGray, 1);
                    _gfx.DrawRoundedRectangle(empty_pen5, new XSolidBrush(XLTGray), (XRect)rect2, elli2);
                    break;
                default:
                    break;
            }


            // Opaque white used for the label text, unlike the transparent XWhite above.
            var white = new XColor() { A = 255, R = 255, G = 255, B = 255 };

            var font2 = new XFont("Arial Rounded MT Bold", 16, XFontStyleEx.Regular);
            // Text box sits 4 right and 11 down inside the badge; "R5" is two characters, so it
            // moves 5 further right to look centered.
            XRect empty_rect2 = new XRect(x + xoffset, y + yoffset, 35, 16);
            if (SystemType == "R5") empty_rect2 = new XRect(x + xoffset + 5, y + yoffset, 35, 16);

            // "[Mixed]" is replaced by the words "Mixed Types" at size 11 in a 35x35 box lifted 5
            // points, giving the XTextFormatter room to wrap the two words onto separate lines
            // inside the badge.
            if (SystemType == "[Mixed]")
            {
                font2 = new XFont("Arial Rounded MT Bold", 11, XFontStyleEx.Regular);
                empty_rect2 = new XRect(x + xoffset, y + yoffset - 5, 35, 35);
                _gfx.DrawRectangle(new XSolidBrush(XWhite), empty_rect2);
                _tf.Alignment = XParagraphAlignment.Left;
                _tf.DrawString("Mixed Types", font2, new XSolidBrush(white),empty_rect2, XStringFormats.TopLeft);
            }
            else
            {
                _gfx.DrawRectangle(new XSolidBrush(XWhite), empty_rect2);
                _tf.Alignment = XParagraphAlignment.Left;
                _tf.DrawString(SystemType, font2, new XSolidBrush(white), empty_rect2, XStringFormats.TopLeft);
            }



        }

        /// <summary>
        /// Draws an unfilled rounded 40x40 square with a light gray border and three centered black
        /// lines of 7.5-point text: "FOR KIDS", "AGES" and the age range. The rows start 7, 17 and
        /// 26 points below y, each 12 high.
        /// </summary>
        private static void CreateAgeRangeBug(int x, int y, string AgeRange, XGraphics _gfx, XTextFormatter _tf)
        {
            // This XWhite has alpha 0, so the box fills below are invisible; only the border and
            // text show.
            XColor XWhite = new XColor() { A = 0, R = 255, G = 255, B = 255 };
            XColor XBlack = new XColor() { A = 255, R = 0, G = 0, B = 0 };
            XColor white = new XColor() { A = 255, R = 255, G = 255, B = 255 };
            XColor Bevel = new XColor() { A = 255, R = 187, G = 187, B = 187 };

            XPen topRight = new XPen(Bevel, 1.5);
            XSize elli = new XSize(8, 8);
            XRect rect = new XRect(x, y, 40, 40);

            // Outline only: this overload takes a pen and no brush, so the square is not filled.
            _gfx.DrawRoundedRectangle(topRight, (XRect)rect, elli);

            var font = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7.5, XFontStyleEx.Regular);
            XRect empty_rect = new XRect(x, y + 7, 40, 12);
            _gfx.DrawRectangle(new XSolidBrush(XWhite), empty_rect);
            _tf.Alignment = XParagraphAlignment.Center;
            _tf.DrawString("FOR KIDS", font, new XSolidBrush(XBlack), empty_rect, XStringFormats.TopLeft);

            var font2 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7.5, XFontStyleEx.Regular);
            XRect empty_rect2 = new XRect(x + 2, y + 17, 35, 12);
            _gfx.DrawRectangle(new XSolidBrush(XWhite), empty_rect2);
            _tf.Alignment = XParagraphAlignment.Center;
            _tf.DrawString("AGES", font2, new XSolidBrush(XBlack), empty_rect2, XStringFormats.TopLeft);

            var font3 = new XFont(PlayDesignerUserExt.DefaultOutputFont, 7.5, XFontStyleEx.Regular);
            XRect empty_rect3 = new XRect(x + 2, y + 26, 35, 12);
            _gfx.DrawRectangle(new XSolidBrush(XWhite), empty_rect3);
            _tf.Alignment = XParagraphAlignment.Center;
            // Uses the converted age text when Utilities.ConvertAgeRange returns something
            // non-empty; an empty result keeps the raw AgeRange string.
            string agerange = AgeRange;
            string _temp = Utilities.ConvertAgeRange(agerange);
            if (_temp != string.Empty) agerange = _temp;
            _tf.DrawString(agerange, font3, new XSolidBrush(XBlack), empty_rect3, XStringFormats.TopLeft);
        }

        /// <summary>
        /// Draws the dimension line, its two leader lines and two arrowheads, each arrowhead made
        /// of two segments, all as 1-point gray (169,169,169). Every endpoint is shifted by xOffset
        /// and yOffset, the same page offsets CreateDimension uses for the label. ArrowLines1 and
        /// ArrowLines2 must each hold at least two lines.
        /// </summary>
        private static void CreateDimensionLines(double xOffset, double yOffset, SketchCanvasItem DimCanvas, XGraphics _gfx, XTextFormatter _tf)
        {

            XColor c1 = new XColor();
            c1.A = 255;
            c1.R = 128;
            c1.G = 128;
            c1.B = 128;


            XColor c2 = new XColor();
            c2.A = 255;
            c2.R = 128;
            c2.G = 128;
            c2.B = 128;

            //leader lines and arrows
            XColor c3 = new XColor();
            c3.A = 255;
            c3.R = 169;
            c3.G = 169;
            c3.B = 169;


            XColor c4 = new XColor();
            c4.A = 255;
            c4.R = 169;
            c4.G = 169;
            c4.B = 169;


            // ***  DIMENSION LINE ***

            XPen pen2 = new XPen(c3, 1);
            // The main line between the measured points, shifted onto the page.
            _gfx.DrawLine(pen2,
                new XPoint((float)(DimCanvas.DimLine.X1 + xOffset), (float)(DimCanvas.DimLine.Y1 + yOffset)),
                new XPoint((float)(DimCanvas.DimLine.X2 + xOffset), (float)(DimCanvas.DimLine.Y2 + yOffset)));

            // *** END of DIMENSION LINE ***

            // ***  LEADER LINES ***

            XPen pen1 = new XPen(c3, 1);
            // First leader line, running from a measured point out to the dimension line.
            _gfx.DrawLine(pen1, new XPoint((float)(DimCanvas.LeaderLine1.X1 + xOffset), (float)(DimCanvas.LeaderLine1.Y1 + yOffset)),
                new XPoint((float)(DimCanvas.LeaderLine1.X2 + xOffset), (float)(DimCanvas.LeaderLine1.Y2 + yOffset)));

            XPen pen = new XPen(c3, 1);
            _gfx.DrawLine(pen, new XPoint((float)(DimCanvas.LeaderLine2.X1 + xOffset), (float)(DimCanvas.LeaderLine2.Y1 + yOffset)),
                new XPoint((float)(DimCanvas.LeaderLine2.X2 + xOffset), (float)(DimCanvas.LeaderLine2.Y2 + yOffset)));

            // *** END of LEADER LINES ***

            // ***  ARROW LINES ***

            XPen penArrLines = new XPen(c3, 1);
            // First arrowhead is the two segments at ArrowLines1 indexes 0 and 1.
            _gfx.DrawLine(penArrLines,
                    new XPoint((float)(DimCanvas.ArrowLines1[0].X1 + xOffset), (float)(DimCanvas.ArrowLines1[0].Y1 + yOffset)),
                    new XPoint((float)(DimCanvas.ArrowLines1[0].X2 + xOffset), (float)(DimCanvas.ArrowLines1[0].Y2 + yOffset)));

            XPen penArrLinesA = new XPen(c3, 1);
            _gfx.DrawLine(penArrLinesA,
                new XPoint((float)(DimCanvas.ArrowLines1[1].X1 + xOffset), (float)(DimCanvas.ArrowLines1[1].Y1 + yOffset)),
                new XPoint((float)(DimCanvas.ArrowLines1[1].X2 + xOffset), (float)(DimCanvas.ArrowLines1[1].Y2 + yOffset)));

            // Second arrowhead, from ArrowLines2 indexes 0 and 1.
            XPen penArrLinesB = new XPen(c3, 1);
            _gfx.DrawLine(penArrLinesB,
                    new XPoint((float)(DimCanvas.ArrowLines2[0].X1 + xOffset), (float)(DimCanvas.ArrowLines2[0].Y1 + yOffset)),
                    new XPoint((float)(DimCanvas.ArrowLines2[0].X2 + xOffset), (float)(DimCanvas.ArrowLines2[0].Y2 + yOffset)));

            XPen penArrLinesBA = new XPen(c3, 1);
            _gfx.DrawLine(penArrLinesBA,
                new XPoint((float)(DimCanvas.ArrowLines2[1].X1 + xOffset), (float)(DimCanvas.ArrowLines2[1].Y1 + yOffset)),
                new XPoint((float)(DimCanvas.ArrowLines2[1].X2 + xOffset), (float)(DimCanvas.ArrowLines2[1].Y2 + yOffset)));

            // *** END OF ARROW LINES ***

        }

        /// <summary>
        /// Draws a complete dimension callout: the lines through CreateDimensionLines, then a white
        /// box with the measurement text on the side named by DimCanvas.Direction. As a side effect
        /// it overwrites DimCanvas.ScaledXYDistance and DistanceXY. Those must be set before the
        /// label is placed, because the label position depends on them.
        /// </summary>
        private static void CreateDimension(int x, int y, string papersize, SketchCanvasItem DimCanvas, XGraphics _gfx, XTextFormatter _tf)
        {

            XColor c1 = new XColor();
            c1.A = 255;
            c1.R = 128;
            c1.G = 128;
            c1.B = 128;


            XColor c2 = new XColor();
            c2.A = 255;
            c2.R = 128;
            c2.G = 128;
            c2.B = 128;

            //leader lines and arrows
            XColor c3 = new XColor();
            c3.A = 255;
            c3.R = 169;
            c3.G = 169;
            c3.B = 169;


            XColor c4 = new XColor();
            c4.A = 255;
            c4.R = 169;
            c4.G = 169;
            c4.B = 169;


            // The unscaled length (factor 1.0) is in drawing units and is used to position the
            // label; the scaled length is the real measurement shown in the text.
            DimCanvas.ScaledXYDistance = PDFFunctions.GetDistance(DimCanvas.Pt1, DimCanvas.Pt2, 1.0);
            DimCanvas.DistanceXY = PDFFunctions.GetDistance(DimCanvas.Pt1, DimCanvas.Pt2, DimCanvas.ScaleFactor);

            // Both unit strings are built; the DimUnits branch below decides which one is shown.
            string dimensionText = PDFFunctions.GetArchMeasurementFromXYDistance(DimCanvas.DistanceXY);
            string dimensionText2 = PDFFunctions.GetMetricMeasurementFromXYDistance(DimCanvas.DistanceXY, DimCanvas.DecimalPlaces);



            double dimensionTextWidth = 9;
            SizeF measureDimText = new SizeF();
            if (DimCanvas.DimUnits == DimUnitType.Arch) measureDimText = GetStringLengthInPixels(dimensionText, PlayDesignerUserExt.DefaultOutputFont, DimCanvas.DimFontSize);
            else if (DimCanvas.DimUnits == DimUnitType.Metric) measureDimText = GetStringLengthInPixels(dimensionText2, PlayDesignerUserExt.DefaultOutputFont, DimCanvas.DimFontSize);


            // Offset defaults; a paper size not matched below keeps 12 and 11.
            double angle = PDFFunctions.Angle(DimCanvas.Pt1, DimCanvas.Pt2);
            
            double xoffset = 12, yoffset = 11;

            var white = XWhite;
            var black = XBlack;

            string space;
            double size2;
            var font2 = _RegularFont_Arial12;


            string txtPapersize = papersize.ToUpper();

            int h;
            int w;
            // Paper size selects the x and y offset added to every line endpoint and to the label
            // position; the larger the sheet, the larger the shift. For example "LEDGER" moves
            // everything 228 right and 150 down.
            switch (txtPapersize)
            {
                case "LETTER":
                    h = 792;
                    w = 612;
                    xoffset = 12;
                    yoffset = 11;
                    break;
                case "LEGAL":
                    int hleg = 1008;
                    int wleg = 612;
                    xoffset = 120;
                    yoffset = 76;
                    break;
                case "LEDGER":
                    int hARCHD = 1224;
                    int wARCHD = 792;
                    xoffset = 228;
                    yoffset = 150;
                    break;
                case "ARCH D":
                    int hARCHE = 2592;
                    int wARCHE = 1728;
                    xoffset = 912;
                    yoffset = 610;
                    break;
            }

            // Lines are drawn before the label, so the label box is painted over them.
            CreateDimensionLines(xoffset, yoffset, DimCanvas, _gfx, _tf);

            // Two leading spaces pad the text away from the left edge of its box; size2 is the
            // default box width.
            space = "  ";
            size2 = 50;
            font2 = _RegularFont_Arial12;

            // Measurement
            if (DimCanvas.DimUnits == DimUnitType.Metric)
            {
                // Metric labels use the smaller 11-point font, since metric strings such as "3.2m"
                // differ in length from feet-and-inch ones.
                font2 = _RegularFont_Arial11;
            }


            // Upper-cased so direction matching ignores case; an unknown direction draws the lines
            // but no label.
            switch (DimCanvas.Direction.ToUpper())
            {
                //dimensions placement based this assuming this layout
                /*
                 *   |    dimension top    |
                 *   |
                 *   | dimension      |  dimension 
                 *   | left           |  right
                 *   |
                 *   |  dimension bottom    |
                */

                case "TOP":
                    double topysub = 0;
                    // The trimmed text box content is only a fallback: Arch and Metric units
                    // replace it with the computed measurement.
                    string topText = DimCanvas.DimTextBox.Text.Trim();
                    if (DimCanvas.DimUnits == DimUnitType.Arch)
                    {
                        topText = dimensionText;
                        
                        // These checks run in order and the last match wins: 8+ characters give
                        // width 50 and a shift of 16, exactly 7 give 45 and 10, 6 or fewer give 40
                        // and 8. For example "10'-6\" " has 7 characters, so it gets width 45 and
                        // a shift of 10.
                        if (topText.Length >= 8)
                        {
                            size2 = 50;
                            topysub = 16;
                        }

                        if (topText.Length <= 7)
                        {
                            size2 = 45;
                            topysub = 10;
                        }

                        if (topText.Length <= 6)
                        {
                            size2 = 40;
                            topysub = 8;
                        }
                    }
                    else if (DimCanvas.DimUnits == DimUnitType.Metric)
                    {
                        topText = dimensionText2;
                    }

                    
                    // The box is centered near the line's midpoint, Pt1.X plus half the unscaled
                    // length, and pulled left by topysub. It sits 8 above DimLine.Y1 plus the page
                    // y offset; its height is the font size plus 1.
                    XRect empty_rect_top = new XRect(
                        DimCanvas.Pt1.X + (DimCanvas.ScaledXYDistance / 2) - topysub,
                        DimCanvas.DimLine.Y1 - 8 + yoffset,
                        size2,
                        DimCanvas.DimFontSize + 1);
                    _gfx.DrawRectangle(new XSolidBrush(white), empty_rect_top);
                    _tf.Alignment = XParagraphAlignment.Left;
                    _tf.DrawString(space + topText, font2, new XSolidBrush(black), empty_rect_top, XStringFormats.TopLeft);

                    break;
                case "BOTTOM":

                    double bottomysub = 0;

                    // Same text choice and width steps as TOP.
                    string bottomText = DimCanvas.DimTextBox.Text.Trim();
                    if (DimCanvas.DimUnits == DimUnitType.Arch)
                    {
                        bottomText = dimensionText;
                        
                        if (bottomText.Length >= 8)
                        {
                            size2 = 50;
                            bottomysub = 16;
                        }

                        if (bottomText.Length <= 7)
                        {
                            size2 = 45;
                            bottomysub = 10;
                        }

                        if (bottomText.Length <= 6)
                        {
                            size2 = 40;
                            bottomysub = 8;
                        }
                    }
                    else if (DimCanvas.DimUnits == DimUnitType.Metric)
                    {
                        bottomText = dimensionText2;
                    }

                    
                    // Placed with the same formula as TOP: near the midpoint, 8 above DimLine.Y1.
                    XRect dim_bottom_rect = new XRect(
                        DimCanvas.Pt1.X + (DimCanvas.ScaledXYDistance / 2) - bottomysub,
                        DimCanvas.DimLine.Y1 - 8 + yoffset,
                        size2,
                        DimCanvas.DimFontSize + 1);
                    _gfx.DrawRectangle(new XSolidBrush(white), dim_bottom_rect);
                    _tf.Alignment = XParagraphAlignment.Left;
                    _tf.DrawString(space + bottomText, font2, new XSolidBrush(black), dim_bottom_rect, XStringFormats.TopLeft);
                    break;
                case "LEFT":


                    double leftysub = 0;

                    // Side labels use smaller shifts that move the box right instead of left: 0
                    // for 8+ characters, 2.5 for 7, 5 for 6 or fewer.
                    string leftText = DimCanvas.DimTextBox.Text.Trim();
                    if (DimCanvas.DimUnits == DimUnitType.Arch)
                    {
                        leftText = dimensionText;

                        if (leftText.Length >= 8)
                        {
                            size2 = 50;
                            leftysub = 0;
                        }

                        if (leftText.Length <= 7)
                        {
                            size2 = 45;
                            leftysub = 2.5;
                        }

                        if (leftText.Length <= 6)
                        {
                            size2 = 40;
                            leftysub = 5;
                        }
                    }
                    else if (DimCanvas.DimUnits == DimUnitType.Metric)
                    {
                        leftText = dimensionText2;
                    }

                    // For vertical dimensions the page y offset is replaced with a fixed 5; the
                    // lines were already drawn with the paper-size offset.
                    yoffset = 5;
                    // The box starts 25 left of the dimension line; for example with DimLine.X1 =
                    // 100 on LETTER and 7-character text, x = 100 - 25 + 12 + 2.5 = 89.5.
                    // Vertically it sits half the unscaled length above Pt1.Y.
                    XRect empty_rect_left = new XRect(
                        DimCanvas.DimLine.X1 - 25 + xoffset + leftysub,
                        DimCanvas.Pt1.Y - (DimCanvas.ScaledXYDistance / 2) + yoffset,
                        size2,
                        DimCanvas.DimFontSize + 1);
                    _gfx.DrawRectangle(new XSolidBrush(white), empty_rect_left);
                    _tf.Alignment = XParagraphAlignment.Left;
                    _tf.DrawString(space + leftText, font2, new XSolidBrush(black), empty_rect_left, XStringFormats.TopLeft);
                    break;
                case "RIGHT":


                    double rightysub = 0;

                    // Same text choice and width steps as LEFT.
                    string rightText = DimCanvas.DimTextBox.Text.Trim();
                    if (DimCanvas.DimUnits == DimUnitType.Arch)
                    {
                        rightText = dimensionText;

                        if (rightText.Length >= 8)
                        {
                            size2 = 50;
                            rightysub = 0;
                        }

                        if (rightText.Length <= 7)
                        {
                            size2 = 45;
                            rightysub = 2.5;
                        }

                        if (rightText.Length <= 6)
                        {
                            size2 = 40;
                            rightysub = 5;
                        }
                    }
                    else if (DimCanvas.DimUnits == DimUnitType.Metric) rightText = dimensionText2;


                    yoffset = 5;
                    // Mirrors LEFT except the box sits half the unscaled length below Pt1.Y
                    // instead of above it.
                    XRect dim_rect_right = new XRect(
                        DimCanvas.DimLine.X1 - 25 + xoffset + rightysub,
                        DimCanvas.Pt1.Y + (DimCanvas.ScaledXYDistance / 2) + yoffset,
                        size2,
                        DimCanvas.DimFontSize + 1);
                    _gfx.DrawRectangle(new XSolidBrush(white), dim_rect_right);
                    _tf.Alignment = XParagraphAlignment.Left;
                    _tf.DrawString(space + rightText, font2, new XSolidBrush(black), dim_rect_right, XStringFormats.TopLeft);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Straight-line distance between the points multiplied by scalefactor; for example (0,0)
        /// to (3,4) with factor 2 gives 10.
        /// </summary>
        private static double GetDistance(System.Windows.Point Pt1, System.Windows.Point Pt2, double scalefactor)
        {
            double d = Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scalefactor;
            return d;

        }


        /// <summary>
        /// Treats the distance as inches and formats it as feet and inches with a trailing space.
        /// For example 126.4 rounds to 126, feet = truncate(10.5) = 10, inches = 6, giving "10'-6\"
        /// ".
        /// </summary>
        private static string GetArchMeasurementFromXYDistance(double XYDistance)
        {

            double d = System.Math.Round(XYDistance, 0);
            double feetValue = System.Math.Truncate(d / 12);
            // Because d is already a whole number, inchValue is always an integer from 0 to 11 for
            // non-negative input.
            double inchValue = System.Math.Round(d - (feetValue * 12), 0);
            double meterValue = System.Math.Round(feetValue * 12 * 0.0254, 1);

            return feetValue.ToString() + "'-" + inchValue.ToString() + "\" ";
        }
        


        /// <summary>
        /// Convenience path from two points: scaled distance, then metric text with three decimals.
        /// </summary>
        private static string GetMetricMeasurementFromPoints(System.Windows.Point Pt1, System.Windows.Point Pt2, double scalefactor)
        {
            double XYDistance = GetDistance(Pt1, Pt2, scalefactor);

            return GetMetricMeasurementFromXYDistance(XYDistance, 3);
        }
        


        /// <summary>
        /// Treats the distance as inches, rounds it to a whole inch, and converts it to meters at
        /// 0.0254 per inch. For example 126.4 becomes 126 inches, and 126 x 0.0254 = 3.2004, which
        /// rounds to 3.2 and gives "3.2m".
        /// </summary>
        private static string GetMetricMeasurementFromXYDistance(double XYDistance, int decimalplaces)
        {
            double d = System.Math.Round(XYDistance, 0);
            // Splitting into feet and inches and recombining gives back the rounded whole-inch
            // total, so the metric value is never more precise than one inch.
            double feetValue = System.Math.Truncate(d / 12);
            double inchValue = System.Math.Round(d - (feetValue * 12), 0);
            // double.ToString uses the current culture, so the decimal separator follows the
            // machine's locale.
            return System.Math.Round((feetValue * 12 + inchValue) * 0.0254, decimalplaces).ToString() + "m";

        }

        /// <summary>
        /// Measures text with GDI+ on a throwaway 1x1 bitmap. The font size is rounded to a whole
        /// point by Convert.ToInt32, which rounds halves to even, so 7.5 becomes 8 and 6.5 becomes
        /// 6.
        /// </summary>
        public static SizeF GetStringLengthInPixels(
        string text, string font, double fontSize)
        {
            SizeF textSize = new SizeF();
            using (Bitmap b = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(b))
            {
                textSize = g.MeasureString(text,
                new System.Drawing.Font(font, Convert.ToInt32(fontSize), System.Drawing.FontStyle.Regular, GraphicsUnit.Point));

                //if drawing string at font size 4, add extra width to compensate, as this had width errors on mixed size users lines
                if (fontSize == 4) textSize.Width += 4;
                // The padding checks compare the original double, so only sizes of exactly 4, 5 or
                // 6 get the extra 4, 3 or 2 units.
                if (fontSize == 5) textSize.Width += 3;
                if (fontSize == 6) textSize.Width += 2;
                
            }
            return textSize;
        }

        /// <summary>
        /// Returns the direction from start to end in degrees, from -180 to 180. The y difference
        /// is taken as start minus end, so an end point with a smaller Y counts as upward. For
        /// example (0,0) to (1,-1) gives 45.
        /// </summary>
        public static double Angle(System.Windows.Point start, System.Windows.Point end)
        {
            double angle = Math.Atan2(start.Y - end.Y, end.X - start.X) * (180 / Math.PI);
            return angle;
        }

        /// <summary>
        /// Redraws image into a new width x height bitmap using one of three quality presets. The
        /// caller owns and must dispose the returned bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height, int quality)
        {
            Rectangle destRect = new Rectangle(0, 0, width, height);
            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(width, height);

            // Out-of-range quality is clamped: 0 or below becomes 1, 4 or above becomes 3.
            if (quality < 1 || quality > 3)
            {
                if (quality < 1) quality = 1;
                if (quality > 3) quality = 3;
            }
            // Copies the source DPI so the resized image keeps the same resolution metadata.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(destImage))
            {

                switch (quality)
                {
                    case 1:
                        // Preset 1 favors speed: low interpolation and high-speed compositing and
                        // smoothing. SourceCopy writes source pixels directly instead of blending
                        // them with the blank canvas.
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

                        using (ImageAttributes wrapMode = new ImageAttributes())
                        {
                            // TileFlipXY mirrors the image beyond its edges during interpolation,
                            // so border pixels are not blended with empty space into a faint
                            // frame.
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                    case 2:
                        // Preset 2 uses high-quality bicubic interpolation and high-quality
                        // compositing, smoothing and pixel offset.
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (ImageAttributes wrapMode = new ImageAttributes())
                        {
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                    case 3:
                        // Preset 3 matches preset 2 except that smoothing is AntiAlias.
                        graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        using (ImageAttributes wrapMode = new ImageAttributes())
                        {
                            wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                            graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                        }
                        break;
                }
            }

            return destImage;
        }

        /// <summary>
        /// Stacks all bitmaps at the origin in list order, so later ones paint over earlier ones.
        /// The canvas is as wide as the widest and as tall as the tallest source. An empty list
        /// makes Max throw InvalidOperationException.
        /// </summary>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources)
        {
            List<int> heights = new List<int>();
            List<int> widths = new List<int>();

            foreach (System.Drawing.Bitmap bitmap in sources)
            {
                heights.Add(bitmap.Height);
                widths.Add(bitmap.Width);
            }

            // Width and height maxima are taken separately; for example sources of 100x20 and
            // 40x80 give a 100x80 result.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(widths.Max(), heights.Max());

            using (Graphics g = Graphics.FromImage(result))
            {
                foreach (System.Drawing.Bitmap bitmap in sources) g.DrawImage(bitmap, System.Drawing.Point.Empty);
            }

            return result;
        }

        /// <summary>
        /// Like the other overload, but each bitmap is drawn at the point with the same index, so
        /// points needs at least as many entries as sources. The canvas is still sized from the
        /// largest width and height alone, and anything drawn past that area is cut off.
        /// </summary>
        public static System.Drawing.Bitmap Combine(List<System.Drawing.Bitmap> sources, List<System.Drawing.Point> points)
        {
            List<int> heights = new List<int>();
            List<int> widths = new List<int>();

            foreach (System.Drawing.Bitmap bitmap in sources)
            {
                heights.Add(bitmap.Height);
                widths.Add(bitmap.Width);
            }

            System.Drawing.Bitmap result = new System.Drawing.Bitmap(widths.Max(), heights.Max());

            using (Graphics g = Graphics.FromImage(result))
            {
                int i = 0;
                foreach (System.Drawing.Bitmap bitmap in sources)
                {
                    // The index i advances with the foreach so each bitmap is paired with its own
                    // position.
                    g.DrawImage(bitmap, points[i]);
                    i++;
                }
            }

            return result;
        }
    }

}
