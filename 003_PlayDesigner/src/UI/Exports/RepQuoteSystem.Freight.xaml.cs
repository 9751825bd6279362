/*
 * Works out a shipping estimate for the current quote and builds the PDF price quotation for an
 * order. CalculateFreight2 walks the quote's line-item rows, reads each row's order detail, and
 * collects several running figures: flat freight, plus/minus freight, terrain fees, mounds freight
 * and mounds price. It then asks FreightQuote for a price on the retail total and combines these
 * figures into _CurrentOrder.ShippingEstimate, ShippingEstimateTb and ShipEstBtn's tooltip.
 * CreateQuoteDocument adds the material surcharge into the order totals only while the PDF is
 * built, saved and opened, and takes it back out afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using HelixToolkit.Wpf;
using StringHelper;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for RepQuoteSystem.xaml
    /// </summary>
    public partial class RepQuoteSystem : Window
    {
        /// <summary>
        /// Computes the estimate, or with clear set, zeroes it. Nothing is written to the order,
        /// text box or tooltip on the clear path unless updateFreight is true.
        /// </summary>
        private void CalculateFreight2(bool updateFreight, bool clear)
        {
            if (!clear)
            {
                // The surcharge defaults to the amount already stored on the order.
                double SC = _CurrentOrder.SurchargeAmount;

                // A missing surcharge is computed from the quote details and stored on the order,
                // so later calls reuse it instead of recomputing.
                if (_CurrentOrder.SurchargeAmount == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                {
                    SC = GetSurchargeFromQuoteDetails(_CurrentOrder);
                    _CurrentOrder.SurchargeAmount = SC;
                }
                else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                {
                    SC = 0;
                }

                // The retail basis removes the current shipping estimate and adds the surcharge.
                // For example, a 10,000 total, a 500 estimate and a 200 surcharge give 9,700.
                double rt = _CurrentOrder.RetailQuoteTotal - _CurrentOrder.ShippingEstimate + SC;
                // plusFreight sums the "+" and "-" freight overrides of components. freightTotal
                // sums flat freight overrides and each detail's freight times quantity.
                // terrainFees, moundsFreight and moundsPrice are running totals that
                // FactorCustomFreight3 receives and returns.
                double plusFreight = 0;
                bool plusFreightBool = true;
                double moundsFreight = 0;
                double moundsPrice = 0;
                double moundsFreightTotal = 0;
                double freightTotal = 0;
                double terrainFees = 0;
                string rep = string.Empty;
                string acct = string.Empty;
                string state = string.Empty;
                bool hasMounds = false;
                string returnAmount;
                string returnGroup;
                string returnString;

                // Only rows that are StackPanels qualify. Each row's last child must be a
                // StackPanel whose sixth child is a Button, and that Button's Tag must be a
                // two-item list holding the OrderDetail at index 1. Rows of any other shape are
                // skipped.
                foreach (var v in QuoteLineItemStack.Children)
                {
                    StackPanel sp = v as StackPanel;
                    if (sp != null)
                    {
                        if (sp.Children.Count > 0)
                        {
                            StackPanel sp2 = sp.Children[sp.Children.Count - 1] as StackPanel;
                            if (sp2 != null)
                            {
                                if (sp2.Children.Count>0 && sp2.Children[5] is Button && (sp2.Children[5] as Button).Tag is List<object>)
                                {
                                    StackPanel sp3 = sp.Children[sp.Children.Count - 1] as StackPanel;
                                    if (sp3.Children.Count == 6 && sp3.Children[5] is Button)
                                    {
                                        Button btn = sp3.Children[5] as Button;
                                        if (btn.Tag is List<object> && (btn.Tag as List<Object>).Count == 2)
                                        {
                                            OrderDetail orderDetail = (btn.Tag as List<Object>)[1] as OrderDetail;
                                            // A product with its own pricing entry is folded into
                                            // the running terrain, mounds and state figures.
                                            // Because moundsFreight is cumulative, hasMounds stays
                                            // true once any product has raised it above zero.
                                            if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(orderDetail.ProductNum))
                                            {
                                                PlayDesignerPricingExt pricing = _MainWindow.PlayDesignerPricingDictionary[orderDetail.ProductNum];
                                                (terrainFees, moundsFreight, moundsPrice, state) = DesignTabFunctions.FactorCustomFreight3(pricing, orderDetail.ProductNum, _CurrentOrder.Distributor.RepAbbrev, _CurrentOrder.Distributor.AccountNumber, _CurrentOrder.ShippingData.ShipState, terrainFees, moundsFreight, state, moundsPrice);
                                                if (moundsFreight > 0) hasMounds = true;
                                            }
                                            else if (orderDetail.ComponentsList.Count > 0)
                                            {
                                                // Components are "a|part|b" strings, and only
                                                // entries with exactly three fields are priced.
                                                // Every part number reached here is expected to be
                                                // in the pricing dictionary, because the indexer
                                                // throws for a missing key.
                                                foreach (var comp in orderDetail.ComponentsList)
                                                {
                                                    string[] parts = comp.Split('|');
                                                    if (parts.Count() == 3)
                                                    {
                                                        string PartNumber = parts[1];
                                                        PlayDesignerPricingExt pricing = _MainWindow.PlayDesignerPricingDictionary[PartNumber];
                                                        // An empty or "0" override adds nothing. A "+" value
                                                        // adds to plusFreight and a "-" value subtracts from
                                                        // it. A plain number adds to freightTotal and also
                                                        // adds the part's price to moundsPrice. For example,
                                                        // "+25" adds 25, "-10" takes 10 away, and "40" adds
                                                        // 40 to the flat freight. These amounts are not
                                                        // multiplied by quantity, and text that does not
                                                        // parse counts as 0.
                                                        if (pricing.FreightOverride != string.Empty && pricing.FreightOverride != "0")
                                                        {
                                                            if (pricing.FreightOverride.Contains("+"))
                                                            {
                                                                double.TryParse(pricing.FreightOverride.Replace("+", ""), out double extraFreight);
                                                                plusFreight += extraFreight;
                                                            }
                                                            else if (pricing.FreightOverride.Contains("-"))
                                                            {
                                                                double.TryParse(pricing.FreightOverride.Replace("-", ""), out double extraFreight);
                                                                plusFreight -= extraFreight;
                                                            }
                                                            else
                                                            {
                                                                moundsPrice += pricing.Price;
                                                                double.TryParse(pricing.FreightOverride, out double extraFreight);
                                                                freightTotal += extraFreight;
                                                            }
                                                        }
                                                    }
                                                }
                                                // Each component that matches a mounds part number
                                                // is run through FactorCustomFreight3 using its
                                                // trimmed middle field. It marks the order as having
                                                // mounds whatever freight that call returns.
                                                List<string> foundStrings = Utilities.Utilities.FindStringsContainingFragments(orderDetail.ComponentsList, PDU.Instance.MoundsPartNumbers);
                                                foreach (var fs in foundStrings)
                                                {
                                                    string MoundsPartNum = fs.Split('|').ToList()[1].Trim();
                                                    PlayDesignerPricingExt MoundsPricing = _MainWindow.PlayDesignerPricingDictionary[MoundsPartNum];
                                                    string rep2 = _CurrentOrder.Distributor.RepAbbrev;
                                                    string acct2 = _CurrentOrder.Distributor.AccountNumber;
                                                    string state2 = _CurrentOrder.ShippingData.ShipState;
                                                    (terrainFees, moundsFreight, moundsPrice, state) = DesignTabFunctions.FactorCustomFreight3(MoundsPricing, MoundsPartNum, rep2, acct2, state2, terrainFees, moundsFreight, state, moundsPrice);
                                                    hasMounds = true;
                                                }
                                            }
                                            // Per-detail freight is scaled by quantity; for
                                            // example, 15 × 4 adds 60 to freightTotal.
                                            if (orderDetail.Freight != 0)
                                            {
                                                freightTotal += (orderDetail.Freight * orderDetail.Qty);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The ship state now comes from the text box and replaces any state returned by
                // FactorCustomFreight3. Because the account is cleared, the test at 156 depends on
                // the rep abbreviation being present.
                rep = _CurrentOrder.Distributor.RepAbbrev;
                acct = string.Empty;
                state = ShipToStateTb.Text.Trim();
                returnGroup = string.Empty;
                // No quote is requested for Hawaii, and mounds freight is not applied there
                // either.
                if (state == "HI")
                {
                    _CurrentOrder.ShippingEstimate = 0;
                    ShippingEstimateTb.Text = $"$0.00";
                    ShipEstBtn.ToolTip = string.Format("Unable to auto-calc freight for shipments to Hawaii");
                }
                else
                {
                    // Mounds freight is converted only when it is positive. A negative converted
                    // total later leads to the manual "Call" branch.
                    if (moundsFreight > 0)
                    {
                        moundsFreightTotal = FreightQuote.Instance.CalculateMoundsFreight(moundsFreight, 0, rep, acct, state);
                    }

                    // Retail totals above 99999 are not quoted automatically.
                    if (rt > 99999)
                    {
                        CurrentOrder.ShippingEstimate = 0;
                        ShippingEstimateTb.Text = $"Call";
                    }
                    else if (rt > 0 && (rep != string.Empty || acct != string.Empty) && state != string.Empty)
                    {
                        // The quote is based on the retail total minus the mounds and
                        // override-priced part prices. For example, 9,700 − 1,200 quotes on 8,500,
                        // with the flat freight passed along.
                        FreightQuote fq = new(_MainWindow, rt - moundsPrice, freightTotal, rep, acct, state);

                        bool goodFQ = false;
                        // A quote amount of "Call", empty or "$0.00" counts as no usable quote and
                        // drops to the "Call" branch at 264.
                        if (fq.Amount != "Call" && fq.Amount != string.Empty && fq.Amount != "$0.00")
                        {
                            fq.PlusFreight = Numbers.ConvertToCurrencyText(plusFreight);
                            double FQ = Numbers.GetDoubleFromCurrency(fq.Amount);

                            // This test holds whenever the parsed quote amount is nonzero,
                            // whatever the terrain fees are.
                            if ((FQ != 0 && terrainFees != 0 && (FQ != terrainFees || FQ == terrainFees) || FQ != 0 && terrainFees == 0))
                                goodFQ = true;
                        }
                        if (goodFQ)
                        {
                            string returnPrice = string.Empty;
                            // A plain numeric result is used as it is, and a result containing "$"
                            // has its "$" and commas removed. For example, "$1,250.00" becomes
                            // "1250.00". Anything else becomes empty and then "Call".
                            returnPrice = fq.Result.Contains("$") == false && fq.Result.Contains("Call") == false && fq.Result != string.Empty ? fq.Result : fq.Result.Contains("$") ? fq.Result.Replace("$", "").Trim().Replace(",", "").Trim() : "";
                            if (returnPrice == string.Empty) returnPrice = "Call";
                            // The tooltip is built only when the quote has a group and a numeric
                            // price.
                            if (fq.Group != string.Empty && returnPrice != string.Empty && returnPrice != "Call")
                            {
                                returnAmount = fq.Amount.Contains("$") == false && fq.Amount.Contains("---") == false ? Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;
                                returnAmount += Numbers.GetDoubleFromCurrency(fq.PlusFreight).ToString();
                                // plusFreight is re-read from its currency text, so the amount
                                // used at 256 is the formatted value.
                                plusFreight = Numbers.GetDoubleFromCurrency(fq.PlusFreight);
                                double returnDouble = Numbers.GetDoubleFromCurrency(returnPrice);
                                returnPrice = Numbers.ConvertToCurrencyText(returnDouble);
                                // Six tooltip variants are chosen by three tests: whether terrain
                                // fees are zero, whether mounds are present, and whether plus
                                // freight is zero. With terrain fees, the displayed total adds
                                // them to the quote price.
                                if (terrainFees == 0)
                                {
                                    if (plusFreight == 0)
                                    {
                                        string rtString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                        string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                        // The breakdown tooltips are built only for the QUAVIVAN
                                        // user class. Other users keep whatever tooltip the button
                                        // already has.
                                        if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                            ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4}] > {5}", rtString, moundsPrice, subString, fq.Group, returnPrice, Numbers.ConvertToCurrencyText(returnDouble));
                                    }
                                    else
                                    {
                                        string rtString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                        string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                        if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                            ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4}] +Freight({5}) > {6}", rtString, moundsPrice, subString, fq.Group, returnPrice, fq.PlusFreight, Numbers.ConvertToCurrencyText(returnDouble));
                                    }
                                }
                                else
                                {
                                    // With mounds, the tooltip shows the full retail basis rt
                                    // rather than the quote's retail total.
                                    if (hasMounds)
                                    {
                                        if (plusFreight == 0)
                                        {
                                            string rtString = Numbers.ConvertToCurrencyText(rt);
                                            string fqString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                            string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4} + {5}] > {6}", rtString, moundsPrice, fqString,
                                                    fq.Group, returnPrice, terrainFees, Numbers.ConvertToCurrencyText((returnDouble + Convert.ToDouble(terrainFees))));
                                        }
                                        else
                                        {
                                            string rtString = Numbers.ConvertToCurrencyText(rt);
                                            string fqString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                            string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4}] + {5} +Freight({6}) > {7}", rtString, moundsPrice, fqString,
                                                    fq.Group, returnPrice, terrainFees, fq.PlusFreight, Numbers.ConvertToCurrencyText((returnDouble + Convert.ToDouble(terrainFees))));
                                        }
                                    }
                                    else
                                    {
                                        // Without mounds, the terrain-fee tooltips use the quote's
                                        // retail total as their starting figure.
                                        if (plusFreight == 0)
                                        {
                                            string rtString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                            string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4} + {5}] > {6}", rtString, moundsPrice, subString,
                                                    fq.Group, returnPrice, terrainFees, Numbers.ConvertToCurrencyText((returnDouble + Convert.ToDouble(terrainFees))));
                                        }
                                        else
                                        {
                                            string rtString = Numbers.ConvertToCurrencyText(fq.RetailTotal);
                                            string subString = Numbers.ConvertToCurrencyText(fq.RetailTotal - moundsPrice);
                                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total: {0} - {1} = {2}\n{3}[{4} + {5} +Freight({6}] > {7}", rtString, moundsPrice, subString,
                                                    fq.Group, returnPrice, terrainFees, fq.PlusFreight, Numbers.ConvertToCurrencyText((returnDouble + Convert.ToDouble(terrainFees))));
                                        }
                                    }
                                }
                            }

                            // Turning "Call" into "0" lets the parse at 253 yield zero.
                            if (returnPrice == "Call")
                            {
                                returnPrice = "0";
                            }

                            if (updateFreight)
                            {
                                double retFreight = Numbers.GetDoubleFromCurrency(returnPrice);
                                double mterFreight = Convert.ToDouble(terrainFees);

                                // The estimate is the quote price plus terrain fees, plus freight
                                // and flat freight. For example, 1,250 + 300 + 15 + 60 = 1,625.
                                _CurrentOrder.ShippingEstimate = retFreight + mterFreight + plusFreight;
                                if (plusFreightBool) _CurrentOrder.ShippingEstimate += freightTotal;
                                fq.Amount = Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                                returnString = fq.Amount != string.Empty && fq.Amount.Contains("$") == false && fq.Amount.Contains("---") == false ? Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;

                                // An estimate of zero is shown as "Call" rather than as a dollar
                                // amount.
                                ShippingEstimateTb.Text = _CurrentOrder.ShippingEstimate != 0 ? Numbers.ConvertToCurrencyText(Convert.ToDouble(_CurrentOrder.ShippingEstimate)) : $"Call";
                            }
                        }
                        else
                        {
                            // Without a usable quote, the estimate is zeroed here. The mounds
                            // fallback below may still fill it in.
                            _CurrentOrder.ShippingEstimate = 0;
                            ShippingEstimateTb.Text = $"Call";
                        }

                        // When no quote price was set, mounds orders fall back to terrain fees
                        // plus converted mounds freight; for example, 300 + 450 = 750.
                        if (hasMounds && _CurrentOrder.ShippingEstimate == 0 && moundsFreightTotal > 0)
                        {
                            _CurrentOrder.ShippingEstimate = terrainFees + moundsFreightTotal;
                            ShippingEstimateTb.Text = Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                            {
                                string rtString = Numbers.ConvertToCurrencyText(rt);
                                string subString = Numbers.ConvertToCurrencyText(rt - moundsPrice);
                                string priceString = Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainFees));
                                string freightString = Numbers.ConvertToCurrencyText(Convert.ToDouble(moundsFreightTotal));
                                string totalString = Numbers.ConvertToCurrencyText(Convert.ToDouble(_CurrentOrder.ShippingEstimate));
                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total:\n{0} - {1} = {2} ({3})\nTerrain Effects = {4} ({5})\n{6}[{7} + {8}] > {9}", rtString, Numbers.ConvertToCurrencyText(moundsPrice), subString, priceString,
                                    Numbers.ConvertToCurrencyText(Convert.ToDouble(moundsFreight)),
                                    freightString,
                                    fq.Group, priceString, freightString, totalString);
                            }
                        }
                        else
                        if (hasMounds && _CurrentOrder.ShippingEstimate > 0 && moundsFreightTotal > 0)
                        {
                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                            {
                                string rtString = Numbers.ConvertToCurrencyText(rt);
                                string subString = Numbers.ConvertToCurrencyText(rt - moundsPrice);
                                string priceString = Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainFees));
                                string freightString = Numbers.ConvertToCurrencyText(Convert.ToDouble(moundsFreightTotal));
                                ShipEstBtn.ToolTip = string.Format("Shipping estimate based on the retail total:\n{0} - {1} = {2} ({3})\nTerrain Effects = {4} ({5})\n{6}[{7} + {8}] > {9}", rtString, Numbers.ConvertToCurrencyText(moundsPrice), subString, Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainFees + _CurrentOrder.ShippingEstimate)),
                                    Numbers.ConvertToCurrencyText(Convert.ToDouble(moundsFreight)),
                                    freightString,
                                    fq.Group, Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainFees + _CurrentOrder.ShippingEstimate)), freightString, Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainFees + _CurrentOrder.ShippingEstimate + moundsFreightTotal)));
                            }
                            _CurrentOrder.ShippingEstimate = (_CurrentOrder.ShippingEstimate + moundsFreightTotal);
                            ShippingEstimateTb.Text = Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                        }
                        else
                        if (hasMounds && _CurrentOrder.ShippingEstimate > 0 && moundsFreightTotal < 0)
                        {
                            _CurrentOrder.ShippingEstimate = 0;
                            ShippingEstimateTb.Text = $"Call";
                            ShipEstBtn.ToolTip = string.Format($"Call for Freight. (Mounds Freight = Manual)");
                        }
                    }
                    else
                    {
                        // This branch is reached when the basis is zero or negative, no rep or
                        // account is set, or the ship state is empty.
                        _CurrentOrder.ShippingEstimate = 0;
                        ShippingEstimateTb.Text = $"Call";
                    }
                }
            }
            else
            {
                if (updateFreight)
                {
                    _CurrentOrder.ShippingEstimate = 0;
                    ShippingEstimateTb.Text = $"$0.00";
                }
            }
        }

        private void ShipEstBtn_Click(object sender, RoutedEventArgs e)
        {
            CalculateFreight(true, false);
        }

        private void ClearShipEstBtn_Click(object sender, RoutedEventArgs e)
        {
            CalculateFreight(true, true);
        }

        private void RefreshLineItemsBtn_Click(object sender, RoutedEventArgs e)
        {
            PopulateQuoteLineItems(0.0,false);
        }

        /// <summary>
        /// Builds the price quotation PDF for the order, saves it to filename, and opens it through
        /// Process.Start. Page count comes from the line limits for the first page and for each
        /// additional page.
        /// </summary>
        public void CreateQuoteDocument(Order order, string filename, bool hasUnlockedStructures)
        {
            bool surchargeApplied = false;
            try
            {
                // The material surcharge is folded into the three totals only for rendering and
                // taken back out after the document opens, so the order object is left as it was.
                // If any step in between throws, the catch takes the surcharge back out of the
                // totals.
                if (order.MaterialSurcharge != 0)
                {
                    // For example, a 250 surcharge raises each total by 250, such as 10,000 to
                    // 10,250. The same 250 is subtracted again at 385 or in the catch.
                    order.CostQuoteTotal += order.MaterialSurcharge;
                    order.DiscountedSubtotal += order.MaterialSurcharge;
                    order.RetailSubtotal += order.MaterialSurcharge;
                    surchargeApplied = true;
                }

                // The total page count is passed to both page builders.
                int totalPages = GetTotalPagesForPQ(order, MaxLinesPerFirstPage, MaxLinesPerAdditionalPage);

                PdfDocument document = new PdfDocument();
                document.Info.Title = "Price Quotation";

                // Add a page to the document
                PdfPage firstPage = CreatePriceQuote_FirstPage(document, order, true, totalPages);

                // Additional pages are created only when the line count overflows the first page.
                if (totalPages > 1) // there is a second page to add
                {
                    List<PdfPage> secondPages = CreatePriceQuote_AdditionalPage(document, order, true, totalPages);
                }

                // Create an XFont for drawing text on the page
                XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
                // Create an XStringFormat object for positioning text
                XStringFormat format = new XStringFormat();
                format.Alignment = XStringAlignment.Center;
                format.LineAlignment = XLineAlignment.Far;
            
                // Save the PDF document to a file
                document.Save(filename);

                // The saved file is opened with Process.Start.
                Process.Start(filename);
                order.CostQuoteTotal -= order.MaterialSurcharge;
                order.DiscountedSubtotal -= order.MaterialSurcharge;
                order.RetailSubtotal -= order.MaterialSurcharge;
                // Clearing the flag before the SURCHARGE check means a failure there will not
                // subtract the surcharge a second time.
                surchargeApplied = false;

                // The order's details are checked by their last entry: when it is a SURCHARGE
                // line, the entry under the "SURCHARGE" key is removed. An empty OrderDetails
                // makes Last() throw, and the catch then reports the error.
                if (order.OrderDetails.Last().Value.ProductNum.ToUpper() == "SURCHARGE") order.OrderDetails.Remove("SURCHARGE");
            }
            catch (Exception ex)
            {
                // Any failure in building, saving or opening the quote is written to the
                // console and shown to the user.
                if (surchargeApplied)
                {
                    order.CostQuoteTotal -= order.MaterialSurcharge;
                    order.DiscountedSubtotal -= order.MaterialSurcharge;
                    order.RetailSubtotal -= order.MaterialSurcharge;
                }
                Console.WriteLine(ex.Message);
                MessageBox.Show(ex.Message);
            }
        }
    }
}
