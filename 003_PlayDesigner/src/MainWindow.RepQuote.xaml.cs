/*
 * Builds quote orders from the main window's open design tabs and opens the quote, quote-search
 * and sales-order export dialogs. The rep quote handler first scans the DesignTabs on the UI
 * thread for missing colours, empty panels and unlocked structures. It then reruns each tab's
 * function calls, rebuilds the BOM and turns each tab into OrderDetail lines keyed by a running
 * line number: one rolled-up line per structure tab, and one line per distinct component file on
 * other tabs, plus PIP box, misc pricing and powdercoat lines. Three running totals form the
 * retail subtotal, while the discounted subtotal is summed from the lines themselves. Distributor,
 * shipping and people data come from the DealerInformation, PDU and ProjectProperties singletons,
 * and the from-scratch builder makes an order header with no lines.
 */
using HelixToolkit.Wpf;
using PlayDesigner.UI;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Data_Structures = PlayDesigner.Data_Structures;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using System.Collections.Concurrent;

namespace PlayDesigner
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region DynamicFunctions
        /// <summary>
        /// Creates a new Quote object based on open DesignTabs
        /// </summary>
        /// <param name="order"></param>
        /// 
        private Data_Structures.Order CreateNewQuoteFromScratch(Data_Structures.Order order)
        {
            // If building the order throws, the message is written to the console and shown,
            // and null is returned.
            try
            {

                
                // An order that is passed in is returned unchanged. A new one is built only when
                // none is given.
                if (order == null)
                {
                    // The overlay is shown first. The short sleep and the ContextIdle invoke let
                    // it render before the work below starts.
                    WaitBorder.Visibility = Visibility.Visible;
                    Thread.Sleep(15);

                    // Dispatcher.Invoke does not return until the delegate has run, so the order
                    // parameter, which the lambda assigns, is already set when it is returned
                    // below. An exception inside the delegate comes back out of Invoke and is
                    // handled by the catch.
                    this.Dispatcher.Invoke(() =>
                    {
                        // Every distributor field except PriceAdjustment comes from the
                        // DealerInformation singleton. PriceAdjustment is the window's current
                        // value, which the rep quote builder uses to scale part prices.
                        Data_Structures.Distributor dist = new Data_Structures.Distributor()
                        {
                            CompanyName = Data_Structures.DealerInformation.Instance.CompanyName,
                            RepAbbrev = Data_Structures.DealerInformation.Instance.RepAbbrev,
                            Address1 = Data_Structures.DealerInformation.Instance.AddressLine1,
                            Address2 = Data_Structures.DealerInformation.Instance.AddressLine2,
                            City = Data_Structures.DealerInformation.Instance.AddressCity,
                            State = Data_Structures.DealerInformation.Instance.AddressState,
                            PostalCode = Data_Structures.DealerInformation.Instance.AddressZip,
                            DiscountAdjustment = Data_Structures.DealerInformation.Instance.DiscountAdjustment,
                            SFDiscountAdjustment = Data_Structures.DealerInformation.Instance.SFDiscountAdjustment,
                            PriceAdjustment = this.PriceAdjustment,
                        };


                        // Shipping is copied from the project's delivery fields. Only ShipAddress1
                        // takes the street address, and the same street is stored again on the
                        // order as ShipToAddress.
                        Data_Structures.Shipping ship = new Data_Structures.Shipping()
                        {
                            ShipName = Data_Structures.ProjectProperties.Instance.DeliveryLocationName,
                            ShipAddress1 = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress,
                            ShipCity = Data_Structures.ProjectProperties.Instance.DeliveryCity,
                            ShipState = Data_Structures.ProjectProperties.Instance.DeliveryState,
                            ShipPostalCode = Data_Structures.ProjectProperties.Instance.DeliveryZip,
                        };

                        // The quote date comes from the SQL server clock, not the local machine,
                        // and is formatted with the current culture's short date pattern. If that
                        // call throws, the catch shows the message and the method returns null.
                        string f = Utilities.SQL_Operations.GetSQLServerTime().ToShortDateString();
                        // The contact and designer names are first and last name joined by one
                        // space. When both parts are empty the result is a single space, not an
                        // empty string.
                        string c = $"{Data_Structures.ProjectProperties.Instance.SalesResponsibleFirstName} {Data_Structures.ProjectProperties.Instance.SalesResponsibleLastName}";
                        string d = $"{Data_Structures.ProjectProperties.Instance.SalesTakerFirstName} {Data_Structures.ProjectProperties.Instance.SalesTakerLastName}";
                        // The shipping estimate is fixed at 0, so RetailQuoteTotal ends up equal
                        // to RetailSubtotal, and CostQuoteTotal equal to DiscountedSubtotal.
                        double s = 0;
                        string y = ship.ShipName;
                        string a = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress;
                        // CustomerID takes the distributor's RepAbbrev. The header is complete
                        // here, but OrderDetails and the totals are set only after this
                        // initializer.
                        order = new Data_Structures.Order()
                        {
                            CustomerID = dist.RepAbbrev,
                            ProjectName = Data_Structures.ProjectProperties.Instance.ProjectName,
                            ProjectNumber = Data_Structures.ProjectProperties.Instance.ProjectNumber,
                            QuoteDate = f,
                            ContactName = c,
                            Designer = d,
                            ShipToName = y,
                            ShipToAddress = a,
                            ShippingData = ship,
                            Distributor = dist,
                        };

                        // These locals mirror the running totals and line counter of the rep quote
                        // builder but keep their starting values here.
                        double sStotal = 0;
                        double pStotal = 0;
                        double PCMtotal = 0;
                        int lineNum = 1;
                        double totalDiscountPercentage = 0.0;
                        // The dictionary is attached to the order empty. In the rep quote builder
                        // the same kind of dictionary maps line-number text to each OrderDetail.
                        Dictionary<string, Data_Structures.OrderDetail> OrderDetails = new Dictionary<string, Data_Structures.OrderDetail>();

                        order.OrderDetails = OrderDetails;
                        order.ShippingEstimate = s;
                        // No line items are added in this method, so the subtotals and the
                        // discounted total all come out as 0.
                        order.RetailSubtotal = sStotal + pStotal + PCMtotal;
                        order.RetailQuoteTotal = order.RetailSubtotal + order.ShippingEstimate;

                        double tt = 0;
                        // With an empty dictionary the loop body never runs and tt stays 0. The
                        // formula is the same one the rep quote builder uses for its discounted
                        // subtotal.
                        foreach (var kvp in order.OrderDetails)
                        {
                            tt += kvp.Value.UnitPrice * ((100 - kvp.Value.Discount) / 100) * kvp.Value.Qty;
                        }

                        order.DiscountedSubtotal = tt;
                        order.CostQuoteTotal = order.DiscountedSubtotal + order.ShippingEstimate;
                        // GenerateQuoteNumber returns hex text, so QuoteNumber holds hex digits
                        // rather than a decimal number.
                        order.QuoteNumber = this.GenerateQuoteNumber(10000000, 99999999);

                        // The BOM is rebuilt from all tabs so the display matches the order just
                        // built.
                        Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, this.PriceAdjustment, false, false);
                        // The overlay is hidden at the end of the delegate, after the BOM rebuild.
                        // If anything before this throws, the catch hides it instead.
                        WaitBorder.Visibility = Visibility.Hidden;
                    }, DispatcherPriority.ContextIdle);
                }

                
                // When a non-null order was passed in, it is returned here with no UI change and
                // no data read.
                return order;
            }
            catch (Exception ex)
            {
                // The error is written to the console, the overlay is hidden, and the message is
                // shown in a modal error box before falling through to return null.
                Console.WriteLine(ex.Message);
                WaitBorder.Visibility = Visibility.Hidden;
                MessageBox.Show(ex.Message, "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Only the catch path reaches this line, so a null result means building the order
            // failed.
            return null;
        }

        /// <summary>
        /// Creates a regular quote
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateQuote_Click(object sender, RoutedEventArgs e)
        {
            // Passes both flags as true and no existing order to CreateNewQuote.
            CreateNewQuote(true, null, true);
        }

        /// <summary>
        /// Builds an order from the open DesignTabs and shows the rep quote window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateRepQuote_Click(object sender, RoutedEventArgs e)
        {
            // These flags are filled in by the tab scan below and decide which of the later paths
            // runs.
            bool HasEmptyDesignTabs = false;
            bool HasUnlockedStructures = false;
            bool MissingColors = false;
            // Each entry reads "tab name | expander header", one for each red expander found, and
            // the entries are listed in the missing-colours message.
            List<string> PrefixWithoutColorList = new List<string>();
            // issue starts empty and is not reassigned in this handler, so the empty-tab check at
            // the end depends only on HasEmptyDesignTabs.
            string issue = string.Empty;
            // Counts DesignTab items only. When it stays 0 and no colours are missing, the handler
            // does nothing more after the scan.
            int designTabCount = 0;


            // Same overlay pattern as the from-scratch builder: the overlay is visible before the
            // scan and hidden at the end of the invoked delegate.
            WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);

            // The scan runs synchronously through Invoke, so the flags, the list and the count are
            // filled before the checks after it read them.
            this.Dispatcher.Invoke(() =>
            {
                // Items that are not DesignTab are skipped here and are not counted in
                // designTabCount.
                foreach (Object obj in tabControl.Items)
                {
                    if (obj is DesignTab)
                    {
                        DesignTab designTab = obj as DesignTab;

                        // Colour expanders exist only after the colours panel has been populated.
                        if (designTab.UserSelectedColorExpanders != null)
                        {
                            // The tab header text and the expander header are read only for red
                            // expanders, so the list names exactly the prefixes flagged in red.
                            foreach (Expander expander in designTab.UserSelectedColorExpanders)
                            {
                                // A red foreground marks a prefix with no colour. The test
                                // compares against the shared Brushes.Red instance, so only that
                                // exact brush counts.
                                if (expander.Foreground == Brushes.Red)
                                {
                                    MissingColors = true;

                                    // The tab header must be a StackPanel whose first child is a
                                    // TextBlock that holds the tab name.
                                    PrefixWithoutColorList.Add($"{(((designTab.Header as StackPanel).Children[0]) as TextBlock).Text}" + $" | {expander.Header.ToString()}");
                                }
                            }
                        }
                        else
                        {
                            // Populating here builds the expanders, so a tab that was never opened
                            // in 3D is still checked.
                            designTab.PopulateColorsPanel(true, true, true);

                            // After PopulateColorsPanel the expander list is walked without a null
                            // check, so the call is expected to have filled
                            // UserSelectedColorExpanders.
                            foreach (Expander expander in designTab.UserSelectedColorExpanders)
                            {
                                if (expander.Foreground == Brushes.Red)
                                {
                                    MissingColors = true;

                                    PrefixWithoutColorList.Add($"{(((designTab.Header as StackPanel).Children[0]) as TextBlock).Text}" + $" | {expander.Header.ToString()}");
                                }
                            }
                        }

                        // A tab whose design panel has no children counts as empty. One empty tab
                        // is enough to stop the order from being built later.
                        if (designTab.DesignPanel.Children.Count == 0)
                            HasEmptyDesignTabs = true;

                        // Unlocked structures do not stop the quote. They are passed to the dialog
                        // as a flag.
                        if (designTab.KCD_Data.ProductType == "Structure" && designTab.DesignLock == PlayDesignerData.LockState.Unlocked)
                        {
                            HasUnlockedStructures = true;
                        }

                        // Every DesignTab is counted, whether it is empty or not.
                        designTabCount++;
                    }
                }
                // After this line the overlay stays hidden, so the message boxes, the function
                // calls, the BOM rebuild and the order build all run without it.
                WaitBorder.Visibility = Visibility.Hidden;
            }, DispatcherPriority.ContextIdle);

            // Missing colours block the quote completely. The user must set them in 3D mode before
            // anything is built.
            if (MissingColors)
            {
                string missingColorsMessage = "(Missing Colors names not be detected)\n";

                if (PrefixWithoutColorList.Count > 0)
                {
                    // The list replaces the fallback text, one entry per line.
                    missingColorsMessage = string.Empty;
                    foreach (string str in PrefixWithoutColorList)
                        missingColorsMessage += $"{str}\n";
                }

                // The message box only informs. After it closes the handler ends, and no function
                // calls, BOM rebuild or order build run.
                MessageBox.Show($"Some of the DesignTabs in this KCD file have missing Colors:\n\n" + $"{missingColorsMessage}\n" +
                    $"It will not be possible to lock the KCD and generate a quote\n" +
                    $"unless the colors are entered. Please switch to 3D Mode and set the colors shown in red.",

                    "Missing Prefix Colors", MessageBoxButton.OK);
            }
            else if (designTabCount > 0)
            {
                // This pass runs directly in the click handler, outside any Dispatcher.Invoke, on
                // the thread that raised the click.
                foreach (Object obj in tabControl.Items)
                {
                    if (obj is DesignTab)
                    {
                        // grabs the ordered list of DesignTab objects at the bottom of the MainWindow view
                        DesignTab dt_copy = ((DesignTab)obj);
                        // Each tab's function calls run before the BOM is rebuilt, so TotalPrice
                        // reflects the current design.
                        dt_copy.ExecuteFunctionCalls(dt_copy, 0);
                    }
                }

                // This is the first of two BOM rebuilds on this path. The second one follows the
                // order build.
                Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, this.PriceAdjustment, false, false);

                // The order is built only when no tab is empty and the total is positive. With a
                // zero total, nothing is shown.
                if (!HasEmptyDesignTabs && this.TotalPrice > 0)
                {
                    // Any exception while building the order or constructing the dialog is caught
                    // below. The dialog is created only after every line and total is set, so it
                    // never receives a half-built order.
                    try
                    {
                        // This dialog takes its company name and abbreviation from PDU. The
                        // from-scratch builder takes them from DealerInformation.
                        Data_Structures.Distributor dist = new Data_Structures.Distributor()
                        {
                            CompanyName = Data_Structures.PDU.Instance.Company_Name,
                            RepAbbrev = Data_Structures.PDU.Instance.Company_Abbrev,
                            Address1 = Data_Structures.DealerInformation.Instance.AddressLine1,
                            Address2 = Data_Structures.DealerInformation.Instance.AddressLine2,
                            City = Data_Structures.DealerInformation.Instance.AddressCity,
                            State = Data_Structures.DealerInformation.Instance.AddressState,
                            PostalCode = Data_Structures.DealerInformation.Instance.AddressZip,
                            DiscountAdjustment = Data_Structures.DealerInformation.Instance.DiscountAdjustment,
                            SFDiscountAdjustment = Data_Structures.DealerInformation.Instance.SFDiscountAdjustment,
                            PriceAdjustment = this.PriceAdjustment,
                        };


                        // Built the same way as in the from-scratch builder, from the project's
                        // delivery fields.
                        Data_Structures.Shipping ship = new Data_Structures.Shipping()
                        {
                            ShipName = Data_Structures.ProjectProperties.Instance.DeliveryLocationName,
                            ShipAddress1 = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress,
                            ShipCity = Data_Structures.ProjectProperties.Instance.DeliveryCity,
                            ShipState = Data_Structures.ProjectProperties.Instance.DeliveryState,
                            ShipPostalCode = Data_Structures.ProjectProperties.Instance.DeliveryZip,
                        };

                        // The date, names and ship-to fields are derived exactly as in the
                        // from-scratch builder, here under descriptive names.
                        string dateQuoted = Utilities.SQL_Operations.GetSQLServerTime().ToShortDateString();
                        string salesResponsible = $"{Data_Structures.ProjectProperties.Instance.SalesResponsibleFirstName} {Data_Structures.ProjectProperties.Instance.SalesResponsibleLastName}";
                        string salesTaker = $"{Data_Structures.ProjectProperties.Instance.SalesTakerFirstName} {Data_Structures.ProjectProperties.Instance.SalesTakerLastName}";
                        // Shipping is fixed at 0 on this path as well, so each quote total equals
                        // its subtotal.
                        double shipEstimate = 0;
                        string shipName = ship.ShipName;
                        string shipAddress = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress;
                        // Only the header is set here. ProjectType, OrderDetails and all totals
                        // are filled in after the line items are built.
                        Data_Structures.Order new_order = new Data_Structures.Order()
                        {
                            CustomerID = dist.RepAbbrev,
                            ProjectName = Data_Structures.ProjectProperties.Instance.ProjectName,
                            ProjectNumber = Data_Structures.ProjectProperties.Instance.ProjectNumber,
                            QuoteDate = dateQuoted,
                            ContactName = salesResponsible,
                            Designer = salesTaker,
                            ShipToName = shipName,
                            ShipToAddress = shipAddress,
                            ShippingData = ship,
                            Distributor = dist,
                        };

                        // StructureTotalPrice, ProductTotalPrice and PCMTotalPrice split the
                        // retail subtotal by kind of line. lineNum starts at 1 and supplies both
                        // the SortOrder and the dictionary key of each line.
                        double StructureTotalPrice = 0;
                        double ProductTotalPrice = 0;
                        double PCMTotalPrice = 0;
                        int lineNum = 1;
                        // Sums PowdercoatFinishUpcharge over the non-structure tabs. The sum
                        // becomes a single line once all tabs are done.
                        double finishUpcharge = 0;
                        Dictionary<string, Data_Structures.OrderDetail> OrderLineItems = new Dictionary<string, Data_Structures.OrderDetail>();
                        // Structure components that carry a PIP box flag, collected across all
                        // structure tabs and priced only after every tab has been processed.
                        List<Data_Structures.Component2D> AdditionalComponents2D = new List<Data_Structures.Component2D>();

                        // The line items are built on the UI thread because they read the design
                        // panels' child elements.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Unlike the earlier scans, this loop types every item as TabItem, so
                            // every item in the tab control is expected to be a TabItem. Only
                            // DesignTabs produce lines.
                            foreach (TabItem tabItem in tabControl.Items)
                            {
                                if (tabItem is DesignTab)
                                {
                                    DesignTab dt_copy = (DesignTab)tabItem;

                                    // Orphaned post caps, posts and attachments are removed first,
                                    // so they do not turn into priced lines.
                                    if (!dt_copy.CleanFunctionsEnabled)
                                    {
                                        // Cleanup runs only when CleanFunctionsEnabled is false,
                                        // in this order: post caps, then posts, then attachments.
                                        DesignTabFunctions.CleanupOrphanPostCaps(dt_copy, false, true, true);
                                        DesignTabFunctions.DeleteOrphanedPosts(dt_copy, false);
                                        DesignTabFunctions.DeleteOrphanedAttachments(dt_copy, false);
                                    }

                                    // zoneCondition is always false here, so every DesignTab goes
                                    // through the pricing branches below.
                                    bool zoneCondition = false;

                                    if (!zoneCondition)
                                    {
                                        // This comparison ignores case. The structure check in the
                                        // colour scan above matches "Structure" exactly.
                                        if (dt_copy.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                        {
                                            // price is the tab's price for the whole structure.
                                            // The component total, the misc lines and the PIP
                                            // boxes are all measured against it below.
                                            double price = dt_copy.Price;
                                            double structureComponentsTotalPrice = 0;
                                            double mscDiscountedPrice = 0;
                                            double mscPricingTotal = 0;
                                            double mscDiscountPercentTotal = 0;
                                            // Holds one discount per component and, when misc
                                            // lines exist, one more for the misc average. Its
                                            // count is the divisor for mscDiscountPercentTotal.
                                            List<double> MSCDiscountList = new List<double>();
                                            // Sums the discounted value of the components and the
                                            // misc lines for this structure.
                                            double mscDiscountActual = 0;

                                            if (dist.PriceAdjustment != this.PriceAdjustment)
                                                price = dt_copy.Price * dist.PriceAdjustment;

                                            // These component details feed only the discount
                                            // figures. They are never added to OrderLineItems, so
                                            // the structure shows up on the quote as a single
                                            // line.
                                            var OrderDetails = new List<Data_Structures.OrderDetail>();
                                            // Each entry reads "FileName|PartNumber|quantity", and
                                            // the list becomes the ComponentsList of the structure
                                            // line.
                                            var tempComponentsList = new List<string>();

                                            // Children that are not Component2D are ignored by
                                            // both the pricing and the component list.
                                            foreach (UIElement element in dt_copy.DesignPanel.Children)
                                            {
                                                if (element is Data_Structures.Component2D)
                                                {
                                                    Data_Structures.Component2D comp2d = (element as Data_Structures.Component2D);

                                                    // Create a list of components for this OrderDetail item
                                                    tempComponentsList.Add($"{comp2d.FileName}|{comp2d.PartNumber}|{comp2d.QtyOverride + 1}");

                                                    // The unit price is the part price times the
                                                    // distributor's PriceAdjustment, which was set from
                                                    // this.PriceAdjustment. For example, a part price of
                                                    // 50 with an adjustment of 1.2 gives 60.
                                                    double unitPrice = DesignTabFunctions.GetPriceForPart(dt_copy, comp2d) * dist.PriceAdjustment;
                                                    Data_Structures.OrderDetail detail = new Data_Structures.OrderDetail()
                                                    {
                                                        ProductNum = comp2d.PartNumber,
                                                        ProductType = dt_copy.KCD_Data.ProductType,
                                                        Description = $"{comp2d.ComponentName}",
                                                        Filename = comp2d.FileName,
                                                        BasePrice = unitPrice,
                                                        UnitPrice = unitPrice, /* Discounted */
                                                        Discount = DesignTabFunctions.GetDiscountForPart(dt_copy.KCD_Data.ProductType, comp2d, dt_copy),
                                                        Qty = comp2d.QtyOverride + 1,
                                                        Notes = dt_copy.KCD_Data.StructureNumber,
                                                    };

                                                    OrderDetails.Add(detail);
                                                    // The component's discount goes into both the list
                                                    // and the running sum, so the mean counts it exactly
                                                    // once.
                                                    MSCDiscountList.Add(detail.Discount);
                                                    mscDiscountPercentTotal += detail.Discount;
                                                    // For example, a unit price of 100 with QtyOverride
                                                    // 1 and discount 20 adds 200 to the component total
                                                    // and 160 to the discounted actual.
                                                    structureComponentsTotalPrice += unitPrice * (comp2d.QtyOverride + 1);
                                                    mscDiscountActual += ((unitPrice * (comp2d.QtyOverride + 1)) * (100 - detail.Discount) / 100);


                                                    // PIP box sets on structure components are not
                                                    // priced inside the structure. They are collected
                                                    // here and added as separate Site_Furnishings lines
                                                    // after all tabs are processed.
                                                    if ((PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp2d.FileName) && comp2d.NEPIPBOX4) ||
                                                        (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp2d.FileName) && comp2d.NEPIPBOX6))
                                                    {
                                                        // A component is added only once, even when it meets
                                                        // both the 4-box and the 6-box condition.
                                                        AdditionalComponents2D.Add(comp2d);
                                                    }
                                                }
                                            }

                                            (List<Data_Structures.OrderDetail> mscPricingList, double mscCharge) result3 = DesignTabFunctions.GetMiscPricingComponents(dt_copy, price, false);

                                            // Here the misc pricing lines serve only for the misc
                                            // value and the average discount. Unlike on
                                            // non-structure tabs, they do not become order lines.
                                            List<Data_Structures.OrderDetail> detailsMSC = result3.mscPricingList;
                                            List<double> MSCDlist = new List<double>();
                                            double MSCdiscount = 0;
                                            double MSCprice = 0;

                                            foreach (Data_Structures.OrderDetail detail in detailsMSC)
                                            {
                                                // Each misc line is valued at BasePrice × Qty ×
                                                // this.PriceAdjustment. For example, a base price of
                                                // 40, Qty 2 and an adjustment of 1.0 add 80 to
                                                // MSCprice.
                                                MSCprice += detail.BasePrice * detail.Qty * this.PriceAdjustment;
                                                // The average below is not weighted, so a misc
                                                // line's Qty and price have no effect on its share
                                                // of the discount.
                                                MSCdiscount += detail.Discount;
                                                MSCDlist.Add(detail.Discount);
                                            }

                                            // If GetMiscPricingComponents returns no lines, the
                                            // average is taken as 0 and is left out of the
                                            // structure line's discount.
                                            double MSCavgDiscount = MSCDlist.Count > 0 ? MSCdiscount / MSCDlist.Count : 0;

                                            // This is the part of the structure price not
                                            // explained by its listed components. It is used only
                                            // in the developer check below.
                                            mscPricingTotal = price - structureComponentsTotalPrice;

                                            // This check only signals, and only to the developer
                                            // user. It fires when the misc lines, repriced by
                                            // this.PriceAdjustment, differ from the tab price
                                            // minus the component total, or when their average
                                            // discount is not 30 × DiscountAdjustment. For
                                            // example, an adjustment of 1.1 expects 33.
                                            if (MSCprice != mscPricingTotal || MSCavgDiscount != Math.Round(30 * Data_Structures.DealerInformation.Instance.DiscountAdjustment, 2))
                                            {
                                                if (Data_Structures.PDU.Instance.User_Name == Data_Structures.PDU.Instance.DevUser)
                                                    Console.Beep();
                                            }

                                            // The misc value after the average discount is
                                            // applied. For example, an MSCprice of 500 at an
                                            // average of 30 gives 500 × 70 / 100 = 350.
                                            mscDiscountedPrice = MSCprice * (100 - MSCavgDiscount) / 100;

                                            if (MSCDlist.Count > 0)
                                            {
                                                MSCDiscountList.Add(MSCavgDiscount);
                                                mscDiscountPercentTotal += MSCavgDiscount;
                                            }
                                            mscDiscountActual += mscDiscountedPrice;
                                            // The structure line's discount is the unweighted mean
                                            // of each component's discount plus one entry for the
                                            // misc average when there are misc lines, with no weighting by price. For
                                            // example, components at 20 and 30 and a misc average
                                            // of 30 give (20 + 30 + 30) / 3 = 26.67 after
                                            // rounding.
                                            double totalDiscountPercentage = mscDiscountPercentTotal / MSCDiscountList.Count;
                                            // The PIP box value for this tab at the window's
                                            // PriceAdjustment. It is taken off the structure line,
                                            // and the boxes are instead priced as their own lines
                                            // after all tabs.
                                            double PIPBoxes = DesignTabFunctions.GetPIPBoxPricing(dt_copy, PriceAdjustment);

                                            // The structure line carries the structure price less
                                            // PIP boxes at Qty 1. Its rounded mean discount
                                            // applies to that whole price when the discounted
                                            // subtotal is summed.
                                            Data_Structures.OrderDetail structureDetail = new Data_Structures.OrderDetail()
                                            {
                                                SortOrder = lineNum,

                                                Description = $"Custom {dt_copy.KCD_Data.SystemType} Play System",
                                                BasePrice = price - PIPBoxes,
                                                UnitPrice = price - PIPBoxes,
                                                Discount = Math.Round(totalDiscountPercentage, 2),
                                                Qty = 1,
                                                Notes = dt_copy.KCD_Data.StructureNumber,
                                                ComponentsList = tempComponentsList,
                                            };

                                            // Only the first pricing override on the tab is
                                            // applied.
                                            if (dt_copy.PricingOverrides.Count > 0)
                                            {
                                                structureDetail.PriceOverride = dt_copy.PricingOverrides[0].Override;
                                                structureDetail.OverrideDescription = dt_copy.PricingOverrides[0].Description;
                                            }

                                            // A system type not listed here leaves ProductNum and
                                            // Filename unset on the structure line.
                                            switch (dt_copy.KCD_Data.SystemType)
                                            {
                                                // Each listed system type maps to a product number
                                                // of "PR-" followed by the type, and the same text
                                                // is reused as the Filename.
                                                case "R5":
                                                    structureDetail.ProductNum = "PR-R5";
                                                    structureDetail.Filename = structureDetail.ProductNum;
                                                    break;
                                                case "R35":
                                                    structureDetail.ProductNum = "PR-R35";
                                                    structureDetail.Filename = structureDetail.ProductNum;
                                                    break;
                                                case "RH5":
                                                    structureDetail.ProductNum = "PR-RH5";
                                                    structureDetail.Filename = structureDetail.ProductNum;
                                                    break;
                                                case "RH3":
                                                    structureDetail.ProductNum = "PR-RH3";
                                                    structureDetail.Filename = structureDetail.ProductNum;
                                                    break;
                                                case "RV5":
                                                    structureDetail.ProductNum = "PR-RV5";
                                                    structureDetail.Filename = structureDetail.ProductNum;
                                                    break;
                                            }
                                            // String.Format with no placeholders returns its text
                                            // unchanged, so ProductDesc reads as the system type
                                            // followed by " Custom Play System".
                                            structureDetail.ProductDesc = $"{dt_copy.KCD_Data.SystemType} {String.Format("Custom Play System")}";


                                            // The structure number is appended only when it is
                                            // non-empty.
                                            if (dt_copy.KCD_Data.StructureNumber != string.Empty)
                                            {
                                                // Notes holds the structure number, so this appends
                                                // " - " and that number.
                                                structureDetail.ProductDesc += $" - {structureDetail.Notes}";
                                            }

                                            // The retail structure total uses the tab price less
                                            // PIP boxes. This matches the structure line's
                                            // BasePrice.
                                            StructureTotalPrice += dt_copy.Price - PIPBoxes;

                                            // Keys are the running line number as text. lineNum
                                            // only ever increases, so Add never meets a duplicate
                                            // key.
                                            OrderLineItems.Add($"{lineNum}", structureDetail);
                                            // A structure tab always takes exactly one line
                                            // number.
                                            lineNum++;
                                        }
                                        else
                                        {
                                            // Non Structure just add them line by line
                                            finishUpcharge += dt_copy.PowdercoatFinishUpcharge;
                                            // Components are grouped by FileName. Later copies
                                            // raise QtyOverride on the first instance instead of
                                            // adding lines, so Qty = QtyOverride + 1 covers the
                                            // whole group. The raised counts are taken back once
                                            // the tab's lines are built.
                                            Dictionary<string, Data_Structures.Component2D> tempComponentsList = new Dictionary<string, Data_Structures.Component2D>();
                                            // Records how many times each file's QtyOverride was
                                            // raised during this pass, so that exactly that many
                                            // can be taken back afterwards.
                                            Dictionary<string, int> AddedQty = new Dictionary<string, int>();

                                            // componentsPrice is used only as the price passed to
                                            // GetMiscPricingComponents. The component lines are
                                            // priced part by part.
                                            double componentsPrice = dt_copy.Price;
                                            (List<Data_Structures.OrderDetail> mscPricingList, double mscCharge) result2 = DesignTabFunctions.GetMiscPricingComponents(dt_copy, componentsPrice, false);

                                            // These misc lines are added after the tab's component
                                            // lines, further down.
                                            List<Data_Structures.OrderDetail> mscPricing = result2.mscPricingList;

                                            foreach (UIElement element in dt_copy.DesignPanel.Children)
                                            {
                                                if (element is Data_Structures.Component2D)
                                                {
                                                    Data_Structures.Component2D comp2d = (element as Data_Structures.Component2D);

                                                    // The first component with a given FileName stands
                                                    // for its group. Its PartNumber, name, ID and price
                                                    // are used for every copy.
                                                    if (!tempComponentsList.ContainsKey(comp2d.FileName))
                                                    {
                                                        tempComponentsList.Add(comp2d.FileName, comp2d);
                                                    }
                                                    else if (tempComponentsList.ContainsKey(comp2d.FileName))
                                                    {
                                                        // This changes QtyOverride on the component element
                                                        // itself, not on a copy.
                                                        tempComponentsList[comp2d.FileName].QtyOverride++;
                                                        // For example, three copies of one file with a
                                                        // starting QtyOverride of 0 raise it to 2 and set
                                                        // AddedQty to 2, so the line's Qty is QtyOverride +
                                                        // 1 = 3.
                                                        AddedQty[comp2d.FileName] = (AddedQty.ContainsKey(comp2d.FileName) ? AddedQty[comp2d.FileName] : 0) + 1;
                                                    }
                                                }
                                            }

                                            // Builds one line per distinct FileName, each taking
                                            // the next line number.
                                            foreach (Data_Structures.Component2D comp2d in tempComponentsList.Values)
                                            {
                                                // The 3D component with the same ID supplies the
                                                // colour prefixes that choose the branch below.
                                                Data_Structures.Component3D comp3d = DesignTabFunctions.GetComponent3DFromID(dt_copy, comp2d.ID);
                                                List<string> prefixList = DesignTabFunctions.GetPrefixListForComponent(comp3d);

                                                // Components with no colour prefixes count toward
                                                // the product total. Those with prefixes count
                                                // toward the PCM total and may bring a PIP box line
                                                // with them.
                                                if (prefixList.Count == 0)
                                                {
                                                    // Priced the same way as structure components. The
                                                    // product total grows by Qty × unit price; for
                                                    // example, Qty 3 at 25 adds 75.
                                                    double unitPrice = DesignTabFunctions.GetPriceForPart(dt_copy, comp2d) * dist.PriceAdjustment;
                                                    Data_Structures.OrderDetail detail = new Data_Structures.OrderDetail()
                                                    {
                                                        SortOrder = lineNum,
                                                        ProductNum = comp2d.PartNumber,
                                                        ProductType = dt_copy.KCD_Data.ProductType,
                                                        Description = $"{comp2d.ComponentName}",
                                                        Filename = comp2d.FileName,
                                                        BasePrice = unitPrice,
                                                        UnitPrice = unitPrice,
                                                        Discount = DesignTabFunctions.GetDiscountForPart(dt_copy.KCD_Data.ProductType, comp2d, dt_copy),
                                                        Qty = comp2d.QtyOverride + 1,
                                                        Notes = dt_copy.KCD_Data.StructureNumber,
                                                        ComponentsList = new List<string>() { $"{comp2d.FileName}|{comp2d.PartNumber}|{comp2d.QtyOverride + 1}" },
                                                    };

                                                    // Every component line on the tab gets the tab's
                                                    // first pricing override, so a tab with several
                                                    // lines repeats the same override on each of them.
                                                    if (dt_copy.PricingOverrides.Count > 0)
                                                    {
                                                        detail.PriceOverride = dt_copy.PricingOverrides[0].Override;
                                                        detail.OverrideDescription = dt_copy.PricingOverrides[0].Description;
                                                    }

                                                    // The key and the SortOrder share the same number,
                                                    // so the key text follows the order in which lines
                                                    // were created.
                                                    OrderLineItems.Add($"{lineNum}", detail);
                                                    lineNum++;

                                                    ProductTotalPrice += (comp2d.QtyOverride + 1) * unitPrice;
                                                }
                                                else if (comp2d.PartNumber.Substring(0, 2) == "S-" || prefixList.Count > 0)
                                                {
                                                    // Reached for components that have colour prefixes.
                                                    // The line is built exactly like the one above, but
                                                    // its value goes to the PCM total.
                                                    double unitPrice = DesignTabFunctions.GetPriceForPart(dt_copy, comp2d) * dist.PriceAdjustment;
                                                    Data_Structures.OrderDetail detail = new Data_Structures.OrderDetail()
                                                    {
                                                        SortOrder = lineNum,
                                                        ProductNum = comp2d.PartNumber,
                                                        ProductType = dt_copy.KCD_Data.ProductType,
                                                        Description = $"{comp2d.ComponentName}",
                                                        Filename = comp2d.FileName,
                                                        BasePrice = unitPrice,
                                                        UnitPrice = unitPrice,
                                                        Discount = DesignTabFunctions.GetDiscountForPart(dt_copy.KCD_Data.ProductType, comp2d, dt_copy),
                                                        Qty = comp2d.QtyOverride + 1,
                                                        Notes = dt_copy.KCD_Data.StructureNumber,
                                                        ComponentsList = new List<string>() { $"{comp2d.FileName}|{comp2d.PartNumber}|{comp2d.QtyOverride + 1}" },
                                                    };

                                                    if (dt_copy.PricingOverrides.Count > 0)
                                                    {
                                                        detail.PriceOverride = dt_copy.PricingOverrides[0].Override;
                                                        detail.OverrideDescription = dt_copy.PricingOverrides[0].Description;
                                                    }

                                                    OrderLineItems.Add($"{lineNum}", detail);
                                                    lineNum++;

                                                    // The PCM total grows by Qty × unit price; for
                                                    // example, Qty 2 at 120 adds 240.
                                                    PCMTotalPrice += (comp2d.QtyOverride + 1) * unitPrice;

                                                    // For non-structure tabs, the PIP box set is added
                                                    // right after its component line, using this tab's
                                                    // product type and structure number.
                                                    if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp2d.FileName) && comp2d.NEPIPBOX4)
                                                    {
                                                        // The box set is priced by its fixed part key times
                                                        // the distributor's PriceAdjustment, always at Qty
                                                        // 1. That makes one set per component group, however
                                                        // many copies the group holds.
                                                        double PIPunitPrice = DesignTabFunctions.GetPriceForPart("NE-PIP-Box4") * dist.PriceAdjustment;
                                                        Data_Structures.OrderDetail PIPboxes = new Data_Structures.OrderDetail()
                                                        {
                                                            ProductNum = "NE-PIP-BOX-4",
                                                            ProductType = dt_copy.KCD_Data.ProductType,
                                                            Description = "Set of 4 PIP Boxes",
                                                            Filename = "",
                                                            BasePrice = PIPunitPrice,
                                                            UnitPrice = PIPunitPrice,
                                                            Discount = DesignTabFunctions.GetDiscountForPart(dt_copy.KCD_Data.ProductType, "", "NE-PIP-Box4"),
                                                            Qty = 1,
                                                            Notes = dt_copy.KCD_Data.StructureNumber,
                                                        };

                                                        // The box line is keyed by the next line number, so
                                                        // it comes right after the component line it belongs
                                                        // to.
                                                        OrderLineItems.Add($"{lineNum}", PIPboxes);
                                                        lineNum++;

                                                        // The set adds its unit price once to the PCM total.
                                                        PCMTotalPrice += PIPunitPrice;
                                                    }
                                                    else if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp2d.FileName) && comp2d.NEPIPBOX6)
                                                    {
                                                        // The 6-box set is checked only when the 4-box
                                                        // condition fails, so a component group gets at most
                                                        // one box line.
                                                        double PIPunitPrice = DesignTabFunctions.GetPriceForPart("NE-PIP-Box6") * dist.PriceAdjustment;
                                                        Data_Structures.OrderDetail PIPboxes = new Data_Structures.OrderDetail()
                                                        {
                                                            ProductNum = "NE-PIP-BOX-6",
                                                            ProductType = dt_copy.KCD_Data.ProductType,
                                                            Description = "Set of 6 PIP Boxes",
                                                            Filename = "",
                                                            BasePrice = PIPunitPrice,
                                                            UnitPrice = PIPunitPrice,
                                                            Discount = DesignTabFunctions.GetDiscountForPart(dt_copy.KCD_Data.ProductType, "", "NE-PIP-Box6"),
                                                            Qty = 1,
                                                            Notes = dt_copy.KCD_Data.StructureNumber,
                                                        };

                                                        OrderLineItems.Add($"{lineNum}", PIPboxes);
                                                        lineNum++;

                                                        PCMTotalPrice += PIPunitPrice;
                                                    }
                                                }
                                            }

                                            // This restores the raised QtyOverride values after
                                            // every line of the tab has read them. Without it, the
                                            // components on the panel would keep the grouped
                                            // counts after the quote is built.
                                            foreach (var added in AddedQty)
                                                tempComponentsList[added.Key].QtyOverride -= added.Value;

                                            // Misc pricing lines go after the tab's components and
                                            // take fresh sort numbers. Null entries are skipped.
                                            // These lines are not added to any retail total.
                                            foreach (Data_Structures.OrderDetail detail in mscPricing)
                                            {
                                                if (detail == null)
                                                    continue;

                                                // Assigning SortOrder here changes the OrderDetail
                                                // object returned by GetMiscPricingComponents
                                                // itself.
                                                detail.SortOrder = lineNum;
                                                OrderLineItems.Add($"{lineNum}", detail);
                                                lineNum++;
                                            }
                                        }
                                    }
                                }
                            }

                            // These are the PIP box sets deferred from structure tabs. They are
                            // always typed Site_Furnishings and carry no Notes.
                            if (AdditionalComponents2D.Count > 0)
                            {
                                // Each collected structure component can add one box set, checked
                                // 4-box first and then 6-box, as on non-structure tabs.
                                foreach (Data_Structures.Component2D comp2d in AdditionalComponents2D)
                                {
                                    if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp2d.FileName) && comp2d.NEPIPBOX4)
                                    {
                                        // Priced like the non-structure box sets at Qty 1, but the
                                        // discount lookup uses the fixed "Site_Furnishings" type
                                        // rather than the tab's product type.
                                        double PIPunitPrice = DesignTabFunctions.GetPriceForPart("NE-PIP-Box4") * dist.PriceAdjustment;
                                        Data_Structures.OrderDetail PIPboxes = new Data_Structures.OrderDetail()
                                        {
                                            ProductNum = "NE-PIP-BOX-4",
                                            ProductType = "Site_Furnishings",
                                            Description = "Set of 4 PIP Boxes",
                                            Filename = "",
                                            BasePrice = PIPunitPrice,
                                            UnitPrice = PIPunitPrice,
                                            Discount = DesignTabFunctions.GetDiscountForPart("Site_Furnishings", "", "NE-PIP-Box4"),
                                            Qty = 1,
                                        };

                                        OrderLineItems.Add($"{lineNum}", PIPboxes);
                                        lineNum++;

                                        // The deferred box sets also count toward the PCM total.
                                        PCMTotalPrice += PIPunitPrice;
                                    }
                                    else if (PlayDesigner.Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp2d.FileName) && comp2d.NEPIPBOX6)
                                    {
                                        double PIPunitPrice = DesignTabFunctions.GetPriceForPart("NE-PIP-Box6") * dist.PriceAdjustment;
                                        Data_Structures.OrderDetail PIPboxes = new Data_Structures.OrderDetail()
                                        {
                                            ProductNum = "NE-PIP-BOX-6",
                                            ProductType = "Site_Furnishings",
                                            Description = "Set of 6 PIP Boxes",
                                            Filename = "",
                                            BasePrice = PIPunitPrice,
                                            UnitPrice = PIPunitPrice,
                                            Discount = DesignTabFunctions.GetDiscountForPart("Site_Furnishings", "", "NE-PIP-Box6"),
                                            Qty = 1,
                                        };

                                        OrderLineItems.Add($"{lineNum}", PIPboxes);
                                        lineNum++;

                                        PCMTotalPrice += PIPunitPrice;
                                    }
                                }
                            }

                            // The powdercoat upcharge is summed over all non-structure tabs into
                            // one undiscounted line. It counts toward the product total.
                            if (finishUpcharge != 0)
                            {
                                // Powdercoat Pricing
                                Data_Structures.OrderDetail detail = new Data_Structures.OrderDetail()
                                {
                                    SortOrder = lineNum,
                                    ProductNum = "Metaluxe",
                                    Description = $"{"Metaluxe Upcharge"}",
                                    Filename = string.Empty,
                                    BasePrice = finishUpcharge,
                                    UnitPrice = finishUpcharge,
                                    Discount = 0,
                                    Qty = 1,
                                    Notes = string.Empty,
                                };

                                OrderLineItems.Add($"{lineNum}", detail);
                                lineNum++;

                                ProductTotalPrice += finishUpcharge;
                            }

                        }, DispatcherPriority.Background);

                        // Dispatcher.Invoke returns only after its delegate has run, even at
                        // Background priority, so every line and running total is complete by this
                        // point.
                        new_order.ProjectType = Data_Structures.ProjectProperties.Instance.ProjectType;
                        // The order takes the same dictionary the lines were added to, keyed "1",
                        // "2" and so on.
                        new_order.OrderDetails = OrderLineItems;
                        new_order.ShippingEstimate = shipEstimate;
                        // The retail subtotal is the three running totals. The discounted subtotal
                        // below is computed separately from the lines.
                        new_order.RetailSubtotal = StructureTotalPrice + ProductTotalPrice + PCMTotalPrice;
                        // The retail total equals the retail subtotal because shipEstimate is 0.
                        new_order.RetailQuoteTotal = new_order.RetailSubtotal + new_order.ShippingEstimate;
                        double tt = 0;
                        foreach (var kvp in new_order.OrderDetails)
                        {
                            // The discounted subtotal is recomputed from every line in the
                            // dictionary, including misc pricing lines, which never enter the
                            // retail subtotal. Discount is a percentage: a unit price of 200 at 15
                            // with Qty 2 gives 200 × 0.85 × 2 = 340.
                            tt += kvp.Value.UnitPrice * ((100 - kvp.Value.Discount) / 100) * kvp.Value.Qty;
                        }

                        new_order.DiscountedSubtotal = tt;
                        // The cost total is the discounted subtotal plus the same zero shipping
                        // estimate.
                        new_order.CostQuoteTotal = new_order.DiscountedSubtotal + new_order.ShippingEstimate;
                        // Quote numbers are drawn from the range 10000000 to 99999999, so they
                        // have eight digits.
                        new_order.QuoteNumber = this.GenerateQuoteNumber(10000000, 99999999);

                        // This second rebuild runs after the cleanup calls above may have removed
                        // orphaned parts, so the BOM display reflects those removals.
                        Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, this.PriceAdjustment, false, false);


                        // The dialog is modal. It receives the flag for unlocked structures so it
                        // can act on unlocked designs.
                        var repqetwindow = new UI.Exports.RepQuoteSystem(this, new_order, true, HasUnlockedStructures);
                        // ShowDialog blocks until the quote window closes. Only after that does
                        // the handler's empty-tab check run.
                        repqetwindow.ShowDialog();
                    }
                    catch (Exception rqex)
                    {
                        // Errors go to the console and to a message box. When building fails, the
                        // dialog is not opened.
                        Console.WriteLine(rqex.Message);
                        MessageBox.Show(rqex.Message, "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                // Empty tabs stop the quote but still show this message.
                if (HasEmptyDesignTabs)
                {
                    // issue is still the empty string here, so the message appears whenever an
                    // empty tab was found.
                    if (issue == string.Empty)
                    {
                        // An empty tab has already blocked the order build, so this message is the
                        // only visible result, apart from the function calls and BOM rebuild that
                        // already ran.
                        MessageBox.Show("One or more DesignTabs is empty.", "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// This is used here by the MainWindow for loading quotes from the menu options
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchQuoteFunction_Click(object sender, RoutedEventArgs e)
        {
            // Passed to the dialog as its third argument. It is always true here.
            bool showquotes = true;

            WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);

            // The dialog is created and shown inside the invoked delegate, so Invoke does not
            // return until the dialog closes.
            this.Dispatcher.Invoke(() =>
            {
                QuotesWindow dialog = new QuotesWindow(this, null, showquotes);
                // The overlay is hidden before ShowDialog, because the modal dialog blocks until
                // it closes.
                WaitBorder.Visibility = Visibility.Hidden;
                dialog.ShowDialog();
            }, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Follows the same flow as SearchQuoteFunction_Click, but opens the rep quote window
        /// instead.
        /// </summary>
        private void SearchRepQuoteFunction_Click(object sender, RoutedEventArgs e)
        {
            bool showquotes = true;

            WaitBorder.Visibility = Visibility.Visible;
            Thread.Sleep(15);

            this.Dispatcher.Invoke(() =>
            {
                // The main window is passed as owner, with no preset quote, and quotes are shown
                // on open.
                QuotesRepWindow dialog = new QuotesRepWindow(this, null, showquotes);
                WaitBorder.Visibility = Visibility.Hidden;
                dialog.ShowDialog();
            }, DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Quote numbers are a random whole number in [min, max] written as uppercase hex, the
        /// same as the quote windows make them.
        /// </summary>
        private string GenerateQuoteNumber(double min, double max)
        {
            // Convert.ToInt32 rounds the random double to the nearest whole number, and "X"
            // formats it as uppercase hex. For example, 10000000 comes out as 989680 and 99999999
            // as 5F5E0FF, so the text has six or seven hex digits.
            return Convert.ToInt32(UI.Exports.DesignQuoteSystem.GetRandomNumber(min, max)).ToString("X");
        }
        #endregion DynamicFunctions

        #region AX Sales Order
        /// <summary>
        /// The export window gathers the order header; the XML is written only when it closes
        /// with CanExport set.
        /// </summary>
        private void ExportSalesOrder_Click(object sender, RoutedEventArgs e)
        {
            // Setting Owner makes the export window stay above the main window while it is open.
            UI.Exports.AXSO_ExportWindow axso = new UI.Exports.AXSO_ExportWindow(this) { Owner = this };
            axso.ShowDialog();
            // The Comments entered in the export window are passed on to the sales-order output.
            if (axso.CanExport)
                UI.DesignTabFunctions.GenerateAXSalesOrderOutput(this, axso.Comments);
        }

        private void SO_ExportReport_Click(object sender, RoutedEventArgs e)
        {
            // Hands the main window to CreateExportReport, with no check or confirmation first.
            UI.DesignTabFunctions.CreateExportReport(this);
        }

        private void SO_ExportTxtRpt_Click(object sender, RoutedEventArgs e)
        {
            // Only the _MissingExportItems field is passed, so the text report reflects whatever
            // that field holds at the time of the click.
            UI.DesignTabFunctions.CreateExportTextReport(_MissingExportItems);
        }

        /// <summary>
        /// Opens the AXData.xml of the support folder with the program Windows has for .xml files.
        /// </summary>
        private void OpenAXDataXML_Click(object sender, RoutedEventArgs e)
        {
            // The path is a plain string concatenation, so _SupportPath must end with a directory
            // separator for the path to point inside that folder.
            string path = _SupportPath + Data_Structures.PDU.Instance.XMLFilenames["AXData"];
            // A missing file shows the full path in an error box and nothing is started.
            if (System.IO.File.Exists(path))
                System.Diagnostics.Process.Start(path);
            else
                MessageBox.Show(string.Format("Cannot find the file:\n{0}", path), "Open AXData.xml", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion AX Sales Order
    }
}
