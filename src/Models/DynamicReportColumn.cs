/*
 * One column of a dynamic report, placed by Position. JsonIgnore keeps the parent report out of
 * JSON output.
 */
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
	public class DynamicReportColumn
	{
		public virtual int Id { get; set; }
		[JsonIgnore]
		public virtual DynamicReport Report { get; set; }
		public virtual string Scope { get; set; }
		public virtual string FieldName { get; set; }
		public virtual int Position { get; set; }
	}
}
