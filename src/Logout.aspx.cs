using ZalmeTra.App.Helpers;
using System;

namespace ZalmeTra.App
{
    public class Logout : GmPage
    {
        /// <summary>
        /// Clears the session even if the user never used the sign out menu.
        /// </summary>
        protected override void OnLoad(EventArgs e) {

            // Invalidate any session state in case they didn't
            // sign out via the menu (ie the just closed the browser).
            SecurityHelpers.LogoutUser(Session);

            // Destroy the user's session and redirect home,
            // which will redirect to the CAS login.
            Response.Redirect(GetWebRoot());
        }
    }
}
