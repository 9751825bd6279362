/*
 * Handles the context-menu commands for shapes on the site plan canvas: sending a shape to the
 * back, showing a measurement report, and adding an offset copy of a polygon. Each handler reads
 * the shape from the Tag of the ContextMenu that owns the clicked MenuItem, and acts only when the
 * first entry in _SelectedItems has the same type. The report handler treats coordinates as
 * inches, draws temporary lines tagged "TEMP" on DrawingCanvas and shows a modal ScrollerMsgBox.
 * The offset handler prompts for a value and passes it to GetEnlargedPolygon, which relies on
 * UpdatePolygon to rescale the points.
 */
using GraphicsHelper;
using HelixToolkit.Wpf;
using HtmlAgilityPack;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlanTab.xaml
    /// </summary>
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Moves the right-clicked shape to the back of DrawingCanvas. The branches are tried in
        /// the order Polygon, Line, Ellipse, Path and differ only in the type. A branch does
        /// nothing when the first selected item is a different type from the shape the menu was
        /// opened on.
        /// </summary>
        private void SendToBack_Click(object sender, RoutedEventArgs e)
        {
            // The same test opens every branch in both click handlers: sender must be a MenuItem
            // directly inside a ContextMenu whose Tag holds the shape.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // The Count check keeps First() from throwing when _SelectedItems is empty.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // The shape is found again among the canvas children by its Tag. Because Tag
                    // is typed object, == in the loop compares references, so only a child whose
                    // Tag is the very same object as this shape's Tag matches.
                    Polygon pCopy = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;
                    Polygon pActual = null;

                    // The loop stops at the first match, so if several children share one Tag
                    // object, only the earliest of them is moved.
                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Polygon && (child as Polygon).Tag == pCopy.Tag)
                        {
                            pActual = child as Polygon;
                            break;
                        }
                    }

                    // When no child matches, the canvas is left unchanged.
                    if (pActual != null)
                    {
                        // Remove must run before Insert, because a WPF element can have only one
                        // parent and inserting it while it is still in the collection throws. A
                        // Canvas draws index 0 first, so the shape ends up beneath its siblings
                        // unless Panel.ZIndex overrides the order.
                        DrawingCanvas.Children.Remove(pActual);
                        DrawingCanvas.Children.Insert(0, pActual);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is System.Windows.Shapes.Line)
            {
                // This is the same lookup and move as the Polygon branch, applied to lines.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is System.Windows.Shapes.Line)
                {
                    System.Windows.Shapes.Line l = ((sender as MenuItem).Parent as ContextMenu).Tag as System.Windows.Shapes.Line;
                    System.Windows.Shapes.Line copy = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is System.Windows.Shapes.Line && (child as System.Windows.Shapes.Line).Tag == l.Tag)
                        {
                            copy = child as System.Windows.Shapes.Line;
                            break;
                        }
                    }

                    if (copy != null)
                    {
                        DrawingCanvas.Children.Remove(copy);
                        DrawingCanvas.Children.Insert(0, copy);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                // This is the same lookup and move, applied to ellipses.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    Ellipse e1 = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;
                    Ellipse copy = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Ellipse && (child as Ellipse).Tag == e1.Tag)
                        {
                            copy = child as Ellipse;
                            break;
                        }
                    }

                    if (copy != null)
                    {
                        DrawingCanvas.Children.Remove(copy);
                        DrawingCanvas.Children.Insert(0, copy);
                    }
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                // This is the same lookup and move, applied to Path shapes.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    Path p1 = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;
                    Path copy = null;

                    foreach (var child in DrawingCanvas.Children)
                    {
                        if (child is Path && (child as Path).Tag == p1.Tag)
                        {
                            copy = child as Path;
                            break;
                        }
                    }

                    if (copy != null)
                    {
                        DrawingCanvas.Children.Remove(copy);
                        DrawingCanvas.Children.Insert(0, copy);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a text report of the tagged shape's measurements and shows it in a modal
        /// ScrollerMsgBox. Lengths are taken as inches. Feet come from
        /// Numbers.ConvertToArchitecturalText, and metres from inches / 12 * 0.3048. Polygons and
        /// lines also get their bounding box drawn as temporary "TEMP" lines.
        /// </summary>
        private void GetInformation_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                // shapeType stays "Unknown" only when the selection test fails, and in that case
                // no dialog opens, so the value is never shown.
                string shapeType = "Unknown";

                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    shapeType = "Polygon";
                    Polygon p = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;

                    List<Vertex> Vertices = new List<Vertex>();

                    // These four values track the bounding box of the raw Points, which do not
                    // include the polygon's Margin. The minimums start at 10000 and the maximums
                    // at 0, so the box is only right for coordinates inside that range.
                    double TL_X = 10000;
                    double BR_X = 0;
                    double TL_Y = 10000;
                    double BR_Y = 0;
                    // count numbers the vertices from 1 in point order.
                    int count = 1;

                    foreach (var p1 in p.Points)
                    {
                        if (p1.X <= TL_X)
                            TL_X = p1.X;

                        if (p1.X > BR_X)
                            BR_X = p1.X;

                        if (p1.Y <= TL_Y)
                            TL_Y = p1.Y;

                        if (p1.Y > BR_Y)
                            BR_Y = p1.Y;

                        Vertices.Add(new Vertex(count, p1.X, p1.Y, 0));

                        count++;
                    }

                    double perimeterInches = 0;
                    List<string> inches = new List<string>();
                    List<string> archInches = new List<string>();
                    List<string> meters = new List<string>();

                    // Each pass measures side i to i + 1 and draws it as a TEMP line labelled with
                    // its architectural length. A closed outline whose last point repeats the
                    // first therefore gives one entry per side. For example, the points (0,0),
                    // (120,0), (120,60), (0,60), (0,0) give sides of 120, 60, 120 and 60, and a
                    // perimeter of 360 inches.
                    for (int i = 0; i < Vertices.Count - 1; i++)
                    {
                        double distance = 0;

                        if (!((i + 1) > Vertices.Count - 1))
                        {
                            Point pt1 = new Point(Vertices[i].X, Vertices[i].Y);
                            Point pt2 = new Point(Vertices[i + 1].X, Vertices[i + 1].Y);

                            distance = GetDistance(pt1, pt2);

                            string formatted = Numbers.ConvertToArchitecturalText(distance, 1);

                            // The labelled overload of CreateLine is given the "TEMP" string, the
                            // same one that RemoveTempElements receives in the Line and Ellipse
                            // branches.
                            CreateLine(pt1, pt2, 0.3, 2, "TEMP", formatted, Brushes.DeepSkyBlue, DrawingCanvas);
                        }
                        else
                        {
                            Point pt1 = new Point(Vertices[i].X, Vertices[i].Y);
                            Point pt2 = new Point(Vertices[0].X, Vertices[0].Y);

                            distance = GetDistance(pt1, pt2);

                            string formatted = Numbers.ConvertToArchitecturalText(distance, 1);

                            CreateLine(pt1, pt2, 0.3, 2, "TEMP", formatted, Brushes.DeepSkyBlue, DrawingCanvas);
                        }

                        // Three lists are kept in step, one entry per side: raw inches as text,
                        // architectural text, and metres.
                        inches.Add(distance.ToString());
                        archInches.Add(Numbers.ConvertToArchitecturalText(distance, 1));
                        // The trailing comma is stripped again where the meters list is formatted.
                        // The value is inches divided by 12 to give feet, then multiplied by
                        // 0.3048: a 120-inch side gives 3.048 here, as for the perimeter.
                        meters.Add($"{((distance / 12) * 0.3048)},");
                        perimeterInches += distance;
                    }

                    // Width and height are measured along one axis at a time by passing 0 for the
                    // other coordinate. For the example rectangle this gives 120 x 60 inches,
                    // which is 3.048 x 1.524 metres.
                    double WidthInches = Math.Round(GetDistance(TL_X, 0, BR_X, 0), 4);
                    double HeightInches = Math.Round(GetDistance(0, TL_Y, 0, BR_Y), 4);

                    double WidthMeters = Math.Round((GetDistance(TL_X, 0, BR_X, 0) / 12) * 0.3048, 4);
                    double HeightMeters = Math.Round((GetDistance(0, TL_Y, 0, BR_Y) / 12) * 0.3048, 4);

                    //Draw bounding box.
                    Point ptTL = new Point(TL_X + p.Margin.Left, TL_Y + p.Margin.Top);
                    // Like ptTL, each corner is shifted by Margin.Left and Margin.Top, so the four
                    // TEMP lines outline where the polygon is laid out on the canvas.
                    Point ptTR = new Point(BR_X + p.Margin.Left, TL_Y + p.Margin.Top);
                    Point ptBR = new Point(BR_X + p.Margin.Left, BR_Y + p.Margin.Top);
                    Point ptBL = new Point(TL_X + p.Margin.Left, BR_Y + p.Margin.Top);

                    CreateLine(ptTL, ptTR, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptTR, ptBR, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptBR, ptBL, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptBL, ptTL, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);

                    double offset = 0;
                    // GetArea's result is divided by 144 to turn square inches into square feet,
                    // then rounded to a whole number. The metric area is derived from that rounded
                    // value. For example, 7200 sq in gives 50 sq ft, and 50 * 0.09290304 gives
                    // 4.6452 sq m. The offset of 0 adds nothing.
                    double inSqFt = Math.Round(((GetArea(Vertices, DesignPanel, true, false) / 144) + offset), 0);
                    double inSqM = Math.Round(inSqFt * 0.09290304, 4);

                    string _inches = string.Empty;
                    string _archInches = string.Empty;
                    string _meters = string.Empty;

                    int entryNumber = 1;

                    // Each side is written as the value followed by an inch mark and ", ". After
                    // every sixth entry, a newline and tabs continue the list on a new indented
                    // row.
                    foreach (var inch in inches)
                    {
                        _inches += $"{Math.Round(Convert.ToDouble(inch), 4)}\", ";

                        if (entryNumber % 6 == 0)
                            _inches += $"\n\t\t\t  ";

                        entryNumber++;
                    }

                    // Cutting the last two characters drops the final ", ". If there are no sides,
                    // the string is empty and Substring(0, -2) throws ArgumentOutOfRangeException,
                    // so the polygon needs at least two points.
                    _inches = _inches.Substring(0, _inches.Length - 2);
                    entryNumber = 1;

                    foreach (var archInch in archInches)
                    {
                        _archInches += $"{archInch}, ";

                        if (entryNumber % 6 == 0)
                            _archInches += $"\n\t\t\t  ";

                        entryNumber++;
                    }

                    _archInches = _archInches.Substring(0, _archInches.Length - 2);
                    entryNumber = 1;

                    foreach (var meter in meters)
                    {
                        _meters += $"{Math.Round(Convert.ToDouble(meter.Replace(",", "")), 4)}, ";

                        if (entryNumber % 6 == 0)
                            _meters += $"\n\t\t\t  ";

                        entryNumber++;
                    }

                    _meters = _meters.Substring(0, _meters.Length - 2);

                    // The vertex count drops one point, because the closing point repeats the
                    // first. Math.Abs shows the area as positive whatever sign GetArea returns.
                    // The bounding areas use the 4-place widths; for the example, 120 * 60 / 144
                    // gives 50 sq ft, or 4.6452 sq m.
                    string text = $"{shapeType}\n" +
                                  $"Vertex Count:\t  {Vertices.Count - 1}\n\n" +
                                  $"Area (Sq. Feet):\t  {Math.Abs(inSqFt)}\n" +
                                  $"Area (Sq. Meters):\t  {Math.Abs(inSqM)}\n\n" +
                                  $"Bounding Box (Inches):\t  {WidthInches} x {HeightInches}\n" +
                                  $"Bounding Box (Feet):\t  {Numbers.ConvertToArchitecturalText(WidthInches, 1)} x {Numbers.ConvertToArchitecturalText(HeightInches, 1)}\n" +
                                  $"Bounding Area (Sq. Feet):\t  {Math.Round((WidthInches * HeightInches) / 144, 4)}\n\n" +
                                  $"Bounding Box (Meters):\t  {WidthMeters} x {HeightMeters}\n" +
                                  $"Bounding Area (Sq. Meters):\t  {Math.Round((WidthInches * HeightInches) / 144 * 0.09290304, 4)}\n\n" +
                                  $"Perimeter (Inches):\t\t  {perimeterInches}\n" +
                                  $"Perimeter (Feet):\t\t  {Numbers.ConvertToArchitecturalText(perimeterInches, 1)}\n" +
                                  $"Perimeter (Meters):\t  {(perimeterInches / 12) * 0.3048}\n\n" +
                                  $"Sides (Inches):\t\t  {_inches}\n\n" +
                                  $"Sides (Feet):\t\t  {_archInches}\n\n" +
                                  $"Sides (Meters):\t\t  {_meters}";

                    // ShowDialog returns only after the dialog is closed. In this branch the TEMP
                    // lines stay on the canvas afterwards, because only the Line and Ellipse
                    // branches call RemoveTempElements.
                    ScrollerMsgBox box = new ScrollerMsgBox($"{shapeType} Information",
                        text,
                        "Calibri",
                        Converter.GetBrushFromHexString("#FFEBEBEB"),
                        360,
                        400);
                    box.ShowDialog();
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is System.Windows.Shapes.Line)
            {
                // A line is handled as a two-point shape. Its endpoints go through the same
                // bounding-box routine, each Vertex is numbered 1, and the report shows a vertex
                // count of 2. For example, (0,0) to (36,48) gives a length of 60 inches, 1.524 m,
                // and a 36 x 48 inch box.
                string shapeType = "Unknown";

                if (_SelectedItems.Count > 0 && _SelectedItems.First() is System.Windows.Shapes.Line)
                {
                    shapeType = "Line";
                    System.Windows.Shapes.Line l = ((sender as MenuItem).Parent as ContextMenu).Tag as System.Windows.Shapes.Line;

                    List<Vertex> Vertices = new List<Vertex>();
                    List<Point> LinePolygonPoints = new List<Point>();

                    LinePolygonPoints.Add(new Point(l.X1, l.Y1));
                    LinePolygonPoints.Add(new Point(l.X2, l.Y2));

                    double TL_X = 10000;
                    double BR_X = 0;
                    double TL_Y = 10000;
                    double BR_Y = 0;
                    
                    foreach (var p1 in LinePolygonPoints)
                    {
                        if (p1.X <= TL_X)
                            TL_X = p1.X;

                        if (p1.X > BR_X)
                            BR_X = p1.X;

                        if (p1.Y <= TL_Y)
                            TL_Y = p1.Y;

                        if (p1.Y > BR_Y)
                            BR_Y = p1.Y;

                        Vertices.Add(new Vertex(1, p1.X, p1.Y, 0));
                    }

                    double WidthInches = Math.Round(GetDistance(TL_X, 0, BR_X, 0), 4);
                    double HeightInches = Math.Round(GetDistance(0, TL_Y, 0, BR_Y), 4);

                    double WidthMeters = Math.Round((GetDistance(TL_X, 0, BR_X, 0) / 12) * 0.3048, 4);
                    double HeightMeters = Math.Round((GetDistance(0, TL_Y, 0, BR_Y) / 12) * 0.3048, 4);

                    //Draw bounding box.
                    Point ptTL = new Point(TL_X + l.Margin.Left, TL_Y + l.Margin.Top);
                    // As in the polygon branch, the corners are shifted by the line's Margin so
                    // the drawn box lines up with the line's placement on the canvas.
                    Point ptTR = new Point(BR_X + l.Margin.Left, TL_Y + l.Margin.Top);
                    Point ptBR = new Point(BR_X + l.Margin.Left, BR_Y + l.Margin.Top);
                    Point ptBL = new Point(TL_X + l.Margin.Left, BR_Y + l.Margin.Top);

                    CreateLine(ptTL, ptTR, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptTR, ptBR, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptBR, ptBL, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    CreateLine(ptBL, ptTL, 0.3, 2, "TEMP", Brushes.DeepSkyBlue, DrawingCanvas);
                    
                    double offset = 0;

                    // This length is the straight span between the endpoints, computed separately
                    // from the bounding box.
                    double length = GetDistance(new Point(l.X1, l.Y1), new Point(l.X2, l.Y2));
                    double lengthInMeters = (length / 12) * 0.3048;

                    string text = $"{shapeType}\n" +
                                  $"Vertex Count:\t  {Vertices.Count}\n\n" +
                                  $"Length (Inches):\t  {Math.Round(length, 4)}\n" +
                                  $"Length (Feet):\t  {Numbers.ConvertToArchitecturalText(length, 1)}\n" +
                                  $"Length (Meters):\t  {Math.Round(lengthInMeters, 4)}\n\n" +
                                  $"Bounding Box (Inches):\t  {WidthInches} x {HeightInches}\n" +
                                  $"Bounding Box (Feet):\t  {Numbers.ConvertToArchitecturalText(WidthInches, 1)} x {Numbers.ConvertToArchitecturalText(HeightInches, 1)}\n" +
                                  $"Bounding Box (Meters):\t  {WidthMeters}m x {HeightMeters}m";

                    ScrollerMsgBox box = new ScrollerMsgBox($"{shapeType} Information",
                        text,
                        "Calibri",
                        Converter.GetBrushFromHexString("#FFEBEBEB"),
                        360,
                        400);
                    // Because ShowDialog blocks, the blue bounding box stays visible while the
                    // report is open, and RemoveTempElements runs only after the report is closed.
                    box.ShowDialog();

                    RemoveTempElements("TEMP");
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                string shapeType = "Unknown";

                // Only the ellipse's Width and Height are reported. Each is rounded to 4 places
                // and shown as inches, as architectural feet, and as the metric string from
                // Utilities.ConvertInchesToMetricUnits. The ellipse's position plays no part.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    shapeType = "Ellipse";
                    Ellipse ellipse = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;

                    double offset = 0;

                    string width = Math.Round(ellipse.Width, 4).ToString();
                    string widthFt = Numbers.ConvertToArchitecturalText(Math.Round(ellipse.Width, 4), 1);
                    string widthMeter = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(ellipse.Width, 4));

                    string height = Math.Round(ellipse.Height, 4).ToString();
                    string heightFt = Numbers.ConvertToArchitecturalText(Math.Round(ellipse.Height, 4), 1);
                    string heightMeter = Utilities.Utilities.ConvertInchesToMetricUnits(Math.Round(ellipse.Height, 4));

                    string text = $"Width (Inches):\t  {width}\n" +
                                  $"Width (Feet):\t  {widthFt}\n" +
                                  $"Width (Meters):\t  {widthMeter}\n\n" +
                                  $"Height (Inches):\t  {height}\n" +
                                  $"Height (Feet):\t  {heightFt}\n" +
                                  $"Height (Meters):\t  {heightMeter}";

                    ScrollerMsgBox box = new ScrollerMsgBox($"{shapeType} Information",
                        text,
                        "Calibri",
                        Converter.GetBrushFromHexString("#FFEBEBEB"),
                        360,
                        400);
                    box.ShowDialog();

                    // This branch draws nothing tagged TEMP, so the call clears whatever TEMP
                    // elements are still on the canvas, such as those the polygon report leaves
                    // behind.
                    RemoveTempElements("TEMP");
                }
            }
            else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
            {
                string shapeType = "Unknown";

                // The Path is reported as an arc described by its first figure and by the segment
                // stored in its Tag.
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Path)
                {
                    shapeType = "Arc";
                    Path p = ((sender as MenuItem).Parent as ContextMenu).Tag as Path;

                    // First() throws when the geometry has no figures. If Data is not a
                    // PathGeometry, the cast yields null and reading Figures throws.
                    PathFigure pf = ((p.Data as PathGeometry).Figures).First();
                    Point startPoint = pf.StartPoint;
                    // The end point is taken from the last two comma-separated tokens of the
                    // figure's string form. TryParse leaves x or y at 0 when a token is not a
                    // plain number.
                    List<string> strPoints = pf.ToString().Split(',').ToList();
                    Double.TryParse(strPoints[strPoints.Count - 2], out double x);
                    Double.TryParse(strPoints[strPoints.Count - 1], out double y);

                    Point endPoint = new Point(x, y);

                    // The report appears only when the Path's Tag is a two-item List<object>; any
                    // other Tag shows nothing. If the second item is not an ArcSegment, seg is
                    // null and reading Size throws.
                    if (p.Tag is List<object> && (p.Tag as List<object>).Count == 2)
                    {
                        List<object> list = p.Tag as List<object>;
                        ArcSegment seg = list[1] as ArcSegment;

                        string text = $"ArcSegment\n\n" +
                                      $"Pt1: {$"{Math.Round(startPoint.X, 2)},{Math.Round(startPoint.Y, 2)}"}\n" +
                                      $"Pt2: {$"{Math.Round(endPoint.X, 2)},{Math.Round(endPoint.Y, 2)}"}\n" +
                                      $"Size: {$"{Math.Round(seg.Size.Width, 2)},{Math.Round(seg.Size.Height, 2)}"}\n" +
                                      $"IsLarge: {(seg.IsLargeArc ? "Yes" : "No")}\n" +
                                      $"Sweep Direction: {(seg.SweepDirection == SweepDirection.Clockwise ? "CW" : "CCW")}\n" +
                                      $"Rotation Angle: {"0"}";
                        

                        ScrollerMsgBox box = new ScrollerMsgBox($"{shapeType} Information",
                            text,
                            "Calibri",
                            Converter.GetBrushFromHexString("#FFEBEBEB"),
                            360,
                            400);
                        box.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the polygon's points scaled about their bounding box, so that the box grows by
        /// offset on every side, or shrinks when offset is negative. The returned points are in
        /// canvas space, with Margin included, and are not closed. OffsetPolygon_Click is the
        /// caller that adds them to the canvas.
        /// </summary>
        private List<System.Windows.Point> GetEnlargedPolygon(Polygon poly, double offset)
        {
            PointCollection points = poly.Points.Clone();
            List<System.Windows.Point> pts = points.ToList();

            List<System.Windows.Point> array = new List<System.Windows.Point>();
            List<Vertex> vertices = new List<Vertex>();

            double TL_X = 10000;
            double BR_X = 0;
            double TL_Y = 10000;
            double BR_Y = 0;

            // This is the same bounding-box scan over the raw Points as in GetInformation_Click,
            // with the same 10000 and 0 starting values.
            foreach (var p in points)
            {
                if (p.X <= TL_X)
                    TL_X = p.X;

                if (p.X > BR_X)
                    BR_X = p.X;

                if (p.Y <= TL_Y)
                    TL_Y = p.Y;

                if (p.Y > BR_Y)
                    BR_Y = p.Y;

                vertices.Add(new Vertex(1, p.X, p.Y, 0));
            }

            // These are the corners of the enlarged box. Only the distances ptTL to ptTR and ptTR
            // to ptBR are used, which give newWidth = width + 2 * offset and newHeight = height +
            // 2 * offset while those stay non-negative. For example, with TL_X 50, BR_X 150,
            // Margin 0 and offset 10, newWidth is 120.
            Point ptTL = new Point(TL_X + poly.Margin.Left - offset, TL_Y + poly.Margin.Top - offset);
            Point ptTR = new Point(BR_X + poly.Margin.Left + offset, TL_Y + poly.Margin.Top - offset);
            Point ptBR = new Point(BR_X + poly.Margin.Left + offset, BR_Y + poly.Margin.Top + offset);
            Point ptBL = new Point(TL_X + poly.Margin.Left - offset, BR_Y + poly.Margin.Top + offset);

            Point pt1 = new Point(TL_X + poly.Margin.Left, TL_Y + poly.Margin.Top);
            Point pt2 = new Point(BR_X + poly.Margin.Left, TL_Y + poly.Margin.Top);
            Point pt3 = new Point(BR_X + poly.Margin.Left, BR_Y + poly.Margin.Top);
            Point pt4 = new Point(TL_X + poly.Margin.Left, BR_Y + poly.Margin.Top);

            double newWidth = GetDistance(ptTL, ptTR);
            double newHeight = GetDistance(ptTR, ptBR);

            // The old box edges are in canvas space (raw bounds plus Margin), which is the space
            // UpdatePolygon maps from.
            double old_left = TL_X + poly.Margin.Left;
            double old_right = BR_X + poly.Margin.Left;
            double old_top = TL_Y + poly.Margin.Top;
            double old_bottom = BR_Y + poly.Margin.Top;

            var xRatio = newWidth / (old_right - old_left);
            var yRatio = newHeight / (old_bottom - old_top);

            double new_x = TL_X + poly.Margin.Left;
            double new_y = TL_Y + poly.Margin.Top;

            // The new top-left corner is the old one moved up and left by offset, so the enlarged
            // box is centred on the old one.
            double new_x_actual = new_x - (offset);
            double new_y_actual = new_y - (offset);

            // For the example, the ratio is 1.2, so X = 50 maps to 40, X = 150 to 160, and X = 100
            // stays at 100. Every point is scaled about the centre, so only points on the box
            // edges move by exactly offset; other points move by amounts in proportion to their
            // distance from the centre.
            PointCollection newPoly = UpdatePolygon(poly, old_left, old_right, old_top, old_bottom, new_x_actual, new_y_actual, newWidth, newHeight);

            foreach (var p in newPoly)
            {
                array.Add(new System.Windows.Point(p.X, p.Y));
            }

            return array;
        }

        /// <summary>
        /// Linearly maps each point from the box left..right by top..bottom to a box with its
        /// top-left at new_x, new_y and a size of new_width x new_height. All these bounds are in
        /// canvas space, and the result is too.
        /// </summary>
        private PointCollection UpdatePolygon(Polygon polygon, double left, double right, double top, double bottom, double new_x, double new_y, double new_width, double new_height)
        {
            // Update the points to fit in the new width and height.
            var xRatio = new_width / (right - left);
            // A zero-width or zero-height source box makes this a double division by zero. That
            // gives Infinity or NaN coordinates rather than an exception.
            var yRatio = new_height / (bottom - top);

            List<System.Windows.Point> pts = new List<System.Windows.Point>();

            foreach (var point in polygon.Points)
            {
                // The raw point has no Margin, so Margin is added back to put it in the same space
                // as left and top before the offset from the old edge is scaled.
                var new_px = new_x + xRatio * (point.X - left + polygon.Margin.Left);
                var new_py = new_y + yRatio * (point.Y - top + polygon.Margin.Top);

                pts.Add(new System.Windows.Point(new_px, new_py));
            }

            PointCollection p = new PointCollection(pts);

            return p;
        }
        
        /// <summary>
        /// Asks for an offset in inches and adds a new polygon built from GetEnlargedPolygon beside
        /// the original, which is left as it is. An accepted offset beeps at 900 Hz; a zero, blank
        /// or rejected entry beeps at 400 Hz and only resets the drawing state.
        /// </summary>
        private void OffsetPolygon_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    ContextMenu m = (sender as MenuItem).Parent as ContextMenu;

                    List<FieldType> fieldTypes = new List<FieldType>()
                    {
                        new FieldType()
                        {
                            Name = "OffsetInches", Description = "Offset (Inches)", FieldWidth = 60, Value = ""
                        }
                    };

                    // The prompt is modal, so the field is read only after the user closes it.
                    global::LibraryManager.Helpers.UserPromptWindow prompt = new global::LibraryManager.Helpers.UserPromptWindow("Set Polygon Offset", $"Enter the offset in inches.\nNote: Setting the offset to zero\ncancels the offset.", fieldTypes, false, false, 0, 0);
                    prompt.ShowDialog();

                    // A blank or unparsable entry parses to 0, which, like an entered 0, is
                    // treated as cancelling the offset.
                    Double.TryParse(prompt.Fields["OffsetInches"].Value, out double feet);

                    if (feet != 0)
                    {
                        Polygon p = m.Tag as Polygon;
                        List<Vertex> Vertices = new List<Vertex>();

                        double TL_X = 10000;
                        double BR_X = 0;
                        double TL_Y = 10000;
                        double BR_Y = 0;
                        int count = 1;

                        foreach (var p1 in p.Points)
                        {
                            if (p1.X <= TL_X)
                                TL_X = p1.X;

                            if (p1.X > BR_X)
                                BR_X = p1.X;

                            if (p1.Y <= TL_Y)
                                TL_Y = p1.Y;

                            if (p1.Y > BR_Y)
                                BR_Y = p1.Y;

                            Vertices.Add(new Vertex(count, p1.X, p1.Y, 0));

                            count++;
                        }

                        Point ptTL = new Point(TL_X + p.Margin.Left, TL_Y + p.Margin.Top);
                        Point ptTR = new Point(BR_X + p.Margin.Left, TL_Y + p.Margin.Top);
                        Point ptBR = new Point(BR_X + p.Margin.Left, BR_Y + p.Margin.Top);
                        Point ptBL = new Point(TL_X + p.Margin.Left, BR_Y + p.Margin.Top);

                        // A negative offset shrinks each dimension by twice its size, so it is
                        // accepted only while the bounding box is at least 2 * |offset| wide and
                        // tall; otherwise the width would pass through zero. For example, a 100 x
                        // 40 box accepts -20, which collapses the height to 0, but rejects -25.
                        // Positive offsets always pass.
                        if (
                            (feet < 0 && (BR_X - TL_X) >= Math.Abs(feet * 2) && (BR_Y - TL_Y) >= Math.Abs(feet * 2))
                            || (feet > 0)
                            )
                        {
                            PointCollection points = new PointCollection();

                            List<System.Windows.Point> array1 = GetEnlargedPolygon(p, feet);

                            foreach (var pt in array1)
                            {
                                points.Add(pt);
                            }

                            // Appending the first point again closes the outline, matching the
                            // convention GetInformation_Click relies on when it subtracts one from
                            // the vertex count.
                            points.Add(array1[0]);

                            System.Console.Beep(900, 40);

                            // On success, the shared drawing fields are cleared: start and end
                            // points, the polygon counter and its text box, the collected
                            // PolygonPoints, and startpressed. The failure paths below reset all
                            // of these except the counter and text box.
                            startPoint = new System.Windows.Point();
                            endPoint = new System.Windows.Point();

                            // The copy gets a fresh Guid as its Tag, so Tag matching such as
                            // SendToBack_Click's treats it as separate from the original.
                            Polygon polyCopy = new Polygon()
                            {
                                StrokeThickness = 1,
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                                StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                Tag = Guid.NewGuid()
                            };

                            polyCopy.Points = points;
                            DrawingCanvas.Children.Add(polyCopy);

                            polycount = 0;
                            PolyCountTb.Text = string.Empty;
                            PolygonPoints.Clear();

                            startpressed = false;
                        }
                        else
                        {
                            // This path runs when a negative offset is too large for the polygon's
                            // bounding box.
                            System.Console.Beep(400, 40);

                            startpressed = false;
                            startPoint = new System.Windows.Point();
                            endPoint = new System.Windows.Point();
                            PolygonPoints.Clear();
                        }
                    }
                    else
                    {
                        // This path runs when the offset is zero or the entry could not be parsed.
                        System.Console.Beep(400, 40);

                        startpressed = false;
                        startPoint = new System.Windows.Point();
                        endPoint = new System.Windows.Point();
                        PolygonPoints.Clear();
                    }
                }
            }
        }
    }
}
