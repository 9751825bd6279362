/*
 * Switches the tab's toolbar and designer overlays between layouts by setting control visibility.
 * DrawMode sets up drawing, DesignMode picks between a sales layout and a general one from the
 * global design user type, UpdateScaleLength fits the 2D scale-bar labels to the zoom, and the
 * status-bar methods show or hide the count and dimension labels from eight static error flags on
 * PlayDesignerUserControl. Collapsed removes a control from layout while Hidden keeps its space,
 * so the choice between them moves the surrounding controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using PlayDesigner.Designer;
using StringHelper;
using System.Windows.Controls;

namespace PlayDesigner.UI
{
    public partial class DesignTab : System.Windows.Controls.TabItem
    {
        private void DrawMode(string title)
        {
            this.is3DRestrictRotationCheckBox.Visibility = Visibility.Collapsed;
            this.btnToggleHeight.IsEnabled = true;
            this.btnShowGuides.Visibility = Visibility.Visible;
            this.btnShowAccess.Visibility = Visibility.Visible;

            // A null IsChecked counts as unchecked, so the error line is hidden unless the height
            // toggle is explicitly checked; its text is cleared either way.
            statusErrorMessages.Visibility = this.btnToggleHeight.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Hidden;
            StatusErrorMessages.Text = string.Empty;

            this.btnZoomIn.Visibility = Visibility.Collapsed;
            this.btnZoomOut.Visibility = Visibility.Collapsed;

            design.QuoteLabel.Visibility = Visibility.Collapsed;
            design.QuoteLine.Visibility = Visibility.Visible;
            design.GrayCoverBoard.Visibility = Visibility.Collapsed;

            currentDesignModeTitle.Header = title;
            btnZoomIn.IsEnabled = false;
            btnZoomOut.IsEnabled = false;

            // Focus moves to the designer last, so keyboard input after the mode switch goes to
            // the drawing surface.
            design.Focus();
        }

        private void DesignMode(string title, bool is3d)
        {
            currentDesignModeTitle.Header = title;

            // The layout is chosen from the global PlaygroundHelpers.DesignMode setting, not from
            // the title argument; only the Sales type gets the 2D control panel, and every other
            // type takes the else branch.
            var designMode = PlaygroundHelpers.DesignMode.Value;

            if (designMode == PlaygroundHelpers.DesignUserType.Sales)
            {
                QueryManagerTab.Visibility = Visibility.Collapsed;

                // The 2D/3D switch buttons are hidden only when the designer is in 2D; in 3D they
                // keep whatever visibility they had. The 3D button is collapsed while the 2D
                // button is only hidden, so the 2D button still reserves its space.
                if (!design.Designer3D.is3D)
                {
                    btn3DMode.Visibility = Visibility.Collapsed;
                    btn2DMode.Visibility = Visibility.Hidden;
                }

                // Show different control panel
                ControlPanel2D.Visibility = Visibility.Visible;

                // Hide/Show components
                btnToggleOpacity.Visibility = Visibility.Hidden;
                btnZoomExtents3D.Visibility = Visibility.Hidden;
                btnViewManager.Visibility = Visibility.Hidden;
                btnZoomExtents.Visibility = Visibility.Visible;
                btnPanLeft.Visibility = Visibility.Visible;
                btnPanRight.Visibility = Visibility.Visible;
                btnPanUp.Visibility = Visibility.Visible;
                btnPanDown.Visibility = Visibility.Visible;
                btnCameraUp.Visibility = Visibility.Hidden;
                btnCameraDown.Visibility = Visibility.Hidden;
                btnToggleDimensions.Visibility = Visibility.Visible;

                // Sales users get zoom in and zoom out both enabled and visible, the reverse of
                // what DrawMode sets.
                this.btnZoomIn.IsEnabled = true;
                this.btnZoomOut.IsEnabled = true;
                this.btnZoomIn.Visibility = Visibility.Visible;
                this.btnZoomOut.Visibility = Visibility.Visible;

                SelectionBtn.Visibility = Visibility.Collapsed;
                btnLayerFilter.Visibility = Visibility.Collapsed;
                btnLayerManager.Visibility = Visibility.Collapsed;

                design.mXTb.Visibility = Visibility.Visible;
                design.mYTb.Visibility = Visibility.Visible;
                design.design.Disc.Visibility = Visibility.Collapsed;

                // The designer wrapper gets fixed margins (left 0, top 30, right 110, bottom 355),
                // and the border is pinned to the bottom-left corner 10 units in before the quote
                // label is shown.
                design.Wrapper.Margin = new Thickness(0, 30, 110, 355);
                design.thisborder.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                design.thisborder.VerticalAlignment = VerticalAlignment.Bottom;
                design.thisborder.Margin = new Thickness(10);
                design.QuoteLabel.Visibility = Visibility.Visible;
            }
            else
            {
                // Outside sales mode the design manager tab and the 2D mode button are removed
                // from layout, the disc is shown, the navigation buttons are left-aligned, and the
                // border is hidden in favour of the passthrough overlay and its label.
                DesignManagerTab.Visibility = Visibility.Collapsed;
                design.design.Disc.Visibility = Visibility.Visible;

                btn2DMode.Visibility = Visibility.Collapsed;

                btnZoomExtents.Visibility = Visibility.Visible;
                btnZoomExtents.HorizontalAlignment = HorizontalAlignment.Left;

                btnPanLeft.Visibility = Visibility.Visible;
                btnPanLeft.HorizontalAlignment = HorizontalAlignment.Left;

                btnPanRight.Visibility = Visibility.Visible;
                btnPanRight.HorizontalAlignment = HorizontalAlignment.Left;

                btnPanUp.Visibility = Visibility.Visible;
                btnPanUp.HorizontalAlignment = HorizontalAlignment.Left;
                btnPanDown.Visibility = Visibility.Visible;
                btnPanDown.HorizontalAlignment = HorizontalAlignment.Left;

                design.mXTb.Visibility = Visibility.Visible;
                design.mYTb.Visibility = Visibility.Visible;

                design.thisborder.Visibility = Visibility.Hidden;
                design.PassthroughOverlay.Visibility = Visibility.Visible;
                design.PassthroughLabel.Visibility = Visibility.Visible;
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Windows Forms UI synchronization context")]
        private void LoadImageFromLibrary()
        {
        }

        private void UpdateScaleLength()
        {
            // In 3D both scale bars are hidden. In 2D each label is a fixed length divided by the
            // current ViewRatio; for example, a ViewRatio of 2 turns the 10 label into 5. The
            // English and metric bars use the same quotients and differ only in how many labels
            // they show.
            if (design.Designer3D.is3D)
            {
                ScaleEnglish.Visibility = Visibility.Hidden;
                ScaleMetric.Visibility = Visibility.Hidden;
            }
            else
            {
                EnglishScaleText1.Text = Convert.ToString(10 / design.design.ViewRatio);
                EnglishScaleText2.Text = Convert.ToString(5 / design.design.ViewRatio);

                MetricScaleText1.Text = Convert.ToString(10 / design.design.ViewRatio);
                MetricScaleText2.Text = Convert.ToString(5 / design.design.ViewRatio);
                MetricScaleText3.Text = Convert.ToString(3 / design.design.ViewRatio);
                MetricScaleText4.Text = Convert.ToString(1 / design.design.ViewRatio);

                ScaleEnglish.Visibility = Visibility.Visible;
                ScaleMetric.Visibility = Visibility.Visible;
            }
        }
        #region status bar
        public void SeeStatus()
        {
            // The three accessibility and ground counts appear only when all eight error flags are
            // false; any single flag hides them.
            if (PlayDesignerUserControl.ZERO == false && PlayDesignerUserControl.EMPTYPOSTS == false && PlayDesignerUserControl.ALLPARTS == false
                    && PlayDesignerUserControl.COLLARSERROR == false && PlayDesignerUserControl.BUDGETAMOUNT == false && PlayDesignerUserControl.PARSEERROR == false
                    && PlayDesignerUserControl.USERERROR == false && PlayDesignerUserControl.connectionError == false)
            {
                statusAccessibleCount.Visibility = Visibility.Visible;
                statusRampAccessibleCount.Visibility = Visibility.Visible;
                statusGroundCount.Visibility = Visibility.Visible;
            }
            else
            {
                statusAccessibleCount.Visibility = Visibility.Hidden;
                statusRampAccessibleCount.Visibility = Visibility.Hidden;
                statusGroundCount.Visibility = Visibility.Hidden;
            }
            // ZERO overrides the block above and also hides the elevated count, which otherwise
            // stays visible even when another flag is set.
            if (PlayDesignerUserControl.ZERO == true)
            {
                statusElevatedCount.Visibility = Visibility.Hidden;
                statusAccessibleCount.Visibility = Visibility.Hidden;
                statusRampAccessibleCount.Visibility = Visibility.Hidden;
                statusGroundCount.Visibility = Visibility.Hidden;
            }
            else
                statusElevatedCount.Visibility = Visibility.Visible;
        }

        public void SeeDimensions()
        {
            // The dimensions label uses the same eight flags as SeeStatus: any one of them being
            // true hides it.
            if (PlayDesignerUserControl.ZERO == true || PlayDesignerUserControl.EMPTYPOSTS == true || PlayDesignerUserControl.ALLPARTS == true
                    || PlayDesignerUserControl.COLLARSERROR == true || PlayDesignerUserControl.BUDGETAMOUNT == true || PlayDesignerUserControl.PARSEERROR == true
                    || PlayDesignerUserControl.USERERROR == true || PlayDesignerUserControl.connectionError == true)
                this.statusDims.Visibility = Visibility.Hidden;
            else
                this.statusDims.Visibility = Visibility.Visible;
        }
        #endregion
    }
}
