/*
 * Builds and shows a quote window for an order. Each constructor first loads surcharge,
 * price-increase and distributor data from the database, retrying until every call returns data.
 * It then decides whether a price-increase percent applies, raises the order's prices through
 * UpdateOrderPricing when it does, and fills the view with PopulateQuote. The main-window path
 * also looks up AX customer terms and fills in a default distributor. The AX-export path merges
 * timber line items and shows the export buttons. Once the window has rendered, any distributor
 * reminders are shown, then totals are updated from the order details.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Linq;
using GraphicsHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using SQLTables;
using StringHelper;
using File = System.IO.File;

namespace PlayDesigner.UI.Exports
{
	/// <summary>
	/// Interaction logic for DesignQuoteSystem.xaml
	/// </summary>
	public partial class DesignQuoteSystem : Window
	{
		/// <summary>
		/// Owning main window; the default distributor built in the first constructor takes its
		/// PriceAdjustment from it.
		/// </summary>
		private MainWindow _MainWindow;
		public string ErrorMessage { get; set; }
		#region Stack Panels

		private StackPanel _SurchargeLineItem = new StackPanel();
		#endregion

		/// <summary>
		/// Starts true and is not changed by any code in this file.
		/// </summary>
		private bool _CanProceed = true;

        /// <summary>
        /// Widths of the line-item columns; the quantity column is the narrowest and the
        /// extended-price column the widest.
        /// </summary>
        double QtyWidth = 35;
        double ListPriceWidth = 82;
        double DiscountPercentWidth = 53;
        double DiscountPriceWidth = 88;
        double ExtPriceWidth = 96;
        double ExtWeightWidth = 92;
        /// <summary>
        /// Row limits per page: 23 line items fit on the first page and 34 on each later page, so a
        /// 60-line quote needs three pages (23 + 34 + 3).
        /// </summary>
        int MaxLinesPerFirstPage    = 23;
        int MaxLinesPerAdditionalPage = 34;

        /// <summary>
        /// Vertical spacing between line items. The field default is 15.5, but every constructor
        /// path that calls PopulateQuote sets it to 15.4 first.
        /// </summary>
        public double LineItemVSpacing
        {
            get { return _LineItemVSpacing; }
            set { _LineItemVSpacing = value; }
        }

        double _LineItemVSpacing = 15.5;

        #region XFonts

        /// <summary>
        /// PdfSharp fonts named by family, size and style: the A fonts use the default quote font
        /// and the C fonts use the fixed-width quote font, with B for bold and i for italic.
        /// </summary>
        XFont xFont_A18B = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 18, XFontStyleEx.Bold);
        XFont xFont_A14B = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 14, XFontStyleEx.Bold);
        XFont xFont_A10B = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 10, XFontStyleEx.Bold);
        XFont xFont_A10 = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 10, XFontStyleEx.Regular);
        XFont xFont_A9 = new XFont(PlayDesignerUserExt.DefaultQuoteFont, 9, XFontStyleEx.Regular);
        XFont xFont_C9 = new XFont(PlayDesignerUserExt.DefaultQuoteFixedFont, 9, XFontStyleEx.Regular);
        XFont xFont_C8i = new XFont(PlayDesignerUserExt.DefaultQuoteFixedFont, 8, XFontStyleEx.Italic);
        XFont xFont_C8 = new XFont(PlayDesignerUserExt.DefaultQuoteFixedFont, 8, XFontStyleEx.Regular);

        #endregion

        /// <summary>
        /// Price-increase percent applied to this quote, for example 3 for 3%. It stays 0 unless
        /// the date checks in a constructor pass, and 0 makes UpdateOrderPricing leave prices
        /// unchanged.
        /// </summary>
        double _QuotePriceIncrease = 0;

        double LineItemRowHeight = 26;
        string _Request = string.Empty;
        /// <summary>
        /// Holds the surcharge and price-increase dates and percents that the constructors copy in
        /// from the database lookups.
        /// </summary>
        QuavivanInternalSettings _InternalSettings = new QuavivanInternalSettings();

        string _QuotesTableName = "PDQuotes";

        /// <summary>
        /// Order being quoted. If a constructor receives no order, it keeps this fresh instance.
        /// </summary>
        Order _CurrentOrder = new Order();
        public  Order CurrentOrder
        {
            get { return _CurrentOrder; }
            set { _CurrentOrder = value; }
        }


        public    Dictionary<string, Distributor> DistributorDictionary
        {
            get { return _DistributorDictionary; }
            set { _DistributorDictionary = value; }
        }
        Dictionary<string, Distributor> _DistributorDictionary = new Dictionary<string, Distributor>();

        Dictionary<string, DistributorCompany> _DistributorCompanies = new Dictionary<string, DistributorCompany>();

        /// <summary>
        /// Settings keyed by name, read from the surcharge and price-increase lookups. The
        /// constructors index them directly, so a missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, FieldType> _SurchargeInformation = new Dictionary<string, FieldType>();
        Dictionary<string, FieldType> _PriceIncreaseInformation = new Dictionary<string, FieldType>();

        Dictionary<string, ComponentData> _QuoteItemsDictionary = new Dictionary<string, ComponentData>();
        Distributor _CurrentDistributor = new Distributor();

        System.Windows.Media.Brush NonPDItemColor = Converter.GetBrushFromHexString("#FFEBEBEB");

        AXQT_ExportWindow _AXQuoteExportWindow = null;

        /// <summary>
        /// Order details keyed by string; nothing in this file adds to it.
        /// </summary>
        Dictionary<string, OrderDetail> UnresolvedIssues = new Dictionary<string, OrderDetail>();
        /// <summary>
        /// Fully opaque colour with red 0, green 90 and blue 255.
        /// </summary>
        XColor xTbNonKCD_ForegroundColor = new XColor() { A = 255, R = 0, G = 90, B = 255 };

        /// <summary>
        /// Temp and Stored strings hold distributor and ship-to text; they start empty and are not
        /// written by the constructors.
        /// </summary>
        string TempDistCompanyName = string.Empty;
        string TempAbbrev = string.Empty;
        string TempDistAddress = string.Empty;
        string TempDistCity = string.Empty;
        string TempDistState = string.Empty;
        string TempDistZip = string.Empty;

        string StoredDistCompanyName = string.Empty;
        string StoredDistAddress = string.Empty;
        string StoredDistCity = string.Empty;
        string StoredDistState = string.Empty;
        string StoredDistZip = string.Empty;
        string StoredContactName = string.Empty;
        string StoredShipToName = string.Empty;
        string StoredShipToAddress = string.Empty;
        string StoredShipToCity = string.Empty;
        string StoredShipToState = string.Empty;
        string StoredShipToZip = string.Empty;

        #region Constructor
        /// <summary>
        /// Main-window entry. fromOpenKCD chooses the branch that reprices a supplied order and
        /// uses its distributor. IncreasePricing false turns off any price increase the dates would
        /// otherwise allow. The database loops block the constructing thread until each lookup
        /// returns a non-null result.
        /// </summary>
        public DesignQuoteSystem(MainWindow mw, Order order, bool fromOpenKCD, bool IncreasePricing)
        {
            InitializeComponent();
            _MainWindow = mw;
            // Only the developer user gets the table selector enabled.
            if (PDU.Instance.User_Name == PDU.Instance.DevUser)
                TableCb.IsEnabled = true;

            #region Get Surcharge Information

            _SurchargeInformation = SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            while (_SurchargeInformation == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                _SurchargeInformation = SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            }

            _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
            while (_PriceIncreaseInformation == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
            }

            DistributorDictionary = SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
            while (DistributorDictionary == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                DistributorDictionary = SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
            }

            // DateTime.Parse below throws if these stored date strings cannot be parsed.
            _InternalSettings.PriceIncreaseStartDate = _PriceIncreaseInformation["PriceIncreaseStartDate"].Value;
            _InternalSettings.PriceIncreaseEndDate = _PriceIncreaseInformation["PriceIncreaseEndDate"].Value;
            TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

            double priceincreasepercent;
            // TryParse sets the percent to 0 if the stored text is not a number, and 0 means no
            // increase.
            double.TryParse(_PriceIncreaseInformation["PriceIncreasePercent"].Value, out priceincreasepercent);
            _InternalSettings.PriceIncreasePercent = priceincreasepercent;

            DateTime priceincreasestartdatetime = DateTime.Parse(_InternalSettings.PriceIncreaseStartDate);
            DateTime priceincreaseenddatetime = DateTime.Parse(_InternalSettings.PriceIncreaseEndDate);
            DateTime currentsqlservertime = SQL_Quavivan.GetSQLServerTime();
            // The server time is sent through ToShortDateString and parsed back, which drops the
            // time of day so whole dates are compared.
            DateTime currentsqldate = DateTime.Parse(currentsqlservertime.ToShortDateString());
            // Both the server date and the quote date must fall in the window, which includes the
            // start date and excludes the end date. Example: start 1/1, end 3/1, today 2/1 and
            // quote date 2/15 gives the full percent. A quote date of 3/1 gives 0.
            if (currentsqldate >= priceincreasestartdatetime && currentsqldate < priceincreaseenddatetime)
            {
                // An empty or missing quote date becomes DateTime's default value, whose year is
                // 1. The check below treats that as having no quote date.
                var qdate = (order != null && order.QuoteDate != null && order.QuoteDate != string.Empty ? DateTime.Parse(order.QuoteDate) : new DateTime());
                if (qdate.Year != 1 && qdate >= priceincreasestartdatetime && qdate < priceincreaseenddatetime)
                {
                    _QuotePriceIncrease = _InternalSettings.PriceIncreasePercent;
                    TitleNote.Visibility = Visibility.Visible;
                }
                else
                {
                    _QuotePriceIncrease = 0;
                    TitleNote.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                _QuotePriceIncrease = 0;
                TitleNote.Visibility = Visibility.Collapsed;
            }

            // The caller's flag overrides the date checks, so IncreasePricing false always leaves
            // the increase at 0.
            if (!IncreasePricing)
            {
                _QuotePriceIncrease = 0;
                TitleNote.Visibility = Visibility.Collapsed;
            }

            _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
            _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
            TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

            double surchargepercent;
            double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out surchargepercent);
            _InternalSettings.SurchargePercent = surchargepercent;

            #endregion

            // Export buttons are hidden on this path; only the AX export constructor shows them.
            CreateXMLBtn.Visibility = Visibility.Hidden;
            ExportAndCreatePDFBtn.Visibility = Visibility.Hidden;

            #region AX

            // Users whose class is QUAVIVAN, compared case-insensitively, load customers from the
            // CSV and sync path. Dev mode forces the database route instead.
            bool isQuaviVan = PDU.Instance.UserClass.ToUpper() == "QUAVIVAN";
            if (PDU.Instance.Dev)
                isQuaviVan = false;

            if (isQuaviVan)
            {
                DesignTabFunctions.ReadDataIntoAXCustomersDictionary(PlayDesignerUserExt.CustCSV, PlayDesignerUserExt.ZalviRiaCustSyncPath, PDU.Instance.User_Name);
            }
            else
            {
                DesignTabFunctions.AXCustomersDictionary = SQL_Quavivan.GetAXCustomerTerms("AX.CustomerTerms");
                while (DesignTabFunctions.AXCustomersDictionary == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    DesignTabFunctions.AXCustomersDictionary = SQL_Quavivan.GetAXCustomerTerms("AX.CustomerTerms");
                }
            }

            // The matched customer supplies payment terms. If no customer matches, CustomerData
            // stays null and the default terms are used.
            if (DesignTabFunctions.AXCustomersDictionary.Count > 0)
            {
                // The KCI rep always uses the fixed account key "100407". The indexer throws if
                // that key is missing from the dictionary.
                if (DealerInformation.Instance.RepAbbrev.Trim().ToUpper() == "KCI")
                {
                    CustomerData = DesignTabFunctions.AXCustomersDictionary["100407"];
                }
                else
                {
                    // Other reps use the first customer whose OurAccountNum matches their rep
                    // abbreviation, ignoring case and surrounding spaces.
                    var query = from data in DesignTabFunctions.AXCustomersDictionary.Values
                                where data.OurAccountNum.Trim().ToUpper() == DealerInformation.Instance.RepAbbrev.Trim().ToUpper()
                                select data;

                    if (query.Count() > 0)
                        CustomerData = query.First();
                }
            }

            #endregion

            #region Opening from KCD

            // Opening from KCD reprices the supplied order and quotes it with the distributor
            // already stored on it.
            if (fromOpenKCD)
            {
                if (order != null)
                {
                    order = UpdateOrderPricing(order);
                    _CurrentOrder = order;
                }
                AdjustOrderDetails(_CurrentOrder);
                LineItemVSpacing = 15.4;
                PopulateQuote(true, _CurrentOrder.Distributor);
            }
            else
            {
                // With no order, the quote is built for the current dealer as distributor. A
                // customer term of "50/50N30", or no customer at all, is shown as "50% / Net 30".
                // Any other term is passed through unchanged.
                if (order == null)
                {
                    _CurrentOrder = new Order();
                    AdjustOrderDetails(_CurrentOrder);

                    LineItemVSpacing = 15.4;
                    PopulateQuote(true, new Distributor(){ CompanyName = DealerInformation.Instance.CompanyName, RepAbbrev = DealerInformation.Instance.RepAbbrev, Address1 = DealerInformation.Instance.AddressLine1, Address2 = DealerInformation.Instance.AddressLine2, City = DealerInformation.Instance.AddressCity, State = DealerInformation.Instance.AddressState, PostalCode = DealerInformation.Instance.AddressZip, Terms = CustomerData != null ? (CustomerData.PaymTermId == "50/50N30" ? "50% / Net 30" : CustomerData.PaymTermId)  : "50% / Net 30", DiscountAdjustment = DealerInformation.Instance.DiscountAdjustment, PriceAdjustment = _MainWindow.PriceAdjustment});
                }
                else
                {
                    if (order != null)
                    {
                        // Repricing depends only on the quote date here. UpdateOrderPricing still
                        // changes nothing when _QuotePriceIncrease is 0, for example when today is
                        // outside the window or IncreasePricing was false.
                        var qdate = (order.QuoteDate != null && order.QuoteDate != string.Empty ? DateTime.Parse(order.QuoteDate) : new DateTime());
                        if (qdate.Year != 1 && qdate >= priceincreasestartdatetime && qdate < priceincreaseenddatetime)
                        {
                            order = UpdateOrderPricing(order);
                            TitleNote.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            TitleNote.Visibility = Visibility.Collapsed;
                        }

                        _CurrentOrder = order;
                    }
                    
                    // Customer terms override the order's terms unless they are "50/50N30"; in
                    // that case the order keeps its own terms.
                    if (CustomerData != null)
                    {
                        if (CustomerData.PaymTermId != "50/50N30")
                            _CurrentOrder.Terms = CustomerData.PaymTermId;
                    }
                    AdjustOrderDetails(_CurrentOrder);
                    // An order with no distributor is given the current dealer's details, with
                    // terms chosen the same way as for a new order.
                    if (_CurrentOrder.Distributor == null || _CurrentOrder.Distributor == new Distributor())
                    {
                        LineItemVSpacing = 15.4;
                        _CurrentOrder.Distributor = new Distributor() { CompanyName = DealerInformation.Instance.CompanyName, RepAbbrev = DealerInformation.Instance.RepAbbrev, Address1 = DealerInformation.Instance.AddressLine1, Address2 = DealerInformation.Instance.AddressLine2, City = DealerInformation.Instance.AddressCity, State = DealerInformation.Instance.AddressState, PostalCode = DealerInformation.Instance.AddressZip, Terms = CustomerData != null ? (CustomerData.PaymTermId == "50/50N30" ? "50% / Net 30" : CustomerData.PaymTermId)  : "50% / Net 30", DiscountAdjustment = DealerInformation.Instance.DiscountAdjustment, PriceAdjustment = _MainWindow.PriceAdjustment };
                    }

                    PopulateQuote(true, _CurrentOrder.Distributor);
                }
            }

            #endregion
        }
        /// <summary>
        /// AX-export entry. It loads the same database data, applies the price increase based on
        /// the server date alone, reprices the order, merges timber line items and shows the export
        /// buttons. It uses the order parameter directly, so the order must have OrderDetails.
        /// </summary>
        public DesignQuoteSystem(AXQT_ExportWindow aqew, Order order, MainWindow mw)
        {
            InitializeComponent();
            _MainWindow = mw;

            #region Get Surcharge Information

            _SurchargeInformation = SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            while (_SurchargeInformation == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                _SurchargeInformation = SQL_Quavivan.GetSurchargeInformation(PlayDesignerUserExt.PDA_TableName);
            }

            _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
            while (_PriceIncreaseInformation == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                _PriceIncreaseInformation = SQL_Quavivan.GetPriceIncreaseInformation(PlayDesignerUserExt.PDA_TableName);
            }

            _DistributorDictionary = SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
            while (_DistributorDictionary == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                _DistributorDictionary = SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
            }

            _InternalSettings.PriceIncreaseStartDate    = _PriceIncreaseInformation["PriceIncreaseStartDate"].Value;
            _InternalSettings.PriceIncreaseEndDate      = _PriceIncreaseInformation["PriceIncreaseEndDate"].Value;
            TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

            double priceincreasepercent;
            double.TryParse(_PriceIncreaseInformation["PriceIncreasePercent"].Value, out priceincreasepercent);
            _InternalSettings.PriceIncreasePercent = priceincreasepercent;

            DateTime priceincreasestartdatetime = DateTime.Parse(_InternalSettings.PriceIncreaseStartDate);
            DateTime priceincreaseenddatetime = DateTime.Parse(_InternalSettings.PriceIncreaseEndDate);
            DateTime currentsqlservertime = SQL_Quavivan.GetSQLServerTime();
            DateTime currentsqldate = DateTime.Parse(currentsqlservertime.ToShortDateString());
            // Unlike the main-window path, no quote-date check is made here: being inside the
            // window on the server date is enough to apply the increase.
            if (currentsqldate >= priceincreasestartdatetime && currentsqldate < priceincreaseenddatetime)
            {
                _QuotePriceIncrease = _InternalSettings.PriceIncreasePercent;
                TitleNote.Visibility = Visibility.Visible;
            }
            else
            {
                _QuotePriceIncrease = 0;
                TitleNote.Visibility = Visibility.Collapsed;
            }

            _AXQuoteExportWindow = aqew;
            // The window keeps this order. The repricing below writes new prices into the order's
            // detail objects.
            _CurrentOrder = order;
            if (order != null)
            {
                order = UpdateOrderPricing(order);
            }

            CreateXMLBtn.Visibility = Visibility.Visible;
            ExportAndCreatePDFBtn.Visibility = Visibility.Visible;

            _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
            _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
            TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

            double surchargepercent;
            double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out surchargepercent);
            _InternalSettings.SurchargePercent = surchargepercent;

            // Consolidate Timber w/ stake
            OrderDetail timberDetail = new OrderDetail
            {
                ProductNum = "Temp"
            };
            // Merges every line whose product number contains "540407" into one "Border Timber w/
            // Stake" line. A ProductNum of "Temp" marks that no such line has been found yet.
            // newKey keeps the first matching key, and its "999" default is used only if nothing
            // matches, in which case nothing is added.
            List<string> keysToRemove = new List<string>();
            string newKey = "999";
            foreach (var detail in order.OrderDetails)
            {
                // The first timber line becomes the template, copying its order, file, prices,
                // discount and sort order. For a "540407x5" pack, the quantity is multiplied by 5
                // and the unit and base price become the single-part price from GetPriceForPart.
                if (detail.Value.ProductNum.Contains("540407") && timberDetail.ProductNum == "Temp")
                {
                    var newDetail = timberDetail = new OrderDetail(){ OrderID = detail.Value.OrderID, Filename = detail.Value.Filename, ProductNum = "540407", ProductDesc = string.Format("Border Timber w/ Stake", Array.Empty<object>()), Qty = detail.Value.Qty, UnitPrice = detail.Value.UnitPrice ,BasePrice = detail.Value.BasePrice, Discount = detail.Value.Discount, SortOrder = detail.Value.SortOrder };
                    if (detail.Value.ProductNum == "540407x5")
                    {
                        newDetail.Qty = detail.Value.Qty * 5;
                        newDetail.UnitPrice = DesignTabFunctions.GetPriceForPart("540407");
                        newDetail.BasePrice = newDetail.UnitPrice;
                    }
                    timberDetail = newDetail;

                    newKey = detail.Key;
                    keysToRemove.Add(detail.Key);
                }
                else if (detail.Value.ProductNum.Contains("540407") && timberDetail.ProductNum != "Temp")
                {
                    if (detail.Value.ProductNum == "540407x5")
                    {
                        detail.Value.Qty = detail.Value.Qty * 5;
                    }
                    timberDetail.Qty += detail.Value.Qty;
                    keysToRemove.Add(detail.Key);
                }
            }
            // Keys are removed after the loop because changing a dictionary while enumerating it
            // throws. The merged line is then re-added under the first match's key, which has just
            // been freed.
            foreach (var key in keysToRemove)
                order.OrderDetails.Remove(key);
            if (timberDetail.ProductNum != "Temp")
                order.OrderDetails.Add(newKey, timberDetail);

            LineItemVSpacing            = 15.4;

            PopulateQuote(true, order.Distributor);

            #endregion
        }
        #endregion

        #region Quote Pricing

        /// <summary>
        /// AX customer matched to the current rep. It stays null when no customer matches, and the
        /// terms logic then falls back to "50% / Net 30".
        /// </summary>
        AXCustomer CustomerData = null;
        /// <summary>
        /// Raises each detail's base and unit price by _QuotePriceIncrease percent in place. It
        /// then rebuilds the retail totals (unit price × quantity) and the discounted totals (unit
        /// price × (1 − discount/100) × quantity). Example at 3%: unit price 200 becomes 206, and
        /// with a 40% discount and quantity 2 it adds 412 retail and 247.2 discounted. With an
        /// increase of 0, nothing changes, totals included. The order passed in is the one
        /// returned.
        /// </summary>
        private Order UpdateOrderPricing(Order order)
        {
            Order prevOrder = order;
            if (_QuotePriceIncrease != 0) // new prices so recalc
            {
                double tPrice = 0, tDiscPrice = 0;
                foreach (var detail in prevOrder.OrderDetails)
                {
                    detail.Value.BasePrice = ((detail.Value.BasePrice*(_QuotePriceIncrease / 100))) + (detail.Value.BasePrice);
                    detail.Value.UnitPrice = ((detail.Value.UnitPrice * (_QuotePriceIncrease / 100))) + (detail.Value.UnitPrice);
                    var DiscPrice = (detail.Value.UnitPrice * (1 - ((detail.Value.Discount) / 100)));
                    var DiscXQty = ((DiscPrice) * detail.Value.Qty);
                    tPrice += detail.Value.UnitPrice * detail.Value.Qty;
                    tDiscPrice += DiscXQty;

                }
                prevOrder.RetailQuoteTotal = tPrice;
                prevOrder.CostQuoteTotal = tDiscPrice;
                prevOrder.RetailSubtotal = tPrice;
                prevOrder.DiscountedSubtotal = tDiscPrice;
            }
            return prevOrder;
        }

        #endregion

        #region Quote Reminder

        /// <summary>
        /// Fetches reminders for the rep, retrying until the lookup returns a list, and shows them
        /// all in one modal message box with blank lines between them. The title is the reminder's
        /// own title when there is only one, and "Quote Reminder" otherwise. No box is shown when
        /// the list is empty.
        /// </summary>
        private void ShowQuoteReminder(string repAbbrev)
        {
            #region Get Quote Reminder Type

            List<QuoteReminderType> quoteReminderTypes = SQL_Quavivan.GetQuoteReminderForDistributor(repAbbrev);
            while (quoteReminderTypes == null)
            {
                PlayDesigner.Utilities.Utilities.ThreadDelay();
                quoteReminderTypes = SQL_Quavivan.GetQuoteReminderForDistributor(repAbbrev);
            }
            if (quoteReminderTypes.Count > 0)
            {
                MessageBoxImage messageBoxImage = MessageBoxImage.None;
                string tMessage = string.Empty;
                int count = 1;
                foreach (var crt in quoteReminderTypes)
                {
                    // The icon comes from the last reminder in the list; an unrecognised name
                    // keeps the previous icon. Information equals Asterisk, Warning equals
                    // Exclamation and Error equals Hand in WPF, so the pairs map to the same
                    // icons.
                    switch (crt.MessageBoxImage)
                    {
                        case "None":
                            messageBoxImage = MessageBoxImage.None;
                            break;
                        case "Information":
                            messageBoxImage = MessageBoxImage.Asterisk;
                            break;
                        case "Warning":
                            messageBoxImage = MessageBoxImage.Exclamation;
                            break;
                        case "Asterisk":
                            messageBoxImage = MessageBoxImage.Asterisk;
                            break;
                        case "Exclamation":
                            messageBoxImage = MessageBoxImage.Exclamation;
                            break;
                        case "Hand":
                            messageBoxImage = MessageBoxImage.Hand;
                            break;
                        case "Error":
                            messageBoxImage = MessageBoxImage.Hand;
                            break;
                    }
                    tMessage += string.Format(@"{0}", crt.Reminder);
                    if (count != quoteReminderTypes.Count)
                    {
                        tMessage += string.Format(@"{0}", "\n\n");
                    }
                    ++count;
                }

                MessageBox.Show(string.Format(@"{0}", tMessage), quoteReminderTypes.Count == 1 ? quoteReminderTypes[0].Title : "Quote Reminder", MessageBoxButton.OK, messageBoxImage);
            }
            #endregion
        }

        /// <summary>
        /// Runs once the window content has rendered. MessageBox.Show is modal, so the totals
        /// update waits until the reminder box is dismissed.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            ShowQuoteReminder(_CurrentDistributor.RepAbbrev);
            UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);
        }
        #endregion
    }

}
