/*
 * Hosts the 2D design surface as a WPF Canvas whose Component2D children are the placed parts, and
 * turns a drag from elsewhere into a live ghost part that follows the pointer. On DragEnter, a
 * Component2D carried by the drag data is set up from the component dictionary, the current layer
 * and the parent tab, snapped into place and appended as the last child. DragOver keeps moving
 * that last child, and DragLeave removes it unless the pointer comes back. The _isDropping and
 * _leavePending flags carry this state across the three handlers. Parent tabs and the main window
 * are found in the visual tree when first needed and then cached, while the selection queries
 * rescan the children on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesigner.Tools2D;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for PanelControl2D.xaml
    /// </summary>
    public partial class PanelControl2D : Canvas
    {
        #region events

        public event ComponentAddedEventHandler ComponentAdded;

        public void InvokeComponentAdded(Component2D component2D)
        {
            // Copying the delegate to a local means a subscriber that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            ComponentAddedEventHandler handler = ComponentAdded;
            if (handler != null)
            {
                handler(this, component2D);
                // Dimensions are refreshed only after a subscriber has handled the change; with no
                // subscribers, neither step runs.
                DesignTabFunctions.RefreshDimensions(ParentTab, false);
            }
        }

        public event ComponentModifiedEventHandler ComponentModified;

        public void InvokeComponentModified(Component2D component2D)
        {
            ComponentModifiedEventHandler handler = ComponentModified;
            if (handler != null)
            {
                handler(this, component2D);
                DesignTabFunctions.RefreshDimensions(ParentTab, false);
            }
        }

        public event ComponentDeletedEventHandler ComponentDeleted;

        public void InvokeComponentDeleted(Component2D component2D)
        {
            ComponentDeletedEventHandler handler = ComponentDeleted;
            if (handler != null)
            {
                handler(this, component2D);
                DesignTabFunctions.RefreshDimensions(ParentTab, false);
            }
        }

        /// <summary>
        /// Unlike the other Invoke methods, no event is raised here: the call only moves keyboard
        /// focus to the parent tab, and any exception from focusing is swallowed.
        /// </summary>
        public void InvokeComponentSelected(Component2D component2D)
        {
            try
            {
                if(ParentTab != null)
                ParentTab.Focus();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// True from an accepted DragEnter until the ghost part is removed on leave or the drag
        /// fails; while it is set, the ghost is expected to be the canvas's last child.
        /// </summary>
        private bool _isDropping;
        /// <summary>
        /// Set by DragLeave and cleared by the next DragEnter, so the deferred removal can tell a
        /// real exit from a move onto the dragged part.
        /// </summary>
        private bool _leavePending;
        private bool _ShowErrors;
        private List<string> OmitFamilies = new List<string>() { "Posts", "Post Caps", "Fillers" };
        const int _heightIncrement = 6;
        MainWindow _MainWindow;
        Component2D _LastSuccessfullyDroppedComponent;

        private IEnumerable<Component2D> AccessibleDeckOverride;

        public Component2D LastSuccessfullyDroppedComponent { get { return _LastSuccessfullyDroppedComponent; } }
        //Variables to store selected components (per floor)
        List<Component2D> _saveSelected = new List<Component2D>();
        private DesignTab _parentTab;

        private SitePlan _SitePlan;

        private OutputTab _parentTab_OT;
        private OutputSitePlanTab _parentTab_OSPT;

        private Tool _currentTool;
        private const double _snapBuffer = 8d;

        private bool _ShowAccess = true;
        private bool _ShowPricing = true;
        private bool _ShowFillers = true;
        public string[] TopperExceptionList = { "S-1847-LR5_EvergreenTopperLarge", "S-1847-S-R5_EvergreenTopper" };
        private bool _ShowASTM = false;
        private bool _ShowCSA = false;

        private bool _CanExecute = true;

        private Point Coordinate = default(Point);
        public int pcount = 0;
        private Point _CurrentLocation = default(Point);
        
        #endregion

        #region construct
        public PanelControl2D()
        {
            InitializeComponent();

            this.DataContext = ParentTab;
        }
        #endregion

        #region properties

        /// <summary>
        /// Setting the value always calls ClearErrors first, so turning errors off clears them and
        /// turning them on re-runs EvaluateStructure from a clean state.
        /// </summary>
        public bool ShowErrors
        {
            get { return _ShowErrors; }
            set
            {
                _ShowErrors = value;
                ClearErrors();
                if (value)
                {
                    EvaluateStructure();
                }
            }
        }

        public bool ShowASTM
        {
            get { return _ShowASTM; }
            set
            {
                _ShowASTM = value;
            }
        }

        public bool ShowCSA
        {
            get { return _ShowCSA; }
            set
            {
                _ShowCSA = value;
            }
        }

        public bool ShowAccess
        {
            get { return _ShowAccess; }
            set
            {
                _ShowAccess = value;
            }
        }

        public bool ShowPricing
        {
            get { return _ShowPricing; }
            set
            {
                _ShowPricing = value;
            }
        }

        public bool ShowFillers
        {
            get { return _ShowFillers; }
            set
            {
                _ShowFillers = value;
            }
        }

        /// <summary>
        /// Assigning a tool immediately applies its cursor to this canvas, so a null assignment
        /// throws.
        /// </summary>
        public Tool CurrentTool
        {
            get { return _currentTool; }
            set
            {
                _currentTool = value;
                _currentTool.SetCursor(this);
            }
        }

        /// <summary>
        /// Only a non-null lookup is cached, so if the canvas is not yet inside a DesignTab, the
        /// search is repeated on every access until one is found.
        /// </summary>
        public DesignTab ParentTab
        {
            get
            {
                if (_parentTab == null)
                {
                    _parentTab = Utilities.Utilities.FindParent<DesignTab>(this);
                }
                return _parentTab;
            }
        }

        public SitePlan SitePlan
        {
            get
            {
                if (_SitePlan == null)
                {
                    _SitePlan = Utilities.Utilities.FindParent<SitePlan>(this);
                }
                return _SitePlan;
            }
        }

        /// <summary>
        /// Goes through ParentTab, so this throws if the canvas has no DesignTab ancestor.
        /// </summary>
        public MainWindow Main
        {
            get
            {
                if (_MainWindow == null)
                {
                    _MainWindow = this.ParentTab.MainWindow;
                }
                return _MainWindow;
            }
        }

        public OutputTab OT_ParentTab
        {
            get
            {
                if (_parentTab_OT == null)
                {
                    _parentTab_OT = Utilities.Utilities.FindParent<OutputTab>(this);
                }
                return _parentTab_OT;
            }
        }

        public OutputSitePlanTab OSPT_ParentTab
        {
            get
            {
                if (_parentTab_OSPT == null)
                {
                    _parentTab_OSPT = Utilities.Utilities.FindParent<OutputSitePlanTab>(this);
                }
                return _parentTab_OSPT;
            }
        }

        /// <summary>
        /// Scans every child on each call; non-Component2D children such as other UI elements are
        /// ignored.
        /// </summary>
        public bool IsComponentSelected
        {
            get
            {
                IEnumerable<Component2D> componentList =
                    from child in this.Children.Cast<UIElement>()
                    where child is Component2D && (child as Component2D).IsSelected
                    select child as Component2D;

                return componentList.Count() > 0;
            }
        }

        /// <summary>
        /// Returns a new list on each call, so callers get a snapshot that later selection changes
        /// do not alter.
        /// </summary>
        public List<Component2D> SelectedComponent2DList
        {
            get
            {
                IEnumerable<Component2D> componentList =
                    from child in this.Children.Cast<UIElement>()
                    where child is Component2D && (child as Component2D).IsSelected
                    select child as Component2D;

                return new List<Component2D>(componentList);
            }
        }

        public List<Component2D> SelectedComponentForColoringList
        {
            get
            {
                IEnumerable<Component2D> componentList =
                    from child in this.Children.Cast<UIElement>()
                    where child is Component2D && (child as Component2D).IsSelectedForColoring
                    select child as Component2D;

                return new List<Component2D>(componentList);
            }
        }

        public List<Guid> SelectedComponentGuids
        {
            get
            {
                IEnumerable<Guid> guidList =
                    from child in this.Children.Cast<UIElement>()
                    where child is Component2D && (child as Component2D).IsSelected
                    select (child as Component2D).ID;

                return new List<Guid>(guidList);
            }
        }
        

        #endregion    

        #region Drag\Drop\Paste

        /// <summary>
        /// The match is a case-insensitive substring test, so "Metal Roofs" and "Shade Canopies"
        /// both return true, while a null name throws on ToUpper.
        /// </summary>
        public bool IsRoofOrShade(string familyName)
        {
            if (familyName.ToUpper().Contains("ROOFS") || familyName.ToUpper().Contains("CANOPIES"))
                return true;
            else
                return false;
        }
        private void Canvas_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Any existing selection is cleared before the new part is handled.
                this.ClearSelected();

                _leavePending = false;
                // DragEnter fires again when the pointer crosses from the bare canvas onto the
                // ghost part, and returning here stops a second ghost from being added.
                if (_isDropping) return;

                _isDropping = true;

                Component2D partControl = e.Data.GetData(typeof(Component2D)) as Component2D;

                // Only parts whose FileName is a key in the component dictionary are accepted;
                // anything else leaves the canvas unchanged and resets the drop state.
                if (partControl != null && ComponentDataDictionary.Instance.ContainsKey(partControl.FileName))
                {
                    partControl.Layer = LayerManager.Instance.CurrentLayer;

                    // Setting Z-Index based on component design height
                    partControl.ZIndex = partControl.DesignHeight;
                    partControl.Revision = ComponentDataDictionary.Instance[partControl.FileName].Revision;
                    partControl.DesignTab = _parentTab;

                    // The part's ZIndex property and the Panel's attached ZIndex both take the
                    // design height, so parts with greater heights draw above lower ones.
                    System.Windows.Controls.Panel.SetZIndex(partControl, partControl.DesignHeight);

                    // For a part that can mount either way, the parent tab's mounting type picks
                    // the active mount; a value other than the two listed cases leaves ActiveMount
                    // as it was.
                    if (partControl.MountingType.ToUpper() == "ANY")
                    {
                        if (ParentTab != null)
                            switch (ParentTab.KCD_Data.MountingType.ToUpper())
                            {
                                case "IN_GROUND":
                                    partControl.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                                    break;
                                case "SURFACE_MOUNT":
                                    partControl.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                                    break;
                            }
                        else

                        {
                            switch (partControl.MountingType.ToUpper())
                            {
                                case "IN_GROUND":
                                    partControl.ActiveMount = PlayDesignerData.ActiveMountEnum.IN_GROUND;
                                    break;
                                case "SURFACE_MOUNT":
                                    partControl.ActiveMount = PlayDesignerData.ActiveMountEnum.SURFACE_MOUNT;
                                    break;
                            }
                        }
                    }

                    SetComponentsPositionWithSnapping(partControl, e.GetPosition(this));
                    // Adding the part last is what lets DragOver and DragLeave find the ghost as
                    // Children[Count - 1].
                    this.Children.Add(partControl);
                    e.Handled = true;
                }
                else
                {
                    _isDropping = false;
                    e.Handled = true;
                }
            }
            catch (Exception) { _isDropping = false; e.Handled = true; }
        }

        private void Canvas_DragLeave(object sender, DragEventArgs e)
        {
            // WPF raises DragLeave on the element the pointer was last over, by the canvas or by
            // a part, also when the pointer only moves between the bare canvas and a part (the
            // dragged part among them). Such a move raises a DragEnter inside the canvas straight
            // after, which clears _leavePending, so the part is removed only once the pointer has
            // left the surface.
            if (_isDropping)
            {
                _leavePending = true;
                // The removal is queued on the dispatcher, so it runs after input already waiting,
                // including a DragEnter that follows immediately and clears _leavePending.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!_leavePending || !_isDropping) return;
                    _leavePending = false;
                    try
                    {
                        _isDropping = false;
                        // This assumes the ghost is still the last child; an empty canvas makes
                        // RemoveAt throw, and that exception is swallowed.
                        this.Children.RemoveAt(this.Children.Count - 1);
                    }
                    catch (Exception) { }
                }));
                e.Handled = true;
            }
        }

        private void Canvas_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (_isDropping)
                {
                    // The ghost is taken to be the last child; if something else was appended
                    // after it, the cast yields null and this pass does nothing.
                    Component2D ghostControl = this.Children[this.Children.Count - 1] as Component2D;
                    if (ghostControl != null)
                    {
                        if (Coordinate != ghostControl.Position)
                        {
                            // Records where the ghost stood before this move, before it is snapped
                            // to the new pointer position.
                            Coordinate = ghostControl.Position;
                        }
                        Point newCoordinate = e.GetPosition(this);
                        // Mate checking runs only for parts that list allowed attachments or name
                        // an attachment file, and its returned control is the one that gets
                        // positioned.
                        if (ghostControl.AllowedAttachments.Count > 0 || ghostControl.AttachmentFilename != string.Empty)
                        {
                            ghostControl = CheckMateTypes(ghostControl);
                        }
                        SetComponentsPositionWithSnapping(ghostControl, newCoordinate);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception) { }
        }


        #endregion

    }
}
