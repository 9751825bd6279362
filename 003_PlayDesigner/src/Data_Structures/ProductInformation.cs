/*
 * Models one line of a price quote: a part number, quantity, unit list price, discount and weight,
 * with currency and percentage text derived for display. Discounted prices are worked out again on
 * every read, so they always follow the current field values. Changing the discount raises change
 * events, nudges the shared quote so that its totals refresh, and copies the discount onto the
 * linked design tab.
 */
namespace PlayDesigner.Data_Structures {
    using System;
    using System.ComponentModel;
    using PlayDesigner.UI;


    public class ProductInformation : INotifyPropertyChanged {
		int _quantity = 0;
		double _listPriceEach = 0;
		double _discountPercent = 0;
		double _discountPriceEach = 0;
		double _extendedPrice = 0;
		double _weight = 0;
		public string PCNumber { get; set; }
		public string Description { get; set; }
		public DesignTab AssociatedDesignTab {get; set;}

		public ProductInformation() {
			PCNumber = string.Empty;
			Description = string.Empty;
		}

		/// <summary>
		/// For example, a list price of 200 with a discount of 0.1 gives 200 - 20 = 180.
		/// </summary>
		public double DiscountPriceEach {
			get {
				_discountPriceEach = _listPriceEach - (_discountPercent * _listPriceEach);
				return _discountPriceEach;
			}
		}

		public int Quantity {
			get {
				return _quantity;
			}
			set {
				_quantity = value;
			}
		}
		public double Weight {
			get {
				return _weight;
			}
			set {
				_weight = value;
			}
		}
		public double DiscountPercent {
			get {
				return _discountPercent;
			}
			// A value of 1 or less is taken as a fraction and anything larger as a percentage, so
			// 0.15 and 15 both store 0.15. AssociatedDesignTab must be set before this runs,
			// because the last step uses it.
			set {
				if (value <= 1) _discountPercent = value;
				else
					_discountPercent = value / 100;
				NotifyPropertyChanged("DisplayDiscountPriceEach");
				NotifyPropertyChanged("DisplayExtendedPrice");
				PriceQuoteInformation.Instance.DiscountedSubtotal = 0;
				AssociatedDesignTab.DiscountPercent = _discountPercent;
			}
		}
		public double ListPriceEach {
			get { return _listPriceEach; }
			set { _listPriceEach = value; }
		}

		/// <summary>
		/// For example, a list price of 200, a discount of 0.1 and a quantity of 3 give 180 × 3 =
		/// 540.
		/// </summary>
		public double ExtendedPrice {
			get {
				_extendedPrice = (_listPriceEach - (_discountPercent * _listPriceEach)) * _quantity;
				return _extendedPrice;
			}
		}

		#region Display Properties
		public string DisplayListPriceEach {
			get {
				return string.Format("{0:C}", _listPriceEach);
			}
			set { }
		}

		public string DisplayDiscountPercent {
			get {
				return string.Format("{0:P}", DiscountPercent);
			}
			// Removes '%' and trims the text before converting it, so "15%" becomes 15 and then
			// 0.15 through the DiscountPercent rule. Text that cannot be parsed, or any exception
			// thrown by that setter, is swallowed and the discount stays as it was.
			set {
				try {
					DiscountPercent = Convert.ToDouble(value.Replace('%', ' ').Trim());
				} catch { }
			}
		}

		public string DisplayDiscountPriceEach {
			get {
				return string.Format("{0:C}", DiscountPriceEach);
			}
			set { }
		}

		public string DisplayExtendedPrice {
			get {
				return string.Format("{0:C}", ExtendedPrice);
			}
			set { }
		}

		public string DisplayExtendedWeight {
			get {
				return string.Format("{0} lbs.", _weight * _quantity);
			}
			set { }
		}


		#endregion
		#region OnPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string info) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
		#endregion

	}
}
