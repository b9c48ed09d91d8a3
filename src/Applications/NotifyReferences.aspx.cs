/*
 * Lets a user decide whether upload requests go out for an application submission, then sends them
 * back to the right page. OnInit loads the submission named by the submissionId query value,
 * redirects to the access-denied page unless the user may use it, and then loads its form. Both
 * button handlers depend on these two fields. SendHandler passes them to
 * UploadRequestHelper.SendUploadRequests before redirecting. DoNotSendHandler redirects the same
 * way without sending.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator, UserRole.Applicant, UserRole.Delegate)]
    public class NotifyReferences : GmPage
    {
        /// <summary>
        /// Set only in OnInit. After the access check both handlers treat it as non-null.
        /// </summary>
        private Submission submission;
        private Form form;

        protected Panel pnlUpload;
        protected Button btnYes;
        protected Button btnNo;

        protected override void OnInit(EventArgs e)
        {
            // A missing or empty id leaves submission null, which the check below turns into a
            // redirect.
            if (Request.QueryString["submissionId"].IsNotNullOrEmpty())
                submission = DbSession.Get<Submission>(Request.QueryString["submissionId"].ToInt());

            // An unknown submission is denied; non-administrators must own the submission or be a
            // delegate of its owner, as in Edit
            if (submission == null || (!CurrentUser.Administrator && !submission.UserIsOwnerOrOwnerDelegate(CurrentUser)))
                Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");

            // Reached only when access is granted, because Response.Redirect(url) ends the
            // response. An unknown submission therefore never reaches this dereference.
            form = DbSession.Get<Form>(submission.Form.Id);

            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected void SendHandler(object sender, EventArgs e)
        {
            // Requests go out before the redirect, since the redirect ends the request and nothing
            // after it would run.
            UploadRequestHelper.SendUploadRequests(form, submission);
            // Administrators return to the form's submission list. Everyone else returns to the
            // submission's edit page with a flash notice.
            if (CurrentUser.Administrator)
            {
                Response.Redirect(string.Format("~/Applications/List.aspx?formId={0}", form.Id));
            }
            else
            {
                FlashInfo("Your application has been saved.");
                Response.Redirect(string.Format("~/Applications/Edit.aspx?submissionId={0}", submission.Id));
            }
        }

        /// <summary>
        /// Takes the same routes as SendHandler but sends nothing.
        /// </summary>
        protected void DoNotSendHandler(object sender, EventArgs e)
        {
            if (CurrentUser.Administrator)
            {
                Response.Redirect(string.Format("~/Applications/List.aspx?formId={0}", form.Id));
            }
            else
            {
                FlashInfo("Your application has been saved.");
                Response.Redirect(string.Format("~/Applications/Edit.aspx?submissionId={0}", submission.Id));
            }
        }
    }
}
