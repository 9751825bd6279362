/*
 * Holds the state of a WPF window that pairs a 2D site-plan area (a scroller, canvases and a
 * PanelControl2D) with a 3D SiteViewport3D, and that raises change notifications through
 * INotifyPropertyChanged. The fields fall into two groups: private working state and internal
 * references to the window's controls. The working state covers mode flags, zoom and rotation
 * amounts, tool and leader points, selections, font and leader sizes with their bounds, and lookup
 * dictionaries. No logic runs here: each field starts at its initializer or at its type default
 * (false, 0, null or a zero Point), and the readonly fields can change only in an initializer or a
 * constructor.
 */
using HelixToolkit.Wpf;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using static PlayDesigner.Data_Structures.Site3DStructure;
using FontFamily = System.Windows.Media.FontFamily;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        #region Declarations
        /// <summary>
        /// Has the same type as the enclosing window, so it can refer to a second SitePlan3D
        /// instance; it is null until something assigns it.
        /// </summary>
        internal SitePlan3D OutputSite3DWindow;
        /// <summary>
        /// No initializer, so it stays null until an underlay visual is built and stored here.
        /// </summary>
        private ModelVisual3D _Underlay3D;
        /// <summary>
        /// This flag and the next start false, so neither selection box counts as needing an update
        /// until one is set true.
        /// </summary>
        private bool _RequiresSelectionBoxUpdate = false;
        private bool _RequiresMOTSelectionBoxUpdate = false;
        /// <summary>
        /// Starts false; nothing in these declarations sets it.
        /// </summary>
        private bool HasDuplicateGuids;
        private bool _OutputMode;

        private bool _LineDimensionedMenuItem = false;
        private bool CreateDimButtonPressed;
        private bool CreateAlignedHDimButtonPressed;
        private bool CreateAlignedVDimButtonPressed;
        private bool PaperSize2DCbSCAssigned;
        private bool MOTPaperSize2DCbSCAssigned;
        private double MAXPrintAreaWidth;
        /// <summary>
        /// String keys use the default ordinal, case-sensitive comparer, so keys differing only in
        /// case are separate entries. Dictionary.Add throws on a duplicate key, while the indexer
        /// overwrites it.
        /// </summary>
        private Dictionary<string, UnderlayData> TempUnderlayDictionary = new Dictionary<string, UnderlayData>();
        /// <summary>
        /// Starts true, unlike the other flags, which take the bool default of false.
        /// </summary>
        private bool _SitePlanSaved=true;
        private bool _CanMoveStructure;
        private bool _IsOutputDocument;
        private bool CreateCompositeUZ;
        /// <summary>
        /// Readonly with no initializer, so only a constructor can give it a value; otherwise it
        /// stays null.
        /// </summary>
        private readonly string _applicationPath;
        /// <summary>
        /// The array reference is readonly, but its elements can still be replaced after
        /// construction.
        /// </summary>
        private readonly Tools2D.Tool[] _tools;

        /// <summary>
        /// The four corner points default to (0,0) until assigned.
        /// </summary>
        private Point _TL;
        private Point _TR;
        private Point _BL;
        private Point _BR;
        /// <summary>
        /// A compile-time constant, so every use gets the literal 0.95 and it cannot be changed at
        /// run time.
        /// </summary>
        private const double _zoomFactor3D = 0.95;

        /// <summary>
        /// This bound and the next are readonly with no initializer, so each is 0 unless a
        /// constructor sets it.
        /// </summary>
        private readonly double _maxZoomFactor;
        private readonly double _minZoomFactor;
        private bool _ZoomToUnderlay;

        /// <summary>
        /// new double() and new int() produce 0.0 and 0, the same as leaving these four fields
        /// uninitialized.
        /// </summary>
        private double _MOT_FontSize = new double();
        private double _MOT_LabelFontSize = new double();
        private int _MOT_Columns = new int();
        private int _MOT_Rows = new int();

        /// <summary>
        /// new Point() is (0,0), so both table margins start with no offset.
        /// </summary>
        private Point _MountOrdinateTableMargin = new Point();
        private Point _MountDetailTableMargin = new Point();

        /// <summary>
        /// new Thickness() has all four sides at 0.
        /// </summary>
        private Thickness _MOT_Margin = new Thickness();
        private Thickness _MLT_Margin = new Thickness();

        private double _rotationDegrees;
        private double _UnderlayRotationDegrees;
        private double _SketchScale;
        private bool _CanOpen;
        /// <summary>
        /// Text labels start hidden; the explicit false matches the bool default.
        /// </summary>
        private bool ShowTextLabels=false;
        private bool _ConfirmSave;
        /// <summary>
        /// The default and current sizes both start at 24, inside the 5 to 56 range set by the next
        /// two fields.
        /// </summary>
        private double _defaultFontSize = 24.0;
        private double _currentFontSize = 24.0;
        private double _MinFontSize = 5.0;
        private double _MaxFontSize = 56.0;
        private DisplayHWClass ActiveDisp;
        private Point TempPt1;
        private Point TempPt2;
        private Button LastButtonPressed;
        private bool CreateCrossHairs;
        private bool autolabeled;
        private bool _ShowingUseZone;
        private bool _ShowingDC3D;
        private bool _ShowingAllMarkings;
        private bool _ShowUnderlay3D;
        private bool _ShowInsertionPoints;
        private bool _FootingsMode;
        /// <summary>
        /// Starts false; the two points below default to (0,0), so they hold no position until a
        /// drag stores one.
        /// </summary>
        private bool isDragging = false;
        private Point initialMousePosition;
        private Point initialComponentPosition;
        private bool DoNotUnSelect;

        /// <summary>
        /// Each shape-size field below starts at 50, so ellipse, rectangle and line share one
        /// starting size.
        /// </summary>
        private double _EllipseWidth = 50;
        private double _EllipseHeight = 50;
        private double _RectangleWidth = 50;
        private double _RectangleHeight = 50;
        private double _LineLength = 50;

        private bool _addText;

        /// <summary>
        /// The text and leader anchor points all start at (0,0).
        /// </summary>
        private Point _textFirstPoint = new Point();
        private Point _textSecondPoint = new Point();
        private Point _leaderFirstPoint = new Point();
        private Point _leaderSecondPoint = new Point();

        private Border _textBorder;
        private bool _textIsRunning;
        private TextBox _tbMove;
        private QuavivanTextBox _leaderTextBox;
        private bool _textMoveActive;
        private bool _textResizeActive;
        private bool _addLeaderActive;
        private OutputType _outputTabType;
        /// <summary>
        /// Path here is System.Windows.Shapes.Path, because the file aliases the name; both
        /// System.IO and System.Windows.Shapes are imported, and without the alias the bare name
        /// would be ambiguous.
        /// </summary>
        private Path _leaderPath;
        private Path _leaderPath2;
        private int _addedElementIndex;
        private bool _displayBubbles;
        private double _ArrowYOffset;
        private double _ArrowXOffset;
        private double _LeaderArrowThickness;
        private double _LeaderThickness;

        /// <summary>
        /// The four defaults below are 10, 10, 2 and 3. The arrow thickness default of 2 sits on
        /// its lower bound, and the leader thickness default of 3 sits inside its 2 to 15 range.
        /// </summary>
        private double _Default_ArrowYOffset = 10;
        private double _Default_ArrowXOffset = 10;
        private double _Default_LeaderArrowThickness = 2;
        private double _Default_LeaderThickness = 3;
        /// <summary>
        /// The bound pairs below set these ranges: arrow length 5 to 50, arrow width 10 to 40,
        /// arrow thickness 2 to 15 and leader thickness 2 to 15.
        /// </summary>
        private double _Min_LeaderArrowLength = 5;
        private double _Max_LeaderArrowLength = 50;
        private double _Min_LeaderArrowWidth = 10;
        private double _Max_LeaderArrowWidth = 40;
        private double _Min_LeaderArrowThickness = 2;
        private double _Max_LeaderArrowThickness = 15;
        private double _Min_LeaderThickness = 2;
        private double _Max_LeaderThickness = 15;
        /// <summary>
        /// Fixed at 40 by this initializer; nothing in these declarations changes it.
        /// </summary>
        private double _LeaderOffsetDistance = 40;
        private Point _DragPoint;
        private bool _MiddleButtonDown;
        private string _Level;
        /// <summary>
        /// Step sizes for the main print area: moves go in steps of 5 and scaling in steps of 0.1.
        /// The area has a lower limit of 500 by 500.
        /// </summary>
        private double _MoveIncrement = 5;
        private double _ScaleIncrement = 0.1;
        private double _minPrintAreaWidth = 500;
        private double _minPrintAreaHeight = 500;

        /// <summary>
        /// A separate set with the same starting values as the main print area. Changing one set
        /// leaves the other as it was.
        /// </summary>
        private double _MOTMoveIncrement = 5;
        private double _MOTScaleIncrement = 0.1;
        private double _minMOTPrintAreaWidth = 500;
        private double _minMOTPrintAreaHeight = 500;

        /// <summary>
        /// new Size() is 0 by 0, so both output image sizes start empty. The print-area width and
        /// height doubles start at 0.
        /// </summary>
        private Size _OutputImageSize = new Size();
        private double _PrintAreaWidth;
        private double _PrintAreaHeight;
        private Size _OutputMOTImageSize = new Size();
        private double _MOTPrintAreaWidth;
        private double _MOTPrintAreaHeight;
        private string _headertext;
        private string _topviewNum;
        private bool _MoveUnderlay;
        private bool SaidIt;

        /// <summary>
        /// The dimension font is limited to 5 to 24 and starts at 24, the top of that range. Its
        /// default value is 12.
        /// </summary>
        private double DefaultDimFontSize = 12;
        private double DimFontSize = 24;
        private double MinDimFontSize = 5;
        private double MaxDimFontSize = 24;
        /// <summary>
        /// The text font is limited to 5 to 56, and both its default and current value are 36.
        /// </summary>
        private double DefaultTxtFontSize = 36;
        private double TxtFontSize = 36;
        private double MinTxtFontSize = 5;
        private double MaxTxtFontSize = 56;
        private double FixedScaleAmount = .1;
        /// <summary>
        /// Horizontal and vertical minimum distances differ: 30 and 20.
        /// </summary>
        private double MinimumHDistance = 30;
        private double MinimumVDistance = 20;
        /// <summary>
        /// No initializer, so it starts at 0.
        /// </summary>
        private int decimalplaces;
        private Canvas _MOT_Table_Canvas;
        private Canvas _MLT_Table_Canvas;
        private int _MLT_Items_Count;
        private int ZoomedTimes;
        /// <summary>
        /// Keyed by string; the same comparer and duplicate-key rules apply as for the underlay
        /// dictionary.
        /// </summary>
        private Dictionary<string, Line> LineDictionary = new Dictionary<string, Line>();
        /// <summary>
        /// WPF shapes derive from DependencyObject, whose Equals and GetHashCode are sealed to
        /// reference identity. Each key in these three dictionaries therefore stands for one
        /// specific shape object, even if two shapes have the same geometry.
        /// </summary>
        private Dictionary<System.Windows.Shapes.Polygon, Point> previousMousePositions = new Dictionary<System.Windows.Shapes.Polygon, Point>();
        private Dictionary<Path, Point> previousMousePositionsPath = new Dictionary<Path, Point>();
        private Dictionary<Ellipse, Point> previousMousePositionsEllipse = new Dictionary<Ellipse, Point>();
        /// <summary>
        /// Both dictionaries map a string key to a list of XElement. A key that is present can
        /// still map to an empty list.
        /// </summary>
        private Dictionary<string, List<XElement>> _quavivanTBDictionary = new Dictionary<string, List<XElement>>();
        private Dictionary<string, List<XElement>> _TBDictionary = new Dictionary<string, List<XElement>>();
        /// <summary>
        /// Starts as an empty dictionary, while the component list below has no initializer and
        /// starts null.
        /// </summary>
        private Dictionary<string, Site3DStructure> _StructureDictionary = new Dictionary<string, Site3DStructure>();
        private List<TopViewSiteComponent> _topViewSiteComponents;
        /// <summary>
        /// Both lists start empty rather than null, so they can be added to or enumerated without a
        /// null check.
        /// </summary>
        private List<UIElement> _DrawingCanvasElements = new List<UIElement>();
        private List<XElement> _DrawingCanvasXElements = new List<XElement>();
        private List<string> _ActiveItemColorList = new List<string>();
        /// <summary>
        /// No initializer, so it takes the default value of its type.
        /// </summary>
        private ADACountsType _SP_ADA_Counts;
        private bool _SetUnderlayAxis;
        private bool _ShowDims;
        private double _UnderlayCrosshairDiameter;
        private StructureProperties _StructProperties;
        private bool _LargeArc;
        private SweepDirection _SweepDir;
        private SweepDirection Arc1SweepDir;
        private SweepDirection Arc2SweepDir;
        /// <summary>
        /// No initializer, so it starts at the first value of the PenLineCap enumeration.
        /// </summary>
        private PenLineCap CurrentPenLineCap;
        private Point start;
        private Point secondPoint;
        private Point startPoint;
        private Point endPoint;
        private Point temp;
        /// <summary>
        /// Starts at 0; the related startpressed and secondPointSelected flags start false.
        /// </summary>
        private int polycount;
        private bool startpressed;
        private bool secondPointSelected;
        private bool _LeftShiftDown;
        private bool _LeftCTRLDown;
        private bool _MoveObject;
        private bool _MeasurePoly;
        private bool _panDC;
        private double _ForcedLL;
        /// <summary>
        /// No initializer, so the collection is null until one is created.
        /// </summary>
        private PointCollection PolygonPoints;
        /// <summary>
        /// Starts as an empty list, whereas _SelectedStructures below is null until it is created.
        /// </summary>
        private List<UIElement> _SelectedItems = new List<UIElement>();
        /// <summary>
        /// Keyed by Guid, so two structures with the same Guid cannot both be stored; adding the
        /// second with Add throws.
        /// </summary>
        private Dictionary<Guid, Site3DStructure> _SelectedStructures;
        /// <summary>
        /// Null until an effect object is created and stored here.
        /// </summary>
        private DropShadowEffect _GlowEffect;
        private Dictionary<string, string> FDTableDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Both footing dictionaries are keyed by Component2D and have no initializer, so they are
        /// null until created. The footing-point list and the uniqueFootingTypes map below are also
        /// null at first.
        /// </summary>
        private Dictionary<Component2D, List<FootingPoint>> _FootingPointsDictionary;
        private Dictionary<Component2D, Dictionary<int, XYD>> _FootingHoleDictionary;
        private List<FootingPoint> _FootingPoints;
        private Dictionary<string, FootingPoint> uniqueFootingTypes;
        private bool _FOT_TableShown;
        private int dimMovement;
        private double _FootingOrdinateTableFontSize;
        private Point _FootingOrdinateTableMargin;
        private Point _FootingDetailTableMargin;
        private bool _FOT_Shown;
        private bool _DrawArrows;
        private double _FontSize;
        /// <summary>
        /// Dimension units start as Feet.
        /// </summary>
        private DimUnitType DimUnits = DimUnitType.Feet;
        private int MaxFOT_Columns;
        private bool _MarkingsShown;
        private bool _MLT_TableShown;
        private bool ProcessCompositeZone;
        /// <summary>
        /// Metric values get 2 digits and imperial values get 1.
        /// </summary>
        private int _metricDigits = 2;
        private int _imperialDigits = 1;
        private bool _ShowInches;
        private string _SelectedKey;
        private string _SelectedPoint;
        private Line _SelectedLine;
        /// <summary>
        /// Starts false; the explicit initializer matches the default.
        /// </summary>
        private bool M_Pressed = false;
        /// <summary>
        /// Starts as an empty list of Line shapes.
        /// </summary>
        private List<Line> _LineGroup = new List<Line>();
        private Button SelectedButton;
        private bool First3D;
        /// <summary>
        /// Static, so a single value is shared by every SitePlan3D instance; assigning it from one
        /// window changes what all the others see.
        /// </summary>
        private static MainWindow _MainWindow;

        private string _LibraryPath;
        /// <summary>
        /// An ObservableCollection raises CollectionChanged on each add, remove or replace, so any
        /// control bound to it refreshes.
        /// </summary>
        private ObservableCollection<ViewInformation> _viewList;
        private ViewInformation _CurrentViewInformation;
        /// <summary>
        /// No initializer, so it starts null, unlike TempUnderlayDictionary, which starts empty.
        /// </summary>
        private Dictionary<string, UnderlayData> _UnderlayDictionary;

        #endregion Declarations

        #region Layout
        /// <summary>
        /// These internal fields hold references to the window's controls; internal makes them
        /// reachable from other types in the same assembly.
        /// </summary>
        internal Grid MainGrid;
        internal Border SitePlan3DBorder;
        internal Grid SitePlan3DGrid;
        /// <summary>
        /// Row definitions whose height can be set at run time to show or hide a band of the
        /// layout.
        /// </summary>
        internal RowDefinition Row2D;
        internal RowDefinition Row3D;
        internal RowDefinition Row2DSiteControls;
        internal RowDefinition RowFootings;
        internal RowDefinition Row3DTelem;
        /// <summary>
        /// The SliderSwitch fields use a custom control type, so their behavior is defined by that
        /// type.
        /// </summary>
        internal SliderSwitch ModeSwitch2D;
        internal StackPanel Mode2DOptions;
        internal Button btnSave;
        /// <summary>
        /// A ToggleButton keeps a checked or unchecked state between clicks, unlike the plain
        /// Buttons around it.
        /// </summary>
        internal ToggleButton btnZoomWindow;
        internal Button btnZoomExtents;
        internal Border ZoomControls;
        /// <summary>
        /// A RepeatButton raises Click repeatedly while it is held down, so one long press on a
        /// zoom, pan, move or scale button acts many times.
        /// </summary>
        internal RepeatButton btnZoomIn;
        internal RepeatButton btnZoomOut;
        internal StackPanel PanControls;
        internal RepeatButton btnPanLeft;
        internal RepeatButton btnPanUp;
        internal RepeatButton btnPanDown;
        internal RepeatButton btnPanRight;
        internal StackPanel MoveComponentStack;
        internal Border MovementBorder;
        internal TextBox MovAmtTb;
        internal StackPanel MoveControls;
        internal RepeatButton btnMoveLeft;
        internal RepeatButton btnMoveUp;
        internal RepeatButton btnMoveDown;
        internal RepeatButton btnMoveRight;
        internal StackPanel RotationControlsStack;
        internal Border RotationControls;
        internal Button btnRotateComponentDegrees;
        internal TextBlock RotationDegrees;
        internal Button btnRotateComponentLeft;
        internal Button btnRotateComponentRight;
        internal ToggleButton ToggleGuidesBtn;
        internal ToggleButton ShowPostHeightBtn;
        internal StackPanel UnderlayButtonStack;
        /// <summary>
        /// Combo box for picking an underlay; the underlay buttons below it act on the window's
        /// underlay state.
        /// </summary>
        internal ComboBox UnderlaySelectionCb;
        internal Button ManageUnderlaysBtn;
        internal Button btnAddUnderlay2;
        internal StackPanel ActiveUnderlayControlsStack;
        internal Button BtnRemoveUnderlay;
        internal Button btnRotateUnderlayDegrees;
        internal TextBlock UnderlayRotationDegrees;
        internal Button btnRotLeftUnderlay;
        internal Button btnRotRightUnderlay;
        internal Border UnderlayMovementBorder;
        internal TextBox UnderlayMovAmtTb;
        internal Border UnderlayBorder;
        internal StackPanel MoveUnderlayStack;
        internal RepeatButton btnMoveUnderlayRight;
        internal RepeatButton btnMoveUnderlayDown;
        internal RepeatButton btnMoveUnderlayUp;
        internal RepeatButton btnMoveUnderlayLeft;
        internal Button UnderlayInformationBtn;
        internal Button btnSetUnderlayAxis;
        internal Button ResetUnderlayAxisBtn;
        internal Button ResetUnderlayMarginBtn;
        internal Button SaveUnderlayToDiskBtn;
        internal Border MarkingControls;
        internal SliderSwitch ModeSwitch3D;
        internal StackPanel Mode3DOptions;
        internal Button Save3DBtn;
        internal StackPanel PaperSize3DStack;
        /// <summary>
        /// Paper-size choices for the 3D view; the 2D and MOT paper-size combo boxes are separate
        /// controls.
        /// </summary>
        internal ComboBox PaperSize3DCb;
        internal Button btnZoomExtents3D;
        internal StackPanel ZoomInOutStack;
        internal RepeatButton btnZoomIn3D;
        internal RepeatButton btnZoomOut3D;
        internal RepeatButton btnRotateLeft3D;
        internal RepeatButton btnRotateRight3D;
        internal RepeatButton btnCameraUp;
        internal RepeatButton btnCameraDown;
        internal StackPanel PanControls3D;
        internal RepeatButton btnPanLeft3D;
        internal RepeatButton btnPanUp3D;
        internal RepeatButton btnPanDown3D;
        internal RepeatButton btnPanRight3D;
        internal StackPanel ShowUnderlay3DStack;
        internal Button ToggleUnderlay3DBtn;
        internal Button ShowExtents3DBtn;
        internal Button ShowDrawingCanvas3DBtn;
        internal Button ShowAllUZ3DBtn;
        internal Button ShowAllMarkings3DBtn;
        internal Button btnViewManager;
        internal Button btnSaveView;
        /// <summary>
        /// Lists views; the ViewInformation collection above is an ObservableCollection.
        /// </summary>
        internal ComboBox cmbViews;
        internal Border TextControls;
        internal StackPanel PaperSize2DStack;
        internal ComboBox PaperSize2DCb;
        internal Button CreateTextLabelsBtn;
        internal Button DeleteAllQuavivanTextLabelsBtn;
        internal Button btnAddTextBtn;
        internal Button DeleteAllTextLabelsBtn;
        internal Border CompontTextFontSizeBorder;
        internal TextBox CompTextFontSizeTb;
        internal Button UpdateAllPCTbFontSizeBtn;
        internal StackPanel MoveQuavivanTextStack;
        internal RepeatButton MoveAllTextLeft;
        internal RepeatButton MoveAllTextUp;
        internal RepeatButton MoveAllTextDown;
        internal RepeatButton MoveAllTextRight;
        internal StackPanel MoveTextBoxesStack;
        internal RepeatButton MoveAllTextBoxesLeft;
        internal RepeatButton MoveAllTextBoxesUp;
        internal RepeatButton MoveAllTextBoxesDown;
        internal RepeatButton MoveAllTextBoxesRight;
        internal StackPanel SoldBar;
        internal Label NotesLbl;
        internal ComboBox SoldNotesCb;
        internal Button btnAddUseZoneText;
        internal Button btnAddSlideText;
        internal Border SitePlanTextFontSizeBorder;
        internal TextBox SitePlanTextFontSizeTb;
        internal Button PrintAreaSep;
        internal ToggleButton btnTogglePrintArea;
        internal StackPanel SetPrintArea;
        internal Button btnAutoSizePrintArea;
        internal TextBox ZoomIncrement;
        internal RepeatButton ScaleSelectionBoxUp;
        internal RepeatButton ScaleSelectionBoxDown;
        internal StackPanel PrintAreaMoveControls;
        internal Border TranslateBorder;
        internal TextBox TranslateIncrement;
        internal RepeatButton MoveSelectionBoxLeft;
        internal RepeatButton MoveSelectionBoxUp;
        internal RepeatButton MoveSelectionBoxDown;
        internal RepeatButton MoveSelectionBoxRight;
        internal StackPanel FOTTableControls;
        internal Button btnToggleInches;
        internal StackPanel MOTPaperSize2DStack;
        internal ComboBox MOTPaperSize2DCb;
        internal ToggleButton ToggleMarkingsGeoBtn;
        internal ToggleButton btnHideCompositeZone1;
        internal StackPanel MOTControlsStack;
        internal Button RefreshMOTBtn;
        internal Border MOTLabelFontSizeBorder;
        internal TextBox MOTLabelFontSizeTb;
        internal RepeatButton MOT_FontSizeUp;
        internal RepeatButton MOT_FontSizeDown;
        internal Border MOTFontSizeBorder;
        internal TextBox MOTFontSizeTb;
        internal RepeatButton btnIncrease_MOT_TableFontSize;
        internal RepeatButton btnDecrease_MOT_TableFontSize;
        internal TextBox MOT_ColumnsTb;
        internal RepeatButton MOT_ColumnsUp;
        internal RepeatButton MOT_ColumnsDown;
        internal TextBox MOT_RowsTb;
        internal RepeatButton MOT_RowsUp;
        internal RepeatButton MOT_RowsDown;
        internal RepeatButton Move_MOT_TableLeft;
        internal RepeatButton Move_MOT_TableUp;
        internal RepeatButton Move_MOT_TableDown;
        internal RepeatButton Move_MOT_TableRight;
        internal StackPanel FT_Stack;
        internal RepeatButton MoveMountLocationsTableLeft;
        internal RepeatButton MoveMountLocationsTableUp;
        internal RepeatButton MoveMountLocationsTableDown;
        internal RepeatButton MoveMountLocationsTableRight;
        /// <summary>
        /// A CheckBox whose checked state can be read as a flag tying the two tables together.
        /// </summary>
        internal CheckBox Lock_MOT_MLT;
        internal ToggleButton btnToggleMOTPrintArea;
        internal StackPanel SetMOTPrintArea;
        internal Button btnAutoSizeMOTPrintArea;
        internal TextBox MOTZoomIncrement;
        internal RepeatButton ScaleMOTSelectionBoxUp;
        internal RepeatButton ScaleMOTSelectionBoxDown;
        internal StackPanel MOTPrintAreaMoveControls;
        internal Border TranslateMOTBorder;
        internal TextBox TranslateMOTIncrement;
        internal RepeatButton MoveMOTSelectionBoxLeft;
        internal RepeatButton MoveMOTSelectionBoxUp;
        internal RepeatButton MoveMOTSelectionBoxDown;
        internal RepeatButton MoveMOTSelectionBoxRight;
        internal Button ToggleDimensionsBtn;
        internal StackPanel Telem3DStack;
        internal StackPanel TelemHeaderStack;
        internal Button SetCameraDistBtn;
        internal Button SetCameraAngleBtn;
        internal Button SetCameraRotationBtn;
        internal Button SetCameraTargetXBtn;
        internal Button SetCameraTargetYBtn;
        internal Button SetCameraTargetZBtn;
        /// <summary>
        /// These text boxes show and edit camera values; each Set button above is paired with one
        /// of them.
        /// </summary>
        internal TextBox CameraTypeBox;
        internal TextBox CameraDistanceBox;
        internal TextBox CameraAngleBox;
        internal TextBox RotationAngleBox;
        internal TextBox TargetXBox;
        internal TextBox TargetZBox;
        internal TextBox TargetYBox;
        internal TextBox X1Y1Z1TB;
        internal TextBox X2Y2Z2TB;
        internal Button CreateCrosshairBtn;
        internal Button CreateLineBtn;
        internal Button SaveSitePlan3DRender;
        internal ColumnDefinition DrawingCanvasColumn;
        internal StackPanel Preliminary2DButtonStack;
        internal Button ShowFootingsBtn;
        internal Button ToggleDevMarkingsBtn;
        internal Button ResetAndCloseBtn;
        internal SliderSwitch MoveStructuresSwitch2D;
        internal SliderSwitch ZEUnderlaySwitch2D;
        internal Expander InstructionsExp;
        internal Expander DrawingCanvasExp;
        internal ToggleButton DrawingCanvasBtn;
        internal ToggleButton TextToolBtn;
        internal ToggleButton RectangleToolBtn;
        internal ToggleButton EllipseToolBtn;
        internal Expander RectangleSizeExp;
        internal TextBox RectWidthTb;
        internal TextBox RectLengthTb;
        internal Button BtnResetRect;
        internal ToggleButton PolygonToolBtn;
        internal TextBox PolyCountTb;
        internal ToggleButton LineToolBtn;
        internal ToggleButton ArcToolBtn;
        internal ToggleButton Arc3ToolBtn;
        internal ToggleButton MoveToolBtn;
        internal ToggleButton MeasureToolBtn;
        internal Button DeleteAllPolygonsBtn;
        internal ToggleButton SelectionToolBtn;
        internal TextBox MoveIncrementTb;
        internal StackPanel MovePolyStack;
        internal RepeatButton btnPanPolyRight;
        internal RepeatButton btnPanPolyDown;
        internal RepeatButton btnPanPolyUp;
        internal RepeatButton btnPanPolyLeft;
        internal Button ShowAllLinesInLineGroupBtn;
        internal Button AddAllLinesToLineGroupBtn;
        internal Button AddLineToLineGroupBtn;
        internal Button RemoveLineFromLineGroupBtn;
        internal Button RemoveAllLinesFromLineGroupBtn;
        internal Button ConvertLineGroupToPolygonBtn;
        internal Expander DimensionExp;
        internal StackPanel DimStack;
        internal TextBox X1Y1_2D;
        internal TextBox X2Y2_2D;
        internal Button CreateDimBtn;
        internal TextBox DistanceTb;
        internal Button GetDistanceBtn;
        internal StackPanel DevTools2D1;
        internal TextBox XY_2D;
        internal Button Create2DCrosshairBtn;
        internal Button Delete2DCrosshairsBtn;
        internal StackPanel DimensionBar;
        internal Button CreateAlignedHDimBtn;
        internal Button CreateAlignedVDimBtn;
        internal Button CreateAlignedVertHorizDimBtn;
        internal Button CreateDimensionBtn;
        internal Button CreateDimensionPromptsBtn;
        internal Border LeaderDistanceBorder;
        internal TextBox LeaderLengthTb;
        internal Button DeleteAllDimensionsBtn;
        internal Expander LeaderArrowsExp;
        internal StackPanel LeaderArrowMainStack;
        internal Button btnClearAllLeaders;
        internal Button btnResetLeaders;
        internal Button btnSetLeaders;
        internal Image LeaderArrowLengthImage;
        internal TextBox LeaderArrowLength;
        internal RepeatButton btnIncreaseLeaderArrowLength;
        internal RepeatButton btnDecreaseLeaderArrowLength;
        internal Image LeaderArrowWidthImage;
        internal TextBox LeaderArrowWidth;
        internal RepeatButton btnIncreaseLeaderArrowWidth;
        internal RepeatButton btnDecreaseLeaderArrowWidth;
        internal Image LeaderArrowThicknessImage;
        internal TextBox LeaderArrowThickness;
        internal RepeatButton btnIncreaseLeaderArrowThickness;
        internal RepeatButton btnDecreaseLeaderArrowThickness;
        internal Image LeaderThicknessImage;
        internal TextBox LeaderThickness;
        internal RepeatButton btnIncreaseLeaderThickness;
        internal RepeatButton btnDecreaseLeaderThickness;
        /// <summary>
        /// A preview canvas holding three Line shapes: two arrowhead lines and one shaft line.
        /// </summary>
        internal Canvas ArrowPreviewCanvas;
        internal Line ArrowheadLine1;
        internal Line ArrowheadLine2;
        internal Line ArrowLine;
        /// <summary>
        /// The 2D view sits in this ScrollViewer, and the hosting grid holds the underlay canvas,
        /// the 2D panel, the drawing canvas and the selection borders.
        /// </summary>
        internal ScrollViewer SitePlan2DScroller;
        internal Grid SitePlan2DHostingGrid;
        internal Canvas UnderlayCanvas;
        internal PanelControl2D SitePlan2D;
        internal Canvas DrawingCanvas;
        /// <summary>
        /// Three separate selection borders: one for 2D, one for 3D and one for MOT. Each can be
        /// positioned and sized independently.
        /// </summary>
        internal Border SelectionBorder;
        internal Border SelectionBorder3D;
        internal Border MOTSelectionBorder;
        internal Grid SitePlan3DHostingGrid;
        /// <summary>
        /// Host for the 3D scene, placed in its own grid apart from the 2D hosting grid.
        /// </summary>
        internal SiteViewport3D SitePlanViewport3D;
        internal Label PassthroughLabel;
        internal Border Telemetry2D;
        /// <summary>
        /// Labels that show position and zoom readouts.
        /// </summary>
        internal Label XPos;
        internal Label YPos;
        internal Label ZoomAmt;
        internal StackPanel AreaSamplesStack;
        internal Label AreaLbl;
        internal StackPanel SamplesStack;
        internal TextBox SamplesTb;
        internal Button RefreshAreaEstimateBtn1;
        internal Button RefreshAreaEstimateBtn;
        internal ToggleButton btnShowCompositeZone;
        internal ToggleButton btnHideCompositeZone;
        /// <summary>
        /// Text input for a snap radius, next to the switch that turns snapping on and off.
        /// </summary>
        internal TextBox SnapRadiusTb;
        internal SliderSwitch SnapSwitch;
        internal StackPanel FootingSnapStack;
        internal SliderSwitch FootingSnapSwitch;
        internal TextBox ActiveToolTb;
        internal TextBox ActiveToolInstructionsTb;
        internal TextBox UtilityMsgTb;
        /// <summary>
        /// A border and text box that can show a wait message over the layout.
        /// </summary>
        internal Border WaitBorder;
        internal TextBox WaitTb;
        #endregion Layout
    }
}
