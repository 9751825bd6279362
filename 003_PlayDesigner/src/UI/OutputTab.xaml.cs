/*
 * Holds the state of an output tab: zoom settings, text and leader annotation drawing, the
 * dimension tool, mount ordinate tables, footing points and the print area. Most public properties
 * read or write a backing field directly, with no checks. The print area properties go straight to
 * the SelectionBorder element, so the border itself holds the print area's size and position. Main
 * looks up the parent MainWindow the first time it is read and caches it, and
 * LevelDisplayComponents recomputes height bounds whenever it is assigned. The DesignTab
 * constructor stores the design tab and its display data only when the tab passed in is non-null.
 */
using GraphicsHelper;
using HelixToolkit.Wpf;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using StringHelper;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using IoPath = System.IO.Path;
using Path = System.Windows.Shapes.Path;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Ellipse = System.Windows.Shapes.Ellipse;
using Line = System.Windows.Shapes.Line;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using Vector = System.Windows.Vector;
using Transform = System.Windows.Media.Transform;

namespace PlayDesigner.UI {
	public partial class OutputTab : TabItem {
		/// <summary>
		/// Folder holding the running assembly, worked out once when the tab is created.
		/// </summary>
		private readonly string _applicationPath = IoPath.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		private readonly ObservableCollection<ViewInformation> _viewList = new ObservableCollection<ViewInformation>();
		private readonly Tools2D.Tool[] _tools;
		private readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();

		/// <summary>
		/// Groups component Guids under an integer key, with one list per key.
		/// </summary>
		private Dictionary<int, List<Guid>> _levels = new Dictionary<int, List<Guid>>();
		private Button SelectedButton = null;
		private bool _Debug = false;
		private bool _ShowInches = false;

		/// <summary>
		/// Zoom multiplier starting at 1.05, so each zoom step scales the view by 5 percent, for
		/// example 100 to 105. It is readable and writable through ZoomFactor.
		/// </summary>
		private double _ZoomFactor = 1.05;
		private const double _zoomFactor3D = 0.85;
		/// <summary>
		/// These bounds are readonly and are exposed only through MinZoomFactor and MaxZoomFactor,
		/// so only a constructor can set them.
		/// </summary>
		private readonly double _minZoomFactor;
		private readonly double _maxZoomFactor;
		private ColorScheme _colorScheme = new ColorScheme();
		private Border _textBorder;
		private TextBox _tbMove;
		/// <summary>
		/// The text and leader flags below record which mouse-driven annotation action is in
		/// progress, and the Point fields hold the clicked corners and leader vertices.
		/// </summary>
		private bool _addText = false;
		private Point _textFirstPoint = new Point(0, 0);
		private Point _textSecondPoint = new Point(0, 0);

		private Point _leaderFirstPoint = new Point(0, 0);
		private Point _leaderSecondPoint = new Point(0, 0);
		private QuavivanTextBox _leaderTextBox;
		private Point _leaderPoint1 = new Point(0, 0);
		private Point _leaderPoint2 = new Point(0, 0);
		private Point _leaderPoint3 = new Point(0, 0);
		private Point _leaderPoint4 = new Point(0, 0);

		private OutputType _outputTabType;
		private bool _textIsRunning = false;
		private bool _textMoveActive = false;
		private bool _textResizeActive = false;
		private bool _addLeaderActive = false;
		private Path _leaderPath = new Path();
		private Path _leaderPath2 = new Path();
		private int _addedElementIndex = 0;

		private bool _displayBubbles = false;

		private List<Guid> _levelDisplayComponents = new List<Guid>();
		/// <summary>
		/// A value of -1 in both level bounds is the starting state, meaning no upper or lower
		/// level has been chosen yet.
		/// </summary>
		private int _upperLevel = -1;
		private int _lowerLevel = -1;

		private bool _SetPrintArea = true;

		MainWindow _main;
		private OutputType _oType;
		private MainWindow _MainWindow;
		private List<UIElement> _SelectedItems = new List<UIElement>();
		private Canvas _SelectedImage = new Canvas();
		private DropShadowEffect _DropShadowEffect = new DropShadowEffect();
		private DropShadowEffect _GlowEffect = new DropShadowEffect();
		private bool _LeftShiftDown = false;
		private bool _MiddleButtonDown = false;
		private bool _MOT_TableShown = false;

