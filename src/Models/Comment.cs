/*
 * Comment tied to a Submission, holding subject, text, an optional timestamp, and whether it went
 * to a grant admin and to which name and email, along with created and updated times and users.
 */
using System;

namespace ZalmeTra.App.Models {
    public class Comment : ZalmeTra.App.Helpers.IHaveAuditInformation {
        public virtual int Id { get; set; }

        public virtual DateTime? Timestamp { get; set; }

        public virtual bool SentToGrantAdmin { get; set; }

        public virtual string GrantAdminName { get; set; }

        public virtual string GrantAdminEmail { get; set; }

        public virtual string Subject { get; set; }

        public virtual string Text { get; set; }

        public virtual Submission Submission { get; set; }

        public virtual DateTime CreatedAt { get; set; }

        public virtual User CreatedBy { get; set; }

        public virtual DateTime UpdatedAt { get; set; }

        public virtual User UpdatedBy { get; set; }
    }
}
