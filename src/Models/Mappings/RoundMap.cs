/*
 * Maps the Round entity onto the Gm_Rounds table with Fluent NHibernate. Scalar values are plain
 * columns, the grant and the audit users are many-to-one links, and groups, submissions, rankings
 * and locks are collections.
 */
using FluentNHibernate.Mapping;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models.Mappings
{
    public class RoundMap : ClassMap<Round>
    {
        public RoundMap()
        {
            this.Table("Gm_Rounds");

            //Hibernate mapping.
            this.Id(x => x.Id).Column("RoundId");
            this.Map(x => x.Number);
            this.Map(x => x.DueDate);
            // RankingMethod is stored through the RankingMethod custom type instead of the default
            // enum mapping, so that type decides the column format.
            this.Map(x => x.RankingMethod).CustomType<RankingMethod>();
            this.Map(x => x.RankingMinimum);
            this.Map(x => x.AllowTies);
            this.Map(x => x.Active);
            this.References(x => x.Grant).Column("GrantId");
            // Inverse means the Round side does not write the RoundId key, so each child's own
            // reference must be set. AllDeleteOrphan cascades saves and deletes and also deletes
            // children that are removed from the collection.
            this.HasMany(x => x.Groups).KeyColumn("RoundId").Inverse().Cascade.AllDeleteOrphan();
            // Each many-to-many uses its own join table keyed by RoundId, and because these are
            // inverse, changing these lists alone writes nothing to the join table.
            this.HasManyToMany(x => x.Submissions).Table("Gm_RoundSubmissions").ParentKeyColumn("RoundId").ChildKeyColumn("RoundSubmissionId").Inverse().Cascade.AllDeleteOrphan();
            this.HasManyToMany(x => x.Rankings).Table("Gm_SubmissionRankings").ParentKeyColumn("RoundId").ChildKeyColumn("SubmissionRankingId").Inverse().Cascade.AllDeleteOrphan();
            this.HasManyToMany(x => x.Locks).Table("Gm_RankingLocks").ParentKeyColumn("RoundId").ChildKeyColumn("RankingLockId").Inverse().Cascade.AllDeleteOrphan();
            this.Map(x => x.CreatedAt);
            this.References(x => x.CreatedBy).Column("CreatedByUserId");
            this.Map(x => x.UpdatedAt);
            this.References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
