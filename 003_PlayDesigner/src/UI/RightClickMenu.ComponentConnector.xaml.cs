/*
 * Builds the right-click menu window's whole control tree in code. InitializeComponent creates
 * each named control through small static factory helpers, hooks its events to handlers of this
 * class, and nests the controls into stack panels, expanders, scroll viewers and tabs. It then
 * sets the outer DataStack as the window Content. The fields declared here are the only way the
 * rest of the class reaches these controls, so they hold nothing until InitializeComponent has
 * run.
 */
using PlayDesigner.BIZ;
using PlayDesigner.Data_Structures;
using PlayDesigner.Misc;
using SQLTables;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Media = System.Windows.Media;
using PlayDesigner.Misc.Style;

namespace PlayDesigner.UI
{
    public partial class RightClickMenu : Window
    {
        /// <summary>
        /// Sequential layout keeps X then Y as two consecutive 32-bit integers, the same layout as
        /// the Win32 POINT structure, so the struct can be marshalled to native calls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        /// <summary>
        /// Set on the first InitializeComponent call so that later calls return at once instead of
        /// building and wiring a second control tree.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// Root panel assigned to the window Content; every other control here is reached through
        /// it.
        /// </summary>
        internal StackPanel DataStack;
        internal StackPanel HeaderStack;
        internal Image ComponentImage;
        internal TextBox DesignHeightTB;
        internal Button DesignHeightButton;
        internal Button LockButton;
        internal Button AutomationBtn;
        internal Button DeleteConnectedBtn;
        internal Button DeleteRoofsBtn;
        internal Button AgeAppropriateData;
        /// <summary>
        /// LinkButton and LinkButton2 are wired to the same LinkButton_Click handler, as InfoButton
        /// and InfoButton2 share Info_Click.
        /// </summary>
        internal Button LinkButton;
        internal Button HighlightPostsBtn;
        internal Button InfoButton;
        internal Button CopyButton;
        internal Button ToggleActiveMountBtn;
        internal TextBox ECTb;
        internal TextBox GCTb;
        internal TextBox GTTb;
        internal Button CopyFilename;
        internal Button CopyPN;
        internal Button InfoButton2;
        internal Button SetAttachmentsBtn;
        internal StackPanel AttachmentUserSelectStack;
        internal ComboBox AttachmentTypeCb;
        internal ComboBox AttachmentCb;
        internal Label FamilyName;
        internal Button FamilyNameBtn;
        internal Label EventType;
        /// <summary>
        /// EventTypeBtn and GroundTypeBtn both call ChangeEventType_Click, so that handler serves
        /// both labels.
        /// </summary>
        internal Button EventTypeBtn;
        internal Label GroundType;
        internal Button GroundTypeBtn;
        internal StackPanel GrayCenterBox1;
        internal Label SystemTypeLbl;
        internal Label SystemType;
        internal Label CategoryLbl;
        internal Label CategoryValue;
        internal Label Increment;
        internal TextBox IncrementTB;
        internal Label Weight;
        internal TextBox WeightTB;
        internal Grid GrayCenterBox2;
        internal Button ConvertSwingBtn;
        internal StackPanel FootingMeshMPStack;
        internal Button FootingInfoBtn;
        internal Button MeshesBtn;
        internal Button PrefixesBtn;
        internal Button MateBtn;
        internal TextBox PriceTB;
        internal StackPanel ButtonGrid;
        /// <summary>
        /// The sign toggle and all ten height buttons share btnNum_Click, so the handler has to
        /// tell them apart by sender.
        /// </summary>
        internal Button btnPosNegToggle;
        internal Button btnModifyCompHeight06;
        internal Button btnModifyCompHeight12;
        internal Button btnModifyCompHeight18;
        internal Button btnModifyCompHeight24;
        internal Button btnModifyCompHeight30;
        internal Button btnModifyCompHeight36;
        internal Button btnModifyCompHeight42;
        internal Button btnModifyCompHeight48;
        internal Button btnModifyCompHeight60;
        internal Button btnModifyCompHeight72;
        internal TextBox UserDistance;
        internal Button btnSubmit;
        internal StackPanel ZIndexStack;
        internal TextBox CurrentZIndexTb;
        internal Button ZIndexSubmit;
        internal Label IncLabel;
        internal TextBox ZIndexIncrementTb;
        internal RepeatButton IncreaseZIndexButton;
        internal RepeatButton DecreaseZIndexButton;
        internal Button btnResetZIndex;
        internal Button btnToggleOpacity;
        internal StackPanel LayerStack;
        internal ComboBox LayerCb;
        internal Button AddLayerBtn;
        internal StackPanel RotationButtonStack;
        /// <summary>
        /// All nine rotation buttons share btnRotateComp_Click and are RepeatButtons, so holding
        /// one raises Click again and again.
        /// </summary>
        internal RepeatButton btnRotate015CCW;
        internal RepeatButton btnRotate015CW;
        internal RepeatButton btnRotate030CCW;
        internal RepeatButton btnRotate030CW;
        internal RepeatButton btnRotate045CCW;
        internal RepeatButton btnRotate045CW;
        internal RepeatButton btnRotate090CCW;
        internal RepeatButton btnRotate090CW;
        internal RepeatButton btnRotate180CCW;
        internal Button CustomWindowBtn;
        internal Button RebuildPostsBtn;
        internal Button LinkButton2;
        internal Button ConvertPostMountingTypeBtn;
        internal Button ModifyVectorsBtn;
        internal Button BtnResetRotation;
        internal Button MoveBtn;
        internal StackPanel PIPBoxStack;
        internal SliderSwitch PIPBOX4;
        internal SliderSwitch PIPBOX6;
        internal StackPanel DevStack;
        internal TabControl DevStackTabControl;
        internal TabItem InfoTab;
        internal TextBox FilenameTB;
        internal TextBox PartNumberTB;
        internal StackPanel ID;
        internal TextBox DevCompID;
        internal Button RevNotesButton;
        internal TextBox DevCompRev;
        internal StackPanel MOUNTIONGTYPE;
        internal TextBox MountingTypeTb;
        internal StackPanel POSTCAPStack;
        internal TextBox PostCapTb;
        internal StackPanel LeadTimeStack;
        internal TextBox LeadTimeTb;
        internal TextBox LeadTimeCategoryTb;
        internal StackPanel CANVAS_POSITION;
        internal Expander SCROLLER_POS_EXP;
        internal TextBox DevCanvasPosition;
        internal TextBox DevCanvasSize;
        internal StackPanel COMPONENT_POSITION;
        internal TextBox DevCompPosition;
        internal TextBox DevCompIP;
        internal StackPanel COMPONENT_ROTATION;
        internal TextBox DevCompTransformOrigin;
        internal TextBox DevCompLayoutTransform;
        internal StackPanel CANVAS_RENDER_TRANSFORM_ORIGIN;
        internal TextBox DevCompRotation;
        internal TextBox DevCompSnapAngle;
        internal StackPanel COMPONENT_COMPLIANCE_ORGANIZATION;
        internal TextBox DevComplianceOrg;
        internal StackPanel DESIGNHEIGHT;
        internal TextBox DevDesignHeight;
        internal StackPanel COMPONENT_COMPLIANCE_STANDARD;
        internal TextBox DevComplianceStd;
        internal StackPanel BOUNDINGBOX;
        internal TextBox Bounds3DTb;
        internal StackPanel COMPONENT_COLORS;
        internal TextBox DevCompColors;
        internal StackPanel COMPONENT_OVERRIDE_COLORS;
        internal TextBox DevCompOverrideColors;
        internal Expander MeshColorsExp;
        internal StackPanel MeshColorStack;
        internal Expander SCROLLER_DEP_IDS;
        internal ScrollViewer SCROLLER_DEP_IDS_SV;
        internal StackPanel COMPONENT_DEP_IDS;
        internal TextBox DevCompDIDS;
        internal Expander SCROLLER_POST_IDS;
        internal ScrollViewer SCROLLER_POST_IDS_SV;
        internal StackPanel COMPONENT_POST_IDS;
        internal TextBox DevCompPIDS;
        internal Expander SCROLLER_INHPOST_IDS;
        internal ScrollViewer SCROLLER_INHPOST_IDS_SV;
        internal StackPanel COMPONENT_INHPOST_IDS;
        internal TextBox DevCompInhPIDS;
        internal Expander SCROLLER_MATEPOINTS;
        internal StackPanel DECK_MATEPOINTS;
        internal TextBox DevMatePoints;
        internal Expander SCROLLER_MATESWITH;
        internal StackPanel MATESWITHSTACK;
        internal TextBox DevMatesWithTb;
        internal Expander AttachmentsExpander;
        internal StackPanel AllowedAttachmentsStack;
        internal TextBox AllowedAttachmentsTb;
        internal StackPanel AttachmentPointsStack;
        internal ScrollViewer SCROLLER_APS;
        internal StackPanel COMPONENT_APS;
        internal TextBox AttachmentTTLbl;
        internal TextBox AP_IDs;
        internal TabItem TubeTab;
        internal StackPanel TubeTabContent;
        internal TabItem TwisterTab;
        internal StackPanel TwisterTabContent;
        internal StackPanel Move3DStack;
        internal Button RefreshComponent3D;
        internal StackPanel MoveButtonStack;
        internal RepeatButton btnPanRight;
        internal RepeatButton btnPanDown;
        internal Button MoveIncrement;
        internal RepeatButton btnPanUp;
        internal RepeatButton btnPanLeft;

