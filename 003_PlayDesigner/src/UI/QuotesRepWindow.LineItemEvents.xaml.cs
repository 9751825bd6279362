/*
 * Handles what happens when a user works with the quote rows in the quotes window. A right press
 * builds a menu whose items copy a row's values into the search fields or open its details. A left
 * click or View Details loads a quote's line items and shipping on first use, from tables chosen
 * by its SourceTable, and fills an expandable details panel. Row buttons open a PDF, load, delete,
 * trash or restore a quote, and changing actions and date picks end with RequestSearch(1) to
 * refill page one. Slow work runs inside Dispatcher.Invoke at ContextIdle priority while
 * WaitBorder is shown, and the border is hidden again when that work returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PlayDesigner.UI
{
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// Looks up a company's short abbreviation in _DistributorCompanies and returns the
        /// placeholder "---" when the name is not a key, so callers get display text instead of a
        /// lookup exception for unknown companies.
        /// </summary>
        private string GetRepAbbrevFromCompanyName(string companyName)
        {
            string abbrev = "---";

            if (_DistributorCompanies.ContainsKey(companyName))
            {
                abbrev = _DistributorCompanies[companyName].Company_Name_Abbrev;
            }

            return abbrev;
        }

        /// <summary>
        /// Handles every item of the row context menu. Each item's Tag is a two-element list built
        /// in LineItemStack_MouseRightButtonDown: element 0 is the row StackPanel and element 1 is
        /// a "Name|Value" string. The name picks which search field receives the value, while View
        /// Details opens the row's details instead.
        /// </summary>
        private void SetField_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem item = (sender as MenuItem);

                if (item.Tag is List<object>)
                {
                    var lineItemAndFields = item.Tag as List<object>;

                    string dataString = lineItemAndFields[1].ToString();

                    List<string> data;

                    // A string with no pipe cannot carry a field name, so it is treated as a View
                    // Details request with no value.
                    if (!dataString.Contains("|"))
                    {
                        data = new List<string>();
                        data.Add("View Details");
                    }
                    else
                    {
                        // Splitting on every pipe means the value is only the text between the
                        // first and second pipe. For example, "ProjectName|Park A" gives the name
                        // "ProjectName" and the value "Park A", and "View Details|" gives an empty
                        // value.
                        data = dataString.Split('|').ToList();
                    }

                    string dataName = data[0];
                    string dataValue = data.Count > 1 ? data[1] : string.Empty;

                    // Trimming both parts lets padded names still match the case labels below. A
                    // name that matches no case leaves every field unchanged.
                    dataName = dataName.Trim();
                    dataValue = dataValue.Trim();

                    switch (dataName)
                    {
                        case "QuoteNumber":
                            SearchQuoteNumberTb.Text = dataValue;
                            break;

                        case "CompanyName":
                            // The company is matched against the entries of the CompanyNameCb
                            // selection list by the shared utility instead of being written in as
                            // text.
                            PlayDesigner.Utilities.Utilities.GetSelectedIndexFromTextValue(CompanyNameCb, dataValue);
                            break;

                        case "ProjectName":
                            SearchProjectNameTb.Text = dataValue;
                            break;

                        case "Designer":
                            SearchDesignerTb.Text = dataValue;
                            break;

                        case "View Details":
                            // The row is only selected when element 0 really is a StackPanel;
                            // otherwise View Details does nothing.
                            if (lineItemAndFields[0] is StackPanel)
                                SelectLineItem(lineItemAndFields[0] as StackPanel);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the details panel for a row whose Tag holds a quote, and ignores rows with any
        /// other Tag. It sets _SelectedQuote and shows the wait border, then loads and builds
        /// everything inside a dispatcher call. Line items and shipping are fetched only while the
        /// quote's LineItems list is empty, so a quote that already has items reuses them without
        /// another database call.
        /// </summary>
        private void SelectLineItem(StackPanel targetRow)
        {
            if (targetRow.Tag is PlayDesigner.Data_Structures.PDQuotesType)
            {
                Thread.Yield();

                PlayDesigner.Data_Structures.PDQuotesType quote = (targetRow.Tag as PlayDesigner.Data_Structures.PDQuotesType);
                _SelectedQuote = quote;

                // wait
                WaitBorder.Visibility = Visibility.Visible;

                // thread sleep 60 ms to let the Wait Cursor Border load
                Thread.Sleep(60);

                // use the main thread to update all to prevent any cross-thread prob
                Dispatcher.Invoke(() =>
                {
                    // An empty LineItems list is the sign that nothing has been loaded yet. A
                    // quote whose lookup returns an empty list stays empty, so it is queried again
                    // on its next selection.
                    if (quote.LineItems.Count == 0)
                    {
                        // A short low beep marks the start of a database load.
                        Console.Beep(200, 39);
                        // load line items
                        string detailsTable = QuoteDataSource[quote.SourceTable]["Details"];
                        // QuoteDataSource maps a quote's SourceTable to the names of its
                        // "Details", "Components" and "Shipping" tables. The details and
                        // components tables go with the quote number to fetch the line items.
                        string componentsTable = QuoteDataSource[quote.SourceTable]["Components"];
                        var lineItems = SQL_Quavivan.GetPDQuoteDetails(detailsTable, componentsTable, quote.QuoteNumber);

                        // load shipping data
                        quote.ShippingData = SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[quote.SourceTable]["Shipping"], quote.QuoteNumber);

                        // A null result from either lookup means the database did not answer. The
                        // details row is closed and the quote keeps its empty list, so a later
                        // selection tries again. An empty list or empty shipping data is kept.
                        if (lineItems == null || quote.ShippingData == null)
                        {
                            // The wait border is hidden here because this early return skips the
                            // hide at the end of the lambda.
                            CloseDetailsRow();
                            WaitBorder.Visibility = Visibility.Hidden;
                            return;
                        }
                        // LineItems is filled only after both lookups returned non-null, so a
                        // failed load leaves the list empty and ready for a retry.
                        quote.LineItems = lineItems;
                    }

                    // if error on load no line items
                    if (quote.LineItems.Count > 0)
                    {
                        // closes the current Details Expansion if previously opened
                        DetailsVerticalStack.Children.Clear();

                        // create and insert header row
                        StackPanel headerstack = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Height = 23,
                            Background = Brushes.Transparent,
                            Margin = new Thickness(0, 0, 0, 3)
                        };

                        // The header passes the same width and reference control per column as the
                        // data rows built below, in the same order. A column added or moved here
                        // must be added or moved in the row code as well.
                        CreateTextBoxInStackPanel("#", FontWeights.Bold, Brushes.Black, "", 0, NumberBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Part Number", FontWeights.Bold, Brushes.Black, "", 160, QuoteNumberBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Description", FontWeights.Bold, Brushes.Black, "", 300, ProjectTypeBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Optional", FontWeights.Bold, Brushes.Black, "", 60, NumberBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Qty", FontWeights.Bold, Brushes.Black, "", 50, NumberBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Base Price", FontWeights.Bold, Brushes.Black, "", 0, OrderRetailBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Price Override", FontWeights.Bold, Brushes.Black, "", 0, OrderRetailBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Discount", FontWeights.Bold, Brushes.Black, "", 0, QuoteNumberBtn, headerstack, Visibility.Visible);
                        CreateTextBoxInStackPanel("Components", FontWeights.Bold, Brushes.Black, "", 0, ProjectTypeBtn, headerstack, Visibility.Visible);

                        DetailsVerticalStack.Children.Add(headerstack);

                        // col counts rows from zero, and the displayed record number is col + 1,
                        // so the first line item shows "1".
                        int col = 0;

                        foreach (OrderDetail lineItem in quote.LineItems)
                        {
                            StackPanel lineitemstack = new StackPanel()
                            {
                                Orientation = Orientation.Horizontal,
                                Height = 23,
                                Background = Brushes.Transparent,
                                Margin = new Thickness(0, 0, 0, 3)
                            };

                            // Add data row - record number, part number, description, optional, qty, base price, price override, discount%, components count, components button
                            // record number
                            CreateTextBoxInStackPanel((col + 1).ToString(), FontWeights.Normal, Brushes.Black, "#", 0, NumberBtn, lineitemstack, Visibility.Visible);

                            // part number
                            CreateTextBoxInStackPanel(lineItem.ProductNum, FontWeights.Normal, Brushes.Black, "Part Number", 160, QuoteNumberBtn, lineitemstack, Visibility.Visible);

                            // A FactorPrice of true marks the item as not optional: a factored
                            // item shows "No" and an unfactored one shows "Yes".
                            string optional = (lineItem.FactorPrice) ? "No" : "Yes";

                            // description
                            CreateTextBoxInStackPanel(lineItem.Description, FontWeights.Normal, Brushes.Black, "Description", 300, ProjectTypeBtn, lineitemstack, Visibility.Visible);

                            // optional
                            CreateTextBoxInStackPanel(optional, FontWeights.Normal, Brushes.Black, "Optional", 60, NumberBtn, lineitemstack, Visibility.Visible);

                            // qty
                            CreateTextBoxInStackPanel(lineItem.Qty.ToString(), FontWeights.Normal, Brushes.Black, "Qty", 50, NumberBtn, lineitemstack, Visibility.Visible);

                            // base price
                            CreateTextBoxInStackPanel(lineItem.BasePrice.ConvertToCurrencyText(), FontWeights.Normal, Brushes.Black, "Base Price", 0, OrderRetailBtn, lineitemstack, Visibility.Visible);

                            // price override
                            CreateTextBoxInStackPanel(lineItem.PriceOverride.ConvertToCurrencyText(), FontWeights.Normal, Brushes.Black, "Price Override", 0, OrderRetailBtn, lineitemstack, Visibility.Visible);

                            // discount
                            CreateTextBoxInStackPanel($"{lineItem.Discount}%", FontWeights.Normal, Brushes.Black, "Discount", 0, QuoteNumberBtn, lineitemstack, Visibility.Visible);

                            // components count
                            CreateTextBoxInStackPanel($"{lineItem.Components}", FontWeights.Normal, Brushes.Black, "Discount", 0, NumberBtn, lineitemstack, Visibility.Visible);

                            // components
                            Button componentsButton = new Button()
                            {
                                Content = "\uE169",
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
                                Tag = lineItem.ComponentsList
                            };

                            // add call for showing Components data in a MessageBox
                            componentsButton.Click += ComponentsBtn_Click;

                            // The button carries the line item's ComponentsList in its Tag.
                            // ComponentsBtn_Click only acts when that value is a List<string>.
                            lineitemstack.Children.Add(componentsButton);

                            // These summary labels are set from the same quote on every pass, so
                            // they end up holding the selected quote's number, project name, line
                            // item count and designer.
                            DetailQuoteLbl.Content = quote.QuoteNumber;
                            DetailProjectNameLbl.Content = quote.ProjectName;
                            DetailLineItemsLbl.Content = quote.LineItems.Count.ToString();
                            DesignerLbl.Content = quote.Designer;

                            // add to child element panel
                            DetailsVerticalStack.Children.Add(lineitemstack);

                            col++;

                        } // adding detail rows to StackPanel

                        // The details row counts as open when its height is an absolute 229. The
                        // quote list is shortened by 229 only when the row goes from closed to
                        // open, so selecting another quote while details show does not shrink it
                        // again. For example, a list 600 high becomes 371 on the first selection
                        // and stays 371 on the next.
                        bool detailsAlreadyOpen = DetailsRow.Height.IsAbsolute && DetailsRow.Height.Value == 229;

                        // expand the details row
                        DetailsRow.Height = new GridLength(229);

                        // shrink the quotes list height
                        if (!detailsAlreadyOpen)
                            QuotesLineItemStack.Height = QuotesLineItemStack.Height - 229;

                        // Forces a layout pass so the new rows and heights are measured before the
                        // wait border is hidden.
                        UpdateLayout();
                    }
                    else CloseDetailsRow();

                    // hide wait
                    WaitBorder.Visibility = Visibility.Hidden;

                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        // EVENT HANDLERS
        private void PDFBtn_Click(object sender, RoutedEventArgs e)
        {
            // The PDF button's Tag must hold the quote; a button with any other Tag does nothing.
            if (sender is Button)
            {
                Button button = (sender as Button);

                // open quotesheet data in a PDF document
                if (button.Tag is PlayDesigner.Data_Structures.PDQuotesType)
                {
                    var quote = button.Tag as PlayDesigner.Data_Structures.PDQuotesType;

                    CreatePDF(quote);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then opens the quote held in the button's Tag through
        /// OpenPDQuote. Answering No leaves everything unchanged.
        /// </summary>
        private void LoadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is PlayDesigner.Data_Structures.PDQuotesType)
            {
                Button button = (sender as Button);

                PlayDesigner.Data_Structures.PDQuotesType lineitem = (PlayDesigner.Data_Structures.PDQuotesType)button.Tag;

                // create a confirmation message box
                MessageBoxResult loadOrder = MessageBox.Show($"Are you sure you wish to load Quote {lineitem.QuoteNumber}", "Open Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (loadOrder == MessageBoxResult.Yes)
                {
                    Thread.Yield();

                    // The wait text is changed and the layout updated before the border is shown,
                    // so the border appears with the loading message.
                    WaitTb.Text = "Loading Quote..";
                    UpdateLayout();

                    // wait
                    WaitBorder.Visibility = Visibility.Visible;

                    // use the main thread to update all to prevent any cross-thread prob
                    Dispatcher.Invoke(() =>
                    {
                        // The work is queued at ContextIdle priority, which is below rendering,
                        // and Invoke does not return until it has run.
                        OpenPDQuote(lineitem);

                        // hide wait
                        WaitBorder.Visibility = Visibility.Hidden;
                        // The default text is restored so the next wait shown elsewhere does not
                        // say "Loading Quote..".
                        WaitTb.Text = "Please wait...";

                    }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                }
            }
        }

        /// <summary>
        /// After a Yes answer the quote is deleted from its SourceTable. A quote with a null or
        /// empty SourceTable is left alone with no message.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is PlayDesigner.Data_Structures.PDQuotesType)
            {
                Button button = (sender as Button);

                PlayDesigner.Data_Structures.PDQuotesType lineitem = (PlayDesigner.Data_Structures.PDQuotesType)button.Tag;

                // create a confirmation message box
                MessageBoxResult loadOrder = MessageBox.Show($"Are you sure you wish to delete Quote {lineitem.QuoteNumber}?", "Delete Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (loadOrder == MessageBoxResult.Yes)
                {
                    if (lineitem.SourceTable != null && lineitem.SourceTable != string.Empty)
                    {
                        SQL_Quavivan.DeletePDQuotes(lineitem.QuoteNumber, lineitem.SourceTable);
                        // Two falling beeps signal the delete. The list is then searched again
                        // from page 1 so the removed row disappears.
                        Console.Beep(800, 39);
                        Console.Beep(500, 39);
                        RequestSearch(1);
                    }
                }
            }
        }

        /// <summary>
        /// The same button trashes or restores a quote depending on its Active value. The current
        /// user's name goes with either call, and both end with a fresh page 1 search.
        /// </summary>
        private void TrashBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is PlayDesigner.Data_Structures.PDQuotesType)
            {
                Button button = (sender as Button);

                PlayDesigner.Data_Structures.PDQuotesType lineitem = (PlayDesigner.Data_Structures.PDQuotesType)button.Tag;

                // create trash/restore message
                string trashrestore = "trash";
                string Trashrestore = "Trash";

                // An Active value of "0" means the quote is already trashed, so Restore is
                // offered. Any other value, null included, offers Trash.
                if (lineitem.Active == "0")
                {
                    trashrestore = "restore";
                    Trashrestore = "Restore";
                }

                // create a confirmation message box
                MessageBoxResult loadOrder = MessageBox.Show($"Are you sure you wish to {trashrestore} Quote {lineitem.QuoteNumber}?", $"{Trashrestore} Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (loadOrder == MessageBoxResult.Yes)
                {
                    if (trashrestore == "trash")
                    {
                        SQL_Quavivan.TrashPDQuotes(Data_Structures.PDU.Instance.User_Name, lineitem.QuoteNumber, lineitem.SourceTable);
                        // Trash beeps fall from 600 to 400, and restore beeps rise from 400 to
                        // 600.
                        Console.Beep(600, 39);
                        Console.Beep(400, 39);
                    }
                    else if (trashrestore == "restore")
                    {
                        SQL_Quavivan.RestorePDQuotes(Data_Structures.PDU.Instance.User_Name, lineitem.QuoteNumber, lineitem.SourceTable);
                        Console.Beep(400, 39);
                        Console.Beep(600, 39);
                    }

                    RequestSearch(1);
                }
            }
        }

        /// <summary>
        /// Removes the hover highlight only while _Selected is false. While a selection is flagged,
        /// a row keeps its background when the pointer leaves.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel && !_Selected)
            {
                var stack = sender as StackPanel;
                stack.Background = Brushes.Transparent; // deselect
            }
        }

        /// <summary>
        /// Highlights any row on hover whether or not a selection exists; MouseLeave undoes it.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                var stack = sender as StackPanel;
                stack.Background = Brushes.SkyBlue;
            }
        }

        private void LineItemStack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            /*
             *  display the Request details
             */

            if (sender is StackPanel)
            {
                var stack = sender as StackPanel;
                // SelectLineItem checks the Tag itself, so a row without a quote in its Tag simply
                // does nothing.
                SelectLineItem(stack);
            }
        }

        /// <summary>
        /// Builds a fresh context menu on every right press so that each item's Tag carries the
        /// row's current quote values.
        /// </summary>
        private void LineItemStack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            /*
             * show context menu
             * 
             * Set search fields from line item cells:
             * - Quote Number
             * - Company Name
             * - Project Name
             * - Designer
             * 
             * View Details
             * 
             */
            if (sender is StackPanel)
            {
                // Each menu item tags itself with this row and a "Name|Value" string.
                // SetField_Click splits that string on the pipe, so the names written here must
                // match its case labels exactly.
                var stack = sender as StackPanel;

                PlayDesigner.Data_Structures.PDQuotesType lineItem = null;

                if (stack.Tag is PlayDesigner.Data_Structures.PDQuotesType)
                    lineItem = (stack.Tag as PlayDesigner.Data_Structures.PDQuotesType);

                // show the menu only if the row holds a quote
                if (lineItem != null)
                {
                    // Create context menu
                    ContextMenu cm = new ContextMenu();

                    // SET AS - QUOTE NUMBER
                    MenuItem miSetQuoteNumber = new MenuItem()
                    {
                        Header = "Set Quote Number",
                        Tag = new List<object> { stack, $"{"QuoteNumber"}|{lineItem.QuoteNumber}" },
                    };

                    // set event handler for context menu items
                    miSetQuoteNumber.Click += SetField_Click;

                    // add to context menu
                    cm.Items.Add(miSetQuoteNumber);

                    // SET AS - COMPANY NAME (STORE / PLAY DEALER)
                    MenuItem miSetCompanyName = new MenuItem()
                    {
                        Header = "Set Company Name",
                        Tag = new List<object> { stack, $"{"CompanyName"}|{lineItem.CompanyName}" }
                    };

                    // set event handler for context menu items
                    miSetCompanyName.Click += SetField_Click;

                    // add to context menu
                    cm.Items.Add(miSetCompanyName);

                    // SET AS - PROJECT NAME
                    MenuItem miSetProjectName = new MenuItem()
                    {
                        Header = "Set Project Name",
                        Tag = new List<object> { stack, $"{"ProjectName"}|{lineItem.ProjectName}" }
                    };

                    // set event handler for context menu items
                    miSetProjectName.Click += SetField_Click;

                    // add to context menu
                    cm.Items.Add(miSetProjectName);

                    // SET AS - Designer
                    MenuItem miSetDesigner = new MenuItem()
                    {
                        Header = "Set Designer",
                        Tag = new List<object> { stack, $"{"Designer"}|{lineItem.Designer}" }
                    };

                    // set event handler for context menu items
                    miSetDesigner.Click += SetField_Click;

                    // add to context menu
                    cm.Items.Add(miSetDesigner);

                    // forms a visual separator of grouped functions
                    Separator gapSeparatorCopySet = new Separator();

                    // add to context menu
                    cm.Items.Add(gapSeparatorCopySet);

                    // SET AS - VIEW
                    MenuItem miView = new MenuItem()
                    {
                        Header = "View Details",
                        Tag = new List<object> { stack, $"{"View Details"}|{string.Empty}" }
                    };

                    // set event handler for context menu items
                    miView.Click += SetField_Click;

                    // add to context menu
                    cm.Items.Add(miView);

                    // Enable context menu
                    stack.ContextMenu = cm;
                }
                else stack.ContextMenu = null;
            }
        }

        /// <summary>
        /// Summarises a line item's components as counts per SKU. The trimmed text before each
        /// entry's first pipe is the SKU, and repeated SKUs add to one count. For example, "A1|x",
        /// "A1|y" and "B2|z" give A1 = 2 and B2 = 1, shown as "(2) …" and "(1) …" lines. A SKU
        /// found in ComponentDataDictionary shows its Name; otherwise the SKU itself is shown.
        /// </summary>
        private void ComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button && (sender as Button).Tag is List<string>)
            {
                var button = (sender as Button);

                List<string> components = (button.Tag as List<string>);

                string componentNames = string.Empty;

                Dictionary<string, int> nameSummary = new Dictionary<string, int>();

                // An empty list leaves componentNames empty, and the box still opens, showing no
                // lines.
                foreach (string item in components)
                {
                    List<string> values = item.Split('|').ToList();

                    string sku = values[0].Trim();

                    if (!nameSummary.ContainsKey(sku))
                        nameSummary.Add(sku, 1);
                    else if (nameSummary.ContainsKey(sku))
                        nameSummary[sku]++;
                }

                foreach (var item in nameSummary)
                {
                    if (ComponentDataDictionary.Instance.ContainsKey(item.Key))
                        componentNames += $"({item.Value}) {ComponentDataDictionary.Instance[item.Key].Name}\n";
                    else
                        componentNames += $"({item.Value}) {item.Key}\n";
                }

                // display components items in a ScrollMessageBox window
                ScrollerMsgBox box = new ScrollerMsgBox("Components", componentNames, "Courier New", Brushes.WhiteSmoke, 500, 250);
                // Topmost and ShowDialog keep the box above the window and block until it is
                // closed.
                box.Topmost = true;
                box.ShowDialog();
            }
        }

        // reset the View back to no selection
        private void ResetView()
        {
            // prevent Quote list from being clicked if previously visible and parent hidden
            QuotesLineItemStack.IsHitTestVisible = true;

            // Restores hit testing on the quote list and calls WindowSizeChanged before the
            // selection flag is cleared.
            WindowSizeChanged();

            // flag select set to false
            _Selected = false;

            if (_SelectedLineItem != new StackPanel())
            {
                // remove background highlight from any current _Selected stack (_Selected stack/row = Quote deselect)
                _SelectedLineItem.Background = Brushes.Transparent;
                // A new empty StackPanel replaces the old row instead of null, so later code can
                // set its Background without a null check.
                _SelectedLineItem = new StackPanel();
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancel drops the current selection through ResetView.
            ResetView();
        }

        // search Quotes
        private void RequestSearch(int pageNumber)
        {
            // Runs the search again for the given page behind the wait border. Callers pass 1 to
            // restart from the first page after any change.
            WaitTb.Text = "Please wait...";

            // wait
            WaitBorder.Visibility = Visibility.Visible;

            // use the main thread to update all to prevent any cross-thread prob
            Dispatcher.Invoke(() =>
            {
                // SelectionBoxItem is the item currently shown in the combo box, so the search
                // uses the company choice the user can see.
                PopulateRequestsScroller(_MainWindow, CompanyNameCb.SelectionBoxItem.ToString(), pageNumber);

                // hide wait
                WaitBorder.Visibility = Visibility.Hidden;
                WaitTb.Text = "Please wait...";

            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void Project_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts from page 1.
            RequestSearch(1);
        }

        // opens the calendar to choose the start of the date range
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the start-date calendar: Collapsed becomes Visible, and Visible becomes
            // Hidden.
            if (Req_From_Calendar.Visibility == Visibility.Collapsed)
                Req_From_Calendar.Visibility = System.Windows.Visibility.Visible;
            else if (Req_From_Calendar.Visibility == Visibility.Visible)
                Req_From_Calendar.Visibility = Visibility.Hidden;
        }

        // opens the calendar to choose the end of the date range
        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the end-date calendar in the same way: Collapsed becomes Visible, and
            // Visible becomes Hidden.
            if (Req_To_Calendar.Visibility == Visibility.Collapsed)
                Req_To_Calendar.Visibility = System.Windows.Visibility.Visible;
            else if (Req_To_Calendar.Visibility == Visibility.Visible)
                Req_To_Calendar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Picking a start date writes it to FromDateTb in the current culture's short date format,
        /// hides the calendar and searches again from page 1.
        /// </summary>
        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                Calendar calendar = sender as Calendar;
                DateTime? sDate = calendar.SelectedDate;

                // set text
                FromDateTb.Text = sDate.Value.ToShortDateString();

                // hide calendar
                calendar.Visibility = Visibility.Hidden;

                // search Quotes
                RequestSearch(1);
            }
        }

        /// <summary>
        /// Picking an end date writes it to ToDateTb in the current culture's short date format,
        /// hides the calendar and searches again from page 1.
        /// </summary>
        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                Calendar calendar = sender as Calendar;
                DateTime? sDate = calendar.SelectedDate;

                // set text
                ToDateTb.Text = sDate.Value.ToShortDateString();

                // hide calendar
                calendar.Visibility = Visibility.Hidden;

                // search Quotes
                RequestSearch(1);
            }
        }
    }
}