		private int _MOT_Columns = 1;
		private int _MOT_Rows = 1;
		private int dimMovement = 5;
		private double _MountOrdinateTableFontSize = 7d;
		/// <summary>
		/// Screen positions for the mount ordinate table and the mount detail table, with the
		/// detail table 130 units above the ordinate table.
		/// </summary>
		private Point _MountOrdinateTableMargin = new Point(5300, 4800);
		private Point _MountDetailTableMargin = new Point(5300, 4670);
		private bool _MOT_Shown = false;
		private bool _DrawArrows = false;
		private double _FontSize = 10.0;
		private DimUnitType DimUnits = DimUnitType.Inches;
		private PenLineCap CurrentPenLineCap = PenLineCap.Round;
		private double _SketchScale = 1;
		private double _defaultFontSize = 6;
		private double _currentFontSize = 6;
		private double _currentDimFontSize = 10.0;
		private double _MinFontSize = 4.0;
		private double _MaxFontSize = 99.0;
		private int _MinDimFontSize = 10;
		private int _MaxDimFontSize = 99;
		private double _englishMetricScale = 0;

		/// <summary>
		/// Min and max pairs give the allowed range for each leader arrow setting. The _Default_
		/// values are what those settings reset to, and the current arrow offsets start below those
		/// defaults, at 4 and 1.33 against 6 and 2.
		/// </summary>
		private double _Min_LeaderArrowLength = 4.0;
		private double _Max_LeaderArrowLength = 10.0;
		private double _Min_LeaderArrowWidth = 1.33;
		private double _Max_LeaderArrowWidth = 10.0;
		private double _Min_LeaderArrowThickness = 0.8;
		private double _Max_LeaderArrowThickness = 5.0;
		private double _Min_LeaderThickness = 0.6;
		private double _Max_LeaderThickness = 5.0;
		private double _ArrowYOffset = 4d;
		private double _ArrowXOffset = 1.33;
		private double _LeaderArrowThickness = 0.65;
		private double _LeaderThickness = 0.5;
		private double _Default_ArrowYOffset = 6;
		private double _Default_ArrowXOffset = 2;
		private double _Default_LeaderArrowThickness = 0.65;
		private double _Default_LeaderThickness = 0.50;

		private int _metricDigits = 5;
		private int _imperialDigits = 5;

		private List<Canvas> _InsertedImagesList = new List<Canvas>();

		private bool _DimToolActive = false;
		private bool _FontLeaderLockActive = true;
		private Canvas _UnderlayImage = new Canvas();
		private Canvas _DimCanvas = new Canvas();

		private MenuItem _setleaderItem = new MenuItem();

		private string _SupportPath = string.Empty;
		private string _LibraryPath = string.Empty;
		/// <summary>
		/// Passes values straight through with no range check, so zero or negative row and column
		/// counts are accepted.
		/// </summary>
		public int MOT_Columns { get { return _MOT_Columns; } set { _MOT_Columns = value; } }
		public int MOT_Rows { get { return _MOT_Rows; } set { _MOT_Rows = value; } }
		Point Pt1 = new Point(0d, 0d);
		Point Pt2 = new Point(0d, 0d);
		Point Pt1m = new Point(0d, 0d);
		Point Pt2m = new Point(0d, 0d);
		bool Pt1Pressed = false;
		/// <summary>
		/// Working coordinates and marker lines for the measuring tool, separate from the text and
		/// leader points above.
		/// </summary>
		double x1 = 0;
		double y1 = 0;
		double x2 = 0;
		double y2 = 0;
		Point OriginalPosition = new Point(0d, 0d);
		Line MeasurementLine = new Line();
		Line StartingPoint = new Line();
		Line EndingPoint = new Line();
		Path _Hline = new Path();
		Path _Vline = new Path();
		Path _MHline = new Path();
		Path _MVline = new Path();
		Path _VectorLine = new Path();

		private double _ViewCanvasWidth = 0;
		private double _ViewCanvasHeight = 0;
		private bool _CanMeasure = false;
		private double _MoveIncrement = 10.0;
		/// <summary>
		/// The getter rounds with Math.Round, which uses banker's rounding, so 973.4 reads as 973
		/// and 972.5 as 972. The setter stores the unrounded value, so a value read back can differ
		/// from what was written.
		/// </summary>
		public double PrintArea_Width { get { return Math.Round(this.SelectionBorder.Width, 0); } set { this.SelectionBorder.Width = value; } }
		public double PrintArea_Height { get { return Math.Round(this.SelectionBorder.Height, 0); } set { this.SelectionBorder.Height = value; } }
		/// <summary>
		/// Reads and writes the border's margin, so this one value moves the print area.
		/// </summary>
		public Thickness PrintArea_Margin { get { return this.SelectionBorder.Margin; } set { this.SelectionBorder.Margin = value; } }

