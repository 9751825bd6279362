/*
 * Keeps a single shared price quote that user-interface bindings can observe. It holds header text
 * fields, the product rows and the page sheets, and works out the weight and money totals from the
 * product rows each time they are read. The constructor is private, so every caller shares
 * Instance. Changing a product's discount calls the DiscountedSubtotal setter, which only raises
 * change events. Bound views then re-read DisplayDiscountedSubtotal, and that read recomputes the
 * cached subtotal that DisplayQuoteTotal uses.
 */
namespace PlayDesigner.Data_Structures {
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;


	public class PriceQuoteInformation: INotifyPropertyChanged {
		private static readonly PriceQuoteInformation _Instance = new PriceQuoteInformation();
		public static PriceQuoteInformation Instance { get { return _Instance; } } 
		
		#region Properties
		string _quoteDate = string.Empty;
		public string QuoteDate {
			get { return _quoteDate; }
			set { _quoteDate = value; NotifyPropertyChanged("QuoteDate"); }
		}
		string _quoteNumber = string.Empty;
		public string QuoteNumber {
			get { return _quoteNumber; }
			set { _quoteNumber = value; NotifyPropertyChanged("QuoteNumber"); }
		}
		string _projectName = string.Empty;
		public string ProjectName {
			get { return _projectName; }
			set { _projectName = value; NotifyPropertyChanged("ProjectName"); }
		}
		string _quavivanRep = string.Empty;
		public string QuavivanRep {
			get { return _quavivanRep; }
			set { _quavivanRep = value; NotifyPropertyChanged("QuavivanRep"); }
		}
		string _shipTo = string.Empty;
		public string ShipTo {
			get { return _shipTo; }
			set { _shipTo = value; NotifyPropertyChanged("ShipTo"); }
		}
		string _terms = string.Empty;
		public string Terms {
			get { return _terms; }
			set { _terms = value; NotifyPropertyChanged("Terms"); }
		}
		string _contactName = string.Empty;
		public string ContactName {
			get { return _contactName; }
			set { _contactName = value; NotifyPropertyChanged("ContactName"); }
		}
		string _shipDate = string.Empty;
		public string ShipDate {
			get { return _shipDate; }
			set { _shipDate = value; NotifyPropertyChanged("ShipDate"); }
		}
		string _shipVia = string.Empty;
		public string ShipVia {
			get { return _shipVia; }
			set { _shipVia = value; NotifyPropertyChanged("ShipVia"); }
		}
		string _memo = string.Empty;
		public string Memo {
			get { return _memo; }
			set { _memo = value; NotifyPropertyChanged("Memo"); }
		}
		double _totalWeight = 0;
		/// <summary>
		/// TotalPages raises no change event, so each sheet's "Page N of M" text shows the value
		/// that was set before that sheet was bound.
		/// </summary>
		int _totalPages = 0;
		public int TotalPages {
			get { return _totalPages; }
			set { _totalPages = value;}
		}

		double _discountedSubtotal = 0;
		double _shippingEstimate = 0;

	
		List<ProductInformation> _productList = new List<ProductInformation>();
		public List<ProductInformation> ProductList {
			get { return _productList; }
			set { _productList = value; }
		}

		List<PriceQuoteSheetInformation> _sheetList = new List<PriceQuoteSheetInformation>();
		public List<PriceQuoteSheetInformation> SheetList {
			get { return _sheetList; }
			set { _sheetList = value; }
		}

		/// <summary>
		/// A PCNumber containing "PR_" is always added as its own row. Any other PCNumber merges
		/// into the first row with the same PCNumber, raising that row's Quantity by exactly 1
		/// whatever the incoming item's Quantity is. For example, adding "A", then "A" again gives
		/// one row with Quantity increased by 1, while adding "PR_1" twice gives two rows.
		/// </summary>
		public void AddProductInfo(ProductInformation pi) {
			//parts are added seperately
			if (pi.PCNumber.Contains("PR_")) {
				_productList.Add(pi);
			} else {
				var matches = from pI in _productList
							  where pI.PCNumber == pi.PCNumber
							  select pI;
				if (matches.Count() > 0) matches.First().Quantity += 1;
				else _productList.Add(pi);
			}
		}
		#endregion

		
		/// <summary>
		/// Adds up each row's Weight as stored, without multiplying by Quantity, and refreshes the
		/// cached _totalWeight on every read. The setter throws the value away.
		/// </summary>
		public string DisplayTotalWeight {
			get {
				double _weight = 0;
				foreach(ProductInformation pi in ProductList) {
					_weight += pi.Weight;
				}
				_totalWeight = _weight;
				return string.Format("{0} lbs.", _totalWeight);  
			}
			set { }
		}

		
		/// <summary>
		/// The assigned value is ignored. Setting this only tells listeners to re-read the two
		/// display properties, and those re-reads are what recompute the subtotal.
		/// </summary>
		public double DiscountedSubtotal {
			get { return _discountedSubtotal; }
			set {
				NotifyPropertyChanged("DisplayDiscountedSubtotal");
				NotifyPropertyChanged("DisplayQuoteTotal");
			}
		}

		/// <summary>
		/// Each read sums ExtendedPrice over all rows and caches the result in _discountedSubtotal.
		/// For example, rows of 540 and 60 give 600, shown as currency.
		/// </summary>
		public string DisplayDiscountedSubtotal { 
			get { 
				double _subTotal = 0;
				foreach(ProductInformation pi in ProductList) {
					_subTotal += pi.ExtendedPrice;
				}
				_discountedSubtotal = _subTotal;
				return string.Format("{0:C}", _discountedSubtotal);
			}
			set { }
		}

		public string DisplayShippingEstimate {
			get { return string.Format("{0:C}", _shippingEstimate);	}
			set { }
		}

		/// <summary>
		/// Uses the cached subtotal from the last read of DisplayDiscountedSubtotal, not a fresh
		/// sum, so it matches the rows only after that property has been read.
		/// </summary>
		public string DisplayQuoteTotal {
			get { return string.Format("{0:C}", _shippingEstimate + _discountedSubtotal); }
			set { }
		}
		
		private PriceQuoteInformation() {
			
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string info) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}
}
