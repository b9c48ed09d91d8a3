/*
 * Persists a checkboxes object's fields as an inverse, fully cascaded collection keyed by ObjectId
 * in Position order, and stores its properties JSON in a Properties text column.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class CheckboxesObjectMap : SubclassMap<CheckboxesObject>
    {
        public CheckboxesObjectMap()
            : base()
        {
            this.HasMany(x => x.Fields).KeyColumn("ObjectId").OrderBy("Position").Cascade.All().Inverse();
            this.Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
