/*
 * Shows a page-break form object as a box that holds no submitted data. It keeps the
 * PageBreakObject it is given, returns an empty list of submitted values, and picks its CSS
 * classes from the form mode during init.
 */
using ZalmeTra.App.Models;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ZalmeTra.App.Forms.Partials {
    public class PageBreakView : StaticFormObjectViewBase {

        public PageBreakObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject) {
            // An object of any other type is ignored, so ViewModel keeps its previous value, which
            // is null if it was never set.
            if (formObject is PageBreakObject) {
                ViewModel = (PageBreakObject)formObject;
            }
        }

        public List<SubmissionValue> ParseSubmittedValues() {
            List<SubmissionValue> submittedValues = new List<SubmissionValue>();
            // This form object has no submitted values.
            return submittedValues;
        }

        protected override void OnInit(EventArgs e) {
            CssClasses.Add("object-box");

            // Only Build mode gets the visible break box. View and Edit both add the hidden class,
            // and any other mode gets only object-box.
            if (Mode == FormObjectMode.Build) {
                CssClasses.Add("pagebreak-box");
            }
            else if (Mode == FormObjectMode.View) {
                CssClasses.Add("pagebreak-box-hidden");
            }
            else if (Mode == FormObjectMode.Edit) {
                CssClasses.Add("pagebreak-box-hidden");
            }
        }

        protected string ObjectBoxStyles() {
            string styles = String.Empty;
            return styles;
        }
    }
}
