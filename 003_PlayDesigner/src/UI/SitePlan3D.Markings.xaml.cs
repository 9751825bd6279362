/*
 * Draws temporary plan markings for one component onto that component's own canvas and records
 * where its footings land on the site. Mate points get blue numbered pointers and attachment
 * points get red outline pointers. Each footing point gets a symbol chosen by its footing type,
 * and every added element carries the Tag "TEMP". For each footing point that is not skipped, a
 * new FootingPoint record is built with a fresh ID, a site-canvas position and a WorldPoint, then
 * appended to _FootingPointsDictionary under the structure; the component's own footing point goes
 * into _FootingPoints. The method also writes back into the component's footing points (structure
 * link, mounting type, position, post height), so later calls see those changes.
 */
using MathHelper;
using PlayDesigner.Data_Structures;
using PlayDesigner.SQL;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan3D.xaml
    /// </summary>
    public partial class SitePlan3D : Window
    {
        /// <summary>
        /// Structure2D is the owning structure: its canvas receives the debug crosses, and it is
        /// the back-reference and dictionary key for every footing record. component2D supplies the
        /// canvas that all other markings go on. With FootingsOnly true, mate and attachment
        /// markers are skipped, and a component with no footing points returns at once.
        /// footingcount is an int passed by value, so footing numbers in this call run from
        /// footingcount + 1 upward and the caller's variable is not advanced.
        /// </summary>
        public void CreateMarkings(Data_Structures.Component2D Structure2D, Component2D component2D, bool FootingsOnly, int footingcount)
        {
            Point ComponentPosition = component2D.Position;
            Point ComponentInsertionPoint = component2D.InsertionPoint;
            double CompRotation = component2D.Rotation;
            // Returning here also skips the post dimming below, so a post family drawn
            // footings-only with no footing points keeps its full opacity.
            if ((FootingsOnly == true) && component2D.FootingPoints.Count == 0) return;

            // Local switch read only by the post-location block near the end of the method.
            bool showFootings = false; // ---> Display/Hide ALL Footings
            // Sizes are in units of the component canvas: footingSymbol is the diameter of the
            // circular markers, and footingSymbol_Pointer is the diameter of the white ring drawn
            // around each mate marker.
            double footingSymbol = 5; // ---> Default = 5
            double footingSymbol_Pointer = 5.8; // --> Default = 5.8 -> This is the red pointer above the footing symbol
            // Sets how far the crosshair arms reach: half of it plus 1 each side of the centre for
            // event and post footings, and a fifth less plus 1 for EFO and EFR footings.
            double footingSymbol_BoundryBox = 5; // --> Default = 5
            double footingOpacity = 0.8; // --> Default = 0.8
            // postPoint and postInner shape the mate pointer triangle before rotation: a base from
            // x = -1.5 to 1.5 at y = 2 and a tip at y = 6.
            double postPoint = 6; // Default 6
            double postInner = 3; //Default = 3

            // Invisible footings
            Brush pointGray_Color = Brushes.Black;
            // The gray, light-gray and green brushes are all Black, so the colour switches in the
            // footing branches change which variable is used but not what is drawn.
            Brush pointLightGray_Color = Brushes.Black;
            Brush pointGreen_Color = Brushes.Black;
            Brush pointWhite_Color = Brushes.White;
            // Transparent brush used for the wedge outlines and for both stroke and fill of the
            // post-footing wedges, which keeps those shapes in the tree but unseen.
            Brush pointInvisible_Color = Brushes.Transparent;

            // Markings are drawn only when the component's Content is a Canvas; otherwise the
            // whole body is skipped, including the footing records and the layout update.
            Canvas structure2D_Canvas = component2D.Content as Canvas;

            // Post families are faded to 30% before any markings are added, so only the
            // component's existing drawing is dimmed and the markers added later keep their own
            // opacity.
            if (structure2D_Canvas != null && (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("POST INSERTABLE")))
            {
                foreach (UIElement element in structure2D_Canvas.Children)
                {             
                    element.Opacity = 0.30;
                }
            }
            
            if (structure2D_Canvas != null)
            {
                // Running 1-based number shown in each mate marker and its tooltip; attachment
                // points advance it too.
                int matepointCount = 1;

                if (FootingsOnly == false)
                {
                    // Mate markers are built one mate point at a time, in list order, so the
                    // numbers follow the order of component2D.MatePoints.
                    if (component2D.MatePoints.Count > 0)
                    {
                        foreach (MatePoint mp in component2D.MatePoints)
                        {
                            // Plan angle of the mate's direction vector, handed to
                            // RotateTransform, which takes degrees, to turn the pointer.
                            double matePointAngleinPlan = Trigonometry.VectorToAngle(mp.Vector);

                            // All four mate-marker blocks repeat the same family test: families
                            // containing POSTS, or exactly POST INSERTABLE, get no mate markers.
                            // They run in order, so the circle, pointer, number and ring stack in
                            // that z-order.
                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Location circle only
                                Ellipse mate_location = new Ellipse();
                                mate_location.Stroke = Brushes.DeepSkyBlue;
                                mate_location.StrokeThickness = 0.5;
                                mate_location.Width = footingSymbol;
                                mate_location.Height = footingSymbol;
                                mate_location.Fill = Brushes.DeepSkyBlue;
                                mate_location.Opacity = footingOpacity;
                                // Offsets the circle by half its diameter so it is centred on the
                                // mate point: a mate at (10, 20) gives an offset of (7.5, 17.5).
                                TranslateTransform translateTransform = new TranslateTransform();
                                translateTransform.X = mp.Point.X - (footingSymbol / 2);
                                translateTransform.Y = mp.Point.Y - (footingSymbol / 2);
                                mate_location.RenderTransform = translateTransform;
                                mate_location.Tag = "TEMP";
                                structure2D_Canvas.Children.Add(mate_location);
                            }

                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Create Post point using polyline
                                Polygon pt = new Polygon();
                                pt.Stroke = Brushes.DeepSkyBlue;
                                pt.Fill = Brushes.DeepSkyBlue;
                                // Tooltip shows the running number and the mate type, for example
                                // "(3) " followed by the MateType value.
                                pt.ToolTip = string.Format("({0}) {1}", matepointCount.ToString(), mp.MateType);
                                pt.StrokeThickness = 0.5;
                                // Triangle in local space pointing along +Y, with its base 2 units
                                // from the origin so the tip stands clear of the mate point.
                                Point p1 = new Point(-(postInner / 2), 2);
                                Point p2 = new Point((postInner / 2), 2);
                                Point p3 = new Point(0, postPoint);
                                PointCollection myPointCollection = new PointCollection();
                                myPointCollection.Add(p1);
                                myPointCollection.Add(p2);
                                myPointCollection.Add(p3);
                                pt.Points = myPointCollection;
                                pt.Opacity = footingOpacity;
                                pt.Tag = "TEMP";

                                // The triangle sits in its own canvas so the translate-and-rotate
                                // group applies to the pointer alone and not to the component
                                // canvas.
                                Canvas clone = new Canvas();
                                clone.Tag = "TEMP";
                                clone.Children.Add(pt);

                                // The translation is applied first and the rotation second, about
                                // the mate point itself. The triangle's origin therefore lands on
                                // the mate point, and the tip at local (0, 6) swings around it by
                                // the mate angle.
                                TransformGroup myTransforGrp = new TransformGroup();
                                TranslateTransform translateTransform = new TranslateTransform();
                                translateTransform.X = mp.Point.X;
                                translateTransform.Y = mp.Point.Y;
                                myTransforGrp.Children.Add(translateTransform);
                                RotateTransform rotateTransform = new RotateTransform(matePointAngleinPlan);
                                rotateTransform.CenterX = mp.Point.X;
                                rotateTransform.CenterY = mp.Point.Y;
                                myTransforGrp.Children.Add(rotateTransform);
                                clone.RenderTransform = myTransforGrp;
                                structure2D_Canvas.Children.Add(clone);
                            }

                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Post Number
                                TextBlock number = new TextBlock();
                                // The same counter value as in the pointer tooltip, so the digit
                                // on the plan matches the tooltip number.
                                number.Text = matepointCount.ToString();
                                number.Foreground = Brushes.White;
                                number.FontSize = 4;
                                number.Tag = "TEMP";
                                number.Opacity = footingOpacity;
                                TranslateTransform translateTransform = new TranslateTransform();
                                // Fixed offset of (-1, -2.7) that puts a single size-4 digit
                                // roughly over the centre of the filled circle; it does not depend
                                // on the text, so longer numbers extend further right.
                                translateTransform.X = mp.Point.X - 1;
                                translateTransform.Y = mp.Point.Y - 2.7;
                                number.RenderTransform = translateTransform;
                                structure2D_Canvas.Children.Add(number);
                            }

                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Post point insertion circle only
                                Ellipse mate_cirlce = new Ellipse();
                                mate_cirlce.Stroke = Brushes.White;
                                mate_cirlce.StrokeThickness = 0.5;
                                mate_cirlce.Width = footingSymbol_Pointer;
                                mate_cirlce.Height = footingSymbol_Pointer;
                                mate_cirlce.Tag = "TEMP";
                                mate_cirlce.Opacity = footingOpacity;
                                TranslateTransform translateTransform = new TranslateTransform();
                                // Ring of diameter 5.8 offset by 3.0 from the mate point: for a
                                // mate at (10, 20) it spans x 7.0 to 12.8, centred at 9.9, so it
                                // rings the 5-unit circle with a slight shift.
                                translateTransform.X = mp.Point.X - (footingSymbol / 2) - 0.5;
                                translateTransform.Y = mp.Point.Y - (footingSymbol / 2) - 0.5;
                                mate_cirlce.RenderTransform = translateTransform;
                                structure2D_Canvas.Children.Add(mate_cirlce);
                            }

                            // Advanced once per mate point whether or not any marker was drawn, so
                            // numbering stays tied to the list position.
                            matepointCount++;
                        }
                    }

                    // Add Attachment symbols
                    if (component2D.HasAttachments == true)
                    {
                        // Attachment points are marked only when component2D.HasAttachments is
                        // true, and only for the same non-post families as the mate markers.
                        foreach (AttachmentPoint att in component2D.AttachmentPoints)
                        {
                            // Angle of the attachment's direction vector, used the same way as the
                            // mate angle above.
                            double pointAngleinPlan = Trigonometry.VectorToAngle(att.Vector);

                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Create Post point using polyline
                                Polygon pt = new Polygon();
                                pt.Stroke = Brushes.Red;
                                pt.Fill = Brushes.Transparent;
                                pt.StrokeThickness = 0.5;
                                // Attachment pointer is an outline-only red triangle, larger than
                                // the mate pointer: base from -2 to 2 at y = 2, tip at y = 7.
                                Point p0 = new Point(-2, 2);
                                Point p1 = new Point(2, 2);
                                Point p2 = new Point(0, 7);
                                PointCollection myPointCollection = new PointCollection();
                                myPointCollection.Add(p0);
                                myPointCollection.Add(p1);
                                myPointCollection.Add(p2);
                                pt.Points = myPointCollection;
                                pt.Opacity = footingOpacity;
                                pt.Tag = "TEMP";

                                Canvas clone = new Canvas();
                                clone.Tag = "TEMP";
                                clone.Children.Add(pt);

                                // Same translate-then-rotate order as the mate pointer, around the
                                // attachment's Position rather than a Point.
                                TransformGroup myTransforGrp = new TransformGroup();
                                TranslateTransform translateTransform = new TranslateTransform();
                                translateTransform.X = att.Position.X;
                                translateTransform.Y = att.Position.Y;
                                myTransforGrp.Children.Add(translateTransform);
                                RotateTransform rotateTransform = new RotateTransform(pointAngleinPlan);
                                rotateTransform.CenterX = att.Position.X;
                                rotateTransform.CenterY = att.Position.Y;
                                myTransforGrp.Children.Add(rotateTransform);
                                clone.RenderTransform = myTransforGrp;

                                // ZIndex -100 puts the attachment pointer behind the component's
                                // own drawing and behind the mate markers, which keep the default
                                // ZIndex of 0.
                                Canvas.SetZIndex(clone, -100);
                                structure2D_Canvas.Children.Add(clone);
                            }

                            matepointCount++;
                        }
                    }


                }

                // Counts event footings with the matching surface-mount part number across the
                // whole loop; once it is non-zero, later event footings are no longer switched to
                // the gray brush.
                int greenPointCounter = 0;
                // Every footing point of the component gets the structure back-reference first,
                // including points that the loop below then skips.
                for (int i = 0; i < component2D.FootingPoints.Count; i++)
                {
                    component2D.FootingPoints[i].Structure2D = Structure2D;
                }

                // Each footing point is, in turn, possibly switched to a surface mount, located on
                // the site, turned into a new record, drawn by type and finally stored in both
                // collections.
                foreach (FootingPoint mp in component2D.FootingPoints)
                {
                    #region SURFACE MOUNT USAGE

                    //*******************************************************************************************************
                    // *** 9/19/22 *** Added to Switch Surface Mount Usage [Default = ANCHOR_FOOTINGS] ***

                    //This is for Component2Ds that want to Switch to Surface Mount
                    if (component2D.ActiveMount == ActiveMountEnum.SURFACE_MOUNTS && mp.MountingType == ActiveMountEnum.ANCHOR_FOOTINGS)
                    {
                        // Only non-post footings that have a surface-mount part number are
                        // candidates for the switch; the outer test limits this to surface-mounted
                        // components whose point is still an anchor footing.
                        if (mp.FootingType != "PostFooting" && mp.SM_PartNumber != string.Empty)
                        {
                            // A quantity of "0" means the point is skipped entirely by continue:
                            // it gets no symbol, no record, no footing number and no entry in
                            // either collection.
                            if (mp.SM_Qty != "0")
                            {
                                // The switch is written back to the component's own footing point,
                                // so on a later call the outer ANCHOR_FOOTINGS test no longer
                                // matches and this block, including the re-centring, does not run
                                // again.
                                mp.MountingType = ActiveMountEnum.SURFACE_MOUNTS;

                                bool HDPE_KickPlate = false;
                                if (component2D.FootingPoints.Count == 2)
                                {
                                    // HDPE_KickPlate holds only for exactly two footing points
                                    // where one has SM_Qty "1" and the other "0"; any other
                                    // quantity, such as "2", never qualifies.
                                    HDPE_KickPlate = ((component2D.FootingPoints[0].SM_Qty == "1" && component2D.FootingPoints[1].SM_Qty == "0") ||
                                    (component2D.FootingPoints[0].SM_Qty == "0" && component2D.FootingPoints[1].SM_Qty == "1"));
                                }

                                // In that case the current point, whose quantity is not "0", moves
                                // to the midpoint of the pair. This happens only when the two
                                // points line up horizontally or vertically; a diagonal pair keeps
                                // its positions.
                                if (component2D.FootingPoints.Count == 2 && HDPE_KickPlate)
                                {
                                    Point point1 = component2D.FootingPoints[0].Point;
                                    Point point2 = component2D.FootingPoints[1].Point;

                                    if (point1.X != point2.X && point1.Y == point2.Y)
                                    {
                                        double max = Math.Max(point1.X, point2.X);
                                        double min = Math.Min(point1.X, point2.X);
                                        double distance = max - min;
                                        double middle = Math.Min(point1.X, point2.X);
                                        // Example: x values 10 and 30 on y = 20 give distance 20
                                        // and centre 10 + 10 = 20, so mp.Point becomes (20, 20).
                                        double center = (middle + distance / 2);
                                        // Because mp.Point itself changes, the drawn symbol, the
                                        // site position and the record below all use the midpoint,
                                        // and the component keeps it for later calls.
                                        mp.Point = new Point(center, point1.Y);
                                    }
                                    else if (point1.X == point2.X && point1.Y != point2.Y)
                                    {
                                        double max = Math.Max(point1.Y, point2.Y);
                                        double min = Math.Min(point1.Y, point2.Y);
                                        double distance = max - min;
                                        double middle = min;
                                        double center = (middle + distance / 2);
                                        mp.Point = new Point(point1.X, center);
                                    }
                                }
                            }
                            else
                                continue;
                        }
                    }
                    //*******************************************************************************************************

                    #endregion

                    System.Windows.Point rotatedPoint;

                    // Footing position on the site canvas: the component-local point is offset by
                    // CanvasTopLeft. When the component is rotated, the point is also passed to
                    // Trigonometry.Orbit with the component Position as centre and its Rotation as
                    // angle.
                    if (component2D.Rotation != 0)
                    {
                        Point p = new Point(component2D.CanvasTopLeft.X + mp.Point.X, component2D.CanvasTopLeft.Y + mp.Point.Y);
                        rotatedPoint = Trigonometry.Orbit(p, component2D.Position, component2D.Rotation);
                    }
                    else
                    {
                        rotatedPoint = new Point(component2D.CanvasTopLeft.X + mp.Point.X, component2D.CanvasTopLeft.Y + mp.Point.Y);
                    }

                    Point footing = new Point(rotatedPoint.X, rotatedPoint.Y);

                    FootingPoint FootingPoint;
                    bool isSurfaceMount = false;

                    // One new record per drawn footing. Its Guid is fresh on every call, so
                    // repeated calls for the same component produce records with different IDs. It
                    // copies the geometry fields and the MountingType as they stand after the
                    // surface-mount step.
                    FootingPoint = new FootingPoint
                    {
                        ID = Guid.NewGuid(),
                        FootingNum = footingcount + 1,
                        Structure2D = Structure2D,
                        FootingAngle = mp.FootingAngle,
                        FootingWidth = mp.FootingWidth,
                        FootingLength = mp.FootingLength,
                        FootingDepth = mp.FootingDepth,
                        FootingType = mp.FootingType,
                        Filename = component2D.FileName,
                        MountingType = mp.MountingType
                    };

                    // Advances the local counter so the next footing in this call gets the next
                    // number.
                    footingcount++;

                    if (isSurfaceMount)
                    {
                        FootingPoint.Point = new Point(footing.X + ComponentPosition.X, footing.Y + ComponentPosition.Y);
                        FootingPoint.WorldPoint = PlayDesigner.Utilities.Utilities.GetPointRelativeTo(Structure2D, FootingPoint.Point, SitePlan2D);
                    }
                    else
                    {
                        // Point holds the site-canvas position from above, and WorldPoint converts
                        // it through Utilities.GetPointRelativeTo with the structure and
                        // SitePlan2D.
                        FootingPoint.Point = new Point(footing.X, footing.Y);
                        FootingPoint.WorldPoint = PlayDesigner.Utilities.Utilities.GetPointRelativeTo(Structure2D, FootingPoint.Point, SitePlan2D);
                    }

                    // For post families, the post height is read from the component's file name
                    // and stored on both the component's footing point and the new record,
                    // together with that file name.
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                    {
                        mp.PostHeight = Convert.ToDouble(Utilities.Utilities.GetPostHeightfromFilename(component2D.FileName, false));
                        mp.PostFilename = component2D.FileName;
                        FootingPoint.PostHeight = mp.PostHeight;
                        FootingPoint.PostFilename = mp.PostFilename;
                    }

                    //*******************************************************************************************************
                    // *** 9/19/22 *** Added this Attempt to Switch Component2Ds to Surface Mounts  ***
                    if (mp.FootingType != "PostFooting" && (component2D.MountingType.ToUpper() == "SURFACE_MOUNT" || component2D.ActiveMount == ActiveMountEnum.SURFACE_MOUNTS))
                    {
                        // Surface-mount details go to the record for every non-post footing when
                        // the component is surface mounted, by its MountingType text or its
                        // ActiveMount. The record's MountingType then becomes the component's
                        // ActiveMount, replacing the value copied in the initializer.
                        FootingPoint.MountingType = component2D.ActiveMount;
                        FootingPoint.SM_PartNumber = mp.SM_PartNumber;
                        FootingPoint.SM_Qty = mp.SM_Qty;
                    }
                    //*******************************************************************************************************

                    if (CreateCrossHairs == true)
                    {
                        // When CreateCrossHairs is set, two crosses go on the structure's canvas:
                        // dark red at the computed site point and blue at the record's Point.
                        // Post-cap families get none.
                        if (component2D.Family.ToUpper().Contains("POST CAPS"))
                        {
                            //Do nothing! 
                        }
                        else
                        {
                            CreateCrossInCanvas(footing, Structure2D.Content as Canvas, Brushes.DarkRed, "TEMP");

                            CreateCrossInCanvas(FootingPoint.Point, Structure2D.Content as Canvas, Brushes.Blue, "TEMP");
                        }
                    }

                    // Event footings are EVENTFOOTING and EF12, EF18, EF24, EF30, EF36 and EF44,
                    // compared case-insensitively. They get a circle, a crosshair and two filled
                    // quarter wedges.
                    if (mp.FootingType.ToUpper() == "EVENTFOOTING" || mp.FootingType.ToUpper() == "EF12" ||
                       mp.FootingType.ToUpper() == "EF18" ||
                       mp.FootingType.ToUpper() == "EF24" ||
                       mp.FootingType.ToUpper() == "EF30" ||
                       mp.FootingType.ToUpper() == "EF36" || mp.FootingType.ToUpper() == "EF44")
                    {
                        // Sizes other than EVENTFOOTING and EF12 switch to the green brush.
                        // Because pointLightGray_Color is declared outside the loop, this switch
                        // also carries to every later footing in this call.
                        if (mp.FootingType.ToUpper() != "EVENTFOOTING" && mp.FootingType.ToUpper() != "EF12") pointLightGray_Color = pointGreen_Color;

                        // The part number is compared exactly, with no case folding.
                        if (mp.SM_PartNumber == "FS-1702-4-DS-SM") greenPointCounter++;

                        // Switches to the gray brush for a footing with no surface mount, but only
                        // while no matching part number has been counted yet in this call.
                        if (greenPointCounter == 0 && (mp.SM_Description == "None" || mp.SM_Qty == "0")) pointLightGray_Color = pointGray_Color;

                        // Location circle only
                        Ellipse mate_location = new Ellipse();
                        mate_location.Stroke = pointLightGray_Color;
                        mate_location.StrokeThickness = 0.5;
                        mate_location.Width = footingSymbol;
                        mate_location.Height = footingSymbol;
                        mate_location.Tag = "TEMP";
                        mate_location.Fill = pointWhite_Color;
                        mate_location.Opacity = footingOpacity;
                        // Event and post footing symbols are placed by Margin in the component's
                        // own coordinates, centred on mp.Point, unlike the record, which uses the
                        // site point.
                        mate_location.Margin = new Thickness(mp.Point.X - footingSymbol / 2, mp.Point.Y - footingSymbol / 2, 0, 0);
                        // The same footing tooltip is attached to the circle and to both wedges,
                        // so hovering any filled part shows it.
                        mate_location.ToolTip = GetFootingInformation(mp, component2D.Family);

                        structure2D_Canvas.Children.Add(mate_location);

                        Line hLine = new Line();
                        hLine.Stroke = pointLightGray_Color;
                        hLine.StrokeThickness = 0.5;
                        // Crosshair arms reach half the boundary box plus 1 each way: with 5, from
                        // X - 3.5 to X + 3.5, a little past the circle's 2.5 radius.
                        hLine.X1 = mp.Point.X - footingSymbol_BoundryBox / 2 - 1;
                        hLine.Y1 = mp.Point.Y;
                        hLine.X2 = mp.Point.X + footingSymbol_BoundryBox / 2 + 1;
                        hLine.Y2 = mp.Point.Y;
                        hLine.Tag = "TEMP";
                        hLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(hLine);

                        Line vLine = new Line();
                        vLine.Stroke = pointLightGray_Color;
                        vLine.StrokeThickness = 0.5;
                        vLine.X1 = mp.Point.X;
                        vLine.Y1 = mp.Point.Y - footingSymbol_BoundryBox / 2 - 1;
                        vLine.X2 = mp.Point.X;
                        vLine.Y2 = mp.Point.Y + footingSymbol_BoundryBox / 2 + 1;
                        vLine.Tag = "TEMP";
                        vLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(vLine);

                        // black 1/4 remove
                        double pointerDistance = footingSymbol_BoundryBox / 2;
                        // The centre is rounded to 5 decimal places, and both wedges are built
                        // from these rounded values.
                        double footingSymbol1 = Math.Round(mp.Point.X, 5);
                        double footingSymbol2 = Math.Round(mp.Point.Y, 5);

                        Polygon pt1 = new Polygon();
                        pt1.Stroke = pointInvisible_Color;
                        pt1.Fill = pointLightGray_Color;

                        // Upper-left quarter wedge, closed back at the centre. For a centre at
                        // (10, 20) its points are (10, 20), (10, 17.5), (8.4, 18.4), (7.5, 20) and
                        // (10, 20); the middle vertex lies just inside the 2.5 radius.
                        Point p1 = new Point(footingSymbol1, footingSymbol2);
                        Point p2 = new Point(footingSymbol1, Math.Round(footingSymbol2 - pointerDistance, 5));
                        Point p3 = new Point(footingSymbol1 - 1.6, footingSymbol2 - 1.6);
                        Point p4 = new Point(footingSymbol1 - pointerDistance, footingSymbol2);
                        Point p5 = new Point(footingSymbol1, footingSymbol2);
                        PointCollection myPointCollection = new PointCollection();
                        myPointCollection.Add(p1);
                        myPointCollection.Add(p2);
                        myPointCollection.Add(p3);
                        myPointCollection.Add(p4);
                        myPointCollection.Add(p5);
                        pt1.Points = myPointCollection;
                        pt1.Tag = "TEMP";
                        pt1.ToolTip = GetFootingInformation(mp, component2D.Family);
                        structure2D_Canvas.Children.Add(pt1);

                        Polygon pt2 = new Polygon();
                        pt2.Stroke = pointInvisible_Color;
                        pt2.Fill = pointLightGray_Color;

                        // Mirror wedge in the lower-right quarter, so the circle shows two
                        // opposite filled quarters.
                        Point q1 = new Point(footingSymbol1, footingSymbol2);
                        Point q2 = new Point(footingSymbol1, Math.Round(footingSymbol2 + pointerDistance, 5));
                        Point q3 = new Point(footingSymbol1 + 1.6, footingSymbol2 + 1.6);
                        Point q4 = new Point(footingSymbol1 + pointerDistance, footingSymbol2);
                        Point q5 = new Point(footingSymbol1, footingSymbol2);
                        PointCollection myPointCollection1 = new PointCollection();
                        myPointCollection1.Add(q1);
                        myPointCollection1.Add(q2);
                        myPointCollection1.Add(q3);
                        myPointCollection1.Add(q4);
                        myPointCollection1.Add(q5);
                        pt2.Points = myPointCollection1;
                        pt2.Tag = "TEMP";
                        pt2.ToolTip = GetFootingInformation(mp, component2D.Family);
                        structure2D_Canvas.Children.Add(pt2);
                    }
                    else if (mp.FootingType.ToUpper() == "EFO")
                    {
                        // EFO footings take the gray brush when they have no surface mount; unlike
                        // the event branch, this does not depend on the part-number counter.
                        if (mp.SM_Description == "None" || mp.SM_Qty == "0") pointLightGray_Color = pointGray_Color;


                        double localWidth = Convert.ToDouble(mp.FootingWidth);
                        double localLength = Convert.ToDouble(mp.FootingLength);
                        double pointOneX = (localLength / 2) - (localWidth / 2);
                        double pointOneY = localWidth / 2;
                        /*in plane coordinates*/
                        double localX = 0;
                        double localY = 0;

                        // Rounded outline of the footing's actual length by width, at half
                        // opacity, with corner roundness set to one third of the width.
                        var roundedPolygon1 = new RoundedCornersPolygon
                        {
                            Stroke = pointLightGray_Color,
                            StrokeThickness = 0.5,
                            Opacity = .50,
                            ArcRoundness = Convert.ToDouble(mp.FootingWidth) / 3,
                            IsClosed = true
                        };

                        // Corners are centred on the origin: length 12 and width 6 give (-6, -3),
                        // (6, -3), (6, 3) and (-6, 3).
                        roundedPolygon1.Points.Add(new Point(localX - Convert.ToDouble(mp.FootingLength) / 2, localY - Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX + Convert.ToDouble(mp.FootingLength) / 2, localY - Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX + Convert.ToDouble(mp.FootingLength) / 2, localY + Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX - Convert.ToDouble(mp.FootingLength) / 2, localY + Convert.ToDouble(mp.FootingWidth) / 2));

                        try
                        {
                            // The RotateTransform has no centre set, so the outline turns about
                            // its own origin, which becomes the footing centre once Margin moves
                            // it to mp.Point. The angle is negated, so a FootingAngle of 30 gives
                            // -30 degrees.
                            double angle = -1 * Convert.ToDouble(mp.FootingAngle);
                            roundedPolygon1.RenderTransform = new RotateTransform(angle);
                        }
                        catch
                        {
                            // If the angle cannot be converted, the outline stays unrotated, a
                            // message is written to the console and drawing continues.
                            Console.Write(String.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                        }



                        roundedPolygon1.Tag = "TEMP";
                        // Margin places the outline's origin, and so its centre, at the rounded
                        // footing point.
                        roundedPolygon1.Margin = new Thickness(Math.Round(mp.Point.X, 5), Math.Round(mp.Point.Y, 5), 0, 0);
                        roundedPolygon1.ToolTip = GetFootingInformation(mp, component2D.Family);
                        structure2D_Canvas.Children.Add(roundedPolygon1);

                        Line hLine = new Line();
                        hLine.Stroke = pointLightGray_Color;
                        hLine.StrokeThickness = 0.5;
                        // EFO and EFR crosshairs are shorter: 5 / 2.5 + 1 = 3 units each way
                        // instead of 3.5.
                        hLine.X1 = mp.Point.X - footingSymbol_BoundryBox / 2.5 - 1;
                        hLine.Y1 = mp.Point.Y;
                        hLine.X2 = mp.Point.X + footingSymbol_BoundryBox / 2.5 + 1;
                        hLine.Y2 = mp.Point.Y;
                        hLine.Tag = "TEMP";
                        hLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(hLine);

                        Line vLine = new Line();
                        vLine.Stroke = pointLightGray_Color;
                        vLine.StrokeThickness = 0.5;
                        vLine.X1 = mp.Point.X;
                        vLine.Y1 = mp.Point.Y - footingSymbol_BoundryBox / 2.5 - 1;
                        vLine.X2 = mp.Point.X;
                        vLine.Y2 = mp.Point.Y + footingSymbol_BoundryBox / 2.5 + 1;
                        vLine.Tag = "TEMP";
                        vLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(vLine);
                    }
                    else if (mp.FootingType.ToUpper() == "EFR")
                    {
                        // EFR uses the same brush rule as EFO.
                        if (mp.SM_Description == "None" || mp.SM_Qty == "0") pointLightGray_Color = pointGray_Color;

                        double localWidth = Convert.ToDouble(mp.FootingWidth);
                        double localLength = Convert.ToDouble(mp.FootingLength);
                        double pointOneX = (localLength / 2) - (localWidth / 2);
                        double pointOneY = localWidth / 2;
                        /*in plane coordinates*/
                        double localX = 0;
                        double localY = 0;


                        // EFR outline is the same rectangle as EFO but with nearly square corners
                        // and stroke 1, and with no opacity set, so it draws at full opacity.
                        var roundedPolygon1 = new RoundedCornersPolygon
                        {
                            Stroke = pointLightGray_Color,
                            StrokeThickness = 1,
                            ArcRoundness = 0.1,
                            IsClosed = true
                        };

                        // Same origin-centred corners as the EFO outline, built from the footing's
                        // length and width.
                        roundedPolygon1.Points.Add(new Point(localX - Convert.ToDouble(mp.FootingLength) / 2, localY - Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX + Convert.ToDouble(mp.FootingLength) / 2, localY - Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX + Convert.ToDouble(mp.FootingLength) / 2, localY + Convert.ToDouble(mp.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(localX - Convert.ToDouble(mp.FootingLength) / 2, localY + Convert.ToDouble(mp.FootingWidth) / 2));

                        try
                        {
                            // Same negated, origin-centred rotation as EFO, with the same console
                            // fallback if the conversion fails.
                            double angle = -1 * Convert.ToDouble(mp.FootingAngle);
                            roundedPolygon1.RenderTransform = new RotateTransform(angle);
                        }
                        catch
                        {
                            Console.Write(String.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                        }


                        roundedPolygon1.Tag = "TEMP";
                        roundedPolygon1.Margin = new Thickness(Math.Round(mp.Point.X, 5), Math.Round(mp.Point.Y, 5), 0, 0);
                        roundedPolygon1.ToolTip = GetFootingInformation(mp, component2D.Family);
                        structure2D_Canvas.Children.Add(roundedPolygon1);

                        Line hLine = new Line();
                        hLine.Stroke = pointLightGray_Color;
                        hLine.StrokeThickness = 0.5;
                        // Same shortened 3-unit crosshair arms as EFO.
                        hLine.X1 = mp.Point.X - footingSymbol_BoundryBox / 2.5 - 1;
                        hLine.Y1 = mp.Point.Y;
                        hLine.X2 = mp.Point.X + footingSymbol_BoundryBox / 2.5 + 1;
                        hLine.Y2 = mp.Point.Y;
                        hLine.Tag = "TEMP";
                        hLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(hLine);

                        Line vLine = new Line();
                        vLine.Stroke = pointLightGray_Color;
                        vLine.StrokeThickness = 0.5;
                        vLine.X1 = mp.Point.X;
                        vLine.Y1 = mp.Point.Y - footingSymbol_BoundryBox / 2.5 - 1;
                        vLine.X2 = mp.Point.X;
                        vLine.Y2 = mp.Point.Y + footingSymbol_BoundryBox / 2.5 + 1;
                        vLine.Tag = "TEMP";
                        vLine.Opacity = footingOpacity;

                        structure2D_Canvas.Children.Add(vLine);
                    }
                    else if (mp.FootingType.ToUpper() == "POSTFOOTING")
                    {
                        // A post footing's parts are grouped in one hit-testable canvas that is
                        // added as a single child. Its wedges are transparent in both stroke and
                        // fill, and the circle and crosshair use whatever brush
                        // pointLightGray_Color holds at this point in the loop.
                        Canvas postfooting1Can = new Canvas() { Tag = "TEMP", IsHitTestVisible = true };

                        Ellipse postFootingSymbol = new Ellipse();
                        postFootingSymbol.Stroke = pointLightGray_Color;
                        postFootingSymbol.StrokeThickness = 0.5;
                        postFootingSymbol.Width = footingSymbol;
                        postFootingSymbol.Height = footingSymbol;
                        postFootingSymbol.Tag = "TEMP";
                        postFootingSymbol.Fill = pointWhite_Color;
                        postFootingSymbol.Opacity = footingOpacity;
                        // Same centring as the event circle: the 5-unit circle's top-left sits 2.5
                        // units up and left of mp.Point.
                        postFootingSymbol.Margin = new Thickness(mp.Point.X - footingSymbol / 2, mp.Point.Y - footingSymbol / 2, 0, 0);

                        postfooting1Can.Children.Add(postFootingSymbol);

                        Line hLine = new Line();
                        hLine.Stroke = pointLightGray_Color;
                        hLine.StrokeThickness = 0.5;
                        hLine.X1 = mp.Point.X - footingSymbol_BoundryBox / 2 - 1;
                        hLine.Y1 = mp.Point.Y;
                        hLine.X2 = mp.Point.X + footingSymbol_BoundryBox / 2 + 1;
                        hLine.Y2 = mp.Point.Y;
                        hLine.Tag = "TEMP";
                        hLine.Opacity = footingOpacity;

                        postfooting1Can.Children.Add(hLine);

                        Line vLine = new Line();
                        vLine.Stroke = pointLightGray_Color;
                        vLine.StrokeThickness = 0.5;
                        vLine.X1 = mp.Point.X;
                        vLine.Y1 = mp.Point.Y - footingSymbol_BoundryBox / 2 - 1;
                        vLine.X2 = mp.Point.X;
                        vLine.Y2 = mp.Point.Y + footingSymbol_BoundryBox / 2 + 1;
                        vLine.Tag = "TEMP";
                        vLine.Opacity = footingOpacity;
                        postfooting1Can.Children.Add(vLine);
                        // black 1/4 remove
                        double pointerDistance = footingSymbol_BoundryBox / 2;
                        // The wedge geometry matches the event footing's, but both wedges are
                        // invisible here and carry no tooltip.
                        double footingSymbol1 = Math.Round(mp.Point.X, 5);
                        double footingSymbol2 = Math.Round(mp.Point.Y, 5);

                        Polygon pt1 = new Polygon();
                        pt1.Stroke = pointInvisible_Color;
                        pt1.Fill = pointInvisible_Color;

                        Point p1 = new Point(footingSymbol1, footingSymbol2);
                        Point p2 = new Point(footingSymbol1, Math.Round(footingSymbol2 - pointerDistance, 5));
                        Point p3 = new Point(footingSymbol1 - 1.6, footingSymbol2 - 1.6);
                        Point p4 = new Point(footingSymbol1 - pointerDistance, footingSymbol2);
                        Point p5 = new Point(footingSymbol1, footingSymbol2);
                        PointCollection myPointCollection = new PointCollection();
                        myPointCollection.Add(p1);
                        myPointCollection.Add(p2);
                        myPointCollection.Add(p3);
                        myPointCollection.Add(p4);
                        myPointCollection.Add(p5);
                        pt1.Points = myPointCollection;
                        pt1.Tag = "TEMP";

                        postfooting1Can.Children.Add(pt1);

                        Polygon pt2 = new Polygon();
                        pt2.Stroke = pointInvisible_Color;
                        pt2.Fill = pointInvisible_Color;

                        Point q1 = new Point(footingSymbol1, footingSymbol2);
                        Point q2 = new Point(footingSymbol1, Math.Round(footingSymbol2 + pointerDistance, 5));
                        Point q3 = new Point(footingSymbol1 + 1.6, footingSymbol2 + 1.6);
                        Point q4 = new Point(footingSymbol1 + pointerDistance, footingSymbol2);
                        Point q5 = new Point(footingSymbol1, footingSymbol2);
                        PointCollection myPointCollection1 = new PointCollection();
                        myPointCollection1.Add(q1);
                        myPointCollection1.Add(q2);
                        myPointCollection1.Add(q3);
                        myPointCollection1.Add(q4);
                        myPointCollection1.Add(q5);
                        pt2.Points = myPointCollection1;
                        pt2.Tag = "TEMP";

                        postfooting1Can.Children.Add(pt2);

                        structure2D_Canvas.Children.Add(postfooting1Can);
                    }
                    // _FootingPoints receives the component's own footing point with any changes
                    // made above, while the dictionary receives the new record; skipped points
                    // reach neither.
                    _FootingPoints.Add(mp);

                    // Records are grouped per structure: the first footing for a structure creates
                    // its list, and later ones, from this call or others, append to it.
                    if (!_FootingPointsDictionary.ContainsKey(Structure2D))
                        _FootingPointsDictionary.Add(Structure2D, new List<FootingPoint> { FootingPoint });
                    else
                        _FootingPointsDictionary[Structure2D].Add(FootingPoint);
                }

                bool showInsertPointVertexes = false; // ---> Default is false
                if (showInsertPointVertexes == true)
                {
                    //Add a marking for the site insertion point
                    Line hLine = new Line();
                    hLine.Stroke = Brushes.Red;
                    hLine.StrokeThickness = 0.5;
                    hLine.X1 = component2D.InsertionPoint.X - footingSymbol_BoundryBox / 2;
                    hLine.Y1 = component2D.InsertionPoint.Y;
                    hLine.X2 = component2D.InsertionPoint.X + footingSymbol_BoundryBox / 2;
                    hLine.Y2 = component2D.InsertionPoint.Y;
                    hLine.Tag = "TEMP";
                    hLine.Opacity = footingOpacity;


                    structure2D_Canvas.Children.Add(hLine);

                    Line vLine = new Line();
                    vLine.Stroke = Brushes.Red;
                    vLine.StrokeThickness = 0.5;
                    vLine.X1 = component2D.InsertionPoint.X;
                    vLine.Y1 = component2D.InsertionPoint.Y - footingSymbol_BoundryBox / 2;
                    vLine.X2 = component2D.InsertionPoint.X;
                    vLine.Y2 = component2D.InsertionPoint.Y + footingSymbol_BoundryBox / 2;
                    vLine.Tag = "TEMP";
                    vLine.Opacity = footingOpacity;

                    structure2D_Canvas.Children.Add(vLine);
                }
                
                if (FootingsOnly == false && showFootings == true)
                {
                    if (component2D.PostLocations.Count > 0)
                    {
                        //And Post Locations
                        foreach (PostInformation postInfo in component2D.PostLocations)
                        {
                            Point p1 = postInfo.Position;
                            int width = 12;
                            int height = 12;
                            int x = -width / 2;
                            int y = -height / 2;
                            Ellipse e1 = new Ellipse();
                            e1.Width = width;
                            e1.Height = height;
                            e1.Stroke = Brushes.SkyBlue;
                            e1.Fill = Brushes.White;
                            e1.Margin = new Thickness(x, y, 0, 0);

                            Label l1 = new Label();
                            l1.FontSize = 6;
                            l1.HorizontalContentAlignment = HorizontalAlignment.Center;
                            l1.VerticalContentAlignment = VerticalAlignment.Center;
                            l1.Height = 26;
                            l1.Width = 45;
                            l1.Margin = new Thickness(x - 17, y - 7, 0, 0);

                            try
                            {
                                Component2D postcomp1 = GetComponent2DFromID(postInfo.PostID);
                                string filename = postcomp1.FileName;
                                l1.Content = ((Utilities.Utilities.GetPostHeightfromFilename(filename, false) + 41) / 12).ToString();
                            }
                            catch
                            {
                                //do nothing (usually because there is nothing connected to the post)
                            }
                            

                            Canvas c1 = new Canvas();
                            c1.Tag = "TEMP";
                            c1.Children.Add(e1);
                            c1.Children.Add(l1);
                            Canvas.SetZIndex(c1, 9999999);
                            c1.Opacity = 1;
                            c1.Margin = new Thickness(p1.X, p1.Y, 0, 0);

                            structure2D_Canvas.Children.Add(c1);
                        }
                    }
                }
                // Forces WPF to measure and arrange the site plan now rather than at the next
                // layout pass, so the added elements have layout when the method returns.
                SitePlan2D.UpdateLayout();
            }
        }
    }
}
