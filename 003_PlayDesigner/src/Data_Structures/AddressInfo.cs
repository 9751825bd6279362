/*
 * A postal address and contact held as nine strings that start empty. Properties only read and
 * write their fields, so no formatting, validation or joining of lines happens here.
 */
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AddressInfo {
		private string _LocationName = string.Empty;
		private string _Address = string.Empty;
		/// <summary>
		/// Second street line. An unset Address2 stays "", which a caller joining lines must treat
		/// as absent.
		/// </summary>
		private string _Address2 = string.Empty;
		private string _City = string.Empty;
		private string _State = string.Empty;
		private string _Zip = string.Empty;
		private string _Country = string.Empty;
		private string _Phone = string.Empty;
		private string _ContactName = string.Empty;

		public string LocationName {
			get {
				return _LocationName;
			}
			set {
				_LocationName = value;
			}
		}
		public string Address {
			get {
				return _Address;
			}
			set {
				_Address = value;
			}
		}
		public string Address2 {
			get {
				return _Address2;
			}
			set {
				_Address2 = value;
			}
		}
		public string City {
			get {
				return _City;
			}
			set {
				_City = value;
			}
		}
		public string State {
			get {
				return _State;
			}
			set {
				_State = value;
			}
		}
		/// <summary>
		/// Kept as a string, so a leading zero as in "02134" survives; converting it to a number
		/// would drop that zero.
		/// </summary>
		public string Zip {
			get {
				return _Zip;
			}
			set {
				_Zip = value;
			}
		}
		public string Country {
			get {
				return _Country;
			}
			set {
				_Country = value;
			}
		}
		/// <summary>
		/// Stored as typed, with no normalisation of spaces, dashes or country codes.
		/// </summary>
		public string Phone {
			get {
				return _Phone;
			}
			set {
				_Phone = value;
			}
		}
		public string ContactName {
			get {
				return _ContactName;
			}
			set {
				_ContactName = value;
			}
		}
	}
}
