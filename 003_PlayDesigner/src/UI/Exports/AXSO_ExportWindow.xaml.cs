/*
 * Runs a WPF dialog that collects sales order header fields, the customer account, delivery and
 * payment choices, and attachment notes, then writes them into the shared ProjectProperties
 * singleton ahead of an export. The constructor loads customer, item and surcharge data.
 * PopulateFields then fills the controls from an AXSalesOrderData built from the main window, and
 * ValidateData outlines each required field that is still empty. ApplyData copies the controls
 * back into ProjectProperties, and the Export button calls it only after validation passes,
 * setting CanExport before it closes the window. Attachment notes are kept in three places at
 * once: panels in AttachmentNotesStack, _NotesDictionary entries keyed by line number, and
 * ProjectProperties.Instance.AttachmentNotesDictionary. The freight button adds up retail prices
 * and surcharges across the main window's design tabs and turns a FreightQuote result into the
 * Freight field.
 */
using Ionic.Zip;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData.COLOR;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Xml.Linq;
using static PlayDesigner.Utilities.Utilities;


namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for AXSO_ExportWindow.xaml
    /// </summary>
    public partial class AXSO_ExportWindow : Window
    {
        /// <summary>
        /// Main window whose tabControl holds the design tabs walked for the line count and for
        /// freight, and whose PlayDesignerPricingDictionary supplies per-part prices and surcharge
        /// percentages.
        /// </summary>
        private MainWindow _MainWindow;
        /// <summary>
        /// Sales order defaults, built from the main window once in the constructor. PopulateFields
        /// reads the field values from it, and the freight code reads CustAccount and DeliveryState
        /// from it. Because it is built only once, a Reset refills the fields from these same
        /// values rather than from anything applied since.
        /// </summary>
        private AXSalesOrderData SOData;
                                                                      
        #region PROPERTIES
        /// <summary>
        /// Starts false. ExportBtn_Click sets it true only after validation passes and ApplyData
        /// has run, and CancelBtn_Click forces it false. After the window closes it therefore reads
        /// true only for an export that got past validation.
        /// </summary>
        public bool CanExport
        {
            get
            {
                return this._CanExport;
            }
            set
            {
                _CanExport = value;
            }
        }
        /// <summary>
        /// Customer group name used to filter the account list. PopulateCustAccounts compares it
        /// without regard to case against each customer's CustGroup, and treats ALL in any case as
        /// no filter. The group combo and the three Show buttons overwrite it before they
        /// repopulate the list.
        /// </summary>
        public string Filter
        {
            get
            {
                return this._Filter;
            }
            set
            {
                _Filter = value;
            }
        }
        /// <summary>
        /// Mirrors the Comments toggle button: it is true while the button's caption reads Comments
        /// On. Only CommentsBtn_Click changes it.
        /// </summary>
        public bool Comments
        {
            get
            {
                return this._Comments;
            }
            set
            {
                _Comments = value;
            }
        }
        /// <summary>
        /// Customer picked in CustAccountCb, copied from the selected item's Tag by
        /// CustAccountCb_SelectionChanged. Its initial empty AXCustomer lets PopulateFields and the
        /// freight code read CustGroup and AccountNum before any account has been chosen.
        /// </summary>
        public AXCustomer CustomerData { get { return _CustomerData; } set { _CustomerData = value; } }
        #endregion PROPERTIES

        private bool _CanExport = false;
        /// <summary>
        /// Consultant is the same group the constructor preselects in CustGroupCb, so the first
        /// account list built by PopulateFields uses a matching filter.
        /// </summary>
        private string _Filter = "Consultant";
        private bool _Comments = false;
        private AXCustomer _CustomerData = new AXCustomer();
        
        /// <summary>
        /// Maps each attachment note's integer line number to its on-screen panel and its
        /// AttachmentNotes object. The restriction, note and memo handlers edit notes through this
        /// map, and SaveAttachmentNotesToProjectProperties copies the notes back. An entry is added
        /// whenever a panel is built, and entries are removed on delete or clear.
        /// </summary>
        private Dictionary<int, AttachmentNoteType> _NotesDictionary = new Dictionary<int, AttachmentNoteType>();
        /// <summary>
        /// Names offered by SalesTakerChoiceBtn_Click. Each entry is split on spaces into a first
        /// and a last name, and null entries are skipped.
        /// </summary>
        private List<string> _Designers = new List<string>();
        /// <summary>
        /// Surcharge settings loaded from the database and keyed by name. SurchargeStartDate,
        /// SurchargeEndDate and SurchargeQuotePercentage are read by key in this class, so if one
        /// of these keys is missing, the indexer throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, FieldType> _SurchargeInformation = new Dictionary<string, FieldType>();

        /// <summary>
        /// The order of the setup steps matters. The customer dictionary must be filled before the
        /// group list is built from it, the surcharge data must be present before any freight
        /// calculation, and SOData must exist before PopulateFields reads from it.
        /// </summary>
        public AXSO_ExportWindow(MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            // Empties the main window's list of missing export items so it starts empty for this
            // window before the AX data is reloaded.
            _MainWindow.MissingExportItems.Clear();
            _MainWindow.GetAXDataFromXML();
            _MainWindow.GetSubComponentAssemblyData(PDU.Instance.subAssemTable, PDU.Instance.subCompTable);
            // Folder under the user's local application data. It is created if it is absent, so
            // the sync path check below can point at a folder that exists.
            String jsonPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\PlayDesigner\\SUPPORT\\AX\\";
            
            if (!Directory.Exists(jsonPath))
                Directory.CreateDirectory(jsonPath);
            
            // Applies only to the developer account. When either sync path differs from this local
            // folder and both CSV files are already present in it, both sync paths are redirected
            // to the folder and the account combo becomes editable. If only one of the two files
            // is present, nothing changes.
            if ((PDU.Instance.User_Name == PDU.Instance.DevUser) && ((PlayDesignerUserExt.ZalviRiaItemsSyncPath != jsonPath) || (PlayDesignerUserExt.ZalviRiaCustSyncPath != jsonPath)))
            {
                if (File.Exists(jsonPath + PlayDesignerUserExt.CustCSV) && File.Exists(jsonPath + PlayDesignerUserExt.ItemCSV))
                {
                    PlayDesignerUserExt.ZalviRiaItemsSyncPath = jsonPath; 
                    PlayDesignerUserExt.ZalviRiaCustSyncPath = jsonPath;
                    CustAccountCb.IsEditable = true;
                }
            }
            
            // Fills the item and customer dictionaries from the CSV files at whatever the sync
            // paths now hold. The customer dictionary feeds the group list below and every account
            // list built later.
            DesignTabFunctions.ReadDataIntoAXItemsDictionary(PlayDesignerUserExt.ItemCSV, PlayDesignerUserExt.ZalviRiaItemsSyncPath, PDU.Instance.User_Name);
            DesignTabFunctions.ReadDataIntoAXCustomersDictionary(PlayDesignerUserExt.CustCSV, PlayDesignerUserExt.ZalviRiaCustSyncPath, PDU.Instance.User_Name);
            // Polls the surcharge table until it returns a non-null dictionary, pausing with
            // ThreadDelay between attempts. The constructor does not return until that happens,
            // because the loop has no attempt limit.
            _SurchargeInformation = Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            while (_SurchargeInformation == null)
            {
                Utilities.Utilities.ThreadDelay();
                _SurchargeInformation = Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            }

            // A deferred projection of each customer's group to text. It is evaluated only when
            // the Distinct loop below runs.
            IEnumerable<string> CustGroupList = DesignTabFunctions.AXCustomersDictionary.Values.Select(cg => cg.CustGroup.ToString());

            CustGroupCb.Items.Clear();
            int index = 0;
            // Item 0 is always Show All, so real groups start at index 1. Distinct keeps the order
            // in which groups are first seen, and empty groups are skipped without advancing
            // index. If the groups are seen as Direct and then Consultant, the items become Show
            // All (0), Direct (1) and Consultant (2), and selectedIndex is 2. If there is no
            // Consultant group, selectedIndex stays 0.
            ComboBoxItem cbi = new ComboBoxItem() { Content = "Show All" };
            CustGroupCb.Items.Add(cbi);
            index++;
            int selectedIndex = 0;
            foreach (string cg in CustGroupList.Distinct())
            {
                if (cg == String.Empty) continue;
                // The match is not case-sensitive, and if more than one distinct spelling matches,
                // the last one wins.
                if (cg.ToUpper() == "CONSULTANT") selectedIndex = index;
                ComboBoxItem cgi = new ComboBoxItem() { Content = cg };
                CustGroupCb.Items.Add(cgi);
                index++;
            }
            CustGroupCb.SelectedIndex = selectedIndex;
            AttachmentsTemplate.Visibility = Visibility.Hidden;
                        
            // SOData must be built before PopulateFields reads from it. ValidateData then outlines
            // the empty required fields as soon as the window opens.
            SOData = new AXSalesOrderData(_MainWindow);
            PopulateFields(false);
            ValidateData();
        }

        #region TEXT METHODS 
        /// <summary>
        /// Fills every control from SOData. With reset false it also rebuilds the account and
        /// lookup combos and selects values in them. With reset true it only clears those combo
        /// selections, leaving their items in place, and refills the text boxes. It ends by
        /// counting sales order lines and rebuilding the attachment note panels.
        /// </summary>
        private void PopulateFields(bool reset)
        {
            CustomerReferenceTb.Text = SOData.CustomerReference;
            ProjectNumberTb.Text = SOData.ProjectNumber;
            // The result of GetDistributorFromCompanyName is passed as value, but the
            // CustAccountCb branch of PopulateComboBox chooses its selection from
            // ProjectProperties and never reads value.
            if (!reset) PopulateComboBox(CustAccountCb, GetDistributorFromCompanyName(DealerInformation.Instance.CompanyName));
            else CustAccountCb.SelectedIndex = -1;
            // Shows the group of whatever CustomerData holds at this point.
            // CustAccountCb_SelectionChanged sets CustomerData, so once an account has been
            // selected this is that customer's group, and otherwise it is the empty default.
            CustGroupTb.Text = CustomerData.CustGroup; // use CustomerData from Cmbobox
            if (!reset)
            {
                // Delivery mode falls back in this order: the sales order's own value, then the
                // selected customer's default read from the account item's Tag, then an empty
                // string. The empty string matches no item, so the combo is left unselected.
                if (SOData.DlvMode != String.Empty) PopulateComboBox(DlvModeCb, SOData.DlvMode);
                else
                {
                    if (CustAccountCb.SelectedIndex != -1)
                    {
                        ComboBoxItem cbi = CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem;
                        AXCustomer ax = cbi.Tag as AXCustomer;
                        PopulateComboBox(DlvModeCb, ax.DlvMode);
                    }
                    else PopulateComboBox(DlvModeCb, "");
                }
            }
            else DlvModeCb.SelectedIndex = -1;
            // Delivery terms use the same three-step fallback as delivery mode, taking the
            // customer's DlvTerm when the sales order has none.
            if (!reset)
            {
                if (SOData.DlvTerm != String.Empty) PopulateComboBox(DlvTermCb, SOData.DlvTerm);
                else
                {
                    if (CustAccountCb.SelectedIndex != -1)
                    {
                        ComboBoxItem cbi = CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem;
                        AXCustomer ax = cbi.Tag as AXCustomer;
                        PopulateComboBox(DlvTermCb, ax.DlvTerm);
                    }
                    else PopulateComboBox(DlvTermCb, "");
                }
            }
            else DlvTermCb.SelectedIndex = -1;
            ReceiptDateRequestedTb.Text = SOData.ReceiptDateRequested;
            ShippingDateRequestedTb.Text = SOData.ShippingDateRequested;
            CurrencyCodeTb.Text = SOData.CurrencyCode;
            // Currency, language and tax group are shown read-only, and ApplyData does not copy
            // them back into ProjectProperties. Sales unit is editable but is not copied back
            // either.
            CurrencyCodeTb.IsReadOnly = true;
            if (!reset) PopulateComboBox(ProjectTypeCb, SOData.ProjectType);
            else ProjectTypeCb.SelectedIndex = -1;
            LanguageIdTb.Text = SOData.LanguageId;
            LanguageIdTb.IsReadOnly = true;
            SalesUnitIdTb.Text = SOData.SalesUnitId;
            TaxGroupTb.Text = SOData.TaxGroup;
            TaxGroupTb.IsReadOnly = true;
            DeliveryNameTb.Text = SOData.DeliveryName;
            DeliveryAddressTb.Text = SOData.DeliveryAddress;
            DeliveryStreetTb.Text = SOData.DeliveryStreet;
            DeliveryZipCodeTb.Text = SOData.DeliveryZipCode;
            DeliveryCityTb.Text = SOData.DeliveryCity;
            DeliveryStateTb.Text = SOData.DeliveryState;
            DeliveryCountryRegionIdTb.Text = SOData.DeliveryCountryRegionId;
            // Payment terms use the same fallback again, taking the customer's PaymTermId when the
            // sales order value is empty.
            if (!reset)
            {
                if (SOData.PaymentTerms != String.Empty) PopulateComboBox(PaymentTermsCb, SOData.PaymentTerms);
                else
                {
                    if (CustAccountCb.SelectedIndex != -1)
                    {
                        ComboBoxItem cbi = CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem;
                        AXCustomer ax = cbi.Tag as AXCustomer;
                        PopulateComboBox(PaymentTermsCb, ax.PaymTermId);
                    }
                    else PopulateComboBox(PaymentTermsCb, "");
                }
            }
            else PaymentTermsCb.SelectedIndex = -1;
            SalesResponsibleFirstNameTb.Text = SOData.SalesResponsibleFirstName;
            SalesResponsibleLastNameTb.Text = SOData.SalesResponsibleLastName;
            SalesTakerFirstNameTb.Text = SOData.SalesTakerFirstName;
            SalesTakerLastNameTb.Text = SOData.SalesTakerLastName;
            FreightTb.Text = SOData.Freight.ToString();
            
            // Counts order lines across all design tabs. A structure tab counts as one line
            // however many components it holds, and any other tab adds one line per Component2D on
            // its design panel. For example, two structure tabs plus a tab with five components
            // give 7.
            int lineCount = 0;

            foreach (var item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab dt = item as DesignTab;
                    if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE") lineCount++;
                    else
                    {
                        foreach (var c in dt.DesignPanel.Children)
                        {
                            if (c is Component2D) lineCount++;
                        }
                    }
                }
            }
            SalesOrderLineCountTb.Text = lineCount.ToString();
            // Attachment notes are rebuilt last, after all the header fields have been filled.
            PopulateAttachmentNotes();
        }

        /// <summary>
        /// Returns the AccountNum of the first customer whose Name exactly equals companyname,
        /// skipping the one customer name excluded by the check below. It returns an empty string
        /// when nothing matches. Which customer counts as first follows the dictionary's
        /// enumeration order.
        /// </summary>
        public string GetDistributorFromCompanyName(string companyname)
        {
            string selectedItem = string.Empty;
            foreach (KeyValuePair<string, AXCustomer> pair in DesignTabFunctions.AXCustomersDictionary)
            {
                if (pair.Value.Name == "Northbrook Play Systems, LLC")
                    continue;
                else if (pair.Value.Name == companyname)
                {
                    selectedItem = pair.Value.AccountNum;
                    break;
                }
            }
            return selectedItem;
        }

        /// <summary>
        /// Refills a combo chosen by its XAML name. Each lookup branch clears the items, reloads
        /// the list from the database, and selects the entry equal to value, comparing
        /// case-sensitively. With no match the selection becomes -1, and if the list holds value
        /// twice the later index wins because the loop never stops early. A combo with any other
        /// name is left untouched.
        /// </summary>
        private void PopulateComboBox(ComboBox combobox, string value)
        {
            int selectedIndex = -1;
            switch (combobox.Name)
            {
                case "CustAccountCb":
                    // A stored account number other than --- takes priority. Otherwise the list is
                    // built around the dealer's rep abbreviation. If neither is set, the account
                    // combo is left exactly as it was.
                    if (ProjectProperties.Instance.AccountNum != string.Empty && ProjectProperties.Instance.AccountNum != "---")
                        PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
                    else
                    {
                        if (ProjectProperties.Instance.DealerInformation_RepAbbrev != string.Empty)
                            PopulateCustAccountsbyRepAbbrev(ProjectProperties.Instance.DealerInformation_RepAbbrev, Filter);
                    }
                    break;
                case "ProjectTypeCb":
                    // ProjectType, AX.DlvMode, AX.DlvTerm and AX.PaymentTerms are the list names
                    // requested from the database for the four lookup combos. The index counter is
                    // shared by all branches and reset to 0 in each one.
                    List<ListType> projecttypes = SQL_Quavivan.GetListTypeFromDatabase("ProjectType");
                    ProjectTypeCb.Items.Clear();
                    int index = 0;
                    foreach (ListType lt in projecttypes)
                    {
                        ProjectTypeCb.Items.Add(new ComboBoxItem { Content = lt.Type });
                        if (lt.Type == value) selectedIndex = index;
                        index++;
                    }

                    ProjectTypeCb.SelectedIndex = selectedIndex;
                    break;
                case "DlvModeCb":
                    List<ListType> dlvmodes = SQL_Quavivan.GetListTypeFromDatabase("AX.DlvMode");
                    DlvModeCb.Items.Clear();
                    index = 0;
                    foreach (ListType lt in dlvmodes)
                    {
                        DlvModeCb.Items.Add(new ComboBoxItem { Content = lt.Type });
                        if (lt.Type == value) selectedIndex = index;
                        index++;
                    }
                    DlvModeCb.SelectedIndex = selectedIndex;
                    break;
                case "DlvTermCb":
                    List<ListType> dlvterm = SQL_Quavivan.GetListTypeFromDatabase("AX.DlvTerm");
                    DlvTermCb.Items.Clear();
                    index = 0;
                    foreach (ListType lt in dlvterm)
                    {
                        DlvTermCb.Items.Add(new ComboBoxItem { Content = lt.Type });
                        if (lt.Type == value) selectedIndex = index;
                        index++;
                    }

                    DlvTermCb.SelectedIndex = selectedIndex;
                    break;
                case "PaymentTermsCb":
                    List<ListType> paymentterms = SQL_Quavivan.GetListTypeFromDatabase("AX.PaymentTerms");
                    PaymentTermsCb.Items.Clear();
                    index = 0;
                    foreach (ListType lt in paymentterms)
                    {
                        PaymentTermsCb.Items.Add(new ComboBoxItem { Content = lt.Type });
                        if (lt.Type == value) selectedIndex = index;
                        index++;
                    }

                    PaymentTermsCb.SelectedIndex = selectedIndex;
                    break;
                case "AAttachmentNoteRestrictionCb":
                    // The restriction choices are fixed to Internal and External, the same pair
                    // each note panel built by CreateAttachmentNote offers.
                    List<string> attachmentTypes = new List<string>() { "Internal", "External" };
                    AAttachmentNoteRestrictionCb.Items.Clear();
                    index = 0;
                    foreach (string type in attachmentTypes)
                    {
                        AAttachmentNoteRestrictionCb.Items.Add(new ComboBoxItem { Content = type });
                        if (type == value) selectedIndex = index;
                        index++;
                    }

                    AAttachmentNoteRestrictionCb.SelectedIndex = selectedIndex;
                    break;
                default:
                    break;
            }
        }
  
        /// <summary>
        /// An export proceeds only when ValidateData finds nothing empty. ApplyData then writes the
        /// fields into ProjectProperties and may show the reminder to save, and CanExport is set
        /// before Close so it is already true once the window has closed. On failure the window
        /// stays open with the empty fields outlined.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateData())
            {
                ClearBorders();
                ApplyData(true);
                CanExport = true;
                Close();
            }
            else
            {
                MessageBox.Show("Cannot export because some fields are not filled out.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, System.Windows.MessageBoxOptions.ServiceNotification);
            }
        }

        /// <summary>
        /// Sets every field outline back to zero thickness. ValidateData calls this first, so
        /// fields that were filled in since the last check lose their outline.
        /// </summary>
        private void ClearBorders()
        {
            CustAccountCbBorder.BorderThickness = new Thickness(0);
            CustomerReferenceTbBorder.BorderThickness = new Thickness(0);
            ReceiptDateRequestedTbBorder.BorderThickness = new Thickness(0);
            ShippingDateRequestedTbBorder.BorderThickness = new Thickness(0);
            DeliveryNameTbBorder.BorderThickness = new Thickness(0);
            DeliveryStreetTbBorder.BorderThickness = new Thickness(0);
            DeliveryZipCodeTbBorder.BorderThickness = new Thickness(0);
            DeliveryCityTbBorder.BorderThickness = new Thickness(0);
            DeliveryStateTbBorder.BorderThickness = new Thickness(0);
            DeliveryCountryRegionIdTbBorder.BorderThickness = new Thickness(0);
            PaymentTermsCbBorder.BorderThickness = new Thickness(0);
            SalesResponsibleFirstNameTbBorder.BorderThickness = new Thickness(0);
            SalesResponsibleLastNameTbBorder.BorderThickness = new Thickness(0);
            SalesTakerFirstNameTbBorder.BorderThickness = new Thickness(0);
            SalesTakerLastNameTbBorder.BorderThickness = new Thickness(0);
            DlvModeCbBorder.BorderThickness = new Thickness(0);
            DlvTermCbBorder.BorderThickness = new Thickness(0);
            ProjectTypeCbBorder.BorderThickness = new Thickness(0);
            FreightTbBorder.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Outlines each required text box that is empty and each required combo with no selection
        /// by setting its surrounding border to thickness 2. It returns true only if nothing is
        /// missing. Text consisting only of whitespace counts as filled. ProjectNumberTb and
        /// CustGroupTb are never checked.
        /// </summary>
        private bool ValidateData()
        {
            List<TextBox> textBoxes = new List<TextBox>()
                                    { CustomerReferenceTb, ReceiptDateRequestedTb, ShippingDateRequestedTb, DeliveryNameTb, DeliveryStreetTb, DeliveryZipCodeTb, DeliveryCityTb,
                                      DeliveryStateTb, DeliveryCountryRegionIdTb, SalesResponsibleFirstNameTb, SalesResponsibleLastNameTb, SalesTakerFirstNameTb, SalesTakerLastNameTb, FreightTb
                                    };

            // AAttachmentNoteRestrictionCb is in the required list, so leaving it unselected makes
            // validation fail. The border switch below has no case for it, so no outline appears
            // for that combo.
            List<ComboBox> comboBoxes = new List<ComboBox>()
                                    { CustAccountCb, DlvModeCb, DlvTermCb, ProjectTypeCb, PaymentTermsCb, AAttachmentNoteRestrictionCb
                                    };

            List<TextBox> incompleteTextBoxes = new List<TextBox>();
            List<ComboBox> incompleteComboBoxes;

            foreach (TextBox tb in textBoxes)
            {
                if (tb.Text == String.Empty)
                    incompleteTextBoxes.Add(tb);
            }

            incompleteComboBoxes = new List<ComboBox>();
            foreach (ComboBox cb in comboBoxes)
            {
                if (cb.SelectedIndex == -1)
                    incompleteComboBoxes.Add(cb);
            }
            // Clearing first means each call shows only the fields that are missing now, not those
            // left over from an earlier check.
            ClearBorders();
            foreach (TextBox tb in incompleteTextBoxes)
            {
                switch (tb.Name)
                {
                    case "CustomerReferenceTb":
                        CustomerReferenceTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "ReceiptDateRequestedTb":
                        ReceiptDateRequestedTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "ShippingDateRequestedTb":
                        ShippingDateRequestedTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryNameTb":
                        DeliveryNameTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryStreetTb":
                        DeliveryStreetTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryZipCodeTb":
                        DeliveryZipCodeTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryCityTb":
                        DeliveryCityTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryStateTb":
                        DeliveryStateTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DeliveryCountryRegionIdTb":
                        DeliveryCountryRegionIdTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "SalesResponsibleFirstNameTb":
                        SalesResponsibleFirstNameTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "SalesResponsibleLastNameTb":
                        SalesResponsibleLastNameTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "SalesTakerFirstNameTb":
                        SalesTakerFirstNameTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "SalesTakerLastNameTb":
                        SalesTakerLastNameTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "FreightTb":
                        FreightTbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    default:
                        break;
                }
            }

            

            foreach (ComboBox cb in incompleteComboBoxes)
            {
                switch (cb.Name)
                {
                    case "CustAccountCb":
                        CustAccountCbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DlvModeCb":
                        DlvModeCbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "DlvTermCb":
                        DlvTermCbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "ProjectTypeCb":
                        ProjectTypeCbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    case "PaymentTermsCb":
                        PaymentTermsCbBorder.BorderThickness = new Thickness(2.0);
                        break;
                    default:
                        break;
                }
            }

            // Both lists must be empty for the form to count as complete.
            if (incompleteTextBoxes.Count == 0 && incompleteComboBoxes.Count == 0) return true;
            else return false;
        }

        /// <summary>
        /// Cancelling forces CanExport to false and does not copy the header fields into
        /// ProjectProperties. Note edits have already been written there, because the note handlers
        /// save on every change.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CanExport = false;
            Close();
        }
        /// <summary>
        /// Outlines are cleared before the question is asked, and only a Yes refills the form from
        /// SOData with reset true, which blanks the combo selections. ValidateData runs in either
        /// case, so after a reset the cleared combos show up outlined again.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearBorders();
            MessageBoxResult mbr = MessageBox.Show(String.Format("Are you sure you wish to reset all fields to their original values?"), "Reset",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.ServiceNotification);
            if (mbr == MessageBoxResult.Yes)
            {
                PopulateFields(true);
            }
            ValidateData();
        }

        /// <summary>
        /// Writes the form into ProjectProperties.Instance. It first compares every field with the
        /// stored values to decide whether anything changed, then overwrites them, so the
        /// comparison must stay ahead of the writes. Combo values are copied only when something is
        /// selected, so an unselected combo leaves the stored value as it was. Callers pass
        /// showmessage false to apply silently.
        /// </summary>
        private void ApplyData(bool showmessage)
        {
            // Refreshes the outlines, but its result is ignored, so the data is applied even when
            // required fields are empty.
            ValidateData();
            bool changes = false;
            // Account numbers are compared as the first six characters of the item text, which
            // PopulateCustAccounts builds as AccountNum, a space, then Name. An item reading
            // 123456 Name is compared as 123456.
            if ( 
                ProjectProperties.Instance.ProjectNumber != ProjectNumberTb.Text ||
                ProjectProperties.Instance.PurchaseID != CustomerReferenceTb.Text ||
                (CustAccountCb.SelectedIndex != -1 && CustAccountCb.Items[CustAccountCb.SelectedIndex] is ComboBoxItem && (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString().Substring(0, 6) != ProjectProperties.Instance.AccountNum) ||
                    ProjectProperties.Instance.CustGroup != CustGroupTb.Text ||
                (DlvModeCb.SelectedIndex != -1 && DlvModeCb.Items[DlvModeCb.SelectedIndex] is ComboBoxItem && (DlvModeCb.Items[DlvModeCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.DlvMode) ||
                (DlvTermCb.SelectedIndex != -1 && DlvTermCb.Items[DlvTermCb.SelectedIndex] is ComboBoxItem && (DlvTermCb.Items[DlvTermCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.DlvTerm) ||
                (ProjectTypeCb.SelectedIndex != -1 && ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] is ComboBoxItem && (ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.ProjectType) ||
                    ProjectProperties.Instance.RequestedShipDate != ShippingDateRequestedTb.Text ||
                    ProjectProperties.Instance.RequestedRecieptDate != ReceiptDateRequestedTb.Text ||
                    ProjectProperties.Instance.DeliveryLocationName != DeliveryNameTb.Text ||
                    ProjectProperties.Instance.DeliveryStreetAddress != DeliveryStreetTb.Text ||
                    ProjectProperties.Instance.DeliveryCity != DeliveryCityTb.Text ||
                    ProjectProperties.Instance.DeliveryState != DeliveryStateTb.Text ||
                    ProjectProperties.Instance.DeliveryZip != DeliveryZipCodeTb.Text ||
                    ProjectProperties.Instance.DeliveryCountry != DeliveryCountryRegionIdTb.Text ||
                (PaymentTermsCb.SelectedIndex != -1 && PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] is ComboBoxItem && (PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.PaymentTerms) ||
                    ProjectProperties.Instance.SalesResponsibleFirstName != SalesResponsibleFirstNameTb.Text ||
                    ProjectProperties.Instance.SalesResponsibleLastName != SalesResponsibleLastNameTb.Text ||
                    ProjectProperties.Instance.SalesTakerFirstName != SalesTakerFirstNameTb.Text ||
                    ProjectProperties.Instance.SalesTakerLastName != SalesTakerLastNameTb.Text ||
                    ProjectProperties.Instance.Freight != FreightTb.Text ||
                    ProjectProperties.Instance.ProjectNotes != AAttachmentNotesTb.Text
                )
                              { changes = true; }

            ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
            ProjectProperties.Instance.PurchaseID = CustomerReferenceTb.Text;
            // The same six-character prefix of the item text becomes the stored AccountNum.
            if (CustAccountCb.SelectedIndex != -1 && CustAccountCb.Items[CustAccountCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.AccountNum = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString().Substring(0, 6);
            }
            ProjectProperties.Instance.CustGroup = CustGroupTb.Text;
            if (DlvModeCb.SelectedIndex != -1 && DlvModeCb.Items[DlvModeCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.DlvMode = (DlvModeCb.Items[DlvModeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (DlvTermCb.SelectedIndex != -1 && DlvTermCb.Items[DlvTermCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.DlvTerm = (DlvTermCb.Items[DlvTermCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (ProjectTypeCb.SelectedIndex != -1 && ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.ProjectType = (ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            ProjectProperties.Instance.RequestedShipDate = ShippingDateRequestedTb.Text;
            ProjectProperties.Instance.RequestedRecieptDate = ReceiptDateRequestedTb.Text;
            ProjectProperties.Instance.DeliveryLocationName = DeliveryNameTb.Text;
            ProjectProperties.Instance.DeliveryStreetAddress = DeliveryStreetTb.Text;
            ProjectProperties.Instance.DeliveryCity = DeliveryCityTb.Text;
            ProjectProperties.Instance.DeliveryState = DeliveryStateTb.Text;
            ProjectProperties.Instance.DeliveryZip = DeliveryZipCodeTb.Text;
            ProjectProperties.Instance.DeliveryCountry = DeliveryCountryRegionIdTb.Text;
            if (PaymentTermsCb.SelectedIndex != -1 && PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.PaymentTerms = (PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            ProjectProperties.Instance.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
            ProjectProperties.Instance.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text;
            ProjectProperties.Instance.SalesTakerFirstName = SalesTakerFirstNameTb.Text;
            ProjectProperties.Instance.SalesTakerLastName = SalesTakerLastNameTb.Text;
            // ProjectNotes takes the text of AAttachmentNotesTb, which is a separate box from the
            // per-note panels built in code.
            ProjectProperties.Instance.ProjectNotes = AAttachmentNotesTb.Text;
            ProjectProperties.Instance.Freight = FreightTb.Text;
            // Copies the tracked note objects into the project's notes dictionary as part of
            // applying, using the same rule the note handlers use.
            SaveAttachmentNotesToProjectProperties();
            // The reminder appears only when at least one field differed and the caller asked for
            // messages.
            if (changes && showmessage) MessageBox.Show("Some Project Properties were modifed. Please remember to save the KCD in order to record these changes.", "Project Properties Changed", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, System.Windows.MessageBoxOptions.ServiceNotification);
        }

        /// <summary>
        /// Applies the fields without closing the window, and the change reminder may appear.
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyData(true);
        }

        /// <summary>
        /// The caption text holds the state. Comments Off flips to Comments On with a light green
        /// background and sets Comments true, and any other caption flips to Comments Off with
        /// light gray and sets it false.
        /// </summary>
        private void CommentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                if (b.Content.ToString() == "Comments Off")
                {
                    b.Background = Brushes.LightGreen;
                    b.Content = "Comments On";
                    Comments = true;
                }
                else
                {
                    b.Background = Brushes.LightGray;
                    b.Content = "Comments Off";
                    Comments = false;
                }
            }
        }

        /// <summary>
        /// Collects the colour prefix of each geometry entry of a 3D component, using the entry
        /// value's ToString as the mesh name. Meshes with no prefix are skipped and duplicates are
        /// kept, so the count is the number of prefixed meshes, not the number of distinct
        /// prefixes. The freight code treats an empty list as support equipment.
        /// </summary>
        public static List<string> GetPrefixListForComponent(Component3D component3D)
        {
            List<string> prefixList = new List<string>();
            foreach (var pair in component3D.Geometry)
            {
                string meshname = pair.Value.ToString();

                if (ColorManager.Instance.GetPrefixFromMeshName(meshname) == null)
                    continue;
                prefixList.Add(ColorManager.Instance.GetPrefixFromMeshName(meshname));
            }
            return prefixList;
        }
        #endregion TEXT METHODS

        /// <summary>
        /// Returns the first Component2D on the tab's design panel with the given ID, or null when
        /// the tab is null, the panel is empty or nothing matches. DefaultIfEmpty makes First yield
        /// null instead of throwing on an empty result.
        /// </summary>
        public static Component2D GetComponent2DFromID(DesignTab dt, Guid id)
        {

            if (dt != null && dt.DesignPanel.Children.Count > 0)
            {
                var _2dlist = from comp in dt.DesignPanel.Children.Cast<UIElement>()
                              where comp is Component2D && (comp as Component2D).ID == id
                              select comp as Component2D;
                _2dlist = _2dlist.DefaultIfEmpty();
                if (_2dlist.First() != null)
                {
                    return _2dlist.First();
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// Runs the same search over the 3D viewport's children, returning null when the viewport
        /// is empty or no Component3D has the ID. Unlike the 2D lookup, it does not check dt for
        /// null.
        /// </summary>
        public static Component3D GetComponent3DFromID(DesignTab dt, Guid id)
        {
            if (dt._quavivanViewport3D.Children.Count > 0)
            {
                var _3dlist = from comp in dt._quavivanViewport3D.Children
                              where comp is Component3D && (comp as Component3D).ID == id
                              select comp as Component3D;
                _3dlist = _3dlist.DefaultIfEmpty();
                if (_3dlist.First() != null)
                {
                    return _3dlist.First();
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// Builds a freight estimate into FreightTb. It applies the form first, then walks every
        /// design tab whose colours are all set, adding up retail totals and surcharges and passing
        /// custom freight, terrain effects and subtracted retail through FactorCustomFreight1.
        /// Finally it asks FreightQuote for a rate. Without a customer account it only beeps.
        /// </summary>
        private void CalculateFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            double retailtotal = 0.0;
            double retailsub = 0.0;
            // subtractedretail, freightoverride, terraineffects and terrainlist are running
            // totals. Each is passed into every FactorCustomFreight1 call and replaced by the
            // tuple it returns, so each call sees the accumulated result of all earlier calls
            // across all tabs.
            double subtractedretail = 0.0;
            double freightoverride = 0.0;
            double terraineffects = 0.0;
            string terrainlist = string.Empty;
            double terrainsurcharge = 0.0;
            // The two dates come from the surcharge settings. A surcharge applies only when the
            // current time lies inside that range, with both ends included.
            DateTime SurchargeStartDate = StringHelper.Strings.ConvertStringToDateTime(_SurchargeInformation["SurchargeStartDate"].Value);
            DateTime SurchargeEndDate = StringHelper.Strings.ConvertStringToDateTime(_SurchargeInformation["SurchargeEndDate"].Value);
            DateTime currentdate = DateTime.Now;
            bool surchargeActive = false;

            if (currentdate >= SurchargeStartDate && currentdate <= SurchargeEndDate)
                surchargeActive = true;

            ApplyData(false); // Apply Data so Freight Application will process the latest project properties.

            // SOData.CustAccount, not the account combo, decides whether freight is computed at
            // all.
            if (SOData.CustAccount != String.Empty)
            {
                double structurretailtotal = 0.0;
                double playgroundretailtotal = 0.0;
                double netsuportequipmenttotal = 0.0;
                List<Component2D> componentList1 = new List<Component2D>();
                List<Component2D> componentList2 = new List<Component2D>();
                List<Component2D> componentList3 = new List<Component2D>();

                foreach (TabItem ti in _MainWindow.tabControl.Items)
                {
                    if (ti is DesignTab)
                    {
                        DesignTab dt = ti as DesignTab;
                        // Tabs whose clean functions are disabled get orphaned post caps, posts
                        // and attachments removed before pricing, so leftover pieces are not
                        // counted.
                        if (!dt.CleanFunctionsEnabled)
                        {
                            DesignTabFunctions.CleanupOrphanPostCaps(dt, false, true, true);
                            DesignTabFunctions.DeleteOrphanedPosts(dt, false);
                            DesignTabFunctions.DeleteOrphanedAttachments(dt, false);
                        }
                        List<string> prefix = new List<string>();
                        
                        // A tab counts only if every colourable item of every 3D component with a
                        // 2D counterpart has a colour. A single empty ColorValue excludes the
                        // whole tab from all totals and surcharges. The prefix list only stops the
                        // same prefix being recorded twice.
                        bool hasMissingPrefixes = false;
                        foreach (var c in dt._quavivanViewport3D.Children)
                        {
                            if (c is Component3D)
                            {
                                Component3D c3d = c as Component3D;
                                Component2D c2d = DesignTabFunctions.GetComponent2DFromID(dt, c3d.ID);
                                if (c3d != null && c2d != null)
                                {
                                    List<ColorableItem> colorableItems = DesignTabFunctions.GetMeshPrefixesForComponent3D(dt, c2d, c3d);
                                    foreach (ColorableItem ci in colorableItems)
                                    {
                                        if (ci.ColorValue == string.Empty && !prefix.Contains(ci.Prefix))
                                        {
                                            prefix.Add(ci.Prefix);
                                            hasMissingPrefixes = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!hasMissingPrefixes)
                        {
                            if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                            {
                                // Each structure hardware count adds that part's surcharge
                                // multiplied by the count, plus a line in terrainlist.
                                // CalculateSurcharge looks the part up itself because pdp is
                                // passed as null. For example, four collars at a 12.50 surcharge
                                // each add 50.00.
                                if (dt.KCD_Data.CollarCount > 0)
                                {
                                    string partnumber = "HS-1004-R";
                                    terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * dt.KCD_Data.CollarCount;
                                    terrainlist += string.Format("[{0}] {1}\n", partnumber, "Collar (R5)");
                                }
                                if (dt.KCD_Data.CollarCountR35 > 0)
                                {
                                    string partnumber = "HS-1004-R35";
                                    terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * dt.KCD_Data.CollarCountR35;
                                    terrainlist += string.Format("[{0}] {1}\n", partnumber, "Collar (R35)");
                                }
                                // Extra hardware uses the sum of the counted and override
                                // quantities, and the part number depends on SystemType. RH5 and
                                // RH3 share one part, and any other system type adds nothing.
                                if (dt.KCD_Data.EHW_Count > 0 || dt.KCD_Data.EHW_Count_Override > 0)
                                {
                                    switch (dt.KCD_Data.SystemType)
                                    {
                                        case "R5":
                                            {
                                                string partnumber = "HS-1007-R5";
                                                terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * (dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override);
                                                terrainlist += string.Format("[{0}] {1}\n", partnumber, "Extra Hardware - R5");
                                            }
                                            break;
                                        case "R35":
                                            {
                                                string partnumber = "HS-1007-R35";
                                                terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * (dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override);
                                                terrainlist += string.Format("[{0}] {1}\n", partnumber, "Extra Hardware - R35");
                                            }
                                            break;
                                        case "RH5":
                                        case "RH3":
                                            {
                                                string partnumber = "HS-1007-RH";
                                                terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * (dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override);
                                                terrainlist += string.Format("[{0}] {1}\n", partnumber, "Extra Hardware - RH");
                                            }
                                            break;
                                        case "RV5":
                                            {
                                                string partnumber = "HS-1007-RV";
                                                terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * (dt.KCD_Data.EHW_Count + dt.KCD_Data.EHW_Count_Override);
                                                terrainlist += string.Format("[{0}] {1}\n", partnumber, "Extra Hardware - RV");
                                            }
                                            break;
                                    }
                                }
                                if (dt.KCD_Data.DTD_HW2_Count > 0)
                                {
                                    string partnumber = "HS-1100-2";
                                    terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * dt.KCD_Data.DTD_HW2_Count;
                                    terrainlist += string.Format("[{0}] {1}\n", partnumber, "Deck-to-Deck Hardware (HW2)");
                                }
                                if (dt.KCD_Data.DTD_HW3_Count > 0)
                                {
                                    string partnumber = "HS-1100-3";
                                    terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * dt.KCD_Data.DTD_HW3_Count;
                                    terrainlist += string.Format("[{0}] {1}\n", partnumber, "Deck-to-Deck Hardware (HW3)");
                                }
                                if (dt.KCD_Data.ETE_HW_Count > 0)
                                {
                                    string partnumber = "1236-H2";
                                    terrainsurcharge += CalculateSurcharge(partnumber, null, surchargeActive) * dt.KCD_Data.ETE_HW_Count;
                                    terrainlist += string.Format("[{0}] {1}\n", partnumber, "ErectorRock-to-ErectorRock Hardware");
                                }
                                // Each structure component with a pricing entry goes through
                                // FactorCustomFreight1 and adds its own surcharge once, not
                                // multiplied by any quantity.
                                foreach (Component2D c2d in dt.StructureComponents2D)
                                {
                                    if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(c2d.PartNumber))
                                    {
                                        PlayDesignerPricingExt pdp = _MainWindow.PlayDesignerPricingDictionary[c2d.PartNumber];
                                        var freight = DesignTabFunctions.FactorCustomFreight1(pdp, c2d, CustomerData.CustGroup, CustomerData.AccountNum, SOData.DeliveryState, freightoverride, terraineffects, terrainlist, subtractedretail);
                                        freightoverride = freight.Item1;
                                        terraineffects = freight.Item2;
                                        subtractedretail = freight.Item3;
                                        terrainlist = freight.Item4;
                                        terrainsurcharge += CalculateSurcharge(c2d.PartNumber, pdp, surchargeActive);
                                    }
                                }
                                // Rounding happens after each structure tab's additions, so later
                                // tabs add to a sum that is already rounded to cents.
                                terrainsurcharge = Math.Round(terrainsurcharge, 2);
                                // The structure's retail value is the tab's own Price, not a sum
                                // over its components.
                                structurretailtotal += dt.Price;
                            }
                            else
                            {
                                foreach (var c in dt.DesignPanel.Children)
                                {
                                    if (c is Component2D)
                                    {
                                        Component2D c2d = c as Component2D;
                                        // Components with no prefixed meshes count as net support
                                        // equipment, and the rest count as playground. The
                                        // quantity is QtyOverride + 1, so an override of 2 at a
                                        // price of 100.00 adds 300.00.
                                        Component3D c3d = GetComponent3DFromID(dt, c2d.ID);
                                        List<string> _3dprefixlist = GetPrefixListForComponent(c3d);
                                        if (_3dprefixlist.Count == 0)
                                        {
                                            if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(c2d.PartNumber))
                                            {
                                                PlayDesignerPricingExt pdp = _MainWindow.PlayDesignerPricingDictionary[c2d.PartNumber];
                                                var freight = DesignTabFunctions.FactorCustomFreight1(pdp, c2d, CustomerData.CustGroup, CustomerData.AccountNum, SOData.DeliveryState, freightoverride, terraineffects, terrainlist, subtractedretail);
                                                freightoverride = freight.Item1;
                                                terraineffects = freight.Item2;
                                                subtractedretail = freight.Item3;
                                                terrainlist = freight.Item4;
                                                terrainsurcharge += CalculateSurcharge(c2d.PartNumber, pdp, surchargeActive);
                                            }
                                            netsuportequipmenttotal += (double)(c2d.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, c2d);
                                            componentList2.Add(c2d);
                                        }
                                        else if (c2d.PartNumber.Substring(0, 2) == "S-" || _3dprefixlist.Count > 0)
                                        {
                                            if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(c2d.PartNumber))
                                            {
                                                PlayDesignerPricingExt pdp = _MainWindow.PlayDesignerPricingDictionary[c2d.PartNumber];
                                                var freight = DesignTabFunctions.FactorCustomFreight1(pdp, c2d, CustomerData.CustGroup, CustomerData.AccountNum, SOData.DeliveryState, freightoverride, terraineffects, terrainlist, subtractedretail);
                                                freightoverride = freight.Item1;
                                                terraineffects = freight.Item2;
                                                subtractedretail = freight.Item3;
                                                terrainlist = freight.Item4;
                                                terrainsurcharge += CalculateSurcharge(c2d.PartNumber, pdp, surchargeActive);
                                            }
                                            playgroundretailtotal += (double)(c2d.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, c2d);
                                            componentList1.Add(c2d);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                
                // Total retail is the sum of the three running totals. Subtracted retail and
                // terrain surcharge are applied only in the quote request below.
                retailtotal = structurretailtotal + netsuportequipmenttotal + playgroundretailtotal;
                // hub stays empty, so whether a quote is requested depends on there being a
                // customer number.
                string hub = "";
                string customer_no = SOData.CustAccount;
                string state = ProjectProperties.Instance.DeliveryState;
                double moundsfreight = 0.0;
                // Mounds freight is quoted separately, and only when the terrain effects add up to
                // more than zero.
                if (terraineffects > 0)
                {
                    moundsfreight = FreightQuote.Instance.CalculateMoundsFreight(terraineffects, 0, hub, customer_no, state);
                }

                // Totals above 99999 skip the quote entirely: Freight becomes 0 and its tooltip
                // reads Call.
                if (retailtotal > 99999)
                {
                    FreightTb.Text = "0";
                    FreightTb.ToolTip = "Call";
                }
                else
                if (retailtotal > 0 && (hub != string.Empty || customer_no != string.Empty))
                {
                    // The quote is requested on the adjusted retail value, which is the total
                    // minus subtracted retail plus terrain surcharge, with retailsub passed as
                    // 0.0. For example, a total of 20000 with 1500 subtracted and 300 of surcharge
                    // is quoted on 18800.
                    FreightQuote fq = new FreightQuote(_MainWindow, (retailtotal - subtractedretail + terrainsurcharge), retailsub, hub, customer_no, state);
                    string tooltip = string.Empty;
                    double finalestimatevalue = 0;

                    // fq.Result is treated in one of three ways: as a plain number, as currency
                    // text containing $, or as anything else. A plain result of 250 with 40 of
                    // mounds freight and 10 of override gives 300, which is stored in Tag as
                    // currency text.
                    if (!fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty)
                    {
                        finalestimatevalue = (Convert.ToDouble(fq.Result) + moundsfreight) + freightoverride;
                        FreightTb.Tag = StringHelper.Numbers.ConvertToCurrencyText(finalestimatevalue);
                    }
                    else
                    if (fq.Result.Contains("$"))
                        FreightTb.Tag = fq.Result;
                    else
                        FreightTb.Tag = "Call";

                    // Text receives the same sum. For currency text the number is parsed out
                    // first, and any other result leaves Text empty, which becomes Call on the
                    // next line.
                    if (!fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty)
                    {
                        finalestimatevalue = (Convert.ToDouble(fq.Result) + moundsfreight) + freightoverride;
                        FreightTb.Text = finalestimatevalue.ToString();
                    }
                    else
                    if (fq.Result.Contains("$"))
                    {
                        double isolatedprice = StringHelper.Numbers.GetDoubleFromCurrency(fq.Result);
                        finalestimatevalue = (isolatedprice + moundsfreight) + freightoverride;
                        FreightTb.Text = finalestimatevalue.ToString();
                    }
                    else
                        FreightTb.Text = "";

                    if (FreightTb.Text == String.Empty) FreightTb.Text = "Call";

                    // update tooltip -- This is where we can "break down" freight estimate 
                    if (fq.Group != string.Empty && FreightTb.Text != String.Empty && FreightTb.Text != "Call")
                    {
                        string amount = (!fq.Amount.Contains("$") && !fq.Amount.Contains("---")) ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;
                        tooltip = FreightTb.Text;
                        if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                        {
                            // The tooltip's Retail Sub-Total includes the terrain surcharge, while
                            // Adj. Retail is the plain total minus subtracted retail.
                            string retailtotalstring = StringHelper.Numbers.ConvertToCurrencyText(retailtotal + terrainsurcharge);
                            string subtractedretailstring = StringHelper.Numbers.ConvertToCurrencyText(subtractedretail);
                            string adjretailstring = StringHelper.Numbers.ConvertToCurrencyText(retailtotal - subtractedretail);
                            string freightoverridestring = StringHelper.Numbers.ConvertToCurrencyText(freightoverride);
                            string moundsfreightstring = StringHelper.Numbers.ConvertToCurrencyText(moundsfreight);
                            string terraineffectsstring = StringHelper.Numbers.ConvertToCurrencyText(terraineffects);
                            string _ResultString = fq.Result;
                            if (!_ResultString.Contains("$")) _ResultString = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(_ResultString));
                            double _ConversionResult = 0.0;
                            if (fq.Result.Contains("$")) _ConversionResult = StringHelper.Numbers.GetDoubleFromCurrency(fq.Result) + moundsfreight + freightoverride;
                            string _ConvertedResultString = StringHelper.Numbers.ConvertToCurrencyText(_ConversionResult);
                            FreightTb.ToolTip = "Retail Sub-Total = " + retailtotalstring +
                                    "\nSubtracted Retail = " + subtractedretailstring +
                                    "\nAdj. Retail = " + adjretailstring +
                                    "\nTerrain Effects = " + terraineffectsstring + " (" + moundsfreightstring + ")\n" +
                                    fq.Group + " Freight = " + _ResultString +
                                    "\nFreight Override = " + freightoverridestring +
                                    "\nMounds Freight = " + moundsfreightstring +
                                    "\nFreight Estimate = " + _ConvertedResultString;
                        }

                        
                    }
                    // A Call outcome is stored as 0 with a Call tooltip, so the field holds a
                    // number and passes validation.
                    if (FreightTb.Text == "Call")
                    {
                        FreightTb.Text = "0";
                        FreightTb.ToolTip = "Call";
                    }

                    // Applying again copies the new freight into ProjectProperties.Freight without
                    // showing a message.
                    ApplyData(false); // Apply Freight to Baseline
                }
                
            }
            else Console.Beep();
        }

        /// <summary>
        /// Returns the surcharge amount for one part: its Price times its Surcharge percentage
        /// divided by 100, rounded to cents. The global SurchargeQuotePercentage only acts as a
        /// switch, and the part's own percentage is the one used. It returns 0 for an empty or
        /// unpriced part number, an inactive window, a global value of 0, or a part Surcharge that
        /// is 0, empty or unparseable. For example, a price of 1200 with Surcharge 5 gives 60.00.
        /// </summary>
        private double CalculateSurcharge(string partnumber, PlayDesignerPricingExt pdp, bool surchargeActive)
        {
            double surchargeAmount = 0.0;
            
            if (partnumber != string.Empty)
            {
                if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(partnumber))
                {
                    if (pdp == null)
                        pdp = _MainWindow.PlayDesignerPricingDictionary[partnumber];
                
                    if (surchargeActive == true && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0" && pdp.Surcharge != "0" && pdp.Surcharge != string.Empty)
                    {
                        double surchargepercentage = 0.0;
                        double.TryParse(pdp.Surcharge, out surchargepercentage);
                        surchargeAmount = Math.Round(pdp.Price * surchargepercentage / 100, 2);
                    }
                }
            }
            return surchargeAmount;
        }
        /// <summary>
        /// Computes freight from retail totals alone, without surcharges, custom freight or terrain
        /// effects. A tab is skipped when the header of any of its active colour expanders is a key
        /// in its MissingPrefixes.
        /// </summary>
        private void CalculateFreightBtn_Click_old(object sender, RoutedEventArgs e)
        {
            ApplyData(false); // Apply Data so Freight Application will process the latest project properties.
            if (SOData.CustAccount != String.Empty)
            {
                double structurretailtotal = 0.0;
                double playgroundretailtotal = 0.0;
                double netsuportequipmenttotal = 0.0;
                List<Component2D> componentList1 = new List<Component2D>();
                List<Component2D> componentList2 = new List<Component2D>();
                List<Component2D> componentList3 = new List<Component2D>();

                foreach (TabItem ti in _MainWindow.tabControl.Items)
                {
                    if (ti is DesignTab)
                    {
                        DesignTab dt = ti as DesignTab;
                        if (!dt.CleanFunctionsEnabled)
                        {
                            DesignTabFunctions.CleanupOrphanPostCaps(dt, false, true, true);
                            DesignTabFunctions.DeleteOrphanedPosts(dt, false);
                            DesignTabFunctions.DeleteOrphanedAttachments(dt, false);
                        }
                        List<Expander> e_List = dt.GetActiveColorExpanders(false);
                        bool hasMissingPrefixes = false;
                        foreach (Expander ex in e_List)
                        {
                            string expandervalue = ex.Header.ToString();
                            if (dt.MissingPrefixes.ContainsKey(expandervalue))
                            {
                                hasMissingPrefixes = true;
                                break;
                            }

                        }
                        if (!hasMissingPrefixes)
                        {
                            if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                            {
                                structurretailtotal += dt.Price;
                            }
                            else
                            {
                                foreach (var c in dt.DesignPanel.Children)
                                {
                                    if (c is Component2D)
                                    {
                                        Component2D c2d = c as Component2D;
                                        Component3D c3d = GetComponent3DFromID(dt, c2d.ID);
                                        if (GetPrefixListForComponent(c3d).Count == 0)
                                        {
                                            netsuportequipmenttotal += (double)(c2d.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, c2d);
                                            componentList2.Add(c2d);
                                        }
                                        else if (c2d.PartNumber.Substring(0, 2) == "S-" || GetPrefixListForComponent(c3d).Count > 0)
                                        {
                                            playgroundretailtotal += (double)(c2d.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, c2d);
                                            componentList1.Add(c2d);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                double totalretailtotal = structurretailtotal + netsuportequipmenttotal + playgroundretailtotal;
                string hub = "";
                string customer_no = SOData.CustAccount;
                string state = ProjectProperties.Instance.DeliveryState;
                // As in the other freight handler, hub is empty, so a quote needs both a positive
                // total and a customer number.
                if (totalretailtotal > 0 && (hub != string.Empty || customer_no != string.Empty))
                {
                    FreightQuote fq = new FreightQuote(_MainWindow, totalretailtotal, 0, hub, customer_no, state);
                    // Tag holds the currency form of the result. Text keeps a plain numeric result
                    // as it is, or strips the $ and commas from currency text, so $1,250.00
                    // becomes 1250.00.
                    FreightTb.Tag = (!fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty) ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Result)) : (fq.Result.Contains("$")) ? fq.Result : "Call";
                    FreightTb.Text = (!fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty) ? fq.Result : (fq.Result.Contains("$")) ? fq.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "";
                    if (FreightTb.Text == String.Empty) FreightTb.Text = "Call";
                    // update tooltip
                    if (fq.Group != string.Empty && FreightTb.Text != String.Empty && FreightTb.Text != "Call")
                    {
                        string amount = (!fq.Amount.Contains("$") && !fq.Amount.Contains("---")) ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;
                        // The tooltip reads Retail Total: total - group [amount] > freight, with
                        // each money value written as currency text.
                        FreightTb.ToolTip = string.Format("Retail Total: {0} - {1} [{2}] > {3}", StringHelper.Numbers.ConvertToCurrencyText(fq.RetailTotal), fq.Group, amount, StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(FreightTb.Text)));
                    }
                    if (FreightTb.Text == "Call")
                    {
                        FreightTb.Text = "0";
                        FreightTb.ToolTip = "Call";
                    }
                    else FreightTb.ToolTip = null;
                    ApplyData(false); // Apply Freight to Baseline
                }
            }
            else Console.Beep();
        }

        /// <summary>
        /// Rebuilds the combined delivery address as street, city, a comma, state and zip whenever
        /// one of the part boxes changes. Empty parts leave their surrounding spaces in place.
        /// </summary>
        private void DeliveryAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            DeliveryAddressTb.Text = string.Format("{0} {1}, {2} {3}", DeliveryStreetTb.Text, DeliveryCityTb.Text, DeliveryStateTb.Text, DeliveryZipCodeTb.Text);
        }

        /// <summary>
        /// Builds one note panel with three parts: a header row holding the line number, an
        /// Internal/External combo and a delete button; a row holding the note title; and a memo
        /// box. Each editable control carries the line number in its Tag, so the handlers can find
        /// the note in _NotesDictionary.
        /// </summary>
        private StackPanel CreateAttachmentNote(AttachmentNotes AN)
        {
            StackPanel noteStack = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 3, 0, 0)
            };

            StackPanel lineStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Height = 34,
                Margin = new Thickness(5, 0, 0, 0),
                Background = ColorHelper.GetBrushFromHexString("#FFAFDAE3")
            };

            Label lineNumberLabel = new Label()
            {
                Content = "LineNumber",
                FontWeight = FontWeights.Bold,
                Width = 165,
                Height = 26,
                Margin = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            lineStack.Children.Add(lineNumberLabel);

            TextBox lineNumberTb = new TextBox()
            {
                Margin = new Thickness(0),
                FontFamily = new FontFamily("Courier New"),
                Text = AN.LineNumber,
                Width = 50,
                Height = 26,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                BorderThickness = new Thickness(0),
                Background = ColorHelper.GetBrushFromHexString("#FFDBDBDB"),
                Foreground = ColorHelper.GetBrushFromHexString("#FF555555"),
                IsReadOnly = true
            };
            lineStack.Children.Add(lineNumberTb);

            ComboBox restrictionCb = new ComboBox()
            {
                FontFamily = new FontFamily("Courier New"),
                Margin = new Thickness(57, 0, 0, 0),
                Width = 115,
                Height = 26,
                Background = ColorHelper.GetBrushFromHexString("#FFDBDBDB"),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(0),
                SelectedIndex = 0,
                Tag = AN.LineNumber
            };
            restrictionCb.Items.Add(new ComboBoxItem() { Content = "Internal" });
            restrictionCb.Items.Add(new ComboBoxItem() { Content = "External" });
            // A NoteType other than Internal or External leaves Internal selected on screen
            // without changing the note's own NoteType.
            switch (AN.NoteType)
            {
                case "Internal":
                    restrictionCb.SelectedIndex = 0;
                    break;
                case "External":
                    restrictionCb.SelectedIndex = 1;
                    break;
                default:
                    break;
            }
            // Handlers are attached after the initial values are set, so building the panel does
            // not trigger a write-back.
            restrictionCb.SelectionChanged += AAttachmentNoteRestrictionCb1_SelectionChanged;
            lineStack.Children.Add(restrictionCb);

            Button deleteBtn = new Button()
            {
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                Content = "\uE10A",
                FontSize = 13,
                Width = 30,
                Height = 26,
                Margin = new Thickness(5, 0, 0, 0),
                BorderThickness = new Thickness(0),
                Style = DeleteAttachmentBtn.Style,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            deleteBtn.Click += DeleteAttachmentBtn1_Click;
            lineStack.Children.Add(deleteBtn);
            noteStack.Children.Add(lineStack);

            StackPanel noteLineStack = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Height = 34,
                Margin = new Thickness(5, 0, 0, 0),
                Background = ColorHelper.GetBrushFromHexString("#FFAFDAE3")
            };

            Label notesLabel = new Label()
            {
                Content = "Attachment Notes",
                FontWeight = FontWeights.Bold,
                Width = 165,
                Height = 26,
                Margin = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            noteLineStack.Children.Add(notesLabel);

            TextBox notesTb = new TextBox()
            {
                Margin = new Thickness(0),
                FontFamily = new FontFamily("Courier New"),
                Text = AN.Note,
                Width = 255,
                Height = 26,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(0),
                Background = Brushes.WhiteSmoke,
                Foreground = Brushes.Black,
                Tag = AN.LineNumber,
                AcceptsReturn = false
            };
            notesTb.TextChanged += AAttachmentNotesTb_TextChanged;
            noteLineStack.Children.Add(notesTb);
            noteStack.Children.Add(noteLineStack);

            TextBox memoTb = new TextBox()
            {
                Text = AN.Memo,
                Margin = new Thickness(5, 0, 0, 3),
                Height = 72,
                Width = 425,
                FontFamily = new FontFamily("Courier New"),
                BorderThickness = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Top,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                TextWrapping = TextWrapping.Wrap,
                Background = ColorHelper.GetBrushFromHexString("#FFCBF6FF"),
                Padding = new Thickness(3),
                AcceptsReturn = true,
                Tag = AN.LineNumber
            };
            memoTb.TextChanged += AAttachmentNotesMemoTb_TextChanged;
            noteStack.Children.Add(memoTb);

            // The delete button's Tag is the whole panel. DeleteAttachmentBtn1_Click reads the
            // line number from the second child of the first row, so the order of children in that
            // row must be kept.
            deleteBtn.Tag = noteStack;
            return noteStack;
        }

        /// <summary>
        /// Stores the chosen restriction text into the tracked note, then copies all tracked notes
        /// into ProjectProperties. A Tag that is not a number makes Convert.ToInt32 throw.
        /// </summary>
        private void AAttachmentNoteRestrictionCb1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                if (cb.Tag != null)
                {
                    int linenumber = Convert.ToInt32(cb.Tag);
                    if (_NotesDictionary.ContainsKey(linenumber))
                        _NotesDictionary[linenumber].AttachmentNote.NoteType = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                }
                SaveAttachmentNotesToProjectProperties();
            }
        }

        /// <summary>
        /// Stores the note title into the tracked note on every keystroke, then copies all tracked
        /// notes into ProjectProperties.
        /// </summary>
        private void AAttachmentNotesTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.Tag != null)
                {
                    int linenumber = Convert.ToInt32(tb.Tag);
                    if (_NotesDictionary.ContainsKey(linenumber))
                        _NotesDictionary[linenumber].AttachmentNote.Note = tb.Text;
                }
                SaveAttachmentNotesToProjectProperties();
            }
        }

        /// <summary>
        /// Stores the memo text into the tracked note on every keystroke, then copies all tracked
        /// notes into ProjectProperties.
        /// </summary>
        private void AAttachmentNotesMemoTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                if (tb.Tag != null)
                {
                    int linenumber = Convert.ToInt32(tb.Tag);
                    if (_NotesDictionary.ContainsKey(linenumber))
                        _NotesDictionary[linenumber].AttachmentNote.Memo = tb.Text;
                }
                SaveAttachmentNotesToProjectProperties();
            }
        }
        /// <summary>
        /// Copies each tracked note into ProjectProperties only under keys that are already present
        /// there, so a note removed from the project dictionary is not added back.
        /// </summary>
        private void SaveAttachmentNotesToProjectProperties()
        {
            foreach (KeyValuePair<int, AttachmentNoteType> kvp in _NotesDictionary)
            {
                if (ProjectProperties.Instance.AttachmentNotesDictionary.ContainsKey(kvp.Key))
                {
                    ProjectProperties.Instance.AttachmentNotesDictionary[kvp.Key] = kvp.Value.AttachmentNote;
                }
            }
        }
   
        /// <summary>
        /// After a Yes, the line number is parsed from the panel's read-only line box and the note
        /// is removed from the project dictionary, from the tracking map and from the screen.
        /// Removing a key that is absent does nothing.
        /// </summary>
        private void DeleteAttachmentBtn1_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button b = sender as Button;
                if (b.Tag != null && b.Tag is StackPanel)
                {

                    MessageBoxResult mbr = MessageBox.Show(String.Format("Delete Attachment Note?"), "Delete Attachment Notes",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.ServiceNotification);
                    if (mbr == MessageBoxResult.Yes)
                    {
                        StackPanel sp = b.Tag as StackPanel;
                        int linenumber = Convert.ToInt32(((sp.Children[0] as StackPanel).Children[1] as TextBox).Text);
                        ProjectProperties.Instance.AttachmentNotesDictionary.Remove(linenumber);
                        _NotesDictionary.Remove(linenumber);
                        AttachmentNotesStack.Children.Remove(sp);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every note panel from the project dictionary. An empty dictionary gets only the
        /// installation address note, if one can be built. A non-empty dictionary gets its panels
        /// rebuilt in enumeration order, plus an installation address note if none exists.
        /// </summary>
        private void PopulateAttachmentNotes()
        {
            if (ProjectProperties.Instance.AttachmentNotesDictionary.Count == 0)
            {
                AttachmentNotesStack.Children.Clear();
                AddInstallAddressNote();
            }
            else if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
            {
                // The installation address note is recognised only by its Note being exactly
                // Installation Address, so renaming it causes the next rebuild to add another one.
                bool hasInstallationAddress = false;
                foreach (AttachmentNotes an in ProjectProperties.Instance.AttachmentNotesDictionary.Values)
                {
                    if (an.Note == "Installation Address")
                    {
                        hasInstallationAddress = true;
                        break;
                    }
                }

                AttachmentNotesStack.Children.Clear();
                foreach (AttachmentNotes an in ProjectProperties.Instance.AttachmentNotesDictionary.Values)
                {
                    StackPanel sp = CreateAttachmentNote(an);
                    AttachmentNotesStack.Children.Add(sp);
                    int linenumber = Convert.ToInt32(an.LineNumber);
                    // Entries already tracked for a line are kept, so a rebuild does not replace
                    // them.
                    if (!_NotesDictionary.ContainsKey(linenumber)) _NotesDictionary.Add(linenumber, new AttachmentNoteType() { NoteStack = sp, AttachmentNote = an });
                }
                if (!hasInstallationAddress) AddInstallAddressNote();
            }
        }
        private void AddAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            // adding a note:
            // two cases is there is or is note an existing dictionary
            int maxAttachments = 30;
            int lineNumber = 1;
            if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
            {
                // The next line number is one more than the highest LineNumber in the
                // dictionary; for example, a highest line of 7 gives 8.
                lineNumber = ProjectProperties.Instance.AttachmentNotesDictionary.Values.Max(v => Convert.ToInt32(v.LineNumber)) + 1;
            }
            // Line numbers are never reused. With notes 1 to 30 present and note 5 deleted, the
            // highest number is still 30, so the next would be 31 and the add is refused.
            if (lineNumber <= maxAttachments)
            {
                AttachmentNotes an = new AttachmentNotes() { LineNumber = lineNumber.ToString() };
                Dictionary<int, AttachmentNotes> andickt = ProjectProperties.Instance.AttachmentNotesDictionary;
                andickt.Add(lineNumber, an);
                StackPanel noteStack = CreateAttachmentNote(ProjectProperties.Instance.AttachmentNotesDictionary[lineNumber]);
                _NotesDictionary.Add(lineNumber, new AttachmentNoteType() { NoteStack = noteStack, AttachmentNote = an });
                AttachmentNotesStack.Children.Add(noteStack);
            }
            else
            {
                MessageBox.Show(String.Format("You cannot add more than thirty notes to an AX Export XML file."), "Maximum Note Limit Exceeded",
                                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }
        /// <summary>
        /// After a Yes, clears the panels and both dictionaries together, so they stay in step.
        /// </summary>
        private void ClearAllAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult mbr = MessageBox.Show(String.Format("Are you sure you wish to clear all Attachment Notes?"), "Clear Attachment Notes",
                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.ServiceNotification);
            if (mbr == MessageBoxResult.Yes)
            {
                AttachmentNotesStack.Children.Clear();
                ProjectProperties.Instance.AttachmentNotesDictionary.Clear();
                _NotesDictionary.Clear();
            }
        }
        
        /// <summary>
        /// Rebuilds the account list from every customer with a non-empty name whose group matches
        /// Filter, or all of them for ALL, comparing without regard to case. It selects the entry
        /// whose text matches the previous selection or whose AccountNum equals AccountNumber, and
        /// the last match wins. Each item's Tag holds its AXCustomer.
        /// </summary>
        private void PopulateCustAccounts(string AccountNumber, string Filter)
        {
            string selectedItem = string.Empty;
            // The previous selection's text is read before the items are cleared, so an unchanged
            // choice survives a refilter.
            if (CustAccountCb.SelectedIndex > -1) { selectedItem = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString(); }
            
            int selectedIndex = -1;
            int index = 0;
            CustAccountCb.Items.Clear();
            
            foreach (AXCustomer ax in DesignTabFunctions.AXCustomersDictionary.Values)
            {
                if (ax.Name == string.Empty) continue;
                if (ax.CustGroup.ToUpper() == Filter.ToUpper() || Filter.ToUpper() == "ALL")
                {
                    string selectableItem = string.Format("{0} {1}", ax.AccountNum, ax.Name);
                    CustAccountCb.Items.Add(new ComboBoxItem() { Content = selectableItem, Tag = ax });
                    if (selectableItem == selectedItem || ax.AccountNum == AccountNumber)
                    {
                        selectedIndex = index;
                    }
                    index++;
                }
            }
            CustAccountCb.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Builds the account list the same way but selects by rep abbreviation. PCD switches the
        /// group combo and the local filter to Direct.
        /// </summary>
        private void PopulateCustAccountsbyRepAbbrev(string RepAbbrev, string Filter)
        {
            string selectedItem = string.Empty;
            if (CustAccountCb.SelectedIndex > -1) { selectedItem = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString(); }
            if (RepAbbrev == "PCD")
            {
                CustGroupCb.SelectedIndex = GetSelectedIndexFromTextValue(CustGroupCb, "Direct");
                // This assigns the parameter, which hides the Filter property inside this method,
                // so the property keeps its old value.
                Filter = "Direct";
            }
            int selectedIndex = -1;

            int index = 0;
            CustAccountCb.Items.Clear();

            foreach (AXCustomer ax in DesignTabFunctions.AXCustomersDictionary.Values)
            {
                if (ax.Name == string.Empty) continue;
                // The All test here is case-sensitive, unlike the upper-case comparison in
                // PopulateCustAccounts.
                if (ax.CustGroup.ToUpper() == Filter.ToUpper() || Filter == "All")
                {
                    string selectableItem = string.Format("{0} {1}", ax.AccountNum, ax.Name);
                    CustAccountCb.Items.Add(new ComboBoxItem() { Content = selectableItem, Tag = ax });
                    // Selects the entry whose OurAccountNum equals the rep abbreviation, ignoring
                    // case, or whose text matches the previous selection. The last match wins.
                    if (selectableItem == selectedItem || ax.OurAccountNum.ToUpper() == RepAbbrev.ToUpper())
                    {
                        selectedIndex = index;
                    }
                    index++;
                }
            }
            CustAccountCb.SelectedIndex = selectedIndex;
        }
        
        /// <summary>
        /// Each Show button sets the filter property and rebuilds the list around the stored
        /// account number.
        /// </summary>
        private void ShowConsultantsBtn_Click(object sender, RoutedEventArgs e)
        {
            Filter = "Consultant";
            PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
        }
        
        private void ShowDirectBtn_Click(object sender, RoutedEventArgs e)
        {
            Filter = "Direct";
            PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
        }

        private void ShowAllBtn_Click(object sender, RoutedEventArgs e)
        {
            Filter = "All";
            PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
        }

        /// <summary>
        /// Copies the chosen customer into CustomerData and shows its group. Payment terms,
        /// delivery mode and delivery terms are filled from the customer's defaults only while they
        /// are still unselected, so choices already made are not overwritten.
        /// </summary>
        private void CustAccountCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CustAccountCb.SelectedIndex != -1)
            {
                if ((CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag != null)
                {
                    CustomerData = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag as AXCustomer;
                    CustGroupTb.Text = CustomerData.CustGroup;
                    if (PaymentTermsCb.SelectedIndex == -1 && CustomerData.PaymTermId != String.Empty)
                    {
                        // The index stops at the first item whose text matches without regard to
                        // case, and the resulting index becomes the selection.
                        int index = 0;
                        foreach (var item in PaymentTermsCb.Items)
                        {
                            if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.PaymTermId.ToUpper())
                            {
                                break;
                            }
                            index++;
                        }
                        PaymentTermsCb.SelectedIndex = index;
                    }
                    if (DlvModeCb.SelectedIndex == -1 && CustomerData.DlvMode != String.Empty)
                    {
                        int index = 0;
                        foreach (var item in DlvModeCb.Items)
                        {
                            if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvMode.ToUpper())
                            {
                                break;
                            }
                            index++;
                        }
                        DlvModeCb.SelectedIndex = index;
                    }
                    if (DlvTermCb.SelectedIndex == -1 && CustomerData.DlvTerm != String.Empty)
                    {
                        int index = 0;
                        foreach (var item in DlvTermCb.Items)
                        {
                            if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvTerm.ToUpper())
                            {
                                break;
                            }
                            index++;
                        }
                        DlvTermCb.SelectedIndex = index;
                    }
                }
            }
        }
        /// <summary>
        /// Adds an External note titled Installation Address, but only when both the install street
        /// and the city-state-zip are set. Its memo holds the location name, street and
        /// city-state-zip on three lines, and its Reference is the purchase ID. It uses the same
        /// next-number rule and limit of 30 as the Add button.
        /// </summary>
        private void AddInstallAddressNote()
        {
            if (ProjectProperties.Instance.InstallStreetAddress != string.Empty && ProjectProperties.Instance.InstallCityStateZip != string.Empty)
            {
                int maxAttachments = 30;
                int lineNumber = 1;
                if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
                {
                    lineNumber = ProjectProperties.Instance.AttachmentNotesDictionary.Values.Max(v => Convert.ToInt32(v.LineNumber)) + 1;
                }
                if (lineNumber <= maxAttachments)
                {
                    AttachmentNotes an = new AttachmentNotes()
                    { LineNumber = lineNumber.ToString(), Note = "Installation Address", NoteType = "External", Reference = ProjectProperties.Instance.PurchaseID, Memo = string.Format("{0}\n{1}\n{2}", ProjectProperties.Instance.InstallLocationName, ProjectProperties.Instance.InstallStreetAddress, ProjectProperties.Instance.InstallCityStateZip) };
                    Dictionary<int, AttachmentNotes> andickt = ProjectProperties.Instance.AttachmentNotesDictionary;
                    andickt.Add(lineNumber, an);
                    StackPanel noteStack = CreateAttachmentNote(ProjectProperties.Instance.AttachmentNotesDictionary[lineNumber]);
                    _NotesDictionary.Add(lineNumber, new AttachmentNoteType() { NoteStack = noteStack, AttachmentNote = an });
                    AttachmentNotesStack.Children.Add(noteStack);
                }
                else
                {
                    MessageBox.Show(String.Format("You cannot add more than thirty notes to an AX Export XML file."), "Maximum Note Limit Exceeded",
                                        MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                }
            }
        }
        /// <summary>
        /// Lets the user add the installation address note by hand, under the same conditions.
        /// </summary>
        private void AddInstallAddressNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            AddInstallAddressNote();
        }

        /// <summary>
        /// Refreshes the field outlines without applying or exporting anything.
        /// </summary>
        private void ValidateBtn_Click(object sender, RoutedEventArgs e)
        {
            ValidateData();
        }

        /// <summary>
        /// Hides the typed name fields and shows a combo of designer names in their place. Each
        /// click adds another row to SalesTakerComboBoxStack, which is cleared when a name is
        /// chosen.
        /// </summary>
        private void SalesTakerChoiceBtn_Click(object sender, RoutedEventArgs e)
        {
            SalesTakerFirstNameStack.Visibility = Visibility.Hidden;
            SalesTakerLastNameStack.Visibility = Visibility.Hidden;

            StackPanel sp1 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };

            Label designerlabel = new Label()
            {
                Content = "Designers",
                FontWeight = FontWeights.Bold,
                Width = 170,
                Height = 26,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            sp1.Children.Add(designerlabel);

            Border dc_Border = new Border() { BorderThickness = new Thickness(0), BorderBrush = Brushes.Red };

            ComboBox cb = new ComboBox()
            {
                Width = 150,
                Height = 26,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 31)
            };

            cb.SelectionChanged += DesignersCb_SelectionChanged;

            foreach (string sname in _Designers)
            {
                if (sname == null) continue;
                // Each item's Tag holds the first two space-separated parts, so First Middle Last
                // gives First and Middle, and a single word gives that word and an empty last
                // name.
                List<string> nameParts = sname.Trim().Split(' ').ToList();
                ComboBoxItem cbi = new ComboBoxItem() { Content = sname, Tag = (nameParts.Count > 1) ? new List<string>() { nameParts[0], nameParts[1] } : new List<string>() { nameParts[0], string.Empty } };
                cb.Items.Add(cbi);
            }
            dc_Border.Child = cb;

            sp1.Children.Add(dc_Border);
            SalesTakerComboBoxStack.Children.Add(sp1);
            SalesTakerComboBoxStack.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Writes the chosen designer's first and last name into the sales taker boxes,
        /// revalidates, then removes the combo and shows the name fields again.
        /// </summary>
        private void DesignersCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                if (_Designers.Count > 1) SalesTakerChoiceBtn.Visibility = Visibility.Visible;
                ComboBoxItem cbi = cb.Items[cb.SelectedIndex] as ComboBoxItem;
                if (cbi.Tag is List<string>)
                {
                    List<string> nameList = cbi.Tag as List<string>;
                    SalesTakerFirstNameTb.Text = nameList[0];
                    if (nameList.Count > 1) SalesTakerLastNameTb.Text = nameList[1]; else { SalesTakerLastNameTb.Text = string.Empty; }
                }
                ValidateData();
                SalesTakerComboBoxStack.Children.Clear();
                SalesTakerComboBoxStack.Visibility = Visibility.Hidden;
                SalesTakerFirstNameStack.Visibility = Visibility.Visible;
                SalesTakerLastNameStack.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Re-reads the customer CSV asynchronously, then rebuilds the account list for the chosen
        /// group, with Show All mapped to ALL. The check skips the call when the CustAccountCb
        /// field has not been assigned yet.
        /// </summary>
        private async void CustGroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //repopulate CustAccountCb based on selectionchange only if CustAccount CB is populated at this time.
            if (sender is ComboBox && CustAccountCb != null)
            {
                await DesignTabFunctions.ReadDataIntoAXCustomersDictionaryAsync(PlayDesignerUserExt.CustCSV, PlayDesignerUserExt.ZalviRiaCustSyncPath, PDU.Instance.User_Name);
                ComboBox LineDiscCb = (ComboBox)sender;
                // The selected item's text becomes the filter, so the group names offered by the
                // constructor are the values PopulateCustAccounts compares against.
                string selectedItem = (LineDiscCb.Items[LineDiscCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                if (selectedItem.ToUpper() == "SHOW ALL")
                {
                    Filter = "ALL";
                    PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
                }
                else
                {
                    Filter = selectedItem;
                    PopulateCustAccounts(ProjectProperties.Instance.AccountNum, Filter);
                }
            }
        }
    }
}
