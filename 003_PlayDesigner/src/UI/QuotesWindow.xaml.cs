/*
 * Lists saved quotes from a selectable set of quote tables, filtered by search fields and a date
 * range, one page at a time. Each row is built from read-only text boxes plus action buttons. The
 * constructor sets a default date range for the current year, shows the source selector only to
 * privileged users, and can start a search at once. PopulateRequestsScroller fetches all matches
 * through SQL_Quavivan.GetPDQuotes, sorts them newest first, and totals them. It then builds rows
 * for the requested page only. The table combo box changes which table set later searches read,
 * and it offers a refresh once the window counts as open.
 */
using GraphicsHelper;
using Ionic.Zip;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Exports;
using PlayDesigner.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SQLTables;
using Label = System.Windows.Controls.Label;
using MenuItem = System.Windows.Controls.MenuItem;

namespace PlayDesigner.UI
{
    /// <summary>
    /// Interaction logic for QuotesWindow.xaml
    /// </summary>
    public partial class QuotesWindow : Window
    {
        #region Variables
        /// <summary>
        /// Passed to every quote query, and its DesignMgrs list decides, together with the dev user
        /// check, who sees the source selector, archive trash buttons and delete buttons;
        /// PopulateRequestsScroller overwrites it with the window it is given.
        /// </summary>
        private MainWindow _MainWindow = null;
        /// <summary>
        /// Stays null when the constructor receives no print preview object.
        /// </summary>
        private DesignQuoteSystem _QPP = null;
        private StackPanel _VerticalStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(2, 3, 0, 0) };
        private double _LoadTime = 0;
        private string _SortBy = "NONE";
        /// <summary>
        /// Holds the full, unpaged result of the last search; totals are summed over all of it
        /// while only one page slice becomes rows, and it is replaced with an empty list at the
        /// start of each population, so a fetch that throws leaves it empty and the empty-result
        /// branch runs.
        /// </summary>
        private List<PDQuotesType> _ReportLinetems = new List<PDQuotesType>();
        public string ErrorMessage { get; set; }
        private double Full_Screen_Width = System.Windows.SystemParameters.VirtualScreenWidth;

        private bool _Selected = false;
        private PDQuotesType _SelectedQuote;
        private string _LineItemFont = "Calibri";

        /// <summary>
        /// Paging state: page n shows entries (n-1)*_PageSize through n*_PageSize-1 of the sorted
        /// results, and _RecordCount keeps the size of the whole result set for the count text.
        /// </summary>
        private int _PageNumber = 1;
        private int _PageSize = 20;
        private int _RecordCount = 0;

        public double LoadTime { get => _LoadTime; set => _LoadTime = value; }
        /// <summary>
        /// Backed by _LineItemVSpacing, declared with the export fields below.
        /// </summary>
        public double LineItemVSpacing { get => _LineItemVSpacing; set => _LineItemVSpacing = value; }

        private StackPanel _SelectedLineItem = new StackPanel();
        private List<PDQuotesType> _PlayDesignerQuotes = new List<PDQuotesType>();
        /// <summary>
        /// Key of the quote table set to search; starts as "PDQuotes", is replaced by the Tag of
        /// the chosen TableCb item, is passed to GetPDQuotes, and any value containing "Archive"
        /// changes which row buttons are built.
        /// </summary>
        private string _QuotesTableName = "PDQuotes";
        /// <summary>
        /// Passed to GetPDQuotes with _ShowInactive to say whether active and inactive quotes are
        /// wanted.
        /// </summary>
        private bool _ShowActive = true;
        private bool _ShowInactive = false;
        private bool _ShowOriginal = false;
        /// <summary>
        /// Maps each source key to the table names of its four parts (Quotes, Details, Components,
        /// Shipping); in every entry the Quotes name equals the key, and the archive and PCD sets
        /// add their suffix to each table name.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> QuoteDataSource = new Dictionary<string, Dictionary<string, string>>()
        {
            { "PDQuotes", new Dictionary<string, string >(){ { "Quotes", "PDQuotes" },{ "Details", "PDQuoteDetails" }, { "Components", "PDQuoteComponents" }, { "Shipping", "PDQuotesShipping" } } },
            { "PDRepQuotes", new Dictionary<string, string >(){ { "Quotes", "PDRepQuotes" },{ "Details", "PDRepQuoteDetails" }, { "Components", "PDRepQuoteComponents" }, { "Shipping", "PDRepQuotesShipping" } } },
            { "PDQuotes.Archive", new Dictionary<string, string >(){ { "Quotes", "PDQuotes.Archive" },{ "Details", "PDQuoteDetails.Archive" }, { "Components", "PDQuoteComponents.Archive" }, { "Shipping", "PDQuotesShipping.Archive" } } },
            { "PDRepQuotes.Archive", new Dictionary<string, string >(){ { "Quotes", "PDRepQuotes.Archive" },{ "Details", "PDRepQuoteDetails.Archive" }, { "Components", "PDRepQuoteComponents.Archive" }, { "Shipping", "PDRepQuotesShipping.Archive" } } },
            { "PDQuotes.PCD", new Dictionary<string, string >(){ { "Quotes", "PDQuotes.PCD" },{ "Details", "PDQuoteDetails.PCD" }, { "Components", "PDQuoteComponents.PCD" }, { "Shipping", "PDQuotesShipping.PCD" } } },
        };

