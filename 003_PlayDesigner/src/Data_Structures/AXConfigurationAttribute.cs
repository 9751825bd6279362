/*
 * A single name/value pair stored as two strings that start empty, each with an unlinked
 * object-typed companion that starts null.
 */
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AXConfigurationAttribute {
		private string _Name = string.Empty;
		private string _Value = string.Empty;

		public string name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		public object nameObj {
			get;
			set;
		}
		/// <summary>
		/// Inside this setter, value is the incoming argument, not this property.
		/// </summary>
		public string value {
			get {
				return _Value;
			}
			set {
				_Value = value;
			}
		}
		public object valueObj {
			get;
			set;
		}
	}
}
