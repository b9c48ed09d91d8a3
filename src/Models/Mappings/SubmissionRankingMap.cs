/*
 * Maps SubmissionRanking to Gm_SubmissionRankings. Each ranking references its round, group,
 * reviewer user and submission through foreign-key columns.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class SubmissionRankingMap : ClassMap<SubmissionRanking>
    {
        public SubmissionRankingMap()
        {
            Table("Gm_SubmissionRankings");
            Id(x => x.Id).Column("SubmissionRankingId");
            Map(x => x.Rank);
            Map(x => x.Conflict);
            // The StringClob type lets Comment hold text longer than an ordinary string column
            // allows.
            Map(x => x.Comment).CustomType("StringClob");
            References(x => x.Round).Column("RoundId");
            References(x => x.Group).Column("GroupId");
            References(x => x.Reviewer).Column("ReviewerUserId");
            References(x => x.Submission).Column("SubmissionId");
        }
    }
}
