/*
 * Edits a user profile: the page reads an optional userId from the query string and loads that
 * user from the NHibernate session on every request. On the first request it fills the lookup
 * lists and then the form; on a valid save it copies the form back onto the user, or onto a new
 * one, and commits. The lookup lists must be filled before LoadUser selects values, because a
 * selection needs its items present. Server validators make the grant administrator, mentor and
 * password fields required only in some cases. Saving replaces the user's principal and delegate
 * lists and emails the people affected unless cbDoNotNotify is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Controls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Criterion;
using FetchMode = NHibernate.FetchMode;

namespace ZalmeTra.App.Users
{

    public class ResetPassword : GmPage
    {
        /// <summary>
        /// Null when the query string has no userId; SaveUser then creates a new User instead of
        /// editing one.
        /// </summary>
        private int? userId;
        /// <summary>
        /// Loaded again on every request, postbacks included, so the save handler and the password
        /// validator see the stored entity.
        /// </summary>
        private User user;

        /// <summary>
        /// Controls declared in the page markup, which ASP.NET binds to these fields by matching
        /// their IDs.
        /// </summary>
        protected ValidationSummary vsErrorMessage;
        protected HiddenField hfUserId;
        protected TextBox tbFirst;
        protected RequiredFieldValidator rfvFirstName;
        protected TextBox tbLast;
        protected RequiredFieldValidator rfvLastName;
        protected TextBox tbEmail;
        protected RequiredFieldValidator rfvEmail;
        protected TextBox tbPhone;
        protected RequiredFieldValidator rfvPhone;
        protected TextBox tbDegrees;
        protected RequiredFieldValidator rfvDegrees;
        protected DropDownList ddlAcademicRank;
        protected RequiredFieldValidator rfvAcademicRank;
        protected TextBox tbAcademicRank;
        protected DropDownList ddlDepartmentChief;
        protected RequiredFieldValidator rfvDepartmentChief;
        protected TextBox tbDepartment;
        protected TextBox tbDepartmentCode;
        protected TextBox tbGrantAdmin;
        protected CustomValidator cvGrantAdmin;
        protected TextBox tbGrantAdminEmail;
        protected CustomValidator cvGrantAdminEmail;
        protected TextBox tbGrantAdminPhone;
        protected CustomValidator cvGrantAdminPhone;
        protected CheckBox cbSelfAdmin;
        protected TextBox tbMentor;
        protected CustomValidator cvMentor;
        protected TextBox tbMentorEmail;
        protected CustomValidator cvMentorEmail;
        protected TextBox tbAdminAssistant;
        protected TextBox tbAdminAssistantEmail;
        protected Panel pnlPrincipalsColumn;
        protected DelegationPanel dpDelegateFor;
        protected Panel pnlDelegatesColumn;
        protected DelegationPanel dpMyDelegates;
        protected TextBox tbLogin;
        protected RequiredFieldValidator rfvLogin;
        protected DropDownList ddlExternal;
        protected TextBox tbPassword;
        protected CustomValidator cvPassword;
        protected CheckBox cbAdministrator;
        protected CheckBox cbReviewer;
        protected CheckBox cbReviewerRequested;
        protected CheckBox cbApplicant;
        protected Panel pnlReviewerApplication;
        protected HiddenField hfInterestInReviewing;
        protected DropDownList ddlClinicalResearcher;
        protected DropDownList ddlBasicResearcher;
        protected HyperLink hlBiosketch;
        protected FileUpload fuBiosketch;
        protected TextBox tbReviewerReasons;
        protected TextBox tbSundryFundNumber;
        protected Panel pnlReviewerProfileAdmin;
        protected TextBox tbDateApprovedAsReviewer;
        protected DropDownList ddlReviewerRating;
        protected CheckBox cbReviewerCoChair;
        protected TextBox tbCommentsAboutReviewer;
        protected CheckBox cbReviewClaflin;
        protected CheckBox cbReviewGoodman;
        protected CheckBox cbReviewMartin;
        protected CheckBox cbReviewMaoPsda;
        protected CheckBox cbReviewPrirariaMit;
        protected CheckBox cbReviewScholars;
        protected CheckBox cbReviewFmd;
        protected CheckBox cbReviewTosteson;
        protected CheckBox cbReviewCarreras;
        protected CheckBox cbReviewEllison;
        protected CheckBox cbReviewPew;
        protected CheckBox cbReviewSmith;
        protected CheckBox cbReviewDeliberative;
        protected CheckBox cbReviewSacAbstracts;
        protected Button btnSave;
        protected CheckBox cbDoNotNotify;
        protected Panel pnlApplicationHistory;
        protected Repeater rptSubmissions;

        /// <summary>
        /// The id is read in PreInit so it is set before OnLoad fetches the user. A non-numeric
        /// value makes Convert.ToInt32 throw a FormatException; an empty or missing value leaves
        /// userId null.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            if (!string.IsNullOrEmpty(Request.QueryString["userId"]))
                userId = Convert.ToInt32(Request.QueryString["userId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (userId.HasValue)
            {
                // Runs outside the first-request check so the entity is available to SaveUser on
                // the postback that saves.
                user = DbSession.Get<User>(userId);
            }

            if (!Page.IsPostBack)
            {
                // On postbacks the lists and field values come back from view state, so they are
                // filled only once; filling them again would duplicate the list items.
                PopulateLookupLists();
                LoadUser();
            }
        }

        /// <summary>
        /// Page.IsValid reflects the required-field and custom validators. The redirect runs only
        /// after SaveUser has committed, so the list page shows the saved values.
        /// </summary>
        protected void SaveUserHandler(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                SaveUser();
                Response.Redirect("~/Users/List.aspx");
            }
        }

        /// <summary>
        /// Runs when a department chief is picked and fills the department name and code boxes from
        /// the matching department. When no department matches, as with the blank first item, the
        /// boxes keep their text.
        /// </summary>
        protected void DepartmentChiefChanged(object sender, EventArgs e)
        {
            var department = FindDepartment(ddlDepartmentChief.SelectedValue);
            if (department != null)
            {
                tbDepartment.Text = department.Name;
                tbDepartmentCode.Text = department.Code;
            }
        }

        /// <summary>
        /// When cbSelfAdmin is unchecked, a grant administrator name is required. When it is
        /// checked, IsValid is left at its incoming value, which CustomValidator sets to true, so
        /// the field may be blank.
        /// </summary>
        protected void ValidateGrantAdminRequired(object sender, ServerValidateEventArgs e)
        {
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdmin.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// Same rule as ValidateGrantAdminRequired, applied to the grant administrator email box.
        /// </summary>
        protected void ValidateGrantAdminEmailRequired(object sender, ServerValidateEventArgs e)
        {
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdminEmail.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// Same rule again, applied to the grant administrator phone box.
        /// </summary>
        protected void ValidateGrantAdminPhoneRequired(object sender, ServerValidateEventArgs e)
        {
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdminPhone.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// A mentor is required only for the two fellow ranks matched here; for any other rank, a
        /// blank rank included, the check passes.
        /// </summary>
        protected void ValidateMentorRequired(object sender, ServerValidateEventArgs e)
        {
            if (ddlAcademicRank.SelectedValue == "Research Fellow" ||
                ddlAcademicRank.SelectedValue == "Clinical Research Fellow")
            {
                if (tbMentor.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// Same rank condition as ValidateMentorRequired, applied to the mentor email.
        /// </summary>
        protected void ValidateMentorEmailRequired(object sender, ServerValidateEventArgs e)
        {
            if (ddlAcademicRank.SelectedValue == "Research Fellow" ||
                ddlAcademicRank.SelectedValue == "Clinical Research Fellow")
            {
                if (tbMentorEmail.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// Fails only when the account is external, no new password was typed, and there is no
        /// stored encrypted password, either because the user is new or because none was ever set.
        /// For example, an external user who already has a password may leave the box blank, and
        /// SaveUser then keeps the old password.
        /// </summary>
        protected void ValidatePasswordRequired(object sender, ServerValidateEventArgs e)
        {
            if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNullOrEmpty() && (user == null || user.EncryptedPassword.IsNullOrEmpty()))
            {
                e.IsValid = false;
            }
            else
            {
                e.IsValid = true;
            }
        }

        /// <summary>
        /// Header, footer and separator rows have no DataItem, so only item and alternating rows
        /// are filled.
        /// </summary>
        protected void SubmissionItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var submission = (Submission)e.Item.DataItem;

                HyperLink hlApplication = (HyperLink) e.Item.FindControl("hlApplication");
                // Reads Form.Grant, which LoadUser fetches with a join so binding does not load
                // each grant separately.
                hlApplication.Text = submission.Form.Grant.Name;
                hlApplication.NavigateUrl = string.Format("~/Applications/View.aspx?submissionId={0}", submission.Id);
                hlApplication.Target = "_blank";

                Literal ltrStatus = (Literal) e.Item.FindControl("ltrStatus");
                ltrStatus.Text = submission.OverallStatus;
            }
        }

        /// <summary>
        /// Both lists start with a blank item, so a first load has no selection and the
        /// required-field validators flag an empty choice. Items.Add with a string gives each item
        /// the same text and value, so the stored names are used as the values.
        /// </summary>
        private void PopulateLookupLists()
        {
            using (DbSession.BeginTransaction())
            {
                var academicRanks = DbSession.CreateCriteria<AcademicRank>()
                        .AddOrder(Order.Asc("Position")).List<AcademicRank>().ToList();

                ddlAcademicRank.Items.Add(new ListItem());
                foreach (var academicRank in academicRanks)
                {
                    ddlAcademicRank.Items.Add(academicRank.Name);
                }

                // Chiefs are sorted by last name, then first name. The value of each item is
                // ChiefFullName, which FindDepartment later splits to find the department again.
                var departments = DbSession.CreateCriteria<Department>()
                        .AddOrder(Order.Asc("ChiefLastName")).AddOrder(Order.Asc("ChiefFirstName")).List<Department>().ToList();

                ddlDepartmentChief.Items.Add(new ListItem());
                foreach (var department in departments)
                {
                    ddlDepartmentChief.Items.Add(department.ChiefFullName);
                }
            }
        }

        /// <summary>
        /// Fills the form from the user inside one transaction, and hides the application history
        /// when there is no user or the user has no submissions.
        /// </summary>
        private void LoadUser()
        {
            using (DbSession.BeginTransaction())
            {
                if (user != null)
                {
                    hfUserId.Value = user.Id.ToString();
                    tbFirst.Text = user.FirstName;
                    tbLast.Text = user.LastName;
                    tbEmail.Text = user.Email;
                    tbPhone.Text = user.Phone;
                    tbDegrees.Text = user.Degrees;

                    // A rank not found among the list values is shown as "Other" with the text in
                    // tbAcademicRank. This needs an "Other" item in the list; SaveUser reverses
                    // the mapping.
                    if (ddlAcademicRank.Items.FindByValue(user.AcademicRank) == null)
                    {
                        ddlAcademicRank.SelectedValue = "Other";
                        tbAcademicRank.Text = user.AcademicRank;
                    }
                    else
                    {
                        ddlAcademicRank.SelectedValue = user.AcademicRank;
                    }

                    // Assigns the stored chief name to the dropdown, whose items were filled from
                    // Department.ChiefFullName.
                    ddlDepartmentChief.SelectedValue = user.DepartmentChief;
                    tbDepartment.Text = user.DepartmentName;
                    tbDepartmentCode.Text = user.DepartmentCode;
                    tbGrantAdmin.Text = user.GrantAdmin;
                    tbGrantAdminEmail.Text = user.GrantAdminEmail;
                    tbGrantAdminPhone.Text = user.GrantAdminPhone;
                    cbSelfAdmin.Checked = user.SelfAdmin;
                    tbMentor.Text = user.Mentor;
                    tbMentorEmail.Text = user.MentorEmail;
                    tbAdminAssistant.Text = user.AdminAssistant;
                    tbAdminAssistantEmail.Text = user.AdminAssistantEmail;
                    dpDelegateFor.Users = user.Principals;
                    dpDelegateFor.SubjectUserId = user.Id;
                    dpMyDelegates.Users = user.Delegates;
                    dpMyDelegates.SubjectUserId = user.Id;

                    // Hidden with an inline style rather than Visible = false, so the delegates
                    // column is still rendered to the page.
                    if (!user.Applicant) pnlDelegatesColumn.Attributes.Add("style", "display: none;");

                    tbLogin.Text = user.Login;
                    ddlExternal.SelectedValue = user.External ? "Yes" : "No";
                    cbAdministrator.Checked = user.Administrator;
                    cbReviewer.Checked = user.Reviewer;
                    // Shown as requested only while the user is not yet a reviewer; SaveUser
                    // applies the same rule when storing it.
                    cbReviewerRequested.Checked = !user.Reviewer && user.ReviewerRequested;
                    cbApplicant.Checked = user.Applicant;

                    hfInterestInReviewing.Value = user.InterestInReviewing ? "Yes" : "No";
                    ddlClinicalResearcher.SelectedValue = user.ClinicalResearcher ? "Yes" : "No";
                    ddlBasicResearcher.SelectedValue = user.BasicResearcher ? "Yes" : "No";

                    // The link stays in its markup state unless a biosketch file name is stored.
                    if (user.Biosketch.IsNotNullOrEmpty())
                    {
                        hlBiosketch.Text = user.Biosketch;
                        hlBiosketch.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "biosketch", user.Biosketch);
                        hlBiosketch.Target = "_blank";
                        hlBiosketch.Visible = true;
                    }

                    tbReviewerReasons.Text = user.ReviewerReasons;
                    tbSundryFundNumber.Text = user.SundryFundNumber;
                    // A missing date or rating is shown as an empty string rather than a default
                    // value.
                    tbDateApprovedAsReviewer.Text = user.DateApprovedAsReviewer.HasValue ? user.DateApprovedAsReviewer.Value.ToString("MM/dd/yyyy") : string.Empty;
                    ddlReviewerRating.SelectedValue = user.ReviewerRating.HasValue ? user.ReviewerRating.Value.ToString() : string.Empty;
                    cbReviewerCoChair.Checked = user.ReviewerCoChair;
                    tbCommentsAboutReviewer.Text = user.CommentsAboutReviewer;
                    cbReviewClaflin.Checked = user.ReviewClaflin;
                    cbReviewGoodman.Checked = user.ReviewGoodman;
                    cbReviewMartin.Checked = user.ReviewMartin;
                    cbReviewMaoPsda.Checked = user.ReviewMaoPsda;
                    cbReviewPrirariaMit.Checked = user.ReviewMghMit;
                    cbReviewScholars.Checked = user.ReviewScholars;
                    cbReviewFmd.Checked = user.ReviewFmd;
                    cbReviewTosteson.Checked = user.ReviewTosteson;
                    cbReviewCarreras.Checked = user.ReviewCarreras;
                    cbReviewEllison.Checked = user.ReviewEllison;
                    cbReviewPew.Checked = user.ReviewPew;
                    cbReviewSmith.Checked = user.ReviewSmith;
                    cbReviewDeliberative.Checked = user.ReviewDeliberative;
                    cbReviewSacAbstracts.Checked = user.ReviewSacAbstracts;

                    // Loads the user's submissions with Form and Form.Grant joined in one query,
                    // because both the ordering below and the repeater read the grant.
                    var submissions = DbSession.CreateCriteria<Submission>()
                        .Add(Restrictions.Eq("CreatedFor.Id", user.Id))  
                        .SetFetchMode("Form", FetchMode.Join)
                        .SetFetchMode("Form.Grant", FetchMode.Join)
                            .List<Submission>().ToList();

                    // Sorts descending by the grant's Open value, then newest CreatedAt first
                    // within each group.
                    var orderedSubmissions = submissions.OrderByDescending(s => s.Form.Grant.Open).ThenByDescending(s => s.CreatedAt);

                    rptSubmissions.DataSource = orderedSubmissions;
                    rptSubmissions.DataBind();

                    // Checks the unsorted list, which has the same count as the sequence that was
                    // bound.
                    if (submissions.Count == 0)
                    {
                        pnlApplicationHistory.Visible = false;
                    }
                }
                else
                {
                    pnlApplicationHistory.Visible = false;
                }
            }
        }

        /// <summary>
        /// Copies the form onto the user in one transaction and commits only after the save and the
        /// notification emails. A new user starts active.
        /// </summary>
        private void SaveUser()
        {
            using (var tx = DbSession.BeginTransaction())
            {
                if (user == null)
                {
                    user = new User();
                    user.Active = true;
                }

                // Snapshot taken before any field changes; PrincipalsChanged and DelegatesChanged
                // compare the saved user against it after the save.
                var existingUser = user.Clone();

                user.FirstName = tbFirst.Text;
                user.LastName = tbLast.Text;
                user.Degrees = tbDegrees.Text;
                user.Email = tbEmail.Text;
                user.Phone = tbPhone.Text;

                if (ddlAcademicRank.SelectedValue == "Other") user.AcademicRank = tbAcademicRank.Text; else user.AcademicRank = ddlAcademicRank.SelectedValue;

                // Department fields change only when the chosen chief matches a department;
                // otherwise the stored chief, name and code are kept.
                var department = FindDepartment(ddlDepartmentChief.SelectedValue);
                if (department != null)
                {
                    user.DepartmentChief = ddlDepartmentChief.SelectedValue;
                    user.DepartmentName = tbDepartment.Text;
                    user.DepartmentCode = tbDepartmentCode.Text;
                }
                
                user.GrantAdmin = tbGrantAdmin.Text;
                user.GrantAdminEmail = tbGrantAdminEmail.Text;
                user.GrantAdminPhone = tbGrantAdminPhone.Text;
                user.SelfAdmin = cbSelfAdmin.Checked;
                user.Mentor = tbMentor.Text;
                user.MentorEmail = tbMentorEmail.Text;
                user.AdminAssistant = tbAdminAssistant.Text;
                user.AdminAssistantEmail = tbAdminAssistantEmail.Text;

                // The panel list is compared with the current principals before they are replaced,
                // so only newly added principals are emailed.
                var addedPrincipals = dpDelegateFor.Users.Where(d => !user.Principals.Contains(d)).ToList();
                if (!cbDoNotNotify.Checked) {
                    foreach (var p in addedPrincipals)
                    {
                        EmailHelper.SendDelegateAssignedEmail(p, user);
                    }
                }

                user.Principals.Clear();
                user.Principals = dpDelegateFor.Users;
                
                // Delegates are replaced if the user was an applicant or is being made one;
                // otherwise the stored delegates stay untouched.
                if (user.Applicant || cbApplicant.Checked)
                {
                    // As with principals, newly added delegates are found before the list is
                    // replaced.
                    var addedDelegates = dpMyDelegates.Users.Where(d => !user.Delegates.Contains(d)).ToList();
                    if (!cbDoNotNotify.Checked) {
                        foreach (var d in addedDelegates)
                        {
                            EmailHelper.SendPrincipalAssignedEmail(d, user);
                        }
                    }

                    user.Delegates.Clear();
                    user.Delegates = dpMyDelegates.Users;
                }

                // The password is set only for external accounts with a typed value, so a blank
                // box keeps the current one; ValidatePasswordRequired makes a blank box fail when
                // no password is stored.
                user.Login = tbLogin.Text;
                user.External = ddlExternal.SelectedValue == "Yes" ? true : false;
                if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNotNullOrEmpty())
                {
                    user.Password = tbPassword.Text;
                }

                user.Administrator = cbAdministrator.Checked;
                user.Reviewer = cbReviewer.Checked;
                // Checking reviewer clears the request flag, keeping the two flags from both being
                // true.
                user.ReviewerRequested = !cbReviewer.Checked && cbReviewerRequested.Checked;
                user.Applicant = cbApplicant.Checked;

                user.InterestInReviewing = hfInterestInReviewing.Value == "Yes" ? true : false;
                user.ClinicalResearcher = ddlClinicalResearcher.SelectedValue == "Yes" ? true : false;
                user.BasicResearcher = ddlBasicResearcher.SelectedValue == "Yes" ? true : false;

                // The file is stored under the user's id and its returned name is kept in
                // Biosketch.
                if (fuBiosketch.HasFile)
                {
                    if (user.Id == 0) DbSession.Save(user); // a new user gets its id before its file is filed under it
                    user.Biosketch = FileHelper.SaveProfileAttachment(user.Id, "biosketch", fuBiosketch.FileName, fuBiosketch.FileContent);
                }

                user.ReviewerReasons = tbReviewerReasons.Text;
                
                user.SundryFundNumber = tbSundryFundNumber.Text;
                // Blank or unparsable text presumably becomes null through these helpers, matching
                // how LoadUser shows missing values as empty.
                user.DateApprovedAsReviewer = StringExtensions.ToNullableDateTime(tbDateApprovedAsReviewer.Text);
                user.ReviewerRating = StringExtensions.ToNullableInt(ddlReviewerRating.SelectedValue);
                user.ReviewerCoChair = cbReviewerCoChair.Checked;
                user.CommentsAboutReviewer = tbCommentsAboutReviewer.Text;
                user.ReviewClaflin = cbReviewClaflin.Checked;
                user.ReviewGoodman = cbReviewGoodman.Checked;
                user.ReviewMartin = cbReviewMartin.Checked;
                user.ReviewMaoPsda = cbReviewMaoPsda.Checked;
                user.ReviewMghMit = cbReviewPrirariaMit.Checked;
                user.ReviewScholars = cbReviewScholars.Checked;
                user.ReviewFmd = cbReviewFmd.Checked;
                user.ReviewTosteson = cbReviewTosteson.Checked;
                user.ReviewCarreras = cbReviewCarreras.Checked;
                user.ReviewEllison = cbReviewEllison.Checked;
                user.ReviewPew = cbReviewPew.Checked;
                user.ReviewSmith = cbReviewSmith.Checked;
                user.ReviewDeliberative = cbReviewDeliberative.Checked;
                user.ReviewSacAbstracts = cbReviewSacAbstracts.Checked;

                // Every save through this page marks the profile complete.
                user.ProfileComplete = true;

                DbSession.Save(user);

                // These summary emails go to the edited user. Any exception from them is caught
                // and ignored, so the commit below still runs. They are sent only when the lists
                // changed and cbDoNotNotify is unchecked.
                try
                {
                    if (user.PrincipalsChanged(existingUser) && !cbDoNotNotify.Checked)
                    {
                        EmailHelper.SendEmailToUser("Delegate For List Updated", "Your WELVIRIO grant application delegate for list has been updated.", user);
                    }

                    if (user.DelegatesChanged(existingUser) && !cbDoNotNotify.Checked)
                    {
                        EmailHelper.SendEmailToUser("My Delegates List Updated", "Your WELVIRIO grant application my delegates list has been updated.", user);
                    }
                }
                catch
                {
                }

                // Both the save above and the earlier save of a new user become permanent only
                // here.
                tx.Commit();
            }
        }

        /// <summary>
        /// Splits a "Last, First" string on ", " and looks up the department with that chief. For
        /// example "Doe, Jane" gives last name "Doe" and first name "Jane". An empty string gives
        /// two empty names, and any parts after the second are ignored. UniqueResult returns null
        /// when no department matches and throws when more than one does.
        /// </summary>
        private Department FindDepartment(string chiefFullName)
        {
            var nameParts = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None);
            var chiefLastName = nameParts.Length >= 1 ? nameParts[0] : string.Empty;
            var chiefFirstName = nameParts.Length >= 2 ? nameParts[1] : string.Empty;

            var department = DbSession.CreateCriteria<Department>()
                .Add(Restrictions.Eq("ChiefLastName", chiefLastName))
                .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName))
                .UniqueResult<Department>();

            return department;
        }
    }
}
