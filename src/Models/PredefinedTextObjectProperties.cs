/*
 * Holds two text values and a flag for hiding the object on PDF output.
 */
namespace ZalmeTra.App.Models
{
	public class PredefinedTextObjectProperties : IFormObjectProperties
	{
		public string BodyText { get; set; }
		public string InfoText { get; set; }
		public bool HideOnPdf { get; set; }
	}
}
