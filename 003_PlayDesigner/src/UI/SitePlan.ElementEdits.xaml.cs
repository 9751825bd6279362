/*
 * Context-menu handlers for editing shapes on DrawingCanvas: offsetting a polygon outward or
 * inward, exploding a polygon into separate Line elements, and deleting or duplicating polygons,
 * lines, ellipses and arcs (Path elements). Each handler takes its target shape from the Tag of
 * the ContextMenu that owns the clicked MenuItem. It acts only when the first entry of
 * _SelectedItems is of the same shape type. The offset path runs OffsetPolygon_Click, then
 * CalcEnlargedPolygon, then UpdatePolygon, which scales the points about their bounding box and
 * returns canvas coordinates with the polygon's Margin folded in. ExplodePolygonToLines also folds
 * in Margin and registers each segment in LineDictionary, and each click handler catches
 * exceptions and writes only the message to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Data.SqlClient;
using PlayDesigner.Data_Structures;
using StringHelper;
using MathHelper;
using System.ComponentModel;
using PlayDesigner.UI.Helpers;
using static System.Net.Mime.MediaTypeNames;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Media.Effects;
using PlayDesigner.Converters;
using Request = System.Windows.Media.Animation.AnimationTimeline;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;


namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Builds the offset outline of a polygon in canvas coordinates. It stretches the polygon's
        /// bounding box by offset on every side and rescales each vertex into the stretched box.
        /// This is a scale about the box, not a parallel edge offset, so only the extreme points
        /// move by exactly offset. A negative offset shrinks the shape; OffsetPolygon_Click only
        /// passes a negative value when the box is at least twice its size in both directions.
        /// </summary>
        private List<Point> CalcEnlargedPolygon(Polygon poly, double offset)
        {

            PointCollection ProjPoints = poly.Points.Clone();

            // calc for x,y,w,h of collection

            var PointList = ProjPoints.ToList();

            List<Point> TransformList = new List<Point>();

            List<Vertex> Pairs = new List<Vertex>();

            // The minimum starts at 10000 and the maximum at 0, so the bounds come out right only
            // for point coordinates inside that range. Ties on the minimum still update, which has
            // no effect on the result.
            double minX = 10000;
            double maxX = 0;

            double minY = 10000;
            double maxY = 0;

            foreach (Point p in ProjPoints)
            {
                if (p.X <= minX) minX = p.X;

                if (p.X > maxX) maxX = p.X;

                if (p.Y <= minY) minY = p.Y;

                if (p.Y > maxY) maxY = p.Y;

                Pairs.Add(new Vertex(1, p.X, p.Y, 0));
            }

            // Corners of the bounding box in canvas space: local point bounds plus the polygon's
            // Margin, each pushed diagonally outward by offset. The box is (maxX - minX) + 2 *
            // offset wide and (maxY - minY) + 2 * offset high.
            Point ulHandle = new Point((minX + poly.Margin.Left) - offset, (minY + poly.Margin.Top) - offset);
            Point urHandle = new Point((maxX + poly.Margin.Left) + offset, (minY + poly.Margin.Top) - offset);
            Point lrHandle = new Point((maxX + poly.Margin.Left) + offset, (maxY + poly.Margin.Top) + offset);
            Point llHandle = new Point((minX + poly.Margin.Left) - offset, (maxY + poly.Margin.Top) + offset);

            Point origul = new Point(minX + poly.Margin.Left, minY + poly.Margin.Top);
            Point origur = new Point(maxX + poly.Margin.Left, minY + poly.Margin.Top);
            Point origlr = new Point(maxX + poly.Margin.Left, maxY + poly.Margin.Top);
            Point origll = new Point(minX + poly.Margin.Left, maxY + poly.Margin.Top);


            // ulHandle and urHandle share a Y, and urHandle and lrHandle share an X, so these
            // separations are the enlarged width and height. For a box from x 10 to 110 with
            // offset 5, the width is 110.
            double NewWidth = GetDistance(ulHandle, urHandle);
            double NewHeight = GetDistance(urHandle, lrHandle);

            double ProjLeft = minX + poly.Margin.Left;
            double ProjRight = maxX + poly.Margin.Left;
            double ProjTop = minY + poly.Margin.Top;
            double ProjBottom = maxY + poly.Margin.Top;


            var widthRatio = NewWidth / (ProjRight - ProjLeft);
            var heightRatio = NewHeight / (ProjBottom - ProjTop);

            var point1X = (minX + poly.Margin.Left);
            var point1Y = (minY + poly.Margin.Top);

            // Top-left corner of the enlarged box, where the local minimum point lands after
            // rescaling. With minX 10, Margin.Left 0 and offset 5, newX is 5.
            var newX = (point1X - offset);
            var newY = (point1Y - offset);

            // Worked example for box x 10..110 with offset 5: the ratio is 110 / 100 = 1.1. A
            // vertex at x 110 maps to 5 + 1.1 * 100 = 115, and one at x 60 maps to 5 + 1.1 * 50 =
            // 60, so the horizontal midpoint stays put.
            var PointsCol = UpdatePolygon(poly, ProjLeft, ProjRight, ProjTop, ProjBottom, newX, newY, NewWidth, NewHeight);


            // The result is copied into a plain list so the caller can index it, for example to
            // read element 0 for closing the outline.
            foreach (Point dp in PointsCol)
            {
                TransformList.Add(new Point(dp.X, dp.Y));
            }


            return TransformList;
        }

        /// <summary>
        /// Maps every vertex of polygon from the old box (left, right, top, bottom, all in canvas
        /// coordinates) into a box at new_x, new_y of the given size. The returned points are
        /// absolute canvas positions; Margin is folded in and is not applied again.
        /// </summary>
        private PointCollection UpdatePolygon(Polygon polygon, double left, double right, double top, double bottom, double new_x, double new_y, double new_width, double new_height)
        {
            double old_width = right - left;
            double old_height = bottom - top;

            // An old width or height of zero makes the ratio infinite, and the vertices sitting on
            // the box edge then get NaN, since 0 times infinity is NaN. A new size of zero
            // collapses every point onto one line.
            var WidthRatio = new_width / old_width;
            var HeightRatio = new_height / old_height;

            List<Point> PointList = new List<Point>();

            foreach (Point p in polygon.Points)
            {

                double new_point_x;
                double new_point_y;

                // left already includes Margin.Left, so p.X - left + Margin.Left reduces to p.X -
                // minX, the vertex's distance from the box's left edge in local units. That
                // distance is scaled and then placed from new_x; Y is handled the same way.
                new_point_x = new_x + WidthRatio * (p.X - left + polygon.Margin.Left);
                new_point_y = new_y + HeightRatio * (p.Y - top + polygon.Margin.Top);

                PointList.Add(new Point(new_point_x, new_point_y));
            }

            return new PointCollection(PointList);
        }

        /// <summary>
        /// Asks for an offset and adds a new, enlarged or shrunk copy of the context menu's polygon
        /// to DrawingCanvas; the original polygon is kept. Whether the offset is accepted, rejected
        /// or zero, the in-progress drawing state (startpressed, startPoint, endPoint,
        /// PolygonPoints) is reset.
        /// </summary>
        private void OffsetPolygon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The target polygon is whatever the ContextMenu's Tag holds, so this handler only
                // acts when it was invoked from a menu item whose parent menu was tagged with a
                // Polygon.
                if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
                {

                    // Only the type of the first selected item is checked, not that it is the same
                    // object as the tagged polygon; the tagged one is the one used.
                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Polygon)
                    {
                        ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                        List<FieldType> fields = new List<FieldType>()
                    {
                    new FieldType() {Name= "OffsetInches", Description="Offset (Inches)", FieldWidth=60, Value=""},
                    };

                        // Modal prompt with a single field keyed "OffsetInches", and its value is
                        // read back through that key after the dialog closes. The number is used
                        // directly as a canvas offset with no unit conversion here.
                        UserPromptWindow upw = new UserPromptWindow("Set Polygon Offset", string.Format("Enter the offset in inches.\nNote: Setting the offset to zero\ncancels the offset."), fields, false, false, 0, 0);

                        upw.ShowDialog();

                        double OffsetInches = 0;

                        // TryParse sets OffsetInches to 0 when the text is empty or not a number,
                        // so invalid input takes the same path as an explicit zero.
                        double.TryParse(upw.Fields["OffsetInches"].Value, out OffsetInches);

                        // A zero offset skips the geometry entirely and only clears the drawing
                        // state in the else branch below.
                        if (OffsetInches != 0)
                        {
                            Polygon Old_Polygon = cm.Tag as Polygon;


                            // The bounds here use the polygon's live point collection directly.
                            // They feed only the negative-offset validity check below; the handle
                            // points built from them are not passed on.
                            PointCollection ProjPoints = Old_Polygon.Points;

                            // calc for x,y,w,h of collection

                            List<Vertex> Pairs = new List<Vertex>();

                            double minX = 10000;
                            double maxX = 0;

                            double minY = 10000;
                            double maxY = 0;

                            int cnt = 1;



                            foreach (Point p in ProjPoints)
                            {
                                if (p.X <= minX) minX = p.X;

                                if (p.X > maxX) maxX = p.X;

                                if (p.Y <= minY) minY = p.Y;

                                if (p.Y > maxY) maxY = p.Y;

                                Pairs.Add(new Vertex(cnt, p.X, p.Y, 0));
                                cnt++;
                            }

                            Point ulHandle = new Point((minX + Old_Polygon.Margin.Left), (minY + Old_Polygon.Margin.Top));
                            Point urHandle = new Point((maxX + Old_Polygon.Margin.Left), (minY + Old_Polygon.Margin.Top));
                            Point lrHandle = new Point((maxX + Old_Polygon.Margin.Left), (maxY + Old_Polygon.Margin.Top));
                            Point llHandle = new Point((minX + Old_Polygon.Margin.Left), (maxY + Old_Polygon.Margin.Top));

                            // test if valid offset

                            if ((OffsetInches < 0) && (maxX - minX >= (Math.Abs(OffsetInches * 2))) && (maxY - minY >= (Math.Abs(OffsetInches * 2))) || OffsetInches > 0)
                            {
                                // Reached when the offset is positive, or when it is negative and
                                // the local bounding box is at least twice its magnitude in both
                                // width and height. For example, a 100 by 40 box with offset -25
                                // fails, because 40 < 50, and falls to the reset-only else branch.
                                PointCollection points = new PointCollection();

                                // Returns absolute canvas points, so the new polygon below gets no
                                // Margin.
                                List<Point> TransformList = CalcEnlargedPolygon(Old_Polygon, OffsetInches);

                                foreach (Point p in TransformList)
                                {
                                    points.Add(p);
                                }


                                // Repeats the first vertex at the end so the outline is explicitly
                                // closed. ExplodePolygonToLines only joins consecutive points, so
                                // this repeat is what yields the closing edge when the new polygon
                                // is exploded. Offsetting a polygon made here appends one more
                                // repeat.
                                points.Add(TransformList[0]);

                                startPoint = new Point();
                                endPoint = new Point();


                                // Create Polygon Using PointCollection
                                Polygon Polygon = new Polygon
                                {
                                    StrokeThickness = 1,
                                    Stroke = System.Windows.Media.Brushes.Black,
                                    StrokeStartLineCap = PenLineCap.Round,
                                    StrokeEndLineCap = PenLineCap.Round,
                                    Fill = System.Windows.Media.Brushes.Transparent,
                                    Tag = Guid.NewGuid()
                                };

                                // The new polygon keeps the default Margin of zero because the
                                // points already include the source polygon's Margin. It gets a
                                // fresh Guid Tag, a black 1-unit stroke and a transparent fill,
                                // regardless of the source's style.
                                Polygon.Points = points;

                                // Add Polygon to Canvas
                                DrawingCanvas.Children.Add(Polygon);

                                // Clears the polygon point counter and its display along with the
                                // pending point list, so a later polygon drawing starts from zero.
                                polycount = 0;
                                PolyCountTb.Text = string.Empty;

                                PolygonPoints.Clear();

                                startpressed = false;

                            }
                            else
                            {
                                // The negative offset was too large for the bounding box; nothing
                                // is added and the drawing state is cleared. polycount and
                                // PolyCountTb are left as they were.
                                startpressed = false;

                                startPoint = new Point();
                                endPoint = new Point();

                                PolygonPoints.Clear();
                            }
                        }
                        else
                        {
                            // The offset was zero or did not parse; nothing is added, and the same
                            // state is cleared as in the rejected-offset branch.
                            startpressed = false;

                            startPoint = new Point();
                            endPoint = new Point();

                            PolygonPoints.Clear();
                        }

                    }
                }
            }
            catch(Exception ex) { Console.WriteLine(ex.Message); }
        }

        /// <summary>
        /// Turns each consecutive vertex pair of poly into a Line in canvas coordinates and returns
        /// them in order. A closing edge appears only if the last point repeats the first; for
        /// example, a square stored as 5 points gives 4 lines, stored as 4 points it gives 3. Fewer
        /// than 2 points gives an empty list.
        /// </summary>
        List<Line> ExplodePolygonToLines(Polygon poly, Canvas drawingCanvas)
        {
            List<Line> LineGroup = new List<Line>();

            try
            {
                // Runs to Count - 2 so that i + 1 stays in range; the last point is used only as
                // the end of the final segment.
                for (var i = 0; i < poly.Points.Count - 1; i++)
                {

                    // make each line

                    Point p1 = new Point(poly.Points[i].X + poly.Margin.Left, poly.Points[i].Y + poly.Margin.Top);
                    // Margin is added to both endpoints so the lines sit where the polygon was
                    // drawn once they are placed without the polygon's offset.
                    Point p2 = new Point(poly.Points[i + 1].X + poly.Margin.Left, poly.Points[i + 1].Y + poly.Margin.Top);

                    Line Line = CreateLine(p1, p2, poly.Opacity, poly.StrokeThickness,
                               "LINE", System.Windows.Media.Brushes.Black);


                    // The LineDictionary key is "x1,y1|x2,y2" built from the canvas coordinates.
                    // The direction matters: the same segment traced the other way gets a
                    // different key.
                    string key = string.Format("{0},{1}", p1.X, p1.Y);
                    string pair = string.Format("{0},{1}", p2.X, p2.Y);

                    string hashkey = string.Format("{0}|{1}", key, pair);

                    // When a segment with the same key is already registered, the earlier Line
                    // keeps the entry. The new Line is still added to the canvas and the returned
                    // group.
                    if (!LineDictionary.ContainsKey(hashkey))
                        LineDictionary.Add(hashkey, Line);

                    // Add Line to Canvas
                    if (drawingCanvas != null) drawingCanvas.Children.Add(Line);

                    // With a null drawingCanvas the lines are still built, registered and
                    // returned, just not shown. If an exception occurs, the lines made before it
                    // are returned.
                    LineGroup.Add(Line);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }

            return LineGroup;
        }

        /// <summary>
        /// After a Yes/No confirmation, replaces the context menu's polygon on DrawingCanvas with
        /// one Line per consecutive vertex pair.
        /// </summary>
        private void ExplodePolygon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Polygon)
                    {
                        // Invisible, zero-size, topmost owner window so the MessageBox opens on
                        // top. It is shown before the dialog and closed right after the user
                        // answers.
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Explode the selected Polygon into Lines?", "Explode Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            Polygon Old_Polygon = cm.Tag as Polygon;

                            // The lines are added to the canvas inside ExplodePolygonToLines
                            // before the polygon is removed. If the removal throws, both are left
                            // on the canvas.
                            List<Line> GroupLines = ExplodePolygonToLines(Old_Polygon, DrawingCanvas);

                            // remove polygon

                            DrawingCanvas.Children.Remove(Old_Polygon);

                        }
                    }

                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }


        /// <summary>
        /// Deletes the shape stored in the context menu's Tag after a Yes/No confirmation. The
        /// branch is chosen by the Tag's type: Polygon, Line, Ellipse or Path (labelled an arc).
        /// These are distinct shape classes, so at most one branch runs, and any other Tag does
        /// nothing.
        /// </summary>
        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
                {

                    // As in the other branches, the first selected item must be of the same type,
                    // but the shape removed is the one in the Tag.
                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Polygon)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Delete the selected Polygon?", "Delete Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            Polygon Old_Polygon = cm.Tag as Polygon;

                            // Removal from DrawingCanvas.Children is the whole delete for
                            // polygons, ellipses and arcs. Removing an element that is not a child
                            // does nothing.
                            DrawingCanvas.Children.Remove(Old_Polygon);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Line)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Delete the selected Line?", "Delete Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            Line Old_Line = cm.Tag as Line;

                            DrawingCanvas.Children.Remove(Old_Line);

                            // Lines are also dropped from _LineGroup so that collection stops
                            // referring to a shape that is no longer on the canvas.
                            if(_LineGroup.Contains(Old_Line))_LineGroup.Remove(Old_Line);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Ellipse)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Delete the selected Ellipse?", "Delete Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            Ellipse Old_Ellipse = cm.Tag as Ellipse;

                            DrawingCanvas.Children.Remove(Old_Ellipse);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Path)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Delete the selected Arc?", "Delete Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            Path Old_Arc = cm.Tag as Path;

                            DrawingCanvas.Children.Remove(Old_Arc);
                        }
                    }

                }

            }
            catch(Exception ex) { Console.WriteLine(ex.Message); }
        }

        /// <summary>
        /// Duplicates the context menu's shape after a Yes/No confirmation, then selects the copy.
        /// Each branch copies only the Margin and the geometry (points, endpoints, size or path
        /// data). It gives the copy a fresh Guid Tag and the same black 1-unit stroke with a
        /// transparent fill, so the copy sits exactly on top of the original. The branch is picked
        /// by the Tag's type, as in DeleteElement_Click.
        /// </summary>
        private void DuplicateElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Polygon)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Duplicate the selected Polygon?", "Duplicate Polygon", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            // The copy's points are cloned, so editing one polygon's points later
                            // does not move the other's. The Margin is rebuilt from the original's
                            // four sides.
                            Polygon Old_Polygon = cm.Tag as Polygon;

                            // Create Polygon Using PointCollection
                            Polygon Polygon = new Polygon
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(Old_Polygon.Margin.Left, Old_Polygon.Margin.Top, Old_Polygon.Margin.Right, Old_Polygon.Margin.Bottom),
                                Points = Old_Polygon.Points.Clone(),
                                Tag = Guid.NewGuid()
                            };

                            // Add Polygon to Canvas
                            DrawingCanvas.Children.Add(Polygon);

                            // Elements marked "TEMP" and "FINAL" are removed before the copy is
                            // handed to SelectDrawingCanvasElement with a DeepSkyBlue brush, so
                            // the new shape becomes the selected one.
                            RemoveTempElements("TEMP");

                            RemoveTempElements("FINAL");

                            SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, Polygon, true);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Line)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Duplicate the selected Line?", "Duplicate Line", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            // A Line's geometry is its four endpoint values plus Margin; the
                            // original's stroke colour and thickness are not carried over.
                            Line Old_Line = cm.Tag as Line;

                            // Create Line Using PointCollection
                            Line Line = new Line
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(Old_Line.Margin.Left, Old_Line.Margin.Top, Old_Line.Margin.Right, Old_Line.Margin.Bottom),
                                X1 = Old_Line.X1,
                                X2 = Old_Line.X2,
                                Y1 = Old_Line.Y1,
                                Y2 = Old_Line.Y2,
                                Tag = Guid.NewGuid()
                            };

                            // Add Line to Canvas
                            DrawingCanvas.Children.Add(Line);

                            RemoveTempElements("TEMP");

                            RemoveTempElements("FINAL");

                            SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, Line, true);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Ellipse)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Duplicate the selected Ellipse?", "Duplicate Ellipse", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            // An Ellipse is positioned by its Margin and sized by Width and
                            // Height, so these three values are enough to reproduce it at the same
                            // place.
                            Ellipse Old_Ellipse = cm.Tag as Ellipse;

                            // Create UIElement Using PointCollection
                            Ellipse Ellipse = new Ellipse
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(Old_Ellipse.Margin.Left, Old_Ellipse.Margin.Top, Old_Ellipse.Margin.Right, Old_Ellipse.Margin.Bottom),
                                Width = Old_Ellipse.Width,
                                Height = Old_Ellipse.Height,
                                Tag = Guid.NewGuid()
                            };

                            // Add UIElement to Canvas
                            DrawingCanvas.Children.Add(Ellipse);

                            RemoveTempElements("TEMP");

                            RemoveTempElements("FINAL");

                            SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, Ellipse, true);
                        }
                    }

                }
                else if ((sender is MenuItem) && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Path)
                {

                    if (_SelectedItems.Count > 0 && (_SelectedItems.First() as UIElement) is Path)
                    {
                        Window win = new Window
                        {
                            Width = 0,
                            Height = 0,
                            WindowStyle = WindowStyle.None,
                            ShowInTaskbar = false,
                            Topmost = true,
                            Visibility = Visibility.Hidden
                        };

                        win.Show();

                        MessageBoxResult result = MessageBox.Show(win, "Duplicate the selected Arc?", "Duplicate Arc", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        win.Close();

                        if (result == MessageBoxResult.Yes)
                        {
                            ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                            // Data is assigned rather than cloned, unlike the polygon's points, so
                            // the copy and the original refer to the same geometry object.
                            Path Old_Arc = cm.Tag as Path;

                            // Create UIElement Using PointCollection
                            Path Arc = new Path
                            {
                                Stroke = System.Windows.Media.Brushes.Black,
                                StrokeThickness = 1,
                                Fill = System.Windows.Media.Brushes.Transparent,
                                StrokeStartLineCap = PenLineCap.Round,
                                StrokeEndLineCap = PenLineCap.Round,
                                Margin = new Thickness(Old_Arc.Margin.Left, Old_Arc.Margin.Top, Old_Arc.Margin.Right, Old_Arc.Margin.Bottom),
                                Data = Old_Arc.Data,
                                Tag = Guid.NewGuid()
                            };

                            // Add UIElement to Canvas
                            DrawingCanvas.Children.Add(Arc);

                            RemoveTempElements("TEMP");

                            RemoveTempElements("FINAL");

                            // Same follow-up as the other branches: clear the "TEMP" and "FINAL"
                            // elements, then select the new arc.
                            SelectDrawingCanvasElement(System.Windows.Media.Brushes.DeepSkyBlue, Arc, true);
                        }
                    }

                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
    }
}
