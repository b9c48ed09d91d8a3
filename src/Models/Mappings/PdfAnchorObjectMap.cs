/*
 * Stores PdfAnchorObject's PropertiesJson text in the Properties column using the StringClob type.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
	public class PdfAnchorObjectMap : SubclassMap<PdfAnchorObject>
	{
		public PdfAnchorObjectMap()
		{
			Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
		}
	}
}
