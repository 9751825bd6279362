/*
 * Closes the generic EnumListConverter over three enum types, eType, pType and eMountingType, so
 * each can be named as a non-generic class; each constructor only calls the base one.
 */
using PlayDesigner.Converters;
using PlayDesignerData;
namespace PlayDesigner.Data_Structures
{
	public class SystemTypeListConverter : EnumListConverter<eType>
	{
		public SystemTypeListConverter()
			: base()
		{
		}
	}
	public class ProductTypeListConverter : EnumListConverter<pType>
	{
		public ProductTypeListConverter()
			: base()
		{
		}
	}
	public class MountingTypeListConverter : EnumListConverter<eMountingType>
	{
		public MountingTypeListConverter()
			: base()
		{
		}
	}
}
