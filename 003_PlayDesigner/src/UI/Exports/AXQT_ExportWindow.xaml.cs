/*
 * Runs a WPF dialog that gathers the quotation fields for the open project and marks every
 * required field that is still empty with a thick border. It fills those fields from an
 * AXQuoteData built from the main window and from the shared customer dictionary. StartUp loads
 * the customers, the group filter and the designer list first, because PopulateFields fills the
 * combo boxes from those lists. ApplyData writes the form back into the ProjectProperties
 * singleton; export, save, freight and preview all call it first, so later steps read current
 * values. Attachment notes are held in two keyed collections, ProjectProperties'
 * AttachmentNotesDictionary and the private _NotesDictionary with its drawn panels, and each add,
 * delete and clear changes both. Freight and the quote preview both walk every design tab, price
 * its structures and parts, and pass the totals to a freight quote or to an Order shown in a quote
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Serialization;
using SQLTables;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Threading;
using PlayDesignerData.COLOR;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for AXQT_ExportWindow.xaml
    /// </summary>
    public partial class AXQT_ExportWindow : Window
    {
        #region Private Members
        /// <summary>
        /// Set at the start of StartUp and used for its tab control and price adjustment. It is
        /// also passed to the quote data, freight, BOM and preview objects. Every method that walks
        /// the design tabs reads it, so it must be assigned before PopulateFields runs.
        /// </summary>
        private MainWindow _MainWindow;
        private bool _CanExport      = false;
        /// <summary>
        /// Customer-group filter for the account list. Its starting value holds only until StartUp
        /// selects "Show All" in the group box, whose handler replaces it with "All".
        /// PopulateComboBox passes it to PopulateCustAccounts each time the account list is
        /// rebuilt.
        /// </summary>
        private string _Filter       = "Consultant";
        private bool _Comments       = false;
        private AXCustomer _CustomerData = new AXCustomer();
        /// <summary>
        /// Keyed by attachment-note LineNumber, the same integers used as keys in
        /// ProjectProperties.Instance.AttachmentNotesDictionary. The same number sits as text in
        /// the Tag of each note's controls, which is how the change handlers find their entry. Each
        /// value pairs the note with the StackPanel drawn for it. Entries are added and removed
        /// together with those in ProjectProperties and with the panels in AttachmentNotesStack.
        /// </summary>
        private Dictionary<int, AttachmentNoteType> _NotesDictionary = new Dictionary<int, AttachmentNoteType>();
        #region Memeber Data
        List<string> _Designers = new List<string>();
        /// <summary>
        /// Filled by StartUp from the database; a null result stops StartUp before any field is
        /// filled. It is the item source for SalesTakerCb, whose items carry each designer object
        /// in their Tag.
        /// </summary>
        List<QuavivanDesigner> _QuavivanDesigners = new List<QuavivanDesigner>();
        /// <summary>
        /// Rebuilt on every StartUp from the main window. PopulateFields copies its values into the
        /// controls, and CalculateFreightBtn_Click reads its CustAccount to decide whether a
        /// freight quote can be asked for.
        /// </summary>
        private AXQuoteData QData;
        #endregion
        /// <summary>
        /// Holds the last order assembled by QuotePreviewBtn_Click; each preview replaces it.
        /// </summary>
        private Order _ExportOrder = new Order();
        /// <summary>
        /// True while QuotePreviewBtn_Click rebuilds the window and shows the quote dialog. While
        /// it is set, CustAccountCb_SelectionChanged never offers to copy customer defaults, so the
        /// rebuild cannot raise that prompt.
        /// </summary>
        private bool ExportBtnPressed = false;
        /// <summary>
        /// Counts account selections that passed without the defaults prompt; the prompt needs it
        /// above zero. QuotePreviewBtn_Click sets it back to 0 before rebuilding the form.
        /// </summary>
        private int CustomerSelectionCount = 0;
        /// <summary>
        /// Raised by one at the end of every CustAccountCb_SelectionChanged call and pulled back to
        /// 1 by a group-filter change. The defaults prompt appears only once it is above 2.
        /// </summary>
        private int _StartupCounter = 0;
        #endregion
        #region Public Members
        public string ErrorMessage { get; set; }
        /// <summary>
        /// The result left behind when the window closes. ExportBtn_Click and QuotePreviewBtn_Click
        /// set it to true after a successful validation; Cancel and Save and Exit set it to false.
        /// </summary>
        public bool CanExport
        {
            get { return _CanExport; }
            set { _CanExport = value; }
        }
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
        /// <summary>
        /// Toggled by CommentsBtn_Click together with the button's caption and background.
        /// </summary>
        public bool Comments
        {
            get { return _Comments; }
            set { _Comments = value; }
        }
        /// <summary>
        /// Set from the Tag of the selected account item. The default-filling handlers read its
        /// payment term, delivery mode and delivery term, and the quote preview builds its
        /// Distributor from it.
        /// </summary>
        public AXCustomer CustomerData
        {
            get { return _CustomerData; }
            set { _CustomerData = value; }
        }
        /*****************************************************************/
        /***************************Contructors***************************/
        /*****************************************************************/
        public AXQT_ExportWindow(MainWindow mw)
        {
            InitializeComponent();
            // StartUp is async void and is not awaited, so the constructor returns at its first
            // await while the customer data loads. Loading the group list, the designers and the
            // fields then continues later on the UI thread.
            StartUp(mw,true);
        }
        #endregion
        /*****************************************************************/
        /******************************Methods****************************/
        /*****************************************************************/
        private async void StartUp(MainWindow mw, bool modifyCustGroup)
        {
            // Any exception is written only to the console, and the window stays open with
            // whatever had been filled by then.
            try
            {
                _MainWindow = mw;
                // Only for the developer user, and only when a sync folder does not exist, the
                // item and customer sync paths are pointed at a SUPPORT\AX folder under local
                // application data. Loading can then go on without the usual folders.
                string LocalAXPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\PlayDesigner\SUPPORT\AX\";
                if (!Directory.Exists(PlayDesignerUserExt.ZalviRiaItemsSyncPath) && PDU.Instance.User_Name == PDU.Instance.DevUser) PlayDesignerUserExt.ZalviRiaItemsSyncPath = LocalAXPath;
                if (!Directory.Exists(PlayDesignerUserExt.ZalviRiaCustSyncPath) && PDU.Instance.User_Name == PDU.Instance.DevUser) PlayDesignerUserExt.ZalviRiaCustSyncPath = LocalAXPath;

                // Only the constructor passes true. The preview rebuild passes false, which skips
                // the only await, so that call runs to its end synchronously before
                // QuotePreviewBtn_Click continues.
                if (modifyCustGroup)
                {
                    // Loads the customer CSV into the shared
                    // DesignTabFunctions.AXCustomersDictionary. Every account lookup and the
                    // account list in this window read from that dictionary.
                    await DesignTabFunctions.ReadDataIntoAXCustomersDictionaryAsync(PlayDesignerUserExt.CustCSV, 
                        PlayDesignerUserExt.ZalviRiaCustSyncPath, PDU.Instance.User_Name);
                    // Groups are taken as text and de-duplicated in the loop below. "Show All" is
                    // always at index 0, and group entries follow in first-seen order.
                    var CustGroupItems = DesignTabFunctions.AXCustomersDictionary.Values.Select(cg => cg.CustGroup.ToString());

                    // Populate the CustGroup combobox
                    CustGroupCb.Items.Clear();
                    int count = 0;
                    var showallitem = new ComboBoxItem() { Content = "Show All" };
                    CustGroupCb.Items.Add(showallitem);
                    count++;
                    int consultantPosition = 0;
                    foreach (var item in CustGroupItems.Distinct())
                    {
                        // Empty groups are skipped, so the box never shows a blank entry.
                        if (item == string.Empty) continue;

                        if (item.ToUpper() == "CONSULTANT") consultantPosition = count;
                        var newitem = new ComboBoxItem() { Content = item };
                        CustGroupCb.Items.Add(newitem);
                        count++;
                    }

                    // Selecting index 0 raises CustGroupCb_SelectionChanged, which sets _Filter to
                    // "All" and rebuilds the account list. As a result, PopulateFields below lists
                    // every customer.
                    CustGroupCb.SelectedIndex = 0;
                }
                // Modify the AttachmentTemplate
                AttachmentsTemplate.Visibility = Visibility.Collapsed;

                // Instantiate the Quote Data class
                // This contains all quotation AX related metadata
                QData = new AXQuoteData(_MainWindow);

                // Designers must be loaded before PopulateFields, because PopulateComboBox fills
                // SalesTakerCb by iterating this list.
                _QuavivanDesigners = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                // Retries once after a delay if the lookup returns null; a second null shows the
                // connection error.
                if (_QuavivanDesigners == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _QuavivanDesigners = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                }
                if (_QuavivanDesigners == null)
                {
                    MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here leaves every field and list unfilled, while the window itself
                    // stays open.
                    return;
                }

                // PopulateFields(false) loads the combo lists from the database and selects the
                // values held in QData. ValidateData then marks whatever is still empty, so the
                // required fields are highlighted as soon as the window opens.
                PopulateFields(false);

                ValidateData();

                return;
            }
            catch (Exception ex) { Console.WriteLine("Error in StartUp:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Returns the account number for a company name. Two fixed names map straight to one fixed
        /// account. Otherwise the first customer whose Name matches, ignoring case, wins. No match,
        /// or an exception such as a null name, gives an empty string, which PopulateFields takes
        /// as the cue to try the abbreviation lookup.
        /// </summary>
        public string GetDistributorFromCompanyName(string companyname)
        {
            string account = string.Empty;
            try
            {
                if (companyname == "Quavivan Systems" || companyname == "Belrerio Craft, Inc.") return "100407";
                foreach (var cust in DesignTabFunctions.AXCustomersDictionary)
                {
                    if (cust.Value.Name.ToUpper() == companyname.ToUpper())
                    {
                        account = cust.Value.AccountNum;
                        break;
                    }
                }
            }
            catch { }
            return account;
        }
        /// <summary>
        /// Works like the name lookup, but compares the abbreviation with each customer's
        /// OurAccountNum, ignoring case. One fixed abbreviation maps directly to the fixed account.
        /// One fixed customer name is skipped, so this path never returns it. No match or an
        /// exception gives an empty string.
        /// </summary>
        public string GetDistributorFromCompanyAbbrev(string companyAbbrev)
        {
            string account = string.Empty;
            try
            {
                if (companyAbbrev == "SOLVALIA") return "100407";
                foreach (var cust in DesignTabFunctions.AXCustomersDictionary)
                {
                    if (cust.Value.Name == "Belrerio Craft, Inc.") continue;
                    else if (cust.Value.OurAccountNum.ToUpper() == companyAbbrev.ToUpper()) // If the company name has a match...
                    {
                        account = cust.Value.AccountNum;
                        break;
                    }
                }
            }
            catch { }
            return account;
        }
        /// <summary>
        /// Searches only customers whose LineDisc is "CONSULTANT" in any case and returns the first
        /// whose Name matches, ignoring case. On no match it returns a new empty AXCustomer rather
        /// than null, so callers test its AccountNum with IsNullOrEmpty. Unlike the two lookups
        /// above, it does not catch exceptions.
        /// </summary>
        public AXCustomer GetAXCustomerFromCompanyName(string companyname)
        {
            AXCustomer axc = new AXCustomer();
            foreach (var cust in DesignTabFunctions.AXCustomersDictionary)
            {
                if (cust.Value.LineDisc.ToUpper() != "CONSULTANT") continue;
                else if (cust.Value.Name.ToUpper() == companyname.ToUpper()) // If the company name has a match...
                {
                    axc = cust.Value;
                    break;
                }
            }
            return axc;
        }
        /// <summary>
        /// Copies QData into the controls. With reset false, each list combo is refilled and set to
        /// QData's value. With reset true, the item lists are kept and only the selection is
        /// cleared; Contract goes to its first item instead, and ValidateData then marks the
        /// cleared ones. Text boxes are refilled from QData in both modes.
        /// </summary>
        private void PopulateFields(bool reset)
        {
            // An exception ends the fill at the point where it happens, leaving later controls as
            // they were, and is only written to the console.
            try
            {
                QuotationIdTb.Text = QData.QuotationId;
                ProjectIdTb.Text = QData.ProjectId;
                ProjectNameTb.Text = QData.ProjectName;
                InvoiceAccountTb.Text = QData.InvoiceAccount;
                InvoiceAccountTb.IsReadOnly = true;
                CurrencyCodeTb.Text = QData.CurrencyCode;
                CurrencyCodeTb.IsReadOnly = true;
                QuotationStatusTb.Text = QData.QuotationStatus;
                QuotationStatusTb.IsReadOnly = true;

                // Project Type
                // Populate the ProjectType combobox
                if (!reset) PopulateComboBox(ProjectTypeCb, QData.ProjectType);
                else ProjectTypeCb.SelectedIndex = -1;

                RequestedRecieptDateTb.Text = QData.RequestedRecieptDate;
                // When QData has no receipt date, today's date is used in short date form.
                if (RequestedRecieptDateTb.Text == string.Empty) RequestedRecieptDateTb.Text = DateTime.Now.ToShortDateString();
                RequestedShipDateTb.Text = QData.RequestedShipDate;
                LanguageIdTb.Text = QData.LanguageId;
                LanguageIdTb.IsReadOnly = true;
                ShippingtoLocationNameTb.Text = QData.ShippingtoLocationName;
                // Cleared here; ShipToAddress_TextChanged rebuilds it from the other ship-to boxes
                // as they change.
                ShipToAddress1Tb.Text = string.Empty;
                // The dealer's own address is used only when QData has no street, zip, city or
                // country and the dealer's company name is found among the consultant customers.
                // Otherwise QData's ship-to values are copied unchanged, even if some of them are
                // empty.
                if (QData.ShipToAddress2 == string.Empty && QData.ShipToZipCode == string.Empty 
                    && QData.ShipToZipCode == string.Empty && QData.ShipToCity == string.Empty 
                    && QData.ShipToCity == string.Empty && QData.ShipToCountry == string.Empty 
                    && !string.IsNullOrEmpty(GetAXCustomerFromCompanyName(DealerInformation.Instance.CompanyName).AccountNum))
                {
                    // attempt to set the values to the user's company address
                    var axcust = GetAXCustomerFromCompanyName(DealerInformation.Instance.CompanyName);
                    ShipToAddress2Tb.Text = $"{axcust.Street}";
                    ShipToZipCodeTb.Text = axcust.ZipCode;
                    ShipToCityTb.Text = axcust.City;
                    ShipToStateTb.Text = axcust.State;
                    ShipToCountryTb.Text = axcust.CountryRegionId;
                }
                else
                {
                    ShipToAddress2Tb.Text = QData.ShipToAddress2;
                    ShipToZipCodeTb.Text = QData.ShipToZipCode;
                    ShipToCityTb.Text = QData.ShipToCity;
                    ShipToStateTb.Text = QData.ShipToState;
                    ShipToCountryTb.Text = QData.ShipToCountry;
                }
                InventSiteIdTb.Text = QData.InventSiteId;
                InventSiteIdTb.IsReadOnly = true;
                InventLocationIdTb.Text = QData.InventLocationId;
                InventLocationIdTb.IsReadOnly = true;
                // SalesOriginId
                if (!reset) PopulateComboBox(SalesOriginIdCb, QData.SalesOriginId);
                else SalesOriginIdCb.SelectedIndex = -1;
                // Contract
                if (!reset) PopulateComboBox(ContractCb, QData.Contract);
                else ContractCb.SelectedIndex = 0;
                // DlvMode
                if (!reset) PopulateComboBox(DlvModeCb, QData.DlvMode);
                else DlvModeCb.SelectedIndex = -1;
                // DlvTerm
                if (!reset) PopulateComboBox(DlvTermCb, QData.DlvTerm);
                else DlvTermCb.SelectedIndex = -1;
                SalesTaxGroupTb.Text = QData.TaxGroup;
                SalesTaxGroupTb.IsReadOnly = true;
                VATNumTb.IsReadOnly = true;
                // PaymentTerms                
                if (!reset) PopulateComboBox(PaymentTermsCb, QData.PaymentTerms);
                else PaymentTermsCb.SelectedIndex = -1;
                // PaymMode
                if (!reset)
                {
                    // An empty payment mode in QData falls back to "CHECK"; that entry is selected
                    // only if the database list contains it.
                    if (QData.PaymMode != string.Empty) PopulateComboBox(PayModeCb, QData.PaymMode);
                    else PopulateComboBox(PayModeCb, "CHECK");
                }
                else PayModeCb.SelectedIndex = -1;

                SalesResponsibleFirstNameTb.Text = QData.SalesResponsibleFirstName;
                SalesResponsibleLastNameTb.Text = QData.SalesResponsibleLastName;
                // SalesTaker
                if (!reset) PopulateComboBox(SalesTakerCb, string.Empty);
                else SalesTakerCb.SelectedIndex = -1;
                // The sales-taker combo was filled with an empty value, so it normally has no
                // selection. These boxes take their names from QData, and choosing a designer
                // later overwrites them through SalesTakerCb_SelectionChanged.
                SalesTakerFirstNameTb.Text = QData.SalesTakerFirstName;
                SalesTakerLastNameTb.Text = QData.SalesTakerLastName;
                FreightTb.Text = QData.Freight.ToString();

                // DistAccount                
                if (!reset)
                {
                    // The name lookup is tried first and the abbreviation lookup second. If both
                    // return empty, PopulateComboBox falls back to
                    // ProjectProperties.Instance.AccountNum.
                    string acct = GetDistributorFromCompanyName(DealerInformation.Instance.CompanyName);
                    if (acct == string.Empty) acct = GetDistributorFromCompanyAbbrev(DealerInformation.Instance.RepAbbrev);
                    PopulateComboBox(CustAccountCb, acct);
                }
                else CustAccountCb.SelectedIndex = -1;

                // Get the sales line count
                int LineCount = 0;
                // Each structure tab counts as one line, however many parts it holds. Every other
                // design tab adds one line per Component2D on its design panel, and tabs that are
                // not DesignTabs are ignored. For example, one structure tab plus a tab with 4
                // parts gives 5.
                foreach (var e in _MainWindow.tabControl.Items)
                {
                    if (e is DesignTab)
                    {
                        DesignTab entry = e as DesignTab;
                        if (entry.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                        {
                            LineCount++;
                            continue;
                        }
                        foreach (var component in entry.DesignPanel.Children)
                        {
                            if (component is Component2D)
                            {
                                LineCount++;
                            }
                        }
                    }
                }
                SalesQuotationLineCountTb.Text = LineCount.ToString();

                // Attachment Notes
                PopulateAttachmentNotes();
            }
            catch (Exception ex) { Console.WriteLine("Error in PopulateFields:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Picks which list to load from the control's Name. Every list is cleared and rebuilt,
        /// then the item equal to value is selected; if several items match, the last one wins.
        /// With no match the selection stays -1, which ValidateData flags. ContractCb is the only
        /// list that falls back to its first entry.
        /// </summary>
        private void PopulateComboBox(ComboBox combobox, string value)
        {
            int count = -1;
            try
            {
                #region Select Based on ComboBox Name
                switch (combobox.Name)
                {
                    #region ----CustAccountCb----
                    case "CustAccountCb":
                        // An empty value means the project's saved account should be kept.
                        PopulateCustAccounts(value == string.Empty ? ProjectProperties.Instance.AccountNum : value , _Filter); 
                        break;
                    #endregion
                    #region ----ProjectTypeCb----
                    case "ProjectTypeCb":
                        // The project-type, delivery and payment lists come from database list
                        // types named here, and each item shows the entry's Type text.
                        var ptList = SQL_Quavivan.GetListTypeFromDatabase("ProjectType");
                        ProjectTypeCb.Items.Clear();
                        int count1 = 0;
                        foreach (var item in ptList)
                        {
                            ProjectTypeCb.Items.Add(new ComboBoxItem() { Content = item.Type });
                            if (item.Type == value) count = count1;
                            count1++;
                        }
                        ProjectTypeCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----SalesOriginIdCb----
                    // Sales origin and contract use fixed lists written in code instead of
                    // database lists.
                    case"SalesOriginIdCb":
                        var OriginIdList = new List<string>() { "Original", "Option", "Revision" };
                        SalesOriginIdCb.Items.Clear();
                        int count2 = 0;
                        foreach (var item in OriginIdList)
                        {
                            SalesOriginIdCb.Items.Add(new ComboBoxItem() { Content = item});
                            if (item == value) count = count2;
                            count2++;
                        }
                        SalesOriginIdCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----ContractCb----
                    case "ContractCb":
                        var ConList = new List<string>() { "None", "GSA", "National IPA", "AEPA"};
                        ContractCb.Items.Clear();
                        int count3 = 0;
                        foreach (var item in ConList)
                        {
                            ContractCb.Items.Add(new ComboBoxItem() { Content = item});
                            if (item == value) count = count3;
                            count3++;
                        }
                        // For example, "GSA" selects index 1, while an empty or unknown value
                        // selects "None" at index 0. A populate therefore never leaves this combo
                        // empty.
                        ContractCb.SelectedIndex = count != -1 ? count : 0;
                        break;
                    #endregion
                    #region ----DlvModeCb----
                    case "DlvModeCb":
                        var DlvModeList = SQL_Quavivan.GetListTypeFromDatabase("AX.DlvMode");
                        DlvModeCb.Items.Clear();
                        int count4 = 0;
                        foreach (var item in DlvModeList)
                        {
                            DlvModeCb.Items.Add(new ComboBoxItem() { Content = item.Type });
                            if (item.Type == value) count = count4;
                            count4++;
                        }
                        DlvModeCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----DlvTermCb----
                    case "DlvTermCb":
                        var DlvTermList = SQL_Quavivan.GetListTypeFromDatabase("AX.DlvTerm");
                        DlvTermCb.Items.Clear();
                        int count5 = 0;
                        foreach (var item in DlvTermList)
                        {
                            DlvTermCb.Items.Add(new ComboBoxItem() { Content =  item.Type });
                            if (item.Type == value) count = count5;
                            count5++;
                        }
                        DlvTermCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----PaymentTermsCb----
                    case "PaymentTermsCb":
                        var PTList = SQL_Quavivan.GetListTypeFromDatabase("AX.PaymentTerms");
                        PaymentTermsCb.Items.Clear();
                        int count6 = 0;
                        foreach (var item in PTList)
                        {
                            PaymentTermsCb.Items.Add(new ComboBoxItem() { Content = item.Type });
                            if (item.Type == value) count = count6;
                            count6++;
                        }
                        PaymentTermsCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----PayModeCb----
                    case "PayModeCb":
                        var PayModeList = SQL_Quavivan.GetListTypeFromDatabase("AX.PaymMode");
                        PayModeCb.Items.Clear();
                        int count7 = 0;
                        foreach (var item in PayModeList)
                        {
                            PayModeCb.Items.Add(new ComboBoxItem() { Content = item.Type });
                            if (item.Type == value) count = count7;
                            count7++;
                        }
                        PayModeCb.SelectedIndex = count;
                        break;
                    #endregion
                    #region ----SalesTakerCb----
                    case"SalesTakerCb":
                        SalesTakerCb.Items.Clear();
                        int count8 = 0;
                        // Designers are matched on Initials, but each item shows "First Last". The
                        // designer object is kept in Tag for SalesTakerCb_SelectionChanged.
                        foreach (var item in _QuavivanDesigners)
                        {
                            SalesTakerCb.Items.Add(new ComboBoxItem() { Content = $"{item.FirstName} {item.LastName}", Tag = item });
                            if (item.Initials == value) count = count8;
                            count8++;
                        }
                        SalesTakerCb.SelectedIndex = count;
                        break;
                        #endregion
                }
                #endregion
            }
            catch (Exception ex) { Console.WriteLine("Error in PopulateComboBox:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Rebuilds the account list under the filter while trying to keep the current choice. The
        /// selected item's text is read before Clear. After the rebuild, an item is selected if its
        /// text equals that text or its account equals AccountNumber, with the last match winning.
        /// "All" lists every customer; any other filter keeps only customers whose CustGroup equals
        /// it exactly. With no match the selection is -1.
        /// </summary>
        private void PopulateCustAccounts(string AccountNumber, string Filter)
        {
            try
            {
                string SelAccount = string.Empty;
                if (CustAccountCb.SelectedIndex > -1)
                {
                    SelAccount = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                }

                var item = string.Empty;
                int NewIndex = -1;
                int count = 0;

                CustAccountCb.Items.Clear();
                // Populate the DistAccount combobox
                foreach (var cust in DesignTabFunctions.AXCustomersDictionary.Values)
                {
                    // filter based on the cust group
                    if (cust.CustGroup == Filter || Filter == "All")
                    {
                        // Item text is "AccountNum Name". ApplyData takes its first six characters
                        // as the account, and PopulateShipToDefaultsBtn_Click takes everything
                        // from the eighth character on as the name. For example, "123456 Sample
                        // Parks" gives "123456" and "Sample Parks".
                        item = string.Format("{0} {1}", cust.AccountNum, cust.Name);
                        // Tag holds the customer object, which CustAccountCb_SelectionChanged and
                        // QuotePreviewBtn_Click read back.
                        CustAccountCb.Items.Add(new ComboBoxItem() { Content = item, Tag = cust});
                        if (item == SelAccount || cust.AccountNum == AccountNumber) // if the item matches the current (previously selected) one...
                        {
                            NewIndex = count; // ...set the NewIndex to count...
                        }
                        count++;
                    }
                }
                CustAccountCb.SelectedIndex = NewIndex;// ...then set the SelectedIndex to the new index.
            }
            catch(Exception ex) { Console.WriteLine("Error in PopulateCustAccounts:\n{0}", ex.Message); }
        }
        #region Other Methods
        /// <summary>
        /// On a valid form, writes the fields into ProjectProperties and sets CanExport before
        /// Close, so the result can still be read after the window is gone. On an invalid form, the
        /// window stays open with the missing fields marked by ValidateData.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateData())
            {
                // Clear all border emphasis
                ClearBorders();
                ApplyData(true);
                CanExport = true;
                this.Close();
                return;
            }
            else
            {
                MessageBox.Show("Cannot export because some fields are not filled out.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                return;
            }
        }
        /// <summary>
        /// Sets every emphasis border to zero thickness. ValidateData calls it first, so only the
        /// fields still missing end up highlighted.
        /// </summary>
        private void ClearBorders()
        {
            try
            {
                CustAccountCbBorder.BorderThickness = new Thickness(0);
                ProjectIdTbBorder.BorderThickness = new Thickness(0);
                ProjectNameTbBorder.BorderThickness = new Thickness(0);
                RequestedRecieptDateTbBorder.BorderThickness = new Thickness(0);
                RequestedShipDateTbBorder.BorderThickness = new Thickness(0);
                ShipToAddress2TbBorder.BorderThickness = new Thickness(0);
                ShipToCityTbBorder.BorderThickness = new Thickness(0);
                ShipToStateTbBorder.BorderThickness = new Thickness(0);
                ShipToZipCodeTbBorder.BorderThickness = new Thickness(0);
                ShipToCountryTbBorder.BorderThickness = new Thickness(0);
                SalesResponsibleFirstNameTbBorder.BorderThickness = new Thickness(0);
                SalesResponsibleLastNameTbBorder.BorderThickness = new Thickness(0);
                SalesTakerFirstNameTbBorder.BorderThickness = new Thickness(0);
                SalesTakerLastNameTbBorder.BorderThickness = new Thickness(0);
                ProjectTypeCbBorder.BorderThickness = new Thickness(0);
                SalesOriginIdCbBorder.BorderThickness = new Thickness(0);
                ContractCbBorder.BorderThickness = new Thickness(0);
                DlvModeCbBorder.BorderThickness = new Thickness(0);
                DlvTermCbBorder.BorderThickness = new Thickness(0);
                PaymentTermsCbBorder.BorderThickness = new Thickness(0);
                PayModeCbBorder.BorderThickness = new Thickness(0);
                FreightTbBorder.BorderThickness = new Thickness(0);
            }
            catch (Exception ex) { Console.WriteLine("Error in ClearBorders:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Every listed text box must be non-empty and every listed combo must have a selection.
        /// Each failing control gets its matching Border set to 2, chosen by Name. A control added
        /// to a checklist without a matching case counts as invalid but shows no highlight. Only
        /// borders change. Returns true only when both invalid lists are empty, and false if
        /// anything throws.
        /// </summary>
        private bool ValidateData()
        {
            try
            {
                // If any of these fields are empty,... 
                List<TextBox> tbxChecklist = new List<TextBox>()
                {
                    ProjectIdTb, // Required...
                    ProjectNameTb, // Required...
                    RequestedRecieptDateTb, // Required...
                    RequestedShipDateTb, // Required...
                    ShipToAddress2Tb, // Required...
                    ShipToZipCodeTb, // Required...
                    ShipToCityTb, // Required...
                    ShipToStateTb, // Required...
                    ShipToCountryTb, // Required...
                    SalesResponsibleFirstNameTb, // Required...
                    SalesResponsibleLastNameTb, // Required...
                    SalesTakerFirstNameTb, // Required...
                    SalesTakerLastNameTb, // Required...
                    FreightTb
                };

                // If any of the comboboxes are empty
                List<ComboBox> cbxChecklist = new List<ComboBox>()
                {
                    CustAccountCb, // Required...
                    ProjectTypeCb, // Required...
                    SalesOriginIdCb, // Required...
                    ContractCb, // Required...
                    DlvModeCb, // Required...
                    DlvTermCb, // Required...
                    PaymentTermsCb, // Required...
                    PayModeCb // Required...
                };

                List<TextBox> tbxInvalids = new List<TextBox>();
                foreach (var tbx in tbxChecklist)
                {
                    // Only an exactly empty Text fails; text made of spaces counts as filled.
                    if (tbx.Text == string.Empty) 
                        tbxInvalids.Add(tbx);
                    
                }
                List<ComboBox> cbxInvalids = new List<ComboBox>();
                foreach (var cbx in cbxChecklist)
                {
                    // -1 is the only unselected state checked, so a selected item with blank
                    // content passes.
                    if (cbx.SelectedIndex == -1) 
                        cbxInvalids.Add(cbx); 
                }

                // Clear the borders
                ClearBorders();
                foreach (var tbx in tbxInvalids)
                {
                    switch (tbx.Name)
                    {
                        case "ProjectIdTb": ProjectIdTbBorder.BorderThickness = new Thickness(2); break;
                        case "ProjectNameTb": ProjectNameTbBorder.BorderThickness = new Thickness(2); break;
                        case "RequestedRecieptDateTb": RequestedRecieptDateTbBorder.BorderThickness = new Thickness(2); ; break;
                        case "RequestedShipDateTb": RequestedShipDateTbBorder.BorderThickness = new Thickness(2); break;
                        case "ShipToAddress2Tb": ShipToAddress2TbBorder.BorderThickness = new Thickness(2); break;
                        case "ShipToCityTb": ShipToCityTbBorder.BorderThickness = new Thickness(2); break;
                        case "ShipToStateTb": ShipToStateTbBorder.BorderThickness = new Thickness(2); break;
                        case "ShipToZipCodeTb": ShipToZipCodeTbBorder.BorderThickness = new Thickness(2); break;
                        case "ShipToCountryTb": ShipToCountryTbBorder.BorderThickness = new Thickness(2); break;
                        case "SalesResponsibleFirstNameTb": SalesResponsibleFirstNameTbBorder.BorderThickness = new Thickness(2); break;
                        case "SalesResponsibleLastNameTb": SalesResponsibleLastNameTbBorder.BorderThickness = new Thickness(2); break;
                        case "SalesTakerFirstNameTb": SalesTakerFirstNameTbBorder.BorderThickness = new Thickness(2); break;
                        case "SalesTakerLastNameTb": SalesTakerLastNameTbBorder.BorderThickness = new Thickness(2); break;
                        case "FreightTb": FreightTbBorder.BorderThickness = new Thickness(2); break;
                        default:
                            break;
                    }
                }
                foreach (var cbx in cbxInvalids)
                {
                    switch (cbx.Name)
                    {
                        case "CustAccountCb": CustAccountCbBorder.BorderThickness = new Thickness(2); break;
                        case "ProjectTypeCb": ProjectTypeCbBorder.BorderThickness = new Thickness(2); break;
                        case "SalesOriginIdCb": SalesOriginIdCbBorder.BorderThickness = new Thickness(2); break;
                        case "ContractCb": ContractCbBorder.BorderThickness = new Thickness(2); break;
                        case "DlvModeCb": DlvModeCbBorder.BorderThickness = new Thickness(2); break;
                        case "DlvTermCb": DlvTermCbBorder.BorderThickness = new Thickness(2); break;
                        case "PaymentTermsCb": PaymentTermsCbBorder.BorderThickness = new Thickness(2); break;
                        case "PayModeCb": PayModeCbBorder.BorderThickness = new Thickness(2); break;
                        default:
                            break;
                    }
                }
                //...then return false.
                if (tbxInvalids.Count == 0 && cbxInvalids.Count == 0) return true;
                return false;
            }
            catch (Exception ex) { Console.WriteLine("Error in ClearBorders:\n{0}", ex.Message); return false; }
        }
        /// <summary>
        /// Closes without writing anything to ProjectProperties.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CanExport = false;
            this.Close();
        }
        /// <summary>
        /// Borders are cleared before the question. Answering No keeps every field, and
        /// ValidateData then marks whatever is empty in either case.
        /// </summary>
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ClearBorders();
            MessageBoxResult result = MessageBox.Show(
                string.Format("Are you sure you wish to reset all fields to their original values and reset comboboxes?"), 
                "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, 
                MessageBoxOptions.ServiceNotification);

            if (result == MessageBoxResult.Yes)
            {
                PopulateFields(true);
            }

            ValidateData();
        }
        #endregion
        /// <summary>
        /// First compares the form with ProjectProperties, then writes every field back, then saves
        /// the attachment notes. The comparison only decides whether the reminder appears; the
        /// writes happen regardless. A combo value is written only when a ComboBoxItem is selected,
        /// so an empty combo keeps the stored value.
        /// </summary>
        private void ApplyData(bool showmessage)
        {
            ValidateData(); // This makes sure the comboboxes are set before applying the changes

            // To see if anything changed, we need to compare to the original ProjectProperties data.
            bool changed = false;
            // The account comparison uses the first six characters of the item text, the same
            // slice written below, so an unchanged selection does not count as a change.
            if(ProjectProperties.Instance.ProjectNumber != ProjectIdTb.Text ||
            ProjectProperties.Instance.ProjectName != ProjectNameTb.Text ||
            (ProjectTypeCb.SelectedIndex != -1 && ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] is ComboBoxItem && (ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.ProjectType) ||
            (CustAccountCb.SelectedIndex != -1 && CustAccountCb.Items[CustAccountCb.SelectedIndex] is ComboBoxItem && (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString().Substring(0, 6) != ProjectProperties.Instance.AccountNum) ||
            (SalesOriginIdCb.SelectedIndex != -1 && SalesOriginIdCb.Items[SalesOriginIdCb.SelectedIndex] is ComboBoxItem && (SalesOriginIdCb.Items[SalesOriginIdCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.SalesOriginId) ||
            (ContractCb.SelectedIndex != -1 && ContractCb.Items[ContractCb.SelectedIndex] is ComboBoxItem && (ContractCb.Items[ContractCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.Contract) ||
            (DlvModeCb.SelectedIndex != -1 && DlvModeCb.Items[DlvModeCb.SelectedIndex] is ComboBoxItem && (DlvModeCb.Items[DlvModeCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.DlvMode) ||
            (DlvTermCb.SelectedIndex != -1 && DlvTermCb.Items[DlvTermCb.SelectedIndex] is ComboBoxItem && (DlvTermCb.Items[DlvTermCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.DlvTerm) ||
            (PaymentTermsCb.SelectedIndex != -1 && PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] is ComboBoxItem && (PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.PaymentTerms) ||
            (PayModeCb.SelectedIndex != -1 && PayModeCb.Items[PayModeCb.SelectedIndex] is ComboBoxItem && (PayModeCb.Items[PayModeCb.SelectedIndex] as ComboBoxItem).Content.ToString() != ProjectProperties.Instance.PayMode) ||
            ProjectProperties.Instance.SalesResponsibleFirstName != SalesResponsibleFirstNameTb.Text ||
            ProjectProperties.Instance.SalesResponsibleLastName != SalesResponsibleLastNameTb.Text ||
            ProjectProperties.Instance.SalesTakerFirstName != SalesTakerFirstNameTb.Text ||
            ProjectProperties.Instance.SalesTakerLastName != SalesTakerLastNameTb.Text ||
            ProjectProperties.Instance.Freight != FreightTb.Text ||
            ProjectProperties.Instance.RequestedShipDate != RequestedShipDateTb.Text ||
            ProjectProperties.Instance.RequestedRecieptDate != RequestedRecieptDateTb.Text ||
            ProjectProperties.Instance.DeliveryStreetAddress != ShipToAddress2Tb.Text ||
            ProjectProperties.Instance.DeliveryCity != ShipToCityTb.Text ||
            ProjectProperties.Instance.DeliveryState != ShipToStateTb.Text ||
            ProjectProperties.Instance.DeliveryZip != ShipToZipCodeTb.Text ||
            ProjectProperties.Instance.DeliveryCountry != ShipToCountryTb.Text ||
            ProjectProperties.Instance.ProjectNotes != AAttachmentNotesTb.Text)
            { changed = true; }

            // Here we need to apply changes to the ProjectProperties.
            ProjectProperties.Instance.ProjectNumber = ProjectIdTb.Text;
            ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;

            if (ProjectTypeCb.SelectedIndex != -1 && ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.ProjectType = (ProjectTypeCb.Items[ProjectTypeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (CustAccountCb.SelectedIndex != -1 && CustAccountCb.Items[CustAccountCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.AccountNum = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Content.ToString().Substring(0, 6);
            }
            if (SalesOriginIdCb.SelectedIndex != -1 && SalesOriginIdCb.Items[SalesOriginIdCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.SalesOriginId = (SalesOriginIdCb.Items[SalesOriginIdCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (ContractCb.SelectedIndex != -1 && ContractCb.Items[ContractCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.Contract = (ContractCb.Items[ContractCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (DlvModeCb.SelectedIndex != -1 && DlvModeCb.Items[DlvModeCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.DlvMode = (DlvModeCb.Items[DlvModeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (DlvTermCb.SelectedIndex != -1 && DlvTermCb.Items[DlvTermCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.DlvTerm = (DlvTermCb.Items[DlvTermCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (PaymentTermsCb.SelectedIndex != -1 && PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.PaymentTerms = (PaymentTermsCb.Items[PaymentTermsCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }
            if (PayModeCb.SelectedIndex != -1 && PayModeCb.Items[PayModeCb.SelectedIndex] is ComboBoxItem)
            {
                ProjectProperties.Instance.PayMode = (PayModeCb.Items[PayModeCb.SelectedIndex] as ComboBoxItem).Content.ToString();
            }

            ProjectProperties.Instance.SalesResponsibleFirstName = SalesResponsibleFirstNameTb.Text;
            ProjectProperties.Instance.SalesResponsibleLastName = SalesResponsibleLastNameTb.Text;
            ProjectProperties.Instance.SalesTakerFirstName = SalesTakerFirstNameTb.Text;
            ProjectProperties.Instance.SalesTakerLastName = SalesTakerLastNameTb.Text;
            ProjectProperties.Instance.RequestedShipDate = RequestedShipDateTb.Text;
            ProjectProperties.Instance.RequestedRecieptDate = RequestedRecieptDateTb.Text;
            ProjectProperties.Instance.DeliveryLocationName = ShippingtoLocationNameTb.Text;
            ProjectProperties.Instance.DeliveryStreetAddress = ShipToAddress2Tb.Text;
            ProjectProperties.Instance.DeliveryCity = ShipToCityTb.Text;
            ProjectProperties.Instance.DeliveryState = ShipToStateTb.Text;
            ProjectProperties.Instance.DeliveryZip = ShipToZipCodeTb.Text;
            ProjectProperties.Instance.DeliveryCountry = ShipToCountryTb.Text;
            // The delivery contact is the sales-responsible first and last names joined with a
            // single space.
            ProjectProperties.Instance.DeliveryContact = $"{SalesResponsibleFirstNameTb.Text} {SalesResponsibleLastNameTb.Text}";
            ProjectProperties.Instance.ProjectNotes = AAttachmentNotesTb.Text;
            ProjectProperties.Instance.Freight = FreightTb.Text;

            // Here we need to save the notes to the ProjectProperties
            SaveAttachmentNotesToProjectProperties();

            // The reminder shows only when showmessage is true. The freight calculation and Save
            // and Exit pass false.
            if (changed && showmessage)
            {
                MessageBox.Show("Some Project Properties were modifed. Please remember to save the KCD in order to record these changes.",
                    "Project Properties Changed", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
            return;
        }
        /// <summary>
        /// Writes the form and shows the reminder if anything changed; the window stays open.
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyData(true);
        }
        /// <summary>
        /// The button's caption is its state. "Comments Off" switches to on with a light green
        /// background; any other caption switches to off with light gray.
        /// </summary>
        private void CommentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                var btn = sender as Button;
                if (btn.Content.ToString() == "Comments Off")
                {
                    btn.Background = Brushes.LightGreen;
                    btn.Content = "Comments On";
                    Comments = true;
                }
                else
                {
                    btn.Background = Brushes.LightGray;
                    btn.Content = "Comments Off";
                    Comments = false;
                }
            }
        }
        #region Filter Methods
        /// <summary>
        /// Collects the color prefixes found in the mesh names of a 3D component.
        /// </summary>
        /// <param name="component3D"></param>
        /// <returns>The list of prefixes</returns>
        public static List<string> GetPrefixListForComponent(Component3D component3D)
        {
            List<string> prefixList = new List<string>();
            try
            {
                // Each Geometry entry's value is turned into text and asked for a color prefix,
                // and entries without one are skipped. A null component3D throws inside the try
                // and yields an empty list, which callers price as a plain product.
                foreach (var item in component3D.Geometry)
                {
                    string meshpath = item.Value.ToString();
                    if (ColorManager.Instance.GetPrefixFromMeshName(meshpath) == null) continue;
                    prefixList.Add(ColorManager.Instance.GetPrefixFromMeshName(meshpath));
                }
            }
            catch (Exception ex) { Console.WriteLine("Error in GetPrefixListForComponent:\n{0}", ex.Message); }
            return prefixList;
        }
        /// <summary>
        /// Finds the 2D component with the given ID in the design screen of a tab.
        /// </summary>
        /// <param name="dt">DesignTab</param>
        /// <param name="id">Guid</param>
        /// <returns>Component2D or null</returns>
        public static Component2D GetComponent2DFromID(DesignTab dt ,Guid id)
        {
            try
            {
                if (dt != null)
                {
                    if (dt.DesignPanel.Children.Count > 0)
                    {
                        // DefaultIfEmpty yields a single null when nothing matches, so First()
                        // returns null instead of throwing, and the method falls through to its
                        // final return. If several components share the ID, the first in panel
                        // order is returned.
                        var components = (from comp in dt.DesignPanel.Children.Cast<UIElement>()
                                          where comp is Component2D && (comp as Component2D).ID == id
                                          select (comp as Component2D)).DefaultIfEmpty();

                        if (components.First() != null)
                        {
                            return components.First();
                        }
                    }
                }
            }
            catch {}
            return null;
        }
        public static Component3D GetComponent3DFromID(DesignTab dt, Guid id)
        {
            try
            {
                // Same search over the 3D viewport's children. There is no null check on dt here;
                // a null tab throws inside the try and the method returns null.
                if (dt._quavivanViewport3D.Children.Count > 0)
                {
                    var components = (from comp in dt._quavivanViewport3D.Children
                                      where comp is Component3D && (comp as Component3D).ID == id
                                      select (comp as Component3D)).DefaultIfEmpty();

                    if (components.First() != null)
                    {
                        return components.First();
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion
        /// <summary>
        /// Writes the form to ProjectProperties, prices every design tab, asks FreightQuote for
        /// freight on the total, puts the result in FreightTb, then writes the form again so the
        /// freight is stored. When QData has no customer account it only beeps.
        /// </summary>
        private void CalculateFreightBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Update the project properties with the latest information
                ApplyData(false);

                if (QData.CustAccount != string.Empty)
                {
                    // Get the total spf price
                    double TotalSPFPrice = 0;
                    double TotalProductPrice = 0;
                    double TotalPCPMPrice = 0;
                    // Save each component in the quote separately.
                    List<Component2D> spfComponents = new List<Component2D>();
                    List<Component2D> productComponents = new List<Component2D>();
                    List<Component2D> pcmComponents = new List<Component2D>();

                    foreach (TabItem entry in _MainWindow.tabControl.Items)
                    {
                        if (entry is DesignTab)
                        {
                            DesignTab dt = entry as DesignTab;
                            // Update the hidden status of all the spf structures in this tab
                            if (!dt.CleanFunctionsEnabled)
                            {
                                DesignTabFunctions.CleanupOrphanPostCaps(dt, false, true, true);
                                DesignTabFunctions.DeleteOrphanedPosts(dt, false);
                                DesignTabFunctions.DeleteOrphanedAttachments(dt, false);
                            }
                            var expanders = dt.GetActiveColorExpanders(false);
                            // A tab is skipped entirely when any active color expander's header is
                            // listed in its MissingPrefixes, so its parts add nothing to the
                            // total.
                            bool Continue = false;
                            foreach (var expander in expanders)
                            {
                                var expanderPrefix = expander.Header.ToString();
                                if (dt.MissingPrefixes.ContainsKey(expanderPrefix))
                                { Continue = true; break; }
                            }
                            if (!Continue)
                            {
                                // A structure tab adds its own Price once, without the main
                                // window's price adjustment, and its panel is not walked.
                                if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                {
                                    // Structures are calculated from the KCD
                                    TotalSPFPrice += dt.Price;
                                    continue;
                                }
                                foreach (var c in dt.DesignPanel.Children)
                                {
                                    if (c is Component2D)
                                    {
                                        Component2D component = c as Component2D;
                                        var component3D = GetComponent3DFromID(dt, component.ID);
                                        // Parts with no color prefix count as products; parts with
                                        // a prefix count toward the structure total. Each adds
                                        // (QtyOverride + 1) × part price × PriceAdjustment. For
                                        // example, QtyOverride 1, price 200 and adjustment 0.9
                                        // give 2 × 200 × 0.9 = 360.
                                        if (GetPrefixListForComponent(component3D).Count == 0)
                                        {
                                            TotalProductPrice += ((component.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, component)) * _MainWindow.PriceAdjustment;
                                            productComponents.Add(component);
                                        }
                                        else if (component.PartNumber.Substring(0, 2) == "S-" || GetPrefixListForComponent(component3D).Count > 0)
                                        {
                                            TotalSPFPrice += ((component.QtyOverride + 1) * DesignTabFunctions.GetPriceForPart(dt, component)) * _MainWindow.PriceAdjustment;
                                            spfComponents.Add(component);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // This sum is the amount passed to FreightQuote.
                    var totalPrice = TotalSPFPrice + TotalPCPMPrice + TotalProductPrice;
                    // Need to Calculate Freight
                    string repAbbrev = "";
                    // CustAccount
                    string custAccount = QData.CustAccount;
                    // get AX Freight 
                    string shipState = ShipToStateTb.Text;

                    // repAbbrev is empty here, so the request depends on custAccount, and a zero
                    // total makes no request at all.
                    if (totalPrice > 0 && (repAbbrev != string.Empty || custAccount != string.Empty))
                    {
                        FreightQuote fq = new FreightQuote(_MainWindow, totalPrice, 0, repAbbrev, custAccount, shipState);
                        // A plain number is shown unchanged, with a currency version kept in Tag.
                        // Text containing "$" is kept in Tag and shown without "$" and commas, so
                        // "$1,250.00" becomes "1250.00". Any result containing "Call", or an empty
                        // result, ends as "Call".
                        FreightTb.Tag = !fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty
                            ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Result)) : fq.Result.Contains("$") ? fq.Result : "Call";
                        FreightTb.Text = !fq.Result.Contains("$") && !fq.Result.Contains("Call") && fq.Result != string.Empty
                           ? fq.Result : fq.Result.Contains("$") ? fq.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "";
                        if (FreightTb.Text == string.Empty ) FreightTb.Text = "Call";
                        // The tooltip lays out the figure as retail total, freight group, group
                        // amount and final freight. It is built only when a group came back and
                        // the box holds a number.
                        if (fq.Group != string.Empty && FreightTb.Text != string.Empty && FreightTb.Text != "Call")
                        {
                            string amount = !fq.Amount.Contains("$") && !fq.Amount.Contains("---") 
                                ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;
                            FreightTb.ToolTip = $"Retail Total: {StringHelper.Numbers.ConvertToCurrencyText(fq.RetailTotal)} - {fq.Group} [{amount}] > {StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(FreightTb.Text))}";
                        }
                        // The box is set to 0 so it always holds a number, and the tooltip keeps
                        // "Call" as the only sign that no figure came back.
                        if(FreightTb.Text == "Call")
                        {
                            FreightTb.Text = "0";
                            FreightTb.ToolTip = "Call";
                        }
                        // Apply the data
                        ApplyData(false);
                    }
                }
                else System.Console.Beep();
            }
            catch (Exception ex) { Console.WriteLine("Error in CalculateFreightBtn_Click:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Builds the one-line summary "street city, state zip". For example, "1 Main St",
        /// "Springfield", "IL" and "62701" give "1 Main St Springfield, IL 62701". Empty parts
        /// leave their spaces and comma in place.
        /// </summary>
        private void ShipToAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ShipToAddress1Tb.Text = $"{ShipToAddress2Tb.Text} {ShipToCityTb.Text}, {ShipToStateTb.Text} {ShipToZipCodeTb.Text}";
            }
            catch { }
        }
        #region Attachment Notes Methods
        /// <summary>
        /// Builds one note's panel. The header row holds the read-only LineNumber, the
        /// Internal/External combo and a delete button; the second row holds the note title; below
        /// them is a memo box. The combo and both text boxes carry the LineNumber in Tag so their
        /// handlers can find the note in _NotesDictionary. On an exception the partly built panel
        /// is still returned.
        /// </summary>
        private StackPanel CreateAttachmentNote(AttachmentNotes AN)
        {

            // Make a new SP for this component
            StackPanel topsp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 3, 0, 0),
            };
            try
            {
                // The order of these stackpanels is important
                StackPanel sp1 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Height = 34,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = ColorHelper.GetBrushFromHexString("#FFAFDAE3")
                };

                Label LineNumber_Label1 = new Label()
                {
                    Content = "LineNumber",
                    FontWeight = FontWeights.Bold,
                    Width = 165,
                    Height = 26,
                    Margin = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                sp1.Children.Add(LineNumber_Label1);

                #region Attachment Textbox

                TextBox Name_Tb1 = new TextBox()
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
                    IsReadOnly = true,
                };
                sp1.Children.Add(Name_Tb1);

                #endregion
                #region AAttachmentNoteRestrictionCb

                // The combo starts on "Internal"; a NoteType other than the two listed leaves that
                // default in the control without changing the note.
                ComboBox LineNumber_Tb1 = new ComboBox()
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
                    Tag = AN.LineNumber,
                };
                LineNumber_Tb1.Items.Add(new ComboBoxItem() { Content = "Internal" });
                LineNumber_Tb1.Items.Add(new ComboBoxItem() { Content = "External" });
                switch (AN.NoteType)
                {
                    case "Internal": LineNumber_Tb1.SelectedIndex = 0; break;
                    case "External": LineNumber_Tb1.SelectedIndex = 1; break;
                    default:
                        break;
                }

                // Handlers are attached only after the initial text and selection are set, so
                // building a panel fires none of them and triggers no save.
                LineNumber_Tb1.SelectionChanged += AAttachmentNoteRestrictionCb1_SelectionChanged;
                sp1.Children.Add(LineNumber_Tb1);

                #endregion
                #region DeleteAttachmentBtn

                Button attachmentnote_delbtn1 = new Button()
                {
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    Content = "\uE10A", // delete glyph
                    FontSize = 13,
                    Width = 30,
                    Height = 26,
                    Margin = new Thickness(5, 0, 0, 0),
                    BorderThickness = new Thickness(0),
                    Style = DeleteAttachmentBtn.Style,
                    HorizontalContentAlignment = HorizontalAlignment.Center
                };
                attachmentnote_delbtn1.Click += DeleteAttachmentBtn1_Click;
                sp1.Children.Add(attachmentnote_delbtn1);

                #endregion

                topsp.Children.Add(sp1);

                StackPanel sp2 = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Height = 34,
                    Margin = new Thickness(5, 0, 0, 0),
                    Background = ColorHelper.GetBrushFromHexString("#FFAFDAE3")
                };
                Label LineNumber_Label2 = new Label()
                {
                    Content = "Attachment Notes",
                    FontWeight = FontWeights.Bold,
                    Width = 165,
                    Height = 26,
                    Margin = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                sp2.Children.Add(LineNumber_Label2);

                #region AAttachmentNotesTb

                TextBox Name_Tb2 = new TextBox()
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
                Name_Tb2.TextChanged += AAttachmentNotesTb_TextChanged;
                sp2.Children.Add(Name_Tb2);

                #endregion

                topsp.Children.Add(sp2);

                #region AAttachmentMemoTb
                // The fixed distance below the AttachmentsNotes text box = 275
                TextBox sNote_Tb = new TextBox()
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
                sNote_Tb.TextChanged += AAttachmentNotesMemoTb_TextChanged;

                topsp.Children.Add(sNote_Tb);
                #endregion

                // The delete handler reads the LineNumber from the second child of this panel's
                // first row. The header row must therefore stay first, and the LineNumber box
                // second within it.
                attachmentnote_delbtn1.Tag = topsp;
            }
            catch (Exception ex) { Console.WriteLine("Error in CreateAttachmentNote:\n{0}", ex.Message); }
            return topsp;
        }
        /// <summary>
        /// Writes the memo into the matching note, then saves all notes. ProjectProperties follows
        /// every keystroke, as long as the save's uniqueness check passes.
        /// </summary>
        private void AAttachmentNotesMemoTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                try
                {
                    TextBox tb = sender as TextBox;
                    if (tb.Tag != null)
                    {
                        int key = Convert.ToInt32(tb.Tag);
                        if (_NotesDictionary.ContainsKey(key))
                            _NotesDictionary[key].AttachmentNote.Memo = tb.Text;
                    }
                    SaveAttachmentNotesToProjectProperties();
                }
                catch (Exception ex) { Console.WriteLine("Error in AAttachmentNotesMemoTb_TextChanged:\n{0}", ex.Message); }
            }
        }
        /// <summary>
        /// Stores the selected caption, "Internal" or "External", as the note's NoteType, then
        /// saves all notes.
        /// </summary>
        private void AAttachmentNoteRestrictionCb1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(sender is ComboBox)
            {
                try
                {
                    ComboBox cb = sender as ComboBox;
                    if (cb.Tag != null)
                    {
                        int key = Convert.ToInt32(cb.Tag);
                        if (_NotesDictionary.ContainsKey(key))
                            _NotesDictionary[key].AttachmentNote.NoteType = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                    }
                    SaveAttachmentNotesToProjectProperties();
                }
                catch (Exception ex) { Console.WriteLine("Error in AAttachmentNoteRestrictionCb1_SelectionChanged:\n{0}", ex.Message); }

            }
        }
        /// <summary>
        /// Colors the box red when more than one note's stored title already equals the new text.
        /// The query runs before this note's own title is updated, so it counts the values stored
        /// at that moment. The title is stored afterwards and all notes are saved.
        /// </summary>
        private void AAttachmentNotesTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                try
                {
                    TextBox note = sender as TextBox;
                    if (note.Tag != null)
                    {
                        int key = Convert.ToInt32(note.Tag);
                        if (_NotesDictionary.ContainsKey(key))
                        {
                            var duplicates = from n in _NotesDictionary.Values
                                             where n.AttachmentNote.Note == note.Text
                                             select n.AttachmentNote;

                            if (duplicates.Count() > 1) note.Foreground = Brushes.Red;
                            else note.Foreground = Brushes.Black;
                            _NotesDictionary[key].AttachmentNote.Note = note.Text;
                        }
                    }
                    SaveAttachmentNotesToProjectProperties();
                }
                catch (Exception ex) { Console.WriteLine("Error in AAttachmentNotesTb_TextChanged:\n{0}", ex.Message); }

            }
        }
        /// <summary>
        /// Copies notes into ProjectProperties only when all titles are distinct, checked by
        /// collecting titles as dictionary keys and comparing counts. For example, titles A, B, A
        /// give 2 keys for 3 notes, so nothing is saved. Only keys already present in
        /// ProjectProperties are overwritten; none are added. The handlers call this on every
        /// change, so the error box reappears with each edit while a duplicate remains.
        /// </summary>
        private void SaveAttachmentNotesToProjectProperties()
        {
            try
            {
                Dictionary<string, AttachmentNotes> DuplicateList = new Dictionary<string, AttachmentNotes>();
                foreach (var item in _NotesDictionary.Values)
                {
                    if (!DuplicateList.ContainsKey(item.AttachmentNote.Note))
                        DuplicateList.Add(item.AttachmentNote.Note, item.AttachmentNote);
                }
                if (DuplicateList.Count() == _NotesDictionary.Count())
                {
                    foreach (var item in _NotesDictionary)
                    {
                        if (ProjectProperties.Instance.AttachmentNotesDictionary.ContainsKey(item.Key))
                        {
                            ProjectProperties.Instance.AttachmentNotesDictionary[item.Key] = item.Value.AttachmentNote;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Attachment Notes must have unique values in the Attachment Notes field",
                        "Failed to Save Attachment Notes", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                        MessageBoxOptions.ServiceNotification);
                }
            }
            catch (Exception ex) { Console.WriteLine("Error in SaveAttachmentNotesToProjectProperties:\n{0}", ex.Message); }
        }
        #endregion
        /// <summary>
        /// After confirmation, removes the note from ProjectProperties, from _NotesDictionary and
        /// from the stack by its LineNumber. The other notes keep their numbers, so numbering can
        /// have gaps.
        /// </summary>
        private void DeleteAttachmentBtn1_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                try
                {
                    Button btn = sender as Button;
                    if (btn.Tag != null && btn.Tag is StackPanel)
                    {
                        MessageBoxResult result = MessageBox.Show(
                            $"Delete Attachment Note?",
                            "Delete Attachment Notes", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No,
                            MessageBoxOptions.ServiceNotification);

                        if (result == MessageBoxResult.Yes)
                        {
                            // Remove all traces of this note
                            StackPanel sp = btn.Tag as StackPanel;
                            // The number is read back from the panel's read-only box, so it is the
                            // LineNumber the panel was drawn with.
                            int linenum = Convert.ToInt32((((sp.Children[0] as StackPanel).Children[1] as TextBox).Text));
                            ProjectProperties.Instance.AttachmentNotesDictionary.Remove(linenum);
                            _NotesDictionary.Remove(linenum);
                            AttachmentNotesStack.Children.Remove(sp);
                        }
                    }
                }
                catch (Exception ex) { Console.WriteLine("Error in DeleteAttachmentBtn1_Click:\n{0}", ex.Message); }
            }
        }
        /// <summary>
        /// Rebuilds the note panels from ProjectProperties. With no stored notes, it clears the
        /// stack and adds an installation-address note. Otherwise it redraws every stored note,
        /// registers each under its numeric LineNumber, and adds an installation-address note when
        /// no note has exactly that title.
        /// </summary>
        public void PopulateAttachmentNotes()
        {
            try
            {
                // Clear all existing attachment notes
                if (ProjectProperties.Instance.AttachmentNotesDictionary.Count == 0)
                {
                    AttachmentNotesStack.Children.Clear();
                    AddInstallAddressNote();
                }
                else if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
                {
                    // Emptied here because every panel is drawn and registered again below.
                    _NotesDictionary.Clear();
                    bool iaExists = false;
                    foreach (var n in ProjectProperties.Instance.AttachmentNotesDictionary.Values)
                    {
                        if (n.Note == "Installation Address")
                        {
                            iaExists = true;
                            break;
                        }
                    }
                    AttachmentNotesStack.Children.Clear();
                    foreach (var item in ProjectProperties.Instance.AttachmentNotesDictionary.Values)
                    {
                        StackPanel topsp = CreateAttachmentNote(item);
                        AttachmentNotesStack.Children.Add(topsp);
                        _NotesDictionary.Add(Convert.ToInt32(item.LineNumber), new AttachmentNoteType() { NoteStack = topsp, AttachmentNote = item });
                    }
                    // Added last, so it takes the next free LineNumber after all stored notes.
                    if(!iaExists) AddInstallAddressNote();
                }
            }
            catch (Exception ex) { Console.WriteLine("Error in PopulateAttachmentNotes:\n{0}", ex.Message); }
        }
        /// <summary>
        /// Creates an External note titled "Installation Address" whose memo is the install
        /// location name, street and city/state/zip on three lines. It is added to
        /// ProjectProperties first, then drawn and registered in _NotesDictionary under the same
        /// number, then appended to the stack.
        /// </summary>
        private void AddInstallAddressNote()
        {
            int maxNotes = 30;
            // Increment the LineNumber
            int count = 1;
            if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
            {
                // The next line number is the highest LineNumber plus one. For example, notes
                // 1, 2 and 5 give 6.
                count = ProjectProperties.Instance.AttachmentNotesDictionary.Values.Max(v => Convert.ToInt32(v.LineNumber)) + 1;
            }
            // The limit of 30 applies to the line number, not to the number of notes. After
            // deletions a note numbered 30 still blocks new notes.
            if (count <= maxNotes)
            {
                AttachmentNotes AN = new AttachmentNotes()
                {
                    LineNumber = count.ToString(),
                    Note = "Installation Address",
                    NoteType = "External",
                    Reference = ProjectProperties.Instance.ProjectNumber,
                    Memo = $"{ProjectProperties.Instance.InstallLocationName}\n{ProjectProperties.Instance.InstallStreetAddress}\n{ProjectProperties.Instance.InstallCityStateZip}"
                };
                ProjectProperties.Instance.AttachmentNotesDictionary.Add(count, AN);
                StackPanel topsp = CreateAttachmentNote(ProjectProperties.Instance.AttachmentNotesDictionary[count]);
                _NotesDictionary.Add(count, new AttachmentNoteType() { NoteStack = topsp, AttachmentNote = AN });

                AttachmentNotesStack.Children.Add(topsp);
            }
            else
            {
                MessageBox.Show($"You cannot add more than {maxNotes} notes to an AX Export XML file.", "Maximum Note Limit Exceeded", MessageBoxButton.OK, MessageBoxImage.Warning,
                    MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }
        /// <summary>
        /// Adds another installation-address note even when one already exists. Two notes with the
        /// same title make SaveAttachmentNotesToProjectProperties refuse to save.
        /// </summary>
        private void AddInstallAddressNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            AddInstallAddressNote();
        }
        /// <summary>
        /// Adds a blank note with only its LineNumber set, numbered and limited the same way as
        /// AddInstallAddressNote. For example, with notes 1 and 3 stored, the new note gets 4.
        /// </summary>
        private void AddAttachmentBtn_Click(object sender, RoutedEventArgs e)
        {
            int maxNotes = 30;
            // Increment the LineNumber
            int count = 1;
            if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
            {
                count = ProjectProperties.Instance.AttachmentNotesDictionary.Values.Max(v => Convert.ToInt32(v.LineNumber)) + 1;
            }
            if (count <= maxNotes)
            {
                AttachmentNotes AN = new AttachmentNotes() { LineNumber = count.ToString() };
                ProjectProperties.Instance.AttachmentNotesDictionary.Add(count, AN);
                StackPanel topsp = CreateAttachmentNote(ProjectProperties.Instance.AttachmentNotesDictionary[count]);
                _NotesDictionary.Add(count, new AttachmentNoteType() { NoteStack = topsp, AttachmentNote = AN });

                AttachmentNotesStack.Children.Add(topsp);
            }
            else
            {
                MessageBox.Show($"You cannot add more than thirty notes to an AX Export XML file.", "Maximum Note Limit Exceeded", MessageBoxButton.OK, MessageBoxImage.Warning,
                    MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }
        /// <summary>
        /// After confirmation, empties the stack and both dictionaries together, so the next note
        /// added is numbered 1.
        /// </summary>
        private void ClearAllAttachmentsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(
                $"Are you sure you wish to clear all Attachment Notes?",
                "Clear Attachment Notes", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No,
                MessageBoxOptions.ServiceNotification);

            if (result == MessageBoxResult.Yes)
            {
                AttachmentNotesStack.Children.Clear();
                ProjectProperties.Instance.AttachmentNotesDictionary.Clear();
                _NotesDictionary.Clear();
            }
        }
        #region ComboBox Events
        /// <summary>
        /// Stores the filter so later PopulateComboBox calls reuse it. It then rebuilds the list,
        /// keeping the current selection or else selecting the project's saved account.
        /// </summary>
        private void CustAccountsFilter(string filter)
        {
            // Set the filter as the teammember/designer name
            _Filter = filter;
            PopulateCustAccounts(ProjectProperties.Instance.AccountNum,filter);
        }

        /// <summary>
        /// Stores the selected customer in CustomerData. The prompt to copy the customer's terms
        /// appears only after an earlier selection was counted, when _StartupCounter is above 2 and
        /// no preview is running; otherwise the selection is just counted. Answering Yes selects
        /// the customer's payment term, delivery mode and delivery term, matched ignoring case, and
        /// "CHECK" as payment mode.
        /// </summary>
        private void CustAccountCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!(CustAccountCb.SelectedIndex == -1))
                {
                    if ((CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag != null)
                    {
                        CustomerData = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag as AXCustomer;
                        MessageBoxResult results = MessageBoxResult.No;
                        if (CustomerSelectionCount > 0 && _StartupCounter > 2 && !ExportBtnPressed)
                        {
                            results = MessageBox.Show(
                            $"Would you like to change the customer settings for Payment Terms, Delivery Mode, Delivery Terms and Payment Mode?",
                            "Update Fields", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No,
                            MessageBoxOptions.ServiceNotification);
                        }
                        else CustomerSelectionCount++;

                        if (CustomerSelectionCount == 0 || results == MessageBoxResult.Yes)
                        {
                            int count = 0;
                            // Each search leaves count at the index of the first match. With no
                            // match it ends at the item count, one past the last item.
                            foreach (var item in PaymentTermsCb.Items)
                            {
                                if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.PaymTermId.ToUpper())
                                {
                                    break;
                                }
                                count++;
                            }
                            PaymentTermsCb.SelectedIndex = count;
                            
                            count = 0;
                            foreach (var item in DlvModeCb.Items)
                            {
                                if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvMode.ToUpper())
                                {
                                    break;
                                }
                                count++;
                            }
                            DlvModeCb.SelectedIndex = count;
                            
                            count = 0;
                            foreach (var item in DlvTermCb.Items)
                            {
                                if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvTerm.ToUpper())
                                {
                                    break;
                                }
                                count++;
                            }
                            DlvTermCb.SelectedIndex = count;

                            count = 0;
                            foreach (var item in PayModeCb.Items)
                            {
                                if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == "CHECK")
                                {
                                    break;
                                }
                                count++;
                            }
                            PayModeCb.SelectedIndex = count;
                        }
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            // Runs after the try even when nothing is selected, so every event moves the counter
            // forward.
            _StartupCounter++;
        }
        #endregion
        /// <summary>
        /// For example, "14" in DaysTb sets the ship date to today plus 14 days in short date form,
        /// and a negative number gives a past date. Text that is not an integer leaves the date
        /// unchanged.
        /// </summary>
        private void GenerateReqShipDateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(DaysTb.Text, out int days)) return;
            RequestedShipDateTb.Text = DateTime.Now.AddDays(days).ToShortDateString();
        }

        /// <summary>
        /// Only refreshes the highlights; the result is discarded.
        /// </summary>
        private void ValidateBtn_Click(object sender, RoutedEventArgs e)
        {
            ValidateData();
            return;
        }

        /// <summary>
        /// Validates and writes the form as Export does, but keeps the window open. It then
        /// rebuilds the form without touching the group list and builds an Order from the selected
        /// customer, the ship-to boxes and priced lines from every design tab. Finally it creates
        /// the BOM and shows the quote dialog modally.
        /// </summary>
        private void QuotePreviewBtn_Click(object sender, RoutedEventArgs e)
        {
            // Validate the AX fields
            if (ValidateData())
            {
                // Clear all border emphasis
                ClearBorders();
                ApplyData(true);
                CanExport = true;
            }
            else
            {
                MessageBox.Show("Cannot export because some fields are not filled out.", "Cannot Export", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                return;
            }
            if (CanExport)
            {
                // Set before the rebuild, so account selections made while StartUp refills the
                // form do not ask about customer defaults. It is cleared once the quote dialog
                // closes.
                ExportBtnPressed = true;
                // Save the incoming data from the ComboBoxes
                try
                {
                    // StartUp with false runs synchronously because its only await is skipped. The
                    // form is therefore refilled from fresh quote data before the customer is read
                    // below.
                    CustomerSelectionCount = 0;
                    // Redraw
                    StartUp(_MainWindow, false);
                    // Re-Validate the Data (to update this window)
                    ValidateData();
                    // Get the customer selection
                    if (!(CustAccountCb.SelectedIndex == -1))
                    {
                        try
                        {
                            if ((CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag != null)
                            {
                                CustomerData = (CustAccountCb.Items[CustAccountCb.SelectedIndex] as ComboBoxItem).Tag as AXCustomer;
                            }
                        }
                        catch { Console.WriteLine("[QuotePreviewBtn_Click] CustomerData error. Cannot find the data in the specified index."); }
                        // The Distributor below takes its RepAbbrev, which is also the order's
                        // CustomerID, from the first three characters of OurAccountNum. It copies
                        // the main window's price adjustment.
                        if (CustomerData != null)
                        {
                            // Instantiate a new Distributor
                            Distributor dist = new Distributor()
                            {
                                CompanyName = CustomerData.Name,
                                RepAbbrev = CustomerData.OurAccountNum.Substring(0, 3),
                                Address1 = CustomerData.Street,
                                Address2 = "",
                                City = CustomerData.City,
                                State = CustomerData.State,
                                PostalCode = CustomerData.ZipCode,
                                Terms = CustomerData.PaymTermId,
                                PriceAdjustment = _MainWindow.PriceAdjustment
                            };

                            // Populate the ShippingData
                            Shipping shippingData = new Shipping()
                            {
                                ShipName = ShippingtoLocationNameTb.Text,
                                ShipAddress1 = ShipToAddress2Tb.Text,
                                ShipCity = ShipToCityTb.Text,
                                ShipState = ShipToStateTb.Text,
                                ShipPostalCode = ShipToZipCodeTb.Text
                            };

                            // Instantiate a new Order
                            string projectNumber = ProjectIdTb.Text;
                            string quotedate = DateTime.Now.ToShortDateString();
                            string contactname = $"{SalesResponsibleFirstNameTb.Text} {SalesResponsibleLastNameTb.Text}";
                            string designer = $"{SalesTakerFirstNameTb.Text} {SalesTakerLastNameTb.Text}";
                            // Freight text that does not parse leaves freight at 0, which becomes
                            // the order's shipping estimate.
                            if (!double.TryParse(FreightTb.Text, out double freight)) { }
                            string sname = ShippingtoLocationNameTb.Text;
                            string saddr = ShipToAddress2Tb.Text;
                            // The project name comes from ProjectProperties, which ApplyData has
                            // just set from ProjectNameTb.
                            Order order = new Order()
                            {
                                CustomerID = dist.RepAbbrev,
                                ProjectName = ProjectProperties.Instance.ProjectName,
                                ProjectNumber = projectNumber,
                                QuoteDate = quotedate,
                                ContactName = contactname,
                                Designer = designer,
                                ShipToName = sname,
                                ShipToAddress = saddr,
                                ShippingData = shippingData,
                                Distributor = dist,
                            };

                            #region Create Order
                            // Get the total spf price
                            double StructureTotalPrice = 0;
                            double ProductTotalPrice = 0;
                            double PCMTotalPrice = 0;
                            // Save each component in the quote separately.
                            int lineNum = 1;
                            // Line items are keyed by their line number as text and numbered from
                            // 1 in tab order, with structure and part lines mixed as the tabs
                            // come.
                            Dictionary<string, OrderDetail> OrderLineItems = new Dictionary<string, OrderDetail>();
                            double finishUpcharge = 0;
                            // Dispatcher.Invoke waits for the delegate to finish, so the totals
                            // and line items are complete when they are read after this call.
                            this.Dispatcher.Invoke(() =>
                            {
                                foreach (TabItem entry in _MainWindow.tabControl.Items)
                                {
                                    if (entry is DesignTab)
                                    {
                                        DesignTab dt = entry as DesignTab;
                                        // Update the hidden status of all the spf structures in this tab
                                        if (!dt.CleanFunctionsEnabled)
                                        {
                                            DesignTabFunctions.CleanupOrphanPostCaps(dt, false, true, true);
                                            DesignTabFunctions.DeleteOrphanedPosts(dt, false);
                                            DesignTabFunctions.DeleteOrphanedAttachments(dt, false);
                                        }
                                        var expanders = dt.GetActiveColorExpanders(false);
                                        bool Continue = false;
                                        foreach (var expander in expanders)
                                        {
                                            var expanderPrefix = expander.Header.ToString();
                                            if (dt.MissingPrefixes.ContainsKey(expanderPrefix))
                                            { Continue = true; break; }
                                        }
                                        if (!Continue)
                                        {
                                            // A structure tab gives one line priced at the tab's
                                            // Price, with a fixed discount of 30 and quantity 1.
                                            // ProductNum comes from the system type; types not
                                            // listed leave ProductNum and Filename unset. For
                                            // example, type "R5" with structure number "A12" gives
                                            // ProductDesc "R5 Custom Play System - A12".
                                            if (dt.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                            {
                                                //==================== KCD DATA ====================//
                                                // Structures are calculated from the KCD
                                                double unitprice = dt.Price;
                                                if (dist.PriceAdjustment != _MainWindow.PriceAdjustment) unitprice = dt.Price * dist.PriceAdjustment;
                                                OrderDetail od = new OrderDetail()
                                                {
                                                    SortOrder = lineNum,
                                                    Description = $"Custom {dt.KCD_Data.SystemType} Play System",
                                                    BasePrice = unitprice,
                                                    UnitPrice = unitprice,
                                                    Discount = 30,
                                                    Qty = 1,
                                                    Notes = dt.KCD_Data.StructureNumber
                                                };
                                                switch (dt.KCD_Data.SystemType)
                                                {
                                                    case "R5": od.ProductNum = "PR-R5"; od.Filename = od.ProductNum; break;
                                                    case "R35": od.ProductNum = "PR-R35"; od.Filename = od.ProductNum; break;
                                                    case "RH5": od.ProductNum = "PR-RH5"; od.Filename = od.ProductNum; break;
                                                    case "RH3": od.ProductNum = "PR-RH3"; od.Filename = od.ProductNum; break;
                                                    case "RV5": od.ProductNum = "PR-RV5"; od.Filename = od.ProductNum; break;
                                                    default: break;
                                                }
                                                od.ProductDesc = $"{dt.KCD_Data.SystemType} {string.Format($"Custom Play System")}";
                                                if (dt.KCD_Data.StructureNumber != string.Empty)
                                                {
                                                    od.ProductDesc += $" - {od.Notes}";
                                                }
                                                OrderLineItems.Add(lineNum.ToString(), od);
                                                lineNum++;
                                                StructureTotalPrice += dt.Price;
                                            }
                                            else
                                            {
                                                //==================== PRODUCT DATA ====================//
                                                finishUpcharge += dt.PowdercoatFinishUpcharge;
                                                // Get the total number of unique components.
                                                Dictionary<string, Component2D> UniqueComponents = new Dictionary<string, Component2D>();
                                                Dictionary<string, int> ExtraCopies = new Dictionary<string, int>();
                                                foreach (var c in dt.DesignPanel.Children)
                                                {
                                                    if (c is Component2D)
                                                    {
                                                        Component2D component = c as Component2D;
                                                        // The first instance of each FileName stands for the
                                                        // group. Each further instance adds one to its
                                                        // count in ExtraCopies, so Qty = QtyOverride + 1
                                                        // + that count. For example, three copies with
                                                        // QtyOverride 0 give Qty 3.
                                                        if (!UniqueComponents.ContainsKey(component.FileName))
                                                        {
                                                            UniqueComponents.Add(component.FileName, component);
                                                        }
                                                        else if (UniqueComponents.ContainsKey(component.FileName))
                                                        {
                                                            ExtraCopies[component.FileName] = (ExtraCopies.ContainsKey(component.FileName) ? ExtraCopies[component.FileName] : 0) + 1;
                                                        }
                                                    }
                                                }
                                                // Get the first unique component and add it to the list
                                                foreach (var component in UniqueComponents.Values)
                                                {
                                                    var component3D = GetComponent3DFromID(dt, component.ID);
                                                    int extra = ExtraCopies.ContainsKey(component.FileName) ? ExtraCopies[component.FileName] : 0;
                                                    // The split matches the freight calculation: no
                                                    // color prefix gives a product line, and any prefix
                                                    // gives a line counted in the PCM total. Unit price
                                                    // is part price × the distributor's price
                                                    // adjustment, and the total adds unit price ×
                                                    // quantity.
                                                    if (GetPrefixListForComponent(component3D).Count == 0)
                                                    {
                                                        double unitprice = DesignTabFunctions.GetPriceForPart(dt, component) * dist.PriceAdjustment;
                                                        OrderDetail od = new OrderDetail()
                                                        {
                                                            SortOrder = lineNum,
                                                            ProductNum = component.PartNumber,
                                                            Description = $"{component.ComponentName}",
                                                            Filename = component.FileName,
                                                            BasePrice = unitprice,
                                                            UnitPrice = unitprice,
                                                            Discount = DesignTabFunctions.GetDiscountForPart(dt.KCD_Data.ProductType,component, dt),
                                                            Qty = component.QtyOverride + 1 + extra,
                                                            Notes = dt.KCD_Data.StructureNumber
                                                        };
                                                        OrderLineItems.Add(lineNum.ToString(), od);
                                                        lineNum++;
                                                        ProductTotalPrice += (component.QtyOverride + 1 + extra) * unitprice;
                                                    }
                                                    else if (component.PartNumber.Substring(0, 2) == "S-" || GetPrefixListForComponent(component3D).Count > 0)
                                                    {
                                                        double unitprice = DesignTabFunctions.GetPriceForPart(dt, component) * dist.PriceAdjustment;
                                                        OrderDetail od = new OrderDetail()
                                                        {
                                                            SortOrder = lineNum,
                                                            ProductNum = component.PartNumber,
                                                            Description = $"{component.ComponentName}",
                                                            Filename = component.FileName,
                                                            BasePrice = unitprice,
                                                            UnitPrice = unitprice,
                                                            Discount = DesignTabFunctions.GetDiscountForPart(dt.KCD_Data.ProductType, component, dt),
                                                            Qty = component.QtyOverride + 1 + extra,
                                                            Notes = dt.KCD_Data.StructureNumber
                                                        };
                                                        OrderLineItems.Add(lineNum.ToString(), od);
                                                        lineNum++;
                                                        PCMTotalPrice += (component.QtyOverride + 1 + extra) * unitprice;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Upcharges from all product tabs are summed. When the sum is not
                                // zero, it is added as one extra line with quantity 1 and no
                                // discount, counted in the product total.
                                if (finishUpcharge != 0)
                                {
                                    OrderDetail od = new OrderDetail()
                                    {
                                        SortOrder = lineNum,
                                        ProductNum = "Metaluxe",
                                        Description = $"{"Metaluxe Upcharge"}",
                                        Filename = string.Empty,
                                        BasePrice = finishUpcharge,
                                        UnitPrice = finishUpcharge,
                                        Discount = 0,
                                        Qty = 1,
                                        Notes = string.Empty
                                    };
                                    OrderLineItems.Add(lineNum.ToString(), od);
                                    lineNum++;
                                    ProductTotalPrice += finishUpcharge;
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);

                            order.OrderDetails = OrderLineItems;

                            // Compute Price
                            order.ShippingEstimate = freight;
                            // The retail subtotal adds the three totals; line discounts are not
                            // applied here.
                            order.RetailSubtotal = StructureTotalPrice + ProductTotalPrice + PCMTotalPrice;
                            order.RetailQuoteTotal = order.RetailSubtotal + order.ShippingEstimate;
                            // Terms are the text currently shown in the payment-terms box.
                            order.Terms = PaymentTermsCb.SelectionBoxItem.ToString();
                            double discountedSubtotal = 0;
                            // Each line adds UnitPrice × (100 − Discount) / 100 × Qty, with
                            // Discount as a percentage. The cost total then adds the shipping
                            // estimate.
                            foreach (var od in order.OrderDetails)
                            {
                                discountedSubtotal += (od.Value.UnitPrice * ((100 - od.Value.Discount) / 100) * od.Value.Qty);
                            }
                            order.DiscountedSubtotal = discountedSubtotal;
                            order.CostQuoteTotal = order.DiscountedSubtotal + order.ShippingEstimate;
                            // When several notes are titled "Memo", the last one in dictionary
                            // order sets the order memo.
                            foreach (var item in _NotesDictionary.Values)
                            {
                                if (item.AttachmentNote.Note == "Memo")
                                    order.Memo = item.AttachmentNote.Memo;
                            }
                            order.QuoteNumber = GenerateQuoteNumber(10000000, 99999999);

                            #endregion

                            // save the order for export
                            _ExportOrder = order;
                            // Call the Create BOM function
                            Output.Instance.CreateBOMDocumentForDisplay(_MainWindow, _MainWindow.tabControl.Items, _MainWindow.PriceAdjustment, false, false);
                            // ShowDialog blocks until the quote dialog closes; only then is the
                            // preview flag cleared.
                            DesignQuoteSystem cvs = new DesignQuoteSystem(this, order, _MainWindow);
                            cvs.ShowDialog();
                            ExportBtnPressed = false;
                        }
                    }
                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
            return;
        }
        /// <summary>
        /// Draws a whole number between the bounds and returns it as uppercase hexadecimal. For the
        /// bounds used here that gives six or seven digits; for example, 16777216 gives "1000000".
        /// </summary>
        private static string GenerateQuoteNumber(double min, double max)
        {
            int result = Convert.ToInt32(GetRandomNumber(min, max));
            string str = $"{result}";
            string hexValue = result.ToString("X");
            string hexvalue = hexValue.ToString();
            return result.ToString("X");
        }
        /// <summary>
        /// Scales NextDouble, which lies in [0, 1), into [minimum, maximum) and rounds to a whole
        /// number, so maximum itself can come out after rounding. For example, 0 to 10 with 0.97
        /// gives 9.7, which rounds to 10. A new Random is created on every call.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round((random.NextDouble() * (maximum - minimum)) + minimum, 0);
        }

        /// <summary>
        /// Sets the requested receipt date to today in short date form.
        /// </summary>
        private void ReqSDTodayBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestedRecieptDateTb.Text = DateTime.Today.ToShortDateString();
        }

        /// <summary>
        /// Takes the customer name from the selected account text after its first seven characters
        /// and looks it up among consultant customers only. After confirmation, it overwrites the
        /// ship-to boxes with that customer's address and clears the location name. A customer that
        /// is not a consultant, or a No answer, leaves the boxes unchanged.
        /// </summary>
        private void PopulateShipToDefaultsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CustAccountCb.SelectedIndex == -1) return;
            string distributorName = CustAccountCb.SelectionBoxItem.ToString().Substring(7, CustAccountCb.SelectionBoxItem.ToString().Length - 7);
            if (distributorName != null && !string.IsNullOrEmpty(GetAXCustomerFromCompanyName(distributorName).AccountNum))
            {
                // attempt to set the values to the user's company address
                var axcust = GetAXCustomerFromCompanyName(distributorName);
                MessageBoxResult results = MessageBox.Show(
                        $"Overwrite ShipTo Information with the distributor company address?",
                        "Overwrite ShipTo information", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No,
                        MessageBoxOptions.ServiceNotification);
                if (results == MessageBoxResult.Yes)
                {
                    ShippingtoLocationNameTb.Text = string.Empty;
                    ShipToAddress2Tb.Text = $"{axcust.Street}";
                    ShipToZipCodeTb.Text = axcust.ZipCode;
                    ShipToCityTb.Text = axcust.City;
                    ShipToStateTb.Text = axcust.State;
                    ShipToCountryTb.Text = axcust.CountryRegionId;
                    ValidateData();
                }
            }

        }

        /// <summary>
        /// After confirmation, clears every ship-to box; ValidateData then marks them all as
        /// required.
        /// </summary>
        private void ResetShipToBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult results = MessageBox.Show(
                        $"Clear ShipTo Information?",
                        "Clear ShipTo information", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No,
                        MessageBoxOptions.ServiceNotification);
            if (results == MessageBoxResult.Yes)
            {
                ShippingtoLocationNameTb.Text = string.Empty;
                ShipToAddress2Tb.Text = string.Empty;
                ShipToZipCodeTb.Text = string.Empty;
                ShipToCityTb.Text = string.Empty;
                ShipToStateTb.Text = string.Empty;
                ShipToCountryTb.Text = string.Empty;
                ValidateData();
            }
        }

        /// <summary>
        /// Does what the Yes answer in CustAccountCb_SelectionChanged does, without asking, using
        /// CustomerData from the last account selection, then revalidates. With no account
        /// selected, nothing happens.
        /// </summary>
        private void PopulateCustomerDefaultsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!(CustAccountCb.SelectedIndex == -1))
            {
                int count = 0;
                foreach (var item in PaymentTermsCb.Items)
                {
                    if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.PaymTermId.ToUpper())
                    {
                        break;
                    }
                    count++;
                }
                PaymentTermsCb.SelectedIndex = count;

                count = 0;
                foreach (var item in DlvModeCb.Items)
                {
                    if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvMode.ToUpper())
                    {
                        break;
                    }
                    count++;
                }
                DlvModeCb.SelectedIndex = count;

                count = 0;
                foreach (var item in DlvTermCb.Items)
                {
                    if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == CustomerData.DlvTerm.ToUpper())
                    {
                        break;
                    }
                    count++;
                }
                DlvTermCb.SelectedIndex = count;

                count = 0;
                foreach (var item in PayModeCb.Items)
                {
                    if (item is ComboBoxItem && (item as ComboBoxItem).Content.ToString().ToUpper() == "CHECK")
                    {
                        break;
                    }
                    count++;
                }
                PayModeCb.SelectedIndex = count;
                ValidateData();
            }
        }

        /// <summary>
        /// Maps "Show All" to the "All" filter and any other group to its own name, then rebuilds
        /// the account list. The check on CustAccountCb skips events raised before that control
        /// exists.
        /// </summary>
        private void CustGroupCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && CustAccountCb != null)
            {
                // Pulls the counter back to 1 unless it is still 0. Two more account selection
                // events must then pass before the defaults prompt can appear, since it needs a
                // value above 2.
                if (_StartupCounter != 0) _StartupCounter = 1;
                // Sets the pattern list to the filter that was selected by the user.
                ComboBox cmb = (ComboBox)sender;
                if (cmb.SelectedIndex == -1)
                    return;
                else if (((ComboBoxItem)cmb.Items[cmb.SelectedIndex]).Content.ToString() == "Show All")
                {
                    CustAccountsFilter("All");
                }
                else
                {
                    CustAccountsFilter((string)((ComboBoxItem)cmb.Items[cmb.SelectedIndex]).Content);
                }
            }
        }


        /// <summary>
        /// Copies the chosen designer's first and last name into the sales-taker boxes. Items
        /// without a designer in Tag change nothing.
        /// </summary>
        private void SalesTakerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && SalesTakerCb != null)
            {
                if (SalesTakerCb.SelectedIndex == -1)
                    return;
                else
                {
                    ComboBox cb = (ComboBox)sender;
                    string name = ((ComboBoxItem)cb.Items[cb.SelectedIndex]).Content.ToString();
                    var par = cb.Items[cb.SelectedIndex] as ComboBoxItem;
                    QuavivanDesigner tag = par.Tag as QuavivanDesigner;
                    if (tag != null)
                    {
                        SalesTakerFirstNameTb.Text = tag.FirstName;
                        SalesTakerLastNameTb.Text = tag.LastName;
                    }
                }

            }
        }

        /// <summary>
        /// Writes the form to ProjectProperties without the reminder and closes with CanExport
        /// false. The outcome is the same as Cancel, except that the fields are kept.
        /// </summary>
        private void SaveAndExitBtn_Click(object sender, RoutedEventArgs e)
        {
            CanExport = false;
            ApplyData(false);
            this.Close();
        }
    }
}
