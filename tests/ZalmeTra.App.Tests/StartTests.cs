/*
 * Drives the running site through a Browser to check signing in and out, the trip to sign-in and
 * back for a protected page, the role check on an administrator page, the editable sign-in texts
 * and the public grant pages. The sign-in tests rely on an account named admin. AddGrant writes a
 * grant row and its Application form row with SQL, and the grant-page test reads that form back to
 * find the apply address.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another rather than in parallel, so the
    /// tests that share the site and its data do not interleave.
    /// </summary>
    [Collection("Site")]
    public class StartTests
    {
        [Fact]
        public void AdministratorSignsInAndLandsOnGrantList()
        {
            var page = new Browser().SignIn("admin", "Admin#2026");
            Assert.Equal("/Grants/List.aspx", page.Url);
        }

        [Fact]
        public void SignInRefusesWrongPasswordEmptyFieldsAndDeactivatedAccount()
        {
            var browser = new Browser();
            Assert.Contains("Invalid login or password.", browser.SignIn("admin", "wrong").Html);

            var empty = browser.SignIn("", "");
            Assert.Equal("/Login.aspx", empty.Url);
            Assert.Contains("Login is required.", empty.Html);
            Assert.Contains("Password is required.", empty.Html);

            Db.AddUser("retired", "Retired#1", active: false, applicant: true);
            var deactivated = browser.SignIn("retired", "Retired#1");
            Assert.Equal("/Login.aspx", deactivated.Url);
            Assert.Contains("it has been deactivated", deactivated.Html);
        }

        [Fact]
        public void ProtectedPageSendsToSignInAndBack()
        {
            var browser = new Browser();
            var login = browser.Get("/Settings.aspx?tab=1&view=all");
            // The whole requested path and query come back URL-encoded in redirectUrl, with the
            // lowercase escapes that HttpUtility.UrlEncode writes: "?" becomes %3f and "&" becomes
            // %26.
            Assert.Equal("/Login.aspx?redirectUrl=%2fSettings.aspx%3ftab%3d1%26view%3dall", login.Url);

            // Posting the credentials from that sign-in page lands on the address first asked for,
            // query included.
            var back = browser.Post(login, new Dictionary<string, string> { { "tbLogin", "admin" }, { "tbPassword", "Admin#2026" } }, "btnLogin");
            Assert.Equal("/Settings.aspx?tab=1&view=all", back.Url);
            // An anonymous request to an MVC route is sent to sign-in the same way, so its last
            // query parameter appears encoded at the end of the sign-in address.
            Assert.EndsWith("%26actsAsUserId%3d1", new Browser().Get("/mvc/SubmissionRankings/BulkRank?groupId=1&actsAsUserId=1").Url);
        }

        [Fact]
        public void SignOutAndAccessDeniedWithoutTheRole()
        {
            Db.AddUser("applicant1", "Applicant#1", applicant: true);
            var browser = new Browser();
            browser.SignIn("applicant1", "Applicant#1");
            // Signed in but without the administrator role, the settings page sends the user to
            // AccessDenied rather than to sign-in.
            Assert.Equal("/AccessDenied.aspx", browser.Get("/Settings.aspx").Url);

            var loggedOut = browser.Get("/Logout.aspx");
            // After Logout.aspx the page no longer offers a Logout link, and the next protected
            // request goes to sign-in again.
            Assert.DoesNotContain("Logout", loggedOut.Html);
            Assert.StartsWith("/Login.aspx", browser.Get("/Settings.aspx").Url);
        }

        [Fact]
        public void AdministratorEditsSignInTexts()
        {
            var browser = new Browser();
            browser.SignIn("admin", "Admin#2026");
            var settings = browser.Get("/Settings.aspx");
            var saved = browser.Post(settings, new Dictionary<string, string>
            {
                { "tbLoginTopContent", "<p>Welcome to the <b>spring</b> calls</p>" },
                { "tbLoginBottomContent", "<p>Help: grants-admin@localhost</p>" }
            }, "btnSave");
            Assert.Contains("The settings have been saved.", saved.Html);

            var login = new Browser().Get("/Login.aspx");
            // A new, signed-out browser sees the saved HTML on the sign-in page exactly as
            // entered, markup included.
            Assert.Contains("<p>Welcome to the <b>spring</b> calls</p>", login.Html);
            Assert.Contains("<p>Help: grants-admin@localhost</p>", login.Html);
        }

        [Fact]
        public void PublicGrantPageByIdFriendlyAddressAndGrantType()
        {
            var open = AddGrant("Spring Pilot", "spring-pilot", 2, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(30), null);
            // The second grant's dates both lie in the past, so it is closed and shows its closing
            // message.
            var closed = AddGrant("Old Scholars", "old-scholars", 1, DateTime.Now.AddDays(-60), DateTime.Now.AddDays(-30), "This call closed in May.");

            var browser = new Browser();
            var byId = browser.Get("/Default.aspx?grantId=" + open);
            Assert.Contains("Spring Pilot", byId.Html);
            Assert.Contains("Applications accepted from " + DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy"), byId.Html);

            // Apply from a signed-out browser ends on an address that holds the grant's
            // application form address URL-encoded, as a redirect target.
            var apply = browser.Post(byId, null, "btnApply");
            var formId = Db.Scalar("select FormId from Gm_Forms where GrantId = @p0", open);
            Assert.Contains(System.Web.HttpUtility.UrlEncode("/Applications/Edit.aspx?formId=" + formId), apply.Url);

            // The grant's FriendlyUrl, used as a path, also opens its page.
            Assert.Contains("Spring Pilot", browser.Get("/spring-pilot").Html);

            // A grant type name used as a path lists grants of that type; for the closed grant the
            // page shows the closing message and no apply button.
            var byType = browser.Get("/Scholars");
            Assert.Contains("Old Scholars", byType.Html);
            Assert.Contains("This call closed in May.", byType.Html);
            Assert.DoesNotContain("btnApply", byType.Html);
        }

        private static int AddGrant(string name, string friendlyUrl, int grantTypeId, DateTime start, DateTime end, string closedMessage)
        {
            // The insert hands back the new GrantId through its returning clause, and the
            // description is built in SQL by joining the name into a paragraph with ||.
            var grantId = (int)Db.Scalar("insert into Gm_Grants (Name, FriendlyUrl, GrantTypeId, ApplicationStartDate, ApplicationEndDate, ShowDates, ApplicationPeriodCompleteMessage, Description) " +
                "values (@p0, @p1, @p2, @p3, @p4, true, @p5, '<p>About ' || @p0 || '</p>') returning GrantId", name, friendlyUrl, grantTypeId, start, end, closedMessage);
            // Each grant gets an Application form row, which the apply check reads back by
            // GrantId.
            Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application')", grantId);
            return grantId;
        }
    }
}
