/*
 * Turns the tab items and site plan windows it is given into one window of tabs. The caller passes
 * TabItems and SitePlan windows; the site plan windows' content grids are moved into tabControl,
 * and the Loaded handler then lays out, zooms and selects the tabs. Saving walks every tab and
 * writes snapshots, headers, paper sizes and XML into shared singletons such as
 * TopViewSiteInformation, TopViewStructures and TopViewFootingStructures, and copies elevation
 * data into the main window. Each close path sets CreateOutput and DialogResult for whoever opened
 * the window. The rotation commands and the captured save and zoom-extents buttons are static, so
 * every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using System.Security.Policy;
using HelixToolkit.Wpf;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Printing;
using System.Diagnostics.Eventing.Reader;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Control = System.Windows.Controls.Control;
using Image = System.Windows.Controls.Image;
using Panel = System.Windows.Controls.Panel;
using Path = System.Windows.Shapes.Path;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Documents;
using System.Windows.Ink;

namespace PlayDesigner
{
    public partial class OutputWindow : Window
    {
        /// <summary>
        /// When true, the window serves the site plan only. Loaded hides the Create Output button
        /// and changes the title. SaveTabInformation does not clear the structure XML lists first.
        /// Save and Close returns a false DialogResult.
        /// </summary>
        private bool _topViewSiteOnly = false;

        /// <summary>
        /// Both create-output handlers set this to true before saving. Save and Close, Cancel, and
        /// either a Yes or a No in the closing prompt set it to false, so together with
        /// DialogResult it shows which path closed the window.
        /// </summary>
        public bool CreateOutput { get; set; }

        /// <summary>
        /// These commands are static, so their gesture lists are shared by every OutputWindow.
        /// AddRotationInputGenstures appends the comma and period gestures and ClearInputGenstures
        /// empties the lists. tabControl_SelectionChanged relies on both to keep the rotation keys
        /// active only on site plan tabs.
        /// </summary>
        public static RoutedCommand RotateLeftCommand = new();
        public static RoutedCommand RotateRightCommand = new();

        /// <summary>
        /// This is the starting step for RotationDegrees. The property setter stores any value it
        /// is given, with no range check.
        /// </summary>
        private double _rotationDegrees = 15;

        public double RotationDegrees
        {
            get { return _rotationDegrees; }
            set
            {
                _rotationDegrees = value;
            }
        }
        /// <summary>
        /// This is the site plan window whose footing toggle did not read "Hide Footings" when it
        /// was passed in. Its content grid becomes the "Site Plan" tab. It stays null when no such
        /// window was passed.
        /// </summary>
        SitePlan SitePlan3DWindow_2D3D = null;
        /// <summary>
        /// This is the site plan window whose footing toggle read "Hide Footings" when passed in.
        /// Its content grid becomes the "Site Plan (Footing)" tab, and its footing tables are
        /// rebuilt in the constructor and in Loaded.
        /// </summary>
        SitePlan SitePlan3DWindow_Footing = null;

        /// <summary>
        /// This is the Image that is the only child of the grid in the "Site Plan 3D Preview" tab.
        /// SitePlan3DImageTab holds the tab itself, which tabControl_SelectionChanged uses to
        /// refresh the picture.
        /// </summary>
        Image SitePlan3DImage = null;
        TabItem SitePlan3DImageTab = null;
        /// <summary>
        /// These fields are static, so they keep whatever buttons were captured last, from the last
        /// site plan tab processed by the most recent window. The full-screen, windowed, save and
        /// Loaded paths all raise clicks on them.
        /// </summary>
        public static Button ZoomtoExtentsBtn = null;
        public static Button SaveSitePlanBtn = null;

        MainWindow _MainWindow = null;
        /// <summary>
        /// These table layout values are copied from TopViewSiteInformation.Instance when a site
        /// plan window is taken in. The defaults shown apply only until then.
        /// </summary>
        double MOT_FontSize = 7;
        double MOT_LabelFontSize = 6.5;
        int MOT_Columns = 1;
        int MOT_Rows = 1;
        Thickness MOT_Margin = new Thickness(0);
        Thickness FT_Margin = new Thickness(0);
        /// <summary>
        /// These hold the Tag strings of the selected paper size items. The constructor writes them
        /// back to TopViewSiteInformation.
        /// </summary>
        string PaperSize2D = string.Empty;
        string PaperSize3D = string.Empty;
        string PaperSizeFootings = string.Empty;
        /// <summary>
        /// These combo boxes are borrowed from the site plan windows. PaperSize2DCb and
        /// PaperSize3DCb are set only from the 2D/3D window, and GetDPIandScale reads
        /// PaperSize3DCb.
        /// </summary>
        ComboBox PaperSize2DCb = null;
        ComboBox PaperSize3DCb = null;
        ComboBox MOTPaperSize2DCb = null;

        double UnderlayWidth = 0;
        double UnderlayHeight = 0;
        Thickness UnderlayMargin;
        string UnderlayImageData = null;
        private double UnderlayScaleFactor = 1.0;

        /// <summary>
        /// The tabs list holds TabItem and SitePlan window objects in any order. hideclose turns
        /// the window into a borderless dialog with a Cancel button and no save prompt on close.
        /// </summary>
        public OutputWindow(MainWindow mw, List<Object> tabs, bool topViewSiteOnly, bool hideclose)
        {
            InitializeComponent();

            _MainWindow = mw;
            _topViewSiteOnly = topViewSiteOnly;
            // The tab transfer is queued at ContextIdle priority, but Invoke still waits for it.
            // As a result, every tab is in tabControl before the data provider and the gestures
            // below are set up.
            Dispatcher.Invoke(() =>
            {
                foreach (Object o in tabs)
                {
                    if (o is TabItem)
                    {
                        TabItem item = o as TabItem;
                        // The header text is the only thing that marks the 3D preview tab. Its
                        // image is kept only when the tab's grid has exactly one child and that
                        // child is an Image.
                        if (item.Header.ToString() == "Site Plan 3D Preview")
                        {
                            SitePlan3DImageTab = item;
                            if (item.Content is Grid)
                            {
                                if ((item.Content as Grid).Children.Count == 1)
                                {
                                    if ((item.Content as Grid).Children[0] is Image)
                                        SitePlan3DImage = (item.Content as Grid).Children[0] as Image;
                                }
                            }
                        }
                        // A WPF element can have only one logical parent. A tab still held by
                        // another TabControl is therefore removed from it first, and a tab whose
                        // parent is anything other than a TabControl is not added at all.
                        if (item != null && item.Parent == null)
                        {
                            tabControl.Items.Add(item);
                        }
                        else
                        {
                            if (item.Parent is TabControl parentTabControl)
                            {
                                parentTabControl.Items.Remove(item);
                                tabControl.Items.Add(item);
                            }
                        }
                    }
                    else if (o is Window)
                    {
                        // Every Window in the list is cast to SitePlan, so a window of any other
                        // type throws InvalidCastException here.
                        SitePlan SitePlan = (SitePlan)o;
                        if (SitePlan != null)
                        {
                            // The caption of the footing toggle button decides the window's role.
                            // "Hide Footings" makes it the footing site plan, and any other
                            // caption makes it the 2D/3D site plan.
                            if (SitePlan.ShowFootingsBtn.Content.ToString() == "Hide Footings")
                            {
                                SitePlan3DWindow_Footing = (SitePlan)o;
                                SitePlan3DWindow_Footing.OutputMode = true;

                                if (SitePlan3DWindow_Footing.Content is Grid sitePlanwindowGrid)
                                {
                                    MOT_FontSize = TopViewSiteInformation.Instance.MOTFontSize;
                                    MOT_LabelFontSize = TopViewSiteInformation.Instance.MOTLabelFontSize;
                                    MOT_Columns = TopViewSiteInformation.Instance.MOTColumns;
                                    MOT_Rows = TopViewSiteInformation.Instance.MOTRows;
                                    MOT_Margin = TopViewSiteInformation.Instance.MOTMargin;
                                    FT_Margin = TopViewSiteInformation.Instance.MLTMargin;

                                    MOTPaperSize2DCb = SitePlan3DWindow_Footing.MOTPaperSize2DCb;

                                    // The paper sizes are the selected items' Tag strings, not
                                    // their displayed text. A combo box with SelectedIndex -1
                                    // would make this indexing throw.
                                    PaperSize2D = (SitePlan.PaperSize2DCb.Items[SitePlan.PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                                    PaperSize3D = (SitePlan.PaperSize2DCb.Items[SitePlan.PaperSize3DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                                    PaperSizeFootings = (SitePlan.MOTPaperSize2DCb.Items[SitePlan.MOTPaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                                    TopViewSiteInformation.Instance.PaperSize2D = PaperSize2D;
                                    TopViewSiteInformation.Instance.PaperSize3D = PaperSize3D;
                                    TopViewSiteInformation.Instance.PaperSizeFootings = PaperSizeFootings;

                                    // The window's grid is moved into a new tab. The window's
                                    // Content is cleared before the tab joins tabControl, so once
                                    // shown the grid has a single parent.
                                    TabItem sitetab = new TabItem { Content = sitePlanwindowGrid, Header = "Site Plan (Footing)" };
                                    SitePlan3DWindow_Footing.Content = null;
                                    tabControl.Items.Add(sitetab);

                                    // This walks a fixed layout inside the site plan grid: the
                                    // first Border, its inner Grid, the first ToolBar, that
                                    // toolbar's first Grid item, and then the second StackPanel
                                    // inside the first StackPanel. Any change to that layout in
                                    // SitePlan breaks these casts.
                                    Border outerBorder = sitePlanwindowGrid.Children[0] as Border;
                                    Grid innerGrid = outerBorder.Child as Grid;
                                    ToolBar crudToolBar = innerGrid.Children[0] as ToolBar;
                                    Grid dockGrid = crudToolBar.Items[0] as Grid;
                                    StackPanel editToolsStackPanel = (dockGrid.Children[0] as StackPanel).Children[1] as StackPanel;
                                    // The save button is expected at index 0 and the zoom-extents
                                    // button at index 3, and each is accepted only if its Name
                                    // matches. The footing tables are rebuilt as soon as the
                                    // footing window's save button is found.
                                    if (editToolsStackPanel.Children[0] is Button && (editToolsStackPanel.Children[0] as Button).Name == "btnSave")
                                    {
                                        Button btnSave = editToolsStackPanel.Children[0] as Button;
                                        SaveSitePlanBtn = btnSave;

                                        SitePlan3DWindow_Footing.RemoveReplaceFootingTables(SitePlan3DWindow_Footing.SitePlan2D);
                                        SitePlan3DWindow_Footing.UpdateFootingTableData(SitePlan3DWindow_Footing.SitePlan2D);
                                    }
                                    if (editToolsStackPanel.Children[3] is Button && (editToolsStackPanel.Children[3] as Button).Name == "btnZoomExtents")
                                    {
                                        Button btnZTE = editToolsStackPanel.Children[3] as Button;
                                        ZoomtoExtentsBtn = btnZTE;
                                    }
                                }
                            }
                            else
                            {
                                SitePlan3DWindow_2D3D = (SitePlan)o;
                                SitePlan3DWindow_2D3D.OutputMode = true;

                                if (SitePlan3DWindow_2D3D != null)
                                {
                                    if (SitePlan3DWindow_2D3D.Content is Grid sitePlanwindowGrid)
                                    {
                                        MOT_FontSize = TopViewSiteInformation.Instance.MOTFontSize;
                                        MOT_LabelFontSize = TopViewSiteInformation.Instance.MOTLabelFontSize;
                                        MOT_Columns = TopViewSiteInformation.Instance.MOTColumns;
                                        MOT_Rows = TopViewSiteInformation.Instance.MOTRows;
                                        MOT_Margin = TopViewSiteInformation.Instance.MOTMargin;
                                        FT_Margin = TopViewSiteInformation.Instance.MLTMargin;

                                        PaperSize2DCb = SitePlan3DWindow_2D3D.PaperSize2DCb;
                                        PaperSize3DCb = SitePlan3DWindow_2D3D.PaperSize3DCb;
                                        MOTPaperSize2DCb = SitePlan3DWindow_2D3D.MOTPaperSize2DCb;

                                        // This reads the Tags the same way as the footing branch.
                                        // Here the combo boxes are also kept in fields so
                                        // GetDPIandScale can read the 3D size later.
                                        PaperSize2D = (PaperSize2DCb.Items[PaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                                        PaperSize3D = (PaperSize2DCb.Items[PaperSize3DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                                        PaperSizeFootings = (MOTPaperSize2DCb.Items[MOTPaperSize2DCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                                        TopViewSiteInformation.Instance.PaperSize2D = PaperSize2D;
                                        TopViewSiteInformation.Instance.PaperSize3D = PaperSize3D;
                                        TopViewSiteInformation.Instance.PaperSizeFootings = PaperSizeFootings;

                                        // The exact header "Site Plan" is what Loaded and the
                                        // three mouse wheel handlers match on to find this tab.
                                        TabItem sitetab = new TabItem { Content = sitePlanwindowGrid, Header = "Site Plan" };
                                        SitePlan3DWindow_2D3D.Content = null;

                                        tabControl.Items.Add(sitetab);

                                        Border outerBorder = sitePlanwindowGrid.Children[0] as Border;
                                        Grid innerGrid = outerBorder.Child as Grid;
                                        ToolBar crudToolBar = innerGrid.Children[0] as ToolBar;
                                        Grid dockGrid = crudToolBar.Items[0] as Grid;
                                        StackPanel editToolsStackPanel = (dockGrid.Children[0] as StackPanel).Children[1] as StackPanel;

                                        // This captures the same two toolbar buttons as the
                                        // footing branch. When both site plan windows are passed,
                                        // whichever is processed last owns the static button
                                        // fields.
                                        if (editToolsStackPanel.Children[0] is Button && (editToolsStackPanel.Children[0] as Button).Name == "btnSave")
                                        {
                                            Button btnSave = editToolsStackPanel.Children[0] as Button;
                                            SaveSitePlanBtn = btnSave;
                                        }

                                        if (editToolsStackPanel.Children[3] is Button && (editToolsStackPanel.Children[3] as Button).Name == "btnZoomExtents")
                                        {
                                            Button btnZTE = editToolsStackPanel.Children[3] as Button;
                                            ZoomtoExtentsBtn = btnZTE;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }, DispatcherPriority.ContextIdle);
            // This binds the window's ProjectOutput resource to the shared ProjectOutput instance.
            // It then clears the status text so no message from an earlier run shows.
            ObjectDataProvider projectOutputObjectDataProvider = this.FindResource("ProjectOutput") as ObjectDataProvider;
            (projectOutputObjectDataProvider as ObjectDataProvider).ObjectInstance = ProjectOutput.Instance;
            ProjectOutput.Instance.OutputStatus = string.Empty;
            // The gestures are added on every construction. Because the commands are static, each
            // new window adds another comma and period gesture until ClearInputGenstures runs.
            AddRotationInputGenstures();

            this.WindowState = WindowState.Normal;
            BtnFullScreen.Visibility = Visibility.Visible;
            BtnWindowed.Visibility = Visibility.Collapsed;

            // Borderless mode shows Cancel and detaches the save prompt, so closing does not ask.
            // With no title bar, the window is dragged through Window_MouseDown.
            if (hideclose == true)
            {
                BtnCancel.Visibility = Visibility.Visible;
                this.Closing -= Window_Closing;
                this.WindowStyle = WindowStyle.None;
                this.MouseDown += Window_MouseDown;
                this.Background = System.Windows.SystemColors.ActiveBorderBrush;
            }
        }
        /// <summary>
        /// This lays out and zooms every tab, then selects the site plan tabs so their own zoom and
        /// layout run while they are visible. The last selection made here is the tab the user
        /// first sees.
        /// </summary>
        private void OutputWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_topViewSiteOnly == true)
            {
                BtnCreateOutput.Visibility = Visibility.Collapsed;
                this.Title = "PlayDesigner Site Plan";
            }

            int index = 0;

            // Display the site plan first
            int sitePlan2d3dindex = -1;
            int sitePlanFootingsIndex = -1;

            foreach (Object e1 in tabControl.Items)
            {
                // Each tab is selected in turn so that its content is created and laid out before
                // it is zoomed. Changing the selection does not change tabControl.Items, so this
                // enumeration stays valid.
                tabControl.SelectedIndex = index;
                if (e1 is OutputTab)
                {
                    OutputTab item = e1 as OutputTab;

                    // Guides are hidden on the components nested inside the output tab's design
                    // panel before the tab is fitted.
                    SetGUIDEVisibility(item.OT_DesignPanel, Visibility.Hidden);

                    tabControl.SelectedItem = item;
                    tabControl.UpdateLayout();
                    // Any failure in ZoomTo is swallowed, so one tab that cannot fit does not stop
                    // the other tabs from loading.
                    try
                    {
                        item.ZoomTo(PlayDesignerData.ZoomType.ZoomWindowInPixels);
                    }
                    catch
                    {

                    }
                }
                else if (e1 is TabItem && (e1 as TabItem).Header.ToString() == "Site Plan")
                {
                    // The index is remembered so that this tab can be reselected after the loop,
                    // once all tabs have been visited.
                    sitePlan2d3dindex = index;

                    TabItem sitePlanTab = e1 as TabItem;
                    Grid sitePlanwindowGrid = sitePlanTab.Content as Grid;
                    Border outerBorder = sitePlanwindowGrid.Children[0] as Border;
                    Grid innerGrid = outerBorder.Child as Grid;
                    ToolBar crudToolBar = innerGrid.Children[0] as ToolBar;
                    Grid dockGrid = crudToolBar.Items[0] as Grid;
                    StackPanel editToolsStackPanel = (dockGrid.Children[0] as StackPanel).Children[1] as StackPanel;

                    if (editToolsStackPanel.Children[0] is Button && (editToolsStackPanel.Children[0] as Button).Name == "btnSave")
                    {
                        Button btnSave = editToolsStackPanel.Children[0] as Button;
                        SaveSitePlanBtn = btnSave;
                    }
                    if (editToolsStackPanel.Children[3] is Button && (editToolsStackPanel.Children[3] as Button).Name == "btnZoomExtents")
                    {
                        Button btnZTE = editToolsStackPanel.Children[3] as Button;
                        ZoomtoExtentsBtn = btnZTE;
                        // Raising Click on the captured button runs the site plan's own
                        // zoom-extents handler, just as a user click would.
                        ZoomtoExtentsBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, ZoomtoExtentsBtn));
                    }
                }
                else if (e1 is TabItem && (e1 as TabItem).Header.ToString() == "Site Plan (Footing)")
                {
                    sitePlanFootingsIndex = index;
                    TabItem sitePlanTab = e1 as TabItem;
                    Grid sitePlanwindowGrid = sitePlanTab.Content as Grid;
                    Border outerBorder = sitePlanwindowGrid.Children[0] as Border;
                    Grid innerGrid = outerBorder.Child as Grid;
                    ToolBar crudToolBar = innerGrid.Children[0] as ToolBar;
                    Grid dockGrid = crudToolBar.Items[0] as Grid;
                    StackPanel editToolsStackPanel = (dockGrid.Children[0] as StackPanel).Children[1] as StackPanel;
                    if (editToolsStackPanel.Children[0] is Button && (editToolsStackPanel.Children[0] as Button).Name == "btnSave")
                    {
                        Button btnSave = editToolsStackPanel.Children[0] as Button;
                        SaveSitePlanBtn = btnSave;

                        // The footing tables are rebuilt while this tab is the selected one.
                        SitePlan3DWindow_Footing.RemoveReplaceFootingTables(SitePlan3DWindow_Footing.SitePlan2D);
                        SitePlan3DWindow_Footing.UpdateFootingTableData(SitePlan3DWindow_Footing.SitePlan2D);
                    }
                    if (editToolsStackPanel.Children[3] is Button && (editToolsStackPanel.Children[3] as Button).Name == "btnZoomExtents")
                    {
                        Button btnZTE = editToolsStackPanel.Children[3] as Button;
                        ZoomtoExtentsBtn = btnZTE;
                        ZoomtoExtentsBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, ZoomtoExtentsBtn));
                    }
                }
                index++;
            }


            // The footing plan is handled before the 2D/3D plan. When both exist, the "Site Plan"
            // tab is the one left selected.
            if (SitePlan3DWindow_Footing != null)
            {
                tabControl.SelectedIndex = sitePlanFootingsIndex;
                if (SitePlan3DWindow_Footing.MOTSelectionBorder.Visibility != Visibility.Visible)
                    SitePlan3DWindow_Footing.ToggleMOTSelectionBorder();

                (Point TL, Point TR, Point BL, Point BR) = SitePlan3DWindow_Footing.ZoomToExtents();
                SitePlan3DWindow_Footing.TL = TL;
                SitePlan3DWindow_Footing.TR = TR;
                SitePlan3DWindow_Footing.BL = BL;
                SitePlan3DWindow_Footing.BR = BR;
                // Both margins being zero means the tables have never been placed. The MLT table
                // goes 40 units right of the top-right corner, and the MOT table goes below it, 20
                // units per MLT item. For example, TR at (500, 100) with 6 items gives MLT at
                // (540, 100) and MOT at (540, 220). The margins are stored back, so later windows
                // keep them.
                if (TopViewSiteInformation.Instance.MOTMargin == new Thickness(0) && TopViewSiteInformation.Instance.MLTMargin == new Thickness(0))
                {
                    int heightneeded = SitePlan3DWindow_Footing.MLT_Items_Count * 20;
                    SitePlan3DWindow_Footing.MLT_Table_Canvas.Margin = new Thickness(SitePlan3DWindow_Footing.TR.X + 40, SitePlan3DWindow_Footing.TR.Y, 0, 0);
                    SitePlan3DWindow_Footing.MOT_Table_Canvas.Margin = new Thickness(SitePlan3DWindow_Footing.TR.X + 40, SitePlan3DWindow_Footing.TR.Y + heightneeded, 0, 0);

                    TopViewSiteInformation.Instance.MOTMargin = SitePlan3DWindow_Footing.MOT_Table_Canvas.Margin;
                    TopViewSiteInformation.Instance.MLTMargin = SitePlan3DWindow_Footing.MLT_Table_Canvas.Margin;
                }
                if (SitePlan3DWindow_Footing.MoveStructuresSwitch2D != null)
                {
                    // The move-structures switch is unchecked so the plan opens with that mode
                    // turned off.
                    SitePlan3DWindow_Footing.MoveStructuresSwitch2D.IsChecked = false;

                }
                SitePlan3DWindow_Footing.UpdateLayout();
                // The tables are rebuilt after UpdateLayout so that they use the layout produced
                // by the zoom and margin changes above.
                SitePlan3DWindow_Footing.RemoveReplaceFootingTables(SitePlan3DWindow_Footing.SitePlan2D);
                SitePlan3DWindow_Footing.UpdateFootingTableData(SitePlan3DWindow_Footing.SitePlan2D);
            }
            if (SitePlan3DWindow_2D3D != null)
            {
                // The selection border is toggled only when it is not already visible, because
                // ToggleSelectionBorder flips the current state.
                if (SitePlan3DWindow_2D3D.SelectionBorder.Visibility != Visibility.Visible)
                    SitePlan3DWindow_2D3D.ToggleSelectionBorder();

                tabControl.SelectedIndex = sitePlan2d3dindex;
                (Point TL, Point TR, Point BL, Point BR) = SitePlan3DWindow_2D3D.ZoomToExtents();
                SitePlan3DWindow_2D3D.TL = TL;
                SitePlan3DWindow_2D3D.TR = TR;
                SitePlan3DWindow_2D3D.BL = BL;
                SitePlan3DWindow_2D3D.BR = BR;
                if (SitePlan3DWindow_2D3D.MoveStructuresSwitch2D != null)
                {
                    SitePlan3DWindow_2D3D.MoveStructuresSwitch2D.IsChecked = false;
                }
                // A row height of zero collapses the footing area inside the 2D/3D site plan tab.
                SitePlan3DWindow_2D3D.RowFootings.Height = new GridLength(0);
                SitePlan3DWindow_2D3D.UpdateLayout();
            }
        }

        /// <summary>
        /// Comma rotates left and period rotates right. Each call adds a new gesture to the static
        /// commands without checking whether one is already there.
        /// </summary>
        private void AddRotationInputGenstures()
        {
            RotateLeftCommand.InputGestures.Add(new KeyGesture(Key.OemComma));
            RotateRightCommand.InputGestures.Add(new KeyGesture(Key.OemPeriod));
        }

        /// <summary>
        /// Emptying both static gesture lists disables the rotation keys for every open
        /// OutputWindow.
        /// </summary>
        private void ClearInputGenstures()
        {
            RotateLeftCommand.InputGestures.Clear();
            RotateRightCommand.InputGestures.Clear();
        }

        /// <summary>
        /// This collects the components nested one level inside each top-level Component2D's Canvas
        /// and sets their GUIDE_Visibility. The top-level components themselves are not changed.
        /// Collecting first and setting afterwards keeps the panel's Children untouched while they
        /// are enumerated.
        /// </summary>
        private void SetGUIDEVisibility(PanelControl2D DesignPanel, Visibility visibility)
        {
            List<Component2D> Component2DList = new List<Component2D>();

            foreach (Object obj in DesignPanel.Children)
            {
                if (obj is Component2D)
                {
                    Component2D component2D = obj as Component2D;

                    Canvas groupCanvas = component2D.Content as Canvas;

                    foreach (Object o in groupCanvas.Children)
                    {
                        if (o is Component2D)
                            Component2DList.Add(o as Component2D);
                    }
                }
            }

            foreach (Component2D component2D in Component2DList)
            {
                component2D.GUIDE_Visibility = visibility;
            }
        }

        /// <summary>
        /// This gathers nested components the same way as SetGUIDEVisibility, then strips their
        /// TEMP-tagged drawings through RemoveAllMarkings.
        /// </summary>
        private void SetMarkingVisibility(PanelControl2D DesignPanel, Visibility visibility)
        {
            List<Component2D> Component2DList = new List<Component2D>();

            foreach (Object obj in DesignPanel.Children)
            {
                if (obj is Component2D)
                {
                    Component2D component2D = obj as Component2D;

                    Canvas groupCanvas = component2D.Content as Canvas;

                    foreach (Object o in groupCanvas.Children)
                    {
                        if (o is Component2D)
                            Component2DList.Add(o as Component2D);
                    }
                }
            }

            RemoveAllMarkings(DesignPanel, Component2DList);

        }

        ///This method is used to remove any drawing like
        ///lines, rectangles and ellipses as the centerline
        ///and the waste area associated with posts (as examples)
        public void RemoveMarkings(PanelControl2D DesignPanel, Component2D component2D)
        {
            // The component's Content is treated as a Canvas. When it is not one, only the
            // panel-level TEMP canvases further down are looked at.
            Canvas groupCanvas = component2D.Content as Canvas;
            List<UIElement> uiElementList = new List<UIElement>();
            List<UIElement> uiElementList2 = new List<UIElement>();

            if (groupCanvas != null)
            {
                foreach (UIElement element in groupCanvas.Children)
                {
                    // The Tag text is compared in upper case, so "temp", "Temp" and "TEMP" all
                    // match. Only the element types listed in this chain are checked, so an
                    // element of any other type tagged TEMP stays.
                    if (element is Ellipse && (element as Ellipse).Tag != null
                        && (element as Ellipse).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is Line && (element as Line).Tag != null
                        && (element as Line).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is Polygon && (element as Polygon).Tag != null
                        && (element as Polygon).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is RoundedCornersPolygon && (element as RoundedCornersPolygon).Tag != null
                        && (element as RoundedCornersPolygon).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is Canvas && (element as Canvas).Tag != null
                        && (element as Canvas).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is Label && (element as Label).Tag != null &&
                       (element as Label).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is Path && (element as Path).Tag != null &&
                       (element as Path).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                    else if (element is TextBlock && (element as TextBlock).Tag != null &&
                       (element as TextBlock).Tag.ToString().ToUpper() == "TEMP")
                    {
                        uiElementList.Add(element);
                    }
                }

                // Elements are removed after the scan, because changing Children while enumerating
                // them throws InvalidOperationException.
                foreach (UIElement elementToRemove in uiElementList)
                {
                    groupCanvas.Children.Remove(elementToRemove);
                }
            }

            // Canvases tagged TEMP that sit directly on the design panel, rather than inside a
            // component, are collected separately and removed as well.
            foreach (UIElement element in DesignPanel.Children)
            {
                if (element is Canvas && (element as Canvas).Tag != null
                    && (element as Canvas).Tag.ToString().ToUpper() == "TEMP")
                {
                    uiElementList2.Add(element);
                }
            }
            foreach (UIElement elementToRemove in uiElementList)
            {
                groupCanvas.Children.Remove(elementToRemove);

            }
            foreach (UIElement elementToRemove in uiElementList2)
            {
                DesignPanel.Children.Remove(elementToRemove);

            }
        }

        ///This method is used to remove any drawing like
        ///lines, rectangles and ellipses as the centerline
        ///and the waste area associated with posts (as examples)
        ///
        ///It will remove the drawing for all structures in
        ///a list that is passed as argument to the method
        public void RemoveAllMarkings(PanelControl2D DesignPanel, List<Component2D> component2DList)
        {
            // Markings are removed from each listed component in order. For components whose
            // Family contains "POSTS" in any letter case, every element left in the canvas is then
            // reset to full opacity.
            foreach (Component2D component2D in component2DList)
            {
                RemoveMarkings(DesignPanel, component2D);
                if (component2D.Family.ToUpper().Contains("POSTS"))
                {
                    Canvas groupCanvas = component2D.Content as Canvas;
                    foreach (UIElement markingUI in groupCanvas.Children)
                    {
                        markingUI.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// This acts only when the selected item is an OutputSitePlanTab. Whether or not a
        /// component is selected, the tab's components are rotated counter-clockwise.
        /// </summary>
        private void CommandRotateLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OutputSitePlanTab tab = null;
            if (tabControl.Items[tabControl.SelectedIndex] is OutputSitePlanTab)
                tab = tabControl.Items[tabControl.SelectedIndex] as OutputSitePlanTab;

            if (tab != null)
            {
                if (tab.IsComponentSelected)
                {
                    tab.RotateComponentsCounterClockwise();
                }
                else
                {
                    tab.RotateComponentsCounterClockwise();
                }
            }
        }

        /// <summary>
        /// This acts only on an OutputSitePlanTab. In both selection states the tab's components
        /// are rotated clockwise.
        /// </summary>
        private void CommandRotateRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OutputSitePlanTab tab = null;
            if (tabControl.Items[tabControl.SelectedIndex] is OutputSitePlanTab)
                tab = tabControl.Items[tabControl.SelectedIndex] as OutputSitePlanTab;

            if (tab != null)
            {
                if (tab.IsComponentSelected)
                {
                    tab.RotateComponentsClockwise();
                }
                else
                {
                    tab.RotateComponentsClockwise();
                }
            }
        }

        /// <summary>
        /// CanExecute stays true unless the selected item is an OutputSitePlanTab, in which case it
        /// follows IsComponentSelected. Any exception, such as indexing Items with no selection,
        /// also leaves it true.
        /// </summary>
        private void CommandStructureOrComponentSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            try
            {
                OutputSitePlanTab tab = null;
                if (tabControl.Items[tabControl.SelectedIndex] is OutputSitePlanTab)
                    tab = tabControl.Items[tabControl.SelectedIndex] as OutputSitePlanTab;

                if (tab != null)
                    e.CanExecute = tab.IsComponentSelected;
            }
            catch (Exception)
            {
            }
        }

        private void MenuItemCreateOutput_Click(object sender, RoutedEventArgs e)
        {
            // The Output2DMultiplier values 11, 22, 33, 44 and 55 set this flag.
            // SaveTabInformation receives it as exportfiles, so only those settings collect
            // snapshots and offer them as PNG files. Any other value saves the tab data and
            // returns an empty list.
            bool increaseDPI = false;
            switch (_MainWindow.PlayDesignerConfigSettings.Output2DMultiplier)
            {
                case 11:
                case 22:
                case 33:
                case 44:
                case 55:
                    increaseDPI = true;
                    break;
            }

            CreateOutput = true;

            // Unlike BtnCreateOutput_Click, this path does not cycle through the tabs or call
            // SaveSitePlan2D3D on the site plan windows before saving the tab data.
            List<RenderTargetBitmap> outputBitmaps = SaveTabInformation(_topViewSiteOnly, increaseDPI);

            if (outputBitmaps.Count > 0)
            {
                // The Windows Forms folder browser opens at the main window's last output
                // directory and does not offer a new-folder button.
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()
                {
                    Description = "Select the directory where you want to save your image files.",
                    ShowNewFolderButton = false,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    SelectedPath = _MainWindow.OutputDir
                };
                System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

                // The path is stored even when the dialog is cancelled; in that case SelectedPath
                // still holds its starting value.
                _MainWindow.OutputDir = folderBrowserDialog.SelectedPath;
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (RenderTargetBitmap bitmap in outputBitmaps)
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        // Each file is named Image_ followed by a number from
                        // Utilities.GenerateRandomNumber. File.Create overwrites any file that
                        // already has that name.
                        var path = folderBrowserDialog.SelectedPath + $"\\Image_{Utilities.Utilities.GenerateRandomNumber()}.png";
                        using (Stream stm = File.Create(path))
                        {
                            encoder.Save(stm);
                        }
                    }
                }
            }

            // The save prompt is removed first, as Create Output does: its answers clear
            // CreateOutput, which the caller reads to make the PDF.
            Closing -= Window_Closing;
            // Setting DialogResult requires the window to have been opened with ShowDialog. It
            // ends the modal session with true.
            DialogResult = true;
            if (_MainWindow.WindowState == WindowState.Minimized)
                _MainWindow.WindowState = WindowState.Normal;
            Close();
        }

        /// <summary>
        /// This works like the menu command, with one addition. When a site plan save button was
        /// captured, it first selects every tab with a layout pass, then has one site plan window
        /// save both plans. The footing window does the saving only when there is no 2D/3D window.
        /// </summary>
        private void BtnCreateOutput_Click(object sender, RoutedEventArgs e)
        {
            bool increaseDPI = false;
            switch (_MainWindow.PlayDesignerConfigSettings.Output2DMultiplier)
            {
                case 11:
                case 22:
                case 33:
                case 44:
                case 55:
                    increaseDPI = true;
                    break;
            }

            if (SaveSitePlanBtn != null)
            {
                // Selecting each tab and calling UpdateLayout makes sure every tab's content has
                // been laid out before the plans are saved and snapshotted.
                for (int i = 0; i < tabControl.Items.Count; i++)
                {
                    tabControl.SelectedIndex = i;
                    tabControl.UpdateLayout();
                }
                if (SitePlan3DWindow_2D3D == null && SitePlan3DWindow_Footing != null)
                {
                    SitePlan3DWindow_Footing.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);
                }
                else if ((SitePlan3DWindow_2D3D != null && SitePlan3DWindow_Footing == null)
                    || (SitePlan3DWindow_2D3D != null && SitePlan3DWindow_Footing != null))
                {
                    SitePlan3DWindow_2D3D.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);
                }
            }
            CreateOutput = true;

            List<RenderTargetBitmap> outputBitmaps = SaveTabInformation(_topViewSiteOnly, increaseDPI);

            if (outputBitmaps.Count > 0)
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()
                {
                    Description = "Select the directory where you want to save your image files.",
                    ShowNewFolderButton = false,
                    RootFolder = Environment.SpecialFolder.MyComputer,
                    SelectedPath = _MainWindow.OutputDir
                };
                System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

                _MainWindow.OutputDir = folderBrowserDialog.SelectedPath;
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (RenderTargetBitmap bitmap in outputBitmaps)
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        var path = folderBrowserDialog.SelectedPath + $"\\Image_{Utilities.Utilities.GenerateRandomNumber()}.png";
                        using (Stream stm = File.Create(path))
                        {
                            encoder.Save(stm);
                        }
                    }
                }
            }

            // The save prompt is removed first, as Save and Close does: its answers clear
            // CreateOutput, which the caller reads to make the PDF.
            Closing -= Window_Closing;
            DialogResult = true;
            if (_MainWindow.WindowState == WindowState.Minimized)
                _MainWindow.WindowState = WindowState.Normal;
            Close();
        }
        /// <summary>
        /// This returns true for null, for an image whose every pixel has alpha 0, or for one whose
        /// every pixel is pure white. The loop reads 4 bytes per pixel in blue, green, red, alpha
        /// order, matching the 32-bit BGRA layout that RenderTargetBitmap uses.
        /// </summary>
        public bool IsImageBlank(RenderTargetBitmap bitmap)
        {
            if (bitmap == null) return true;

            int width = bitmap.PixelWidth;
            int height = bitmap.PixelHeight;
            // Stride is the number of bytes per row. A 32-bit image 100 pixels wide has (32 + 7) /
            // 8 = 4 bytes per pixel, so its stride is 400 and pixels holds 400 × height bytes.
            int stride = width * ((bitmap.Format.BitsPerPixel + 7) / 8);

            byte[] pixels = new byte[height * stride];
            bitmap.CopyPixels(pixels, stride, 0);

            bool isFullyTransparent = true;
            bool isFullyWhite = true;

            for (int i = 0; i < pixels.Length; i += 4) // Iterate through each pixel
            {
                byte alpha = pixels[i + 3];
                byte red = pixels[i + 2];
                byte green = pixels[i + 1];
                byte blue = pixels[i];

                if (alpha != 0)
                {
                    isFullyTransparent = false;
                }

                if (red != 255 || green != 255 || blue != 255)
                {
                    isFullyWhite = false;
                }

                // If it fails both tests, no need to continue checking
                if (!isFullyTransparent && !isFullyWhite)
                {
                    break;
                }
            }

            // For example, a transparent black pixel fails the white test and an opaque white
            // pixel fails the transparent test. An image holding both is therefore not blank, and
            // the loop stops as soon as both flags are false.
            return isFullyTransparent || isFullyWhite;
        }
        /// <summary>
        /// This maps a point from a component's coordinates into the SitePlan2D canvas and rounds
        /// both coordinates to whole units with Math.Round's default to-even rule. For example, 7.6
        /// becomes 8 and 2.5 becomes 2.
        /// </summary>
        Point GetPointRelativeToSitePlan2D(Point pt, Component2D Structure2D, SitePlan SitePlan3DWindow)
        {
            Point point = Structure2D.TranslatePoint(pt, SitePlan3DWindow.SitePlan2D);
            return new Point(Math.Round(point.X, 0), Math.Round(point.Y, 0));
        }

        private void ZoomExtents3DWithLights()
        {
            Dispatcher.Invoke(() =>
            {
            }, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// This measures the width and height covered by all components on the site plan canvas. It
        /// first unions each component's Paths tagged USEZONE or OUTLINE into a local bounding
        /// rectangle, then translates that rectangle's corners into canvas coordinates and tracks
        /// the extremes.
        /// </summary>
        private (double Width, double Height) GetSitePlanDimensions(SitePlan SitePlan3DWindow)
        {
            List<(Component2D comp, Rect bounds)> items = new();
            var components = SitePlan3DWindow.SitePlan2D.Children.Cast<object>()
                .Where(comp => comp is Component2D)
                .Select(comp => comp as Component2D);
            foreach (var item in components)
            {
                var paths = (item.Content as Canvas).Children.Cast<UIElement>()
                    .Where(temp => temp is Path && temp is Path
                    && (temp as Path).Tag.ToString().ToUpper() != null &&
                    ((temp as Path).Tag.ToString().ToUpper() == "USEZONE" ||
                    (temp as Path).Tag.ToString().ToUpper() == "OUTLINE"))
                    .Select(temp => temp as Path);
                // A component with no matching path keeps new Rect(), which is zero-sized at its
                // local origin. That origin still counts toward the extents.
                Rect bounds = new Rect();
                bool first = true;
                foreach (var path in paths)
                {
                    if (first)
                    {
                        bounds = path.Data.Bounds;
                        first = false;
                    }
                    else
                        bounds.Union(path.Data.Bounds);
                }
                items.Add((item, bounds));
            }
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (var item in items)
            {
                Point min = new Point(item.bounds.Left,item.bounds.Top);
                // Only the top-left and bottom-right corners are translated. The minimum comes
                // from the first of these and the maximum from the second.
                Point max = new Point(item.bounds.Left + item.bounds.Width,item.bounds.Top + item.bounds.Height);

                Point _2Dmin = GetPointRelativeToSitePlan2D(min, item.comp, SitePlan3DWindow);
                Point _2Dmax = GetPointRelativeToSitePlan2D(max, item.comp, SitePlan3DWindow);

                minX = Math.Min(minX, _2Dmin.X);
                maxX = Math.Max(maxX, _2Dmax.X);
                minY = Math.Min(minY, _2Dmin.Y);
                maxY = Math.Max(maxY, _2Dmax.Y);
            }
            // With no components, the starting values are never replaced, and double.MinValue
            // minus double.MaxValue overflows to negative infinity for both sizes.
            double Width = maxX - minX;
            double Height = maxY - minY;

            return (Width, Height);
        }

        /// <summary>
        /// DPI is always 96. Scale depends on the text of the selected 3D paper size: 4 for 8.5 x
        /// 11 and 8.5 x 14, 6 for 11 x 17, 8 for 24 x 36, and 4 for any other text. PaperSize3DCb
        /// is set by the constructor only when a 2D/3D site plan window was passed.
        /// </summary>
        private (int DPI, int Scale) GetDPIandScale()
        {
            int DPI = 96;
            int Scale = 4;

            switch (PaperSize3DCb.SelectionBoxItem.ToString())
            {
                case "8.5 x 11":
                    Scale = 4;
                    break;
                case "8.5 x 14":
                    Scale = 4;
                    break;
                case "11 x 17":
                    Scale = 6;
                    break;
                case "24 x 36":
                    Scale = 8;
                    break;
            }

            return (DPI, Scale);
        }

        /// <summary>
        /// After the user confirms, this saves the tab data without export. It then clicks the
        /// captured site plan save button and has each existing site plan window save both plans.
        /// The window stays open afterwards.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you want to save?", "Save", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                SaveTabInformation(_topViewSiteOnly, false);
                if (SitePlan3DWindow_2D3D != null || (SitePlan3DWindow_Footing != null && SaveSitePlanBtn != null))
                {
                    SaveSitePlanBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, SaveSitePlanBtn));

                    if (SitePlan3DWindow_2D3D != null)
                        SitePlan3DWindow_2D3D.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);
                    if (SitePlan3DWindow_Footing != null)
                        SitePlan3DWindow_Footing.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);

                }
            }
        }

        private void BtnSaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            // The save prompt is detached before asking, so the Close below does not ask again.
            // Answering No reattaches it and leaves the window open.
            Closing -= Window_Closing;
            if (MessageBox.Show("Are you sure you want to save?", "Save and return to Design Tab", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                CreateOutput = false;
                SaveTabInformation(_topViewSiteOnly, false);
                if ((SitePlan3DWindow_2D3D != null || SitePlan3DWindow_Footing != null) && (SaveSitePlanBtn != null))
                {
                    SaveSitePlanBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, SaveSitePlanBtn));

                    if (SitePlan3DWindow_2D3D != null)
                        SitePlan3DWindow_2D3D.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);
                    if (SitePlan3DWindow_Footing != null)
                        SitePlan3DWindow_Footing.SaveSitePlan2D3D(SitePlan3DWindow_2D3D, SitePlan3DWindow_Footing);
                }

                // DialogResult is true for a full output session and false when the window was
                // opened for the site plan only.
                bool _Result = !_topViewSiteOnly;
                if (_Result == true)
                    DialogResult = true;
                else
                    DialogResult = false;
                if (_MainWindow.WindowState == WindowState.Minimized)
                    _MainWindow.WindowState = WindowState.Normal;
                Close();
            }
            else
            {
                Closing += Window_Closing;
            }
        }

        /// <summary>
        /// This keeps the rotation keys active only on site plan tabs. Client letter and output
        /// tabs clear the gestures, and a site plan tab clears them and then adds them, so each key
        /// is registered once. On every selection change the 3D preview image is also rebuilt from
        /// TopViewSiteInformation's SitePlanImage3D, when both that image and the preview tab
        /// exist.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabControl.Items.Count > 0 && tabControl.SelectedIndex != -1
                && tabControl.Items[tabControl.SelectedIndex] != null)
            {
                if (tabControl.Items[tabControl.SelectedIndex] is ClientLetterTab
                    || tabControl.Items[tabControl.SelectedIndex] is OutputTab)
                {
                    ClearInputGenstures();
                }
                else
                if (tabControl.Items[tabControl.SelectedIndex] is OutputSitePlanTab)
                {
                    ClearInputGenstures();
                    AddRotationInputGenstures();
                }
                if (TopViewSiteInformation.Instance.SitePlanImage3D != null && SitePlan3DImageTab != null)
                {
                    // The rendered 3D bitmap is converted by Utilities. It becomes the Source of
                    // the Image that is the only child of the preview tab's grid, so the preview
                    // shows the latest render.
                    BitmapImage bmap = Utilities.Utilities.ConvertRenderTargetBitmap(TopViewSiteInformation.Instance.SitePlanImage3D);
                    SitePlan3DImage = new Image();
                    SitePlan3DImage.Source = bmap;

                    if (SitePlan3DImageTab.Content is Grid)
                    {
                        if ((SitePlan3DImageTab.Content as Grid).Children.Count == 1)
                        {
                            if ((SitePlan3DImageTab.Content as Grid).Children[0] is Image)
                                ((SitePlan3DImageTab.Content as Grid).Children[0] as Image).Source = bmap;

                        }
                    }

                }
            }
        }

        private void MenuItemMinimize_Click(object sender, RoutedEventArgs e)
        {
            // ShowInTaskbar is set first so the minimized window still has a taskbar entry the
            // user can restore it from.
            this.ShowInTaskbar = true;
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// This shared click handler acts only on a button named btnNext. It hides guides and
        /// removes TEMP markings on every site plan tab, then closes with DialogResult true and no
        /// save prompt.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.Source is Button)
            {
                Button btn = e.Source as Button;
                if (btn.Name == "btnNext")
                {
                    foreach (Object e1 in tabControl.Items)
                    {
                        if (e1 is OutputSitePlanTab)
                        {
                            OutputSitePlanTab item = e1 as OutputSitePlanTab;

                            SetGUIDEVisibility(item.DesignPanel, Visibility.Hidden);

                            SetMarkingVisibility(item.DesignPanel, Visibility.Hidden);

                        }
                    }

                    this.Closing -= Window_Closing;
                    DialogResult = true;
                    if (_MainWindow.WindowState == WindowState.Minimized)
                        _MainWindow.WindowState = WindowState.Normal;
                    Close();
                }
            }
        }

        /// <summary>
        /// The result is ceil((n − 1) / 3). For example, 10 elevated events give ceil(3) = 3, 11
        /// give ceil(3.33) = 4, and 0 or 1 give 0.
        /// </summary>
        public int GetRequiredNumberOfGroundLevelEvents(int numberOfElevatedEvents)
        {
            return (int)Math.Ceiling((numberOfElevatedEvents - 1) / 3.0);
        }

        /// <summary>
        /// From 20 upward the result is n / 4 rounded with Math.Round's to-even rule, so 22 gives 6
        /// and 26 also gives 6. Below 20 it is ceil(n / 2 + 0.5), so 6 and 7 both give 4 and 19
        /// gives 10, while 20 drops to 5.
        /// </summary>
        public int GetRequiredNumberOfAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents >= 20)
            {
                return (int)Math.Round(numberOfElevatedEvents / 4.0);
            }
            else
                return (int)Math.Ceiling((numberOfElevatedEvents / 2.0) + 0.5);
        }

        /// <summary>
        /// The result is a step table on n: 0 for n up to 1, 1 for 2–4, 2 for 5–7, 3 for 8–19, 4
        /// for 20–25, and 5 above 25. Negative inputs fall in the first tier.
        /// </summary>
        public int GetRequiredNumberOfGroundTypes(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents <= 1)
                return 0;
            else if (numberOfElevatedEvents <= 4)
                return 1;
            else if (numberOfElevatedEvents <= 7)
                return 2;
            else if (numberOfElevatedEvents <= 19)
                return 3;
            else if (numberOfElevatedEvents <= 25)
                return 4;
            else
                return 5;
        }

        /// <summary>
        /// The result is zero below 20. From 20 on it equals GetRequiredNumberOfAccessibleEvents, n
        /// / 4 rounded to even; for example, 20 gives 5 and 30 gives 8.
        /// </summary>
        public int GetRequiredNumberOfRampAccessibleEvents(int numberOfElevatedEvents)
        {
            if (numberOfElevatedEvents >= 20)
            {
                return (int)Math.Round(numberOfElevatedEvents / 4.0);
            }
            else
                return 0;
        }

        /// <summary>
        /// This finds the last ElevationsTab in tabControl, removes it and hands it back to the
        /// main window as its Elevations. The ElevationsTab built first is only a starting value;
        /// when none is found, nothing changes. The foreach casts every item to TabItem.
        /// </summary>
        private void RemoveElevTab()
        {
            ElevationsTab _originallv = new ElevationsTab(_MainWindow, false);
            bool found = false;
            foreach (TabItem t in tabControl.Items)
            {
                if (t is ElevationsTab)
                {
                    _originallv = t as ElevationsTab;
                    found = true;
                }
            }
            if (found)
            {
                tabControl.Items.Remove(_originallv);
                _MainWindow.Elevations = _originallv;
            }
        }

        /// <summary>
        /// This visits every tab. Output tabs are snapshotted and serialized into the shared
        /// singletons, site plan tabs save their component data, and elevation data is copied into
        /// the main window. It returns the snapshots when exportfiles is true and otherwise an
        /// empty list. The selection at entry is restored at the end.
        /// </summary>
        private List<RenderTargetBitmap> SaveTabInformation(bool ShowClearTopviewOption, bool exportfiles)
        {
            List<RenderTargetBitmap> bitmaps = new List<RenderTargetBitmap>();
            // Save the currently selected tab to restore it later
            int selectedTabIndex = tabControl.SelectedIndex;

            if (_topViewSiteOnly == false)
            {
                // The XElement lists are cleared first so that each full save rebuilds them
                // instead of adding to the previous save's elements.
                TopViewStructures.Instance.ClearXElements();
                TopViewFootingStructures.Instance.ClearXElements();
            }
            ElevationsTab _originallv = new ElevationsTab(_MainWindow, false);

            foreach (Object e1 in tabControl.Items)
            {
                if (e1 is OutputTab)
                {
                    OutputTab ot = e1 as OutputTab;
                    // An output tab is selected before CanvasSnapShot so that it is the displayed
                    // tab when rendered.
                    tabControl.SelectedItem = ot;

                    if (ot.OutputTabType == OutputType.SITEPLAN)
                    {
                        TopViewSiteInformation.Instance.Header = ot.GetHeaderText();
                        // The paper size is the selected item's Tag, and it also decides the
                        // snapshot size. A combo box with no selection would throw here.
                        TopViewSiteInformation.Instance.PaperSize2D = (ot.PaperSizeCb.Items[ot.PaperSizeCb.SelectedIndex] as ComboBoxItem).Tag.ToString();

                        TopViewSiteInformation.Instance.SitePlanImage2D = ot.CanvasSnapShot(true, TopViewSiteInformation.Instance.PaperSize2D);
                        if (exportfiles == true)
                            bitmaps.Add(TopViewSiteInformation.Instance.SitePlanImage2D);

                        TopViewSiteInformation.Instance.OutputKCDInformation = ot.Save();
                    }
                    else if (ot.OutputTabType == OutputType.SITEPLANFOOTINGS)
                    {
                        // Site plan footing output tabs are skipped in this save; they get no
                        // snapshot and no XML.
                        continue;
                    }
                    else if (ot.OutputTabType == OutputType.TOPVIEW)
                    {
                        // First throws InvalidOperationException when no structure record has this
                        // tab's ID, and that ends the whole save. The footing branch below catches
                        // the same case instead.
                        TopViewStructureInformation s = TopViewStructures.Instance.StructureInformation
                            .Where(info => ot.ID == info.OutputTabID).First();
                        s.PaperSize = (ot.PaperSizeCb.Items[ot.PaperSizeCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                        s.StructureImage = ot.CanvasSnapShot(true, s.PaperSize);
                        if (exportfiles == true)
                            bitmaps.Add(s.StructureImage);
                        s.Header = ot.GetHeaderText();

                        if (s.AssociatedDesignTab.TopViewStructureTabElements == null)
                            s.AssociatedDesignTab.TopViewStructureTabElements = new List<XElement>();

                        // This tab's XML is appended to the associated design tab's list, which
                        // the clear at the start resets on a full save.
                        s.AssociatedDesignTab.TopViewStructureTabElements.Add(ot.Save());
                    }
                    else if (ot.OutputTabType == OutputType.TOPVIEWFOOTINGS)
                    {
                        try
                        {
                            TopViewStructureInformation s = TopViewFootingStructures.Instance.FootingInformation
                           .Where(info => ot.ID == info.OutputTabID).First();
                            s.PaperSize = (ot.PaperSizeCb.Items[ot.PaperSizeCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
                            s.StructureImage = ot.CanvasSnapShot(true, s.PaperSize);
                            if (exportfiles == true)
                                bitmaps.Add(s.StructureImage);
                            s.Header = ot.GetHeaderText();

                            if (s.AssociatedDesignTab.TopViewFootingElements == null)
                                s.AssociatedDesignTab.TopViewFootingElements = new List<XElement>();

                            s.AssociatedDesignTab.TopViewFootingElements.Add(ot.Save());
                        }
                        catch
                        {
                        }
                    }
                }
                else if (e1 is OutputSitePlanTab)
                {
                    // The site plan tab's component data is written back to its design tab through
                    // the TopViewSiteInformation singleton.
                    TopViewSiteInformation.Instance.SaveComponentDataToDesignTab(e1 as OutputSitePlanTab);
                }
                else if (e1 is ElevationsTab)
                {
                    _originallv = e1 as ElevationsTab;
                    if (_originallv != null)
                    {
                        if (_originallv.ElevationTabControl.Items.Count > 0)
                        {
                            foreach (Object t in _originallv.ElevationTabControl.Items)
                            {
                                if (t is ElevationTab)
                                {
                                    ElevationTab _et = t as ElevationTab;
                                    // Elevation info is added or replaced by ID, so a later save
                                    // overwrites the stored entry instead of adding a second one.
                                    if (!_MainWindow.ElevationTabDictionary.ContainsKey(_et.ElevationInfo.ID))
                                        _MainWindow.ElevationTabDictionary.Add(_et.ElevationInfo.ID, _et.ElevationInfo);
                                    else
                                    {
                                        _MainWindow.ElevationTabDictionary[_et.ElevationInfo.ID] = _et.ElevationInfo;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The elevation tab is removed after the loop, because removing it inside the foreach
            // over tabControl.Items would break the enumeration.
            RemoveElevTab();
            _MainWindow.TempElevationTabDictionary.Clear();
            // Re-select the original tab so the user is not left on a different tab after saving
            tabControl.SelectedIndex = selectedTabIndex;

            return bitmaps;
        }
        /// <summary>
        /// This asks whether to save whenever the window closes through a path that leaves this
        /// handler attached. Yes saves without export and closes with DialogResult true; No closes
        /// with false; Cancel keeps the window open. In every case a minimized main window is
        /// restored.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult _Result = MessageBox.Show("Save changes?", "Output Documents", MessageBoxButton.YesNoCancel);
            switch (_Result)
            {
                case MessageBoxResult.Yes:
                    CreateOutput = false;
                    DialogResult = true;
                    SaveTabInformation(_topViewSiteOnly, false);
                    DialogResult = true;
                    break;
                case MessageBoxResult.No:
                    CreateOutput = false;
                    DialogResult = false;
                    break;
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    break;
            }
            if (_MainWindow.WindowState == WindowState.Minimized)
                _MainWindow.WindowState = WindowState.Normal;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The prompt is detached so that Close below ends the window without asking to save.
            // DialogResult false marks that nothing is to be output.
            this.Closing -= Window_Closing;
            CreateOutput = false;
            DialogResult = false;
            if (_MainWindow.WindowState == WindowState.Minimized)
                _MainWindow.WindowState = WindowState.Normal;
            Close();
        }

        /// <summary>
        /// Maximizing swaps the two buttons so only the opposite action is offered. It then refits
        /// every tab and raises the captured zoom-extents click for the site plan.
        /// </summary>
        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            this.Background = System.Windows.SystemColors.ActiveCaptionBrush;
            this.WindowState = WindowState.Maximized;
            BtnFullScreen.Visibility = Visibility.Collapsed;
            BtnWindowed.Visibility = Visibility.Visible;

            ZoomAllTabsToFit();

            if (ZoomtoExtentsBtn != null)
                ZoomtoExtentsBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, ZoomtoExtentsBtn));
        }

        private void BtnWindowed_Click(object sender, RoutedEventArgs e)
        {
            // This restores the normal size, swaps the buttons back, refits the tabs and again
            // triggers the site plan's zoom extents.
            this.Background = System.Windows.SystemColors.ActiveCaptionBrush;
            this.WindowState = WindowState.Normal;
            BtnFullScreen.Visibility = Visibility.Visible;
            BtnWindowed.Visibility = Visibility.Collapsed;

            ZoomAllTabsToFit();
            if (ZoomtoExtentsBtn != null)
                ZoomtoExtentsBtn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, ZoomtoExtentsBtn));
        }

        private void ZoomAllTabsToFit()
        {
            // This method will be called when the output window is made full screen or
            // restored back to windowed mode. Although there is a function to the zoom extents
            // for each tab, it was not being applied correctly. The issue is that the output window
            // contains tabs with different items; some contain outputTab, and others contain outputSitePlanTab type.
            foreach (TabItem item in tabControl.Items)
            {
                // Output tabs are fitted with ZoomTo in window pixels and site plan tabs with
                // ZoomExtents. Other TabItems are skipped, failures are swallowed per tab, and the
                // foreach casts every item to TabItem.
                OutputTab outputTab = item as OutputTab;
                if (outputTab != null)
                {
                    try
                    {
                        outputTab.ZoomTo(PlayDesignerData.ZoomType.ZoomWindowInPixels);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    OutputSitePlanTab sitePlanTab = item as OutputSitePlanTab;
                    if (sitePlanTab != null)
                    {
                        try
                        {
                            sitePlanTab.ZoomExtents();
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This lets the user drag the borderless window. DragMove is valid only while the left
            // button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// This zooms only on the "Site Plan" and "Site Plan (Footing)" tabs, and only while the 2D
        /// scroller is visible. Delta divided by its absolute value is 1 for a wheel-up, which uses
        /// ZoomFactor; otherwise it uses the reciprocal. With ZoomFactor 1.1, a delta of +120 zooms
        /// by 1.1 and −120 by about 0.909.
        /// </summary>
        public void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int currentIndex = tabControl.SelectedIndex;
            TabItem item = null;
            SitePlan sitePlan = null;
            if (tabControl.Items[currentIndex] is TabItem)
            {
                TabItem SelectedItem = tabControl.Items[currentIndex] as TabItem;
                switch (SelectedItem.Header.ToString())
                {
                    case "Site Plan":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_2D3D;
                        break;
                    case "Site Plan (Footing)":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_Footing;
                        break;
                }
                try
                {
                    // On any other tab, item and sitePlan stay null. The exception from using them
                    // is swallowed, so the wheel does nothing there.
                    item.Focus();
                    if (sitePlan.SitePlan2DScroller.Visibility == Visibility.Visible)
                    {
                        double zoomFactor = e.Delta / (double)Math.Abs(e.Delta) == 1 ? sitePlan.ZoomFactor : 1d / sitePlan.ZoomFactor;
                        sitePlan.Zoom(zoomFactor, e);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// This applies the same zoom rule and tab matching as Window_MouseWheel and passes the
        /// event args to the site plan's Zoom.
        /// </summary>
        private void TabControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int currentIndex = tabControl.SelectedIndex;
            TabItem item = null;
            SitePlan sitePlan = null;
            if (tabControl.Items[currentIndex] is TabItem)
            {
                TabItem SelectedItem = tabControl.Items[currentIndex] as TabItem;
                switch (SelectedItem.Header.ToString())
                {
                    case "Site Plan":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_2D3D;
                        break;
                    case "Site Plan (Footing)":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_Footing;
                        break;
                }
                try
                {
                    item.Focus();
                    if (sitePlan.SitePlan2DScroller.Visibility == Visibility.Visible)
                    {
                        double zoomFactor = e.Delta / (double)Math.Abs(e.Delta) == 1 ? sitePlan.ZoomFactor : 1d / sitePlan.ZoomFactor;
                        sitePlan.Zoom(zoomFactor, e);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Any state change, including minimizing, refits all tabs, so the content matches the new
        /// window size when it is shown again.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            ZoomAllTabsToFit();
        }

        /// <summary>
        /// Unlike the other two wheel handlers, this one checks sitePlan for null. It zooms around
        /// the mouse position relative to this window instead of passing the event args.
        /// </summary>
        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int currentIndex = tabControl.SelectedIndex;
            TabItem item = null;
            SitePlan sitePlan = null;

            if (tabControl.Items[currentIndex] is TabItem)
            {
                TabItem SelectedItem = tabControl.Items[currentIndex] as TabItem;
                switch (SelectedItem.Header.ToString())
                {
                    case "Site Plan":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_2D3D;
                        break;
                    case "Site Plan (Footing)":
                        item = SelectedItem;
                        sitePlan = SitePlan3DWindow_Footing;
                        break;
                }
                try
                {
                    if (sitePlan != null && sitePlan.SitePlan2DScroller.Visibility == Visibility.Visible)
                    {
                        double zoomFactor = e.Delta / (double)Math.Abs(e.Delta) == 1 ? sitePlan.ZoomFactor : 1d / sitePlan.ZoomFactor;
                        var mousePos = e.GetPosition(this);
                        sitePlan.Zoom(zoomFactor, mousePos.X, mousePos.Y);
                    }
                }
                catch
                { }
            }
        }
    }
}
