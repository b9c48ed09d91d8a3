/*
 * Holds one stored answer in a submission, tied to its form and to a field or form object.
 * Separate slots keep boolean, integer, string, date and choice answers. The fields after them
 * carry details for confidential review uploads.
 */
using System;

namespace ZalmeTra.App.Models
{
    public class SubmissionValue
    {
        public virtual int Id { get; set; }
        public virtual Submission Submission { get; set; }
        public virtual FormFieldBase Field { get; set; }
        public virtual FormObjectBase Object { get; set; }
        public virtual Form Form { get; set; }
        /// <summary>
        /// These value types are nullable, so an unanswered slot stays null instead of reading as
        /// false or zero.
        /// </summary>
        public virtual bool? BoolValue { get; set; }
        public virtual int? IntValue { get; set; }
        public virtual Choice Choice { get; set; }
        public virtual string StringValue { get; set; }
        public virtual DateTime? DateTimeValue { get; set; }

        // Confidential review
        public virtual bool SendSeparately { get; set; }
        public virtual bool Confidential { get; set; }
        public virtual string ReferenceEmail { get; set; }
        public virtual string ReferenceName { get; set; }
        public virtual Guid UploadToken { get; set; }
    }
}