        /// <summary>
        /// Builds leaf controls before the containers that list them. The helpers add whatever
        /// reference they are given, so a child field must be assigned before the NewStack,
        /// NewExpander or NewScrollViewer call that names it. The window sizes itself to its
        /// content in both directions. Wrapper panels built with a null name stay anonymous.
        /// MeshColorStack, TubeTabContent and TwisterTabContent start as empty panels. The four pan
        /// RepeatButtons get no Click handler here.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            Closed += Window_Closed;
            LocationChanged += Window_LocationChanged;
            SizeToContent = SizeToContent.WidthAndHeight;

            ComponentImage = Named(new Image(), "ComponentImage");
            ComponentImage.MouseDown += ComponentImage_MouseDown;
            DesignHeightTB = NewTextBox("DesignHeightTB");
            DesignHeightButton = NewButton("DesignHeightButton", "Design Height", DesignHeightButton_Click);
            LockButton = NewButton("LockButton", "Lock", LockButton_Click);
            AutomationBtn = NewButton("AutomationBtn", "Automation", AutomationBtn_Click);
            DeleteConnectedBtn = NewButton("DeleteConnectedBtn", "Delete Connected", DeleteConnectedBtn_Click);
            DeleteRoofsBtn = NewButton("DeleteRoofsBtn", "Delete Roofs", DeleteRoofsBtn_Click);
            AgeAppropriateData = NewButton("AgeAppropriateData", "Age Appropriate", AgeAppropriateData_Click);
            LinkButton = NewButton("LinkButton", "Link", LinkButton_Click);
            HighlightPostsBtn = NewButton("HighlightPostsBtn", "Highlight Posts", HighlightPostsBtn_Click);
            InfoButton = NewButton("InfoButton", "Info", Info_Click);
            CopyButton = NewButton("CopyButton", "Copy", CopyButton_Click);
            ToggleActiveMountBtn = NewButton("ToggleActiveMountBtn", "Toggle Active Mount", ToggleActiveMountBtn_Click);
            ECTb = NewTextBox("ECTb");
            GCTb = NewTextBox("GCTb");
            GTTb = NewTextBox("GTTb");
            CopyFilename = NewButton("CopyFilename", "Copy Filename", CopyFilename_Click);
            CopyPN = NewButton("CopyPN", "Copy Part Number", CopyPN_Click);
            InfoButton2 = NewButton("InfoButton2", "Info", Info_Click);
            SetAttachmentsBtn = NewButton("SetAttachmentsBtn", "Set Attachments", SetAttachmentsBtn_Click);
            HeaderStack = NewStack("HeaderStack", ComponentImage, DesignHeightTB, DesignHeightButton, LockButton, AutomationBtn,
                DeleteConnectedBtn, DeleteRoofsBtn, AgeAppropriateData, LinkButton, HighlightPostsBtn, InfoButton, CopyButton,
                ToggleActiveMountBtn, ECTb, GCTb, GTTb, CopyFilename, CopyPN, InfoButton2, SetAttachmentsBtn);

