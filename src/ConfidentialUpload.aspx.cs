/*
 * Lets someone upload a file for one submission value, found through a GUID token in the query
 * string, on a page without top navigation. OnInit parses the token, and OnLoad looks up the
 * matching SubmissionValue to show the error panel, the expired panel or the upload form.
 * UploadFileHandler stores the file, puts the returned file token in StringValue and marks the
 * value confidential. A value whose StringValue is already set is treated as used, so a token
 * works only until a file has been stored against it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalmeTra.App.Helpers;
using NHibernate.Criterion;
using ZalmeTra.App.Models;
using NHibernate;

namespace ZalmeTra.App
{
    public partial class ConfidentialUpload : GmPage
    {
        private Guid uploadToken;
        private SubmissionValue submissionValue;

        protected override void OnInit(EventArgs e)
        {
            if (Request.QueryString["uploadToken"].IsNotNullOrEmpty())
            {
                try
                {
                    // A malformed token is swallowed, and uploadToken keeps its default value.
                    uploadToken = new Guid(Request.QueryString["uploadToken"]);
                }
                catch { }
            }
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            HideTopNavigation = true;

            // UniqueResult returns null when no value has this token, which shows the error panel.
            submissionValue = DbSession.CreateCriteria<SubmissionValue>().Add(Restrictions.Eq("UploadToken", uploadToken)).UniqueResult<SubmissionValue>();

            if (submissionValue == null)
            {
                pnlError.Visible = true;
                pnlExpired.Visible = false;
                pnlUpload.Visible = false;
            }
            else if (submissionValue.StringValue.IsNotNullOrEmpty())
            {
                pnlError.Visible = false;
                pnlExpired.Visible = true;
                pnlUpload.Visible = false;
            }
            else
            {
                ltrInstructions.Text = "Uploading file for " + HttpUtility.HtmlEncode(submissionValue.Submission.CreatedFor.FullName) + ".";
                FileUploadObject obj = DbSession.Get<FileUploadObject>(submissionValue.Object.Id);
                lblFile.Text = obj.Properties.LabelText;
            }

            base.OnLoad(e);
        }

        protected void UploadFileHandler(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                // The file is saved before the database update, and the value keeps the token that
                // SaveAttachment returns.
                string fileToken = FileHelper.SaveAttachment(submissionValue.Submission.Id, submissionValue.Field.Id, fuFile.FileName, fuFile.FileContent);

                submissionValue.StringValue = fileToken;
                submissionValue.Confidential = true;

                using (ITransaction transaction = DbSession.BeginTransaction())
                {
                    DbSession.SaveOrUpdate(submissionValue);
                    transaction.Commit();
                }

                pnlUpload.Visible = false;
                pnlSuccess.Visible = true;
            }
        }
    }
}
