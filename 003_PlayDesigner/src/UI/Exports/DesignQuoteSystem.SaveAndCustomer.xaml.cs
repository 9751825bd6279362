/*
 * Runs the quote window's save, export and PDF actions, and the in-place editing of the billing
 * customer and ship-to blocks. A PDF request first runs validateQuote, then
 * SaveToDatabaseBtn_Click, which sets the shared _CanProceed flag. If that flag is still true,
 * CreatePDF copies the form into _CurrentOrder and writes the document. Customer editing is a
 * small state machine driven by one button whose Click handler is swapped between edit and
 * confirm: Stored* fields keep the pre-edit values for cancel, and Temp* fields hold the last
 * customer picked in CustomerCb for confirm. Ship-to editing follows the same pattern with its own
 * Stored* fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using System.Windows.Markup;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Printing;
using Newtonsoft.Json.Linq;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for DesignQuoteSystem.xaml
    /// </summary>
    public partial class DesignQuoteSystem : Window
    {
        /// <summary>
        /// Creates a PDF document containing Order Details
        /// </summary>
        public void CreatePDF()
        {
            // Create the output filename
            try
            {
                // If the user cancels the dialog, nothing below runs and _CurrentOrder is left
                // untouched.
                Microsoft.Win32.SaveFileDialog sf = new Microsoft.Win32.SaveFileDialog();
                sf.Filter = "PDF Files|*.pdf";
                if (sf.ShowDialog() == true)
                {
                    string filename = sf.FileName;

                    // The text boxes are copied into _CurrentOrder only here, just before the
                    // document is built, so the PDF reflects what is on screen even if it was
                    // never saved.
                    _CurrentOrder.ProjectName = ProjectNameTb.Text;
                    _CurrentOrder.ProjectNumber = ProjectNumberTb.Text;
                    _CurrentOrder.Distributor.CompanyName = DistCompanyNameTb.Text;
                    _CurrentOrder.Distributor.City = DistCityTb.Text;
                    _CurrentOrder.Distributor.State = DistStateTb.Text;
                    _CurrentOrder.Distributor.PostalCode = DistZipTb.Text;

                    _CurrentOrder.ShipToName = ShipToNameTb.Text;
                    _CurrentOrder.ShippingData.ShipAddress1 = ShipToAddressTb.Text;
                    _CurrentOrder.ShippingData.ShipCity = ShipToCityTb.Text;
                    _CurrentOrder.ShippingData.ShipState = ShipToStateTb.Text;
                    _CurrentOrder.ShippingData.ShipPostalCode = ShipToZipTb.Text;

                    _CurrentOrder.ContactName = ContactNameTb.Text;
                    // The surcharge row is read only when its panel has exactly 9 children; child
                    // 6 is taken as the amount box. With any other child count, MaterialSurcharge
                    // keeps its previous value and no surcharge line is added. Any "¥" in the text
                    // is replaced with "$" before the currency parse.
                    if (_SurchargeLineItem.Children.Count == 9)
                    {
                        double surcharge = StringHelper.Numbers.GetDoubleFromCurrency((_SurchargeLineItem.Children[6] as TextBox).Text.Replace("¥", "$"));
                        _CurrentOrder.MaterialSurcharge = surcharge;
                        // The surcharge line is added only if no SURCHARGE detail exists yet,
                        // so repeated exports do not add it twice.
                        if (!_CurrentOrder.OrderDetails.ContainsKey("SURCHARGE"))
                        {
                            // SortOrder places the surcharge after all existing details; for
                            // example, with 4 details present it gets SortOrder 5.
                            var surchargeDetail = new OrderDetail()
                            {
                                ProductNum = "SURCHARGE",
                                Description = "Material price increase surcharge",
                                Qty = 1,
                                UnitPrice = surcharge,
                                Discount = 0.0,
                                SortOrder = _CurrentOrder.OrderDetails.Count + 1
                            };
                            _CurrentOrder.OrderDetails.Add(surchargeDetail.ProductNum, surchargeDetail);
                        }
                    }

                    // Receives the updated _CurrentOrder and the path the user chose.
                    CreateQuoteDocument(_CurrentOrder, filename);
                }
            }
            catch (Exception ex)
            {
                // A failure here is written only to the console and no PDF is produced;
                // CreateQuoteDocument shows its own failures to the user.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The order matters: validation, then save, then PDF. validateQuote runs here and again
        /// inside the save handler, so a passing result here is checked a second time.
        /// </summary>
        private void CreatePDFBtn_Click(object sender, RoutedEventArgs e)
        {
            // Perform validation
            string quoteIssues = validateQuote();
            // Saving runs first, and the PDF is created only if the save left _CanProceed true:
            // the freight check and a failed database save clear it.
            if (quoteIssues == string.Empty)
            {
                // Null sender and args are fine because the save handler reads neither. Its
                // prompts, including the freight check and the save confirmation, appear before
                // any PDF dialog.
                SaveToDatabaseBtn_Click(null, null);
                // If the user answers No to "Save to the database?", _CanProceed remains true from
                // the freight check, so the PDF is still produced without a save. The replace path
                // for an existing quote also leaves it true.
                if (_CanProceed)
                    CreatePDF();
            }
            else
            {
                MessageBox.Show(quoteIssues, "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one message by appending a line for each failed check, each ending in "\n"; an
        /// empty string means the quote passed. For example, a missing project name plus no line
        /// items gives "Please enter a Project Name.\nPlease add at least 1 line item.\n". This is
        /// not a pure check: it can also fill ContactNameTb.
        /// </summary>
        private string validateQuote()
        {
            var issues = string.Empty;

            // A selected designer whose displayed text is blank or whitespace counts as no
            // selection.
            if (DesignerCb.SelectedIndex == -1 || DesignerCb.SelectionBoxItem.ToString().Trim() == string.Empty)
                issues += string.Format("Please select a Designer.\n");

            if (ProjectNameTb.Text.Trim() == string.Empty)
                issues += string.Format("Please enter a Project Name.\n");

            if (ProjectNumberTb.Text.Trim() == string.Empty)
                issues += string.Format("Please enter a Project Number.\n");

            if (QuoteTypeCb.SelectedIndex == -1)
                issues += string.Format("Please select a Quote Type.\n");

            if (ProjectTypeCb.SelectedIndex == -1)
                issues += string.Format("Please select a Project Type.\n");

            // While the customer editor is open, the contact combo box is visible. In that state
            // its current selection is copied into the empty text box, which satisfies the check
            // instead of adding an issue.
            if (ContactNameTb.Text.Trim() == string.Empty)
            {
                if (ContactNameCb.Visibility == Visibility.Visible && ContactNameCb.SelectedIndex != -1)
                {
                    string selectedItem = ContactNameCb.SelectionBoxItem.ToString();
                    ContactNameTb.Text = selectedItem;
                }
                else
                    issues += string.Format("Please enter a Contact Name.\n");
            }

            // The check uses ProductList, not OrderDetails or the line-item panels.
            if (!(_CurrentOrder.ProductList.Count > 0))
                issues += string.Format("Please add at least 1 line item.\n");

            // Any entry in UnresolvedIssues blocks the quote, whatever its content.
            if (UnresolvedIssues.Count > 0)
            {
                issues += string.Format("Please correct the discount on items marked in red.\n");
            }

            return issues; ;
        }

        /// <summary>
        /// Runs neither validateQuote nor the database save. When GenerateAXQuoteOutputFromOrder
        /// returns false, nothing else happens here: no PDF and no beeps.
        /// </summary>
        private void ExportXMLandCreatePDF(bool createPDF)
        {
            var validItems = DesignTabFunctions.GenerateAXQuoteOutputFromOrder(_MainWindow, _CurrentOrder, _AXQuoteExportWindow.Comments);

            if (validItems)
            {
                if (createPDF)
                    CreatePDF();

                // Two short rising beeps are the only success signal on this path.
                Console.Beep(1100, 40);
                Console.Beep(1300, 40);
            }
        }

        /// <summary>
        /// A button with no Tag exports only. A Tag equal to "CREATEPDF", compared
        /// case-insensitively, exports and then creates the PDF. Any other Tag, or a sender that is
        /// not a Button, does nothing.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag == null)
                    ExportXMLandCreatePDF(false);
                else if (btn.Tag != null && btn.Tag.ToString().ToUpper() == "CREATEPDF")
                    ExportXMLandCreatePDF(true);
            }
        }

        /// <summary>
        /// On a validation failure _CanProceed is not touched, so it keeps whatever value an
        /// earlier call left. CreatePDFBtn_Click only reaches this method after its own validation
        /// has passed.
        /// </summary>
        private void SaveToDatabaseBtn_Click(object sender, RoutedEventArgs e)
        {
            // First validate the items
            var issues = validateQuote();
            if (issues != string.Empty)
                MessageBox.Show(issues, "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            else
            {
                // Only an empty box or exactly "$0.00" after trimming triggers the prompt; other
                // spellings of zero, such as "0", pass without asking.
                if (ShippingEstimateTb.Text == string.Empty || ShippingEstimateTb.Text.Trim() == "$0.00")
                {
                    var res = MessageBox.Show(string.Format("This quote has a freight value of zero, proceed?"), "Freight Check", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.No)
                    {
                        _CanProceed = false;
                        return;
                    }
                    else
                    {
                        _CanProceed = true;
                    }
                }
                else
                {
                    _CanProceed = true;
                }

                if (_CanProceed)
                {
                    // Every field comes from the trimmed ship-to boxes, except Address2 and
                    // Country, which are always empty.
                    var shipping = new Shipping
                    {
                        OrderID = QuoteNumberTb.Text.Trim(),
                        ShipName = ShipToNameTb.Text.Trim(),
                        ShipAddress1 = ShipToAddressTb.Text.Trim(),
                        ShipAddress2 = string.Empty,
                        ShipCity = ShipToCityTb.Text.Trim(),
                        ShipState = ShipToStateTb.Text.Trim(),
                        ShipPostalCode = ShipToZipTb.Text.Trim(),
                        ShipCountry = string.Empty,
                    };
                    // Totals and freight are stored as the displayed text strings rather than
                    // parsed numbers. The surcharge values come from _CurrentOrder and
                    // _InternalSettings, not from the surcharge row on screen.
                    var quote = new PDQuotesType()
                    {
                        QuoteNumber = QuoteNumberTb.Text.Trim(),
                        QuoteDate = QuoteDateTb.Text.Trim(),
                        QuoteType = QuoteTypeCb.SelectionBoxItem.ToString(),
                        CompanyName = DistCompanyNameTb.Text.Trim(),
                        SalesContactResponsible = ContactNameTb.Text.Trim(),
                        Designer = DesignerCb.SelectionBoxItem.ToString(),
                        ProjectName = ProjectNameTb.Text.Trim(),
                        ProjectNumber = ProjectNumberTb.Text.Trim(),
                        ProjectType = ProjectTypeCb.SelectionBoxItem.ToString(),
                        City = ShipToCityTb.Text.Trim(),
                        State = ShipToStateTb.Text.Trim(),
                        Zip = ShipToZipTb.Text.Trim(),
                        OrderRetail = RetailSubtotalTb.Text.Trim(),
                        OrderCost = DiscountedSubtotalTb.Text.Trim(),
                        Freight = ShippingEstimateTb.Text.Trim(),
                        TotalCost = CostTotalTb.Text.Trim(),
                        TotalRetail = RetailTotalTb.Text.Trim(),
                        ShippingData = shipping,
                        SurchargeAmount = _CurrentOrder.SurchargeAmount,
                        SurchargePercent = _InternalSettings.SurchargePercent,
                        SurchargeStartDate = _InternalSettings.SurchargeStartDate,
                        SurchargeEndDate = _InternalSettings.SurchargeEndDate,
                        Notes = QuoteMemoTb.Text.Trim(),
                    };

                    // Line items are collected in the on-screen order of QuoteLineItemStack. Only
                    // StackPanel children whose Tag is an OrderDetail count; any other child, or
                    // an untagged panel, is skipped.
                    foreach (var child in QuoteLineItemStack.Children)
                    {
                        if (child is StackPanel && (child as StackPanel).Tag != null && (child as StackPanel).Tag is OrderDetail)
                        {
                            var detail = (child as StackPanel).Tag as OrderDetail;
                            quote.LineItems.Add(detail);
                        }
                    }

                    // Answering No skips the database work entirely and leaves _CanProceed at
                    // true.
                    var res = MessageBox.Show(string.Format("Save to the database?"), "SQL", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        var filter = string.Empty;

                        // Loads all existing quotes keyed by quote number, with an empty filter.
                        // The result only decides between inserting a new row and replacing an
                        // existing one.
                        var quoteDict = SQL_Quavivan.GetPDQuotes(_MainWindow, true, _QuotesTableName, null, filter, true, true);
                        // Retries once after a delay if GetPDQuotes returns null; a second null
                        // shows the connection error below.
                        if (quoteDict == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            quoteDict = SQL_Quavivan.GetPDQuotes(_MainWindow, true, _QuotesTableName, null, filter, true, true);
                        }
                        if (quoteDict != null)
                        {
                            if (!quoteDict.ContainsKey(quote.QuoteNumber)) // Only create the entry if it doesn't already exist
                            {
                                // A failed insert clears _CanProceed and returns, so
                                // CreatePDFBtn_Click will not produce a PDF for this quote.
                                if (!SQL_Quavivan.CreatePDQuotes(PDU.Instance.User_Name, quote, _QuotesTableName))
                                {
                                    MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                    _CanProceed = false;
                                    return;
                                }
                                Console.Beep(500, 39);
                                Console.Beep(800, 39);
                            }
                            else
                            {
                                // Replaces an existing quote in three steps. The old row is
                                // renamed with a "T" suffix so the number is free, the renamed row
                                // is trashed, and the new record is inserted. For example, quote
                                // "A1B2" becomes "A1B2T", then "A1B2T" is trashed and a new "A1B2"
                                // is created. None of these three results is checked, so the beeps
                                // and _CanProceed = true follow whatever they return.
                                var tempName = quote.QuoteNumber + "T";
                                SQL_Quavivan.UpdateQuoteNumber(PDU.Instance.User_Name, quote.QuoteNumber, tempName, _QuotesTableName);
                                SQL_Quavivan.TrashPDQuotes(PDU.Instance.User_Name, tempName, _QuotesTableName);
                                SQL_Quavivan.CreatePDQuotes(PDU.Instance.User_Name, quote, _QuotesTableName);
                                Console.Beep(500, 39);
                                Console.Beep(800, 39);
                            }
                        }
                        else
                        {
                            // Reached only when both the first load and the retry returned null.
                            MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            _CanProceed = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Random QuoteNum Generator
        /// </summary>
        /// <returns></returns>
        private static string GenerateQuoteNumber(double min, double max)
        {
            // Rounds a random value in the given range to an int and returns it as uppercase
            // hexadecimal. For example, a rounded value of 43981 gives "ABCD". The maximum must
            // fit in an int, or Convert.ToInt32 throws OverflowException.
            int ProdNumber = Convert.ToInt32(GetRandomNumber(min, max));
            string s = ProdNumber.ToString();
            string hexValue = ProdNumber.ToString("X");
            var hexResult = hexValue.ToString();
            return hexValue.ToString();
        }

        /// <summary>
        /// NextDouble is in [0, 1), so the scaled value is in [minimum, maximum). Math.Round uses
        /// its default rounding to even, so the result can reach maximum itself; for example,
        /// minimum 10, maximum 20 and NextDouble 0.96 give 19.6, which rounds to 20.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum);
        }



        /// <summary>
        /// Copies the chosen designer's first and last names into ProjectProperties. The DesignerCb
        /// null check skips the handler while that field is not yet assigned. The item's Tag must
        /// be a QuavivanDesigner, or nothing is copied.
        /// </summary>
        private void DesignerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                if (DesignerCb != null)
                {
                    ComboBox designerCb = (ComboBox)sender;
                    string designerName = ((designerCb.Items[designerCb.SelectedIndex] as ComboBoxItem)).Content.ToString();

                    ComboBoxItem item = designerCb.Items[designerCb.SelectedIndex] as ComboBoxItem;
                    QuavivanDesigner designer = item.Tag as QuavivanDesigner;
                    if (designer != null)
                    {
                        // The comparison is on trimmed names, but the untrimmed name is stored, so
                        // names that differ only in surrounding spaces are left as they are.
                        if (ProjectProperties.Instance.SalesTakerFirstName.Trim() != designer.FirstName.Trim())
                            ProjectProperties.Instance.SalesTakerFirstName = designer.FirstName;
                        if (ProjectProperties.Instance.SalesTakerLastName.Trim() != designer.LastName.Trim())
                            ProjectProperties.Instance.SalesTakerLastName = designer.LastName;
                    }

                }
            }
        }

        /// <summary>
        /// Runs while the customer editor is open. It writes the chosen company into the Temp*
        /// fields and the billing boxes at once, looks up its customer record, sets the payment
        /// terms and rebuilds the contact list. Any exception inside is swallowed, which can leave
        /// the form partly updated. Resetting the selection to -1 elsewhere re-enters this handler
        /// but does nothing.
        /// </summary>
        private void CustomerCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CustomerCb.SelectedIndex != -1)
            {
                var distCompanyName = CustomerCb.SelectedValue.ToString();

                try
                {
                    if (_DistributorCompanies.ContainsKey(distCompanyName))
                    {
                        var distCompany = _DistributorCompanies[distCompanyName];
                        // The Temp* fields are what CheckMarkBtn_Click later writes back when the
                        // user confirms.
                        TempDistCompanyName = distCompany.Company_Name;
                        TempAbbrev = distCompany.Company_Name_Abbrev;

                        TempDistAddress = distCompany.Company_Address;
                        TempDistCity = distCompany.Company_City;
                        TempDistState = distCompany.Company_State;
                        TempDistZip = distCompany.Company_Zip;

                        DistCompanyNameTb.Text = TempDistCompanyName;
                        DistAddressTb.Text = TempDistAddress;
                        DistCityTb.Text = TempDistCity;
                        DistStateTb.Text = TempDistState;
                        DistZipTb.Text = TempDistZip;

                        // If the customer dictionary is empty, CustomerData keeps its value from
                        // any earlier selection.
                        if (DesignTabFunctions.AXCustomersDictionary.Count > 0)
                        {
                            // Matches the company abbreviation against OurAccountNum, ignoring
                            // case and surrounding spaces. The first match wins; with no match,
                            // CustomerData is cleared.
                            var filteredData = DesignTabFunctions.AXCustomersDictionary.Values.Where(data => data.OurAccountNum.Trim().ToUpper() == distCompany.Company_Name_Abbrev.Trim().ToUpper());
                            if (filteredData.Count() > 0)
                                CustomerData = filteredData.First();
                            else
                                CustomerData = null;

                            // For the abbreviation "SOLVALIA", the customer record is always the
                            // dictionary entry "100407", whatever the search found. The indexer
                            // throws if that key is absent, and the catch below swallows the
                            // error.
                            if (distCompany.Company_Name_Abbrev.Trim().ToUpper() == "SOLVALIA")
                                CustomerData = DesignTabFunctions.AXCustomersDictionary["100407"];
                        }

                        // With no customer record, or PaymTermId "50/50N30", terms show as "50% /
                        // Net 30"; otherwise the raw PaymTermId is shown. For example, "N30"
                        // appears as "N30".
                        TermsTb.Text = (CustomerData != null) ? (CustomerData.PaymTermId == "50/50N30") ? "50% / Net 30" : CustomerData.PaymTermId : "50% / Net 30";
                        _CurrentOrder.Terms = TermsTb.Text;

                        // Contacts are listed as "First Last". The one matching the current
                        // contact text, ignoring case and surrounding spaces, is preselected; if
                        // several match, the last one wins. With no match the index stays -1, so
                        // validateQuote will not copy a contact from the combo box.
                        ContactNameCb.Items.Clear();

                        var count = 0;
                        var selectedIndex = -1;
                        foreach (DistributorContact contact in distCompany.Contacts.Values)
                        {
                            var contactString = string.Format("{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name);
                            if (ContactNameTb.Text.ToUpper().Trim() == contactString.ToUpper().Trim())
                                selectedIndex = count;

                            ContactNameCb.Items.Add(contactString);
                            count++;
                        }
                        ContactNameCb.SelectedIndex = selectedIndex;
                        ContactNameCb.IsEnabled = true;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Acts only while the customer controls are collapsed, that is, when not already editing.
        /// The current billing values are saved in the Stored* fields so CancelCustomerBtn_Click
        /// can restore them.
        /// </summary>
        private void EditCustomerBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CustomerControlsStack.Visibility == Visibility.Collapsed)
            {
                // Store our original Billing Company and Address
                StoredDistCompanyName = DistCompanyNameTb.Text;
                StoredDistAddress = DistAddressTb.Text;
                StoredDistCity = DistCityTb.Text;
                StoredDistState = DistStateTb.Text;
                StoredDistZip = DistZipTb.Text;
                StoredContactName = ContactNameTb.Text;

                // The company list is loaded from the database once and reused while it is
                // non-empty. A null result gets one delayed retry, and a second null aborts with
                // an error before the editor opens.
                if (_DistributorCompanies == null || _DistributorCompanies.Count == 0)
                    _DistributorCompanies = SQL_Quavivan.GetDistributorQuoteInformation("DistributorCompanies", "DistributorContacts");

                // Retries once after a delay if the company list did not load.
                if (_DistributorCompanies == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _DistributorCompanies = SQL_Quavivan.GetDistributorQuoteInformation("DistributorCompanies", "DistributorContacts");
                }
                if (_DistributorCompanies == null)
                {
                    MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Company names are appended in the dictionary's enumeration order.
                foreach (DistributorCompany distCompany in _DistributorCompanies.Values)
                {
                    CustomerCb.Items.Add(distCompany.Company_Name);
                }

                // Swaps the contact text box for the combo box, which validateQuote uses to detect
                // edit mode, and turns the billing boxes white.
                CustomerControlsStack.Visibility = Visibility.Visible;
                ContactNameTb.Visibility = Visibility.Collapsed;
                ContactNameCb.Visibility = Visibility.Visible;

                DistCompanyNameTb.Background = Brushes.White;
                DistAddressTb.Background = Brushes.White;
                DistCityTb.Background = Brushes.White;
                DistStateTb.Background = Brushes.White;
                DistZipTb.Background = Brushes.White;

                // Save Check Box
                EditCustomerBtn.Content = "\uE081";
                EditCustomerBtn.Style = RefreshLineItemsBtn.Style;
                EditCustomerBtn.Click -= EditCustomerBtn_Click;
                EditCustomerBtn.Click += CheckMarkBtn_Click;
                EditCustomerBtn.ToolTip = "Save Changes";
            }
        }

        /// <summary>
        /// Confirms the customer edit. The billing boxes are set from the Temp* fields, so they
        /// show the company last chosen in CustomerCb rather than any text typed into them during
        /// editing.
        /// </summary>
        private void CheckMarkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;

                // Restore our Billing Company and Address
                DistCompanyNameTb.Text = TempDistCompanyName;
                DistAddressTb.Text = TempDistAddress;
                DistCityTb.Text = TempDistCity;
                DistStateTb.Text = TempDistState;
                DistZipTb.Text = TempDistZip;

                DistCompanyNameTb.Background = Brushes.WhiteSmoke;
                DistAddressTb.Background = Brushes.WhiteSmoke;
                DistCityTb.Background = Brushes.WhiteSmoke;
                DistStateTb.Background = Brushes.WhiteSmoke;
                DistZipTb.Background = Brushes.WhiteSmoke;

                // The contact becomes whatever the combo box currently displays.
                ContactNameTb.Text = ContactNameCb.SelectionBoxItem.ToString();

                // Restores the button to its edit glyph and style and swaps its handler back to
                // EditCustomerBtn_Click.
                btn.Content = "\uE104";
                btn.Style = AddLineItemBtn.Style;
                btn.Click -= CheckMarkBtn_Click;
                btn.Click += EditCustomerBtn_Click;
                btn.ToolTip = "Edit Customer";

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;

                // Receives the abbreviation of the company last chosen in CustomerCb.
                ShowQuoteReminder(TempAbbrev);
            }
        }

        /// <summary>
        /// After confirmation, replaces the billing block with the current distributor settings and
        /// leaves edit mode. Clearing both combo selections first means the CustomerCb handler sees
        /// -1 and changes nothing.
        /// </summary>
        private void GetCustomerFromDistSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            var res = MessageBox.Show("Are you sure you wish to set the customer information to the current Distributor Settings?", "Reset Customer Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                CustomerCb.SelectedIndex = -1;
                ContactNameCb.SelectedIndex = -1;

                // The distributor is resolved lazily from the order's CustomerID and then cached
                // in _CurrentDistributor for later calls.
                if (_CurrentDistributor == null)
                    _CurrentDistributor = GetDistributorNameFromAbbrev(_CurrentOrder.CustomerID, _DistributorDictionary);

                DistCompanyNameTb.Text = _CurrentDistributor.CompanyName;
                // Address1 and Address2 are always joined with ", ", so an empty Address2 leaves a
                // trailing separator; for example, "12 Main St" becomes "12 Main St, ".
                DistAddressTb.Text = string.Format("{0}, {1}", _CurrentDistributor.Address1, _CurrentDistributor.Address2);
                DistCityTb.Text = string.Format("{0}", _CurrentDistributor.City);
                DistStateTb.Text = string.Format("{0}", _CurrentDistributor.State);
                DistZipTb.Text = string.Format("{0}", _CurrentDistributor.PostalCode);

                // The contact comes from the project's sales-responsible names, not from the
                // distributor's contacts.
                ContactNameTb.Text = string.Format("{0} {1}", ProjectProperties.Instance.SalesResponsibleFirstName, ProjectProperties.Instance.SalesResponsibleLastName);

                DistCompanyNameTb.Background = Brushes.WhiteSmoke;
                DistAddressTb.Background = Brushes.WhiteSmoke;
                DistCityTb.Background = Brushes.WhiteSmoke;
                DistStateTb.Background = Brushes.WhiteSmoke;
                DistZipTb.Background = Brushes.WhiteSmoke;

                // Resets the button to its edit state, as CheckMarkBtn_Click does, but does not
                // reset its tooltip.
                EditCustomerBtn.Content = "\uE104";
                EditCustomerBtn.Style = AddLineItemBtn.Style;
                EditCustomerBtn.Click -= CheckMarkBtn_Click;
                EditCustomerBtn.Click += EditCustomerBtn_Click;

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;

                ShowQuoteReminder(_CurrentDistributor.RepAbbrev);
            }
        }

        /// <summary>
        /// Abandons the customer edit by restoring the Stored* values saved when editing began. The
        /// Temp* fields are left as they are, and no quote reminder is shown.
        /// </summary>
        private void CancelCustomerBtn_Click (object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                CustomerCb.SelectedIndex = -1;
                ContactNameCb.SelectedIndex = -1;

                Button cancelBtn = sender as Button;
                DistCompanyNameTb.Text = StoredDistCompanyName;
                DistAddressTb.Text = StoredDistAddress;
                DistCityTb.Text = StoredDistCity;
                DistStateTb.Text = StoredDistState;
                DistZipTb.Text = StoredDistZip;

                DistCompanyNameTb.Background = Brushes.WhiteSmoke;
                DistAddressTb.Background = Brushes.WhiteSmoke;
                DistCityTb.Background = Brushes.WhiteSmoke;
                DistStateTb.Background = Brushes.WhiteSmoke;
                DistZipTb.Background = Brushes.WhiteSmoke;

                ContactNameTb.Text = StoredContactName;

                // Same button reset as the other exits from customer editing.
                EditCustomerBtn.Content = "\uE104";
                EditCustomerBtn.Style = AddLineItemBtn.Style;
                EditCustomerBtn.Click -= CheckMarkBtn_Click;
                EditCustomerBtn.Click += EditCustomerBtn_Click;

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Ship-to editing uses Hidden rather than Collapsed, so the layout keeps its space, and it
        /// acts only while the stack is Hidden. The current values are saved in the StoredShipTo*
        /// fields for cancel, and the boxes become editable.
        /// </summary>
        private void EditShipToBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ShipToControlsStack.Visibility == Visibility.Hidden)
            {
                StoredShipToName = ShipToNameTb.Text.ToString();
                StoredShipToAddress = ShipToAddressTb.Text.ToString();
                StoredShipToCity = ShipToCityTb.Text.ToString();
                StoredShipToState = ShipToStateTb.Text.ToString();
                StoredShipToZip = ShipToZipTb.Text.ToString();

                ShipToNameTb.Background = Brushes.White;
                ShipToAddressTb.Background = Brushes.White;
                ShipToCityTb.Background = Brushes.White;
                ShipToStateTb.Background = Brushes.White;
                ShipToZipTb.Background = Brushes.White;

                ShipToControlsStack.Visibility = Visibility.Visible;

                // Save Check Box
                EditShipToBtn.Content = "\uE081";
                EditShipToBtn.Style = RefreshLineItemsBtn.Style;
                EditShipToBtn.Click -= EditShipToBtn_Click;
                EditShipToBtn.Click += CheckMarkShipBtn_Click;

                ShipToNameTb.IsReadOnly = false;
                ShipToAddressTb.IsReadOnly = false;
                ShipToCityTb.IsReadOnly = false;
                ShipToStateTb.IsReadOnly = false;
                ShipToZipTb.IsReadOnly = false;
            }
        }

        /// <summary>
        /// Confirms the ship-to edit, keeping the typed text, and locks the boxes again. The
        /// trimmed values go to the project's delivery properties; _CurrentOrder receives them only
        /// when CreatePDF copies the boxes.
        /// </summary>
        private void CheckMarkShipBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                // Returns the button to edit mode and its handler to EditShipToBtn_Click.
                btn.Content = "\uE104";
                btn.Style = AddLineItemBtn.Style;
                btn.Click -= CheckMarkShipBtn_Click;
                btn.Click += EditShipToBtn_Click;

                ShipToNameTb.IsReadOnly = true;
                ShipToAddressTb.IsReadOnly = true;
                ShipToCityTb.IsReadOnly = true;
                ShipToStateTb.IsReadOnly = true;
                ShipToZipTb.IsReadOnly = true;

                ShipToNameTb.Background = Brushes.WhiteSmoke;
                ShipToAddressTb.Background = Brushes.WhiteSmoke;
                ShipToCityTb.Background = Brushes.WhiteSmoke;
                ShipToStateTb.Background = Brushes.WhiteSmoke;
                ShipToZipTb.Background = Brushes.WhiteSmoke;

                // Values are trimmed here, while the text boxes keep any surrounding spaces.
                ProjectProperties.Instance.DeliveryLocationName = ShipToNameTb.Text.Trim();
                ProjectProperties.Instance.DeliveryStreetAddress = ShipToAddressTb.Text.Trim();
                ProjectProperties.Instance.DeliveryCity = ShipToCityTb.Text.Trim();
                ProjectProperties.Instance.DeliveryState = ShipToStateTb.Text.Trim();
                ProjectProperties.Instance.DeliveryZip = ShipToZipTb.Text.Trim();
                ShipToControlsStack.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Restores the values saved when ship-to editing began, locks the boxes and resets the
        /// button. The project's delivery properties are not touched.
        /// </summary>
        private void CancelShipToBtn_Click(object sender, RoutedEventArgs e)
        {
            ShipToNameTb.Text = StoredShipToName;
            ShipToAddressTb.Text = StoredShipToAddress;
            ShipToCityTb.Text = StoredShipToCity;
            ShipToStateTb.Text = StoredShipToState;
            ShipToZipTb.Text = StoredShipToZip;

            ShipToNameTb.Background = Brushes.WhiteSmoke;
            ShipToAddressTb.Background = Brushes.WhiteSmoke;
            ShipToCityTb.Background = Brushes.WhiteSmoke;
            ShipToStateTb.Background = Brushes.WhiteSmoke;
            ShipToZipTb.Background = Brushes.WhiteSmoke;

            ShipToNameTb.IsReadOnly = true;
            ShipToAddressTb.IsReadOnly = true;
            ShipToCityTb.IsReadOnly = true;
            ShipToStateTb.IsReadOnly = true;
            ShipToZipTb.IsReadOnly = true;

            EditShipToBtn.Content = "\uE104";
            EditShipToBtn.Style = AddLineItemBtn.Style;
            EditShipToBtn.Click -= CheckMarkShipBtn_Click;
            EditShipToBtn.Click += EditShipToBtn_Click;

            ShipToControlsStack.Visibility = Visibility.Hidden;
        }
    }
}
