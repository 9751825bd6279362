/*
 * Orders drawn line segments into continuous outlines and splits a selected line group into
 * connected and unconnected parts. The static routines each take a list of lines or (x1, y1, x2,
 * y2) tuples and build an order or a set of components without touching the canvas.
 * ShowLinesInLineGroup is the on-screen user: it rounds the coordinates of _LineGroup, classifies
 * them through GetUnattachedLines4, paints unattached lines red, marks vertices and can show a
 * text report. The rest resets point selection, clones lines so reordering does not alter the
 * originals, and handles key release and mouse wheel input for 2D zoom and the 3D camera.
 */
#region Imports


using GraphicsHelper;

using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

using PdfSharp.Pdf.IO;


using PlayDesigner.Data_Structures;

using PlayDesigner.UI.Helpers;


using SQLTables;

using StringHelper;

using System;


using System.Collections.Generic;

using System.ComponentModel;

using System.Data;




using System.IO.Packaging;

using System.Linq;

using System.Runtime.CompilerServices;





using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows.Media;


using System.Windows.Shapes;

using System.Xml.Linq;



#endregion
namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Methods
        #region Methods - Static

        // Walks connected lines into an ordered, closed point collection
        public static (PointCollection, List<Line>) SortLines(List<Line> lines)
        {
            // Set to keep track of visited points
            HashSet<Point> visitedPoints = new HashSet<Point>();

            // List to store the sorted points
            PointCollection sortedPoints = new PointCollection();

            // List to store the unconnected lines
            List<Line> unconnectedLines = new List<Line>();

            // Start with the first line's starting point
            Point currentPoint = new Point(lines.First().X1, lines.First().Y1);
            // The start point is marked visited first so that no step can walk back onto it until
            // the outline closes. An empty list throws from First() before this.
            visitedPoints.Add(currentPoint);
            sortedPoints.Add(currentPoint);

            // Traverse all points
            while (sortedPoints.Count < lines.Count + 1)
            {
                // Each step continues from the most recently added point, so the walk is a single
                // chain and never branches.
                currentPoint = sortedPoints.Last();
                // Find the line containing the current point and not visited yet
                Line nextLine = lines.FirstOrDefault(line =>
                    (line.X1 == currentPoint.X && line.Y1 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X2, line.Y2))) ||
                    (line.X2 == currentPoint.X && line.Y2 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X1, line.Y1))));

                // Worked square (0,0)-(10,0), (10,0)-(10,10), (10,10)-(0,10), (0,10)-(0,0): the
                // walk adds (10,0), (10,10) and (0,10). At (0,10) the last line's far end (0,0) is
                // already visited, so no line is found. Every endpoint is visited, the unconnected
                // list stays empty and the loop ends with four points.
                if (nextLine == null)
                {
                    // If no connecting line found, add all unconnected lines to the list
                    unconnectedLines.AddRange(lines.Where(line =>
                        !visitedPoints.Contains(new Point(line.X1, line.Y1)) || !visitedPoints.Contains(new Point(line.X2, line.Y2))));
                    break;
                }

                // Both ends are marked, which includes the current point. Point equality in the
                // HashSet compares exact doubles, so ends that differ by any fraction count as
                // separate points.
                visitedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
                visitedPoints.Add(new Point(nextLine.X2, nextLine.Y2));

                // Add the other end of the line to the sorted points
                if (nextLine.X1 == currentPoint.X && nextLine.Y1 == currentPoint.Y)
                    sortedPoints.Add(new Point(nextLine.X2, nextLine.Y2));
                else
                    sortedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
            }
            // Identify unconnected lines (if any)
            if (unconnectedLines.Count > 0) return (null, unconnectedLines);

            // Return the sorted points and the unconnected lines
            sortedPoints.Add(new Point (lines.First().X1, lines.First().Y1));
            // For the square above, appending the first line's start gives five points, (0,0) …
            // (0,10), (0,0), which closes the polygon without walking the last line. On failure
            // the caller gets null points and the list of lines that have at least one unvisited
            // end.
            return (sortedPoints, null);
        }

        /// <summary>
        /// Runs the same walk as SortLines but does not append the start point again, so the square
        /// example returns four open points instead of five closed ones.
        /// </summary>
        public static (PointCollection, List<Line>) SortLines4(List<Line> lines)
        {
            // Set to keep track of visited points
            HashSet<Point> visitedPoints = new HashSet<Point>();

            // List to store the sorted points
            PointCollection sortedPoints = new PointCollection();

            // List to store the unconnected lines
            List<Line> unconnectedLines = new List<Line>();

            // Start with the first line's starting point
            Point currentPoint = new Point(lines.First().X1, lines.First().Y1);
            visitedPoints.Add(currentPoint);
            sortedPoints.Add(currentPoint);

            // Traverse all points
            while (sortedPoints.Count < lines.Count + 1)
            {
                currentPoint = sortedPoints.Last();
                // Find the line containing the current point and not visited yet
                Line nextLine = lines.FirstOrDefault(line =>
                    (line.X1 == currentPoint.X && line.Y1 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X2, line.Y2))) ||
                    (line.X2 == currentPoint.X && line.Y2 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X1, line.Y1))));

                // When no line continues the chain, every line with an endpoint outside the
                // visited set is reported and the point collection is discarded.
                if (nextLine == null)
                {
                    // If no connecting line found, add all unconnected lines to the list
                    unconnectedLines.AddRange(lines.Where(line =>
                        !visitedPoints.Contains(new Point(line.X1, line.Y1)) || !visitedPoints.Contains(new Point(line.X2, line.Y2))));
                    break;
                }

                visitedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
                visitedPoints.Add(new Point(nextLine.X2, nextLine.Y2));

                // Add the other end of the line to the sorted points
                if (nextLine.X1 == currentPoint.X && nextLine.Y1 == currentPoint.Y)
                    sortedPoints.Add(new Point(nextLine.X2, nextLine.Y2));
                else
                    sortedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
            }
            // Identify unconnected lines (if any)
            if (unconnectedLines.Count > 0) return (null, unconnectedLines);

            // Return the sorted points and the unconnected lines
            return (sortedPoints, null);
        }


        /// <summary>
        /// Groups lines under an exact endpoint key and creates the bucket the first time a point
        /// is seen, so a point shared by two lines ends up with both lines in its list.
        /// </summary>
        private static void AddLineToDictionary(Dictionary<System.Windows.Point, List<Line>> dictionary, double x, double y, Line line)
        {
            Point Pt = new Point(x, y);
            if (!dictionary.ContainsKey(Pt))
                dictionary[Pt] = new List<Line>();
            dictionary[Pt].Add(line);
        }

        /// <summary>
        /// Chooses each axis separately: for line (5,0)-(5,10) with current point (5,10), X1 equals
        /// 5 so X2 = 5 is taken, and Y1 = 0 differs from 10 so Y1 = 0 is taken, which gives (5,0).
        /// </summary>
        private static System.Windows.Point GetNextPoint(Line line, Point currentPoint)
        {
            // Return the point on the line that isn't the current point
            return new Point(line.X1 == currentPoint.X ? line.X2 : line.X1,
                          line.Y1 == currentPoint.Y ? line.Y2 : line.Y1);
        }

        #endregion
        #region Methods - Private

        /// <summary>
        /// Used to output node lines after a shape has completed
        /// </summary>
        /// <param name="ShowLineData">Shows the coordinates for the selected lines</param>
        /// <param name="ShowVertexMarkers">Draws a marker on each vertex of the selected lines</param>
        private void ShowLinesInLineGroup(bool ShowLineData, bool ShowVertexMarkers)
        {
            // An empty group skips everything, including the vertex markers and the dialog.
            if (_LineGroup.Count > 0)
            {
                List<(double, double, double, double)> linesData = new();
                int Counter = 1;
                // The report starts with a blank line and then lists the lines in _LineGroup
                // order, numbered from 1.
                string LinesText = $"{"\n"}Unsorted Lines:\n";

                // Color the currentlines in _LineGroup
                // _LineGroup was saved when the shape was originally drawn
                foreach (Line line in _LineGroup)
                {
                    // Every line in the group is repainted blue first, so only lines classified as
                    // unattached further down end up red.
                    line.Stroke = Brushes.DeepSkyBlue;
                    double x1 = line.X1;
                    double y1 = line.Y1;
                    double x2 = line.X2;
                    double y2 = line.Y2;
                    bool RoundUp = true;
                    if (RoundUp)
                    {
                        // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5
                        // becomes 4. The same rounding must be applied when matching further down,
                        // or the tuples would not compare equal.
                        x1 = Math.Round(line.X1, 0);
                        y1 = Math.Round(line.Y1, 0);
                        x2 = Math.Round(line.X2, 0);
                        y2 = Math.Round(line.Y2, 0);
                    }
                    LinesText += $"{Counter} - {x1}, {y1}, {x2}, {y2}\n";

                    (double, double, double, double) LineData = (x1, y1, x2, y2);

                    Counter++;
                    linesData.Add(LineData);
                }
                // The classifier receives rounded tuples, so endpoints that differ only below 0.5
                // count as the same vertex when lines are linked.
                var (unattachedLines, finalList) = GetUnattachedLines4(linesData);

                var UnattachedList = unattachedLines;
                var FinalList = finalList;

                // Draw unattached lines with Red
                foreach (Line line in _LineGroup)
                {
                    double x1 = line.X1;
                    double y1 = line.Y1;
                    double x2 = line.X2;
                    double y2 = line.Y2;
                    bool RoundUp = true;
                    if (RoundUp)
                    {
                        x1 = Math.Round(line.X1, 0);
                        y1 = Math.Round(line.Y1, 0);
                        x2 = Math.Round(line.X2, 0);
                        y2 = Math.Round(line.Y2, 0);
                    }
                    (double, double, double, double) OriginalPoints = (x1, y1, x2, y2);
                    // This match works only because the coordinates are rounded exactly as they
                    // were above; tuple equality compares each of the four doubles exactly.
                    if (UnattachedList.Contains(OriginalPoints)) line.Stroke = Brushes.Red;
                }
                // Show final (connected) lines
                Counter = 1;
                LinesText += $"\n\nConnected Lines:\n";
                // The connected list comes from a HashSet, so its order need not follow the
                // drawing order and may hold fewer entries than the group when rounded tuples
                // repeat.
                foreach (var point in FinalList)
                {
                    double x1 = point.Item1;
                    double y1 = point.Item2;
                    double x2 = point.Item3;
                    double y2 = point.Item4;
                    bool RoundUp = true;
                    if (RoundUp)
                    {
                        x1 = Math.Round(point.Item1, 0);
                        y1 = Math.Round(point.Item2, 0);
                        x2 = Math.Round(point.Item3, 0);
                        y2 = Math.Round(point.Item4, 0);
                    }
                    LinesText += $"{Counter} - {x1}, {y1}, {x2}, {y2}\n";
                    Counter++;
                }
                // GetUnattachedLines4 always returns a list, so in practice only the count decides
                // whether this section appears in the report.
                if (UnattachedList != null && UnattachedList.Count > 0)
                {
                    Counter = 1;
                    LinesText += $"\n\nUnconnected Lines:\n";
                    foreach (var point in UnattachedList)
                    {
                        double x1 = point.Item1;
                        double y1 = point.Item2;
                        double x2 = point.Item3;
                        double y2 = point.Item4;
                        bool RoundUp = true;
                        if (RoundUp)
                        {
                            x1 = Math.Round(point.Item1, 0);
                            y1 = Math.Round(point.Item2, 0);
                            x2 = Math.Round(point.Item3, 0);
                            y2 = Math.Round(point.Item4, 0);
                        }
                        LinesText += $"{Counter} - {x1}, {y1}, {x2}, {y2}\n";
                        Counter++;
                    }

                }

                // A text that fails to parse leaves 0, which the clamp raises to 4. The radius
                // always ends in the range 4 to 8, so "12" becomes 8.
                double.TryParse(SnapRadiusTb.Text.Trim(), out double SnapRadius);
                if (SnapRadius < 4) SnapRadius = 4;
                else if (SnapRadius > 8) SnapRadius = 8;


                // Collects the distinct endpoints of every Line on the canvas, not just the
                // selected group; List.Contains gives exact-value dedup at quadratic cost.
                List<Point> Points = new List<Point> (); 

                foreach (var child in DrawingCanvas.Children)
                {
                    if (child is Line)
                    {
                        Line line = child as Line;
                        System.Windows.Point p1 = new Point(line.X1, line.Y1);
                        if (!Points.Contains (p1)) Points.Add (p1);
                        System.Windows.Point p2 = new Point(line.X2, line.Y2);
                        if (!Points.Contains(p2)) Points.Add(p2);
                    }
                }
                // Draw small circles on each vertex
                if (ShowVertexMarkers)
                {
                    foreach (Point p in Points)
                    {

                        // A canvas vertex is marked only when it is exactly an endpoint of a line
                        // in _LineGroup, so vertices of other shapes are skipped.
                        bool CheckThis = false;
                        // check to see if this is a key point
                        foreach (Line line in _LineGroup)
                        {
                            if (line.X1 == p.X && line.Y1 == p.Y || (line.X2 == p.X && line.Y2 == p.Y))
                            {
                                CheckThis = true;
                                break;
                            }
                        }
                        // The marker is a zero-length segment at the vertex, passed the clamped
                        // radius and the "TEMP" tag.
                        if (CheckThis)
                            CreateLine(p, new Point(p.X + 0, p.Y + 0), .5, SnapRadius,"TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                    }
  
                }

                if (ShowLineData)
                {
                    // The dialog is modal, so the method returns only after the user closes the
                    // report.
                    ScrollerMsgBox SIM = new ScrollerMsgBox("Selected Lines", LinesText, "Courier New", Brushes.WhiteSmoke, 600, 400);
                    SIM.ShowDialog();
                }

            }
        }

        /// <summary>
        /// Marks every endpoint of every Line on the canvas, with no group filter. Unlike
        /// ShowLinesInLineGroup, it does not clamp the radius, so unparsable text passes 0.
        /// </summary>
        private void ShowVertexMarksForLines()
        {
            double.TryParse(SnapRadiusTb.Text.Trim(), out double SnapRadius);
            List<Point> Points = new List<Point>();

            foreach (var child in DrawingCanvas.Children)
            {
                if (child is Line)
                {
                    Line line = child as Line;
                    System.Windows.Point p1 = new Point(line.X1, line.Y1);
                    if (!Points.Contains(p1)) Points.Add(p1);
                    System.Windows.Point p2 = new Point(line.X2, line.Y2);
                    if (!Points.Contains(p2)) Points.Add(p2);
                }
            }

            foreach (Point p in Points)
            {
                CreateLine(p, new Point(p.X + 0, p.Y + 0), .5, SnapRadius, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
            }

        }
        // Clear the selected point variable
        private void ClearSelectedPoint()
        {
            // Resets the mouse-press flag and both selection keys together, so no later handler
            // sees a half-cleared selection.
            M_Pressed = false;
            _SelectedKey = string.Empty;
            _SelectedPoint = string.Empty;
            // Assigns a fresh, unattached Line instead of null.
            _SelectedLine = new Line();
        }

        // Used to clone a line
        private Line CloneLine(Line line)
        {
            // Copies geometry and the listed stroke and hit-test settings into a new Line. Tag is
            // an object reference, so the clone shares the same Tag instance.
            return new Line
            {
                X1 = line.X1,
                Y1 = line.Y1,
                X2 = line.X2,
                Y2 = line.Y2,
                Stroke = line.Stroke,
                Opacity = line.Opacity,
                StrokeThickness = line.StrokeThickness,
                StrokeStartLineCap = line.StrokeStartLineCap,
                StrokeEndLineCap = line.StrokeEndLineCap,
                IsHitTestVisible = line.IsHitTestVisible,
                Tag = line.Tag
            };
        }

        /// <summary>
        /// Sorts lines of a drawing by actually connecting them vertex by vertex
        /// </summary>
        /// <param name="lines"> a list of lines</param>
        /// <param name="tolerance">a small distance tolerance</param>
        /// <returns></returns>
        private List<Line> SortLinesInXYOrder(List<Line> lines, double tolerance = 0.1)
        {
            // A single line also returns an empty list, not a one-element list.
            if (lines.Count < 2)
            {
                return new List<Line>();
            }
            List<Line> tempLines = new List<Line>();
            List<Line> sorted = new List<Line>();
            foreach (Line line in lines)
            {
                tempLines.Add(CloneLine(line));
            }
            // The chain starts from the original first line, whose coordinates match its clone.
            // From here on, currentLine points at clones, which can be reversed in place.
            Line currentLine = lines[0];
            sorted.Add(tempLines[0]);
            tempLines.RemoveAt(0);

            while (tempLines.Count > 0)
            {
                // Only the chain's current end is extended, so a line that attaches at the chain's
                // start is never picked up.
                double x = currentLine.X2;
                double y = currentLine.Y2;
                bool foundNext = false;
                int foundIndex = -1;
                for (int i = 0; i < tempLines.Count; i++)
                {
                    Line line = tempLines[i];
                    double x1 = line.X1;
                    double y1 = line.Y1;
                    double x2 = line.X2;
                    double y2 = line.Y2;
                    // The tolerance is applied per axis, which makes a square box around the end.
                    // With end (10,0) and tolerance 0.1, a line starting at (10.05, 0.02) matches.
                    if (Math.Abs(x - x1) <= tolerance && Math.Abs(y - y1) <= tolerance)
                    {
                        sorted.Add(line);
                        currentLine = line;
                        foundNext = true;
                        foundIndex = i;
                        break;
                    }
                    else if (Math.Abs(x - x2) <= tolerance && Math.Abs(y - y2) <= tolerance)
                    {
                        // A line that meets the chain with its end point is reversed on the clone.
                        // For example, (10,10)-(10,0.08) becomes (10,0.08)-(10,10), so its start
                        // now touches the chain and its new end becomes the next search point.
                        line.X2 = x1;
                        line.Y2 = y1;
                        line.X1 = x2;
                        line.Y1 = y2;
                        sorted.Add(line);
                        currentLine = line;
                        foundNext = true;
                        foundIndex = i;
                        break;
                    }
                }

                if (foundNext)
                {
                    tempLines.RemoveAt(foundIndex);
                }
                else
                {
                    // The walk stops at the first gap, and any lines still in tempLines are
                    // dropped from the result.
                    break;
                }
            }

            // Holds the clones in chain order, each oriented head to tail; the caller's lines keep
            // their original direction.
            return sorted;
        }
        /// <summary>
        /// Checks if a point is close to another point within a small tolerance
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        private bool IsCloseToPoint(System.Windows.Point p1, System.Windows.Point p2, double tolerance)
        {
            // Compares per axis, not by distance: (0,0) and (0.1,0.1) with tolerance 0.1 count as
            // close even though they are about 0.141 apart.
            return Math.Abs(p1.X - p2.X) <= tolerance && Math.Abs(p1.Y - p2.Y) <= tolerance;
        }


        /// <summary>
        /// Sort coordinates into line seatgments that form a shape.
        /// Used to fem shapes since we do not want angles for cuts.
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static List<(double, double, double, double)> SortCoordinates(List<(double, double, double, double)> lines, bool showUnattached = false)
        {
            // Maps each input index to its two endpoints so later passes can test shared vertices
            // with List.Contains on value tuples.
            Dictionary<int, List<(double, double)>> dict = new Dictionary<int, List<(double, double)>>();
            // Populate the dictionary
            for (int i = 0; i < lines.Count; i++)
            {
                (double x1, double y1, double x2, double y2) = lines[i];
                dict[i] = new List<(double, double)> { (x1, y1), (x2, y2) };
            }

            // Find the starting point
            List<int> Started = new List<int> ();
            // Index 0 always starts the shape, so the result begins with the first input line
            // whatever its position in the outline.
            Started.Add(0);
           

            // Connect the last one in the list L1, with the next in the Dictionary L2
            // IF one of the points in L2 is contained in the list of points in L1
            // we have a match. Add the entire line into Started (Sorted Lines)
            while (Started.Count < lines.Count)
            {
                bool Next = false;
                // Within one pass the comparison target is the current last entry of Started,
                // which changes as lines are added. With A(0,0,10,0), C(10,0,10,10) and
                // B(10,10,0,10) in that order, C joins through (10,0) and then B joins through
                // (10,10), all in one pass.
                for (int i = 1; i < lines.Count; i++)  // start at one, we have the index to 0 in Started
                {
                    if (!Started.Contains (i)) {
                        // Compares against the line added most recently, not against the whole
                        // chain, so a line touching an earlier line only is skipped.
                        List<(double x, double y)> line1 = dict[Started[Started.Count-1]];
                        List<(double x, double y)> line2 = dict[i];
                        // A shared endpoint must match exactly. Otherwise CloseEnough compares the
                        // candidate's start with the last line's start only.
                        if (line2.Contains(line1[0]) || line2.Contains(line1[1]))
                        {
                            Started.Add(i);
                            Next = true;
                        }
                        else if (CloseEnough(line2[0], dict[Started[Started.Count - 1]][0]))
                        {
                            Started.Add(i);
                            Next = true;
                        }              
                    }
                }
                // A full pass that adds nothing ends the loop; without this check the loop would
                // never finish while lines remain unlinked.
                if (Next == false) break;
            }
            
            // Sort the Lines in order, which represents the shape only.
            List<(double, double, double, double)> sortedLines = new List<(double, double, double, double)>();
            // The output follows the link order in Started, not the input order.
            foreach (var i in Started)
            {
                sortedLines.Add(lines[i]);
            }
            
            // Unlinked lines are appended after the shape in input order. Because the check is by
            // value, a tuple equal to a line already listed is not appended again.
            if (showUnattached)
            {
                // If we need unattached lines, add them.
                foreach (var line in lines)
                {
                    if (!sortedLines.Contains(line)) sortedLines.Add(line);
                }

            }
            return sortedLines;
        }

        /// <summary>
        /// Uses the same chaining as SortCoordinates and returns (unsorted, sorted), with unsorted
        /// first.
        /// </summary>
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines(List<(double, double, double, double)> lines)
        {
            Dictionary<int, List<(double, double)>> dict = new Dictionary<int, List<(double, double)>>();
            // Populate the dictionary
            for (int i = 0; i < lines.Count; i++)
            {
                (double x1, double y1, double x2, double y2) = lines[i];
                dict[i] = new List<(double, double)> { (x1, y1), (x2, y2) };
            }

            // Find the starting point
            List<int> Started = new List<int>();
            Started.Add(0);

            // Connect the last one in the list L1, with the next in the Dictionary L2
            // IF one of the points in L2 is contained in the list of points in L1
            // we have a match. Add the entire line into Started (Sorted Lines)
            while (Started.Count < lines.Count)
            {
                bool Next = false;
                for (int i = 1; i < lines.Count; i++)  // start at one, we have the index to 0 in Started
                {
                    if (!Started.Contains(i))
                    {
                        List<(double x, double y)> line1 = dict[Started[Started.Count - 1]];
                        List<(double x, double y)> line2 = dict[i];
                        if (line2.Contains(line1[0]) || line2.Contains(line1[1]))
                        {
                            Started.Add(i);
                            Next = true;
                        }
                        else if (CloseEnough (line2[0], dict[Started[Started.Count - 1]][0]))
                        {
                            Started.Add(i);
                            Next = true;
                        }
                    }
                }
                if (Next == false) break;
            }

            // Sort the Lines in order, which represents the shape only.
            List<(double, double, double, double)> sortedLines = new List<(double, double, double, double)>();
            List<(double, double, double, double)> UnsortedLines = new List<(double, double, double, double)>();
            foreach (var i in Started)
            {
                // Identical tuples collapse to one entry in the sorted list.
                if (!sortedLines.Contains(lines[i])) sortedLines.Add(lines[i]);
            }

            foreach(var line in lines) 
            {
                // Any line whose value matches a sorted line is excluded here, so duplicates of
                // chained lines never count as unsorted.
                if (!sortedLines.Contains(line)) UnsortedLines.Add(line);
            }
            List<(double, double, double, double)> attached = new List<(double, double, double, double)> ();
            // Compares each unsorted line against every chained line: start with start, end with
            // end, sorted start with unsorted end, and sorted end with unsorted start.
            foreach (var line2 in UnsortedLines)
            {
                foreach (var line in sortedLines)
                {
                    if ((line.Item1 == line2.Item1 && line.Item2 == line2.Item2) ||
                        (line.Item3 == line2.Item3 && line.Item4 == line2.Item4) ||
                        (line.Item1 == line2.Item3 && line.Item2 == line2.Item4) ||
                        (line.Item3 == line2.Item1 && line.Item4 == line2.Item2) &&
                        !attached.Contains(line2)) attached.Add(line2);
                }
            }

            // Remove the attached lines from unsorted
            if (attached.Count > 0)
            {
                // Lines matched above are removed from the unsorted list and are not added to the
                // sorted list, so they appear in neither returned list.
                foreach (var attachmentPt in attached)
                {
                    UnsortedLines.Remove(attachmentPt);
                    
                }
            }

 

            // The tuple order is (unattached, attached), which the callers unpack in that order.
            return (UnsortedLines, sortedLines);
        }
        // System does not detect any lines that are not conencted by a vertex
        // which means 5 lines appear not connected. This code below tries to detect and sort
        // the smallest number of graphs is best here.
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines2(List<(double, double, double, double)> lines)
        {
            // Builds the adjacency with an all-pairs test, so building it costs n² calls to
            // AreLinesConnected.
            var lineGraph = new Dictionary<int, List<int>>();

            // Step 0: Create the graph
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && AreLinesConnected(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            // Step 1: Identify connected components
            var connectedComponents = new List<List<int>>();
            // The flag list starts all false, one entry per line.
            var visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                // Each index whose flag is false starts a search, and the indices collected become
                // one component.
                if (!visited[i])
                {
                    var component = new List<int>();
                    DepthFirstSearch(i, component, ref lineGraph);
                    connectedComponents.Add(component);
                }
            }

            // Step 2: Split connected components
            var unattached = new List<(double, double, double, double)>();
            var attached = new List<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                // A component with a single index is reported unattached. Larger components add
                // all their lines to attached in component order.
                if (component.Count == 1)
                {
                    unattached.Add(lines[component[0]]);
                }
                else
                {
                    foreach (var index in component)
                    {
                        attached.Add(lines[index]);
                    }
                }
            }
           
            return (unattached, attached);
        }

        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines3(List<(double, double, double, double)> lines)
        {
            // Same pipeline as GetUnattachedLines2, but edges come from AreLinesConnected2, and
            // each multi-line component has identical tuples removed before it is added.
            var lineGraph = new Dictionary<int, List<int>>();

            // Step 0: Create the graph
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && AreLinesConnected2(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            // Step 1: Identify connected components
            var connectedComponents = new List<List<int>>();
            var visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!visited[i])
                {
                    var component = new List<int>();
                    DepthFirstSearch(i, component, ref lineGraph);
                    connectedComponents.Add(component);
                }
            }

            // Step 3: Split components and re-sort
            var unattached = new List<(double, double, double, double)>();
            var attached = new List<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                if (component.Count == 1)
                {
                    unattached.Add(lines[component[0]]);
                }
                else
                {
                    // Distinct compares tuples by value, so within one component two lines with
                    // the same four coordinates become one. Repeats across components remain.
                    List<(double, double, double, double)> Sorted = component.Select(index => lines[index]).Distinct().ToList();
                    attached.AddRange(Sorted);
     
                }
            }

            return (unattached, attached);
        }

        /// <summary>
        /// Same pipeline, using AreLinesConnected3 and DepthFirstSearch2. ShowLinesInLineGroup
        /// calls this variant with rounded coordinates.
        /// </summary>
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines4(List<(double, double, double, double)> lines)
        {
            var lineGraph = new Dictionary<int, List<int>>();

            // Step 0: Create the graph
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && AreLinesConnected3(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            // Step 1: Identify connected components
            var connectedComponents = new List<List<int>>();
            var visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!visited[i])
                {
                    var component = new List<int>();
                    // The component list is filled by DepthFirstSearch2 from start index i using
                    // the adjacency built above.
                    DepthFirstSearch2(i, component, ref lineGraph);
                    connectedComponents.Add(component);
                }
            }

            // Step 2: Split components
            var unattached = new List<(double, double, double, double)>();
            // A HashSet keeps each tuple once across all components, so a line present in several
            // components is returned once. The unattached list has no such dedup.
            var attached = new HashSet<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                if (component.Count == 1)
                {
                    unattached.Add(lines[component[0]]);
                }
                else
                {
                    foreach (var index in component)
                    {
                        attached.Add(lines[index]);
                    }

                }
            }
            // HashSet order carries no guarantee, so callers must not rely on the attached list
            // following the outline.
            var uniqueLines = attached.ToList();            
            return (unattached, uniqueLines);
        }

        #endregion
        #endregion

        /// <summary>
        /// Key release clears the modifier flags that the mouse handlers read. Only LeftShift
        /// clears the shift flags, while either Ctrl key clears the Ctrl flag.
        /// </summary>
        private void Grid_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    // Both shift fields are cleared together so the wheel handler's rotate mode
                    // and _LeftShiftDown agree after release.
                    case Key.LeftShift:
                        LeftShiftButtonPressed = false;
                        _LeftShiftDown = false;
                        break;
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                        CTRLButtonPressed = false;
                        break;
                }

            }
            catch
            {

            }
        }
        /// <summary>
        /// The wheel acts on whichever view is visible. The 2D scroller is checked first, so if
        /// both are visible only 2D zoom happens.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (SitePlan2DScroller.Visibility == Visibility.Visible)
                {
                    // Integer division by the magnitude gives the sign: +120 gives 1 and picks
                    // ZoomFactor, -120 gives -1 and picks 1/ZoomFactor, so opposite wheel steps
                    // cancel.
                    double zoom = e.Delta / Math.Abs(e.Delta) == 1 ? ZoomFactor : 1.0 / ZoomFactor;
                    Zoom(zoom, e);
                }
                else if (SitePlan3DHostingGrid.Visibility == Visibility.Visible)
                {
                    // With left shift held the wheel rotates instead of zooming. Each event turns
                    // the camera a fixed 5 degrees in the wheel's direction, whatever the delta
                    // size.
                    if (LeftShiftButtonPressed == true)
                    {
                        if (e.Delta > 0)
                        {
                            // Forward wheel gives +5 degrees, backward gives -5.
                            SitePlanViewport3D.RotateCameraByDegrees(5);
                        }
                        else
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                        }
                    }
                    else
                    {
                        // The default of 1 is always overwritten, because both branches below
                        // assign the factor from the wheel sign.
                        double zoom = 1;
                        if (e.Delta / Math.Abs(e.Delta) == 1)
                        {
                            zoom = _zoomFactor3D;
                            // In orthographic mode, distance alone does not change the view size,
                            // so the width also shrinks by 10 per forward step and grows by 10 per
                            // backward step.
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth = SitePlanViewport3D.CameraWidth - 10;
                        }
                        else
                        {
                            zoom = 1.0 / _zoomFactor3D;
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth = SitePlanViewport3D.CameraWidth + 10;
                        }
                        // Distance D becomes D·_zoomFactor3D forward and D/_zoomFactor3D backward,
                        // so one step each way restores D apart from rounding.
                        SitePlanViewport3D.CameraDistance *= zoom;
                    }
                }
            }
            catch
            {

            }

        }

    }
}
