/*
 * Color settings for one mesh prefix, kept both as strings and as WPF 3D material objects. The
 * string fields start empty and the materials start null. Nothing here keeps the two forms in
 * step, so setting BrushValue does not rebuild DiffuseMaterial or MaterialGroup.
 */
using System.Windows.Media.Media3D;

namespace PlayDesigner.Data_Structures {
	public class AdvPrefixColorData {
		private string _Prefix = string.Empty;
		private string _MeshName = string.Empty;
		private string _BrushValue = string.Empty; //MatGroupDiffuseValue
		private string _ColorValue = string.Empty; //MatGroupSpecularValue or path/meshcolor value
		private string _AmbientValue = string.Empty; //MatGroupAmbientValue
		/// <summary>
		/// The group and the two materials are stored as separate references. Whether either
		/// material sits inside the group is up to whoever assigns them.
		/// </summary>
		private MaterialGroup _MaterialGroup = null;
		private DiffuseMaterial _DiffuseMaterial = null;
		private SpecularMaterial _SpecularMaterial = null;

		public string Prefix {
			get {
				return _Prefix;
			}
			set {
				_Prefix = value;
			}
		}
		public string MeshName {
			get {
				return _MeshName;
			}
			set {
				_MeshName = value;
			}
		}
		public string BrushValue {
			get {
				return _BrushValue;
			}
			set {
				_BrushValue = value;
			}
		}
		public string ColorValue {
			get {
				return _ColorValue;
			}
			set {
				_ColorValue = value;
			}
		}
		public string AmbientValue {
			get {
				return _AmbientValue;
			}
			set {
				_AmbientValue = value;
			}
		}
		public MaterialGroup MaterialGroup {
			get {
				return _MaterialGroup;
			}
			set {
				_MaterialGroup = value;
			}
		}
		public DiffuseMaterial DiffuseMaterial {
			get {
				return _DiffuseMaterial;
			}
			set {
				_DiffuseMaterial = value;
			}
		}
		public SpecularMaterial SpecularMaterial {
			get {
				return _SpecularMaterial;
			}
			set {
				_SpecularMaterial = value;
			}
		}
	}
}
