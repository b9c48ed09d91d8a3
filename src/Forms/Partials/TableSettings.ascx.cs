/*
 * Builds the HTML pieces of a table field's settings panel from the TableObject held in ViewModel.
 * The panel has label formatting checkboxes, one editable row per column, and single checkboxes
 * for the table's flags. Every method reads ViewModel without a null check, so it must be set
 * before the control renders.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class TableSettings : System.Web.UI.UserControl
    {
        /// <summary>
        /// The caller must assign this before rendering. ColumnControls and the checkbox methods
        /// all read its Properties.
        /// </summary>
        public TableObject ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            
        }

        protected string LabelFormattingControls()
        {
            string markup = string.Empty;

            markup += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
            markup += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
            markup += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);

            return markup;
        }

        protected string ColumnControls()
        {
            string markup = string.Empty;

            // Every column gets a row, in list order. Unlike the choice rows in the drop-down
            // settings, no Active filter applies here. An empty Columns list gives an empty
            // string.
            foreach (TableObjectColumn column in ViewModel.Properties.Columns)
            {
                // The column Id goes in data-field-id and the column Title fills the text box.
                // Add-column and remove-column buttons follow as empty spans.
                markup += "<div data-field-id=\"" + column.Id + "\">";
                markup += FormFieldHelper.TextBoxMarkup(string.Empty, column.Title, 150);
                markup += "<span class=\"add-column-button button-increment\"></span>";
                markup += "<span class=\"remove-column-button button-decrement\"></span>";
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

        protected string HideLabelOnPdfControlMarkup()
        {
            string markup = string.Empty;
            markup += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);
            return markup;
        }
    }
}
