using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using PlayDesigner.Data_Structures;
using StringHelper;

namespace PlayDesigner.UI
{
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// Lets QUAVIVAN-class users pick the company and the data source of the rep quotes they
        /// search; every other class stays limited to its own company either way.
        /// </summary>
        private bool _QuavivanEnabled = true;

        #region Window Layout
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WindowSizeChanged();
        }

        /// <summary>
        /// The quotes list takes the height the search, header, details and count rows leave, so
        /// after the details row opens or closes the layout is measured again at once.
        /// </summary>
        private void WindowSizeChanged()
        {
            if (!_open) return;
            QuotesMainStack.InvalidateMeasure();
            UpdateLayout();
        }

        /// <summary>
        /// Centers the window on the work area of the primary screen.
        /// </summary>
        private void CenterWindow()
        {
            Rect workArea = SystemParameters.WorkArea;
            Left = workArea.Left + (workArea.Width - ActualWidth) / 2;
            Top = workArea.Top + (workArea.Height - ActualHeight) / 2;
        }
        #endregion

        #region PDF
        /// <summary>
        /// Writes the price quotation of a stored quote to the PDF file the user picks.
        /// </summary>
        public void CreatePDF(PDQuotesType quote)
        {
            try
            {
                Order order = GetQuoteOrder(quote, out string filename);
                if (order == null) return;
                _CurrentOrder = order;
                CreateQuoteDocument(_CurrentOrder, filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Create PDF", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds the order of a stored quote the same way OpenPDQuote does and asks for the PDF
        /// file it goes to. Returns null when the quote has no line items, the database does not
        /// answer or no file is picked.
        /// QuotesWindow builds the orders of its design quotes here as well.
        /// </summary>
        public Order GetQuoteOrder(PDQuotesType quote, out string filename)
        {
            filename = null;
            if (quote.LineItems.Count == 0)
            {
                string tableName = QuoteDataSource[quote.SourceTable]["Details"];
                string tableName1 = QuoteDataSource[quote.SourceTable]["Components"];
                string tableName2 = QuoteDataSource[quote.SourceTable]["Shipping"];
                var lineItems = Utilities.SQL_Quavivan.GetPDQuoteDetails(tableName, tableName1, quote.QuoteNumber);
                quote.ShippingData = Utilities.SQL_Quavivan.GetPDQuotesShipping(tableName2, quote.QuoteNumber);
                // A null result from either query means the database did not answer: no order is
                // built and the quote keeps its empty list, so a later call queries again.
                if (lineItems == null || quote.ShippingData == null) return null;
                quote.LineItems = lineItems;
            }
            if (quote.LineItems.Count == 0) return null;

            Dictionary<string, OrderDetail> details = new Dictionary<string, OrderDetail>();
            int index = 1;
            foreach (OrderDetail product in quote.LineItems)
            {
                details.Add(index.ToString(), product);
                index++;
            }

            Dictionary<string, Distributor> DistributorDictionary = Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
            if (DistributorDictionary == null) return null;

            // Totals that do not parse stay at zero, as when the quote is opened.
            if (quote.Freight.ToUpper() == "CALL") quote.Freight = "0";
            quote.ShippingData.FreightCharge = 0;
            try { quote.ShippingData.FreightCharge = Numbers.GetDoubleFromCurrency(quote.Freight.Replace("¥", "$")); } catch { }
            double QuoteTotalRetail = 0;
            try { QuoteTotalRetail = Numbers.GetDoubleFromCurrency(quote.TotalRetail.Replace("¥", "$")); } catch { }
            double QuoteTotalCost = 0;
            try { QuoteTotalCost = Numbers.GetDoubleFromCurrency(quote.TotalCost.Replace("¥", "$")); } catch { }
            double OrderRetail = 0;
            try { OrderRetail = Numbers.GetDoubleFromCurrency(quote.OrderRetail.Replace("¥", "$")); } catch { }

            Order order = new Order
            {
                OrderID = quote.QuoteNumber,
                QuoteNumber = quote.QuoteNumber,
                QuoteDate = quote.QuoteDate,
                SourceTable = quote.SourceTable,
                ProjectName = quote.ProjectName,
                ProjectNumber = quote.ProjectNumber,
                ProjectType = quote.ProjectType,
                QuoteType = quote.QuoteType,
                DistCompanyName = quote.CompanyName,
                Distributor = GetDistributorFromCompanyName(quote.CompanyName, DistributorDictionary),
                Designer = quote.Designer,
                ContactName = quote.SalesContactResponsible,
                RetailQuoteTotal = QuoteTotalRetail,
                CostQuoteTotal = QuoteTotalCost,
                RetailSubtotal = OrderRetail,
                DiscountedSubtotal = QuoteTotalCost - quote.ShippingData.FreightCharge,
                ShippingData = quote.ShippingData,
                Notes = quote.Notes,
                OrderDetails = details,
                Loaded = true,
            };

            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "PDF Files|*.pdf",
                RestoreDirectory = true,
                FileName = string.Format("{0}.pdf", quote.QuoteNumber)
            };
            if (dlg.ShowDialog() != true) return null;
            filename = dlg.FileName;
            return order;
        }
        #endregion
    }
}
