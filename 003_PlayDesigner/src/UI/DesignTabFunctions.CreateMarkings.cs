/*
 * Draws temporary overlay marks onto a component's Canvas content: mate-point markers, an
 * insertion cross, footing symbols chosen by footing type, and labels for post locations. Post
 * families first have their existing children dimmed. Unless FootingsOnly is set, non-post
 * families then get numbered mate markers and a red cross at the insertion point. The footing
 * layout is then sorted by footing count, footing type, part number and mount into mesh-bed and
 * T-mount flags, and these flags decide where each footing symbol sits and which pieces of it are
 * drawn. Each mark is appended to the same Children collection, so later marks paint over earlier
 * ones unless given a ZIndex, and each directly added mark carries the Tag string TEMP.
 */
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfPoint = System.Windows.Point;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Adds the overlay for one component; dt is used only to look up other components when
        /// labelling post locations. FootingsOnly skips the mate markers, the insertion cross and
        /// the post location block, while footing symbols are drawn in every case. Family,
        /// MatePoints, FootingPoints and each FootingType are dereferenced without null checks, and
        /// SM_PartNumber is also dereferenced whenever the mount is T_Mount and there are two or
        /// three footings. Nothing is removed here, so calling this twice on the same component
        /// stacks a second set of marks.
        /// </summary>
        public static void CreateMarkings(DesignTab dt, Component2D component2D, bool FootingsOnly)
        {
            bool showFootingNumbers = false;
            // Sizes are in canvas units. The mate dot is 5 wide and its white ring is 5.8 wide.
            // footingLineWidth is the footing circle's diameter and also sets the cross arm
            // lengths below. Most marks use 0.8 opacity.
            double mateCircle = 5;
            double mateLabel = 5.8;
            double footingLineWidth = 5;
            double componentOpacity = 0.8;
            // These size the mate direction arrow: its base is POST_WIDTH (3) wide at y = 2.5, and
            // its tip is MATERADIUS (6) from the mate point before rotation.
            double MATERADIUS = 6.0;
            double POST_WIDTH = 3.0;

            System.Windows.Point tempPoint0;

            // gray strokes or fills every footing whose SM_PartNumber is "None", whatever the
            // mount.
            System.Windows.Media.Brush gray = GraphicsHelper.Converter.GetBrushFromHexString("#FF646464");
            // Footings with a real part number use brush, which is orange for a T_Mount component
            // and gray otherwise, so only T-mount footings stand out in colour.
            System.Windows.Media.Brush brush = component2D.ActiveMount == PlayDesignerData.ActiveMountEnum.T_Mount ? Brushes.Orange : gray;

            // The as cast yields null for any Content that is not a Canvas, and then both blocks
            // below are skipped and the method adds nothing.
            Canvas tempCanvas2 = component2D.Content as Canvas;

            // Posts are dimmed only when Content is a Canvas, and any other Content is skipped.
            // Only the children present at this point are dimmed, and the marks added afterwards
            // keep their own opacity. Family must not be null, since ToUpper is called on it.
            if (tempCanvas2 != null && (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                foreach (UIElement element in tempCanvas2.Children)
                    element.Opacity = 0.5;

            // This next part adds mate points and location markings
            if (tempCanvas2 != null)
            {
                // i is the 1-based mate number shown in the arrow tooltip and the number text, so
                // numbering follows the order of MatePoints.
                int i = 1;
                // Mate Points
                if (!FootingsOnly)
                {
                    // The test skips the loop when there are no mate points, but MatePoints must
                    // still be non-null.
                    if (component2D.MatePoints.Count > 0)
                    {
                        // Each mate point adds up to four elements in this order: dot, arrow,
                        // number, ring. The white number therefore paints over the blue dot, and
                        // the ring paints over both.
                        foreach (MatePoint mate in component2D.MatePoints)
                        {
                            double ang;
                            // The angle is used only to rotate the direction arrow; the dot,
                            // number and ring stay unrotated.
                            ang = MathHelper.Trigonometry.VectorToAngle(mate.Vector);
                            #region MatePoint
                            // Post families get no mate marks at all. The same family test is
                            // repeated before each region, so all four regions are either drawn or
                            // skipped together.
                            if (!(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                            {
                                // The dot is centred on the mate point by moving it back half its
                                // diameter. For a mate at (40, 20), its top-left corner is at
                                // (37.5, 17.5).
                                var matePoint = new System.Windows.Shapes.Ellipse
                                {
                                    Stroke = Brushes.DeepSkyBlue,
                                    StrokeThickness = 0.5,
                                    Width = mateCircle,
                                    Height = mateCircle,
                                    Fill = System.Windows.Media.Brushes.DeepSkyBlue,
                                    Opacity = componentOpacity,
                                    RenderTransform = new System.Windows.Media.TranslateTransform()
                                    {
                                        X = mate.Point.X - mateCircle / 2,
                                        Y = mate.Point.Y - mateCircle / 2
                                    },
                                    Tag = "TEMP"
                                };
                                tempCanvas2.Children.Add(matePoint);
                            }
                            #endregion

                            #region MateType Marker
                            if (!(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                            {
                                // The tooltip joins the mate number with the mate type, e.g. "(1)
                                // " followed by the MateType text for the first mate point.
                                Polygon polygon = new Polygon
                                {
                                    Stroke = System.Windows.Media.Brushes.DeepSkyBlue,
                                    Fill = System.Windows.Media.Brushes.DeepSkyBlue,
                                    ToolTip = $"({i.ToString()}) {mate.MateType}",
                                    StrokeThickness = 0.45,
                                    Opacity = componentOpacity,
                                    Tag = "TEMP"
                                };
                                // The arrow is built around the origin, pointing along +Y: a
                                // shallow notched base from (-1.5, 2.5) through (0, 2.7) to (1.5,
                                // 2.5), then the tip at (0, 6). The base starts at the dot's 2.5
                                // radius, so the arrow sticks out from the dot's edge.
                                WpfPoint wpfPoint1 = new WpfPoint(-(POST_WIDTH / 2), 2.5);
                                WpfPoint wpfPoint2 = new WpfPoint(POST_WIDTH / 2, 2.5);
                                WpfPoint wpfPoint3 = new WpfPoint(0, 2.7);
                                WpfPoint wpfPoint4 = new WpfPoint(0, MATERADIUS);
                                System.Windows.Media.PointCollection myPointCollection = new System.Windows.Media.PointCollection
                                {
                                    wpfPoint1,
                                    wpfPoint3,
                                    wpfPoint2,
                                    wpfPoint4
                                };
                                // Round joins soften the sharp tip and the notch corners of the
                                // thin polygon.
                                polygon.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                                polygon.Points = myPointCollection;

                                // Only the outline colour changes for components with attachments
                                // or for attachments themselves; the fill stays DeepSkyBlue.
                                if (component2D.HasAttachments || component2D.IsAttachment)
                                {
                                    polygon.Stroke = GraphicsHelper.Converter.GetBrushFromHexString("#FF0170B0");
                                }

                                // The arrow gets its own Canvas so the translate and rotate can be
                                // applied as one RenderTransform without touching any other mark.
                                Canvas canvas = new Canvas
                                {
                                    Tag = "TEMP"
                                };
                                canvas.Children.Add(polygon);

                                // In a TransformGroup the children apply in order. The arrow is
                                // first moved from the origin onto the mate point, so the rotation
                                // that follows must pivot on the mate point itself, not on the
                                // origin.
                                TransformGroup transformGroup = new TransformGroup();
                                System.Windows.Media.TranslateTransform tr = new System.Windows.Media.TranslateTransform
                                {
                                    X = mate.Point.X,
                                    Y = mate.Point.Y
                                };
                                transformGroup.Children.Add(tr);
                                // A positive WPF angle turns clockwise on screen because Y grows
                                // downward. For example, ang = 90 moves the tip offset (0, 6) to
                                // (-6, 0), so the arrow then points left of the mate point.
                                RotateTransform rotateTransform = new RotateTransform(ang)
                                {
                                    CenterX = mate.Point.X,
                                    CenterY = mate.Point.Y
                                };
                                transformGroup.Children.Add(rotateTransform);
                                canvas.RenderTransform = transformGroup;
                                tempCanvas2.Children.Add(canvas);
                            }
                            #endregion

                            #region MatePoint Number
                            // The number is placed 1 unit left and 2.7 units up from the mate
                            // point, which roughly centres a size-4 digit over the 5-wide dot.
                            if (!(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                            {
                                // Shape mate point number text
                                var textBlock = new System.Windows.Controls.TextBlock
                                {
                                    Text = i.ToString(),
                                    Foreground = System.Windows.Media.Brushes.White,
                                    FontSize = 4,
                                    Opacity = componentOpacity,
                                    RenderTransform = new System.Windows.Media.TranslateTransform()
                                    {
                                        X = mate.Point.X - 1,
                                        Y = mate.Point.Y - 2.7
                                    },
                                    Tag = "TEMP"
                                };
                                tempCanvas2.Children.Add(textBlock);
                            }
                            #endregion

                            #region MatePoint Anchor
                            // The ring is 5.8 wide and its corner sits 3 units up and left of the
                            // mate point, so its centre lands at the mate point minus 0.1 on each
                            // axis and it just encloses the 5-wide dot.
                            if (!(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                            {
                                // Shape mate point tie anchor
                                var matePointTieAnchor = new System.Windows.Shapes.Ellipse
                                {
                                    Stroke = Brushes.White,
                                    StrokeThickness = 0.5,
                                    Width = mateLabel,
                                    Height = mateLabel,
                                    Tag = "TEMP",
                                    Opacity = componentOpacity,
                                    RenderTransform = new System.Windows.Media.TranslateTransform()
                                    {
                                        X = mate.Point.X - mateCircle / 2 - 0.5,
                                        Y = mate.Point.Y - mateCircle / 2 - 0.5
                                    }
                                };

                                tempCanvas2.Children.Add(matePointTieAnchor);
                            }
                            #endregion

                            // i advances for every mate point, including those of post families
                            // where nothing was drawn, so numbers stay tied to list positions.
                            i++;
                        }
                    }

                    // Modified to account for Post Inserts
                    if (!(component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE"))
                    {
                        // Shape Location cross
                        Line linefootingplusx = new System.Windows.Shapes.Line
                        {
                            Stroke = System.Windows.Media.Brushes.Red,
                            StrokeThickness = 0.5,
                            X1 = component2D.InsertionPoint.X - footingLineWidth / 2,
                            Y1 = component2D.InsertionPoint.Y,
                            X2 = component2D.InsertionPoint.X + footingLineWidth / 2,
                            Y2 = component2D.InsertionPoint.Y,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        // The horizontal arm spans InsertionPoint.X ± 2.5, and the vertical arm
                        // added next spans Y ± 2.5. Together they make a red plus 5 units across,
                        // centred on the insertion point.
                        tempCanvas2.Children.Add(linefootingplusx);
                        Line linefootingploty = new System.Windows.Shapes.Line
                        {
                            Stroke = System.Windows.Media.Brushes.Red,
                            StrokeThickness = 0.5,
                            X1 = component2D.InsertionPoint.X,
                            Y1 = component2D.InsertionPoint.Y - footingLineWidth / 2,
                            X2 = component2D.InsertionPoint.X,
                            Y2 = component2D.InsertionPoint.Y + footingLineWidth / 2,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingploty);
                    }
                }

                // Footings
                #region Footings
                // Mesh Bed
                bool isMeshBed = false;
                // isTMount is set when a T_Mount component has a footing whose part number
                // contains "-DS-SM". It turns footing circles orange and semi-transparent further
                // down.
                bool isTMount = false;
                bool isTIC = false;
                // Layouts are sorted by footing count. isMeshBed can only become true with exactly
                // three or exactly two footings, never with four or any other count.
                if (component2D.FootingPoints.Count == 4)
                {
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        // With four footings, the T_Mount check comes first in the condition, so
                        // part numbers are compared only for T_Mount components.
                        if (component2D.ActiveMount == PlayDesignerData.ActiveMountEnum.T_Mount && footingPoint.SM_PartNumber == "BE-0450")
                            isTIC = true;
                    }
                }
                else if (component2D.FootingPoints.Count == 3)
                {
                    // count tallies EFO footings, count2 EF12 footings, and count3 everything
                    // else. These comparisons are case-sensitive, unlike the upper-cased matching
                    // in the drawing loop below.
                    int count = 0;
                    int count2 = 0;
                    int count3 = 0;
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        if (footingPoint.FootingType == "EFO")
                        {
                            count++;
                            tempPoint0 = footingPoint.Point;
                        }
                        if (footingPoint.FootingType == "EF12")
                            count2++;
                        if (footingPoint.FootingType != "EFO" && footingPoint.FootingType != "EF12")
                            count3++;
                        // The && means SM_PartNumber is read only for T_Mount components, so a
                        // null part number fails only there.
                        if (component2D.ActiveMount == ActiveMountEnum.T_Mount && footingPoint.SM_PartNumber.Contains("-DS-SM"))
                            isTMount = true;
                    }
                    // The non-short-circuit | evaluates both sides, but both are plain booleans,
                    // so the result is the same as ||. Example: types EFO, EF12, EF12 give counts
                    // 1, 2, 0 and a mesh bed on any mount; adding a fourth type is impossible
                    // here, and replacing one EF12 with EF18 gives 1, 1, 1 and no mesh bed unless
                    // isTMount is set.
                    if ((count == 1 && count2 == 2 && count3 == 0) | isTMount)
                        isMeshBed = true;
                }
                else if (component2D.FootingPoints.Count == 2)
                {
                    foreach (FootingPoint footingPoint in component2D.FootingPoints)
                    {
                        // With two footings, one T_Mount footing whose part number contains
                        // "-DS-SM" marks the layout as both a mesh bed and a T-mount.
                        if (component2D.ActiveMount == ActiveMountEnum.T_Mount && footingPoint.SM_PartNumber.Contains("-DS-SM"))
                        {
                            isMeshBed = true;
                            isTMount = true;
                        }
                    }
                }

                // Each footing is drawn by matching its upper-cased FootingType against four
                // groups: the event footing sizes, EFO, EFR and POSTFOOTING. Any other type draws
                // nothing.
                foreach (FootingPoint footingPoint in component2D.FootingPoints)
                {
                    // Any case of these names matches, e.g. "ef12" is drawn the same as "EF12".
                    // The mesh-bed test on the next line, however, still needs the exact text
                    // "EF12".
                    if (footingPoint.FootingType.ToUpper() == "EVENTFOOTING" ||
                        footingPoint.FootingType.ToUpper() == "EF12" ||
                        footingPoint.FootingType.ToUpper() == "EF18" ||
                        footingPoint.FootingType.ToUpper() == "EF24" ||
                        footingPoint.FootingType.ToUpper() == "EF30" ||
                        footingPoint.FootingType.ToUpper() == "EF36" ||
                        footingPoint.FootingType.ToUpper() == "EF44")
                    {
                        // By default the symbol sits on the footing's own point; only the mesh-bed
                        // T-mount EF12 case below moves it.
                        WpfPoint tempPoint = new WpfPoint(footingPoint.Point.X, footingPoint.Point.Y);
                        // Only EF12 footings in a mesh-bed T-mount layout are moved. Their Y stays
                        // their own and only X is shared, so both EF12 footings draw on one
                        // vertical line.
                        if (isMeshBed && footingPoint.FootingType == "EF12" && component2D.ActiveMount == ActiveMountEnum.T_Mount)
                        {
                            // This is the three-footing T-mount case, where the midpoint is taken
                            // between the two EF12 footings. With fewer than two EF12 footings
                            // the symbol stays at its own point.
                            if (component2D.FootingPoints.Count == 3)
                            {
                                if (component2D.FootingPoints.Count == 3)
                                {

                                    // The EF12 footings are gathered in list order, and only the
                                    // first two are averaged.
                                    var ef12points = new List<FootingPoint>();
                                    foreach (FootingPoint point in component2D.FootingPoints)
                                        if (point.FootingType == "EF12")
                                            ef12points.Add(point);

                                    if (ef12points.Count >= 2)
                                    {
                                        // Example: EF12 footings at x = 10 and x = 30 give centerX
                                        // = 20, so each EF12 symbol is drawn at (20, its own Y).
                                        var centerX = (ef12points[0].Point.X + ef12points[1].Point.X) / 2.0;
                                        tempPoint = new WpfPoint(centerX, footingPoint.Point.Y);
                                    }
                                }
                            }
                            else
                            {
                                // This branch is reached only with two footings, since
                                // three-footing layouts take the branch above and other counts
                                // never set isMeshBed. It averages the first two footings whatever
                                // their types; for x = 0 and x = 16 that gives centerX = 8.
                                var centerX = (component2D.FootingPoints[0].Point.X + component2D.FootingPoints[1].Point.X) / 2.0;
                                tempPoint = new WpfPoint(centerX, footingPoint.Point.Y);
                            }

                            // Within a mesh-bed T-mount layout, an EF12 footing with part number
                            // "None" draws nothing at all: the circle, cross and quarter fills are
                            // all skipped.
                            if (footingPoint.SM_PartNumber == "None")
                                continue;
                        }


                        // The circle is skipped only for a mesh-bed T-mount layout where isTMount
                        // is false, as in the three-footing EFO/EF12/EF12 case on a T_Mount
                        // without a "-DS-SM" part. Every other layout draws it.
                        if (!(isMeshBed) || !(component2D.ActiveMount == ActiveMountEnum.T_Mount) || (isMeshBed && component2D.ActiveMount == ActiveMountEnum.T_Mount && isTMount))
                        {
                            // Shape footing point circle
                            var linefootingcircle = new System.Windows.Shapes.Ellipse
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                Width = footingLineWidth,
                                Height = footingLineWidth,
                                Fill = isTMount ? System.Windows.Media.Brushes.Orange : System.Windows.Media.Brushes.White,
                                Opacity = isTMount ? 0.4 : componentOpacity,
                                Margin = new Thickness(tempPoint.X - footingLineWidth / 2, tempPoint.Y - footingLineWidth / 2, 0, 0),
                                ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP"
                            };
                            // The circle is 5 wide with its corner half a diameter up and left of
                            // tempPoint, so it is centred there. It is filled orange at 0.4
                            // opacity for T-mount layouts and white at 0.8 otherwise.
                            tempCanvas2.Children.Add(linefootingcircle);
                        }


                        // Shape footing point line
                        Line linefootingplusx = new System.Windows.Shapes.Line
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                            StrokeThickness = 0.5,
                            X1 = tempPoint.X - footingLineWidth / 2 - 1,
                            Y1 = tempPoint.Y,
                            X2 = tempPoint.X + footingLineWidth / 2 + 1,
                            Y2 = tempPoint.Y,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        // Each cross arm reaches 2.5 + 1 = 3.5 units from the centre, so the cross
                        // sticks out 1 unit past the 5-wide circle on every side. For a centre at
                        // (20, 10), the horizontal arm runs from x 16.5 to 23.5.
                        tempCanvas2.Children.Add(linefootingplusx);
                        // Shape footing point line
                        Line linefootingploty = new System.Windows.Shapes.Line
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                            StrokeThickness = 0.5,
                            X1 = tempPoint.X,
                            Y1 = tempPoint.Y - footingLineWidth / 2 - 1,
                            X2 = tempPoint.X,
                            Y2 = tempPoint.Y + footingLineWidth / 2 + 1,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingploty);

                        // The two filled quarters mark every event footing except those in a
                        // mesh-bed T-mount layout, so in those layouts only the circle and cross
                        // are shown.
                        if (!isMeshBed || (isMeshBed && !(component2D.ActiveMount == ActiveMountEnum.T_Mount)))
                        {
                            // Rounding the centre to 5 decimals keeps the start and end points of
                            // each wedge identical, so the closed outline comes back to exactly
                            // the same spot.
                            double _R = footingLineWidth / 2;
                            double _X = Math.Round(tempPoint.X, 5);
                            double _Y = Math.Round(tempPoint.Y, 5);

                            #region Semicircle LeftSide
                            Polygon myPolygonLeftSemicicle = new Polygon
                            {
                                Stroke = System.Windows.Media.Brushes.Transparent,
                                Fill = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP"
                            };

                            // The wedge runs from the centre up to the top edge (R = 2.5 above),
                            // through a diagonal point 1.6 up and 1.6 left (about 2.26 from
                            // centre), to the left edge and back. This fills roughly the
                            // upper-left quarter of the circle.
                            WpfPoint p1 = new WpfPoint(_X, _Y);
                            WpfPoint p2 = new WpfPoint(_X, Math.Round(_Y - _R, 5));
                            WpfPoint p3 = new WpfPoint(_X - 1.6, _Y - 1.6);
                            WpfPoint p4 = new WpfPoint(_X - _R, _Y);
                            WpfPoint p5 = new WpfPoint(_X, _Y);
                            System.Windows.Media.PointCollection myPointCollection = new System.Windows.Media.PointCollection
                            {
                                p1,
                                p2,
                                p3,
                                p4,
                                p5
                            };
                            myPolygonLeftSemicicle.Points = myPointCollection;
                            tempCanvas2.Children.Add(myPolygonLeftSemicicle);
                            #endregion

                            #region Semicircle RightSide
                            Polygon myPolygonRightSemicicle = new Polygon
                            {
                                Stroke = System.Windows.Media.Brushes.Transparent,
                                Fill = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                                Tag = "TEMP"
                            };

                            // The mirror wedge goes down to the bottom edge, through (+1.6, +1.6)
                            // to the right edge and back, filling roughly the lower-right quarter.
                            // The two filled quarters sit on opposite corners of the circle.
                            WpfPoint ps1 = new WpfPoint(_X, _Y);
                            WpfPoint ps2 = new WpfPoint(_X, Math.Round(_Y + _R, 5));
                            WpfPoint ps3 = new WpfPoint(_X + 1.6, _Y + 1.6);
                            WpfPoint ps4 = new WpfPoint(_X + _R, _Y);
                            WpfPoint ps5 = new WpfPoint(_X, _Y);
                            System.Windows.Media.PointCollection mysPointCollection = new System.Windows.Media.PointCollection
                            {
                                ps1,
                                ps2,
                                ps3,
                                ps4,
                                ps5
                            };
                            myPolygonRightSemicicle.Points = mysPointCollection;
                            tempCanvas2.Children.Add(myPolygonRightSemicicle);
                            #endregion
                        }
                    }
                    else if (footingPoint.FootingType.ToUpper() == "EFO")
                    {
                        if (!isMeshBed || (isMeshBed && !(component2D.ActiveMount == ActiveMountEnum.T_Mount)))
                        {
                            double w = Convert.ToDouble(footingPoint.FootingWidth);
                            double l = Convert.ToDouble(footingPoint.FootingLength);
                            double len_tl = l / 2 - w / 2;
                            double theta = w / 2;
                            double x = 0;
                            double y = 0;

                            // The EFO outline is a rounded rectangle, drawn only outside mesh-bed
                            // T-mount layouts. Its corner rounding is a third of the width, e.g. 4
                            // for a width of 12.
                            var roundedPolygon1 = new RoundedCornersPolygon()
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 1.0,
                                ArcRoundness = Convert.ToDouble(footingPoint.FootingWidth) / 3,
                                IsClosed = true,
                            };
                            // The corners are built around the origin, not the footing point. For
                            // length 24 and width 12, they are (-12, -6), (12, -6), (12, 6) and
                            // (-12, 6).
                            roundedPolygon1.Points.Add(new System.Windows.Point(x - Convert.ToDouble(footingPoint.FootingLength) / 2, y - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new System.Windows.Point(x + Convert.ToDouble(footingPoint.FootingLength) / 2, y - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new System.Windows.Point(x + Convert.ToDouble(footingPoint.FootingLength) / 2, y + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                            roundedPolygon1.Points.Add(new System.Windows.Point(x - Convert.ToDouble(footingPoint.FootingLength) / 2, y + Convert.ToDouble(footingPoint.FootingWidth) / 2));

                            // Only the angle conversion is guarded. If FootingWidth or
                            // FootingLength cannot be converted, the exception above leaves this
                            // method, and any marks already added stay on the canvas.
                            try
                            {
                                // The angle is negated before rotating, e.g. FootingAngle 30
                                // becomes RotateTransform(-30), which turns the outline 30 degrees
                                // counter-clockwise on screen. If conversion fails, the outline
                                // stays unrotated and a message goes to the console.
                                double tempDouble = -1 * Convert.ToDouble(footingPoint.FootingAngle);
                                roundedPolygon1.RenderTransform = new RotateTransform(tempDouble);
                            }
                            catch
                            {
                                Console.Write(String.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                            }
                            roundedPolygon1.Tag = "TEMP";

                            // The Margin moves the element's local origin onto the footing point.
                            // The rotation above pivots on that same origin because
                            // RenderTransformOrigin is left at (0, 0), so the rectangle spins
                            // about the footing's centre.
                            roundedPolygon1.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                            roundedPolygon1.ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount);
                            tempCanvas2.Children.Add(roundedPolygon1);
                        }

                        // In a mesh-bed T-mount layout, the EFO point gets two small crosses 4
                        // units to its left and right instead of one cross at its centre.
                        if (isMeshBed && component2D.ActiveMount == ActiveMountEnum.T_Mount)
                        {
                            // Only p1 and p3 place crosses. For an EFO at x = 20, the crosses are
                            // centred at x = 16 and x = 24.
                            WpfPoint p1 = new WpfPoint(footingPoint.Point.X - 4, footingPoint.Point.Y);
                            WpfPoint p2 = new WpfPoint(footingPoint.Point.X, footingPoint.Point.Y);
                            WpfPoint p3 = new WpfPoint(footingPoint.Point.X + 4, footingPoint.Point.Y);
                            // These smaller crosses use 5 / 2.5 + 1 = 3 units per arm, so each
                            // cross is 6 units across.
                            Line linefootingplusx1 = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = p1.X - footingLineWidth / 2.5 - 1,
                                Y1 = p1.Y,
                                X2 = p1.X + footingLineWidth / 2.5 + 1,
                                Y2 = p1.Y,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            tempCanvas2.Children.Add(linefootingplusx1);
                            Line linefootingploty1 = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = p1.X,
                                Y1 = p1.Y - footingLineWidth / 2.5 - 1,
                                X2 = p1.X,
                                Y2 = p1.Y + footingLineWidth / 2.5 + 1,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            tempCanvas2.Children.Add(linefootingploty1);
                            Line linefootingplusx2 = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = p3.X - footingLineWidth / 2.5 - 1,
                                Y1 = p3.Y,
                                X2 = p3.X + footingLineWidth / 2.5 + 1,
                                Y2 = p3.Y,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            tempCanvas2.Children.Add(linefootingplusx2);
                            Line linefootingploty2 = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = p3.X,
                                Y1 = p3.Y - footingLineWidth / 2.5 - 1,
                                X2 = p3.X,
                                Y2 = p3.Y + footingLineWidth / 2.5 + 1,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            tempCanvas2.Children.Add(linefootingploty2);
                        }
                        else
                        {
                            // Shape footing point line
                            Line linefootingplusx = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = footingPoint.Point.X - footingLineWidth / 2.5 - 1,
                                Y1 = footingPoint.Point.Y,
                                X2 = footingPoint.Point.X + footingLineWidth / 2.5 + 1,
                                Y2 = footingPoint.Point.Y,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            // Outside mesh-bed T-mount layouts, a single 6-unit cross marks the
                            // EFO centre, in the same style as the EFR cross below.
                            tempCanvas2.Children.Add(linefootingplusx);
                            // Shape footing point line
                            Line linefootingploty = new System.Windows.Shapes.Line
                            {
                                Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                                StrokeThickness = 0.5,
                                X1 = footingPoint.Point.X,
                                Y1 = footingPoint.Point.Y - footingLineWidth / 2.5 - 1,
                                X2 = footingPoint.Point.X,
                                Y2 = footingPoint.Point.Y + footingLineWidth / 2.5 + 1,
                                Tag = "TEMP",
                                Opacity = componentOpacity
                            };
                            tempCanvas2.Children.Add(linefootingploty);
                        }
                    }
                    else if (footingPoint.FootingType.ToUpper() == "EFR")
                    {
                        // EFR footings are drawn the same way in every layout: the mesh-bed flags
                        // do not affect them.
                        double w = Convert.ToDouble(footingPoint.FootingWidth);
                        double l = Convert.ToDouble(footingPoint.FootingLength);
                        double len_tl = l / 2 - w / 2;
                        double theta = w / 2;
                        double x = 0;
                        double y = 0;

                        // Unlike EFO, the corner rounding is fixed at 0.1 whatever the width, so
                        // the EFR outline looks almost square-cornered.
                        var roundedPolygon = new RoundedCornersPolygon()
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                            StrokeThickness = 1.0,
                            ArcRoundness = 0.1,
                            IsClosed = true,
                        };

                        // The corners are built around the origin exactly as for EFO. The
                        // negated-angle rotation and the footing-point Margin that follow place
                        // and turn the rectangle about its centre.
                        roundedPolygon.Points.Add(new System.Windows.Point(x - Convert.ToDouble(footingPoint.FootingLength) / 2, y - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon.Points.Add(new System.Windows.Point(x + Convert.ToDouble(footingPoint.FootingLength) / 2, y - Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon.Points.Add(new System.Windows.Point(x + Convert.ToDouble(footingPoint.FootingLength) / 2, y + Convert.ToDouble(footingPoint.FootingWidth) / 2));
                        roundedPolygon.Points.Add(new System.Windows.Point(x - Convert.ToDouble(footingPoint.FootingLength) / 2, y + Convert.ToDouble(footingPoint.FootingWidth) / 2));

                        try
                        {
                            double tempDouble = -1 * Convert.ToDouble(footingPoint.FootingAngle);
                            roundedPolygon.RenderTransform = new RotateTransform(tempDouble);
                        }
                        catch
                        {
                            Console.Write(String.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                        }
                        roundedPolygon.Tag = "TEMP";

                        // The Margin moves the origin of the rounded rectangle onto the footing
                        // point, with both coordinates rounded to 5 decimals.
                        roundedPolygon.Margin = new Thickness(Math.Round(footingPoint.Point.X, 5), Math.Round(footingPoint.Point.Y, 5), 0, 0);
                        roundedPolygon.ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount);
                        tempCanvas2.Children.Add(roundedPolygon);

                        // Shape footing point line
                        Line linefootingplusx = new System.Windows.Shapes.Line
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X - footingLineWidth / 2.5 - 1,
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X + footingLineWidth / 2.5 + 1,
                            Y2 = footingPoint.Point.Y,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        // The EFR cross uses the same 3-unit arms as the EFO cross and is added
                        // after the rectangle, so it paints on top of it.
                        tempCanvas2.Children.Add(linefootingplusx);
                        // Shape footing point line
                        Line linefootingploty = new System.Windows.Shapes.Line
                        {
                            Stroke = footingPoint.SM_PartNumber == "None" ? gray : brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y - footingLineWidth / 2.5 - 1,
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y + footingLineWidth / 2.5 + 1,
                            Opacity = componentOpacity,
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingploty);
                    }
                    else if (footingPoint.FootingType.ToUpper() == "POSTFOOTING")
                    {
                        // Only post families get the filled circle. Any other family that lists a
                        // POSTFOOTING still gets the four ticks below without the circle.
                        if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                        {
                            // Shape footing point circle
                            var linefootingcircle = new System.Windows.Shapes.Ellipse
                            {
                                Stroke = brush,
                                StrokeThickness = 0.5,
                                Width = footingLineWidth,
                                Height = footingLineWidth,
                                Tag = "TEMP",
                                Fill = component2D.FileName.Contains($"-SM") ? brush : System.Windows.Media.Brushes.White,
                                Opacity = componentOpacity,
                                Margin = new Thickness(footingPoint.Point.X - footingLineWidth / 2, footingPoint.Point.Y - footingLineWidth / 2, 0, 0),
                                ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.FileName.Contains("-SM") ? ActiveMountEnum.T_Mount : ActiveMountEnum.Standard)
                            };
                            // The circle is filled with brush when FileName contains "-SM", and
                            // white otherwise. Its tooltip takes the mount from that same FileName
                            // test rather than from ActiveMount, while the ticks below use
                            // ActiveMount.
                            tempCanvas2.Children.Add(linefootingcircle);
                        }
                        // Shape footing point line
                        Line linefootingplusX1 = new System.Windows.Shapes.Line
                        {
                            Stroke = brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X - footingLineWidth / 2 - 1,
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X - footingLineWidth / 2,
                            Y2 = footingPoint.Point.Y,
                            Opacity = componentOpacity,
                            ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                            Tag = "TEMP"
                        };
                        // The four ticks are each 1 unit long and run from the circle's edge (2.5
                        // from centre) to 3.5 from centre. They form a broken plus that leaves the
                        // circle's interior clear, e.g. from x 16.5 to 17.5 for a centre at 20.
                        tempCanvas2.Children.Add(linefootingplusX1);
                        // Shape footing point line
                        Line linefootingplusX2 = new System.Windows.Shapes.Line
                        {
                            Stroke = brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X + footingLineWidth / 2,
                            Y1 = footingPoint.Point.Y,
                            X2 = footingPoint.Point.X + footingLineWidth / 2 + 1,
                            Y2 = footingPoint.Point.Y,
                            Opacity = componentOpacity,
                            ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingplusX2);
                        // Shape footing point line
                        Line linefootingplusY1 = new System.Windows.Shapes.Line
                        {
                            Stroke = brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y - footingLineWidth / 2 - 1,
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y - footingLineWidth / 2,
                            Opacity = componentOpacity,
                            ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingplusY1);
                        // Shape footing point line
                        Line linefootingplusY2 = new System.Windows.Shapes.Line
                        {
                            Stroke = brush,
                            StrokeThickness = 0.5,
                            X1 = footingPoint.Point.X,
                            Y1 = footingPoint.Point.Y + footingLineWidth / 2,
                            X2 = footingPoint.Point.X,
                            Y2 = footingPoint.Point.Y + footingLineWidth / 2 + 1,
                            Opacity = componentOpacity,
                            ToolTip = GetFootingInformation(footingPoint, component2D.Family, component2D.ActiveMount),
                            Tag = "TEMP"
                        };
                        tempCanvas2.Children.Add(linefootingplusY2);

                    }
                }
                #endregion

                #region PostLocations
                // Post location markers are added only when FootingsOnly is false and
                // showFootingNumbers is set, and only if PostLocations has entries.
                if (!FootingsOnly)
                {
                    if (showFootingNumbers)
                    {
                        if (component2D.PostLocations.Count != 0)
                        {
                            foreach (Data_Structures.PostInformation postINFO in component2D.PostLocations)
                            {
                                // Each marker is a 12-wide ellipse with X = Y = -6, so it is
                                // centred on the canvas placed at the post position. The stroke is
                                // SkyBlue when the post's Filename starts with "S", and LightGreen
                                // otherwise.
                                WpfPoint point = postINFO.Position;
                                int Width = 12;
                                int Height = 12;
                                int X = -Width / 2;
                                int Y = -Height / 2;
                                Ellipse ellipse = new Ellipse
                                {
                                    Width = Width,
                                    Height = Height,
                                    Stroke = (postINFO.Filename.Substring(0, 1) == "S") ? Brushes.SkyBlue : Brushes.LightGreen,
                                    Fill = Brushes.White,
                                    Margin = new Thickness(X, Y, 0, 0)
                                };


                                // The 45 by 26 label sits 17 left and 7 above the ellipse corner,
                                // which centres it on the ellipse: (-23 + 22.5, -13 + 13) is the
                                // same point as the ellipse centre.
                                Label label = new Label
                                {
                                    Margin = new Thickness(X - 17, Y - 7, 0, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    FontSize = 6,
                                    Height = 26,
                                    Width = 45
                                };

                                // If the post's component cannot be found or its filename cannot
                                // be read, the exception is written to the console and the label
                                // is added without content.
                                try
                                {
                                    var filename = GetComponent2DFromID(dt, postINFO.PostID).FileName;
                                    label.Content = ((Utilities.Utilities.GetPostHeightfromFilename(filename, false) + 41) / 12).ToString();
                                }
                                catch (Exception ex) { Console.WriteLine(ex.Message); }
                                // Both the ellipse and the label sit inside one Canvas at the post
                                // position, so the single Margin places the pair together.
                                var canvas = new Canvas
                                {
                                    Margin = new Thickness(point.X, point.Y, 0, 0),
                                    Opacity = 1,
                                    Tag = "TEMP"
                                };
                                canvas.Children.Add(ellipse);
                                canvas.Children.Add(label);
                                // The very high ZIndex draws these labels above every other child
                                // of the component canvas, whatever order they were added in.
                                Panel.SetZIndex(canvas, 9999999);
                                tempCanvas2.Children.Add(canvas);
                            }
                        }
                    }
                }
            }
            #endregion
        }
    }
}
