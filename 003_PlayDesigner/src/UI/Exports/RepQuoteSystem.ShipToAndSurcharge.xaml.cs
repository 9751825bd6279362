/*
 * Handles the ship-to and project fields of the quote window and totals line surcharges. The
 * ship-to text boxes have three exits from edit mode: confirm saves trimmed values into the
 * ProjectProperties singleton, cancel restores the StoredShipTo* values, and reset copies the
 * project's delivery fields back in. Each exit locks the boxes, resets their background, hides
 * ShipToControlsStack and rewires the edit button to EditShipToBtn_Click. The surcharge total
 * fills in missing per-line percentages from several sources and writes them back onto the order
 * lines. On close, notes and freight are pushed to the export window.
 */
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Exports;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using SQLTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for RepQuoteSystem.xaml
    /// </summary>
    public partial class RepQuoteSystem : Window
    {
        #region Variables and Settings
        /// <summary>
        /// Static fields, so every instance of this window shares the same logo file names.
        /// </summary>
        private static string LogoFilename_Reps = "QuavivanLogo240x76BW.png";
        private static string LogoFilename_Quavivan = "QuavivanLogo240x76CLR.png";
        #endregion

        /// <summary>
        /// Confirm handler on the edit button while ShipTo fields are editable; the button rewires
        /// itself so its next click calls EditShipToBtn_Click. Removing this handler first matters,
        /// since leaving it attached would run both handlers on the next click.
        /// </summary>
        private void CheckMarkShipBtn_Click(object sender, RoutedEventArgs e)
        {
            // The sender is restyled and rewired directly, so nothing happens unless a Button
            // raised the event.
            if(sender is System.Windows.Controls.Button)
            {
                System.Windows.Controls.Button b = (sender as System.Windows.Controls.Button);
                b.Content = "\uE104";
                // Borrows AddLineItemBtn's style so the restored button matches the other icon
                // buttons.
                b.Style = AddLineItemBtn.Style;
                b.Click -= CheckMarkShipBtn_Click;
                b.Click += EditShipToBtn_Click;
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

                // This is the only path here that writes typed text into project properties, and
                // each value is trimmed first.
                ProjectProperties.Instance.DeliveryLocationName = ShipToNameTb.Text.Trim();
                ProjectProperties.Instance.DeliveryStreetAddress = ShipToAddressTb.Text.Trim();
                ProjectProperties.Instance.DeliveryCity = ShipToCityTb.Text.Trim();
                ProjectProperties.Instance.DeliveryState = ShipToStateTb.Text.Trim();
                ProjectProperties.Instance.DeliveryZip = ShipToZipTb.Text.Trim();

                ShipToControlsStack.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Discards edits by restoring the StoredShipTo* values rather than reading project
        /// properties. It works on EditShipToBtn by name, and removing a handler that is not
        /// attached leaves the event unchanged.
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

        private void GetShipToFromDistSettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the street address decides whether project properties hold a delivery location;
            // when it equals the empty string, the user just hears a beep.
            if(ProjectProperties.Instance.DeliveryStreetAddress != string.Empty)
            {
                MessageBoxResult result = MessageBox.Show("Are you sure you wish to set the Ship To information to the current Project Properties?", "Reset Ship To Information", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(result == MessageBoxResult.Yes)
                {
                    // The distributor is looked up from the order's customer ID only when it is
                    // not already set.
                    if (_CurrentDistributor == null) _CurrentDistributor = GetDistributorNameFromAbbrev(_CurrentOrder.CustomerID, _DistributorDictionary);
                    // Copies the project values without trimming and without updating the
                    // StoredShipTo* fields.
                    ShipToNameTb.Text = ProjectProperties.Instance.DeliveryLocationName;
                    ShipToAddressTb.Text = ProjectProperties.Instance.DeliveryStreetAddress;
                    ShipToCityTb.Text = ProjectProperties.Instance.DeliveryCity;
                    ShipToStateTb.Text = ProjectProperties.Instance.DeliveryState;
                    ShipToZipTb.Text = ProjectProperties.Instance.DeliveryZip;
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
            else
            {
                // Plays a 500 Hz tone for 39 ms.
                System.Console.Beep(500, 39);
            }
        }

        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The table name comes from the Tag of the selected item. This expects a selection to
            // exist, the item to be a ComboBoxItem and its Tag to be non-null.
            _QuotesTableName = (TableCb.Items[TableCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
        }

        private void ProjectNumberTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Project properties follow the text box only when a project is open and the main
            // window has at least two tabs; the current order is updated every time.
            if(_MainWindow.tabControl.Items.Count >= 2 && _MainWindow.IsProjectOpen)
                ProjectProperties.Instance.ProjectNumber = ProjectNumberTb.Text;
            _CurrentOrder.ProjectNumber = ProjectNumberTb.Text;
        }

        private void ProjectNameTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_MainWindow.tabControl.Items.Count >= 2 && _MainWindow.IsProjectOpen) 
                ProjectProperties.Instance.ProjectName = ProjectNameTb.Text;
            _CurrentOrder.ProjectName = ProjectNameTb.Text;
        }

        private void QTHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Embedded newlines and the fixed 400 by 200 box size lay out this text in the
            // ScrollerMsgBox.
            string helpText = "There are three different quote types:\n\nOriginal: This indicates that the quote is the original quote submitted to the customer.\n\nRevision: This indicates that the quote is a revision of an original quote.\n\nOption: This indicates that the quote is an option of an original quote. Option 2 would \nbe marked as the Quote Type 'Option' while Option 1 should be set to 'Original'.";
            ScrollerMsgBox helpBox = new ScrollerMsgBox("Quote Type Help", helpText, "Arial", Brushes.LightGray, 400, 200);
            helpBox.ShowDialog();
        }

        /// <summary>
        /// Returns the sum of line surcharges and may change SurchargePercent and SurchargeAmount
        /// on the order's lines. When the global SurchargePercent is zero or less, it returns 0 and
        /// ignores any amounts already stored. Each computed amount is (UnitPrice + PriceOverride)
        /// × Qty × percent / 100; for example 100 + 20 at Qty 3 and 5% gives 120 × 3 × 0.05 = 18.
        /// </summary>
        private double GetSurchargeFromQuoteDetails(Order order)
        {
            double result = 0;
            if (_InternalSettings.SurchargePercent > 0.0)
            {
                // Lines that match no branch add nothing and are left unchanged. These are "PR-"
                // lines with a percent but a zero amount, and other lines where exactly one of
                // percent and amount is zero.
                foreach (KeyValuePair<string, OrderDetail> detailPair in order.OrderDetails)
                {
                    // "PR-" lines without a percent take the global setting, so that setting is
                    // fixed on the line for later calls.
                    if (detailPair.Value.ProductNum.Contains("PR-") && (detailPair.Value.SurchargePercent == 0.0))
                    {
                        detailPair.Value.SurchargePercent = _InternalSettings.SurchargePercent;
                        detailPair.Value.SurchargeAmount = (detailPair.Value.UnitPrice + detailPair.Value.PriceOverride) * detailPair.Value.Qty * (detailPair.Value.SurchargePercent / 100.0);
                        result += detailPair.Value.SurchargeAmount;
                    }
                    else if (detailPair.Value.ProductNum.Contains("PR-") && (detailPair.Value.SurchargePercent != 0.0) && (detailPair.Value.SurchargeAmount != 0.0))
                    {
                        // A "PR-" line that already has both values contributes its stored amount
                        // without recalculation.
                        try
                        {
                            // The stored amount already includes the quantity.
                            result += detailPair.Value.SurchargeAmount;
                        }
                        catch
                        {
                            result += detailPair.Value.SurchargeAmount;
                        }
                    }
                    else if (!detailPair.Value.ProductNum.Contains("PR-") && (detailPair.Value.SurchargePercent != 0.0) && (detailPair.Value.SurchargeAmount != 0.0))
                    {
                        // Recalculated at the line's stored percent, which is kept.
                        detailPair.Value.SurchargeAmount = (detailPair.Value.UnitPrice + detailPair.Value.PriceOverride) * detailPair.Value.Qty * (detailPair.Value.SurchargePercent / 100.0);

                        result += detailPair.Value.SurchargeAmount;
                    }
                    else if (!detailPair.Value.ProductNum.Contains("PR-") && (detailPair.Value.SurchargePercent == 0.0) && (detailPair.Value.SurchargeAmount == 0.0))
                    {
                        // Other lines with neither value look up a percent in order: the main
                        // window's pricing dictionary, then the quote-items cache, then the global
                        // setting. A looked-up percent of 0 gives a zero amount, so the line lands
                        // in this branch again on the next call.
                        if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(detailPair.Value.ProductNum))
                        {
                            detailPair.Value.SurchargePercent = _MainWindow.PlayDesignerPricingDictionary[detailPair.Value.ProductNum].SurchargePercent;
                            detailPair.Value.SurchargeAmount = (detailPair.Value.UnitPrice + detailPair.Value.PriceOverride) * detailPair.Value.Qty * (detailPair.Value.SurchargePercent / 100.0);
                            result += detailPair.Value.SurchargeAmount;
                        }
                        else if (_QuoteItemsDictionary.ContainsKey(detailPair.Value.ProductNum))
                        {
                            detailPair.Value.SurchargePercent = _QuoteItemsDictionary[detailPair.Value.ProductNum].Surcharge;
                            detailPair.Value.SurchargeAmount = (detailPair.Value.UnitPrice + detailPair.Value.PriceOverride) * detailPair.Value.Qty * (detailPair.Value.SurchargePercent / 100.0);
                            result += detailPair.Value.SurchargeAmount;
                        }
                        else
                        {
                            detailPair.Value.SurchargePercent = _InternalSettings.SurchargePercent;
                            detailPair.Value.SurchargeAmount = (detailPair.Value.UnitPrice + detailPair.Value.PriceOverride) * detailPair.Value.Qty * (detailPair.Value.SurchargePercent / 100.0);
                            result += detailPair.Value.SurchargeAmount;
                        }
                    }
                    else if (!detailPair.Value.ProductNum.Contains("PR-") && (detailPair.Value.SurchargePercent != 0.0) && (detailPair.Value.SurchargeAmount != 0.0))
                    {
                        result += detailPair.Value.SurchargeAmount;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the quote-items cache that the surcharge lookup uses as its second source. The
        /// cache is cleared first, so when the pricing dictionary is empty it stays empty. This
        /// needs _QuoteItemsDictionary to be non-null on entry, because Clear is called on it.
        /// </summary>
        public void GetQuoteItemsData(bool timeresults)
        {
            _QuoteItemsDictionary.Clear();
            if (_MainWindow.PlayDesignerPricingDictionary.Count() > 0)
            {
                // Both calls pass the pricing dictionary, the "QuoteItems" name and "All" to the
                // query, and pass timeresults through unchanged.
                _QuoteItemsDictionary = SQL_Quavivan.GetQuoteItemsByPartNumber(_MainWindow.PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults);
                // A null result is retried once after a delay; if it is still null, the cache is
                // left empty.
                if(_QuoteItemsDictionary == null)
                {
                    Utilities.Utilities.ThreadDelay();
                    _QuoteItemsDictionary = SQL_Quavivan.GetQuoteItemsByPartNumber(_MainWindow.PlayDesignerPricingDictionary, "QuoteItems", "All", timeresults) ?? new Dictionary<string, ComponentData>();
                }
            }
        }

        private void CreateInstallQuotePDFBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Before closing, refreshes attachment notes on the export window and copies the order's
        /// shipping estimate into its freight box. Any exception is only written to the console and
        /// e.Cancel is never set, so the window always closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (_AXQuoteExportWindow != null)
                {
                    _AXQuoteExportWindow.PopulateAttachmentNotes();
                    _AXQuoteExportWindow.FreightTb.Text = _CurrentOrder.ShippingEstimate.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
