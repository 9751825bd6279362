/*
 * Builds the WPF shapes for the site-plan window: fixed-length lines, arcs, rectangles and
 * ellipses, plus flat 3D meshes with tiled textures made from 2D polygons. It also supplies
 * geometry helpers that snap to line endpoints and find where segments cross, and a right-click
 * handler that stores a line-length limit in _LineLength. The shape builders read shared window
 * state set elsewhere, such as CurrentPenLineCap, _LargeArc, _SweepDir, the shift-key flags and
 * _EllipseWidth/_EllipseHeight. The texture builders choose a server folder from the PDU
 * singleton's user type and library, then load images from its IMAGES subfolder. In every 3D mesh,
 * plan X becomes X and plan Y becomes Z on the Y = 0 plane.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesignerData;
using PlayDesigner.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using UserPromptWindow = LibraryManager.Helpers.UserPromptWindow;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Methods

        #region Utility Methods

        #region Line Drawing Methods

        /// <summary>
        /// Only the direction of pt2 from pt1 is used. The end point is placed lengthInInches along
        /// that direction, so the drawn length is fixed however far away pt2 is.
        /// </summary>
        private Line CreateLine(Point pt1, Point pt2, double lengthInInches, double opacity, double sw, string tag, Brush color)
        {
            Line LocalLine = new Line();

            try
            {
                LocalLine.Stroke = color;
                LocalLine.Opacity = opacity;
                LocalLine.StrokeThickness = sw;
                LocalLine.StrokeStartLineCap = CurrentPenLineCap;
                LocalLine.StrokeEndLineCap = CurrentPenLineCap;
                // Example: pt1 (0,0), pt2 (3,4) and a length of 10 give the angle atan2(4,3), so
                // the end is (6,8). If pt1 equals pt2, Atan2(0,0) is 0 and the line points along
                // +X.
                Vector Direction = new Vector(pt2.X - pt1.X, pt2.Y - pt1.Y);
                double Angle = Math.Atan2(Direction.Y, Direction.X);
                double X2 = pt1.X + lengthInInches * Math.Cos(Angle);
                double Y2 = pt1.Y + lengthInInches * Math.Sin(Angle);

                LocalLine.X1 = pt1.X;
                LocalLine.Y1 = pt1.Y;
                LocalLine.X2 = X2;
                LocalLine.Y2 = Y2;
                LocalLine.IsHitTestVisible = true;
                LocalLine.Tag = tag;
            }
            catch(Exception ex)
            {
                // The exception is only written to the console. The line is still returned with
                // whatever properties were set before the failure.
                Console.WriteLine(ex.Message);
            }

            return LocalLine;
        }

        /// <summary>
        /// Wraps a single ArcSegment from pt1 to pt2 in a Path. size is the ellipse radii, and
        /// isLargeArc with swd picks which of the possible arcs through the two points is drawn.
        /// </summary>
        private Path CreateArcSegment(string tag, Point pt1, Point pt2, double sw, double rotationAngle, Size size, bool isLargeArc, SweepDirection swd, Brush color)
        {
            // Create the PathFigure
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = pt1;

            // Create an ArcSegment and add it to the PathFigure  

            ArcSegment myArcSegment = new ArcSegment();
            myArcSegment.Point = pt2;
            myArcSegment.Size = size;
            myArcSegment.IsLargeArc = isLargeArc;
            myArcSegment.SweepDirection = swd;
            myArcSegment.RotationAngle = rotationAngle;

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection() { myArcSegment };
            pathFigure.Segments = pathSegmentCollection;

            // Create a PathGeometry to contain the figure. 
            PathFigureCollection pathFigureCollection = new PathFigureCollection() { pathFigure };
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            // Create a Path to display the geometry.
            Path path = new Path();
            path.Stroke = color;

            path.StrokeStartLineCap = CurrentPenLineCap;
            path.StrokeEndLineCap = CurrentPenLineCap;
            path.StrokeThickness = sw;
            path.Data = pathGeometry;
            // A transparent fill makes the inside of the arc's shape respond to hit testing as
            // well as the stroke.
            path.Fill = Brushes.Transparent;
            // The Tag holds the tag string together with the ArcSegment itself, so the segment can
            // still be reached from the Path later.
            path.Tag = new List<object>() { tag, myArcSegment };
            return path;
        }

        /// <summary>
        /// The circle through all three points is used only for its radius. Which arc from pt1 to
        /// pt3 is drawn depends on _LargeArc and _SweepDir, not on pt2.
        /// </summary>
        public Path CreateThreePointArc(string tag, Point pt1, Point pt2, Point pt3, double sw, Brush color)
        {
            // If the points give a negative discriminant, radius is 0 and the segment is drawn as
            // a straight line from pt1 to pt3.
            CalculateCircle(pt1, pt2, pt3, out Point center, out double radius);

            double startAngle = Math.Atan2(pt1.Y - center.Y, pt1.X - center.X) * 180 / Math.PI;
            double endAngle = Math.Atan2(pt3.Y - center.Y, pt3.X - center.X) * 180 / Math.PI;

            var path = new PathGeometry();
            var figure = new PathFigure { StartPoint = pt1, IsClosed = false };
            var arc = new ArcSegment
            {
                Point = pt3,
                Size = new Size(radius, radius),
                IsLargeArc = this._LargeArc,
                SweepDirection = this._SweepDir
            };
            figure.Segments.Add(arc);
            path.Figures.Add(figure);

            var Path = new Path();
            Path.Stroke = color;

            Path.StrokeStartLineCap = CurrentPenLineCap;
            Path.StrokeEndLineCap = CurrentPenLineCap;
            Path.StrokeThickness = sw;
            Path.Data = path;
            // Same Tag layout as CreateArcSegment: the tag string first, then the ArcSegment.
            Path.Tag = new List<object>() { tag, arc };
            return Path;
        }

        /// <summary>
        /// Solves x² + y² + 2gx + 2fy + c = 0 through the three points. The centre is (-g, -f) and
        /// the radius is sqrt(g² + f² - c). Example: (0,0), (2,0) and (0,2) give f = g = -1 and c =
        /// 0, so the centre is (1,1) and the radius is √2.
        /// </summary>
        private static void CalculateCircle(Point pt1, Point pt2, Point pt3, out Point center, out double radius)
        {
            double x1 = pt1.X;
            double x2 = pt2.X;
            double x3 = pt3.X;
            double y1 = pt1.Y;
            double y2 = pt2.Y;
            double y3 = pt3.Y;

            double x12 = x1 - x2;
            double x13 = x1 - x3;
            double y12 = y1 - y2;
            double y13 = y1 - y3;
            double y31 = y3 - y1;
            double y21 = y2 - y1;
            double x31 = x3 - x1;
            double x21 = x2 - x1;

            double sx13 = x1 * x1 - x3 * x3;
            double sy13 = y1 * y1 - y3 * y3;
            double sx21 = x2 * x2 - x1 * x1;
            double sy21 = y2 * y2 - y1 * y1;

            // If the three points are collinear, both denominators are zero, so f and g, and with
            // them the centre and radius, are not finite.
            double f = (sx13 * x12 + sy13 * x12 + sx21 * x13 + sy21 * x13) / (2 * (y31 * x12 - y21 * x13));
            double g = (sx13 * y12 + sy13 * y12 + sx21 * y13 + sy21 * y13) / (2 * (x31 * y12 - x21 * y13));

            double c = -x1 * x1 - y1 * y1 - 2 * g * x1 - 2 * f * y1;
            double h = -g;
            double k = -f;
            double discriminant = h * h + k * k - c;

            // Only a negative discriminant is mapped to centre (0,0) and radius 0. Non-finite
            // values from collinear points pass through to the else branch.
            if (discriminant < 0)
            {
                center = new Point(0, 0);
                radius = 0;
            }
            else
            {
                radius = Math.Sqrt(discriminant);
                center = new Point(h, k);
            }
            
        }

        private (Path, Path) CreateThreePointArc1(Point start, Point secondPoint, Point end, Brush color)
        {
            Path Arc1 = new Path();
            Path Arc2 = new Path();

            //Draw the arc as an arc segment
            bool isLargeArc = false;
            if (isLargeArc == true)
            {
                double dX = 0;
                if (start.X > secondPoint.X)
                    dX = Math.Round(start.X - secondPoint.X, 0);
                else
                    dX = Math.Round(secondPoint.X - start.X, 0);
                double dY = 0;
                if (start.Y > secondPoint.Y)
                    dY = Math.Round(start.Y - secondPoint.Y, 0);
                else
                    dY = Math.Round(secondPoint.Y - start.Y, 0);
                Size size = new Size(dX, dY);
                double rotationAngle = 1;

                Arc1 = CreateArcSegment("ARC", start, secondPoint, rotationAngle, 0, size, _LargeArc, Arc1SweepDir, color);

                dX = 0;
                if (secondPoint.X > end.X)
                    dX = Math.Round(secondPoint.X - end.X, 0);
                else
                    dX = Math.Round(end.X - secondPoint.X, 0);
                dY = 0;
                if (secondPoint.Y > end.Y)
                    dY = Math.Round(secondPoint.Y - end.Y, 0);
                else
                    dY = Math.Round(end.Y - secondPoint.Y, 0);
                size = new Size(dX, dY);
                rotationAngle = 1;
                Arc2 = CreateArcSegment("ARC", secondPoint, end, rotationAngle, 0, size, _LargeArc, Arc2SweepDir, color);

                return (Arc1, Arc2);
            }
            else
            {
                // Ellipse width is the rounded horizontal gap between start and end. Height is the
                // rounded mean of the two leg lengths through secondPoint. Example: start (0,0),
                // secondPoint (3,4), end (6,8) give a size of 6 by 5.
                double dX = 0;
                if (start.X > end.X)
                    dX = Math.Round(start.X - end.X, 0);
                else
                    dX = Math.Round(end.X - start.X, 0);
                double dY = Math.Round(CalculateAverageDistance(start, secondPoint, end), 0);
                Size size = new Size(dX, dY);
                double rotationAngle = 1;

                Arc1 = CreateArcSegment("ARC", start, end, rotationAngle, 0, size, _LargeArc, _SweepDir, color);

                // In this branch Arc2 is still the empty Path created at the top, so the second
                // tuple item draws nothing.
                return (Arc1, Arc2);
            }

        }

        /// <summary>
        /// Returns the mean length of the two legs pt1→pt2 and pt2→pt3. For (0,0), (3,4), (6,8)
        /// both legs are 5, so the result is 5.
        /// </summary>
        private double CalculateAverageDistance(Point pt1, Point pt2, Point pt3)
        {
            double dist01 = Math.Sqrt(Math.Pow((pt2.X - pt1.X), 2) + Math.Pow((pt2.Y - pt1.Y), 2));
            double dist12 = Math.Sqrt(Math.Pow((pt3.X - pt2.X), 2) + Math.Pow((pt3.Y - pt2.Y), 2));
            double dist = (dist01 + dist12) / 2;

            return dist;
        }

        #endregion

        #region Polygon Methods

        /// <summary>
        /// Builds an axis-aligned rectangle whose opposite corners are pt1 and pt2, in either drag
        /// direction. The corners run pt1, (pt2.X, pt1.Y), pt2, (pt1.X, pt2.Y).
        /// </summary>
        private Polygon CreateRectangle(Point pt1, Point pt2, double opacity, double sw, string tag, Brush color, bool hitTest)
        {
            Polygon polygon = new Polygon();
            polygon.Stroke = color;
            polygon.Opacity = opacity;
            polygon.StrokeThickness = sw;
            polygon.StrokeStartLineCap = CurrentPenLineCap;
            polygon.StrokeEndLineCap = CurrentPenLineCap;
            polygon.Fill = Brushes.Transparent;

            var Point1 = new System.Windows.Point(0,0);
            var Point2 = new System.Windows.Point(0, 0);
            var Point3 = new System.Windows.Point(0, 0);
            var Point4 = new System.Windows.Point(0, 0);

            Point1 = pt1;
            Point2 = new Point(pt2.X, pt1.Y);
            Point3 = new Point(pt2.X, pt2.Y);
            Point4 = new Point(pt1.X, pt2.Y);

            // With shift held, the height is replaced by the horizontal distance from
            // GetDistanceFromPoints times 12 and always added in +Y from pt1. If that call returns
            // 2, the bottom edge sits 24 below pt1.
            if (_LeftShiftDown)
            {
                Point2 = new Point(pt2.X, pt1.Y);
                double dX = GetDistanceFromPoints(pt1, Point2, 4) * 12;
                Point3 = new Point(Point2.X, Point1.Y + dX);
                Point4 = new Point(pt1.X, Point2.Y + dX);
            }

            // The first corner is repeated at the end, so the point list closes on itself. Meshes
            // built from these points get a zero-area final triangle.
            polygon.Points = new PointCollection() { Point1, Point2, Point3, Point4, Point1 };

            polygon.IsHitTestVisible = hitTest;
            polygon.Tag = tag;
            return polygon;
        }

        /// <summary>
        /// Sizes the ellipse from the absolute X and Y spans between pt1 and pt2 and places its
        /// top-left at pt1 through Margin. It only lands in the right place when the parent is laid
        /// out from the top-left, such as a Canvas or Grid.
        /// </summary>
        private Ellipse CreateEllipse(Point pt1, Point pt2, double opacity, double sw, string tag, Brush color, bool hitTest)
        {
            
            Ellipse ellipse = new Ellipse();
            ellipse.Stroke = color;
            ellipse.Opacity = opacity;
            ellipse.StrokeThickness = sw;
            ellipse.StrokeStartLineCap = CurrentPenLineCap;
            ellipse.StrokeEndLineCap = CurrentPenLineCap;
            ellipse.Fill = Brushes.Transparent;

            var Point1 = new Point(0,0);
            var Point2 = new Point(0,0);
            var Point3 = new Point(0,0);
            var Point4 = new Point(0,0);

            Point1 = pt1;
            Point2 = new System.Windows.Point(pt2.X, pt1.Y);
            Point3 = new Point(pt2.X, pt2.Y);
            Point4 = new System.Windows.Point(pt1.X, pt2.Y);

            // Absolute spans, so (10,10) to (4,2) gives width 6 and height 8.
            double w = pt1.X > pt2.X ? pt1.X - pt2.X : pt2.X - pt1.X;
            double h = pt1.Y > pt2.Y ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;

            ellipse.Width = w;
            ellipse.Height = h;

            // Shift forces a circle: the height is set to the width, so the example above becomes
            // 6 by 6.
            if (LeftShiftButtonPressed)
            {
                Point2 = new Point(pt2.X, pt1.Y);
                double dX = GetDistanceFromPoints(pt1, Point2, 4) * 12;
                Point3 = new Point(Point2.X, Point1.Y + dX);
                Point4 = new Point(pt1.X, Point2.Y + dX);

                w = pt1.X > pt2.X ? pt1.X - pt2.X : pt2.X - pt1.X;
                h = pt1.Y > pt2.Y ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;

                ellipse.Width = w;
                ellipse.Height = w;
            }

            // A preset size overrides any dragged size, but only when both preset values are
            // positive.
            if (_EllipseWidth > 0 && _EllipseHeight > 0)
            {
                ellipse.Width = _EllipseWidth;
                ellipse.Height = _EllipseHeight;
            }

            // Margin always anchors at pt1, so an ellipse dragged up or left still extends right
            // and down from pt1.
            ellipse.Margin = new Thickness(Point1.X, Point1.Y,0,0);
            ellipse.IsHitTestVisible = hitTest;
            ellipse.Tag = tag;
            return ellipse;
        }
        /// <summary>
        /// Makes a textured horizontal quad covering the X/Z rectangle between ll and ur, grown by
        /// offset on every side. The texture tiles every 100 units. ll's Y and ur's Y are ignored.
        /// </summary>
        public GroundPlane CreateTexturedGroundPlane(Point3D ll, Point3D ur, double offset, Color color, string textureName)
        {
            // Determine the correct path on the server/PC
            string serverPath = Data_Structures.PDU.Instance.Rep_ServerPath;

            // Administrators on the AUTO library read from the Dev path, and internal or sold
            // users on AUTO read from the Internal path. Everyone else keeps the Rep path. The
            // texture path is plain concatenation, so serverPath must end with a separator.
            if (Data_Structures.PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                serverPath = Data_Structures.PDU.Instance.Dev_ServerPath;
            }
            else if ((Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL" || Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD") && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                serverPath = Data_Structures.PDU.Instance.Internal_ServerPath;
            }

            // Combine the server path with the texture name
            string texturePath = serverPath + @"IMAGES\" + textureName;

            // GrdPlane stays null if anything throws before it is created, so callers may receive
            // null.
            GroundPlane GrdPlane = null;

            try
            {
                // Ensure the points are properly ordered
                if (ll.X > ur.X)
                {
                    // Swapping makes ll the minimum corner and ur the maximum in X and Z. The grow
                    // step and the vertex order below depend on this.
                    var temp = ll.X;
                    ll.X = ur.X;
                    ur.X = temp;
                }
                if (ll.Z > ur.Z)
                {
                    var temp = ll.Z;
                    ll.Z = ur.Z;
                    ur.Z = temp;
                }

                // Apply the offset
                ll.X -= offset;
                // A positive offset enlarges the plane by offset on each side, and a negative one
                // shrinks it.
                ll.Z -= offset;
                ur.X += offset;
                ur.Z += offset;

                // Create the GroundPlane instance
                GrdPlane = new GroundPlane();
                GeometryModel3D model = new GeometryModel3D();
                MeshGeometry3D m = new MeshGeometry3D();
                // Vertices run 0 = near-left, 1 = near-right, 2 = far-left, 3 = far-right. All sit
                // at Y = 0 with upward normals.
                m.Positions.Add(new Point3D(ll.X, 0, ll.Z));
                m.Positions.Add(new Point3D(ur.X, 0, ll.Z));
                m.Positions.Add(new Point3D(ll.X, 0, ur.Z));
                m.Positions.Add(new Point3D(ur.X, 0, ur.Z));

                m.Normals.Add(new Vector3D(0, 1, 0));
                m.Normals.Add(new Vector3D(0, 1, 0));
                m.Normals.Add(new Vector3D(0, 1, 0));
                m.Normals.Add(new Vector3D(0, 1, 0));

                // V is flipped: the ll.Z edge gets v = 1 and the ur.Z edge gets v = 0.
                m.TextureCoordinates.Add(new System.Windows.Point(0, 1));
                m.TextureCoordinates.Add(new System.Windows.Point(1, 1));
                m.TextureCoordinates.Add(new System.Windows.Point(0, 0));
                m.TextureCoordinates.Add(new System.Windows.Point(1, 0));

                // Triangles (0,2,1) and (1,2,3) cover the quad with a single winding.
                m.TriangleIndices.Add(0);
                m.TriangleIndices.Add(2);
                m.TriangleIndices.Add(1);
                m.TriangleIndices.Add(1);
                m.TriangleIndices.Add(2);
                m.TriangleIndices.Add(3);

                model.Geometry = m;
                // These are the quad's extents after the offset is applied. They set how many
                // tiles fit.
                double modelSizeX = model.Bounds.SizeX;
                double modelSizeZ = model.Bounds.SizeZ;

                DiffuseMaterial mat = new DiffuseMaterial();
                ImageBrush ib = new ImageBrush();

                if (File.Exists(texturePath))
                {
                    ib.ImageSource = new BitmapImage(new Uri(texturePath, UriKind.Absolute));
                    ib.TileMode = TileMode.Tile;

                    int tileSize = 100;

                    // In relative units a tile is 100 / size of the box. Example: a 400-unit-wide
                    // plane gets a viewport width of 0.25, which gives 4 tiles across.
                    ib.Viewport = new System.Windows.Rect(0, 0, 1.0 / (modelSizeX / tileSize),
                                                           1.0 / (modelSizeZ / tileSize));
                    ib.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    mat.Brush = ib;

                    model.Material = mat;
                }
                else
                    System.Windows.MessageBox.Show("TexturePath Invalid:" + texturePath);

                // When the texture file is missing, the model is still assigned but has no
                // material.
                GrdPlane.Content = model;
            }
            catch
            {
                // Any exception is reported as an invalid texture path, whatever its real cause.
                System.Windows.MessageBox.Show("TexturePath Invalid:" + texturePath);
            }

            return GrdPlane;
        }
        /// <summary>
        /// Turns a plan polygon into a two-sided flat mesh on Y = 0, textured with the named image
        /// tiled by tileSize. If the file is not found, the material is transparent.
        /// </summary>
        public ModelVisual3D Create3DPoly(Polygon poly, string textureName, double tileSize)
        {
            var DM = new DiffuseMaterial();
            var ib = new ImageBrush();

            // Determine the correct server path
            string serverPath = Data_Structures.PDU.Instance.Rep_ServerPath;

            // Same server-folder choice as CreateTexturedGroundPlane.
            if (Data_Structures.PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                serverPath = Data_Structures.PDU.Instance.Dev_ServerPath;
            else if ((Data_Structures.PDU.Instance.UserType.ToUpper() == "INTERNAL" || Data_Structures.PDU.Instance.UserType.ToUpper() == "SOLD") && Data_Structures.PDU.Instance.UserLibrary.ToUpper() == "AUTO")
                serverPath = Data_Structures.PDU.Instance.Internal_ServerPath;

            // Construct the full path to the texture
            string texturePath = serverPath + @"IMAGES\" + textureName;

            // Default brush in case texture is not found
            Brush texture = Brushes.Transparent;

            if (!String.IsNullOrEmpty(texturePath))
            {
                if (File.Exists(texturePath))
                {
                    // Load the image from the texture path
                    var bitmapImage = new BitmapImage(new Uri(texturePath, UriKind.RelativeOrAbsolute));

                    // Drawing and Rendering
                    var md = new Image { Source = bitmapImage };
                    // The bitmap is wrapped in an Image and drawn through a VisualBrush.
                    var vb = new VisualBrush() { Visual = md };
                    vb.TileMode = TileMode.Tile;

                    vb.Viewport = new System.Windows.Rect(0, 0, tileSize, tileSize);

                    texture = vb;
                }
            }

            // texture is still Transparent when the file was not found.
            var Material = new DiffuseMaterial(texture);

            // Mesh
            MeshGeometry3D m = new MeshGeometry3D();
            foreach (System.Windows.Point p in poly.Points)
            {
                // Plan Y becomes the 3D Z coordinate.
                m.Positions.Add(new Point3D(p.X, 0, p.Y));
                // Texture coordinates are the raw plan coordinates. The viewport is relative to
                // their bounds, so a tileSize of 0.25 repeats the image 4 by 4 over the polygon.
                m.TextureCoordinates.Add(new System.Windows.Point(p.X, p.Y));
            }

            // Triangle fan from vertex 0, so the polygon must be convex, or at least every vertex
            // must be visible from vertex 0. Each triangle is added in both windings so both faces
            // are drawn. Fewer than three points give no triangles.
            for (int i = 0; i < poly.Points.Count - 2; i++)
            {
                //First Surface Right Hand
                m.TriangleIndices.Add(0);
                m.TriangleIndices.Add(i + 1);
                m.TriangleIndices.Add(i + 2);
                //Second Surface Left Hand
                m.TriangleIndices.Add(0);
                m.TriangleIndices.Add(i + 2);
                m.TriangleIndices.Add(i + 1);
            }

            var normal = new Vector3D(0, 1, 0);

            // One normal per vertex keeps the Normals list the same length as Positions.
            for (int i = 0; i < poly.Points.Count; i++)
            {
                m.Normals.Add(normal);
            }

            var model = new GeometryModel3D(m, Material);
            var modelVisual = new ModelVisual3D();

            modelVisual.Content = model;
            return modelVisual;
        }
        /// <summary>
        /// Builds a one-sided flat mesh that stretches the given bitmap once across the polygon at
        /// the given opacity. The face points down (normal -Y).
        /// </summary>
        public ModelVisual3D Create3DUZPoly(Polygon poly, BitmapImage bmi, double opacity)
        {
            bool _debug = false;

            var vb = new VisualBrush();
            var md = new Image { Source = bmi, Opacity = opacity };
            RenderOptions.SetBitmapScalingMode(md, BitmapScalingMode.HighQuality);

            vb.Visual = md;
            vb.TileMode = TileMode.Tile;

            // A viewport of (0,0,1,1) in relative units maps the image once over the
            // texture-coordinate bounds.
            vb.Viewport = new System.Windows.Rect(0, 0, 1, 1);
            vb.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;

            var Material = new DiffuseMaterial(vb);
            var Red = new DiffuseMaterial(Brushes.Red);

            //Mesh
            var m = new MeshGeometry3D();

            // Max throws InvalidOperationException if the polygon has no points.
            double MaxX = (from p in poly.Points
                           select p.X).Max();
            double MaxY = (from p in poly.Points
                           select p.Y).Max();

            foreach (System.Windows.Point p in poly.Points)
            {
                m.Positions.Add(new Point3D(p.X, 0, p.Y));
                // Texture coordinates are each point divided by the largest X and largest Y.
                // Example: (50,20) with maxima 200 and 40 maps to (0.25, 0.5).
                m.TextureCoordinates.Add(new System.Windows.Point(p.X / MaxX, p.Y / MaxY));
            }

            // Fan from vertex 0 with the reversed winding (0, i+2, i+1), matching the downward
            // normal. Unlike Create3DPoly, only one face is built.
            for (int i = 0; i < poly.Points.Count - 2; i++)
            {
                //First Surface Right Hand
                m.TriangleIndices.Add(0);
                m.TriangleIndices.Add(i + 2);
                m.TriangleIndices.Add(i + 1);
            }

            var normal = new Vector3D(0, -1, 0);

            for (int i = 0; i < poly.Points.Count; i++)
            {
                m.Normals.Add(normal);
            }

            // Setting _debug to true paints the mesh solid red instead of the image.
            var model = new GeometryModel3D(m, _debug ? Red : Material);
            var modelVisual = new ModelVisual3D();

            modelVisual.Content = model;
            return modelVisual;
        }
        #endregion

        #region Node Methods

        /// <summary>
        /// Searches the endpoints of every Line directly on the canvas and returns the one nearest
        /// targetPoint. Returns null when no endpoint is close enough, and other child types are
        /// ignored.
        /// </summary>
        private Point? FindClosestLinePoint(Point targetPoint, double radius, Canvas drawingCanvas)
        {
            Point? closestPoint = null;
            // The best distance starts at radius and later checks use a strict "<". An endpoint
            // exactly at radius is never chosen, and on a tie the first one found is kept.
            double minDistance = radius;

            foreach (var child in drawingCanvas.Children)
            {
                if (child is Line line)
                {
                    Point start = new Point(line.X1, line.Y1);
                    Point end = new Point(line.X2, line.Y2);

                    // Calculate the distance to the start and end points.
                    double distanceToStart = Point.Subtract(targetPoint, start).Length;
                    double distanceToEnd = Point.Subtract(targetPoint, end).Length;

                    // Check if the start point is within the radius and closer than previously found points.
                    if (distanceToStart <= radius && distanceToStart < minDistance)
                    {
                        closestPoint = start;
                        minDistance = distanceToStart;
                    }

                    // Check if the end point is within the radius and closer than previously found points.
                    if (distanceToEnd <= radius && distanceToEnd < minDistance)
                    {
                        closestPoint = end;
                        minDistance = distanceToEnd;
                    }
                }
            }

            return closestPoint;
        }

        #endregion

        #region Intersection Methods

        /// <summary>
        /// Treats both inputs as infinite lines in the form a·x + b·y = c and solves them by
        /// Cramer's rule. Parallel or coincident lines, or a zero-length input, give (NaN, NaN).
        /// Example: (0,0)-(2,2) against (0,2)-(2,0) gives a determinant of -8 and the point (1,1).
        /// </summary>
        private Point Intersection(Point line1Start, Point line1End, Point line2Start, Point line2End)
        {
            // Calculate the coefficients of the lines' equations
            double a1 = line1End.Y - line1Start.Y;
            double b1 = line1Start.X - line1End.X;
            double c1 = a1 * line1Start.X + b1 * line1Start.Y;

            double a2 = line2End.Y - line2Start.Y;
            double b2 = line2Start.X - line2End.X;
            double c2 = a2 * line2Start.X + b2 * line2Start.Y;

            // Calculate the determinant
            double determinant = a1 * b2 - a2 * b1;

            // Check if the lines are parallel
            if (determinant == 0)
            {
                // The lines are parallel and do not intersect
                return new Point(double.NaN, double.NaN);
            }

            // Calculate the intersection point coordinates
            double x = (b2 * c1 - b1 * c2) / determinant;
            double y = (a1 * c2 - a2 * c1) / determinant;

            return new Point(x, y);
        }


        /// <summary>
        /// Same calculation as the Point overload, reading the end points from the two Line shapes.
        /// </summary>
        Point Intersection(Line line1, Line line2)
        {
            var line1Start = new Point(line1.X1, line1.Y1);
            var line1End = new Point(line1.X2, line1.Y2);

            // Calculate the coefficients of the lines' equations
            double a1 = line1End.Y - line1Start.Y;
            double b1 = line1Start.X - line1End.X;
            double c1 = a1 * line1Start.X + b1 * line1Start.Y;

            var line2Start = new Point(line2.X1, line2.Y1);
            var line2End = new Point(line2.X2, line2.Y2);

            double a2 = line2End.Y - line2Start.Y;
            double b2 = line2Start.X - line2End.X;
            double c2 = a2 * line2Start.X + b2 * line2Start.Y;

            // Calculate the determinant
            double determinant = a1 * b2 - a2 * b1;

            // Check if the lines are parallel
            if (determinant == 0)
            {
                // The lines are parallel and do not intersect
                return new Point(double.NaN, double.NaN);
            }

            // Calculate the intersection point coordinates
            double x = (b2 * c1 - b1 * c2) / determinant;
            double y = (a1 * c2 - a2 * c1) / determinant;

            return new Point(x, y);
        }

        (List<Point>, List<Line>) FindIntersections(List<Line> lines, Line designatedLine)
        {
            // Returns the crossing points and the lines that cause them as two lists of equal
            // length, matched by index. A crossing counts only if it lies on both segments.
            var pt1 = new Point(designatedLine.X1, designatedLine.Y1);
            var pt2 = new Point(designatedLine.X2, designatedLine.Y2);
            var intersections = new List<Point>();
            var intersectingLines = new List<Line>();

            for (int i = 0; i < lines.Count; i++)
            {
                // If designatedLine is itself in lines, the determinant is zero, so it gives NaN
                // and is skipped. Overlapping collinear lines are skipped the same way.
                var intersection = Intersection(lines[i], designatedLine);

                if (!double.IsNaN(intersection.X) && !double.IsNaN(intersection.Y))
                {
                    // Intersection works on infinite lines, so these checks limit the result to
                    // the actual segments.
                    if (IsPointOnLine(intersection, lines[i]) && IsPointOnLine(intersection, designatedLine))
                    {
                        intersections.Add(intersection);
                        intersectingLines.Add(lines[i]);
                    }
                }
            }

            return (intersections, intersectingLines);
        }

        /// <summary>
        /// A point is on the segment when it is collinear within a tolerance and lies between the
        /// end points along the segment's longer axis.
        /// </summary>
        private bool IsPointOnLine(Point point, Line line)
        {
            Point start = new Point(line.X1, line.Y1);
            Point end = new Point(line.X2, line.Y2);

            double crossProduct = (point.X - start.X) * (end.Y - start.Y) - (point.Y - start.Y) * (end.X - start.X);
            // The tolerance applies to the raw cross product, which grows with segment length.
            // Example: segment (0,0)-(10,0) and point (5, 0.00005) give -0.0005, which passes.
            if (Math.Abs(crossProduct) > 1e-3) return false;

            // The range test uses the axis with the larger span so that near-vertical segments are
            // checked on Y. Both directions of the end points are allowed.
            bool dotProduct = Math.Abs(end.X - start.X) >= Math.Abs(end.Y - start.Y) ?
                (end.X > start.X ? start.X <= point.X && point.X <= end.X : end.X <= point.X && point.X <= start.X) :
                (end.Y > start.Y ? start.Y <= point.Y && point.Y <= end.Y : end.Y <= point.Y && point.Y <= start.Y);

            return dotProduct;
        }

        #endregion

        #endregion

        #endregion

        #region Events
                
        /// <summary>
        /// A right-click on the line tool opens a dialog near the window and stores the typed
        /// length in _LineLength. Other buttons do nothing.
        /// </summary>
        private void LineToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // Have to do this to get the true reading based on monitor scale.
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromPoint(
                    new System.Drawing.Point(Convert.ToInt32(Left), Convert.ToInt32(Top)));
                //Get the DPI for the Monitor
                Matrix matrix = PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
                ScaleTransform dpiTransform = new ScaleTransform(
                    1.0 / matrix.M11, 1.0 / matrix.M22
                    );

                double xAbs = 0;
                double yAbs = 0;

                // Translate this point to an absolute, position on the screen.
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    // In a normal window, the dialog opens at fixed offsets from the window's
                    // top-left.
                    xAbs = Left + 365;
                    yAbs = Top + 160;
                }
                else
                {  // Have to use the mouse position because the controls are against the left side of the screen and the clicked point it not... do this for maximized windows.
                    // Any other window state positions the dialog from the click point in
                    // main-window coordinates, snapped by GetClosestPoint and moved 50 down.
                    var mousePos = e.GetPosition(_MainWindow);     // get the x,y coordinates of the point clicked relative to the main window
                    mousePos = GetClosestPoint(mousePos);   // this gets the closest point to snap to a majorPoint (Grid System)
                    xAbs = mousePos.X;
                    yAbs = mousePos.Y + 50;   // adjust the position of the new window
                }
                var fieldList = new List<FieldType>
                {
                    new FieldType()
                    {
                        Name = "LineLength", Description = "Line Length", FieldWidth = 60, Value = ""
                    }
                };

                // ShowDialog blocks until the prompt closes, so the field value below is the
                // user's final input.
                var prompt = new UserPromptWindow("Set Line Length", $"Enter the length in inches.\nNote: Setting the length to zero\nwill remove length constraint.", fieldList, false,false, xAbs, yAbs);
                prompt.ShowDialog();
                // Text that does not parse, including empty text, leaves result at 0. That sets
                // _LineLength to 0, which the prompt describes as removing the length limit.
                // Negative numbers are stored as typed.
                var success = double.TryParse(prompt.Fields["LineLength"].Value, out double result);
                if (result != 0)
                {
                    _LineLength = result;
                }
                else
                {
                    _LineLength = 0;
                }                
            }
        }
        #endregion
    }
}
