/*
 * Holds the project-wide details for one design: revision data, customer and dealer contacts,
 * sales and order terms, budget, and the install and delivery addresses. A single instance,
 * created on first use and reached through Instance, is shared by every reader and writer. Many
 * setters raise PropertyChanged so WPF bindings refresh, while order, revision and delivery fields
 * are stored without notification. A few read-only combinations build display text from stored
 * fields, and InstallSameAsShipping copies delivery data into the install fields when it is
 * switched on. ClearProperties returns most fields to blank for a new project, though not every
 * field, and not always to its starting value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PlayDesigner.Data_Structures
{
    public class ProjectProperties : INotifyPropertyChanged
    {
        #region Singleton pattern
        /// <summary>
        /// Created once by the runtime before the type is first used. The private constructor keeps
        /// this as the only instance.
        /// </summary>
        private static readonly ProjectProperties _Instance = new ProjectProperties();

        private ProjectProperties()
        {
        }

        public static ProjectProperties Instance
        {
            get { return _Instance; }
        }
        #endregion

        /// <summary>
        /// Revision fields are stored without notification, so a view bound to Rev or RevDate shows
        /// a change only when it reads the value again.
        /// </summary>
        private string _PurchaseID = string.Empty;
        private int _Rev = 0;
        private string _RevDate = string.Empty;
        private string _RevBy = string.Empty;
        private string _RevNotes = string.Empty;

        public string PurchaseID
        {
            get { return this._PurchaseID; }
            set { this._PurchaseID = value; }
        }

        public int Rev
        {
            get { return this._Rev; }
            set { this._Rev = value; }
        }

        public string RevDate
        {
            get { return this._RevDate; }
            set { this._RevDate = value; }
        }

        public string RevBy
        {
            get { return this._RevBy; }
            set { this._RevBy = value; }
        }

        public string RevNotes
        {
            get { return this._RevNotes; }
            set { this._RevNotes = value; }
        }

        /// <summary>
        /// ProjectName, ProjectNumber, ProjectNotes and ProjectType each notify on set, so bound
        /// title and header controls refresh at once.
        /// </summary>
        string _projectName = string.Empty;
        public string ProjectName
        {
            get { return this._projectName; }
            set 
            { 
                this._projectName = value;
                this.NotifyPropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// _projectNotes is declared here beside _projectNumber, but it backs ProjectNotes below.
        /// </summary>
        string _projectNumber = string.Empty;
        string _projectNotes = string.Empty;
        public string ProjectNumber
        {
            get { return this._projectNumber; }
            set 
            { 
                this._projectNumber = value;
                this.NotifyPropertyChanged("ProjectNumber");
            }
        }

        public string ProjectNotes
        {
            get { return this._projectNotes; }
            set
            {
                this._projectNotes = value;
                this.NotifyPropertyChanged("ProjectNotes");
            }
        }

        string _projectType = string.Empty;
        public string ProjectType
        {
            get { return this._projectType; }
            set 
            { 
                this._projectType = value;
                this.NotifyPropertyChanged("ProjectType");
            }
        }

        /// <summary>
        /// From CustGroup through SalesTakerLastName the setters only store the value; none of them
        /// raises PropertyChanged.
        /// </summary>
        string _CustGroup = string.Empty;
        public string CustGroup
        {
            get { return this._CustGroup; }
            set { this._CustGroup = value; }
        }

        string _customerName = string.Empty;
        public string CustomerName
        {
            get { return this._customerName; }
            set 
            { 
                this._customerName = value;
                this.NotifyPropertyChanged("CustomerName");
            }
        }

        string _AccountNum = string.Empty;
        public string AccountNum
        {
            get { return this._AccountNum; }
            set { this._AccountNum = value; }
        }

        string _RequestedShipDate = string.Empty;
        public string RequestedShipDate
        {
            get { return this._RequestedShipDate; }
            set { this._RequestedShipDate = value; }
        }

        string _RequestedRecieptDate = string.Empty;
        public string RequestedRecieptDate
        {
            get { return this._RequestedRecieptDate; }
            set { this._RequestedRecieptDate = value; }
        }

        string _SalesOriginId = string.Empty;
        public string SalesOriginId
        {
            get { return this._SalesOriginId; }
            set { this._SalesOriginId = value; }
        }

        /// <summary>
        /// This is the only text field with a non-empty default. A fresh instance reports "None",
        /// but ClearProperties sets it to empty, so the value after a reset differs from the value
        /// at start-up.
        /// </summary>
        string _Contract = "None";
        public string Contract
        {
            get { return this._Contract; }
            set { this._Contract = value; }
        }

        string _DlvMode = string.Empty;
        public string DlvMode
        {
            get { return this._DlvMode; }
            set { this._DlvMode = value; }
        }

        string _DlvTerm = string.Empty;
        public string DlvTerm
        {
            get { return this._DlvTerm; }
            set { this._DlvTerm = value; }
        }

        string _PaymentTerms = string.Empty;
        public string PaymentTerms
        {
            get { return this._PaymentTerms; }
            set { this._PaymentTerms = value; }
        }

        string _PayMode = string.Empty;
        public string PayMode
        {
            get { return this._PayMode; }
            set { this._PayMode = value; }
        }

        string _SalesResponsibleFirstName = string.Empty;
        public string SalesResponsibleFirstName
        {
            get { return this._SalesResponsibleFirstName; }
            set { this._SalesResponsibleFirstName = value; }
        }

        string _SalesResponsibleLastName = string.Empty;
        public string SalesResponsibleLastName
        {
            get { return this._SalesResponsibleLastName; }
            set { this._SalesResponsibleLastName = value; }
        }

        string _SalesResponsibleTitle = string.Empty;
        public string SalesResponsibleTitle
        {
            get { return this._SalesResponsibleTitle; }
            set { this._SalesResponsibleTitle = value; }
        }

        string _SalesTakerFirstName = string.Empty;
        public string SalesTakerFirstName
        {
            get { return this._SalesTakerFirstName; }
            set { this._SalesTakerFirstName = value; }
        }

        string _SalesTakerLastName = string.Empty;
        public string SalesTakerLastName
        {
            get { return this._SalesTakerLastName; }
            set { this._SalesTakerLastName = value; }
        }

        /// <summary>
        /// Read-only and derived, it returns SalesTakerFirstName unchanged, read through Instance,
        /// which is this same object. The last name plays no part, and an empty first name gives an
        /// empty result. No notification is raised for it when the first name changes.
        /// </summary>
        public string DrawnBy
        {
            get { return String.Format("{0}", Instance.SalesTakerFirstName); }
        }

        string _Freight = string.Empty;
        public string Freight
        {
            get { return this._Freight; }
            set { this._Freight = value; }
        }

        /// <summary>
        /// Keyed by int. ClearProperties empties this same dictionary in place rather than
        /// replacing it.
        /// </summary>
        Dictionary<int, AttachmentNotes> _AttachmentNotesDictionary = new Dictionary<int, AttachmentNotes>();
        public Dictionary<int, AttachmentNotes> AttachmentNotesDictionary
        {
            get { return this._AttachmentNotesDictionary; }
            set { this._AttachmentNotesDictionary = value; }
        }

        /// <summary>
        /// ClearProperties replaces this with a new ADACountsType, so any reference to the old
        /// object held elsewhere keeps the old counts.
        /// </summary>
        ADACountsType _SP_ADA_Counts = new ADACountsType();
        public ADACountsType SP_ADA_Counts
        {
            get { return this._SP_ADA_Counts; }
            set { this._SP_ADA_Counts = value; }
        }

        /// <summary>
        /// Both automatic switches start true and notify on set. ClearProperties does not touch
        /// them, so a reset keeps whatever the previous project left.
        /// </summary>
        bool _AutoCalculateSPCounts = true;
        bool _AutoSetFillers = true;
        public bool AutoCalculateSPCounts
        {
            get { return this._AutoCalculateSPCounts; }
            set 
            { 
                this._AutoCalculateSPCounts = value;
                this.NotifyPropertyChanged("AutoCalculateSPCounts");
            }
        }

        public bool AutoSetFillers
        {
            get { return this._AutoSetFillers; }
            set 
            { 
                this._AutoSetFillers = value;
                this.NotifyPropertyChanged("AutoSetFillers");
            }
        }

        /// <summary>
        /// Starts false, but ClearProperties sets it true, so a fresh start-up and a reset disagree
        /// on this flag.
        /// </summary>
        bool _ASTMUseZone = false;
        public bool ASTMUseZone
        {
            get { return this._ASTMUseZone; }
            set { this._ASTMUseZone = value; }
        }

        /// <summary>
        /// Stored as a double starting at 0, with no range check; ClearProperties sets it back to 0
        /// and notifies.
        /// </summary>
        double _budget = 0;
        public double Budget
        {
            get { return this._budget; }
            set 
            { 
                this._budget = value;
                this.NotifyPropertyChanged("Budget");
            }
        }

        /// <summary>
        /// Only this combined dealer text notifies; the three dealer detail fields below store
        /// quietly.
        /// </summary>
        string _dealerInformation = string.Empty;
        public string DealerInformation
        {
            get { return this._dealerInformation; }
            set 
            {
                this._dealerInformation = value;
                this.NotifyPropertyChanged("DealerInformation");
            }
        }

        /// <summary>
        /// The dealer detail fields are not reset by ClearProperties, so they carry over into the
        /// next project unless set again.
        /// </summary>
        string _dealerInformation_CompanyName = string.Empty;
        public string DealerInformation_CompanyName
        {
            get { return this._dealerInformation_CompanyName; }
            set { this._dealerInformation_CompanyName = value; }
        }

        string _dealerInformation_RepAbbrev = string.Empty;
        public string DealerInformation_RepAbbrev
        {
            get { return this._dealerInformation_RepAbbrev; }
            set { this._dealerInformation_RepAbbrev = value; }
        }

        string _dealerInformation_SalesContactName = string.Empty;
        public string DealerInformation_SalesContactName
        {
            get { return this._dealerInformation_SalesContactName; }
            set { this._dealerInformation_SalesContactName = value; }
        }

        string _customerAddressLine1 = string.Empty;
        public string CustomerAddressLine1
        {
            get { return this._customerAddressLine1; }
            set 
            { 
                this._customerAddressLine1 = value;
                this.NotifyPropertyChanged("CustomerAddressLine1");
            }
        }

        string _customerAddressLine2 = string.Empty;
        public string CustomerAddressLine2
        {
            get { return this._customerAddressLine2; }
            set 
            { 
                this._customerAddressLine2 = value;
                this.NotifyPropertyChanged("CustomerAddressLine2");
            }
        }

        string _customerAddressCity = string.Empty;
        public string CustomerAddressCity
        {
            get { return this._customerAddressCity; }
            set 
            { 
                this._customerAddressCity = value;
                this.NotifyPropertyChanged("CustomerAddressCity");
            }
        }

        string _customerAddressState = string.Empty;
        public string CustomerAddressState
        {
            get { return this._customerAddressState; }
            set 
            { 
                this._customerAddressState = value;
                this.NotifyPropertyChanged("CustomerAddressState");
            }
        }

        string _customerAddressZip = string.Empty;
        public string CustomerAddressZip
        {
            get { return this._customerAddressZip; }
            set 
            { 
                this._customerAddressZip = value;
                this.NotifyPropertyChanged("CustomerAddressZip");
            }
        }

        /// <summary>
        /// Built from city, state and zip on every read. The empty setter throws away anything
        /// written, which lets a two-way binding attach without storing anything. City "C", state
        /// "S" and zip "Z" give "C, S Z", and all three empty give a comma followed by two spaces.
        /// Setting city, state or zip raises notification only under those names, not this one, so
        /// a binding here needs some other cause to refresh.
        /// </summary>
        public string CustomerAddressLine3
        {
            get { return String.Format("{0}, {1} {2}", CustomerAddressCity, CustomerAddressState, CustomerAddressZip); }
            set { }
        }

        string _customerAddressPhone = string.Empty;
        public string CustomerAddressPhone
        {
            get { return this._customerAddressPhone; }
            set 
            { 
                this._customerAddressPhone = value;
                this.NotifyPropertyChanged("CustomerAddressPhone");
            }
        }

        string _customerAddressContact = string.Empty;
        public string CustomerAddressContact
        {
            get { return this._customerAddressContact; }
            set 
            { 
                this._customerAddressContact = value;
                this.NotifyPropertyChanged("CustomerAddressContact");
            }
        }

        string _customerCountry = string.Empty;
        public string CustomerCountry
        {
            get { return this._customerCountry; }
            set 
            { 
                this._customerCountry = value;
                this.NotifyPropertyChanged("CustomerCountry");
            }
        }

        /// <summary>
        /// Raises its own change first, then, when turned on, copies eight delivery fields into the
        /// matching install fields, and each install setter raises its own notification. The copy is one-time: later
        /// delivery edits are not mirrored into install.
        /// </summary>
        bool _installSameAsShipping = false;
        public bool InstallSameAsShipping
        {
            get { return this._installSameAsShipping; }
            set 
            { 
                this._installSameAsShipping = value;
                this.NotifyPropertyChanged("InstallSameAsShipping");
                // Turning the flag off copies nothing and leaves the install fields as they are.
                if (value)
                {
                    // DeliveryStreetAddress2 is not among the copied fields, so
                    // InstallStreetAddress2 keeps its own value.
                    this.InstallLocationName = this.DeliveryLocationName;
                    this.InstallStreetAddress = this.DeliveryStreetAddress;
                    this.InstallCity = this.DeliveryCity;
                    this.InstallState = this.DeliveryState;
                    this.InstallZip = this.DeliveryZip;
                    this.InstallCountry = this.DeliveryCountry;
                    this.InstallContact = this.DeliveryContact;
                    this.InstallContactPhone = this.DeliveryContactPhone;
                }
                
            }
        }

        /// <summary>
        /// Stored and notified only; changing it neither clears nor fills any install field.
        /// </summary>
        bool _installToBeDetermined = false;
        public bool InstallToBeDetermined
        {
            get { return this._installToBeDetermined; }
            set
            {
                this._installToBeDetermined = value;
                this.NotifyPropertyChanged("InstallToBeDetermined");
            }
        }

        /// <summary>
        /// Each install setter notifies, which is what lets the copy made by InstallSameAsShipping
        /// reach bound controls.
        /// </summary>
        string _installLocationName = string.Empty;
        public string InstallLocationName
        {
            get { return this._installLocationName; }
            set 
            { 
                this._installLocationName = value;
                this.NotifyPropertyChanged("InstallLocationName");
            }
        }

        string _installStreetAddress = string.Empty;
        public string InstallStreetAddress
        {
            get { return this._installStreetAddress; }
            set 
            { 
                this._installStreetAddress = value;
                this.NotifyPropertyChanged("InstallStreetAddress");
            }
        }

        string _installStreetAddress2 = string.Empty;
        public string InstallStreetAddress2
        {
            get { return this._installStreetAddress2; }
            set 
            { 
                this._installStreetAddress2 = value;
                this.NotifyPropertyChanged("InstallStreetAddress2");
            }
        }

        /// <summary>
        /// Formatted like CustomerAddressLine3 from the install city, state and zip, with the same
        /// discarded setter. No notification is raised under this name when those fields change,
        /// including when InstallSameAsShipping copies them in.
        /// </summary>
        public string InstallCityStateZip
        {
            get { return String.Format("{0}, {1} {2}", InstallCity, InstallState, InstallZip); }
            set { }
        }

        string _installCity = string.Empty;
        public string InstallCity
        {
            get { return this._installCity; }
            set 
            { 
                this._installCity = value;
                this.NotifyPropertyChanged("InstallCity");
            }
        }

        string _installState = string.Empty;
        public string InstallState
        {
            get { return this._installState; }
            set 
            { 
                this._installState = value;
                this.NotifyPropertyChanged("InstallState");
            }
        }

        string _installZip = string.Empty;
        public string InstallZip
        {
            get { return this._installZip; }
            set 
            { 
                this._installZip = value;
                this.NotifyPropertyChanged("InstallZip");
            }
        }

        string _installCountry = string.Empty;
        public string InstallCountry
        {
            get { return this._installCountry; }
            set 
            { 
                this._installCountry = value;
                this.NotifyPropertyChanged("InstallCountry");
            }
        }

        string _installContact = string.Empty;
        public string InstallContact
        {
            get { return this._installContact; }
            set 
            { 
                this._installContact = value;
                this.NotifyPropertyChanged("InstallContact");
            }
        }

        string _installContactPhone = string.Empty;
        public string InstallContactPhone
        {
            get { return this._installContactPhone; }
            set 
            { 
                this._installContactPhone = value;
                this.NotifyPropertyChanged("InstallContactPhone");
            }
        }

        /// <summary>
        /// Delivery setters store without raising PropertyChanged, unlike the install setters, so a
        /// control bound to a delivery field is not refreshed when code writes to it. These are the
        /// values InstallSameAsShipping copies from.
        /// </summary>
        string _deliveryLocationName = string.Empty;
        public string DeliveryLocationName
        {
            get { return this._deliveryLocationName; }
            set { this._deliveryLocationName = value; }
        }

        string _deliveryStreetAddress = string.Empty;
        public string DeliveryStreetAddress
        {
            get { return this._deliveryStreetAddress; }
            set { this._deliveryStreetAddress = value; }
        }

        string _deliveryStreetAddress2 = string.Empty;
        public string DeliveryStreetAddress2
        {
            get { return this._deliveryStreetAddress2; }
            set { this._deliveryStreetAddress2 = value; }
        }

        string _deliveryCity = string.Empty;
        public string DeliveryCity
        {
            get { return this._deliveryCity; }
            set { this._deliveryCity = value; }
        }

        string _deliveryState = string.Empty;
        public string DeliveryState
        {
            get { return this._deliveryState; }
            set { this._deliveryState = value; }
        }

        string _deliveryZip = string.Empty;
        public string DeliveryZip
        {
            get { return this._deliveryZip; }
            set { this._deliveryZip = value; }
        }

        string _deliveryCountry = string.Empty;
        public string DeliveryCountry
        {
            get { return this._deliveryCountry; }
            set { this._deliveryCountry = value; }
        }

        string _deliveryContact = string.Empty;
        public string DeliveryContact
        {
            get { return this._deliveryContact; }
            set { this._deliveryContact = value; }
        }

        string _deliveryContactPhone = string.Empty;
        public string DeliveryContactPhone
        {
            get { return this._deliveryContactPhone; }
            set { this._deliveryContactPhone = value; }
        }

        /// <summary>
        /// Derived from the delivery city, state and zip in the same "C, S Z" form, and its setter
        /// discards input.
        /// </summary>
        public string DeliveryCityStateZip
        {
            get { return String.Format("{0}, {1} {2}", DeliveryCity, DeliveryState, DeliveryZip); }
            set { }
        }

        /// <summary>
        /// Resets the shared instance for a new project. Notifying setters raise their events, so
        /// bound views refresh. InstallSameAsShipping is set to false, which copies nothing, and
        /// the install fields are then cleared explicitly.
        /// </summary>
        public void ClearProperties()
        {
            // Goes through the setters rather than the fields, so each notifying property raises
            // its event as it is cleared. CustGroup, AccountNum, SalesResponsibleTitle, the dealer
            // detail fields, both second street-address fields, AutoCalculateSPCounts and
            // AutoSetFillers are not assigned here and keep their previous values.
            this.PurchaseID = string.Empty;
            this.Rev = 0;
            this.RevDate = string.Empty;
            this.RevBy = string.Empty;
            this.RevNotes = string.Empty;
            this.ProjectName = string.Empty;            
            this.ProjectNumber = string.Empty;
            this.ProjectNotes = string.Empty;
            this.ProjectType = string.Empty;
            this.CustomerName = string.Empty;
            this.DealerInformation = string.Empty;
            this.CustomerAddressLine1 = string.Empty;
            this.CustomerAddressLine2 = string.Empty;
            this.CustomerAddressCity = string.Empty;
            this.CustomerAddressState = string.Empty;
            this.CustomerAddressZip = string.Empty;
            this.CustomerAddressPhone = string.Empty;
            this.CustomerAddressContact = string.Empty;
            this.CustomerCountry = string.Empty;
            this.Budget = 0;
            this.RequestedShipDate = string.Empty;
            this.RequestedRecieptDate = string.Empty;
            this.SalesOriginId = string.Empty;
            this.Contract = string.Empty;
            this.DlvMode = string.Empty;
            this.DlvTerm = string.Empty;
            this.PaymentTerms = string.Empty;
            this.PayMode = string.Empty;
            this.SalesResponsibleFirstName = string.Empty;
            this.SalesResponsibleLastName = string.Empty;
            this.SalesTakerFirstName = string.Empty;
            this.SalesTakerLastName = string.Empty;
            // Empties the existing dictionary in place, so any other holder of this same
            // dictionary object sees it emptied too.
            this.AttachmentNotesDictionary.Clear();
            this.Freight = string.Empty;
            this.SP_ADA_Counts = new ADACountsType();
            // Delivery fields are cleared before InstallSameAsShipping is turned off. Because
            // turning it off copies nothing, this order does not change the result.
            this.DeliveryLocationName = string.Empty;
            this.DeliveryStreetAddress = string.Empty;
            this.DeliveryCity = string.Empty;
            this.DeliveryState = string.Empty;
            this.DeliveryZip = string.Empty;
            this.DeliveryCountry = string.Empty;
            this.DeliveryContact = string.Empty;
            this.DeliveryContactPhone = string.Empty;
            this.InstallSameAsShipping = false;
            this.InstallToBeDetermined = false;
            this.InstallLocationName = string.Empty;
            this.InstallStreetAddress = string.Empty;
            this.InstallCity = string.Empty;
            this.InstallState = string.Empty;
            this.InstallZip = string.Empty;
            this.InstallCountry = string.Empty;
            this.InstallContact = string.Empty;
            this.InstallContactPhone = string.Empty;

            // Set to true here, even though the field's initial value is false.
            this.ASTMUseZone = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers. The names the setters pass must match
        /// the property names exactly for bindings to pick them up.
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
