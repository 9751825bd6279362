/*
 * Handles the edits a user makes to the design quote's line-item rows and keeps _CurrentOrder's
 * details and totals in step with them. Each row control carries a Tag list whose first item is
 * the row's StackPanel and second its OrderDetail, followed by the text boxes it refreshes;
 * handlers that write to the order first find the detail's key in _CurrentOrder.OrderDetails by
 * reference. Quantity, discount, price-override and factor-price changes all end in
 * UpdateTotalsByOrderDetails, which sums the factored rows, stores the sums on _CurrentOrder and
 * shows them with any surcharge. Moving a row or toggling its factor flag also repopulates the
 * rows, while deleting a row subtracts from the stored totals directly. CreateQuoteDocument turns
 * an order into a PDF price quotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LibraryManager.Helpers;
using PlayDesigner.Converters;
using PlayDesigner.Data_Structures;
using StringHelper;
using static GraphicsHelper.Converter;
using static PlayDesigner.UI.Exports.RepQuoteSystem;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Line-item handlers of the design quote. The rows are built by CreateQuoteLineItem and
    /// CreateNewQuoteLineItem with the same Tag layouts as the rep quote's rows, and these
    /// handlers work on them the same way. The handlers that touch no window state (description
    /// restore and edit, row hover, product type list, page count) are RepQuoteSystem's own.
    /// </summary>
    public partial class DesignQuoteSystem : Window
    {
        #region Line Item Handlers
        /// <summary>
        /// Moves a row one place down by swapping SortOrder with the detail just below it, e.g. a
        /// detail at 3 in an order whose last sort order is 5 goes to 4 and the detail at 4 goes to
        /// 3.
        /// </summary>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton)
                {
                    RepeatButton b = (RepeatButton)sender;
                    if (b.Tag is List<object>)
                    {
                        List<object> listToReturn = b.Tag as List<object>;

                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;

                        // The bottom row is the one with the highest SortOrder; a row already
                        // there is left as it is.
                        int lastSort = GetLastSortOrder();

                        if (od.SortOrder != lastSort)
                        {
                            int curIndex = od.SortOrder;
                            int nextIndex = od.SortOrder + 1;

                            // Only the first detail holding the next sort order is swapped; if
                            // that number is unused, od moves into it and no other detail changes.
                            foreach (OrderDetail detail in _CurrentOrder.OrderDetails.Values)
                            {
                                if (detail.SortOrder == nextIndex)
                                {
                                    detail.SortOrder = curIndex;
                                    break;
                                }
                            }
                            od.SortOrder = nextIndex;

                            // The order is repopulated only after both sort orders are set, so the
                            // redrawn rows never show a half-finished swap.
                            PopulateQuoteLineItems(0, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Moves a row one place up by swapping SortOrder with the detail just above it, e.g. a
        /// detail at 2 goes to 1 and the detail at 1 goes to 2.
        /// </summary>
        private void UpBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is RepeatButton)
                {
                    RepeatButton b = (RepeatButton)sender;
                    if (b.Tag is List<object>)
                    {
                        List<object> listToReturn = b.Tag as List<object>;

                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;

                        // Sort orders start at 1, so a row at 1 (or below it) does not move.
                        if (od.SortOrder - 1 >= 1)
                        {
                            int curIndex = od.SortOrder;
                            int nextIndex = od.SortOrder - 1;

                            // As in DownBtn_Click, only the first detail with the target number is
                            // swapped before od takes that number.
                            foreach (OrderDetail detail in _CurrentOrder.OrderDetails.Values)
                            {
                                if (detail.SortOrder == nextIndex)
                                {
                                    detail.SortOrder = curIndex;
                                    break;
                                }
                            }
                            od.SortOrder = nextIndex;

                            PopulateQuoteLineItems(0, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the product picker for the chosen category. The combo's Tag must be the row
        /// StackPanel whose first child holds the category selector. Only CreateNewQuoteLineItem,
        /// which nothing calls, wires this, so the picker gets no handler of its own.
        /// </summary>
        private void ProductTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).Tag is StackPanel)
                {
                    ComboBox cb = (ComboBox)sender;
                    StackPanel mainStack = (StackPanel)cb.Tag;

                    // The caption and product combo are built in a new panel that replaces any
                    // earlier picker in the row; the new combo's Tag points back to the same row
                    // StackPanel.
                    StackPanel pPartnumberStack = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
                    TextBox pNumberIntroTb = new TextBox
                    {
                        IsHitTestVisible = false,
                        BorderThickness = new Thickness(0),
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Text = "Select Product",
                        Margin = new Thickness(5, 0, 0, 5)
                    };
                    pPartnumberStack.Children.Add(pNumberIntroTb);

                    ComboBox newCb = new ComboBox { Width = 150, Height = LineItemRowHeight, FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, Tag = mainStack };

                    List<ComponentData> familyComponents = new List<ComponentData>();
                    // With nothing selected, SelectedIndex is -1 and indexing Items throws; the
                    // catch below writes the message and the row is left as it was.
                    string selection = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();

                    // Four category names map to family-name lists from ComponentDataDictionary;
                    // any other name leaves the list empty for the lookup below.
                    switch (selection)
                    {
                        case "Freestanding":
                            List<string> freestanding = ComponentDataDictionary.Instance.FreestandingFamilyNames;
                            familyComponents = ComponentDataDictionary.Instance.GetComponentsForFamilies(freestanding);
                            break;
                        case "Swings":
                            List<string> swings = ComponentDataDictionary.Instance.SwingFamilyNames;
                            familyComponents = ComponentDataDictionary.Instance.GetComponentsForFamilies(swings);
                            break;
                        case "Fitness-Equipment":
                            List<string> fitness = ComponentDataDictionary.Instance.FitnessFamilyNames;
                            familyComponents = ComponentDataDictionary.Instance.GetComponentsForFamilies(fitness);
                            break;
                        case "Site-Furnishings":
                            List<string> SiteFurnishings = ComponentDataDictionary.Instance.SiteFurnishingsFamilyNames;
                            familyComponents = ComponentDataDictionary.Instance.GetComponentsForFamilies(SiteFurnishings);
                            break;
                        default:
                            break;
                    }


                    // When no component came from the families, the category name is looked up in
                    // the main window's QuoteItemsDictionary; a name found in neither place gives
                    // an empty picker.
                    if (familyComponents.Count == 0 && _MainWindow.QuoteItemsDictionary.ContainsKey(selection))
                    {
                        familyComponents = _MainWindow.QuoteItemsDictionary[selection];
                    }
                    // Items are listed by ascending part number, each shown as "part number |
                    // name" while its Tag keeps the full record.
                    var temp = from comp in familyComponents
                               orderby comp.Partnumber
                               select comp;
                    foreach (var comp in temp)
                    {
                        ComboBoxItem infoToBeStored = new ComboBoxItem();
                        infoToBeStored.Content = string.Format("{0} | {1}", comp.Partnumber, comp.Name);
                        // Seven fields joined by '|': part number, name, file name, price,
                        // discount, freight, manufacturer.
                        infoToBeStored.Tag = string.Format("{0} | {1} | {2} | {3} | {4} | {5} | {6}", comp.Partnumber, comp.Name, comp.FileName, comp.Price, comp.Discount, comp.Freight, comp.Manufacturer);

                        ComboBoxItem cbItem = infoToBeStored;
                        newCb.Items.Add(cbItem);
                    }
                    // Removes every child after the first, which is the category selector, so
                    // choosing another category replaces the old picker instead of adding a second
                    // one; on a one-child row the count is 0 and nothing is removed.
                    mainStack.Children.RemoveRange(1, mainStack.Children.Count - 1);
                    pPartnumberStack.Children.Add(newCb);
                    mainStack.Children.Add(pPartnumberStack);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Applies a quantity typed in a row and refreshes that row's unit and extended prices and
        /// then the order totals. The Tag list holds the row, its OrderDetail, the price box and
        /// the total box, in that order.
        /// </summary>
        private void QtyTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox qtyTb = (TextBox)sender;
                    if (qtyTb.Tag is List<object>)
                    {
                        List<object> listToReturn = qtyTb.Tag as List<object>;

                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;
                        TextBox priceTb = listToReturn[2] as TextBox;
                        TextBox totalTb = listToReturn[3] as TextBox;

                        // The dictionary key is found by reference; a detail no longer in the
                        // order (for example after its row was deleted) yields no key and the
                        // handler does nothing.
                        string detailKey = string.Empty;

                        foreach (KeyValuePair<string, OrderDetail> detail in _CurrentOrder.OrderDetails)
                        {
                            if (detail.Value == od)
                            {
                                detailKey = detail.Key;
                                break;
                            }

                        }
                        if (detailKey != string.Empty)
                        {
                            // Text that does not parse, and a typed 0, both become a quantity of
                            // 1, so an empty box while typing still gives a priced row; negative
                            // numbers are kept as entered.
                            double.TryParse(qtyTb.Text, out double outCheck);
                            _CurrentOrder.OrderDetails[detailKey].Qty = outCheck != 0 ? outCheck : 1;
                            od.Qty = _CurrentOrder.OrderDetails[detailKey].Qty;
                            // Unit price after discount is (unit price + override) × (100 −
                            // discount) / 100; e.g. 200 + 20 at 10% gives 220 × 90 / 100 = 198,
                            // and a quantity of 3 gives a line total of 594.
                            double pricePer = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                            priceTb.Text = pricePer.ConvertToCurrencyText();
                            double lineItemTotal = pricePer * od.Qty;
                            totalTb.Text = lineItemTotal.ConvertToCurrencyText();

                            // Totals are rebuilt from every detail, not adjusted by this row's
                            // change.
                            UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Applies a discount typed in a row. Text containing "%" is accepted and stored as typed
        /// in DiscountPercent; text without it marks the row as unresolved. The Tag list has the
        /// same layout as in QtyTb_TextChanged.
        /// </summary>
        private void DiscountPercentTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox)
                {
                    TextBox tb = (TextBox)sender;
                    if (tb.Tag is List<object>)
                    {
                        List<object> listToReturn = tb.Tag as List<object>;

                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;
                        TextBox priceTb = listToReturn[2] as TextBox;
                        TextBox totalTb = listToReturn[3] as TextBox;

                        string detailKey = string.Empty;
                        foreach (KeyValuePair<string, OrderDetail> detail in _CurrentOrder.OrderDetails)
                        {
                            if (detail.Value == od)
                            {
                                detailKey = detail.Key;
                                break;
                            }

                        }
                        if (detailKey != string.Empty)
                        {
                            // Only text with a percent sign counts as a discount entry; "10%" and
                            // "10 %" both give 10 once the sign is removed and the text trimmed.
                            if (tb.Text.Contains("%"))
                            {
                                _CurrentOrder.OrderDetails[detailKey].DiscountPercent = tb.Text;
                                double.TryParse(tb.Text.Replace("%", "").Trim(), out double percentAmount);
                                // A non-zero percent becomes the row's discount; "0%", "%" or a
                                // number that does not parse takes the else branch and sets the
                                // discount to 0.
                                if (percentAmount != 0)
                                {
                                    od.Discount = Convert.ToDouble(percentAmount);
                                    // The total box turns grey when the order was loaded or the
                                    // item is a non-PD item, and white otherwise, for example
                                    // white for a new order's catalogue item.
                                    totalTb.Background = !(!_CurrentOrder.Loaded && !od.NonPDItem) ? GetBrushFromHexString("#FFEBEBEB") : Brushes.White;
                                    // A valid entry clears any unresolved-issue entry this row
                                    // added earlier, keyed by the detail's ID.
                                    UnresolvedIssues.Remove(od.ID);

                                    double pricePer = (od.UnitPrice + od.PriceOverride) * ((100 - od.Discount) / 100);
                                    priceTb.Text = pricePer.ConvertToCurrencyText();
                                    double lineItemTotal = pricePer * od.Qty;
                                    totalTb.Text = lineItemTotal.ConvertToCurrencyText();

                                    // The box is set back to the stored percent text and the caret
                                    // moved to its end, so typing goes on after the last
                                    // character.
                                    tb.Text = string.Format("{0}", _CurrentOrder.OrderDetails[detailKey].DiscountPercent);
                                    tb.SelectionStart = tb.Text.Length;
                                    UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);

                                }
                                else
                                {
                                    // With a zero discount the price box shows the unit price and
                                    // the box text is reset to "0%", which still contains "%" and
                                    // so is kept as valid.
                                    od.Discount = 0;
                                    totalTb.Background = !(!_CurrentOrder.Loaded && !od.NonPDItem) ? GetBrushFromHexString("#FFEBEBEB") : Brushes.White;
                                    UnresolvedIssues.Remove(od.ID);

                                    double pricePer = (od.UnitPrice + od.PriceOverride) * ((100 - od.Discount) / 100);
                                    double lineItemTotal = pricePer * od.Qty;

                                    totalTb.Text = lineItemTotal.ConvertToCurrencyText();
                                    priceTb.Text = od.UnitPrice.ConvertToCurrencyText();

                                    tb.Text = string.Format("0%");
                                    tb.SelectionStart = tb.Text.Length;
                                    UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                                }

                            }
                            else
                            {
                                // Text without "%" drops the discount to 0, turns the total box
                                // salmon and records the detail in UnresolvedIssues under its ID
                                // until a valid percent is typed.
                                od.Discount = 0;
                                priceTb.Text = od.UnitPrice.ConvertToCurrencyText();
                                totalTb.Background = Brushes.Salmon;
                                UnresolvedIssues[od.ID] = od;
                                UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Excludes the row from the totals by clearing FactorPrice; UpdateTotalsByOrderDetails
        /// only sums rows with FactorPrice set.
        /// </summary>
        private void ApplyAmountChkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    CheckBox checkbox = (CheckBox)sender;
                    if (checkbox.Tag is List<object>)
                    {
                        List<object> listToReturn = checkbox.Tag as List<object>;
                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;

                        // The flag is set before the totals run and the rows repopulate, so both
                        // see the new state.
                        od.FactorPrice = false;
                        UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                        PopulateQuoteLineItems(0, true);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }


        /// <summary>
        /// Returns the highest SortOrder in the current order, 0 when it has no details;
        /// DownBtn_Click uses it to find the bottom row.
        /// </summary>
        private int GetLastSortOrder()
        {
            int returnIndex = 0;
            foreach (OrderDetail od in _CurrentOrder.OrderDetails.Values)
            {
                if (od.SortOrder > returnIndex)
                    returnIndex = od.SortOrder;
            }
            return returnIndex;
        }

        /// <summary>
        /// Counterpart of ApplyAmountChkBox_Unchecked: setting FactorPrice puts the row back into
        /// the sums.
        /// </summary>
        private void ApplyAmountChkBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is CheckBox)
                {
                    CheckBox checkbox = (CheckBox)sender;
                    if (checkbox.Tag is List<object>)
                    {
                        List<object> listToReturn = checkbox.Tag as List<object>;
                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;

                        od.FactorPrice = true;
                        UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                        PopulateQuoteLineItems(0, true);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Recomputes all order totals from the details, stores them on _CurrentOrder and writes
        /// them, with any surcharge, to the total boxes. Only details with FactorPrice set count;
        /// e.g. rows of 100 × 2 at 0% and 50 × 1 at 20% give a retail subtotal of 250 and a
        /// discounted subtotal of 200 + 40 = 240.
        /// </summary>
        private void UpdateTotalsByOrderDetails(Dictionary<string, OrderDetail> OrderDetails)
        {
            try
            {
                double retailSubTotal = 0;
                double retailQuoteTotal = 0;
                double discountSubTotal = 0;
                double costTotal = 0;

                // Rows whose FactorPrice is false are skipped entirely, so they add nothing to any
                // subtotal.
                foreach (var od in OrderDetails.Values)
                {
                    if (od.FactorPrice)
                    {
                        retailSubTotal += (od.UnitPrice + od.PriceOverride) * od.Qty;
                        discountSubTotal += (od.UnitPrice + od.PriceOverride) * od.Qty * (100 - od.Discount) / 100;
                    }
                }
                // The shipping estimate is added once to both the retail and the cost total, e.g.
                // 250 + 30 = 280 retail and 240 + 30 = 270 cost.
                retailQuoteTotal = retailSubTotal + _CurrentOrder.ShippingEstimate;
                costTotal = discountSubTotal + _CurrentOrder.ShippingEstimate;

                _CurrentOrder.RetailSubtotal = retailSubTotal;
                _CurrentOrder.RetailQuoteTotal = retailQuoteTotal;
                _CurrentOrder.DiscountedSubtotal = discountSubTotal;
                _CurrentOrder.CostQuoteTotal = costTotal;

                double tempAmount = 0;
                // A surcharge is shown only when the internal settings give a non-zero surcharge
                // percent; otherwise the plain stored totals are shown.
                if (_InternalSettings.SurchargePercent != 0)
                {
                    tempAmount = _CurrentOrder.SurchargeAmount;
                    // A stored surcharge amount is reused; a zero amount is recomputed from the
                    // quote details and cached on the order, unless the quote percentage setting
                    // is "0", in which case the surcharge is 0.
                    if (tempAmount == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                    {
                        tempAmount = GetSurchargeFromQuoteDetails(_CurrentOrder);
                        _CurrentOrder.SurchargeAmount = tempAmount;
                    }
                    else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                        tempAmount = 0;

                    // The surcharge row is written only when it has the nine-child layout with
                    // text boxes at positions 2, 3 and 6; any other panel is left alone.
                    if (_SurchargeLineItem.Children.Count == 9)
                    {
                        if (_SurchargeLineItem.Children[2] is TextBox && _SurchargeLineItem.Children[3] is TextBox && _SurchargeLineItem.Children[6] is TextBox)
                        {
                            TextBox percentTb = _SurchargeLineItem.Children[2] as TextBox;
                            double.TryParse(percentTb.Text, out double percentAmount);
                            TextBox amountTb = (TextBox)_SurchargeLineItem.Children[3];
                            amountTb.Text = tempAmount.ConvertToCurrencyText();
                            TextBox totalTb = (TextBox)_SurchargeLineItem.Children[6];
                            // The extended amount is the surcharge times the number read from the
                            // box at position 2, which is 0 when that text does not parse.
                            totalTb.Text = (tempAmount * percentAmount).ConvertToCurrencyText();
                        }
                    }
                    // The surcharge is added to the retail subtotal before shipping, e.g. 250 + 15
                    // = 265, then 265 + 30 = 295 for the retail total.
                    double tempRetailSubtotal = _CurrentOrder.RetailSubtotal + tempAmount;
                    RetailSubtotalTb.Text = tempRetailSubtotal.ConvertToCurrencyText();
                    RetailTotalTb.Text = (tempRetailSubtotal + _CurrentOrder.ShippingEstimate).ConvertToCurrencyText();
                }
                else
                {
                    RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotalText;
                    RetailTotalTb.Text = _CurrentOrder.RetailQuoteTotalText;
                    // With no surcharge percent the surcharge row reference is dropped for an
                    // empty panel, so the nine-child check above fails on later calls.
                    _SurchargeLineItem = new StackPanel();
                }



                // The discounted and cost totals are read back from the order's text forms, with
                // any ¥ sign changed to $ before parsing, and the surcharge (0 when none applies)
                // is added to each.
                double parsedDiscountedSubtotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.DiscountedSubtotalText.Replace("¥", "$"));
                double parsedCostTotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.CostQuoteTotalText.Replace("¥", "$"));
                DiscountedSubtotalTb.Text = (parsedDiscountedSubtotal + tempAmount).ConvertToCurrencyText();
                CostTotalTb.Text = (parsedCostTotal + tempAmount).ConvertToCurrencyText();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Prompts for a per-unit price override and its description, then refreshes the row's
        /// list, discounted and extended prices and the order totals. The Tag list holds the row,
        /// its OrderDetail and the three price boxes, in that order.
        /// </summary>
        private void PriceOverrideBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button Button)
                    if (Button.Tag is List<object>)
                    {
                        var Tag = Button.Tag as List<object>;
                        var ItemsStack = Tag[0] as StackPanel;
                        var lineItem = Tag[1] as OrderDetail;
                        var ListPriceTb = Tag[2] as TextBox;
                        var DiscPriceTb = Tag[3] as TextBox;
                        var ExtPriceTb = Tag[4] as TextBox;
                        // The prompt is prefilled with the current override and description, so
                        // closing it unchanged keeps them.
                        var list = new List<FieldType>()
                                        {
                                            new FieldType() {Name = "PriceOverride", Description = "Price Override", FieldWidth = 100, Value=string.Format("{0}", lineItem.PriceOverride)},
                                            new FieldType() {Name = "Description", Description = "Description", FieldWidth = 400, Value=string.Format("{0}", lineItem.OverrideDescription)}
                                        };
                        var userPromptWindow = new UserPromptWindow("Price Override", list, false, false);
                        userPromptWindow.ShowDialog();

                        lineItem.PriceOverride = (userPromptWindow.Fields["PriceOverride"].Value != string.Empty) ? Convert.ToDouble(userPromptWindow.Fields["PriceOverride"].Value) : 0;
                        lineItem.OverrideDescription = userPromptWindow.Fields["Description"].Value;

                        // The override is added to the unit price before the discount, e.g. 100 +
                        // 25 at 20% lists 125, discounts to 100 and, at a quantity of 2, extends
                        // to 200.
                        ListPriceTb.Text = $"{(lineItem.UnitPrice + lineItem.PriceOverride).ConvertToCurrencyText()}";
                        DiscPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100).ConvertToCurrencyText()}";
                        ExtPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100 * lineItem.Qty).ConvertToCurrencyText()}";

                        // Any non-zero override, negative too, marks the button sky blue and the
                        // three prices blue; removing it restores the transparent button and black
                        // text.
                        if (lineItem.PriceOverride != 0)
                        {
                            Button.Background = Brushes.SkyBlue;
                            ListPriceTb.Foreground = Brushes.Blue;
                            DiscPriceTb.Foreground = Brushes.Blue;
                            ExtPriceTb.Foreground = Brushes.Blue;
                        }
                        else
                        {
                            Button.Background = Brushes.Transparent;
                            ListPriceTb.Foreground = Brushes.Black;
                            DiscPriceTb.Foreground = Brushes.Black;
                            ExtPriceTb.Foreground = Brushes.Black;
                        }

                        UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);

                    }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes a row after a yes/no confirmation, removing its panel and its OrderDetail and
        /// lowering the stored order totals by the row's amounts instead of recomputing them.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button b = ((Button)sender);
                    if (b.Tag is List<object>)
                    {
                        List<object> details = (b.Tag as List<object>);
                        StackPanel stack = (details[0] as StackPanel);
                        OrderDetail detail = (details[1] as OrderDetail);
                        string title = string.Format("Delete the line item: {0} {1}?", detail.ProductNum, detail.ProductDesc);
                        MessageBoxResult result = MessageBox.Show(title, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The panel is removed before the key lookup, so a detail no longer in
                            // the order loses its row while the totals stay as they were.
                            QuoteLineItemStack.Children.Remove(stack);
                            string itemKey = string.Empty;
                            foreach (KeyValuePair<string, OrderDetail> ol in _CurrentOrder.OrderDetails)
                            {
                                if (ol.Value == detail)
                                {
                                    itemKey = ol.Key;
                                    break;
                                }
                            }
                            if (itemKey != string.Empty)
                            {
                                _CurrentOrder.OrderDetails.Remove(itemKey);
                                // The retail totals drop by unit price × quantity, e.g. 100 × 2 =
                                // 200 off both the retail subtotal and the retail quote total.
                                _CurrentOrder.RetailSubtotal -= (detail.UnitPrice * detail.Qty);
                                _CurrentOrder.RetailQuoteTotal -= (detail.UnitPrice * detail.Qty);
                                // The discounted and cost totals drop by quantity × the detail's
                                // DiscountPrice text parsed as currency, e.g. 2 × 80 = 160.
                                _CurrentOrder.DiscountedSubtotal -= (detail.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(detail.DiscountPrice));
                                _CurrentOrder.CostQuoteTotal -= (detail.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(detail.DiscountPrice));
                                // The lowered totals are read back from their text forms, with ¥
                                // turned into $, to form the discounted and cost figures shown
                                // below.
                                double discountSubTotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.DiscountedSubtotalText.Replace("¥", "$"));
                                double costQuoteTotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.CostQuoteTotalText.Replace("¥", "$"));
                                double surchargeAmt = 0;
                                if (_InternalSettings.SurchargePercent != 0)
                                {
                                    surchargeAmt = _CurrentOrder.SurchargeAmount;
                                    if (surchargeAmt == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                                    {
                                        surchargeAmt = GetSurchargeFromQuoteDetails(_CurrentOrder);
                                        _CurrentOrder.SurchargeAmount = surchargeAmt;
                                    }
                                    else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                                    {
                                        surchargeAmt = 0;
                                    }
                                    // The surcharge row is updated only when it has the
                                    // nine-child layout of CreateSurchargeLineItem, with text
                                    // boxes at positions 2, 3 and 6; extended cost is surcharge times the quantity, for example
                                    // 125 × 2 = 250.
                                    if (_SurchargeLineItem.Children.Count == 9 && _SurchargeLineItem.Children[2] is TextBox && _SurchargeLineItem.Children[3] is TextBox && _SurchargeLineItem.Children[6] is TextBox)
                                    {
                                        TextBox _Qty = (_SurchargeLineItem.Children[2] as TextBox);
                                        double q = 0.0;
                                        double.TryParse(_Qty.Text, out q);
                                        TextBox _Cost = (_SurchargeLineItem.Children[3] as TextBox);
                                        _Cost.Text = StringHelper.Numbers.ConvertToCurrencyText(surchargeAmt);
                                        TextBox _ExtCost = (_SurchargeLineItem.Children[6] as TextBox);
                                        _ExtCost.Text = StringHelper.Numbers.ConvertToCurrencyText(surchargeAmt * q);
                                    }
                                    // The surcharge is added to the retail subtotal and then
                                    // shipping on top, as in UpdateTotalsByOrderDetails.
                                    double newRetailSubtotal = (_CurrentOrder.RetailSubtotal + surchargeAmt);
                                    RetailSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(newRetailSubtotal);
                                    RetailTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(newRetailSubtotal + _CurrentOrder.ShippingEstimate);
                                }
                                else
                                {
                                    RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotalText;
                                    RetailTotalTb.Text = _CurrentOrder.RetailQuoteTotalText;
                                    // With no surcharge percent, the surcharge row reference is
                                    // replaced with an empty panel, so later code checking for
                                    // nine children skips it.
                                    _SurchargeLineItem = new StackPanel();
                                }
                                // The surcharge is 0 when no surcharge percent is set, so these
                                // boxes then show the plain lowered totals.
                                DiscountedSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(discountSubTotal + surchargeAmt);
                                CostTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(costQuoteTotal + surchargeAmt);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Removes an unsaved row whose button Tag is its StackPanel; no OrderDetail or total is
        /// touched.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    if ((sender as Button).Tag is StackPanel)
                    {
                        StackPanel stack = (sender as Button).Tag as StackPanel;
                        QuoteLineItemStack.Children.Remove(stack);
                    }

                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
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
                // The page count comes from the number of lines the first and each later page can
                // hold, and is passed to the page builders.
                int NumPages = GetTotalPagesForPQ(order, MaxLinesPerFirstPage, MaxLinesPerAdditionalPage);
                PdfSharp.Pdf.PdfDocument document = new PdfSharp.Pdf.PdfDocument();
                document.Info.Title = "Price Quotation";
                PdfSharp.Pdf.PdfPage PriceQuote_1stPage;
                List<PdfSharp.Pdf.PdfPage> PriceQuote_AdditionalPage;
                // The first page is always built; later pages are added only when more than one
                // page is needed.
                PriceQuote_1stPage = CreatePriceQuote_FirstPage(document, order, true, NumPages);

                if (NumPages > 1) PriceQuote_AdditionalPage = CreatePriceQuote_AdditionalPage(document, order, true, NumPages);
                PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Verdana", 10, PdfSharp.Drawing.XFontStyleEx.Regular);
                PdfSharp.Drawing.XStringFormat format = new PdfSharp.Drawing.XStringFormat();
                format.Alignment = PdfSharp.Drawing.XStringAlignment.Center;

                format.LineAlignment = PdfSharp.Drawing.XLineAlignment.Center;

                // Saving to a file open in another program, or to a folder that cannot be written,
                // throws and reaches the catch below.
                document.Save(filename);

                System.Diagnostics.Process.Start(filename);
            }
            catch (Exception ex)
            {
                // The error goes both to the console and to a message box, and no file is opened.
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
