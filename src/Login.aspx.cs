/*
 * Runs the login page: it keeps an optional return address from the query string, fills the top
 * and bottom text from stored settings, checks credentials on submit and sends the user to a page
 * chosen by role. redirectUrl is set in OnPreInit and read by RedirectToLandingPage, where every
 * successful path ends. Response.Redirect ends the request, so each redirect stops the handler
 * that called it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using NHibernate.Criterion;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App
{
    public class Login : GmPage
    {
        protected Literal ltrTopContent;
        protected ValidationSummary vsErrorMessage;
        protected CustomValidator cvInvalidPassword;
        protected CustomValidator cvActiveAccount;
        protected TextBox tbLogin;
        protected RequiredFieldValidator rfvLogin;
        protected TextBox tbPassword;
        protected RequiredFieldValidator rfvPassword;
        protected Button btnLogin;
        protected Literal ltrBottomContent;

        /// <summary>
        /// Stays null unless OnPreInit accepts the query-string value.
        /// </summary>
        string redirectUrl = null;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (! String.IsNullOrEmpty(Request.QueryString["redirectUrl"]) && IsLocalUrl(Request.QueryString["redirectUrl"]))
                redirectUrl = Request.QueryString["redirectUrl"];
        }

        /// <summary>
        /// Accepts relative paths and absolute http or https addresses whose host matches the
        /// current request, ignoring case; other schemes are refused even when parsing succeeds.
        /// For example, "Grants/List.aspx" does not parse as absolute and passes the final check.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            // Any control character, such as an embedded newline or tab, rules the value out.
            if (url.Any(Char.IsControl))
                return false;

            // Mono reads a path such as "/Grants/List.aspx" as an absolute file URI; it is local.
            Uri absolute;
            if (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out absolute))
                return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                    && String.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);

            // A leading "//", "/\" or "\" is refused because such a path can name another host.
            return !url.StartsWith("//") && !url.StartsWith("/\\") && !url.StartsWith("\\");
        }

        protected override void OnLoad(EventArgs e)
        {
            cvInvalidPassword.ErrorMessage = "Invalid login or password.";
            cvActiveAccount.ErrorMessage = "You cannot login with this account because it has been deactivated. Please email <a href=\"mailto:grantsoffice@research.example\">grantsoffice@research.example</a> for further assistance.";

            // UniqueResult gives null when no Setting has this key, so a new Setting is used and
            // the literal gets that object's StringValue.
            Setting topContent = DbSession.CreateCriteria<Setting>()
                                       .Add(Restrictions.Eq("Key", "LOGIN_PAGE_TOP_CONTENT"))
                                       .UniqueResult<Setting>()
                                   ?? new Setting();

            ltrTopContent.Text = topContent.StringValue;

            Setting bottomContent = DbSession.CreateCriteria<Setting>()
                                       .Add(Restrictions.Eq("Key", "LOGIN_PAGE_BOTTOM_CONTENT"))
                                       .UniqueResult<Setting>()
                                   ?? new Setting();

            ltrBottomContent.Text = bottomContent.StringValue;

            // An already logged-in visitor is sent on without seeing the form, and the redirect
            // keeps the development auto-login below from running for them.
            if (SecurityHelpers.GetLoggedInUser(Context) != null)
            {
                RedirectToLandingPage();
            }
            
            // In development every load logs in the user whose id AutoLoginUserId returns and
            // redirects, so the form is not shown there.
            if (EnvironmentHelper.CurrentRuntimeEnvironment() == RuntimeEnvironment.Development)
            {
                User user = DbSession.CreateCriteria<User>()
                        .Add(Restrictions.Eq("Id", EnvironmentHelper.AutoLoginUserId()))
                        .SetFetchMode("Principals", NHibernate.FetchMode.Join)
                        .UniqueResult<User>();
                
                SecurityHelpers.LoginUser(Session, user);

                RedirectToLandingPage();
            }
        }

        /// <summary>
        /// Runs only after the required-field validators pass. A login with no stored User is
        /// checked by AuthenticateUser alone, and on success only the username goes into session.
        /// For a stored User, credentials pass if the lower-cased login is a test account, an
        /// external user's password matches, or AuthenticateUser accepts them, tried in that order.
        /// </summary>
        protected void btnLogin_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                User u = DbSession.CreateCriteria<User>()
                           .Add(Restrictions.Eq("Login", tbLogin.Text))
                           .SetFetchMode("Principals", NHibernate.FetchMode.Join)
                           .UniqueResult<User>();

                if (u == null) // has not logged in yet.
                {
                    bool isValidADLogin = SecurityHelpers.AuthenticateUser(tbLogin.Text, tbPassword.Text);
                    if (isValidADLogin)
                    {
                        SecurityHelpers.SetUsername(Session, tbLogin.Text);  // will be added to application when user enters the system the first time.
                        RedirectToLandingPage();
                    }
                    else
                    {
                        cvInvalidPassword.IsValid = false;
                    }
                }
                else
                {
                    // check password.
                    if (EnvironmentHelper.TestAccounts().Contains(tbLogin.Text.ToLower()) ||
                        (u.External && u.ValidatePassword(tbPassword.Text)) ||
                        SecurityHelpers.AuthenticateUser(tbLogin.Text, tbPassword.Text))
                    {
                        // Active is checked only after the credentials pass, so a deactivated
                        // account with a wrong password gets the invalid-password message.
                        if (u.Active)
                        {
                            SecurityHelpers.LoginUser(Session, u);
                            RedirectToLandingPage();
                        }
                        else
                        {
                            cvActiveAccount.IsValid = false;
                        }
                    }
                    else
                    {
                        // Marking the custom validator invalid makes the ValidationSummary show
                        // its message.
                        cvInvalidPassword.IsValid = false;
                    }
                }
            }
        }

        private void RedirectToLandingPage()
        {
            // A username in session without a User is the first-time case set up in
            // btnLogin_Click; it goes to EditMine.aspx before CurrentUser is read below.
            if (CurrentUser == null && CurrentUsername.IsNotNullOrEmpty())
                Response.Redirect(GetWebRoot() + "/Users/EditMine.aspx");
            
            // The goal here is to not have to show the user a selection menu when they login.
            // So we'll go ahead and start analyzing what menu options they have and see if we can
            // redirect them to the appropriate location.
            var qSubmission = new Disjunction()
                .Add(Restrictions.Eq("CreatedBy.Id", CurrentUser.Id))
                .Add(Restrictions.Eq("CreatedFor.Id", CurrentUser.Id));
            // Counts submissions the user created or that were created for them; it only decides
            // between the two applicant and delegate pages.
            int submissionCount = DbSession.CreateCriteria<Submission>().Add(qSubmission).SetProjection(Projections.Count("Id")).UniqueResult<int>();
            
            // A kept redirectUrl wins over every role, and roles are then tried in order. For
            // example, an administrator who is also a reviewer goes to the grant list, an
            // applicant with 0 submissions goes to ListOpen.aspx, one with 3 goes to
            // ListMine.aspx, and a user with none of the four roles goes to AccessDenied.aspx.
            if (redirectUrl.IsNotNullOrEmpty())
                Response.Redirect(redirectUrl);
            else if (CurrentUser.Administrator)
                Response.Redirect(GetWebRoot() + "/Grants/List.aspx");
            else if (CurrentUser.Reviewer)
                Response.Redirect(GetWebRoot() + "/Applications/ReviewerQueue.aspx");
            else if ((CurrentUser.Applicant || CurrentUser.Delegate) && submissionCount > 0)
                Response.Redirect(GetWebRoot() + "/Applications/ListMine.aspx");
            else if ((CurrentUser.Applicant || CurrentUser.Delegate) && submissionCount == 0)
                Response.Redirect(GetWebRoot() + "/Grants/ListOpen.aspx");
            else
                Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
        }
    }
}
