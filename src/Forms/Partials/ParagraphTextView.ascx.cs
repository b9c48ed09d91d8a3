/*
 * Renders a paragraph-text form field in one of three modes: Build emits the field's builder
 * markup, View shows stored text in a fixed-width panel, and Edit creates a multiline textbox
 * sized from the field properties. SetFormObject must supply a ParagraphTextObject before OnInit,
 * because all three modes read ViewModel. In Edit mode the textbox built during Init receives
 * posted data, which OnLoad checks when the field is required. ParseSubmittedValue reads the value
 * back from the request form by field id. Helper methods supply label, required-marker and
 * info-icon markup, dropping some of it for PDF output.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class ParagraphTextView : SingleFieldFormObjectViewBase
    {
        protected PlaceHolder phField;
        protected PlaceHolder phScripts;
        protected Literal ltrTextAreaId;
        protected Literal ltrTextAreaHeight;
        protected Literal ltrTextAreaWidth;

        public ParagraphTextObject ViewModel { get; set; }

        /// <summary>
        /// Any other object type is ignored, leaving ViewModel unchanged and possibly null for the
        /// later steps that dereference it.
        /// </summary>
        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is ParagraphTextObject)
            {
                this.ViewModel = (ParagraphTextObject)formObject;
            }
        }

        public override SubmissionValue ParseSubmittedValue()
        {
            return new SubmissionValue
            {
                Form = this.ViewModel.Form,
                Object = this.ViewModel,
                Field = ViewModel.Field,
                StringValue = Server.UrlDecode(FormFieldHelper.GetValueByFieldId(this.ViewModel.Field.Id, this.Request.Form))
            };
        }

        /// <summary>
        /// Controls are created in Init so that ASP.NET loads posted data into the Edit textbox
        /// before OnLoad inspects it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.CssClasses.Add("object-box");
            this.CssClasses.Add("paragraphtext-box");

            if (this.Mode == FormObjectMode.Build)
            {
                string fieldMarkup = this.ViewModel.Field.FormBuilderMarkup();
                Literal ltrFieldMarkup = new Literal();
                ltrFieldMarkup.Text = fieldMarkup;
                this.phField.Controls.Add(ltrFieldMarkup);
            }
            else if (this.Mode == FormObjectMode.View)
            {
                var pnlField = new Panel();
                // Width is a pixel count from the field properties, so Width 400 gives the style
                // "400px".
                pnlField.Style.Add("width", this.ViewModel.Field.Properties.Width.ToString() + "px");

                

                if (SubmittedValue != null)
                {
                    var ltrValue = new Literal();
                    ltrValue.Text = EditorMarkup(SubmittedValue.StringValue);
                    pnlField.Controls.Add(ltrValue);
                }
                phField.Controls.Add(pnlField);
                
                // A value that is null, empty or exactly "<br>" counts as no content, and the
                // whole placeholder is hidden.
                if (SubmittedValue == null || String.IsNullOrEmpty(SubmittedValue.StringValue) || SubmittedValue.StringValue == "<br>")
                {
                    this.phField.Visible = false;
                }
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                var textBox = new TextBox();
                // The ID embeds the field id, so each paragraph field on a form gets a distinct
                // control ID.
                textBox.ID = "Field" + ViewModel.Field.Id.ToString();
                textBox.TextMode = TextBoxMode.MultiLine;
                textBox.Style.Add("width", this.ViewModel.Field.Properties.Width.ToString() + "px");
                textBox.Style.Add("height", this.ViewModel.Field.Properties.Height.ToString() + "px");

                var submittedValue = SubmittedValue;
                if (submittedValue != null)
                {
                    textBox.Text = EditorMarkup(submittedValue.StringValue);
                }

                phField.Controls.Add(textBox);
                // ClientID is read after the textbox joins the control tree, so it carries the
                // naming-container prefix.
                this.ltrTextAreaId.Text = textBox.ClientID;
                this.ltrTextAreaHeight.Text = this.ViewModel.Field.Properties.Height.ToString();
                this.ltrTextAreaWidth.Text = this.ViewModel.Field.Properties.Width.ToString();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                if (this.Mode == FormObjectMode.Edit && ViewModel.Properties.Required && this.Page.IsPostBack)
                {
                    // This relies on the textbox being the only control OnInit added to phField in
                    // Edit mode.
                    var textBox = ((TextBox)phField.Controls[0]);
                    if (String.IsNullOrEmpty(textBox.Text))
                    {
                        this.IsValid = false;
                        this.CssClasses.Add("object-box-invalid");
                    }
                }
            }
        }

        /// <summary>
        /// The stored text HTML-encoded, except the rich-text editor's own tags (bold, italic,
        /// underline, lists, paragraphs and line breaks, with no attributes) and character
        /// references, so any other markup shows as text.
        /// </summary>
        private string EditorMarkup(string value)
        {
            // Encoding first and then re-enabling matches means "<b>hi</b><script>" becomes
            // "<b>hi</b>&lt;script&gt;", and "&amp;nbsp;" is restored to "&nbsp;".
            return Regex.Replace(Server.HtmlEncode(value ?? string.Empty), @"&lt;(/?(?:b|i|u|ul|ol|li|p|div|br)\s*/?)&gt;|&amp;(#?\w+;)",
                m => m.Groups[1].Success ? "<" + m.Groups[1].Value + ">" : "&" + m.Groups[2].Value, RegexOptions.IgnoreCase);
        }

        protected bool ShowLabel()
        {
            // The label is hidden for PDF output when HideLabelOnPdf is set, and in every output
            // when LabelText is empty.
            if (OutputType == FormObjectOutputType.Pdf && this.ViewModel.Properties.HideLabelOnPdf)
                return false;
            else if (String.IsNullOrEmpty(ViewModel.Properties.LabelText))
                return false;
            else
                return true;
        }

        protected string RequiredIndicatorMarkup()
        {
            var retVal = string.Empty;
            if (this.ViewModel.Properties.Required)
            {
                retVal += "<span class=\"required-indicator\">*</span>";
            }
            return retVal;
        }

        /// <summary>
        /// Lowercase "true" or "false" is returned, rather than bool.ToString(), which would give
        /// "True" or "False".
        /// </summary>
        protected string RequiredAttributeValue()
        {
            if (ViewModel.Properties.Required)
                return "true";
            else
                return "false";
        }

        protected string InfoTextMarkup()
        {
            // The info icon is left out of PDF output.
            if (OutputType == FormObjectOutputType.Pdf)
                return string.Empty;

            var sb = string.Empty;

            if (ViewModel.Properties.InfoText.IsNotNullOrEmpty())
            {
                // The info text is encoded before it goes inside the double-quoted data attribute,
                // so quotes and angle brackets in it can't end the attribute.
                var encodedString = Server.HtmlEncode(ViewModel.Properties.InfoText);
                sb += "<span class=\"icon-info\" data-info-text=\"" + encodedString + "\"></span>";
            }

            return sb;
        }

        /// <summary>
        /// This always returns an empty string, so no inline box style is produced.
        /// </summary>
        protected string ObjectBoxStyles()
        {
            var sb = String.Empty;
            return sb;
        }

        /// <summary>
        /// This also always returns an empty string, so the label gets no inline style.
        /// </summary>
        protected string LabelStyles()
        {
            var sb = String.Empty;
            return sb;
        }


    }
}
