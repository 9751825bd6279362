/*
 * Builds the WPF rows of a quote's line-item grid: one row per OrderDetail, plus one surcharge
 * row. Each row is a horizontal StackPanel of fixed-width Courier New text boxes, sized from the
 * window's column width members so every row lines up with the headers. CreateQuoteLineItem first
 * recomputes the item's surcharge and, once per item, takes a Structure item's price override out
 * of UnitPrice. It then derives the discounted unit price and extended amount from UnitPrice +
 * PriceOverride. Editable boxes and per-row buttons get event handlers and Tag lists that hold the
 * row, the OrderDetail and the sibling boxes they update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using HtmlAgilityPack;
using PlayDesigner.Data_Structures;
using static PlayDesigner.UI.Exports.RepQuoteSystem;

namespace PlayDesigner.UI.Exports
{
    /// <summary>
    /// Interaction logic for DesignQuoteSystem.xaml
    /// </summary>
    public partial class DesignQuoteSystem : Window
    {
        // OrderDetail items whose UnitPrice has already had the structure price override taken out.
        private readonly HashSet<OrderDetail> _OverrideAdjustedItems = new HashSet<OrderDetail>();

        #region Methods
        /// <summary>
        /// Builds the fixed "SURCHARGE" row. Its columns match a quote line item: quantity "1", the
        /// surcharge in both the list-price and extended-price columns, "---" in the discount
        /// columns and a collapsed weight column. In place of the row controls there is an empty
        /// grey panel. The row is also stored in _SurchargeLineItem, so the window keeps a
        /// reference to the last surcharge row built.
        /// </summary>
        private StackPanel CreateSurchargeLineItem(double surcharge)
        {
            // The same formatted text fills both the list-price and extended-price cells, because
            // the quantity is fixed at 1 and no discount applies.
            string surchargeString = StringHelper.Numbers.ConvertToCurrencyText(surcharge);

            // Create the surcharge line item
            StackPanel surchargeRow = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 0),
                Background = Brushes.White,
            };

            try
            {
                // Only this first cell has a left border of 1; every later cell uses a left border
                // of 0, so neighbouring cells share a single grey line.
                TextBox StrippedText2 = new TextBox()
                {
                    Width = PCNumWidth.Width,
                    Height = LineItemRowHeight,
                    Text = "SURCHARGE",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(StrippedText2);

                // The width comes from ProductDescriptionLbl, so the description column tracks the
                // header label's width.
                TextBox StrippedText1 = new TextBox()
                {
                    Width = ProductDescriptionLbl.Width,
                    Height = LineItemRowHeight,
                    Text = "Material price increase surcharge",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(StrippedText1);

                // Quantity has no padding, unlike the other cells, matching the quantity box on
                // item rows so the centred text sits the same way.
                TextBox qty = new TextBox()
                {
                    Width = QtyWidth,
                    Height = LineItemRowHeight,
                    Text = "1",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(qty);

                // List price is right-aligned like every money column, so currency amounts line up
                // by their last digit.
                TextBox listPrice = new TextBox()
                {
                    Width = ListPriceWidth,
                    Height = LineItemRowHeight,
                    Text = surchargeString,
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(listPrice);

                // "---" marks columns that do not apply to a surcharge: the discount percent here
                // and the discounted price in the next cell.
                TextBox detPercent = new TextBox()
                {
                    Width = DiscountPercentWidth,
                    Height = LineItemRowHeight,
                    Text = "---",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(detPercent);

                TextBox baseExtPrice = new TextBox()
                {
                    Width = DiscountPriceWidth,
                    Height = LineItemRowHeight,
                    Text = "---",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(baseExtPrice);

                // The extended price equals the surcharge itself, since quantity is 1 and there is
                // no discount.
                TextBox extPrice = new TextBox()
                {
                    Width = ExtPriceWidth,
                    Height = LineItemRowHeight,
                    Text = surchargeString,
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                surchargeRow.Children.Add(extPrice);

                TextBox extWeight = new TextBox()
                {
                    Width = ExtWeightWidth,
                    Height = LineItemRowHeight,
                    Text = "---",
                    FontFamily = new FontFamily("Courier New"),
                    FontWeight = FontWeights.Normal,
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                // Collapsed rather than Hidden, so the weight cell takes no layout space and the
                // grey panel that follows sits directly after the extended price.
                extWeight.Visibility = Visibility.Collapsed;
                surchargeRow.Children.Add(extWeight);

                // The 150 by 26 grey panel matches the size of the control panel on item rows, so
                // this row's right edge lines up with theirs even though it has no buttons.
                StackPanel stackPnl = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Background = Brushes.LightGray,
                    Height = 26,
                    Width = 150,
                };
                surchargeRow.Children.Add(stackPnl);

                // The surcharge row uses the same hover handlers as the item rows, so it reacts to
                // the mouse the same way.
                surchargeRow.MouseEnter += ItemsStack_MouseEnter;
                surchargeRow.MouseLeave += ItemsStack_MouseLeave;

                // This line is reached only if every step above succeeded; after an exception,
                // _SurchargeLineItem keeps its earlier value.
                _SurchargeLineItem = surchargeRow;

            }
            catch (Exception ex)
            {
                // Exceptions are written to the console and not rethrown, so the caller still gets
                // the row with whatever cells were added before the failure.
                Console.WriteLine(string.Format("{0}", ex.Message));
            }

            return surchargeRow;

        }

        /// <summary>
        /// Builds one editable quote row for lineItem and mutates it along the way: the surcharge
        /// fields are recomputed, and a Structure item's UnitPrice may be reduced once. The row's
        /// Tag holds the OrderDetail. The returned row contains, in column order: product number,
        /// description, quantity, list price, discount percent, discounted price, extended amount,
        /// and a panel with the optional checkbox, move arrows, a hidden position box, and restore,
        /// override and delete buttons.
        /// </summary>
        private StackPanel CreateQuoteLineItem(OrderDetail lineItem)
        {
            // These locals hold the item's surcharge values as they were on entry, before the
            // block below may overwrite them.
            double saveSurchargePercent = lineItem.SurchargePercent;
            double saveSurchargeAmount = lineItem.SurchargeAmount;

            // The surcharge is recomputed only when the quote-wide SurchargePercent setting is
            // positive; otherwise the item keeps its stored values. This block sits outside the
            // try, so a failed lookup or number conversion here reaches the caller.
            if (_InternalSettings.SurchargePercent > 0)
            {
                // Get the surcharge percentage
                if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(lineItem.ProductNum))
                {
                    // A percent found in the pricing dictionary for this ProductNum takes
                    // precedence. The amount is a percentage of BasePrice times Qty: BasePrice
                    // 500, Qty 2 and 3% give 1000 * 0.03 = 30.
                    lineItem.SurchargePercent = this._MainWindow.PlayDesignerPricingDictionary[lineItem.ProductNum].SurchargePercent;
                    lineItem.SurchargeAmount = (lineItem.BasePrice * lineItem.Qty) * (lineItem.SurchargePercent / 100);

                }
                else
                {
                    // Products missing from the pricing dictionary fall back to the quote-wide
                    // "SurchargeQuotePercentage" value, with the amount computed the same way.
                    lineItem.SurchargePercent = Convert.ToDouble(_SurchargeInformation["SurchargeQuotePercentage"].Value);
                    lineItem.SurchargeAmount = (lineItem.BasePrice * lineItem.Qty) * (lineItem.SurchargePercent / 100);

                }
            }

            // This very light grey is the background for the optional checkbox and the position
            // box. Just below, the row is created before the try with lineItem in its Tag, and
            // NonPDItem rows get NonPDItemColor instead of white.
            Brush vLightGray = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");

            // Create the quote line item
            StackPanel lineItemRow = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Background = !lineItem.NonPDItem ? Brushes.White : NonPDItemColor,
                Margin = new Thickness(0, 0, 0, 0),
                Tag = lineItem
            };

            // All cells and controls are built inside this try. A failure leaves a partly filled
            // row that is still returned.
            try
            {
                // The product number is read-only and is the first column, so it has the only full
                // left border.
                TextBox StrippedText2 = new TextBox()
                {
                    Text = lineItem.ProductNum,
                    Width = PCNumWidth.Width,
                    Height = LineItemRowHeight,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };
                lineItemRow.Children.Add(StrippedText2);

                // Items with FactorPrice false are shown as optional: the description gets an
                // "[Optional] " prefix and is italic. The description stays editable.
                TextBox StrippedText1 = new TextBox()
                {
                    Width = ProductDescriptionLbl.Width,
                    Height = LineItemRowHeight,
                    Text = string.Format("{0}{1}",
                                                !lineItem.FactorPrice ? "[Optional] " : string.Empty,
                                                lineItem.ProductDesc),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    FontStyle = !lineItem.FactorPrice ? FontStyles.Italic : FontStyles.Normal,
                    IsReadOnly = false,
                };

                // qty is the double form of Qty and feeds the extended amount computed below.
                double qty = Convert.ToDouble(lineItem.Qty);
                TextBox qtyTb = new TextBox()
                {
                    Width = QtyWidth,
                    Height = LineItemRowHeight,
                    Text = lineItem.Qty.ToString(),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = false,
                };
                // The TextChanged handler is attached after Text is set in the initializer, so
                // filling in the initial quantity does not raise it.
                qtyTb.TextChanged += new TextChangedEventHandler(QtyTb_TextChanged);

                if (lineItem.ProductType == "Structure" && lineItem.PriceOverride > 0 && _OverrideAdjustedItems.Add(lineItem))
                {
                    // For a "Structure" item with a positive override, the override is taken out
                    // of the stored UnitPrice, and later steps add it back for display. For
                    // example, UnitPrice 1200 with PriceOverride 200 is stored as 1000, and shown
                    // again as 1000 + 200 = 1200. This is done only once per OrderDetail, so later
                    // calls on the same item leave its UnitPrice as it is.
                    lineItem.UnitPrice -= lineItem.PriceOverride;
                }
                // If the text form of UnitPrice has no '$', it is reformatted as currency; text
                // that already contains '$' is used unchanged.
                string unitPrice = lineItem.UnitPrice.ToString();
                if (!unitPrice.Contains('$'))
                {
                    unitPrice = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(lineItem.UnitPrice));
                }
                TextBox unitPriceTb = new TextBox()
                {
                    Width = ListPriceWidth,
                    Height = LineItemRowHeight,
                    Text = unitPrice,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = lineItem.PriceOverride == 0 ? Brushes.Black : Brushes.Blue,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };

                // If there is a price override, we need to
                // back out the 'old' pice override line
                // to properly display the correct pricing,
                // discount, and extended amount.
                if (lineItem.PriceOverride != 0)
                {
                    // When an override exists, the list-price column shows BasePrice instead of
                    // UnitPrice, in blue. With BasePrice 1200, the cell reads the currency text
                    // for 1200.
                    double modifier = lineItem.BasePrice - lineItem.UnitPrice;
                    unitPriceTb.Text = string.Format("{0}", StringHelper.Numbers.ConvertToCurrencyText(lineItem.BasePrice));
                }


                // The discount is shown as a percentage: Discount 15 becomes "15%".
                string discPer = string.Empty;

                discPer = string.Format("{0}%", lineItem.Discount);


                TextBox discountTb = new TextBox()
                {
                    Width = DiscountPercentWidth,
                    Height = LineItemRowHeight,
                    Text = discPer,
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = false,
                };

                if (discountTb.Text != "---")
                    discountTb.ToolTip = "Press H to change the discount to 100%";
                else
                    discountTb.ToolTip = null;

                // This handler is attached after Text is set, so building the row does not raise
                // it.
                discountTb.TextChanged += new TextChangedEventHandler(DiscountPercentTb_TextChanged);

                // The discounted unit price applies Discount to UnitPrice + PriceOverride. For a
                // Structure item, that adds back the override taken out above. Example: UnitPrice
                // 1000, PriceOverride 200, Discount 25 gives 1200 * 0.75 = 900; Discount 100 gives
                // 0.
                double discountUnitPrice = (lineItem.UnitPrice + lineItem.PriceOverride) * (((100.00d - lineItem.Discount) * .01));

                TextBox discountPriceTb = new TextBox()
                {
                    Width = DiscountPriceWidth,
                    Height = LineItemRowHeight,
                    Text = StringHelper.Numbers.ConvertToCurrencyText(discountUnitPrice),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };

                if (lineItem.PriceOverride != 0)
                {
                    // For an overridden item, the text is recomputed by dividing by 100 instead of
                    // multiplying by .01, giving the same 900 for the example above.
                    discountPriceTb.Text = string.Format("{0}", StringHelper.Numbers.ConvertToCurrencyText((lineItem.UnitPrice + lineItem.PriceOverride) * (100.00d - lineItem.Discount) / 100.00d));
                }

                double extAmt = 0.00d;
                // The extended amount is the discounted unit price times quantity: 900 with qty 3
                // gives 2700.
                extAmt = discountUnitPrice * qty;
                TextBox extAmtTb = new TextBox()
                {
                    Width = ExtPriceWidth,
                    Height = LineItemRowHeight,
                    Text = StringHelper.Numbers.ConvertToCurrencyText(extAmt),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0, 1, 1, 1),
                    HorizontalContentAlignment = HorizontalAlignment.Right,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Foreground = lineItem.PriceOverride == 0 ? Brushes.Black : Brushes.Blue,
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                };


                // A 100% discount gets no surcharge tooltip. Otherwise a tooltip appears only when
                // the SurchargePercent setting is nonzero, and it is cleared again when the item's
                // SurchargeAmount is 0.
                if (lineItem.Discount != 100)
                {
                    // Users of the "Quavivan" class see both the surcharge percent and the amount
                    // in the tooltip; everyone else sees only the amount.
                    if (PDU.Instance.UserClass == "Quavivan")
                        extAmtTb.ToolTip = _InternalSettings.SurchargePercent != 0.00 ? $"Surcharge %: {lineItem.SurchargePercent}, $: {lineItem.SurchargeAmount}" : null;
                    else
                        extAmtTb.ToolTip = _InternalSettings.SurchargePercent != 0.00 ? $"Surcharge: {lineItem.SurchargeAmount}" : null;

                    // This check runs after the class-specific tooltip is set, so a zero surcharge
                    // always removes the tooltip, whatever the user class.
                    if (lineItem.SurchargeAmount == 0)
                        extAmtTb.ToolTip = null;
                }
                else
                    extAmtTb.ToolTip = null;


                if (lineItem.PriceOverride != 0)
                {
                    // For overridden items the extended text uses lineItem.Qty directly. For the
                    // example above, that gives the same 900 * 3 = 2700.
                    extAmtTb.Text = string.Format("{0}", StringHelper.Numbers.ConvertToCurrencyText(((lineItem.UnitPrice + lineItem.PriceOverride) * (100.00d - lineItem.Discount) / 100.00d) * (lineItem.Qty)));
                }

                // The description box's Tag holds the row and the item. Its handler is attached
                // only now, after Text was set at construction, so the initial text raises no
                // event.
                StrippedText1.Tag = new List<object> { lineItemRow, lineItem };
                StrippedText1.TextChanged += new TextChangedEventHandler(ProductDescriptionTb_TextChanged);

                // Children are added here in display order: the description comes after the
                // product number even though the description box was built before the quantity and
                // price boxes.
                lineItemRow.Children.Add(StrippedText1);

                // The quantity and discount boxes both carry, in this order, the row, the item,
                // the discounted-price box and the extended-amount box. Those two cells are the
                // ones whose shown values depend on quantity and discount.
                qtyTb.Tag = new List<object> { lineItemRow, lineItem, discountPriceTb, extAmtTb };
                lineItemRow.Children.Add(qtyTb);

                lineItemRow.Children.Add(unitPriceTb);

                discountTb.Tag = new List<object> { lineItemRow, lineItem, discountPriceTb, extAmtTb };
                lineItemRow.Children.Add(discountTb);

                lineItemRow.Children.Add(discountPriceTb);
                lineItemRow.Children.Add(extAmtTb);

                StackPanel stackPnl = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Background = Brushes.LightGray,
                    Height = 26,
                    Width = 150,
                };

                // IsChecked mirrors FactorPrice, the same flag that adds the "[Optional]" prefix.
                // The Checked and Unchecked handlers are attached after the initializer, so
                // setting the initial state does not raise them.
                CheckBox chk = new CheckBox()
                {
                    Background = vLightGray,
                    BorderThickness = new Thickness(0),
                    BorderBrush = Brushes.Gray,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    IsChecked = lineItem.FactorPrice,
                    ToolTip = "Uncheck to make optional (Removes price/cost from totals)",
                    Tag = new List<object> { lineItemRow, lineItem },
                };
                chk.Checked += ApplyAmountChkBox_Checked;
                chk.Unchecked += ApplyAmountChkBox_Unchecked;

                stackPnl.Children.Add(chk);

                Border whiteBorder1 = new Border()
                {
                    BorderThickness = new Thickness(0),
                    BorderBrush = Brushes.LightGray
                };

                // The vertical panel holds the up and down repeat buttons that change the line's
                // position.
                StackPanel sp = new StackPanel()
                {
                    Orientation = Orientation.Vertical,
                    VerticalAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent
                };

                // A ProductNum containing "NE-PIP-BOX", matched case-insensitively through
                // ToUpper, hides the arrows. The tests below also leave their Click events
                // unwired, so such rows cannot be moved with these buttons.
                if (lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    sp.Visibility = Visibility.Hidden;

                RepeatButton upBtn = new RepeatButton()
                {
                    Width = 9,
                    Height = 6,
                    ToolTip = "Change the position of a line item (up)",
                    Tag = new List<object> { lineItemRow, lineItem }
                };
                // FindResource throws if the template key is missing. Here that exception is
                // caught by the surrounding try, leaving the row without the remaining controls.
                upBtn.Template = (ControlTemplate)this.FindResource("Up9x6Template");
                if (!lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    upBtn.Click += new RoutedEventHandler(UpBtn_Click);
                sp.Children.Add(upBtn);

                RepeatButton downBtn = new RepeatButton()
                {
                    Width = 9,
                    Height = 6,
                    ToolTip = "Change the position of a line item (down)",
                    Margin = new Thickness(0, 1, 0, 0),
                    Tag = new List<object> { lineItemRow, lineItem }
                };
                downBtn.Template = (ControlTemplate)this.FindResource("Down9x6Template");
                if (!lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    downBtn.Click += new RoutedEventHandler(DownBtn_Click);
                sp.Children.Add(downBtn);

                whiteBorder1.Child = sp;
                stackPnl.Children.Add(whiteBorder1);

                // The position box shows SortOrder. It is hidden and not hit-testable, so it keeps
                // its 20-pixel slot in the panel without taking input.
                TextBox positionTb = new TextBox()
                {
                    Width = 20,
                    Height = 16,
                    Text = lineItem.SortOrder.ToString(),
                    FontWeight = FontWeights.Normal,
                    FontFamily = new FontFamily("Courier New"),
                    FontSize = 9,
                    Margin = new Thickness(5, 0, 0, 0),
                    Padding = new Thickness(3, 0, 3, 0),
                    BorderThickness = new Thickness(0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Background = vLightGray,
                    IsHitTestVisible = false,
                    Visibility = Visibility.Hidden
                };
                stackPnl.Children.Add(positionTb);

                // The restore button's Tag also carries the description box, giving its handler
                // the text box to refill.
                Button restoreDescBtn = new Button()
                {
                    Content = "\xE117",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    ToolTip = "Restore the original item description",
                    Tag = new List<object> { lineItemRow, lineItem, StrippedText1 },
                };
                restoreDescBtn.Click += new RoutedEventHandler(RestoreDescBtn_Click);
                stackPnl.Children.Add(restoreDescBtn);

                // The "$" button is sky blue while an override is set. Its Tag carries the
                // list-price, discounted-price and extended-amount boxes, which are the three
                // cells whose values depend on PriceOverride.
                Button priceOverrideBtn = new Button()
                {
                    Content = "$",
                    FontFamily = new FontFamily(PlayDesignerUserExt.DefaultQuoteFont),
                    FontWeight = FontWeights.Normal,
                    Background = lineItem.PriceOverride == 0 ? Brushes.Transparent : Brushes.SkyBlue,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    ToolTip = "Price Override",
                    Tag = new List<object> { lineItemRow, lineItem, unitPriceTb, discountPriceTb, extAmtTb },
                };
                priceOverrideBtn.Click += new RoutedEventHandler(PriceOverrideBtn_Click);
                stackPnl.Children.Add(priceOverrideBtn);

                // The delete button's Tag holds the row and the item, like the checkbox and the
                // arrow buttons.
                Button deleteBtn = new Button()
                {
                    Content = "\xE106",
                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                    FontWeight = FontWeights.Normal,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22,
                    ToolTip = "Delete",
                    Tag = new List<object> { lineItemRow, lineItem },
                };
                deleteBtn.Click += new RoutedEventHandler(DeleteBtn_Click);
                stackPnl.Children.Add(deleteBtn);

                // The control panel is added last, so it sits after the extended-amount column as
                // the row's final child.
                lineItemRow.Children.Add(stackPnl);

            }
            catch (Exception ex)
            {
                // As in the surcharge row, the exception message goes to the console and the
                // partial row is still returned.
                Console.WriteLine(string.Format("{0}", ex.Message));
            }

            // The returned row always has lineItem in its Tag, because that was set before the
            // try.
            return lineItemRow;

        }


        #endregion // Methods
    }
}
