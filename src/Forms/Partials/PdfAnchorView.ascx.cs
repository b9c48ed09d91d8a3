/*
 * Renders a PDF anchor form object as a box whose CSS classes depend on the form mode: styled as
 * visible while the form is being built, and given a hidden class when viewing or editing. It
 * contributes no submitted values and no inline styles.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Forms.Partials
{
    public class PdfAnchorView : StaticFormObjectViewBase
    {
        public PdfAnchorObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            // Any other object type is ignored, leaving ViewModel as it was, which is null if it
            // was never set.
            if (formObject is PdfAnchorObject)
            {
                this.ViewModel = (PdfAnchorObject)formObject;
            }
        }

        public List<SubmissionValue> ParseSubmittedValues()
        {
            List<SubmissionValue> submissionValues = new List<SubmissionValue>();
            // Always empty, so the anchor adds nothing to a submission.
            return submissionValues;
        }

        protected override void OnInit(EventArgs e)
        {
            // add CSS class to div
            CssClasses.Add("object-box");
            // Every mode gets object-box, but modes other than Build, View and Edit get no
            // anchor-specific class.
            if (Mode == FormObjectMode.Build)
            {
                CssClasses.Add("pdfanchor-box");
            }
            else if (Mode == FormObjectMode.View)
            {
                CssClasses.Add("pdfanchor-box-hidden");
            }
            else if (Mode == FormObjectMode.Edit)
            {
                CssClasses.Add("pdfanchor-box-hidden");
            }
        }

        protected string ObjectBoxStyles()
        {
            string styles = String.Empty;
            return styles;
        }
    }
}
