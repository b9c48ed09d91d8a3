/*
 * A weight for a rank position within a Group, together with the created and updated times and
 * users that IHaveAuditInformation carries.
 */
using System;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class RankWeight
        : IHaveAuditInformation
    {
        public virtual int Id { get; set; }
        public virtual int Position { get; set; }
        public virtual int Weight { get; set; }
        public virtual Group Group { get; set; }

        public virtual DateTime CreatedAt { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual DateTime UpdatedAt { get; set; }
        public virtual User UpdatedBy { get; set; }
    }
}
