/*
 * Maps Comment to the Gm_Comments table, keyed by CommentId. It holds the submission and the
 * creating and updating users as references through their id columns.
 */
using NHibernate.Type;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class CommentMap : ClassMap<Comment>
    {
        public CommentMap()
        {
            Table("Gm_Comments");
            Id(x => x.Id).Column("CommentId");
            Map(x => x.Timestamp);
            Map(x => x.SentToGrantAdmin);
            Map(x => x.GrantAdminName);
            Map(x => x.GrantAdminEmail);
            Map(x => x.Subject);
            // StringClobType maps the comment body as character large object text, not a
            // length-limited string.
            Map(x => x.Text).CustomType(typeof(StringClobType));
            References(x => x.Submission).Column("SubmissionId");
            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
