/*
 * Edits the dealer and distributor details held in the shared DealerInformation singleton, through
 * a window whose text boxes are bound to that singleton. Both constructors run the same setup,
 * lock fields for most users, snapshot the boxes, and may flag required fields in red. Picking a
 * distributor fills company fields from the service's company map, and picking one of its contacts
 * fills the address fields. Each pick then calls UpdateFields to copy the boxes into the singleton
 * and refresh the price and discount factors. Save copies the singleton into the main window's
 * config and persists it; Cancel writes the snapshot back. Closing sets the Validated flag.
 */
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ColorHelper = PlayDesigner.Utilities.ColorHelper;

namespace PlayDesigner.UI.Settings
{
    public partial class DistributorSettings : Window
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Set only by Window_Closing, so a caller reads a meaningful value after the window has
        /// closed. It starts false.
        /// </summary>
        public bool Validated
        {
            get { return _Validated; }
            set { _Validated = value; }
        }

        /// <summary>
        /// Static, so every instance of the window shares one company map. A successful load
        /// replaces the whole map, while a failed load leaves the last one in place. Keys are
        /// matched against the names shown in the distributor list.
        /// </summary>
        public static Dictionary<string, DistributorCompany> DistributorCompanies { get; set; } = new Dictionary<string, DistributorCompany>();

        /// <summary>
        /// Holds one string per editable box, named after that box, and the client letter body from
        /// ClientLetterBodyText.
        /// </summary>
        class DealerBackup
        {
            public string tbCompanyName { get; set; }
            public string tbabbrev { get; set; }
            public string tbSalesContact { get; set; }
            public string tbDealerLogo { get; set; }
            public string tbStreet1 { get; set; }
            public string tbStreet2 { get; set; }
            public string tbCity { get; set; }
            public string tbState { get; set; }
            public string tbZip { get; set; }
            public string tbPhone { get; set; }
            public string tbFax { get; set; }
            public string tbEmail { get; set; }
            public string tbClientLetterBody { get; set; }
        }

        /// <summary>
        /// Replaced with a fresh snapshot at the end of each constructor.
        /// </summary>
        private DealerBackup backup = new DealerBackup();
        /// <summary>
        /// Root folder for logo files, chosen in RunCommonMethods from the user's type and library.
        /// Logo paths are built by appending to it directly, so it needs its trailing separator.
        /// </summary>
        private string _SupportPath;
        private MainWindow _MainWindow;
        private bool _Validated = false;
        /// <summary>
        /// Name picked in the distributor list. The contact handler uses it as the key for finding
        /// the company whose contacts it reads.
        /// </summary>
        private string _SelectedCompany = string.Empty;
        /// <summary>
        /// Cleared when loading the distributor list throws. While it is false, the ~ and F1 keys
        /// do nothing in this window.
        /// </summary>
        bool Ok = true;

        #region Constructors
        /// <summary>
        /// Setup order matters here. RunCommonMethods must run first because it calls
        /// InitializeComponent and binds the boxes. The backup comes last so it captures the bound
        /// values, including any changes made by locking fields.
        /// </summary>
        public DistributorSettings(MainWindow mw, string controlName)
        {
            RunCommonMethods(mw);

            _MainWindow = mw;

            ProtectFields();

            if (controlName.ToUpper() == "SMTP")
            {
            }

            BackupInitialSettings();
        }

        /// <summary>
        /// Snapshot taken after InitializeComponent has bound the boxes to DealerInformation, so it
        /// holds the values in effect when the window opened. Cancel restores from it. The snapshot
        /// is taken in both constructors.
        /// </summary>
        private void BackupInitialSettings()
        {
            backup = new DealerBackup();
            backup.tbCompanyName = tbCompanyName.Text;
            backup.tbabbrev = tbabbrev.Text;
            backup.tbSalesContact = tbSalesContact.Text;
            backup.tbDealerLogo = tbDealerLogo.Text;
            backup.tbStreet1 = tbStreet1.Text;
            backup.tbStreet2 = tbStreet2.Text;
            backup.tbCity = tbCity.Text;
            backup.tbState = tbState.Text;
            backup.tbZip = tbZip.Text;
            backup.tbPhone = tbPhone.Text;
            backup.tbFax = tbFax.Text;
            backup.tbEmail = tbEmail.Text;
            backup.tbClientLetterBody = ClientLetterBodyText.Text;
        }

