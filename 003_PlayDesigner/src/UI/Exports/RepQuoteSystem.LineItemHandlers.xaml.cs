/*
 * Event handlers and helpers for the quote window's line-item rows, which keep the on-screen rows
 * and the shared _CurrentOrder in step. Each row control carries a List<object> in its Tag: slot 0
 * is the row's StackPanel, slot 1 its OrderDetail, and later slots are TextBoxes such as the
 * description, price or total boxes, so handlers reach the bound data without searching. Edits
 * write into _CurrentOrder.OrderDetails, then UpdateTotalsByOrderDetails recomputes the order
 * totals and the surcharge row; reordering and factoring changes redraw every row through
 * PopulateQuoteLineItems. Adding a product takes two steps: a type combo builds a product combo,
 * and choosing from that combo creates the new OrderDetail and its row. Every handler catches all
 * exceptions and only writes the message to the console.
 */
using Newtonsoft.Json.Linq;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PlayDesigner.Converters;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using PlayDesignerData;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static GraphicsHelper.Converter;
using static PlayDesigner.Utilities.Utilities;
using static StringHelper.Numbers;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for RepQuoteSystem.xaml
    /// </summary>
    public partial class RepQuoteSystem : Window
    {
        /// <summary>
        /// Puts back the catalog description in the row's description box (Tag slot 2) after the
        /// user confirms.
        /// </summary>
        internal static void RestoreDescBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button b = (Button)sender;
                    if (b.Tag is List<object>)
                    {
                        List<object> listToReturn = b.Tag as List<object>;

                        StackPanel stack = listToReturn[0] as StackPanel;
                        OrderDetail od = listToReturn[1] as OrderDetail;
                        TextBox prodDescTb = listToReturn[2] as TextBox;

                        // The prompt appears only when the part has no ComponentDataDictionary
                        // entry or its catalog name differs from the box; if the text already
                        // matches, the click does nothing.
                        if (!ComponentDataDictionary.Instance.ContainsKey(od.Filename) ||
                            (ComponentDataDictionary.Instance.ContainsKey(od.Filename) &&
                             ComponentDataDictionary.Instance[od.Filename].Name != prodDescTb.Text))
                        {
                            MessageBoxResult result = MessageBox.Show(string.Format("Restore the original description?"), "Restore Description", MessageBoxButton.YesNo, MessageBoxImage.Question);

                            if (result == MessageBoxResult.Yes)
                            {
                                // These five part numbers are rebuilt from the filename and notes
                                // instead of the catalog: "PR-R5" splits on '-' to "R5", giving
                                // "R5 Custom Play System - " followed by od.Notes.
                                List<string> customProductsList = new List<string> { "PR-R5", "PR-R35", "PR-RH5", "PR-RH3", "PR-RV5" };
                                if (customProductsList.Contains(od.Filename))
                                {
                                    prodDescTb.Text = string.Format("{0} {1} - {2}", od.Filename.Split('-')[1], string.Format("Custom Play System"), od.Notes);
                                }
                                else
                                {
                                    // For any other part with no dictionary entry, answering Yes
                                    // leaves the text unchanged.
                                    if (ComponentDataDictionary.Instance.ContainsKey(od.Filename))
                                        prodDescTb.Text = ComponentDataDictionary.Instance[od.Filename].Name;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a short Tag list or a null OrderDetail are only logged, and the
                // box keeps its text.
                Console.WriteLine(string.Format("{0}", ex.Message));
            }
        }

        /// <summary>
        /// Copies each change of the description box into the row's OrderDetail (Tag slot 1), so
        /// the quote data always holds what is on screen.
        /// </summary>
        internal static void ProductDescriptionTb_TextChanged(object sender, TextChangedEventArgs e)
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

                        od.Description = tb.Text;

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}", ex.Message));
            }
        }

        /// <summary>
        /// Moves a row one place down by swapping SortOrder with the detail just after it, then
        /// redraws. Example: od at 3 in a five-row order; the detail at 4 becomes 3 and od becomes
        /// 4.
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

                        // The row holding the highest SortOrder is already last and cannot move
                        // down.
                        int lastSort = GetLastSortOrder();

                        if (od.SortOrder != lastSort)
                        {
                            int curIndex = od.SortOrder;
                            int nextIndex = od.SortOrder + 1;

                            // The swap expects consecutive SortOrder values; if no detail holds
                            // nextIndex, only od changes.
                            foreach (OrderDetail detail in _CurrentOrder.OrderDetails.Values)
                            {
                                if (detail.SortOrder == nextIndex)
                                {
                                    detail.SortOrder = curIndex;
                                    break;
                                }
                            }
                            od.SortOrder = nextIndex;

                            // The rows are rebuilt so the screen shows the new order.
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
        /// Moves a row one place up by swapping SortOrder with the detail just before it, then
        /// redraws, mirroring DownBtn_Click.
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

                        // SortOrder 1 is the top row, so a row at 1 stays where it is.
                        if (od.SortOrder - 1 >= 1)
                        {
                            int curIndex = od.SortOrder;
                            int nextIndex = od.SortOrder - 1;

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
        /// Builds one ComboBoxItem per pType name, shown in humanized form, in the order
        /// Enum.GetNames returns them (by underlying value).
        /// </summary>
        public static List<ComboBoxItem> EnumToComboBoxItemsList(List<string> omitions)
        {
            List<ComboBoxItem> listToReturn = new List<ComboBoxItem>();
            try
            {
                // A null omitions list throws on the first Contains, which is caught, so an empty
                // list is returned.
                List<string> systemTypes = Enum.GetNames(typeof(pType)).ToList();
                List<string> addedItems = new List<string>();
                HumanizeConverter humanizer = new HumanizeConverter();
                foreach (string t in systemTypes)
                {
                    string content = humanizer.Humanize(t);
                    // Omitted entries are matched against the humanized text, not the raw enum
                    // names.
                    if (!omitions.Contains(content))
                    {
                        ComboBoxItem item = new ComboBoxItem { Content = content };
                        // Two enum names that humanize to the same text give only one item, the
                        // first one met.
                        if (!addedItems.Contains(content))
                        {
                            addedItems.Add(content);
                            listToReturn.Add(item);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return listToReturn;
        }

        /// <summary>
        /// Reacts to a product type choice by building a "Select Product" label and a product combo
        /// for that type, then placing them in the row's main StackPanel (the combo's Tag).
        /// </summary>
        private void ProductTypeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).Tag is StackPanel)
                {
                    ComboBox cb = (ComboBox)sender;
                    StackPanel mainStack = (StackPanel)cb.Tag;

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

                    // The new combo carries the same main StackPanel in its Tag, so
                    // ProductNumberCb_SelectionChanged can later remove this whole selector row.
                    ComboBox newCb = new ComboBox { Width = 150, Height = LineItemRowHeight, FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, Tag = mainStack };

                    List<ComponentData> familyComponents = new List<ComponentData>();
                    // With no selection (SelectedIndex -1) this indexer throws and the handler
                    // only logs.
                    string selection = (cb.Items[cb.SelectedIndex] as ComboBoxItem).Content.ToString();

                    // The selected item's text is compared exactly; only these four labels map to
                    // family lists in ComponentDataDictionary.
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


                    // Any other label, or a family with no components, falls back to the main
                    // window's QuoteItemsDictionary under the same label; if that has no entry,
                    // the product combo is left empty.
                    if (familyComponents.Count == 0 && _MainWindow.QuoteItemsDictionary.ContainsKey(selection))
                    {
                        familyComponents = _MainWindow.QuoteItemsDictionary[selection];
                    }
                    // Products are listed by part number.
                    var temp = from comp in familyComponents
                               orderby comp.Partnumber
                               select comp;
                    foreach (var comp in temp)
                    {
                        ComboBoxItem infoToBeStored = new ComboBoxItem();
                        infoToBeStored.Content = string.Format("{0} | {1}", comp.Partnumber, comp.Name);
                        // The Tag packs seven '|'-separated fields that
                        // ProductNumberCb_SelectionChanged reads back by position, so the order
                        // here must match its indexes; a '|' inside a name would shift every later
                        // field.
                        infoToBeStored.Tag = string.Format("{0} | {1} | {2} | {3} | {4} | {5} | {6}", comp.Partnumber, comp.Name, comp.FileName, comp.Price, comp.Discount, comp.Freight, comp.Manufacturer);

                        ComboBoxItem cbItem = infoToBeStored;
                        newCb.Items.Add(cbItem);
                    }
                    newCb.SelectionChanged += ProductNumberCb_SelectionChanged;
                    // Everything after the first child is removed, so picking another type
                    // replaces the previous product combo instead of adding a second one.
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
        /// Turns a product choice into a new OrderDetail and line item, swaps it in for the
        /// selector row, and updates the running totals and total boxes.
        /// </summary>
        private void ProductNumberCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox && (sender as ComboBox).Tag is StackPanel)
                {
                    ComboBox cb = (ComboBox)sender;
                    StackPanel mainStack = (StackPanel)cb.Tag;

                    int sel = cb.SelectedIndex;
                    // Fields are taken by position from the Tag written in
                    // ProductTypeCb_SelectionChanged: part number, name, filename, price,
                    // discount, freight, manufacturer.
                    List<string> comboInfo = (cb.Items[sel] as ComboBoxItem).Tag.ToString().Split('|').ToList();
                    string pNum = comboInfo[0].Trim();
                    string pDesc = comboInfo[1].Trim();
                    string pFileName = comboInfo[2].Trim();
                    double pPrice = Convert.ToDouble(comboInfo[3].Trim());
                    double pDiscount = Convert.ToDouble(comboInfo[4].Trim());
                    double pFreight = Convert.ToDouble(comboInfo[5].Trim());
                    string pManufacturer = comboInfo[6].Trim();
                    // The Tag built above holds seven fields, so this falls back to the
                    // manufacturer; an eighth field would give a separate name for the discount
                    // lookup.
                    string pManufacturerDiscountName = comboInfo.Count > 7 ? comboInfo[7].Trim() : pManufacturer;

                    // Detail keys are numeric strings and the new one is one above the largest:
                    // keys "1", "2", "5" give lastKey 5 and a new key "6". A non-numeric key
                    // throws.
                    int lastKey = 0;
                    foreach (var od in _CurrentOrder.OrderDetails)
                    {
                        int val = Convert.ToInt32(od.Key);
                        if (lastKey < val)
                            lastKey = val;
                    }

                    string intToBeStored = lastKey.ToString();
                    // A price or discount of 0 in the catalog is replaced by a lookup in
                    // DesignTabFunctions; SortOrder one above the highest puts the item last;
                    // ComponentsList holds one entry such as "P100-Slide|1".
                    OrderDetail od2 = new OrderDetail
                    {

                        ProductNum = pNum,
                        ModelNumber = pNum,
                        Description = pDesc,
                        Filename = pFileName,
                        Qty = 1,
                        Discount = pDiscount != 0 ? pDiscount : DesignTabFunctions.GetDiscountForPart(pManufacturerDiscountName, "", pNum),
                        UnitPrice = pPrice != 0 ? pPrice : DesignTabFunctions.GetPriceForPart(pNum),
                        SortOrder = GetLastSortOrder() + 1,
                        Freight = pFreight,
                        Manufacturer = pManufacturer,
                        ComponentsList = new List<string> { string.Format("{0}-{1}|{2}", pNum, pDesc, 1) },
                        NonPDItem = true
                    };


                    StackPanel stack = CreateQuoteLineItem(od2);
                    // A row added to an order that already has details gets a 5-unit top gap; the
                    // first row of an empty order gets none.
                    if (_CurrentOrder.OrderDetails.Keys.Count > 0)
                    {
                        if ((lastKey + 1).ToString() != _CurrentOrder.OrderDetails.Keys.First())
                        {
                            stack.Margin = new Thickness(0, 5, 0, 0);
                        }
                    }
                    // The new row goes to the end of QuoteLineItemStack and the selector row it
                    // replaces is removed.
                    QuoteLineItemStack.Children.Add(stack);
                    QuoteLineItemStack.Children.Remove(mainStack);



                    // Totals are raised by this item alone instead of recomputed: with Qty 1 and
                    // UnitPrice 120 both retail totals grow by 120, and the discounted and cost
                    // totals grow by the parsed DiscountPrice.
                    _CurrentOrder.OrderDetails.Add((lastKey + 1).ToString(), od2);
                    _CurrentOrder.RetailSubtotal += od2.UnitPrice * od2.Qty;
                    _CurrentOrder.RetailQuoteTotal += od2.UnitPrice * od2.Qty;
                    _CurrentOrder.DiscountedSubtotal += od2.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(od2.DiscountPrice);
                    _CurrentOrder.CostQuoteTotal += od2.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(od2.DiscountPrice);

                    // With a surcharge percent set, the stored SurchargeAmount is used; if it is 0
                    // and the quote percentage setting is not "0", it is computed from the quote
                    // details and saved; a setting of "0" forces it to 0.
                    double tempAmount = 0;
                    if (_InternalSettings.SurchargePercent != 0)
                    {
                        tempAmount = _CurrentOrder.SurchargeAmount;
                        if (tempAmount == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                        {
                            tempAmount = GetSurchargeFromQuoteDetails(_CurrentOrder);
                            _CurrentOrder.SurchargeAmount = tempAmount;
                        }
                        else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                            tempAmount = 0;

                        // The surcharge row is expected to have eight children, with percent at 2,
                        // amount at 3 and total at 6; any other layout skips this update.
                        if (_SurchargeLineItem.Children.Count == 8)
                        {
                            if (_SurchargeLineItem.Children[2] is TextBox && _SurchargeLineItem.Children[3] is TextBox && _SurchargeLineItem.Children[6] is TextBox)
                            {
                                TextBox percentTb = _SurchargeLineItem.Children[2] as TextBox;
                                // Unparsable percent text counts as 0. Example: amount 50 and
                                // percent text "2" show a total of 100.
                                double.TryParse(percentTb.Text, out double percentAmount);
                                TextBox amountTb = (TextBox)_SurchargeLineItem.Children[3];
                                amountTb.Text = tempAmount.ConvertToCurrencyText();
                                TextBox totalTb = (TextBox)_SurchargeLineItem.Children[6];
                                totalTb.Text = (tempAmount * percentAmount).ConvertToCurrencyText();
                            }
                        }
                        // The displayed retail subtotal includes the surcharge and the displayed
                        // total adds shipping, while the stored RetailSubtotal stays without the
                        // surcharge.
                        double tempRetailSubtotal = _CurrentOrder.RetailSubtotal + tempAmount;
                        RetailSubtotalTb.Text = tempRetailSubtotal.ConvertToCurrencyText();
                        RetailTotalTb.Text = (tempRetailSubtotal + _CurrentOrder.ShippingEstimate).ConvertToCurrencyText();
                    }
                    else
                    {
                        RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotalText;
                        RetailTotalTb.Text = _CurrentOrder.RetailQuoteTotalText;
                        // An empty panel has no children, so the eight-child check finds nothing
                        // to update until another panel is assigned.
                        _SurchargeLineItem = new StackPanel();
                    }

                    // The order's currency text is parsed back to a number, with any '¥' turned
                    // into '$' first, and the surcharge is added for display only.
                    DiscountedSubtotalTb.Text = (StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.DiscountedSubtotalText.Replace("¥", "$")) + tempAmount).ConvertToCurrencyText();
                    CostTotalTb.Text = (StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.CostQuoteTotalText.Replace("¥", "$")) + tempAmount).ConvertToCurrencyText();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Applies a quantity edit to the matching OrderDetail, redraws the row's unit price (Tag
        /// slot 2) and line total (slot 3), then recomputes the order totals.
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

                        string detailKey = string.Empty;

                        // The detail is found by reference, so a row whose OrderDetail is no
                        // longer in the current order is ignored.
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
                            // Empty, non-numeric or zero text gives a quantity of 1; negative
                            // values are kept, and the box text is not rewritten.
                            double.TryParse(qtyTb.Text, out double outCheck);
                            _CurrentOrder.OrderDetails[detailKey].Qty = outCheck != 0 ? outCheck : 1;
                            od.Qty = _CurrentOrder.OrderDetails[detailKey].Qty;
                            // Example: UnitPrice 100, PriceOverride 20, Discount 25 gives 120 × 75
                            // / 100 = 90 each, and Qty 3 gives a line total of 270.
                            double pricePer = (od.UnitPrice + od.PriceOverride) * (100 - od.Discount) / 100;
                            priceTb.Text = pricePer.ConvertToCurrencyText();
                            double lineItemTotal = pricePer * od.Qty;
                            totalTb.Text = lineItemTotal.ConvertToCurrencyText();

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
        /// Applies a discount typed as a percentage; text must contain "%" to count, otherwise the
        /// row is flagged as unresolved.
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
                            if (tb.Text.Contains("%"))
                            {
                                // The raw text, "%" included, is stored as the detail's
                                // DiscountPercent.
                                _CurrentOrder.OrderDetails[detailKey].DiscountPercent = tb.Text;
                                // "15%" parses to 15; text such as "%" or "x%" parses to 0 and
                                // takes the zero branch.
                                double.TryParse(tb.Text.Replace("%", "").Trim(), out double percentAmount);
                                if (percentAmount != 0)
                                {
                                    od.Discount = Convert.ToDouble(percentAmount);
                                    // The total box turns grey when the order is Loaded or the
                                    // item is a NonPDItem, otherwise white; removing the ID from
                                    // UnresolvedIssues undoes the flag set in the no-"%" branch.
                                    totalTb.Background = !(!_CurrentOrder.Loaded && !od.NonPDItem) ? GetBrushFromHexString("#FFEBEBEB") : Brushes.White;
                                    UnresolvedIssues.Remove(od.ID);

                                    // Example: UnitPrice 200, PriceOverride 0, Discount 15 gives
                                    // 170 each.
                                    double pricePer = (od.UnitPrice + od.PriceOverride) * ((100 - od.Discount) / 100);
                                    priceTb.Text = pricePer.ConvertToCurrencyText();
                                    double lineItemTotal = pricePer * od.Qty;
                                    totalTb.Text = lineItemTotal.ConvertToCurrencyText();

                                    tb.Text = string.Format("{0}", _CurrentOrder.OrderDetails[detailKey].DiscountPercent);
                                    // The caret moves to the end so typing continues after the
                                    // rewritten text.
                                    tb.SelectionStart = tb.Text.Length;
                                    UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);

                                }
                                else
                                {
                                    // A zero or unparsable percentage clears the discount and
                                    // normalizes the box to "0%".
                                    od.Discount = 0;
                                    totalTb.Background = !(!_CurrentOrder.Loaded && !od.NonPDItem) ? GetBrushFromHexString("#FFEBEBEB") : Brushes.White;
                                    UnresolvedIssues.Remove(od.ID);

                                    double pricePer = (od.UnitPrice + od.PriceOverride) * ((100 - od.Discount) / 100);
                                    double lineItemTotal = pricePer * od.Qty;

                                    totalTb.Text = lineItemTotal.ConvertToCurrencyText();
                                    // The price box shows UnitPrice without PriceOverride while
                                    // the total includes it: UnitPrice 100, override 20, Qty 2
                                    // shows 100 and 240.
                                    priceTb.Text = od.UnitPrice.ConvertToCurrencyText();

                                    tb.Text = string.Format("0%");
                                    tb.SelectionStart = tb.Text.Length;
                                    UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
                                }

                            }
                            else
                            {
                                // Text without "%" zeroes the discount, paints the total salmon
                                // and records the detail in UnresolvedIssues by ID;
                                // DiscountPercent keeps its earlier value.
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
        /// Clearing the box sets FactorPrice false, which leaves this line out of every total in
        /// UpdateTotalsByOrderDetails; the rows are then redrawn.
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
        /// Returns the highest SortOrder in the order, or 0 when there are no details, so the first
        /// item added gets SortOrder 1.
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
        /// Checking the box sets FactorPrice true so this line counts toward the totals again, then
        /// redraws the rows.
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
        /// Recomputes all four order totals from scratch from the details, then refreshes the
        /// surcharge row and the total boxes.
        /// </summary>
        private void UpdateTotalsByOrderDetails(Dictionary<string, OrderDetail> OrderDetails)
        {
            try
            {
                double retailSubTotal = 0;
                double retailQuoteTotal = 0;
                double discountSubTotal = 0;
                double costTotal = 0;

                foreach (var od in OrderDetails.Values)
                {
                    // Only lines with FactorPrice count. Example: UnitPrice 100, override 0, Qty
                    // 2, Discount 10 adds 200 retail and 180 discounted; with shipping 25 the
                    // retail total is 225 and the cost total 205.
                    if (od.FactorPrice)
                    {
                        retailSubTotal += (od.UnitPrice + od.PriceOverride) * od.Qty;
                        discountSubTotal += (od.UnitPrice + od.PriceOverride) * od.Qty * (100 - od.Discount) / 100;
                    }
                }
                retailQuoteTotal = retailSubTotal + _CurrentOrder.ShippingEstimate;
                costTotal = discountSubTotal + _CurrentOrder.ShippingEstimate;

                _CurrentOrder.RetailSubtotal = retailSubTotal;
                _CurrentOrder.RetailQuoteTotal = retailQuoteTotal;
                _CurrentOrder.DiscountedSubtotal = discountSubTotal;
                _CurrentOrder.CostQuoteTotal = costTotal;

                double tempAmount = 0;
                // The same surcharge rules as in ProductNumberCb_SelectionChanged: stored amount,
                // computed when 0 and the quote percentage setting is not "0", forced to 0 when
                // that setting is "0".
                if (_InternalSettings.SurchargePercent != 0)
                {
                    tempAmount = _CurrentOrder.SurchargeAmount;
                    if (tempAmount == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                    {
                        tempAmount = GetSurchargeFromQuoteDetails(_CurrentOrder);
                        _CurrentOrder.SurchargeAmount = tempAmount;
                    }
                    else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                        tempAmount = 0;

                    // Only a surcharge row with eight children and TextBoxes at 2, 3 and 6 is
                    // refreshed.
                    if (_SurchargeLineItem.Children.Count == 8)
                    {
                        if (_SurchargeLineItem.Children[2] is TextBox && _SurchargeLineItem.Children[3] is TextBox && _SurchargeLineItem.Children[6] is TextBox)
                        {
                            TextBox percentTb = _SurchargeLineItem.Children[2] as TextBox;
                            double.TryParse(percentTb.Text, out double percentAmount);
                            TextBox amountTb = (TextBox)_SurchargeLineItem.Children[3];
                            amountTb.Text = tempAmount.ConvertToCurrencyText();
                            TextBox totalTb = (TextBox)_SurchargeLineItem.Children[6];
                            totalTb.Text = (tempAmount * percentAmount).ConvertToCurrencyText();
                        }
                    }
                    // The surcharge is added to the displayed retail subtotal and total but not to
                    // the stored totals.
                    double tempRetailSubtotal = _CurrentOrder.RetailSubtotal + tempAmount;
                    RetailSubtotalTb.Text = tempRetailSubtotal.ConvertToCurrencyText();
                    RetailTotalTb.Text = (tempRetailSubtotal + _CurrentOrder.ShippingEstimate).ConvertToCurrencyText();
                }
                else
                {
                    RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotalText;
                    RetailTotalTb.Text = _CurrentOrder.RetailQuoteTotalText;
                    _SurchargeLineItem = new StackPanel();
                }



                // The discounted and cost text is parsed back, with '¥' turned into '$', and the
                // surcharge added for display; the stored cost total already includes shipping.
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
    }

}
