/*
 * Draws footing dimension annotations for the output tab and adds them to OT_DesignPanel.
 * DimensionFootings sorts _FootingPointsList by X for horizontal runs or by descending Y for
 * vertical runs. For each neighbouring pair it encodes a "DIM|x1|y1|x2|y2|offset" tag, which
 * DrawDimLine parses back into two points and an offset to build a Canvas of lines and a label. A
 * horizontal run of three or more points also gets one overall dimension from the first point to
 * the last. Each returned canvas gets a rectangle sized from its lines, whose tooltip shows width,
 * height, measurement and endpoints, before the canvas goes onto the panel. Both methods read the
 * shared fields _FontSize, _DrawArrows, _imperialDigits and _metricDigits, and DrawDimLine may
 * switch DimUnits to meters.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutputTab.xaml
    /// </summary>
   public partial class OutputTab : TabItem
    {
        /// <summary>
        /// DIMENSION FUNCTIONS
        /// </summary>
        #region DIMENSION FUNCTIONS
        private void DimensionFootings(string direction)
        {
            // Sets _MOT_Shown first, so it is set for any direction string, including one that
            // matches neither case and draws nothing.
            _MOT_Shown = true;
            Point Pt1;
            Point Pt2;
            // Only the exact, case-sensitive strings "Horizontal" and "Vertical" draw anything;
            // any other value falls to the empty default.
            switch (direction)
            {
                case "Horizontal":
                    Canvas HorDimension = new Canvas();
                    // Travels inside each tag, and DrawDimLine uses it as the main line's top
                    // margin, so a larger value puts the dimension line lower; the overall
                    // dimension uses 1.5 times it (45) to sit below the pair dimensions.
                    double offset = 30;
               
                    // Sorting by X makes list neighbours adjacent left to right, so each pair
                    // dimension spans one gap and DrawDimLine always sees Pt1.X <= Pt2.X.
                    IOrderedEnumerable<FootingPoint> orderedHorFootingPoints = _FootingPointsList.OrderBy(vt => vt.Point.X);
                    List<Point> orderedHorFootingPointsList = new List<Point>();
                    foreach(FootingPoint orderedPoint in orderedHorFootingPoints)
                    {
                        orderedHorFootingPointsList.Add(orderedPoint.Point);
                    }
                    bool sortDuplicatePoints = true;
                    bool hasOnePoint = false;
                    if (sortDuplicatePoints)
                    {
                        // Keys each distinct X to the point with the smallest Y among those
                        // sharing it, e.g. (40,90) followed by (40,60) leaves (40,60); every point
                        // also goes into removePoints so the list can be rebuilt from the
                        // dictionary values alone.
                        Dictionary<double, Point> pointsDict = new Dictionary<double, Point>();
                        List<Point> removePoints = new List<Point>();
                        foreach (Point pt in orderedHorFootingPointsList)
                        {
                            if (!pointsDict.ContainsKey(pt.X))
                            {
                                pointsDict.Add(pt.X, pt);
                                removePoints.Add(pt);
                            }
                            else
                            {
                                removePoints.Add(pt);
                                Point storedDictPt = pointsDict[pt.X];
                                if (storedDictPt.Y > pt.Y) pointsDict[pt.X] = pt;
                            }
                        }
                        if (hasOnePoint)
                        {
                            foreach (Point pt in removePoints)
                            {
                                orderedHorFootingPointsList.Remove(pt);
                            }
                            foreach (KeyValuePair<double, Point> item in pointsDict)
                            {
                                orderedHorFootingPointsList.Add(item.Value);
                            }
                            // Re-sorts by X because dictionary enumeration order is not guaranteed
                            // to follow key order.
                            IOrderedEnumerable<Point> removedOrderedHorizontalDuplicatePoints = orderedHorFootingPointsList.OrderBy(vt => vt.X);
                            orderedHorFootingPointsList = removedOrderedHorizontalDuplicatePoints.ToList();
                        }
                    }
                    // Y values are expected within 0..10000, the two seeds; with no points both
                    // seeds remain. horfootingMaxY becomes MaxY in DrawDimLine, which drops every
                    // pair dimension to the lowest footing so they line up in one row.
                    double horfootingMinY = 10000;
                    double horfootingMaxY = 0;
                    foreach (Point pt in orderedHorFootingPointsList)
                    {
                        if (pt.Y <= horfootingMinY) horfootingMinY = pt.Y;
                        if (pt.Y >= horfootingMaxY) horfootingMaxY = pt.Y;
                    }
                    // Fewer than two points produce no horizontal dimension at all.
                    if (orderedHorFootingPointsList.Count > 1)
                    {
                        for (int i = 0; i < orderedHorFootingPointsList.Count - 1; i++)
                        {
                            Point point = orderedHorFootingPointsList[i];
                            Point nextPoint = orderedHorFootingPointsList[i + 1];
                            string addTAG = "DIM" + "|" + point.X + "|" + point.Y + "|" + nextPoint.X + "|" + nextPoint.Y + "|" + offset;
                            // MinX and MaxX are passed as 0 because the horizontal path in
                            // DrawDimLine reads only MaxY and the tag; the Canvas created before
                            // the loop is replaced on every pass.
                            HorDimension = DrawDimLine(0, 0, horfootingMinY, horfootingMaxY, "Horizontal", addTAG);
                            // DrawDimLine creates the HitBox line with hit testing off; enabling
                            // it here makes the 5-pixel transparent line the mouse target for each
                            // pair dimension, while the overall dimension keeps it off.
                            foreach (UIElement ele in HorDimension.Children)
                            {
                                if (ele is Line)
                                {
                                    if ((ele as Line).Name == "HitBox")
                                    {
                                        Line hitLine = ele as Line;
                                        hitLine.IsHitTestVisible = true;
                                    }
                                }
                            }
                            // Width counts only lines with Y1 == Y2, which are the main line and
                            // hit box, so it equals mainLength; height is the largest vertical
                            // span of any line, i.e. the longest extension line after DrawDimLine
                            // stretched it by vertMove.
                            double width = 0;
                            double height = 0;
                            foreach (var ch in HorDimension.Children)
                            {
                                if (ch is Line)
                                {
                                    Line l = ch as Line;
                                    double calcWidth = 0;
                                    if (l.Y1 == l.Y2 && l.X1 >= l.X2) calcWidth = l.X1 - l.X2;
                                    else if (l.Y1 == l.Y2 && l.X1 < l.X2) calcWidth = l.X2 - l.X1;
                                    if (calcWidth > width) width = calcWidth;
                                    double calcHeight = 0;
                                    if (l.Y1 >= l.Y2) calcHeight = l.Y1 - l.Y2;
                                    else calcHeight = l.Y2 - l.Y1;
                                    if (calcHeight > height) height = calcHeight;

                                }
                            }

                            // The transparent rectangle only carries the tooltip; its top margin
                            // of -height + 14 + offset is measured from the canvas origin, e.g.
                            // height 56 with offset 30 gives a top of -12.
                            Rectangle rect = new Rectangle();
                            rect.Width = width;
                            rect.Height = height;
                            rect.Fill = System.Windows.Media.Brushes.Transparent;
                            rect.Opacity = 0.3;
                            rect.Margin = new Thickness(0, -height + 14 + offset, 0, 0);
                            // The Measurement entry converts rect.Width, which equals the main
                            // line length, so it reports the horizontal gap between the two
                            // footings.
                            rect.ToolTip = string.Format("Width: {0}, Height: {1}" + "\n" + "Measurement: {2}" + "\n" + "Pt1: {3}, {4}" + "\n" + "Pt2: {5}, {6}", rect.Width, rect.Height, GetArchMeasurementFromDistance(rect.Width, _imperialDigits), point.X, point.Y, nextPoint.X, nextPoint.Y);
                            HorDimension.Children.Add(rect);

                            // One canvas is added per neighbouring pair, so n sorted points give n
                            // - 1 pair dimensions.
                            OT_DesignPanel.Children.Add(HorDimension);

                        }

                        // With exactly two points, a first-to-last dimension would repeat the
                        // single pair dimension, so the overall one starts at three points.
                        if (orderedHorFootingPointsList.Count > 2)
                        {
                            Pt1 = orderedHorFootingPointsList.First();
                            Pt2 = orderedHorFootingPointsList.Last();
                            // Spans the first to the last sorted point with offset * 1.5, placing
                            // its main line below the pair dimensions.
                            string overallDIM = "DIM" + "|" + Pt1.X + "|" + Pt1.Y + "|" + Pt2.X + "|" + Pt2.Y + "|" + offset * 1.5;
                            HorDimension = DrawDimLine(0, 0, horfootingMinY, horfootingMaxY, "Horizontal", overallDIM);
                            double width = 0;
                            double height = 0;
                            foreach (var ext in HorDimension.Children)
                            {
                                if (ext is Line)
                                {
                                    Line l = ext as Line;
                                    double calcWidth = 0;
                                    // Unlike the pair loop, width here takes the largest X span of
                                    // every line, not only the horizontal ones.
                                    if (l.X1 >= l.X2) calcWidth = l.X1 - l.X2;
                                    else calcWidth = l.X2 - l.X1;
                                    if (calcWidth > width) width = calcWidth;
                                    double calcHeight = 0;
                                    if (l.Y1 >= l.Y2) calcHeight = l.Y1 - l.Y2;
                                    else calcHeight = l.Y2 - l.Y1;
                                    if (calcHeight > height) height = calcHeight;

                                }
                            }

                            Rectangle rect = new Rectangle();
                            rect.Width = width;
                            // The height and top margin come from _FontSize instead of the
                            // measured lines, e.g. _FontSize 10 gives a 10-high rectangle 42.3
                            // below the canvas origin.
                            rect.Height = _FontSize;
                            rect.Fill = System.Windows.Media.Brushes.Transparent;
                            rect.Opacity = 0.3;
                            rect.Margin = new Thickness(0, _FontSize * 4.23, 0, 0);
                            rect.ToolTip = string.Format("Width: {0}, Height: {1}" + "\n" + "Measurement: {2}" + "\n" + "Pt1: {3}, {4}" + "\n" + "Pt2: {5}, {6}", rect.Width, rect.Height, GetArchMeasurementFromDistance(rect.Width, _imperialDigits), Pt1.X, Pt1.Y, Pt2.X, Pt2.Y);
                            HorDimension.Children.Add(rect);

                            OT_DesignPanel.Children.Add(HorDimension);
                        }
                    }
                    break;

                case "Vertical":

                    // Vertical dimensions skip the duplicate handling and the overall dimension;
                    // every neighbouring pair is drawn, even two points at the same Y.
                    Canvas VertDimension = new Canvas();
                    double vertOffset = 30;
                    List<Point> vertFootingPoints = new List<Point>();
                    foreach (FootingPoint point in _FootingPointsList) { vertFootingPoints.Add(point.Point); }
                    // Descending Y lists points from bottom to top on screen, since WPF Y grows
                    // downward, so each pair's Pt1 is the lower point.
                    IOrderedEnumerable<Point> orderedVertFootingPoints = vertFootingPoints.OrderByDescending(vt => vt.Y);
                    vertFootingPoints = orderedVertFootingPoints.ToList();
                    // vertfootingMaxX, the rightmost footing X, is where DrawDimLine places every
                    // vertical dimension canvas, so they stack in one column; the seeds 10000 and
                    // 0 bound the expected X range.
                    double vertfootingMinX = 10000;
                    double vertfootingMaxX = 0;
                    foreach (Point pt in vertFootingPoints)
                    {
                        if (pt.X <= vertfootingMinX) vertfootingMinX = pt.X;
                        if (pt.X >= vertfootingMaxX) vertfootingMaxX = pt.X;
                    }
                    if (vertFootingPoints.Count > 1)
                    {
                        for (int i = 0; i < vertFootingPoints.Count - 1; i++)
                        {
                            Point point = vertFootingPoints[i];
                            Point nextPoint = vertFootingPoints[i + 1];
                            string addTAG = "DIM" + "|" + point.X + "|" + point.Y + "|" + nextPoint.X + "|" + nextPoint.Y + "|" + vertOffset;
                            // MinY and MaxY are passed as 0 because the vertical path in
                            // DrawDimLine reads only MaxX, the parsed points and the tag.
                            VertDimension = DrawDimLine(vertfootingMinX, vertfootingMaxX, 0, 0, "Vertical", addTAG);
                            foreach (UIElement ele in VertDimension.Children)
                            {
                                if (ele is Line)
                                {
                                    if ((ele as Line).Name == "HitBox")
                                    {
                                        Line hitLine = ele as Line;
                                        hitLine.IsHitTestVisible = true;
                                    }
                                }
                            }
                            // Width and height are the largest X and Y spans among the lines
                            // DrawVerticalDimensionLine returned; the tooltip's Measurement
                            // converts the width.
                            double width = 0;
                            double height = 0;
                            foreach (var ch in VertDimension.Children)
                            {
                                if (ch is Line)
                                {
                                    Line l = ch as Line;
                                    double calcWidth = 0;
                                    if (l.X1 >= l.X2) calcWidth = l.X1 - l.X2;
                                    else calcWidth = l.X2 - l.X1;
                                    if (calcWidth > width) width = calcWidth;
                                    double calcHeight = 0;
                                    if (l.Y1 >= l.Y2) calcHeight = l.Y1 - l.Y2;
                                    else calcHeight = l.Y2 - l.Y1;
                                    if (calcHeight > height) height = calcHeight;
                                }
                            }
                            Rectangle rect = new Rectangle();
                            rect.Width = width;
                            rect.Height = height;
                            // Unlike the horizontal rectangles, this one has a blue fill at 30%
                            // opacity, so it shows over the vertical dimension.
                            rect.Fill = System.Windows.Media.Brushes.Blue;
                            rect.Opacity = 0.3;
                            // Uses the same top margin formula as the horizontal pairs, -height +
                            // 14 + vertOffset.
                            rect.Margin = new Thickness(0, -height + 14 + vertOffset, 0, 0);
                            rect.ToolTip = string.Format("Width: {0}, Height: {1}" + "\n" + "Measurement: {2}" + "\n" + "Pt1: {3}, {4}" + "\n" + "Pt2: {5}, {6}", rect.Width, rect.Height, GetArchMeasurementFromDistance(rect.Width, _imperialDigits), point.X, point.Y, nextPoint.X, nextPoint.Y);
                            VertDimension.Children.Add(rect);

                            OT_DesignPanel.Children.Add(VertDimension);

                        }
                    }
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// DrawDimLine takes in a dimension tag string ("DIM|x1|y1|x2|y2|offset")
        /// and returns a Canvas element containing all of the necessary graphics for
        /// dimensioning between the two tagged points. The returned dimension object
        /// must be added to the Children collection of a Canvas element.
        /// </summary>
        private Canvas DrawDimLine(double MinX, double MaxX, double MinY, double MaxY, string direction, string tag)
        {
            // Field 0 is the literal DIM, fields 1 to 4 are x1, y1, x2, y2 and field 5 is the
            // offset; a tag with fewer than six fields throws IndexOutOfRangeException, and a
            // non-numeric field throws FormatException.
            string[] ParseString = tag.ToString().Split('|');
            Point Pt1 = new Point(Convert.ToDouble(ParseString[1]), Convert.ToDouble(ParseString[2]));
            Point Pt2 = new Point(Convert.ToDouble(ParseString[3]), Convert.ToDouble(ParseString[4]));
            double offset = Convert.ToDouble(ParseString[5]);


            // The default case returns this canvas unchanged, so an unknown direction gives an
            // empty canvas.
            Canvas DimCanvas = new Canvas();
            #region POINT ORDER
            // At most one flag is set, and only on the horizontal path; when arrows are off, the
            // flags choose the slant of the pintail ticks.
            bool POINT_ORDER_LEFT_TO_RIGHT = false;
            bool POINT_ORDER_TOP_TO_BOTTOM = false;
            bool POINT_ORDER_DIAGONAL = false;
            #endregion
            switch (direction)
            {
                case "Horizontal":
                    // Left to right means same Y with Pt1 left of Pt2; top to bottom means same X
                    // with Pt1 below Pt2 on screen; diagonal means both coordinates differ. Same Y
                    // with Pt1 on the right, or same X with Pt1 not below, sets no flag.
                    if (Pt1.X < Pt2.X && Pt1.Y == Pt2.Y) POINT_ORDER_LEFT_TO_RIGHT = true;
                    else if (Pt1.X == Pt2.X && Pt1.Y > Pt2.Y) POINT_ORDER_TOP_TO_BOTTOM = true;
                    else if (Pt1.X != Pt2.X && Pt1.Y != Pt2.Y) POINT_ORDER_DIAGONAL = true;
                    break;

                case "Vertical":
                    int _lineThickness = 4;
                    // The vertical path hands drawing to DrawVerticalDimensionLine and only
                    // positions the result, with the left edge at MaxX.
                    DimCanvas = DrawVerticalDimensionLine(MaxX, tag);
                    double offsetX = MaxX - (_lineThickness / 2);
                    double remainingOffsetX = 0;
                    if (Pt1.X > Pt2.X)
                    {
                        if (Pt1.X < MaxX) remainingOffsetX = Pt1.X - MaxX;
                        else remainingOffsetX = MaxX - Pt1.X;
                    }
                    else if (Pt1.X < Pt2.X)
                    {
                        if (Pt2.X > MaxX) remainingOffsetX = Pt2.X - MaxX;
                        else remainingOffsetX = MaxX - Pt2.X;
                    }
                    // The top is Pt1.Y minus half the 4-pixel thickness (integer 4 / 2 = 2), e.g.
                    // Pt1.Y 200 places the canvas top at 198.
                    DimCanvas.Margin = new Thickness(MaxX, Pt1.Y - (_lineThickness / 2), 0, 0);
                    // Stores the tag on the canvas as the horizontal path does, so both kinds of
                    // dimension carry their source points.
                    DimCanvas.Tag = tag;
                    return DimCanvas;
                default:
                    return DimCanvas;
            }

            #region LINE/END LINE PROPERTIES
            // endLineOne, at Pt1's end, is drawn blue and endLineTwo, at Pt2's end, red; the main
            // line is orange.
            Brush redBrush = System.Windows.Media.Brushes.Blue;
            Brush lightBlueBrush = System.Windows.Media.Brushes.Red;
            Brush orangeBrush = System.Windows.Media.Brushes.Orange;
            double endLineStroke = .5;
            double mainLineStroke = .5;
            double pintailWidth = 2;
            double pintailHeight = 2.5;
            double pintailStroke = 1;
            Line endLineOne = new Line();
            Line endLineTwo = new Line();
            Line endLineThree = new Line();
            Line endLineFour = new Line();
            Line endLineFive = new Line();
            Line endLineSix = new Line();
            Line pintailOne = new Line();
            Line pintailTwo = new Line();
            TextBlock textblock = new TextBlock();
            #endregion

            #region TEST VARIABLES
            // Projects Pt2 onto Pt1's row so the length and labels measure only the X gap, e.g.
            // Pt1 (10,50) and Pt2 (70,80) are measured against (70,50).
            Point rightLineX = new Point(Pt2.X, Pt1.Y);
            double mainLength = GetDistance(Pt1, rightLineX, 1);
            double dimHeight = 0;
            // endLineHeight is how far each extension line runs past the main line;
            // offsetLineHeight and offsetLineLength size the arrowheads (5 along, 2 across), and
            // offsetLineLength is also the main line's Y inside the canvas.
            double endLineHeight = 6;
            int offsetLineHeight = 5;
            int offsetLineLength = 2;
            double arrowThickness = .5;


            string archDimString = GetArchMeasurementFromPoints(Pt1, rightLineX, _imperialDigits);
            string metricDimString = GetMetricMeasurementFromPoints(Pt1, rightLineX, _metricDigits);
            double textMargin = 9;
            System.Drawing.SizeF SizeOfText = new System.Drawing.SizeF();
            // DimUnits is a field and nothing here sets it back to Inches; the text is measured at
            // _FontSize using the same string that will be displayed, so it can be centred.
            if (_MainWindow.MetricUnits) DimUnits = DimUnitType.Meters;
            if (DimUnits == DimUnitType.Inches) SizeOfText = GetStringLengthInPixels(archDimString, PlayDesignerUserExt.DefaultOutputFont, _FontSize);
            else if (DimUnits == DimUnitType.Meters) SizeOfText = GetStringLengthInPixels(metricDimString, PlayDesignerUserExt.DefaultOutputFont, _FontSize);

            // Every main, end and arrow line uses this round cap; only the pintails use square
            // caps.
            PenLineCap flatCap = PenLineCap.Round;
            #endregion
            #region MAIN LINE
            // The main line runs from 0 to mainLength at Y = offsetLineLength (2) and is pushed
            // down by the offset margin, so with offset 30 it sits at Y 32 in the canvas.
            Line mainLine = new Line()
            {
                Stroke = orangeBrush,
                StrokeThickness = mainLineStroke,
                StrokeStartLineCap = flatCap,
                StrokeEndLineCap = flatCap,
                X1 = 0,
                Y1 = offsetLineLength,
                X2 = mainLength,
                Y2 = offsetLineLength,
                IsHitTestVisible = false,
                Margin = new Thickness(0, offset, 0, 0),
                Tag = tag,
            };
            // Has the main line's geometry but is transparent and 5 thick, giving a wider mouse
            // target; it starts with hit testing off and an empty Tag, and DimensionFootings finds
            // it by its HitBox name.
            Line hitBoxLine = new Line()
            {
                Name = "HitBox",
                Stroke = Brushes.Transparent,
                StrokeThickness = 5,
                StrokeStartLineCap = flatCap,
                StrokeEndLineCap = flatCap,
                X1 = 0,
                Y1 = offsetLineLength,
                X2 = mainLength,
                Y2 = offsetLineLength,
                IsHitTestVisible = false,
                Margin = new Thickness(0, offset, 0, 0),
                Tag = string.Empty,
            };
            #endregion
            #region DIMENSION LINES
            // endLineOne starts at the main line's Y without the offset margin, so it runs from Y
            // 2 down to 2 + offset + 6, crossing the main line at 2 + offset and extending 6 past
            // it.
            endLineOne.Stroke = redBrush;
            endLineOne.StrokeThickness = endLineStroke;
            endLineOne.StrokeStartLineCap = flatCap;
            endLineOne.StrokeEndLineCap = flatCap;
            endLineOne.IsHitTestVisible = false;
            endLineOne.Tag = tag;
            endLineOne.X1 = mainLine.X1;
            endLineOne.Y1 = mainLine.Y1;
            endLineOne.X2 = mainLine.X1;
            endLineOne.Y2 = mainLine.Y1 + offset + endLineHeight;

            endLineTwo.Stroke = lightBlueBrush;
            endLineTwo.StrokeThickness = endLineStroke;
            endLineTwo.StrokeStartLineCap = flatCap;
            endLineTwo.StrokeEndLineCap = flatCap;
            endLineTwo.IsHitTestVisible = false;
            endLineTwo.Tag = tag;
            endLineTwo.X1 = mainLine.X2;
            endLineTwo.Y1 = mainLine.Y2;
            endLineTwo.X2 = mainLine.X2;
            endLineTwo.Y2 = mainLine.Y2 + offset + endLineHeight;
            // When the Y values differ, the end line at the higher point (smaller Y) is lengthened
            // by the difference and shifted up by it through a negative top margin, so its bottom
            // stays level with the other. E.g. Pt1.Y 100, Pt2.Y 60 and offset 30 give endLineTwo
            // Y2 78 and top margin -40, so it runs from -38 to 38 while endLineOne runs from 2 to
            // 38.
            if (Pt1.Y > Pt2.Y)
            {
                endLineTwo.Y2 = mainLine.Y2 + offset + (-1 * (Pt2.Y - Pt1.Y)) + endLineHeight;
                endLineTwo.Margin = new Thickness(0, Pt2.Y - Pt1.Y, 0, 0);
            }
            else if (Pt1.Y < Pt2.Y)
            {
                endLineOne.Y2 = mainLine.Y2 + offset + (-1 * (Pt1.Y - Pt2.Y)) + endLineHeight;
                endLineOne.Margin = new Thickness(0, Pt1.Y - Pt2.Y, 0, 0);
            }
            #endregion
            #region ARROW LINES
            // Arrow mode draws two short dark gray strokes at each end, 5 along and 2 either side,
            // forming open arrowheads whose tips point outward; they share the main line's offset
            // margin so they sit on it.
            if (_DrawArrows)
            {
                endLineThree.Stroke = System.Windows.Media.Brushes.DarkGray;
                endLineThree.StrokeThickness = arrowThickness;
                endLineThree.StrokeStartLineCap = flatCap;
                endLineThree.StrokeEndLineCap = flatCap;
                endLineThree.X1 = mainLine.X1;
                endLineThree.Y1 = mainLine.Y1;
                endLineThree.X2 = mainLine.X1 + offsetLineHeight;
                endLineThree.Y2 = mainLine.Y1 - offsetLineLength;
                endLineThree.Margin = new Thickness(0, offset, 0, 0);
                endLineThree.IsHitTestVisible = false;
                endLineThree.Tag = tag;

                endLineFour.Stroke = System.Windows.Media.Brushes.DarkGray;
                endLineFour.StrokeThickness = arrowThickness;
                endLineFour.StrokeStartLineCap = flatCap;
                endLineFour.StrokeEndLineCap = flatCap;
                endLineFour.X1 = mainLine.X1;
                endLineFour.Y1 = mainLine.Y1;
                endLineFour.X2 = mainLine.X1 + offsetLineHeight;
                endLineFour.Y2 = mainLine.Y1 + offsetLineLength;
                endLineFour.Margin = new Thickness(0, offset, 0, 0);
                endLineFour.IsHitTestVisible = false;
                endLineFour.Tag = tag;

                endLineFive.Stroke = System.Windows.Media.Brushes.DarkGray;
                endLineFive.StrokeThickness = arrowThickness;
                endLineFive.StrokeStartLineCap = flatCap;
                endLineFive.StrokeEndLineCap = flatCap;
                endLineFive.X1 = mainLine.X2;
                endLineFive.Y1 = mainLine.Y2;
                endLineFive.X2 = mainLine.X2 - offsetLineHeight;
                endLineFive.Y2 = mainLine.Y2 - offsetLineLength;
                endLineFive.Margin = new Thickness(0, offset, 0, 0);
                endLineFive.IsHitTestVisible = false;
                endLineFive.Tag = tag;

                endLineSix.Stroke = System.Windows.Media.Brushes.DarkGray;
                endLineSix.StrokeThickness = arrowThickness;
                endLineSix.StrokeStartLineCap = flatCap;
                endLineSix.StrokeEndLineCap = flatCap;
                endLineSix.X1 = mainLine.X2;
                endLineSix.Y1 = mainLine.Y2;
                endLineSix.X2 = mainLine.X2 - offsetLineHeight;
                endLineSix.Y2 = mainLine.Y2 + offsetLineLength;
                endLineSix.Margin = new Thickness(0, offset, 0, 0);
                endLineSix.IsHitTestVisible = false;
                endLineSix.Tag = tag;
            }
            else
            {

                // Without arrows, each end gets a grey slash centred on the line end:
                // left-to-right and diagonal pairs get a 4-wide, 5-tall "/", and top-to-bottom
                // pairs get a 5-wide, 4-tall "\". With no flag set, both pintails stay default
                // Lines without a stroke.
                if (POINT_ORDER_LEFT_TO_RIGHT && !POINT_ORDER_TOP_TO_BOTTOM && !POINT_ORDER_DIAGONAL)
                {
                    pintailOne = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X1 + pintailWidth,
                        Y1 = mainLine.Y1 - pintailHeight,
                        X2 = mainLine.X1 - pintailWidth,
                        Y2 = mainLine.Y1 + pintailHeight,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };
                    pintailTwo = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X2 + pintailWidth,
                        Y1 = mainLine.Y2 - pintailHeight,
                        X2 = mainLine.X2 - pintailWidth,
                        Y2 = mainLine.Y2 + pintailHeight,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };
                }
                else if (!POINT_ORDER_LEFT_TO_RIGHT && POINT_ORDER_TOP_TO_BOTTOM && !POINT_ORDER_DIAGONAL)
                {
                    pintailOne = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X1 - pintailHeight,
                        Y1 = mainLine.Y1 - pintailWidth,
                        X2 = mainLine.X1 + pintailHeight,
                        Y2 = mainLine.Y1 + pintailWidth,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };

                    pintailTwo = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X2 - pintailHeight,
                        Y1 = mainLine.Y2 - pintailWidth,
                        X2 = mainLine.X2 + pintailHeight,
                        Y2 = mainLine.Y2 + pintailWidth,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };
                }
                else if (!POINT_ORDER_LEFT_TO_RIGHT && !POINT_ORDER_TOP_TO_BOTTOM && POINT_ORDER_DIAGONAL)
                {
                    pintailOne = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X1 + pintailWidth,
                        Y1 = mainLine.Y1 - pintailHeight,
                        X2 = mainLine.X1 - pintailWidth,
                        Y2 = mainLine.Y1 + pintailHeight,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };
                    pintailTwo = new Line()
                    {
                        Stroke = ColorHelper.GetBrushFromHexString("#FF909090"),
                        StrokeThickness = pintailStroke,
                        StrokeStartLineCap = PenLineCap.Square,
                        StrokeEndLineCap = PenLineCap.Square,
                        X1 = mainLine.X2 + pintailWidth,
                        Y1 = mainLine.Y2 - pintailHeight,
                        X2 = mainLine.X2 - pintailWidth,
                        Y2 = mainLine.Y2 + pintailHeight,
                        Margin = new Thickness(0, offset, 0, 0),
                        IsHitTestVisible = false,
                        Tag = tag,
                    };
                }
            }
            #endregion
            #region TEXT BOX
            TextBox tb = new TextBox();
            tb.IsHitTestVisible = false;
            // textMargin lifts the label so it straddles the main line, e.g. _FontSize 10 gives 10
            // - 10/1.55 ≈ 3.55, and with offset 30 the top is 26.45; XTextMargin centres the
            // measured width, e.g. mainLength 100 and text 30 give 35.
            textMargin = _FontSize - (_FontSize / 1.55);
            double XTextMargin = (mainLength / 2) - (SizeOfText.Width / 2);
            double YTextMargin = offset - textMargin;
            tb.Margin = new Thickness(XTextMargin, YTextMargin, 0, 0);
            if (DimUnits == DimUnitType.Inches) tb.Text = archDimString;
            else if (DimUnits == DimUnitType.Meters) tb.Text = metricDimString;
            tb.FontSize = 6;
            // The label is added after the main line, so its white background is painted over the
            // line and blanks it behind the text.
            tb.Background = System.Windows.Media.Brushes.White;
            tb.BorderThickness = new Thickness(0);
            tb.BorderBrush = System.Windows.Media.Brushes.Transparent;
            tb.Padding = new Thickness(0,0.5,0,0.5);
            tb.IsHitTestVisible = false;
            tb.Height = _FontSize;

            tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            // Appending a DimText field gives the label a tag that differs from the tags on the
            // lines.
            tb.Tag = tag + "| DimText";
            #endregion
            // Child order sets drawing order: the hit box is at the bottom, then the end lines,
            // the arrows or pintails, the main line, and the label on top.
            DimCanvas.Children.Add(hitBoxLine);
            DimCanvas.Children.Add(endLineOne);
            DimCanvas.Children.Add(endLineTwo);
            if (_DrawArrows)
            {
                DimCanvas.Children.Add(endLineThree);
                DimCanvas.Children.Add(endLineFour);
                DimCanvas.Children.Add(endLineFive);
                DimCanvas.Children.Add(endLineSix);
            }
            else
            {
                DimCanvas.Children.Add(pintailOne);
                DimCanvas.Children.Add(pintailTwo);
            }
            DimCanvas.Children.Add(mainLine);
            // Dimensions shorter than 24 get no label. If twice the text width fits within the
            // line, the centred margin is kept; otherwise dividing by 3.4 shifts the label right,
            // e.g. mainLength 40 and text 30 give 20 - 8.82 = 11.18 instead of 5.
            if (mainLength >= 24)
            {
                if (SizeOfText.Width * 2 < Math.Ceiling(mainLength)) DimCanvas.Children.Add(tb);
                else
                {
                    double thinXTextMargin = (mainLength / 2) - (SizeOfText.Width / 3.4);
                    double thinYTextMargin = offset - textMargin;
                    tb.Margin = new Thickness(thinXTextMargin, thinYTextMargin, 0, 0);
                    DimCanvas.Children.Add(tb);
                }
            }

            double adjMaxY = MaxY - (offsetLineLength / 2);
            double vertMove = 0;
            // Moves the canvas down to MaxY, the lowest footing, and stretches both extension
            // lines upward by the same amount, so the main line sits below all footings while the
            // line tops still reach the points. E.g. Pt1.Y 100, Pt2.Y 60 and MaxY 120 give
            // vertMove 20, a canvas top of 120, endLineOne from 102 to 158 and the main line at
            // 152 in panel space.
            if (Pt1.Y > Pt2.Y)
            {
                if (Pt1.Y > MaxY) vertMove = Pt1.Y - MaxY;
                else vertMove = MaxY - Pt1.Y;
                DimCanvas.Margin = new Thickness(Pt1.X, Pt1.Y + vertMove, 0, 0);
                endLineOne.Y2 = endLineOne.Y2 + vertMove;
                endLineOne.Margin = new Thickness(endLineOne.Margin.Left, endLineOne.Margin.Top - vertMove, 0, 0);
                endLineTwo.Y2 = endLineTwo.Y2 + vertMove;
                endLineTwo.Margin = new Thickness(endLineTwo.Margin.Left, endLineTwo.Margin.Top - vertMove, 0, 0);
            }
            else if (Pt1.Y < Pt2.Y)
            {
                // Same as the branch above, except that Pt2, the lower point here, sets vertMove;
                // the canvas top again lands on MaxY when Pt2.Y <= MaxY.
                if (Pt2.Y > MaxY) vertMove = Pt2.Y - MaxY;
                else vertMove = MaxY - Pt2.Y;
                DimCanvas.Margin = new Thickness(Pt1.X, Pt2.Y + vertMove, 0, 0);
                endLineOne.Y2 = endLineOne.Y2 + vertMove;
                endLineOne.Margin = new Thickness(endLineOne.Margin.Left, endLineOne.Margin.Top - vertMove, 0, 0);
                endLineTwo.Y2 = endLineTwo.Y2 + vertMove;
                endLineTwo.Margin = new Thickness(endLineTwo.Margin.Left, endLineTwo.Margin.Top - vertMove, 0, 0);
            }
            else
            {
                // Equal Y: the pair is written to the console, then vertMove = MaxY - Pt2.Y puts
                // the canvas top at MaxY as in the other branches.
                Console.WriteLine(string.Format("Pt1 [{0}, {1}] Pt2 [{2}, {3}] ---", Pt1.X, Pt1.Y, Pt2.X, Pt2.Y));
                vertMove = MaxY - Pt2.Y;
                DimCanvas.Margin = new Thickness(Pt1.X, Pt2.Y + vertMove, 0, 0);
                endLineOne.Y2 = endLineOne.Y2 + vertMove;
                endLineOne.Margin = new Thickness(endLineOne.Margin.Left, endLineOne.Margin.Top - vertMove, 0, 0);
                endLineTwo.Y2 = endLineTwo.Y2 + vertMove;
                endLineTwo.Margin = new Thickness(endLineTwo.Margin.Left, endLineTwo.Margin.Top - vertMove, 0, 0);
            }
            // The left margin in every branch is Pt1.X, so the dimension starts at the first point
            // and its main line runs mainLength to the right.
            DimCanvas.Tag = tag;
            return DimCanvas;
        }
        #endregion
    }
}
