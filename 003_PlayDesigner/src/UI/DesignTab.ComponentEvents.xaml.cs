/*
 * Handles the design tab's reactions to the design panel and its own controls. These cover
 * components being added, modified or deleted, status-bar clicks, mouse-wheel zoom, height edits,
 * filler and post-cap swaps, colour edits and clearing colour overrides. A newly added component
 * may pass through several modal dialogs that rewrite its event type, custom data and box data
 * before DesignTabFunctions places it and builds its 3D counterpart. Modifications and
 * brush-tagged colour edits defer the colour count and structure refresh by storing named actions
 * in FunctionCalls through QueFunction, which drops a key already queued. Lookups between each
 * Component2D on DesignPanel and its Component3D in the viewport go through DesignTabFunctions by
 * component ID.
 */
using GraphicsHelper;
using HelixToolkit.Wpf;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Forms;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Packaging;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Each dialog below can change or replace component2d, and only the object left at the end
        /// is handed to AddComponent and Update3DComponent, so the order of event type prompt,
        /// custom data window and box window decides what gets placed.
        /// </summary>
        private void DesignPanel_OnComponentAdded(object sender, Data_Structures.Component2D component2d)
        {
            // Only an explicit false takes this branch; a null IsChecked goes to the else branch
            // like true. Event types are compared in upper case, so "Optional" and "optionalg"
            // also prompt, and any other event type is kept as it is.
            if (btnShowErrors.IsChecked == false)
            {
                if (component2d.EventType.ToUpper() == "OPTIONAL")
                {
                    // "Any" and "GroundOnly" are passed to the window for the two optional kinds;
                    // its EventType and GroundType are copied back once ShowDialog returns.
                    var err = new EventTypeWindow("Any", component2d.ComponentName, component2d.GroundType);
                    err.ShowDialog();
                    component2d.EventType = err.EventType;
                    component2d.GroundType = err.GroundType;
                }
                else if (component2d.EventType.ToUpper() == "OPTIONALG")
                {
                    var err = new EventTypeWindow("GroundOnly", component2d.ComponentName, component2d.GroundType);
                    err.ShowDialog();
                    component2d.EventType = err.EventType;
                    component2d.GroundType = err.GroundType;
                }
            }
            else
            {
                // While errors are shown no prompt appears: the component is forced to "Neutral"
                // and its GroundType is set to its own ComponentName.
                component2d.EventType = "Neutral";
                component2d.GroundType = component2d.ComponentName;
            }


            var adminUser = false;
            // Custom item windows run only when the current user name equals DevUser.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                adminUser = true;
            if (adminUser)
            {
                // An entry marked Open shows the window modally so the user can edit it; an entry
                // that is not Open shows and closes the window at once and still takes its
                // Component, so the window's own result replaces component2d without user input.
                // File names with no entry skip both branches.
                if (_MainWindow.CustomItemDictionary.ContainsKey(component2d.FileName) && _MainWindow.CustomItemDictionary[component2d.FileName].Open)
                {
                    var customItemWindow = new CustomDataWindow(component2d, _MainWindow.CustomItemDictionary);
                    customItemWindow.ShowDialog();
                    component2d = customItemWindow.Component;
                }
                else if (_MainWindow.CustomItemDictionary.ContainsKey(component2d.FileName) && !_MainWindow.CustomItemDictionary[component2d.FileName].Open)
                {
                    var customItemWindow = new CustomDataWindow(component2d, _MainWindow.CustomItemDictionary);
                    customItemWindow.Show();
                    component2d = customItemWindow.Component;
                    customItemWindow.Close();
                }
            }

            // The box window opens only for file names listed in NEPIPBOX4 or NEPIPBOX6; when it
            // leaves Comp2D null, the component keeps its existing box values.
            if (ComponentDataDictionary.Instance.NEPIPBOX4.Contains(component2d.FileName) || ComponentDataDictionary.Instance.NEPIPBOX6.Contains(component2d.FileName))
            {
                var pipBoxWindow = new PIPBoxesWindow(component2d);
                pipBoxWindow.ShowDialog();

                if (pipBoxWindow.Comp2D != null)
                {
                    component2d.NEPIPBOX4 = pipBoxWindow.Comp2D.NEPIPBOX4;
                    component2d.NEPIPBOX6 = pipBoxWindow.Comp2D.NEPIPBOX6;
                }
            }

            DesignTabFunctions.AddComponent(this, component2d);
            DesignTabFunctions.Update3DComponent(this, component2d);
            // RefreshUseZone walks every component on the panel, not only the new one. ASTM zones
            // are shown and CSA zones hidden only when the project uses the ASTM zone, the panel
            // shows ASTM and not CSA; the CSA case mirrors this. Any other combination leaves zone
            // visibility untouched.
            if (ProjectProperties.Instance.ASTMUseZone && DesignPanel.ShowASTM && !DesignPanel.ShowCSA)
            {
                RefreshUseZone(Visibility.Visible, true);
                RefreshUseZone(Visibility.Hidden, false);
            }
            else if (!ProjectProperties.Instance.ASTMUseZone && !DesignPanel.ShowASTM && DesignPanel.ShowCSA)
            {
                RefreshUseZone(Visibility.Hidden, true);
                RefreshUseZone(Visibility.Visible, false);
            }
        }

        /// <summary>
        /// Nothing happens while _Loading is set. The 3D model is updated at once, while the colour
        /// count and structure refresh are queued under fixed keys.
        /// </summary>
        private void DesignPanel_OnComponentModified(object sender, Data_Structures.Component2D component2d)
        {
            if (!_Loading)
            {
                bool loaded = true;
                if (loaded)
                {
                    DesignTabFunctions.Update3DComponent(this, component2d);
                    Action action = () =>
                    {
                        DesignTabFunctions.UpdateColorCounts(this);
                    };
                    // These keys match the ones ColorChanged uses, so modifications and colour
                    // edits share one pending slot each: while an action is queued under a key,
                    // later calls with the same key do not add another.
                    QueFunction("UpdateColorCounts", action, this.MainWindow.FCLimit);
                    Action action2 = () =>
                    {
                        DesignTabFunctions.RefreshStructure(this, false, true);
                    };
                    QueFunction("RefreshStructure(false, true)", action2, this.MainWindow.FCLimit);
                }
            }
        }

        /// <summary>
        /// Pending deferred actions keyed by a descriptive string; QueFunction adds to it, and the
        /// setter replaces the whole dictionary.
        /// </summary>
        public Dictionary<string, Action> FunctionCalls
        {
            get
            {
                return _FunctionCalls;
            }
            set
            {
                _FunctionCalls = value;
            }
        }

        /// <summary>
        /// Adds the action only when the key is absent, so the first action queued under a key
        /// stays and later ones are discarded. FunctionCalls must be non-null, or ContainsKey
        /// throws.
        /// </summary>
        public void QueFunction(string key, Action action, int limit)
        {
            if (!FunctionCalls.ContainsKey(key))
                FunctionCalls.Add(key, action);

        }
        /// <summary>
        /// The component is removed by its GUID, after which all 3D components are updated rather
        /// than just the deleted one's neighbours.
        /// </summary>
        private void DesignPanel_OnComponentDeleted(object sender, Data_Structures.Component2D component2D)
        {
            DesignTabFunctions.DeleteComponentByGUID(this, component2D.ID, false, true);
            DesignTabFunctions.UpdateAll3DComponents(this);
        }

        /// <summary>
        /// Keeps the left column at least 200 wide after a drag; a narrower drop snaps back to 200,
        /// and a double-click always resets it to exactly 200.
        /// </summary>
        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (leftSideColumnDef.Width.Value < 200)
            {
                leftSideColumnDef.Width = new GridLength(200);
            }
        }

        private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            leftSideColumnDef.Width = new GridLength(200);
        }

        /// <summary>
        /// Each status-bar count, when clicked, selects the matching set of events on the design
        /// panel.
        /// </summary>
        private void StatusGroundCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DesignPanel.SelectGroundEvents();
        }

        private void StatusElevatedCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DesignPanel.SelectElevatedEvents();
        }

        private void StatusAccessibleCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DesignPanel.SelectAccessibleEvents();
        }

        private void StatusRampAccessibleCount_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DesignPanel.SelectRampAccessibleEvents();
        }

        /// <summary>
        /// Sets all four zone visibilities of the chosen standard, ASTM when the flag is true and
        /// CSA otherwise, on every Component2D child of the panel; other children are skipped, and
        /// the other standard's zones are left as they are.
        /// </summary>
        public void RefreshUseZone(Visibility visibility, bool ASTM)
        {
            try
            {
                foreach (UIElement child in DesignPanel.Children)
                {
                    if (child is Component2D component2d)
                    {
                        if (ASTM)
                        {
                            component2d.Zone_SLZ_ASTMVisibility = visibility;
                            component2d.Zone_SWZ_ASTMVisibility = visibility;
                            component2d.Zone_UZ_ASTMVisibility = visibility;
                            component2d.Zone_CZ_ASTMVisibility = visibility;
                        }
                        else
                        {
                            component2d.Zone_SLZ_CSAVisibility = visibility;
                            component2d.Zone_SWZ_CSAVisibility = visibility;
                            component2d.Zone_CZ_CSAVisibility = visibility;
                            component2d.Zone_UZ_CSAVisibility = visibility;
                        }
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// In 3D, Shift plus the wheel rotates the camera a fixed 5 degrees per event whatever the
        /// size of Delta; without Shift, the wheel scales CameraDistance. In 2D, Zoom receives a
        /// factor and the event for position.
        /// </summary>
        public void DesignTab_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (Viewing3D)
                {
                    if (LeftShiftButtonPressed)
                    {
                        if (e.Delta > 0)
                        {
                            _quavivanViewport3D.RotateCameraByDegrees(5);
                        }
                        else
                        {
                            _quavivanViewport3D.RotateCameraByDegrees(-5);
                        }
                    }

                    else
                    {
                        double divisor = 1;
                        // Only the sign of Delta matters. For example, Delta 120 gives 120 / 120 =
                        // 1 and multiplies CameraDistance by _zoomFactor3D, while Delta -120 gives
                        // -1 and multiplies it by 1 / _zoomFactor3D. A Delta of 0 throws on the
                        // integer division, and the catch ends the handler without zooming.
                        if (e.Delta / Math.Abs(e.Delta) == 1)
                        {
                            divisor = _zoomFactor3D;
                            // In orthographic mode the camera width also moves by 10 in the same
                            // direction as the distance change.
                            if (btnCameraMode.Tag.ToString() == "Orthographic")
                                _quavivanViewport3D.CameraWidth -= 10;
                        }
                        else
                        {
                            divisor = 1 / _zoomFactor3D;
                            if (btnCameraMode.Tag.ToString() == "Orthographic")
                                _quavivanViewport3D.CameraWidth += 10;
                        }

                        _quavivanViewport3D.CameraDistance *= divisor;
                    }
                }
                else //2D 
                {
                    // The same sign test picks ZoomFactor for a positive Delta and its reciprocal
                    // otherwise.
                    double zoomFactor = e.Delta / Math.Abs(e.Delta) == 1 ? ZoomFactor : 1 / ZoomFactor;
                    Zoom(zoomFactor, e);
                }

                // Runs after either the 3D or the 2D path, but is skipped when an exception above
                // ends the handler early.
                UpdateViewDataToConsole(null, this, "DesignTab_MouseWheel", false);
            }
            catch { }
        }

        /// <summary>
        /// Returns the uniform increment that was applied. It returns 0 when nothing is selected,
        /// when the dialog result is 0, when custom per-component heights were used or when an
        /// exception occurs. For example, a Result of 6 raises every selected component by 6 and
        /// returns 6.
        /// </summary>
        public int ModifyCompHeight()
        {
            try
            {
                if (DesignPanel.SelectedComponent2DList.Count > 0)
                {
                    var changeCompHeight = new PromptCompHeightWindow(this) { SelectedComponentsList = DesignPanel.SelectedComponent2DList };
                    changeCompHeight.ShowDialog();

                    // Marking and post-marker refreshes run only when the main window has those
                    // displays turned on.
                    if (!changeCompHeight.Custom)
                    {
                        var result = changeCompHeight.Result;
                        if (result != 0)
                        {
                            AdjustSelectedComponentsHeightByIncrement((int)result);
                            if (MainWindow.ShowSpecialMarkings)
                                DesignTabFunctions.RefreshAllMarkings(this);
                            if (MainWindow.ShowPostMarkers)
                                DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                            return (int)result;
                        }
                    }
                    else
                    {
                        // In custom mode each component in ComponentsToModify gets its paired
                        // entry from NewCompHeights, and the method still falls through to return
                        // 0.
                        AdjustSelectedCompHeightByIncrement(changeCompHeight.ComponentsToModify, changeCompHeight.NewCompHeights);
                        if (MainWindow.ShowSpecialMarkings)
                            DesignTabFunctions.RefreshAllMarkings(this);
                        if (MainWindow.ShowPostMarkers)
                            DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                    }
                }
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Uses the same dialog as ModifyCompHeight but returns nothing. The uniform path also
        /// requires the dialog's own selection list to be non-empty, and the custom path requires
        /// the first ComponentsToModify entry to be non-null; an empty list throws there and shows
        /// "Error Detected".
        /// </summary>
        public void ModifyComponentHeight()
        {
            try
            {
                if (DesignPanel.SelectedComponent2DList.Count > 0)
                {
                    var changeCompHeight = new PromptCompHeightWindow(this) { SelectedComponentsList = DesignPanel.SelectedComponent2DList };
                    changeCompHeight.ShowDialog();
                    if (!changeCompHeight.Custom && changeCompHeight.SelectedComponentsList.Count > 0)
                    {
                        if (changeCompHeight.Result != 0)
                        {
                            AdjustSelectedComponentsHeightByIncrement(changeCompHeight.Result);
                            if (MainWindow.ShowSpecialMarkings)
                                DesignTabFunctions.RefreshAllMarkings(this);
                            if (MainWindow.ShowPostMarkers)
                                DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                        }
                    }
                    else if (changeCompHeight.Custom && changeCompHeight.ComponentsToModify[0] != null)
                    {
                        AdjustSelectedCompHeightByIncrement(changeCompHeight.ComponentsToModify, changeCompHeight.NewCompHeights);
                        if (MainWindow.ShowSpecialMarkings)
                            DesignTabFunctions.RefreshAllMarkings(this);
                        if (MainWindow.ShowPostMarkers)
                            DesignTabFunctions.RefreshAllPostHeightMarkers(this);
                    }
                }
            }
            catch { MessageBox.Show("Error Detected"); }
        }

        private void StatusErrorMessages_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lists only the errors the panel reports as visible.
            var errorList = new ErrorList(DesignPanel.GetVisibleErrors());
            errorList.ShowDialog();
        }

        private void StatusBudget_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The message includes the project's budget formatted as currency.
            MessageBox.Show($"You have exceeded your budget limit > {Numbers.FormatCurrency(ProjectProperties.Instance.Budget, false)}" +
                            $"\n\nYou may have to remove or substitute components to" +
                            $"\nreduce your project price." +
                            $"\n\nTo increase your budget limit," +
                            $"\nclick on Settings > Project Properties"
                            , "Budget Limit Exceeded"
                            , MessageBoxButton.OK
                            , MessageBoxImage.Warning);
                            
        }

        /// <summary>
        /// Flips the stored flag instead of reading the checkbox, so each time this handler runs
        /// the filler state reverses. The button text names the action the next toggle will
        /// perform.
        /// </summary>
        private void CbUse6InchFillers_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                FillerManager.Instance.Use6InchFillers = !FillerManager.Instance.Use6InchFillers;

                if (FillerManager.Instance.Use6InchFillers)
                {
                    DesignTabFunctions.AddAllFillers(this);
                    btnFillers.Content = "Disable 6\" Fillers";
                }
                else
                {
                    DesignTabFunctions.RemoveAll6InchFillers(this);
                    btnFillers.Content = "Enable 6\" Fillers";
                }
            }
            catch { }
        }

        /// <summary>
        /// Acts only while the design is locked, on the first component selected in the 3D
        /// viewport; an empty selection throws and the catch leaves everything unchanged.
        /// </summary>
        private void CbSwitchFiller_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (DesignLock == LockState.Locked)
                {
                    var comp2d = DesignTabFunctions.GetComponent2DFromID(this, (_quavivanViewport3D.SelectedComponents.First() as Component3D).ID);
                    // Design height and rotation are captured before the swap and written back to
                    // the component found under the same ID afterwards; its 3D model is re-boxed
                    // and a modified event is raised so that queued refreshes follow.
                    var designHeight = comp2d.DesignHeight;
                    var rotation = comp2d.Rotation;
                    var lstComps = new List<Guid> { comp2d.ID };

                    if (cbSwitchFiller.SelectedValue != null)
                    {
                        DesignPanel.SwapComponents(cbSwitchFiller.SelectedValue.ToString(), lstComps);

                        var newComp2D = DesignTabFunctions.GetComponent2DFromID(this, comp2d.ID);
                        newComp2D.DesignHeight = designHeight;
                        newComp2D.Rotation = rotation;
                        _quavivanViewport3D.BoxModel(DesignTabFunctions.GetComponent3DFromID(this, newComp2D.ID));
                        DesignPanel.InvokeComponentModified(newComp2D);
                        DesignTabFunctions.UpdateSwitchFiller(this);
                    }
                }
            }
            catch (Exception) { }
        }

        private void CmbPostCaps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 below raises this handler again, and this guard makes
            // that nested call do nothing.
            if (cmbPostCaps.SelectedIndex != -1)
            {
                // The cap's file name is found by matching the chosen description; First throws if
                // no component data has that description.
                var cmbPostCapsFileName = ComponentDataDictionary.Instance.Values.Where(cd => cd.Description == cmbPostCaps.SelectedValue.ToString()).First().FileName;
                cmbPostCaps.SelectedIndex = -1;

                IEnumerable<Guid> postCaps;
                // postCaps is a deferred query, so it is re-run against the panel children or the
                // 3D selection each time it is enumerated below: when recording overrides, during
                // the swap and while recolouring.
                if (chkAllPostCaps.IsChecked == true)
                {
                    postCaps = DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "POST CAPS").Select(child => (child as Component2D).ID);
                }
                else
                {
                    postCaps = _quavivanViewport3D.SelectedComponents.AsEnumerable().Where(modelVisual3D => modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(this, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POST CAPS").Select(modelVisual3D => (modelVisual3D as Component3D).ID);
                }

                // Records only caps that carry exactly one colour override, keyed by ID; caps with
                // none or several are not recorded. A failure for one cap is logged and the loop
                // continues.
                var CapsThatNeedOverrides = new Dictionary<Guid, string>();
                foreach (var cap in postCaps)
                {
                    try
                    {
                        var comp2d = DesignTabFunctions.GetComponent2DFromID(this, cap);
                        if (comp2d.ColorOverrides.Count == 1)
                        {
                            CapsThatNeedOverrides.Add(comp2d.ID, comp2d.ColorOverrides.First().Value);
                        }
                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
                DesignPanel.SwapComponents(cmbPostCapsFileName, postCaps);
                // Also deferred, this is evaluated after the swap and picks the swapped caps whose
                // IDs were recorded above. The recorded override value only decides which caps are
                // handled; the colour applied comes from the parent post.
                var capsToChange = DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "POST CAPS" && CapsThatNeedOverrides.Keys.Contains((child as Component2D).ID)).Select(child => child as Component2D);
                // Every swapped cap is first recoloured from the colour scheme, and the recorded
                // caps are then given their post colour in the next loop.
                foreach (var g in postCaps)
                {
                    DesignTabFunctions.RecolorComponentUsingScheme(this, DesignTabFunctions.GetComponent3DFromID(this, g), KCD_Data.ColorScheme);
                }

                foreach (var c in capsToChange)
                {
                    var c3d = DesignTabFunctions.GetComponent3DFromID(this, c.ID);
                    // The parent post is the first "POSTS" component whose AccessoryLocations list
                    // the cap's ID; the placeholder Component2D is read only when a match is
                    // found.
                    var posts = DesignPanel.Children.Cast<UIElement>().Where(child => child is Component2D && (child as Component2D).Family.ToUpper() == "POSTS").Select(child => child as Component2D);
                    var parentPost = new Component2D();
                    bool found = false;
                    foreach (var post in posts)
                    {
                        if (found)
                            break;
                        foreach (var ai in post.AccessoryLocations)
                        {
                            if (ai.AccessoryID == c.ID)
                            {
                                parentPost = post;
                                found = true;
                                break;
                            }
                        }
                    }
                    // If no post lists this cap among its accessory locations, or that post has no
                    // colour override, the cap is given an empty "Posts_" override.
                    string color = string.Empty;

                    if (found && parentPost.ColorOverrides.Count > 0)
                    {
                        color = parentPost.ColorOverrides.First().Value;
                    }
                    c.UpdateColorOverride("Posts_", color);
                    DesignTabFunctions.RecolorComponentByPrefix(this, c3d, "Posts_", color);
                }

                // The colours panel is rebuilt only outside 2D mode, while errors are redisplayed
                // in both modes.
                if (!Mode2D)
                {
                    PopulateColorsPanel(KCDOpen, true, true);
                    DesignTabFunctions.FilterColorOverridePanel(this);
                }
                Errors.Instance.DisplayErrors();
            }
        }

        private void AttachmentTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box position is used as an index into ValidThemes, so its items must
            // follow the same order; a SelectedIndex of -1 throws.
            var themeCategories = ComponentDataDictionary.Instance.ValidThemes.ToList();
            GlobalAttachmentType = themeCategories[AttachmentTypeCb.SelectedIndex];
        }

        /// <summary>
        /// Two Tag forms are handled. A List&lt;string&gt; holds the prefix at index 0 and a hex
        /// colour at index 1, and counts and structure are refreshed at once. A string Tag is the
        /// prefix alone with the colour taken from the control's background, and those refreshes
        /// are queued instead.
        /// </summary>
        private void ColorChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var control = sender as Control;
                if (control.Tag is List<string> colorInfo)
                {
                    var colorNamePrefix = colorInfo[0];
                    var hexColor = colorInfo[1];

                    // The hex string is turned into a colour, then into a named colour for this
                    // prefix; the scheme and every component using the prefix are updated with
                    // that name.
                    var colorName = ColorManager.Instance.GetColorNameFromColor(colorNamePrefix, GraphicsHelper.Converter.GetColorFromHexString(hexColor));

                    KCD_Data.ColorScheme.UpdateScheme(colorNamePrefix, colorName);
                    DesignTabFunctions.RecolorByPrefix(this, colorNamePrefix, colorName);

                    // Prefixes that form a colour pair with a face prefix also make the secondary
                    // colour visible in "ActiveColorsPanel".
                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorNamePrefix))
                    {
                        SetSecondaryPanelColorVisibility(control, "ActiveColorsPanel", colorNamePrefix, true);
                        control.Dispatcher.ToString();
                    }

                    DesignTabFunctions.UpdateColorCounts(this);
                    DesignTabFunctions.RefreshStructure(this, false, true);
                }
                else if (control.Tag is string colorNamePrefix)
                {
                    // A background that is not a SolidColorBrush gives null here; reading Color
                    // then throws, and the catch leaves the scheme unchanged.
                    var brush = control.Background as SolidColorBrush;
                    var colorName = ColorManager.Instance.GetColorNameFromColor(colorNamePrefix, brush.Color);

                    KCD_Data.ColorScheme.UpdateScheme(colorNamePrefix, colorName);
                    DesignTabFunctions.RecolorByPrefix(this, colorNamePrefix, colorName);

                    if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorNamePrefix))
                    {
                        SetSecondaryPanelColorVisibility(control, "ActiveColorsPanel", colorNamePrefix, true);
                        control.Dispatcher.ToString();
                    }

                    Action action = () =>
                    {
                        DesignTabFunctions.UpdateColorCounts(this);
                    };
                    QueFunction("UpdateColorCounts", action, this.MainWindow.FCLimit);
                    Action action2 = () =>
                    {
                        DesignTabFunctions.RefreshStructure(this, false, true);
                    };
                    QueFunction("RefreshStructure(false, true)", action2, this.MainWindow.FCLimit);
                }
            }
            catch (Exception) { }
        }

        private void ImgLibraryPart_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Re-applies visible height text only while the toggle is checked; an unchecked toggle
        /// leaves current visibility as it is.
        /// </summary>
        public void RefreshHeightFields()
        {
            if (btnToggleHeight.IsChecked == true)
                ModifyToggleTextVisibility(Visibility.Visible);
        }

        public void ChangeHeightVisibility(Visibility visibility)
        {
            try
            {
                // Only Hidden and Visible are accepted; any other value, such as Collapsed,
                // returns without touching the toggle or the components.
                if (visibility == Visibility.Hidden)
                    btnToggleHeight.IsChecked = false;
                else if (visibility == Visibility.Visible)
                    btnToggleHeight.IsChecked = true;
                else
                    return;

                ModifyToggleTextVisibility(visibility);
            }
            catch { }
        }

        /// <summary>
        /// Attachments always hide their height text, and so do components with a DesignHeight of
        /// 0; every other component takes the given visibility and is re-laid out.
        /// </summary>
        public void ModifyToggleTextVisibility(Visibility visibility)
        {
                foreach (UIElement child in DesignPanel.Children)
                {
                    if (child is Component2D lib)
                    {
                        if (lib != null)
                        {
                            if (lib.IsAttachment)
                                lib.Toggle_Text_Visibility = Visibility.Hidden;
                            else
                            {
                                if (lib.DesignHeight == 0)
                                    lib.Toggle_Text_Visibility = Visibility.Hidden;
                                else
                                    lib.Toggle_Text_Visibility = visibility;

                                lib.UpdateLayout();
                            }
                        }
                    }
                }
        }
        
        private void Toggle_Library()
        {
            // The button text holds the current mode: "T" switches to category view and shows "C",
            // and "C" switches to theme view and shows "T". Any other text changes nothing but the
            // library label. The filter is removed before either switch.
            if (ToggleLibraryBtn.Content.ToString() == "T")
            {
                ToggleLibraryBtn.Content = "C";

                RemoveFilter();

                cbLibraryCategory.Visibility = Visibility.Visible;
                SM_or_IG_Btn.Visibility = Visibility.Visible;
                cbLibraryThemeCategory.Visibility = Visibility.Hidden;
                ThemeSM_or_IG_Btn.Visibility = Visibility.Hidden;

                trvLibraryParts.Visibility = Visibility.Visible;
                trvLibraryThemeParts.Visibility = Visibility.Hidden;

                TreeViewMode = LibraryMode.Category;
            }
            else if (ToggleLibraryBtn.Content.ToString() == "C")
            {
                ToggleLibraryBtn.Content = "T";

                RemoveFilter();

                cbLibraryCategory.Visibility = Visibility.Hidden;
                cbLibraryThemeCategory.Visibility = Visibility.Visible;
                SM_or_IG_Btn.Visibility = Visibility.Hidden;
                ThemeSM_or_IG_Btn.Visibility = Visibility.Visible;

                trvLibraryParts.Visibility = Visibility.Hidden;
                trvLibraryThemeParts.Visibility = Visibility.Visible;

                TreeViewMode = LibraryMode.Theme;
            }

            DesignTabFunctions.UpdateLibraryLabel(this);
        }

        /// <summary>
        /// For each 3D component with a 2D counterpart, this clears the component's overrides, its
        /// post override colours and the overrides of its attachments, and removes its global
        /// attachment entry. It then deselects the component, refilters the panels and recolours it
        /// from the scheme.
        /// </summary>
        private void ClearDTCO(DesignTab designTab)
        {
            var goodComps = new List<Component3D>();
            foreach (Visual3D child in designTab.ViewPort3d.Children)
            {
                if (child is Component3D)
                {
                    var comp3d = child as Component3D;

                    if (comp3d == null)
                        continue;
                    try
                    {
                        var comp2d = DesignTabFunctions.GetComponent2DFromID(designTab, comp3d.ID);
                        if (comp2d != null)
                        {
                            comp2d.ColorOverrides.Clear();

                            if (comp2d.PostLocations.Count > 0)
                            {
                                foreach (PostInformation pi in comp2d.PostLocations)
                                    pi.PostOverrideColor = string.Empty;
                            }

                            if (comp2d.HasAttachments)
                            {
                                foreach (AttachmentPoint attPoint in comp2d.AttachmentPoints)
                                {
                                    var attComp = DesignTabFunctions.GetComponent2DFromID(designTab, attPoint.ID);
                                    if (attComp != null)
                                        attComp.ColorOverrides.Clear();
                                }
                                designTab.GlobalAttachmentColorOverrides.Remove(comp2d.ID);
                            }
                            comp2d.IsSelected = false;
                            DesignTabFunctions.FilterColorOverridePanel(designTab);

                            FilterColorPanelByComponent(true);
                            // Colour panel filtering and recolouring use this tab, while the
                            // lookups above use the designTab argument.
                            DesignTabFunctions.RecolorComponentUsingScheme(this, comp3d, KCD_Data.ColorScheme);
                            goodComps.Add(comp3d);
                        }
                    }
                    catch (Exception) { }
                }
            }

            // Only components reset without an exception are dropped from
            // ComponentsWithColorOverrides; any that threw keep their entry, which keeps the clear
            // button enabled.
            foreach (var c3d in goodComps)
            {
                designTab.ComponentsWithColorOverrides.Remove(c3d);
            }


            if (designTab.ComponentsWithColorOverrides.Count == 0)
            {
                Button_ClearDesignTab.IsEnabled = false;
                Button_ClearDesignTab.Opacity = 0.3;
            }
            else
            {
                Button_ClearDesignTab.IsEnabled = true;
                Button_ClearDesignTab.Opacity = 1;
            }
        }


        public void ClearDTColorOverrides(DesignTab designTab, bool askPermission)
        {
            try
            {
                // The override count is refreshed first so the check below sees the current state.
                // Global attachment overrides are replaced before the prompt, so they are emptied
                // even when the user answers No or no overrides are counted.
                DesignTabFunctions.RefreshDesignTabColorOverrideCount(designTab);
                designTab.GlobalAttachmentColorOverrides = new Dictionary<Guid, Dictionary<string, string>>();

                if (designTab.ComponentsWithColorOverrides.Count > 0)
                {
                    if (askPermission)
                    {

                        MessageBoxResult result = MessageBox.Show("Are you sure you wish to clear all color overrides?",
                            "Clear All Color Overrides",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

                        if (result == MessageBoxResult.Yes)
                        {
                            ClearDTCO(designTab);
                        }
                    }
                    else
                    {
                        ClearDTCO(designTab);
                    }
                }

                // Colour counts, structure and the colour warning are refreshed in every case,
                // including a No answer.
                DesignTabFunctions.UpdateColorCounts(designTab);
                DesignTabFunctions.RefreshStructure(designTab, false, true);
                ColorWarning(designTab, false, true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
