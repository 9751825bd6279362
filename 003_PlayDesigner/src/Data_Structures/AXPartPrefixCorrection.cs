/*
 * Groups a part number with a list of prefixes and a string-to-string map. All three start empty
 * rather than null, and callers read and fill the list and dictionary directly.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AXPartPrefixCorrection {
		private string _PartNumber = string.Empty;
		private List<string> _PD_Prefixes = new List<string>();
		/// <summary>
		/// The default string comparer is ordinal and case-sensitive, so "ab" and "AB" are
		/// different keys.
		/// </summary>
		private Dictionary<string, string> _TranslationDictionary = new Dictionary<string, string>();

		public string PartNumber {
			get {
				return _PartNumber;
			}
			set {
				_PartNumber = value;
			}
		}
		public List<string> PD_Prefixes {
			get {
				return _PD_Prefixes;
			}
			set{
				_PD_Prefixes = value;
			}
		}
		public Dictionary<string, string> TranslationDictionary {
			get {
				return _TranslationDictionary;
			}
			set {
				_TranslationDictionary = value;
			}
		}
	}
}
