/*
 * Switches the site plan window between its 2D canvas layout and its 3D viewport, and moves and
 * frames the 3D camera. SwitchMode picks a direction from the viewport's current visibility,
 * rearranges rows, columns and panels, redraws the use zone, drawing canvas and underlay overlays,
 * and then either fits the camera or restores a saved view. Each navigation handler changes one
 * camera property and then refreshes the lights and the information display. ZoomToExtents3D picks
 * a field of view from the viewport's height-to-width ratio and a distance from a padded,
 * camera-angle-weighted model diagonal. ZoomExtents3DWithLights runs it twice on the dispatcher,
 * and a shared counter silences the dev trace on the second pass.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region SwitchMode
        /// <summary>Switches between 2D and 3D modes of display.</summary>
        public void SwitchMode(SitePlan3D siteplan)
        {
            // Any exception is written to the console and swallowed, so a failure partway through
            // can leave the layout half switched.
            try
            {
                // Without a 3D viewport nothing changes, so the call is a no-op rather than a
                // crash.
                if (siteplan.SitePlanViewport3D != null)
                {
                    // A collapsed viewport means the window is in 2D, so this branch moves into
                    // 3D; the Visible branch below moves back to 2D, and any other visibility,
                    // such as Hidden, does nothing.
                    if (siteplan.SitePlanViewport3D.Visibility == Visibility.Collapsed)
                    {
                        // The composite zone display is turned off and then on again before the 3D
                        // view appears.
                        ShowCompositeZone(false);
                        ShowCompositeZone(true);
                        // The 3D underlay toggle panel is offered only when the selected underlay
                        // image exists and has a source.
                        Image toUnderlay = SelectedUnderlayImage(false);
                        if (toUnderlay != null && toUnderlay.Source != null) ShowUnderlay3DStack.Visibility = Visibility.Visible;
                        else ShowUnderlay3DStack.Visibility = Visibility.Collapsed;
                        siteplan.Telemetry2D.Visibility = Visibility.Collapsed;
                        siteplan.Row2DSiteControls.Height = new GridLength(0);
                        siteplan.DevTools2D1.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan2DScroller.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan3DHostingGrid.Visibility = Visibility.Visible;
                        // Focus moves to the 3D host grid so that keyboard input goes to the 3D
                        // view once it is shown.
                        siteplan.SitePlan3DHostingGrid.Focus();
                        // Each overlay that was already flagged as showing has its 3D markings
                        // cleared and its flag reset, and is then drawn again, so entering 3D
                        // rebuilds it from current data instead of leaving stale geometry.
                        if (siteplan.ShowingUseZone && !siteplan.ShowingDC3D)
                        {
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.ShowingUseZone = false;
                            siteplan.ShowAllUZ3D();
                            // The underlay polygon is redrawn after the overlays in every branch
                            // where one was rebuilt, but only when it was already being shown.
                            if (siteplan.ShowingUnderlay3D) siteplan.ShowUnderlay3DPoly();
                        }
                        else if (!siteplan.ShowingUseZone && siteplan.ShowingDC3D)
                        {
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.ShowingDC3D = false;
                            siteplan.ShowDrawingCanvasin3D();
                            if (siteplan.ShowingUnderlay3D) siteplan.ShowUnderlay3DPoly();
                        }
                        else if (siteplan.ShowingUseZone && siteplan.ShowingDC3D)
                        {
                            // When both overlays were showing, both are cleared and rebuilt in
                            // turn before the underlay.
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.ShowingUseZone = false;
                            siteplan.ShowAllUZ3D();
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.ShowingDC3D = false;
                            siteplan.ShowDrawingCanvasin3D();
                            if (siteplan.ShowingUnderlay3D) siteplan.ShowUnderlay3DPoly();
                        }
                        else if (!_ShowingUseZone && !siteplan.ShowingDC3D)
                        {
                            // In the remaining case, all three marking groups are cleared and
                            // nothing is redrawn.
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("USEZONE");
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("DRAWINGCANVAS");
                            siteplan.SitePlanViewport3D.ClearSpecialMarkings("UNDERLAY3D");
                        }
                        // The toggles' handlers are detached before IsChecked is set, because
                        // ModeSwitch_Checked calls SwitchMode again, and changing IsChecked with
                        // them attached would switch the mode straight back.
                        siteplan.ModeSwitch2D.Checked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch2D.Unchecked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Checked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Unchecked -= new RoutedEventHandler(ModeSwitch_Checked);
                        // In 3D both mode toggles read unchecked; the 2D branch sets both to
                        // checked.
                        siteplan.ModeSwitch2D.IsChecked = false;
                        siteplan.ModeSwitch3D.IsChecked = false;
                        siteplan.ModeSwitch2D.Checked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch2D.Unchecked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Checked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Unchecked += new RoutedEventHandler(ModeSwitch_Checked);
                        // The grid is resized for 3D: 2D rows and the drawing canvas column
                        // collapse to zero, and a 60-pixel telemetry row and a 40-pixel 3D row
                        // appear.
                        siteplan.Row2D.Height = new GridLength(0);
                        siteplan.RowFootings.Height = new GridLength(0);
                        siteplan.Row2DSiteControls.Height = new GridLength(0);
                        siteplan.Row3DTelem.Height = new GridLength(60);
                        // The information display is refreshed after the telemetry row is given
                        // its height and before the viewport is made visible.
                        siteplan.UpdateInformation();
                        siteplan.PassthroughLabel.Visibility = Visibility.Visible;
                        siteplan.Row3D.Height = new GridLength(40);
                        siteplan.DrawingCanvasColumn.Width = new GridLength(0);
                        siteplan.DrawingCanvas.Visibility = Visibility.Hidden;
                        siteplan.SitePlanViewport3D.Visibility = Visibility.Visible;
                        siteplan.SitePlan2D.Visibility = Visibility.Collapsed;
                        siteplan.SelectedUnderlayImage(false).Visibility = Visibility.Hidden;
                        // The first entry into 3D with no saved view fits the model and clears
                        // First3D; once a saved ViewInformation3D exists it is applied on every
                        // entry. If First3D is false and no view is saved, the camera is left as
                        // it was.
                        if (siteplan.First3D && TopViewSiteInformation.Instance.ViewInformation3D == null) { siteplan.ZoomExtents3DWithLights(); siteplan.First3D = false; }
                        else if (TopViewSiteInformation.Instance.ViewInformation3D != null) { siteplan.Set3DView(TopViewSiteInformation.Instance.ViewInformation3D); }
                    }
                    else if (siteplan.SitePlanViewport3D.Visibility == Visibility.Visible)
                    {
                        // The composite zone follows the state of its toolbar button when
                        // returning to 2D.
                        if (btnShowCompositeZone.IsChecked == true)
                        {
                            ShowCompositeZone(true);
                        }
                        else
                        {
                            ShowCompositeZone(false);
                        }
                        siteplan.Telemetry2D.Visibility = Visibility.Visible;
                        ShowUnderlay3DStack.Visibility = Visibility.Collapsed;
                        // This 40-pixel height is set early; the footing check below may set it
                        // back to 0.
                        siteplan.Row2DSiteControls.Height = new GridLength(40);
                        siteplan.DevTools2D1.Visibility = Visibility.Visible;
                        siteplan.SitePlan2DScroller.Visibility = Visibility.Visible;
                        siteplan.SitePlan3DHostingGrid.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan2DScroller.Focus();
                        // The handlers are detached for the same reason as on entry to 3D, so
                        // setting both toggles to checked does not re-enter SwitchMode.
                        siteplan.ModeSwitch2D.Checked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch2D.Unchecked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Checked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Unchecked -= new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch2D.IsChecked = true;
                        siteplan.ModeSwitch3D.IsChecked = true;
                        siteplan.ModeSwitch2D.Checked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch2D.Unchecked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Checked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.ModeSwitch3D.Unchecked += new RoutedEventHandler(ModeSwitch_Checked);
                        siteplan.Row3DTelem.Height = new GridLength(0);
                        siteplan.PassthroughLabel.Visibility = Visibility.Collapsed;

                        // The footings row and the 2D site controls row share the same 40 pixels:
                        // the footings row takes them when the table is shown, and the site
                        // controls row takes them otherwise.
                        if (siteplan._MLT_TableShown)
                        {
                            siteplan.RowFootings.Height = new GridLength(40);
                            siteplan.Row2DSiteControls.Height = new GridLength(0);
                        } else
                        {
                            siteplan.RowFootings.Height = new GridLength(0);
                            siteplan.Row2DSiteControls.Height = new GridLength(40);
                        }
                        siteplan.Row2D.Height = new GridLength(40);
                        siteplan.Row3D.Height = new GridLength(0);
                        // The drawing canvas column goes back to a fixed 170 pixels.
                        siteplan.DrawingCanvasColumn.Width = new GridLength(170);
                        siteplan.DrawingCanvas.Visibility = Visibility.Visible;
                        siteplan.SitePlanViewport3D.Visibility = Visibility.Collapsed;
                        siteplan.SitePlan2D.Visibility = Visibility.Visible;
                        // The selected underlay image is shown again because the 3D branch hid it.
                        Image toUnderlay = SelectedUnderlayImage(false);
                        toUnderlay.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Both toggles route their Checked and Unchecked events here, so any user change to either
        /// toggle flips the mode.
        /// </summary>
        private void ModeSwitch_Checked(object sender, RoutedEventArgs e)
        {
            SwitchMode(this);
        }


        #endregion

        #region Button Handlers for Navigation (Pan,Zoom, Rotate, Extents)

        /// <summary>
        /// The RepeatButton's Tag names the direction, and a held button fires this handler again
        /// and again, each time stepping 5 degrees.
        /// </summary>
        private void BtnRotateCamera3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Senders that are not RepeatButtons, or that have no Tag, are ignored, and an
                // unknown Tag still refreshes the lights and information.
                if (sender is RepeatButton && ((RepeatButton)sender).Tag != null)
                {
                    switch (((RepeatButton)sender).Tag.ToString())
                    {
                        case "Left":
                            SitePlanViewport3D.RotateCameraByDegrees(-5);
                            break;
                        case "Right":
                            SitePlanViewport3D.RotateCameraByDegrees(5);
                            break;
                        case "Up":
                            // Tilt up stops at 89 degrees: from 86, one press would give 91, so
                            // the angle is set to 89 instead.
                            if (SitePlanViewport3D.CameraAngle + 5 <= 89)
                            { SitePlanViewport3D.CameraAngle += 5; }
                            else
                            {
                                SitePlanViewport3D.CameraAngle = 89;
                            }
                            break;
                        case "Down":
                            // Tilt down stops without clamping: from -57 the step would give -62,
                            // below -60, so the angle stays at -57.
                            if (SitePlanViewport3D.CameraAngle - 5 >= -60)
                            {
                                SitePlanViewport3D.CameraAngle -= 5;
                            }
                            break;
                    }
                    // Lights are recomputed after each camera change, and the information display
                    // is refreshed to match.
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
        /// Fits the camera to the model and refreshes the lights and information, running at
        /// ContextIdle priority so that pending layout and render work finishes first and the
        /// viewport sizes read during the fit are current.
        /// </summary>
        private void ZoomExtents3DWithLights()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // Runs the fit twice, so the second pass starts from the camera state the
                    // first left behind, for example a restored view when the angle was NaN. The
                    // ZoomedTimes counter makes only the first pass print the dev trace.
                    ZoomToExtents3D();
                    ZoomToExtents3D();
                    SitePlanViewport3D.UpdateLights();
                    UpdateInformation();
                }),
                DispatcherPriority.ContextIdle);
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
        /// The zoom factor is multiplied into the camera distance for In and divided out for Out,
        /// so each press changes the distance by the same ratio and an In followed by an Out
        /// returns to the start.
        /// </summary>
        private void BtnZoom3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton && ((RepeatButton)sender).Tag != null)
                {
                    switch (((RepeatButton)sender).Tag.ToString())
                    {
                        case "In":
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
        /// Pan directions map to opposite signs: Left pans by +1 and Right by -1 horizontally; Up
        /// pans by -1 and Down by +1 vertically.
        /// </summary>
        private void BtnPan3D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton && ((RepeatButton)sender).Tag != null)
                {
                    switch (((RepeatButton)sender).Tag.ToString())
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
        #endregion

        #region ZoomToExtents3DWithLights

        /// <summary>
        /// Sets the camera target and distance so the model's extents fill the viewport. Field of
        /// view and distance are derived from the viewport ratio and a padded model diagonal, and
        /// under a perspective camera the target is then lowered according to the camera angle.
        /// </summary>
        public void ZoomToExtents3D()
        {
            try
            {
                
                // The counter cycles 1, 2, 0. With ZoomExtents3DWithLights calling twice, the
                // first call leaves SaidIt false and the second sets it true and resets the count,
                // so the dev trace below prints once per fit.
                ZoomedTimes++;
                if(ZoomedTimes == 2)
                {
                    SaidIt = true;
                    ZoomedTimes = 0;
                } 
                else
                {
                    SaidIt = false;
                }

                // A NaN camera angle is detected through its text form, and the first saved view
                // is restored before any measurement so the fit does not work from invalid camera
                // values.
                if (SitePlanViewport3D.CameraAngle + "" == "NaN")
                {
                    var v = ViewList[0];
                    SitePlanViewport3D.Target = v.Target;
                    SitePlanViewport3D.CameraPosition = v.CameraPosition;
                    SitePlanViewport3D.CameraDistance = v.CameraDistance;
                    SitePlanViewport3D.CameraAngle = v.CameraAngle;
                    SitePlanViewport3D.RotationAngle = v.RotationAngle;
                }

                bool isPerspectiveCamera = (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective);

                Rect3D r = SitePlanViewport3D.ExtentsModels;
                Rect3D extents = SitePlanViewport3D.Extents;

                Rect3D extentsWithGround = SitePlanViewport3D.ExtentsWithGround;

               
                // The focal point is the centre of the Extents box. Y is treated as height, so
                // width is SizeX, length is SizeZ, and height is SizeY plus the viewport's
                // correction, each rounded to whole units.
                Point3D min = extents.Location;
                Point3D max = extents.Location + (Vector3D)extents.Size;
                var modelDiagonal = PlayDesigner.Utilities.Utilities.Get3DDistanceFrom(min, max);

                var midX = (min.X + max.X) / 2;
                var midY = (min.Y + max.Y) / 2;
                var midZ = (min.Z + max.Z) / 2;

                var modelDiagonalZ = Math.Abs(max.Z - min.Z);
                var modelDiagonalX = Math.Abs(max.X - min.X);
                var modelDiagonalY = Math.Abs(max.Y - min.Y);
                var focalPoint = new Point3D(midX, midY, midZ);


                double mWidth = Math.Round(extents.SizeX, 0);
                double mLength = Math.Round(extents.SizeZ, 0);
                double mHeight = Math.Round(extents.SizeY + SitePlanViewport3D.ExtentsModelsCorrection,0);
                double modelWidth = mWidth;
                double modelLength = mLength;
                double modelHeight = mHeight;

                var displayWidth = Math.Round(_MainWindow.ActualWidth,0);
                var displayHeight = Math.Round(_MainWindow.ActualHeight,0);

                var windowAR = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
                var display = GetDisplayData(_MainWindow);

                // The viewport width is padded by 5 before it is used in every ratio below.
                var VPWidth = SitePlanViewport3D.ActualWidth + 5;
                var VPHeight = SitePlanViewport3D.ActualHeight;
                var heightToWidthRatio = mHeight / mWidth;
                var VPRatio = VPHeight / VPWidth;
                SitePlanViewport3D.Target = focalPoint;
                var newFocus = focalPoint;

                double angle = Math.Round(SitePlanViewport3D.CameraAngle, 0);

                // The camera angle is rounded to whole degrees, and that rounded value drives both
                // the diagonal weighting and the perspective target drop.
                double referenceRadius = 3.141592653589793 * angle / 180 * 2;

                double zDistance = 1000;
                double modelFov = 35;
                double fov = modelFov;
                // VPDiagonal2 is the viewport's height-to-width ratio to two decimals. For
                // example, 1000 by 500 gives 0.5 and falls in the 0.42 to 0.6 band.
                var VPDiagonal2 = Math.Round((VPHeight / VPWidth), 2);
                // The bands are separate ifs rather than else-ifs, so where they touch, the later
                // match wins; for example, 0.12 also satisfies the final under-0.13 test and ends
                // with 8 degrees.
                if (VPDiagonal2 > 0.6)
                {
                    modelFov = 45;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.42, 0.6))
                {
                    // Within the 0.42 to 0.6 band the fov is narrowed to 32 degrees when the focal
                    // height is less than the model's length, and is 35 otherwise.
                    if (focalPoint.Y < extents.SizeZ) modelFov = 32;
                    else modelFov = 35;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.32, 0.42))
                {
                    modelFov = 27;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.30, 0.32))
                {
                    modelFov = 26;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.29, 0.30))
                {
                    modelFov = 24;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.28, 0.29))
                {
                    modelFov = 20;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.27, 0.28))
                {
                    modelFov = 20;
                    fov = modelFov;
                }
                // A wide strip such as 1200 by 300 gives 0.25 and a 15 degree fov, so flatter
                // viewports get narrower fields of view.
                if (VPDiagonal2.IsBetween(0.24, 0.27))
                {
                    modelFov = 15;
                    fov = modelFov;
                }
                if (VPDiagonal2.IsBetween(0.12, 0.24))
                {
                    modelFov = 10;
                    fov = modelFov;
                }
                if (VPDiagonal2 < 0.13)
                {
                    modelFov = 8;
                    fov = modelFov;
                }

                // The tuples hold the smallest whole-number ratios of width, length and height,
                // and of viewport width and height; displayy is the reduced viewport height, and
                // it is compared with modely in the perspective adjustment.
                var modelDims = ReduceDimensions(modelWidth, modelLength, modelHeight, false);
                int modelx = modelDims.x;
                int modelz = modelDims.z;
                int modely = modelDims.y;

                var displayDims = ReduceDimensions(VPWidth, VPHeight, 0.0, false);
                int displayx = displayDims.x;
                int displayy = displayDims.z;

                // This first diagonal is replaced further down, after the working dimensions are
                // padded.
                var cameraAngleSensitiveHalfModelDiagonal = AdjustDiagonal(modelWidth, modelHeight, modelLength, angle);




                var VPDiagonal = Math.Sqrt(Math.Pow(VPWidth, 2) + Math.Pow(VPHeight, 2) + Math.Pow(Math.Min(VPWidth, VPHeight), 2));
                var pdsgndtest = "";


                var cameraDistanceX = VPWidth * heightToWidthRatio;
                var delX = (modelWidth / modelHeight);
                var newDistance = Math.Round(cameraDistanceX * delX, 0);
                var cmdl = Math.Round(VPWidth, 0) - Math.Round(newDistance, 0);

                //Non-normalized camera distance from model
                var cameraDistanceY = VPHeight - cameraDistanceX;

                var distancetoclip = Math.Round(cameraDistanceY, 3);

                // The padding test uses cameraDistanceX, the viewport width scaled by the model's
                // height-to-width ratio, and pads only when that scaled value comes within 20
                // pixels of the viewport height.
                var subtractHDistance = (VPHeight >= cameraDistanceX + 20);

                var nonnormalized = (VPHeight - cameraDistanceX);

                var max3 = Math.Max(modelWidth, modelLength);
                var workingPadding = 0d;
                if (!subtractHDistance)
                {
                    workingPadding = Math.Ceiling((cameraDistanceX / VPHeight) * 10);

                }
                // Padding from the viewport test survives only for square footprints; a model
                // taller than its longest side instead gets its excess height plus 5. For example,
                // 40 by 40 by 60 pads by 25, giving a 65 by 65 working footprint.
                if (modelWidth != modelLength) workingPadding = 0;
                if (modelHeight > max3) workingPadding = modelHeight - max3 + 5;
                // The working footprint is made square on its longest side. A length stretched
                // more than 43 past the real length is pulled back halfway: 200 by 100 becomes 200
                // by 200 and then 200 by 150.
                modelWidth = max3 + workingPadding;
                modelLength = modelWidth;
                if (modelLength > mLength)
                {
                    double baseOffset = modelLength - mLength;
                    if (baseOffset > 43)
                    {
                        modelLength = mLength + (baseOffset / 2);
                    }
                }

                // Height gets 15 extra when the length was stretched or the model is longer than
                // wide, and this larger height is what the perspective step later tests against
                // mHeight.
                modelHeight = (modelLength > mLength || mLength > mWidth) ? modelHeight + 15 : modelHeight;

                //Recalculate the diagonal of the model since we've changed the dimensions, 
                cameraAngleSensitiveHalfModelDiagonal = AdjustDiagonal(modelWidth, modelHeight, modelLength, angle);


                // The diagonal is halved again, and degreePI is half the fov in radians, so the
                // distance is this radius over tan(fov/2). For example, a working 200 by 150 by 45
                // model at 30 degrees gives a diagonal of about 255.3 and a half of 127.67; with
                // fov 35, degreePI rounds to 0.31 and its tangent to 0.32, giving a distance of
                // 399.
                var halfVPDiagonalReciprocal = Math.Round(cameraAngleSensitiveHalfModelDiagonal / 2, 2);

                var ten = Math.Round(fov * Math.PI, 2);
                var degreePI = Math.Round(ten / 360, 2);
                var frontCameraDistance = Math.Round(Math.Tan(degreePI),2);
                var displaceVector = Math.Round(halfVPDiagonalReciprocal / frontCameraDistance, 2);
                var proportionalDistance = displaceVector;

                zDistance = Math.Round(proportionalDistance, 0);

                // The trace prints only in dev mode and only on the first of each pair of calls.
                if (PDU.Instance.Dev && !SaidIt)
                {
                    Console.WriteLine("----------------------------------");
                    Console.WriteLine($"Model Dims: {mWidth}x{mLength}x{mHeight} ({modelx}:{modelz}:{modely})\n" +
                        $"V/P Dims: {Math.Round(VPWidth, 0)}x{Math.Round(VPHeight, 0)} ({displayx}:{displayy})\n" +
                        $"ModelDiagonal = {cameraAngleSensitiveHalfModelDiagonal}\n" +
                        $"halfModelDiagonal = {halfVPDiagonalReciprocal}\n" +
                        $"VP Diagonal = {VPDiagonal}\n" +
                        $"fov = {fov} (fovPI {ten})\n" +
                        $"VP Aspect Ratio = {VPDiagonal2}\n" +
                        $"degreePI = {degreePI}\n" +
                        $"Tangent of degreePI = {frontCameraDistance}\n" +
                        $"Half Tangent / Tan of degreePI = {displaceVector}\n" +
                        $"Camera Distance = {zDistance}\n" +
                        $"Delta Distance = {modelDiagonal}");
                }
                // Under a perspective camera the target is lowered by a share of the rounded
                // camera angle, so a tilted view sits the model lower in the frame; orthographic
                // cameras keep the centred target.
                if (isPerspectiveCamera)
                {

                    var degreestoadjustcameradistance = (angle / 2);
                    // Models no larger than 20 in every dimension, or no more than 3 long, keep
                    // the centred target.
                    var tooSmallForAdjust = (mWidth <= 20) && (mLength <= 20) && (mHeight <= 20) || mLength <= 3 ;
                    if (!tooSmallForAdjust)                        
                    {
                   
                        // When the working height was padded, the drop is half the angle, for
                        // example 15 units at 30 degrees. It is cancelled when the reduced model
                        // height exceeds the reduced viewport height by 21 to 39, or trails it by
                        // 2 to 4.
                        if (mHeight < modelHeight)
                        {
                            var Target = degreestoadjustcameradistance;
                            if ((modely > displayy && modely - displayy > 20 && modely - displayy < 40)
                                ||
                                (displayy > modely) && (displayy - modely > 1) && displayy - modely < 5)
                            {
                                Target = 0;
                            }
                            newFocus = new Point3D(midX, midY - Target, midZ);
                        }
                        else
                        {
                            // Without height padding the drop is a quarter of the angle, for
                            // example 7.5 units at 30 degrees.
                            newFocus = new Point3D(midX, midY - (degreestoadjustcameradistance / 2), midZ);
                        }

                    }

                }

                // The distance is applied before the target, and DeleteTempLines runs last.
                SitePlanViewport3D.CameraDistance = zDistance;

                SitePlanViewport3D.Target = newFocus;

                SitePlanViewport3D.DeleteTempLines();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Weights the height by 1/cos(angle), so a steeper camera counts height more: at 0 degrees
        /// height is unchanged, and at 60 degrees it doubles. For example, 100, 20 and 100 at 0
        /// degrees give about 142.8. If anything throws, the largest single dimension is returned.
        /// </summary>
        private static double AdjustDiagonal(double modelWidth, double modelHeight, double modelLength, double cameraAngleDegrees)
        {
            try
            {
                double cameraAngleRadians = Math.PI * cameraAngleDegrees / 180.0;
                double halfModelWidth = modelWidth;
                double halfHalfModelHeight = modelHeight / Math.Cos(cameraAngleRadians);
                var halfModelDiagonal = Math.Sqrt(Math.Pow(halfModelWidth, 2) + Math.Pow(halfHalfModelHeight, 2) + Math.Pow(modelLength, 2));
                return halfModelDiagonal;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Math.Max(Math.Max(modelWidth, modelLength), modelHeight);
            }
        }

        /// <summary>
        /// Rounds each value to an integer and divides by the common GCD, for example 120, 80 and
        /// 40 become (3, 2, 1). Passing 0 as the third value reduces just the first two. The
        /// tuple's x, z and y slots receive width, length and height in that order. If all three
        /// are zero, the division throws and the catch returns the rounded, unreduced values.
        /// </summary>
        private static (int x, int z, int y) ReduceDimensions(double w, double l, double h, bool reduce)
        {
            try
            {

                var x = Convert.ToInt32(w);
                var y = Convert.ToInt32(l);
                var z = Convert.ToInt32(h);
                int gcd = GCD(x, GCD(y, z));
                int aspectX = x / gcd;
                int aspectY = y / gcd;
                int aspectZ = z / gcd;

                if (reduce == true && aspectX > 99 || aspectY > 99 || aspectZ > 99)
                {
                    // The scale divisor is the largest part divided by 99, plus 1; a largest part
                    // of 250 gives 3, bringing it to 83.
                    var max = Math.Max(Math.Max(aspectX, aspectY), aspectZ) / 99 + 1;
                    aspectX /= max;
                    aspectY /= max;
                    aspectZ /= max;
                }
                return (aspectX, aspectY, aspectZ);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return (Convert.ToInt32(w), Convert.ToInt32(l), Convert.ToInt32(h));
            }
        }
        /// <summary>
        /// Euclid's algorithm: for 120 and 80, the remainder 40 then 0 gives 40; when b is 0, a is
        /// returned unchanged, so GCD(x, 0) is x.
        /// </summary>
        private static int GCD(int a, int b)
        {
            while (b != 0)
            {
                var temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }
        /// <summary>
        /// Another fit that measures ExtentsWithGround, centres the target, lowers it under a
        /// perspective camera by rules based on width, height and window aspect, takes its distance
        /// from CalcCameraDistance, and for an orthographic camera sizes the view width from that
        /// distance.
        /// </summary>
        public void ZoomToExtents3D3()
        {
            double rightOffset = 0;
            SiteViewport3D _siteViewport3D = this.SitePlanViewport3D;
            bool isPerspectiveCamera = (_siteViewport3D.CameraType == ViewInformation.CameraEnum.Perspective);


            Rect3D extentsWithGround = _siteViewport3D.ExtentsWithGround;

            Point3D min = extentsWithGround.Location;
            Point3D max = extentsWithGround.Location + (Vector3D)extentsWithGround.Size;

            var midX = (min.X + max.X) / 2;
            var midY = (min.Y + max.Y) / 2;
            var midZ = (min.Z + max.Z) / 2;
            var diagZ = Math.Abs(max.Z - min.Z);
            var diagX = Math.Abs(max.X - min.X);
            var diagY = Math.Abs(max.Y - min.Y);
            var focalPoint = new Point3D(midX, midY, midZ);

            double mWidth = Math.Round(extentsWithGround.SizeX, 0);
            double mLength = Math.Round(extentsWithGround.SizeZ, 0);
            double mHeight = Math.Round(extentsWithGround.SizeY + _siteViewport3D.ExtentsModelsCorrection, 0);

            double modelWidth = mWidth / Math.Cos(Math.Round(_siteViewport3D.RotationAngle, 0));
            double modelLength = mLength / Math.Cos(Math.Round(_siteViewport3D.RotationAngle, 0));
            double modelHeight = mHeight / Math.Cos(Math.Round(_siteViewport3D.RotationAngle, 0));

            var displayWidth = Math.Round(_MainWindow.ActualWidth, 0);
            var displayHeight = Math.Round(_MainWindow.ActualHeight, 0);

            var windowAR = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
            var display = GetDisplayData(_MainWindow);
            var displayAspectRatio = Math.Round(display.Resolution.X / display.Resolution.Y, 4);
            var displayAspectRatioInverse = Math.Round(display.Resolution.Y / display.Resolution.X, 4);
            var windowAspectRatioH2P = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);
            var windowAspectRatioP2H = Math.Round(_MainWindow.ActualHeight / _MainWindow.ActualWidth, 4);
            var cameraAdjustmentFactor = Math.Abs((90.0 - Math.Abs(_siteViewport3D.RotationAngle)) / 5);

            var VPWidth = _siteViewport3D.ActualWidth;
            var VPHeight = _siteViewport3D.ActualHeight;
            var heightToWidthRatio = mHeight / mWidth;
            var VPRatio = VPHeight / VPWidth;

            _siteViewport3D.Target = focalPoint;

            if (isPerspectiveCamera)
            {
                // The default drop is 12 units; a model taller than wide drops 5, or, above 3
                // degrees, the rounded quarter of the camera angle, so 40 degrees gives 10.
                var focalPointAdj = new Point3D(midX, midY - 12, midZ);
                if (mHeight > mWidth)
                {
                    focalPointAdj = new Point3D(midX, midY - 5, midZ);
                    if (_siteViewport3D.CameraAngle > 3)
                    {
                        var newCameraAngle = Math.Round(_siteViewport3D.CameraAngle / 4, 0);
                        focalPointAdj = new Point3D(midX, midY - (double)newCameraAngle, midZ);
                    }
                }
                else
                {
                    if (_siteViewport3D.CameraAngle > 3)
                    {

                        double adjFactor = 0;
                        // The drop is about one angle for widths between 130 and 175 (times 1.1)
                        // or over 180 with height under 170; other models drop 5, including widths
                        // from 175 to 180.
                        if (mWidth > 130 && mWidth < 175) adjFactor = _siteViewport3D.CameraAngle * 1.1;
                        else if (mWidth > 180 && mHeight < 170) adjFactor = _siteViewport3D.CameraAngle * 1.0;
                        else adjFactor = 5;
                        double extraCorrection = 0;
                        double delAR0 = Math.Round(windowAspectRatioH2P - displayAspectRatio, 4);
                        // For models taller than 150, a window wider than the display lowers the
                        // target further: a difference of 0.0222 gives about -7.4, and one between
                        // 0.06 and 0.29 gives 90 times it. A difference of exactly 0.06 gets no
                        // correction.
                        if (windowAspectRatioH2P > displayAspectRatio && mHeight > 150)
                        {
                            if (delAR0 > 0 && delAR0 < .06)
                            {
                                extraCorrection = (delAR0 * 332) * -1;
                            }
                            else if (delAR0 > .06 && delAR0 < .29)
                            {
                                extraCorrection = -1 * (delAR0 * 90);
                            }
                        }
                        else if (windowAspectRatioH2P < displayAspectRatio && mHeight > 150)
                        {
                            // A window narrower than the display gives a negative difference:
                            // below -0.5 it is scaled by 90, otherwise by 200, so -0.3 gives -60
                            // and -0.6 gives -54.
                            double delAR3 = Math.Round(windowAspectRatioH2P - displayAspectRatio, 4);
                            if (delAR3 < -.5)
                                extraCorrection = (delAR3 * 90);
                            else extraCorrection = (delAR3 * 200);
                        }
                        // Both terms push the target down, because the factor is subtracted and
                        // the correction is zero or negative.
                        focalPointAdj = new Point3D(midX, midY - adjFactor + extraCorrection, midZ);
                    }
                }
                _siteViewport3D.Target = focalPointAdj;


            }
            _siteViewport3D.CameraDistance = CalcCameraDistance(VPWidth, VPHeight, mWidth, mLength, mHeight);


            if (SitePlanViewport3D.CameraType == ViewInformation.CameraEnum.Orthographic)
            {
                if (rightOffset != 0)
                {
                    _siteViewport3D.CameraWidth = rightOffset;
                }
                else
                {
                    // The orthographic view width is half the camera distance plus 200, or plus
                    // 100 when the model's largest dimension is under 100, with a further 100
                    // added above 1000. For example, a distance of 1800 gives 1100 and then 1200,
                    // and a distance of 1600 for a model 80 across gives 900.
                    Rect3D r = _siteViewport3D.ExtentsModels;
                    double mw = Math.Round(r.SizeX, 0);
                    double ml = Math.Round(r.SizeZ, 0);
                    double mh = Math.Round(r.SizeY, 0);
                    double maxDimension = mw;
                    if (ml > maxDimension)
                        maxDimension = ml;
                    if (mh > maxDimension)
                        maxDimension = mh;
                    double addafter = 200;
                    if (maxDimension < 100)
                        addafter = 100;
                    _siteViewport3D.CameraWidth = Math.Round(_siteViewport3D.CameraDistance / 2 + addafter, 0);
                    if (_siteViewport3D.CameraWidth > 1000)
                    {
                        _siteViewport3D.CameraWidth = _siteViewport3D.CameraWidth + 100;
                    }
                }
            }

            _siteViewport3D.DeleteTempLines();
        }

        #endregion
    }
}
