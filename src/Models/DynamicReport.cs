/*
 * Report definition with a title, flags and ordered expression and column sets; as
 * IHaveAuditInformation its audit fields are stamped on save.
 */
using ZalmeTra.App.Helpers;
using System.Collections.Generic;
using Iesi.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace ZalmeTra.App.Models
{
    public class DynamicReport : IHaveAuditInformation
    {
        public virtual int Id { get; set; }
        public virtual string Title { get; set; }
        public virtual bool UniqueRowsOnly { get; set; }
        public virtual bool Saved { get; set; }

        /// <summary>
        /// Audit fields are excluded from JSON, so serialized reports carry no creator or updater
        /// users.
        /// </summary>
        [JsonIgnore]
        public virtual DateTime CreatedAt { get; set; }
        [JsonIgnore]
        public virtual User CreatedBy { get; set; }
        [JsonIgnore]
        public virtual DateTime UpdatedAt { get; set; }
        [JsonIgnore]
        public virtual User UpdatedBy { get; set; }

        public virtual ISet<DynamicReportExpression> Expressions { get; set; }
        public virtual ISet<DynamicReportColumn> Columns { get; set; }

        public DynamicReport()
        {
            // LinkedHashSet keeps insertion order while rejecting duplicates.
            Expressions = new LinkedHashSet<DynamicReportExpression>();
            Columns = new LinkedHashSet<DynamicReportColumn>();
        }
    }
}
