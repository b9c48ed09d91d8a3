/*
 * Maps the predefined-text form object subclass, storing its properties JSON in the Properties
 * column as a large string.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class PredefinedTextObjectMap : SubclassMap<PredefinedTextObject>
    {
        public PredefinedTextObjectMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
