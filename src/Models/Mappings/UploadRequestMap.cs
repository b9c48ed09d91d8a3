/*
 * Maps upload requests, each tied to a submission, field, object and form, with the reference
 * email, subject, body and timestamp of the request.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class UploadRequestMap : ClassMap<UploadRequest>
    {
        public UploadRequestMap()
        {
            Table("Gm_UploadRequests");

            Id(x => x.Id).Column("UploadRequestId");
            References(x => x.Submission).Column("SubmissionId");
            References(x => x.Field).Column("FieldId");
            References(x => x.Object).Column("ObjectId");
            References(x => x.Form).Column("FormId");
            Map(x => x.ReferenceEmail);
            Map(x => x.Subject);
            // The StringClob type lets the body exceed ordinary string column length.
            Map(x => x.Body).CustomType("StringClob");
            Map(x => x.Timestamp);
        }
    }
}