        #region Quote Export Variables
        /// <summary>
        /// Line caps for exported PDF pages: the first page takes 23 lines and each later page 34.
        /// </summary>
        int MaxLinesPerFirstPage = 23;
        int MaxLinesPerAdditionalPage = 34;
        private double _LineItemVSpacing = 15.5;
        /// <summary>
        /// PDF fonts are created once with the window and reused for every export.
        /// </summary>
        XFont xFont_A18B = new XFont("Arial", 18, XFontStyleEx.Bold);
        XFont xFont_A14B = new XFont("Arial", 14, XFontStyleEx.Bold);
        XFont xFont_A10B = new XFont("Arial", 10, XFontStyleEx.Bold);
        XFont xFont_A10 = new XFont("Arial", 10);
        XFont xFont_A9 = new XFont("Arial", 9);
        XFont xFont_C9 = new XFont("Courier New", 9);
        XFont xFont_C8i = new XFont("Courier New", 8, XFontStyleEx.Italic);
        XFont xFont_C8 = new XFont("Courier New", 8);
        double LineItemRowHeight = 26;
        #endregion

        #endregion

        public Order CurrentOrder { get; set; } = new Order();

        /// <summary>
        /// Gates the refresh prompt in TableCb_SelectionChanged: true from construction when opened
        /// for searching, otherwise only after the content has first rendered, so selection changes
        /// made before then switch tables silently.
        /// </summary>
        private bool _open = false;
        private XColor xTbNonKCD_ForegroundColor = new XColor() { A = 255, R = 0, G = 90, B = 255 };

        #region Constructors
        public QuotesWindow(MainWindow mw, DesignQuoteSystem quotePrintPreview, bool searchQuotes)
        {
            // Must come first, since the lines below read and set named XAML controls.
            InitializeComponent();

            _MainWindow = mw;
            // The same dev user or design manager check also gates the delete buttons, and the
            // trash buttons on archive tables, in the row builder.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser || _MainWindow.DesignMgrs.Contains(PDU.Instance.User_Name)) SourceStack.Visibility = Visibility.Visible;
            else SourceStack.Visibility = Visibility.Collapsed;

            _open = searchQuotes;

            // Default range covers the whole current year as January 1 through December 31 in
            // M/D/YYYY text, set before any search so the first search already uses it.
            DateTime dt = System.DateTime.Now;
            FromDateTb.Text = string.Format("1/1/{0}", dt.Year);
            ToDateTb.Text = string.Format("12/31/{0}", dt.Year);

            if (!searchQuotes)
                ToggleInterface(false);

            // A null argument leaves _QPP null rather than clearing it.
            if (quotePrintPreview != null)
                _QPP = quotePrintPreview;

            // Runs after the date defaults and _open are set, so the initial search sees both.
            if (searchQuotes)
                RequestSearch(1);
        }

