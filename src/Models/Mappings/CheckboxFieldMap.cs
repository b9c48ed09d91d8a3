/*
 * Persists CheckboxField's JSON settings in the Properties column as a StringClob.
 */
using FluentNHibernate.Mapping;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Models.Mappings
{
    public class CheckboxFieldMap : SubclassMap<CheckboxField>
    {
        public CheckboxFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
