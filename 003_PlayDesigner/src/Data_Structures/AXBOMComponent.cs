/*
 * Holds one bill-of-materials line as plain strings plus a list of configuration attributes, with
 * no logic of its own. Each string field starts as an empty string, so a new instance reads ""
 * rather than null until a caller assigns something, and every setter stores its value as given,
 * null included. Each string property has an object-typed ...Obj companion. That companion is an
 * auto-property that starts null and is never linked to its string, so the two can differ unless
 * callers set both.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AXBOMComponent {
		private string _PartNumber = string.Empty;
		private string _Name = string.Empty;
		private string _Description = string.Empty;
		private string _Qty = string.Empty;
		private string _Site = string.Empty;
		private string _Warehouse = string.Empty;
		private string _ColorID = string.Empty;
		/// <summary>
		/// Starts as an empty list, so attributes can be added without a null check. The getter
		/// hands out the live list, and the setter replaces the whole list.
		/// </summary>
		private List<AXConfigurationAttribute> _ConfigurationAttributes = new List<AXConfigurationAttribute>();


		public string PartNumber {
			get {
				return _PartNumber;
			}
			set {
				_PartNumber = value;
			}
		}
		public object PartNumberObj {
			get;
			set;
		}
		public string Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		public object NameObj {
			get;
			set;
		}
		public string Description {
			get {
				return _Description;
			}
			set {
				_Description = value;
			}
		}
		public object DescriptionObj {
			get;
			set;
		}
		/// <summary>
		/// Quantity is kept as text, and nothing here parses or checks it, so "" or a non-number
		/// passes through unchanged.
		/// </summary>
		public string Qty {
			get {
				return _Qty;
			}
			set {
				_Qty = value;
			}
		}
		public object QtyObj {
			get;
			set;
		}
		public string Site {
			get {
				return _Site;
			}
			set {
				_Site = value;
			}
		}
		public object SiteObj {
			get;
			set;
		}
		public string Warehouse {
			get {
				return _Warehouse;
			}
			set {
				_Warehouse = value;
			}
		}
		public object WarehouseObj {
			get;
			set;
		}
		public string ColorID {
			get {
				return _ColorID;
			}
			set {
				_ColorID = value;
			}
		}
		public object ColorIDObj {
			get;
			set;
		}
		public List<AXConfigurationAttribute> ConfigurationAttributes {
			get {
				return _ConfigurationAttributes;
			}
			set {
				_ConfigurationAttributes = value;
			}
		}
	}
}
