/*
 * Gathers header values for a sales order in the same way as the quote data class: project-level
 * properties read and write ProjectProperties.Instance directly, while order-only settings sit in
 * private fields with defaults. Both classes use the same ProjectProperties.Instance members, such
 * as ProjectNumber, AccountNum, DlvMode and the delivery address parts, so those values are shared
 * project state rather than copies. The class adds order fields such as customer reference,
 * requisition, sales unit, delivery reason and URL, and exposes the delivery address and county as
 * read-only values.
 */
namespace PlayDesigner.Data_Structures
{
    public class AXSalesOrderData
    {
        #region Member Variables
        MainWindow _MainWindow;

        private string _CustGroup = "Consultant";

        /// <summary>
        /// Defaults: currency USD and language EN-US in upper case, unlike the quote class's en-us;
        /// both can be replaced through their setters.
        /// </summary>
        private string _CurrencyCode = "USD";
        private string _LanguageId = "EN-US";
        private string _DlvReason = "";

        private string _SalesGroup = "";
        /// <summary>
        /// Sales unit defaults to EA; DlvReason, SalesGroup, URL and CustomerRequisition start
        /// empty and stay so until set.
        /// </summary>
        private string _SalesUnitId = "EA";
        private string _TaxGroup = "AVATAX";
        private string _URL = string.Empty;
        private string _ExternalItemDescription = string.Empty;
        private string _CustomerRequisition = "";
        private string _DeliveryAddress = string.Empty;
        private string _DeliveryCounty = string.Empty; // new AX2012 (Legacy - county)
        private string _AttachmentType = "Note";
        private string _AttachmentNotesMemo = string.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the main window reference; every project-backed property fetches its value
        /// on each access, so nothing from the project is captured here.
        /// </summary>
        public AXSalesOrderData(MainWindow mw)
        {
            _MainWindow = mw;
        }
        #endregion

        #region AX Member Variables
        public string ProjectNumber { get { return ProjectProperties.Instance.ProjectNumber; } set { ProjectProperties.Instance.ProjectNumber = value; } } // Field Name: SalesId, e.g. 666-040-176019_Child-001_QT-001
        /// <summary>
        /// CustomerReference and AttachmentCustomerReference both return PurchaseID, so they match
        /// at every read; only CustomerReference can change it.
        /// </summary>
        public string CustomerReference { get { return ProjectProperties.Instance.PurchaseID; } set { ProjectProperties.Instance.PurchaseID = value; } }    // Field Name: CustomerReference, e.g. 11152_000120225-1-13
        public string CustAccount { get { return ProjectProperties.Instance.AccountNum; } set { ProjectProperties.Instance.AccountNum = value; } }         // Field Name: CustAccount
        public string ProjectType { get { return ProjectProperties.Instance.ProjectType; } set { ProjectProperties.Instance.ProjectType = value; } }      // Field Name: ProjectType, Sales or BidDoc (Quote) or Installation (CS Contact)
        public string CustGroup { get { return ProjectProperties.Instance.CustGroup; } set { ProjectProperties.Instance.CustGroup = value; } }         // Field Name: CustGroup, e.g. Consultant
        public string DlvMode { get { return ProjectProperties.Instance.DlvMode; } set { ProjectProperties.Instance.DlvMode = value; } }         // Delivery Mode, e.g. Playgrounds
        public string DlvTerm { get { return ProjectProperties.Instance.DlvTerm; } set { ProjectProperties.Instance.DlvTerm = value; } }         // Delivery Term Code, e.g. SITE INSTALL
        public string CurrencyCode { get { return _CurrencyCode; } set { _CurrencyCode = value; } }                     // Field Name: CurrencyCode
        public string LanguageId { get { return _LanguageId; } set { _LanguageId = value; } }                           // Field Name: LanguageId, e.g. EN-US
        public string DlvReason { get { return _DlvReason; } set { _DlvReason = value; } }                              // Field Name: DlvReasonId

        public string SalesGroup { get { return _SalesGroup; } set { _SalesGroup = value; } }

        public string SalesUnitId { get { return _SalesUnitId; } set { _SalesUnitId = value; } }                        // Field Name: SalesUnitId, e.g. EA

        /// <summary>
        /// With no setter and no other assignment of _TaxGroup, this returns AVATAX every time.
        /// </summary>
        public string TaxGroup { get { return _TaxGroup; } }	                            // Field Name: TaxGroup, e.g. AVATAX
        public string URL { get { return _URL; } set { _URL = value; } }

