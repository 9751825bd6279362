/*
 * Plain data holders used by the designer: order line items, attachment points, messages,
 * order-form pages, manual header info, project totals, output print settings, price adjustments,
 * Guid swap pairs and tab data. Most types are property bags whose properties read and write a
 * private backing field with a default value. A few properties are computed on every read instead
 * of stored. IndependentInfo derives its total and display strings from quantity and unit price.
 * OrderFormSheetInformation reads the shared OrderFormInformation.Instance to show the total page
 * count, so that singleton must exist before a page's count text is read.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// One order line. Quantity and ListPriceEach are the only stored numbers; everything shown is
    /// derived from them on each read. For example, Quantity 3 and ListPriceEach 12.5 give
    /// TotalPrice 37.5, which DisplayPriceTotal renders with the current culture's currency format.
    /// </summary>
    public class IndependentInfo
    {
        public string Item { get; set; }
        public string Description { get; set; }
        public string ColorMountingSpecs { get; set; }
        private int _quantity;
        private double _listPriceEach;
        /// <summary>
        /// The getter returns Quantity as text. The empty setter accepts and discards any assigned
        /// value, so this string always follows Quantity.
        /// </summary>
        public string DisplayQuantity
        {
            get
            {
                return Quantity.ToString();
            }
            set { }
        }
        /// <summary>
        /// The "{0:C}" format uses the current culture's currency symbol and decimal digits, so
        /// 12.5 shows as "$12.50" under en-US. Writes through the empty setter are ignored.
        /// </summary>
        public string DisplayPriceEach
        {
            get
            {
                return string.Format("{0:C}", ListPriceEach);
            }
            set { }
        }
        /// <summary>
        /// Same currency formatting as DisplayPriceEach, applied to the computed TotalPrice.
        /// </summary>
        public string DisplayPriceTotal
        {
            get
            {
                return string.Format("{0:C}", TotalPrice);
            }
            set { }
        }
        public int Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                _quantity = value;
            }
        }
        public double ListPriceEach
        {
            get
            {
                return _listPriceEach;
            }
            set
            {
                _listPriceEach = value;
            }
        }
        /// <summary>
        /// Recomputed from the two fields on every read, with no rounding and no check on sign. A
        /// negative quantity or price therefore gives a negative total.
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return _quantity * _listPriceEach;
            }
        }

        /// <summary>
        /// Starts the text fields as empty strings rather than null. Quantity and price keep their
        /// default of 0, so a new line totals 0.
        /// </summary>
        public IndependentInfo()
        {
            Item = string.Empty;
            Description = string.Empty;
            ColorMountingSpecs = string.Empty;
        }
    }
    /// <summary>
    /// One connection point on a component. It holds position, direction vector, height, angle,
    /// layer and type strings, and every field starts at a fixed default.
    /// </summary>
    public class  AttachmentPoint
    {
        /// <summary>
        /// The parameterless Guid constructor yields Guid.Empty, not a fresh value. Every new point
        /// therefore shares that ID until ID is assigned.
        /// </summary>
        private Guid _ID = new Guid();
        private Point _Position = new Point(0, 0);
        private Vector _Vector = new Vector(0, 0);
        /// <summary>
        /// _Height and _Angle are public fields and are also exposed through Height and Angle.
        /// Writing either the field or the property changes the same value.
        /// </summary>
        public int _Height = 0;
        public double _Angle = 0;
        private int _Layer = 0;
        private string _SystemType = string.Empty;
        /// <summary>
        /// Type starts as "Standard", while the other strings start empty.
        /// </summary>
        private string _Type = "Standard";
        private string _Filename = string.Empty;
        private bool _HasPosts = false;

        public Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
        /// <summary>
        /// An auto-property with no initializer, so it starts as Guid.Empty.
        /// </summary>
        public Guid DependentComponent { get; set; }
        public Point Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
            }
        }
        public Vector Vector
        {
            get
            {
                return _Vector;
            }
            set
            {
                _Vector = value;
            }
        }
        public int Height
        {
            get
            {
                return _Height;
            }
            set
            {
                _Height = value;
            }
        }
        public double Angle
        {
            get
            {
                return _Angle;
            }
            set
            {
                _Angle = value;
            }
        }
        public int Layer
        {
            get
            {
                return _Layer;
            }
            set
            {
                _Layer = value;
            }
        }
        public string SystemType
        {
            get
            {
                return _SystemType;
            }
            set
            {
                _SystemType = value;
            }
        }
        public string Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }
        public string Filename
        {
            get
            {
                return _Filename;
            }
            set
            {
                _Filename = value;
            }
        }
        public bool HasPosts
        {
            get
            {
                return _HasPosts;
            }
            set
            {
                _HasPosts = value;
            }
        }
    }
 /// <summary>
 /// Pairs a message text with the name of a design tab. Both start as empty strings, never null.
 /// </summary>
 public class MessageClass
{
    private string _Message = string.Empty;
    private string _DesignTabName = string.Empty;

    public string Message
    {
        get { return _Message; }
        set
        {
            _Message = value;
        }
    }
    public string DesignTabName
    {
        get { return _DesignTabName; }
        set
        {
            _DesignTabName = value;
        }
    }
}
 /// <summary>
 /// One page of an order form. It holds the line items shown on that page plus the page's layout
 /// and paging values.
 /// </summary>
 public class OrderFormSheetInformation
{
    private int _itemControlHeight = 0;
    /// <summary>
    /// Visibility is stored as a string whose default is "Visible", not as an enum.
    /// </summary>
    private string _installAddressVisibility = "Visible";
    private int _pageNumber = 0;
    private string _displayPageCounts = string.Empty;
        /// <summary>
        /// Each sheet creates its own list. The IndependentList setter replaces the reference
        /// outright and accepts null.
        /// </summary>
        private List<IndependentInfo> _independentList = new List<IndependentInfo>();

        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                _pageNumber = value;
            }
        }
        public List<IndependentInfo> IndependentList
        {
            get
            {
                return _independentList;
            }
            set
            {
                _independentList = value;
            }
        }
        public int ItemControlHeight
        {
            get
            {
                return _itemControlHeight;
            }
            set
            {
                _itemControlHeight = value;
            }
        }
        public string InstallAddressVisibility
        {
            get
            {
                return _installAddressVisibility;
            }
            set
            {
                _installAddressVisibility = value;
            }
        }
        /// <summary>
        /// Built on each read from this page's PageNumber and the TotalPages of the shared
        /// OrderFormInformation.Instance, so it follows later changes to either. PageNumber 2 with
        /// TotalPages 5 gives "Page 2 of 5". An unset PageNumber shows as page 0. Assigned values
        /// are discarded.
        /// </summary>
        public string DisplayPageCounts
        {
            get
            {

                return string.Format("Page {0} of {1}", PageNumber, OrderFormInformation.Instance.TotalPages);
            }
            set
            {
            }
        }
    }
/// <summary>
/// Header values for an equipment manual. All are auto-properties starting as null. DrawingImage is
/// a System.Drawing (GDI+) image, not a WPF image type.
/// </summary>
public class PlaygroundEquipmentManual_Info
    {
        public string ProjectName { get; set; }
        public string Distributor { get; set; }
        public string PurchaseID { get; set; }
        public string OrderNumber { get; set; }
        public string SONumber { get; set; }
        public string PONumber { get; set; }
        public string OrderDate { get; set; }
        public string SystemType { get; set; }
        public string ProductType { get; set; }
        public string Ages { get; set; }
        public System.Drawing.Image DrawingImage { get; set; }
    }
    /// <summary>
    /// Declared without an access modifier, so it is internal to its assembly. Color counts and
    /// price start at 0, strings at null and PlaygroundAdventure at false.
    /// </summary>
    class ProjectData
    {
        public string ProjectName { get; set; }
        public string ProjectNumber { get; set; }
        public string DealerCompanyName { get; set; }
        public string SalesContactName { get; set; }
        public int ColorCount_Powdercoat { get; set; }
        public int ColorCount_LDPE { get; set; }
        public int ColorCount_PlayTuff { get; set; }
        public double ProjectPrice { get; set; }
        public bool PlaygroundAdventure { get; set; }
    }
    /// <summary>
    /// Page and print layout values for output. Paper sizes and headers start empty, print areas
    /// and margins start at zero, font sizes at 7, 6 and 7, FOT_Columns at 1 and FOT_Rows at 0.
    /// </summary>
    public class OutputTabSettings
    {
        private string _Header = string.Empty;
        private string _PaperSize2D = string.Empty;
        private string _PaperSize3D = string.Empty;
        private string _PaperSizeFooting = string.Empty;
        private string _FootingHeader = string.Empty;
        private double _PrintArea_Width = 0;
        private double _PrintArea_Height = 0;
        /// <summary>
        /// Thickness is a struct, so each margin getter returns a copy. Changing one side means
        /// assigning a whole new Thickness through the setter.
        /// </summary>
        private Thickness _PrintArea_Margin = new Thickness();
        private double _MOTPrintArea_Width = 0;
        private double _MOTPrintArea_Height = 0;
        private Thickness _MOTPrintArea_Margin = new Thickness();
        private Thickness _MOT_Margin = new Thickness();
        private Thickness _FT_Margin = new Thickness();
        private double _MOTFontSize = 7;
        private double _FontSize = 6;
        private double _FOT_FontSize = 7;
        private int _FOT_Columns = 1;
        private int _FOT_Rows = 0;

        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
            }
        }
        public string PaperSize2D
        {
            get
            {
                return _PaperSize2D;
            }
            set
            {
                _PaperSize2D = value;
            }
        }
        public string PaperSize3D
        {
            get
            {
                return _PaperSize3D;
            }
            set
            {
                _PaperSize3D = value;
            }
        }
        public string PaperSizeFooting
        {
            get
            {
                return _PaperSizeFooting;
            }
            set
            {
                _PaperSizeFooting = value;
            }
        }
        public string FootingHeader
        {
            get
            {
                return _FootingHeader;
            }
            set
            {
                _FootingHeader = value;
            }
        }
        public double PrintArea_Width
        {
            get
            {
                return _PrintArea_Width;
            }
            set
            {
                _PrintArea_Width = value;
            }
        }
        public double PrintArea_Height
        {
            get
            {
                return _PrintArea_Height;
            }
            set
            {
                _PrintArea_Height = value;
            }
        }
        public Thickness PrintArea_Margin
        {
            get
            {
                return _PrintArea_Margin;
            }
            set
            {
                _PrintArea_Margin = value;
            }
        }
        public double MOTPrintArea_Width
        {
            get
            {
                return _MOTPrintArea_Width;
            }
            set
            {
                _MOTPrintArea_Width = value;
            }
        }
        public double MOTPrintArea_Height
        {
            get
            {
                return _MOTPrintArea_Height;
            }
            set
            {
                _MOTPrintArea_Height = value;
            }
        }
        public Thickness MOTPrintArea_Margin
        {
            get
            {
                return _MOTPrintArea_Margin;
            }
            set
            {
                _MOTPrintArea_Margin = value;
            }
        }
        public Thickness MOT_Margin
        {
            get
            {
                return _MOT_Margin;
            }
            set
            {
                _MOT_Margin = value;
            }
        }
        public Thickness FT_Margin
        {
            get
            {
                return _FT_Margin;
            }
            set
            {
                _FT_Margin = value;
            }
        }
        public double MOTFontSize
        {
            get
            {
                return _MOTFontSize;
            }
            set
            {
                _MOTFontSize = value;
            }
        }
        public double FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }
        public double FOT_FontSize
        {
            get
            {
                return _FOT_FontSize;
            }
            set
            {
                _FOT_FontSize = value;
            }
        }
        public int FOT_Columns
        {
            get
            {
                return _FOT_Columns;
            }
            set
            {
                _FOT_Columns = value;
            }
        }
        public int FOT_Rows
        {
            get
            {
                return _FOT_Rows;
            }
            set
            {
                _FOT_Rows = value;
            }
        }
    }
    /// <summary>
    /// Links a user name and CompID to a numeric price adjustment, which starts at 0. The code
    /// gives the adjustment no unit.
    /// </summary>
    public class PriceAdjustmentUser
    {
        private string _Username = string.Empty;
        private string _CompID = string.Empty;
        private double _PriceAdjustment = 0;

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                _Username = value;
            }
        }
        public string CompID
        {
            get
            {
                return _CompID;
            }
            set
            {
                _CompID = value;
            }
        }
        public double PriceAdjustment
        {
            get
            {
                return _PriceAdjustment;
            }
            set
            {
                _PriceAdjustment = value;
            }
        }
    }
    
    /// <summary>
    /// Holds an old and a new Guid as a pair. Both start as Guid.Empty.
    /// </summary>
    public class SwapGuid
    {
        public Guid oldvalue { get; set; }
        public Guid newvalue { get; set; }
    }
    /// <summary>
    /// Describes one tab. ID, Key and Name have no initializer and start as null, while Header
    /// starts empty and Tier at 0.
    /// </summary>
    public class TabItemData
    {
        private string _ID;
        private string _Key;
        private string _Name;
        private int _Tier;
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
        public string Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public int Tier
        {
            get
            {
                return _Tier;
            }
            set
            {
                _Tier = value;
            }
        }

        private string _Header = string.Empty;
        /// <summary>
        /// Each TabItemData builds its own WPF TabItem when constructed. Like any DispatcherObject,
        /// that TabItem belongs to the thread that created it, so instances should be created on
        /// the UI thread that will show them.
        /// </summary>
        private TabItem _TabItem = new TabItem();

        public string Header
        {
            get
            {
                return _Header;
            }
            set
            {
                _Header = value;
            }
        }
        public TabItem TabItem
        {
            get
            {
                return _TabItem;
            }
            set
            {
                _TabItem = value;
            }
        }

    }
}
