/*
 * Produces HTML checkbox fragments for the settings panel of an email-address form object. Each
 * method reads one flag from ViewModel and passes it to FormFieldHelper.CheckboxMarkup. ViewModel
 * must be assigned before rendering; beyond that the methods share nothing and can run in any
 * order. Besides the label formatting trio and the toggles also found in the checkboxes settings,
 * this panel adds a For Rank Sheet toggle.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public class EmailAddressSettings : UserControl
    {
        /// <summary>
        /// Every markup method reads this; a null value makes each of them throw a
        /// NullReferenceException.
        /// </summary>
        public EmailAddressObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
        }

        /// <summary>
        /// Uses the same element ids as the checkboxes settings panel, so both panels expose label
        /// formatting under one set of names.
        /// </summary>
        protected string LabelFormattingControlsMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            retVal += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            retVal += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);
            return retVal;
        }

        protected string RequiredControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, false);
            return retVal;
        }

        protected string AdministratorOnlyControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-is-administrator-only", "Administrator Only", ViewModel.Properties.AdministratorOnly, false);
            return retVal;
        }

        protected string ForPartnersControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-is-for-partners", "For Partners", ViewModel.Properties.ForPartners, false);
            return retVal;
        }

        /// <summary>
        /// Unlike the checkboxes settings, this panel also exposes ForRankSheet, with an id that
        /// follows the same field-is-... pattern.
        /// </summary>
        protected string ForRankSheetControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-is-for-rank-sheet", "For Rank Sheet", ViewModel.Properties.ForRankSheet, false);
            return retVal;
        }

        protected string HideLabelOnPdfControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return retVal;
        }
    }
}