        public string ExternalItemDescription { get { return _ExternalItemDescription; } set { _ExternalItemDescription = value; } }
        /// <summary>
        /// Dates pass through as text in whatever form the project holds; no parsing or formatting
        /// happens here.
        /// </summary>
        public string ReceiptDateRequested { get { return ProjectProperties.Instance.RequestedRecieptDate; } set { ProjectProperties.Instance.RequestedRecieptDate = value; } }   // Field Name: ReceiptDateRequested, Date to be Delivered to Dock, e.g. 2017-03-03
        public string ShippingDateRequested { get { return ProjectProperties.Instance.RequestedShipDate; } set { ProjectProperties.Instance.RequestedShipDate = value; } }      // Field Name: ShippingDateRequested, Date to be Shipped, e.g. 2017-02-24


        public string CustomerRequisition { get { return _CustomerRequisition; } set { _CustomerRequisition = value; } }                      // Field Name: CustomerRequisition
        public string DeliveryName { get { return ProjectProperties.Instance.DeliveryLocationName; } set { ProjectProperties.Instance.DeliveryLocationName = value; } }         // Field Name: DeliveryName, e.g. High School
        /// <summary>
        /// Each read rebuilds "{street} {city}, {state} {zip}" and stores it in _DeliveryAddress
        /// before returning it, so the field holds only the value from the last read and lags
        /// behind later project changes until the next read. With all parts empty the result is a
        /// space, a comma and two spaces.
        /// </summary>
        public string DeliveryAddress { get { _DeliveryAddress = $"{ProjectProperties.Instance.DeliveryStreetAddress} {ProjectProperties.Instance.DeliveryCity}, {ProjectProperties.Instance.DeliveryState} {ProjectProperties.Instance.DeliveryZip}"; return _DeliveryAddress; } }	//Field Name: Address
        public string DeliveryStreet { get { return ProjectProperties.Instance.DeliveryStreetAddress; } set { ProjectProperties.Instance.DeliveryStreetAddress = value; } }      // Field Name: Address2
        public string DeliveryZipCode { get { return ProjectProperties.Instance.DeliveryZip; } set { ProjectProperties.Instance.DeliveryZip = value; } }             // Field Name: ZipCode
        public string DeliveryCity { get { return ProjectProperties.Instance.DeliveryCity; } set { ProjectProperties.Instance.DeliveryCity = value; } }              // Field Name: City
        /// <summary>
        /// No setter and no other assignment, so the county comes back as an empty string on every
        /// read.
        /// </summary>
        public string DeliveryCounty { get { return _DeliveryCounty; } }	                                                        // Field Name: Delivery2/Location. County Name.
        public string DeliveryState { get { return ProjectProperties.Instance.DeliveryState; } set { ProjectProperties.Instance.DeliveryState = value; } }             // Field Name: State, TX
        /// <summary>
        /// Maps to the project's DeliveryCountry, the same member the quote's ShipToCountry reads
        /// and writes.
        /// </summary>
        public string DeliveryCountryRegionId { get { return ProjectProperties.Instance.DeliveryCountry; } set { ProjectProperties.Instance.DeliveryCountry = value; } }
        public string PaymentTerms { get { return ProjectProperties.Instance.PaymentTerms; } set { ProjectProperties.Instance.PaymentTerms = value; } }          // Field Name: PaymentTerms, e.g. Net30 (must be setup in AX already)
        public string SalesResponsibleFirstName { get { return ProjectProperties.Instance.SalesResponsibleFirstName; } set { ProjectProperties.Instance.SalesResponsibleFirstName = value; } }
        public string SalesResponsibleLastName { get { return ProjectProperties.Instance.SalesResponsibleLastName; } set { ProjectProperties.Instance.SalesResponsibleLastName = value; } }
        public string SalesTakerFirstName { get { return ProjectProperties.Instance.SalesTakerFirstName; } set { ProjectProperties.Instance.SalesTakerFirstName = value; } }   // ISR (Sales Rep)
        public string SalesTakerLastName { get { return ProjectProperties.Instance.SalesTakerLastName; } set { ProjectProperties.Instance.SalesTakerLastName = value; } }  // ISR (Sales Rep)
        public string Freight { get { return ProjectProperties.Instance.Freight; } }
        public string AttachmentCustomerReference { get { return ProjectProperties.Instance.PurchaseID; } }
        /// <summary>
        /// AttachmentType is fixed at Note and AttachmentNotesMemo at an empty string, as neither
        /// field is assigned anywhere else in the class.
        /// </summary>
        public string AttachmentType { get { return _AttachmentType; } }
        public string AttachmentNotesMemo { get { return _AttachmentNotesMemo; } }
        #endregion AX Member Variables
    }
}
