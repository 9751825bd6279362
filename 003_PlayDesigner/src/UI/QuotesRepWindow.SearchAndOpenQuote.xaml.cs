/*
 * Handles the quote search window's report export, paging, quote opening, new-quote creation and
 * the start of price-quotation PDF output. The export and search handlers share window state:
 * _ReportLinetems, _PageNumber, _PageSize, _RecordCount and _SelectedQuote, plus QuoteDataSource,
 * which maps a source table name and a role ("Details", "Components", "Shipping") to a database
 * table name. Paging and filter changes update that state and then call RequestSearch, usually
 * from page 1. Opening a quote loads its details and shipping on first use, builds an Order,
 * passes it to the main window's CreateNewQuote, and closes this window. The PDF part computes a
 * page count from the order's line count before building and saving the pages.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using PlayDesigner.Utilities.SpeechFunctions;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PlayDesigner.UI
{
    /// <summary>Interaction logic for QuotesRepWindow.xaml</summary>
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// Copies the report rows to the clipboard as tab-separated text, one header line, one line
        /// per quote and a totals line, so the result can be pasted into a spreadsheet. A search
        /// request for page 1 runs first, and nothing is copied when _ReportLinetems is then empty.
        /// </summary>
        private void Report_ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            RequestSearch(1);

            if (_ReportLinetems.Count > 0)
            {
                try
                {
                    // Both dictionaries start empty rather than null, so a selection that fills
                    // only one of them still leaves the other safe for ContainsKey during the
                    // export.
                    Dictionary<string, Shipping> PlayShipping = new Dictionary<string, Shipping>();
                    Dictionary<string, Shipping> RepShipping = new Dictionary<string, Shipping>();
                    // The table selection decides which shipping dictionaries are fetched: "All"
                    // fills both, each single-table choice fills only PlayShipping (internal
                    // tables) or RepShipping (rep tables). Any other selection fetches nothing and
                    // rows keep the shipping data they already carry.
                    switch (_TableCbSelection)
                    {
                        case "All":
                            PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesTableName]["Shipping"]);
                            // A null result counts as a failed query and is retried once
                            // after ThreadDelay. If it is still null, an export with
                            // location data fails into the catch below.
                            if (PlayShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesTableName]["Shipping"]);
                            }

                            RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesTableName]["Shipping"]);
                            if (RepShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesTableName]["Shipping"]);
                            }
                            break;

                        case "PDQuotes":
                            PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesTableName]["Shipping"]);
                            if (PlayShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesTableName]["Shipping"]);
                            }
                            break;

                        case "PDQuotes.Archive":
                            PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesArchiveTableName]["Shipping"]);
                            if (PlayShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                PlayShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_InternalQuotesArchiveTableName]["Shipping"]);
                            }
                            break;

                        case "PDRepQuotes":
                            RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesTableName]["Shipping"]);
                            if (RepShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesTableName]["Shipping"]);
                            }
                            break;

                        case "PDRepQuotes.Archive":
                            RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesArchiveTableName]["Shipping"]);
                            if (RepShipping == null)
                            {
                                Utilities.Utilities.ThreadDelay();
                                RepShipping = Utilities.SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_RepQuotesArchiveTableName]["Shipping"]);
                            }
                            break;
                    }

                    // linecount is only used for the "#" column, printed as linecount + 1, so rows
                    // are numbered from 1.
                    double linecount = 0;
                    double totalRetail = 0.0;
                    double totalCost = 0.0;
                    double totalFreight = 0.0;
                    string clipString = string.Empty;
                    // With LocationDataChkb checked, four location columns (City, State, Zip,
                    // Country) sit between ProjectType and OrderRetail, giving 20 columns instead
                    // of 16; the header, each row and the totals line all follow the same choice.
                    if (LocationDataChkb.IsChecked == true)
                        clipString = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\n",
                            "#", "QuoteDate", "QuoteNumber", "QuoteType", "QuoteOrigin", "CompanyName", "SalesContactResponsible", "Designer", "ProjectName", "ProjectNumber", "ProjectType",
                            "City", "State", "Zip", "Country", "OrderRetail", "OrderCost", "Freight", "TotalCost", "TotalRetail");
                    else
                        clipString = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\n",
                            "#", "QuoteDate", "QuoteNumber", "QuoteType", "QuoteOrigin", "CompanyName", "SalesContactResponsible", "Designer", "ProjectName", "ProjectNumber", "ProjectType",
                            "OrderRetail", "OrderCost", "Freight", "TotalCost", "TotalRetail");

                    foreach (PDQuotesType lineitem in _ReportLinetems)
                    {
                        totalRetail = totalRetail + lineitem.TotalRetailValue;
                        totalCost = totalCost + lineitem.TotalCostValue;
                        totalFreight = totalFreight + lineitem.TotalFreightValue;
                        // DateTime.Parse throws on a quote date it cannot read, which ends the
                        // whole export in the catch below with nothing copied.
                        DateTime quoteDateTime = DateTime.Parse(lineitem.QuoteDate);
                        string quoteDate = quoteDateTime.ToString("MM/dd/yyyy");
                        if (LocationDataChkb.IsChecked == true)
                        {
                            // Internal and archived internal rows look up PlayShipping, rep and
                            // archived rep rows look up RepShipping, each by QuoteNumber. A row
                            // with no entry keeps whatever ShippingData it already had; if that is
                            // null, reading ShipCity throws and the export stops in the catch.
                            if (lineitem.SourceTable == "PDQuotes")
                            {
                                if (PlayShipping.ContainsKey(lineitem.QuoteNumber))
                                    lineitem.ShippingData = PlayShipping[lineitem.QuoteNumber];
                            }
                            else if (lineitem.SourceTable == "PDQuotes.Archive")
                            {
                                if (PlayShipping.ContainsKey(lineitem.QuoteNumber))
                                    lineitem.ShippingData = PlayShipping[lineitem.QuoteNumber];
                            }
                            else if (lineitem.SourceTable == "PDRepQuotes")
                            {
                                if (RepShipping.ContainsKey(lineitem.QuoteNumber))
                                    lineitem.ShippingData = RepShipping[lineitem.QuoteNumber];
                            }
                            else if (lineitem.SourceTable == "PDRepQuotes.Archive")
                            {
                                if (RepShipping.ContainsKey(lineitem.QuoteNumber))
                                    lineitem.ShippingData = RepShipping[lineitem.QuoteNumber];
                            }
                            clipString = clipString
                            + string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}\t{18}\t{19}\n",
                            linecount + 1, lineitem.QuoteDate, lineitem.QuoteNumber, lineitem.QuoteType, lineitem.QuoteOrigin, lineitem.CompanyName, lineitem.SalesContactResponsible, lineitem.Designer, lineitem.ProjectName,
                            lineitem.ProjectNumber, lineitem.ProjectType, lineitem.ShippingData.ShipCity, lineitem.ShippingData.ShipState, lineitem.ShippingData.ShipPostalCode,
                            lineitem.ShippingData.ShipCountry, lineitem.OrderRetailValue, lineitem.OrderCostValue, lineitem.TotalFreightValue, lineitem.TotalCostValue, lineitem.TotalRetailValue);
                        }
                        else
                        {
                            clipString = clipString
                            + string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\n",
                            linecount + 1, lineitem.QuoteDate, lineitem.QuoteNumber, lineitem.QuoteType, lineitem.QuoteOrigin, lineitem.CompanyName, lineitem.SalesContactResponsible, lineitem.Designer, lineitem.ProjectName,
                            lineitem.ProjectNumber, lineitem.ProjectType, lineitem.OrderRetailValue, lineitem.OrderCostValue, lineitem.TotalFreightValue, lineitem.TotalCostValue, lineitem.TotalRetailValue);
                        }

                        // The running totals above add TotalRetailValue, TotalCostValue and
                        // TotalFreightValue of every row, whatever the checkbox says.
                        linecount++;
                    }

                    // The totals are formatted once, after the loop, so rounding happens on the
                    // sums and not per row.
                    string totalRetailStr = totalRetail.ConvertToCurrencyText();
                    string totalCostStr = totalCost.ConvertToCurrencyText();
                    string totalFreightStr = totalFreight.ConvertToCurrencyText();
                    // The leading tabs place "Totals:" under OrderCost so the three sums fall
                    // under Freight, TotalCost and TotalRetail: 16 tabs put it in column 16 of the
                    // 20-column layout, 12 tabs in column 12 of the 16-column layout. The leading
                    // newline leaves a blank line after the last row.
                    if (LocationDataChkb.IsChecked == true)
                        clipString = clipString + string.Format("\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tTotals:\t{0}\t{1}\t{2}", totalFreightStr, totalCostStr, totalRetailStr);
                    else
                        clipString = clipString + string.Format("\n\t\t\t\t\t\t\t\t\t\t\t\tTotals:\t{0}\t{1}\t{2}", totalFreightStr, totalCostStr, totalRetailStr);

                    Clipboard.SetData(DataFormats.Text, clipString);
                    Speech.Say("Quote Data copied to Clipboard", 1);
                }
                catch (Exception ex)
                {
                    // Any failure during the fetch or the text build ends here: nothing reaches
                    // the clipboard and the speech confirmation is not given.
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            // Enabling date search restores full opacity and lets the date fields take mouse input
            // again.
            DateStack.Opacity = 1.0;
            DateStack.IsHitTestVisible = true;
        }

        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking dims the date fields and stops mouse input to them; both calendars are
            // collapsed too, so a popup left open cannot still change a date that is no longer
            // used.
            DateStack.Opacity = 0.5;
            DateStack.IsHitTestVisible = false;
            Req_To_Calendar.Visibility = Visibility.Collapsed;
            Req_From_Calendar.Visibility = Visibility.Collapsed;
        }

        private void ResetSearch()
        {
            // Unchecking date search raises DateSearchCb_Unchecked, which dims the range that the
            // next lines refill.
            DateSearchCb.IsChecked = false;
            // The default range covers the year of DateTime.Now: From becomes 01/01 and To 12/31
            // of that year, in month/day/year order.
            string currentYear = DateTime.Now.Year.ToString();
            FromDateTb.Text = string.Format("01/01/{0}", currentYear);
            ToDateTb.Text = string.Format("12/31/{0}", currentYear);
            CompanyNameCb.SelectedIndex = 0;
            SearchProjectNameTb.Text = string.Empty;
            SearchQuoteNumberTb.Text = string.Empty;

            // The reset ends with a fresh search from page 1, so the list matches the cleared
            // filters.
            RequestSearch(1);
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }

        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // Searches only when the current page is not already the first, so a repeat click does
            // not run another query.
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // The page number never goes below 1; on page 1 the click does nothing.
            if (_PageNumber - 1 >= 1)
            {
                _PageNumber -= 1;
                RequestSearch(_PageNumber);
            }
        }

        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // When the next page would pass the computed page count, the click goes to LastEntry
            // instead, which works out the last page from the record count in floating point.
            double totalPages = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));
            if (_PageNumber + 1 <= Convert.ToInt32(totalPages))
            {
                _PageNumber += 1;
                RequestSearch(_PageNumber);
            }
            else
                LastEntry();
        }

        /// <summary>
        /// Moves to the last page, the record count divided by the page size rounded up: 45 records
        /// at 20 per page gives 2.25, rounded up to page 3. A search runs only when the current
        /// page differs from that value.
        /// </summary>
        private void LastEntry()
        {
            double div = Convert.ToDouble(_RecordCount);
            double div2 = Convert.ToDouble(_PageSize);
            double div3 = div / div2;
            double itemsMade = Math.Ceiling(div3);
            if (itemsMade < div3)
                itemsMade++;
            if (_PageNumber != Convert.ToInt32(itemsMade))
            {
                _PageNumber = Convert.ToInt32(itemsMade);
                RequestSearch(_PageNumber);
            }
        }

        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }

        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a ComboBox with records already counted changes the page size; otherwise the
            // selection is put back to index 1.
            if (sender is ComboBox && _RecordCount > 0)
            {
                ComboBox cb = sender as ComboBox;
                // The page size is taken from the item's displayed text, so the items' text must
                // be either a whole number or "All".
                string linesText = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();
                string linesTextConv = linesText;
                int pageSize = 0;
                // "All" becomes 99999999 lines, which always goes through the confirmation below.
                // Text that is not a number leaves pageSize at 0.
                if (linesText == "All")
                    linesTextConv = "99999999";
                int.TryParse(linesTextConv, out pageSize);
                // A page size over 1000 needs a Yes from the user; any accepted size restarts the
                // search at page 1.
                if (pageSize > 1000)
                {
                    MessageBoxResult result = MessageBox.Show(string.Format("Loading that many records may take a long time. Are you sure you wish to change the number of lines to {0}", linesText),
                    "Number of Lines", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        _PageSize = pageSize;
                        RequestSearch(1);
                    }
                    else
                    {
                        // Declining resets the selection to index 5; that change raises this
                        // handler again with the item at index 5.
                        LinesCb.SelectedIndex = 5;
                    }
                }
                else
                {
                    _PageSize = pageSize;
                    RequestSearch(1);
                }
            }
            else
                LinesCb.SelectedIndex = 1;
        }

        /// <summary>
        /// Each search text box below starts a new search from page 1 when Return is pressed; other
        /// keys are ignored.
        /// </summary>
        private void SearchQuoteNumberTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void SearchCompanyNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void ProjectSearchTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void SearchProjectNameTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void SearchDesignerTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }

        #region Open Quote Stuff

        /// <summary>
        /// Empties the details area and collapses its grid row to zero height, then calls
        /// WindowSizeChanged so the rest of the layout is sized for the freed space.
        /// </summary>
        private void CloseDetailsRow()
        {
            DetailsVerticalStack.Children.Clear();
            DetailsRow.Height = new GridLength(0);
            WindowSizeChanged();
        }

        private void CloseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseDetailsRow();
        }

        /// <summary>
        /// Opens a stored quote in the main window. Details and shipping are queried only while the
        /// quote's LineItems list is empty, so a quote opened once before reuses what it loaded. A
        /// quote that still has no line items opens nothing and leaves this window as it is.
        /// </summary>
        private void OpenPDQuote(PDQuotesType lineitem)
        {
            if (lineitem.LineItems.Count == 0)
            {
                // QuoteDataSource gives, for the quote's source table, the matching details,
                // components and shipping table names, so archived and rep quotes load from their
                // own tables.
                string detailsTableName = QuoteDataSource[lineitem.SourceTable]["Details"];
                string componentsTableName = QuoteDataSource[lineitem.SourceTable]["Components"];
                string shippingTableName = QuoteDataSource[lineitem.SourceTable]["Shipping"];

                var lineItems = Utilities.SQL_Quavivan.GetPDQuoteDetails(detailsTableName, componentsTableName, lineitem.QuoteNumber);
                lineitem.ShippingData = Utilities.SQL_Quavivan.GetPDQuotesShipping(shippingTableName, lineitem.QuoteNumber);
                // A null result from either query means the database did not answer: nothing is
                // opened and the quote keeps its empty list, so a later load queries again.
                if (lineItems == null || lineitem.ShippingData == null) return;
                lineitem.LineItems = lineItems;
            }

            // Line items are keyed "1", "2", "3" and so on in list order; these keys become the
            // order's OrderDetails keys.
            Dictionary<string, OrderDetail> itemsMade = new Dictionary<string, OrderDetail>();
            if (lineitem.LineItems.Count > 0)
            {
                int itemNum = 1;
                foreach (var item in lineitem.LineItems)
                {
                    item.NonPDItem = true; // We want all the items cloned.
                    itemsMade.Add(itemNum.ToString(), item);
                    itemNum++;
                }
            }

            if (lineitem.LineItems.Count > 0)
            {
                var DistributorDictionary = Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                // A null result opens nothing, as above.
                if (DistributorDictionary == null) return;
                // The distributor is matched by company name; when none matches, an empty
                // Distributor is used and the quote still opens.
                var distributor = GetDistributorFromCompanyName(lineitem.CompanyName, DistributorDictionary);
                // create order object as plain string(then we'll convert it with .ToCurrency()), or else we will get symbol from db conversion already in culture.
                if (lineitem.Freight.ToUpper() == "CALL")
                    lineitem.Freight = "0";

                // FreightCharge is zeroed first so a freight text that fails to parse leaves 0
                // rather than an earlier value.
                lineitem.ShippingData.FreightCharge = 0.0;
                try
                {
                    // Each currency text has "¥" replaced by "$" before parsing; any text that
                    // fails to parse leaves its value at 0.0 through the empty catch, so one bad
                    // field does not stop the quote from opening.
                    lineitem.ShippingData.FreightCharge = lineitem.Freight.Replace("¥", "$").GetDoubleFromCurrency();
                }
                catch { }
                double tRetail = 0.0;
                try
                {
                    tRetail = lineitem.TotalRetail.Replace("¥", "$").GetDoubleFromCurrency();
                }
                catch { }
                double tCost = 0.0;
                try
                {
                    tCost = lineitem.TotalCost.Replace("¥", "$").GetDoubleFromCurrency();
                }
                catch { }
                double orderRetail = 0.0;
                try
                {
                    orderRetail = lineitem.OrderRetail.Replace("¥", "$").GetDoubleFromCurrency();
                }
                catch { }

                // DiscountedSubtotal is the total cost minus freight: a total cost of 1,250.00
                // with freight of 150.00 gives 1,100.00.
                Order tmpOrder = new Order()
                {
                    OrderID = lineitem.QuoteNumber,
                    QuoteDate = lineitem.QuoteDate,
                    ProjectName = lineitem.ProjectName,
                    ProjectNumber = lineitem.ProjectNumber,
                    ProjectType = lineitem.ProjectType,
                    QuoteType = lineitem.QuoteType,
                    DistCompanyName = lineitem.CompanyName,
                    Distributor = distributor,
                    Designer = lineitem.Designer,
                    ContactName = lineitem.SalesContactResponsible,
                    RetailQuoteTotal = tRetail,
                    CostQuoteTotal = tCost,
                    RetailSubtotal = orderRetail,
                    DiscountedSubtotal = tCost - lineitem.ShippingData.FreightCharge,
                    ShippingData = lineitem.ShippingData,
                    Notes = lineitem.Notes,
                    Loaded = true,
                };

                // OrderDetails is set only when line items exist; otherwise the order keeps its
                // own default details.
                if (itemsMade.Count > 0)
                {
                    tmpOrder.OrderDetails = itemsMade;
                }

                // The window is hidden before the main window builds the quote and closed
                // afterwards, so it does not stay in view while the quote is created.
                Visibility = Visibility.Collapsed;
                _MainWindow.CreateNewQuote(false, tmpOrder, false);

                Close();
            }
        }

        /// <summary>
        /// Returns the first distributor whose company name equals companyName ignoring case,
        /// checked in the dictionary's enumeration order. No match, or any exception such as a null
        /// name, gives a new empty Distributor, so the result is never null.
        /// </summary>
        public Distributor GetDistributorFromCompanyName(string companyName, Dictionary<string, Distributor> DistributorDictionary)
        {
            IEnumerable<Distributor> distributors;
            Distributor retValue;
            try
            {
                // The query is deferred: it runs inside Count() and again inside First(), both
                // within the try, so an exception from either lands in the catch.
                distributors = from dist in DistributorDictionary.Cast<KeyValuePair<string, Distributor>>()
                               where dist.Value.CompanyName.ToUpper() == companyName.ToUpper()
                               select dist.Value;

                if (distributors.Count() > 0)
                    retValue = distributors.First();
                else
                    retValue = new Distributor();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                retValue = new Distributor();
            }

            return retValue;
        }

        #endregion Open Quote Stuff

        /// <summary>
        /// Asks for confirmation, shows the wait overlay, then opens the selected quote.
        /// </summary>
        private void LoadQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you wish to load Quote {0}", _SelectedQuote.QuoteNumber),
                    "Open Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The wait text is set and the layout updated before the overlay is shown, so the
                // overlay appears with its new text.
                Thread.Yield();
                WaitTb.Text = "Loading Quote..";
                UpdateLayout();

                WaitBorder.Visibility = Visibility.Visible;

                // The load runs on the UI thread at ContextIdle priority, below rendering, so
                // queued render work, including drawing the overlay, runs first. Afterwards the
                // overlay is hidden and its default text restored, which matters when OpenPDQuote
                // returns early and this window stays open.
                Dispatcher.Invoke(new Action(() =>
                {
                    OpenPDQuote(_SelectedQuote);
                    WaitBorder.Visibility = Visibility.Collapsed;
                    WaitTb.Text = "Please wait...";
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Starts a new quote in the main window, either built from the current project or blank,
        /// then closes this window whichever is chosen.
        /// </summary>
        private void NewQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.No;

            // A project counts as usable only if the main window has at least one DesignTab and
            // none of them has an empty DesignPanel.
            int count = 0;
            bool hasEmpty = false;
            foreach (var item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab tb = item as DesignTab;
                    if (tb.DesignPanel.Children.Count == 0)
                        hasEmpty = true;

                    count++;
                }
            }
            // Only a Yes to this first prompt passes true to CreateNewQuote; every path through
            // the else branch leaves result at No, whether the project name is empty or the user
            // answers either way.
            if (count > 0 && !hasEmpty)
            {
                result = MessageBox.Show(string.Format("Create a Quote from the current Project?"),
                    "New Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            else
            {
                string str = string.Format("Cannot create quote from current project because empty DesignTabs were found.\nWould you like to create a new Quote instead?");
                if (ProjectProperties.Instance.ProjectName == string.Empty)
                {
                    result = MessageBoxResult.No;
                }
                else
                {
                    MessageBoxResult result2 = MessageBox.Show(str,
                        "New Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result2 == MessageBoxResult.Yes)
                    {
                        result = MessageBoxResult.No;
                    }
                }
            }

            // The window is hidden before CreateNewQuote runs and closed after it returns.
            Visibility = Visibility.Collapsed;
            if (result == MessageBoxResult.Yes)
                _MainWindow.CreateNewQuote(true, null, true);
            else
                _MainWindow.CreateNewQuote(false, null, true);

            Close();
        }

        /// <summary>
        /// Opens the search interface only when the search stack is currently collapsed; any other
        /// state closes it.
        /// </summary>
        private void SearchQuotesBtn_Click(object sender, RoutedEventArgs e)
        {
            bool open = false;
            if (TopSearchStack != null)
            {
                if (TopSearchStack.Visibility == Visibility.Collapsed)
                {
                    open = true;
                }
            }

            ToggleInterface(open);
        }

        private void CloseSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleInterface(false);
        }

        /// <summary>
        /// Opening centers the window and runs a page-1 search before the five panels are shown;
        /// closing collapses the same five panels.
        /// </summary>
        private void ToggleInterface(bool open)
        {
            if (open)
            {
                CenterWindow();
                RequestSearch(1);
                TopSearchStack.Visibility = Visibility.Visible;
                TopHeaderStack.Visibility = Visibility.Visible;
                QuotesMainStack.Visibility = Visibility.Visible;
                DetailStack.Visibility = Visibility.Visible;
                CountStack.Visibility = Visibility.Visible;
            }
            else
            {
                TopSearchStack.Visibility = Visibility.Collapsed;
                TopHeaderStack.Visibility = Visibility.Collapsed;
                QuotesMainStack.Visibility = Visibility.Collapsed;
                DetailStack.Visibility = Visibility.Collapsed;
                CountStack.Visibility = Visibility.Collapsed;
            }
        }

        #region Print.Preview.Document

        /// <summary>
        /// Builds the price-quotation PDF: the first page always, plus the additional pages when
        /// the line count needs them. The file is saved to filename and opened in the default
        /// viewer. Errors are written to the console and shown to the user.
        /// </summary>
        public void CreateQuoteDocument(Order order, string filename)
        {
            try
            {
                // The page count is worked out first because it is passed to every page builder.
                int totalPagesForPriceQuotation = GetTotalPagesForPQ(order, MaxLinesPerFirstPage, MaxLinesPerAdditionalPage);

                // Create a new PDF document
                PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
                document.Info.Title = "Price Quotation";

                // The first page is always created; additional pages are added to the same
                // document only when the count is above 1.
                PdfSharp.Pdf.PdfPage priceQuoteFirstPage = CreatePriceQuote_FirstPage(document, order, true, totalPagesForPriceQuotation);

                if (totalPagesForPriceQuotation > 1)
                {
                    List<PdfSharp.Pdf.PdfPage> priceQuoteAdditionalePages = CreatePriceQuote_AdditionalPage(document, order, true, totalPagesForPriceQuotation);
                }

                // Create a new font.
                PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Verdana", 10, PdfSharp.Drawing.XFontStyleEx.Regular);

                // Create a string format.
                PdfSharp.Drawing.XStringFormat format = new PdfSharp.Drawing.XStringFormat();
                format.Alignment = PdfSharp.Drawing.XStringAlignment.Center;
                format.LineAlignment = PdfSharp.Drawing.XLineAlignment.Far;

                // Save the document...
                document.Save(filename);

                // ...and start a viewer.
                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user as well as logged, and no viewer is started.
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the number of price-quotation pages: 1 if all lines fit on the first page, 2 if
        /// the rest fit on one more page, otherwise a computed count. With 10 lines on the first
        /// page, 15 on each extra page and 30 lines, 20 lines remain; 20 % 15 is not 0, so calc =
        /// 20/15 + 1 ≈ 2.33, and rounding 2.83 gives 3 pages in all.
        /// </summary>
        private int GetTotalPagesForPQ(Order order, int MaxLinesPerFirstPage, int MaxLinesPerAdditionalPage)
        {
            try
            {
                int orderCount = order.OrderDetails.Values.Count();
                if (orderCount <= MaxLinesPerFirstPage)
                {
                    return 1;
                }
                else if ((orderCount - MaxLinesPerFirstPage) <= MaxLinesPerAdditionalPage)
                {
                    return 2;
                }
                else if ((orderCount - MaxLinesPerFirstPage) > MaxLinesPerAdditionalPage)
                {
                    // numPages holds the lines left after the first page, not a page count.
                    double numPages = orderCount - MaxLinesPerFirstPage;
                    double calc = numPages % MaxLinesPerAdditionalPage == 0
                        ? Convert.ToDouble((Convert.ToDouble(numPages) / MaxLinesPerAdditionalPage))
                        : Convert.ToDouble((Convert.ToDouble(numPages) / MaxLinesPerAdditionalPage) + 1);
                    // Adding 0.5 before rounding half away from zero rounds calc up to the next
                    // whole number: exact multiples such as 30 remaining lines give calc = 2, 2.5
                    // rounds to 3, which is the first page plus two extra pages.
                    return Convert.ToInt32(Math.Round(calc + 0.5, 0, MidpointRounding.AwayFromZero));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // 0 is returned only when the count throws, for example when OrderDetails is null.
            return 0;
        }

        #endregion Print.Preview.Document
    }
}
