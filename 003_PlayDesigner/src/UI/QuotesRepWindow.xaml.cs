/*
 * Drives a WPF window that searches saved quotes and picks the data tables to read from. The
 * constructor loads distributor companies, retrying once, and fills the company picker with their
 * sorted names after a blank entry. It then sizes the columns for the current user and sets a
 * default date range for the current year. When asked to search, it runs the first page at once;
 * otherwise it turns the interface off. The `_open` flag is set by the constructor and again on
 * first render. Table-selector changes then prompt for a refresh, which searches again from page
 * 1.
 */
using HelixToolkit.Wpf;
using HtmlAgilityPack;
using Ionic.Zip;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI.Exports;
using PlayDesigner.Utilities;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace PlayDesigner.UI
{
    public partial class QuotesRepWindow : Window
    {
        private MainWindow _MainWindow;
        /// <summary>
        /// Assigned only when the constructor gets a non-null preview; otherwise it keeps its
        /// default of null.
        /// </summary>
        private DesignQuoteSystem _QPP;
        private PDQuotesType _SelectedQuote;
        /// <summary>
        /// Keyed by company name; the keys become the company picker's entries once sorted.
        /// </summary>
        private Dictionary<string, DistributorCompany> _DistributorCompanies = new Dictionary<string, DistributorCompany>();
        public string ErrorMessage { get; set; }
        private StackPanel _VerticalStack = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(2, 3, 0, 0) };
        private double _LoadTime = 0;
        private string _SortBy = "NONE";

        private List<PDQuotesType> _ReportLinetems = new List<PDQuotesType>();
        private List<PDQuotesType> _PlayDesignerQuotes = new List<PDQuotesType>();
        public double LoadTime { get { return _LoadTime; } set { _LoadTime = value; } }

        private string _InternalQuotesTableName = "PDQuotes";
        private string _InternalQuotesArchiveTableName = "PDQuotes.Archive";
        private string _RepQuotesTableName = "PDRepQuotes";
        private string _RepQuotesArchiveTableName = "PDRepQuotes.Archive";
        /// <summary>
        /// Starts as "All" and is replaced by the Tag of whatever item is chosen in the table
        /// selector.
        /// </summary>
        private string _TableCbSelection = "All";
        /// <summary>
        /// Maps a quote-table key to the four related tables for that source. The "Quotes" entry
        /// always repeats the outer key. For example, "PDRepQuotes.Archive" gives Details
        /// "PDRepQuoteDetails.Archive" and Shipping "PDRepQuotesShipping.Archive". It holds five
        /// sources: live, rep, the two archives and PCD.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> QuoteDataSource = new Dictionary<string, Dictionary<string, string>>()
        {
            { "PDQuotes", 
                new Dictionary < string, string>()
                {
                    { "Quotes","PDQuotes"},
                    { "Details", "PDQuoteDetails"},
                    { "Components","PDQuoteComponents"},
                    { "Shipping","PDQuotesShipping"}
                }
            },
            { "PDRepQuotes",
                new Dictionary <string, string>()
                {
                    { "Quotes","PDRepQuotes"},
                    { "Details", "PDRepQuoteDetails"},
                    { "Components","PDRepQuoteComponents"},
                    { "Shipping","PDRepQuotesShipping"}
                }
            },
            { "PDQuotes.Archive",
                new Dictionary <string, string>()
                {
                    { "Quotes","PDQuotes.Archive"},
                    { "Details", "PDQuoteDetails.Archive"},
                    { "Components","PDQuoteComponents.Archive"},
                    { "Shipping","PDQuotesShipping.Archive"}
                }
            },
            { "PDRepQuotes.Archive",
                new Dictionary <string, string>()
                {
                    { "Quotes","PDRepQuotes.Archive"},
                    { "Details", "PDRepQuoteDetails.Archive"},
                    { "Components","PDRepQuoteComponents.Archive"},
                    { "Shipping","PDRepQuotesShipping.Archive"}
                }
            },
            { "PDQuotes.PCD",
                new Dictionary <string, string>()
                {
                    { "Quotes","PDQuotes.PCD"},
                    { "Details", "PDQuoteDetails.PCD"},
                    { "Components","PDQuoteComponents.PCD"},
                    { "Shipping","PDQuotesShipping.PCD"}
                }
            },
        };
        /// <summary>
        /// The first page allows 23 line items and each later page 34.
        /// </summary>
        private int MaxLinesPerFirstPage = 23;
        private int MaxLinesPerAdditionalPage = 34;
        private double _LineItemVSpacing = 15.5;

        public double LineItemVSpacing { get => _LineItemVSpacing; set => _LineItemVSpacing = value; }

        /// <summary>
        /// Each name is built from the font family initial (A = Arial, C = Courier New), the point
        /// size, and B for bold or i for italic. For example, xFont_C8i is Courier New 8 italic.
        /// </summary>
        private XFont xFont_A18B = new XFont("Arial", 18, XFontStyleEx.Bold);
        private XFont xFont_A14B = new XFont("Arial", 14, XFontStyleEx.Bold);
        private XFont xFont_A10B = new XFont("Arial", 10, XFontStyleEx.Bold);
        private XFont xFont_A10 = new XFont("Arial", 10, XFontStyleEx.Regular);
        private XFont xFont_A9 = new XFont("Arial", 9, XFontStyleEx.Regular);
        private XFont xFont_A8 = new XFont("Arial", 8, XFontStyleEx.Regular);
        private XFont xFont_A7 = new XFont("Arial", 7, XFontStyleEx.Regular);
        private XFont xFont_C9 = new XFont("Courier New", 9, XFontStyleEx.Regular);
        private XFont xFont_C8i = new XFont("Courier New", 8, XFontStyleEx.Italic);
        private XFont xFont_C8 = new XFont("Courier New", 8, XFontStyleEx.Regular);

        private bool _Selected = false;
        private double LineItemRowHeight = 26;
        public Order CurrentOrder { get => _CurrentOrder; set => _CurrentOrder = value; }

        /// <summary>
        /// Read once at construction; the virtual screen width spans every monitor, not just the
        /// primary one.
        /// </summary>
        private double Full_Screen_Width = SystemParameters.VirtualScreenWidth;
        private string _LineItemFont = "Calibri";
        private int _PageNumber = 1;
        private int _PageSize = 20;
        private int _RecordCount = 0;
        private Order _CurrentOrder = new Order();
        private StackPanel _SelectedLineItem = new StackPanel();
        /// <summary>
        /// Stays false until a search is requested at construction or the window first renders.
        /// While false, changing the table selector sets the selection without prompting for a
        /// refresh.
        /// </summary>
        private bool _open = false;
        bool _ShowActive = true;
        bool _ShowInactive = false;
        bool _ShowOriginal = false;
        /// <summary>
        /// Fully opaque blue, with RGB 0, 90, 255.
        /// </summary>
        private XColor xTbNonKCD_ForegroundColor = new XColor() { A = 255, R = 0, G = 90, B = 255 };
        public QuotesRepWindow(MainWindow mw, DesignQuoteSystem quotePrintPreview, Boolean searchQuotes)
        {
            InitializeComponent();
            _MainWindow = mw;

            _DistributorCompanies = SQL_Quavivan.GetDistributorInformation("DistributorCompanies", "DistributorContacts");
            // Retries once with a delay if the lookup returns null, so a failing lookup cannot
            // keep the window from opening.
            if (_DistributorCompanies == null)
            {
                Utilities.Utilities.ThreadDelay();
                _DistributorCompanies = SQL_Quavivan.GetDistributorInformation("DistributorCompanies", "DistributorContacts");
            }

            // The dictionary is still null if the retry also failed. Any non-null result, even an empty
            // one, leaves just the blank entry in the list.
            if (_DistributorCompanies != null)
            {
               
                CompanyNameCb.Items.Clear();
                // The blank item is always first, so the picker has an empty choice ahead of the
                // company names.
                CompanyNameCb.Items.Add(new ComboBoxItem() { Content = "" });
                // Skips any name already added before it goes into the picker.
                List<string> companyNames = new List<string>();
                // Sorted with the default string comparer, so the picker lists companies
                // alphabetically after the blank entry.
                var orderedCompanyNames = _DistributorCompanies.Keys.OrderBy(cn => cn);
                List<string> cl = orderedCompanyNames.ToList();
                foreach (string name in cl)
                {
                    if (!companyNames.Contains(name))
                    {
                        companyNames.Add(name);
                        CompanyNameCb.Items.Add(new ComboBoxItem() { Content = name });
                    }
                }
            }
            // Only the dev user sees the Username column. For everyone else the project-type and
            // freight columns widen from 150 to 195 and from 65 to 95. Hidden rather than
            // Collapsed still reserves the button's layout space.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
            {
                UsernameBtn.Visibility = Visibility.Visible;
                ProjectTypeBtn.Width = 150;
                FreightBtn.Width = 65;
            }
            else
            {
                UsernameBtn.Visibility = Visibility.Hidden;
                ProjectTypeBtn.Width = 195;
                FreightBtn.Width = 95;
            }

            // Kept hidden here; ContentRendered shows it only for Quavivan-class users when the
            // Quavivan option is enabled.
            SourceStack.Visibility = Visibility.Hidden;
            _open = searchQuotes;

            var thisDay = DateTime.Now;

            // The range covers the whole current calendar year. In year N it runs from 1/1/N to
            // 12/31/N, always written month-first.
            this.FromDateTb.Text = $"1/1/{thisDay.Year}";
            this.ToDateTb.Text = $"12/31/{thisDay.Year}";

            // Without an initial search, the interface is toggled off.
            if (!searchQuotes)
                ToggleInterface(false);
            if (quotePrintPreview != null)
                _QPP = quotePrintPreview;

            // Searches always start at page 1.
            if (searchQuotes)
                RequestSearch(1);
        }

        /// <summary>
        /// Runs after the window first draws, so `_open` becomes true even when no search was
        /// requested at construction.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _open = true;

            // The user class is compared after upper-casing, so "quavivan" also matches. The
            // company search stack is shown in both branches. The table-selector handler is
            // attached here rather than in the constructor, so selections made before the first
            // render do not trigger a refresh prompt.
            if (_QuavivanEnabled && PDU.Instance.UserClass.ToUpper() == "QUAVIVAN")
            {
                CompanyNameSearchStack.Visibility = Visibility.Visible;

                SourceStack.Visibility = Visibility.Visible;
                DataSourceLbl.Visibility = Visibility.Visible;
                TableCb.Visibility = Visibility.Visible;
                TableCb.SelectionChanged += TableCb_SelectionChanged;

            }
            else
            {
                CompanyNameSearchStack.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Creates a read-only-looking cell aligned under a column header button. A width of 0
        /// means "use the button's width". The button's margin and horizontal alignment are copied
        /// so the text sits in that column. Hit testing is off, so clicks pass through to whatever
        /// lies beneath, and tagText is kept in Tag for later lookup.
        /// </summary>
        private void CreateTextBoxInStackPanel(string text, FontWeight fontweight, Brush fontColor, string tagText, double width, Button button, StackPanel destinationStack, Visibility visibility)
        {
            TextBox tb = new TextBox()
            {
                Text = text,
                Width = (width != 0) ? width : button.Width,
                Height = 23,
                FontSize = 11,
                FontWeight = fontweight,
                FontFamily = new System.Windows.Media.FontFamily(_LineItemFont),
                Foreground = fontColor,
                Margin = button.Margin,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = button.HorizontalContentAlignment,
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = Brushes.Transparent,
                Visibility = visibility,
                IsHitTestVisible = false,
                Tag = tagText
            };
            destinationStack.Children.Add(tb);
        }
        private void CreateComboBoxInStackPanel(string status, string tagText, Button button, StackPanel destinationStack, Boolean minimal, Visibility visibility)
        {
        }
        /// <summary>
        /// Expects the chosen item's Tag to be a list whose first element is the TextBox to update.
        /// That box gets the first letter of the item's text, upper-cased, so "active" becomes "A".
        /// Items without such a list are ignored.
        /// </summary>
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                ComboBoxItem cbi = cb.Items[cb.SelectedIndex] as ComboBoxItem;
                if (cbi.Tag is List<Object>)
                {
                    List<Object> parms = cbi.Tag as List<Object>;
                    TextBox tagTb = parms[0] as TextBox;
                    string selectedValue = cbi.Content.ToString();
                    string tagText = parms[1] as string;
                    tagTb.Text = selectedValue.Substring(0, 1).ToUpper();
                }
            }
        }

        /// <summary>
        /// Stores the chosen item's Tag as the active table selection. Once the window is open, it
        /// asks before re-running the search from page 1. Answering No keeps the new selection but
        /// leaves the current results in place.
        /// </summary>
        private void TableCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _TableCbSelection = (TableCb.Items[TableCb.SelectedIndex] as ComboBoxItem).Tag.ToString();
            if (_open)
            {
                MessageBoxResult mbr = MessageBox.Show($"Refresh Quotes", "Refresh Quotes", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (mbr == MessageBoxResult.Yes)
                {
                    RequestSearch(1);
                }
            }
        }
    }
}
