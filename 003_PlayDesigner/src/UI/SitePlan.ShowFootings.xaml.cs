/*
 * Switches the site plan window between normal drawing mode and footings mode, using the caption
 * of ShowFootingsBtn as the only record of which mode is active. Entering footings mode hides
 * underlay images, dims the underlay controls, auto-labels footings and replaces the standard
 * print area with the MOT print area. Leaving it can prompt to save, restores the underlay
 * controls, removes markings and tables, clears the footing collections and brings the standard
 * print area back. The remaining handlers step the MOT row count, rebuild the MOT table from a
 * hole button's tag, draw test crosshairs and lines in the 3D viewport, lock the FT stack and
 * save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Utilities;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using PlayDesigner.Controls;
using System.Printing;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;
using PlayDesigner.Data_Structures;
using System.Windows.Interop;
using PlayDesignerData;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    // Interaction logic for SitePlan.xaml
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region show/hide components



        public void SetUnits()
        {
        }

        #endregion


        #region Events

        /// <summary>
        /// The button caption decides the branch: "Show Footings" enters footings mode and "Hide
        /// Footings" leaves it, while any other caption changes nothing except the layout pass at
        /// the end. promptForFootingSave is only read when leaving.
        /// </summary>
        public void ShowFootingsAndFootingTables(bool promptForFootingSave)
        {
            

            // The comparison is an exact string match, so changing the button text anywhere else
            // stops both branches from running.
            if (ShowFootingsBtn.Content.ToString() == "Show Footings")
            {
                ShowFootingsBtn.Content = "Hide Footings";
                _ShowDims = false;



                // Only Image children of the underlay canvas are hidden. Any other element on that
                // canvas stays visible.
                foreach (var child in UnderlayCanvas.Children)
                {
                    Image img = child as Image;
                    if (img != null)
                    {
                        img.Visibility = Visibility.Hidden;
                    }
                }

                // The add-underlay button is greyed to 0.4 opacity and blocked both for hit
                // testing and through IsEnabled, so it cannot be clicked while footings are shown.
                btnAddUnderlay2.Opacity = .4;
                btnAddUnderlay2.IsHitTestVisible = false;
                btnAddUnderlay2.IsEnabled = false;
                UnderlayButtonStack.Visibility = Visibility.Collapsed;

                ActiveUnderlayControlsStack.Opacity = .4;
                ActiveUnderlayControlsStack.IsHitTestVisible = false;
                ActiveUnderlayControlsStack.IsEnabled = false;


                DimensionExp.Visibility = Visibility.Visible;
                DrawingCanvasExp.Visibility = Visibility.Visible;
                InstructionsExp.Visibility = Visibility.Collapsed;

                ToggleGuidesBtn.Visibility = Visibility.Collapsed;

                _FootingsMode = true;
                AutoLabelFootings();
                autolabeled = true;
                ToggleMarkingsGeoBtn.IsEnabled = false;

                // The snap switch always starts unchecked each time footings mode is entered.
                FootingSnapSwitch.IsChecked = false;
                FootingSnapStack.Visibility = Visibility.Visible;

                // The standard print area is switched off and its button is hidden in favour of
                // the MOT print area button. The exit branch reverses this.
                TogglePrintArea(SetPrintArea, SelectionBorder, false);

                PrintAreaSep.Visibility = Visibility.Collapsed;

                btnTogglePrintArea.Visibility = Visibility.Collapsed;
                btnToggleMOTPrintArea.Visibility = Visibility.Visible;

                ShowPostHeightBtn.Visibility = Visibility.Collapsed;

                // The flag makes sure the paper size handler is attached only once. Without it,
                // every entry into footings mode would add another subscription, and the handler
                // would run once per subscription.
                if (!MOTPaperSize2DCbSCAssigned)
                {
                    MOTPaperSize2DCb.SelectionChanged += MOTPaperSizeCb_SelectionChanged;
                    MOTPaperSize2DCbSCAssigned = true;
                }

                // A border with zero width and zero height counts as never sized, so it is
                // auto-sized with the "MOT" key. A border that already has a size is kept.
                if (MOTSelectionBorder.Width == 0 && MOTSelectionBorder.Height == 0)
                {
                    AutoResizePrintArea("MOT");
                }

            }
            else if (ShowFootingsBtn.Content.ToString() == "Hide Footings")
            {
                _ShowDims = true;

                // ShowFootingsBtn_Click passes true here. If the save throws, the error is shown
                // and hiding continues anyway, so unsaved footing changes are then discarded.
                if (promptForFootingSave)
                {
                    MessageBoxResult msbR = MessageBox.Show("Save changes before hiding footings?", "Save Changes", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (msbR == MessageBoxResult.Yes)
                    {
                        try
                        {
                            SaveSitePlan2D3D(false);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Saving failed: " + ex.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }

                DimensionExp.Visibility = Visibility.Visible;
                DrawingCanvasExp.Visibility = Visibility.Visible;
                InstructionsExp.Visibility = Visibility.Visible;

                UnderlayButtonStack.Visibility = Visibility.Visible;
                ToggleGuidesBtn.Visibility = Visibility.Visible;
                ShowPostHeightBtn.Visibility = Visibility.Visible;


                foreach (var child in UnderlayCanvas.Children)
                {
                    Image img = child as Image;
                    if (img != null)
                    {
                        img.Visibility = Visibility.Visible;
                    }
                }

                // The underlay controls come back enabled only when the selected underlay image
                // has a source. The add button is re-enabled in both cases.
                Image underlayimg = SelectedUnderlayImage(false);
                underlayimg.Visibility = Visibility.Visible;

                if (underlayimg.Source != null)
                {
                    btnAddUnderlay2.Opacity = 1;
                    btnAddUnderlay2.IsHitTestVisible = true;
                    btnAddUnderlay2.IsEnabled = true;

                    ActiveUnderlayControlsStack.Opacity = 1;
                    ActiveUnderlayControlsStack.IsHitTestVisible = true;
                    ActiveUnderlayControlsStack.IsEnabled = true;
                }
                else
                {
                    btnAddUnderlay2.Opacity = 1;
                    btnAddUnderlay2.IsHitTestVisible = true;
                    btnAddUnderlay2.IsEnabled = true;

                    ActiveUnderlayControlsStack.Opacity = .4;
                    ActiveUnderlayControlsStack.IsHitTestVisible = false;
                    ActiveUnderlayControlsStack.IsEnabled = false;
                }

                // Clearing the flag and resetting the caption means the next call takes the show
                // branch.
                _FootingsMode = false;
                ShowFootingsBtn.Content = "Show Footings";


                autolabeled = false;
                ToggleMarkingsGeoBtn.IsChecked = false;
                // The footings row collapses to zero height and the 2D site controls row is
                // restored to 40.
                RowFootings.Height = new GridLength(0);
                Row2DSiteControls.Height = new GridLength(40);

                FootingSnapStack.Visibility = Visibility.Collapsed;
                FootingSnapSwitch.IsChecked = false;

                ShowGeometry();
                RemoveAllMarkings();

                RemoveMOT_Table(SitePlan2D);
                RemoveMountsTable(SitePlan2D);

                _MarkingsShown = false;

                // All footing points, holes and unique footing types are cleared, so nothing from
                // this footings session carries over into the next one.
                _FootingPoints.Clear();
                _FootingPointsDictionary.Clear();
                _FootingHoleDictionary.Clear();
                uniqueFootingTypes.Clear();

                ToggleMarkingsGeoBtn.IsEnabled = true;

                TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);

                btnToggleMOTPrintArea.Visibility = Visibility.Collapsed;
                PrintAreaSep.Visibility = Visibility.Visible;

                btnTogglePrintArea.Visibility = Visibility.Visible;

                // This mirrors the MOT check above: an unsized standard selection border is
                // auto-sized with the "SB" key.
                if (SelectionBorder.Width == 0 && SelectionBorder.Height == 0)
                {
                    AutoResizePrintArea("SB");
                }
            }

            // Forces one layout pass after the many visibility and size changes above.
            this.UpdateLayout();
        }

        /// <summary>
        /// Drawing canvas tools are disabled first. The toggle runs only when the sender is a
        /// Button, and it always asks to save when hiding.
        /// </summary>
        private void ShowFootingsBtn_Click(object sender, RoutedEventArgs e)
        {
            DisableDrawingCanvasTools();
            if (sender is Button)
            {
                Button b = sender as Button;
                ShowFootingsAndFootingTables(true);
            }

        }




        #region Mounting and Ortho Measurment

        private void FOT_RowsDown_Click(object sender, RoutedEventArgs e)
        {
            double currentRows = Convert.ToDouble(MOT_RowsTb.Text);
            if ((currentRows - 1) >= 1)
                currentRows -= 1;

            MOT_RowsTb.Text = currentRows.ToString();
        }

        /// <summary>
        /// The upper bound is the total number of footing points across all dictionary lists. For
        /// example, lists of 3 and 4 give 7, so "7" stays "7". With an empty dictionary the bound
        /// is 0 and the count cannot rise.
        /// </summary>
        private void FOT_RowsUp_Click(object sender, RoutedEventArgs e)
        {
            double currentRows = Convert.ToDouble(MOT_RowsTb.Text);
            int maxRow = 0;

            foreach (var kvp in _FootingPointsDictionary)
            {
                foreach (var item in kvp.Value)
                {
                    maxRow += 1;
                }
            }

            if ((currentRows + 1) <= maxRow)
                currentRows += 1;

            MOT_RowsTb.Text = currentRows.ToString();
        }





        #endregion

        #region 3D Testing

        /// <summary>
        /// Parses "x,y" or "x,y,z". Any part that fails to parse becomes 0, and z defaults to 0, so
        /// "1.5,2" gives the point (1.5, 2, 0).
        /// </summary>
        private void CreateCrosshairBtn_Click(object sender, RoutedEventArgs e)
        {
            string xyz = X1Y1Z1TB.Text.Trim();
            if (xyz.Contains(",") && xyz.Length >= 3)
            {
                List<string> coords = xyz.Split(',').ToList();

                double x;
                double.TryParse(coords[0], out x);
                double y;
                double.TryParse(coords[1], out y);
                double z = 0;
                if (coords.Count > 2)
                    double.TryParse(coords[2], out z);

                SitePlanViewport3D.DrawTargetCrosshairs(new Point3D() { X = x, Y = y, Z = z }, Colors.Red);
            }
        }

        /// <summary>
        /// Both text boxes are parsed the same way as for the crosshair. When the two points are
        /// identical no line is drawn; otherwise a black wireline of thickness 1.5 tagged "LINE" is
        /// created.
        /// </summary>
        private void CreateLineBtn_Click(object sender, RoutedEventArgs e)
        {
            string xyz1 = X1Y1Z1TB.Text.Trim();
            string xyz2 = X2Y2Z2TB.Text.Trim();
            if (xyz1.Contains(",") && xyz1.Length >= 3 && xyz2.Contains(",") && xyz2.Length >= 3)
            {
                List<string> coords1 = xyz1.Split(',').ToList();
                List<string> coords2 = xyz2.Split(',').ToList();

                double x1;
                double.TryParse(coords1[0], out x1);
                double y1;
                double.TryParse(coords1[1], out y1);
                double z1 = 0;
                if (coords1.Count > 2)
                    double.TryParse(coords1[2], out z1);

                double x2;
                double.TryParse(coords2[0], out x2);
                double y2;
                double.TryParse(coords2[1], out y2);
                double z2 = 0;
                if (coords2.Count > 2)
                    double.TryParse(coords2[2], out z2);

                bool samePoint = x1 == x2 && y1 == y2 && z1 == z2;
                if (!samePoint)
                {
                    Point3D p1 = new Point3D() { X = x1, Y = y1, Z = z1 };
                    Point3D p2 = new Point3D() { X = x2, Y = y2, Z = z2 };

                    SitePlanViewport3D.CreateWireline(p1, p2, Colors.Black, 1.5, "LINE");
                }
            }
        }

        #endregion

        private void btnToggleInches_Click(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// IsChecked is nullable. An indeterminate (null) state matches neither branch and leaves
        /// the FT stack as it is.
        /// </summary>
        private void Lock_MOT_MLT_Click(object sender, RoutedEventArgs e)
        {
            if (Lock_MOT_MLT.IsChecked == true)
            {
                FT_Stack.Opacity = .30;
                FT_Stack.IsHitTestVisible = false;
            }
            else if (Lock_MOT_MLT.IsChecked == false)
            {


                FT_Stack.Opacity = 1;
                FT_Stack.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// LastButtonPressed is always updated. A button captioned "1" clears SelectedButton, so
        /// the table is built by the overload that takes no button.
        /// </summary>
        private void HOLE_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;

                LastButtonPressed = b;

                if (b.Content.ToString() == "1")
                    SelectedButton = null;
                else
                    SelectedButton = b;

                XYD xyd = new XYD();
                if (b.Tag != null && b.Tag is XYD)
                    xyd = b.Tag as XYD;

                // The rebuild runs only when the tag differs from a fresh XYD under XYD's own
                // inequality. Before a new table is built, the existing MOT and mounts tables, the
                // unique footing types and the labels canvas are removed.
                if (xyd != new XYD())
                {
                    RemoveMOT_Table(SitePlan2D);
                    RemoveMountsTable(SitePlan2D);
                    uniqueFootingTypes.Clear();

                    RemoveFootingLabelsCanvas();

                    int rows;
                    int columns;

                    GetTableRowsAndColumns(out rows, out columns);
                    MOT_Columns = rows;
                    MOT_Rows = columns;

                    bool createMOTTable = true;

                    if (createMOTTable)
                    {
                        // A null SelectedButton selects the overload that also takes _ShowXYto0.
                        // Otherwise the table is built for the selected button.
                        if (SelectedButton == null)
                            CreateMOT_Table(SitePlan2D, MOT_FontSize, rows, columns, _ShowInches, TopViewSiteInformation.Instance.MOTMargin, _ShowXYto0);
                        else
                            CreateMOT_Table(SelectedButton, SitePlan2D, MOT_FontSize, rows, columns, _ShowInches, TopViewSiteInformation.Instance.MOTMargin);
                    }

                }
            }


        }

        /// <summary>
        /// Saves with true. Any exception is shown in a message box instead of propagating out of
        /// the click handler.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSitePlan2D3D(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Saving failed: " + ex.Message, "Site Plan", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region DRAWING METHODS

        #endregion
    }
}
