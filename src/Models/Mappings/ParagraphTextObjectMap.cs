/*
 * Subclass mapping: Field joins one-to-one through the field's FormObject with every operation
 * cascaded, and PropertiesJson goes to column Properties as StringClob text.
 */
namespace ZalmeTra.App.Models.Mappings
{
    public class ParagraphTextObjectMap : FluentNHibernate.Mapping.SubclassMap<ParagraphTextObject>
    {
        public ParagraphTextObjectMap()
        {
            HasOne(x => x.Field)
                .PropertyRef(x => x.FormObject)
                .Cascade.All();

            Map(x => x.PropertiesJson)
                .Column("Properties")
                .CustomType("StringClob");
        }
    }
}
