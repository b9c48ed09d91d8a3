/*
 * Maps the link between a round and a submission, with its groups held in the join table
 * Gm_RoundSubmissionGroups. Cascade.None means saving it does not save or delete the Group
 * entities themselves.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class RoundSubmissionMap : ClassMap<RoundSubmission>
    {
        public RoundSubmissionMap()
        {
            Table("Gm_RoundSubmissions");

            Id(x => x.Id).Column("RoundSubmissionId");
            References(x => x.Round).Column("RoundId");
            References(x => x.Submission).Column("SubmissionId");
            HasManyToMany<Group>(x => x.Groups)
                .Table("Gm_RoundSubmissionGroups")
                .ParentKeyColumn("RoundSubmissionId")
                .ChildKeyColumn("GroupId")
                .Cascade.None();
        }
    }
    
}
