/*
 * NHibernate entity for a group within a Round. It holds members, submissions and rank weights,
 * plus the audit fields required by IHaveAuditInformation. Its members are virtual so NHibernate
 * can create lazy-loading proxies.
 */
using ZalmeTra.App.Helpers;
using System.Collections.Generic;
using Iesi.Collections.Generic;

namespace ZalmeTra.App.Models {
    public class Group : IHaveAuditInformation
    {
        public virtual int Id { get; set; }
        public virtual int Number { get; set; }
        public virtual string Name { get; set; }
        public virtual bool WeightedRanking { get; set; }
        public virtual bool Active { get; set; }
        public virtual Round Round { get; set; }
        public virtual ISet<User> Members { get; set; }
        public virtual ISet<RoundSubmission> Submissions { get; set; }
        public virtual ISet<RankWeight> Ranks { get; set; }

        public virtual System.DateTime CreatedAt { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual System.DateTime UpdatedAt { get; set; }
        public virtual User UpdatedBy { get; set; }

        public Group() : base()
        {
            // Collections start empty rather than null. LinkedHashSet keeps insertion order and
            // ignores duplicates.
            Members = new LinkedHashSet<User>();
            Submissions = new LinkedHashSet<RoundSubmission>();
            Ranks = new LinkedHashSet<RankWeight>();
        }

    }
}
