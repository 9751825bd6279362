/*
 * Dims or hides the drawn geometry on the design panel and restores it, turns canvas distances and
 * polygon vertices into feet-inch, metric and area values, and handles the buttons that move,
 * resize and re-lay-out the FOT table and the footing detail table, plus a bring-to-front context
 * menu. HideGeometry and ShowGeometry work as a pair: HideGeometry saves each changed path's
 * brushes as "stroke|fill" text in Path.Tag, and ShowGeometry reads that text back. So
 * ShowGeometry only restores paths that a HideGeometry call has tagged. The measurement helpers
 * build on each other: the scaled GetDistance(Point, Point) result is treated as inches and then
 * split into feet and inches or converted to metres.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Shape = System.Windows.Shapes.Shape;
using Path = System.Windows.Shapes.Path;
using System.Net.Http;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;


namespace PlayDesigner.UI
{
	/// <summary>
	///     Interaction logic for OutputSitePlanTab.xaml
	/// </summary>
	public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
	{
		/// <summary>
		/// With HideCompletely true, stroke-only paths get a transparent stroke and paths with a
		/// fill get a transparent fill. With it false, matching paths are only faded to 0.2
		/// opacity. Paths with neither a stroke nor a fill are skipped and get no saved Tag. After
		/// a complete hide, call ShowGeometry before hiding completely again, because a second call
		/// would save the transparent brushes as the old values.
		/// </summary>
		public void HideGeometry(bool HideCompletely)
		{
			List<Component2D> pcall2ds = new List<Component2D>();
			List<UIElement> Markings = new List<UIElement>();
			// Every direct child of DesignPanel that is not a Canvas counts as a marking and is
			// hidden at the end.
			foreach (UIElement child in DesignPanel.Children)
			{
				if (!(child is Canvas))
				{
					Markings.Add(child);
				}
			}

			// The first DesignPanel child must be a Canvas holding the Component2D items;
			// otherwise the as-cast yields null and this loop throws.
			foreach (UIElement child in ((DesignPanel.Children[0]) as Canvas).Children)
			{
				if (child is Component2D)
				{
					Component2D ptemp = child as Component2D;
					pcall2ds.Add(ptemp);

				}
			}


			foreach (Component2D pcall2d in pcall2ds)
			{
				if (pcall2d.Content is Canvas)
				{
					Canvas c = pcall2d.Content as Canvas;
					IEnumerable<Path> paths = c.Children.Cast<UIElement>()
						.Where(child => child is Path)
						.Select(child => child as Path);
					foreach (Path path in paths)
					{
						// Brush ToString on a solid colour brush gives its "#AARRGGBB" text, and
						// the literal "null" marks a missing brush. For example, a black stroke
						// with no fill is saved as "#FF000000|null".
						if (path.Stroke != null && path.Fill == null)
						{
							//save old values
							path.Tag = $"{path.Stroke.ToString()}|{"null"}";

							//update new values
							if (HideCompletely)
								path.Stroke = Brushes.Transparent;
							else
								path.Opacity = 0.2;
						}
						else if (path.Stroke != null && path.Fill != null)
						{
							//save old values
							path.Tag = $"{path.Stroke.ToString()}|{path.Fill.ToString()}";

							//update new values
							if (HideCompletely)
								path.Fill = Brushes.Transparent;
							else
								path.Opacity = 0.2;
						}
						else if (path.Stroke == null && path.Fill != null)
						{
							//save old values
							path.Tag = $"{"null"}|{path.Fill.ToString()}";

							//update new values
							if (HideCompletely)
								path.Fill = Brushes.Transparent;
							else
								path.Opacity = 0.2;
						}
					}
				}
			}

			// Only Visible markings are hidden, so Collapsed ones stay collapsed.
			foreach (UIElement UI_marking in Markings)
			{
				if (UI_marking.Visibility == Visibility.Visible)
					UI_marking.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Reverses HideGeometry. A complete hide swaps a brush for Transparent rather than null,
		/// so each path still falls into the same null/non-null branch it took when hidden. That
		/// lets the branch decide which saved brush to put back.
		/// </summary>
		public void ShowGeometry()
		{
			List<Component2D> pcall2ds = new List<Component2D>();
			List<UIElement> Markings = new List<UIElement>();
			foreach (UIElement child in DesignPanel.Children)
			{
				if (!(child is Canvas))
				{
					Markings.Add(child);
				}
			}


			foreach (UIElement child in ((DesignPanel.Children[0]) as Canvas).Children)
			{
				if (child is Component2D)
				{
					Component2D ptemp = child as Component2D;
					pcall2ds.Add(ptemp);
				}
			}

			foreach (Component2D pcall2d in pcall2ds)
			{
				if (pcall2d.Content is Canvas)
				{
					Canvas c = pcall2d.Content as Canvas;
					IEnumerable<Path> paths = c.Children.Cast<UIElement>()
						.Where(child => child is Path)
						.Select(child => child as Path);
					foreach (Path path in paths)
					{
						// Only paths whose Tag holds the "stroke|fill" saved by HideGeometry are
						// restored; the others keep their brushes.
						if (path.Tag == null || !path.Tag.ToString().Contains("|"))
							continue;

						//read old values
						string[] saved = path.Tag.ToString().Split('|');
						// The saved hex text is turned back into a brush through ColorHelper, and
						// "null" becomes a null brush.
						Brush stroke = saved[0] != "null" ? ColorHelper.GetBrushFromHexString(saved[0]) : null;
						Brush fill = saved[1] != "null" ? ColorHelper.GetBrushFromHexString(saved[1]) : null;

						//restore old values
						if (path.Stroke != null && path.Fill == null)
						{
							path.Stroke = stroke;
							// Opacity is set to 1 rather than to a saved value, so a path that was
							// already below full opacity before the hide ends fully opaque.
							path.Opacity = 1;
						}
						else if (path.Stroke != null && path.Fill != null)
						{
							path.Stroke = stroke;
							path.Fill = fill;
							path.Opacity = 1;
						}
						else if (path.Stroke == null && path.Fill != null)
						{
							path.Fill = fill;
							path.Opacity = 1;
						}
					}
				}
			}

			// Every Hidden marking is made Visible, including any that were hidden before
			// HideGeometry ran.
			foreach (UIElement UI_marking in Markings)
			{
				if (UI_marking.Visibility == Visibility.Hidden)
					UI_marking.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Returns degrees in the range -180 to 180, counter-clockwise positive. The Y difference
		/// is start minus end because screen Y grows downward. Example: start (0,0) to end (10,-10)
		/// gives Atan2(10,10) = 45.
		/// </summary>
		private double Angle(Point start, Point end)
		{
			return Math.Atan2(start.Y - end.Y, end.X - start.X) * 180.0 / Math.PI;
		}


		/// <summary>
		/// Divides by _SketchScale, the opposite of the Point overload. Points 3 and 4 apart on
		/// each axis give 5 / _SketchScale.
		/// </summary>
		private double GetDistance(double x1, double y1, double x2, double y2)
		{
			return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / _SketchScale;
		}

		/// <summary>
		/// The caller supplies the scale, so the canvas length is multiplied by it directly.
		/// </summary>
		private double GetDistance(System.Windows.Point Pt1, System.Windows.Point Pt2, double scale)
		{
			return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scale;
		}
		/// <summary>
		/// Multiplies by _SketchScale, and the helpers below treat the result as inches. Example:
		/// (0,0) to (30,40) with a scale of 2 gives 100.
		/// </summary>
		private double GetDistance(Point Pt1, Point Pt2)
		{
			return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X) + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * _SketchScale;
		}

		/// <summary>
		/// Scales XYDistance by _SketchScale, rounds to whole inches, then splits the result into
		/// feet and leftover inches. Example: 50 at a scale of 2 is 100 in, giving "8'-4\" " with a
		/// trailing space. Truncate rounds toward zero, so negative input gives negative feet.
		/// </summary>
		private String GetArchMeasurementFromDistance(double XYDistance, int digits)
		{

			double distanceInInches = Math.Round(XYDistance * _SketchScale, 0);
			double feet = Math.Truncate(distanceInInches / 12);
			double inches = Math.Round(distanceInInches - (feet * 12), 0);

			double distanceInMeters = Math.Round(((feet * 12) + inches) * 0.0254, digits);
			return feet.ToString() + "'-" + inches.ToString() + "\" ";

		}

		/// <summary>
		/// Same feet-inch text as above, but the inch value comes from the scaled point distance.
		/// </summary>
		private String GetArchMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
		{
			double distance = GetDistance(Pt1, Pt2);
			double distanceInInches = Math.Round(distance, 0);
			double feet = Math.Truncate(distanceInInches / 12);
			double inches = Math.Round(distanceInInches - (feet * 12), 0);

			double distanceInMeters = Math.Round(((feet * 12) + inches) * 0.0254, 1);
			return feet.ToString() + "'-" + inches.ToString() + "\" ";

		}
		/// <summary>
		/// Scaled inches divided by 12 and rounded to the given digits. Example: 30 inches with
		/// digits 2 gives 2.5.
		/// </summary>
		private double GetDistanceFromPoints(Point Pt1, Point Pt2, int digits)
		{
			double distanceInInches = GetDistance(Pt1, Pt2);
			double distanceInFeet = distanceInInches / 12;


			return Math.Round(distanceInFeet, digits);



		}


		/// <summary>
		/// The distance is first rounded to whole inches, then multiplied by 0.0254 and rounded to
		/// digits. Example: 100 inches with digits 2 gives "2.54m". The decimal separator follows
		/// the current culture.
		/// </summary>
		private String GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
		{
			double distance = GetDistance(Pt1, Pt2);
			double distanceInInches = Math.Round(distance, 0);
			double feet = Math.Truncate(distanceInInches / 12);
			double inches = Math.Round(distanceInInches - (feet * 12), 0);

			double distanceInMeters = Math.Round(((feet * 12) + inches) * 0.0254, digits);
			return distanceInMeters.ToString() + "m";

		}

		/// <summary>
		/// Like GetMetricMeasurementFromPoints, but XYDistance is taken as inches already, so no
		/// sketch scale is applied.
		/// </summary>
		private String GetMetricMeasurementFromDistance(double XYDistance, int digits)
		{
			double distance = XYDistance;
			double distanceInInches = Math.Round(distance, 0);
			double feet = Math.Truncate(distanceInInches / 12);
			double inches = Math.Round(distanceInInches - (feet * 12), 0);

			double distanceInMeters = Math.Round(((feet * 12) + inches) * 0.0254, digits);
			return distanceInMeters.ToString() + "m";

		}

		/// <summary>
		/// The 2D cross product of two vectors, which is the per-edge term of the shoelace area
		/// sum.
		/// </summary>
		private static double GetDeterminant(double x1, double y1, double x2, double y2)
		{
			return x1 * y2 - x2 * y1;
		}

		/// <summary>
		/// Shoelace area over consecutive vertex pairs. Example: square
		/// (0,0),(10,0),(10,10),(0,10),(0,0) gives terms 0, 100, 100 and 0, so 200 / 2 = 100. The
		/// sign follows the winding order. The int cast and integer division drop fractions, so a
		/// sum of 201.7 gives 100. When showFill is set, overlays are added to DesignPanel as a
		/// side effect.
		/// </summary>
		private static double GetArea(IList<Vertex> vertices, PanelControl2D DesignPanel, bool singleSelection, bool showFill)
		{
			double area = 0;
			double CONVERSION = 1;

			// Both loops treat the last vertex as the closing repeat of the first, and the
			// determinant loop adds no wrap-around term. Lists shorter than four entries report an
			// area of 0 and add no overlay.
			if (vertices.Count < 4)
			{
				return 0;
			}

			double determinant = 0;
			double xMin = 9999999;
			double xMax = 0;
			double yMin = 9999999;
			double yMax = 0;
			foreach (Vertex vtx in vertices)
			{
				if (vtx == vertices.Last())
					continue;

				if (vtx.X < xMin)
					xMin = vtx.X;
				if (vtx.X > xMax)
					xMax = vtx.X;
				if (vtx.Y < yMin)
					yMin = vtx.Y;
				if (vtx.Y > yMax)
					yMax = vtx.Y;
			}


			for (int i = 1; i < vertices.Count; i++)
			{
				double Det = GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y);
				determinant += Det;
			}
			area = (int)determinant / 2;
			area *= CONVERSION;

			#region Set Unique Color To Arrow
			// The overlay is a 0.4-opacity polygon with no stroke, LawnGreen for a single
			// selection and DeepSkyBlue otherwise, plus one marker per vertex. Every overlay shape
			// is tagged "TEMP".
			if (showFill)
			{
				Polygon polygonToMark = new Polygon() { Tag = "TEMP" };
				polygonToMark.Stroke = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
				polygonToMark.Fill = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
				polygonToMark.StrokeThickness = 0;

				polygonToMark.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				polygonToMark.VerticalAlignment = System.Windows.VerticalAlignment.Center;
				PointCollection pc = new PointCollection();

				foreach (Vertex vtx in vertices)
				{
					if (vtx == vertices.Last())
						continue;

					pc.Add(new Point(vtx.X, vtx.Y));//Keep the lines straight so that sqft will remain correct

					// Three identical points give a zero-size polygon that only its 3-pixel stroke
					// draws, so each vertex appears as a dot. Its tooltip shows the truncated
					// coordinates.
					Polygon Vertex = new Polygon() { Tag = "TEMP" };
					Vertex.Stroke = Brushes.DeepSkyBlue;
					Vertex.StrokeThickness = 3;
					Vertex.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					Vertex.VerticalAlignment = System.Windows.VerticalAlignment.Center;
					Vertex.Points = new PointCollection();
					Vertex.Points.Add(new Point(vtx.X, vtx.Y));
					Vertex.Points.Add(new Point(vtx.X, vtx.Y));
					Vertex.Points.Add(new Point(vtx.X, vtx.Y));
					Vertex.ToolTip = $"{Math.Truncate(vtx.X)}, {Math.Truncate(vtx.Y)}";
					DesignPanel.Children.Add(Vertex);
				}
				polygonToMark.Points = pc;
				polygonToMark.Opacity = .4;
				DesignPanel.Children.Add(polygonToMark);
			}
			#endregion
			return area;
		}
		/// <summary>
		/// Plain Euclidean length in canvas units, with no sketch scale applied.
		/// </summary>
		private static double GetDist(Point point1, Point point2)
		{
			var x = point2.X - point1.X;
			var y = point2.Y - point1.Y;

			return Math.Sqrt(x * x + y * y);
		}
		/// <summary>
		/// Heron's formula. Example: sides 3, 4 and 5 give s = 6 and Sqrt(6*3*2*1) = 6. Lengths
		/// that break the triangle inequality make the product negative, and Math.Sqrt returns NaN.
		/// </summary>
		private static double GetTriangleArea(double a, double b, double c)
		{
			double s = (a + b + c) / 2;

			return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
		}

		/// <summary>
		/// Moves the FOT table by changing its Margin. The step comes from TranslateIncrement, and
		/// text that does not parse makes TryParse leave 0, so nothing moves. The button Tag names
		/// the direction, and Up lowers Top. When Lock_FOT_FDT is checked, or its state is null,
		/// the footing detail table moves by the same step.
		/// </summary>
		private void Move_FOT_Table_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton)
			{
				RepeatButton btn = sender as RepeatButton;
				Canvas fot_table = Get_FOT_TableCanvas(this.DesignPanel);
				double FOT_left = fot_table.Margin.Left;
				double FOT_top = fot_table.Margin.Top;
				double FOT_right = fot_table.Margin.Right;
				double FOT_bottom = fot_table.Margin.Bottom;
				double FOT_moveIncrement = 0;
				double.TryParse(TranslateIncrement.Text.Trim(), out FOT_moveIncrement);
				if (Lock_FOT_FDT.IsChecked == false)
				{
					switch (btn.Tag.ToString())
					{
						case "Up":
							fot_table.Margin = new Thickness(FOT_left, FOT_top - FOT_moveIncrement, FOT_right, FOT_bottom);
							break;
						case "Down":
							fot_table.Margin = new Thickness(FOT_left, FOT_top + FOT_moveIncrement, FOT_right, FOT_bottom);
							break;
						case "Left":
							fot_table.Margin = new Thickness(FOT_left - FOT_moveIncrement, FOT_top, FOT_right, FOT_bottom);
							break;
						case "Right":
							fot_table.Margin = new Thickness(FOT_left + FOT_moveIncrement, FOT_top, FOT_right, FOT_bottom);
							break;
						default:
							break;
					}
				}
				else
				{
					Canvas fdt_table = this.GetFootingDetailTableCanvas(this.DesignPanel);
					double FDT_left = fdt_table.Margin.Left;
					double FDT_top = fdt_table.Margin.Top;
					double FDT_right = fdt_table.Margin.Right;
					double FDT_bottom = fdt_table.Margin.Bottom;
					double moveIncrement = FOT_moveIncrement;
					switch (btn.Tag.ToString())
					{
						case "Up":
							fot_table.Margin = new Thickness(FOT_left, FOT_top - FOT_moveIncrement, FOT_right, FOT_bottom);
							fdt_table.Margin = new Thickness(FDT_left, FDT_top - moveIncrement, FDT_right, FDT_bottom);
							break;
						case "Down":
							fot_table.Margin = new Thickness(FOT_left, FOT_top + FOT_moveIncrement, FOT_right, FOT_bottom);
							fdt_table.Margin = new Thickness(FDT_left, FDT_top + moveIncrement, FDT_right, FDT_bottom);
							break;
						case "Left":
							fot_table.Margin = new Thickness(FOT_left - FOT_moveIncrement, FOT_top, FOT_right, FOT_bottom);
							fdt_table.Margin = new Thickness(FDT_left - moveIncrement, FDT_top, FDT_right, FDT_bottom);
							break;
						case "Right":
							fot_table.Margin = new Thickness(FOT_left + FOT_moveIncrement, FOT_top, FOT_right, FOT_bottom);
							fdt_table.Margin = new Thickness(FDT_left + moveIncrement, FDT_top, FDT_right, FDT_bottom);
							break;
						default:
							break;
					}
					// The new top-left margins are stored in fields so the table positions are
					// kept after the move.
					_FootingDetailTableMargin = new Point(fdt_table.Margin.Left, fdt_table.Margin.Top);
				}

				_FootingOrdinateTableMargin = new Point(fot_table.Margin.Left, fot_table.Margin.Top);
			}
		}

		/// <summary>
		/// Keeps the font size between 3 and 11. Each step tears down the FOT table, the detail
		/// table, the unique footing types and the labels canvas, then calls CreateFOT_Table. The
		/// same teardown order comes before every CreateFOT_Table call in this file.
		/// </summary>
		private void btn_FOT_TableFontSize_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
			{
				RepeatButton btn = sender as RepeatButton;
				string tag = btn.Tag.ToString();
				if (tag == "Increase" && _FootingOrdinateTableFontSize < 11)
				{
					_FootingOrdinateTableFontSize++;
					RemoveFOT_Table(this.DesignPanel);
					RemoveFootingDetailTable(this.DesignPanel);
					uniqueFootingTypes.Clear();
					RemoveFootingLabelsCanvas();
					CreateFOT_Table(DesignPanel, _FootingOrdinateTableFontSize, FOT_Columns.Text, FOT_Rows.Text);
				}
				else if (tag == "Decrease" && _FootingOrdinateTableFontSize > 3)
				{
					_FootingOrdinateTableFontSize--;
					RemoveFOT_Table(this.DesignPanel);
					RemoveFootingDetailTable(this.DesignPanel);
					uniqueFootingTypes.Clear();
					RemoveFootingLabelsCanvas();
					CreateFOT_Table(DesignPanel, _FootingOrdinateTableFontSize, FOT_Columns.Text, FOT_Rows.Text);
				}
			}
		}

		/// <summary>
		/// Moves only the detail table, using the same increment and direction rules as the FOT
		/// move, and records its new top-left.
		/// </summary>
		private void MoveFootingDetailTable_Click(object sender, RoutedEventArgs e)
		{
			if (sender is RepeatButton)
			{
				RepeatButton btn = sender as RepeatButton;
				Canvas fdt_table = this.GetFootingDetailTableCanvas(this.DesignPanel);
				double left = fdt_table.Margin.Left;
				double top = fdt_table.Margin.Top;
				double right = fdt_table.Margin.Right;
				double bottom = fdt_table.Margin.Bottom;
				double moveIncrement = 0;
				double.TryParse(TranslateIncrement.Text.Trim(), out moveIncrement);
				switch (btn.Tag.ToString())
				{
					case "Up":
						fdt_table.Margin = new Thickness(left, top - moveIncrement, right, bottom);
						break;
					case "Down":
						fdt_table.Margin = new Thickness(left, top + moveIncrement, right, bottom);
						break;
					case "Left":
						fdt_table.Margin = new Thickness(left - moveIncrement, top, right, bottom);
						break;
					case "Right":
						fdt_table.Margin = new Thickness(left + moveIncrement, top, right, bottom);
						break;
					default:
						break;
				}

				_FootingDetailTableMargin = new Point(fdt_table.Margin.Left, fdt_table.Margin.Top);
			}
		}

		private void FOT_ColumnsDown_Click(object sender, RoutedEventArgs e)
		{
			double fotColumns = Convert.ToDouble(FOT_Columns.Text);

			if (fotColumns - 1 >= 1)
			{
				fotColumns--;
				FOT_Columns.Text = fotColumns.ToString();
				int totalCount = _FootingPointsList.Count();
				double rows = Math.Ceiling((totalCount / fotColumns));
				FOT_Rows.Text = rows.ToString();
				RemoveFOT_Table(this.DesignPanel);
				RemoveFootingDetailTable(this.DesignPanel);
				uniqueFootingTypes.Clear();
				RemoveFootingLabelsCanvas();
				CreateFOT_Table(DesignPanel, _FootingOrdinateTableFontSize, FOT_Columns.Text, FOT_Rows.Text);
			}
		}

		/// <summary>
		/// Capped at MaxFOT_Columns, with rows recomputed the same way before the table is rebuilt.
		/// </summary>
		private void FOT_ColumnsUp_Click(object sender, RoutedEventArgs e)
		{
			double fotColumns = Convert.ToDouble(FOT_Columns.Text);

			if (fotColumns + 1 <= MaxFOT_Columns)
			{
				fotColumns++;
				FOT_Columns.Text = fotColumns.ToString();
				int totalCount = _FootingPointsList.Count();
				double rows = Math.Ceiling(totalCount / fotColumns);
				FOT_Rows.Text = rows.ToString();
				RemoveFOT_Table(this.DesignPanel);
				RemoveFootingDetailTable(this.DesignPanel);
				uniqueFootingTypes.Clear();
				RemoveFootingLabelsCanvas();
				CreateFOT_Table(DesignPanel, _FootingOrdinateTableFontSize, FOT_Columns.Text, FOT_Rows.Text);
			}
		}

		/// <summary>
		/// Keeps at least one row. Only the text changes; the table is not rebuilt here.
		/// </summary>
		private void FOT_RowsDown_Click(object sender, RoutedEventArgs e)
		{
			double fotRows = Convert.ToDouble(FOT_Rows.Text);
			if (fotRows - 1 >= 1)
				fotRows--;
			FOT_Rows.Text = fotRows.ToString();
		}

		/// <summary>
		/// Rows can grow up to the number of footing points.
		/// </summary>
		private void FOT_RowsUp_Click(object sender, RoutedEventArgs e)
		{
			double fotRows = Convert.ToDouble(FOT_Rows.Text);
			if (fotRows + 1 <= _FootingPointsList.Count)
				fotRows++;
			FOT_Rows.Text = fotRows.ToString();
		}

		/// <summary>
		/// If the geo toggle is checked, it is unchecked and its markings removed first. The toggle
		/// state then decides whether markings are shown or removed. AutoLabelFootings runs after
		/// every change.
		/// </summary>
		private void ToggleMarkingsBtn_Click(object sender, RoutedEventArgs e)
		{
			if (ToggleMarkingsGeoBtn != null && ToggleMarkingsGeoBtn.IsChecked == true)
			{
				ToggleMarkingsGeoBtn.IsChecked = false;
				RemoveAllMarkings();
				AutoLabelFootings();
			}

			if (ToggleMarkingsBtn.IsChecked == true)
			{
				ShowAllMarkings();
				AutoLabelFootings();
			}
			else
			{
				RemoveAllMarkings();
				AutoLabelFootings();
			}
		}

		private void ToggleMarkingsGeoBtn_Click(object sender, RoutedEventArgs e)
		{
		}


		/// <summary>
		/// Locking fades FT_Stack to 0.3 and makes it ignore hit tests while both tables move
		/// together. A null IsChecked value leaves the panel unchanged.
		/// </summary>
		private void Lock_FOT_FDT_Click(object sender, RoutedEventArgs e)
		{
			if (Lock_FOT_FDT.IsChecked == true)
			{
				FT_Stack.Opacity = 0.3;
				FT_Stack.IsHitTestVisible = false;
			}
			else
			if (Lock_FOT_FDT.IsChecked == false)
			{

				FT_Stack.Opacity = 1;
				FT_Stack.IsHitTestVisible = true;
			}
		}

		/// <summary>
		/// Any mouse-down on the design panel clears markings, relabels footings, unchecks the
		/// markings toggle and hides the composite zone.
		/// </summary>
		private void DesignPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			RemoveAllMarkings();
			AutoLabelFootings();
			ToggleMarkingsBtn.IsChecked = false;
			ShowCompositeZone(false);
		}

		private void BtnResetRotation_Click(object sender, RoutedEventArgs e)
		{
			DesignPanel.ResetSelectedItemRotations();
		}
		public event PropertyChangedEventHandler PropertyChanged; // Declare the PropertyChanged event

		/// <summary>
		/// Raises PropertyChanged with the given property name for bound views, and does nothing
		/// when no handler is attached.
		/// </summary>
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private void UpdateBtn_Click(object sender, RoutedEventArgs e)
		{

		}

		//Context Menu Related

		private void SendToFront_Click(object sender, RoutedEventArgs e)
		{
			// The context menu's Tag holds the clicked shape. A child of DrawingCanvas is matched
			// by Tag reference equality, and it is moved only if the first selected item has the
			// same shape type.
			if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Polygon)
			{
				if (_SelectedItems.Count > 0 && _SelectedItems.First() is Polygon)
				{
					Polygon poly = ((sender as MenuItem).Parent as ContextMenu).Tag as Polygon;
					Polygon selectedPoly = null;
					foreach (var child in DrawingCanvas.Children)
					{
						if (child is Polygon && (child as Polygon).Tag == poly.Tag)
						{
							selectedPoly = (child as Polygon);
							break;
						}
					}

					if (selectedPoly != null)
					{
						//remove and add with back so that it is always on top
						DrawingCanvas.Children.Remove(selectedPoly);
						// Inserting at Count is the same as appending. The last child draws above
						// siblings with the same ZIndex.
						DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, selectedPoly);
					}
				}
			}
			else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Line)
			{
				// Same bring-to-front steps for a Line.
				if (_SelectedItems.Count > 0 && _SelectedItems.First() is Line)
				{
					Line line = ((sender as MenuItem).Parent as ContextMenu).Tag as Line;
					Line selectedLine = null;
					foreach (var child in DrawingCanvas.Children)
					{
						if (child is Line && (child as Line).Tag == line.Tag)
						{
							selectedLine = (child as Line);
							break;
						}
					}

					if (selectedLine != null)
					{
						//remove and add with back so that it is always on top
						DrawingCanvas.Children.Remove(selectedLine);
						DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, selectedLine);
					}
				}
			}
			else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is Ellipse)
			{
				// Same bring-to-front steps for an Ellipse.
				if (_SelectedItems.Count > 0 && _SelectedItems.First() is Ellipse)
				{
					Ellipse ellipse = ((sender as MenuItem).Parent as ContextMenu).Tag as Ellipse;
					Ellipse selectedEllipse = null;
					foreach (var child in DrawingCanvas.Children)
					{
						if (child is Ellipse && (child as Ellipse).Tag == ellipse.Tag)
						{
							selectedEllipse = (child as Ellipse);
							break;
						}
					}

					if (selectedEllipse != null)
					{
						//remove and add with back so that it is always on top
						DrawingCanvas.Children.Remove(selectedEllipse);
						DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, selectedEllipse);
					}
				}
			}
			else if (sender is MenuItem && (sender as MenuItem).Parent is ContextMenu && ((sender as MenuItem).Parent as ContextMenu).Tag is System.Windows.Shapes.Path)
			{
				// Same bring-to-front steps for a Path.
				if (_SelectedItems.Count > 0 && _SelectedItems.First() is System.Windows.Shapes.Path)
				{
					System.Windows.Shapes.Path path = ((sender as MenuItem).Parent as ContextMenu).Tag as System.Windows.Shapes.Path;
					System.Windows.Shapes.Path selectedPath = null;
					foreach (var child in DrawingCanvas.Children)
					{
						if (child is System.Windows.Shapes.Path && (child as System.Windows.Shapes.Path).Tag == path.Tag)
						{
							selectedPath = (child as System.Windows.Shapes.Path);
							break;
						}
					}

					if (selectedPath != null)
					{
						//remove and add with back so that it is always on top
						DrawingCanvas.Children.Remove(selectedPath);
						DrawingCanvas.Children.Insert(DrawingCanvas.Children.Count, selectedPath);
					}
				}
			}
		}
	}
}
