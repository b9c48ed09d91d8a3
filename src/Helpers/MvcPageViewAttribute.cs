/*
 * Action filter that saves a PageView for the current request and logged-in user in its own
 * committed transaction before the action runs.
 */
using System.Web;
using System.Web.Mvc;
using NHibernate;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Helpers
{
    public class MvcPageViewAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            HttpRequest request = HttpContext.Current.Request;
            User loggedInUser = SecurityHelpers.GetLoggedInUser(HttpContext.Current);
            PageView pageView = new PageView(request, loggedInUser);
            
			using (ITransaction tx = DbSession.BeginTransaction())
            {
                DbSession.Save(pageView);
				tx.Commit();
			}

            base.OnActionExecuting(filterContext);
        }

        protected ISession DbSession
        {
            // The session comes from the request's Items; the cast yields null if nothing was
            // stored under this key.
            get { return (ISession)HttpContext.Current.Items["NHibernateSession"]; }
        }
    }
}
