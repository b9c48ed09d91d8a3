/*
 * Contract for a view of one form object, which receives that object through SetFormObject. It
 * exposes the display mode, output type, acting role, validity flag and CSS classes.
 */
using ZalmeTra.App.Models;
using System.Collections.Generic;
using System.Web.UI;

namespace ZalmeTra.App.Forms.Partials {
    interface IFormObjectView {
        FormObjectMode Mode { get; set; }
        FormObjectOutputType OutputType { get; set; }
        FormObjectUserRole ActsAsRole { get; set; }
        bool IsValid { get; set; }
        List<string> CssClasses { get; set; }
        string FormattedCssClasses { get; }

        void SetFormObject(IFormObject formObject);
    }
}
