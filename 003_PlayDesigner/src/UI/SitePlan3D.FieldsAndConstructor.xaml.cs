/*
 * Holds the state of the site plan window and builds the window from saved site information. The
 * constructor sizes the window to the active display and sets control visibility. It restores the
 * site-plan and MOT print-area borders from the SitePlanPrintAreaInformation and
 * SitePlanMOTPrintAreaInformation elements, and flags either border when its width-to-height ratio
 * no longer matches the selected paper size. After PopulateSitePlan it sets up one of two modes,
 * chosen by the StructureProperties flags: each mode toggles its border, zooms to extents, aims
 * the 3D viewport and wires the save and paper-size handlers. The remaining fields hold defaults,
 * limits and working state for tools, leaders, dimensions, footings and print output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using GraphicsHelper;
using PlayDesigner.Base_Classes;
using PlayDesigner.Data_Structures;
using PlayDesigner.DataHelpers;
using PlayDesigner.Managers;
using PlayDesigner.Models;
using PlayDesigner.ModelViews;
using PlayDesigner.Tools2D;                         // this is where the 2D tools are
using PlayDesigner.Tools3D;                         // this is where the 3D tools are
using PlayDesigner.Utilities;
using PlayDesignerData;
using Point = System.Windows.Point;
using Path = System.Windows.Shapes.Path;
using HelixToolkit.Wpf;
using System.Diagnostics;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window, INotifyPropertyChanged
    {
        // Data and bound properties
        // ------------------------------------------------------------------------------------------
        public LineGeometry3D _LineGeometry3D;
        public KCDStructure SelectedStruct;
        public KCDStructure SelectedStruct2;

        /// <summary>
        /// Starts null; the Underlay3D property only exposes it, so anything reading Underlay3D
        /// must handle null until the field is assigned.
        /// </summary>
        private ModelVisual3D _Underlay3D = null;

        // ReSharper disable once InconsistentNaming
        public ModelVisual3D Underlay3D
        {
            get
            {
                return _Underlay3D;
            }
        }

        /// <summary>
        /// Set to true by the constructor when the saved print-area ratio, rounded to two decimals,
        /// differs from the selected paper-size ratio; the property below exposes it read-only.
        /// </summary>
        private bool _RequiresSelectionBoxUpdate = false;

        public bool RequiresSelectionBoxUpdate
        {
            get { return _RequiresSelectionBoxUpdate; }
        }

        /// <summary>
        /// Same rule as the flag above, applied to MOTSelectionBorder and the MOT paper size combo
        /// box.
        /// </summary>
        private bool _RequiresMOTSelectionBoxUpdate = false;

        public bool RequiresMOTSelectionBoxUpdate
        {
            get { return _RequiresMOTSelectionBoxUpdate; }
        }

        /// <summary>
        /// Public and unguarded, so any caller can set or clear it; it starts false.
        /// </summary>
        public bool HasDuplicateGuids = false;

        private bool _OutputMode = false;

        private bool _LineDimensionedMenuItem = false;

        bool CreateDimButtonPressed = false;
        bool CreateAlignedHDimButtonPressed = false;
        bool CreateAlignedVDimButtonPressed = false;

        public string TXcomponentName;
        public bool PaperSize2DCbSCAssigned = false;
        public bool MOTPaperSize2DCbSCAssigned = false;

        /// <summary>
        /// Cap on a restored print-area width: a saved width above 4000 is discarded and the border
        /// is redrawn at 4000 wide, with a height of 4000 × 8.5 / 11 ≈ 3090.9.
        /// </summary>
        public double MAXPrintAreaWidth = 4000;

        // Palettes *********
        public XElement FirstPaletteWIP;
        public List<List<string>> PaletteStructure;
        public XElement FirstPaletteWIPTemp;
        public List<List<string>> PaletteStructureTemp;

        /// <summary>
        /// Declared without an initializer, so it is null until assigned; the same holds for the
        /// palette fields above.
        /// </summary>
        public Dictionary<string, KCDStructure> KCDDictionary;   // this is the new Structure for PlayDesigner

        public string TempUnderlayName;
        public string TempUnderlayType;
        public string TempUnderlayPath;
        /// <summary>
        /// Unlike KCDDictionary this starts as an empty dictionary, so callers can add entries
        /// without a null check.
        /// </summary>
        public Dictionary<string, UnderlayData> TempUnderlayDictionary = new Dictionary<string, UnderlayData>();
        private bool _SitePlanSaved = false;
        private bool _CanMoveStructure = true;
        private bool _IsOutputDocument = false;

        /// <summary>
        /// All four corners start at the same (5000, 5000) point. The constructor overwrites them
        /// with the tuple returned by ZoomToExtents in whichever print-area mode runs. If neither
        /// mode runs, they keep this value.
        /// </summary>
        Point _TL = new Point(5000, 5000);
        Point _TR = new Point(5000, 5000);
        Point _BL = new Point(5000, 5000);
        Point _BR = new Point(5000, 5000);

        /// <summary>
        /// TL, TR, BL and BR are plain pass-throughs with no validation or change notification, so
        /// assigning them does not update any bound control.
        /// </summary>
        public Point TL
        {
            get
            {
                return _TL;
            }

            set
            {
                _TL = value;
            }
        }

        public Point TR
        {
            get
            {
                return _TR;
            }

            set
            {
                _TR = value;
            }
        }

        public Point BL
        {
            get
            {
                return _BL;
            }

            set
            {
                _BL = value;
            }
        }

        public Point BR
        {
            get
            {
                return _BR;
            }

            set
            {
                _BR = value;
            }
        }

        /// <summary>
        /// Keyed by string; adding a key that already exists throws, so callers must remove or
        /// check before reuse.
        /// </summary>
        public Dictionary<string, Line> LineDictionary = new Dictionary<string, Line>();
        /// <summary>
        /// Zoom limits as a factor of the base scale, from 0.127 up to 5; ZoomFactor and
        /// CurrentZoomFactor are set separately in the constructor.
        /// </summary>
        public double _maxZoomFactor = 5;
        public double _minZoomFactor = .127;
        private double _rotationDegrees = 15;
        private double _UnderlayRotationDegrees = 15;
        private double _SketchScale = 1;
        private bool _ZoomToUnderlay = false;
        public bool _CanOpen = true;
        private bool ShowTextLabels = false;
        private bool _ConfirmSave = true;

        //Set Default Point Label Font Size 
        public double _defaultFontSize = 10;
        /// <summary>
        /// Starts equal to _defaultFontSize and is meant to stay within _MinFontSize (6) to
        /// _MaxFontSize (99).
        /// </summary>
        public double _currentFontSize = 10;
        double _MinFontSize = 6.0;
        double _MaxFontSize = 99.0;
        public DataHelpers.DisplayData ActiveDisp = null;
        public Button LastButtonPressed = null;
        /// <summary>
        /// When true, the site-plan mode of the constructor hides and re-shows the composite zone
        /// and checks its toggle button after loading.
        /// </summary>
        public bool CreateCompositeUZ = true;  // This is a flag to determine if we need to calculate the composite zone when we load a SitePlan
        public bool CreateCrossHairs = false;
        private double _MOT_FontSize = 7;
        private double _MOT_LabelFontSize = 6.5;
        private int _MOT_Columns = 1;
        private int _MOT_Rows = 1;
        /// <summary>
        /// The table margin points and the Thickness margins below start with matching values:
        /// (5300, 4800) for the ordinate table and (5300, 4670) for the detail table, with zero
        /// right and bottom.
        /// </summary>
        Point _MountOrdinateTableMargin = new Point(5300, 4800);
        Point _MountDetailTableMargin = new Point(5300, 4670);
        Thickness _MOT_Margin = new Thickness(5300, 4800, 0, 0);
        Thickness _MLT_Margin = new Thickness(5300, 4670, 0, 0);
        bool autolabeled = false;
        /// <summary>
        /// Directory that contains the running assembly, taken from its file location at
        /// construction time.
        /// </summary>
        private string _applicationPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        private bool _ShowingUseZone = false;
        private bool _ShowingDC3D = false;
        private bool _ShowingAllMarkings = false;
        private bool _ShowUnderlay3D = false;
        private bool _ShowInsertionPoints = false;
        public bool _FootingsMode = false;
        private bool isDragging = false;

        private bool DoNotUnSelect = false;

        public List<UIElement> _Elements;

        //Create Lines and Shapes in 2D
        public double _EllipseWidth = 0;
        public double _EllipseHeight = 0;
        public double _RectangleWidth = 0;
        public double _RectangleHeight = 0;
        public double _LineLength = 0;

        public bool _addText = false;
        public Point _textFirstPoint = new Point(0, 0);
        public Point _textSecondPoint = new Point(0, 0);

        public Point _leaderFirstPoint = new Point(0, 0);
        public Point _leaderSecondPoint = new Point(0, 0);
        public bool _textIsRunning = false;
        public bool _textMoveActive = false;
        public bool _textResizeActive = false;
        public bool _addLeaderActive = false;
        public Path _leaderPath = new Path();
        public Path _leaderPath2 = new Path();
        public int _addedElementIndex = 0;
        public bool _displayBubbles = false;

        //Leader-Line Manipulation
        public double _ArrowYOffset = 4;
        public double _ArrowXOffset = 1.33;
        public double _LeaderArrowThickness = 1;
        public double _LeaderThickness = .7;

        double _Default_ArrowYOffset = 4;
        double _Default_ArrowXOffset = 1.3;
        double _Default_LeaderArrowThickness = 1;
        double _Default_LeaderThickness = .7;

        public double _Min_LeaderArrowLength = 4;
        public double _Max_LeaderArrowLength = 99;
        public double _Min_LeaderArrowWidth = 1.3;
        public double _Max_LeaderArrowWidth = 99;
        public double _Min_LeaderArrowThickness = 1;
        public double _Max_LeaderArrowThickness = 12;
        public double _Min_LeaderThickness = .7;
        public double _Max_LeaderThickness = 10;
        public double _LeaderOffsetDistance = 10;

        public Point _DragPoint = new Point(0, 0);
        public bool _MiddleButtonDown = false;

        //MoveComponent Factors
        public string _Level = "0";

        public double _MoveIncrement = 10;
        public double _ScaleIncrement = 10;
        public double _minPrintAreaWidth = 244;
        public double _minPrintAreaHeight = 141;

        //MOTMoveComponent Factors
        public double _MOTMoveIncrement = 10;
        public double _MOTScaleIncrement = 10;
        public double _minMOTPrintAreaWidth = 244;
        public double _minMOTPrintAreaHeight = 141;

        /// <summary>
        /// The default output image sizes match the default print-area and MOT print-area sizes of
        /// 973 by 664, a width-to-height ratio of about 1.47.
        /// </summary>
        public Size _OutputImageSize = new Size(973, 664);
        public Size _OutputMOTImageSize = new Size(973, 664);
        private double _PrintAreaWidth = 973;
        private double _PrintAreaHeight = 664;
        private double _MOTPrintAreaWidth = 973;
        private double _MOTPrintAreaHeight = 664;

        /// <summary>
        /// Both start empty rather than null, so string operations on them are safe before
        /// assignment.
        /// </summary>
        string _headertext = string.Empty;
        string _topviewNum = string.Empty;
        //print output placement controls
        //-------------------------------
        public bool _MoveUnderlay = false;

        /// <summary>
        /// Each font family has a default, current, minimum and maximum: dimension text runs from 8
        /// to 16 and plain text from 8 to 24, both starting at 12.
        /// </summary>
        public double DefaultDimFontSize = 12;
        public double DimFontSize = 12;
        public double MinDimFontSize = 8;
        public double MaxDimFontSize = 16;
        public double DefaultTxtFontSize = 12;
        public double TxtFontSize = 12;
        public double MinTxtFontSize = 8;
        public double MaxTxtFontSize = 24;
        public double FixedScaleAmount = 0;

        public double MinimumHDistance = 118;
        public double MinimumVDistance = 118;

        public int decimalplaces = 3;

        /// <summary>
        /// Both table canvases are created here, so they exist before any table is drawn;
        /// _MLT_Items_Count starts at zero.
        /// </summary>
        private Canvas _MOT_Table_Canvas = new Canvas();
        private Canvas _MLT_Table_Canvas = new Canvas();
        private int _MLT_Items_Count = 0;
        //Add Footings to the Site Plan Screen
        public Dictionary<Component2D, List<FootingPoint>> _FootingPointsDictionary = new Dictionary<Component2D, List<FootingPoint>>();
        /// <summary>
        /// Keyed by component, then by an integer index, so a component's holes can be looked up by
        /// number.
        /// </summary>
        public Dictionary<Component2D, Dictionary<int, XYD>> _FootingHoleDictionary = new Dictionary<Component2D, Dictionary<int, XYD>>();

        public Dictionary<string, string> FDTableDictionary = new Dictionary<string, string>();

        public List<FootingPoint> _FootingPoints = new List<FootingPoint>();
        public Dictionary<string, FootingPoint> uniqueFootingTypes = new Dictionary<string, FootingPoint>();

        public bool _FOT_TableShown = false;

        public int dimMovement = 5;

        public double _FootingOrdinateTableFontSize = 7;
        /// <summary>
        /// Footing table margins start at the same points as the MOT table margins above.
        /// </summary>
        private Point _FootingOrdinateTableMargin = new Point(5300, 4800);
        private Point _FootingDetailTableMargin = new Point(5300, 4670);
        public bool _FOT_Shown = false;
        public bool _DrawArrows = false;

        public double _FontSize = 10;

        /// <summary>
        /// Starts at the enum's zero value.
        /// </summary>
        public DimUnitType DimUnits = 0;

        int MaxFOT_Columns = 8;

        private bool _MarkingsShown = false;

        public bool _MLT_TableShown = false;

        /// <summary>
        /// Digit counts for metric and imperial display both start at 5; _ShowInches starts off.
        /// </summary>
        public int _metricDigits = 5;

        public int _imperialDigits = 5;
        public bool _ShowInches = false;

        public string SelectedButton = null;

        public bool First3D = true;

        /// <summary>
        /// Filled in the constructor; the first entry becomes the 2D canvas's starting tool.
        /// </summary>
        public Tool[] _tools;

        // Constructor
        // ------------------------------------------------------------------------------------------
        public SitePlan3D(MainWindow mw, StructureProperties structProperties, string LibraryPath)
        {
            // The order inside this constructor matters. Controls are collapsed before saved
            // print-area state is read, and PopulateSitePlan runs before the mode-specific setup.
            // Toggling borders, zooming and wiring handlers depend on the loaded content.
            InitializeComponent();
            _MainWindow = mw;
            _LibraryPath = LibraryPath;
            _StructProperties = structProperties;

            // Clear runs on the instance held before reassignment; the field then holds whatever
            // CloneUnderlayDictionary returns for the shared PDU dictionary.
            _UnderlayDictionary.Clear();
            _UnderlayDictionary = CloneUnderlayDictionary(PDU.Instance.UnderlayDictionary);
            // ActiveDisp is dereferenced right away, so GetDisplayData must return a non-null
            // result for the main window and this mouse position.
            Point newP = GetMousePosition();
            ActiveDisp = PlayDesigner.Utilities.PlayDesignerGraphics.GetDisplayData(_MainWindow, newP);
            // Only displays taller than 1080 pixels get a fixed 1024-pixel window and the expanded
            // drawing canvas panel; shorter displays keep the XAML height.
            if (ActiveDisp.Resolution.Y > 1080)
            {
                this.Height = 1024;
                DrawingCanvasExp.IsExpanded = true;
            }

            // Both selection borders start collapsed here; the later TogglePrintArea calls decide
            // whether they end up shown.
            btnSave.Visibility = Visibility.Visible;
            SetPrintArea.Visibility = Visibility.Collapsed;
            SetMOTPrintArea.Visibility = Visibility.Collapsed;

            SitePlanViewport3D.Visibility = Visibility.Collapsed;
            SelectionBorder.Visibility = Visibility.Collapsed;
            MOTSelectionBorder.Visibility = Visibility.Collapsed;
            
            // Each combo box is positioned by matching its item tags against the paper size text
            // stored in TopViewSiteInformation.
            PaperSize2DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize2DCb, TopViewSiteInformation.Instance.PaperSize2D);
            PaperSize3DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize3DCb, TopViewSiteInformation.Instance.PaperSize3D);
            MOTPaperSize2DCb.SelectedIndex = PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTagText(PaperSize2DCb, TopViewSiteInformation.Instance.PaperSizeFootings);

            PopulatecmbViews();
            // The sold bar is shown when the feature string is "SOLD" in any letter case, when the
            // Dev flag is set, or when the user name equals or contains one of the listed values.
            if (PlayDesigner.Data_Structures.PDU.Instance.UserFeatures.ToUpper() == "SOLD" || 
                PlayDesigner.Data_Structures.PDU.Instance.Dev || 
                PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Dev.Alpha" || 
                PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Dev.Bravo" || 
                PlayDesigner.Data_Structures.PDU.Instance.User_Name == "Dev.Charlie" || PlayDesigner.Data_Structures.PDU.Instance.User_Name.Contains("Dev.Delta")) 
                SoldBar.Visibility = Visibility.Visible;
            else
                SoldBar.Visibility = Visibility.Collapsed;
            // The NotesLbl text colour comes from the hex ARGB string, fully opaque.
            var bc = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");
            NotesLbl.Foreground = bc;

            DevTools2D1.Visibility = Visibility.Visible;
            ToggleDevMarkingsBtn.Visibility = Visibility.Visible;

            HideText();            

            if (TopViewSiteInformation.Instance.OutputKCDInformation != null)
            {
                // The delete button is shown only when SitePlanContainsQuavivanTextboxes returns
                // true. With no output information it stays collapsed.
                bool NoTextBoxes = SitePlanContainsQuavivanTextboxes(TopViewSiteInformation.Instance.OutputKCDInformation);
                if(!NoTextBoxes)
                    DeleteAllQuavivanTextLabelsBtn.Visibility = Visibility.Collapsed;
                else
                {
                    DeleteAllQuavivanTextLabelsBtn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                DeleteAllQuavivanTextLabelsBtn.Visibility = Visibility.Collapsed;
            }

            // don't show 2D Footings
            RowFootings.Height = new GridLength(0);
            // Only the 40-pixel 2D site controls row stays open; the footings row and both 3D rows
            // get zero height.
            Row2DSiteControls.Height = new GridLength(40);

            // these controls are for the 3D
            Row3DTelem.Height = new GridLength(0);
            Row3D.Height = new GridLength(0);

            // don't show Footing Snap Switch
            FootingSnapStack.Visibility = Visibility.Collapsed;
            // The footing snap switch is hidden and also unchecked, so snapping is off even though
            // the control cannot be seen.
            FootingSnapSwitch.IsChecked = false;

            // The text boxes show the 15-degree defaults of the structure and underlay rotation
            // steps.
            RotationDegrees.Text = _rotationDegrees.ToString();
            UnderlayRotationDegrees.Text = _UnderlayRotationDegrees.ToString();

            // Index 0 becomes SitePlan2D.CurrentTool below, so putting a different tool first
            // changes the tool the window opens with.
            _tools = new Tool[]
            {
                new ToolPointerPSP(),
                new ToolPan(),
                new ToolZoomWindow(),
                new ToolMoveStructure(),
                new ToolRotateStructure(),
            };

            SitePlan2D.CurrentTool = _tools[0];

            ZoomFactor = 1.05;
            CurrentZoomFactor = 1.0;

            // Despite its name, the value 3 divides both the height and the width, so the scroller
            // starts a third of the way down and across. A 9000-unit canvas, for example, scrolls
            // to 3000 on each axis.
            var horizontalOffset = 3d;

            SitePlan2DScroller.ScrollToVerticalOffset(SitePlan2D.Height / horizontalOffset);
            SitePlan2DScroller.ScrollToHorizontalOffset(SitePlan2D.Width / horizontalOffset);

            // Capture the default PSP Print Area dimensions, if available
            XElement epspi = TopViewSiteInformation.Instance.OutputKCDInformation?.Element("SitePlanPrintAreaInformation");
            // The null-conditional makes a missing OutputKCDInformation behave like a missing
            // element, and the whole restore is skipped.
            if (epspi != null)
            {
                var SPP_W = epspi.Attribute("PrintArea_Width").Value;
                double cp = Convert.ToDouble(SPP_W);
                // A width above MAXPrintAreaWidth takes the else branch below, which ignores the
                // saved height and margins.
                if (cp <= MAXPrintAreaWidth)
                {
                    SelectionBorder.Width = Convert.ToDouble(SPP_W);
                    var SPP_H = epspi.Attribute("PrintArea_Height").Value;
                    SelectionBorder.Height = Convert.ToDouble(SPP_H);
                    var ML = epspi.Attribute("PrintArea_MarginLeft").Value;
                    var MT = epspi.Attribute("PrintArea_MarginTop").Value;
                    var MR = epspi.Attribute("PrintArea_MarginRight").Value;
                    var MB = epspi.Attribute("PrintArea_MarginBottom").Value;

                    // Only the left and top margins are restored; the right and bottom of the
                    // Thickness are always set to 0.
                    var x = Convert.ToDouble(ML);
                    var y = Convert.ToDouble(MT);
                    var z = 0d;
                    var a = 0d;

                    // The saved offset is used only when the left margin is positive. Otherwise a
                    // border with positive size is centred on 5000 by subtracting half its width
                    // from both offsets. A width of 1000 gives a margin of (4500, 4500, 0, 0).
                    if (x > 0 && x > 0)
                        SelectionBorder.Margin = new Thickness(x, y, z, a);
                    else
                    {
                        if (SelectionBorder.Width > 0 && SelectionBorder.Height > 0)
                            SelectionBorder.Margin = new Thickness(5000 - SelectionBorder.Width / 2, 5000 - SelectionBorder.Width / 2, 0, 0);
                    }

                    // Forces a layout pass so the new size and margin apply before the ratio is
                    // computed from Width and Height.
                    SelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }
                else
                {
                    // The saved print area is larger than the allowed size - draw a new
                    // print area of the maximum size
                    SelectionBorder.Width = MAXPrintAreaWidth;
                    // The fallback uses a fixed 11 by 8.5 landscape ratio regardless of the paper
                    // size selected in the combo box.
                    SelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11.0);
                    // this is the margin
                    SelectionBorder.Margin = new Thickness(5000 - SelectionBorder.Width / 2,
                        5000 - SelectionBorder.Width / 2, 
                        0, 0);
                    SelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }

                // Calculate the ratio of the selected print area dimensions
                double prsPrintSelectionRatio = SelectionBorder.Width / SelectionBorder.Height;
                // Calculate the print area size ratio of the selected paper size
                double paperSizeRatio = 0;
                // The paper ratio is chosen from the combo box's displayed text. Text matching
                // none of the cases leaves the ratio at 0, so any positive selection ratio counts
                // as a mismatch.
                string ps1 = PaperSize2DCb.SelectionBoxItem.ToString();

                switch (ps1.ToUpper())
                {
                    case "11 X 8.5":
                    case "LETTER":
                    {
                        paperSizeRatio = LetterSize.X / LetterSize.Y;
                        break;
                    }
                    case "14 X 8.5":
                    case "LEGAL":
                    {
                        paperSizeRatio = LegalSize.X / LegalSize.Y;
                        break;
                    }
                    case "17 X 11":
                    case "LEDGER":
                    {
                        paperSizeRatio = LedgerSize.X / LedgerSize.Y;
                        break;
                    }
                    case "36 X 24":
                    case "ARCH D":
                    {
                        paperSizeRatio = ArchDSize.X / ArchDSize.Y;
                        break;
                    }
                }

                // Both ratios are rounded to two decimals before comparing. A 1100 by 850 border
                // gives 1.29, and it triggers the update flag only if the paper ratio rounds to
                // something else. A zero height yields an infinite or NaN ratio, which also sets
                // the flag.
                if (Math.Round(prsPrintSelectionRatio, 2) != Math.Round(paperSizeRatio, 2))
                {
                    double print = Math.Round(prsPrintSelectionRatio, 2);
                    double paper = Math.Round(paperSizeRatio, 2);
                    if (print != paper) _RequiresSelectionBoxUpdate = true;
                }
            }

            // MOT print area
            XElement epspm = TopViewSiteInformation.Instance.OutputKCDInformation?.Element("SitePlanMOTPrintAreaInformation");
            if (epspm != null)
            {
                // Unlike the site-plan block, width and height are still read through .Value, but
                // each margin attribute falls back to "0" when it is absent.
                var SPP_W = epspm.Attribute("PrintArea_Width").Value;
                double cp = Convert.ToDouble(SPP_W);
                if (cp <= MAXPrintAreaWidth)
                {
                    MOTSelectionBorder.Width = Convert.ToDouble(SPP_W);
                    var SPP_H = epspm.Attribute("PrintArea_Height").Value;
                    MOTSelectionBorder.Height = Convert.ToDouble(SPP_H);

                    string SPP_MT_ML = "0";
                    if (epspm.Attribute("PrintArea_MarginLeft") != null) SPP_MT_ML = epspm.Attribute("PrintArea_MarginLeft").Value;
                    string SPP_MT_MT = "0";
                    if (epspm.Attribute("PrintArea_MarginTop") != null) SPP_MT_MT = epspm.Attribute("PrintArea_MarginTop").Value;
                    string SPP_MT_MR = "0";
                    if (epspm.Attribute("PrintArea_MarginRight") != null) SPP_MT_MR = epspm.Attribute("PrintArea_MarginRight").Value;
                    string SPP_MT_MB = "0";
                    if (epspm.Attribute("PrintArea_MarginBottom") != null) SPP_MT_MB = epspm.Attribute("PrintArea_MarginBottom").Value;

                    // With the fallbacks, a border saved without margin attributes gets a left
                    // margin of 0 and is centred like the site-plan border.
                    var xs = Convert.ToDouble(SPP_MT_ML);
                    var ys = Convert.ToDouble(SPP_MT_MT);
                    var zs = 0d;
                    var _as = 0d;

                    if (xs > 0 && xs > 0)
                        MOTSelectionBorder.Margin = new Thickness(xs, ys, zs, _as);
                    else
                    {
                        if (MOTSelectionBorder.Width > 0 && MOTSelectionBorder.Height > 0)
                            MOTSelectionBorder.Margin = new Thickness(5000 - MOTSelectionBorder.Width / 2, 5000 - MOTSelectionBorder.Width / 2, 0, 0);
                    }

                    MOTSelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }
                else
                {
                    // Same fallback as the site-plan border: 4000 wide, about 3090.9 high, margin
                    // (3000, 3000, 0, 0).
                    MOTSelectionBorder.Width = MAXPrintAreaWidth;
                    MOTSelectionBorder.Height = MAXPrintAreaWidth * (8.5 / 11.0);
                    MOTSelectionBorder.Margin = new Thickness(5000 - MOTSelectionBorder.Width / 2, 5000 - MOTSelectionBorder.Width / 2, 0, 0);
                    MOTSelectionBorder.UpdateLayout();
                    this.UpdateLayout();
                }

                // Table margins
                string MOTPSM_ML = "0";
                // The MOT table margin attributes use the same absent-means-"0" rule. They are
                // parsed here, and none of the values is applied to a control in this constructor.
                if (epspm.Attribute("MOT_MarginLeft") != null) MOTPSM_ML = epspm.Attribute("MOT_MarginLeft").Value;
                string MOTPSM_MT = "0";
                if (epspm.Attribute("MOT_MarginTop") != null) MOTPSM_MT = epspm.Attribute("MOT_MarginTop").Value;
                string MOTPSM_MR = "0";
                if (epspm.Attribute("MOT_MarginRight") != null) MOTPSM_MR = epspm.Attribute("MOT_MarginRight").Value;
                string MOTPSM_MB = "0";
                if (epspm.Attribute("MOT_MarginBottom") != null) MOTPSM_MB = epspm.Attribute("MOT_MarginBottom").Value;

                var xm = Convert.ToDouble(MOTPSM_ML);
                var ym = Convert.ToDouble(MOTPSM_MT);
                var zm = Convert.ToDouble(MOTPSM_MR);
                var _am = Convert.ToDouble(MOTPSM_MB);

                // The MT_ prefixed attributes are parsed the same way into their own four values.
                string MLTPSM_ML = "0";
                if (epspm.Attribute("MT_MarginLeft") != null) MLTPSM_ML = epspm.Attribute("MT_MarginLeft").Value;
                string MLTPSM_MT = "0";
                if (epspm.Attribute("MT_MarginTop") != null) MLTPSM_MT = epspm.Attribute("MT_MarginTop").Value;
                string MLTPSM_MR = "0";
                if (epspm.Attribute("MT_MarginRight") != null) MLTPSM_MR = epspm.Attribute("MT_MarginRight").Value;
                string MLTPSM_MB = "0";
                if (epspm.Attribute("MT_MarginBottom") != null) MLTPSM_MB = epspm.Attribute("MT_MarginBottom").Value;

                var xms = Convert.ToDouble(MLTPSM_ML);
                var yms = Convert.ToDouble(MLTPSM_MT);
                var zms = Convert.ToDouble(MLTPSM_MR);
                var _ams = Convert.ToDouble(MLTPSM_MB);

                // The layout pass makes the MOT border's Width and Height settled before its ratio
                // is taken.
                this.UpdateLayout();

                // Calculate the ratio of the selected print area dimensions
                double MOTSelectionRatio = MOTSelectionBorder.Width / MOTSelectionBorder.Height;
                // Calculate the print area size ratio of the selected paper size
                double MOT_sizeRatio = 0;
                // The MOT ratio uses its own size constants and its own combo box text; an
                // unmatched text again leaves the ratio at 0.
                string MOTPS1 = MOTPaperSize2DCb.SelectionBoxItem.ToString();

                switch (MOTPS1.ToUpper())
                {
                    case "11 X 8.5":
                    case "LETTER":
                        {
                            MOT_sizeRatio = MOT_LetterSize.X / MOT_LetterSize.Y;
                            break;
                        }
                    case "14 X 8.5":
                    case "LEGAL":
                        {
                            MOT_sizeRatio = MOT_LegalSize.X / MOT_LegalSize.Y;
                            break;
                        }
                    case "17 X 11":
                    case "LEDGER":
                        {
                            MOT_sizeRatio = MOT_LedgerSize.X / MOT_LedgerSize.Y;
                            break;
                        }
                    case "36 X 24":
                    case "ARCH D":
                        {
                            MOT_sizeRatio = MOT_ArchDSize.X / MOT_ArchDSize.Y;
                            break;
                        }
                }

                // Same two-decimal comparison as the site-plan check, but it sets
                // _RequiresMOTSelectionBoxUpdate.
                if (Math.Round(MOTSelectionRatio, 2) != Math.Round(MOT_sizeRatio, 2))
                {
                    double MOT_print = Math.Round(MOTSelectionRatio, 2);
                    double MOT_paper = Math.Round(MOT_sizeRatio, 2);
                    if (MOT_print != MOT_paper) _RequiresMOTSelectionBoxUpdate = true;
                }

            }

            // PopulateSitePlan runs in every mode. The branches below run only when exactly one
            // print-area flag is set, so with both or neither set the window gets no save handler
            // or paper-size handler here.
            PopulateSitePlan();

            // Site-plan mode hides the preliminary 2D buttons and works with SelectionBorder and
            // PaperSize2DCb.
            if (_StructProperties.ShowPrintArea && !_StructProperties.ShowMOTPrintArea)
            {
                Preliminary2DButtonStack.Visibility = Visibility.Collapsed;

                // A visible border is toggled with false. A collapsed or hidden border is toggled
                // with ZoomToUnderlay, the usual case since the border was collapsed earlier in
                // this constructor.
                if (SelectionBorder.Visibility == Visibility.Visible)
                {
                    TogglePrintArea(SetPrintArea, SelectionBorder, false);
                }
                else if (SelectionBorder.Visibility == Visibility.Collapsed || SelectionBorder.Visibility == Visibility.Hidden)
                {
                    TogglePrintArea(SetPrintArea, SelectionBorder, ZoomToUnderlay);
                }

                (TL, TR, BL, BR) = ZoomToExtents(false);

                // This will set the viewport position for the 3D structure
                var pointTarget = new Point3D(5000, 15, 5000);
                // The camera aims at (5000, 15, 5000) from a distance of 9000, with a 20-degree
                // camera angle and a 110-degree rotation. The MOT branch repeats the same setup.
                SitePlanViewport3D.Target = pointTarget;
                SitePlanViewport3D.CameraDistance = 9000;

                SitePlanViewport3D.CameraAngle = 20;
                SitePlanViewport3D.RotationAngle = 110;

                UpdateInformation();

                // Assign SitePlan Save Button Click
                btnSave.Click += new RoutedEventHandler(BtnSave_Click);

                // The flag records that the SelectionChanged handler is attached, so later code
                // that checks it will not subscribe the handler a second time.
                if (PaperSize2DCbSCAssigned == false)
                {
                    PaperSize2DCb.SelectionChanged +=
                        new SelectionChangedEventHandler(PaperSizeCb_SelectionChanged);
                    PaperSize2DCbSCAssigned = true;
                }

                UpdateSiteDimensions(true);

                // Showing with false and then true forces the composite zone to be rebuilt even if
                // it was already showing, and the toggle button is checked to match.
                if (CreateCompositeUZ == true)
                {
                    ShowCompositeZone(false);      // this will collapse it if shown
                    ShowCompositeZone(true);
                    btnShowCompositeZone.IsChecked = true;

                    double sqft = EstimateUZAreaForSelection(0, false);
                }
            }
            else if (!_StructProperties.ShowPrintArea && _StructProperties.ShowMOTPrintArea)
            {
                // MOT mode hides the development, footing and reset controls, the drawing canvas
                // column and the site-editing stacks, leaving the MOT paper-size stack visible.
                ModeSwitch2D.Visibility = Visibility.Collapsed;     // Dev Tools, DevMarkings and Show Footings buttons - these should not be used in the MOT UI 
                ShowFootingsBtn.Visibility = Visibility.Collapsed;
                ToggleDevMarkingsBtn.Visibility = Visibility.Collapsed;
                ResetAndCloseBtn.Visibility = Visibility.Collapsed;
                DrawingCanvasColumn.Width = new GridLength(0);

                MOTPaperSize2DStack.Visibility = Visibility.Visible;
                AreaSamplesStack.Visibility = Visibility.Collapsed;
                UnderlayButtonStack.Visibility = Visibility.Collapsed;
                MoveComponentStack.Visibility = Visibility.Collapsed;
                RotationControlsStack.Visibility = Visibility.Collapsed;
                Row2DSiteControls.Height = new GridLength(0);
                DevTools2D1.Visibility = Visibility.Collapsed;

                // Footings and their tables are turned off so they do not appear over the MOT
                // print area.
                ShowFootingsAndFootingTables(false);

                // Same toggle rule as site-plan mode, applied to SetMOTPrintArea and
                // MOTSelectionBorder.
                if (MOTSelectionBorder.Visibility == Visibility.Visible)
                {
                    TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, false);
                }
                else if (MOTSelectionBorder.Visibility == Visibility.Collapsed || MOTSelectionBorder.Visibility == Visibility.Hidden)
                {
                    TogglePrintArea(SetMOTPrintArea, MOTSelectionBorder, ZoomToUnderlay);
                }

                (TL, TR, BL, BR) = ZoomToExtents(false);

                // This will set the viewport position for the 3D structure
                var pointTarget = new Point3D(5000, 15, 5000);
                SitePlanViewport3D.Target = pointTarget;
                SitePlanViewport3D.CameraDistance = 9000;

                SitePlanViewport3D.CameraAngle = 20;
                SitePlanViewport3D.RotationAngle = 110;

                UpdateInformation();

                // Assign SitePlan Save Button Click
                btnSave.Click += new RoutedEventHandler(BtnSave_Click);

                // Guards the MOT paper-size handler the same way PaperSize2DCbSCAssigned guards
                // the site-plan one.
                if (MOTPaperSize2DCbSCAssigned == false)
                {
                    MOTPaperSize2DCb.SelectionChanged += new SelectionChangedEventHandler(MOTPaperSizeCb_SelectionChanged);
                    MOTPaperSize2DCbSCAssigned = true;
                }

                // Both modes finish with UpdateSiteDimensions(true); only site-plan mode rebuilds
                // the composite zone.
                UpdateSiteDimensions(true);
            }

            // This runs after either mode and also when neither mode ran, so dev markings are
            // toggled in every case.
            ToggleDevMarkings();
            // The leader preview lines take their thickness from the current fields, 0.7 for the
            // shaft and 1 for both arrowhead strokes by default.
            ArrowLine.StrokeThickness = _LeaderThickness;
            ArrowheadLine1.StrokeThickness = _LeaderArrowThickness;
            ArrowheadLine2.StrokeThickness = _LeaderArrowThickness;

            // An out-of-range stored size is replaced, not clamped. A stored 12 or 2 becomes 7,
            // while 5 is kept. The chosen value is written back, so TopViewSiteInformation always
            // ends up within 3 to 11.
            MOT_FontSize = (TopViewSiteInformation.Instance.MOTFontSize >= 3 && TopViewSiteInformation.Instance.MOTFontSize <= 11) ? TopViewSiteInformation.Instance.MOTFontSize : 7;
            TopViewSiteInformation.Instance.MOTFontSize = MOT_FontSize;
            MOTFontSizeTb.Text = MOT_FontSize.ToString();
            
            // Label size follows the same rule, with a range of 6.5 to 11 and a fallback of 6.5.
            MOT_LabelFontSize = (TopViewSiteInformation.Instance.MOTLabelFontSize >= 6.5 && TopViewSiteInformation.Instance.MOTLabelFontSize <= 11) ? TopViewSiteInformation.Instance.MOTLabelFontSize : 6.5;

            TopViewSiteInformation.Instance.MOTLabelFontSize = MOT_LabelFontSize;
            MOTLabelFontSizeTb.Text = MOT_LabelFontSize.ToString();

            // Zero or negative stored counts leave the text boxes at their XAML values instead of
            // showing the stored number.
            if (TopViewSiteInformation.Instance.MOTColumns > 0) MOT_ColumnsTb.Text = TopViewSiteInformation.Instance.MOTColumns.ToString();
            if (TopViewSiteInformation.Instance.MOTRows > 0) MOT_RowsTb.Text = TopViewSiteInformation.Instance.MOTRows.ToString();

            // The underlay combo box is cleared and refilled only when underlays exist; with an
            // empty dictionary it keeps its XAML items.
            if (_UnderlayDictionary.Count > 0)
            {
                UnderlaySelectionCb.Items.Clear();
                UpdateUnderlayComboBox(_UnderlayDictionary);
            }
        }
    }
}
