/*
 * Builds a quote for the designs open in the main window and shows it in the DesignQuoteSystem
 * dialog. Without an opened KCD, or with one that has no design tabs, the order comes from
 * CreateNewQuoteFromScratch. With an opened KCD that has design tabs, a first pass on the UI
 * dispatcher checks each design tab for red color expanders, empty design panels and unlocked
 * structure tabs. Missing colors end the method, and unlocked structures can be locked if the user
 * agrees. The method then runs each tab's function calls and refreshes the BOM. It turns the tabs'
 * 2D components into order lines, keyed by a running line number, fills the totals, draws a quote
 * number and opens the dialog, and failed checks are reported in message boxes at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner
{
    /// <summary>
    /// Main Window
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Takes one of three paths, chosen by fromOpenKCD and by how many design tabs the window
        /// holds. It can build a quote from scratch, stop on missing colors, or price the KCD tabs
        /// into a new Order. The order argument is only passed on when a scratch quote is made. On
        /// the KCD pricing path a fresh Order replaces it. Each path that produces a quote ends in
        /// a modal ShowDialog, so the method returns only after the quote dialog closes.
        /// </summary>
        public void CreateNewQuote(bool fromOpenKCD, Data_Structures.Order order, bool increasePricing)
        {
            if (!fromOpenKCD)
            {
                //If quote not coming from opened KCD quote
                WaitBorder.Visibility = Visibility.Visible;
                // Pauses the calling thread for 15 ms. The visibility change above is not drawn
                // until the dispatcher processes its Render work.
                System.Threading.Thread.Sleep(15);
                // Dispatcher.Invoke waits until the delegate has finished. ContextIdle ranks below
                // Render, so pending render work, such as drawing the wait border just made
                // visible, is processed before the quote is built.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // The passed order goes through CreateNewQuoteFromScratch and is replaced by
                    // its result, which the dialog then receives.
                    order = CreateNewQuoteFromScratch(order);

                    UI.Exports.DesignQuoteSystem dqs = new UI.Exports.DesignQuoteSystem(this, order, false, false);
                    // Hidden before ShowDialog, because ShowDialog does not return until the modal
                    // quote dialog is closed.
                    WaitBorder.Visibility = Visibility.Hidden;
                    dqs.ShowDialog();
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);            
            }
            else if (fromOpenKCD)
            {
                // The scan below fills these values, and the code after it reads them.
                // MissingColors stops the method. HasEmptyDesignTabs and UnlockedStructuresList
                // decide whether a quote is built and which closing message appears.
                // designTabCount separates a KCD that has design tabs from one without any.
                bool HasEmptyDesignTabs = false;
                bool MissingColors = false;
                List<string> PrefixWithoutColorList = new List<string>();
                // Holds one header name per line; string.Empty means no unlocked structure tab was
                // found, and later checks compare against string.Empty.
                string UnlockedStructuresList = string.Empty;
                int designTabCount = 0;
                WaitBorder.Visibility = Visibility.Visible;
                System.Threading.Thread.Sleep(15);
                // Invoke is synchronous, so every flag set inside is final when the checks after
                // it run. The ContextIdle priority again lets the wait border render before the
                // scan starts.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    // Only items that are UI.DesignTab take part. Other tab items are skipped and
                    // are not counted in designTabCount.
                    foreach (var tab in tabControl.Items)
                    {
                        if (tab is UI.DesignTab)
                        {
                            UI.DesignTab designTab = tab as UI.DesignTab;

                            // When the expander list is null, the else branch calls
                            // PopulateColorsPanel first and then runs the same red check on the
                            // list.
                            if (designTab.UserSelectedColorExpanders != null)
                            {
                                foreach (Expander ColorExpander in designTab.UserSelectedColorExpanders)
                                {
                                    // A red foreground marks a missing color. Brushes do not
                                    // overload ==, so this compares references: only an expander
                                    // whose Foreground is the Brushes.Red object itself matches,
                                    // and a separately built red brush would not.
                                    if (ColorExpander.Foreground == Brushes.Red)
                                    {
                                        MissingColors = true;
                                        // Each entry reads "tab header text | expander header".
                                        // The tab Header must be a StackPanel whose first child is
                                        // a TextBlock. Otherwise a cast yields null and reading
                                        // Text throws, and this scan is outside any try block.
                                        PrefixWithoutColorList.Add(string.Format("{0} | {1}", ((designTab.Header as StackPanel).Children[0] as TextBlock).Text, ColorExpander.Header.ToString()));
                                    }
                                }
                            }
                            else
                            {
                                // All three arguments are true. The foreach below then reads
                                // UserSelectedColorExpanders, so a list still null after this call
                                // would throw.
                                designTab.PopulateColorsPanel(true, true, true);
                                foreach (Expander ColorExpander in designTab.UserSelectedColorExpanders)
                                {
                                    if (ColorExpander.Foreground == Brushes.Red)
                                    {
                                        MissingColors = true;
                                        PrefixWithoutColorList.Add(string.Format("{0} | {1}", ((designTab.Header as StackPanel).Children[0] as TextBlock).Text, ColorExpander.Header.ToString()));
                                    }
                                }
                            }

                            // A tab counts as empty only when its DesignPanel has no children of
                            // any type at all.
                            if (designTab.DesignPanel.Children.Count == 0)
                                HasEmptyDesignTabs = true;

                            // This is an exact, case-sensitive match on "Structure", while the
                            // pricing pass below compares in upper case. Only tabs that are
                            // structures and are still unlocked get listed, by HeaderName.
                            if (designTab.KCD_Data.ProductType == "Structure" && designTab.DesignLock == PlayDesignerData.LockState.unlocked)
                            {
                                UnlockedStructuresList += string.Format("{0}\n", designTab.KCD_Data.HeaderName);
                            }
                            // Counts design tabs only. A count of zero sends the method to the
                            // scratch-quote path at the end.
                            designTabCount++;

                        }
                    }
                    // Hidden inside the same dispatcher call, so the wait border is gone before
                    // any message box below opens.
                    WaitBorder.Visibility = Visibility.Hidden;
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);

                // Missing colors outrank every other check. After the message the method returns,
                // with no lock prompt, no function calls, no BOM and no quote.
                if (MissingColors)
                {
                    string PrefixWithoutColorString = "(Missing Colors names not be detected)\n";
                    // Each collected entry becomes its own line. For example, two entries give "A
                    // | X\nB | Y\n", which fills the {0} slot of the message below.
                    if (PrefixWithoutColorList.Count > 0)
                    {
                        PrefixWithoutColorString = string.Empty;
                        foreach (string prefixItem in PrefixWithoutColorList)
                            PrefixWithoutColorString += string.Format("{0}\n", prefixItem);
                    }
                    MessageBox.Show(string.Format("Some of the DesignTabs in this KCD file have missing Colors:\n\n{0}\n" +
                        "It will not be possible to lock the KCD and generate a quote\nunless the colors are entered. " +
                        "Please switch to 3D Mode and set the colors shown in red.", PrefixWithoutColorString), "Missing Prefix Colors", MessageBoxButton.OK);
                    return;
                }
                else if(designTabCount > 0)
                {
                    // Only a Yes answer locks every structure tab and clears the list. After No
                    // the names stay, which keeps the quote from being built and makes the closing
                    // message list them.
                    if (UnlockedStructuresList != string.Empty)
                    {
                        MessageBoxResult confirmResult = MessageBox.Show(string.Format("Some of the DesignTabs in this KCD file are not locked.\n" +
                                        "All structure designtabs need to be locked to continue.\nLock all structure Designtabs?"), "DesignLock Confirmation", MessageBoxButton.YesNo);
                        if (confirmResult == MessageBoxResult.Yes)
                        {
                            UI.DesignTabFunctions.LockAllStructureDesignTabs(this);
                            UnlockedStructuresList = string.Empty;
                        }
                    }
                    // Every design tab, structure or not, has its function calls run with 0. This
                    // happens before the BOM is built and before pricing reads DesignPanel below.
                    foreach (var tab in tabControl.Items)
                    {
                        if (tab is UI.DesignTab)
                        {
                            UI.DesignTab designTab = tab as UI.DesignTab;
                            designTab.ExecuteFunctionCalls(designTab, 0);
                        }
                    }
                    // The BOM is built from all tab items with the window's PriceAdjustment, and
                    // it is built again just before the dialog opens. TotalPrice is read on the
                    // next line and must be above zero for a quote.
                    Utilities.Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, PriceAdjustment, false, false);
                    // All three conditions must hold. When the tabs are all filled and locked but
                    // TotalPrice is zero or less, no quote is built. None of the closing messages
                    // below applies in that case, so the user sees nothing.
                    if (!HasEmptyDesignTabs && TotalPrice > 0 && UnlockedStructuresList == string.Empty)
                    {
                        // Any exception thrown while building lands in the catch, which prints and
                        // shows it, and no dialog opens. This includes one that Dispatcher.Invoke
                        // rethrows from its delegate.
                        try
                        {
                            // Copies the dealer fields from the DealerInformation singleton as
                            // they stand now. PriceAdjustment comes from the window, not from the
                            // dealer data.
                            Data_Structures.Distributor dist = new Data_Structures.Distributor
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
                                PriceAdjustment = PriceAdjustment, 
                            };

                            // Shipping takes the project's delivery location name and address
                            // fields from the ProjectProperties singleton.
                            Data_Structures.Shipping shipping = new Data_Structures.Shipping
                            {
                                ShipName = Data_Structures.ProjectProperties.Instance.DeliveryLocationName,
                                ShipAddress1 = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress,
                                ShipCity = Data_Structures.ProjectProperties.Instance.DeliveryCity,
                                ShipState = Data_Structures.ProjectProperties.Instance.DeliveryState,
                                ShipPostalCode = Data_Structures.ProjectProperties.Instance.DeliveryZip
                            };

                            // Takes the date from the SQL server's clock rather than the local
                            // one. ToShortDateString formats it for the current culture.
                            string date = Utilities.SQL_Operations.GetSQLServerTime().ToShortDateString();

                            // Both names are "First Last". An empty first or last name leaves a
                            // leading or trailing space.
                            string salesResponsible = string.Format("{0} {1}", Data_Structures.ProjectProperties.Instance.SalesResponsibleFirstName, Data_Structures.ProjectProperties.Instance.SalesResponsibleLastName);
                            string salesTaker = string.Format("{0} {1}", Data_Structures.ProjectProperties.Instance.SalesTakerFirstName, Data_Structures.ProjectProperties.Instance.SalesTakerLastName);

                            // Shipping stays 0, so below RetailQuoteTotal equals RetailSubtotal
                            // and CostQuoteTotal equals DiscountedSubtotal.
                            double shippingQuoteEstimate = 0;

                            string shipToName = shipping.ShipName;
                            string shipToAddress = Data_Structures.ProjectProperties.Instance.DeliveryStreetAddress;

                            // A new Order replaces the argument, whose contents are not read on
                            // this path. CustomerID is the dealer's RepAbbrev.
                            order = new Data_Structures.Order
                            {
                                CustomerID = dist.RepAbbrev,
                                SourceTable = "PDQuotes",
                                ProjectName = Data_Structures.ProjectProperties.Instance.ProjectName,
                                ProjectNumber = Data_Structures.ProjectProperties.Instance.ProjectNumber,
                                QuoteDate = date,
                                ContactName = salesResponsible,
                                Designer = salesTaker,
                                ShipToName = shipToName,
                                ShipToAddress = shipToAddress,
                                ShippingData = shipping,
                                Distributor = dist
                            };

                            // The running totals and lineNum live outside the dispatcher lambda,
                            // which captures and changes them; they are read after Invoke returns.
                            // RetailSubtotal is the sum of the three totals. lineNum starts at 1
                            // and goes up by one after every added line.
                            double structureTotal = 0;
                            double productTotal = 0;
                            double PCMTotal = 0;
                            int lineNum = 1;
                            double MetaluxeUpcharge = 0;

                            // Keys are lineNum as text: "1", "2" and so on. Because lineNum only
                            // increases, Add never meets a duplicate key here.
                            Dictionary<string, Data_Structures.OrderDetail> OrderLineItems = new Dictionary<string, Data_Structures.OrderDetail>();

                            // Refreshes the dealer's two discount adjustments from SQL_Quavivan.
                            // dist copied these values above, before this call, so dist keeps the
                            // earlier ones.
                            Data_Structures.DealerInformation.Instance.DiscountAdjustment = Utilities.SQL_Quavivan.GetDiscountAdjustment(Data_Structures.DealerInformation.Instance.CompanyName);
                            Data_Structures.DealerInformation.Instance.SFDiscountAdjustment = Utilities.SQL_Quavivan.GetSFDiscountAdjustment(Data_Structures.DealerInformation.Instance.CompanyName);
                            // Collects flagged box components from structure tabs. Their box-set
                            // lines are added after all tabs, not as part of the structure line.
                            List<Data_Structures.Component2D> AdditionalComponents2D = new List<Data_Structures.Component2D>();

                            // Runs at Background priority, but Invoke still waits for the
                            // delegate. OrderLineItems and the totals are therefore complete when
                            // the order is filled after it.
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                // The loop variable is typed TabItem, so every item in
                                // tabControl.Items must be a TabItem, or the cast throws into the
                                // catch.
                                foreach (TabItem tab in tabControl.Items)
                                {
                                    if (tab is UI.DesignTab)
                                    {
                                        UI.DesignTab designTab = tab as UI.DesignTab;

                                        // When CleanFunctionsEnabled is false, the cleanup runs in
                                        // order: orphan post caps, then orphaned posts, then
                                        // orphaned attachments. This happens before the tab is
                                        // priced, so whatever these calls remove from DesignPanel
                                        // is not priced.
                                        if (!designTab.CleanFunctionsEnabled)
                                        {
                                            //Clean up Orphan DE Caps and automate deleting the child components.
                                            UI.DesignTabFunctions.CleanupOrphanPostCaps(designTab, false, true, true);

                                            //Delete Orphaned Posts and Attachments.
                                            UI.DesignTabFunctions.DeleteOrphanedPosts(designTab, false);
                                            UI.DesignTabFunctions.DeleteOrphanedAttachments(designTab, false);
                                        }

                                        bool requiresManualPricing = false;
                                        if (!requiresManualPricing)
                                        {
                                            // ToUpper makes this test ignore case. A structure tab
                                            // becomes a single priced line, while every other
                                            // product type is listed part by part in the else
                                            // branch.
                                            if (designTab.KCD_Data.ProductType.ToUpper() == "STRUCTURE")
                                            {
                                                double DesignTabTotal = designTab.Price;
                                                double structureTotalPrice = 0.0;
                                                double structureTotalDiscounted = 0.0;
                                                double discountedTotal = 0.0;
                                                double expectedMiscPrice = 0.0;
                                                List<double> discountList = new List<double>();
                                                double discountSum = 0.0;

                                                // DesignTabTotal stays the tab's own Price unless
                                                // dist.PriceAdjustment differs from the window's
                                                // PriceAdjustment, in which case Price is scaled by
                                                // it. Example: Price 1000 with a dist adjustment of
                                                // 1.2 gives 1200. It sets the structure line's price
                                                // and goes to GetMiscPricingComponents.
                                                if (!(dist.PriceAdjustment == PriceAdjustment)) //If Dealers have overridden price adjustment
                                                    DesignTabTotal = designTab.Price * dist.PriceAdjustment;

                                                List<Data_Structures.OrderDetail> StructureOrderDetailList = new List<Data_Structures.OrderDetail>();
                                                List<string> componentsList = new List<string>();
                                                // Each 2D component is its own entry, even when
                                                // several share a file name, because structure parts
                                                // are not merged. Qty is QtyOverride + 1, so a
                                                // QtyOverride of 0 means one piece.
                                                foreach (var childItem in designTab.DesignPanel.Children)
                                                {
                                                    if (childItem is Data_Structures.Component2D)
                                                    {
                                                        Data_Structures.Component2D comp = childItem as Data_Structures.Component2D;
                                                        // Uses the format "FileName|PartNumber|Qty", and the
                                                        // structure line carries these entries as its
                                                        // ComponentsList.
                                                        componentsList.Add(string.Format("{0}|{1}|{2}", comp.FileName, comp.PartNumber, comp.QtyOverride + 1));
                                                        double unitPrice = UI.DesignTabFunctions.GetPriceForPart(designTab, comp) * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                        Data_Structures.OrderDetail od = new Data_Structures.OrderDetail
                                                        {
                                                            ProductNum = comp.PartNumber,
                                                            ProductType = designTab.KCD_Data.ProductType,
                                                            Description = string.Format("{0}", comp.ComponentName),
                                                            Filename = comp.FileName,
                                                            BasePrice = unitPrice,
                                                            UnitPrice = unitPrice,
                                                            Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, comp, designTab),
                                                            Qty = comp.QtyOverride + 1,
                                                            Notes = designTab.KCD_Data.StructureNumber
                                                        };

                                                        StructureOrderDetailList.Add(od);

                                                        // Every part discount goes into discountList and
                                                        // discountSum. Later the misc mean joins them once,
                                                        // and their mean becomes the structure line's
                                                        // discount.
                                                        discountList.Add(od.Discount);
                                                        discountSum += od.Discount;

                                                        // Example: a unit price of 50 with QtyOverride 1 is
                                                        // quantity 2. It adds 100 to structureTotalPrice
                                                        // and, at a discount of 10, 100 × 90 / 100 = 90 to
                                                        // structureTotalDiscounted.
                                                        structureTotalPrice += unitPrice * (comp.QtyOverride + 1);
                                                        structureTotalDiscounted += unitPrice * (comp.QtyOverride + 1) * (100.00 - od.Discount) / 100.00;

                                                        // A component counts when its file name is in the
                                                        // NEPIPBOX4 or NEPIPBOX6 set and its matching flag
                                                        // is set; both tests must pass.
                                                        if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp.FileName) && comp.NEPIPBOX4) || //Validate PCM Box Count Logic
                                                            (Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp.FileName) && comp.NEPIPBOX6))
                                                        {
                                                            AdditionalComponents2D.Add(comp);
                                                        }
                                                    }
                                                }

                                                // Item1 holds the tab's misc OrderDetails. In a
                                                // structure tab they get no lines of their own and
                                                // only feed the discount mean and the price check
                                                // below.
                                                var MiscPricingComps = UI.DesignTabFunctions.GetMiscPricingComponents(designTab, DesignTabTotal, false);
                                                List<Data_Structures.OrderDetail> MiscPricingOrderDetails = MiscPricingComps.Item1;
                                                List<double> miscDiscountList = new List<double>();
                                                double miscDiscountSum = 0.0;
                                                double miscAdjustedPrice = 0.0;
                                                foreach (Data_Structures.OrderDetail od in MiscPricingOrderDetails)
                                                {
                                                    // Uses the window's PriceAdjustment, not
                                                    // dist.PriceAdjustment as the part prices do.
                                                    // Example: BasePrice 20, Qty 3 and an adjustment of
                                                    // 1.1 give 66.
                                                    miscAdjustedPrice += od.BasePrice * od.Qty * PriceAdjustment;
                                                    double discount = od.Discount;
                                                    miscDiscountSum += discount;
                                                    miscDiscountList.Add(discount);
                                                }

                                                // The plain mean of the misc discounts, or 0 when
                                                // there are none. For example, 10 and 30 give 20.
                                                double miscDiscount = miscDiscountList.Count > 0 ? miscDiscountSum / miscDiscountList.Count : 0.0;
                                                // What DesignTabTotal has left after the parts is
                                                // what the misc lines should add up to. != compares
                                                // the doubles exactly, and a mismatch only sounds a
                                                // beep: nothing is changed and building goes on.
                                                expectedMiscPrice = DesignTabTotal - structureTotalPrice;

                                                if (miscAdjustedPrice != expectedMiscPrice)
                                                    Console.Beep();

                                                // Example: misc lines worth 200 at a mean discount
                                                // of 25 give 200 × 75 / 100 = 150.
                                                discountedTotal = miscAdjustedPrice * (100.00 - miscDiscount) / 100.00;

                                                // The misc mean joins the part discounts only when
                                                // there were misc lines. A tab without them averages
                                                // its part discounts alone.
                                                if (miscDiscountList.Count > 0)
                                                {
                                                    discountList.Add(miscDiscount);
                                                    discountSum += miscDiscount;
                                                }
                                                structureTotalDiscounted += discountedTotal;

                                                // The structure line's discount is the plain mean of
                                                // every part discount plus the misc mean (when there are misc lines), each
                                                // counted once. For example, parts at 10 and 20 with
                                                // a misc mean of 30 give (10 + 20 + 30) / 3 = 20.
                                                double discountAmount = discountList.Count() > 0 ? discountSum / discountList.Count() : 0.0;

                                                double pipBoxPrice = UI.DesignTabFunctions.GetPIPBoxPricing(designTab, PriceAdjustment); //The price of PIP Boxes needs to be subtracted from structures


                                                // One line stands for the whole tab, with quantity
                                                // 1, and its parts appear only through
                                                // ComponentsList. Example: DesignTabTotal 10000 with
                                                // 400 of boxes gives BasePrice and UnitPrice 9600.
                                                // Discount is the mean above rounded to two places,
                                                // for example 12.3456 becomes 12.35.
                                                var StructureDetail = new Data_Structures.OrderDetail
                                                {
                                                    SortOrder = lineNum,
                                                    Description = string.Format("Custom {0} Play System", designTab.KCD_Data.SystemType),
                                                    ProductType = designTab.KCD_Data.ProductType,
                                                    BasePrice = DesignTabTotal - pipBoxPrice,
                                                    UnitPrice = DesignTabTotal - pipBoxPrice,
                                                    Discount = Math.Round(discountAmount, 2),
                                                    Qty = 1,
                                                    Notes = designTab.KCD_Data.StructureNumber,
                                                    ComponentsList = componentsList
                                                };
                                                // Only the first entry of PricingOverrides is used,
                                                // and any later entries are ignored.
                                                if (designTab.PricingOverrides.Count > 0)
                                                {
                                                    StructureDetail.PriceOverride = designTab.PricingOverrides[0].Override;
                                                    StructureDetail.OverrideDescription = designTab.PricingOverrides[0].Description;
                                                }

                                                // Only these five system types get a ProductNum and
                                                // Filename, each "PR-" followed by the type. Any
                                                // other SystemType leaves both unset on this line.
                                                switch (designTab.KCD_Data.SystemType)
                                                {
                                                    case "R5":
                                                        StructureDetail.ProductNum = "PR-R5";
                                                        StructureDetail.Filename = StructureDetail.ProductNum;
                                                        break;
                                                    case "R35":
                                                        StructureDetail.ProductNum = "PR-R35";
                                                        StructureDetail.Filename = StructureDetail.ProductNum;
                                                        break;
                                                    case "RH5":
                                                        StructureDetail.ProductNum = "PR-RH5";
                                                        StructureDetail.Filename = StructureDetail.ProductNum;
                                                        break;
                                                    case "RH3":
                                                        StructureDetail.ProductNum = "PR-RH3";
                                                        StructureDetail.Filename = StructureDetail.ProductNum;
                                                        break;
                                                    case "RV5":
                                                        StructureDetail.ProductNum = "PR-RV5";
                                                        StructureDetail.Filename = StructureDetail.ProductNum;
                                                        break;
                                                }

                                                // Example: SystemType "R5" with StructureNumber "12"
                                                // gives "R5 Custom Play System - 12". With an empty
                                                // StructureNumber the suffix is left off.
                                                StructureDetail.ProductDesc = string.Format("{0} {1}", designTab.KCD_Data.SystemType, string.Format("Custom Play System"));
                                                if (designTab.KCD_Data.StructureNumber != string.Empty)
                                                {
                                                    StructureDetail.ProductDesc += string.Format(" - {0}", StructureDetail.Notes);
                                                }

                                                // structureTotal takes designTab.Price less the box
                                                // price, not DesignTabTotal.
                                                structureTotal += designTab.Price - pipBoxPrice;

                                                OrderLineItems.Add(lineNum.ToString(), StructureDetail);
                                                lineNum++;
                                            }
                                            else
                                            {
                                                // Upcharges from all non-structure tabs are summed
                                                // here and become one line, added after every tab.
                                                MetaluxeUpcharge += designTab.PowdercoatFinishUpcharge;

                                                double DesignTabTotal = designTab.Price;

                                                // Here the misc OrderDetails do become lines of
                                                // their own, added after this tab's component lines.
                                                var MiscPricingComps = UI.DesignTabFunctions.GetMiscPricingComponents(designTab, DesignTabTotal, false);
                                                List<Data_Structures.OrderDetail> MiscPricingOrderDetails = MiscPricingComps.Item1;

                                                // Components are merged by file name. The first one
                                                // seen keeps the count by having its QtyOverride
                                                // raised for each later copy, and that changes the
                                                // component object itself. The raised counts are
                                                // taken back once the tab's lines are built.
                                                Dictionary<string, Data_Structures.Component2D> Unique2DComponents = new Dictionary<string, Data_Structures.Component2D>();
                                                // Records how far each first component's QtyOverride
                                                // was raised, so the raise can be taken back exactly
                                                // once the lines are built.
                                                Dictionary<string, int> AddedQty = new Dictionary<string, int>();
                                                foreach (var childItem in designTab.DesignPanel.Children)
                                                {
                                                    if (childItem is Data_Structures.Component2D)
                                                    {
                                                        Data_Structures.Component2D comp = childItem as Data_Structures.Component2D;
                                                        if (!Unique2DComponents.ContainsKey(comp.FileName))
                                                        {
                                                            Unique2DComponents.Add(comp.FileName, comp);
                                                        }
                                                        else if (Unique2DComponents.ContainsKey(comp.FileName))
                                                        {
                                                            // Example: three components with file A and
                                                            // QtyOverride 0, 0 and 2 leave the first with
                                                            // QtyOverride 2 and AddedQty[A] = 2, so the line's
                                                            // Qty is 3. The third copy's own QtyOverride of 2 is
                                                            // not counted.
                                                            Unique2DComponents[comp.FileName].QtyOverride++;
                                                            AddedQty[comp.FileName] = (AddedQty.ContainsKey(comp.FileName) ? AddedQty[comp.FileName] : 0) + 1;
                                                        }
                                                    }
                                                }

                                                foreach (var comp in Unique2DComponents.Values)
                                                {
                                                    // Each merged component is looked up as a 3D
                                                    // component by ID. The size of its prefix list
                                                    // decides which branch it takes and which total
                                                    // receives its price.
                                                    Data_Structures.Component3D Comp3D = UI.DesignTabFunctions.GetComponent3DFromID(designTab, comp.ID);
                                                    // A component with no prefixes becomes a plain
                                                    // product line, and its total goes to productTotal.
                                                    if (UI.DesignTabFunctions.GetPrefixListForComponent(Comp3D).Count == 0)
                                                    {
                                                        double unitPrice = UI.DesignTabFunctions.GetPriceForPart(designTab, comp) * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                        var ProductDetail = new Data_Structures.OrderDetail
                                                        {
                                                            SortOrder = lineNum,
                                                            ProductNum = comp.PartNumber,
                                                            ProductType = designTab.KCD_Data.ProductType,
                                                            Description = string.Format("{0}", comp.ComponentName),
                                                            Filename = comp.FileName,
                                                            BasePrice = unitPrice,
                                                            UnitPrice = unitPrice,
                                                            Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, comp, designTab),
                                                            Qty = comp.QtyOverride + 1,
                                                            Notes = designTab.KCD_Data.StructureNumber,
                                                            ComponentsList = new List<string>() { string.Format("{0}|{1}|{2}", comp.FileName, comp.PartNumber, comp.QtyOverride + 1) }
                                                        };
                                                        if (designTab.PricingOverrides.Count > 0)
                                                        {
                                                            ProductDetail.PriceOverride = designTab.PricingOverrides[0].Override;
                                                            ProductDetail.OverrideDescription = designTab.PricingOverrides[0].Description;
                                                        }

                                                        OrderLineItems.Add(lineNum.ToString(), ProductDetail);
                                                        lineNum++;

                                                        // Qty times the unit price; for example, Qty 3 at 40
                                                        // adds 120.
                                                        productTotal += (comp.QtyOverride + 1) * unitPrice;

                                                        // NEPIPBOX Logic
                                                        if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp.FileName) && comp.NEPIPBOX4))
                                                        {
                                                            // One box set is added per merged line, with Qty 1
                                                            // whatever the merged quantity, and only the first
                                                            // copy's flag is tested. These lines set no
                                                            // SortOrder, so only their key carries the line
                                                            // number. The box price goes to PCMTotal.
                                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box4") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                            var additionalProduct = new Data_Structures.OrderDetail
                                                            {
                                                                ProductNum = "NE-PIP-BOX-4",
                                                                ProductType = designTab.KCD_Data.ProductType,
                                                                Description = "Set of 4 PIP Boxes",
                                                                Filename = "",
                                                                BasePrice = pipBoxPrice,
                                                                UnitPrice = pipBoxPrice,
                                                                Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, "", "NE-PIP-Box4"),
                                                                Qty = 1,
                                                                Notes = designTab.KCD_Data.StructureNumber
                                                            };
                                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                                            lineNum++;
                                                            PCMTotal += pipBoxPrice;
                                                        }
                                                        else if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp.FileName) && comp.NEPIPBOX6))
                                                        {
                                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box6") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                            var additionalProduct = new Data_Structures.OrderDetail
                                                            {
                                                                ProductNum = "NE-PIP-BOX-6",
                                                                ProductType = designTab.KCD_Data.ProductType,
                                                                Description = "Set of 6 PIP Boxes",
                                                                Filename = "",
                                                                BasePrice = pipBoxPrice,
                                                                UnitPrice = pipBoxPrice,
                                                                Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, "", "NE-PIP-Box6"),
                                                                Qty = 1,
                                                                Notes = designTab.KCD_Data.StructureNumber
                                                            };
                                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                                            lineNum++;
                                                            PCMTotal += pipBoxPrice;
                                                        }
                                                    }
                                                    else if (comp.PartNumber.Substring(0, 2) == "S-" || UI.DesignTabFunctions.GetPrefixListForComponent(Comp3D).Count > 0)
                                                    {
                                                        double unitPrice = UI.DesignTabFunctions.GetPriceForPart(designTab, comp) * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                        var ProductDetail = new Data_Structures.OrderDetail
                                                        {
                                                            SortOrder = lineNum,
                                                            ProductNum = comp.PartNumber,
                                                            ProductType = designTab.KCD_Data.ProductType,
                                                            Description = string.Format("{0}", comp.ComponentName),
                                                            Filename = comp.FileName,
                                                            BasePrice = unitPrice,
                                                            UnitPrice = unitPrice,
                                                            Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, comp, designTab),
                                                            Qty = comp.QtyOverride + 1,
                                                            Notes = designTab.KCD_Data.StructureNumber,
                                                            ComponentsList = new List<string>() { string.Format("{0}|{1}|{2}", comp.FileName, comp.PartNumber, comp.QtyOverride + 1) }
                                                        };
                                                        if (designTab.PricingOverrides.Count > 0)
                                                        {
                                                            ProductDetail.PriceOverride = designTab.PricingOverrides[0].Override;
                                                            ProductDetail.OverrideDescription = designTab.PricingOverrides[0].Description;
                                                        }

                                                        OrderLineItems.Add(lineNum.ToString(), ProductDetail);
                                                        lineNum++;

                                                        // Same kind of line as above, but its total goes to
                                                        // PCMTotal instead of productTotal. Both are summed
                                                        // into RetailSubtotal, so the split does not change
                                                        // that total.
                                                        PCMTotal += (comp.QtyOverride + 1) * unitPrice;

                                                        // NEPIPBOX Logic
                                                        if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp.FileName) && comp.NEPIPBOX4))
                                                        {
                                                            // Box sets in this branch follow the same rules as
                                                            // in the plain branch: one set per merged line, Qty
                                                            // 1, price added to PCMTotal.
                                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box4") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                            var additionalProduct = new Data_Structures.OrderDetail
                                                            {
                                                                ProductNum = "NE-PIP-BOX-4",
                                                                ProductType = designTab.KCD_Data.ProductType,
                                                                Description = "Set of 4 PIP Boxes",
                                                                Filename = "",
                                                                BasePrice = pipBoxPrice,
                                                                UnitPrice = pipBoxPrice,
                                                                Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, "", "NE-PIP-Box4"),
                                                                Qty = 1,
                                                                Notes = designTab.KCD_Data.StructureNumber
                                                            };
                                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                                            lineNum++;
                                                            PCMTotal += pipBoxPrice;
                                                        }
                                                        else if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp.FileName) && comp.NEPIPBOX6))
                                                        {
                                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box6") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                                            var additionalProduct = new Data_Structures.OrderDetail
                                                            {
                                                                ProductNum = "NE-PIP-BOX-6",
                                                                ProductType = designTab.KCD_Data.ProductType,
                                                                Description = "Set of 6 PIP Boxes",
                                                                Filename = "",
                                                                BasePrice = pipBoxPrice,
                                                                UnitPrice = pipBoxPrice,
                                                                Discount = UI.DesignTabFunctions.GetDiscountForPart(designTab.KCD_Data.ProductType, "", "NE-PIP-Box6"),
                                                                Qty = 1,
                                                                Notes = designTab.KCD_Data.StructureNumber
                                                            };
                                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                                            lineNum++;
                                                            PCMTotal += pipBoxPrice;
                                                        }
                                                    }
                                                }

                                                // Lowers each raised QtyOverride by the recorded
                                                // amount, so the components in DesignPanel keep
                                                // their own counts after pricing. In the earlier
                                                // example the count goes back from 2 to 0.
                                                foreach (var added in AddedQty)
                                                    Unique2DComponents[added.Key].QtyOverride -= added.Value;

                                                foreach (Data_Structures.OrderDetail od in MiscPricingOrderDetails)
                                                {
                                                    // Null misc entries are skipped. The rest get the
                                                    // current line number as their SortOrder and their
                                                    // key.
                                                    if (od != null)
                                                    {
                                                        od.SortOrder = lineNum;
                                                        OrderLineItems.Add(lineNum.ToString(), od);
                                                        lineNum++;
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }

                                //Add Any PCM boxes that aren't associated with a component yet
                                if (AdditionalComponents2D.Count > 0)
                                {
                                    // Takes the box components from all structure tabs in the
                                    // order they were met. Each becomes one set line with product
                                    // type "Site_Furnishings", no Notes and no SortOrder, after
                                    // every tab's lines.
                                    foreach (Data_Structures.Component2D comp in AdditionalComponents2D)
                                    {
                                        if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX4.Contains(comp.FileName) && comp.NEPIPBOX4))
                                        {
                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box4") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                            var additionalProduct = new Data_Structures.OrderDetail
                                            {
                                                ProductNum = "NE-PIP-BOX-4",
                                                ProductType = "Site_Furnishings",
                                                Description = "Set of 4 PIP Boxes",
                                                Filename = "",
                                                BasePrice = pipBoxPrice,
                                                UnitPrice = pipBoxPrice,
                                                Discount = UI.DesignTabFunctions.GetDiscountForPart("Site_Furnishings", "", "NE-PIP-Box4"),
                                                Qty = 1
                                            };
                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                            lineNum++;
                                            PCMTotal += pipBoxPrice;
                                        }
                                        else if ((Data_Structures.ComponentDataDictionary.Instance.NEPIPBOX6.Contains(comp.FileName) && comp.NEPIPBOX6))
                                        {
                                            double pipBoxPrice = UI.DesignTabFunctions.GetPriceForPart("NE-PIP-Box6") * dist.PriceAdjustment; // Price is already adjusted when updating LB Pricing
                                            var additionalProduct = new Data_Structures.OrderDetail
                                            {
                                                ProductNum = "NE-PIP-BOX-6",
                                                ProductType = "Site_Furnishings",
                                                Description = "Set of 6 PIP Boxes",
                                                Filename = "",
                                                BasePrice = pipBoxPrice,
                                                UnitPrice = pipBoxPrice,
                                                Discount = UI.DesignTabFunctions.GetDiscountForPart("Site_Furnishings", "", "NE-PIP-Box6"),
                                                Qty = 1
                                            };
                                            OrderLineItems.Add(lineNum.ToString(), additionalProduct);
                                            lineNum++;
                                            PCMTotal += pipBoxPrice;
                                        }
                                    }
                                }

                                // A zero sum adds no line. The upcharge line has no discount, and
                                // its amount goes to productTotal.
                                if (MetaluxeUpcharge != 0)
                                {
                                    var UpchargeOD = new Data_Structures.OrderDetail
                                    {
                                        SortOrder = lineNum,
                                        ProductNum = "Metaluxe",
                                        Description = string.Format("{0}", "Metaluxe Upcharge"),
                                        Filename = string.Empty,
                                        BasePrice = MetaluxeUpcharge,
                                        UnitPrice = MetaluxeUpcharge,
                                        Discount = 0,
                                        Qty = 1,
                                        Notes = string.Empty
                                    };
                                    OrderLineItems.Add(lineNum.ToString(), UpchargeOD);
                                    lineNum++;
                                    productTotal += MetaluxeUpcharge;
                                }


                            }), System.Windows.Threading.DispatcherPriority.Background);

                            // Runs after Invoke has returned, so OrderLineItems and the three
                            // totals are complete.
                            order.ProjectType = Data_Structures.ProjectProperties.Instance.ProjectType;
                            order.OrderDetails = OrderLineItems;
                            order.ShippingEstimate = shippingQuoteEstimate;
                            // Example: structures 9600, products 1200 and PCM 400 give a
                            // RetailSubtotal of 11200. With shipping at 0, RetailQuoteTotal is the
                            // same.
                            order.RetailSubtotal = structureTotal + productTotal + PCMTotal;
                            order.RetailQuoteTotal = order.RetailSubtotal + order.ShippingEstimate;

                            double DiscountedTotal = 0.00;
                            foreach (var OD in order.OrderDetails)
                            {
                                // Every line counts: UnitPrice less its percent Discount, times
                                // Qty; PriceOverride is not read here. Example: 200 at a discount
                                // of 15 for Qty 3 gives 200 × 0.85 × 3 = 510.
                                DiscountedTotal += (OD.Value.UnitPrice * ((100 - OD.Value.Discount) / 100)) * OD.Value.Qty;
                            }

                            order.DiscountedSubtotal = DiscountedTotal;
                            order.CostQuoteTotal = order.DiscountedSubtotal + order.ShippingEstimate;

                            // Both bounds passed are eight-digit numbers; how the number is drawn
                            // between them is up to GenerateQuoteNumber.
                            order.QuoteNumber = GenerateQuoteNumber(10000000, 99999999);

                            //Reload the BOMs to ensure Distributor order pricing is up-to-date.
                            Utilities.Output.Instance.CreateBOMDocumentForDisplay(this, tabControl.Items, PriceAdjustment, false, false);

                            // The two true flags mark this built-from-KCD path. The scratch paths
                            // pass false, false and false, true.
                            UI.Exports.DesignQuoteSystem dqs = new UI.Exports.DesignQuoteSystem(this, order, true, true);
                            dqs.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            // The message goes to the console and to an error box. The closing
                            // checks below then show nothing, since the try only runs with no
                            // empty tab and no unlocked structure.
                            Console.WriteLine(ex.Message);
                            MessageBox.Show(ex.Message, "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                    }
                    // These checks run whether or not a quote was built. Empty tabs with all
                    // structures locked give the short message. Empty tabs with unlocked
                    // structures give the longer one with the list. Unlocked structures alone give
                    // the list message.
                    if (HasEmptyDesignTabs && UnlockedStructuresList == string.Empty)
                    {
                        MessageBox.Show("One or more DesignTabs is empty.", "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else if (HasEmptyDesignTabs && UnlockedStructuresList != string.Empty)
                    {
                        MessageBox.Show(string.Format("One or more DesignTabs is empty and one or more of the Structure DesignTabs in this KCD are unlocked." +
                            "\n\nThe following Structure DesignTabs are unlocked:\n\n{0}", UnlockedStructuresList), "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else if (!HasEmptyDesignTabs && UnlockedStructuresList != string.Empty)
                    {
                        MessageBox.Show(string.Format("You cannot create a quote for a KCD which contains unlocked Structure DesignTabs." +
                            "\n\nThe following Structure DesignTabs are unlocked:\n\n{0}", UnlockedStructuresList), "Cannot Create Quote", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    // Reached when no color is missing and the KCD has no design tabs. Unlike the
                    // first path, no wait border is shown and no dispatcher call is made.
                    order = CreateNewQuoteFromScratch(order);

                    UI.Exports.DesignQuoteSystem dqs = new UI.Exports.DesignQuoteSystem(this, order, false, true);
                    dqs.ShowDialog();
                }
            }
        }
    }
}