            AttachmentTypeCb = Named(new ComboBox(), "AttachmentTypeCb");
            AttachmentTypeCb.SelectionChanged += AttachmentTypeCb_SelectionChanged;
            AttachmentCb = Named(new ComboBox(), "AttachmentCb");
            AttachmentUserSelectStack = NewStack("AttachmentUserSelectStack", AttachmentTypeCb, AttachmentCb);

            FamilyName = NewLabel("FamilyName", "");
            FamilyNameBtn = NewButton("FamilyNameBtn", "Mates With", MatesWithBtn_Click);
            EventType = NewLabel("EventType", "");
            EventTypeBtn = NewButton("EventTypeBtn", "Change", ChangeEventType_Click);
            GroundType = NewLabel("GroundType", "");
            GroundTypeBtn = NewButton("GroundTypeBtn", "Change", ChangeEventType_Click);

            SystemTypeLbl = NewLabel("SystemTypeLbl", "System Type:");
            SystemType = NewLabel("SystemType", "");
            CategoryLbl = NewLabel("CategoryLbl", "Category:");
            CategoryValue = NewLabel("CategoryValue", "");
            Increment = NewLabel("Increment", "Increment:");
            IncrementTB = NewTextBox("IncrementTB");
            Weight = NewLabel("Weight", "Weight:");
            WeightTB = NewTextBox("WeightTB");
            GrayCenterBox1 = NewStack("GrayCenterBox1", SystemTypeLbl, SystemType, CategoryLbl, CategoryValue,
                Increment, IncrementTB, Weight, WeightTB);

