/*
 * Draws temporary markers onto a component's own canvas and records where that component's
 * footings land in site-plan coordinates. CreateMarkings first dims post components. Then, unless
 * only footings are wanted, it places numbered blue markers with direction arrows at each mate
 * point and red outline arrows at each attachment point. It then walks the footing points and
 * converts each from the component's local canvas to site-plan coordinates through two orbits and
 * an offset. For each one it draws a marker whose shape and colour depend on the footing type, and
 * appends both the original footing and a positioned copy to the tab's footing collections. Every
 * element it adds is tagged "TEMP".
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using MathHelper;
using Point = System.Windows.Point;

namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        #region Methods
        //*****
        // Create SitePlan Identification, Mate Points, Attachment Points, and Annotations
        //*****
        public void CreateMarkings(Component2D component2D, System.Windows.Point CanvasTopLeft, Point origin, double angle, bool FootingsOnly)
        {
            // Quit if FootingsOnly and the component does not include footings
            if (FootingsOnly && component2D.FootingPoints.Count == 0) return;
            // Marker sizes are in the component canvas's units: a 5-unit dot for mate points and
            // footing circles, a 5.8-unit ring drawn around the mate dot, and a split-line size of
            // 5 from which the footing cross arms and wedges are derived.
            double size_GP = 5;
            double size_FootingPoint = 5.8;
            double size_FootingSplitLine = 5;
            double opacity = 0.8;
            // baseSize and halfSize shape the mate-point arrow: halfSize / 2 = 1.5 gives a 3-unit
            // wide base at y = 2, and baseSize puts the tip at y = 6.
            double baseSize = 6;
            double halfSize = 3;
            // footingHook_Brush is the working colour for the current footing; the other brushes
            // are the fixed colours it can switch to, or the fill and outline colours of parts of
            // a footing marker.
            Brush footingHook_Brush = Brushes.Orange;
            Brush footingHook_GreyBrush = Brushes.Gray;
            Brush footingHook_BlockBrush = Brushes.Black;
            Brush footingHook_BackgroundBrush = Brushes.White;
            Brush footingHook_TransparentBrush = Brushes.Transparent;

            // Markers go into the component's own content canvas, so every marker coordinate below
            // is local to the component; when the content is not a Canvas nothing is drawn and no
            // footing is recorded.
            Canvas SitePlanCanvas = component2D.Content as Canvas;

            //Only Fade in Posts and POST INSERTABLES
            if (SitePlanCanvas != null && (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper().Contains("POST INSERTABLE")))
            {
                // Dimming runs before any marker is added, so only what is already on the canvas
                // drops to 0.3 opacity and the markers added afterwards keep their own opacity.
                foreach (UIElement child in SitePlanCanvas.Children)
                {
                    child.Opacity = 0.3;
                }
            }

            if (SitePlanCanvas != null)
            {
                //Mate Points (GP) and Attachment Points (AP)
                int counter = 1;
                // With FootingsOnly set, mate and attachment markers are skipped entirely and only
                // the footing loop further down runs; the counter numbers mate points from 1 in
                // list order.
                if (!FootingsOnly)
                {
                    if (component2D.MatePoints.Count > 0)
                    {
                        // Each mate point can get four layered markers in drawing order: a filled
                        // blue dot, a blue arrow, its number in white and a white ring. All four
                        // are skipped for families containing "POSTS" or equal to "POST
                        // INSERTABLE" ignoring case, but the counter still advances.
                        foreach (MatePoint _mp in component2D.MatePoints)
                        {
                            // The angle from the mate vector is handed to RotateTransform, which
                            // reads it as degrees, to aim the arrow drawn below.
                            double _mpAngle = MathHelper.Trigonometry.VectorToAngle(_mp.Vector);

                            //MatePoints
                            ////Draw GP Semi-circle/Ellipse at each the top of each Mate Point
                            if (!component2D.Family.ToUpper().Contains("POSTS"))
                            {
                                if (component2D.Family.ToUpper() != "POST INSERTABLE")
                                {
                                    System.Windows.Shapes.Ellipse semiCircle = new System.Windows.Shapes.Ellipse();
                                    semiCircle.Stroke = System.Windows.Media.Brushes.DeepSkyBlue; ;
                                    semiCircle.StrokeThickness = 0.5;
                                    semiCircle.Width = size_GP;
                                    semiCircle.Height = size_GP;
                                    semiCircle.Fill = System.Windows.Media.Brushes.DeepSkyBlue;
                                    semiCircle.Opacity = opacity;
                                    TranslateTransform gpTransform = new TranslateTransform();
                                    // Shifting by half the size centres the 5-unit dot on the mate
                                    // point: a point at (20, 10) puts the dot's top-left corner at
                                    // (17.5, 7.5).
                                    gpTransform.X = _mp.Point.X - size_GP / 2;
                                    gpTransform.Y = _mp.Point.Y - size_GP / 2;
                                    semiCircle.RenderTransform = gpTransform;
                                    semiCircle.Tag = "TEMP";
                                    SitePlanCanvas.Children.Add(semiCircle);
                                }
                            }

                            ////Draw GP Arrow at each Mate Point
                            if (!component2D.Family.ToUpper().Contains("POSTS"))
                            {
                                if (component2D.Family.ToUpper() != "POST INSERTABLE")
                                {
                                    Polygon gpArrow = new System.Windows.Shapes.Polygon();
                                    gpArrow.Stroke = System.Windows.Media.Brushes.DeepSkyBlue; ;
                                    gpArrow.Fill = System.Windows.Media.Brushes.DeepSkyBlue; ;
                                    // The tooltip pairs the visible number with the mate type, so
                                    // the second mate point shows "(2) " followed by its type.
                                    gpArrow.ToolTip = string.Format("({0}) {1}", counter.ToString(), _mp.MateType);
                                    gpArrow.StrokeThickness = 0.5;

                                    // In local coordinates the base runs from (-1.5, 2) to (1.5,
                                    // 2) and the tip is at (0, 6), so at angle 0 the arrow points
                                    // down the canvas (positive Y), starting 2 units off the mate
                                    // point.
                                    Point gp_left = new System.Windows.Point(-(halfSize / 2), 2);
                                    Point gp_right = new System.Windows.Point((halfSize / 2), 2);
                                    Point gp_point4 = new System.Windows.Point(0, baseSize);

                                    PointCollection fhPoints = new PointCollection();
                                    fhPoints.Add(gp_left);
                                    fhPoints.Add(gp_right);
                                    fhPoints.Add(gp_point4);

                                    gpArrow.Points = fhPoints;
                                    gpArrow.Opacity = opacity;
                                    gpArrow.Tag = "TEMP";


                                    // Wrapping the polygon in its own Canvas lets one transform
                                    // group move and turn the arrow as a unit while its point
                                    // coordinates stay local.
                                    Canvas gpArrowGp = new Canvas();
                                    gpArrowGp.Tag = "TEMP";
                                    gpArrowGp.Children.Add(gpArrow);



                                    // Order matters here. The translation first moves the arrow's
                                    // local origin onto the mate point, and the rotation, centred
                                    // on that same point, then turns it in place. Rotating first
                                    // about that centre would swing the untranslated arrow around
                                    // a distant point.
                                    TransformGroup gpTransform = new TransformGroup();
                                    TranslateTransform trans = new TranslateTransform();
                                    trans.X = _mp.Point.X;
                                    trans.Y = _mp.Point.Y;
                                    gpTransform.Children.Add(trans);

                                    RotateTransform rotate = new RotateTransform(_mpAngle);
                                    rotate.CenterX = _mp.Point.X;
                                    rotate.CenterY = _mp.Point.Y;
                                    gpTransform.Children.Add(rotate);

                                    gpArrowGp.RenderTransform = gpTransform;
                                    SitePlanCanvas.Children.Add(gpArrowGp);
                                }
                            }

                            ////Draw GP Numbers used to identify all GP Mate Points on Component at each top of each Mate Point
                            if (!component2D.Family.ToUpper().Contains("POSTS"))
                            {
                                if (component2D.Family.ToUpper() != "POST INSERTABLE")
                                {
                                    System.Windows.Controls.TextBlock gpText = new TextBlock();
                                    gpText.Text = counter.ToString();
                                    gpText.Foreground = System.Windows.Media.Brushes.White;
                                    gpText.FontSize = 4;
                                    gpText.Tag = "TEMP";
                                    gpText.Opacity = opacity;
                                    TranslateTransform transText = new TranslateTransform();
                                    // The offsets (-1, -2.7) pull the 4-point label up and left so
                                    // a single digit sits roughly over the dot.
                                    transText.X = _mp.Point.X - 1;
                                    transText.Y = _mp.Point.Y - 2.7;
                                    gpText.RenderTransform = transText;
                                    SitePlanCanvas.Children.Add(gpText);
                                }
                            }

                            //Draw GP Circles at each Mate Point
                            if (!component2D.Family.ToUpper().Contains("POSTS"))
                            {
                                if (component2D.Family.ToUpper() != "POST INSERTABLE")
                                {
                                    System.Windows.Shapes.Ellipse gpmp = new System.Windows.Shapes.Ellipse();
                                    gpmp.Stroke = System.Windows.Media.Brushes.White;
                                    gpmp.StrokeThickness = 0.5;
                                    gpmp.Width = size_FootingPoint;
                                    gpmp.Height = size_FootingPoint;
                                    gpmp.Tag = "TEMP";
                                    gpmp.Opacity = opacity;
                                    TranslateTransform gpmpTransform = new TranslateTransform();
                                    // The 5.8 ring is shifted by 3 (half the dot plus 0.5), so it
                                    // encloses the 5-unit dot with a rim of about 0.3 to 0.5
                                    // units.
                                    gpmpTransform.X = _mp.Point.X - size_GP / 2 - 0.5;
                                    gpmpTransform.Y = _mp.Point.Y - size_GP / 2 - 0.5;
                                    gpmp.RenderTransform = gpmpTransform;
                                    SitePlanCanvas.Children.Add(gpmp);
                                }
                            }



                            // Incremented after all four markers, so the label and the tooltip of
                            // one mate point share one number.
                            counter++;
                        }
                    }

                    //AttachmentPoints
                    if (component2D.HasAttachments)
                    {
                        // Attachment points are drawn only when HasAttachments is true. Each gets
                        // a red outline arrow, a little larger than the mate arrow, with a 4-unit
                        // base at y = 2 and its tip at y = 7.
                        foreach (AttachmentPoint ap in component2D.AttachmentPoints)
                        {
                            double _apAngle = Trigonometry.VectorToAngle(ap.Vector);


                            ////Draw AP RED Arrows at each Attachment Point
                            if (!component2D.Family.ToUpper().Contains("POSTS"))
                            {
                                if (component2D.Family.ToUpper() != "POST INSERTABLE")
                                {
                                    Polygon gpArrow = new System.Windows.Shapes.Polygon();
                                    gpArrow.Stroke = System.Windows.Media.Brushes.Red;
                                    gpArrow.Fill = System.Windows.Media.Brushes.Transparent;
                                    gpArrow.StrokeThickness = 0.5;

                                    Point gp_left = new System.Windows.Point(-2, 2);
                                    Point gp_right = new System.Windows.Point((2), 2);
                                    Point gp_point4 = new System.Windows.Point(0, 7);

                                    PointCollection fhPoints = new PointCollection();
                                    fhPoints.Add(gp_left);
                                    fhPoints.Add(gp_right);
                                    fhPoints.Add(gp_point4);

                                    gpArrow.Points = fhPoints;
                                    gpArrow.Opacity = opacity;
                                    gpArrow.Tag = "TEMP";
                                    // Same wrapper and the same translate-then-rotate pivot as the
                                    // mate arrow, using the attachment position and vector.
                                    Canvas gpArrowAp = new Canvas();
                                    gpArrowAp.Tag = "TEMP";
                                    gpArrowAp.Children.Add(gpArrow);
                                    TransformGroup gpTransform = new TransformGroup();
                                    TranslateTransform trans = new TranslateTransform();
                                    trans.X = ap.Position.X;
                                    trans.Y = ap.Position.Y;
                                    gpTransform.Children.Add(trans);
                                    RotateTransform rotate = new RotateTransform(_apAngle);
                                    rotate.CenterX = ap.Position.X;
                                    rotate.CenterY = ap.Position.Y;
                                    gpTransform.Children.Add(rotate);
                                    gpArrowAp.RenderTransform = gpTransform;
                                    //Set AP ZIndex below the layout
                                    System.Windows.Controls.Panel.SetZIndex(gpArrowAp, -100);
                                    //Draw RED Arrow at each Attachment Point
                                    SitePlanCanvas.Children.Add(gpArrowAp);
                                }
                            }

                            // The counter continues from the last mate number, although no
                            // attachment marker reads it.
                            counter++;
                        }
                    }
                }

                //_FootingPoints
                int surfaceMountPostFootingCount = 0;
                // Footing points are handled even in FootingsOnly mode. For each one, a copy
                // positioned in site-plan coordinates is built for the footing list, and a
                // type-specific marker is drawn at the local point.
                foreach (FootingPoint _fp in component2D.FootingPoints)
                {
                    // Reset for every footing, so a black or grey choice made for one footing does
                    // not carry into the next.
                    footingHook_Brush = Brushes.Orange;
                    Point center = new System.Windows.Point();
                    ////Rotate SurveyPoint around origin and add CanvasTopLeft
                    if (component2D.Rotation != 0)
                    {
                        // For a rotated component the local point is first shifted by the
                        // component's own CanvasTopLeft, then orbited about the component's
                        // Position by the negated rotation.
                        Point noOrbit = new Point(component2D.CanvasTopLeft.X + _fp.Point.X, component2D.CanvasTopLeft.Y + _fp.Point.Y);
                        center = MathHelper.Trigonometry.Orbit(noOrbit, component2D.Position, -(component2D.Rotation));
                    }
                    else
                    {
                        // An unrotated component needs only the shift: a point (10, 5) on a
                        // component whose CanvasTopLeft is (100, 200) becomes (110, 205).
                        center = new Point(component2D.CanvasTopLeft.X + _fp.Point.X, component2D.CanvasTopLeft.Y + _fp.Point.Y);
                    }

                    Point finalLocation = new Point(center.X, center.Y);
                    // A second orbit about the caller's origin by -angle applies the overall plan
                    // rotation. The CanvasTopLeft argument, not the component's, is added last.
                    finalLocation = MathHelper.Trigonometry.Orbit(finalLocation, origin, -angle);
                    // fpl takes the same angle, dimensions and type as _fp plus the component's
                    // file name; only its Point differs, being in site-plan rather than local
                    // coordinates.
                    FootingPoint fpl = new FootingPoint
                    {
                        Point = new Point(finalLocation.X + CanvasTopLeft.X, finalLocation.Y + CanvasTopLeft.Y),
                        FootingAngle = _fp.FootingAngle,
                        FootingWidth = _fp.FootingWidth,
                        FootingLength = _fp.FootingLength,
                        FootingDepth = _fp.FootingDepth,
                        FootingType = _fp.FootingType,
                        Filename = component2D.FileName
                    };

                    // Post families (containing "POSTS" or equal to "POST INSERTABLE") get a post
                    // height read from the component file name. It is written to the original
                    // footing as well as to the copy, so the component's own footing data is
                    // changed too.
                    if (component2D.Family.ToUpper().Contains("POSTS") || component2D.Family.ToUpper() == "POST INSERTABLE")
                    {
                        _fp.PostHeight = Utilities.Utilities.GetPostHeightfromFilename(component2D.FileName);
                        _fp.PostFilename = component2D.FileName;
                        fpl.PostHeight = _fp.PostHeight;
                        fpl.PostFilename = _fp.PostFilename;
                    }

                    // Surface-mount details go only to the positioned copy, and only when
                    // MountingType is "SURFACE_MOUNT" ignoring case; the copy's MountingType takes
                    // the component's ActiveMount.
                    if (component2D.MountingType.ToUpper() == "SURFACE_MOUNT")
                    {
                        fpl.MountingType = component2D.ActiveMount;
                        fpl.SM_PartNumber = _fp.SM_PartNumber;
                        fpl.SM_Qty = _fp.SM_Qty;
                    }

                    // The generic event footing and the sized EF codes share one marker: a
                    // white-filled circle, a cross, and two filled quarter wedges. The type is
                    // compared ignoring case.
                    if (
                        _fp.FootingType.ToUpper() == "EVENTFOOTING" ||
                        _fp.FootingType.ToUpper() == "EF12" ||
                        _fp.FootingType.ToUpper() == "EF18" ||
                        _fp.FootingType.ToUpper() == "EF24" ||
                        _fp.FootingType.ToUpper() == "EF30" ||
                        _fp.FootingType.ToUpper() == "EF36" ||
                        _fp.FootingType.ToUpper() == "EF44"
                     )
                    {
                        // footingHook_Brush is reset to orange at the start of each footing, so a
                        // colour chosen here applies only to this footing.
                        if (_fp.FootingType.ToUpper() != "EVENTFOOTING" && _fp.FootingType.ToUpper() != "EF12")
                            footingHook_Brush = footingHook_BlockBrush;
                        // surfaceMountPostFootingCount accumulates over the whole loop and is
                        // never reset. Once a footing with this part number has been seen, the
                        // grey check below no longer applies to later event footings in the same
                        // call.
                        if (_fp.SM_PartNumber == "FS-1702-4-DS-SM")
                            surfaceMountPostFootingCount++;
                        // This runs after the black choice, so grey overrides it: an EF24 with
                        // SM_Qty "0" and no earlier matching part is drawn grey. Because the
                        // part-number count includes the current footing, a footing carrying that
                        // part is never greyed itself.
                        if (surfaceMountPostFootingCount == 0 && (_fp.SM_Description == "None" || _fp.SM_Qty == "0"))
                            footingHook_Brush = footingHook_GreyBrush;
                        System.Windows.Shapes.Ellipse semiCircle = new System.Windows.Shapes.Ellipse();
                        semiCircle.Stroke = footingHook_Brush;
                        semiCircle.StrokeThickness = 0.5;
                        semiCircle.Width = size_GP;
                        semiCircle.Height = size_GP;
                        semiCircle.Tag = "TEMP";
                        semiCircle.Fill = footingHook_BackgroundBrush;
                        semiCircle.Opacity = opacity;
                        // Footing markers are placed by Margin and by line endpoints in the
                        // component canvas's local coordinates, using _fp.Point rather than the
                        // site-plan copy.
                        semiCircle.Margin = new Thickness(_fp.Point.X - size_GP / 2, _fp.Point.Y - size_GP / 2, 0, 0);
                        // The circle and both wedges carry the same footing tooltip, so hovering
                        // over most of the marker shows the footing details.
                        semiCircle.ToolTip = GetFootingInformation(_fp, component2D.Family);
                        SitePlanCanvas.Children.Add(semiCircle);

                        System.Windows.Shapes.Line lineHorizontal = new System.Windows.Shapes.Line();
                        lineHorizontal.Stroke = footingHook_Brush;
                        lineHorizontal.StrokeThickness = 0.5;
                        // Each cross arm reaches 3.5 units from the centre (5 / 2 + 1), which is 1
                        // unit beyond the edge of the 5-unit circle.
                        lineHorizontal.X1 = _fp.Point.X - size_FootingSplitLine / 2 - 1;
                        lineHorizontal.Y1 = _fp.Point.Y;
                        lineHorizontal.X2 = _fp.Point.X + size_FootingSplitLine / 2 + 1;
                        lineHorizontal.Y2 = _fp.Point.Y;
                        lineHorizontal.Tag = "TEMP";
                        lineHorizontal.Opacity = opacity;
                        SitePlanCanvas.Children.Add(lineHorizontal);
                        System.Windows.Shapes.Line lineVertical = new System.Windows.Shapes.Line();
                        lineVertical.Stroke = footingHook_Brush;
                        lineVertical.StrokeThickness = 0.5;
                        lineVertical.X1 = _fp.Point.X;
                        lineVertical.Y1 = _fp.Point.Y - size_FootingSplitLine / 2 - 1;
                        lineVertical.X2 = _fp.Point.X;
                        lineVertical.Y2 = _fp.Point.Y + size_FootingSplitLine / 2 + 1;
                        lineVertical.Tag = "TEMP";
                        lineVertical.Opacity = opacity;
                        SitePlanCanvas.Children.Add(lineVertical);



                        // The centre is rounded to 5 decimals before the wedge points are built
                        // from it; offset 2.5 is the wedge's reach along each axis.
                        double offset = size_FootingSplitLine / 2;
                        double centerX = Math.Round(_fp.Point.X, 5);
                        double centerY = Math.Round(_fp.Point.Y, 5);

                        // The first wedge is a closed path that goes from the centre up 2.5,
                        // through a corner 1.6 out diagonally, across to 2.5 left and back to the
                        // centre. It fills the upper-left quarter of the circle.
                        System.Windows.Shapes.Polygon splitTriangle = new System.Windows.Shapes.Polygon();
                        // A transparent stroke leaves the wedge shown by its fill alone, so its
                        // edges do not thicken the cross lines.
                        splitTriangle.Stroke = footingHook_TransparentBrush;
                        splitTriangle.Fill = footingHook_Brush;

                        System.Windows.Point p1 = new System.Windows.Point(centerX, centerY);
                        System.Windows.Point p2 = new System.Windows.Point(centerX, Math.Round(centerY - offset, 5));
                        System.Windows.Point p3 = new System.Windows.Point(centerX - 1.6, centerY - 1.6);
                        System.Windows.Point p4 = new System.Windows.Point(centerX - offset, centerY);
                        System.Windows.Point p5 = new System.Windows.Point(centerX, centerY);
                        PointCollection SurveyPoints = new PointCollection();
                        SurveyPoints.Add(p1);
                        SurveyPoints.Add(p2);
                        SurveyPoints.Add(p3);
                        SurveyPoints.Add(p4);
                        SurveyPoints.Add(p5);
                        splitTriangle.Points = SurveyPoints;
                        splitTriangle.Tag = "TEMP";
                        splitTriangle.ToolTip = GetFootingInformation(_fp, component2D.Family);
                        SitePlanCanvas.Children.Add(splitTriangle);

                        // This mirrors the first wedge with +offset and +1.6 into the lower-right
                        // quarter. The other two quarters keep the circle's white fill.
                        System.Windows.Shapes.Polygon splitTriangle2 = new System.Windows.Shapes.Polygon();
                        splitTriangle2.Stroke = footingHook_TransparentBrush;
                        splitTriangle2.Fill = footingHook_Brush;

                        System.Windows.Point p11 = new System.Windows.Point(centerX, centerY);
                        System.Windows.Point p22 = new System.Windows.Point(centerX, Math.Round(centerY + offset, 5));
                        System.Windows.Point p33 = new System.Windows.Point(centerX + 1.6, centerY + 1.6);
                        System.Windows.Point p44 = new System.Windows.Point(centerX + offset, centerY);
                        System.Windows.Point p55 = new System.Windows.Point(centerX, centerY);
                        PointCollection SurveyPoints2 = new PointCollection();
                        SurveyPoints2.Add(p11);
                        SurveyPoints2.Add(p22);
                        SurveyPoints2.Add(p33);
                        SurveyPoints2.Add(p44);
                        SurveyPoints2.Add(p55);
                        splitTriangle2.Points = SurveyPoints2;
                        splitTriangle2.Tag = "TEMP";
                        splitTriangle2.ToolTip = GetFootingInformation(_fp, component2D.Family);
                        SitePlanCanvas.Children.Add(splitTriangle2);
                    }
                    else if (_fp.FootingType.ToUpper() == "EFO")
                    {
                        // EFO footings use the same description and quantity test for grey, but
                        // without the running part-number count, and they are never drawn black.
                        if (_fp.SM_Description == "None" || _fp.SM_Qty == "0")
                            footingHook_Brush = footingHook_GreyBrush;
                        double fW = Convert.ToDouble(_fp.FootingWidth);
                        double fL = Convert.ToDouble(_fp.FootingLength);
                        double rW = (fL / 2) - (fW / 2);
                        double rH = (fW / 2);
                        double _X = 0;
                        double _Y = 0;
                        RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon
                        {
                            Stroke = footingHook_Brush
                            ,
                            StrokeThickness = 0.5
                            ,
                            Opacity = 0.5
                            ,
                            ArcRoundness = (Convert.ToDouble(_fp.FootingWidth) / 3),
                            IsClosed = true
                        };
                            // The rectangle is built around local (0, 0), with length along X and
                            // width along Y. A footing 24 long and 12 wide gives corners (-12, -6)
                            // to (12, 6) and an ArcRoundness of 12 / 3 = 4. An unconvertible width
                            // or length throws out of this method, since these conversions are not
                            // guarded.
                            roundedPolygon1.Points.Add(new System.Windows.Point(_X - (Convert.ToDouble(_fp.FootingLength) / 2), _Y - (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X + (Convert.ToDouble(_fp.FootingLength) / 2), _Y - (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X + (Convert.ToDouble(_fp.FootingLength) / 2), _Y + (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X - (Convert.ToDouble(_fp.FootingLength) / 2), _Y + (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        // The rotation turns about the polygon's own (0, 0), and the Margin below
                        // puts that point on the footing, so the rectangle turns about its centre.
                        // FootingAngle is negated, and if it cannot be converted the rectangle
                        // stays unrotated and a message goes to the console.
                        try
                        {
                            double angle1 = (-1) * Convert.ToDouble(_fp.FootingAngle);
                            roundedPolygon1.RenderTransform = new RotateTransform(angle1);
                        }
                        catch
                        {
                            Console.Write(string.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                        }
                        roundedPolygon1.Tag = "TEMP";
                        // The Margin's left and top place the polygon's local origin at the
                        // rounded footing point, which is where the rectangle centre and rotation
                        // pivot end up.
                        roundedPolygon1.Margin = new Thickness(Math.Round(_fp.Point.X, 5), Math.Round(_fp.Point.Y, 5), 0, 0);
                        roundedPolygon1.ToolTip = GetFootingInformation(_fp, component2D.Family);
                        SitePlanCanvas.Children.Add(roundedPolygon1);

                        System.Windows.Shapes.Line efoHorizontal = new System.Windows.Shapes.Line();
                        efoHorizontal.Stroke = footingHook_Brush;
                        efoHorizontal.StrokeThickness = 0.5;
                        // EFO cross arms are shorter than the event-footing ones: 5 / 2.5 + 1 = 3
                        // units each way from the centre.
                        efoHorizontal.X1 = _fp.Point.X - size_FootingSplitLine / 2.5 - 1;
                        efoHorizontal.Y1 = _fp.Point.Y;
                        efoHorizontal.X2 = _fp.Point.X + size_FootingSplitLine / 2.5 + 1;
                        efoHorizontal.Y2 = _fp.Point.Y;
                        efoHorizontal.Tag = "TEMP";
                        efoHorizontal.Opacity = opacity;
                        SitePlanCanvas.Children.Add(efoHorizontal);
                        System.Windows.Shapes.Line efoVertical = new System.Windows.Shapes.Line();
                        efoVertical.Stroke = footingHook_Brush;
                        efoVertical.StrokeThickness = 0.5;
                        efoVertical.X1 = _fp.Point.X;
                        efoVertical.Y1 = _fp.Point.Y - size_FootingSplitLine / 2.5 - 1;
                        efoVertical.X2 = _fp.Point.X;
                        efoVertical.Y2 = _fp.Point.Y + size_FootingSplitLine / 2.5 + 1;
                        efoVertical.Tag = "TEMP";
                        efoVertical.Opacity = opacity;
                        SitePlanCanvas.Children.Add(efoVertical);
                    }
                    else if (_fp.FootingType.ToUpper() == "EFR")
                    {
                        // EFR uses the same rectangle, pivot and cross as EFO, but with nearly
                        // square corners (ArcRoundness 0.1), a 1-unit stroke and no reduced
                        // opacity on the outline.
                        if (_fp.SM_Description == "None" || _fp.SM_Qty == "0")
                            footingHook_Brush = footingHook_GreyBrush;
                        double fW = Convert.ToDouble(_fp.FootingWidth);
                        double fL = Convert.ToDouble(_fp.FootingLength);
                        double rW = (fL / 2) - (fW / 2);
                        double rH = (fW / 2);
                        double _X = 0;
                        double _Y = 0;
                        RoundedCornersPolygon roundedPolygon1 = new RoundedCornersPolygon
                        {
                            Stroke = footingHook_Brush
                            ,
                            StrokeThickness = 1
                            ,
                            ArcRoundness = (0.1)
                            ,
                            IsClosed = true
                        };
                            roundedPolygon1.Points.Add(new System.Windows.Point(_X - (Convert.ToDouble(_fp.FootingLength) / 2), _Y - (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X + (Convert.ToDouble(_fp.FootingLength) / 2), _Y - (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X + (Convert.ToDouble(_fp.FootingLength) / 2), _Y + (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        roundedPolygon1.Points.Add(new System.Windows.Point(_X - (Convert.ToDouble(_fp.FootingLength) / 2), _Y + (Convert.ToDouble(_fp.FootingWidth) / 2)));
                        try
                        {
                            double angle1 = (-1) * Convert.ToDouble(_fp.FootingAngle);
                            roundedPolygon1.RenderTransform = new RotateTransform(angle1);
                        }
                        catch
                        {
                            Console.Write(string.Format("Unable to rotate roundedPolygon1 [Line 6161].\nCannot convert FootingAngle value to Double\n"));
                        }
                        roundedPolygon1.Tag = "TEMP";
                        roundedPolygon1.Margin = new Thickness(Math.Round(_fp.Point.X, 5), Math.Round(_fp.Point.Y, 5), 0, 0);
                        roundedPolygon1.ToolTip = GetFootingInformation(_fp, component2D.Family);
                        SitePlanCanvas.Children.Add(roundedPolygon1);

                        System.Windows.Shapes.Line efoHorizontal = new System.Windows.Shapes.Line();
                        efoHorizontal.Stroke = footingHook_Brush;
                        efoHorizontal.StrokeThickness = 0.5;
                        efoHorizontal.X1 = _fp.Point.X - size_FootingSplitLine / 2.5 - 1;
                        efoHorizontal.Y1 = _fp.Point.Y;
                        efoHorizontal.X2 = _fp.Point.X + size_FootingSplitLine / 2.5 + 1;
                        efoHorizontal.Y2 = _fp.Point.Y;
                        efoHorizontal.Tag = "TEMP";
                        efoHorizontal.Opacity = opacity;
                        SitePlanCanvas.Children.Add(efoHorizontal);
                        System.Windows.Shapes.Line efoVertical = new System.Windows.Shapes.Line();
                        efoVertical.Stroke = footingHook_Brush;
                        efoVertical.StrokeThickness = 0.5;
                        efoVertical.X1 = _fp.Point.X;
                        efoVertical.Y1 = _fp.Point.Y - size_FootingSplitLine / 2.5 - 1;
                        efoVertical.X2 = _fp.Point.X;
                        efoVertical.Y2 = _fp.Point.Y + size_FootingSplitLine / 2.5 + 1;
                        efoVertical.Tag = "TEMP";
                        efoVertical.Opacity = opacity;
                        SitePlanCanvas.Children.Add(efoVertical);
                    }
                    else if (_fp.FootingType.ToUpper() == "POSTFOOTING")
                    {
                        //Create Post FootingPoint Horizontal/Vertical Markers

                        //SurveyPoint
                        //Center Semi circle
                        Canvas SurvCanvas = new Canvas();
                        // Post footings group their circle, cross and wedges in one child Canvas,
                        // which is added to the component canvas as a single element. Since the
                        // child canvas sits at the parent's origin, the pieces inside still use
                        // component-local coordinates.
                        SurvCanvas.Tag = "TEMP";
                        SurvCanvas.IsHitTestVisible = true;

                        System.Windows.Shapes.Ellipse semiCircle = new System.Windows.Shapes.Ellipse();
                        // The orange brush stays for post footings, because no black or grey rule
                        // is applied in this branch; none of these pieces gets a tooltip.
                        semiCircle.Stroke = footingHook_Brush;
                        semiCircle.StrokeThickness = 0.5;
                        semiCircle.Width = size_GP;
                        semiCircle.Height = size_GP;
                        semiCircle.Tag = "TEMP";
                        semiCircle.Fill = footingHook_BackgroundBrush;
                        semiCircle.Opacity = opacity;
                        semiCircle.Margin = new Thickness(_fp.Point.X - size_GP / 2, _fp.Point.Y - size_GP / 2, 0, 0);
                        SurvCanvas.Children.Add(semiCircle);

                        //Horizontal line from circle
                        System.Windows.Shapes.Line lineHorizontal = new System.Windows.Shapes.Line();
                        lineHorizontal.Stroke = footingHook_Brush;
                        lineHorizontal.StrokeThickness = 0.5;
                        lineHorizontal.X1 = _fp.Point.X - size_FootingSplitLine / 2 - 1;
                        lineHorizontal.Y1 = _fp.Point.Y;
                        lineHorizontal.X2 = _fp.Point.X + size_FootingSplitLine / 2 + 1;
                        lineHorizontal.Y2 = _fp.Point.Y;
                        lineHorizontal.Tag = "TEMP";
                        lineHorizontal.Opacity = opacity;
                        SurvCanvas.Children.Add(lineHorizontal);

                        //Vertical line from circle
                        System.Windows.Shapes.Line lineVertical = new System.Windows.Shapes.Line();
                        lineVertical.Stroke = footingHook_Brush;
                        lineVertical.StrokeThickness = 0.5;
                        lineVertical.X1 = _fp.Point.X;
                        lineVertical.Y1 = _fp.Point.Y - size_FootingSplitLine / 2 - 1;
                        lineVertical.X2 = _fp.Point.X;
                        lineVertical.Y2 = _fp.Point.Y + size_FootingSplitLine / 2 + 1;
                        lineVertical.Tag = "TEMP";
                        lineVertical.Opacity = opacity;
                        SurvCanvas.Children.Add(lineVertical);

                        //Center cross
                        double offset = size_FootingSplitLine / 2;
                        double centerX = Math.Round(_fp.Point.X, 5);
                        double centerY = Math.Round(_fp.Point.Y, 5);

                        System.Windows.Shapes.Polygon splitTriangle = new System.Windows.Shapes.Polygon();
                        // Both wedges here have a transparent stroke and fill. Only the circle and
                        // the cross lines show for a post footing.
                        splitTriangle.Stroke = footingHook_TransparentBrush;
                        splitTriangle.Fill = footingHook_TransparentBrush;

                        System.Windows.Point p1 = new System.Windows.Point(centerX, centerY);
                        System.Windows.Point p2 = new System.Windows.Point(centerX, Math.Round(centerY - offset, 5));
                        System.Windows.Point p3 = new System.Windows.Point(centerX - 1.6, centerY - 1.6);
                        System.Windows.Point p4 = new System.Windows.Point(centerX - offset, centerY);
                        System.Windows.Point p5 = new System.Windows.Point(centerX, centerY);
                        PointCollection SurveyPoints = new PointCollection();
                        SurveyPoints.Add(p1);
                        SurveyPoints.Add(p2);
                        SurveyPoints.Add(p3);
                        SurveyPoints.Add(p4);
                        SurveyPoints.Add(p5);
                        splitTriangle.Points = SurveyPoints;
                        splitTriangle.Tag = "TEMP";
                        SurvCanvas.Children.Add(splitTriangle);

                        System.Windows.Shapes.Polygon splitTriangle2 = new System.Windows.Shapes.Polygon();
                        splitTriangle2.Stroke = footingHook_TransparentBrush;
                        splitTriangle2.Fill = footingHook_TransparentBrush;

                        System.Windows.Point p11 = new System.Windows.Point(centerX, centerY);
                        System.Windows.Point p22 = new System.Windows.Point(centerX, Math.Round(centerY + offset, 5));
                        System.Windows.Point p33 = new System.Windows.Point(centerX + 1.6, centerY + 1.6);
                        System.Windows.Point p44 = new System.Windows.Point(centerX + offset, centerY);
                        System.Windows.Point p55 = new System.Windows.Point(centerX, centerY);
                        PointCollection SurveyPoints2 = new PointCollection();
                        SurveyPoints2.Add(p11);
                        SurveyPoints2.Add(p22);
                        SurveyPoints2.Add(p33);
                        SurveyPoints2.Add(p44);
                        SurveyPoints2.Add(p55);
                        splitTriangle2.Points = SurveyPoints2;
                        splitTriangle2.Tag = "TEMP";
                        SurvCanvas.Children.Add(splitTriangle2);

                        // Adding the group after all its children are built puts the whole post
                        // marker into the component canvas in one step.
                        SitePlanCanvas.Children.Add(SurvCanvas);
                    }

                    // Every footing point reaches both lists, including one whose type matched
                    // none of the marker branches. The local original, already carrying any post
                    // data set above, goes to _FootingPoints and the site-plan copy to
                    // _FootingPointsList, one entry each per footing.
                    _FootingPoints.Add(_fp);
                    _FootingPointsList.Add(fpl);
                }
            }
        }
        #endregion
    }
}
