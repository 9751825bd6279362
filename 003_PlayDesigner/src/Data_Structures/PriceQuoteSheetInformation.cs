/*
 * Describes one printed page of the price quote: its page number, the product rows shown on it, a
 * layout height, and a visibility string for the totals block. Each sheet takes the total page
 * count from the shared PriceQuoteInformation instance, not from its own fields.
 */
namespace PlayDesigner.Data_Structures
{
    using System.Collections.Generic;

    public class PriceQuoteSheetInformation {
		#region public Properties
		int _itemControlHeight = 0;
		string _totalsVisibility = "Visible";
		int _pageNumber = 0;
		List<ProductInformation> _productList = new List<ProductInformation>();
		public int PageNumber {
			get { return _pageNumber; }
			set { _pageNumber = value; }
		}

		public List<ProductInformation> ProductList {
			get { return _productList; }
			set { _productList = value; }
		}

		public int ItemControlHeight {
			get { return _itemControlHeight; }
			set { _itemControlHeight = value; }
		}

		public string TotalsVisibility {
			get { return _totalsVisibility; }
			set { _totalsVisibility = value; }
		}

		/// <summary>
		/// For example, PageNumber 2 with TotalPages 3 on the shared quote gives "Page 2 of 3".
		/// TotalPages must be set on the quote before this is read.
		/// </summary>
		public string DisplayPageCounts {
			get { return string.Format("Page {0} of {1}", PageNumber, PriceQuoteInformation.Instance.TotalPages); }
			set { }
		}
		#endregion
	}
}
