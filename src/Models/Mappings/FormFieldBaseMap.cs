using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    /// <summary>
    /// Table-per-hierarchy mapping: every field subtype is stored in Gm_Fields and told apart by
    /// the FieldType column.
    /// </summary>
    public class FormFieldBaseMap : ClassMap<FormFieldBase>
    {
        public FormFieldBaseMap()
        {
            Table("Gm_Fields");

            DiscriminateSubClassesOnColumn("FieldType");

            Id(x => x.Id).Column("FieldId");

            // Key is back-quoted, so NHibernate quotes it for the database: KEY is a reserved word in SQL.
            Map(x => x.Key).Column("`Key`");
            Map(x => x.Name);
            Map(x => x.Position);
            References(x => x.FormObject).Column("ObjectId");
            // The field does not own the FieldId foreign key of its values, because the mapping is
            // inverse. Deleting a field deletes its values.
            HasMany(x => x.Values).KeyColumn("FieldId").Cascade.Delete().Inverse();
            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
