/*
 * Bundles the pieces a post color override works with. These are an override color string, 2D and
 * 3D component references, per-prefix color entries, a dependent 2D component and a design tab.
 * Object references start null and the prefix list starts empty, so each reference must be checked
 * before use.
 */
using PlayDesigner.UI;
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures {
	public class AdvColorData {
		private string _PostOverrideColor = string.Empty;
		private Component2D _Post2D = null;
		private Component3D _Post3D = null;
		private List<AdvPrefixColorData> _PostPrefixes = new List<AdvPrefixColorData>();

		private Component2D _Dependent2D = null;

		private DesignTab _designTab = null;

		public string PostOverrideColor {
			get {
				return _PostOverrideColor;
			}
			set {
				_PostOverrideColor = value;
			}
		}
		public Component2D Post2D {
			get { 
				return _Post2D; 
			}
			set { 
				_Post2D = value; 
			}
		}
		public Component3D Post3D {
			get { 
				return _Post3D; 
			}
			set { 
				_Post3D = value; 
			}
		}
		/// <summary>
		/// The getter returns the live list, so adding to it changes this object's state directly.
		/// </summary>
		public List<AdvPrefixColorData> PostPrefixes {
			get { 
				return _PostPrefixes;
			}
			set { 
				_PostPrefixes = value;
			}
		}
		public Component2D Dependent2D {
			get { 
				return _Dependent2D;
			}
			set { 
				_Dependent2D = value;
			}
		}
		public DesignTab DesignTab {
			get {
				return _designTab;
			}
			set {
				_designTab = value;
			}
		}
	}
}
