/*
 * Holds a report column's scope, field name and position, all as strings.
 */
namespace ZalmeTra.App.ViewModels
{
    public class DynamicReportColumnVm
    {
        public string Scope { get; set; }
        public string FieldName { get; set; }
        public string Position { get; set; }
    }
}
