/*
 * Holds the state and startup logic of the site plan window. Private fields cover drawing tools,
 * leaders, dimension text, print areas, footing tables, selection and zoom, and the constructor
 * seeds them from the shared TopViewSiteInformation and PDU singletons. The constructor binds the
 * XAML controls, copies the origin and underlay data, and sizes the window to the display under
 * the mouse. It then restores the 2D and MOT print-area borders from stored XML and flags either
 * one for resizing when its rounded aspect ratio differs from the chosen paper. After
 * PopulateSitePlan it enters either the 2D print-area mode or the MOT footing mode, as
 * StructureProperties selects, and finally clamps the MOT font sizes, fills the underlay list and
 * settles the origin footing point.
 */
using System.Windows;

namespace PlayDesigner.UI
{
    public partial class SitePlan : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region private fields



        /// <summary>
        /// Starts false; the constructor overwrites it with the MOT_XY_to_0 setting from the main
        /// window's config.
        /// </summary>
        private bool _ShowXYto0 = false;
        /// <summary>
        /// Stays null unless the constructor finds a stored origin footing point or builds one from
        /// the first Component2D on the canvas.
        /// </summary>
        private PlayDesigner.Data_Structures.FootingPoint UserOriginFootingPoint = null;
        /// <summary>
        /// The constructor replaces this with the shared TopViewSiteInformation origin. A value
        /// other than exactly (0,0) counts as an origin being set, which swaps the Set and Remove
        /// origin buttons.
        /// </summary>
        private System.Windows.Point _UserOriginPoint = new System.Windows.Point(0, 0);
        /// <summary>
        /// Copied from TopViewSiteInformation.UserOriginPointXY in the constructor, separately from
        /// _UserOriginPoint.
        /// </summary>
        private System.Windows.Point _UserOriginPointXY = new System.Windows.Point(0, 0);

        private System.Windows.Media.Media3D.ModelVisual3D _Underlay3D = null;
        /// <summary>
        /// Set to true in the constructor only when the restored SelectionBorder's aspect ratio,
        /// rounded to two decimals, differs from the selected paper's ratio.
        /// </summary>
        private bool _RequiresSelectionBoxUpdate = false;
        /// <summary>
        /// The MOT counterpart of _RequiresSelectionBoxUpdate, set from MOTSelectionBorder and
        /// MOTPaperSize2DCb.
        /// </summary>
        private bool _RequiresMOTSelectionBoxUpdate = false;
        private bool HasDuplicateGuids = false;
        private bool _OutputMode = false;

        private bool _LineDimensionedMenuItem = false;
        private bool CreateDimButtonPressed = false;
        private bool CreateAlignedHDimButtonPressed = false;
        private bool CreateAlignedVDimButtonPressed = false;
        /// <summary>
        /// Guards against subscribing PaperSizeCb_SelectionChanged more than once. The constructor
        /// sets it to true right after attaching the handler.
        /// </summary>
        private bool PaperSize2DCbSCAssigned = false;
        /// <summary>
        /// Same one-time subscription guard for MOTPaperSize2DCb and
        /// MOTPaperSizeCb_SelectionChanged.
        /// </summary>
        private bool MOTPaperSize2DCbSCAssigned = false;
        /// <summary>
        /// Upper limit for a restored print-area width. A stored width above 6000 is replaced by
        /// 6000 wide and 6000 × 8.5/11 ≈ 4636.36 high.
        /// </summary>
        private double MAXPrintAreaWidth = 6000.0;
        private System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> TempUnderlayDictionary = new System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.UnderlayData>();
        private bool _SitePlanSaved = false;
        private bool _CanMoveStructure = true;
        private bool _IsOutputDocument = false;
        private bool CreateCompositeUZ = true;


        /// <summary>
        /// Folder of the running assembly, computed once at construction; readonly, so it cannot
        /// change for the window's lifetime.
        /// </summary>
        private readonly string _applicationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// All four corner fields start at (5000,5000), the same point the constructor uses as the
        /// centre when placing print areas and aiming the 3D camera.
        /// </summary>
        private System.Windows.Point _TL = new System.Windows.Point(5000, 5000);
        private System.Windows.Point _TR = new System.Windows.Point(5000, 5000);
        private System.Windows.Point _BL = new System.Windows.Point(5000, 5000);
        private System.Windows.Point _BR = new System.Windows.Point(5000, 5000);
        /// <summary>
        /// Readonly zoom bounds, fixed for the window's lifetime.
        /// </summary>
        private readonly double _maxZoomFactor = 5.0;
        private readonly double _minZoomFactor = 0.127;
        private bool _ZoomToUnderlay = false;
        /// <summary>
        /// These two defaults match the fallbacks the constructor applies when the stored MOT font
        /// sizes fall outside their allowed ranges.
        /// </summary>
        private double _MOT_FontSize = 7.0;
        private double _MOT_LabelFontSize = 6.5;
        /// <summary>
        /// Start at one column and one row. The constructor only overwrites the matching text boxes
        /// when the stored counts are greater than zero.
        /// </summary>
        private int _MOT_Columns = 1;
        private int _MOT_Rows = 1;
        /// <summary>
        /// The point and thickness forms hold the same offsets (5300,4800) and (5300,4670), so the
        /// margin values here are duplicated across the two types.
        /// </summary>
        private System.Windows.Point _MountOrdinateTableMargin = new System.Windows.Point(5300, 4800);
        private System.Windows.Point _MountDetailTableMargin = new System.Windows.Point(5300, 4670);
        private System.Windows.Thickness _MOT_Margin = new System.Windows.Thickness(5300, 4800, 0, 0);
        private System.Windows.Thickness _MLT_Margin = new System.Windows.Thickness(5300, 4670, 0, 0);
        /// <summary>
        /// Both rotation steps start at 15 and are written into the RotationDegrees and
        /// UnderlayRotationDegrees text boxes during construction.
        /// </summary>
        private double _rotationDegrees = 15.0;
        private double _UnderlayRotationDegrees = 15.0;
        private double _SketchScale = 1.0;
        private bool _CanOpen = true;
        private bool ShowTextLabels = false;
        private bool _ConfirmSave = true;

