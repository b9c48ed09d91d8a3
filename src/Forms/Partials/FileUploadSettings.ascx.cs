/*
 * Builds the HTML pieces of a file-upload field's settings panel from the FileUploadObject held in
 * ViewModel. Each protected method returns FormFieldHelper checkbox markup for one flag, or one
 * group of flags, on ViewModel.Properties. All of them read ViewModel without a null check, so it
 * must be set before the control renders.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class FileUploadSettings : System.Web.UI.UserControl
    {
        /// <summary>
        /// The caller must set this before rendering, because nothing in this class assigns it.
        /// </summary>
        public FileUploadObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
        }

        /// <summary>
        /// Emits bold, italics and underline checkboxes in that order, each starting from the
        /// matching LabelFormatting flag. They use the overload without the trailing false
        /// argument.
        /// </summary>
        protected string LabelFormattingControlsMarkup()
        {
            string markup = string.Empty;

            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);

            return markup;
        }

        protected string RequiredControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, false);
            return markup;
        }

        /// <summary>
        /// This control exposes CanSendSeparately, which the other settings controls do not. The id
        /// field-can-send-separately names its checkbox in the output.
        /// </summary>
        protected string CanSendSeparatelyControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-can-send-separately", "Can Send Separately", ViewModel.Properties.CanSendSeparately, false);
            return markup;
        }

        protected string AdministratorOnlyControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-administrator-only", "Administrator Only", ViewModel.Properties.AdministratorOnly, false);
            return markup;
        }

        protected string ForPartnersControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-for-partners", "For Partners", ViewModel.Properties.ForPartners, false);
            return markup;
        }

        protected string HideLabelOnPdfControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return markup;
        }
    }
}
