/*
 * Lists the submissions a signed-in applicant or delegate may see and binds them to a repeater,
 * one row each. OnLoad queries the submissions created for the current user, plus those created
 * for any of the user's principals when the user is a delegate. It eagerly loads each submission's
 * form and grant, because every row reads the grant's name, deadline and open flag. During
 * DataBind, SubmissionsItemDataBound and the small helper methods run once per row, each reading
 * that row's Submission from the item. The unlock button stores the submission id as its command
 * argument, so RequestUnlockClick can reload that submission on postback and email the
 * administrator.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using NHibernate.Criterion;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Applicant, UserRole.Delegate)]
    public class ListMine : GmPage
    {
        protected Repeater rptSubmissions;

        protected override void OnLoad(EventArgs e)
        {
            // Criteria added to the disjunction are ORed, so a delegate sees submissions created
            // for themselves or for any of their principals.
            var disjunction = new Disjunction();

            if (CurrentUser.Delegate)
            {
                var principalIds = CurrentUser.Principals.Select(x => x.Id).ToList<int>();
                disjunction.Add(Restrictions.In("CreatedFor.Id", principalIds));
            }

            disjunction.Add(Restrictions.Eq("CreatedFor.Id", CurrentUser.Id));

            // Form and Form.Grant are fetched eagerly because the ordering and every row helper
            // dereference submission.Form.Grant.
            var submissions = DbSession.CreateCriteria<Submission>()
                .Add(disjunction)
                .SetFetchMode("Form", NHibernate.FetchMode.Eager)
                .SetFetchMode("Form.Grant", NHibernate.FetchMode.Eager)
                .List<Submission>().ToList<Submission>();

            // Open grants sort before closed ones, since true orders above false when descending;
            // within each group the newest submission comes first.
            var results = submissions.OrderByDescending(s => s.Form.Grant.Open).ThenByDescending(s => s.CreatedAt);

            rptSubmissions.DataSource = results;
            rptSubmissions.DataBind();
        }

        protected void RequestUnlockClick(object sender, EventArgs e)
        {
            var btn = sender as Button;
            // The id comes from the CommandArgument set on this button in
            // SubmissionsItemDataBound.
            var submissionId = Convert.ToInt32(btn.CommandArgument);
            var submission = DbSession.CreateCriteria<Submission>()
                .Add(Restrictions.Eq("Id", submissionId))
                .SetFetchMode("Form", NHibernate.FetchMode.Eager)
                .SetFetchMode("Form.Grant", NHibernate.FetchMode.Eager)
                .UniqueResult<Submission>();

            var adminGroupEmailAddress = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];

            EmailHelper.SendEmailToAdministrator(string.Format("Application Unlock Request"), string.Format("{0} {1} is requesting that their application  for \"{2}\" be unlocked.", CurrentUser.FirstName,CurrentUser.LastName, submission.Form.Grant.Name));
        }

        protected void SubmissionsItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var submission = e.Item.DataItem as Submission;

            var hlView = (HyperLink)e.Item.FindControl("hlView");
            hlView.Text = string.Empty;
            hlView.NavigateUrl = string.Format("~/Applications/View.aspx?submissionId={0}", submission.Id);
            hlView.CssClass = "action-link view-link";

            var hlEdit = (HyperLink)e.Item.FindControl("hlEdit");
            hlEdit.Text = string.Empty;
            hlEdit.NavigateUrl = string.Format("~/Applications/Edit.aspx?submissionId={0}", submission.Id);

            // Submitted submissions keep their edit link but also get the edit-locked class.
            if (submission.Submitted)
                hlEdit.CssClass = "action-link edit-link edit-locked";
            else
                hlEdit.CssClass = "action-link edit-link";

            var btn = (Button)e.Item.FindControl("btnRequestUnlock");
            btn.CommandArgument = submission.Id.ToString();

            var hlSave = (HyperLink)e.Item.FindControl("hlSave");
            hlSave.Text = string.Empty;
            hlSave.NavigateUrl = string.Format("~/Applications/Print.aspx?submissionId={0}", submission.Id);
            hlSave.CssClass = "action-link save-link";
        }

        protected string GrantName(RepeaterItem item)
        {
            var submission = item.DataItem as Submission;
            return submission.Form.Grant.Name;
        }

        protected string Deadline(RepeaterItem item)
        {
            var submission = item.DataItem as Submission;
            // ApplicationEndDate is nullable; a row without one gets a non-breaking space so the
            // cell is not empty.
            var dt = submission.Form.Grant.ApplicationEndDate;

            // Minutes are written as a literal 00, so a deadline at 15:45 shows its time as 03:00
            // PM.
            if (dt != null)
                return dt.Value.ToString("MM/dd/yyyy hh:00 tt");
            else
                return "&nbsp;";
        }

        protected string SubmissionStatusText(RepeaterItem item)
        {
            var status = (item.DataItem as Submission).SubmissionStatus;
            // Both Submitted and Resubmitted display as Submitted; every other status reads as a
            // saved draft.
            if (status == SubmissionStatus.Submitted || status == SubmissionStatus.Resubmitted)
                return "Submitted";

            return "Draft Saved";
        }

        protected bool ShowDelegationColumns()
        {
            if (CurrentUser.Delegate) return true;
            return false;
        }

        protected string SubmittedBy(RepeaterItem item)
        {
            var submission = item.DataItem as Submission;
            if (submission.CreatedBy != null)
                return submission.CreatedBy.FullName;

            return string.Empty;
        }

        protected string SubmittedFor(RepeaterItem item)
        {
            var submission = item.DataItem as Submission;
            if (submission.CreatedFor != null)
                return submission.CreatedFor.FullName;

            return string.Empty;
        }

        protected string DeadlineCssClass(RepeaterItem item)
        {
            var isEditing = (item.DataItem as Submission).Editing;
            var endDate = (item.DataItem as Submission).Form.Grant.ApplicationEndDate;
            // Comparing with a null end date yields false, so a submission without a deadline is
            // never overdue; only submissions still being edited after the deadline get the
            // overdue class.
            var applicationPastEndDate = isEditing && (DateTime.Now > endDate);

            if (applicationPastEndDate)
            {
                return "overdue";
            }
            return string.Empty;
        }
    }
}
