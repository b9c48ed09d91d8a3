/*
 * Maps the DateObject subclass: a cascading one-to-one Field matched on that field's FormObject,
 * and PropertiesJson stored as a StringClob in column Properties.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class DateObjectMap : SubclassMap<DateObject>
    {
        public DateObjectMap()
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
