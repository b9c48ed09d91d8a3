/*
 * One condition of a dynamic report. It holds a scope and field name, a string value or a decimal
 * or date min/max pair, flags for inversion and brackets, a boolean operator and a Position, and
 * the report list page copies each of these when it duplicates a report.
 */
using Newtonsoft.Json;
using System;

namespace ZalmeTra.App.Models
{
    public class DynamicReportExpression
    {
        /// <summary>
        /// New expressions start with no inversion and no brackets, joined with AND.
        /// </summary>
        public DynamicReportExpression()
        {
            Invert = false;
            OpenBracket = false;
            CloseBracket = false;
            BooleanOperator = "AND";
        }

        public virtual int Id { get; set; }
        /// <summary>
        /// The report lists its expressions, so skipping this back-reference keeps JSON
        /// serialization from looping from the expression to the report and back.
        /// </summary>
        [JsonIgnore]
        public virtual DynamicReport Report { get; set; }
        public virtual bool Invert{ get; set; }
        public virtual bool OpenBracket{ get; set; }
        public virtual string Scope { get; set; }
        public virtual string FieldName { get; set; }
        public virtual string StringValue { get; set; }
        public virtual decimal? DecimalMinValue { get; set; }
        public virtual decimal? DecimalMaxValue { get; set; }
        public virtual DateTime? DateMinValue { get; set; }
        public virtual DateTime? DateMaxValue { get; set; }
        public virtual bool CloseBracket{ get; set; }
        public virtual string BooleanOperator { get; set; }
        public virtual int Position { get; set; }
    }
}
