/*
 * Holds per-elevation settings and content for the elevation views, plus one process-wide
 * container that keys those records by Guid next to a shared paper size and render quality.
 * ElevationViewsInformation can only be reached through Instance, so every caller reads and writes
 * the same Elevations dictionary. Each ElevationViewInformation is a plain property bag. It holds
 * title-block text, page and product strings, font settings, image dictionaries, dimension items,
 * ground plane lines, a border, correction factors, the linked DesignTab and saved combo box
 * selections. Neither class validates or copies what it is given, so collections and UI objects
 * are stored and returned by reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Shapes;
using System.Windows.Controls;
using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// A single shared container: the private constructor and the static Instance mean no other
    /// copy can be created outside this class.
    /// </summary>
    public class ElevationViewsInformation
    {
        /// <summary>
        /// Keyed by Guid, but nothing in this class ties a key to the ID property of the value
        /// stored under it.
        /// </summary>
        Dictionary<Guid, ElevationViewInformation> _Elevations = new Dictionary<Guid, ElevationViewInformation>();
        /// <summary>
        /// Created once when the type is initialised, and readonly, so Instance returns this same
        /// object every time.
        /// </summary>
        static readonly ElevationViewsInformation _Instance = new ElevationViewsInformation();
        /// <summary>
        /// An application-wide default of "Letter", separate from each
        /// ElevationViewInformation.PaperSize, which starts empty.
        /// </summary>
        private string _paperSize = "Letter";
        private int _RenderQuality = 1;
        private ElevationViewsInformation() { }

        public Dictionary<Guid, ElevationViewInformation> Elevations
        {
            get { return _Elevations; }
            // Assigning swaps the reference, so any code still holding the previous dictionary
            // keeps seeing that one, not the new one.
            set { _Elevations = value;}
        }

        public string PaperSize
        {
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        public int RenderQuality 
        {
            get { return _RenderQuality; }
            set { _RenderQuality = value; }
        }

        public static ElevationViewsInformation Instance
        {
            get { return _Instance; }
        }
    }

    public class ElevationViewInformation
    {
        #region Fields ----------------------------

        /// <summary>
        /// A new Guid for each instance, so two records share an ID only if one is assigned through
        /// the ID setter.
        /// </summary>
        Guid _ID = Guid.NewGuid();

        //From POs>Elevations Page
        string _projectNumber = string.Empty;
        string _projectName = string.Empty;
        string _repName = string.Empty;
        string _drawnBy = string.Empty;
        string _structureNumber = string.Empty; //Order Number or (in the case of BIF w/ NJ COO - order name) -OR Proposal Number

        string _ElevationName = string.Empty;

        string _title = string.Empty;

        string _PaperSize = string.Empty; //Single Elevation, Letter Landscape or Tabloid Landscape. Create one data member and bind it to different places.
        string _SingleImageSize = string.Empty; //For 'Single Elevations', 'Single Image Size' - NOT paper size.
        string _systemType = string.Empty;
        string _productType = string.Empty;
        string _ageRange = string.Empty;

        /// <summary>
        /// Font settings start empty and zero, and nothing here supplies other defaults.
        /// </summary>
        string _fontBackColor = string.Empty;
        int _fontHeight = 0;
        int _fontSize = 0;

        /// <summary>
        /// Two separate image sets keyed by string. This class creates no images and disposes none,
        /// so their lifetime is up to whoever fills the dictionaries.
        /// </summary>
        Dictionary<string, System.Drawing.Image> _originalImages = new Dictionary<string, System.Drawing.Image>();
        Dictionary<string, System.Drawing.Image> _elevationImages = new Dictionary<string, System.Drawing.Image>();


        List<SketchCanvasItem> _Dimensions = new List<SketchCanvasItem>();


        /// <summary>
        /// The enum's zero value, whichever member that is.
        /// </summary>
        PlayDesignerData.DimUnitType _DimUnits = default(PlayDesignerData.DimUnitType);

        /// <summary>
        /// Saved combo box SelectedIndex values, each starting at 0, the first entry.
        /// </summary>
        int _ElevationsCbSI = 0; //SelectedIndex
        int _ElevationViewsCbSI = 0;
        int _PaperSizeCbSI = 0;

        int _DesignTabCb = 0;

        /// <summary>
        /// Static even though it is exposed through an instance property, so setting HeaderText on
        /// any ElevationViewInformation changes it for all of them.
        /// </summary>
        static string _HeaderText = string.Empty;
        #endregion

        #region Boilerplate Properties -------------------------------------------

        public Guid ID
        {
            get{return _ID;}
            set { _ID = value; }
        }

        public string ProjectNumber
        {
            get { return _projectNumber; }
            set { _projectNumber = value; }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }

        public string RepName
        {
            get { return _repName; }
            set { _repName = value; }
        }

        public string DrawnBy
        {
            get { return _drawnBy; }
            set { _drawnBy = value; }
        }

        public string StructureNumber
        {
            get { return _structureNumber; }
            set { _structureNumber = value; }
        }

        public string ElevationName
        {
            get { return _ElevationName; }
            set { _ElevationName = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string PaperSize 
        {
            get { return _PaperSize; }
            set { _PaperSize = value; }
        }

        public string SingleImageSize
        {
            get { return _SingleImageSize; }
            set { _SingleImageSize = value; }
        }

        public string SystemType
        {
            get { return _systemType; }
            set { _systemType = value; }
        }

        public string ProductType
        {
            get { return _productType; }
            set { _productType = value; }
        }

        public string AgeRange
        {
            get { return _ageRange; }
            set { _ageRange = value; }
        }

        public string FontBackColor
        {
            get { return _fontBackColor; }
            set { _fontBackColor = value; }
        }

        public int FontHeight
        {
            get { return _fontHeight; }
            set { _fontHeight = value; }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public Dictionary<string, System.Drawing.Image> OriginalImages
        {
            get { return _originalImages; }
            set { _originalImages = value; }
        }

        public Dictionary<string, System.Drawing.Image> ElevationImages
        {
            get { return _elevationImages; }
            set { _elevationImages = value; }
        }

        public List<SketchCanvasItem> Dimensions
        {
            get { return _Dimensions; }
            set { _Dimensions = value; }
        }

        public PlayDesignerData.DimUnitType DimUnits
        {
            get { return _DimUnits; }
            set { _DimUnits = value; }
        }

        /// <summary>
        /// WPF elements held by reference; they are null until assigned.
        /// </summary>
        public Line GroundPlaneLineWhite { get; set; }
        public Line GroundPlaneLine { get; set; }

        public Border ImageBorder { get; set; }
        
        /// <summary>
        /// Both corrections default to 0.0, and nothing here derives the scaled value from the
        /// unscaled one.
        /// </summary>
        public double ExtentsModelsCorrection { get; set; }
        public double ScaledExtentsModelsCorrection { get; set; }

        public DesignTab dt { get; set; }

        /// <summary>
        /// Reads and writes dt, so setting either property is seen through the other.
        /// </summary>
        public DesignTab AssociatedDesignTab { get { return dt; } set { dt = value; } }

        public int ElevationsCbSelectedIndex
        {
            get { return _ElevationsCbSI; }
            set { _ElevationsCbSI = value; }
        }

        public int ElevationViewsCbSelectedIndex
        {
            get { return _ElevationViewsCbSI; }
            set { _ElevationViewsCbSI = value; }
        }

        public int PaperSizeCbSelectedIndex
        {
            get { return _PaperSizeCbSI; }
            set { _PaperSizeCbSI = value; }
        }

        public int DesignTabCb
        {
            get { return _DesignTabCb; }
            set { _DesignTabCb = value; }
        }

        public string HeaderText
        {
            get { return _HeaderText; }
            set { _HeaderText = value; }
        }
        #endregion
    }
}