            ConvertSwingBtn = NewButton("ConvertSwingBtn", "Convert Swing", ConvertSwingBtn_Click);
            GrayCenterBox2 = Named(new Grid(), "GrayCenterBox2");
            GrayCenterBox2.Children.Add(ConvertSwingBtn);

            FootingInfoBtn = NewButton("FootingInfoBtn", "Footings", FootingsBtn_Click);
            MeshesBtn = NewButton("MeshesBtn", "Meshes", MeshesBtn_Click);
            PrefixesBtn = NewButton("PrefixesBtn", "Prefixes", PrefixesBtn_Click);
            MateBtn = NewButton("MateBtn", "Mate", MateBtn_Click);
            FootingMeshMPStack = NewStack("FootingMeshMPStack", FootingInfoBtn, MeshesBtn, PrefixesBtn, MateBtn);
            PriceTB = NewTextBox("PriceTB");

            btnPosNegToggle = NewButton("btnPosNegToggle", "+/-", btnNum_Click);
            btnModifyCompHeight06 = NewButton("btnModifyCompHeight06", "6", btnNum_Click);
            btnModifyCompHeight12 = NewButton("btnModifyCompHeight12", "12", btnNum_Click);
            btnModifyCompHeight18 = NewButton("btnModifyCompHeight18", "18", btnNum_Click);
            btnModifyCompHeight24 = NewButton("btnModifyCompHeight24", "24", btnNum_Click);
            btnModifyCompHeight30 = NewButton("btnModifyCompHeight30", "30", btnNum_Click);
            btnModifyCompHeight36 = NewButton("btnModifyCompHeight36", "36", btnNum_Click);
            btnModifyCompHeight42 = NewButton("btnModifyCompHeight42", "42", btnNum_Click);
            btnModifyCompHeight48 = NewButton("btnModifyCompHeight48", "48", btnNum_Click);
            btnModifyCompHeight60 = NewButton("btnModifyCompHeight60", "60", btnNum_Click);
            btnModifyCompHeight72 = NewButton("btnModifyCompHeight72", "72", btnNum_Click);
            UserDistance = NewTextBox("UserDistance");
            UserDistance.KeyUp += TextBox_KeyEnterUpdate;
            btnSubmit = NewButton("btnSubmit", "Submit", btnSubmit_Click);
            ButtonGrid = NewStack("ButtonGrid", btnPosNegToggle, btnModifyCompHeight06, btnModifyCompHeight12,
                btnModifyCompHeight18, btnModifyCompHeight24, btnModifyCompHeight30, btnModifyCompHeight36,
                btnModifyCompHeight42, btnModifyCompHeight48, btnModifyCompHeight60, btnModifyCompHeight72,
                UserDistance, btnSubmit);

