/*
 * Supplies the checkbox markup for a date field's settings panel from the DateObject held in
 * ViewModel. Each method passes a control key, a label and the current value from
 * ViewModel.Properties to FormFieldHelper.CheckboxMarkup and returns the resulting string. The
 * label-formatting method combines three such checkboxes, for bold, italics and underline.
 * ViewModel must be set before any of these methods run, since each one reads its Properties.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using NHibernate;

using ZalmeTra.App;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public partial class DateSettings : UserControl
    {
        private DateObject viewModel;
        /// <summary>
        /// Set by the hosting code; the markup methods read it without a null check.
        /// </summary>
        public DateObject ViewModel { get { return viewModel; } set { viewModel = value; } }

        /// <summary>
        /// Load does nothing here; all of the output comes from the markup methods.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
        }

        protected String LabelFormattingControlsMarkup()
        {
            String markup = String.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);
            return markup;
        }

        protected String RequiredControlMarkup()
        {
            String markup = String.Empty;
            // Unlike the label-formatting checkboxes, this call and the single-checkbox calls
            // below pass an extra false argument to CheckboxMarkup.
            markup += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, false);
            return markup;
        }

        protected String AdministratorOnlyControlMarkup()
        {
            String markup = String.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-administrator-only", "Administrator Only", ViewModel.Properties.AdministratorOnly, false);
            return markup;
        }

        protected String ForPartnersControlMarkup()
        {
            String markup = String.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-for-partners", "For Partners", ViewModel.Properties.ForPartners, false);
            return markup;
        }

        protected String ForRankSheetControlMarkup()
        {
            String markup = String.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-for-rank-sheet", "For Rank Sheet", ViewModel.Properties.ForRankSheet, false);
            return markup;
        }

        protected String HideLabelOnPdfControlMarkup()
        {
            String markup = String.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return markup;
        }
    }
}
