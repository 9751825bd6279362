/*
 * Draws temporary markers over one component's 2D drawing. It adds WPF shapes, each tagged "TEMP",
 * to the component's Canvas content: numbered balloons at mate points, a red insertion cross, and
 * footing symbols chosen by footing type. Families whose name contains "POSTS" or equals "POST
 * INSERTABLE" get their existing drawing dimmed and no mate or insertion markers. Before drawing
 * any footing, the method sets two flags, hasFootings and hasFootingsOverlap, from the footing
 * list and the active mount. Those flags then decide which shapes each footing gets and where the
 * crosses sit. Shapes are added in a fixed order, and later children paint over earlier ones, so
 * that order sets what ends up on top.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Window = System.Windows.Window;
using System.Windows.Forms;
using ContextMenu = System.Windows.Controls.ContextMenu;
using GraphicsHelper;
using MathHelper;
using Ionic.Zip;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Polygon = System.Windows.Shapes.Polygon;
using TextBlock = System.Windows.Controls.TextBlock;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Canvas = System.Windows.Controls.Canvas;
using Color = System.Windows.Media.Color;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Does nothing unless component2D.Content is a Canvas. FootingsOnly skips the mate point
        /// and insertion markers, but footing markers are drawn in both cases.
        /// </summary>
        public void CreateMarkings1(Component2D Structure2D, Component2D component2D, bool FootingsOnly)
        {
            // Diameter of the filled mate point disk and of the footing circle, in canvas units.
            // Half of it (2.5) is used throughout to centre shapes on a point.
            double anchorHoleSize = 5;
            // The white mate point ring is placed at point minus 3 and is 5.8 wide, so for X = 100
            // it spans 97 to 102.8.
            double anchorHoleBgSize = 5.8;
            // Full length of the insertion cross arms. Footing crosses add 1 to each half, so
            // their arms reach 3.5 from the centre.
            double insertionPointSize = 5;
            // Only ever used as an opacity value (0.8) for mate markers, the insertion cross and
            // most footing shapes.
            double defOffsetX = 0.8;
            // Only used as the opacity (0.8) of post footing markers.
            double defOffsetY = 0.8;
            // Y of the balloon tip in the balloon's local coordinates, so the tip sits 6 units
            // from the mate point before rotation.
            double selectionHeight = 6;
            // Width of the balloon base, which runs from -1.5 to 1.5 in local X.
            double defWidth = 3;

            // Brush built from a hex string. Footings whose SM_PartNumber is "None" use it, and so
            // does every footing when the mount is not ATRACK.
            var blackBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FF646464");
            // ATRACK mounts draw footing outlines and crosses in orange. Every other mount uses
            // blackBrush.
            Brush FootingForegroundColor = (component2D.ActiveMount == ActiveMountEnum.ATRACK ? Brushes.Orange : blackBrush);

            // A pattern match. Any other kind of Content leaves the method without drawing or
            // calling UpdateLayout.
            if (component2D.Content is Canvas c)
            {
                // This post-family test, uppercased, recurs below. Negated, it gates every mate
                // point shape and the insertion cross, so post families show only footing markers.
                if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                {
                    // Dims the children already in the Canvas before any TEMP shape is added, so
                    // the markers added later keep their own opacity and stand out.
                    foreach (UIElement uiElement in c.Children)
                    {
                        uiElement.Opacity = 0.5;
                    }
                }

                // One-based mate point number shared by the balloon tooltip and the text label. It
                // advances for each mate point, even when the family test skips the drawing.
                int index = 1;
                if (!FootingsOnly)
                {
                    if (component2D.MatePoints.Count > 0)
                    {
                        // Iterates a ToList copy, so shapes can be added to the Canvas while the
                        // loop runs.
                        foreach (MatePoint point in component2D.MatePoints.ToList())
                        {
                            // Angle derived from the mate point's direction vector. It is passed
                            // to RotateTransform, which takes degrees, to turn the balloon toward
                            // that direction.
                            var markingRotation = MathHelper.Trigonometry.VectorToAngle(point.Vector);

                            // Filled disk centred on the mate point: a 5-wide ellipse shifted by
                            // -2.5, so a point at (100, 40) gets its top-left at (97.5, 37.5).
                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                //THE OUTTER CIRCLE
                                var environmentPoint = new Ellipse()
                                {
                                    Stroke = Brushes.DeepSkyBlue,
                                    StrokeThickness = 0.5,
                                    Width = anchorHoleSize,
                                    Height = anchorHoleSize,
                                    Fill = Brushes.DeepSkyBlue,
                                    Opacity = defOffsetX,
                                    RenderTransform = new TranslateTransform { X = point.Point.X - (anchorHoleSize / 2), Y = point.Point.Y - (anchorHoleSize / 2) },
                                    Tag = "TEMP",
                                };
                                // Added before the balloon, label and ring, so those later
                                // children paint over the disk.
                                c.Children.Add(environmentPoint);
                            }

                            // The balloon is built in local coordinates with its origin at the
                            // mate point, then moved and rotated by the wrapper canvas below.
                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                //THE BALLOON
                                var balloon = new Polygon()
                                {
                                    Stroke = Brushes.DeepSkyBlue,
                                    Fill = Brushes.DeepSkyBlue,
                                    ToolTip = string.Format("({0}) {1}", index.ToString(), point.MateType),
                                    StrokeThickness = 0.45,
                                    Opacity = defOffsetX,
                                    Tag = "TEMP"
                                };
                                // Base corners at local y 2.5, the disk's radius, so the balloon
                                // starts at the disk edge.
                                Point balloonPointLeft = new Point(-(defWidth / 2), 2.5);
                                Point balloonPointRight = new Point(defWidth / 2, 2.5);
                                // A slight notch at y 2.7 between the two base corners makes the
                                // back edge shallowly concave.
                                Point balloonPointCenter = new Point(0, 2.7);
                                // With the base points this gives an arrow shape whose tip points
                                // along local +Y, 6 units out.
                                Point balloonPointEnd = new Point(0, selectionHeight);

                                // Order matters for the outline: left, notch, right, tip, then
                                // closing back to left.
                                PointCollection balloonPoints = new PointCollection() { balloonPointLeft, balloonPointCenter, balloonPointRight, balloonPointEnd };

                                balloon.StrokeLineJoin = PenLineJoin.Round;
                                balloon.Points = balloonPoints;

                                // Components with attachments, or that are attachments, get a
                                // different stroke on the balloon only. The fill stays the same.
                                if (component2D.HasAttachments || component2D.IsAttachment)
                                {
                                    balloon.Stroke = GraphicsHelper.Converter.GetBrushFromHexString("#FF0170B0");
                                }

                                // The wrapper canvas carries the transform group so the balloon's
                                // local origin lands on the mate point.
                                Canvas canvas = new Canvas() { Tag = "TEMP" };
                                canvas.Children.Add(balloon);

                                // WPF applies TransformGroup children in order. The translate
                                // first moves the local origin onto the mate point.
                                TransformGroup transformGroup1 = new TransformGroup();
                                TranslateTransform tt = new TranslateTransform() { X = point.Point.X, Y = point.Point.Y };
                                transformGroup1.Children.Add(tt);
                                // The rotation then turns about that same mate point, so the
                                // balloon swings around the disk. At angle 0 the tip sits 6 units
                                // below the point, since canvas Y grows downward.
                                RotateTransform ss = new RotateTransform(markingRotation) { CenterX = point.Point.X, CenterY = point.Point.Y };
                                transformGroup1.Children.Add(ss);
                                canvas.RenderTransform = transformGroup1;

                                c.Children.Add(canvas);
                            }

                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                // Text offset by (-1, -2.7) so a font-size-4 digit sits roughly
                                // over the disk centre. Labels with two digits extend further
                                // right.
                                var labelPoint = new TextBlock()
                                {
                                    Text = index.ToString(),
                                    Foreground = Brushes.White,
                                    FontSize = 4,
                                    Opacity = defOffsetX,
                                    RenderTransform = new TranslateTransform
                                    {
                                        X = point.Point.X - 1,
                                        Y = point.Point.Y - 2.7
                                    },
                                    Tag = "TEMP",
                                };
                                c.Children.Add(labelPoint);
                            }

                            // White ring with no fill, added last in the group, so it outlines the
                            // disk above the balloon and the label.
                            if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                            {
                                //THE OUTTER CIRCLE
                                var environmentPoint = new Ellipse()
                                {
                                    Stroke = Brushes.White,
                                    StrokeThickness = 0.5,
                                    Width = anchorHoleBgSize,
                                    Height = anchorHoleBgSize,
                                    Tag = "TEMP",
                                    Opacity = defOffsetX,
                                    RenderTransform = new TranslateTransform
                                    {
                                        X = point.Point.X - (anchorHoleSize / 2) - 0.5,
                                        Y = point.Point.Y - (anchorHoleSize / 2) - 0.5
                                    },
                                };
                                c.Children.Add(environmentPoint);
                            }

                            // Incremented outside the family check, so numbering counts every mate
                            // point in list order.
                            index++;
                        }
                    }

                    // Red insertion cross centred on InsertionPoint. For InsertionPoint (10, 20)
                    // the horizontal arm runs from 7.5 to 12.5 at y 20. It is skipped for post
                    // families and when FootingsOnly is set.
                    if (!component2D.Family.ToUpper().Contains("POSTS") && component2D.Family.ToUpper() != "POST INSERTABLE")
                    {
                        Line InsertionHLine = new Line()
                        {
                            Stroke = Brushes.Red,
                            StrokeThickness = 0.5,
                            X1 = component2D.InsertionPoint.X - (insertionPointSize / 2),
                            Y1 = component2D.InsertionPoint.Y,
                            X2 = component2D.InsertionPoint.X + (insertionPointSize / 2),
                            Y2 = component2D.InsertionPoint.Y,
                            Opacity = defOffsetX,
                            Tag = "TEMP",
                        };
                        c.Children.Add(InsertionHLine);

                        Line InsertionVLine = new Line()
                        {
                            Stroke = Brushes.Red,
                            StrokeThickness = 0.5,
                            X1 = component2D.InsertionPoint.X,
                            Y1 = component2D.InsertionPoint.Y - (insertionPointSize / 2),
                            X2 = component2D.InsertionPoint.X,
                            Y2 = component2D.InsertionPoint.Y + (insertionPointSize / 2),
                            Opacity = defOffsetX,
                            Tag = "TEMP",
                        };
                        c.Children.Add(InsertionVLine);
                    }
                }

                // Both flags must be final before the drawing loop, because every footing branch
                // below reads them.
                bool hasFootingsOverlap = false;
                bool hasFootings = false;

                // With three footings, hasFootings is set for exactly one "EFO" plus two "EF12"
                // and nothing else, or whenever an overlap part is found. These type checks are
                // case-sensitive, unlike the uppercased checks in the drawing loop.
                if (component2D.FootingPoints.Count == 3)
                {
                    int eveCount = 0;
                    int ef12Counter = 0;
                    int otherCounter = 0;
                    foreach (FootingPoint fp in component2D.FootingPoints.ToList())
                    {
                        if (fp.FootingType == "EFO")
                        {
                            eveCount += 1;
                        }
                        if (fp.FootingType == "EF12")
                            ef12Counter += 1;
                        if (fp.FootingType != "EFO" && fp.FootingType != "EF12")
                            otherCounter += 1;

                        // Overlap is only detected under ATRACK, when any footing's SM_PartNumber
                        // contains "-DS-SM". Every footing is checked, including the EFO one.
                        if (component2D.ActiveMount == ActiveMountEnum.ATRACK)
                        {
                            if (fp.SM_PartNumber.Contains("-DS-SM"))
                                hasFootingsOverlap = true;
                        }
                    }

                    // For example, types EFO, EF12, EF12 give counts 1, 2, 0 and set hasFootings.
                    // EFO, EF12, EF18 give otherCounter 1, so the flag stays false unless overlap
                    // was found.
                    if ((eveCount == 1 && ef12Counter == 2 && otherCounter == 0) || hasFootingsOverlap)
                        hasFootings = true;
                }
                else if (component2D.FootingPoints.Count == 2)
                {
                    // With two footings, both flags can only become true together, through an
                    // ATRACK "-DS-SM" part. Any other footing count leaves both false.
                    foreach (FootingPoint fp in component2D.FootingPoints.ToList())
                    {
                        if (component2D.ActiveMount == ActiveMountEnum.ATRACK)
                        {
                            if (fp.SM_PartNumber.Contains("-DS-SM"))
                            {
                                hasFootings = true;
                                hasFootingsOverlap = true;
                            }
                        }
                    }
                }

                // Dispatches on the uppercased FootingType. Event types get a cross, possibly with
                // a circle and two wedges; EFO and EFR get a rectangle outline and crosses;
                // POSTFOOTING gets a ring and ticks. Unlisted types draw nothing.
                foreach (FootingPoint footingPoint in component2D.FootingPoints.ToList())
                {
                    // The event footing group: EVENTFOOTING and the EF12 to EF44 sizes listed,
                    // matched case-insensitively.
                    if (footingPoint.FootingType.ToUpper() == "EVENTFOOTING" || footingPoint.FootingType.ToUpper() == "EF12" || footingPoint.FootingType.ToUpper() == "EF18" || footingPoint.FootingType.ToUpper() == "EF24" || footingPoint.FootingType.ToUpper() == "EF30" || footingPoint.FootingType.ToUpper() == "EF36" || footingPoint.FootingType.ToUpper() == "EF44")
                    {
                        // The footing's own position by default. The ATRACK branch below may move
                        // its X to an average.
                        Point FP = new Point(footingPoint.Point.X, footingPoint.Point.Y);

                        // Only EF12 footings in the ATRACK case with hasFootings are recentred.
                        // This comparison is case-sensitive, so "ef12" stays at its own point.
                        if (hasFootings && footingPoint.FootingType == "EF12" && component2D.ActiveMount == ActiveMountEnum.ATRACK)
                        {
                            // The three-point case averages only the first two EF12 points in
                            // list order, when there are at least two. The else branch covers two
                            // footings. It averages FootingPoints[0] and [1] whatever their types.
                            if (component2D.FootingPoints.Count == 3)
                            {
                                if (component2D.FootingPoints.Count == 3)
                                {
                                    // Collects the EF12 footings in list order. With fewer than
                                    // two, FP keeps the footing's own point.
                                    var ff = new List<FootingPoint>();

                                    foreach (FootingPoint fp in component2D.FootingPoints.ToList())
                                        if (fp.FootingType == "EF12") ff.Add(fp);

                                    if (ff.Count > 1)
                                    {
                                        // For example, EF12 footings at X 10 and 30 give X 20.
                                        // Each EF12 keeps its own Y, so both crosses share X 20.
                                        var avg = (ff[0].Point.X + ff[1].Point.X) / 2;
                                        FP = new Point(avg, footingPoint.Point.Y);
                                    }
                                }
                            }
                            else
                            {
                                // For example, footings at X 0 and 16 give 8. The current
                                // footing's Y is kept.
                                var avg = (component2D.FootingPoints[0].Point.X + component2D.FootingPoints[1].Point.X) / 2;
                                FP = new Point(avg, footingPoint.Point.Y);
                            }

                            // After recentring, an EF12 footing with SM_PartNumber "None" is
                            // skipped entirely and draws no circle, cross or wedge.
                            if (footingPoint.SM_PartNumber == "None")
                            {
                                continue;
                            }
                        }

                        // The circle is left out only in the ATRACK case where hasFootings is set
                        // without an overlap, such as the EFO plus two EF12 combination. Overlap
                        // circles are orange at opacity 0.4; the others are white at 0.8. Margin
                        // rather than a transform places its top-left 2.5 above and left of FP.
                        if (!hasFootings || component2D.ActiveMount != ActiveMountEnum.ATRACK || hasFootingsOverlap)
                        {
                            //THE OUTTER CIRCLE
                            var environmentPoint = new Ellipse()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                Width = anchorHoleSize,
                                Height = anchorHoleSize,
                                Fill = !hasFootingsOverlap ? Brushes.White : Brushes.Orange,
                                Opacity = hasFootingsOverlap ? 0.4 : defOffsetX,
                                Margin = new Thickness(FP.X - (anchorHoleSize / 2), FP.Y - (anchorHoleSize / 2), 0, 0),
                                ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP",
                            };
                            c.Children.Add(environmentPoint);
                        }

                        //THE HORIZONTAL LINE
                        var horizontalLine = new Line()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = FP.X - (insertionPointSize / 2) - 1,
                            Y1 = FP.Y,
                            X2 = FP.X + (insertionPointSize / 2) + 1,
                            Y2 = FP.Y,
                            Opacity = defOffsetX,
                            Tag = "TEMP",
                        };
                        // The horizontal arm reaches 3.5 each way from FP, so FP.X = 50 spans 46.5
                        // to 53.5. This cross is drawn for every event footing that reaches this
                        // point.
                        c.Children.Add(horizontalLine);

                        //THE VERTICAL LINE
                        var verticalLine = new Line()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = FP.X,
                            Y1 = FP.Y - (insertionPointSize / 2) - 1,
                            X2 = FP.X,
                            Y2 = FP.Y + (insertionPointSize / 2) + 1,
                            Opacity = defOffsetX,
                            Tag = "TEMP",
                        };
                        // Matching vertical arm, 3.5 up and down from FP.Y.
                        c.Children.Add(verticalLine);

                        // Equivalent to not being in the ATRACK hasFootings case. Only then are
                        // the two filled wedges added.
                        if (!hasFootings || (hasFootings && !(component2D.ActiveMount == ActiveMountEnum.ATRACK)))
                        {
                            // The wedge radius is half the insertion cross length, 2.5.
                            // Coordinates are rounded to 5 decimals, so the wedge edges line up
                            // with the cross drawn through the same point.
                            double size = insertionPointSize / 2;
                            var x = System.Math.Round(FP.X, 5);
                            var y = System.Math.Round(FP.Y, 5);

                            var ftP1 = new Polygon()
                            {
                                Stroke = Brushes.Transparent,
                                Fill = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP",
                            };
                            // Upper-left wedge: from the centre up 2.5, through (x-1.6, y-1.6) on
                            // the diagonal, across to 2.5 left, and back to the centre.
                            Point fp1 = new Point(x, y);
                            Point fp2 = new Point(x, System.Math.Round(y - size, 5));
                            Point fp3 = new Point(x - 1.6, y - 1.6);
                            Point fp4 = new Point(x - size, y);
                            Point fp5 = new Point(x, y);
                            PointCollection footingPoints11 = new PointCollection() { fp1, fp2, fp3, fp4, fp5 };
                            ftP1.Points = footingPoints11;
                            c.Children.Add(ftP1);

                            var ftP2 = new Polygon()
                            {
                                Stroke = Brushes.Transparent,
                                Fill = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP",
                            };
                            // The mirrored lower-right wedge, so the two fills sit in opposite
                            // quarters with the cross lines between them.
                            Point fp21 = new Point(x, y);
                            Point fp22 = new Point(x, System.Math.Round(y + size, 5));
                            Point fp23 = new Point(x + 1.6, y + 1.6);
                            Point fp24 = new Point(x + size, y);
                            Point fp25 = new Point(x, y);
                            PointCollection footingPoints12 = new PointCollection() { fp21, fp22, fp23, fp24, fp25 };
                            ftP2.Points = footingPoints12;
                            c.Children.Add(ftP2);
                        }
                    }
                    else if (footingPoint.FootingType.ToUpper() == "EFO")
                    {
                        // The EFO outline is drawn only outside the ATRACK hasFootings case. The
                        // crosses below are drawn either way.
                        if (!hasFootings || (hasFootings && !(component2D.ActiveMount == ActiveMountEnum.ATRACK)))
                        {
                            var width = Convert.ToDouble(footingPoint.FootingWidth);
                            var length = Convert.ToDouble(footingPoint.FootingLength);
                            var xOffset = (length / 2) - (width / 2);
                            var size2 = width / 2;
                            var cxt = 0.0;
                            var cxy = 0.0;
                            // Corner rounding scales with the footing: a width of 6 gives an
                            // ArcRoundness of 2.
                            var roundedPolygon1 = new RoundedCornersPolygon()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 1,
                                ArcRoundness = Convert.ToDouble(footingPoint.FootingWidth) / 3,
                                IsClosed = true
                            };

                            // A length-by-width rectangle centred on the local origin. A length of
                            // 12 and width of 6 give corners (-6,-3), (6,-3), (6,3), (-6,3).
                            roundedPolygon1.Points.Add(new Point(cxt - Convert.ToDouble(footingPoint.FootingLength) / 2, cxy - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(cxt + Convert.ToDouble(footingPoint.FootingLength) / 2, cxy - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(cxt + Convert.ToDouble(footingPoint.FootingLength) / 2, cxy + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new Point(cxt - Convert.ToDouble(footingPoint.FootingLength) / 2, cxy + Convert.ToDouble(footingPoint.FootingWidth) / 2));

                            try
                            {
                                // The angle is negated before rotating. RotateTransform with no
                                // centre turns about the shape's own (0,0), which is the rectangle
                                // centre here.
                                var angle = (-1) * Convert.ToDouble(footingPoint.FootingAngle);
                                roundedPolygon1.RenderTransform = new RotateTransform(angle);
                            }
                            catch
                            { Console.Write("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"); }

                            // If the angle cannot be converted, the message is written to the
                            // console and the rectangle is still added without rotation.
                            roundedPolygon1.Tag = "TEMP";
                            // The Margin moves the shape's local origin, and with it the rectangle
                            // centre, to the footing point rounded to 5 decimals.
                            roundedPolygon1.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                            roundedPolygon1.ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount);
                            c.Children.Add(roundedPolygon1);
                        }

                        // In the ATRACK hasFootings case, two small crosses 4 units left and right
                        // of the EFO point replace the single centred cross.
                        if (hasFootings && component2D.ActiveMount == ActiveMountEnum.ATRACK)
                        {
                            // Each cross arm reaches 2 + 1 = 3 from its centre. A point at X 20
                            // gives crosses at 16 and 24, spanning 13 to 19 and 21 to 27.
                            Point evp1 = new Point(footingPoint.Point.X - 4, footingPoint.Point.Y);
                            Point evp2 = new Point(footingPoint.Point.X + 4, footingPoint.Point.Y);

                            var horizontalLine4 = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = evp1.X - (insertionPointSize / 2.5) - 1,
                                Y1 = evp1.Y,
                                X2 = evp1.X + (insertionPointSize / 2.5) + 1,
                                Y2 = evp1.Y,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(horizontalLine4);

                            var verticalLine5 = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = evp1.X,
                                Y1 = evp1.Y - (insertionPointSize / 2.5) - 1,
                                X2 = evp1.X,
                                Y2 = evp1.Y + (insertionPointSize / 2.5) + 1,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(verticalLine5);

                            var horizontalLine6 = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = evp2.X - (insertionPointSize / 2.5) - 1,
                                Y1 = evp2.Y,
                                X2 = evp2.X + (insertionPointSize / 2.5) + 1,
                                Y2 = evp2.Y,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(horizontalLine6);

                            var verticalLine7 = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = evp2.X,
                                Y1 = evp2.Y - (insertionPointSize / 2.5) - 1,
                                X2 = evp2.X,
                                Y2 = evp2.Y + (insertionPointSize / 2.5) + 1,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(verticalLine7);
                        }
                        else
                        {
                            //THE HORIZONTAL LINE
                            var horizontalLine = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = footingPoint.Point.X - (insertionPointSize / 2.5) - 1,
                                Y1 = footingPoint.Point.Y,
                                X2 = footingPoint.Point.X + (insertionPointSize / 2.5) + 1,
                                Y2 = footingPoint.Point.Y,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(horizontalLine);

                            //THE VERTICAL LINE
                            var verticalLine = new Line()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                                StrokeThickness = 0.5,
                                X1 = footingPoint.Point.X,
                                Y1 = footingPoint.Point.Y - (insertionPointSize / 2.5) - 1,
                                X2 = footingPoint.Point.X,
                                Y2 = footingPoint.Point.Y + (insertionPointSize / 2.5) + 1,
                                Tag = "TEMP",
                                Opacity = defOffsetX
                            };
                            c.Children.Add(verticalLine);
                        }
                    }
                    else if (footingPoint.FootingType.ToUpper() == "EFR")
                    {
                        // Same centred rectangle as EFO, but always drawn regardless of the flags,
                        // and with ArcRoundness 0.1, so the corners stay nearly square.
                        var width = Convert.ToDouble(footingPoint.FootingWidth);
                        var length = Convert.ToDouble(footingPoint.FootingLength);
                        var xOffset = (length / 2) - (width / 2);
                        var size2 = width / 2;
                        var cxt = 0.0;
                        var cxy = 0.0;
                        var roundedPolygon1 = new RoundedCornersPolygon()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                            StrokeThickness = 1,
                            ArcRoundness = 0.1,
                            IsClosed = true
                        };

                        roundedPolygon1.Points.Add(new Point(cxt - Convert.ToDouble(footingPoint.FootingLength) / 2, cxy - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(cxt + Convert.ToDouble(footingPoint.FootingLength) / 2, cxy - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(cxt + Convert.ToDouble(footingPoint.FootingLength) / 2, cxy + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon1.Points.Add(new Point(cxt - Convert.ToDouble(footingPoint.FootingLength) / 2, cxy + Convert.ToDouble(footingPoint.FootingWidth) / 2));


                        // The same guarded rotation: a failed angle conversion leaves the
                        // rectangle unrotated.
                        try
                        {
                            var angle = (-1) * Convert.ToDouble(footingPoint.FootingAngle);
                            roundedPolygon1.RenderTransform = new RotateTransform(angle);
                        }
                        catch
                        { Console.Write("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"); }

                        roundedPolygon1.Tag = "TEMP";
                        // Centre placed on the rounded footing point through Margin, as for EFO.
                        roundedPolygon1.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                        roundedPolygon1.ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount);
                        c.Children.Add(roundedPolygon1);

                        //THE HORIZONTAL LINE
                        var horizontalLine = new Line()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X - (insertionPointSize / 2.5) - 1,
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X + (insertionPointSize / 2.5) + 1,
                            Y2 = footingPoint.Point.Y,
                            Opacity = defOffsetX,
                            Tag = "TEMP"
                        };
                        // A single cross with 3-unit arms on the EFR point, at opacity 0.8.
                        c.Children.Add(horizontalLine);

                        //THE VERTICAL LINE
                        var verticalLine = new Line()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? blackBrush : FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y - (insertionPointSize / 2.5) - 1,
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y + (insertionPointSize / 2.5) + 1,
                            Opacity = defOffsetX,
                            Tag = "TEMP"
                        };
                        c.Children.Add(verticalLine);
                    }
                    else if (footingPoint.FootingType.ToUpper() == "POSTFOOTING")
                    {
                        // Only post families get the ring. Its fill is white unless FileName
                        // contains "-SM", and in that case it is filled with
                        // FootingForegroundColor.
                        if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                        {
                            //THE OUTTER CIRCLE
                            var environmentPoint = new Ellipse()
                            {
                                Stroke = FootingForegroundColor,
                                StrokeThickness = 0.5,
                                Width = anchorHoleSize,
                                Height = anchorHoleSize,
                                Tag = "TEMP",
                            };
                            environmentPoint.Fill = !component2D.FileName.Contains("-SM") ? Brushes.White : FootingForegroundColor;

                            environmentPoint.Opacity = defOffsetY;
                            // Top-left 2.5 above and left of the footing point, which centres the
                            // 5-wide ring on it.
                            environmentPoint.Margin = new Thickness(footingPoint.Point.X - (anchorHoleSize / 2), footingPoint.Point.Y - (anchorHoleSize / 2), 0, 0);
                            // The tooltip's mount is taken from FileName ("-SM" means ATRACK), not
                            // from ActiveMount, unlike the tick tooltips below.
                            environmentPoint.ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.FileName.Contains("-SM") ? ActiveMountEnum.ATRACK : ActiveMountEnum.DEFAULT);
                            c.Children.Add(environmentPoint);
                        }

                        //THE HORIZONTAL LINE
                        var horizontalLine = new Line()
                        {
                            Stroke = FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X - (anchorHoleSize / 2) - 1,
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X - (anchorHoleSize / 2),
                            Y2 = footingPoint.Point.Y,
                            Opacity = defOffsetY,
                            Tag = "TEMP",
                            ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount)
                        };
                        // Four 1-unit ticks start at the ring's edge and point outward. Left tick:
                        // for X 50 it runs from 46.5 to 47.5.
                        c.Children.Add(horizontalLine);

                        var horizontalLine1 = new Line()
                        {
                            Stroke = FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X + (anchorHoleSize / 2),
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X + (anchorHoleSize / 2) + 1,
                            Y2 = footingPoint.Point.Y,
                            Opacity = defOffsetY,
                            Tag = "TEMP",
                            ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount)
                        };
                        // Right tick from X + 2.5 to X + 3.5.
                        c.Children.Add(horizontalLine1);

                        //THE VERTICAL LINE
                        var verticalLine = new Line()
                        {
                            Stroke = FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y - (anchorHoleSize / 2) - 1,
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y - (anchorHoleSize / 2),
                            Opacity = defOffsetY,
                            Tag = "TEMP",
                            ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount)
                        };
                        // Top tick from Y - 3.5 to Y - 2.5.
                        c.Children.Add(verticalLine);

                        var verticalLine1 = new Line()
                        {
                            Stroke = FootingForegroundColor,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y + (anchorHoleSize / 2),
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y + (anchorHoleSize / 2) + 1,
                            Opacity = defOffsetY,
                            Tag = "TEMP",
                            ToolTip = DesignTabFunctions.GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount)
                        };
                        // Bottom tick from Y + 2.5 to Y + 3.5. The ticks are drawn for any family,
                        // so non-post families show four ticks without a ring.
                        c.Children.Add(verticalLine1);
                    }
                }

                // Reached only when the content was a Canvas. It runs once after every shape has
                // been added.
                SitePlan2D.UpdateLayout();
            }
        }
    }
}
