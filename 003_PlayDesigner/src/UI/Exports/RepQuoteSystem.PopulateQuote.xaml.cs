/*
 * Fills the quote window from the current order, database lookups and the shared settings
 * dictionaries, and prepares order lines and prices for display. PopulateQuote is the main path.
 * It fills the designer, quote type and project type combo boxes and the company, distributor and
 * ship-to fields. It then works out the surcharge, hands it to PopulateQuoteLineItems to build the
 * line-item stack, and writes the subtotal and total boxes. These methods share _CurrentOrder,
 * _SurchargeInformation, _PriceIncreaseInformation and _InternalSettings, and the surcharge code
 * reads and writes _CurrentOrder.SurchargeAmount along the way. Caught exceptions go to the
 * console, and the caller gets a default value such as false or an empty Distributor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using StringHelper;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for RepQuoteSystem.xaml
    /// </summary>
    public partial class RepQuoteSystem : Window
    {
        /// <summary>
        /// Raises every line's BasePrice and UnitPrice by _QuotePriceIncrease percent and
        /// recomputes the order's four totals from the new prices. Example: a 5 percent increase
        /// turns a UnitPrice of 100 into 105; with Qty 2 and Discount 10 the discounted subtotal
        /// gains 189 and the retail total gains 210.
        /// </summary>
        private Order UpdateOrderPricing(Order order)
        {
            var newOrder = order;
            try
            {
                // The comparison is exact, so only a value of exactly zero skips the update; in
                // that case prices and totals are left as they were. A negative value lowers
                // prices.
                if (!_QuotePriceIncrease.Equals(0.0))
                {
                    double retailTot = 0, discountTot = 0;
                    foreach (var detail in newOrder.OrderDetails)
                    {
                        // Each price becomes price * (1 + p/100), written as an added fraction of
                        // itself.
                        detail.Value.BasePrice = detail.Value.BasePrice * (_QuotePriceIncrease / 100) +
                                                 detail.Value.BasePrice;
                        detail.Value.UnitPrice = detail.Value.UnitPrice * (_QuotePriceIncrease / 100) +
                                                 detail.Value.UnitPrice;
                        // Discount is a percentage off the already increased unit price.
                        var price = detail.Value.UnitPrice * (1.0 - detail.Value.Discount / 100.0);
                        var subtotal = price * detail.Value.Qty;
                        // The retail total adds UnitPrice times Qty for each line, like the
                        // discounted total below.
                        retailTot += detail.Value.UnitPrice * detail.Value.Qty;
                        discountTot += subtotal;
                    }

                    // Retail and cost totals are set equal to their subtotals here, so shipping or
                    // surcharge amounts are not part of these values.
                    newOrder.RetailQuoteTotal = retailTot;
                    newOrder.CostQuoteTotal = discountTot;
                    newOrder.RetailSubtotal = retailTot;
                    newOrder.DiscountedSubtotal = discountTot;
                }
            }
            catch (Exception ex)
            {
                // If an exception is thrown partway through, the order is returned with whatever
                // lines were already updated and the totals unchanged.
                Console.WriteLine(ex.Message);
            }
            
            return newOrder;
        }

        /// <summary>
        /// Shows all reminders stored for the given rep abbreviation in a single message box;
        /// nothing is shown when the list is empty.
        /// </summary>
        private void ShowQuoteReminder(string repAbbrev)
        {
            var reminders = SQL_Quavivan.GetQuoteReminderForDistributor(repAbbrev);
            // Keeps waiting and querying again for as long as the lookup returns null, so this
            // method does not return until a list arrives.
            while (reminders == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                reminders = SQL_Quavivan.GetQuoteReminderForDistributor(repAbbrev);
            }

            if (reminders.Count > 0)
            {
                MessageBoxImage img = MessageBoxImage.None;
                var msg = string.Empty;
                var count = 1;
                foreach (var reminder in reminders)
                {
                    // Maps the stored icon name onto a MessageBoxImage. Each pass overwrites img,
                    // so the icon of the last reminder with a recognized name is the one shown. An
                    // unrecognized name keeps the previous icon, or None.
                    switch (reminder.MessageBoxImage)
                    {
                        case "None":
                            img = MessageBoxImage.None;
                            break;
                        case "Information":
                            img = MessageBoxImage.Asterisk;
                            break;
                        case "Warning":
                            img = MessageBoxImage.Exclamation;
                            break;
                        case "Asterisk":
                            img = MessageBoxImage.Asterisk;
                            break;
                        case "Exclamation":
                            img = MessageBoxImage.Exclamation;
                            break;
                        case "Hand":
                            img = MessageBoxImage.Hand;
                            break;
                        case "Error":
                            img = MessageBoxImage.Hand;
                            break;
                    }

                    // Reminder texts are joined with a blank line between them and nothing after
                    // the last one.
                    msg += $"{reminder.Reminder}";
                    if (count != reminders.Count)
                    {
                        msg += $"\n\n";
                    }
                    count++;
                }
                // A single reminder uses its own title; two or more use the generic "Quote
                // Reminder" title.
                MessageBox.Show($"{msg}", reminders.Count == 1 ? reminders[0].Title : "Quote Reminder", MessageBoxButton.OK, img);
            }
        }

        /// <summary>
        /// Merges every line whose ProductNum contains "540407" into one "Border Timber w/ Stake"
        /// line, stored under the key of the first matching line. Example: "540407" with Qty 3
        /// followed by "540407x5" with Qty 2 yields one line with Qty 3 + 10 = 13.
        /// </summary>
        public void AdjustOrderDetails(Order order)
        {
            // A ProductNum of "Temp" marks that no matching line has been found yet; the first
            // match replaces it.
            OrderDetail groupedTub = new OrderDetail { ProductNum = "Temp" };
            var removeList = new List<string>();
            var index = "999";
            foreach (var detail in order.OrderDetails)
            {
                if (detail.Value.ProductNum.Contains("540407") && groupedTub.ProductNum == "Temp")
                {
                    // The merged line copies the prices and sort order of the first match only;
                    // later matches add just their quantity.
                    var newOrderDetail = new OrderDetail
                    {
                        OrderID = detail.Value.OrderID,
                        Filename = detail.Value.Filename,
                        ProductNum = "540407",
                        ProductDesc = $"Border Timber w/ Stake",
                        Qty = detail.Value.Qty,
                        UnitPrice = detail.Value.UnitPrice,
                        BasePrice = detail.Value.BasePrice,
                        Discount = detail.Value.Discount,
                        SortOrder = detail.Value.SortOrder,
                    };
                    // An "x5" entry counts as five single pieces, so its quantity is multiplied by
                    // five and the single-part price is looked up for "540407".
                    if (detail.Value.ProductNum == "540407x5")
                    {
                        newOrderDetail.Qty = detail.Value.Qty * 5;
                        newOrderDetail.UnitPrice = DesignTabFunctions.GetPriceForPart("540407");
                        newOrderDetail.BasePrice = newOrderDetail.UnitPrice;
                    }

                    groupedTub = newOrderDetail;
                    // The first match's key is reused when the merged line is added back, so it
                    // keeps its place in the keyed collection.
                    index = detail.Key;
                    removeList.Add(detail.Key);
                }
                else if (detail.Value.ProductNum.Contains("540407") && groupedTub.ProductNum != "Temp")
                {
                    if (detail.Value.ProductNum == "540407x5")
                    {
                        // This changes the quantity on a detail that is removed below, so it only
                        // affects the sum added into the merged line.
                        detail.Value.Qty = detail.Value.Qty * 5;
                    }
                    groupedTub.Qty += detail.Value.Qty;
                    removeList.Add(detail.Key);
                }
            }

            // Removal happens after the loop because removing entries while enumerating the
            // collection would throw.
            foreach (var s in removeList)
                order.OrderDetails.Remove(s);

            // The merged line is added only if at least one match was found; the "999" fallback
            // key is never used otherwise.
            if (groupedTub.ProductNum != "Temp") order.OrderDetails.Add(index, groupedTub);
        }

        /// <summary>
        /// Finds a distributor by rep abbreviation, ignoring letter case, and returns the first
        /// match in dictionary order. When nothing matches, or an exception is thrown (for example
        /// a null RepAbbrev), it returns a new empty Distributor, so callers never receive null
        /// from it.
        /// </summary>
        public Distributor GetDistributorNameFromAbbrev(string repAbbrev, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                var distList = from dist in DistributorDictionary.Cast<KeyValuePair<string, Distributor>>()
                    where dist.Value.RepAbbrev.ToUpper() == repAbbrev.ToUpper()
                    select dist.Value;

                if (distList.Count() > 0)
                {
                    return distList.First();
                }

                return new Distributor();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new Distributor();
            }
        }

        /// <summary>
        /// Works like GetDistributorNameFromAbbrev but matches on CompanyName, ignoring letter
        /// case, and returns an empty Distributor when there is no match or an error occurs.
        /// </summary>
        public Distributor GetDistributorFromCompanyName(string companyName, Dictionary<string, Distributor> DistributorDictionary)
        {
            try
            {
                var distList = from dist in DistributorDictionary.Cast<KeyValuePair<string, Distributor>>()
                    where dist.Value.CompanyName.ToUpper() == companyName.ToUpper()
                    select dist.Value;

                if (distList.Count() > 0)
                {
                    return distList.First();
                }

                return new Distributor();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new Distributor();
            }
        }

        /// <summary>
        /// Returns true only when every field was filled. It returns false after a connection
        /// message, when the quote type list is empty, or after a logged exception. AddSurcharge
        /// decides only whether the retail subtotal and retail total include the surcharge.
        /// </summary>
        public bool PopulateQuote(bool AddSurcharge, Distributor dist)
        {
            try
            {
                var designerList = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                // Retries once after a delay if the lookup returns null; a second null shows the
                // connection error.
                if (designerList == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    designerList = SQL_Quavivan.GetQuavivanDesigners("QuavivanDesigners");
                }
                if (designerList == null)
                {
                    MessageBox.Show("Unable to connect to the Quavivan database. Please try again later.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Both the designer list and the surcharge settings must be non-empty, because the
                // code below indexes _SurchargeInformation by key.
                if (designerList.Count != 0 && _SurchargeInformation.Count != 0)
                {
                    DesignerCb.Items.Clear();
                    var count = 0;
                    var selected = -1;
                    foreach (QuavivanDesigner designer in designerList)
                    {
                        // A designer is preselected when the order has no designer and the sales
                        // taker's name matches, or when the order's designer text equals "First
                        // Last". If several match, the last one wins; with no match the index
                        // stays -1 and nothing is selected.
                        if ((_CurrentOrder.Designer.Trim() == string.Empty &&
                            ProjectProperties.Instance.SalesTakerFirstName.Trim() == designer.FirstName.Trim() &&
                            ProjectProperties.Instance.SalesTakerLastName.Trim() == designer.LastName.Trim()) ||
                            _CurrentOrder.Designer.Trim() == $"{designer.FirstName} {designer.LastName}")
                                selected = count;

                        // Tag keeps the full designer record so a later selection can read more
                        // than the display name.
                        DesignerCb.Items.Add(new ComboBoxItem()
                        {
                            Content = $"{designer.FirstName} {designer.LastName}",
                            Padding = new Thickness(3, 0, 3, 0),
                            Tag = designer
                        });

                        count++;
                    }
                    DesignerCb.SelectedIndex = selected;

                    count = 0;
                    var selectedQuoteTypeIndex = -1;
                    var quoteList = SQL_Quavivan.GetListTypeFromDatabase("QuoteType");
                    
                    // An empty quote type list ends the method with false and shows no message.
                    if (quoteList.Count == 0) return false;
                    
                    foreach (var quote in quoteList)
                    {
                        // Quote and project types are matched to the order ignoring case and outer
                        // spaces; the last match sets the selected index.
                        if (_CurrentOrder.QuoteType.ToUpper().Trim() == quote.Type.ToUpper().Trim())
                            selectedQuoteTypeIndex = count;

                        QuoteTypeCb.Items.Add(new ComboBoxItem()
                        {
                            Content = quote.Type,
                            Padding = new Thickness(3, 0, 3, 0)
                        });

                        count += 1;
                    }

                    QuoteTypeCb.SelectedIndex = selectedQuoteTypeIndex;

                    count = 0;
                    var selectedProjectTypeIndex = -1;
                    var projectList = SQL_Quavivan.GetListTypeFromDatabase("ProjectType");
                    foreach (var project in projectList)
                    {
                        if (_CurrentOrder.ProjectType.ToUpper().Trim() == project.Type.ToUpper().Trim())
                            selectedProjectTypeIndex = count;

                        ProjectTypeCb.Items.Add(new ComboBoxItem()
                        {
                            Content = project.Type,
                            Padding = new Thickness(3, 0, 3, 0)
                        });

                        count += 1;
                    }

                    ProjectTypeCb.SelectedIndex = selectedProjectTypeIndex;

                    CompanyNameLbl.Content = _InternalSettings.CompanyName;
                    CompanyDescLbl.Content = _InternalSettings.CompanyDescription;

                    AddressLineLbl.Content = _InternalSettings.Address;

                    CityStateZipLbl.Content = _InternalSettings.CityStateZip;

                    PhoneLbl.Content = _InternalSettings.PhoneNumberText;

                    FaxLbl.Content = _InternalSettings.FaxNumberText;

                    // Orders with unlocked items get a fixed preliminary notice in place of the
                    // stored quote notes.
                    if (_HasUnlockedItems)
                    {
                        QuoteNote.Text = "This Preliminary Quote contains unlocked Structure DesignTabs which have not been audited by the Quavivan Design Department. Quavivan assumes no responsibility for any changes that may need to be made to the designs quoted in order for them to be compliant with all applicable safety standards. This Preliminary Quote is being provided in order to assist you in estimating your costs and will need to be converted to a Quote prior to selling. The freight charge is also an estimate and subject to change due to freight cost fluctuations or required design changes.";
                    }
                    else
                    {
                        var QuoteStyleNotes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false);
                        // Retried once after a pause; if it is still null, no notes are shown.
                        if (QuoteStyleNotes == null)
                        {
                            PlayDesigner.Utilities.Utilities.ThreadDelay();
                            QuoteStyleNotes = SQL_Quavivan.GetQuoteNotes("QuoteNotes", false) ?? new Dictionary<int, PlayDesigner.Data_Structures.QuoteNote>();
                        }

                        // Add in the sort order detail as the index is based on only when it is added
                        var sortedNotes = QuoteStyleNotes.Values.OrderBy(note => note.SortOrder);
                        var newQuoteText = string.Empty;
                        foreach (var quoteNote in sortedNotes)
                        {
                            // Each non-empty note gets a "* " bullet before it; empty notes add
                            // nothing.
                            newQuoteText += $"{(quoteNote.Note != string.Empty ? "* " : "")}{quoteNote.Note}";
                        }

                        QuoteNote.Text = newQuoteText;
                    }

                    QuoteImportant.Content = _InternalSettings.QuoteImportant;

                    // The stored project name holds escape sequences, and Regex.Unescape turns
                    // them back into the characters they stand for before display.
                    ProjectNameTb.Text = Regex.Unescape(_CurrentOrder.ProjectName);

                    ProjectNumberTb.Text = _CurrentOrder.ProjectNumber;

                    QuoteDateTb.Text = _CurrentOrder.QuoteDate;

                    QuoteNumberTb.Text = _CurrentOrder.OrderID;

                    // With no distributor passed in, the order's CustomerID is used as a rep
                    // abbreviation to look one up. A passed-in distributor is also kept as the
                    // current distributor for the rest of the window.
                    var repInformation = new Distributor();
                    if (dist == null)
                        repInformation = GetDistributorNameFromAbbrev(_CurrentOrder.CustomerID, _DistributorDictionary);
                    else
                    {
                        repInformation = dist;
                        _CurrentDistributor = dist;
                    }

                    DistCompanyNameTb.Text = repInformation.CompanyName;

                    DistAddressTb.Text = $"{repInformation.Address1}, {repInformation.Address2}";

                    DistCityTb.Text = $"{repInformation.City}";

                    DistStateTb.Text = $"{repInformation.State}";

                    DistZipTb.Text = $"{repInformation.PostalCode}";

                    ShipToNameTb.Text = _CurrentOrder.ShippingData.ShipName;

                    ShipToAddressTb.Text = $"{_CurrentOrder.ShippingData.ShipAddress1}";

                    // Empty ship-to city, state and zip on the order are filled from the project's
                    // delivery values. This writes into the order itself, not just the text boxes.
                    if (ProjectProperties.Instance.DeliveryCity != string.Empty && _CurrentOrder.ShippingData.ShipCity == string.Empty)
                        _CurrentOrder.ShippingData.ShipCity = ProjectProperties.Instance.DeliveryCity;

                    if (ProjectProperties.Instance.DeliveryState != string.Empty && _CurrentOrder.ShippingData.ShipState == string.Empty)
                        _CurrentOrder.ShippingData.ShipState = ProjectProperties.Instance.DeliveryState;

                    if (ProjectProperties.Instance.DeliveryZip != string.Empty && _CurrentOrder.ShippingData.ShipPostalCode == string.Empty)
                        _CurrentOrder.ShippingData.ShipPostalCode = ProjectProperties.Instance.DeliveryZip;

                    ShipToCityTb.Text = $"{_CurrentOrder.ShippingData.ShipCity}";

                    ShipToStateTb.Text = $"{_CurrentOrder.ShippingData.ShipState}";

                    ShipToZipTb.Text = $"{_CurrentOrder.ShippingData.ShipPostalCode}";

                    TermsTb.Text = _CurrentOrder.Terms;
                    ContactNameTb.Text = _CurrentOrder.ContactName;
                    QuoteMemoTb.Text = _CurrentOrder.Notes;

                    _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                    _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;

                    TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                    // A percentage that fails to parse becomes 0, which means no surcharge.
                    double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out double result);
                    _InternalSettings.SurchargePercent = result;
                    var surcharge = 0.0;
                    // With a positive percentage, a stored MaterialSurcharge is used as is; a zero
                    // one is recalculated from the order lines. Example: MaterialSurcharge 125
                    // gives 125, while MaterialSurcharge 0 with a setting of "3" recalculates.
                    if (_InternalSettings.SurchargePercent > 0.0)
                    {
                        if (_CurrentOrder.MaterialSurcharge == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0") // Need to make sure the surcharge is showing
                            surcharge = GetSurchargeFromQuoteDetails(_CurrentOrder);
                        else
                        {
                            if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                            {
                                surcharge = 0.0;
                            }
                            else
                            {
                                surcharge = _CurrentOrder.MaterialSurcharge;
                            }
                        }
                    }

                    // The amount is stored on the order before the line items are built, because
                    // PopulateQuoteLineItems reads SurchargeAmount when MaterialSurcharge is zero.
                    _CurrentOrder.SurchargeAmount = surcharge;

                    PopulateQuoteLineItems(surcharge, true);

                    // The discounted subtotal and cost total always include the surcharge,
                    // whatever AddSurcharge says.
                    DiscountedSubtotalTb.Text =
                        (_CurrentOrder.DiscountedSubtotal + surcharge).ConvertToCurrencyText();
                    ShippingEstimateTb.Text = _CurrentOrder.ShippingEstimate.ConvertToCurrencyText();

                    CostTotalTb.Text = (_CurrentOrder.CostQuoteTotal + surcharge).ConvertToCurrencyText();

                    // The memo text is appended directly, with no separator from any existing
                    // notes.
                    if (PDU.Instance.AgentsOfDiscovery)
                        QuoteMemoTb.Text += $"Playground Adventures";

                    // Retail totals also add the shipping estimate. Example: RetailQuoteTotal
                    // 1000, surcharge 30 and shipping 200 give 1230 with AddSurcharge and 1200
                    // without.
                    if (AddSurcharge)
                    {
                        RetailSubtotalTb.Text = (_CurrentOrder.RetailSubtotal + surcharge).ConvertToCurrencyText();
                        RetailTotalTb.Text =
                            (_CurrentOrder.RetailQuoteTotal + surcharge + _CurrentOrder.ShippingEstimate)
                            .ConvertToCurrencyText();
                    }
                    else
                    {
                        RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotal.ConvertToCurrencyText();
                        RetailTotalTb.Text =
                            (_CurrentOrder.RetailQuoteTotal + _CurrentOrder.ShippingEstimate).ConvertToCurrencyText();
                    }

                    return true;
                }

                MessageBox.Show("Unable to access the Quavivan Database Server.", "Unable to populate Quote", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the line-item stack: factor-priced lines come first, then all other lines, then
        /// an optional surcharge row. Nothing happens when the surcharge settings are empty.
        /// </summary>
        private void PopulateQuoteLineItems(double MaterialSurcharge, bool bySortOrder)
        {
            try
            {
                if (_SurchargeInformation.Count > 0)
                {
                    QuoteLineItemStack.Children.Clear();
                    var FilteredProductList = new List<OrderDetail>();
                    var SortedDetails = new List<OrderDetail>();

                    if (bySortOrder)
                    {
                        // The second OrderBy becomes the main key and keeps the SortOrder order
                        // among equal keys, so lines containing "NE-PIP-BOX" move after every
                        // other factor-priced line.
                        var factorSortedDetails = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice)
                            .OrderBy(od => od.SortOrder)
                            .OrderBy(od => od.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);
                        FilteredProductList = factorSortedDetails.ToList();

                        var nonFactorSortDetails = _CurrentOrder.OrderDetails.Values.Where(od => !od.FactorPrice)
                            .OrderBy(od => od.SortOrder);
                        SortedDetails = nonFactorSortDetails.ToList();

                    }
                    else
                    {
                        var filteredProducts = _CurrentOrder.OrderDetails.Values.Where(od => od.FactorPrice);
                        FilteredProductList = filteredProducts.ToList();

                        // Without bySortOrder, lines are renumbered in collection order,
                        // factor-priced ones from 1 upward. Example: three factor lines get 1 to 3
                        // and two other lines get 4 and 5. This renumbering is written back into
                        // the order's details.
                        var sortOrder = 1;
                        foreach (var od in FilteredProductList)
                        {
                            od.SortOrder = sortOrder;
                            sortOrder++;
                        }

                        var sortedProducts =
                            _CurrentOrder.OrderDetails.Values.Where(od => !od.FactorPrice); // Get the sorted peices
                        SortedDetails = sortedProducts.ToList();

                        // now that are line items are first, take number of line items to set sort order for non line items
                        foreach (var od in SortedDetails)
                        {
                            od.SortOrder = sortOrder;
                            sortOrder++;
                        }
                    }

                    // Need to get sorted list for those factor parts
                    var FilteredOrderDetailList = FilteredProductList.OrderBy(item => item.SortOrder).OrderBy(item => item.ProductNum.ToUpper().Contains("NE-PIP-BOX") ? 10000 : -1);


                    foreach (var detail in FilteredOrderDetailList)
                    {
                        var lineItem = CreateQuoteLineItem(detail);
                        // A 5-unit top margin separates the stacked rows.
                        lineItem.Margin = new Thickness(0, 5, 0, 0);
                        QuoteLineItemStack.Children.Add(lineItem);
                    }

                    foreach (var detail in SortedDetails)
                    {
                        var lineItem = CreateQuoteLineItem(detail);
                        lineItem.Margin = new Thickness(0, 5, 0, 0);
                        QuoteLineItemStack.Children.Add(lineItem);
                    }

                    // Refreshes the surcharge dates, percentage and title note from the shared
                    // dictionaries, as PopulateQuote does, so the date check below uses the
                    // current values.
                    _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                    _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;

                    TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                    double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out double result);
                    _InternalSettings.SurchargePercent = result;

                    var start = _InternalSettings.SurchargeStartDate.ConvertStringToDateTime();
                    var end = _InternalSettings.SurchargeEndDate.ConvertStringToDateTime();
                    // An unparseable quote date is left as DateTime.MinValue.
                    DateTime.TryParse(_CurrentOrder.QuoteDate, out DateTime quoteDate);

                    // The surcharge row appears only with a positive percentage, a quote date
                    // within the start and end dates inclusive, and at least one order line.
                    if (_InternalSettings.SurchargePercent > 0.0 && quoteDate >= start && quoteDate <= end && _CurrentOrder.OrderDetails.Count > 0)
                    {
                        // A stored MaterialSurcharge takes priority over the computed
                        // SurchargeAmount.
                        if (_CurrentOrder.MaterialSurcharge > 0)
                        {
                            var priceGroup = CreateSurchargeLineItem(_CurrentOrder.MaterialSurcharge);
                            QuoteLineItemStack.Children.Add(priceGroup);
                        }
                        else
                        {
                            var surcharge = _CurrentOrder.SurchargeAmount;
                            if (surcharge == 0.0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0") // Resetting the Surcharge Amount based for some reason it is 0.
                            {
                                surcharge = GetSurchargeFromQuoteDetails(_CurrentOrder);
                                _CurrentOrder.SurchargeAmount = surcharge;
                            } else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                                surcharge = 0.0;

                            // With a setting of "0" the row is still added, showing a zero
                            // surcharge.
                            var priceGroup = CreateSurchargeLineItem(surcharge);
                            QuoteLineItemStack.Children.Add(priceGroup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows added before an exception stay in the stack, so the display can be left
                // partly built.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