            CurrentZIndexTb = NewTextBox("CurrentZIndexTb");
            CurrentZIndexTb.TextChanged += CurrentZIndexTb_TextChanged;
            ZIndexSubmit = NewButton("ZIndexSubmit", "Set", ZIndexSubmit_Click);
            IncLabel = NewLabel("IncLabel", "Increment:");
            ZIndexIncrementTb = NewTextBox("ZIndexIncrementTb");
            IncreaseZIndexButton = NewRepeatButton("IncreaseZIndexButton", "+", IncreaseZIndexButton_Click);
            DecreaseZIndexButton = NewRepeatButton("DecreaseZIndexButton", "-", DecreaseZIndexButton_Click);
            btnResetZIndex = NewButton("btnResetZIndex", "Reset", btnResetZIndex_Click);
            btnToggleOpacity = NewButton("btnToggleOpacity", "Toggle Opacity", btnToggleOpacity_Click);
            ZIndexStack = NewStack("ZIndexStack", CurrentZIndexTb, ZIndexSubmit, IncLabel, ZIndexIncrementTb,
                IncreaseZIndexButton, DecreaseZIndexButton, btnResetZIndex, btnToggleOpacity);

            LayerCb = Named(new ComboBox(), "LayerCb");
            LayerCb.SelectionChanged += LayerCb_SelectionChanged;
            AddLayerBtn = NewButton("AddLayerBtn", "Add Layer", AddLayerBtn_Click);
            LayerStack = NewStack("LayerStack", LayerCb, AddLayerBtn);

            btnRotate015CCW = NewRepeatButton("btnRotate015CCW", "15° CCW", btnRotateComp_Click);
            btnRotate015CW = NewRepeatButton("btnRotate015CW", "15° CW", btnRotateComp_Click);
            btnRotate030CCW = NewRepeatButton("btnRotate030CCW", "30° CCW", btnRotateComp_Click);
            btnRotate030CW = NewRepeatButton("btnRotate030CW", "30° CW", btnRotateComp_Click);
            btnRotate045CCW = NewRepeatButton("btnRotate045CCW", "45° CCW", btnRotateComp_Click);
            btnRotate045CW = NewRepeatButton("btnRotate045CW", "45° CW", btnRotateComp_Click);
            btnRotate090CCW = NewRepeatButton("btnRotate090CCW", "90° CCW", btnRotateComp_Click);
            btnRotate090CW = NewRepeatButton("btnRotate090CW", "90° CW", btnRotateComp_Click);
            btnRotate180CCW = NewRepeatButton("btnRotate180CCW", "180°", btnRotateComp_Click);
            RotationButtonStack = NewStack("RotationButtonStack", btnRotate015CCW, btnRotate015CW, btnRotate030CCW,
                btnRotate030CW, btnRotate045CCW, btnRotate045CW, btnRotate090CCW, btnRotate090CW, btnRotate180CCW);

            CustomWindowBtn = NewButton("CustomWindowBtn", "Custom", CustomWindowBtn_Click);
            RebuildPostsBtn = NewButton("RebuildPostsBtn", "Rebuild Missing Posts", RebuildMissingPosts_Click);
            LinkButton2 = NewButton("LinkButton2", "Link", LinkButton_Click);
            ConvertPostMountingTypeBtn = NewButton("ConvertPostMountingTypeBtn", "Convert Mounting Type", ConvertPostMountingTypeBtn_Click);
            ModifyVectorsBtn = NewButton("ModifyVectorsBtn", "Modify Vectors", ModifyVectorsBtn_Click);
            BtnResetRotation = NewButton("BtnResetRotation", "Reset Rotation", BtnResetRotation_Click);
            MoveBtn = NewButton("MoveBtn", "Move", MoveBtn_Click);

            PIPBOX4 = Named(new SliderSwitch(), "PIPBOX4");
            PIPBOX6 = Named(new SliderSwitch(), "PIPBOX6");
            PIPBoxStack = NewStack("PIPBoxStack", PIPBOX4, PIPBOX6);

