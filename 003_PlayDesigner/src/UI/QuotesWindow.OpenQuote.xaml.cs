/*
 * Lets the quotes window search stored quotes, open one into the main window as an editable order,
 * start a new quote, and write a price quotation PDF. Pressing Return in any search box or opening
 * the search panel calls RequestSearch(1). Opening a quote first asks for confirmation and shows a
 * wait overlay. It then loads the quote's line items and shipping record once, converts the stored
 * currency strings to numbers and builds an Order. The Order goes to _MainWindow.CreateNewQuote,
 * and this window is hidden and closed. The PDF path counts pages first so every page builder
 * knows the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using System.Windows.Threading;
using System.Threading;
using StringHelper;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for QuotesWindow.xaml
    /// </summary>
    public partial class QuotesWindow : Window
    {
        #region UI Behavior       
        /// <summary>
        /// The four search boxes share this behaviour: Return calls RequestSearch(1), the same call
        /// ToggleInterface makes when the panel opens, and any other key is ignored.
        /// </summary>
        private void SearchCompanyNameTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void ProjectSearchTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void SearchProjectNameTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                RequestSearch(1);
            }
        }

        private void SearchDesignerTb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                RequestSearch(1);
            }
        }

        /// <summary>
        /// Empties the details panel and collapses its row to zero height, then calls
        /// WindowSizeChanged so the new layout is taken into account.
        /// </summary>
        private void CloseDetailsRow()
        {
            DetailsVerticalStack.Children.Clear();
            DetailsRow.Height = new GridLength(0);
            WindowSizeChanged();
        }       

        #endregion

        private void CloseDetailsBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseDetailsRow();
        }

        /// <summary>
        /// Loads the chosen quote and hands it to the main window as a new Order. Details are
        /// fetched only while LineItems is empty, so a quote that really has no items is fetched
        /// again on every load. If it still has no items, the method ends without opening anything
        /// and this window stays open.
        /// </summary>
        private void OpenPDQuote(PDQuotesType lineitem)
        {
            if (lineitem.LineItems.Count == 0)
            {
                // QuoteDataSource maps the quote's source table to the names of its related
                // tables, read here by the keys "Details", "Components" and "Shipping".
                string tableName = QuoteDataSource[lineitem.SourceTable]["Details"];
                string tableName1 = QuoteDataSource[lineitem.SourceTable]["Components"];
                string tableName2 = QuoteDataSource[lineitem.SourceTable]["Shipping"];
                var lineItems = SQL_Quavivan.GetPDQuoteDetails(tableName, tableName1, lineitem.QuoteNumber);
                
                lineitem.ShippingData = SQL_Quavivan.GetPDQuotesShipping(tableName2, lineitem.QuoteNumber);
                // A null result from either fetch means the database did not answer: nothing is
                // opened and the quote keeps its empty list, so a later load fetches again. An
                // empty list is accepted. The shipping record must be non-null because
                // FreightCharge is written to it below.
                if (lineItems == null || lineitem.ShippingData == null) return;
                lineitem.LineItems = lineItems;
            }
            // Keys are the item positions as strings, "1", "2", "3" and so on, in list order. Each
            // item is flagged NonPDItem on the cached quote itself, so the flag persists if the
            // quote is opened again.
            Dictionary<string, OrderDetail> NonPDDetails = new Dictionary<string, OrderDetail>();
            if (lineitem.LineItems.Count > 0)
            {
                int index = 1;
                foreach (OrderDetail product in lineitem.LineItems)
                {
                    product.NonPDItem = true;
                    NonPDDetails.Add(index.ToString(), product);                    
                    index++;
                }
            }
            
            if (lineitem.LineItems.Count > 0)
            {
                Dictionary<string, Distributor> DistributorDictionary = SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                // The whole distributor table is fetched again for each quote opened. A null
                // result opens nothing, as above.
                if (DistributorDictionary == null) return;
                Distributor CompanyDistributor = GetDistributorFromCompanyName(lineitem.CompanyName, DistributorDictionary);
               
                // "CALL" in any letter case becomes "0" on the quote itself, so the freight string
                // is changed for later loads as well.
                if (lineitem.Freight.ToUpper() == "CALL") lineitem.Freight = "0";
                
                // The charge is reset before parsing, so a freight string that fails to parse
                // leaves 0 rather than a value from an earlier load.
                lineitem.ShippingData.FreightCharge = 0;
                try
                {
                    // Each currency string has "¥" replaced with "$" before parsing, and any parse
                    // failure is swallowed, leaving that amount at 0.
                    lineitem.ShippingData.FreightCharge = Numbers.GetDoubleFromCurrency(lineitem.Freight.Replace("¥", "$"));
                }
                catch
                {
                    
                }
                                
                double QuoteTotalRetail = 0;
                try
                {
                    QuoteTotalRetail = Numbers.GetDoubleFromCurrency(lineitem.TotalRetail.Replace("¥", "$"));
                }
                catch
                {

                }

                double QuoteTotalCost = 0;
                try
                {
                    QuoteTotalCost = Numbers.GetDoubleFromCurrency(lineitem.TotalCost.Replace("¥", "$"));
                }
                catch
                {

                }

                double OrderRetail = 0;
                try
                {
                    OrderRetail = Numbers.GetDoubleFromCurrency(lineitem.OrderRetail.Replace("¥", "$"));
                }
                catch
                {
                    
                }

                // DiscountedSubtotal is the cost total minus freight. For example, a TotalCost of
                // 1,000 with Freight 150 gives 850. If Freight was "CALL", the result is 1,000.
                Order CurrentOrder = new Order
                {
                    OrderID = lineitem.QuoteNumber,
                    QuoteDate = lineitem.QuoteDate,
                    SourceTable = lineitem.SourceTable,
                    ProjectName = lineitem.ProjectName,
                    ProjectNumber = lineitem.ProjectNumber,
                    ProjectType = lineitem.ProjectType,
                    QuoteType = lineitem.QuoteType,
                    DistCompanyName = lineitem.CompanyName,
                    Distributor = CompanyDistributor,
                    Designer = lineitem.Designer,
                    ContactName = lineitem.SalesContactResponsible,                    
                    RetailQuoteTotal = QuoteTotalRetail,
                    CostQuoteTotal = QuoteTotalCost,
                    RetailSubtotal = OrderRetail,
                    DiscountedSubtotal = QuoteTotalCost - lineitem.ShippingData.FreightCharge,
                    ShippingData = lineitem.ShippingData,
                    Notes = lineitem.Notes,
                    Loaded = true,
                };

                if (NonPDDetails.Count > 0)
                {
                    CurrentOrder.OrderDetails = NonPDDetails;
                }

                // The window is hidden before the main window builds the quote and is closed
                // afterwards.
                this.Visibility = Visibility.Hidden;

                _MainWindow.CreateNewQuote(false, CurrentOrder, false);
                Close();
            }
        }

        /// <summary>
        /// Returns the first distributor whose CompanyName matches case-insensitively, in the
        /// dictionary's enumeration order. If nothing matches, or any exception occurs, such as a
        /// null name, a new empty Distributor is returned instead of null.
        /// </summary>
        public Distributor GetDistributorFromCompanyName(string companyName, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                var distributors = DistributorDictionary.Cast<KeyValuePair<string, Distributor>>()
                                                        .Where(dist => dist.Value.CompanyName.ToUpper() == companyName.ToUpper())
                                                        .Select(dist => dist.Value);
                if (distributors.Count() > 0)
                {
                    return distributors.First();
                }
                else
                {
                    return new Distributor();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new Distributor();
            }
        }

        #region Load Quote Interface
        /// <summary>
        /// After confirmation, the wait overlay is shown and the load is queued at ContextIdle
        /// priority, below rendering, so the overlay can be drawn before the load occupies the UI
        /// thread. The overlay is hidden and its text reset whether or not the quote opened.
        /// </summary>
        private void LoadQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(string.Format("Are you sure you wish to load Quote {0}", _SelectedQuote.QuoteNumber), "Open Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                Thread.Yield();
                WaitTb.Text = "Loading Quote...";
                this.UpdateLayout();
                WaitBorder.Visibility = Visibility.Visible;
                this.Dispatcher.Invoke(() =>
                {
                    OpenPDQuote(_SelectedQuote);
                    WaitBorder.Visibility = Visibility.Hidden;
                    WaitTb.Text = "Please wait...";
                }, DispatcherPriority.ContextIdle);
            }
        }
        #endregion

        /// <summary>
        /// Decides whether the new quote is built from the current project. It counts DesignTab
        /// items in the main window's tab control and notes whether any has an empty DesignPanel.
        /// Only when at least one tab exists and none is empty is the user asked, and only a Yes
        /// there passes true to CreateNewQuote.
        /// </summary>
        private void NewQuoteBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.No;
            int QuoteCount = 0;
            bool HasEmptyTab = false;
            foreach (var item in _MainWindow.tabControl.Items)
            {
                if (item is DesignTab)
                {
                    DesignTab tab = (DesignTab)item;
                    if (tab.DesignPanel.Children.Count == 0) HasEmptyTab = true;
                    QuoteCount++;
                }

            }
            if (QuoteCount > 0 && HasEmptyTab == false)
            {
                result = MessageBox.Show(string.Format("Create a Quote from the current Project?"), "New Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            else
            {
                // In this branch result stays No whatever the user answers, so a quote without the
                // current project is created. With two tabs, one of them empty, this branch is
                // taken.
                string message = string.Format("Cannot create quote from current project because empty DesignTabs were found.\nWould you like to create a new Quote instead?");
                if (ProjectProperties.Instance.ProjectName == string.Empty)
                {
                    result = MessageBoxResult.No;
                }
                else
                {
                    MessageBoxResult result1 = MessageBox.Show(message, "New Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result1 == MessageBoxResult.Yes)
                    {
                        result = MessageBoxResult.No;
                    }
                }
            }
            this.Visibility = Visibility.Hidden;
            if (result == MessageBoxResult.Yes) _MainWindow.CreateNewQuote(true, null, true);
            else _MainWindow.CreateNewQuote(false, null, true);
            Close();
        }

        #region Search Interface
        #region UI Behaviors
        private void SearchQuotesBtn_Click(object sender, RoutedEventArgs e)
        {
            bool open = false;
            // The search panel opens only when it is not currently visible, whether collapsed or
            // hidden by ToggleInterface(false).
            if (TopSearchStack != null &&  TopSearchStack.Visibility != Visibility.Visible) open = true;
            ToggleInterface(open);
        }

        private void CloseSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleInterface(false);
        }

        /// <summary>
        /// Opening centres the window and runs RequestSearch(1) before the five stacks are shown.
        /// Closing uses Hidden rather than Collapsed, so the stacks keep their layout space and
        /// their contents are not cleared.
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
                TopSearchStack.Visibility = Visibility.Hidden;
                TopHeaderStack.Visibility = Visibility.Hidden;
                QuotesMainStack.Visibility = Visibility.Hidden;
                DetailStack.Visibility = Visibility.Hidden;
                CountStack.Visibility = Visibility.Hidden;
            }
        }
        #endregion
        #endregion
        #region PDF Creation

        /// <summary>
        /// Builds the price quotation, saves it to filename and opens it with the shell's default
        /// handler for the file type. Any failure is written to the console and shown to the user.
        /// </summary>
        public void CreateQuoteDocument(Order order, string filename)
        {
            try
            {
                // The total page count is computed first and passed to each page builder. Extra
                // pages are added only when the order needs more than one.
                int NumPages = GetTotalPagesForPQ(order, MaxLinesPerFirstPage, MaxLinesPerAdditionalPage);
                PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
                document.Info.Title = "Price Quotation";
                PdfSharp.Pdf.PdfPage PriceQuote_1stPage;
                List<PdfSharp.Pdf.PdfPage> PriceQuote_AdditionalPage;
                PriceQuote_1stPage = CreatePriceQuote_FirstPage(document, order, true, NumPages);

                if (NumPages > 1) PriceQuote_AdditionalPage = CreatePriceQuote_AdditionalPage(document, order, true, NumPages);
                PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Verdana", 10, PdfSharp.Drawing.XFontStyleEx.Regular);
                PdfSharp.Drawing.XStringFormat format = new PdfSharp.Drawing.XStringFormat();
                format.Alignment = PdfSharp.Drawing.XStringAlignment.Center;

                format.LineAlignment = PdfSharp.Drawing.XLineAlignment.Center;

                // The document is saved before it is opened, because Process.Start opens the saved
                // file by its name.
                document.Save(filename);

                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Counts the order's detail lines: up to the first-page limit gives 1 page, and an
        /// overflow that fits one extra page gives 2. Otherwise the overflow is divided as a
        /// double. With limits 20 and 30 and 90 lines, the overflow is 70, 70/30+1 = 3.33, plus 0.5
        /// = 3.83, which rounds to 4 pages. With 80 lines, 60/30 = 2, plus 0.5 = 2.5, which rounds
        /// away from zero to 3. Any exception, such as a null OrderDetails, returns 0.
        /// </summary>
        private int GetTotalPagesForPQ(Order order, int MaxLinesPerFirstPage, int MaxLinesPerAdditionalPage)
        {
            try
            {
                int NumLines = order.OrderDetails.Values.Cast<OrderDetail>().Count();
                if (NumLines <= MaxLinesPerFirstPage) return 1;
                if (NumLines - MaxLinesPerFirstPage <= MaxLinesPerAdditionalPage) return 2;
                if (NumLines - MaxLinesPerFirstPage > MaxLinesPerAdditionalPage)
                {
                    double RemainingSpace = NumLines - MaxLinesPerFirstPage;
                    double AdditionalSpace = (RemainingSpace % MaxLinesPerAdditionalPage == 0) ? Convert.ToDouble(RemainingSpace / MaxLinesPerAdditionalPage) : Convert.ToDouble(RemainingSpace / MaxLinesPerAdditionalPage) + 1;
                    return Convert.ToInt32(Math.Round(AdditionalSpace + .5, 0, MidpointRounding.AwayFromZero));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return 0;
        }
        #endregion

    }
}
