/*
 * Admin-only page for creating or editing one user record, bound to ASP.NET Web Forms controls and
 * persisted through an NHibernate session. The user id is read from the query string in OnPreInit,
 * and the entity is loaded on every request in OnLoad. On the first request, the lookup lists are
 * filled first and the form is then loaded from the user, because loading selects values in those
 * lists. The auto-postback handlers refill dependent lists and chief fields from organizational
 * units. The custom validators gate the save handler, which copies the form back onto the entity,
 * sends delegate notification emails and commits in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using NHibernate.Transform;

namespace ZalmeTra.App.Users
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class Edit : GmPage
    {
        /// <summary>
        /// Null when the query string has no userId; SaveUser then creates a new User.
        /// </summary>
        private int? userId;
        /// <summary>
        /// Loaded on every request, postbacks included, so that the validators and SaveUser can
        /// compare against or update the stored record.
        /// </summary>
        private User user;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Convert.ToInt32 throws a FormatException for a non-numeric userId, so a malformed
            // link fails here rather than opening a blank form.
            if (!String.IsNullOrEmpty(Request.QueryString["userId"]))
                userId = Convert.ToInt32(Request.QueryString["userId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (userId.HasValue)
            {
                // ISession.Get returns null when no row has this id, so an unknown id is handled
                // the same way as a new user.
                user = DbSession.Get<User>(userId);
            }

            if (!Page.IsPostBack)
            {
                // The order matters: LoadUser sets SelectedValue on lists that PopulateLookupLists
                // fills. On postback both are skipped, because view state keeps the items and the
                // posted selections.
                PopulateLookupLists();
                LoadUser();
            }
        }

        protected void SaveUserHandler(object sender, EventArgs e)
        {
            // Page.IsValid reflects every validator below, including the server-side custom ones.
            // The redirect to the list page happens only after SaveUser has committed.
            if (Page.IsValid)
            {
                SaveUser();
                Response.Redirect("~/Users/List.aspx");
            }
        }

        protected void DepartmentChanged(object sender, EventArgs e) {
            // Fetches the chosen department with its Children in one joined query.
            // DistinctRootEntity folds the one-row-per-child result back into a single entity; for
            // example, three children give three rows but one department.
            OrganizationalUnit department = DbSession.CreateCriteria<OrganizationalUnit>()
                .Add(Restrictions.Eq("Id", ddlDepartment.SelectedValue.ToInt()))
                .SetFetchMode("Children", NHibernate.FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .UniqueResult<OrganizationalUnit>();
            
            if (department != null) {
                tbDepartmentChief.Text = department.ChiefFullName;
                tbDepartmentChiefEmail.Text = department.ChiefEmail;

                // The division list is rebuilt from the new department's children, with a leading
                // blank item. The division chief boxes are cleared because the old division no
                // longer belongs to this department.
                ddlDivision.Items.Clear();
                ddlDivision.Items.Add(new ListItem());
                foreach (OrganizationalUnit division in department.Children) {
                    ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                }

                tbDivisionChief.Text = string.Empty;
                tbDivisionChiefEmail.Text = string.Empty;
            } else {
                // The blank item: no department, so no division or chiefs are left from the old one.
                ddlDivision.Items.Clear();
                ddlDivision.Items.Add(new ListItem());
                tbDepartmentChief.Text = tbDepartmentChiefEmail.Text = tbDivisionChief.Text = tbDivisionChiefEmail.Text = string.Empty;
            }
        }

        protected void DivisionChanged(object sender, EventArgs e)
        {
            // When no unit matches the selected value, the chief boxes keep whatever text they had
            // before.
            OrganizationalUnit division = DbSession.CreateCriteria<OrganizationalUnit>()
                .Add(Restrictions.Eq("Id", ddlDivision.SelectedValue.ToInt()))
                .UniqueResult<OrganizationalUnit>();

            if (division != null)
            {
                tbDivisionChief.Text = division.ChiefFullName;
                tbDivisionChiefEmail.Text = division.ChiefEmail;
            }
        }

        protected void GrantOrganizationalUnitChanged(object sender, EventArgs e)
        {
            // The grant list mixes departments, their children and thematic centers, so any of
            // these can be looked up here by id. The chief name and the unit code are shown for
            // it.
            OrganizationalUnit ou = DbSession.CreateCriteria<OrganizationalUnit>()
                .Add(Restrictions.Eq("Id", ddlGrantOrganizationalUnit.SelectedValue.ToInt()))
                .UniqueResult<OrganizationalUnit>();

            if (ou != null)
            {
                tbGrantOrganizationalUnitChief.Text = ou.ChiefFullName;
                tbGrantOrganizationalUnitCode.Text = ou.Code;
            }
        }

        protected void ValidateThematicCenter(object sender, ServerValidateEventArgs e)
        {
            // Passes when at least one thematic center is checked, and fails when none are
            // checked.
            int cnt = 0;
            foreach (ListItem li in cblThematicCenters.Items)
            {
                if (li.Selected)
                    cnt++;
            }

            if (cnt > 0)
                e.IsValid = true;
            else
                e.IsValid = false;
        }

        protected void ValidateGrantAdminRequired(object sender, ServerValidateEventArgs e)
        {
            // The grant admin name is required only when the user is not their own admin. When
            // cbSelfAdmin is checked, IsValid is left as the validator passed it in.
            if (!cbSelfAdmin.Checked)
            {
                if (tbGrantAdmin.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        /// <summary>
        /// This follows the same rule as ValidateGrantAdminRequired, here applied to the admin
        /// email.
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
        /// This follows the same rule as ValidateGrantAdminRequired, here applied to the admin
        /// phone.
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

        protected void ValidateMentorRequired(object sender, ServerValidateEventArgs e) {
            // A mentor is required only for these two rank values. The values are matched against
            // academic rank names, because PopulateLookupLists adds each rank by name, with the
            // name as both text and value.
            if (ddlAcademicRank.SelectedValue == "Research Fellow" || ddlAcademicRank.SelectedValue == "Clinical Research Fellow") {
                if (tbMentor.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidateMentorEmailRequired(object sender, ServerValidateEventArgs e) {
            // This follows the same rank rule as ValidateMentorRequired, here applied to the
            // mentor email.
            if (ddlAcademicRank.SelectedValue == "Research Fellow" || ddlAcademicRank.SelectedValue == "Clinical Research Fellow") {
                if (tbMentorEmail.Text.IsNotNullOrEmpty())
                    e.IsValid = true;
                else
                    e.IsValid = false;
            }
        }

        protected void ValidatePasswordRequired(object sender, ServerValidateEventArgs e) {
            // Fails only when the user is external, no new password is typed, and there is no
            // stored encrypted password. For example, editing an external user who already has a
            // password with the box left blank passes, and SaveUser then keeps the old password.
            if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNullOrEmpty() && (user == null || user.EncryptedPassword.IsNullOrEmpty())) {
                e.IsValid = false;
            } else {
                e.IsValid = true;
            }
        }

        protected void SubmissionItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no Submission and are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Submission submission = (Submission)e.Item.DataItem;

                System.Web.UI.WebControls.HyperLink hlApplication = (System.Web.UI.WebControls.HyperLink)e.Item.FindControl("hlApplication");
                // The loop relies on Form and Form.Grant being fetched with the submission in
                // LoadUser's joined query.
                hlApplication.Text = submission.Form.Grant.Name;
                // The link opens the submission's view page in a new window, keyed by submission
                // id.
                hlApplication.NavigateUrl = string.Format("~/Applications/View.aspx?submissionId={0}", submission.Id);
                hlApplication.Target = "_blank";

                Literal ltrStatus = (Literal)e.Item.FindControl("ltrStatus");
                ltrStatus.Text = submission.OverallStatus;
            }
        }

        private void PopulateLookupLists()
        {
            using (DbSession.BeginTransaction())
            {
                // Ranks are sorted by Position and then by Name. Each rank is added with its name
                // as both text and value, after a blank first item.
                List<AcademicRank> ranks = DbSession.CreateCriteria<AcademicRank>()
                    .AddOrder(Order.Asc("Position")).AddOrder(Order.Asc("Name"))
                    .List<AcademicRank>().ToList();
                ddlAcademicRank.Items.Add(new ListItem());
                foreach (AcademicRank rank in ranks)
                {
                    ddlAcademicRank.Items.Add(rank.Name);
                }

                // All organizational units are loaded in one query with their children joined.
                // DistinctRootEntity removes the duplicate roots that the join produces.
                List<OrganizationalUnit> ous = DbSession.CreateCriteria<OrganizationalUnit>()
                    .AddOrder(Order.Asc("Position")).AddOrder(Order.Asc("Name"))
                    .SetFetchMode("Children", NHibernate.FetchMode.Join)
                    .SetResultTransformer(Transformers.DistinctRootEntity)
                    .List<OrganizationalUnit>().ToList();

                ddlDepartment.Items.Add(new ListItem());
                ddlGrantOrganizationalUnit.Items.Add(new ListItem());
                // Only departments are top-level entries. In the grant list, each department is
                // followed by its children, prefixed with " - " so that they read as nested.
                foreach (OrganizationalUnit ou in ous.Where(ou => ou.Type == OrganizationalUnitType.Department)) {
                    ddlDepartment.Items.Add(new ListItem(ou.Name, ou.Id.ToString()));
                    ddlGrantOrganizationalUnit.Items.Add(new ListItem(ou.Name, ou.Id.ToString()));
                    foreach (OrganizationalUnit child in ou.Children) {
                        ddlGrantOrganizationalUnit.Items.Add(new ListItem(" - " + child.Name, child.Id.ToString()));
                    }
                }

                // The division list is filled only from the stored user's department. For a new
                // user it stays empty until DepartmentChanged fills it.
                if (user != null && user.Department != null) {
                    ddlDivision.Items.Add(new ListItem());
                    foreach (OrganizationalUnit division in user.Department.Children) {
                        ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                    }
                }

                // Thematic centers go both into the checkbox list and at the end of the grant
                // list, after all departments.
                foreach (OrganizationalUnit tc in ous.Where(ou => ou.Type == OrganizationalUnitType.ThematicCenter)) {
                    cblThematicCenters.Items.Add(new ListItem(tc.Name, tc.Id.ToString()));
                    ddlGrantOrganizationalUnit.Items.Add(new ListItem(tc.Name, tc.Id.ToString()));
                }
            }
        }

        private void LoadUser()
        {
            // The transaction spans the reads, including the lazy collections that are touched
            // below.
            using (DbSession.BeginTransaction())
            {
                if (user != null)
                {
                    hfUserId.Value = user.Id.ToString();
                    tbFirst.Text = user.FirstName;
                    tbLast.Text = user.LastName;
                    tbEmail.Text = user.Email;
                    tbDegrees.Text = user.Degrees;
                    // A stored rank that is not in the list is shown as "Other", with its text in
                    // the free-text box. This relies on an item with the value "Other" being
                    // present in the list.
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

                    // Checkbox values are unit ids as strings, so each is compared with
                    // tc.Id.ToString().
                    foreach (ListItem li in cblThematicCenters.Items) {
                        if (user.ThematicCenters.Any(tc => tc.Id.ToString() == li.Value))
                            li.Selected = true;
                    }

                    // Departments, divisions and grant units each set both the selection and the
                    // chief fields, which DepartmentChanged, DivisionChanged and
                    // GrantOrganizationalUnitChanged would otherwise fill.
                    if (user.Department != null) {
                        ddlDepartment.SelectedValue = user.Department.Id.ToString();
                        tbDepartmentChief.Text = user.Department.ChiefFullName;
                        tbDepartmentChiefEmail.Text = user.Department.ChiefEmail;
                    }

                    if (user.Division != null) {
                        ddlDivision.SelectedValue = user.Division.Id.ToString();
                        tbDivisionChief.Text = user.Division.ChiefFullName;
                        tbDivisionChiefEmail.Text = user.Division.ChiefEmail;
                    }

                    if (user.GrantOrganizationalUnit != null) {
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

                    // Each picker gets the user id as its subject, next to its current list: users
                    // this person acts for, and this person's own delegates.
                    dpDelegateFor.Users = user.Principals;
                    dpDelegateFor.SubjectUserId = user.Id;

                    dpMyDelegates.Users = user.Delegates;
                    dpMyDelegates.SubjectUserId = user.Id;

                    // Hiding the panel with an inline style rather than Visible keeps its controls
                    // rendered into the page.
                    if (!user.Applicant)
                        pnlDelegatesColumn.Attributes.Add("style", "display: none;");

                    tbLogin.Text = user.Login;
                    ddlExternal.SelectedValue = user.External ? "Yes" : "No";
                    cbAdministrator.Checked = user.Administrator;
                    cbReviewer.Checked = user.Reviewer;
                    // The requested box is shown only for users who are not yet reviewers, which
                    // mirrors the rule SaveUser applies on the way back.
                    cbReviewerRequested.Checked = !user.Reviewer && user.ReviewerRequested;
                    cbApplicant.Checked = user.Applicant;
                    hfInterestInReviewing.Value = user.InterestInReviewing ? "Yes" : "No";
                    ddlClinicalResearcher.SelectedValue = user.ClinicalResearcher ? "Yes" : "No";
                    ddlBasicResearcher.SelectedValue = user.BasicResearcher ? "Yes" : "No";
                    ddlOutcomesResearcher.SelectedValue = user.OutcomesResearcher ? "Yes" : "No";

                    // The biosketch link is shown only when a file name is stored; it points to
                    // the attachment saved under the user's id.
                    if (user.Biosketch.IsNotNullOrEmpty()) {
                        hlBiosketch.Text = user.Biosketch;
                        hlBiosketch.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "biosketch", user.Biosketch);
                        hlBiosketch.Target = "_blank";
                        hlBiosketch.Visible = true;
                    }
                    tbReviewerReasons.Text = user.ReviewerReasons;
                    tbSundryFundNumber.Text = user.SundryFundNumber;

                    // A missing date shows as empty text. A missing rating selects the list item
                    // whose value is an empty string.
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
                    cbReviewNih.Checked = user.ReviewNih;
                    cbReviewHood.Checked = user.ReviewHood;
                    cbReviewLandenberger.Checked = user.ReviewLandenberger;
                    cbReviewMallinckrodt.Checked = user.ReviewMallinckrodt;
                    cbReviewPathways.Checked = user.ReviewPathways;

                    // Fetches the user's submissions with Form and Grant joined, so that ordering
                    // and the repeater's item binding do not load them one by one.
                    List<Submission> submissions = DbSession.CreateCriteria<Submission>()
                        .Add(Restrictions.Eq("CreatedFor.Id", user.Id))
                        .SetFetchMode("Form", NHibernate.FetchMode.Join)
                        .SetFetchMode("Form.Grant", NHibernate.FetchMode.Join)
                        .List<Submission>().ToList();

                    // Open grants come first (true sorts before false in descending order), and
                    // within each group the newest submissions come first.
                    var orderedSubmissions = submissions
                        .OrderByDescending(s => s.Form.Grant.Open)
                        .ThenByDescending(s => s.CreatedAt);

                    rptSubmissions.DataSource = orderedSubmissions;
                    rptSubmissions.DataBind();

                    // The history panel is hidden when there are no submissions, and also for new
                    // users.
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

        private void SaveUser()
        {
            // All entity changes, including the early save used for a new user's biosketch, commit
            // together at the end.
            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                if (user == null)
                {
                    user = new User();
                    // New users start active. The other fields come from the form below.
                    user.Active = true;
                }

                // A snapshot of the user before any edits, passed later to PrincipalsChanged and
                // DelegatesChanged to decide which summary emails to send.
                User oldUser = user.Clone();

                user.FirstName = tbFirst.Text;
                user.LastName = tbLast.Text;
                user.Degrees = tbDegrees.Text;
                user.Email = tbEmail.Text;

                // "Other" means the free-text box holds the rank. Otherwise the list value, which
                // is the rank name, is stored.
                if (ddlAcademicRank.SelectedValue == "Other")
                    user.AcademicRank = tbAcademicRank.Text;
                else
                    user.AcademicRank = ddlAcademicRank.SelectedValue;

                user.Gender = ddlGender.SelectedValue;
                user.Race = ddlRace.SelectedValue;
                user.Ethnicity = ddlEthnicity.SelectedValue;

                // The thematic center set is rebuilt from the checked boxes. Load is used because
                // the ids come from the list PopulateLookupLists built.
                user.ThematicCenters.Clear();
                foreach (ListItem li in cblThematicCenters.Items) {
                    if (li.Selected)
                        user.ThematicCenters.Add(DbSession.Load<OrganizationalUnit>(li.Value.ToInt()));
                }

                // A blank selection stores null. Otherwise Get fetches the unit by the selected
                // id. The same rule applies to the division and grant unit below.
                if (ddlDepartment.SelectedValue.IsNullOrEmpty()) {
                    user.Department = null;
                } else {
                    user.Department = DbSession.Get<OrganizationalUnit>(ddlDepartment.SelectedValue.ToInt());
                }

                if (ddlDivision.SelectedValue.IsNullOrEmpty()) {
                    user.Division = null;
                } else {
                    user.Division = DbSession.Get<OrganizationalUnit>(ddlDivision.SelectedValue.ToInt());
                }

                if (ddlGrantOrganizationalUnit.SelectedValue.IsNullOrEmpty()) {
                    user.GrantOrganizationalUnit = null;
                } else {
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

                // New principals must be found before the collection is replaced at the next step,
                // or every user in the picker would compare as already present.
                var newPrincipals = dpDelegateFor.Users.Where(d => !user.Principals.Contains(d)).ToList();
                if (!cbDoNotNotify.Checked)
                {
                    foreach (var d in newPrincipals)
                    {
                        EmailHelper.SendDelegateAssignedEmail(d, user);
                    }
                }
                // The picker's list becomes the stored list of users this person is a delegate
                // for.
                user.Principals.Clear();
                user.Principals = dpDelegateFor.Users;

                // The delegate list is saved for users who were applicants or are made applicants
                // on this save (the checkbox value itself is applied further down), so a new
                // user's delegates come with its first save.
                if (user.Applicant || cbApplicant.Checked) {
                    // New delegates are computed against the stored list before it is replaced, in
                    // the same way as the principals above.
                    var newDelegates = dpMyDelegates.Users.Where(d => !user.Delegates.Contains(d)).ToList();
                    if (!cbDoNotNotify.Checked)
                    {
                        foreach (var d in newDelegates)
                        {
                            EmailHelper.SendPrincipalAssignedEmail(d, user);
                        }
                    }
                    user.Delegates.Clear();
                    user.Delegates = dpMyDelegates.Users;
                }

                user.Login = tbLogin.Text;
                user.External = (ddlExternal.SelectedValue == "Yes" ? true : false);
                // The password is set only for external users who typed one. A blank box keeps the
                // stored password.
                if (ddlExternal.SelectedValue == "Yes" && tbPassword.Text.IsNotNullOrEmpty()) {
                    user.Password = tbPassword.Text;
                }
                user.Administrator = cbAdministrator.Checked;
                user.Reviewer = cbReviewer.Checked;
                // Checking reviewer clears the request flag. For example, with both boxes checked,
                // Reviewer becomes true and ReviewerRequested becomes false.
                user.ReviewerRequested = !cbReviewer.Checked && cbReviewerRequested.Checked;
                user.Applicant = cbApplicant.Checked;
                // The hidden field holds "Yes" or "No", as LoadUser writes it, and any other value
                // reads as false.
                user.InterestInReviewing = (hfInterestInReviewing.Value == "Yes" ? true : false);
                user.ClinicalResearcher = (ddlClinicalResearcher.SelectedValue == "Yes" ? true : false);
                user.BasicResearcher = (ddlBasicResearcher.SelectedValue == "Yes" ? true : false);
                user.OutcomesResearcher = (ddlOutcomesResearcher.SelectedValue == "Yes" ? true : false);
                // The biosketch is replaced only when a new file is uploaded. Otherwise the stored
                // file name is kept. A new user is saved first, so the file goes under its own id.
                if (fuBiosketch.HasFile) {
                    if (user.Id == 0) DbSession.Save(user);
                    user.Biosketch = FileHelper.SaveProfileAttachment(user.Id, "biosketch", fuBiosketch.FileName, fuBiosketch.FileContent);
                }
                user.ReviewerReasons = tbReviewerReasons.Text;
                user.SundryFundNumber = tbSundryFundNumber.Text;
                // Empty text or an empty list value become null, through the ToNullable helpers.
                user.DateApprovedAsReviewer = tbDateApprovedAsReviewer.Text.ToNullableDateTime();
                user.ReviewerRating = ddlReviewerRating.SelectedValue.ToNullableInt();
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
                user.ReviewNih = cbReviewNih.Checked;
                user.ReviewHood = cbReviewHood.Checked;
                user.ReviewLandenberger = cbReviewLandenberger.Checked;
                user.ReviewMallinckrodt = cbReviewMallinckrodt.Checked;
                user.ReviewPathways = cbReviewPathways.Checked;

                // Saving through this page always marks the profile complete, for new and existing
                // users alike.
                user.ProfileComplete = true;
                DbSession.Save(user);

                // Errors from these two summary emails are caught and dropped, so the transaction
                // below still commits.
                try
                {
                    // Each summary email is sent only when the list differs from the snapshot and
                    // notifications are not turned off.
                    if (user.PrincipalsChanged(oldUser) && !cbDoNotNotify.Checked)
                    {
                        EmailHelper.SendEmailToUser("Delegate For List Updated", "Your WELVIRIO grant application delegate for list has been updated.", user);
                    }

                    if (user.DelegatesChanged(oldUser) && !cbDoNotNotify.Checked)
                    {
                        EmailHelper.SendEmailToUser("My Delegates List Updated", "Your WELVIRIO grant application my delegates list has been updated.", user);
                    }
                }
                catch
                {
                }

                // Nothing is committed until here. An exception earlier in the method leaves the
                // using block without committing.
                transaction.Commit();
            }
        }

        private Department FindDepartment(string chiefFullName) {
            // Expects the name as "Last, First", split on ", ". For example, "A, B" gives last
            // name "A" and first name "B". A string without ", " becomes the last name, with an
            // empty first name.
            string[] splitName = chiefFullName.Split(new string[] { ", " }, StringSplitOptions.None);
            string lastName = splitName.Length >= 1 ? splitName[0] : string.Empty;
            string firstName = splitName.Length >= 2 ? splitName[1] : string.Empty;

            // UniqueResult returns null when no department matches and throws when more than one
            // does.
            Department department = DbSession.CreateCriteria<Department>()
                .Add(Restrictions.Eq("ChiefLastName", lastName))
                .Add(Restrictions.Eq("ChiefFirstName", firstName))
                .UniqueResult<Department>();

            return department;
        }
    }
}
