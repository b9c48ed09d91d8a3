/*
 * Maps MentorRow as read-only and keyed by SubmissionId, so NHibernate loads these rows but never
 * writes changes back.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class MentorRowMap : ClassMap<MentorRow>
    {
        public MentorRowMap()
        {
            ReadOnly();
            Id(x => x.SubmissionId);
            Map(x => x.UserId);
            Map(x => x.FirstName);
            Map(x => x.LastName);
            Map(x => x.Degrees);
            Map(x => x.MentorName);
            Map(x => x.MentorEmail);
        }
    }
}
