/*
 * Renders one single-line text field of a form in one of three modes: builder markup in Build, a
 * read-only panel with the HTML-encoded value in View, or a width-styled text box in Edit.
 * SetFormObject must supply the model before OnInit, because every later step reads ViewModel. On
 * postback, OnLoad checks a required Edit field for empty text and marks the object invalid, and
 * ParseSubmittedValue packages the posted string with its form, object and field. The remaining
 * protected helpers produce label, required-marker and info-icon fragments, with PDF output
 * dropping the info icon and optionally the label.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
	public class SingleLineTextView : SingleFieldFormObjectViewBase
	{
		protected PlaceHolder phField;

		private SingleLineTextObject _viewModel;
		public SingleLineTextObject ViewModel { get { return _viewModel; } set { _viewModel = value; } }

		public override void SetFormObject(IFormObject formObject)
		{
			// Objects of any other type are ignored, leaving ViewModel as it was.
			if (formObject is SingleLineTextObject) {
				ViewModel = (SingleLineTextObject)formObject;
			}
		}

		public override SubmissionValue ParseSubmittedValue()
		{
			SubmissionValue submissionValue = new SubmissionValue();

			submissionValue.Form = ViewModel.Form;
			submissionValue.Object = ViewModel;
			submissionValue.Field = ViewModel.Field;
			// The value comes straight from the posted form collection, looked up by field id, not
			// from the text box control.
			submissionValue.StringValue = FormFieldHelper.GetValueByFieldId(ViewModel.Field.Id, Request.Form);

			return submissionValue;
		}

		protected override void OnInit(EventArgs e)
		{
			CssClasses.Add("object-box");
			CssClasses.Add("singlelinetext-box");

			if (Mode == FormObjectMode.Build) {
				string fieldMarkup = ViewModel.Field.FormBuilderMarkup();
				Literal literal = new Literal();
				literal.Text = fieldMarkup;
				phField.Controls.Add(literal);
			} else {
				if (Mode == FormObjectMode.View) {
					System.Web.UI.WebControls.Panel panel = new System.Web.UI.WebControls.Panel();
					// Width is a pixel count, so a width of 250 gives "250px".
					panel.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

					if (SubmittedValue != null) {
						Literal literal = new Literal();
						literal.Text = Server.HtmlEncode(SubmittedValue.StringValue);
						panel.Controls.Add(literal);
					}

					phField.Controls.Add(panel);

					// With nothing submitted the empty panel is still added, but the whole
					// placeholder is hidden.
					if (SubmittedValue == null) {
						phField.Visible = false;
					}
				} else if (Mode == FormObjectMode.Edit) {
					System.Web.UI.WebControls.TextBox textBox = new System.Web.UI.WebControls.TextBox();
					// The id is built from the field id, so each field's box gets a distinct id.
					textBox.ID = "Field" + ViewModel.Field.Id;
					textBox.Style.Add("width", ViewModel.Field.Properties.Width.ToString() + "px");

					if (SubmittedValue != null) {
						textBox.Text = SubmittedValue.StringValue;
					}

					phField.Controls.Add(textBox);
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (Page.IsPostBack) {
				if (Mode == FormObjectMode.Edit && ViewModel.Properties.Required) {
					// In Edit mode OnInit added exactly one control, the text box, so index 0 is
					// that box.
					if (string.IsNullOrEmpty(((System.Web.UI.WebControls.TextBox)phField.Controls[0]).Text)) {
						IsValid = false;
						CssClasses.Add("object-box-invalid");
					}
				}
			}
		}

		protected bool ShowLabel()
		{
			if (OutputType == FormObjectOutputType.Pdf && ViewModel.Properties.HideLabelOnPdf) { return false; }
			if (string.IsNullOrEmpty(ViewModel.Properties.LabelText)) { return false; }
			return true;
		}

		protected string RequiredIndicatorMarkup()
		{
			string html = string.Empty;

			if (ViewModel.Properties.Required) {
				html += "<span class=\"required-indicator\">*</span>";
			}

			return html;
		}

		protected string RequiredAttributeValue()
		{
			if (ViewModel.Properties.Required) { return "true"; }
			return "false";
		}

		protected string InfoTextMarkup()
		{
			if (OutputType == FormObjectOutputType.Pdf) { return string.Empty; }

			string html = string.Empty;
			if (ViewModel.Properties.InfoText.IsNotNullOrEmpty()) {
				// Encoding keeps quotes and angle brackets in the info text from breaking out of
				// the data attribute.
				string encodedText = Server.HtmlEncode(ViewModel.Properties.InfoText);
				html += "<span class=\"icon-info\" data-info-text=\"" + encodedText + "\"></span>";
			}

			return html;
		}

		protected string ObjectBoxStyles()
		{
			string styles = string.Empty;

			return styles;
		}

		protected string LabelStyles()
		{
			string styles = string.Empty;

			return styles;
		}
	}
}
