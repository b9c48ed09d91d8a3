/*
 * Maps TextAreaField as an NHibernate subclass, storing PropertiesJson in a StringClob column
 * named Properties.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class TextAreaFieldMap : SubclassMap<TextAreaField>
    {
        public TextAreaFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
