/*
 * Builds the HTML pieces of a paragraph-text field's settings panel from the ParagraphTextObject
 * held in ViewModel. Each protected method returns FormFieldHelper checkbox markup for the label
 * formatting flags or for one flag on ViewModel.Properties. ViewModel must be assigned first,
 * because none of the methods checks it for null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class ParagraphTextSettings : System.Web.UI.UserControl
    {
        /// <summary>
        /// The caller must assign this before rendering. Every method below reads
        /// ViewModel.Properties from it.
        /// </summary>
        public ParagraphTextObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Emits bold, italics and underline checkboxes in that order, each starting from the
        /// matching LabelFormatting flag. The result is the same markup the other settings controls
        /// produce for their labels.
        /// </summary>
        protected string LabelFormattingControls()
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

        /// <summary>
        /// ForRankSheet appears here and in the drop-down settings, but not in the file-upload or
        /// table settings.
        /// </summary>
        protected string ForRankSheetControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-for-rank-sheet", "For Rank Sheet", ViewModel.Properties.ForRankSheet, false);
            return markup;
        }

        /// <summary>
        /// The id field-should-hide-label-on-pdf is the same in the other settings controls, so
        /// this checkbox carries the same id whichever control renders it.
        /// </summary>
        protected string HideLabelOnPdfControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return markup;
        }
    }
}
