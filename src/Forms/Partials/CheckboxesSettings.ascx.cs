/*
 * Builds HTML fragments for the settings panel of a checkboxes form object, reading current values
 * from ViewModel, which must be set before any markup method runs. Each method returns a string on
 * its own, and the methods share only ViewModel, so they can be called in any order. Checkbox rows
 * come from FormFieldHelper.CheckboxMarkup, and the layout list is a run of option elements. The
 * choice list emits one editable row per field in ViewModel.Fields, tagged with that field's Id.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public class CheckboxesSettings : UserControl
    {
        /// <summary>
        /// Every markup method dereferences this and its Properties directly, so it must be
        /// assigned before the control renders.
        /// </summary>
        public CheckboxesObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            
            base.OnLoad(e);

        }

        /// <summary>
        /// Emits three checkboxes, one per label style, each checked from the matching
        /// LabelFormatting flag. It uses the three-argument CheckboxMarkup overload, while the
        /// single toggles below pass false as a fourth argument.
        /// </summary>
        protected string LabelFormattingControls()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            retVal += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            retVal += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);
            return retVal;
        }

        protected string LayoutControlMarkup()
        {
            var retVal = string.Empty;

            // Maps each visible label to the column count that is compared with LayoutColumns.
            var options = new Dictionary<string, int>();
            options.Add("One Column", 1);
            options.Add("Two Column", 2);
            options.Add("Three Column", 3);
            options.Add("Four Column", 4);

            // Only the option whose value equals LayoutColumns gets selected="true". For example,
            // LayoutColumns 2 marks "Two Column". A value outside 1 to 4, such as 0, marks no
            // option, and the browser then shows the first option.
            foreach (var key in options.Keys)
            {
                if (options[key] == this.ViewModel.Properties.LayoutColumns)
                {
                    retVal = retVal + "<option value=\"" + options[key] + "\" selected=\"true\">" + key + "</option>";
                }
                else
                {
                    retVal = retVal + "<option value=\"" + options[key] + "\">" + key + "</option>";
                }
            }

            return retVal;
        }
        
        protected string ChoiceControlsMarkup()
        {
            var retVal = string.Empty;
            // Writes one div per field, so an empty Fields list yields an empty string. The add
            // and remove spans have no content in this markup; only their classes tell them apart.
            foreach (var checkbox in this.ViewModel.Fields)
            {
                retVal = retVal + "<div data-field-id=\"" + checkbox.Id.ToString() + "\">";
                // The current label text is prefilled. The first argument is empty for every row,
                // so rows are distinguished only by the wrapping div's data-field-id.
                retVal += FormFieldHelper.TextBoxMarkup(string.Empty, checkbox.Properties.LabelText, 150);
                retVal += "<span class=\"add-choice-button button-increment\"></span>";
                retVal += "<span class=\"remove-choice-button button-decrement\"></span>";
                retVal += "</div>";
            }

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

        protected string HideLabelOnPdfControlMarkup()
        {
            var retVal = string.Empty;
            retVal += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return retVal;
        }
    }
}
