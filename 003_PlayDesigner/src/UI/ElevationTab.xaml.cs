/*
 * Code-behind for a WPF tab that lays out elevation views for a structure chosen from the design
 * tabs open in the main window. The first constructor builds an empty tab and, when asked, wires
 * the combo boxes and fills the design-tab list at once. The second takes an
 * ElevationViewInformation, clears its image lists and can hand off to ProcessElevationTab.
 * LoadAction later restores saved combo selections from that same object. Handlers are often
 * attached only after an index is set in code, so that setting it does not fire them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Schema;

using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;

using PlayDesignerData;
using Image = System.Windows.Controls.Image;
using GraphicsHelper;
using MathHelper;
using System.Windows.Documents;
using System.Windows.Data;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for ElevationTab.xaml
    /// Contains simple routines, algorithms and helper functions used in Elevation Tabs
    /// </summary>
    public partial class ElevationTab : TabItem
    {
        #region Constants and Similar Assignments.  Part of Class Variables
        int decimalplaces = 3; // used for decimal rounding when using US Standard Units
        string _ProductType = string.Empty; // for checking if Play Spotter (PS) is used

        //drawing area width and height
        double _CanvasWidth  = 10000;
        double _CanvasHeight = 10000;
        public string ProductType
        {
            get => _ProductType;
            set => _ProductType = value;
        }
        #endregion Constants and Similar Assignments.  Part of Class Variables

        #region Instance Variables and Default Values

        MainWindow _MainWindow      = null; // Holds reference to parent (container) window
        /// <summary>
        /// One entry per DesignTab found by PopulateDesignTabCb, in tab order; its index is one
        /// less than the matching DesignTabCb index, because "None" sits at index 0.
        /// </summary>
        List<Data_Structures.DesignTabDataSummaryExt> _DesignTabDataList = new List<DesignTabDataSummaryExt>();
        /// <summary>
        /// Both constructors set this to 192 again, so the initializer value is not what decides
        /// it.
        /// </summary>
        double _OutputDPI           = 192;      // DPI of Output Images for ELevations Preview
        string _FrontImageFileName  = string.Empty;
        string _BackImageFileName   = string.Empty;
        string _LeftImageFileName   = string.Empty;
        string _RightImageFileName  = string.Empty;
        /// <summary>
        /// Start at zero here; the tab later adds these to layout positions taken from the preview.
        /// </summary>
        double _HorizontalScaleOffset     = 0; // horizontal adjustement based on Elevation view Preview
        double _VerticalScaleOffset       = 0; // vertical adjustement based on Elevation view Preview
        double _MarginOffset_Left   = 0;
        double _MarginOffset_Right  = 0;
        double _MarginOffset_Top    = 0;
        double _MarginOffset_Bottom = 0;
        /// <summary>
        /// Constructors write DimFontSize and TxtFontSize into DimFontSizeTb and TxtFontSizeTb, so
        /// both boxes start at 12; the Min and Max fields give the allowed range for each kind of
        /// text.
        /// </summary>
        double DefaultDimFontSize   = 12;
        double DimFontSize = 12;          // Used for Dimensions Font Sixe
        double MinDimFontSize = 8;
        double MaxDimFontSize = 16;
        double DefaultTxtFontSize = 12;
        double TxtFontSize = 12;          // Used for Any Text that is not dimension"
        double MinTxtFontSize = 8;
        double MaxTxtFontSize = 24;
        double FixedScaleAmount = 0; // Used for multiplier for Dimensions when Actual Size was Not Requested (Scale to Fit)

        double MinimumHDistance = 118;
#pragma warning disable IDE0052 // Remove unread private members
        double MinimumVDistance = 118;
#pragma warning restore IDE0052 // Remove unread private members

        DimUnitType DimUnits = DimUnitType.INCHES; // default is standard

        // Used by Canvas and Wave Form Drawing Methods
        PenLineCap CurrentPenLineCap = PenLineCap.Round;

        // Layout-related variables for Elevations Layout;
        Data_Structures.ElevationViewInformation _elevationinfo = new Data_Structures.ElevationViewInformation();
        /// <summary>
        /// Stays null until a caller assigns it through TempElevationinfo.
        /// </summary>
        Data_Structures.ElevationViewInformation _TempElevationinfo = null;
        public ElevationViewInformation ElevationInfo
        {
            get => _elevationinfo;
            set => _elevationinfo = value;
        }
        public ElevationViewInformation TempElevationinfo 
        { 
            get => _TempElevationinfo; 
            set => _TempElevationinfo = value; 
        }
        /// <summary>
        /// Default view names for the four panes; the matching public properties read and replace
        /// them.
        /// </summary>
        string _FrontViewSelectedView = "Front Elevation";
        string _BackViewSelectedView = "Back Elevation";
        string _LeftViewSelectedView = "Left Elevation";
        string _RightViewSelectedView = "Right Elevation";

        bool LeftShiftButtonPressed = false;

        #endregion Instance Variables and Default Values

        #region Constructors

        /// <summary>
        /// Constructor For Elevation Tab (empty)
        /// </summary>
        public ElevationTab(MainWindow mw, string headerName, bool populatetab)
        {
            // Must run before any named XAML control such as LoadDimsBtn is touched, since
            // InitializeComponent creates those fields.
            InitializeComponent();
            _MainWindow = mw;
            LoadDimsBtn.Visibility = Visibility.Collapsed;
            _OutputDPI = 192;
            try
            {
                // FindResource throws if the key is missing, and the as-cast followed by the
                // assignment throws if the resource is not an ObjectDataProvider; the empty catch
                // absorbs both, so the tab still builds, just without the SearchInformation
                // binding source.
                ObjectDataProvider cvsValues = this.FindResource("DataStructures") as ObjectDataProvider;
                cvsValues.ObjectInstance = Data_Structures.SearchInformation.Instance;
            }
            catch
            {
            }
            // With populatetab false, none of the combo handlers are attached and DesignTabCb
            // stays empty.
            if (populatetab)
            {
                DimFontSizeTb.Text = DimFontSize.ToString();
                TxtFontSizeTb.Text = TxtFontSize.ToString();
                ElevationCountStack.Visibility = Visibility.Hidden;
                DimensionsListStack.Visibility = System.Windows.Visibility.Collapsed;
                PreviewFrontViewBtn.Visibility = Visibility.Hidden;
                PreviewBackViewBtn.Visibility = Visibility.Hidden;
                PreviewLeftViewBtn.Visibility = Visibility.Hidden;
                PreviewRightViewBtn.Visibility = Visibility.Hidden;
                PreviewAllViewsBtn.Visibility = Visibility.Collapsed;
                TextFontSizeStack.Visibility = Visibility.Hidden;
                DimFontStack.Visibility = Visibility.Hidden;
                LoadDimsBtn.Visibility = Visibility.Collapsed;
                DesignTabCb.SelectionChanged += DesignTabCb_SelectionChanged;
                ElevationsCb.SelectionChanged += ElevationsCb_SelectionChanged;
                ElevationViewsCb.SelectionChanged += ElevationViewsCb_SelectionChanged;
                // The paper size is chosen before its handler is attached at the next step, so
                // this first selection does not run PaperSizeCb_SelectionChanged.
                PaperSizeCb.SelectedIndex = 0;
                PaperSizeCb.SelectionChanged += PaperSizeCb_SelectionChanged;
                PopulateDesignTabCb();
            }

            // The header is a horizontal StackPanel whose first child is the title TextBlock and
            // whose second is the close button; PopulateDesignTabCb reads design-tab titles the
            // same way, as Children[0] of a StackPanel header.
            StackPanel tabstack = new StackPanel();
            tabstack.Orientation = System.Windows.Controls.Orientation.Horizontal;
            var tabtitle = new TextBlock();
            tabtitle.Text = headerName;
            tabstack.Children.Add(tabtitle);

            this.Header = tabstack;

            // Borderless gray "X" on a transparent background; clicking it runs
            // Button_Close_Click.
            Button btnTabClose = new Button();
            btnTabClose.Content = "X";
            btnTabClose.Width = 18;
            btnTabClose.Height = 19;
            btnTabClose.VerticalContentAlignment = VerticalAlignment.Top;
            btnTabClose.HorizontalContentAlignment = HorizontalAlignment.Center;

            btnTabClose.BorderBrush = Brushes.Transparent;
            btnTabClose.BorderThickness = new Thickness(0.0);
            btnTabClose.Background = Brushes.Transparent;
            btnTabClose.Foreground = Brushes.Gray;

            // normal button state
            Setter s1 = new Setter(Button.BackgroundProperty, Brushes.WhiteSmoke);
            Setter s2 = new Setter(Button.BackgroundProperty, Brushes.SkyBlue);
            Setter s3 = new Setter(Button.BorderBrushProperty, Brushes.WhiteSmoke);
            Setter s4 = new Setter(Button.BorderBrushProperty, Brushes.SkyBlue);
            Setter s5 = new Setter(Button.BorderThicknessProperty, new Thickness(0.0));
            Setter s6 = new Setter(Button.BorderThicknessProperty, new Thickness(0.0));

            Style st = new Style();
            st.Setters.Add(s1);
            st.Setters.Add(s3);
            st.Setters.Add(s5);
            Trigger tr = new Trigger();
            tr.Property = Button.IsMouseOverProperty;
            tr.Value = false;
            tr.Setters.Add(s2);
            tr.Setters.Add(s4);
            tr.Setters.Add(s6);
            st.Triggers.Add(tr);

            btnTabClose.Name = "btnCloseTab";
            btnTabClose.Click += Button_Close_Click;
            btnTabClose.Margin = new Thickness(10, 0, 0, 0);
            tabstack.Children.Add(btnTabClose);

        }

        /// <summary>
        /// Constructor For Elevation Tab (pass in ElevationTabInformation Struct)
        /// </summary>
        public ElevationTab(MainWindow mw, Data_Structures.ElevationViewInformation elevationinfo, string headerName, bool populatetab)
        {
            InitializeComponent();
            _MainWindow = mw;
            // The caller's object is kept by reference, not copied, so later changes here, such as
            // the Clear calls below, are seen by whoever passed it in.
            _elevationinfo = elevationinfo;
            LoadDimsBtn.Visibility = Visibility.Collapsed;
            _OutputDPI = 192;
            // Copied from the info so ProductType matches the structure being shown.
            ProductType = elevationinfo.ProductType;
            try
            {
                ObjectDataProvider cvsValues = this.FindResource("DataStructures") as ObjectDataProvider;
                cvsValues.ObjectInstance = Data_Structures.SearchInformation.Instance;
            }
            catch
            {
            }
            DimFontSizeTb.Text = DimFontSize.ToString();
            TxtFontSizeTb.Text = TxtFontSize.ToString();
            ElevationCountStack.Visibility = Visibility.Hidden;
            // Unlike the empty constructor, this one shows the dimensions list, because a
            // passed-in elevation may carry dimensions.
            DimensionsListStack.Visibility = System.Windows.Visibility.Visible;
            TextFontSizeStack.Visibility = Visibility.Hidden;
            DimFontStack.Visibility = Visibility.Hidden;
            LoadDimsBtn.Visibility = Visibility.Collapsed;
            // Both image lists start empty so the views can be drawn again from scratch for this
            // tab.
            _elevationinfo.OriginalImages.Clear();
            _elevationinfo.ElevationImages.Clear();
            StackPanel tabstack = new StackPanel();
            tabstack.Orientation = System.Windows.Controls.Orientation.Horizontal;
            var tabtitle = new TextBlock();
            tabtitle.Text = headerName;
            tabstack.Children.Add(tabtitle);

            this.Header = tabstack;

            Button btnTabClose = new Button();
            btnTabClose.Content = "X";
            btnTabClose.Width = 18;
            btnTabClose.Height = 19;
            btnTabClose.VerticalContentAlignment = VerticalAlignment.Top;
            btnTabClose.HorizontalContentAlignment = HorizontalAlignment.Center;

            btnTabClose.BorderBrush = Brushes.Transparent;
            btnTabClose.BorderThickness = new Thickness(0.0);
            btnTabClose.Background = Brushes.Transparent;
            btnTabClose.Foreground = Brushes.Gray;

            // normal button state
            Setter s1 = new Setter(Button.BackgroundProperty, Brushes.WhiteSmoke);
            Setter s2 = new Setter(Button.BackgroundProperty, Brushes.SkyBlue);
            Setter s3 = new Setter(Button.BorderBrushProperty, Brushes.WhiteSmoke);
            Setter s4 = new Setter(Button.BorderBrushProperty, Brushes.SkyBlue);
            Setter s5 = new Setter(Button.BorderThicknessProperty, new Thickness(0.0));
            Setter s6 = new Setter(Button.BorderThicknessProperty, new Thickness(0.0));

            Style st = new Style();
            st.Setters.Add(s1);
            st.Setters.Add(s3);
            st.Setters.Add(s5);
            Trigger tr = new Trigger();
            tr.Property = Button.IsMouseOverProperty;
            tr.Value = false;
            tr.Setters.Add(s2);
            tr.Setters.Add(s4);
            tr.Setters.Add(s6);
            st.Triggers.Add(tr);

            btnTabClose.Name = "btnCloseTab";
            btnTabClose.Click += Button_Close_Click;
            btnTabClose.Margin = new Thickness(10, 0, 0, 0);
            tabstack.Children.Add(btnTabClose);

            // Without populatetab no handlers are attached and the design-tab combo is not filled;
            // ProcessElevationTab must then be called later for the tab to work.
            if (populatetab)
                ProcessElevationTab();
        }


        #endregion Constructors

        #region Properties get/set Readonly

        /// <summary>
        /// Returns true if any line is in SingleImageGrid, works for all views
        /// </summary>
        private bool GroundPlaneVisible
        {
            get
            {
                // Counts every Line child of SingleImageGrid, whatever drew it, so the result is
                // true once a single Line is present.
                return SingleImageGrid.Children.Cast<object>()
                    .Where(ln => ln is Line)
                        .Select(ln => ln as Line).Count() > 0;
            }
        }

        /// <summary>
        /// Returns true if any SketchCanvasItems (dimensions) is in SingleImageGrid
        /// </summary>
        private bool DimensionsVisible
        {
            get
            {
                // Any SketchCanvasItem child counts; with none the property is false.
                return SingleImageGrid.Children.Cast<object>()
                    .Where(sci => sci is SketchCanvasItem)
                        .Select(sci => sci as SketchCanvasItem).Count() > 0;
            }
        }

        /// <summary>
        /// Returns true if any TextBox is in SingleImageGrid
        /// </summary>
        private bool TextBoxesVisible
        {
            get
            {
                // Works like the two checks above, but for TextBox children.
                return SingleImageGrid.Children.Cast<object>()
                    .Where(sci => sci is TextBox)
                        .Select(sci => sci as TextBox).Count() > 0;
            }
        }

        public string FrontViewSelectedView
        {
            get => _FrontViewSelectedView;
            set => _FrontViewSelectedView = value;
        }

        public string BackViewSelectedView
        {
            get => _BackViewSelectedView;
            set => _BackViewSelectedView = value;
        }

        public string LeftViewSelectedView
        {
            get => _LeftViewSelectedView;
            set => _LeftViewSelectedView = value;
        }

        public string RightViewSelectedView
        {
            get => _RightViewSelectedView;
            set => _RightViewSelectedView = value;
        }

        #endregion Properties

        #region Process Elevation Tab and Supporting Methods (PopulateAndResetElevationTab(), InitializeElevation())

        public void ProcessElevationTab()
        {
            // ElevationTab_Loaded is empty, so subscribing here has no effect yet.
            this.Loaded += ElevationTab_Loaded;

            // Adds "None" and one entry per design tab, then selects index 0, before
            // DesignTabCb_SelectionChanged is attached below, so that first selection runs no
            // handler.
            PopulateDesignTabCb();


            // Runs a layout pass at once so controls have their sizes before any selection below
            // draws into them.
            this.UpdateLayout();

            DesignTabCb.SelectionChanged += DesignTabCb_SelectionChanged;

            PaperSizeCb.SelectionChanged += PaperSizeCb_SelectionChanged;
            // Compared in upper case, so "quad", "Quad" and "QUAD" all match; a null ElevationName
            // would throw here.
            if(_elevationinfo.ElevationName.ToUpper() == "QUAD")
            {
                // Index 1 is chosen and then processed by a direct call, because
                // ElevationsCb_SelectionChanged is only attached afterwards and would not run on
                // its own.
                ElevationsCb.SelectedIndex = 1;
                Process_ElevationsCb_Selection(ElevationsCb, true);
            }
            
            ElevationsCb.SelectionChanged += ElevationsCb_SelectionChanged;
            


            this.UpdateLayout();
        }

        public void LoadAction()
        {
            // Restoring runs only when the main window holds at least one saved elevation tab;
            // otherwise the combos keep their current state.
            if (_MainWindow.TempElevationTabDictionary.Count > 0)
            {
                // The wait overlay is shown before the restore and collapsed after it;
                // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so the
                // collapse waits for the restore to finish.
                WaitBorder.Visibility = Visibility.Visible;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // A saved structure number takes priority over a saved index: DesignTabCb is
                    // searched for that text, and the index found is written back into the info.
                    if (_elevationinfo.StructureNumber != string.Empty)
                    {
                        DesignTabCb.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(DesignTabCb, _elevationinfo.StructureNumber);
                        _elevationinfo.DesignTabCb = DesignTabCb.SelectedIndex;
                    }

                    // Every other selection is restored only when a design tab index is known; a
                    // -1 skips all of it.
                    if (_elevationinfo.DesignTabCb != -1)
                    {
                        if (_elevationinfo.DesignTabCb != -1)
                            DesignTabCb.SelectedIndex = _elevationinfo.DesignTabCb;
                        // An unset paper size or elevation layout (-1) is replaced with 0 and
                        // saved back, so the check that follows always applies it.
                        if(_elevationinfo.PaperSizeCbSelectedIndex == -1)
                            _elevationinfo.PaperSizeCbSelectedIndex = 0;
                        if (_elevationinfo.PaperSizeCbSelectedIndex != -1)
                            PaperSizeCb.SelectedIndex = _elevationinfo.PaperSizeCbSelectedIndex;
                        if(_elevationinfo.ElevationsCbSelectedIndex == -1)
                        {
                            _elevationinfo.ElevationsCbSelectedIndex = 0;
                            ElevationsCb.SelectedIndex = 0;
                        }
                        if (_elevationinfo.ElevationsCbSelectedIndex != -1)
                            ElevationsCb.SelectedIndex = _elevationinfo.ElevationsCbSelectedIndex;

                        // The view index is restored only if one was saved; unlike the others, no
                        // default is supplied.
                        if (_elevationinfo.ElevationViewsCbSelectedIndex != -1)
                            ElevationViewsCb.SelectedIndex = _elevationinfo.ElevationViewsCbSelectedIndex;

                        // The view selection is processed directly, and only then is its handler
                        // attached, so restoring the index above does not run the processing
                        // twice.
                        Process_ElevationViewsCb_Selection(ElevationViewsCb);


                        ElevationViewsCb.SelectionChanged += ElevationViewsCb_SelectionChanged;
                    }

                    // LoadDimsBtn appears only when saved dimensions exist; both constructors
                    // collapse it.
                    if (_elevationinfo.Dimensions.Count != 0)
                        LoadDimsBtn.Visibility = Visibility.Visible;
                });
                WaitBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void ElevationTab_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Populate Elevation Combo Boxes

        private void PopulateDesignTabCb()
        {
            // "None" is always item 0, so the structure for combo index i is _DesignTabDataList[i
            // - 1].
            DesignTabCb.Items.Add("None");
            // Only DesignTab items are picked up; other tabs, including elevation tabs, are
            // skipped. Each call appends to both the combo and _DesignTabDataList and clears
            // neither.
            foreach (TabItem tab in _MainWindow.tabControl.Items)
            {
                if (tab is DesignTab)
                {
                    DesignTab dtab = tab as DesignTab;
                    // These casts throw unless the design tab's header is a StackPanel whose first
                    // child is a TextBlock.
                    StackPanel header = (StackPanel)dtab.Header;
                    Data_Structures.DesignTabDataSummaryExt newdesigntabdata = new Data_Structures.DesignTabDataSummaryExt();
                    newdesigntabdata.Header = ((TextBlock)header.Children[0]).Text;
                    newdesigntabdata.SystemType = dtab.KCD_Data.SystemType;
                    newdesigntabdata.AgeRange = dtab.KCD_Data.AgeRange;
                    newdesigntabdata.StructureNumber = dtab.KCD_Data.StructureNumber;
                    newdesigntabdata.DesignTab = dtab;
                    // The ViewInformation items are copied into a new list, so adding or removing
                    // views on the design tab later does not change this list.
                    foreach (Data_Structures.ViewInformation viewinfo in dtab.ViewList)
                    {
                        newdesigntabdata.ViewList.Add(viewinfo);
                    }
                    _DesignTabDataList.Add(newdesigntabdata);
                    // The combo shows the structure number, not the tab title, which is why
                    // LoadAction can find a tab from the saved StructureNumber.
                    DesignTabCb.Items.Add(newdesigntabdata.StructureNumber);
                }
            }
            DesignTabCb.SelectedIndex = 0;
        }

        #endregion Populate Elevation Combo Boxes

        #region Reset and Initialize Supporting Methods

        /// <summary>
        /// Reset Appropriate Image Borders reference
        /// </summary>
        private void ResetImageBorderBackgrounds()
        {
            // Each pane is set back to one of two light grays: the single, front and right panes
            // and the first pane of each pair get the lighter one, and the back and left panes and
            // the second pane of each pair get the darker one.
            SingleImageBorder.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
            FrontImageBorder.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
            BackImageBorder.Background = Converter.GetBrushFromHexString("#FFE1E1E1");
            LeftImageBorder.Background = Converter.GetBrushFromHexString("#FFE1E1E1");
            RightImageBorder.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
            DIBV_ImageBorderLeft.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
            DIBV_ImageBorderRight.Background = Converter.GetBrushFromHexString("#FFE1E1E1");
            DIBH_ImageBorderTop.Background = Converter.GetBrushFromHexString("#FFEBEBEB");
            DIBH_ImageBorderBottom.Background = Converter.GetBrushFromHexString("#FFE1E1E1");
        }

        #endregion Reset and Initialize Supporting Methods


        #endregion Process Elevation Tab and Supporting Methods (PopulateAndResetElevationTab(), InitializeElevation()

    }
}
