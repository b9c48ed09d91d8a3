/*
 * Displays a line-break form object, which takes no input: ParseSubmittedValues always returns an
 * empty list and OnInit only chooses CSS classes. Every mode gets object-box. Build adds
 * linebreak-box, and View and Edit both add linebreak-box-hidden.
 */
using System.Collections.Generic;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using System;

namespace ZalmeTra.App.Forms.Partials
{
    public class LineBreakView : StaticFormObjectViewBase
    {
        public LineBreakObject ViewModel { get; set; }

        /// <summary>
        /// Any object that is not a LineBreakObject is ignored, leaving ViewModel unchanged.
        /// </summary>
        public override void SetFormObject(IFormObject formObject)
        {
            if (formObject is LineBreakObject)
            {
                ViewModel = (LineBreakObject)formObject;
            }
        }

        public List<SubmissionValue> ParseSubmittedValues()
        {
            var values = new List<SubmissionValue>();
            return values;
        }

        protected override void OnInit(EventArgs e)
        {
            CssClasses.Add("object-box");

            if (Mode == FormObjectMode.Build)
            {
                CssClasses.Add("linebreak-box");
            }
            else if (Mode == FormObjectMode.View)
            {
                CssClasses.Add("linebreak-box-hidden");
            }
            else if (Mode == FormObjectMode.Edit)
            {
                CssClasses.Add("linebreak-box-hidden");
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        protected string ObjectBoxStyles()
        {
            string objectStyles = string.Empty;
            return objectStyles;
        }
    }
}
