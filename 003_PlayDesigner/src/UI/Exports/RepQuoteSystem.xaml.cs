/*
 * Builds a rep quote window for an order and prices it before display. Each constructor loads
 * distributor, price-increase and surcharge settings from the Quavivan database, retrying each
 * query until it returns non-null. It then compares the server's date against a price-increase
 * window to set _QuotePriceIncrease. It reprices the incoming order, picks a distributor and calls
 * PopulateQuote. Once the window has rendered, totals and freight are recalculated from
 * _CurrentOrder, so the constructors must have settled that order first. The constructor used from
 * the AX export window also merges every 540407 border-timber line into one combined line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using Renci.SshNet;
using Renci.SshNet.Sftp;
using Newtonsoft.Json;
using Ionic.Zip;
using Microsoft.Win32;

using PdfSharp;
using PdfSharp.Fonts;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using HtmlAgilityPack;

using PlayDesigner.UI.Helpers;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;


namespace PlayDesigner.UI.Exports
{
    public partial class RepQuoteSystem : Window
    {
        #region VariableDeclarations

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Host window; its PriceAdjustment is copied into each distributor that the first
        /// constructor builds from dealer information.
        /// </summary>
        MainWindow _MainWindow;

        double QtyWidth = 35;
        double ListPriceWidth = 82;
        double DiscountPercentWidth = 53;
        double DiscountPriceWidth = 88;
        double ExtPriceWidth = 96;
        double ExtWeightWidth = 92;

        /// <summary>
        /// Percentage increase applied to this quote. The constructors set it to
        /// PriceIncreasePercent when the date checks fall inside the increase window, and to 0
        /// otherwise.
        /// </summary>
        double _QuotePriceIncrease = 0;

        int MaxLinesPerFirstPage = 23;
        int MaxLinesPerAdditionalPage = 34;

        /// <summary>
        /// Defaults to 15.5. Most constructor paths lower it to 15.4 before PopulateQuote, but the
        /// path that keeps an order's existing distributor leaves it at 15.5.
        /// </summary>
        public double LineItemVSpacing { get => _LineItemVSpacing; set => _LineItemVSpacing = value; }
        private double _LineItemVSpacing = 15.5;

        // Arial
        XFont xFont_A18B = new("Arial", 18, XFontStyleEx.Bold);

        XFont xFont_A14B = new("Arial", 14, XFontStyleEx.Bold);

        XFont xFont_A10B = new("Arial", 10, XFontStyleEx.Bold);
        XFont xFont_A10 = new("Arial", 10, XFontStyleEx.Regular);

        XFont xFont_A9 = new("Arial", 9, XFontStyleEx.Regular);

        XFont xFont_A8 = new("Arial", 8, XFontStyleEx.Regular);

        XFont xFont_A7 = new("Arial", 7, XFontStyleEx.Regular);

        // Courier New
        XFont xFont_C9 = new("Courier New", 9, XFontStyleEx.Regular);
        XFont xFont_C8i = new("Courier New", 8, XFontStyleEx.Italic);
        XFont xFont_C8 = new("Courier New", 8, XFontStyleEx.Regular);

        // Line Item Measurements
        double LineItemRowHeight = 26;

        string _Request = string.Empty;

        /// <summary>
        /// Receives the price-increase and surcharge start and end dates and percentages that the
        /// constructors read from the settings dictionaries.
        /// </summary>
        QuavivanInternalSettings _InternalSettings = new();

        string _QuotesTableName = "PDRepQuotes";

        /// <summary>
        /// Order whose details feed the totals and freight at render time. When a non-null order is
        /// passed in, it becomes whatever UpdateOrderPricing returns for it.
        /// </summary>
        public Order CurrentOrder { get => _CurrentOrder; set => _CurrentOrder = value; }
        private Order _CurrentOrder = new();

        /// <summary>
        /// Loaded with the "Company Name" argument. In the first constructor, a non-empty
        /// dictionary is also the test for whether the database can be reached before a stored
        /// order is quoted.
        /// </summary>
        public Dictionary<string, Distributor> DistributorDictionary { get => _DistributorDictionary; set => _DistributorDictionary = value; }
        private Dictionary<string, Distributor> _DistributorDictionary = new();

        private Dictionary<string, DistributorCompany> _DistributorCompanies = new();

        /// <summary>
        /// Setting rows looked up by fixed keys such as SurchargeStartDate and
        /// SurchargeQuotePercentage. A missing key makes the indexer throw, which ends construction
        /// in the catch block.
        /// </summary>
        private Dictionary<string, FieldType> _SurchargeInformation = new();
        /// <summary>
        /// Looked up by PriceIncreaseStartDate, PriceIncreaseEndDate, PriceIncreasePercent and
        /// PriceIncreaseQuoteNote. The note's Description becomes the TitleNote text.
        /// </summary>
        private Dictionary<string, FieldType> _PriceIncreaseInformation = new();

        private Dictionary<string, ComponentData> _QuoteItemsDictionary = new();

        private Distributor _CurrentDistributor = new();

        private StackPanel _SurchargeLineItem = new StackPanel();

        /// <summary>
        /// Set only by the constructor that takes an AX export window, and null when the window is
        /// opened from the main window.
        /// </summary>
        private AXQT_ExportWindow _AXQuoteExportWindow = null;

        /// <summary>
        /// AX customer record matched to the current rep. It stays null when no record matches, and
        /// in that case the terms fall back to "50% / Net 30".
        /// </summary>
        private AXCustomer CustomerData = null;

        private bool _CanProceed = true;
        /// <summary>
        /// Chooses between the "QUOTE" and "PRELIMINARY QUOTE" heading.
        /// </summary>
        private bool _HasUnlockedItems = false;

        private Dictionary<string, OrderDetail> UnresolvedIssues = new();

        private string TempDistCompanyName = string.Empty;
        private string TempAbbrev = string.Empty;
        private string TempDistAddress = string.Empty;
        private string TempDistCity = string.Empty;
        private string TempDistState = string.Empty;
        private string TempDistZip = string.Empty;

        private string StoredDistCompanyName = string.Empty;
        private string StoredDistAddress = string.Empty;
        private string StoredDistCity = string.Empty;
        private string StoredDistState = string.Empty;
        private string StoredDistZip = string.Empty;
        private string StoredContactName = string.Empty;
        private string StoredShipToName = string.Empty;
        private string StoredShipToAddress = string.Empty;
        private string StoredShipToCity = string.Empty;
        private string StoredShipToState = string.Empty;
        private string StoredShipToZip = string.Empty;
        #endregion

        #region ColorBlocks
        private Brush NonPDItemColor = GraphicsHelper.Converter.GetBrushFromHexString("#FFEBEBEB");
        private XColor xTbNonKCD_ForegroundColor = new() { A = 255, R = 0, G = 90, B = 255 };
        #endregion

        #region CTOR
        /// <summary>
        /// Opens the quote from the main window. When fromOpenKCD is true, the distributor is
        /// always rebuilt from DealerInformation. Otherwise an existing order keeps its own
        /// distributor, unless it has none.
        /// </summary>
        public RepQuoteSystem(MainWindow mw, Order order, bool fromOpenKCD, bool hasUnlockedStructures)
        {
            InitializeComponent();

            _MainWindow = mw;

            try
            {
                // No unlocked structures gives a plain "QUOTE" heading, and unlocked ones give
                // "PRELIMINARY QUOTE". In this constructor the window title reads "Preliminary
                // Quote" either way.
                _HasUnlockedItems = hasUnlockedStructures;

                if (!_HasUnlockedItems)
                {
                    QuoteLabel.Content = "QUOTE";
                    this.Title = "Preliminary Quote";
                }
                else
                {
                    QuoteLabel.Content = "PRELIMINARY QUOTE";
                    this.Title = "Preliminary Quote";
                }

                // Only the developer user gets the table selector enabled and the install-quote
                // PDF button shown.
                if (PlayDesigner.Data_Structures.PDU.Instance.User_Name == PlayDesigner.Data_Structures.PDU.Instance.DevUser)
                {
                    TableCb.IsEnabled = true;
                    CreateInstallQuotePDFBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    TableCb.IsEnabled = false;
                    CreateInstallQuotePDFBtn.Visibility = Visibility.Collapsed;
                }

                // Each load loops with ThreadDelay between attempts until the query returns
                // non-null, so construction does not continue past this point while the server
                // keeps returning null.
                DistributorDictionary = PlayDesigner.Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                while (DistributorDictionary == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    DistributorDictionary = PlayDesigner.Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                }

                _PriceIncreaseInformation = PlayDesigner.Utilities.SQL_Quavivan.GetPriceIncreaseInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                while (_PriceIncreaseInformation == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    _PriceIncreaseInformation = PlayDesigner.Utilities.SQL_Quavivan.GetPriceIncreaseInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                }

                _SurchargeInformation = PlayDesigner.Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                while (_SurchargeInformation == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    _SurchargeInformation = PlayDesigner.Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                }

                //----------------------------------
                // Price Increase Incremental
                //----------------------------------
                _InternalSettings.PriceIncreaseStartDate = _PriceIncreaseInformation["PriceIncreaseStartDate"].Value;
                _InternalSettings.PriceIncreaseEndDate = _PriceIncreaseInformation["PriceIncreaseEndDate"].Value;
                TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                double tempDouble;
                // If the percent text fails to parse, TryParse leaves 0, which means no price
                // increase.
                double.TryParse(_PriceIncreaseInformation["PriceIncreasePercent"].Value, out tempDouble);
                _InternalSettings.PriceIncreasePercent = tempDouble;

                // DateTime.Parse throws on malformed setting text. The catch below then only logs
                // the message, and nothing after this line runs.
                DateTime scratchStartDate = DateTime.Parse(_InternalSettings.PriceIncreaseStartDate);
                DateTime scratchEndDate = DateTime.Parse(_InternalSettings.PriceIncreaseEndDate);
                DateTime scratchSqlServerTime = PlayDesigner.Utilities.SQL_Quavivan.GetSQLServerTime();
                // Formatting the server time as a short date and parsing it back drops the time of
                // day. For example, a server time of 14:30 becomes midnight of that day, so the
                // window check works in whole days: the start day is included and the end day is
                // excluded.
                DateTime scratchNow = DateTime.Parse(scratchSqlServerTime.ToShortDateString());

                // With no order or an empty QuoteDate, this is the default DateTime, whose Year of
                // 1 marks "no quote date" in the test below.
                DateTime quoteDate = (order is not null && order.QuoteDate is not null && order.QuoteDate != string.Empty) ? DateTime.Parse(order.QuoteDate) : new DateTime();

                // Here the increase needs both today and the order's quote date inside the window.
                // If today falls in the window but the quote is dated before its start,
                // _QuotePriceIncrease stays 0 and the note is hidden.
                if (scratchNow >= scratchStartDate && scratchNow < scratchEndDate)
                {
                    if (quoteDate.Year != 1 && quoteDate >= scratchStartDate && quoteDate < scratchEndDate)
                    {
                        _QuotePriceIncrease = _InternalSettings.PriceIncreasePercent;
                        TitleNote.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _QuotePriceIncrease = 0;
                        TitleNote.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    _QuotePriceIncrease = 0;
                    TitleNote.Visibility = Visibility.Hidden;
                }

                // An empty surcharge table skips all quote setup and shows the
                // database-unavailable message instead.
                if (_SurchargeInformation.Count > 0)
                {
                    //------------------------
                    // Fuel / Freight Surcharge
                    //------------------------
                    _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                    _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
                    TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                    double tempDoubleSurcharge;
                    double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out tempDoubleSurcharge);
                    _InternalSettings.SurchargePercent = tempDoubleSurcharge;

                    // This entry point hides the XML and export buttons, while the AX export
                    // constructor shows them.
                    CreateXMLBtn.Visibility = Visibility.Collapsed;
                    ExportAndCreatePDFBtn.Visibility = Visibility.Collapsed; 

                    // The AX customer terms are stored on DesignTabFunctions rather than on this
                    // window. They are loaded with the same retry-until-non-null loop.
                    DesignTabFunctions.AXCustomersDictionary = SQL_Quavivan.GetAXCustomerTerms("AX.CustomerTerms");
                    while (DesignTabFunctions.AXCustomersDictionary == null)
                    {
                        PlayDesigner.Utilities.Utilities.ThreadDelay();
                        DesignTabFunctions.AXCustomersDictionary = SQL_Quavivan.GetAXCustomerTerms("AX.CustomerTerms");
                    }
                    
                    if (DesignTabFunctions.AXCustomersDictionary.Count > 0)
                    {
                        // The rep abbreviation "KCI" maps directly to customer key "100407", and
                        // the indexer throws if that key is absent. Any other rep is matched to
                        // the first customer whose OurAccountNum equals the abbreviation after
                        // trimming and upper-casing.
                        if (DealerInformation.Instance.RepAbbrev.Trim().ToUpper() == "KCI")
                        {
                            CustomerData = DesignTabFunctions.AXCustomersDictionary["100407"];
                        }
                        else
                        {
                            var result = DesignTabFunctions.AXCustomersDictionary.Values.Where(data => data.OurAccountNum.Trim().ToUpper() == DealerInformation.Instance.RepAbbrev.Trim().ToUpper());
                            if (result.Count() > 0)
                                CustomerData = result.First();
                        }
                    }

                    // Coming from an opened file, a supplied order is repriced. With a null order,
                    // _CurrentOrder stays the empty Order the field was created with. In both
                    // cases the distributor comes from DealerInformation.
                    if (fromOpenKCD)
                    {
                        if (order != null)
                        {
                            order = UpdateOrderPricing(order);
                            _CurrentOrder = order;
                        }

                        AdjustOrderDetails(_CurrentOrder);

                        LineItemVSpacing = 15.4;
                        // Terms: a customer on "50/50N30" is shown as "50% / Net 30", any other
                        // PaymTermId is shown as-is, and a missing customer also gets "50% / Net
                        // 30".
                        Distributor dist = new Distributor()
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
                            PriceAdjustment = _MainWindow.PriceAdjustment,
                        };

                        PopulateQuote(true, dist);
                    }
                    else
                    {
                        if (DistributorDictionary.Count > 0)
                        {
                            // No order means a fresh empty Order quoted against the dealer's own
                            // details.
                            if (order == null)
                            {
                                _CurrentOrder = new Order();

                                AdjustOrderDetails(_CurrentOrder);

                                LineItemVSpacing = 15.4;
                                Distributor dist = new Distributor()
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
                                    PriceAdjustment = _MainWindow.PriceAdjustment,
                                };

                                PopulateQuote(true, dist);
                            }
                            else
                            {
                                if (order != null)
                                {
                                    order = UpdateOrderPricing(order);
                                    _CurrentOrder = order;
                                }

                                // The customer's terms replace the order's terms, except for
                                // "50/50N30", which leaves the order's stored terms unchanged.
                                if (CustomerData != null)
                                    if(CustomerData.PaymTermId != "50/50N30")
                                        _CurrentOrder.Terms = CustomerData.PaymTermId;

                                AdjustOrderDetails(_CurrentOrder);

                                // When the order has no distributor, one is built from dealer
                                // information and stored on the order before PopulateQuote reads
                                // it back.
                                if (_CurrentOrder.Distributor == null || _CurrentOrder.Distributor == new Distributor())
                                {
                                    LineItemVSpacing = 15.4;
                                    Distributor dist = new Distributor()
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
                                        PriceAdjustment = _MainWindow.PriceAdjustment,
                                    };
                                    _CurrentOrder.Distributor = dist;
                                }

                                PopulateQuote(true, _CurrentOrder.Distributor);
                            }
                        }
                        else
                            MessageBox.Show("Unable to access the Quavivan Database Server.", "Quote System Unavailable", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                    MessageBox.Show("Unable to access the Quavivan Database Server.", "Quote System Unavailable", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // Any failure above is only written to the console. The window still opens,
                // carrying whatever state was set before the exception.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Opens the quote from the AX export window. The order is repriced first, and the XML and
        /// export buttons are made visible. Unlike the other constructor, the price increase here
        /// depends only on today's server date, and the order's existing Distributor is passed to
        /// PopulateQuote unchanged.
        /// </summary>
        public RepQuoteSystem(AXQT_ExportWindow aqew, Order order, MainWindow mw, bool hasUnlockedStructures)
        {
            InitializeComponent();

            _MainWindow = mw;
            _AXQuoteExportWindow = aqew;

            try
            {
                if (order != null)
                {
                    order = UpdateOrderPricing(order);
                    _CurrentOrder = order;
                }

                _HasUnlockedItems = hasUnlockedStructures;

                if (!_HasUnlockedItems)
                {
                    QuoteLabel.Content = "QUOTE";
                    this.Title = "Quote";
                }
                else
                {
                    QuoteLabel.Content = "PRELIMINARY QUOTE";
                    this.Title = "Preliminary Quote";
                }

                CreateXMLBtn.Visibility = Visibility.Visible;
                ExportAndCreatePDFBtn.Visibility = Visibility.Visible;

                _DistributorDictionary = PlayDesigner.Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                while (_DistributorDictionary == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    _DistributorDictionary = PlayDesigner.Utilities.SQL_Quavivan.GetDistributorDataFromDatabase("Company Name");
                }

                _PriceIncreaseInformation = PlayDesigner.Utilities.SQL_Quavivan.GetPriceIncreaseInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                while (_PriceIncreaseInformation == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    _PriceIncreaseInformation = PlayDesigner.Utilities.SQL_Quavivan.GetPriceIncreaseInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                }

                _SurchargeInformation = PlayDesigner.Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                while (_SurchargeInformation == null)
                {
                    PlayDesigner.Utilities.Utilities.ThreadDelay();
                    _SurchargeInformation = PlayDesigner.Utilities.SQL_Quavivan.GetSurchargeInformation(PlayDesigner.Data_Structures.PlayDesignerUserExt.PDA_TableName);
                }

                //----------------------------------
                // Price Increase Incremental
                //----------------------------------
                _InternalSettings.PriceIncreaseStartDate = _PriceIncreaseInformation["PriceIncreaseStartDate"].Value;
                _InternalSettings.PriceIncreaseEndDate = _PriceIncreaseInformation["PriceIncreaseEndDate"].Value;
                TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                double tempDouble;
                double.TryParse(_PriceIncreaseInformation["PriceIncreasePercent"].Value, out tempDouble);
                _InternalSettings.PriceIncreasePercent = tempDouble;

                DateTime startDate = DateTime.Parse(_InternalSettings.PriceIncreaseStartDate);
                DateTime endDate = DateTime.Parse(_InternalSettings.PriceIncreaseEndDate);
                DateTime scratchSqlServerTime = PlayDesigner.Utilities.SQL_Quavivan.GetSQLServerTime();
                DateTime scratchNow = DateTime.Parse(scratchSqlServerTime.ToShortDateString());

                // No quote-date test here: any quote built while the server date is inside the
                // window gets the increase.
                if (scratchNow >= startDate && scratchNow < endDate)
                {
                    _QuotePriceIncrease = _InternalSettings.PriceIncreasePercent;
                    TitleNote.Visibility = Visibility.Visible;
                }
                else
                {
                    _QuotePriceIncrease = 0;
                    TitleNote.Visibility = Visibility.Hidden;
                }



                if (_SurchargeInformation.Count > 0)
                {
                    //------------------------
                    // Fuel / Freight Surcharge
                    //------------------------
                    _InternalSettings.SurchargeStartDate = _SurchargeInformation["SurchargeStartDate"].Value;
                    _InternalSettings.SurchargeEndDate = _SurchargeInformation["SurchargeEndDate"].Value;
                    TitleNote.Content = _PriceIncreaseInformation["PriceIncreaseQuoteNote"].Description;

                    double tempDoubleSurcharge;
                    double.TryParse(_SurchargeInformation["SurchargeQuotePercentage"].Value, out tempDoubleSurcharge);
                    _InternalSettings.SurchargePercent = tempDoubleSurcharge;

                    #region OBSOLETE
                    // Merges every line whose ProductNum contains "540407" into one "Border Timber
                    // w/ Stake" line. The first match becomes the template and supplies the key. A
                    // "540407x5" line counts as five units. For example, "540407x5" qty 2 followed
                    // by "540407" qty 4 gives qty 10 + 4 = 14, priced per single part via
                    // GetPriceForPart.
                    OrderDetail od = new OrderDetail()
                    {
                        ProductNum = "Temp"
                    };

                    // Matched keys are collected and removed after the loop, because removing
                    // entries from a Dictionary while enumerating it throws
                    // InvalidOperationException.
                    List<string> removeList = new List<string>();
                    string newKey = "999";
                    foreach (KeyValuePair<string, OrderDetail> pair in order.OrderDetails)
                    {
                        if (pair.Value.ProductNum.Contains("540407") && od.ProductNum == "Temp")
                        {
                            OrderDetail orderDetail = new OrderDetail()
                            {
                                OrderID = pair.Value.OrderID,
                                Filename = pair.Value.Filename,
                                ProductNum = "540407",
                                ProductDesc = string.Format("Border Timber w/ Stake"),
                                Qty = pair.Value.Qty,
                                UnitPrice = pair.Value.UnitPrice,
                                BasePrice = pair.Value.BasePrice,
                                Discount = pair.Value.Discount,
                                SortOrder = pair.Value.SortOrder,
                            };
                            if (pair.Value.ProductNum == "540407x5")
                            {
                                orderDetail.Qty = pair.Value.Qty * 5;
                                orderDetail.UnitPrice = DesignTabFunctions.GetPriceForPart("540407");
                                orderDetail.BasePrice = orderDetail.UnitPrice;
                            }
                            od = orderDetail;

                            newKey = pair.Key;

                            removeList.Add(pair.Key);
                        }
                        else if (pair.Value.ProductNum.Contains("540407") && od.ProductNum != "Temp")
                        {
                            // A later x5 line has its own Qty multiplied in place before it is
                            // added. The line is removed afterwards anyway.
                            if (pair.Value.ProductNum == "540407x5")
                            {
                                pair.Value.Qty = pair.Value.Qty * 5;
                            }
                            od.Qty += pair.Value.Qty;

                            removeList.Add(pair.Key);
                        }
                    }

                    foreach (string key in removeList)
                        order.OrderDetails.Remove(key);

                    // The combined line is added only if at least one 540407 line was found. It
                    // reuses the first match's key, which was freed by the removals above.
                    if (od.ProductNum != "Temp")
                        order.OrderDetails.Add(newKey, od);
                    #endregion

                    LineItemVSpacing = 15.4;
                    PopulateQuote(true, order.Distributor);

                }
                else
                    MessageBox.Show("Unable to access the Quavivan Database Server.", "Quote System Unavailable", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message); 
            }
        }
        #endregion

        #region EventsAndUnique

        /// <summary>
        /// Runs after the window is first drawn, so the totals and freight are computed from
        /// _CurrentOrder's details as the constructor left them.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            UpdateTotalsByOrderDetails(_CurrentOrder.OrderDetails);

            CalculateFreight(true, false);
        }

        #endregion
    }
}
