/*
 * Builds the HTML pieces of a drop-down field's settings panel from the DropDownObject held in
 * ViewModel. Each protected method returns a string joined from FormFieldHelper snippets, and
 * because they are protected the user control's own markup can call them. ViewModel has to be
 * assigned before rendering, because every method reads it without a null check.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class DropDownSettings : System.Web.UI.UserControl
    {
        /// <summary>
        /// The caller must assign this before the control renders. Every markup method dereferences
        /// it and its Properties, so an unset value throws NullReferenceException.
        /// </summary>
        public DropDownObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected string LabelFormattingControlsMarkup()
        {
            string markup = string.Empty;

            // The three label checkboxes call the overload without the trailing false argument.
            // The single-flag checkboxes further down all pass it.
            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);

            return markup;
        }

        protected string ChoiceControlsMarkup()
        {
            string markup = string.Empty;

            // Only choices whose Active flag is set get a row, so inactive choices are left out of
            // the editor. With no active choices the method returns an empty string.
            foreach (Choice choice in ViewModel.Field.Choices.Where(x => x.Active))
            {
                // Each row carries the choice Id in data-field-id and holds a text box filled with
                // the choice text. Add and remove buttons follow as empty spans that get their
                // look from their classes.
                markup += "<div data-field-id=\"" + choice.Id + "\">";
                markup += FormFieldHelper.TextBoxMarkup(string.Empty, choice.Text, 150);
                markup += "<span class=\"add-choice-button button-increment\"></span>";
                markup += "<span class=\"remove-choice-button button-decrement\"></span>";
                markup += "</div>";
            }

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

        protected string ForRankSheetControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-is-for-rank-sheet", "For Rank Sheet", ViewModel.Properties.ForRankSheet, false);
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
