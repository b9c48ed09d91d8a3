/*
 * Renders a single-choice drop-down form field and turns its posted value into a SubmissionValue.
 * SetFormObject must supply the DropDownObject before OnInit, because every later member
 * dereferences ViewModel. OnInit builds the child controls from Mode: builder markup for Build,
 * the HTML-encoded saved text in a fixed-width panel for View, and a DropDownList of choices for
 * Edit. On postback OnLoad flags a required Edit field with no selection as invalid.
 * ParseSubmittedValue reads the chosen id from the posted form and maps it back to one of the
 * field's Choice objects. The remaining helpers produce label, required-marker and info-icon
 * markup for the control's template.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public class DropDownView : SingleFieldFormObjectViewBase
    {
        protected PlaceHolder phField;

        private DropDownObject viewModel;
        public DropDownObject ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        /// <summary>
        /// Any other object type is ignored and ViewModel keeps its previous value, possibly null.
        /// </summary>
        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is DropDownObject)
            {
                ViewModel = (DropDownObject)formObject;
            }
        }

        public override SubmissionValue ParseSubmittedValue()
        {
            var sv = new SubmissionValue();
            var choiceId = FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form).ToNullableInt();
            // An id that matches no choice leaves choice null, so both Choice and StringValue end
            // up null.
            var choice = ViewModel.Field.Choices.FirstOrDefault(x => x.Id == choiceId);

            sv.Form = ViewModel.Form;
            sv.Object = ViewModel;
            sv.Field = ViewModel.Field;
            sv.Choice = choice;
            // Stores the choice's display text rather than its id. View mode shows this text.
            sv.StringValue = choice != null ? choice.Text : null;
            return sv;
        }

        protected override void OnInit(EventArgs e)
        {
            this.CssClasses.Add("object-box");
            this.CssClasses.Add("dropdown-box");

            if (this.Mode == FormObjectMode.Build)
            {
                var markup = this.ViewModel.Field.FormBuilderMarkup();
                var ltrMarkup = new Literal();
                ltrMarkup.Text = markup;
                phField.Controls.Add(ltrMarkup);
            }
            else if (this.Mode == FormObjectMode.View)
            {
                var panel = new Panel();
                // The width property becomes a pixel style, so 250 gives "width: 250px".
                panel.Style.Add("width", this.ViewModel.Field.Properties.Width.ToString() + "px");

                if (this.SubmittedValue != null)
                {
                    var valueLabel = new Literal();
                    valueLabel.Text = Server.HtmlEncode(this.SubmittedValue.StringValue);
                    panel.Controls.Add(valueLabel);
                }

                this.phField.Controls.Add(panel);

                // With no saved value the whole placeholder is hidden, so the empty panel is not
                // rendered.
                if (this.SubmittedValue == null)
                {
                    this.phField.Visible = false;
                }
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                var dropdown = new DropDownList();
                // For field 42 the control ID is "Field42".
                dropdown.ID = "Field" + this.ViewModel.Field.Id.ToString();
                dropdown.Style.Add("width", this.ViewModel.Field.Properties.Width.ToString() + "px");

                // A choice deactivated after it was chosen stays listed for this submission.
                foreach (var choice in this.ViewModel.Field.Choices.Where(c => c.Active || (this.SubmittedValue != null && this.SubmittedValue.Choice != null && c.Id == this.SubmittedValue.Choice.Id)))
                {
                    dropdown.Items.Add(new ListItem(choice.Text, choice.Id.ToString()));
                }

                // The saved choice is always among the items, because the filter above keeps it
                // even when it is inactive. Setting SelectedValue is then valid.
                if (this.SubmittedValue != null && this.SubmittedValue.Choice != null)
                {
                    dropdown.SelectedValue = this.SubmittedValue.Choice.Id.ToString();
                }

                this.phField.Controls.Add(dropdown);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (Page.IsPostBack)
            {
                if (this.Mode == FormObjectMode.Edit && this.ViewModel.Properties.Required)
                {
                    // Casts the first child of phField, which in Edit mode is always the
                    // drop-down, since OnInit adds only that control there. An empty
                    // SelectedValue, as with a list that has no items, fails a required field.
                    if (string.IsNullOrEmpty(((DropDownList)phField.Controls[0]).SelectedValue))
                    {
                        IsValid = false;
                        this.CssClasses.Add("object-box-invalid");
                    }
                }
            }
        }

        protected bool ShowLabel()
        {
            // Hides the label in PDF output when HideLabelOnPdf is set, and in any output when the
            // label text is empty.
            if (OutputType == FormObjectOutputType.Pdf && ViewModel.Properties.HideLabelOnPdf) return false;
            else if (string.IsNullOrEmpty(ViewModel.Properties.LabelText)) return false;
            else return true;
        }

        protected string RequiredIndicatorMarkup()
        {
            var markup = string.Empty;
            if (ViewModel.Properties.Required)
            {
                markup = markup + "<span class=\"required-indicator\">*</span>";
            }
            return markup;
        }

        protected string RequiredAttributeValue()
        {
            // Lowercase strings suit use as an attribute value in markup.
            if (ViewModel.Properties.Required) return "true";
            else return "false";
        }

        protected string InfoTextMarkup()
        {
            // PDF output never gets the info icon, whatever InfoText holds.
            if (OutputType == FormObjectOutputType.Pdf) return string.Empty;

            var markup = string.Empty;
            if (ViewModel.Properties.InfoText.IsNotNullOrEmpty())
            {
                // Encoding turns quotes into entities, so the info text cannot end the
                // data-info-text attribute early.
                var infoText = Server.HtmlEncode(ViewModel.Properties.InfoText);
                markup = markup + "<span class=\"icon-info\" data-info-text=\"" + infoText + "\"></span>";
            }
            return markup;
        }

        protected string ObjectBoxStyles()
        {
            var styles = string.Empty;
            return styles;
        }

        protected string LabelStyles()
        {
            var styles = string.Empty;
            return styles;
        }
    }
}
