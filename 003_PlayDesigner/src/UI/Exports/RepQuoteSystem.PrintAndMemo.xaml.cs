/*
 * Handles the quote window's editing, printing and freight work. Deleting a line item removes its
 * row and order detail, takes its amounts off the order totals, and redraws the total boxes with
 * any surcharge added back. Memo editing happens in three steps: AddEditMemoBtn_Click finds or
 * creates the "Memo" attachment note, unlocks the text box and stores state in the button tags,
 * then Save or Cancel uses those tags and locks the box again. CalculateFreight reads the
 * eight-child line-item rows in QuoteLineItemStack and the shared pricing dictionary, builds up
 * freight adjustments, and writes the shipping estimate to both _CurrentOrder and
 * ShippingEstimateTb. The remaining members capture or print the window and count pages for a
 * printed quote.
 */
#nullable disable warnings
#pragma warning disable IDE1006
#pragma warning disable CS8619

using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.XPath;

using PdfSharp;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI.Exports
{
    public partial class RepQuoteSystem : Window
    {
        /// <summary>
        /// Asks for confirmation, then removes the clicked row and its order detail, subtracts that
        /// detail from four running totals, and recomputes the surcharge before writing the
        /// subtotal and total boxes. Any exception goes to the console and the method stops at that
        /// point.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button b = ((Button)sender);
                    // The Tag must be a list whose first entry is the row's StackPanel and whose
                    // second is the OrderDetail the row shows. With any other Tag, the click does
                    // nothing after the type check.
                    if (b.Tag is List<object>)
                    {
                        List<object> details = (b.Tag as List<object>);
                        StackPanel stack = (details[0] as StackPanel);
                        OrderDetail detail = (details[1] as OrderDetail);
                        string title = string.Format("Delete the line item: {0} {1}?", detail.ProductNum, detail.ProductDesc);
                        MessageBoxResult result = MessageBox.Show(title, "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The row is removed from the UI before the dictionary lookup. If no
                            // key maps to this detail, the row disappears but the totals stay
                            // unchanged.
                            QuoteLineItemStack.Children.Remove(stack);
                            string itemKey = string.Empty;
                            // The detail is matched by reference, not by field values, so only the
                            // very object stored in the Tag is found. The first matching key wins.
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
                                // Example: UnitPrice 100 and Qty 3 take 300 off both retail
                                // totals. A DiscountPrice of "$80.00" with Qty 3 takes 240 off the
                                // discounted and cost totals.
                                _CurrentOrder.RetailSubtotal -= (detail.UnitPrice * detail.Qty);
                                _CurrentOrder.RetailQuoteTotal -= (detail.UnitPrice * detail.Qty);
                                _CurrentOrder.DiscountedSubtotal -= (detail.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(detail.DiscountPrice));
                                _CurrentOrder.CostQuoteTotal -= (detail.Qty * PlayDesigner.Utilities.Utilities.GetDoubleFromCurrency(detail.DiscountPrice));
                                // These totals are read back as text after the subtraction. Any
                                // yen sign is replaced with a dollar sign before the currency
                                // parser reads the text.
                                double discountSubTotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.DiscountedSubtotalText.Replace("¥", "$"));
                                double costQuoteTotal = StringHelper.Numbers.GetDoubleFromCurrency(_CurrentOrder.CostQuoteTotalText.Replace("¥", "$"));
                                double surchargeAmt = 0;
                                // A surcharge is applied only when the surcharge percent setting
                                // is nonzero. Otherwise the else branch shows the order's own text
                                // totals.
                                if (_InternalSettings.SurchargePercent != 0)
                                {
                                    surchargeAmt = _CurrentOrder.SurchargeAmount;
                                    // The stored surcharge amount is reused when it is nonzero.
                                    // When it is zero and the quote percentage setting is not "0",
                                    // the amount is recomputed from the remaining details and
                                    // cached on the order. A setting of exactly "0" forces the
                                    // amount to zero.
                                    if (surchargeAmt == 0 && _SurchargeInformation["SurchargeQuotePercentage"].Value != "0")
                                    {
                                        surchargeAmt = GetSurchargeFromQuoteDetails(_CurrentOrder);
                                        _CurrentOrder.SurchargeAmount = surchargeAmt;
                                    }
                                    else if (_SurchargeInformation["SurchargeQuotePercentage"].Value == "0")
                                    {
                                        surchargeAmt = 0;
                                    }
                                    // The surcharge row is updated only when it has eight
                                    // children, with TextBoxes for quantity at index 2, unit cost
                                    // at 3 and extended cost at 6. Example: a surcharge of 25 and
                                    // a quantity of "2" give 25.00 and 50.00. A quantity that
                                    // fails to parse gives an extended cost of 0.
                                    if (_SurchargeLineItem.Children.Count == 8 && _SurchargeLineItem.Children[2] is TextBox && _SurchargeLineItem.Children[3] is TextBox && _SurchargeLineItem.Children[6] is TextBox)
                                    {
                                        TextBox _Qty = (_SurchargeLineItem.Children[2] as TextBox);
                                        double q = 0.0;
                                        double.TryParse(_Qty.Text, out q);
                                        TextBox _Cost = (_SurchargeLineItem.Children[3] as TextBox);
                                        _Cost.Text = StringHelper.Numbers.ConvertToCurrencyText(surchargeAmt);
                                        TextBox _ExtCost = (_SurchargeLineItem.Children[6] as TextBox);
                                        _ExtCost.Text = StringHelper.Numbers.ConvertToCurrencyText(surchargeAmt * q);
                                    }
                                    // The retail boxes include the surcharge, and the total also
                                    // adds the order's shipping estimate.
                                    double newRetailSubtotal = (_CurrentOrder.RetailSubtotal + surchargeAmt);
                                    RetailSubtotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(newRetailSubtotal);
                                    RetailTotalTb.Text = StringHelper.Numbers.ConvertToCurrencyText(newRetailSubtotal + _CurrentOrder.ShippingEstimate);
                                }
                                else
                                {
                                    RetailSubtotalTb.Text = _CurrentOrder.RetailSubtotalText;
                                    RetailTotalTb.Text = _CurrentOrder.RetailQuoteTotalText;
                                    // Replacing the surcharge row with an empty panel makes the
                                    // eight-child check fail for this field until it is assigned
                                    // again.
                                    _SurchargeLineItem = new StackPanel();
                                }
                                // surchargeAmt is still 0 on the no-surcharge path, so these boxes
                                // then show only the parsed totals.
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

        internal static void ItemsStack_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        internal static void ItemsStack_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void SavePrintPreviewWindowToFile(string filepath, FileType filetype)
        {

            // Captures the whole window at its current size at 96 DPI. The actual size is
            // truncated to whole pixels, so 812.6 becomes 812.
            RenderTargetBitmap renderBmp = new RenderTargetBitmap((int)this.ActualWidth, (int)this.ActualHeight, 96d, 96d, PixelFormats.Default);
            renderBmp.Render(this);

            // Any FileType other than these three renders the bitmap but writes no file.
            switch (filetype)
            {
                case FileType.BMP:
                    BmpBitmapEncoder bmp = new BmpBitmapEncoder();
                    bmp.Frames.Add(BitmapFrame.Create(renderBmp));
                    // The extension check is case-sensitive and matches anywhere in the path.
                    // "quote.BMP" becomes "quote.BMP.bmp", while "a.bmp.old" is kept as it is.
                    // FileMode.Create overwrites an existing file.
                    if (!filepath.Contains(".bmp"))
                        filepath = filepath + ".bmp";
                    using (FileStream fileStreamBMP = File.Open(filepath, FileMode.Create))
                        bmp.Save(fileStreamBMP);
                    break;
                case FileType.JPG:
                    JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                    jpegEncoder.Frames.Add(BitmapFrame.Create(renderBmp));
                    if (!filepath.Contains(".jpg"))
                        filepath = filepath + ".jpg";
                    using (FileStream fileStreamJPG = File.Open(filepath, FileMode.Create))
                        jpegEncoder.Save(fileStreamJPG);
                    break;
                case FileType.PNG:
                    PngBitmapEncoder png = new PngBitmapEncoder();
                    png.Frames.Add(BitmapFrame.Create(renderBmp));
                    if (!filepath.Contains(".png"))
                        filepath = filepath + ".png";
                    using (FileStream fileStreamPNG = File.Open(filepath, FileMode.Create))
                        png.Save(fileStreamPNG);
                    break;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    // The Tag holds the row itself. Only the UI row is removed, and no order
                    // detail or total is changed here.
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

        private void PrintWindow()
        {
            // The layout is changed before the dialog opens, so the printed visual gets a 20-unit
            // top margin, a fixed 334-unit header row and no PDF button. The header height is
            // saved first, and all three changes are undone after the dialog closes, whether or
            // not the user printed.
            MainGrid.Margin = new Thickness(0, 20, 0, 0);
            GridLength gl = HeaderRow.Height;
            HeaderRow.Height = new GridLength(334);
            CreatePDFBtn.Visibility = Visibility.Hidden;
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintVisual(this, "Print Quote");
            }
            MainGrid.Margin = new Thickness(0, 0, 0, 0);
            HeaderRow.Height = gl;
            CreatePDFBtn.Visibility = Visibility.Visible;

        }

        private void PrintWindowToFit()
        {
            PrintDialog pd = new PrintDialog();
            if (pd.ShowDialog() == true)
            {
                PrintCapabilities capabilities = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);

                // Uses the smaller of the two page-to-window ratios so the whole window fits on
                // the page. Example: an imageable area of 720×960 and a window of 1000×1200 give
                // min(0.72, 0.8) = 0.72.
                double scale = Math.Min(capabilities.PageImageableArea.ExtentWidth / this.ActualWidth, capabilities.PageImageableArea.ExtentHeight / this.ActualHeight);
                // This transform stays on the window after printing, because nothing in this
                // method resets it or lays the window out again.
                this.LayoutTransform = new ScaleTransform(scale, scale);

                var visibleSize = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                // Measuring and arranging at the imageable size, offset to the imageable origin,
                // makes PrintVisual take the scaled layout past the printer's unprintable margin.
                this.Measure(visibleSize);
                this.Arrange(new Rect(new System.Windows.Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), visibleSize));

                pd.PrintVisual(this, "Print Quote");
            }
        }

        /// <summary>
        /// Counts the pages needed for the order's line items when the first page holds
        /// MaxLinesPerFirstPage lines and each later page holds MaxLinesPerAdditionalPage lines.
        /// Ten or fewer items with a first-page limit of 10 give 1 page. Up to one additional page
        /// of overflow gives 2. Any exception is logged and 0 is returned.
        /// </summary>
        internal static int GetTotalPagesForPQ(Order order, int MaxLinesPerFirstPage, int MaxLinesPerAdditionalPage)
        {
            int _TotalPages = 0;
            try
            {
                int TotalLineItems = order.OrderDetails.Values.Count();
                if (TotalLineItems <= MaxLinesPerFirstPage)
                    return 1;
                else
                {
                    int TotalItemsMinusFirstPage = TotalLineItems - MaxLinesPerFirstPage;
                    if (TotalItemsMinusFirstPage <= MaxLinesPerAdditionalPage)
                        return 2;
                    else if (TotalItemsMinusFirstPage > MaxLinesPerAdditionalPage)
                    {
                        double remItems = TotalLineItems - MaxLinesPerFirstPage;
                        // remItems is a double, so the division is fractional. Example with limits
                        // 10 and 5: 25 items leave 15, 15 % 5 == 0 gives 3, and rounding 3.5 away
                        // from zero gives 4 pages. 22 items leave 12, 12 / 5 + 1 = 3.4, and
                        // rounding 3.9 gives 4 pages. In both cases the added 0.5 supplies the
                        // first page.
                        double remPages = remItems % MaxLinesPerAdditionalPage == 0 ? Convert.ToDouble(remItems / MaxLinesPerAdditionalPage) : Convert.ToDouble(remItems / MaxLinesPerAdditionalPage) + 1;
                        return Convert.ToInt32(Math.Round(remPages + 0.5, 0, MidpointRounding.AwayFromZero));
                    }
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return _TotalPages;
        }

        private void ShippingEstimateTb_TextChanged(object sender, TextChangedEventArgs e)
        {
            double _ShippingEstimate = 0.0;
            // The dollar sign becomes a space and is trimmed, so "$125.00" parses as 125. Text
            // that fails to parse stores 0. Each text change pushes the value into the order and
            // reruns the totals from the order details.
            double.TryParse(ShippingEstimateTb.Text.Replace("$", " ").Trim(), out _ShippingEstimate);
            _CurrentOrder.ShippingEstimate = _ShippingEstimate;
            UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
        }

        private void AddLineItemBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StackPanel newDetail = CreateNewQuoteLineItem();
                QuoteLineItemStack.Children.Add(newDetail);
                // Scrolls down so the newly added empty row is visible.
                QuoteScroller.ScrollToBottom();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void AddEditMemoBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool foundMemo = false;
                AttachmentNotes Memo = new AttachmentNotes();
                // Looks for the first note whose Note text is "MEMO" in any letter case. Cancel's
                // Tag gets the current memo text so edits can be reverted, and Save's Tag gets the
                // note object to write back to.
                foreach (AttachmentNotes note in ProjectProperties.Instance.AttachmentNotesDictionary.Values)
                {
                    if (note.Note.ToUpper() == "MEMO")
                    {
                        Memo = note;
                        CancelMemoBtn.Tag = Memo.Memo;
                        SaveMemoBtn.Tag = Memo;
                        foundMemo = true;
                        break;
                    }
                }
                if (!foundMemo)
                {
                    // At most 30 notes are allowed. The next line index is the highest LineNumber
                    // plus one: line numbers 1 to 7 give 8, and an empty dictionary gives 1. A
                    // LineNumber that is not numeric makes Convert.ToInt32 throw, which is caught
                    // and logged, and the memo box stays locked.
                    int MaxNumberOfNotes = 30;
                    int NextLineIndex = 1;
                    if (ProjectProperties.Instance.AttachmentNotesDictionary.Count > 0)
                        NextLineIndex = ProjectProperties.Instance.AttachmentNotesDictionary.Values.Max(v => Convert.ToInt32(v.LineNumber)) + 1;
                    if (NextLineIndex <= MaxNumberOfNotes)
                    {
                        AttachmentNotes newNote = new AttachmentNotes();
                        newNote.LineNumber = NextLineIndex.ToString();
                        newNote.Note = "Memo";
                        // The dictionary key equals the note's line number. Add throws if that key
                        // is already present, which ends up in the catch.
                        ProjectProperties.Instance.AttachmentNotesDictionary.Add(NextLineIndex, newNote);
                        // The new note is not put into either button's Tag. SaveMemoBtn_Click
                        // still reaches it through its own scan for the MEMO note, and Cancel
                        // restores text only if its Tag already holds a string.
                        QuoteMemoTb.IsHitTestVisible = true;
                        QuoteMemoTb.Background = Brushes.White;
                        SaveMemoBtn.Visibility = Visibility.Visible;
                        CancelMemoBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageBox.Show(string.Format("You cannot add more than thirty notes to an AX Export XML file."), "Maximum Note Limit Exceeded", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    QuoteMemoTb.IsHitTestVisible = true;
                    QuoteMemoTb.Background = Brushes.White;
                    SaveMemoBtn.Visibility = Visibility.Visible;
                    CancelMemoBtn.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void CancelMemoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                try
                {
                    Button b = (sender as Button);
                    // The Tag holds the memo text captured when editing began, so restoring it
                    // discards unsaved typing. With a null or non-string Tag, the typed text stays
                    // but the box is locked anyway.
                    if (b.Tag != null && b.Tag is string)
                    {
                        QuoteMemoTb.Text = b.Tag.ToString();
                    }
                    QuoteMemoTb.IsHitTestVisible = false;
                    SaveMemoBtn.Visibility = Visibility.Collapsed;
                    CancelMemoBtn.Visibility = Visibility.Collapsed;
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        private void SaveMemoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                try
                {
                    Button b = (sender as Button);
                    if (b.Tag != null && b.Tag is AttachmentNotes)
                    {
                        AttachmentNotes memo = (b.Tag as AttachmentNotes);
                        // The text is written to up to three places: the tagged note, the first
                        // MEMO note in the project dictionary (which may be the same object), and
                        // the order's Memo. Because of the dictionary scan, the memo is saved even
                        // when the button Tag was never set.
                        memo.Memo = QuoteMemoTb.Text;
                    }
                    foreach (KeyValuePair<int, AttachmentNotes> k in ProjectProperties.Instance.AttachmentNotesDictionary)
                    {
                        if (k.Value.Note.ToUpper() == "MEMO")
                        {
                            k.Value.Memo = QuoteMemoTb.Text;
                            break;
                        }
                    }
                    _CurrentOrder.Memo = QuoteMemoTb.Text;
                    QuoteMemoTb.IsHitTestVisible = false;
                    SaveMemoBtn.Visibility = Visibility.Collapsed;
                    CancelMemoBtn.Visibility = Visibility.Collapsed;
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds a shipping estimate from the line-item rows. Priced products and mounds
        /// components pass running totals through the FactorCustomFreight helpers. Component
        /// freight overrides build up plus/minus freight, subtracted retail and an override amount.
        /// The adjusted subtotal is then quoted through FreightQuote, and mounds freight and
        /// overrides are added on top. With clear set, the estimate is only zeroed, and only when
        /// updateFreight is also set.
        /// </summary>
        private void CalculateFreight(bool updateFreight, bool clear)
        {
            if (!clear)
            {
                // The subtotal is read from the retail subtotal box text, so it includes whatever
                // that box shows, such as a surcharge written there by DeleteBtn_Click.
                double freightSubtotal = StringHelper.Numbers.GetDoubleFromCurrency(RetailSubtotalTb.Text);
                double plusFrt = 0.0;
                // This flag is never changed in the code shown, so the freight override amount is
                // always added when the estimate is updated.
                bool discountPlusFreight = true;
                double freightOverride = 0.0;
                double minusFrt = 0.0;
                double terrSubtotal = 0.0;
                double terrainEffects = 0.0;
                double mndsFreight = 0.0;
                string freightGroup = string.Empty;
                bool mndsAdded = false;

                Distributor distributor;

                //loop line items, checking pricing for plus/minus freight
                foreach (object o in QuoteLineItemStack.Children)
                {
                    if (o is StackPanel && (o as StackPanel).Children.Count > 0)
                    {
                        StackPanel SP = (o as StackPanel);
                        // Only rows with exactly eight children are read, with the product number
                        // in child 0 and the description in child 1. Other rows add nothing.
                        if (SP.Children.Count == 8)
                        {
                            string prodnum = string.Empty;
                            string descrip = string.Empty;
                            if (SP.Children[0] is TextBox)
                                prodnum = (SP.Children[0] as TextBox).Text;
                            if (SP.Children[1] is TextBox)
                                descrip = (SP.Children[1] as TextBox).Text;

                            if (_MainWindow.PlayDesignerPricingDictionary.ContainsKey(prodnum))
                            {
                                // A product found in the pricing dictionary passes the running
                                // terrain subtotal, terrain effects, subtracted retail and freight
                                // group through FactorCustomFreight2, which returns them as a
                                // tuple. Any positive terrain effects mark mounds as present.
                                PlayDesignerPricingExt pricing = _MainWindow.PlayDesignerPricingDictionary[prodnum];
                                (terrSubtotal, terrainEffects, minusFrt, freightGroup) = DesignTabFunctions.FactorCustomFreight2(pricing, prodnum, _CurrentOrder.Distributor.RepAbbrev, _CurrentOrder.Distributor.AccountNumber, _CurrentOrder.ShippingData.ShipState, terrSubtotal, terrainEffects, freightGroup, minusFrt);
                                if (terrainEffects > 0)
                                    mndsAdded = true;
                            }
                            else if (_CurrentOrder.OrderDetails.Count > 0)
                            {
                                OrderDetail detail = null;
                                foreach (KeyValuePair<string, OrderDetail> kvp in _CurrentOrder.OrderDetails)
                                {
                                    // For a product that is not priced directly, the first order
                                    // detail with the same Description supplies its component
                                    // list.
                                    if (kvp.Value.Description == descrip)
                                    {
                                        detail = kvp.Value;
                                        break;
                                    }
                                }
                                if (detail != null)
                                {
                                    // key holds the component entries that match the mounds part
                                    // numbers. These are skipped in the override loop and handled
                                    // separately in the loop after it.
                                    List<string> key = PlayDesigner.Utilities.Utilities.FindStringsContainingFragments(detail.ComponentsList, PDU.Instance.MoundsPartNumbers);
                                    foreach (string s in detail.ComponentsList)
                                    {
                                        string[] items = s.Split('|');
                                        // Each component entry has three pipe-separated fields
                                        // with the part number in the middle. Entries with any
                                        // other field count are ignored.
                                        if (items.Count() == 3)
                                        {
                                            string partnum = items[1];
                                            if (PlayDesigner.Utilities.Utilities.ContainsAnyPart(key, partnum))
                                            {
                                                continue;
                                            }
                                            // A component part missing from the pricing
                                            // dictionary is skipped and adds no freight.
                                            if (!_MainWindow.PlayDesignerPricingDictionary.ContainsKey(partnum))
                                            {
                                                continue;
                                            }
                                            PlayDesignerPricingExt pricing = _MainWindow.PlayDesignerPricingDictionary[partnum];
                                            if (pricing.FreightOverride != string.Empty && pricing.FreightOverride != "0")
                                            {
                                                // Example overrides: "+50" adds 50 to plusFrt, and
                                                // "-20" takes 20 off plusFrt. A plain "75" on a part
                                                // priced at 400 adds 400 to minusFrt and 75 to
                                                // freightOverride. "+" is tested first, so a value
                                                // containing both signs counts as a plus. Text that
                                                // does not parse adds 0.
                                                if (pricing.FreightOverride.Contains("+"))
                                                {
                                                    double plusF = 0.0;
                                                    double.TryParse(pricing.FreightOverride.Replace("+", ""), out plusF);
                                                    plusFrt += plusF;
                                                }
                                                else if (pricing.FreightOverride.Contains("-"))
                                                {
                                                    double minusF = 0.0;
                                                    double.TryParse(pricing.FreightOverride.Replace("-", ""), out minusF);
                                                    plusFrt -= minusF;
                                                }
                                                else
                                                {
                                                    // The part's retail price is removed from the
                                                    // subtotal that gets quoted, and its fixed override
                                                    // is added back later as freight.
                                                    minusFrt += pricing.Price;
                                                    double freightO = 0.0;
                                                    double.TryParse(pricing.FreightOverride, out freightO);
                                                    freightOverride += freightO;
                                                }
                                            }
                                        }
                                    }
                                    foreach (string mnds in key)
                                    {
                                        // The part number is the trimmed second field. The indexer
                                        // is used directly, so a mounds part missing from the
                                        // pricing dictionary throws KeyNotFoundException, which
                                        // this method does not catch.
                                        string partnum = mnds.Split('|').ToList()[1].Trim();
                                        PlayDesignerPricingExt pricing = _MainWindow.PlayDesignerPricingDictionary[partnum];
                                        string repAbrv = _CurrentOrder.Distributor.RepAbbrev;
                                        string distNum = _CurrentOrder.Distributor.AccountNumber;
                                        string shipSt = _CurrentOrder.ShippingData.ShipState;

                                        (terrSubtotal, terrainEffects, minusFrt, freightGroup) = DesignTabFunctions.FactorCustomFreight3(pricing, partnum, repAbrv, distNum, shipSt, terrSubtotal, terrainEffects, freightGroup, minusFrt);
                                        // Each mounds component goes through FactorCustomFreight3
                                        // with the order's rep, account and ship-to state. Mounds
                                        // are marked as present whatever amounts come back.
                                        mndsAdded = true;
                                    }

                                }
                            }
                        }
                    }
                }

                // Only RepAbbrev is read from this object below. Terms maps "50/50N30" to "50% /
                // Net 30", keeps any other term ID as it is, and uses "50% / Net 30" when
                // CustomerData is null.
                distributor = new Distributor()
                {
                    CompanyName = DealerInformation.Instance.CompanyName,
                    RepAbbrev = DealerInformation.Instance.RepAbbrev,
                    Address1 = DealerInformation.Instance.AddressLine1,
                    Address2 = DealerInformation.Instance.AddressLine2,
                    City = DealerInformation.Instance.AddressCity,
                    State = DealerInformation.Instance.AddressState,
                    PostalCode = DealerInformation.Instance.AddressZip,
                    Terms = CustomerData != null ? CustomerData.PaymTermId == "50/50N30" ? "50% / Net 30" : CustomerData.PaymTermId : "50% / Net 30",
                    DiscountAdjustment = DealerInformation.Instance.DiscountAdjustment,
                    PriceAdjustment = _MainWindow.PriceAdjustment
                };
                string repAbbrevOFrate = distributor.RepAbbrev;
                // repState is never assigned again here, so the freight gate below depends on the
                // rep abbreviation and the ship-to state.
                string repState = string.Empty;
                string shipToState = ShipToStateTb.Text.Trim();
                string freightOResult = string.Empty;
                // For "HI", the estimate is zero and shown as "$0.00" rather than "Call", and no
                // mounds freight is calculated.
                if (shipToState == "HI")
                {
                    _CurrentOrder.ShippingEstimate = 0;
                    ShippingEstimateTb.Text = "$0.00";
                    ShipEstBtn.ToolTip = string.Format("Unable to auto-calc freight for shipments to Hawaii");
                }
                else
                {
                    if (terrainEffects > 0)
                    {
                        // Mounds freight is requested only when there are terrain effects. Its
                        // sign matters further down: a negative result turns a positive estimate
                        // into "Call".
                        mndsFreight = FreightQuote.Instance.CalculateMoundsFreight(terrainEffects, 0, repAbbrevOFrate, repState, shipToState);
                    }
                    // A zero subtotal, an empty rep abbreviation or an empty ship-to state shows
                    // "Call" with a zero estimate.
                    if (freightSubtotal > 0 && (repAbbrevOFrate != string.Empty || repState != string.Empty) && shipToState != string.Empty)
                    {
                        // Subtotals above 99999 are never quoted and always show "Call".
                        if (freightSubtotal > 99999)
                        {
                            CurrentOrder.ShippingEstimate = 0.0;
                            ShippingEstimateTb.Text = "Call";
                        }
                        else
                        {
                            // The quote uses the subtotal minus the retail of fixed-override
                            // parts. Example: a subtotal of 10000 with a minusFrt of 400 is quoted
                            // on 9600, with the 75 override passed along.
                            FreightQuote fq = new FreightQuote(_MainWindow, (freightSubtotal - minusFrt), freightOverride, repAbbrevOFrate, repState, shipToState);
                            bool doesCalcInstFreight = false;
                            // Both branches below set the flag, so it is true exactly when the
                            // amount is not "Call", "---" or "$0.00" and parses to a nonzero
                            // value. terrSubtotal has no effect on it.
                            if (fq.Amount != "Call" && fq.Amount != "---" && fq.Amount != "$0.00")
                            {
                                double stdFrt = StringHelper.Numbers.GetDoubleFromCurrency(fq.Amount);
                                if (stdFrt != 0 && terrSubtotal != 0)
                                    doesCalcInstFreight = true;
                                else if (stdFrt != 0 && terrSubtotal == 0)
                                    doesCalcInstFreight = true;
                            }
                            if (doesCalcInstFreight)
                            {
                                string freight = string.Empty;
                                fq.PlusFreight = StringHelper.Numbers.ConvertToCurrencyText(plusFrt);
                                // Normalizes the result text. "$1,234.56" becomes "1234.56", a
                                // bare number is kept, and text containing "Call" without "$", or
                                // an empty result, ends up as "0" through the steps below.
                                if (!fq.Result.Contains('$') && !fq.Result.Contains("Call"))
                                {
                                    if (fq.Result != string.Empty)
                                    {
                                        freight = fq.Result;
                                    }
                                    else
                                    {
                                        freight = string.Empty;
                                    }
                                }
                                else if (fq.Result.Contains('$'))
                                {
                                    freight = fq.Result.Replace("$", "").Trim().Replace(",","").Trim();
                                }
                                else
                                {
                                    freight = string.Empty;
                                }
                                if (freight == string.Empty)
                                    freight = "Call";
                                if (freight == "Call")
                                {
                                    freight = "0";
                                }
                                // When updateFreight is false, the order keeps its earlier
                                // estimate. The mounds adjustments below still act on that earlier
                                // value.
                                if (updateFreight)
                                {
                                    double fr = Convert.ToDouble(freight);
                                    double mndsFrt = Convert.ToDouble(terrSubtotal);
                                    // plusFrt counts only when there is no terrain subtotal, and
                                    // it then replaces that subtotal. Example: a quote of 850,
                                    // terrSubtotal 0, plusFrt 50 and freightOverride 75 give an
                                    // estimate of 975.
                                    if (plusFrt > 0 && mndsFrt == 0.0)
                                    {
                                        mndsFrt += plusFrt;
                                        terrSubtotal = mndsFrt;
                                    }
                                    _CurrentOrder.ShippingEstimate = fr + mndsFrt;
                                    if (discountPlusFreight)
                                        _CurrentOrder.ShippingEstimate += freightOverride;
                                    fq.Amount = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                                    freightOResult = fq.Amount != string.Empty && !fq.Amount.Contains("$") && !fq.Amount.Contains("---") ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(fq.Amount)) : fq.Amount;
                                    // An estimate of zero is shown as "Call" rather than "$0.00".
                                    ShippingEstimateTb.Text = _CurrentOrder.ShippingEstimate != 0 ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(_CurrentOrder.ShippingEstimate)) : "Call";
                                }
                            }
                            else
                            {
                                CurrentOrder.ShippingEstimate = 0.0;
                                ShippingEstimateTb.Text = "Call";
                            }

                            //Add Mounds Terrain threw in as order shipping estimate
                            if (mndsAdded && _CurrentOrder.ShippingEstimate == 0 && mndsFreight > 0)
                            {
                                // Example: with no quoted estimate, a terrain subtotal of 120 and
                                // mounds freight of 300, the estimate becomes 420.
                                _CurrentOrder.ShippingEstimate = terrSubtotal + mndsFreight;
                                ShippingEstimateTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                            }
                            else if (mndsAdded && _CurrentOrder.ShippingEstimate > 0 && mndsFreight > 0)
                            {
                                // Example: an estimate of 975 plus mounds freight of 300 gives
                                // 1275.
                                _CurrentOrder.ShippingEstimate = _CurrentOrder.ShippingEstimate + mndsFreight;
                                ShippingEstimateTb.Text = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                            }

                            if (PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
                            {
                                //ASSIGNMENTS/BUILD TOOL TIP
                                string subtotal = RetailSubtotalTb.Text;
                                // Only for the user class matched above, the button tooltip lists
                                // each step of the estimate. It is built before the negative
                                // mounds check, which can replace it.
                                string subtFrtOv = StringHelper.Numbers.ConvertToCurrencyText(minusFrt);
                                string adjustSt = StringHelper.Numbers.ConvertToCurrencyText(freightSubtotal - minusFrt);
                                string freightO = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(terrSubtotal));
                                string mndsFreightAmt = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(mndsFreight));
                                string terrainPrice = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(terrainEffects));
                                string freightEstimate = fq.Result;
                                if (!freightEstimate.Contains('$') && freightEstimate.ToUpper() != "CALL")
                                    freightEstimate = freightEstimate != string.Empty ? StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(freightEstimate)) : "";
                                string freightRetail = StringHelper.Numbers.ConvertToCurrencyText(_CurrentOrder.ShippingEstimate);
                                ShipEstBtn.ToolTip = "Retail Sub-Total = " + subtotal + "\nSubtracted Retail = " + subtFrtOv + "\nAdj. Retail = " + adjustSt + "\nTerrain Effects = " + terrainPrice + " (" + mndsFreightAmt + ")\n" + fq.Group + " Freight = " + freightEstimate + "\nFreight Override = " + freightO + "\nMounds Freight = " + mndsFreightAmt + "\nFreight Estimate = " + freightRetail;
                            }
                            // Negative mounds freight means the mounds freight must be set by
                            // hand. A positive estimate is then dropped back to "Call" and the
                            // tooltip is replaced.
                            if (mndsAdded && _CurrentOrder.ShippingEstimate > 0 && mndsFreight < 0)
                            {
                                _CurrentOrder.ShippingEstimate = 0;
                                ShippingEstimateTb.Text = "Call";
                                ShipEstBtn.ToolTip = string.Format("Call for Freight. (Mounds Freight = Manual)");
                            }
                        }
                    }
                    else
                    {
                        _CurrentOrder.ShippingEstimate = 0.0;
                        ShippingEstimateTb.Text = "Call";
                    }
                }
            }
            else
            {
                // In clear mode, the estimate is zeroed and shown as "$0.00" only when
                // updateFreight is set. Otherwise nothing changes.
                if (updateFreight)
                {
                    _CurrentOrder.ShippingEstimate = 0.0;
                    ShippingEstimateTb.Text = "$0.00";
                }
            }
        }
    }
}
