/*
 * Describes one field offered by a dynamic report: its display text, name, input type, source
 * table and column, and its selectable choices.
 */
using System.Collections.Generic;
using Iesi.Collections.Generic;

namespace ZalmeTra.App.Models
{
    public class DynamicReportFieldConfig
    {
        public virtual string Scope { get; set; }
        public virtual string FieldDisplay { get; set; }
        public virtual string FieldName { get; set; }
        public virtual string InputType { get; set; }
        public virtual string TableName { get; set; }
        public virtual string ColumnName { get; set; }
        public virtual ISet<Helpers.SelectListOption> Choices { get; set; }

        public DynamicReportFieldConfig() {

            // Choices starts as an empty LinkedHashSet, which keeps insertion order and ignores an
            // entry equal to one already present.
            Choices = new LinkedHashSet<Helpers.SelectListOption>();
        }
    }
}
