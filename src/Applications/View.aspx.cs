/*
 * Shows one grant application read-only, and lets administrators set its review status and award
 * data. OnPreInit reads the submission id from the query string. OnInit loads the submission with
 * its form and grant, turns away users who may not see it, and adds one view control per form
 * object. OnLoad fills the submitter and delegate panels and, for administrators, the status list
 * and award fields. The two save handlers write back to the same submission. The fields filled in
 * OnInit are shared by every later stage, so OnInit must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Forms.Partials;
using ZalmeTra.App.Models;
using NHibernate;

namespace ZalmeTra.App.Applications
{
    [AspAuthorize(UserRole.Administrator, UserRole.Applicant)]
    public partial class View : GmPage
    {
        /// <summary>
        /// Set in OnInit and reused by OnLoad, ActsAsRole and both save handlers in the same
        /// request; null before OnInit runs.
        /// </summary>
        private Submission submission = null;
        private Form form = null;
        private Grant grant = null;

        /// <summary>
        /// Stays null when the query string has no submissionId value.
        /// </summary>
        private int? submissionId = null;
    
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Only a non-empty parameter is parsed; a missing or empty one leaves submissionId
            // null.
            if (!string.IsNullOrEmpty(Request.QueryString["submissionId"]))
            {
                submissionId = Request.QueryString["submissionId"].ToNullableInt();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                // Needs submissionId: if it is null, .Value throws InvalidOperationException
                // before any lookup is made.
                submission = DbSession.Get<Submission>(submissionId.Value);
                // Response.Redirect(url) ends the request by throwing ThreadAbortException, so the
                // lines after it run only when a submission was found.
                if (submission == null) Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
                // The form and grant are read inside the transaction, before it commits, so later
                // stages can use them without another lookup.
                form = submission.Form;
                grant = form.Grant;

                transaction.Commit();
            }

            ltrGrantName.Text = grant.Name;

            //-- security check
            if (CurrentUser.Administrator)
            {
                //-- administrator can access this page.
            }
            else if (CurrentUser.Delegate && !submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {
                // Delegates and applicants get through only as the owner or the owner's delegate;
                // administrators get through the empty branch above.
                Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
            }
            else if (CurrentUser.Applicant && !submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {
                Response.Redirect(GetWebRoot() + "/AccessDenied.aspx");
            }

            // Objects are shown in ascending Position order, and those that AdminOnlyFormObject
            // flags are left out for anyone who is not an administrator.
            foreach (FormObjectBase formObject in form.Objects.OrderBy(x => x.Position))
            {
                if (AdminOnlyFormObject(formObject) && !CurrentUser.Administrator)
                {
                    //-- do nothing - restrict
                }
                else
                {
                    Type objectType = FormObjectHelper.GetFormObjectTypeFromString(formObject.ObjectType);
                    // The control path comes from the object type with "Object" removed, e.g.
                    // "TableObject" gives "~/Forms/Partials/TableView.ascx". Replace removes every
                    // occurrence of "Object" in the name, not only the suffix.
                    Control ctrl = LoadControl(string.Format("~/Forms/Partials/{0}View.ascx", formObject.ObjectType.Replace("Object", "")));
                    ((IFormObjectView)ctrl).Mode = FormObjectMode.View;
                    ((IFormObjectView)ctrl).ActsAsRole = this.ActsAsRole();
                    ((IFormObjectView)ctrl).SetFormObject(formObject);

                    // Mode, role, object and values are all set before the control is added.
                    // Adding it during this OnInit runs its Init at once, and TableView's OnInit
                    // already reads ViewModel and SubmittedValues. A single-field object gets the
                    // first matching value or null; a multiple-field object gets every value whose
                    // object id matches. The casts need the loaded control to derive from the
                    // matching base class.
                    if (formObject is ISingleFieldFormObject)
                    {
                        ((SingleFieldFormObjectViewBase)ctrl).SubmittedValue = submission.Values.FirstOrDefault(x => x.Object.Id == formObject.Id);
                    }
                    else if (formObject is IMultipleFieldFormObject)
                    {
                        ((MultipleFieldFormObjectViewBase)ctrl).SubmittedValues = submission.Values.Where(x => x.Object.Id == formObject.Id).ToList();
                    }

                    phFormObjects.Controls.Add(ctrl);
                }
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included. Links and panels are first hidden or set to
        /// defaults, then shown according to who made the submission and who is viewing it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            hlGoToManageApplications.Visible = false;
            hlEdit.NavigateUrl = string.Format("~/Applications/Edit.aspx?submissionId={0}", submission.Id);

            // When a delegate submitted, the principal (CreatedFor) and the delegate (CreatedBy)
            // are shown separately. Every value goes through HtmlEncode because literals render
            // their text as raw markup.
            if (submission.SubmittedByDelegate)
            {
                ltrPrincipalLabel.Text = "Submitted On Behalf Of";
                ltrPrincipalName.Text = HttpUtility.HtmlEncode(submission.CreatedFor.FullNameAndDegrees);

                ltrDelegateName.Text = HttpUtility.HtmlEncode(submission.CreatedBy.FullName);
                ltrDelegateEmail.Text = HttpUtility.HtmlEncode(submission.CreatedBy.Email);
                ltrDelegatePhone.Text = HttpUtility.HtmlEncode(submission.CreatedBy.Phone);
                pnlDelegate.Visible = true;
            }
            else
            {
                // An owner viewing their own submission sees no submitter panel; anyone else sees
                // the owner's name and contact details.
                if (CurrentUser.Id == submission.CreatedFor.Id)
                {
                    pnlSubmitterInfo.Visible = false;
                }
                else
                {
                    ltrPrincipalLabel.Text = "Submitted By";
                    ltrPrincipalName.Text = HttpUtility.HtmlEncode(submission.CreatedFor.FullNameAndDegrees);
                    ltrPrincipalEmail.Text = HttpUtility.HtmlEncode(submission.CreatedFor.Email);
                    ltrPrincipalPhone.Text = HttpUtility.HtmlEncode(submission.CreatedFor.Phone);
                    pnlSubmitterInfo.Visible = true;
                }
                pnlDelegate.Visible = false;
            }

            // The status buttons are shown only to administrators, and not while the submission is
            // being edited.
            phButtons.Visible = false;

            if (CurrentUser.Administrator)
            {
                hlGoToManageApplications.Visible = true;
                hlGoToManageApplications.NavigateUrl = UrlHelpers.GetManageApplicationsUrl(HttpContext.Current, submission.Form.Id);

                phButtons.Visible = true;
                if (submission.Editing)
                    phButtons.Visible = false;

                // Built only on the first request. On a postback the list comes back from view
                // state with the posted selection, and adding the items again would repeat them.
                if (!this.Page.IsPostBack)
                {
                    List<ListItem> items = new List<ListItem>();
                    // The blank item has empty text, so OrderBy by text keeps it at the top.
                    items.Add(new ListItem(string.Empty, string.Empty));
                    foreach (ReviewStatus status in Enum.GetValues(typeof(ReviewStatus)))
                    {
                        // Submitted and Resubmitted are left out, so neither can be chosen by
                        // hand. If the current status is one of them, no item is selected and the
                        // blank item shows.
                        if (status != ReviewStatus.Submitted && status != ReviewStatus.Resubmitted)
                        {
                            ListItem li = new ListItem();
                            // The label is Wordify's text with the two name fragments upper-cased.
                            // The value keeps the plain enum name, which SaveStatusHandler parses
                            // back.
                            li.Text = status.Wordify().Replace("Welvirio", "WELVIRIO").Replace("Priraria", "PRIRARIA");
                            li.Value = status.ToString();
                            li.Selected = submission.ReviewStatus == status;

                            items.Add(li);
                        }
                    }

                    ddlStatus.Items.AddRange(items.OrderBy(si => si.Text).ToArray());
                    // Both links go to MVC actions under the mvc/{controller}/{action} route that
                    // Global registers, carrying the submission id in the query string.
                    hlSaveStatus.NavigateUrl = string.Format("~/mvc/Submissions/ChangeStatus?submissionId={0}", submission.Id);
                    hlAddComment.NavigateUrl = string.Format("~/mvc/Comments/New?submissionId={0}", submission.Id);

                    // Award fields are shown only for submissions whose status is Awarded.
                    if (submission.ReviewStatus == ReviewStatus.Awarded)
                    {
                        pnlAwardInformation.Visible = true;

                        // The grant type is matched by exact name. Only these two types show the
                        // extra funding fields; for other types those panels are hidden, and the
                        // save handler does not write those fields.
                        if ((grant.GrantType.Name == "Deliberative") || (grant.GrantType.Name == "Formulaic"))
                        {
                            tbNihNominalStartDate.Text = DateOrEmpty(submission.NihNominalStartDate);
                            tbGvtFundType.Text = submission.GvtFundType;
                            tbWelvirioMatch.Text = DecimalOrEmpty(submission.WelvirioMatch);
                            tbWelvirioIdc.Text = DecimalOrEmpty(submission.WelvirioIdc);
                            tbDepartmentMatch.Text = DecimalOrEmpty(submission.DepartmentMatch);
                            tbDepartmentIdc.Text = DecimalOrEmpty(submission.DepartmentIdc);
                            tbDateOtherFundingIndicated.Text = DateOrEmpty(submission.DateOtherFundingIndicated);
                            ddlOtherFundingReceived.SelectedValue = BooleanOrEmpty(submission.OtherFundingReceived);
                            tbOtherAwardAmount.Text = DecimalOrEmpty(submission.OtherAwardAmount);
                            tbDateOtherFundingReceived.Text = DateOrEmpty(submission.DateOtherFundingReceived);
                        }
                        else
                        {
                            pnlNihNominalStartDate.Visible = false;
                            pnlGvtFundType.Visible = false;
                            pnlWelvirioMatch.Visible = false;
                            pnlWelvirioIdc.Visible = false;
                            pnlDepartmentMatch.Visible = false;
                            pnlDepartmentIdc.Visible = false;
                            pnlNihFundNumber.Visible = false;
                            pnlDateOtherFundingIndicated.Visible = false;
                            pnlOtherFundingReceived.Visible = false;
                            pnlOtherAwardAmount.Visible = false;
                        }

                        tbFiscalYear.Text = IntegerOrEmpty(submission.FiscalYear);
                        tbInfoEdNumber.Text = submission.InfoEdNumber;
                        tbPeopleSoftNumber.Text = submission.PeopleSoftNumber;
                        tbAwardStartDate.Text = DateOrEmpty(submission.AwardStartDate);
                        tbAwardEndDate.Text = DateOrEmpty(submission.AwardEndDate);
                        tbBaseAwardAmount.Text = DecimalOrEmpty(submission.BaseAwardAmount);
                        tbFringeBenefits.Text = DecimalOrEmpty(submission.FringeBenefits);
                        tbAwardIdc.Text = DecimalOrEmpty(submission.AwardIdc);
                        tbTotalAnnualCost.Text = DecimalOrEmpty(submission.TotalAnnualCost);
                        tbAwardDuration.Text = IntegerOrEmpty(submission.AwardDurationYears);
                        tbTotalAwardAmount.Text = DecimalOrEmpty(submission.TotalAwardAmount);
                        tbNihFundNumber.Text = submission.NihFundNumber;
                        tbDateNceRequested.Text = DateOrEmpty(submission.DateNceRequested);
                        ddlNceGranted.SelectedValue = BooleanOrEmpty(submission.NceGranted);
                        tbDateNceDecided.Text = DateOrEmpty(submission.DateNceDecided);
                        tbModifiedAwardEndDate.Text = DateOrEmpty(submission.ModifiedAwardEndDate);
                        tbAmountRefunded.Text = DecimalOrEmpty(submission.AmountRefunded);
                        tbDateFundClosed.Text = DateOrEmpty(submission.DateFundClosed);
                        // FundComments marks line breaks with '|'. The text is encoded first, so
                        // the inserted <br /> tags are the only markup it produces.
                        if (submission.FundComments.IsNotNullOrEmpty())
                            ltrFundComments.Text = HttpUtility.HtmlEncode(submission.FundComments).Replace("|", "<br />");
                    }
                    else
                    {
                        pnlAwardInformation.Visible = false;
                    }
                }
            }
            else if (submission.UserIsOwnerOrOwnerDelegate(CurrentUser))
            {
                // Owners and their delegates lose the edit link once the submission has been
                // submitted.
                if (submission.Submitted)
                {
                    hlEdit.Visible = false;
                }
            }

        }

        protected void SaveStatusHandler(object sender, EventArgs e)
        {
            // The blank first item chooses no status: nothing to save.
            if (ddlStatus.SelectedValue.IsNullOrEmpty()) Response.Redirect(Request.RawUrl);

            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                // The value is the enum name that OnLoad put in the list, so Enum.Parse returns
                // the same status.
                ReviewStatus status = (ReviewStatus)Enum.Parse(typeof(ReviewStatus), ddlStatus.SelectedValue);

                // Sending a submission back for the applicant to update also marks it Returned.
                if (status == ReviewStatus.PendingApplicantUpdate)
                    submission.SubmissionStatus = SubmissionStatus.Returned;

                submission.ReviewStatus = status;

                // fill missing award values from the grant
                if (status == ReviewStatus.Awarded)
                {
                    // ?? fills only the award values that are still null, taking them from the
                    // grant. A start date the administrator already entered is kept; a missing one
                    // becomes the grant's AwardStart.
                    submission.AwardStartDate = submission.AwardStartDate ?? form.Grant.AwardStart;
                    submission.AwardEndDate = submission.AwardEndDate ?? form.Grant.AwardEnd;
                    submission.TotalAnnualCost = submission.TotalAnnualCost ?? form.Grant.TotalAnnualCosts;
                    submission.TotalAwardAmount = submission.TotalAwardAmount ?? form.Grant.TotalAwardAmount;
                    submission.AwardDurationYears = submission.AwardDurationYears ?? form.Grant.AwardDurationYears;
                }

                DbSession.SaveOrUpdate(submission);
                transaction.Commit();
            }

            // Redirecting to the same URL reloads the page as a GET, so OnLoad takes the
            // first-request branch and rebuilds the list with the saved status selected.
            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Overwrites every post-award field with the current text box contents, then saves and
        /// commits in one transaction. It reuses the submission that OnInit loaded.
        /// </summary>
        protected void SavePostAwardInfoHandler(object sender, EventArgs e)
        {
            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                // Uses the same grant-type test as OnLoad, so the funding fields are written only
                // for the grant types that display them.
                if ((grant.GrantType.Name == "Deliberative") || (grant.GrantType.Name == "Formulaic"))
                {
                    submission.GvtFundType = tbGvtFundType.Text;
                    submission.NihNominalStartDate = tbNihNominalStartDate.Text.ToNullableDateTime();
                    submission.WelvirioMatch = tbWelvirioMatch.Text.ToNullableDecimal();
                    submission.WelvirioIdc = tbWelvirioIdc.Text.ToNullableDecimal();
                    submission.DepartmentMatch = tbDepartmentMatch.Text.ToNullableDecimal();
                    submission.DepartmentIdc = tbDepartmentIdc.Text.ToNullableDecimal();
                    submission.DateOtherFundingIndicated = tbDateOtherFundingIndicated.Text.ToNullableDateTime();
                    submission.OtherFundingReceived = ddlOtherFundingReceived.SelectedValue.ToNullableBoolean();
                    submission.OtherAwardAmount = tbOtherAwardAmount.Text.ToNullableDecimal();
                    submission.DateOtherFundingReceived = tbDateOtherFundingReceived.Text.ToNullableDateTime();
                }

                submission.FiscalYear = tbFiscalYear.Text.ToNullableInt();
                submission.InfoEdNumber = tbInfoEdNumber.Text;
                submission.PeopleSoftNumber = tbPeopleSoftNumber.Text;

                submission.AwardStartDate = tbAwardStartDate.Text.ToNullableDateTime();
                submission.AwardEndDate = tbAwardEndDate.Text.ToNullableDateTime();
                submission.BaseAwardAmount = tbBaseAwardAmount.Text.ToNullableDecimal();
                submission.FringeBenefits = tbFringeBenefits.Text.ToNullableDecimal();
                submission.AwardIdc = tbAwardIdc.Text.ToNullableDecimal();
                submission.TotalAnnualCost = tbTotalAnnualCost.Text.ToNullableDecimal();
                submission.AwardDurationYears = tbAwardDuration.Text.ToNullableInt();
                submission.TotalAwardAmount = tbTotalAwardAmount.Text.ToNullableDecimal();
                submission.NihFundNumber = tbNihFundNumber.Text;
                submission.DateNceRequested = tbDateNceRequested.Text.ToNullableDateTime();
                submission.NceGranted = ddlNceGranted.SelectedValue.ToNullableBoolean();
                submission.DateNceDecided = tbDateNceDecided.Text.ToNullableDateTime();
                submission.ModifiedAwardEndDate = tbModifiedAwardEndDate.Text.ToNullableDateTime();
                submission.AmountRefunded = tbAmountRefunded.Text.ToNullableDecimal();
                submission.DateFundClosed = tbDateFundClosed.Text.ToNullableDateTime();
                if (tbFundComments.Text.IsNotNullOrEmpty())
                {
                    // The new note goes in front of the old ones as "stamp:|note||older notes".
                    // Shown through the '|' to <br /> replacement, that is a stamp line, the note,
                    // a blank line, then the older notes.
                    submission.FundComments = string.Format("{0}:|{1}||{2}", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"), tbFundComments.Text, submission.FundComments);
                    // There is no redirect after this save, so the box is cleared and the literal
                    // refreshed here so the page shows the saved note.
                    tbFundComments.Text = string.Empty;
                    ltrFundComments.Text = HttpUtility.HtmlEncode(submission.FundComments).Replace("|", "<br />");
                }

                DbSession.SaveOrUpdate(submission);
                transaction.Commit();
            }
        }


        /// <summary>
        /// Administrator wins over delegate, and delegate over owner. OnInit calls it once for each
        /// form object.
        /// </summary>
        private FormObjectUserRole ActsAsRole()
        {
            if (CurrentUser.Administrator)
                return FormObjectUserRole.Administrator;
            else if (submission.UserIsOwnerDelegate(CurrentUser))
                return FormObjectUserRole.Delegate;
            else if (submission.UserIsOwner(CurrentUser))
                return FormObjectUserRole.Applicant;
            else
                return FormObjectUserRole.None;
        }

        /// <summary>
        /// Formats as month/day/year, e.g. a date of 5 March in 2021 gives "03/05/2021". The '/' in
        /// the format prints the current culture's date separator.
        /// </summary>
        private string DateOrEmpty(DateTime? instanceDate)
        {
            if (instanceDate != null)
            {
                DateTime objectDate = Convert.ToDateTime(instanceDate);
                return objectDate.ToString("MM/dd/yyyy");
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Null gives an empty string; any other value gives its plain ToString text.
        /// </summary>
        private string IntegerOrEmpty(int? instanceInteger)
        {
            if (instanceInteger != null)
            {
                int objectInt = Convert.ToInt32(instanceInteger);
                return objectInt.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// "N2" gives group separators and two decimals; under en-US, 1234.5 gives "1,234.50".
        /// </summary>
        private string DecimalOrEmpty(decimal? instanceDecimal)
        {
            if (instanceDecimal != null)
            {
                decimal objectDec = Convert.ToDecimal(instanceDecimal);
                return objectDec.ToString("N2");
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// "Yes", "No" and "" are the values the award drop-downs are set to, so they must match
        /// those lists' item values.
        /// </summary>
        private string BooleanOrEmpty(bool? instanceBoolean)
        {
            if (instanceBoolean != null)
            {
                bool objectBool = (bool)instanceBoolean;
                return objectBool ? "Yes" : "No";
            }
            else
                return string.Empty;
        }
    }
}
