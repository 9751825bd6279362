using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

using PlayDesigner.Data_Structures;
using PlayDesignerData;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The design tab's property block: the public face of the fields declared in DesignTab.xaml.cs,
    /// the library drag state, the zoom settings and the tab's opening from a saved element.
    /// </summary>
    public partial class DesignTab : TabItem, System.ComponentModel.INotifyPropertyChanged
    {
        #region Private Attributes
        private string _LibraryPath = string.Empty;
        private string _SupportPath = string.Empty;

        private double _Price = 0;

        // Fixed 3D zoom step: one step in multiplies the camera distance by 0.95, one step out
        // divides by it.
        private const double _zoomFactor3D = 0.95;

        // The 2D tools (pointer, pan, zoom window, move structure, rotate structure), built in the
        // constructor.
        private readonly Tools2D.Tool[] _tools;

        // Library drag state: the component under the press arms a drag, the active one stays set
        // after the drop; the tree the press came from is the drag source.
        private ComponentData _draggedComponentData = null;
        private ComponentData _ActivedraggedComponentData = null;
        private TreeView _treeviewsender = null;
        private TreeViewItem _TaggedItemTreeViewItem = null;

        // Thumbnail of the tab (PNG bytes), read from and written to the saved element.
        private byte[] _byteArray = null;

        // 1 while the left Ctrl key is held on the tab.
        private int ctrl_down = 0;

        // Fires the connection check every _TimerSeconds (CheckConnectionSeconds).
        private System.Threading.Timer timer;

        // True when the wait indicator shows the count of tabs being loaded.
        private bool CSI = false;
        #endregion

        #region Public Properties
        public KCDFileDataExt KCD_Data { get { return _KCD_Data; } set { _KCD_Data = value; } }

        public MainWindow MainWindow { get { return _MainWindow; } set { _MainWindow = value; } }

        /// <summary>
        /// The tab's 3D view.
        /// </summary>
        public SiteViewport3D ViewPort3d { get { return _quavivanViewport3D; } }

        public List<PricingOverride> PricingOverrides { get { return _PricingOverrides; } set { _PricingOverrides = value; } }
        public Dictionary<string, SurfaceMountType> SurfaceMountDictionary { get { return _SurfaceMountDictionary; } set { _SurfaceMountDictionary = value; } }
        public LockState DesignLock { get { return _DesignLock; } set { _DesignLock = value; } }
        public ObservableCollection<ViewInformation> ViewList { get { return _viewList; } set { _viewList = value; } }
        public double GroundPlaneOffset { get { return _GroundPlaneOffset; } set { _GroundPlaneOffset = value; } }
        public bool Mode2D { get { return _Mode2D; } set { _Mode2D = value; } }
        public List<Component3D> ComponentsWithColorOverrides { get { return _ComponentsWithColorOverrides; } set { _ComponentsWithColorOverrides = value; } }
        public bool ViewPortPopup { get { return _ViewPortPopup; } set { _ViewPortPopup = value; } }
        public bool Loading { get { return _Loading; } set { _Loading = value; } }
        public bool CleanFunctionsEnabled { get { return _CleanFunctionsEnabled; } set { _CleanFunctionsEnabled = value; } }
        public double PowdercoatFinishUpcharge { get { return _PowdercoatFinishUpcharge; } set { _PowdercoatFinishUpcharge = value; } }
        public double PowdercoatUpcharge { get { return _PowdercoatUpcharge; } set { _PowdercoatUpcharge = value; } }
        public double PlayTuffUpcharge { get { return _PlayTuffUpcharge; } set { _PlayTuffUpcharge = value; } }
        public Color GroundColor { get { return _groundColor; } set { _groundColor = value; } }
        public string GroundColorName { get { return _groundColorName; } set { _groundColorName = value; } }
        public Dictionary<string, ColorableItem> ColorableItem_Powdercoat { get { return _ColorableItem_Powdercoat; } set { _ColorableItem_Powdercoat = value; } }
        public Dictionary<string, ColorableItem> ColorableItem_PlayTuff { get { return _ColorableItem_PlayTuff; } set { _ColorableItem_PlayTuff = value; } }
        public Window Viewport3DPopupWindow { get { return _Viewport3DPopupWindow; } set { _Viewport3DPopupWindow = value; } }
        public int SelectedCores { get { return _SelectedCores; } set { _SelectedCores = value; } }
        public List<string> UniqueItemList { get { return _UniqueItemList; } set { _UniqueItemList = value; } }
        public LibraryMode TreeViewMode { get { return _TreeViewMode; } set { _TreeViewMode = value; } }
        public string GlobalAttachmentType { get { return _GlobalAttachmentType; } set { _GlobalAttachmentType = value; } }
        public string GlobalAttachmentFilename { get { return _GlobalAttachmentFilename; } set { _GlobalAttachmentFilename = value; } }
        /// <summary>
        /// Per component GUID, the colour overrides of its global attachment (override name to value).
        /// </summary>
        public Dictionary<Guid, Dictionary<string, string>> GlobalAttachmentColorOverrides { get { return _GlobalAttachColorOverrides; } set { _GlobalAttachColorOverrides = value; } }
        public double OpacitySetting { get { return _OpacitySetting; } set { _OpacitySetting = value; } }
        public double LoadTime { get { return _LoadTime; } set { _LoadTime = value; } }
        public double UnderlayScaleFactor { get { return _underlayScaleFactor; } set { _underlayScaleFactor = value; } }
        public string DesignTabViewName { get { return _DesignTabViewName; } set { _DesignTabViewName = value; } }
        public Dictionary<string, string> MissingPrefixes { get { return _MissingPrefixes; } set { _MissingPrefixes = value; } }
        public Dictionary<string, OutputTabSettings> OutputSettingsList { get { return _OutputSettingsList; } set { _OutputSettingsList = value; } }
        public double DiscountPercent { get { return _DiscountPercent; } set { _DiscountPercent = value; } }
        public bool CtrlButtonPressed { get { return _CtrlButtonPressed; } set { _CtrlButtonPressed = value; } }
        public Dictionary<string, TreeViewItem> MasterTreeViewItems { get { return _masterTreeViewItems; } }
        public Dictionary<string, TreeViewItem> ThemeTreeViewItems { get { return _ThemeTreeViewItems; } }
        public string VaultPath { get { return _VaultPath; } set { _VaultPath = value; } }
        public bool RememberMyCamera { get { return _RememberMyCamera; } set { _RememberMyCamera = value; } }
        public List<string> ActiveComponentColorList { get { return _ActiveItemColorList; } set { _ActiveItemColorList = value; } }

        public double MinZoomFactor { get { return _minZoomFactor; } }
        public double MaxZoomFactor { get { return _maxZoomFactor; } }
        /// <summary>
        /// The 2D zoom step (a multiplier per wheel step).
        /// </summary>
        public double ZoomFactor { get; set; } = 1.0;
        /// <summary>
        /// The 2D panel's present scale.
        /// </summary>
        public double CurrentZoomFactor { get; private set; } = 1.0;

        public string LibraryPath { get { return _LibraryPath; } set { _LibraryPath = value; } }
        public string SupportPath { get { return _SupportPath; } set { _SupportPath = value; } }

        /// <summary>
        /// The tab's calculated price.
        /// </summary>
        public double Price { get { return _Price; } set { _Price = value; } }
        /// <summary>
        /// The price and date stored with the design lock.
        /// </summary>
        public double LockPrice { get; set; } = 0;
        public string LockDate { get; set; } = string.Empty;

        /// <summary>
        /// The site plan's top-view elements of this structure, kept from the saved element so the
        /// tab writes them back on save.
        /// </summary>
        public List<XElement> TopViewStructureTabElements { get; set; } = null;
        public List<XElement> TopViewFootingElements { get; set; } = null;
        public XElement TopViewSiteComponentElement { get; set; } = null;

        /// <summary>
        /// True while the tab was filled from a KCD file (rather than built new).
        /// </summary>
        public bool KCDOpen { get; set; } = false;

        public bool Viewing3D { get; set; } = false;
        public bool LeftShiftButtonPressed { get; set; } = false;
        public Brush PreviousForegroundColor { get; set; } = Brushes.Black;

        /// <summary>
        /// Total weight of the structure's components (summed by DesignTabFunctions).
        /// </summary>
        public double Weight { get; set; } = 0;

        /// <summary>
        /// The highest layer any component on the 2D panel is on (0 when there is none).
        /// </summary>
        public int MaxLayer
        {
            get
            {
                var layers = DesignPanel.Children.OfType<Component2D>().Select(c => c.Layer);
                return layers.Any() ? layers.Max() : 0;
            }
        }
        #endregion

        #region Mouse position
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(ref Win32Point pt);

        /// <summary>
        /// The mouse position in screen pixels.
        /// </summary>
        public static Point GetMousePosition()
        {
            Win32Point w32Mouse = new Win32Point();
            GetCursorPos(ref w32Mouse);
            return new Point(w32Mouse.X, w32Mouse.Y);
        }
        #endregion

        #region Open
        /// <summary>
        /// Loads the tab from a saved DesignTab element (see AfterLoadKCD). merging: the element comes
        /// from a merged file or a duplicated tab; showTabCount: the wait indicator shows how many tabs
        /// are being loaded.
        /// </summary>
        public async Task<bool> Open(XElement designTabElement, bool merging, bool showTabCount)
        {
            CSI = showTabCount;
            return await AfterLoadKCD(designTabElement, merging);
        }
        #endregion

        #region Components
        /// <summary>
        /// The components on the 2D panel.
        /// </summary>
        public List<Component2D> StructureComponents2D
        {
            get { return DesignPanel.Children.OfType<Component2D>().ToList(); }
        }

        /// <summary>
        /// The components in the 3D view.
        /// </summary>
        public List<Component3D> StructureComponents3D
        {
            get { return _quavivanViewport3D.Children.OfType<Component3D>().ToList(); }
        }

        public bool IsComponentSelected { get { return DesignPanel.IsComponentSelected; } }

        public Component2D GetComponent2DFromID(Guid id)
        {
            return DesignTabFunctions.GetComponent2DFromID(this, id);
        }

        public Component3D GetComponent3DFromID(Guid id)
        {
            return DesignTabFunctions.GetComponent3DFromID(this, id);
        }

        /// <summary>
        /// Rotates the given components left (counter-clockwise) by the degrees in the rotation box.
        /// </summary>
        public void CommandRotateLeft(List<Component2D> selectedComponents)
        {
            int rotationDegrees = Convert.ToInt32(RotationDegrees.Text);

            // Only rotate when components are selected
            if (selectedComponents.Count > 0)
                RotateComponents(-rotationDegrees, selectedComponents);
        }

        /// <summary>
        /// Rotates the given components right (clockwise) by the degrees in the rotation box.
        /// </summary>
        public void CommandRotateRight(List<Component2D> selectedComponents)
        {
            int rotationDegrees = Convert.ToInt32(RotationDegrees.Text);

            if (selectedComponents.Count > 0)
                RotateComponents(rotationDegrees, selectedComponents);
        }

        /// <summary>
        /// After a loaded component has been detached from the posts it eliminates, the posts left
        /// with no dependent component are deleted.
        /// </summary>
        public void DeleteRiskySlidePanels(Component2D component2D, List<Guid> postsToEliminate)
        {
            foreach (Guid postID in postsToEliminate.ToList())
            {
                Component2D post = DesignTabFunctions.GetComponent2DFromID(this, postID);
                if (post != null && post.ID != component2D.ID && post.DependentComponents.Count == 0)
                    DesignTabFunctions.DeleteComponentByGUID(this, postID, false, false);
            }
        }
        #endregion

        #region Keypad move
        // The step of the keypad moves chosen through the increment button (0: the system type's
        // own increment).
        private int _customMoveIncrement = 0;

        /// <summary>
        /// The increment button of the arrow pad, as the right-click menu's button of the same name.
        /// </summary>
        private void MoveIncrement_Click(object sender, RoutedEventArgs e)
        {
            NumPad5_Custom();
        }

        /// <summary>
        /// Keypad 5: asks for the step of the keypad moves for this system type.
        /// </summary>
        public void NumPad5_Custom()
        {
            MoveIncrementWindow window = new MoveIncrementWindow(KCD_Data.SystemType) { Owner = MainWindow };
            window.ShowDialog();

            // A result of 0 leaves the step as it was.
            if (window.Result > 0)
                _customMoveIncrement = window.Result;
        }
        #endregion

        #region Component details
        /// <summary>
        /// Empties the library preview (picture, 3D preview, part number and description).
        /// </summary>
        private void ClearComponentDetails()
        {
            imgLibraryPart.Source = null;
            ImgLibraryPart3D.Children.OfType<Component3D>().ToList().ForEach(c => ImgLibraryPart3D.Children.Remove(c));
            SelectedComponentPNTb.Text = string.Empty;
            txtLibraryDescription.Text = string.Empty;
        }
        #endregion

        #region Color panels
        /// <summary>
        /// Marks a colour button as the chosen one of its expander (a dark border) or clears the mark.
        /// </summary>
        private void UpdateSelectionBorder(RadioButton radioButton, bool selected)
        {
            radioButton.BorderBrush = selected ? Brushes.Black : Brushes.Transparent;
            radioButton.BorderThickness = new Thickness(selected ? 2 : 0);
        }

        /// <summary>
        /// One expander per colourable item the design's components use (ActiveComponentColorList,
        /// rebuilt from the 3D components first), each holding the item's colour buttons.
        /// </summary>
        public List<Expander> GetActiveColorExpanders(bool isExpanded)
        {
            DesignTabFunctions.UpdateAll3DComponents(this);
            return GetColorExpanders(ActiveComponentColorList, isExpanded);
        }

        /// <summary>
        /// One expander per colourable item of the colour data, each holding the item's colour buttons.
        /// </summary>
        public List<Expander> GetColorExpanders(bool isExpanded)
        {
            return GetColorExpanders(ColorManager.Instance.ColorableItemsList.Select(c => c.Prefix).ToList(), isExpanded);
        }

        /// <summary>
        /// The expanders of the given prefixes, headed by the colourable item's name; prefixes that no
        /// active colourable item has are left out. The caller attaches the buttons' handlers.
        /// </summary>
        private List<Expander> GetColorExpanders(List<string> prefixes, bool isExpanded)
        {
            List<Expander> expanders = new List<Expander>();
            foreach (string prefix in prefixes.Distinct())
            {
                Expander expander = NewColorExpander(prefix, null);
                if (expander != null)
                {
                    expander.IsExpanded = isExpanded;
                    expanders.Add(expander);
                }
            }
            return expanders;
        }

        /// <summary>
        /// An expander headed by the colourable item of the prefix with a button per colour of its
        /// material (Tag: the prefix, ToolTip: the colour name); null for an unknown prefix, a berm
        /// colour or an inactive material. clickHandler, when given, is attached to every button.
        /// </summary>
        private Expander NewColorExpander(string prefix, RoutedEventHandler clickHandler)
        {
            ColorableItem colorable = ColorManager.Instance.GetColorableItemByPrefix(prefix);
            if (colorable == null || colorable.Name.ToUpper().Contains("BERM COLOR") || !ColorManager.Instance.MaterialColorDictionary.ContainsKey(colorable.Material))
                return null;

            Expander expander = new Expander() { Header = colorable.Name };
            expander.Style = FindResource("CustomExpanderStyle") as Style;
            expander.BorderThickness = new Thickness(0);
            expander.Margin = new Thickness(2, 1, 0, 2);

            WrapPanel wrapPanel = new WrapPanel();
            foreach (var color in ColorManager.Instance.MaterialColorDictionary[colorable.Material])
            {
                // Paired faces offer only the colours their pairing allows.
                if (ColorManager.Instance.ColorPairNameFromList.HasColorPairFacePrefix(colorable.Prefix)
                    && !ColorManager.Instance.ColorPairNameFromList.FilteredFaceColorList(colorable.Prefix, color.Key))
                    continue;

                RadioButton rb = new RadioButton
                {
                    Width = 25,
                    Height = 25,
                    ToolTip = color.Key,
                    Tag = colorable.Prefix,
                    Background = new SolidColorBrush(color.Value.Value)
                };
                if (clickHandler != null) rb.Click += clickHandler;
                wrapPanel.Children.Add(rb);
            }
            expander.Content = wrapPanel;
            return expander;
        }

        /// <summary>
        /// Fills the override panel: an expander per colourable item whose buttons override the
        /// colour of the selected components (BtnOverrideChanged_Click). All start hidden; selecting
        /// components shows theirs.
        /// </summary>
        private void PopulateColorOverridePanel()
        {
            OverridePanel.Children.Clear();
            foreach (ColorableItem colorable in ColorManager.Instance.ColorableItemsList)
            {
                Expander expander = NewColorExpander(colorable.Prefix, BtnOverrideChanged_Click);
                if (expander != null)
                {
                    expander.Visibility = Visibility.Collapsed;
                    OverridePanel.Children.Add(expander);
                }
            }
        }

        /// <summary>
        /// The colour prefixes of the selected components' 3D models.
        /// </summary>
        private List<string> GetSelectedComponentPrefixes()
        {
            List<string> prefixes = new List<string>();
            foreach (Component2D component2D in DesignPanel.SelectedComponent2DList)
            {
                Component3D component3D = DesignTabFunctions.GetComponent3DFromID(this, component2D.ID);
                if (component3D != null)
                    prefixes.AddRange(DesignTabFunctions.GetPrefixListForComponent(component3D));
            }
            return prefixes;
        }

        /// <summary>
        /// Shows in the colour panel only the items the selected components use; removeFilter shows
        /// them all again.
        /// </summary>
        private void FilterColorPanelByComponent(bool removeFilter)
        {
            List<string> prefixes = removeFilter ? null : GetSelectedComponentPrefixes();
            foreach (Expander expander in ColorsPanel.Children.OfType<Expander>())
            {
                ColorableItem colorable = ColorManager.Instance.GetColorableItemByName(expander.Header.ToString());
                bool show = removeFilter || (colorable != null && prefixes.Contains(colorable.Prefix));
                expander.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows in the override panel only the items the selected components use.
        /// </summary>
        private void FilterColorOverridePanelByComponent(DesignTab designTab)
        {
            List<string> prefixes = designTab.GetSelectedComponentPrefixes();
            foreach (Expander expander in designTab.OverridePanel.Children.OfType<Expander>())
            {
                ColorableItem colorable = ColorManager.Instance.GetColorableItemByName(expander.Header.ToString());
                expander.Visibility = (colorable != null && prefixes.Contains(colorable.Prefix)) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion
    }
}