        /// <summary>
        /// Writes the snapshot back into each box, then copies the boxes into the singleton. Bound
        /// values would otherwise keep any edits the user typed before cancelling.
        /// </summary>
        private void RestoreInitialSettings()
        {
            tbCompanyName.Text = backup.tbCompanyName;
            tbabbrev.Text = backup.tbabbrev;
            tbSalesContact.Text = backup.tbSalesContact;
            tbDealerLogo.Text = backup.tbDealerLogo;
            tbStreet1.Text = backup.tbStreet1;
            tbStreet2.Text = backup.tbStreet2;
            tbCity.Text = backup.tbCity;
            tbState.Text = backup.tbState;
            tbZip.Text = backup.tbZip;
            tbPhone.Text = backup.tbPhone;
            tbFax.Text = backup.tbFax;
            tbEmail.Text = backup.tbEmail;
            ClientLetterBodyText.Text = backup.tbClientLetterBody;

            // The singleton is set explicitly, not left to the bindings, so it holds the restored
            // values before Window_Closing reads the email from it.
            DealerInformation.Instance.CompanyName = tbCompanyName.Text;
            DealerInformation.Instance.RepAbbrev = tbabbrev.Text;
            DealerInformation.Instance.SalesContactName = tbSalesContact.Text;
            DealerInformation.Instance.LogoImagePath = tbDealerLogo.Text;
            DealerInformation.Instance.AddressLine1 = tbStreet1.Text;
            DealerInformation.Instance.AddressLine2 = tbStreet2.Text;
            DealerInformation.Instance.AddressCity = tbCity.Text;
            DealerInformation.Instance.AddressState = tbState.Text;
            DealerInformation.Instance.AddressZip = tbZip.Text;
            DealerInformation.Instance.PhoneNumber = tbPhone.Text;
            DealerInformation.Instance.CellNumber = tbCell.Text;
            DealerInformation.Instance.FaxNumber = tbFax.Text;
            DealerInformation.Instance.Email = tbEmail.Text;
            DealerInformation.Instance.ClientLetterBody = ClientLetterBodyText.Text;
        }
        /// <summary>
        /// Used when a caller already knows which required fields failed. validationList must hold
        /// at least four entries, which ColorValidationFields reads by index.
        /// </summary>
        public DistributorSettings(MainWindow mw, List<bool> validationList)
        {
            RunCommonMethods(mw);

            _MainWindow = mw;

            ProtectFields();

            // Colouring happens before the backup, but it changes only borders and handlers, so
            // the snapshot text is unaffected.
            ColorValidationFields(validationList);

            BackupInitialSettings();
        }
        #endregion

