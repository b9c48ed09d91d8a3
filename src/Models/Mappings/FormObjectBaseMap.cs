/*
 * Maps every form object subclass into one table, Gm_Objects. The ObjectType column selects the
 * subclass, and created and updated times and users are stored alongside.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class FormObjectBaseMap : ClassMap<FormObjectBase>
    {
        public FormObjectBaseMap()
        {
            Table("Gm_Objects");

            DiscriminateSubClassesOnColumn("ObjectType");

            Id(x => x.Id).Column("ObjectId");

            Map(x => x.Name);

            Map(x => x.Position);

            References(x => x.Form).Column("FormId");

            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");

            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
