/*
 * Maps SeparatorObject as an NHibernate subclass, storing PropertiesJson in a StringClob column
 * named Properties.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class SeparatorObjectMap : SubclassMap<SeparatorObject>
    {
        public SeparatorObjectMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
