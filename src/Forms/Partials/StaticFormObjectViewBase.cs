using ZalmeTra.App.Models;
using System;
using System.Collections.Generic;

namespace ZalmeTra.App.Forms.Partials {
    /// <summary>
    /// Base for form objects that submit no values; IsValid starts true and CssClasses empty so
    /// FormattedCssClasses never joins a null list.
    /// </summary>
    public abstract class StaticFormObjectViewBase : System.Web.UI.UserControl, IFormObjectView {

        public abstract void SetFormObject(IFormObject formObject);

        public FormObjectMode Mode { get; set; }

        public FormObjectOutputType OutputType { get; set; } // Decides between Html and JSON output.

        public FormObjectUserRole ActsAsRole { get; set; } // Decides "front-end" vs. "back-end" behavior.

        public bool IsValid { get; set; }

        public List<string> CssClasses { get; set; } // Used to generate additional CSS classes for HTML output.

        public string FormattedCssClasses {
            // Joins classes with spaces, e.g. ["object-box","pagebreak-box"] gives "object-box
            // pagebreak-box"; an empty list gives an empty string.
            get { return String.Join(" ", CssClasses.ToArray()); }
        }

        public StaticFormObjectViewBase() {
            IsValid = true;
            CssClasses = new List<string>();
        }
    }
}