        /// <summary>
        /// Makes all twelve listed address and contact boxes read-only unless
        /// PDU.Instance.UserClass matches the one excluded class, compared in upper case. The logo
        /// box and the client letter body stay editable. Read-only blocks typing only, so the
        /// distributor and contact pickers can still fill these boxes from code.
        /// </summary>
        private void ProtectFields()
        {
            if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
            {
                var fields = new List<TextBox> { tbCompanyName, tbabbrev, tbSalesContact, tbStreet1, tbStreet2, tbCity, tbState, tbZip, tbPhone, tbCell, tbFax, tbEmail };
                var disabledBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFE5E5E5");

                foreach (var field in fields)
                {
                    // Where a box sits inside a Border, the disabled brush goes on the Border, so
                    // the whole framed area shows it. A box with no Border parent is shaded
                    // directly.
                    var b = field.Parent as Border;

                    if (b != null)
                    {
                        field.IsReadOnly = true;
                        b.Background = disabledBrush;
                    }
                    else
                    {
                        field.IsReadOnly = true;
                        field.Background = disabledBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both constructors. It builds the window, picks the support path, sets the
        /// title hint, binds the data provider to the singleton, and loads the distributor list for
        /// eligible users.
        /// </summary>
        private void RunCommonMethods(MainWindow mw)
        {
            // Must come before any control or resource below is touched, since InitializeComponent
            // creates them.
            InitializeComponent();

            _MainWindow = mw;
            
            #region SetPath Based on DevUser status & UserType
            // Rep_ServerPath is the default. The two branches below replace it only when
            // UserLibrary is AUTO.
            _SupportPath = PDU.Instance.Rep_ServerPath;

            // Administrators and the dev user are checked first. A dev user who is also INTERNAL
            // therefore gets the dev path, not the internal one.
            if ((PDU.Instance.UserType.ToUpper() == "ADMINISTRATOR" || PDU.Instance.User_Name == PDU.Instance.DevUser) && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {// DevUser
                _SupportPath = PDU.Instance.Dev_ServerPath;
            }
            else if ((PDU.Instance.UserType.ToUpper() == "INTERNAL" || PDU.Instance.UserType.ToUpper() == "SOLD") && PDU.Instance.UserLibrary.ToUpper() == "AUTO")
            {
                _SupportPath = PDU.Instance.Internal_ServerPath;
            }
            #endregion

            Title = "Distributor Settings";
            // The title suffix tells the user which keys Window_KeyDown answers. DEV and ADMIN
            // features get both ~ and F1, INTERNAL and SOLD get ~ only, and other features get no
            // hint.
            if (PDU.Instance.HardwareID != "Unauthorized")
            {
                if (PDU.Instance.UserFeatures.ToUpper() == "DEV" || PDU.Instance.UserFeatures.ToUpper() == "ADMIN")
                {
                    Title += " (Press ~, F1-Info)";
                }
                else if(PDU.Instance.UserFeatures.ToUpper() == "INTERNAL" || PDU.Instance.UserFeatures.ToUpper() == "SOLD")
                {
                    Title += " (Press ~)";
                }
            }

            var bgColor = new SolidColorBrush(SystemColors.WindowColor);
            InternalUseOnly1.Background = bgColor;
            // Points the XAML data provider at the singleton, so bound boxes read and write
            // DealerInformation.Instance directly.
            var objData = this.FindResource("DealerInfo") as ObjectDataProvider;
            objData.ObjectInstance = DealerInformation.Instance;

            // REP users and unauthorized hardware never load the list. Any exception during the
            // load is swallowed here and turns Ok off instead of stopping the window.
            if (PDU.Instance.HardwareID != "Unauthorized" && PDU.Instance.UserFeatures.ToUpper() != "REP" && Ok)
            {
                try
                {
                    PopulateCbDistributors();
                }
                catch
                {
                    Ok = false;
                }
            }
        }

        /// <summary>
        /// Loads the company map and adds each company name to the distributor drop-down in
        /// alphabetical order of Company_Name. Items are appended without clearing, which matches
        /// the single call made per window.
        /// </summary>
        private void PopulateCbDistributors()
        {
            // Retries once with a ThreadDelay if the service returns null, so a failing service
            // cannot keep the window from opening. If the retry also fails, the shared dictionary
            // keeps what it held and the list stays empty.
            var distributorCompanies = SQL_Quavivan.GetDistributorInformation("DistributorCompanies", "DistributorContacts");
            if(distributorCompanies == null)
            {
                Utilities.Utilities.ThreadDelay();

                distributorCompanies = SQL_Quavivan.GetDistributorInformation("DistributorCompanies", "DistributorContacts");
            }
            if (distributorCompanies == null)
                return;
            // Only reached with a non-null result, so the shared map is replaced only on success.
            DistributorCompanies = distributorCompanies;

            var sortedDistributors = DistributorCompanies.Values.Cast<DistributorCompany>().OrderBy(company => company.Company_Name);

            foreach (DistributorCompany company in sortedDistributors)
            {
                cbDistributors.Items.Add(company.Company_Name);
            }
        }

        #region Events
        /// <summary>
        /// The selected text is used as the dictionary key. A name that is not in the map skips
        /// straight to UpdateFields, which copies the boxes unchanged.
        /// </summary>
        private void cbDistributors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _SelectedCompany = cbDistributors.SelectedValue.ToString();

            try
            {
                if (DistributorCompanies.ContainsKey(_SelectedCompany))
                {
                    var company = DistributorCompanies[_SelectedCompany];

                    // These discount factors are set from the company record, and UpdateFields
                    // later sets them again from the separate company service call.
                    DealerInformation.Instance.DiscountAdjustment = company.DiscountAdjustment;
                    DealerInformation.Instance.SFDiscountAdjustment = company.SFDiscountAdjustment;

                    // Apply global markup adjustments from service
                    if (DistributorCompanies.ContainsKey(company.Company_Name))
                    {
                        DealerInformation.Instance.DiscountAdjustment = DistributorCompanies[company.Company_Name].DiscountAdjustment;
                        DealerInformation.Instance.SFDiscountAdjustment = DistributorCompanies[company.Company_Name].SFDiscountAdjustment;
                    }

                    tbCompanyName.Text = company.Company_Name;
                    tbabbrev.Text = company.Company_Name_Abbrev;

                    // The logo path is built by plain concatenation: a support path ending in a
                    // separator plus the file name a.png gives that path followed by
                    // LOGO\logos\a.png. A path to a missing file, or no file name at all, clears
                    // the logo box instead.
                    if (company.Company_Logo_Filename != string.Empty)
                    {
                        string DealerLogoPath = $"{_SupportPath}{"LOGO\\logos\\"}{company.Company_Logo_Filename}";
                        if (File.Exists(DealerLogoPath))
                            tbDealerLogo.Text = DealerLogoPath;
                        else
                            tbDealerLogo.Text = string.Empty;
                            
                    }
                    else
                        tbDealerLogo.Text = string.Empty;

                    this.UpdateLayout();

                    // The contact list is rebuilt for each company. Contacts are sorted by last
                    // name, shown as "First Last" with each word capitalized, and that shown text
                    // is later used as the contact key.
                    cbDistributorContact.Items.Clear();

                    var sortedContacts = company.Contacts.Values.Cast<DistributorContact>().OrderBy(contact => contact.Contact_Last_Name);

                    foreach (DistributorContact contact in sortedContacts)
                    {
                        var name = $"{contact.Contact_First_Name} {contact.Contact_Last_Name}";

                        name = Utilities.Utilities.CapitalizeWords(name);

                        cbDistributorContact.Items.Add(name);
                    }

                    // Setting index 0 raises the contact list's SelectionChanged, which fills the
                    // address fields from the first contact before this handler continues.
                    cbDistributorContact.SelectedIndex = 0;
                    cbDistributorContact.IsEnabled = true;

                    _MainWindow.Title = "PlayDesigner" + " (" + tbCompanyName.Text + ")";
                }

                // Runs even when the company was not found, so the singleton and adjustment
                // factors always follow the current box text.
                UpdateFields(false);
            }
            catch
            {
                MessageBox.Show("Error Populating cbDistributors ComboBox");
            }
        }

        /// <summary>
        /// Copies the text boxes into the shared DealerInformation singleton, then refreshes the
        /// adjustment factors from the service. When save is true, it also writes the values to the
        /// app config and persists them. If the service gives no company map, it stops after the
        /// copy. The client letter body is not copied here; its TextChanged
        /// handler keeps it in sync instead.
        /// </summary>
        private void UpdateFields(bool save)
        {
            DealerInformation.Instance.CompanyName = tbCompanyName.Text;
            DealerInformation.Instance.RepAbbrev = tbabbrev.Text;
            DealerInformation.Instance.SalesContactName = tbSalesContact.Text;
            DealerInformation.Instance.LogoImagePath = tbDealerLogo.Text;
            DealerInformation.Instance.AddressLine1 = tbStreet1.Text;
            DealerInformation.Instance.AddressLine2 = tbStreet2.Text;
            DealerInformation.Instance.AddressCity = tbCity.Text;
            DealerInformation.Instance.AddressState = tbState.Text;
            DealerInformation.Instance.AddressZip = tbZip.Text;
            DealerInformation.Instance.PhoneNumber = tbPhone.Text;
            DealerInformation.Instance.CellNumber = tbCell.Text;
            DealerInformation.Instance.FaxNumber = tbFax.Text;
            DealerInformation.Instance.Email = tbEmail.Text;

            // Apply global markup adjustments from service
            var Companies = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
            // Retried once, as the distributor list load is. The adjustments below need a
            // non-null company map, so a second null shows the connection error and keeps the
            // adjustments as they were.
            if(Companies == null)
            {
                Utilities.Utilities.ThreadDelay();
                Companies = SQL_Quavivan.GetDistributorCompanies("DistributorCompanies");
            }
            if (Companies == null)
            {
                MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // When the company name is not in the map, all three factors fall back to 1. For
            // example, a company name typed by hand that does not match any key gives
            // PriceAdjustment 1 and leaves prices unscaled.
            DealerInformation.Instance.PriceAdjustment = Companies.ContainsKey(DealerInformation.Instance.CompanyName) ? Companies[DealerInformation.Instance.CompanyName].PriceAdjustment : 1;
            // The price factor goes into the config on every call, even when save is false. It is
            // only persisted when something later calls SavePlayDesignerConfig.
            _MainWindow.PlayDesignerConfigSettings.PriceAdjustment = DealerInformation.Instance.PriceAdjustment;
            DealerInformation.Instance.DiscountAdjustment = Companies.ContainsKey(DealerInformation.Instance.CompanyName) ? Companies[DealerInformation.Instance.CompanyName].DiscountAdjustment : 1;
            DealerInformation.Instance.SFDiscountAdjustment = Companies.ContainsKey(DealerInformation.Instance.CompanyName) ? Companies[DealerInformation.Instance.CompanyName].SFDiscountAdjustment : 1;

            if (save)
            {
                _MainWindow.PlayDesignerConfigSettings.CompanyName = DealerInformation.Instance.CompanyName;
                _MainWindow.PlayDesignerConfigSettings.RepAbbrev = DealerInformation.Instance.RepAbbrev;
                _MainWindow.PlayDesignerConfigSettings.SalesContact = DealerInformation.Instance.SalesContactName;
                _MainWindow.PlayDesignerConfigSettings.LogoImagePath = DealerInformation.Instance.LogoImagePath;
                _MainWindow.PlayDesignerConfigSettings.AddressLine1 = DealerInformation.Instance.AddressLine1;
                _MainWindow.PlayDesignerConfigSettings.AddressLine2 = DealerInformation.Instance.AddressLine2;
                _MainWindow.PlayDesignerConfigSettings.AddressCity = DealerInformation.Instance.AddressCity;
                _MainWindow.PlayDesignerConfigSettings.AddressState = DealerInformation.Instance.AddressState;
                _MainWindow.PlayDesignerConfigSettings.AddresssZip = DealerInformation.Instance.AddressZip;
                _MainWindow.PlayDesignerConfigSettings.PhoneNumber = DealerInformation.Instance.PhoneNumber;
                _MainWindow.PlayDesignerConfigSettings.CellNumber = DealerInformation.Instance.CellNumber;
                _MainWindow.PlayDesignerConfigSettings.FaxNumber = DealerInformation.Instance.FaxNumber;
                _MainWindow.PlayDesignerConfigSettings.EmailAddress = DealerInformation.Instance.Email;
                _MainWindow.PlayDesignerConfigSettings.PriceAdjustment = DealerInformation.Instance.PriceAdjustment;

                _MainWindow.SavePlayDesignerConfig();
            }

            this.UpdateLayout();
        }

        /// <summary>
        /// A null selection, which happens while the list is being cleared, is ignored.
        /// </summary>
        private void cbDistributorContact_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbDistributorContact.SelectedValue != null)
            {
                var value = cbDistributorContact.SelectedValue.ToString();

                try
                {
                    // The lookup uses the shown text, meaning the capitalized "First Last" name. A
                    // contact whose key differs from that text leaves the boxes as they were and
                    // only runs UpdateFields.
                    if (DistributorCompanies.ContainsKey(_SelectedCompany) && DistributorCompanies[_SelectedCompany].Contacts.ContainsKey(value))
                    {
                        var contact = DistributorCompanies[_SelectedCompany].Contacts[value];

                        tbSalesContact.Text = value;
                        tbStreet1.Text = contact.Contact_Address;
                        // Contacts carry a single address line, so the second street line is
                        // blanked rather than left from the previous contact.
                        tbStreet2.Text = string.Empty;
                        tbCity.Text = contact.Contact_City;
                        tbState.Text = contact.Contact_State;
                        tbZip.Text = contact.Contact_Zip;
                        tbPhone.Text = contact.Contact_Phone;
                        tbCell.Text = contact.Contact_Cell;
                        tbFax.Text = contact.Contact_Fax;
                        tbEmail.Text = contact.Contact_Email;
                    }

                    UpdateFields(false);
                }
                catch
                {
                    MessageBox.Show("Error Populating cbDistributorContact ComboBox");
                }
            }
        }

        private void CheckForOverrideEmailSettings()
        {

        }

        private void ToggleDisabledFields()
        {
        }

        private void EnableSubmitKCD_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Entries 0 to 3 stand for the abbreviation, sales contact, email and company name, in
        /// that order. A false entry gives the box a thick red border and hooks up
        /// Field_TextChanged, which clears the red once the text passes. One message box is shown
        /// only if at least one entry is false.
        /// </summary>
        private void ColorValidationFields(List<bool> validationList)
        {
            var showToolTip = false;

            if (!validationList[0])
            {
                showToolTip = true;
                tbabbrev.BorderBrush = new SolidColorBrush(Colors.Red);
                tbabbrev.BorderThickness = new Thickness(2);
                tbabbrev.TextChanged += Field_TextChanged;
            }
            if (!validationList[1])
            {
                showToolTip = true;
                tbSalesContact.BorderBrush = new SolidColorBrush(Colors.Red);
                tbSalesContact.BorderThickness = new Thickness(2);
                tbSalesContact.TextChanged += Field_TextChanged;
            }
            if (!validationList[2])
            {
                showToolTip = true;
                tbEmail.BorderBrush = new SolidColorBrush(Colors.Red);
                tbEmail.BorderThickness = new Thickness(2);
                tbEmail.TextChanged += Field_TextChanged;
            }
            if (!validationList[3])
            {
                showToolTip = true;
                tbCompanyName.BorderBrush = new SolidColorBrush(Colors.Red);
                tbCompanyName.BorderThickness = new Thickness(2);
                tbCompanyName.TextChanged += Field_TextChanged;
            }

            if (showToolTip)
            {
                MessageBox.Show("Please fill out the field(s) marked in Red. These fields are required" + Environment.NewLine + "and must be filled out or you will not be able to submit KCD files.", "Missing Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// UpdateFields does not copy the letter body, so this handler is what keeps the
        /// singleton's letter body current as the user types.
        /// </summary>
        private void ClientLetterBodyText_TextChanged(object sender, TextChangedEventArgs e)
        {
            DealerInformation.Instance.ClientLetterBody = ClientLetterBodyText.Text;
        }

        /// <summary>
        /// Checks run only on boxes hooked up by ColorValidationFields. The abbreviation box passes
        /// at exactly 3 characters, so "ABC" passes and "AB" or "ABCD" turn red. The email box
        /// passes only when it contains both "@" and "."; missing either one turns it red. Any
        /// other box passes above 3 characters and turns red below 3. At exactly 3 characters its
        /// border is left as it was.
        /// </summary>
        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox)
            {
                var tb = sender as TextBox;

                if (tb.Name.ToString().ToUpper() == "TBABBREV")
                {
                    if (tb.Text.Length == 3)
                    {
                        tb.BorderThickness = new Thickness(1);
                        tb.BorderBrush = ColorHelper.GetBrushFromHexString("#FFABADB3");
                    }
                    else if (tb.Text.Length != 3)
                    {
                        tb.BorderThickness = new Thickness(2);
                        tb.BorderBrush = new SolidColorBrush(Colors.Red);
                    }
                }
                else if (tb.Name.ToString().ToUpper() == "TBEMAIL")
                {
                    if (tb.Text.Contains("@") && tb.Text.Contains("."))
                    {
                        tb.BorderThickness = new Thickness(1);
                        tb.BorderBrush = ColorHelper.GetBrushFromHexString("#FFABADB3");
                    }
                    else if (tb.Text.Contains("@") == false || tb.Text.Contains(".") == false || tb.Text.Contains("@") == false && tb.Text.Contains(".") == true)
                    {
                        tb.BorderThickness = new Thickness(2);
                        tb.BorderBrush = new SolidColorBrush(Colors.Red);
                    }
                }
                else if (tb.Text.Length > 3)
                {
                    tb.BorderThickness = new Thickness(1);
                    tb.BorderBrush = ColorHelper.GetBrushFromHexString("#FFABADB3");
                }
                else if (tb.Text.Length < 3)
                {
                    tb.BorderThickness = new Thickness(2);
                    tb.BorderBrush = new SolidColorBrush(Colors.Red);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a logo image. A confirmed pick writes the path into the box and the
        /// singleton. It then copies the singleton into the config and saves at once, so the choice
        /// persists even if the window is later cancelled.
        /// </summary>
        private void FindFile()
        {
            // FilterIndex counts from 1, so 4 preselects the "All files" entry in the filter list.
            var openFileDialog1 = new System.Windows.Forms.OpenFileDialog
            {
                Title = "Select Image File",
                Multiselect = false,
                Filter = "jpg files (*.jpg)|*.jpg|png files (*.png)|*.png|bmp files (*.bmp)|*.bmp|All files (*.*)|*.*",
                FilterIndex = 4
            };

            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbDealerLogo.Text = openFileDialog1.FileName;
                this.UpdateLayout();

                DealerInformation.Instance.LogoImagePath = tbDealerLogo.Text;
                // The price factor copied here is the one from the last UpdateFields call.
                _MainWindow.PlayDesignerConfigSettings.AddressCity = DealerInformation.Instance.AddressCity;
                _MainWindow.PlayDesignerConfigSettings.AddressLine1 = DealerInformation.Instance.AddressLine1;
                _MainWindow.PlayDesignerConfigSettings.AddressLine2 = DealerInformation.Instance.AddressLine2;
                _MainWindow.PlayDesignerConfigSettings.AddressState = DealerInformation.Instance.AddressState;
                _MainWindow.PlayDesignerConfigSettings.AddresssZip = DealerInformation.Instance.AddressZip;
                _MainWindow.PlayDesignerConfigSettings.CompanyName = DealerInformation.Instance.CompanyName;
                _MainWindow.PlayDesignerConfigSettings.EmailAddress = DealerInformation.Instance.Email;
                _MainWindow.PlayDesignerConfigSettings.FaxNumber = DealerInformation.Instance.FaxNumber;
                _MainWindow.PlayDesignerConfigSettings.LogoImagePath = DealerInformation.Instance.LogoImagePath;
                _MainWindow.PlayDesignerConfigSettings.PhoneNumber = DealerInformation.Instance.PhoneNumber;
                _MainWindow.PlayDesignerConfigSettings.CellNumber = DealerInformation.Instance.CellNumber;
                _MainWindow.PlayDesignerConfigSettings.SalesContact = DealerInformation.Instance.SalesContactName;
                _MainWindow.PlayDesignerConfigSettings.ClientLetterBody = DealerInformation.Instance.ClientLetterBody;
                _MainWindow.PlayDesignerConfigSettings.PriceAdjustment = DealerInformation.Instance.PriceAdjustment;

                _MainWindow.SavePlayDesignerConfig();
            }
        }

        private void btnFindFile_Click(object sender, RoutedEventArgs e)
        {
            FindFile();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FindFile();
        }

        /// <summary>
        /// After the user confirms, calls ApplicationSettingsBase.Upgrade. It then refills every
        /// box and the matching singleton field from the main window's config object. Nothing is
        /// saved until Save is pressed.
        /// </summary>
        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            var message_box_result = MessageBox.Show("Are you sure you wish to import your settings from the previous version?", "Import Settings", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (message_box_result == MessageBoxResult.Yes)
            {
                Properties.Settings.Default.Upgrade();

                tbCompanyName.Text = _MainWindow.PlayDesignerConfigSettings.CompanyName;
                DealerInformation.Instance.CompanyName = tbCompanyName.Text;
                tbabbrev.Text = _MainWindow.PlayDesignerConfigSettings.RepAbbrev;
                DealerInformation.Instance.RepAbbrev = tbabbrev.Text;
                tbSalesContact.Text = _MainWindow.PlayDesignerConfigSettings.SalesContact;
                DealerInformation.Instance.SalesContactName = tbSalesContact.Text;
                tbDealerLogo.Text = _MainWindow.PlayDesignerConfigSettings.LogoImagePath;
                DealerInformation.Instance.LogoImagePath = tbDealerLogo.Text;
                tbStreet1.Text = _MainWindow.PlayDesignerConfigSettings.AddressLine1;
                DealerInformation.Instance.AddressLine1 = tbStreet1.Text;
                tbStreet2.Text = _MainWindow.PlayDesignerConfigSettings.AddressLine2;
                DealerInformation.Instance.AddressLine2 = tbStreet2.Text;
                tbCity.Text = _MainWindow.PlayDesignerConfigSettings.AddressCity;
                DealerInformation.Instance.AddressCity = tbCity.Text;
                tbState.Text = _MainWindow.PlayDesignerConfigSettings.AddressState;
                DealerInformation.Instance.AddressState = tbState.Text;
                tbZip.Text = _MainWindow.PlayDesignerConfigSettings.AddresssZip;
                DealerInformation.Instance.AddressZip = tbZip.Text;
                tbPhone.Text = _MainWindow.PlayDesignerConfigSettings.PhoneNumber;
                DealerInformation.Instance.PhoneNumber = tbPhone.Text;
                tbCell.Text = _MainWindow.PlayDesignerConfigSettings.CellNumber;
                DealerInformation.Instance.CellNumber = tbCell.Text;
                tbFax.Text = _MainWindow.PlayDesignerConfigSettings.FaxNumber;
                DealerInformation.Instance.FaxNumber = tbFax.Text;
                tbEmail.Text = _MainWindow.PlayDesignerConfigSettings.EmailAddress;
                DealerInformation.Instance.Email = tbEmail.Text;
                ClientLetterBodyText.Text = _MainWindow.PlayDesignerConfigSettings.ClientLetterBody;
                DealerInformation.Instance.ClientLetterBody = ClientLetterBodyText.Text;
            }
        }

        /// <summary>
        /// Treats an empty or one-character string as failing. For example, "A" gives false and
        /// "AB" gives true.
        /// </summary>
        private bool TestField(string field)
        {
            if (field == "" || field.Length == 1)
                return false;
            else
                return true;
        }
        #endregion

        /// <summary>
        /// Uses the same gate as the distributor load. The ~ key, which is Key.Oem3 on US layouts,
        /// shows or hides the internal panel. F1 asks the main window for user information.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (PDU.Instance.HardwareID != "Unauthorized" && PDU.Instance.UserFeatures.ToUpper() != "REP" && Ok)
            {
                if (e.Key == Key.Oem3)
                {
                    if (InternalUseOnly1.Visibility == Visibility.Collapsed)
                    {
                        // The window height is switched together with the panel's visibility. Each
                        // press moves the pair between the two states.
                        Height = 533;
                        InternalUseOnly1.Visibility = Visibility.Visible;
                    }
                    else if (InternalUseOnly1.Visibility == Visibility.Visible)
                    {
                        Height = 465;
                        InternalUseOnly1.Visibility = Visibility.Collapsed;
                    }
                }
                else if (e.Key == Key.F1)
                {
                    if(PDU.Instance.UserFeatures.ToUpper() != "REP")
                    {
                        _MainWindow.GetUserInformation();
                    }
                }
            }
        }

        /// <summary>
        /// Takes only the red, green and blue parts. System.Drawing.Color.FromArgb with three
        /// arguments makes an opaque colour, so any brush transparency is lost.
        /// </summary>
        private System.Drawing.Color GetColorFromSolidColorBrush(SolidColorBrush sbColor)
        {
            return System.Drawing.Color.FromArgb(sbColor.Color.R, sbColor.Color.G, sbColor.Color.B);
        }

        #region Save & Cancel
        /// <summary>
        /// Saves all fields to the config settings
        /// </summary>
        private void BtnSaveAndExit_Click(object sender, RoutedEventArgs e)
        {
            // UpdateFields runs first so that the singleton holds the current box text and
            // service-based factors before they are copied into the config.
            UpdateFields(false);
            this.UpdateLayout();
            _MainWindow.PlayDesignerConfigSettings.AddressCity = DealerInformation.Instance.AddressCity;
            _MainWindow.PlayDesignerConfigSettings.AddressLine1 = DealerInformation.Instance.AddressLine1;
            _MainWindow.PlayDesignerConfigSettings.AddressLine2 = DealerInformation.Instance.AddressLine2;
            _MainWindow.PlayDesignerConfigSettings.AddressState = DealerInformation.Instance.AddressState;
            _MainWindow.PlayDesignerConfigSettings.AddresssZip = DealerInformation.Instance.AddressZip;
            _MainWindow.PlayDesignerConfigSettings.CompanyName = DealerInformation.Instance.CompanyName;
            _MainWindow.PlayDesignerConfigSettings.RepAbbrev = DealerInformation.Instance.RepAbbrev;
            _MainWindow.PlayDesignerConfigSettings.EmailAddress = DealerInformation.Instance.Email;
            _MainWindow.PlayDesignerConfigSettings.PhoneNumber = DealerInformation.Instance.PhoneNumber;
            _MainWindow.PlayDesignerConfigSettings.CellNumber = DealerInformation.Instance.CellNumber;
            _MainWindow.PlayDesignerConfigSettings.FaxNumber = DealerInformation.Instance.FaxNumber;
            _MainWindow.PlayDesignerConfigSettings.LogoImagePath = DealerInformation.Instance.LogoImagePath;
            _MainWindow.PlayDesignerConfigSettings.SalesContact = DealerInformation.Instance.SalesContactName;
            _MainWindow.PlayDesignerConfigSettings.ClientLetterBody = DealerInformation.Instance.ClientLetterBody;
            _MainWindow.PlayDesignerConfigSettings.PriceAdjustment = DealerInformation.Instance.PriceAdjustment;
            // Pushes the saved price factor to the main window's live setting as well, so it takes
            // effect without reloading the config.
            _MainWindow.PriceAdjustment = _MainWindow.PlayDesignerConfigSettings.PriceAdjustment;

            //Colors
            _MainWindow.PlayDesignerConfigSettings.DesignTab2DBackground = GetColorFromSolidColorBrush(_MainWindow.DesignTab2DBackgroundColor);
            // Both design background colours are read from the main window's current brushes and
            // saved together with the dealer fields.
            _MainWindow.PlayDesignerConfigSettings.DesignTab3DBackground = GetColorFromSolidColorBrush(_MainWindow.DesignTab3DBackgroundColor);

            // Persists everything set above in one call, before the window closes.
            _MainWindow.SavePlayDesignerConfig();

            Close();
        }

        /// <summary>
        /// Restores the snapshot before closing, so the singleton and the email check in
        /// Window_Closing see the values from when the window opened.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            RestoreInitialSettings();
            Close();
        }
        #endregion

        /// <summary>
        /// Runs on every close, whether from Save, Cancel or the title bar. _Validated becomes true
        /// only when the abbreviation has exactly 3 characters and the sales contact, email and
        /// company name are all non-empty. It then becomes false again when the singleton's email
        /// lacks "@" or ".". The close is never cancelled here.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Validate by length
            if (tbabbrev.Text.ToString() != "" && tbabbrev.Text.ToString().Length == 3 && tbSalesContact.Text.ToString() != "" && tbEmail.Text.ToString() != "" && tbCompanyName.Text.ToString() != "")
                _Validated = true;

            // Validate by Email Format
            if (!DealerInformation.Instance.Email.Contains("@") || !DealerInformation.Instance.Email.Contains("."))
                _Validated = false;

            // The main window title is rebuilt from the config's company name. After a Cancel, it
            // shows the last saved company rather than any distributor picked in this window.
            _MainWindow.Title = _MainWindow.PlayDesignerName + " (" + _MainWindow.PlayDesignerConfigSettings.CompanyName + ")";
        }
    }
}
