/*
 * Builds and drives one structure design tab. The constructor wires up the tab in a fixed order:
 * it sets the main window and loading flags, starts a repeating timer and resolves support and
 * library paths. It then gates controls by developer mode, pricing permission and whether a binary
 * exists, installs the 2D tools, and copies the structure properties into KCD_Data. After that it
 * fills the library combo boxes, picks a default color scheme for new tabs and switches the 2D/3D
 * view. Last, it sets the expanderActive and SliderActive flags and applies any saved design lock.
 * The remaining handlers pass middle-button input on, delete components, and open color and lock
 * menus and reports.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Net.Http;
using System.Windows.Media.Media3D;
using System.Windows.Interop;

using Ionic.Zip;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using Security;
using System.ComponentModel.Design;
using System.Printing;
using System.Xml.Linq;
using System.Windows.Media.Effects;
using Path = System.IO.Path;
using System.Windows.Shapes;
using Newtonsoft.Json;
using System.Windows.Media.TextFormatting;
using PlayDesigner.UI;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for DesignTab.xaml
    /// </summary>
    public partial class DesignTab : TabItem, INotifyPropertyChanged
    {
        #region Private and Public Attributes
        public int HeightModifier = 0;
        private double _GroundPlaneOffset = (20);
        private MainWindow _MainWindow;

        /// <summary>
        /// Folder that holds the running assembly, taken from Assembly.Location of the executing
        /// assembly.
        /// </summary>
        private readonly string _applicationPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Zoom limits: half size at the low end and eight times at the high end.
        /// </summary>
        private readonly double _minZoomFactor = 0.5;
        private readonly double _maxZoomFactor = 8;

        private double _underlayScaleFactor = 1;
        private double _underlayOpacity = 1;

        private bool _Debug = false;

        private int _rotationDegrees = 30;

        private double _OpacitySetting = 1.0;

        private bool _CleanFunctionsEnabled = true;
        private bool _Mode2D = true;

        private LockState _DesignLock = LockState.Unlocked;
        private LibraryMode _TreeViewMode = LibraryMode.Structures;

        /// <summary>
        /// Both fields start at the machine's logical core count; the constructor writes _MaxCores
        /// into CoresTb.
        /// </summary>
        private int _MaxCores = Hardware.getLogicalCPUCores();
        private int _SelectedCores = Hardware.getLogicalCPUCores();

        /// <summary>
        /// Default ground color as RGB 211,211,211; _groundColorName holds the matching display
        /// name, so change both together.
        /// </summary>
        private Color _groundColor = Color.FromRgb(211, 211, 211);
        private string _groundColorName = "Light Gray";

        private Dictionary<string, ColorableItem> _ColorableItem_Powdercoat = new();
        private Dictionary<string, ColorableItem> _ColorableItem_PlayTuff = new();

        // this value is used to upcharge the powdercoat for the finish type( texture, metallic, speckle)
        private double _PowdercoatFinishUpcharge = 0;
        /// <summary>
        /// Upcharges start at zero, so no extra cost is added until something sets them.
        /// </summary>
        private double _PowdercoatUpcharge = 0;
        private double _PlayTuffUpcharge = 0;

        /// <summary>
        /// Render output size in pixels, 1617 by 902, with a multiplier that starts at 1.
        /// </summary>
        public double renderMultiplier = 1;
        public double renderWidth = 1617;
        public double renderHeight = 902;

        /// <summary>
        /// Starts as "Standard"; the constructor writes the same literal again after filling
        /// AttachmentTypeCb.
        /// </summary>
        private string _GlobalAttachmentType = "Standard";
        private string _GlobalAttachmentFilename = string.Empty;

        private double _CostPrice = 0;

        bool _PopulateColorsExecuted = false;
        bool _ShowPricing = false;

        // these booleans are set to true once the stackpanels are full and the camera has been set up
        // these booleans are meant to prevent the backup count side effects when loading a new structure, or when switching between structures
        private bool expandersActive = false;
        /// <summary>
        /// Set to true only at the end of the constructor, together with expandersActive.
        /// </summary>
        private bool SliderActive = false;

        /// <summary>
        /// Readonly references: the dictionaries are filled and cleared in place but never
        /// replaced.
        /// </summary>
        private readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();
        private readonly Dictionary<string, TreeViewItem> _ThemeTreeViewItems = new Dictionary<string, TreeViewItem>();

        /// <summary>
        /// This dictionary keeps track of the global attachment color overrides for each component GUID.
        /// The outer key is the GUIDReference, and the inner dictionary is a mapping of the color override name to the color override value.
        /// </summary>
        private Dictionary<Guid, Dictionary<string, string>> _GlobalAttachColorOverrides = new();
        /// <summary>
        /// Output tab settings keyed by a string name.
        /// </summary>
        private Dictionary<string, OutputTabSettings> _OutputSettingsList = new Dictionary<string, OutputTabSettings>();

        private Dictionary<string, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<string, SurfaceMountType>();


        private bool _RememberMyCamera = false;

        private bool HeaderHasFocus = false;

        private string _HeaderToRemove = string.Empty;

        private double _LoadTime = 0;

        private bool _CtrlButtonPressed = false;

        private bool _SpaceBarPressed = false;

        public List<ModelVisual3D> model3DList = new();

        private KCDFileDataExt _KCD_Data = new();

        private List<PricingOverride> _PricingOverrides = new List<PricingOverride>();

        private List<Component3D> _ComponentsWithColorOverrides = new List<Component3D>();

        private string _DesignTabViewName = String.Empty;

        private ObservableCollection<ViewInformation> _viewList = new ObservableCollection<ViewInformation>();

        private Window _Viewport3DPopupWindow = null;
        private bool _ViewPortPopup = false;

        /// <summary>
        /// Vault folder under the user's local application data. It ends with a backslash, so file
        /// names can be appended directly.
        /// </summary>
        private string _VaultPath =
            $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\PlayDesigner\\SUPPORT\\VAULT\\";

        /// <summary>
        /// Public camera state, all zero until a view is set.
        /// </summary>
        public Point3D _Target = new Point3D(0, 0, 0);
        public Point3D _CameraPosition = new Point3D(0, 0, 0);
        public Double _CameraDistance = 0;
        public Double _CameraAngle = 0;
        public Double _RotationAngle = 0;
        private bool _Open = false;
        private bool _Loading = false;

        private List<string> _UniqueItemList = new List<string>();

        private Dictionary<string, string> _MissingPrefixes = new();

        private List<string> _ActiveItemColorList = new List<string>();
        private double _DiscountPercent = 0;
        private bool captured = false;
        private bool maximized = false;
        private bool ShowDTDMarks = false;
        private TextBlock _headerTextBlock = new TextBlock();
        private bool SaidIt = false;
        private int ZoomedTimes = 0;
        private string _TaggedItem = string.Empty;
        /// <summary>
        /// Named actions keyed by string, stored for later invocation.
        /// </summary>
        private Dictionary<string, Action> _FunctionCalls = new Dictionary<string, Action>();
        private bool _Colored3D = false;
        private bool _DisplayImages = false;
        private List<Expander> _UserSelectedColorExpanders = null;
        private Dictionary<string, string> PrefixSettingDictionary = new Dictionary<string, string>();
        private Dictionary<string, RadioButton> _selectedButtonsPerExpander = new Dictionary<string, RadioButton>();
        private List<ViewInformation> _SavedPerspViews = new List<ViewInformation>();
        private List<ViewInformation> _SavedOrthoViews = new List<ViewInformation>();
        /// <summary>
        /// One HttpClient per tab; each request gives up after 60 seconds.
        /// </summary>
        private HttpClient httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>
        /// Cached responses keyed by a pair of strings, so a repeated pair can reuse the stored
        /// text.
        /// </summary>
        private Dictionary<(string, string), string> responseCache = new Dictionary<(string, string), string>();

        #endregion
        /// <summary>
        /// headerText is not read in the shown body; the header comes from
        /// structProperties.HeaderName. When loading is true, the default color scheme step is
        /// skipped, so the scheme must come from the data being loaded.
        /// </summary>
        public DesignTab(string headerText, StructureProperties structProperties, MainWindow mw, bool loading)
        {
            // Must come first: it creates the named XAML controls that every line below touches,
            // so they would be null before this call.
            InitializeComponent();

            // Assigned before any step below that reads main-window state such as
            // PlayDesignerConfigSettings, NoPricingPerDb or GridBackground.
            MainWindow = mw;
            LoadingIndicator.IsIndeterminate = true;
            
            // Loading and KCDOpen both start from the same loading flag.
            Loading = loading;
            KCDOpen = loading;

            // Starts a System.Threading.Timer with zero due time, so the first tick fires at once
            // and then every _TimerSeconds seconds. Ticks run on a pool thread and marshal to the
            // UI thread through Dispatcher.Invoke. While the constructor holds the UI thread, the
            // first tick waits.
            CheckConnectionSeconds(_TimerSeconds);

            CoresTb.Text = _MaxCores.ToString();


            // The executable name is appended straight onto BinariesPath with no separator added.
            // BinariesPath must therefore end with one, or the check below never finds the file.
            string pdeFile = $"{PDU.Instance.BinariesPath}{"Kerkythea.exe"}";

            // In developer mode the AI expander row gets a 24-pixel height and its contents are
            // filled. Otherwise the row shrinks to zero height and stays out of view.
            if (PDU.Instance.Dev)
            {
                AIExpanderRow.Height = new GridLength(24.0);
                PopulateKnowBox();
            }
            else
            {
                AIExpanderRow.Height = new GridLength(0.0);
            }

            // Ray-trace buttons show only when that executable exists on disk.
            if (!File.Exists(pdeFile))
                RayTraceButtons.Visibility = Visibility.Collapsed;
            else
                RayTraceButtons.Visibility = Visibility.Visible;

            // Mount Type...Surface Mount Type
            AttachmentTypeRow.Height = new GridLength(24.0);

            // The opacity toggle always starts collapsed here.
            btnToggleOpacity.Visibility = Visibility.Collapsed;

            // Check Permission for Pricing
            if (PDU.Instance.ShowPricing)
            {
                btnShowPricing.IsHitTestVisible = true;
                btnShowPricing.IsChecked = true;
                btnShowPricing.Opacity = 1;
            } else
                PriceFilterStack.Visibility = Visibility.Hidden;

            btnRebuildPosts.Visibility = Visibility.Visible;

            // A list copy of the valid themes, used to fill the attachment type combo.
            List<string> validThemes = ComponentDataDictionary.Instance.ValidThemes.ToList();
            foreach (string theme in validThemes)
            {
                // The match ignores case through ToUpper, so "Any", "ANY" and "custom" are all
                // skipped. For example, themes Standard, Any and Nature give two items: Standard
                // and Nature.
                if (theme.ToUpper() == "ANY" || theme.ToUpper() == "CUSTOM")
                {
                    //do nothing
                }
                else
                {
                    ComboBoxItem newItem = new ComboBoxItem()
                    {
                        Content = theme
                    };

                    AttachmentTypeCb.Items.Add(newItem);
                }
            }

            // Selects the first added theme, while the stored global type is set to the literal
            // "Standard" whatever that first item is.
            AttachmentTypeCb.SelectedIndex = 0;
            _GlobalAttachmentType = "Standard";

            // for development enviorment setting up variables and programs paths that we will be using
            SetProgramPaths();

            #region Get Program Settings and Permissions


            // Pricing controls show fully only when the config allows pricing, the hardware ID is
            // not "Unauthorized" and the main window's NoPricingPerDb is false. If any of these
            // fails, they are hidden and the button is disabled.
            _ShowPricing = DesignTabFunctions.GetShowPricingFromPlayDesignerConfig();

            if (_ShowPricing && PDU.Instance.HardwareID != "Unauthorized" && !MainWindow.NoPricingPerDb) {
                PDPricingHStack.Opacity = 1;
                statusPrice.Opacity = 1;
                PDPricingHStack.IsHitTestVisible = true;
                btnShowPricing.IsHitTestVisible = true;
                btnShowPricing.Opacity = 1;
            }
            else
            {
                PDPricingHStack.Opacity = 0;
                statusPrice.Opacity = 0;
                PDPricingHStack.IsHitTestVisible = false;
                btnShowPricing.IsChecked = false;
                btnShowPricing.IsHitTestVisible = false;
                btnShowPricing.Opacity = 0.2;
            }
            #endregion
            #region Set UP Tools
            // Index 0 is the pointer tool, and both the design panel and the interaction layer
            // start with it.
            _tools = new Tools2D.Tool[]
            {
                new Tools2D.ToolPointer(),
                new Tools2D.ToolPan(),
                new Tools2D.ToolZoomWindow(),
                new Tools2D.ToolMoveStructure(),
                new Tools2D.ToolRotateStructure()
            };
            DesignPanel.CurrentTool = _tools[0];
            InteractionLayer.CurrentTool = _tools[0];

            // These handlers pass middle-button input down to DesignPanel; see the handlers below.
            InteractionLayer.MouseDown += InteractionLayer_MouseDown;
            InteractionLayer.MouseMove += InteractionLayer_MouseMove;
            InteractionLayer.MouseUp += InteractionLayer_MouseUp;


            // The zoom step is set to 1.05 and the current zoom to 1.0, so the panel starts
            // unscaled.
            ZoomFactor = 1.05;
            CurrentZoomFactor = 1.0;
            #endregion

            // Underlay controls start hidden.
            btnDeleteUnderlay.Visibility = Visibility.Collapsed;
            MoveUnderlayStack.Visibility = Visibility.Collapsed;

            #region Set Design Tab Controls
            RotationDegrees.Text = _rotationDegrees.ToString();

            // Scrolls by half the panel's height and width. With a 4000-wide panel, for example,
            // the horizontal offset becomes 2000.
            Scroller.ScrollToVerticalOffset(DesignPanel.Height / 2);
            Scroller.ScrollToHorizontalOffset(DesignPanel.Width / 2);
            
            // Only R, G and B are copied, so any alpha in the config color is dropped and the
            // brush is fully opaque. The 3D background below works the same way.
            var designTabBackground = Color.FromRgb(
                MainWindow.PlayDesignerConfigSettings.DesignTab2DBackground.R,
                MainWindow.PlayDesignerConfigSettings.DesignTab2DBackground.G,
                MainWindow.PlayDesignerConfigSettings.DesignTab2DBackground.B
            );
            Scroller.Background = new SolidColorBrush(designTabBackground);

            var viewport3dbackground = Color.FromRgb(
                MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.R,
                MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.G,
                MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground.B
            );
            viewport3DHostingGrid.Background = new SolidColorBrush(viewport3dbackground);

            // Pushes the same 2D background to all design tabs through the main window.
            _MainWindow.refreshAllDesignTab2DBackgroundColors(new SolidColorBrush(designTabBackground));

            // With the grid option on, the border takes the plain color and the scroller gets a
            // tiled 64 by 64 image at 0.45 opacity. If the image file is missing, the scroller
            // keeps the plain brush set above.
            if (_MainWindow.GridBackground)
            {
                ScrollerBorder.Background = new SolidColorBrush(designTabBackground);
                string gridImage = _SupportPath + "IMAGES\\Grid64x64.png";

                if (File.Exists(gridImage))
                {
                    var backgroundImage = new ImageBrush
                    {
                        ImageSource = new BitmapImage(new Uri(gridImage, UriKind.RelativeOrAbsolute)),
                        TileMode = System.Windows.Media.TileMode.Tile,
                        ViewportUnits = BrushMappingMode.Absolute,
                        Viewport = new Rect(0, 0, 64, 64),
                        Opacity = 0.45
                    };

                    Scroller.Background = backgroundImage;
                };
            }

            #endregion

            // The header is a horizontal StackPanel holding an empty TextBlock;
            // UpdateDesignTabHeader below sets the visible name.
            StackPanel sp = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            TextBlock textBlock = new TextBlock();
           
            sp.Children.Add(textBlock);

            this.Header = sp;

            Setter setterMouseOverBackgroundOff = new Setter(TabItem.BackgroundProperty, Brushes.WhiteSmoke);
            Setter setterMouseOverBackgroundOn = new Setter(TabItem.BackgroundProperty, Brushes.SkyBlue);
            Setter setterMouseOverBorderBrushOff = new Setter(TabItem.BorderBrushProperty, Brushes.WhiteSmoke);
            Setter setterMouseOverBorderBrushOn = new Setter(TabItem.BorderBrushProperty, Brushes.SkyBlue);
            Setter setterMouseOverBorderThicknessOff = new Setter(TabItem.BorderThicknessProperty, new Thickness(0));
            Setter setterMouseOverBorderThicknessOn = new Setter(TabItem.BorderThicknessProperty, new Thickness(0));
            Style styleMouseOver = new Style();
            styleMouseOver.Setters.Add(setterMouseOverBackgroundOff);
            styleMouseOver.Setters.Add(setterMouseOverBorderBrushOff);
            styleMouseOver.Setters.Add(setterMouseOverBorderThicknessOff);
            Trigger triggerMouseOverOff = new Trigger { Property = TabItem.IsMouseOverProperty, Value = false };
            triggerMouseOverOff.Setters.Add(setterMouseOverBackgroundOn);
            triggerMouseOverOff.Setters.Add(setterMouseOverBorderBrushOn);
            triggerMouseOverOff.Setters.Add(setterMouseOverBorderThicknessOn);
            styleMouseOver.Triggers.Add(triggerMouseOverOff);

            // Uses the header name from the structure properties, which is also stored in
            // KCD_Data.
            UpdateDesignTabHeader(structProperties.HeaderName);
            
            KCD_Data.HeaderName = structProperties.HeaderName;
            // The combo is bound to ViewList, then four preset views (SW, SE, NE, NW) are parsed
            // from config and added. CanModify is false on each, which marks them as fixed
            // presets.
            cmbViews.ItemsSource = ViewList;
            var vi = PlayDesigner.Data_Structures.ViewInformation.Parse(MainWindow.PlayDesignerConfigSettings.SWView);
            vi.CanModify = false;
            ViewList.Add(vi);

            vi = PlayDesigner.Data_Structures.ViewInformation.Parse(MainWindow.PlayDesignerConfigSettings.SEView);
            vi.CanModify = false;
            ViewList.Add(vi);

            vi = PlayDesigner.Data_Structures.ViewInformation.Parse(MainWindow.PlayDesignerConfigSettings.NEView);
            vi.CanModify = false;
            ViewList.Add(vi);

            vi = PlayDesigner.Data_Structures.ViewInformation.Parse(MainWindow.PlayDesignerConfigSettings.NWView);
            vi.CanModify = false;
            ViewList.Add(vi);

            //SystemType
            KCD_Data.AgeRange = structProperties.AgeRange.ToString();
            KCD_Data.StructureNumber = structProperties.ModelNumber;
            KCD_Data.SystemType = structProperties.SystemType.ToString();
            KCD_Data.ProductType = structProperties.ProductType ?? "Structure";
            KCD_Data.MountingType = structProperties.MountingType.ToString();
            KCD_Data.SurfacingType = structProperties.SurfacingType ?? "Rubber Tile";
            KCD_Data.SurfacingDepth = structProperties.SurfacingDepth;
            KCD_Data.SurfacingDepthLF = structProperties.SurfacingDepthLF;
            KCD_Data.PostMaterial = structProperties.PostMaterial;
            KCD_Data.DrawnBy = ProjectProperties.Instance.DrawnBy;


            // quick check of the library to see if there are any changes
            LibraryQuickRefresh();


            PopulateLibraryDeckHeightCombobox();

            PopulateCategoryCombobox();

            PopulateCategoryThemeCombobox();

            PopulateCompOrgCombobox();

            PopulateCompStdCombobox();

            PopulatePostCapComboBox();

            // Only new tabs pick a default scheme; loaded tabs keep the scheme from their data.
            if (!loading)
            {
                // Populate Color Scheme Panel
                PopulateSchemePanel(120);

                ColorScheme _defaultScheme = new ColorScheme();
                bool defaultSchemeFound = false;

                // Load Selected Color Scheme as Default
                foreach (KeyValuePair<string, ColorScheme> kvp in ColorManager.Instance.ColorSchemeDictionary)
                {
                    // Takes the first dictionary entry whose Default text equals "TRUE" in any
                    // case. If several are flagged, the dictionary's order decides which one wins.
                    // KCD_Data stores the Clone() result, not the dictionary's own object.
                    if (kvp.Value.Default.ToUpper() == "TRUE")
                    {
                        KCD_Data.ColorScheme = kvp.Value.Clone() as ColorScheme;
                        defaultSchemeFound = true;
                        break;
                    }
                }

                // Fallback: looks up ColorManager's DefaultColorScheme by name. Only this path
                // sets BaseColorScheme. If the name is not in the dictionary, KCD_Data's scheme is
                // left unchanged.
                if (!defaultSchemeFound)
                {
                    string schemeName =  ColorManager.Instance.DefaultColorScheme.Name;

                    if (ColorManager.Instance.ColorSchemeDictionary.ContainsKey(schemeName))
                    {
                        KCD_Data.ColorScheme = ColorManager.Instance.ColorSchemeDictionary[schemeName].Clone() as ColorScheme;
                        KCD_Data.BaseColorScheme = schemeName;
                    }
                }
            }// end of if !loading

            // we now pickup the color override from the color schemes selected to update our color chooser buttons
            PopulateColorOverridePanel();


            // Mode2D starts true, so a new tab opens in the 2D view unless something changed it
            // earlier in the constructor.
            Toggle2D3D(this, Mode2D, false, true);


            // The button text shows the action a click would take, based on the current filler
            // setting.
            if (Data_Structures.FillerManager.Instance.Use6InchFillers)
                btnFillers.Content = "Remove 6\" Fillers";
            else
                btnFillers.Content = "Use 6\" Fillers";
            


            // We must initialize these properties to prevent a null reference exception when loading a new TUBE
            KCD_Data.EHW_Count = 0;
            // Sits with EHW_Count, which the comment above covers: both start at zero.
            KCD_Data.ETE_HW_Count = 0;

            // these 2 booleans are set to true once the stackpanels are full and the camera has been set up
            // these booleans are meant to prevent the backup count side effects when loading a new structure
            expandersActive = true;
            // Set only now, after the panels and view are built.
            SliderActive = true;

            // Lock Designtab when previously locked
            DesignTabFunctions.ProcessDesignLock(this);
        }

        /// <summary>
        /// Only a middle-button press is re-raised on DesignPanel, with the same event args, which
        /// lets the panel see it through the layer on top. Handled is reset to false afterward, so
        /// the event keeps routing. All other buttons stay with the layer.
        /// </summary>
        private void InteractionLayer_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                DesignPanel.RaiseEvent(e);
                e.Handled = false;                                                    
            }
        }

        /// <summary>
        /// Moves are passed on only while the middle button is held, so DesignPanel gets the drag
        /// between press and release.
        /// </summary>
        private void InteractionLayer_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                DesignPanel.RaiseEvent(e);
                e.Handled = false;
            }
        }

        /// <summary>
        /// Unlike MouseDown, the button state is not checked here, so any middle-button release is
        /// passed on.
        /// </summary>
        private void InteractionLayer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                DesignPanel.RaiseEvent(e);
                e.Handled = false;
            }
        }

        /// <summary>
        /// Server paths are used by default. Administrators with library "AUTO" get the dev paths;
        /// Internal or Sold users with "AUTO" get the internal paths. Both checks ignore case, and
        /// any other library value keeps the server paths.
        /// </summary>
        private void SetProgramPaths()
        {
            _SupportPath = PDU.Instance.Rep_ServerPath;
            _LibraryPath = PDU.Instance.Rep_LibraryServerPath;

            // variable code paths for development and internal
            if (PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                _SupportPath = PDU.Instance.Dev_ServerPath;
                _LibraryPath = PDU.Instance.Dev_LibraryServerPath;
            }
            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                _SupportPath = PDU.Instance.Internal_ServerPath;
                _LibraryPath = PDU.Instance.Internal_LibraryServerPath;
            }
        }

        /// <summary>
        /// Display data is looked up from the mouse position. If none is found, the size is left
        /// unchanged.
        /// </summary>
        private void SetQuavivanViewport3DSize()
        {
            // We need to get the current monitor size and make sure we don't go wider, because we don't want to obstruct the
            // header controls or have any controls off-screen.

            var mouseCoords = GetMousePosition();
            DisplayHWClass displayData = Utilities.PlayDesignerGraphics.GetDisplayData(this, mouseCoords);

            if (displayData != null)
            {
                double displayWidth = displayData.Resolution.X;
                double displayHeight = displayData.Resolution.Y;

                if (_MainWindow.WindowState == WindowState.Normal)
                {
                    // In a normal window the viewport is the tab size minus 315 by 150. When
                    // maximized it is the display resolution minus the same margins; a 1920 by
                    // 1080 display gives 1605 by 930. A minimized window changes nothing.
                    _quavivanViewport3D.Width = (this.Width - 315);
                    _quavivanViewport3D.Height = (this.Height - 150);
                }
                else if (_MainWindow.WindowState == WindowState.Maximized)
                {
                    _quavivanViewport3D.Width = (displayWidth - 315);
                    _quavivanViewport3D.Height = (displayHeight - 150);
                }
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread and not the UI thread.
        /// </summary>
        private void Callback(Object state)
        {
            CheckConnectionOnce();
        }


        private void CheckConnectionAction()
        {
            ExecuteFunctionCalls(this, 0);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the timer thread until the UI thread has run the action. That
        /// puts ExecuteFunctionCalls on the UI thread, where it may touch controls.
        /// </summary>
        private void CheckConnectionOnce()
        {
            var action = new Action(CheckConnectionAction);
            this.Dispatcher.Invoke(action, System.Windows.Threading.DispatcherPriority.Normal);
        }

        private void CheckConnectionSeconds(double seconds)
        {
            // Replaces any earlier timer in the field with a new one that fires at once and then
            // every given number of seconds.
            timer = new System.Threading.Timer(Callback, null, TimeSpan.FromSeconds(0.00), TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// True asks FilterColorPanelByComponent to remove the filter; false, in the next handler,
        /// applies it.
        /// </summary>
        private void BtnRemoveFilterByComponent_Click(object sender, RoutedEventArgs e)
        {
            FilterColorPanelByComponent(true);
        }

        private void BtnFilterByComponent_Click(object sender, RoutedEventArgs e)
        {
            FilterColorPanelByComponent(false);
        }

        /// <summary>
        /// Expands every Expander in the active colors panel except the one whose header text is
        /// "Ground Color". The check compares Header.ToString(), so a non-string header matches
        /// only if its ToString returns that text. Collapse below includes the ground expander.
        /// </summary>
        private void BtnExpandExp_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement ele in this.ActiveColorsPanel.Children)
            {
                var elemReferenced = ele as Expander;
                if (elemReferenced != null && elemReferenced.Header.ToString() != "Ground Color")
                    elemReferenced.IsExpanded = true;
            }
        }

        private void BtnCollapseExp_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement ele in this.ActiveColorsPanel.Children)
            {
                var elemReferenced = ele as Expander;
                if (elemReferenced != null)
                    elemReferenced.IsExpanded = false;
            }
        }

        /// <summary>
        /// Acts only on the override panel; the active colors panel is handled by the two handlers
        /// above.
        /// </summary>
        private void BtnCollapseOverrideExp_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement ele in this.OverridePanel.Children)
            {
                var elemReferenced = ele as Expander;
                if (elemReferenced != null)
                    elemReferenced.IsExpanded = false;
            }
        }

        #region Lock Controls
        /// <summary>
        /// A right button builds a new context menu on each press and attaches it to the button. A
        /// left button toggles this tab's lock. Either way the event is marked handled.
        /// </summary>
        private void BtnToggleDesignTabLock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                ContextMenu cm = new ContextMenu();

                BitmapImage _lockIcon = new BitmapImage(new Uri("../Images/DesignTabMenu/CompLock_Locked.png", UriKind.Relative));
                MenuItem mi1 = new MenuItem()
                {
                    Header = "Lock All Structure Tabs",
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = System.Windows.FontWeights.Normal,
                    Icon = new System.Windows.Controls.Image()
                    {
                        Source = _lockIcon,
                        Width = 12,
                        Height = 12
                    }
                };
                mi1.Click += Btn_LockAllStructures_Click;

                // "Lock All Structure Tabs" is offered only to the dev user or to users whose
                // features are not "REP". The unlock item below is always added.
                if (PDU.Instance.User_Name == PDU.Instance.DevUser || (PDU.Instance.UserFeatures.ToUpper() != "REP"))
                {
                    cm.Items.Add(mi1);
                }

                BitmapImage _lockIcon2 = new BitmapImage(new Uri("../Images/DesignTabMenu/CompLock_UnLocked.png", UriKind.Relative));
                MenuItem mi2 = new MenuItem()
                {
                    Header = "UnLock All Structure Tabs",
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontWeight = System.Windows.FontWeights.Normal,
                    Icon = new System.Windows.Controls.Image()
                    {
                        Source = _lockIcon2,
                        Width = 12,
                        Height = 12
                    }
                };
                mi2.Click += Btn_UnlockAllStructures_Click;

                cm.Items.Add(mi2);
                (sender as Button).ContextMenu = cm;
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                DesignTabFunctions.DesignLockToggle(this, true);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Lock All and Lock All Structures call separate DesignTabFunctions methods; the same
        /// split holds for the unlock handlers.
        /// </summary>
        private void Btn_LockAll_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.LockAllDesignTabs(this.MainWindow);
        }

        private void Btn_LockAllStructures_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.LockAllStructureDesignTabs(this.MainWindow);
        }

        private void Btn_UnlockAll_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.UnlockAllDesignTabs(this.MainWindow);
        }

        private void Btn_UnlockAllStructures_Click(object sender, RoutedEventArgs e)
        {
            DesignTabFunctions.UnlockAllStructureDesignTabs(this.MainWindow);
        }
        #endregion

        #region Delete Component Buttons
        /// <summary>
        /// Does nothing unless the tab is unlocked. One or two selected GUIDs are deleted at once,
        /// while three or more ask for confirmation first. In every case the composite zone is
        /// switched off and hidden before deletion.
        /// </summary>
        private void BtnDeleteComponent_Click(object sender, RoutedEventArgs e)
        {
            List<Guid> guidSelectionList = DesignPanel.SelectedComponentGuids;

            if (this.DesignLock == LockState.Unlocked)
            {
                if (guidSelectionList.Count < 3)
                {
                        btnShowCompositeZone.IsChecked = false;
                        DesignPanel.ShowCompositeZone(false);
                        DesignTabFunctions.DeleteSelectedComponents(this, true);

                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("Delete the selection?", ""), "Delete Selection",
                                   MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        btnShowCompositeZone.IsChecked = false;
                        DesignPanel.ShowCompositeZone(false);
                        DesignTabFunctions.DeleteSelectedComponents(this, true);
                    }

                }
            }
        }

        /// <summary>
        /// This threshold counts selected 2D components, and any count above one asks first. So two
        /// selected items prompt here but would not in BtnDeleteComponent_Click.
        /// </summary>
        private void BtnDeleteSelectedComponent_Click(object sender, RoutedEventArgs e)
        {
            if (this.DesignLock == LockState.Unlocked)
            {
                if (DesignPanel.SelectedComponent2DList.Count > 1)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("Delete the selection?", ""), "Delete Selection",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        btnShowCompositeZone.IsChecked = false;
                        DesignPanel.ShowCompositeZone(false);
                        DesignTabFunctions.DeleteSelectedComponents(this, true);
                    }
                }
                else
                {
                    btnShowCompositeZone.IsChecked = false;
                    DesignPanel.ShowCompositeZone(false);
                    DesignTabFunctions.DeleteSelectedComponents(this, true);
                }
            }
        }
        #endregion

        #region 2D / 3D Button
        /// <summary>
        /// Reads the button's Tag: "2D" and "3D" call Toggle2D3D with opposite flags. A missing
        /// tag, another tag or a sender that is not a Button does nothing.
        /// </summary>
        private void Btn_Show2D3D(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag != null)
            {
                Button btn = sender as System.Windows.Controls.Button;
                string tag = btn.Tag.ToString();

                switch (tag)
                {
                    case "2D":
                        Toggle2D3D(this, true, false, true);
                        break;

                    case "3D":
                        Toggle2D3D(this, false, true, true);
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion

        #region Color Scheme
        /// <summary>
        /// Order matters here: clear the scheme panel, reload the color data, then read the custom
        /// scheme file if it exists. Only then is the panel rebuilt, so it reflects every reloaded
        /// scheme.
        /// </summary>
        private void BtnRefreshColorSchemes_Click(object sender, RoutedEventArgs e)
        {

            // clear the panel for all the scheme color combinations if refresh is clicked.
            this.SchemePanel.Children.Clear();

            // grab the new one if it is on the server, which ever it is, we need to populate the color list
            MainWindow.GetColorDataFromXML();

            // check for custom scheme from file
            if (true && File.Exists(_SupportPath + @"CustomColorSchemes.xml"))
            {
                _MainWindow.ReadCustomColorSchemesFromXML(_SupportPath + @"CustomColorSchemes.xml");
            }

            // create new color schemes to reflect changes
            PopulateSchemePanel(120);


        }

        private void Btn_PrintColorList_Click(object sender, RoutedEventArgs e)
        {
            PlayDesigner.UI.Reports.ColorReports.Generate_ColorListText(this);
        }

        /// <summary>
        /// Opens the color report as a modal dialog for this tab only; the project version below is
        /// built without the tab.
        /// </summary>
        private void Btn_DesignTabColorReport_Click(object sender, RoutedEventArgs e)
        {
            PlayDesigner.UI.Reports.ColorReportWindow rw = new PlayDesigner.UI.Reports.ColorReportWindow(MainWindow, this, false);
            rw.ShowDialog();
        }

        private void BtnProjectColorReport_Click(object sender, RoutedEventArgs e)
        {
            PlayDesigner.UI.Reports.ColorReportWindow rw = new PlayDesigner.UI.Reports.ColorReportWindow(MainWindow, false);
            rw.ShowDialog();
        }
        #endregion

        #region RotoTube Report
        /// <summary>
        /// Generates a report for the RotoTube (RT) components in the current design tab's 2D panel.
        /// The report includes the total length of each RT component, measured in inches and meters.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        private void Btn_RotoTubeReport_Click(object sender, RoutedEventArgs e)
        {
            // Get list of all RT Components
            PlayDesigner.UI.Reports.RotoReports.Generate_RotoTubeReport(this);
        }
        #endregion
    }
}
