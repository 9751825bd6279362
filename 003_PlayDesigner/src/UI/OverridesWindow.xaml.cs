/*
 * Runs a WPF dialog for adjusting count overrides and pricing overrides, both for each design tab
 * of the main window and for a combined site plan. On opening, it copies each design tab's counts
 * into DT_ADA_Counts_Dictionary and its pricing overrides into _PricingOverridesDictionary; only
 * tabs whose DesignPanel has children are included. InitializeTabItems then builds nested Counts
 * and Pricing pages for each tab, and later handlers find those controls again by Name, child
 * position and parent chain. Plus and minus buttons change overrides, and Calc_Required_Count
 * turns base-plus-override totals into required values for the previews. Site plan counts are
 * either summed from the design tabs in auto mode or held with manual overrides in SP_Counts_Temp.
 * Submit reads the pricing rows back and pushes counts, site plan values and pricing overrides to
 * the main window before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using ColorHelper = PlayDesigner.Utilities.ColorHelper;
using StringHelper;
using ADACountsType = PlayDesigner.Data_Structures.ADACountsType;
using Newtonsoft.Json;
using System.Security.Policy;
using PlayDesigner.Data_Structures;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Label = System.Windows.Controls.Label;
using StackPanel = System.Windows.Controls.StackPanel;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    public partial class OverridesWindow : Window
    {
        /// <summary>
        /// The shared Instance is built through the empty private constructor. It therefore never
        /// runs InitializeComponent, never gets a main window and never builds any tabs. The
        /// working dialog is the one created through the public constructor that takes a
        /// MainWindow.
        /// </summary>
        private static readonly OverridesWindow _Instance = new OverridesWindow();
        public static OverridesWindow Instance => _Instance;
        /// <summary>
        /// Main window this dialog reads on open and writes to on Submit: its tabControl, design
        /// tabs, SP_ADA_Counts and AutoCalcSitePlanCounts. The extra hardware buttons and the
        /// delete-all pricing handler also write to its design tabs at once, before Submit or
        /// Cancel.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Working site plan counts and overrides. They are seeded in InitializeTabItems, read by
        /// the site plan plus/minus handlers and the recalculation paths, and assigned to the main
        /// window's SP_ADA_Counts when Submit is clicked.
        /// </summary>
        private ADACountsType _SP_Counts_Temp;
        public ADACountsType SP_Counts_Temp
        {
            get
            {
                return _SP_Counts_Temp;
            }
            set
            {
                _SP_Counts_Temp = value;
            }
        }
        /// <summary>
        /// Exposes the auto-calculation flag. Setting it only changes the field; unlike
        /// ToggleAutoCalc, it neither redraws the site plan nor enables or disables the manual
        /// controls.
        /// </summary>
        public bool AutoCalcSitePlanCounts
        {
            get
            {
                return _AutoCalcSitePlanCounts;
            }
            set
            {
                _AutoCalcSitePlanCounts = value;
            }
        }
        /// <summary>
        /// Maps each design tab header to the TabItemData entries InitializeTabItems creates for
        /// it, in this order: the Counts page, the Pricing page, then the outer tab.
        /// OverridesWindowTabControl_SelectionChanged only checks whether the dictionary holds any
        /// entries at all.
        /// </summary>
        public Dictionary<string, List<TabItemData>> TabItemDictionary = new Dictionary<string, List<TabItemData>>();
        /// <summary>
        /// Maps design tab header to a JSON-cloned copy of that tab's counts, built once in the
        /// constructor. Plus/minus clicks and clears work on the objects found here. On Submit,
        /// UpdateAllDesignTabCounts assigns these objects back to the design tabs.
        /// </summary>
        public Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary = new Dictionary<string, ADACountsType>();

        /// <summary>
        /// True means site plan counts and overrides are summed from the design tabs and the manual
        /// site plan buttons stay disabled. False lets the user set site plan overrides by hand.
        /// The constructor replaces this default with the main window's flag.
        /// </summary>
        private bool _AutoCalcSitePlanCounts = true;
        /// <summary>
        /// Stays false until InitializeTabItems has added every tab. The selection handler,
        /// PopulateSitePlanTab and ToggleAutoCalc check it so that the site plan is not summed
        /// again while tabs are still being built.
        /// </summary>
        private bool Initialized = false;
        /// <summary>
        /// Reached only from the static Instance field; it builds no controls and leaves every
        /// field at its default.
        /// </summary>
        private OverridesWindow()
        {
        }
        /// <summary>
        /// The order of steps matters. The XAML must load before the site plan controls are
        /// toggled. The design tab snapshot must exist before InitializeTabItems builds tabs from
        /// it. The selection is set last so the SelectionChanged handler, attached inside
        /// InitializeTabItems, fills the hardware and pricing totals for that tab.
        /// </summary>
        public OverridesWindow(MainWindow mainwindow)
        {
            InitializeComponent();

            _MainWindow = mainwindow;
            // The flag is read once from the main window here; Submit writes the possibly toggled
            // value back.
            _AutoCalcSitePlanCounts = _MainWindow.AutoCalcSitePlanCounts;

            // The extra hardware panel starts collapsed; the selection handlers show it only when
            // a design tab's Counts page is active.
            EH_Stack.Visibility = Visibility.Collapsed;

            // In auto mode the site plan override label, the override panel and each plus/minus
            // group are disabled, because those overrides are summed from the design tabs. Manual
            // mode enables them all. ToggleAutoCalc applies the same switch later.
            if (_AutoCalcSitePlanCounts)
            {
                SP_OverrideLabel.IsEnabled = false;
                SP_Overrides.IsEnabled = false;
                SP_EC_Buttons.IsEnabled = false;
                SP_AC_Buttons.IsEnabled = false;
                SP_RC_Buttons.IsEnabled = false;
                SP_GC_Buttons.IsEnabled = false;
                SP_TC_Buttons.IsEnabled = false;
            }
            else
            {
                SP_OverrideLabel.IsEnabled = true;
                SP_Overrides.IsEnabled = true;
                SP_EC_Buttons.IsEnabled = true;
                SP_AC_Buttons.IsEnabled = true;
                SP_RC_Buttons.IsEnabled = true;
                SP_GC_Buttons.IsEnabled = true;
                SP_TC_Buttons.IsEnabled = true;
            }

            // Makes the toggle button's checked state match the flag just read from the main
            // window.
            SetSPClearButtonState();
            
            // Must run before InitializeTabItems, which creates one outer tab per entry of this
            // map.
            DT_ADA_Counts_Dictionary = GetAllDesignTabCountsAndOverrides();

            InitializeTabItems();

            try
            {
                // This window's tab order is taken as the main window's shifted down by one, so
                // main tab 3 selects tab 2 here. Any exception raised by the assignment is written
                // to the console, and the selection made in InitializeTabItems stays.
                var offset = 1;
                OverridesWindowTabControl.SelectedIndex = _MainWindow.tabControl.SelectedIndex - offset;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }
        private void CalculateOverrideTotal()
        {
            foreach (var kvp in DT_ADA_Counts_Dictionary)
            {

            }
        }
        private Dictionary<string, Grid> _CountsTabGridDictionary = new Dictionary<string, Grid>();// { "DesignTabName", Grid Object }
        /// <summary>
        /// Creates one outer tab per design tab in DT_ADA_Counts_Dictionary, and each holds a
        /// nested TabControl with two pages. The Counts page has auto, override, total and required
        /// rows, plus a preview and plus/minus buttons. The Pricing page has a header row, an add
        /// button and a scroll viewer of line items. Names such as ADA_Count_Overrides, OEC and
        /// EC_Total, and fixed child positions, are how later handlers find these controls, so
        /// renaming or reordering breaks them. At the end it hooks selection, moves SitePlanTab
        /// last, seeds SP_Counts_Temp and sets Initialized.
        /// </summary>
        private void InitializeTabItems()
        {
            var ADA_Transparent = Brushes.Transparent;
            // Row labels start at left 2 and are 101 wide, ending at 103. Each value row therefore
            // starts at OffsetWidth 104, just right of its label, and every row shares the same
            // column positions.
            var PreviewWidth = 101;
            var OffsetWidth = 104;
            var ADA_GrayBlue = ColorHelper.GetBrushFromHexString("#FFC1E2FF");
            var ADA_GrayBlueBorder = ColorHelper.GetBrushFromHexString("#FF8AB4DB");
            var ADA_GrayBlueFore = ColorHelper.GetBrushFromHexString("#FF28323E");

            foreach (var kvp in DT_ADA_Counts_Dictionary)
            {
                var tabItem = new TabItem();
                tabItem.Header = kvp.Key;

                var TabControl = new TabControl();
                TabControl.Style = FindResource("CustomTabControlStyle4") as Style;
                TabControl.Background = Brushes.White;
                TabControl.Margin = new Thickness(3);
                // Every nested Counts/Pricing control shares this handler, which swaps the extra
                // hardware panel and the pricing totals panel. SelectionChanged bubbles, so a
                // change here also reaches OverridesWindowTabControl_SelectionChanged on the outer
                // control.
                TabControl.SelectionChanged += CountsAndPricingTabControl_SelectionChanged;


                // The Counts page is a fixed 695 by 292 grid. Each control is placed by left and
                // top margins with top-left alignment, so positions are absolute and nothing
                // flows.
                var tabItemADA = new TabItem { Header = "Counts" };
                var tabItemADAGrid = new Grid() { Width = 695, Height = 292, HorizontalAlignment = HorizontalAlignment.Left };
                tabItemADAGrid.Margin = new Thickness(0, 0, 0, 0);
                // The per-tab clear button copies its content, size and style from the site plan's
                // RectClearSitePlanOverrides so that both look the same.
                var tabItemRectClearDtOverridesButton = new Button()
                {
                    Content = RectClearSitePlanOverrides.Content,
                    Margin = new Thickness(5, 3, 0, 0),
                    Width = RectClearSitePlanOverrides.Width,
                    Height = RectClearSitePlanOverrides.Height,
                    Foreground = RectClearSitePlanOverrides.Foreground,
                    Style = RectClearSitePlanOverrides.Style,
                    HorizontalAlignment = RectClearSitePlanOverrides.HorizontalAlignment,
                    VerticalAlignment = RectClearSitePlanOverrides.VerticalAlignment,
                };
                // The Tag holds the design tab header, which btnClearDtOverrides_Click uses to
                // find the counts and grid to clear.
                tabItemRectClearDtOverridesButton.Tag = kvp.Key;
                tabItemRectClearDtOverridesButton.Click += new RoutedEventHandler(btnClearDtOverrides_Click);
                tabItemADAGrid.Children.Add(tabItemRectClearDtOverridesButton);

                // Column captions are placed by left margin over the five value columns. Ramp sits
                // higher, at top 4, with a second Accessible caption under it at top 19, making a
                // two-line caption over the third column.
                var ElevatedLabel = new Label()
                {
                    Content = "Elevated",
                    Margin = new Thickness(99, 18, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 75,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(ElevatedLabel);

                var AccessLabel = new Label()
                {
                    Content = "Accessible",
                    Margin = new Thickness(167, 18, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 75,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                tabItemADAGrid.Children.Add(AccessLabel);

                var RampLabel = new Label()
                {
                    Content = "Ramp",
                    Margin = new Thickness(254, 4, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 75,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                tabItemADAGrid.Children.Add(RampLabel);

                var RampAccessLabel = new Label()
                {
                    Content = "Accessible",
                    Margin = new Thickness(254, 19, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 75,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                tabItemADAGrid.Children.Add(RampAccessLabel);

                var GroundLabel = new Label()
                {
                    Content = "Ground",
                    Margin = new Thickness(332, 19, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 75,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                tabItemADAGrid.Children.Add(GroundLabel);

                var GroundTypeLabel = new Label()
                {
                    Content = "Ground Types",
                    Margin = new Thickness(426, 19, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = 93,
                    Height = 29,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                tabItemADAGrid.Children.Add(GroundTypeLabel);

                // Row labels sit at tops 45, 73, 117 and 160. These match the value rows built
                // below at 46, 73, 118 and 160, so each label lines up with its row.
                var CountsAutoLabel = new Label()
                {
                    Content = "Count (Auto)",
                    Margin = new Thickness(2, 45, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = PreviewWidth,
                    Height = 27,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(CountsAutoLabel);

                var OverrideLabel = new Label()
                {
                    Content = "Override",
                    Margin = new Thickness(2, 73, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = PreviewWidth,
                    Height = 27,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(OverrideLabel);

                var AdjCountsAutoLabel = new Label()
                {
                    Content = "Adj. Count",
                    Margin = new Thickness(2, 117, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = PreviewWidth,
                    Height = 27,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(AdjCountsAutoLabel);

                var RequiredCountsAutoLabel = new Label()
                {
                    Content = "Req. (Auto)",
                    Margin = new Thickness(2, 160, 0, 0),
                    BorderThickness = new Thickness(1),
                    BorderBrush = ADA_Transparent,
                    Width = PreviewWidth,
                    Height = 27,
                    FontWeight = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(RequiredCountsAutoLabel);

                // This is the read-only row of auto counts. Left margins of 0, 33, 51, 52 and 53
                // on 35-wide boxes place the columns at grid x 104, 172, 258, 345 and 433. The
                // override, total and required rows repeat these margins so all four rows stay in
                // columns.
                var ADA_CountsStackPanel = new StackPanel();
                // ClearSpecificTabOverrides skips a stack with this Name, so the auto counts
                // survive a clear.
                ADA_CountsStackPanel.Name = "ADA_Counts";
                ADA_CountsStackPanel.Orientation = Orientation.Horizontal;
                ADA_CountsStackPanel.Margin = new Thickness(OffsetWidth, 46, 0, 0);
                ADA_CountsStackPanel.VerticalAlignment = VerticalAlignment.Top;

                var ECText = new TextBox()
                {
                    Name = "EC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                // Each box shows one field of the cloned counts as text. Nothing in this window
                // edits these boxes; only the override row changes through the buttons.
                ECText.Text = kvp.Value.EC.ToString();
                ECText.Background = ADA_GrayBlue;
                ECText.BorderBrush = ADA_GrayBlueBorder;
                ECText.Foreground = ADA_GrayBlueFore;
                ECText.IsReadOnly = true;
                ECText.Visibility = Visibility.Visible;
                ADA_CountsStackPanel.Children.Add(ECText);

                var ACText = new TextBox()
                {
                    Name = "AC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(33, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                ACText.Text = kvp.Value.AC.ToString();
                ACText.Background = ADA_GrayBlue;
                ACText.BorderBrush = ADA_GrayBlueBorder;
                ACText.Foreground = ADA_GrayBlueFore;
                ACText.IsReadOnly = true;
                ADA_CountsStackPanel.Children.Add(ACText);

                var RCText = new TextBox()
                {
                    Name = "RC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(51, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                RCText.Text = kvp.Value.RC.ToString();
                RCText.Background = ADA_GrayBlue;
                RCText.BorderBrush = ADA_GrayBlueBorder;
                RCText.Foreground = ADA_GrayBlueFore;
                RCText.IsReadOnly = true;
                ADA_CountsStackPanel.Children.Add(RCText);

                var GCText = new TextBox()
                {
                    Name = "GC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(52, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                GCText.Text = kvp.Value.GC.ToString();
                GCText.Background = ADA_GrayBlue;
                GCText.BorderBrush = ADA_GrayBlueBorder;
                GCText.Foreground = ADA_GrayBlueFore;
                GCText.IsReadOnly = true;
                ADA_CountsStackPanel.Children.Add(GCText);

                var TCText = new TextBox()
                {
                    Name = "TC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(53, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TCText.Text = kvp.Value.TC.ToString();
                TCText.Background = ADA_GrayBlue;
                TCText.BorderBrush = ADA_GrayBlueBorder;
                TCText.Foreground = ADA_GrayBlueFore;
                TCText.IsReadOnly = true;
                ADA_CountsStackPanel.Children.Add(TCText);

                tabItemADAGrid.Children.Add(ADA_CountsStackPanel);


                // This is the override row. Each box is 40 high to match the stacked plus/minus
                // pair beside it. TV_Button_Click finds a box through the stack name
                // ADA_Count_Overrides and a box Name made of "O" plus the field name.
                var ADA_Count_OverridesStackPanel = new StackPanel();
                ADA_Count_OverridesStackPanel.Name = "ADA_Count_Overrides";
                ADA_Count_OverridesStackPanel.Orientation = Orientation.Horizontal;
                ADA_Count_OverridesStackPanel.Margin = new Thickness(OffsetWidth, 73, 0, 0);
                ADA_Count_OverridesStackPanel.VerticalAlignment = VerticalAlignment.Top;

                // The colour is set from the stored override when the tab is built, so a tab that
                // opens with a non-zero OEC shows it in red before any click.
                var OverridesECText = new TextBox()
                {
                    Name = "OEC",
                    Width = 35,
                    Height = 40,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = ChangeColor(kvp.Value.OEC)
                };
                OverridesECText.Text = kvp.Value.OEC.ToString();
                OverridesECText.Background = Brushes.White;
                OverridesECText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                // The box is read-only, so overrides change only through the plus/minus buttons
                // and the clear buttons.
                OverridesECText.IsReadOnly = true;
                ADA_Count_OverridesStackPanel.Children.Add(OverridesECText);


                var OverridesACText = new TextBox()
                {
                    Name = "OAC",
                    Width = 35,
                    Height = 40,
                    Margin = new Thickness(33, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = ChangeColor(kvp.Value.OAC)
                };
                OverridesACText.Text = kvp.Value.OAC.ToString();
                OverridesACText.Background = Brushes.White;
                OverridesACText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                OverridesACText.IsReadOnly = true;
                ADA_Count_OverridesStackPanel.Children.Add(OverridesACText);

                var OverridesRCText = new TextBox()
                {
                    Name = "ORC",
                    Width = 35,
                    Height = 40,
                    Margin = new Thickness(51, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = ChangeColor(kvp.Value.ORC)
                };
                OverridesRCText.Text = kvp.Value.ORC.ToString();
                OverridesRCText.Background = Brushes.White;
                OverridesRCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                OverridesRCText.IsReadOnly = true;
                ADA_Count_OverridesStackPanel.Children.Add(OverridesRCText);

                var OverridesGCText = new TextBox()
                {
                    Name = "OGC",
                    Width = 35,
                    Height = 40,
                    Margin = new Thickness(52, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = ChangeColor(kvp.Value.OGC)
                };
                OverridesGCText.Text = kvp.Value.OGC.ToString();
                OverridesGCText.Background = Brushes.White;
                OverridesGCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                OverridesGCText.IsReadOnly = true;
                ADA_Count_OverridesStackPanel.Children.Add(OverridesGCText);

                var OverridesTCText = new TextBox()
                {
                    Name = "OTC",
                    Width = 35,
                    Height = 40,
                    Margin = new Thickness(53, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = ChangeColor(kvp.Value.OTC)

                };
                OverridesTCText.Text = kvp.Value.OTC.ToString();
                OverridesTCText.Background = Brushes.White;
                OverridesTCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                OverridesTCText.IsReadOnly = true;
                ADA_Count_OverridesStackPanel.Children.Add(OverridesTCText);

                tabItemADAGrid.Children.Add(ADA_Count_OverridesStackPanel);


                // The totals row shows each base value plus its override. For example, EC 5 with
                // OEC -2 shows 3. The names EC_Total through TC_Total let TV_Button_Click and
                // ClearSpecificTabOverrides rewrite these boxes.
                var ADA_Count_TotalsStackPanel = new StackPanel();
                ADA_Count_TotalsStackPanel.Name = "ADA_Count_Totals";
                ADA_Count_TotalsStackPanel.Orientation = Orientation.Horizontal;
                ADA_Count_TotalsStackPanel.Margin = new Thickness(OffsetWidth, 118, 0, 0);
                ADA_Count_TotalsStackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                ADA_Count_TotalsStackPanel.VerticalAlignment = VerticalAlignment.Top;

                var TotalECText = new TextBox()
                {
                    Name = "EC_Total",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                // The sum is computed once here; after each click, TV_Button_Click writes the new
                // sum into this box.
                TotalECText.Text = (kvp.Value.EC + kvp.Value.OEC).ToString();
                TotalECText.Background = ColorHelper.GetBrushFromHexString("#FFF2F2F2");
                TotalECText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                TotalECText.IsReadOnly = true;
                ADA_Count_TotalsStackPanel.Children.Add(TotalECText);


                var TotalACText = new TextBox()
                {
                    Name = "AC_Total",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(33, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TotalACText.Text = (kvp.Value.AC + kvp.Value.OAC).ToString();
                TotalACText.Background = ColorHelper.GetBrushFromHexString("#FFF2F2F2");
                TotalACText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                TotalACText.IsReadOnly = true;
                ADA_Count_TotalsStackPanel.Children.Add(TotalACText);

                var TotalRCText = new TextBox()
                {
                    Name = "RC_Total",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(51, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TotalRCText.Text = (kvp.Value.RC + kvp.Value.ORC).ToString();
                TotalRCText.Background = ColorHelper.GetBrushFromHexString("#FFF2F2F2");
                TotalRCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                TotalRCText.IsReadOnly = true;
                ADA_Count_TotalsStackPanel.Children.Add(TotalRCText);

                var TotalGCText = new TextBox()
                {
                    Name = "GC_Total",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(52, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TotalGCText.Text = (kvp.Value.GC + kvp.Value.OGC).ToString();
                TotalGCText.Background = ColorHelper.GetBrushFromHexString("#FFF2F2F2");
                TotalGCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                TotalGCText.IsReadOnly = true;
                ADA_Count_TotalsStackPanel.Children.Add(TotalGCText);

                var TotalTCText = new TextBox()
                {
                    Name = "TC_Total",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(53, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TotalTCText.Text = (kvp.Value.TC + kvp.Value.OTC).ToString();
                TotalTCText.Background = ColorHelper.GetBrushFromHexString("#FFF2F2F2");
                TotalTCText.BorderBrush = ColorHelper.GetBrushFromHexString("#FFCECECE");
                TotalTCText.IsReadOnly = true;
                ADA_Count_TotalsStackPanel.Children.Add(TotalTCText);

                tabItemADAGrid.Children.Add(ADA_Count_TotalsStackPanel);

                // A divider at top 150 separates the totals row, which ends at 141 (118 + 23),
                // from the required row at 160.
                var HardwareRectangle = new Rectangle()
                {
                    Margin = new Thickness(7, 150, 0, 0),
                    Width = 508,
                    Height = 1,
                    StrokeThickness = 1,
                    Stroke = Brushes.Gray,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                tabItemADAGrid.Children.Add(HardwareRectangle);

                // This is the required row, named Required_Auto_Counts.
                // UpdateSpecificDtRequiredCounts rewrites these boxes after every plus/minus click
                // or clear, and ClearSpecificTabOverrides skips this stack when it sets boxes to
                // zero.
                var ADA_ADjustedCounts_Stack = new StackPanel();
                ADA_ADjustedCounts_Stack.Name = "Required_Auto_Counts";
                ADA_ADjustedCounts_Stack.Orientation = Orientation.Horizontal;
                ADA_ADjustedCounts_Stack.Margin = new Thickness(OffsetWidth, 160, 0, 0);
                ADA_ADjustedCounts_Stack.HorizontalAlignment = HorizontalAlignment.Left;
                ADA_ADjustedCounts_Stack.VerticalAlignment = VerticalAlignment.Top;

                var ECRequiredText = new TextBox()
                {
                    Name = "REC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                ECRequiredText.Text = kvp.Value.REC.ToString();
                ECRequiredText.Background = ADA_GrayBlue;
                ECRequiredText.BorderBrush = ADA_GrayBlueBorder;
                ECRequiredText.Foreground = ADA_GrayBlueFore;
                ECRequiredText.IsReadOnly = true;
                // The box is Hidden rather than Collapsed, so it still takes its 35 pixels and the
                // four visible required values stay under their columns.
                ECRequiredText.Visibility = Visibility.Hidden;
                ADA_ADjustedCounts_Stack.Children.Add(ECRequiredText);

                var ACRequiredText = new TextBox()
                {
                    Name = "RAC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(33, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                ACRequiredText.Text = kvp.Value.RAC.ToString();
                ACRequiredText.Background = ADA_GrayBlue;
                ACRequiredText.BorderBrush = ADA_GrayBlueBorder;
                ACRequiredText.Foreground = ADA_GrayBlueFore;
                ACRequiredText.IsReadOnly = true;
                ADA_ADjustedCounts_Stack.Children.Add(ACRequiredText);

                var RCRequiredText = new TextBox()
                {
                    Name = "RRC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(51, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                RCRequiredText.Text = kvp.Value.RRC.ToString();
                RCRequiredText.Background = ADA_GrayBlue;
                RCRequiredText.BorderBrush = ADA_GrayBlueBorder;
                RCRequiredText.Foreground = ADA_GrayBlueFore;
                RCRequiredText.IsReadOnly = true;
                ADA_ADjustedCounts_Stack.Children.Add(RCRequiredText);

                var GCRequiredText = new TextBox()
                {
                    Name = "RGC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(52, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                GCRequiredText.Text = kvp.Value.RGC.ToString();
                GCRequiredText.Background = ADA_GrayBlue;
                GCRequiredText.BorderBrush = ADA_GrayBlueBorder;
                GCRequiredText.Foreground = ADA_GrayBlueFore;
                GCRequiredText.IsReadOnly = true;
                ADA_ADjustedCounts_Stack.Children.Add(GCRequiredText);

                var TCRequiredText = new TextBox()
                {
                    Name = "RTC",
                    Width = 35,
                    Height = 23,
                    Margin = new Thickness(53, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                TCRequiredText.Text = kvp.Value.RTC.ToString();
                TCRequiredText.Background = ADA_GrayBlue;
                TCRequiredText.BorderBrush = ADA_GrayBlueBorder;
                TCRequiredText.Foreground = ADA_GrayBlueFore;
                TCRequiredText.IsReadOnly = true;
                ADA_ADjustedCounts_Stack.Children.Add(TCRequiredText);

                tabItemADAGrid.Children.Add(ADA_ADjustedCounts_Stack);

                // The preview panel sits at left 524, right of the value columns, whose last box
                // ends at 468. Each line shows a total and, except for EC, the required value
                // after a slash.
                var ADAPreviewStack = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Top,
                    Name = "ADA_Preview_Stack",
                    Margin = new Thickness(524, 19, 0, 0),
                    Width = 140
                };

                var ADA_HeaderLabel = new Label
                {
                    Content = "ADA Counts",
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Width = 93,
                    Height = 28,
                    FontWeight = FontWeights.Bold,
                    BorderThickness = new Thickness(1),
                    BorderBrush = Brushes.Transparent
                };
                ADAPreviewStack.Children.Add(ADA_HeaderLabel);

                // Each preview line pairs a 95-wide bold caption with a 60-wide value label whose
                // Name is the field plus "_Preview".
                var ADA_EC_Width = 95d;
                var ADA_Count_Width = 60d;
                var ADA_EC_Stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                var EC_Label = new Label()
                {
                    Content = "Elevated",
                    Width = ADA_EC_Width,
                    FontWeight = FontWeights.Bold
                };
                ADA_EC_Stack.Children.Add(EC_Label);
                // Content here is the integer sum itself, not a string; WPF displays it through
                // its ToString.
                var EC_Preview_Label = new Label()
                {
                    Name = "EC_Preview",
                    Width = ADA_Count_Width,
                    Content = kvp.Value.EC + kvp.Value.OEC,
                    FontWeight = FontWeights.Normal
                };
                ADA_EC_Stack.Children.Add(EC_Preview_Label);
                ADAPreviewStack.Children.Add(ADA_EC_Stack);

                var ADA_AC_Stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };

                var AC_Label = new Label()
                {
                    Content = "Accessible",
                    Width = ADA_EC_Width,
                    FontWeight = FontWeights.Bold
                };
                ADA_AC_Stack.Children.Add(AC_Label);
                // C# evaluates left to right, so AC + OAC is added as integers before "/" turns
                // the rest into a string. For example, AC 4, OAC 1 and RAC 3 show "5/3".
                var AC_Preview_Label = new Label()
                {
                    Name = "AC_Preview",
                    Width = ADA_Count_Width,
                    Content = kvp.Value.AC + kvp.Value.OAC + "/" + kvp.Value.RAC,
                    FontWeight = FontWeights.Normal
                };
                ADA_AC_Stack.Children.Add(AC_Preview_Label);
                ADAPreviewStack.Children.Add(ADA_AC_Stack);

                var ADA_RC_Stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                var RC_Label = new Label()
                {
                    Content = "Ramp Access.",
                    Width = ADA_EC_Width,
                    FontWeight = FontWeights.Bold
                };
                ADA_RC_Stack.Children.Add(RC_Label);
                var RC_Preview_Label = new Label()
                {
                    Name = "RC_Preview",
                    Width = ADA_Count_Width,
                    Content = kvp.Value.RC + kvp.Value.ORC + "/" + kvp.Value.RRC,
                    FontWeight = FontWeights.Normal
                };
                ADA_RC_Stack.Children.Add(RC_Preview_Label);
                ADAPreviewStack.Children.Add(ADA_RC_Stack);

                var ADA_GC_Stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                var GC_Label = new Label()
                {
                    Content = "Ground",
                    Width = ADA_EC_Width,
                    FontWeight = FontWeights.Bold
                };
                ADA_GC_Stack.Children.Add(GC_Label);
                var GC_Preview_Label = new Label()
                {
                    Name = "GC_Preview",
                    Width = ADA_Count_Width,
                    Content = kvp.Value.GC + kvp.Value.OGC + "/" + kvp.Value.RGC,
                    FontWeight = FontWeights.Normal
                };
                ADA_GC_Stack.Children.Add(GC_Preview_Label);
                ADAPreviewStack.Children.Add(ADA_GC_Stack);

                var ADA_TC_Stack = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                var TC_Label = new Label()
                {
                    Content = "Ground Types",
                    Width = ADA_EC_Width,
                    FontWeight = FontWeights.Bold
                };
                ADA_TC_Stack.Children.Add(TC_Label);
                var TC_Preview_Label = new Label()
                {
                    Name = "TC_Preview",
                    Width = ADA_Count_Width,
                    Content = kvp.Value.TC + kvp.Value.OTC + "/" + kvp.Value.RTC,
                    FontWeight = FontWeights.Normal
                };
                ADA_TC_Stack.Children.Add(TC_Preview_Label);
                ADAPreviewStack.Children.Add(ADA_TC_Stack);

                tabItemADAGrid.Children.Add(ADAPreviewStack);

                #region TVButtons
                // Each plus/minus pair sits in a 23-wide stack just right of its override box. The
                // lefts 143, 211, 297, 384 and 472 are the box right edges 139, 207, 293, 380 and
                // 468, each plus 4.
                var TV_Stack_EC = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Width = 23,
                    Height = 40,
                    Margin = new Thickness(143, 73, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                // Button Names use the pattern field_Plus or field_Minus. TV_Button_Click takes
                // the first two characters to build the names of the override and total boxes, so
                // the prefix must stay two letters. Look, delay and repeat interval are copied
                // from the site plan's SP_EC_Plus button.
                var TV_Button_EC_Plus = new RepeatButton()
                {
                    Name = "EC_Plus",
                    Content = SP_EC_Plus.Content,
                    FontFamily = SP_EC_Plus.FontFamily,
                    FontSize = SP_EC_Plus.FontSize,
                    Style = SP_EC_Plus.Style,
                    Width = SP_EC_Plus.Width,
                    Height = SP_EC_Plus.Height,
                    Margin = SP_EC_Plus.Margin,
                    HorizontalAlignment = SP_EC_Plus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Plus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Plus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Plus.VerticalContentAlignment,
                    Delay = SP_EC_Plus.Delay,
                    Interval = SP_EC_Plus.Interval
                };
                TV_Button_EC_Plus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_EC.Children.Add(TV_Button_EC_Plus);
                var TV_Button_EC_Minus = new RepeatButton()
                {
                    Name = "EC_Minus",
                    Content = SP_EC_Minus.Content,
                    FontFamily = SP_EC_Minus.FontFamily,
                    FontSize = SP_EC_Minus.FontSize,
                    Style = SP_EC_Minus.Style,
                    Width = SP_EC_Minus.Width,
                    Height = SP_EC_Minus.Height,
                    Margin = SP_EC_Minus.Margin,
                    HorizontalAlignment = SP_EC_Minus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Minus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Minus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Minus.VerticalContentAlignment,
                    Delay = SP_EC_Minus.Delay,
                    Interval = SP_EC_Minus.Interval
                };
                TV_Button_EC_Minus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_EC.Children.Add(TV_Button_EC_Minus);
                tabItemADAGrid.Children.Add(TV_Stack_EC);

                var TV_Stack_AC = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Width = 23,
                    Height = 40,
                    Margin = new Thickness(211, 73, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                // All five columns copy their settings from the EC site plan buttons; only the
                // Name changes per column.
                var TV_Button_AC_Plus = new RepeatButton()
                {
                    Name = "AC_Plus",
                    Content = SP_EC_Plus.Content,
                    FontFamily = SP_EC_Plus.FontFamily,
                    FontSize = SP_EC_Plus.FontSize,
                    Style = SP_EC_Plus.Style,
                    Width = SP_EC_Plus.Width,
                    Height = SP_EC_Plus.Height,
                    Margin = SP_EC_Plus.Margin,
                    HorizontalAlignment = SP_EC_Plus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Plus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Plus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Plus.VerticalContentAlignment,
                    Delay = SP_EC_Plus.Delay,
                    Interval = SP_EC_Plus.Interval
                };
                TV_Button_AC_Plus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_AC.Children.Add(TV_Button_AC_Plus);
                var TV_Button_AC_Minus = new RepeatButton()
                {
                    Name = "AC_Minus",
                    Content = SP_EC_Minus.Content,
                    FontFamily = SP_EC_Minus.FontFamily,
                    FontSize = SP_EC_Minus.FontSize,
                    Style = SP_EC_Minus.Style,
                    Width = SP_EC_Minus.Width,
                    Height = SP_EC_Minus.Height,
                    Margin = SP_EC_Minus.Margin,
                    HorizontalAlignment = SP_EC_Minus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Minus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Minus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Minus.VerticalContentAlignment,
                    Delay = SP_EC_Minus.Delay,
                    Interval = SP_EC_Minus.Interval
                };
                TV_Button_AC_Minus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_AC.Children.Add(TV_Button_AC_Minus);
                tabItemADAGrid.Children.Add(TV_Stack_AC);

                var TV_Stack_RC = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Width = 23,
                    Height = 40,
                    Margin = new Thickness(297, 73, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                var TV_Button_RC_Plus = new RepeatButton()
                {
                    Name = "RC_Plus",
                    Content = SP_EC_Plus.Content,
                    FontFamily = SP_EC_Plus.FontFamily,
                    FontSize = SP_EC_Plus.FontSize,
                    Style = SP_EC_Plus.Style,
                    Width = SP_EC_Plus.Width,
                    Height = SP_EC_Plus.Height,
                    Margin = SP_EC_Plus.Margin,
                    HorizontalAlignment = SP_EC_Plus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Plus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Plus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Plus.VerticalContentAlignment,
                    Delay = SP_EC_Plus.Delay,
                    Interval = SP_EC_Plus.Interval
                };
                TV_Button_RC_Plus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_RC.Children.Add(TV_Button_RC_Plus);
                var TV_Button_RC_Minus = new RepeatButton()
                {
                    Name = "RC_Minus",
                    Content = SP_EC_Minus.Content,
                    FontFamily = SP_EC_Minus.FontFamily,
                    FontSize = SP_EC_Minus.FontSize,
                    Style = SP_EC_Minus.Style,
                    Width = SP_EC_Minus.Width,
                    Height = SP_EC_Minus.Height,
                    Margin = SP_EC_Minus.Margin,
                    HorizontalAlignment = SP_EC_Minus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Minus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Minus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Minus.VerticalContentAlignment,
                    Delay = SP_EC_Minus.Delay,
                    Interval = SP_EC_Minus.Interval
                };
                TV_Button_RC_Minus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_RC.Children.Add(TV_Button_RC_Minus);
                tabItemADAGrid.Children.Add(TV_Stack_RC);

                var TV_Stack_GC = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Width = 23,
                    Height = 40,
                    Margin = new Thickness(384, 73, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                var TV_Button_GC_Plus = new RepeatButton()
                {
                    Name = "GC_Plus",
                    Content = SP_EC_Plus.Content,
                    FontFamily = SP_EC_Plus.FontFamily,
                    FontSize = SP_EC_Plus.FontSize,
                    Style = SP_EC_Plus.Style,
                    Width = SP_EC_Plus.Width,
                    Height = SP_EC_Plus.Height,
                    Margin = SP_EC_Plus.Margin,
                    HorizontalAlignment = SP_EC_Plus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Plus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Plus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Plus.VerticalContentAlignment,
                    Delay = SP_EC_Plus.Delay,
                    Interval = SP_EC_Plus.Interval
                };
                TV_Button_GC_Plus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_GC.Children.Add(TV_Button_GC_Plus);
                var TV_Button_GC_Minus = new RepeatButton()
                {
                    Name = "GC_Minus",
                    Content = SP_EC_Minus.Content,
                    FontFamily = SP_EC_Minus.FontFamily,
                    FontSize = SP_EC_Minus.FontSize,
                    Style = SP_EC_Minus.Style,
                    Width = SP_EC_Minus.Width,
                    Height = SP_EC_Minus.Height,
                    Margin = SP_EC_Minus.Margin,
                    HorizontalAlignment = SP_EC_Minus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Minus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Minus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Minus.VerticalContentAlignment,
                    Delay = SP_EC_Minus.Delay,
                    Interval = SP_EC_Minus.Interval
                };
                TV_Button_GC_Minus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_GC.Children.Add(TV_Button_GC_Minus);
                tabItemADAGrid.Children.Add(TV_Stack_GC);

                var TV_Stack_TC = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Width = 23,
                    Height = 40,
                    Margin = new Thickness(472, 73, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };
                var TV_Button_TC_Plus = new RepeatButton()
                {
                    Name = "TC_Plus",
                    Content = SP_EC_Plus.Content,
                    FontFamily = SP_EC_Plus.FontFamily,
                    FontSize = SP_EC_Plus.FontSize,
                    Style = SP_EC_Plus.Style,
                    Width = SP_EC_Plus.Width,
                    Height = SP_EC_Plus.Height,
                    Margin = SP_EC_Plus.Margin,
                    HorizontalAlignment = SP_EC_Plus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Plus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Plus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Plus.VerticalContentAlignment,
                    Delay = SP_EC_Plus.Delay,
                    Interval = SP_EC_Plus.Interval
                };
                TV_Button_TC_Plus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_TC.Children.Add(TV_Button_TC_Plus);
                var TV_Button_TC_Minus = new RepeatButton()
                {
                    Name = "TC_Minus",
                    Content = SP_EC_Minus.Content,
                    FontFamily = SP_EC_Minus.FontFamily,
                    FontSize = SP_EC_Minus.FontSize,
                    Style = SP_EC_Minus.Style,
                    Width = SP_EC_Minus.Width,
                    Height = SP_EC_Minus.Height,
                    Margin = SP_EC_Minus.Margin,
                    HorizontalAlignment = SP_EC_Minus.HorizontalAlignment,
                    HorizontalContentAlignment = SP_EC_Minus.HorizontalContentAlignment,
                    VerticalAlignment = SP_EC_Minus.VerticalAlignment,
                    VerticalContentAlignment = SP_EC_Minus.VerticalContentAlignment,
                    Delay = SP_EC_Minus.Delay,
                    Interval = SP_EC_Minus.Interval
                };
                TV_Button_TC_Minus.Click += new RoutedEventHandler(TV_Button_Click);
                TV_Stack_TC.Children.Add(TV_Button_TC_Minus);
                tabItemADAGrid.Children.Add(TV_Stack_TC);
                #endregion
                // The grid becomes the Counts page content; nothing else is added to it after this
                // point.
                tabItemADA.Content = tabItemADAGrid;
                // The grid is stored by header for GetTextBoxByName, GetLabelByName and
                // ClearSpecificTabOverrides. Headers come from dictionary keys and are unique, so
                // each gets exactly one grid.
                if (!_CountsTabGridDictionary.ContainsKey(kvp.Key))
                    _CountsTabGridDictionary.Add(kvp.Key, tabItemADAGrid);
                TabControl.Items.Add(tabItemADA);
                // This is the first of three TabItemData entries for this header. Keys are unique
                // and TabItemDictionary starts empty, so this branch creates the list, and the
                // Pricing and outer-tab entries below are appended to it.
                if (!TabItemDictionary.ContainsKey(kvp.Key))
                {
                    // The Counts page is recorded with Tier 2; the outer design tab is recorded
                    // later with Tier 1.
                    var newTabItemData = new TabItemData()
                    {
                        Tier = 2,
                        Key = kvp.Key,
                        Header = kvp.Key,
                        Name = kvp.Key,
                        TabItem = tabItemADA
                    };
                    var newTabItemDataList = new List<TabItemData>() { newTabItemData };
                    TabItemDictionary.Add(kvp.Key, newTabItemDataList);
                }
                else
                {
                    var newTabItemData = new TabItemData()
                    {
                        Tier = 2,
                        Key = kvp.Key,
                        Header = kvp.Key,
                        Name = kvp.Key,
                        TabItem = tabItemADA
                    };
                    TabItemDictionary[kvp.Key].Add(newTabItemData);
                }


                // This is the Pricing page for this design tab; its content is built in the region
                // below.
                var tabItemPrice = new TabItem { Header = "Pricing" };
                // The page is collapsed when the user feature string is REP in any letter case.
                // The page is still built, so its overrides are still read, totalled and
                // submitted.
                if (PlayDesigner.Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "REP")
                    tabItemPrice.Visibility = Visibility.Collapsed;
                // For the development user the page header uses the main window's CustomBlue
                // brush.
                if (PlayDesigner.Data_Structures.PDU.Instance.User_Name == PlayDesigner.Data_Structures.PDU.Instance.DevUser)
                    tabItemPrice.Foreground = _MainWindow.CustomBlue;

                var tabItemPriceStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(3) };

                #region Pricing Override Content
                // The header row is made of read-only text boxes used as fixed captions.
                // IsHitTestVisible false keeps them from taking clicks or focus.
                var PricingOverridesHeaderStack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                var PricingOverridesHeaderDescription = new TextBox()
                {
                    Text = "Price Override Description",
                    Width = 320,
                    Height = 27,
                    Margin = new Thickness(0),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    IsHitTestVisible = false
                };
                PricingOverridesHeaderStack.Children.Add(PricingOverridesHeaderDescription);
                var PricingOverridesHeaderPrice = new TextBox()
                {
                    Text = "Price",
                    Width = 65,
                    Height = 27,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    IsHitTestVisible = false
                };
                PricingOverridesHeaderStack.Children.Add(PricingOverridesHeaderPrice);
                var PricingOverridesHeaderDiscount = new TextBox()
                {
                    Text = "Disc. %",
                    Width = 60,
                    Height = 27,
                    Margin = new Thickness(0),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    IsHitTestVisible = false
                };
                PricingOverridesHeaderStack.Children.Add(PricingOverridesHeaderDiscount);
                var PricingOverridesHeaderOverride = new TextBox()
                {
                    Text = "Override",
                    Width = 70,
                    Height = 27,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    IsHitTestVisible = false
                };
                PricingOverridesHeaderStack.Children.Add(PricingOverridesHeaderOverride);

                var PricingOverridesHeaderCostPercent = new TextBox()
                {
                    Text = "Cost %",
                    Width = 50,
                    Height = 27,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    HorizontalContentAlignment = HorizontalAlignment.Right,

                    IsHitTestVisible = false
                };
                PricingOverridesHeaderStack.Children.Add(PricingOverridesHeaderCostPercent);

                // BtnAddLineItem_Click climbs from this button through its Parent chain to find
                // the line item stack. The button must therefore stay a direct child of this
                // header row, and the row a direct child of tabItemPriceStack.
                var PricingOverridesAddButton = new Button()
                {
                    Content = "\uE109",
                    Width = 25,
                    Height = 23,
                    Margin = new Thickness(55, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    BorderThickness = new Thickness(0),
                    Foreground = Brushes.Black,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontSize = 12,
                    Style = ButtonTemplate_LightBlue.Style
                };
                PricingOverridesAddButton.Click += new RoutedEventHandler(BtnAddLineItem_Click);

                PricingOverridesHeaderStack.Children.Add(PricingOverridesAddButton);

                // tabItemPriceStack holds, in order, the header row (0), a hidden divider (1) and
                // the scroll viewer (2). UpdatePricingOverrides, BtnDeleteAll_Click and
                // BtnAddLineItem_Click all index Children[2], so this order must not change.
                tabItemPriceStack.Children.Add(PricingOverridesHeaderStack);
                var PricingOverrideTabLine = new Rectangle()
                {
                    Width = 655,
                    Height = 1,
                    StrokeThickness = 1,
                    Stroke = Brushes.LightGray,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Visibility = Visibility.Hidden,
                };
                // The divider is Hidden, not removed, so it keeps the scroll viewer at index 2.
                tabItemPriceStack.Children.Add(PricingOverrideTabLine);

                // Rows scroll inside a viewer 175 high. A row is a 5-pixel top margin plus a
                // 170-high description, which makes 175, so exactly one row fills the view and any
                // further row scrolls.
                var pricingOverridesScrollViewer = new ScrollViewer()
                {
                    Width = 675,
                    Height = 175,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 5, 0, 5),
                };

                var PricingOverridesLineItemsStack = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                var NewPricingContentStack = new StackPanel()
                {
                    Orientation = Orientation.Vertical
                };
                // GeneratePricingOverrideContent returns a new stack, which replaces the one
                // created just above. The returned stack becomes Children[0] of the viewer's
                // content, which is where every handler looks for the rows.
                NewPricingContentStack = GeneratePricingOverrideContent(kvp.Key);

                var PricingOverridesTabStack = NewPricingContentStack;

                PricingOverridesLineItemsStack.Children.Add(PricingOverridesTabStack);
                pricingOverridesScrollViewer.Content = PricingOverridesLineItemsStack;
                tabItemPriceStack.Children.Add(pricingOverridesScrollViewer);
                #endregion

                tabItemPrice.Content = tabItemPriceStack;
                TabControl.Items.Add(tabItemPrice);

                // This is the Pricing entry. The key already exists from the Counts entry, so the
                // else branch runs and the entry gets only Header and TabItem.
                if (!TabItemDictionary.ContainsKey(kvp.Key))
                {
                    var newTabItemData = new TabItemData()
                    {
                        Tier = 2,
                        Key = kvp.Key,
                        Header = kvp.Key,
                        Name = kvp.Key,
                        TabItem = tabItemPrice
                    };
                    var newTabItemDataList = new List<TabItemData>() { newTabItemData };
                    TabItemDictionary.Add(kvp.Key, newTabItemDataList);
                }
                else
                {
                    var newTabItemData = new TabItemData()
                    {
                        Header = kvp.Key,
                        TabItem = tabItemPrice
                    };
                    TabItemDictionary[kvp.Key].Add(newTabItemData);
                }

                // The outer tab's content is the nested control. TV_Button_Click and
                // BtnAddLineItem_Click climb this Parent chain to read the outer tab's Header as
                // the design tab name.
                tabItem.Content = TabControl;

                // A blue header marks design tabs that held pricing overrides when the window
                // opened, because only those were added to the dictionary by
                // GetAllDesignTabCountsAndOverrides.
                if (_PricingOverridesDictionary.ContainsKey(kvp.Key))
                    tabItem.Foreground = Brushes.Blue;

                // This is the outer tab entry with Tier 1. It is the third entry for the header,
                // so it is appended to the existing list.
                if (!TabItemDictionary.ContainsKey(kvp.Key))
                {
                    var newTabItemData = new TabItemData()
                    {
                        Tier = 1,
                        Key = kvp.Key,
                        Header = kvp.Key,
                        Name = kvp.Key,
                        TabItem = tabItem
                    };
                    var newTabItemDataList = new List<TabItemData>() { newTabItemData };
                    TabItemDictionary.Add(kvp.Key, newTabItemDataList);
                }
                else
                {
                    var newTabItemData = new TabItemData()
                    {
                        Tier = 1,
                        Key = kvp.Key,
                        Header = kvp.Key,
                        Name = kvp.Key,
                        TabItem = tabItem
                    };
                    TabItemDictionary[kvp.Key].Add(newTabItemData);
                }

                // Outer tabs are appended after the tabs the XAML already holds, including
                // SitePlanTab, which is moved to the end below.
                OverridesWindowTabControl.Items.Add(tabItem);
            }


            //Add the event at the end
            OverridesWindowTabControl.SelectionChanged += OverridesWindowTabControl_SelectionChanged;
            // If this changes the selection, the handler just attached runs with Initialized still
            // false. It then sets panels, pricing totals and extra hardware fields but does not
            // sum the site plan.
            OverridesWindowTabControl.SelectedIndex = 0;

            // SitePlanTab is removed and inserted at Items.Count, so it comes after all design
            // tabs, which take indexes from 0 upward.
            OverridesWindowTabControl.Items.Remove(SitePlanTab);
            OverridesWindowTabControl.Items.Insert(
                OverridesWindowTabControl.Items.Count,
                SitePlanTab);


            // Auto mode sums base counts and overrides from every design tab. Manual mode starts
            // from the main window's saved site plan counts, keeps their overrides, sums only the
            // base counts and shows the recalculate button.
            if (_AutoCalcSitePlanCounts)
            {
                //Calculate the Auto Count, call calculate
                SP_Counts_Temp = Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                CalculateSPRequiredCounts_Button.Visibility = Visibility.Hidden;
            }
            else
            {
                // The recalculate button is shown only in manual mode, where the site plan
                // overrides are not derived from the design tabs.
                CalculateSPRequiredCounts_Button.Visibility = Visibility.Visible;
                //Populate with Override
                SP_Counts_Temp = _MainWindow.SP_ADA_Counts;
                // Passing false keeps the overrides from the saved site plan counts while the base
                // values are summed fresh from the design tabs.
                SP_Counts_Temp = Calc_SP_ADA_Counts(false, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                PopulateSitePlanTab(SP_Counts_Temp);
            }

            // Initialized is set before the final PopulateSitePlanTab. In auto mode that call
            // therefore sums the design tabs once more before filling the site plan boxes.
            Initialized = true;
            PopulateSitePlanTab(SP_Counts_Temp);
        }
        /// <summary>
        /// Builds one horizontal pricing row tagged with the design tab header. The children are,
        /// in order, Description (0), Price (1), Discount (2), Calc button (3), Override (4), Cost
        /// % (5) and Cost code (6). Only the first row adds a remove button (7).
        /// GetTotalOverrideForTab and BtnDeleteLineItem_Click read fields by these indexes and
        /// recognise the first row by its 8 children.
        /// </summary>
        private StackPanel GenerateNewLineItem(string key, PlayDesignerData.PricingOverride PricingOverride, bool first)
        {
            var height = 26d;
            // The description is 170 high, wrapping and accepts Return, while the numeric boxes
            // are 26 high, so the description sets the row height.
            var textHeight = 170;
            var LineItemStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0),
                Tag = key
            };

            var LineItemDescription = new TextBox()
            {
                Text = PricingOverride.Description,
                Width = 320,
                Height = textHeight,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(3),
                TextWrapping = TextWrapping.Wrap,
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Top,
                AcceptsReturn = true,
                IsReadOnly = false,
                Tag = key
            };
            LineItemDescription.TextChanged += new TextChangedEventHandler(OverrideDescription_TextChanged);
            LineItemStack.Children.Add(LineItemDescription);

            // The Price box starts at "0" and is filled below only when a non-zero percent lets it
            // be derived.
            var LineItemPrice = new TextBox()
            {
                Text = "0",
                Width = 65,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = false,
                Tag = key
            };
            // Price is worked back from the stored override and percent, reversing the Calc
            // button. For example, Override 220 with Percent 10 gives |220 / 110 × 100| = 200.
            // With Percent 0 the box keeps "0".
            if (PricingOverride.Percent != 0)
                LineItemPrice.Text = Math.Abs((PricingOverride.Override / (PricingOverride.Percent + 100)) * 100).ToString();
            LineItemStack.Children.Add(LineItemPrice);


            // The Discount box shows Percent as a whole percentage added to the price: 10 means
            // plus 10 percent and -15 means minus 15 percent.
            var LineItemDiscount = new TextBox()
            {
                Text = PricingOverride.Percent.ToString(),
                Width = 25,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = false,
                Tag = key
            };
            LineItemStack.Children.Add(LineItemDiscount);

            // The Calc button's Tag list (set below) holds the Price, Discount and Override boxes,
            // in that order. BtnCalcDiscountLineItem_Click reads them by index 0, 1 and 2.
            var LineItemOverrideCalc = new Button()
            {
                Content = "Calc",
                Width = 40,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0),
                Foreground = Brushes.Black,
                FontFamily = new FontFamily(PlayDesignerUserExt.DefaultPromptFont),
                FontSize = 12,
                Style = ButtonTemplate_LightGray.Style
            };

            LineItemOverrideCalc.Click += new RoutedEventHandler(BtnCalcDiscountLineItem_Click);

            // The Override box holds the stored override amount. This is the value that
            // GetTotalOverrideForTab reads and that feeds every total.
            var LineItemOverride = new TextBox()
            {
                Text = PricingOverride.Override.ToString(),
                Width = 65,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = false,
                Tag = key
            };
            LineItemOverride.TextChanged += new TextChangedEventHandler(OverridePrice_TextChanged);

            // The Cost % box is stored in CostPercent when the rows are read back; no total uses
            // it.
            var LineItemCostPercent = new TextBox()
            {
                Text = PricingOverride.CostPercent.ToString(),
                Width = 25,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = false,
                Tag = key
            };

            // A row whose CostCode is exactly the empty string gets a new five-digit hex code from
            // GenerateRandomNumber.
            if (PricingOverride.CostCode == string.Empty)//if they are new, generate
                PricingOverride.CostCode = GenerateRandomNumber();
            // The cost code box is read-only and shown on a WhiteSmoke background. Its text is
            // cleared below for every row except the first.
            var LineItemCostCode = new TextBox()
            {
                Text = PricingOverride.CostCode,
                Width = 60,
                Height = height,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                Background = Brushes.WhiteSmoke,
                FontWeight = FontWeights.Normal,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = true,
                Tag = key
            };

            var OverrideRowsList = new List<object>();
            OverrideRowsList.Add(LineItemPrice);  //0
            OverrideRowsList.Add(LineItemDiscount); //1
            OverrideRowsList.Add(LineItemOverride); //2
            LineItemOverrideCalc.Tag = OverrideRowsList;
            LineItemStack.Children.Add(LineItemOverrideCalc);
            LineItemStack.Children.Add(LineItemOverride);
            LineItemStack.Children.Add(LineItemCostPercent);
            // Only the first row shows its cost code and a remove button. Later rows keep an empty
            // cost code box as child 6 so their indexes still match, and GetTotalOverrideForTab
            // gives them the first row's code.
            if (first)
            {
                LineItemStack.Children.Add(LineItemCostCode);

                var LineItemRemove = new Button()
                {
                    Content = "\uE10A",
                    Width = 25,
                    Height = height,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Top,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    BorderThickness = new Thickness(0),
                    Foreground = Brushes.Black,
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontSize = 12,
                    Style = ButtonTemplate_LightGrayRed.Style
                };
                // The remove button's Tag holds the header, but BtnDeleteLineItem_Click reads the
                // header from the row's own Tag.
                LineItemRemove.Tag = key;
                LineItemRemove.Click += new RoutedEventHandler(BtnDeleteLineItem_Click);
                LineItemStack.Children.Add(LineItemRemove);
            }
            else
            {
                LineItemCostCode.Text = "";
                LineItemStack.Children.Add(LineItemCostCode);
            }
            return LineItemStack;
        }
        /// <summary>
        /// Sets Override to Price × (100 + Discount) / 100, rounded to two decimals. Price 200
        /// gives 220 with Discount 10 and 170 with Discount -15. Any exception is written to the
        /// console.
        /// </summary>
        private void BtnCalcDiscountLineItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    var Button = sender as Button;
                    var Tag = Button.Tag as List<object>;
                    double.TryParse((Tag[0] as TextBox).Text, out double price);
                    // TryParse leaves 0 when parsing fails, so text such as "abc" is replaced by
                    // "0"; a typed 0 is rewritten the same way. With price 0 the override becomes
                    // 0 whatever the discount.
                    if (price == 0)
                        (Tag[0] as TextBox).Text = "0";
                    double.TryParse((Tag[1] as TextBox).Text, out double discount);
                    if (discount == 0)
                        (Tag[1] as TextBox).Text = "0";

                    // With Discount 0 the factor is 1, so the override copies the price, for
                    // example 150.25 stays 150.25.
                    double first = Math.Round(price * ((100 + (discount)) / 100), 2);
                    var targetTextBox = Tag[2] as TextBox;
                    targetTextBox.Text = first.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Reads every design tab's Pricing rows back into _PricingOverridesDictionary through
        /// GetTotalOverrideForTab, then shows the project-wide total. The path follows what
        /// InitializeTabItems built: Items[1] of the nested control is Pricing, and the scroll
        /// viewer's content holds the row stack as Children[0].
        /// </summary>
        private void UpdatePricingOverrides()
        {

            foreach (TabItem tabItem in OverridesWindowTabControl.Items)
            {

                // The site plan tab has no pricing rows and is passed over. The match is exact, so
                // the header must read "Site Plan".
                if (tabItem.Header.ToString() == "Site Plan")
                {

                }
                else
                {
                    // This assumes every tab other than the site plan was built by
                    // InitializeTabItems, with a nested TabControl whose second page is Pricing.
                    var countsAndPricingTabControl = tabItem.Content as TabControl;
                    var pricingTab = countsAndPricingTabControl.Items[1] as TabItem;
                    var tabItemPriceStack = pricingTab.Content as StackPanel;
                    var PricingOverridesTabStack = ((tabItemPriceStack.Children[2] as ScrollViewer).Content as StackPanel).Children[0] as StackPanel;//tabItemPriceStack is the master, .Children[2] is the scrollviewer, .Content is the last StackPanel, PricingOverridesTabStack

                    // Typed edits in the pricing rows reach the dictionary only through scans like
                    // this one, because the rows' TextChanged handlers do nothing.
                    GetTotalOverrideForTab(PricingOverridesTabStack, tabItem.Header.ToString());
                    //now where the PriceOverrides dict has been updated, get the new total:
                    double total = GetAllPricingOverridesTotal();
                    // The project total is recomputed after each tab's scan, so after the loop it
                    // reflects every tab.
                    TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(total);
                }
            }
        }
        /// <summary>
        /// The Update button refreshes the dictionary and totals from the typed rows without
        /// touching the main window.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdatePricingOverrides();
        }
        /// <summary>
        /// Builds the row stack for one design tab. It adds one row per stored override, or a
        /// single blank row when the stored list is empty. A tab with no entry, or an empty key,
        /// gets an empty stack. The new stack is then scanned so the dictionary entry matches its
        /// rows.
        /// </summary>
        private StackPanel GeneratePricingOverrideContent(string key)
        {
            var PricingOverridesTabStack = new StackPanel() { Orientation = Orientation.Vertical };

            // An empty key skips all row building and leaves the stack empty.
            if (key != string.Empty)
            {
                if (_PricingOverridesDictionary.ContainsKey(key))
                {
                    var list = _PricingOverridesDictionary[key];
                    // A stored but empty list still gets one blank first row, so the tab always
                    // has a row carrying a cost code and a remove button.
                    if (list.Count > 0)
                    {
                        double sum = 0d;
                        foreach (var po in list)
                        {
                            sum += po.Override;
                            // The stack is empty only for the first call, so only the first row
                            // gets first = true. For example, three stored overrides give one
                            // 8-child row and then two 7-child rows.
                            PricingOverridesTabStack.Children.Add(GenerateNewLineItem(key, po, PricingOverridesTabStack.Children.Count == 0));
                        }
                        // This shows the tab's own sum while tabs are being built; later scans or
                        // tab changes may overwrite it with the project total.
                        TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(sum);
                    }
                    else
                    {
                        //Add in a base line
                        var po = new PlayDesignerData.PricingOverride() { Override = 0 };
                        // The blank row's PricingOverride gets a new cost code in
                        // GenerateNewLineItem only if its CostCode is the empty string.
                        PricingOverridesTabStack.Children.Add(GenerateNewLineItem(key, po, PricingOverridesTabStack.Children.Count == 0));
                        // At this point _PricingOverridesTotal still holds whatever the previous
                        // scan left.
                        TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(_PricingOverridesTotal);
                    }
                }


            }

            // This also runs for an empty stack. With the window's tab control showing a
            // selection, no row sets Key, so an empty list is stored under the empty string.
            GetTotalOverrideForTab(PricingOverridesTabStack, key);//key is HeaderName of the tabItem
            return PricingOverridesTabStack;
        }
        /// <summary>
        /// Sum of Override over the rows of the most recently scanned tab. It is reset at the start
        /// of each scan and used for that tab's total label.
        /// </summary>
        private double _PricingOverridesTotal = 0;
        /// <summary>
        /// Maps design tab header to its pricing overrides. It is seeded with the design tabs' own
        /// lists, replaced per tab by scans and deletes, and cleared by BtnDeleteAll_Click.
        /// UpdateAllDesignTabPricingOverrides copies it onto the design tabs on Submit.
        /// </summary>
        private Dictionary<string, List<PlayDesignerData.PricingOverride>> _PricingOverridesDictionary = new Dictionary<string, List<PlayDesignerData.PricingOverride>>();
        /// <summary>
        /// Rebuilds one tab's override list from its row controls and stores it under the header
        /// found in the rows' Tag; TabItemHeader is not used for this. Numbers pass through
        /// GetDoubleFromDollarText, so "$1,200" reads as 1200 and empty text as 0. Nothing happens
        /// while the window's tab control has no selection, and any exception is swallowed, leaving
        /// the stored entry unchanged.
        /// </summary>
        private void GetTotalOverrideForTab(StackPanel VerticalStack, string TabItemHeader)
        {
            // The index constants follow GenerateNewLineItem's child order. Index 0 holds the
            // description box, which is why Description below is read through DTPriceIndex. The
            // Price box (child 1) is never stored; GenerateNewLineItem derives it again from
            // Override and Percent.
            var DTPriceIndex = 0;
            var DTDiscountIndex = 2;
            var DTOverrideIndex = 4;
            var DTCostPercentIndex = 5;
            var DTCostCodeIndex = 6;
            try
            {
                // With no outer tab selected, the whole scan is skipped and the dictionary keeps
                // its old entries.
                if (this.OverridesWindowTabControl.SelectedIndex != -1)
                {
                    // The per-tab total starts from 0 on every scan, so it never carries over from
                    // another tab.
                    _PricingOverridesTotal = 0;
                    var PricingOverridesList = new List<PlayDesignerData.PricingOverride>();//This is the Value in dictionary of POverrides tied to tabHeader
                    var Key = string.Empty;
                    foreach (var child in VerticalStack.Children)
                    {
                        if (child is StackPanel)
                        {
                            var newPricingOverride = new PlayDesignerData.PricingOverride();
                            var Stack = child as StackPanel;
                            // Key is the row's Tag, the design tab header, so the last row read
                            // decides the dictionary key.
                            Key = Stack.Tag.ToString();
                            // Rows built by GenerateNewLineItem start with a TextBox. The else-if
                            // branch reads a nested layout whose child 0 is a stack holding the
                            // description and whose child 1 holds the value boxes at the same
                            // indexes.
                            if (Stack.Children[DTPriceIndex] is TextBox)//Check Order
                            {
                                double overrideAmt = GetDoubleFromDollarText((Stack.Children[DTOverrideIndex] as TextBox).Text);
                                double hardwarePercent = GetDoubleFromDollarText((Stack.Children[DTDiscountIndex] as TextBox).Text);
                                double costPercent = 0;
                                if (Stack.Children[DTCostPercentIndex] is TextBox)
                                    costPercent = GetDoubleFromDollarText((Stack.Children[DTCostPercentIndex] as TextBox).Text);
                                var tempCostCode = "N/A";
                                // Each row first takes the cost code from the first row's child 6.
                                // Only a first row, with 8 children, then reads its own box. So
                                // every row ends up with the first row's code, or "N/A" if no code
                                // box is found.
                                if (VerticalStack.Children.Count > 0 && VerticalStack.Children[0] is StackPanel)
                                {
                                    var tempHorizStack = (VerticalStack.Children[0] as StackPanel);
                                    if (tempHorizStack.Children[DTCostCodeIndex] is TextBox)
                                        tempCostCode = (tempHorizStack.Children[DTCostCodeIndex] as TextBox).Text;//update CostCode here
                                }
                                if (Stack.Children.Count == 8 && Stack.Children[DTCostCodeIndex] is TextBox)
                                    tempCostCode = (Stack.Children[DTCostCodeIndex] as TextBox).Text;//update CostCode here

                                // Description, Override, Percent, CostPercent and CostCode come
                                // from the row. ID, TabIndex and timestamps are left at their
                                // defaults.
                                newPricingOverride = new PlayDesignerData.PricingOverride()
                                {
                                    DesignTab = Key,
                                    Description = (Stack.Children[DTPriceIndex] as TextBox).Text,
                                    Override = overrideAmt,
                                    Percent = hardwarePercent,
                                    CostPercent = costPercent,
                                    CostCode = tempCostCode
                                };
                            }
                            else if (Stack.Children[0] is StackPanel)//Check Order
                            {
                                double overrideAmt = GetDoubleFromDollarText((((Stack.Children[1] as StackPanel)).Children[DTOverrideIndex] as TextBox).Text);
                                double hardwarePercent = GetDoubleFromDollarText((((Stack.Children[1] as StackPanel)).Children[DTDiscountIndex] as TextBox).Text);
                                double costPercent = 0;
                                if (((Stack.Children[1] as StackPanel)).Children[DTCostPercentIndex] is TextBox)
                                    costPercent = GetDoubleFromDollarText(((((Stack.Children[1] as StackPanel)).Children[DTCostPercentIndex] as TextBox)).Text);
                                var tempCostCode = "N/A";
                                if (((Stack.Children[1] as StackPanel)).Children[DTCostCodeIndex] is TextBox)
                                    tempCostCode = (((Stack.Children[1] as StackPanel)).Children[DTCostCodeIndex] as TextBox).Text;//update CostCode here                                                                                                                 

                                newPricingOverride = new PlayDesignerData.PricingOverride()
                                {
                                    DesignTab = Key,
                                    Description = (((Stack.Children[0] as StackPanel)).Children[DTPriceIndex] as TextBox).Text,
                                    Override = overrideAmt,
                                    Percent = hardwarePercent,
                                    CostPercent = costPercent,
                                    CostCode = tempCostCode
                                };
                            }
                            // A StackPanel child matching neither layout still adds a default
                            // PricingOverride to the list and to the total.
                            _PricingOverridesTotal += newPricingOverride.Override;
                            PricingOverridesList.Add(newPricingOverride);
                        }
                    }

                    // Assigning by key replaces the whole list for that header, so rows removed
                    // from the screen also drop out here. The design tabs' own lists stay
                    // untouched until Submit.
                    _PricingOverridesDictionary[Key] = PricingOverridesList;

                    //Get the total for all Pricing Overrides
                    double total = GetAllPricingOverridesTotal();

                    // The labels change only when the scanned tab is the one selected. Scans of
                    // other tabs, as in UpdatePricingOverrides' loop, leave the visible totals
                    // alone.
                    if ((this.OverridesWindowTabControl.Items[this.OverridesWindowTabControl.SelectedIndex] as TabItem).Header.ToString() == Key)
                    {
                        TotalTabPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(_PricingOverridesTotal);
                        TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(total);
                    }
                }
            }
            catch
            {

            }
        }
        private void OverridePrice_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void OverrideDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #region site plan stuff
        /// <summary>
        /// Makes the bottom panels match the nested page: index 0 (Counts) shows the extra hardware
        /// panel, and index 1 (Pricing) shows the pricing totals. UpdateLayout forces an immediate
        /// layout pass after the visibility change.
        /// </summary>
        private void CountsAndPricingTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is TabControl)
            {
                if ((sender as TabControl).SelectedIndex != -1)
                {
                    var tabControl = sender as TabControl;

                    switch (tabControl.SelectedIndex)
                    {
                        case -1:
                            break;
                        case 0://Count
                            EH_Stack.Visibility = Visibility.Visible;
                            OverridePricingTotal_Stack.Visibility = Visibility.Collapsed;
                            // The layout pass runs at once, so the panel sizes are current before
                            // any later handler reads them.
                            UpdateLayout();
                            break;
                        case 1://Pricing
                            EH_Stack.Visibility = Visibility.Collapsed;
                            OverridePricingTotal_Stack.Visibility = Visibility.Visible;
                            UpdateLayout();
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Header of the outer tab selected last. The extra hardware handlers use it to find the
        /// matching design tab in the main window; it holds "Site Plan" when the site plan is
        /// selected.
        /// </summary>
        private string _SelectedTab = string.Empty;

        /// <summary>
        /// Runs on outer tab changes and on changes bubbling up from the nested pages. It records
        /// the header and chooses the bottom panel. It refreshes the tab and project pricing totals
        /// and the extra hardware fields from the matching design tab. In auto mode after
        /// construction, it also sums and redraws the site plan.
        /// </summary>
        private void OverridesWindowTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedDTHeaderName = string.Empty;

            if (sender is TabControl)
            {
                if ((sender as TabControl).SelectedIndex != -1)
                {


                    var newTabItem = (sender as TabControl).SelectedItem as TabItem;
                    selectedDTHeaderName = newTabItem.Header.ToString();
                    _SelectedTab = selectedDTHeaderName;

                    // The comparison is made on the upper-cased header, so the match ignores
                    // letter case.
                    if (selectedDTHeaderName.ToUpper() == "SITE PLAN")
                    {
                        EH_Stack.Visibility = Visibility.Collapsed;
                        OverridePricingTotal_Stack.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The panel follows the nested control's current page: Counts (0) shows
                        // extra hardware, and any other page shows the pricing totals.
                        if (TabItemDictionary.Count > 0)
                        {
                            EH_Stack.Visibility = Visibility.Visible;
                            var countsAndPricingControl = newTabItem.Content as TabControl;
                            if (countsAndPricingControl != null && countsAndPricingControl.SelectedIndex == 0)
                            {
                                EH_Stack.Visibility = Visibility.Visible;
                                OverridePricingTotal_Stack.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                EH_Stack.Visibility = Visibility.Collapsed;
                                OverridePricingTotal_Stack.Visibility = Visibility.Visible;
                            }
                        }
                    }

                    // Looks up the live design tab with the same header. The loop stops at the
                    // first match, so the headers must be unique, as the dictionaries already
                    // require.
                    foreach (TabItem item in _MainWindow.tabControl.Items)
                    {
                        if (item is DesignTab && (item as DesignTab).KCD_Data.HeaderName == selectedDTHeaderName)
                        {
                            var tabItem = (item as DesignTab);

                            //update the pricing TextBlock:                                                      
                            var TabItemOverridesTotal = 0d;
                            // The tab total is the plain sum of Override over its stored list, so
                            // overrides of 100 and -25 show 75. A tab with no entry shows 0.
                            if (_PricingOverridesDictionary.ContainsKey(tabItem.KCD_Data.HeaderName))
                            {

                                foreach (var DT in _PricingOverridesDictionary[tabItem.KCD_Data.HeaderName])
                                {
                                    TabItemOverridesTotal += DT.Override;
                                }
                                TotalTabPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(TabItemOverridesTotal);
                            }
                            else
                                TotalTabPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(0);

                            var total = GetAllPricingOverridesTotal();
                            TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(total);

                            // EHW values are read live from the design tab, not from a snapshot.
                            // The total is the count plus the override, for example 4 and 1 give
                            // 5, drawn red when the override is non-zero.
                            EHO_Count.Text = tabItem.KCD_Data.EHW_Count.ToString();
                            EHO_Override.Text = tabItem.KCD_Data.EHW_Count_Override.ToString();
                            EHO_Total.Text = (Convert.ToInt32(EHO_Count.Text) + tabItem.KCD_Data.EHW_Count_Override).ToString();
                            var dtBrush = System.Windows.Media.Brushes.Black;
                            dtBrush = ChangeColor(tabItem.KCD_Data.EHW_Count_Override);
                            EHO_Override.Foreground = dtBrush;
                            EHO_Total.Foreground = dtBrush;
                            break;
                        }


                    }

                    // The site plan is summed again only in auto mode and only after construction;
                    // manual site plan overrides are left as the user set them.
                    if (_AutoCalcSitePlanCounts && Initialized)
                    {
                        SP_Counts_Temp = Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                        PopulateSitePlanTab(SP_Counts_Temp);
                        UpdateADAPreview(SP_Counts_Temp);
                    }
                }
            }
        }

        /// <summary>
        /// Sums Override across every stored list. For example, tabs holding 75 and 40 give 115; an
        /// empty dictionary gives 0.
        /// </summary>
        private double GetAllPricingOverridesTotal()
        {
            var Total = 0d;
            foreach (var overrideList in _PricingOverridesDictionary.Values)
            {
                foreach (var priceOverride in overrideList)
                {
                    Total += priceOverride.Override;
                }
            }
            return Total;
        }
        /// <summary>
        /// After a Yes, this acts on the main window at once, before Submit or Cancel: each design
        /// tab's PricingOverrides is cleared and its price and status text are recomputed. It then
        /// clears the rows in every Pricing page, both totals and _PricingOverridesDictionary, and
        /// recalculates the project price.
        /// </summary>
        private void BtnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            var deleteResult = System.Windows.MessageBox.Show($"Are you sure you wish to clear all pricing overrides for the entire project?", "Clear All Pricing Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (deleteResult == MessageBoxResult.Yes)
            {
                foreach (TabItem tabItem in _MainWindow.tabControl.Items)
                {
                    if (tabItem is DesignTab)
                    {
                        DesignTab DT = tabItem as DesignTab;
                        // The list is cleared before the price is recalculated, so the status
                        // shows the price without overrides, drawn in black.
                        DT.PricingOverrides.Clear();
                        DT.Price = DesignTabFunctions.CalcualteDesignTabPrice(DT);
                        DT.statusPrice.Text = Numbers.ConvertToCurrencyText(DT.Price);
                        DT.statusPrice.Foreground = Brushes.Black;
                    }
                }

                // Each level is type-checked, so any tab without the Pricing structure, such as
                // the site plan, is skipped rather than failing.
                foreach (var item in OverridesWindowTabControl.Items)
                {
                    if (item is TabItem)
                    {
                        var tabItem = item as TabItem;
                        if (tabItem.Content is TabControl)
                        {
                            var tabControl = tabItem.Content as TabControl;
                            // Only nested controls with exactly two pages, the second headed
                            // "Pricing", are touched.
                            if (tabControl.Items.Count == 2)
                            {
                                if (tabControl.Items[1] is TabItem && (tabControl.Items[1] as TabItem).Header.ToString() == "Pricing")
                                {
                                    var tabItemPrice = tabControl.Items[1] as TabItem;
                                    if (tabItemPrice.Content is StackPanel)
                                    {
                                        var tabItemPriceStack = tabItemPrice.Content as StackPanel;
                                        //tabItemPriceStack is the master, .Children[2] is the scrollviewer, .Content is the last StackPanel, PricingOverridesTabStack
                                        if (tabItemPriceStack.Children[2] is ScrollViewer)
                                        {
                                            if ((tabItemPriceStack.Children[2] as ScrollViewer).Content is StackPanel)
                                            {
                                                var scrollViewContent = (tabItemPriceStack.Children[2] as ScrollViewer).Content as StackPanel;
                                                if (scrollViewContent.Children[0] is StackPanel)
                                                {
                                                    var pricingLineItems = scrollViewContent.Children[0] as StackPanel;
                                                    if (pricingLineItems != null)
                                                        pricingLineItems.Children.Clear();
                                                }
                                            }

                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // Both labels are zeroed directly, because the dictionary is cleared right after
                // and no scan follows.
                TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(0);
                TotalTabPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(0);
                _PricingOverridesDictionary.Clear();
                // The project price is recalculated after every design tab price has been
                // recomputed above.
                DesignTabFunctions.CalculateProjectPrice2(_MainWindow);

            }


        }
        /// <summary>
        /// Only the first row carries this button, so a row with 8 children is the valid source,
        /// and anything else only beeps. After a Yes, with a non-empty cost code, every row of the
        /// tab is removed. A second Yes can then delete database records for that code, and the
        /// tab's entry and both totals are set again.
        /// </summary>
        private void BtnDeleteLineItem_Click(object sender, RoutedEventArgs e)
        {
            int Index_OverrideDescription = 0;
            int Index_HardwarePercent = 2;
            int Index_OverridePrice = 4;
            int Index_CostPercent = 5;
            int Index_CostCode = 6;
            if (sender is Button)
            {
                double DT_Total = 0;
                var MySender = sender as Button;
                var MyStack = new StackPanel();
                if (MySender.Parent is StackPanel)
                    MyStack = MySender.Parent as StackPanel;
                if (MyStack != new StackPanel())
                {
                    var MasterStack = new StackPanel();
                    if (MyStack.Parent is StackPanel)
                        MasterStack = MyStack.Parent as StackPanel;

                    // Eight children mark the first row built by GenerateNewLineItem, the one
                    // holding the cost code and this button.
                    if (MyStack.Children.Count == 8)
                    {
                        var description = (MyStack.Children[Index_OverrideDescription] as TextBox).Text;
                        var discount = (MyStack.Children[Index_HardwarePercent] as TextBox).Text;
                        var costCode = (MyStack.Children[Index_CostCode] as TextBox).Text;

                        var prompt = $"Are you sure you wish to delete all pricing overrides for this Design Tab?";
                        var promptCaption = "Clear Pricing Overrides";

                        // With an empty cost code there is no prompt and nothing is removed.
                        if (costCode != string.Empty)
                        {
                            var deleteResult = System.Windows.MessageBox.Show(prompt, promptCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (deleteResult == MessageBoxResult.Yes)
                            {
                                // MasterStack is the tab's row stack, so this drops every row of
                                // the tab, not just the first.
                                MasterStack.Children.Clear();
                                // The database prompt appears only when GetMatchingRecordsFor
                                // finds at least one record for this cost code. The screen rows
                                // are already gone whatever the answer.
                                var DBClear = DesignTabFunctions.GetMatchingRecordsFor(costCode);
                                if (DBClear.Count > 0)
                                {
                                    var DBdeleteResult = System.Windows.MessageBox.Show($"Delete database record for {costCode}", promptCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (DBdeleteResult == MessageBoxResult.Yes)
                                    {
                                        try
                                        {
                                            // A failed database delete is only written to the
                                            // console; the cleared rows and totals are not
                                            // restored.
                                            PlayDesigner.Utilities.SQL_Quavivan.DeleteRecordsByCostCode(costCode);
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.Message);
                                        }
                                    }
                                }

                                // The row's Tag holds the design tab header, which keys the
                                // dictionary entry rebuilt below.
                                if (MyStack.Tag != null && MyStack.Tag.ToString() != string.Empty)
                                {
                                    var dtHeaderName = MyStack.Tag.ToString();
                                    var temp = new List<PlayDesignerData.PricingOverride>();

                                    foreach (var child in MasterStack.Children)
                                    {
                                        if (child is StackPanel)
                                        {
                                            var tempStack = child as StackPanel;

                                            double overrideAmt = GetDoubleFromDollarText((tempStack.Children[Index_OverridePrice] as TextBox).Text);
                                            var po = new PlayDesignerData.PricingOverride()
                                            {
                                                DesignTab = dtHeaderName,
                                                Description = (tempStack.Children[Index_OverrideDescription] as TextBox).Text,
                                                Override = overrideAmt,                                                
                                            };
                                            var tempCostCode = "N/A";
                                            if (MasterStack.Children.Count > 0 && MasterStack.Children[0] is StackPanel && (MasterStack.Children[0] as StackPanel).Children.Count == 8)
                                                tempCostCode = ((MasterStack.Children[0] as StackPanel).Children[Index_CostCode] as TextBox).Text;
                                            po.CostCode = tempCostCode;
                                            double percent = 0.0;
                                            double.TryParse((tempStack.Children[Index_HardwarePercent] as TextBox).Text, out percent);
                                            po.Percent = percent;

                                            double costpercent = 0.0;
                                            if ( tempStack.Children[Index_CostPercent] is TextBox)
                                            {
                                                double.TryParse((tempStack.Children[Index_CostPercent] as TextBox).Text, out costpercent);                                           
                                                po.CostPercent = costpercent;
                                            }
                                            DT_Total += po.Override;
                                            temp.Add(po);
                                        }
                                    }
                                    _PricingOverridesDictionary[dtHeaderName] = temp;
                                }
                                TotalTabPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(DT_Total);
                                TotalPriceOverrideTb.Text = Numbers.ConvertToCurrencyText(GetAllPricingOverridesTotal());
                            }
                        }
                    }
                    else
                        Console.Beep(900, 39);
                }
            }
        }
        /// <summary>
        /// Turns currency-like text into a double. It trims commas, dollar signs and spaces from
        /// both ends, strips any other characters except digits, '.' and '-', then parses.
        /// "$1,234.50" becomes 1234.5, and empty text gives 0.
        /// </summary>
        private double GetDoubleFromDollarText(string dollarText)
        {

            char[] charsToTrim = { ','
                          , '$'
                          , ' '
                          };

            // Trim only removes these characters at the ends; inner separators such as the comma
            // in "1,234" survive until the replace below.
            dollarText = dollarText.Trim(charsToTrim);

            try
            {
                if (dollarText != string.Empty)
                {
                    // After this replace, text such as "USD 12.5" becomes "12.5", and "1-2" stays
                    // as "1-2" and then fails to parse, giving 0.
                    if (Regex.Matches(dollarText, @"[^0-9.-]").Count != 0)
                    {
                        dollarText = Regex.Replace(dollarText, @"[^0-9.-]", "");
                    }
                    // A lone minus sign is read as -1. Text that still fails to parse, such as
                    // "1.2.3", leaves TryParse's 0.
                    if (dollarText == "-")
                        dollarText = "-1";
                    double var = 0;
                    double.TryParse(dollarText, out var);
                    return var;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Climbs from the add button to find the design tab header and the row stack, then adds a
        /// first row only when the tab has no rows. While a row exists the click does nothing, so
        /// this button restores the single row after a delete rather than appending more.
        /// </summary>
        private void BtnAddLineItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var HeaderName = string.Empty;
                var MySender = sender as Button;
                var MyStack = new StackPanel();
                if (MySender.Parent is StackPanel)
                    MyStack = MySender.Parent as StackPanel;
                if (MyStack != new StackPanel())
                {

                    // The Parent chain runs from the button to the header row, to
                    // tabItemPriceStack, to the Pricing TabItem, to the nested TabControl, to the
                    // outer TabItem. The outer tab's Header becomes the new row's Tag.
                    TabItem parentTabItem = new TabItem();
                    if (MyStack.Parent is StackPanel)
                    {
                        var stackPanel = MyStack.Parent as StackPanel;
                        if (stackPanel.Parent is TabItem)
                        {
                            parentTabItem = stackPanel.Parent as TabItem;
                            if (parentTabItem.Parent is TabControl)
                            {
                                var parentTabControl = parentTabItem.Parent as TabControl;
                                if (parentTabControl.Parent is TabItem)
                                {
                                    HeaderName = (parentTabControl.Parent as TabItem).Header.ToString();
                                }
                            }

                            if (parentTabItem.Content is StackPanel)
                            {
                                var tabItemPrice = parentTabItem.Content as StackPanel;
                                var PriceOverrideScrollView = tabItemPrice.Children[2] as ScrollViewer;
                                if (PriceOverrideScrollView != null)
                                {
                                    if (PriceOverrideScrollView.Content is StackPanel)
                                    {
                                        var tabItemScrollViewContent = (PriceOverrideScrollView.Content as StackPanel);
                                        if (tabItemScrollViewContent.Children[0] is StackPanel)
                                        {
                                            var PriceOverrideStack = tabItemScrollViewContent.Children[0] as StackPanel;
                                            if (PriceOverrideStack.Children.Count == 0)//protects against 2 from being added
                                                PriceOverrideStack.Children.Add(GenerateNewLineItem(HeaderName, new PlayDesignerData.PricingOverride(), PriceOverrideStack.Children.Count == 0));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region All about those site plan numbers
        /// <summary>
        /// Writes site plan counts into the site plan boxes: base values, overrides (red when
        /// non-zero), base-plus-override totals and required values. In auto mode after
        /// construction the argument is replaced by a fresh sum over all design tabs. The visual
        /// labels here show base counts without overrides, for example "4/3" for AC 4 and RAC 3;
        /// UpdateADAPreview, which often runs right after, shows totals instead.
        /// </summary>
        private void PopulateSitePlanTab(ADACountsType SP_Counts)
        {
            // The check of Initialized keeps construction-time calls from summing before every
            // tab's counts exist.
            if (_AutoCalcSitePlanCounts && Initialized)
            {
                SP_Counts_Temp = Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                SP_Counts = SP_Counts_Temp;
            }
            Brush dynamicColor = Brushes.Black;
            SP_EC.Text = SP_Counts.EC.ToString();
            SP_AC.Text = SP_Counts.AC.ToString();
            SP_RC.Text = SP_Counts.RC.ToString();
            SP_GC.Text = SP_Counts.GC.ToString();
            SP_TC.Text = SP_Counts.TC.ToString();
            // Each total takes its override's colour. For example, EC 5 with OEC 2 shows the
            // override "2" and the total "7", both in red.
            dynamicColor = ChangeColor(SP_Counts.OEC);
            ChangeText(SP_OEC, SP_Counts.OEC.ToString(), dynamicColor);
            ChangeText(SP_EC_Total, (SP_Counts.EC + SP_Counts.OEC).ToString(), dynamicColor);
            dynamicColor = ChangeColor(SP_Counts.OAC);
            ChangeText(SP_OAC, SP_Counts.OAC.ToString(), dynamicColor);
            ChangeText(SP_AC_Total, (SP_Counts.AC + SP_Counts.OAC).ToString(), dynamicColor);
            dynamicColor = ChangeColor(SP_Counts.ORC);
            ChangeText(SP_ORC, SP_Counts.ORC.ToString(), dynamicColor);
            ChangeText(SP_RC_Total, (SP_Counts.RC + SP_Counts.ORC).ToString(), dynamicColor);
            dynamicColor = ChangeColor(SP_Counts.OGC);
            ChangeText(SP_OGC, SP_Counts.OGC.ToString(), dynamicColor);
            ChangeText(SP_GC_Total, (SP_Counts.GC + SP_Counts.OGC).ToString(), dynamicColor);
            dynamicColor = ChangeColor(SP_Counts.OTC);
            ChangeText(SP_OTC, SP_Counts.OTC.ToString(), dynamicColor);
            ChangeText(SP_TC_Total, (SP_Counts.TC + SP_Counts.OTC).ToString(), dynamicColor);
            SP_RAC.Text = SP_Counts.RAC.ToString();
            SP_RRC.Text = SP_Counts.RRC.ToString();
            SP_RGC.Text = SP_Counts.RGC.ToString();
            SP_RTC.Text = SP_Counts.RTC.ToString();
            // EC shows only its count, while the other four show count over required value.
            EC_Visual.Content = string.Format("{0}", SP_Counts.EC);
            AC_Visual.Content = string.Format("{0}/{1}", SP_Counts.AC, SP_Counts.RAC);
            RC_Visual.Content = string.Format("{0}/{1}", SP_Counts.RC, SP_Counts.RRC);
            GC_Visual.Content = string.Format("{0}/{1}", SP_Counts.GC, SP_Counts.RGC);
            TC_Visual.Content = string.Format("{0}/{1}", SP_Counts.TC, SP_Counts.RTC);
        }
        /// <summary>
        /// Builds the header-to-counts map from the main window's design tabs, skipping tabs whose
        /// DesignPanel is empty. Required values are first recomputed on the design tab's own
        /// ADA_Counts from base plus override. The counts are then cloned by a JSON round trip, so
        /// edits here stay apart from the design tab until Submit. A repeated header makes
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, ADACountsType> GetAllDesignTabCountsAndOverrides()
        {
            var DT_Counts_Dictionary = new Dictionary<string, ADACountsType>();
            foreach (TabItem item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab dt = item as DesignTab;
                    // A tab with nothing in its DesignPanel gets no entry, so it has no outer tab
                    // here and adds nothing to the site plan sums.
                    if (dt.DesignPanel.Children.Count == 0)
                    {
                        continue;
                    }
                    
                    // For example, EC 10, OEC 2, RC 3 and ORC 0 give REC 6, RAC 6, RRC 0, RGC 4
                    // and RTC 3.
                    dt.KCD_Data.ADA_Counts.REC = Calc_Required_Count("EC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RAC = Calc_Required_Count("AC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RRC = Calc_Required_Count("RC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RGC = Calc_Required_Count("GC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    dt.KCD_Data.ADA_Counts.RTC = Calc_Required_Count("TC", dt.KCD_Data.ADA_Counts.EC + dt.KCD_Data.ADA_Counts.OEC, dt.KCD_Data.ADA_Counts.RC + dt.KCD_Data.ADA_Counts.ORC, dt.KCD_Data.ADA_Counts.UI);
                    // Deserializing the serialized counts creates a new object, so this window's
                    // map never shares an instance with the design tab.
                    DT_Counts_Dictionary.Add(dt.KCD_Data.HeaderName, JsonConvert.DeserializeObject<ADACountsType>(JsonConvert.SerializeObject(dt.KCD_Data.ADA_Counts)));
                    // Tabs with pricing overrides seed the dictionary with their own list object,
                    // not a copy. Scans later replace the entry with a new list rather than
                    // changing it.
                    if (dt.PricingOverrides.Count > 0)
                        _PricingOverridesDictionary.Add(dt.KCD_Data.HeaderName, dt.PricingOverrides);
                }
            }
            return DT_Counts_Dictionary;
        }
        /// <summary>
        /// Finds a TextBox by Name inside the named StackPanel of the Counts grid stored for key,
        /// searching only that stack's direct children. When nothing matches, it returns a new
        /// TextBox that is in no visual tree, so callers can write to it without a null check but
        /// the value shows nowhere.
        /// </summary>
        private TextBox GetTextBoxByName(string name, string tabHeader, string stackName, string key)
        {

            var currentXamlTabItem = new TabItem();
            var target = new TextBox();

            foreach (TabItem tabItem in OverridesWindowTabControl.Items)
            {
                if (tabItem.Header.ToString() == tabHeader)
                {
                    currentXamlTabItem = tabItem;
                    break;
                }

            }
            // A key with no stored grid, such as "Site Plan", falls through to the placeholder
            // box.
            if (_CountsTabGridDictionary.ContainsKey(key))
            {
                if (_CountsTabGridDictionary[key].Children.Count > 0)
                {
                    foreach (var child in _CountsTabGridDictionary[key].Children)
                    {
                        if (child is StackPanel && (child as StackPanel).Name.ToString() == stackName)
                        {
                            var stack = child as StackPanel;
                            foreach (var element in stack.Children)
                            {
                                if (element is TextBox)
                                {
                                    var ECText = element as TextBox;
                                    if (ECText.Name == name)
                                    {
                                        target = element as TextBox;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The break above only ends the inner loop; a later stack with the same Name could
            // still replace the match.
            return target;
        }
        /// <summary>
        /// Same search as GetTextBoxByName, but for a Label: it looks only at the direct children
        /// of the named stack in the key's Counts grid. When nothing matches it returns a new
        /// detached Label.
        /// </summary>
        private Label GetLabelByName(string name, string tabHeader, string stackName, string key)
        {

            var currentXamlTabItem = new TabItem();
            var target = new Label();

            foreach (TabItem tabItem in OverridesWindowTabControl.Items)
            {
                if (tabItem.Header.ToString() == tabHeader)
                {
                    currentXamlTabItem = tabItem;
                    break;
                }

            }

            if (_CountsTabGridDictionary.ContainsKey(key))
            {
                if (_CountsTabGridDictionary[key].Children.Count > 0)
                {
                    foreach (var child in _CountsTabGridDictionary[key].Children)
                    {
                        if (child is StackPanel && (child as StackPanel).Name.ToString() == stackName)
                        {
                            var stack = child as StackPanel;
                            foreach (var element in stack.Children)
                            {
                                if (element is Label)
                                {
                                    var ECText = element as Label;
                                    if (ECText.Name == name)
                                    {
                                        target = element as Label;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return target;
        }
        /// <summary>
        /// Linear lookup of the cloned counts by header. An unknown header, such as "Site Plan",
        /// gets a new ADACountsType.
        /// </summary>
        private ADACountsType GetDesignTabCountsFromHeader(string header)
        {
            var counts = new ADACountsType();
            foreach (var kvp in DT_ADA_Counts_Dictionary)
            {
                if (kvp.Key == header)
                    return kvp.Value;
            }

            return counts;
        }
        /// <summary>
        /// Returns the first outer tab whose header text equals header, or null when none does.
        /// </summary>
        private TabItem GetTabItemFromHeader(string header)
        {
            foreach (TabItem item in OverridesWindowTabControl.Items)
            {
                if (item.Header.ToString() == header)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Handles every per-tab plus/minus button. It climbs from the button to get the design tab
        /// header and builds the box names from the button Name. It then changes the matching
        /// override in that tab's counts and rewrites the override and total boxes. Finally it
        /// refreshes the tab's required row and preview.
        /// </summary>
        private void TV_Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source is RepeatButton)
            {
                var button = e.Source as RepeatButton;

                // The Parent chain runs from the button to its stack, to the grid, to the Counts
                // TabItem, to the nested TabControl, to the outer TabItem. Header is the Counts
                // page caption, while TabHeaderName is the design tab header that keys the grid
                // and counts lookups.
                var ParentTabHeaderName = ((button.Parent as StackPanel).Parent as Grid).Parent as TabItem;
                var CountPricingTabControl = ParentTabHeaderName.Parent as TabControl;
                var CountPricingTabItem = CountPricingTabControl.Parent as TabItem;
                var Header = ParentTabHeaderName.Header.ToString();

                var TabHeaderName = CountPricingTabItem.Header.ToString();

                // The first two characters of the button Name give the field, so "EC_Plus" looks
                // up "OEC" in ADA_Count_Overrides and "EC_Total" in ADA_Count_Totals.
                TextBox targetTextBox = GetTextBoxByName("O" + button.Name.Substring(0, 2), Header, "ADA_Count_Overrides", TabHeaderName);
                TextBox targetTextBoxTotal = GetTextBoxByName(button.Name.Substring(0, 2) + "_Total", Header, "ADA_Count_Totals", TabHeaderName);
                // The counts come from DT_ADA_Counts_Dictionary, and a header not found there
                // yields a blank object.
                var dt_Counts = GetDesignTabCountsFromHeader(TabHeaderName);

                // If the override box is not found, the placeholder has an empty Name, no case
                // matches, and only the required row and preview are refreshed.
                switch (targetTextBox.Name.ToString())
                {
                    case "OEC":
                        if (button.Name.ToString() == "EC_Plus")
                        {
                            dt_Counts.OEC = dt_Counts.OEC + 1;
                            targetTextBox.Text = dt_Counts.OEC.ToString();
                            var dtBrush = ChangeColor(dt_Counts.OEC);
                            targetTextBox.Foreground = dtBrush;
                            targetTextBoxTotal.Text = (dt_Counts.EC + dt_Counts.OEC).ToString();
                            targetTextBoxTotal.Foreground = dtBrush;
                        }
                        else if (button.Name.ToString() == "EC_Minus")
                        {
                            // Minus is refused when it would make the total negative: EC 3 with
                            // OEC -3 gives 3 + (-4) = -1, so nothing changes. An override may go
                            // below zero as long as the total stays at or above 0.
                            if (dt_Counts.EC + (dt_Counts.OEC - 1) >= 0)
                            {
                                dt_Counts.OEC = dt_Counts.OEC - 1;
                                targetTextBox.Text = dt_Counts.OEC.ToString();

                                var dtBrush = ChangeColor(dt_Counts.OEC);

                                targetTextBox.Foreground = dtBrush;
                                targetTextBoxTotal.Text = (dt_Counts.EC + dt_Counts.OEC).ToString();
                                targetTextBoxTotal.Foreground = dtBrush;
                            }
                        }
                        break;
                    case "OAC":
                        if (button.Name.ToString() == "AC_Plus")
                        {
                            dt_Counts.OAC = dt_Counts.OAC + 1;
                            targetTextBox.Text = dt_Counts.OAC.ToString();
                            var dtBrush = ChangeColor(dt_Counts.OAC);
                            targetTextBox.Foreground = dtBrush;
                            targetTextBoxTotal.Text = (dt_Counts.AC + dt_Counts.OAC).ToString();
                            targetTextBoxTotal.Foreground = dtBrush;
                        }
                        else if (button.Name.ToString() == "AC_Minus")
                        {
                            if (dt_Counts.AC + (dt_Counts.OAC - 1) >= 0)
                            {
                                dt_Counts.OAC = dt_Counts.OAC - 1;
                                targetTextBox.Text = dt_Counts.OAC.ToString();

                                var dtBrush = ChangeColor(dt_Counts.OAC);

                                targetTextBox.Foreground = dtBrush;
                                targetTextBoxTotal.Text = (dt_Counts.AC + dt_Counts.OAC).ToString();
                                targetTextBoxTotal.Foreground = dtBrush;
                            }
                        }
                        break;
                    case "ORC":
                        if (button.Name.ToString() == "RC_Plus")
                        {
                            dt_Counts.ORC = dt_Counts.ORC + 1;
                            targetTextBox.Text = dt_Counts.ORC.ToString();
                            var dtBrush = ChangeColor(dt_Counts.ORC);
                            targetTextBox.Foreground = dtBrush;
                            targetTextBoxTotal.Text = (dt_Counts.RC + dt_Counts.ORC).ToString();
                            targetTextBoxTotal.Foreground = dtBrush;
                        }
                        else if (button.Name.ToString() == "RC_Minus")
                        {
                            if (dt_Counts.RC + (dt_Counts.ORC - 1) >= 0)
                            {
                                dt_Counts.ORC = dt_Counts.ORC - 1;
                                targetTextBox.Text = dt_Counts.ORC.ToString();

                                var dtBrush = ChangeColor(dt_Counts.ORC);

                                targetTextBox.Foreground = dtBrush;
                                targetTextBoxTotal.Text = (dt_Counts.RC + dt_Counts.ORC).ToString();
                                targetTextBoxTotal.Foreground = dtBrush;
                            }
                        }
                        break;
                    case "OGC":
                        if (button.Name.ToString() == "GC_Plus")
                        {
                            dt_Counts.OGC = dt_Counts.OGC + 1;
                            targetTextBox.Text = dt_Counts.OGC.ToString();
                            var dtBrush = ChangeColor(dt_Counts.OGC);
                            targetTextBox.Foreground = dtBrush;
                            targetTextBoxTotal.Text = (dt_Counts.GC + dt_Counts.OGC).ToString();
                            targetTextBoxTotal.Foreground = dtBrush;
                        }
                        else if (button.Name.ToString() == "GC_Minus")
                        {
                            if (dt_Counts.GC + (dt_Counts.OGC - 1) >= 0)
                            {
                                dt_Counts.OGC = dt_Counts.OGC - 1;
                                targetTextBox.Text = dt_Counts.OGC.ToString();

                                var dtBrush = ChangeColor(dt_Counts.OGC);

                                targetTextBox.Foreground = dtBrush;
                                targetTextBoxTotal.Text = (dt_Counts.GC + dt_Counts.OGC).ToString();
                                targetTextBoxTotal.Foreground = dtBrush;
                            }
                        }
                        break;
                    case "OTC":
                        if (button.Name.ToString() == "TC_Plus")
                        {
                            dt_Counts.OTC = dt_Counts.OTC + 1;
                            targetTextBox.Text = dt_Counts.OTC.ToString();
                            var dtBrush = ChangeColor(dt_Counts.OTC);
                            targetTextBox.Foreground = dtBrush;
                            targetTextBoxTotal.Text = (dt_Counts.TC + dt_Counts.OTC).ToString();
                            targetTextBoxTotal.Foreground = dtBrush;
                        }
                        else if (button.Name.ToString() == "TC_Minus")
                        {
                            if (dt_Counts.TC + (dt_Counts.OTC - 1) >= 0)
                            {
                                dt_Counts.OTC = dt_Counts.OTC - 1;
                                targetTextBox.Text = dt_Counts.OTC.ToString();

                                var dtBrush = ChangeColor(dt_Counts.OTC);

                                targetTextBox.Foreground = dtBrush;
                                targetTextBoxTotal.Text = (dt_Counts.TC + dt_Counts.OTC).ToString();
                                targetTextBoxTotal.Foreground = dtBrush;
                            }
                        }
                        break;
                }

                // Required values are recomputed from base plus override and stored on the tab's
                // counts before the preview reads them.
                UpdateSpecificDtRequiredCounts(TabHeaderName, "Required_Auto_Counts");
                UpdateADAPreviewTab(TabHeaderName);
            }

        }


        /// <summary>
        /// Handles the site plan plus/minus buttons, which are enabled only in manual mode. Each
        /// case changes one override in SP_Counts_Temp and writes that override and its total, red
        /// when non-zero. The required values and preview are then recomputed. Minus follows the
        /// design tab rule: the total may not drop below 0.
        /// </summary>
        private void SP_Button_Click(object sender, RoutedEventArgs e)
        {

            var SP_Count = SP_Counts_Temp;
            if (e.Source is RepeatButton)
            {
                var button = e.Source as RepeatButton;
                switch (button.Name)
                {
                    case "SP_EC_Plus":
                        // int.Parse throws FormatException when the box does not hold a whole
                        // number. The same box is written again from the counts two lines below,
                        // so the counts object holds the value that counts.
                        SP_OEC.Text = ((int.Parse(SP_OEC.Text) + 1)).ToString();
                        SP_Count.OEC += 1;
                        var dtBrush = ChangeColor(SP_Count.OEC);
                        ChangeText(SP_OEC, SP_Count.OEC.ToString(), dtBrush);
                        ChangeText(SP_EC_Total, (SP_Count.EC + SP_Count.OEC).ToString(), dtBrush);

                        break;
                    case "SP_EC_Minus":
                        // EC 2 with OEC -2 gives 2 + (-3) = -1, so this minus is ignored and the
                        // override stays at -2.
                        if (SP_Count.EC + (SP_Count.OEC - 1) >= 0)
                        {

                            SP_OEC.Text = ((int.Parse(SP_OEC.Text) - 1)).ToString();
                            SP_Count.OEC -= 1;
                            var dtBrush1 = ChangeColor(SP_Count.OEC);
                            ChangeText(SP_OEC, SP_Count.OEC.ToString(), dtBrush1);
                            ChangeText(SP_EC_Total, (SP_Count.EC + SP_Count.OEC).ToString(), dtBrush1);
                        }
                        break;
                    case "SP_AC_Plus":
                        SP_OAC.Text = ((int.Parse(SP_OAC.Text) + 1)).ToString();
                        SP_Count.OAC += 1;
                        var dtBrush2 = ChangeColor(SP_Count.OAC);
                        ChangeText(SP_OAC, SP_Count.OAC.ToString(), dtBrush2);
                        ChangeText(SP_AC_Total, (SP_Count.AC + SP_Count.OAC).ToString(), dtBrush2);
                        break;
                    case "SP_AC_Minus":
                        if (SP_Count.AC + (SP_Count.OAC - 1) >= 0)
                        {

                            SP_OAC.Text = ((int.Parse(SP_OAC.Text) - 1)).ToString();
                            SP_Count.OAC -= 1;
                            var dtBrush3 = ChangeColor(SP_Count.OAC);
                            ChangeText(SP_OAC, SP_Count.OAC.ToString(), dtBrush3);
                            ChangeText(SP_AC_Total, (SP_Count.AC + SP_Count.OAC).ToString(), dtBrush3);
                        }
                        break;
                    case "SP_RC_Plus":
                        SP_ORC.Text = ((int.Parse(SP_ORC.Text) + 1)).ToString();
                        SP_Count.ORC += 1;
                        var dtBrush4 = ChangeColor(SP_Count.ORC);
                        ChangeText(SP_ORC, SP_Count.ORC.ToString(), dtBrush4);
                        ChangeText(SP_RC_Total, (SP_Count.RC + SP_Count.ORC).ToString(), dtBrush4);
                        break;
                    case "SP_RC_Minus":
                        if (SP_Count.RC + (SP_Count.ORC - 1) >= 0)
                        {

                            SP_ORC.Text = ((int.Parse(SP_ORC.Text) - 1)).ToString();
                            SP_Count.ORC -= 1;
                            var dtBrush5 = ChangeColor(SP_Count.ORC);
                            ChangeText(SP_ORC, SP_Count.ORC.ToString(), dtBrush5);
                            ChangeText(SP_RC_Total, (SP_Count.RC + SP_Count.ORC).ToString(), dtBrush5);
                        }
                        break;
                    case "SP_GC_Plus":
                        SP_OGC.Text = ((int.Parse(SP_OGC.Text) + 1)).ToString();
                        SP_Count.OGC += 1;
                        var dtBrush6 = ChangeColor(SP_Count.OGC);
                        ChangeText(SP_OGC, SP_Count.OGC.ToString(), dtBrush6);
                        ChangeText(SP_GC_Total, (SP_Count.GC + SP_Count.OGC).ToString(), dtBrush6);
                        break;
                    case "SP_GC_Minus":
                        if (SP_Count.GC + (SP_Count.OGC - 1) >= 0)
                        {

                            SP_OGC.Text = ((int.Parse(SP_OGC.Text) - 1)).ToString();
                            SP_Count.OGC -= 1;
                            var dtBrush7 = ChangeColor(SP_Count.OGC);
                            ChangeText(SP_OGC, SP_Count.OGC.ToString(), dtBrush7);
                            ChangeText(SP_GC_Total, (SP_Count.GC + SP_Count.OGC).ToString(), dtBrush7);
                        }
                        break;
                    case "SP_TC_Plus":
                        SP_OTC.Text = ((int.Parse(SP_OTC.Text) + 1)).ToString();
                        SP_Count.OTC += 1;
                        var dtBrush8 = ChangeColor(SP_Count.OTC);
                        ChangeText(SP_OTC, SP_Count.OTC.ToString(), dtBrush8);
                        ChangeText(SP_TC_Total, (SP_Count.TC + SP_Count.OTC).ToString(), dtBrush8);
                        break;
                    case "SP_TC_Minus":
                        if (SP_Count.TC + (SP_Count.OTC - 1) >= 0)
                        {

                            SP_OTC.Text = ((int.Parse(SP_OTC.Text) - 1)).ToString();
                            SP_Count.OTC -= 1;
                            var dtBrush9 = ChangeColor(SP_Count.OTC);
                            ChangeText(SP_OTC, SP_Count.OTC.ToString(), dtBrush9);
                            ChangeText(SP_TC_Total, (SP_Count.TC + SP_Count.OTC).ToString(), dtBrush9);
                        }
                        break;
                }

                // Required values follow base plus override. EC 18 with OEC 2 makes 20, which
                // moves RAC from ceil(18 / 2) = 9 to round(20 × 0.25) = 5 and RRC from 0 to 5.
                var counts = UpdateSpRequiredCounts(SP_Count);
                UpdateADAPreview(counts);
            }
        }
        /// <summary>
        /// Sets EHW_Count_Override to 0 on the main window design tab whose header matches
        /// _SelectedTab, taking effect at once rather than on Submit, and redraws the three extra
        /// hardware boxes. Nothing happens when no design tab matches, for example while the site
        /// plan is selected.
        /// </summary>
        private void ClearExtraHardwareOverride()
        {
            foreach (TabItem item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab && (item as DesignTab).KCD_Data.HeaderName == _SelectedTab)
                {
                    var tabItem = (item as DesignTab);                    
                    tabItem.KCD_Data.EHW_Count_Override = 0;
                    var dtBrush = System.Windows.Media.Brushes.Black;
                    dtBrush = ChangeColor(tabItem.KCD_Data.EHW_Count_Override);
                    EHO_Override.Text = tabItem.KCD_Data.EHW_Count_Override.ToString();
                    EHO_Override.Foreground = dtBrush;
                    EHO_Total.Text = (Convert.ToInt32(EHO_Count.Text) + Convert.ToInt32(tabItem.KCD_Data.EHW_Count_Override)).ToString();
                    EHO_Total.Foreground = dtBrush;
                    break;
                }
            }
        }
        /// <summary>
        /// The button's Tag holds the design tab header, which selects both the counts object and
        /// the grid to clear.
        /// </summary>
        private void btnClearDtOverrides_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var mySender = sender as Button;
                var TabName = mySender.Tag.ToString();
                var DtCounts = GetDesignTabCountsFromHeader(TabName);
                ClearSpecificTabOverrides(DtCounts, TabName);
            }
        }
        private void btnClearSitePlanOverrides_Click(object sender, RoutedEventArgs e)
        {
            ClearSitePlanOverrides();
        }
        /// <summary>
        /// After a Yes, clears every outer tab through ClearSpecificTabOverrides. The site plan tab
        /// passes a blank counts object because it has no design tab entry. Site plan overrides are
        /// cleared last, and in auto mode the site plan is summed again from the cleared design
        /// tabs.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            var deleteResult = System.Windows.MessageBox.Show($"Are you sure you wish to clear all overrides in the Design and Site Plan Tabs?", "Clear All Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (deleteResult == MessageBoxResult.Yes)
            {
                // Every item is cast to TabItem, so the tab control must hold only TabItems.
                foreach (var tabItem in OverridesWindowTabControl.Items)
                {
                    var tabItemSender = tabItem as TabItem;
                    var DtCounts = GetDesignTabCountsFromHeader(tabItemSender.Header.ToString());
                    ClearSpecificTabOverrides(DtCounts, tabItemSender.Header.ToString());
                }
                ClearSitePlanOverrides();//clear the site plan last as it calls calc_sp_counts
                // In manual mode nothing is summed here; ClearSitePlanOverrides has already
                // redrawn the site plan.
                if (_AutoCalcSitePlanCounts)
                {
                    //Recalculate the Auto Count, call calculate
                    SP_Counts_Temp = Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                    PopulateSitePlanTab(SP_Counts_Temp);
                }
            }
        }
        /// <summary>
        /// Acts only in manual mode and after a Yes. It replaces SP_Counts_Temp with a full sum of
        /// design tab counts and overrides, dropping the manual site plan overrides, and redraws
        /// the site plan. In auto mode the prompt still appears but nothing changes.
        /// </summary>
        public void CalculateRequiredCounts()
        {
            var calcresult = System.Windows.MessageBox.Show("Are you sure you wish to recalculate Site Plan ADA values?" + Environment.NewLine + "(Note: This will clear all overrides and re-calcualte all ADA Values)", "Re-Calculate Site Plan Values", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (calcresult == MessageBoxResult.Yes)
            {
                // Auto mode already sums the site plan on every tab change, so only manual mode
                // needs this explicit pass.
                if (!_AutoCalcSitePlanCounts)
                {
                    SP_Counts_Temp = Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                    PopulateSitePlanTab(SP_Counts_Temp);
                }
            }
        }

        private void CalculateRequiredCounts_Button_Click(object sender, RoutedEventArgs e)
        {
            CalculateRequiredCounts();
        }
        /// <summary>
        /// Adds one to the selected design tab's EHW_Count_Override on the main window at once. The
        /// total is count plus override, so 4 and 1 show 5 in red.
        /// </summary>
        private void EHO_Plus_Click(object sender, RoutedEventArgs e)
        {
            foreach (TabItem item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab && (item as DesignTab).KCD_Data.HeaderName == _SelectedTab)
                {
                    var tabItem = (item as DesignTab);
                    tabItem.KCD_Data.EHW_Count_Override += 1;
                    var dtBrush = System.Windows.Media.Brushes.Black;
                    dtBrush = ChangeColor(tabItem.KCD_Data.EHW_Count_Override);
                    EHO_Override.Text = tabItem.KCD_Data.EHW_Count_Override.ToString();
                    EHO_Override.Foreground = dtBrush;
                    EHO_Total.Text = (Convert.ToInt32(EHO_Count.Text) + Convert.ToInt32(tabItem.KCD_Data.EHW_Count_Override)).ToString();
                    EHO_Total.Foreground = dtBrush;
                    break;
                }
            }
        }
        /// <summary>
        /// Subtracts one only while the displayed total stays at or above 0: with count 2 and
        /// override -2 the total is 0, so the click is ignored. Convert.ToInt32 throws if any of
        /// the three boxes holds non-numeric text.
        /// </summary>
        private void EHO_Minus_Click(object sender, RoutedEventArgs e)
        {
            foreach (TabItem item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab && (item as DesignTab).KCD_Data.HeaderName == _SelectedTab)
                {
                    var tabItem = (item as DesignTab);
                    var ehw_count = Convert.ToInt32(EHO_Count.Text);
                    var ehw_override = Convert.ToInt32(EHO_Override.Text);
                    var ehw_total = Convert.ToInt32(EHO_Total.Text);
                    // The check uses the displayed total, so the boxes must show the current
                    // design tab values, which the selection handler writes.
                    if (ehw_total - 1 >= 0)
                        tabItem.KCD_Data.EHW_Count_Override -= 1;
                    var dtBrush = System.Windows.Media.Brushes.Black;
                    dtBrush = ChangeColor(tabItem.KCD_Data.EHW_Count_Override);
                    EHO_Override.Text = tabItem.KCD_Data.EHW_Count_Override.ToString();
                    EHO_Override.Foreground = dtBrush;
                    EHO_Total.Text = (Convert.ToInt32(EHO_Count.Text) + Convert.ToInt32(tabItem.KCD_Data.EHW_Count_Override)).ToString();
                    EHO_Total.Foreground = dtBrush;
                    break;
                }
            }
        }
        /// <summary>
        /// Flips auto mode, makes the toggle button match, and sets the manual site plan controls'
        /// enabled state and the recalculate button's visibility. In auto mode after construction,
        /// PopulateSitePlanTab fills the site plan boxes from a fresh sum of the design tabs. In
        /// manual mode the preview is redrawn from SP_Counts_Temp.
        /// </summary>
        public void ToggleAutoCalc()
        {
            if (this._AutoCalcSitePlanCounts)
            {
                this._AutoCalcSitePlanCounts = false;
            }
            else
            {
                this._AutoCalcSitePlanCounts = true;
                // Before construction ends, only the flag and button state change; the constructor
                // fills the site plan itself.
                if (Initialized)
                {
                    //now reset the overrides and recalc!
                    ClearSitePlanOverrides();
                    Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                    PopulateSitePlanTab(SP_Counts_Temp);
                    UpdateADAPreview(SP_Counts_Temp);
                }

            }



            // Keeps the toggle button's checked state equal to the new flag.
            SetSPClearButtonState();
            // This block mirrors the constructor's enable and disable switch, so the two must be
            // changed together.
            if (this._AutoCalcSitePlanCounts)
            {
                Calc_SP_ADA_Counts(true, true, SP_Counts_Temp, DT_ADA_Counts_Dictionary);
                PopulateSitePlanTab(SP_Counts_Temp);
                UpdateADAPreview(SP_Counts_Temp);

                CalculateSPRequiredCounts_Button.Visibility = Visibility.Hidden;
                SP_OverrideLabel.IsEnabled = false;
                SP_Overrides.IsEnabled = false;
                SP_EC_Buttons.IsEnabled = false;
                SP_AC_Buttons.IsEnabled = false;
                SP_RC_Buttons.IsEnabled = false;
                SP_GC_Buttons.IsEnabled = false;
                SP_TC_Buttons.IsEnabled = false;
            }
            else
            {
                SP_OverrideLabel.IsEnabled = true;
                SP_Overrides.IsEnabled = true;
                SP_EC_Buttons.IsEnabled = true;
                SP_AC_Buttons.IsEnabled = true;
                SP_RC_Buttons.IsEnabled = true;
                SP_GC_Buttons.IsEnabled = true;
                SP_TC_Buttons.IsEnabled = true;
                CalculateSPRequiredCounts_Button.Visibility = Visibility.Visible;
                UpdateADAPreview(SP_Counts_Temp);
            }
        }

        private void ToggleAutoCalc_Button_Click(object sender, RoutedEventArgs e)
        {
            ToggleAutoCalc();
        }
        /// <summary>
        /// Hover highlight for a Rectangle used as a clear button: orange while the pointer is over
        /// it, and a fixed colour once it leaves. Events whose source is not a Rectangle are
        /// ignored.
        /// </summary>
        private void ClearDtOverrides_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.Source is System.Windows.Shapes.Rectangle)
            {
                var rect = e.Source as System.Windows.Shapes.Rectangle;
                rect.Fill = Brushes.Orange;
            }
        }
        private void ClearDtOverrides_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.Source is System.Windows.Shapes.Rectangle)
            {
                var rect = e.Source as System.Windows.Shapes.Rectangle;
                rect.Fill = ColorHelper.GetBrushFromHexString("#FFFFBC6F");

            }
        }
        /// <summary>
        /// Sets text and colour together, so a value and its override colour never get out of step.
        /// </summary>
        public void ChangeText(TextBox source, string target, Brush color)
        {
            source.Text = target;
            source.Foreground = color;
        }
        /// <summary>
        /// Zero is drawn black and any other value, positive or negative, red; both -1 and 3 are
        /// red. It is applied to overrides and to their totals.
        /// </summary>
        public SolidColorBrush ChangeColor(int test)
        {

            if (test == 0)
                return Brushes.Black;
            else
                return Brushes.Red;
        }
        /// <summary>
        /// Acts only in manual mode: it calls ClearOverrides on SP_Counts_Temp and redraws the site
        /// plan boxes and preview. In auto mode the site plan overrides are summed from the design
        /// tabs, so there is nothing separate to clear.
        /// </summary>
        public void ClearSitePlanOverrides()
        {
            if (!_AutoCalcSitePlanCounts)
            {
                this.SP_Counts_Temp.ClearOverrides();
                PopulateSitePlanTab(SP_Counts_Temp);
                UpdateADAPreview(SP_Counts_Temp);
            }
        }
        /// <summary>
        /// Copies each array element, in order, into a new list.
        /// </summary>
        private List<string> CreateListFromArray(string[] stringArray)
        {
            var temp = new List<string>();
            foreach (var item in stringArray)
            {
                temp.Add(item);
            }
            return temp;
        }
        /// <summary>
        /// Beeps and calls ClearOverrides on the given counts. In the tab's Counts grid, it sets
        /// every TextBox in each StackPanel except ADA_Counts and Required_Auto_Counts to a black
        /// "0". The totals row is then rewritten with the base counts, so EC 5 shows 5. The
        /// required row and preview are refreshed, and the same zeroing and rewrite run over the
        /// StackPanels of the site plan grid using this tab's base counts.
        /// </summary>
        private void ClearSpecificTabOverrides(ADACountsType DT_ADA_Counts, string TabItemHeader)
        {
            Console.Beep(700, 40);
            DT_ADA_Counts.ClearOverrides();

            var target = new TextBox();
            // These two stacks hold base counts and required values, which a clear must not set to
            // zero.
            string[] ignoreList = { "ADA_Counts", "Required_Auto_Counts" };
            var ignoreListStrings = CreateListFromArray(ignoreList);

            var tabItem = GetTabItemFromHeader(TabItemHeader);

            if (_CountsTabGridDictionary.ContainsKey(TabItemHeader))
            {
                foreach (var element in _CountsTabGridDictionary[TabItemHeader].Children)
                {
                    if (element is StackPanel)
                    {

                        // The override row is zeroed here; the totals row is zeroed too and then
                        // overwritten just below.
                        if (!ignoreListStrings.Contains((element as StackPanel).Name.ToString()))
                        {
                            var stack = element as StackPanel;
                            foreach (var subElement in stack.Children)
                            {
                                if (subElement is TextBox)
                                {
                                    var targetTextBox = subElement as TextBox;
                                    targetTextBox.Foreground = Brushes.Black;
                                    targetTextBox.Text = "0";
                                }
                            }
                            // Totals equal the base counts once the overrides are cleared, so
                            // EC_Total shows EC alone.
                            if ((element as StackPanel).Name.ToString() == "ADA_Count_Totals")
                            {
                                var totalsStack = element as StackPanel;
                                foreach (var subElement in totalsStack.Children)
                                {
                                    if (subElement is TextBox)
                                    {
                                        var targetTextBox = subElement as TextBox;
                                        switch (targetTextBox.Name)
                                        {
                                            case "EC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.EC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "AC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.AC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "RC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.RC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "GC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.GC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "TC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.TC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                        }
                                    }
                                }



                            }
                            else if ((element as StackPanel).Name.ToString() == "ADA_Required_Count_Totals")
                            {
                                var requiredStack = element as StackPanel;
                                foreach (var subElement in requiredStack.Children)
                                {
                                    if (subElement is TextBox)
                                    {
                                        var targetTextBox = subElement as TextBox;
                                        switch (targetTextBox.Name)
                                        {
                                            case "REC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.EC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "RAC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.AC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "RRC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.RC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "RGC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.GC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                            case "RTC_Total":
                                                targetTextBox.Text = DT_ADA_Counts.TC.ToString();
                                                targetTextBox.Foreground = Brushes.Black;
                                                break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                //Repopulate the Requireds
                UpdateSpecificDtRequiredCounts(TabItemHeader, "Required_Auto_Counts");
                // The preview reads the counts object cleared above, so it shows totals equal to
                // the base counts.
                UpdateADAPreviewTab(TabItemHeader);                
            }

            // This pass runs over SitePlanTab's grid on every call, whichever design tab is being
            // cleared.
            foreach (var element in (SitePlanTab.Content as Grid).Children)
            {

                if (element is StackPanel)
                {
                    if (!ignoreListStrings.Contains((element as StackPanel).Name.ToString()))
                    {
                        var stack = element as StackPanel;
                        foreach (var subElement in stack.Children)
                        {
                            if (subElement is TextBox)
                            {
                                var targetTextBox = subElement as TextBox;
                                targetTextBox.Foreground = Brushes.Black;
                                targetTextBox.Text = "0";
                            }
                        }
                        if ((element as StackPanel).Name.ToString() == "ADA_Count_Totals")
                        {
                            var totalsStack = element as StackPanel;
                            foreach (var subElement in totalsStack.Children)
                            {
                                if (subElement is TextBox)
                                {
                                    var targetTextBox = subElement as TextBox;
                                    switch (targetTextBox.Name)
                                    {
                                        case "EC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.EC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "AC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.AC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "RC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.RC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "GC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.GC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "TC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.TC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                    }
                                }
                            }



                        }
                        else if ((element as StackPanel).Name.ToString() == "ADA_Required_Count_Totals")
                        {
                            var requiredStack = element as StackPanel;
                            foreach (var subElement in requiredStack.Children)
                            {
                                if (subElement is TextBox)
                                {
                                    var targetTextBox = subElement as TextBox;
                                    switch (targetTextBox.Name)
                                    {
                                        case "REC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.EC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "RAC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.AC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "RRC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.RC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "RGC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.GC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                        case "RTC_Total":
                                            targetTextBox.Text = DT_ADA_Counts.TC.ToString();
                                            targetTextBox.Foreground = Brushes.Black;
                                            break;
                                    }

                                }
                            }
                        }
                    }
                }
            }

            UpdateSpecificDtRequiredCounts(TabItemHeader, "Required_Auto_Counts");
            UpdateADAPreviewTab(TabItemHeader);
        }
        /// <summary>
        /// Maps totals to one required value chosen by fieldName. Callers pass EC + OEC and RC +
        /// ORC, and an unknown fieldName returns 0. AC and RC switch formulas at EC 20, so one
        /// override can move both: 18 gives RAC 9 and RRC 0, while 20 gives RAC 5 and RRC 5.
        /// </summary>
        public int Calc_Required_Count(string fieldName, int EC, int RC, int UniqueItemsListCount)
        {
            switch (fieldName)
            {
                case "EC":
                    // This is half, rounded up: EC 7 gives ceil(3.5) = 4, and EC 0 gives 0.
                    return (int)Math.Ceiling(EC / 2.0);
                case "AC":
                    if (EC < 20)
                    {
                        return (int)Math.Ceiling(EC / 2.0);
                    }
                    else
                    {
                        // Math.Round rounds halves to even by default, so 22 × 0.25 = 5.5 gives 6
                        // and 26 × 0.25 = 6.5 gives 6.
                        return (int)Math.Round(EC * 0.25);
                    }
                case "RC":
                    if (EC < 20)
                    {
                        return 0;
                    }
                    else
                    {
                        // Below 20 there is no RC requirement at all; from 20 up it is the same
                        // quarter as AC, for example 40 gives 10.
                        return (int)Math.Round(EC * 0.25);
                    }
                case "GC":
                    // EC / 2 is integer division, so EC 9 compares RC against 4. EC 9 with RC 4
                    // gives 0, and with RC 3 gives ceil(8 / 3) = 3.
                    if (RC >= EC / 2)
                    {
                        return 0;
                    }
                    else
                    {
                        return (int)Math.Ceiling((EC - 1) / 3.0);
                    }
                case "TC":
                    if (RC >= EC / 2)
                    {
                        return 0;
                    }
                    else
                    {
                        // This is a step table on EC: 1 or less gives 0, 2 to 4 give 1, 5 to 7
                        // give 2, 8 to 19 give 3, 20 to 25 give 4, and 26 or more give 5.
                        if (EC <= 1) return 0;
                        if (EC <= 4) return 1;
                        if (EC <= 7) return 2;
                        if (EC <= 19) return 3;
                        if (EC <= 25) return 4;
                        return 5;
                    }
            }

            return 0;
        }
        /// <summary>
        /// Runs on Submit. Each design tab with a non-empty DesignPanel gets, as its
        /// KCD_Data.ADA_Counts, the object this window holds for its header. The header is read
        /// from the first TextBlock in the tab's Header StackPanel, and a header not in the map
        /// gets a blank ADACountsType.
        /// </summary>
        private void UpdateAllDesignTabCounts()
        {
            foreach (TabItem item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    var newDT = item as DesignTab;
                    if (newDT.DesignPanel.Children.Count == 0)
                    {
                        continue;
                    }
                    // This requires the design tab's Header to be a StackPanel whose first child
                    // is a TextBlock; otherwise the casts yield null and the access throws.
                    newDT.KCD_Data.ADA_Counts = GetDesignTabCountsFromHeader(((newDT.Header as StackPanel).Children[0] as TextBlock).Text);

                }
            }
        }
        /// <summary>
        /// Recomputes the required values for one design tab from its base-plus-override counts. It
        /// writes them into the boxes of stackName in that tab's Counts grid and stores them on the
        /// counts object. For example, EC 10, OEC 2 and RC 3 give REC 6, RAC 6, RRC 0, RGC 4 and
        /// RTC 3.
        /// </summary>
        private void UpdateSpecificDtRequiredCounts(string tabHeader, string stackName)
        {
            var counts = new ADACountsType();
            var textContent = tabHeader;

            foreach (var kvp in DT_ADA_Counts_Dictionary)
            {
                if (kvp.Key.ToString() == tabHeader)
                {
                    counts = kvp.Value;
                    textContent = kvp.Key;
                    break;
                }

            }

            if (counts != new ADACountsType())
            {
                foreach (TabItem tabItem in OverridesWindowTabControl.Items)
                {
                    // The REC box exists but is hidden, so this value is stored and written but
                    // not seen.
                    var ReqECstring = Calc_Required_Count("EC", (counts.EC + counts.OEC), (counts.RC + counts.ORC), counts.UI).ToString();
                    GetTextBoxByName("REC", tabHeader, stackName, textContent).Text = ReqECstring;
                    counts.REC = Convert.ToInt32(ReqECstring);

                    var ReqACstring = Calc_Required_Count("AC", (counts.EC + counts.OEC), (counts.RC + counts.ORC), counts.UI).ToString();
                    GetTextBoxByName("RAC", tabHeader, stackName, textContent).Text = ReqACstring;
                    counts.RAC = Convert.ToInt32(ReqACstring);


                    var ReqRCstring = Calc_Required_Count("RC", (counts.EC + counts.OEC), (counts.RC + counts.ORC), counts.UI).ToString();
                    GetTextBoxByName("RRC", tabHeader, stackName, textContent).Text = ReqRCstring;
                    counts.RRC = Convert.ToInt32(ReqRCstring);


                    var ReqGCstring = Calc_Required_Count("GC", (counts.EC + counts.OEC), (counts.RC + counts.ORC), counts.UI).ToString();
                    GetTextBoxByName("RGC", tabHeader, stackName, textContent).Text = ReqGCstring;
                    counts.RGC = Convert.ToInt32(ReqGCstring);


                    var ReqTCstring = Calc_Required_Count("TC", (counts.EC + counts.OEC), (counts.RC + counts.ORC), counts.UI).ToString();
                    GetTextBoxByName("RTC", tabHeader, stackName, textContent).Text = ReqTCstring;
                    counts.RTC = Convert.ToInt32(ReqTCstring);

                }
            }
        }
        /// <summary>
        /// Draws the site plan preview as total over required; for example, GC 2, OGC 1 and RGC 4
        /// show "3/4". EC shows only its total.
        /// </summary>
        public void UpdateADAPreview(ADACountsType SP_Count)
        {
            EC_Visual.Content = string.Format("{0}", (SP_Count.EC + SP_Count.OEC));
            AC_Visual.Content = string.Format("{0}/{1}", (SP_Count.AC + SP_Count.OAC), SP_Count.RAC);
            RC_Visual.Content = string.Format("{0}/{1}", (SP_Count.RC + SP_Count.ORC), SP_Count.RRC);
            GC_Visual.Content = string.Format("{0}/{1}", (SP_Count.GC + SP_Count.OGC), SP_Count.RGC);
            TC_Visual.Content = string.Format("{0}/{1}", (SP_Count.TC + SP_Count.OTC), SP_Count.RTC);
        }
        /// <summary>
        /// Writes the per-tab preview labels in the same total-over-required form, reading the
        /// header's counts. A header without counts shows zeros. The labels are looked up by Name
        /// in ADA_Preview_Stack through GetLabelByName.
        /// </summary>
        public void UpdateADAPreviewTab(string TabItemHeader)
        {
            var textContent = TabItemHeader;

            var EC_Preview_Label = GetLabelByName("EC_Preview", TabItemHeader, "ADA_Preview_Stack", textContent);
            var AC_Preview_Label = GetLabelByName("AC_Preview", TabItemHeader, "ADA_Preview_Stack", textContent);
            var RC_Preview_Label = GetLabelByName("RC_Preview", TabItemHeader, "ADA_Preview_Stack", textContent);
            var GC_Preview_Label = GetLabelByName("GC_Preview", TabItemHeader, "ADA_Preview_Stack", textContent);
            var TC_Preview_Label = GetLabelByName("TC_Preview", TabItemHeader, "ADA_Preview_Stack", textContent);

            var counts = new ADACountsType();
            foreach (var kvp in DT_ADA_Counts_Dictionary)
            {
                if (kvp.Key.ToString() == TabItemHeader)
                {
                    counts = kvp.Value;
                    break;
                }
            }

            EC_Preview_Label.Content = string.Format("{0}", (counts.EC + counts.OEC));
            AC_Preview_Label.Content = string.Format("{0}/{1}", (counts.AC + counts.OAC), counts.RAC);
            RC_Preview_Label.Content = string.Format("{0}/{1}", (counts.RC + counts.ORC), counts.RRC);
            GC_Preview_Label.Content = string.Format("{0}/{1}", (counts.GC + counts.OGC), counts.RGC);
            TC_Preview_Label.Content = string.Format("{0}/{1}", (counts.TC + counts.OTC), counts.RTC);
        }
        /// <summary>
        /// Sets the five required fields on the given counts from base plus override and writes RAC
        /// through RTC to the site plan boxes. It then redraws the site plan preview and returns
        /// the same object.
        /// </summary>
        public ADACountsType UpdateSpRequiredCounts(ADACountsType SP_Count)
        {
            SP_Count.REC = Calc_Required_Count("EC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RAC = Calc_Required_Count("AC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RRC = Calc_Required_Count("RC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RGC = Calc_Required_Count("GC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);
            SP_Count.RTC = Calc_Required_Count("TC", SP_Count.EC + SP_Count.OEC, SP_Count.RC + SP_Count.ORC, SP_Count.UI);

            // REC is stored on the counts but has no site plan box written here; the EC visual
            // shows only a total.
            SP_RAC.Text = SP_Count.RAC.ToString();
            SP_RRC.Text = SP_Count.RRC.ToString();
            SP_RGC.Text = SP_Count.RGC.ToString();
            SP_RTC.Text = SP_Count.RTC.ToString();

            UpdateADAPreview(SP_Count);
            return SP_Count;

        }



        /// <summary>
        /// Calculate the Site Plan ADA_Counts
        /// </summary>
        public ADACountsType Calc_SP_ADA_Counts(bool CalculateOverrides, bool updateXAML, ADACountsType SP_Counts_Temp, Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary)
        {
            // Sums base counts and UI over every design tab; for example, tabs with EC 6 and 8
            // give 14. With CalculateOverrides, the design tab overrides are summed too. Without
            // it, the overrides come from the SP_Counts_Temp argument, which keeps manual site
            // plan overrides. The parameter shadows the property, so the assignment below changes
            // only the local, and results reach callers through the return value.
            var NewCount = new ADACountsType();
            foreach (var item in DT_ADA_Counts_Dictionary)
            {
                NewCount.EC += item.Value.EC;
                NewCount.AC += item.Value.AC;
                NewCount.RC += item.Value.RC;
                NewCount.GC += item.Value.GC;
                NewCount.TC += item.Value.TC;
                NewCount.UI += item.Value.UI;
                // Auto mode passes true, so site plan overrides are the sum of every design tab's
                // overrides; for example, OEC 1 and 2 give 3.
                if (CalculateOverrides)
                {
                    NewCount.OEC += item.Value.OEC;
                    NewCount.OAC += item.Value.OAC;
                    NewCount.ORC += item.Value.ORC;
                    NewCount.OGC += item.Value.OGC;
                    NewCount.OTC += item.Value.OTC;
                    NewCount.UI += item.Value.UI;
                }
            }

            //Take over the Site Plan Overrides!
            if (!CalculateOverrides)
            {

                // Manual mode keeps the user's site plan overrides, while the base counts above
                // are still summed fresh.
                NewCount.OEC = SP_Counts_Temp.OEC;
                NewCount.OAC = SP_Counts_Temp.OAC;
                NewCount.ORC = SP_Counts_Temp.ORC;
                NewCount.OGC = SP_Counts_Temp.OGC;
                NewCount.OTC = SP_Counts_Temp.OTC;

            }

            //RC >= (EC/2) then GC and TC = 0
            if (NewCount.RC >= Math.Ceiling(Convert.ToDouble(NewCount.EC / 2)))
            {
                // EC / 2 is integer division before the conversion, so EC 7 checks RC ≥ 3. Either
                // branch below sets RGC and RTC again from Calc_Required_Count.
                NewCount.RGC = 0;
                NewCount.RTC = 0;
            }

            // True also writes the site plan required boxes and preview through
            // UpdateSpRequiredCounts; false only computes the values on NewCount.
            if (updateXAML)
            {
                //Calculate the Required Site Plan Values    
                SP_Counts_Temp = UpdateSpRequiredCounts(NewCount);
                // The preview shows totals and required values, overwriting the base-only labels
                // that PopulateSitePlanTab writes.
                UpdateADAPreview(NewCount);
            }
            else
            {
                // Required values use base plus override, the same inputs UpdateSpRequiredCounts
                // uses, so both branches give identical numbers.
                NewCount.REC = Calc_Required_Count("EC", NewCount.EC + NewCount.OEC, NewCount.RC + NewCount.ORC, NewCount.UI);
                NewCount.RAC = Calc_Required_Count("AC", NewCount.EC + NewCount.OEC, NewCount.RC + NewCount.ORC, NewCount.UI);
                NewCount.RRC = Calc_Required_Count("RC", NewCount.EC + NewCount.OEC, NewCount.RC + NewCount.ORC, NewCount.UI);
                NewCount.RGC = Calc_Required_Count("GC", NewCount.EC + NewCount.OEC, NewCount.RC + NewCount.ORC, NewCount.UI);
                NewCount.RTC = Calc_Required_Count("TC", NewCount.EC + NewCount.OEC, NewCount.RC + NewCount.ORC, NewCount.UI);
            }

            return NewCount;
        }
        /// <summary>
        /// Sets the toggle button's IsChecked directly from the flag and does not call
        /// ToggleAutoCalc.
        /// </summary>
        private void SetSPClearButtonState()
        {
            if (this._AutoCalcSitePlanCounts)
            {
                ToggleAutoCalc_Button.IsChecked = true;
            }
            else
            {
                ToggleAutoCalc_Button.IsChecked = false;
            }
        }

        private void EHO_Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearExtraHardwareOverride();
        }
        /// <summary>
        /// Closes without pushing counts, site plan values or pricing overrides. Changes already
        /// written to design tabs by the extra hardware buttons and by clearing all pricing
        /// overrides stay.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Copies each stored override list into new PricingOverride objects stamped with the
        /// current time, where TimeStamp holds only the time of day as text. Each matching design
        /// tab then gets its new list, and a locked tab that receives one is unlocked after a
        /// message. Design tabs without an entry keep their list unchanged.
        /// </summary>
        private void UpdateAllDesignTabPricingOverrides()
        {
            var NewPricingOverridesDictionary = new Dictionary<string, List<PlayDesignerData.PricingOverride>>();
            foreach (var DT in _PricingOverridesDictionary)
            {
                var DTbPricingOverrides = new List<PlayDesignerData.PricingOverride>();
                foreach (var po in DT.Value)
                {
                    var newPricingOverride = new PlayDesignerData.PricingOverride();

                    newPricingOverride.ID = po.ID;
                    newPricingOverride.Description = po.Description;
                    newPricingOverride.TabIndex = po.TabIndex;
                    newPricingOverride.DesignTab = po.DesignTab;
                    newPricingOverride.CostCode = po.CostCode;
                    // One clock reading feeds both timestamp fields, so they agree.
                    DateTime timeStamp = DateTime.Now;
                    newPricingOverride.TimeStamp = timeStamp.TimeOfDay.ToString();
                    newPricingOverride.TimeStampDateTime = timeStamp;


                    // The numbers are copied through ToString and TryParse; a value that does not
                    // parse back leaves 0.
                    double overrideAmt = 0.0;
                    double.TryParse(po.Override.ToString(), out overrideAmt);
                    newPricingOverride.Override = overrideAmt;

                    double newPercent = 0.0;
                    double.TryParse(po.Percent.ToString(), out newPercent);
                    newPricingOverride.Percent = newPercent;

                    double newCostPercent = 0.0;
                    double.TryParse(po.CostPercent.ToString(), out newCostPercent);
                    newPricingOverride.CostPercent = newCostPercent;

                    DTbPricingOverrides.Add(newPricingOverride);
                }
                // Keys are unique in the source dictionary, so Add cannot meet a duplicate here.
                NewPricingOverridesDictionary.Add(DT.Key, DTbPricingOverrides);
            }

            //Update it on the MainWindow Design Tabs
            foreach (TabItem tabItem in _MainWindow.tabControl.Items)
            {
                if (tabItem is DesignTab)
                {
                    DesignTab DT = tabItem as DesignTab;
                    // A tab is updated whenever its header has an entry, even an empty list, so a
                    // tab whose rows were all deleted ends with no overrides.
                    if (NewPricingOverridesDictionary.ContainsKey(DT.KCD_Data.HeaderName))
                    {
                        DT.PricingOverrides = NewPricingOverridesDictionary[DT.KCD_Data.HeaderName];
                        // Each locked tab that receives a list is unlocked, whether or not its
                        // overrides changed.
                        if (DT.DesignLock == PlayDesignerData.LockState.Locked)
                        {
                            var promptCaption = $"Submit Pricing Override(s)";
                            System.Windows.MessageBox.Show($"In order to add or modify pricing overrides, PlayDesigner must unlock the DesignTab: {DT.KCD_Data.HeaderName}", promptCaption, MessageBoxButton.OK);
                            DesignTabFunctions.UnlockSpecificDesignTab(DT);
                        }
                    }
                }
            }
        }
        private static System.Windows.Forms.Timer DelayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Returns a whole number from minimum to maximum. NextDouble lies in [0, 1), so the scaled
        /// value stays below maximum and can reach it only by rounding up.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round((random.NextDouble() * (maximum - minimum) + minimum), 0);
        }
        /// <summary>
        /// Produces a cost code: a random number from 100000 to 999999 written as upper-case hex.
        /// 100000 gives "186A0" and 999999 gives "F423F", so every code has five hex digits.
        /// </summary>
        private string GenerateRandomNumber()
        {
            
            // Rounding already happened in GetRandomNumber, so the conversion to int keeps the
            // value exactly.
            int i = Convert.ToInt32(GetRandomNumber(100000, 999999));
            string generatedTime = i.ToString();
            return i.ToString("X");
       
        }
        /// <summary>
        /// Reads the typed pricing rows first so the dictionary matches the screen. It then hands
        /// SP_Counts_Temp and the auto flag to the main window, writes counts and pricing overrides
        /// to the design tabs, and closes.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Without this scan, edits typed since the last Update click would be lost, since the
            // rows' TextChanged handlers do nothing.
            UpdatePricingOverrides();

            // The main window gets the same counts object this window has been working on.
            _MainWindow.SP_ADA_Counts = SP_Counts_Temp;
            _MainWindow.AutoCalcSitePlanCounts = _AutoCalcSitePlanCounts;

            // Area counts are pushed back before the pricing, which also unlocks the locked tabs it
            // gives overrides to.
            UpdateAllDesignTabCounts();
            // This copies _PricingOverridesDictionary as filled by the scan above, including lists
            // emptied by deletes.
            UpdateAllDesignTabPricingOverrides();

            Close();
        }
        #endregion
    }
}
