using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PlayDesigner.Data_Structures;

namespace PlayDesigner.UI
{
    public partial class RightClickMenu : Window
    {
        #region Global Variables

        /// <summary>
        /// Owning window, tab and the part the menu was opened on, set by the constructor.
        /// _component3D is the part's 3D model on the same tab (found by ID).
        /// </summary>
        private MainWindow _MainWindow;
        private DesignTab _DesignTab;
        private Component2D _component2D;
        private Component3D _component3D;

        /// <summary>
        /// The part's library record and its revision, filled by PopulateData.
        /// </summary>
        private ComponentData _ComponentData;
        private string _Revision = string.Empty;

        /// <summary>
        /// True when the owner asked for the update (swing substitution) button; true when the
        /// tab shows the 3D view.
        /// </summary>
        private bool _ShowUpdate = false;
        private bool _Viewport3DMode = false;

        /// <summary>
        /// Display scale of the main window in percent (150 at 150% scaling).
        /// </summary>
        private double DPI = 100;

        /// <summary>
        /// Widths of the three columns: part data, developer data and the 3D move arrows.
        /// </summary>
        private double Column1_Width = 400;
        private double Column2_Width = 400;
        private double Column3_Width = 150;

        /// <summary>
        /// Post families: they get the compact layout (no header, post IDs, image buttons or Z index).
        /// </summary>
        private List<string> _ExclusionList = new List<string>() { "POSTS", "POST CAPS", "POSTS - REVOLUTION", "POSTS - REVOLUTION - NO CAP", "FILLERS" };

        /// <summary>
        /// Z index of the part on the design panel, changed by the raise/lower buttons.
        /// </summary>
        private int _CurrentZIndex = 0;

        /// <summary>
        /// Mesh names, colour prefixes and prefix/mesh pairs of the part's 3D model, and the
        /// mesh names as one text for the Meshes button.
        /// </summary>
        private List<string> _MeshList = new List<string>();
        private List<string> _PrefixList = new List<string>();
        private List<string> _PrefixAndMeshList = new List<string>();
        private string _Meshes = string.Empty;

        /// <summary>
        /// Mate point count and list text, and the families the part mates with, for the
        /// message boxes.
        /// </summary>
        private int _MatePointsCount = 0;
        private string _MatePointsList = string.Empty;
        private string _MatesWith = string.Empty;

        /// <summary>
        /// Colour scheme and colour override texts of the part shown in the developer data.
        /// </summary>
        private string ColorString = string.Empty;
        private string _ColorString = string.Empty;
        private string OverrideColorString = string.Empty;
        private string _OverrideColorString = string.Empty;

        /// <summary>
        /// Text shown by the info button.
        /// </summary>
        private string InfoButtonData = string.Empty;

        /// <summary>
        /// Name shown in the title: the pricing name of the part number when there is one.
        /// </summary>
        private string SelectedComponentName = string.Empty;

        /// <summary>
        /// Event and ground type chosen in the event type dialog (empty = unchanged).
        /// </summary>
        private string _EventType = string.Empty;
        private string _GroundType = string.Empty;

        /// <summary>
        /// Design height in inches shown in DesignHeightTB and the part's rotation in whole degrees.
        /// </summary>
        private int DesignHeightInt = 0;
        private int ComponentRotationAngle = 0;

        /// <summary>
        /// Sign used by the height number buttons (the +/- toggle) and the steps last submitted.
        /// </summary>
        private bool Plus = true;
        private int Result = 0;

        /// <summary>
        /// True when the part has custom attachments to choose from; true when it mates with posts.
        /// </summary>
        private bool PopulateAttachmentCb = false;
        private bool IsPostMounted = false;

        /// <summary>
        /// Layer combo box of each listed part.
        /// </summary>
        private Dictionary<Component2D, ComboBox> LayerCBS = new Dictionary<Component2D, ComboBox>();

        private Component2D _ModifiedComponent2D;

        #endregion

        #region Properties

        /// <summary>
        /// What the owner applies after the menu closes.
        /// </summary>
        public bool DeleteComponent { get; set; } = false;
        public bool MoveComponents { get; set; } = false;
        public bool UpdatePosts { get; set; } = false;
        public bool ResolveClear { get; set; } = false;
        public SwingSubData SwingSubtitutionData { get; set; }
        public Component2D ModifiedComponent2D
        {
            // The menu edits the part it was opened on unless a handler handed over another.
            get { return _ModifiedComponent2D ?? _component2D; }
            set { _ModifiedComponent2D = value; }
        }
        public Component2D CopiedComponent { get; set; }

        public string ModifiedEventType
        {
            // The owner writes this back to the part, so an unchanged event type is the part's own.
            get { return _EventType != string.Empty ? _EventType : _component2D.EventType; }
        }

        public string ModifiedGroundType
        {
            get { return _GroundType; }
        }

        /// <summary>
        /// Recolouring follows the tab's opacity setting.
        /// </summary>
        private double opacitySetting
        {
            get { return _DesignTab.OpacitySetting; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// The cursor in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            DesignTab.Win32Point w32Mouse = new DesignTab.Win32Point();
            DesignTab.GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }

        #endregion
    }
}
