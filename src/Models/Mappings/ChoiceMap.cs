/*
 * FluentNHibernate mapping that stores Choice entities in Gm_Choices, keyed by ChoiceId, and links
 * each choice to its field and to its creating and updating users through foreign-key columns.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class ChoiceMap : ClassMap<Choice>
    {
        public ChoiceMap()
        {
            Table("Gm_Choices");
            Id(x => x.Id).Column("ChoiceId");
            References(x => x.Field).Column("FieldId");
            // Columns mapped without an explicit name take the property name.
            Map(x => x.Text);
            Map(x => x.Position);
            Map(x => x.Active);
            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
