/*
 * Contract for entities that record when they were created and last updated, and by which user.
 */
using System;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Helpers {
    interface IHaveAuditInformation {
        DateTime CreatedAt { get; set; }
        User CreatedBy { get; set; }
        DateTime UpdatedAt { get; set; }
        User UpdatedBy { get; set; }
    }
}
