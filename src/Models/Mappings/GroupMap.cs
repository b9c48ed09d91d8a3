/*
 * Fluent NHibernate mapping of Group to Gm_Groups, linking it to a round, to members and
 * submissions through join tables, and to the rank weights it owns.
 */
using FluentNHibernate.Mapping;
using NHibernate;

namespace ZalmeTra.App.Models.Mappings
{
    public class GroupMap : ClassMap<Group>
    {
		public GroupMap()
        {
            Table("Gm_Groups");
            
            Id(x => x.Id).Column("GroupId");
            Map(x => x.Number);
            Map(x => x.Name);
			Map(x => x.WeightedRanking);
			Map(x => x.Active);
            References(x => x.Round).Column("RoundId");
			HasManyToMany(x => x.Members).Table("Gm_GroupMembers").ParentKeyColumn("GroupId").ChildKeyColumn("UserId").Cascade.SaveUpdate();
			HasManyToMany(x => x.Submissions).Table("Gm_RoundSubmissionGroups").ParentKeyColumn("GroupId").ChildKeyColumn("RoundSubmissionId").Cascade.SaveUpdate();

            // Inverse leaves the GroupId key to the rank-weight side, and AllDeleteOrphan deletes
            // a rank weight once it leaves Ranks or its group is deleted.
            HasMany(x => x.Ranks).Table("Gm_RankWeights").KeyColumn("GroupId").Inverse().Cascade.AllDeleteOrphan();

            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
