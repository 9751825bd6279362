using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Actions;
using PlayDesigner.Data_Structures;
using PlayDesigner.Enum;
using PlayDesigner.UI.CommandControls.FlowSidePanel;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region MEASUREMENT FUNCTIONS

        string GetArchMeasurementFromXYDistance(double XYDistance)
        {
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(XYDistance, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);
            var RemainingMeters = Math.Round(WholeFeet * 12 * 0.0254, 1);

            return WholeFeet.ToString() + "'-" + RemainingInches.ToString() + "\" ";
        }


        string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, double scalefactor)
        {
            // GetDist multiplies by scalefactor. The result is shown to three decimal places.
            var DistanceInFeet = GetDist(Pt1, Pt2, scalefactor);
            return GetMetricMeasurementFromXYDistance(DistanceInFeet, 3);
        }

        string GetMetricMeasurementFromXYDistance(double XYDistance, int decimalplaces)
        {
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(XYDistance, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);

            // Whole feet and leftover inches both reach the metric value. For 138, 138 × 0.0254 =
            // 3.5052, shown as 3.505m at three places.
            return Math.Round(((WholeFeet * 12) + RemainingInches) * 0.0254, decimalplaces).ToString() + "m";
        }

        double GetDist(Point Pt1, Point Pt2, double scalefactor)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X)
                + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scalefactor;
        }

        public static System.Drawing.SizeF GetStringLengthInPixels(string text, string font, double fontSize)
        {
            System.Drawing.SizeF size = new System.Drawing.SizeF();
            // The 1×1 bitmap exists only to give a Graphics to measure with. Nothing is drawn on
            // it.
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1)))
            {
                // The size is rounded to a whole point size before measuring, with halves going to
                // even, so 4.5 measures as 4.
                size = graphics.MeasureString(text, new System.Drawing.Font(font,Convert.ToInt32(fontSize) , System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point));
                // The padding applies only on an exact match with 4, 5 or 6. A size of 4.5 gets no
                // padding even though it measures as 4.
                if (fontSize == 4) size.Width += 4;
                if (fontSize == 5) size.Width += 3;
                if (fontSize == 6) size.Width += 2;
            }

            return size;
        }

        #endregion

        #region GLOBAL FUNCTIONS

        /// <summary>
        /// Returns the first mot table canvas found in the designpanel
        /// </summary>
        /// <param name="designPanel"></param>
        /// <returns></returns>
        Canvas Get_MOT_TableCanvas(PanelControl2D designPanel)
        {
            List<Canvas> canvases = new List<Canvas>();
            foreach (var child in designPanel.Children)
            {
                // Tag is compared through ToString, so any tag object whose text is "MOT_TABLE"
                // matches. Returns null when none match.
                if (child is Canvas)
                    if ((child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "MOT_TABLE")
                        canvases.Add(child as Canvas);
            }
            if (canvases.Count > 0)
                return canvases.First();
            else
                return null;
        }

        /// <summary>
        /// Returns a list of all mot table canvases found in the designpanel
        /// </summary>
        /// <param name="designPanel"></param>
        /// <returns></returns>
        List<Canvas> Get_MOT_TableCanvases(PanelControl2D designPanel)
        {
            List<Canvas> canvases = new List<Canvas>();
            foreach (var child in designPanel.Children)
            {
                if (child is Canvas)
                    if ((child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "MOT_TABLE")
                        canvases.Add(child as Canvas);
            }
            return canvases;
        }

        /// <summary>
        /// Returns the first child canvas tagged "MLT_TABLE" in child order, or null when there is
        /// none.
        /// </summary>
        Canvas Get_MLT_TableCanvas(PanelControl2D designPanel)
        {
            List<Canvas> canvases = new List<Canvas>();
            foreach (var child in designPanel.Children)
            {
                if (child is Canvas)
                    if ((child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "MLT_TABLE")
                        canvases.Add(child as Canvas);
            }
            if (canvases.Count > 0)
                return canvases.First();
            else
                return null;
        }

        List<Canvas> Get_MLT_TableCanvases(PanelControl2D designPanel)
        {
            List<Canvas> canvases = new List<Canvas>();
            foreach (var child in designPanel.Children)
            {
                if (child is Canvas)
                    if ((child as Canvas).Tag != null && (child as Canvas).Tag.ToString() == "MLT_TABLE")
                        canvases.Add(child as Canvas);
            }
            return canvases;
        }

        public DisplayHWClass GetDisplayData(DesignTab dt)
        {
            // The mouse position passed on is in screen coordinates.
            Point mouse = GetMousePosition();

            DisplayHWClass displayData = PlayDesignerGraphics.GetDisplayData(dt, mouse);

            return displayData;
        }

        public DisplayHWClass GetDisplayData(MainWindow mw)
        {
            Point mouse = GetMousePosition();

            DisplayHWClass displayData = PlayDesignerGraphics.GetDisplayData(mw, mouse);

            return displayData;
        }

        public static Point GetMousePosition()
        {
            // GetCursorPos gives screen coordinates, not coordinates relative to this window.
            DesignTab.Win32Point w32Mouse = new DesignTab.Win32Point();
            DesignTab.GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }

        /// <summary>
        /// A Method that retrieves a random brush from a predefined list and returns it
        /// </summary>
        /// <returns>A random System.Windows.Media.Brush </returns>
        System.Windows.Media.Brush GetRandomBrush()
        {
            // Each call blocks the calling thread for 30 ms.
            System.Threading.Thread.Sleep(30);
            var options = new List<System.Windows.Media.Brush>() {
                            System.Windows.Media.Brushes.Purple,
                            System.Windows.Media.Brushes.Red,
                            System.Windows.Media.Brushes.Orange,
                            System.Windows.Media.Brushes.Yellow,
                            System.Windows.Media.Brushes.LawnGreen,
                            System.Windows.Media.Brushes.LightGreen,
                            System.Windows.Media.Brushes.SkyBlue,
                                             };

            var integer = Utilities.Utilities.GetRandomInteger(0, options.Count - 1);
            return options[integer];
        }

        /// <summary>
        /// A method that takes in Component2D and a Point returning a Matrix3D
        /// </summary>
        /// <param name="HeightModifier">y height ajdustment for specific components</param>
        /// <param name="component2D">the Component2D that the Matrix to be used on</param>
        /// <param name="xy">the X,Y Coords of the 3D site rendering</param>
        /// <returns>the Matrix3D created from the incoming variables</returns>
        public static Matrix3D Get3DMatrixForComponent(int HeightModifier, Component2D component2D, Point xy)
        {
            double xOffset = xy.X;
            double zOffset = xy.Y;
            // A component flagged for ground level gets a base height of 0. Otherwise it uses its
            // DesignHeight.
            double baseHeight = component2D.AlwaysInsertAtGroundLevel == true ? 0 : component2D.DesignHeight;
            Matrix3D matrix3D = new Matrix3D();

            // The rotation is applied before the translation, so the part turns about its own
            // origin before it moves. The angle is in degrees about the vertical Y axis, with its
            // sign flipped.
            matrix3D.Rotate(new Quaternion(new Vector3D(0, 1, 0), -component2D.Rotation));

            //This is specifically for the pipe component as it has special placement requirements
            if (component2D.Family.ToUpper() == "POSTS")
            {
                string[] fileNameArray = component2D.FileName.Split('-');

                // A POSTS file name needs at least three dash-separated fields, and six when the
                // third is R5F or R35F. Otherwise indexing throws.
                if (fileNameArray[2] == "R5F" || fileNameArray[2] == "R35F")
                {
                    // The sixth dash-separated field of the file name must be an integer, or
                    // int.Parse throws. The result always falls in 1..12: 100 gives 12 - 4 = 8,
                    // and 96 gives 12, never 0.
                    HeightModifier = 12 - (int.Parse(fileNameArray[5]) % 12);

                }
                else
                    HeightModifier = 0;
            }

            // Only these two flat caps are lowered by HeightModifier. Every other component sits
            // at its base height, whatever HeightModifier was passed in or set above.
            if (component2D.FileName.ToUpper() == "FLATCAP-R5F" || component2D.FileName.ToUpper() == "FLATCAP-R35F")
            {
                 matrix3D.Translate(new Vector3D(component2D.Position.X + xOffset,
                                        component2D.DesignHeight - HeightModifier,
                                        component2D.Position.Y + zOffset));
            }
            else
            {
                // Plan X maps to 3D X and plan Y maps to 3D Z. Height comes only from
                // the base height.
                matrix3D.Translate(new Vector3D(component2D.Position.X + xOffset,
                                       baseHeight,
                                       component2D.Position.Y + zOffset));
            }

            return matrix3D;
        }

        /// <summary>
        /// A method that collects the containing canvas from a share XAML file 
        /// </summary>
        /// <param name="LibraryPath"></param>
        /// <param name="children"></param>
        /// <param name="translateTrans"></param>
        /// <param name="xOffset"></param>
        /// <param name="yOffset"></param>
        /// <returns>A list of Component2Ds that contain Polygon Framework XAML</returns>
        List<UIElement> GetOutputComponentsFromDesignTab(string LibraryPath, System.Windows.Controls.UIElementCollection children
                                                                   , TranslateTransform translateTrans
                                                                    , double xOffset, double yOffset)
        {
            var returnComponents = new List<UIElement>();
            // Children that are not Component2D are left out of the result.
            foreach (var child in children)
            {
                if (child is Component2D)
                {
                    Component2D component2D = child as Component2D;
                    // Post families and other components differ. Posts do not get xOffset/yOffset
                    // added and do not carry their ZIndex over. Both kinds pass through
                    // translateTrans.
                    if (component2D.Family.ToUpper() == "POSTS" ||
                            component2D.Family.ToUpper() == "POSTS - REVOLUTION")
                    {
                        var centerleftPos = (double)component2D.GetValue(Canvas.LeftProperty) + (component2D.DesiredSize.Width / 2);
                        var centerTopPos = (double)component2D.GetValue(Canvas.TopProperty) + (component2D.DesiredSize.Height / 2);
                        Point newpos = new Point(centerleftPos, centerTopPos);
                        newpos = translateTrans.Transform(newpos);

                        Component2D posTopView = Utilities.Utilities.GetComponent2DTopView(component2D.FileName
                                                                                , LibraryPath);
                        posTopView.Position = new Point(component2D.Position.X, component2D.Position.Y);
                        posTopView.Name = component2D.Name;
                        posTopView.Rotation = -component2D.Rotation;
                        posTopView.Height = component2D.ActualHeight;
                        posTopView.Width = component2D.ActualWidth;
                        posTopView.ID = component2D.ID;
                        posTopView.InsertionPoint = component2D.InsertionPoint;
                        posTopView.DependentComponents = component2D.DependentComponents;
                        posTopView.DesignHeight = component2D.DesignHeight;
                        posTopView.IsHitTestVisible = false;
                        posTopView.Locked = true;
                        posTopView.Position = translateTrans.Transform(posTopView.Position);
                        posTopView.ActiveMount = component2D.ActiveMount;
                        returnComponents.Add(posTopView);
                    }
                    else
                    {
                        // Each entry is a new top view loaded from the library, with the plan data
                        // copied onto it. It is locked and not hit-testable, so it cannot be
                        // picked or moved in the output.
                        Component2D comp2D = Utilities.Utilities.GetComponent2DTopView(component2D.FileName
                                                                               , LibraryPath);
                        comp2D.Position = new Point(component2D.Position.X + xOffset, component2D.Position.Y + yOffset);
                        comp2D.Name = component2D.Name;
                        // The sign of the rotation is flipped for the top view.
                        comp2D.Rotation = -component2D.Rotation;
                        comp2D.Height = component2D.ActualHeight;
                        comp2D.Width = component2D.ActualWidth;
                        comp2D.ID = component2D.ID;
                        comp2D.ZIndex = Canvas.GetZIndex(component2D);
                        comp2D.InsertionPoint = component2D.InsertionPoint;
                        comp2D.DependentComponents = component2D.DependentComponents;
                        comp2D.DesignHeight = component2D.DesignHeight;
                        comp2D.IsHitTestVisible = false;
                        comp2D.Locked = true;
                        comp2D.Position = translateTrans.Transform(comp2D.Position);
                        comp2D.ActiveMount = component2D.ActiveMount;
                        returnComponents.Add(comp2D);
                    }
                }
            }
            return returnComponents;
        }

        public string GetColorFromPrefix(string prefix, string colorscheme)
        {
            if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(colorscheme))
            {
                // The first color with this prefix wins. An unknown scheme and a missing prefix
                // both return an empty string, so callers cannot tell them apart.
                var colors = ColorManager.Instance.ColorSchemeDictionary[colorscheme].Where(colorSetting => colorSetting.Prefix == prefix).Select(colorSetting => colorSetting.ColorName);
                return colors.Count() > 0 ? colors.First() : string.Empty;
            }
            else
                return string.Empty;
        }

        List<Component2D> GetSelectedComponents()
        {
            List<Component2D> Children = new List<Component2D>();

            foreach (var child in SitePlan2D.Children)
            {
                if (child is Component2D)
                {
                    Component2D comp2D = child as Component2D;
                    // Selection is read from the presence of an Effect on the content. The content
                    // must be a Canvas, or this throws.
                    if ((comp2D.Content as Canvas).Effect != null)
                    {
                        Children.Add(comp2D);
                    }
                }
            }

            return Children;
        }


        /// <summary>
        /// A method that finds the parent Component2D of a sub component (a component that resides within a Component2Ds structure)
        /// </summary>
        /// <param name="id">the id of the sub component</param>
        /// <returns>the parent Component2D within which the sub component resides</returns>
        public Component2D GetComponent2DFromID(Guid id)
        {
            if (SitePlan2D.Children.Count > 0)
            {
                var comp = from c in SitePlan2D.Children.Cast<UIElement>()
                           where (c is Component2D) &&
                           ((c as Component2D).ID == id)
                           select (c as Component2D);

                // DefaultIfEmpty yields a single null when nothing matches, so First does not
                // throw and null is returned. Only top-level children are searched.
                comp = comp.DefaultIfEmpty();

                if (comp.First() != null)
                {
                    return comp.First();
                }
                return null;

            }
            return null;
        }

        /// <summary>
        /// A method that finds a sub component from a Component2D Structure a returns it
        /// </summary>
        /// <param name="id">the id of the Sub Component</param>
        /// <returns>The Sub Component</returns>
        public Component2D GetSubComponent2DFromID(Guid id)
        {
            if (SitePlan2D.Children.Count > 0)
            {
                var comp = from c in SitePlan2D.Children.Cast<UIElement>()
                           where (c is Component2D)
                           select (c as Component2D);

                // DefaultIfEmpty adds one null entry when there are no Component2D children, so
                // the count check below always passes. The ?. on Content handles that null.
                comp = comp.DefaultIfEmpty();

                if (comp.Count() > 0)
                {
                    foreach (var item in comp)
                    {
                        // The search goes exactly one level into each top-level component's Canvas
                        // content. A top-level component with this id is not returned.
                        if (item?.Content is Canvas)
                        {
                            foreach (var child in (item.Content as Canvas).Children)
                            {
                                if (child is Component2D)
                                    if ((child as Component2D).ID == id)
                                        return (child as Component2D);
                            }
                        }

                    }
                }
                else
                    return null;
            }
            return null;
        }


        /// <summary>
        /// A method that finds the parent Component3D by the ID of one of it's sub components
        /// </summary>
        /// <param name="id">the id of the sub component</param>
        /// <returns>the Parent Component3D</returns>
        Component3D GetComponent3DFromID(Guid id)
        {
            if (SitePlanViewport3D.Children.Count > 0)
            {
                var comp = from c in SitePlanViewport3D.Children
                           where (c is Component3D) &&
                           ((c as Component3D).ID == id)
                           select (c as Component3D);

                // Only direct children of the viewport are searched. A null from the empty case is
                // returned as "not found".
                comp = comp.DefaultIfEmpty();

                if (comp.First() != null)
                {
                    return comp.First();
                }
                return null;

            }
            return null;
        }

        /// <summary>
        /// Gets the closest point on any footing from the footinghole dictionary to give point
        /// </summary>
        /// <param name="start">starting point for measuring distance</param>
        /// <param name="radius">the radius around the starting point</param>
        /// <returns>the closest point on a footing</returns>
        Point GetClosestFootingPoint(Point start, double radius)
        {
            // (9999, 9999) comes back when no footing lies within the square.
            Point result = new Point(9999, 9999);

            foreach (Dictionary<int, XYD> item in _FootingHoleDictionary.Values)
            {
                foreach (XYD xyd in item.Values)
                {
                    // The test is a square, edges included, not a circle. When several footings
                    // fall inside it, the one enumerated last is kept.
                    if (start.X >= xyd.X - radius
                        && start.X <= xyd.X + radius
                        && start.Y >= xyd.Y + -radius
                        && start.Y <= xyd.Y + radius)
                    {
                        result = new Point(xyd.X, xyd.Y);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// gets the first snap point found from a child within a given radius
        /// </summary>
        /// <param name="child">the child element used to cycle through it's points</param>
        /// <param name="radius">the radius used for measuring</param>
        /// <param name="pt">the starting point for measuring distance</param>
        /// <returns>the snap point that is closest to original point</returns>
        Point GetSnapPoint(object child, double radius, Point pt)
        {
            if (child is Polygon)
            {
                Polygon theShape = child as Polygon;
                foreach (Point pnt in theShape.Points)
                {
                    // The test is a square of side 2 × radius around each vertex, edges included.
                    // The first vertex inside it wins.
                    if (pt.X >= pnt.X + theShape.Margin.Left - radius
                        && pt.X <= pnt.X + theShape.Margin.Left + radius
                        && pt.Y >= pnt.Y + theShape.Margin.Top - radius
                        && pt.Y <= pnt.Y + theShape.Margin.Top + radius)
                    {
                        //change X,Y to point pnt
                        pt = new Point(pnt.X + theShape.Margin.Left, pnt.Y + theShape.Margin.Top);
                        Console.WriteLine($"Snapping to {pt.X},{pt.Y}");
                        return pt;
                    }
                }
            }
            else if (child is Line)
            {

                var theShape = child as Line;
                // X1/Y1 is tested before X2/Y2. When both ends fall inside the square, the first
                // end wins.
                if (pt.X >= theShape.X1 + theShape.Margin.Left - radius
                      && pt.X <= theShape.X1 + theShape.Margin.Left + radius
                      && pt.Y >= theShape.Y1 + theShape.Margin.Top - radius
                      && pt.Y <= theShape.Y1 + theShape.Margin.Top + radius)
                {
                    //change X,Y to point pnt
                    pt = new Point(theShape.X1 + theShape.Margin.Left, (theShape.Y1 + theShape.Margin.Top));
                    Console.WriteLine($"Snapping to {pt.X},{pt.Y}");
                    return pt;
                }

                if (pt.X >= theShape.X2 + theShape.Margin.Left - radius
                     && pt.X <= theShape.X2 + theShape.Margin.Left + radius
                      && pt.Y >= theShape.Y2 + theShape.Margin.Top - radius
                      && pt.Y <= theShape.Y2 + theShape.Margin.Top + radius)
                {
                    //change X,Y to point pnt
                    pt = new Point(theShape.X2 + theShape.Margin.Left, (theShape.Y2 + theShape.Margin.Top));
                    Console.WriteLine($"Snapping to {pt.X},{pt.Y}");
                    return pt;
                }
            }
            else if (child is Path)
            {
                Path theShape = child as Path;
                // Data must be a PathGeometry, or this throws. Path points are compared without
                // the Margin offset that the Polygon and Line branches add.
                foreach (PathFigure pathFigure in (theShape.Data as PathGeometry).Figures)
                {
                    Point start = pathFigure.StartPoint;
                    // The end point is read from the last two comma-separated tokens of the
                    // figure's text form. A token that fails to parse leaves 0, so the end point
                    // can land on an axis.
                    var segments = pathFigure.ToString().Split(',').ToList();
                    double xx;
                    double.TryParse(segments[segments.Count - 2], out xx);
                    double yy;
                    double.TryParse(segments[segments.Count - 1], out yy);
                    Point end = new Point(xx, yy);

                    if (pt.X >= start.X - radius
                        && pt.X <= start.X + radius
                        && pt.Y >= start.Y - radius
                        && pt.Y <= start.Y + radius)
                    {
                        //change X,Y to point pnt
                        pt = new Point(start.X, start.Y);
                        Console.WriteLine($"Snapping to {pt.X},{pt.Y}");
                        return pt;
                    }
                    else if (pt.X >= end.X - radius
                             && pt.X <= end.X + radius
                             && pt.Y >= end.Y - radius
                             && pt.Y <= end.Y + radius)
                    {
                        //change X,Y to point pnt
                        pt = new Point(end.X, end.Y);
                        Console.WriteLine($"Snapping to {pt.X},{pt.Y}");
                        return pt;
                    }
                }
            }
            // With no point in range, the input point comes back unchanged.
            return pt;
        }

        /// <summary>
        /// A method that calculates the distance between two points in the measure of "Feet"
        /// </summary>
        /// <param name="x1">X1 point from where to measure the distance from</param>
        /// <param name="y1">Y1 point from where to measure the distance from</param>
        /// <param name="x2">X2 Point to where to measure the distance to</param>
        /// <param name="y2">Y2 point to where to measure the distance to</param>
        /// <param name="scale">the scale of the sitesketch</param>
        /// <returns>the distance between the two points in the measure of "Feet"</returns>
        double GetDistance(double x1, double y1, double x2, double y2, double scale)
        {
            // This overload divides by scale, while the Point overloads multiply by it. A scale of
            // 0 falls back to _SketchScale.
            if (scale != 0) return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / scale;
            else return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2)) / _SketchScale;
        }

        /// <summary>
        /// A method that calculates the distance between two points in the measure of "Feet"
        /// </summary>
        /// <param name="Pt1">Point to where to measure the distance from</param>
        /// <param name="Pt2">Point to where to measure the distance to</param>
        /// <param name="scale">the scale of the sitesketch</param>
        /// <returns></returns>
        double GetDistance(Point Pt1, Point Pt2, double scale)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X)
                + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * scale;
        }

        /// <summary>
        /// A method that calculates the distance between two points in the measure of "Feet"
        /// </summary>
        /// <param name="Pt1">Point to where to measure the distance from</param>
        /// <param name="Pt2">Point to where to measure the distance to</param>
        /// <returns> Distance between Pt1 and Pt2 in the measure of "Feet"</returns>
        double GetDistance(Point Pt1, Point Pt2)
        {
            return Math.Sqrt((Pt1.X - Pt2.X) * (Pt1.X - Pt2.X)
                + (Pt1.Y - Pt2.Y) * (Pt1.Y - Pt2.Y)) * _SketchScale;
        }

        /// <summary>
        /// This is twice the signed area of the triangle formed by the origin and the two points.
        /// (1,0),(0,1) gives 1, and swapping the points gives -1.
        /// </summary>
        static double GetDeterminant(double x1, double y1, double x2, double y2)
        {
            return x1 * y2 - x2 * y1;
        }


        static double GetArea(IList<Vertex> vertices, PanelControl2D SitePlan2D, bool singleSelection, bool showFill)
        {
            double result = 0.0;
            double calibrationfactor = 1;

            // Fewer than four entries returns 0. The last entry is treated as the closing repeat
            // of the first, so four is the smallest ring that still counts.
            if (vertices.Count < 4)
            {
                return 0.0;
            }

            double total = 0;

            double maxX = 0;
            double minX = 9999999;

            double maxY = 0;
            double minY = 9999999;

            foreach (var item in vertices)
            {
                // The closing vertex is left out of the bounds.
                if (item == vertices.Last())
                { }
                else
                {
                    if (item.X < minX) minX = item.X;
                    if (item.X > maxX) maxX = item.X;
                    if (item.Y < minY) minY = item.Y;
                    if (item.Y > maxY) maxY = item.Y;
                }
            }

            // Shoelace sum over consecutive pairs. The ring is only closed because the last vertex
            // repeats the first. No pair wraps from the last entry back to index 0.
            for (int i = 1; i < vertices.Count; ++i)
            {
                double det = GetDeterminant(
                                            vertices[i - 1].X,
                                            vertices[i - 1].Y,
                                            vertices[i].X,
                                            vertices[i].Y);
                total += det;
            }
            // The cast binds before the division, so the sum is truncated and then halved in
            // integer arithmetic: a total of 7.8 becomes 7, then 3. The result is signed; vertices
            // wound the other way give a negative area.
            result = (int)total / 2 * calibrationfactor;


            if (showFill)
            {
                // Every element added here carries the Tag "TEMP", marking it as temporary shading
                // rather than plan content.
                Polygon poly = new Polygon() { Tag = "TEMP" };
                poly.Stroke = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
                poly.Fill = singleSelection ? Brushes.LawnGreen : Brushes.DeepSkyBlue;
                poly.StrokeThickness = 0;
                poly.HorizontalAlignment = HorizontalAlignment.Left;
                poly.VerticalAlignment = VerticalAlignment.Center;
                PointCollection p = new PointCollection();

                foreach (Vertex v in vertices)
                {
                    // The closing repeat vertex is skipped, so it gets no dot and is not added to
                    // the fill points twice.
                    if (v == vertices.Last()) continue;
                    p.Add(new Point(v.X, v.Y));
                    // Three identical points make a zero-size polygon that shows as a dot only
                    // through its stroke of 3. Its tooltip shows the truncated coordinates.
                    Polygon polypt = new Polygon() { Tag = "TEMP" };
                    polypt.Stroke = Brushes.DeepSkyBlue;
                    polypt.StrokeThickness = 3;
                    polypt.HorizontalAlignment = HorizontalAlignment.Left;
                    polypt.VerticalAlignment = VerticalAlignment.Center;
                    polypt.Points = new PointCollection();
                    polypt.Points.Add(new Point(v.X, v.Y));
                    polypt.Points.Add(new Point(v.X, v.Y));
                    polypt.Points.Add(new Point(v.X, v.Y));
                    polypt.ToolTip = string.Format("{0}, {1}", Math.Truncate(v.X), Math.Truncate(v.Y));

                    SitePlan2D.Children.Add(polypt);
                }
                poly.Points = p;
                poly.Opacity = 0.4;
                SitePlan2D.Children.Add(poly);
            }
            return result;
        }

        /// <summary>
        /// Plain unscaled distance in plan units.
        /// </summary>
        static double GetDist(Point point1, Point point2)
        {
            double diffx = (double)(point2.X - point1.X);
            double diffy = (double)(point2.Y - point1.Y);
            return Math.Sqrt((double)(diffx * diffx + diffy * diffy));
        }

        /// <summary>
        /// Sides that cannot form a triangle make the product negative, and the result is NaN. For
        /// example, 3, 4, 5 gives s = 6 and sqrt(6 × 3 × 2 × 1) = 6.
        /// </summary>
        static double GetTriangleArea(double a, double b, double c)
        {
            // get the semiperimeter of the triangle
            double s = (a + b + c) / 2;
            // get the area of the triangle by using Heron's formula
            // http://en.wikipedia.org/wiki/Heron's_formula
            // http://www.mathopenref.com/heronsformula.html
            return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
        }


        string GetArchMeasurementFromDistance(double XYDistance, int digits)
        {
            // THIS DERIVES THE INCHES FROM A DECIMAL NUMBER
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(XYDistance * _SketchScale, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);
            var RemainingMeters = Math.Round(((WholeFeet * 12) + RemainingInches) * 0.0254, digits);

            return WholeFeet.ToString() + "'-" + RemainingInches.ToString() + "\" ";
        }

        /// <summary>
        /// This accepts a decimal distance and returns a decimal.....
        /// </summary>
        /// <param name="XYDistance"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        string GetInchesFromDistance(double XYDistance, int digits)
        {
            // THIS DERIVES THE INCHES FROM A DECIMAL NUMBER
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(XYDistance * _SketchScale, 0);

            return XYDistanceInches.ToString() + "\"";
        }

        string GetArchMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
        {
            // GetDistance(Point, Point) already multiplies by _SketchScale, so the value here is
            // in scaled units, then rounded to whole inches.
            var DistanceInInches = GetDistance(Pt1, Pt2);
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(DistanceInInches, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);
            var RemainingMeters = Math.Round(((WholeFeet * 12) + RemainingInches) * 0.0254, 1);

            return WholeFeet.ToString() + "'-" + RemainingInches.ToString() + "\" ";
        }

        double GetDistanceFromPoints(Point Pt1, Point Pt2, int digits)
        {
            // The result is rounded to the requested number of digits after scaling.
            double DistanceInFeet = GetDistance(Pt1, Pt2) / 12;
            return Math.Round(DistanceInFeet, digits);
        }

        string GetMetricMeasurementFromPoints(Point Pt1, Point Pt2, int digits)
        {
            var DistanceInInches = GetDistance(Pt1, Pt2);
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(DistanceInInches, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);

            // Whole feet and leftover inches are both converted here. For 138 inches, 138 × 0.0254
            // = 3.5052, shown as 3.51m with two digits. The decimal separator follows the current
            // culture.
            return Math.Round(((WholeFeet * 12) + RemainingInches) * 0.0254, digits).ToString() + "m";
        }

        string GetMetricMeasurementFromDistance(double XYDistance, int digits)
        {
            //   Round distance to nearest whole inch. XYDistance is in feet, decimal based.
            var XYDistanceInches = Math.Round(XYDistance, 0);
            //   How many whole feet are there in this number of inches? XYDistanceInches contains only whole inches.
            var WholeFeet = Math.Truncate(XYDistanceInches / 12);
            //  How many inches are left over?
            var RemainingInches = Math.Round(XYDistanceInches - WholeFeet * 12, 0);

            // Same conversion as above, but the input is not scaled first.
            return Math.Round(((WholeFeet * 12) + RemainingInches) * 0.0254, digits).ToString() + "m";
        }

        string GetFootingInformation(FootingPoint fp, string Family)
        {
            string result = string.Empty;

            string name = fp.FootingType;
            // Two footing types are shortened to report codes. Any other type prints as stored.
            if (name == "EventFooting")
                name = "EF12";
            if (name == "EventFooting24")
                name = "EF24";

            string qty = "0";
            // A surface-mount part with a quantity of "0" is reported as 1. Any other quantity
            // passes through unchanged, including a part number of "None".
            if (fp.SM_PartNumber != "None" && fp.SM_Qty == "0")
                qty = "1";
            else
                qty = fp.SM_Qty;

            // Contains also matches "POSTS - REVOLUTION" and similar families. Those get only the
            // footing size line, with no angle, support or surface-mount text.
            if (Family.ToUpper().Contains("POSTS") || Family.ToUpper() == "POST INSERTABLE")
            {
                result += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\")"
                           , name, fp.FootingWidth, fp.FootingLength, fp.FootingDepth);
            }
            else
            {
                result += string.Format("{0}, Footing Size (W: {1}\" x L: {2}\" x D: {3}\"), Footing Angle: {4}"
                            , name, fp.FootingWidth, fp.FootingLength, fp.FootingDepth, fp.FootingAngle);

                // A support length is listed only when it is not the literal "0". Either way the
                // line ends before the surface-mount details.
                if (fp.SupportLength != "0")
                {
                    result += string.Format(", Support Length: {0}\"\n", fp.SupportLength);
                }
                else
                {
                    result += string.Format("\n");
                }

                result += string.Format("SurfaceMount Part Number: {0}\nDescription: {1}  Qty: {2}"
                                    , fp.SM_PartNumber, fp.SM_Description, qty);

            }
            return result;
        }
        #endregion

    }

}
