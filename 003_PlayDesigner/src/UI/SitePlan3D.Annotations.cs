/*
 * Handles the annotation features of the 2D site plan. Right-clicking the rectangle or ellipse
 * tool button opens a prompt for a size in feet, which is stored in inches in shape-size fields.
 * Polygon and line context menus carry their shape in the menu's Tag, and every polygon handler
 * here reads the shape back from that Tag and also requires the first selected item to be a
 * polygon. The dimensioning handlers draw dimension items into SitePlan2D and set LinkedObject to
 * the polygon on the bounds items, and the remove handler looks for items with that link. Helper
 * methods work out a polygon's winding direction and its extreme vertices, and the bounds layout
 * depends on both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Annotations

        /// <summary>
        /// Set rectangle width and height.
        /// </summary>
        private void RectangleToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a right-button press opens the size prompt. Any other press leaves
            // _RectangleWidth and _RectangleHeight as they are.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                System.Windows.Forms.Screen _CurrentScreen =
                    System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(
                        Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));

                Matrix m = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform scale = new ScaleTransform(1 / m.M11, 1 / m.M22);

                double Left_ = 0;
                double Top_ = 0;

                // In a normal window the prompt sits at a fixed offset from the window's top-left
                // corner. For example, a window at (100, 50) puts it at (465, 210). For any other
                // state, such as maximized, it is placed at the mouse position after
                // GetClosestPoint, shifted 50 units down.
                if (this.WindowState == WindowState.Normal)
                {
                    Left_ = this.Left + 365;
                    Top_ = this.Top + 160;
                }
                else
                {
                    // The position is measured relative to _MainWindow, not this window, and is
                    // passed through GetClosestPoint before it is used.
                    System.Windows.Point _MousePosition = e.GetPosition(_MainWindow);
                    _MousePosition = GetClosestPoint(_MousePosition);
                    Left_ = _MousePosition.X;
                    Top_ = _MousePosition.Y + 50;
                }

                // The Name values are the keys used to read the entries back from win.Fields
                // below. Renaming one means renaming its lookup as well.
                List<FieldType> _Fields = new List<FieldType>()
                {
                    new FieldType(){Name = "RectWidth", Description = "Width", FieldWidth = 60, Value=""},
                    new FieldType(){Name = "RectHeight", Description = "Height", FieldWidth = 60, Value=""}
                };

                UserPromptWindow win = new UserPromptWindow("Set Rectangle Width and Height",
                    String.Format("Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint."),
                    _Fields, false, false, Left_, Top_);
                // ShowDialog blocks until the prompt closes, so the field values read next hold
                // what the user entered.
                win.ShowDialog();

                double _Width = 0;
                double _Height = 0;

                // A failed TryParse sets the out value to 0, so blank or unparsable text counts as
                // zero and clears the size constraint.
                double.TryParse(win.Fields["RectWidth"].Value, out _Width);
                double.TryParse(win.Fields["RectHeight"].Value, out _Height);

                // Both entries must be nonzero to set a constraint. Feet are converted to inches
                // by multiplying by 12, so 10 ft by 4.5 ft is stored as 120 by 54. If either entry
                // is zero, both sizes are reset to 0.
                if (_Width != 0 && _Height != 0)
                {
                    _RectangleWidth = _Width * 12;
                    _RectangleHeight = _Height * 12;
                }
                else
                {
                    _RectangleWidth = 0;
                    _RectangleHeight = 0;
                }
            }
        }

        /// <summary>
        /// Set ellipse width and height.
        /// </summary>
        private void EllipseToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the rectangle handler, but writes _EllipseWidth and _EllipseHeight. Only a
            // right-button press does anything.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                System.Windows.Forms.Screen[] _ScreenArray = System.Windows.Forms.Screen.AllScreens;

                System.Windows.Forms.Screen _CurrentScreen =
                    System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(
                        Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));

                Matrix m = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform scale = new ScaleTransform(1 / m.M11, 1 / m.M22);

                double Left_ = 0;
                double Top_ = 0;

                // Same placement rule as the rectangle prompt: a fixed offset of (365, 160) in a
                // normal window, otherwise the snapped mouse position 50 units lower.
                if (this.WindowState == WindowState.Normal)
                {
                    Left_ = this.Left + 365;
                    Top_ = this.Top + 160;
                }
                else
                {
                    System.Windows.Point _MousePosition = e.GetPosition(_MainWindow);
                    _MousePosition = GetClosestPoint(_MousePosition);

                    Left_ = _MousePosition.X;
                    Top_ = _MousePosition.Y + 50;
                }

                // These Name values must match the keys read from win.Fields after the dialog
                // closes.
                List<FieldType> _Fields = new List<FieldType>()
                {
                    new FieldType(){Name = "EllipseWidth", Description = "Width", FieldWidth = 60, Value=""},
                    new FieldType(){Name = "EllipseHeight", Description = "Height", FieldWidth = 60, Value=""}
                };

                UserPromptWindow win = new UserPromptWindow("Set Ellipse Width and Height",
                    String.Format("Enter the width and height in feet.\nNote: Setting the width or height to zero\nwill remove size constraint."),
                    _Fields, false, false, Left_, Top_);
                win.ShowDialog();

                double _Width = 0;
                double _Height = 0;

                // Blank or unparsable text leaves 0, which is treated below as removing the
                // constraint.
                double.TryParse(win.Fields["EllipseWidth"].Value, out _Width);
                double.TryParse(win.Fields["EllipseHeight"].Value, out _Height);

                // A nonzero pair is stored in inches, so 3 ft by 2 ft becomes 36 by 24. Otherwise
                // both are zeroed together.
                if (_Width != 0 && _Height != 0)
                {
                    _EllipseWidth = _Width * 12;
                    _EllipseHeight = _Height * 12;
                }
                else
                {
                    _EllipseWidth = 0;
                    _EllipseHeight = 0;
                }
            }
        }

        /// <summary>
        /// Draw dimensions around an existing polygon.
        /// </summary>
        private void DimensionElement(object sender, bool swapPoints)
        {
            // Runs only when the clicked item belongs to a ContextMenu whose Tag is a Polygon, as
            // CreatePolyContextMenu builds it, and the first selected item is a polygon.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon poly)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    // The polygon to dimension comes from the context menu's Tag, not from
                    // _SelectedItems.
                    Polygon _Polygon = (sender as MenuItem).Parent is ContextMenu ? ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon : null;

                    // Vertices are numbered from 1 in the order of the polygon's Points, which is
                    // the order the edge loop below walks.
                    List<Vertex> _Vertices = new List<Vertex>();
                    double _Left = 10000;
                    double _Right = 0;
                    double _Top = 10000;
                    double _Bottom = 0;

                    int _Count = 1;

                    foreach (Point _Point in _Polygon.Points)
                    {
                        if (_Point.X <= _Left) _Left = _Point.X;
                        if (_Point.X > _Right) _Right = _Point.X;

                        if (_Point.Y <= _Top) _Top = _Point.Y;
                        if (_Point.Y > _Bottom) _Bottom = _Point.Y;

                        _Vertices.Add(new Vertex(_Count, _Point.X, _Point.Y, 0));
                        _Count++;
                    }


                    // A counterclockwise result forces swapPoints on, whatever the caller passed,
                    // so every edge is handed to DrawDimensionLine with its endpoints reversed.
                    // Clockwise and Collinear results keep the caller's flag.
                    Direction _Direction = CheckDirection(_Vertices);

                    if (_Direction == Direction.Counterclockwise) swapPoints = true;

                    double _LeaderLength = 0;

                    // Leader length comes from LeaderLengthTb. Text that is empty or does not
                    // parse gives 0.
                    double.TryParse(LeaderLengthTb.Text.Trim(), out _LeaderLength);

                    // The index runs from 0 to Count - 2 and pairs each vertex with the next one.
                    // For four points that gives edges 1-2, 2-3 and 3-4.
                    for (int ndx = 0; ndx < _Vertices.Count - 1; ndx++)
                    {
                        double _WidthInFeet = 0;

                        if (ndx + 1 <= (_Vertices.Count - 1))
                        {
                            Point _Point1 = new Point(_Vertices[ndx].X, _Vertices[ndx].Y);
                            Point _Point2 = new Point(_Vertices[ndx + 1].X, _Vertices[ndx + 1].Y);

                            if (swapPoints)
                            {
                                // SwapPoints returns both points as a tuple, and both items
                                // replace the originals.
                                var swappedPoints = SwapPoints(_Point1, _Point2);
                                _Point1 = swappedPoints.Item1;
                                _Point2 = swappedPoints.Item2;
                            }

                            // Edges whose distance is not above zero get no dimension item.
                            _WidthInFeet = GetDistance(_Point1, _Point2);
                            string _DisplayText = StringHelper.Numbers.ConvertToArchitecturalText(_WidthInFeet, 1);

                            if (_WidthInFeet > 0)
                            {
                                // The polygon goes to DrawDimensionLine along with the AUTODIM
                                // tag. The result is added to SitePlan2D, the collection that
                                // RemoveDimensionsForPolygon_Click searches.
                                SketchCanvasItem _SketchCanvasItem = DrawDimensionLine(_Point1, _Point2, 1, DimUnits, null, null, _LeaderLength, 1, "AUTODIM", _Polygon);
                                SitePlan2D.Children.Add(_SketchCanvasItem);
                            }
                        }
                        else
                        {
                            Point _Point1 = new Point(_Vertices[ndx].X, _Vertices[ndx].Y);
                            Point _Point2 = new Point(_Vertices[0].X, _Vertices[0].Y);

                            _WidthInFeet = GetDistance(_Point1, _Point2);
                            string _DisplayText = StringHelper.Numbers.ConvertToArchitecturalText(_WidthInFeet, 1);

                            if (_WidthInFeet > 0)
                            {
                                SketchCanvasItem _SketchCanvasItem = DrawDimensionLine(_Point1, _Point2, 1, DimUnits, null, null, _LeaderLength, 1, "AUTODIM", _Polygon);
                                SitePlan2D.Children.Add(_SketchCanvasItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draw dimensions around an existing polygon's bounds.
        /// </summary>
        private void DimensionElementBounds(object sender, bool swapPoints)
        {
            // Uses the same guard as DimensionElement: the menu's Tag must be a Polygon and the
            // first selected item must be a polygon.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon poly)
            {
                string _PolyText = "Unknown";

                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    _PolyText = "Polygon";

                    Polygon _Polygon = (sender as MenuItem).Parent is ContextMenu ? ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon : null;

                    // The bounding box is kept in the polygon's own point coordinates. The Margin
                    // offset is added only when the corners are built.
                    List<Vertex> _Vertices = new List<Vertex>();
                    double _Left = 10000;
                    double _Right = 0;
                    double _Top = 10000;
                    double _Bottom = 0;

                    int _Count = 1;

                    foreach (Point _Point in _Polygon.Points)
                    {
                        if (_Point.X <= _Left) _Left = _Point.X;
                        if (_Point.X > _Right) _Right = _Point.X;

                        if (_Point.Y <= _Top) _Top = _Point.Y;
                        if (_Point.Y > _Bottom) _Bottom = _Point.Y;

                        _Vertices.Add(new Vertex(_Count, _Point.X, _Point.Y, 0));
                        _Count++;
                    }

                    #region Individual Dimensions

                    double _DimTotal = 0;

                    List<string> _DimensionStrings = new List<string>();
                    List<string> _ArchDimensionStrings = new List<string>();
                    List<string> _MetricDimensionStrings = new List<string>();
                    // Each edge between consecutive vertices gets a temporary labelled line on
                    // DrawingCanvas, tagged TEMP, drawn in DeepSkyBlue, with its length shown as
                    // architectural text.
                    for (int ndx = 0; ndx < _Vertices.Count - 1; ndx++)
                    {
                        double _WidthInFeet = 0;

                        if (ndx + 1 <= (_Vertices.Count - 1))
                        {
                            Point _Point1 = new Point(_Vertices[ndx].X, _Vertices[ndx].Y);
                            Point _Point2 = new Point(_Vertices[ndx + 1].X, _Vertices[ndx + 1].Y);

                            _WidthInFeet = GetDistance(_Point1, _Point2);
                            string _DisplayText = StringHelper.Numbers.ConvertToArchitecturalText(_WidthInFeet, 1);

                            CreateLine(_Point1, _Point2, 0.3, 2, "TEMP", _DisplayText, Brushes.DeepSkyBlue, DrawingCanvas);
                        }
                        else
                        {
                            Point _Point1 = new Point(_Vertices[ndx].X, _Vertices[ndx].Y);
                            Point _Point2 = new Point(_Vertices[0].X, _Vertices[0].Y);

                            _WidthInFeet = GetDistance(_Point1, _Point2);
                            string _DisplayText = StringHelper.Numbers.ConvertToArchitecturalText(_WidthInFeet, 1);

                            CreateLine(_Point1, _Point2, 0.3, 2, "TEMP", _DisplayText, Brushes.DeepSkyBlue, DrawingCanvas);
                        }

                        _DimensionStrings.Add(_WidthInFeet.ToString());
                        _ArchDimensionStrings.Add(StringHelper.Numbers.ConvertToArchitecturalText(_WidthInFeet, 1));
                        _MetricDimensionStrings.Add($"{_WidthInFeet * 0.3048},");
                        _DimTotal += _WidthInFeet;
                    }
                    #endregion

                    double _Width = Math.Round(GetDistance(_Left, 0, _Right, 0, 0), 4);
                    double _Height = Math.Round(GetDistance(0, _Top, 0, _Bottom, 0), 4);
                    double _MetricWidth = Math.Round((GetDistance(_Left, 0, _Right, 0, 0) / 12) * 0.3048, 4);
                    double _MetricHeight = Math.Round((GetDistance(0, _Top, 0, _Bottom, 0) / 12) * 0.3048, 4);

                    //Mark corners
                    Point _TopLeft = new Point(_Left + _Polygon.Margin.Left, _Top + _Polygon.Margin.Top);
                    // Every corner adds the polygon's Margin.Left and Margin.Top. With _Left of 20
                    // and Margin.Left of 100, for example, the left corners sit at X 120.
                    Point _TopRight = new Point(_Right + _Polygon.Margin.Left, _Top + _Polygon.Margin.Top);
                    Point _BottomRight = new Point(_Right + _Polygon.Margin.Left, _Bottom + _Polygon.Margin.Top);
                    Point _BottomLeft = new Point(_Left + _Polygon.Margin.Left, _Bottom + _Polygon.Margin.Top);

                    #region Bounds Dimensions
                    (Point, Point, Point, Point) _Extremum = FindExtremumPoints(_Vertices);

                    // Leader starts are set this many units below, to the right of or to the left
                    // of the extreme vertices.
                    double _DimLineOffset = 10;

                    // The bottom dimension spans the bottom-left to bottom-right corners. Its
                    // leader starts are moved 10 units below the far-left vertex (Item1) and the
                    // far-right vertex (Item2). A far-left vertex at Y 80, for example, gives
                    // LeaderLine1.Y1 = 90.
                    SketchCanvasItem item1 = CreateDimension(_BottomLeft, _BottomRight);
                    item1.LeaderLine1.Y1 = _Extremum.Item1.Y + _DimLineOffset;
                    item1.LeaderLine2.Y1 = _Extremum.Item2.Y + _DimLineOffset;
                    // LinkedObject is what lets RemoveDimensionsForPolygon_Click find this item
                    // later by reference.
                    item1.LinkedObject = _Polygon;

                    // Right edge, bottom to top, where LeaderLine1 follows the far-bottom vertex
                    // and LeaderLine2 the far-top one. With swapPoints, left edge, top to bottom,
                    // where LeaderLine1 follows the far-top vertex and LeaderLine2 the far-bottom one.
                    SketchCanvasItem item2 = swapPoints ? CreateDimension(_TopLeft, _BottomLeft) : CreateDimension(_BottomRight, _TopRight);
                    if (swapPoints)
                    {
                        // Left-edge case: leaders start 10 units left of the far-top (Item3) and
                        // far-bottom (Item4) vertices. A far-top vertex at X 50 gives X1 = 40.
                        item2.LeaderLine1.X1 = _Extremum.Item3.X - _DimLineOffset;
                        item2.LeaderLine2.X1 = _Extremum.Item4.X - _DimLineOffset;
                    }
                    else
                    {
                        // Right-edge case: leaders start 10 units right of the extreme vertices. A
                        // far-top vertex at X 50 gives LeaderLine2.X1 = 60.
                        item2.LeaderLine2.X1 = _Extremum.Item3.X + _DimLineOffset;
                        item2.LeaderLine1.X1 = _Extremum.Item4.X + _DimLineOffset;
                    }
                    item2.LinkedObject = _Polygon;
                    #endregion
                }
            }
        }

        /// <summary>
        /// Find the extreme 4 vertices for the polygon.
        /// </summary>
        private (Point, Point, Point, Point) FindExtremumPoints(List<Vertex> vertices)
        {
            // Throws ArgumentException on a null or empty list, so callers must pass at least one
            // vertex.
            if (vertices == null || vertices.Count == 0)
                throw new ArgumentException("List<Vertex> cannot be null or empty.");

            // The seeds start at int.MaxValue or int.MinValue so that the first vertex replaces
            // each of them. Stored points are truncated to whole numbers, and later vertices are
            // compared against those truncated values.
            Point _FarLeft = new Point(int.MaxValue, int.MaxValue);
            Point _FarRight = new Point(int.MinValue, int.MaxValue);
            Point _FarTop = new Point(int.MinValue, int.MaxValue);
            Point _FarBottom = new Point(int.MinValue, int.MinValue);

            foreach (var vertex in vertices)
            {
                // Ties are broken toward the larger Y on the left and right, and toward the larger
                // X on the top and bottom. For (0,0), (10,0), (10,8), (0,8) the result is far-left
                // (0,8), far-right (10,8), far-top (10,0) and far-bottom (10,8).
                if (vertex.X < _FarLeft.X || (vertex.X == _FarLeft.X && vertex.Y > _FarLeft.Y))
                    _FarLeft = new Point((int)vertex.X, (int)vertex.Y);

                if (vertex.X > _FarRight.X || (vertex.X == _FarRight.X && vertex.Y > _FarRight.Y))
                    _FarRight = new Point((int)vertex.X, (int)vertex.Y);

                if (vertex.Y < _FarTop.Y || (vertex.Y == _FarTop.Y && vertex.X > _FarTop.X))
                    _FarTop = new Point((int)vertex.X, (int)vertex.Y);

                if (vertex.Y > _FarBottom.Y || (vertex.Y == _FarBottom.Y && vertex.X > _FarBottom.X))
                    _FarBottom = new Point((int)vertex.X, (int)vertex.Y);
            }

            return (_FarLeft, _FarRight, _FarTop, _FarBottom);
        }

        /// <summary>
        /// Find the left and right most points in the list.
        /// </summary>
        private (Point, Point) FindBottomLeftAndBottomRightMost(List<Vertex> vertices)
        {
            // Uses the same null-or-empty rule as FindExtremumPoints.
            if (vertices == null || vertices.Count == 0)
                throw new ArgumentException("List<Vertex> cannot be null or empty.");

            // Applies the same seeds, tie rules and truncation as the first two results of
            // FindExtremumPoints, so both methods agree on the far-left and far-right vertices.
            Point _FarLeft = new Point(int.MaxValue, int.MaxValue);
            Point _FarRight = new Point(int.MinValue, int.MaxValue);

            foreach (var vertex in vertices)
            {
                if (vertex.X < _FarLeft.X || (vertex.X == _FarLeft.X && vertex.Y > _FarLeft.Y))
                {
                    _FarLeft = new Point((int)vertex.X, (int)vertex.Y);
                }

                if (vertex.X > _FarRight.X || (vertex.X == _FarRight.X && vertex.Y > _FarRight.Y))
                {
                    _FarRight = new Point((int)vertex.X, (int)vertex.Y);
                }
            }

            return (_FarLeft, _FarRight);
        }

        /// <summary>
        /// Is the outline of the shape clock or counter clockwise?
        /// </summary>
        public SitePlan3D.Direction CheckDirection(List<Vertex> points)
        {
            // The sum is twice the signed area. An empty or single-point list adds nothing and is
            // reported as Collinear.
            double area = 0;

            for (int i = 0; i < points.Count; i++)
            {
                Vertex current = points[i];
                Vertex next = points[(i + 1) % points.Count]; // Handles wrapping for the last point

                // Shoelace formula for cross product
                area += (next.X - current.X) * (next.Y + current.Y);
            }

            // With screen Y growing downward, the square (0,0), (10,0), (10,10), (0,10), which
            // moves right and then down, sums to -200. It is therefore reported as
            // Counterclockwise.
            if (area > 0)
            {
                return Direction.Clockwise;
            }
            else if (area < 0)
            {
                return Direction.Counterclockwise;
            }
            else
            {
                return Direction.Collinear;
            }
        }

        /// <summary>
        /// Is point 2 left of point 1?
        /// </summary>
        public static bool Point2IsLeftOfPoint1(Point point1, Point point2)
        {
            // Vector A is represented by the point (point1 - origin)
            Vector A = point1 - new Point(0, 0);

            // Vector B is the direction from point1 to point2
            Vector B = point2 - point1;

            // Cross product of A and B (in 2D, we only need the z-component)
            double crossProduct = A.X * B.Y - A.Y * B.X;

            // If the cross product is positive, B is to the left of A
            // If the cross product is negative, B is to the right of A
            // If the cross product is zero, B is collinear with A

            if (crossProduct > 0)
            {
                return true;
            }
            else if (crossProduct < 0)
            {
                return false;
            }
            else
            {
                // The collinear case also returns false, so only a strictly positive cross product
                // counts as left. For example, point1 (1,0) and point2 (1,1) give a cross product
                // of 1, which returns true.
                return false;
            }
        }

        /// <summary>
        /// Dimension a polygon.
        /// </summary>
        private void DimensionPolygon_Click(object sender, RoutedEventArgs e)
        {
            // The false flag can still be overridden inside DimensionElement when the polygon
            // winds counterclockwise.
            DimensionElement(sender, false);
        }

        /// <summary>
        /// Dimension a polygon's bottom-right bounds.
        /// </summary>
        private void DimensionPolygonBoundsBottomRight_Click(object sender, RoutedEventArgs e)
        {
            // With no swap, the side dimension runs up the right edge of the bounds. The bottom
            // dimension is the same in both bounds variants.
            DimensionElementBounds(sender, false);
        }

        /// <summary>
        /// Dimension a polygon's bottom-left bounds.
        /// </summary>
        private void DimensionPolygonBoundsBottomLeft_Click(object sender, RoutedEventArgs e)
        {
            // With the swap, the side dimension runs down the left edge, and its leaders are
            // offset to the left.
            DimensionElementBounds(sender, true);
        }

        /// <summary>
        /// Remove the dimensions that are linked to a polygon.
        /// </summary>
        private void RemoveDimensionsForPolygon_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same guard as the dimensioning handlers, so this only acts on a polygon
            // menu with a polygon selected.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon poly)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    Polygon _Polygon = (sender as MenuItem).Parent is ContextMenu ? ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon : null;

                    // Nothing is removed unless the user answers Yes.
                    MessageBoxResult _Result = System.Windows.MessageBox.Show($"Are you sure you want to remove the dimensions for the selected polygon?",
                        "Remove Dimensions", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (_Result == MessageBoxResult.Yes)
                    {
                        // Matches are collected first and removed in a second pass, so
                        // SitePlan2D.Children is not changed while it is being enumerated.
                        List<SketchCanvasItem> _RemoveItems = new List<SketchCanvasItem>();

                        foreach (UIElement _UIElement in SitePlan2D.Children)
                        {
                            // The match is by reference to the tagged polygon. Only SitePlan2D
                            // children are searched, so the TEMP edge lines on DrawingCanvas are
                            // left in place.
                            if (_UIElement is SketchCanvasItem && (_UIElement as SketchCanvasItem).LinkedObject == _Polygon)
                            {
                                _RemoveItems.Add(_UIElement as SketchCanvasItem);
                            }
                        }

                        foreach (SketchCanvasItem _SketchCanvasItem in _RemoveItems)
                        {
                            SitePlan2D.Children.Remove(_SketchCanvasItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Menu item to add a ground texture to selected polygon.
        /// </summary>
        private void GroundTexture_Click(object sender, RoutedEventArgs e)
        {
            // Runs only for a polygon menu with a polygon selected first.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu contextMenu && contextMenu.Tag is Polygon poly)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
                {
                    ContextMenu _ContextMenu = (sender as MenuItem).Parent as ContextMenu;

                    Polygon _Polygon = contextMenu.Tag as Polygon;

                    // The texture picker is modal. Its TextureName is read only after ShowDialog
                    // returns.
                    PlayDesigner.UI.Forms.TextureSelectionWindow win = new Forms.TextureSelectionWindow(_MainWindow);
                    win.ShowDialog();

                    // A chosen texture is stored on the polygon's own Tag as a pipe-separated
                    // pair, such as GROUNDTEXTURE|Grass. An empty name sets the Tag to null, which
                    // removes any texture. The menu's Tag is then set back to the same polygon.
                    if (win.TextureName != string.Empty)
                    {
                        _Polygon.Tag = String.Format("GROUNDTEXTURE|{0}", win.TextureName);
                        ((sender as MenuItem).Parent as ContextMenu).Tag = _Polygon;
                    }
                    else
                    {
                        _Polygon.Tag = null;
                        ((sender as MenuItem).Parent as ContextMenu).Tag = _Polygon;
                    }
                }
            }
        }

        /// <summary>
        /// Offset ellipse to create a donut effect.
        /// </summary>
        private void OffsetEllipse_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when the menu's Tag is an Ellipse and the first selected item is an
            // ellipse.
            if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu contextMenu && contextMenu.Tag is Ellipse ellipse)
            {
                if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
                {
                    ContextMenu _ContextMenu = (sender as MenuItem).Parent as ContextMenu;

                    List<FieldType> _Fields = new List<FieldType>()
                    {
                        new FieldType(){Name = "OffsetInches", Description = "Offset (Inches)", FieldWidth = 60, Value=""},
                    };

                    // This prompt is placed at (0, 0), unlike the tool-size prompts, which are
                    // positioned relative to the window.
                    UserPromptWindow win = new UserPromptWindow("Set Ellipse Offset",
                        String.Format($"Enter the offset in inches.\nNote: Setting the offset to zero\ncancels the offset."),
                        _Fields, false, false, 0, 0);
                    win.ShowDialog();

                    double _Inches = 0;

                    // Blank or unparsable text leaves 0, which makes the handler add nothing.
                    double.TryParse(win.Fields["OffsetInches"].Value, out _Inches);

                    // The entry is used directly as canvas units, matching the feet-to-inches
                    // convention above. The offset grows the bounding box by that amount on every
                    // side: margin (100, 50), size 40 by 20 and offset 6 give (94, 44) to (146,
                    // 76). A negative entry shrinks the box instead.
                    if (_Inches != 0)
                    {
                        Ellipse _Ellipse = _ContextMenu.Tag as Ellipse;

                        Point _OffsetPointStart = new Point(_Ellipse.Margin.Left - _Inches, _Ellipse.Margin.Top - _Inches);
                        Point _OffsetPointEnd = new Point(_Ellipse.Margin.Left + _Ellipse.Width + _Inches, _Ellipse.Margin.Top + _Ellipse.Height + _Inches);
                        // The original ellipse stays in place. The offset copy is added to
                        // DrawingCanvas as a separate shape, and together they form the ring.
                        Ellipse _EllipseClone = CreateEllipse(_OffsetPointStart, _OffsetPointEnd, 1, 1, "ELLIPSE", Brushes.Black, true);
                        DrawingCanvas.Children.Add( _EllipseClone);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a polygon's right-click menu and puts the polygon in the menu's Tag, which every
        /// polygon handler here reads back. Separators group information, texture, dimensioning,
        /// geometry edits, delete, duplicate and stacking order. The bottom-right and bottom-left
        /// bounds items map to swapPoints false and true.
        /// </summary>
        private ContextMenu CreatePolyContextMenu(Polygon poly)
        {
            ContextMenu _ContextMenu = new ContextMenu { Tag = poly };

            MenuItem _GetInformation = new MenuItem
            {
                Header = "Get Polygon Information",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
            };
            // GetInformation_Click is shared with the line menu, so it receives menus tagged with
            // either a Polygon or a Line.
            _GetInformation.Click += GetInformation_Click;
            _ContextMenu.Items.Add(_GetInformation);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _GroundTexture = new MenuItem
            {
                Header = "Ground Texture Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _GroundTexture.Click += GroundTexture_Click;
            _ContextMenu.Items.Add(_GroundTexture);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _DimensionPolygon = new MenuItem
            {
                Header = "Dimension Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DimensionPolygon.Click += DimensionPolygon_Click;
            _ContextMenu.Items.Add(_DimensionPolygon);

            MenuItem _DimensionPolygonBoundsBottomRight = new MenuItem
            {
                Header = "Dimension Polygon Bounds (Bottom-Right)",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DimensionPolygonBoundsBottomRight.Click += DimensionPolygonBoundsBottomRight_Click;
            _ContextMenu.Items.Add(_DimensionPolygonBoundsBottomRight);

            MenuItem _DimensionPolygonBoundsBottomLeft = new MenuItem
            {
                Header = "Dimension Polygon Bounds (Bottom-Left)",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DimensionPolygonBoundsBottomLeft.Click += DimensionPolygonBoundsBottomLeft_Click;
            _ContextMenu.Items.Add(_DimensionPolygonBoundsBottomLeft);

            MenuItem _RemoveDimensionsForPolygon = new MenuItem
            {
                Header = "Remove Dimensions for Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _RemoveDimensionsForPolygon.Click += RemoveDimensionsForPolygon_Click;
            _ContextMenu.Items.Add(_RemoveDimensionsForPolygon);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _OffsetElement = new MenuItem
            {
                Header = "Offset Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _OffsetElement.Click += OffsetPolygon_Click;
            _ContextMenu.Items.Add(_OffsetElement);

            MenuItem _ExplodeElement = new MenuItem
            {
                Header = "Explode Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _ExplodeElement.Click += ExplodePolygon_Click;
            _ContextMenu.Items.Add(_ExplodeElement);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _DeleteElement = new MenuItem
            {
                Header = "Delete Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DeleteElement.Click += DeleteElement_Click;
            _ContextMenu.Items.Add(_DeleteElement);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _DuplicateElement = new MenuItem
            {
                Header = "Duplicate Polygon",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DuplicateElement.Click += DuplicateElement_Click;
            _ContextMenu.Items.Add(_DuplicateElement);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _SendToFront = new MenuItem
            {
                Header = "Send to Front",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _SendToFront.Click += SendToFront_Click;
            _ContextMenu.Items.Add(_SendToFront);

            MenuItem _SendToBack = new MenuItem
            {
                Header = "Send to Back",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
            };
            _SendToBack.Click += SendToBack_Click;
            _ContextMenu.Items.Add(_SendToBack);

            return _ContextMenu;
        }

        /// <summary>
        /// Builds a line's right-click menu with the Line in the menu's Tag. The information,
        /// delete, duplicate and stacking handlers are the same ones the polygon menu uses, so they
        /// must handle both kinds of Tag.
        /// </summary>
        private ContextMenu CreateLineContextMenu(Line line)
        {
            ContextMenu _ContextMenu = new ContextMenu { Tag = line };

            MenuItem _GetInformation = new MenuItem
            {
                Header = "Get Line Information",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
            };
            _GetInformation.Click += GetInformation_Click;
            _ContextMenu.Items.Add(_GetInformation);

            MenuItem _DimensionLine = new MenuItem
            {
                Header = "Dimension Line",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DimensionLine.Click += DimensionLine_Click;
            _ContextMenu.Items.Add(_DimensionLine);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _ElementResetMargin = new MenuItem
            {
                Header = "Reset Line Margin",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            // Margin reset is offered only on lines. The polygon menu offers offset and explode
            // instead.
            _ElementResetMargin.Click += ResetElementMargin_Click;
            _ContextMenu.Items.Add(_ElementResetMargin);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _DeleteElement = new MenuItem
            {
                Header = "Delete Line",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DeleteElement.Click += DeleteElement_Click;
            _ContextMenu.Items.Add(_DeleteElement);

            _ContextMenu.Items.Add(new Separator());

            MenuItem _DuplicateElement = new MenuItem
            {
                Header = "Duplicate Line",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _DuplicateElement.Click += DuplicateElement_Click;
            _ContextMenu.Items.Add(_DuplicateElement);

            MenuItem _SendToFront = new MenuItem
            {
                Header = "Send to Front",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal
            };
            _SendToFront.Click += SendToFront_Click;
            _ContextMenu.Items.Add(_SendToFront);

            MenuItem _SendToBack = new MenuItem
            {
                Header = "Send to Back",
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
            };
            _SendToBack.Click += SendToBack_Click;
            _ContextMenu.Items.Add(_SendToBack);

            return _ContextMenu;
        }
        #endregion
    }
}
