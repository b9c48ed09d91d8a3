using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using ZalmeTra.App.Models;
using NHibernate;

namespace ZalmeTra.App.Helpers
{
    /// <summary>
    /// This class provides accessor properties to the helper classes and logs the page visit.
    /// </summary>
    public class GmPage : Page
    {
        private string flashInfo = string.Empty;
        private string flashWarning = string.Empty;
        private string flashError = string.Empty;

        /// <summary>
        /// When set to true, the page hides the navigation in case stylings need to be overridden.
        /// </summary>
        public bool HideTopNavigation { get; set; }

        /// <summary>
        /// True on a postback raised by a control inside the given one (e.g. a row's link button
        /// in a repeater), whose rows must stay as they were shown until its handler runs.
        /// </summary>
        protected bool IsPostBackFrom(Control control)
        {
            return IsPostBack && (Request.Form["__EVENTTARGET"] ?? string.Empty).StartsWith(control.UniqueID);
        }

        /// <summary>
        /// Runs at the start of the page life cycle, before the Init event.
        /// </summary>
        /// <param name="e">Event data</param>
        protected override void OnPreInit(EventArgs e)
        {
            //if the page has a custom AspAuthorizeAttribute, call it's Authorize method
            var attributes = GetType().GetCustomAttributes(typeof(AspAuthorizeAttribute), true);

            //NOTE: the last attribute in the array of AspAuthorizeAttribute's will
            //be "cast to the nearest class level" (most down homie's one that matters)
            if (attributes.Length > 0) (attributes.Last() as AspAuthorizeAttribute).Authorize();

            // redirect partner applicants to the edit user page if their profile is not complete
            // do not redirect if this is the user edit page itself or the redirect will be perpetual
            if (CurrentUser != null && CurrentUser.Applicant && !CurrentUser.ProfileComplete && !Request.RawUrl.Contains("/Users/EditMine.aspx"))
            {
                // Response.Redirect ends the request by default, so the flash messages and page
                // view below are not handled for this request.
                Response.Redirect("~/Users/EditMine.aspx");
            }

            // retrieve any flash messages left in the session by the last page
            if (Session["info"] != null)
            {
                // Each message is read once and removed, so it shows on this page only and not
                // again on later requests.
                flashInfo = Session["info"].ToString();
                Session.Remove("info");
            }
            if (Session["warning"] != null)
            {
                flashWarning = Session["warning"].ToString();
                Session.Remove("warning");
            }
            if (Session["error"] != null)
            {
                flashError = Session["error"].ToString();
                Session.Remove("error");
            }

            // log this page view
            var pageView = new PageView(Request, CurrentUser);
            // The page view is committed in its own transaction before the page runs, so it is
            // recorded even if later page work fails.
            using (var transaction = DbSession.BeginTransaction())
            {
                DbSession.Save(pageView);
                transaction.Commit();
            }

            // Called last, so authorization, redirect and logging all happen before the standard
            // PreInit handling.
            base.OnPreInit(e);
        }

        protected ISession DbSession
        {
            // Same per-request session as the one GmControl reads, so pages and their controls
            // share one unit of work.
            get { return (ISession)HttpContext.Current.Items["NHibernateSession"]; }
        }

        protected User CurrentUser
        {
            get { return SecurityHelpers.GetLoggedInUser(Context); }
        }

        protected string CurrentUsername
        {
            get { return SecurityHelpers.GetUsername(Session); }
        }

        /// <summary>
        /// Displays an info colored flash message at the top of the page on next page load.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        protected void FlashInfo(string message)
        {
            // Stored in session so it survives a redirect; it is shown and cleared by OnPreInit on
            // the next page load.
            Session["info"] = message;
        }

        /// <summary>
        /// Displays a warning colored flash message at the top of the page on next page load.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        protected void FlashWarning(string message)
        {
            Session["warning"] = message;
        }

        /// <summary>
        /// Displays an error colored flash message at the top of the page on next page load.
        /// </summary>
        /// <param name="message">The message to be displayed.</param>
        protected void FlashError(string message)
        {
            Session["error"] = message;
        }

        /// <summary>
        /// Displays flash suitable for placing on the first line inside the body.
        /// </summary>
        /// <returns>Current flash HTML if not empty.</returns>
        protected string Flash()
        {
            var flash = string.Empty;
            // Messages are inserted without HTML encoding, so callers pass markup-ready text. The
            // order is always info, then warning, then error.
            if (flashInfo.IsNotNullOrEmpty()) flash += "<div class=\"flash alert alert-info\" style=\"margin: 20px 10px 10px 10px;\">" + flashInfo + "</div>";
            if (flashWarning.IsNotNullOrEmpty()) flash += "<div class=\"flash alert\" style=\"margin: 20px 0 10px 0;\">" + flashWarning + "</div>";
            if (flashError.IsNotNullOrEmpty()) flash += "<div class=\"flash alert alert-error\" style=\"margin: 20px 0 10px 0;\">" + flashError + "</div>";
            return flash;
        }

        protected string GetWebRoot()
        {
            return UrlHelpers.GetWebRoot(Request);
        }

        protected bool AdminOnlyFormObject(IFormObject formObject)
        {
            // Admin visibility is read per concrete kind, because the properties types share no
            // common base here; any kind not listed counts as visible to everyone.
            if (formObject is CheckboxesObject) return (formObject as CheckboxesObject).Properties.AdministratorOnly;
            if (formObject is DateObject) return (formObject as DateObject).Properties.AdministratorOnly;
            if (formObject is DropDownObject) return (formObject as DropDownObject).Properties.AdministratorOnly;
            if (formObject is EmailAddressObject) return (formObject as EmailAddressObject).Properties.AdministratorOnly;
            if (formObject is FileUploadObject) return (formObject as FileUploadObject).Properties.AdministratorOnly;
            if (formObject is ParagraphTextObject) return (formObject as ParagraphTextObject).Properties.AdministratorOnly;
            if (formObject is SingleLineTextObject) return (formObject as SingleLineTextObject).Properties.AdministratorOnly;
            if (formObject is TableObject) return (formObject as TableObject).Properties.AdministratorOnly;
            return false;
        }
    }
}
