/*
 * Draws footing markers onto a component's own canvas and records each drawn footing for later
 * use. A pre-pass over all of the component's footing points sets flags that depend on the whole
 * set. For example, it checks whether a component with three footings has one EFO and two EF12
 * footings, or whether a surface-mount part number contains "-DS-SM". The main loop then takes
 * each point and works out its position on the page, stamps its mounting type, and picks a marker
 * style from its footing type. Markers are added to the component's canvas in its local
 * coordinates. A copy holding page coordinates goes into the shared lists and into the
 * per-component dictionary.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.Http;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Xml.Serialization;
using PdfSharp.Pdf;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Linq;
using Amazon;
using Amazon.S3;
using HelixToolkit.Wpf;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OutPutTab.xaml
    /// </summary>
    /// 
    public partial class OutputTab : TabItem
    {
        /// <summary>
        /// Adds "TEMP"-tagged shapes to the canvas for each footing point that passes the mounting
        /// and type filter. It also appends that point to _FootingPoints, _FootingPointsList and
        /// _FootingPointsDictionary. Nothing here clears those collections, so calling it twice for
        /// the same component adds its footings twice.
        /// </summary>
        public void CreateMarkings(Component2D component2D, bool FootingsOnly)
        {

            #region Footing Coconut Settings
            // Marker dimensions are in canvas units. A 5-unit ellipse plus crosshair arms of
            // lnSize/2 + 1 = 3.5 each way gives a cross 7 units wide that sticks 1 unit out past
            // the circle.
            double ellipseSize = 5;
            double footingMarkingSize = 5.8;
            double lnSize = 5;
            double markingOpacity = 0.8;
            double lnOpacity = 0.8;
            // While this is false, every POSTFOOTING point takes the nested-canvas branch further
            // down.
            bool footingCentralMarker = false;
            // This brush is reassigned to lineColorBrush by the EFO and EFR branches. Because it
            // is declared outside the loop, the change carries over to every later footing point
            // of this call. Both brushes are black here, so the reassignment has no visible effect
            // with these settings.
            Brush coconutBorderColor = Brushes.Black;
            Brush lineColorBrush = Brushes.Black;
            Brush amsFootingMarkingColor = Brushes.Black;
            Brush fillColor = Brushes.White;
            // Transparent brush used as the outline of the arrow wedges, so only their fill shows.
            // On post footings it is also used as the fill, which leaves those wedges present but
            // invisible.
            Brush removeArrowsColor=Brushes.Transparent;
            #endregion Footing Coconut Settings
            // The cast gives null when Content is not a Canvas. In that case the drawing and
            // recording block below is skipped.
            Canvas canvas = component2D.Content as Canvas;

            // The family test is case-insensitive. For post families every existing child is
            // dimmed to 0.3 before any marker is added. Markers added afterwards keep their own
            // opacity, so they draw over faded artwork.
            if(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
            {
               foreach(System.Windows.UIElement uiElement in  canvas.Children)
                {
                    uiElement.Opacity = 0.3;
                }
            }

            //Draw Footing Markings
            if (canvas != null)
            {
                Point FooingPoint = new Point(0, 0);
                bool RoundedReplacesNonRounded = false;
                bool MixingRoundedAndNonRounded = false;
                bool remove12FootingsWithRound = false;
                // The pre-pass looks at the whole set of footing points before any drawing.
                // Whether a point is merged or given a crosshair only depends on its siblings.
                // Only counts of 2, 3 and 4 are examined; any other count leaves every flag false.
                if (component2D.FootingPoints.Count == 4)
                {
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        if (footingPoint.SM_PartNumber == "BE-0450")
                        {
                            remove12FootingsWithRound = true;
                        }
                    }
                }
                else if (component2D.FootingPoints.Count == 3) //Replace Non Rounded with Three Footing points
                {
                    // Footing types are compared upper-cased, so "efo" and "EFO" count the same.
                    // Part numbers below are compared with their case as given.
                    int RoundedFootingCount = 0;
                    int NonRoundedFootingCount = 0;
                    int mixCount = 0;
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        if (footingPoint.FootingType.ToUpper() == "EFO")
                        {
                            RoundedFootingCount += 1;
                            FooingPoint = footingPoint.Point;
                        }
                        if (footingPoint.FootingType.ToUpper() == "EF12")
                            NonRoundedFootingCount += 1;
                        if (footingPoint.FootingType.ToUpper() != "EFO" && footingPoint.FootingType.ToUpper() != "EF12")
                            mixCount += 1;
                        // A surface mount whose part number contains "-DS-SM" forces the mixed
                        // mode, whatever the footing type counts are.
                        if (component2D.ActiveMount == ActiveMountEnum.Surface && footingPoint.SM_PartNumber.Contains("-DS-SM"))
                            MixingRoundedAndNonRounded = true;
                    }
                    // Example: types EFO, EF12, EF12 give counts 1, 2, 0, so the flag is set.
                    // Types EFO, EF12, EF18 give mixCount 1 and only set it through the "-DS-SM"
                    // test. The single '|' evaluates both sides, which gives the same result as
                    // '||' for these bool operands.
                    if ((RoundedFootingCount == 1 && NonRoundedFootingCount == 2 && mixCount == 0) |
                        MixingRoundedAndNonRounded)
                        RoundedReplacesNonRounded = true;
                }
                else if (component2D.FootingPoints.Count == 2)
                {
                    // With two footings, any surface-mount "-DS-SM" part number sets both flags.
                    // That later makes the EF12 points be marked at the midpoint between the two
                    // footings.
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        if (component2D.ActiveMount == ActiveMountEnum.Surface && footingPoint.SM_PartNumber.Contains("-DS-SM"))
                        {
                            RoundedReplacesNonRounded = true;
                            MixingRoundedAndNonRounded = true;
                        }
                    }
                }

                // Each footing point is handled independently from here. The flags computed above
                // are read but never changed inside the loop.
                foreach (FootingPoint footingPoint in component2D.FootingPoints)
                {
                    //Calculate the Orbit of the Footing Point if there's a Rotation
                    Point newPoint = new Point();
                    // The footing offset is added to the component's CanvasTopLeft. When the
                    // component is rotated, that point is passed to Orbit with the component's
                    // Position and the negated Rotation. The result is used only for the recorded
                    // copy; the drawn shapes use the untransformed local point.
                    if (component2D.Rotation != 0)
                    {
                        newPoint = MathHelper.Trigonometry.Orbit(new Point(component2D.CanvasTopLeft.X + footingPoint.Point.X, component2D.CanvasTopLeft.Y + footingPoint.Point.Y), component2D.Position, -component2D.Rotation);
                    }
                    else
                    {
                        newPoint = new Point(component2D.CanvasTopLeft.X + footingPoint.Point.X, component2D.CanvasTopLeft.Y + footingPoint.Point.Y);
                    }

                    Point point = new Point(newPoint.X, newPoint.Y);

                    // This step runs before fp is built so the copy picks up the component's mount
                    // type. Post families override it a few lines down.
                    footingPoint.MountingType = component2D.ActiveMount;
                    // For surface mounts the quantity comes from the SM_Qty string. int.Parse
                    // throws if that string is not a plain integer, and the exception is not
                    // caught here.
                    if(component2D.ActiveMount == ActiveMountEnum.Surface)
                        footingPoint.Qty = int.Parse(footingPoint.SM_Qty);

                    // fp is the record kept in _FootingPointsList and the dictionary. It carries
                    // the page-space point, an upper-cased FootingType and the component's file
                    // name. footingPoint itself keeps its local point and is the object that gets
                    // mutated.
                    FootingPoint fp = new FootingPoint
                    {
                        Point = point,
                        Qty = footingPoint.Qty,
                        FootingAngle = footingPoint.FootingAngle,
                        FootingWidth = footingPoint.FootingWidth,
                        FootingLength = footingPoint.FootingLength,
                        FootingDepth = footingPoint.FootingDepth,
                        FootingType = footingPoint.FootingType.ToUpper(),
                        Filename = component2D.FileName,
                        SM_PartNumber = footingPoint.SM_PartNumber,
                        SM_Description = footingPoint.SM_Description,
                        MountingType = footingPoint.MountingType
                    };


                    // For post families, the post height and file name are written onto both the
                    // source point and its copy. The mounting type is then re-derived from the
                    // file name: "-SM" means Surface, anything else means Inground. Both objects
                    // are set explicitly because fp already copied the earlier value.
                    if (component2D.Family.ToUpper().Contains("POSTS"))
                    {
                        footingPoint.PostHeight = (double)Utilities.Utilities.GetPostHeightfromFilename(component2D.FileName, false);
                        footingPoint.PostFilename = component2D.FileName;
                        fp.PostHeight = footingPoint.PostHeight;
                        fp.PostFilename = footingPoint.PostFilename;

                        //Set the Mounting Type
                        if(footingPoint.PostFilename.Contains("-SM"))
                        {
                            fp.MountingType = ActiveMountEnum.Surface;
                            footingPoint.MountingType = ActiveMountEnum.Surface;
                        }
                        else
                        {
                            fp.MountingType = ActiveMountEnum.Inground;
                            footingPoint.MountingType = ActiveMountEnum.Inground;
                        }
                    }


                    //Draws the coconut for Inground mounts, post footings, and Surface or Hybrid footings with a part number
                    if ((footingPoint.MountingType == ActiveMountEnum.Inground || footingPoint.FootingType.ToUpper() == "POSTFOOTING") ||
                        (footingPoint.MountingType == ActiveMountEnum.Surface && footingPoint.FootingType.ToUpper().Contains("EF") && footingPoint.SM_PartNumber != "None") ||
                        (footingPoint.MountingType == ActiveMountEnum.Hybrid && footingPoint.FootingType.ToUpper().Contains("EF") && footingPoint.SM_PartNumber != "None"))


                    {
                        // The point only reaches this branch if it passed the filter just above.
                        // That filter admits inground mounts and any POSTFOOTING. Surface and
                        // hybrid mounts pass only for footing types containing "EF" with a part
                        // number other than "None". Points that fail the filter are neither drawn
                        // nor recorded. This branch covers the six listed EF sizes and
                        // EVENTFOOTING, which all get the circle-and-wedges marker.
                        if (footingPoint.FootingType.ToUpper() == "EVENTFOOTING" ||
                            footingPoint.FootingType.ToUpper() == "EF12" ||
                            footingPoint.FootingType.ToUpper() == "EF18" ||
                            footingPoint.FootingType.ToUpper() == "EF24" ||
                            footingPoint.FootingType.ToUpper() == "EF30" ||
                            footingPoint.FootingType.ToUpper() == "EF36" ||
                            footingPoint.FootingType.ToUpper() == "EF44")
                        {

                            // point2 is where the marker is centred. It starts at the footing's
                            // own local point and may be moved below when EF12 footings are
                            // merged.
                            Point point2 = new Point(footingPoint.Point.X, footingPoint.Point.Y);
                            // Merging only applies to EF12 points on a surface-mount component.
                            // Here RoundedReplacesNonRounded also suppresses the circle and
                            // wedges, so only a crosshair is drawn.
                            if (RoundedReplacesNonRounded && footingPoint.FootingType.ToUpper() == "EF12" && component2D.ActiveMount == ActiveMountEnum.Surface)
                            {
                                // With three footings, the position moves only when the mixed flag
                                // is set. If the flag came purely from the one-EFO/two-EF12 count,
                                // each EF12 keeps its own position.
                                if (component2D.FootingPoints.Count != 2 && MixingRoundedAndNonRounded) //REplace Non Rounded with the only Rounded from a MIX of Rounded, NonRounded
                                {

                                    if (component2D.FootingPoints.Count == 3)
                                    {
                                        // This collects every EF12 point of the component,
                                        // including the current one. Despite the variable's name,
                                        // the filter is on EF12.
                                        List<FootingPoint> roundedFootingPoints = new List<FootingPoint>(); 
                                        foreach (FootingPoint footingPoint1 in component2D.FootingPoints)
                                            if (footingPoint1.FootingType.ToUpper()=="EF12")
                                                roundedFootingPoints.Add(footingPoint1);
                                        // The first two EF12 points set the X coordinate, and the
                                        // current point keeps its own Y. Example: EF12 points at X
                                        // 10 and X 30 give point2.X = 20 for each of them, so
                                        // their crosshairs overlap.
                                        if (roundedFootingPoints.Count >= 2)
                                        point2 = new Point(
                                            (roundedFootingPoints[0].Point.X + roundedFootingPoints[1].Point.X) / 2, 
                                            footingPoint.Point.Y);

                                    }
                                        
                                }
                                else if (MixingRoundedAndNonRounded) //Two footings: mark the point between them
                                    point2 = new Point((component2D.FootingPoints[0].Point.X + component2D.FootingPoints[1].Point.X) / 2, footingPoint.Point.Y);

                                // A point with part number "None" is dropped here after its
                                // position is worked out. It gets no marker and is not recorded,
                                // because the continue skips the list and dictionary updates at
                                // the end.
                                if (footingPoint.SM_PartNumber == "None")
                                    continue;
                            }
                            // drawCoconut is always true at this point, so in the two checks below
                            // only RoundedReplacesNonRounded decides whether the circle and wedges
                            // are drawn.
                            bool drawCoconut = true;

                            //Fill Coconut
                            if (!RoundedReplacesNonRounded && drawCoconut)
                            {
                                // The ellipse is positioned by its top-left Margin. Subtracting
                                // half its size centres it on point2; with size 5, a centre of
                                // (20, 8) gives a margin of (17.5, 5.5).
                                var fillCoconut = new Ellipse();
                                fillCoconut.Stroke = coconutBorderColor;
                                fillCoconut.StrokeThickness = 0.5;
                                fillCoconut.Width = ellipseSize;
                                fillCoconut.Height = ellipseSize;
                                fillCoconut.Tag = "TEMP";
                                fillCoconut.Fill = fillColor;
                                fillCoconut.Opacity = markingOpacity;
                                fillCoconut.Margin = new Thickness(point2.X - ellipseSize / 2, point2.Y - ellipseSize / 2, 0, 0);
                                fillCoconut.ToolTip = GetFootingInformation(footingPoint, component2D.Family);
                                // Surface footings whose description is "None" skip the circle.
                                // The crosshair below is still added for them.
                                if(!(footingPoint.MountingType == ActiveMountEnum.Surface && footingPoint.SM_Description == "None"))
                                    canvas.Children.Add(fillCoconut);
                            }

                            //H-Line
                            Line hLine = new Line();
                            // The crosshair is added whenever this branch is reached and not
                            // skipped, including merged EF12 points. Each arm reaches 3.5 units
                            // from the centre, so a centre at X 20 spans 16.5 to 23.5.
                            hLine.Stroke = coconutBorderColor;
                            hLine.StrokeThickness = 0.5;
                            hLine.X1 = point2.X - lnSize / 2 - 1;
                            hLine.Y1 = point2.Y;
                            hLine.X2 = point2.X + lnSize / 2 + 1;
                            hLine.Y2 = point2.Y;
                            hLine.Tag = "TEMP";
                            hLine.Opacity = markingOpacity;
                            canvas.Children.Add(hLine);

                            //V-Line
                            System.Windows.Shapes.Line vLine = new System.Windows.Shapes.Line();
                            vLine.Stroke = coconutBorderColor;
                            vLine.StrokeThickness = 0.5;
                            vLine.X1 = point2.X;
                            vLine.Y1 = point2.Y - lnSize / 2 - 1;
                            vLine.X2 = point2.X;
                            vLine.Y2 = point2.Y + lnSize / 2 + 1;
                            vLine.Tag = "TEMP";
                            vLine.Opacity = markingOpacity;
                            canvas.Children.Add(vLine);

                            // The circle and the two filled wedges together form the full marker.
                            // They are drawn only when no merging is in effect.
                            if (!RoundedReplacesNonRounded && drawCoconut)
                            {
                                // Coordinates are rounded to five decimals so the wedge tips match
                                // the polygon corners exactly.
                                double markingSize = lnSize / 2;
                                double X = Math.Round(point2.X, 5);
                                double Y = Math.Round(point2.Y, 5);

                                //Left Horizontal Arrow
                                Polygon arrow1 = new Polygon();
                                // The first wedge is a closed polygon: centre, 2.5 up, a shoulder
                                // at (-1.6, -1.6), 2.5 left, back to centre. It fills the
                                // upper-left quarter of the circle in the border colour.
                                arrow1.Stroke = removeArrowsColor;
                                arrow1.Fill = coconutBorderColor;

                                Point point01 = new Point(X, Y);
                                Point point02 = new Point(X, Math.Round(Y - markingSize, 5));

                                Point point03 = new Point(X - 1.6, Y - 1.6);
                                Point point04 = new Point(X - markingSize, Y);
                                Point point05 = new Point(X, Y);

                                PointCollection myPointCollection1 = new PointCollection();
                                myPointCollection1.Add(point01);
                                myPointCollection1.Add(point02);
                                myPointCollection1.Add(point03);
                                myPointCollection1.Add(point04);
                                myPointCollection1.Add(point05);
                                arrow1.Points = myPointCollection1;
                                arrow1.Tag = "TEMP";
                                arrow1.ToolTip = GetFootingInformation(footingPoint, component2D.Family);
                                if(!(footingPoint.MountingType==ActiveMountEnum.Surface && footingPoint.SM_Description == "None"))
                                    canvas.Children.Add(arrow1);

                                //Right Horizontal Arrow
                                Polygon arrow2 = new Polygon();
                                arrow2.Stroke = removeArrowsColor;
                                arrow2.Fill = coconutBorderColor;

                                // This is the mirror of the first wedge, going 2.5 down and 2.5
                                // right with a shoulder at (+1.6, +1.6). It fills the opposite,
                                // lower-right quarter.
                                Point point002 = new Point(X, Y);
                                Point point012 = new Point(X, Math.Round(Y + markingSize, 5));

                                Point point013 = new Point(X + 1.6, Y + 1.6);
                                Point point014 = new Point(X + markingSize, Y);
                                Point point015 = new Point(X, Y);

                                PointCollection myPointCollection12 = new PointCollection();
                                myPointCollection12.Add(point002);
                                myPointCollection12.Add(point012);
                                myPointCollection12.Add(point013);
                                myPointCollection12.Add(point014);
                                myPointCollection12.Add(point015);
                                arrow2.Points = myPointCollection12;
                                arrow2.Tag = "TEMP";
                                arrow2.ToolTip = GetFootingInformation(footingPoint, component2D.Family);
                                if (!(footingPoint.MountingType == ActiveMountEnum.Surface && footingPoint.SM_Description == "None"))
                                    canvas.Children.Add(arrow2);
                            }

                        }
                        else if (footingPoint.FootingType.ToUpper() == "EFO")
                        {
                            // EFO footings with no description or a zero quantity switch the
                            // shared border brush. This affects this marker and all later ones in
                            // the loop.
                            if (footingPoint.SM_Description == "None" || footingPoint.SM_Qty == "0")
                                coconutBorderColor = lineColorBrush;

                            if(component2D.ActiveMount == ActiveMountEnum.Inground)
                            {//Draw Rounded Rect Coconut
                                double Lx = Convert.ToDouble(footingPoint.FootingWidth);
                                double Ly = Convert.ToDouble(footingPoint.FootingLength);
                                double radiusArc = Ly / 2 - Lx / 2;
                                double roundness = Lx / 2;
                                double Rx = 0;
                                double Ry = 0;

                                // The four corners are centred on the local origin: the length
                                // runs along X and the width along Y. The corner arc is a third of
                                // the width and the outline is half transparent.
                                RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon { Stroke = coconutBorderColor, StrokeThickness = 0.5, Opacity = 0.5, ArcRoundness = Convert.ToDouble(footingPoint.FootingWidth) / 3, IsClosed = true };
                                roundedPolygon1.Points.Add(new Point(Rx - Convert.ToDouble(footingPoint.FootingLength) / 2, Ry - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                                roundedPolygon1.Points.Add(new Point(Rx + Convert.ToDouble(footingPoint.FootingLength) / 2, Ry - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                                roundedPolygon1.Points.Add(new Point(Rx + Convert.ToDouble(footingPoint.FootingLength) / 2, Ry + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                                roundedPolygon1.Points.Add(new Point(Rx - Convert.ToDouble(footingPoint.FootingLength) / 2, Ry + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                                try
                                {
                                    // The rotation is the negated FootingAngle. The outline is
                                    // centred on the local origin, which the Margin below places
                                    // at the footing point, so the rotation turns it about that
                                    // point. If the angle cannot be converted, the failure is
                                    // written to the console and the outline stays unrotated.
                                    double angle = (-1) * Convert.ToDouble(footingPoint.FootingAngle);
                                    roundedPolygon1.RenderTransform = new RotateTransform(angle);
                                }
                                catch
                                {
                                    Console.Write("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n");

                                }
                                roundedPolygon1.Tag = "TEMP";
                                roundedPolygon1.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                                roundedPolygon1.ToolTip = GetFootingInformation(footingPoint, component2D.Family);
                                canvas.Children.Add(roundedPolygon1);
                            }
                            

                            // A surface-mount EFO with quantity 2 in merged mode gets two
                            // crosshairs instead of one. Qty was already taken from SM_Qty for
                            // surface mounts.
                            if ((RoundedReplacesNonRounded && footingPoint.Qty == 2 && component2D.ActiveMount == ActiveMountEnum.Surface))
                            {
                                // The two centres are 4 units either side of the footing. Their
                                // arms are lnSize/2.5 + 1 = 3 long, so a footing at X 20 gives
                                // crosses spanning 13–19 and 21–27.
                                Point point3 = new Point(footingPoint.Point.X - 4, footingPoint.Point.Y);
                                Point point4 = new Point(footingPoint.Point.X + 4, footingPoint.Point.Y);

                                //H-Line
                                Line hLine1 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = point3.X - lnSize / 2.5 - 1, Y1 = point3.Y, X2 = point3.X + lnSize / 2.5 + 1, Y2 = point3.Y, Tag = "TEMP", Opacity = markingOpacity };
                                canvas.Children.Add(hLine1);

                                //V-Line
                                Line vLine1 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = point3.X, Y1 = point3.Y - lnSize / 2.5 - 1, X2 = point3.X, Y2 = point3.Y + lnSize / 2.5 + 1, Tag = "TEMP", Opacity = markingOpacity };
                                canvas.Children.Add(vLine1);

                                //H-Line
                                Line hLine2 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = point4.X - lnSize / 2.5 - 1, Y1 = point4.Y, X2 = point4.X + lnSize / 2.5 + 1, Y2 = point4.Y, Tag = "TEMP", Opacity = markingOpacity };
                                canvas.Children.Add(hLine2);

                                //V-Line
                                Line vLine2 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = point4.X, Y1 = point4.Y - lnSize / 2.5 - 1, X2 = point4.X, Y2 = point4.Y + lnSize / 2.5 + 1, Tag = "TEMP", Opacity = markingOpacity };
                                canvas.Children.Add(vLine2);
                            }
                            else
                            {
                                //H-Line
                                Line hLine = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X - lnSize / 2.5 - 1, Y1 = footingPoint.Point.Y, X2 = footingPoint.Point.X + lnSize / 2.5 + 1, Y2 = footingPoint.Point.Y, Tag = "TEMP", Opacity = markingOpacity };
                                // Every other EFO case gets a single cross with the shorter 3-unit
                                // arms. None of these EFO crosses carries a tooltip.
                                canvas.Children.Add(hLine);

                                //V-Line
                                Line vLine = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X, Y1 = footingPoint.Point.Y - lnSize / 2.5 - 1, X2 = footingPoint.Point.X, Y2 = footingPoint.Point.Y + lnSize / 2.5 + 1, Tag = "TEMP", Opacity = markingOpacity };
                                canvas.Children.Add(vLine);
                            }
                        }
                        else if (footingPoint.FootingType.ToUpper() == "EFR") //Rounded Footing!!
                        {
                            // EFR uses the same shared-brush switch as EFO, so it also affects
                            // later footings.
                            if (footingPoint.SM_Description == "None" || footingPoint.SM_Qty == "0")
                                coconutBorderColor = lineColorBrush;
                            double Lx = Convert.ToDouble(footingPoint.FootingWidth);
                            double Ly = Convert.ToDouble(footingPoint.FootingLength);
                            double radiusArc = Ly / 2 - Lx / 2;
                            double roundness = Lx / 2;
                            double Rx = 0;
                            double Ry = 0;

                            // Compared with EFO, this outline has a much smaller corner arc (0.1),
                            // a thicker stroke and full opacity. It is sized and rotated the same
                            // way.
                            RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon { Stroke = coconutBorderColor, StrokeThickness = 1 };
                            roundedPolygon1.ArcRoundness = .1;  // Arc of Rouned polygon
                            roundedPolygon1.IsClosed = true;
                            roundedPolygon1.Points.Add(new Point(Rx - Convert.ToDouble(footingPoint.FootingLength) / 2, Ry - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(Rx + Convert.ToDouble(footingPoint.FootingLength) / 2, Ry - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(Rx + Convert.ToDouble(footingPoint.FootingLength) / 2, Ry + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(Rx - Convert.ToDouble(footingPoint.FootingLength) / 2, Ry + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            try
                            {
                                double angle = (-1) * Convert.ToDouble(footingPoint.FootingAngle);
                                roundedPolygon1.RenderTransform = new RotateTransform(angle);
                            }
                            catch
                            {
                                Console.Write("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n");

                            }
                            roundedPolygon1.Tag = "TEMP";
                            roundedPolygon1.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                            roundedPolygon1.ToolTip = GetFootingInformation(footingPoint, component2D.Family);
                            // The outline is built for every EFR point but added to the canvas
                            // only for inground components. Other mounts get just the cross below.
                            if(component2D.ActiveMount == ActiveMountEnum.Inground)
                                canvas.Children.Add(roundedPolygon1);

                            //H-Line
                            Line hLine = new Line();
                            hLine.Stroke = coconutBorderColor;
                            hLine.StrokeThickness = 0.5;
                            // The arms are lnSize/2.5 + 1 = 3 units, shorter than the 3.5-unit
                            // arms of the circle-style markers.
                            hLine.X1 = footingPoint.Point.X - lnSize / 2.5 - 1;
                            hLine.Y1 = footingPoint.Point.Y;
                            hLine.X2 = footingPoint.Point.X + lnSize / 2.5 + 1;
                            hLine.Y2 = footingPoint.Point.Y;
                            hLine.Tag = "TEMP";
                            hLine.Opacity = markingOpacity;
                            canvas.Children.Add(hLine);

                            //V-Line
                            Line vLine = new Line();
                            vLine.Stroke = coconutBorderColor;
                            vLine.StrokeThickness = 0.5;
                            vLine.X1 = footingPoint.Point.X;
                            vLine.Y1 = footingPoint.Point.Y - lnSize / 2.5 - 1;
                            vLine.X2 = footingPoint.Point.X;
                            vLine.Y2 = footingPoint.Point.Y + lnSize / 2.5 + 1;
                            vLine.Tag = "TEMP";
                            vLine.Opacity = markingOpacity;
                            canvas.Children.Add(vLine);
                        }
                        else if (footingPoint.FootingType.ToUpper() == "POSTFOOTING")
                        {

                            // Central-marker style: an ellipse is drawn for non-post families. It
                            // gets four 1-unit ticks starting at the circle edge (2.5 to 3.5 from
                            // the centre), each carrying the footing tooltip.
                            if (footingCentralMarker)
                            {
                                if (!component2D.Family.ToUpper().Contains("POSTS"))
                                {
                                    //Fill Coconut
                                    Ellipse fillCoconut = new Ellipse { Stroke = coconutBorderColor, StrokeThickness = 0.5, Width = ellipseSize, Height = ellipseSize, Tag = "TEMP", Fill = fillColor, Opacity = lnOpacity, Margin = new Thickness(footingPoint.Point.X - ellipseSize / 2, footingPoint.Point.Y - ellipseSize / 2, 0, 0) };
                                    canvas.Children.Add(fillCoconut);
                                }

                                //H-Line
                                Line hLine = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X - lnSize / 2 - 1, Y1 = footingPoint.Point.Y, X2 = footingPoint.Point.X - lnSize / 2, Y2 = footingPoint.Point.Y, Tag = "TEMP", Opacity = lnOpacity, ToolTip = GetFootingInformation(footingPoint, component2D.Family) };
                                canvas.Children.Add(hLine);
                                Line hLine2 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X + lnSize / 2, Y1 = footingPoint.Point.Y, X2 = footingPoint.Point.X + lnSize / 2 + 1, Y2 = footingPoint.Point.Y, Tag = "TEMP", Opacity = lnOpacity, ToolTip = GetFootingInformation(footingPoint, component2D.Family) };
                                canvas.Children.Add(hLine2);
                                Line vLine = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X, Y1 = footingPoint.Point.Y - lnSize / 2 - 1, X2 = footingPoint.Point.X, Y2 = footingPoint.Point.Y - lnSize / 2, Tag = "TEMP", Opacity = lnOpacity, ToolTip = GetFootingInformation(footingPoint, component2D.Family) };
                                canvas.Children.Add(vLine);
                                Line vLine2 = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X, Y1 = footingPoint.Point.Y + lnSize / 2, X2 = footingPoint.Point.X, Y2 = footingPoint.Point.Y + lnSize / 2 + 1, Tag = "TEMP", Opacity = lnOpacity, ToolTip = GetFootingInformation(footingPoint, component2D.Family) };
                                canvas.Children.Add(vLine2);
                            }
                            else
                            {
                                // The default post-footing style groups its shapes in a nested
                                // canvas. That canvas is tagged "TEMP" as a whole, as well as each
                                // shape inside it, and is hit-testable. None of these shapes
                                // carries a tooltip.
                                Canvas canvasFooting = new Canvas { Tag = "TEMP", IsHitTestVisible = true };

                                //Fill Coconut
                                Ellipse fillCoconut = new Ellipse
                                {
                                    Stroke = coconutBorderColor,
                                    StrokeThickness = 0.5,
                                    Width = ellipseSize,
                                    Height = ellipseSize,
                                    Tag = "TEMP",
                                    Fill = fillColor,
                                    Opacity = markingOpacity,
                                    Margin = new Thickness(footingPoint.Point.X - ellipseSize / 2, footingPoint.Point.Y - ellipseSize / 2, 0, 0)
                                };
                                // The nested canvas has no offset of its own, so the children's
                                // margins and coordinates are the footing's local point, as in the
                                // other branches.
                                canvasFooting.Children.Add( fillCoconut);

                                //H-Line
                                Line hLine = new Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X - lnSize / 2 - 1, Y1 = footingPoint.Point.Y, X2 = footingPoint.Point.X + lnSize / 2 + 1, Y2 = footingPoint.Point.Y, Tag = "TEMP", Opacity = markingOpacity };
                                canvasFooting.Children.Add(hLine);

                                //V-Line
                                System.Windows.Shapes.Line vLine = new System.Windows.Shapes.Line { Stroke = coconutBorderColor, StrokeThickness = 0.5, X1 = footingPoint.Point.X, Y1 = footingPoint.Point.Y - lnSize / 2 - 1, X2 = footingPoint.Point.X, Y2 = footingPoint.Point.Y + lnSize / 2 + 1, Tag = "TEMP", Opacity = markingOpacity };
                                canvasFooting.Children.Add( vLine);

                                //Left Horizontal Arrow
                                
                                double markingSize = lnSize / 2;
                                double X = Math.Round(footingPoint.Point.X, 5);
                                double Y = Math.Round(footingPoint.Point.Y, 5);

                                Polygon arrow1 = new Polygon();
                                // Both stroke and fill are transparent, so the wedges take the
                                // same geometry as the event-footing wedges but are not visible.
                                arrow1.Stroke = removeArrowsColor;
                                arrow1.Fill = removeArrowsColor;

                                Point point01 = new Point(X, Y);
                                Point point02 = new Point(X, Math.Round(Y - markingSize, 5));

                                Point point03 = new Point(X - 1.6, Y - 1.6);
                                Point point04 = new Point(X - markingSize, Y);
                                Point point05 = new Point(X, Y);

                                PointCollection myPointCollection1 = new PointCollection();
                                myPointCollection1.Add(point01);
                                myPointCollection1.Add(point02);
                                myPointCollection1.Add(point03);
                                myPointCollection1.Add(point04);
                                myPointCollection1.Add(point05);
                                arrow1.Points = myPointCollection1;
                                arrow1.Tag = "TEMP";
                                canvasFooting.Children.Add( arrow1);

                                //Right Horizontal Arrow
                                Polygon arrow2 = new Polygon();
                                arrow2.Stroke = removeArrowsColor;
                                arrow2.Fill = removeArrowsColor;

                                Point point002 = new Point(X, Y);
                                Point point012 = new Point(X, Math.Round(Y + markingSize, 5));

                                Point point013 = new Point(X + 1.6, Y + 1.6);
                                Point point014 = new Point(X + markingSize, Y);
                                Point point015 = new Point(X, Y);

                                PointCollection myPointCollection12 = new PointCollection();
                                myPointCollection12.Add(point002);
                                myPointCollection12.Add(point012);
                                myPointCollection12.Add(point013);
                                myPointCollection12.Add(point014);
                                myPointCollection12.Add(point015);
                                arrow2.Points = myPointCollection12;
                                arrow2.Tag = "TEMP";
                                canvasFooting.Children.Add(arrow2);
                                // The group is added once, after all its children, so it appears
                                // above the shapes added earlier to the component canvas.
                                canvas.Children.Add(canvasFooting);
                            }
                        }


                        // _FootingPoints receives the mutated source point, which holds local
                        // coordinates. _FootingPointsList receives the page-space copy.
                        _FootingPoints.Add(footingPoint);
                        _FootingPointsList.Add(fp);

                        // The dictionary maps each component to its page-space copies. The first
                        // footing creates the list and later ones are appended to it.
                        if (!_FootingPointsDictionary.ContainsKey(component2D))
                        {
                            _FootingPointsDictionary.Add(component2D, new List<FootingPoint> { fp });
                        }
                        else
                            _FootingPointsDictionary[component2D].Add(fp);
                    }
                }
            }
        }
    }
}
