/*
 * Shows a separator form object: it stores a SeparatorObject as its model, yields no submission
 * values, and picks its CSS classes by mode. Build mode gets separator-box, while View and Edit
 * both get separator-box-hidden.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Forms.Partials
{
    public class SeparatorView : StaticFormObjectViewBase
    {
        public SeparatorObject ViewModel { get; set; }

        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is SeparatorObject)
            {
                this.ViewModel = (SeparatorObject)formObject;
            }
        }

        public List<SubmissionValue> ParseSubmittedValues()
        {
            var retVal = new List<SubmissionValue>();
            // do nothing
            return retVal;
        }

        /// <summary>
        /// object-box is added in every mode. Any mode other than these three adds nothing more.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.CssClasses.Add("object-box");

            if (this.Mode == FormObjectMode.Build)
            {
                this.CssClasses.Add("separator-box");
            }
            else if (this.Mode == FormObjectMode.View)
            {
                this.CssClasses.Add("separator-box-hidden");
            }
            else if (this.Mode == FormObjectMode.Edit)
            {
                this.CssClasses.Add("separator-box-hidden");
            }
        }

        protected string ObjectBoxStyles()
        {
            var sb = String.Empty;
            return sb;
        }
    }
}