        /// <summary>
        /// Default and current start equal at 10, inside the 6 to 99 range held by the min and max
        /// fields.
        /// </summary>
        private double _defaultFontSize = 10.0;
        private double _currentFontSize = 10.0;
        private double _MinFontSize = 6.0;
        private double _MaxFontSize = 99.0;

        /// <summary>
        /// Filled in the constructor with the display data for the screen under the mouse. Its
        /// Resolution.Y decides the window height.
        /// </summary>
        private PlayDesigner.Data_Structures.DisplayHWClass ActiveDisp = null;

        private System.Windows.Controls.Button LastButtonPressed = null;
        private bool CreateCrossHairs = false;



        private bool autolabeled = false;

        private bool _ShowingUseZone = false;
        private bool _ShowingDC3D = false;
        private bool _ShowingAllMarkings = false;
        private bool _ShowingUnderlay3D = false;
        private bool _ShowInsertionPoints = false;

        private bool _FootingsMode = false;

        #region Drawing Tools

        /// <summary>
        /// Plain state flags for the drawing tools; all start false.
        /// </summary>
        private bool isDragging = false;
        private bool DoNotUnSelect = false;

        /// <summary>
        /// Shape sizes start at zero until a drawing tool sets them.
        /// </summary>
        private double _EllipseWidth = 0;
        private double _EllipseHeight = 0;
        private double _RectangleWidth = 0;
        private double _RectangleHeight = 0;
        private double _LineLength = 0;

        private bool _addText = false;


        /// <summary>
        /// Text and leader point pairs all start at the origin (0,0).
        /// </summary>
        private System.Windows.Point _textFirstPoint = new System.Windows.Point(0, 0);
        private System.Windows.Point _textSecondPoint = new System.Windows.Point(0, 0);

        private System.Windows.Point _leaderFirstPoint = new System.Windows.Point(0, 0);
        private System.Windows.Point _leaderSecondPoint = new System.Windows.Point(0, 0);

        private bool _textIsRunning = false;
        private bool _textMoveActive = false;
        private bool _textResizeActive = false;
        private bool _addLeaderActive = false;

        /// <summary>
        /// Both leader paths are created with the window, so they exist before any leader is drawn.
        /// </summary>
        private System.Windows.Shapes.Path _leaderPath = new System.Windows.Shapes.Path();
        private System.Windows.Shapes.Path _leaderPath2 = new System.Windows.Shapes.Path();

        private int _addedElementIndex = 0;
        private bool _displayBubbles = false;

        /// <summary>
        /// Current arrow offsets. The X value 1.33 starts slightly above its 1.3 default and
        /// minimum width, while the Y value starts equal to its default of 4.
        /// </summary>
        private double _ArrowYOffset = 4;
        private double _ArrowXOffset = 1.33;

        /// <summary>
        /// The constructor applies the leader thickness to ArrowLine and the arrow thickness to
        /// both arrowhead lines, so these values show up in the preview as soon as the window
        /// opens.
        /// </summary>
        private double _LeaderArrowThickness = 1.0;
        private double _LeaderThickness = 0.7;

        /// <summary>
        /// Defaults for resetting the arrow settings; each equals the matching minimum below.
        /// </summary>
        private double _Default_ArrowYOffset = 4.0;
        private double _Default_ArrowXOffset = 1.3;

        private double _Default_LeaderArrowThickness = 1.0;
        private double _Default_LeaderThickness = 0.7;

        /// <summary>
        /// Allowed ranges for leader settings: arrow length 4 to 99, width 1.3 to 99, arrow
        /// thickness 1 to 12, line thickness 0.7 to 10.
        /// </summary>
        private double _Min_LeaderArrowLength = 4.0;
        private double _Max_LeaderArrowLength = 99.0;

        private double _Min_LeaderArrowWidth = 1.3;
        private double _Max_LeaderArrowWidth = 99.0;

        private double _Min_LeaderArrowThickness = 1.0;
        private double _Max_LeaderArrowThickness = 12.0;

        private double _Min_LeaderThickness = 0.7;
        private double _Max_LeaderThickness = 10.0;

        private double _LeaderOffsetDistance = 10.0;

        private System.Windows.Point _DragPoint = new System.Windows.Point(0, 0);
        private bool _MiddleButtonDown = false;
        private string _Level = "0";

        #endregion

        #region Set Print Area

        /// <summary>
        /// Step sizes for moving and scaling the 2D print area, and below for the MOT print area;
        /// each starts at 10.
        /// </summary>
        private double _MoveIncrement = 10.0;
        private double _ScaleIncrement = 10.0;

        /// <summary>
        /// Minimum print-area size, 244 by 141, used for both the 2D and the MOT areas.
        /// </summary>
        private double _minPrintAreaWidth = 244.0;
        private double _minPrintAreaHeight = 141.0;

        private double _MOTMoveIncrement = 10.0;
        private double _MOTScaleIncrement = 10.0;

        private double _minMOTPrintAreaWidth = 244.0;
        private double _minMOTPrintAreaHeight = 141.0;

        /// <summary>
        /// The output image size starts equal to the separate print-area width and height fields,
        /// 973 by 664.
        /// </summary>
        private System.Windows.Size _OutputImageSize = new System.Windows.Size(973, 664);
        private double _PrintAreaWidth = 973;
        private double _PrintAreaHeight = 664;

        /// <summary>
        /// MOT output size and print-area size start at the same 973 by 664 as the 2D ones.
        /// </summary>
        private System.Windows.Size _OutputMOTImageSize = new System.Windows.Size(973, 664);
        private double _MOTPrintAreaWidth = 973;
        private double _MOTPrintAreaHeight = 664;

        private string _headertext = string.Empty;
        private string _topviewNum = string.Empty;
        private bool _MoveUnderlay = false;
        #endregion

        #region Dimensioning Variables
        /// <summary>
        /// Dimension font: default 12 within 8 to 16. Text font below: default 12 within 8 to 24.
        /// </summary>
        private double DefaultDimFontSize = 12.0;
        private double DimFontSize = 12.0;
        private double MinDimFontSize = 8.0;
        private double MaxDimFontSize = 16.0;

