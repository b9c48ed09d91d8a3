/*
 * Web Forms code-behind for a page where a login edits its own user profile. On the first request
 * it fills the lookup lists from the database, then copies the stored user into the controls; a
 * login with no stored record gets a new, unsaved user. Dropdown change handlers refill the
 * dependent division and chief fields. BecomeReviewerHandler uses two hidden fields to carry the
 * reviewer application state across postbacks. On save, the custom validators run, then SaveUser
 * reloads the user inside one transaction, copies the controls back, sends notification emails and
 * commits, and SaveUserHandler either shows a reviewer confirmation or redirects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web.UI.WebControls;

using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Users
{
    [AspAuthorize]
    public partial class EditMine : GmPage
    {
        /// <summary>
        /// Rebuilt on every request in OnPreInit from the query string, and only when IsLocalUrl
        /// accepts the value; null means SaveUserHandler picks a default page instead.
        /// </summary>
        private String redirectUrl = null;
        /// <summary>
        /// Written by SaveUser and read by SaveUserHandler right after it, so SaveUser must run
        /// first. It is true only when this save turns a stored "not interested" flag into an
        /// interest in reviewing.
        /// </summary>
        private Boolean newInterestInReviewing = false;
        /// <summary>
        /// Set in OnInit and read by PopulateLookupLists, LoadUser and the attachment validators.
        /// SaveUser declares its own local user and does not change this one.
        /// </summary>
        private User user = null;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // The value is taken only when it is non-empty and IsLocalUrl accepts it. Anything
            // else leaves redirectUrl null, so an unsuitable value falls back to the default
            // destinations.
            if (! string.IsNullOrEmpty(Request.QueryString["redirectUrl"]) && IsLocalUrl(Request.QueryString["redirectUrl"])) redirectUrl = Request.QueryString["redirectUrl"];
        }

        private static Boolean IsLocalUrl(String url)
        {
            Uri parsed;
            if (url.Any(Char.IsControl) || !Uri.TryCreate(url, UriKind.Relative, out parsed)) return false;
            // A leading "~" is removed first so that "~//host" is judged like "//host". For
            // example, "~/Grants/ListOpen.aspx" becomes "/Grants/ListOpen.aspx" and passes, while
            // "//host/x", "/\host" and "\host" are refused because they start with a host
            // reference rather than a local path.
            String path = url.TrimStart('~');
            return !(path.StartsWith("//") || path.StartsWith("/\\") || path.StartsWith("\\"));
        }

        protected override void OnInit(EventArgs e)
        {
            // The user is loaded before base.OnInit so that later stages have it: list population,
            // control loading and the validators on postback. A login with no stored record gets
            // an unsaved Applicant user whose references (Department and the others) are empty.
            if (CurrentUser != null)
                user = DbSession.Get<User>(CurrentUser.Id);
            else
                user = new User() { Login = CurrentUsername, Applicant = true };

            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The lists and field values are filled only on the first request; on postbacks the
            // controls keep what the browser posted. PopulateLookupLists must run before LoadUser,
            // because setting SelectedValue to a value that is not in the list throws.
            if (!Page.IsPostBack)
            {
                PopulateLookupLists();
                LoadUser();
            }

            base.OnLoad(e);
        }

        protected void SaveUserHandler(Object sender, EventArgs e)
        {
            // Page.IsValid reflects the custom validators below, so nothing is saved unless all of
            // them pass.
            if (Page.IsValid)
            {
                SaveUser();

              // After a save that creates a new reviewer interest, the page stays put and shows
              // only the confirmation panel. The save button is hidden so the form cannot be
              // resubmitted from that state.
              if (newInterestInReviewing)
              {
                lbBecomeReviewer.Visible = false;
                pnlProfile.Visible = false;
                pnlReviewerApplication.Visible = false;
                pnlBecomeReviewerConfirmation.Visible = true;
                btnSave.Visible = false;
              }      
              else
              {
	                if(redirectUrl.IsNullOrEmpty())
	                {               
	                    // This counts the Submission rows whose CreatedFor is the current user,
	                    // using a single count projection. With zero submissions the user is sent
	                    // to the open grants list; otherwise they go to their applications.
	                    Int32 userSubmissionCount = DbSession.CreateCriteria(typeof(Submission))
	                        .Add(Restrictions.Eq("CreatedFor.Id", CurrentUser.Id))
	                        .SetProjection(Projections.Count("Id")).UniqueResult<Int32>();
	                    
	                    if(userSubmissionCount == 0)
	                        Response.Redirect("~/Grants/ListOpen.aspx");
	                    else
	                     	Response.Redirect("~/Applications/ListMine.aspx");
	                }
	                else
	                	Response.Redirect(redirectUrl);
	          }                     
            }
        }

        protected void DepartmentChanged(Object sender, EventArgs e)
        {
            // The join fetch returns one row per child division, for example three rows for a
            // department with three divisions. DistinctRootEntityResultTransformer collapses those
            // rows into one root entity, so UniqueResult sees a single result.
            var department = DbSession.CreateCriteria(typeof(OrganizationalUnit))
                .Add(Restrictions.Eq("Id", ddlDepartment.SelectedValue.ToInt())).SetFetchMode("Children", FetchMode.Join)
                .SetResultTransformer(new DistinctRootEntityResultTransformer()).UniqueResult<OrganizationalUnit>();

            // When no unit matches, the department is left as it was and the chief and division
            // fields keep their current values.
            if (department != null)
            {
                tbDepartmentChief.Text = department.ChiefFullName;
                tbDepartmentChiefEmail.Text = department.ChiefEmail;

                // The division list is rebuilt with a leading blank item, and the division chief
                // fields are cleared. This way no division from the previously chosen department
                // stays selected or displayed.
                ddlDivision.Items.Clear();

                ddlDivision.Items.Add(new ListItem());
                foreach (OrganizationalUnit division in department.Children)
                {
                    ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                }

                tbDivisionChief.Text = string.Empty;
                tbDivisionChiefEmail.Text = string.Empty;
            }
        }

        protected void DivisionChanged(Object sender, EventArgs e)
        {
            var division = DbSession.CreateCriteria(typeof(OrganizationalUnit))
                .Add(Restrictions.Eq("Id", ddlDivision.SelectedValue.ToInt())).UniqueResult<OrganizationalUnit>();

            // Choosing the blank item or an unknown id matches no unit, so the previous chief
            // values stay in place.
            if (division != null)
            {
                tbDivisionChief.Text = division.ChiefFullName;
                tbDivisionChiefEmail.Text = division.ChiefEmail;
            }
        }

        protected void GrantOrganizationalUnitChanged(Object sender, EventArgs e)
        {
            var ou = DbSession.CreateCriteria(typeof(OrganizationalUnit))
                .Add(Restrictions.Eq("Id", ddlGrantOrganizationalUnit.SelectedValue.ToInt())).UniqueResult<OrganizationalUnit>();

            // This fills the chief name and the unit's Code for the grant unit. The list can hold
            // departments, divisions and thematic centers, and all of them are looked up by the
            // same id.
            if(ou != null)
            {
                tbGrantOrganizationalUnitChief.Text = ou.ChiefFullName;
                tbGrantOrganizationalUnitCode.Text = ou.Code;
            }
        }

        protected void BecomeReviewerHandler(Object sender, EventArgs e)
        {
            lbBecomeReviewer.Visible = false;

            // Only these three exact rank values make a user eligible. Both hidden fields are set
            // to "Yes", and SaveUser and the reviewer validators read them on the next postback.
            if (ddlAcademicRank.SelectedValue == "Professor" ||
                ddlAcademicRank.SelectedValue == "Assistant Professor" ||
                ddlAcademicRank.SelectedValue == "Associate Professor")
            {
                pnlReviewerApplication.Visible = true;
                hfInterestInReviewing.Value = "Yes";
                hfReviewerRequested.Value = "Yes";
            }
            else
            {
                // An ineligible user sees only the not-eligible panel, and the save button is
                // hidden.
                pnlProfile.Visible = false;
                pnlNotElibleToReview.Visible = true;
                btnSave.Visible = false;
            }
        }

        protected void ValidateThematicCenter(Object sender, ServerValidateEventArgs e)
        {
            Int32 selectedCount = 0;
            // At least one thematic center must be checked. For example, zero selected items make
            // the page invalid.
            foreach (ListItem item in cblThematicCenters.Items)
            {
                if (item.Selected) selectedCount++;
            }

            if (selectedCount > 0)
                e.IsValid = true;
            else
                e.IsValid = false;
        }

        protected void ValidateBiosketchRequired(Object sender, ServerValidateEventArgs e)
        {
            // These reviewer checks apply only while the hidden field says "Yes". Otherwise
            // IsValid is left at its default of true. An attachment already stored on the user
            // satisfies the check without a new upload.
            if (hfInterestInReviewing.Value == "Yes")
            {
                if (fuBiosketch.HasFile || user.Biosketch.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }
        
        protected void ValidateNihStudyExperienceRequired(Object sender, ServerValidateEventArgs e)
        {
            if (hfInterestInReviewing.Value == "Yes")
            {
                // An empty value means the blank item is still selected.
                if (ddlNihStudyExperience.SelectedValue == string.Empty)
                    e.IsValid = false;
                else
                    e.IsValid = true;
            }
        }

        protected void ValidateNihStudyExperienceListRequired(Object sender, ServerValidateEventArgs e)
        {
            // The list file is required only when the user is applying to review and has answered
            // "Yes" to NIH study experience. A file already stored on the user, read from the
            // field loaded in OnInit, also counts.
            if (hfInterestInReviewing.Value == "Yes" && ddlNihStudyExperience.SelectedValue == "Yes")
            {
                if (fuNihStudyExperienceList.HasFile || user.NihStudyExperienceList.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateGrantAdminRequired(Object sender, ServerValidateEventArgs e)
        {
            // The grant admin fields are required only when the user is not their own admin. When
            // cbSelfAdmin is checked, IsValid stays true.
            if (! cbSelfAdmin.Checked)
            {
                if (tbGrantAdmin.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateGrantAdminEmailRequired(Object sender, ServerValidateEventArgs e)
        {
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdminEmail.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateGrantAdminPhoneRequired(Object sender, ServerValidateEventArgs e)
        {
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdminPhone.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateMentorRequired(Object sender, ServerValidateEventArgs e)
        {
            // Mentor details are required only for the two fellow ranks. For any other rank,
            // including a custom one typed under "Other", IsValid stays true.
            if(ddlAcademicRank.SelectedValue == "Research Fellow" ||
                ddlAcademicRank.SelectedValue == "Clinical Research Fellow")
            {
                if (tbMentor.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateMentorEmailRequired(Object sender, ServerValidateEventArgs e)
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
        
        private void PopulateLookupLists()
        {
            // The reads run inside a transaction so that lazily loaded Children collections can be
            // fetched while the lists are built.
            using (DbSession.BeginTransaction())
            {
                // Ranks are ordered by Position and then Name, and each item uses the rank Name as
                // both its text and its value. LoadUser and SaveUser match on that text.
                List<AcademicRank> academicRanks = (from ar in DbSession.CreateCriteria(typeof(AcademicRank))
                            .AddOrder(Order.Asc("Position"))
                            .AddOrder(Order.Asc("Name")).List<AcademicRank>() select ar).ToList<AcademicRank>();

                ddlAcademicRank.Items.Add(new ListItem());
                foreach (AcademicRank ar in academicRanks)
                {
                    ddlAcademicRank.Items.Add(ar.Name);
                }

                // The join fetch with DistinctRootEntityResultTransformer gives one entity per
                // unit with Children already loaded, in Position and Name order.
                List<OrganizationalUnit> organizationalUnits = (from ou in DbSession.CreateCriteria(typeof(OrganizationalUnit))
                                                                 .AddOrder(Order.Asc("Position"))
                                                                 .AddOrder(Order.Asc("Name"))
                                                                 .SetFetchMode("Children", FetchMode.Join)
                                                                 .SetResultTransformer(new DistinctRootEntityResultTransformer()).List<OrganizationalUnit>() select ou).ToList<OrganizationalUnit>();

                ddlDepartment.Items.Add(new ListItem());
                ddlGrantOrganizationalUnit.Items.Add(new ListItem());
                // Only departments feed ddlDepartment. ddlGrantOrganizationalUnit also gets each
                // department's divisions, indented with " - ". For example, department A with
                // divisions X and Y gives the items blank, A, " - X", " - Y", and the thematic
                // centers are added after all departments.
                foreach (OrganizationalUnit department in organizationalUnits.Where(ou => ou.Type == OrganizationalUnitType.Department))
                {
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
                    ddlGrantOrganizationalUnit.Items.Add(new ListItem(department.Name, department.Id.ToString()));
                    foreach (OrganizationalUnit division in department.Children)
                    {
                        ddlGrantOrganizationalUnit.Items.Add(new ListItem(" - " + division.Name, division.Id.ToString()));
                    }
                }

                // ddlDivision is filled here only for the user's stored department. Otherwise it
                // stays empty until DepartmentChanged fills it.
                if (user != null && user.Department != null)
                {
                    ddlDivision.Items.Add(new ListItem());

                    foreach (OrganizationalUnit division in user.Department.Children)
                    {
                        ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                    }
                }

                foreach (OrganizationalUnit tc in organizationalUnits.Where(ou => ou.Type == OrganizationalUnitType.ThematicCenter))
                {
                    cblThematicCenters.Items.Add(new ListItem(tc.Name, tc.Id.ToString()));
                    ddlGrantOrganizationalUnit.Items.Add(new ListItem(tc.Name, tc.Id.ToString()));
                }
            }
        }
        
        private void LoadUser()
        {
            using (DbSession.BeginTransaction())
            {
                if (user != null)
                {
                    // The become-reviewer link is offered only to users who are not already
                    // reviewers or administrators and have not yet asked to review.
                    if(!user.Reviewer && !user.Administrator && !user.InterestInReviewing) lbBecomeReviewer.Visible = true;

                    tbFirst.Text = user.FirstName;
                    tbLast.Text = user.LastName;
                    tbDegrees.Text = user.Degrees;
                    tbEmail.Text = user.Email;

                    // A stored rank that is not among the items selects "Other" and shows the text
                    // in tbAcademicRank. For example, a rank of "Lecturer" shows "Other" in the
                    // dropdown and "Lecturer" in the box. SaveUser reverses this mapping.
                    if (ddlAcademicRank.Items.FindByValue(user.AcademicRank) == null)
                    {
                        ddlAcademicRank.SelectedValue = "Other";
                        tbAcademicRank.Text = user.AcademicRank;
                    }
                    else
                    {
                        ddlAcademicRank.SelectedValue = user.AcademicRank;
                    }

                    ddlGender.SelectedValue = user.Gender;
                    ddlRace.SelectedValue = user.Race;
                    ddlEthnicity.SelectedValue = user.Ethnicity;

                    foreach (ListItem item in cblThematicCenters.Items)
                    {
                        // An item is checked when its value equals the id, as a string, of any
                        // thematic center linked to the user.
                        if (user.ThematicCenters.Any(tc => tc.Id.ToString() == item.Value)) item.Selected = true;
                    }

                    if (user.Department != null)
                    {
                        ddlDepartment.SelectedValue = user.Department.Id.ToString();
                        tbDepartmentChief.Text = user.Department.ChiefFullName;
                        tbDepartmentChiefEmail.Text = user.Department.ChiefEmail;
                    }

                    if (user.Division != null)
                    {
                        ddlDivision.SelectedValue = user.Division.Id.ToString();
                        tbDivisionChief.Text = user.Division.ChiefFullName;
                        tbDivisionChiefEmail.Text = user.Division.ChiefEmail;
                    }

                    if (user.GrantOrganizationalUnit != null)
                    {
                        ddlGrantOrganizationalUnit.SelectedValue = user.GrantOrganizationalUnit.Id.ToString();
                        tbGrantOrganizationalUnitChief.Text = user.GrantOrganizationalUnit.ChiefFullName;
                        tbGrantOrganizationalUnitCode.Text = user.GrantOrganizationalUnit.Code;
                    }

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
                    
                    // The delegates column is hidden with a style rather than Visible, so its
                    // controls are still rendered, just not shown.
                    if(! user.Applicant) pnlDelegatesColumn.Attributes.Add("style", "display: none;");

                    if (user.Reviewer) pnlReviewerProfile.Visible = true;

                    if (user.InterestInReviewing) pnlReviewerApplication.Visible = true;

                    // The stored flags are turned into "Yes"/"No" strings in the hidden fields,
                    // which then carry the state through postbacks to the validators and SaveUser.
                    hfInterestInReviewing.Value = user.InterestInReviewing ? "Yes" : "No";
                    hfReviewerRequested.Value = user.ReviewerRequested ? "Yes" : "No";

                    ddlClinicalResearcher.SelectedValue = user.ClinicalResearcher ? "Yes" : "No";
                    ddlBasicResearcher.SelectedValue = user.BasicResearcher ? "Yes" : "No";
                    ddlOutcomesResearcher.SelectedValue = user.OutcomesResearcher ? "Yes" : "No";

                    if (user.Biosketch.IsNotNullOrEmpty())
                    {
                        hlBiosketch.Text = user.Biosketch;
                        // The link points at the stored attachment, found by user id, a fixed kind
                        // name and the stored file name; SaveUser stores uploads under the same
                        // kind name.
                        hlBiosketch.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "biosketch", user.Biosketch);
                        hlBiosketch.Target = "_blank";
                        hlBiosketch.Visible = true;
                    }

                    ddlNihStudyExperience.SelectedValue = user.NihStudyExperience ? "Yes" : "No";

                    if (user.NihStudyExperienceList.IsNotNullOrEmpty())
                    {
                        hlNihStudyExperienceList.Text = user.NihStudyExperienceList;
                        hlNihStudyExperienceList.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "nihstudyexperiencelist", user.NihStudyExperienceList);
                        hlNihStudyExperienceList.Target = "_blank";
                        hlNihStudyExperienceList.Visible = true;
                    }

                    tbReviewerReasons.Text = user.ReviewerReasons;
                    tbSundryFundNumber.Text = user.SundryFundNumber;

                    // The sundry fund number is shown in both the application box and the profile
                    // box. SaveUser reconciles the two for reviewers.
                    tbSundryFundNumberProfile.Text = user.SundryFundNumber;
                }
            }
        }

        private void SaveUser()
        {
            using (ITransaction tx = DbSession.BeginTransaction())
            {
                // The user is fetched again inside this transaction instead of reusing the field.
                // A login with no stored record gets a new user that is also marked Active.
                User user = null;
                if (CurrentUser != null)
                    user = DbSession.Get<User>(CurrentUser.Id);
                else
                    user = new User() { Login = CurrentUsername, Applicant = true, Active = true };

                // The snapshot taken before any change is used after the save to decide which
                // notification emails to send.
                User origUser = user.Clone();

                user.FirstName = tbFirst.Text;
                user.LastName = tbLast.Text;
                user.Degrees = tbDegrees.Text;
                user.Email = tbEmail.Text;

                // "Other" stores the free text from tbAcademicRank; any other choice stores the
                // dropdown text itself.
                if (ddlAcademicRank.SelectedValue == "Other")
                    user.AcademicRank = tbAcademicRank.Text;
                else
                    user.AcademicRank = ddlAcademicRank.SelectedValue;

                user.Gender = ddlGender.SelectedValue;
                user.Race = ddlRace.SelectedValue;
                user.Ethnicity = ddlEthnicity.SelectedValue;

                // The thematic centers are replaced as a whole by the checked items. Load
                // references each unit by id without reading its row first.
                user.ThematicCenters.Clear();
                foreach (ListItem item in cblThematicCenters.Items)
                {
                    if (item.Selected == true) user.ThematicCenters.Add(DbSession.Load<OrganizationalUnit>(item.Value.ToInt()));
                }

                // The blank item clears the reference. Any other value is read with Get, which
                // gives null when no unit has that id.
                if (ddlDepartment.SelectedValue.IsNullOrEmpty())
                {
                    user.Department = null;
                }
                else
                {
                    user.Department = DbSession.Get<OrganizationalUnit>(ddlDepartment.SelectedValue.ToInt());
                }

                if (ddlDivision.SelectedValue.IsNullOrEmpty())
                {
                    user.Division = null;
                }
                else
                {
                    user.Division = DbSession.Get<OrganizationalUnit>(ddlDivision.SelectedValue.ToInt());
                }

                if (ddlGrantOrganizationalUnit.SelectedValue.IsNullOrEmpty())
                {
                    user.GrantOrganizationalUnit = null;
                }
                else
                {
                    user.GrantOrganizationalUnit = DbSession.Get<OrganizationalUnit>(ddlGrantOrganizationalUnit.SelectedValue.ToInt());
                }

                user.GrantAdmin = tbGrantAdmin.Text;
                user.GrantAdminEmail = tbGrantAdminEmail.Text;
                user.GrantAdminPhone = tbGrantAdminPhone.Text;
                user.SelfAdmin = cbSelfAdmin.Checked;
                user.Mentor = tbMentor.Text;
                user.MentorEmail = tbMentorEmail.Text;
                user.AdminAssistant = tbAdminAssistant.Text;
                user.AdminAssistantEmail = tbAdminAssistantEmail.Text;

                // Added principals are worked out before the collection is replaced. Done
                // afterwards, every user in the picker would already be contained and nobody would
                // get an email. Each picker user who was not a principal before receives one
                // delegate-assigned email.
                List<User> notifyUsersPrincipalsAdded = dpDelegateFor.Users.Where(d => ! user.Principals.Contains(d)).ToList<User>();
                foreach (User principalAdded in notifyUsersPrincipalsAdded)
                {
                    EmailHelper.SendDelegateAssignedEmail(principalAdded, user);
                }

                user.Principals.Clear();
                user.Principals = dpDelegateFor.Users;

                // Delegates are written only for applicants, the same users whose delegates column
                // LoadUser shows. For everyone else the stored delegates are left as they are.
                if (user.Applicant)
                {
                    List<User> notifyUsersDelegatesAdded = dpMyDelegates.Users.Where(d => !user.Delegates.Contains(d)).ToList<User>();
                    foreach (User delegateAdded in notifyUsersDelegatesAdded)
                    {
                        EmailHelper.SendPrincipalAssignedEmail(delegateAdded, user);
                    }

                    user.Delegates.Clear();
                    user.Delegates = dpMyDelegates.Users;
                }

                // Every save marks the profile as complete, whichever optional sections were
                // filled in.
                user.ProfileComplete = true;

                // The reviewer fields are copied only while an application is active. Setting
                // newInterestInReviewing before InterestInReviewing is overwritten is what
                // captures the change from false to true.
                if (hfInterestInReviewing.Value == "Yes")
                {
                    if(!user.InterestInReviewing)
                        newInterestInReviewing = true;
                    user.InterestInReviewing = hfInterestInReviewing.Value == "Yes" ? true : false;
                    user.ReviewerRequested = hfReviewerRequested.Value == "Yes" ? true : false;
                    user.ClinicalResearcher = ddlClinicalResearcher.SelectedValue == "Yes" ? true : false;
                    user.BasicResearcher = ddlBasicResearcher.SelectedValue == "Yes" ? true : false;
                    user.OutcomesResearcher = ddlOutcomesResearcher.SelectedValue == "Yes" ? true : false;

                    // An existing attachment is kept unless a new file is uploaded. This matches
                    // the validators, which accept either one. A login with no stored record is
                    // saved first, so its files go under its own id.
                    if (user.Id == 0 && (fuBiosketch.HasFile || fuNihStudyExperienceList.HasFile)) DbSession.Save(user);
                    if (fuBiosketch.HasFile)
                    {
                        user.Biosketch = FileHelper.SaveProfileAttachment(user.Id, "biosketch", fuBiosketch.FileName, fuBiosketch.FileContent);
                    }

                    // The NIH answer is always stored while an application is active; the list
                    // attachment changes only when a new file is uploaded.
                    user.NihStudyExperience = ddlNihStudyExperience.SelectedValue == "Yes" ? true : false;

                    if (fuNihStudyExperienceList.HasFile)
                    {
                        user.NihStudyExperienceList = FileHelper.SaveProfileAttachment(user.Id, "nihstudyexperiencelist", fuNihStudyExperienceList.FileName, fuNihStudyExperienceList.FileContent);
                    }

                    user.ReviewerReasons = tbReviewerReasons.Text;
                    user.SundryFundNumber = tbSundryFundNumber.Text;
                }

                // For a reviewer, the profile box wins, then the application box, else the value
                // is cleared. For example, an empty profile box and "123" in the application box
                // store "123".
                if (user.Reviewer)
                {
                    if (tbSundryFundNumberProfile.Text.IsNotNullOrEmpty())
                        user.SundryFundNumber = tbSundryFundNumberProfile.Text;
                    else if (tbSundryFundNumber.Text.IsNotNullOrEmpty())
                        user.SundryFundNumber = tbSundryFundNumber.Text;
                    else
                        user.SundryFundNumber = string.Empty;
                }

                // This save happens before the emails and the commit, so a new user's data is in
                // the session that the emails and the commit below use.
                DbSession.Save(user);

                // A login that had no stored user is signed in with the record just saved.
                if (CurrentUsername.IsNotNullOrEmpty() && CurrentUser == null)
                {
                    SecurityHelpers.LoginUser(Session, user);
                }

                // Email errors in this block are swallowed, so a failed send does not stop the
                // commit below.
                try
                {
                    if (user.PrincipalsChanged(origUser))
                    {
                        EmailHelper.SendEmailToUser("Delegate For List Updated",
                                               "Your WELVIRIO grant application delegate for list has been updated.", user);
                    }
                    if (user.DelegatesChanged(origUser))
                    {
                        EmailHelper.SendEmailToUser("My Delegates List Updated",
                                               "Your WELVIRIO grant application my delegates list has been updated.", user);
                    }
                    // The general profile email is sent only when neither the principals list nor
                    // the delegates list changed. When a list changed, its own email replaces it.
                    if (! user.PrincipalsChanged(origUser) && ! user.DelegatesChanged(origUser))
                    {
                        EmailHelper.SendEmailToUser("User Profile Updated",
                                               "Your WELVIRIO grant application user profile has been updated.", user);
                    }
                    

                    // The administrator is notified only on the save that first records an
                    // interest in reviewing, not on later saves.
                    if(newInterestInReviewing)
                    {
                        String subject = "New Application To Become A Reviewer";
                        String body = string.Format("{0} {1} has applied to become a reviewer.", user.FirstName, user.LastName);
                        EmailHelper.SendEmailToAdministrator(subject, body);
                    }
                }
                catch { }

                // The commit comes last, after the delegate emails and the swallowed notification
                // block.
                tx.Commit();
            }
        }

        private Department FindDepartment(string chiefFullName)
        {
            string[] chiefNameSplit = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None);
            string chiefLastName = chiefNameSplit.Length >= 1 ? chiefNameSplit[0] : string.Empty;
            string chiefFirstName = chiefNameSplit.Length >= 2 ? chiefNameSplit[1] : string.Empty;

            Department department = DbSession.CreateCriteria(typeof(Department)).Add(Restrictions.Eq("ChiefLastName", chiefLastName))
                .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName)).UniqueResult<Department>();

            return department;
        }
    }
}
