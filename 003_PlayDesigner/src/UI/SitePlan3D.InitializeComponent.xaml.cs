/*
 * Builds the site plan window's element tree in code. InitializeComponent gives the window a fresh
 * name scope, then creates each control, names and registers it through Named, stores it in its
 * internal field and subscribes its event handlers, which live in other parts of this partial
 * class. Only MainGrid, the SitePlan3DBorder inside it and the five-row SitePlan3DGrid are placed
 * into the window here. Many controls share one handler, so those handlers have to tell their
 * sender apart. Every field below stays null until InitializeComponent has run.
 */
using PlayDesigner.Data_Structures;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace PlayDesigner.UI
{
    public partial class SitePlan3D : Window
    {
        //------------Layout elements-------------

        internal SitePlan3D OutputSite3DWindow;

        /// <summary>
        /// MainGrid becomes the window's Content and takes the key, mouse-wheel, mouse-move,
        /// mouse-down and size events. SitePlan3DGrid is the child of SitePlan3DBorder, which is
        /// MainGrid's only child; the two hosting grids are only created and named in
        /// InitializeComponent.
        /// </summary>
        internal Grid MainGrid;
        internal Grid SitePlan3DGrid;
        internal Grid SitePlan2DHostingGrid;
        internal Grid SitePlan3DHostingGrid;

        /// <summary>
        /// The rows are added to SitePlan3DGrid in declaration order, so Row2D is row 0, Row3D row
        /// 1, Row2DSiteControls row 2, RowFootings row 3 and Row3DTelem row 4. At the default 1*
        /// height they split the grid evenly, e.g. 200 px each in a 1000 px tall grid.
        /// </summary>
        internal RowDefinition Row2D;
        internal RowDefinition Row3D;
        internal RowDefinition Row2DSiteControls;
        internal RowDefinition RowFootings;
        internal RowDefinition Row3DTelem;
        internal ColumnDefinition DrawingCanvasColumn;

        /// <summary>
        /// None of these switches gets an event subscription in InitializeComponent.
        /// </summary>
        internal SliderSwitch ModeSwitch2D;
        internal SliderSwitch ModeSwitch3D;
        internal SliderSwitch MoveStructuresSwitch2D;
        internal SliderSwitch ZEUnderlaySwitch2D;
        internal SliderSwitch SnapSwitch;
        internal SliderSwitch FootingSnapSwitch;

        internal Border SitePlan3DBorder;
        internal Border ZoomControls;
        internal Border MovementBorder;
        internal Border RotationControls;
        internal Border UnderlayMovementBorder;
        internal Border UnderlayBorder;
        internal Border MarkingControls;
        internal Border TextControls;
        internal Border CompontTextFontSizeBorder;
        internal Border SitePlanTextFontSizeBorder;
        internal Border TranslateBorder;
        internal Border MOTLabelFontSizeBorder;
        internal Border MOTFontSizeBorder;
        internal Border TranslateMOTBorder;
        internal Border LeaderDistanceBorder;
        internal Border SelectionBorder;
        internal Border SelectionBorder3D;
        internal Border MOTSelectionBorder;
        internal Border Telemetry2D;
        internal Border WaitBorder;

        internal StackPanel Mode2DOptions;
        internal StackPanel PanControls;
        internal StackPanel MoveComponentStack;
        internal StackPanel MoveControls;
        internal StackPanel RotationControlsStack;
        internal StackPanel UnderlayButtonStack;
        internal StackPanel ActiveUnderlayControlsStack;
        internal StackPanel MoveUnderlayStack;
        internal StackPanel Mode3DOptions;
        internal StackPanel PaperSize3DStack;
        internal StackPanel ZoomInOutStack;
        internal StackPanel PanControls3D;
        internal StackPanel ShowUnderlay3DStack;
        internal StackPanel PaperSize2DStack;
        internal StackPanel MoveQuavivanTextStack;
        internal StackPanel MoveTextBoxesStack;
        internal StackPanel SoldBar;
        internal StackPanel SetPrintArea;
        internal StackPanel PrintAreaMoveControls;
        internal StackPanel FOTTableControls;
        internal StackPanel MOTPaperSize2DStack;
        internal StackPanel MOTControlsStack;
        internal StackPanel FT_Stack;
        internal StackPanel SetMOTPrintArea;
        internal StackPanel MOTPrintAreaMoveControls;
        internal StackPanel Telem3DStack;
        internal StackPanel TelemHeaderStack;
        internal StackPanel Preliminary2DButtonStack;
        internal StackPanel MovePolyStack;
        internal StackPanel DimStack;
        internal StackPanel DevTools2D1;
        internal StackPanel DimensionBar;
        internal StackPanel LeaderArrowMainStack;
        internal StackPanel AreaSamplesStack;
        internal StackPanel SamplesStack;
        internal StackPanel FootingSnapStack;

        /// <summary>
        /// Several buttons share a handler. DeleteAllQuavivanTextLabelsBtn and
        /// DeleteAllTextLabelsBtn both run DeleteAllTextLabelsBtn_Click, RefreshAreaEstimateBtn1
        /// and RefreshAreaEstimateBtn both run RefreshAreaEstimateBtn_Click, and the six SetCamera
        /// buttons all run SetCameraBtn_Click. btnAutoSizePrintArea and btnAutoSizeMOTPrintArea
        /// share btnAutoSizePrintArea_Click, so that handler must pick the print area from its
        /// sender. PrintAreaSep and CreateDimensionPromptsBtn get no Click handler here.
        /// </summary>
        internal Button btnSave;
        internal Button btnZoomExtents;
        internal Button btnRotateComponentDegrees;
        internal Button btnRotateComponentLeft;
        internal Button btnRotateComponentRight;
        internal Button ManageUnderlaysBtn;
        internal Button btnAddUnderlay2;
        internal Button BtnRemoveUnderlay;
        internal Button btnRotateUnderlayDegrees;
        internal Button btnRotLeftUnderlay;
        internal Button btnRotRightUnderlay;
        internal Button UnderlayInformationBtn;
        internal Button btnSetUnderlayAxis;
        internal Button ResetUnderlayAxisBtn;
        internal Button ResetUnderlayMarginBtn;
        internal Button SaveUnderlayToDiskBtn;
        internal Button Save3DBtn;
        internal Button btnZoomExtents3D;
        internal Button ToggleUnderlay3DBtn;
        internal Button ShowExtents3DBtn;
        internal Button ShowDrawingCanvas3DBtn;
        internal Button ShowAllUZ3DBtn;
        internal Button ShowAllMarkings3DBtn;
        internal Button btnViewManager;
        internal Button btnSaveView;
        internal Button CreateTextLabelsBtn;
        internal Button DeleteAllQuavivanTextLabelsBtn;
        internal Button btnAddTextBtn;
        internal Button DeleteAllTextLabelsBtn;
        internal Button UpdateAllPCTbFontSizeBtn;
        internal Button btnAddUseZoneText;
        internal Button btnAddSlideText;
        internal Button PrintAreaSep;
        internal Button btnAutoSizePrintArea;
        internal Button btnToggleInches;
        internal Button RefreshMOTBtn;
        internal Button btnAutoSizeMOTPrintArea;
        internal Button ToggleDimensionsBtn;
        internal Button SetCameraDistBtn;
        internal Button SetCameraAngleBtn;
        internal Button SetCameraRotationBtn;
        internal Button SetCameraTargetXBtn;
        internal Button SetCameraTargetYBtn;
        internal Button SetCameraTargetZBtn;
        internal Button CreateCrosshairBtn;
        internal Button CreateLineBtn;
        internal Button SaveSitePlan3DRender;
        internal Button ShowFootingsBtn;
        internal Button ToggleDevMarkingsBtn;
        internal Button ResetAndCloseBtn;
        internal Button BtnResetRect;
        internal Button DeleteAllPolygonsBtn;
        internal Button ShowAllLinesInLineGroupBtn;
        internal Button AddAllLinesToLineGroupBtn;
        internal Button AddLineToLineGroupBtn;
        internal Button RemoveLineFromLineGroupBtn;
        internal Button RemoveAllLinesFromLineGroupBtn;
        internal Button ConvertLineGroupToPolygonBtn;
        internal Button CreateDimBtn;
        internal Button GetDistanceBtn;
        internal Button Create2DCrosshairBtn;
        internal Button Delete2DCrosshairsBtn;
        internal Button CreateAlignedHDimBtn;
        internal Button CreateAlignedVDimBtn;
        internal Button CreateAlignedVertHorizDimBtn;
        internal Button CreateDimensionBtn;
        internal Button CreateDimensionPromptsBtn;
        internal Button DeleteAllDimensionsBtn;
        internal Button btnClearAllLeaders;
        internal Button btnResetLeaders;
        internal Button btnSetLeaders;
        internal Button RefreshAreaEstimateBtn1;
        internal Button RefreshAreaEstimateBtn;

        /// <summary>
        /// Nine drawing tools call ToolBtn_Click from Checked. MoveToolBtn calls it from Click, so
        /// it runs when the button is pressed off as well as on. All ten tools call UnChecked_Click
        /// when unchecked. btnTogglePrintArea and btnToggleMOTPrintArea share
        /// btnTogglePrintArea_Click.
        /// </summary>
        internal ToggleButton btnZoomWindow;
        internal ToggleButton ToggleGuidesBtn;
        internal ToggleButton ShowPostHeightBtn;
        internal ToggleButton btnTogglePrintArea;
        internal ToggleButton ToggleMarkingsGeoBtn;
        internal ToggleButton btnHideCompositeZone1;
        internal ToggleButton btnToggleMOTPrintArea;
        internal ToggleButton DrawingCanvasBtn;
        internal ToggleButton TextToolBtn;
        internal ToggleButton RectangleToolBtn;
        internal ToggleButton EllipseToolBtn;
        internal ToggleButton PolygonToolBtn;
        internal ToggleButton LineToolBtn;
        internal ToggleButton ArcToolBtn;
        internal ToggleButton Arc3ToolBtn;
        internal ToggleButton MoveToolBtn;
        internal ToggleButton MeasureToolBtn;
        internal ToggleButton SelectionToolBtn;
        internal ToggleButton btnShowCompositeZone;
        internal ToggleButton btnHideCompositeZone;

        /// <summary>
        /// RepeatButtons raise Click again and again while held, so each handler here runs once per
        /// repeat and moves or scales by one step each time. Each direction group shares one
        /// handler, e.g. the four pan buttons all call BtnPan_Click, and the handler picks the
        /// direction from the sender. The site and MOT selection-box buttons share the same
        /// print-area handlers.
        /// </summary>
        internal RepeatButton btnZoomIn;
        internal RepeatButton btnZoomOut;
        internal RepeatButton btnPanLeft;
        internal RepeatButton btnPanUp;
        internal RepeatButton btnPanDown;
        internal RepeatButton btnPanRight;
        internal RepeatButton btnMoveLeft;
        internal RepeatButton btnMoveUp;
        internal RepeatButton btnMoveDown;
        internal RepeatButton btnMoveRight;
        internal RepeatButton btnMoveUnderlayRight;
        internal RepeatButton btnMoveUnderlayDown;
        internal RepeatButton btnMoveUnderlayUp;
        internal RepeatButton btnMoveUnderlayLeft;
        internal RepeatButton btnZoomIn3D;
        internal RepeatButton btnZoomOut3D;
        internal RepeatButton btnRotateLeft3D;
        internal RepeatButton btnRotateRight3D;
        internal RepeatButton btnCameraUp;
        internal RepeatButton btnCameraDown;
        internal RepeatButton btnPanLeft3D;
        internal RepeatButton btnPanUp3D;
        internal RepeatButton btnPanDown3D;
        internal RepeatButton btnPanRight3D;
        internal RepeatButton MoveAllTextLeft;
        internal RepeatButton MoveAllTextUp;
        internal RepeatButton MoveAllTextDown;
        internal RepeatButton MoveAllTextRight;
        internal RepeatButton MoveAllTextBoxesLeft;
        internal RepeatButton MoveAllTextBoxesUp;
        internal RepeatButton MoveAllTextBoxesDown;
        internal RepeatButton MoveAllTextBoxesRight;
        internal RepeatButton ScaleSelectionBoxUp;
        internal RepeatButton ScaleSelectionBoxDown;
        internal RepeatButton MoveSelectionBoxLeft;
        internal RepeatButton MoveSelectionBoxUp;
        internal RepeatButton MoveSelectionBoxDown;
        internal RepeatButton MoveSelectionBoxRight;
        /// <summary>
        /// The column buttons share MOT_ColumnsChange_Click, while the row buttons each have their
        /// own handler, FOT_RowsUp_Click and FOT_RowsDown_Click.
        /// </summary>
        internal RepeatButton MOT_FontSizeUp;
        internal RepeatButton MOT_FontSizeDown;
        internal RepeatButton btnIncrease_MOT_TableFontSize;
        internal RepeatButton btnDecrease_MOT_TableFontSize;
        internal RepeatButton MOT_ColumnsUp;
        internal RepeatButton MOT_ColumnsDown;
        internal RepeatButton MOT_RowsUp;
        internal RepeatButton MOT_RowsDown;
        internal RepeatButton Move_MOT_TableLeft;
        internal RepeatButton Move_MOT_TableUp;
        internal RepeatButton Move_MOT_TableDown;
        internal RepeatButton Move_MOT_TableRight;
        internal RepeatButton MoveMountLocationsTableLeft;
        internal RepeatButton MoveMountLocationsTableUp;
        internal RepeatButton MoveMountLocationsTableDown;
        internal RepeatButton MoveMountLocationsTableRight;
        internal RepeatButton ScaleMOTSelectionBoxUp;
        internal RepeatButton ScaleMOTSelectionBoxDown;
        internal RepeatButton MoveMOTSelectionBoxLeft;
        internal RepeatButton MoveMOTSelectionBoxUp;
        internal RepeatButton MoveMOTSelectionBoxDown;
        internal RepeatButton MoveMOTSelectionBoxRight;
        internal RepeatButton btnPanPolyRight;
        internal RepeatButton btnPanPolyDown;
        internal RepeatButton btnPanPolyUp;
        internal RepeatButton btnPanPolyLeft;
        internal RepeatButton btnIncreaseLeaderArrowLength;
        internal RepeatButton btnDecreaseLeaderArrowLength;
        internal RepeatButton btnIncreaseLeaderArrowWidth;
        internal RepeatButton btnDecreaseLeaderArrowWidth;
        internal RepeatButton btnIncreaseLeaderArrowThickness;
        internal RepeatButton btnDecreaseLeaderArrowThickness;
        internal RepeatButton btnIncreaseLeaderThickness;
        internal RepeatButton btnDecreaseLeaderThickness;

        /// <summary>
        /// MovAmtTb, CompTextFontSizeTb, SitePlanTextFontSizeTb, TranslateIncrement and
        /// TranslateMOTIncrement all report to MovAmtTb_TextChanged, which therefore runs on every
        /// keystroke in any of the five.
        /// </summary>
        internal TextBox MovAmtTb;
        internal TextBox UnderlayMovAmtTb;
        internal TextBox CompTextFontSizeTb;
        internal TextBox SitePlanTextFontSizeTb;
        internal TextBox ZoomIncrement;
        internal TextBox TranslateIncrement;
        internal TextBox MOTLabelFontSizeTb;
        internal TextBox MOTFontSizeTb;
        /// <summary>
        /// These two boxes have TextChanged handlers of their own, separate from their up and down
        /// buttons.
        /// </summary>
        internal TextBox MOT_ColumnsTb;
        internal TextBox MOT_RowsTb;
        internal TextBox MOTZoomIncrement;
        internal TextBox TranslateMOTIncrement;
        internal TextBox CameraTypeBox;
        internal TextBox CameraDistanceBox;
        internal TextBox CameraAngleBox;
        internal TextBox RotationAngleBox;
        internal TextBox TargetXBox;
        internal TextBox TargetZBox;
        internal TextBox TargetYBox;
        internal TextBox X1Y1Z1TB;
        internal TextBox X2Y2Z2TB;
        internal TextBox RectWidthTb;
        internal TextBox RectLengthTb;
        internal TextBox PolyCountTb;
        internal TextBox MoveIncrementTb;
        internal TextBox X1Y1_2D;
        internal TextBox X2Y2_2D;
        internal TextBox DistanceTb;
        internal TextBox XY_2D;
        internal TextBox LeaderLengthTb;
        /// <summary>
        /// The four leader boxes handle KeyDown and LostFocus rather than TextChanged, so a typed
        /// value reaches their handlers only on a key press or when focus leaves the box.
        /// </summary>
        internal TextBox LeaderArrowLength;
        internal TextBox LeaderArrowWidth;
        internal TextBox LeaderArrowThickness;
        internal TextBox LeaderThickness;
        internal TextBox SamplesTb;
        internal TextBox SnapRadiusTb;
        internal TextBox ActiveToolTb;
        internal TextBox ActiveToolInstructionsTb;
        internal TextBox UtilityMsgTb;
        internal TextBox WaitTb;

        internal TextBlock RotationDegrees;
        internal TextBlock UnderlayRotationDegrees;

        /// <summary>
        /// Only cmbViews and SoldNotesCb get a SelectionChanged handler here.
        /// </summary>
        internal ComboBox UnderlaySelectionCb;
        internal ComboBox PaperSize3DCb;
        internal ComboBox cmbViews;
        internal ComboBox PaperSize2DCb;
        internal ComboBox SoldNotesCb;
        internal ComboBox MOTPaperSize2DCb;

        internal Label NotesLbl;
        internal Label PassthroughLabel;
        internal Label XPos;
        internal Label YPos;
        internal Label ZoomAmt;
        internal Label AreaLbl;

        /// <summary>
        /// Subscribed through Click, which fires on user clicks but not when IsChecked is set from
        /// code.
        /// </summary>
        internal CheckBox Lock_MOT_MLT;

        internal Expander InstructionsExp;
        internal Expander DrawingCanvasExp;
        internal Expander RectangleSizeExp;
        internal Expander DimensionExp;
        internal Expander LeaderArrowsExp;

        internal Image LeaderArrowLengthImage;
        internal Image LeaderArrowWidthImage;
        internal Image LeaderArrowThicknessImage;
        internal Image LeaderThicknessImage;

        internal Canvas ArrowPreviewCanvas;
        internal Canvas UnderlayCanvas;
        internal Canvas DrawingCanvas;

        /// <summary>
        /// These three lines belong with ArrowPreviewCanvas and the leader arrow settings, but
        /// InitializeComponent does not add them to the canvas.
        /// </summary>
        internal Line ArrowheadLine1;
        internal Line ArrowheadLine2;
        internal Line ArrowLine;

        /// <summary>
        /// PassthroughLabel is the only element near the 3D viewport that gets a handler here,
        /// MouseDown. DrawingCanvas sends its wheel events to Window_MouseWheel, while MainGrid
        /// uses Grid_MouseWheel.
        /// </summary>
        internal ScrollViewer SitePlan2DScroller;
        internal PanelControl2D SitePlan2D;
        internal SiteViewport3D SitePlanViewport3D;

        // Gives the element its name and registers it in the window's name scope
        private T Named<T>(T element, string name) where T : DependencyObject
        {
            // Sets the Name property first, so the element reports the same name that is
            // registered for it.
            element.SetValue(FrameworkElement.NameProperty, name);
            // Adds the name to the window's name scope, which makes FindName and ElementName
            // bindings able to find the element. NameScope throws if the name is already
            // registered, so every name passed in must be unique within the window.
            RegisterName(name, element);
            // Returns the same instance with its type kept, so the caller can name an element and
            // store it in one expression.
            return element;
        }

        /// <summary>
        /// The name scope must be set before the first Named call, because RegisterName needs a
        /// scope on the window. Elements are then built in toolbar-group order, and each handler is
        /// subscribed right after its control is created. The handlers are defined in other parts
        /// of the class and must keep these exact signatures.
        /// </summary>
        public void InitializeComponent()
        {
            NameScope.SetNameScope(this, new NameScope());

            //------------Window-------------
            OutputSite3DWindow = Named(this, "OutputSite3DWindow");
            OutputSite3DWindow.ContentRendered += Window_ContentRendered;
            OutputSite3DWindow.ContextMenuOpening += Window_ContextMenuOpening;
            OutputSite3DWindow.Closing += Window_Closing;

            MainGrid = Named(new Grid(), "MainGrid");
            MainGrid.KeyDown += Grid_KeyDown;
            MainGrid.KeyUp += Grid_KeyUp;
            MainGrid.MouseWheel += Grid_MouseWheel;
            MainGrid.MouseMove += Grid_MouseMove;
            MainGrid.MouseDown += MainGrid_MouseDown;
            MainGrid.SizeChanged += Grid_SizeChanged;
            Content = MainGrid;

            SitePlan3DBorder = Named(new Border(), "SitePlan3DBorder");
            MainGrid.Children.Add(SitePlan3DBorder);

            SitePlan3DGrid = Named(new Grid(), "SitePlan3DGrid");
            SitePlan3DBorder.Child = SitePlan3DGrid;

            Row2D = Named(new RowDefinition(), "Row2D");
            Row3D = Named(new RowDefinition(), "Row3D");
            Row2DSiteControls = Named(new RowDefinition(), "Row2DSiteControls");
            RowFootings = Named(new RowDefinition(), "RowFootings");
            Row3DTelem = Named(new RowDefinition(), "Row3DTelem");
            SitePlan3DGrid.RowDefinitions.Add(Row2D);
            SitePlan3DGrid.RowDefinitions.Add(Row3D);
            SitePlan3DGrid.RowDefinitions.Add(Row2DSiteControls);
            SitePlan3DGrid.RowDefinitions.Add(RowFootings);
            SitePlan3DGrid.RowDefinitions.Add(Row3DTelem);

            //------------2D controls-------------
            ModeSwitch2D = Named(new SliderSwitch(), "ModeSwitch2D");
            Mode2DOptions = Named(new StackPanel(), "Mode2DOptions");
            btnSave = Named(new Button(), "btnSave");

            btnZoomWindow = Named(new ToggleButton(), "btnZoomWindow");
            btnZoomWindow.Click += BtnZoomWindow_Click;
            btnZoomExtents = Named(new Button(), "btnZoomExtents");
            btnZoomExtents.Click += BtnZoomExtents_Click;

            ZoomControls = Named(new Border(), "ZoomControls");
            btnZoomIn = Named(new RepeatButton(), "btnZoomIn");
            btnZoomIn.Click += BtnZoomIn_Click;
            btnZoomOut = Named(new RepeatButton(), "btnZoomOut");
            btnZoomOut.Click += BtnZoomOut_Click;

            PanControls = Named(new StackPanel(), "PanControls");
            btnPanLeft = Named(new RepeatButton(), "btnPanLeft");
            btnPanLeft.Click += BtnPan_Click;
            btnPanUp = Named(new RepeatButton(), "btnPanUp");
            btnPanUp.Click += BtnPan_Click;
            btnPanDown = Named(new RepeatButton(), "btnPanDown");
            btnPanDown.Click += BtnPan_Click;
            btnPanRight = Named(new RepeatButton(), "btnPanRight");
            btnPanRight.Click += BtnPan_Click;

            MoveComponentStack = Named(new StackPanel(), "MoveComponentStack");
            MovementBorder = Named(new Border(), "MovementBorder");
            MovAmtTb = Named(new TextBox(), "MovAmtTb");
            MovAmtTb.TextChanged += MovAmtTb_TextChanged;
            MoveControls = Named(new StackPanel(), "MoveControls");
            btnMoveLeft = Named(new RepeatButton(), "btnMoveLeft");
            btnMoveLeft.Click += BtnMove_Click;
            btnMoveUp = Named(new RepeatButton(), "btnMoveUp");
            btnMoveUp.Click += BtnMove_Click;
            btnMoveDown = Named(new RepeatButton(), "btnMoveDown");
            btnMoveDown.Click += BtnMove_Click;
            btnMoveRight = Named(new RepeatButton(), "btnMoveRight");
            btnMoveRight.Click += BtnMove_Click;

            RotationControlsStack = Named(new StackPanel(), "RotationControlsStack");
            RotationControls = Named(new Border(), "RotationControls");
            btnRotateComponentDegrees = Named(new Button(), "btnRotateComponentDegrees");
            btnRotateComponentDegrees.Click += BtnRotateComponentDegrees_Click;
            RotationDegrees = Named(new TextBlock(), "RotationDegrees");
            btnRotateComponentLeft = Named(new Button(), "btnRotateComponentLeft");
            btnRotateComponentLeft.Click += BtnRotateComponent_Click;
            btnRotateComponentRight = Named(new Button(), "btnRotateComponentRight");
            btnRotateComponentRight.Click += BtnRotateComponent_Click;

            ToggleGuidesBtn = Named(new ToggleButton(), "ToggleGuidesBtn");
            ToggleGuidesBtn.Click += ToggleGuidesBtn_Click;
            ShowPostHeightBtn = Named(new ToggleButton(), "ShowPostHeightBtn");
            ShowPostHeightBtn.Click += ShowPostHeightBtn_Click;

            //------------Underlay controls-------------
            UnderlayButtonStack = Named(new StackPanel(), "UnderlayButtonStack");
            UnderlaySelectionCb = Named(new ComboBox(), "UnderlaySelectionCb");
            ManageUnderlaysBtn = Named(new Button(), "ManageUnderlaysBtn");
            ManageUnderlaysBtn.Click += ManageUnderlaysBtn_Click;
            btnAddUnderlay2 = Named(new Button(), "btnAddUnderlay2");
            btnAddUnderlay2.Click += BtnAddUnderlay_Click;

            ActiveUnderlayControlsStack = Named(new StackPanel(), "ActiveUnderlayControlsStack");
            BtnRemoveUnderlay = Named(new Button(), "BtnRemoveUnderlay");
            BtnRemoveUnderlay.Click += BtnRemoveUnderlay_Click;
            btnRotateUnderlayDegrees = Named(new Button(), "btnRotateUnderlayDegrees");
            btnRotateUnderlayDegrees.Click += btnRotateUnderlayDegrees_Click;
            UnderlayRotationDegrees = Named(new TextBlock(), "UnderlayRotationDegrees");
            btnRotLeftUnderlay = Named(new Button(), "btnRotLeftUnderlay");
            btnRotLeftUnderlay.Click += btnRotLeftUnderlay_Click;
            btnRotRightUnderlay = Named(new Button(), "btnRotRightUnderlay");
            btnRotRightUnderlay.Click += btnRotRightUnderlay_Click;

            UnderlayMovementBorder = Named(new Border(), "UnderlayMovementBorder");
            UnderlayMovAmtTb = Named(new TextBox(), "UnderlayMovAmtTb");
            UnderlayMovAmtTb.TextChanged += UnderlayMovAmtTb_TextChanged;
            UnderlayBorder = Named(new Border(), "UnderlayBorder");
            MoveUnderlayStack = Named(new StackPanel(), "MoveUnderlayStack");
            btnMoveUnderlayRight = Named(new RepeatButton(), "btnMoveUnderlayRight");
            btnMoveUnderlayRight.Click += BtnMoveUnderlay_Click;
            btnMoveUnderlayDown = Named(new RepeatButton(), "btnMoveUnderlayDown");
            btnMoveUnderlayDown.Click += BtnMoveUnderlay_Click;
            btnMoveUnderlayUp = Named(new RepeatButton(), "btnMoveUnderlayUp");
            btnMoveUnderlayUp.Click += BtnMoveUnderlay_Click;
            btnMoveUnderlayLeft = Named(new RepeatButton(), "btnMoveUnderlayLeft");
            btnMoveUnderlayLeft.Click += BtnMoveUnderlay_Click;

            UnderlayInformationBtn = Named(new Button(), "UnderlayInformationBtn");
            UnderlayInformationBtn.Click += UnderlayInformationBtn_Click;
            btnSetUnderlayAxis = Named(new Button(), "btnSetUnderlayAxis");
            btnSetUnderlayAxis.Click += SetUnderlayAxisBtn_Click;
            ResetUnderlayAxisBtn = Named(new Button(), "ResetUnderlayAxisBtn");
            ResetUnderlayAxisBtn.Click += ResetUnderlayAxisBtn_Click;
            ResetUnderlayMarginBtn = Named(new Button(), "ResetUnderlayMarginBtn");
            ResetUnderlayMarginBtn.Click += ResetUnderlayMarginBtn_Click;
            SaveUnderlayToDiskBtn = Named(new Button(), "SaveUnderlayToDiskBtn");
            SaveUnderlayToDiskBtn.Click += SaveUnderlayToDiskBtn_Click;

            MarkingControls = Named(new Border(), "MarkingControls");

            //------------3D controls-------------
            ModeSwitch3D = Named(new SliderSwitch(), "ModeSwitch3D");
            Mode3DOptions = Named(new StackPanel(), "Mode3DOptions");
            Save3DBtn = Named(new Button(), "Save3DBtn");
            Save3DBtn.Click += Save3Dbtn_Click;
            PaperSize3DStack = Named(new StackPanel(), "PaperSize3DStack");
            PaperSize3DCb = Named(new ComboBox(), "PaperSize3DCb");
            btnZoomExtents3D = Named(new Button(), "btnZoomExtents3D");
            btnZoomExtents3D.Click += BtnZoomExtents3D_Click;

            ZoomInOutStack = Named(new StackPanel(), "ZoomInOutStack");
            btnZoomIn3D = Named(new RepeatButton(), "btnZoomIn3D");
            btnZoomIn3D.Click += BtnZoom3D_Click;
            btnZoomOut3D = Named(new RepeatButton(), "btnZoomOut3D");
            btnZoomOut3D.Click += BtnZoom3D_Click;
            btnRotateLeft3D = Named(new RepeatButton(), "btnRotateLeft3D");
            btnRotateLeft3D.Click += BtnRotateCamera3D_Click;
            btnRotateRight3D = Named(new RepeatButton(), "btnRotateRight3D");
            btnRotateRight3D.Click += BtnRotateCamera3D_Click;
            btnCameraUp = Named(new RepeatButton(), "btnCameraUp");
            btnCameraUp.Click += BtnRotateCamera3D_Click;
            btnCameraDown = Named(new RepeatButton(), "btnCameraDown");
            btnCameraDown.Click += BtnRotateCamera3D_Click;

            PanControls3D = Named(new StackPanel(), "PanControls3D");
            btnPanLeft3D = Named(new RepeatButton(), "btnPanLeft3D");
            btnPanLeft3D.Click += BtnPan3D_Click;
            btnPanUp3D = Named(new RepeatButton(), "btnPanUp3D");
            btnPanUp3D.Click += BtnPan3D_Click;
            btnPanDown3D = Named(new RepeatButton(), "btnPanDown3D");
            btnPanDown3D.Click += BtnPan3D_Click;
            btnPanRight3D = Named(new RepeatButton(), "btnPanRight3D");
            btnPanRight3D.Click += BtnPan3D_Click;

            ShowUnderlay3DStack = Named(new StackPanel(), "ShowUnderlay3DStack");
            ToggleUnderlay3DBtn = Named(new Button(), "ToggleUnderlay3DBtn");
            ToggleUnderlay3DBtn.Click += ShowUnderlay3DBtn_Click;
            ShowExtents3DBtn = Named(new Button(), "ShowExtents3DBtn");
            ShowExtents3DBtn.Click += ShowExtents3DBtn_Click;
            ShowDrawingCanvas3DBtn = Named(new Button(), "ShowDrawingCanvas3DBtn");
            ShowDrawingCanvas3DBtn.Click += ShowDrawingCanvas3DBtn_Click;
            ShowAllUZ3DBtn = Named(new Button(), "ShowAllUZ3DBtn");
            ShowAllUZ3DBtn.Click += ShowAllUZ3DBtn_Click;
            ShowAllMarkings3DBtn = Named(new Button(), "ShowAllMarkings3DBtn");
            ShowAllMarkings3DBtn.Click += ShowAllMarkings_Click;

            btnViewManager = Named(new Button(), "btnViewManager");
            btnViewManager.Click += BtnViewManager;
            btnSaveView = Named(new Button(), "btnSaveView");
            btnSaveView.Click += Btn_SaveCurrentViewClick;
            cmbViews = Named(new ComboBox(), "cmbViews");
            cmbViews.SelectionChanged += Combobox_SelectedViewChanged;

            //------------Text controls-------------
            TextControls = Named(new Border(), "TextControls");
            PaperSize2DStack = Named(new StackPanel(), "PaperSize2DStack");
            PaperSize2DCb = Named(new ComboBox(), "PaperSize2DCb");
            CreateTextLabelsBtn = Named(new Button(), "CreateTextLabelsBtn");
            CreateTextLabelsBtn.Click += CreateTextLabelsBtn_Click;
            DeleteAllQuavivanTextLabelsBtn = Named(new Button(), "DeleteAllQuavivanTextLabelsBtn");
            DeleteAllQuavivanTextLabelsBtn.Click += DeleteAllTextLabelsBtn_Click;
            btnAddTextBtn = Named(new Button(), "btnAddTextBtn");
            btnAddTextBtn.Click += btnAddTextBtn_Click;
            DeleteAllTextLabelsBtn = Named(new Button(), "DeleteAllTextLabelsBtn");
            DeleteAllTextLabelsBtn.Click += DeleteAllTextLabelsBtn_Click;

            CompontTextFontSizeBorder = Named(new Border(), "CompontTextFontSizeBorder");
            CompTextFontSizeTb = Named(new TextBox(), "CompTextFontSizeTb");
            CompTextFontSizeTb.TextChanged += MovAmtTb_TextChanged;
            UpdateAllPCTbFontSizeBtn = Named(new Button(), "UpdateAllPCTbFontSizeBtn");
            UpdateAllPCTbFontSizeBtn.Click += UpdateAllPCTbFontSizeBtn_Click;

            MoveQuavivanTextStack = Named(new StackPanel(), "MoveQuavivanTextStack");
            MoveAllTextLeft = Named(new RepeatButton(), "MoveAllTextLeft");
            MoveAllTextLeft.Click += MoveAllText_Click;
            MoveAllTextUp = Named(new RepeatButton(), "MoveAllTextUp");
            MoveAllTextUp.Click += MoveAllText_Click;
            MoveAllTextDown = Named(new RepeatButton(), "MoveAllTextDown");
            MoveAllTextDown.Click += MoveAllText_Click;
            MoveAllTextRight = Named(new RepeatButton(), "MoveAllTextRight");
            MoveAllTextRight.Click += MoveAllText_Click;

            MoveTextBoxesStack = Named(new StackPanel(), "MoveTextBoxesStack");
            MoveAllTextBoxesLeft = Named(new RepeatButton(), "MoveAllTextBoxesLeft");
            MoveAllTextBoxesLeft.Click += MoveAllTextBoxes_Click;
            MoveAllTextBoxesUp = Named(new RepeatButton(), "MoveAllTextBoxesUp");
            MoveAllTextBoxesUp.Click += MoveAllTextBoxes_Click;
            MoveAllTextBoxesDown = Named(new RepeatButton(), "MoveAllTextBoxesDown");
            MoveAllTextBoxesDown.Click += MoveAllTextBoxes_Click;
            MoveAllTextBoxesRight = Named(new RepeatButton(), "MoveAllTextBoxesRight");
            MoveAllTextBoxesRight.Click += MoveAllTextBoxes_Click;

            SoldBar = Named(new StackPanel(), "SoldBar");
            NotesLbl = Named(new Label(), "NotesLbl");
            SoldNotesCb = Named(new ComboBox(), "SoldNotesCb");
            SoldNotesCb.SelectionChanged += SoldNotesCb_SelectionChanged;
            btnAddUseZoneText = Named(new Button(), "btnAddUseZoneText");
            btnAddUseZoneText.Click += btnAddUseZoneText_Click;
            btnAddSlideText = Named(new Button(), "btnAddSlideText");
            btnAddSlideText.Click += btnAddSlideText_Click;

            SitePlanTextFontSizeBorder = Named(new Border(), "SitePlanTextFontSizeBorder");
            SitePlanTextFontSizeTb = Named(new TextBox(), "SitePlanTextFontSizeTb");
            SitePlanTextFontSizeTb.TextChanged += MovAmtTb_TextChanged;

            //------------Print area-------------
            PrintAreaSep = Named(new Button(), "PrintAreaSep");
            btnTogglePrintArea = Named(new ToggleButton(), "btnTogglePrintArea");
            btnTogglePrintArea.Click += btnTogglePrintArea_Click;
            SetPrintArea = Named(new StackPanel(), "SetPrintArea");
            btnAutoSizePrintArea = Named(new Button(), "btnAutoSizePrintArea");
            btnAutoSizePrintArea.Click += btnAutoSizePrintArea_Click;
            ZoomIncrement = Named(new TextBox(), "ZoomIncrement");
            ScaleSelectionBoxUp = Named(new RepeatButton(), "ScaleSelectionBoxUp");
            ScaleSelectionBoxUp.Click += IncreasePrintArea_Click;
            ScaleSelectionBoxDown = Named(new RepeatButton(), "ScaleSelectionBoxDown");
            ScaleSelectionBoxDown.Click += DecreasePrintArea_Click;

            PrintAreaMoveControls = Named(new StackPanel(), "PrintAreaMoveControls");
            TranslateBorder = Named(new Border(), "TranslateBorder");
            TranslateIncrement = Named(new TextBox(), "TranslateIncrement");
            TranslateIncrement.TextChanged += MovAmtTb_TextChanged;
            MoveSelectionBoxLeft = Named(new RepeatButton(), "MoveSelectionBoxLeft");
            MoveSelectionBoxLeft.Click += MovePrintAreaLeft_Click;
            MoveSelectionBoxUp = Named(new RepeatButton(), "MoveSelectionBoxUp");
            MoveSelectionBoxUp.Click += MovePrintAreaUp_Click;
            MoveSelectionBoxDown = Named(new RepeatButton(), "MoveSelectionBoxDown");
            MoveSelectionBoxDown.Click += MovePrintAreaDown_Click;
            MoveSelectionBoxRight = Named(new RepeatButton(), "MoveSelectionBoxRight");
            MoveSelectionBoxRight.Click += MovePrintAreaRight_Click;

            //------------Mount tables-------------
            FOTTableControls = Named(new StackPanel(), "FOTTableControls");
            btnToggleInches = Named(new Button(), "btnToggleInches");
            btnToggleInches.Click += btnToggleInches_Click;
            MOTPaperSize2DStack = Named(new StackPanel(), "MOTPaperSize2DStack");
            MOTPaperSize2DCb = Named(new ComboBox(), "MOTPaperSize2DCb");
            ToggleMarkingsGeoBtn = Named(new ToggleButton(), "ToggleMarkingsGeoBtn");
            ToggleMarkingsGeoBtn.Click += ToggleMarkingsGeoBtn_Click;
            btnHideCompositeZone1 = Named(new ToggleButton(), "btnHideCompositeZone1");
            btnHideCompositeZone1.Click += btnHideCompositeZone1_Click;

            MOTControlsStack = Named(new StackPanel(), "MOTControlsStack");
            RefreshMOTBtn = Named(new Button(), "RefreshMOTBtn");
            RefreshMOTBtn.Click += RefreshMOTBtn_Click;
            MOTLabelFontSizeBorder = Named(new Border(), "MOTLabelFontSizeBorder");
            MOTLabelFontSizeTb = Named(new TextBox(), "MOTLabelFontSizeTb");
            MOT_FontSizeUp = Named(new RepeatButton(), "MOT_FontSizeUp");
            MOT_FontSizeUp.Click += MOT_LabelFontSize_Click;
            MOT_FontSizeDown = Named(new RepeatButton(), "MOT_FontSizeDown");
            MOT_FontSizeDown.Click += MOT_LabelFontSize_Click;
            MOTFontSizeBorder = Named(new Border(), "MOTFontSizeBorder");
            MOTFontSizeTb = Named(new TextBox(), "MOTFontSizeTb");
            btnIncrease_MOT_TableFontSize = Named(new RepeatButton(), "btnIncrease_MOT_TableFontSize");
            btnIncrease_MOT_TableFontSize.Click += btn_MOT_TableFontSize_Click;
            btnDecrease_MOT_TableFontSize = Named(new RepeatButton(), "btnDecrease_MOT_TableFontSize");
            btnDecrease_MOT_TableFontSize.Click += btn_MOT_TableFontSize_Click;

            MOT_ColumnsTb = Named(new TextBox(), "MOT_ColumnsTb");
            MOT_ColumnsTb.TextChanged += MOT_Columns_TextChanged;
            MOT_ColumnsUp = Named(new RepeatButton(), "MOT_ColumnsUp");
            MOT_ColumnsUp.Click += MOT_ColumnsChange_Click;
            MOT_ColumnsDown = Named(new RepeatButton(), "MOT_ColumnsDown");
            MOT_ColumnsDown.Click += MOT_ColumnsChange_Click;
            MOT_RowsTb = Named(new TextBox(), "MOT_RowsTb");
            MOT_RowsTb.TextChanged += MOT_Rows_TextChanged;
            MOT_RowsUp = Named(new RepeatButton(), "MOT_RowsUp");
            MOT_RowsUp.Click += FOT_RowsUp_Click;
            MOT_RowsDown = Named(new RepeatButton(), "MOT_RowsDown");
            MOT_RowsDown.Click += FOT_RowsDown_Click;

            Move_MOT_TableLeft = Named(new RepeatButton(), "Move_MOT_TableLeft");
            Move_MOT_TableLeft.Click += Move_MOT_Table_Click;
            Move_MOT_TableUp = Named(new RepeatButton(), "Move_MOT_TableUp");
            Move_MOT_TableUp.Click += Move_MOT_Table_Click;
            Move_MOT_TableDown = Named(new RepeatButton(), "Move_MOT_TableDown");
            Move_MOT_TableDown.Click += Move_MOT_Table_Click;
            Move_MOT_TableRight = Named(new RepeatButton(), "Move_MOT_TableRight");
            Move_MOT_TableRight.Click += Move_MOT_Table_Click;

            FT_Stack = Named(new StackPanel(), "FT_Stack");
            MoveMountLocationsTableLeft = Named(new RepeatButton(), "MoveMountLocationsTableLeft");
            MoveMountLocationsTableLeft.Click += MoveMLT_Click;
            MoveMountLocationsTableUp = Named(new RepeatButton(), "MoveMountLocationsTableUp");
            MoveMountLocationsTableUp.Click += MoveMLT_Click;
            MoveMountLocationsTableDown = Named(new RepeatButton(), "MoveMountLocationsTableDown");
            MoveMountLocationsTableDown.Click += MoveMLT_Click;
            MoveMountLocationsTableRight = Named(new RepeatButton(), "MoveMountLocationsTableRight");
            MoveMountLocationsTableRight.Click += MoveMLT_Click;
            Lock_MOT_MLT = Named(new CheckBox(), "Lock_MOT_MLT");
            Lock_MOT_MLT.Click += Lock_MOT_MLT_Click;

            btnToggleMOTPrintArea = Named(new ToggleButton(), "btnToggleMOTPrintArea");
            btnToggleMOTPrintArea.Click += btnTogglePrintArea_Click;
            SetMOTPrintArea = Named(new StackPanel(), "SetMOTPrintArea");
            btnAutoSizeMOTPrintArea = Named(new Button(), "btnAutoSizeMOTPrintArea");
            btnAutoSizeMOTPrintArea.Click += btnAutoSizePrintArea_Click;
            MOTZoomIncrement = Named(new TextBox(), "MOTZoomIncrement");
            ScaleMOTSelectionBoxUp = Named(new RepeatButton(), "ScaleMOTSelectionBoxUp");
            ScaleMOTSelectionBoxUp.Click += IncreasePrintArea_Click;
            ScaleMOTSelectionBoxDown = Named(new RepeatButton(), "ScaleMOTSelectionBoxDown");
            ScaleMOTSelectionBoxDown.Click += DecreasePrintArea_Click;

            MOTPrintAreaMoveControls = Named(new StackPanel(), "MOTPrintAreaMoveControls");
            TranslateMOTBorder = Named(new Border(), "TranslateMOTBorder");
            TranslateMOTIncrement = Named(new TextBox(), "TranslateMOTIncrement");
            TranslateMOTIncrement.TextChanged += MovAmtTb_TextChanged;
            MoveMOTSelectionBoxLeft = Named(new RepeatButton(), "MoveMOTSelectionBoxLeft");
            MoveMOTSelectionBoxLeft.Click += MovePrintAreaLeft_Click;
            MoveMOTSelectionBoxUp = Named(new RepeatButton(), "MoveMOTSelectionBoxUp");
            MoveMOTSelectionBoxUp.Click += MovePrintAreaUp_Click;
            MoveMOTSelectionBoxDown = Named(new RepeatButton(), "MoveMOTSelectionBoxDown");
            MoveMOTSelectionBoxDown.Click += MovePrintAreaDown_Click;
            MoveMOTSelectionBoxRight = Named(new RepeatButton(), "MoveMOTSelectionBoxRight");
            MoveMOTSelectionBoxRight.Click += MovePrintAreaRight_Click;

            ToggleDimensionsBtn = Named(new Button(), "ToggleDimensionsBtn");
            ToggleDimensionsBtn.Click += ToggleDimensionsBtn_Click;

            //------------3D telemetry-------------
            Telem3DStack = Named(new StackPanel(), "Telem3DStack");
            TelemHeaderStack = Named(new StackPanel(), "TelemHeaderStack");
            SetCameraDistBtn = Named(new Button(), "SetCameraDistBtn");
            SetCameraDistBtn.Click += SetCameraBtn_Click;
            SetCameraAngleBtn = Named(new Button(), "SetCameraAngleBtn");
            SetCameraAngleBtn.Click += SetCameraBtn_Click;
            SetCameraRotationBtn = Named(new Button(), "SetCameraRotationBtn");
            SetCameraRotationBtn.Click += SetCameraBtn_Click;
            SetCameraTargetXBtn = Named(new Button(), "SetCameraTargetXBtn");
            SetCameraTargetXBtn.Click += SetCameraBtn_Click;
            SetCameraTargetYBtn = Named(new Button(), "SetCameraTargetYBtn");
            SetCameraTargetYBtn.Click += SetCameraBtn_Click;
            SetCameraTargetZBtn = Named(new Button(), "SetCameraTargetZBtn");
            SetCameraTargetZBtn.Click += SetCameraBtn_Click;

            CameraTypeBox = Named(new TextBox(), "CameraTypeBox");
            CameraDistanceBox = Named(new TextBox(), "CameraDistanceBox");
            CameraAngleBox = Named(new TextBox(), "CameraAngleBox");
            RotationAngleBox = Named(new TextBox(), "RotationAngleBox");
            TargetXBox = Named(new TextBox(), "TargetXBox");
            TargetZBox = Named(new TextBox(), "TargetZBox");
            TargetYBox = Named(new TextBox(), "TargetYBox");
            X1Y1Z1TB = Named(new TextBox(), "X1Y1Z1TB");
            X2Y2Z2TB = Named(new TextBox(), "X2Y2Z2TB");

            CreateCrosshairBtn = Named(new Button(), "CreateCrosshairBtn");
            CreateCrosshairBtn.Click += CreateCrosshairBtn_Click;
            CreateLineBtn = Named(new Button(), "CreateLineBtn");
            CreateLineBtn.Click += CreateLineBtn_Click;
            SaveSitePlan3DRender = Named(new Button(), "SaveSitePlan3DRender");
            SaveSitePlan3DRender.Click += SaveSitePlan3DRender_Click;

            //------------Drawing canvas tools-------------
            DrawingCanvasColumn = Named(new ColumnDefinition(), "DrawingCanvasColumn");
            Preliminary2DButtonStack = Named(new StackPanel(), "Preliminary2DButtonStack");
            ShowFootingsBtn = Named(new Button(), "ShowFootingsBtn");
            ShowFootingsBtn.Click += ShowFootingsBtn_Click;
            ToggleDevMarkingsBtn = Named(new Button(), "ToggleDevMarkingsBtn");
            ToggleDevMarkingsBtn.Click += ToggleDevMarkingsBtn_Click;
            ResetAndCloseBtn = Named(new Button(), "ResetAndCloseBtn");
            ResetAndCloseBtn.Click += ResetAndCloseBtn_Click;
            MoveStructuresSwitch2D = Named(new SliderSwitch(), "MoveStructuresSwitch2D");
            ZEUnderlaySwitch2D = Named(new SliderSwitch(), "ZEUnderlaySwitch2D");
            InstructionsExp = Named(new Expander(), "InstructionsExp");
            DrawingCanvasExp = Named(new Expander(), "DrawingCanvasExp");
            DrawingCanvasBtn = Named(new ToggleButton(), "DrawingCanvasBtn");

            TextToolBtn = Named(new ToggleButton(), "TextToolBtn");
            TextToolBtn.Checked += ToolBtn_Click;
            TextToolBtn.Unchecked += UnChecked_Click;
            TextToolBtn.MouseDown += TextToolBtn_MouseDown;
            RectangleToolBtn = Named(new ToggleButton(), "RectangleToolBtn");
            RectangleToolBtn.Checked += ToolBtn_Click;
            RectangleToolBtn.Unchecked += UnChecked_Click;
            RectangleToolBtn.MouseDown += RectangleToolBtn_MouseDown;
            EllipseToolBtn = Named(new ToggleButton(), "EllipseToolBtn");
            EllipseToolBtn.Checked += ToolBtn_Click;
            EllipseToolBtn.Unchecked += UnChecked_Click;
            EllipseToolBtn.MouseDown += EllipseToolBtn_MouseDown;

            RectangleSizeExp = Named(new Expander(), "RectangleSizeExp");
            RectWidthTb = Named(new TextBox(), "RectWidthTb");
            RectLengthTb = Named(new TextBox(), "RectLengthTb");
            BtnResetRect = Named(new Button(), "BtnResetRect");
            BtnResetRect.Click += BtnResetRect_Click;

            PolygonToolBtn = Named(new ToggleButton(), "PolygonToolBtn");
            PolygonToolBtn.Checked += ToolBtn_Click;
            PolygonToolBtn.Unchecked += UnChecked_Click;
            PolyCountTb = Named(new TextBox(), "PolyCountTb");
            LineToolBtn = Named(new ToggleButton(), "LineToolBtn");
            LineToolBtn.Checked += ToolBtn_Click;
            LineToolBtn.Unchecked += UnChecked_Click;
            LineToolBtn.MouseDown += LineToolBtn_MouseDown;
            ArcToolBtn = Named(new ToggleButton(), "ArcToolBtn");
            ArcToolBtn.Checked += ToolBtn_Click;
            ArcToolBtn.Unchecked += UnChecked_Click;
            Arc3ToolBtn = Named(new ToggleButton(), "Arc3ToolBtn");
            Arc3ToolBtn.Checked += ToolBtn_Click;
            Arc3ToolBtn.Unchecked += UnChecked_Click;
            MoveToolBtn = Named(new ToggleButton(), "MoveToolBtn");
            MoveToolBtn.Click += ToolBtn_Click;
            MoveToolBtn.Unchecked += UnChecked_Click;
            MeasureToolBtn = Named(new ToggleButton(), "MeasureToolBtn");
            MeasureToolBtn.Checked += ToolBtn_Click;
            MeasureToolBtn.Unchecked += UnChecked_Click;
            DeleteAllPolygonsBtn = Named(new Button(), "DeleteAllPolygonsBtn");
            DeleteAllPolygonsBtn.Click += ToolBtn_Click;
            SelectionToolBtn = Named(new ToggleButton(), "SelectionToolBtn");
            SelectionToolBtn.Checked += ToolBtn_Click;
            SelectionToolBtn.Unchecked += UnChecked_Click;

            MoveIncrementTb = Named(new TextBox(), "MoveIncrementTb");
            MovePolyStack = Named(new StackPanel(), "MovePolyStack");
            btnPanPolyRight = Named(new RepeatButton(), "btnPanPolyRight");
            btnPanPolyRight.Click += BtnMoveDrawingCanvasObject_Click;
            btnPanPolyDown = Named(new RepeatButton(), "btnPanPolyDown");
            btnPanPolyDown.Click += BtnMoveDrawingCanvasObject_Click;
            btnPanPolyUp = Named(new RepeatButton(), "btnPanPolyUp");
            btnPanPolyUp.Click += BtnMoveDrawingCanvasObject_Click;
            btnPanPolyLeft = Named(new RepeatButton(), "btnPanPolyLeft");
            btnPanPolyLeft.Click += BtnMoveDrawingCanvasObject_Click;

            ShowAllLinesInLineGroupBtn = Named(new Button(), "ShowAllLinesInLineGroupBtn");
            ShowAllLinesInLineGroupBtn.Click += ShowAllLinesInLineGroupBtn_Click;
            AddAllLinesToLineGroupBtn = Named(new Button(), "AddAllLinesToLineGroupBtn");
            AddAllLinesToLineGroupBtn.Click += AddAllLinesToLineGroupBtn_Click;
            AddLineToLineGroupBtn = Named(new Button(), "AddLineToLineGroupBtn");
            AddLineToLineGroupBtn.Click += AddLineToLineGroupBtn_Click;
            RemoveLineFromLineGroupBtn = Named(new Button(), "RemoveLineFromLineGroupBtn");
            RemoveLineFromLineGroupBtn.Click += RemoveLineFromLineGroupBtn_Click;
            RemoveAllLinesFromLineGroupBtn = Named(new Button(), "RemoveAllLinesFromLineGroupBtn");
            RemoveAllLinesFromLineGroupBtn.Click += RemoveAllLinesFromLineGroupBtn_Click;
            ConvertLineGroupToPolygonBtn = Named(new Button(), "ConvertLineGroupToPolygonBtn");
            ConvertLineGroupToPolygonBtn.Click += ConvertLineGroupToPolygonBtn_Click;

            //------------Dimensions-------------
            DimensionExp = Named(new Expander(), "DimensionExp");
            DimStack = Named(new StackPanel(), "DimStack");
            X1Y1_2D = Named(new TextBox(), "X1Y1_2D");
            X2Y2_2D = Named(new TextBox(), "X2Y2_2D");
            CreateDimBtn = Named(new Button(), "CreateDimBtn");
            CreateDimBtn.Click += CreateDimBtn_Click;
            DistanceTb = Named(new TextBox(), "DistanceTb");
            GetDistanceBtn = Named(new Button(), "GetDistanceBtn");
            GetDistanceBtn.Click += GetDistanceBtn_Click;
            DevTools2D1 = Named(new StackPanel(), "DevTools2D1");
            XY_2D = Named(new TextBox(), "XY_2D");
            Create2DCrosshairBtn = Named(new Button(), "Create2DCrosshairBtn");
            Create2DCrosshairBtn.Click += Create2DCrosshairBtn_Click;
            Delete2DCrosshairsBtn = Named(new Button(), "Delete2DCrosshairsBtn");
            Delete2DCrosshairsBtn.Click += Delete2DCrosshairsBtn_Click;

            DimensionBar = Named(new StackPanel(), "DimensionBar");
            CreateAlignedHDimBtn = Named(new Button(), "CreateAlignedHDimBtn");
            CreateAlignedHDimBtn.Click += CreateAlignedHDimBtn_Click;
            CreateAlignedVDimBtn = Named(new Button(), "CreateAlignedVDimBtn");
            CreateAlignedVDimBtn.Click += CreateAlignedVDimBtn_Click;
            CreateAlignedVertHorizDimBtn = Named(new Button(), "CreateAlignedVertHorizDimBtn");
            CreateAlignedVertHorizDimBtn.Click += CreateAlignedVertHorizDimBtn_Click;
            CreateDimensionBtn = Named(new Button(), "CreateDimensionBtn");
            CreateDimensionBtn.Click += CreateDimensionBtn_Click;
            CreateDimensionPromptsBtn = Named(new Button(), "CreateDimensionPromptsBtn");
            LeaderDistanceBorder = Named(new Border(), "LeaderDistanceBorder");
            LeaderLengthTb = Named(new TextBox(), "LeaderLengthTb");
            DeleteAllDimensionsBtn = Named(new Button(), "DeleteAllDimensionsBtn");
            DeleteAllDimensionsBtn.Click += DeleteDimsBtn_Click;

            //------------Leader arrows-------------
            LeaderArrowsExp = Named(new Expander(), "LeaderArrowsExp");
            LeaderArrowMainStack = Named(new StackPanel(), "LeaderArrowMainStack");
            btnClearAllLeaders = Named(new Button(), "btnClearAllLeaders");
            btnClearAllLeaders.Click += btnClearAllLeaders_Click;
            btnResetLeaders = Named(new Button(), "btnResetLeaders");
            btnResetLeaders.Click += btnResetLeaders_Click;
            btnSetLeaders = Named(new Button(), "btnSetLeaders");
            btnSetLeaders.Click += btnSetLeaders_Click;

            LeaderArrowLengthImage = Named(new Image(), "LeaderArrowLengthImage");
            LeaderArrowLength = Named(new TextBox(), "LeaderArrowLength");
            LeaderArrowLength.KeyDown += LeaderArrowLength_KeyDown;
            LeaderArrowLength.LostFocus += LeaderArrowLength_LostFocus;
            btnIncreaseLeaderArrowLength = Named(new RepeatButton(), "btnIncreaseLeaderArrowLength");
            btnIncreaseLeaderArrowLength.Click += btnIncreaseLeaderArrowLength_Click;
            btnDecreaseLeaderArrowLength = Named(new RepeatButton(), "btnDecreaseLeaderArrowLength");
            btnDecreaseLeaderArrowLength.Click += btnDecreaseLeaderArrowLength_Click;

            LeaderArrowWidthImage = Named(new Image(), "LeaderArrowWidthImage");
            LeaderArrowWidth = Named(new TextBox(), "LeaderArrowWidth");
            LeaderArrowWidth.KeyDown += LeaderArrowWidth_KeyDown;
            LeaderArrowWidth.LostFocus += LeaderArrowWidth_LostFocus;
            btnIncreaseLeaderArrowWidth = Named(new RepeatButton(), "btnIncreaseLeaderArrowWidth");
            btnIncreaseLeaderArrowWidth.Click += btnIncreaseLeaderArrowWidth_Click;
            btnDecreaseLeaderArrowWidth = Named(new RepeatButton(), "btnDecreaseLeaderArrowWidth");
            btnDecreaseLeaderArrowWidth.Click += btnDecreaseLeaderArrowWidth_Click;

            LeaderArrowThicknessImage = Named(new Image(), "LeaderArrowThicknessImage");
            LeaderArrowThickness = Named(new TextBox(), "LeaderArrowThickness");
            LeaderArrowThickness.KeyDown += LeaderArrowThickness_KeyDown;
            LeaderArrowThickness.LostFocus += LeaderArrowThickness_LostFocus;
            btnIncreaseLeaderArrowThickness = Named(new RepeatButton(), "btnIncreaseLeaderArrowThickness");
            btnIncreaseLeaderArrowThickness.Click += btnIncreaseLeaderArrowThickness_Click;
            btnDecreaseLeaderArrowThickness = Named(new RepeatButton(), "btnDecreaseLeaderArrowThickness");
            btnDecreaseLeaderArrowThickness.Click += btnDecreaseLeaderArrowThickness_Click;

            LeaderThicknessImage = Named(new Image(), "LeaderThicknessImage");
            LeaderThickness = Named(new TextBox(), "LeaderThickness");
            LeaderThickness.KeyDown += LeaderThickness_KeyDown;
            LeaderThickness.LostFocus += LeaderThickness_LostFocus;
            btnIncreaseLeaderThickness = Named(new RepeatButton(), "btnIncreaseLeaderThickness");
            btnIncreaseLeaderThickness.Click += btnIncreaseLeaderThickness_Click;
            btnDecreaseLeaderThickness = Named(new RepeatButton(), "btnDecreaseLeaderThickness");
            btnDecreaseLeaderThickness.Click += btnDecreaseLeaderThickness_Click;

            ArrowPreviewCanvas = Named(new Canvas(), "ArrowPreviewCanvas");
            ArrowheadLine1 = Named(new Line(), "ArrowheadLine1");
            ArrowheadLine2 = Named(new Line(), "ArrowheadLine2");
            ArrowLine = Named(new Line(), "ArrowLine");

            //------------2D and 3D views-------------
            SitePlan2DScroller = Named(new ScrollViewer(), "SitePlan2DScroller");
            SitePlan2DHostingGrid = Named(new Grid(), "SitePlan2DHostingGrid");
            UnderlayCanvas = Named(new Canvas(), "UnderlayCanvas");
            SitePlan2D = Named(new PanelControl2D(), "SitePlan2D");

            DrawingCanvas = Named(new Canvas(), "DrawingCanvas");
            DrawingCanvas.MouseDown += DrawingCanvas_MouseDown;
            DrawingCanvas.MouseUp += DrawingCanvas_MouseUp;
            DrawingCanvas.MouseMove += DrawingCanvas_MouseMove;
            DrawingCanvas.MouseWheel += Window_MouseWheel;

            SelectionBorder = Named(new Border(), "SelectionBorder");
            SelectionBorder3D = Named(new Border(), "SelectionBorder3D");
            MOTSelectionBorder = Named(new Border(), "MOTSelectionBorder");

            SitePlan3DHostingGrid = Named(new Grid(), "SitePlan3DHostingGrid");
            SitePlanViewport3D = Named(new SiteViewport3D(), "SitePlanViewport3D");
            PassthroughLabel = Named(new Label(), "PassthroughLabel");
            PassthroughLabel.MouseDown += PassthroughLabel_MouseDown;

            //------------2D telemetry-------------
            Telemetry2D = Named(new Border(), "Telemetry2D");
            XPos = Named(new Label(), "XPos");
            YPos = Named(new Label(), "YPos");
            ZoomAmt = Named(new Label(), "ZoomAmt");
            AreaSamplesStack = Named(new StackPanel(), "AreaSamplesStack");
            AreaLbl = Named(new Label(), "AreaLbl");
            SamplesStack = Named(new StackPanel(), "SamplesStack");
            SamplesTb = Named(new TextBox(), "SamplesTb");
            RefreshAreaEstimateBtn1 = Named(new Button(), "RefreshAreaEstimateBtn1");
            RefreshAreaEstimateBtn1.Click += RefreshAreaEstimateBtn_Click;
            RefreshAreaEstimateBtn = Named(new Button(), "RefreshAreaEstimateBtn");
            RefreshAreaEstimateBtn.Click += RefreshAreaEstimateBtn_Click;

            btnShowCompositeZone = Named(new ToggleButton(), "btnShowCompositeZone");
            btnShowCompositeZone.Click += btnShowCompositeZone_Click;
            btnHideCompositeZone = Named(new ToggleButton(), "btnHideCompositeZone");
            btnHideCompositeZone.Click += btnHideCompositeZone_Click;

            SnapRadiusTb = Named(new TextBox(), "SnapRadiusTb");
            SnapSwitch = Named(new SliderSwitch(), "SnapSwitch");
            FootingSnapStack = Named(new StackPanel(), "FootingSnapStack");
            FootingSnapSwitch = Named(new SliderSwitch(), "FootingSnapSwitch");

            ActiveToolTb = Named(new TextBox(), "ActiveToolTb");
            ActiveToolInstructionsTb = Named(new TextBox(), "ActiveToolInstructionsTb");
            UtilityMsgTb = Named(new TextBox(), "UtilityMsgTb");

            WaitBorder = Named(new Border(), "WaitBorder");
            WaitTb = Named(new TextBox(), "WaitTb");
        }
    }
}
