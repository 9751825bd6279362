/*
 * Draws temporary marking overlays onto one placed component's canvas and records where that
 * component's footings fall on the structure that owns it. Post families have their existing
 * drawing dimmed first. Unless only footings are requested, numbered blue mate markers and red
 * attachment arrows are added. Each footing point may then be switched from 4x4 to surface mount,
 * and a lone active one of two may be moved to their midpoint. Its local point is offset and
 * rotated into placement, copied into a new FootingPoint tied to Structure2D, and given a marking
 * chosen by footing type. Each footing processed is appended to _FootingPoints, and its copy to
 * _FootingPointsDictionary under Structure2D.
 */
using MathHelper;
using PlayDesignerData;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.XPath;
using MessageBox = System.Windows.MessageBox;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Structure2D is the owning structure: it is stamped onto every footing and used as the
        /// dictionary key. component2D supplies the canvas, the mates, the attachments and the
        /// footings. footingcount seeds FootingNum, but it is an int passed by value, so the
        /// increments below stay inside this call and the caller does not see them.
        /// </summary>
        public void CreateMarkings(Component2D Structure2D, Component2D component2D, bool FootingsOnly, int footingcount)
        {
            // The position is read once and only used in the transitionEvent branch, where it is
            // added to the footing point.
            Point pt = component2D.Position;
            Point InsertionPoint = component2D.InsertionPoint;
            double FamilyDegreesRotated = component2D.Rotation;

            // Do not create markings if this is a footings only request
            if (FootingsOnly && component2D.FootingPoints.Count == 0) return;

            // Set local variables
            bool showMatePoints = false;
            // CrossHairSize sets the base half-length of the crosshair lines and of the teardrop
            // wedges. Mate markers also use it to offset their outer ring.
            double CrossHairSize = 5.0;           
            // c1 and c2 extend the horizontal and vertical crosshair arms past CrossHairSize / 2.
            // For the round markings that gives 2.5 + 1 = 3.5 on each side, so each line spans 7
            // units across a 5-unit ellipse.
            int c1 = 1;
            int c2 = 1;

            // The diameter of the white ring drawn around each mate. It is positioned using
            // CrossHairSize rather than its own size, so the ring's top-left sits 2.5 + 0.5 = 3.0
            // from the mate, and its centre falls 3.0 - 2.9 = 0.1 up and left of the point.
            double CrossHairWidth = 5.8;
            double CrossHairSizeConvertFeet = 0.8;

            // Set the Ellipse widnth and height
            double MarkingSize = 5.0;

            // Set the MatePoint Size
            double MatePointSize = 3.0;

            // Set Marking Brushes
            Brush brushmate = Brushes.DeepSkyBlue;
            // brushDefault is reassigned below for some footing types, and it is declared once for
            // the whole method. Once switched, it stays switched for every later footing in this
            // call.
            Brush brushDefault = Brushes.Black;
            Brush brushDanger = Brushes.Black;
            // This is the white fill inside the round footing markings. The teardrop wedges drawn
            // over it use brushDefault.
            Brush brushEllipse = Brushes.White;

            // Set alternate fill in event of error
            Brush brushfill = Brushes.Transparent;

            // Find the Canvases for each footing
            Canvas canvas = component2D.Content as Canvas;

            // Post families are dimmed to 30% before any marking is added, so only the component's
            // existing content fades. A component whose Content is not a Canvas skips the dimming
            // and returns at the null check below.
            if (canvas != null && (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("POST INSERTABLE")))
            {
                // Setting opacity on each child, rather than on the canvas, means the markings
                // added afterwards keep their own opacity values and are not dimmed too.
                foreach (UIElement element in canvas.Children)
                {
                    element.Opacity = 0.3;
                }
            }

            // Abort if the Canvas is null
            if (canvas is null) return;

            // Set zed
            int zed = 1; // set as 1 (we don't wan't mates and postfootings to break the color of the markings)

            // Add the MatePoints if this is not a Footings Only request
            if (!FootingsOnly)
            {
                // Add MatePoint Markings            
                if (component2D.MatePoints.Count > 0)
                {
                    // zed numbers the mates 1, 2, 3… in MatePoints order. It appears both in the
                    // tooltip and in the text drawn on each mate.
                    foreach (MatePoint matePoint in component2D.MatePoints)
                    {
                        Point mateOrigin = matePoint.Point;
                        // The angle derived from the mate vector is fed to a RotateTransform,
                        // which takes degrees, so the arrow below points along the mate direction.
                        double mateRotation = Trigonometry.VectorToAngle(matePoint.Vector);

                        // Ellipse
                        if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                        {
                            // This test compares "POST INSERTABLE" for equality, unlike the
                            // Contains test used for dimming. A family that merely contains that
                            // phrase is therefore dimmed and still gets mate markings.
                            double diameter = 5.0;
                            Ellipse ellipse = new Ellipse();
                            ellipse.Stroke = Brushes.DeepSkyBlue;
                            ellipse.StrokeThickness = 0.5;
                            ellipse.Width = diameter;
                            ellipse.Height = diameter;
                            ellipse.Fill = brushmate;
                            ellipse.Opacity = .80;
                            TranslateTransform transform = new TranslateTransform();
                            // Shifting by half the diameter, 2.5, centres the 5-unit disc on the
                            // mate point, because an Ellipse draws from its top-left corner.
                            transform.X = mateOrigin.X - diameter / 2.0;
                            transform.Y = mateOrigin.Y - diameter / 2.0;
                            ellipse.RenderTransform = transform;
                            ellipse.Tag = "TEMP";
                            canvas.Children.Add(ellipse);
                        }

                        // Arrow -> (50-60 Degree Angle?)
                        if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                        {
                            // The filled triangle is wrapped in its own Canvas so that a single
                            // TransformGroup can move and turn it as a unit.
                            Polygon arrow = new Polygon();
                            arrow.Stroke = Brushes.DeepSkyBlue;
                            arrow.Fill = Brushes.DeepSkyBlue;
                            // For example, the second mate with type "Snap" shows "(2) Snap".
                            arrow.ToolTip = string.Format("({0}) {1}", zed.ToString(), matePoint.MateType);
                            arrow.StrokeThickness = 0.5;
                            // In local coordinates the triangle has its base at y = 2, running
                            // from x = -1.5 to 1.5, and its tip at (0, 6). Before rotation it
                            // therefore points along +Y, starting 2 units from the mate.
                            Point pa1 = new Point(-(MatePointSize / 2.0), 2.0);
                            Point pa2 = new Point((MatePointSize / 2.0), 2.0);
                            Point pa3 = new Point((0.00), 6.0);
                            PointCollection myPointCollection = new PointCollection() { pa1, pa2, pa3 };
                            arrow.Points = myPointCollection;
                            arrow.Opacity = 0.80;
                            arrow.Tag = "TEMP";
                            Canvas myArrow = new Canvas();
                            myArrow.Tag = "TEMP";                           
                            myArrow.Children.Add(arrow);
                            // The translation is listed first and the rotation second, with the
                            // rotation centred on the mate point. Because TransformGroup applies
                            // its children in order, the arrow is moved onto the mate and then
                            // turned about it. Swapping the order would swing it around a
                            // different centre.
                            TransformGroup tg = new TransformGroup();
                            TranslateTransform tt = new TranslateTransform{ X = matePoint.Point.X, Y = matePoint.Point.Y };
                            tg.Children.Add(tt);
                            RotateTransform myTransform = new RotateTransform(mateRotation);
                            myTransform.CenterX = matePoint.Point.X;
                            myTransform.CenterY = matePoint.Point.Y;
                            tg.Children.Add(myTransform);
                            myArrow.RenderTransform = tg;
                            canvas.Children.Add(myArrow);
                        }


                        // Number Mates from 1...N
                        if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                        {
                            // The number is drawn in white over the blue disc, at a font size of 4
                            // so it fits inside the 5-unit circle.
                            TextBlock txt = new TextBlock();
                            txt.Text = zed.ToString();
                            txt.Foreground = Brushes.White;
                            txt.FontSize = 4;
                            txt.Tag = "TEMP";
                            txt.Opacity = 0.80;
                            TranslateTransform origin = new TranslateTransform();
                            // The offsets of -1 and -2.7 roughly centre a single digit of this
                            // size on the mate point. With two-digit numbers the text extends
                            // further to the right.
                            origin.X = matePoint.Point.X - 1.0;
                            origin.Y = matePoint.Point.Y - 3.0 + 0.3;
                            txt.RenderTransform = origin;
                            canvas.Children.Add(txt);
                        }

                        // Fill on mates
                        if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                        {
                            // This white ring is slightly larger than the blue disc (5.8 against
                            // 5.0), so it shows as an outline around each mate.
                            Ellipse ellipse = new Ellipse();
                            ellipse.Stroke = Brushes.White;
                            ellipse.StrokeThickness = 0.5;
                            ellipse.Width = CrossHairWidth;
                            ellipse.Height = CrossHairWidth;
                            ellipse.Tag = "TEMP";
                            ellipse.Opacity = 0.80;
                            TranslateTransform transform = new TranslateTransform();
                            transform.X = matePoint.Point.X - (CrossHairSize / 2.0) - 0.5;
                            transform.Y = matePoint.Point.Y - (CrossHairSize / 2.0) - 0.5;
                            ellipse.RenderTransform = transform;
                            canvas.Children.Add(ellipse);
                        }

                        // zed keeps counting through the attachment loop below, but the attachment
                        // arrows never display it.
                        zed++;
                    }
                }

                // Add Attachments                
                if (component2D.HasAttachments)
                {
                    // The attachment arrows are hollow and red, and larger than the mate arrows:
                    // base from -2 to 2 at y = 2, tip at y = 7. Like the mate arrows, they are
                    // skipped for post families.
                    foreach (AttachmentPoint attachment in component2D.AttachmentPoints)
                    {
                        // Each attachment's own vector sets the direction, in degrees, exactly as
                        // it does for the mates.
                        double rotate = MathHelper.Trigonometry.VectorToAngle(attachment.Vector);

                        // Arrow -> (50-60 Degree Angle?)
                        if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                        {
                            Polygon arrow = new Polygon();
                            arrow.Stroke = Brushes.Red;
                            arrow.Fill = Brushes.Transparent;
                            arrow.StrokeThickness = 0.5;
                            Point pa1 = new Point(-2.0, 2.0);
                            Point pa2 = new Point(2.0, 2.0);
                            Point pa3 = new Point((0.00), 7.0);
                            PointCollection myPointCollection = new PointCollection() { pa1, pa2, pa3 };
                            arrow.Points = myPointCollection;
                            arrow.Opacity = 0.80;
                            arrow.Tag = "TEMP";
                            Canvas myRawrow = new Canvas();
                            myRawrow.Tag = "TEMP";
                            myRawrow.Children.Add(arrow);
                            TransformGroup tg = new TransformGroup();
                            TranslateTransform tt = new TranslateTransform { X = attachment.Position.X, Y = attachment.Position.Y };
                            tg.Children.Add(tt);
                            RotateTransform myTransform = new RotateTransform(rotate);
                            myTransform.CenterX = attachment.Position.X;
                            myTransform.CenterY = attachment.Position.Y;
                            tg.Children.Add(myTransform);
                            myRawrow.RenderTransform = tg;
                            // A Z-index of -100 places these arrows behind the other children of
                            // the component canvas that have the default index of 0.
                            Panel.SetZIndex(myRawrow, -100);
                            canvas.Children.Add(myRawrow);
                        }

                        zed++;
                    }
                }
            }

            int ExtraInformationCounter = 0;

            // Update the FootingPoints (if going from normal mounting to surfacemount)
            for (int i = 0; i < component2D.FootingPoints.Count; i++)
            {
                // Every footing is bound to the current structure before the loop. The
                // surface-mount check and the drawing below then see the up-to-date owner, for
                // example after a footing moves from normal mounting to surface mount.
                component2D.FootingPoints[i].Structure2D = Structure2D;
            }

            // For each footing the loop does four things in order: adjust the mount, compute the
            // placed point, build the registered copy, then draw a marking chosen by FootingType.
            // A continue from the mount check skips all of this, so that footing is neither drawn
            // nor registered, and footingcount does not advance.
            foreach (FootingPoint myinnerFootingPoint in component2D.FootingPoints)
            {
                // Inspect MountingType
                if (component2D.ActiveMount == ActiveMountEnum.Surface_Mount && myinnerFootingPoint.MountingType == ActiveMountEnum._4x4_Mount)
                {
                    // Skip if this is not a PostFooting
                    if (myinnerFootingPoint.FootingType != "PostFooting" && myinnerFootingPoint.SM_PartNumber != string.Empty)
                    {
                        // SM_Qty is a string, so only the exact text "0" counts as zero here. Any
                        // other text, including an empty string, is treated as a nonzero quantity.
                        if (myinnerFootingPoint.SM_Qty != "0")
                        {
                            // Set Flag
                            myinnerFootingPoint.MountingType = ActiveMountEnum.Surface_Mount;

                            // Attempt to find the middle point if this piece only has 2 Footings and one of them has a NONZERO quantity 
                            bool isMiddle = false;

                            // The midpoint rule only applies to pieces with exactly two footings,
                            // where one has quantity "1" and the other "0". Because this branch
                            // already excludes "0", the footing being processed is the "1" one,
                            // and it is the footing that gets moved.
                            if (component2D.FootingPoints.Count == 2)
                            {
                                isMiddle = (component2D.FootingPoints[0].SM_Qty == "1" && component2D.FootingPoints[1].SM_Qty == "0")
                                || (component2D.FootingPoints[0].SM_Qty == "0" && component2D.FootingPoints[1].SM_Qty == "1");
                            }

                            // Middle width attempt #2
                            if (component2D.FootingPoints.Count == 2 & isMiddle)
                            {
                                // The midpoint is written back into the footing's own Point, so
                                // the change persists on component2D and is not limited to this
                                // drawing.
                                Point point1 = component2D.FootingPoints[0].Point;
                                Point point2 = component2D.FootingPoints[1].Point;

                                // Only horizontal or vertical pairs are handled. Diagonal pairs,
                                // or two identical points, leave the footing where it was.
                                if (point1.X != point2.X && point1.Y == point2.Y)
                                {
                                    // Example: footings at (0, 10) and (40, 10) give z = 40 and
                                    // lower = 0, so the footing moves to (20, 10).
                                    double z = Math.Max(point1.X, point2.X) - Math.Min(point1.X, point2.X);
                                    double lower = Math.Min(point1.X, point2.X);
                                    double middlex = lower + (z / 2);
                                    myinnerFootingPoint.Point = new Point(middlex, point1.Y);
                                }
                                else if (point1.X == point2.X && point1.Y != point2.Y)
                                {
                                    // The same calculation applies along Y. For (5, 0) and (5, 30)
                                    // the result is (5, 15).
                                    double z = Math.Max(point1.Y, point2.Y) - Math.Min(point1.Y, point2.Y);
                                    double lower = Math.Min(point1.Y, point2.Y);
                                    double middlex = lower + (z / 2);
                                    myinnerFootingPoint.Point = new Point(point1.X, middlex);
                                }
                            }
                        }
                        else
                        {
                            // Do not continue if quantity is 0 for none
                            continue;
                        }
                    }
                }

                // Now continue to apply transformations
                Point ptNew = new Point();

                // A nonzero Rotation means the offset point is passed to Trigonometry.Orbit, with
                // the component's Position as the centre and Rotation as the angle. Without
                // rotation, the footing's local point is simply offset by CanvasTopLeft.
                if (component2D.Rotation != 0)
                {
                    // From World to Local
                    var worldPoint = new Point(component2D.CanvasTopLeft.X + myinnerFootingPoint.Point.X, component2D.CanvasTopLeft.Y + myinnerFootingPoint.Point.Y);
                    ptNew = Trigonometry.Orbit(worldPoint, component2D.Position, component2D.Rotation);
                }
                else
                {
                    // Example: CanvasTopLeft (100, 50) and footing point (12, 6) give (112, 56).
                    ptNew = new Point(component2D.CanvasTopLeft.X + myinnerFootingPoint.Point.X, component2D.CanvasTopLeft.Y + myinnerFootingPoint.Point.Y);
                }

                // ptFoot is the placed point used for the registered copy and for the debug
                // crosses. The markings drawn below use the footing's local Point instead, because
                // they are added to the component's own canvas.
                Point ptFoot = new Point(ptNew.X, ptNew.Y);

                // Set flag for transition
                bool transitionEvent = false;

                // Add the markings for the footing
                var ST_FootingPoint = new FootingPoint()
                {
                    ID = Guid.NewGuid(),
                    FootingNum = footingcount + 1,
                    Structure2D = Structure2D,
                    FootingAngle = myinnerFootingPoint.FootingAngle,
                    FootingWidth = myinnerFootingPoint.FootingWidth,
                    FootingLength = myinnerFootingPoint.FootingLength,
                    FootingDepth = myinnerFootingPoint.FootingDepth,
                    FootingType = myinnerFootingPoint.FootingType,
                    Filename = component2D.FileName,
                    MountingType = myinnerFootingPoint.MountingType
                };

                // FootingNum was taken from footingcount + 1 before this increment, so footings
                // are numbered consecutively from the value passed in.
                footingcount++;

                // transitionEvent is set to false just above and nothing changes it, so the copy's
                // Point equals ptFoot. Its WorldPoint then comes from Utilities.GetPointRelativeTo
                // with the structure and SitePlan2D.
                if (transitionEvent)
                {
                    ST_FootingPoint.Point = new Point(ptFoot.X + pt.X, ptFoot.Y + pt.Y);
                    ST_FootingPoint.WorldPoint = Utilities.Utilities.GetPointRelativeTo(Structure2D, ST_FootingPoint.Point, SitePlan2D);
                }
                else
                {
                    // Both branches compute WorldPoint the same way. They differ only in whether
                    // the component's Position is added to the point first.
                    ST_FootingPoint.Point = new Point(ptFoot.X, ptFoot.Y);
                    ST_FootingPoint.WorldPoint = Utilities.Utilities.GetPointRelativeTo(Structure2D, ST_FootingPoint.Point, SitePlan2D);
                }

                // Add the Post Height and Post Filename
                if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                {
                    // The post height is read from the component's file name and cast to double.
                    // It is stored both on the footing and on the registered copy, so either
                    // record can report it.
                    myinnerFootingPoint.PostHeight = (double)Utilities.Utilities.GetPostHeightfromFilename(component2D.FileName, false);
                    myinnerFootingPoint.PostFilename = component2D.FileName;
                    ST_FootingPoint.PostHeight = myinnerFootingPoint.PostHeight;
                    ST_FootingPoint.PostFilename = myinnerFootingPoint.PostFilename;
                }

                // Add the Surface Mount Parameters
                if (myinnerFootingPoint.FootingType != "PostFooting" && (component2D.MountingType.ToUpper() == "SURFACE_MOUNT" || component2D.ActiveMount == ActiveMountEnum.Surface_Mount))
                {
                    // For non-post footings on a surface-mount component, the copy's MountingType,
                    // set from the footing at construction, is replaced by the component's
                    // ActiveMount. The surface-mount part number and quantity are copied across as
                    // well.
                    ST_FootingPoint.MountingType = component2D.ActiveMount;
                    ST_FootingPoint.SM_PartNumber = myinnerFootingPoint.SM_PartNumber;
                    ST_FootingPoint.SM_Qty = myinnerFootingPoint.SM_Qty;
                }

                // CreateCrossHairs is read from the window's state at the time of each call. When
                // set, it puts two crosses on the structure's canvas rather than the component's:
                // dark red at ptFoot and blue at the copy's point. These coincide whenever the
                // else branch above ran.
                if (CreateCrossHairs)
                {
                    // !! - Do not show Crosshairs for Post Caps - !!
                    // Block certain types of footings 
                    if (component2D.Family.ToUpper().Contains("POST CAPS"))
                    {
                        // DO NOTHING!
                    }
                    else
                    {
                        CreateCrossInCanvas(ptFoot, Structure2D.Content as Canvas, Brushes.DarkRed, "TEMP");
                        CreateCrossInCanvas(ST_FootingPoint.Point, Structure2D.Content as Canvas, Brushes.Blue, "TEMP");
                    }
                }

                // Markings-1
                if (myinnerFootingPoint.FootingType.ToUpper() == "EVENTFOOTING" || myinnerFootingPoint.FootingType.ToUpper() == "EF12" 
                    || myinnerFootingPoint.FootingType.ToUpper() == "EF18" || myinnerFootingPoint.FootingType.ToUpper() == "EF24" 
                    || myinnerFootingPoint.FootingType.ToUpper() == "EF30" || myinnerFootingPoint.FootingType.ToUpper() == "EF36"
                    || myinnerFootingPoint.FootingType.ToUpper() == "EF44")
                {
                    // Every EF size except EVENTFOOTING and EF12 switches brushDefault to
                    // brushDanger. Both are Black, so the colour drawn does not change.
                    if (myinnerFootingPoint.FootingType.ToUpper() != "EVENTFOOTING" && myinnerFootingPoint.FootingType.ToUpper() != "EF12") brushDefault = brushDanger;
                    // The part-number test is an exact, case-sensitive string comparison.
                    if (myinnerFootingPoint.SM_PartNumber == "FS-1702-4-DS-SM") ExtraInformationCounter++;
                    // The danger brush is applied only while no footing with that part number has
                    // been seen yet, and only if the description is "None" or the quantity is "0".
                    if (ExtraInformationCounter == 0 && (myinnerFootingPoint.SM_Description == "None" || myinnerFootingPoint.SM_Qty == "0")) brushDefault = brushDanger;

                    // First Ellipse
                    Ellipse ellipse = new Ellipse();
                    // The EF branch draws a white disc, a crosshair and two filled wedges, all
                    // centred on the footing's local point in the component canvas.
                    ellipse.Stroke = brushDefault;
                    ellipse.StrokeThickness = 0.5;
                    ellipse.Width = MarkingSize;
                    ellipse.Height = MarkingSize;
                    ellipse.Tag = "TEMP";
                    ellipse.Fill = brushEllipse;
                    ellipse.Opacity = 0.80;
                    // Margin acts as the offset inside a Canvas when Left and Top are not set.
                    // Subtracting MarkingSize / 2 = 2.5 centres the 5-unit disc on the footing.
                    ellipse.Margin = new Thickness(myinnerFootingPoint.Point.X - MarkingSize / 2, myinnerFootingPoint.Point.Y - MarkingSize / 2, 0, 0);
                    ellipse.ToolTip = GetFootingInformation(myinnerFootingPoint, component2D.Family);
                    canvas.Children.Add(ellipse);

                    // First Horizontal Line
                    Line line1 = new Line();
                    line1.Stroke = brushDefault;
                    line1.StrokeThickness = 0.5;
                    // The horizontal arm runs from X - 3.5 to X + 3.5, passing 1 unit beyond each
                    // side of the 5-unit disc.
                    line1.X1 = myinnerFootingPoint.Point.X - CrossHairSize / 2.0 - c1;
                    line1.Y1 = myinnerFootingPoint.Point.Y;
                    line1.X2 = myinnerFootingPoint.Point.X + CrossHairSize / 2.0 + c1;
                    line1.Y2 = myinnerFootingPoint.Point.Y;
                    line1.Tag = "TEMP";
                    line1.Opacity = 0.80;
                    canvas.Children.Add(line1);

                    // Second Vertical Line
                    Line line2 = new Line();
                    line2.Stroke = brushDefault;
                    line2.StrokeThickness = 0.5;
                    line2.X1 = myinnerFootingPoint.Point.X;
                    // The vertical arm mirrors the horizontal one: Y - 3.5 to Y + 3.5.
                    line2.Y1 = myinnerFootingPoint.Point.Y - CrossHairSize / 2.0 - c2;
                    line2.X2 = myinnerFootingPoint.Point.X;
                    line2.Y2 = myinnerFootingPoint.Point.Y + CrossHairSize / 2.0 + c2;
                    line2.Tag = "TEMP";
                    line2.Opacity = 0.80;
                    canvas.Children.Add(line2);

                    // Used to create a "Tear Drop" like markings in markings
                    double XNew = CrossHairSize / 2.0;

                    // Continue to Calculate RoundPoints
                    double Xa = Math.Round(myinnerFootingPoint.Point.X, 5);
                    double Ya = Math.Round(myinnerFootingPoint.Point.Y, 5);

                    // The stroke is transparent, so only the fill shows. This wedge covers the
                    // upper-left quarter between the centre, (X, Y - 2.5), the bend at (X - 1.6, Y
                    // - 1.6) and (X - 2.5, Y). The closing point repeats the centre.
                    Polygon arrow1 = new Polygon();
                    arrow1.Stroke = brushfill;
                    arrow1.Fill = brushDefault;

                    // Rounding the coordinates to 5 decimals keeps the wedge vertices consistent
                    // with one another, since the same rounded Xa and Ya feed every point.
                    Point pq2 = new Point(Xa, Ya);
                    Point pq3 = new Point(Xa, Math.Round(Ya - XNew, 5));
                    Point pq4 = new Point(Xa - 1.6, Ya - 1.6);
                    Point pq6 = new Point(Xa - XNew, Ya);
                    Point pq5 = new Point(Xa, Ya);
                    PointCollection pc1 = new PointCollection() { pq2, pq3, pq4, pq6, pq5 };
                    arrow1.Points = pc1;
                    arrow1.Tag = "TEMP";
                    arrow1.ToolTip = GetFootingInformation(myinnerFootingPoint, component2D.Family);
                    canvas.Children.Add(arrow1);

                    // The second wedge is the first one mirrored through the centre, filling the
                    // lower-right quarter. Together with the first it gives the two-lobed "tear
                    // drop" look.
                    Polygon arrow2 = new Polygon();
                    arrow2.Stroke = brushfill;
                    arrow2.Fill = brushDefault;

                    // The points run from the centre down to (X, Y + 2.5), out to (X + 1.6, Y +
                    // 1.6), across to (X + 2.5, Y) and back to the centre.
                    Point pq8 = new Point(Xa, Ya);
                    Point pq9 = new Point(Xa, Math.Round(Ya + XNew, 5));
                    Point pq10 = new Point(Xa + 1.6, Ya + 1.6);
                    Point pq12 = new Point(Xa + XNew, Ya);
                    Point pq11 = new Point(Xa, Ya);
                    PointCollection pc2 = new PointCollection() { pq8, pq9, pq10, pq12, pq11 };
                    arrow2.Points = pc2;
                    arrow2.Tag = "TEMP";
                    arrow2.ToolTip = GetFootingInformation(myinnerFootingPoint, component2D.Family);
                    canvas.Children.Add(arrow2);

                    // Markings-2
                }
                else if (myinnerFootingPoint.FootingType.ToUpper() == "EFO")
                {
                    // Color Red? Yes!
                    if (myinnerFootingPoint.SM_Description == "None" || myinnerFootingPoint.SM_Qty == "0") brushDefault = brushDanger;

                    double w = Convert.ToDouble(myinnerFootingPoint.FootingWidth); // inches
                    double L = Convert.ToDouble(myinnerFootingPoint.FootingLength);

                    double sthickness = L / 2.0 - w / 2.0;
                    double rad = w / 2.0;

                    // !! - Must observe FootingAngles !! -- //
                    // Provide Local Coordinates!!
                    double myNewOrigin = 0.0; // all footings are centered at 0,0
                    double TurnOff = 0;

                    // Event footing Outter - always make this the true width and true height of the footing
                    RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon();
                    // The outline is a rectangle of the footing's true length along X and width
                    // along Y, centred on its own origin. Example: length 24 and width 12 give
                    // corners (-12, -6), (12, -6), (12, 6) and (-12, 6).
                    roundedPolygon1.Stroke = brushDefault; 
                    roundedPolygon1.StrokeThickness = 0.5;
                    roundedPolygon1.Opacity = 0.50;
                    // The corner rounding scales with width. A 12-unit-wide footing gets a
                    // roundness of 4.
                    roundedPolygon1.ArcRoundness = Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 3.0;
                    roundedPolygon1.IsClosed = true;
                    roundedPolygon1.Points.Add(new Point(myNewOrigin - (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff - (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin + (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff - (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin + (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff + (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin - (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff + (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));

                    // The rotation is the negated FootingAngle, applied about the polygon's own
                    // origin. The Margin then places that origin on the footing point, so the
                    // outline turns about the footing's centre.
                    try
                    {
                        // Provide the rotation needed
                        double rotation = (-1.0) * Convert.ToDouble(myinnerFootingPoint.FootingAngle);

                        // Manual Transform
                        roundedPolygon1.RenderTransform = new RotateTransform(rotation);

                    }
                    catch
                    {
                        // If the angle cannot be converted, the message is written and the polygon
                        // is still added, unrotated.
                        Console.Write(string.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                    }

                    roundedPolygon1.Tag = "TEMP";
                    // Because the polygon points are centred on (0, 0), a Margin equal to the
                    // rounded footing point centres the outline on the footing.
                    roundedPolygon1.Margin = new Thickness(Math.Round(myinnerFootingPoint.Point.X, 5), Math.Round(myinnerFootingPoint.Point.Y, 5), 0, 0);
                    roundedPolygon1.ToolTip = GetFootingInformation(myinnerFootingPoint, component2D.Family);
                    canvas.Children.Add(roundedPolygon1);

                    // First Horizontal Line
                    Line line1 = new Line();
                    line1.Stroke = brushDefault;
                    line1.StrokeThickness = 0.5;
                    // The EFO and EFR crosshairs are shorter than the round ones: 5 / 2.5 + 1 = 3
                    // on each side, so each arm spans 6 units.
                    line1.X1 = myinnerFootingPoint.Point.X - (CrossHairSize / 2.5) - c1;
                    line1.Y1 = myinnerFootingPoint.Point.Y;
                    line1.X2 = myinnerFootingPoint.Point.X + (CrossHairSize / 2.5) + c1;
                    line1.Y2 = myinnerFootingPoint.Point.Y;
                    line1.Tag = "TEMP";
                    line1.Opacity = 0.80;
                    canvas.Children.Add(line1);

                    // Second Vertical Line
                    Line line2 = new Line();
                    line2.Stroke = brushDefault;
                    line2.StrokeThickness = 0.5;
                    line2.X1 = myinnerFootingPoint.Point.X;
                    line2.Y1 = myinnerFootingPoint.Point.Y - (CrossHairSize / 2.5) - c2;
                    line2.X2 = myinnerFootingPoint.Point.X;
                    line2.Y2 = myinnerFootingPoint.Point.Y + (CrossHairSize / 2.5) + c2;
                    line2.Tag = "TEMP";
                    line2.Opacity = 0.80;
                    canvas.Children.Add(line2);
                }
                else if (myinnerFootingPoint.FootingType.ToUpper() == "EFR")
                {
                    // Color Red? Yes!
                    if (myinnerFootingPoint.SM_Description == "None" || myinnerFootingPoint.SM_Qty == "0") brushDefault = brushDanger;

                    double w = Convert.ToDouble(myinnerFootingPoint.FootingWidth); // inches
                    double L = Convert.ToDouble(myinnerFootingPoint.FootingLength);

                    double sthickness = L / 2.0 - w / 2.0;
                    double rad = w / 2.0;

                    // !! - Must observe FootingAngles !! -- //
                    // Provide Local Coordinates!!
                    double myNewOrigin = 0.0; // all footings are centered at 0,0
                    double TurnOff = 0;

                    // Event footing Outter - always make this the true width and true height of the footing
                    // Differs from EFO as it is not Squared Polygon
                    RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon();
                    // EFR uses a thicker stroke of 1 and sets no Opacity, so its outline is fully
                    // opaque, unlike the 0.5 opacity used for EFO.
                    roundedPolygon1.Stroke = brushDefault;
                    roundedPolygon1.StrokeThickness = 1;
                    // A fixed roundness of 0.1 leaves the corners nearly square, whatever the
                    // footing's width.
                    roundedPolygon1.ArcRoundness = 0.1;
                    roundedPolygon1.IsClosed = true;
                    // The rectangle corners are built exactly as in the EFO branch, from the
                    // footing's length along X and width along Y.
                    roundedPolygon1.Points.Add(new Point(myNewOrigin - (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff - (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin + (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff - (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin + (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff + (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));
                    roundedPolygon1.Points.Add(new Point(myNewOrigin - (Convert.ToDouble(myinnerFootingPoint.FootingLength) / 2.0), TurnOff + (Convert.ToDouble(myinnerFootingPoint.FootingWidth) / 2.0)));

                    // As with EFO, a FootingAngle that cannot be converted leaves the outline
                    // unrotated but still drawn.
                    try
                    {
                        // Provide the rotation needed
                        double rotation = (-1.0) * Convert.ToDouble(myinnerFootingPoint.FootingAngle);

                        // Manual Transform
                        roundedPolygon1.RenderTransform = new RotateTransform(rotation);

                    }
                    catch
                    {
                        Console.Write(string.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                    }

                    roundedPolygon1.Tag = "TEMP";
                    roundedPolygon1.Margin = new Thickness(Math.Round(myinnerFootingPoint.Point.X, 5), Math.Round(myinnerFootingPoint.Point.Y, 5), 0, 0);
                    roundedPolygon1.ToolTip = GetFootingInformation(myinnerFootingPoint, component2D.Family);
                    canvas.Children.Add(roundedPolygon1);

                    // First Horizontal Line
                    Line line1 = new Line();
                    line1.Stroke = brushDefault;
                    line1.StrokeThickness = 0.5;
                    line1.X1 = myinnerFootingPoint.Point.X - (CrossHairSize / 2.5) - c1;
                    line1.Y1 = myinnerFootingPoint.Point.Y;
                    line1.X2 = myinnerFootingPoint.Point.X + (CrossHairSize / 2.5) + c1;
                    line1.Y2 = myinnerFootingPoint.Point.Y;
                    line1.Tag = "TEMP";
                    line1.Opacity = 0.80;
                    canvas.Children.Add(line1);

                    // Second Vertical Line
                    Line line2 = new Line();
                    line2.Stroke = brushDefault;
                    line2.StrokeThickness = 0.5;
                    line2.X1 = myinnerFootingPoint.Point.X;
                    line2.Y1 = myinnerFootingPoint.Point.Y - (CrossHairSize / 2.5) - c2;
                    line2.X2 = myinnerFootingPoint.Point.X;
                    line2.Y2 = myinnerFootingPoint.Point.Y + (CrossHairSize / 2.5) + c2;
                    line2.Tag = "TEMP";
                    line2.Opacity = 0.80;
                    canvas.Children.Add(line2);
                }
                else if (myinnerFootingPoint.FootingType.ToUpper() == "POSTFOOTING")
                {
                    // Post footings are grouped in their own hit-testable Canvas, so all their
                    // parts are added to the component canvas as a single child.
                    Canvas postFTG = new Canvas 
                    { 
                        Tag = "TEMP",
                        IsHitTestVisible = true,
                    };

                    // First Ellipse
                    Ellipse ellipse = new Ellipse();
                    ellipse.Stroke = brushDefault;
                    ellipse.StrokeThickness = 0.5;
                    ellipse.Width = MarkingSize;
                    ellipse.Height = MarkingSize;
                    ellipse.Tag = "TEMP";
                    ellipse.Fill = brushEllipse;
                    ellipse.Opacity = 0.80;
                    ellipse.Margin = new Thickness(myinnerFootingPoint.Point.X - MarkingSize / 2, myinnerFootingPoint.Point.Y - MarkingSize / 2, 0, 0);
                    // Each child is positioned in the group's coordinates. The group itself has no
                    // offset, so these line up with the same local footing point used by the EF
                    // branch.
                    postFTG.Children.Add(ellipse);

                    // First Horizontal Line
                    Line line1 = new Line();
                    line1.Stroke = brushDefault;
                    line1.StrokeThickness = 0.5;
                    line1.X1 = myinnerFootingPoint.Point.X - CrossHairSize / 2.0 - c1;
                    line1.Y1 = myinnerFootingPoint.Point.Y;
                    line1.X2 = myinnerFootingPoint.Point.X + CrossHairSize / 2.0 + c1;
                    line1.Y2 = myinnerFootingPoint.Point.Y;
                    line1.Tag = "TEMP";
                    line1.Opacity = 0.80;
                    postFTG.Children.Add(line1);

                    // Second Vertical Line
                    Line line2 = new Line();
                    line2.Stroke = brushDefault;
                    line2.StrokeThickness = 0.5;
                    line2.X1 = myinnerFootingPoint.Point.X;
                    line2.Y1 = myinnerFootingPoint.Point.Y - CrossHairSize / 2.0 - c2;
                    line2.X2 = myinnerFootingPoint.Point.X;
                    line2.Y2 = myinnerFootingPoint.Point.Y + CrossHairSize / 2.0 + c2;
                    line2.Tag = "TEMP";
                    line2.Opacity = 0.80;
                    postFTG.Children.Add(line2);

                    // Used to create a "Tear Drop" like markings in markings
                    double XNew = CrossHairSize / 2.0;

                    // Continue to Calculate RoundPoints
                    double Xa = Math.Round(myinnerFootingPoint.Point.X, 5);
                    double Ya = Math.Round(myinnerFootingPoint.Point.Y, 5);

                    Polygon arrow1 = new Polygon();
                    // Both wedges use brushfill, which is Transparent for both stroke and fill.
                    // They take up shape in the group but show no colour, so only the disc and
                    // crosshair are visible.
                    arrow1.Stroke = brushfill;
                    arrow1.Fill = brushfill;

                    Point pq2 = new Point(Xa, Ya);
                    Point pq3 = new Point(Xa, Math.Round(Ya - XNew, 5));
                    Point pq4 = new Point(Xa - 1.6, Ya - 1.6);
                    Point pq6 = new Point(Xa - XNew, Ya);
                    Point pq5 = new Point(Xa, Ya);
                    PointCollection pc1 = new PointCollection() { pq2, pq3, pq4, pq6, pq5 };
                    arrow1.Points = pc1;
                    arrow1.Tag = "TEMP";
                    postFTG.Children.Add(arrow1);

                    Polygon arrow2 = new Polygon();
                    arrow2.Stroke = brushfill;
                    arrow2.Fill = brushfill;

                    Point pq8 = new Point(Xa, Ya);
                    Point pq9 = new Point(Xa, Math.Round(Ya + XNew, 5));
                    Point pq10 = new Point(Xa + 1.6, Ya + 1.6);
                    Point pq12 = new Point(Xa + XNew, Ya);
                    Point pq11 = new Point(Xa, Ya);
                    PointCollection pc2 = new PointCollection() { pq8, pq9, pq10, pq12, pq11 };
                    arrow2.Points = pc2;
                    arrow2.Tag = "TEMP";
                    postFTG.Children.Add(arrow2);

                    // No tooltip is set anywhere in this branch, unlike the EF, EFO and EFR
                    // markings.
                    canvas.Children.Add(postFTG);
                }

                // The footing itself goes into the list, carrying its local point and any midpoint
                // or mount changes. Footings of types that matched no branch above are still
                // registered here and below.
                _FootingPoints.Add(myinnerFootingPoint);

                // Copies are grouped per structure. The first footing for a structure creates its
                // list, and later footings, including those from other calls with the same
                // structure, are appended to it.
                if (!_FootingPointsDictionary.ContainsKey(Structure2D))
                    _FootingPointsDictionary.Add(Structure2D, new List<FootingPoint> { ST_FootingPoint });
                else
                    _FootingPointsDictionary[Structure2D].Add(ST_FootingPoint);
            }

            // When enabled, this draws a red cross with 2.5-unit arms and no c1/c2 extension at
            // the component's InsertionPoint, in the component canvas.
            bool DebugCrossHairs = false;

            if ( DebugCrossHairs )
            {
                // These debug lines are tagged "TEMP" just like the markings above.
                Brush brushSecondaryError = Brushes.Red; // Generate cross at position -> 0,0

                // First Horizontal Line
                Line line1 = new Line();
                line1.Stroke = brushSecondaryError;
                line1.StrokeThickness = 0.5;
                // The cross is centred on InsertionPoint, so each arm spans exactly CrossHairSize,
                // 5 units.
                line1.X1 = component2D.InsertionPoint.X - CrossHairSize / 2.0;
                line1.Y1 = component2D.InsertionPoint.Y;
                line1.X2 = component2D.InsertionPoint.X + CrossHairSize / 2.0;
                line1.Y2 = component2D.InsertionPoint.Y;
                line1.Tag = "TEMP";
                line1.Opacity = 0.80;
                canvas.Children.Add(line1);

                // Second Vertical Line
                Line line2 = new Line();
                line2.Stroke = brushSecondaryError;
                line2.StrokeThickness = 0.5;
                line2.X1 = component2D.InsertionPoint.X;
                line2.Y1 = component2D.InsertionPoint.Y - CrossHairSize / 2.0;
                line2.X2 = component2D.InsertionPoint.X;
                line2.Y2 = component2D.InsertionPoint.Y + CrossHairSize / 2.0;
                line2.Tag = "TEMP";
                line2.Opacity = 0.80;
                canvas.Children.Add(line2);

            }

            // Add the Post Marking Information
            if (!FootingsOnly && showMatePoints)
            {
                // This block runs only outside footings-only requests and when showMatePoints is
                // true. It draws a labelled disc at each entry in PostLocations.
                if (component2D.PostLocations.Count == 0)
                {
                    // DO NOTHING !!!!
                }
                else
                {
                    // Add the Post Marking Information
                    foreach (var postMark in component2D.PostLocations)
                    {
                        Point point = postMark.Position;
                        // The disc is 12 × 12, and its Margin of -6 centres it on the container's
                        // origin. The container is then moved to the post position.
                        int diameter = 12;
                        int height = 12;
                        int margx = -diameter / 2;
                        int margy = -height / 2;

                        // Set the Ellipse information
                        Ellipse postEllipse = new Ellipse();
                        postEllipse.Width = (double)diameter;
                        postEllipse.Height = (double)height;
                        postEllipse.Stroke = Brushes.SkyBlue;
                        postEllipse.Fill = Brushes.White;
                        // The disc and the label are offset inside a small Canvas, and that
                        // Canvas's Margin places the pair at the post location.
                        postEllipse.Margin = new Thickness(margx, margy, 0, 0);

                        // Set the Text Information
                        Label postText = new Label();
                        postText.FontSize = 6;
                        postText.HorizontalContentAlignment = HorizontalAlignment.Center;
                        postText.VerticalContentAlignment = VerticalAlignment.Center;
                        // The label is 45 × 26 with margins of -23 and -13. Its centre is
                        // therefore at (-0.5, 0), which lines it up with the disc centre.
                        postText.Height = 26;
                        postText.Width = 45;
                        // Subtracting 17 and 7 from the disc margins of -6 gives the -23 and -13
                        // that centre the wider label on the disc.
                        postText.Margin = new Thickness(margx - 17, margy - 7, 0, 0);

                        // Attempt to get the correct value
                        try
                        {
                            // The post is looked up by its ID, and its file name is used to read
                            // the height. If the lookup or the height read throws, the empty catch
                            // leaves the label blank and the disc is still drawn.
                            string ComputedHeight = GetComponent2DFromID(postMark.PostID).FileName;
                            // The height from the file name has 41 added and is then divided by
                            // 12. For example, a result of 55 gives (55 + 41) / 12 = 8.
                            postText.Content = ((Utilities.Utilities.GetPostHeightfromFilename(ComputedHeight,false) + 41) / 12).ToString(); // Convert to Feet
                        }
                        catch
                        {
                        }

                        Canvas myCanvas = new Canvas();
                        myCanvas.Tag = "TEMP";
                        myCanvas.Children.Add(postEllipse);
                        myCanvas.Children.Add(postText);
                        // The very large Z-index places these post labels above every other child
                        // of the component canvas, including the mate markers.
                        Panel.SetZIndex(myCanvas, 9999999);
                        myCanvas.Opacity = 1.0;
                        // Only the container is tagged "TEMP". The disc and the label inside it
                        // carry no tag of their own.
                        myCanvas.Margin = new Thickness(point.X, point.Y, 0, 0);

                        // Layer on Top
                        canvas.Children.Add(myCanvas);
                    }
                }
            }

            // !! - Update the layout - !!
            SitePlan2D.UpdateLayout();
        }
    }
}
