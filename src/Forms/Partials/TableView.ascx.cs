/*
 * Renders a table form object as an HTML table of text fields. It works in three modes:
 * form-builder markup, read-only submitted values, or editable text boxes. The host page sets the
 * mode, calls SetFormObject and fills SubmittedValues before the control is added, because OnInit
 * builds the table from ViewModel straight away. Fields are laid out row by row across the
 * configured columns. ParseSubmittedValues and the required check in OnLoad find each field's
 * posted value or box by the field id.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;
using System.Collections.Generic;

namespace ZalmeTra.App.Forms.Partials
{
	public class TableView : MultipleFieldFormObjectViewBase
	{
		protected Literal ltrTableHead;
		protected PlaceHolder phFields;

		private TableObject _viewModel;
		public TableObject ViewModel { get { return _viewModel; } set { _viewModel = value; } }

		/// <summary>
		/// Objects that are not a TableObject leave ViewModel as it was.
		/// </summary>
		public override void SetFormObject(IFormObject formObject)
		{
			if (formObject is TableObject) {
				ViewModel = (TableObject)formObject;
			}
		}

		/// <summary>
		/// Produces one SubmissionValue per field, in field order, storing whatever FormFieldHelper
		/// finds for that field's id in the posted form.
		/// </summary>
		public override List<SubmissionValue> ParseSubmittedValues()
		{
			List<SubmissionValue> submissionValues = new List<SubmissionValue>();

			foreach (TextBoxField textBoxField in ViewModel.Fields) {
				string fieldValue = FormFieldHelper.GetValueByFieldId(textBoxField.Id, Request.Form);

				SubmissionValue submissionValue = new SubmissionValue();
				submissionValue.Form = ViewModel.Form;
				submissionValue.Object = ViewModel;
				submissionValue.Field = textBoxField;
				submissionValue.StringValue = fieldValue;
				submissionValues.Add(submissionValue);
			}

			return submissionValues;
		}

		protected override void OnInit(EventArgs e)
		{
			CssClasses.Add("object-box");
			CssClasses.Add("table-box");

			ltrTableHead.Text = "<tr>";
			// Column titles are HTML-encoded because the literal is written out as raw markup.
			foreach (TableObjectColumn tbColumn in ViewModel.Properties.Columns) {
				ltrTableHead.Text += string.Format("<th>{0}</th>", Server.HtmlEncode(tbColumn.Title));
			}
			ltrTableHead.Text += "</tr>";

			int iColumnCount = ViewModel.Properties.Columns.Count;
			int iRowCount = ViewModel.Properties.Rows;
			// Fields must hold at least Rows × Columns entries, since each cell indexes into that
			// list.
			for (int i = 0; i<iRowCount; i++) {
				if (i % 2 == 0) {
					phFields.Controls.Add(new Literal() { Text = "<tr>" });
				} else {
					phFields.Controls.Add(new Literal() { Text = "<tr class=\"\">" });
				}

				for (int j = 0; j < iColumnCount; j++) {
					// Cells map to fields row by row: with 3 columns, row 1, column 2 is field
					// 1*3+2 = 5.
					int fieldIndex = i * iColumnCount + j;

					// Because j is always below iColumnCount, this is true only for the last cell
					// in a row.
					if (j % iColumnCount == iColumnCount - 1) {
						phFields.Controls.Add(new Literal() { Text = "<td class=\"last\">" });
					} else {
						phFields.Controls.Add(new Literal() { Text = "<td>" });
					}

					// The width uses integer division: with 4 columns, 646/4 = 161, minus 16 gives
					// 145.
					ViewModel.Fields[fieldIndex].Properties.Width = 646 / iColumnCount - 16;

					if (Mode == FormObjectMode.Build) {
						string fieldMarkup = ViewModel.Fields[fieldIndex].FormBuilderMarkup();
						Literal literal = new Literal();
						literal.Text = fieldMarkup;
						phFields.Controls.Add(literal);
					} else if (Mode == FormObjectMode.View) {
						// In view mode a cell with no stored value stays empty; stored text is
						// encoded before it is shown.
						SubmissionValue submissionValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);

						if (submissionValue != null) {
							Literal literal = new Literal();
							literal.Text = Server.HtmlEncode(submissionValue.StringValue);
							phFields.Controls.Add(literal);
						}
					} else if (Mode == FormObjectMode.Edit) {
						TextBox textBox = new TextBox();
						// The "Field" + id naming is what OnLoad's FindControl looks up, so the
						// two must stay the same.
						textBox.ID = "Field" + ViewModel.Fields[fieldIndex].Id;
						textBox.Style.Add("width", ViewModel.Fields[fieldIndex].Properties.Width.ToString() + "px");

						SubmissionValue submissionValue = SubmittedValues.Find(x => x.Field.Id == ViewModel.Fields[fieldIndex].Id);
						if (submissionValue != null) {
							textBox.Text = submissionValue.StringValue;
						}

						phFields.Controls.Add(textBox);
					}

					phFields.Controls.Add(new Literal() { Text = "</td>" });
				}

				phFields.Controls.Add(new Literal() { Text = "</tr>" });
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (Page.IsPostBack) {
				if (Mode == FormObjectMode.Edit && ViewModel.Properties.Required) {
					// A required table passes when at least one of its boxes is non-empty; only
					// when all are empty does it get the invalid style.
					IsValid = false;
					foreach (TextBoxField textBoxField in ViewModel.Fields) {
						TextBox textBox = (TextBox)phFields.FindControl("Field" + textBoxField.Id);
						if (textBox != null && !string.IsNullOrEmpty(textBox.Text)) {
							IsValid = true;
						}
					}
					if (!IsValid) {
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
	}
}
