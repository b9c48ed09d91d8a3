/*
 * Gives user controls the same request helpers GmPage offers: the NHibernate session kept in the
 * request's Items, the logged-in user and the web root.
 */
using System.Web;
using System.Web.UI;
using NHibernate;

namespace ZalmeTra.App.Helpers
{
    public class GmControl : UserControl
    {
        protected ISession DbSession
        {
            get { return (ISession)HttpContext.Current.Items["NHibernateSession"]; }
        }

        protected Models.User CurrentUser
        {
            get { return SecurityHelpers.GetLoggedInUser(Context); }
        }

        protected GmPage GmPage
        {
            // Null when the hosting page is not a GmPage.
            get { return Page as GmPage; }
        }

        public string GetWebRoot()
        {
            return UrlHelpers.GetWebRoot(Request);
        }
    }
}
