/*
 * Fills the right-click menu's info text and developer panel with a component's geometry,
 * transform, compliance, mate-point, attachment and design-height data, and handles the menu's
 * lock, pan, link and dialog buttons. Most methods read the menu's _component2D field and the
 * owning _DesignTab, then write formatted strings into named controls or into fields such as
 * InfoButtonData, _MatePointsList and _MatePointsCount. Click handlers later show those fields, so
 * MateBtn_Click only has content after GetMatePointsInfo has stored the count and list.
 * ToggleSpecialMarks shows or hides the developer panel depending on DevStack's current visibility
 * and resizes the window from the column widths to fit. Lock handling greys controls by lowering
 * their opacity as well as disabling them or turning off hit testing.
 */
using MathHelper;
using Newtonsoft.Json;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PlayDesigner.UI
{
    public partial class RightClickMenu : Window
    {
        #region Dev Stuff Functions

        /// <summary>
        /// Stores the multi-line info text in InfoButtonData rather than returning it, so callers
        /// read the field afterwards; postIds is a preformatted block supplied by the caller.
        /// </summary>
        private void PopulateInfoButton( Component2D component2D, string overrideColorString, string postIds)
        {
            // Coordinates and sizes are rounded to 5 decimals, so a CanvasTopLeft of (12.3456789,
            // 4.0) prints as "12.34568, 4"; the blank lines after Revision and after the size
            // group split the text into sections.
            InfoButtonData = string.Format("Name = {0}\n", component2D.ComponentName)
                            + string.Format("ID = {0}\n", component2D.ID.ToString())
                            + string.Format("Revision: {0}\n\n", _Revision)
                            + string.Format("Canvas TopLeft = {0}, {1}\n", Math.Round(component2D.CanvasTopLeft.X, 5), Math.Round(component2D.CanvasTopLeft.Y, 5))
                            + string.Format("Canvas Width x Height = {0}, {1}\n\n", Math.Round(component2D.ActualWidth, 5), Math.Round(component2D.ActualHeight, 5))
                            + string.Format("Position = {0}, {1}\n", Math.Round(component2D.Position.X, 5), Math.Round(component2D.Position.Y, 5))
                            + string.Format("InsertionPoint = {0}, {1}\n", Math.Round(component2D.InsertionPoint.X, 5), Math.Round(component2D.InsertionPoint.Y, 5));

            //Mate Points data from the component
            if (_component2D.MatePoints.Count > 0)
            {
                // Mate points are labelled from MP1 upward in the order the MatePoints collection
                // enumerates them.
                int point_x = 1;
                foreach (MatePoint matePoint in _component2D.MatePoints)
                {
                    // Each mate point adds one line, e.g. a point at (3.1415926, 0) with point_x 2
                    // gives "MP2 = 3.14159,0".
                    InfoButtonData += string.Format("MP{0} = {1},{2}\n", point_x, Math.Round(matePoint.Point.X, 5), Math.Round(matePoint.Point.Y, 5));
                    point_x++;
                }
            }

            // The rotation block starts with a newline so it is separated from the mate-point
            // lines, or from the InsertionPoint line when there are none; SnapAngle is rounded to
            // 2 places while Rotation prints unrounded.
            InfoButtonData += string.Format("\nRotation = {0}°\n", component2D.Rotation)
                            + string.Format("Snap Angle = {0}°\n", Math.Round(component2D.SnapAngle, 2)) //SNAP_ANGLe -- rotation using snapped control
                            + string.Format("Render Transform = {0}\n", component2D.RenderTransform.ToString())
                            + string.Format("Render Transform Origin = {0}\n", component2D.RenderTransformOrigin) // RENDER_TRANSFORM_ORIGIN
                            + string.Format("Layout Transform = {0}\n", component2D.LayoutTransform) //RENDER_TRANSFORM -- Scale up effect only
                            + string.Format("Override Colors = {0}\n\n", overrideColorString) //OVERRIDE COLORS
                            + string.Format("Compliance Organization = {0}\n", component2D.ComplianceOrg)
                            + string.Format("Compliance Standard = {0}", component2D.ComplianceStd);

            // postIds is appended verbatim right after the compliance standard, which has no
            // trailing newline, so any line break before the IDs must come from the string passed
            // in.
            InfoButtonData += postIds;
        }

        /// <summary>
        /// Builds the same text as PopulateInfoButton, with the same rounding and sections, but
        /// returns it through a local instead of setting the field, and adds no post IDs.
        /// </summary>
        private string RepInfoButtonText(Component2D component2D, string overrideColorString)
        {
            // This local hides the InfoButtonData field, so calling this method leaves the stored
            // info text unchanged.
            string InfoButtonData = string.Format("Name = {0}\n", component2D.ComponentName)
                           + string.Format("ID = {0}\n", component2D.ID.ToString())
                           + string.Format("Revision: {0}\n\n", _Revision)
                           + string.Format("Canvas TopLeft = {0}, {1}\n", Math.Round(component2D.CanvasTopLeft.X, 5), Math.Round(component2D.CanvasTopLeft.Y, 5))
                           + string.Format("Canvas Width x Height = {0}, {1}\n\n", Math.Round(component2D.ActualWidth, 5), Math.Round(component2D.ActualHeight, 5))
                           + string.Format("Position = {0}, {1}\n", Math.Round(component2D.Position.X, 5), Math.Round(component2D.Position.Y, 5))
                           + string.Format("InsertionPoint = {0}, {1}\n", Math.Round(component2D.InsertionPoint.X, 5), Math.Round(component2D.InsertionPoint.Y, 5));

            //Mate Points data from the component
            if (_component2D.MatePoints.Count > 0)
            {
                // Mate-point numbering starts at 1, matching the MP labels in PopulateInfoButton.
                int point_x = 1;
                foreach (MatePoint matePoint in _component2D.MatePoints)
                {
                    // One line per mate point, with both coordinates rounded to 5 decimals.
                    InfoButtonData += string.Format("MP{0} = {1},{2}\n", point_x, Math.Round(matePoint.Point.X, 5), Math.Round(matePoint.Point.Y, 5));
                    point_x++;
                }
            }

            // The tail is identical to PopulateInfoButton's, ending on the compliance standard
            // with no newline.
            InfoButtonData += string.Format("\nRotation = {0}°\n", component2D.Rotation)
                            + string.Format("Snap Angle = {0}°\n", Math.Round(component2D.SnapAngle, 2)) //SNAP_ANGLe -- rotation using snapped control
                            + string.Format("Render Transform = {0}\n", component2D.RenderTransform.ToString())
                            + string.Format("Render Transform Origin = {0}\n", component2D.RenderTransformOrigin) // RENDER_TRANSFORM_ORIGIN
                            + string.Format("Layout Transform = {0}\n", component2D.LayoutTransform) //RENDER_TRANSFORM -- Scale up effect only
                            + string.Format("Override Colors = {0}\n\n", overrideColorString) //OVERRIDE COLORS
                            + string.Format("Compliance Organization = {0}\n", component2D.ComplianceOrg)
                            + string.Format("Compliance Standard = {0}", component2D.ComplianceStd);

            // Returns the whole string; nothing on the window is modified.
            return InfoButtonData;
        }

        /// <summary>
        /// Writes each dev-panel control from the component and the caller's preformatted strings,
        /// collapsing the scroll areas whose content is empty; it needs _DesignTab to hold the 3D
        /// twin of the component.
        /// </summary>
        private void PopulateDevStack(Component2D component2D, string OverrideColors, string Colors, string postIdsList, string inhpostIdsList)
        {
            // These values are plain text copies; Revision is shown both in the text box and as
            // the revision-notes button caption.
            DevCompID.Text = component2D.ID.ToString();
            DevCompRev.Text = _Revision;
            RevNotesButton.Content = _Revision;
            // X is rounded to 3 decimals and Y to whole units, so (10.12345, 7.6) displays as
            // "10.123, 8"; the size, position and insertion point lines below follow the same
            // pattern.
            DevCanvasPosition.Text = string.Format("{0}, {1}", Math.Round(component2D.CanvasTopLeft.X, 3), Math.Round(component2D.CanvasTopLeft.Y, 0));
            DevCanvasSize.Text = string.Format("{0} x {1}", Math.Round(component2D.ActualWidth, 3), Math.Round(component2D.ActualHeight, 0));
            DevCompPosition.Text = string.Format("{0}, {1}", Math.Round(component2D.Position.X, 3), Math.Round(component2D.Position.Y, 0));
            DevCompIP.Text = string.Format("{0}, {1}", Math.Round(component2D.InsertionPoint.X, 3), Math.Round(component2D.InsertionPoint.Y, 0));
            DevCompRotation.Text = string.Format("{0}°", component2D.Rotation);
            DevCompSnapAngle.Text = string.Format("{0}°", Math.Round(component2D.SnapAngle, 2));
            DevCompTransformOrigin.Text = string.Format("{0}", component2D.RenderTransformOrigin);
            DevCompLayoutTransform.Text = string.Format("{0}", component2D.LayoutTransform);
            // Looks up the matching 3D component by the shared ID so its full transform can be
            // offered in a tooltip.
            Component3D component3D = DesignTabFunctions.GetComponent3DFromID(_DesignTab, component2D.ID);
            // The tooltip shows the 3D transform matrix as text, while the box itself shows the 2D
            // LayoutTransform.
            DevCompLayoutTransform.ToolTip = component3D.Transform.Value.ToString();
            DevCompColors.Text = string.Format("{0}", Colors);
            DevCompOverrideColors.Text = string.Format("{0}", OverrideColors);
            DevComplianceOrg.Text = string.Format("{0}", component2D.ComplianceOrg);
            DevComplianceStd.Text = string.Format("{0}", component2D.ComplianceStd);
            // An empty post-ID list collapses the whole scroller; the text box is only written
            // when there is something to show, so it keeps any earlier text.
            if (postIdsList == string.Empty)
                SCROLLER_POST_IDS.Visibility = Visibility.Collapsed;
            else
                DevCompPIDS.Text = postIdsList;
            // Inherited post IDs follow the same rule: an empty string collapses their scroller
            // instead of showing a blank box.
            if (inhpostIdsList == string.Empty)
                SCROLLER_INHPOST_IDS.Visibility = Visibility.Collapsed;
            else
                DevCompInhPIDS.Text = inhpostIdsList;

            #region ID Text box

            // Accumulates one line per dependent component that still exists on the design tab.
            string DependentIDS = string.Empty;
            // Dependent IDs that no longer resolve to a 2D component are skipped, so the count of
            // lines can be lower than DependentComponents.Count.
            foreach (Guid DIDS in component2D.DependentComponents)
            {
                string DIDSS = DIDS.ToString();
                string name = "N/A";
                // A failed lookup yields the "N/A" sentinel, which the next check uses to drop the
                // entry.
                name = (DesignTabFunctions.GetComponent2DFromID(_DesignTab, DIDS) == null)
                            ? "N/A"
                            : DesignTabFunctions.GetComponent2DFromID(_DesignTab, DIDS).ComponentName;
                // Each kept line is the GUID right-aligned to width 35, a tab, then the component
                // name.
                if (name != "N/A")
                    DependentIDS += string.Format("{0,35}\t{1}\n", DIDSS, name);
            }
            // When no dependent resolved, including when the collection is empty, the scroller is
            // collapsed.
            if (DependentIDS == string.Empty)
                SCROLLER_DEP_IDS.Visibility = Visibility.Collapsed;
            else
                DevCompDIDS.Text = DependentIDS;
            #endregion

            #region PostCap TextBox

            // PostCap is shown as the literal words "False" or "True".
            if (component2D.PostCap == false)
                PostCapTb.Text = "False";
            else if (component2D.PostCap == true)
                PostCapTb.Text = "True";

            #endregion PostCap TextBox

            #region Attachment Points Count

            //Attachment Points Count
            if (_component2D.AllowedAttachments.Count > 0)
            {
                // Builds a comma-separated list of allowed attachment names with duplicates
                // removed.
                string tempAllowedAttachments = string.Empty;
                int attachment_count = 0;
                // usedNames keeps first-seen order, so ["Slide", "Deck", "Slide"] becomes
                // "Slide,Deck".
                List<string> usedNames = new List<string>();

                foreach (string s in _component2D.AllowedAttachments)
                {
                    // The linear Contains check removes exact, case-sensitive duplicates only.
                    if (usedNames.Contains(s) == false)
                        usedNames.Add(s);
                }

                foreach (string s in usedNames)
                {
                    // The counter is incremented before the comparison, so a comma is added after
                    // every name except the last.
                    attachment_count++;
                    tempAllowedAttachments += s;
                    if (usedNames.Count > 0 && attachment_count < usedNames.Count)
                    {
                        tempAllowedAttachments += ",";
                    }
                }
                // A non-empty AllowedAttachments always yields at least one name here; an empty
                // one falls through to "N/A".
                AllowedAttachmentsTb.Text = tempAllowedAttachments;
            }
            else
                AllowedAttachmentsTb.Text = "N/A";

            #endregion
            #region Attachment Point IDs

            // Collects a multi-line block per attachment point for the AP_IDs text box.
            string AttachmentPointIDS = string.Empty;
            //Attachment points IDs
            foreach (AttachmentPoint ID in component2D.AttachmentPoints)
            {
                // Positions are rounded to 3 decimals and vectors to 2, e.g. a position of
                // (1.23456, 9.87654) prints as "1.235, 9.877".
                double Position_X = Math.Round(ID.Position.X, 3);
                double Position_Y = Math.Round(ID.Position.Y, 3);
                // An empty Filename is replaced with a placeholder so the Filename line is never
                // blank.
                string File = "(No filename specified)";
                if (ID.Filename != string.Empty)
                    File = ID.Filename;
                // An ID equal to new Guid(), i.e. Guid.Empty, is treated as unset and shown with a
                // placeholder.
                string APID = "(No ID specified)";
                if (ID.ID != new Guid())
                {
                    Guid Version = ID.ID;
                    APID = Version.ToString();
                }
                // Each entry is four lines: ID; position, vector and height; angle and system
                // type; attachment type; and filename last.
                AttachmentPointIDS += string.Format("{0}\n{1}   {2}   {3}\"\n{4}   System Type: {5}\nAttachment Type: {6}\nFilename: {7}",
                                                    string.Format("ID: {0}", APID),
                                                    string.Format("Position: {0}, {1}", Position_X, Position_Y),
                                                    string.Format("Vector: {0}, {1}", Math.Round(ID.Vector.X, 2), Math.Round(ID.Vector.Y, 2)),
                                                    string.Format("Height: {0}", ID.Height),
                                                    string.Format("Angle: {0}°", ID.Angle),
                                                    ID.SystemType,
                                                    ID.Type,
                                                    File);
                // When there is more than one attachment point a blank line follows each entry,
                // including the last; a single entry gets no trailing separator.
                if (component2D.AttachmentPoints.Count > 1)
                {
                    AttachmentPointIDS += string.Format("\n\n");
                }
            }

            // No attachment points means an empty string, which collapses the scroller.
            if (AttachmentPointIDS == string.Empty)
                SCROLLER_APS.Visibility = Visibility.Collapsed;
            else
            {
                // With content present the vertical scroll bar appears only when the text
                // overflows.
                AP_IDs.Text = AttachmentPointIDS;
                SCROLLER_APS.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            #endregion Attachment Point IDs
        }

        #endregion


        #region Left menu helper functions

        /// <summary>
        /// Rounds both coordinates to 5 decimals for display, e.g. (1.234567, 2.0) becomes
        /// (1.23457, 2).
        /// </summary>
        private Point SimplePoint(Point point)
        {
            double x_val = Math.Round(point.X, 5);
            double y_val = Math.Round(point.Y, 5);
            return new Point(x_val, y_val);
        }

        #endregion Left menu helper functions


        /// <summary>
        /// Makes the editing controls usable when state is true and greys them to 0.3 opacity with
        /// hit testing off when false; IsEnabled is left unchanged.
        /// </summary>
        private void ToggleLockStateChanges(bool state)
        {
            // Opacity defaults to fully visible and only the false case lowers it.
            double opacity = 1.0;
            if (state)
                opacity = 1.0;
            else
                opacity = 0.3;

            // Turning off IsHitTestVisible stops mouse input reaching each control, while the
            // opacity change shows that state to the user.
            ZIndexStack.Opacity = opacity;
            IncLabel.Opacity = opacity;
            EventTypeBtn.IsHitTestVisible = state;
            EventTypeBtn.Opacity = opacity;
            GroundTypeBtn.IsHitTestVisible = state;
            GroundTypeBtn.Opacity = opacity;
            ButtonGrid.IsHitTestVisible = state;
            ButtonGrid.Opacity = opacity;
            ZIndexStack.IsHitTestVisible = state;
            ZIndexStack.Opacity = opacity;
            RotationButtonStack.IsHitTestVisible = state;
            RotationButtonStack.Opacity = opacity;
            Move3DStack.IsHitTestVisible = state;
            Move3DStack.Opacity = opacity;
            // LockButton is included, so when state is false the user cannot click it to unlock
            // from this menu.
            LockButton.IsHitTestVisible = state;
            LockButton.Opacity = opacity;
            AttachmentTypeCb.IsHitTestVisible = state;
            AttachmentTypeCb.Opacity = opacity;
            AttachmentCb.IsHitTestVisible = state;
            AttachmentCb.Opacity = opacity;

        }

        #region Link checkers
        /// <summary>
        /// Opens the component's file from the library folder, built as LibraryPath + Family + "\"
        /// + FileName; LibraryPath must therefore end with a separator.
        /// </summary>
        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button button = sender as Button;
                // Any failure is handled inside OpenDirectory, so the click handler itself never
                // throws.
                OpenDirectory(_MainWindow.LibraryPath + _component2D.Family + "\\" + _component2D.FileName);
            }
        }

        private void VaultButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Wraps Run so that failures other than Win32Exception are caught; only the developer user
        /// sees the exception text, and other users see nothing.
        /// </summary>
        private void OpenDirectory(string path)
        {
            try
            {
                // Run's true/false result is not used here, so a Win32Exception from Run goes
                // unreported.
                Run(path);
            }
            catch (Exception e)
            {
                if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                    MessageBox.Show("Exception - " + e?.ToString());
            }
        }

        /// <summary>
        /// Hands the path to the shell through ProcessStartInfo so the associated program opens it;
        /// returns false when Process.Start raises Win32Exception, and lets other exceptions
        /// propagate to the caller.
        /// </summary>
        private static bool Run(string fileName)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = fileName;

            try
            {
                // Process.Start uses the shell here because ProcessStartInfo is built with only
                // FileName set, so the path can point at a document rather than an executable.
                System.Diagnostics.Process.Start(psi);
                return true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Sets the lock button's glyph and colour and enables or disables the editing controls
        /// from the component's Locked flag and the design tab's lock state.
        /// </summary>
        public void InitializeComponentLock(Component2D component2D)
        {
            if (component2D.Locked)
            {   // Locked
                // Both branches use the same icon font; only the glyph and background colour tell
                // locked from unlocked.
                LockButton.FontFamily = new FontFamily("Segoe MDL2 Assets");
                LockButton.Content = "\uE1F6";
                LockButton.Background = Brushes.Salmon;

                //DisableLabels:
                MoveButtonStack.IsEnabled = false;
                // Disabled groups drop to 0.3 or 0.4 opacity so the locked state is visible as
                // well as enforced by IsEnabled.
                MoveButtonStack.Opacity = 0.3;
                //Positions 1 - j
                ButtonGrid.IsEnabled = false;
                ButtonGrid.Opacity = 0.3;
                //Ascending Values
                ZIndexStack.IsEnabled = false;
                ZIndexStack.Opacity = 0.3;
                //Rotation & Flipping
                RotationButtonStack.IsEnabled = false;
                RotationButtonStack.Opacity = 0.3;
                //Float Options
                EventTypeBtn.IsEnabled = false;
                EventTypeBtn.Opacity = 0.3;
                GroundTypeBtn.IsEnabled = false;
                GroundTypeBtn.Opacity = 0.4;
                //Refresh Menu
                RefreshComponent3D.IsEnabled = false;
                RefreshComponent3D.Opacity = 0.4;
                //Modify Vectors
                ModifyVectorsBtn.IsEnabled = false;
                ModifyVectorsBtn.Opacity = 0.4;
                //Reset Rotation
                BtnResetRotation.IsEnabled = false;
                // In the locked branch every group is disabled regardless of the design tab's lock
                // state.
                BtnResetRotation.Opacity = 0.4;
            }
            else
            {   // Unlocked
                LockButton.FontFamily = new FontFamily("Segoe MDL2 Assets");
                LockButton.Content = "\uE1F7";
                // The unlocked branch only switches the button's look; whether controls are
                // re-enabled depends on the design lock below.
                LockButton.Background = Brushes.LightGreen;

                //EnableLabels:
                if (_DesignTab.DesignLock == LockState.FullAccess)
                {
                    //Positions 1 - j
                    ButtonGrid.IsEnabled = true;
                    // Controls are enabled only when the whole design is at FullAccess; under any
                    // other lock state they keep whatever state they had before.
                    ButtonGrid.Opacity = 1.0;
                    //Ascending Values
                    ZIndexStack.IsEnabled = true;
                    ZIndexStack.Opacity = 1.0;
                    //Rotation & Flipping
                    if (_component2D.AttachmentPoints.Count == 0)
                    {
                        // Rotation and 3D refresh are offered only for components without
                        // attachment points, matching the check in RefreshComponent3D_Click.
                        RotationButtonStack.IsEnabled = true;
                        RotationButtonStack.Opacity = 1.0;

                        //Refresh Menu
                        RefreshComponent3D.IsEnabled = true;
                        RefreshComponent3D.Opacity = 1.0;
                    }
                    else
                    {
                        // Components with attachment points keep rotation and refresh disabled
                        // even when unlocked.
                        RotationButtonStack.IsEnabled = false;
                        RotationButtonStack.Opacity = 0.3;
                        //Refresh Menu
                        RefreshComponent3D.IsEnabled = false;
                        RefreshComponent3D.Opacity = 0.4;
                    }

                    //Float Options
                    EventTypeBtn.IsEnabled = true;
                    EventTypeBtn.Opacity = 1.0;
                    GroundTypeBtn.IsEnabled = true;
                    GroundTypeBtn.Opacity = 1.0;
                    // MoveButtonStack is re-enabled in this branch, reversing the disable in the
                    // locked branch.
                    MoveButtonStack.IsEnabled = true;
                    MoveButtonStack.Opacity = 1.0;

                    //Modify Vectors
                    ModifyVectorsBtn.IsEnabled = true;
                    ModifyVectorsBtn.Opacity = 1.0;
                    //Reset Rotation
                    BtnResetRotation.IsEnabled = true;
                    BtnResetRotation.Opacity = 1.0;
                }
            }
        }

        #region 3D Panning functions
        private void Button_PanLeft3DClick(object sender, RoutedEventArgs e)
        {
            // Each 3D pan button moves the viewport camera a fixed 3.0 units; negative values pan
            // left or down, positive values pan right or up.
            _DesignTab._quavivanViewport3D.PanCameraHorizontal(-3.0);
        }

        private void Button_PanRight3DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab._quavivanViewport3D.PanCameraHorizontal(3.0);
        }

        private void Button_PanUp3DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab._quavivanViewport3D.PanCameraVertical(3.0);
        }

        private void Button_PanDown3DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab._quavivanViewport3D.PanCameraVertical(-3.0);
        }
        #endregion

        #region 2D Component Position Functions

        private void Button_PanLeft2DClick(object sender, RoutedEventArgs e)
        {
            // The 2D move buttons reuse the design tab's keyboard move by passing a fixed
            // numeric-keypad key, so step size and direction follow MoveComponentByKey.
            _DesignTab.MoveComponentByKey(Key.NumPad6);
        }

        private void Button_PanRight2DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab.MoveComponentByKey(Key.NumPad4);
        }

        private void Button_PanUp2DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab.MoveComponentByKey(Key.NumPad2);
        }

        private void Button_PanDown2DClick(object sender, RoutedEventArgs e)
        {
            _DesignTab.MoveComponentByKey(Key.NumPad8);
        }

        private void RefreshComponent3D_Click(object sender, RoutedEventArgs e)
        {
            // The guard repeats the enable rule from InitializeComponentLock, so a component with
            // attachment points is never refreshed from here.
            if (_component2D.AttachmentPoints.Count == 0)
            {
                // ResolveClear is set before Close so whoever handles the menu closing can read
                // the request to rebuild the 3D component.
                ResolveClear = true;
                this.Close();
            }
        }

        #endregion

        /// <summary>
        /// Builds the mate-point summary text, sets _MatePointsCount and _MatePointsList, and shows
        /// MateBtn with the count and a tooltip; nothing is shown when there are no mate points.
        /// </summary>
        private void GetMatePointsInfo()
        {
            string matePointString = string.Empty;
            // succeeded guards the tooltip: if building the list throws, the tooltip is left
            // unset.
            bool succeeded = false;
            // The count is stored even when zero, and MateBtn_Click uses it to size its dialog.
            _MatePointsCount = _component2D.MatePoints.Count;
            if (_MatePointsCount > 0)
            {
                try
                {
                    int mp_count = 0;
                    foreach (MatePoint matePoint in _component2D.MatePoints)
                    {
                        string mate_type = string.Empty;

                        // A null or empty MateType is shown as "Not Specified".
                        if (matePoint.MateType == null || matePoint.MateType == string.Empty)
                            mate_type = "Not Specified";
                        else
                            mate_type = matePoint.MateType;

                        // Converts the mate point from component coordinates into DesignPanel
                        // coordinates so the text also gives its position on the panel.
                        var MPDR = Utilities.Utilities.GetPointRelativeTo(_component2D, matePoint.Point, _DesignTab.DesignPanel);
                        // Point and vector parts are rounded to whole units, so (12.6, 3.2) prints
                        // as "(13, 3)"; height and length print unrounded.
                        matePointString +=
                           string.Format("Type: {0}, Point: ({1}, {2}), Vector({3},{4}), Height: {5}, Length: {6}\nRelative to DesignPanel: {7}",
                           mate_type,
                           Math.Round(matePoint.Point.X, 0).ToString(),
                           Math.Round(matePoint.Point.Y, 0).ToString(),
                           Math.Round(matePoint.Vector.X, 0).ToString(),
                           Math.Round(matePoint.Vector.Y, 0).ToString(),
                           matePoint.Height,
                           matePoint.Length,
                           MPDR.ToString());
                        // The separator is added only between entries: with 3 mate points it
                        // follows indices 0 and 1 but not 2.
                        if (mp_count < _component2D.MatePoints.Count - 1)
                            matePointString += string.Format("\n\n");
                        mp_count++;
                    }
                    // The list, the button and succeeded are set only after the loop finishes, so
                    // an exception mid-loop leaves them unchanged.
                    _MatePointsList = matePointString;
                    MateBtn.Visibility = Visibility.Visible;
                    MateBtn.Content = string.Format("MP: {0}", _MatePointsCount);
                    succeeded = true;
                }
                catch { }

                // Decks get their dependent component IDs appended to the tooltip, each GUID
                // wrapped in brackets with no separator between them.
                string dependents = string.Empty;
                // The family check is case-insensitive because of ToUpper, so "Decks" and "decks"
                // both match.
                if (_component2D.Family.ToUpper() == "DECKS" && _component2D.DependentComponents.Count > 0)
                {
                    foreach (Guid DPI in _component2D.DependentComponents)
                    {
                        dependents += string.Format("[{0}]", DPI.ToString());
                    }
                    if (succeeded)
                        MateBtn.ToolTip = string.Format("Mate Points: {0}\n{1}\nDependents: {2}",
                        _MatePointsCount.ToString(), _MatePointsList, dependents);
                }
                else
                {
                    if (succeeded)
                        MateBtn.ToolTip = string.Format("Mate Points: {0}\n{1}",
                        _MatePointsCount.ToString(), _MatePointsList);
                }
            }
        }

        /// <summary>
        /// Sets _EventType and the visibility of the ground-type label and button from the
        /// component's event type and ground-type strings.
        /// </summary>
        private void SetGroundTypeVisibility()
        {
            // Only "ELEVATED" and "GROUND", compared case-insensitively, change _EventType; any
            // other value leaves it as it was.
            if (_component2D.EventType != string.Empty)
            {
                string evType = _component2D.EventType.ToUpper();
                if (evType == "ELEVATED")
                {
                    _EventType = _component2D.EventType;
                    GroundTypeBtn.Visibility = Visibility.Hidden;
                }
                else if (evType == "GROUND")
                {
                    _EventType = _component2D.EventType;
                    GroundTypeBtn.Visibility = Visibility.Visible;
                }
            }
            // This block runs after the event-type branch and always sets GroundTypeBtn, so the
            // ground-type strings decide the button's final visibility.
            if (_component2D.GroundType != string.Empty || _component2D.GroundTypeGetter != string.Empty)
            {
                GroundType.Visibility = Visibility.Visible;
                GroundTypeBtn.Visibility = Visibility.Visible;
            }
            else
            {
                GroundType.Visibility = Visibility.Hidden;
                GroundTypeBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Builds a fixed six-line table of min, max and preferred design heights, one row per age
        /// band in a set order.
        /// </summary>
        private string CalculateHeights()
        {
            string minMax_HeightString = string.Empty;

            //Get Mins & Max -- Iterate over min
            if (_component2D.MinDesignHeight.ContainsKey("Age6_23") && _component2D.MaxDesignHeight.ContainsKey("Age6_23") && _component2D.PrefDesignHeight.ContainsKey("Age6_23"))
            {
                // Tabs align the columns; the 2-5 row uses two tabs because its label is shorter,
                // e.g. a band with 24, 48, 36 prints as "Min: 24  Max: 48  Preferred: 36".
                minMax_HeightString += string.Format("Ages 6-23:\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age6_23"],
                                                                                                       _component2D.MaxDesignHeight["Age6_23"],
                                                                                                       _component2D.PrefDesignHeight["Age6_23"]);
            }
            else
                minMax_HeightString += string.Format("Ages 6-23:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age2_5") && _component2D.MaxDesignHeight.ContainsKey("Age2_5") && _component2D.PrefDesignHeight.ContainsKey("Age2_5"))
            {
                minMax_HeightString += string.Format("Ages 2-5:\t\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age2_5"],
                                                                                                          _component2D.MaxDesignHeight["Age2_5"],
                                                                                                          _component2D.PrefDesignHeight["Age2_5"]);
            }
            else
                minMax_HeightString += string.Format("Ages 2-5:\t\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age5_12") && _component2D.MaxDesignHeight.ContainsKey("Age5_12") && _component2D.PrefDesignHeight.ContainsKey("Age5_12"))
            {
                minMax_HeightString += string.Format("Ages 5-12:\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age5_12"],
                                                                                                         _component2D.MaxDesignHeight["Age5_12"],
                                                                                                         _component2D.PrefDesignHeight["Age5_12"]);
            }
            else
                minMax_HeightString += string.Format("Ages 5-12:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age2_12") && _component2D.MaxDesignHeight.ContainsKey("Age2_12") && _component2D.PrefDesignHeight.ContainsKey("Age2_12"))
            {
                minMax_HeightString += string.Format("Ages 2-12:\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age2_12"],
                                                                                                         _component2D.MaxDesignHeight["Age2_12"],
                                                                                                         _component2D.PrefDesignHeight["Age2_12"]);
            }
            else
                minMax_HeightString += string.Format("Ages 2-12:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age9_14") && _component2D.MaxDesignHeight.ContainsKey("Age9_14") && _component2D.PrefDesignHeight.ContainsKey("Age9_14"))
            {
                minMax_HeightString += string.Format("Ages 9-14:\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age9_14"],
                                                                                                          _component2D.MaxDesignHeight["Age9_14"],
                                                                                                          _component2D.PrefDesignHeight["Age9_14"]);
            }
            else
                minMax_HeightString += string.Format("Ages 9-14:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age13plus") && _component2D.MaxDesignHeight.ContainsKey("Age13plus") && _component2D.PrefDesignHeight.ContainsKey("Age13plus"))
            {
                minMax_HeightString += string.Format("Ages 13+:\t  Min: {0}\t Max: {1}\t  Preferred: {2}\n", _component2D.MinDesignHeight["Age13plus"],
                                                                                                         _component2D.MaxDesignHeight["Age13plus"],
                                                                                                         _component2D.PrefDesignHeight["Age13plus"]);
            }
            else
                minMax_HeightString += string.Format("Ages 13+:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            if (_component2D.MinDesignHeight.ContainsKey("Age14plus") && _component2D.MaxDesignHeight.ContainsKey("Age14plus") && _component2D.PrefDesignHeight.ContainsKey("Age14plus"))
            {
                // The last row has no trailing newline when data is present, but its zero fallback
                // below does end with one.
                minMax_HeightString += string.Format("Ages 14+:\t  Min: {0}\t Max: {1}\t  Preferred: {2}", _component2D.MinDesignHeight["Age14plus"],
                                                                                                         _component2D.MaxDesignHeight["Age14plus"],
                                                                                                         _component2D.PrefDesignHeight["Age14plus"]);
            }
            else
                minMax_HeightString += string.Format("Ages 14+:\t  Min: 0\t Max: 0\t  Preferred: 0\n");

            // Callers always receive six rows, whether or not any height data is present.
            return minMax_HeightString;
        }

        /// <summary>
        /// Sets a provisional width from the column widths and then toggles the developer panel,
        /// which sets the width again.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            if (_Viewport3DMode)
                Width = Column1_Width + 3 + Column2_Width + 3 + Column3_Width + 15;
            else
                Width = Column1_Width + 3 + Column2_Width;
            // ToggleSpecialMarks recomputes Width, so the value assigned just above is replaced.
            ToggleSpecialMarks();
        }

        /// <summary>
        /// Shows or hides the developer panel, depending on DevStack's current visibility, along
        /// with design markings, use-zone display and a highlight on the selected component.
        /// </summary>
        private void ToggleSpecialMarks()
        {
            //ONLY SHOW UNDEFINED PLAYABILITY ZONES WHEN THE SHOW SPECIAL MARKINGS BUTTON IS PRESSED AND THIS BTN IS PRESSED
            if (DevStack.Visibility != Visibility.Visible)
            {
                // Opening widens the window to include the developer column; in 3D mode with
                // columns of 200, 250 and 300 the width is 200+5+250+5+300+25 = 785.
                if (_Viewport3DMode)
                    Width = Column1_Width + 5 + Column2_Width + 5 + Column3_Width + 25;
                else
                    Width = Column1_Width + 5 + Column2_Width;
                // Markings are added only when the global special-markings option is off, so
                // closing can remove them without touching markings the user turned on.
                if (_MainWindow.ShowSpecialMarkings == false)
                    DesignTabFunctions.ShowAllMarkings(_DesignTab);

                // The use zone is refreshed only when an ASTM or CSA zone button is visible but
                // unchecked; useAstmZone then follows the project's ASTMUseZone setting.
                bool useAstmZone = false;
                if (_DesignTab.btnASTMZone.Visibility == Visibility.Visible && _DesignTab.btnASTMZone.IsChecked == false ||
                    _DesignTab.btnCSAZone.Visibility == Visibility.Visible && _DesignTab.btnCSAZone.IsChecked == false)
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        useAstmZone = true;
                    _DesignTab.RefreshUseZone(Visibility.Visible, useAstmZone);
                }

                try
                {
                    // The selected component is tinted light blue with its canvas content at 0.7
                    // opacity; exceptions here are ignored so the panel still opens.
                    _component2D.CanvasBackground = Brushes.LightBlue;
                    if (_component2D.Content is Canvas)
                        (_component2D.Content as Canvas).Opacity = 0.7;
                }
                catch { }
                // DevStack's visibility is the state that the next call reads to decide whether to
                // open or close.
                DevStack.Visibility = Visibility.Visible;
            }
            else
            {
                // Closing drops the developer column; in 3D mode with the same 200 and 300 columns
                // the width is 200+5+300+25 = 530.
                if (_Viewport3DMode)
                    Width = Column1_Width + 5 + Column3_Width + 25;
                else
                    Width = Column1_Width + 25;

                try
                {
                    // Restores the transparent background and full content opacity set when the
                    // panel opened.
                    _component2D.CanvasBackground = Brushes.Transparent;
                    if (_component2D.Content is Canvas)
                        (_component2D.Content as Canvas).Opacity = 1.0;
                }
                catch { }

                // Mirrors the opening branch: markings are removed only if they were added because
                // the global option was off.
                if (_MainWindow.ShowSpecialMarkings == false)
                    DesignTabFunctions.RemoveAllMarkings(_DesignTab);

                bool useAstmZone = false;
                if (_DesignTab.btnASTMZone.Visibility == Visibility.Visible && _DesignTab.btnASTMZone.IsChecked == false ||
                    _DesignTab.btnCSAZone.Visibility == Visibility.Visible && _DesignTab.btnCSAZone.IsChecked == false)
                {
                    if (ProjectProperties.Instance.ASTMUseZone)
                        useAstmZone = true;
                    // Uses the same ASTM and CSA button condition as when opening, but hides the
                    // use zone.
                    _DesignTab.RefreshUseZone(Visibility.Hidden, useAstmZone);
                }
                // Collapsing DevStack makes the next call take the opening branch.
                DevStack.Visibility = Visibility.Collapsed;
            }
        }

        private void MateBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog height grows by 45 per mate point, so 3 points give 135; with no mate
            // points the height is 0 and the list is empty.
            ScrollerMsgBox SMB = new ScrollerMsgBox("Mate Points (" + _MatePointsCount.ToString() + ")", _MatePointsList, "", 400, _MatePointsCount * 45, MessageBoxButton.OK);
            SMB.ShowDialog();
        }

        private void MeshesBtn_Click(object sender, RoutedEventArgs e)
        {
            // The meshes dialog is sized at 40 per distinct prefix in _PrefixList, so prefixes A,
            // A, B give a height of 80.
            ScrollerMsgBox SMB = new ScrollerMsgBox("Meshes", _Meshes, "", 280, (_PrefixList.Distinct().Count()) * 40, MessageBoxButton.OK);
            SMB.ShowDialog();
        }
    }
}
