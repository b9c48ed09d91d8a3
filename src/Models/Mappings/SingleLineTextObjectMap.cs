/*
 * Subclass mapping for SingleLineTextObject: a one-to-one Field keyed by the field's FormObject,
 * cascading everything, and PropertiesJson stored as StringClob text in Properties.
 */
using NHibernate.Type;

namespace ZalmeTra.App.Models.Mappings
{
    public class SingleLineTextObjectMap : FluentNHibernate.Mapping.SubclassMap<SingleLineTextObject>
    {
        public SingleLineTextObjectMap()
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
