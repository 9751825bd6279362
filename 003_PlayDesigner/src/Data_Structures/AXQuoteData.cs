/*
 * Collects the header values for a quotation. Most properties pass straight through to
 * ProjectProperties.Instance, so reading one returns the current project value and setting one
 * writes into it; only a few values live in private fields here, mostly with fixed defaults such
 * as currency, status, language, site, warehouse and tax group. Some members are read-only views
 * built from project data: the one-line ship-to address, the contact's first and last names split
 * from a single string, and the invoice and attachment identifiers that repeat other values.
 * System.Linq is imported for the Count() calls on the split contact array.
 */
using System.Linq;

namespace PlayDesigner.Data_Structures
{
    public class AXQuoteData
    {
        MainWindow _MainWindow;

        /// <summary>
        /// Stores the main window reference; no project data is read at construction, since each
        /// project-backed property fetches its value on every access.
        /// </summary>
        public AXQuoteData(MainWindow mw)
        {
            _MainWindow = mw;
        }

        #region Member Variables
        private string _QuotationId = "";
        /// <summary>
        /// Defaults used until a caller overwrites them: currency USD, status Created and language
        /// en-us in lower case, where the sales order class uses EN-US.
        /// </summary>
        private string _CurrencyCode = "USD";
        private string _QuotationStatus = "Created";
        private string _LanguageId = "en-us";

        private string _ShipToCounty = "";
        private string _ShippingMethod = "";
        private string _InventSiteId = "GP";
        /// <summary>
        /// Inventory site and warehouse default to GP and Ship rather than being taken from the
        /// project.
        /// </summary>
        private string _InventLocationId = "Ship";

        private string _SalesGroup = "";
        private string _TaxGroup = "AVATAX";
        private string _VATNum = "";
        private string _ExternalItemDescription = string.Empty;
        private string _AttachmentType = "Note";
        private string _AttachmentNotesMemo = string.Empty;
        #endregion

        #region AX Member Variables
        public string QuotationId { get { return _QuotationId; } set { _QuotationId = value; } }                         // Field Name: QuotationId
        /// <summary>
        /// ProjectId and AttachmentProjectId both read ProjectNumber, so setting ProjectId also
        /// changes the attachment value.
        /// </summary>
        public string ProjectId { get { return ProjectProperties.Instance.ProjectNumber; } set { ProjectProperties.Instance.ProjectNumber = value; } }         // Field Name: ProjectId e.g. 000120245-1-1
        public string ProjectName { get { return ProjectProperties.Instance.ProjectName; } set { ProjectProperties.Instance.ProjectName = value; } }
        public string CustAccount { get { return ProjectProperties.Instance.AccountNum; } set { ProjectProperties.Instance.AccountNum = value; } }               // Field Name: CustAccount
        /// <summary>
        /// Read-only mirror of CustAccount, itself the project AccountNum, so the invoice account
        /// equals the customer account at the moment it is read.
        /// </summary>
        public string InvoiceAccount { get { return CustAccount; } }   // new to AX2012+
        public string CurrencyCode { get { return _CurrencyCode; } set { _CurrencyCode = value; } }                     // Field Name: CurrencyCode    
        public string QuotationStatus { get { return _QuotationStatus; } set { _QuotationStatus = value; } }            // Field Name: QuotationStatus, e.g. Created, Sent
        public string ProjectType { get { return ProjectProperties.Instance.ProjectType; } set { ProjectProperties.Instance.ProjectType = value; } } // Field Name: ProjectType, Default = Sales, PC Contact will initially be Installation.
        public string RequestedRecieptDate { get { return ProjectProperties.Instance.RequestedRecieptDate; } set { ProjectProperties.Instance.RequestedRecieptDate = value; } }   //Field Name: RequestedReceiptDate
        public string RequestedShipDate { get { return ProjectProperties.Instance.RequestedShipDate; } set { ProjectProperties.Instance.RequestedShipDate = value; } }         //Field Name: RequestedShipDate
        public string LanguageId { get { return _LanguageId; } set { _LanguageId = value; } }                           // Field Name: LanguageId
        public string ShippingtoLocationName { get { return ProjectProperties.Instance.DeliveryLocationName; } set { ProjectProperties.Instance.DeliveryLocationName = value; } }   // Field Name: DeliveryName, e.g. High School
        /// <summary>
        /// Built on each read as "{street} {city}, {state} {zip}" with no setter, so a change to
        /// any part in the project shows at once. Empty or null parts leave their separators, so
        /// with all four empty the result is a space, a comma and two spaces.
        /// </summary>
        public string ShipToAddress1 { get { return $"{ProjectProperties.Instance.DeliveryStreetAddress} {ProjectProperties.Instance.DeliveryCity}, {ProjectProperties.Instance.DeliveryState} {ProjectProperties.Instance.DeliveryZip}"; } }	//Field Name: Address
        public string ShipToAddress2 { get { return ProjectProperties.Instance.DeliveryStreetAddress; } set { ProjectProperties.Instance.DeliveryStreetAddress = value; } } // Field Name: Address2
        public string ShipToZipCode { get { return ProjectProperties.Instance.DeliveryZip; } set { ProjectProperties.Instance.DeliveryZip = value; } }             // Field Name: ZipCode
        public string ShipToCity { get { return ProjectProperties.Instance.DeliveryCity; } set { ProjectProperties.Instance.DeliveryCity = value; } }              // Field Name: City
        public string ShipToCounty { get { return _ShipToCounty; } set { _ShipToCounty = value; } }                                                               // Field Name: County
        public string ShipToState { get { return ProjectProperties.Instance.DeliveryState; } set { ProjectProperties.Instance.DeliveryState = value; } }             // Field Name: State, TX
        public string ShipToCountry { get { return ProjectProperties.Instance.DeliveryCountry; } set { ProjectProperties.Instance.DeliveryCountry = value; } }       // Field Name: Country
        public string ShippingMethod { get { return _ShippingMethod; } set { _ShippingMethod = value; } }                                                          // Field Name: ShippingMethod
        public string InventSiteId { get { return _InventSiteId; } set { _InventSiteId = value; } }                                                               // Field Name: InventSiteId
        public string InventLocationId { get { return _InventLocationId; } set { _InventLocationId = value; } }                                                    // Field Name: InventLocationId Ship = ship from either TX or OH.
        public string SalesOriginId { get { return ProjectProperties.Instance.SalesOriginId; } set { ProjectProperties.Instance.SalesOriginId = value; } } // Field Name: SalesOriginId, e.g. FLEX or AGSMAIN 
        public string Contract { get { return ProjectProperties.Instance.Contract; } set { ProjectProperties.Instance.Contract = value; } }

