/*
 * Builds URLs from request and session state: the application root without a trailing slash, and a
 * link back to the applications list that keeps the sort remembered in session.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;

namespace ZalmeTra.App.Helpers
{
    public class UrlHelpers
    {
        public static string GetWebRoot(HttpRequest request)
        {
            // An ApplicationPath of "/" becomes an empty string, so callers can append paths that
            // start with "/".
            return request.ApplicationPath.TrimEnd(new char[] { '/' });
        }

        public static string GetManageApplicationsUrl(HttpContext context, int formId)
        {
            string returnUrl = "~/Applications/List.aspx?formId=" + formId;

            // Each sort value is appended only when it is present in session; formId 5, column
            // Name and Ascending give
            // ~/Applications/List.aspx?formId=5&sortColumn=Name&sortDirection=asc.
            if (context.Session["ApplicationSortColumn"] != null)
            {
                string sortColumn = context.Session["ApplicationSortColumn"].ToString();
                returnUrl = returnUrl + "&sortColumn=" + sortColumn;
            }

            if (context.Session["ApplicationSortDirection"] != null)
            {
                SortDirection sortDirection = (SortDirection)context.Session["ApplicationSortDirection"];
                if (sortDirection == SortDirection.Ascending)
                    returnUrl += "&sortDirection=asc";
                else
                    returnUrl += "&sortDirection=desc";
            }

            return returnUrl;
        }
    }
}
