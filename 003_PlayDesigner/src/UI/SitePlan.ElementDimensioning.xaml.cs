/*
 * Handles the site plan's right-click size prompts for the rectangle and ellipse tools, and the
 * context-menu commands that dimension polygons, mark ground textures, offset ellipses and remove
 * polygon dimensions. The context menus built here put their shape in the menu's Tag. Each handler
 * gets the shape back from the clicked MenuItem's parent menu, and acts only if the first selected
 * item is the same kind of shape. Edge dimensions follow the polygon's points in order, and a
 * winding check can reverse each edge's endpoints. Bounds dimensions use the bounding box shifted
 * by the polygon's Margin, with leaders placed from its extreme vertices. Edge dimension items are
 * added to SitePlan2D, and the remove command deletes SketchCanvasItem children of SitePlan2D
 * whose LinkedObject is the polygon.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesigner.UI.Helpers;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Rectangle & Ellipse Tools
        /// <summary>
        /// Only a right-button press opens the size prompt; any other button leaves _RectangleWidth
        /// and _RectangleHeight as they were.
        /// </summary>
        private void RectangleToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var activeScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(Left), Convert.ToInt32(Top)));
                var matrix = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransformInverse = new ScaleTransform(1 / matrix.M11, 1 / matrix.M22);

                double x = 0.0;
                double y = 0.0;
                // In a Normal window the prompt sits at a fixed offset of 365 by 160 from the
                // window's top-left corner; when the window is maximized or minimized it follows
                // the mouse instead.
                if (WindowState == WindowState.Normal)
                {
                    x = Left + 365;
                    y = Top + 160;
                }
                else
                {
                    // The click position is taken relative to _MainWindow and passed through
                    // GetClosestPoint, and the prompt opens 50 units below the point that comes
                    // back.
                    var popPoint = e.GetPosition(_MainWindow as UIElement);
                    popPoint = GetClosestPoint(popPoint);
                    x = popPoint.X;
                    y = popPoint.Y + 50;
                }

                var flds = new List<FieldType>()
                {
                    new FieldType() { Name="RectWidth", Description="Width", FieldWidth=60, Value="" },
                    new FieldType() { Name="RectHeight", Description="Height", FieldWidth=60, Value="" }
                };
                // Both fields start empty, and the message tells the user that a zero width or
                // height clears the size constraint.
                UserPromptWindow selOpt = new UserPromptWindow("Set Rectangle Width and Height", string.Format("Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint."), flds, false, false, x, y);
                selOpt.ShowDialog();

                // TryParse leaves the value at 0 when the text is empty or not a number, so a
                // blank or invalid entry falls into the zero branch below.
                double.TryParse(selOpt.Fields["RectWidth"].Value, out double rWidth);
                double.TryParse(selOpt.Fields["RectHeight"].Value, out double rHeight);

                // A size is set only when both values are nonzero; if either is zero, both stored
                // sizes become 0, which is the no-constraint state the prompt describes. Example:
                // 10 and 4 feet store 120 and 48, while 10 and 0 store 0 and 0.
                if (rWidth != 0 && rHeight != 0)
                {
                    // Feet are multiplied by 12, so the stored width and height are in inches.
                    _RectangleWidth = rWidth * 12.0;
                    _RectangleHeight = rHeight * 12.0;
                }
                else
                {
                    _RectangleWidth = 0.0;
                    _RectangleHeight = 0.0;
                }
            }
        }

        /// <summary>
        /// Follows the same prompt-and-store flow as the rectangle tool, but writes _EllipseWidth
        /// and _EllipseHeight and reads its own field names.
        /// </summary>
        private void EllipseToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                var allScreens = System.Windows.Forms.Screen.AllScreens;
                var activeScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(Left), Convert.ToInt32(Top)));
                var matrix = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransformInverse = new ScaleTransform(1 / matrix.M11, 1 / matrix.M22);

                double x = 0.0;
                double y = 0.0;
                // Placement follows the same rule as the rectangle prompt: a fixed window offset
                // when Normal, otherwise 50 units below the snapped mouse point.
                if (WindowState == WindowState.Normal)
                {
                    x = Left + 365;
                    y = Top + 160;
                }
                else
                {
                    var popPoint = e.GetPosition(_MainWindow as UIElement);
                    popPoint = GetClosestPoint((System.Windows.Point)popPoint);
                    x = popPoint.X;
                    y = popPoint.Y + 50;
                }

                var flds = new List<FieldType>()
                {
                    new FieldType() { Name="EllipseWidth", Description="Width", FieldWidth=60, Value="" },
                    new FieldType() { Name="EllipseHeight", Description="Height", FieldWidth=60, Value="" }
                };
                UserPromptWindow selOpt = new UserPromptWindow("Set Ellipse Width and Height", string.Format("Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint."), flds, false, false, x, y);
                selOpt.ShowDialog();

                // Unparsable or blank entries become 0 and so clear both ellipse sizes below.
                double.TryParse(selOpt.Fields["EllipseWidth"].Value, out double eWidth);
                double.TryParse(selOpt.Fields["EllipseHeight"].Value, out double eHeight);

                // Example: 6 by 3 feet stores 72 by 36 inches; any zero stores 0 for both.
                if (eWidth != 0 && eHeight != 0)
                {
                    _EllipseWidth = eWidth * 12.0;
                    _EllipseHeight = eHeight * 12.0;
                }
                else
                {
                    _EllipseWidth = 0.0;
                    _EllipseHeight = 0.0;
                }
            }
        }
        #endregion

        #region Element Dimensioning Events
        /// <summary>
        /// Adds one dimension line per polygon edge, walking the points from each vertex to the
        /// next. Nothing happens unless the parent ContextMenu's Tag holds a Polygon and the first
        /// selected item is a Polygon.
        /// </summary>
        private void DimensionElement(object sender, bool swapPoints)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                if (_SelectedItems.Count > 0 && (_SelectedItems.First() is Polygon))
                {
                    Polygon p = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;
                    List<Vertex> vertices = new List<Vertex>();

                    double minx = 10000;
                    double maxx = 0;
                    double miny = 10000;
                    double maxy = 0;

                    int cnt = 1;
                    foreach (System.Windows.Point point in p.Points)
                    {
                        if (point.X <= minx)
                            minx = point.X;

                        if (point.X > maxx)
                            maxx = point.X;

                        if (point.Y <= miny)
                            miny = point.Y;

                        if (point.Y > maxy)
                            maxy = point.Y;

                        // Vertex ids count up from 1 in the order of p.Points, so vertex order
                        // matches the polygon's point order.
                        vertices.Add(new Vertex(cnt, point.X, point.Y, 0));

                        cnt++;
                    }

                    // A Counterclockwise result forces swapPoints on whatever the caller passed,
                    // so DimensionPolygon_Click passing false still swaps endpoints on such
                    // polygons.
                    Direction direction = CheckDirection(vertices);
                    if (direction == Direction.Counterclockwise)
                        swapPoints = true;

                    // The leader length comes from LeaderLengthTb; empty or non-numeric text gives
                    // 0.
                    double.TryParse(LeaderLengthTb.Text.Trim(), out double ledLen);
                    // Each pass handles the edge from vertex i to vertex i + 1, so a polygon with
                    // n points yields at most n - 1 dimension lines.
                    for (int i = 0; i < vertices.Count - 1; i++)
                    {
                        double len = 0.0;

                        if (i + 1 <= vertices.Count - 1)
                        {
                            System.Windows.Point pt1 = new System.Windows.Point(vertices[i].X, vertices[i].Y);
                            System.Windows.Point pt2 = new System.Windows.Point(vertices[i + 1].X, vertices[i + 1].Y);

                            // When swapping, SwapPoints' Item1 and Item2 replace pt1 and pt2
                            // before the length is measured and the dimension is built.
                            if (swapPoints)
                            {
                                var swapped = SwapPoints(pt1, pt2);
                                pt1 = swapped.Item1;
                                pt2 = swapped.Item2;
                            }

                            len = GetDistance(pt1, pt2);
                            string dimStr = StringHelper.Numbers.ConvertToArchitecturalText(len);

                            // Zero-length edges, such as two consecutive identical points, get no
                            // dimension.
                            if (len > 0)
                            {
                                // The item is built with the "AUTODIM" text and the polygon p as
                                // its last argument, then added to SitePlan2D, the same collection
                                // RemoveDimensionsForPolygon_Click searches.
                                SketchCanvasItem item = DrawDimensionLine(
                                    pt1, pt2, 1, DimUnits,
                                    null, null, ledLen,
                                    1.0, "AUTODIM", p);

                                SitePlan2D.Children.Add(item);
                            }
                        }
                        else
                        {
                            System.Windows.Point pt1 = new System.Windows.Point(vertices[i].X, vertices[i].Y);
                            System.Windows.Point pt2 = new System.Windows.Point(vertices[0].X, vertices[0].Y);

                            len = GetDistance(pt1, pt2);
                            string dimStr = StringHelper.Numbers.ConvertToArchitecturalText(len);

                            if (len > 0)
                            {
                                SketchCanvasItem item = DrawDimensionLine(
                                    pt1, pt2, 1, DimUnits,
                                    null, null, ledLen,
                                    1.0, "AUTODIM", p);

                                SitePlan2D.Children.Add(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a temporary blue line with a text label on every edge between consecutive points.
        /// It then builds a bottom dimension and a right-side dimension (left-side with
        /// swapPoints) across the polygon's bounding box.
        /// </summary>
        private void DimensionElementBounds(object sender, bool swapPoints)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                string type = "Unknown";
                if (_SelectedItems.Count > 0 && (_SelectedItems.First() is Polygon))
                {
                    type = "Polygon";

                    // Polygon
                    Polygon p = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;

                    // Get the points of the polygon
                    List<Vertex> vertices = new List<Vertex>();
                    // Minimum trackers start at 10000 and maximum trackers at 0. Example: points
                    // (0,0), (120,0), (120,48) give minx 0, maxx 120, miny 0 and maxy 48.
                    double minx = 10000;
                    double maxx = 0;
                    double miny = 10000;
                    double maxy = 0;

                    int cnt = 1;
                    foreach (System.Windows.Point point in p.Points)
                    {
                        if (point.X <= minx)
                            minx = point.X;

                        if (point.X > maxx)
                            maxx = point.X;

                        if (point.Y <= miny)
                            miny = point.Y;

                        if (point.Y > maxy)
                            maxy = point.Y;

                        vertices.Add(new Vertex(cnt, point.X, point.Y, 0));

                        cnt++;
                    }


                    // DIMENSION THE POLYGON

                    double perim = 0;

                    List<string> distsFt = new List<string>();
                    List<string> distsIn = new List<string>();
                    List<string> distsFtMD = new List<string>();
                    // Each edge from vertex i to i + 1 gets a temporary DeepSkyBlue line on
                    // DrawingCanvas, tagged "TEMP" and labelled with its length in architectural
                    // text.
                    for (int i = 0; i < vertices.Count - 1; i++)
                    {
                        double len = 0.0;

                        if (i + 1 <= vertices.Count - 1)
                        {
                            System.Windows.Point pt1 = new System.Windows.Point(vertices[i].X, vertices[i].Y);
                            System.Windows.Point pt2 = new System.Windows.Point(vertices[i + 1].X, vertices[i + 1].Y);

                            len = GetDistance(pt1, pt2);
                            string dimStr = StringHelper.Numbers.ConvertToArchitecturalText(len);

                            CreateLine(pt1, pt2, 0.3, 2.0, "TEMP", dimStr, Brushes.DeepSkyBlue,
                            DrawingCanvas);
                        }
                        else
                        {
                            System.Windows.Point pt1 = new System.Windows.Point(vertices[i].X, vertices[i].Y);
                            System.Windows.Point pt2 = new System.Windows.Point(vertices[0].X, vertices[0].Y);

                            len = GetDistance(pt1, pt2);
                            string dimStr = StringHelper.Numbers.ConvertToArchitecturalText(len);

                            CreateLine(pt1, pt2, 0.3, 2.0, "TEMP", dimStr, Brushes.DeepSkyBlue,
                            DrawingCanvas);
                        }

                        // Every edge also records its raw length text, its architectural text, and
                        // its length times 0.3048 followed by a comma, and perim accumulates the
                        // edge lengths.
                        distsFt.Add(len.ToString());
                        distsIn.Add(StringHelper.Numbers.ConvertToArchitecturalText(len));
                        distsFtMD.Add(string.Format("{0},", len * 0.3048));

                        perim += len;
                    }

                    // The box spans are rounded to four decimals. The Ft versions divide by 12 and
                    // then multiply by 0.3048, so a span of 120 becomes 10 and then 3.048.
                    double originalWidth = Math.Round(GetDistance(minx, 0, maxx, 0, 0),4); 
                    double originalHeight = Math.Round(GetDistance(0, miny, 0, maxy, 0),4);
                    double originalWidthFt = Math.Round(GetDistance(minx, 0, maxx, 0, 0) / 12.0 * 0.3048,4);
                    double originalHeightFt = Math.Round(GetDistance(0, miny, 0, maxy, 0) / 12.0 * 0.3048,4);

                    // The corners add the polygon's Margin.Left and Margin.Top to the point
                    // coordinates. Example: minx 0, maxy 48 and a margin of (200,100) give
                    // bottomLeft (200,148).
                    System.Windows.Point topLeft = new System.Windows.Point(minx + p.Margin.Left, miny + p.Margin.Top);
                    System.Windows.Point topRight = new System.Windows.Point(maxx + p.Margin.Left, miny + p.Margin.Top);
                    System.Windows.Point bottomRight = new System.Windows.Point(maxx + p.Margin.Left, maxy + p.Margin.Top);
                    System.Windows.Point bottomLeft = new System.Windows.Point(minx + p.Margin.Left, maxy + p.Margin.Top);

                    // FindExtremumPoints works on the unshifted vertices and returns the
                    // left-most, right-most, top-most and bottom-most vertices, each truncated to
                    // whole numbers.
                    var extremumPoints = FindExtremumPoints(vertices);

                    // Every leader starts 10 units beyond its extreme vertex.
                    double leaderLen = 10.0;
                    // The horizontal dimension runs along the box's bottom edge. LeaderLine1
                    // starts 10 units below the left-most vertex (Item1) and LeaderLine2 10 units
                    // below the right-most vertex (Item2), because Y grows downward on a WPF
                    // canvas.
                    SketchCanvasItem horizontalDim = CreateDimension(bottomLeft, bottomRight);
                    horizontalDim.LeaderLine1.Y1 = extremumPoints.Item1.Y + leaderLen;
                    horizontalDim.LeaderLine2.Y1 = extremumPoints.Item2.Y + leaderLen;
                    // Linking the dimension to p lets RemoveDimensionsForPolygon_Click find and
                    // delete it by reference.
                    horizontalDim.LinkedObject = p;

                    // This is the vertical dimension along the right edge of the box. Its leaders
                    // start to the right of the bottom-most and top-most points. With swapPoints
                    // it runs along the left edge, top to bottom, and its leaders start to the
                    // left of the top-most and bottom-most points.
                    SketchCanvasItem verticalDim = swapPoints ? CreateDimension(topLeft, bottomLeft) : CreateDimension(bottomRight, topRight);
                    if (swapPoints)
                    {
                        // LeaderLine1 pairs with the top-most vertex (Item3) here and with the
                        // bottom-most vertex (Item4) in the other branch, matching the reversed
                        // corner order passed to CreateDimension.
                        verticalDim.LeaderLine1.X1 = extremumPoints.Item3.X - leaderLen;
                        verticalDim.LeaderLine2.X1 = extremumPoints.Item4.X - leaderLen;
                    }
                    else
                    {
                        verticalDim.LeaderLine2.X1 = extremumPoints.Item3.X + leaderLen;
                        verticalDim.LeaderLine1.X1 = extremumPoints.Item4.X + leaderLen;
                    }
                    verticalDim.LinkedObject = p;
                }
            }
        }

        /// <summary>
        /// Find the left-most, right-most, top-most and bottom-most points in a List<Vertex>
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private (System.Windows.Point, System.Windows.Point, System.Windows.Point, System.Windows.Point) FindExtremumPoints(List<Vertex> vertices)
        {
            // Item1 is the smallest X (larger Y wins ties), Item2 the largest X (larger Y wins
            // ties), Item3 the smallest Y (larger X wins ties) and Item4 the largest Y (larger X
            // wins ties). Example for (0,0), (10,0), (10,6), (0,6): (0,6), (10,6), (10,0), (10,6).
            if (vertices == null || vertices.Count == 0)
            {
                throw new ArgumentException("List<Vertex> cannot be null or empty.");
            }

            // Initialize with extreme values
            System.Windows.Point lLPoint = new System.Windows.Point(int.MaxValue, int.MaxValue);
            // With coordinates inside the int range, the first vertex beats every seed, so it
            // fills all four slots before any real comparison takes place.
            System.Windows.Point uRPoint = new System.Windows.Point(int.MinValue, int.MaxValue);
            System.Windows.Point lRPoint = new System.Windows.Point(int.MinValue, int.MaxValue);
            System.Windows.Point uLPoint = new System.Windows.Point(int.MinValue, int.MinValue);

            // Iterate through the list of vertices
            foreach (Vertex vertex in vertices)
            {
                // Update lLPoint if the current vertex is lower-left-most
                if (vertex.X < lLPoint.X || (vertex.X == lLPoint.X && vertex.Y > lLPoint.Y))
                {
                    // The cast to int truncates toward zero, so a vertex at 12.7 is stored as 12,
                    // and later vertices are compared against that truncated value.
                    lLPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }

                // Update uRPoint if the current vertex is lower-right-most
                if (vertex.X > uRPoint.X || (vertex.X == uRPoint.X && vertex.Y > uRPoint.Y))
                {
                    uRPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }

                // Update lRPoint if the current vertex is top-most (right-most on ties)
                if (vertex.Y < lRPoint.Y || (vertex.Y == lRPoint.Y && vertex.X > lRPoint.X))
                {
                    lRPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }

                // Update uLPoint if the current vertex is bottom-most (right-most on ties)
                if (vertex.Y > uLPoint.Y || (vertex.Y == uLPoint.Y && vertex.X > uLPoint.X))
                {
                    uLPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }
            }

            // Return a tuple containing lLPoint, uRPoint, lRPoint, uLPoint
            return (lLPoint, uRPoint, lRPoint, uLPoint);
        }

        /// <summary>
        /// Find the bottom-left-most and bottom-right-most points in a List<Vertex>
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private (System.Windows.Point, System.Windows.Point) FindBottomLeftAndBottomRightMost(List<Vertex> vertices)
        {
            // Applies the same rules as Item1 and Item2 of FindExtremumPoints: the left-most and
            // right-most vertex, with the larger Y winning ties and coordinates truncated to int.
            if (vertices == null || vertices.Count == 0)
            {
                throw new ArgumentException("List<Vertex> cannot be null or empty.");
            }

            // Initialize with extreme values
            System.Windows.Point leastLeftPoint = new System.Windows.Point(int.MaxValue, int.MaxValue);  // Initialize with maximum possible values
            // Seeds for the right-most tracker start at int.MinValue for X, so the first vertex
            // always replaces it.
            System.Windows.Point mostRightPoint = new System.Windows.Point(int.MinValue, int.MaxValue);

            // Iterate through the list of vertices
            foreach (Vertex vertex in vertices)
            {
                // Update leastLeftPoint if the current vertex is left-most
                if (vertex.X < leastLeftPoint.X || (vertex.X == leastLeftPoint.X && vertex.Y > leastLeftPoint.Y))
                {
                    leastLeftPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }

                // Update mostRightPoint if the current vertex is right-most
                if (vertex.X > mostRightPoint.X || (vertex.X == mostRightPoint.X && vertex.Y > mostRightPoint.Y))
                {
                    mostRightPoint = new System.Windows.Point((int)vertex.X, (int)vertex.Y);
                }
            }

            // Return a tuple containing the extreme leastLeftPoint and mostRightPoint
            return (leastLeftPoint, mostRightPoint);
        }

        public SitePlan.Direction CheckDirection(List<PlayDesigner.Data_Structures.Vertex> points)
        {
            // Sums (x2 - x1) * (y2 + y1) over every edge, and the modulo closes the loop from the
            // last point back to the first. Example: (0,0), (10,0), (10,10) gives terms 0, 0 and
            // -100, so the sum is -100 and the result is Counterclockwise.
            double sum = 0;

            for (int i = 0; i < points.Count; i++)
            {
                PlayDesigner.Data_Structures.Vertex p1 = points[i];
                PlayDesigner.Data_Structures.Vertex p2 = points[(i + 1) % points.Count]; // Wrap around to the first point for the last iteration

                // Accumulate the signed area term of edge p1 -> p2
                sum += (p2.X - p1.X) * (p2.Y + p1.Y);
            }

            // An empty list, a single point or points on one line leave the sum at 0 and return
            // Collinear.
            if (sum > 0)
            {
                return Direction.Clockwise;
            }
            else if (sum < 0)
            {
                return Direction.Counterclockwise;
            }
            else
            {
                return Direction.Collinear;
            }
        }

        /// <summary>
        /// Takes the cross product of point1's vector from the origin and the step from point1 to
        /// point2. Example: point1 (1,0) and point2 (1,1) give 1 * 1 - 0 * 0 = 1, so the result is
        /// true.
        /// </summary>
        public static bool Point2IsLeftOfPoint1(System.Windows.Point point1, System.Windows.Point point2)
        {
            Vector vector1 = point1 - new System.Windows.Point(0, 0);
            Vector vector2 = point2 - point1;

            double crossProduct = vector1.X * vector2.Y - vector1.Y * vector2.X;

            // Only a positive cross product returns true; zero, which covers collinear points and
            // a point1 at the origin, returns false just like a right turn.
            if (crossProduct > 0)
            {
                // Point2 is to the left of Point1
                return true;
            }
            else if (crossProduct < 0)
            {
                // Point2 is to the right of Point1
                return false;
            }
            else
            {
                // Point2 is collinear with Point1 and the origin
                return false;
            }
        }

        private void DimensionPolygon_Click(object sender, RoutedEventArgs e)
        {
            // Passing false does not prevent swapping, because DimensionElement turns it on for
            // counterclockwise polygons.
            DimensionElement(sender, false);
        }

        private void DimensionPolygonBoundsBottomRight_Click(object sender, RoutedEventArgs e)
        {
            // False builds the vertical bounds dimension along the right edge of the box.
            DimensionElementBounds(sender, false);
        }

        private void DimensionPolygonBoundsBottomLeft_Click(object sender, RoutedEventArgs e)
        {
            // True moves the vertical bounds dimension to the left edge of the box.
            DimensionElementBounds(sender, true);
        }

        private void RemoveDimensionsForPolygon_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same guards as the dimension commands: the menu's Tag must be a Polygon and
            // the first selected item must be a Polygon.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                if (_SelectedItems.Count > 0 && (_SelectedItems.First() is Polygon))
                {
                    Polygon p = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;

                    // Create an invisible parent window
                    Window parentWindow = new Window
                    {
                        Width = 0,
                        Height = 0,
                        WindowStyle = WindowStyle.None,
                        ShowInTaskbar = false,
                        Topmost = true,
                        Visibility = Visibility.Hidden
                    };

                    // Show the parent window
                    parentWindow.Show();

                    // Show the MessageBox with the invisible parent
                    MessageBoxResult result = MessageBox.Show(parentWindow, "Are you sure you want to remove the dimensions for the selected polygon?", "Remove Dimensions", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    // Close the invisible parent window after the message box is closed
                    parentWindow.Close();

                    // Only a Yes answer removes anything.
                    if (result == MessageBoxResult.Yes)
                    {
                        // Matches are collected first and removed afterwards, because removing
                        // inside the foreach would change SitePlan2D.Children while it is being
                        // enumerated.
                        List<SketchCanvasItem> toRemove = new List<SketchCanvasItem>();
                        foreach (var child in SitePlan2D.Children)
                        {
                            // Matching is by reference to this polygon. Dimensions linked to other
                            // polygons, children that are not SketchCanvasItem, and the TEMP lines
                            // on DrawingCanvas all stay.
                            if (child is SketchCanvasItem && (child as SketchCanvasItem).LinkedObject == p)
                            {
                                toRemove.Add(child as SketchCanvasItem);
                            }
                        }

                        foreach (SketchCanvasItem item in toRemove)
                            SitePlan2D.Children.Remove(item as UIElement);
                    }
                }
            }
        }
        #endregion

        #region Ground Texture Polyline
        /// <summary>
        /// Marks the polygon for a ground texture by storing "GROUNDTEXTURE|" plus the chosen name
        /// in the polygon's own Tag, which is separate from the menu's Tag that holds the polygon.
        /// </summary>
        private void GroundTexture_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
            {
                if (_SelectedItems.Count > 0 && (_SelectedItems.First() is Polygon))
                {
                    ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;
                    Polygon p = cm.Tag as Polygon;
                    TextureSelectionWindow tsw = new TextureSelectionWindow(_MainWindow);
                    tsw.ShowDialog();
                    // An empty TextureName sets the polygon's Tag to null, which removes any
                    // earlier texture mark.
                    if (tsw.TextureName != string.Empty)
                    {
                        p.Tag = string.Format("GROUNDTEXTURE|{0}", tsw.TextureName);
                        ((sender as MenuItem).Parent as ContextMenu).Tag = p;
                    }
                    else
                    {
                        p.Tag = null;
                        ((sender as MenuItem).Parent as ContextMenu).Tag = p;
                    }
                }
            }
        }
        #endregion

        #region Ellipse Offset
        /// <summary>
        /// Draws a second ellipse grown or shrunk by a typed offset around the ellipse held in the
        /// menu's Tag. The first selected item must be an Ellipse.
        /// </summary>
        private void OffsetEllipse_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
            {
                if (_SelectedItems.Count > 0 && (_SelectedItems.First() is Ellipse))
                {
                    ContextMenu cm = (sender as MenuItem).Parent as ContextMenu;

                    var flds = new List<FieldType>()
                    {
                        new FieldType() { Name="OffsetInches", Description="Offset (Inches)", FieldWidth=60, Value="" },
                    };
                    // This prompt opens at position 0,0 rather than near the window or mouse.
                    UserPromptWindow selOpt = new UserPromptWindow("Set Ellipse Offset", string.Format("Enter the offset in inches.\nNote: Setting the offset to zero\ncancels the offset."), flds, false, false, 0, 0);
                    selOpt.ShowDialog();

                    // Blank or invalid text parses to 0, which the next check treats as a cancel.
                    double.TryParse(selOpt.Fields["OffsetInches"].Value, out double offset);

                    // Any nonzero offset is applied, so a negative value gives an ellipse smaller
                    // than the original.
                    if (offset != 0)
                    {
                        Ellipse e1 = cm.Tag as Ellipse;

                        // The new bounds move the ellipse's margin-based box outward by the offset
                        // on every side. Example: a margin of (100,50), a size of 40 by 20 and an
                        // offset of 6 give (94,44) to (146,76), a box of 52 by 32.
                        System.Windows.Point pt1 = new System.Windows.Point(e1.Margin.Left - offset, e1.Margin.Top - offset);
                        System.Windows.Point pt2 = new System.Windows.Point(e1.Margin.Left + e1.Width + offset, e1.Margin.Top + e1.Height + offset);

                        // The offset ellipse is added to DrawingCanvas as a new element, and the
                        // original ellipse is left unchanged.
                        Ellipse e2 = CreateEllipse(pt1, pt2, 1.0, 1.0, "ELLIPSE", Brushes.Black, true);
                        DrawingCanvas.Children.Add(e2);
                    }
                }
            }
        }
        #endregion

        #region Context Menu Management
        /// <summary>
        /// The polygon goes into the menu's Tag, which every polygon handler reads back through the
        /// clicked item's Parent; separators split the menu into information, texture, dimension,
        /// edit, delete, duplicate and z-order groups.
        /// </summary>
        private ContextMenu CreatePolyContextMenu(Polygon poly)
        {
            ContextMenu c = new ContextMenu() { Tag = poly };

            MenuItem i = new MenuItem();
            i.Header = "Get Polygon Information";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += GetInformation_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Ground Texture Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += GroundTexture_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Dimension Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            // Three dimension commands share DimensionElement and DimensionElementBounds, and the
            // two bounds entries differ only in the swapPoints flag their handlers pass.
            i.Click += DimensionPolygon_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Dimension Polygon Bounds (Bottom-Right)";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += DimensionPolygonBoundsBottomRight_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Dimension Polygon Bounds (Bottom-Left)";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += DimensionPolygonBoundsBottomLeft_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Remove Dimensions for Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += RemoveDimensionsForPolygon_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Offset Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += OffsetPolygon_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Explode Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += ExplodePolygon_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Delete Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            // Delete, duplicate and z-order handlers are shared with the line menu and receive the
            // shape through the menu's Tag.
            i.Click += DeleteElement_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Duplicate Polygon";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += DuplicateElement_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Send to Front";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += SendToFront_Click;
            c.Items.Add(i);
            i = new MenuItem();
            i.Header = "Send to Back";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += SendToBack_Click;
            c.Items.Add(i);

            return c;
        }

        /// <summary>
        /// Builds the line's menu the same way as the polygon menu, with the line in Tag, so the
        /// shared handlers can tell which shape they act on.
        /// </summary>
        private ContextMenu CreateLineContextMenu(Line line)
        {
            ContextMenu c = new ContextMenu() { Tag = line };

            MenuItem i = new MenuItem();
            i.Header = "Get Line Information";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += GetInformation_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Dimension Line";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            // The line dimension command uses its own handler, DimensionLine_Click, rather than
            // the polygon dimension methods.
            i.Click += DimensionLine_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Reset Line Margin";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            // Reset Line Margin is wired to ResetElementMargin_Click and appears only on the line
            // menu.
            i.Click += ResetElementMargin_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Delete Line";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += DeleteElement_Click;
            c.Items.Add(i);

            c.Items.Add(new Separator());

            i = new MenuItem();
            i.Header = "Duplicate Line";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += DuplicateElement_Click;
            c.Items.Add(i);

            i = new MenuItem();
            i.Header = "Send to Front";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += SendToFront_Click;
            c.Items.Add(i);
            i = new MenuItem();
            i.Header = "Send to Back";
            i.HorizontalAlignment = HorizontalAlignment.Left;
            i.FontWeight = FontWeights.Normal;
            i.Click += SendToBack_Click;
            c.Items.Add(i);

            return c;
        }
        #endregion
    }
}
