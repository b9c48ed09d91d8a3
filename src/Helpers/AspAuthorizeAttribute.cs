using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace ZalmeTra.App.Helpers {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AspAuthorizeAttribute : Attribute {

        private UserRole[] _allowedRoles;

        public AspAuthorizeAttribute(params UserRole[] roles) {
            _allowedRoles = roles;
        }

        public void Authorize() {
            HttpContext context = HttpContext.Current;
            HttpRequest request = HttpContext.Current.Request;
            HttpResponse response = HttpContext.Current.Response;
            HttpSessionState session = HttpContext.Current.Session;

            // Determine the active user and her/his designation.
            User user = SecurityHelpers.GetLoggedInUser(context);
            string username = SecurityHelpers.GetUsername(session);

            // If no user is found, redirect back to our login page.
            if (user == null && username.IsNullOrEmpty()) {
                string curPath = request.RawUrl;
                string redirectPath = "~/Login.aspx?redirectUrl=" + HttpUtility.UrlEncode(curPath);
                // Response.Redirect ends the request by default, so the role checks below never
                // run here with a null user.
                response.Redirect(redirectPath);
            }
            // If no designation is selected, but a user is logged in, or we allow any, stop here.
            if (_allowedRoles.Length == 0 && (user != null || username.IsNotNullOrEmpty())) {
                return;
            }
            // Check if the user has the proper designation, and return if so. A signed-in login
            // with no user row yet holds no role.
            if (_allowedRoles.Contains<UserRole>(UserRole.Administrator) && user != null && user.Administrator) {
                return;
            }
            if (_allowedRoles.Contains<UserRole>(UserRole.Reviewer) && user != null && user.Reviewer) {
                return;
            }
            if (_allowedRoles.Contains<UserRole>(UserRole.Applicant) && user != null && user.Applicant) {
                return;
            }
            // Delegate access means the user acts for at least one principal.
            if (_allowedRoles.Contains<UserRole>(UserRole.Delegate) && user != null && user.Principals.Count > 0) {
                return;
            }
            // Otherwise, redirect to an Access Denied page.
            response.Redirect("~/AccessDenied.aspx");
        }
    }
}
