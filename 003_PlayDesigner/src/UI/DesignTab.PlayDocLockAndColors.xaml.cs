/*
 * Handles the color scheme refresh button, the design tab lock button, the override tab's
 * selection and the filling of the active colors panel. A single press on the lock button toggles
 * the designer's lock state unless the user is the shared scheduler account, and a double press
 * reveals or hides the two lock text blocks instead.
 */
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Designer;

namespace PlayDesigner.UI
{
    public partial class DesignTab : TabItem
    {
        private void BtnRefreshColorSchemes_Click(object sender, RoutedEventArgs e)
        {
            RefreshSchemes();
        }

        private void BtnToggleDesignTabLock_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF raises the first press of a double-click with ClickCount 1, so a double-click
            // first toggles the lock and then, on the second press, flips the two text blocks; any
            // visibility other than Collapsed becomes Collapsed.
            if (e.ClickCount == 2)
            {
                if (this.DL_StateTb.Visibility == Visibility.Collapsed)
                {
                    this.DL_StateTb.Visibility = Visibility.Visible;
                }
                else
                {
                    this.DL_StateTb.Visibility = Visibility.Collapsed;
                }

                if (this.DL_LockTb.Visibility == Visibility.Collapsed)
                {
                    this.DL_LockTb.Visibility = Visibility.Visible;
                }
                else
                {
                    this.DL_LockTb.Visibility = Visibility.Collapsed;
                }

                this.LockedWarning.Visibility = Visibility.Collapsed;
            }
            else if (design.design != null && design.playDoc != null && design.playDoc.ProjectUser != null)
            {
                // The shared scheduler account gets a warning dialog instead of a lock toggle.
                if (design.playDoc.ProjectUser.Id != PlaygroundHelpers.SCHEDULER_PRECISION_DESIGN_ID)
                {
                    design.design.ToggleLockState();
                }
                else
                {
                    MessageBox.Show("Warning! You are attempting to lock the design tab without disconnecting from the staging account. As the staging account is a shared test account, don't expect your changes to the DesignTab to persist after you leave the designer. "
                        + "If you truly need to test, we recommend you change the username in %USERPROFILE%\\Documents\\PlayDesignerSettings.json. Don't forget to change your username back to your email before loading scenes you'd like to persist."
                        , "Warning", MessageBoxButton.OK);
                }
            }
        }
        #region ColorByMaterial Methods
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes, so only
            // events raised by a TabControl itself are handled.
            if (e.OriginalSource is TabControl)
            {
                TabControl tc = (TabControl)sender;

                TabItem ti = tc.Items[tc.SelectedIndex] as TabItem;

                if (ti == null)
                {
                    return;
                }
                // Selecting the tab named tabItemOverride exports the design XML for the current
                // library category.
                if (ti.Name == "tabItemOverride")
                {
                    design.ExportDesignXmlDocument(this.cbLibraryCategory.Text, true);
                }
            }
        }

        private void PopulateColorPanel()
        {
            foreach (CustomColor cc in design.playDoc.Plan.ColorOverrides.Data)
            {
                design.design.AddFilterColor(cc, ActiveColorsPanel, design);
            }
        }
        #endregion
    }
}
