/*
 * Fluent NHibernate mapping of SubmissionValue to Gm_SubmissionValues; each row holds one typed
 * value for a form field within a submission.
 */
using FluentNHibernate.Mapping;
using System;

namespace ZalmeTra.App.Models.Mappings
{
    public class SubmissionValueMap : ClassMap<SubmissionValue>
    {
        public SubmissionValueMap()
        {
            Table("Gm_SubmissionValues");

            Id(x => x.Id).Column("SubmissionValueId");
            References(x => x.Submission).Column("SubmissionId");
            References(x => x.Field).Column("FieldId");
            References(x => x.Object).Column("ObjectId");
            References(x => x.Form).Column("FormId");
            Map(x => x.BoolValue);
            Map(x => x.IntValue);
            References(x => x.Choice).Column("ChoiceId");
            // StringClob maps StringValue as large text, so long answers are not cut to a default
            // string length.
            Map(x => x.StringValue).CustomType("StringClob");
            Map(x => x.DateTimeValue);
            Map(x => x.SendSeparately);
            Map(x => x.Confidential);
            Map(x => x.ReferenceEmail);
            Map(x => x.ReferenceName);
            Map(x => x.UploadToken);
        }
    }
}
