/*
 * Exercises the site's user administration pages, the own-profile page, registration and the
 * delegation lookups through a Browser, checking each outcome in the returned HTML, in table
 * columns, in uploaded files and in mail files. A postback is simulated by posting __EVENTTARGET
 * with a control's full name built from Main, and each post starts from the page the previous
 * request returned. Helpers build a complete own-profile field set and a biosketch upload, work
 * out where an upload is stored on disk, and run a delegation lookup whose JSON user object goes
 * back into a panel's hidden field. MailsTo reads only the mail files written since the test
 * object was created, filtered by recipient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// The same collection as StartTests, so these tests run one at a time with it against the
    /// shared site.
    /// </summary>
    [Collection("Site")]
    public class UsersTests
    {
        /// <summary>
        /// This prefix gives the full posted name of a control in the page's main content;
        /// __EVENTTARGET values and some field keys need the full name, for example Main +
        /// "lbAddUser".
        /// </summary>
        private const string Main = "ctl00$MainContent$";
        // Each test reads only the mail sent since it started (mail/ outlives a fresh start).
        private readonly DateTime started = DateTime.UtcNow.AddSeconds(-1);

        [Fact]
        public void AdministratorListsFiltersSortsAndDeactivatesUsers()
        {
            var keep = Db.AddUser("usr-list-abel", "Abel#1", applicant: true);
            var leave = Db.AddUser("usr-list-zora", "Zora#1", reviewer: true);
            var browser = Browser.Admin();

            // The name filter "usr-list-" matches both added users, and the status All also
            // includes inactive ones.
            var list = browser.Post(browser.Get("/Users/List.aspx"), new Dictionary<string, string> { { "tbName", "usr-list-" }, { "ddlStatus", "All" } }, "btnFilterUsers");
            Assert.Contains("usr-list-abel", list.Html);
            Assert.Contains("Edit.aspx?userId=" + leave, list.Html);
            Assert.Contains("View.aspx?userId=" + keep, list.Html);
            // The admin account does not match the name filter, so its login cell is missing.
            Assert.DoesNotContain(">admin<", list.Html);
            Assert.DoesNotContain("usr-list-abel", browser.Post(list, new Dictionary<string, string> { { "tbName", "usr-list-nobody" } }, "btnFilterUsers").Html);
            // An upper-case prefix still finds the user, so the name filter ignores case.
            Assert.Contains("usr-list-abel", browser.Post(list, new Dictionary<string, string> { { "tbName", "USR-LIST-A" } }, "btnFilterUsers").Html);

            // The sort can also come from the query string; sorting by login in descending order
            // puts usr-list-zora before usr-list-abel.
            var byLoginDown = browser.Get("/Users/List.aspx?status=All&name=usr-list-&sortColumn=login&sortDirection=desc");
            Assert.True(byLoginDown.Html.IndexOf("usr-list-zora") < byLoginDown.Html.IndexOf("usr-list-abel"));

            // Captures the postback target of the first deactivate link after leave's View link.
            // The page writes the apostrophes in __doPostBack as &#39;, and the lazy [\s\S]*?
            // stops at the nearest deactivate link after that row.
            var row = Regex.Match(list.Html, @"View\.aspx\?userId=" + leave + @"[\s\S]*?__doPostBack\(&#39;([^&]*lbDeactivateUser)&#39;").Groups[1].Value;
            // Posting that name as __EVENTTARGET fires the link's click, which sets Active to
            // false for the user in that row.
            browser.Post(list, new Dictionary<string, string> { { "__EVENTTARGET", row } });
            Assert.Equal(false, Db.Scalar("select Active from Gm_Users where UserId = @p0", leave));

            var inactive = browser.Get("/Users/List.aspx?status=Inactive&name=usr-list-");
            Assert.DoesNotContain("usr-list-abel", inactive.Html);
            // Takes the first activate link on the inactive list filtered by the same prefix.
            var activate = Regex.Match(inactive.Html, @"__doPostBack\(&#39;([^&]*lbActivateUser)&#39;").Groups[1].Value;
            browser.Post(inactive, new Dictionary<string, string> { { "__EVENTTARGET", activate } });
            Assert.Equal(true, Db.Scalar("select Active from Gm_Users where UserId = @p0", leave));

            // The add link leads to Edit.aspx with no userId, the empty form for a new user.
            var add = browser.Post(list, new Dictionary<string, string> { { "__EVENTTARGET", Main + "lbAddUser" } });
            Assert.Equal("/Users/Edit.aspx", add.Url);
        }

        [Fact]
        public void AdministratorDownloadsUserListAsSpreadsheet()
        {
            var ines = Db.AddUser("usr-export-ines", "Ines#1", applicant: true);
            Db.Scalar("update Gm_Users set FirstName = 'Ines' where UserId = @p0", ines); // found by her login alone
            Db.AddUser("usr-export-old", "Old#1", active: false);
            var browser = Browser.Admin();

            // The Export link is read from the filtered list, so it carries the same name and
            // status filter; its href is HTML-encoded and must be decoded before use.
            var link = Regex.Match(browser.Get("/Users/List.aspx?status=All&name=usr-export").Html, @"href=""([^""]*Export\.aspx[^""]*)""").Groups[1].Value;
            var sheet = System.Text.Encoding.UTF8.GetString(browser.Download(System.Net.WebUtility.HtmlDecode(link)));
            // The download is a bare HTML table document, not the list page, so it has no view
            // state.
            Assert.StartsWith("<html>", sheet.TrimStart());
            Assert.Contains("<td>usr-export-ines</td>", sheet);
            // With the status All that the link carries, the inactive user is exported too.
            Assert.Contains("<td>usr-export-old</td>", sheet);
            Assert.DoesNotContain("__VIEWSTATE", sheet);

            // Without a status parameter, the export leaves out the inactive user.
            Assert.DoesNotContain("usr-export-old", System.Text.Encoding.UTF8.GetString(browser.Download("/Users/Export.aspx?name=usr-export")));
        }

        [Fact]
        public void AdministratorReadsFullProfileWithDelegationsAndHistory()
        {
            var principal = Db.AddUser("usr-view-boss", "Boss#1", applicant: true);
            var user = Db.AddUser("usr-view-vera", "Vera#1", applicant: true, reviewer: true);
            // Fills the profile columns the view page shows; department 1 and division 2 are
            // expected to bring their display names and chief names onto the page.
            Db.Scalar("update Gm_Users set AcademicRank = 'Research Fellow', Mentor = 'Dr. Mentor Mae', DepartmentId = 1, DivisionId = 2, Gender = 'Female', ReviewMghMit = true where UserId = @p0", user);
            Db.Scalar("insert into Gm_UserThematicCenters (UserId, ThematicCenterId) values (@p0, 4)", user);
            // Makes the user a delegate of principal, so the principal's login appears in the
            // delegation data on the page.
            Db.Scalar("insert into Gm_Delegations (DelegateUserId, PrincipalUserId) values (@p0, @p1)", user, principal);
            var grant = (int)Db.Scalar("insert into Gm_Grants (Name, GrantTypeId) values ('Usr View Grant', 2) returning GrantId");
            var form = (int)Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", grant);
            var submission = (int)Db.Scalar("insert into Gm_Submissions (FormId, CreatedForUserId, CreatedByUserId) values (@p0, @p1, @p1) returning SubmissionId", form, user);

            var admin = Browser.Admin();
            // An unknown userId still answers with status OK rather than an error.
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Get("/Users/View.aspx?userId=987654").Status);
            var page = admin.Get("/Users/View.aspx?userId=" + user);
            Assert.Contains("usr-view-vera", page.Html);
            Assert.Contains("Dr. Mentor Mae", page.Html);
            Assert.Contains("Department of Medicine", page.Html);
            Assert.Contains("Okafor, Daniel", page.Html);
            // Ticked needs a checked box directly followed by its label, so each label stands for
            // one stored flag or thematic center.
            Assert.True(Ticked(page, "Cancer Center") && Ticked(page, "Reviewer") && Ticked(page, "MGH-MIT") && Ticked(page, "Applicant"));
            Assert.False(Ticked(page, "Administrator") || Ticked(page, "Tosteson"));
            // Delegations are written into the page as HTML-encoded JSON with a login key.
            Assert.Contains("&quot;login&quot;: &quot;usr-view-boss&quot;", page.Html);
            Assert.Contains("Usr View Grant", page.Html);
            Assert.Contains("Applications/View.aspx?submissionId=" + submission, page.Html);
            Assert.Contains("Edit.aspx?userId=" + user, page.Html);
        }

        [Fact]
        public void AdministratorCreatesAndEditsUser()
        {
            Db.AddUser("usr-newman-aide", "Aide#1");
            var browser = Browser.Admin();
            var edit = browser.Get("/Users/Edit.aspx");
            // Choosing the department lists its divisions and fills in its chief.
            edit = browser.Post(edit, new Dictionary<string, string> { { "__EVENTTARGET", Main + "ddlDepartment" }, { "ddlDepartment", "1" } });
            Assert.Contains("Santos, Maria", edit.Html);
            edit = browser.Post(edit, new Dictionary<string, string> { { "__EVENTTARGET", Main + "ddlDivision" }, { "ddlDivision", "2" } });
            Assert.Contains("Okafor, Daniel", edit.Html);

            // tbFirst is left empty so the first save is refused. Because ddlAcademicRank is
            // "Other", the text in tbAcademicRank becomes the stored rank. The delegate is the
            // user object the lookup returned, wrapped as a one-item JSON array; subject 0 is used
            // because this user has no id yet.
            var fields = new Dictionary<string, string>
            {
                { "tbFirst", "" }, { "tbLast", "Usr-Newman" }, { "tbEmail", "usr-newman@localhost" }, { "ddlAcademicRank", "Other" },
                { "tbAcademicRank", "Visiting Scholar" }, { "ddlGender", "Male" }, { Main + "cblThematicCenters$0", "4" }, { "cbSelfAdmin", "on" },
                { "tbLogin", "usr-newman" }, { "ddlExternal", "Yes" }, { "tbPassword", "Newman#1" }, { "cbApplicant", "on" },
                { Main + "dpMyDelegates$hfUsers", "[" + Data(Lookup(browser, "Delegate", "usr-newman-aide", 0)) + "]" }
            };
            var refused = browser.Post(edit, fields, "btnSave");
            Assert.Contains("First name is required.", refused.Html);
            // A refused save writes no row.
            Assert.Null(Db.Scalar("select UserId from Gm_Users where Login = 'usr-newman'"));

            fields["tbFirst"] = "Nils";
            // The second save starts from the refused page, adds the biosketch upload and
            // redirects to the list when it succeeds.
            Assert.Equal("/Users/List.aspx", browser.Post(refused, fields, "btnSave", Biosketch("nils-bio.pdf")).Url);
            var id = (int)Db.Scalar("select UserId from Gm_Users where Login = 'usr-newman'");
            // The uploaded file is stored under the new user's id, laid out as ProfileFile builds
            // the path.
            Assert.True(File.Exists(ProfileFile(id, "nils-bio.pdf")));
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0", id));
            // Expected values: the free-text rank, DivisionId 2 kept from the division postback,
            // Applicant from cbApplicant, and ProfileComplete set by the save.
            Assert.Equal("Visiting Scholar|2|true|true", Db.Scalar("select AcademicRank || '|' || DivisionId || '|' || Applicant || '|' || ProfileComplete from Gm_Users where UserId = @p0", id).ToString());
            Assert.Equal(4, Db.Scalar("select ThematicCenterId from Gm_UserThematicCenters where UserId = @p0", id));
            // The new account signs in with the password set on the form and, as an applicant,
            // lands on the open grants list.
            Assert.Equal("/Grants/ListOpen.aspx", new Browser().SignIn("usr-newman", "Newman#1").Url);

            var again = browser.Get("/Users/Edit.aspx?userId=" + id);
            Assert.Contains("value=\"Visiting Scholar\"", again.Html);
            browser.Post(again, new Dictionary<string, string>
            {
                { "cbReviewer", "on" }, { "tbDateApprovedAsReviewer", "03/15/2026" }, { "ddlReviewerRating", "4" },
                { "cbReviewPrirariaMit", "on" }, { "cbReviewTosteson", "on" }, { "tbSundryFundNumber", "SF-1001" }
            }, "btnSave");
            // The month/day/year date posted is read back in year-month-day order, and
            // cbReviewPrirariaMit is saved to the ReviewMghMit column.
            Assert.Equal("true|4|true|true|SF-1001|2026-03-15", Db.Scalar("select Reviewer || '|' || ReviewerRating || '|' || ReviewMghMit || '|' || ReviewTosteson || '|' || SundryFundNumber || '|' || to_char(DateApprovedAsReviewer, 'YYYY-MM-DD') from Gm_Users where UserId = @p0", id).ToString());
        }

        [Fact]
        public void FirstCorporateSignInCompletesItsProfile()
        {
            // The finally block renames any row still holding the login corpuser, so the next run
            // again signs in with no profile.
            try
            {
                var browser = new Browser();
                var mine = browser.SignIn("corpuser", "Corp#2026");
                // No Gm_Users row has the login corpuser at this point, so sign-in leads to the
                // own-profile page instead of a landing page.
                Assert.StartsWith("/Users/EditMine.aspx", mine.Url);
                // With no profile yet the login holds no role, so an administrator's page is denied.
                Assert.Equal("/AccessDenied.aspx", browser.Get("/Settings.aspx").Url);

                var fields = Profile("usr-corp@localhost");
                // A blank ethnicity refuses the save, and nothing is stored for the login.
                fields["ddlEthnicity"] = "";
                var refused = browser.Post(mine, fields, "btnSave");
                Assert.Contains("Ethnicity is required.", refused.Html);
                Assert.Null(Db.Scalar("select UserId from Gm_Users where Login = 'corpuser'"));

                fields["ddlEthnicity"] = "Hispanic";
                var saved = browser.Post(refused, fields, "btnSave");
                Assert.StartsWith("/Grants/ListOpen.aspx", saved.Url);
                // The saved row takes its rank, ethnicity and department from Profile and is made
                // an active applicant with a complete profile.
                Assert.Equal("Professor|Hispanic|true|true|true|1", Db.Scalar("select AcademicRank || '|' || Ethnicity || '|' || Applicant || '|' || Active || '|' || ProfileComplete || '|' || DepartmentId from Gm_Users where Login = 'corpuser'").ToString());
                // Saving the profile mails the address given on the form.
                Assert.Contains(MailsTo("usr-corp@localhost"), m => m.Contains("Subject: User Profile Updated"));

                // Signed in now, the person finds the saved profile on the same page.
                Assert.Contains("value=\"usr-corp@localhost\"", browser.Get("/Users/EditMine.aspx").Html);

                // Another first sign-in applies to become a reviewer, with its biosketch, on its first save.
                Db.Scalar("update Gm_Users set Login = 'usr-corp-first' where Login = 'corpuser'");
                var second = new Browser();
                // The first post after this sign-in is the become-reviewer postback, which
                // switches the page to the reviewer application before anything has been saved.
                var form = second.Post(second.SignIn("corpuser", "Corp#2026"), new Dictionary<string, string> { { "__EVENTTARGET", Main + "lbBecomeReviewer" }, { "ddlAcademicRank", "Professor" } });
                fields["ddlNihStudyExperience"] = "No";
                Assert.Contains("your application to become a reviewer has been sent", second.Post(form, fields, "btnSave", Biosketch("corp-bio.pdf")).Html);
                // The biosketch is stored under the id of the row that this first save created.
                Assert.True(File.Exists(ProfileFile((int)Db.Scalar("select UserId from Gm_Users where Login = 'corpuser'"), "corp-bio.pdf")));
            }
            finally
            {
                // The stand-in corporate account must stay without a profile for the sign-in tests.
                Db.Scalar("update Gm_Users set Login = 'usr-corp-done' where Login = 'corpuser'");
            }
        }

        [Fact]
        public void ApplicantAppliesToBecomeReviewer()
        {
            Db.AddUser("usr-rev-ada", "Ada#1", applicant: true);
            var browser = new Browser();
            browser.SignIn("usr-rev-ada", "Ada#1");
            var mine = browser.Get("/Users/EditMine.aspx");

            var fields = Profile("usr-rev-ada@localhost");
            // The rank is posted along with the postback that opens the reviewer application.
            var form = browser.Post(mine, new Dictionary<string, string> { { "__EVENTTARGET", Main + "lbBecomeReviewer" }, { "ddlAcademicRank", "Professor" } });
            Assert.Contains("Application to become a reviewer", form.Html);

            fields["ddlNihStudyExperience"] = "No";
            var refused = browser.Post(form, fields, "btnSave");
            // Without an uploaded biosketch the application is refused, even with the other fields
            // filled in.
            Assert.Contains("Please upload your biosketch.", refused.Html);

            fields["tbReviewerReasons"] = "I know pilot grants.";
            var done = browser.Post(refused, fields, "btnSave", Biosketch("ada-bio.pdf"));
            Assert.Contains("your application to become a reviewer has been sent", done.Html);
            // The save records the interest in reviewing, marks the request, and keeps the
            // uploaded file's name in Biosketch.
            Assert.Equal("true|true|ada-bio.pdf", Db.Scalar("select InterestInReviewing || '|' || ReviewerRequested || '|' || Biosketch from Gm_Users where Login = 'usr-rev-ada'").ToString());
            // The administrators are mailed, and the mail names the applicant by the first and
            // last name posted from Profile.
            Assert.Contains(MailsTo("grants-admin@localhost"), m => m.Contains("Subject: New Application To Become A Reviewer") && m.Contains("Corin Usr has applied"));
            var id = (int)Db.Scalar("select UserId from Gm_Users where Login = 'usr-rev-ada'");
            Assert.True(File.Exists(ProfileFile(id, "ada-bio.pdf")));
        }

        [Fact]
        public void ReviewerUpdatesFundNumber()
        {
            Db.AddUser("usr-rev-rhea", "Rhea#1", reviewer: true);
            var browser = new Browser();
            browser.SignIn("usr-rev-rhea", "Rhea#1");
            var mine = browser.Get("/Users/EditMine.aspx");
            // A user who is already a reviewer is not offered the reviewer application.
            Assert.DoesNotContain("Apply to become a reviewer", mine.Html);

            var fields = Profile("usr-rev-rhea@localhost");
            // Reviewers have a fund number field on their own profile, and it is saved to
            // SundryFundNumber.
            fields["tbSundryFundNumberProfile"] = "SF-2002";
            browser.Post(mine, fields, "btnSave");
            Assert.Equal("SF-2002", Db.Scalar("select SundryFundNumber from Gm_Users where Login = 'usr-rev-rhea'"));
        }

        [Fact]
        public void ApplicantAddsAndRemovesDelegationsAndTheyGetTheirMails()
        {
            var me = Db.AddUser("usr-dlg-mia", "Mia#1", applicant: true);
            var helper = Db.AddUser("usr-dlg-hal", "Hal#1");
            var boss = Db.AddUser("usr-dlg-bo", "Bo#1", applicant: true);
            var browser = new Browser();
            browser.SignIn("usr-dlg-mia", "Mia#1");
            var mine = browser.Get("/Users/EditMine.aspx");
            // The page tells the delegation panels whose delegations they edit through
            // data-subject-user-id.
            Assert.Contains("data-subject-user-id=\"" + me + "\"", mine.Html);

            // The panel's script asks the server for each login typed in.
            Assert.Contains("No user found with specified login.", Lookup(browser, "Delegate", "usr-dlg-nobody", me));
            Assert.Contains("You cannot delegate to yourself.", Lookup(browser, "Delegate", "usr-dlg-mia", me));
            Assert.Contains("User is not configured to submit grant applications.", Lookup(browser, "Principal", "usr-dlg-hal", me));
            // An accepted lookup carries the found user as JSON, which Data pulls out to fill a
            // hidden list.
            var delegateJson = Data(Lookup(browser, "Delegate", "usr-dlg-hal", me));
            var principalJson = Data(Lookup(browser, "Principal", "usr-dlg-bo", me));

            var fields = Profile("usr-dlg-mia@localhost");
            // Each panel posts its list as a JSON array in a hidden field; one item in each adds
            // one delegation in each direction.
            fields[Main + "dpMyDelegates$hfUsers"] = "[" + delegateJson + "]";
            fields[Main + "dpDelegateFor$hfUsers"] = "[" + principalJson + "]";
            browser.Post(mine, fields, "btnSave");
            // me is the principal and helper the delegate; in the next check boss is the principal
            // and me his delegate.
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0 and DelegateUserId = @p1", me, helper));
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0 and DelegateUserId = @p1", boss, me));
            // Both sides of each new delegation are mailed, and the subject user gets one
            // list-updated mail for each panel.
            Assert.Contains(MailsTo("usr-dlg-hal@localhost"), m => m.Contains("Subject: Assigned as Delegate for WELVIRIO Grant Portal") && m.Contains("You have been made a delegate of Corin Usr"));
            Assert.Contains(MailsTo("usr-dlg-bo@localhost"), m => m.Contains("Subject: Delegate Assigned for WELVIRIO Grant Portal") && m.Contains("Corin Usr has been made your delegate"));
            Assert.Contains(MailsTo("usr-dlg-mia@localhost"), m => m.Contains("Subject: My Delegates List Updated"));
            Assert.Contains(MailsTo("usr-dlg-mia@localhost"), m => m.Contains("Subject: Delegate For List Updated"));

            var again = browser.Get("/Users/EditMine.aspx");
            Assert.Contains("&quot;login&quot;: &quot;usr-dlg-hal&quot;", again.Html);
            // An empty array clears the subject's own delegates, while dropping the other panel's
            // field from the post leaves that delegation in place, as the counts after it show.
            fields[Main + "dpMyDelegates$hfUsers"] = "[]";
            fields.Remove(Main + "dpDelegateFor$hfUsers");
            browser.Post(again, fields, "btnSave");
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0", me));
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where DelegateUserId = @p0", me));
            // The removal sends the subject a second list-updated mail, but the removed delegate
            // still has only the earlier assignment mail.
            Assert.Equal(2, MailsTo("usr-dlg-mia@localhost").Count(m => m.Contains("Subject: My Delegates List Updated")));
            Assert.Single(MailsTo("usr-dlg-hal@localhost"));
        }

        [Fact]
        public void AdministratorAssignsDelegationsWithOrWithoutMails()
        {
            var user = Db.AddUser("usr-adm-dlg-uma", "Uma#1", applicant: true);
            // Gives the user an email address, so that MailsTo can find or rule out mails to them.
            Db.Scalar("update Gm_Users set Email = 'usr-adm-dlg-uma@localhost' where UserId = @p0", user);
            Db.Scalar("insert into Gm_UserThematicCenters (UserId, ThematicCenterId) values (@p0, 4)", user);
            Db.Scalar("update Gm_Users set SelfAdmin = true where UserId = @p0", user);
            Db.AddUser("usr-adm-dlg-pia", "Pia#1", applicant: true);
            Db.AddUser("usr-adm-dlg-quin", "Quin#1");
            var browser = Browser.Admin();

            var edit = browser.Get("/Users/Edit.aspx?userId=" + user);
            // With cbDoNotNotify on, the save adds the delegation without mailing either side.
            var quietly = new Dictionary<string, string>
            {
                { Main + "dpDelegateFor$hfUsers", "[" + Data(Lookup(browser, "Principal", "usr-adm-dlg-pia", user)) + "]" },
                { "cbDoNotNotify", "on" }
            };
            Assert.Equal("/Users/List.aspx", browser.Post(edit, quietly, "btnSave").Url);
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where DelegateUserId = @p0", user));
            Assert.Empty(MailsTo("usr-adm-dlg-pia@localhost"));
            Assert.Empty(MailsTo("usr-adm-dlg-uma@localhost"));

            edit = browser.Get("/Users/Edit.aspx?userId=" + user);
            // Without cbDoNotNotify, adding a delegate mails both the delegate and the subject
            // user.
            browser.Post(edit, new Dictionary<string, string> { { Main + "dpMyDelegates$hfUsers", "[" + Data(Lookup(browser, "Delegate", "usr-adm-dlg-quin", user)) + "]" } }, "btnSave");
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0", user));
            Assert.Contains(MailsTo("usr-adm-dlg-quin@localhost"), m => m.Contains("Subject: Assigned as Delegate for WELVIRIO Grant Portal"));
            Assert.Contains(MailsTo("usr-adm-dlg-uma@localhost"), m => m.Contains("Subject: My Delegates List Updated"));
        }

        [Fact]
        public void OutsideApplicantRegistersAndSignsIn()
        {
            var browser = new Browser();
            var form = browser.Get("/Users/Register.aspx");
            var fields = new Dictionary<string, string>
            {
                { "tbFirst", "Rey" }, { "tbLast", "Usr-Outside" }, { "tbEmail", "usr-reg-rey@localhost" }, { "tbPhone", "555-0100" },
                { "tbLogin", "usr-reg-rey" }, { "tbPassword", "" }
            };
            // An empty password is refused.
            var refused = browser.Post(form, fields, "btnRegister");
            Assert.Contains("Password is required.", refused.Html);

            fields["tbLogin"] = "admin";
            fields["tbPassword"] = "Rey#2026";
            // A login that is already taken, here admin, is refused.
            Assert.Contains("This login is already taken", browser.Post(refused, fields, "btnRegister").Html);

            fields["tbLogin"] = "usr-reg-rey";
            // Retried from the refused page with a free login, the registration succeeds and the
            // page offers a sign-in link.
            var done = browser.Post(refused, fields, "btnRegister");
            Assert.Contains("Your account has been created.", done.Html);
            Assert.Matches("href=\"[^\"]*Login.aspx\">sign in</a>", done.Html);

            // The stored value is not the typed password, and the next sign-in attempt shows that
            // passwords are compared case-sensitively.
            Assert.NotEqual("Rey#2026", Db.Scalar("select EncryptedPassword from Gm_Users where Login = 'usr-reg-rey'"));
            Assert.Contains("Invalid login or password.", new Browser().SignIn("usr-reg-rey", "rey#2026").Html);
            Assert.Equal("/Grants/ListOpen.aspx", new Browser().SignIn("usr-reg-rey", "Rey#2026").Url);
            // "External" is quoted in the SQL to name the column; registration marks the account
            // as external, active and an applicant, and keeps the phone number.
            Assert.Equal("true|true|true|555-0100", Db.Scalar("select \"External\" || '|' || Applicant || '|' || Active || '|' || Phone from Gm_Users where Login = 'usr-reg-rey'").ToString());
        }

        /// <summary>
        /// Runs once for each page: both pages show the same profile form, but each names the
        /// checkbox for ReviewMghMit differently, as given in the second argument.
        /// </summary>
        [Theory]
        [InlineData("ForgotPassword", "cbReviewMghMit")]
        [InlineData("ResetPassword", "cbReviewPrirariaMit")]
        public void OlderProfileFormEditsTheUserGiven(string page, string mghMit)
        {
            var user = Db.AddUser("usr-old-" + page.ToLower(), "Old#1", applicant: true);
            var browser = Browser.Admin();
            // With a userId, the page loads that user's profile.
            var form = browser.Get("/Users/" + page + ".aspx?userId=" + user);
            Assert.Contains("value=\"usr-old-" + page.ToLower() + "\"", form.Html);

            // Choosing a department chief is a postback that fills in the department name.
            form = browser.Post(form, new Dictionary<string, string> { { "__EVENTTARGET", Main + "ddlDepartmentChief" }, { "ddlDepartmentChief", "Lindqvist, Helen" } });
            Assert.Contains("value=\"Department of Surgery\"", form.Html);

            var fields = new Dictionary<string, string> { { "tbPhone", "" }, { "tbDegrees", "PhD" }, { "ddlAcademicRank", "Instructor" }, { "cbSelfAdmin", "on" }, { mghMit, "on" } };
            var refused = browser.Post(form, fields, "btnSave");
            // An empty phone number is refused.
            Assert.Contains("Phone is required.", refused.Html);

            fields["tbPhone"] = "555-0199";
            Assert.Equal("/Users/List.aspx", browser.Post(refused, fields, "btnSave").Url);
            // The department name, code and chief are stored as text on the user row, together
            // with the flag from that page's own checkbox name.
            Assert.Equal("555-0199|Instructor|Department of Surgery|SURG|Lindqvist, Helen|true", Db.Scalar("select Phone || '|' || AcademicRank || '|' || DepartmentName || '|' || DepartmentCode || '|' || DepartmentChief || '|' || ReviewMghMit from Gm_Users where UserId = @p0", user).ToString());

            // A new user, made an applicant with a delegate and a biosketch in the same save.
            var login = "usr-old-new-" + page.ToLower();
            Db.AddUser(login + "-aide", "Aide#1");
            var created = new Dictionary<string, string>
            {
                { "tbFirst", "Olga" }, { "tbLast", "Usr" }, { "tbEmail", login + "@localhost" }, { "tbPhone", "555-0198" }, { "tbDegrees", "PhD" },
                { "ddlAcademicRank", "Professor" }, { "ddlDepartmentChief", "Santos, Maria" }, { "cbSelfAdmin", "on" }, { "tbLogin", login }, { "cbApplicant", "on" },
                { Main + "dpMyDelegates$hfUsers", "[" + Data(Lookup(browser, "Delegate", login + "-aide", 0)) + "]" }
            };
            // Without a userId the same page creates a user, saving the delegate and the biosketch
            // in the same step.
            Assert.Equal("/Users/List.aspx", browser.Post(browser.Get("/Users/" + page + ".aspx"), created, "btnSave", Biosketch(login + ".pdf")).Url);
            var id = (int)Db.Scalar("select UserId from Gm_Users where Login = @p0", login);
            Assert.True(File.Exists(ProfileFile(id, login + ".pdf")));
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Delegations where PrincipalUserId = @p0", id));
        }

        [Fact]
        public void OnlyAdministratorsOpenTheUserAdministrationPages()
        {
            Db.AddUser("usr-role-app", "App#1", applicant: true);
            var applicant = new Browser();
            applicant.SignIn("usr-role-app", "App#1");
            // Each administration page, even with userId 1, denies a signed-in applicant and sends
            // a signed-out browser to sign in with that page as its redirectUrl.
            foreach (var url in new[] { "/Users/List.aspx", "/Users/Export.aspx", "/Users/View.aspx?userId=1", "/Users/Edit.aspx?userId=1" })
            {
                Assert.Equal("/AccessDenied.aspx", applicant.Get(url).Url);
                Assert.Equal("/Login.aspx?redirectUrl=" + System.Web.HttpUtility.UrlEncode(url), new Browser().Get(url).Url);
            }
            // The own-profile page opens for any signed-in user but not for a signed-out one, and
            // registration is open to anyone.
            Assert.Equal("/Users/EditMine.aspx", applicant.Get("/Users/EditMine.aspx").Url);
            Assert.StartsWith("/Login.aspx", new Browser().Get("/Users/EditMine.aspx").Url);
            Assert.Contains("Register as a new applicant", new Browser().Get("/Users/Register.aspx").Html);
        }

        /// <summary>A complete own profile, as a person fills in Users/EditMine.</summary>
        private static Dictionary<string, string> Profile(string email)
        {
            // Returns a new dictionary on each call, so tests can change their own copy freely.
            // Most keys are short control names; the thematic center box is item 0 of its list,
            // posted under its full name with value 4.
            return new Dictionary<string, string>
            {
                { "tbFirst", "Corin" }, { "tbLast", "Usr" }, { "tbEmail", email }, { "tbDegrees", "MD, PhD" },
                { "ddlAcademicRank", "Professor" }, { "ddlGender", "Female" }, { "ddlRace", "White" }, { "ddlEthnicity", "Non-Hispanic" },
                { "ddlDepartment", "1" }, { "ddlGrantOrganizationalUnit", "1" }, { Main + "cblThematicCenters$0", "4" }, { "cbSelfAdmin", "on" }
            };
        }

        private static Dictionary<string, Tuple<string, byte[]>> Biosketch(string fileName)
        {
            // Keyed by the file input's name, with the file name to send and four fixed bytes as
            // the content; the tests check only the stored file's name and place.
            return new Dictionary<string, Tuple<string, byte[]>> { { "fuBiosketch", Tuple.Create(fileName, new byte[] { 37, 80, 68, 70 }) } };
        }

        /// <summary>Where a user's uploaded biosketch is kept: its id split in three folders.</summary>
        private static string ProfileFile(int userId, string fileName)
        {
            var d9 = userId.ToString("D9");
            return Path.Combine(SiteFixture.Root, "content", "ProfileAttachments", d9.Substring(0, 3), d9.Substring(3, 3), d9.Substring(6, 3), "biosketch", fileName);
        }

        private static string Lookup(Browser browser, string action, string login, int subjectUserId)
        {
            // Sends the delegation lookup as an AJAX GET; action is Delegate or Principal, and
            // subjectUserId names whose delegations are being edited, 0 for a user not yet saved.
            return browser.Ajax(HttpMethod.Get, "/mvc/Delegations/" + action + "?login=" + login + "&subjectUserId=" + subjectUserId).Html;
        }

        /// <summary>The user a lookup found, as the panel's script keeps it in its hidden list.</summary>
        private static string Data(string response)
        {
            // Needs "status":"ok" followed on the same line by "data":, and takes the
            // brace-delimited object after the last "data": on that line, which must hold no
            // nested braces; a failed match reports the whole response.
            var m = Regex.Match(response, "\"status\":\"ok\".*\"data\":(\\{[^}]*\\})");
            Assert.True(m.Success, response);
            return m.Groups[1].Value;
        }

        private static bool Ticked(Page page, string label)
        {
            // The label is placed into the pattern as is, so a label must hold no regex special
            // characters.
            return Regex.IsMatch(page.Html, @"<input [^>]*checked=""checked""[^>]*/><label [^>]*>" + label + "</label>");
        }

        private List<string> MailsTo(string address)
        {
            // Reads the files in mail/new under the site root and keeps only those written at or
            // after started.
            var folder = new DirectoryInfo(Path.Combine(SiteFixture.Root, "mail", "new"));
            // A mail counts when one of its lines starts with "To:" and contains the address;
            // Multiline lets ^ match at each line start, and Regex.Escape keeps the dots in the
            // address literal.
            return folder.GetFiles().Where(f => f.LastWriteTimeUtc >= started).Select(f => File.ReadAllText(f.FullName))
                .Where(m => Regex.IsMatch(m, "^To: .*" + Regex.Escape(address), RegexOptions.Multiline)).ToList();
        }
    }
}
