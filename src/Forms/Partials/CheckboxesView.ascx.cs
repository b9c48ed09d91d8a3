/*
 * Renders a form object made of several checkboxes and turns a posted form back into one
 * submission value per checkbox. SetFormObject must supply the model before OnInit runs. OnInit
 * lays the fields out as a table with LayoutColumns columns. Depending on Mode, it emits builder
 * markup, read-only checked or unchecked spans, or live CheckBox controls. The Edit-mode controls
 * are named "Field" plus the field id, which is the name OnLoad looks up on postback to enforce
 * the required rule. The other protected methods return markup fragments and flags for the
 * template, and ShowLabel and InfoTextMarkup give different results for PDF output.
 */
using ZalmeTra.App.Controls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ZalmeTra.App.Forms.Partials
{
    public class CheckboxesView : MultipleFieldFormObjectViewBase
    {
        /// <summary>
        /// Every cell literal and CheckBox built in OnInit is added here, and OnLoad searches this
        /// placeholder for the boxes by ID.
        /// </summary>
        protected PlaceHolder phField;

        public CheckboxesObject ViewModel { get; set; }

        /// <summary>
        /// Any object that is not a CheckboxesObject is ignored, and ViewModel keeps whatever value
        /// it had before.
        /// </summary>
        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is CheckboxesObject)
            {
                ViewModel = (CheckboxesObject)formObject;
            }
        }

        /// <summary>
        /// The returned list always has one entry per field, unchecked ones included. Browsers omit
        /// an unchecked box from the post and send a checked box with no value attribute as "on",
        /// so the posted value is compared with "on" ignoring case. StringValue records the label
        /// text as it was at submit time.
        /// </summary>
        public override List<SubmissionValue> ParseSubmittedValues()
        {
            var values = new List<SubmissionValue>();

            foreach (var field in ViewModel.Fields)
            {
                var requestValue = FormFieldHelper.GetValueByFieldId(field.Id, Request.Form);

                var submissionValue = new SubmissionValue();
                submissionValue.Form = ViewModel.Form;
                submissionValue.Object = ViewModel;
                submissionValue.Field = field;
                submissionValue.BoolValue = requestValue.IsNotNullOrEmpty() && requestValue.ToLower() == "on";
                submissionValue.StringValue = field.Properties.LabelText;
                
                values.Add(submissionValue);
            }

            return values;
        }

        protected override void OnInit(EventArgs e)
        {
            CssClasses.Add("object-box");
            CssClasses.Add("checkboxes-box");
            CssClasses.Add("form-inline");

            var columns = ViewModel.Properties.LayoutColumns;
            // Rows are the field count divided by the column count, rounded up. For example, 5
            // fields in 2 columns give ceil(2.5) = 3 rows. Cells fill row by row with index i *
            // columns + j, so the third row holds field 4 and one empty cell.
            int rows = (int)Math.Ceiling((double)ViewModel.Fields.Count / columns);

            phField.Controls.Add(new Literal() { Text = "<table>" });
            for (int i = 0; i < rows; i++)
            {
                phField.Controls.Add(new Literal() { Text = "<tr>" });
                for (int j = 0; j < columns; j++)
                {
                    int fieldIndex = (i * columns) + j;

                    phField.Controls.Add(new Literal() { Text = "<td>" });

                    // Cells past the last field are still written as empty td elements, so every
                    // row keeps the full column count.
                    if (fieldIndex < ViewModel.Fields.Count)
                    {
                        if (Mode == FormObjectMode.Build)
                        {
                            var fieldMarkup = ViewModel.Fields[fieldIndex].FormBuilderMarkup();
                            var labelMarkupLit = new Literal();
                            labelMarkupLit.Text = fieldMarkup;
                            phField.Controls.Add(labelMarkupLit);
                        }
                        else if (Mode == FormObjectMode.View)
                        {
                            var checkboxMarkupLit = new Literal();
                            // A field counts as checked only when a stored value with the same
                            // field id exists and its nullable BoolValue is true. A missing value
                            // or a null one renders as unchecked.
                            var existingCheckedValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);
                            var isChecked = existingCheckedValue != null && existingCheckedValue.BoolValue.HasValue && existingCheckedValue.BoolValue.Value == true;
                            if (isChecked)
                            {
                                // build markup string that does have checkmark
                                var labelText = string.Format("<span class=\"\">{0}</span>", Server.HtmlEncode(ViewModel.Fields[fieldIndex].Properties.LabelText));
                                var labelContainer = string.Format("<span class=\"checkbox-field-checked\">{0}</span>", labelText);
                                checkboxMarkupLit.Text = labelContainer;
                            }
                            else
                            {
                                // build markup string that does not have checkmark
                                var labelText = string.Format("<span class=\"\">{0}</span>", Server.HtmlEncode(ViewModel.Fields[fieldIndex].Properties.LabelText));
                                var labelContainer = string.Format("<span class=\"checkbox-field-unchecked\">{0}</span>", labelText);
                                checkboxMarkupLit.Text = labelContainer;
                            }
                            phField.Controls.Add(checkboxMarkupLit);
                        }
                        else if (Mode == FormObjectMode.Edit)
                        {
                            // The label is opened before the CheckBox and closed after it so the
                            // box sits inside the label element, which makes the order of the
                            // three Add calls below matter.
                            var labelLit = new Literal();
                            labelLit.Text = "<label class=\"checkbox\">";
                            labelLit.Text += Server.HtmlEncode(ViewModel.Fields[fieldIndex].Properties.LabelText);

                            var checkboxField = new CheckBox();
                            var existingCheckedValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);
                            // This ID has to match the "Field" + id lookup in OnLoad; a box that
                            // lookup cannot find is treated as unchecked.
                            checkboxField.ID = "Field" + ViewModel.Fields[fieldIndex].Id;
                         
                            var labelClosingTagLit = new Literal();
                            labelClosingTagLit.Text = "</label>";

                            var isChecked = existingCheckedValue != null && existingCheckedValue.BoolValue.HasValue && existingCheckedValue.BoolValue.Value == true;

                            // The stored value only sets the starting state. Because the control
                            // is created during Init, on a postback ASP.NET applies the posted
                            // checked state before Load, and that posted state is what OnLoad
                            // reads.
                            if (isChecked)
                            {
                                checkboxField.Checked = true;
                            }

                            phField.Controls.Add(labelLit);
                            phField.Controls.Add(checkboxField);
                            phField.Controls.Add(labelClosingTagLit);
                        }
                    }
                    phField.Controls.Add(new Literal() { Text = "</td>" });
                }
                phField.Controls.Add(new Literal() { Text = "</tr>" });
            }
            phField.Controls.Add(new Literal() { Text = "</table>" });

            // Only the placeholder's contents are hidden here, and only when nothing was stored
            // for this object.
            if (Mode == FormObjectMode.View)
            {
                // hide this control if no reponse was submitted for form object 
                if (SubmittedValues.Count == 0)
                {
                    phField.Visible = false;
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Validation happens only on postbacks in Edit mode for a required group. IsValid
            // starts false and any single checked box makes it true, so three boxes with only the
            // second checked pass.
            if (this.Page.IsPostBack)
            {
                // ensure that at least one checkbox is checked
                if (Mode == FormObjectMode.Edit && this.ViewModel.Properties.Required)
                {
                    IsValid = false;
                    foreach (var field in ViewModel.Fields)
                    {
                        var checkboxField = (CheckBox)phField.FindControl("Field" + field.Id);
                        if (checkboxField != null && checkboxField.Checked)
                        {
                            IsValid = true;
                        }
                    }

                    if (!IsValid)
                    {
                        CssClasses.Add("object-box-invalid");
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same grid as OnInit, but as one HTML string rather than server controls, with
        /// each cell produced by the helper from the field's label text.
        /// </summary>
        protected string CheckboxControlsMarkup()
        {
            string markupString = string.Empty;

            // determine the total number of Checkboxes per row
            var columns = ViewModel.Properties.LayoutColumns;
            // determine the total number of rows based off of the Checkboxes and columns
            int rows = (int)Math.Ceiling((double)ViewModel.Fields.Count / columns);

            // loop through each row
            markupString += "<table>";
            for (int i = 0; i < rows; i++)
            {
                markupString += "<tr>";
                // loop through each column in that row
                for (int j = 0; j < columns; j++)
                {
                    // calculate the Checkbox index based on the row number and column number
                    int fieldIndex = (i * columns) + j;

                    markupString += "<td>";
                    if (fieldIndex < ViewModel.Fields.Count)
                    {
                        markupString += FormFieldHelper.CheckboxMarkup(string.Empty, ViewModel.Fields[fieldIndex].Properties.LabelText, false);
                    }
                    markupString += "</td>";
                }
                markupString += "</tr>";
            }
            markupString += "</table>";

            return markupString;
        }


        /// <summary>
        /// The PDF check comes first, so HideLabelOnPdf hides the label in PDF output even when
        /// label text exists. Otherwise the label shows whenever LabelText is non-empty.
        /// </summary>
        protected bool ShowLabel()
        {
            if (OutputType == FormObjectOutputType.Pdf && ViewModel.Properties.HideLabelOnPdf)
                return false;
            else if (string.IsNullOrEmpty(ViewModel.Properties.LabelText))
                return false;
            else
                return true;
        }

        protected string RequiredIndicatorMarkup()
        {
            string markupString = string.Empty;

            if (ViewModel.Properties.Required)
            {
                markupString += "<span class=\"required-indicator\">*</span>";
            }

            return markupString;
        }

        /// <summary>
        /// Returns the lowercase text "true" or "false" for the template to write out, not a bool.
        /// </summary>
        protected string RequiredAttributeValue()
        {
            return ViewModel.Properties.Required ? "true" : "false";
        }

        /// <summary>
        /// PDF output never gets the info icon. Otherwise the info text is HTML-encoded before it
        /// goes into the double-quoted data-info-text attribute, and a null or empty text yields no
        /// markup.
        /// </summary>
        protected string InfoTextMarkup()
        {
            if (OutputType == FormObjectOutputType.Pdf) return string.Empty;

            string markupString = string.Empty;

            if (ViewModel.Properties.InfoText.IsNotNullOrEmpty())
            {
                var encodedInfoText = Server.HtmlEncode(ViewModel.Properties.InfoText);
                markupString += "<span class=\"icon-info\" data-info-text=\"" + encodedInfoText + "\"></span>";
            }

            return markupString;
        }

        protected string ObjectBoxStyles()
        {
            string objectStyles = string.Empty;
            return objectStyles;
        }
    }
}
