/*
 * Maps TextBoxField as an NHibernate subclass, storing PropertiesJson in a StringClob column named
 * Properties.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class TextBoxFieldMap : SubclassMap<TextBoxField>
    {
        public TextBoxFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