        public string ContactPersonFirstName 
        {
            get
            {
                // The full contact string is the fallback: a one-word contact is returned as the
                // first name, and a contact of three or more pieces is returned whole while the
                // last name comes back empty.
                string ret = ProjectProperties.Instance.DeliveryContact;
                // Splitting on a single space means a doubled, leading or trailing space yields an
                // extra empty piece and pushes the count past two; a null DeliveryContact throws
                // at this Split call.
                string[] splitContact = ProjectProperties.Instance.DeliveryContact.Split(' ');
                // Example: "First Last" splits into two pieces, so "First" is returned; "First
                // Middle Last" has three and is returned unchanged.
                if (splitContact.Count() == 2)
                {
                    ret = splitContact[0].Trim();
                }

                return ret;
            }
        }

        public string ContactPersonLastName
        {
            get
            {
                string ret = ProjectProperties.Instance.DeliveryContact;
                string retc2 = string.Empty;

                // Uses the same split as the first-name getter, so the two only divide a contact
                // when it has exactly two space-separated pieces.
                string[] splitContact = ProjectProperties.Instance.DeliveryContact.Split(' ');
                // Example: "First Last" gives "Last"; "Single" or "First Middle Last" gives an
                // empty last name. Trim only strips whitespace other than plain spaces, such as
                // tabs, because the pieces contain no spaces.
                if (splitContact.Count() == 2)
                {
                    retc2 = splitContact[1].Trim();
                }

                return retc2;
            }

        }

        public string DlvMode { get { return ProjectProperties.Instance.DlvMode; } set { ProjectProperties.Instance.DlvMode = value; } }         // Delivery Mode, e.g. Playgrounds
        public string DlvTerm { get { return ProjectProperties.Instance.DlvTerm; } set { ProjectProperties.Instance.DlvTerm = value; } }         // Delivery Term Code, e.g. SITE INSTALL
        public string SalesGroup { get { return _SalesGroup; } set { _SalesGroup = value; } }
        /// <summary>
        /// There is no setter and nothing in the class assigns _TaxGroup, so this returns AVATAX
        /// every time.
        /// </summary>
        public string TaxGroup { get { return _TaxGroup; } }
        public string VATNum { get { return _VATNum; } }                // VATNum is Deprecated. Having to send an empty field to pass.
        #region Payment Attributes
        public string PaymentTerms { get { return ProjectProperties.Instance.PaymentTerms; } set { ProjectProperties.Instance.PaymentTerms = value; } }
        public string PaymMode { get { return ProjectProperties.Instance.PayMode; } set { ProjectProperties.Instance.PayMode = value; } }
        #endregion
        public string SalesResponsibleFirstName { get { return ProjectProperties.Instance.SalesResponsibleFirstName; } set { ProjectProperties.Instance.SalesResponsibleFirstName = value; } }   // CLM (Third-party)
        public string SalesResponsibleLastName { get { return ProjectProperties.Instance.SalesResponsibleLastName; } set { ProjectProperties.Instance.SalesResponsibleLastName = value; } }    // CLM (Third-party)
        public string SalesTakerFirstName { get { return ProjectProperties.Instance.SalesTakerFirstName; } set { ProjectProperties.Instance.SalesTakerFirstName = value; } }   // ISR (Sales Rep)
        public string SalesTakerLastName { get { return ProjectProperties.Instance.SalesTakerLastName; } set { ProjectProperties.Instance.SalesTakerLastName = value; } }  // ISR (Sales Rep)
        /// <summary>
        /// Read-only here; freight can be changed only through ProjectProperties.
        /// </summary>
        public string Freight { get { return ProjectProperties.Instance.Freight; } }
        public string ExternalItemDescription { get { return _ExternalItemDescription; } set { _ExternalItemDescription = value; } }
        public string AttachmentProjectId { get { return ProjectProperties.Instance.ProjectNumber; } }
        /// <summary>
        /// AttachmentType is fixed at Note and AttachmentNotesMemo at an empty string, since
        /// neither has a setter or any other assignment in the class.
        /// </summary>
        public string AttachmentType { get { return _AttachmentType; } }
        public string AttachmentNotesMemo { get { return _AttachmentNotesMemo; } }
        #endregion AX Member Variables
    }
}
