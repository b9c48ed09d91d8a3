/*
 * Builds the settings-panel markup for a single-line text object. Each helper returns checkbox
 * HTML from FormFieldHelper.CheckboxMarkup, checked or unchecked to match one property of
 * ViewModel. ViewModel must be assigned before any helper runs, since every helper reads its
 * Properties.
 */
using System;
using System.Web.UI;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
	public class SingleLineTextSettings : UserControl
	{
		private SingleLineTextObject _viewModel;
		public SingleLineTextObject ViewModel { get { return _viewModel; } set { _viewModel = value; } }

		protected override void OnLoad(EventArgs e)
		{

		}

		protected string LabelFormattingControlsMarkup()
		{
			string html = string.Empty;

			// The three label-formatting checkboxes are joined in a fixed order, bold, italics,
			// then underline, each with its own id such as "field-label-bold".
			html += FormFieldHelper.CheckboxMarkup("field-label-bold", "Bold", ViewModel.Properties.LabelFormatting.Bold);
			html += FormFieldHelper.CheckboxMarkup("field-label-italics", "Italics", ViewModel.Properties.LabelFormatting.Italics);
			html += FormFieldHelper.CheckboxMarkup("field-label-underline", "Underline", ViewModel.Properties.LabelFormatting.Underline);

			return html;
		}

		protected string RequiredControlMarkup()
		{
			string html = string.Empty;

			// Unlike the label-formatting checkboxes, this helper and the ones after it pass false
			// as a fourth argument.
			html += FormFieldHelper.CheckboxMarkup("field-is-required", "Required", ViewModel.Properties.Required, false);

			return html;
		}

		protected string AdministratorOnlyControlMarkup()
		{
			string html = string.Empty;

			html += FormFieldHelper.CheckboxMarkup("field-is-administrator-only", "Administrator Only", ViewModel.Properties.AdministratorOnly, false);

			return html;
		}
		/// <summary>
		/// Each of these helpers returns a single checkbox mirroring one boolean property.
		/// </summary>
		protected string ForPartnersControlMarkup()
		{
			string html = string.Empty;

			html += FormFieldHelper.CheckboxMarkup("field-is-for-partners", "For Partners", ViewModel.Properties.ForPartners, false);

			return html;
		}
		protected string ForRankSheetControlMarkup()
		{
			string html = string.Empty;

			html += FormFieldHelper.CheckboxMarkup("field-is-for-rank-sheet", "For Rank Sheet", ViewModel.Properties.ForRankSheet, false);

			return html;
		}
		protected string HideLabelOnPdfControlMarkup()
		{
			string html = string.Empty;

			// HideLabelOnPdf is the same flag that the views' ShowLabel checks for PDF output.
			html += FormFieldHelper.CheckboxMarkup("field-should-hide-label-on-pdf", "Hide Label On PDF", ViewModel.Properties.HideLabelOnPdf, false);

			return html;
		}
	}
}
