/*
 * Defines two mutable row records for quotes: PDQuotesType for a quote header and
 * PDQuoteDetailsType for one quoted part. Money and quantity fields are kept as display strings.
 * The header adds read-only Value properties that turn those strings into doubles through
 * StringHelper.Numbers.GetDoubleFromCurrency after swapping a yen sign for a dollar sign.
 * TotalCostValue and TotalRetailValue also rewrite their backing strings when they find
 * accounting-style parentheses, so reading them can change what TotalCost and TotalRetail return.
 * The detail record exposes its component list both as a count and as one tab-separated string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    public class PDQuotesType
    {
        // Column Data
        private int _ID = -1;
        private string _PDUsername = String.Empty;
        private string _SourceTable = String.Empty;
        private string _QuoteNumber = String.Empty;
        private string _QuoteDate = String.Empty;
        private string _QuoteType = String.Empty;
        private string _QuoteOrigin = String.Empty;
        private bool _HasUnlockedItems = false;
        private string _CompanyName = String.Empty;
        private string _SalesContactResponsible = String.Empty;
        private string _Designer = String.Empty;
        private string _ProjectName = String.Empty;
        private string _ProjectNumber = String.Empty;
        private string _ProjectType = String.Empty;
        private string _City = String.Empty;
        private string _State = String.Empty;
        private string _Zip = String.Empty;
        private string _Notes = String.Empty;
        private string _OrderRetail = String.Empty;
        private string _OrderCost = String.Empty;
        private string _Freight = String.Empty;
        private string _TotalCost = String.Empty;
        private string _TotalRetail = String.Empty;
        private string _Active = String.Empty;
        /// <summary>
        /// ShippingData and LineItems start as empty objects, so callers can read or add to them on
        /// a new quote without a null check unless a setter has replaced them with null.
        /// </summary>
        private Shipping _ShippingData = new Shipping();
        private List<OrderDetail> _LineItems = new List<OrderDetail>();
        /// <summary>
        /// Surcharge percent and amount are held as doubles, unlike the string money fields above,
        /// so they need no parsing.
        /// </summary>
        private double _SurchargePercent = 0.0;
        private double _SurchargeAmount = 0.0;
        private string _SurchargeStartDate = String.Empty;
        private string _SurchargeEndDate = String.Empty;


        public int ID { get { return _ID; } set { _ID = value; } }
        public string PDUsername { get { return _PDUsername; } set { _PDUsername = value; } }
        public string SourceTable { get { return _SourceTable; } set { _SourceTable = value; } }
        public string QuoteNumber { get { return _QuoteNumber; } set { _QuoteNumber = value; } }
        public string QuoteDate { get { return _QuoteDate; } set { _QuoteDate = value; } }
        public string QuoteType { get { return _QuoteType; } set { _QuoteType = value; } }
        public string QuoteOrigin { get { return _QuoteOrigin; } set { _QuoteOrigin = value; } }
        public bool HasUnlockedItems { get { return _HasUnlockedItems; } set { _HasUnlockedItems = value; } }
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; } }
        public string SalesContactResponsible { get { return _SalesContactResponsible; } set { _SalesContactResponsible = value; } }
        public string Designer { get { return _Designer; } set { _Designer = value; } }
        public string ProjectName { get { return _ProjectName; } set { _ProjectName = value; } }
        public string ProjectNumber { get { return _ProjectNumber; } set { _ProjectNumber = value; } }
        public string ProjectType { get { return _ProjectType; } set { _ProjectType = value; } }
        public string City { get { return _City; } set { _City = value; } }
        public string State { get { return _State; } set { _State = value; } }
        public string Zip { get { return _Zip; } set { _Zip = value; } }
        public string Notes { get { return _Notes; } set { _Notes = value; } }
        public string OrderRetail { get { return _OrderRetail; } set { _OrderRetail = value; } }
        /// <summary>
        /// The yen sign is replaced with a dollar sign before parsing, so a string such as "¥500"
        /// reaches the helper as "$500".
        /// </summary>
        public double OrderRetailValue { get { return StringHelper.Numbers.GetDoubleFromCurrency(_OrderRetail.Replace("¥", "$")); } }
        public string OrderCost { get { return _OrderCost; } set { _OrderCost = value; } }
        public double OrderCostValue { get { return StringHelper.Numbers.GetDoubleFromCurrency(_OrderCost.Replace("¥", "$")); } }
        public string Freight { get { return _Freight; } set { _Freight = value; } }
        /// <summary>
        /// Unlike the other Value properties, this one parses the string itself and wraps the work
        /// in a try/catch.
        /// </summary>
        public double TotalFreightValue {
            get {
                try
                {
                    double result;

                    // Strips dollar and yen signs, minus signs and thousands separators before
                    // parsing, so "$1,250.50" parses to 1250.5 and "-$30" to 30; a failed parse
                    // leaves result at 0. The parse uses the current culture's number format.
                    double.TryParse(_Freight.Replace("$", "").Replace("¥", "").Replace("-", "").Replace(",", ""), out result);

                    // An empty freight string and any value that parsed to zero, including
                    // unparsable text, both fall through to the helper's reading of "0".
                    if (_Freight == String.Empty || result == 0.0)
                    {
                        return StringHelper.Numbers.GetDoubleFromCurrency("0");
                    }
                    else
                    {
                        return result;
                    }
                }
                catch
                {
                    // Any exception in the block, such as a null Freight making Replace throw,
                    // yields 0.0 instead of propagating.
                    return 0.0;
                }
            }
        }
        public string TotalCost { get { return _TotalCost; } set { _TotalCost = value; } }
        public double TotalCostValue
        {
            get
            {
                // Accounting negatives are converted here: "($1,200.00)" becomes "-$1,200.00". The
                // result is written back to _TotalCost, so TotalCost afterwards returns the minus
                // form, and later reads skip this branch because the parentheses are gone. Both
                // parentheses must be present; a string with only one is passed on unchanged.
                if (_TotalCost.Contains("(") && _TotalCost.Contains(")"))
                {
                    _TotalCost = _TotalCost.Replace("(", "");
                    _TotalCost = _TotalCost.Replace(")", "");
                    _TotalCost = String.Format("-{0}", _TotalCost);
                }

                return StringHelper.Numbers.GetDoubleFromCurrency(_TotalCost.Replace("¥", "$"));
            }
        }
        public string TotalRetail { get { return _TotalRetail; } set { _TotalRetail = value; } }
        public double TotalRetailValue
        {
            get
            {
                // Same parenthesis-to-minus rewrite as TotalCostValue, applied to _TotalRetail and
                // stored back into it.
                if (_TotalRetail.Contains("(") && _TotalRetail.Contains(")"))
                {
                    _TotalRetail = _TotalRetail.Replace("(", "");
                    _TotalRetail = _TotalRetail.Replace(")", "");
                    _TotalRetail = String.Format("-{0}", _TotalRetail);
                }

                return StringHelper.Numbers.GetDoubleFromCurrency(_TotalRetail.Replace("¥", "$"));
            }
        }
        public string Active { get { return _Active; } set { _Active = value; } }
        public Shipping ShippingData { get { return _ShippingData; } set { _ShippingData = value; } }
        public List<OrderDetail> LineItems { get { return _LineItems; } set { _LineItems = value; } }
        public double SurchargePercent { get { return _SurchargePercent; } set { _SurchargePercent = value; } }
        public double SurchargeAmount { get { return _SurchargeAmount; } set { _SurchargeAmount = value; } }
        public string SurchargeStartDate { get { return _SurchargeStartDate; } set { _SurchargeStartDate = value; } }
        public string SurchargeEndDate { get { return _SurchargeEndDate; } set { _SurchargeEndDate = value; } }


        public PDQuotesType()
        {

        }
    }


    public class PDQuoteDetailsType
    {
        // Column Data
        private int _ID = -1;
        private string _QuoteNumber = String.Empty;
        private string _PartNumber = String.Empty;
        private string _Filename = String.Empty;
        private string _Description = String.Empty;
        private string _Qty = String.Empty;
        /// <summary>
        /// Prices, quantity, weight and discount are stored as raw strings; nothing in this class
        /// parses them.
        /// </summary>
        private string _BasePrice = String.Empty;
        private string _PriceOverrides = String.Empty;
        private string _UnitPrice = String.Empty;
        private string _UnitWeight = String.Empty;
        private string _Discount = String.Empty;
        private string _Notes = String.Empty;

        /// <summary>
        /// Components and ComponentsListString are both derived from this list on each read, so
        /// replacing or editing the list changes them immediately.
        /// </summary>
        private List<string> _ComponentsList = new List<string>();


        public int ID { get { return _ID; } set { _ID = value; } }
        public string QuoteNumber { get { return _QuoteNumber; } set { _QuoteNumber = value; } }
        public string PartNumber { get { return _PartNumber; } set { _PartNumber = value; } }
        public string Filename { get { return _Filename; } set { _Filename = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public string Qty { get { return _Qty; } set { _Qty = value; } }
        public string BasePrice { get { return _BasePrice; } set { _BasePrice = value; } }
        public string PriceOverrides { get { return _PriceOverrides; } set { _PriceOverrides = value; } }
        public string UnitPrice { get { return _UnitPrice; } set { _UnitPrice = value; } }
        public string UnitWeight { get { return _UnitWeight; } set { _UnitWeight = value; } }
        public string Discount { get { return _Discount; } set { _Discount = value; } }
        public string Notes { get { return _Notes; } set { _Notes = value; } }
        /// <summary>
        /// Components is the live count of ComponentsList rather than a stored number, and it has
        /// no setter.
        /// </summary>
        public int Components { get { return _ComponentsList.Count(); } }
        public List<string> ComponentsList { get { return _ComponentsList; } set { _ComponentsList = value; } }

        public string ComponentsListString
        {
            get
            {
                string retVal = String.Empty;
                int count;

                if (Components > 0)
                {
                    count = 0;

                    foreach (string item in ComponentsList)
                    {
                        retVal += String.Format("{0}", item);
                        // A tab is added after every item but the last, so ["A", "B", "C"] yields
                        // "A\tB\tC" with no trailing tab; an empty list gives an empty string and
                        // a single item gives just that item.
                        if (count < Components - 1) retVal += String.Format("\t");
                        count++;
                    }
                }

                return retVal;
            }
        }

        public PDQuoteDetailsType()
        {

        }
    }
}
