/*
 * Extends a PlayDesigner config type with a flag that defaults to true, and a SQLTables
 * parts-detail row with a parent part ID, empty by default, and an identifier.
 */
using PlayDesigner.Utilities;
using SQLTables;
using System;

namespace PlayDesigner.Data_Structures
{
	public class PlayDesignerConfigExt :PlayDesignerData.PlayDesignerConfig
	{
		public bool		MOT_XY_to_0 { get { return _MOT_XY_to_0; } set { _MOT_XY_to_0 = value; } }
		private bool	_MOT_XY_to_0 = true;
		public PlayDesignerConfigExt()
		{

		}
	}
	public class PurchasesPartsDetailExt : SQLTables.PurchasesPartsDetail
	{
		public string		ParentPartID { get { return _ParentPartID; } set { _ParentPartID = value; } }
		public Guid			GUID { get { return this._GUID; } set { this._GUID = value; } }
		private string		_ParentPartID = string.Empty;
		/// <summary>
		/// Each new instance gets its own fresh GUID.
		/// </summary>
		private Guid		_GUID = Guid.NewGuid();
		public PurchasesPartsDetailExt()
		{

		}
	}
}
