/*
 * Builds the one settings checkbox for a predefined-text item, bound to
 * ViewModel.Properties.HideOnPdf, which must be set before rendering.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class PredefinedTextSettings : System.Web.UI.UserControl
    {
        public PredefinedTextObject ViewModel { get; set; }

        /// <summary>
        /// Uses the id field-should-hide-on-pdf, not the hide-label id that the other settings
        /// controls use.
        /// </summary>
        protected string HideOnPdfControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-should-hide-on-pdf", "Hide On PDF", ViewModel.Properties.HideOnPdf, false);
            return markup;
        }
    }
}
