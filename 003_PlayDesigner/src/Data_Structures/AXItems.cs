/*
 * One item row held as eight strings, each defaulting to empty. Each is paired with an
 * object-typed ...Obj auto-property that starts null and is not updated when the string changes.
 * Prices and the generation date are text, so formatting, culture and parsing belong to the
 * caller, and an empty price here is "", not zero.
 */
using PlayDesigner.Utilities;

namespace PlayDesigner.Data_Structures {
	public class AXItems {
		private string _LineNumber = string.Empty;
		private string _ItemId = string.Empty;
		private string _ItemName = string.Empty;
		private string _SalesPrice = string.Empty;
		private string _CostPrice = string.Empty;
		private string _DateFileGenerated = string.Empty;
		private string _ProductDimensionGroup = string.Empty;
		private string _ConfigurationTechnology = string.Empty;

		public string LineNumber {
			get {
				return _LineNumber;
			}
			set {
				_LineNumber = value;
			}
		}
		public object LineNumberObj {
			get;
			set;
		}
		public string ItemId {
			get {
				return _ItemId;
			}
			set {
				_ItemId = value;
			}
		}
		public object ItemIdObj {
			get;
			set;
		}
		public string ItemName {
			get {
				return _ItemName;
			}
			set {
				_ItemName = value;
			}
		}
		public object ItemNameObj {
			get;
			set;
		}
		/// <summary>
		/// A value such as "12.50" stays exactly that string; no rounding, currency or culture
		/// handling happens here.
		/// </summary>
		public string SalesPrice {
			get {
				return _SalesPrice;
			}
			set {
				_SalesPrice = value;
			}
		}
		public object SalesPriceObj {
			get;
			set;
		}
		public string CostPrice {
			get {
				return _CostPrice;
			}
			set {
				_CostPrice = value;
			}
		}
		public object CostPriceObj {
			get;
			set;
		}
		/// <summary>
		/// Date kept as an unparsed string, so no format is enforced.
		/// </summary>
		public string DateFileGenerated {
			get {
				return _DateFileGenerated;
			}
			set {
				_DateFileGenerated = value;
			}
		}
		public object DateFileGeneratedObj {
			get;
			set;
		}
		public string ProductDimensionGroup {
			get {
				return _ProductDimensionGroup;
			}
			set {
				_ProductDimensionGroup = value;
			}
		}
		public object ProductDimensionGroupObj {
			get;
			set;
		}
		public string ConfigurationTechnology {
			get {
				return _ConfigurationTechnology;
			}
			set {
				_ConfigurationTechnology = value;
			}
		}
		public object ConfigurationTechnologyObj {
			get;
			set;
		}

		
	}
}
