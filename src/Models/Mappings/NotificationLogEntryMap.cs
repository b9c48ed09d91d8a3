/*
 * Maps NotificationLogEntry to Gm_NotificationLogEntries with the id column
 * NotificationLogEntryId, a SubmissionId reference, Type stored through the NotificationType
 * custom type, and Timestamp.
 */
using System;
using System.Web;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class NotificationLogEntryMap : ClassMap<NotificationLogEntry>
    {
        public NotificationLogEntryMap()
        {
            Table("Gm_NotificationLogEntries");

            Id(x => x.Id).Column("NotificationLogEntryId");
            References(x => x.Submission).Column("SubmissionId");
            Map(x => x.Type).CustomType<NotificationType>();
            Map(x => x.Timestamp);
        }
    }
}
