/*
 * Drives the design tab's navigation buttons: zoom, tilt and pan of the 3D site viewport,
 * scrolling or nudging in the 2D design panel, saving camera views, the library filter, the
 * drawing tool, the data refresh and launching an external sketch tool. Each 3D handler that acts
 * changes the viewport camera and then calls UpdateViewDataToConsole. That method reads the
 * viewport, main window and display data back into the tab's diagnostic text boxes and, on
 * request, prints them to the console. Public handlers act only when a RepeatButton's Tag holds a
 * DesignTab, while the private Btn_ handlers use this tab's own viewport. The 2D arrows share the
 * left-shift state: unshifted they scroll, and shifted they pass a numeric keypad key to
 * MoveComponentByKey.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using MessageBox = System.Windows.MessageBox;

namespace PlayDesigner.UI {
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged {

        #region 3D ViewPort Buttons
        // We Need to load the current view data or the data is a view button has been pressed to the console.
        private void UpdateViewDataToConsole(DataViewPort3D data, DesignTab dt, string functionName, bool showInConsole = false) {
            // Model size comes from the viewport extents including ground: X gives width, Z gives
            // length, and Y plus ExtentsModelsCorrection gives height, each rounded to whole
            // units.
            SiteViewport3D viewport = dt._quavivanViewport3D;
            Rect3D extents = viewport.ExtentsWithGround;
            double modelWidth = Math.Round(extents.SizeX, 0);
            double modelLength = Math.Round(extents.SizeZ, 0);
            double modelHeight = Math.Round(extents.SizeY + viewport.ExtentsModelsCorrection, 0);

            // Main window size uses the rendered ActualWidth and ActualHeight, which can differ
            // from the Width and Height used for the Normal-state text boxes further down.
            double mainWindowWidth = Math.Round(_MainWindow.ActualWidth, 0);
            double mainWindowHeight = Math.Round(_MainWindow.ActualHeight, 0);
            // The coefficient is the window aspect ratio to four places, so a 1600 by 900 window
            // gives 1.7778.
            double coeffecient = Math.Round(_MainWindow.ActualWidth / _MainWindow.ActualHeight, 4);

            // Snapshot of the current camera and size values; the text boxes below read model
            // sizes and CameraDistance from it, while g, ad, r and ZDistance can only come from
            // the caller's data.
            DataViewPort3D d = new DataViewPort3D() {
                mW = mainWindowWidth,
                mH = mainWindowHeight,
                mCoeffecient = coeffecient,
                modelWidth = modelWidth,
                modelLength = modelLength,
                modelHeight = modelHeight,
                ViewportRotationAngle = viewport.RotationAngle,
                CameraPosition = viewport.CameraPosition,
                CameraDistance = viewport.CameraDistance,
                CameraAngle = viewport.CameraAngle,
                CameraWidth = viewport.CameraWidth,
                Target = viewport.Target,
                ViewportWidth = viewport.ActualWidth,
                ViewportHeight = viewport.ActualHeight
            };

            // Only a caller-supplied object provides g, ad, r and ZDistance; every handler in this
            // file passes null, so those fields keep whatever the new object starts with.
            if (data != null) {
                d.g = data.g;
                d.ad = data.ad;
                d.r = data.r;
                d.ZDistance = data.ZDistance;
            }

            // When no display data is found, DPI stays at 1 and the maximized branch below is
            // skipped.
            DisplayHWClass d1 = GetDisplayData(this);

            // Calculate DPI
            double dpi = 1;
            if (d1 != null) {
                dpi = d1.DPI;
            } // if

            // The DPI factor is shown as a percentage, so a factor of 1.25 displays as 125.
            mDPITb.Text = $"{dpi * 100}";

            double windowWidth = 0d;
            double windowHeight = 0d;

            // A normal window reports its size less 10 on each axis. A maximized one uses the
            // screen resolution with 50 taken off the height, so 1920 by 1080 shows as 1920 by
            // 1030. Any other state, or maximized without display data, leaves both at 0.
            if (_MainWindow.WindowState == WindowState.Normal) {
                windowWidth = Math.Round(dt.MainWindow.Width - 10, 0);
                windowHeight = Math.Round(dt.MainWindow.Height - 10, 0);
                dt.mWidthTb.Text = windowWidth.ToString();
                dt.mHeightTb.Text = windowHeight.ToString();
            } else if (_MainWindow.WindowState == WindowState.Maximized && d1 != null) {
                windowWidth = Math.Round(d1.Resolution.X, 0);
                windowHeight = Math.Round(d1.Resolution.Y - 50, 0);
                dt.mWidthTb.Text = windowWidth.ToString();
                dt.mHeightTb.Text = windowHeight.ToString();
            }

            //
            // Window Dimensions
            //
            mWidthTb.Text = windowWidth.ToString();
            mHeightTb.Text = windowHeight.ToString();

            // View size is the viewport's rendered size and is shown unrounded, unlike the window
            // and model figures.
            double viewWidth = viewport.ActualWidth;
            double viewHeight = viewport.ActualHeight;

            //
            // View Dimensions
            //
            dt.vWidthTb.Text = viewWidth.ToString();
            dt.vHeightTb.Text = viewHeight.ToString();

            //
            // Container Data
            //
            double mWidth = Math.Round(d.modelWidth, 0);
            double mLength = Math.Round(d.modelLength, 0);
            double mHeight = Math.Round(d.modelHeight, 0);

            //
            // Container Dimensions
            //
            cWidthTb.Text = mWidth.ToString();
            cLengthTb.Text = mLength.ToString();
            cHeightTb.Text = mHeight.ToString();

            //
            // Rotation Angle
            //
            double rotationAngle = Math.Round(viewport.RotationAngle, 0);
            // ad keeps four decimal places, while r, the rotation angle and the camera distance
            // are rounded to whole numbers.
            double angle = Math.Round(d.ad, 4);
            double camDist = Math.Round(d.r, 0);
            double cameraDistance = Math.Round(d.CameraDistance, 0);

            //
            // Rotation Angle
            //
            RotationAngleTb.Text = rotationAngle.ToString();

            // g and ad are written only when positive, so a zero or negative value leaves the
            // previous text in the box; r is always written.
            if (d.g > 0) gTb.Text = d.g.ToString();
            if (d.ad > 0) adTb.Text = angle.ToString();
            rTb.Text = camDist.ToString();

            //
            // Camera Position
            //
            double cpx = Math.Round(viewport.CameraPosition.X, 2);
            double cpy = Math.Round(viewport.CameraPosition.Y, 2);
            double cpz = Math.Round(viewport.CameraPosition.Z, 2);

            cpxTb.Text = cpx.ToString();
            cpyTb.Text = cpy.ToString();
            cpzTb.Text = cpz.ToString();

            //
            // Camera Target
            //
            double ctx = Math.Round(viewport.Target.X, 2);
            double cty = Math.Round(viewport.Target.Y, 2);
            double ctz = Math.Round(viewport.Target.Z, 2);

            ctxTb.Text = ctx.ToString();
            ctyTb.Text = cty.ToString();
            ctzTb.Text = ctz.ToString();

            //
            // Camera Center
            //
            double cx = Math.Round(viewport.Center.X, 2);
            double cy = Math.Round(viewport.Center.Y, 2);
            double cz = Math.Round(viewport.Center.Z, 2);

            vcxTb.Text = cx.ToString();
            vcyTb.Text = cy.ToString();
            vczTb.Text = cz.ToString();

            // ZDistance is written only when its rounded value is positive, whereas CameraDistance
            // is always shown.
            double zdCamDist = Math.Round(d.ZDistance, 0);

            // Camera Distance
            CameraDistanceTb.Text = cameraDistance.ToString();
            if (zdCamDist > 0) zdTb.Text = zdCamDist.ToString();

            //
            // Camera Angle
            //
            double ca = Math.Round(viewport.CameraAngle, 0);

            dt.CameraAngleTb.Text = ca.ToString();

            //
            // Display Data To Console Window
            //
            double mW = Math.Round(viewport.CameraWidth, 0);

            // Console output is opt-in; every caller here passes false, so normally only the text
            // boxes are refreshed.
            if (showInConsole) {
                Console.WriteLine($"DesignTab {functionName}");
                Console.WriteLine($"- - - - - - - - - - - - - - - - - - - - - - - - - - - - -");
                Console.WriteLine($"MainWin Width\t[{windowWidth}], Height[{windowHeight}]");
                Console.WriteLine($"Viewport Width\t[{viewWidth}], Height[{viewHeight}]");
                Console.WriteLine($"3D Model Width\t[{mWidth}], Length[{mLength}], Height[{mHeight}]");
                Console.WriteLine($"Rotation Angle\t[{rotationAngle}] G[{d.g}] ad[{angle}]");
                Console.WriteLine($"Camera Position\t[{cpx}, {cpy}, {cpz}]");
                Console.WriteLine($"Camera Target\t[{ctx}, {cty}, {ctz}]");
                Console.WriteLine($"Center\t\t\t[{cx}, {cy}, {cz}]");
                Console.WriteLine($"Camera Distance\t[{cameraDistance}], ZDistance[{zdCamDist}]");
                Console.WriteLine($"Camera Angle\t[{ca}]");
                Console.WriteLine($"Camera Width\t[{mW}]");
                Console.WriteLine($"- - - - - - - - - - - - - - - - - - - - - - - - - - - - -");
            }
        } // UpdateViewDataToConsole

        /// <summary>
        /// Acts only for a RepeatButton whose Tag is a DesignTab; any other sender does nothing.
        /// The tagged tab's distance is multiplied by _zoomFactor3D and its CameraWidth is narrowed
        /// by 20.
        /// </summary>
        public void ZoomIn3DClick(object sender, RoutedEventArgs e) {
            if (sender is RepeatButton b && b.Tag != null && b.Tag is DesignTab dt) {
                dt._quavivanViewport3D.CameraDistance *= _zoomFactor3D;
                dt._quavivanViewport3D.CameraWidth -= 20;
                UpdateViewDataToConsole(null, this, "ZoomIn3DClick", false);
            } // if
        } // ZoomIn3DClick

        /// <summary>
        /// Same zoom step as ZoomIn3DClick, applied to this tab's own viewport without a Tag check.
        /// </summary>
        private void Btn_ZoomIn3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.CameraDistance *= _zoomFactor3D;
            _quavivanViewport3D.CameraWidth -= 20;
            UpdateViewDataToConsole(null, this, "Btn_ZoomIn3DClick", false);
        } // Btn_ZoomIn3DClick

        /// <summary>
        /// Divides by the same factor and widens by 20, so one zoom in followed by one zoom out
        /// restores both distance and width.
        /// </summary>
        public void ZoomOut3DClick(object sender, RoutedEventArgs e) {
            if (sender is RepeatButton b && b.Tag != null && b.Tag is DesignTab dt) {
                dt._quavivanViewport3D.CameraDistance /= _zoomFactor3D;
                dt._quavivanViewport3D.CameraWidth += 20;
                UpdateViewDataToConsole(null, this, "ZoomOut3DClick", false);
            } // if
        } // ZoomOut3DClick

        /// <summary>
        /// Untagged counterpart of ZoomOut3DClick, acting on this tab's viewport.
        /// </summary>
        private void Btn_ZoomOut3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.CameraDistance /= _zoomFactor3D;
            _quavivanViewport3D.CameraWidth += 20;
            UpdateViewDataToConsole(null, this, "Btn_ZoomOut3DClick", false);
        } // Btn_ZoomOut3DClick

        /// <summary>
        /// Camera reset is delegated to DesignTabFunctions.ResetCamera; the event is marked handled
        /// before the text boxes are refreshed.
        /// </summary>
        private void Btn_ResetViewClick(object sender, RoutedEventArgs e) {
            DesignTabFunctions.ResetCamera(this);
            e.Handled = true;
            UpdateViewDataToConsole(null, this, "Btn_ResetViewClick", false);
        } // Btn_ResetViewClick

        /// <summary>
        /// Tilts up in steps of 5, capped at 89, and both camera types use the same rule. The angle
        /// is rounded first, so 83.7 becomes 84 and then 89. An angle of 84.6 rounds to 85, and
        /// since 90 exceeds the cap, the angle is left unchanged and unrounded.
        /// </summary>
        private void Btn_CameraUpClick(object sender, RoutedEventArgs e) {
            if (_quavivanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective) {
                if (Math.Round(_quavivanViewport3D.CameraAngle, 0) + 5 <= 89) {
                    _quavivanViewport3D.CameraAngle = Math.Round(_quavivanViewport3D.CameraAngle, 0);
                    _quavivanViewport3D.CameraAngle += 5;
                }
                e.Handled = true;
                UpdateViewDataToConsole(null, this, "Btn_CameraUpClick", false);
            } else {
                if (Math.Round(_quavivanViewport3D.CameraAngle, 0) + 5 <= 89) {
                    _quavivanViewport3D.CameraAngle = Math.Round(_quavivanViewport3D.CameraAngle, 0);
                    _quavivanViewport3D.CameraAngle += 5;
                }
                e.Handled = true;
                UpdateViewDataToConsole(null, this, "Btn_CameraUpClick",false );
            } // if
        } // Btn_CameraUpClick

        /// <summary>
        /// Tag-checked version of Btn_CameraUpClick, applying the same rounded 5-step rule and 89
        /// cap to the tagged tab's viewport.
        /// </summary>
        public void CameraUpBtn_Click(object sender, RoutedEventArgs e) {
            if (sender is RepeatButton b && b.Tag != null && b.Tag is DesignTab dt) {
                if (_quavivanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective) {
                    if (Math.Round(dt._quavivanViewport3D.CameraAngle, 0) + 5 <= 89) {
                        dt._quavivanViewport3D.CameraAngle = Math.Round(dt._quavivanViewport3D.CameraAngle, 0);
                        dt._quavivanViewport3D.CameraAngle += 5;
                    }
                    e.Handled = true;
                    UpdateViewDataToConsole(null, this, "CameraUpBtn_Click", false);
                } else {
                    if (Math.Round(dt._quavivanViewport3D.CameraAngle, 0) + 5 <= 89) {
                        dt._quavivanViewport3D.CameraAngle = Math.Round(dt._quavivanViewport3D.CameraAngle, 0);
                        dt._quavivanViewport3D.CameraAngle += 5;
                    }
                    e.Handled = true;
                    UpdateViewDataToConsole(null, this, "CameraUpBtn_Click", false);
                } // if
            }// if
        } // CameraUpBtn_Click

        /// <summary>
        /// Tilts down in steps of 5. Perspective cameras stop at 1: 5.6 rounds to 6 and drops to 1,
        /// but 5.4 rounds to 5, and since 0 is below that floor nothing changes. Other camera types
        /// may reach 0, and a step that would go below it, as from 4, clamps to 0.
        /// </summary>
        private void Btn_CameraDownClick(object sender, RoutedEventArgs e) {
            if (_quavivanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective) {
                if (Math.Round(_quavivanViewport3D.CameraAngle, 0) - 5 >= 1) {
                    _quavivanViewport3D.CameraAngle = Math.Round(_quavivanViewport3D.CameraAngle, 0);
                    _quavivanViewport3D.CameraAngle -= 5;
                }
                e.Handled = true;
                UpdateViewDataToConsole(null, this, "Btn_CameraDownClick", false);
            } else {
                if (Math.Round(_quavivanViewport3D.CameraAngle, 0) - 5 >= 0) {
                    _quavivanViewport3D.CameraAngle = Math.Round(_quavivanViewport3D.CameraAngle, 0);
                    _quavivanViewport3D.CameraAngle -= 5;
                } else if (Math.Round(_quavivanViewport3D.CameraAngle, 0) - 5 <= 0) {
                    _quavivanViewport3D.CameraAngle = 0;
                }
                e.Handled = true;
                UpdateViewDataToConsole(null, this, "Btn_CameraDownClick", false);
            } // if
        } // Btn_CameraDownClick

        /// <summary>
        /// Tag-checked counterpart of Btn_CameraDownClick, with the same floors of 1 for
        /// perspective and 0 otherwise, acting on the tagged tab's viewport.
        /// </summary>
        public void CameraDownBtn_Click(object sender, RoutedEventArgs e) {
            if (sender is RepeatButton b && b.Tag != null && b.Tag is DesignTab dt) {
                if (dt._quavivanViewport3D.CameraType == ViewInformation.CameraEnum.Perspective) {
                    if (Math.Round(dt._quavivanViewport3D.CameraAngle, 0) - 5 >= 1) {
                        dt._quavivanViewport3D.CameraAngle = Math.Round(dt._quavivanViewport3D.CameraAngle, 0);
                        dt._quavivanViewport3D.CameraAngle -= 5;
                    }
                    e.Handled = true;
                    UpdateViewDataToConsole(null, this, "CameraDownBtn_Click", false);
                } else {
                    if (Math.Round(dt._quavivanViewport3D.CameraAngle, 0) - 5 >= 0) {
                        dt._quavivanViewport3D.CameraAngle = Math.Round(dt._quavivanViewport3D.CameraAngle, 0);
                        dt._quavivanViewport3D.CameraAngle -= 5;
                    } else if (Math.Round(dt._quavivanViewport3D.CameraAngle, 0) - 5 <= 0) {
                        dt._quavivanViewport3D.CameraAngle = 0;
                    }
                    e.Handled = true;
                    UpdateViewDataToConsole(null, this, "CameraDownBtn_Click", false);
                } // if 
            } // if
        } // CameraDownBtn_Click

        /// <summary>
        /// Pans take a signed unit step: negative moves left and positive moves right.
        /// </summary>
        private void Btn_PanLeft3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.PanCameraHorizontal(-1d);
            e.Handled = true;
            UpdateViewDataToConsole(null, this, "Btn_PanLeft3DClick", false);
        }

        private void Btn_PanRight3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.PanCameraHorizontal(1d);
            e.Handled = true;
            UpdateViewDataToConsole(null, this, "Btn_PanRight3DClick", false);
        }

        /// <summary>
        /// For vertical pans, positive moves up and negative moves down.
        /// </summary>
        private void Btn_PanUp3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.PanCameraVertical(1d);
            e.Handled = true;
            UpdateViewDataToConsole(null, this, "Btn_PanUp3DClick", false);
        }

        private void Btn_PanDown3DClick(object sender, RoutedEventArgs e) {
            _quavivanViewport3D.PanCameraVertical(-1d);
            e.Handled = true;
            UpdateViewDataToConsole(null, this, "Btn_PanDown3DClick", false);
        }
        #endregion

        #region 2D Design Scroller Buttons
        /// <summary>
        /// Without left shift the arrow scrolls the 2D panel by one line; with it held, NumPad6
        /// goes to MoveComponentByKey for this left button.
        /// </summary>
        private void Btn_PanLeft2DClick(object sender, RoutedEventArgs e) {
            if (!LeftShiftButtonPressed) Scroller.LineLeft();
            else {
                MoveComponentByKey(System.Windows.Input.Key.NumPad6);
            }
        } // Btn_PanLeft2DClick

        /// <summary>
        /// Shifted right press sends NumPad4 to MoveComponentByKey.
        /// </summary>
        private void Btn_PanRight2DClick(object sender, RoutedEventArgs e) {
            if (!LeftShiftButtonPressed) Scroller.LineRight();
            else {
                MoveComponentByKey(System.Windows.Input.Key.NumPad4);
            }
        } // Btn_PanRight2DClick

        /// <summary>
        /// Shifted up press sends NumPad2 to MoveComponentByKey.
        /// </summary>
        private void Btn_PanUp2DClick(object sender, RoutedEventArgs e) {
            if (!LeftShiftButtonPressed) Scroller.LineUp();
            else {
                MoveComponentByKey(System.Windows.Input.Key.NumPad2);
            }
        } // Btn_PanUp2DClick

        /// <summary>
        /// Shifted down press sends NumPad8 to MoveComponentByKey.
        /// </summary>
        private void Btn_PanDown2DClick(object sender, RoutedEventArgs e) {
            if (!LeftShiftButtonPressed) Scroller.LineDown();
            else {
                MoveComponentByKey(System.Windows.Input.Key.NumPad8);
            }
        } // Btn_PanDown2DClick
        #endregion

        /// <summary>
        /// Camera values are captured once at click time and reused for both the preview object and
        /// the saved one, so the stored view matches the camera as it was when the button was
        /// pressed.
        /// </summary>
        public void Btn_SaveCurrentViewClick(object sender, RoutedEventArgs e) {
            Point3D target = _quavivanViewport3D.Target;
            Point3D cameraPosition = _quavivanViewport3D.CameraPosition;
            double cameraDistance = _quavivanViewport3D.CameraDistance;
            double cameraAngle = _quavivanViewport3D.CameraAngle;
            double rotationAngle = _quavivanViewport3D.RotationAngle;
            double cameraWidth = _quavivanViewport3D.CameraWidth;
            ViewInformation.CameraEnum cameraType = _quavivanViewport3D.CameraType;

            // A placeholder view named temp is passed to the naming dialog together with the
            // existing view list.
            ViewInformation newData = new ViewInformation("temp", false, target, cameraPosition, cameraDistance, cameraAngle,
                rotationAngle, cameraWidth, cameraType, true);

            ViewNameWindow viewNameWindow = new ViewNameWindow(_viewList, newData);
            viewNameWindow.ShowDialog();
            // Only a confirmed dialog adds a view. The entry is rebuilt with the chosen name,
            // appended to _viewList and acknowledged with a three-tone beep.
            if (viewNameWindow.Result) {
                string viewName = viewNameWindow.NewViewName();
                ViewInformation newViewData = new ViewInformation(viewName, false, target, cameraPosition, cameraDistance, cameraAngle,
                    rotationAngle, cameraWidth, cameraType, true);
                _viewList.Add(newViewData);
                Utilities.Utilities.TripleBeep(1400, 1200, 1300);
            } // if result
        } // Btn_SaveCurrentViewClick

        #region Library Filter
        /// <summary>
        /// The Enter key and a click both route to ToggleFilter, so pressing apply twice toggles
        /// the filter off again; a separate button removes it outright.
        /// </summary>
        private void BtnApplyLibraryFilter_Enter() {
            ToggleFilter();
        } // BtnApplyLibraryFilter_Enter

        private void BtnApplyLibraryFilter_Click(object sender, RoutedEventArgs e) {
            ToggleFilter();
        } // BtnApplyLibraryFilter_Click

        private void BtnRemoveLibraryFilter_Click(object sender, RoutedEventArgs e) {
            RemoveFilter();
        } // BtnRemoveLibraryFilter_Click
        #endregion

        #region 2D Design Drawings
        /// <summary>
        /// The checked state selects between two entries of _tools: index 2 when checked and index
        /// 0 when not.
        /// </summary>
        private void Btn_SetTool_Click(object sender, RoutedEventArgs e) {
            try {
                // Here we convert the sender object to a ToggleButton object.
                // Then we check the IsChecked value of the ToggleButton.
                if ((sender as ToggleButton).IsChecked.Value) {
                    DesignPanel.CurrentTool = _tools[2];
                } else {
                    DesignPanel.CurrentTool = _tools[0];
                } // if 
            } catch (Exception) {
                // Any exception leads here and clears the current tool. Causes include a sender
                // that is not a ToggleButton, a null IsChecked, or a _tools list too short for the
                // index.
                DesignPanel.CurrentTool = null;
            } // try catch
        } // Btn_SetTool_Click
        #endregion

        private void BtnRefresh_Click(object sender, RoutedEventArgs e) {
            // Left shift turns Refresh into a library-only reload, repopulating the tree view with
            // false and then with true.
            if (LeftShiftButtonPressed) {
                PopulateLibraryTreeViewFamilyNames(false);
                PopulateLibraryTreeViewFamilyNames(true);
            } else {

                // The KCDToDWG flag and its separator and menu item follow the database state on
                // each full refresh; the flag is cleared only when the state is inactive.
                bool IsKCDToDWGActive = SQL_Quavivan.KCDToDWGActive();
                if (!IsKCDToDWGActive) {
                    PDU.Instance.KCDDWG = false;
                    _MainWindow.KCDToDWGSep.Visibility = Visibility.Collapsed;
                    _MainWindow.ConvertKCDtoDWG.Visibility = Visibility.Collapsed;
                } else {
                    _MainWindow.KCDToDWGSep.Visibility = Visibility.Visible;
                    _MainWindow.ConvertKCDtoDWG.Visibility = Visibility.Visible;
                }

                // Lines are removed before the version lookup, so they are already gone if the
                // lookup fails and the method returns early.
                RemoveLinesFromDesignPanel();
                // The application name is stored encrypted and decrypted with the configured salt
                // before the lookup.
                string appName = Utilities.Security.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", this.MainWindow.PlayDesignerConfigSettings.Salt);
                var version = SQL_Quavivan.GetPlayDesignerApplicationData(appName);

                // This asks once more if the application data comes back null. If it is still null,
                // the user is told, the version data already loaded is kept and the refresh stops.
                // The Points check below reads from the result, so it must not be null there.
                if (version == null) {
                    Utilities.Utilities.ThreadDelay();
                    version = SQL_Quavivan.GetPlayDesignerApplicationData(appName);
                }
                if (version == null) {
                    MessageBox.Show("Unable to get PlayDesigner version data. Please try Refresh again.", "Version Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                this.MainWindow.PlayDesignerVersion = version;

                // Points is compared after ToUpper, so on, On and ON all enable ShowPoints, and
                // any other value disables it.
                if (this.MainWindow.PlayDesignerVersion.Points.ToUpper() == "ON")
                    PDU.Instance.ShowPoints = true;
                else
                    PDU.Instance.ShowPoints = false;

                // Quote items are reloaded before the currently selected project is refreshed.
                _MainWindow.GetQuoteItemsData(true);
                DesignTabFunctions.RefreshData(_MainWindow, false, true); // Reload the currently selected project
            } // if
        } // BtnRefresh_Click

        private void BtnSketchCanvas_Click(object sender, RoutedEventArgs e) {
            // The sketch executable is expected in the binaries folder. When the file is missing,
            // the user gets a message instead of a launch attempt.
            string sketchCanvasExe = PDU.Instance.BinariesPath + @"\SketchCanvas.exe";
            if (File.Exists(sketchCanvasExe))
                Utilities.Utilities.Run(sketchCanvasExe, "", false);
            else
                MessageBox.Show("Cannot find the SketchCanvas application in your PlayDesigner folder. " +
                    "Please contact the Quavivan IT Department to resolve this issue.");
        } // BtnSketchCanvas_Click
    }// DesignTab
}
