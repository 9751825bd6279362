/*
 * Handles two context-menu commands on the site plan's 2D drawing canvas and provides helpers that
 * grow a polygon outward. Each command reads the right-clicked shape from the ContextMenu's Tag.
 * It acts only when the first entry of _SelectedItems is the same kind of shape: a Polygon, Line,
 * Ellipse or arc Path. Sending to back moves the matching canvas child to index 0. The information
 * command measures the shape in inches, converts the figures to architectural feet text and
 * meters, draws "TEMP" guide lines on DrawingCanvas for polygons and lines, and shows the results
 * in a modal ScrollerMsgBox. CalcEnlargedPolygon works out a bounding box grown by an offset and
 * passes it to UpdatePolygon, which rescales the polygon's points into that box.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Collections.Generic;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
	public partial class SitePlan3D : Window, INotifyPropertyChanged
	{
        #region Event Handlers
        /// <summary>
        /// Changes the UIElement to be at the first position in the children of the canvas, making it the bottom most element.
        /// Only sends back an element of the same type as the first selected item.
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        private void SendToBack_Click(object sender, RoutedEventArgs e)
        {
            // The parent ContextMenu of the menu item holds the right-clicked shape in its Tag.
            // The four branches differ only in the shape type they test for, and a sender that
            // matches none of them does nothing.
            if (sender is MenuItem menu && menu.Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon source)
            {
                // Nothing moves unless the first selected item has the same type as the
                // right-clicked shape. First() requires _SelectedItems to hold at least one entry
                // when this runs.
                if (_SelectedItems.First() is Polygon selected)
                {
                    Polygon target = contextMenu.Tag as Polygon;

                    Polygon updateTarget = null;

                    // Tags are compared with ==, which on object is a reference comparison. The
                    // child that moves is the first canvas child of this type that holds the very
                    // same Tag instance, which need not be the menu's own element.
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Polygon polygon && polygon.Tag == target.Tag)
                        {
                            updateTarget = polygon;
                            break;
                        }
                    }

                    if (updateTarget != null)
                    {
                        // Removal must come before insertion because a UIElementCollection refuses
                        // an element that already has a parent. Index 0 is rendered first, so
                        // among children with equal Panel.ZIndex the element ends up beneath all
                        // the others.
                        DrawingCanvas.Children.Remove(updateTarget);
                        DrawingCanvas.Children.Insert(0, updateTarget);
                    }
                }

            }
            else if (sender is MenuItem menuLine && menuLine.Parent is ContextMenu contextMenuLine && contextMenuLine.Tag is Line sourceLine)
            {
                // Same Tag lookup and move to index 0 as the polygon branch, applied to Line
                // shapes.
                if (_SelectedItems.First() is Line selectedLine)
                {
                    Line targetLine = contextMenuLine.Tag as Line;

                    Line updateTarget = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Line line && line.Tag == targetLine.Tag)
                        {
                            updateTarget = line;
                            break;
                        }
                    }

                    if (updateTarget != null)
                    {
                        DrawingCanvas.Children.Remove(updateTarget);
                        DrawingCanvas.Children.Insert(0, updateTarget);
                    }
                }

            }
            else if (sender is MenuItem menuElement && menuElement.Parent is ContextMenu contextMenuElement && contextMenuElement.Tag is Ellipse sourceElement)
            {
                // Same Tag lookup and move to index 0, applied to Ellipse shapes.
                if (_SelectedItems.First() is Ellipse selectedElement)
                {
                    Ellipse targetElement = contextMenuElement.Tag as Ellipse;

                    Ellipse updateTarget = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Ellipse ellipse && ellipse.Tag == targetElement.Tag)
                        {
                            updateTarget = ellipse;
                            break;
                        }
                    }

                    if (updateTarget != null)
                    {
                        DrawingCanvas.Children.Remove(updateTarget);
                        DrawingCanvas.Children.Insert(0, updateTarget);
                    }
                }

            }
            else if (sender is MenuItem menuArc && menuArc.Parent is ContextMenu contextMenuArc && contextMenuArc.Tag is Path sourceArc)
            {
                // Same Tag lookup and move to index 0, applied to arc Path shapes.
                if (_SelectedItems.First() is Path selectedArc)
                {
                    Path targetArc = contextMenuArc.Tag as Path;

                    Path updateTarget = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Path arc && arc.Tag == targetArc.Tag)
                        {
                            updateTarget = arc;
                            break;
                        }
                    }

                    if (updateTarget != null)
                    {
                        DrawingCanvas.Children.Remove(updateTarget);
                        DrawingCanvas.Children.Insert(0, updateTarget);
                    }
                }
            }
        }

        /// <summary>
        /// This gets the information regarding a selected UIElement.
        /// Triggers a message box showing the selected UIElements information.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetInformation_Click(object sender, RoutedEventArgs e)
        {
            // Any exception in the four branches is caught below and only written to the console,
            // so a failed measurement shows no dialog.
            try
            {

                if (sender is MenuItem menu && menu.Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon source)
                {
                    string polygonName = "Unknown";

                    // This checks Count before calling First(), so an empty selection leaves the
                    // handler with no effect.
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon selected)
                    {
                        polygonName = "Polygon";
                        Polygon target = contextMenu.Tag as Polygon;

                        List<Data_Structures.Vertex> vertices = new List<Data_Structures.Vertex>();

                        // The bounds start at 10000 and 0 and are narrowed to the extreme point
                        // coordinates. They are in the polygon's own point space, before its
                        // Margin offset is applied.
                        double minX = 10000;
                        double maxX = 0;
                        double minY = 10000;
                        double maxY = 0;

                        int i = 1;

                        foreach (Point elem in target.Points)
                        {
                            if (elem.X <= minX) minX = elem.X;
                            if (elem.X > maxX) maxX = elem.X;
                            if (elem.Y <= minY) minY = elem.Y;
                            if (elem.Y > maxY) maxY = elem.Y;

                            // Vertices are numbered from 1 with Z set to 0. This list feeds both
                            // the edge loop and GetArea.
                            vertices.Add(new Data_Structures.Vertex(i, elem.X, elem.Y, 0.0));
                            i++;
                        }

                        double perimeter = 0;
                        List<string> lineLengths = new List<string>();
                        List<string> lineLengthsArch = new List<string>();
                        List<string> lineLengthsMetr = new List<string>();

                        // Edges join consecutive vertices j and j+1, so a polygon with n points
                        // yields n-1 edges, and the perimeter is the sum of their lengths.
                        for (int j = 0; j < vertices.Count - 1; j++)
                        {
                            double x = 0.0;

                            if (j + 1 <= vertices.Count - 1)
                            {
                                var startPoint = new Point(vertices[j].X, vertices[j].Y);
                                var endPoint = new Point(vertices[j + 1].X, vertices[j + 1].Y);

                                x = GetDistance(startPoint, endPoint);
                                string convertedString = StringHelper.Numbers.ConvertToArchitecturalText(x, 1d);

                                // Each edge is drawn on DrawingCanvas in DeepSkyBlue with its
                                // architectural length text and the "TEMP" marker, the same string
                                // RemoveTempElements matches elsewhere.
                                Line l = CreateLine(startPoint, endPoint, 0.3, 2.0, "TEMP", convertedString, Brushes.DeepSkyBlue, DrawingCanvas);
                            }
                            else
                            {
                                var startPoint = new Point(vertices[j].X, vertices[j].Y);
                                var endPoint = new Point(vertices[0].X, vertices[0].Y);

                                x = GetDistance(startPoint, endPoint);
                                string convertedString = StringHelper.Numbers.ConvertToArchitecturalText(x, 1d);

                                Line l = CreateLine(startPoint, endPoint, 0.3, 2.0, "TEMP", convertedString, Brushes.DeepSkyBlue, DrawingCanvas);
                            }

                            // The three lists hold the same edge as raw inches, architectural text
                            // and meters, so their entries line up index for index.
                            lineLengths.Add(x.ToString());
                            lineLengthsArch.Add(StringHelper.Numbers.ConvertToArchitecturalText(x, 1d));
                            // Inches convert to meters as x / 12 × 0.3048; for example, 120 inches
                            // is 10 feet, which gives 3.048 m. The trailing comma added here is
                            // removed again with Replace before the value is parsed below.
                            lineLengthsMetr.Add($"{x / 12.0 * 0.3048},");

                            perimeter += x;
                        }

                        // Width and length come from the X and Y extents of the points, rounded to
                        // 4 decimals. The metric pair below uses the same inches-to-meters factor.
                        var width = Math.Round(GetDistance(minX, 0, maxX, 0, 0), 4);
                        var length = Math.Round(GetDistance(0, minY, 0, maxY, 0), 4);

                        var widthMetr = Math.Round(GetDistance(minX, 0, maxX, 0, 0) / 12.0 * 0.3048, 4);
                        var lengthMetr = Math.Round(GetDistance(0, minY, 0, maxY, 0) / 12.0 * 0.3048, 4);

                        // Adding Margin.Left and Margin.Top moves the box corners from the
                        // polygon's point space into canvas space, where the polygon is placed by
                        // its margin.
                        var tl = new Point(minX + target.Margin.Left, minY + target.Margin.Top);
                        var tr = new Point(maxX + target.Margin.Left, minY + target.Margin.Top);
                        var br = new Point(maxX + target.Margin.Left, maxY + target.Margin.Top);
                        var bl = new Point(minX + target.Margin.Left, maxY + target.Margin.Top);

                        // The four sides of the bounding box are drawn as TEMP guide lines through
                        // the other CreateLine overload, which takes no length text.
                        var l1 = CreateLine(tl, tr, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // top
                        var l2 = CreateLine(tr, br, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // right
                        var l3 = CreateLine(br, bl, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // bottom
                        var l4 = CreateLine(bl, tl, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // left

                        double enlargement = 0.0;

                        // GetArea's result is divided by 144 square inches per square foot and
                        // rounded to a whole number. For example, 14400 sq in becomes 100 sq ft,
                        // and 100 × 0.09290304 gives 9.2903 m². Because enlargement is 0, it adds
                        // nothing.
                        var squareFeet = Math.Round((GetArea(vertices, SitePlan2D, true, false) / 144) + enlargement, 0);
                        var squareMeters = Math.Round(squareFeet * 0.09290304, 4);

                        string sides = string.Empty;
                        string sidesArch = string.Empty;
                        string sidesMetr = string.Empty;

                        int iter = 1;
                        // Each length in inches is rounded to 4 decimals and followed by an inch
                        // mark. The three joining loops below all follow this pattern.
                        foreach (string elem in lineLengths)
                        {
                            sides += $"{Math.Round(Convert.ToDouble(elem), 4)}\", ";
                            // After every sixth entry a newline and tabs are inserted, so long
                            // lists of sides wrap under the value column in the dialog.
                            if (iter % 6 == 0) sides += $"\n\t\t\t  "; // output 6 per line
                            iter++;
                        }
                        // This drops the trailing ", " separator. With fewer than two polygon
                        // points the list is empty, the string has length 0, Substring throws, and
                        // the outer catch absorbs the exception.
                        sides = sides.Substring(0, sides.Length - 2);

                        iter = 1;
                        foreach (string elem in lineLengthsArch)
                        {
                            sidesArch += $"{elem}, ";
                            if (iter % 6 == 0) sidesArch += $"\n\t\t\t  "; // output 6 per line
                            iter++;
                        }
                        sidesArch = sidesArch.Substring(0, sidesArch.Length - 2);

                        iter = 1;
                        foreach (string elem in lineLengthsMetr)
                        {
                            sidesMetr += $"{Math.Round(Convert.ToDouble(elem.Replace(",","")), 4)}, ";
                            if (iter % 6 == 0) sidesMetr += $"\n\t\t\t  "; // output 6 per line
                            iter++;
                        }
                        sidesMetr = sidesMetr.Substring(0, sidesMetr.Length - 2);

                        // Vertex Count shows one less than the number of points. The areas pass
                        // through Math.Abs, so a negative value from GetArea appears positive.
                        // Bounding area is width × length / 144; for example, 120 × 60 inches
                        // gives 50 sq ft.
                        string message = $"{polygonName}\nVertex Count:\t  {vertices.Count - 1}\n\n" +
                                         $"Area (Sq. Feet):\t  {Math.Abs(squareFeet)}\n" +
                                         $"Area (Sq. Meters):\t  {Math.Abs(squareMeters)}\n\n" +
                                         $"Bounding Box (Inches):\t  {width} x {length}\n" +
                                         $"Bounding Box (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(width, 1d)} x {StringHelper.Numbers.ConvertToArchitecturalText(length, 1d)}\n" +
                                         $"Bounding Area (Sq. Feet):\t  {Math.Round((width * length) / 144, 4)}\n\n" +
                                         $"Bounding Box (Meters):\t  {widthMetr} x {lengthMetr}\n" +
                                         $"Bounding Area (Sq. Meters):\t  {Math.Round((width * length) / 144 * 0.09290304, 4)}\n\n" +
                                         $"Perimeter (Inches):\t\t  {perimeter}\n" +
                                         $"Perimeter (Feet):\t\t  {StringHelper.Numbers.ConvertToArchitecturalText(perimeter, 1d)}\n" +
                                         $"Perimeter (Meters):\t  {perimeter / 12.0 * 0.3048}\n\n" +
                                         $"Sides (Inches):\t\t  {sides}\n\n" +
                                         $"Sides (Feet):\t\t  {sidesArch}\n\n" +
                                         $"Sides (Meters):\t\t  {sidesMetr}\n\n" +
                                         $"Margin:\t\t\t  {target.Margin.ToString()}";

                        // The dialog gets a title built from the shape name, the assembled text,
                        // the Calibri font and a light grey background brush.
                        Helpers.ScrollerMsgBox scrollerMsgBox = new Helpers.ScrollerMsgBox($"{polygonName} Information", message, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);

                        scrollerMsgBox.ShowDialog();
                    }
                }
                else if (sender is MenuItem menuLine && menuLine.Parent is ContextMenu contextMenuLine && contextMenuLine.Tag is Line sourceLine)
                {
                    // Same guard as the polygon branch: the selection must be non-empty and start
                    // with a Line.
                    string lineName = "Unknown";

                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line selected)
                    {
                        lineName = "Line";
                        Line target = contextMenuLine.Tag as Line;

                        List<Data_Structures.Vertex> vertices = new List<Data_Structures.Vertex>();

                        double minX = 10000;
                        double maxX = 0;
                        double minY = 10000;
                        double maxY = 0;

                        // A line has only its two endpoints. Both vertices get index 1, and the
                        // same min/max pass produces its bounding box.
                        List<Point> points = new List<Point>() { new Point(target.X1, target.Y1), new Point(target.X2, target.Y2) };

                        foreach (Point elem in points)
                        {
                            if (elem.X <= minX) minX = elem.X;
                            if (elem.X > maxX) maxX = elem.X;
                            if (elem.Y <= minY) minY = elem.Y;
                            if (elem.Y > maxY) maxY = elem.Y;

                            vertices.Add(new Data_Structures.Vertex(1, elem.X, elem.Y, 0.0));
                        }

                        var width = Math.Round(GetDistance(minX, 0, maxX, 0, 0), 4);
                        var length = Math.Round(GetDistance(0, minY, 0, maxY, 0), 4);

                        var widthMetr = Math.Round(GetDistance(minX, 0, maxX, 0, 0) / 12.0 * 0.3048, 4);
                        var lengthMetr = Math.Round(GetDistance(0, minY, 0, maxY, 0) / 12.0 * 0.3048, 4);

                        // As with polygons, the margin shifts the bounding box into canvas space
                        // before it is drawn as four TEMP lines.
                        var tl = new Point(minX + target.Margin.Left, minY + target.Margin.Top);
                        var tr = new Point(maxX + target.Margin.Left, minY + target.Margin.Top);
                        var br = new Point(maxX + target.Margin.Left, maxY + target.Margin.Top);
                        var bl = new Point(minX + target.Margin.Left, maxY + target.Margin.Top);

                        var l1 = CreateLine(tl, tr, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // top
                        var l2 = CreateLine(tr, br, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // right
                        var l3 = CreateLine(br, bl, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // bottom
                        var l4 = CreateLine(bl, tl, 0.3, 2.0, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false); // left

                        // The true length in inches is the distance between the two endpoints, not
                        // the bounding box. length2 converts it to meters; for example, 36 inches
                        // gives 0.9144 m.
                        var length1 = GetDistance(new Point(target.X1, target.Y1), new Point(target.X2, target.Y2));
                        var length2 = length1 / 12.0 * 0.3048;

                        // Endpoints are shown rounded to whole units, and Vertex Count is always 2
                        // in this branch.
                        string message = $"{lineName}\nVertex Count:\t  {vertices.Count}\n" +
                                        $"Pt1: {Math.Round(target.X1, 0)},{Math.Round(target.Y1, 0)}\n" +
                                        $"Pt2: {Math.Round(target.X2, 0)},{Math.Round(target.Y2, 0)}\n\n" +
                                        $"Length (Inches):\t  {Math.Round(length1, 4)}\n" +
                                        $"Length (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(length1, 1d)}\n" +
                                        $"Length (Meters):\t  {Math.Round(length2, 4)}\n\n" +
                                        $"Bounding Box (Inches):\t  {width} x {length}\n" +
                                        $"Bounding Box (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(width, 1d)} x {StringHelper.Numbers.ConvertToArchitecturalText(length, 1d)}\n" +
                                        $"Bounding Box (Meters):\t  {widthMetr}m x {lengthMetr}m\n\n" +
                                        $"Margin: {target.Margin.ToString()}";

                        Helpers.ScrollerMsgBox scrollerMsgBox = new Helpers.ScrollerMsgBox($"{lineName} Information", message, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);

                        scrollerMsgBox.ShowDialog();

                        // ShowDialog is modal, so the TEMP guide lines stay visible while the
                        // dialog is open and are cleared only after it closes.
                        RemoveTempElements($"TEMP");
                    }
                }
                else if (sender is MenuItem menuElement && menuElement.Parent is ContextMenu contextMenuElement && contextMenuElement.Tag is Ellipse sourceElement)
                {
                    string ellipseName = "Unknown";

                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse selected)
                    {
                        ellipseName = "Ellipse";
                        Ellipse target = contextMenuElement.Tag as Ellipse;

                        // Ellipse sizes come directly from Width and Height in inches. Each is
                        // rounded to 4 decimals and shown as plain, architectural and metric text.
                        // No guide lines are drawn for ellipses.
                        var width = Math.Round(target.Width, 4).ToString();
                        var widthA = StringHelper.Numbers.ConvertToArchitecturalText(Math.Round(target.Width, 4), 1d);
                        var widthM = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(target.Width, 4));

                        var height = Math.Round(target.Height, 4).ToString();
                        var heightA = StringHelper.Numbers.ConvertToArchitecturalText(Math.Round(target.Height, 4), 1d);
                        var heightM = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(target.Height, 4));

                        var squareFeet = string.Empty;
                        var squareMeters = string.Empty;

                        // Only the left and top margins are shown, rounded to whole units.
                        var margins = $"{Math.Round(target.Margin.Left, 0)}, {Math.Round(target.Margin.Top, 0)}";

                        // The radii are half the width and height, divided by 12 to convert to
                        // feet, so π·rx·ry is already in square feet. For example, a 24 by 12 inch
                        // ellipse gives rx 1, ry 0.5, about 1.57 sq ft, which is 0.15 m².
                        var rx = ((target.Width / 2) / 12);
                        var ry = ((target.Height / 2) / 12);
                        var ellipseArea = Math.PI * (rx * ry);
                        squareFeet = Math.Round(ellipseArea, 2).ToString();
                        squareMeters = Math.Round(ellipseArea * 0.09290304, 2).ToString();

                        string message = $"Width (Inches):\t\t{width}\n" +
                                         $"Width (Feet):\t\t{widthA}\n" +
                                         $"Width (Meters):\t\t{widthM}\n\n" +
                                         $"Height (Inches):\t\t{height}\n" +
                                         $"Height (Feet):\t\t{heightA}\n" +
                                         $"Height (Meters):\t\t{heightM}\n\n" +
                                         $"Area (Sq. Feet):\t\t{squareFeet}\n" +
                                         $"Area (Sq. Meters):\t\t{squareMeters}\n\n" +
                                         $"Margin:\t\t\t{margins}";

                        Helpers.ScrollerMsgBox scrollerMsgBox = new Helpers.ScrollerMsgBox($"{ellipseName} Information", message, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);

                        scrollerMsgBox.ShowDialog();

                        // This clears any TEMP elements left on the canvas, although this branch
                        // drew none itself.
                        RemoveTempElements($"TEMP");
                    }
                }
                else if (sender is MenuItem menuArc && menuArc.Parent is ContextMenu contextMenuArc && contextMenuArc.Tag is Path sourceArc)
                {
                    string arcName = "Unknown";

                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path selected)
                    {
                        arcName = "Arc";
                        Path target = contextMenuArc.Tag as Path;

                        // This expects Data to be a PathGeometry with at least one figure.
                        // Otherwise the cast yields null or First throws, and the catch below
                        // swallows the exception.
                        var figure = (target.Data as PathGeometry).Figures.First();
                        var startPoint = figure.StartPoint;

                        // The end point is recovered from the figure's text form by splitting on
                        // commas and parsing the last two pieces as X and Y. A piece that fails to
                        // parse leaves that coordinate at 0.
                        List<string> strippedString = figure.ToString().Split(',').ToList();

                        double lastElementX = 0.0;
                        double lastElementY = 0.0;

                        double.TryParse(strippedString[strippedString.Count - 2], out lastElementX);
                        double.TryParse(strippedString[strippedString.Count - 1], out lastElementY);

                        var endPoint = new Point(lastElementX, lastElementY);

                        // Arc details appear only when Tag is a two-element List<object>. The
                        // second element is read as the ArcSegment, and any other Tag produces no
                        // dialog.
                        if (target.Tag is List<object> && (target.Tag as List<object>).Count == 2)
                        {
                            var tags = target.Tag as List<object>;

                            // If the second element is not an ArcSegment, the `as` cast gives null
                            // and reading Size throws into the catch.
                            var arcSegment = tags[1] as ArcSegment;

                            var startString = $"{Math.Round(startPoint.X, 2)},{Math.Round(startPoint.Y, 2)}";
                            var endString = $"{Math.Round(endPoint.X, 2)},{Math.Round(endPoint.Y, 2)}";
                            var size = $"{Math.Round(arcSegment.Size.Width, 2)},{Math.Round(arcSegment.Size.Height, 2)}";

                            // Sweep direction is shown as CW or CCW, IsLargeArc as Yes or No, and
                            // the rotation angle is printed as a constant 0.
                            string message = $"ArcSegment\n\n" +
                                        $"Pt1: {startString}\n" +
                                        $"Pt2: {endString}\n" +
                                        $"Size: {size}\n" +
                                        $"IsLarge: {(arcSegment.IsLargeArc ? "Yes" : "No")}\n" +
                                        $"Sweep Direction: {(arcSegment.SweepDirection == SweepDirection.Clockwise ? "CW" : "CCW")}\n" +
                                        $"Rotation Angle: 0\n\nMargin: {target.Margin.ToString()}";

                            Helpers.ScrollerMsgBox scrollerMsgBox = new Helpers.ScrollerMsgBox($"{arcName} Information", message, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);

                            scrollerMsgBox.ShowDialog();
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Only the exception message is written, and nothing is shown to the user.
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns an expanded polygon to compare to the inner polygon.
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private List<Point> CalcEnlargedPolygon(Polygon polygon, double offset)
        {
            // Clone gives a separate PointCollection, so walking it cannot disturb the polygon's
            // own Points.
            var s = polygon.Points.Clone();

            var original = s.ToList();

            List<Point> vertices = new List<Point>();
            List<Data_Structures.Vertex> vertices2 = new List<Data_Structures.Vertex>();

            double minX = 10000;
            double maxX = 0;
            double minY = 10000;
            double maxY = 0;

            // Same extents pass as in GetInformation_Click, in point space before the margin
            // offset is applied.
            foreach (Point elem in s)
            {
                if (elem.X <= minX) minX = elem.X;
                if (elem.X > maxX) maxX = elem.X;
                if (elem.Y <= minY) minY = elem.Y;
                if (elem.Y > maxY) maxY = elem.Y;

                vertices2.Add(new Data_Structures.Vertex(1, elem.X, elem.Y, 0.0));
            }

            // tl to bl form the bounding box grown by offset on every side, in canvas space. Only
            // the distances across its top and right sides are used afterwards.
            var tl = new Point(minX + polygon.Margin.Left - offset, minY + polygon.Margin.Top - offset);
            var tr = new Point(maxX + polygon.Margin.Left + offset, minY + polygon.Margin.Top - offset);
            var br = new Point(maxX + polygon.Margin.Left + offset, maxY + polygon.Margin.Top + offset);
            var bl = new Point(minX + polygon.Margin.Left - offset, maxY + polygon.Margin.Top + offset);

            var tl2 = new Point(minX + polygon.Margin.Left, minY + polygon.Margin.Top);
            var tr2 = new Point(maxX + polygon.Margin.Left, minY + polygon.Margin.Top);
            var br2 = new Point(maxX + polygon.Margin.Left, maxY + polygon.Margin.Top);
            var bl2 = new Point(minX + polygon.Margin.Left, maxY + polygon.Margin.Top);

            // d1 and d2 are the enlarged box's width and height, that is, (maxX − minX) + 2·offset
            // and (maxY − minY) + 2·offset.
            var d1 = GetDistance(tl, tr);
            var d2 = GetDistance(tr, br);
            // d3 to d6 are the original box edges in canvas space. They become UpdatePolygon's
            // left, right, top and bottom.
            var d3 = minX + polygon.Margin.Left;
            var d4 = maxX + polygon.Margin.Left;
            var d5 = minY + polygon.Margin.Top;
            var d6 = maxY + polygon.Margin.Top;
            var d7 = (d1 / (d4 - d3));
            var d8 = (d2 / (d6 - d5));
            var d9 = minX + polygon.Margin.Left;
            var d10 = minY + polygon.Margin.Top;
            // d11 and d12 are the top-left corner of the enlarged box, where the polygon's minimum
            // X and Y will land after rescaling.
            var d11 = d9 - offset;
            var d12 = d10 - offset;

            // Worked example: X runs from 10 to 30, Margin.Left is 5 and offset is 2. That gives
            // left 15, right 35, width 24 and new_x 13. UpdatePolygon then maps X 10 to 13 and X
            // 30 to 37, two units beyond the original 15 to 35 on each side.
            var points = UpdatePolygon(polygon, d3, d4, d5, d6, d11, d12, d1, d2);

            // The returned points are copied into a plain List<Point>. They are in canvas
            // coordinates with the margin already folded in.
            foreach (Point item in points)
            {
                vertices.Add(new Point(item.X, item.Y));
            }

            return vertices;
        }

        /// <summary>
        /// Scales the polygon's points into the given bounds.
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="top"></param>
        /// <param name="bottom"></param>
        /// <param name="new_x"></param>
        /// <param name="new_y"></param>
        /// <param name="new_width"></param>
        /// <param name="new_height"></param>
        /// <returns></returns>
        private PointCollection UpdatePolygon(Polygon polygon, double left, double right, double top, double bottom, double new_x, double new_y, double new_width, double new_height)
        {
            // The scale factors map the old box size onto the new one. A polygon with zero width
            // or height divides by zero here, which produces infinite or NaN coordinates.
            double xs = new_width / (right - left);
            double ys = new_height / (bottom - top);

            List<Point> points = new List<Point>();

            foreach (Point point in polygon.Points)
            {
                // When called from CalcEnlargedPolygon, left is minX + Margin.Left, so point.X −
                // left + Margin.Left reduces to the point's offset from the minimum X. The
                // leftmost point therefore lands on new_x and the rightmost on new_x + new_width,
                // and Y works the same way.
                double new_point_x = (double)new_x + xs * (point.X - left + polygon.Margin.Left);
                double new_point_y = (double)new_y + ys * (point.Y - top + polygon.Margin.Top);

                points.Add(new Point(new_point_x, new_point_y));
            }

            // A new PointCollection is returned, and the polygon's own Points are left unchanged.
            return new PointCollection(points);
        }
        #endregion
    }
}
