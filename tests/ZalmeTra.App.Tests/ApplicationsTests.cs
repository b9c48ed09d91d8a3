/*
 * End-to-end tests that drive the running site through a Browser: they sign in as applicants, a
 * delegate, the administrator or a signed-out reference, post page forms and AJAX calls, and then
 * check the returned HTML, the database through Db.Scalar and the mail files the site writes. Each
 * test seeds its own grant and form with AddGrantWithForm and its own uniquely named logins, so
 * tests sharing the "Site" collection, which xUnit runs one after another, do not read each
 * other's rows. Submission state is compared as the stored SubmissionStatus|ReviewStatus pair that
 * Status returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Applying and managing applications: Applications/Edit, View, List, ListMine, ListExport,
    /// NotifyReferences, ConfidentialUpload and the Submissions, Comments and History dialogs.
    /// </summary>
    [Collection("Site")]
    public class ApplicationsTests
    {
        /// <summary>
        /// Shared by every applicant and delegate these tests create; the administrator account
        /// signs in with its own password.
        /// </summary>
        private const string Password = "Apps#2026";
        /// <summary>
        /// xUnit builds a new instance for each test, so this marks the start of the current test
        /// and MailsTo ignores mail files written before it.
        /// </summary>
        private readonly DateTime started = DateTime.UtcNow;
        /// <summary>
        /// Upload payloads as a file name and its bytes, the shape Files and the upload
        /// dictionaries take.
        /// </summary>
        private static readonly Tuple<string, byte[]> Cv = Tuple.Create("cv.txt", Encoding.ASCII.GetBytes("my cv"));
        private static readonly Tuple<string, byte[]> Letter = Tuple.Create("letter.txt", Encoding.ASCII.GetBytes("A fine candidate."));

        /// <summary>
        /// Walks one applicant from the grant page through a save, a reload, a rejected submit and
        /// a successful one.
        /// </summary>
        [Fact]
        public void ApplicantFillsInEveryKindOfFieldSavesComesBackAndSubmits()
        {
            var form = AddGrantWithForm("Apps Apply Grant");
            AddApplicant("apps_apply");
            var browser = new Browser();
            browser.SignIn("apps_apply", Password);

            var grantPage = browser.Get("/Default.aspx?grantId=" + form.GrantId);
            var edit = browser.Post(grantPage, null, "btnApply");
            Assert.Equal("/Applications/Edit.aspx?formId=" + form.FormId, edit.Url);
            // The administrator-only Internal Code object must not appear on the applicant's form.
            Assert.DoesNotContain("Internal Code", edit.Html);

            // Saving with every answer and both files creates the submission, which SubmissionOf
            // then finds by form and applicant login.
            var saved = browser.Post(edit, form.Answers("Heart study"), "btnSave", form.Files(Cv, Letter));
            Assert.Contains("Your application has been saved.", saved.Html);
            var submissionId = SubmissionOf(form, "apps_apply");
            // After the first save the page address switches from the formId form to the
            // submissionId form.
            Assert.Equal("/Applications/Edit.aspx?submissionId=" + submissionId, saved.Url);

            // A choice taken off the list later stays this applicant's answer.
            Db.Scalar("update Gm_Choices set Active = false where ChoiceId = @p0", form.Fields["clinical"]);
            var again = browser.Get(saved.Url);
            Assert.Contains("value=\"Heart study\"", again.Html);
            Assert.Contains("<option selected=\"selected\" value=\"" + form.Fields["clinical"] + "\">Clinical</option>", again.Html);
            // The start date was posted as yyyy-MM-dd and comes back in the text box as
            // MM/dd/yyyy; the uploaded CV shows as a link.
            Assert.Contains("value=\"02/01/2027\"", again.Html);
            Assert.Contains(">cv.txt</a>", again.Html);

            // Blanking the title makes the submit fail; the abstract is resent URL-encoded, the
            // way the page's scripts post it.
            var missing = browser.Post(again, new Dictionary<string, string> { { form.Field("title"), "" }, { form.Field("abstract"), Encoded(form.Abstract) } }, "btnSubmit");
            Assert.Contains("The application was not submitted", missing.Html);
            // The rejected submit shows an element styled display:block, and the status pair stays
            // at what the save produced.
            Assert.Contains("display:block", missing.Html);
            Assert.Equal("1|0", Status(submissionId));

            // With the title restored the submit succeeds, the pair moves to 2|6 and the answers
            // are stored.
            var submitted = browser.Post(missing, new Dictionary<string, string> { { form.Field("title"), "Heart study" }, { form.Field("abstract"), Encoded(form.Abstract) } }, "btnSubmit");
            Assert.Contains("Thank you for submitting your application", submitted.Html);
            Assert.Equal("2|6", Status(submissionId));
            // Values renders the date as yyyy-MM-dd, the dropdown as its choice text, the ticked
            // box as True and the file upload as its file name.
            Assert.Equal("Heart study|2027-02-01|" + form.Abstract + "|Clinical|True|Microscope|cv.txt", Values(submissionId, "title", "start", "abstract", "category", "cancer", "item", "cv"));
            Assert.Contains(MailsTo("apps_apply@localhost"), m => m.Contains("Your WELVIRIO Application Has Been Submitted") && m.Contains("Your application for Apps Apply Grant has been submitted."));
            // Once submitted, opening the edit address lands the applicant on View.aspx.
            Assert.StartsWith("/Applications/View.aspx", browser.Get(saved.Url).Url);
        }

        [Fact]
        public void DelegateAppliesForTheirPrincipal()
        {
            var form = AddGrantWithForm("Apps Delegate Grant");
            var principal = AddApplicant("apps_principal");
            var delegateId = Db.AddUser("apps_delegate", Password);
            // Links the delegate to the principal, so the delegate's edit page offers the
            // principal as the applicant.
            Db.Scalar("insert into Gm_Delegations (DelegateUserId, PrincipalUserId) values (@p0, @p1)", delegateId, principal);
            var browser = new Browser();
            browser.SignIn("apps_delegate", Password);

            var edit = browser.Get("/Applications/Edit.aspx?formId=" + form.FormId);
            Assert.Contains("<option value=\"" + principal + "\">Tester, apps_principal</option>", edit.Html);
            var submitted = browser.Post(edit, form.Answers("Delegated study"), "btnSubmit", form.Files(Cv, Letter));

            Assert.Contains("Thank you for submitting your application", submitted.Html);
            var submissionId = SubmissionOf(form, "apps_principal");
            // CreatedByUserId keeps the delegate while SubmissionOf found the row by
            // CreatedForUserId, the principal; both users are mailed.
            Assert.Equal(delegateId.ToString(), Db.Scalar("select CreatedByUserId from Gm_Submissions where SubmissionId = @p0", submissionId).ToString());
            Assert.Contains(MailsTo("apps_delegate@localhost"), m => m.Contains("Your application for Apps Delegate Grant has been submitted."));
            Assert.Contains(MailsTo("apps_principal@localhost"), m => m.Contains("on your behalf.") && m.Contains("Apps Delegate Grant"));
        }

        /// <summary>
        /// The administrator can open a bare form only as a preview without Save, but can edit an
        /// existing submission.
        /// </summary>
        [Fact]
        public void AdministratorEditsAnySubmissionButCannotStartOne()
        {
            var form = AddGrantWithForm("Apps Admin Edit Grant");
            // Seeds the submission directly with the same status pair a real submit produced in
            // the first test.
            var submissionId = AddSubmission(form, AddApplicant("apps_adminedit"), 2, 6);
            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");

            var preview = admin.Get("/Applications/Edit.aspx?formId=" + form.FormId);
            Assert.Contains("Project Title", preview.Html);
            Assert.DoesNotContain("btnSave", preview.Html);

            var edit = admin.Get("/Applications/Edit.aspx?submissionId=" + submissionId);
            // Editing a submission, the administrator sees the administrator-only field and has no
            // Submit button.
            Assert.Contains("Internal Code", edit.Html);
            Assert.DoesNotContain("btnSubmit", edit.Html);
            // Answers overlays the Internal Code value on the standard answer set.
            var saved = admin.Post(edit, form.Answers("Corrected title", new Dictionary<string, string> { { form.Field("internal"), "X-7" } }), "btnSave");

            // An administrator save returns to the form's list and leaves the status pair
            // untouched.
            Assert.StartsWith("/Applications/List.aspx?formId=" + form.FormId, saved.Url);
            Assert.Equal("Corrected title|X-7", Values(submissionId, "title", "internal"));
            Assert.Equal("2|6", Status(submissionId));
        }

        [Fact]
        public void ReferenceUploadsTheConfidentialFileFromTheMailedLink()
        {
            var form = AddGrantWithForm("Apps Reference Grant");
            AddApplicant("apps_refowner");
            var browser = new Browser();
            browser.SignIn("apps_refowner", Password);
            var edit = browser.Get("/Applications/Edit.aspx?formId=" + form.FormId);

            // Choosing to have the letter sent separately makes Save stop at NotifyReferences
            // before any mail goes out.
            var notify = browser.Post(edit, form.Answers("Study", form.Reference("Dr Ref", "apps_ref@localhost")), "btnSave", form.Files(Cv));
            Assert.StartsWith("/Applications/NotifyReferences.aspx?submissionId=", notify.Url);
            Assert.Empty(MailsTo("apps_ref@localhost"));
            // Only answering Yes sends the reference mail and returns to the edit page with the
            // saved message.
            var back = browser.Post(notify, null, "btnYes");
            Assert.Contains("Your application has been saved.", back.Html);

            var mail = Assert.Single(MailsTo("apps_ref@localhost"));
            Assert.Contains("Please upload the letter for Apps Reference Grant.", mail);
            // Cuts the relative ConfidentialUpload path, with its 36-character hyphenated token,
            // out of the absolute link in the mail.
            var link = Regex.Match(mail, "http://127.0.0.1:8080(/ConfidentialUpload.aspx\\?uploadToken=[0-9a-f-]{36})").Groups[1].Value;

            // The reference uses a fresh, signed-out browser; a random GUID token is refused
            // first.
            var reference = new Browser();
            Assert.Contains("This upload link is not valid.", reference.Get("/ConfidentialUpload.aspx?uploadToken=" + Guid.NewGuid()).Html);
            var upload = reference.Get(link);
            Assert.Contains("Uploading file for Tester, apps_refowner.", upload.Html);
            // Posting without a file gives a prompt; the real upload then uses up the token, so
            // the same link is refused afterwards.
            Assert.Contains("Please choose a file to upload.", reference.Post(upload, null, "btnUpload").Html);
            var done = reference.Post(upload, null, "btnUpload", new Dictionary<string, Tuple<string, byte[]>> { { "fuFile", Letter } });
            Assert.Contains("The file has been uploaded", done.Html);
            Assert.Contains("can no longer be used", reference.Get(link).Html);

            var submissionId = SubmissionOf(form, "apps_refowner");
            // The stored answer is the uploaded file name with Confidential set; Postgres writes
            // the boolean as true inside the text concatenation.
            Assert.Equal("letter.txt|true", Db.Scalar("select StringValue || '|' || Confidential from Gm_SubmissionValues where SubmissionId = @p0 and FieldId = @p1", submissionId, form.Fields["letter"]));
            // The owner's edit page marks the letter as sent from a confidential source, and the
            // administrator's view links the file.
            Assert.Contains("Sent from Confidential Source", browser.Get("/Applications/Edit.aspx?submissionId=" + submissionId).Html);
            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            Assert.Contains(">letter.txt</a>", admin.Get("/Applications/View.aspx?submissionId=" + submissionId).Html);
        }

        [Fact]
        public void ApplicantListsTheirApplicationsAndAsksForAnUnlock()
        {
            var form = AddGrantWithForm("Apps Mine Grant");
            var applicant = AddApplicant("apps_mine");
            var submitted = AddSubmission(form, applicant, 2, 6);
            var browser = new Browser();

            // An applicant's sign-in lands on ListMine, the page SignIn returns.
            var list = browser.SignIn("apps_mine", Password);
            Assert.Equal("/Applications/ListMine.aspx", list.Url);
            Assert.Contains("Apps Mine Grant", list.Html);
            Assert.Contains("href=\"View.aspx?submissionId=" + submitted + "\"", list.Html);
            // A submitted application's edit link carries the edit-locked class, alongside the
            // view and print links.
            Assert.Contains("class=\"action-link edit-link edit-locked\" href=\"Edit.aspx?submissionId=" + submitted + "\"", list.Html);
            Assert.Contains("href=\"Print.aspx?submissionId=" + submitted + "\"", list.Html);

            // Requesting an unlock stays on the list and mails the grants administrator; the
            // expected text keeps the double space before "for".
            var after = browser.Post(list, null, "btnRequestUnlock");
            Assert.Equal("/Applications/ListMine.aspx", after.Url);
            Assert.Contains(MailsTo("grants-admin@localhost"), m => m.Contains("apps_mine Tester is requesting that their application  for \"Apps Mine Grant\" be unlocked."));
        }

        [Fact]
        public void OwnerReadsAndAdministratorSetsStatusCommentsAndAwardData()
        {
            var form = AddGrantWithForm("Apps Review Grant");
            var submissionId = AddSubmission(form, AddApplicant("apps_review"), 2, 6);
            // Answers are inserted straight into the table, copying ObjectId from the field row,
            // so no page post is needed.
            Db.Scalar("insert into Gm_SubmissionValues (SubmissionId, FieldId, ObjectId, FormId, StringValue) select @p0, FieldId, ObjectId, @p1, 'Reviewed study' from Gm_Fields where FieldId = @p2", submissionId, form.FormId, form.Fields["title"]);
            // Mixed markup for the abstract, used to check which tags the view keeps.
            Db.Scalar("insert into Gm_SubmissionValues (SubmissionId, FieldId, ObjectId, FormId, StringValue) select @p0, FieldId, ObjectId, @p1, '<p>Aims <b>first</b></p><small>draft</small>' from Gm_Fields where FieldId = @p2", submissionId, form.FormId, form.Fields["abstract"]);
            var owner = new Browser();
            owner.SignIn("apps_review", Password);
            var own = owner.Get("/Applications/View.aspx?submissionId=" + submissionId);
            Assert.Contains("Reviewed study", own.Html);
            // The abstract keeps the editor's bold; other markup shows as text.
            Assert.Contains("<p>Aims <b>first</b></p>&lt;small&gt;draft&lt;/small&gt;", own.Html);
            // The owner gets no status controls on the view.
            Assert.DoesNotContain("ddlStatus", own.Html);

            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            var view = admin.Get("/Applications/View.aspx?submissionId=" + submissionId);
            Assert.Contains("ChangeStatus?submissionId=" + submissionId, view.Html);
            // Saving an empty status choice still returns 200 OK and leaves the pair unchanged.
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Post(view, new Dictionary<string, string> { { "ddlStatus", "" } }, "btnSaveStatus").Status);
            Assert.Equal("2|6", Status(submissionId));
            // The ChangeStatus dialog previews the applicant mail; its HTML is decoded before the
            // text match.
            var dialog = admin.Get("/mvc/Submissions/ChangeStatus?submissionId=" + submissionId + "&status=Accepted");
            Assert.Contains("Your application for Apps Review Grant has been accepted for review.", System.Net.WebUtility.HtmlDecode(dialog.Html));
            // Posting the dialog's own fields to its form action applies the change, moving the
            // pair to 2|4 and mailing the applicant.
            admin.Ajax(HttpMethod.Post, FormAction(dialog), dialog.FormFields());
            Assert.Equal("2|4", Status(submissionId));
            Assert.Contains(MailsTo("apps_review@localhost"), m => m.Contains("has been accepted") && m.Contains("Apps Review Grant"));

            var comment = admin.Get("/mvc/Comments/New?submissionId=" + submissionId);
            var fields = comment.FormFields();
            fields["Text"] = "<p>Budget <b>checked</b></p>";
            fields["SendToApplicant"] = "true";
            // Date, hour, minute and AM/PM are posted separately; 12 AM with minute 05 is stored
            // as 00:05 in 24-hour time.
            fields["Date"] = "03/04/2027";
            fields["Hour"] = "12";
            fields["Minute"] = "05";
            fields["Period"] = "AM";
            admin.Ajax(HttpMethod.Post, FormAction(comment), fields);
            Assert.Equal("2027-03-04 00:05", Db.Scalar("select to_char(Timestamp, 'YYYY-MM-DD HH24:MI') from Gm_Comments where SubmissionId = @p0 and Text like '%Budget%'", submissionId));
            // The comment's HTML goes to the applicant by mail together with a link to the
            // submission's edit page.
            Assert.Contains(MailsTo("apps_review@localhost"), m => m.Contains("<p>Budget <b>checked</b></p>") && m.Contains("Applications/Edit.aspx?submissionId=" + submissionId));
            Assert.Equal(2L, Db.Scalar("select count(*) from Gm_Comments where SubmissionId = @p0", submissionId));

            // Choosing Awarded on the view page brings up the Post-Award Information section.
            var awarded = admin.Post(view, new Dictionary<string, string> { { "ddlStatus", "Awarded" } }, "btnSaveStatus");
            Assert.Contains("Post-Award Information", awarded.Html);
            // The award form takes a thousands separator in the amount and both yyyy-MM-dd and
            // MM/dd/yyyy dates; the query shows them normalized, the amount with five decimals and
            // Yes as true.
            var saved = admin.Post(awarded, new Dictionary<string, string> { { "tbFiscalYear", "2027" }, { "tbBaseAwardAmount", "50,000.25" }, { "tbDateNceRequested", "2027-03-04" }, { "tbDateNceDecided", "04/05/2027" }, { "ddlNceGranted", "Yes" }, { "tbFundComments", "Fund opened" } }, "btnSaveAward");
            Assert.Contains("Fund opened", saved.Html);
            Assert.Equal("2027|50000.25000|2027-03-04|2027-04-05|true", Db.Scalar("select FiscalYear || '|' || BaseAwardAmount || '|' || to_char(DateNceRequested, 'YYYY-MM-DD') || '|' || to_char(DateNceDecided, 'YYYY-MM-DD') || '|' || NceGranted from Gm_Submissions where SubmissionId = @p0", submissionId));
            // Reopened, the view shows both dates as MM/dd/yyyy and the amount with its separator
            // again.
            var reopened = admin.Get("/Applications/View.aspx?submissionId=" + submissionId).Html;
            Assert.Contains("value=\"03/04/2027\"", reopened);
            Assert.Contains("value=\"50,000.25\"", reopened);
        }

        [Fact]
        public void AdministratorDeletesRestoresUnlocksAndSeesHistory()
        {
            var form = AddGrantWithForm("Apps Manage Grant");
            var anna = AddApplicant("apps_anna");
            var annaSubmission = AddSubmission(form, anna, 2, 6);
            var bertSubmission = AddSubmission(form, AddApplicant("apps_bert"), 2, 6);
            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");

            var list = admin.Get("/Applications/List.aspx?formId=" + form.FormId + "&sortColumn=name&sortDirection=desc");
            // Sorting by name descending must put apps_bert ahead of apps_anna in the page.
            Assert.True(list.Html.IndexOf("apps_bert") < list.Html.IndexOf("apps_anna"));

            // Delete answers JSON with status ok and hides the row; showDeleted lists it again
            // with a restore link, and Restore brings it back.
            Assert.Contains("\"status\":\"ok\"", admin.Ajax(HttpMethod.Post, "/mvc/Submissions/Delete?submissionId=" + bertSubmission, NoFields).Html);
            Assert.DoesNotContain("apps_bert", admin.Get("/Applications/List.aspx?formId=" + form.FormId).Html);
            Assert.Contains("restore-link", admin.Get("/Applications/List.aspx?formId=" + form.FormId + "&showDeleted=true").Html);
            Assert.Contains("Application restored.", admin.Ajax(HttpMethod.Post, "/mvc/Submissions/Restore?submissionId=" + bertSubmission, NoFields).Html);
            Assert.Contains("apps_bert", admin.Get("/Applications/List.aspx?formId=" + form.FormId).Html);

            // Once a submission belongs to a round it can no longer be deleted.
            var round = Db.Scalar("insert into Gm_Rounds (GrantId, Number) values (@p0, 1) returning RoundId", form.GrantId);
            Db.Scalar("insert into Gm_RoundSubmissions (RoundId, SubmissionId) values (@p0, @p1)", round, annaSubmission);
            Assert.Contains("cannot be deleted", admin.Ajax(HttpMethod.Post, "/mvc/Submissions/Delete?submissionId=" + annaSubmission, NoFields).Html);

            // Changing to PendingApplicantUpdate turns the pair into 3|2 and asks the applicant by
            // mail for an update.
            var unlock = admin.Get("/mvc/Submissions/ChangeStatus?submissionId=" + annaSubmission + "&status=PendingApplicantUpdate");
            admin.Ajax(HttpMethod.Post, FormAction(unlock), unlock.FormFields());
            Assert.Equal("3|2", Status(annaSubmission));
            Assert.Contains(MailsTo("apps_anna@localhost"), m => m.Contains("needs an update before it can be reviewed"));

            Db.Scalar("update Gm_Users set DepartmentId = null where UserId = @p0", anna); // as after Users/Register.aspx
            // The history dialog must still render a row for a user whose department was cleared.
            var history = admin.Ajax(HttpMethod.Get, "/mvc/History/Show/?userId=" + anna);
            Assert.Contains("<td>Apps Manage Grant</td><td>Pending Applicant Update</td>", history.Html);
        }

        [Fact]
        public void AdministratorAwardsInBulkSendsAwardAndRegretMailsAndExports()
        {
            var form = AddGrantWithForm("Apps Award Grant");
            Db.Scalar("update Gm_Grants set AwardEmailSubject = 'Award: {GRANT_NAME}', AwardEmailTemplate = '<p>Congratulations</p>', RegretsEmailSubject = 'Regrets', RegretsEmailTemplate = '<p>We regret</p>' where GrantId = @p0", form.GrantId);
            var won = AddSubmission(form, AddApplicant("apps_won"), 2, 6);
            var lost = AddSubmission(form, AddApplicant("apps_lost"), 2, 6);
            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");

            var list = admin.Get("/Applications/List.aspx?formId=" + form.FormId);
            // The selected ids travel in hfSelectedSubmissions; an empty status choice is a no-op
            // here as well.
            Assert.Equal(System.Net.HttpStatusCode.OK, admin.Post(list, new Dictionary<string, string> { { "hfSelectedSubmissions", won.ToString() }, { "ddlStatus", "" } }, "btnSaveStatus").Status);
            Assert.Equal("2|6", Status(won));
            // Each post continues from the page the previous one returned.
            list = admin.Post(list, new Dictionary<string, string> { { "hfSelectedSubmissions", won.ToString() }, { "ddlStatus", "Awarded" } }, "btnSaveStatus");
            list = admin.Post(list, new Dictionary<string, string> { { "hfSelectedSubmissions", lost.ToString() }, { "ddlStatus", "NotFunded" } }, "btnSaveStatus");
            Assert.Equal("2|8", Status(won));
            // Awarded and NotFunded give the pairs 2|8 and 2|10.
            Assert.Equal("2|10", Status(lost));

            // The send links are postback links, so they are triggered by posting the __doPostBack
            // target that PostBackTarget extracts.
            list = admin.Post(list, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(list, "lbSendAward") } });
            list = admin.Post(list, new Dictionary<string, string> { { "__EVENTTARGET", PostBackTarget(list, "lbSendRegrets") } });
            Assert.Contains("(award sent)", list.Html);
            Assert.Contains("(regrets sent)", list.Html);
            // The award subject's {GRANT_NAME} placeholder is filled with the grant name and the
            // template body is sent as HTML.
            Assert.Contains(MailsTo("apps_won@localhost"), m => m.Contains("Subject: Award: Apps Award Grant") && m.Contains("<p>Congratulations</p>"));
            Assert.Contains(MailsTo("apps_lost@localhost"), m => m.Contains("<p>We regret</p>"));

            // The export is an HTML table with a fixed header row and one row per applicant.
            var export = admin.Get("/Applications/ListExport.aspx?grantId=" + form.GrantId);
            Assert.Contains("<tr><th>#</th><th>Name</th><th>Acad. Rank</th><th>Dept.</th><th>Status</th></tr>", export.Html);
            Assert.Contains("<td>Tester, apps_won</td>", export.Html);
            Assert.Contains("<td>Awarded</td>", export.Html);
        }

        [Fact]
        public void ApplicantRemovesAnUploadedFile()
        {
            var form = AddGrantWithForm("Apps Remove Grant");
            AddApplicant("apps_remove");
            AddApplicant("apps_stranger");
            var browser = new Browser();
            browser.SignIn("apps_remove", Password);
            var edit = browser.Get("/Applications/Edit.aspx?formId=" + form.FormId);
            // A secured PDF is refused even where the file is optional, and nothing is saved.
            Db.Scalar("update Gm_Objects set Properties = replace(Properties, '\"required\":true', '\"required\":false') where ObjectId = (select ObjectId from Gm_Fields where FieldId = @p0)", form.Fields["cv"]);
            Assert.Contains("It appears to be marked as a secure file.", browser.Post(edit, form.Answers("Study"), "btnSave", form.Files(Tuple.Create("cv.pdf", LockedPdf()))).Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Submissions where FormId = @p0", form.FormId));
            // A plain text CV is accepted and creates the submission.
            browser.Post(edit, form.Answers("Study"), "btnSave", form.Files(Cv));
            var submissionId = SubmissionOf(form, "apps_remove");
            var url = "/mvc/Submissions/DeleteAttachment?submissionId=" + submissionId + "&fieldId=" + form.Fields["cv"];
            // Attachments are stored under content/Attachments with the submission id padded to
            // nine digits and split into three 3-digit folders, then the field id and file name;
            // id 1234 gives 000/001/234.
            var file = Path.Combine(SiteFixture.Root, "content", "Attachments", submissionId.ToString("D9").Substring(0, 3), submissionId.ToString("D9").Substring(3, 3), submissionId.ToString("D9").Substring(6, 3), form.Fields["cv"].ToString(), "cv.txt");
            Assert.True(File.Exists(file));

            // Another applicant's delete request leaves the file in place.
            var stranger = new Browser();
            stranger.SignIn("apps_stranger", Password);
            stranger.Ajax(HttpMethod.Delete, url);
            Assert.True(File.Exists(file));

            Assert.Contains("DeleteAttachment?submissionId=" + submissionId, browser.Get("/Applications/Edit.aspx?submissionId=" + submissionId).Html);
            // The owner's delete removes the file, empties the stored answer and drops the delete
            // link from the edit page.
            browser.Ajax(HttpMethod.Delete, url);
            Assert.False(File.Exists(file));
            Assert.Equal("", Values(submissionId, "cv"));
            Assert.DoesNotContain("DeleteAttachment", browser.Get("/Applications/Edit.aspx?submissionId=" + submissionId).Html);
        }

        [Fact]
        public void OwnerDelegateAndAdministratorMayOpenASubmissionOthersMayNot()
        {
            var form = AddGrantWithForm("Apps Access Grant");
            var owner = AddApplicant("apps_owner");
            // Seeded with the pair that a first save produces in the status test.
            var submissionId = AddSubmission(form, owner, 1, 0);
            Db.Scalar("insert into Gm_Delegations (DelegateUserId, PrincipalUserId) values (@p0, @p1)", Db.AddUser("apps_ownersdelegate", Password), owner);
            AddApplicant("apps_other");
            var edit = "/Applications/Edit.aspx?submissionId=" + submissionId;
            var view = "/Applications/View.aspx?submissionId=" + submissionId;

            // The owner, the owner's delegate and the administrator all stay on the edit address
            // instead of being redirected.
            foreach (var login in new[] { "apps_owner", "apps_ownersdelegate", "admin" })
            {
                var browser = new Browser();
                browser.SignIn(login, login == "admin" ? "Admin#2026" : Password);
                Assert.Equal(edit, browser.Get(edit).Url);
            }
            var ownerBrowser = new Browser();
            ownerBrowser.SignIn("apps_owner", Password);
            Assert.Equal(view, ownerBrowser.Get(view).Url);

            // Any other applicant is sent to AccessDenied for the edit, view, notify and form list
            // pages.
            var other = new Browser();
            other.SignIn("apps_other", Password);
            Assert.Equal("/AccessDenied.aspx", other.Get(edit).Url);
            Assert.Equal("/AccessDenied.aspx", other.Get(view).Url);
            Assert.Equal("/AccessDenied.aspx", other.Get("/Applications/NotifyReferences.aspx?submissionId=" + submissionId).Url);
            Assert.Equal("/AccessDenied.aspx", other.Get("/Applications/List.aspx?formId=" + form.FormId).Url);
        }

        [Fact]
        public void StatusFollowsSaveSubmitConfidentialUploadUnlockAndResubmit()
        {
            var form = AddGrantWithForm("Apps Status Grant");
            AddApplicant("apps_status");
            var browser = new Browser();
            browser.SignIn("apps_status", Password);
            var edit = browser.Get("/Applications/Edit.aspx?formId=" + form.FormId);
            // A save that asks for the letter to be sent separately leaves the pair at 1|0.
            var saved = browser.Post(edit, form.Answers("Study", form.Reference("Dr Late", "apps_late@localhost")), "btnSave", form.Files(Cv));
            var submissionId = SubmissionOf(form, "apps_status");
            Assert.Equal("1|0", Status(submissionId));

            // Answering No keeps the reference mail unsent; the later submit sends it and gives
            // 2|11 rather than the 2|6 of the first test.
            var notify = browser.Post(saved, null, "btnNo");
            Assert.Empty(MailsTo("apps_late@localhost"));
            var again = browser.Get("/Applications/Edit.aspx?submissionId=" + submissionId);
            browser.Post(again, form.Answers("Study", form.Reference("Dr Late", "apps_late@localhost")), "btnSubmit");
            Assert.Equal("2|11", Status(submissionId));
            Assert.Single(MailsTo("apps_late@localhost"));

            // The upload token is read from the database instead of from the mail.
            var token = Db.Scalar("select UploadToken from Gm_SubmissionValues where SubmissionId = @p0 and FieldId = @p1", submissionId, form.Fields["letter"]);
            var reference = new Browser();
            var upload = reference.Get("/ConfidentialUpload.aspx?uploadToken=" + token);
            reference.Post(upload, null, "btnUpload", new Dictionary<string, Tuple<string, byte[]>> { { "fuFile", Tuple.Create("late.txt", Encoding.ASCII.GetBytes("late")) } });
            // The late upload on its own does not move the pair.
            Assert.Equal("2|11", Status(submissionId));

            var admin = new Browser();
            admin.SignIn("admin", "Admin#2026");
            // An administrator save then moves the pair to 2|6.
            admin.Post(admin.Get("/Applications/Edit.aspx?submissionId=" + submissionId), form.Answers("Study"), "btnSave");
            Assert.Equal("2|6", Status(submissionId));

            var unlock = admin.Get("/mvc/Submissions/ChangeStatus?submissionId=" + submissionId + "&status=PendingApplicantUpdate");
            admin.Ajax(HttpMethod.Post, FormAction(unlock), unlock.FormFields());
            // After the unlock to 3|2, the applicant's resubmit gives 4|7, unlike a first submit.
            Assert.Equal("3|2", Status(submissionId));
            browser.Post(browser.Get("/Applications/Edit.aspx?submissionId=" + submissionId), form.Answers("Study, revised"), "btnSubmit");
            Assert.Equal("4|7", Status(submissionId));
        }

        // ---- helpers ----

        private static readonly Dictionary<string, string> NoFields = new Dictionary<string, string>();

        /// <summary>
        /// Creates an applicant with the shared password and gives it a department and academic
        /// rank.
        /// </summary>
        private static int AddApplicant(string login)
        {
            var id = Db.AddUser(login, Password, applicant: true);
            Db.Scalar("update Gm_Users set DepartmentId = 1, AcademicRank = 'Professor' where UserId = @p0", id);
            return id;
        }

        /// <summary>
        /// Inserts an active submission created for and by the same user, with the given status
        /// pair and the current time as SubmittedAt, without going through the pages.
        /// </summary>
        private static int AddSubmission(AppForm form, int userId, int submissionStatus, int reviewStatus)
        {
            return (int)Db.Scalar("insert into Gm_Submissions (FormId, SubmissionStatus, ReviewStatus, Active, CreatedForUserId, CreatedByUserId, SubmittedAt) " +
                "values (@p0, @p1, @p2, true, @p3, @p3, now()) returning SubmissionId", form.FormId, submissionStatus, reviewStatus, userId);
        }

        /// <summary>
        /// Finds the submission by form and the login it was created for; when no row matches, the
        /// null result makes the int cast throw.
        /// </summary>
        private static int SubmissionOf(AppForm form, string login)
        {
            return (int)Db.Scalar("select s.SubmissionId from Gm_Submissions s join Gm_Users u on u.UserId = s.CreatedForUserId where s.FormId = @p0 and u.Login = @p1", form.FormId, login);
        }

        /// <summary>SubmissionStatus|ReviewStatus as stored.</summary>
        private static string Status(int submissionId)
        {
            // Postgres concatenation turns both integers into text, giving for example "2|6".
            return Db.Scalar("select SubmissionStatus || '|' || ReviewStatus from Gm_Submissions where SubmissionId = @p0", submissionId).ToString();
        }

        /// <summary>The stored answers of the named fields, each as its text, date, choice or box.</summary>
        private string Values(int submissionId, params string[] keys)
        {
            // For each key, coalesce picks the choice text, then the date as yyyy-MM-dd, then True
            // for a ticked box, then the plain string; a false box falls through, and a missing
            // row gives "", so Values(id, "title", "cv") yields "title text|file name".
            return string.Join("|", keys.Select(k => (Db.Scalar("select coalesce(c.Text, to_char(v.DateTimeValue, 'YYYY-MM-DD'), case when v.BoolValue then 'True' end, v.StringValue, '') " +
                "from Gm_SubmissionValues v join Gm_Fields f on f.FieldId = v.FieldId left join Gm_Choices c on c.ChoiceId = v.ChoiceId " +
                "where v.SubmissionId = @p0 and f.\"Key\" = @p1", submissionId, k) ?? "").ToString()));
        }

        /// <summary>The messages to the address that this test made the site send (mail/new/ outlives a run).</summary>
        private List<string> MailsTo(string address)
        {
            // Reads only files written since this test began, in write order, and keeps those with
            // a To: line containing the address.
            var folder = new DirectoryInfo(Path.Combine(SiteFixture.Root, "mail", "new"));
            return folder.GetFiles().Where(f => f.LastWriteTimeUtc >= started).OrderBy(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName))
                .Where(m => Regex.IsMatch(m, "^To: .*" + Regex.Escape(address), RegexOptions.Multiline)).ToList();
        }

        private static string Encoded(string html)
        {
            // Encodes the same way Answers sends the abstract, so a re-posted abstract matches the
            // one first saved.
            return Uri.EscapeDataString(html);
        }

        /// <summary>A PDF that opens without a password but is encrypted against changes.</summary>
        private static byte[] LockedPdf()
        {
            using (var stream = new MemoryStream())
            {
                var document = new iTextSharp.text.Document();
                var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                // A null user password lets the file open without one, while the owner password
                // and 128-bit encryption allow printing only; the upload check rejects this as a
                // secure file.
                writer.SetEncryption(null, Encoding.ASCII.GetBytes("owner"), iTextSharp.text.pdf.PdfWriter.ALLOW_PRINTING, iTextSharp.text.pdf.PdfWriter.STANDARD_ENCRYPTION_128);
                document.Open();
                document.Add(new iTextSharp.text.Paragraph("Locked"));
                document.Close();
                return stream.ToArray();
            }
        }

        private static string FormAction(Page dialog)
        {
            // Takes the first form's action attribute and decodes entities such as &amp; so the
            // address can be requested directly.
            return System.Net.WebUtility.HtmlDecode(Regex.Match(dialog.Html, "<form action=\"([^\"]*)\"").Groups[1].Value);
        }

        private static string PostBackTarget(Page page, string id)
        {
            // Finds the full postback name ending in $ and the given id inside the encoded
            // __doPostBack call, where &#39; is the encoded quote.
            return Regex.Match(page.Html, "__doPostBack\\(&#39;([^&]*\\$" + id + ")&#39;").Groups[1].Value;
        }

        /// <summary>
        /// A grant open for applications with a form holding every kind of object the builder
        /// offers, stored as the models serialize them.
        /// </summary>
        private static AppForm AddGrantWithForm(string grantName)
        {
            var form = new AppForm();
            // The application window runs from a day ago to thirty days ahead, so the form is open
            // now; the confidential upload mail templates use {GRANT_NAME}.
            form.GrantId = (int)Db.Scalar("insert into Gm_Grants (Name, GrantTypeId, ApplicationStartDate, ApplicationEndDate, ConfidentialUploadEmailSubject, ConfidentialUploadEmailTemplate) " +
                "values (@p0, 2, now() - interval '1 day', now() + interval '30 days', 'Letter for {GRANT_NAME}', '<p>Please upload the letter for {GRANT_NAME}.</p>') returning GrantId", grantName);
            form.FormId = (int)Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", form.GrantId);
            // Shared text box field properties: a 300 pixel width and an empty placeholder.
            var box = "{\"width\":300,\"placeHolder\":\"\"}";
            form.Add("SingleLineTextObject", Props("Project Title", true), "TextBoxField", "title", box);
            form.Add("EmailAddressObject", Props("Contact Email", false), "TextBoxField", "email", box);
            form.Add("DateObject", Props("Start Date", true), "DateField", "start", box);
            form.Add("ParagraphTextObject", Props("Abstract", true), "TextAreaField", "abstract", "{\"width\":400,\"height\":100}");
            var category = form.Add("DropDownObject", Props("Category", false), "DropDownField", "category", "{\"width\":200}");
            // Clinical sits at position 1 of two active choices; its ChoiceId is kept under the
            // key clinical beside the field ids.
            Db.Scalar("insert into Gm_Choices (FieldId, Text, Position, Active) values (@p0, 'Basic', 0, true), (@p0, 'Clinical', 1, true)", form.Fields["category"]);
            form.Fields["clinical"] = (int)Db.Scalar("select ChoiceId from Gm_Choices where FieldId = @p0 and Text = 'Clinical'", form.Fields["category"]);
            // The checkboxes object holds two fields, and Answers ticks only cancer.
            var areas = form.Add("CheckboxesObject", Props("Areas", false, ",\"layoutColumns\":2"), "CheckboxField", "cancer", "{\"labelText\":\"Cancer\"}");
            form.AddField(areas, "CheckboxField", "cardiology", "{\"labelText\":\"Cardiology\"}");
            // The table object has one row of two columns, Item and Amount, each a text box field.
            var budget = form.Add("TableObject", Props("Budget", false, ",\"columns\":[{\"id\":1,\"title\":\"Item\"},{\"id\":2,\"title\":\"Amount\"}],\"rows\":1"), "TextBoxField", "item", box);
            form.AddField(budget, "TextBoxField", "amount", box);
            form.Add("FileUploadObject", Props("CV", true, ",\"fileFormats\":\"txt, pdf\""), "FileUploadField", "cv", "{\"width\":300}");
            // canSendSeparately on the letter enables the reference flow used by the notify and
            // upload tests.
            form.Add("FileUploadObject", Props("Reference Letter", true, ",\"canSendSeparately\":true"), "FileUploadField", "letter", "{\"width\":300}");
            // Static objects get no field, so field type, key and field properties are null and
            // the object is named by its type.
            form.Add("PredefinedTextObject", "{\"bodyText\":\"<p>Answer every question.</p>\",\"infoText\":\"\",\"hideOnPdf\":false}", null, null, null);
            form.Add("SeparatorObject", "{}", null, null, null);
            form.Add("LineBreakObject", "{}", null, null, null);
            form.Add("PageBreakObject", "{}", null, null, null);
            form.Add("PdfAnchorObject", "{\"labelText\":\"Attachments\"}", null, null, null);
            // administratorOnly marks Internal Code, which the first test expects applicants not
            // to see.
            form.Add("SingleLineTextObject", Props("Internal Code", false, ",\"administratorOnly\":true"), "TextBoxField", "internal", box);
            return form;
        }

        private static string Props(string label, bool required, string more = "")
        {
            // Builds the JSON the label-bearing objects store; more is spliced in before the
            // closing brace, so it must begin with a comma.
            return "{\"labelText\":\"" + label + "\",\"labelFormatting\":{\"bold\":false,\"italics\":false,\"underline\":false},\"infoText\":\"\",\"required\":" + (required ? "true" : "false") + more + "}";
        }

        /// <summary>
        /// Holds a seeded form's ids, its field ids by key plus the clinical choice id, and a
        /// running object position.
        /// </summary>
        private class AppForm
        {
            public int GrantId;
            public int FormId;
            public readonly Dictionary<string, int> Fields = new Dictionary<string, int>();
            /// <summary>
            /// The abstract carries markup and a percent sign, so it is posted URL-encoded and must
            /// come back unchanged.
            /// </summary>
            public readonly string Abstract = "<p>We <b>study</b> 50% of hearts</p>";
            private int position;

            public int Add(string objectType, string properties, string fieldType, string key, string fieldProperties)
            {
                // Object positions start at 1 and rise by one per object; Name is the field key,
                // or the type for static objects.
                var objectId = (int)Db.Scalar("insert into Gm_Objects (ObjectType, Name, Position, FormId, Properties) values (@p0, @p1, @p2, @p3, @p4) returning ObjectId",
                    objectType, key ?? objectType, ++position, FormId, properties);
                if (fieldType != null) AddField(objectId, fieldType, key, fieldProperties);
                return objectId;
            }

            public void AddField(int objectId, string fieldType, string key, string properties)
            {
                // A field's position is the count of entries already recorded across the whole
                // form, so the clinical choice id in the same dictionary also raises later
                // positions.
                Fields[key] = (int)Db.Scalar("insert into Gm_Fields (FieldType, \"Key\", Name, Position, ObjectId, Properties) values (@p0, @p1, @p1, @p2, @p3, @p4) returning FieldId",
                    fieldType, key, Fields.Count, objectId, properties);
            }

            public string Field(string key)
            {
                // Posted inputs are named Field followed by the field id.
                return "Field" + Fields[key];
            }

            /// <summary>
            /// A complete set of answers as the page's scripts post them: the date from the date
            /// picker (yyyy-MM-dd) and the paragraph text URL-encoded.
            /// </summary>
            public Dictionary<string, string> Answers(string title, Dictionary<string, string> more = null)
            {
                // The category answer is the Clinical choice id, and cancer posts "on" as a ticked
                // checkbox does.
                var answers = new Dictionary<string, string>
                {
                    { Field("title"), title }, { Field("email"), "pi@example.org" }, { Field("start"), "2027-02-01" },
                    { Field("abstract"), Uri.EscapeDataString(Abstract) }, { Field("category"), Fields["clinical"].ToString() },
                    { Field("cancer"), "on" }, { Field("item"), "Microscope" }, { Field("amount"), "1200" }
                };
                // Entries in more replace or add to the defaults.
                foreach (var pair in more ?? new Dictionary<string, string>()) answers[pair.Key] = pair.Value;
                return answers;
            }

            public Dictionary<string, Tuple<string, byte[]>> Files(Tuple<string, byte[]> cv, Tuple<string, byte[]> letter = null)
            {
                // The CV is always attached; the letter only when one is given.
                var files = new Dictionary<string, Tuple<string, byte[]>> { { Field("cv"), cv } };
                if (letter != null) files[Field("letter")] = letter;
                return files;
            }

            public Dictionary<string, string> Reference(string name, string email)
            {
                // The letter field's send-separately checkbox and reference name and email inputs,
                // each named by the letter field id.
                return new Dictionary<string, string>
                {
                    { "SendSeparatelyField" + Fields["letter"], "on" }, { "ReferenceNameField" + Fields["letter"], name }, { "ReferenceEmailField" + Fields["letter"], email }
                };
            }
        }
    }
}
