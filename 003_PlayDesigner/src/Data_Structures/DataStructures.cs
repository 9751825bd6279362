/*
 * Plain data holders for quotes and their line items, along with report page counts, pricing
 * extensions, sub-components, version records, quote notes and reminders. An Order owns a
 * string-keyed dictionary of OrderDetail lines and one Distributor and one Shipping object.
 * Several Order properties pass straight through to those two objects, so both names read and
 * write the same storage. Many string properties are rebuilt on every read from numeric fields,
 * through StringHelper.Numbers.ConvertToCurrencyText or string.Format, so assigning to them does
 * not change what they return. The settings class keeps its company, contact, note and designer
 * values in static fields, so those values are shared by every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Header of one quote: identity, distributor, shipping, project fields, money totals and
    /// surcharge values, plus the line items in OrderDetails. The totals are plain stored numbers,
    /// and this class never sums the line items into them. Whoever fills OrderDetails must also set
    /// RetailSubtotal, CostQuoteTotal and the other totals.
    /// </summary>
    public class Order
    {
        private string _ID = string.Empty;
        public string ID {
            get { return _ID; }
            set { _ID = value; } }
        private string _OrderID = string.Empty;
        public string OrderID {
            get { return _OrderID; }
            set { _OrderID = value; } }
        /// <summary>
        /// Alias of OrderID: both properties read and write _OrderID, so setting either one changes
        /// the other.
        /// </summary>
        public string QuoteNumber {
            get { return _OrderID; }
            set { _OrderID = value; }
        }
        private bool _HasUnlockedItems = false;
        public bool HasUnlockedItems {
            get { return _HasUnlockedItems; }
            set { _HasUnlockedItems = value; }
        }
        private string _SourceTable = string.Empty;
        public string SourceTable {
            get { return _SourceTable; }
            set { _SourceTable = value; }
        }
        private string _ProjectNumber = string.Empty;
        public string ProjectNumber {
            get { return _ProjectNumber; }
            set { _ProjectNumber = value; }
        }
        private string _CustomerID = string.Empty;
        public string CustomerID {
            get { return _CustomerID; }
            set { _CustomerID = value; }
        }
        /// <summary>
        /// Created non-null so that DistCompanyName, DistAddress and DistCityStateZip work on a new
        /// Order. Assigning null makes those properties throw NullReferenceException.
        /// </summary>
        private Distributor _Distributor = new Distributor();
        public Distributor Distributor
        {
            get { return _Distributor; }
            set { _Distributor = value; }
        }
        /// <summary>
        /// Reads and writes CompanyName on whichever Distributor object is currently assigned, so
        /// replacing Distributor also changes this value.
        /// </summary>
        public string DistCompanyName {
            get { return _Distributor.CompanyName; }
            set { _Distributor.CompanyName = value; }
        }
        public string DistAddress {
            get { return _Distributor.Address1; }
            set { _Distributor.Address1 = value; }
        }
        private string _DistCityStateZip = string.Empty;
        public string DistCityStateZip
        {
            // Rebuilt from the Distributor on every read, e.g. City "C", State "S", PostalCode "P"
            // gives "C, S P". With all three empty the result is still a comma and two spaces. The
            // setter stores into _DistCityStateZip, which this getter never reads.
            get { return string.Format("{0}, {1} {2}", _Distributor.City, _Distributor.State, _Distributor.PostalCode); }
            set { _DistCityStateZip = value; }
        }
        private string _QuoteDate = string.Empty;
        public string QuoteDate {
            get { return _QuoteDate; }
            set { _QuoteDate = value; }
        }
        /// <summary>
        /// Default payment terms text that a new Order carries until it is overwritten.
        /// </summary>
        private string _Terms = "50% / Net 30";
        public string Terms {
            get { return _Terms; }
            set { _Terms = value; }
        }
        private string _PONumber = string.Empty;
        public string PONumber {
            get { return _PONumber; }
            set { _PONumber = value; }
        }
        private string _ProjectName = string.Empty;
        public string ProjectName {
            get { return _ProjectName; }
            set { _ProjectName = value; }
        }
        private string _ProjectType = string.Empty;
        public string ProjectType {
            get { return _ProjectType; }
            set { _ProjectType = value; }
        }
        private bool _OriginalQuote = true;
        public bool OriginalQuote
        {
            get { return _OriginalQuote; }
            set { _OriginalQuote = value; }
        }
        private string _QuoteType = string.Empty;
        public string QuoteType
        {
            get { return _QuoteType; }
            set { _QuoteType = value; }
        }
        private string _Origin = string.Empty;
        public string Origin {
            get { return _Origin; }
            set { _Origin = value; }
        }
        private string _SystemType = string.Empty;
        public string SystemType {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        /// <summary>
        /// Created non-null so that ShipToName, ShipToAddress, ShipToCityStateZip, ShipDate,
        /// ShipVia and ShippingEstimate work on a new Order. Assigning null makes all of them throw
        /// NullReferenceException.
        /// </summary>
        private Shipping _ShippingData = new Shipping();
        public Shipping ShippingData
        {
            get { return _ShippingData; }
            set { _ShippingData = value; }
        }
        public string ShipToName {
            get { return _ShippingData.ShipName; }
            set { _ShippingData.ShipName = value; }
        }
        public string ShipToAddress {
            get { return _ShippingData.ShipAddress1; }
            set { _ShippingData.ShipAddress1 = value; }
        }
        private string _ShipToCityStateZip = string.Empty;
        public string ShipToCityStateZip
        {
            // Same "City, State PostalCode" pattern as DistCityStateZip, read from ShippingData on
            // every call. The assigned _ShipToCityStateZip is never returned.
            get { return string.Format("{0}, {1} {2}", _ShippingData.ShipCity, _ShippingData.ShipState, _ShippingData.ShipPostalCode); }
            set { _ShipToCityStateZip = value; }
        }
        public string ShipDate {
            get { return _ShippingData.ShipDate; }
            set { _ShippingData.ShipDate = value; }
        }
        public string ShipVia {
            get { return _ShippingData.ShipMethod; }
            set { _ShippingData.ShipMethod = value; }
        }
        /// <summary>
        /// Line items keyed by string, and each key can appear only once. Add with an existing key
        /// throws, while the indexer replaces the earlier detail.
        /// </summary>
        private Dictionary<string, OrderDetail> _OrderDetails = new Dictionary<string, OrderDetail>();
        public Dictionary<string, OrderDetail> OrderDetails {
            get { return _OrderDetails; }
            set { _OrderDetails = value; }
        }
        private List<OrderDetail> _productList = new List<OrderDetail>();
        public List<OrderDetail> ProductList {
            get
            {
                // Builds a new list from the OrderDetails values on every read, in the
                // dictionary's enumeration order. Adding to or removing from the returned list
                // does not touch OrderDetails. Editing an OrderDetail in the list does edit the
                // one in the dictionary, because both hold the same reference.
                _productList = new List<OrderDetail>();
                foreach(KeyValuePair<string, OrderDetail> detail in OrderDetails)
                {
                    _productList.Add(detail.Value);
                }
                // get item list
                return _productList;
            }
            // Anything assigned here is thrown away on the next read, because the getter rebuilds
            // _productList from OrderDetails.
            set { _productList = value; }
        }
        /// <summary>
        /// RetailCost and DistCost are stored values; nothing in this class derives them from the
        /// line items.
        /// </summary>
        private double _RetailCost = 0.00;
        public double RetailCost {
            get { return _RetailCost; }
            set { _RetailCost = value; } }
        private double _DistCost = 0.00;
        public double DistCost {
            get { return _DistCost; }
            set { _DistCost = value; } }

        private string _Contract = string.Empty;
        public string Contract {
            get { return _Contract; }
            set { _Contract = value; } }
        private string _ContactName = string.Empty;
        public string ContactName {
            get { return _ContactName; }
            set { _ContactName = value; } }
        private string _Designer = string.Empty;
        public string Designer {
            get { return _Designer; }
            set { _Designer = value; } }

        private string _Notes = string.Empty;
        public string Notes {
            get { return _Notes; }
            set { _Notes = value; } }
        /// <summary>
        /// Alias of Notes: both properties share _Notes.
        /// </summary>
        public string Memo {
            get { return _Notes; }
            set { _Notes = value; } }
        private bool _Loaded = false;
        public bool Loaded {
            get { return _Loaded; }
            set { _Loaded = value; } }
        private double _DiscountedSubtotal = 0.00;
        public double DiscountedSubtotal {
            get { return _DiscountedSubtotal; }
            set { _DiscountedSubtotal = value; }
        }
        public string DiscountedSubtotalText {
            // Formatted from _DiscountedSubtotal on every read. The empty setter discards whatever
            // is assigned, so a change must go through DiscountedSubtotal.
            get { return StringHelper.Numbers.ConvertToCurrencyText(_DiscountedSubtotal); }
            set { }
        }
        private double _RetailSubtotal = 0.0;
        public double RetailSubtotal
        {
            get { return _RetailSubtotal; }
            set { _RetailSubtotal = value; }
        }
        public string RetailSubtotalText
        {
            get { return StringHelper.Numbers.ConvertToCurrencyText(_RetailSubtotal); }
            set { }
        }
        public double ShippingEstimate {
            // Kept as FreightCharge on ShippingData rather than in Order, so replacing
            // ShippingData replaces this value too.
            get { return _ShippingData.FreightCharge; }
            set { _ShippingData.FreightCharge = value; }
        }
        public string ShippingEstimateText {
            get { return StringHelper.Numbers.ConvertToCurrencyText(_ShippingData.FreightCharge); }
            set { }
        }
        private double _TotalWeight = 0.00;
        public double TotalWeight
        {
            get { return _TotalWeight; }
            set { _TotalWeight = value; }
        }
        private string _TotalWeightLbs = string.Empty;
        public string TotalWeightLbs
        {
            // Uses default double-to-string formatting, e.g. TotalWeight 120.5 gives "120.5 lbs.".
            // The value assigned to _TotalWeightLbs is never returned.
            get { return string.Format("{0} lbs.", TotalWeight); }
            set { _TotalWeightLbs = value; }
        }
        private double _RetailQuoteTotal = 0.00;
        /// <summary>
        /// Stored separately from RetailSubtotal. Nothing here adds ShippingEstimate,
        /// MaterialSurcharge or SurchargeAmount into it.
        /// </summary>
        public double RetailQuoteTotal {
            get { return _RetailQuoteTotal; }
            set { _RetailQuoteTotal = value; }
        }
        public string RetailQuoteTotalText {
            get { return StringHelper.Numbers.ConvertToCurrencyText(_RetailQuoteTotal); }
            set { }
        }
        private double _CostQuoteTotal = 0.00;
        public double CostQuoteTotal {
            get { return _CostQuoteTotal; }
            set { _CostQuoteTotal = value; }
        }
        public string CostQuoteTotalText {
            get { return StringHelper.Numbers.ConvertToCurrencyText(_CostQuoteTotal); }
            set { }
        }
        public double MaterialSurcharge {
            get {
                return _MaterialSurcharge;
            }
            set { _MaterialSurcharge = value; }
        }
        public string MaterialSurchargeText {
            get {
                return StringHelper.Numbers.ConvertToCurrencyText(_MaterialSurcharge);
            }
            set { }
        }
        private double _MaterialSurcharge = 0.00;
        /// <summary>
        /// SurchargePercent and SurchargeAmount are independent stored values. Neither is computed
        /// from the other or from any total in this class.
        /// </summary>
        public double SurchargePercent
        {
            get { return _SurchargePercent; }
            set { _SurchargePercent = value; }
        }
        public double SurchargeAmount
        {
            get { return _SurchargeAmount; }
            set { _SurchargeAmount = value; }
        }
        private double _SurchargePercent = 0.00;
        private double _SurchargeAmount = 0.00;
        private string _SurchargeStartDate = string.Empty;
        public string SurchargeStartDate {
            get { return _SurchargeStartDate; }
            set { _SurchargeStartDate = value; }
        }
        private string _SurchargeEndDate = string.Empty;
        public string SurchargeEndDate {
            get { return _SurchargeEndDate; }
            set { _SurchargeEndDate = value; }
        }

    }

    /// <summary>
    /// One quote line: product identity, quantity, prices, discount and weight, with display
    /// strings computed on read. Discount is a percentage on a 0 to 100 scale, as the division by
    /// 100 and the "%" suffix show.
    /// </summary>
    public class OrderDetail
    {
        private string _ID = string.Empty;
        public string ID {
            get { return _ID; }
            set { _ID = value; }
        }
        private int _SortOrder = 0;
        public int SortOrder {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }
        private string _OrderID = string.Empty;
        public string OrderID {
            get { return _OrderID; }
            set { _OrderID = value; }
        }
        private string _Filename = string.Empty;
        public string Filename {
            get { return _Filename; }
            set { _Filename = value; }
        }
        private string _ProductNum = string.Empty;
        public string ProductNum {
            get { return _ProductNum; }
            set { _ProductNum = value; }
        }
        /// <summary>
        /// Alias of ProductNum: both properties share _ProductNum.
        /// </summary>
        public string ModelNumber {
            get { return _ProductNum; }
            set { _ProductNum = value; }
        }
        private string _ProductType = string.Empty;
        public string ProductType {
            get { return _ProductType; }
            set { _ProductType = value; }
        }
        private string _ProductDesc = string.Empty;
        public string ProductDesc {
            get { return _ProductDesc; }
            set { _ProductDesc = value; }
        }
        /// <summary>
        /// Alias of ProductDesc: both properties share _ProductDesc.
        /// </summary>
        public string Description {
            get { return _ProductDesc; }
            set { _ProductDesc = value; }
        }
        private string _Manufacturer = string.Empty;
        public string Manufacturer {
            get { return _Manufacturer; }
            set { _Manufacturer = value; }
        }
        /// <summary>
        /// A double, so fractional quantities pass straight into ExtendedWeight and ExtendedPrice.
        /// </summary>
        private double _Qty = 0.0;
        public double Qty {
            get { return _Qty; }
            set { _Qty = value; }
        }
        private double _BasePrice = 0.00;
        public double BasePrice {
            get { return _BasePrice; }
            set { _BasePrice = value; }
        }
        private double _UnitPrice = 0.00;
        public double UnitPrice {
            get { return _UnitPrice; }
            set { _UnitPrice = value; }
        }
        private string _ListPrice = string.Empty;
        public string ListPrice {
            // Displays UnitPrice, not BasePrice. The value assigned to _ListPrice is never
            // returned.
            get { return StringHelper.Numbers.ConvertToCurrencyText(UnitPrice); }
            set { _ListPrice = value; }
        }
        
        private double _UnitWeight = 0.00;
        public double UnitWeight
        {
            get { return _UnitWeight; }
            set { _UnitWeight = value; }
        }
        private double _ExtendedWeight = 0.00;
        public double ExtendedWeight
        {
            // Computed on read as UnitWeight times Qty, e.g. 12.5 * 4 = 50, which
            // ExtendedWeightTxt shows as "50 lbs.". The assigned _ExtendedWeight is ignored.
            get { return _UnitWeight * Qty; }
            set { _ExtendedWeight = value; }
        }
        private string _ExtendedWeightTxt = string.Empty;
        public string ExtendedWeightTxt
        {
            get { return string.Format("{0} lbs.", ExtendedWeight); }
            set { _ExtendedWeightTxt = value; }
        }
        private double _Discount = 0.00;
        public double Discount {
            get { return _Discount; }
            set { _Discount = value; }
        }
        private double _Freight = 0.00;
        public double Freight {
            get { return _Freight; }
            set { _Freight = value; }
        }
        private string _DiscountPercent = string.Empty;
        public string DiscountPercent {
            // Shows the stored percent with a suffix, e.g. Discount 15 gives "15%" and 12.5 gives
            // "12.5%".
            get { return string.Format("{0}%", _Discount); }
            set { _DiscountPercent = value; }
        }
        private string _DiscountPrice = string.Empty;
        public string DiscountPrice {
            // Applies the percent discount to UnitPrice before currency formatting, e.g. UnitPrice
            // 200 with Discount 15 gives 200 * (1 - 0.15) = 170. Discount 0 returns UnitPrice, and
            // a Discount above 100 gives a negative price because nothing here clamps the value.
            get { return StringHelper.Numbers.ConvertToCurrencyText(_UnitPrice * (1 - _Discount / 100)); }
            set { _DiscountPrice = value; }
        }
        private string _ExtendedPrice = string.Empty;
        public string ExtendedPrice {
            // The same discounted unit price times Qty, so the example above with Qty 3 gives 170
            // * 3 = 510. Freight, PriceOverride and the surcharge fields are not part of this
            // figure.
            get { return StringHelper.Numbers.ConvertToCurrencyText(_UnitPrice * (1 - _Discount / 100) * Qty); }
            set { _ExtendedPrice = value; }
        }
        private string _Notes = string.Empty;
        public string Notes {
            get { return _Notes; }
            set { _Notes = value; }
        }
        /// <summary>
        /// Starts as an empty list for each detail, so it is non-null unless a caller assigns null.
        /// </summary>
        private List<PlayDesignerData.PricingOverride> _PriceOverridesList = new List<PlayDesignerData.PricingOverride>();
        public List<PlayDesignerData.PricingOverride> PriceOverridesList {
            get { return _PriceOverridesList; }
            set { _PriceOverridesList = value; }
        }
        private double _PriceOverride = 0.00;
        public double PriceOverride {
            get { return _PriceOverride; }
            set { _PriceOverride = value; }
        }
        private string _OverrideDescription = string.Empty;
        public string OverrideDescription {
            get { return _OverrideDescription; }
            set { _OverrideDescription = value; }
        }
        private bool _FactorPrice = true;
        public bool FactorPrice {
            get { return _FactorPrice; }
            set { _FactorPrice = value; }
        }
        private bool _NonPDItem = false;
        public bool NonPDItem {
            get { return _NonPDItem; }
            set { _NonPDItem = value; }
        }


        public int Components
        {
            get
            {
                // Counts ComponentsList entries through LINQ Count(). It throws if ComponentsList
                // has been set to null, and so does ComponentsListString, which calls it.
                return _ComponentsList.Count();
            }
        }

        private double _SurchargePercent = 0.00;
        public double SurchargePercent
        {
            get { return _SurchargePercent; }
            set { _SurchargePercent = value; }
        }
        private double _SurchargeAmount = 0.00;
        public double SurchargeAmount
        {
            get { return _SurchargeAmount; }
            set { _SurchargeAmount = value; }
        }

        private List<string> _ComponentsList = new List<string>();
        public List<string> ComponentsList
        {
            get { return _ComponentsList; }
            set { _ComponentsList = value; }
        }
        public string ComponentsListString
        {
            get {
                string components = string.Empty;
                // An empty list returns the empty string without entering the loop.
                if(Components > 0)
                {
                    int ctr = 0;
                    foreach(string item in ComponentsList)
                    {
                        components += string.Format("{0}", item);
                        // Adds a separator only between items. With Components 3, ctr 0 and 1 add
                        // one and ctr 2 does not, so ["A","B","C"] gives "A", tab, "B", tab, "C".
                        // The format string has no placeholder, so only the tab is written and
                        // Environment.NewLine is not.
                        if (ctr < Components - 1)
                            components += string.Format("\t", Environment.NewLine);
                        ctr++;
                    }
                }
                return components;
            }
        }
    }

    /// <summary>
    /// Flat record linking a quote number and a part number to a components string. The string is
    /// stored as given, with no splitting into a list as OrderDetail.ComponentsList has.
    /// </summary>
    public class OrderComponents
    {
        private string _ID = string.Empty;
        public string ID {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _QuoteNumber = string.Empty;
        public string QuoteNumber {
            get { return _QuoteNumber; }
            set { _QuoteNumber = value; }
        }
        private string _PartNumber = string.Empty;
        public string PartNumber {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        private string _Components = string.Empty;
        public string Components {
            get { return _Components; }
            set { _Components = value; }
        }
    }

    /// <summary>
    /// A name/value pair; both parts default to empty strings.
    /// </summary>
    public class SearchCriteria
    {
        private string _Name = string.Empty;
        public string Name {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Value = string.Empty;
        public string Value {
            get { return _Value; }
            set { _Value = value; }
        }
    }

    /// <summary>
    /// Holds UI elements for three report sections, each keyed by an int page key. Every count is a
    /// dictionary entry count, so a key whose list is empty still counts as a page, and the keys
    /// need not be consecutive. For example, 2 roto-mold, 3 finish and 1 assembly entries give
    /// TotalPageCount 6.
    /// </summary>
    public class PDFRotoReportCount
    {
        private Dictionary<int, List<UIElement>> _RotoMoldPageContent = new Dictionary<int, List<UIElement>>();
        public Dictionary<int, List<UIElement>> RotoMoldPageContent {
            get { return _RotoMoldPageContent; }
            set { _RotoMoldPageContent = value; }
        }
        private Dictionary<int, List<UIElement>> _FinishPageContent = new Dictionary<int, List<UIElement>>();
        public Dictionary<int, List<UIElement>> FinishPageContent {
            get { return _FinishPageContent; }
            set { _FinishPageContent = value; }
        }
        private Dictionary<int, List<UIElement>> _AssemblyPageContent = new Dictionary<int, List<UIElement>>();
        public Dictionary<int, List<UIElement>> AssemblyPageContent {
            get { return _AssemblyPageContent; }
            set { _AssemblyPageContent = value; }
        }
        public int RotoMoldPageCount { get { return RotoMoldPageContent.Count; } }
        public int FinishPageCount { get { return FinishPageContent.Count; } }
        public int AssemblyPageCount { get { return AssemblyPageContent.Count; } }
        public int TotalPageCount { get { return RotoMoldPageCount + FinishPageCount + AssemblyPageCount; } }
    }

    /// <summary>
    /// Settings object mixing per-instance values with static ones. The static fields are shared
    /// across all instances, so a setter called on any instance changes what every other instance
    /// reads.
    /// </summary>
    public class QuavivanInternalSettings
    {
        /// <summary>
        /// The surcharge and price-increase values, AppDataPath and ShowDistributorCost are
        /// instance fields, so each new instance starts again from these defaults.
        /// </summary>
        private string _SurchargeStartDate = string.Empty;
        public string SurchargeStartDate {
            get { return _SurchargeStartDate; }
            set { _SurchargeStartDate = value; }
        }
        private string _SurchargeEndDate = string.Empty;
        public string SurchargeEndDate {
            get { return _SurchargeEndDate; }
            set { _SurchargeEndDate = value; }
        }
        private double _SurchargePercent = 0.00;
        public double SurchargePercent {
            get { return _SurchargePercent; }
            set { _SurchargePercent = value; }
        }
        private double _PriceIncreasePercent = 9.5;
        public double PriceIncreasePercent {
            get { return _PriceIncreasePercent; }
            set { _PriceIncreasePercent = value; }
        }
        private string _PriceIncreaseStartDate = "10/11/2021";
        public string PriceIncreaseStartDate {
            get { return _PriceIncreaseStartDate; }
            set { _PriceIncreaseStartDate = value; }
        }
        private string _PriceIncreaseEndDate = "11/08/2021";
        public string PriceIncreaseEndDate {
            get { return _PriceIncreaseEndDate; }
            set { _PriceIncreaseEndDate = value; }
        }
        /// <summary>
        /// Company information / data
        /// </summary>
        private static string _CompanyName = "Quavivan Systems";
        public string CompanyName
        {
            // Reads and writes a static field, so setting CompanyName on one instance changes it
            // for every instance in the process.
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private static string _CompanyDescription = "A ZalviRia Company";
        public string CompanyDescription {
            get { return _CompanyDescription; }
            set { _CompanyDescription = value; }
        }

        private static string _Address = "100 Example Street";
        public string Address
        {
            get { return _Address; }
            set { _Address = value; }
        }
        private static string _City = "Sampleton";
        public string City
        {
            get { return _City; }
            set { _City = value; }
        }
        private static string _State = "ST";
        public string State
        {
            get { return _State; }
            set { _State = value; }
        }
        private static string _ZipCode = "00000";
        public string ZipCode
        {
            get { return _ZipCode; }
            set { _ZipCode = value; }
        }
        private static string _CityStateZip = string.Empty;
        public string CityStateZip {
            // Rebuilt from the static City, State and ZipCode on each read as "City, State Zip".
            // The assigned _CityStateZip is never returned.
            get { return string.Format("{0}, {1} {2}", _City, _State, _ZipCode); }
            set { _CityStateZip = value; }
        }
        private static string _PhoneNumber = "(555) 010-0100";
        public string PhoneNumber {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }
        public string PhoneNumberText {
            // The getter adds a "Tel: " prefix, while the setter stores the value as the raw
            // number. Assigning text that already holds the prefix therefore produces it twice on
            // the next read.
            get { return string.Format("Tel: {0}", _PhoneNumber); }
            set { _PhoneNumber = value; }
        }
        private static string _FaxNumber = "(555) 010-0101";
        public string FaxNumber {
            get { return _FaxNumber; }
            set { _FaxNumber = value; }
        }
        public string FaxNumberText {
            // Same behaviour as PhoneNumberText, with a "Fax: " prefix over the shared _FaxNumber.
            get { return string.Format("Fax: {0}", _FaxNumber); }
            set { _FaxNumber = value; }
        }
        /// <summary>
        /// Resolved once per instance, at construction, from the current user's local application
        /// data special folder.
        /// </summary>
        private string _AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public string AppDataPath {
            get { return _AppDataPath; }
            set { _AppDataPath = value; }
        }
        private bool _ShowDistributorCost = true;
        public bool ShowDistributorCost {
            get { return _ShowDistributorCost; }
            set { _ShowDistributorCost = value; }
        }
        /// <summary>
        /// Five notes joined by newline characters into one string. string.Format gets no arguments
        /// and the text has no braces, so the text comes out unchanged.
        /// </summary>
        private static string _QuoteNotes = string.Format("* This price quote is valid for up to 30 days from the quote date.\n" +
                                                    "* Online orders must be submitted with a PlayDesigner KCD file. Only Structure tabs must be locked.\n" +
                                                    "* Prices may not include shipping, installation, safety surfacing or applicable taxes.\n" +
                                                    "* Allow a margin of at least 15% over freight estimate due to fluctuations of freight costs.\n" +
                                                    "* Optional item prices are not factored into the quote totals and may not include freight and other charges. Please call for more information.");
        public string QuoteNotes {
            get { return _QuoteNotes; }
            set { _QuoteNotes = value; }
        }
        private static string _QuoteImportant = "IMPORTANT: PLEASE REVIEW ALL DETAILS OF THIS QUOTE. QUAVIVAN SYSTEMS IS NOT RESPONSIBLE FOR UNREPORTED ERRORS.";
        public string QuoteImportant {
            get { return _QuoteImportant; }
            set { _QuoteImportant = value; }
        }
        private static string _DatabaseName = "quavivan";
        public string DatabaseName {
            get { return _DatabaseName; }
            set { _DatabaseName = value; }
        }
        private static string _Designer = "Jane Doe";
        public string Designer {
            get { return _Designer; }
            set { _Designer = value; }
        }
        /// <summary>
        /// Generated once, when the type's static fields are initialised. Every instance shares
        /// this one value for the run of the process until a setter replaces it.
        /// </summary>
        private static Guid _DesignerID = Guid.NewGuid();
        public Guid DesignerID
        {
            get { return _DesignerID; }
            set { _DesignerID = value; }
        }

    }

    /// <summary>
    /// Extends SQLTables.PlayDesignerPricing with measurements and a surcharge held as strings.
    /// Each one has a read-only double view that is parsed again on every read.
    /// </summary>
    public class PlayDesignerPricingExt : SQLTables.PlayDesignerPricing
    {
        private string _ChildCap = string.Empty;
        public string ChildCap {
            get { return _ChildCap; }
            set { _ChildCap = value; }
        }
        public double ChildCapDouble {
            get {
                double childCap = 0.00;
                // TryParse uses the current culture and leaves 0 when parsing fails, e.g. "6.5"
                // gives 6.5 while "abc" or "" gives 0. The other *Double properties below follow
                // the same rule.
                double.TryParse(_ChildCap, out childCap);
                return childCap;
            }
        }
        private string _FallHeight = string.Empty;
        public string FallHeight {
            get { return _FallHeight; }
            set { _FallHeight = value; }
        }
        public double FallHeightDouble {
            get {
                double fallHeight = 0.00;
                double.TryParse(_FallHeight, out fallHeight);
                return fallHeight;
            }
        }
        private string _FallHeightAdj = string.Empty;
        public string FallHeightAdj {
            get { return _FallHeightAdj; }
            set { _FallHeightAdj = value; }
        }
        public double FallHeightAdjDouble {
            get {
                double fallHeightAdj = 0.00;
                double.TryParse(_FallHeightAdj, out fallHeightAdj);
                return fallHeightAdj;
            }
        }
        private string _ElevHeight = string.Empty;
        public string ElevHeight {
            get { return _ElevHeight; }
            set { _ElevHeight = value; }
        }
        public double ElevHeightDouble {
            get {
                double elevHeight = 0.00;
                double.TryParse(_ElevHeight, out elevHeight);
                return elevHeight;
            }
        }
        private string _Surcharge = string.Empty;
        public string Surcharge
        {
            get { return _Surcharge; }
            set { _Surcharge = value; }
        }
        /// <summary>
        /// Parsed from the Surcharge string, so Surcharge is the property to set; this view has no
        /// setter.
        /// </summary>
        public double SurchargePercent {
            get {
                double surchargePercent = 0.00;
                double.TryParse(_Surcharge, out surchargePercent);
                return surchargePercent;
            }
        }

    }

    /// <summary>
    /// Sub-component row with part numbers, pricing, quantity, an int Active flag and per-key
    /// colour overrides.
    /// </summary>
    public class PlayDesignerSubComponents
    {
        private int _ID = 0;
        public int ID {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Filename = string.Empty;
        public string Filename {
            get { return _Filename; }
            set { _Filename = value; }
        }
        private string _PartNumber = string.Empty;
        public string PartNumber {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }
        private string _PD_PartNumber = string.Empty;
        public string PD_PartNumber {
            get { return _PD_PartNumber; }
            set { _PD_PartNumber = value; }
        }
        private string _AX_PartNumber = string.Empty;
        public string AX_PartNumber {
            get { return _AX_PartNumber; }
            set { _AX_PartNumber = value; }
        }
        private string _Description = string.Empty;
        public string Description {
            get { return _Description; }
            set { _Description = value; }
        }
        private string _SystemType = string.Empty;
        public string SystemType {
            get { return _SystemType; }
            set { _SystemType = value; }
        }
        private string _PrefixList = string.Empty;
        public string PrefixList
        {
            get { return _PrefixList; }
            set { _PrefixList = value; }
        }
        private string _Category = string.Empty;
        public string Category {
            get { return _Category; }
            set { _Category = value; }
        }
        private string _Prefix = string.Empty;
        public string Prefix {
            get { return _Prefix; }
            set { _Prefix = value; }
        }
        private string _ColorValue = string.Empty;
        public string ColorValue {
            get { return _ColorValue; }
            set { _ColorValue = value; }
        }
        private double _Price = 99999.00;
        public double Price {
            get { return _Price; }
            set { _Price = value; }
        }
        private double _LegacyPrice = 99999.00;
        public double LegacyPrice
        {
            get { return _LegacyPrice; }
            set { _LegacyPrice = value; }
        }
        private double _Qty = 0.0;
        public double Qty {
            get { return _Qty; }
            set { _Qty = value; }
        }
        private int _Active = 0;
        public int Active {
            get { return _Active; }
            set { _Active = value; }
        }
        /// <summary>
        /// Starts as a fresh empty dictionary for each instance, and the copy constructor does not
        /// copy it.
        /// </summary>
        private Dictionary<string, string> _colorOverrides = new Dictionary<string, string>();
        public Dictionary<string, string> ColorOverrides
        {
            get { return _colorOverrides; }
            set { _colorOverrides = value; }
        }
        public PlayDesignerSubComponents()
        {
            
        }
        public PlayDesignerSubComponents(PlayDesignerSubComponents item)
        {
            // Copies eleven fields from item. ID, PrefixList, Prefix, ColorValue and
            // ColorOverrides keep their defaults, so the copy has ID 0, empty strings and its own
            // empty ColorOverrides. A null item throws NullReferenceException.
            Filename = item.Filename;
            PartNumber = item.PartNumber;
            PD_PartNumber = item.PD_PartNumber;
            AX_PartNumber = item.AX_PartNumber;
            Description = item.Description;
            SystemType = item.SystemType;
            Category = item.Category;
            Price = item.Price;
            LegacyPrice = item.LegacyPrice;
            Qty = item.Qty;
            Active = item.Active;
        }
    }

    /// <summary>
    /// Version record whose fields are all strings except ID; nothing here parses or compares them.
    /// </summary>
    public class PMVersion
    {
        public int ID { get; set; }
        private string _User = string.Empty;
        public string User {
            get { return _User; }
            set { _User = value; }
        }
        private string _Description = string.Empty;
        public string Description {
            get { return _Description; }
            set { _Description = value; }
        }
        private string _Application_Version = string.Empty;
        public string Application_Version {
            get { return _Application_Version; }
            set { _Application_Version = value; }
        }
        private string _Alpha = string.Empty;
        public string Alpha {
            get { return _Alpha; }
            set { _Alpha = value; }
        }
        private string _Application_Updated = string.Empty;
        public string Application_Updated {
            get { return _Application_Updated; }
            set { _Application_Updated = value; }
        }
        private string _Previous_Filename = string.Empty;
        public string Previous_Filename {
            get { return _Previous_Filename; }
            set { _Previous_Filename = value; }
        }
        private string _Application_Filename = string.Empty;
        public string Application_Filename {
            get { return _Application_Filename; }
            set { _Application_Filename = value; }
        }
        private string _Application_Update_Size = string.Empty;
        public string Application_Update_Size {
            get { return _Application_Update_Size; }
            set { _Application_Update_Size = value; }
        }
    }

    /// <summary>
    /// A note with a sort position and an active flag. ID starts at -1 and Active starts at true
    /// until they are set.
    /// </summary>
    public class QuoteNote
    {
        private int _ID = -1;
        public int ID {
            get { return _ID; }
            set { _ID = value; }
        }
        private int _SortOrder = 0;
        public int SortOrder {
            get { return _SortOrder; }
            set { _SortOrder = value; }
        }
        private string _Note = string.Empty;
        public string Note {
            get { return _Note; }
            set { _Note = value; }
        }
        private bool _Active = true;
        public bool Active {
            get { return _Active; }
            set { _Active = value; }
        }
    }
    /// <summary>
    /// Reminder record held entirely as strings, including Date and MessageBoxImage, so any parsing
    /// is left to the code that reads it.
    /// </summary>
    public class QuoteReminderType
    {
        private string _ID = string.Empty;
        public string ID {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Date = string.Empty;
        public string Date {
            get { return _Date; }
            set { _Date = value; }
        }
        private string _CompanyName = string.Empty;
        public string CompanyName {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }
        private string _RepAbbrev = string.Empty;
        public string RepAbbrev {
            get { return _RepAbbrev; }
            set { _RepAbbrev = value; }
        }
        private string _Title = string.Empty;
        public string Title {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _Reminder = string.Empty;
        public string Reminder {
            get { return _Reminder; }
            set { _Reminder = value; }
        }
        private string _Notes = string.Empty;
        public string Notes {
            get { return _Notes; }
            set { _Notes = value; }
        }
        private string _MessageBoxImage = string.Empty;
        public string MessageBoxImage {
            get { return _MessageBoxImage; }
            set { _MessageBoxImage = value; }
        }

    }

}
