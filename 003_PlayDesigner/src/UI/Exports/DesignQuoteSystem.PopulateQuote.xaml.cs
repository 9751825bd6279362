/*
 * Fills the quote window from the current order and can merge stake-timber line items and look up
 * distributors. PopulateQuote loads the designer and list choices from the database and fills
 * company, note, distributor and ship-to fields. It then works out the material surcharge and
 * stores it on _CurrentOrder before calling PopulateQuoteLineItems, which reads it back.
 * PopulateQuoteLineItems renders one row per order detail and may append a surcharge row, sharing
 * the _SurchargeInformation, _InternalSettings and _CurrentOrder state with PopulateQuote.
 * CreateNewQuoteLineItem builds an empty row for picking a product type. Exceptions are written to
 * the console rather than shown, so a failure leaves the window partly filled.
 */
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using static PlayDesigner.UI.Exports.RepQuoteSystem;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace PlayDesigner.UI.Exports
{
    public partial class DesignQuoteSystem : System.Windows.Window
        {
        #region Public Methods

        /// <summary>
        /// Collapses every detail whose ProductNum contains "540407" into one detail stored under
        /// the first match's key. Quantities of "540407x5" entries are multiplied by 5. For
        /// example, "540407" qty 3 followed by "540407x5" qty 2 becomes one "540407" detail with
        /// qty 13. Price, discount and sort order come only from the first match.
        /// </summary>
        public void AdjustOrderDetails(Order order)
        {
            // ProductNum "Temp" marks that no matching detail has been found yet; every later test
            // compares against it.
            OrderDetail firstOrderDetail = new OrderDetail { ProductNum = "Temp" };
        List<string> orderDetailKeysToRemove = new List<string>();
        // Only used when a match exists, in which case it is overwritten with the first match's
        // key; otherwise nothing is added.
        string goodKey = "999";
        foreach (KeyValuePair<string, OrderDetail> kp in order.OrderDetails)
        {
            // Contains, not equality, so any product number holding this substring, including the
            // "x5" pack, takes part in the merge.
            if (kp.Value.ProductNum.Contains("540407") && firstOrderDetail.ProductNum == "Temp")
            {
                OrderDetail orderDetail = new OrderDetail
                {
                    OrderID = kp.Value.OrderID,
                    Filename = kp.Value.Filename,
                    ProductNum = "540407",
                    ProductDesc = string.Format("Border Timber w/ Stake"),
                    Qty = kp.Value.Qty,
                    UnitPrice = kp.Value.UnitPrice,
                    BasePrice = kp.Value.BasePrice,
                    Discount = kp.Value.Discount,
                    SortOrder = kp.Value.SortOrder,
                };
                // The first match is a five-pack: it is turned into single units, and the price is
                // replaced by the single part's price so that the unit price matches the
                // multiplied quantity.
                if (kp.Value.ProductNum == "540407x5")
                {
                    orderDetail.Qty = kp.Value.Qty * 5;
                    orderDetail.UnitPrice = DesignTabFunctions.GetPriceForPart("540407");
                    orderDetail.BasePrice = orderDetail.UnitPrice;
                }
                firstOrderDetail = orderDetail;
                goodKey = kp.Key;
                orderDetailKeysToRemove.Add(kp.Key);
            }
            else if (kp.Value.ProductNum.Contains("540407") && firstOrderDetail.ProductNum != "Temp")
            {
                // This multiplies the quantity on the original entry, which is removed below,
                // before adding it to the merged total.
                if (kp.Value.ProductNum == "540407x5")
                {
                    kp.Value.Qty = kp.Value.Qty * 5;
                }
                // Only the quantity of later matches is kept; their prices and descriptions are
                // dropped.
                firstOrderDetail.Qty += kp.Value.Qty;
                orderDetailKeysToRemove.Add(kp.Key);
            }
        }
        // Keys are removed after the loop because a dictionary cannot be changed while it is being
        // enumerated.
        foreach (string key in orderDetailKeysToRemove)
        {
            order.OrderDetails.Remove(key);
        }
        // Re-adding under goodKey cannot clash, since that key was removed in the loop above.
        if (firstOrderDetail.ProductNum != "Temp")
        {
            order.OrderDetails.Add(goodKey, firstOrderDetail);
        }
    }

        /// <summary>
        /// Finds the distributor whose RepAbbrev matches, ignoring case through ToUpper, and
        /// returns the first in dictionary enumeration order. With no match it returns a new, empty
        /// Distributor.
        /// </summary>
        public Distributor GetDistributorNameFromAbbrev(string repAbbrev, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                // A null repAbbrev, or a distributor with a null RepAbbrev, makes ToUpper throw;
                // the catch below then returns an empty Distributor.
                var query = DistributorDictionary.Cast<KeyValuePair<string, Distributor>>().Where(dist => dist.Value.RepAbbrev.ToUpper() == repAbbrev.ToUpper()).Select(dist => dist.Value);
                if (query.Count() > 0) return query.First();
                else return new Distributor();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so callers cannot tell a failure from "no match"; both
                // give an empty Distributor.
                Console.WriteLine(ex.Message);
                return new Distributor();
            }
        }

        /// <summary>
        /// Same lookup as GetDistributorNameFromAbbrev, but it compares CompanyName
        /// case-insensitively and returns an empty Distributor on no match or on any exception.
        /// </summary>
        public Distributor GetDistributorFromCompanyName(string companyName, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                var query = DistributorDictionary.Cast<KeyValuePair<string, Distributor>>().Where(dist => dist.Value.CompanyName.ToUpper() == companyName.ToUpper()).Select(dist => dist.Value);
                if (query.Count() > 0) return query.First();
                else return new Distributor();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new Distributor();
            }
        }

        /// <summary>
        /// AddSurcharge only decides whether the retail subtotal and total include the surcharge;
        /// the discounted subtotal and the cost total always include it. When dist is given it
        /// replaces the lookup by CustomerID and also becomes _CurrentDistributor.
        /// </summary>
        public void PopulateQuote(bool AddSurcharge, Distributor dist = null)
        {
            try
            {

                // A SourceTable other than these three leaves TableCb's selection as it was.
                switch(_CurrentOrder.SourceTable)
                {
                    case "PDQuotes":
                        TableCb.SelectedIndex = 0;
                        break;
                    case "PDQuotes.Archive":
                        TableCb.SelectedIndex = 1;
                    break;
                    case "PDQuotes.PCD":
                        TableCb.SelectedIndex = 2;
                        break;
                }

                List<QuavivanDesigner> quavivanDesigners = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                // Retries once after a delay if the lookup returns null; a second null shows the
                // connection error.
                if (quavivanDesigners == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    quavivanDesigners = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                }
                if (quavivanDesigners == null)
                {
                    MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                DesignerCb.Items.Clear();
                // counter tracks the index each item will have in DesignerCb, so a matched
                // designer can be selected after the loop.
                int counter = 0;
                int designerIndex = -1;
                foreach (QuavivanDesigner quavivanDesigner in quavivanDesigners)
                {
                    // With no designer on the order, the designer whose trimmed first and last
                    // names equal the project's sales taker is preselected.
                    if (_CurrentOrder.Designer.Trim() == string.Empty && ProjectProperties.Instance.SalesTakerFirstName.Trim() == quavivanDesigner.FirstName.Trim() && ProjectProperties.Instance.SalesTakerLastName.Trim() == quavivanDesigner.LastName.Trim())
                        designerIndex = counter;
                    // An explicit designer on the order is matched against the untrimmed "First
                    // Last" text. A later match overwrites an earlier one, so the last matching
                    // designer wins.
                    if (_CurrentOrder.Designer.Trim() == (String.Format("{0} {1}", quavivanDesigner.FirstName, quavivanDesigner.LastName)))
                        designerIndex = counter;
                    DesignerCb.Items.Add(new ComboBoxItem { Content = String.Format("{0} {1}", quavivanDesigner.FirstName, quavivanDesigner.LastName), Padding = new Thickness(3, 0, 3, 0), Tag = quavivanDesigner });
                    counter++;
                }
                // Remains -1 when nothing matched, which leaves the combo box with no selection.
                DesignerCb.SelectedIndex = designerIndex;

                counter = 0;
                int quoteTypeIndex = -1;
                List<ListType> quoteTypeList = SQL_Quavivan.GetListTypeFromDatabase("QuoteType");
                foreach (ListType listTypeFromDatabase in quoteTypeList)
                {
                    // Matching ignores case and surrounding spaces, so a stored "retail " still
                    // selects "Retail".
                    if (_CurrentOrder.QuoteType.ToUpper().Trim() == listTypeFromDatabase.Type.ToUpper().Trim()) quoteTypeIndex = counter;
                    QuoteTypeCb.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = listTypeFromDatabase.Type, Padding = new Thickness(3, 0, 3, 0) });
                    counter++;
                }
                QuoteTypeCb.SelectedIndex = quoteTypeIndex;

                counter = 0;
                int projectTypeIndex = -1;
                List<ListType> projectTypeList = SQL_Quavivan.GetListTypeFromDatabase("ProjectType");
                foreach (ListType listTypeFromDatabase in projectTypeList)
                {
                    if (_CurrentOrder.ProjectType.ToUpper().Trim() == listTypeFromDatabase.Type.ToUpper().Trim()) projectTypeIndex = counter;
                    ProjectTypeCb.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = listTypeFromDatabase.Type, Padding = new Thickness(3, 0, 3, 0) });
                    counter++;
                }
                ProjectTypeCb.SelectedIndex = projectTypeIndex;

                CompanyNameLbl.Content = _InternalSettings.CompanyName;
                CompanyDescLbl.Content = _InternalSettings.CompanyDescription;
                AddressLineLbl.Content = _InternalSettings.Address;
                CityStateZipLbl.Content= _InternalSettings.CityStateZip;
                PhoneLbl.Content = _InternalSettings.PhoneNumberText;
                FaxLbl.Content = _InternalSettings.FaxNumberText;

                Dictionary<int, QuoteNote> dictQuoteNotes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                // Retried once after a pause; if it is still null, no notes are shown.
                if (dictQuoteNotes == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    dictQuoteNotes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false) ?? new Dictionary<int, QuoteNote>();
                }

                // Notes are joined in SortOrder order with no separator. Each non-empty note gets
                // a "* " prefix, and empty notes add nothing.
                var orderedQuoteNotes = dictQuoteNotes.Values.OrderBy(note => note.SortOrder);
                string notes = string.Empty;
                foreach (QuoteNote quoteNote in orderedQuoteNotes)
                {
                    notes += (string.Format("{0}{1}", quoteNote.Note == string.Empty ? "" : "* ", quoteNote.Note));
                }
                QuoteNote.Text = notes;
                QuoteImportant.Content = _InternalSettings.QuoteImportant;

                // Regex.Unescape turns escape sequences stored in the project name, such as \n,
                // back into characters, and throws on a malformed escape, which the outer catch
                // logs.
                ProjectNameTb.Text = Regex.Unescape(_CurrentOrder.ProjectName);
                ProjectNumberTb.Text = _CurrentOrder.ProjectNumber;
                QuoteDateTb.Text = _CurrentOrder.QuoteDate;
                QuoteNumberTb.Text = _CurrentOrder.OrderID;
                Distributor distributor = new Distributor();
                // Without an explicit distributor, the order's CustomerID is treated as a rep
                // abbreviation; no match leaves all distributor fields blank.
                if (dist == null) distributor = GetDistributorNameFromAbbrev(_CurrentOrder.CustomerID, _DistributorDictionary);
                else { distributor = dist; _CurrentDistributor = dist; }

                DistCompanyNameTb.Text = distributor.CompanyName;
                // Both address lines are always joined with ", ", so an empty Address2 still
                // leaves a trailing comma.
                DistAddressTb.Text = string.Format("{0}, {1}", distributor.Address1, distributor.Address2);
                DistCityTb.Text = string.Format("{0}", distributor.City);
                DistStateTb.Text = string.Format("{0}", distributor.State);
                DistZipTb.Text = string.Format("{0}", distributor.PostalCode);

                ShipToNameTb.Text = _CurrentOrder.ShippingData.ShipName;
                ShipToAddressTb.Text = string.Format("{0}", _CurrentOrder.ShippingData.ShipAddress1);
                // Empty ship-to city, state and zip are filled from the project's delivery values.
                // This writes back into _CurrentOrder, so the defaults stay with the order as well
                // as the text boxes.
                if (ProjectProperties.Instance.DeliveryCity != string.Empty && _CurrentOrder.ShippingData.ShipCity == string.Empty) _CurrentOrder.ShippingData.ShipCity = ProjectProperties.Instance.DeliveryCity;
                if (ProjectProperties.Instance.DeliveryState != string.Empty && _CurrentOrder.ShippingData.ShipState == string.Empty) _CurrentOrder.ShippingData.ShipState = ProjectProperties.Instance.DeliveryState;
                if (ProjectProperties.Instance.DeliveryZip != string.Empty && _CurrentOrder.ShippingData.ShipPostalCode == string.Empty) _CurrentOrder.ShippingData.ShipPostalCode = ProjectProperties.Instance.DeliveryZip;
                ShipToCityTb.Text = string.Format("{0}", _CurrentOrder.ShippingData.ShipCity);
                ShipToStateTb.Text = string.Format("{0}", _CurrentOrder.ShippingData.ShipState);
                ShipToZipTb.Text = string.Format("{0}", _CurrentOrder.ShippingData.ShipPostalCode);

                TermsTb.Text = _CurrentOrder.Terms;
                ContactNameTb.Text = _CurrentOrder.ContactName;
                QuoteMemoTb.Text = _CurrentOrder.Notes;
                // The text is appended directly after the memo with no space or line break.
                if (PDU.Instance.AgentsOfDiscovery)
                    QuoteMemoTb.Text += string.Format("Playground Adventures");

                // These keys must exist in the dictionaries, or the indexer throws and the outer
                // catch stops the rest of the population.
                _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
                TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                // A value that fails to parse gives 0, which turns the surcharge off below.
                Double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out double result);
                _InternalSettings.SurchargePercent = result;
                double surchargeAmount = 0;
                // With a positive percentage, a stored MaterialSurcharge of 0 means the surcharge
                // is computed from the quote details; otherwise the stored amount is used as is.
                if(_InternalSettings.SurchargePercent >0)
                {
                    if (_CurrentOrder.MaterialSurcharge == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                    {
                        surchargeAmount = GetSurchargeFromQuoteDetails(_CurrentOrder);
                     }
                    else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                    {
                        surchargeAmount = 0;
                    }
                    else
                    {
                    surchargeAmount = _CurrentOrder.MaterialSurcharge;
                    }
                }
                // This must be set before PopulateQuoteLineItems, which reads
                // _CurrentOrder.SurchargeAmount to decide on and price the surcharge row.
                _CurrentOrder.SurchargeAmount = surchargeAmount;
                PopulateQuoteLineItems(surchargeAmount, true);

                // Example: discounted subtotal 1000 with surcharge 50 shows 1050, whatever
                // AddSurcharge is.
                DiscountedSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.DiscountedSubtotal + surchargeAmount);
                ShippingEstimateTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                CostTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.CostQuoteTotal + surchargeAmount);

                // Example: RetailQuoteTotal 1000, surcharge 50 and shipping 75 give a total of
                // 1125 with AddSurcharge and 1075 without.
                if (AddSurcharge)
                {
                    RetailSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.RetailSubtotal + surchargeAmount);
                    RetailTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.RetailQuoteTotal + surchargeAmount + _CurrentOrder.ShippingEstimate);
                }
                else
                {
                    RetailSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.RetailSubtotal);
                    RetailTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.RetailQuoteTotal + _CurrentOrder.ShippingEstimate);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the population where it happened; fields set before it keep
                // their new values.
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Rebuilds QuoteLineItemStack, putting FactorPrice details first and the others after
        /// them. A surcharge row is appended when the quote date falls in the surcharge window.
        /// </summary>
        private void PopulateQuoteLineItems(double MaterialSurcharge, bool bySortOrder)
        {
            try
            {
                QuoteLineItemStack.Children.Clear();
                List<OrderDetail> OrderDetailsFactor = new List<OrderDetail>();
                List<OrderDetail> OrderDetailsFactorFalse = new List<OrderDetail>();
                // With bySortOrder the stored SortOrder values decide the order. Otherwise
                // SortOrder is rewritten to follow the dictionary's enumeration order.
                if (bySortOrder)
                {
                    // The second OrderBy becomes the main key, but LINQ sorting is stable, so
                    // SortOrder order is kept inside each group. Any "NE-PIP-BOX" item moves to
                    // the end: with sort orders 1 (NE-PIP-BOX), 2 and 3, the order becomes 2, 3,
                    // 1.
                    var ods1 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice).OrderBy(od => od.SortOrder).OrderBy(od => od.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);
                    OrderDetailsFactor = ods1.ToList();
                    var ods2 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false).OrderBy(od => od.SortOrder);
                    OrderDetailsFactorFalse = ods2.ToList();
                }
                else
                {
                    var ods1 = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == true);
                    OrderDetailsFactor = ods1.ToList();
                    // The numbering continues from the factor items into the other items. For
                    // example, 3 factor items and 2 others get 1–3 and 4–5, changing the details
                    // themselves.
                    int counter = 1;
                    foreach (OrderDetail ods in OrderDetailsFactor)
                    {
                        ods.SortOrder = counter;
                        counter++;
                    }
                    var odf = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice == false);
                    OrderDetailsFactorFalse = odf.ToList();
                    foreach (OrderDetail ods in OrderDetailsFactorFalse)
                    {
                        ods.SortOrder = counter;
                        counter++;
                    }
                }

                // Factor-priced rows are added before the others, so they always appear first
                // whatever their SortOrder values.
                foreach (OrderDetail item in OrderDetailsFactor)
                {
                    StackPanel newQuoteLineItem = CreateQuoteLineItem(item);
                    newQuoteLineItem.Margin = new Thickness(0, 5, 0, 0);
                    QuoteLineItemStack.Children.Add(newQuoteLineItem);
                }

                foreach (OrderDetail item in OrderDetailsFactorFalse)
                {
                    StackPanel newQuoteLineItem = CreateQuoteLineItem(item);
                    newQuoteLineItem.Margin = new Thickness(0, 5, 0, 0);
                    QuoteLineItemStack.Children.Add(newQuoteLineItem);
                }

                // The surcharge settings are read again here, so this method does not depend on
                // PopulateQuote having set them.
                _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
                TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                Double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out double result);
                _InternalSettings.SurchargePercent = result;

                DateTime start = StringHelper.Strings.ConvertStringToDateTime(_InternalSettings.SurchargeStartDate);
                DateTime end = StringHelper.Strings.ConvertStringToDateTime(_InternalSettings.SurchargeEndDate);
                DateTime orderDate;
                // A quote date that fails to parse leaves DateTime's default, whose year is 1;
                // that is treated as today.
                DateTime.TryParse(_CurrentOrder.QuoteDate, out orderDate);
                if (orderDate.Year == 1) orderDate = DateTime.Now;
                // Both ends of the window are inclusive, and an order with no details never gets a
                // surcharge row.
                if ( _InternalSettings.SurchargePercent > 0 && orderDate >= start && orderDate <= end && _CurrentOrder.OrderDetails.Count > 0)
                {
                    // An amount already worked out, for example by PopulateQuote, is used
                    // directly.
                    if (_CurrentOrder.SurchargeAmount > 0)
                    {

                        StackPanel surchargeLI = CreateSurchargeLineItem(_CurrentOrder.SurchargeAmount);
                        QuoteLineItemStack.Children.Add(surchargeLI);
                    }
                    else
                    {
                        // Otherwise the amount is computed from the details and stored on the
                        // order. The row is added even when the result is 0.
                        double surchargeAmount = _CurrentOrder.SurchargeAmount;
                        if (surchargeAmount == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                        {
                            surchargeAmount = GetSurchargeFromQuoteDetails(_CurrentOrder);
                            _CurrentOrder.SurchargeAmount = surchargeAmount;
                         }
                        else
                        {
                            if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                                surchargeAmount = 0;
                        }
                        StackPanel surchargeLI = CreateSurchargeLineItem(surchargeAmount);
                        QuoteLineItemStack.Children.Add(surchargeLI);
                    }
                }



            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Builds a blank line-item row: a bold "Product Type/Category" heading above a cancel
        /// button and a product-type combo box. The outer panel is created before the try, so a
        /// failure part-way still returns a partly built row.
        /// </summary>
        private StackPanel CreateNewQuoteLineItem()
        {
            StackPanel newQuoteLineItem = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Background = System.Windows.Media.Brushes.White };
            try
            {
                StackPanel sp = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
                // IsHitTestVisible false stops mouse input, so the heading cannot be clicked or
                // edited.
                TextBox tb = new TextBox()
                {
                    IsHitTestVisible = false,
                    BorderThickness = new Thickness(0),
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Text = "Product Type/Category",
                    Margin = new Thickness(0, 0, 0, 5)
                };
                sp.Children.Add(tb);

                StackPanel cancelSpVert = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                // The button's Tag holds the outer row panel, so CancelBtn_Click can tell which
                // row it belongs to.
                Button cancelBtn = new Button
                {
                    Content = "\xE106",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = System.Windows.Media.Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    Tag = newQuoteLineItem
                };
                cancelBtn.Click += CancelBtn_Click;
                cancelSpVert.Children.Add(cancelBtn);

                // The combo box's Tag also holds the row panel for ProductTypeCb_SelectionChanged.
                // FindResource throws if "CustomComboBox1" is missing, which the catch logs.
                ComboBox ptcbx = new ComboBox()
                {
                    Width = 150,
                    Height = LineItemRowHeight,
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 3),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = System.Windows.Media.Brushes.LightGray,
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = System.Windows.Media.Brushes.Transparent,
                    Style = FindResource("CustomComboBox1") as System.Windows.Style,
                    Tag = newQuoteLineItem
                };
                // "Structure" is always the first choice, followed by each key of
                // _MainWindow.QuoteItemsDictionary in enumeration order.
                List<ComboBoxItem> comboBoxItemCollection = EnumToComboBoxItemsList(new List<string> { "Structure" });
                foreach(string key in _MainWindow.QuoteItemsDictionary.Keys)
                    comboBoxItemCollection.Add(new ComboBoxItem { Content = key });
                foreach (ComboBoxItem cbi in comboBoxItemCollection)
                    ptcbx.Items.Add(cbi);
                ptcbx.SelectionChanged += ProductTypeCb_SelectionChanged;
                cancelSpVert.Children.Add(ptcbx);

                sp.Children.Add(cancelSpVert);
                newQuoteLineItem.Children.Add(sp);
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0}", ex.Message));
            }
           


            // The caller gets the row even after an exception, with whatever children were added
            // before it.
            return newQuoteLineItem;
        }
        #endregion
    }

}
