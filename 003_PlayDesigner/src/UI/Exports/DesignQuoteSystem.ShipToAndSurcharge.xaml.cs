/*
 * Handles the ship-to and surcharge parts of the quote window. It copies the project's delivery
 * address into the ship-to fields and locks them, and it keeps the project number and name in step
 * between the current order and the project properties. When the window closes, it passes freight
 * and attachment notes to the AX quote export window. It also totals surcharges across the order
 * lines. GetSurchargeFromQuoteDetails fills in missing per-line surcharge percents from the main
 * window pricing dictionary, then _QuoteItemsDictionary, then the internal default. The middle
 * lookup only finds entries after GetQuoteItemsData has filled that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using form = System.Windows.Forms;
using PlayDesignerData;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for DesignQuoteSystem.xaml
    /// </summary>
    public partial class DesignQuoteSystem : Window
    {
        private static string Logo_Rep = "QuavivanLogo240x76BW.png";
        private static string Logo_Quavivan = "QuavivanLogo240x76CLR.png";

        // Events
        private void GetShipToFromDistSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when the project has a non-empty delivery street address; otherwise the
            // click just gives a short beep and changes nothing.
            if (ProjectProperties.Instance.DeliveryStreetAddress != String.Empty) {
                var res = System.Windows.MessageBox.Show("Are you sure you wish to set the Ship To information to the current Project Properties?",
                    "Reset Ship To Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (res ==  MessageBoxResult.Yes) {
                    // The distributor is resolved from the order's customer ID only if none is
                    // cached yet, so an already chosen distributor is kept.
                    if (_CurrentDistributor == null)
                    _CurrentDistributor = GetDistributorNameFromAbbrev(_CurrentOrder.CustomerID, _DistributorDictionary);
                        ShipToNameTb.Text = ProjectProperties.Instance.DeliveryLocationName;
                        ShipToAddressTb.Text = ProjectProperties.Instance.DeliveryStreetAddress;
                        ShipToCityTb.Text = ProjectProperties.Instance.DeliveryCity;
                        ShipToStateTb.Text = ProjectProperties.Instance.DeliveryState;
                        ShipToZipTb.Text = ProjectProperties.Instance.DeliveryZip;
                        // The fields are greyed and made read-only, leaving them locked until the
                        // edit button is clicked again.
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
                        // The button goes back to its edit glyph and borrows the add-line-item
                        // style.
                        EditShipToBtn.Content = "\xE104";
                        EditShipToBtn.Style = AddLineItemBtn.Style;
                        // Swapping the handlers makes the next click start editing rather than
                        // confirm an edit.
                        EditShipToBtn.Click -= CheckMarkShipBtn_Click;
                        EditShipToBtn.Click += EditShipToBtn_Click;
                        ShipToControlsStack.Visibility = System.Windows.Visibility.Hidden;
                }

                }
            else { Console.Beep(500, 39); }
        }
        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Takes the selected item's Tag as the quotes table name, so an item must be selected
            // and each item must carry a Tag.
            _QuotesTableName = ((ComboBoxItem)TableCb.Items[TableCb.SelectedIndex]).Tag.ToString();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any failure here is only written to the console, so the window still closes.
            try
            {
                if(_AXQuoteExportWindow != null) // If it is null then they never clicked on the AXQuotes Button
                {
                    _AXQuoteExportWindow.PopulateAttachmentNotes();
                    // Freight is written as the plain ToString of the order's shipping estimate.
                    _AXQuoteExportWindow.FreightTb.Text = _CurrentOrder.ShippingEstimate.ToString();
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }
        }
        private void ProjectNumberTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The project properties change only when a project is open and the main window has at
            // least two tabs, but the order's project number is always updated.
            if (_MainWindow.tabControl.Items.Count >= 2 && _MainWindow.IsProjectOpen)
                ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
            _CurrentOrder.ProjectNumber = ProjectNumberTb.Text;
        }

        /// <summary>
        /// The project name follows the same rule: the project properties update only under the
        /// open-project condition, while the order always takes the new name.
        /// </summary>
        private void ProjectNameTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_MainWindow.tabControl.Items.Count >= 2 && _MainWindow.IsProjectOpen)
                ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;
            _CurrentOrder.ProjectName = ProjectNameTb.Text;
        }

        /// <summary>
        /// Returns the order's total surcharge and also stores it on _CurrentOrder, writing percent
        /// and amount back onto lines that lacked them. Nothing is summed when the internal
        /// surcharge percent is zero or negative, so the order total becomes 0. Lines with a 100
        /// percent discount add nothing.
        /// </summary>
        private double GetSurchargeFromQuoteDetails(Order order)
        {
            double returnvalue = 0.0;
            // Collects each line's amount alongside the running total; only the total is returned.
            List<double> avpr = new List<double>();
            if (_InternalSettings.SurchargePercent > 0.0) {
                foreach (var item in order.OrderDetails)
                {
                    // Part numbers containing "PR-" are surcharged on BasePrice. All other parts
                    // use UnitPrice plus PriceOverride.
                    if (item.Value.ProductNum.Contains("PR-"))
                    {
                        // A PR line with no percent yet gets the internal default. For example,
                        // BasePrice 200, Qty 3 and 5 percent give 200 * 3 * 0.05 = 30.
                        if (item.Value.SurchargePercent == 0.0 && item.Value.Discount != 100.0)
                        {
                            item.Value.SurchargePercent = _InternalSettings.SurchargePercent;
                            item.Value.SurchargeAmount = ((item.Value.BasePrice) * item.Value.Qty) * (item.Value.SurchargePercent / 100.00);
                            avpr.Add(item.Value.SurchargeAmount);
                            returnvalue = returnvalue + item.Value.SurchargeAmount;
                        }
                        else if (item.Value.SurchargePercent != 0.0 && item.Value.SurchargeAmount != 0.0 && item.Value.Discount != 100.0)
                        {
                            try
                            {
                                // The stored amount already includes the quantity, so it is used
                                // as it is.
                                var recalcedEa = item.Value.SurchargeAmount;
                                avpr.Add(recalcedEa);
                                returnvalue = returnvalue + recalcedEa;
                            }
                            catch
                            {
                                Console.Beep();
                                avpr.Add(item.Value.SurchargeAmount);
                                returnvalue = returnvalue + item.Value.SurchargeAmount;
                            }
                        }
                    }
                    else if (!item.Value.ProductNum.Contains("PR-")) //Playground Part
                    {
                        // A line that already carries both a percent and an amount is recalculated
                        // at its stored percent, which is kept from a loaded quote.
                        if (item.Value.SurchargePercent != 0.00 && item.Value.SurchargeAmount != 0.00 
                            && item.Value.Discount != 100.00) //We have already used and stored this value before (i.e. loaded a quote)
                        {
                            // For example, UnitPrice 100, PriceOverride 20, Qty 2 and 4 percent
                            // give 120 * 2 * 0.04 = 9.6, which replaces the stored amount.
                            item.Value.SurchargeAmount = ((item.Value.UnitPrice) + item.Value.PriceOverride) * item.Value.Qty * (item.Value.SurchargePercent / 100.00);
                            avpr.Add(item.Value.SurchargeAmount);
                            returnvalue = returnvalue + item.Value.SurchargeAmount;
                        }
                        else if (item.Value.Discount != 100.0 && item.Value.SurchargePercent == 0.0 && item.Value.SurchargeAmount == 0.0) //And Discount is not NSP
                        {
                            // A line with neither percent nor amount takes its percent from the
                            // first source that has the part number: the pricing dictionary, then
                            // the quote items Surcharge, then the internal default.
                            if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(item.Value.ProductNum))
                            {
                                item.Value.SurchargePercent = _MainWindow.PlayDesignerPricingDictionary[item.Value.ProductNum].SurchargePercent;
                                item.Value.SurchargeAmount = ((item.Value.UnitPrice) + item.Value.PriceOverride) * item.Value.Qty * (item.Value.SurchargePercent / 100.00);
                                avpr.Add(item.Value.SurchargeAmount);
                                returnvalue = returnvalue + item.Value.SurchargeAmount;
                            }
                            else if (_QuoteItemsDictionary.ContainsKey(item.Value.ProductNum))
                            {
                                item.Value.SurchargePercent = _QuoteItemsDictionary[item.Value.ProductNum].Surcharge;
                                item.Value.SurchargeAmount = ((item.Value.UnitPrice) + item.Value.PriceOverride) * item.Value.Qty * (item.Value.SurchargePercent / 100.00);
                                avpr.Add(item.Value.SurchargeAmount);
                                returnvalue = returnvalue + item.Value.SurchargeAmount;
                            }
                            else
                            {
                                item.Value.SurchargePercent = _InternalSettings.SurchargePercent; 
                                item.Value.SurchargeAmount = ((item.Value.UnitPrice) + item.Value.PriceOverride) * item.Value.Qty * (item.Value.SurchargePercent / 100.00);
                                avpr.Add(item.Value.SurchargeAmount);
                                returnvalue = returnvalue + item.Value.SurchargeAmount;
                            }
                        }
                        else if (item.Value.Discount != 100.00 && item.Value.SurchargePercent != 0.00 && item.Value.SurchargeAmount != 0.0)
                        {
                            avpr.Add(item.Value.SurchargeAmount);
                            returnvalue = returnvalue + item.Value.SurchargeAmount;
                        } else
                        {
                            // Reached when the discount is 100 or only one of percent and amount
                            // is zero. A nonzero percent is applied to UnitPrice without the
                            // override, and the result is not stored on the line. For example, 5
                            // percent, UnitPrice 80 and Qty 2 give 0.05 * 80 * 2 = 8.
                            if (item.Value.SurchargePercent != 0.0 && item.Value.Discount != 100.0)
                            {
                                var downstreamvalue = ((item.Value.SurchargePercent / 100) * item.Value.UnitPrice) * item.Value.Qty;
                                avpr.Add(downstreamvalue);
                                returnvalue = returnvalue + downstreamvalue;
                            }
                        }
                    }
                }
            }
            // The order total is overwritten on every call rather than added to.
            _CurrentOrder.SurchargeAmount = returnvalue;
            return returnvalue;
        }
        /// <summary>
        /// Reloads quote item pricing for every part number in the main window pricing dictionary,
        /// retrying once if the lookup returns null.
        /// </summary>
        public void GetQuoteItemsData(bool timeresults)
        {
            // Clearing first leaves the dictionary empty when the pricing dictionary has no
            // entries. Otherwise the lookup result replaces the whole instance.
            _QuoteItemsDictionary.Clear();
            if (_MainWindow.PlayDesignerPricingDictionary.Count() > 0)
            {
                // Looks up every part number in the pricing dictionary against the QuoteItems
                // table with the "All" argument, passing the timing flag through.
                _QuoteItemsDictionary = SQL_Quavivan.GetQuoteItemsByPartNumber(_MainWindow.PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults);
                // A null result is retried once; if it is still null, the dictionary is left
                // empty.
                if (_QuoteItemsDictionary == null)
                {
                    // Pauses before the single retry.
                    Utilities.Utilities.ThreadDelay();
                    _QuoteItemsDictionary = SQL_Quavivan.GetQuoteItemsByPartNumber(_MainWindow.PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults) ?? new Dictionary<string, ComponentData>();
                }
            }
        }
    }
}
