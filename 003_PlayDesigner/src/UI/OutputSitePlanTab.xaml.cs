/*
 * Sets up a WPF tab that shows a site plan for one structure, along with the drawing, zoom and
 * tool state its view works with. The constructor must run first: it stores the main window and
 * structure properties, builds the tool set and zoom limits, copies saved shapes from the
 * TopViewSiteInformation singleton onto DrawingCanvas, and copies header text values from the
 * structure properties. When the tab loads, the handler redraws the composite zone, zooms to
 * extents again and sets the underlay buttons from whether UnderlayImage has a source. The
 * underlay visibility check runs both at construction and at load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using PlayDesigner.Data_Structures;
using PlayDesigner.Tools2D;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class OutputSitePlanTab : TabItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps each component to its footing points and wraps _FootingPointsDictionary, which
        /// starts empty. The setter replaces the whole reference, so callers holding the old
        /// dictionary keep the old instance.
        /// </summary>
        public Dictionary<Component2D, List<FootingPoint>> FootingPointsDictionary
        {
            get { return _FootingPointsDictionary; }
            set { _FootingPointsDictionary = value; }
        }
        /// <summary>
        /// Filled once in the constructor. Index 0 holds the pointer tool, which becomes
        /// DesignPanel.CurrentTool, so reordering the array changes the starting tool.
        /// </summary>
        readonly Tool[] _tools;

        public bool LeftShiftButtonPressed { get; set; }
        public double UnderlayScaleFactor { get; set; }
        public Point UnderlayAxis { get; set; }
        public double UnderlayRotation { get; set; }

        /// <summary>
        /// Assigned at the end of the constructor from the structure properties; the age range,
        /// system type and mounting type are stored as their ToString text.
        /// </summary>
        public string _kcdModelNumber { get; set; }
        public string _kcdHeaderName { get; set; }
        public string _kcdAgeRange { get; set; }
        public string _kcdDrawnBy { get; set; }
        public string _kcdType { get; set; }
        public string _kcdMountingType { get; set; }

        public bool Viewing3D { get; set; }
        /// <summary>
        /// The private setter means only this class can change the flag.
        /// </summary>
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Readonly limits assigned only in the constructor: 0.2 and 3.522.
        /// </summary>
        readonly double _minZoomFactor;
        readonly double _maxZoomFactor;
        /// <summary>
        /// ZoomFactor is set to 1.05 in the constructor and CurrentZoomFactor starts at 1, that is,
        /// unzoomed.
        /// </summary>
        public double ZoomFactor { get; set; }
        public double CurrentZoomFactor { get; private set; }

        /// <summary>
        /// Write-only switch. True collapses the separator and Next button and also minimizes the
        /// main window. False shows both again but does not change the window state.
        /// </summary>
        public bool DisableNextButton
        {
            set
            {
                if (value) {
                    this.SeperatorLine.Visibility = Visibility.Collapsed;
                    this.btnNext.Visibility = Visibility.Collapsed;
                    // Relies on _MainWindow, which the constructor assigns.
                    _MainWindow.WindowState = System.Windows.WindowState.Minimized;
                } else {
                    this.SeperatorLine.Visibility = Visibility.Visible;
                    this.btnNext.Visibility = Visibility.Visible;
                }
            }
        }

        public double MaxZoomFactor
        {
            get { return _maxZoomFactor; }
        }

        public double MinZoomFactor
        {
            get { return _minZoomFactor; }
        }

        /// <summary>
        /// Delegates to the design panel, so selection state lives there and not in this tab.
        /// </summary>
        public bool IsComponentSelected
        {
            get { return DesignPanel.IsComponentSelected; }
        }

        /// <summary>
        /// Exposes the readonly _viewList; the collection reference never changes, so bindings to
        /// it stay attached.
        /// </summary>
        public ObservableCollection<ViewInformation> ViewList
        {
            get { return _viewList; }
        }

        public LockState DesignLock { get; set; }
        public StructureProperties StructProperties
        {
            get { return _StructProperties; }
            set { _StructProperties = value; }
        }

        bool _ShowInsertionPoints = false;
        /// <summary>
        /// Folder that holds the executing assembly, taken once when the object is created.
        /// </summary>
        readonly string _applicationPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        readonly ObservableCollection<ViewInformation> _viewList = new ObservableCollection<ViewInformation>();
        readonly Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();
        SweepDirection _SweepDir = SweepDirection.Clockwise;
        /// <summary>
        /// Starts false and the constructor does not change it before reading it, so at
        /// construction btnNext is made visible.
        /// </summary>
        bool _disableNextButton = false;
        StructureProperties _StructProperties = null;
        string _LibraryPath = String.Empty;
        /// <summary>
        /// Initial rotation step of 15, copied into the RotationDegrees text box by the
        /// constructor.
        /// </summary>
        double _rotationDegrees = 15;
        MainWindow _MainWindow;

        double _RectangleWidth = 0;
        double _RectangleHeight = 0;
        double _EllipseWidth = 0;
        double _EllipseHeight = 0;
        Point start = new Point();
        Point startPoint = new Point();
        Point endPoint = new Point();
        Point temp = new Point();
        int polycount = 0;
        bool startpressed = false;
        bool _LeftShiftDown = false;
        bool _LeftCTRLDown = false;
        bool _MovePoly = false;
        bool _MeasurePoly = false;
        bool _panDC = false;
        PointCollection PolygonPoints = new PointCollection();
        List<UIElement> _SelectedItems = new List<UIElement>();
        /// <summary>
        /// A drop shadow with zero depth draws an even halo around an element instead of an offset
        /// shadow.
        /// </summary>
        DropShadowEffect _GlowEffect = new DropShadowEffect { ShadowDepth = 0, Color = Colors.DeepSkyBlue, BlurRadius = 2, Opacity = 1, RenderingBias = RenderingBias.Performance };
        Dictionary<string, string> FDTableDictionary = new Dictionary<string, string>();
        Dictionary<Component2D, List<FootingPoint>> _FootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
        List<FootingPoint> _FootingPointsList = new List<FootingPoint>();
        List<FootingPoint> _FootingPoints = new List<FootingPoint>();
        Dictionary<string, FootingPoint> uniqueFootingTypes = new Dictionary<string, FootingPoint>();
        bool _FOT_TableShown = false;
        int dimMovement = 5;
        double _FootingOrdinateTableFontSize = 7;
        /// <summary>
        /// Fixed canvas positions for the footing ordinate table (5300, 4800) and, 130 units
        /// higher, the footing detail table (5300, 4670).
        /// </summary>
        Point _FootingOrdinateTableMargin = new Point(5300, 4800);
        Point _FootingDetailTableMargin = new Point(5300, 4670);
        bool _FOT_Shown = false;
        bool _DrawArrows;
        double _FontSize = 10;
        DimUnitType DimUnits = DimUnitType.Metric;
        PenLineCap CurrentPenLineCap = PenLineCap.Round;
        double _SketchScale = 1;
        int MaxFOT_Columns = 6;
        bool _MarkingsShown;
        int _metricDigits = 5;
        int _imperialDigits = 5;
        List<Line> InsertionPointLines = new List<Line>();

        public OutputSitePlanTab(MainWindow mw, StructureProperties structProperties, string LibraryPath)
        {
            // Must come first because every following line uses elements named in the XAML.
            InitializeComponent();
            _MainWindow = mw;
            _StructProperties = structProperties;
            PolyControls.Visibility = Visibility.Visible;
            DesignLock = LockState.Unlocked;
            RotationDegrees.Text = _rotationDegrees.ToString();
            _LibraryPath = LibraryPath;
            // All five tools are created up front and reused; switching tools swaps
            // DesignPanel.CurrentTool between these instances.
            _tools = new Tool[] { new ToolPointerPSP(), new ToolPan(), new ToolZoomWindow(), new ToolMoveStructure(), new ToolRotateStructure() };
            DesignPanel.CurrentTool = _tools[0];
            ZoomFactor = 1.05;
            CurrentZoomFactor = 1;
            _minZoomFactor = 0.2;
            _maxZoomFactor = 3.522;
            // Starts the view a third of the way into the design panel on both axes, not at the
            // top-left corner.
            Scroller.ScrollToVerticalOffset(DesignPanel.Height / 3);
            Scroller.ScrollToHorizontalOffset(DesignPanel.Width / 3);

            // The header is a horizontal StackPanel holding one TextBlock, set before
            // UpdateDesignTabHeader is called with the model number.
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.Children.Add(new TextBlock());
            this.Header = sp;
            UpdateDesignTabHeader(structProperties.ModelNumber);
            // Shapes are copied only when both DrawingCanvasElements and DrawingCanvasXElements
            // are non-empty, yet only DrawingCanvasElements is iterated. Any element that is not a
            // Polygon, Ellipse, Line or Path is skipped.
            if (TopViewSiteInformation.Instance.DrawingCanvasElements.Count > 0 && TopViewSiteInformation.Instance.DrawingCanvasXElements.Count > 0)
            {
                foreach (UIElement drawThis in TopViewSiteInformation.Instance.DrawingCanvasElements)
                {
                    if (drawThis is Polygon)
                    {
                        Polygon poly = drawThis as Polygon;
                        // Each copy gets uniform styling (black 1-unit stroke, transparent fill,
                        // round caps); only the margin, geometry and Tag come from the source
                        // shape.
                        Polygon tempPoly = new Polygon
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                            StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                            Margin = new Thickness(poly.Margin.Left, poly.Margin.Top, poly.Margin.Right, poly.Margin.Bottom)
                        };
                        // Cloning the points gives the copy its own collection, so editing it
                        // leaves the source polygon unchanged. The Tag is shared by reference.
                        tempPoly.Points = poly.Points.Clone();
                        tempPoly.Tag = poly.Tag;
                        DrawingCanvas.Children.Add(tempPoly);
                    }
                    else if (drawThis is Ellipse)
                    {
                        Ellipse ellipse = drawThis as Ellipse;
                        Ellipse tempEl = new Ellipse
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                            StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                            Margin = new Thickness(ellipse.Margin.Left, ellipse.Margin.Top, ellipse.Margin.Right, ellipse.Margin.Bottom),
                            Width = ellipse.Width,
                            Height = ellipse.Height,
                            Tag = ellipse.Tag
                        };
                        DrawingCanvas.Children.Add(tempEl);
                    }
                    else if (drawThis is Line)
                    {
                        Line line = drawThis as Line;
                        Line templine = new Line
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                            StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                            Margin = new Thickness(line.Margin.Left, line.Margin.Top, line.Margin.Right, line.Margin.Bottom),
                            X1 = line.X1,
                            Y1 = line.Y1,
                            X2 = line.X2,
                            Y2 = line.Y2,
                            Tag = line.Tag
                        };
                        DrawingCanvas.Children.Add(templine);
                    }
                    else if (drawThis is Path)
                    {
                        // Rebuilds the path as one figure holding one arc, using the start point
                        // of the source's first figure. Any later figures or segments are dropped.
                        Path p = drawThis as Path;
                        Path tempPath = new Path
                        {
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            Fill = Brushes.Transparent,
                            StrokeStartLineCap = System.Windows.Media.PenLineCap.Round,
                            StrokeEndLineCap = System.Windows.Media.PenLineCap.Round,
                            Margin = new Thickness(p.Margin.Left, p.Margin.Top, p.Margin.Right, p.Margin.Bottom),
                            Tag = p.Tag
                        };

                        Path newPath = tempPath;

                        PathFigure pFigure = new PathFigure();

                        PathFigureCollection x = (p.Data as PathGeometry).Figures;

                        pFigure.StartPoint = x.First().StartPoint;

                        // split the string in PathFigureCollection based on , to get endpoints of the arc
                        List<string> allPoints = x.First().ToString().Split(',').ToList();
                        // The end point is read from the last two comma-separated tokens of the
                        // first figure's text. For example, tokens ending in "30" and "40" give
                        // the point (30, 40). A token that fails to parse leaves that coordinate
                        // at 0.
                        double.TryParse(allPoints[allPoints.Count - 2], out double x1);
                        double.TryParse(allPoints[allPoints.Count - 1], out double y1);

                        Point endPoint = new Point(x1, y1);

                        // Fallback arc carrying only the end point, used when the tag does not
                        // hold an ArcSegment.
                        ArcSegment arcSeg = new ArcSegment() { Point = endPoint };

                        // the arc segment is stored as the second item of the tag list
                        if ((p.Tag as List<object>)[1] is ArcSegment)
                            arcSeg = (p.Tag as List<object>)[1] as ArcSegment;

                        PathSegmentCollection pSegment = new PathSegmentCollection();

                        // When the tag supplies the arc, that same instance goes into the new
                        // geometry rather than a copy.
                        pSegment.Add(arcSeg);

                        pFigure.Segments = pSegment;

                        PathFigureCollection pFigureCollection = new PathFigureCollection();

                        pFigureCollection.Add(pFigure);

                        PathGeometry pGeometry = new PathGeometry();
                        pGeometry.Figures = pFigureCollection;

                        // newPath and tempPath are the same object, so the styling set above is
                        // kept.
                        newPath.Data = pGeometry;
                        DrawingCanvas.Children.Add(newPath);
                    }
                }
            }
            _kcdAgeRange = structProperties.AgeRange.ToString();
            _kcdModelNumber = structProperties.ModelNumber;
            _kcdHeaderName = structProperties.HeaderName;
            _kcdType = structProperties.SystemType.ToString();
            _kcdMountingType = structProperties.MountingType.ToString();
            _kcdDrawnBy = structProperties.DrawnBy;
            // Places the underlay using the margin stored with the structure properties.
            UnderlayImage.Margin = structProperties.UnderlayMargin;
            // Calls the zoom-extents click handler directly, passing null for both sender and
            // event args.
            Button_ZoomExtents_Click(null, null);
            if (_disableNextButton) {
                btnNext.Visibility = Visibility.Collapsed;
            } else btnNext.Visibility = Visibility.Visible;

            // The delete button and border appear only when an underlay image is loaded.
            if (UnderlayImage.Source != null) {
                UnderlayBorder.Visibility = Visibility.Visible;
                btnDeleteUnderlay.Visibility = Visibility.Visible;
            } else {
                UnderlayBorder.Visibility = Visibility.Collapsed;
                btnDeleteUnderlay.Visibility = Visibility.Collapsed;
            }
        }

        #region Event Handlers
        private void TabItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling ShowCompositeZone with false and then true takes the zone through its hidden
            // state on each load before it is shown. The toggle button is then checked to match.
            ShowCompositeZone(false);
            ShowCompositeZone(true);
            btnShowCompositeZone.IsChecked = true;
            // Zooms to extents a second time, now that the tab is loaded and the zone is drawn.
            Button_ZoomExtents_Click(null, null);
            EstimateUZAreaForSelection(0, false);
            if (UnderlayImage.Source != null) {
                UnderlayBorder.Visibility = Visibility.Visible;
                btnDeleteUnderlay.Visibility = Visibility.Visible;
                // With an underlay, the save button is fully opaque and enabled; without one, it
                // is dimmed to 0.4 and disabled.
                SaveUnderlayToDiskBtn.Opacity = 1;
                SaveUnderlayToDiskBtn.IsEnabled = true;
            } else {
                UnderlayBorder.Visibility = Visibility.Collapsed;
                btnDeleteUnderlay.Visibility = Visibility.Collapsed;
                SaveUnderlayToDiskBtn.Opacity = .4;
                SaveUnderlayToDiskBtn.IsEnabled = false;
            }
        }
        #endregion Event Handlers
    }
}
