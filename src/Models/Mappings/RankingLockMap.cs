/*
 * Maps RankingLock to Gm_RankingLocks with the id column RankingLockId, a LockedAt value, and
 * references to the round, group and reviewer user through their id columns.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class RankingLockMap : ClassMap<RankingLock>
    {
        public RankingLockMap()
        {
            Table("Gm_RankingLocks");

            Id(x => x.Id).Column("RankingLockId");
            Map(x => x.LockedAt);
            References(x => x.Round).Column("RoundId");
            References(x => x.Group).Column("GroupId");
            References(x => x.Reviewer).Column("ReviewerUserId");
        }
    }
}
