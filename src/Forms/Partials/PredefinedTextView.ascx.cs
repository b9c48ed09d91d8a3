/*
 * View for a static block of predefined text on a form. SetFormObject stores the model, OnInit
 * tags the control with its CSS classes, and InfoTextMarkup supplies the info icon for the
 * template. It contributes no submission data, because ParseSubmittedValues always returns a new
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public class PredefinedTextView : StaticFormObjectViewBase
    {
        public PredefinedTextObject ViewModel { get; set; }

        /// <summary>
        /// Any object other than a PredefinedTextObject leaves ViewModel unset, and InfoTextMarkup
        /// would then throw.
        /// </summary>
        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is PredefinedTextObject)
            {
                this.ViewModel = (PredefinedTextObject)formObject;
            }
        }

        public List<SubmissionValue> ParseSubmittedValues()
        {
            var retVal = new List<SubmissionValue>();
            // do nothing
            return retVal;
        }

        protected override void OnInit(EventArgs e)
        {
            this.CssClasses.Add("object-box");
            this.CssClasses.Add("predefinedtext-box");
        }

        /// <summary>
        /// Returns an empty string for PDF output and when InfoText is empty. The text is
        /// HTML-encoded because it is placed inside a double-quoted attribute.
        /// </summary>
        protected string InfoTextMarkup()
        {
            if (OutputType == FormObjectOutputType.Pdf)
                return string.Empty;

            var sb = string.Empty;

            if (ViewModel.Properties.InfoText.IsNotNullOrEmpty())
            {
                var encodedString = Server.HtmlEncode(ViewModel.Properties.InfoText);
                sb += "<span class=\"icon-info\" data-info-text=\"" + encodedString + "\"></span>";
            }

            return sb;
        }

        protected string ObjectBoxStyles()
        {
            var sb = String.Empty;
            return sb;
        }
    }
}