        /// <summary>
        /// Marks the window open so later table changes ask about refreshing, then runs the size
        /// handling once the content is laid out.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _open = true;
            WindowSizeChanged();
        }
        #endregion

        #region For Both
        //Create TextBox Content -------------------------------------------------------------------------
        private void CreateTextBoxInStackPanel(string text, FontWeight fontweight, Brush fontColor, string tagText, double width, System.Windows.Controls.Button button, StackPanel destinationStack, Visibility visibility = Visibility.Visible)
        {
            // Each cell copies width, margin and horizontal alignment from its column header
            // button so rows line up under the headers; a width of 0 means use the button's width,
            // the Tag names the column, and hit testing is off so mouse events fall through to the
            // row StackPanel.
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = width != 0 ? width : button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = fontweight,
                FontFamily = new System.Windows.Media.FontFamily(_LineItemFont),
                Foreground = fontColor,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                Background = System.Windows.Media.Brushes.Transparent,
                Visibility = visibility,
                IsHitTestVisible = false,
                Tag = tagText
            };

            destinationStack.Children.Add(tb);
        }

        //Create Combo Content -----------------------------------------------------------------------------------------

        private void CreateComboBoxInStackPanel(string status, string tagText, System.Windows.Controls.Button button, StackPanel destinationStack, bool minimal, Visibility visibility)
        {
        }

        ////Methods -----------------------------------
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Expects the chosen item's Tag to be a List<object> holding the target TextBox at
            // index 0 and a property name at index 1; the box gets the first letter of the status
            // in upper case, e.g. "pending" becomes "P".
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                ComboBoxItem cbi = cb.Items[cb.SelectedIndex] as ComboBoxItem;

                if(cbi.Tag is List<object>)
                {
                    List<object> tagContents = cbi.Tag as List<object>;
                    TextBox tb = tagContents[0] as TextBox;
                    string status = cbi.Content.ToString();
                    string propName = tagContents[1] as string;

                    tb.Text = status.Substring(0, 1).ToUpper();
                }
                
            }
        }

        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The table key comes from the item's Tag and is stored before the prompt, so a "No"
            // answer still makes the next search read the new table set.
            ComboBoxItem cbi = TableCb.Items[TableCb.SelectedIndex] as ComboBoxItem;
            _QuotesTableName = cbi.Tag.ToString();

            if (_open)
            {
                MessageBoxResult quickPrompt = MessageBox.Show(string.Format("Refresh Quotes"), "Refresh Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (quickPrompt == MessageBoxResult.Yes) 
                {
                    RequestSearch(1);
                }
            }

        }
        #endregion

        #region Screen Population

        /// <summary>
        /// Rebuilds the list for one page: clears old rows and the details row, builds criteria
        /// from the search fields, fetches and sorts all matches, sums totals over the whole
        /// result, then builds rows for the page slice and updates the count text.
        /// </summary>
        private void PopulateRequestsScroller(MainWindow mw, string name, int pageNumber)
        {
            // Window_SizeChanged is detached for the rebuild and reattached at the end, so it does
            // not run while the row list is being cleared and refilled.
            this.SizeChanged -= Window_SizeChanged;
            _ReportLinetems = new List<PDQuotesType>(); ;
            QuotesLineItemStack.Children.Clear();
            CloseDetailsRow();

            _MainWindow = mw;
            bool hasLineItems = true;

            if (hasLineItems)
            {
                DateTime start = new DateTime();
                DateTime end = new DateTime();
                string dateString = string.Empty;

                // Dates only apply while the date area is hit-testable; otherwise dateString stays
                // empty. When they apply, both fields are joined with "|", giving "from|to" in the
                // form the boxes hold.
                if (DateStack.IsHitTestVisible)
                {
                    dateString = string.Format("{0}|{1}", FromDateTb.Text, ToDateTb.Text);
                    start = Strings.ConvertStringToDateTime(FromDateTb.Text);
                    end = Strings.ConvertStringToDateTime(ToDateTb.Text);
                }

                // Each non-empty search box becomes one name/value criterion, and the checked
                // original box adds QuoteType = "Original"; with no criteria the else branch
                // queries with true and a null criteria list instead.
                List<SearchCriteria> searchCriteria = new List<SearchCriteria>();
                if (SearchCompanyNameTb.Text != string.Empty) searchCriteria.Add(new SearchCriteria() { Name = "CompanyName", Value = SearchCompanyNameTb.Text });
                if (SearchProjectNameTb.Text != string.Empty) searchCriteria.Add(new SearchCriteria() { Name = "ProjectName", Value = SearchProjectNameTb.Text });
                if (SearchQuoteNumberTb.Text != string.Empty) searchCriteria.Add(new SearchCriteria() { Name = "QuoteNumber", Value = SearchQuoteNumberTb.Text });
                if (SearchDesignerTb.Text != string.Empty) searchCriteria.Add(new SearchCriteria() { Name = "Designer", Value = SearchDesignerTb.Text });
                if (ShowOriginalChkb.IsChecked.GetValueOrDefault()) searchCriteria.Add(new SearchCriteria() { Name = "QuoteType", Value = "Original" });

                if (searchCriteria.Count > 0)
                {
                    try
                    {
                        _ReportLinetems = Utilities.SQL_Quavivan.GetPDQuotes(_MainWindow, false, _QuotesTableName, searchCriteria, dateString, _ShowActive, _ShowInactive).Values.ToList();
                        while (_ReportLinetems == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _ReportLinetems = Utilities.SQL_Quavivan.GetPDQuotes(_MainWindow, false, _QuotesTableName, searchCriteria, dateString, _ShowActive, _ShowInactive).Values.ToList();
                        }
                        // Sorting newest first by parsed QuoteDate fixes the order the page slices
                        // below are cut from; any exception in the fetch or sort is swallowed
                        // here.
                        _ReportLinetems = _ReportLinetems.OrderByDescending(ln => DateTime.Parse(ln.QuoteDate)).ToList();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        _ReportLinetems = Utilities.SQL_Quavivan.GetPDQuotes(_MainWindow, true, _QuotesTableName, null, dateString, _ShowActive, _ShowInactive).Values.ToList();
                        while (_ReportLinetems == null)
                        {
                            Utilities.Utilities.ThreadDelay();
                            _ReportLinetems = Utilities.SQL_Quavivan.GetPDQuotes(_MainWindow, true, _QuotesTableName, null, dateString, _ShowActive, _ShowInactive).Values.ToList();
                        }
                        _ReportLinetems = _ReportLinetems.OrderByDescending(ln => DateTime.Parse(ln.QuoteDate)).ToList();
                    }
                    catch
                    {
                    }
                }

                // On an empty result this block is skipped and the else branch below resets the
                // totals, count text and export buttons.
                if (_ReportLinetems.Count > 0)
                {
                    // Totals cover every matching quote, not just the rows on the current page.
                    double retail = 0;
                    double cost = 0;
                    double freight = 0;
                    foreach (PDQuotesType quote in _ReportLinetems)
                    {
                        retail += quote.TotalRetailValue;
                        cost += quote.TotalCostValue;
                        freight += quote.TotalFreightValue;
                    }

                    RetailTotalTb.Text = Numbers.ConvertToCurrencyText(retail);
                    CostTotalTb.Text = Numbers.ConvertToCurrencyText(cost);
                    FreightTotalTb.Text = Numbers.ConvertToCurrencyText(freight);


                    // Counts the rows built for this page; the "#" column shows qtcount + 1, its
                    // position within the current page.
                    double qtcount = 0;
                    _RecordCount = _ReportLinetems.Count();

                    if (_RecordCount > 0)
                    {
                        ExportStack.Opacity = 1;
                        ExportStack.IsHitTestVisible = true;
                    }
                    else
                    {
                        ExportStack.Opacity = 0.5;
                        ExportStack.IsHitTestVisible = false;
                    }

                    int count = 1;
                    if (pageNumber > 1) count = (_PageSize * (pageNumber - 1)) + 1;

                    // With _PageSize 20, page 3 skips 40 entries and takes up to 20, i.e. results
                    // 41 to 60; a page past the end yields an empty slice and no rows.
                    IEnumerable<PDQuotesType> slice = _ReportLinetems.Skip((pageNumber - 1) * _PageSize).Take(_PageSize);

                    // Invoke is synchronous, so all rows are added and qtcount is final before the
                    // count text is set after this call.
                    this.Dispatcher.Invoke(() =>
                    {

                    foreach (PDQuotesType orderLine in slice)
                    {
                        StackPanel stack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Height = 23, Background = System.Windows.Media.Brushes.Transparent, Margin = new Thickness(2, 0, 0, 3), Tag = orderLine };
                        FontWeight fontWeight = FontWeights.Normal;
                        // Active quotes ("1") are black and others gray; quotes from a PDRepQuotes
                        // source override this with blue when active and cornflower blue when not.
                        Brush foreColor = orderLine.Active == "1" ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.Gray;

                        if(orderLine.SourceTable.Contains("PDRepQuotes"))
                        {
                            if (orderLine.Active == "1") foreColor = System.Windows.Media.Brushes.Blue;
                            else foreColor = System.Windows.Media.Brushes.CornflowerBlue;
                        }

                        // Rows turn bold only when the quote has no unlocked items and its source
                        // table is not plain "PDQuotes".
                        if (!orderLine.HasUnlockedItems && orderLine.SourceTable != "PDQuotes") fontWeight = FontWeights.Bold;

                        // Each cell's Tag names its column, and its width and alignment follow the
                        // header button passed alongside it.
                        CreateTextBoxInStackPanel((qtcount + 1).ToString(), fontWeight, foreColor, "#", 0, NumberBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.QuoteDate, fontWeight, foreColor, "QuoteDate", 0, QuoteDateBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.QuoteNumber, fontWeight, foreColor, "QuoteNumber", 0, QuoteNumberBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.QuoteType, fontWeight, foreColor, "QuoteType", 0, QuoteTypeBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.CompanyName, fontWeight, foreColor, "CompanyName", 0, CompanyNameBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.SalesContactResponsible, fontWeight, foreColor, "SalesContactResponsible", 0, SalesRepBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.ProjectName, fontWeight, foreColor, "ProjectName", 0, ProjectNameBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.ProjectNumber, fontWeight, foreColor, "ProjectNumber", 0, ProjectNumberBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(orderLine.ProjectType, fontWeight, foreColor, "ProjectType", 0, ProjectTypeBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(orderLine.OrderRetailValue), fontWeight, foreColor, "OrderRetail", 0, OrderRetailBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(orderLine.OrderCostValue), fontWeight, foreColor, "OrderCost", 0, OrderCostBtn, stack, Visibility.Visible);
                        CreateTextBoxInStackPanel(Numbers.ConvertToCurrencyText(orderLine.TotalFreightValue), fontWeight, foreColor, "Freight", 0, FreightBtn, stack, Visibility.Visible);

                            // Outside archive tables, non-rep quotes get a load button and rep
                            // quotes get a PDF button; archive rows get neither.
                            if (!_QuotesTableName.Contains("Archive"))
                            {
                                if (orderLine.SourceTable != "PDRepQuotes" && orderLine.SourceTable != "PDRepQuotes.Archive")
                                {
                                    System.Windows.Controls.Button LoadBtn = new System.Windows.Controls.Button()
                                    {
                                        Content = "\xE118",
                                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                        FontWeight = System.Windows.FontWeights.Normal,
                                        Foreground = foreColor,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        Margin = new Thickness(5, 0, 0, 0),
                                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                        Width = 20,
                                        Height = 22,
                                        ToolTip = string.Format("Load Quote {0}", orderLine.QuoteNumber),
                                        Tag = orderLine
                                    };

                                    LoadBtn.Click += new RoutedEventHandler(LoadBtn_Click);
                                    stack.Children.Add(LoadBtn);
                                }

                                if (orderLine.SourceTable == "PDRepQuotes" || orderLine.SourceTable == "PDRepQuotes.Archive")
                                {
                                    System.Windows.Controls.Button PdfBtn = new System.Windows.Controls.Button()
                                    {
                                        Content = "\xEA90",
                                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                        FontWeight = System.Windows.FontWeights.Normal,
                                        Foreground = foreColor,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        Margin = new Thickness(5, 0, 0, 0),
                                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                        Width = 20,
                                        Height = 22,
                                        ToolTip = string.Format("Quote {0} PDF", orderLine.QuoteNumber),
                                        Tag = orderLine
                                    };

                                    PdfBtn.Click += new RoutedEventHandler(PDFBtn_Click);
                                    stack.Children.Add(PdfBtn);
                                }
                            }

                            // Rep quotes never get trash or delete buttons. The dark red delete
                            // button needs the dev user or a design manager, whatever the table.
                            if (orderLine.SourceTable != "PDRepQuotes" && orderLine.SourceTable != "PDRepQuotes.Archive")
                            {
                                // Reduces to: the table is not an archive, or the user is the dev
                                // user or a design manager.
                                if (!_QuotesTableName.Contains("Archive") || (_QuotesTableName.Contains("Archive") && (PDU.Instance.User_Name == PDU.Instance.DevUser || _MainWindow.DesignMgrs.Contains(PDU.Instance.User_Name))))
                                {
                                    System.Windows.Controls.Button TrashBtn = new System.Windows.Controls.Button()
                                    {
                                        Content = "\xE107",
                                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                        FontWeight = System.Windows.FontWeights.Normal,
                                        Foreground = foreColor,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        Margin = new Thickness(5, 0, 0, 0),
                                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                        Width = 20,
                                        Height = 22,
                                        ToolTip = string.Format("Trash Quote {0}", orderLine.QuoteNumber),
                                        Tag = orderLine
                                    };

                                    TrashBtn.Click += new RoutedEventHandler(TrashBtn_Click);
                                    stack.Children.Add(TrashBtn);
                                }

                                if (PDU.Instance.User_Name == PDU.Instance.DevUser || _MainWindow.DesignMgrs.Contains(PDU.Instance.User_Name))
                                {
                                    System.Windows.Controls.Button DeleteBtn = new System.Windows.Controls.Button()
                                    {
                                        Content = "\xE106",
                                        FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                                        FontWeight = System.Windows.FontWeights.Normal,
                                        Foreground = System.Windows.Media.Brushes.DarkRed,
                                        Background = Brushes.Transparent,
                                        BorderThickness = new Thickness(0),
                                        Margin = new Thickness(0, 0, 0, 0),
                                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center,
                                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                                        Width = 20,
                                        Height = 22,
                                        ToolTip = string.Format("Delete Quote {0}", orderLine.QuoteNumber),
                                        Tag = orderLine
                                    };

                                    DeleteBtn.Click += new RoutedEventHandler(DeleteBtn_Click);
                                    stack.Children.Add(DeleteBtn);
                                }
                            }
                           
                            // Handlers sit on the row StackPanel, whose Tag holds the quote, and
                            // the cells pass clicks through because they are not hit-testable.
                            stack.MouseEnter += LineItemStack_MouseEnter;
                            stack.MouseLeave += LineItemStack_MouseLeave;
                            stack.MouseLeftButtonDown += LineItemStack_MouseLeftButtonDown;
                            stack.MouseRightButtonDown += LineItemStack_MouseRightButtonDown;

                            QuotesLineItemStack.Children.Add(stack);

                        qtcount += 1;
                    }

                    }, DispatcherPriority.ContextIdle);

                    // Shows the rows on this page, then the total match count in brackets, e.g.
                    // "20 [57]" for the first page of 57 results.
                    Quotes_CountTb.Text = $"{qtcount.ToString()} [{_RecordCount}]";
                }
                else
                {
                    // An empty result, including one left by a swallowed fetch error, zeroes the
                    // totals and count and dims and disables the export area.
                    _RecordCount = 0;
                    RetailTotalTb.Text = Numbers.ConvertToCurrencyText(0);
                    CostTotalTb.Text = Numbers.ConvertToCurrencyText(0);
                    FreightTotalTb.Text = Numbers.ConvertToCurrencyText(0);
                    ExportStack.Opacity = 0.5;
                    ExportStack.IsHitTestVisible = false;
                    Quotes_CountTb.Text = $"0 [{_RecordCount}]";
                }
            
                // Reattached on both branches, so resize handling resumes after every rebuild.
                this.SizeChanged += Window_SizeChanged;

            } //end has requests if 
           
        }
        #endregion    
    }
}
