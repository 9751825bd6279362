/*
 * Builds the shapes of the site plan window: 2D WPF lines, arcs, rectangles and ellipses, and 3D
 * textured meshes for the ground and area polygons. It also holds the geometry helpers that find
 * circle centers, line crossings and nearby line endpoints. The 2D builders read shared drawing
 * state on the window (CurrentPenLineCap, the shift-key flags, _EllipseWidth/_EllipseHeight,
 * _LargeArc and _SweepDir), so those fields must be set before a shape is created. The 3D builders
 * place each 2D point (X, Y) at (X, 0, Y), so the canvas Y axis becomes the scene's Z axis. The
 * line tool's right-click handler stores a typed length in _LineLength.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using PlayDesigner.Classes;
using PlayDesigner.Controls;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using SQLTables;
using static PlayDesigner.Data_Structures.SharedMethods;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using Visibility = System.Windows.Visibility;
using XFD = PlayDesigner.Classes.XmlFileDelegates;
using MathHlpr = MathHelper.MathHelper;
using PlayDesigner.General_Classes;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Point3D = System.Windows.Media.Media3D.Point3D;
using LineCap = System.Windows.Media.PenLineCap;
using Image = System.Windows.Controls.Image;
using PlayDesigner.UI.PagesTabs;
using System.Windows.Media.Converters;
using System.Windows.Media.TextFormatting;
using SQL = SQLTables.SQLConnector;

namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for SitePlan3D.xaml
	/// </summary>
	public partial class SitePlan3D : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns a Line that starts at pt1 and points toward pt2, but whose length is always
		/// lengthInInches, however far away pt2 is. For example, pt1 (0,0), pt2 (3,4) and length 10
		/// give the angle atan2(4,3) and the end point (6,8). If pt1 equals pt2, Atan2(0,0) is 0,
		/// so the line runs along +X.
		/// </summary>
		private Line CreateLine(Point pt1, Point pt2, double lengthInInches, double opacity, double sw,
			string tag, System.Windows.Media.Brush color)
		{
			var result = new Line();
			// Any exception is only written to the console, and the partly set-up Line is still
			// returned to the caller.
			try
			{

				result.Stroke = color;
				result.Opacity = opacity;
				result.StrokeThickness = sw;
				result.StrokeStartLineCap = CurrentPenLineCap;
				result.StrokeEndLineCap = CurrentPenLineCap;

				// Only the direction of this vector is used; its magnitude is replaced by
				// lengthInInches below.
				Vector start = new Vector(pt2.X - pt1.X, pt2.Y - pt1.Y);
				//Get the Angle (in radians)
				Double angle = Math.Atan2(start.Y, start.X);
				//Calculate the new (end) point
				Double x2 = pt1.X + lengthInInches * Math.Cos(angle);
				Double y2 = pt1.Y + lengthInInches * Math.Sin(angle);

				result.X1 = pt1.X;
				result.Y1 = pt1.Y;
				result.X2 = x2;
				result.Y2 = y2;
				result.IsHitTestVisible = true;
				result.Tag = tag;
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
			}
			return result;
		}
		/// <summary>
		/// Wraps a single ArcSegment from pt1 to pt2 in a PathGeometry, using the caller's radii,
		/// rotation, large-arc flag and sweep direction.
		/// </summary>
		private System.Windows.Shapes.Path CreateArcSegment(string tag, Point pt1, Point pt2, double sw, double rotationAngle, Size size,
			bool isLargeArc, SweepDirection swd, System.Windows.Media.Brush color)
		{

			PathFigure figure = new PathFigure();
			figure.StartPoint = pt1;
			ArcSegment arc = new ArcSegment();
			arc.Point = pt2;
			arc.Size = size;
			arc.IsLargeArc = isLargeArc;
			arc.SweepDirection = swd;
			arc.RotationAngle = rotationAngle;

			PathSegmentCollection psc = new PathSegmentCollection();
			psc.Add(arc);
			figure.Segments = psc;

			PathFigureCollection pfc = new PathFigureCollection();
			pfc.Add(figure);

			PathGeometry myPathGeometry = new PathGeometry();
			myPathGeometry.Figures = pfc;

			System.Windows.Shapes.Path arcPath = new System.Windows.Shapes.Path();
			arcPath.Stroke = color;
			arcPath.StrokeStartLineCap = CurrentPenLineCap;
			arcPath.StrokeEndLineCap = CurrentPenLineCap;
			arcPath.StrokeThickness = sw;
			arcPath.Data = myPathGeometry;
			// A transparent (non-null) fill lets WPF hit-test the area inside the arc as well as
			// its stroke.
			arcPath.Fill = Brushes.Transparent;
			// The Tag pairs the caller's label with the ArcSegment itself, so code that holds the
			// Path can get back to the segment.
			arcPath.Tag = new List<object> { tag, arc };
			return arcPath;
		}
		/// <summary>
		/// The arc runs from pt1 to pt3 on the circle through all three points. pt2 only affects
		/// the radius, and the sweep direction and large-arc choice come from the _SweepDir and
		/// _LargeArc fields, not from where pt2 lies.
		/// </summary>
		public System.Windows.Shapes.Path CreateThreePointArc(string tag, Point pt1, Point pt2, Point pt3, double sw, System.Windows.Media.Brush color)
		{
			// Calculate the center and radius of the circle passing through the three points
			CalculateCircle(pt1, pt2, pt3, out Point center, out double radius);


			// Calculate the angles for the arc segment
			double startAngle = Math.Atan2(pt1.Y - center.Y, pt1.X - center.X) * 180 / Math.PI;
			double endAngle = Math.Atan2(pt3.Y - center.Y, pt3.X - center.X) * 180 / Math.PI;
			// Create a path with an arc segment from startAngle to endAngle
			PathGeometry pathGeometry = new PathGeometry();
			// IsClosed is false, so no chord is drawn back from pt3 to pt1.
			PathFigure pathFigure = new PathFigure { StartPoint = pt1, IsClosed = false };

			// The radius is used for both axes, so the arc is circular, not elliptical.
			ArcSegment arcSegment = new ArcSegment
			{
				Point = pt3,
				Size = new Size(radius, radius),
				IsLargeArc = _LargeArc,
				SweepDirection = _SweepDir
			};

			pathFigure.Segments.Add(arcSegment);
			pathGeometry.Figures.Add(pathFigure);

			// Apply the path geometry to a Path
			System.Windows.Shapes.Path path = new System.Windows.Shapes.Path();
			path.Stroke = color;
			path.StrokeStartLineCap = CurrentPenLineCap;
			path.StrokeEndLineCap = CurrentPenLineCap;
			path.StrokeThickness = sw;
			path.Data = pathGeometry;
			// Same Tag layout as CreateArcSegment: the label first, then the ArcSegment.
			path.Tag = new List<object> { tag, arcSegment };
			return path;
		}
		/// <summary>
		/// Solves the circle equation x² + y² + 2nx + 2my + o = 0 for the three points, so the
		/// center is (-n, -m) and the radius is sqrt(n² + m² - o). Worked example: (0,0), (2,0) and
		/// (0,2) give m = 8/-8 = -1, n = -8/8 = -1 and o = 0, so the center is (1,1) and the radius
		/// is sqrt(2).
		/// </summary>
		private static void CalculateCircle(Point pt1, Point pt2, Point pt3, out Point center, out double radius)
		{
			double x1, x2, x3;
			double y1, y2, y3;

			x1 = pt1.X;
			x2 = pt2.X;
			x3 = pt3.X;
			y1 = pt1.Y;
			y2 = pt2.Y;
			y3 = pt3.Y;

			// These are coordinate differences and differences of squares that feed the two linear
			// equations eliminated below.
			var a = x1 - x2;
			var b = x1 - x3;
			var c = y1 - y2;
			var d = y1 - y3;
			var e = y3 - y1;
			var f = y2 - y1;
			var g = x3 - x1;
			var h = x2 - x1;
			var i = x1 * x1 - x3 * x3;
			var j = y1 * y1 - y3 * y3;
			var k = x2 * x2 - x1 * x1;
			var l = y2 * y2 - y1 * y1;




			// m is the coefficient of y in the circle equation, and n is the coefficient of x.
			var m = (i * a + j * a + k * b + l * b) / (2 * (e * a - f * b));
			var n = (i * c + j * c + k * d + l * d) / (2 * (g * c - h * d));

			// o is the constant term, found by putting pt1 into the equation once n and m are
			// known.
			var o = -x1 * x1 - y1 * y1 - 2 * n * x1 - 2 * m * y1;
			var p = -n;
			var q = -m;

			// If the squared radius is negative, no real circle exists, and the method returns
			// center (0,0) with radius 0.
			double rTest = p * p + q * q - o;

			if (rTest < 0)
			{
				center = new Point(0, 0);
				radius = 0;
			}
			else
			{
				radius = Math.Sqrt(p * p + q * q - o);
				center = new Point(p, q);
			}
		}
		/// <summary>
		/// Returns two paths, but only the else branch runs, because createMultiArcShapes is fixed
		/// to false. That branch fills only the first path, with one arc from start to end of
		/// stroke width 1, and the second path stays an empty Path.
		/// </summary>
		private (System.Windows.Shapes.Path, System.Windows.Shapes.Path) CreateThreePointArc1(Point start, Point secondPoint, Point end, Brush color)
		{

			System.Windows.Shapes.Path path1 = new System.Windows.Shapes.Path();
			System.Windows.Shapes.Path path2 = new System.Windows.Shapes.Path();
			bool createMultiArcShapes = false;

			if (createMultiArcShapes)
			{
				//https://msdn.microsoft.com/en-us/library/system.windows.media.pathsegment(v=vs.110).aspx
				//http://www.java2s.com/Code/CSharp/GUI-Windows-Form/ArcHelperdrawsanarcusingGraphicsandGraphicsPathnotbuiltinC.htm
				double rad1X = 0;
				if (start.X > secondPoint.X) rad1X = Math.Round(start.X - secondPoint.X, 0);
				else rad1X = Math.Round(secondPoint.X - start.X, 0);
				double rad1Y = 0;
				if (start.Y > secondPoint.Y) rad1Y = Math.Round(start.Y - secondPoint.Y, 0);
				else rad1Y = Math.Round(secondPoint.Y - start.Y, 0);
				Size s1 = new Size(rad1X, rad1Y);

				double thickness = 1;
				path1 = CreateArcSegment("ARC", start, secondPoint, thickness, 0, s1, _LargeArc, Arc1SweepDir, color);

				double rad2X = 0;
				if (secondPoint.X > end.X) rad2X = Math.Round(secondPoint.X - end.X, 0);
				else rad2X = Math.Round(end.X - secondPoint.X, 0);
				double rad2Y = 0;
				if (secondPoint.Y > end.Y) rad2Y = Math.Round(secondPoint.Y - end.Y, 0);
				else rad2Y = Math.Round(end.Y - secondPoint.Y, 0);
				Size s2 = new Size(rad2X, rad2Y);

				thickness = 1;
				path2 = CreateArcSegment("ARC", secondPoint, end, thickness, 0, s2, _LargeArc, Arc2SweepDir, color);
				return (path1, path2);
			}
			else
			{

				// The horizontal radius is the rounded X span between start and end. The vertical
				// radius is the rounded mean of the two leg lengths through secondPoint. For
				// example, start (0,0), second (3,4) and end (6,0) give legs 5 and 5, so the size
				// is (6,5).
				double rad1X = 0;
				if (start.X > end.X) rad1X = Math.Round(start.X - end.X, 0);
				else rad1X = Math.Round(end.X - start.X, 0);
				double rad1Y = Math.Round(CalculateAverageDistance(start, secondPoint, end), 0);
				Size s1 = new Size(rad1X, rad1Y);

				double thickness = 1;
				path1 = CreateArcSegment("ARC", start, end, thickness, 0, s1, _LargeArc, _SweepDir, color);
				return (path1, path2);
			}

		}
		/// <summary>
		/// Returns the mean of the lengths pt1→pt2 and pt2→pt3. For example, (0,0), (3,4) and (6,0)
		/// give (5 + 5) / 2 = 5.
		/// </summary>
		double CalculateAverageDistance(Point pt1, Point pt2, Point pt3)
		{
			double d1 = Math.Sqrt(Math.Pow(pt2.X - pt1.X, 2) + Math.Pow(pt2.Y - pt1.Y, 2));
			double d2 = Math.Sqrt(Math.Pow(pt3.X - pt2.X, 2) + Math.Pow(pt3.Y - pt2.Y, 2));
			double average = (d1 + d2) / 2;
			return average;
		}

		/// <summary>
		/// Builds a closed outline from two opposite corners. The corners go in the order pt1,
		/// (pt2.X, pt1.Y), pt2, (pt1.X, pt2.Y), and pt1 is added again at the end so the stroke
		/// closes.
		/// </summary>
		private System.Windows.Shapes.Polygon CreateRectangle(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color, bool hitTest)
		{
			var result = new Polygon();

			result.Stroke = color;
			result.Opacity = opacity;
			result.StrokeThickness = sw;
			result.StrokeStartLineCap = CurrentPenLineCap;
			result.StrokeEndLineCap = CurrentPenLineCap;
			// A transparent fill makes the inside of the rectangle hit-testable when hitTest is
			// true.
			result.Fill = Brushes.Transparent;

			var rectPoints = new PointCollection();
			Point pt1A = pt1;
			Point pt2A = new Point(pt2.X, pt1.Y);
			Point pt3A = new Point(pt2.X, pt2.Y);
			Point pt4A = new Point(pt1.X, pt2.Y);
			//
			// If the LeftShift key is pressed then restrict the rectangle length to the height and force a square aspect ratio.
			//
			if (_LeftShiftDown)
			{
				pt2A = new Point(pt2.X, pt1.Y);
				// With shift held, the top edge keeps pt2's X, and the side length is the value
				// from GetDistanceFromPoints times 12. This replaces pt2's Y, so both lower
				// corners sit that far below pt1.Y.
				double height = GetDistanceFromPoints(pt1, pt2A, 4) * 12; // Convert distance to square height in inches

				pt3A = new Point(pt2A.X, pt1A.Y + height);
				// pt2A.Y equals pt1.Y here, so both lower corners get the same Y.
				pt4A = new Point(pt1A.X, pt2A.Y + height);
			}

			result.Points = new PointCollection { pt1A, pt2A, pt3A, pt4A, pt1A };

			result.IsHitTestVisible = hitTest;
			result.Tag = tag;
			return result;
		}
		/// <summary>
		/// Sizes the ellipse from the absolute X and Y spans of the two drag points and positions
		/// it with a margin, so it assumes a parent panel that lays out by margin.
		/// </summary>
		private System.Windows.Shapes.Ellipse CreateEllipse(Point pt1, Point pt2, double opacity, double sw, string tag, System.Windows.Media.Brush color, bool hitTest)
		{
			var result = new Ellipse();

			result.Stroke = color;
			result.Opacity = opacity;
			result.StrokeThickness = sw;
			result.StrokeStartLineCap = CurrentPenLineCap;
			result.StrokeEndLineCap = CurrentPenLineCap;
			result.Fill = Brushes.Transparent;

			Point pt1A = pt1;
			Point pt2A = new Point(pt2.X, pt1.Y);
			Point pt3A = new Point(pt2.X, pt2.Y);
			Point pt4A = new Point(pt1.X, pt2.Y);

			// Absolute differences keep the width and height positive whichever way the user
			// dragged.
			double width = pt1.X > pt2.X ? pt1.X - pt2.X : pt2.X - pt1.X;
			double height = pt1.Y > pt2.Y ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;
			result.Width = width;
			result.Height = height;


			//
			// If the LeftShift key is pressed then restrict the rectangle length to the height and force a square aspect ratio.
			//
			if (LeftShiftButtonPressed)
			{
				pt2A = new Point(pt2.X, pt1.Y);
				double diameter = GetDistanceFromPoints(pt1, pt2A, 4) * 12; // Convert distance to square height in inches

				pt3A = new Point(pt2A.X, pt1A.Y + diameter);
				pt4A = new Point(pt1A.X, pt2A.Y + diameter);

				width = pt1.X > pt2.X ? pt1.X - pt2.X : pt2.X - pt1.X;
				height = pt1.Y > pt2.Y ? pt1.Y - pt2.Y : pt2.Y - pt1.Y;
				result.Width = width;
				result.Height = width;
			}

			// If both ellipse width and height are valid then use them to override the point calculations
			if (_EllipseWidth > 0 && _EllipseHeight > 0)
			{
				result.Width = _EllipseWidth;
				result.Height = _EllipseHeight;
			}

			// The top-left of the ellipse's box is placed at pt1, taken from pt1A.X and pt1.Y,
			// which hold the same point.
			result.Margin = new Thickness(pt1A.X, pt1.Y, 0, 0);

			result.IsHitTestVisible = hitTest;
			result.Tag = tag;
			return result;
		}

		/// <summary>
		/// Builds a flat textured rectangle at Y = 0 that covers ll to ur, grown by offset on every
		/// side. The texture comes from the IMAGES folder of a support path chosen by user type and
		/// library.
		/// </summary>
		public GroundPlane CreateTexturedGroundPlane(Point3D ll, Point3D ur, double offset, Color color, string textureName)
		{
			string supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathReps;
			// Administrators with the AUTO library use the IT path. INTERNAL or SOLD users with
			// AUTO use the internal path. Everyone else keeps the reps path.
			if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
			{
				supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathIT;
			}
			else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
			{
				supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathInternal;
			}
			string texturePath = supportPath + "IMAGES\\" + textureName;

			//create
			GroundPlane plane = null;
			try
			{
				//Bound points to ensure not upside down
				if (ll.X > ur.X)
				{
					double temp = ll.X;
					ll.X = ur.X;
					ur.X = temp;
				}
				if (ll.Z > ur.Z)
				{
					double temp = ll.Z;
					ll.Z = ur.Z;
					ur.Z = temp;
				}
				ll.X -= offset;
				ll.Z -= offset;
				ur.X += offset;
				ur.Z += offset;

				//  create geometry model 3d
				plane = new GroundPlane();
				GeometryModel3D plane3D = new GeometryModel3D();
				MeshGeometry3D mesh = new MeshGeometry3D();

				// The four corners go in the order ll, (ur.X, ll.Z), (ll.X, ur.Z), ur, and the
				// texture coordinates below use the same order.
				mesh.Positions.Add(new Point3D(ll.X, 0, ll.Z));
				mesh.Positions.Add(new Point3D(ur.X, 0, ll.Z));
				mesh.Positions.Add(new Point3D(ll.X, 0, ur.Z));
				mesh.Positions.Add(new Point3D(ur.X, 0, ur.Z));

				// Every vertex gets an upward normal, so light treats the plane as facing +Y.
				mesh.Normals.Add(new Vector3D(0, 1, 0));
				mesh.Normals.Add(new Vector3D(0, 1, 0));
				mesh.Normals.Add(new Vector3D(0, 1, 0));
				mesh.Normals.Add(new Vector3D(0, 1, 0));

				mesh.TextureCoordinates.Add(new Point(0, 1));
				mesh.TextureCoordinates.Add(new Point(1, 1));
				mesh.TextureCoordinates.Add(new Point(0, 0));
				mesh.TextureCoordinates.Add(new Point(1, 0));

				// Two triangles, (0,2,1) and (1,2,3), split the quad along the diagonal from
				// vertex 1 to vertex 2.
				mesh.TriangleIndices.Add(0);
				mesh.TriangleIndices.Add(2);
				mesh.TriangleIndices.Add(1);
				mesh.TriangleIndices.Add(1);
				mesh.TriangleIndices.Add(2);
				mesh.TriangleIndices.Add(3);

				plane3D.Geometry = mesh;

				// The sizes come from the mesh bounds, so they already include the offset padding.
				double gridSizeX = plane3D.Bounds.SizeX;
				double gridSizeZ = plane3D.Bounds.SizeZ;

				DiffuseMaterial material = new DiffuseMaterial();
				ImageBrush textBrush = new ImageBrush();
				if (File.Exists(texturePath))
				{
					textBrush.ImageSource = (new BitmapImage(new Uri(texturePath, UriKind.Absolute)));
					textBrush.TileMode = TileMode.Tile;
					int sizeGrid = 100;
					// Each tile spans 100 scene units. The relative viewport is 100 / size on each
					// axis, so a plane 400 units wide repeats the image 4 times across X.
					textBrush.Viewport = new Rect(0, 0, 1.0 / (gridSizeX / sizeGrid), 1.0 / (gridSizeZ / sizeGrid));
					textBrush.ViewportUnits = System.Windows.Media.BrushMappingMode.RelativeToBoundingBox;
					material.Brush = textBrush;
					plane3D.Material = material;

				}
				else
					System.Windows.MessageBox.Show("TexturePath Invalid:" + texturePath);


				//  add ground plane to 3d scene
				plane.Content = plane3D;
			}
			catch
			{
				System.Windows.MessageBox.Show("TexturePath Invalid:" + texturePath);
			}

			return plane;
		}
		/// <summary>
		/// Turns a 2D polygon into a flat mesh at Y = 0 whose material is the named image, tiled by
		/// tileSize. The image folder is chosen the same way as in CreateTexturedGroundPlane.
		/// </summary>
		public ModelVisual3D Create3DPoly(System.Windows.Shapes.Polygon poly, string textureName, double tileSize)
		{
			DiffuseMaterial winTextureMaterial = new DiffuseMaterial();
			ImageBrush winTextureBrush = new ImageBrush();
			string supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathReps;
			if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
			{
				supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathIT;
			}
			else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
			{
				supportPath = _MainWindow.PlayDesignerConfigSettings.SupportPathInternal;
			}
			string texturePath = supportPath + "IMAGES\\" + textureName;
			// If the image file does not exist, the material falls back to a transparent brush.
			Brush fillBrush = Brushes.Transparent;

			// New Area Texture code
			if (!string.IsNullOrEmpty(texturePath))
			{
				if (File.Exists(texturePath))
				{
					BitmapImage bi = new BitmapImage(new Uri(texturePath, UriKind.RelativeOrAbsolute));
					VisualBrush visBrush = new VisualBrush();
					visBrush.Visual = new Image { Source = bi };
					visBrush.TileMode = TileMode.Tile;
					// ViewportUnits is left at its default, RelativeToBoundingBox, so tileSize is
					// a fraction of the brush's bounding box, not an absolute size.
					visBrush.Viewport = new Rect(0, 0, tileSize, tileSize);
					fillBrush = visBrush;
				}
			}

			//NEW
			Material polyTextureMaterial = new DiffuseMaterial(fillBrush);

			//NEW WAY
			MeshGeometry3D polyMesh = new MeshGeometry3D();
			// Add 3D points (x, y, and z values) to mesh and also texture (x, y values)
			foreach (Point p in poly.Points)
			{
				polyMesh.Positions.Add(new Point3D(p.X, 0, p.Y));
				// The texture coordinates are the raw polygon coordinates; they are not
				// normalized.
				polyMesh.TextureCoordinates.Add(new Point(p.X, p.Y));
			}
			// Add triangles
			for (int i = 0; i < poly.Points.Count - 2; i++)
			{
				polyMesh.TriangleIndices.Add(0);
				polyMesh.TriangleIndices.Add(i + 1);
				polyMesh.TriangleIndices.Add(i + 2);
				polyMesh.TriangleIndices.Add(0);
				polyMesh.TriangleIndices.Add(i + 2);
				polyMesh.TriangleIndices.Add(i + 1);
			}
			// Add normals (one normal per point)
			Vector3D normal = new Vector3D(0, 1, 0);
			for (int i = 0; i < poly.Points.Count; i++)
			{
				polyMesh.Normals.Add(normal);
			}

			GeometryModel3D polyGeometryModel = new GeometryModel3D(polyMesh, polyTextureMaterial);

			ModelVisual3D polyMV3D = new ModelVisual3D();
			polyMV3D.Content = polyGeometryModel;

			return polyMV3D;
		}
		/// <summary>
		/// Like Create3DPoly, but it stretches one copy of the given bitmap over the polygon. It
		/// uses a single winding and downward normals.
		/// </summary>
		public ModelVisual3D Create3DUZPoly(System.Windows.Shapes.Polygon poly, BitmapImage bmi)
		{
			// The flag is always false, so the textured material is the one used below.
			bool printTheThingBlue = false;
			VisualBrush fillBrush = new VisualBrush();
			Image image = new Image { Source = bmi };
			RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
			fillBrush.Visual = image;
			fillBrush.TileMode = TileMode.Tile;
			// A 1×1 relative viewport makes one copy of the image fill the brush's bounding box,
			// with no visible repeat.
			fillBrush.Viewport = new Rect(0, 0, 1, 1);
			fillBrush.ViewportUnits = System.Windows.Media.BrushMappingMode.RelativeToBoundingBox;

			Material materialTextured = new DiffuseMaterial(fillBrush);
			Material materialBlue = new DiffuseMaterial(Brushes.Red);

			MeshGeometry3D polyMesh = new MeshGeometry3D();
			double xMax = poly.Points.Max(p => p.X);
			double zMax = poly.Points.Max(p => p.Y);
			foreach (Point p in poly.Points)
			{
				polyMesh.Positions.Add(new Point3D(p.X, 0, p.Y));
				// Dividing by the largest X and the largest Y scales the texture coordinates so
				// that the far edges of the polygon reach 1. For example, with xMax 200, a point
				// at X 50 maps to U 0.25.
				polyMesh.TextureCoordinates.Add(new Point(p.X / xMax, p.Y / zMax));
			}
			// Only one winding is added, (0, i+2, i+1), so the faces are visible from one side
			// only.
			for (int i = 0; i < poly.Points.Count - 2; i++)
			{
				polyMesh.TriangleIndices.Add(0);
				polyMesh.TriangleIndices.Add(i + 2);
				polyMesh.TriangleIndices.Add(i + 1);
			}

			Vector3D normal = new Vector3D(0, -1, 0);
			for (int i = 0; i < poly.Points.Count; i++)
			{
				polyMesh.Normals.Add(normal);
			}

			GeometryModel3D polyGeometryModel = new GeometryModel3D(polyMesh, printTheThingBlue ? materialBlue : materialTextured);

			ModelVisual3D polyMV3D = new ModelVisual3D();
			polyMV3D.Content = polyGeometryModel;
			return polyMV3D;
		}

		/// <summary>
		/// Looks through the Line children of the canvas and returns the line endpoint nearest to
		/// targetPoint, or null if no endpoint lies within radius. Other element types are ignored.
		/// </summary>
		private Point? FindClosestLinePoint(Point targetPoint, double radius, Canvas drawingCanvas)
		{
			Point? foundClosestPoint = null;
			// The best distance starts at radius and the comparisons are strict, so an endpoint
			// exactly at radius is never chosen. When two endpoints are equally near, the first
			// one found is kept.
			var foundClosestPointDistance = radius;
			foreach (UIElement item in drawingCanvas.Children)
			{
				if (item is Line line)
				{
					var lineEndPoint1 = new Point(line.X1, line.Y1);
					var lineEndPoint2 = new Point(line.X2, line.Y2);

					var distPoint1 = Point.Subtract(targetPoint, lineEndPoint1).Length;
					var distPoint2 = Point.Subtract(targetPoint, lineEndPoint2).Length;

					if (distPoint1 <= radius && distPoint1 < foundClosestPointDistance)
					{
						foundClosestPoint = lineEndPoint1;
						foundClosestPointDistance = distPoint1;
					}

					if (distPoint2 <= radius && distPoint2 < foundClosestPointDistance)
					{
						foundClosestPoint = lineEndPoint2;
						foundClosestPointDistance = distPoint2;
					}
				}
			}

			return foundClosestPoint;
		}
		//Calculates intersection of two lines defined by endpoints.
		Point Intersection(Point line1Start, Point line1End, Point line2Start, Point line2End)
		{
			// Each line is written as A·x + B·y = C, and the two equations are solved by Cramer's
			// rule. This finds where the infinite lines cross, which may be outside both segments.
			// For example, (0,0)-(2,2) and (0,2)-(2,0) give a denominator of -8 and the crossing
			// point (1,1).
			double A1 = line1End.Y - line1Start.Y;
			double B1 = line1Start.X - line1End.X;
			double C1 = A1 * line1Start.X + B1 * line1Start.Y;

			double A2 = line2End.Y - line2Start.Y;
			double B2 = line2Start.X - line2End.X;
			double C2 = A2 * line2Start.X + B2 * line2Start.Y;

			double denominator = A1 * B2 - A2 * B1;

			// A zero denominator means the lines are parallel or the same line. The NaN point
			// tells the caller that there is no single crossing.
			if (denominator == 0)
			{
				// The lines are parallel
				return new Point(double.NaN, double.NaN);
			}

			double x = (B2 * C1 - B1 * C2) / denominator;
			double y = (A1 * C2 - A2 * C1) / denominator;

			return new Point(x, y);
		}
		//Calculates intersection of two Line shapes.
		Point Intersection(Line line1, Line line2)
		{
			// Uses the same A·x + B·y = C form and Cramer's rule as the point overload, applied to
			// the endpoints of the Line shapes.
			Point line1StartPoint = new Point(line1.X1, line1.Y1);
			Point line1EndPoint = new Point(line1.X2, line1.Y2);

			double A1 = line1EndPoint.Y - line1StartPoint.Y;
			double B1 = line1StartPoint.X - line1EndPoint.X;
			double C1 = A1 * line1StartPoint.X + B1 * line1StartPoint.Y;

			Point line2StartPoint = new Point(line2.X1, line2.Y1);
			Point line2EndPoint = new Point(line2.X2, line2.Y2);

			double A2 = line2EndPoint.Y - line2StartPoint.Y;
			double B2 = line2StartPoint.X - line2EndPoint.X;
			double C2 = A2 * line2StartPoint.X + B2 * line2StartPoint.Y;

			double denom = A1 * B2 - A2 * B1; // denominator

			if (denom == 0)
			{
				return new Point(double.NaN, double.NaN);
			}

			double solX1 = (B2 * C1 - B1 * C2) / denom;
			double solY1 = (A1 * C2 - A2 * C1) / denom;

			return new Point(solX1, solY1);
		}
		/// <summary>
		/// Returns the crossings of designatedLine with each line in the list, keeping only points
		/// that lie within both segments. The two returned lists match by index, point i belonging
		/// to line i.
		/// </summary>
		private (List<Point>, List<Line>) FindIntersections(List<Line> lines, Line designatedLine)
		{
			Point pt1 = new Point(designatedLine.X1, designatedLine.Y1);
			Point pt2 = new Point(designatedLine.X2, designatedLine.Y2);
			List<Point> intersections = new List<Point>();
			List<Line> intersectingLines = new List<Line>();


			for (int i = 0; i < lines.Count; i++)
			{
				// A line parallel to designatedLine, including designatedLine itself if it is in
				// the list, gives NaN and is skipped.
				Point intersection = Intersection(lines[i], designatedLine);
				if (!double.IsNaN(intersection.X) && !double.IsNaN(intersection.Y))
				{
					if (IsPointOnLine(intersection, lines[i]) && IsPointOnLine(intersection, designatedLine))
					{
						intersections.Add((Point)intersection);
						intersectingLines.Add(lines[i]);
					}
				}
			}
			return (intersections, intersectingLines);
		}
		/// <summary>
		/// Checks whether a point lies on the segment. First the cross product must be within 0.001
		/// of zero. Then the point must fall between the endpoints on the axis along which the
		/// segment changes most, which avoids a narrow range test on a nearly vertical or nearly
		/// horizontal line.
		/// </summary>
		private bool IsPointOnLine(Point point, Line line)
		{
			var lineStart = new Point(line.X1, line.Y1);
			var lineEnd = new Point(line.X2, line.Y2);

			var dxc = point.X - lineStart.X;
			var dyc = point.Y - lineStart.Y;
			var dxl = lineEnd.X - lineStart.X;
			var dyl = lineEnd.Y - lineStart.Y;

			var cross = dxc * dyl - dyc * dxl;

			//Is the Point on the Line?
			if (Math.Abs(cross) > 0.001)
				return false;

			//Is the Point horizontally contained within the Line Segment?
			if (Math.Abs(dxl) >= Math.Abs(dyl))
				return dxl > 0 ?
					lineStart.X <= point.X && point.X <= lineEnd.X :
					lineEnd.X <= point.X && point.X <= lineStart.X;

			//Is the Point vertically contained within the Line Segment?
			return dyl > 0 ?
					lineStart.Y <= point.Y && point.Y <= lineEnd.Y :
					lineEnd.Y <= point.Y && point.Y <= lineStart.Y;
		}
		/// <summary>
		/// Only a right-click does anything here. It opens a length prompt and stores the parsed
		/// value in _LineLength.
		/// </summary>
		private void LineToolBtn_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.RightButton == MouseButtonState.Pressed)
			{
				Screen screen = Screen.FromPoint(new System.Drawing.Point(Convert.ToInt32(this.Left), Convert.ToInt32(this.Top)));
				Matrix matrix = System.Windows.PresentationSource.FromVisual(_MainWindow).CompositionTarget.TransformToDevice;
				var scaleTransform = new System.Windows.Media.ScaleTransform(1 / matrix.M11, 1 / matrix.M22);
				double screenX = 0; double screenY = 0;

				// A normal window places the prompt at a fixed offset from its own top-left
				// corner. A maximized window places it 50 units below the mouse position, taken
				// relative to the main window and passed through GetClosestPoint.
				if (this.WindowState == WindowState.Normal)
				{
					screenX = this.Left + 365;
					screenY = this.Top + 160;
				}
				else
				{
					Point xy = e.GetPosition(_MainWindow);
					xy = GetClosestPoint(xy);
					screenX = xy.X;
					screenY = xy.Y + 50;
				}

				List<FieldType> fields = new List<FieldType>()
				{
					new FieldType() { Name = "LineLength", Description = "Line Length", FieldWidth = 60, Value = "" }
				};
				UserPromptWindow upw = new UserPromptWindow("Set Line Length", $"Enter the length in inches.\nNote: Setting the length to zero\nwill remove length constraint.", fields, false, false, screenX, screenY);
				upw.ShowDialog();

				// If TryParse fails it leaves length at 0, so empty or non-numeric input clears
				// the constraint, the same as typing zero. Negative numbers are stored unchanged.
				double.TryParse(upw.Fields["LineLength"].Value, out double length);
				if (length != 0)
				{
					_LineLength = length;
				}
				else
				{
					_LineLength = 0;
				}
			}
		}



	}
}
