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
        private ModelVisual3D _Underlay3D;
        private bool _RequiresSelectionBoxUpdate = false;
        private bool _RequiresMOTSelectionBoxUpdate = false;
        /// <summary>
        /// No initializer, so false until set.
        /// </summary>
        private bool HasDuplicateGuids;
        private bool _OutputMode;

        private bool _LineDimensionedMenuItem = false;
        private bool CreateDimButtonPressed;
        private bool CreateAlignedHDimButtonPressed;
        private bool CreateAlignedVDimButtonPressed;
        private bool PaperSize2DCbSCAssigned;
        private bool MOTPaperSize2DCbSCAssigned;
        /// <summary>
        /// Keyed by string, so a second Add with the same key throws ArgumentException. Use the
        /// indexer or TryGetValue when a key may repeat.
        /// </summary>
        private Dictionary<string, UnderlayData> TempUnderlayDictionary = new Dictionary<string, UnderlayData>();
        /// <summary>
        /// Starts true: a freshly opened plan counts as saved until something changes it.
        /// </summary>
        private bool _SitePlanSaved=true;
        private bool _IsOutputDocument;
        private readonly Tools2D.Tool[] _tools;

        /// <summary>
        /// A const fraction below 1. Applied twice it gives 0.95 × 0.95 = 0.9025.
        /// </summary>
        private const double _zoomFactor3D = 0.95;

        private bool _ZoomToUnderlay;

        /// <summary>
        /// new double() and new int() are 0, so these start at zero and not at a usable size or
        /// count.
        /// </summary>
        private double _MOT_FontSize = new double();
        private double _MOT_LabelFontSize = new double();
        private int _MOT_Columns = new int();
        private int _MOT_Rows = new int();

        /// <summary>
        /// new Point() is (0,0): the table margins start with no offset.
        /// </summary>
        private Point _MountOrdinateTableMargin = new Point();
        private Point _MountDetailTableMargin = new Point();

        /// <summary>
        /// new Thickness() has all four sides at 0.
        /// </summary>
        private Thickness _MOT_Margin = new Thickness();
        private Thickness _MLT_Margin = new Thickness();

        private bool ShowTextLabels=false;
        /// <summary>
        /// Default and current font sizes both start at 24, which lies inside the 5–56 range below.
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
        private bool isDragging = false;
        private Point initialMousePosition;
        private Point initialComponentPosition;
        private bool DoNotUnSelect;

        /// <summary>
        /// Default shape sizes for the drawing tools, all 50 units.
        /// </summary>
        private double _EllipseWidth = 50;
        private double _EllipseHeight = 50;
        private double _RectangleWidth = 50;
        private double _RectangleHeight = 50;
        private double _LineLength = 50;

        private bool _addText;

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
        private int _addedElementIndex;
        private bool _displayBubbles;

        /// <summary>
        /// Leader defaults. The 2 and 3 thickness defaults sit inside their 2–15 min/max ranges
        /// below.
        /// </summary>
        private double _Default_ArrowYOffset = 10;
        private double _Default_ArrowXOffset = 10;
        private double _Default_LeaderArrowThickness = 2;
        private double _Default_LeaderThickness = 3;
        /// <summary>
        /// Each min/max pair bounds a leader setting. Length runs 5–50, width 10–40, arrow
        /// thickness 2–15 and line thickness 2–15.
        /// </summary>
        private double _Min_LeaderArrowLength = 5;
        private double _Max_LeaderArrowLength = 50;
        private double _Min_LeaderArrowWidth = 10;
        private double _Max_LeaderArrowWidth = 40;
        private double _Min_LeaderArrowThickness = 2;
        private double _Max_LeaderArrowThickness = 15;
        private double _Min_LeaderThickness = 2;
        private double _Max_LeaderThickness = 15;
        private double _LeaderOffsetDistance = 40;
        private bool _MiddleButtonDown;
        /// <summary>
        /// The move step is 5 units and the scale step 0.1. A minimum print area is 500 × 500
        /// units.
        /// </summary>
        private double _MoveIncrement = 5;
        private double _ScaleIncrement = 0.1;
        private double _minPrintAreaWidth = 500;
        private double _minPrintAreaHeight = 500;

        /// <summary>
        /// A separate set of steps and minimums from the plain print area above. Changing one set
        /// does not change the other.
        /// </summary>
        private double _MOTMoveIncrement = 5;
        private double _MOTScaleIncrement = 0.1;
        private double _minMOTPrintAreaWidth = 500;
        private double _minMOTPrintAreaHeight = 500;

        /// <summary>
        /// new Size() is 0 × 0 until an output size is assigned.
        /// </summary>
        private Size _OutputImageSize = new Size();
        private Size _OutputMOTImageSize = new Size();
        private bool _MoveUnderlay;
        private bool SaidIt;

        /// <summary>
        /// The dimension font starts at 24, the same as its maximum, while its default is 12. A
        /// reset to the default therefore halves the size.
        /// </summary>
        private double DefaultDimFontSize = 12;
        private double DimFontSize = 24;
        private double MinDimFontSize = 5;
        private double MaxDimFontSize = 24;
        /// <summary>
        /// The text font starts at its default of 36, inside the 5–56 range.
        /// </summary>
        private double DefaultTxtFontSize = 36;
        private double TxtFontSize = 36;
        private double MinTxtFontSize = 5;
        private double MaxTxtFontSize = 56;
        private double FixedScaleAmount = .1;
        /// <summary>
        /// Minimum horizontal and vertical distances, 30 and 20 units.
        /// </summary>
        private double MinimumHDistance = 30;
        private double MinimumVDistance = 20;
        private int _MLT_Items_Count;
        private int ZoomedTimes;
        /// <summary>
        /// Keyed by string, so each key maps to exactly one Line. Adding a key that is already
        /// present throws.
        /// </summary>
        private Dictionary<string, Line> LineDictionary = new Dictionary<string, Line>();
        /// <summary>
        /// WPF shapes do not override Equals, so these maps are keyed by object reference. Each
        /// shape instance tracks its own last mouse position. A shape that is removed without
        /// removing its entry stays referenced here.
        /// </summary>
        private Dictionary<System.Windows.Shapes.Polygon, Point> previousMousePositions = new Dictionary<System.Windows.Shapes.Polygon, Point>();
        private Dictionary<Path, Point> previousMousePositionsPath = new Dictionary<Path, Point>();
        private Dictionary<Ellipse, Point> previousMousePositionsEllipse = new Dictionary<Ellipse, Point>();
        /// <summary>
        /// Each string key holds a list of XElements. Entries are created per key, not per element.
        /// </summary>
        private Dictionary<string, List<XElement>> _quavivanTBDictionary = new Dictionary<string, List<XElement>>();
        private Dictionary<string, List<XElement>> _TBDictionary = new Dictionary<string, List<XElement>>();
        private Dictionary<string, Site3DStructure> _StructureDictionary = new Dictionary<string, Site3DStructure>();
        /// <summary>
        /// No initializer, so null until assigned. Guard against null before enumerating.
        /// </summary>
        private List<TopViewSiteComponent> _topViewSiteComponents;
        private List<UIElement> _DrawingCanvasElements = new List<UIElement>();
        private List<XElement> _DrawingCanvasXElements = new List<XElement>();
        private List<string> _ActiveItemColorList = new List<string>();
        private ADACountsType _SP_ADA_Counts;
        private bool _SetUnderlayAxis;
        private bool _ShowDims;
        private double _UnderlayCrosshairDiameter;
        private StructureProperties _StructProperties;
        private bool _LargeArc;
        private SweepDirection Arc1SweepDir;
        private SweepDirection Arc2SweepDir;
        private Point start;
        private Point secondPoint;
        private Point temp;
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
        /// Created empty, so it can be enumerated safely before anything is selected.
        /// </summary>
        private List<UIElement> _SelectedItems = new List<UIElement>();
        /// <summary>
        /// Null until assigned, unlike _SelectedItems above. Check for null before reading it.
        /// </summary>
        private Dictionary<Guid, Site3DStructure> _SelectedStructures;
        private DropShadowEffect _GlowEffect;
        private Dictionary<string, string> FDTableDictionary = new Dictionary<string, string>();
        private bool _FOT_TableShown;
        private bool _FOT_Shown;
        private bool _DrawArrows;
        /// <summary>
        /// Dimension units start in feet.
        /// </summary>
        private DimUnitType DimUnits = DimUnitType.Feet;
        private bool _MarkingsShown;
        private bool _MLT_TableShown;
        private bool ProcessCompositeZone;
        /// <summary>
        /// Metric values use 2 digits and imperial values use 1 digit.
        /// </summary>
        private int _metricDigits = 2;
        private int _imperialDigits = 1;
        private bool _ShowInches;
        private Line _SelectedLine;
        private bool M_Pressed = false;
        /// <summary>
        /// Created empty, so an empty group is the starting state.
        /// </summary>
        private List<Line> _LineGroup = new List<Line>();
        private Button SelectedButton;
        /// <summary>
        /// static, so one reference is shared by every SitePlan3D instance, including an
        /// output-mode copy.
        /// </summary>
        private static MainWindow _MainWindow;

        private string _LibraryPath;
        private ObservableCollection<ViewInformation> _viewList;
        private ViewInformation _CurrentViewInformation;
        private Dictionary<string, UnderlayData> _UnderlayDictionary;

        #endregion Declarations

        #region Layout
        #endregion Layout
    }
}
