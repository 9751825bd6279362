/*
 * Drives the quote list and its details panel. Each quote row is a StackPanel whose Tag holds its
 * PDQuotesType, and mouse events on the row highlight it, open a context menu or select it.
 * Selecting a row loads missing line items and shipping data through SQL_Quavivan, using table
 * names looked up in QuoteDataSource by the quote's SourceTable, then rebuilds
 * DetailsVerticalStack. Row buttons create PDFs, open, delete or trash a quote, or list its
 * components. Search, date, page and page-size controls adjust _PageNumber or _PageSize and end in
 * RequestSearch, which repopulates the list behind the WaitBorder overlay.
 */
using GraphicsHelper;
using HtmlAgilityPack;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Helpers;
using PlayDesigner.Utilities;
using PlayDesigner.Utilities.SpeechFunctions;
using PlayDesigner.UI;
using SQLTables;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for QuotesWindow.xaml
    /// </summary>
    public partial class QuotesWindow : Window
    {
        #region StackPanels
        #region MouseEvents
        /// <summary>
        /// Handles every item of the row context menu built in LineItemStack_MouseRightButtonDown.
        /// The item's Tag is [row, "Field|value"], and the text before the first '|' picks the
        /// case. Only the segment right after that '|' is used, so "QuoteNumber|Q100" puts "Q100"
        /// into SearchQuoteNumberTb. The field cases only fill a search box and start no search.
        /// </summary>
        private void SetField_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                MenuItem itm = sender as MenuItem;
                if (itm.Tag is List<object>)
                {
                    List<object> data = itm.Tag as List<object>;
                    string dataString = data[1].ToString();
                    List<string> tags = new List<string>();

                    // Every menu item built here contains a '|', so "View Details|" splits into
                    // ["View Details", ""] and reaches the same case as this fallback for text
                    // with no '|'.
                    if (!dataString.Contains("|"))
                    {
                        tags = new List<string>() { "View Details" };
                    }
                    else
                    {
                        tags = dataString.Split('|').ToList();
                    }

                    switch (tags[0].Trim())
                    {
                        case "QuoteNumber":
                            {
                                SearchQuoteNumberTb.Text = tags[1].Trim();
                            }
                            break;

                        case "CompanyName":
                            {
                                SearchCompanyNameTb.Text = tags[1].Trim();
                            }
                            break;

                        case "ProjectName":
                            {
                                SearchProjectNameTb.Text = tags[1].Trim();
                            }
                            break;

                        case "Designer":
                            {
                                SearchDesignerTb.Text = tags[1].Trim();
                            }
                            break;

                        case "View Details":
                            {
                                // Only the row panel at index 0 is needed to open the details; the
                                // empty value is ignored.
                                if (data[0] is StackPanel)
                                {
                                    SelectLineItem(data[0] as StackPanel);
                                }
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the details of the quote held in the row's Tag and records it in _SelectedQuote.
        /// Line items are fetched only when the quote's list is empty, so a quote loaded once is
        /// redrawn from memory on later selections. Rows whose Tag is not a PDQuotesType are
        /// ignored.
        /// </summary>
        private void SelectLineItem(StackPanel targetRow)
        {
            if (targetRow.Tag is PDQuotesType)
            {
                //Refresh display
                Thread.Yield();
                PDQuotesType quote = targetRow.Tag as PDQuotesType;
                _SelectedQuote = quote;

                // The overlay is made visible before the queued work so it can show while the
                // queries run.
                WaitBorder.Visibility = Visibility.Visible;
                Thread.Sleep(60);

                // Queuing the work at ContextIdle priority lets pending layout and render work run
                // first, so the WaitBorder made visible above can appear before the queries.
                Dispatcher.Invoke(() =>
                {
                    // Quotes from a SourceTable whose name contains "Rep" hide the Load button;
                    // all other quotes show it.
                    if (quote.SourceTable.Contains("Rep"))
                    {
                        LoadQuoteBtn.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        LoadQuoteBtn.Visibility = Visibility.Visible;
                    }

                    if (quote.LineItems.Count == 0)
                    {
                        // A short tone marks that line items are being fetched.
                        Console.Beep(200, 39);
                        // QuoteDataSource maps a source table to the names of its related tables;
                        // "Details", "Components" and "Shipping" are all looked up here, so each
                        // source table needs entries for all three keys.
                        string detailTableA = QuoteDataSource[quote.SourceTable]["Details"];
                        string detailTableB = QuoteDataSource[quote.SourceTable]["Components"];

                        var lineItems = SQL_Quavivan.GetPDQuoteDetails(detailTableA, detailTableB, quote.QuoteNumber);
                        // A null result means the database did not return a list. The details row
                        // is closed and the quote keeps its empty list, so a later selection tries again.
                        if (lineItems == null)
                        {
                            CloseDetailsRow();
                            WaitBorder.Visibility = Visibility.Collapsed;
                            return;
                        }

                        string shippingTable = QuoteDataSource[quote.SourceTable]["Shipping"];

                        quote.ShippingData = SQL_Quavivan.GetPDQuotesShipping(shippingTable, quote.QuoteNumber);
                        // A null shipping result is handled in the same way, before the line items
                        // are kept.
                        if (quote.ShippingData == null)
                        {
                            CloseDetailsRow();
                            WaitBorder.Visibility = Visibility.Collapsed;
                            return;
                        }
                        // Line items are stored only after the shipping read also succeeded, so a
                        // failed shipping read leaves the list empty and the next selection
                        // repeats both queries.
                        quote.LineItems = lineItems;
                    }

                    // Also reached when the queries returned an empty list; the else branch then
                    // closes the details row and nothing is cached.
                    if (quote.LineItems.Count > 0)
                    {
                        // The previous quote's rows are removed so that only the current quote's
                        // rows remain.
                        DetailsVerticalStack.Children.Clear();
                        double columnHeight = 20;
                        double rowHeight = 23;

                        StackPanel headerStack = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            Height = rowHeight,
                            Background = Brushes.Transparent,
                            Margin = new Thickness(0, 0, 0, 3)
                        };

                        // Each call passes a caption, a weight, a brush, a tag text, a numeric
                        // argument, an existing button and the target panel. Header calls pass an
                        // empty tag text, and data rows pass the column name.
                        CreateTextBoxInStackPanel("#", FontWeights.Bold, Brushes.Black, string.Empty, 0, NumberBtn, headerStack);
                        CreateTextBoxInStackPanel("Part Number", FontWeights.Bold, Brushes.Black, string.Empty, 160, QuoteNumberBtn, headerStack);
                        CreateTextBoxInStackPanel("Description", FontWeights.Bold, Brushes.Black, string.Empty, 300, CompanyNameBtn, headerStack);
                        CreateTextBoxInStackPanel("Optional", FontWeights.Bold, Brushes.Black, string.Empty, 60, NumberBtn, headerStack);
                        CreateTextBoxInStackPanel("Qty", FontWeights.Bold, Brushes.Black, string.Empty, 50, NumberBtn, headerStack);
                        CreateTextBoxInStackPanel("Base Price", FontWeights.Bold, Brushes.Black, string.Empty, 0, OrderRetailBtn, headerStack);
                        CreateTextBoxInStackPanel("Price Override", FontWeights.Bold, Brushes.Black, string.Empty, 0, OrderRetailBtn, headerStack);
                        CreateTextBoxInStackPanel("Discount", FontWeights.Bold, Brushes.Black, string.Empty, 0, QuoteNumberBtn, headerStack);
                        CreateTextBoxInStackPanel("Components", FontWeights.Bold, Brushes.Black, string.Empty, 0, CompanyNameBtn, headerStack);

                        DetailsVerticalStack.Children.Add(headerStack);

                        int idx = 0;
                        foreach (OrderDetail obj in quote.LineItems)
                        {

                            StackPanel lineStack = new StackPanel()
                            {
                                Orientation = Orientation.Horizontal,
                                Height = rowHeight,
                                Background = Brushes.Transparent,
                                Margin = new Thickness(0, 0, 0, 3)
                            };

                            // Row numbers are 1-based: idx 0 is shown as "1".
                            CreateTextBoxInStackPanel((idx + 1).ToString(), FontWeights.Normal, Brushes.Black, "#", 0, NumberBtn, lineStack);
                            CreateTextBoxInStackPanel(obj.ProductNum, FontWeights.Normal, Brushes.Black, "Part Number", 160, QuoteNumberBtn, lineStack);
                            // The Optional column inverts FactorPrice: true shows "No" and false
                            // shows "Yes".
                            string optionTxt = obj.FactorPrice ? "No": "Yes";

                            CreateTextBoxInStackPanel(obj.Description, FontWeights.Normal, Brushes.Black, "Description", 300, CompanyNameBtn, lineStack);
                            CreateTextBoxInStackPanel(optionTxt, FontWeights.Normal, Brushes.Black, "Optional", 60, NumberBtn, lineStack);
                            CreateTextBoxInStackPanel(obj.Qty.ToString(), FontWeights.Normal, Brushes.Black, "Qty", 50, NumberBtn, lineStack);
                            CreateTextBoxInStackPanel(obj.BasePrice.ConvertToCurrencyText(), FontWeights.Normal, Brushes.Black, "Base Price", 0, OrderRetailBtn, lineStack);
                            CreateTextBoxInStackPanel(obj.PriceOverride.ConvertToCurrencyText(), FontWeights.Normal, Brushes.Black, "Price Override", 0, OrderRetailBtn, lineStack);
                            // Discount is shown as the raw number followed by %, so 15 becomes
                            // "15%". The price columns go through ConvertToCurrencyText instead.
                            CreateTextBoxInStackPanel($"{obj.Discount}%", FontWeights.Normal, Brushes.Black, "Discount", 0, QuoteNumberBtn, lineStack);
                            CreateTextBoxInStackPanel($"{obj.Components}", FontWeights.Normal, Brushes.Black, "Discount", 0, NumberBtn, lineStack);

                            //Create the button into the linestack
                            Button componentsBtn = new Button()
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
                                Tag = obj.ComponentsList
                            };
                            // The button's Tag carries this line item's ComponentsList, which
                            // ComponentsBtn_Click reads to count and name the parts.
                            componentsBtn.Click += ComponentsBtn_Click;
                            lineStack.Children.Add(componentsBtn);

                            // These labels are set inside the loop, so they are only updated when
                            // the quote has at least one line item; after the loop they describe
                            // the selected quote.
                            DetailQuoteLbl.Content = quote.QuoteNumber;
                            DetailProjectNameLbl.Content = quote.ProjectName;
                            DetailLineItemsLbl.Content = quote.LineItems.Count.ToString();
                            DesignerLbl.Content = quote.Designer;
                            DetailsVerticalStack.Children.Add(lineStack);
                            idx++;
                        }
                        // The details row takes a fixed 229 units, and the quote list shrinks by
                        // that same amount when the row opens so the two fit together.
                        if (DetailsRow.Height.Value != 229)
                        {
                            QuotesLineItemStack.Height -= 229;
                        }
                        DetailsRow.Height = new GridLength(229);
                        // UpdateLayout forces an immediate layout pass, so the resized rows are in
                        // place before the overlay is hidden.
                        UpdateLayout();

                    }
                    else
                    {
                        CloseDetailsRow();
                    }

                    WaitBorder.Visibility = Visibility.Collapsed;

                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// Chooses the PDF builder by SourceTable. Only quotes from "PDQuotes" use this window's
        /// CreatePDF. Every other source is handed to a new QuotesRepWindow built with _MainWindow,
        /// null and false, whose CreatePDF does the work.
        /// </summary>
        private void PDFBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button btn = sender as Button;
                if(btn.Tag is PDQuotesType)
                {
                    PDQuotesType quote = btn.Tag as PDQuotesType;
                    if(quote.SourceTable == "PDQuotes")
                    {
                        CreatePDF(quote);
                    }
                    else
                    {
                        QuotesRepWindow qw = new QuotesRepWindow(_MainWindow,null,false);
                        qw.CreatePDF(quote);                      
                    }
                    
                }
            }
        }
        /// <summary>
        /// Opens the quote in the button's Tag after a Yes/No confirmation; answering No leaves
        /// everything unchanged. The overlay text is switched to "Loading Quote..." for the load
        /// and set back to "Please wait..." afterwards, so the shared overlay reads correctly for
        /// later searches.
        /// </summary>
        private void LoadBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag is PDQuotesType)
                {
                    PDQuotesType lineitem = btn.Tag as PDQuotesType;
                    MessageBoxResult result = MessageBox.Show($"Are you sure you wish to load Quote {lineitem.QuoteNumber}",
                        "Open Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if(result == MessageBoxResult.Yes)
                    {
                        //Refresh display
                        Thread.Yield();
                        WaitTb.Text = "Loading Quote...";
                        // UpdateLayout applies the new text before the overlay is shown.
                        UpdateLayout();
                        WaitBorder.Visibility = Visibility.Visible;                        

                        Dispatcher.Invoke(() =>
                        {
                            OpenPDQuote(lineitem);
                            WaitBorder.Visibility = Visibility.Collapsed;
                            WaitTb.Text = "Please wait...";
                        }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                        
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the tagged quote by its number from _QuotesTableName, the window's current
        /// table. After a Yes answer, two falling beeps confirm the action and the list is
        /// re-queried from page 1 so the removed quote drops out.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag is PDQuotesType)
                {
                    PDQuotesType lineitem = btn.Tag as PDQuotesType;
                    MessageBoxResult result = MessageBox.Show($"Are you sure you wish to delete Quote {lineitem.QuoteNumber}?",
                        "Delete Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if(result == MessageBoxResult.Yes)
                    {
                        SQL_Quavivan.DeletePDQuotes(lineitem.QuoteNumber,_QuotesTableName);
                        Console.Beep(800, 39);
                        Console.Beep(500, 39);
                        RequestSearch(1);
                    }                    
                }
            }
        }
        /// <summary>
        /// Works like DeleteBtn_Click but calls TrashPDQuotes, which also receives
        /// PDU.Instance.User_Name. It confirms with a different pair of beeps before reloading page
        /// 1.
        /// </summary>
        private void TrashBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                if (btn.Tag is PDQuotesType)
                {
                    PDQuotesType lineitem = btn.Tag as PDQuotesType;
                    MessageBoxResult result = MessageBox.Show($"Are you sure you wish to trash Quote {lineitem.QuoteNumber}?",
                        "Trash Quote", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        SQL_Quavivan.TrashPDQuotes(PDU.Instance.User_Name,lineitem.QuoteNumber,_QuotesTableName);
                        Console.Beep(600, 39);
                        Console.Beep(400, 39);
                        RequestSearch(1);
                    }
                }
            }
        }
        /// <summary>
        /// While _Selected is true, no row loses its highlight when the pointer leaves it;
        /// ResetView clears the flag so leaving clears highlights again.
        /// </summary>
        private void LineItemStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel && _Selected == false)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.Transparent;
            }
        }
        /// <summary>
        /// Highlights any row under the pointer, whatever the selection state.
        /// </summary>
        private void LineItemStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.SkyBlue;
            }
        }
        /// <summary>
        /// A left click selects the row directly; the context menu's View Details reaches the same
        /// SelectLineItem.
        /// </summary>
        private void LineItemStack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel targetRow = sender as StackPanel;
                SelectLineItem(targetRow);
            }
        }
        /// <summary>
        /// Builds a fresh context menu on every right-button press and attaches it to the row, so
        /// the menu values match the quote currently in the row's Tag. Each item's Tag is [row,
        /// "Field|value"], which SetField_Click parses. Rows without a PDQuotesType get their menu
        /// removed.
        /// </summary>
        private void LineItemStack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            StackPanel targetRow;
            if (sender is StackPanel)
            {
                targetRow = sender as StackPanel;
                PDQuotesType quote = null;
                if (targetRow.Tag is PDQuotesType) quote = targetRow.Tag as PDQuotesType;

                if (quote != null)
                {
                    ContextMenu rowContent = new ContextMenu();
                    MenuItem quoteNumberItem = new MenuItem()
                    {
                        Header = "Set Quote Number",
                        Tag = new List<object>() { targetRow, $"{"QuoteNumber"}|{quote.QuoteNumber}" }
                    };
                    quoteNumberItem.Click += SetField_Click;
                    rowContent.Items.Add(quoteNumberItem);

                    MenuItem companyNameItem = new MenuItem()
                    {
                        Header = "Set Company Name",
                        Tag = new List<object>() { targetRow, $"{"CompanyName"}|{quote.CompanyName}" }
                    };
                    companyNameItem.Click += SetField_Click;
                    rowContent.Items.Add(companyNameItem);

                    MenuItem projectNameItem = new MenuItem()
                    {
                        Header = "Set Project Name",
                        Tag = new List<object>() { targetRow, $"{"ProjectName"}|{quote.ProjectName}" }
                    };
                    projectNameItem.Click += SetField_Click;
                    rowContent.Items.Add(projectNameItem);

                    MenuItem designerItem = new MenuItem()
                    {
                        Header = "Set Designer",
                        Tag = new List<object>() { targetRow, $"{"Designer"}|{quote.Designer}" }
                    };
                    designerItem.Click += SetField_Click;
                    rowContent.Items.Add(designerItem);

                    //Separator line
                    rowContent.Items.Add(new Separator());

                    // View Details carries an empty value because SetField_Click only needs the
                    // row from index 0.
                    MenuItem selectRowItem = new MenuItem()
                    {
                        Header = "View Details",
                        Tag = new List<object>() { targetRow, $"{"View Details" }|{ String.Empty }" }
                    };
                    selectRowItem.Click += SetField_Click;
                    rowContent.Items.Add(selectRowItem);

                    targetRow.ContextMenu = rowContent;
                }
                else
                {
                    targetRow.ContextMenu = null; //Clear the context menu
                }
            }
        }

        /// <summary>
        /// Summarises a line item's ComponentsList in a dialog. Each entry's SKU is the trimmed
        /// text before its first '|', and duplicates are counted, so ["A1|x", "A1|y", "B2"] gives
        /// A1 = 2 and B2 = 1. Each SKU becomes a line "(count) name", using the Name from
        /// ComponentDataDictionary when the SKU is known and the bare SKU otherwise.
        /// </summary>
        private void ComponentsBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {
                Button btn = sender as Button;
                if(btn.Tag is List<string>)
                {
                    List<string> stringList = btn.Tag as List<string>;
                    string msg = string.Empty;

                    Dictionary<string, int> skuCounter = new Dictionary<string, int>();
                    foreach (string component in stringList)
                    {
                        // An entry with no '|' is used whole as its SKU.
                        List<string> data = component.Split('|').ToList();
                        string sku = data[0].Trim();

                        if (!skuCounter.ContainsKey(sku))
                        {
                            skuCounter.Add(sku, 1);
                        }
                        else if(skuCounter.ContainsKey(sku))
                        {
                            skuCounter[sku]++;
                        }
                    }

                    foreach(KeyValuePair<string,int> kvp in skuCounter)
                    {
                        if (ComponentDataDictionary.Instance.ContainsKey(kvp.Key))
                        {
                            msg +=$"({kvp.Value}) {ComponentDataDictionary.Instance[kvp.Key].Name}\n";
                        }
                        else
                        {
                            msg += $"({kvp.Value}) {kvp.Key}\n";
                        }
                    }

                    //Show result
                    ScrollerMsgBox box = new ScrollerMsgBox("Components", msg, "Courier New", Brushes.WhiteSmoke, 500, 250);
                    // The dialog is kept on top and shown modally, so this handler waits until the
                    // dialog is closed.
                    box.Topmost = true;
                    box.ShowDialog();
                    
                }
            }
        }
        #endregion
        #region Misc
        //Reset screen
        private void ResetView()
        {
            // Returns the list to its unselected state. Hit testing on QuotesLineItemStack is
            // turned back on, WindowSizeChanged is called, _Selected is cleared, and the
            // remembered row loses its highlight and is replaced by a new empty StackPanel.
            QuotesLineItemStack.IsHitTestVisible = true;
            WindowSizeChanged();
            _Selected = false;
            if (_SelectedLineItem != new StackPanel())
            {
                _SelectedLineItem.Background = Brushes.Transparent;
                _SelectedLineItem = new StackPanel();
            }
        }
        #endregion
        #endregion
        #region Events
        #region Other Events
        /// <summary>
        /// Cancel only resets the selection view; the search fields and the page are left
        /// untouched.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetView();
        }
        #endregion
        #region Search Events

        /// <summary>
        /// Every search path ends here. The overlay is shown, then PopulateRequestsScroller is
        /// queued at ContextIdle with _MainWindow, an empty string and the requested page, so the
        /// overlay can render before the list is rebuilt. pageNumber is passed through without
        /// changing _PageNumber.
        /// </summary>
        private void RequestSearch(int pageNumber)
        {
            //Refresh display
            WaitTb.Text = "Please wait...";
            WaitBorder.Visibility = Visibility.Visible;
            Dispatcher.Invoke(() =>
            {
                PopulateRequestsScroller(_MainWindow,"",pageNumber);
                WaitBorder.Visibility = Visibility.Collapsed;
                WaitTb.Text = "Please wait...";
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            
        }
        private void Project_SearchBtn_Click(object sender, RoutedEventArgs e)
        {
           // The search button always restarts at page 1.
           RequestSearch(1);
        }
        private void FromDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the from-date calendar; a calendar that is neither Collapsed nor Visible is
            // left as it is.
            if (Req_From_Calendar.Visibility == Visibility.Collapsed)
            {
                Req_From_Calendar.Visibility = Visibility.Visible;
            }
            else if (Req_From_Calendar.Visibility == Visibility.Visible)
            {
                Req_From_Calendar.Visibility = Visibility.Collapsed;
            }
        }
        private void ToDateCalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same toggle for the to-date calendar.
            if (Req_To_Calendar.Visibility == Visibility.Collapsed)
            {
                Req_To_Calendar.Visibility = Visibility.Visible;
            }
            else if (Req_To_Calendar.Visibility == Visibility.Visible)
            {
                Req_To_Calendar.Visibility = Visibility.Collapsed;
            }
        }
        private void Sold_From_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                Calendar calendar = sender as Calendar;
                // Writes the picked date into FromDateTb in the current culture's short date
                // format, hides the calendar and searches again from page 1.
                FromDateTb.Text = calendar.SelectedDate.Value.ToShortDateString();
                calendar.Visibility = Visibility.Collapsed;
                RequestSearch(1);
            }
        }
        private void Sold_To_Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is Calendar)
            {
                Calendar calendar = sender as Calendar;
                // Writes the picked date into ToDateTb in the same way, hides the calendar and
                // searches from page 1.
                ToDateTb.Text = calendar.SelectedDate.Value.ToShortDateString();
                calendar.Visibility = Visibility.Collapsed;
                RequestSearch(1);
            }
        }      
        private void Report_ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copies the quotes in _ReportLinetems to the clipboard as tab-separated text: one
            // header line, one line per quote and a totals line. With no quotes it does nothing.
            // Any exception, such as a QuoteDate that DateTime.Parse cannot read, ends the export
            // with the message written to the console and nothing copied.
            if (_ReportLinetems.Count > 0)
            {
                try
                {
                    // Shipping for every quote of the current table is fetched once as a
                    // dictionary keyed by quote number. A null result is retried after
                    // Utilities.ThreadDelay until a dictionary arrives.
                    Dictionary<string, Shipping> shippingDict = SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_QuotesTableName]["Shipping"]);
                    while(shippingDict == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        shippingDict = SQL_Quavivan.GetPDQuotesShipping(QuoteDataSource[_QuotesTableName]["Shipping"]);
                    }

                    double counter = 0;
                    double totalRetail = 0;
                    double totalCost = 0;
                    double totalFreight = 0;
                    string tt = string.Empty;

                    // LocationDataChkb adds City, State, Zip and Country after ProjectType, giving
                    // 20 columns instead of 16. The same check picks the row and totals layouts,
                    // which must stay in step with this header.
                    if (LocationDataChkb.IsChecked == true)
                    {
                        tt = $"{"#"}\t{"QuoteDate"}\t{"QuoteNumber"}\t{"QuoteType"}\t{"QuoteOrigin"}\t{"CompanyName"}\t{"SalesContactResponsible"}\t{"Designer"}\t{"ProjectName"}\t{"ProjectNumber"}\t{"ProjectType"}\t{"City"}\t{"State"}\t{"Zip"}\t{"Country"}\t{"OrderRetail"}\t{"OrderCost"}\t{"Freight"}\t{"TotalCost"}\t{"TotalRetail"}\n";
                    }
                    else
                    {
                        tt = $"{"#"}\t{"QuoteDate"}\t{"QuoteNumber"}\t{"QuoteType"}\t{"QuoteOrigin"}\t{"CompanyName"}\t{"SalesContactResponsible"}\t{"Designer"}\t{"ProjectName"}\t{"ProjectNumber"}\t{"ProjectType"}\t{"OrderRetail"}\t{"OrderCost"}\t{"Freight"}\t{"TotalCost"}\t{"TotalRetail"}\n";
                    }
                    foreach (PDQuotesType quote in _ReportLinetems)
                    {
                        // The totals sum TotalRetailValue, TotalCostValue and TotalFreightValue
                        // over all rows; OrderRetail and OrderCost are not totalled.
                        totalRetail += quote.TotalRetailValue;
                        totalCost += quote.TotalCostValue;
                        totalFreight += quote.TotalFreightValue;

                        DateTime tempDate = DateTime.Parse(quote.QuoteDate);
                        string quoteDate = tempDate.ToString("MM/dd/yyyy");

                        if (LocationDataChkb.IsChecked == true)
                        {
                            // Shipping data from the dictionary replaces the quote's own only when
                            // its quote number is present; otherwise the quote keeps whatever
                            // ShippingData it already holds.
                            if(shippingDict.ContainsKey(quote.QuoteNumber))
                            {
                                quote.ShippingData = shippingDict[quote.QuoteNumber];
                            }

                            // Row values are written raw, with QuoteDate as stored and numbers
                            // unformatted; counter+1 numbers the rows from 1.
                            tt += $"{counter+1}\t{quote.QuoteDate}\t{quote.QuoteNumber}\t{quote.QuoteType}\t{quote.QuoteOrigin}\t{quote.CompanyName}\t{quote.SalesContactResponsible}\t{quote.Designer}\t{quote.ProjectName}\t{quote.ProjectNumber}\t{quote.ProjectType}\t{quote.ShippingData.ShipCity}\t{quote.ShippingData.ShipState}\t{quote.ShippingData.ShipPostalCode}\t{quote.ShippingData.ShipCountry}\t{quote.OrderRetailValue}\t{quote.OrderCostValue}\t{quote.TotalFreightValue}\t{quote.TotalCostValue}\t{quote.TotalRetailValue}\n";
                        }
                        else
                        {
                            tt += $"{counter+1}\t{quote.QuoteDate}\t{quote.QuoteNumber}\t{quote.QuoteType}\t{quote.QuoteOrigin}\t{quote.CompanyName}\t{quote.SalesContactResponsible}\t{quote.Designer}\t{quote.ProjectName}\t{quote.ProjectNumber}\t{quote.ProjectType}\t{quote.OrderRetailValue}\t{quote.OrderCostValue}\t{quote.TotalFreightValue}\t{quote.TotalCostValue}\t{quote.TotalRetailValue}\n";
                        }

                        counter++;

                    }
                    // Only the totals are formatted as currency.
                    string tRetail = totalRetail.ConvertToCurrencyText();
                    string tCost = totalCost.ConvertToCurrencyText();
                    string tFreight = totalFreight.ConvertToCurrencyText();
                    // The leading tabs put "Totals:" in the OrderCost column, so the three totals
                    // fall under Freight, TotalCost and TotalRetail. That takes 16 tabs with the
                    // location columns and 12 without.
                    if (LocationDataChkb.IsChecked == true)
                    {
                        tt += $"\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\tTotals:\t{tFreight}\t{tCost}\t{tRetail}";
                    }
                    else
                    {
                        tt += $"\n\t\t\t\t\t\t\t\t\t\t\t\tTotals:\t{tFreight}\t{tCost}\t{tRetail}";
                    }
                    // The report is placed on the clipboard as plain text, and the result is
                    // announced by speech.
                    Clipboard.SetData(DataFormats.Text, tt);
                    Utilities.SpeechFunctions.Speech.Say("Quote Data copied to Clipboard", 1);
                }
                catch (Exception x)
                {
                    Console.WriteLine(x.Message);
                }
            }
        }
        private void DateSearchCb_Checked(object sender, RoutedEventArgs e)
        {
            // Makes the date range inputs fully visible and clickable again.
            DateStack.Opacity = 1;
            DateStack.IsHitTestVisible = true;
        }
        private void DateSearchCb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Dims the date inputs to half opacity, blocks clicks on them and hides both calendars
            // so neither stays open while the inputs are disabled.
            DateStack.Opacity = .5;
            DateStack.IsHitTestVisible = false;
            Req_To_Calendar.Visibility = Visibility.Collapsed;
            Req_From_Calendar.Visibility = Visibility.Collapsed;
        }
        private void ResetSearch()
        {
            // Unchecks the date filter and sets the range to 01/01 through 12/31 of the current
            // year. It clears the company, project and quote number boxes, but the designer box
            // keeps its text. Then it searches from page 1.
            DateSearchCb.IsChecked = false;
            string year = DateTime.Now.Year.ToString();
            FromDateTb.Text = $"01/01/{year}";
            ToDateTb.Text = $"12/31/{year}";
            SearchCompanyNameTb.Text = string.Empty;
            SearchProjectNameTb.Text = string.Empty;
            SearchQuoteNumberTb.Text = string.Empty;
            

            RequestSearch(1);
        }
        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ResetSearch();
        }
        #endregion
        #region Page Control Events
        private void FirstBtn_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to page 1 and searches only when not already on that page.
            if (_PageNumber != 1)
            {
                _PageNumber = 1;
                RequestSearch(_PageNumber);
            }
        }
        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Moves back one page, never below page 1.
            if ((_PageNumber - 1) >= 1)
            {
                _PageNumber--;
                RequestSearch(_PageNumber);
            }
        }
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Moves forward while the next page is within the computed page count; past that
            // count, LastEntry jumps to the last page instead.
            double pageCount = Math.Ceiling(Convert.ToDouble(_RecordCount / _PageSize));

            if ((_PageNumber + 1) <= Convert.ToInt32(pageCount))
            {
                _PageNumber++;
                RequestSearch(_PageNumber);
            }
            else
            {
                LastEntry();
            }
        }
        private void LastEntry()
        {
            // Computes the last page as the ceiling of records over page size: 45 records at 20
            // per page gives 2.25, rounded up to page 3. It searches only when that page differs
            // from _PageNumber.
            double f1 = Convert.ToDouble(_RecordCount);
            double f2 = Convert.ToDouble(_PageSize);
            double result = (f1 / f2);
            double resultB = Math.Ceiling(result);
            if (resultB < result)
            {
                resultB++;
            }
            if (_PageNumber != Convert.ToInt32(resultB))
            {
                _PageNumber = Convert.ToInt32(resultB);
                RequestSearch(_PageNumber);
            }
        }
        private void LastBtn_Click(object sender, RoutedEventArgs e)
        {
            LastEntry();
        }
        private void LinesCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the chosen number of lines per page. The item's text is parsed as the page
            // size, with "All" mapped to 99999999. Any size above 1000 needs confirmation, and
            // declining resets LinesCb to index 5. When the sender isn't a ComboBox or there are
            // no records, the box is set to index 1 and no search runs.
            if(sender is ComboBox && _RecordCount > 0)
            {
                ComboBox selectionCb = sender as ComboBox;
                string selectedValue = (selectionCb.Items[selectionCb.SelectedIndex] as ComboBoxItem).Content.ToString();
                string selectValueStr = selectedValue;
                int selectValueInt = 0;

                if (selectedValue == "All")
                {
                    selectValueStr = "99999999";
                }

                // Text that doesn't parse leaves selectValueInt at 0.
                Int32.TryParse(selectValueStr, out selectValueInt);
                if (selectValueInt > 1000)
                {
                    MessageBoxResult result = MessageBox.Show(
                        $"Loading that many records may take a long time. Are you sure you wish to change the number of lines to {selectedValue}",
                        "Number of Lines", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        _PageSize = selectValueInt;
                        RequestSearch(1);
                    }
                    else
                    {
                        LinesCb.SelectedIndex = 5;
                    }
                }
                else
                {
                    _PageSize = selectValueInt;
                    RequestSearch(1);
                }
            }
            else
            {
                LinesCb.SelectedIndex = 1;
            }
        }
        #endregion
        #region Other Search Events
        private void SearchQuoteNumberTb_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Return in the quote number box searches from page 1.
            if (e.Key == Key.Return)
            {
                RequestSearch(1);
            }
        }
        #endregion
        #endregion
    }
}
