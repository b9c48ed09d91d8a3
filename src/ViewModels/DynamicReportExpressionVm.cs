/*
 * Holds one expression row as plain settable properties: invert and bracket flags, scope and field
 * name, a string value, decimal and date ranges, a boolean operator and a position.
 */
namespace ZalmeTra.App.ViewModels
{
    public class DynamicReportExpressionVm
    {
        public bool Invert { get; set; }
        public bool OpenBracket { get; set; }
        public string Scope { get; set; }
        public string FieldName { get; set; }
        public string StringValue { get; set; }
        /// <summary>
        /// Range bounds are kept as strings, and nothing here parses them or checks min against
        /// max.
        /// </summary>
        public string DecimalMinValue { get; set; }
        public string DecimalMaxValue { get; set; }
        public string DateMinValue { get; set; }
        public string DateMaxValue { get; set; }
        public bool CloseBracket { get; set; }
        public string BooleanOperator { get; set; }
        public string Position { get; set; }
    }
}
