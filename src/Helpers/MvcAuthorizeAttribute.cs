/*
 * Restricts MVC actions to logged-in users whose Administrator or Reviewer flag matches a role
 * listed in the attribute's Roles string. When the check fails, anonymous users are redirected to
 * the login page with their current path, and logged-in users go to an access-denied page.
 */
using ZalmeTra.App.Models;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalmeTra.App.Helpers
{
    public class MvcAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            var user = SecurityHelpers.GetLoggedInUser(httpContext);

            if (user == null)
                return false;

            // Roles is split on commas and each part is trimmed, so "Administrator, Reviewer"
            // admits either flag; any other role name never grants access.
            var requiredRoles = Roles.Split(',').ToList();
            var convertedRoles = requiredRoles.ConvertAll(x => x.Trim());
            
            if (convertedRoles.Contains("Administrator") && user.Administrator)
                return true;

            if (convertedRoles.Contains("Reviewer") && user.Reviewer)
                return true;

            return false;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            var user = SecurityHelpers.GetLoggedInUser(filterContext.HttpContext);

            if (user == null)
            {
                var url = filterContext.HttpContext.Request.Url.PathAndQuery;
                // The path and query are URL-encoded so they survive intact as the single
                // redirectUrl parameter.
                filterContext.Result = new RedirectResult("~/Login.aspx?redirectUrl=" + HttpUtility.UrlEncode(url));
            }
            else
            {
                filterContext.Result = new RedirectResult("~/AccessDenied.aspx");
            }
        }
    }
}
