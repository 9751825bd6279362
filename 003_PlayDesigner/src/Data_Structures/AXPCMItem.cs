/*
 * Holds one line item as a flat set of text values, each paired with an untyped object slot, plus
 * a list of configuration attributes. Every string property reads and writes its own private
 * field, which starts as an empty string, so an item that was never filled in returns "" rather
 * than null; a caller that assigns null gets null back. The object-typed companions are separate
 * auto-properties that start as null and are never kept in step with their string twin, so setting
 * PartNumber leaves PartNumberObj untouched. No value is parsed or checked here, so prices,
 * quantities and dates keep whatever text format the caller supplied.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class AXPCMItem
    {
        #region Member Variables

        private string _PartNumber = string.Empty;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private string _ExternalItemDescription = string.Empty;
        /// <summary>
        /// Requested dates are stored as text, so their format and time zone are whatever the
        /// caller wrote; nothing here compares or orders them as dates.
        /// </summary>
        private string _ReceiptDateRequested = string.Empty;
        private string _ShippingDateRequested = string.Empty;
        private string _CostPrice = string.Empty;
        private string _DlvMode = string.Empty;
        private string _LineAmount = string.Empty;
        /// <summary>
        /// Nothing here keeps LineAmount, LineDisc and LinePercent consistent with each other or
        /// with SalesPrice and Qty; each holds exactly what was last assigned.
        /// </summary>
        private string _LineDisc = string.Empty;
        private string _LinePercent = string.Empty;
        private string _DeliveryName = string.Empty;
        private string _DeliveryAddress = string.Empty;
        private string _DeliveryStreet = string.Empty;
        private string _DeliveryZipCode = string.Empty;
        private string _DeliveryCity = string.Empty;
        private string _DeliveryCounty = string.Empty;
        private string _DeliveryState = string.Empty;
        private string _DeliveryCountryRegionId = string.Empty;
        private string _SalesPrice = string.Empty;
        /// <summary>
        /// Quantity is kept as text and never converted here, so "2" and "2.0" remain different
        /// strings.
        /// </summary>
        private string _Qty = string.Empty;
        private string _Site = string.Empty;
        private string _Warehouse = string.Empty;
        private string _LineNumber = string.Empty;
        /// <summary>
        /// Created when the item is built, so a new item can take Add calls at once without a null
        /// check.
        /// </summary>
        private List<AXConfigurationAttribute> _ConfigurationAttributes = new List<AXConfigurationAttribute>();

        #endregion

        #region AX Member Variables

        public string PartNumber { get { return _PartNumber; } set { _PartNumber = value; } }        // Field Name: PartNumber
        /// <summary>
        /// Starts as null and does not follow PartNumber, so a reader that may receive either form
        /// must check both.
        /// </summary>
        public object PartNumberObj { get; set; }
        public string Name { get { return _Name; } set { _Name = value; } }                         // Field Name: Name
        public object NameObj { get; set; }
        public string Description { get { return _Description; } set { _Description = value; } }   // Field Name: Description
        public object DescriptionObj { get; set; }
        public string ExternalItemDescription { get { return _ExternalItemDescription; } set { _ExternalItemDescription = value; } }
        public object ExternalItemDescriptionObj { get; set; }
        public string ReceiptDateRequested { get { return _ReceiptDateRequested; } set { _ReceiptDateRequested = value; } }
        public object ReceiptDateRequestedObj { get; set; }
        public string ShippingDateRequested { get { return _ShippingDateRequested; } set { _ShippingDateRequested = value; } }
        public object ShippingDateRequestedObj { get; set; }
        public string CostPrice { get { return _CostPrice; } set { _CostPrice = value; } }
        public object CostPriceObj { get; set; }
        public string DlvMode { get { return _DlvMode; } set { _DlvMode = value; } }
        public object DlvModeObj { get; set; }
        public string LineAmount { get { return _LineAmount; } set { _LineAmount = value; } }
        public object LineAmountObj { get; set; }
        public string LineDisc { get { return _LineDisc; } set { _LineDisc = value; } }
        public object LineDiscObj { get; set; }
        public string LinePercent { get { return _LinePercent; } set { _LinePercent = value; } }
        public object LinePercentObj { get; set; }
        public string DeliveryName { get { return _DeliveryName; } set { _DeliveryName = value; } }
        public object DeliveryNameObj { get; set; }
        public string DeliveryAddress { get { return _DeliveryAddress; } set { _DeliveryAddress = value; } }
        public object DeliveryAddressObj { get; set; }
        public string DeliveryStreet { get { return _DeliveryStreet; } set { _DeliveryStreet = value; } }
        public object DeliveryStreetObj { get; set; }
        public string DeliveryZipCode { get { return _DeliveryZipCode; } set { _DeliveryZipCode = value; } }
        public object DeliveryZipCodeObj { get; set; }
        public string DeliveryCity { get { return _DeliveryCity; } set { _DeliveryCity = value; } }
        public object DeliveryCityObj { get; set; }
        public string DeliveryCounty { get { return _DeliveryCounty; } set { _DeliveryCounty = value; } }
        public object DeliveryCountyObj { get; set; }
        public string DeliveryState { get { return _DeliveryState; } set { _DeliveryState = value; } }
        public object DeliveryStateObj { get; set; }
        public string DeliveryCountryRegionId { get { return _DeliveryCountryRegionId;} set { _DeliveryCountryRegionId = value; } }
        public object DeliveryCountryRegionIdObj { get; set; }
        public string SalesPrice { get { return _SalesPrice; } set { _SalesPrice = value; } }
        public object SalesPriceObj { get; set; }
        public string Qty { get { return _Qty; } set { _Qty = value; } }
        public object QtyObj { get; set; }
        public string Site { get { return _Site; } set { _Site = value; } }
        public object SiteObj { get; set; }
        public string Warehouse { get { return _Warehouse; } set { _Warehouse = value; } }
        public object WarehouseObj { get; set; }
        /// <summary>
        /// Line number is text as well; if lines are sorted on it as a string, "10" comes before
        /// "9".
        /// </summary>
        public string LineNumber { get { return _LineNumber; } set { _LineNumber = value; } }
        public object LineNumberObj { get; set; }

        #endregion AX Member Variables

        #region AX Lists of Supporting Attributes
        /// <summary>
        /// The getter returns the live list, not a copy, so changes made through one reference are
        /// seen by every holder of this item; the setter accepts any list reference, including
        /// null, which later Add calls would then fail on.
        /// </summary>
        public List<AXConfigurationAttribute> ConfigurationAttributes { get { return _ConfigurationAttributes; } set { _ConfigurationAttributes = value; } }
        #endregion
    }
}
