/*
 * Code-behind for a user control whose load handler does nothing.
 */
using System;
using System.Web.UI;

namespace ZalmeTra.App.Controls {
    public partial class UnsavedChangesWarning : System.Web.UI.UserControl {
        protected void Page_Load(object sender, EventArgs e) {
        }
    }
}