        private double DefaultTxtFontSize = 12.0;
        private double TxtFontSize = 12.0;
        private double MinTxtFontSize = 8.0;
        private double MaxTxtFontSize = 24.0;

        #endregion

        private double FixedScaleAmount = 0.0;

        private double MinimumHDistance = 118.0;
        private double MinimumVDistance = 118.0;

        /// <summary>
        /// Starts at three decimal places.
        /// </summary>
        private int decimalplaces = 3;


        /// <summary>
        /// Canvases for the two tables are created with the window, so they exist before any table
        /// is drawn.
        /// </summary>
        private System.Windows.Controls.Canvas _MOT_Table_Canvas = new System.Windows.Controls.Canvas();
        private System.Windows.Controls.Canvas _MLT_Table_Canvas = new System.Windows.Controls.Canvas();
        private int _MLT_Items_Count = 0;

        /// <summary>
        /// String-keyed lookups for lines, XML element lists and structures; a duplicate key cannot
        /// be added with Add.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.Shapes.Line> LineDictionary = new System.Collections.Generic.Dictionary<string, System.Windows.Shapes.Line>();

        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Xml.Linq.XElement>> _quavivanTBDictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Xml.Linq.XElement>>();
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Xml.Linq.XElement>> _TBDictionary = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Xml.Linq.XElement>>();

        private System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.Site3DStructure> _StructureDictionary = new System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.Site3DStructure>();
        /// <summary>
        /// Ordered list of top-view site components, starting empty.
        /// </summary>
        private System.Collections.Generic.List<PlayDesigner.Data_Structures.TopViewSiteComponent> _topViewSiteComponents = new System.Collections.Generic.List<PlayDesigner.Data_Structures.TopViewSiteComponent>();

        /// <summary>
        /// The UI elements and their XML forms for the drawing canvas are kept in two separate
        /// lists.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.UIElement> _DrawingCanvasElements = new System.Collections.Generic.List<System.Windows.UIElement>();
        private System.Collections.Generic.List<System.Xml.Linq.XElement> _DrawingCanvasXElements = new System.Collections.Generic.List<System.Xml.Linq.XElement>();
        private System.Collections.Generic.List<string> _ActiveItemColorList = new System.Collections.Generic.List<string>();

        private PlayDesigner.Data_Structures.ADACountsType _SP_ADA_Counts = new PlayDesigner.Data_Structures.ADACountsType();

        private bool _SetUnderlayAxis = false;
        private double _UnderlayCrosshairDiameter = 24.0;


        #region FromPathGeometry

        /// <summary>
        /// Arc settings; both sweep directions and the general sweep start clockwise, and pen caps
        /// start round.
        /// </summary>
        private bool _LargeArc = false;
        private System.Windows.Media.SweepDirection _SweepDir = System.Windows.Media.SweepDirection.Clockwise;
        private System.Windows.Media.SweepDirection Arc1SweepDir = System.Windows.Media.SweepDirection.Clockwise;
        private System.Windows.Media.SweepDirection Arc2SweepDir = System.Windows.Media.SweepDirection.Clockwise;
        private System.Windows.Media.PenLineCap CurrentPenLineCap = System.Windows.Media.PenLineCap.Round;


        /// <summary>
        /// Point state for multi-click drawing; all points start at (0,0).
        /// </summary>
        private System.Windows.Point start = new System.Windows.Point();
        private System.Windows.Point secondPoint = new System.Windows.Point();
        private System.Windows.Point startPoint = new System.Windows.Point();
        private System.Windows.Point endPoint = new System.Windows.Point();
        private System.Windows.Point temp = new System.Windows.Point();

        /// <summary>
        /// Polygon drawing counters and modifier-key flags start at zero or false.
        /// </summary>
        private int polycount = 0;
        private bool startpressed = false;
        private bool secondPointSelected = false;
        private bool _LeftShiftDown = false;
        private bool _LeftCTRLDown = false;
        private bool _MoveObject = false;
        private bool _MeasurePoly = false;

        private bool _panDC = false;

        /// <summary>
        /// Collected vertices for the polygon being drawn, starting empty.
        /// </summary>
        private System.Windows.Media.PointCollection PolygonPoints = new System.Windows.Media.PointCollection();

        #endregion


        //Selection 
        private System.Collections.Generic.List<System.Windows.UIElement> _SelectedItems = new System.Collections.Generic.List<System.Windows.UIElement>();
        /// <summary>
        /// Selected structures are keyed by Guid, so one Guid maps to at most one structure.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, PlayDesigner.Data_Structures.Site3DStructure> _SelectedStructures = new System.Collections.Generic.Dictionary<System.Guid, PlayDesigner.Data_Structures.Site3DStructure>();
        /// <summary>
        /// A DropShadowEffect with near-zero depth (0.01) and a 10 blur radius draws a DeepSkyBlue
        /// halo around the element rather than an offset shadow. The Performance bias favours speed
        /// over quality.
        /// </summary>
        private System.Windows.Media.Effects.DropShadowEffect _GlowEffect = new System.Windows.Media.Effects.DropShadowEffect()
        {
            ShadowDepth = 0.01,
            Color = System.Windows.Media.Colors.DeepSkyBlue,
            BlurRadius = 10,
            Opacity = 1,
            RenderingBias = System.Windows.Media.Effects.RenderingBias.Performance
        };

