using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI.Exports
{
    public partial class RepQuoteSystem : Window
    {
        #region PDF Quote Functions

        #region General CreatePDF
        public void CreatePDF()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog SaveQuoteDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "PDF Files|*.pdf",
                };

                // Closing or cancelling the save dialog ends the export with no side effects on
                // the order.
                if (SaveQuoteDialog.ShowDialog() != true) return;

                string _FilePath = SaveQuoteDialog.FileName;

                // The order is refreshed from the form before the document is built, so the PDF
                // shows what is on screen even if it was edited after the last save.
                _CurrentOrder.ProjectName = ProjectNameTb.Text;
                _CurrentOrder.ProjectNumber = ProjectNumberTb.Text;
                // Update the Distributor
                _CurrentOrder.Distributor.CompanyName = DistCompanyNameTb.Text;
                _CurrentOrder.Distributor.City = DistCityTb.Text;
                _CurrentOrder.Distributor.State = DistStateTb.Text;
                _CurrentOrder.Distributor.PostalCode = DistZipTb.Text;

                // Update Shipping Info
                _CurrentOrder.ShipToName = ShipToNameTb.Text;
                _CurrentOrder.ShippingData.ShipAddress1 = ShipToAddressTb.Text;
                _CurrentOrder.ShippingData.ShipCity = ShipToCityTb.Text;
                _CurrentOrder.ShippingData.ShipState = ShipToStateTb.Text;
                _CurrentOrder.ShippingData.ShipPostalCode = ShipToZipTb.Text;

                // The document generator also receives _HasUnlockedItems as a separate argument.
                _CurrentOrder.HasUnlockedItems = _HasUnlockedItems;

                // Update Contact Info
                _CurrentOrder.ContactName = ContactNameTb.Text;

                // Check for the oversized material surcharge
                if (_SurchargeLineItem.Children.Count == 8)
                {
                    // The surcharge text box is the seventh child of the row. Its text has "¥"
                    // swapped for "$" before parsing, so GetDoubleFromCurrency receives a
                    // dollar-formatted string.
                    double surchargeValue = StringHelper.Numbers.GetDoubleFromCurrency((_SurchargeLineItem.Children[ 6 ] as TextBox).Text.Replace("¥", "$"));

                    // Update the order's surcharge value
                    _CurrentOrder.MaterialSurcharge = surchargeValue;

                    // Check if there is already a surcharge product
                    if (!_CurrentOrder.OrderDetails.ContainsKey("SURCHARGE"))
                    {
                        // Create the surcharge order detail
                        OrderDetail surcharge = new OrderDetail
                        {
                            ProductNum = "SURCHARGE",
                            Description = "Material price increase surcharge",
                            Qty = 1,
                            UnitPrice = surchargeValue,
                            Discount = 0,
                            SortOrder = _CurrentOrder.OrderDetails.Count + 1
                        };

                        // Append it to the order details
                        _CurrentOrder.OrderDetails.Add(surcharge.ProductNum, surcharge);
                    }
                }

                CreateQuoteDocument( _CurrentOrder, _FilePath, _HasUnlockedItems );
            }
            catch (Exception ex)
            {
                // A failure here is written only to the console and no PDF is produced;
                // CreateQuoteDocument shows its own failures to the user.
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Validate, Create PDF, Export, Save
        private void ValidateBtn_Click( object sender, RoutedEventArgs e )
        {
            string messageBoxText = validateQuote();

            if (messageBoxText != string.Empty)
                System.Windows.MessageBox.Show( messageBoxText, "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Hand );
            else
                System.Windows.MessageBox.Show( "Validation Successful", "Validation Successful", MessageBoxButton.OK, MessageBoxImage.None );
        }
        private void CreatePDFBtn_Click( object sender, RoutedEventArgs e )
        {
            // First validate that all the required information has been included - messageBoxText string will hold missing fields
            string messageBoxText = validateQuote();
            // Validation passing does not guarantee a save. SaveToDatabaseBtn_Click validates
            // again and can still be cancelled at the freight prompt or the duplicate-name prompt,
            // which is why CreatePDF waits on _CanProceed.
            if (messageBoxText == string.Empty)
            {
                // Since there were no messages, quote has been validated, now save to database
                SaveToDatabaseBtn_Click( null, null );

                // Create the PDF
                if ( _CanProceed ) CreatePDF();
            }
            else // if there is a message then throw a message box with the missing fields
                System.Windows.MessageBox.Show( messageBoxText, "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Hand );
        }
        private string validateQuote()
        {
            // Messages build up so that every missing field is reported together in one dialog.
            string messageBoxText = string.Empty; // Will hold the missing fields

            if ( ProjectNameTb.Text.Trim() == string.Empty ) messageBoxText += string.Format( "Please enter a Project Name.\n" );
            if ( ProjectNumberTb.Text.Trim() == string.Empty ) messageBoxText += string.Format( "Please enter a Project Number.\n" );
            if ( QuoteTypeCb.SelectedIndex == -1 ) messageBoxText += string.Format( "Please select a Quote Type.\n" );
            if ( ProjectTypeCb.SelectedIndex == -1 ) messageBoxText += string.Format( "Please select a Project Type.\n" );

            // If the contact text box is empty but the contact combo box is showing a selection,
            // that selection is copied into the text box. Validation therefore fills in the field
            // instead of reporting it missing.
            if ( ContactNameTb.Text.Trim() == string.Empty )
            {
                if ( ContactNameCb.Visibility == Visibility.Visible && ContactNameCb.SelectedIndex != -1 )
                {
                    string str = ContactNameCb.SelectionBoxItem.ToString();
                    ContactNameTb.Text = str;
                }
                else messageBoxText += string.Format( "Please enter a Contact Name.\n" );
            }

            // An order with no products fails validation.
            if ( _CurrentOrder.ProductList.Count <= 0 ) messageBoxText += string.Format( "Please add at least 1 line item.\n" );

            // Any entry in UnresolvedIssues blocks validation. These are the discount problems
            // flagged in red on the line items.
            if (UnresolvedIssues.Count > 0) messageBoxText += string.Format( "Please correct the discount on items marked in red.\n" );

            // An empty string means the quote is valid. Each failed rule adds its own line to the
            // result.
            return messageBoxText;
        }
        private void ExportXMLandCreatePDF( bool createPDF )
        {
            // Export the RepQuoteWindow
            bool success = DesignTabFunctions.GenerateAXQuoteOutputFromOrder( _MainWindow, _CurrentOrder, _AXQuoteExportWindow.Comments );

            // The PDF is created and the beeps play only when the ERP export reports success. A
            // failed export gives no feedback here.
            if ( success )
            {
                if ( createPDF ) CreatePDF();
                // These two beeps indicate a success
                Console.Beep( 1100, 40 );
                Console.Beep( 1300, 40 );
            }
        }
        private void ExportBtn_Click( object sender, RoutedEventArgs e )
        {
            if (sender is Button)
            {
                Button senderBtn = sender as Button;
                // A button with no Tag only exports. A Tag of "CREATEPDF", in any case, also
                // creates the PDF. Any other Tag does nothing.
                if(senderBtn.Tag == null) ExportXMLandCreatePDF( false );
                else
                    if(senderBtn.Tag != null && senderBtn.Tag.ToString().ToUpper() == "CREATEPDF") ExportXMLandCreatePDF( true );
            }
        }
        private void SaveToDatabaseBtn_Click( object sender, RoutedEventArgs e )
        {
            string messageBoxText = validateQuote(); // Will hold the missing fields

            if ( messageBoxText != string.Empty ) System.Windows.MessageBox.Show( messageBoxText, "Validation Failed", MessageBoxButton.OK, MessageBoxImage.Hand );
            else
            {
                // Freight counts as zero only when the box is empty or reads exactly "$0.00" after
                // trimming. Values such as "0" or "$0" pass this check without a prompt.
                if ( ShippingEstimateTb.Text == string.Empty || ShippingEstimateTb.Text.Trim() == "$0.00" )
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show( string.Format( "This quote has a freight value of zero, proceed?" ), "Freight Check", MessageBoxButton.YesNo, MessageBoxImage.Question );
                    // Answering No clears _CanProceed before returning, so the caller's PDF step
                    // does not run.
                    if ( result == MessageBoxResult.No )
                    {
                        _CanProceed = false;
                        return;
                    }
                    _CanProceed = true;
                }
                else
                {
                    _CanProceed = true;
                }
                // At this point the code above has always set _CanProceed to true, because the No
                // answer already returned.
                if ( _CanProceed )
                {
                    // First fill out the Shipping Data for the Quote
                    Shipping shipping = new Shipping
                    {
                        OrderID = QuoteNumberTb.Text.Trim(),
                        ShipName = ShipToNameTb.Text.Trim(),
                        ShipAddress1 = ShipToAddressTb.Text.Trim(),
                        ShipAddress2 = string.Empty,
                        ShipCity = ShipToCityTb.Text.Trim(),
                        ShipState = ShipToStateTb.Text.Trim(),
                        ShipPostalCode = ShipToZipTb.Text.Trim(),
                        ShipCountry = string.Empty
                    };

                    // The totals are copied straight from the text boxes as formatted strings, not
                    // as numbers. The quote is saved exactly as the screen shows it.
                    PDQuotesType quote = new PDQuotesType
                    {
                        QuoteNumber = QuoteNumberTb.Text.Trim(),
                        QuoteDate = QuoteDateTb.Text.Trim(),
                        QuoteType = QuoteTypeCb.SelectionBoxItem.ToString(),
                        HasUnlockedItems = _HasUnlockedItems,
                        CompanyName = DistCompanyNameTb.Text.Trim(),
                        SalesContactResponsible = ContactNameTb.Text.Trim(),
                        Designer = PDU.Instance.User_Name,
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
                        Notes = QuoteMemoTb.Text.Trim()
                    };

                    // Collect the Quote's line items
                    foreach (var child in QuoteLineItemStack.Children)
                    {
                        // Make sure it's the right type...
                        if ( child is StackPanel && (child as StackPanel).Tag != null && (child as StackPanel).Tag is OrderDetail )
                        {
                            // Cast the child, get it's order details
                            OrderDetail order = (child as StackPanel).Tag as OrderDetail;
                            // Add the line item orders to the quote
                            quote.LineItems.Add( order );
                        }
                    }

                    // The "Save to the database?" prompt appears only when the current user is the
                    // dev user. Every other user saves without being asked.
                    bool isDev = PDU.Instance.User_Name == PDU.Instance.DevUser;

                    MessageBoxResult saveToDb = MessageBoxResult.Yes;
                    if ( isDev )
                        saveToDb = System.Windows.MessageBox.Show( string.Format( "Save to the database?" ), "SQL", MessageBoxButton.YesNo, MessageBoxImage.Question );

                    // No database call is made unless the answer is Yes. Skipping the save leaves
                    // _CanProceed unchanged.
                    if ( saveToDb == MessageBoxResult.Yes )
                    {
                        // An empty project number is passed on every GetPDQuotes call in this
                        // method. The original comment ties this to checking for any "T"
                        // documents.
                        string projectNum = string.Empty; // Empty to allow checking for any "T" documents

                        // Collect the quotes from the database to check for an existing operation
                        List<SearchCriteria> criteria = new List<SearchCriteria>
                        { // Update the search query to only get the user's data
                            new SearchCriteria{ Name = "CompanyName", Value = PDU.Instance.Company_Name }
                        };

                        Dictionary<string, PDQuotesType> pdQuotes = SQL_Quavivan
                            .GetPDQuotes( _MainWindow, false, _QuotesTableName, criteria, projectNum, true, true );

                        // GetPDQuotes signals failure with null, so it is retried once after a
                        // pause; a second null shows the connection error and cancels the save.
                        if ( pdQuotes == null )
                        {
                            // Pause before trying again
                            Utilities.Utilities.ThreadDelay();
                            // Try to get quotes again
                            pdQuotes = SQL_Quavivan
                                .GetPDQuotes( _MainWindow, false, _QuotesTableName, criteria, projectNum, true, true );
                        }
                        if ( pdQuotes == null )
                        {
                            System.Windows.MessageBox.Show(
                                string.Format( "Unable to access the Quavivan Database Server.\nPlease wait and try again later." ),
                                "Unable to save Quote", MessageBoxButton.OK, MessageBoxImage.Hand );
                            _CanProceed = false;
                            return;
                        }

                        // When we make a Rev or a "T" doc, we need to update the files, else we just create a new one
                        bool forceUpdate = false;

                        // First check if it is a new quote
                        if ( quote.QuoteType == "Original" )
                        {
                            // Collect the quotes from the database to check for a duplicate of the Original Quote type
                            foreach (KeyValuePair<string, PDQuotesType> kvp in pdQuotes)
                            {
                                // Quotes whose Active flag is "0" are skipped, so only active
                                // quotes can trigger the duplicate-name prompt.
                                if ( kvp.Value.Active == "0" ) continue;

                                // The project name comparison ignores case. "Park A" and "PARK A"
                                // count as the same project and trigger the revision prompt.
                                if (kvp.Value.ProjectName.ToUpper() == quote.ProjectName.ToUpper())
                                {
                                    forceUpdate = true;
                                    break;
                                }
                            }
                        }

                        // If there is a duplicated project quote that matches the new quote then ask user how to proceed
                        if ( forceUpdate )
                        {
                            // Give them a chance to change the quote to a Rev by asking them if they would like to do so automatically
                            MessageBoxResult result = System.Windows.MessageBox.Show(
                                string.Format( "There is already a quote with the Project Name:\n{0}\n\nChange the Quote Type to Revision and Proceed?", quote.ProjectName ),
                                "Duplicate Project Name Detected", MessageBoxButton.YesNo );

                            // If they choose to save it as a revision then update the quote type
                            if ( result == MessageBoxResult.Yes )
                            {
                                // The type changes only on the local quote object. Once the user
                                // agrees, the save continues with "Revision" as the quote type.
                                quote.QuoteType = "Revision";

                                // Search all quote numbers in the table to see if the quote to update exists or not
                                pdQuotes = SQL_Quavivan
                                // returnAll == true, collect all quotes
                                .GetPDQuotes( _MainWindow, true, _QuotesTableName, null, projectNum, true, true );

                                if ( pdQuotes == null )
                                {
                                    // Pause before trying again
                                    Utilities.Utilities.ThreadDelay();
                                    // Try to get quotes again
                                    pdQuotes = SQL_Quavivan
                                    // returnAll == true, collect all quotes
                                    .GetPDQuotes( _MainWindow, true, _QuotesTableName, null, projectNum, true, true );
                                }
                                if ( pdQuotes == null )
                                {
                                    System.Windows.MessageBox.Show(
                                        string.Format( "Unable to access the Quavivan Database Server.\nPlease wait and try again later." ),
                                        "Unable to save Quote", MessageBoxButton.OK, MessageBoxImage.Hand );
                                    _CanProceed = false;
                                    return;
                                }

                                // If the pdQuotes doesn't have that Quote key then we can create a new entry
                                if ( !pdQuotes.ContainsKey( quote.QuoteNumber ) )
                                {
                                    // create the quote header for Quote server
                                    bool success = SQL_Quavivan.CreatePDQuotes( PDU.Instance.User_Name, quote, _QuotesTableName );
                                    // The new-entry create paths check the return value of
                                    // CreatePDQuotes. The replace paths in this method beep
                                    // no matter what they return.
                                    if ( success )
                                    {
                                        // These two beeps indicate a success
                                        Console.Beep( 500, 39 );
                                        Console.Beep( 800, 39 );
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show(
                                            string.Format( "Unable to access the Quavivan Database Server.\nPlease wait and try again later." ),
                                            "Unable to save Quote", MessageBoxButton.OK, MessageBoxImage.Hand );

                                        // Setting _CanProceed to false here stops
                                        // CreatePDFBtn_Click from building a PDF for a quote that
                                        // was never stored.
                                        _CanProceed = false;
                                        return;
                                    }
                                }
                                else
                                {
                                    // Pass a name with a "T" suffix to the method
                                    string originalQuoteNum = quote.QuoteNumber + "T";
                                    // Order matters here. The existing record is first renamed to
                                    // the quote number plus "T", and then that renamed record is
                                    // trashed. This frees the plain quote number for
                                    // CreatePDQuotes on the next line. The results of these three
                                    // calls are not checked, and the success beeps play
                                    // regardless.
                                    SQL_Quavivan.UpdateQuoteNumber( PDU.Instance.User_Name, quote.QuoteNumber, originalQuoteNum, _QuotesTableName );
                                    // Trash the original quote
                                    SQL_Quavivan.TrashPDQuotes( PDU.Instance.User_Name, originalQuoteNum, _QuotesTableName );
                                    // Now that the previous quote has been trashed, we can create a new entry for the revision
                                    SQL_Quavivan.CreatePDQuotes( PDU.Instance.User_Name, quote, _QuotesTableName );

                                    // These two beeps indicate a success
                                    Console.Beep( 500, 39 );
                                    Console.Beep( 800, 39 );
                                }

                                // The window closes after both the create path and the replace
                                // path. Callers that run code after this method, such as
                                // CreatePDFBtn_Click, are therefore working with a closed window.
                                Close();
                            }
                            else _CanProceed = false;
                        }
                        else
                        { // Otherwise proceed normally
                            // Search all quote numbers in the table to see if the quote to update exists or not
                            pdQuotes = SQL_Quavivan
                            // returnAll == true, collect all quotes
                            .GetPDQuotes( _MainWindow, true, _QuotesTableName, null, projectNum, true, true );

                            // This is the same single retry as above. The lookup here uses
                            // returnAll true with no criteria, so every quote number in the table
                            // is searched, not just this company's.
                            if ( pdQuotes == null )
                            {
                                // Pause before trying again
                                Utilities.Utilities.ThreadDelay();
                                // Try to get quotes again
                                pdQuotes = SQL_Quavivan
                                // returnAll == true, collect all quotes
                                .GetPDQuotes( _MainWindow, true, _QuotesTableName, null, projectNum, true, true );
                            }
                            if ( pdQuotes == null )
                            {
                                System.Windows.MessageBox.Show(
                                    string.Format( "Unable to access the Quavivan Database Server.\nPlease wait and try again later." ),
                                    "Unable to save Quote", MessageBoxButton.OK, MessageBoxImage.Hand );
                                _CanProceed = false;
                                return;
                            }

                            // If the pdQuotes doesn't have that Quote key then we can create a new entry
                            if ( !pdQuotes.ContainsKey( quote.QuoteNumber ) )
                            {
                                // create the quote header for Quote server
                                bool success = SQL_Quavivan.CreatePDQuotes( PDU.Instance.User_Name, quote, _QuotesTableName );
                                if ( success )
                                {
                                    // These two beeps indicate a success
                                    Console.Beep( 500, 39 );
                                    Console.Beep( 800, 39 );
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show(
                                        string.Format( "Unable to access the Quavivan Database Server.\nPlease wait and try again later." ),
                                        "Unable to save Quote", MessageBoxButton.OK, MessageBoxImage.Hand );
                                    _CanProceed = false;
                                    return;
                                }
                            }
                            else
                            {
                                // Pass a name with a "T" suffix to the method
                                string originalQuoteNum = quote.QuoteNumber + "T";
                                // This repeats the rename-to-"T", trash, then create sequence from
                                // the revision branch, for the case where the quote number already
                                // exists in the table.
                                SQL_Quavivan.UpdateQuoteNumber( PDU.Instance.User_Name, quote.QuoteNumber, originalQuoteNum, _QuotesTableName );
                                // Trash the original quote
                                SQL_Quavivan.TrashPDQuotes( PDU.Instance.User_Name, originalQuoteNum, _QuotesTableName );
                                // Now that the previous quote has been trashed, we can create a new entry for the revision
                                SQL_Quavivan.CreatePDQuotes( PDU.Instance.User_Name, quote, _QuotesTableName );

                                // These two beeps indicate a success
                                Console.Beep( 500, 39 );
                                Console.Beep( 800, 39 );
                            }

                            // When the duplicate check finds nothing, the window closes after the
                            // save just as it does in the revision branch.
                            Close();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Given a minimum and Maximum parameter, this function will:
        /// 1) returns a pseudo-randomly generated integer, as a double-precision floating point number, greater than or equal to minimum and less than maximum.
        /// 2) Generate a hexadecimal value of the random number.
        /// 3) Convert to a string of the hexadecimal value to pass on to the code calling this.
        /// </summary>
        /// <param name="min">This is the first number for the range of pseudo-random number to be generated.</param>
        /// <param name="max">This is the maximum number for the range of pseudo-random number to be generated.</param>
        /// <returns>A hexadecimal string generated from a rounded number between the previously passed in min and maximum range.</returns>
        private static string GenerateQuoteNumber( double min, double max )
        {
            // Convert.ToInt32 throws OverflowException when the rounded value falls outside the
            // Int32 range.
            int result = Convert.ToInt32( GetRandomNumber( min, max ) );

            string int_string_value = result.ToString();

            // The number is returned as uppercase hex with no padding. For example, 255 becomes
            // "FF".
            string hexValue = result.ToString( "X" );

            string hex_value_string = hexValue.ToString();

            return hexValue.ToString();
        }

        /// <summary>
        /// This code snippet is used to return a random number between the two parameters that have been passed into the method.
        /// Just be aware that the "minimum" parameter is inclusive, while the maximum parameter is NOT inclusive.
        /// </summary>
        /// <param name="minimum">This is the first number for the range of pseudo-random number to be generated.</param>
        /// <param name="maximum">This is the maximum number for the range of pseudo-random number to be generated.</param>
        /// <returns></returns>
        public static double GetRandomNumber( double minimum, double maximum )
        {
            // A new Random is created on each call. Calls made very close together can share a
            // seed and return the same number.
            Random random = new Random();

            // The result is rounded to a whole number, and midpoints round to even. Because of
            // this rounding, the maximum itself can be returned, despite the summary above. For
            // example, with a range of 0 to 10, a draw of 9.7 returns 10.
            return Math.Round( ( ( random.NextDouble() * ( maximum - minimum ) ) + minimum ), 0 );
        }
        #endregion

        #region General Editing Per Quote
        private void DesignerCb_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if ( sender is ComboBox && DesignerCb != null )
            {
                ComboBox cb = (ComboBox)sender;
                //Specify the type of Combobox Item in order to retrieve the selected value
                string selectedValue = (cb.Items[ cb.SelectedIndex ] as ComboBoxItem).Content.ToString();
                //The ComboBoxItem has a Tag property, lets cast it
                ComboBoxItem cbItem = cb.Items[ cb.SelectedIndex ] as ComboBoxItem;
                QuavivanDesigner SelectedDesigner = cbItem.Tag as QuavivanDesigner;

                if ( SelectedDesigner != null )
                {
                    // Names are compared after trimming, and the stored value is written only when
                    // it actually differs.
                    if ( ProjectProperties.Instance.SalesTakerFirstName.Trim() != SelectedDesigner.FirstName.Trim() )
                        ProjectProperties.Instance.SalesTakerFirstName = SelectedDesigner.FirstName;
                    if ( ProjectProperties.Instance.SalesTakerLastName.Trim() != SelectedDesigner.LastName.Trim() )
                        ProjectProperties.Instance.SalesTakerLastName = SelectedDesigner.LastName;
                }
            }
        }
        #endregion

        #region Edit Customer
        private void CustomerCb_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Resetting SelectedIndex to -1, as the cancel and reset handlers do, triggers this
            // handler, and this check makes it do nothing in that case.
            if ( CustomerCb.SelectedIndex != -1 )
            {
                string customerValue = CustomerCb.SelectedValue.ToString();
                try
                {
                    if ( _DistributorCompanies.ContainsKey( customerValue ) )
                    {
                        DistributorCompany selectedCompany = _DistributorCompanies[ customerValue ];

                        // Store the temporary values for editing
                        TempDistCompanyName = selectedCompany.Company_Name;
                        TempAbbrev = selectedCompany.Company_Name_Abbrev;
                        TempDistAddress = selectedCompany.Company_Address;
                        TempDistCity = selectedCompany.Company_City;
                        TempDistState = selectedCompany.Company_State;
                        TempDistZip = selectedCompany.Company_Zip;

                        // Set the quote values
                        DistCompanyNameTb.Text = TempDistCompanyName;
                        DistAddressTb.Text = TempDistAddress;
                        DistCityTb.Text = TempDistCity;
                        DistStateTb.Text = TempDistState;
                        DistZipTb.Text = TempDistZip;
                        
                        // Get the customer terms for the AX customer with the selected dist account abbrev
                        if ( DesignTabFunctions.AXCustomersDictionary.Count > 0 )
                        {
                            // The AX customer is matched on account number against the distributor
                            // abbreviation, ignoring case and surrounding spaces. The first match
                            // wins.
                            var axCustomers = DesignTabFunctions.AXCustomersDictionary.Values.Where( data => data.OurAccountNum.Trim().ToUpper() == selectedCompany.Company_Name_Abbrev.Trim().ToUpper() );

                            if ( axCustomers.Count() > 0 ) CustomerData = axCustomers.First();
                            else CustomerData = null;
                            // Fix the account mapping for this distributor
                            if ( selectedCompany.Company_Name_Abbrev.Trim().ToUpper() == "KCI" ) CustomerData = DesignTabFunctions.AXCustomersDictionary[ "100407" ];
                        }

                        // The term code "50/50N30" is shown as "50% / Net 30". Any other code is
                        // shown as it is, and when no customer is found the default "50% / Net 30"
                        // is used.
                        TermsTb.Text = 
                            CustomerData != null 
                            ? CustomerData.PaymTermId == "50/50N30" ? "50% / Net 30" : CustomerData.PaymTermId
                            : "50% / Net 30";
                        _CurrentOrder.Terms = TermsTb.Text;

                        // Get the Contacts
                        ContactNameCb.Items.Clear();
                        int item = 0;
                        int selected_item = -1;
                        foreach ( var contact in selectedCompany.Contacts.Values )
                        {
                            string contactName = string.Format( "{0} {1}", contact.Contact_First_Name, contact.Contact_Last_Name );

                            // The contact that matches the current contact name, ignoring case and
                            // spaces, is preselected. If none matches, the index stays -1 and
                            // nothing is selected.
                            if ( ContactNameTb.Text.ToUpper().Trim() == contactName.ToUpper().Trim() )
                                selected_item = item;

                            ContactNameCb.Items.Add( contactName );
                            item++;
                        }
                        ContactNameCb.SelectedIndex = selected_item;
                        ContactNameCb.IsEnabled = true;
                    }
                }
                catch
                {
                }
            }
        }
        private void EditCustomerBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CustomerControlsStack.Visibility == Visibility.Collapsed)
            {
                // The current values are saved first so that CancelCustomerBtn_Click can restore
                // them.
                StoredDistCompanyName = DistCompanyNameTb.Text;
                StoredDistAddress = DistAddressTb.Text;
                StoredDistCity = DistCityTb.Text;
                StoredDistState = DistStateTb.Text;
                StoredDistZip = DistZipTb.Text;
                StoredContactName = ContactNameTb.Text;

                // The distributor list is fetched only once. After that the cached dictionary is
                // reused.
                if (_DistributorCompanies == null || _DistributorCompanies.Count == 0)
                    _DistributorCompanies = SQL_Quavivan.GetDistributorQuoteInformation( "DistributorCompanies", "DistributorContacts" );

                // This retries once if the distributor query returns null. If it is still null,
                // the connection error is shown and edit mode does not open.
                if ( _DistributorCompanies == null )
                {
                    // Delay before trying again
                    Utilities.Utilities.ThreadDelay();
                    // Get ready to try again
                    _DistributorCompanies = SQL_Quavivan.GetDistributorQuoteInformation( "DistributorCompanies", "DistributorContacts" );
                }
                if ( _DistributorCompanies == null )
                {
                    System.Windows.MessageBox.Show( "Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error );
                    return;
                }

                // Company names are added every time edit mode opens. The combo box is never
                // cleared here, so reopening it adds the same names again.
                foreach (var comp in _DistributorCompanies.Values)
                {
                    CustomerCb.Items.Add( comp.Company_Name );
                }

                CustomerControlsStack.Visibility = Visibility.Visible;

                ContactNameTb.Visibility = Visibility.Collapsed;
                ContactNameCb.Visibility = Visibility.Visible;

                DistCompanyNameTb.Background = Brushes.White;
                DistAddressTb.Background = Brushes.White;
                DistCityTb.Background = Brushes.White;
                DistStateTb.Background = Brushes.White;
                DistZipTb.Background = Brushes.White;

                EditCustomerBtn.Content = "\uE081";
                EditCustomerBtn.Style = RefreshLineItemsBtn.Style;

                // The same button switches between edit and save by swapping its Click handler.
                // Each path has to remove the old handler before adding the new one, or a single
                // click would run both.
                EditCustomerBtn.Click -= new RoutedEventHandler( EditCustomerBtn_Click );
                EditCustomerBtn.Click += new RoutedEventHandler( CheckMarkBtn_Click );

                EditCustomerBtn.ToolTip = "Save Changes";
            }
        }
        private void CheckMarkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button checkmarkBtn = sender as Button;

                // Store the datas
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

                // SelectionBoxItem is an empty object when nothing is selected, so confirming
                // without a contact sets an empty contact name.
                ContactNameTb.Text = ContactNameCb.SelectionBoxItem.ToString();

                checkmarkBtn.Content = "\uE104";
                checkmarkBtn.Style = AddLineItemBtn.Style;

                checkmarkBtn.Click -= new RoutedEventHandler( CheckMarkBtn_Click );
                checkmarkBtn.Click += new RoutedEventHandler( EditCustomerBtn_Click );

                checkmarkBtn.ToolTip = "Edit Customer";

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;
            }
        }
        private void GetCustomerFromDistSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(
                "Are you sure you wish to set the customer information to the current Distributor Settings?",
                "Reset Customer Information", MessageBoxButton.YesNo, MessageBoxImage.Question );

            if ( result == MessageBoxResult.Yes )
            {
                // Change the Selected Index of the Customer box to reflect the change
                CustomerCb.SelectedIndex = -1;
                ContactNameCb.SelectedIndex = -1;

                // The current distributor is looked up from the order's CustomerID only the first
                // time, then kept for later use.
                if ( _CurrentDistributor == null )
                    _CurrentDistributor = GetDistributorNameFromAbbrev( _CurrentOrder.CustomerID, _DistributorDictionary );

                // Update Distributor Information
                DistCompanyNameTb.Text = _CurrentDistributor.CompanyName;
                // The two address lines are joined with ", ". If Address2 is empty, the result
                // ends with a trailing ", ".
                DistAddressTb.Text = string.Format( "{0}, {1}", _CurrentDistributor.Address1, _CurrentDistributor.Address2 );
                DistCityTb.Text = string.Format( "{0}", _CurrentDistributor.City );
                DistStateTb.Text = string.Format( "{0}", _CurrentDistributor.State );
                DistZipTb.Text = string.Format( "{0}", _CurrentDistributor.PostalCode );
                ContactNameTb.Text = string.Format( "{0} {1}",
                    ProjectProperties.Instance.SalesResponsibleFirstName,
                    ProjectProperties.Instance.SalesResponsibleLastName
                    );

                // Do the fields are back to normal version
                DistCompanyNameTb.Background = Brushes.WhiteSmoke;
                DistAddressTb.Background = Brushes.WhiteSmoke;
                DistCityTb.Background = Brushes.WhiteSmoke;
                DistStateTb.Background = Brushes.WhiteSmoke;
                DistZipTb.Background = Brushes.WhiteSmoke;

                EditCustomerBtn.Content = "\uE104";
                EditCustomerBtn.Style = AddLineItemBtn.Style;

                EditCustomerBtn.Click -= new RoutedEventHandler( CheckMarkBtn_Click );
                EditCustomerBtn.Click += new RoutedEventHandler( EditCustomerBtn_Click );

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;
            }
        }
        private void CancelCustomerBtn_Click( object sender, RoutedEventArgs e )
        {
            if ( sender is Button )
            {
                // Resetting the combo boxes first means their selection handlers find nothing
                // selected and leave the fields alone. The stored values are then restored without
                // being overwritten.
                CustomerCb.SelectedIndex = -1;
                ContactNameCb.SelectedIndex = -1;

                Button cancelBtn = sender as Button;

                // Revert the datas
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

                EditCustomerBtn.Content = "\uE104";
                EditCustomerBtn.Style = AddLineItemBtn.Style;

                EditCustomerBtn.Click -= new RoutedEventHandler( CheckMarkBtn_Click );
                EditCustomerBtn.Click += new RoutedEventHandler( EditCustomerBtn_Click );

                ContactNameTb.Visibility = Visibility.Visible;
                ContactNameCb.Visibility = Visibility.Collapsed;
                CustomerControlsStack.Visibility = Visibility.Collapsed;
            }
        }
        private void EditShipToBtn_Click(object sender, RoutedEventArgs e)
        {
            // Edit mode for ship-to opens only when the controls are Hidden, not Collapsed. The
            // check must match how the panel is hidden elsewhere.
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

                EditShipToBtn.Content = "\uE081";
                EditShipToBtn.Style = RefreshLineItemsBtn.Style;

                EditShipToBtn.Click -= new RoutedEventHandler( EditShipToBtn_Click );
                EditShipToBtn.Click += new RoutedEventHandler( CheckMarkShipBtn_Click );

                // Enable the Text Boxes
                ShipToNameTb.IsReadOnly = false;
                ShipToAddressTb.IsReadOnly = false;
                ShipToCityTb.IsReadOnly = false;
                ShipToStateTb.IsReadOnly = false;
                ShipToZipTb.IsReadOnly = false;
            }
        }
        #endregion

        #endregion
    }
}
