using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Text.RegularExpressions;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesignerData.COLOR;
using Renci.SshNet.Messages;
using Renci.SshNet.Common;
using Newtonsoft.Json;
using PlayDesignerData;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    /// <summary>
    /// DesignTabInformation
    /// </summary>
    public class DesignTabInformation
    {
        #region Properties:Public:Data & Methods
        /// <summary>
        /// Method: Convert Age Range To Separators
        /// </summary>
        /// <returns></returns>
        public string ConvertedAgeRange()
        {
            // Matching ignores case through ToUpper, so 'age5_12' gives '5-12'. Unlisted values,
            // including the empty default, give an empty string. A null AgeRange throws.
            switch (AgeRange.ToUpper())
            {
                case "AGE6_23":
                    return "6-23";
                case "AGE2_5":
                    return "2-5";
                case "AGE5_12":
                    return "5-12";
                case "AGE2_12":
                    return "2-12";
                case "AGE9_14":
                    return "9-14";
                case "AGE13PLUS":
                    return "13+";
                case "AGE14PLUS":
                    return "14+";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Properties:Public:Data
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow MainWindow { get; set; }

        /// <summary>
        /// Quavivan 3D Viewport
        /// </summary>
        public SiteViewport3D QuavivanViewport3D { get { return _QuavivanViewport3D; } set { _QuavivanViewport3D = value; } }

        /// <summary>
        /// EHW Adjusted
        /// </summary>
        public bool EHW_Adjusted { get { return _EHW_Adjusted; } set { _EHW_Adjusted = value; } }

        public int HeightModifier = 0;

        /// <summary>
        /// Design PlayDesignerVerInt during Open or MainWindow Version for New/unversioned designs
        /// </summary>
        public int PlayDesignerVerInt { get; set; }

        /// <summary>
        /// Design PlayDesignerVerAlpha during Open or MainWindow Version for New/unversioned designs
        /// </summary>
        public string PlayDesignerVerAlpha { get; set; }

        /// <summary>
        /// Design PlayDesignerVerAlpha during Open or MainWindow Version for New/unversioned designs
        /// </summary>
        public int PlayDesignerVerAlphaInt { get; set; }

        /// <summary>
        /// Design/MainWindow Version Text
        /// </summary>
        public string PlayDesignerVer
        {
            // Reading this property also refreshes PlayDesignerVerInt, PlayDesignerVerAlpha and
            // PlayDesignerVerAlphaInt. After a set, they hold old values until the getter is read
            // again. All digit runs are joined, all letter runs are joined, and any other
            // characters are dropped. Example: '2.14b' gives digits '214', so PlayDesignerVerInt
            // is 214 and the letters are 'b'.
            get
            {
                // If null was assigned through the setter, Regex.Matches throws and this read
                // fails.
                MatchCollection intAndStrings = Regex.Matches(_PlayDesignerVer, @"(\d+)|([a-zA-Z]+)");
                string intString = string.Empty;
                string strString = string.Empty;
                int intValue;
                foreach (Match match in intAndStrings)
                {
                    if (match.Groups[1].Success)
                    {
                        intString += match.Value;
                    }
                    else if (match.Groups[2].Success)
                    {
                        strString += match.Value;
                    }
                }

                // With no digits, or digits beyond int range, TryParse fails and
                // PlayDesignerVerInt becomes 0.
                int.TryParse(intString, out intValue);
                PlayDesignerVerInt = intValue;
                PlayDesignerVerAlpha = strString;
                PlayDesignerVerAlphaInt = PlayDesigner.Utilities.Utilities.GetLetterOrder(strString);
                return _PlayDesignerVer;
            }
            set { _PlayDesignerVer = value; }
        }

        /// <summary>
        /// Header
        /// </summary>
        public string Header { get { return _Header; } set { _Header = value; } }

        /// <summary>
        /// Structure Name
        /// </summary>
        public string StructureName { get { return _StructureName; } set { _StructureName = value; } }

        /// <summary>
        /// Structure Number
        /// </summary>
        public string StructureNumber { get { return _StructureNumber; } set { _StructureNumber = value; } }

        /// <summary>
        /// Playground Advantage Price
        /// </summary>
        public double PlaygroundAdvPrice { get { return _PlaygroundAdvPrice; } set { _PlaygroundAdvPrice = value; } }

        /// <summary>
        /// Part Number Base
        /// </summary>
        public string PartNumber { get { return _PartNumber; } set { _PartNumber = value; } }

        /// <summary>
        /// System Type
        /// </summary>
        public string SystemType { get { return _SystemType; } set { _SystemType = value; } }

        /// <summary>
        /// Product Type
        /// </summary>
        public string ProductType { get { return _ProductType; } set { _ProductType = value; } }

        /// <summary>
        /// Mounting Type
        /// </summary>
        public string MountingType { get { return _MountingType; } set { _MountingType = value; } }

        /// <summary>
        /// SM Info
        /// </summary>
        public string SMInfo { get { return _SMInfo; } set { _SMInfo = value; } }

        /// <summary>
        /// Surfacing Type
        /// </summary>
        public string SurfacingType { get { return _SurfacingType; } set { _SurfacingType = value; } }

        /// <summary>
        /// Surfacing Depth
        /// </summary>
        public string SurfacingDepth { get { return _SurfacingDepth; } set { _SurfacingDepth = value; } }

        /// <summary>
        /// Age Range
        /// </summary>
        public string AgeRange { get { return _AgeRange; } set { _AgeRange = value; } }

        /// <summary>
        /// Color Scheme
        /// </summary>
        public string ColorScheme { get { return _ColorScheme; } set { _ColorScheme = value; } }

        /// <summary>
        /// Color Scheme
        /// </summary>
        public ColorScheme TabColorScheme { get { return _TabColorScheme; } set { _TabColorScheme = value; } }

        /// <summary>
        /// Use Zone
        /// </summary>
        public string UseZone { get { return _UseZone; } set { _UseZone = value; } }

        /// <summary>
        /// UseZone Length
        /// </summary>
        public string UseZoneLength { get; set; }

        /// <summary>
        /// UseZone Width
        /// </summary>
        public string UseZoneWidth { get; set; }

        /// <summary>
        /// Drawn By
        /// </summary>
        public string DrawnBy { get { return _DrawnBy; } set { _DrawnBy = value; } }

        /// <summary>
        /// Elevated Count
        /// </summary>
        public string ElevatedCount { get; set; }

        /// <summary>
        /// Accessible Count
        /// </summary>
        public string AccessibleCount { get; set; }

        /// <summary>
        /// RampAccessible Count
        /// </summary>
        public string RampAccessibleCount { get; set; }

        /// <summary>
        /// Ground Count
        /// </summary>
        public string GroundCount { get; set; }

        /// <summary>
        /// Type Count
        /// </summary>
        public string TypeCount { get; set; }

        /// <summary>
        /// Lock State
        /// </summary>
        public string LockState { get; set; }

        /// <summary>
        /// Lock Price
        /// </summary>
        public string LockPrice { get; set; }

        /// <summary>
        /// Lock Date
        /// </summary>
        public string LockDate { get; set; }

        /// <summary>
        /// Structure Image
        /// </summary>
        public Image StructureImage { get { return _StructureImage; } set { _StructureImage = value; } }

        /// <summary>
        /// ByteArray of Image
        /// </summary>
        public byte[] ByteArray { get; set; }

        /// <summary>
        /// Current Price
        /// </summary>
        public string CurrentPrice { get; set; }

        /// <summary>
        /// Current Price Value
        /// </summary>
        public double CurrentPriceValue { get { return Utilities.Utilities.GetDoubleFromCurrency(CurrentPrice); } }

        /// <summary>
        /// SavedCurrentPriceValue
        /// </summary>
        public double SavedCurrentPriceValue { get { return _SavedCurrentPriceValue; } set { _SavedCurrentPriceValue = value; } }

        /// <summary>
        /// Design Lock
        /// </summary>
        public bool DesignLock { get { return _DesignLock; } set { _DesignLock = value; } }

        /// <summary>
        /// Library Path
        /// </summary>
        public string LibraryPath { get { return _LibraryPath; } set { _LibraryPath = value; } }

        /// <summary>
        /// Design Tab XML Element
        /// </summary>
        public XElement DesignTabXElement { get; set; }

        /// <summary>
        /// Design Lock XML Element
        /// </summary>
        public XElement DesignLockElement { get { return _DesignLockElement; } set { _DesignLockElement = value; } }

        /// <summary>
        /// Design Tab Counts
        /// </summary>
        public DesignTabDataCounts DT_Counts { get { return _DT_Counts; } set { _DT_Counts = value; } }

        /// <summary>
        /// Base Color Scheme
        /// </summary>
        public string BaseColorScheme { get { return _BaseColorScheme; } set { _BaseColorScheme = value; } }

        /// <summary>
        /// Colorable Item Powdercoat Dictionary
        /// </summary>
        public Dictionary<string, ColorableItem> ColorableItem_Powdercoat { get { return _ColorableItem_Powdercoat; } set { _ColorableItem_Powdercoat = value; } }

        /// <summary>
        /// Colorable Item PlayTuff Dictionary
        /// </summary>
        public Dictionary<string, ColorableItem> ColorableItem_PlayTuff { get { return _ColorableItem_PlayTuff; } set { _ColorableItem_PlayTuff = value; } }

        /// <summary>
        /// Component Count
        /// </summary>
        public int ComponentCount { get { return _ComponentCount; } set { _ComponentCount = value; } }

        /// <summary>
        /// DesignTabs Structure Components List
        /// </summary>
        public Dictionary<string, Component2D> DesignTabComponentList { get { return _DesignTabComponentList; } set { _DesignTabComponentList = value; } }

        /// <summary>
        /// DesignTabs Color Scheme Components List
        /// </summary>
        public Dictionary<string, ColorableItem> DesignTabColorScheme { get { return _DesignTabColorScheme; } set { _DesignTabColorScheme = value; } }

        /// <summary>
        /// Price
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// Discount
        /// </summary>
        public double Discount { get; set; }

        /// <summary>
        /// Weight
        /// </summary>
        public double Weight { get; set; }

        /// <summary>
        /// Capacity
        /// </summary>
        public double Capacity { get; set; }

        /// <summary>
        /// Collar Count
        /// </summary>
        public int CollarCount { get; set; }

        /// <summary>
        /// CollarCountR35
        /// </summary>
        public int CollarCountR35 { get; set; }

        /// <summary>
        /// DTD_HW2 Count
        /// </summary>
        public int DTD_HW2 { get; set; }

        /// <summary>
        /// DTD_HW3 Count
        /// </summary>
        public int DTD_HW3 { get; set; }

        /// <summary>
        /// DTD_HW2_Count via UI
        /// </summary>
        public string DTD_HW2_Count { get; set; }

        /// <summary>
        /// DTD_HW3_Count via UI
        /// </summary>
        public string DTD_HW3_Count { get; set; }

        /// <summary>
        /// ETE_HW Count
        /// </summary>
        public string ETE_HW_Count { get; set; }

        /// <summary>
        /// EHW
        /// </summary>
        public string EHW { get; set; }

        /// <summary>
        /// EHW Count
        /// </summary>
        public int EHW_Count { get; set; }

        /// <summary>
        /// EHW Override
        /// </summary>
        public string EHW_Override { get; set; }

        /// <summary>
        /// EHW Count Override
        /// </summary>
        public int EHW_Count_Override { get; set; }

        /// <summary>
        /// Points
        /// </summary>
        public int Points { get { return _Points; } set { _Points = value; } }

        /// <summary>
        /// ADA Counts
        /// </summary>
        public ADACountsType ADA_Counts { get { return _ADA_Counts; } set { _ADA_Counts = value; } }

        /// <summary>
        /// Post Material
        /// </summary>
        public string PostMaterial { get; set; }

        /// <summary>
        /// Thumbnail Image ByteArray
        /// </summary>
        public byte[] ThumbnailByteArray { get; set; }

        /// <summary>
        /// Bill of Materials
        /// </summary>
        public List<Component2D> BOM { get { return _BOM; } set { _BOM = value; } }

        /// <summary>
        /// Parts From Library
        /// </summary>
        public List<PartsTableExt> Parts { get { return _Parts; } set { _Parts = value; } }

        /// <summary>
        /// Sort Order
        /// </summary>
        public int SortOrder { get { return _SortOrder; } set { _SortOrder = value; } }

        /// <summary>
        /// Surface Mount Dictionary
        /// </summary>
        public Dictionary<string, SurfaceMountType> SurfaceMountDictionary { get { return _SurfaceMountDictionary; } set { _SurfaceMountDictionary = value; } }

        /// <summary>
        /// Tag
        /// </summary>
        public string Tag { get { return _Tag; } set { _Tag = value; } }

        /// <summary>
        /// Promotion Code
        /// </summary>
        public string PromoCode { get { return _PromoCode; } set { _PromoCode = value; } }

        /// <summary>
        /// Purchase ID
        /// </summary>
        public string PurchaseID { get { return _PurchaseID; } set { _PurchaseID = value; } }

        /// <summary>
        /// Qty
        /// </summary>
        public string Qty { get; set; }

        /// <summary>
        /// Component2DDictionary
        /// </summary>
        public Dictionary<Guid, Component2D> Component2DDictionary { get { return _Component2DDictionary; } set { _Component2DDictionary = value; } }

        /// <summary>
        /// Components
        /// </summary>
        public Dictionary<string, BasicCompData> ComponentsDictionary { get { return _ComponentsDictionary; } set { _ComponentsDictionary = value; } }

        /// <summary>
        /// Components As String
        /// </summary>
        public string ComponentsString
        {
            get
            {
                return _ComponentsString;
            }
            // A null value throws before anything changes. Any other value first clears
            // ComponentsDictionary. If a parse throws part way, the dictionary is left empty or
            // partly filled, and ComponentsString keeps its previous text.
            set
            {
                // The format is chosen by content. Text holding both '^' and '#' is read as the
                // older delimited list; anything else is read as JSON. Delimited groups are split
                // on '|', then '#' separates the filename from 'qty^retail'. Example:
                // 'GSD1865-B-PLAY#1^172.04' gives Filename 'GSD1865-B-PLAY', Qty 1 and Retail
                // 172.04.
                if (value.Contains("^") && value.Contains("#"))
                {
                    // "GSD1865-B-PLAY#1^172.04|GSD1865_PLAY#1^0.00|GSD2389_PLAY#1^0.00"
                    ComponentsDictionary.Clear();
                    List<string> groups = value.Split('|').ToList();
                    foreach (string group in groups)
                    {
                        List<string> key_Value = group.Split('#').ToList();
                        // A group lacking '#' or '^' throws index out of range here or on the next
                        // use of the list. Quantity and retail are parsed with the current
                        // culture's number format.
                        List<string> qty_Price = key_Value[1].Split('^').ToList();
                        string filename = key_Value[0].Trim();

                        // add to Component
                        BasicCompData component = new BasicCompData() { Filename = filename, Qty = Convert.ToDouble(qty_Price[0].Trim()), Retail = Convert.ToDouble(qty_Price[1].Trim()) };
                        // The key is the trimmed filename. Repeated filenames keep the first
                        // entry, and later groups with the same name, including their quantity,
                        // are dropped rather than summed.
                        if (!ComponentsDictionary.ContainsKey(component.Filename))
                        {
                            ComponentsDictionary.Add(component.Filename, component);
                        }
                    }
                }
                else // Proper JSON data
                {
                    ComponentsDictionary.Clear();
                    // JSON null yields no list and leaves the dictionary empty. Malformed JSON
                    // throws after the clear. Delimited text missing either '^' or '#' also lands
                    // here and is read as JSON.
                    List<BasicCompData> components = JsonConvert.DeserializeObject<List<BasicCompData>>(value);
                    if (components != null)
                    {
                        foreach (BasicCompData component in components)
                        {
                            // An entry with a null Filename makes ContainsKey throw. Repeated
                            // filenames keep the first entry.
                            if (!ComponentsDictionary.ContainsKey(component.Filename))
                            {
                                ComponentsDictionary.Add(component.Filename, component);
                            }
                        }
                    }
                }

                // This is stored last, so the raw text is kept only after a full parse. The getter
                // returns it in whichever format it arrived, while ComponentsListString always
                // emits JSON.
                _ComponentsString = value;
            }
        }

        /// <summary>
        /// Components As List String
        /// </summary>
        public string ComponentsListString
        {
            get
            {
                // An empty dictionary gives an empty string rather than '[]', and that empty
                // string takes the JSON branch when fed back into ComponentsString. Delimited
                // input comes out here as JSON built from the parsed entries.
                if (ComponentsDictionary.Count > 0)
                {
                    return JsonConvert.SerializeObject(ComponentsDictionary.Values.ToList());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// XML Element
        /// </summary>
        public XElement XElement { get; set; }

        #endregion

        #region Properties:Public:Data:Backing Properties
        /// <summary>
        /// Quavivan 3D Viewport
        /// </summary>
        /// <remarks>
        /// Only used when a structure tab that is not currently the active tab is the source of an export.  It allows access to properties not update with this design as it is not the primary design displayed.
        /// </remarks>
        private SiteViewport3D _QuavivanViewport3D = new SiteViewport3D();

        /// <summary>
        /// EHW Adjusted
        /// </summary>
        private bool _EHW_Adjusted = false;

        /// <summary>
        /// 'Unknown' holds no digits, so an unversioned design reads as version 0 with letters
        /// 'Unknown' until a real version is set.
        /// </summary>
        private string _PlayDesignerVer = "Unknown";

        /// <summary>
        /// String fields start empty rather than null, so string calls on them work until a setter
        /// is handed null.
        /// </summary>
        private string _Header = string.Empty;
        private string _StructureName = string.Empty;
        private string _StructureNumber = string.Empty;
        private double _PlaygroundAdvPrice = 0d;
        private string _PartNumber = string.Empty;
        private string _SystemType = string.Empty;
        private string _ProductType = string.Empty;
        private string _MountingType = string.Empty;
        private string _SMInfo = string.Empty;
        private string _SurfacingType = string.Empty;
        private string _SurfacingDepth = string.Empty;
        private string _AgeRange = string.Empty;
        private string _ColorScheme = string.Empty;
        private string _UseZone = string.Empty;
        private ColorScheme _TabColorScheme = new ColorScheme();
        private string _DrawnBy = string.Empty;
        /// <summary>
        /// Being a WPF control made in the field initializer, the image belongs to the thread that
        /// constructs this object. It can sit in only one place in the visual tree at a time. It is
        /// centred, 340 wide, between 100 and 255 high, with a bottom margin of 5.
        /// </summary>
        private Image _StructureImage = new Image() { HorizontalAlignment = HorizontalAlignment.Center, Width = 340, MinHeight = 100, MaxHeight = 255, Margin = new Thickness(0, 0, 0, 5) };

        private bool _DesignLock = false;
        private string _LibraryPath = string.Empty;
        private XElement _DesignLockElement = null;
        private string _BaseColorScheme = "None";
        private Dictionary<string, ColorableItem> _ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
        private Dictionary<string, ColorableItem> _ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();
        private int _ComponentCount = 0;
        private Dictionary<string, Component2D> _DesignTabComponentList = new Dictionary<string, Component2D>();
        private Dictionary<string, ColorableItem> _DesignTabColorScheme = new Dictionary<string, ColorableItem>();

        /// <summary>
        /// Counts start as a fresh empty object, so DT_Counts is never null unless a caller sets it
        /// to null.
        /// </summary>
        private DesignTabDataCounts _DT_Counts = new DesignTabDataCounts();

        private Dictionary<string, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<string, SurfaceMountType>();

        private double _SavedCurrentPriceValue = 0d;

        private int _Points = 0;

        private ADACountsType _ADA_Counts = new ADACountsType();

        private List<Component2D> _BOM = new List<Component2D>();
        private List<PartsTableExt> _Parts = new List<PartsTableExt>();

        private int _SortOrder = 0;


        private string _Tag = string.Empty;
        private string _PromoCode = string.Empty;
        private string _PurchaseID = string.Empty;

        private Dictionary<Guid, Component2D> _Component2DDictionary = new Dictionary<Guid, Component2D>();
        private Dictionary<string, BasicCompData> _ComponentsDictionary = new Dictionary<string, BasicCompData>();
        /// <summary>
        /// Writing this field directly bypasses the setter. The text changes, but
        /// ComponentsDictionary and ComponentsListString do not.
        /// </summary>
        public string _ComponentsString = string.Empty;
        #endregion
    }
}