        //Footings
        private System.Collections.Generic.Dictionary<string, string> FDTableDictionary = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Keyed by the Component2D object itself, mapping each component to its footing points,
        /// and in the next dictionary to int-keyed XYD entries.
        /// </summary>
        private System.Collections.Generic.Dictionary<PlayDesigner.Data_Structures.Component2D, System.Collections.Generic.List<PlayDesigner.Data_Structures.FootingPoint>> _FootingPointsDictionary = new System.Collections.Generic.Dictionary<PlayDesigner.Data_Structures.Component2D, System.Collections.Generic.List<PlayDesigner.Data_Structures.FootingPoint>>();
        private System.Collections.Generic.Dictionary<PlayDesigner.Data_Structures.Component2D, System.Collections.Generic.Dictionary<int, PlayDesigner.Data_Structures.XYD>> _FootingHoleDictionary = new System.Collections.Generic.Dictionary<PlayDesigner.Data_Structures.Component2D, System.Collections.Generic.Dictionary<int, PlayDesigner.Data_Structures.XYD>>();
        private System.Collections.Generic.List<PlayDesigner.Data_Structures.FootingPoint> _FootingPoints = new System.Collections.Generic.List<PlayDesigner.Data_Structures.FootingPoint>();
        /// <summary>
        /// String-keyed footing points, so one FootingPoint is held per key.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.FootingPoint> uniqueFootingTypes = new System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.FootingPoint>();
        private bool _FOT_TableShown = false;
        private int dimMovement = 5;
        /// <summary>
        /// Footing table font and margins start at the same 7.0 size and (5300,4800)/(5300,4670)
        /// offsets as the MOT table fields.
        /// </summary>
        private double _FootingOrdinateTableFontSize = 7.0;
        private System.Windows.Point _FootingOrdinateTableMargin = new System.Windows.Point(5300, 4800);
        private System.Windows.Point _FootingDetailTableMargin = new System.Windows.Point(5300, 4670);
        private bool _FOT_Shown = false;
        private bool _DrawArrows = false;
        private double _FontSize = 10.0;
        private PlayDesignerData.DimUnitType DimUnits = 0;
        /// <summary>
        /// Column limit set to 8.
        /// </summary>
        private int MaxFOT_Columns = 8;
        private bool _MarkingsShown = false;
        private bool _MLT_TableShown = false;
        /// <summary>
        /// Both digit counts start at 5.
        /// </summary>
        private int _metricDigits = 5;
        private int _imperialDigits = 5;
        private bool _ShowInches = false;
        private System.Windows.Controls.Button SelectedButton = null;
        private bool First3D = true;
        private string _LibraryPath = string.Empty;
        /// <summary>
        /// An ObservableCollection raises change notifications to any control bound to it;
        /// PopulatecmbViews runs during construction.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PlayDesigner.Data_Structures.ViewInformation> _viewList = new System.Collections.ObjectModel.ObservableCollection<PlayDesigner.Data_Structures.ViewInformation>();
        private PlayDesigner.Data_Structures.ViewInformation _CurrentViewInformation = null;


        /// <summary>
        /// The constructor clears this and then replaces it with the result of
        /// CloneUnderlayDictionary on the shared PDU dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.UnderlayData> _UnderlayDictionary = new System.Collections.Generic.Dictionary<string, PlayDesigner.Data_Structures.UnderlayData>();



        private bool SaidIt = false;
        private int ZoomedTimes = 0;

        /// <summary>
        /// Last mouse positions tracked per shape instance, with one dictionary each for polygons,
        /// paths and ellipses.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Windows.Shapes.Polygon, System.Windows.Point> previousMousePositions = new System.Collections.Generic.Dictionary<System.Windows.Shapes.Polygon, System.Windows.Point>();
        private System.Collections.Generic.Dictionary<System.Windows.Shapes.Path, System.Windows.Point> previousMousePositionsPath = new System.Collections.Generic.Dictionary<System.Windows.Shapes.Path, System.Windows.Point>();
        private System.Collections.Generic.Dictionary<System.Windows.Shapes.Ellipse, System.Windows.Point> previousMousePositionsEllipse = new System.Collections.Generic.Dictionary<System.Windows.Shapes.Ellipse, System.Windows.Point>();

        private bool _ShowDims = true;
        private double _ForcedLL = 0.0;
        private bool ProcessCompositeZone = true;
        string _SelectedKey = string.Empty;
        string _SelectedPoint = string.Empty;
        System.Windows.Shapes.Line _SelectedLine = new System.Windows.Shapes.Line();
        private bool M_Pressed = false;


        System.Collections.Generic.List<System.Windows.Shapes.Line> _LineGroup = new System.Collections.Generic.List<System.Windows.Shapes.Line>();
        private bool _ShowingASTM = false;
        private bool _ShowingCSA = false;
        private bool _ShowGuide = false;


        #endregion private fields

