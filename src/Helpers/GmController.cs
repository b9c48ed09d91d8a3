/*
 * Base MVC controller giving derived controllers the per-request NHibernate session, the logged-in
 * user, a JSON envelope helper and partial-view rendering to a string. The session is not opened
 * here; it is read from the request's Items bag under a fixed key.
 */
using ZalmeTra.App.Models;
using NHibernate;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace ZalmeTra.App.Helpers
{
    [MvcPageView]
    public class GmController : Controller
    {
        protected ISession DbSession
        {
            // Returns null when nothing was stored under "NHibernateSession" for this request.
            get { return (ISession)System.Web.HttpContext.Current.Items["NHibernateSession"]; }
        }

        protected User CurrentUser
        {
            get
            {
                return SecurityHelpers.GetLoggedInUser(HttpContext);
            }
        }

        /// <summary>
        /// Packs a status plus optional message, HTML fragment and payload into one JSON result.
        /// </summary>
        protected internal JsonResponseResult JsonResponse(string status, string message = null, string html = null, object data = null)
        {
            return new JsonResponseResult {Status = status, Message = message, Html = html, Data = data};
        }

        protected string RenderPartialViewToString(string viewName, object model)
        {
            // An empty view name falls back to the current action's name, e.g. action "Details"
            // renders the partial "Details".
            if (string.IsNullOrEmpty(viewName))
                viewName = ControllerContext.RouteData.GetRequiredString("action");

            // Sets the model on this controller's own ViewData, so it stays set after the call.
            ViewData.Model = model;

            using (StringWriter sw = new StringWriter())
            {
                ViewEngineResult viewResult = ViewEngines.Engines.FindPartialView(ControllerContext, viewName);
                ViewContext viewContext = new ViewContext(ControllerContext, viewResult.View, ViewData, TempData, sw);
                // Renders into the StringWriter instead of the response, so the markup can be
                // returned as text, such as for JsonResponse's html field.
                viewResult.View.Render(viewContext, sw);

                return sw.GetStringBuilder().ToString();
            }
        }
    }
}
