/*
 * Adds the PageBreakObject subclass column, storing its JSON properties in Properties as a
 * character large object.
 */
using NHibernate.Type;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class PageBreakObjectMap : SubclassMap<PageBreakObject>
    {
        public PageBreakObjectMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType(typeof(StringClobType));
        }
    }
}
