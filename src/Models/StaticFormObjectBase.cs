/*
 * A form object base that adds a Properties object, which JSON serialization skips.
 */
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
	public class StaticFormObjectBase : FormObjectBase
	{
		[JsonIgnore]
		public virtual IFormObjectProperties Properties { get; set; }
	}
}
