/*
 * Handles staff actions on application submissions: soft delete and restore through the Active
 * flag, review status changes that record a comment and email the applicant, and removal of an
 * uploaded attachment. Every write runs inside a transaction opened on the shared DbSession. The
 * GET ChangeStatus fills in template text for the dialog, and the POST saves that text, possibly
 * edited, as a comment and sends it as the email body.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using AutoMapper;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using ZalmeTra.App.ViewModels;
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using Microsoft.Web.Services3.Security.Tokens;
using NHibernate.Criterion;

namespace ZalmeTra.App.Controllers
{
    public class SubmissionsController : GmController
    {
        /// <summary>
        /// Deletion only clears Active and keeps the row. It is refused with an "error" JSON status
        /// while the submission is in any review round.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int submissionId)
        {
            var submission = DbSession.Get<Submission>(submissionId);

            // Loads every RoundSubmission row whose Submission.Id matches. A single match is
            // enough to block the delete.
            var rounds = DbSession.CreateCriteria<RoundSubmission>().Add(Restrictions.Eq("Submission.Id", submissionId)).List<RoundSubmission>().ToList<RoundSubmission>();

            if (rounds.Count > 0)
            {
                return JsonResponse("error", "This application is assigned to one or more review rounds and cannot be deleted. First remove this application from all review rounds, then it can be deleted.", null, null);
            }

            using (var transaction = DbSession.BeginTransaction())
            {
                submission.Active = false;
                DbSession.SaveOrUpdate(submission);
                transaction.Commit();
            }

            return JsonResponse("ok", "Application deleted.", null, null);
        }
        
        /// <summary>
        /// Reverses Delete by setting Active back to true. Review rounds are not checked here.
        /// </summary>
        [HttpPost]
        public ActionResult Restore(int submissionId)
        {
            var submission = DbSession.Get<Submission>(submissionId);
            using (var transaction = DbSession.BeginTransaction())
            {
                submission.Active = true;
                DbSession.SaveOrUpdate(submission);
                transaction.Commit();
            }

            return JsonResponse("ok", "Application restored.", null, null);
        }

        /// <summary>
        /// Text stays null for any status except the three with templates. For example, "Accepted"
        /// loads Accepted.html and replaces {GRANT_NAME} with the grant's name.
        /// </summary>
        public ActionResult ChangeStatus(int submissionId, string status)
        {
            var model = new ChangeSubmissionStatusVm();
            var submission = DbSession.Get<Submission>(submissionId);
            model.SubmissionId = submissionId.ToString();
            model.Status = status;

            if (status == ReviewStatus.Accepted.ToString())
            {
                model.Text = EmailHelper.GetTemplateText("Accepted.html").Replace("{GRANT_NAME}", submission.Form.Grant.Name);
            }
            else if (status == ReviewStatus.PendingApplicantUpdate.ToString())
            {
                // The Pending template also takes the SiteRootAddress app setting for
                // {APPLICATION_URL}.
                model.Text = EmailHelper.GetTemplateText("Pending.html").Replace("{GRANT_NAME}", submission.Form.Grant.Name).Replace("{APPLICATION_URL}", System.Configuration.ConfigurationManager.AppSettings["SiteRootAddress"]);
            }
            else if (status == ReviewStatus.NotEligible.ToString())
            {
                model.Text = EmailHelper.GetTemplateText("NotEligible.html").Replace("{GRANT_NAME}", submission.Form.Grant.Name);
            }

            return PartialView(model);
        }

        /// <summary>
        /// Request validation is turned off so the posted Text can carry the template's HTML.
        /// </summary>
        [ValidateInput(false), HttpPost]
        public ActionResult ChangeStatus(ChangeSubmissionStatusVm model)
        {
            var comment = new Models.Comment();
            var submission = DbSession.Get<Submission>(StringExtensions.ToInt(model.SubmissionId));

            comment.Submission = submission;
            comment.Timestamp = DateTime.Now;
            comment.Text = model.Text;

            // The comment records the CreatedFor party's grant admin. SentToGrantAdmin is true
            // only when that admin has an email address.
            comment.SentToGrantAdmin = submission.CreatedFor.GrantAdminEmail.IsNotNullOrEmpty();
            comment.GrantAdminName = submission.CreatedFor.GrantAdmin;
            comment.GrantAdminEmail = submission.CreatedFor.GrantAdminEmail;

            // Enum.Parse throws on a name that is not a ReviewStatus, before anything is saved.
            submission.ReviewStatus = (ReviewStatus)Enum.Parse(typeof(ReviewStatus), model.Status);

            // Only the pending-update status also changes SubmissionStatus, setting it to
            // Returned.
            if (model.Status == ReviewStatus.PendingApplicantUpdate.ToString())
                submission.SubmissionStatus = SubmissionStatus.Returned;

            using (var transaction = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(comment);
                DbSession.SaveOrUpdate(submission);

                // For any other status the subject stays empty, but the email is still sent.
                var subject = string.Empty;
                if (model.Status == ReviewStatus.Accepted.ToString())
                {
                    subject = "Your Calberel Institute application has been accepted";
                }
                else if (model.Status == ReviewStatus.PendingApplicantUpdate.ToString())
                {
                    subject = string.Format("IMPORTANT NOTICE REGARDING YOUR WELVIRIO Application - {0}", submission.Form.Grant.Name);
                }
                else if (model.Status == ReviewStatus.NotEligible.ToString())
                {
                    subject = "You Calberel Institute application has NOT been accepted";
                }

                var message = comment.Text;
                // The email is sent before Commit. Any exception from sending is swallowed, so the
                // comment and status change still commit.
                try
                {
                    EmailHelper.SendEmailToApplicant(subject, message, submission);
                }
                catch (Exception)
                {
                    // an error setting up the email client. Just keep going.
                }

                transaction.Commit();
            }

            return Json(null);
        }

        /// <summary>
        /// Only an administrator or the submission's owner or owner delegate can remove the file.
        /// Anyone else gets the same null JSON and nothing changes.
        /// </summary>
        [HttpDelete]
        public ActionResult DeleteAttachment(int submissionId, int fieldId)
        {
            var submission = DbSession.Get<Submission>(submissionId);
            if (CurrentUser.Administrator || submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {
                using (var transaction = DbSession.BeginTransaction())
                {
                    // If no value exists for the field, nothing is deleted, but the empty
                    // transaction still commits.
                    var value = submission.Values.FirstOrDefault((v) => v.Field.Id == fieldId);

                    if (value != null)
                    {
                        // The file is located by its stored name, then the value is set to an
                        // empty string so the field reads as having no attachment.
                        FileHelper.DeleteAttachment(submissionId, fieldId, value.StringValue);
                        value.StringValue = string.Empty;
                        DbSession.SaveOrUpdate(value);
                    }

                    transaction.Commit();
                }
            }

            return Json(null);
        }      

    }
}