        /// <summary>
        /// The body runs in a fixed order: bind controls, copy shared state, restore print areas,
        /// populate the plan, configure the selected mode, then apply fonts, underlays and origin.
        /// Later steps read values set by earlier ones.
        /// </summary>
        public SitePlan(MainWindow mw, PlayDesigner.Data_Structures.StructureProperties structProperties, string LibraryPath)
        {
            // Must run first, because every later line touches controls defined in XAML.
            InitializeComponent();
            _MainWindow = mw;
            _LibraryPath = LibraryPath;
            _StructProperties = structProperties;
            // Both origin values come from the shared TopViewSiteInformation singleton.
            _UserOriginPoint = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.UserOriginPoint;
            _UserOriginPointXY = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.UserOriginPointXY;
            // An origin other than exactly (0,0) hides the Set button and shows the Remove button;
            // otherwise the XAML visibility is kept.
            if (_UserOriginPoint != new System.Windows.Point(0, 0))
            {
                SetOriginPointBtn.Visibility = System.Windows.Visibility.Collapsed;
                RemoveOriginPointBtn.Visibility = System.Windows.Visibility.Visible;
            }


            // Clears the empty dictionary created by the field initializer, then points the field
            // at the clone of the shared underlay data.
            _UnderlayDictionary.Clear();
            _UnderlayDictionary = CloneUnderlayDictionary(PlayDesigner.Data_Structures.PDU.Instance.UnderlayDictionary);


            // Copied from the main window's config settings.
            _ShowXYto0 = _MainWindow.PlayDesignerConfigSettings.MOT_XY_to_0;
            //frequently used random tools and tests
            if (PlayDesigner.Data_Structures.PDU.Instance.Dev)
            {
                // Dev mode shows the dev command box and hides the normal one; otherwise the
                // reverse.
                TextBoxCommandsDevCb.Visibility = System.Windows.Visibility.Visible;
                TextBoxCommandsCb.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                TextBoxCommandsDevCb.Visibility = System.Windows.Visibility.Collapsed;
                TextBoxCommandsCb.Visibility = System.Windows.Visibility.Visible;
            }



            // Picks the display under the current mouse position. Only screens taller than 1080
            // pixels, such as 1440, get a 1024-high window and an expanded drawing canvas; exactly
            // 1080 does not.
            System.Windows.Point MousePosition = GetMousePosition();
            this.ActiveDisp = PlayDesigner.Utilities.PlayDesignerGraphics.GetDisplayData(_MainWindow, MousePosition);
            if (this.ActiveDisp.Resolution.Y > 1080)
            {
                this.Height = 1024;
                DrawingCanvasExp.IsExpanded = true;
            }



            // All print-area borders, setters and the 3D viewport start collapsed; the mode
            // branches below reveal what they need.
            SetPrintArea.Visibility = System.Windows.Visibility.Collapsed;
            SetMOTPrintArea.Visibility = System.Windows.Visibility.Collapsed;
            SitePlanViewport3D.Visibility = System.Windows.Visibility.Collapsed;
            SelectionBorder.Visibility = System.Windows.Visibility.Collapsed;
            MOTSelectionBorder.Visibility = System.Windows.Visibility.Collapsed;

            // Each combo index is looked up from the tag text of the stored paper size. The MOT
            // lookup searches PaperSize2DCb's items.
            PaperSize2DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize2DCb, PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSize2D);
            PaperSize3DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize3DCb, PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSize3D);
            MOTPaperSize2DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize2DCb, PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.PaperSizeFootings);

            // Fills the views list before the site plan is populated.
            PopulatecmbViews();

            // The sold bar shows for a "SOLD" feature value (compared in upper case), dev mode,
            // the Design department or two specific user names; everyone else gets it collapsed.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "SOLD" || PlayDesigner.Data_Structures.PDU.Instance.Dev || PlayDesigner.Data_Structures.PDU.Instance.Department == "Design" || PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Sample.UserA" || PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Sample.UserB")
                SoldBar.Visibility = System.Windows.Visibility.Visible;
            else
                SoldBar.Visibility = System.Windows.Visibility.Collapsed;

            DevTools2D1.Visibility = System.Windows.Visibility.Visible;
            ToggleDevMarksStack1.Visibility = System.Windows.Visibility.Visible;
            ToggleDevMarksStack2.Visibility = System.Windows.Visibility.Collapsed;

            // Initial layout: only the 40-high 2D site controls row is open, with the footing and
            // 3D rows at zero height and footing snap off.
            HideText();
            RowFootings.Height = new System.Windows.GridLength(0);
            Row2DSiteControls.Height = new System.Windows.GridLength(40);
            Row3DTelem.Height = new System.Windows.GridLength(0);
            Row3D.Height = new System.Windows.GridLength(0);
            FootingSnapStack.Visibility = System.Windows.Visibility.Collapsed;
            FootingSnapSwitch.IsChecked = false;

            RotationDegrees.Text = _rotationDegrees.ToString();
            UnderlayRotationDegrees.Text = _UnderlayRotationDegrees.ToString();

            // Tool order matters, because the pointer tool at index 0 becomes the canvas's default
            // tool.
            _tools = new PlayDesigner.Tools2D.Tool[]
{
                new PlayDesigner.Tools2D.ToolPointerPSP(),
                new PlayDesigner.Tools2D.ToolPan(),
                new PlayDesigner.Tools2D.ToolZoomWindow(),
                new PlayDesigner.Tools2D.ToolMoveStructure(),
                new PlayDesigner.Tools2D.ToolRotateStructure()
};

            //Default tool to be used
            SitePlan2D.CurrentTool = _tools[0];

            // A divisor of 3 scrolls to a third of the canvas size on each axis. A 9000-wide
            // canvas, for example, would scroll to a 3000 horizontal offset.
            ZoomFactor = 1.05;
            CurrentZoomFactor = 1.0;
            double divisor = 3;


            SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2D.Height / divisor);
            SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2D.Width / divisor);



            // The null-conditional reads skip both print-area sections when no output information
            // is stored.
            System.Xml.Linq.XElement printAreaInfo = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OutputKCDInformation;

            System.Xml.Linq.XElement SitePlanPrintAreaInfo = printAreaInfo?.Element("SitePlanPrintAreaInformation");
            if (SitePlanPrintAreaInfo != null)
            {
                string width = SitePlanPrintAreaInfo.Attribute("PrintArea_Width").Value;
                double widthDbl = System.Convert.ToDouble(width);
                // A width up to 6000 keeps the stored size; a larger one goes to the else branch,
                // which uses the maximum letter-shaped area.
                if (widthDbl <= MAXPrintAreaWidth)
                {
                    SelectionBorder.Width = System.Convert.ToDouble(width);
                    string height = SitePlanPrintAreaInfo.Attribute("PrintArea_Height").Value;
                    SelectionBorder.Height = System.Convert.ToDouble(height);

                    string left = SitePlanPrintAreaInfo.Attribute("PrintArea_MarginLeft").Value;
                    string top = SitePlanPrintAreaInfo.Attribute("PrintArea_MarginTop").Value;
                    string right = SitePlanPrintAreaInfo.Attribute("PrintArea_MarginRight").Value;
                    string bottom = SitePlanPrintAreaInfo.Attribute("PrintArea_MarginBottom").Value;
                    double margLeft = System.Convert.ToDouble(left);
                    double margTop = System.Convert.ToDouble(top);
                    double margRight = 0;
                    double margBottom = 0;
                    // A positive stored left margin uses the stored left and top margins, with
                    // right and bottom forced to zero. Otherwise a non-empty border is placed by
                    // subtracting half its width from 5000 for both left and top; a 973-wide
                    // border gets (4513.5, 4513.5).
                    if (margLeft > 0 && margLeft > 0)
                    {
                        SelectionBorder.Margin = new System.Windows.Thickness(margLeft, margTop, margRight, margBottom);
                    }
                    else
                    {
                        if (SelectionBorder.Width > 0 && SelectionBorder.Height > 0)
                            SelectionBorder.Margin = new System.Windows.Thickness((5000 - (SelectionBorder.Width / 2)), (5000 - (SelectionBorder.Width / 2)), 0, 0);
                    }
                    // Forces a layout pass so the new size and margin are applied before the
                    // aspect check below.
                    SelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }
                else
                {
                    // 6000 wide gives 4636.36 high, and both margin offsets become 5000 - 3000 =
                    // 2000.
                    SelectionBorder.Width = MAXPrintAreaWidth;
                    SelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11.0);
                    SelectionBorder.Margin = new System.Windows.Thickness((5000 - (SelectionBorder.Width / 2)), (5000 - (SelectionBorder.Width / 2)), 0, 0);
                    SelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }
                // The border's width-to-height ratio, compared against the paper ratio picked from
                // the combo text.
                double imageAspect = SelectionBorder.Width / SelectionBorder.Height;
                double paperAspect = 0.0;
                // Matching is done on the upper-cased selection text, and each paper size accepts
                // either its name or its dimension label. Any other text leaves paperAspect at
                // zero, so a positive border ratio counts as a mismatch.
                var szPRNLetter = PaperSize2DCb.SelectionBoxItem.ToString();
                switch (szPRNLetter.ToUpper())
                {
                    case "LETTER":
                    case "11 X 8.5":
                        paperAspect = LetterSize.X / LetterSize.Y;
                        break;
                    case "LEGAL":
                    case "14 X 8.5":
                        paperAspect = (LegalSize.X / LegalSize.Y);
                        break;
                    case "LEDGER":
                    case "17 X 11":
                        paperAspect = (LedgerSize.X / LedgerSize.Y);
                        break;
                    case "ARCH D":
                    case "36 X 24":
                        paperAspect = (ArchDSize.X / ArchDSize.Y);
                        break;
                    default:
                        break;
                }
                //check if selectionBorder aspect ratio matches paper aspect ratio
                if (!(System.Math.Round(imageAspect, 2) == System.Math.Round(paperAspect, 2)))
                {
                    double ia = System.Math.Round(imageAspect, 2);
                    double pa = System.Math.Round(paperAspect, 2);
                    if (ia != pa)
                        _RequiresSelectionBoxUpdate = true;
                }
            }


            // Unlike the 2D section, only width and height are required here; each margin
            // attribute falls back to "0" when missing.
            System.Xml.Linq.XElement MOTPrintAreaInfo = printAreaInfo?.Element("SitePlanMOTPrintAreaInformation");
            if (MOTPrintAreaInfo != null)
            {
                string width = MOTPrintAreaInfo.Attribute("PrintArea_Width").Value;
                double widthDbl = System.Convert.ToDouble(width);
                // Same rule as the 2D section: a width up to 6000 keeps the stored size, and a
                // positive left margin keeps the stored placement.
                if (widthDbl <= MAXPrintAreaWidth)
                {
                    MOTSelectionBorder.Width = System.Convert.ToDouble(width);
                    string height = MOTPrintAreaInfo.Attribute("PrintArea_Height").Value;
                    MOTSelectionBorder.Height = System.Convert.ToDouble(height);
                    string left = "0";
                    if (MOTPrintAreaInfo.Attribute("PrintArea_MarginLeft") != null)
                        left = MOTPrintAreaInfo.Attribute("PrintArea_MarginLeft").Value;
                    string top = "0";
                    if (MOTPrintAreaInfo.Attribute("PrintArea_MarginTop") != null)
                        top = MOTPrintAreaInfo.Attribute("PrintArea_MarginTop").Value;
                    string right = "0";
                    if (MOTPrintAreaInfo.Attribute("PrintArea_MarginRight") != null)
                        right = MOTPrintAreaInfo.Attribute("PrintArea_MarginRight").Value;
                    string bottom = "0";
                    if (MOTPrintAreaInfo.Attribute("PrintArea_MarginBottom") != null)
                        bottom = MOTPrintAreaInfo.Attribute("PrintArea_MarginBottom").Value;
                    double margLeft = System.Convert.ToDouble(left);
                    double margTop = System.Convert.ToDouble(top);
                    double margRight = 0;
                    double margBottom = 0;
                    if (margLeft > 0 && margLeft > 0)
                    {
                        MOTSelectionBorder.Margin = new System.Windows.Thickness(margLeft, margTop, margRight, margBottom);
                    }
                    else
                    {
                        // Centring fallback: for a 973-wide border both left and top become 5000 -
                        // 486.5 = 4513.5.
                        if (MOTSelectionBorder.Width > 0 && MOTSelectionBorder.Height > 0)
                            MOTSelectionBorder.Margin = new System.Windows.Thickness((5000 - (MOTSelectionBorder.Width / 2)), (5000 - (MOTSelectionBorder.Width / 2)), 0, 0);
                    }
                    MOTSelectionBorder.UpdateLayout();
                    this.UpdateLayout();


                }
                else //define maximum print area size
                {
                    // Oversize fallback, identical to the 2D one: 6000 by about 4636.36, placed at
                    // (2000,2000).
                    MOTSelectionBorder.Width = MAXPrintAreaWidth;
                    MOTSelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11.0);
                    MOTSelectionBorder.Margin = new System.Windows.Thickness((5000 - (MOTSelectionBorder.Width / 2)), (5000 - (MOTSelectionBorder.Width / 2)), 0, 0);
                    MOTSelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }

                // The MOT_ and MT_ margin sets are read the same way, each attribute defaulting to
                // "0" when absent.
                string left2 = "0";
                if (MOTPrintAreaInfo.Attribute("MOT_MarginLeft") != null)
                    left2 = MOTPrintAreaInfo.Attribute("MOT_MarginLeft").Value;
                string top2 = "0";
                if (MOTPrintAreaInfo.Attribute("MOT_MarginTop") != null)
                    top2 = MOTPrintAreaInfo.Attribute("MOT_MarginTop").Value;
                string right2 = "0";
                if (MOTPrintAreaInfo.Attribute("MOT_MarginRight") != null)
                    right2 = MOTPrintAreaInfo.Attribute("MOT_MarginRight").Value;
                string bottom2 = "0";
                if (MOTPrintAreaInfo.Attribute("MOT_MarginBottom") != null)
                    bottom2 = MOTPrintAreaInfo.Attribute("MOT_MarginBottom").Value;
                double margLeft2 = System.Convert.ToDouble(left2);
                double margTop2 = System.Convert.ToDouble(top2);
                double margRight2 = System.Convert.ToDouble(right2);
                double margBottom2 = System.Convert.ToDouble(bottom2);


                string left3 = "0";
                if (MOTPrintAreaInfo.Attribute("MT_MarginLeft") != null)
                    left3 = MOTPrintAreaInfo.Attribute("MT_MarginLeft").Value;
                string top3 = "0";
                if (MOTPrintAreaInfo.Attribute("MT_MarginTop") != null)
                    top3 = MOTPrintAreaInfo.Attribute("MT_MarginTop").Value;
                string right3 = "0";
                if (MOTPrintAreaInfo.Attribute("MT_MarginRight") != null)
                    right3 = MOTPrintAreaInfo.Attribute("MT_MarginRight").Value;
                string bottom3 = "0";
                if (MOTPrintAreaInfo.Attribute("MT_MarginBottom") != null)
                    bottom3 = MOTPrintAreaInfo.Attribute("MT_MarginBottom").Value;
                double margLeft3 = System.Convert.ToDouble(left3);
                double margTop3 = System.Convert.ToDouble(top3);
                double margRight3 = System.Convert.ToDouble(right3);
                double margBottom3 = System.Convert.ToDouble(bottom3);

                this.UpdateLayout();


                // Aspect check against the MOT paper sizes and the MOT combo selection, flagging
                // _RequiresMOTSelectionBoxUpdate on a two-decimal mismatch.
                double imageAspect = MOTSelectionBorder.Width / MOTSelectionBorder.Height;
                double paperAspect = 0.0;
                var szPRNLetter = MOTPaperSize2DCb.SelectionBoxItem.ToString();
                switch (szPRNLetter.ToUpper())
                {
                    case "LETTER":
                    case "11 X 8.5":
                        paperAspect = MOT_LetterSize.X / MOT_LetterSize.Y;
                        break;
                    case "LEGAL":
                    case "14 X 8.5":
                        paperAspect = (MOT_LegalSize.X / MOT_LegalSize.Y);
                        break;
                    case "LEDGER":
                    case "17 X 11":
                        paperAspect = (MOT_LedgerSize.X / MOT_LedgerSize.Y);
                        break;
                    case "ARCH D":
                    case "36 X 24":
                        paperAspect = (MOT_ArchDSize.X / MOT_ArchDSize.Y);
                        break;
                    default:
                        break;
                }
                //check if selectionBorder aspect ratio matches paper aspect ratio
                if (!(System.Math.Round(imageAspect, 2) == System.Math.Round(paperAspect, 2)))
                {
                    double ia = System.Math.Round(imageAspect, 2);
                    double pa = System.Math.Round(paperAspect, 2);
                    if (ia != pa)
                        _RequiresMOTSelectionBoxUpdate = true;
                }
            }


            // Runs after both borders are sized, and before the mode branches toggle print areas
            // and zoom to the plan's extents.
            PopulateSitePlan();

            // Exactly one of the two print-area flags selects a mode. If both are set or neither
            // is, neither branch runs, and the save handler and paper-size handlers are not
            // attached here.
            if (_StructProperties.ShowPrintArea && !_StructProperties.ShowMOTPrintArea)
            {
                Preliminary2DButtonStack.Visibility = System.Windows.Visibility.Collapsed;
                // A visible border is toggled with false as the third argument; a collapsed or
                // hidden one passes ZoomToUnderlay instead.
                if (SelectionBorder.Visibility == System.Windows.Visibility.Visible)
                {
                    TogglePrintArea(SetPrintArea, SelectionBorder, false);
                }
                else if (SelectionBorder.Visibility == System.Windows.Visibility.Collapsed || SelectionBorder.Visibility == System.Windows.Visibility.Hidden)
                {
                    TogglePrintArea(SetPrintArea, SelectionBorder, ZoomToUnderlay);
                }
                (System.Windows.Point TL, System.Windows.Point TR, System.Windows.Point BL, System.Windows.Point BR) TheCorners = ZoomToExtents(false);
                TL = TheCorners.TL;
                TR = TheCorners.TR;
                BL = TheCorners.BL;
                BR = TheCorners.BR;

                // The camera aims at (5000,15,5000), the same 5000 centre used for the print
                // areas, at distance 9000, angle 20 and rotation 110.
                System.Windows.Media.Media3D.Point3D t = new System.Windows.Media.Media3D.Point3D(5000, 15, 5000);
                SitePlanViewport3D.Target = t;
                SitePlanViewport3D.CameraDistance = 9000;
                SitePlanViewport3D.CameraAngle = 20;
                SitePlanViewport3D.RotationAngle = 110;
                UpdateInformation();
                btnSave.Click += new System.Windows.RoutedEventHandler(BtnSave_Click);

                // The handler is attached after SelectedIndex was set earlier, so the initial
                // index assignment does not trigger PaperSizeCb_SelectionChanged.
                if (!PaperSize2DCbSCAssigned)
                {
                    PaperSize2DCb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(PaperSizeCb_SelectionChanged);
                    PaperSize2DCbSCAssigned = true;
                }
                UpdateSiteDimensions(true, true);

                // The composite zone is hidden and then shown again to rebuild it, the toggle
                // button is checked to match, and then the area estimate runs.
                if (CreateCompositeUZ)
                {
                    ShowCompositeZone(false);
                    ShowCompositeZone(true);
                    btnShowCompositeZone.IsChecked = true;
                    EstimateUZAreaForSelection(0, false);
                }
            }
            else if (!_StructProperties.ShowPrintArea && _StructProperties.ShowMOTPrintArea)
            {
                // Footing mode hides the 2D editing, underlay, move and rotate controls, swaps
                // which dev marks stack is visible, and collapses the drawing canvas column and
                // the site controls row to zero.
                ModeSwitch2D.Visibility = System.Windows.Visibility.Collapsed;
                ShowFootingsBtn.Visibility = System.Windows.Visibility.Collapsed;
                ToggleDevMarksStack1.Visibility = System.Windows.Visibility.Collapsed;
                ToggleDevMarksStack2.Visibility = System.Windows.Visibility.Visible;
                ResetAndCloseBtn.Visibility = System.Windows.Visibility.Collapsed;

                DrawingCanvasColumn.Width = new System.Windows.GridLength(0);
                MOTPaperSize2DStack.Visibility = System.Windows.Visibility.Visible;
                AreaSamplesStack.Visibility = System.Windows.Visibility.Collapsed;
                UnderlayButtonStack.Visibility = System.Windows.Visibility.Collapsed;
                MoveComponentStack.Visibility = System.Windows.Visibility.Collapsed;
                RotationControlsStack.Visibility = System.Windows.Visibility.Collapsed;
                Row2DSiteControls.Height = new System.Windows.GridLength(0);
                DevTools2D1.Visibility = System.Windows.Visibility.Collapsed;

                // Footings and their tables are shown before the MOT print area is toggled and the
                // plan is zoomed to extents.
                ShowFootingsAndFootingTables(false);
                if (MOTSelectionBorder.Visibility == System.Windows.Visibility.Visible)
                {
                    TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);
                }
                else if (MOTSelectionBorder.Visibility == System.Windows.Visibility.Collapsed || MOTSelectionBorder.Visibility == System.Windows.Visibility.Hidden)
                {
                    TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, ZoomToUnderlay);
                }

                (System.Windows.Point TL, System.Windows.Point TR, System.Windows.Point BL, System.Windows.Point BR) TheCorners = ZoomToExtents(false);
                TL = TheCorners.TL;
                TR = TheCorners.TR;
                BL = TheCorners.BL;
                BR = TheCorners.BR;

                System.Windows.Media.Media3D.Point3D t = new System.Windows.Media.Media3D.Point3D(5000, 15, 5000);
                SitePlanViewport3D.Target = t;
                SitePlanViewport3D.CameraDistance = 9000;
                SitePlanViewport3D.CameraAngle = 20;
                SitePlanViewport3D.RotationAngle = 110;
                UpdateInformation();
                btnSave.Click += new System.Windows.RoutedEventHandler(BtnSave_Click);

                // One-time subscription for the MOT paper combo, attached after its index was set
                // above.
                if (!MOTPaperSize2DCbSCAssigned)
                {
                    MOTPaperSize2DCb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(MOTPaperSizeCb_SelectionChanged);
                    MOTPaperSize2DCbSCAssigned = true;
                }
                UpdateSiteDimensions(true, true);
            }

            // Runs in both modes and when no mode branch ran, after the dev mark stacks have been
            // set.
            ToggleDevMarkings();


            // Applies the current leader thicknesses to the preview arrow lines.
            ArrowLine.StrokeThickness = _LeaderThickness;
            ArrowheadLine1.StrokeThickness = _LeaderArrowThickness;
            ArrowheadLine2.StrokeThickness = _LeaderArrowThickness;

            // Stored sizes are accepted only within 3 to 11; otherwise 7 is used. The result is
            // written back to the shared settings and shown in the text box, so a stored 2.5
            // becomes 7 everywhere.
            MOT_FontSize = ((PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTFontSize >= 3.0) && (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTFontSize <= 11.0)) ? PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTFontSize : 7.0;
            PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;
            MOTFontSizeTb.Text = MOT_FontSize.ToString();

            // The label size is accepted within 6.5 to 11 and otherwise falls back to 6.5, then is
            // written back the same way.
            MOT_LabelFontSize = ((PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize >= 6.5) && (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize <= 11.0)) ? PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize : 6.5;
            PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTLabelFontSize = MOT_LabelFontSize;
            MOTLabelFontSizeTb.Text = MOT_LabelFontSize.ToString();

            // Zero or negative stored counts leave the text boxes at their XAML values.
            if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTColumns > 0)
                MOT_ColumnsTb.Text = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTColumns.ToString();

            if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTRows > 0)
                MOT_RowsTb.Text = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.MOTRows.ToString();


            // The combo is cleared before refilling and is only touched when at least one underlay
            // exists.
            if (_UnderlayDictionary.Count > 0)
            {
                UnderlaySelectionCb.Items.Clear();
                UpdateUnderlayComboBox(_UnderlayDictionary);
            }

            // A stored origin footing point is reused as is. Otherwise only the first Component2D
            // among the canvas children is checked, and later components are not searched.
            if (PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.UserOriginFootingPoint != null)
            {
                UserOriginFootingPoint = PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.UserOriginFootingPoint;
            }
            else
            {
                PlayDesigner.Data_Structures.Component2D OriginComponent = null;
                foreach (var item in SitePlan2D.Children)
                {
                    PlayDesigner.Data_Structures.Component2D Component = item as PlayDesigner.Data_Structures.Component2D;
                    if (Component != null)
                    {
                        OriginComponent = Component;
                        break;
                    }
                }
                // If that first component's name differs from OriginStructureName, or there is
                // none, UserOriginFootingPoint stays null.
                if (OriginComponent != null && OriginComponent.Name == PlayDesigner.Data_Structures.TopViewSiteInformation.Instance.OriginStructureName)
                {
                    // Builds a footing point at the user origin with zero-size "0" dimensions,
                    // number 1 and a new Guid, so each opening of the window gets a different ID.
                    UserOriginFootingPoint = new PlayDesigner.Data_Structures.FootingPoint
                    {
                        ID = System.Guid.NewGuid(),
                        FootingNum = 1,
                        Structure2D = OriginComponent,
                        Filename = "OriginPoint",
                        FootingType = "PostFooting",
                        FootingWidth = "0",
                        FootingLength = "0",
                        FootingDepth = "0",
                        FootingAngle = "0",
                        Point = _UserOriginPoint
                    };
                }
            }
        }
    }
}