            FilenameTB = NewTextBox("FilenameTB");
            PartNumberTB = NewTextBox("PartNumberTB");
            DevCompID = NewTextBox("DevCompID");
            RevNotesButton = NewButton("RevNotesButton", "Revision Notes", RevNotesButton_Click);
            DevCompRev = NewTextBox("DevCompRev");
            ID = NewStack("ID", DevCompID, RevNotesButton, DevCompRev);
            MountingTypeTb = NewTextBox("MountingTypeTb");
            MOUNTIONGTYPE = NewStack("MOUNTIONGTYPE", MountingTypeTb);
            PostCapTb = NewTextBox("PostCapTb");
            POSTCAPStack = NewStack("POSTCAPStack", PostCapTb);
            LeadTimeTb = NewTextBox("LeadTimeTb");
            LeadTimeCategoryTb = NewTextBox("LeadTimeCategoryTb");
            LeadTimeStack = NewStack("LeadTimeStack", LeadTimeTb, LeadTimeCategoryTb);
            DevCanvasPosition = NewTextBox("DevCanvasPosition");
            DevCanvasSize = NewTextBox("DevCanvasSize");
            SCROLLER_POS_EXP = NewExpander("SCROLLER_POS_EXP", "Canvas Position", NewStack(null, DevCanvasPosition, DevCanvasSize));
            CANVAS_POSITION = NewStack("CANVAS_POSITION", SCROLLER_POS_EXP);
            DevCompPosition = NewTextBox("DevCompPosition");
            DevCompIP = NewTextBox("DevCompIP");
            COMPONENT_POSITION = NewStack("COMPONENT_POSITION", DevCompPosition, DevCompIP);
            DevCompTransformOrigin = NewTextBox("DevCompTransformOrigin");
            DevCompLayoutTransform = NewTextBox("DevCompLayoutTransform");
            COMPONENT_ROTATION = NewStack("COMPONENT_ROTATION", DevCompTransformOrigin, DevCompLayoutTransform);
            DevCompRotation = NewTextBox("DevCompRotation");
            DevCompSnapAngle = NewTextBox("DevCompSnapAngle");
            CANVAS_RENDER_TRANSFORM_ORIGIN = NewStack("CANVAS_RENDER_TRANSFORM_ORIGIN", DevCompRotation, DevCompSnapAngle);
            DevComplianceOrg = NewTextBox("DevComplianceOrg");
            COMPONENT_COMPLIANCE_ORGANIZATION = NewStack("COMPONENT_COMPLIANCE_ORGANIZATION", DevComplianceOrg);
            DevDesignHeight = NewTextBox("DevDesignHeight");
            DESIGNHEIGHT = NewStack("DESIGNHEIGHT", DevDesignHeight);
            DevComplianceStd = NewTextBox("DevComplianceStd");
            COMPONENT_COMPLIANCE_STANDARD = NewStack("COMPONENT_COMPLIANCE_STANDARD", DevComplianceStd);
            Bounds3DTb = NewTextBox("Bounds3DTb");
            BOUNDINGBOX = NewStack("BOUNDINGBOX", Bounds3DTb);
            DevCompColors = NewTextBox("DevCompColors");
            COMPONENT_COLORS = NewStack("COMPONENT_COLORS", DevCompColors);
            DevCompOverrideColors = NewTextBox("DevCompOverrideColors");
            COMPONENT_OVERRIDE_COLORS = NewStack("COMPONENT_OVERRIDE_COLORS", DevCompOverrideColors);
            MeshColorStack = NewStack("MeshColorStack");
            MeshColorsExp = NewExpander("MeshColorsExp", "Mesh Colors", MeshColorStack);

