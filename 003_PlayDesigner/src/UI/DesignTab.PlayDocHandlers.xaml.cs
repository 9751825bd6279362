/*
 * Event handlers for the design tab's toolbar, library, AI and color-override controls. Most
 * handlers flip a flag on design.playDoc.ScenePlan or the designer, keep the matching toggle
 * button in step, then call SaveUndoState, UpdatePanel or a redraw so the view and undo history
 * follow the change. The AI handlers create contentDesigner from the FADE connection settings when
 * needed and either queue work on the thread pool or await Task.Run, marshalling drawing back to
 * the UI thread. The library tree handlers use _startPoint, like the grid drag handlers, to decide
 * when a press becomes a drag.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PlayDesigner.MathHelp;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;
using Ionic.Zip;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HelixToolkit.Wpf;
using PlayDesigner.TextProcessor;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        private void Btn_Show2D3D(object sender, RoutedEventArgs e)
        {
            // The switch matches the button's Content against the two literal captions; Content of
            // any other value or type does nothing.
            var btn = sender as Button;
            var btnContent = btn.Content;

            switch (btnContent)
            {
                case "2D Mode":

                    // Entering 2D swaps the mode buttons, shows the 2D panel and paper space,
                    // hides the 3D viewport and the 3D-only buttons, and records an undo state.
                    btn2DMode.Visibility = Visibility.Collapsed;
                    btn3DMode.Visibility = Visibility.Visible;

                    // Show different control panel
                    ControlPanel2D.Visibility = Visibility.Visible;
                    ControlPanel3D.Visibility = Visibility.Collapsed;

                    // Show different 2D/3D
                    PaperSpace.Visibility = Visibility.Visible;
                    viewport3DHostingGrid.Visibility = Visibility.Collapsed;

                    btnToggleOpacity.Visibility = Visibility.Hidden;
                    btnZoomExtents3D.Visibility = Visibility.Hidden;
                    btnViewManager.Visibility = Visibility.Hidden;

                    StatusGrid.Visibility = Visibility.Visible;
                    SaveUndoState();

                    // When the designer is not in 3D, the lighting, camera and redraw steps below
                    // are skipped.
                    if (!design.Designer3D.is3D)
                    {
                        break;
                    }

                    // Any exception from SetLightingValues falls back to the user control's
                    // SetLightValues, so the switch continues.
                    try
                    {
                        SetLightingValues();
                    }
                    catch (Exception)
                    {
                        PlayDesignerUserControl.control.SetLightValues();
                    }

                    SetCameraValues();
                    SetViewportValues();
                    // The designer's current rotation angle is stored in tabCameraAngle after the
                    // camera and viewport values are applied, and then the cursor and the design
                    // are redrawn.
                    tabCameraAngle = design.GetRotationAngle();
                    RedrawCursor();
                    design.Redraw();

                    break;
                case "3D Mode":

                    // Entering 3D mirrors the 2D case: the 3D panel and viewport are shown, focus
                    // moves to the designer, and the opacity, 3D zoom and view manager buttons
                    // appear.
                    btn2DMode.Visibility = Visibility.Visible;
                    btn3DMode.Visibility = Visibility.Collapsed;

                    // Show different control panel
                    ControlPanel2D.Visibility = Visibility.Collapsed;
                    ControlPanel3D.Visibility = Visibility.Visible;

                    // Show different 2D/3D
                    PaperSpace.Visibility = Visibility.Collapsed;
                    viewport3DHostingGrid.Visibility = Visibility.Visible;
                    design.Focus();

                    btnToggleOpacity.Visibility = Visibility.Visible;
                    btnZoomExtents3D.Visibility = Visibility.Visible;
                    btnViewManager.Visibility = Visibility.Visible;

                    StatusGrid.Visibility = Visibility.Visible;
                    SaveUndoState();

                    try
                    {
                        // A single default view is created only when no camera views are saved
                        // yet, so earlier saved views are kept when 3D mode is entered again.
                        if (design.currentSaveableUser.cams == null || !design.currentSaveableUser.cams.Any())
                        {
                            design.currentSaveableUser.cams = new List<Designer.Camera>();
                            // The default view has a fixed position, target and angles, with the
                            // positive Y axis as its up direction.
                            design.currentSaveableUser.cams.Add(new Designer.Camera
                            {
                                ViewMode = Designer.Camera.ViewEnum._viewDefault,
                                Position = new System.Windows.Media.Media3D.Point3D(125, 14, 120),
                                CameraTarget = new System.Windows.Media.Media3D.Point3D(0, -25, 0),
                                UpDirection = new System.Windows.Media.Media3D.Vector3D(0, 1, 0),
                                RotationAngle = 20,
                                CameraAngle = 100
                            });
                        }
                    }
                    catch (Exception) { }

                    // Any failure while preparing the camera list is ignored, and the camera
                    // values are applied regardless; unlike the 2D case, no full design redraw
                    // follows.
                    SetCameraValues();
                    SetViewportValues();
                    tabCameraAngle = design.GetRotationAngle();
                    RedrawCursor();

                    break;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void BtnLayerManager_Click(object sender, RoutedEventArgs e)
        {
            LayerManagerMethod();
        }

        private void BtnLayerFilter_Checked(object sender, RoutedEventArgs e)
        {
            ToggleLayerFilters(this.btnLayerFilter.IsChecked);
        }

        public void ToggleLibraryBtn_Click(object sender, RoutedEventArgs e)
        {
            // The library is shown when the components grid is not visible and hidden otherwise.
            ShowLibrary(ComponentsGrid.Visibility != Visibility.Visible);
        }

        private void SelectionBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowSelectedProperties(!ShowProperties);
        }

        private void Btn_AddUnderlay_Click(object sender, RoutedEventArgs e)
        {
            AddUnderlayMethod();
        }

        private void Btn_RemoveUnderlay_Click(object sender, RoutedEventArgs e)
        {
            RemoveUnderlaayMethod();
        }

        private void BtnPanUnderlayRight_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveUnderlayMethod(MoveUnderlayDirectionEnum._right);
        }

        private void BtnPanUnderlayDown_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveUnderlayMethod(MoveUnderlayDirectionEnum._down);
        }

        private void BtnPanUnderlayUp_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveUnderlayMethod(MoveUnderlayDirectionEnum._up);
        }

        private void BtnPanUnderlayLeft_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveUnderlayMethod(MoveUnderlayDirectionEnum._left);
        }

        private void DisplayBOM_Click(object sender, RoutedEventArgs e)
        {
            GetBOMMethod();
        }

        private void Btn_ZoomExtents_Click(object sender, RoutedEventArgs e)
        {
            // The view guide is filled with the model's overall X and Z extents and handed to
            // ZoomExtents.
            Designer.ViewManager.ViewGuide vg = new();
            vg._overallx = design.Designer3D.ModelX();
            vg._overallz = design.Designer3D.ModelZ();
            design.ZoomExtents(vg);
        }

        private void ZoomToExtents3D_Click(object sender, RoutedEventArgs e)
        {
            design.ResetCamera3D();
        }

        private void DirectionalLightMoveBtn_Click(object sender, RoutedEventArgs e)
        {
            Btn_DirectionalLightMethod(UIHelper.GetRepeatButtonContent(sender));
        }

        public void Rotate_Camera_Left_Click(object sender, RoutedEventArgs e)
        {
            // Left and right pass the same 1.36 step to RotateCamera3D with opposite signs.
            RotateCamera3D(1.36);
        }

        public void Rotate_Camera_Right_Click(object sender, RoutedEventArgs e)
        {
            RotateCamera3D(-1.36);
        }

        private void MoveIncrement_Click(object sender, RoutedEventArgs e)
        {
            MoveIncrementMethod();
        }

        private void Btn_CameraUpClick(object sender, RoutedEventArgs e)
        {
            Btn_Camera3DUp();
        }

        private void Btn_CameraDownClick(object sender, RoutedEventArgs e)
        {
            Btn_Camera3DDown();
        }

        private void BtnModifyCompHeight_Click(object sender, RoutedEventArgs e)
        {
            Btn_ModifyCompHeight();
        }

        private void BtnRaiseComponent_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveComponentMethod(MoveCompDirectionEnum._down);
        }

        private void BtnLowerComponent_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveComponentMethod(MoveCompDirectionEnum._up);
        }

        private void BtnRotationDegrees_Click(object sender, RoutedEventArgs e)
        {
            // The text is trimmed and parsed with the current culture; text that is not a number
            // does nothing.
            double parsedDeg;
            var degreeString = RotationDegrees.Text.Trim();
            var isValidDouble = double.TryParse(degreeString, out parsedDeg);

            if (isValidDouble)
            {
                var compRotate = parsedDeg;

                // While left Control is held the angle is negated and the button caption becomes
                // Real CCW at width 36; otherwise it reads CCW at width 28. Example: 45 with
                // Control held calls RotateComponentCounterClock(-45).
                if (ctrl_down == 0)
                {
                    this.btnRotateComponentDegrees.Width = 28;
                    this.btnRotateComponentDegrees.Content = "CCW";
                }
                else
                {
                    this.btnRotateComponentDegrees.Width = 36;
                    this.btnRotateComponentDegrees.Content = "Real CCW";
                    compRotate = compRotate * -1;
                }

                RotateComponentCounterClock(compRotate);
            }
        }

        private void BtnRotateCompLeft_Click(object sender, RoutedEventArgs e)
        {
            // Same Control rule as the degree box, with a fixed 90 degrees: counter-clockwise 90
            // normally, and -90 while Control is held.
            if (ctrl_down == 0)
            {
                this.btnRotateComponentDegrees.Width = 28;
                this.btnRotateComponentDegrees.Content = "CCW";
                RotateComponentCounterClock(90);
            }
            else
            {
                this.btnRotateComponentDegrees.Width = 36;
                this.btnRotateComponentDegrees.Content = "Real CCW";
                RotateComponentCounterClock(-90);
            }
        }

        private void BtnRotateCompRight_Click(object sender, RoutedEventArgs e)
        {
            // The clockwise button follows the same rule, calling RotateComponentClock with 90 or
            // -90.
            if (ctrl_down == 0)
            {
                this.btnRotateComponentDegrees.Width = 28;
                this.btnRotateComponentDegrees.Content = "CCW";
                RotateComponentClock(90);
            }
            else
            {
                this.btnRotateComponentDegrees.Width = 36;
                this.btnRotateComponentDegrees.Content = "Real CCW";
                RotateComponentClock(-90);
            }
        }

        private void BtnDeleteComponent_Click(object sender, RoutedEventArgs e)
        {
            Btn_DeleteComponentMethod();
        }

        private void BtnCutPosts_Click(object sender, RoutedEventArgs e)
        {
            Btn_CutPosts();
        }

        private void BtnModifyPostSize_Click(object sender, RoutedEventArgs e)
        {
            Btn_ModifyPostSize();
        }

        private void BtnIncreasePostSize_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveCollarMethod(MoveCollarDirectionEnum._up);
        }

        private void BtnDecreasePostSize_Click(object sender, RoutedEventArgs e)
        {
            Btn_MoveCollarMethod(MoveCollarDirectionEnum._down);
        }

        private void BtnUseZone_Click(object sender, RoutedEventArgs e)
        {
            UpdateGuidesControls();
        }

        private void BtnShowGuides_Click(object sender, RoutedEventArgs e)
        {
            // AddGuides receives the negated nullable IsChecked: true becomes false, false becomes
            // true and null stays null.
            design.AddGuides(!this.btnShowGuides.IsChecked);
            design.Redraw();
        }

        private void BtnShowCompositeZone_Click(object sender, RoutedEventArgs e)
        {
            ShowCompositeZone(btnShowCompositeZone.IsChecked);
        }

        private void BtnToggleHeight_Click(object sender, RoutedEventArgs e)
        {
            // Both directions reset WarningResultData and verticalWarning to 0, so each toggle
            // starts the warning count fresh, and the toggle button is set to the new state.
            if (!design.playDoc.ScenePlan.HeightRestriction)
            {
                design.playDoc.ScenePlan.HeightRestriction = true;
                design.playDoc.ScenePlan.WarningResultData = 0;
                design.verticalWarning = 0;

                btnToggleHeight.IsChecked = true;
            }
            else
            {
                design.playDoc.ScenePlan.HeightRestriction = false;
                design.playDoc.ScenePlan.WarningResultData = 0;
                design.verticalWarning = 0;

                btnToggleHeight.IsChecked = false;
            }

            // The error message line is shown only while the height restriction is on. Its text is
            // cleared in both cases before the undo state is saved and the panel refreshed.
            statusErrorMessages.Visibility =
                design.playDoc.ScenePlan.HeightRestriction ? Visibility.Visible : Visibility.Hidden;
            StatusErrorMessages.Text = string.Empty;

            SaveUndoState();
            UpdatePanel();
        }

        private void BtnShowAccess_Click(object sender, RoutedEventArgs e)
        {
            // Turning access criteria on runs the access rules at once; turning them off runs
            // nothing but also clears SpinDeckTurn.
            if (!design.playDoc.ScenePlan.AccessCriteria)
            {
                design.playDoc.ScenePlan.AccessCriteria = true;
                RunAccessRules();
            }
            else
            {
                design.playDoc.ScenePlan.AccessCriteria = false;
                design.playDoc.ScenePlan.SpinDeckTurn = false;
            }
        }

        private void BtnShowFillers_Click(object sender, RoutedEventArgs e)
        {
            // Fillers can only be toggled while access criteria are on; otherwise the click leaves
            // the plan's Fillers flag unchanged.
            if (!design.playDoc.ScenePlan.AccessCriteria)
            {
                return;
            }

            if (!design.playDoc.ScenePlan.Fillers)
            {
                design.playDoc.ScenePlan.Fillers = true;
                btnShowFillers.IsChecked = true;
            }
            else
            {
                design.playDoc.ScenePlan.Fillers = false;
                btnShowFillers.IsChecked = false;
            }
        }

        private void BtnRebuildPosts_Click(object sender, RoutedEventArgs e)
        {
            // The button's checked state is rewritten from the flag, so it matches the plan rather
            // than the toggle's own click state.
            design.playDoc.ScenePlan.remakePosts = !design.playDoc.ScenePlan.remakePosts;
            this.btnRebuildPosts.IsChecked = design.playDoc.ScenePlan.remakePosts;
        }

        private void CleanupBtn_Click(object sender, RoutedEventArgs e)
        {
            // CompactSceneOne runs only when cleanup is being switched on; switching off just
            // clears the flag. Either way the parts are redrawn, an undo state is saved and Graph
            // is called.
            bool shouldCleanup = !design.playDoc.ScenePlan.RemoveUnusedComponents;
            design.playDoc.ScenePlan.RemoveUnusedComponents = shouldCleanup;

            if (shouldCleanup)
            {
                int result = design.playDoc.ScenePlan.CompactSceneOne();
            }

            PlayDesignerUserControl.control.RedrawParts();
            this.btnCleanup.IsChecked = design.playDoc.ScenePlan.RemoveUnusedComponents;

            SaveUndoState();
            Graph();
        }

        private void BtnShowPricing_Click(object sender, RoutedEventArgs e)
        {
            // Pricing visibility follows the flag, and Collapsed removes the pricing stack from
            // layout when the flag is off.
            design.playDoc.ScenePlan.ShowPricing = !design.playDoc.ScenePlan.ShowPricing;
            btnShowPricing.IsChecked = design.playDoc.ScenePlan.ShowPricing;
            PDPricingHStack.Visibility = design.playDoc.ScenePlan.ShowPricing ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnShowErrors_Click(object sender, RoutedEventArgs e)
        {
            // Flipping ShowErrors and then calling UpdateStatus refreshes the status bar with the
            // new setting.
            design.playDoc.ScenePlan.ShowErrors = !design.playDoc.ScenePlan.ShowErrors;
            btnShowErrors.IsChecked = design.playDoc.ScenePlan.ShowErrors;

            UpdateStatus();
        }

        private void BtnTopViewSite_Click(object sender, RoutedEventArgs e)
        {
            Zoom2DToFit();
        }

        private void btnCameraMode_Click(object sender, RoutedEventArgs e)
        {
            this.btnDeleteComponent.IsEnabled = false;
            design.Designer3D.Token.Mode = Designer.PlaygroundTokens.SelectionMode.Object;
        }

        private void BtnViewManager(object sender, RoutedEventArgs e)
        {
            // The camera list is created empty when missing, so the view manager form never finds
            // it null; the form is modeless, and the tab stays usable while it is open.
            if (design.currentSaveableUser.cams == null)
            {
                design.currentSaveableUser.cams = new();
            }

            var vm = new Designer.ViewManager.ViewManagerForm(design, this);
            vm.Show();
        }

        private void Btn_SaveCurrentViewClick(object sender, RoutedEventArgs e)
        {
            SaveCurrentCameraPosition();
        }

        private void Combobox_SelectedViewChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as cast yields null when nothing is selected or the item is not a Camera, and
            // that null is passed on.
            ApplyCameraPosition(this.cmbViews.SelectedItem as Designer.Camera);
        }

        private void BtnToggleOpacity_Click(object sender, RoutedEventArgs e)
        {
            // The exact comparison holds because this handler stores only the literals 0.1 and
            // 0.6, and any other starting value counts as not 0.1. Example: 0.6 becomes 0.1 with
            // TransparentHeavy and the caption View Transparent, and a second click goes back to
            // 0.6 with View Solid.
            if (design.design._compositeOpacity == 0.1)
            {
                design.design._compositeOpacity = 0.6;
                design.currentSaveableUser.OpacityLevel = "TransparentLight";
                btnToggleOpacity.Content = "View Solid";
            }
            else
            {
                design.design._compositeOpacity = 0.1;
                design.currentSaveableUser.OpacityLevel = "TransparentHeavy";
                btnToggleOpacity.Content = "View Transparent";
            }

            design.RedrawAllParts3D();
        }

        private void ExportOBJBtn_Click(object sender, RoutedEventArgs e)
        {
            ExportModel.ExportToOBJ(design);
        }

        private void ExportToRayTracerBtn_Click(object sender, RoutedEventArgs e)
        {
            // export to ray tracer
            if (design == null || design.playDoc == null || design.playDoc.ScenePlan == null)
            {
                // Without a designer, document or scene plan there is nothing to export, and the
                // click does nothing.
                return;
            }

            TimeSpan timeSpan = new TimeSpan();
            // The model is written as model.obj directly inside PlayStatics.playPath.
            string saveDir = PlayStatics.playPath + "\\";
            int serverReturn;

            try
            {
                // The timer starts before the scene is rediscovered and redrawn, so the export
                // works on the current view; the finally block stops the timer on success, on
                // failure and on the return inside catch.
                PlayDesignerUserControl.control.TimerStart();

                // Make sure main view is up to date
                RediscoverScene();
                RedrawAll();
                design.Redraw();
                
                serverReturn = RayTracing.ExportModelOnlyNew(design, saveDir + "model.obj", ref timeSpan);
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the user sees no message.
                PlaygroundHelpers.LogGeneralMessage("ExportToRayTracerBtn_Click: Error:", ex.ToString());
                return;
            }
            finally
            {
                PlayDesignerUserControl.control.TimerStop();
            }
        }

        private void RenderToRayTracerBtn_Click(object sender, RoutedEventArgs e)
        {
            if (design == null || design.playDoc == null || design.playDoc.ScenePlan == null)
            {
                return;
            }

            // Render options are read from the document under the keys CORES, HEIGHT and WIDTH,
            // which the increase and decrease handlers below adjust.
            var options = new Dictionary<string, object>
            {
                { "CORES", design.playDoc.Cores },
                { "HEIGHT", design.playDoc.ResHeight },
                { "WIDTH", design.playDoc.ResWidth }
            };

            var timeSpan = new TimeSpan();

            try
            {
                PlayDesignerUserControl.control.TimerStart();

                // Make sure main view is up to date
                RediscoverScene();
                RedrawAll();
                design.Redraw();
                
                // Save and upload 
                var serverReturn = RayTracing.RenderToRayTracer(design, options, ref timeSpan);

                // RenderToRayTracer fills timeSpan through ref, and the elapsed time is logged
                // after it returns.
                PlaygroundHelpers.LogGeneralMessage("Render To Ray Tracer", "Time to render: " + timeSpan);
            }
            catch (Exception ex)
            {
                // Render failures are only logged, and the finally block still stops the timer.
                PlaygroundHelpers.LogGeneralMessage("RenderToRayTracerBtn_Click", "Error: " + ex.ToString());
            }
            finally
            {
                PlayDesignerUserControl.control.TimerStop();
            }
        }

        private void RenderSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsVisible is also false when an ancestor is hidden, so in that case a click sets
            // Visibility to Visible rather than collapsing the buttons.
            this.RayTraceButtons.Visibility = this.RayTraceButtons.IsVisible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ToggleSpecularBtn_Click(object sender, RoutedEventArgs e)
        {
            // The new specular state is logged as True or False.
            design.Designer3D.ShowSpecular = !design.Designer3D.ShowSpecular;
            PlaygroundHelpers.LogGeneralMessage("Toggling Specular", design.Designer3D.ShowSpecular.ToString());
        }

        private void BtnIncreaseCore_Click(object sender, RoutedEventArgs e)
        {
            int coreResult = 0;
            // The text box is parsed only as a guard: when it is not an integer nothing changes.
            // The increment is applied to playDoc.Cores, and the box is rewritten from that value
            // afterwards, so typed text that differs is replaced. Example: box 4 and Cores 4 give
            // 5.
            var coreValid = int.TryParse(CoresTb.Text, out coreResult);
            if (!coreValid)
            {
                return;
            }

            if (coreResult >= 1)
            {
                design.playDoc.Cores++;
            }

            CoresTb.Text = design.playDoc.Cores.ToString();
            // TraceOverride is cleared after every click whose box holds an integer.
            RayTracing.TraceOverride = false;
        }

        private void BtnDecreaseCore_Click(object sender, RoutedEventArgs e)
        {
            int coreResult = 0;
            var coreValid = int.TryParse(CoresTb.Text, out coreResult);
            if (!coreValid)
            {
                return;
            }

            // Cores drop only while the box shows more than 2. Example: 3 goes to 2, and a further
            // click at 2 leaves it unchanged.
            if (coreResult > 2)
            {
                design.playDoc.Cores--;
            }

            CoresTb.Text = design.playDoc.Cores.ToString();
            RayTracing.TraceOverride = false;
        }

        private void BtnIncreaseRes_Click(object sender, RoutedEventArgs e)
        {
            int heightResult = 0;
            int widthResult = 0;
            var heightValid = int.TryParse(HeightResTb.Text, out heightResult);
            var widthValid = int.TryParse(WidthResTb.Text, out widthResult);

            if (!heightValid || !widthValid)
            {
                return;
            }

            // Height and width rise together, and only when both boxes hold integers of at least
            // 1; one bad box blocks both.
            if (heightResult >= 1 && widthResult >= 1)
            {
                design.playDoc.ResHeight++;
                design.playDoc.ResWidth++;
            }

            HeightResTb.Text = design.playDoc.ResHeight.ToString();
            WidthResTb.Text = design.playDoc.ResWidth.ToString();
            RayTracing.TraceOverride = false;
        }

        private void BtnDecreaseRes_Click(object sender, RoutedEventArgs e)
        {
            int heightResult = 0;
            int widthResult = 0;
            var heightValid = int.TryParse(HeightResTb.Text, out heightResult);
            var widthValid = int.TryParse(WidthResTb.Text, out widthResult);

            if (!heightValid || !widthValid)
            {
                return;
            }

            // Both shrink together only when both boxes exceed 1. Example: height 1 and width 5
            // stay 1 by 5, because the height fails the test.
            if (heightResult > 1 && widthResult > 1)
            {
                design.playDoc.ResHeight--;
                design.playDoc.ResWidth--;
            }

            HeightResTb.Text = design.playDoc.ResHeight.ToString();
            WidthResTb.Text = design.playDoc.ResWidth.ToString();
            RayTracing.TraceOverride = false;
        }

        private void SM_or_IG_Btn_Click(object sender, RoutedEventArgs e)
        {
            // A click while the category box is enabled loads the standard deck library and
            // disables both category boxes; a click while it is disabled loads the imagineering
            // library and enables them.
            if (cbLibraryCategory.IsEnabled)
            {
                UpdateStandardDeckLibrary();
                cbLibraryCategory.IsEnabled = false;
                cbLibraryThemeCategory.IsEnabled = false;
            }
            else
            {
                UpdateImagineeringLibrary();
                cbLibraryCategory.IsEnabled = true;
                cbLibraryThemeCategory.IsEnabled = true;
            }

            UpdateLibraryHeader();
        }

        private void BtnApplyLibraryFilter_Click(object sender, RoutedEventArgs e)
        {
            // Applying filters rebuilds only the library stage of the trees.
            UpdateTreeViews(UpdateStageEnum._library);
        }

        private void BtnRemoveLibraryFilter_Click(object sender, RoutedEventArgs e)
        {
            SystemTypeTb.Text = string.Empty;

            // The category box is reset only while it is enabled, so its selection is kept in
            // standard deck mode; every other filter goes to its first entry or to empty text, and
            // the price filter goes to roundingZero.
            if (cbLibraryCategory.IsEnabled)
            {
                cbLibraryCategory.SelectedIndex = 0;
            }

            cbLibraryFrameColor.SelectedIndex = 0;
            cbLibraryDeckColor.SelectedIndex = 0;
            cbLibraryLowerColor.SelectedIndex = 0;
            PriceFilterTb.Text = this.roundingZero;
            // The apply button's color is updated after the price text is reset and before the
            // tree is rebuilt with no filters.
            UpdateApplyFilterButtonColor();
            tbLibraryFilterText.Text = string.Empty;
            UpdateLibraryHeader();

            UpdateTreeViews(UpdateStageEnum._library);
        }

        /// <summary>
        /// When the mouse is moved after left-down over a TreeView item.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void TrvLibraryParts_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dragStart = new Point(0, 0);

                // Only trvLibraryParts uses the recorded _startPoint; for any other sender the
                // reference stays at (0,0), the window origin, and the distance is measured from
                // there.
                if (sender.Equals(trvLibraryParts)) dragStart = _startPoint;

                Vector diff = dragStart - e.GetPosition(null);

                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The drag starts only for a TreeView sender. The payload is a copy of the
                    // library's current part, and the drag source is always trvLibraryParts.
                    var stkPnl = sender as TreeView;

                    if (stkPnl != null)
                    {
                        var sourceList = GetTreeViewSource(ref stkPnl);

                        var dragData = new DataObject();

                        var comp = defaultLibrary.thisPart.Copy();
                        // pdname is assigned from the source after Copy, so the dragged part
                        // carries the source's name whatever Copy does with it.
                        comp.pdname = defaultLibrary.thisPart.pdname;

                        float deg = comp.rotAngle;

                        dragData.SetData(PlaygroundHelpers.DESIGN_TREE_DRAG_FORMAT, comp);

                        DragDrop.DoDragDrop(trvLibraryParts, dragData, DragDropEffects.Move);
                    }
                }
            }
        }

        private void TrvLibraryParts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recording the press point first lets the move handler measure the drag distance; the
            // library then updates its selection for the category shown, and focus returns to the
            // tab.
            _startPoint = e.GetPosition(null);

            defaultLibrary.TreeViewPreviewMouseLeftButtonDown(sender, e, cbLibraryCategory, design);

            this.Focus();
        }

        private void TrvLibraryThemeParts_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The theme tree follows the same steps with the standard deck library and the theme
            // category box.
            _startPoint = e.GetPosition(null);

            standardDeckLibrary.TreeViewPreviewMouseLeftButtonDown(sender, e, cbLibraryThemeCategory, design);

            this.Focus();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void ImgLibraryPart_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            try
            {
                // When the part image fails to load, a substitute is built: a bitmap of the
                // image's size, drawn from the first sub-part's model in 2D, or the model shown in
                // the 3D preview viewport.
                var bitmap = new DrawingPicture(imgLibraryPart.Width, imgLibraryPart.Height);

                if (defaultLibrary.thisPart.subParts != null)
                {
                    Designer.PlayDesigner mod = defaultLibrary.thisPart.subParts[0].singleComponentModel;

                    if (!mod.is3D) // 2D
                    {
                        // The part is drawn centred at 75% of the image size with rotation 0, and
                        // the scale is set so the model's overall X extent spans the image width
                        // less one pixel. Example: width 121 and overall max X 4 give 30 pixels
                        // per square meter.
                        AddCompToDisplayCenter(defaultLibrary.thisPart, template, mod, imgLibraryPart.Width * 0.75, imgLibraryPart.Height * 0.75, 0, ref bitmap);
                        bitmap.SetPixelsPerSquareMeter((imgLibraryPart.Width - 1) / mod.GetOverallMaxX());
                    }
                    else // 3D
                    {
                        // The preview viewport is rebuilt only when it does not already hold this
                        // model's visuals, so repeated failures for the same part keep the current
                        // camera.
                        if (!this.ImgLibraryPart3D.Viewport.Children.Contains(mod.visuals))
                        {
                            this.ImgLibraryPart3D.Viewport.Children.Clear();
                            this.ImgLibraryPart3D.Viewport.Children.Add(mod.visuals);
                            this.ImgLibraryPart3D.Viewport.Children.Add(new SunLight());
                            this.ImgLibraryPart3D.Viewport.Children.Add(new DefaultLights());

                            // A separate model group holding the visuals' models and an ambient
                            // light is built only to measure the bounding box and its centre.
                            System.Windows.Media.Media3D.Model3DGroup modelGroup = new System.Windows.Media.Media3D.Model3DGroup();
                            modelGroup.Children.Add(GetModel3DGroup(mod.visuals));
                            modelGroup.Children.Add(new System.Windows.Media.Media3D.AmbientLight(System.Windows.Media.Color.FromRgb(225, 225, 225)));

                            var geometry = modelGroup.GetDefaultBoundGeometry();
                            var bound = System.Windows.Media.Media3D.Rect3D.Empty;
                            geometry.Geometry.Bounds.Split(out bound, out System.Windows.Media.Media3D.Point3D center);

                            // set camera position to encompass the composite along various edges
                            var max = System.Math.Max(System.Math.Max(bound.SizeX, bound.SizeY), bound.SizeZ);
                            // The camera sits at the centre plus the largest extent on each axis.
                            // Example: bounds of 2 by 1 by 3 centred at the origin put it at (3,
                            // 3, 3). It looks along negative Z with Y up and a 45-degree field of
                            // view.
                            this.ImgLibraryPart3D.camera.FieldOfView = 45; this.ImgLibraryPart3D.camera.NearPlaneDistance = 0;
                            this.ImgLibraryPart3D.camera.LookDirection = new System.Windows.Media.Media3D.Vector3D(0, 0, -1).Normalized();
                            this.ImgLibraryPart3D.camera.Position = new System.Windows.Media.Media3D.Point3D(center.X + max, center.Y + max, center.Z + max);
                            this.ImgLibraryPart3D.camera.UpDirection = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
                        }
                    }
                }

                // The image is held at least 120 by 120 and given the bitmap with a soft drop
                // shadow below, and then the part hierarchy trees and the border text are updated.
                imgLibraryPart.MinHeight = 120;
                imgLibraryPart.MinWidth = 120;
                imgLibraryPart.Source = bitmap.ConvertToImageSource();
                imgLibraryPart.Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = System.Windows.Media.Colors.Black,
                    Direction = 270,
                    ShadowDepth = 7,
                    Opacity = 0.2
                };
                UpdateHierarchy8_9_2023(defaultLibrary.thisPart, treeLibrary1, treeLibrary2);
                UpdateBorderText();
            }
            catch (Exception ex)
            {
                // Any failure while building the substitute is shown in a message box with the
                // full exception text instead of propagating.
                MessageBox.Show("Error while updating component image: \n\n " + ex.ToString(), "Error");
            }
        }

        private void LayerManagerMethod()
        {
            // Each call builds a new remote service from the configured API address, plus fresh
            // idle and worker layers, for a new modeless layer manager form.
            var _jsonRemoteService = new Designer.RemoteService(PlayDesigner.MainWindow.ApplicationSettings.RemoteServiceAPI);
            var idle = new Designer.LayerManagement.IdleLayer();
            var worker = new Designer.LayerManagement.WorkerLayer(_jsonRemoteService);
            var lm = new Designer.LayerManagement.LayerManagerForm(design, this, worker, idle);

            // Help is shown only when at least one part's mainName is exactly Underlay; Inspect is
            // always shown and Suggest Changes always hidden.
            var rectangles = design.design.GetParts().Where(p => p.mainName is "Underlay");
            bool hasRectangles = rectangles.Count() > 0;

            lm.btnHelp.Visibility = hasRectangles ? Visibility.Visible : Visibility.Collapsed;
            lm.btnInspect.Visibility = Visibility.Visible;
            lm.btnSuggestChanges.Visibility = Visibility.Collapsed;


            lm.Show();
        }

        private void BtnCollapseTreeview_Click(object sender, RoutedEventArgs e)
        {
            if (trvLibraryParts.Items != null)
            {
                // Every top-level item of both library trees is passed to TreeViewItemCollapseAll.
                foreach (ComponentLibraryItem cli in trvLibraryParts.Items)
                    PlaygroundHelpers.TreeViewItemCollapseAll(cli);
            }

            if (trvLibraryThemeParts.Items != null)
            {
                foreach (ComponentLibraryItem cli in trvLibraryThemeParts.Items)
                    PlaygroundHelpers.TreeViewItemCollapseAll(cli);
            }
        }

        private void BtnExpandExp_Click(object sender, RoutedEventArgs e)
        {
            ExpandingExpander.IsExpanded = true;
        }

        private void BtnCollapseExp_Click(object sender, RoutedEventArgs e)
        {
            ExpandingExpander.IsExpanded = false;
        }

        private void BtnRemoveFilterByComponent_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag string names the component whose color filter is removed from
            // ActiveColorsPanel.
            design.RemoveColorFilterByComponent((sender as Button).Tag.ToString(), ActiveColorsPanel);
        }

        private void BtnPopulateColorPanel_Click(object sender, RoutedEventArgs e)
        {
            // The expander is opened first, so the color panel is showing when PopulateColorPanel
            // adds entries.
            if (!ExpandingExpander.IsExpanded)
            {
                ExpandingExpander.IsExpanded = true;
            }

            PopulateColorPanel();
        }

        private void Btn_ClearSelected_Click(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot, so overrides can be removed from the live collection while
            // looping. Only overrides whose SelectOverride returns true are removed; then an undo
            // state is saved and the 3D parts are redrawn.
            foreach (Designer.CustomColor cc in design.playDoc.Plan.ColorOverrides.Data.ToList())
            {
                if (cc.SelectOverride())
                {
                    design.playDoc.Plan.ColorOverrides.Remove(cc);
                }
            }

            SaveUndoState();
            design.RedrawAllParts3D();
        }

        private void Btn_ClearDesignTab_Click(object sender, RoutedEventArgs e)
        {
            // Same snapshot loop with no test: every color override is removed.
            foreach (Designer.CustomColor cc in design.playDoc.Plan.ColorOverrides.Data.ToList())
            {
                design.playDoc.Plan.ColorOverrides.Remove(cc);
            }

            SaveUndoState();
            design.RedrawAllParts3D();
        }

        private void Btn_ClearAllOverrides_Click(object sender, RoutedEventArgs e)
        {
            foreach (Designer.CustomColor cc in design.playDoc.Plan.ColorOverrides.Data.ToList())
            {
                // Deck and deck option overrides, matched by their BOM type names, are kept; every
                // other override is removed.
                if (cc.AttachmentType == BOM.BOM_Line.BOM_Type_Names[BOM.BOM_Line.im_Deck] || cc.AttachmentType == BOM.BOM_Line.BOM_Type_Names[BOM.BOM_Line.im_DeckOption])
                { }
                else
                {
                    design.playDoc.Plan.ColorOverrides.Remove(cc);
                }
            }

            SaveUndoState();
            design.RedrawAllParts3D();
        }

        private void BtnCollapseOverrideExp_Click(object sender, RoutedEventArgs e)
        {
            design.design.collapseOverrideExpanders(this.OverridePanel);
        }

        private void CmbPostCaps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 applies large caps; any other index, including -1 for no selection, applies
            // small caps. The all-post-caps check box's value is passed on as the second argument.
            if (this.cmbPostCaps.SelectedIndex == 0)
            {
                ScenePlan.POST_CAPS pc = ScenePlan.POST_CAPS.Large;
                design.design.ApplyPostCaps(pc, (bool)this.chkAllPostCaps.IsChecked);
            }
            else
            {
                ScenePlan.POST_CAPS pc = ScenePlan.POST_CAPS.Small;
                design.design.ApplyPostCaps(pc, (bool)this.chkAllPostCaps.IsChecked);
            }

            SaveUndoState();
            design.RedrawAllParts3D();
            UpdateBOM_UI();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void CbSwitchFiller_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string value = UIHelper.GetComboBoxContent(sender);

            // The tests run in order on the combo text: any text containing 6 chooses six-inch
            // fillers before 12 is looked at, then Auto is checked, and anything else means no
            // fillers. Example: 12 gives Twelve. The null check on sender applies to the first
            // test only.
            if (value.Contains("6") && sender != null)
            {
                SwitchToFiller(ScenePlan.FILLERS.Six);
            }
            else if (value.Contains("12"))
            {
                SwitchToFiller(ScenePlan.FILLERS.Twelve);
            }
            else if (value.Contains("Auto"))
            {
                SwitchToFiller(ScenePlan.FILLERS.Auto);
            }
            else
            {
                SwitchToFiller(ScenePlan.FILLERS.None);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void CbUse6InchFillers_Checked(object sender, RoutedEventArgs e)
        {
            if (design != null && design.playDoc != null)
            {
                // Each check cycles the ramp edge None, Six, Twelve, None, keeping the toggle, the
                // combo index 0, 1 or 2, the caption and the filler display in step. Any other
                // value, such as Auto, leaves everything as is, though Update still runs.
                switch (design.playDoc.RampEdge)
                {
                    case (ScenePlan.FILLERS.None):
                        design.playDoc.RampEdge = ScenePlan.FILLERS.Six;
                        btnFillers.IsChecked = true;
                        this.cbSwitchFiller.SelectedIndex = 1;
                        this.btnFillers.Content = "Six";
                        SwitchFillers(true);
                        break;
                    case (ScenePlan.FILLERS.Six):
                        design.playDoc.RampEdge = ScenePlan.FILLERS.Twelve;
                        btnFillers.IsChecked = true;
                        this.cbSwitchFiller.SelectedIndex = 2;
                        this.btnFillers.Content = "Twelve";
                        SwitchFillers(true);
                        break;
                    case (ScenePlan.FILLERS.Twelve):
                        design.playDoc.RampEdge = ScenePlan.FILLERS.None;
                        btnFillers.IsChecked = false;
                        this.cbSwitchFiller.SelectedIndex = 0;
                        this.btnFillers.Content = "None";
                        SwitchFillers(false);
                        break;
                }

                design.playDoc.Update();
            }
        }

        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Resizing applies only while the expander is collapsed: the expander takes the
            // scroller border's height less 5.25, and the tab's height is stored in
            // _fadeSlideTabSize.
            if (ExpandingExpander.IsExpanded)
            {
                return;
            }
            this.ExpandingExpander.SetValue(HeightProperty, ScrollerBorder.ActualHeight - 5.25);
            _fadeSlideTabSize = this.ActualHeight;
        }

        // Should only double-click if user is collapsing the expander
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ExpandingExpander.IsExpanded)
            {
                return;
            }
            // Same sizing as after a drag, followed by moving focus to the design panel.
            this.ExpandingExpander.SetValue(HeightProperty, ScrollerBorder.ActualHeight - 5.25);
            
            _fadeSlideTabSize = this.ActualHeight;
            DesignPanel.Focus();
        }

        /// <summary>
        /// Determines whether to privately run the FADE dll or retrieve the execution from a remote server
        /// </summary>
        /// <param name="show">Determines whether to import the local FADE dll or make a remote api call</param>
        public System.Threading.Tasks.Task StartAIRequest(bool show)
        {
            // A call with one argument, such as StartAIRequest(true), binds to this overload
            // because C# prefers the candidate that needs no default arguments, so quickFADE is
            // always forwarded as false.
            return StartAIRequest(show, false); // Confirms non-quick FADE
        }

        /// <summary>
        /// Determines whether to privately run the FADE dll or retrieve the execution from a remote server
        /// </summary>
        /// <param name="show">Determines whether to import the local FADE dll or make a remote api call</param>
        /// <param name="quickFADE">whether or not to quick FADE and continue to place components on the user's current plane</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Tech Debt")]
        public async System.Threading.Tasks.Task StartAIRequest(bool show = false, bool quickFADE = false)
        {
            // The indicator spins from here until the end of the method, which in the show branch
            // comes right after the work is queued.
            LoadingIndicator.IsIndeterminate = true;
            LoadingIndicator.Visibility = Visibility.Visible;

            // With show set, the AI runs in the background through StartAI; otherwise it runs
            // through contentDesigner.InvokePlayAI and is awaited.
            if (show)
            {
                // An empty or hidden budget means a budget of 0; text that is not a number stops
                // the request with a message.
                try
                {
                    design.playDoc.TotalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;
                }
                catch (FormatException)
                {
                    LoadingIndicator.Visibility = Visibility.Hidden;
                    LoadingIndicator.IsIndeterminate = false;
                    MessageBox.Show("The budget must be a number.", "Error");
                    return;
                }
                // All 3D components are removed before the AI starts.
                design.design.RemoveAllComponents3D();

                List<ContentDesignerWorker.Source> sources = new();

                // StartAI runs on a thread pool thread; the timer start and the follow-up error
                // check, redraw and panel update are marshalled to the UI thread with
                // Dispatcher.Invoke. The method does not wait for this work, so the indicator
                // below is hidden while StartAI may still be running.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    // this requires access as the functions will not run on the UI thread
                    Dispatcher.Invoke((Action)(() => { PlayDesignerUserControl.control.TimerStart(); }));

                    string retString = "";
                    retString = StartAI();

                    // These need to await on UI thread
                    Dispatcher.Invoke((Action)(() => { ContentDesignerCheckErrors(); RedrawAll(); UpdatePanel(); PlayDesignerUserControl.control.TimerStop(); }));
                });
            }
            else
            {
                PlaygroundHelpers.LogGeneralMessage("ContentDesigner", "Starting AI on UI");
                var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                // This branch replaces contentDesigner with a new instance built from the FADE
                // connection settings on every call, then feeds it the library's part types.
                contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);

                this.contentDesigner.UpdateKnowledge(defaultLibrary.partTypeDict);
                design.design.RemoveAllComponents3D();
                // Unlike the show branch, budget text that is not a number is not caught here, and
                // the returned task faults.
                design.playDoc.TotalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;

                // When the document's AI engine is off, nothing is drawn and a log line records
                // it, but the error check, redraw and panel update still run.
                if (design.playDoc.AIEngine.EngineOn)
                {
                    var totalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && this.BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;

                    // InvokePlayAI runs on the thread pool, and the await resumes on the UI
                    // synchronization context, where DrawLine and the later refreshes run.
                    var lines = await Task.Run(() => contentDesigner.InvokePlayAI(totalBudget, quickFADE));

                    DrawLine(lines, quickFADE);
                }
                else
                {
                    PlaygroundHelpers.LogGeneralMessage("ContentDesigner", "Did not invoke due to the AI being off.");
                }

                this.ContentDesignerCheckErrors();
                this.RedrawAll();
                this.UpdatePanel();
            }

            LoadingIndicator.Visibility = Visibility.Hidden;
            LoadingIndicator.IsIndeterminate = false;

            this.RedrawCursor();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void StartAIBtn_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited, so the click handler returns at once and any
            // exception stays on the task.
            StartAIRequest(true);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Tech Debt")]
        private void AttachmentTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The AI request is started first and reads the budget box before this handler changes
            // it for index 2; with show set, its work is queued and the call returns quickly.
            StartAIRequest(true);

            if (this.AttachmentTypeCb.SelectedIndex == 0)
            {
                OpenRailingsOnly();
            }

            if (this.AttachmentTypeCb.SelectedIndex == 1)
            {
                // Attachment Only
            }

            if (this.AttachmentTypeCb.SelectedIndex == 2)
            {
                AIExpanderRow.Height = new GridLength(30, GridUnitType.Pixel);

                // Index 2 creates a contentDesigner with no FADE credentials, shows the budget
                // (blank unless above 0), and adds the response and knowledge tabs while the tab
                // count is below 3.
                this.contentDesigner = new ContentDesignerUI();
                if (design.playDoc.TotalBudget > 0)
                {
                    this.BudgetFilterTb.Text = design.playDoc.TotalBudget.ToString();
                }
                else
                {
                    this.BudgetFilterTb.Text = "";
                }

                if (UserTabs.Items.Count < 3)
                {
                    this.UserTabs.Items.Add(this.ResponseTab);
                    this.UserTabs.Items.Add(this.KnowledgeTab);
                }

                this.AIExpander.IsExpanded = true;

                // Both branches show the budget box; a negative budget also fills it with 10,
                // replacing the text set above.
                if (design.playDoc.TotalBudget >= 0)
                {
                    BudgetFilterStack.Visibility = Visibility.Visible;
                }
                else if (design.playDoc.TotalBudget < 0)
                {
                    this.BudgetFilterTb.Text = "10";
                    BudgetFilterStack.Visibility = Visibility.Visible;
                }
            }
        }

        private void AIExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // The AI expander row is 30 pixels tall when open and 10 when closed.
            AIExpanderRow.Height = new GridLength(30, GridUnitType.Pixel);
        }

        private void AIExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            AIExpanderRow.Height = new GridLength(10, GridUnitType.Pixel);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void ReadKnowledgeBtn_Click(object sender, RoutedEventArgs e)
        {
            KnowBox.Text = "Reading knowledge base...";
            string knowledgeString = "";

            // contentDesigner is created from the FADE settings only when missing, and it is
            // refreshed with the library part types before being read.
            if (this.contentDesigner == null)
            {
                var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                this.contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);
            }

            // Update AI knowledge if it knows of any changes.
            this.contentDesigner.UpdateKnowledge(defaultLibrary.partTypeDict);

            if (this.contentDesigner.playDoctorInfo.AIEngine.EngineOn)
            {
                // The report is built line by line from the content designer's engine settings,
                // and the two distances are rounded to 2 places. Example: 1.2345 and 3.1 print as
                // 1.23 - 3.1.
                knowledgeString += "AI Engine is " + (this.contentDesigner.playDoctorInfo.AIEngine.EngineOn ? "ON" : "OFF");
                knowledgeString += "\n--Tolerance: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.Tolerance);
                knowledgeString += "\n--Gear: " + (this.contentDesigner.playDoctorInfo.AIEngine.Gear ? "ON" : "OFF");
                knowledgeString += "\n--AxisX: " + (this.contentDesigner.playDoctorInfo.AIEngine.AxisX ? "ON" : "OFF");
                knowledgeString += "\n--AxisZ: " + (this.contentDesigner.playDoctorInfo.AIEngine.AxisZ ? "ON" : "OFF");
                knowledgeString += "\n--Bounds: " + (this.contentDesigner.playDoctorInfo.AIEngine.Bounds ? "ON" : "OFF");
                knowledgeString += "\n--Overlap: " + (this.contentDesigner.playDoctorInfo.AIEngine.Overlap ? "ON" : "OFF");
                knowledgeString += "\n--Reduce3D: " + (this.contentDesigner.playDoctorInfo.AIEngine.ReduceRectIn3D ? "ON" : "OFF");
                knowledgeString += "\n--Skip: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.Skip);
                knowledgeString += "\n--B-R Dist: " + Math.Round(this.contentDesigner.playDoctorInfo.AIEngine.DistanceLess, 2) + " - " + Math.Round(this.contentDesigner.playDoctorInfo.AIEngine.DistanceMore, 2);

                // The buffer lines come from the document's own engine settings and appear only
                // when its Bounds option is on.
                if (design.playDoc.AIEngine.Bounds)
                {
                    knowledgeString += "\n-----Buffer X: " + Math.Round(design.playDoc.AIEngine.BufferX, 2) + " - " + Math.Round(design.playDoc.AIEngine.BufferLessX, 2);
                    knowledgeString += "\n-----Buffer Z:  " + Math.Round(design.playDoc.AIEngine.BufferZ, 2) + " - " + Math.Round(design.playDoc.AIEngine.BufferLessZ, 2);
                }

                knowledgeString += "\n--Rotations: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.Rotations);
                knowledgeString += "\n--Scoring Bounds Limit: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.ScoringBoundsLimit);
                knowledgeString += "\n--Scoring Feet Limit: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.ScoringFeetLimit);
                knowledgeString += "\n--Skip Small: " + (this.contentDesigner.playDoctorInfo.AIEngine.SkipSmalls ? "ON" : "OFF");
                knowledgeString += "\n--Variance Limit: " + Convert.ToString(this.contentDesigner.playDoctorInfo.AIEngine.VarianceLimit);
            }
            else
            {
                knowledgeString += "AI Engine is turned OFF.);";
            }

            // Index 0 appends its note directly after the previous line, without a line break.
            if (this.AttachmentTypeCb.SelectedIndex == 0)
            {
                knowledgeString += "Partial Deck + Railings chosen.";

            }

            // The three counts are appended whether the engine is on or off.
            knowledgeString += "\nDesign Attachment count: " + Convert.ToString(contentDesigner.GetAttachmentCount());
            knowledgeString += "\nDesign Ground Support count: " + Convert.ToString(contentDesigner.GetGroundSupportCount());
            knowledgeString += "\nDesign Plattforms Railings Ramps count: " + Convert.ToString(contentDesigner.GetPlattformsRailingsRampsCount());

            // The budget line appears only with filter tools enabled, and it shows Not used. for
            // budgets of 0 or below.
            if (Designer.PlaygroundModeSettings.Current.EnableFilterTools)
            {
                knowledgeString += "\nBudget Filter: $";

                if (contentDesigner.playDoctorInfo.TotalBudget > 0)
                {
                    knowledgeString += contentDesigner.playDoctorInfo.TotalBudget;
                }
                else
                {
                    knowledgeString += "Not used.";
                }
            }

            KnowBox.Text = knowledgeString;

            string drawKnowledgeText = ContentDesignerUI.ReadDrawKnowledgeBase();
            knowledgeString += "\n\n-----Learning Curve-----\n" + drawKnowledgeText;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private async void TestAIBtn_Click(object sender, RoutedEventArgs e)
        {
            LoadingIndicator.IsIndeterminate = true;
            LoadingIndicator.Visibility = Visibility.Visible;

            // The budget is copied to the document before the run, but this test call passes a
            // fixed budget of 50 with quickFADE on, whatever the box holds.
            design.playDoc.TotalBudget = (this.BudgetFilterStack.Visibility == Visibility.Visible && BudgetFilterTb.Text != "") ? Convert.ToDouble(this.BudgetFilterTb.Text) : 0.0;

            if (contentDesigner == null)
            {
                var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                this.contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);
            }

            // The engine switch checked here is the document's, not the content designer's.
            if (design.playDoc.AIEngine.EngineOn)
            {
                this.contentDesigner.UpdateKnowledge(defaultLibrary.partTypeDict);

                var lines = await Task.Run(() => this.contentDesigner.InvokePlayAI(50, true), CancellationToken.None);
                // After the await the code is back on the UI thread, and DrawLine is invoked
                // synchronously through the dispatcher before the panel, the cursor and the error
                // check are refreshed.
                Dispatcher.Invoke(() => this.DrawLine(lines, true));
            }

            UpdatePanel();
            RedrawCursor();
            this.ContentDesignerCheckErrors();

            // The indicator is hidden only after the awaited run, so it stays visible while the AI
            // works.
            LoadingIndicator.Visibility = Visibility.Hidden;
            LoadingIndicator.IsIndeterminate = false;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1307:Specify StringComparison for correctness", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Tech Debt")]
        private void SubmitQueryBtn_Click(object sender, RoutedEventArgs e)
        {
            // The trigger word is matched case-insensitively by lowering the query, and it
            // switches to the tab at index 3 without running any command.
            if (QueryBox != null && QueryBox.Text.ToLower().Contains("playplay"))
            {
                // open the queue bin instead
                this.UserTabs.SelectedIndex = 3;
            }
            else if (QueryBox.Text != "")
            {
                // contentDesigner is created from the FADE settings on first use.
                if (contentDesigner == null)
                {
                    var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                    this.contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);
                }

                // The query is split into commands; each one is checked for scene keywords, then
                // tokenised and interpreted, and every result is added on its own line.
                List<string> commands = CommandProcessing.GetResult(QueryBox.Text);
                string result = "";

                foreach (string cmd in commands)
                {
                    List<string> sceneCmd = CommandProcessing.GetSceneCommand(cmd);

                    // Scene keywords count only when the scene command has more than one element.
                    // 4x4 turns on the 4x4 designer and twelve-inch ramp edges, and custom sets a
                    // budget of 10000 only when the budget is 0.
                    if (sceneCmd.Count() > 1)
                    {
                        if (sceneCmd.Contains("4x4"))
                        {
                            design.designer4x4 = true;
                            design.playDoc.RampEdge = ScenePlan.FILLERS.Twelve;
                            int result4x4 = this.contentDesigner.playDoctorInfo.State_4x4();
                        }
                        else if (sceneCmd.Contains("custom"))
                        {
                            design.playDoc.TotalBudget = design.playDoc.TotalBudget == 0 ? 10000 : design.playDoc.TotalBudget;
                        }
                    }

                    // Splitting on spaces and dropping empty pieces removes the gaps left by
                    // repeated spaces. Example: "add  ramp" becomes add and ramp.
                    List<string> cmdTokens = cmd.Split(' ').Where(s => s.Length >= 1).ToList();
                    result += contentDesigner.InterpretUserQuery(cmdTokens);
                    result += "\n";
                }

                if (this.ResponseBox != null)
                {
                    this.ResponseBox.Text = result;
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Tech Debt")]
        private void RunCommandBtn_Click(object sender, RoutedEventArgs e)
        {
            // The command is lowercased and split on hyphens. Example: Add-Ramp becomes add and
            // ramp; an empty box gives one empty segment.
            this.CommandBox.Text = this.CommandBox.Text != "" ? this.CommandBox.Text.ToLower() : this.CommandBox.Text;
            string[] arr = this.CommandBox.Text.Split('-');

            var fp = new Designer.FilterProcesser(design);
            fp.AddFilterSegmentsIntoString(arr.ToList());
            var str = fp.ReplaceCommandOutputWithTextboxInput();

            if (contentDesigner == null)
            {
                var config = PlayDesigner.MainWindow.ApplicationSettings.FADEConnection;
                this.contentDesigner = new ContentDesignerUI(config.FADEClientId, config.FADEClientSecret, config.FADEVendorId, config.FADEVendorSecret);
            }

            // The same segments drive both the text response and DrawOnComponent, which draws with
            // the library part types before the 3D parts and the design are redrawn.
            string result = contentDesigner.InterpretUserQuery(arr.ToList());

            if (this.ResponseBox != null)
            {
                this.ResponseBox.Text = result;
            }

            contentDesigner.DrawOnComponent(arr.ToList(), defaultLibrary.partTypeDict, true);

            design.RedrawAllParts3D();
            design.Redraw();
        }

        // update knowledge and save to file
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Reviewed")]
        private void SaveKnowledgeButton_Click(object sender, RoutedEventArgs e)
        {
            // The knowledge file lives at data_FADE\FadeShape.txt under PlayStatics.playPath and
            // is resolved to a full path.
            string fileLocation = System.IO.Path.GetFullPath(PlayStatics.playPath + @"\data_FADE\FadeShape.txt");

            // check if file exists
            FileStream fs = null;

            // The file is only overwritten, never created: when it is missing, the click just logs
            // an error.
            if (File.Exists(fileLocation))
            {
                try
                {
                    PlaygroundHelpers.LogGeneralMessage("SaveKnowledgeButton_Click", "Calling FADE StreamWriter.");
                    // update file and save
                    fs = new FileStream(fileLocation, System.IO.FileMode.Create);
                    // FileMode.Create truncates the existing file, and the writer encodes
                    // KnowBox's text as UTF-8. Flush is needed because only the stream, not the
                    // writer, is closed in finally, and closing the stream alone would lose the
                    // buffered text.
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

                    string content = this.KnowBox.Text;
                    sw.Write(content);
                    sw.Flush();

                    PlaygroundHelpers.LogGeneralMessage("SaveKnowledgeButton_Click", "Writing contents to Fadeshape.");
                }
                catch (Exception ex)
                {
                    // Write errors are logged, and the stream is still closed in finally.
                    PlaygroundHelpers.LogGeneralMessage("SaveKnowledgeButton_Click", "Error while StreamWriting.\n" + ex.ToString());
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            else
            {
                PlaygroundHelpers.LogGeneralMessage("Knowledge Base Error", "Could not locate FadeShape.txt in Designer directory.");
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        private void RefreshKnowledgeBtn_Click(object sender, RoutedEventArgs e)
        {
            KnowBox.Text = "Refreshing Knowledge...";
            // The reader does not use its event arguments, so null is passed; the placeholder text
            // is replaced once the report is built.
            ReadKnowledgeBtn_Click(sender, null);
        }

        #region PlayDesigner Filtering Methods (Color, Component)

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Tech Debt")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S1215:\"GC.Collect\" should not be called", Justification = "Reviewed")]
        private void FilterExpander_Expanded(object sender, RoutedEventArgs e)
        {
            System.GC.Collect();

            // Each color button in the designer's panel gets white or black text and border from
            // the luminance of the color named in its Tag; children that are not buttons or have
            // no Tag are skipped.
            if (this.design.design.ColorsPanel != null)
            {
                foreach (object obj in this.design.design.ColorsPanel.Children)
                {
                    Button btn = obj as Button;
                    if (btn == null || btn.Tag == null)
                        continue;

                    if (design.playDoc == null || design.playDoc.Colors == null)
                        continue;

                    Designer.PlaygroundColor fill = design.playDoc.Colors.Where(c => c.Colorname == btn.Tag.ToString()).FirstOrDefault();

                    // Luminance below 60 counts as dark and gets white; 60 and above gets black.
                    if (PlaygroundHelpers.UILuminance(fill.R, fill.G, fill.B) < 60)
                    {
                        btn.Foreground = Brushes.White;
                        btn.BorderBrush = Brushes.White;
                    }
                    else
                    {
                        btn.BorderBrush = Brushes.Black;
                        btn.Foreground = Brushes.Black;
                    }
                }
            }
            // Each inner grid is read by position: children 0 and 1 are taken as the swatch and
            // name controls, and child 2 as a button that is enabled only when an override
            // matches.
            foreach (Grid g in colorStack.Children)
            {
                Border bor = null;
                Button btn = null;
                Button thBtn = null;
                ToggleButton togBtn = null;

                string fillName = "";
                if (g.Children != null)
                {
                    foreach (Grid g2 in g.Children)
                    {
                        bor = g2.Children[0] as Border;
                        togBtn = g2.Children[0] as ToggleButton;
                        btn = g2.Children[1] as Button;
                        Border bor2 = g2.Children[1] as Border;

                        Boolean obj = false;

                        if (bor != null)
                        {
                            bor.Background = bor2.Background;
                            fillName = btn.Content.ToString();

                            if (design.playDoc == null || design.playDoc.Colors == null)
                            {
                                continue;
                            }

                            Designer.PlaygroundColor fill = design.playDoc.Colors.Where(c => c.Colorname == fillName).FirstOrDefault();
                            Debug.WriteLine($"Filter {fillName}");

                            // A color counts as overridden when any override has that KeyColorName
                            // and an AttachmentType equal to the library category text. Such rows
                            // are fully opaque; the others are dimmed to 0.6 with the toggle made
                            // invisible.
                            if (design.playDoc.Plan.ColorOverrides.CollectionType.Any(c => c.KeyColorName == fillName && c.AttachmentType == this.cbLibraryCategory.Text))
                            {
                                togBtn.IsChecked = true;
                                obj = true;
                            }

                            if (obj == true)
                            {
                                togBtn.Opacity = 1;
                                g2.Opacity = 1;
                            }
                            else
                            {
                                togBtn.Opacity = 0;
                                g2.Opacity = 0.6;
                            }

                            if (PlaygroundHelpers.UILuminance(fill.R, fill.G, fill.B) < 60)
                            {
                                btn.Foreground = System.Windows.Media.Brushes.White;
                                btn.BorderBrush = System.Windows.Media.Brushes.White;
                                bor.BorderBrush = System.Windows.Media.Brushes.White;
                                togBtn.Foreground = Brushes.White;
                            }
                            else
                            {
                                btn.BorderBrush = System.Windows.Media.Brushes.Black;
                                btn.Foreground = System.Windows.Media.Brushes.Black;
                                bor.BorderBrush = System.Windows.Media.Brushes.Black;
                                togBtn.Foreground = Brushes.Black;
                            }
                        }
                        // The third child's button is enabled only for overridden colors, and it
                        // is set even when the first child is not a border.
                        thBtn = g2.Children[2] as Button;
                        thBtn.IsEnabled = obj;
                    }
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void SelectCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The undo state is saved before the selection changes, and every part is reset to
            // ArmRailColor, so only the new selection is highlighted.
            SaveUndoState();
            if (this.design.design.Clipboard != null)
            {
                this.design.design.Clipboard.Clear();
            }

            foreach (var part in design.design.GetParts())
            {
                part.Color = ComponentPartFactory.ArmRailColor;
            }

            int index = this.SelectCb.SelectedIndex;
            // The selected index is compared with the Select enum values, and each value maps to a
            // TmpClipboard collector working on the designer; an index that matches none, such as
            // -1, collects nothing.
            switch (index)
            {
                case (int)Select.Railings:
                    TmpClipboard.CollectAllRailings(design.design);
                    break;

                case (int)Select.Components:
                    TmpClipboard.CollectAllComponents(design.design);
                    break;

                case (int)Select.Posts:
                    TmpClipboard.CollectAllPosts(design.design);
                    break;

                case (int)Select.TopRails:
                    TmpClipboard.CollectAllFills(design.design);
                    break;

                case (int)Select.Tops:
                    TmpClipboard.CollectAllTopRails(design.design);
                    break;

                case (int)Select.Caps:
                    TmpClipboard.CollectAllCaps(design.design);
                    break;

                case (int)Select.Ramps:
                    TmpClipboard.CollectAllRamps(design.design);
                    break;

                case (int)Select.AnyCorner:
                    TmpClipboard.CollectAnyCornerPosts(design.design);
                    break;

                case (int)Select.CornerPosts:
                    TmpClipboard.CollectCornerPosts(design.design);
                    break;

                case (int)Select.OpenEnds:
                    TmpClipboard.CollectOpenEnds(design.design);
                    break;

                case (int)Select.OverlappingPts:
                    TmpClipboard.CollectOverlappingPosts(design.design);
                    break;

                case (int)Select.Fillers:
                    TmpClipboard.CollectUnusedRailings(design.design);
                    break;

                case (int)Select.Unsupported:
                    TmpClipboard.CollectUnsupported(design.design);
                    break;
            }

            // The parts in the clipboard after collecting are recoloured with ColorChange, and
            // then the panel is refreshed.
            if (this.design.design.Clipboard != null)
            {
                foreach (var part in design.design.Clipboard.Parts)
                {
                    part.Color = ComponentPartFactory.ColorChange;
                }
            }

            UpdatePanel();
        }
        #endregion

        private void PassthroughViewport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            NextViewport(sender);
        }

        #region Status Buttons
        private void StatusElevatedCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The elevated count selects height-restricted parts while the restriction is on and
            // railings over 8th otherwise; each status label refreshes the panel after selecting.
            if (design.playDoc.ScenePlan.HeightRestriction)
            {
                design.design.SelectHeightRestrictedParts();
            }
            else
            {
                design.design.SelectRailingsOver8th();
            }

            UpdatePanel();
        }

        private void StatusAccessibleCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each remaining status label selects its own set of parts and refreshes the panel.
            design.design.SelectRampAccessibleRailings();
            UpdatePanel();
        }

        private void StatusRampAccessibleCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            design.design.SelectSpinnerAccessibleRailings();
            UpdatePanel();
        }

        private void StatusGroundCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            design.design.SelectGroundRamps();
            UpdatePanel();
        }

        private void StatusBudget_MouseDown(object sender, MouseButtonEventArgs e)
        {
            design.design.SelectOverBudget();
            UpdatePanel();
        }

        private void StatusErrorMessages_MouseDown(object sender, MouseButtonEventArgs e)
        {
            design.design.SelectOverErrors();
            UpdatePanel();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Design expected to hang on the UI")]
        private void MenuItemOverride_Click(object sender, RoutedEventArgs e)
        {
            // refreshOverridePrice stays true while the dialog is open and is set back to false
            // after it closes.
            PlaygroundHelpers.refreshOverridePrice = true;

            Designer.ColorOverridesWindow width = new Designer.ColorOverridesWindow(design.playDoc.Colors, design);

            // The finish list is filled only when the designer, document, scene plan, composite
            // and its schemes all exist; otherwise the dialog opens with its default panels.
            if (
                design != null && design.playDoc != null && design.playDoc.ScenePlan != null
                && design.playDoc.ScenePlan.AllComposite != null && design.playDoc.ScenePlan.AllComposite.ColorSchemes != null
                )
            {
                width.AvailableFinishesPanel.Children.Clear();
                foreach (Designer.PlaygroundColor thecolor in design.playDoc.Colors)
                {
                    // A document color is offered only if it appears as any of the four colors of
                    // any scheme, active or not.
                    if (design.playDoc.ScenePlan.AllComposite.ColorSchemes.Any(c => c.Color1.Colorname == thecolor.Colorname) ||
                        design.playDoc.ScenePlan.AllComposite.ColorSchemes.Any(c => c.Color2.Colorname == thecolor.Colorname) ||
                        design.playDoc.ScenePlan.AllComposite.ColorSchemes.Any(c => c.Color3.Colorname == thecolor.Colorname) ||
                        design.playDoc.ScenePlan.AllComposite.ColorSchemes.Any(c => c.Color4.Colorname == thecolor.Colorname))
                    {
                        Designer.CustomColor cc = new Designer.CustomColor();
                        design.design.UpdateBomCustomColor(thecolor, ref cc);

                        // Two named scheme colors get fixed RGBA values instead of the ones taken
                        // from the BOM color.
                        if (thecolor.Colorname.ToLower() == PlaygroundHelpers.schemeGainsbro)
                        {
                            cc.R = 255;
                            cc.G = 255;
                            cc.B = 255;
                            cc.A = 255;
                        }
                        else if (thecolor.Colorname.ToLower() == PlaygroundHelpers.schemeDodgerBlue)
                        {
                            cc.R = 30;
                            cc.G = 144;
                            cc.B = 255;
                            cc.A = 255;
                        }

                        // IsJustCC is the same for every color, computed from the designer's
                        // provided state against the CSA standard.
                        bool IsJustCC = database.IsOverrideableFinishJustCompliant(
                            this.design.design.ProvidedState, ScenePlan.ComplianceStandard.CSA);

                        // && binds tighter than ||, so a deck finish is skipped when the deck is
                        // neither engraved nor embossed, or when the state is not just CSA
                        // compliant; finishes that are not deck finishes are always offered.
                        if (cc.AttachmentType.Contains(" Deck ") && (design.playDoc.DeckEngraved == false && design.playDoc.DeckEmbossed == false) ||
                            cc.AttachmentType.Contains(" Deck ") && !IsJustCC)
                        {
                        }
                        else
                        {
                            width.AvailableFinishesPanel.Children.Add(new Designer.ButtonColorControl(cc, width.ChosenFinishesPanel,
                                width, design.playDoc.Plan, design.playDoc.ScenePlan.AllComposite.ColorSchemes.Where(s => s.IsActive).FirstOrDefault()) { Margin = new Thickness(5) });

                            // The chosen panel is cleared and rebuilt from all current overrides
                            // each time a finish is added, so the dialog shows the last rebuild.
                            width.ChosenFinishesPanel.Children.Clear();
                            foreach (Designer.CustomColor ccAdd in design.playDoc.Plan.ColorOverrides.Data)
                            {
                                Designer.ButtonColorControl tmp = new Designer.ButtonColorControl(ccAdd, width.ChosenFinishesPanel, width,
                                    design.playDoc.Plan, design.playDoc.ScenePlan.AllComposite.ColorSchemes.Where(s => s.IsActive).FirstOrDefault());

                                if (!width.ChosenFinishesPanel.Children.Contains(tmp))
                                {
                                    width.ChosenFinishesPanel.Children.Add(tmp);
                                }
                            }
                        }
                    }
                }
            }

            // ShowDialog blocks until the window closes; then the handrail cache is cleared, the
            // tops are reloaded for the rail tube, and the AI counts are refreshed for the
            // configured environment.
            width.ShowDialog();

            database.availableHandrails = null;
            database.AvailableTops(design.playDoc.RailTube);
            PlaygroundHelpers.refreshOverridePrice = false;
            design.contentDesigner.playDoc.RefreshAICounts(PlayDesigner.MainWindow.ApplicationSettings.FADEConnection.IsProductionEnvironment);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Design expected to hang on the UI")]
        private void MenuADAChart_Click(object sender, RoutedEventArgs e)
        {
            // The chart window opens modeless, with its show popup open and its button visible but
            // closed.
            ADANotes chartUI = new(design.playDoc.ScenePlan.AllComposite, design.playDoc);
            chartUI.showBtn.IsOpen = true;
            chartUI.button.Visibility = Visibility.Visible;
            chartUI.button.IsOpen = false;
            chartUI.Show();
        }
        #endregion
    }
}
