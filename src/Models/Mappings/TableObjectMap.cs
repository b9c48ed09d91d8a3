/*
 * Maps TableObject as an NHibernate subclass, loading its fields ordered by Position and storing
 * its properties as a text large object.
 */
namespace ZalmeTra.App.Models.Mappings
{
    public class TableObjectMap : FluentNHibernate.Mapping.SubclassMap<TableObject>
    {
        public TableObjectMap()
        {
            base.HasMany(x => x.Fields).KeyColumn("ObjectId").OrderBy("Position").Cascade.All().Inverse();
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
