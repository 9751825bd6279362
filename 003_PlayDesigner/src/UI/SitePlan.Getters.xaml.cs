/*
 * Turns the shapes on the drawing canvas and the site plan's use-zone outlines into grey or black
 * wirelines in the 3D viewport. Each 2D shape is laid flat on the ground plane: 2D X becomes 3D X,
 * 2D Y becomes 3D Z, and 3D Y is 0. The same partial class also measures the bounding box of
 * everything on the SitePlan2D canvas and turns inch distances into feet-and-inches or metre
 * strings. It finds table canvases by their Tag and components by their ID, copies Designer-tab
 * components into locked top-view copies, and builds the rotate-then-translate matrix that places
 * a component in 3D. The 3D methods read DrawingCanvas, SitePlan2D and SitePlanViewport3D, and set
 * the ShowingDC3D and ShowingUseZone flags.
 */
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Controls;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using System.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;



namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        ////...........................3D STUFF.........................3D STUFF...........................................


        private void ShowDrawingCanvasin3D()
        {
            // With an empty drawing canvas nothing is drawn and ShowingDC3D keeps its old value.
            // Every wireline made here is tagged "DRAWINGCANVAS".
            if (DrawingCanvas.Children.Count > 0)
            {
                foreach (var obj in DrawingCanvas.Children)
                {
                    //******* Polygons ********

                    if (obj is Polygon)
                    {
                        Polygon polygon = obj as Polygon;
                        // The origin marks "no previous vertex yet". The first vertex is stored
                        // and skipped, and each later vertex draws a segment from the one before
                        // it. For example, vertices (10,20), (30,20), (30,50) give segments
                        // (10,0,20)-(30,0,20) and (30,0,20)-(30,0,50).
                        Point3D start = new Point3D(0, 0, 0);


                        foreach (Point position in polygon.Points)
                        {
                            if (start == new Point3D(0, 0, 0))
                            {
                                start = new Point3D(position.X, 0, position.Y);
                                continue;
                            }

                            double startX = start.X;
                            double startY = 0.0;
                            double startZ = start.Z;


                            double endX = position.X;
                            double endY = 0.0;
                            double endZ = position.Y;

                            //z here is y on the 2d drawing
                            start = new Point3D(endX, endY, endZ);
                            // Draw black
                            bool samepoint = startX == endX && startY == endY && startZ == endZ;
                            // A repeated vertex would give a zero-length segment, so it draws
                            // nothing.
                            if (!samepoint)
                            {
                                Point3D startpoint = new Point3D()
                                {
                                    X = startX,
                                    Y = startY,
                                    Z = startZ
                                };

                                Point3D endpoint = new Point3D()
                                {
                                    X = endX,
                                    Y = endY,
                                    Z = endZ
                                };



                                SitePlanViewport3D.CreateWireline(startpoint, endpoint, Colors.Black, 1.5, "DRAWINGCANVAS");
                            }
                        }

                        //see if we have Texture in our Tag.  If so, create and add 3DGroundTexture
                        if (polygon.Tag is string && polygon.Tag.ToString().Contains("GROUNDTEXTURE|"))
                        {
                            // The Tag holds "GROUNDTEXTURE|name". The text after the first '|' is
                            // trimmed and resolved through ColorManager to a photo filename. An
                            // empty result means the polygon gets its outline but no ground
                            // texture.
                            string shading = polygon.Tag.ToString();
                            string texturePhotoFilename = string.Empty;

                            texturePhotoFilename = ColorManager.Instance.GetGroundTexture(shading.Split('|')[1].Trim());

                            if (texturePhotoFilename != string.Empty)
                            {
                                ModelVisual3D GridGrid = Create3DPoly(polygon,  texturePhotoFilename, 0.25);
                                SitePlanViewport3D.CreateModelVisual3D(GridGrid);
                            }

                        }


                    }
                    else if (obj is Ellipse)
                    {
                        Ellipse ellipse = obj as Ellipse;

                        // An Ellipse has no point list, so its rendered geometry is wrapped in a
                        // Path. That lets the same path-to-lines conversion used for Path shapes
                        // handle it, with the ellipse's Margin as the offset.
                        Path path = new Path();
                        path.Data = ellipse.RenderedGeometry;
                        path.Fill = ellipse.Fill;
                        path.Stroke = ellipse.Stroke;

                        List<WireLines> wls = SitePlanViewport3D.CreateLinesFromPath(ellipse.Margin, path, Colors.Black, 1);
                        SitePlanViewport3D.CreateWirelines(wls, "DRAWINGCANVAS");
                    }
                    else if (obj is Line)
                    {
                        Line line = obj as Line;

                        double startX = line.X1;
                        double startY = 0.0;
                        double startZ = line.Y1;

                        double endX = line.X2;
                        double endY = 0.0;
                        double endZ = line.Y2;

                        bool samepoint = startX == endX && startY == endY && startZ == endZ;
                        if (!samepoint)
                        {
                            // Line coordinates are shifted by Margin.Left and Margin.Top only.
                            // Canvas.Left and Canvas.Top attached values are not added here.
                            Point3D startpoint = new Point3D()
                            {
                                X = startX + line.Margin.Left,
                                Y = startY,
                                Z = startZ + line.Margin.Top
                            };

                            Point3D endpoint = new Point3D()
                            {
                                X = endX + line.Margin.Left,
                                Y = endY,
                                Z = endZ + line.Margin.Top
                            };

                            SitePlanViewport3D.CreateWireline(startpoint, endpoint, Colors.Black, 1.5, "DRAWINGCANVAS");
                        }

                    }
                    else if (obj is Path)
                    {
                        // A Path is offset by its own Margin, the same way as the ellipse above.
                        Path path = obj as Path;
                        List<WireLines> wls = SitePlanViewport3D.CreateLinesFromPath(path.Margin, path, Colors.Black, 1);
                        SitePlanViewport3D.CreateWirelines(wls, "DRAWINGCANVAS");
                    }


                }

                // This is set only when the canvas had at least one child, whether or not any
                // wireline was actually drawn.
                ShowingDC3D = true;
            }
        }


        /// <summary>
        /// Old USEZONE marks are cleared first, so calling this again redraws rather than stacks
        /// outlines. ShowingUseZone reads false while rebuilding and true at the end, even if
        /// nothing was drawn. Paths tagged "USEZONE" (any letter case) on SitePlan2D take priority.
        /// Only when none exist does the method fall back to outlines derived from the components
        /// shown in 3D.
        /// </summary>
        private void ShowAllUZ3D()
        {
            SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
            ShowingUseZone = false;
            // Holds the parent components already outlined. A parent whose several subcomponents
            // each have a 3D model still gets only one outline.
            List<Component2D> UZs = new List<Component2D>();

            IEnumerable<Path> IieUZs =
                from temp in SitePlan2D.Children.Cast<UIElement>()
                where temp is Path
                    && (temp as Path).Tag != null
                    && (temp as Path).Tag.ToString().ToUpper() == "USEZONE"
                select temp as Path;

            List<Path> UZsToRecord = IieUZs.ToList();
            if (UZsToRecord.Count > 0)
            {
                foreach (Path pth in UZsToRecord)
                {
                    // Use-zone paths lie directly on SitePlan2D, so no margin offset is applied.
                    List<WireLines> wls = SitePlanViewport3D.CreateLinesFromPath(new Thickness(0, 0, 0, 0), pth, Colors.Gray, 1);
                    SitePlanViewport3D.CreateWirelines(wls, "USEZONE");
                }
            }
            else
            {

          
                //for each of the Footings, draw a UZ around the entire footings

                for (int i = 0; i < SitePlanViewport3D.Children.Count; i++)
                {
                    // The viewport's children are copied to a list on every pass. Only Component3D
                    // entries are used, and each is matched to its 2D counterpart by ID.
                    List<Visual3D> children = SitePlanViewport3D.Children.ToList();
                    if (children[i] is Component3D)
                    {
                        Visual3D v = children[i];
                        if (v is Component3D)
                        {
                            Component3D c3d = v as Component3D;
                            if (c3d != null)
                            {
                                Component2D c2d = GetSubComponent2DFromID(c3d.ID);

                                // Only a subcomponent that sits in a Canvas which is itself the
                                // content of a parent Component2D qualifies. That canvas is where
                                // the parent's outline path is looked for.
                                if (c2d != null && c2d.Parent is Canvas && (c2d.Parent as Canvas).Parent is Component2D)
                                {
                                    Canvas textCvs = (c2d.Parent as Canvas);
                                    Component2D parentC2D = (textCvs.Parent as Component2D);

                                    if (!UZs.Contains(parentC2D))
                                    {
                                        UZs.Add(parentC2D);

                                        List<System.Windows.Shapes.Line> lines = new List<System.Windows.Shapes.Line>();


                                        List<WireLines> wls = new List<WireLines>();
                                        // Only the first Path in the parent's canvas becomes the
                                        // outline, converted relative to the parent component. If
                                        // the canvas has no Path, wls stays empty and nothing is
                                        // drawn for that parent.
                                        foreach (var item in textCvs.Children)
                                        {
                                            if (item is Path)
                                            {
                                                Path p = item as Path;

                                                wls = SitePlanViewport3D.CreateLinesFromPath(parentC2D, p, Colors.Gray, 1);
                                                break;

                                            }
                                        }

                                        if (wls.Count > 0) SitePlanViewport3D.CreateWirelines(wls, "USEZONE");

                                    }
                                }
                            }
                        }
                    }
                }
            }
            ShowingUseZone = true;
        }



        #region ...........................GET/


        /// <summary>
        /// Returns the union of the bounds of all SitePlan2D children, with extremes rounded to
        /// whole units, optionally seeded with the composite use zone. For example, with
        /// includeUseZone false and one Path whose geometry bounds are (100,200,50,40), the result
        /// is Rect(100,200,50,40). The fixed rectangle at the end is returned instead when there
        /// are no children, when neither minimum moved off its 10000 start, or when anything
        /// throws.
        /// </summary>
        public System.Windows.Rect GetImageBounds(bool includeUseZone)
        {
            //get the bounds for the legend and table
            double mx = 0;

            try
            {
                Rect UZRect = new Rect();
                // A default Rect has all corners at 0. The 0 checks below therefore treat a
                // missing use zone, or one whose left or top is exactly 0, as unset and start the
                // minimum at 10000. The maximum starts at 0 in that case.
                if (includeUseZone) UZRect = ComputeCompositeUseZone(true);




                double minX = UZRect.TopLeft.X;
                if (minX == 0) minX = 10000;
                double minY = UZRect.TopLeft.Y;
                if (minY == 0) minY = 10000;
                double maxX = UZRect.BottomRight.X;
                double maxY = UZRect.BottomRight.Y;


                // Each child yields its own top-left and bottom-right corners according to its
                // type, and these are folded into the running extremes.
                foreach (UIElement item in SitePlan2D.Children)
                {
                    Size size = new Size();
                    try
                    {
                        size = (item as UIElement).RenderSize;
                    }
                    catch { }

                    Point canvasTopLeft = new Point();
                    Point canvasBotRight = new Point();



                    // A nested Canvas is measured from its children's coordinates as they stand,
                    // without adding the Canvas's own Left or Top.
                    if (item is Canvas)
                    {
                        Rect RectB = new Rect();


                        double UZminX = UZRect.TopLeft.X;
                        if (UZminX == 0) UZminX = 10000;
                        double UZminY = UZRect.TopLeft.Y;
                        if (UZminY == 0) UZminY = 10000;
                        double UZmaxX = RectB.BottomRight.X;
                        double UZmaxY = RectB.BottomRight.Y;


                        foreach (UIElement i in (item as Canvas).Children)
                        {
                            Size s = i.RenderSize;
                            Point topLeft = new Point();
                            Point botRight = new Point();

                            // Paths use their geometry bounds and TextBoxes are skipped. Any other
                            // element uses its Width, Height and Canvas.Left/Top. An unset Width
                            // or Left is NaN, and every comparison with NaN is false, so such an
                            // element leaves the extremes unchanged.
                            if (i is Path)
                            {
                                Path p = i as Path;
                                Rect r = p.Data.Bounds;
                                topLeft = new Point(r.Left, r.Top);
                                botRight = new Point(r.Left + r.Width, r.Top + r.Height);
                            }
                            else if (i is System.Windows.Controls.TextBox)
                            {
                                string n = string.Empty;
                                continue;
                            }
                            else
                            {
                                s = new System.Windows.Size(
                                    Convert.ToDouble(i.GetValue(WidthProperty)),
                                    Convert.ToDouble(i.GetValue(HeightProperty)));

                                double Left = Convert.ToDouble(i.GetValue(Canvas.LeftProperty));
                                double Top = Convert.ToDouble(i.GetValue(Canvas.TopProperty));

                                topLeft = new Point(Left, Top);
                                botRight = new Point(Left + s.Width, Top + s.Height);


                            }

                            if (UZminX > topLeft.X) UZminX = topLeft.X;
                            if (UZminY > topLeft.Y) UZminY = topLeft.Y;
                            if (UZmaxX < botRight.X) UZmaxX = botRight.X;
                            if (UZmaxY < botRight.Y) UZmaxY = botRight.Y;
                            double z = GetDistance(UZminX, UZminY, UZmaxX, UZmaxY, _SketchScale);

                            if (mx < z) mx = z;

                        }

                        canvasTopLeft = new Point(UZminX, UZminY);
                        canvasBotRight = new Point(UZmaxX, UZmaxY);

                    }
                    else if (item is Path || item is Ellipse)
                    {
                        Rect pathRect;

                        // An Ellipse is boxed from its Canvas.Left/Top and its Width/Height. A
                        // Path uses Data.Bounds, which leaves out stroke thickness and any
                        // Canvas.Left/Top set on the Path.
                        if (item is Ellipse)
                        {
                            Ellipse e = item as Ellipse;


                            double ElTop = Convert.ToDouble(e.GetValue(Canvas.TopProperty));
                            double ElLeft = Convert.ToDouble(e.GetValue(Canvas.LeftProperty));
                            double ElHeight = e.Height;
                            double ElWidth = e.Width;
                            pathRect = new Rect(ElLeft, ElTop, ElWidth, ElHeight);
                        }
                        else pathRect = (item as Path).Data.Bounds;



                        canvasTopLeft = new Point(pathRect.Left, pathRect.Top);
                        canvasBotRight = new Point(pathRect.Left + pathRect.Width, pathRect.Top + pathRect.Height);
                    }
                    else if (item is System.Windows.Controls.TextBox)
                    {

                        TextBox i = item as TextBox;
                        // Only a legend marked Hidden is skipped. A collapsed legend, or any other
                        // TextBox, still widens the bounds by its Width and Height.
                        if (i.Tag != null && i.Tag.ToString() == "LEGEND" && i.Visibility == Visibility.Hidden) continue;

                        canvasTopLeft = new Point(Convert.ToDouble(i.GetValue(Canvas.LeftProperty)),
                                            Convert.ToDouble(i.GetValue(Canvas.TopProperty)));

                        canvasBotRight = new Point(canvasTopLeft.X + i.Width, canvasTopLeft.Y + i.Height);
                    }
                    else
                    {
                        // Components and other elements are boxed from their explicit Width/Height
                        // and Canvas.Left/Top. NaN values here again leave the extremes untouched.
                        size = new System.Windows.Size(
                            Convert.ToDouble(item.GetValue(WidthProperty)), Convert.ToDouble(item.GetValue(HeightProperty)));

                        double Left = Convert.ToDouble(item.GetValue(Canvas.LeftProperty));
                        double Top = Convert.ToDouble(item.GetValue(Canvas.TopProperty));

                        canvasTopLeft = new Point(Left, Top);
                        canvasBotRight = new Point(Left + size.Width, Top + size.Height);
                    }


                    double nLeft = GetDistance(canvasTopLeft.X, canvasTopLeft.Y, canvasBotRight.X, canvasTopLeft.Y, _SketchScale);
                    double nTop = GetDistance(canvasTopLeft.X, canvasTopLeft.Y, canvasTopLeft.X, canvasBotRight.Y, _SketchScale);

                    // Math.Round with no mode rounds halves to even, so 12.5 becomes 12 and 13.5
                    // becomes 14.
                    if (minX > canvasTopLeft.X) minX = Math.Round(canvasTopLeft.X, 0);
                    if (minY > canvasTopLeft.Y) minY = Math.Round(canvasTopLeft.Y, 0);
                    if (maxX < canvasBotRight.X) maxX = Math.Round(canvasBotRight.X, 0);
                    if (maxY < canvasBotRight.Y) maxY = Math.Round(canvasBotRight.Y, 0);


                }
                // For example, minimum (100,200) and maximum (150,240) give Rect(100,200,50,40).
                if (SitePlan2D.Children.Count > 0 && minX != 10000 && minY != 10000)
                    return new Rect(minX, minY, maxX - minX, maxY - minY);


            }
            catch
            {

            }
            return new Rect(4510, 4673, 973, 649);
        }






        #endregion

        #region .........................GET TABLE....................GET TABLE.........................

        /// <summary>
        /// Adds the canvas top-left to a position given relative to it, which yields an absolute
        /// point. For example, (5,5) in a canvas at (100,200) gives (105,205).
        /// </summary>
        private static Point GetRelativePosition(Point canvasTopLeft, Point componentPosition)
        {
            Point relativePosition = new Point(componentPosition.X, componentPosition.Y);
            //relative to the group top right
            Point absolutePosition = new Point(relativePosition.X + canvasTopLeft.X, relativePosition.Y + canvasTopLeft.Y);
            return absolutePosition;
        }

        /// <summary>
        /// Rotates relativePosition about componentPosition by the negated angle. For example,
        /// point (10,0) about (0,0) at 90 degrees uses −π/2, with cos 0 and sin −1, and gives
        /// (0,−10).
        /// </summary>
        private static Point GetRelativePosition(Point relativePosition, Point componentPosition, double rotationAngleDegrees)
        {
            // Calculate the rotated position for the Line
            Vector adjustedPosition = new Vector(
                relativePosition.X - componentPosition.X,
                relativePosition.Y - componentPosition.Y);

            // Convert angle to radians for trigonometric calculations
            double rotationAngleRadians = -rotationAngleDegrees * (Math.PI / 180);

            // Calculate the rotated position
            Vector rotatedPosition = new Vector(
                adjustedPosition.X * Math.Cos(rotationAngleRadians) - adjustedPosition.Y * Math.Sin(rotationAngleRadians),
                adjustedPosition.X * Math.Sin(rotationAngleRadians) + adjustedPosition.Y * Math.Cos(rotationAngleRadians));

            // Add the original component position to get the final rotated position
            Point finalRotatedPosition = new Point(
                componentPosition.X + rotatedPosition.X,
                componentPosition.Y + rotatedPosition.Y);
            return finalRotatedPosition;
        }

        /// <summary>
        /// A failed int.TryParse yields 0, so text that is not a number becomes 0. When columns is
        /// not 1, its parsed value is written back and rows keeps whatever its box parsed to. When
        /// columns is exactly 1, rows becomes the total footing-point count and is written into the
        /// rows box. For example, components with 3 and 4 points plus a user origin give 8.
        /// </summary>
        private void GetTableRowsAndColumns(out int columns, out int rows)
        {


            int.TryParse(MOT_ColumnsTb.Text, out columns);
            int.TryParse(MOT_RowsTb.Text, out rows);
            if (columns != 1)
            {
                MOT_ColumnsTb.Text = columns.ToString();
            }
            else
            {
                int Count = 0;
                // A user origin is one more hole in the table, as CreateMOT_Table counts it.
                if (_UserOriginPoint != new Point(0, 0)) Count = 1;
                foreach (KeyValuePair<Component2D, List<FootingPoint>> kvp in _FootingPointsDictionary)
                {
                    Count += kvp.Value.Count();
                }
                rows = Count;
                MOT_RowsTb.Text = Count.ToString();
            }



        }

        /// <summary>
        /// Treats the value as inches and formats it as feet and inches with a trailing space. For
        /// example, 100 gives 8 feet and 4 inches, shown as 8'-4" . Rounding is half-to-even, so
        /// 100.5 rounds to 100.
        /// </summary>
        private string GetArchMeasurementFromXYDistance(double XYDistance)
        {
            //Round to the nearest inch 
            double x = Math.Round(XYDistance, 0);
            //convert to feet
            double feet = Math.Truncate(x / (double)12);

            //get the remainder, convert to inch and round to the same measure as the feet
            double inches = Math.Round(x - (feet * 12), 0);// arch bld measure


            double Meters = Math.Round(feet * 12 * 0.02540, 1);
            return feet.ToString() + "'-" + inches.ToString() + "\" ";


        }

        /// <summary>
        /// Scales the straight-line distance and formats it to three decimals. For example, (0,0)
        /// to (30,40) at scale 2 gives 100, shown as "2.54m".
        /// </summary>
        private string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, double scalefactor)
        {


            double distance = GetDist(Pt1, Pt2, scalefactor);

            return GetMetricMeasurementFromXYDistance(distance, 3);



        }

        /// <summary>
        /// Whole feet and leftover inches both enter the meter value. For example, 100 gives
        /// 100 × 0.0254 = 2.54, which is shown as "2.54m".
        /// </summary>
        private string GetMetricMeasurementFromXYDistance(double XYDistance, int decimalplaces)
        {
            //Round to the nearest inch 
            double x = Math.Round(XYDistance, 0);
            //convert to feet
            double feet = Math.Truncate(x / (double)12);

            //get the remainder, convert to inch and round to the same measure as the feet
            double inches = Math.Round(x - (feet * 12), 0);// arch bld measure


            // feet * 12 + inches always equals the rounded input, so this is the whole-inch count
            // times 0.0254. The number is formatted with the current culture's decimal separator.
            double Meters = Math.Round(((feet * 12) + inches) * 0.02540, decimalplaces);
            return Meters.ToString() + "m";
        }

        /// <summary>
        /// Euclidean distance times scalefactor. For example, (0,0) and (3,4) at scale 2 give 10.
        /// </summary>
        private double GetDist(Point Pt1, Point Pt2, double scalefactor)
        {
            // find the distance between 2 points
            double d = Math.Sqrt(((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X)) + ((Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y))) * scalefactor;
            return d;
        }


        /// <summary>
        /// Measures text with GDI+ on a throwaway 1×1 bitmap, using a font sized in points.
        /// </summary>
        public static System.Drawing.SizeF GetStringLengthInPixels(string text, string font, double fontSize)
        {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                // Convert.ToInt32 rounds the size half-to-even, so 6.5 becomes 6 and 7.5 becomes
                // 8.
                System.Drawing.SizeF size = g.MeasureString(text,
                    new System.Drawing.Font(font,
                    (float)Convert.ToInt32(fontSize), System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point));

                // The width padding keys on the unrounded fontSize, so 4.2 draws with a size-4
                // font but gets no extra width.
                if (fontSize == 4) size.Width += 4;
                if (fontSize == 5) size.Width += 3;
                if (fontSize == 6) size.Width += 2;

                return size;
            }


        }





        /// <summary>
        /// Returns the first direct child Canvas whose Tag text is exactly "MOT_TABLE", or null if
        /// there is none. Canvases nested deeper are not searched.
        /// </summary>
        private Canvas Get_MOT_TableCanvas(PanelControl2D designPanel)
        {
            List<Canvas> table = new List<Canvas>();

            foreach (var item in designPanel.Children)
            {
                if (item is Canvas && (item as Canvas).Tag != null && (item as Canvas).Tag.ToString() == "MOT_TABLE")
                    table.Add(item as Canvas);
            }

            if (table.Count > 0) return table.First();
            else return null;
        }

        /// <summary>
        /// Same match as Get_MOT_TableCanvas, but returns every match, or an empty list.
        /// </summary>
        private List<Canvas> Get_MOT_TableCanvases(PanelControl2D designPanel)
        {
            List<Canvas> table = new List<Canvas>();

            foreach (var item in designPanel.Children)
            {
                if (item is Canvas && (item as Canvas).Tag != null && (item as Canvas).Tag.ToString() == "MOT_TABLE")
                    table.Add(item as Canvas);
            }

            return table;
        }

        /// <summary>
        /// Returns the first direct child Canvas tagged exactly "MLT_TABLE", or null.
        /// </summary>
        private Canvas Get_MLT_TableCanvas(PanelControl2D designPanel)
        {

            List<Canvas> table = new List<Canvas>();

            foreach (var item in designPanel.Children)
            {
                if (item is Canvas && (item as Canvas).Tag != null && (item as Canvas).Tag.ToString() == "MLT_TABLE")
                    table.Add(item as Canvas);
            }
            if (table.Count > 0) return table.First();
            else return null;
        }

        /// <summary>
        /// Returns all direct child Canvases tagged exactly "MLT_TABLE", possibly none.
        /// </summary>
        private List<Canvas> Get_MLT_TableCanvases(PanelControl2D designPanel)
        {

            List<Canvas> table = new List<Canvas>();

            foreach (var item in designPanel.Children)
            {
                if (item is Canvas && (item as Canvas).Tag != null && (item as Canvas).Tag.ToString() == "MLT_TABLE")
                    table.Add(item as Canvas);
            }
            return table;
        }



       


        /// <summary>
        /// The cursor position is read from the screen, not relative to this window, and is passed
        /// with the source object to PlayDesignerGraphics.
        /// </summary>
        public DisplayHWClass GetDisplayData(DesignTab dt)
        {

            Point MousePos = GetMousePosition();
            DisplayHWClass displayHWClass = PlayDesignerGraphics.GetDisplayData(dt, MousePos);
            return displayHWClass;
        }
        /// <summary>
        /// Same as the DesignTab overload, but passes a MainWindow as the source object.
        /// </summary>
        public DisplayHWClass GetDisplayData(MainWindow mw)
        {

            Point MousePos = GetMousePosition();
            DisplayHWClass displayHWClass = PlayDesignerGraphics.GetDisplayData(mw, MousePos);
            return displayHWClass;
        }

        /// <summary>
        /// Win32 GetCursorPos fills the struct with the cursor's screen coordinates.
        /// </summary>
        public static Point GetMousePosition()
        {
            DesignTab.Win32Point w32Mouse = new DesignTab.Win32Point();
            DesignTab.GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }


        private Brush GetRandomBrush()
        {
            // Blocks the calling thread for 30 ms on every call, before choosing from the seven
            // fixed brushes.
            Thread.Sleep(30);
            List<Brush> brushes = new List<Brush>()
            {
                Brushes.Purple,
                Brushes.Red,
                Brushes.Orange,
                Brushes.Yellow,
                Brushes.LawnGreen,
                Brushes.LightGreen,
                Brushes.SkyBlue
            };

            int i = Utilities.Utilities.GetRandomInteger(0, brushes.Count - 1);

            return brushes[i];
        }
        /// <summary>
        /// Rotates about the vertical Y axis by the negated Rotation, in degrees, and then
        /// translates. The rotation therefore happens about the origin before the component is
        /// moved. The 2D Position plus xy maps to 3D X and Z, and the height goes to Y.
        /// </summary>
        public static Matrix3D Get3DMatrixForComponent(int HeightModifier, Component2D component2D, Point xy)
        {

            double x = xy.X;
            double y = xy.Y;


            double z = component2D.AlwaysInsertAtGroundLevel ? 0 : component2D.DesignHeight;
            //set the rotation
            Matrix3D matrix = new Matrix3D();
            matrix.Rotate(new Quaternion(new Vector3D(0, 1, 0), -component2D.Rotation));

            // For the POSTS family, the caller's HeightModifier is replaced. Unless segment 2 of
            // the dash-split filename is "R35F", it becomes 12 minus segment 5 modulo 12, so "100"
            // gives 8 and "96" gives 12. With fewer than six segments or a non-numeric segment 5,
            // this throws. HeightModifier only changes the result on the flat-cap branch below.
            if (component2D.Family.ToUpper() == "POSTS")
            {
                string modelname = component2D.FileName;
                string[] ModelNameSegments = modelname.Split('-');
                if (ModelNameSegments[2] == "R5F" || ModelNameSegments[2] != "R35F")
                {
                    HeightModifier = 12 - (int.Parse(ModelNameSegments[5]) % 12);

                }
                else HeightModifier = 0;
            }

            // Only the two flat-cap models are lowered by HeightModifier. All others sit at
            // z (0 when flagged to insert at ground level, else DesignHeight).
            if (component2D.FileName.ToUpper() == "FLATCAP-R5F" || component2D.FileName.ToUpper() == "FLATCAP-R35F")
            {
                // Flat caps take DesignHeight even when AlwaysInsertAtGroundLevel is set.
                matrix.Translate(new Vector3D(component2D.Position.X + x, component2D.DesignHeight - HeightModifier, component2D.Position.Y + y));

            }
            else
            {
                matrix.Translate(new Vector3D(component2D.Position.X + x, z, component2D.Position.Y + y));
            }
            return matrix;
        }

        /// <summary>
        /// Builds a new top-view Component2D, loaded by FileName from LibraryPath, for each
        /// Component2D child, and skips every other element. Each copy keeps the original's ID,
        /// name, sizes, insertion point, mount and design height. Its rotation is negated, and it
        /// is locked and ignores hit tests.
        /// </summary>
        private List<UIElement> GetOutputComponentsFromDesignTab(string LibraryPath, UIElementCollection children, TranslateTransform translateTrans, double xOffset, double yOffset)
        {
            //gets the components from the panel control on the Designer tab, and creates a new set of components 
            //positions to match the new panel

            List<UIElement> newOutputComponents = new List<UIElement>();
            foreach (UIElement item in children)
            {
                if (item is Component2D)
                {
                    Component2D oldComponent = item as Component2D;
                    // Posts keep their original Position and take only translateTrans. They also
                    // do not copy the Z-index.
                    if (oldComponent.Family.ToUpper() == "POSTS" || oldComponent.Family.ToUpper() == "POSTS - REVOLUTION")
                    {
                        double x = Convert.ToDouble(oldComponent.GetValue(Canvas.LeftProperty));
                        double y = Convert.ToDouble(oldComponent.GetValue(Canvas.TopProperty));

                        x = x + (oldComponent.DesiredSize.Width / 2); //give set size
                        y = y + (oldComponent.DesiredSize.Height / 2);//give set size

                        Point increment = new Point(x, y);
                        increment = translateTrans.Transform(increment);
                        Component2D newComponent = Utilities.Utilities.GetComponent2DTopView(oldComponent.FileName, LibraryPath);
                        newComponent.Position = new Point(oldComponent.Position.X, oldComponent.Position.Y);
                        newComponent.Name = oldComponent.Name;
                        newComponent.Rotation = -oldComponent.Rotation;
                        // ActualHeight and ActualWidth are 0 for an element that has not been laid
                        // out, so the copy then gets zero size.
                        newComponent.Height = oldComponent.ActualHeight;
                        newComponent.Width = oldComponent.ActualWidth;
                        newComponent.ID = oldComponent.ID;
                        newComponent.InsertionPoint = oldComponent.InsertionPoint;
                        newComponent.DependentComponents = oldComponent.DependentComponents;
                        newComponent.DesignHeight = oldComponent.DesignHeight;
                        newComponent.IsHitTestVisible = false;
                        newComponent.Locked = true;
                        newComponent.Position = translateTrans.Transform(newComponent.Position);
                        newComponent.ActiveMount = oldComponent.ActiveMount;

                        newOutputComponents.Add(newComponent);
                    }
                    else
                    {
                        Component2D newComponent = Utilities.Utilities.GetComponent2DTopView(oldComponent.FileName, LibraryPath);
                        // Other components are shifted by the offsets before translateTrans is
                        // applied. For example, (10,20) with offsets (5,5) and a translation of
                        // (100,0) ends at (115,25).
                        newComponent.Position = new Point(oldComponent.Position.X + xOffset, oldComponent.Position.Y + yOffset);
                        newComponent.Name = oldComponent.Name;
                        newComponent.Rotation = -oldComponent.Rotation;
                        newComponent.Height = oldComponent.ActualHeight;
                        newComponent.Width = oldComponent.ActualWidth;
                        newComponent.ID = oldComponent.ID;
                        newComponent.ZIndex = Panel.GetZIndex(oldComponent);
                        newComponent.InsertionPoint = oldComponent.InsertionPoint;
                        newComponent.DependentComponents = oldComponent.DependentComponents;
                        newComponent.DesignHeight = oldComponent.DesignHeight;
                        newComponent.IsHitTestVisible = false;
                        newComponent.Locked = true;
                        newComponent.Position = translateTrans.Transform(newComponent.Position);
                        newComponent.ActiveMount = oldComponent.ActiveMount;
                        newOutputComponents.Add(newComponent);

                    }



                }
            }
            return newOutputComponents;
        }

        /// <summary>
        /// Returns the ColorName of the first setting whose Prefix matches exactly, including case.
        /// It returns an empty string when the scheme is missing or nothing matches.
        /// </summary>
        public string GetColorFromPrefix(string prefix, string colorscheme)
        {
            if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(colorscheme))
            {
                IEnumerable<string> ieStr = ColorManager.Instance.ColorSchemeDictionary[colorscheme]
                .Where(colorSetting => colorSetting.Prefix == prefix)
                .Select(colorSetting => colorSetting.ColorName);

                return ieStr.Count() > 0 ? ieStr.First() : string.Empty;
            }
            else return string.Empty;
        }

        /// <summary>
        /// A component counts as selected when its Content canvas has any Effect set. Every
        /// Component2D on SitePlan2D is expected to have a Canvas as its Content.
        /// </summary>
        private List<Component2D> GetSelectedComponents()
        {

            List<Component2D> lst = new List<Component2D>();


            foreach (var obj in SitePlan2D.Children)
            {
                if (obj is Component2D)
                {
                    Component2D c2D = obj as Component2D;

                    if ((c2D.Content as Canvas).Effect != null)
                    {
                        lst.Add(c2D);
                    }
                }
            }


            return lst;
        }

        /// <summary>
        /// Searches only direct children of SitePlan2D. DefaultIfEmpty makes First return null
        /// instead of throwing when nothing matches, and a duplicate ID returns the first match in
        /// child order.
        /// </summary>
        public Component2D GetComponent2DFromID(Guid id)
        {
            if (SitePlan2D.Children.Count > 0)
            {
                IEnumerable<Component2D> ienc2d =

                    from comp in SitePlan2D.Children.Cast<UIElement>()
                    where comp is Component2D
                        && (comp as Component2D).ID == id
                    select comp as Component2D;

                ienc2d = ienc2d.DefaultIfEmpty();

                if (ienc2d.First() != null)
                {
                    return ienc2d.First();
                }
                else return null;
            }
            else return null;
        }


        /// <summary>
        /// Searches one level down: the Component2D children inside each top-level component's
        /// Content canvas. The top-level components themselves are never matched. The first match
        /// in child order is returned.
        /// </summary>
        public Component2D GetSubComponent2DFromID(Guid id)
        {
            if (SitePlan2D.Children.Count > 0)
            {
                IEnumerable<Component2D> ienc2d =

                    from comp in SitePlan2D.Children.Cast<UIElement>()
                    where comp is Component2D
                    select comp as Component2D;

                ienc2d = ienc2d.DefaultIfEmpty();
                if (ienc2d.Count() > 0)
                {
                    foreach (Component2D c2d in ienc2d)
                    {
                        if (c2d.Content is Canvas)
                        {
                            foreach (var item in (c2d.Content as Canvas).Children)
                            {
                                if (item is Component2D && (item as Component2D).ID == id)
                                {
                                    return item as Component2D;
                                }
                            }
                        }
                    }
                }
                else return null;
            }
            return null;
        }


        #endregion /////////////////////////////////////



    }

}