            DevCompDIDS = NewTextBox("DevCompDIDS");
            COMPONENT_DEP_IDS = NewStack("COMPONENT_DEP_IDS", DevCompDIDS);
            SCROLLER_DEP_IDS_SV = NewScrollViewer("SCROLLER_DEP_IDS_SV", COMPONENT_DEP_IDS);
            SCROLLER_DEP_IDS = NewExpander("SCROLLER_DEP_IDS", "Dependent IDs", SCROLLER_DEP_IDS_SV);
            DevCompPIDS = NewTextBox("DevCompPIDS");
            COMPONENT_POST_IDS = NewStack("COMPONENT_POST_IDS", DevCompPIDS);
            SCROLLER_POST_IDS_SV = NewScrollViewer("SCROLLER_POST_IDS_SV", COMPONENT_POST_IDS);
            SCROLLER_POST_IDS = NewExpander("SCROLLER_POST_IDS", "Post IDs", SCROLLER_POST_IDS_SV);
            DevCompInhPIDS = NewTextBox("DevCompInhPIDS");
            COMPONENT_INHPOST_IDS = NewStack("COMPONENT_INHPOST_IDS", DevCompInhPIDS);
            SCROLLER_INHPOST_IDS_SV = NewScrollViewer("SCROLLER_INHPOST_IDS_SV", COMPONENT_INHPOST_IDS);
            SCROLLER_INHPOST_IDS = NewExpander("SCROLLER_INHPOST_IDS", "Inherited Post IDs", SCROLLER_INHPOST_IDS_SV);
            DevMatePoints = NewTextBox("DevMatePoints");
            DECK_MATEPOINTS = NewStack("DECK_MATEPOINTS", DevMatePoints);
            SCROLLER_MATEPOINTS = NewExpander("SCROLLER_MATEPOINTS", "Mate Points", DECK_MATEPOINTS);
            DevMatesWithTb = NewTextBox("DevMatesWithTb");
            MATESWITHSTACK = NewStack("MATESWITHSTACK", DevMatesWithTb);
            SCROLLER_MATESWITH = NewExpander("SCROLLER_MATESWITH", "Mates With", MATESWITHSTACK);

            AllowedAttachmentsTb = NewTextBox("AllowedAttachmentsTb");
            AllowedAttachmentsStack = NewStack("AllowedAttachmentsStack", AllowedAttachmentsTb);
            AttachmentTTLbl = NewTextBox("AttachmentTTLbl");
            AP_IDs = NewTextBox("AP_IDs");
            COMPONENT_APS = NewStack("COMPONENT_APS", AttachmentTTLbl, AP_IDs);
            SCROLLER_APS = NewScrollViewer("SCROLLER_APS", COMPONENT_APS);
            AttachmentPointsStack = NewStack("AttachmentPointsStack", SCROLLER_APS);
            AttachmentsExpander = NewExpander("AttachmentsExpander", "Attachments", NewStack(null, AllowedAttachmentsStack, AttachmentPointsStack));

            InfoTab = Named(new TabItem(), "InfoTab");
            InfoTab.Header = "Info";
            InfoTab.Content = NewStack(null, FilenameTB, PartNumberTB, ID, MOUNTIONGTYPE, POSTCAPStack, LeadTimeStack,
                CANVAS_POSITION, COMPONENT_POSITION, COMPONENT_ROTATION, CANVAS_RENDER_TRANSFORM_ORIGIN,
                COMPONENT_COMPLIANCE_ORGANIZATION, DESIGNHEIGHT, COMPONENT_COMPLIANCE_STANDARD, BOUNDINGBOX,
                COMPONENT_COLORS, COMPONENT_OVERRIDE_COLORS, MeshColorsExp, SCROLLER_DEP_IDS, SCROLLER_POST_IDS,
                SCROLLER_INHPOST_IDS, SCROLLER_MATEPOINTS, SCROLLER_MATESWITH, AttachmentsExpander);
            TubeTabContent = NewStack("TubeTabContent");
            TubeTab = Named(new TabItem(), "TubeTab");
            TubeTab.Header = "Tube";
            TubeTab.Content = TubeTabContent;
            TwisterTabContent = NewStack("TwisterTabContent");
            TwisterTab = Named(new TabItem(), "TwisterTab");
            TwisterTab.Header = "Twister";
            TwisterTab.Content = TwisterTabContent;
            DevStackTabControl = Named(new TabControl(), "DevStackTabControl");
            DevStackTabControl.Items.Add(InfoTab);
            DevStackTabControl.Items.Add(TubeTab);
            DevStackTabControl.Items.Add(TwisterTab);
            DevStack = NewStack("DevStack", DevStackTabControl);

            RefreshComponent3D = NewButton("RefreshComponent3D", "Refresh 3D", RefreshComponent3D_Click);
            btnPanRight = NewRepeatButton("btnPanRight", "Right", null);
            btnPanDown = NewRepeatButton("btnPanDown", "Down", null);
            MoveIncrement = NewButton("MoveIncrement", "Increment", MoveIncrement_Click);
            btnPanUp = NewRepeatButton("btnPanUp", "Up", null);
            btnPanLeft = NewRepeatButton("btnPanLeft", "Left", null);
            MoveButtonStack = NewStack("MoveButtonStack", btnPanRight, btnPanDown, MoveIncrement, btnPanUp, btnPanLeft);
            Move3DStack = NewStack("Move3DStack", RefreshComponent3D, MoveButtonStack);

