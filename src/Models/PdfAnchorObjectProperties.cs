
/*
 * Property bag with one settable label string, typed as IFormObjectProperties.
 */
namespace ZalmeTra.App.Models
{
    public class PdfAnchorObjectProperties : IFormObjectProperties
    {
        /// <summary>
        /// Defaults to null when never assigned; the setter does no validation.
        /// </summary>
        public string LabelText { get; set; }
    }
}
