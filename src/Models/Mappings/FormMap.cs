/*
 * Maps forms to Gm_Forms with grant, creator and updater references and two child collections.
 * Form objects cascade every operation, while submissions cascade only deletes, so removing a form
 * removes its submissions. Both collections are inverse, so the child rows own the FormId key.
 */
using ZalmeTra.App.Helpers;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class FormMap : ClassMap<Form>
    {
        public FormMap()
        {
            Table("Gm_Forms");
            Id(x => x.Id).Column("FormId");
            Map(x => x.LastFormScopeUniqueId);
            References(x => x.Grant).Column("GrantId");

            Map(x => x.FormType);

            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");

            HasMany(x => x.Objects).KeyColumn("FormId").Cascade.All().Inverse();
            HasMany(x => x.Submissions).KeyColumn("FormId").Cascade.Delete().Inverse();
        }
    }
}
