/*
 * Implements the site plan window's camera-setting buttons and the shape context-menu commands for
 * z-order and measurement reports. Camera buttons choose a text box by their string Tag, parse its
 * number into SitePlanViewport3D and then refresh through UpdateInformation. Context-menu handlers
 * take the shape from the owning ContextMenu's Tag and act only when the first entry of
 * _SelectedItems is the same shape type. They then either reorder the matching child of
 * DrawingCanvas, or compute measurements, draw temporary overlay lines tagged "TEMP" and show the
 * results in a modal ScrollerMsgBox. Each handler tests Polygon, Line, Ellipse and Path in that
 * order, and only the first matching branch runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesignerData;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Private Methods And Events

        /// <summary>
        /// Dispatches on the clicked button's Tag string to pick the camera setting to change; an
        /// unrecognised Tag changes nothing, but UpdateInformation still runs afterwards.
        /// </summary>
        private void SetCameraBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only a Button whose Tag is a string is handled; any other sender is ignored
            // entirely, including the refresh.
            if (sender is Button && (sender as Button).Tag is string)
            {
                var type = (sender as Button).Tag.ToString();

                switch (type)
                {
                    case "Camera Distance":
                        // TryParse leaves distance at 0 when the trimmed text is not a number, so
                        // empty or invalid input sets the camera distance to 0 rather than keeping
                        // the old value.
                        double.TryParse(CameraDistanceBox.Text.Trim(), out var distance);
                        SitePlanViewport3D.CameraDistance = distance;
                        break;
                    case "Camera Angle":
                        // As with distance, a failed parse writes an angle of 0.
                        double.TryParse(CameraAngleBox.Text.Trim(), out var angle);
                        SitePlanViewport3D.CameraAngle = angle;
                        break;
                    case "Camera Rotation":
                        // A failed parse sets the rotation to 0.
                        double.TryParse(RotationAngleBox.Text.Trim(), out var rotation);
                        SitePlanViewport3D.RotationAngle = rotation;
                        break;
                    case "Target X":
                        double.TryParse(TargetXBox.Text.Trim(), out var TargetX);
                        // Point3D is a value type, so Target is read, a new point is built with
                        // only X replaced, and it is assigned back; e.g. target (5, 6, 7) with
                        // "12" in the box becomes (12, 6, 7).
                        var TargetXPoint = SitePlanViewport3D.Target;
                        var newTargetX = new Point3D(TargetX, TargetXPoint.Y, TargetXPoint.Z);
                        SitePlanViewport3D.Target = newTargetX;
                        break;
                    case "Target Y":
                        // Only Y is replaced and X and Z are kept; a failed parse writes 0 into Y.
                        double.TryParse(TargetYBox.Text.Trim(), out var TargetY);
                        var TargetYPoint = SitePlanViewport3D.Target;
                        var newTargetY = new Point3D(TargetYPoint.X, TargetY, TargetYPoint.Z);
                        SitePlanViewport3D.Target = newTargetY;
                        break;
                    case "Target Z":
                        // Only Z is replaced; e.g. target (5, 6, 7) with "abc" in the box becomes
                        // (5, 6, 0).
                        double.TryParse(TargetZBox.Text.Trim(), out var TargetZ);
                        var TargetZPoint = SitePlanViewport3D.Target;
                        var newTargetZ = new Point3D(TargetZPoint.X, TargetZPoint.Y, TargetZ);
                        SitePlanViewport3D.Target = newTargetZ;
                        break;
                }
                // update information
                UpdateInformation();
            }
        }

        private void UpdateBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Raises the shape named by the context menu to the top of DrawingCanvas's drawing order,
        /// using the same lookup for each of the four shape types.
        /// </summary>
        private void SendToFront_Click(object sender, RoutedEventArgs e)
        {
            // The shape comes from the Tag of the ContextMenu that owns the clicked MenuItem, so
            // the menu must be given the shape as its Tag before it opens.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // Nothing moves unless the first selected item is also a Polygon; the element
                // moved is the canvas child found below, not the selected item.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    var draggedPolygon = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;

                    Polygon foundPolygon = null;
                    // Tags are compared with object ==, which is reference equality, so the match
                    // is the first Polygon child whose Tag is the very same object as the menu
                    // shape's Tag; two shapes whose Tags are both null also match.
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Polygon && (child as Polygon).Tag == draggedPolygon.Tag)
                        {
                            foundPolygon = child as Polygon;
                            break;
                        }
                    }

                    // When no child matches, the canvas order is left unchanged.
                    if (foundPolygon is Polygon)
                    {
                        // Move Polygon
                        DrawingCanvas.Children.Remove(foundPolygon);
                        // The child is removed first because WPF will not add an element that is
                        // already in the collection; inserting at Count after removal appends it,
                        // and later Panel children draw on top unless Panel.ZIndex says otherwise.
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundPolygon);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // The Line branch has the same precondition: the first selected item must be a
                // Line.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                {
                    var draggedLine = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;

                    Line foundLine = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        // Same reference comparison of Tags, restricted to Line children.
                        if (child is Line && (child as Line).Tag == draggedLine.Tag)
                        {
                            foundLine = child as Line;
                            break;
                        }
                    }

                    if (foundLine is Line)
                    {
                        // Move Line
                        DrawingCanvas.Children.Remove(foundLine);
                        // Appending puts the line last, so it is drawn above its siblings.
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundLine);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                // The Ellipse branch follows the same pattern as the Polygon branch.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    var draggedEllipse = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;

                    Ellipse foundEllipse = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Ellipse && (child as Ellipse).Tag == draggedEllipse.Tag)
                        {
                            foundEllipse = child as Ellipse;
                            break;
                        }
                    }

                    if (foundEllipse is Ellipse)
                    {
                        // Move Ellipse
                        DrawingCanvas.Children.Remove(foundEllipse);
                        // The found ellipse moves to the end of the children, which places it on
                        // top.
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundEllipse);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // Path elements, which hold the arcs described by GetInformation_Click, follow the
                // same pattern.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    var draggedPath = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;

                    Path foundPath = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Path && (child as Path).Tag == draggedPath.Tag)
                        {
                            foundPath = child as Path;
                            break;
                        }
                    }

                    if (foundPath is Path)
                    {
                        // Move Path
                        DrawingCanvas.Children.Remove(foundPath);
                        DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, foundPath);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SendToFront_Click, but reinserts the found child at index 0 so it draws beneath
        /// the other children.
        /// </summary>
        private void SendToBack_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // The first selected item must be a Polygon, otherwise the click does nothing.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    var draggedPolygon = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;

                    Polygon foundPolygon = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Polygon && (child as Polygon).Tag == draggedPolygon.Tag)
                        {
                            foundPolygon = child as Polygon;
                            break;
                        }
                    }

                    if (foundPolygon is Polygon)
                    {
                        // Move Polygon
                        DrawingCanvas.Children.Remove(foundPolygon);
                        // Index 0 is drawn first, so the polygon ends up under every sibling that
                        // has no higher Panel.ZIndex.
                        DrawingCanvas.Children.Insert(0, foundPolygon);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
            {
                // The Line branch requires a Line as the first selected item.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                {
                    var draggedLine = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;

                    Line foundLine = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Line && (child as Line).Tag == draggedLine.Tag)
                        {
                            foundLine = child as Line;
                            break;
                        }
                    }

                    if (foundLine is Line)
                    {
                        // Move Line
                        DrawingCanvas.Children.Remove(foundLine);
                        // After removal the line is reinserted at the start of the children, so it
                        // draws first.
                        DrawingCanvas.Children.Insert(0, foundLine);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    var draggedEllipse = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;

                    Ellipse foundEllipse = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Ellipse && (child as Ellipse).Tag == draggedEllipse.Tag)
                        {
                            foundEllipse = child as Ellipse;
                            break;
                        }
                    }

                    if (foundEllipse is Ellipse)
                    {
                        // Move Ellipse
                        DrawingCanvas.Children.Remove(foundEllipse);
                        // The ellipse moves to index 0, behind its siblings.
                        DrawingCanvas.Children.Insert(0, foundEllipse);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    var draggedPath = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;

                    // The Path is found by Tag reference exactly like the other shapes.
                    Path foundArcImage = null;
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Path && (child as Path).Tag == draggedPath.Tag)
                        {
                            foundArcImage = child as Path;
                            break;
                        }
                    }

                    if (foundArcImage is Path)
                    {
                        // Move ArcImage
                        DrawingCanvas.Children.Remove(foundArcImage);
                        // Remove comes before Insert for the same reason as in SendToFront_Click:
                        // the element cannot be in the collection twice.
                        DrawingCanvas.Children.Insert(0, foundArcImage);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a measurement report for the context-menu shape and shows it in a modal
        /// ScrollerMsgBox. Everything runs inside one try, so any exception ends the handler,
        /// writes only its message to the console and shows no dialog.
        /// </summary>
        private void GetInformation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Polygon
                if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
                {
                    // The label stays "Unknown" only until the selection check passes; without
                    // that check nothing is shown.
                    var shape = "Unknown";
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                    {
                        shape = "Polygon";

                        var draggedPolygon = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;
                        // Vertices are numbered from 1 in point order and always get Z 0; they
                        // feed both the side lengths and GetArea.
                        var vertices = new List<Vertex>();

                        // The box starts with min 10000 and max 0 and widens as points are
                        // scanned; e.g. points (10,20), (50,20), (50,80) give xMin 10, xMax 50,
                        // yMin 20, yMax 80.
                        var xMin = 10000.00;
                        var xMax = 0.00;
                        var yMin = 10000.00;
                        var yMax = 0.00;

                        var count = 1;
                        foreach (var pt in draggedPolygon.Points)
                        {
                            if (pt.X <= xMin) xMin = pt.X;
                            if (pt.X > xMax) xMax = pt.X;

                            if (pt.Y <= yMin) yMin = pt.Y;
                            if (pt.Y > yMax) yMax = pt.Y;

                            vertices.Add(new Vertex(count, pt.X, pt.Y, 0));
                            count++;
                        }

                        // Three parallel lists hold each side in inches, in architectural feet
                        // text and as a meter value; they are joined into wrapped strings for the
                        // report.
                        var perimeterInches = 0.00;
                        var perimeterInchesList = new List<string>();
                        var perimeterFeetList = new List<string>();
                        var perimeterMeterList = new List<string>();

                        // The loop measures from each vertex to the next for i from 0 to Count-2,
                        // so n points give n-1 sides; e.g. 4 points give sides 0-1, 1-2 and 2-3.
                        for (var i = 0; i < vertices.Count - 1; i++)
                        {
                            var fInches = 0.00;

                            if (!(i + 1 > vertices.Count - 1))
                            {
                                var start = new Point(vertices[i].X, vertices[i].Y);
                                var end = new Point(vertices[i + 1].X, vertices[i + 1].Y);

                                fInches = GetDistance(start, end);
                                var inchesToFeet = StringHelper.Numbers.ConvertToArchitecturalText(fInches, 1d);

                                // Each side is drawn on DrawingCanvas as a temporary "TEMP" line
                                // labelled with its architectural length.
                                CreateLine(start, end, 0.3, 2, "TEMP", inchesToFeet, Brushes.DeepSkyBlue, DrawingCanvas);
                            }
                            else
                            {
                                var start = new Point(vertices[i].X, vertices[i].Y);
                                var end = new Point(vertices[0].X, vertices[0].Y);

                                fInches = GetDistance(start, end);
                                var inchesToFeet = StringHelper.Numbers.ConvertToArchitecturalText(fInches, 1d);

                                CreateLine(start, end, 0.3, 2, "TEMP", inchesToFeet, Brushes.DeepSkyBlue, DrawingCanvas);
                            }

                            perimeterInchesList.Add(fInches.ToString());
                            perimeterFeetList.Add(StringHelper.Numbers.ConvertToArchitecturalText(fInches, 1d));
                            // A trailing comma is appended here and removed again with Replace
                            // before the value is parsed for the report.
                            perimeterMeterList.Add($"{fInches * .3048},");
                            // The perimeter is the running sum of the measured sides, in the same
                            // units as the polygon's points.
                            perimeterInches += fInches;
                        }

                        // Each bounding-box extent comes from GetDistance called with the other
                        // coordinate zeroed, so only the x span (then the y span) between min and
                        // max enters; the result is rounded to 4 places.
                        var xMinInches = Math.Round(GetDistance(xMin, 0, xMax, 0, 0), 4);
                        var yMinInches = Math.Round(GetDistance(0, yMin, 0, yMax, 0), 4);

                        // Dividing by 12 and multiplying by .3048 converts inches to feet and then
                        // to meters; e.g. 40 inches gives 40 / 12 × .3048 = 1.016 m.
                        var xMinFeet = Math.Round(GetDistance(xMin, 0, xMax, 0, 0) / 12 * .3048, 4);
                        var yMinFeet = Math.Round(GetDistance(0, yMin, 0, yMax, 0) / 12 * .3048, 4);

                        // The box corners are shifted by the polygon's Margin so the overlay lines
                        // up with where the element is placed on the canvas.
                        var boundZoneTopLeft = new Point(xMin + draggedPolygon.Margin.Left, yMin + draggedPolygon.Margin.Top);
                        var boundZoneTopRight = new Point(xMax + draggedPolygon.Margin.Left, yMin + draggedPolygon.Margin.Top);
                        var boundZoneBottomRight = new Point(xMax + draggedPolygon.Margin.Left, yMax + draggedPolygon.Margin.Top);
                        var boundZoneBottomLeft = new Point(xMin + draggedPolygon.Margin.Left, yMax + draggedPolygon.Margin.Top);

                        // Four TEMP lines trace the box clockwise from the top-left corner.
                        CreateLine(boundZoneTopLeft, boundZoneTopRight, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneTopRight, boundZoneBottomRight, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneBottomRight, boundZoneBottomLeft, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneBottomLeft, boundZoneTopLeft, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);

                        var offset = .00;
                        // The GetArea result is divided by 144, the number of square inches in a
                        // square foot, and rounded to whole square feet; the zero offset adds
                        // nothing.
                        var sqFt = Math.Round(GetArea(vertices, SitePlan2D, true, false) / 144 + offset, 0);
                        // .09290304 is the number of square meters in a square foot, applied to
                        // the already rounded figure; e.g. 16 sq ft gives 1.4864 sq m.
                        var sqMeters = Math.Round(sqFt * .09290304, 4);

                        var notes = string.Empty;
                        var feetStrings = string.Empty;
                        var perimeterStrings = string.Empty;
                        var count2 = 1;

                        // Each side is rounded to 4 places and joined with ", "; after every sixth
                        // entry a newline and tabs keep wrapped values aligned under the label.
                        foreach (var s in perimeterInchesList)
                        { notes += $"{Math.Round(Convert.ToDouble(s), 4)}\", "; if (count2 % 6 == 0) notes += $"\n\t\t\t  "; count2++; }
                        // Strips the final ", ". With fewer than two points there are no sides,
                        // the string is empty, Substring throws, and the outer catch ends the
                        // handler before any dialog.
                        notes = notes.Substring(0, notes.Length - 2);

                        count2 = 1;
                        foreach (var s in perimeterFeetList)
                        { feetStrings += $"{s}, "; if (count2 % 6 == 0) feetStrings += $"\n\t\t\t  "; count2++; }
                        // The same trim is applied to the architectural-feet list.
                        feetStrings = feetStrings.Substring(0, feetStrings.Length - 2);

                        count2 = 1;
                        foreach (var s in perimeterMeterList)
                        { perimeterStrings += $"{Math.Round(Convert.ToDouble(s.Replace(",", "")), 4)}, "; if (count2 % 6 == 0) perimeterStrings += $"\n\t\t\t  "; count2++; }
                        perimeterStrings = perimeterStrings.Substring(0, perimeterStrings.Length - 2);

                        // Tabs align the report's columns, and Math.Abs shows area magnitudes
                        // whatever sign GetArea returns; e.g. a 40 × 60 inch box reports a
                        // bounding area of 2400 / 144 = 16.6667 sq ft.
                        var info = $"{shape}\nVertex Count:\t  {vertices.Count - 1}\n\n" +
                                   $"Area (Sq. Feet):\t  {Math.Abs(sqFt)}\nArea (Sq. Meters):\t  {Math.Abs(sqMeters)}\n\n" +
                                   $"Bounding Box (Inches):\t  {xMinInches} x {yMinInches}\nBounding Box (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(xMinInches, 1d)} x {StringHelper.Numbers.ConvertToArchitecturalText(yMinInches, 1d)}\nBounding Area (Sq. Feet):\t  {Math.Round(xMinInches * yMinInches / 144, 4)}\n\n" +
                                   $"Bounding Box (Meters):\t  {xMinFeet} x {yMinFeet}\nBounding Area (Sq. Meters):\t  {Math.Round((xMinInches * yMinInches) / 144 * .09290304, 4)}\n\n" +
                                   $"Perimeter (Inches):\t\t  {perimeterInches}\nPerimeter (Feet):\t\t  {StringHelper.Numbers.ConvertToArchitecturalText(perimeterInches, 1d)}\nPerimeter (Meters):\t  {((perimeterInches / 12) * .3048)}\n\n" +
                                   $"Sides (Inches):\t\t  {notes}\n\n" +
                                   $"Sides (Feet):\t\t  {feetStrings}\n\n" +
                                   $"Sides (Meters):\t\t  {perimeterStrings}\n\n" +
                                   $"Margin:\t\t\t  {draggedPolygon.Margin.ToString()}";

                        // ShowDialog blocks until the box is closed, so the TEMP overlays stay
                        // visible while the report is read.
                        var scroller = new ScrollerMsgBox($"{shape} Information", info, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);
                        scroller.ShowDialog();
                    }
                }

                // Lines
                else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
                {
                    // The Line branch runs the same bounding-box steps on the line's two
                    // endpoints.
                    var shape = "Unknown";
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
                    {
                        shape = "Line";

                        var draggedLine = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;
                        var vertices = new List<Vertex>();

                        var xMin = 10000.00;
                        var xMax = 0.00;
                        var yMin = 10000.00;
                        var yMax = 0.00;

                        // The two endpoints go through the same min/max scan as the polygon
                        // points; e.g. (30,90) to (10,40) gives a box from x 10 to 30 and y 40 to
                        // 90.
                        var points = new List<Point>()
                        {
                            new Point(draggedLine.X1, draggedLine.Y1),
                            new Point(draggedLine.X2, draggedLine.Y2)
                        };

                        foreach (var pt in points)
                        {
                            if (pt.X <= xMin) xMin = pt.X;
                            if (pt.X > xMax) xMax = pt.X;

                            if (pt.Y <= yMin) yMin = pt.Y;
                            if (pt.Y > yMax) yMax = pt.Y;

                            // Every vertex is numbered 1, and the list always holds exactly two
                            // entries, so the reported vertex count is 2.
                            vertices.Add(new Vertex(1, pt.X, pt.Y, 0));
                        }

                        var xMinInches = Math.Round(GetDistance(xMin, 0, xMax, 0, 0), 4);
                        var yMinInches = Math.Round(GetDistance(0, yMin, 0, yMax, 0), 4);

                        var xMinFeet = Math.Round(GetDistance(xMin, 0, xMax, 0, 0) / 12 * .3048, 4);
                        var yMinFeet = Math.Round(GetDistance(0, yMin, 0, yMax, 0) / 12 * .3048, 4);

                        // The Margin offset is applied to the box corners here as it is in the
                        // polygon branch.
                        var boundZoneTopLeft = new Point(xMin + draggedLine.Margin.Left, yMin + draggedLine.Margin.Top);
                        var boundZoneTopRight = new Point(xMax + draggedLine.Margin.Left, yMin + draggedLine.Margin.Top);
                        var boundZoneBottomRight = new Point(xMax + draggedLine.Margin.Left, yMax + draggedLine.Margin.Top);
                        var boundZoneBottomLeft = new Point(xMin + draggedLine.Margin.Left, yMax + draggedLine.Margin.Top);

                        CreateLine(boundZoneTopLeft, boundZoneTopRight, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneTopRight, boundZoneBottomRight, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneBottomRight, boundZoneBottomLeft, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);
                        CreateLine(boundZoneBottomLeft, boundZoneTopLeft, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas, false);

                        // The length is the distance between the endpoints; lengthFeet actually
                        // holds meters through /12 × .3048, e.g. 120 inches gives 3.048.
                        var lengthInches = GetDistance(new Point(draggedLine.X1, draggedLine.Y1), new Point(draggedLine.X2, draggedLine.Y2));
                        var lengthFeet = lengthInches / 12 * .3048;

                        var info = $"{shape}\n" +
                                   $"Vertex Count:\t  {vertices.Count}\n" +
                                   $"Pt1: {Math.Round(draggedLine.X1, 0)},{Math.Round(draggedLine.Y1, 0)}\n" +
                                   $"Pt2: {Math.Round(draggedLine.X2, 0)},{Math.Round(draggedLine.Y2, 0)}\n\n" +
                                   $"Length (Inches):\t  {Math.Round(lengthInches, 4)}\n" +
                                   $"Length (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(lengthInches, 1d)}\n" +
                                   $"Length (Meters):\t  {Math.Round(lengthFeet, 4)}\n\n" +
                                   $"Bounding Box (Inches):\t  {Math.Round(xMinInches, 4)} x {Math.Round(yMinInches, 4)}\n" +
                                   $"Bounding Box (Feet):\t  {StringHelper.Numbers.ConvertToArchitecturalText(xMinInches, 1d)} x {StringHelper.Numbers.ConvertToArchitecturalText(yMinInches, 1d)}\n" +
                                   $"Bounding Box (Meters):\t  {xMinFeet}m x {yMinFeet}m\n\n" +
                                   $"Margin: {draggedLine.Margin.ToString()}";

                        var scroller = new ScrollerMsgBox($"{shape} Information", info, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);
                        scroller.ShowDialog();

                        // Runs after the modal dialog closes, removing the box overlay drawn
                        // above.
                        RemoveTempElements("TEMP");
                    }
                }

                // Ellipses
                else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
                {
                    // The Ellipse branch measures Width and Height directly and draws no overlay.
                    var shape = "Unknown";
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                    {
                        shape = "Ellipse";

                        var draggedLine = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;
                        // Width and height are rounded to 4 places before each conversion, so
                        // every unit in the report starts from the same rounded value.
                        var width = Math.Round(draggedLine.Width, 4).ToString();
                        var widthFeet = StringHelper.Numbers.ConvertToArchitecturalText(Math.Round(draggedLine.Width, 4), 1d);
                        var widthMeters = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(draggedLine.Width, 4));

                        var height = Math.Round(draggedLine.Height, 4).ToString();
                        var heightFeet = StringHelper.Numbers.ConvertToArchitecturalText(Math.Round(draggedLine.Height, 4), 1d);
                        var heightMeters = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(draggedLine.Height, 4));

                        var areaString = string.Empty;
                        var areaStringMeters = string.Empty;

                        // Only the left and top margins are shown, rounded to whole units.
                        var margin = $"{Math.Round(draggedLine.Margin.Left, 0)}, {Math.Round(draggedLine.Margin.Top, 0)}";

                        // Halving width and height and dividing by 12 gives the radii in feet, so
                        // π·a·b is in square feet; e.g. 48 × 24 gives radii 2 and 1, an area of
                        // 6.28 sq ft and 0.58 sq m.
                        var radiusW = (draggedLine.Width / 2) / 12;
                        var radiusH = (draggedLine.Height / 2) / 12;
                        var area = Math.PI * (radiusW * radiusH);

                        areaString = Math.Round(area, 2).ToString();
                        areaStringMeters = Math.Round(area * .09290304, 2).ToString();

                        var info = $"Width (Inches):\t\t{width}\n" +
                                   $"Width (Feet):\t\t{widthFeet}\n" +
                                   $"Width (Meters):\t\t{widthMeters}\n\n" +
                                   $"Height (Inches):\t\t{height}\n" +
                                   $"Height (Feet):\t\t{heightFeet}\n" +
                                   $"Height (Meters):\t\t{heightMeters}\n\n" +
                                   $"Area (Sq. Feet):\t\t{areaString}\n" +
                                   $"Area (Sq. Meters):\t\t{areaStringMeters}\n\n" +
                                   $"Margin:\t\t\t{margin}";

                        var scroller = new ScrollerMsgBox(string.Format("{0} Information", shape), info, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);
                        scroller.ShowDialog();

                        // Clears any TEMP elements from the canvas once the dialog closes.
                        RemoveTempElements("TEMP");
                    }
                }

                // Arc Images
                else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
                {
                    // The Arc branch reads the start point from the geometry and the arc settings
                    // from the Path's Tag.
                    var shape = "Unknown";
                    if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                    {
                        shape = "Arc";

                        var draggedArcImage = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;
                        // Only the first figure of the Path's PathGeometry is read; if Data is not
                        // a PathGeometry the cast gives null, and the resulting exception is
                        // caught by the outer handler.
                        var bzr = ((draggedArcImage.Data as PathGeometry).Figures).First();

                        var start = bzr.StartPoint;

                        // The end point is recovered from the figure's string form by splitting on
                        // commas and parsing the last two pieces as x and y; pieces that do not
                        // parse become 0.
                        var arcData = (bzr.ToString()).Split(',').ToList();

                        double.TryParse(arcData[arcData.Count - 2], out var x);
                        double.TryParse(arcData[arcData.Count - 1], out var y);

                        var end = new Point(x, y);

                        // Details are shown only when the Tag is a two-item List<object>; any
                        // other Tag produces no dialog.
                        if (draggedArcImage.Tag is List<object> && (draggedArcImage.Tag as List<object>).Count == 2)
                        {
                            var aoList = (draggedArcImage.Tag as List<object>);
                            // The second Tag item is cast to ArcSegment; if it is something else,
                            // aList is null, reading Size throws, and the outer catch ends the
                            // handler.
                            var aList = (aoList[1] as ArcSegment);

                            var info = $"ArcSegment\n\n" +
                                       $"Pt1: {Math.Round(start.X, 2)},{Math.Round(start.Y, 2)}\n" +
                                       $"Pt2: {Math.Round(end.X, 2)},{Math.Round(end.Y, 2)}\n" +
                                       $"Size: {Math.Round(aList.Size.Width, 2).ToString()},{Math.Round(aList.Size.Height, 2).ToString()}\n" +
                                       $"IsLarge: {(aList.IsLargeArc ? "Yes" : "No")}\n" +
                                       $"Sweep Direction: {(aList.SweepDirection == SweepDirection.Clockwise ? "CW" : "CCW")}\n" +
                                       $"Rotation Angle: {0}\n\n" +
                                       $"Margin: {draggedArcImage.Margin.ToString()}";

                            // This dialog is modal like the others, and this branch draws no
                            // overlay lines to clean up.
                            var scroller = new ScrollerMsgBox(string.Format("{0} Information", shape), info, "Calibri", GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB"), 360, 400);
                            scroller.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        #endregion



    }
}
