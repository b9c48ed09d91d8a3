/*
 * Holds an upload request with every property virtual and backed by its own private field. It ties
 * a submission, form, field and form object to an email reference, subject, body and timestamp.
 */
using System;

namespace ZalmeTra.App.Models
{
    public class UploadRequest
    {
        private int id;
        public virtual int Id { get { return this.id; } set { this.id = value; } }
        private Submission submission;
        public virtual Submission Submission { get { return this.submission; } set { this.submission = value; } }
        private FormFieldBase field;
        public virtual FormFieldBase Field { get { return this.field; } set { this.field = value; } }
        private FormObjectBase formObject;
        /// <summary>
        /// Exposed as Object but stored in the formObject field, typed as FormObjectBase.
        /// </summary>
        public virtual FormObjectBase Object { get { return this.formObject; } set { this.formObject = value; } }
        private Form form;
        public virtual Form Form { get { return this.form; } set { this.form = value; } }
        private string referenceEmail;
        public virtual String ReferenceEmail { get { return this.referenceEmail; } set { this.referenceEmail = value; } }
        private string subject;
        public virtual String Subject { get { return this.subject; } set { this.subject = value; } }
        private string body;
        public virtual String Body { get { return this.body; } set { this.body = value; } }
        /// <summary>
        /// A non-nullable DateTime, so an unset request holds DateTime.MinValue.
        /// </summary>
        private DateTime timestamp;
        public virtual DateTime Timestamp { get { return this.timestamp; } set { this.timestamp = value; } }
    }
}
