/*
 * Lets applicants, delegates and administrators fill in or edit one application submission for a
 * grant form. OnPreInit reads the ids from the query string. OnInit loads or creates the
 * submission, turns away users who may not edit it, and adds one edit control per form object to
 * phFormObjects. OnLoad sets the delegation panel and button visibility from the user's role and
 * the grant's dates. Both buttons call SaveSubmission, which checks the controls and merges their
 * parsed values into the submission's values. It sets statuses and copies applicant details when
 * submitting, persists the submission, then redirects or shows the confirmation text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using NHibernate.Criterion;
using ZalmeTra.App.Forms;
using ZalmeTra.App.Forms.Partials;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator, UserRole.Applicant, UserRole.Delegate)]
    public partial class Edit : GmPage
    {
        /// <summary>
        /// When present, OnInit edits this existing submission; otherwise it works from formId and
        /// may create a new submission.
        /// </summary>
        private int? submissionId;
        private int? formId;
        /// <summary>
        /// submission, form and grant are set once in OnInit and read by OnLoad, SaveSubmission,
        /// ActsAsRole and PopulatePrincipleList.
        /// </summary>
        Submission submission = null;
        Form form = null;
        Grant grant = null;
        /// <summary>
        /// Raw posted value of the principals dropdown. OnInit reads it from Request.Form because
        /// the dropdown's own posted data is not loaded yet at Init. ActsAsRole needs it while the
        /// controls are being built.
        /// </summary>
        int? actsAsUserId = null;
        /// <summary>
        /// Becomes true for any non-empty "preview" query value, whatever that value is.
        /// </summary>
        private bool preview = false;

        /// <summary>
        /// Query values are read here, before OnInit, so the ids are ready when the submission is
        /// loaded.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // A missing or empty parameter leaves the id null, which selects the form-based path
            // in OnInit.
            if (Request.QueryString["submissionId"].IsNotNullOrEmpty())
                submissionId = ValueHelper.ToNullableInt(Request.QueryString["submissionId"]);

            if (Request.QueryString["formId"].IsNotNullOrEmpty())
                formId = ValueHelper.ToNullableInt(Request.QueryString["formId"]);

            if (Request.QueryString["preview"].IsNotNullOrEmpty())
                preview = true;
        }


        /// <summary>
        /// Controls are built in Init on every request, postbacks included. Their posted values and
        /// events then reach SaveHandler and SubmitHandler.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {

            using (var transaction = DbSession.BeginTransaction())
            {
                if (submissionId.HasValue)
                {
                    submission = DbSession.Get<Submission>(submissionId.Value);
                    // An unknown submission id sends the user to the access denied page;
                    // Response.Redirect ends the response here.
                    if (submission == null) Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
                    form = submission.Form;
                    grant = form.Grant;
                }
                else
                {
                    // With no submission id, the submissions this user (or, for a delegate, any
                    // principal) already has for this form decide whether a new one is started.
                    form = DbSession.Get<Form>(formId);
                    // The disjunction ORs its terms: CreatedFor is the current user, or, for
                    // delegates, CreatedFor is one of their principals.
                    var criteria = new Disjunction();
                    criteria.Add(Expression.Eq("CreatedFor.Id", CurrentUser.Id));
                    if (CurrentUser.Delegate)
                    {
                        var principalUserIds = CurrentUser.Principals.Select(x => x.Id).ToList();
                        criteria.Add(Expression.In("CreatedFor.Id", principalUserIds));
                    }

                    // Narrowed to submissions of this form only.
                    var existingSubmissions = DbSession.CreateCriteria<Submission>().Add(criteria).Add(Expression.Eq("Form.Id", form.Id)).List<Submission>().ToList();

                    // Example: a delegate with principals A and B where only A has a submission
                    // gives true here, so a new submission is started. An applicant with no
                    // principals and an existing own submission gets false for both flags and
                    // reuses that submission.
                    var hasAPrincipalWithoutSubmission = CurrentUser.Principals.Any(u => !existingSubmissions.Any(s => u.Id == s.CreatedFor.Id));
                    var hasNoSubmissionOfTheirOwn      = !existingSubmissions.Any(s => CurrentUser.Id == s.CreatedFor.Id);

                    // A new submission is not persisted here; its Id stays 0 until SaveSubmission
                    // saves it.
                    if (hasAPrincipalWithoutSubmission || hasNoSubmissionOfTheirOwn)
                        submission = new Submission();
                    else
                        submission = existingSubmissions.FirstOrDefault();

                    submission.Form = form;
                    grant = form.Grant;
                }
            }

            // Administrators skip these checks. For others each Response.Redirect ends the
            // request, so only permitted users reach the code below.
            if (!CurrentUser.Administrator)
            {
                if (CurrentUser.Delegate && !submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
                {
                    Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
                }
                else if (CurrentUser.Applicant && !submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
                {
                    Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
                }
                else if (submission.Submitted)
                {
                    // Do not allow a submission submitted by the current user to be edited
                    // Present the submitted version instead
                    Response.Redirect(GetWebRoot() + "/Applications/View.aspx?submissionId=" + submission.Id);
                }
            }

            ltrGrantName.Text = grant.Name;

            // Converted only when the dropdown was posted; on a first GET actsAsUserId stays null.
            if (Request.Form[ddlPrincipals.UniqueID] != null)
                actsAsUserId = Convert.ToInt32(Request.Form[ddlPrincipals.UniqueID]);

            // Ordering by Position sets both the display order and the order in which
            // SaveSubmission walks phFormObjects.
            foreach (var formObject in form.Objects.OrderBy(x => x.Position))
            {
                // Reduces to: the object is not admin-only, or the current user is an
                // administrator.
                if (
                               !AdminOnlyFormObject(formObject) ||
                               ( AdminOnlyFormObject(formObject) && CurrentUser.Administrator )
                   )
                {
                    var ctrlType = FormObjectHelper.GetFormObjectTypeFromString(formObject.ObjectType);
                    // The control path comes from ObjectType with "Object" removed. For example,
                    // "TextObject" loads "~/Forms/Partials/TextView.ascx", and that control must
                    // implement IFormObjectView.
                    var ctrl = (IFormObjectView)LoadControl(string.Format("~/Forms/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));
                    ctrl.Mode = FormObjectMode.Edit;
                    // Depends on actsAsUserId, which is why the posted dropdown value is read
                    // before this loop.
                    ctrl.ActsAsRole = ActsAsRole();
                    ctrl.SetFormObject(formObject);

                    // Single-field objects get the first saved value for this object. Multi-field
                    // objects get every saved value for it, matched by object id.
                    if (formObject is ISingleFieldFormObject)
                    {
                        ((SingleFieldFormObjectViewBase)ctrl).SubmittedValue = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
                    }
                    else if (formObject is IMultipleFieldFormObject)
                    {
                        ((MultipleFieldFormObjectViewBase)ctrl).SubmittedValues = submission.Values.Where(x => x.Object.Id == formObject.Id).ToList();
                    }

                    // SaveSubmission casts every child of phFormObjects to IFormObjectView, so
                    // only form object controls may be added here.
                    phFormObjects.Controls.Add((Control)ctrl);
                }

            }
        }

        /// <summary>
        /// Decides what the delegation panel shows and whether Save and Submit appear; it runs
        /// after Init has built the form controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Hidden by default and shown again below only for administrators.
            hlGoToManageApplications.Visible = false;

            if (CurrentUser.Delegate && submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {
                // Filled only on the first request; on postback the dropdown keeps its items and
                // selection from view state.
                if (!Page.IsPostBack)
                {
                    PopulatePrincipleList();
                }

                phDelegation.Visible = true;

                // Once submitted, the principal can no longer be changed, so the name is shown as
                // fixed text instead of the dropdown.
                if (submission.Submitted)
                {
                    ltrPrincipalName.Text = submission.CreatedFor.FullNameAndDegrees;
                    ddlPrincipals.Visible = false;
                    ltrPrincipalName.Visible = true;
                }
                else
                {
                    ddlPrincipals.Visible = true;
                    ltrPrincipalName.Visible = false;
                }

                // CreatedBy is null on a new submission or one never saved by a delegate, so the
                // current user is shown as the delegate.
                if (submission.CreatedBy == null)
                {
                    ltrDelegateName.Text = CurrentUser.FullName;
                    ltrDelegateEmail.Text = CurrentUser.Email;
                    ltrDelegatePhone.Text = CurrentUser.Phone;
                }
                else
                {
                    ltrDelegateName.Text = submission.CreatedBy.FullName;
                    ltrDelegateEmail.Text = submission.CreatedBy.Email;
                    ltrDelegatePhone.Text = submission.CreatedBy.Phone;
                }

            }
            else if (CurrentUser.Administrator && submission.SubmittedByDelegate)
            {
                phDelegation.Visible = true;
                ltrPrincipalName.Text = submission.CreatedFor.FullNameAndDegrees;
                ddlPrincipals.Visible = false;
                ltrPrincipalName.Visible = true;

                ltrDelegateName.Text = submission.CreatedBy.FullName;
                ltrDelegateEmail.Text = submission.CreatedBy.Email;
                ltrDelegatePhone.Text = submission.CreatedBy.Phone;
            }
            else
            {
                phDelegation.Visible = false;
            }

            if (CurrentUser.Administrator)
            {
                hlGoToManageApplications.Visible = true;
                hlGoToManageApplications.NavigateUrl = UrlHelpers.GetManageApplicationsUrl(HttpContext.Current, submission.Form.Id);

                // A new submission (Id 0) opened by an administrator who is neither delegate nor
                // applicant gets no Save or Submit. SaveSubmission sets CreatedFor only for
                // delegates and applicants.
                if (submission.Id == 0 && !CurrentUser.Delegate && !CurrentUser.Applicant)
                {
                    btnSave.Visible = false;
                    phSubmit.Visible = false;
                }
                else if (submission.Submitted)
                {
                    phSubmit.Visible = false;
                }
                else
                {
                    phSubmit.Visible = true;
                }
            }
            else if (submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {

        // Example: between ApplicationStartDate and ApplicationEndDate, an unsubmitted submission
        // is editable. After the end date but before ApplicationAcceptanceEndDate, it stays
        // editable only if its status is not Saved. Before the start or after the acceptance end,
        // it is never editable.
        var now = DateTime.Now;

        bool canAccessForm =
            //if not submitted and within application period
            !submission.Submitted 
                && !(now < grant.ApplicationStartDate)
                && (!(now > grant.ApplicationEndDate) ||
                    submission.SubmissionStatus != SubmissionStatus.Saved)
                //and within reviewer acceptance period
                && !(now > grant.ApplicationAcceptanceEndDate)
            ;

                // Hiding both buttons leaves the form as read-only input.
                if (!canAccessForm)
                {
                    btnSave.Visible = false;
                    phSubmit.Visible = false;
                }
            }
        }

        protected void SaveHandler(object sender, EventArgs e)
        {
            // A plain save: field validity is not enforced and the status is not moved to
            // submitted.
            SaveSubmission(false);
        }

        protected void SubmitHandler(object sender, EventArgs e)
        {
            // A submit: every field must be valid, and the status and applicant details are
            // updated.
            SaveSubmission(true);
        }

        /// <summary>
        /// Called by both the save and submit button events
        /// </summary>
        private void SaveSubmission(bool submit)
        {
            // must assume the submission is valid to start
            var submissionIsValid = true;
            // Cleared when any upload view reports an invalid file; checked on both save and
            // submit.
            var fileisValid = true;
            // Set when any upload view is still awaiting a file. It turns review status into
            // PendingDocuments instead of Submitted.
            var awaitingFile = false;

            // Step 1: check if the form fields contain valid values.
            // This will also assign the FileAttachmentToken which is used for uploading files.
            // We must do this first since the Step 2 will need the token to save attachments.
            if (submit)
            {

                // Field validity is checked only when submitting, so a save may store an
                // incomplete application.
                foreach (Control ctrl in phFormObjects.Controls)
                {
                    var frmCtrl = (IFormObjectView)ctrl;
                    if (frmCtrl.IsValid == false) submissionIsValid = false;
                }
            }

            // File checks run for both buttons, because a bad upload blocks saving too.
            foreach (Control ctrl in phFormObjects.Controls)
            {
                var frmCtrl = (IFormObjectView)ctrl;
                var uploadView = frmCtrl as FileUploadView;

                if (uploadView != null && uploadView.HasInvalidFile)
                {
                    fileisValid = false;
                }

                if (uploadView != null && uploadView.AwaitingFile)
                {
                    awaitingFile = true;
                }
            }



            if (submissionIsValid && fileisValid)
            {
                // A new submission is saved first so it has an Id. SaveUploadedFile and the
                // redirect URLs below use that Id.
                if (submission.Id == 0)
                {
                    // Read before the transaction: if the posted principal is not allowed, the
                    // redirect happens before anything is written.
                    var selectedPrincipal = CurrentUser.Delegate ? GetSelectedPrincipal() : null;

                    using (var transaction = DbSession.BeginTransaction())
                    {
                        DbSession.SaveOrUpdate(submission);
                        transaction.Commit();
                    }

                    // CreatedFor is assigned after the first save and persisted by the
                    // SaveOrUpdate further down.
                    if (CurrentUser.Delegate)
                    {
                        submission.CreatedFor = selectedPrincipal;
                    }
                    else if (CurrentUser.Applicant)
                    {
                        submission.CreatedFor = CurrentUser;
                    }
                }
                else
                {
                    // On an existing unsubmitted submission, a delegate may change the principal,
                    // and the delegate is recorded as CreatedBy.
                    if (CurrentUser.Delegate && submission.UserIsOwnerOrOwnerDelegate(CurrentUser) && !submission.Submitted)
                    {
                        var user = GetSelectedPrincipal();
                        submission.CreatedBy = CurrentUser;
                        submission.CreatedFor = user;
                    }
                }

                // Now generate a list of submission values based on the dynamic form
                foreach (Control ctrl in phFormObjects.Controls)
                {
                    var frmCtrl = (IFormObjectView)ctrl;

                    // Existing values are matched by field id, so each field keeps at most one
                    // stored value, updated in place.
                    if (frmCtrl is SingleFieldFormObjectViewBase)
                    {
                        var dirtyValue = ((SingleFieldFormObjectViewBase)frmCtrl).ParseSubmittedValue();
                        var sv = submission.Values.FirstOrDefault(x => x.Field.Id == dirtyValue.Field.Id);

                        // The file is stored under the submission's Id, and the returned file name
                        // replaces the parsed string value.
                        if (frmCtrl is FileUploadView)
                        {
                            var fileName = ((FileUploadView)frmCtrl).SaveUploadedFile(submission.Id);
                            if (!string.IsNullOrEmpty(fileName) && dirtyValue != null)
                            {
                                // dirtyValue only has default blank values right now, we want to use the fileName instead 
                                // so that the path to the upload is added
                                dirtyValue.StringValue = fileName;
                            }
                        }


                        // A value for a field not yet on the submission is added. An existing one
                        // has each property below copied into it, so the stored row is updated
                        // rather than duplicated.
                        if (sv == null) // new value
                        {
                            submission.AddSubmissionValue(dirtyValue);
                        }
                        else  // existing value
                        {
                            sv.BoolValue = dirtyValue.BoolValue;
                            sv.IntValue = dirtyValue.IntValue;
                            sv.Choice = dirtyValue.Choice;
                            sv.StringValue = dirtyValue.StringValue;
                            sv.DateTimeValue = dirtyValue.DateTimeValue;
                            sv.SendSeparately = dirtyValue.SendSeparately;
                            sv.Confidential = dirtyValue.Confidential;
                            sv.ReferenceName = dirtyValue.ReferenceName;
                            sv.ReferenceEmail = dirtyValue.ReferenceEmail;
                            sv.UploadToken = dirtyValue.UploadToken;
                        }
                    }
                    else if (frmCtrl is MultipleFieldFormObjectViewBase)
                    {
                        // Each value parsed from a multi-field control is merged by field id, in
                        // the same way as single-field values.
                        var dirtyValues = ((MultipleFieldFormObjectViewBase)frmCtrl).ParseSubmittedValues();
                        foreach (var dirtyValue in dirtyValues)
                        {
                            var sv = submission.Values.FirstOrDefault(x => x.Field.Id == dirtyValue.Field.Id);

                            if (sv == null) // new value
                            {
                                submission.AddSubmissionValue(dirtyValue);
                            }
                            else  // existing value
                            {
                                sv.BoolValue = dirtyValue.BoolValue;
                                sv.IntValue = dirtyValue.IntValue;
                                sv.Choice = dirtyValue.Choice;
                                sv.StringValue = dirtyValue.StringValue;
                                sv.DateTimeValue = dirtyValue.DateTimeValue;
                                sv.SendSeparately = dirtyValue.SendSeparately;
                                sv.Confidential = dirtyValue.Confidential;
                                sv.ReferenceName = dirtyValue.ReferenceName;
                                sv.ReferenceEmail = dirtyValue.ReferenceEmail;
                                sv.UploadToken = dirtyValue.UploadToken;
                            }
                        }
                    }

                    // Verifying the form one more time here is important because there are
                    // two validation functions on multi-field controls. There is one that
                    // validates that "something" has been entered (or that the control has been visited)
                    // and another that uses the values submitted and puts them in a .Value property
                    // that can be used during submission processing without having to re-parse the
                    // submitted values.
                    if (frmCtrl.IsValid == false) submissionIsValid = false;
                }

                // Only a submit changes SubmissionStatus and copies applicant details; a save
                // leaves the status alone apart from the PendingDocuments check below.
                if (submit)
                {

                    // Example: Saved or NoStatus becomes Submitted, and any other status (such as
                    // Submitted) becomes Resubmitted. In both cases an awaited file sets
                    // ReviewStatus to PendingDocuments.
                    if (submission.SubmissionStatus == SubmissionStatus.Saved ||
                        submission.SubmissionStatus == SubmissionStatus.NoStatus )
                    {
                        submission.SubmissionStatus = SubmissionStatus.Submitted;

                        if (awaitingFile)
                            submission.ReviewStatus = ReviewStatus.PendingDocuments;
                        else
                            submission.ReviewStatus = ReviewStatus.Submitted;
                    }
                    else
                    {
                        submission.SubmissionStatus = SubmissionStatus.Resubmitted;

                        if (awaitingFile)
                            submission.ReviewStatus = ReviewStatus.PendingDocuments;
                        else
                            submission.ReviewStatus = ReviewStatus.Resubmitted;
                    }


                    // Records the time of this submit; a resubmission overwrites the earlier time.
                    submission.SubmittedAt = DateTime.Now;

                    // Copies the applicant's profile onto the submission so it holds the details
                    // as they were at submission time.
                    submission.FirstName = submission.CreatedFor.FirstName;
                    submission.LastName = submission.CreatedFor.LastName;
                    submission.Degrees = submission.CreatedFor.Degrees;
                    submission.AcademicRank = submission.CreatedFor.AcademicRank;
                    // Department and division are optional; when absent, the submission's existing
                    // department or division fields are not touched.
                    if (submission.CreatedFor.Department != null)
                    {
                        submission.Department = submission.CreatedFor.Department.Name;
                        submission.DepartmentChiefFirstName = submission.CreatedFor.Department.ChiefFirstName;
                        submission.DepartmentChiefLastName = submission.CreatedFor.Department.ChiefLastName;
                    }

                    if (submission.CreatedFor.Division != null)
                    {
                        submission.Division = submission.CreatedFor.Division.Name;
                        submission.DivisionChiefFirstName = submission.CreatedFor.Division.ChiefFirstName;
                        submission.DivisionChiefLastName = submission.CreatedFor.Division.ChiefLastName;
                    }
                    // Center names and chief names are joined with ", ". For example, two centers
                    // "A" and "B" give "A, B", and none gives an empty string.
                    submission.ThematicCenters = string.Join(", ", submission.CreatedFor.ThematicCenters.Select(tc => tc.Name).ToArray());
                    submission.ThematicCenterChiefFirstNames = string.Join(", ", submission.CreatedFor.ThematicCenters.Select(tc => tc.ChiefFirstName).ToArray());
                    submission.ThematicCenterChiefLastNames = string.Join(", ", submission.CreatedFor.ThematicCenters.Select(tc => tc.ChiefLastName).ToArray());
                    submission.Mentor = submission.CreatedFor.Mentor;
                }
                else
                {
                    // if it's already been submitted, we want to mark it as pending review/revision
                    if (submission.SubmissionStatus == SubmissionStatus.Submitted ||
                        submission.SubmissionStatus == SubmissionStatus.Resubmitted    )
                    {

                        // if they've uploaded a file that was requested, and nothing else is awaiting, upgrade to submitted
                        if (submission.ReviewStatus == ReviewStatus.PendingDocuments && !awaitingFile)
                        {
                            // Saving an already submitted application that was waiting on
                            // documents moves it back to Submitted once no upload is still
                            // awaited.
                            submission.ReviewStatus = ReviewStatus.Submitted;
                        }
                    }
                }

                // Values, statuses and the new-submission links are written in one transaction;
                // emails are sent before the commit.
                using (var transaction = DbSession.BeginTransaction())
                {
                    DbSession.SaveOrUpdate(submission);

                    if (submit)
                    {
                        var recipientList = ConfigurationManager.AppSettings["AdminGroupEmailAddress"];
                        // Any exception from sending mail is discarded, so the commit below still
                        // runs.
                        try
                        {
                            EmailHelper.SendSubmittingEmail(submission);
                            EmailHelper.SendEmailToAdministrator("Grant Application Confirmation", string.Format("An application for \"{0}\" has been submitted.", grant.Name));
                        }
                        catch { }
                    }

                    transaction.Commit();
                }

                // Administrators return to the application list for this form instead of seeing
                // the confirmation.
                if (CurrentUser.Administrator)
                {
                    Response.Redirect(string.Format("~/Applications/List.aspx?formId={0}", form.Id));
                }
                else
                {
                    if (submit)
                    {
                        // The default thank-you text is used unless the grant has its own
                        // ConfirmationMessage.
                        ltrDoneText.Text = "Thank you for submitting your application for the " + grant.Name + ". You will receive an email confirming your submission. If you do not, please contact Lakemont Research Center to confirm your application was received.";
                        if(!string.IsNullOrEmpty(grant.ConfirmationMessage))
                        {
                            ltrDoneText.Text = grant.ConfirmationMessage;
                        }
                        // Replaces the form with the confirmation text and hides every editing
                        // control and warning.
                        phDoneText.Visible = true;
                        phPageTitle.Visible = false;
                        phDelegation.Visible = false;
                        pnlValidationErrorMessage.Style[HtmlTextWriterStyle.Display] = "none";
                        phFormObjects.Visible = false;
                        btnSave.Visible = false;
                        phSubmit.Visible = false;
                        ucwUnsavedChangesWarning.Visible = false;

                        // Upload requests are sent only after the submission has been committed.
                        if (UploadRequestHelper.HasUnsentUploadRequests(form, submission))
                        {
                            UploadRequestHelper.SendUploadRequests(form, submission);
                        }
                    }
                    else
                    {
                        // Not submitting right now.
                        //  If there are unsent file requests, we need to redirect to the page that sends them.
                        //  Otherwise, just redirect to the Edit form again.
                        if (UploadRequestHelper.HasUnsentUploadRequests(form, submission))
                        {
                            // After a plain save, unsent upload requests are handled on the
                            // NotifyReferences page.
                            Response.Redirect(string.Format("~/Applications/NotifyReferences.aspx?submissionId={0}", submission.Id));
                        }
                        else
                        {
                            // Redirects with the submission id, so a newly created submission is
                            // edited on the next request instead of being created again.
                            FlashInfo("Your application has been saved.");
                            Response.Redirect(string.Format("~/Applications/Edit.aspx?submissionId={0}", submission.Id));
                        }
                    }
                }
            }
            else if (!submissionIsValid)
            {
                // Reached only when fields or files failed; the error panel is shown only when
                // fields failed.
                pnlValidationErrorMessage.Style[HtmlTextWriterStyle.Display] = "block";
            }
        }

        /// <summary>
        /// The order of checks matters. An administrator always acts as Administrator. A delegate
        /// acts as Delegate unless the posted principal is themselves. Example: a delegate with Id
        /// 7 and no posted choice (null) gets Delegate; the same delegate selecting 7 falls through
        /// to the owner check.
        /// </summary>
        private FormObjectUserRole ActsAsRole()
        {
            if (CurrentUser.Administrator)
            {
                return FormObjectUserRole.Administrator;
            }
            else if (CurrentUser.Delegate && CurrentUser.Id != actsAsUserId)
            {
                return FormObjectUserRole.Delegate;
            }
            else if (submission.UserIsOwner(CurrentUser))
            {
                return FormObjectUserRole.Applicant;
            }
            else
            {
                return FormObjectUserRole.None;
            }
        }

        /// <summary>
        /// Reads the chosen principal id from the dropdown. It allows one of the user's principals,
        /// the user themselves if an applicant, or the submission's current CreatedFor. Any other
        /// id redirects to access denied.
        /// </summary>
        private User GetSelectedPrincipal()
        {
            var principalId = ddlPrincipals.SelectedValue.ToInt();
            var isAllowed = CurrentUser.Principals.Any(p => p.Id == principalId)
                            || (CurrentUser.Applicant && CurrentUser.Id == principalId)
                            || (submission.CreatedFor != null && submission.CreatedFor.Id == principalId);

            if (!isAllowed)
            {
                Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
            }

            return DbSession.Get<User>(principalId);
        }

        /// <summary>
        /// Fills the dropdown with the user's principals (plus the user if an applicant) who have
        /// no other submission for this form yet.
        /// </summary>
        private void PopulatePrincipleList()
        {
            var allUsers = CurrentUser.Principals.ToList();

            if (CurrentUser.Applicant)
                allUsers.Add(CurrentUser);

            // get the principals this applicant has already submitted applications to
            var principalUserIds = allUsers.Select(x => x.Id).ToList();
            // Matches submissions either created by or created for any of these users.
            var criteria = new Disjunction();
            criteria.Add(Expression.In("CreatedBy.Id", principalUserIds));
            criteria.Add(Expression.In("CreatedFor.Id", principalUserIds));

            var submissions = DbSession.CreateCriteria<Submission>().Add(Expression.Eq("Form.Id", form.Id)).Add(criteria).List<Submission>().ToList();

            var principals = new List<User>();
            foreach (var principal in allUsers)
            {
                // The submission being edited is ignored. Example: if principal A already has
                // submission 12 for this form, A stays listed while editing 12 but is left out
                // when starting a new one.
                if (submissions.Count(s =>
                                            ! (submission != null && s.Id == submission.Id)
                                        &&  s.CreatedFor.Id == principal.Id
                                        ) == 0)
                {
                    principals.Add(principal);
                }
            }

            // SelectedValue is set before DataBind; the list control applies it once the items are
            // bound.
            if(submission.CreatedFor != null) ddlPrincipals.SelectedValue = submission.CreatedFor.Id.ToString();
            // Principals are listed alphabetically by full name, showing the name and posting the
            // user Id.
            ddlPrincipals.DataSource = principals.OrderBy(p => p.FullName);
            ddlPrincipals.DataTextField = "FullName";
            ddlPrincipals.DataValueField = "Id";
            ddlPrincipals.DataBind();
        }
    }
}
