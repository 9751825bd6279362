/*
 * Builds the rows of the quote window's line-item list as horizontal StackPanels: a blank row for
 * picking a product category, a read-only surcharge row, and one product row per OrderDetail. It
 * also handles the price-override dialog. Product rows use the same column widths as the header,
 * so the columns line up. Each row carries its OrderDetail, and list-valued Tags give event
 * handlers the row, the item and the price TextBoxes they must refresh. Every price shown comes
 * from list = UnitPrice + PriceOverride, discounted = list × (100 − Discount) / 100, and extended
 * = discounted × Qty. Building a product row writes the surcharge and the "PR-" adjustment back
 * onto the OrderDetail, and _OverrideAdjustedItems keeps repeated rebuilds from lowering UnitPrice
 * a second time.
 */
using GraphicsHelper;
using LibraryManager.Helpers;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PlayDesigner.UI.Exports
{
    public partial class RepQuoteSystem : Window
    {
        // OrderDetail items whose UnitPrice has already had the "PR-" price override taken out.
        private readonly HashSet<OrderDetail> _OverrideAdjustedItems = new HashSet<OrderDetail>();

        #region --------------------------------------------- GENERATE ORDER

        /// <summary>
        /// Returns a row that holds only a cancel button and a category ComboBox. Both controls
        /// carry the row in their Tag, so their handlers can find and remove or fill in that row.
        /// </summary>
        StackPanel CreateNewQuoteLineItem()
        {
            // The row is created before the try block, so it is returned even if building its
            // contents fails part way.
            StackPanel ItemsStack = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.White };
            try
            {
                StackPanel ProductTypeCbStack = new StackPanel() { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 5, 0, 0) };
                TextBox ProductTypeTb = new TextBox() { IsHitTestVisible = false, BorderThickness = new Thickness(0), FontWeight = FontWeights.Bold, FontSize = 12, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Text = "Product Type/Category", Margin = new Thickness(0, 0, 0, 5) };
                ProductTypeCbStack.Children.Add(ProductTypeTb);
                StackPanel ProductTypeCbStackChildStack = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };
                // The button shows a glyph from the Segoe MDL2 Assets icon font instead of text.
                Button CancelBtn = new Button() { Content = "\uE106", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Normal, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Margin = new Thickness(5, 0, 0, 0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Width = 20, Height = 22, Tag = ItemsStack };
                CancelBtn.Click += CancelBtn_Click;
                ProductTypeCbStackChildStack.Children.Add(CancelBtn);
                ComboBox ProductTypeCb = new ComboBox() { Width = 150, Height = LineItemRowHeight, FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, Tag = ItemsStack };
                // The choice list starts with the "Structure" entry from EnumToComboBoxItemsList
                // and then adds one entry for each key of QuoteItemsDictionary, in that
                // dictionary's order.
                List<ComboBoxItem> ComboBoxItems = EnumToComboBoxItemsList(new List<string>() { "Structure" });
                foreach (string PartCategory in _MainWindow.QuoteItemsDictionary.Keys)
                    ComboBoxItems.Add(new ComboBoxItem() { Content = PartCategory });
                foreach (ComboBoxItem ComboBoxItem in ComboBoxItems)
                    ProductTypeCb.Items.Add(ComboBoxItem);
                ProductTypeCb.SelectionChanged += ProductTypeCb_SelectionChanged;
                ProductTypeCbStackChildStack.Children.Add(ProductTypeCb);
                ProductTypeCbStack.Children.Add(ProductTypeCbStackChildStack);
                ItemsStack.Children.Add(ProductTypeCbStack);
            }
            catch (Exception ex)
            {
                // A failure is only written to the console, so the caller gets back a row that may
                // be empty or only partly built.
                System.Console.WriteLine(string.Format("{0}", ex.Message));
            }

            return ItemsStack;
        }


        /// <summary>
        /// Builds the fixed surcharge row from one amount. That amount fills both the list price
        /// and extended price columns, while quantity is fixed at "1" and the discount and weight
        /// columns show "---".
        /// </summary>
        StackPanel CreateSurchargeLineItem(double surcharge)
        {
            // The amount is formatted once and shared by the list price and extended price boxes.
            // For example, 250 would appear in both columns as the same currency text.
            string surchargeText = surcharge.ConvertToCurrencyText();
            StackPanel ItemsStack = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0), Background = Brushes.White };
            try
            {
                // Every box is read-only, and each width is taken from the matching header column
                // so the surcharge row lines up with the product rows.
                TextBox PartCategoryTb = new TextBox() { Width = PCNumWidth.Width, Height = LineItemRowHeight, Text = "SURCHARGE", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(PartCategoryTb);
                TextBox ProductDescriptionTb = new TextBox() { Width = ProductDescriptionLbl.Width, Height = LineItemRowHeight, Text = "Material price increase surcharge", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(ProductDescriptionTb);
                TextBox QtyTb = new TextBox() { Width = QtyWidth, Height = LineItemRowHeight, Text = "1", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(QtyTb);
                TextBox ListPriceTb = new TextBox() { Width = ListPriceWidth, Height = LineItemRowHeight, Text = surchargeText, FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(ListPriceTb);
                TextBox DiscPercTb = new TextBox() { Width = DiscountPercentWidth, Height = LineItemRowHeight, Text = "---", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(DiscPercTb);
                TextBox DiscPriceTb = new TextBox() { Width = DiscountPriceWidth, Height = LineItemRowHeight, Text = "---", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(DiscPriceTb);
                TextBox ExtPriceTb = new TextBox() { Width = ExtPriceWidth, Height = LineItemRowHeight, Text = surchargeText, FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(ExtPriceTb);
                // The weight column is created but collapsed, so it takes no space. It still sits
                // at the same child index as in rows that might show it.
                TextBox ExtWeightTb = new TextBox() { Width = ExtWeightWidth, Height = LineItemRowHeight, Text = "---", FontFamily = new FontFamily("Courier New"), FontWeight = FontWeights.Normal, FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true, Visibility = Visibility.Collapsed };
                ItemsStack.Children.Add(ExtWeightTb);
                // The same enter and leave handlers are attached here as hover feedback on the
                // row.
                ItemsStack.MouseEnter += ItemsStack_MouseEnter;
                ItemsStack.MouseLeave += ItemsStack_MouseLeave;

                // Keeps a reference to the newest surcharge row in a field, which replaces any row
                // stored by an earlier call.
                _SurchargeLineItem = ItemsStack;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("{0}", ex.Message));
            }
            return ItemsStack;
        }


        /// <summary>
        /// Builds one product row from an OrderDetail and stores that OrderDetail in the row's Tag.
        /// This method also writes to the OrderDetail: it fills in the surcharge and may lower
        /// UnitPrice, the latter only on the first call for that item.
        /// </summary>
        StackPanel CreateQuoteLineItem(OrderDetail lineItem)
        {
            #region --------------------------------------------- SURCHARGE PER PRODUCT
            // The surcharge is worked out before the "PR-" adjustment further down. On the first
            // call for an item it therefore uses UnitPrice as it was passed in.
            double oldSurchargePercent = lineItem.SurchargePercent;
            double oldSurchargeAmount = lineItem.SurchargeAmount;

            // A SurchargePercent of 0 counts as not yet set, so only then is the surcharge
            // computed. A non-zero percent, and its amount, from an earlier call are left as they
            // are.
            if (oldSurchargePercent == 0)
            {
                var pricingDictionary = _MainWindow.PlayDesignerPricingDictionary;

                // A per-product percent from the pricing dictionary takes priority over the
                // general one. Example: UnitPrice 100, PriceOverride 20, Qty 3 and 5 % give (100 +
                // 20) × 3 × 0.05 = 18.
                if (pricingDictionary.ContainsKey(lineItem.ProductNum))
                {
                    lineItem.SurchargePercent = pricingDictionary[lineItem.ProductNum].SurchargePercent;
                    lineItem.SurchargeAmount = (lineItem.UnitPrice + lineItem.PriceOverride) * lineItem.Qty * (lineItem.SurchargePercent / 100);
                }
                else
                {
                    lineItem.SurchargePercent = Convert.ToDouble(_SurchargeInformation["SurchargePercentage"].Value);
                    lineItem.SurchargeAmount = (lineItem.UnitPrice + lineItem.PriceOverride) * lineItem.Qty * (lineItem.SurchargePercent / 100);
                }
            }
            #endregion

            Brush LineItemRowBGColor = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
            // The OrderDetail in the row's Tag lets code holding only the row reach its item.
            // Items flagged NonPDItem get NonPDItemColor in place of white.
            StackPanel ItemsStack = new StackPanel() { Orientation = Orientation.Horizontal, Background = (!lineItem.NonPDItem) ? Brushes.White : NonPDItemColor, Margin = new Thickness(0), Tag = lineItem };
            try
            {
                TextBox OrderNumTb = new TextBox() { Text = lineItem.ProductNum, Width = PCNumWidth.Width, Height = LineItemRowHeight, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                ItemsStack.Children.Add(OrderNumTb);
                // Items whose FactorPrice is false are marked with an "[Optional] " prefix and
                // italic text.
                TextBox ProductDescTb = new TextBox() { Width = ProductDescriptionLbl.Width, Height = LineItemRowHeight, Text = (!lineItem.FactorPrice ? "[Optional] " : string.Empty) + lineItem.ProductDesc, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, FontStyle = (!lineItem.FactorPrice) ? FontStyles.Italic : FontStyles.Normal, IsReadOnly = true };
                // Qty is converted to double so the extended price below multiplies two doubles.
                double qty = Convert.ToDouble(lineItem.Qty);
                // Quantity is the only editable price field in the row. Its handler relies on the
                // Tag list assigned further down.
                TextBox QtyTb = new TextBox() { Width = QtyWidth, Height = LineItemRowHeight, Text = lineItem.Qty.ToString(), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = false };
                QtyTb.TextChanged += QtyTb_TextChanged;

                // For "PR-" items with a positive override, the override is taken off UnitPrice.
                // The list price shown below is UnitPrice + PriceOverride, so after this step it
                // equals the unit price the item had before. Example: unit 150, override 30 leaves
                // UnitPrice 120, and the row shows 150. This change is saved on the item and is
                // made only once per OrderDetail, so later calls leave its UnitPrice as it is.
                if (lineItem.ProductNum.Contains("PR-") && lineItem.PriceOverride > 0 && _OverrideAdjustedItems.Add(lineItem))
                {
                    lineItem.UnitPrice -= lineItem.PriceOverride;
                }

                // This text is what the list price box shows when PriceOverride is 0. If the plain
                // ToString result has no '$', the value is reformatted as currency.
                string price = lineItem.UnitPrice.ToString();

                if (!price.Contains('$'))
                {
                    price = Convert.ToDouble(lineItem.UnitPrice).ConvertToCurrencyText();
                }

                // The list price turns blue whenever an override is set, and the same rule colours
                // the extended price box.
                TextBox ListPriceTb = new TextBox() { Width = ListPriceWidth, Height = LineItemRowHeight, Text = price, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Foreground = ((lineItem.PriceOverride == 0) ? Brushes.Black : Brushes.Blue), Background = Brushes.Transparent, IsReadOnly = true };
                // With a non-zero override the box shows UnitPrice + PriceOverride, which for an
                // adjusted "PR-" item is again the full original price.
                if (lineItem.PriceOverride != 0) { ListPriceTb.Text = $"{(lineItem.UnitPrice + lineItem.PriceOverride).ConvertToCurrencyText()}"; }
                string discount = string.Empty;
                discount = $"{lineItem.Discount}%";
                TextBox DiscPercTb = new TextBox() { Width = DiscountPercentWidth, Height = LineItemRowHeight, Text = discount, FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                DiscPercTb.TextChanged += DiscountPercentTb_TextChanged;
                // The discounted unit price is list × (100 − Discount) × 0.01. Example: list 150
                // and Discount 10 give 150 × 0.9 = 135.
                var DiscPriceTbText = (lineItem.UnitPrice + lineItem.PriceOverride) * ((100 - lineItem.Discount) * 0.01);
                TextBox DiscPriceTb = new TextBox() { Width = DiscountPriceWidth, Height = LineItemRowHeight, Text = DiscPriceTbText.ConvertToCurrencyText(), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Background = Brushes.Transparent, IsReadOnly = true };
                // With an override, the text is computed again with division by 100. That gives
                // the same figure as the line above, for example 135 for list 150 at 10 %.
                if (lineItem.PriceOverride != 0) { DiscPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100).ConvertToCurrencyText()}"; }
                // Extended price is the discounted unit price times quantity. Example: 135 × 4 =
                // 540.
                double extPriceTbDouble = DiscPriceTbText * qty;
                TextBox ExtPriceTb = new TextBox() { Width = ExtPriceWidth, Height = LineItemRowHeight, Text = extPriceTbDouble.ConvertToCurrencyText(), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 11, Margin = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 1, 1, 1), HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center, Foreground = ((lineItem.PriceOverride == 0) ? Brushes.Black : Brushes.Blue), Background = Brushes.Transparent, IsReadOnly = true };
                // The tooltip is added only when the internal surcharge setting is non-zero. The
                // else belongs to the inner if: the "Quavivan" user class sees both percent and
                // amount, and any other class sees only the amount.
                if (_InternalSettings.SurchargePercent != 0)
                    if (PDU.Instance.UserClass == "Quavivan") ExtPriceTb.ToolTip = $"Surcharge %: {lineItem.SurchargePercent}, $: {lineItem.SurchargeAmount}";
                    else ExtPriceTb.ToolTip = $"Surcharge: {lineItem.SurchargeAmount}";
                if (lineItem.PriceOverride != 0) { ExtPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100 * lineItem.Qty).ConvertToCurrencyText()}"; }
                // The Tag lists are read by index in their handlers, so the order of their
                // elements must not change. Quantity and discount boxes carry the row, the item
                // and the two price boxes they refresh.
                ProductDescTb.Tag = new List<object>() { ItemsStack, lineItem };
                ProductDescTb.TextChanged += ProductDescriptionTb_TextChanged;
                // Children are added in column order: product number, description, quantity, list
                // price, discount %, discounted price, extended price, then the move controls.
                // This order has to match the header and the surcharge row.
                ItemsStack.Children.Add(ProductDescTb);
                QtyTb.Tag = new List<object>() { ItemsStack, lineItem, DiscPriceTb, ExtPriceTb };
                ItemsStack.Children.Add(QtyTb);
                ItemsStack.Children.Add(ListPriceTb);
                DiscPercTb.Tag = new List<object>() { ItemsStack, lineItem, DiscPriceTb, ExtPriceTb };
                ItemsStack.Children.Add(DiscPercTb);
                ItemsStack.Children.Add(DiscPriceTb);
                ItemsStack.Children.Add(ExtPriceTb);

                // The move panel is a fixed 150 × 26 grey block at the end of the row. It holds
                // the up/down buttons and a hidden sort-order box.
                StackPanel MoveStack = new StackPanel() { Orientation = Orientation.Horizontal, Background = Brushes.LightGray, Height = 26, Width = 150 };
                Border MoveButtonBorder = new Border() { BorderThickness = new Thickness(0), BorderBrush = Brushes.LightGray };
                StackPanel ButtonsStack = new StackPanel() { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center, Background = Brushes.Transparent };
                // Rows whose product number contains "NE-PIP-BOX" (matched after upper-casing) get
                // hidden move buttons with no Click handlers, so they cannot be repositioned.
                if (lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    ButtonsStack.Visibility = Visibility.Hidden;
                // A RepeatButton fires Click again and again while held down, so holding it moves
                // the row step by step. Its Tag gives the handler the row and its item.
                System.Windows.Controls.Primitives.RepeatButton UpButton = new System.Windows.Controls.Primitives.RepeatButton() { Width = 9, Height = 6, ToolTip = "Change the position of a line item (up)", Tag = new List<object> { ItemsStack, lineItem } };
                UpButton.Template = (ControlTemplate)FindResource("Up9x6Template");
                if (!lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    UpButton.Click += UpBtn_Click;
                ButtonsStack.Children.Add(UpButton);
                System.Windows.Controls.Primitives.RepeatButton DownButton = new System.Windows.Controls.Primitives.RepeatButton() { Width = 9, Height = 6, ToolTip = "Change the position of a line item (down)", Margin = new Thickness(0, 1, 0, 0), Tag = new List<object> { ItemsStack, lineItem } };
                DownButton.Template = (ControlTemplate)FindResource("Down9x6Template");
                if (!lineItem.ProductNum.ToUpper().Contains("NE-PIP-BOX"))
                    DownButton.Click += DownBtn_Click;
                ButtonsStack.Children.Add(DownButton);
                MoveButtonBorder.Child = ButtonsStack;
                MoveStack.Children.Add(MoveButtonBorder);
                // The SortOrder box is collapsed and ignores mouse input, so it only holds the
                // value and is never shown or edited here.
                TextBox PageNumberTB = new TextBox() { Width = 20, Height = 16, Text = lineItem.SortOrder.ToString(), FontWeight = FontWeights.Normal, FontFamily = new System.Windows.Media.FontFamily("Courier New"), FontSize = 9, Margin = new Thickness(5, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0), BorderThickness = new Thickness(0), HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Background = LineItemRowBGColor, IsHitTestVisible = false, Visibility = Visibility.Collapsed };
                MoveStack.Children.Add(PageNumberTB);
                ItemsStack.Children.Add(MoveStack);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(string.Format("{0}", ex.Message));
            }

            // The row is returned even when building failed inside the try block. In that case it
            // may have only some of its columns, but its Tag still holds the item.
            return ItemsStack;
        }


        /// <summary>
        /// Expects the button's Tag to be a list of row, OrderDetail, list price box, discounted
        /// price box and extended price box, in that order. A sender or Tag of any other kind does
        /// nothing.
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
                        // The dialog opens pre-filled with the item's current override and
                        // description, formatted as text.
                        var list = new List<FieldType>()
                                        {
                                            new FieldType() {Name = "PriceOverride", Description = "Price Override", FieldWidth = 100, Value=string.Format("{0}", lineItem.PriceOverride)},
                                            new FieldType() {Name = "Description", Description = "Description", FieldWidth = 400, Value=string.Format("{0}", lineItem.OverrideDescription)}
                                        };
                        var userPromptWindow = new UserPromptWindow("Price Override", list, false, false);
                        userPromptWindow.ShowDialog();

                        // The fields are read no matter how the dialog was closed. An empty
                        // override becomes 0, and text that is not a number throws, which ends the
                        // handler with the item and boxes unchanged.
                        lineItem.PriceOverride = (userPromptWindow.Fields["PriceOverride"].Value != string.Empty) ? Convert.ToDouble(userPromptWindow.Fields["PriceOverride"].Value) : 0;
                        lineItem.OverrideDescription = userPromptWindow.Fields["Description"].Value;

                        // All three prices are recalculated from the new override. Example:
                        // UnitPrice 120, override 30, Discount 10 and Qty 2 give 150, 135 and 270.
                        ListPriceTb.Text = $"{(lineItem.UnitPrice + lineItem.PriceOverride).ConvertToCurrencyText()}";
                        DiscPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100).ConvertToCurrencyText()}";
                        ExtPriceTb.Text = $"{((lineItem.UnitPrice + lineItem.PriceOverride) * (100 - lineItem.Discount) / 100 * lineItem.Qty).ConvertToCurrencyText()}";

                        // A non-zero override gives the button a sky-blue background and turns the
                        // three prices blue. Clearing it to 0 puts back a transparent button and
                        // black text.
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

                        // Order totals are recalculated from all of the current order's details
                        // after the item has changed, so they include the new override.
                        UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);

                    }
            }
            catch
            {

            }
        }

        #endregion
    }
}
