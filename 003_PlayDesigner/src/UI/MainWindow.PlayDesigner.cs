/*
 * Rebuilds one page of the quotes report in QuotesRepWindow. PopulateRequestsScroller turns the
 * search controls into a list of SearchCriteria and a "from|to" date range string. It fetches
 * quotes through SQL_Quavivan.GetPDQuotes from one or two tables chosen by _TableCbSelection and
 * sorts them by quote date, newest first. The whole result is kept in _ReportLinetems and
 * _RecordCount, and the three totals are summed over all of it. Only one page of rows is drawn
 * into QuotesLineItemStack, with each row and button tagged with its PDQuotesType so the click and
 * mouse handlers can reach the record. Window_SizeChanged is detached for the rebuild and attached
 * again at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using StringHelper;
using PlayDesigner.Utilities;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for QuotesRepWindow.xaml
    /// </summary>
    public partial class QuotesRepWindow : Window
    {
        /// <summary>
        /// pageNumber is 1-based and picks which slice of _PageSize records is drawn, while the
        /// totals, the export state and the bracketed count always describe every fetched record.
        /// Calling it again with a new pageNumber repeats the fetch as well as the drawing.
        /// </summary>
        private void PopulateRequestsScroller(MainWindow mw, string name, int pageNumber)
        {
            // Detaching here means Window_SizeChanged does not run while the stack is cleared and
            // refilled. Every path that reaches the end attaches it again, so it is not added
            // twice.
            SizeChanged -= Window_SizeChanged;

            // The list is replaced before the fetch. If a fetch throws before anything is
            // assigned, or _TableCbSelection matches no case, the list stays empty. In that case
            // no rows are drawn and the totals and count show zero.
            _ReportLinetems = new List<PDQuotesType>();
            QuotesLineItemStack.Children.Clear();
            CloseDetailsRow();

            // Every GetPDQuotes call below receives _MainWindow, so it must be stored before any
            // fetch.
            _MainWindow = mw;
            if (true)
            {
                DateTime dateTimeFrom = new DateTime();
                DateTime dateTimeTo = new DateTime();

                string dateRange = string.Empty;
                // The date filter is only built while DateStack accepts input. The raw text of
                // both boxes is joined with a pipe, for example "FromText|ToText". When the stack
                // is not hit-test visible, dateRange stays empty and is passed to every fetch that
                // way.
                if (DateStack.IsHitTestVisible == true)
                {
                    dateRange = string.Format("{0}|{1}", FromDateTb.Text, ToDateTb.Text);
                    dateTimeFrom = Strings.ConvertStringToDateTime(FromDateTb.Text);
                    dateTimeTo = Strings.ConvertStringToDateTime(ToDateTb.Text);
                }
                // Only the names CompanyName, ProjectName, QuoteNumber and QuoteType are added
                // here, and each is added at most once.
                List<SearchCriteria> scs = new List<SearchCriteria>();
                // A user whose class is not QUAVIVAN is always limited to their own company. A
                // QUAVIVAN user can pick a company or leave it blank to see all of them. With the
                // feature off, the user's own company is always applied.
                if (_QuavivanEnabled)
                {
                    // UserClass is upper-cased before the compare, so any casing of the class name
                    // counts. This also means UserClass must not be null.
                    if (PDU.Instance.UserClass.ToUpper() != "QUAVIVAN")
                    {
                        scs.Add(new SearchCriteria { Name = "CompanyName", Value = PDU.Instance.Company_Name });
                    }
                    else
                    {
                        // The selected combo item's text is used as the company value, and an
                        // empty selection adds no company filter.
                        if (CompanyNameCb.SelectionBoxItem.ToString() != string.Empty)
                            scs.Add(new SearchCriteria { Name = "CompanyName", Value = CompanyNameCb.SelectionBoxItem.ToString() });
                    }
                }
                else
                {
                    scs.Add(new SearchCriteria { Name = "CompanyName", Value = PDU.Instance.Company_Name });
                }
                // The project name and quote number are passed exactly as typed, with no trimming,
                // and only when the box is not empty.
                if (SearchProjectNameTb.Text != string.Empty) scs.Add(new SearchCriteria { Name = "ProjectName", Value = SearchProjectNameTb.Text });
                if (SearchQuoteNumberTb.Text != string.Empty) scs.Add(new SearchCriteria { Name = "QuoteNumber", Value = SearchQuoteNumberTb.Text });
                // IsChecked is a nullable bool, so an indeterminate checkbox counts as unchecked
                // and adds no QuoteType filter.
                if (ShowOriginalChkb.IsChecked == true) scs.Add(new SearchCriteria { Name = "QuoteType", Value = "Original" });
                // The list is empty only for a QUAVIVAN user who has no company, project, quote
                // number or Original filter set. In that case null is passed as the criteria
                // instead of an empty list.
                if (scs.Count > 0)
                {
                    try
                    {
                        // _TableCbSelection decides which table or tables are read. Any value
                        // other than these five cases leaves _ReportLinetems as the empty list
                        // made above.
                        switch (_TableCbSelection)
                        {
                            // "All" reads the rep table first and then the internal table, and
                            // puts both into one list before sorting.
                            case "All":
                                 _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                // If this second fetch throws, _ReportLinetems still holds only
                                // the rep table rows, in fetch order, and those are what get
                                // drawn.
                                List<PDQuotesType> pdQuotesType = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (pdQuotesType == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    pdQuotesType = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                 _ReportLinetems.AddRange(pdQuotesType);
                                // This is the same list object and not a copy, so it already
                                // contains the rows added by AddRange just above.
                                List<PDQuotesType> pdQuotesType1 = _ReportLinetems;

                                // DateTime.Parse uses the current culture. If any QuoteDate cannot
                                // be parsed, the exception lands in the catch below before
                                // the assignment on the next line. The merged list is then kept in
                                // fetch order, not date order.
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes = from ln in pdQuotesType1
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                // OrderByDescending is a stable sort. Quotes with equal dates
                                // therefore keep their fetch order, with rep table rows ahead of
                                // internal ones.
                                _ReportLinetems = pdQuotesTypes.ToList();
                                break;
                            // This case reads only the internal quotes table. It is sorted the
                            // same way as "All".
                            case "PDQuotes":
                                 _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 while (_ReportLinetems == null)
                                 {
                                     Utilities.Utilities.ThreadDelay();
                                     _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 }
                                List<PDQuotesType> pdQuotesTypes1 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes2 = from ln in pdQuotesTypes1
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                 _ReportLinetems = pdQuotesTypes2.ToList();
                                break;
                            // This case reads only the internal archive table. Because the
                            // selection contains "Archive", the PDF button is left off each row
                            // below.
                            case "PDQuotes.Archive":
                                 _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesArchiveTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 while (_ReportLinetems == null)
                                 {
                                     Utilities.Utilities.ThreadDelay();
                                     _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesArchiveTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 }
                                List<PDQuotesType> pdQuotesTypes3 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes4 = from ln in pdQuotesTypes3
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                 _ReportLinetems = pdQuotesTypes4.ToList();
                                break;
                            // This case reads only the rep quotes table. These rows are drawn in
                            // blue shades because their SourceTable is not one of the internal
                            // names.
                            case "PDRepQuotes":
                                 _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 while (_ReportLinetems == null)
                                 {
                                     Utilities.Utilities.ThreadDelay();
                                     _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 }
                                 List<PDQuotesType> pdQuotesTypes5 = _ReportLinetems;
                                 IOrderedEnumerable<PDQuotesType> pdQuotesTypes6 = from ln in pdQuotesTypes5
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                 _ReportLinetems = pdQuotesTypes6.ToList();
                                break;
                            // This case reads only the rep archive table. It is both an archive
                            // selection and a rep source, so rows get no PDF button and take the
                            // blue colours.
                            case "PDRepQuotes.Archive":
                                 _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesArchiveTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 while (_ReportLinetems == null)
                                 {
                                     Utilities.Utilities.ThreadDelay();
                                     _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesArchiveTableName, scs, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                 }
                                List<PDQuotesType> pdQuotesTypes7 = _ReportLinetems;
                                 IOrderedEnumerable<PDQuotesType> pdQuotesTypes8 = from ln in pdQuotesTypes7
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                 _ReportLinetems = pdQuotesTypes8.ToList();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is shown and the method goes on. Totals and rows are then
                        // built from whatever _ReportLinetems held when the exception was thrown.
                        MessageBox.Show(ex.Message);
                    }
                }
                else
                {
                    // This branch makes the same fetches as the one above, but passes null in
                    // place of the criteria list.
                    try
                    {
                        switch (_TableCbSelection)
                        {
                            case "All":
                                _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                List<PDQuotesType> pdQuotesType = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (pdQuotesType == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    pdQuotesType = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                _ReportLinetems.AddRange(pdQuotesType);
                                List<PDQuotesType> pdQuotesType1 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes = from ln in pdQuotesType1
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                _ReportLinetems = pdQuotesTypes.ToList();
                                break;
                            case "PDQuotes":
                                _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                List<PDQuotesType> pdQuotesTypes1 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes2 = from ln in pdQuotesTypes1
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                _ReportLinetems = pdQuotesTypes2.ToList();
                                break;
                            case "PDQuotes.Archive":
                                _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesArchiveTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _InternalQuotesArchiveTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                List<PDQuotesType> pdQuotesTypes3 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes4 = from ln in pdQuotesTypes3
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                _ReportLinetems = pdQuotesTypes4.ToList();
                                break;
                            case "PDRepQuotes":
                                _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                List<PDQuotesType> pdQuotesTypes5 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes6 = from ln in pdQuotesTypes5
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                _ReportLinetems = pdQuotesTypes6.ToList();
                                break;
                            case "PDRepQuotes.Archive":
                                _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesArchiveTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                while (_ReportLinetems == null)
                                {
                                    Utilities.Utilities.ThreadDelay();
                                    _ReportLinetems = SQL_Quavivan.GetPDQuotes(_MainWindow, false, _RepQuotesArchiveTableName, null, dateRange, _ShowActive, _ShowInactive).Values.ToList();
                                }
                                List<PDQuotesType> pdQuotesTypes7 = _ReportLinetems;
                                IOrderedEnumerable<PDQuotesType> pdQuotesTypes8 = from ln in pdQuotesTypes7
                                                              orderby DateTime.Parse(ln.QuoteDate) descending
                                                              select ln;
                                _ReportLinetems = pdQuotesTypes8.ToList();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }

                // All three sums cover every fetched record, not just the current page. For
                // example, retail values of 100, 250.5 and 0 give 350.5, which
                // ConvertToCurrencyText then formats.
                if (_ReportLinetems != null)
                {
                    double total_retail = 0.0;
                    double total_cost = 0.0;
                    double total_freight = 0.0;

                    foreach (PDQuotesType line in _ReportLinetems)
                    {
                        total_retail += line.TotalRetailValue;
                        total_cost += line.TotalCostValue;
                        total_freight += line.TotalFreightValue;
                    }
                    RetailTotalTb.Text = Numbers.ConvertToCurrencyText(total_retail);
                    CostTotalTb.Text = Numbers.ConvertToCurrencyText(total_cost);
                    FreightTotalTb.Text = Numbers.ConvertToCurrencyText(total_freight);

                    // qtcount counts the rows drawn on this page only. It supplies both the row
                    // numbers and the first number of the count text.
                    double qtcount = 0.0;

                    // _RecordCount holds the full number of matched records across all pages.
                    _RecordCount = _ReportLinetems.Count();
                    
                    // Export is enabled only when at least one record matched. Otherwise the stack
                    // is dimmed to half opacity and stops taking clicks.
                    if (_RecordCount > 0)
                    {
                        ExportStack.Opacity = 1.0;
                        ExportStack.IsHitTestVisible = true;
                    }
                    else
                    {
                        ExportStack.Opacity = 0.5;
                        ExportStack.IsHitTestVisible = false;
                    }
                   
                    var ns = 1;
                    if (pageNumber > 1) ns = (_PageSize * (pageNumber - 1)) + 1;

                    // The slice skips (pageNumber - 1) * _PageSize records. For example, with a
                    // page size of 50 and page 3, it skips 100 records and draws records 101 to
                    // 150. A last page may hold fewer, and LINQ treats a negative skip count as
                    // zero.
                    var slice = _ReportLinetems
                    .Skip((pageNumber - 1) * _PageSize)
                    .Take(_PageSize);

                    // Dispatcher.Invoke runs the delegate synchronously and only returns once it
                    // has finished. That is why qtcount is final when the count text is set after
                    // it, even at ContextIdle priority.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (PDQuotesType line in slice)
                        {
                            // The row's Tag holds its PDQuotesType, so the mouse handlers attached
                            // below can read the record from the sender.
                            StackPanel sp = new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Height = 23,
                                Background = Brushes.Transparent,
                                Margin = new Thickness(2, 0, 0, 3),
                                Tag = line
                            };

                            FontWeight fnt = FontWeights.Normal;
                            // Colour depends on table and state. Internal PDQuotes rows are black
                            // when Active is "1" and gray otherwise. Rep table rows, live or
                            // archived, are blue or cornflower blue. PDQuotes.Archive rows are
                            // always gray.
                            Brush color = line.Active == "1" ? Brushes.Black : Brushes.Gray;
                            if (line.SourceTable != "PDQuotes" && line.SourceTable != "PDQuotes.Archive")
                            {
                                if (line.Active == "1")
                                    color = Brushes.Blue;
                                else
                                    color = Brushes.CornflowerBlue;
                            }
                            else if (line.SourceTable == "PDQuotes.Archive")
                            {
                                color = Brushes.Gray;
                            }

                            // The number is qtcount + 1, so numbering starts again at 1 on every
                            // page instead of showing the record's place in the full list.
                            CreateTextBoxInStackPanel(Convert.ToString(qtcount + 1), fnt, color, "#", 0, NumberBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(line.QuoteDate, fnt, color, "QuoteDate", 0, QuoteDateBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(line.QuoteNumber, fnt, color, "QuoteNumber", 0, QuoteNumberBtn, sp, Visibility.Visible);
                            // ToUpper is called on QuoteType, SalesContactResponsible, ProjectName
                            // and ProjectType, so these fields must not be null. This code runs
                            // outside the try blocks above, so an exception here is not caught by
                            // them.
                            CreateTextBoxInStackPanel(line.QuoteType.ToUpper(), fnt, color, "QuoteType", 0, QuoteTypeBtn, sp, Visibility.Visible);
                            // The username cell is added only when its header button is shown, so
                            // the cells stay in line with the visible column headers.
                            if (UsernameBtn.Visibility == Visibility.Visible)
                            {
                                CreateTextBoxInStackPanel(line.PDUsername, fnt, color, "Username", 0, UsernameBtn, sp, Visibility.Visible);
                            }
                            CreateTextBoxInStackPanel(line.SalesContactResponsible.ToUpper(), fnt, color, "SalesContactResponsible", 0, SalesRepBtn, sp, Visibility.Visible);
                            // The distributor column shows the abbreviation from
                            // GetRepAbbrevFromCompanyName rather than the full company name.
                            string repAbbrev = GetRepAbbrevFromCompanyName(line.CompanyName);
                            CreateTextBoxInStackPanel(repAbbrev, fnt, color, "Distributor", 0, RepAbbrevBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(line.ProjectName.ToUpper(), fnt, color, "ProjectName", 0, ProjectNameBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(line.ProjectNumber, fnt, color, "ProjectNumber", 0, ProjectNumberBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(line.ProjectType.ToUpper(), fnt, color, "ProjectType", 0, ProjectTypeBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(line.OrderRetailValue), fnt, color, "OrderRetail", 0, OrderRetailBtn, sp, Visibility.Visible);
                            CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(line.OrderCostValue), fnt, color, "OrderCost", 0, OrderCostBtn, sp, Visibility.Visible);
                            // This freight cell shows TotalFreightValue, the same value that was
                            // summed into FreightTotalTb above.
                            CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(line.TotalFreightValue), fnt, color, "Freight", 0, FreightBtn, sp, Visibility.Visible);
                            // Contains("Archive") matches both archive selections, so no archived
                            // row gets a PDF button. The button's Tag lets PDFBtn_Click find the
                            // quote.
                            if (!_TableCbSelection.Contains("Archive"))
                            {
                                Button pdf = new Button
                                {
                                    Content = "\xEA90",
                                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Foreground = color,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(5, 0, 0, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    ToolTip = string.Format("Quote {0} PDF", line.QuoteNumber),
                                    Tag = line
                                };
                                pdf.Click += PDFBtn_Click;
                                sp.Children.Add(pdf);
                            }

                            // The trash button appears on every row of a non-archive table. In an
                            // archive table it appears only when the user name equals DevUser.
                            if (!_TableCbSelection.Contains("Archive") || ((_TableCbSelection.Contains("Archive") && PDU.Instance.User_Name == PDU.Instance.DevUser)))
                            {
                                // The tooltip reads Trash for an active quote (Active equal to
                                // "1") and Restore for any other Active value. The same
                                // TrashBtn_Click handler serves both.
                                Button trash = new Button
                                {
                                    Content = "\xE107",
                                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Foreground = color,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(5, 0, 0, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    ToolTip = line.Active == "1" ? string.Format("Trash Quote {0}", line.QuoteNumber) : string.Format("Restore Quote {0}", line.QuoteNumber),
                                    Tag = line
                                };
                                trash.Click += TrashBtn_Click;
                                sp.Children.Add(trash);
                            }
                            // The delete button depends only on the user name matching DevUser,
                            // not on which table is selected. Unlike the other buttons, it has no
                            // left margin.
                            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                            {
                                Button delete = new Button
                                {
                                    Content = "\xE106",
                                    FontFamily = new FontFamily("Segoe MDL2 Assets"),
                                    FontWeight = FontWeights.Normal,
                                    Foreground = color,
                                    Background = Brushes.Transparent,
                                    BorderThickness = new Thickness(0),
                                    Margin = new Thickness(0, 0, 0, 0),
                                    HorizontalContentAlignment = HorizontalAlignment.Center,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Width = 20,
                                    Height = 22,
                                    ToolTip = string.Format("Delete Quote {0}", line.QuoteNumber),
                                    Tag = line
                                };
                                delete.Click += DeleteBtn_Click;
                                sp.Children.Add(delete);
                            }
                            // These handlers are attached to each new row. The cleared rows were
                            // removed from the stack together with their handlers.
                            sp.MouseEnter += LineItemStack_MouseEnter;
                            sp.MouseLeave += LineItemStack_MouseLeave;
                            sp.MouseLeftButtonDown += LineItemStack_MouseLeftButtonDown;
                            sp.MouseRightButtonDown += LineItemStack_MouseRightButtonDown;

                            // Rows are added in slice order, which is the newest-first order from
                            // the sort, or fetch order if the sort threw.
                            QuotesLineItemStack.Children.Add(sp);
                            qtcount++;
                        }
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    
                    // The text shows the rows on this page followed by the total in brackets. For
                    // example, with 120 records, a page size of 50 and page 3, it reads "20
                    // [120]".
                    Quotes_CountTb.Text = string.Format("{0} [{1}]", qtcount.ToString(), _RecordCount);
                    
                    // This is reached after every rebuild, even when no record matched.
                    SizeChanged += Window_SizeChanged;
                }
            }
        }
    }
}
