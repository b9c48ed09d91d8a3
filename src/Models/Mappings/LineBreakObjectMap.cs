/*
 * A line-break object adds only its properties JSON, which is stored in the Properties column as a
 * large string.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class LineBreakObjectMap : SubclassMap<LineBreakObject>
    {
        public LineBreakObjectMap()
            : base()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
