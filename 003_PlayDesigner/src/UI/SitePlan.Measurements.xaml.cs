/*
 * Snapping, measuring and formatting helpers for the site plan window, together with its
 * mouse-wheel, selection, text and leader handlers. The measuring methods turn canvas distances
 * into inches by multiplying by _SketchScale, then format them as feet-inches, whole inches or
 * meters. Snap methods compare a point with shape endpoints or footing holes inside a square box
 * of half-width radius. Area measurement can also draw temporary shapes onto the SitePlan2D
 * canvas. Wheel input zooms the 2D canvas or zooms and rotates the SitePlanViewport3D camera,
 * depending on which view is visible.
 */
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Path = System.Windows.Shapes.Path;
using Size = System.Windows.Size;
using Vector = System.Windows.Vector;

using Microsoft.Win32;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the first direct child of the 3D viewport that is a Component3D with the given
        /// ID, or null when the viewport is empty or nothing matches.
        /// </summary>
        private Component3D GetComponent3DFromID(Guid id)
        {
            if (SitePlanViewport3D.Children.Count > 0)
            {
                // Only top-level Visual3D children are searched; a component nested inside another
                // visual is not found.
                IEnumerable<Component3D> components = from Visual3D comp in SitePlanViewport3D.Children where comp is Component3D && (comp as Component3D).ID == id select comp as Component3D;
                // DefaultIfEmpty turns an empty result into a single null entry, so First() below
                // returns null instead of throwing.
                components = components.DefaultIfEmpty();
                if (components.First() != null)
                {
                    return components.First() as Component3D;
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Scans every footing hole in every inner dictionary and returns the coordinates of the
        /// last hole whose square box of half-width radius contains start.
        /// </summary>
        private Point GetClosestFootingPoint(Point start, double radius)
        {
            // This sentinel is what comes back when no hole lies within range of start.
            Point endSnap = new Point(9999, 9999);

            foreach (Dictionary<int, XYD> dict in _FootingHoleDictionary.Values)
            {
                foreach (XYD xyd in dict.Values)
                {
                    // The box test is inclusive on all four edges, so a point exactly radius away
                    // along an axis still snaps.
                    if (start.X >= xyd.X - radius && start.X <= xyd.X + radius && start.Y >= xyd.Y + -radius && start.Y <= xyd.Y + radius)
                    {
                        endSnap = new Point(xyd.X, xyd.Y);
                    }
                    else if (start.X >= xyd.X - radius && start.X <= xyd.X + radius && start.Y >= xyd.Y - radius && start.Y <= xyd.Y + radius)
                    {
                        start = new Point(xyd.X, xyd.Y);
                    }
                }
            }

            // A later hole overwrites an earlier match, so with two holes in range the one reached
            // last in dictionary order wins.
            return endSnap;
        }

        /// <summary>
        /// Returns the first vertex or endpoint of the shape that lies within radius of pt on both
        /// axes, or pt unchanged when nothing is close or the child is of another type.
        /// </summary>
        private Point GetSnapPoint(object child, double radius, Point pt)
        {
            if (child is Polygon)
            {
                Polygon poly = child as Polygon;
                foreach (Point p in poly.Points)
                {
                    // Polygon points are local to the shape, so the Margin's Left and Top offsets
                    // are added to compare and snap in canvas coordinates; for a point (5,5) with
                    // Margin (100,50), the target is (105,55).
                    if (pt.X >= p.X + poly.Margin.Left - radius && pt.X <= p.X + poly.Margin.Left + radius && pt.Y >= p.Y + poly.Margin.Top - radius && pt.Y <= p.Y + poly.Margin.Top + radius)
                    {
                        pt = new Point(p.X + poly.Margin.Left, p.Y + poly.Margin.Top);
                        Console.WriteLine(String.Format("Snapping to {0},{1}", pt.X, pt.Y));
                        return pt;
                    }
                }
            }
            else if (child is Line)
            {
                Line line = child as Line;
                // The X1,Y1 end is tested before X2,Y2, so when both ends fall within radius the
                // first end is chosen.
                if (pt.X >= line.X1 + line.Margin.Left - radius && pt.X <= line.X1 + line.Margin.Left + radius && pt.Y >= line.Y1 + line.Margin.Top - radius && pt.Y <= line.Y1 + line.Margin.Top + radius)
                {
                    pt = new Point(line.X1 + line.Margin.Left, line.Y1 + line.Margin.Top);
                    Console.WriteLine(String.Format("Snapping to {0},{1}", pt.X, pt.Y));
                    return pt;
                }
                // Same offset rule as the polygon case: line coordinates plus the Margin give the
                // canvas position.
                if (pt.X >= line.X2 + line.Margin.Left - radius && pt.X <= line.X2 + line.Margin.Left + radius && pt.Y >= line.Y2 + line.Margin.Top - radius && pt.Y <= line.Y2 + line.Margin.Top + radius)
                {
                    pt = new Point(line.X2 + line.Margin.Left, line.Y2 + line.Margin.Top);
                    Console.WriteLine(String.Format("Snapping to {0},{1}", pt.X, pt.Y));
                    return pt;
                }
            }
            else if (child is Path)
            {
                Path path = child as Path;
                // Path coordinates are used as they are, with no Margin offset added, unlike the
                // polygon and line cases.
                foreach (PathFigure pf in (path.Data as PathGeometry).Figures)
                {
                    Point start = pf.StartPoint;
                    // The end point is read from the last two numeric fields of the figure's text
                    // form. It depends on that text ending in x,y. If parsing fails, TryParse
                    // leaves 0, so the end point becomes (0,0).
                    List<string> list = pf.ToString().Split(new char[] { ',', ' ', 'M', 'L', 'C', 'Q', 'A', 'z' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    Double.TryParse(list[list.Count - 2], out double xParsed);
                    Double.TryParse(list[list.Count - 1], out double yParsed);
                    Point end = new Point(xParsed, yParsed);
                    // The start of a figure is tested before its end, and the first figure with a
                    // close point ends the search.
                    if (pt.X >= start.X - radius && pt.X <= start.X + radius && pt.Y >= start.Y - radius && pt.Y <= start.Y + radius)
                    {
                        pt = new Point(start.X, start.Y);
                        Console.WriteLine(String.Format("Snapping to {0},{1}", pt.X, pt.Y));
                        return pt;
                    }
                    else if (pt.X >= end.X - radius && pt.X <= end.X + radius && pt.Y >= end.Y - radius && pt.Y <= end.Y + radius)
                    {
                        pt = new Point(end.X, end.Y);
                        Console.WriteLine(String.Format("Snapping to {0},{1}", pt.X, pt.Y));
                        return pt;
                    }
                }

            }

            // Reached when no vertex or endpoint was close enough, so the caller's point comes
            // back unchanged.
            return pt;
        }
        #region Measure Pane

        /// <summary>
        /// Divides the Euclidean length by scale, and by _SketchScale when scale is zero; from
        /// (0,0) to (3,4) with scale 2 this gives 5 / 2 = 2.5.
        /// </summary>
        private double GetDistance(double x1, double y1, double x2, double y2, double scale)
        {
            if (scale != 0)
                return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / scale;
            else return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / _SketchScale;
        }

        /// <summary>
        /// Unlike the overload above, this one multiplies by scale: from (0,0) to (3,4) with scale
        /// 2 it gives 10.
        /// </summary>
        private double GetDistance(Point Pt1, Point Pt2, double scale)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scale;
        }

        /// <summary>
        /// Multiplies the canvas length by _SketchScale, giving inches; the point-based measurement
        /// formatters below build on this.
        /// </summary>
        private double GetDistance(Point Pt1, Point Pt2)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * _SketchScale;
        }

        /// <summary>
        /// 2D cross product of two vectors; for consecutive polygon vertices it is twice the signed
        /// area of the triangle they form with the origin.
        /// </summary>
        private static double GetDeterminant(double x1, double y1, double x2, double y2)
        {
            return x1 * y2 - x2 * y1;
        }
        /// <summary>
        /// Area by the shoelace sum over consecutive vertex pairs, which expects the last vertex to
        /// repeat the first. When showFill is set it also adds temporary polygons to SitePlan2D.
        /// </summary>
        private static double GetArea(IList<Vertex> vertices, PanelControl2D SitePlan2D, bool singleSelection, bool showFill)
        {
            //the Area in the given measurement:
            double AreaSize = 0;

            //Conversion from metric to given measurement (Example: 0.3048 to Feet):
            double MeasurementConverter = 1;

            //No Vertices No Area Based Calculations!
            if (vertices.Count < 4)
            {
                // Fewer than four vertices, counting the repeated closing vertex, means fewer than
                // three distinct corners, so there is no area.
                return 0;
            }
            else
            {
                #region Area Calculation
                //Shoelace Theory
                bool shoelaceTheory = true;

                if (!shoelaceTheory)
                {
                    double add = 0;

                    for (int i = 1; i < vertices.Count; i++)
                    {
                        double determinanant = GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y);
                        add += determinanant;
                    }

                    AreaSize = (int)(add) / 2 * MeasurementConverter;
                }
                else
                {
                    double xSum = 0;

                    double maxValueX = 9999999;
                    double minValueX = 0;
                    double maxValueY = 9999999;
                    double minValueY = 0;

                    foreach (Vertex vertex in vertices)
                    {
                        if (vertex == vertices.Last())
                        {

                        }
                        else
                        {
                            if (vertex.X < maxValueX)
                            {
                                maxValueX = vertex.X;
                            }
                            if (vertex.X > minValueX)
                            {
                                minValueX = vertex.X;
                            }
                            if (vertex.Y < maxValueY)
                            {
                                maxValueY = vertex.Y;
                            }
                            if (vertex.Y > minValueY)
                            {
                                minValueY = vertex.Y;
                            }
                        }
                    }

                    // The sum has no wrap-around term from the last vertex back to the first, so
                    // the list must be closed. For the square (0,0),(10,0),(10,10),(0,10),(0,0)
                    // the determinants are 0, 100, 100, 0, giving 200.
                    for (int i = 1; i < vertices.Count; i++)
                    {
                        double determinanant = GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y);
                        xSum += determinanant;
                    }

                    // The sum is truncated to an int and halved by integer division, so 200 gives
                    // 100 and 201 also gives 100. The sign follows the winding order of the
                    // vertices.
                    AreaSize = (int)(xSum) / 2 * MeasurementConverter;
                }
                #endregion

                #region Fill
                // Drawing happens after the area is computed, and the same value is returned
                // whether or not anything is drawn.
                if (showFill)
                {
                    //Polygon Fill!
                    Polygon polygon = new Polygon() { Tag = "TEMP" };
                    polygon.Stroke = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
                    polygon.Fill = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
                    polygon.StrokeThickness = 0;
                    polygon.HorizontalAlignment = HorizontalAlignment.Left;
                    polygon.VerticalAlignment = VerticalAlignment.Center;

                    // Create a collection of points for a polygon
                    PointCollection polygonPoints = new PointCollection();

                    // The vertex that compares equal to the last one is skipped, so the closing
                    // point is neither drawn as a marker nor added to the fill polygon twice.
                    foreach (Vertex vertex in vertices)
                    {
                        if (vertex == vertices.Last())
                        {
                            //don't add points
                        }
                        else
                        {
                            polygonPoints.Add(new Point(vertex.X, vertex.Y));

                            // A polygon whose three points all sit on the vertex, with stroke
                            // thickness 3, shows up as a small dot; its tooltip gives the vertex's
                            // truncated coordinates.
                            Polygon midPointPolygon = new Polygon() { Tag = "TEMP" };
                            midPointPolygon.Stroke = Brushes.DeepSkyBlue;
                            midPointPolygon.StrokeThickness = 3.0;
                            midPointPolygon.HorizontalAlignment = HorizontalAlignment.Left;
                            midPointPolygon.VerticalAlignment = VerticalAlignment.Center;
                            // Each of these markers is tagged "TEMP", like the fill polygon.
                            midPointPolygon.Points = new PointCollection() { new Point(vertex.X, vertex.Y), new Point(vertex.X, vertex.Y), new Point(vertex.X, vertex.Y) }; ;
                            midPointPolygon.ToolTip = String.Format("{0}, {1}", Math.Truncate(vertex.X), Math.Truncate(vertex.Y));
                            SitePlan2D.Children.Add(midPointPolygon);
                        }
                    }

                    // Set Polygon.Points properties
                    polygon.Points = polygonPoints;
                    // Add Polygon to the Canvas
                    polygon.Opacity = .4;
                    // The fill is added after the vertex markers, so at the same ZIndex it is
                    // drawn above them at 0.4 opacity.
                    SitePlan2D.Children.Add(polygon);
                }
                #endregion

                return AreaSize;
            }
        }
        /// <summary>
        /// Plain Euclidean length in canvas units with no scale applied, unlike GetDistance.
        /// </summary>
        private static double GetDist(Point point1, Point point2)
        {
            double dx = point2.X - point1.X;
            double dy = point2.Y - point1.Y;

            return Math.Sqrt(dx * dx + dy * dy);
        }
        /// <summary>
        /// Heron's formula: with sides 3, 4 and 5, s = 6 and the area is sqrt(6 * 3 * 2 * 1) = 6.
        /// </summary>
        private static double GetTriangleArea(double a, double b, double c)
        {
            double s = (a + b + c) / 2;
            // When the three lengths cannot form a triangle the product is negative and Math.Sqrt
            // returns NaN.
            return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
        }

        /// <summary>
        /// Rounds the scaled distance to whole inches, then splits it into feet and remaining
        /// inches. With XYDistance 10 and _SketchScale 7.5, the 75 inches become 6 feet and 3
        /// inches.
        /// </summary>
        private string GetArchMeasurementFromDistance1(double XYDistance, int digits)
        {
            //Get's our distance from XYDistance
            double distance = Math.Round(XYDistance * _SketchScale, 0);

            //Next, get feet!
            double feet = Math.Truncate(distance / 12);

            //Find inches
            double inches = Math.Round(distance - (feet * 12), 0);

            //Convert the distance back to metric (meters):
            double metricsize = Math.Round(((feet * 12) + inches) * .0254, digits);

            // The result has a trailing space and uses current-culture number formatting, for
            // example "6'-3\" ".
            return feet.ToString() + @"'-" + inches.ToString() + '"' + " ";
        }

        private string GetArchMeasurementFromDistance(double XYDistance, int digits, bool isSigned = true)
        {
            bool isNegative = isSigned && XYDistance < 0;
            // With isSigned false the raw value is used, isNegative stays false and no sign is
            // added in front.
            double distanceMagnitude = isSigned ? Math.Abs(XYDistance) : XYDistance;
            
            // Convert to inches
            double inches = distanceMagnitude * _SketchScale;
            
            // Calculate feet and remaining inches
            double feet = Math.Truncate(inches / 12);
            double remainingInches = inches - (feet * 12);
            // Round remaining inches to 0 decimal places
            remainingInches = Math.Round(remainingInches, 0);
            
            // Handle rounding edge case (e.g., 11.5" → 12")
            if (remainingInches >= 12)
            {
                feet += 1;
                remainingInches = remainingInches - 12;
            }
            
            // Format feet and inches with 0 decimal places
            string feetStr = feet.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            // Rounding can make the remainder 12, which the check above carries into feet: 23.6
            // inches gives 1 foot plus 11.6, which rounds to 12, and the output becomes "2'-0\"".
            string inchesStr = remainingInches.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            
            // Return formatted string with "-" sign if negative
            return (isNegative ? "-" : "") + feetStr + "'-" + inchesStr + "\"";
        }

        /// <summary>
        /// Scaled distance rounded to whole inches, formatted with the current culture; digits is
        /// not used.
        /// </summary>
        private string GetInchesFromDistance1(double XYDistance, int digits)
        {
            return Math.Round(XYDistance * _SketchScale, 0).ToString() + '"';
        }

        private string GetInchesFromDistance(double XYDistance, int digits, bool isSigned = true)
        {
            bool isNegative = isSigned && XYDistance < 0;
            double distanceMagnitude = isSigned ? Math.Abs(XYDistance) : XYDistance;
            
            // Math.Round uses banker's rounding by default, so 28.5 becomes 28 and 29.5 becomes
            // 30.
            double inches = Math.Round(distanceMagnitude * _SketchScale, 0);
            string inchesStr = inches.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            
            return (isNegative ? "-" : "") + inchesStr + "\"";
        }

        /// <summary>
        /// Feet-inches text between two points; GetDistance already returns inches. A distance of
        /// 150.4 gives 150, which is 12 feet, then 6.4 rounds to 6, so the result is "12'-6\" ".
        /// </summary>
        private string GetArchMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
        {
            double distance = GetDistance(Pt1, Pt2);

            //Next, get feet!
            double feet = Math.Round(distance, 0);
            // Rounding before the division makes 143.6 count as 12 feet with the remaining inches
            // rounding to zero, instead of 11 feet 12 inches.
            feet = Math.Truncate(feet / 12);

            //Find inches
            double inches = Math.Round(distance - (feet * 12), 0);

            //Convert the distance back to metric (meters):
            double metricsize = Math.Round(((feet * 12) + inches) * .0254, 1);

            // The result has the same trailing space as GetArchMeasurementFromDistance1.
            return feet.ToString() + @"'-" + inches.ToString() + '"' + " ";
        }

        private double GetDistanceFromPoints(Point Pt1, Point Pt2, int digits)
        {
            // GetDistance already multiplies by _SketchScale, so its inches are divided by 12 to
            // get feet.
            double distance = GetDistance(Pt1, Pt2) / 12;
            // With digits 2, an inch distance of 150 gives 12.5 feet.
            return Math.Round(distance, digits);
        }

        /// <summary>
        /// Meters between two points, built from the whole feet and whole inches, so the value
        /// follows the rounded inch count. A distance of 150.4 gives 12 feet 6 inches, which is 150
        /// × 0.0254 = 3.81 meters.
        /// </summary>
        private string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
        {
            //We are going to convert decimal to arch then to metric!
            double distance = GetDistance(Pt1, Pt2);

            //Distance in inches, lets get it down to feet:
            double feet = Math.Round(distance, 0);
            // Same rounding before truncation as GetArchMeasurementFromPoints, so both formats
            // agree on the inch count.
            feet = Math.Truncate(feet / 12);

            //Find inches
            double inches = Math.Round(distance - (feet * 12), 0);

            //Convert the distance back to metric (meters):
            double metricsize = Math.Round(((feet * 12) + inches) * .0254, digits);

            // Current-culture ToString, so the decimal separator follows the machine's culture.
            return metricsize.ToString() + "m";
        }

        /// <summary>
        /// Takes XYDistance as inches with no _SketchScale applied. A value of 39.4 gives 3 feet 3
        /// inches, which is 39 × 0.0254 = 0.9906, so digits 2 gives "0.99m".
        /// </summary>
        private string GetMetricMeasurementFromDistance1(double XYDistance, int digits)
        {
            //We are going to convert decimal to arch then to metric!

            //Distance in inches, lets get it down to feet:
            double feet = Math.Round(XYDistance, 0);
            // Rounding first lets a value just under a foot boundary count as the next whole foot.
            feet = Math.Truncate(feet / 12);

            //Find inches
            double inches = Math.Round(XYDistance - (feet * 12), 0);

            //Convert the distance back to metric (meters):
            double metricsize = Math.Round(((feet * 12) + inches) * .0254, digits);

            // The digits argument sets the meter precision here, and the number uses the current
            // culture.
            return metricsize.ToString() + "m";
        }

        private string GetMetricMeasurementFromDistance(double XYDistance, int digits, bool isSigned = true)
        {
            bool isNegative = isSigned && XYDistance < 0;
            // The sign is taken off before formatting and added back as a prefix, so the number
            // itself is always formatted from a non-negative value when isSigned is true.
            double distanceMagnitude = isSigned ? Math.Abs(XYDistance) : XYDistance;
            
            // Convert to inches
            double inches = distanceMagnitude * _SketchScale;
            
            // Convert to meters (1 inch = 0.0254 meters)
            double metersValue = Math.Round(inches * .0254, digits);
            
            // Format to prevent scientific notation
            string metersStr = metersValue.ToString("0." + new string('#', digits), System.Globalization.CultureInfo.InvariantCulture);
            
            // Trim trailing zeros and trailing decimal point if present
            if (metersStr.Contains(".")) metersStr = metersStr.TrimEnd('0').TrimEnd('.');
            
            // Return formatted string with "-" sign if negative
            return (isNegative ? "-" : "") + metersStr + "m";
        }

        #endregion Measure Pane

        /// <summary>
        /// Builds a readable footing description. EventFooting and EventFooting24 are shortened to
        /// EF12 and EF24, and post families get only the size line, while others also get the
        /// angle, support length and surface-mount part lines.
        /// </summary>
        private string GetFootingInformation(FootingPoint fp, string Family)
        {
            string footingInfo = string.Empty;
            string footingType = fp.FootingType;

            // The comparisons are exact and case-sensitive; any other footing type is printed as
            // stored.
            if (footingType == "EventFooting")
                footingType = "EF12";
            if (footingType == "EventFooting24")
                footingType = "EF24";

            string SMQty = "0";
            // A part number other than "None" with a quantity of "0" is reported as quantity 1; in
            // every other case the stored quantity is shown unchanged.
            if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0")
                SMQty = "1";
            else
                SMQty = fp.SM_Qty;

            // A family is treated as a post when its upper-cased name contains "POSTS" or equals
            // "POST INSERTABLE".
            if (Family.ToUpper().Contains("POSTS") || Family.ToUpper() == "POST INSERTABLE")
            {
                footingInfo += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\")", footingType,
                    fp.FootingWidth, fp.FootingLength, fp.FootingDepth);
            }
            else
            {
                footingInfo += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}",
                    footingType, fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingAngle);
                // Support length is added only when it is not the text "0". Either branch ends the
                // line with a newline so the surface-mount text starts on its own line.
                if (fp.SupportLength != "0")
                    footingInfo += string.Format(", Support Length: {0}\"\n", fp.SupportLength);
                else
                    footingInfo += string.Format("\n");

                // Example output: "EF12, Footing Size (W: 12\" x L: 12\" x D: 24\"), Footing
                // Angle: 0" on one line, then the part number line, then the description and
                // quantity line.
                footingInfo += string.Format("SurfaceMount Part Number: {0}\nDescription: {1}  Qty: {2}", fp.SM_PartNumber,
                    fp.SM_Description, SMQty);
            }
            return footingInfo;
        }

        /// <summary>
        /// Maps each top-level Component2D whose Content is a non-empty Canvas to its direct child
        /// Component2D items. Only children whose FileName is neither empty nor "---" are kept.
        /// </summary>
        private Dictionary<Component2D, List<Component2D>> GetComponent2DFromStructures()
        {
            Dictionary<Component2D, List<Component2D>> structureDictionary = new Dictionary<Component2D, List<Component2D>>();

            foreach (UIElement element in SitePlan2D.Children)
            {
                if (element is Component2D)
                {
                    if ((element as Component2D).Content is Canvas)
                    {
                        if (((element as Component2D).Content as Canvas).Children.Count > 0)
                        {
                            Component2D structure = (element as Component2D);
                            Canvas structureParent = structure.Content as Canvas;

                            foreach (object child in structureParent.Children)
                            {
                                if (child is Component2D)
                                {
                                    Component2D component = child as Component2D;

                                    // A structure whose children all fail this filter never gets a
                                    // key, so callers see no entry rather than an empty list.
                                    if (component.FileName != string.Empty && component.FileName != "---")
                                    {
                                        // The list is created with the first qualifying child, and
                                        // later children are appended to it.
                                        if (!structureDictionary.ContainsKey(structure))
                                            structureDictionary.Add(structure, new List<Component2D>() { component });
                                        else
                                        {
                                            structureDictionary[structure].Add(component);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return structureDictionary;
        }

        /// <summary>
        /// Converts a point from the structure's own coordinate space into SitePlan2D coordinates
        /// and rounds both axes to whole units.
        /// </summary>
        private Point GetPointRelativeToSitePlan2D(Point pt, Component2D Structure2D)
        {
            Point translate = Structure2D.TranslatePoint(pt, SitePlan2D);
            // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            return new Point(Math.Round(translate.X, 0), Math.Round(translate.Y, 0));
        }

        /// <summary>
        /// Shows the cursor position and zoom in the status labels.
        /// </summary>
        private void Update2DTelemetry(double X, double Y)
        {
            // Tag keeps the exact coordinate while Content shows it rounded, so code reading Tag
            // gets full precision.
            XPos.Tag = X;
            XPos.Content = Math.Round(X, 0);
            YPos.Tag = Y;
            YPos.Content = Math.Round(Y, 0);
            ZoomAmt.Content = Math.Round(CurrentZoomFactor, 3);
        }

        /// <summary>
        /// Wheel over the window zooms the 2D canvas when it is visible. In 3D it rotates the
        /// camera with Left Shift held, or zooms otherwise, and every exception is swallowed.
        /// </summary>
        public void Window_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            try
            {
                if (SitePlan2DScroller.Visibility == Visibility.Visible)
                {
                    // Delta is an int, so Delta / |Delta| is 1 upward and -1 downward: up zooms by
                    // ZoomFactor and down by its reciprocal. A zero Delta throws
                    // DivideByZeroException, which the empty catch absorbs.
                    double _zoomFactor = e.Delta / System.Math.Abs(e.Delta) == 1 ? ZoomFactor : 1 / ZoomFactor;
                    Zoom(_zoomFactor, e);
                }
                else if (SitePlan3DHostingGrid.Visibility == Visibility.Visible)
                {
                    #region Rotate 3D Perspective

                    // Each wheel notch rotates 5 degrees, with the direction taken from the sign
                    // of Delta.
                    if (LeftShiftButtonPressed)
                    {
                        if (e.Delta > 0)
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(5);
                        }
                        else
                        {
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                        }
                    }

                    #endregion Rotate 3D Perspective

                    #region Zoom 3D Perspective

                    else
                    {
                        double _zoomFactor = 1;

                        // Scrolling up multiplies CameraDistance by _zoomFactor3D and narrows an
                        // orthographic camera by 10 units. Scrolling down uses a fixed factor
                        // above 1 and widens it by 10.
                        if (e.Delta / System.Math.Abs(e.Delta) == 1)
                        {
                            _zoomFactor = _zoomFactor3D;
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth -= 10;
                        }
                        else
                        {
                            // Multiplying by a factor above 1 moves the camera away.
                            _zoomFactor = 1.0526315789473684;
                            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth += 10;
                        }

                        // The change is multiplicative, so repeated notches scale the distance
                        // geometrically rather than by fixed steps.
                        SitePlanViewport3D.CameraDistance *= _zoomFactor;
                    }

                    #endregion Zoom 3D Perspective
                }
            }
            catch { }
        }

        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        /// <summary>
        /// Wheel handler on the viewport itself: the same zoom as the window handler's 3D branch,
        /// but with no Shift rotation and no try/catch.
        /// </summary>
        private void SitePlanViewport3D_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            double _zoomFactor = 1;

            if (e.Delta / System.Math.Abs(e.Delta) == 1)
            {
                _zoomFactor = _zoomFactor3D;
                if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth -= 10;
            }
            else
            {
                _zoomFactor = 1.0526315789473684;
                if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic) SitePlanViewport3D.CameraWidth += 10;
            }

            SitePlanViewport3D.CameraDistance *= _zoomFactor;
        }

        /// <summary>
        /// With both mode switches off, the click is forwarded to the 3D viewport. Otherwise it
        /// toggles the glow on the first structure under the mouse.
        /// </summary>
        private void PassthroughLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) switch counts as not off
            // and the 2D branch runs.
            if (ModeSwitch2D.IsChecked == false && ModeSwitch3D.IsChecked == false)
            {
                SitePlanViewport3D.MouseDown(e);
                if (e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                }
            }
            else
            {
                // Children are visited in order, and the loop stops at the first hovered structure
                // so that overlapping structures do not all toggle.
                foreach (var child in SitePlan2D.Children)
                {
                    if (child is Component2D)
                    {
                        Component2D component = child as Component2D;
                        // Only structures whose Content is a Canvas with the mouse over it and at
                        // least one child can be toggled.
                        if (component.Content is Canvas && (component.Content as Canvas).IsMouseOver)
                        {
                            if ((component.Content as Canvas).Children.Count > 0)
                            {
                                var canvas = component.Content as Canvas;
                                // No effect means not selected: applying _GlowEffect selects it,
                                // and clearing the effect deselects it.
                                if (canvas.Effect == null)
                                {
                                    canvas.Effect = _GlowEffect;
                                    canvas.Background = Brushes.Transparent;
                                    break;
                                }
                                else
                                {
                                    canvas.Effect = null;
                                    canvas.Background = Brushes.Transparent;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Runs once for every child that is not a Component2D and comes before the
                        // hovered structure, so it can be called several times for one click.
                        UnSelectAllDrawingCanvasItems();
                    }
                }
            }
        }

        /// <summary>
        /// Turns mouse hit-testing of the text boxes in the collection on or off; with hit-testing
        /// off they cannot be clicked into.
        /// </summary>
        private void ToggleTextBoxEnable(bool isenabled, System.Windows.Controls.UIElementCollection collection, bool makeTransparent)
        {
            foreach (UIElement element in collection)
            {
                // A QuavivanTextBox is cast to TextBox below, so it has to derive from TextBox or
                // the cast gives null.
                if (element is System.Windows.Controls.TextBox || element is PlayDesigner.Utilities.QuavivanTextBox)
                {
                    (element as System.Windows.Controls.TextBox).IsHitTestVisible = isenabled;

                    if (!isenabled)
                    {
                        (element as System.Windows.Controls.TextBox).Foreground = Brushes.Black;
                    }

                    if (makeTransparent)
                    {
                        (element as System.Windows.Controls.TextBox).Foreground = Brushes.Black;
                    }
                    else
                    {
                        (element as System.Windows.Controls.TextBox).Foreground = Brushes.Black;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an editable text box over _textBorder, at its Canvas position and with its size,
        /// adds it to SitePlan2D, resets the text anchor points and gives it focus. Any exception
        /// is swallowed.
        /// </summary>
        private void StartText()
        {
            try
            {
                System.Windows.Controls.TextBox tb = new System.Windows.Controls.TextBox();
                // Canvas.Top and Canvas.Left default to NaN, so _textBorder must have them set for
                // the box to be placed where it was drawn.
                tb.SetValue(System.Windows.Controls.Canvas.TopProperty, _textBorder.GetValue(System.Windows.Controls.Canvas.TopProperty));
                tb.SetValue(System.Windows.Controls.Canvas.LeftProperty, _textBorder.GetValue(System.Windows.Controls.Canvas.LeftProperty));
                tb.Height = _textBorder.Height;
                tb.Width = _textBorder.Width;
                tb.BorderThickness = new Thickness(0.5);
                tb.BorderBrush = new SolidColorBrush(Colors.SkyBlue);
                tb.TextWrapping = TextWrapping.Wrap;
                tb.Background = Brushes.Transparent;
                // ZIndex 9999 keeps the box above the leader arrows at 9002.
                tb.SetValue(System.Windows.Controls.Panel.ZIndexProperty, 9999);
                // The LostFocus handler is attached before the box is added and focused.
                tb.LostFocus += tb_LostFocus;
                tb.FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
                tb.FontSize = _currentFontSize;
                tb.AcceptsReturn = true;
                tb.AcceptsTab = true;

                // Ensures a ContextMenu exists before CreateTextBoxContextMenu is called with the
                // box.
                if (tb.ContextMenu == null)
                    tb.ContextMenu = new System.Windows.Controls.ContextMenu();

                CreateTextBoxContextMenu(tb);

                SitePlan2D.Children.Add(tb);
                // Resetting both points to (0,0) ends the current text placement.
                _textFirstPoint = new Point(0, 0);
                _textSecondPoint = new Point(0, 0);
                // The status text is cleared only on the success path; an exception before this
                // line leaves it as it was.
                ProjectOutput.Instance.OutputStatus = string.Empty;
                tb.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Builds a leader from the two stored leader points and the current thickness and offset
        /// settings, gives it to _leaderTextBox and adds its arrow paths to SitePlan2D.
        /// </summary>
        private void StartLeader()
        {
            // The status is cleared before the try, so it is cleared even when building the leader
            // fails.
            ProjectOutput.Instance.OutputStatus = string.Empty;
            try
            {
                // All settings are copied onto the leader before it is handed to _leaderTextBox.
                LeaderInformation leader = new LeaderInformation();
                leader.BasePoint = _leaderFirstPoint;
                leader.ArrowPoint = _leaderSecondPoint;
                leader.LeaderThickness = _LeaderThickness;
                leader.ArrowThickness = _LeaderArrowThickness;
                leader.ArrowXOffset = _ArrowXOffset;
                leader.ArrowYOffset = _ArrowYOffset;
                _leaderTextBox.Leader = leader;
                // The arrow paths are read from the leader only after every property has been set.
                foreach (Path path in leader.Arrow)
                {
                    // ZIndex 9002 places the arrows above ordinary drawing items but below text
                    // boxes at 9999.
                    path.SetValue(System.Windows.Controls.Panel.ZIndexProperty, 9002);
                    SitePlan2D.Children.Add(path);
                }
            }
            catch { }
        }

        private void MainGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
