/*
 * Shows one tab of ADA site-plan counts and lets the user step override values up or down. The
 * constructor fills four groups of text boxes from the pair's value: current counts, override
 * counts, required counts, and current-plus-override totals. It then writes the summary labels.
 * The owning OverridesWindow holds the shared state. Each repeat-button click reads its
 * SP_Counts_Temp, changes one override field, recolors the boxes through ChangeColor and
 * ChangeText, and passes the counts back through UpdateSpRequiredCounts and then UpdateADAPreview.
 * The remaining buttons forward to OverridesWindow methods, and the hover handlers swap rectangle
 * fills.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for OverrideWindowTabItem.xaml
    /// </summary>
    public partial class OverrideWindowTabItem : TabItem
    {

        #region Fields
        /// <summary>
        /// Set once in the constructor and used by every handler. The constructor reads from it
        /// straight away, so a null window fails during construction.
        /// </summary>
        private OverridesWindow _OverridesWindow;
        /// <summary>
        /// Copied from the window at construction and read by both hover handlers to choose the
        /// ToggleAutoCalc_Button fill; nothing in this class assigns it afterwards.
        /// </summary>
        private bool _AutoCalcSitePlanCounts = true;
        #endregion

        #region Constructors

        public OverrideWindowTabItem(OverridesWindow overridesWindow,
           KeyValuePair<string,ADACountsType> dt_ADA_Counts)
        {
            // Must run before any assignment below, because it creates the named controls whose
            // Text and Content are set here.
            InitializeComponent();
            _OverridesWindow = overridesWindow;
            _AutoCalcSitePlanCounts = _OverridesWindow.AutoCalcSitePlanCounts;
            //initialize current count textboxes
            SP_EC.Text = dt_ADA_Counts.Value.EC.ToString();
            SP_AC.Text = dt_ADA_Counts.Value.AC.ToString();
            SP_RC.Text = dt_ADA_Counts.Value.RC.ToString();
            SP_GC.Text = dt_ADA_Counts.Value.GC.ToString();
            SP_TC.Text = dt_ADA_Counts.Value.TC.ToString();

            //initialize override count text boxes
            SP_OEC.Text = dt_ADA_Counts.Value.OEC.ToString();
            SP_OAC.Text = dt_ADA_Counts.Value.OAC.ToString();
            SP_ORC.Text =  dt_ADA_Counts.Value.ORC.ToString();
            SP_OGC.Text = dt_ADA_Counts.Value.OGC.ToString();
            SP_OTC.Text =  dt_ADA_Counts.Value.OTC.ToString();

            //initialize requiured count text boxes
            SP_REC_.Text = dt_ADA_Counts.Value.REC.ToString();
            SP_RAC.Text = dt_ADA_Counts.Value.RAC.ToString();
            SP_RRC.Text = dt_ADA_Counts.Value.RRC.ToString();
            SP_RGC.Text = dt_ADA_Counts.Value.RGC.ToString();
            SP_RTC.Text = dt_ADA_Counts.Value.RTC.ToString();

            //initialize current +  override total text boxes
            SP_EC_Total.Text = (dt_ADA_Counts.Value.EC + dt_ADA_Counts.Value.OEC).ToString();
            SP_AC_Total.Text = (dt_ADA_Counts.Value.AC + dt_ADA_Counts.Value.OAC).ToString();
            SP_RC_Total.Text = (dt_ADA_Counts.Value.RC + dt_ADA_Counts.Value.ORC).ToString();
            SP_GC_Total.Text = (dt_ADA_Counts.Value.GC + dt_ADA_Counts.Value.OGC).ToString();
            SP_TC_Total.Text = (dt_ADA_Counts.Value.TC + dt_ADA_Counts.Value.OTC).ToString();

            //Initialize the graphical area requirement Labels.
             EC_Visual.Content = string.Format("{0}", dt_ADA_Counts.Value.EC);
             AC_Visual.Content = string.Format("{0}/{1}", dt_ADA_Counts.Value.AC, dt_ADA_Counts.Value.RAC);
             RC_Visual.Content = string.Format("{0}/{1}", dt_ADA_Counts.Value.RC, dt_ADA_Counts.Value.RRC);
             GC_Visual.Content = string.Format("{0}/{1}", dt_ADA_Counts.Value.GC, dt_ADA_Counts.Value.RGC);
             TC_Visual.Content = string.Format("{0}/{1}", dt_ADA_Counts.Value.TC, dt_ADA_Counts.Value.RTC);
         }

        #endregion

        #region Button Click Methods
        /// <summary>
        /// Shared by all ten plus and minus repeat buttons and dispatched on the button's Name.
        /// Each case edits the override text box and the matching override field. It then picks a
        /// brush from the new override value and rewrites both the override box and its total box
        /// with that brush.
        /// </summary>
        private void SP_Button_Click(object sender, RoutedEventArgs e)
        {
            // Every case works on this value, and the result is handed back to the window after
            // the switch.
            ADACountsType counts = _OverridesWindow.SP_Counts_Temp;

            // Only RepeatButton sources are handled. Any other source changes nothing and skips
            // the window update calls as well.
            if (e.Source is RepeatButton)
            {
                RepeatButton button = e.Source as RepeatButton;

                switch (button.Name)
                {
                    case "SP_EC_Plus":
                        // int.Parse throws a FormatException if the box holds text that is not an
                        // integer. The ChangeText call below then rewrites this box from
                        // counts.OEC, so the shown value ends up taken from the count field.
                        SP_OEC.Text = (int.Parse(SP_OEC.Text) + 1).ToString();
                        counts.OEC += 1;
                        // The brush depends only on the override value, so the total box is
                        // colored by its override rather than by the total itself.
                        Brush brush1 = _OverridesWindow.ChangeColor(counts.OEC);
                        _OverridesWindow.ChangeText(SP_OEC, counts.OEC.ToString(), brush1);
                        // The total is recomputed from the count fields rather than parsed from
                        // the total box.
                        _OverridesWindow.ChangeText(SP_EC_Total, (counts.EC + counts.OEC).ToString(), brush1);
                        break;
                    case "SP_EC_Minus":
                        // Decrements only when the resulting total would stay at zero or above.
                        // For example, with EC 3 and OEC -3, the test is 3 + (-4) = -1, so the
                        // click is ignored and the total stays at 0. The plus cases have no
                        // matching upper bound.
                        if ((counts.EC + (counts.OEC - 1) >= 0))
                        {
                            SP_OEC.Text = (int.Parse(SP_OEC.Text) - 1).ToString();
                            counts.OEC -= 1;
                            Brush brush2 = _OverridesWindow.ChangeColor(counts.OEC);
                            _OverridesWindow.ChangeText(SP_OEC, counts.OEC.ToString(), brush2);
                            _OverridesWindow.ChangeText(SP_EC_Total, (counts.EC + counts.OEC).ToString(), brush2);
                        }
                        break;
                    case "SP_AC_Plus":
                        SP_OAC.Text = (int.Parse(SP_OAC.Text) + 1).ToString();
                        counts.OAC += 1;
                        Brush brush3 = _OverridesWindow.ChangeColor(counts.OAC);
                        _OverridesWindow.ChangeText(SP_OAC, counts.OAC.ToString(), brush3);
                        _OverridesWindow.ChangeText(SP_AC_Total, (counts.AC + counts.OAC).ToString(), brush3);
                        break;
                    case "SP_AC_Minus":
                        // Same floor as the other minus cases: AC plus the lowered OAC must not go
                        // below zero.
                        if ((counts.AC + (counts.OAC - 1) >= 0))
                        {
                            SP_OAC.Text = (int.Parse(SP_OAC.Text) - 1).ToString();
                            counts.OAC -= 1;
                            Brush brush4 = _OverridesWindow.ChangeColor(counts.OAC);
                            _OverridesWindow.ChangeText(SP_OAC, counts.OAC.ToString(), brush4);
                            _OverridesWindow.ChangeText(SP_AC_Total, (counts.AC + counts.OAC).ToString(), brush4);
                        }
                        break;
                    case "SP_RC_Plus":
                        SP_ORC.Text = (int.Parse(SP_ORC.Text) + 1).ToString();
                        counts.ORC += 1;
                        Brush brush5 = _OverridesWindow.ChangeColor(counts.ORC);
                        _OverridesWindow.ChangeText(SP_ORC, counts.ORC.ToString(), brush5);
                        _OverridesWindow.ChangeText(SP_RC_Total, (counts.RC + counts.ORC).ToString(), brush5);
                        break;
                    case "SP_RC_Minus":
                        // Same floor check, applied to RC and ORC.
                        if ((counts.RC + (counts.ORC - 1) >= 0))
                        {
                            SP_ORC.Text = (int.Parse(SP_ORC.Text) - 1).ToString();
                            counts.ORC -= 1;
                            Brush brush6 = _OverridesWindow.ChangeColor(counts.ORC);
                            _OverridesWindow.ChangeText(SP_ORC, counts.ORC.ToString(), brush6);
                            _OverridesWindow.ChangeText(SP_RC_Total, (counts.RC + counts.ORC).ToString(), brush6);
                        }
                        break;
                    case "SP_GC_Plus":
                        SP_OGC.Text = (int.Parse(SP_OGC.Text) + 1).ToString();
                        counts.OGC += 1;
                        Brush brush7 = _OverridesWindow.ChangeColor(counts.OGC);
                        _OverridesWindow.ChangeText(SP_OGC, counts.OGC.ToString(), brush7);
                        _OverridesWindow.ChangeText(SP_GC_Total, (counts.GC + counts.OGC).ToString(), brush7);
                        break;
                    case "SP_GC_Minus":
                        // Same floor check, applied to GC and OGC.
                        if ((counts.GC + (counts.OGC - 1) >= 0))
                        {
                            SP_OGC.Text = (int.Parse(SP_OGC.Text) - 1).ToString();
                            counts.OGC -= 1;
                            Brush brush8 = _OverridesWindow.ChangeColor(counts.OGC);
                            _OverridesWindow.ChangeText(SP_OGC, counts.OGC.ToString(), brush8);
                            _OverridesWindow.ChangeText(SP_GC_Total, (counts.GC + counts.OGC).ToString(), brush8);
                        }
                        break;
                    case "SP_TC_Plus":
                        SP_OTC.Text = (int.Parse(SP_OTC.Text) + 1).ToString();
                        counts.OTC += 1;
                        Brush brush9 = _OverridesWindow.ChangeColor(counts.OTC);
                        _OverridesWindow.ChangeText(SP_OTC, counts.OTC.ToString(), brush9);
                        _OverridesWindow.ChangeText(SP_TC_Total, (counts.TC + counts.OTC).ToString(), brush9);
                        break;
                    case "SP_TC_Minus":
                        // Same floor check, applied to TC and OTC.
                        if ((counts.TC + (counts.OTC - 1) >= 0))
                        {
                            SP_OTC.Text = (int.Parse(SP_OTC.Text) - 1).ToString();
                            counts.OTC -= 1;
                            Brush brush10 = _OverridesWindow.ChangeColor(counts.OTC);
                            _OverridesWindow.ChangeText(SP_OTC, counts.OTC.ToString(), brush10);
                            _OverridesWindow.ChangeText(SP_TC_Total, (counts.TC + counts.OTC).ToString(), brush10);
                        }
                        break;
                }
                // Runs after every RepeatButton click, even when no case matched or a minus guard
                // blocked the change. Required counts are updated before the preview is redrawn.
                _OverridesWindow.UpdateSpRequiredCounts(counts);
                _OverridesWindow.UpdateADAPreview( counts);
            }
        }

        private void ToggleAutoCalc_Button_Click(object sender, RoutedEventArgs e)
        {
           // Only forwards the request; the local _AutoCalcSitePlanCounts flag that the hover
           // fills read is not touched here.
           _OverridesWindow.ToggleAutoCalc();
        }

        private void btnClearSitePlanOverrides_Click(object sender, MouseButtonEventArgs e)
        {
            // Forwards to the window, which owns the site-plan override state.
            _OverridesWindow.ClearSitePlanOverrides();
        }

        private void CalculateRequiredCounts_Button_Click(object sender, MouseButtonEventArgs e)
        {
            // Wired to a mouse-button event rather than a routed click, and forwards to the
            // window's calculation.
            _OverridesWindow.CalculateRequiredCounts();
        }

        #endregion

        #region MouseOver
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is cast with as, so a non-Rectangle sender yields null and the Name
            // lookup below throws.
            Rectangle rect = sender as Rectangle;

            // Rectangles whose names are not listed keep their current fill.
            switch (rect.Name)
            {
                case "ToggleAutoCalc_Button":
                    // The hover fill follows the flag captured at construction, so it matches the
                    // auto-calc state the window reported when this tab was built.
                    if (_AutoCalcSitePlanCounts)
                        ToggleAutoCalc_Button.Fill = "#FF89CE6B".GetBrushFromHexString();
                    else
                        ToggleAutoCalc_Button.Fill = "#FFFF796B".GetBrushFromHexString();
                    break;
                case "CalculateSPRequiredCounts_Button":
                    CalculateSPRequiredCounts_Button.Fill = "#FFA3D4FF".GetBrushFromHexString();
                    break;
            }
        }

        /// <summary>
        /// Restores the resting fills for the same two rectangles that MouseEnter highlights, using
        /// the same flag to pick between its two toggle colors.
        /// </summary>
        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            // The same as-cast as in MouseEnter, so a non-Rectangle sender throws on the Name
            // lookup.
            Rectangle rect = sender as Rectangle;

            switch (rect.Name)
            {
                case "ToggleAutoCalc_Button":
                    if (_AutoCalcSitePlanCounts)
                        ToggleAutoCalc_Button.Fill = "#FFA2DD89".GetBrushFromHexString();
                    else
                        ToggleAutoCalc_Button.Fill = "#FFFA8072".GetBrushFromHexString();
                    break;
                case "CalculateSPRequiredCounts_Button":
                    CalculateSPRequiredCounts_Button.Fill = "#FFC1E2FF".GetBrushFromHexString();
                    break;
            }
        }

        #endregion

        #region Click Methods
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
          
        }
        private void BtnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
        }
        private void BtnAddLineItem_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
