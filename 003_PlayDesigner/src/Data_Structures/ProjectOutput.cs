/*
 * Keeps one application-wide record of what project output to produce: which documents and images
 * are requested, which 3D and top views are picked, and order identifiers such as purchase, PO and
 * SO numbers. The single instance is created on first use and is reachable only through Instance,
 * so every part of the program reads and writes the same state. Some setters raise PropertyChanged
 * so WPF bindings refresh. The boolean output switches, TitlePageView, TitlePageViews and
 * MasterTreeViewItems do not, so changes made to them in code are not pushed to bound controls.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace PlayDesigner.Data_Structures
{
    public class ProjectOutput : INotifyPropertyChanged
    {
        #region Singleton pattern
        /// <summary>
        /// The runtime runs this static initializer once, before the type is first used, and the
        /// private constructor prevents any second instance.
        /// </summary>
        private static readonly ProjectOutput _Instance = new ProjectOutput();

        private ProjectOutput()
        {
        }

        public static ProjectOutput Instance
        {
            get { return _Instance; }
        }
        #endregion

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged. Adding or removing items instead
        /// raises the collection's own CollectionChanged, so bindings follow both kinds of change.
        /// </summary>
        private ObservableCollection<Requested3DPrintedView> _requested3DPrintedViews = new ObservableCollection<Requested3DPrintedView>();
        public ObservableCollection<Requested3DPrintedView> Requested3DPrintedViews
        {
            get { return _requested3DPrintedViews; }
            set 
            { 
                _requested3DPrintedViews = value;
                NotifyPropertyChanged("Requested3DPrintedViews");
            }
        }

        /// <summary>
        /// Holds WPF TreeViewItem controls keyed by string. As UI elements they belong to the
        /// thread that created them. The setter swaps the whole dictionary without raising any
        /// notification.
        /// </summary>
        private Dictionary<string, TreeViewItem> _masterTreeViewItems = new Dictionary<string, TreeViewItem>();
        public Dictionary<string, TreeViewItem> MasterTreeViewItems
        {
            get { return _masterTreeViewItems; }
            set { _masterTreeViewItems = value; }
        }
        
        /// <summary>
        /// Stored in its own list, separate from SelectedTopViews further down despite the
        /// near-identical name, so writes to one are not seen through the other. As with the other
        /// List properties, only reassigning the list notifies; Add or Remove on it raises nothing.
        /// </summary>
        private List<string> _selectedTopviews = new List<string>();
        public List<string> SelectedTopviews
        {
            get { return _selectedTopviews; }
            set 
            { 
                this._selectedTopviews = value;
                this.NotifyPropertyChanged("SelectedTopviews");
            }
        }

        private List<string> _titlePageViews = new List<string>();
        public List<string> TitlePageViews
        {
            get { return _titlePageViews; }
            set { _titlePageViews = value; }
        }

        string _UnderlayImage = string.Empty;
        double _UnderlayScaleFactor = 1;
        double _UnderlayOpacity = 1;
        string _UnderlayTransformValue = string.Empty;

        /// <summary>
        /// Every output switch starts false and is a plain independent flag. Setting one neither
        /// notifies nor changes any other flag.
        /// </summary>
        bool _topViewSite = false;
        bool _topViewSite3D = false;
        bool _topViewStructure = false;
        bool _thumbnailImages = false;
        bool _renderImages = false;
        bool _printedView3D = false;
        bool _previewView3D = false;
        bool _TopViewFooting = false;
        bool _SitePlanFooting = false;
        bool _printedView3DCustom = false;
        bool _billOfMaterials = false;
        bool _complianceListing = false;
        bool _orderForm = false;
        bool _clientLetter = false;
        bool _repPriceQuoteDocument = false;
        bool _designSummaryDocument = false;
        bool _titlePageDocument = false;
        bool _PEMCoverPage = false;
        string _titlePageView = string.Empty;
        string _outputStatus = string.Empty;
        bool _ElevationRenders = false;
        bool _PosterFrontBackOnWhite = false;

        public bool TopViewSite
        {
            get { return this._topViewSite; }
            set { this._topViewSite = value; }
        }

        public bool TopViewSite3D
        {
            get { return this._topViewSite3D; }
            set { this._topViewSite3D = value; }
        }

        public bool TopViewStructure
        {
            get { return this._topViewStructure; }
            set { this._topViewStructure = value; }
        }

        public bool ThumbnailImages 
        {
            get { return _thumbnailImages; }
            set { _thumbnailImages = value; }
        }

        public bool RenderImages 
        {
            get { return _renderImages; }
            set { _renderImages = value; }
        }

        public bool PrintedView3D 
        {
            get { return _printedView3D; }
            set { _printedView3D = value; }
        }

        public bool PreviewView3D 
        {
            get { return _previewView3D; }
            set { _previewView3D = value; }
        }

        public bool PrintedView3DCustom 
        {
            get { return _printedView3DCustom; }
            set { _printedView3DCustom = value; }
        }

        public bool ElevationRenders
        {
            get { return _ElevationRenders; }
            set { _ElevationRenders = value; }
        }

        public bool PosterFrontBackOnWhite
        {
            get { return _PosterFrontBackOnWhite; }
            set { _PosterFrontBackOnWhite = value; }
        }

        public bool TopViewFooting
        {
            get { return _TopViewFooting; }
            set { _TopViewFooting = value; }
        }

        public bool SitePlanFooting
        {
            get { return _SitePlanFooting; }
            set { _SitePlanFooting = value; }
        }

        public bool BillOfMaterials
        {
            get { return _billOfMaterials; }
            set { _billOfMaterials = value; }
        }

        public bool ComplianceListing
        {
            get { return _complianceListing; }
            set { _complianceListing = value; }
        }

        public bool OrderForm
        {
            get { return _orderForm; }
            set { _orderForm = value; }
        }

        public bool ClientLetter
        {
            get { return _clientLetter; }
            set { _clientLetter = value; }
        }

        public bool RepPriceQuoteDocument
        {
            get { return _repPriceQuoteDocument; }
            set { _repPriceQuoteDocument = value; }
        }

        public bool DesignSummaryDocument
        {
            get { return _designSummaryDocument; }
            set { _designSummaryDocument = value; }
        }

        public bool TitlePageDocument
        {
            get { return _titlePageDocument; }
            set { _titlePageDocument = value; }
        }

        /// <summary>
        /// The public name differs from its backing field _PEMCoverPage, so search for both when
        /// tracing this flag.
        /// </summary>
        public bool PlaygroundEquipmentManualCover
        {
            get { return _PEMCoverPage; }
            set { _PEMCoverPage = value; }
        }

        public string TitlePageView
        {
            get { return this._titlePageView; }
            set { this._titlePageView = value; }
        }

        /// <summary>
        /// Notifies on every set, even when the new text equals the old, so a bound status display
        /// refreshes on each assignment.
        /// </summary>
        public string OutputStatus
        {
            get { return _outputStatus; }
            set 
            { 
                _outputStatus = value;
                this.NotifyPropertyChanged("OutputStatus");
            }
        }

        /// <summary>
        /// This PurchaseID is stored apart from ProjectProperties.PurchaseID, and nothing here
        /// keeps the two in step.
        /// </summary>
        private string _purchaseid = string.Empty;
        public string PurchaseID
        {
            get
            {
                return this._purchaseid;
            }

            set
            {
                this._purchaseid = value;
                this.NotifyPropertyChanged("PurchaseID");
            }
        }

        string _PONumber = string.Empty;
        public string PONumber
        {
            get { return this._PONumber; }
            set 
            { 
                this._PONumber = value;
                this.NotifyPropertyChanged("PONumber");
            }
        }

        string _SONumber = string.Empty;
        public string SONumber
        {
            get { return this._SONumber; }
            set 
            { 
                this._SONumber = value;
                this.NotifyPropertyChanged("SONumber");
            }
        }

        string _orderDate = string.Empty;
        public string OrderDate
        {
            get { return this._orderDate; }
            set 
            { 
                this._orderDate = value;
                this.NotifyPropertyChanged("OrderDate");
            }
        }

        List<string> _selected3DViews = new List<string>();
        public List<string> Selected3DViews
        {
            get { return this._selected3DViews; }
            set 
            { 
                this._selected3DViews = value;
                this.NotifyPropertyChanged("Selected3DViews");
            }
        }

        List<string> _selectedTopViews = new List<string>();
        public List<string> SelectedTopViews
        {
            get { return this._selectedTopViews; }
            set
            {
                this._selectedTopViews = value;
                this.NotifyPropertyChanged("SelectedTopViews");
            }
        }

        List<string> _selectedCoverTopViews = new List<string>();
        public List<string> SelectedCoverTopViews
        {
            get { return this._selectedCoverTopViews; }
            set
            {
                this._selectedCoverTopViews = value;
                this.NotifyPropertyChanged("SelectedCoverTopViews");
            }
        }

        /// <summary>
        /// Maps a string key to PEMData. Replacing the dictionary notifies, but adding, removing or
        /// changing entries does not.
        /// </summary>
        Dictionary<string, PEMData> _CoverPageImages = new Dictionary<string, PEMData>();
        public Dictionary<string, PEMData> CoverPageImages
        {
            get { return this._CoverPageImages; }
            set
            {
                this._CoverPageImages = value;
                this.NotifyPropertyChanged("CoverPageImages");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, because WPF bindings match on that
        /// string; a misspelt name means the bound control quietly stops refreshing. No event is
        /// raised when there are no subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


    }
}
