/*
 * Analyses the straight Line segments on the drawing canvas: it orders segments into chains or
 * closed polygons by matching their endpoints, and splits them into lines connected to others and
 * lines that stand alone. ShowLinesInLineGroup brings this to the screen by rounding the
 * coordinates of the lines in _LineGroup and classifying them with GetUnattachedLines4. It turns
 * stand-alone lines red, draws vertex markers sized from SnapRadiusTb and can show a text report.
 * Several variants of the ordering and classification routines sit side by side, each with its own
 * endpoint or connection test. The key-up and mouse-wheel handlers share modifier flags:
 * Grid_KeyUp clears them, and Grid_MouseWheel reads LeftShiftButtonPressed to choose between
 * rotating and zooming the 3D camera, or zooms the 2D view when that is visible.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.General_Classes;
using PlayDesigner.General_Classes.Helpers;
using PlayDesigner.UI.Helpers;
using PlayDesigner.UI.SettingsDialogs;
using PlayDesigner.UI.SiteStudioDialogs.Controls;
using PlayDesigner.UI.Viewport3dHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Printing;
using System.Speech.Recognition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using CornerRadius = System.Windows.CornerRadius;
using DashStyle = System.Windows.Media.DashStyle;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for _3DSitePlan.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Walks the segments end to end, starting from the start of the first segment, to produce
        /// the ordered corner points of a polygon; segments only meet where coordinates are exactly
        /// equal. On success it returns the points, with the start repeated at the end, and a null
        /// list; on a dead end it returns null and the failed segments. Example: the square
        /// (0,0)-(1,0), (1,0)-(1,1), (1,1)-(0,1), (0,1)-(0,0) gives (0,0), (1,0), (1,1), (0,1),
        /// (0,0). An empty list throws, because First() needs an element.
        /// </summary>
        public static (PointCollection, List<Line>) SortLines(List<Line> lines)
        {
            /// <summary>
            /// Sorts lines in order so we can develop a polygon from a series of end points defining stright lines
            /// </summary>
            /// <returns>A collection of sorted lines</returns>

            HashSet<Point> visitedPoints = new HashSet<Point>();
            PointCollection resultPoints = new PointCollection();
            List<Line> failedLines = new List<Line>();

            Point firstPoint = new Point(lines.First().X1, lines.First().Y1);
            visitedPoints.Add(firstPoint);
            resultPoints.Add(firstPoint);

            // The loop ends by itself once there is one more point than segments, which is an open
            // chain that used every segment. On a closed ring the closing segment is never chosen,
            // because its far end is the already visited start. The search then finds nothing,
            // every endpoint is visited, the failure list stays empty, and the break simply ends
            // the walk.
            while (resultPoints.Count < lines.Count + 1)
            {
                Point currentPoint = resultPoints.Last();
                // A segment qualifies when either of its ends equals the current point and its
                // other end is unvisited; the first match in list order wins, so at a branch point
                // the earlier segment is taken.
                Line nextLine = lines.FirstOrDefault(line => (line.X1 == currentPoint.X && line.Y1 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X2, line.Y2))) ||
                                    (line.X2 == currentPoint.X && line.Y2 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X1, line.Y1))));

                if (nextLine == null)
                {
                    // A segment counts as failed when either of its ends was never visited, and
                    // this includes segments of a separate loop that the walk never reached.
                    failedLines.AddRange(lines
                        .Where(line => !visitedPoints.Contains(new Point(line.X1, line.Y1)) || !visitedPoints.Contains(new Point(line.X2, line.Y2))));
                    break;
                }

                // Both ends are marked as visited, so no later step can choose a segment that
                // leads back to a point already on the path.
                visitedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
                visitedPoints.Add(new Point(nextLine.X2, nextLine.Y2));

                // The far end is whichever end is not the current point, so segments may be stored
                // in either direction.
                if (nextLine.X1 == currentPoint.X && nextLine.Y1 == currentPoint.Y)
                    resultPoints.Add(new Point(nextLine.X2, nextLine.Y2));
                else
                    resultPoints.Add(new Point(nextLine.X1, nextLine.Y1));
            }

            if (failedLines.Count > 0)
                return (null, failedLines);

            // Repeating the first point closes the ring; this is the only difference from
            // SortLines4.
            resultPoints.Add(firstPoint);

            return (resultPoints, null);
        }

        /// <summary>
        /// Performs the same walk as SortLines, but the returned points stop at the last point
        /// reached and do not repeat the start, so the square example gives four points instead of
        /// five.
        /// </summary>
        public static (PointCollection, List<Line>) SortLines4(List<Line> lines)
        {
            /// <summary>
            /// Sorts lines in order so we can develop a polygon from a series of end points defining stright lines
            /// </summary>
            /// <returns>A collection of sorted lines</returns>

            HashSet<Point> visitedPoints = new HashSet<Point>();
            PointCollection resultPoints = new PointCollection();
            List<Line> failedLines = new List<Line>();

            Point firstPoint = new Point(lines.First().X1, lines.First().Y1);
            visitedPoints.Add(firstPoint);
            resultPoints.Add(firstPoint);

            while (resultPoints.Count < lines.Count + 1)
            {
                Point currentPoint = resultPoints.Last();
                Line nextLine = lines.FirstOrDefault(line => (line.X1 == currentPoint.X && line.Y1 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X2, line.Y2))) ||
                                    (line.X2 == currentPoint.X && line.Y2 == currentPoint.Y && !visitedPoints.Contains(new Point(line.X1, line.Y1))));

                if (nextLine == null)
                {
                    failedLines.AddRange(lines
                        .Where(line => !visitedPoints.Contains(new Point(line.X1, line.Y1)) || !visitedPoints.Contains(new Point(line.X2, line.Y2))));
                    break;
                }

                visitedPoints.Add(new Point(nextLine.X1, nextLine.Y1));
                visitedPoints.Add(new Point(nextLine.X2, nextLine.Y2));

                if (nextLine.X1 == currentPoint.X && nextLine.Y1 == currentPoint.Y)
                    resultPoints.Add(new Point(nextLine.X2, nextLine.Y2));
                else
                    resultPoints.Add(new Point(nextLine.X1, nextLine.Y1));
            }

            if (failedLines.Count > 0)
                return (null, failedLines);

            return (resultPoints, null);
        }
        /// <summary>
        /// Appends the line to the list kept under the point (x, y) and creates that list the first
        /// time the point is seen, so a point shared by several lines collects all of them.
        /// </summary>
        private static void AddLineToDictionary(Dictionary<Point, List<Line>> dictionary, double x, double y, Line line)
        {
            Point point = new Point(x, y);
            if (!dictionary.ContainsKey(point))
                dictionary[point] = new List<Line>();
            dictionary[point].Add(line);
        }
        /// <summary>
        /// Picks the far end of a line from the current point, choosing X and Y separately. Each
        /// coordinate takes the second end's value when the first end's value equals the current
        /// one, and the first end's value otherwise. Example: line (0,0)-(5,0) seen from (5,0)
        /// gives X1 = 0 because 0 ≠ 5, and Y2 = 0 because Y1 equals 0, so the result is (0,0).
        /// </summary>
        private static Point GetNextPoint(Line line, Point currentPoint)
        {
            return new Point((line.X1 == currentPoint.X) ? line.X2 : line.X1,
                             (line.Y1 == currentPoint.Y) ? line.Y2 : line.Y1);
        }

        /// <summary>
        /// Colours the lines in _LineGroup: red for those GetUnattachedLines4 finds connected to no
        /// other line, deep sky blue for the rest. It can also mark their vertices and show a
        /// report that lists the lines in entry order, then the connected ones, then the
        /// unconnected ones. Nothing happens when _LineGroup is empty.
        /// </summary>
        private void ShowLinesInLineGroup(bool ShowLineData, bool ShowVertexMarkers)
        {
            if (_LineGroup.Count > 0)
            {
                List<(double, double, double, double)> unsortedLines = new List<(double, double, double, double)>();
                int t = 1;
                string msg = string.Format("\nUnsorted Lines:\n");
                List<Line> failedUnsortedLines = new List<Line>();
                foreach (Line line in _LineGroup)
                {
                    // Every line is first reset to blue, so a line turned red by an earlier call
                    // loses that colour once it connects.
                    line.Stroke = Brushes.DeepSkyBlue;
                    double X1 = line.X1, Y1 = line.Y1, X2 = line.X2, Y2 = line.Y2;
                    bool rp = true;

                    if (rp)
                    {
                        // Coordinates are rounded to whole units only for the report and the
                        // connection test; the Line geometry itself is not changed. Math.Round
                        // defaults to round-half-to-even, so 10.4 and 9.6 both become 10 and their
                        // ends meet, while 2.5 becomes 2.
                        X1 = Math.Round(line.X1, 0);
                        Y1 = Math.Round(line.Y1, 0);
                        X2 = Math.Round(line.X2, 0);
                        Y2 = Math.Round(line.Y2, 0);
                    }

                    // Report rows are numbered from 1 in _LineGroup order, in the form "n - x1,
                    // y1, x2, y2".
                    msg += string.Format("{4} - {0}, {1}, {2}, {3}\n", X1, Y1, X2, Y2, t);
                    (double, double, double, double) l = (X1, Y1, X2, Y2);
                    t++;
                    unsortedLines.Add(l);
                }


                (List < (double, double, double, double) > unAttachedLines, List < (double, double, double, double) > attachedLines) = GetUnattachedLines4(unsortedLines);
                // The same rounding is repeated, so each line's tuple equals the one passed to
                // GetUnattachedLines4 and can be found by value in the unattached list.
                foreach (Line line in _LineGroup)
                {
                    double X1 = line.X1, Y1 = line.Y1, X2 = line.X2, Y2 = line.Y2;
                    bool rp = true;

                    if (rp)
                    {
                        X1 = Math.Round(line.X1, 0);
                        Y1 = Math.Round(line.Y1, 0);
                        X2 = Math.Round(line.X2, 0);
                        Y2 = Math.Round(line.Y2, 0);
                    }
                    (double, double, double, double) l1 = (X1, Y1, X2, Y2);
                    // The match is by value, so two lines with identical rounded ends both turn
                    // red when that tuple is unattached.
                    if (unAttachedLines.Contains(l1))
                        line.Stroke = Brushes.Red;
                }

                t = 1;
                msg += string.Format("\n\nConnected Lines:\n");
                foreach ((double, double, double, double) p in attachedLines)
                {
                    double X1 = p.Item1, Y1 = p.Item2, X2 = p.Item3, Y2 = p.Item4;
                    bool rp = true;

                    if (rp)
                    {
                        X1 = Math.Round(p.Item1, 0);
                        Y1 = Math.Round(p.Item2, 0);
                        X2 = Math.Round(p.Item3, 0);
                        Y2 = Math.Round(p.Item4, 0);
                    }
                    msg += string.Format("{4} - {0}, {1}, {2}, {3}\n", X1, Y1, X2, Y2, t);
                    t++;
                }
                // The unconnected section is added to the report only when at least one line is
                // unattached.
                if (unAttachedLines != null && unAttachedLines.Count > 0)
                {
                    t = 1;
                    msg += string.Format("\n\nUnconnected Lines:\n");
                    foreach ((double, double, double, double) p in unAttachedLines)
                    {
                        double X1 = p.Item1, Y1 = p.Item2, X2 = p.Item3, Y2 = p.Item4;
                        bool rp = true;

                        if (rp)
                        {
                            X1 = Math.Round(p.Item1, 0);
                            Y1 = Math.Round(p.Item2, 0);
                            X2 = Math.Round(p.Item3, 0);
                            Y2 = Math.Round(p.Item4, 0);
                        }
                        msg += string.Format("{4} - {0}, {1}, {2}, {3}\n", X1, Y1, X2, Y2, t);
                        t++;
                    }
                }

                // TryParse leaves 0 when the text is not a number, and the clamp then raises that
                // to 4. Any value is held between 4 and 8; for example, 12 becomes 8.
                double tempNodeMarkerRadii = 0;
                double.TryParse(SnapRadiusTb.Text.Trim(), out tempNodeMarkerRadii);
                if (tempNodeMarkerRadii < 4)
                    tempNodeMarkerRadii = 4;
                else if (tempNodeMarkerRadii > 8)
                    tempNodeMarkerRadii = 8;

                List<Point> points = new List<Point>();
                List<Point> failedPoints = new List<Point>();

                // Points are collected from every Line child of DrawingCanvas, not only from
                // _LineGroup. They use unrounded coordinates, and each distinct point is kept
                // once.
                foreach (var o1 in DrawingCanvas.Children)
                {
                    if (o1 is Line)
                    {
                        Line lin = (o1 as Line);
                        (double, double, double, double) l = (lin.X1, lin.Y1, lin.X2, lin.Y2);
                        Point p1 = new Point(lin.X1, lin.Y1);
                        if (!points.Contains(p1))
                            points.Add(p1);
                        Point p2 = new Point(lin.X2, lin.Y2);
                        if (!points.Contains(p2))
                            points.Add(p2);
                    }
                }

                if (ShowVertexMarkers)
                {
                    foreach (Point point in points)
                    {
                        bool foundPoint = false;
                        // A marker is drawn only where the point exactly equals an end of a line
                        // in _LineGroup, which limits markers to the group's own vertices.
                        foreach (Line line in _LineGroup)
                        {
                            if (line.X1 == point.X && line.Y1 == point.Y || (line.X2 == point.X && line.Y2 == point.Y))
                            {
                                foundPoint = true;
                                break;
                            }
                        }

                        // Each marker is a zero-length line from the point to itself, passed to
                        // CreateLine on DrawingCanvas with the clamped radius and "TEMP".
                        if (foundPoint)
                            CreateLine(point, new Point(point.X + 0, point.Y + 0), .5, tempNodeMarkerRadii, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    }
                }

                foreach (Point point in failedPoints)
                {
                    CreateLine(point, new Point(point.X + 0, point.Y + 0), .5, tempNodeMarkerRadii, "TEMP", Brushes.Red, DrawingCanvas);
                }

                if (ShowLineData)
                {
                    // Courier New is monospaced, so the numbered coordinate rows in the report
                    // line up.
                    ScrollerMsgBox scrollerMsgBox = new ScrollerMsgBox("Selected Lines", msg, "Courier New", Brushes.WhiteSmoke, 600, 400);
                    scrollerMsgBox.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Marks every distinct endpoint of every Line on DrawingCanvas, using the same zero-length
        /// CreateLine call as ShowLinesInLineGroup in deep sky blue. Here the snap radius text is
        /// used without clamping, so text that does not parse gives 0.
        /// </summary>
        private void ShowVertexMarksForLines()
        {
            double snapRadius;
            double.TryParse(SnapRadiusTb.Text.Trim(), out snapRadius);

            List<Point> points = new List<Point>();

            foreach (var o1 in DrawingCanvas.Children)
            {
                if (o1 is Line)
                {
                    Line lin = (o1 as Line);
                    Point p1 = new Point(lin.X1, lin.Y1);
                    if (!points.Contains(p1))
                        points.Add(p1);
                    Point p2 = new Point(lin.X2, lin.Y2);
                    if (!points.Contains(p2))
                        points.Add(p2);
                }
            }
            foreach (Point point in points)
            {
                CreateLine(point, new Point(point.X + 0, point.Y + 0), .5, snapRadius, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
            }
        }

        /// <summary>
        /// Resets the selection state: the M_Pressed flag, the selected key and point strings, and
        /// the selected line. The line becomes a fresh Line with all coordinates zero rather than
        /// null.
        /// </summary>
        private void ClearSelectedPoint()
        {
            M_Pressed = false;
            _SelectedKey = string.Empty;
            _SelectedPoint = string.Empty;
            _SelectedLine = new Line();
        }

        /// <summary>
        /// Builds a new Line with the same ends and the listed stroke, cap, hit-test and tag
        /// settings. Stroke and Tag are assigned by reference, so the copy shares those objects
        /// with the source, and the copy is not attached to any panel.
        /// </summary>
        private Line CloneLine(Line line)
        {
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
        /// Returns the chain that runs on from the first line's end, with each line turned to start
        /// where the previous one ended, matching ends within a per-axis tolerance. It works on
        /// clones, so the caller's lines keep their direction. Fewer than two lines give an empty
        /// list. The walk stops at the first gap and drops lines it did not reach, and it never
        /// extends the chain backwards from the first line's start.
        /// </summary>
        private List<Line> SortLinesInXYOrder(List<Line> lines, double tolerance = 0.1)
        {
            if (lines.Count < 2)
            {
                return new List<Line>(); // Not enough lines
            }

            // Clone the input list to avoid modifying the original data
            List<Line> unsortedLines = new List<Line>();
            List<Line> sortedLines = new List<Line>();

            foreach (Line line in lines)
            {
                unsortedLines.Add(CloneLine(line));
            }

            // Start with the first line
            Line currentLine = lines[0];
            // The chain starts with the clone of the first line, while currentLine still refers to
            // the original; both have the same end at this point.
            sortedLines.Add(unsortedLines[0]);
            unsortedLines.RemoveAt(0);

            while (unsortedLines.Count > 0)
            {
                // Only the current line's end (X2, Y2) is matched. This is enough because a
                // reversed candidate has its ends swapped before it becomes current.
                double x2 = currentLine.X2;
                double y2 = currentLine.Y2;

                bool foundConnection = false;
                int index = -1;

                for (int i = 0; i < unsortedLines.Count; i++)
                {
                    Line candidateLine = unsortedLines[i];
                    double x1 = candidateLine.X1;
                    double y1 = candidateLine.Y1;
                    double x3 = candidateLine.X2;
                    double y3 = candidateLine.Y2;

                    // Check if the candidate line can be connected to the current line
                    if (Math.Abs(x2 - x1) <= tolerance && Math.Abs(y2 - y1) <= tolerance)
                    {
                        sortedLines.Add(candidateLine);
                        currentLine = candidateLine;
                        foundConnection = true;


                        index = i;
                        break;
                    }

                    if (Math.Abs(x2 - x3) <= tolerance && Math.Abs(y2 - y3) <= tolerance)
                    {
                        // A candidate that ends at the chain's end is reversed in place, start and
                        // end swapped, so the next search follows its new X2, Y2. Example with
                        // tolerance 0.1: a chain ending at (10,0) and candidate (20,0)-(10.05,0)
                        // differ by 0.05 at the candidate's end, so it becomes (10.05,0)-(20,0).
                        candidateLine.X2 = x1;
                        candidateLine.Y2 = y1;
                        candidateLine.X1 = x3;
                        candidateLine.Y1 = y3;


                        sortedLines.Add(candidateLine);
                        currentLine = candidateLine;
                        foundConnection = true;


                        index = i;
                        break;
                    }
                }

                if (foundConnection)
                {
                    // The matched line is removed after the scan, because removing it inside the
                    // for loop would shift the indices being walked.
                    unsortedLines.RemoveAt(index);
                }
                else
                {
                    // No further connections can be found
                    break;
                }
            }

            return sortedLines;
        }

        /// <summary>
        /// Returns true when both the X and the Y differences are within the tolerance, which is a
        /// square window rather than a circle. For example, (0,0) and (0.1,0.1) count as close at
        /// 0.1 even though they are about 0.14 apart.
        /// </summary>
        private bool IsCloseToPoint(Point p1, Point p2, double tolerance)
        {
            return Math.Abs(p1.X - p2.X) <= tolerance && Math.Abs(p1.Y - p2.Y) <= tolerance;
        }

        public static List<(double, double, double, double)> SortCoordinates(List<(double, double, double, double)> lines, bool showUnattached)
        {
            // Maps each line index to its two endpoints, so the endpoint tests can use
            // List.Contains with tuple equality.
            Dictionary<int, List<(double, double)>> dict = new Dictionary<int, List<(double, double)>>();
            for (int i = 0; i < lines.Count; i++)
            {
                double x1 = lines[i].Item1, y1 = lines[i].Item2;
                double x2 = lines[i].Item3, y2 = lines[i].Item4;
                dict[i] = new List<(double, double)>
                {
                    (x1, y1),
                    (x2, y2)
                };
            }

            List<int> traversedLines = new List<int> { 0 };
            List<int> unAttachedLines = new List<int>();

            while (traversedLines.Count < lines.Count)
            {
                bool foundMatch = false;
                // Each pass compares every untraversed line with the last chained line, which
                // changes as matches are added, so a single pass can chain several lines. A pass
                // that adds nothing ends the walk, and in the worst case the work grows roughly
                // with the cube of the line count.
                for (int i = 1; i < lines.Count; i++)
                {
                    if (!traversedLines.Contains(i))
                    {
                        // Check last line segment
                        List<(double, double)> lastLine = dict[traversedLines[traversedLines.Count - 1]];
                        List<(double, double)> currentLine = dict[i];

                        // A candidate matches when it contains either endpoint of the last chained
                        // line exactly, whichever way round it is stored.
                        if (currentLine.Contains(lastLine[0]) || currentLine.Contains(lastLine[1]))
                        {
                            traversedLines.Add(i);
                            foundMatch = true;
                        }
                        else if (IsCloseToPoint(currentLine[0], dict[traversedLines[traversedLines.Count - 1]][0]))
                        {
                            traversedLines.Add(i);
                            foundMatch = true;
                        }
                    }
                }


                if (!foundMatch)
                    break;
            }

            List<(double, double, double, double)> sortedLines = new List<(double, double, double, double)>();
            foreach (int i in traversedLines)
            {
                sortedLines.Add(lines[i]);
            }

            if (showUnattached)
            {
                foreach ((double, double, double, double) l in lines)
                {
                    // Contains compares by value, so a line equal to one already in the result is
                    // not added a second time.
                    if (!sortedLines.Contains(l))
                        sortedLines.Add(l);
                }
            }

            return sortedLines;
        }

        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines(List<(double, double, double, double)> lines)
        {
            Dictionary<int, List<(double, double)>> dict = new Dictionary<int, List<(double, double)>>();
            for (int i = 0; i < lines.Count; i++)
            {
                double x1 = lines[i].Item1, y1 = lines[i].Item2;
                double x2 = lines[i].Item3, y2 = lines[i].Item4;
                dict[i] = new List<(double, double)>
                {
                    (x1, y1),
                    (x2, y2)
                };
            }

            List<int> traversedLines = new List<int> { 0 };
            List<int> unAttachedLines = new List<int>();

            while (traversedLines.Count < lines.Count)
            {
                bool foundMatch = false;
                for (int i = 1; i < lines.Count; i++)
                {
                    if (!traversedLines.Contains(i))
                    {
                        // Check last line segment
                        List<(double, double)> lastLine = dict[traversedLines[traversedLines.Count - 1]];
                        List<(double, double)> currentLine = dict[i];

                        if (currentLine.Contains(lastLine[0]) || currentLine.Contains(lastLine[1]))
                        {
                            traversedLines.Add(i);
                            foundMatch = true;
                        }
                        else if (IsCloseToPoint1(currentLine[0], dict[traversedLines[traversedLines.Count - 1]][0]))
                        {
                            traversedLines.Add(i);
                            foundMatch = true;
                        }
                    }
                }

                if (!foundMatch)
                    break;
            }

            List<(double, double, double, double)> attachedLines = new List<(double, double, double, double)>();
            List<(double, double, double, double)> unattachedLines = new List<(double, double, double, double)>();
            foreach (int i in traversedLines)
            {
                if (!attachedLines.Contains(lines[i]))
                    attachedLines.Add(lines[i]);
            }
            foreach ((double, double, double, double) l in lines)
            {
                if (!attachedLines.Contains(l))
                    unattachedLines.Add(l);
            }
            // lns gathers the unattached lines that touch an attached line; removing them
            // afterwards avoids changing unattachedLines while it is being enumerated.
            List<(double, double, double, double)> lns = new List<(double, double, double, double)>();
            foreach ((double, double, double, double) a1 in unattachedLines)
            {
                foreach ((double, double, double, double) a2 in attachedLines)
                {
                    bool found = false;
                    // The pairings are start-start, end-end, attached start to unattached end, and
                    // attached end to unattached start. Only the last also checks lns, so a line
                    // can be listed more than once; List.Remove returns false once the line is
                    // already gone.
                    if ((a2.Item1 == a1.Item1 && a2.Item2 == a1.Item2) ||
                        (a2.Item3 == a1.Item3 && a2.Item4 == a1.Item4) ||
                        (a2.Item1 == a1.Item3 && a2.Item2 == a1.Item4) ||
                        ((a2.Item3 == a1.Item1 && a2.Item4 == a1.Item2) && !lns.Contains(a1)))
                        found = true;
                    if (found)
                        lns.Add(a1);
                }
            }
            if (lns.Count > 0)
            {
                foreach ((double, double, double, double) a3 in lns)
                {
                    unattachedLines.Remove(a3);
                }
            }
            return (unattachedLines, attachedLines);
        }

        /// <summary>
        /// Groups lines into connected components of a graph whose edges are the pairs LinesConnect
        /// accepts. A component holding one line is unattached, and every line of a larger
        /// component is attached. Building the graph tests every ordered pair, so n lines cost
        /// n(n-1) LinesConnect calls.
        /// </summary>
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines2(List<(double, double, double, double)> lines)
        {
            Dictionary<int, List<int>> lineGraph = new Dictionary<int, List<int>>();
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && LinesConnect(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            List<List<int>> connectedComponents = new List<List<int>>();
            // One visited flag per line, all false at the start and shared across DFS calls, so a
            // line already placed in a component does not start another.
            List<bool> visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!visited[i])
                {
                    List<int> component = new List<int>();
                    DFS(i, component, visited, lineGraph);
                    connectedComponents.Add(component);
                }
            }

            List<(double, double, double, double)> unattachedLines = new List<(double, double, double, double)>();
            List<(double, double, double, double)> attachedLines = new List<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                // A one-line component is a line that gathered no other line into its group.
                if (component.Count == 1)
                {
                    unattachedLines.Add(lines[component[0]]);
                }
                else
                {
                    foreach (int index in component)
                    {
                        attachedLines.Add(lines[index]);
                    }
                }
            }

            return (unattachedLines, attachedLines);
        }

        /// <summary>
        /// Builds the same components as GetUnattachedLines2, but each multi-line component passes
        /// its lines through Distinct, so a tuple repeated within one component is listed as
        /// attached once.
        /// </summary>
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines3(List<(double, double, double, double)> lines)
        {
            Dictionary<int, List<int>> lineGraph = new Dictionary<int, List<int>>();
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && LinesConnect(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            List<List<int>> connectedComponents = new List<List<int>>();
            List<bool> visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!visited[i])
                {
                    List<int> component = new List<int>();
                    DFS(i, component, visited, lineGraph);
                    connectedComponents.Add(component);
                }
            }

            List<(double, double, double, double)> unattachedLines = new List<(double, double, double, double)>();
            List<(double, double, double, double)> attachedLines = new List<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                if (component.Count == 1)
                {
                    unattachedLines.Add(lines[component[0]]);
                }
                else
                {
                    List<(double, double, double, double)> tempList = component.Select(index => lines[index]).Distinct().ToList();
                    attachedLines.AddRange(tempList); // Add distinct records to attachedLines
                }
            }

            return (unattachedLines, attachedLines);
        }


        /// <summary>
        /// This is the variant ShowLinesInLineGroup uses: the graph is built with LinesConnect1 and
        /// traversed with DFS1, and attached lines are gathered in a HashSet, so duplicate tuples
        /// across all components appear once. An empty input gives two empty lists.
        /// </summary>
        public static (List<(double, double, double, double)>, List<(double, double, double, double)>) GetUnattachedLines4(List<(double, double, double, double)> lines)
        {
            Dictionary<int, List<int>> lineGraph = new Dictionary<int, List<int>>();
            for (int i = 0; i < lines.Count; i++)
            {
                lineGraph[i] = new List<int>();
                for (int j = 0; j < lines.Count; j++)
                {
                    if (i != j && LinesConnect1(lines[i], lines[j]))
                    {
                        lineGraph[i].Add(j);
                    }
                }
            }

            List<List<int>> connectedComponents = new List<List<int>>();
            List<bool> visited = new List<bool>(new bool[lines.Count]);

            for (int i = 0; i < lines.Count; i++)
            {
                if (!visited[i])
                {
                    List<int> component = new List<int>();
                    DFS1(i, component, visited, lineGraph);
                    connectedComponents.Add(component);
                }
            }

            List<(double, double, double, double)> unattachedLines = new List<(double, double, double, double)>();
            HashSet<(double, double, double, double)> attachedLinesSet = new HashSet<(double, double, double, double)>();

            foreach (var component in connectedComponents)
            {
                if (component.Count == 1)
                {
                    unattachedLines.Add(lines[component[0]]);
                }
                else
                {
                    foreach (int index in component)
                    {
                        attachedLinesSet.Add(lines[index]);
                    }
                }
            }

            // Unattached lines keep input order, while this list follows the HashSet's enumeration
            // order, which is not guaranteed to be insertion order.
            List<(double, double, double, double)> attachedLines = attachedLinesSet.ToList();

            return (unattachedLines, attachedLines);
        }

        /// <summary>
        /// Clears modifier flags when the key is released: left Shift clears both shift flags, and
        /// either Ctrl key clears CTRLButtonPressed. Right Shift is not handled, and any exception
        /// is swallowed.
        /// </summary>
        private void Grid_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.Key)
                {
                    case Key.LeftShift:
                        LeftShiftButtonPressed = false;
                        _LeftShiftDown = false;
                        break;
                    case Key.LeftCtrl:
                    case Key.RightCtrl:
                        CTRLButtonPressed = false;
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Sends a wheel step to whichever view is visible. The 2D scroller zooms through Zoom; the
        /// 3D grid rotates the camera 5 degrees per step while left Shift is flagged and otherwise
        /// dollies it. Exceptions are swallowed, and that includes a Delta of 0, where the integer
        /// division throws DivideByZeroException and nothing changes.
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (SitePlan2DScroller.Visibility == Visibility.Visible)
                {
                    // e.Delta and Math.Abs(e.Delta) are ints, so the division gives 1 or -1: a
                    // forward step such as Delta 120 uses ZoomFactor, and a backward step uses its
                    // reciprocal.
                    double zoomF = (e.Delta / Math.Abs(e.Delta)) == 1 ? ZoomFactor : 1 / ZoomFactor;
                    Zoom(zoomF, e);
                }
                else if (SitePlan3DHostingGrid.Visibility == Visibility.Visible)
                {
                    if (LeftShiftButtonPressed)
                    {
                        // Only the sign of Delta matters, so a fast scroll with a large Delta
                        // still turns the camera by 5 degrees per event.
                        if (e.Delta > 0)
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(5);
                        }
                        else
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                        }
                    }
                    else
                    {
                        // Forward steps scale the distance by _zoomFactor3D and backward steps by
                        // its reciprocal, and an orthographic camera's width also changes by 10 in
                        // the matching direction, so one step in and one step out cancel for both.
                        double zoomFactor = 1;
                        if ((e.Delta / Math.Abs(e.Delta)) == 1)
                        {
                            zoomFactor = _zoomFactor3D;
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                                SitePlanViewport3D.CameraWidth -= 10;
                        }
                        else
                        {
                            zoomFactor = (1 / _zoomFactor3D);
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
                                SitePlanViewport3D.CameraWidth += 10;
                        }

                        // The distance is multiplied by the factor for both camera types; only the
                        // orthographic camera also has its width adjusted above.
                        SitePlanViewport3D.CameraDistance *= zoomFactor;
                    }
                }
            }
            catch { }
        }

    }
}
