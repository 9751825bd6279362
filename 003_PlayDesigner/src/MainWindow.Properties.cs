/*
 * Exposes the main window's state as properties over backing fields, most of them plain get/set
 * pass-throughs. The setters of LoadingBox, WaitVisibility, DesignTabOpenVisibility and
 * IsProjectOpen raise PropertyChanged through NotifyPropertyChanged so bound controls refresh. The
 * remaining setters change the field silently, so a binding to them will not pick up later
 * assignments. IsProjectOpen also switches menu items directly. TotalPrice and PriceExceedsBudget
 * store nothing and are recomputed on each read from the design tabs in tabControl and the project
 * budget.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesignerData;
using PlayDesignerData.XML;
using SQLTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace PlayDesigner
{
    /// <summary>
    /// The properties of the main window: the bindable state of the view and the data that the
    /// tabs, windows and output read from it. Each one stands over the field of the same name.
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// Raised through NotifyPropertyChanged; the string passed must match the property name
        /// exactly, or bindings to that property never hear of the change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null, and invoking it would throw a
            // NullReferenceException, so the call is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        #region Fields

        private string _appName = string.Empty;
        /// <summary>
        /// The string fields start as empty rather than null, so their getters return a usable
        /// string before anything is assigned.
        /// </summary>
        private string _LoadingBox = string.Empty;
        private string _SaveFilename = string.Empty;
        private string _ClipboardCache = string.Empty;
        private bool _IsProjectOpen = false;
        private XElement _drawingcanvas = null;

        // Obsolete and revised components of the open design tabs; the tabs count them as they
        // load and remove components.
        public int obsoleteCount = 0;
        public int revisedCount = 0;

        #endregion

        #region View

        /// <summary>
        /// Text shown in the loading box; each assignment notifies, so successive progress messages
        /// appear as they are set.
        /// </summary>
        public string LoadingBox
        {
            get { return _LoadingBox; }
            set
            {
                _LoadingBox = value;
                // Raised after the field is written, so a binding that reads the property in
                // response sees the new text.
                NotifyPropertyChanged("LoadingBox");
            }
        }

        public Visibility WaitVisibility
        {
            get { return _WaitVisibility; }
            set
            {
                _WaitVisibility = value;
                NotifyPropertyChanged("WaitVisibility");
            }
        }

        public Visibility DesignTabOpenVisibility
        {
            get { return _DesignTabOpenVisibility; }
            set
            {
                _DesignTabOpenVisibility = value;
                NotifyPropertyChanged("DesignTabOpenVisibility");
            }
        }

        /// <summary>
        /// True while a project is loaded; the project menu items follow it.
        /// </summary>
        public bool IsProjectOpen
        {
            get { return _IsProjectOpen; }
            set
            {
                _IsProjectOpen = value;
                // These menu items are set in code, not bound, so they stay in step only when this
                // setter is used; writing _IsProjectOpen directly would skip both these updates
                // and the notification.
                menuItemMerge.IsEnabled = value;
                menuItemProjectProperties.IsEnabled = value;
                menuItemDesignProperties.IsEnabled = value;
                PrintPDFDocuments.IsEnabled = value;
                NotifyPropertyChanged("IsProjectOpen");
            }
        }

        /// <summary>
        /// From here down the setters raise no change notification; a bound control keeps the value
        /// it first read until it rebinds.
        /// </summary>
        public Brush CustomBlue { get { return _CustomBlue; } set { _CustomBlue = value; } }
        public SolidColorBrush DesignTab2DBackgroundColor { get { return _DesignTab2DBackgroundColor; } set { _DesignTab2DBackgroundColor = value; } }
        public SolidColorBrush DesignTab3DBackgroundColor { get { return _DesignTab3DBackgroundColor; } set { _DesignTab3DBackgroundColor = value; } }
        public bool HWAcceleration { get { return _HWAcceleration; } set { _HWAcceleration = value; } }
        public bool ShowSpecialMarkings { get { return _ShowSpecialMarkings; } set { _ShowSpecialMarkings = value; } }
        public bool ShowPostMarkers { get { return _ShowPostMarkers; } set { _ShowPostMarkers = value; } }
        public bool ShowMateMarkers { get { return _ShowMateMarkers; } set { _ShowMateMarkers = value; } }
        /// <summary>
        /// No range is enforced; any int, negative or above 360, is stored as given.
        /// </summary>
        public int rotationDegrees { get { return _rotationDegrees; } set { _rotationDegrees = value; } }

        #endregion

        #region Application

        /// <summary>
        /// Read-only: these three have no setter, so only the class can change them, through their
        /// fields.
        /// </summary>
        public string PlayDesignerName { get { return _PlayDesignerName; } }
        public string AppVersion { get { return _appVersion; } }
        public string AlphaBuild { get { return _alphaBuild; } }
        public VersionType PlayDesignerVersion { get { return _PlayDesignerVersion; } set { _PlayDesignerVersion = value; } }
        public string SupportPath { get { return _SupportPath; } set { _SupportPath = value; } }
        public string LibraryPath { get { return _LibraryPath; } set { _LibraryPath = value; } }
        public string OutputDir { get { return _outputDir; } set { _outputDir = value; } }
        public string SaveFilename { get { return _SaveFilename; } set { _SaveFilename = value; } }
        public string ClipboardCache { get { return _ClipboardCache; } set { _ClipboardCache = value; } }
        public bool Debug { get { return _Debug; } set { _Debug = value; } }
        public bool InternetConnected { get { return _InternetConnected; } set { _InternetConnected = value; } }
        public string TrueUserType { get { return _TrueUserType; } set { _TrueUserType = value; } }
        /// <summary>
        /// The getter hands out the list itself, so callers can add or remove names even though the
        /// property cannot be reassigned.
        /// </summary>
        public List<string> DesignMgrs { get { return _DesignMgrs; } }
        public int FCLimit { get { return _FCLimit; } set { _FCLimit = value; } }
        public int RoofHeightOverride { get { return _RoofHeightOverride; } set { _RoofHeightOverride = value; } }
        public bool AutoCalcSitePlanCounts { get { return _AutoCalcSitePlanCounts; } set { _AutoCalcSitePlanCounts = value; } }
        public bool MetricUnits { get { return _MetricUnits; } set { _MetricUnits = value; } }
        public List<MessageClass> ErrorMessageLog { get { return _ErrorMessageLog; } set { _ErrorMessageLog = value; } }
        public List<string> RequiredImageFiles { get { return _RequiredImageFiles; } set { _RequiredImageFiles = value; } }
        /// <summary>
        /// Read-only property; the object it returns is the one held in the field, not a copy.
        /// </summary>
        public RevisionNotesData RevisionNotesXML { get { return _RevisionNotesXML; } }

        #endregion

        #region Project

        public XDocument KCD_Document { get { return _KCD_Document; } set { _KCD_Document = value; } }
        /// <summary>
        /// Two-level map: the outer string key selects an inner string-to-string map; replacing the
        /// whole dictionary through the setter drops every inner map at once.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GuidMapPerDesignTab { get { return _GuidMapPerDesignTab; } set { _GuidMapPerDesignTab = value; } }
        public string EditDesignTab { get { return _EditDesignTab; } set { _EditDesignTab = value; } }
        public List<string> DesignTabHeaderList { get { return _DesignTabHeaderList; } set { _DesignTabHeaderList = value; } }
        public Dictionary<string, bool> HideEnabledTabs { get { return _HideEnabledTabs; } set { _HideEnabledTabs = value; } }
        public List<string> DoubleClickFilenames { get { return _DoubleClickFilenames; } set { _DoubleClickFilenames = value; } }
        public List<string> MissingExportItems { get { return _MissingExportItems; } set { _MissingExportItems = value; } }
        public List<string> TaggedItems { get { return _TaggedItems; } set { _TaggedItems = value; } }
        public Dictionary<string, OutputTabSettings> OutputSettings { get { return _OutputSettings; } set { _OutputSettings = value; } }
        public List<PrintedView3DInformation> CustomViewTabList { get { return _CustomViewTabList; } set { _CustomViewTabList = value; } }
        public List<PrintedView3DInformation> PosterViewTabList { get { return _PosterViewTabList; } set { _PosterViewTabList = value; } }
        public Dictionary<Guid, ElevationViewInformation> ElevationTabDictionary { get { return _ElevationTabDictionary; } set { _ElevationTabDictionary = value; } }
        public Dictionary<Guid, ElevationViewInformation> TempElevationTabDictionary { get { return _TempElevationTabDictionary; } set { _TempElevationTabDictionary = value; } }
        public Dictionary<string, ADACountsType> DT_ADA_Counts_Dictionary { get { return _DT_ADA_Counts_Dictionary; } set { _DT_ADA_Counts_Dictionary = value; } }
        public ADACountsType SP_ADA_Counts { get { return _SP_ADA_Counts; } set { _SP_ADA_Counts = value; } }

        /// <summary>
        /// The sum of the prices of the open design tabs.
        /// </summary>
        public double TotalPrice
        {
            // OfType skips tab items that are not DesignTab, and Sum over no tabs gives 0.
            // Example: design tabs priced 1200 and 800 plus one other tab give 2000. Every read
            // walks the tabs again.
            get { return tabControl.Items.OfType<DesignTab>().Sum(dt => dt.Price); }
        }

        /// <summary>
        /// True when the project has a budget and the design tabs together cost more.
        /// </summary>
        public bool PriceExceedsBudget
        {
            // A budget of 0 or less counts as no budget, so the result is false whatever the
            // total; && also means TotalPrice is not computed then. Example: budget 1500 with tabs
            // totalling 2000 gives true; budget 0 with the same tabs gives false.
            get { return ProjectProperties.Instance.Budget > 0 && TotalPrice > ProjectProperties.Instance.Budget; }
        }

        #endregion

        #region Pricing and database data

        /// <summary>
        /// SecurityCheck sets the field from the user's PriceAdjustment when it parses as a double;
        /// a value that fails to parse leaves the previous adjustment in place.
        /// </summary>
        public double PriceAdjustment { get { return _PriceAdjustment; } set { _PriceAdjustment = value; } }
        /// <summary>
        /// SecurityCheck sets this true unless the user's Pricing value is exactly "1", so an empty
        /// or other value turns pricing off.
        /// </summary>
        public bool NoPricingPerDb { get { return _NoPricingPerDb; } set { _NoPricingPerDb = value; } }
        /// <summary>
        /// The lookup tables below are references; a setter swaps the whole collection, and code
        /// that kept the old reference goes on reading the old contents.
        /// </summary>
        public Dictionary<string, PlayDesignerPricingExt> PlayDesignerPricingDictionary { get { return _PlayDesignerPricingDictionary; } set { _PlayDesignerPricingDictionary = value; } }
        public Dictionary<string, PlayDesignerPricingExt> CompExtDictionary { get { return _CompExtDictionary; } set { _CompExtDictionary = value; } }
        public Dictionary<string, CustomComponentData> CustomItemDictionary { get { return _CustomItemDictionary; } set { _CustomItemDictionary = value; } }
        public Dictionary<string, List<ComponentData>> QuoteItemsDictionary { get { return _QuoteItemsDictionary; } set { _QuoteItemsDictionary = value; } }
        public Dictionary<string, AXSubCompCorrection> SubComponentCorrections { get { return _SubComponentCorrections; } set { _SubComponentCorrections = value; } }
        public Dictionary<string, Dictionary<string, string>> RotoTubePrefixDictionary { get { return _RotoTubePrefixDictionary; } set { _RotoTubePrefixDictionary = value; } }
        public Dictionary<string, PlayDesignerSubAssemblies> PD_SubAssembliesDictionary { get { return _PD_SubAssembliesDictionary; } set { _PD_SubAssembliesDictionary = value; } }
        public Dictionary<string, PlayDesignerSubComponents> PD_SubComponentsDictionary { get { return _PD_SubComponentsDictionary; } set { _PD_SubComponentsDictionary = value; } }
        /// <summary>
        /// Plain string-to-string map; a lookup of a missing key through the indexer throws
        /// KeyNotFoundException, so callers use TryGetValue or ContainsKey where a key may be
        /// absent.
        /// </summary>
        public Dictionary<string, string> LongPrefixes { get { return _LongPrefixes; } set { _LongPrefixes = value; } }
        public Dictionary<string, AXPartPrefixCorrection> PartSpecificPrefixChanges { get { return _PartSpecificPrefixChanges; } set { _PartSpecificPrefixChanges = value; } }
        public Dictionary<string, List<string>> SuffixDictionary { get { return _SuffixDictionary; } set { _SuffixDictionary = value; } }
        public Dictionary<string, string> FilenameSuffixDictionary { get { return _FilenameSuffixDictionary; } set { _FilenameSuffixDictionary = value; } }
        /// <summary>
        /// Keyed by string; as with the other dictionaries, adding a key that already exists
        /// through Add throws ArgumentException, while the indexer overwrites it.
        /// </summary>
        public Dictionary<string, ColorsType> Powdercoat_Dictionary { get { return _Powdercoat_Dictionary; } set { _Powdercoat_Dictionary = value; } }
        public List<string> UpchargePowdercoatings { get { return _UpchargePowdercoatings; } set { _UpchargePowdercoatings = value; } }
        public Dictionary<string, List<DistributorContact>> DistributorContacts { get { return _DistributorContacts; } set { _DistributorContacts = value; } }
        public List<ListType> CompOrgList { get { return _CompOrgList; } set { _CompOrgList = value; } }
        public List<ListType> CompStdList { get { return _CompStdList; } set { _CompStdList = value; } }

        #endregion
    }
}
