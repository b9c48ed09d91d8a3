/*
 * A user control that shows one date field of a form and reads back its posted value.
 * SetFormObject must supply a DateObject before OnInit runs, because every later step reads
 * ViewModel. OnInit puts one control into phField according to Mode: the field's builder markup in
 * Build, a panel holding the submitted date in View, or a text box with ID "Field" plus the field
 * id in Edit, whose client id goes into ltrTextBoxId. On postback OnLoad checks a required Edit
 * field through that text box. ParseSubmittedValue finds the posted text by the same "Field" id
 * suffix. The remaining helpers return strings for the label, the required marker and the info
 * icon.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials {
    public class DateView : SingleFieldFormObjectViewBase {
        protected PlaceHolder phField;
        protected PlaceHolder phScripts;
        protected Literal ltrTextBoxId;

        public DateObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject) {
            // Any other object type leaves ViewModel as it was, which may be null.
            if (formObject is DateObject) {
                ViewModel = (DateObject)formObject;
            }
        }

        /// <summary>
        /// GetValueByFieldId returns null when no posted key ends with this field's "Field" id, and
        /// the converted text becomes DateTimeValue.
        /// </summary>
        public override SubmissionValue ParseSubmittedValue() {
            return new SubmissionValue() {
                Form = ViewModel.Form,
                Object = ViewModel,
                Field = ViewModel.Field,
                DateTimeValue = FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form).ToNullableDateTime()
            };
        }

        protected override void OnInit(EventArgs e) {
            CssClasses.Add("object-box");
            CssClasses.Add("date-box");

            if (Mode == FormObjectMode.Build) {
                string markup = ViewModel.Field.FormBuilderMarkup();
                Literal lit = new Literal();
                lit.Text = markup;
                phField.Controls.Add(lit);
            } else {
                if (Mode == FormObjectMode.View) {
                    Panel pnl = new Panel();
                    // The width comes from the field's properties and is written as pixels; for
                    // example, a width of 200 gives "200px".
                    pnl.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");
                    if (SubmittedValue != null && SubmittedValue.DateTimeValue.HasValue) {
                        Literal ltr = new Literal();
                        // Dates are shown as two-digit month, two-digit day and four-digit year,
                        // separated by slashes, which is the same text the Edit box is filled
                        // with.
                        ltr.Text = SubmittedValue.DateTimeValue.Value.ToString("MM/dd/yyyy");
                        pnl.Controls.Add(ltr);
                    }
                    phField.Controls.Add(pnl);
                    // The placeholder is hidden only when nothing was submitted; a submission
                    // without a date still shows an empty panel.
                    if (SubmittedValue == null) {
                        phField.Visible = false;
                    }
                } else if (Mode == FormObjectMode.Edit) {
                    TextBox tb = new TextBox();
                    // Field id 42 gives ID "Field42"; GetValueByFieldId matches posted keys by
                    // this suffix, so any naming-container prefix on the posted key does not
                    // matter.
                    tb.ID = "Field" + ViewModel.Field.Id;
                    tb.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");
                    if (SubmittedValue != null && SubmittedValue.DateTimeValue.HasValue) {
                        tb.Text = SubmittedValue.DateTimeValue.Value.ToString("MM/dd/yyyy");
                    }
                    phField.Controls.Add(tb);
                    ltrTextBoxId.Text = tb.ClientID;
                }
            }
        }

        protected override void OnLoad(EventArgs e) {
            if (Page.IsPostBack) {
                if (Mode == FormObjectMode.Edit && ViewModel.Properties.Required) {
                    // This relies on the text box being the first control in phField, which holds
                    // in Edit mode because OnInit adds only that box.
                    if (string.IsNullOrEmpty(((TextBox)phField.Controls[0]).Text)) {
                        IsValid = false;
                        CssClasses.Add("object-box-invalid");
                    }
                }
            }
        }

        protected bool ShowLabel() {
            // On PDF output HideLabelOnPdf wins; otherwise a label is shown only when its text is
            // non-empty.
            if (OutputType == FormObjectOutputType.Pdf && ViewModel.Properties.HideLabelOnPdf)
                return false;
            else if (string.IsNullOrEmpty(ViewModel.Properties.LabelText))
                return false;
            else
                return true;
        }

        protected string RequiredIndicatorMarkup() {
            string markup = string.Empty;
            if (ViewModel.Properties.Required) {
                markup += "<span class=\"required-indicator\">*</span>";
            }
            return markup;
        }

        protected string RequiredAttributeValue() {
            if (ViewModel.Properties.Required) return "true";
            return "false";
        }

        protected string InfoTextMarkup() {
            if (OutputType == FormObjectOutputType.Pdf) return string.Empty;
            string markup = string.Empty;
            if (ViewModel.Properties.InfoText.IsNotNullOrEmpty()) {
                // The info text is HTML-encoded before it goes into the attribute, and no icon is
                // produced for PDF output.
                string encodedText = Server.HtmlEncode(ViewModel.Properties.InfoText);
                markup += "<span class=\"icon-info\" data-info-text=\"" + encodedText + "\"></span>";
            }
            return markup;
        }

        /// <summary>
        /// Both style helpers return an empty string.
        /// </summary>
        protected string ObjectBoxStyles() {
            string styleString = string.Empty;
            return styleString;
        }

        protected string LabelStyles() {
            string styleString = string.Empty;
            return styleString;
        }
    }
}
