/*
 * Logs one notification of a given type for a submission, with its timestamp.
 */
using System;

namespace ZalmeTra.App.Models
{
    public class NotificationLogEntry
    {
        public virtual int Id { get; set; }
        public virtual Submission Submission { get; set; }
        public virtual NotificationType Type { get; set; }
        public virtual DateTime Timestamp { get; set; }
    }
}
