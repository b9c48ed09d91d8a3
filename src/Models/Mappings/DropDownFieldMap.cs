/*
 * Stores a drop-down field's properties JSON in the Properties column, and its choices as an
 * inverse, cascaded collection keyed by FieldId and ordered by Position.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class DropDownFieldMap : SubclassMap<DropDownField>
    {
        public DropDownFieldMap()
            : base()
        {
            this.Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
            this.HasMany(x => x.Choices).KeyColumn("FieldId").OrderBy("Position").Cascade.All().Inverse();
        }
    }
}
