/*
 * Lists the submissions made against one form as rows of an HTML table and handles the bulk and
 * per-row actions taken on them. OnInit reads the form id, sort column, sort direction and
 * show-deleted flag from the query string. OnLoad then loads the form with its grant, the matching
 * submissions and their comments, sorts the submissions and writes each one as markup into a
 * literal. Postback handlers run after OnLoad, so they can use the form it loaded; each changes
 * submissions in its own transaction and redirects back to the list. OnPreRender builds the links,
 * sort headers and status choices from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator)]
    public class List : GmPage
    {
        /// <summary>
        /// Server controls declared by the page markup and bound by name; the handlers below read
        /// the hidden fields, which client script fills before posting back.
        /// </summary>
        protected Literal ltrGrantName;
        protected HyperLink hlGoToManageRounds;
        protected HyperLink hlShowDeleted;
        protected HiddenField hfFormHasEmailAddressObject;
        protected Literal ltrCountTop;
        protected HyperLink hlExportApplicants;
        protected HyperLink hlExportApplications;
        protected LinkButton lbSendAward;
        protected LinkButton lbSendRegrets;
        protected HyperLink hlSortSubmitted;
        protected HyperLink hlSortName;
        protected HyperLink hlSortAcademicRank;
        protected HyperLink hlSortDepartment;
        protected HyperLink hlSortStatus;
        protected Literal ltrDataRows;
        protected HiddenField hfSelectedSubmissions;
        protected DropDownList ddlStatus;
        protected Button btnSaveStatus;
        protected Literal ltrCountBottom;
        protected HiddenField hfDeleteId;
        protected HiddenField hfRestoreId;
        protected HiddenField hfUnlockId;
        protected Button btnDelete;
        protected Button btnRestore;
        protected Button btnUnlock;
        /// <summary>
        /// Set by LoadSubmissions during OnLoad, with its Grant fetched eagerly; OnPreRender,
        /// SaveStatusHandler and the send methods read form.Grant, so they depend on OnLoad having
        /// run first.
        /// </summary>
        private Form form = null;
        /// <summary>
        /// Stays null when the query string has no formId; every query and every URL built here
        /// filters on or carries this value.
        /// </summary>
        private int? formId;
        /// <summary>
        /// The defaults apply when the query string gives no sort, which means name ascending;
        /// OnInit overwrites them from the request.
        /// </summary>
        private string sortColumn = "name";
        private SortDirection sortDirection = SortDirection.Ascending;
        private bool showDeleted = false;
        /// <summary>
        /// Redirect target after each postback; it keeps formId and the show-deleted flag but drops
        /// the sort parameters, so the reloaded list falls back to sorting by name ascending.
        /// </summary>
        private string SamePageUrl
        {
            get
            {
                if (showDeleted)
                    return string.Format("~/Applications/List.aspx?formId={0}&showDeleted=true", formId);
                else
                    return string.Format("~/Applications/List.aspx?formId={0}", formId);
            }
        }

        /// <summary>
        /// Runs before OnLoad so that LoadSubmissions already sees the requested form, sort and
        /// filter.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Without this guard formId stays null; the parse result is stored as it comes back.
            if (!string.IsNullOrEmpty(Request.QueryString["formId"]))
                formId = ValueHelper.ToNullableInt(Request.QueryString["formId"]);

            // The column name is lower-cased so that, for example, "Name" and "name" both match
            // the keys tested in SortSubmissions and SortColumnUrl.
            if(StringExtensions.IsNotNullOrEmpty(Request.QueryString["sortColumn"]))
            {
                sortColumn = Request.QueryString["sortColumn"].ToLower();
                Session["ApplicationSortColumn"] = sortColumn;
            }
            if(StringExtensions.IsNotNullOrEmpty(Request.QueryString["sortDirection"]))
            {
                // Only "asc", in any letter case, gives ascending; any other non-empty value such
                // as "desc" or "x" gives descending.
                if( Request.QueryString["sortDirection"].ToLower() == "asc")
                    sortDirection = SortDirection.Ascending;
                else
                    sortDirection = SortDirection.Descending;
                Session["ApplicationSortDirection"] = sortDirection;
            }

            // Only the literal value "true", in any case, turns the flag on; a missing or
            // different value keeps deleted submissions hidden.
            if (!string.IsNullOrEmpty(Request.QueryString["showDeleted"]) && Request.QueryString["showDeleted"].ToLower() == "true")
            {
                showDeleted = true;
            }
        }

        /// <summary>
        /// The rows are rebuilt on every request, postbacks included, so the handlers that follow
        /// have form set and the page shows current data.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            LoadSubmissions();
        }

        /// <summary>
        /// Runs after the postback handlers, so these links are built only for requests that were
        /// not redirected away.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            hlGoToManageRounds.NavigateUrl = "~/Rounds/List.aspx?grantId=" + form.Grant.Id;
            // The link's target and style depend only on showDeleted: when deleted rows are shown
            // it gets the "active" class and a URL that hides them, and otherwise a URL that shows
            // them.
            if (showDeleted)
            {
                hlShowDeleted.CssClass = showDeleted ? "btn active" : "btn";
                hlShowDeleted.NavigateUrl = ShowDeletedUrl();
            }
            else
            {
                hlShowDeleted.CssClass = showDeleted ? "btn active" : "btn";
                hlShowDeleted.NavigateUrl = ShowDeletedUrl();
            }

            hlExportApplicants.Text = "Export Applicants";
            // The ticks value is added so that each rendered page links to a different URL, which
            // keeps a browser from reusing an earlier export.
            hlExportApplicants.NavigateUrl = string.Format("~/Applications/ListExport.aspx?grantId={0}&_={1}", form.Grant.Id, DateTime.Now.Ticks);

            hlExportApplications.Text = "Export Applications";
            hlExportApplications.NavigateUrl = string.Format("~/Applications/Print.aspx?grantId={0}&_={1}", form.Grant.Id, DateTime.Now.Ticks);

            lbSendAward.Text = "Send Award";
            lbSendRegrets.Text = "Send Regrets";

            // Each header link flips the direction when it names the column already sorted and
            // asks for ascending otherwise; see SortColumnUrl.
            hlSortSubmitted.NavigateUrl = SortColumnUrl("submitted");
            hlSortName.NavigateUrl = SortColumnUrl("name");
            hlSortAcademicRank.NavigateUrl = SortColumnUrl("academicrank");
            hlSortDepartment.NavigateUrl = SortColumnUrl("department");
            hlSortStatus.NavigateUrl = SortColumnUrl("status");

            // The blank first item is how SaveStatusHandler tells that no status was chosen; each
            // other item shows the Wordify text and posts the enum name, which Enum.Parse turns
            // back into the value.
            ddlStatus.Items.Add(string.Empty);
            ddlStatus.Items.Add(new ListItem(ReviewStatus.Awarded.Wordify(), ReviewStatus.Awarded.ToString()));
            ddlStatus.Items.Add(new ListItem(ReviewStatus.NotFunded.Wordify(), ReviewStatus.NotFunded.ToString()));
        }

        /// <summary>
        /// Sends award emails for the form and shows any per-applicant failures together before
        /// returning to the list.
        /// </summary>
        protected void SendAllAwardsHandler(object sender, EventArgs e)
        {
            var errorOutput = SendAllAwards();

            if (errorOutput.Count > 0)
            {
                // Each message already ends in "<br>", so joining with an empty separator still
                // puts one failure on each line.
                FlashError(String.Join("", errorOutput.ToArray()));
            }

            Response.Redirect(SamePageUrl);
        }

        protected void SendAllRegretsHandler(object sender, EventArgs e)
        {
            var errorOutput = SendAllRegrets();

            if(errorOutput.Count > 0)
            {
                FlashError(String.Join("", errorOutput.ToArray()));
            }

            Response.Redirect(SamePageUrl);
        }

        /// <summary>
        /// Marks the submission inactive instead of removing its record, so RestoreHandler can undo
        /// it and the show-deleted view can still list it.
        /// </summary>
        protected void DeleteHandler(object sender, EventArgs e)
        {
            // The hidden field holds the id picked on the client; when it is empty, nothing is
            // changed and the page just reloads.
            int? appId = ValueHelper.ToNullableInt(hfDeleteId.Value);
            if (appId.HasValue)
            {
                using (var tx = DbSession.BeginTransaction())
                {
                    Submission submission = DbSession.Get<Submission>(appId);
                    submission.Active = false;
                    DbSession.SaveOrUpdate(submission);
                    tx.Commit();
                }
                // The field is cleared so the same id is not carried into the next post.
                hfDeleteId.Value = string.Empty;
            }
            Response.Redirect(SamePageUrl);
        }

        /// <summary>
        /// Mirror of DeleteHandler: sets Active back to true so the row shows up again in the
        /// default list.
        /// </summary>
        protected void RestoreHandler(object sender, EventArgs e)
        {
            int? appId = ValueHelper.ToNullableInt(hfRestoreId.Value);
            if (appId.HasValue)
            {
                using (var tx = DbSession.BeginTransaction())
                {
                    Submission submission = DbSession.Get<Submission>(appId);
                    submission.Active = true;
                    DbSession.SaveOrUpdate(submission);
                    tx.Commit();
                }
                hfRestoreId.Value = string.Empty;
            }
            Response.Redirect(SamePageUrl);
        }

        /// <summary>
        /// Unlocking sends a submitted application back to its applicant: the submission is marked
        /// Returned and its review status set to PendingApplicantUpdate in one transaction.
        /// </summary>
        protected void UnlockHandler(object sender, EventArgs e)
        {
            int? appId = ValueHelper.ToNullableInt(hfUnlockId.Value);
            if (appId.HasValue)
            {
                using (var tx = DbSession.BeginTransaction())
                {
                    Submission submission = DbSession.Get<Submission>(appId);
                    submission.SubmissionStatus = SubmissionStatus.Returned;
                    submission.ReviewStatus = ReviewStatus.PendingApplicantUpdate;
                    DbSession.SaveOrUpdate(submission);
                    tx.Commit();
                }
                hfUnlockId.Value = string.Empty;
            }
            Response.Redirect(SamePageUrl);
        }

        /// <summary>
        /// Applies the status picked in the drop-down to every row checked on the client and, for
        /// awards, fills in missing award terms from the grant.
        /// </summary>
        protected void SaveStatusHandler(object sender, EventArgs e)
        {
            // The blank first item chooses no status: nothing to save.
            if (ddlStatus.SelectedValue.IsNullOrEmpty()) Response.Redirect(SamePageUrl);

            // The hidden field holds the checked ids joined by commas, for example "12,15,40",
            // which becomes the list 12, 15, 40 used in the In restriction.
            string[] selection = hfSelectedSubmissions.Value.Split(',');

            List<int> selectedIds = selection.Select(x => x.ToInt()).ToList();

            List<Submission> submissions = DbSession
                .CreateCriteria<Submission>()
                .Add(Restrictions.In("Id", selectedIds.ToArray()))
                .List<Submission>()
                .ToList();

            // The drop-down value is an enum name written in OnPreRender, so parsing it gives back
            // the same ReviewStatus.
            ReviewStatus status = (ReviewStatus)Enum.Parse(typeof(ReviewStatus), ddlStatus.SelectedValue);
            foreach (Submission submission in submissions)
            {
                submission.ReviewStatus = status;
                // The ?? operator keeps any value the submission already has and takes the grant's
                // value only where the field is null; for example a submission with no
                // AwardStartDate gets form.Grant.AwardStart, while one that already has a date
                // keeps it.
                if (status == ReviewStatus.Awarded)
                {
                    submission.AwardStartDate = submission.AwardStartDate ?? form.Grant.AwardStart;
                    submission.AwardEndDate = submission.AwardEndDate ?? form.Grant.AwardEnd;
                    submission.TotalAnnualCost = submission.TotalAnnualCost ?? form.Grant.TotalAnnualCosts;
                    submission.TotalAwardAmount = submission.TotalAwardAmount ?? form.Grant.TotalAwardAmount;
                    submission.AwardDurationYears = submission.AwardDurationYears ?? form.Grant.AwardDurationYears;
                }
                // Each submission is saved in its own transaction, so changes to earlier
                // submissions stay committed if a later save throws.
                using (var tx = DbSession.BeginTransaction())
                {
                    DbSession.Save(submission);
                    tx.Commit();
                }
            }
            Response.Redirect(SamePageUrl);
        }

        /// <summary>
        /// Loads all data for the page in one transaction and renders the table body as a markup
        /// string; the count text and grant name are filled from the same results.
        /// </summary>
        private void LoadSubmissions()
        {
            form = null;
            List<Submission> submissions = null;
            List<Comment> comments = null;
            using (DbSession.BeginTransaction())
            {
                form = DbSession
                    .CreateCriteria<Form>()
                    .Add(Restrictions.Eq("Id", formId))
                    .SetFetchMode("Grant", NHibernate.FetchMode.Eager)
                    .UniqueResult<Form>();

                var submissionsCriteria = DbSession
                    .CreateCriteria<Submission>()
                    .Add(Restrictions.Eq("Form.Id", formId));

                // After the grant's application window has closed, submissions still in NoStatus
                // or Saved are left out of the list, so only those that moved past saving show up.
                if (form.Grant.ApplicationAcceptanceEndDate < DateTime.Now)
                {
                    submissionsCriteria.Add(Restrictions.Not(Restrictions.Eq("SubmissionStatus", SubmissionStatus.NoStatus)));
                    submissionsCriteria.Add(Restrictions.Not(Restrictions.Eq("SubmissionStatus", SubmissionStatus.Saved)));
                }

                // By default only active submissions are listed; with showDeleted the filter is
                // dropped, so active and deleted rows show together.
                if (!showDeleted)
                    submissionsCriteria.Add(Restrictions.Eq("Active", true));

                // The applicant and creator are fetched eagerly because each rendered row and the
                // sort keys read CreatedFor, and delegate rows read CreatedBy.
                submissions = submissionsCriteria
                    .SetFetchMode("CreatedBy", NHibernate.FetchMode.Eager)
                    .SetFetchMode("CreatedFor", NHibernate.FetchMode.Eager)
                    .List<Submission>()
                    .ToList();

                // Sorting happens in memory after the query, because the sort keys (for example
                // OverallStatus and the applicant's full name) are computed from the loaded
                // objects.
                submissions = SortSubmissions(submissions).ToList();

                // Comments for all listed submissions are loaded in one query and grouped per row
                // while writing, instead of one query per row.
                comments = DbSession
                    .CreateCriteria<Comment>()
                    .Add(Restrictions.In("Submission.Id", submissions.ConvertAll(x => x.Id)))
                    .List<Comment>()
                    .ToList();
            }

            ltrGrantName.Text = form.Grant.Name;
            ltrCountTop.Text = ltrCountBottom.Text = CountText(submissions);

            var sb = new StringBuilder();
            // Fragment conformance lets the writer emit many sibling tr elements with no single
            // root, which document conformance would reject; the declaration is left out because
            // the output is placed inside an existing page.
            var settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Fragment
            };
            var writer = XmlWriter.Create(sb, settings);
            for (var i = 0; i < submissions.Count; i++)
            {
                var submission = submissions[i];

                // Each row carries its id and applicant email as data attributes and the draft and
                // inactive classes from RowCssClass for use by client script and styles.
                writer.WriteStartElement("tr");
                writer.WriteAttributeString("data-id", submission.Id.ToString());
                writer.WriteAttributeString("data-email-address", submission.CreatedFor.Email);
                writer.WriteAttributeString("class", RowCssClass(submission));

                writer.WriteStartElement("td");
                // The checkbox value is the submission id; client script gathers the checked
                // values into hfSelectedSubmissions for SaveStatusHandler.
                writer.WriteStartElement("input");
                writer.WriteAttributeString("type", "checkbox");
                writer.WriteAttributeString("class", "submission-selection");
                writer.WriteAttributeString("value", submission.Id.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement(); // </td>

                writer.WriteStartElement("td");
                // Submissions never submitted get an empty date, but the cell still carries the
                // hidden id input.
                if (submission.SubmittedAt != null)
                {
                    writer.WriteString(submission.SubmittedAt.Value.ToString("MM/dd/yyyy"));
                }
                writer.WriteStartElement("input");
                writer.WriteAttributeString("type", "hidden");
                writer.WriteAttributeString("class", "data-id");
                writer.WriteAttributeString("value", submission.Id.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement(); // </td>

                // Applicant Name
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "history-column");
                writer.WriteStartElement("a");
                // The applicant name links to that user's history page, using the CreatedFor
                // user's id.
                writer.WriteAttributeString("href", GetWebRoot() + string.Format("/mvc/History/Show/?userId={0}", submission.CreatedFor.Id));
                writer.WriteString(submission.CreatedFor.FullNameAndDegrees);
                writer.WriteEndElement();

                // When a delegate submitted on the applicant's behalf, the delegate's name is
                // shown under the applicant's.
                if (submission.SubmittedByDelegate)
                {
                    writer.WriteStartElement("div");
                    writer.WriteAttributeString("class", "delegate-name");
                    writer.WriteString(submission.CreatedBy.FullNameAndDegrees);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement(); // </td>

                // Academic Rank
                writer.WriteStartElement("td");
                // A submitted application shows the rank stored on the submission; one not yet
                // submitted shows the applicant's current rank from their profile.
                if (submission.Submitted)
                {
                    writer.WriteString(submission.AcademicRank);
                }
                else
                {
                    writer.WriteString(submission.CreatedFor.AcademicRank);
                }
                writer.WriteEndElement();

                // College and Department
                writer.WriteStartElement("td");
                if (submission.Submitted)
                {
                    writer.WriteString(submission.Department);
                }
                else
                {
                    // Users without a department leave the cell empty instead of failing on a null
                    // Department.
                    if (submission.CreatedFor.Department != null)
                        writer.WriteString(submission.CreatedFor.Department.Name);
                }
                writer.WriteEndElement();

                // Comments
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "collapsed");

                // The toggle and comment list are written only for submissions with at least one
                // comment; the cell keeps the "collapsed" class either way.
                if (comments.Any(x => x.Submission.Id == submission.Id))
                {
                    writer.WriteRaw("<div class=\"toggle\"></div>");
                    writer.WriteStartElement("div");
                    writer.WriteAttributeString("class", "comment-list");
                    foreach (Comment comment in comments.Where(x => x.Submission.Id == submission.Id))
                    {
                        writer.WriteStartElement("div");
                        writer.WriteAttributeString("class", "comment-heading");
                        // Each comment gets a heading with its time in 12-hour form, for example
                        // "03/14/2024 02:05 PM", followed by its text written as markup.
                        writer.WriteString(comment.CreatedAt.ToString("MM/dd/yyyy hh:mm tt"));
                        writer.WriteEndElement();
                        writer.WriteRaw(comment.Text);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // Status
                writer.WriteStartElement("td");
                // When the award or regrets email has been recorded as sent, a subtext line says
                // so under the status; otherwise only the status is written.
                if(submission.ReviewStatus == ReviewStatus.Awarded && submission.AwardSent)
                {
                    writer.WriteRaw(submission.OverallStatus);
                    writer.WriteStartElement("div");
                    writer.WriteAttributeString("class", "status-subtext");
                    writer.WriteRaw("(award sent)");
                    writer.WriteEndElement();
                }
                else if (submission.ReviewStatus == ReviewStatus.NotFunded && submission.RegretsSent)
                {
                    writer.WriteRaw(submission.OverallStatus);
                    writer.WriteStartElement("div");
                    writer.WriteAttributeString("class", "status-subtext");
                    writer.WriteRaw("(regrets sent)");
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteRaw(submission.OverallStatus);
                }            
                writer.WriteEndElement();

                // Unlock Link
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "action");
                // Only submitted applications get an unlock link; other rows get a non-breaking
                // space so the cell is not empty.
                if (submission.Submitted)
                {
                    writer.WriteStartElement("a");
                    writer.WriteAttributeString("class", "action-link unlock-link");
                    writer.WriteAttributeString("href", GetWebRoot() + "/mvc/Submissions/ChangeStatus?submissionId=" + submission.Id);
                    writer.WriteAttributeString("title", "Unlock");
                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteRaw("&nbsp;");
                }
                writer.WriteEndElement();

                // View Link
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "action");
                writer.WriteStartElement("a");
                writer.WriteAttributeString("class", "action-link view-link");
                writer.WriteAttributeString("href", GetWebRoot() + "/Applications/View.aspx?submissionId=" + submission.Id);
                writer.WriteAttributeString("title", "View");
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Save Link
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "action");
                writer.WriteStartElement("a");
                writer.WriteAttributeString("class", "action-link save-link");
                writer.WriteAttributeString("href", GetWebRoot() + "/Applications/Print.aspx?submissionId=" + submission.Id);
                writer.WriteAttributeString("title", "Save");
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Delete or Restore
                writer.WriteStartElement("td");
                writer.WriteAttributeString("class", "action");
                writer.WriteStartElement("a");
                // Active rows get a delete link and inactive ones a restore link, so each row
                // offers only the action that fits its state.
                if (submission.Active)
                {
                    writer.WriteAttributeString("class", "action-link delete-link");
                    writer.WriteAttributeString("href", GetWebRoot() + "/mvc/Submissions/Delete?submissionId=" + submission.Id);
                    writer.WriteAttributeString("title", "Delete");
                }
                else
                {
                    writer.WriteAttributeString("class", "action-link restore-link");
                    writer.WriteAttributeString("href", GetWebRoot() + "/mvc/Submissions/Restore?submissionId=" + submission.Id);
                    writer.WriteAttributeString("title", "Restore");
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            // The writer buffers output, so it must be flushed before the builder's text is read;
            // otherwise the last rows could be missing.
            writer.Flush();
            ltrDataRows.Text = sb.ToString();
        }

        /// <summary>
        /// Sends award emails to each awarded submission of this form that has no award log entry
        /// yet, and records each send as a comment and a log entry. Returns one message per failed
        /// applicant.
        /// </summary>
        private List<string> SendAllAwards()
        {
            List<string> errorMessages = new List<string>();
            // This query has no Active filter, so deleted submissions with an Awarded status are
            // included too.
            var submissions = DbSession.CreateCriteria<Submission>()
                .Add(Restrictions.Eq("Form.Id", formId))
                .Add(Restrictions.Eq("ReviewStatus", ReviewStatus.Awarded)).List<Submission>().ToList();
            var submissionIds = submissions.Select(s => s.Id).ToArray();
            // Existing award log entries are read up front so that a submission already notified
            // is skipped; running the action twice sends each email once.
            var logEntries = DbSession.CreateCriteria<NotificationLogEntry>().Add(Restrictions.In("Submission.Id", submissionIds))
                .Add(Restrictions.Eq("Type", NotificationType.Award))
                .List<NotificationLogEntry>()
                .ToList();

            foreach (var submission in submissions)
            {
                // create notification log entry and new comment, don't resend if already sent
                var logEntry = logEntries.FirstOrDefault(le => le.Submission.Id == submission.Id);
                // Nothing is sent when the grant has no award template, even for submissions not
                // yet notified.
                if (logEntry == null && form.Grant.AwardEmailTemplate.IsNotNullOrEmpty())
                {
                    try {
                        // The email is sent before anything is saved; if sending throws, no
                        // comment, log entry or AwardSent flag is written, so a later run tries
                        // again.
                        EmailHelper.SendAwardEmail(form.Grant, submission);
                        var grant = submission.Form.Grant;
                        var emailTemplate = new EmailTemplate(grant.AwardEmailSubject,
                                                              grant.AwardEmailTemplate);
                        // The comment keeps a copy of the rendered email body, so the message sent
                        // appears in the row's comment list.
                        var comment = new Comment
                        {
                            Submission = submission,
                            Timestamp = DateTime.Now,
                            Text =
                                emailTemplate.RenderBody(grant.Name,
                                                         grant.SponsorName, submission.CreatedFor, submission)
                        };
                        var newLogEntry = new NotificationLogEntry()
                        {
                            Submission = submission,
                            Type = NotificationType.Award,
                            Timestamp = DateTime.Now
                        };

                        submission.AwardSent = true;
                        // The comment, log entry and AwardSent flag are committed together, so the
                        // "(award sent)" subtext and the skip on resend stay in step.
                        using (var tx = DbSession.BeginTransaction()) {
                            DbSession.Save(comment);
                            DbSession.Save(newLogEntry);
                            DbSession.Save(submission);
                            tx.Commit();
                        }
                    }
                    catch(Exception) {
                        errorMessages.Add(String.Format("Error sending award email to {0} <br>", submission.CreatedFor.FullName)); 
                    }
                }
            }

            return errorMessages;
        }

        /// <summary>
        /// Same flow as SendAllAwards, but for NotFunded submissions, the regrets template and log
        /// entries of type Regrets, setting RegretsSent instead.
        /// </summary>
        private List<string> SendAllRegrets()
        {
            List<string> errorMessages = new List<string>();
            var submissions = DbSession.CreateCriteria<Submission>()
                .Add(Restrictions.Eq("Form.Id", formId))
                .Add(Restrictions.Eq("ReviewStatus", ReviewStatus.NotFunded)).List<Submission>().ToList();
            var submissionIds = submissions.Select(s => s.Id).ToArray();
            var logEntries = DbSession.CreateCriteria<NotificationLogEntry>().Add(Restrictions.In("Submission.Id", submissionIds))
                .Add(Restrictions.Eq("Type", NotificationType.Regrets))
                .List<NotificationLogEntry>()
                .ToList();

            foreach (var submission in submissions)
            {
                // create notification log entry and new comment, don't resend if already sent
                var logEntry = logEntries.FirstOrDefault(le => le.Submission.Id == submission.Id);
                // A missing regrets template skips every submission, and a Regrets log entry skips
                // that one submission.
                if (logEntry == null && form.Grant.RegretsEmailTemplate.IsNotNullOrEmpty())
                {
                    try {
                        // As with awards, the email goes out first and the records are saved only
                        // if sending did not throw.
                        EmailHelper.SendRegretsEmail(form.Grant, submission);
                        var grant = submission.Form.Grant;
                        var emailTemplate = new EmailTemplate(grant.RegretsEmailSubject,
                                                              grant.RegretsEmailTemplate);
                        var comment = new Comment
                        {
                            Submission = submission,
                            Timestamp = DateTime.Now,
                            Text =
                                emailTemplate.RenderBody(grant.Name,
                                                         grant.SponsorName, submission.CreatedFor, submission)
                        };
                        var newLogEntry = new NotificationLogEntry()
                        {
                            Submission = submission,
                            Type = NotificationType.Regrets,
                            Timestamp = DateTime.Now
                        };

                        submission.RegretsSent = true;
						
                        using (var tx = DbSession.BeginTransaction()) {
                            DbSession.Save(comment);
                            DbSession.Save(newLogEntry);
							DbSession.Save(submission);
							tx.Commit();
						}
					}
                    catch (Exception)
                    {
                        errorMessages.Add(String.Format("Error sending regrets email to {0} <br>", submission.CreatedFor.FullName));
                    }
                }
            }

            return errorMessages;
        }

        private void WriteBooleanColumn(XmlWriter writer, string cssClass, bool? value)
        {
            writer.WriteStartElement("td");
            writer.WriteAttributeString("class", cssClass);
            if (value.GetValueOrDefault(false))
            {
                writer.WriteRaw("<div class=\"checkbox-checked\">&nbsp;</div>");
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        private void WriteStringColumn(XmlWriter writer, string value)
        {
            writer.WriteStartElement("td");
            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteString(value);
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        private void WriteDateTimeColumn(XmlWriter writer, DateTime? value)
        {
            writer.WriteStartElement("td");
            if (value.HasValue)
            {
                writer.WriteString(value.Value.ToString("MM/dd/yyyy"));
            }
            else
            {
                writer.WriteRaw("&nbsp;");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Counts the listed submissions by review status and formats them into one summary line
        /// used both above and below the table.
        /// </summary>
        private string CountText(List<Submission> submissions)
        {
            int accepted =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Accepted);
            int alternate =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Alternate);
            int awarded =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Awarded);
            int deferred =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Deferred);
            int notEligable =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.NotEligible);
            int notFunded =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.NotFunded);
            int pendingApplicantUpdate =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.PendingApplicantUpdate);
            int pendingDocuments =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.PendingDocuments);
            int pendingWELVIRIOUpdate =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.PendingWelvirioUpdate);
            int resubmitted =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Resubmitted);
            // Since && binds tighter than ||, this counts Submitted reviews plus those with
            // NoStatus whose submission status is Submitted; for example one Submitted and two
            // NoStatus-but-submitted rows give 3.
            int submitted =
                submissions.Count(s => s.ReviewStatus == ReviewStatus.Submitted || s.ReviewStatus == ReviewStatus.NoStatus && s.SubmissionStatus == SubmissionStatus.Submitted);
            // Only counted when deleted rows are shown, since otherwise every listed submission is
            // active.
            int deleted =
                submissions.Count(x => !x.Active);

            // Both format strings must take their arguments in the order given in the matching
            // string.Format call below; the deleted count appears only in the second.
            string showJustActive = "Showing {0} Applicants<br /> {1} Accepted, {2} Alternate, {3} Awarded, {4} Deferred, {5} Not Eligible, {6} Not Funded, {7} Pending Applicant Update, {8} Pending Documents, {9} Pending WELVIRIO Update, {10} Resubmitted, {11} Submitted";
            string showIncludeDeleted = "Showing {0} Applicants, Including {1} Deleted, {2} Accepted, {3} Alternate, {4} Awarded, {5} Deferred, {6} Not Eligible, {7} Not Funded, {8} Pending Applicant Update, {9} Pending Documents, {10} Pending WELVIRIO Update, {11} Resubmitted, {12} Submitted";
            if (showDeleted)
            {
                return string.Format(showIncludeDeleted, submissions.Count, deleted, accepted, alternate, awarded, deferred, notEligable, notFunded, pendingApplicantUpdate, pendingDocuments, pendingWELVIRIOUpdate, resubmitted, submitted);
            }
            else
            {
                return string.Format(showJustActive, submissions.Count, accepted, alternate, awarded, deferred, notEligable, notFunded, pendingApplicantUpdate, pendingDocuments, pendingWELVIRIOUpdate, resubmitted, submitted);
            }
        }

        /// <summary>
        /// Builds the row's class list: "draft" for a submission being edited, "inactive" for a
        /// deleted one, "draft inactive" for both, and an empty string for neither.
        /// </summary>
        private string RowCssClass(Submission submission)
        {
            List<string> classNames = new List<string>();
            if (submission.Editing)
                classNames.Add("draft");
            if (!submission.Active)
                classNames.Add("inactive");

            return string.Join(" ", classNames.ToArray());
        }

        /// <summary>
        /// Builds the link that switches show-deleted on or off while keeping the current sort; for
        /// example with showDeleted false and name ascending it gives
        /// "...?formId=5&amp;showDeleted=true&amp;sortColumn=name&amp;sortDirection=asc".
        /// </summary>
        private string ShowDeletedUrl()
        {
            string viewState = "sortColumn=" + sortColumn + "&sortDirection=" + (sortDirection == SortDirection.Ascending ? "asc" : "desc");
            if (showDeleted)
            {
                return string.Format("~/Applications/List.aspx?formId={0}&{1}", formId, viewState );
            }
            else
            {
                return string.Format("~/Applications/List.aspx?formId={0}&showDeleted=true&{1}", formId, viewState);
            }
        }

        /// <summary>
        /// The header for the column already sorted flips the direction, and any other header
        /// starts ascending; for example when sorting by name ascending, the name link asks for
        /// desc and the status link asks for asc. The show-deleted flag is kept in every link.
        /// </summary>
        private string SortColumnUrl(string columnName)
        {
            string sort = string.Empty;
            if(columnName == sortColumn)
            {
                if (sortDirection == SortDirection.Ascending)
                    sort = "sortColumn=" + columnName + "&sortDirection=desc";
                    else
                        sort = "sortColumn=" + columnName + "&sortDirection=asc";
            }
            else
            {
                sort = "sortColumn=" + columnName + "&sortDirection=asc";
            }

            if (showDeleted)
            {
                return string.Format("~/Applications/List.aspx?formId={0}&showDeleted=true&{1}", formId, sort);
            }
            else
            {
                return string.Format("~/Applications/List.aspx?formId={0}&{1}", formId, sort);
            }

        }

        /// <summary>
        /// Picks a sort key for the current column and orders by it, then by applicant full name to
        /// break ties; an unknown column leaves the list in query order.
        /// </summary>
        private IEnumerable<Submission> SortSubmissions(IList<Submission> submissions)
        {
            Func<Submission, object> sortParam = null;

            if (sortColumn == "submitted")
            {
                // SubmittedAt is nullable, so submissions never submitted have a null key, which
                // the default comparer orders before every date when ascending.
                sortParam = x => x.SubmittedAt;
            }
            else if (sortColumn == "name")
            {
                sortParam = x => x.CreatedFor.FullNameAndDegrees;
            }
            else if (sortColumn == "academicrank")
            {
                sortParam = x => x.CreatedFor.AcademicRank;
            }
            else if (sortColumn == "department")
            {
                // An empty string stands in for a missing department, so such rows sort with the
                // empty names and the key never dereferences a null Department.
                sortParam = x => x.CreatedFor.Department != null ? x.CreatedFor.Department.Name : string.Empty;
            }
            else if (sortColumn == "status")
            {
                sortParam = x => x.OverallStatus;
            }

            // With a null key the unsorted list comes back, so a sortColumn such as "foo" from the
            // query string just shows the query order.
            if (sortParam == null)
                return submissions;
            else
                if(sortDirection == SortDirection.Ascending)
                    return submissions.OrderBy(sortParam).ThenBy(x => x.CreatedFor.FullNameAndDegrees);
                else
                    return submissions.OrderByDescending(sortParam).ThenBy(x => x.CreatedFor.FullNameAndDegrees);
        }
    }
}