            DataStack = NewStack("DataStack", HeaderStack, AttachmentUserSelectStack, FamilyName, FamilyNameBtn,
                EventType, EventTypeBtn, GroundType, GroundTypeBtn, GrayCenterBox1, GrayCenterBox2,
                FootingMeshMPStack, PriceTB, ButtonGrid, ZIndexStack, LayerStack, RotationButtonStack,
                CustomWindowBtn, RebuildPostsBtn, LinkButton2, ConvertPostMountingTypeBtn, ModifyVectorsBtn,
                BtnResetRotation, MoveBtn, PIPBoxStack, DevStack, Move3DStack);

            Content = DataStack;
        }

        /// <summary>
        /// Generic over FrameworkElement so each factory keeps its concrete return type while
        /// sharing the naming step.
        /// </summary>
        private static T Named<T>(T element, string name) where T : FrameworkElement
        {
            // A null or empty name leaves Name unset; NewStack(null, ...) relies on this for
            // unnamed wrapper panels.
            if (!string.IsNullOrEmpty(name))
                element.Name = name;
            return element;
        }

        /// <summary>
        /// Children are added in argument order, and a StackPanel stacks vertically by default, so
        /// the argument order is the on-screen top-to-bottom order. With no children it returns an
        /// empty panel.
        /// </summary>
        private static StackPanel NewStack(string name, params UIElement[] children)
        {
            StackPanel stack = Named(new StackPanel(), name);
            // WPF lets an element have only one visual parent, so passing a control that already
            // sits in another panel would throw; each control in InitializeComponent is placed
            // exactly once.
            foreach (UIElement child in children)
                stack.Children.Add(child);
            return stack;
        }

        /// <summary>
        /// Sets the caption and subscribes the handler once; a null handler leaves the button
        /// inert.
        /// </summary>
        private static Button NewButton(string name, object content, RoutedEventHandler click)
        {
            Button button = Named(new Button(), name);
            button.Content = content;
            // Skipping null avoids subscribing a null delegate.
            if (click != null)
                button.Click += click;
            return button;
        }

        /// <summary>
        /// Same as NewButton, but a RepeatButton raises Click repeatedly while pressed, which suits
        /// the rotation, z-index and pan steps.
        /// </summary>
        private static RepeatButton NewRepeatButton(string name, object content, RoutedEventHandler click)
        {
            RepeatButton button = Named(new RepeatButton(), name);
            button.Content = content;
            // The pan buttons pass null here, so they are created without a Click subscription.
            if (click != null)
                button.Click += click;
            return button;
        }

        /// <summary>
        /// Content is an object, so the caption can be a string or any element; InitializeComponent
        /// passes strings, some of them empty for value labels.
        /// </summary>
        private static Label NewLabel(string name, object content)
        {
            Label label = Named(new Label(), name);
            label.Content = content;
            return label;
        }

        /// <summary>
        /// Returns a bare named TextBox with no text and no handlers; the caller attaches any
        /// events, as InitializeComponent does for UserDistance and CurrentZIndexTb.
        /// </summary>
        private static TextBox NewTextBox(string name)
        {
            return Named(new TextBox(), name);
        }

        /// <summary>
        /// An Expander holds a single Content element, which is why callers wrap several controls
        /// in an unnamed stack first.
        /// </summary>
        private static Expander NewExpander(string name, object header, UIElement content)
        {
            Expander expander = Named(new Expander(), name);
            expander.Header = header;
            expander.Content = content;
            return expander;
        }

        /// <summary>
        /// A ScrollViewer also holds a single Content element; each caller passes one stack panel
        /// so the list inside can scroll when its text grows.
        /// </summary>
        private static ScrollViewer NewScrollViewer(string name, UIElement content)
        {
            ScrollViewer viewer = Named(new ScrollViewer(), name);
            viewer.Content = content;
            return viewer;
        }
    }
}
