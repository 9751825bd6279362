/*
 * Switches a design tab between 2D plan editing and 3D viewing, and also rebuilds the tab header
 * and fills and adjusts the parts-library tree views. Both Toggle2D3D overloads show or hide the
 * same set of toolbar controls and rewire the zoom and pan buttons to the handlers for the chosen
 * mode. On entering 3D they rebuild the ground plane, set the camera, and pass orphan-cleanup
 * actions to QueFunction. The first overload decides the camera from saved views and the
 * _RememberMyCamera flag. The second restores a camera from values the caller passes in. The
 * library methods filter family names by product type and system type, then add only families
 * whose XML item count is above zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Speech.Recognition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using SQLTables;
using Point = System.Windows.Point;
using PlayDesigner.Data_Structures;
using UserControl = System.Windows.Controls.UserControl;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Toggle2D3D

        /// <summary>
        /// Flips dt between 2D and 3D. When dt enters 3D it also sets the camera, queues orphan
        /// cleanup and, if asked, rebuilds the color buttons and lights. The toolbar and panel
        /// changes go through dt. Viewing3D, the ground plane, the queued actions, the color panel
        /// and the final ortho check use this instance instead.
        /// </summary>
        public void Toggle2D3D(DesignTab dt, bool show2D, bool generateColorButtons, bool updateLights)
        {
            // The whole body is skipped only when _ViewPortPopup is true and Mode2D is already
            // true. In every other state the toggle runs.
            if (!_ViewPortPopup || !Mode2D)
            {
                if (!_Loading)
                {
                    // Outside of loading, a tab that has not yet been colored in 3D always
                    // regenerates its color buttons, whatever the caller passed. Colored3D is set
                    // to true further down once that happens, so later toggles respect the
                    // argument again.
                    if (!Colored3D) generateColorButtons = true;
                }
                dt.Mode2D = show2D;
                dt.Focus();
                dt.DesignPanel.ClearSelected();

                // Two families of visibility values. The "panels" pair switches between Visible
                // and Hidden, so a hidden panel still keeps its layout space. The "only" pair uses
                // Collapsed, so toolbar buttons for the other mode take no space and the remaining
                // buttons close up.
                Visibility show2DPanels = show2D ? Visibility.Visible : Visibility.Hidden;
                Visibility show3DControl2DPanel = show2D ? Visibility.Hidden : Visibility.Visible;
                Visibility showOnly2DControlPanels = show2D ? Visibility.Visible : Visibility.Collapsed;
                Visibility showOnly3DControlPanels = show2D ? Visibility.Collapsed : Visibility.Visible;
                dt.btnToggleOpacity.Visibility = showOnly3DControlPanels;

                // The executable path is the binaries path with the file name appended directly.
                // BinariesPath must therefore end with a separator for File.Exists to find it. The
                // ray-trace buttons appear only in 3D and only when that file exists; otherwise
                // they stay Hidden in both modes.
                string executable = string.Format("{0}{1}", PDU.Instance.BinariesPath, "Kerkythea.exe");
                if (File.Exists(executable)) dt.RayTraceButtons.Visibility = showOnly3DControlPanels;
                else dt.RayTraceButtons.Visibility = Visibility.Hidden;

                dt.btnZoomExtents.Visibility = showOnly2DControlPanels;
                dt.btnZoomExtents3D.Visibility = showOnly3DControlPanels;
                dt.btn3DMode.Visibility = showOnly2DControlPanels;
                dt.btn2DMode.Visibility = showOnly3DControlPanels;

                dt.ExportOBJBtn.Visibility = showOnly3DControlPanels;

                dt.btnCameraMode.Visibility = showOnly3DControlPanels;
                dt.btnRotateLeft.Visibility = showOnly3DControlPanels;
                dt.btnRotateRight.Visibility = showOnly3DControlPanels;
                // The delete button is shown in both modes.
                dt.btnDeleteComponent.Visibility = Visibility.Visible;
                // These two settings are provisional. The ASTMUseZone block below sets the final
                // visibility of both zone buttons.
                dt.btnASTMZone.Visibility = showOnly2DControlPanels;
                dt.btnCSAZone.Visibility = showOnly2DControlPanels;

                dt.btnShowErrors.Visibility = showOnly2DControlPanels;
                dt.btnShowGuides.Visibility = showOnly2DControlPanels;
                dt.btnToggleHeight.Visibility = showOnly2DControlPanels;
                dt.btnCameraUp.Visibility = showOnly3DControlPanels;
                dt.btnCameraDown.Visibility = showOnly3DControlPanels;
                dt.btnSaveView.Visibility = showOnly3DControlPanels;
                dt.btnViewManager.Visibility = showOnly3DControlPanels;
                dt.btnLayerFilter.Visibility = showOnly2DControlPanels;
                dt.UnderlaySeperator.Visibility = showOnly2DControlPanels;
                // The add-underlay button is changed only while the delete-underlay button is not
                // Visible. While delete is showing, add keeps whatever visibility it already had.
                if (dt.btnDeleteUnderlay.Visibility != Visibility.Visible) dt.btnAddUnderlay.Visibility = showOnly2DControlPanels;
                dt.UnderlaySeperator2.Visibility = showOnly2DControlPanels;
                dt.PostCutStack.Visibility = showOnly3DControlPanels;
                dt.SelectCb.Visibility = showOnly2DControlPanels;
                dt.ASTM_CSA_S1.Visibility = showOnly2DControlPanels;

                // Exactly one zone button can be shown, and only in 2D. ASTMUseZone selects the
                // ASTM button; otherwise the CSA button is chosen. The button not chosen stays
                // Hidden in both modes.
                if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
                {
                    dt.btnASTMZone.Visibility = showOnly2DControlPanels;
                    dt.btnCSAZone.Visibility = Visibility.Hidden;
                }
                else
                {
                    dt.btnASTMZone.Visibility = Visibility.Hidden;
                    dt.btnCSAZone.Visibility = showOnly2DControlPanels;
                }

                // Each pair detaches the other mode's handler and attaches this mode's handler.
                // This way a zoom or pan click drives either the 2D panel or the 3D viewport,
                // matching the mode just chosen. Removing a handler that is not attached does
                // nothing, so the first switch needs no special case.
                if (show2D)
                {
                    dt.btnZoomIn.Click -= dt.Btn_ZoomIn3DClick;
                    dt.btnZoomIn.Click += dt.BtnZoomIn2DClick;

                    dt.btnZoomOut.Click -= dt.Btn_ZoomOut3DClick;
                    dt.btnZoomOut.Click += dt.BtnZoomOut2DClick;

                    dt.btnPanUp.Click -= dt.Btn_PanUp3DClick;
                    dt.btnPanUp.Click += dt.Btn_PanUp2DClick;

                    dt.btnPanDown.Click -= dt.Btn_PanDown3DClick;
                    dt.btnPanDown.Click += dt.Btn_PanDown2DClick;

                    dt.btnPanLeft.Click -= dt.Btn_PanLeft3DClick;
                    dt.btnPanLeft.Click += dt.Btn_PanLeft2DClick;

                    dt.btnPanRight.Click -= dt.Btn_PanRight3DClick;
                    dt.btnPanRight.Click += dt.Btn_PanRight2DClick;
                }
                else
                {
                    // Before the 3D handlers are wired, the display data gathered for this tab is
                    // passed to the main window's UpdateDisplayDT.
                    Point MouseStart = GetMousePosition();
                    DisplayHWClass data = GetDisplayData(this);
                    _MainWindow.UpdateDisplayDT(dt, data);
                    dt.btnZoomIn.Click -= dt.BtnZoomIn2DClick;
                    dt.btnZoomIn.Click += dt.Btn_ZoomIn3DClick;

                    dt.btnZoomOut.Click -= dt.BtnZoomOut2DClick;
                    dt.btnZoomOut.Click += dt.Btn_ZoomOut3DClick;

                    dt.btnPanUp.Click -= dt.Btn_PanUp2DClick;
                    dt.btnPanUp.Click += dt.Btn_PanUp3DClick;

                    dt.btnPanDown.Click -= dt.Btn_PanDown2DClick;
                    dt.btnPanDown.Click += dt.Btn_PanDown3DClick;

                    dt.btnPanLeft.Click -= dt.Btn_PanLeft2DClick;
                    dt.btnPanLeft.Click += dt.Btn_PanLeft3DClick;

                    dt.btnPanRight.Click -= dt.Btn_PanRight2DClick;
                    dt.btnPanRight.Click += dt.Btn_PanRight3DClick;

                    // The Shift and Ctrl flags and the move-increment box are reset on entering
                    // 3D. A modifier still held from 2D editing then cannot carry over into 3D.
                    dt.LeftShiftButtonPressed = false;
                    dt.CtrlButtonPressed = false;
                    dt.MoveIncrement.Visibility = Visibility.Hidden;
                }

                // Every Image in the underlay grid is made Visible in both modes. Non-image
                // children are left alone.
                foreach (var child in dt.UnderlayGrid.Children)
                {
                    var currentImage = child as Image;
                    if (currentImage != null)
                    {
                        currentImage.Visibility = Visibility.Visible;
                    }
                }
                dt.DesignPanel.Visibility = show2DPanels;
                dt._quavivanViewport3D.ClearSelected();
                dt.viewport3DHostingGrid.Visibility = show3DControl2DPanel;
                dt.cmbViews.Visibility = show3DControl2DPanel;
                dt.ScaleEnglish.Visibility = show2DPanels;
                dt.ScaleMetric.Visibility = show2DPanels;
                dt.Scroller.Visibility = show2DPanels;

                dt.ControlPanel2D.Visibility = show2DPanels;
                dt.ControlPanel3D.Visibility = show3DControl2DPanel;
                // Viewing3D always ends up as the opposite of show2D, and it selects the branch
                // below.
                Viewing3D = !show2D;
                if (Viewing3D)
                {
                    // The ground plane is cleared and rebuilt with GroundPlaneOffset on every
                    // entry into 3D.
                    DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);
                    // The camera angle is detected as NaN by comparing its string form. When it is
                    // NaN and the design has at least one component, the first saved view supplies
                    // the camera. This needs ViewList to hold at least one entry.
                    if (dt._quavivanViewport3D.CameraAngle.ToString() == "NaN" && dt.DesignPanel.Children.Count != 0)
                    {
                        ViewInformation v = dt.ViewList[0];
                        dt._quavivanViewport3D.CameraPosition = v.CameraPosition;
                        dt._quavivanViewport3D.Target = v.Target;
                        dt._quavivanViewport3D.CameraDistance = v.CameraDistance;
                        dt._quavivanViewport3D.CameraAngle = v.CameraAngle;
                        dt._quavivanViewport3D.RotationAngle = v.RotationAngle;
                        // The layout is updated so the viewport has its current size before
                        // zooming to extents. ZoomToExtents3D is called twice in a row here, as in
                        // the first-time branch below.
                        this.UpdateLayout();
                        ZoomToExtents3D(dt, false, 0.0);
                        ZoomToExtents3D(dt, false, 0.0);

                    }
                    // Fixed views always look at the current viewport center. Their targets
                    // therefore follow the model each time 3D is entered.
                    foreach (ViewInformation vi in dt._viewList)
                    {
                        if (vi.IsFixedView) vi.Target = dt._quavivanViewport3D.Center;
                    }

                    // A target still at the default (0,0,0) turns off camera memory. Control then
                    // takes the first-time branch, which resets the camera and zooms to extents.
                    if (dt.ViewPort3d.Target == default(Point3D)) dt._RememberMyCamera = false;
                    // Remembered-camera path: the viewport's current target, distance, angles and
                    // position are copied into the tab's camera fields before the cleanup is
                    // queued.
                    if (dt._RememberMyCamera)
                    {
                        dt._Target = dt.ViewPort3d.Target;
                        dt._CameraDistance = dt.ViewPort3d.CameraDistance;
                        dt._CameraAngle = dt.ViewPort3d.CameraAngle;
                        dt._RotationAngle = dt.ViewPort3d.RotationAngle;
                        dt._CameraPosition = dt.ViewPort3d.CameraPosition;

                        // Three cleanup actions go to QueFunction in a fixed order: orphan post
                        // caps, then orphaned posts, then orphaned attachments. Each has a label
                        // and the main window's FCLimit, and each acts on this tab with its flags
                        // set to false.
                        Action CleanupOrphanPostCaps = delegate
                        {
                            DesignTabFunctions.CleanupOrphanPostCaps(this, false, false, false);
                        };

                        QueFunction("CleanupOrphanPostCaps(false, false, false)", CleanupOrphanPostCaps,
                            this.MainWindow.FCLimit);

                        Action DeleteOrphanedPosts = delegate
                        {
                            DesignTabFunctions.DeleteOrphanedPosts(this, false);
                        };

                        QueFunction("DeleteOrphanedPosts", DeleteOrphanedPosts, this.MainWindow.FCLimit);

                        Action DeleteOrphanedAttachments = delegate
                        {
                            DesignTabFunctions.DeleteOrphanedAttachments(this, false);
                        };

                        QueFunction("DeleteOrphanedAttachments", DeleteOrphanedAttachments, this.MainWindow.FCLimit);

                        // The 3D components are updated only when CleanFunctionsEnabled is true.
                        // Color buttons, and the override-panel filter that follows them, are
                        // built only when generateColorButtons is also true.
                        if (CleanFunctionsEnabled)
                        {
                            DesignTabFunctions.UpdateAll3DComponents(this);

                            if (generateColorButtons)
                            {
                                PopulateColorsPanel(this.KCDOpen, true, generateColorButtons);
                                DesignTabFunctions.FilterColorOverridePanel(this);
                                // Marking the tab as colored stops the check near the top from
                                // forcing regeneration on later toggles.
                                Colored3D = true;
                            }
                        }
                        // Lights are refreshed only on request, after the components and colors
                        // have been updated.
                        if (updateLights) dt.ViewPort3d.UpdateLights();
                    }
                    else
                    {
                        // First entry into 3D: camera memory is switched on so later entries take
                        // the branch above. The camera is reset and zoomed to extents, and the
                        // ground color is initialized. The same cleanup, component update and
                        // color steps as the other branch then follow.
                        _RememberMyCamera = true; // One time initializations
                        DesignTabFunctions.ResetCamera(dt);

                        ZoomToExtents3D(dt, false, 0.0);
                        ZoomToExtents3D(dt, false, 0.0);
                        InitGroundColor();

                        Action CleanupOrphanPostCaps = delegate
                        {
                            DesignTabFunctions.CleanupOrphanPostCaps(this, false, false, false);
                        };

                        QueFunction("CleanupOrphanPostCaps(false, false, false)", CleanupOrphanPostCaps, this.MainWindow.FCLimit);

                        Action DeleteOrphanedPosts = delegate
                        {
                            DesignTabFunctions.DeleteOrphanedPosts(this, false);
                        };

                        QueFunction("DeleteOrphanedPosts", DeleteOrphanedPosts, this.MainWindow.FCLimit);

                        Action DeleteOrphanedAttachments = delegate
                        {
                            DesignTabFunctions.DeleteOrphanedAttachments(this, false);
                        };

                        QueFunction("DeleteOrphanedAttachments", DeleteOrphanedAttachments, this.MainWindow.FCLimit);

                        if (CleanFunctionsEnabled)
                        {
                            DesignTabFunctions.UpdateAll3DComponents(this);

                            if (generateColorButtons)
                            {
                                PopulateColorsPanel(this.KCDOpen, true, generateColorButtons);
                                DesignTabFunctions.FilterColorOverridePanel(this);
                                Colored3D = true;
                            }
                        }
                        if (updateLights) dt.ViewPort3d.UpdateLights();
                    }
                }
                else
                {
                    // Going to 2D only clears this instance's design-panel selection. The camera
                    // and queued work are left untouched.
                    DesignPanel.ClearSelected();
                }
                // This runs in both modes. An orthographic camera always triggers the ortho switch
                // handler, called directly with a null sender and null event args.
                if (_quavivanViewport3D.CameraType == Data_Structures.ViewInformation.CameraEnum.Orthographic) SwitchOrtho3DCamera_Click(null, null);
                // ExecuteFunctionCalls is called with this tab and 0 as the last step of every
                // toggle that passes the guard.
                ExecuteFunctionCalls(this, 0);
            }
        }

        /// <summary>
        /// Flips dt between modes and, on entering 3D, restores the camera from the values the
        /// caller passes. It applies no popup or loading guard. It does not set the OBJ export
        /// button, refresh the main window display, update lights, check for an ortho camera or
        /// call ExecuteFunctionCalls.
        /// </summary>
        public void Toggle2D3D(DesignTab dt, bool show2D, Point3D target, Point3D cameraposition, double distance, double cameraangle, double rotationangle)
        {
            dt.Mode2D = show2D;
            dt.Focus();

            Visibility show2DPanels = show2D ? Visibility.Visible : Visibility.Hidden;
            Visibility show3DControl2DPanel = show2D ? Visibility.Hidden : Visibility.Visible;
            Visibility showOnly2DControlPanels = show2D ? Visibility.Visible : Visibility.Collapsed;
            Visibility showOnly3DControlPanels = show2D ? Visibility.Collapsed : Visibility.Visible;

            dt.btnToggleOpacity.Visibility = showOnly3DControlPanels;

            string executable = string.Format("{0}{1}", PDU.Instance.BinariesPath, "Kerkythea.exe");
            if (File.Exists(executable)) dt.RayTraceButtons.Visibility = showOnly3DControlPanels;
            else dt.RayTraceButtons.Visibility = Visibility.Hidden;

            dt.btnZoomExtents.Visibility = showOnly2DControlPanels;
            dt.btnZoomExtents3D.Visibility = showOnly3DControlPanels;
            dt.btn3DMode.Visibility = showOnly2DControlPanels;
            dt.btn2DMode.Visibility = showOnly3DControlPanels;

            dt.btnCameraMode.Visibility = showOnly3DControlPanels;
            dt.btnRotateLeft.Visibility = showOnly3DControlPanels;
            dt.btnRotateRight.Visibility = showOnly3DControlPanels;
            dt.btnDeleteComponent.Visibility = Visibility.Visible;
            dt.btnASTMZone.Visibility = showOnly2DControlPanels;
            dt.btnCSAZone.Visibility = showOnly2DControlPanels;

            dt.btnShowErrors.Visibility = showOnly2DControlPanels;
            dt.btnShowGuides.Visibility = showOnly2DControlPanels;
            dt.btnToggleHeight.Visibility = showOnly2DControlPanels;
            dt.btnCameraUp.Visibility = showOnly3DControlPanels;
            dt.btnCameraDown.Visibility = showOnly3DControlPanels;
            dt.btnSaveView.Visibility = showOnly3DControlPanels;
            dt.btnViewManager.Visibility = showOnly3DControlPanels;
            dt.btnLayerFilter.Visibility = showOnly2DControlPanels;
            dt.UnderlaySeperator.Visibility = showOnly2DControlPanels;
            if (dt.btnDeleteUnderlay.Visibility != Visibility.Visible) dt.btnAddUnderlay.Visibility = showOnly2DControlPanels;
            dt.UnderlaySeperator2.Visibility = showOnly2DControlPanels;
            dt.PostCutStack.Visibility = showOnly3DControlPanels;
            dt.SelectCb.Visibility = showOnly2DControlPanels;
            dt.ASTM_CSA_S1.Visibility = showOnly2DControlPanels;

            if (PlayDesigner.Data_Structures.ProjectProperties.Instance.ASTMUseZone)
            {
                dt.btnASTMZone.Visibility = showOnly2DControlPanels;
                dt.btnCSAZone.Visibility = Visibility.Hidden;
            }
            else
            {
                dt.btnASTMZone.Visibility = Visibility.Hidden;
                dt.btnCSAZone.Visibility = showOnly2DControlPanels;
            }

            if (show2D)
            {
                dt.btnZoomIn.Click -= dt.Btn_ZoomIn3DClick;
                dt.btnZoomIn.Click += dt.BtnZoomIn2DClick;

                dt.btnZoomOut.Click -= dt.Btn_ZoomOut3DClick;
                dt.btnZoomOut.Click += dt.BtnZoomOut2DClick;

                dt.btnPanUp.Click -= dt.Btn_PanUp3DClick;
                dt.btnPanUp.Click += dt.Btn_PanUp2DClick;

                dt.btnPanDown.Click -= dt.Btn_PanDown3DClick;
                dt.btnPanDown.Click += dt.Btn_PanDown2DClick;

                dt.btnPanLeft.Click -= dt.Btn_PanLeft3DClick;
                dt.btnPanLeft.Click += dt.Btn_PanLeft2DClick;

                dt.btnPanRight.Click -= dt.Btn_PanRight3DClick;
                dt.btnPanRight.Click += dt.Btn_PanRight2DClick;
            }
            else
            {
                dt.btnZoomIn.Click -= dt.BtnZoomIn2DClick;
                dt.btnZoomIn.Click += dt.Btn_ZoomIn3DClick;

                dt.btnZoomOut.Click -= dt.BtnZoomOut2DClick;
                dt.btnZoomOut.Click += dt.Btn_ZoomOut3DClick;

                dt.btnPanUp.Click -= dt.Btn_PanUp2DClick;
                dt.btnPanUp.Click += dt.Btn_PanUp3DClick;

                dt.btnPanDown.Click -= dt.Btn_PanDown2DClick;
                dt.btnPanDown.Click += dt.Btn_PanDown3DClick;

                dt.btnPanLeft.Click -= dt.Btn_PanLeft2DClick;
                dt.btnPanLeft.Click += dt.Btn_PanLeft3DClick;

                dt.btnPanRight.Click -= dt.Btn_PanRight2DClick;
                dt.btnPanRight.Click += dt.Btn_PanRight3DClick;

                dt.LeftShiftButtonPressed = false;
                dt.CtrlButtonPressed = false;
                dt.MoveIncrement.Visibility = Visibility.Hidden;
            }

            foreach (var child in dt.UnderlayGrid.Children)
            {
                var currentImage = child as Image;
                if (currentImage != null)
                {
                    currentImage.Visibility = Visibility.Visible;
                }
            }
            dt.DesignPanel.Visibility = show2DPanels;
            dt._quavivanViewport3D.ClearSelected();
            dt.viewport3DHostingGrid.Visibility = show3DControl2DPanel;
            dt.cmbViews.Visibility = show3DControl2DPanel;
            dt.ScaleEnglish.Visibility = show2DPanels;
            dt.ScaleMetric.Visibility = show2DPanels;
            dt.Scroller.Visibility = show2DPanels;

            dt.ControlPanel2D.Visibility = show2DPanels;

            dt.ControlPanel3D.Visibility = show3DControl2DPanel;
            Viewing3D = !show2D;
            if (Viewing3D)
            {
                // Selection on the design panel is cleared before the ground plane is rebuilt, in
                // the 3D branch as well as the 2D one.
                dt.DesignPanel.ClearSelected();
                DesignTabFunctions.ClearAndCreateGroundPlane(this, GroundPlaneOffset);

                foreach (ViewInformation vi in dt._viewList)
                {
                    if (vi.IsFixedView) vi.Target = dt._quavivanViewport3D.Center;
                }
                // The caller's camera values are stored in the tab's camera fields first.
                // ResetPreviousCamera is then called with dt.
                dt._Target = target;
                dt._CameraDistance = distance;
                dt._CameraAngle = cameraangle;
                dt._RotationAngle = rotationangle;
                dt._CameraPosition = cameraposition;
                DesignTabFunctions.ResetPreviousCamera(dt);

                Action CleanupOrphanPostCaps = delegate
                {
                    DesignTabFunctions.CleanupOrphanPostCaps(this, false, false, false);
                };

                // The same three cleanup actions are queued, in the same order, as in the other
                // overload.
                QueFunction("CleanupOrphanPostCaps(true, false, false)", CleanupOrphanPostCaps, this.MainWindow.FCLimit);

                Action DeleteOrphanedPosts = delegate
                {
                    DesignTabFunctions.DeleteOrphanedPosts(this, false);
                };

                QueFunction("DeleteOrphanedPosts(false)", DeleteOrphanedPosts, this.MainWindow.FCLimit);

                Action DeleteOrphanedAttachments = delegate
                {
                    DesignTabFunctions.DeleteOrphanedAttachments(this, false);
                };

                QueFunction("DeleteOrphanedAttachments", DeleteOrphanedAttachments, this.MainWindow.FCLimit);

                // With CleanFunctionsEnabled on, this overload always rebuilds the color panel,
                // with both flags true. It does not set Colored3D, so the first overload can still
                // force regeneration later.
                if (CleanFunctionsEnabled)
                {
                    DesignTabFunctions.UpdateAll3DComponents(this);

                    PopulateColorsPanel(this.KCDOpen, true, true);
                    DesignTabFunctions.FilterColorOverridePanel(this);
                }
            }
            else
            {
                DesignPanel.ClearSelected();
            }
        }

        #endregion

        #region UpdateDesignTabHeader

        /// <summary>
        /// Builds a new header TextBlock with the right-click handler attached and swaps it in for
        /// the first child of the header. Header must be a StackPanel with at least one child.
        /// Otherwise the cast throws InvalidCastException, or RemoveAt throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateDesignTabHeader(string headerText)
        {
            var tabHeader = new TextBlock { Text = headerText, VerticalAlignment = VerticalAlignment.Center };
            tabHeader.MouseRightButtonDown += HeaderTextBlock_MouseRightButtonDown;
            ((StackPanel)Header).Children.RemoveAt(0);
            ((StackPanel)Header).Children.Insert(0, tabHeader);
        }

        #endregion
        
        #region PopulateLibraryTreeViewFamilyNames

        /// <summary>
        /// Rebuilds the master or the theme family list, filtered by KCD_Data product type and
        /// system type. It fills the matching tree view with families whose XML item count for the
        /// system type is above zero. In the master tree, families whose tree item ends up with no
        /// children are dimmed.
        /// </summary>
        private void PopulateLibraryTreeViewFamilyNames(bool theme)
        {
            Dictionary<string, TreeViewItem> NoChildren = new Dictionary<string, TreeViewItem>();
            Dictionary<string, TreeViewItem> NoParents = new Dictionary<string, TreeViewItem>();

            List<string> treeViewItems = new List<string>();
            // The theme flag picks the source names, and also which dictionary is cleared and
            // filled. Both the dictionary and the tree view are rebuilt from scratch on every
            // call.
            if (!theme)
            {
                treeViewItems = ComponentDataDictionary.Instance.FamilyNames;
                _masterTreeViewItems.Clear();
            }
            else
            {
                treeViewItems = ComponentDataDictionary.Instance.ThemeFamilyNames;
                _ThemeTreeViewItems.Clear();
            }
           

            // Category lists used to filter. A family name is uppercased before lookup, so only
            // uppercase entries in these lists can match.
            List<string> freestandingFamilyNames = ComponentDataDictionary.Instance.FreestandingFamilyNames;
            List<string> fitnessFamilyNames = ComponentDataDictionary.Instance.FitnessFamilyNames;
            List<string> swingFamilyNames = ComponentDataDictionary.Instance.SwingFamilyNames;
            List<string> siteFurnishingsFamilyNames = ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames;
            string[] freeSet = freestandingFamilyNames.ToArray();
            
            // A family is added with Dictionary.Add. A name that appears twice in the source list
            // therefore throws ArgumentException, and this loop does not catch it.
            foreach (string familyName in treeViewItems)
            {
                // Example: product type "Swings" with family "Tools". "SWINGS" matches, and
                // "TOOLS" is accepted even when it is not in the swing list. The family gets a
                // tree item and the click handler for the selected list. The next three branches
                // apply the same rule with their own category lists.
                if (KCD_Data.ProductType.ToUpper() == "SWINGS" && (swingFamilyNames.Contains(familyName.ToUpper()) || familyName.ToUpper() == "TOOLS"))
                {
                    TreeViewItem tvi = new TreeViewItem { Header = familyName };
                    if (!theme)
                    {
                        tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                        _masterTreeViewItems.Add(familyName, tvi);
                    }
                    else
                    {
                        tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                        _ThemeTreeViewItems.Add(familyName, tvi);
                    }
                }
                else if (KCD_Data.ProductType.ToUpper() == "FITNESS_EQUIPMENT" && (fitnessFamilyNames.Contains(familyName.ToUpper()) || familyName.ToUpper() == "TOOLS"))
                {
                    TreeViewItem tvi = new TreeViewItem { Header = familyName };
                    if (!theme)
                    {
                        tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                        _masterTreeViewItems.Add(familyName, tvi);
                    }
                    else
                    {
                        tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                        _ThemeTreeViewItems.Add(familyName, tvi);
                    }
                }
                else if (KCD_Data.ProductType.ToUpper() == "FREESTANDING" && (freeSet.Contains(familyName.ToUpper()) || familyName.ToUpper() == "TOOLS"))
                {
                    TreeViewItem tvi = new TreeViewItem { Header = familyName };
                    if (!theme)
                    {
                        tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                        _masterTreeViewItems.Add(familyName, tvi);
                    }
                    else
                    {
                        tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                        _ThemeTreeViewItems.Add(familyName, tvi);
                    }
                }
                else if (KCD_Data.ProductType.ToUpper() == "SITE_FURNISHINGS" && (siteFurnishingsFamilyNames.Contains(familyName.ToUpper()) || familyName.ToUpper() == "TOOLS"))
                {
                    TreeViewItem tvi = new TreeViewItem { Header = familyName };
                    if (!theme)
                    {
                        tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                        _masterTreeViewItems.Add(familyName, tvi);
                    }
                    else
                    {
                        tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                        _ThemeTreeViewItems.Add(familyName, tvi);
                    }
                }

                else if (KCD_Data.ProductType.ToUpper() == "STRUCTURE")

                {
                    // Structure families are the names found in none of the four category lists.
                    // Any family in a category list is skipped.
                    if (!(freestandingFamilyNames.Contains(familyName.ToUpper())
                        || swingFamilyNames.Contains(familyName.ToUpper())
                        || fitnessFamilyNames.Contains(familyName.ToUpper())
                        || siteFurnishingsFamilyNames.Contains(familyName.ToUpper())))
                    {
                        // Names containing THEME are left out of the master list and kept only
                        // when building the theme list.
                        if (!theme && familyName.ToUpper().Contains("THEME"))
                        {
                            continue;
                        }
                        // R5 and R35 accept every structure family except those containing
                        // REVOLUTION. Example: "Revolution Decks" is skipped and "Slides" is
                        // added.
                        if ((KCD_Data.SystemType == "R5" || KCD_Data.SystemType == "R35"))
                        {
                            if (!familyName.ToUpper().Contains("REVOLUTION"))
                            {
                                TreeViewItem tvi = new TreeViewItem { Header = familyName };
                                if (!theme)
                                {
                                    tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                                    _masterTreeViewItems.Add(familyName, tvi);
                                }
                                else
                                {
                                    tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                                    _ThemeTreeViewItems.Add(familyName, tvi);
                                }
                            }
                            else continue;
                        }
                        else if (KCD_Data.SystemType == "RV5")
                        {
                            // RV5 accepts only families containing REVOLUTION or CONTOUR, plus
                            // exactly "TOOLS" and "MISC - GROUND". Any other system type besides
                            // R5, R35, RH5 and RH3 adds no structure family at all.
                            if (familyName.ToUpper().Contains("REVOLUTION") || familyName.ToUpper().Contains("CONTOUR")
                                || familyName.ToUpper() == "TOOLS" || familyName.ToUpper() == "MISC - GROUND")
                            {
                                TreeViewItem tvi = new TreeViewItem { Header = familyName };
                                if (!theme)
                                {
                                    tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                                    _masterTreeViewItems.Add(familyName, tvi);
                                }
                                else
                                {
                                    tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                                    _ThemeTreeViewItems.Add(familyName, tvi);
                                }
                            }
                            else continue;
                        }
                        else if (KCD_Data.SystemType == "RH5" || KCD_Data.SystemType == "RH3")
                        {
                            // RH5 and RH3 add every structure family that passed the category and
                            // theme filters.
                            TreeViewItem tvi = new TreeViewItem { Header = familyName };
                            if (!theme)
                            {
                                tvi.MouseLeftButtonDown += TVI_Family_MouseDown;
                                _masterTreeViewItems.Add(familyName, tvi);
                            }
                            else
                            {
                                tvi.MouseLeftButtonDown += TVI_ThemeFamily_MouseDown;
                                _ThemeTreeViewItems.Add(familyName, tvi);
                            }
                        }
                        else continue;
                    }
                    else continue;
                }
                else continue;
            }
            // The tree view is emptied and refilled from the dictionary. Only families whose XML
            // item count for the current system type is above zero are shown.
            if (!theme)
            {
                if (trvLibraryParts.Items.Count > 0) trvLibraryParts.Items.Clear();
                foreach (var item in _masterTreeViewItems)
                {
                    // Any exception while handling one family is swallowed. That family is left
                    // out or half-built, and the loop moves on to the next.
                    try
                    {
                        int count = ComponentDataDictionary.Instance.GetFamilyItemsCountFromXML(item.Key, KCD_Data.SystemType);

                        if (count > 0)
                        {
                            trvLibraryParts.Items.Add(item.Value);
                            TreeViewItem tvi = PopulateLibraryTreeItem(item.Key);

                            // A family whose populated tree item has no children is recorded here
                            // so it can be dimmed once all families are added.
                            if (tvi.Items.Count == 0)
                            {
                                if (!NoChildren.ContainsKey(item.Key))
                                    NoChildren.Add(item.Key, tvi);
                            }
                        }
                        else
                        {
                            // Families with a zero count are recorded with a null item and are not
                            // added to the tree.
                            if (!NoParents.ContainsKey(item.Key))
                                NoParents.Add(item.Key, null);
                        }
                    }
                    catch { }
                }
            }
            else
            {
                // Theme families with items are added and their children filled. No child check is
                // made here, so theme entries are never dimmed.
                if (trvLibraryThemeParts.Items.Count > 0) trvLibraryThemeParts.Items.Clear();
                foreach (var item in _ThemeTreeViewItems)
                {
                    try
                    {
                        int count = ComponentDataDictionary.Instance.GetFamilyItemsCountFromXML(item.Key, KCD_Data.SystemType);

                        if (count > 0)
                        {
                            trvLibraryThemeParts.Items.Add(item.Value);
                            PopulateLibraryThemeTreeItem(item.Key);
                        }
                    }
                    catch { }
                }
            }
            // Dimmed entries stay in the tree at half opacity and are not removed.
            if (NoChildren.Count > 0)
            {
                foreach (KeyValuePair<string, TreeViewItem> TVI in NoChildren)
                {
                    TVI.Value.Opacity = 0.5;
                }
            }

        }

        #endregion

        #region TreeView Image/Pricing methods

        /// <summary>
        /// Shows or hides price tags across the whole tree, starting from each top-level item.
        /// Every top-level entry must be a TreeViewItem, or the foreach cast throws
        /// InvalidCastException.
        /// </summary>
        private void ToggleTreeViewPricing(TreeView tree, bool showPricing)
        {
            foreach (TreeViewItem item in tree.Items)
            {
                UpdateItemPricingVisibility(item, showPricing);
            }
        }

        /// <summary>
        /// Recursive step: applies the setting to this item, then to every child at every depth. A
        /// null item stops that branch.
        /// </summary>
        private void UpdateItemPricingVisibility(TreeViewItem item, bool showPricing)
        {
            if (item == null) return;

            // In a StackPanel header, every Border child is treated as a price tag and is set to
            // Visible or Collapsed. Other header kinds are left unchanged, but their children are
            // still visited.
            if (item.Header is StackPanel panel)
            {
                foreach (var child in panel.Children)
                {
                    if (child is Border border)
                    {
                        border.Visibility = showPricing ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            foreach (TreeViewItem subItem in item.Items)
            {
                UpdateItemPricingVisibility(subItem, showPricing);
            }
        }

        /// <summary>
        /// Only top-level items that are expanded pass through to ShowItemImages. Collapsed items
        /// and non-TreeViewItem entries are skipped.
        /// </summary>
        private void ToggleTreeViewImages(TreeView tree, bool showImage)
        {
            foreach (var item in tree.Items)
            {
                TreeViewItem tvi = item as TreeViewItem;
                if (tvi != null && tvi.IsExpanded)
                {
                    ShowItemImages(tvi, showImage);
                }
            }
        }

        /// <summary>
        /// Applies ShowItemImage to every TreeViewItem in the given collection, expanded or not.
        /// Other entries are skipped.
        /// </summary>
        private void ToggleTreeViewImage(ItemCollection treeviewItems, bool showImage)
        {
            foreach (var item in treeviewItems)
            {
                TreeViewItem tvi = item as TreeViewItem;
                if (tvi != null)
                {
                    ShowItemImage(tvi, showImage);
                }
            }
        }

        #endregion
        
    }
}
