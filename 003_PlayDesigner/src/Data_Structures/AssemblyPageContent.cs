/*
 * Pairs a line item name with the StackPanels that display it; the panel list starts empty.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AssemblyPageContent {
		private string _LineItemName = string.Empty;
		private List<StackPanel> _LineItemStacks = new List<StackPanel>();

		public string LineItemName {
			get {
				return _LineItemName;
			}
			set {
				_LineItemName = value;
			}
		}
		public List<StackPanel> LineItemStacks {
			get {
				return _LineItemStacks;
			}
			set {
				_LineItemStacks = value;
			}
		}
		/// <summary>
		/// Recomputed from LineItemStacks on each read. It is 0 for a new instance and throws if
		/// the list was set to null.
		/// </summary>
		public int LineItemCount {
			get {
				return LineItemStacks.Count;
			}
		}
	}
}