		public Dictionary<string, OutputTabSettings> OutputSettingsList { get { return _OutputSettings; } set { _OutputSettings = value; } }
		public bool DimToolActive { get { return _DimToolActive; } set { _DimToolActive = value; } }

		public double EnglishMetricScale { get { return _englishMetricScale; } set { _englishMetricScale = value; } }

		/// <summary>
		/// Looks up the parent MainWindow on first read and keeps it. If no parent is found, the
		/// field stays null and the lookup is tried again on the next read.
		/// </summary>
		public MainWindow Main {
			get {
				if (_main == null) { _main = Utilities.Utilities.FindParent<MainWindow>(this); }
				return _main;
			}
		}

		/// <summary>
		/// Keyed by component, so two separate Component2D instances keep separate footing lists.
		/// </summary>
		public Dictionary<Component2D, List<FootingPoint>> FootingPointsDictionary { get { return _FootingPointsDictionary; } set { _FootingPointsDictionary = value; } }

		public Rect ZoomWindowRect { get; set; }

		/// <summary>
		/// Smallest print area allowed, 244 by 141.
		/// </summary>
		private double _minPrintAreaWidth = 244;
		private double _minPrintAreaHeight = 141;
		private double _ScaleIncrement = 10.0;
		/// <summary>
		/// The default output image size matches the default print area, 973 by 664.
		/// </summary>
		private Size _OutputImageSize = new Size(973.0, 664.0);
		private double _PrintAreaWidth = 973.0;
		private double _PrintAreaHeight = 664.0;
		private string _headertext = string.Empty;
		private string _topviewNum = string.Empty;
		private string _Level = "0";
		private string _ModifiedHeader = string.Empty;
		/// <summary>
		/// Upper limit on the number of footing table columns.
		/// </summary>
		private int MaxFOT_Columns = 8;
		private bool _MarkingsShown = false;
		private List<FootingPoint> _FootingPointsList = new List<FootingPoint>();
		private List<FootingPoint> _FootingPoints = new List<FootingPoint>();
		/// <summary>
		/// Keyed by a string, so footing points that share a key collapse into a single entry.
		/// </summary>
		private Dictionary<string, FootingPoint> uniqueFootingTypes = new Dictionary<string, FootingPoint>();

		public double UnderlayScaleFactor { get; set; }
		private Dictionary<Component2D, List<FootingPoint>> _FootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
		private Dictionary<string, OutputTabSettings> _OutputSettings = new Dictionary<string, OutputTabSettings>();
		private ADACountsType _ADA_Counts = new ADACountsType();
		public double ZoomFactor { get { return _ZoomFactor; } set { _ZoomFactor = value; } }
		private Point _DragPoint = new Point(0d, 0d);
		public Guid ID { get; set; }

		private bool _ShowingASTM = false;
		private bool _ShowingCSA = false;
		private bool _ShowGuide = false;
		public double CurrentZoomFactor { get; private set; }
		public OutputType OutputTabType { get { return _outputTabType; } }
		public double MaxZoomFactor { get { return _maxZoomFactor; } }

		public double CurrentFontSize { get { return _currentFontSize; } set { _currentFontSize = value; } }

		public double MinZoomFactor { get { return _minZoomFactor; } }
		public bool DisplayBubbles { get { return _displayBubbles; } set { _displayBubbles = value; } }

		/// <summary>
		/// The setter calls GetHeightBounds on every assignment, even when the same list is
		/// assigned again. The getter hands out the live list, so adding or removing items in place
		/// does not recompute the bounds.
		/// </summary>
		public List<Guid> LevelDisplayComponents {
			get {
				return _levelDisplayComponents;
			}
			set {
				_levelDisplayComponents = value;
				GetHeightBounds();
			}
		}

		private DesignTab _DesignTab = null;
		public DesignTab DesignTab { get { return _DesignTab; } }
		private Dictionary<String, String> FDTableDictionary = new Dictionary<String, String>();
		private DisplayHWClass ActiveDisp;

		/// <summary>
		/// Leaves _DesignTab and ActiveDisp null, so DesignTab returns null for a tab built this
		/// way.
		/// </summary>
		public OutputTab() {
		}

		/// <summary>
		/// With a null argument, nothing is assigned and no exception is thrown. Otherwise the
		/// design tab is passed to its own GetDisplayData, and the result becomes the active
		/// display data.
		/// </summary>
		public OutputTab(DesignTab dt) {
			if (dt != null) {
				_DesignTab = dt;
				ActiveDisp = dt.GetDisplayData(dt);
			}
		}
	}
}
