/*
 * Switches the site plan window between its 2D drawing view and its 3D viewport, and frames the 3D
 * camera so the model fills the view. A mode switch always flips to the opposite mode, choosing
 * the direction from whether the 3D viewport is collapsed. It then rearranges grid rows, panels,
 * overlays and toggle states. On entering 3D it either frames the model, redraws stored overlays,
 * or restores a saved view and then frames it again. The framing code works from the model's
 * bounding box and the viewport size: it picks a field of view, pads the box, and turns half its
 * diagonal into a camera distance. In perspective mode it may also lower the target. The buttons
 * zoom, rotate or pan the viewport in fixed steps, then refresh the lights and the information
 * readout.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using StringHelper;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using static PlayDesigner.Data_Structures.TopViewSiteInformation;
using static PlayDesigner.Utilities.Utilities;
using Size = System.Windows.Size;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for SitePlan.xaml
    /// </summary>
    public partial class SitePlan : Window
    {
        /// <summary>
        /// The current mode is read from the viewport's Visibility: Collapsed means 2D is showing,
        /// so the method goes to 3D; Visible means it goes back to 2D. Hidden matches neither
        /// branch and does nothing. Errors, including those after the await, are caught below and
        /// only written to the console.
        /// </summary>
        public async void SwitchMode(SitePlan siteplan)
        {
            try
            {
                if (siteplan.SitePlanViewport3D != null)
                {
                    if (siteplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        //Turn on Use Zone in 3D
                        ShowCompositeZone(false);
                        // Turning the composite zone off and then on again redraws it, so the zone
                        // shown in 3D matches the current data.
                        ShowCompositeZone(true);

                        //Make sure the underlay 3D button is enabled/disabled correctly
                        Image UnderlayImage = SelectedUnderlayImage(false);
                        // The 3D underlay option is offered only when the selected underlay image
                        // exists and has a Source loaded. Otherwise the stack is dimmed to 0.4
                        // opacity and stops taking clicks.
                        if (UnderlayImage != null && UnderlayImage.Source != null)
                        {
                            ShowUnderlay3DStack.IsEnabled = true;
                            ShowUnderlay3DStack.Opacity = 1;
                            ShowUnderlay3DStack.IsHitTestVisible = true;
                        }
                        else
                        {
                            ShowUnderlay3DStack.IsEnabled = false;
                            ShowUnderlay3DStack.Opacity = 0.4;
                            ShowUnderlay3DStack.IsHitTestVisible = false;
                        }

                        // Hides the 2D-only panels and the scroller and shows the grid that hosts
                        // the 3D viewport.
                        siteplan.Telemetry2D.Visibility = Visibility.Collapsed;
                        siteplan.Row2DSiteControls.Height = new GridLength(0);
                        siteplan.DevTools2D1.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan2DScroller.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan3DHostingGrid.Visibility = Visibility.Visible;

                        //We need to focus on the control so we can catch keydown events for pan, zoom & rotation
                        siteplan.SitePlan3DHostingGrid.Focus();

                        // Each overlay that was showing has its markings cleared and its flag
                        // reset before its show method runs. The 3D view then gets fresh geometry
                        // rather than markings left from an earlier 3D session.
                        if (siteplan.ShowingUseZone && !siteplan.ShowingDC3D)
                        { //Show ONLY use zone
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.ShowingUseZone = false;
                            siteplan.ShowAllUZ3D();
                        }
                        else if (!siteplan.ShowingUseZone && siteplan.ShowingDC3D)
                        { //Show ONLY Drawing Canvas
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.ShowingDC3D = false;
                            siteplan.ShowDrawingCanvasin3D();
                        }
                        else if (siteplan.ShowingUseZone && siteplan.ShowingDC3D)
                        { //Then both are showing.
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.ShowingUseZone = false;
                            siteplan.ShowAllUZ3D();
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.ShowingDC3D = false;
                            siteplan.ShowDrawingCanvasin3D();
                        }
                        else if (!ShowingUseZone && !siteplan.ShowingDC3D)
                        { //Hide Both of Them.
                            // When neither overlay is flagged, all three marking groups are
                            // cleared, including the 3D underlay.
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                        }

                        //Turn off events
                        siteplan.ModeSwitch2D.Checked -= ModeSwitch_Checked;
                        // The handlers are detached before IsChecked is written. Otherwise those
                        // writes would raise Checked/Unchecked and ModeSwitch_Checked would call
                        // SwitchMode again partway through this switch. The handlers are
                        // reattached right after.
                        siteplan.ModeSwitch2D.Unchecked -= ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Checked -= ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Unchecked -= ModeSwitch_Checked;

                        //Set controls
                        siteplan.ModeSwitch2D.IsChecked  = false;
                        siteplan.ModeSwitch3D.IsChecked = false;

                        //Turn back on events
                        siteplan.ModeSwitch2D.Checked += ModeSwitch_Checked;
                        siteplan.ModeSwitch2D.Unchecked += ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Checked += ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Unchecked += ModeSwitch_Checked;

                        //Adjust the rows to 3D
                        siteplan.Row2D.Height = new GridLength(0);
                        siteplan.RowFootings.Height = new GridLength(0);
                        siteplan.Row2DSiteControls.Height = new GridLength(0);

                        // The 3D layout keeps only the 60-unit telemetry row and the 40-unit 3D
                        // control row. The 2D, footings and site-control rows and the drawing
                        // canvas column all collapse to zero.
                        siteplan.Row3DTelem.Height = new GridLength(60);
                        siteplan.UpdateInformation();
                        siteplan.PassthroughLabel.Visibility = Visibility.Visible;


                        siteplan.Row3D.Height = new GridLength(40);

                        siteplan.DrawingCanvasColumn.Width = new GridLength(0);
                        siteplan.DrawingCanvas.Visibility = Visibility.Hidden;

                        //Make the 3D view visible
                        siteplan.SitePlanViewport3D.Visibility = Visibility.Visible;

                        //Hide the 2D view
                        siteplan.SitePlan2D.Visibility = Visibility.Collapsed;

                        //Hide the underlay (2D)
                        Image uli = siteplan.SelectedUnderlayImage(false);
                        // Only an underlay that has a Source is hidden here.
                        if (uli != null && uli.Source != null) uli.Visibility = Visibility.Hidden; //Do not move this line around!

                        //If this is the first time, just zoom to extents.
                        if (siteplan.First3D && TopViewSiteInformation.Instance.ViewInformation3D == null)
                        {
                            // The first entry into 3D with no saved view frames the whole model,
                            // then clears First3D so later entries keep the camera where the user
                            // left it.
                            siteplan.ZoomExtents3DWithLights();
                            siteplan.First3D = false;
                        }
                        else if (!siteplan.First3D && TopViewSiteInformation.Instance.ViewInformation3D == null)
                        {
                            //Since we are just switching views, Show the underlay to the 3D model
                            if (ShowingUnderlay3D)
                            {
                                // On later entries with no saved view the camera is left alone,
                                // and only the 3D underlay polygon is redrawn if it was on.
                                ShowUnderlay3DPoly();
                            }

                        }
                        else if (TopViewSiteInformation.Instance.ViewInformation3D != null)
                        {
                            //Put the stored view information into the 3D view
                            await Task.Run(() =>
                                {
                                    // The saved view is applied through the dispatcher inside
                                    // Task.Run. Awaiting it means Set3DView and UpdateLayout
                                    // finish on the UI thread before the framing calls below run.
                                    SitePlanViewport3D.Dispatcher.Invoke(() =>
                                    {
                                        siteplan.Set3DView(TopViewSiteInformation.Instance.ViewInformation3D);
                                        siteplan.UpdateLayout();
                                    });
                                });

                            //After do Zoom to extents twice to get lighting to reset
                            siteplan.ZoomExtents3DWithLights();
                            siteplan.ZoomExtents3DWithLights();
                        }
                    }
                    else if (siteplan.SitePlanViewport3D.Visibility == System.Windows.Visibility.Visible)
                    {
                        //Turn off Use Zone in 3D
                        if (btnShowCompositeZone.IsChecked ?? false)
                        {
                            // Leaving 3D, the composite zone follows the toolbar toggle: on if it
                            // is checked, off if it is unchecked or null.
                            ShowCompositeZone(true);
                        }
                        else
                        {
                            ShowCompositeZone(false);
                        }

                        //Make sure the underlay 3D button is enabled/disabled correctly
                        ShowUnderlay3DStack.IsEnabled = false;
                        // The 3D underlay option has no meaning in 2D, so it is always disabled
                        // here, whatever underlay is selected.
                        ShowUnderlay3DStack.Opacity = 0.4;
                        ShowUnderlay3DStack.IsHitTestVisible = false;

                        // Restores the 2D panels and scroller and collapses the 3D hosting grid.
                        // Focus then moves to the scroller so keyboard navigation reaches the 2D
                        // view.
                        siteplan.Telemetry2D.Visibility = Visibility.Visible;
                        siteplan.Row2DSiteControls.Height = new GridLength(40);
                        siteplan.DevTools2D1.Visibility = Visibility.Visible;
                        siteplan.SitePlan2DScroller.Visibility = Visibility.Visible;
                        siteplan.SitePlan3DHostingGrid.Visibility = Visibility.Collapsed;

                        //We need to focus on the control so we can catch keydown events for pan, zoom & rotation
                        siteplan.SitePlan2DScroller.Focus();

                        //Turn off events
                        siteplan.ModeSwitch2D.Checked -= ModeSwitch_Checked;
                        siteplan.ModeSwitch2D.Unchecked -= ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Checked -= ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Unchecked -= ModeSwitch_Checked;

                        //Set controls
                        siteplan.ModeSwitch2D.IsChecked = true;
                        siteplan.ModeSwitch3D.IsChecked  = true;

                        //Turn back on events
                        siteplan.ModeSwitch2D.Checked += ModeSwitch_Checked;
                        siteplan.ModeSwitch2D.Unchecked += ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Checked += ModeSwitch_Checked;
                        siteplan.ModeSwitch3D.Unchecked += ModeSwitch_Checked;

                        // The 3D telemetry row and passthrough label are only used in 3D.
                        siteplan.Row3DTelem.Height = new GridLength(0);
                        siteplan.PassthroughLabel.Visibility = Visibility.Collapsed;

                        //Adjust the rows to 2D
                        if (siteplan._MLT_TableShown)
                        {
                            // Only one of the footings row and the 2D site-control row is 40 units
                            // tall. Which one depends on whether the table tracked by
                            // _MLT_TableShown is on.
                            siteplan.RowFootings.Height = new GridLength(40);
                            siteplan.Row2DSiteControls.Height = new GridLength(0);
                        }
                        else
                        {
                            siteplan.RowFootings.Height = new GridLength(0);
                            siteplan.Row2DSiteControls.Height = new GridLength(40);
                        }
                        
                        // Row2D gets 40 and Row3D collapses. The drawing canvas column goes back
                        // to 170 units wide.
                        siteplan.Row2D.Height = new GridLength(40);
                        siteplan.Row3D.Height = new GridLength(0);

                        siteplan.DrawingCanvasColumn.Width = new GridLength(170);
                        siteplan.DrawingCanvas.Visibility = Visibility.Visible;

                        //Hide the 3D view
                        siteplan.SitePlanViewport3D.Visibility = Visibility.Collapsed;

                        //Make the 2D view visible
                        siteplan.SitePlan2D.Visibility = Visibility.Visible;

                        //Show the underlay
                        Image UnderlayImage = SelectedUnderlayImage(false);
                        // Unlike the 3D branch, this shows the underlay image whether or not it
                        // has a Source.
                        if (UnderlayImage != null) UnderlayImage.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Both toggles' Checked and Unchecked events route here. Which button fired does not
        /// matter, because SwitchMode decides the direction from the viewport's visibility.
        /// </summary>
        private void ModeSwitch_Checked(object sender, RoutedEventArgs e)
        {
            SwitchMode(this);
        }
        #region Camera Movements-----------------------------------------------------
        /// <summary>
        /// Frames the model: it centers the target on the model extents, sets CameraDistance from a
        /// padded bounding-box diagonal and the field of view, and in perspective mode may lower
        /// the target. ZoomExtents3DWithLights calls it twice in a row.
        /// </summary>
        public void ZoomToExtents3D()
        {
            try
            {
                // ZoomedTimes counts calls in pairs. From 0, the first call gives 1 and SaidIt
                // false, so the dev log prints. The second call gives 2, so SaidIt becomes true
                // and the count resets to 0. A double call therefore logs once.
                ++ZoomedTimes;
                if (ZoomedTimes == 2)
                {
                    SaidIt = true;
                    ZoomedTimes = 0;
                }
                else
                {
                    SaidIt = false;
                }

                //Fall back to the first view when the camera angle is not a number
                if (SitePlanViewport3D.CameraAngle.ToString() == "NaN")
                {
                    // A NaN camera angle would make every later step NaN, so the camera is reset
                    // from the first entry of ViewList. That list must be non-empty; otherwise the
                    // exception lands in the catch and nothing is reframed.
                    ViewInformation firstView = ViewList[0];
                    SitePlanViewport3D.Target = firstView.Target;
                    SitePlanViewport3D.CameraPosition = firstView.CameraPosition;
                    SitePlanViewport3D.CameraDistance = firstView.CameraDistance;
                    SitePlanViewport3D.CameraAngle = firstView.CameraAngle;
                    SitePlanViewport3D.RotationAngle = firstView.RotationAngle;
                }

                bool isPerspective = SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective;

                var extentsModels = SitePlanViewport3D.ExtentsModels;
                var extents = SitePlanViewport3D.Extents;
                var extentsWithGround = SitePlanViewport3D.ExtentsWithGround;

                // po and pt are opposite corners of the extents box, and their midpoint is the
                // framing target.
                Point3D po = extents.Location;
                Point3D pt = extents.Location + (Vector3D)extents.Size;

                double CalcDistanceEG = Get3DDistanceFrom(po, pt);

                double x = (po.X + pt.X) / 2;
                double y = (po.Y + pt.Y) / 2;
                double z = (po.Z + pt.Z) / 2;

                double y_height = Math.Abs(pt.Z - po.Z);
                double x_width = Math.Abs(pt.X - po.X);
                double z_length = Math.Abs(pt.Y - po.Y);

                Point3D targetEG = new Point3D(x, y, z);

                // Width is the box size along X and length is along Z. Height is along Y, so Y is
                // the vertical axis and the target is lowered by subtracting from y. All three are
                // rounded to whole units.
                double eObjectW = Math.Round(extents.SizeX, 0);
                double eObjectL = Math.Round(extents.SizeZ, 0);
                // ExtentsModelsCorrection is added to the height before rounding.
                double eObjectH = Math.Round(extents.SizeY + SitePlanViewport3D.ExtentsModelsCorrection, 0);

                double cObjectW = eObjectW;
                double cObjectL = eObjectL;
                double cObjectH = eObjectH;

                double ww = Math.Round(_MainWindow.ActualWidth, 0);
                double lw = Math.Round(_MainWindow.ActualHeight, 0);
                double ptRatio = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);

                var displayInfo = GetDisplayData(_MainWindow); //gets the information for screens.

                // Five is added to the viewport width, so ratios built from actWidth are slightly
                // smaller than the raw height/width.
                var actWidth = SitePlanViewport3D.ActualWidth + 5;
                var actHeight = SitePlanViewport3D.ActualHeight;
                var aspectRatio = eObjectH / eObjectW;
                var lengthRatio = actHeight / actWidth;

                // The camera is pointed at the box center now. The distance and any perspective
                // offset are set at the end.
                SitePlanViewport3D.Target = targetEG;

                Point3D target = targetEG;
                // The pitch is the current camera angle in degrees, rounded to a whole number, and
                // feeds AdjustDiagonal and the perspective target offset.
                double pitch = Math.Round(SitePlanViewport3D.CameraAngle, 0); //Pitch in degreees
                double pitchInRadians = Math.PI * pitch / 180.0 * 2;
                double distance = 1000;
                double fov = 35;
                double fovPI = fov;
                // vpRatio is the viewport height over width. A taller viewport gets a wider field
                // of view, so the model fits vertically. For example, 1000x700 gives 0.7, which is
                // above 0.6, so fov is 45 and no later range matches.
                double vpRatio = Math.Round(actHeight / actWidth, 2);
                if (vpRatio > 0.6)
                {
                    fov = 45;
                    fovPI = fov;
                }
                // These are separate ifs, not an else-if chain, so when more than one range
                // matches, the last matching block sets fov. In the 0.42–0.6 band, fov is 32 when
                // the center height y is less than the Z size, and 35 otherwise.
                if (vpRatio.IsBetween(0.42, 0.6))
                {
                    if (y < extents.SizeZ)
                        fov = 32;
                    else
                        fov = 35;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.32, 0.42))
                {
                    fov = 27;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.30, 0.32))
                {
                    fov = 26;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.29, 0.3))
                {
                    fov = 24;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.28, 0.29))
                {
                    fov = 20;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.27, 0.28))
                {
                    fov = 20;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.24, 0.27))
                {
                    fov = 15;
                    fovPI = fov;
                }
                if (vpRatio.IsBetween(0.12, 0.24))
                {
                    fov = 10;
                    fovPI = fov;
                }
                if (vpRatio < 0.13)
                {
                    fov = 8;
                    fovPI = fov;
                }

                (var w, var l, _) = ReduceDimensions(actWidth, actHeight, 0, false); //Calc the Viewport area ratios
                (var modelW, var modelL, var modelH) = ReduceDimensions(eObjectW, eObjectL, eObjectH, false); //Calc model ratios.
                // This first diagonal, like VPDiagonal and the reduced ratios w:l and model W:L:H,
                // feeds the dev log. The distance itself uses the recomputed diagonal further
                // down, and l and modelH are also used in the perspective branch.
                double ModelDiagonal = AdjustDiagonal(eObjectW, eObjectH, eObjectL, pitch);
                double VPDiagonal = Math.Sqrt(Math.Pow(actWidth, 2) + Math.Pow(actHeight, 2) + Math.Pow(Math.Min(actWidth, actHeight), 2));
                var strDims = string.Empty;

                //ALGORITHIM for springing larger widths in the view.
                double aRatio = actWidth * aspectRatio;
                // aRatio is the viewport width scaled by the model's height/width ratio: the
                // height the model would take at full viewport width.
                double mRatio = eObjectW / eObjectH;
                double matchRatio = Math.Round(aRatio * mRatio, 0);
                double VPdiff = Math.Round(actWidth, 0) - Math.Round(matchRatio, 0);

                double VPheight = Math.Round(actHeight - aRatio, 3);
                // Spring padding is only considered when that height comes within 20 units of the
                // viewport height. For example, actWidth 805, actHeight 400 and a 100x100x50 model
                // give aRatio 402.5. Since 400 < 422.5, the spring is ceil(402.5 / 400 * 10) = 11.
                bool VPHeightGr3 = actHeight >= aRatio + 20;
                double VPheightDiff = actHeight - aRatio;
                double VPwwPoint6 = Math.Max(eObjectW, eObjectL);
                double springValue = 0;
                if (!VPHeightGr3)
                {
                    springValue = Math.Ceiling((aRatio/actHeight) * 10);
                }
                // The spring is then dropped unless the footprint is square. It is replaced by
                // height minus the larger footprint side plus 5 when the model is taller than that
                // side.
                if (eObjectW != eObjectL) springValue = 0; //Spring Value should only be where the objects are squares.
                if (eObjectH > VPwwPoint6) springValue = eObjectH - VPwwPoint6+5;

                // The padded footprint is square, using the larger of width and length plus the
                // spring. In the example above, that gives 111 x 111.
                cObjectW = VPwwPoint6 + springValue;
                cObjectL = cObjectW;

                // When that square is more than 43 units longer than the real length, the padded
                // length is reduced to halfway. For example, a 200x100 footprint pads to 200, the
                // difference 100 is over 43, and the length becomes 100 + 50 = 150.
                if (cObjectW > eObjectL)
                {
                    double diffLW = cObjectW - eObjectL;
                    if (diffLW > 43)
                    {
                        cObjectL = eObjectL + (diffLW / 2);
                    }
                }

                // 15 units of headroom are added when the padded length exceeds the real one, or
                // when the model is longer than it is wide. The perspective branch later reads
                // this as the signal to lower the target.
                cObjectH = (eObjectL < cObjectL) || (eObjectL > eObjectW) ? eObjectH + 15 : eObjectH; //Otherwise leave it

                // The distance is half the padded diagonal divided by the tangent of half the
                // field of view, with each step rounded to two places. For fov 35: 35·π rounds to
                // 109.96, /360 gives 0.31, and tan gives 0.32. With a 111x111 footprint, height 65
                // and pitch 30, the diagonal is about 174.0, so the distance is 87.0 / 0.32 ≈ 272.
                ModelDiagonal = AdjustDiagonal(cObjectW, cObjectH, cObjectL, pitch);
                double halfModelDiagonal = Math.Round(ModelDiagonal / 2, 2);
                double fovPIRounded = Math.Round((fovPI * Math.PI), 2);
                // Dividing fov·π by 360 gives half the field of view in radians.
                double degreePI = Math.Round(fovPIRounded / 360, 2);
                double tanDegreePI = Math.Round(Math.Tan(degreePI), 2);
                double calcCameraDistance = Math.Round(halfModelDiagonal / tanDegreePI, 2);
                distance = Math.Round(calcCameraDistance, 0);

                // The dev diagnostics print only on the first call of each pair, per the
                // ZoomedTimes counter.
                if (PDU.Instance.Dev && !SaidIt)
                {
                    Console.WriteLine("----------------------------------");
                            Console.WriteLine($"Model Dims: {eObjectW}x{eObjectL}x{eObjectH} ({modelW}:{modelL}:{modelH})\n" +
                                $"V/P Dims: {Math.Round(actWidth, 0)}x{Math.Round(actHeight, 0)} ({w}:{l})\nModelDiagonal = {ModelDiagonal}\n" +
                                $"halfModelDiagonal = {halfModelDiagonal}\nVP Diagonal = {VPDiagonal}\nfov = {fov} (fovPI {fovPIRounded})\n" +
                                $"VP Aspect Ratio = {vpRatio}\n" +
                                $"degreePI = {degreePI}\nTangent of degreePI = {tanDegreePI}\n" +
                                $"Half Tangent / Tan of degreePI = {calcCameraDistance}\n" +
                                $"Camera Distance = {distance}\n" +
                                $"Delta Distance = {CalcDistanceEG}");
                }

                // Orthographic cameras keep the centered target. Only perspective framing shifts
                // it down.
                if (isPerspective)
                {
                    double adjPitch = pitch / 2;
                    // Small models are never shifted: those within 20 units on every axis, or with
                    // a length of 3 or less.
                    bool isSmall = (eObjectW <= 20 && eObjectL <= 20 && eObjectH <= 20) || eObjectL <= 3;

                    if (!isSmall)
                    {
                        // When headroom was added, the target drops by half the pitch. For
                        // example, pitch 30 lowers y by 15. Without headroom it drops by a quarter
                        // of the pitch (7.5 in the same example).
                        if (eObjectH < cObjectH)
                        {
                            double hadjPitch = adjPitch;

                            // The drop is cancelled in two cases, using the reduced ratios. One is
                            // when the model height ratio exceeds the viewport height ratio by
                            // more than 20 and less than 40. The other is when the viewport ratio
                            // exceeds the model's by more than 1 and less than 5.
                            if ((l < modelH) && 
                                ((modelH - l > 20) && (modelH - l < 40)))
                            {
                                hadjPitch = 0;
                            }
                            else if ((modelH < l) && (l - modelH > 1) && (l - modelH < 5))
                            {
                                hadjPitch = 0;
                            }

                            target = new Point3D(x, y - hadjPitch, z);
                        }
                        else
                            target = new Point3D(x, y - (adjPitch / 2), z);
                    }
                }

                // Distance and target are written together at the end, so the intermediate steps
                // above never move the visible camera.
                SitePlanViewport3D.CameraDistance = distance;
                SitePlanViewport3D.Target = target;

                // Clears any temporary lines the viewport holds once the camera is set.
                SitePlanViewport3D.DeleteTempLines();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns the box diagonal with the height stretched by 1/cos(pitch), so steeper views get
        /// more room. For example, height 65 at 30° becomes about 75.06. If an exception occurs,
        /// the largest single dimension is returned instead.
        /// </summary>
        private static double AdjustDiagonal(double modelWidth, double modelHeight, double modelLength, double cameraAngleDegrees)
        {
            try
            {
                double cameraPitchRadians = Math.PI * cameraAngleDegrees / 180.0;
                double vpw = modelWidth; //Viewport width
                double vph = modelHeight / Math.Cos(cameraPitchRadians); //ObjectH / Cos(CamPitch in Radians)
                double diagonal = Math.Sqrt(Math.Pow(vpw, 2) + Math.Pow(vph, 2) + Math.Pow(modelLength, 2));
                return diagonal;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Math.Max(Math.Max(modelWidth, modelLength), modelHeight);
            }
        }

        /// <summary>
        /// Reduces three sizes to their smallest whole-number ratio, for example 1000 x 500 x 0 to
        /// 2:1:0. ZoomToExtents3D uses these ratios when it decides whether to shift the target.
        /// </summary>
        private static (int mw, int ml, int mh) ReduceDimensions(double w, double l, double h, bool reduce)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                // value, before the ratio is taken.
                int iw = Convert.ToInt32(w);
                int il = Convert.ToInt32(l);
                int ih = Convert.ToInt32(h);

                // Because GCD(n, 0) is n, a zero height still reduces correctly. When all three
                // are zero the divisor is 0, the division throws, and the catch returns the
                // rounded inputs unreduced.
                int res = GCD(iw, GCD(il, ih));

                // Divide all three numbers by this common factor
                int mw = iw / res;
                int ml = il / res;
                int mh = ih / res;

                // If the dimensions are still over 99, divide them by an additional scale factor.
                if (reduce && mw > 99 || ml > 99 || mh > 99)
                {
                    // The scale factor is the largest value divided by 99, plus one, using integer
                    // division. For example, a largest value of 250 gives 3, and 250 becomes 83.
                    int scaleFactor = Math.Max(Math.Max(mw, ml), mh) / 99 + 1;
                    mw = mw / scaleFactor;
                    ml = ml / scaleFactor;
                    mh = mh / scaleFactor;
                }

                return (mw, ml, mh);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return (Convert.ToInt32(w), Convert.ToInt32(l), Convert.ToInt32(h));
            }
        }

        // Helper function to calculate the GCD (greatest common divisor) using Euclid's algorithm
        private static int GCD(int a, int b)
        {
            // This is Euclid's loop, which replaces (a, b) with (b, a mod b) until b is 0. For
            // example, GCD(1000, 500) has 1000 % 500 = 0 and returns 500.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }


        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the delegate runs. ContextIdle priority puts
        /// it after pending layout and render work, so the viewport's ActualWidth and ActualHeight
        /// are current when the framing reads them.
        /// </summary>
        private void ZoomExtents3DWithLights()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Framing runs twice: the second pass starts from the camera the first one
                    // set, such as a target restored after a NaN angle. The paired ZoomedTimes
                    // counter limits dev logging to one of the two passes.
                    ZoomToExtents3D();
                    ZoomToExtents3D();
                    // The lights and the information readout are refreshed after the camera moves,
                    // the same as after every button action in this region.
                    SitePlanViewport3D.UpdateLights();
                    UpdateInformation();
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }



        }
        private void BtnZoomExtents3D_Click(object sender, RoutedEventArgs e)
        {
            ZoomExtents3DWithLights();
        }

        /// <summary>
        /// The RepeatButton Tag chooses the action. Any other sender, a null Tag, or an
        /// unrecognized Tag leaves the distance unchanged, though the lights and info still refresh
        /// for a recognized sender with a Tag.
        /// </summary>
        private void BtnZoom3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
                {
                    switch ((sender as RepeatButton).Tag.ToString())
                    {
                        case "In":
                            // In multiplies and Out divides by the same factor, so one In followed
                            // by one Out brings the distance back to where it was.
                            SitePlanViewport3D.CameraDistance *= _zoomFactor3D;
                            break;
                        case "Out":
                            SitePlanViewport3D.CameraDistance /= _zoomFactor3D;
                            break;
                    }
                    SitePlanViewport3D.UpdateLights();
                    UpdateInformation();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Left and Right turn the camera 5 degrees around the target. Up and Down change the pitch
        /// in 5-degree steps, within fixed limits.
        /// </summary>
        private void BtnRotateCamera3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
                {
                    switch ((sender as RepeatButton).Tag.ToString())
                    {
                        case "Left":
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                            break;
                        case "Right":
                            SitePlanViewport3D.RotateCameraByDegrees(5);
                            break;
                        case "Up":
                            // Up is capped at 89 degrees. For example, 87 goes to 89 instead of
                            // 92.
                            if (SitePlanViewport3D.CameraAngle + 5 <= 89)
                                SitePlanViewport3D.CameraAngle += 5;
                            else
                                SitePlanViewport3D.CameraAngle = 89;
                            break;
                        case "Down":
                            // Down does not clamp: a step that would go below −60 is skipped. For
                            // example, −58 stays at −58.
                            if (SitePlanViewport3D.CameraAngle - 5 >= -60)
                                SitePlanViewport3D.CameraAngle -= 5;
                            break;
                    }
                    SitePlanViewport3D.UpdateLights();
                    UpdateInformation();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }


        }

        /// <summary>
        /// Left and Up pan with one sign, and Right and Down with the opposite sign, always one
        /// unit per press.
        /// </summary>
        private void BtnPan3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton && (sender as RepeatButton).Tag != null)
                {
                    switch ((sender as RepeatButton).Tag.ToString())
                    {
                        case "Left":
                            SitePlanViewport3D.PanCameraHorizontal(1);
                            break;
                        case "Right":
                            SitePlanViewport3D.PanCameraHorizontal(-1);
                            break;
                        case "Up":
                            SitePlanViewport3D.PanCameraVertical(-1);
                            break;
                        case "Down":
                            SitePlanViewport3D.PanCameraVertical(1);
                            break;
                    }
                    SitePlanViewport3D.UpdateLights();
                    UpdateInformation();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// This is another way to frame the model. It uses the extents including the ground and
        /// per-case target offsets, and gets the distance from CalcCameraDistance.
        /// </summary>
        public void ZoomToExtents3D3()
        {
            double lastWidthForOrtho = 0;

            SiteViewport3D sv3D = SitePlanViewport3D;
            bool isPerspective = sv3D.CameraType == ViewInformation.CameraEnum.Perspective;

            // These extents include the ground, unlike the model-only extents that ZoomToExtents3D
            // frames.
            var extentsWithGround = sv3D.ExtentsWithGround;

            Point3D po = extentsWithGround.Location;
            Point3D pt = extentsWithGround.Location + (Vector3D)extentsWithGround.Size;

            double x = (po.X + pt.X) / 2;
            double y = (po.Y + pt.Y) / 2;
            double z = (po.Z + pt.Z) / 2;

            double y_height = Math.Abs(pt.Z - po.Z);
            double x_width = Math.Abs(pt.X - po.X);
            double z_length = Math.Abs(pt.Y - po.Y);

            // The target starts at the center of the box that includes the ground.
            Point3D target = new Point3D(x, y, z);

            double eObjectW = Math.Round(extentsWithGround.SizeX, 0);
            double eObjectL = Math.Round(extentsWithGround.SizeZ, 0);
            // Height comes from the Y size plus the models correction, and width and length from X
            // and Z, the same axes as in ZoomToExtents3D.
            double eObjectH = Math.Round(extentsWithGround.SizeY + sv3D.ExtentsModelsCorrection, 0);

            double cObjectW = eObjectW / Math.Cos(Math.Round(sv3D.RotationAngle, 0));
            double cObjectL = eObjectL / Math.Cos(Math.Round(sv3D.RotationAngle, 0));
            double cObjectH = eObjectH / Math.Cos(Math.Round(sv3D.RotationAngle, 0));

            double ww = Math.Round(_MainWindow.ActualWidth, 0);
            double lw = Math.Round(_MainWindow.ActualHeight, 0);
            double ptRatio = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);

            var displayInfo = GetDisplayData(_MainWindow); //gets the information for screens.
            double pixPerInchR = Math.Round(displayInfo.Resolution.X / displayInfo.Resolution.Y, 4);
            double pixPerInchS = Math.Round(displayInfo.Resolution.Y / displayInfo.Resolution.X, 4);

            double scrRatio = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
            double scrRatioInvert = Math.Round(_MainWindow.ActualHeight / _MainWindow.ActualWidth, 4);

            var hDiff = Math.Abs(90 - Math.Abs(sv3D.RotationAngle));
            var hDist = hDiff / 5;
            var actWidth = sv3D.ActualWidth;
            var actHeight = sv3D.ActualHeight;
            var aspectRatio = eObjectH / eObjectW;
            var lengthRatio = actHeight / actWidth;

            sv3D.Target = target;

            // In perspective mode the target is lowered by 12 units by default. A model taller
            // than it is wide drops by 5, or by a quarter of the camera angle once that angle is
            // above 3.
            if (isPerspective)
            {
                Point3D eTarget = new Point3D(x, y - 12, z);
                if (eObjectH > eObjectW)
                {
                    eTarget = new Point3D(x, y - 5, z);
                    if (sv3D.CameraAngle > 3)
                    {
                        var adj300 = Math.Round(sv3D.CameraAngle / 4, 0);
                        eTarget = new Point3D(x, y - (adj300), z);
                    }
                }
                else
                {
                    if (sv3D.CameraAngle > 3)
                    {
                        var adjC100 = 0.0;
                        // For wider models, the base drop scales with the camera angle inside two
                        // width bands. Otherwise it is a flat 5. For example, angle 20 and width
                        // 150 give 22.
                        if (eObjectW > 130 && eObjectW < 175)
                            adjC100 = sv3D.CameraAngle * 1.1;
                        else if (eObjectW > 180 && eObjectH < 170)
                            adjC100 = sv3D.CameraAngle * 1;
                        else
                            adjC100 = 5;
                        var correct = 0.0;
                        // For models over 150 tall, a further correction compares the window's
                        // aspect with the display resolution's aspect. For example, a 1700x900
                        // window on a 1920x1080 display differs by 0.1111, which falls in the
                        // second band and gives −10.
                        if (scrRatio > pixPerInchR && eObjectH > 150)
                        {
                            double vpRatioDif = Math.Round(scrRatio - pixPerInchR, 4);
                            if (vpRatioDif > 0 && vpRatioDif < 0.06)
                                correct = vpRatioDif * 332 * -1;
                            else if (vpRatioDif > 0.06 && vpRatioDif < 0.29)
                                correct = -1 * vpRatioDif * 90;
                        }
                        else if (scrRatio < pixPerInchR && eObjectH > 150) //Correction needed for portrait viewports
                        {
                            double vpRatioDifDollars = Math.Round(scrRatio - pixPerInchR, 4);
                            // When the window is narrower in aspect than the display, the negative
                            // difference is scaled by 90 if below −0.5, and by 200 otherwise.
                            if (vpRatioDifDollars < -0.5) correct = vpRatioDifDollars * 90;
                            else
                                correct = vpRatioDifDollars * 200;
                        }

                        // The final target is the center height minus the base drop plus the
                        // correction. A negative correction therefore lowers it further.
                        eTarget = new Point3D(x, y - (adjC100) + correct , z);
                    }
                }
                sv3D.Target = eTarget;
            }

            // The distance is computed from the viewport size and the box that includes the
            // ground.
            sv3D.CameraDistance = CalcCameraDistance(actWidth, actHeight, eObjectW, eObjectL, eObjectH);
            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
            {
                if (lastWidthForOrtho != 0)
                {
                    sv3D.CameraWidth = lastWidthForOrtho;
                }
                else
                {
                    
                    // Orthographic width uses the model-only extents and takes the largest of its
                    // three rounded sizes.
                    var modelExtents = sv3D.ExtentsModels;
                    var mxw = Math.Round(modelExtents.SizeX, 0);
                    var mlw = Math.Round(modelExtents.SizeZ, 0);
                    var mhw = Math.Round(modelExtents.SizeY, 0);
                    var maxSize = mxw;
                    if (mlw > maxSize) maxSize = mlw;
                    if (mhw > maxSize) maxSize = mhw;
                    double factor = 200;
                    if (maxSize < 100) factor = 100;
                    
                    // The width is half the camera distance plus 100 for models under 100 units,
                    // or plus 200 otherwise. For example, a distance of 1800 with a 150-unit model
                    // gives 900 + 200 = 1100.
                    sv3D.CameraWidth = Math.Round(sv3D.CameraDistance/2 + factor, 0);
                    
                    // Any width above 1000 gets another 100, so the 1100 example becomes 1200.
                    if (sv3D.CameraWidth > 1000) // big models look back from far away
                    {
                        sv3D.CameraWidth += 100;
                    }
                }
            }
            // Clears the viewport's temporary lines once the camera has been set.
            sv3D.DeleteTempLines();

        }
        #endregion Camera Movements--------------------------------------------------
    }
}
