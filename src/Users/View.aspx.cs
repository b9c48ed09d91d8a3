/*
 * Read-only administrator view of one user's profile and that user's applications. OnPreInit reads
 * the user id from the query string, and OnLoad then loads the User from the NHibernate session.
 * On the first request only, OnLoad fills the thematic-center list and then copies the user's data
 * into the page controls. The userId and user fields carry state between these stages.
 * SubmissionItemDataBound fills each row of the submissions repeater that LoadUser binds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;
using NHibernate.Criterion;

namespace ZalmeTra.App.Users
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class View : GmPage
    {
        /// <summary>
        /// Stays null when the "userId" query value is missing or empty. Convert.ToInt32 throws a
        /// FormatException for text that is not a number.
        /// </summary>
        private int? userId = null;

        /// <summary>
        /// Null when there is no id or no user has that id. LoadUser checks this to decide whether
        /// to fill the controls or only hide the application history.
        /// </summary>
        private User user;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // The id is parsed in PreInit, so it is already set when OnLoad looks up the user.
            if (!string.IsNullOrEmpty(Request.QueryString["userId"]))
                userId = Convert.ToInt32(Request.QueryString["userId"]);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The user is loaded on every request, postbacks included, so the Edit link is rebuilt
            // each time. If no user has this id, Get returns null and LoadUser shows no user.
            if (userId.HasValue)
            {
                user = DbSession.Get<User>(userId);

                hlEdit.NavigateUrl = string.Format("~/Users/Edit.aspx?userId={0}", userId);
            }

            // Lookup lists and user fields are filled only on the first request.
            if (!Page.IsPostBack)
            {
                // This must run before LoadUser, because LoadUser checks items that must already
                // be in cblThematicCenters.
                PopulateLookupLists();

                LoadUser();
            }
        }

        /// <summary>
        /// Runs once per repeater row. Header, footer and separator items carry no Submission, so
        /// the item-type check skips them. Form.Grant is read here without extra queries because
        /// LoadUser join-fetched both.
        /// </summary>
        protected void SubmissionItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.AlternatingItem ||
                e.Item.ItemType == ListItemType.Item)
            {
                var submission = (Submission)e.Item.DataItem;

                var ltrApplication = (Literal)e.Item.FindControl("ltrApplication");
                // Literal controls output their text as raw HTML, so every user-supplied value on
                // this page is HTML-encoded first.
                ltrApplication.Text = Server.HtmlEncode(submission.Form.Grant.Name);

                var ltrStatus = (Literal)e.Item.FindControl("ltrStatus");
                ltrStatus.Text = Server.HtmlEncode(submission.OverallStatus);

                var hlView = (HyperLink)e.Item.FindControl("hlView");
                // Both links carry the submission id. The view link opens in a new window through
                // Target "_blank".
                hlView.NavigateUrl = string.Format("~/Applications/View.aspx?submissionId={0}", submission.Id);
                hlView.Target = "_blank";
                hlView.CssClass = "action-link view-link";

                var hlSave = (HyperLink)e.Item.FindControl("hlSave");
                hlSave.NavigateUrl = string.Format("~/Applications/Print.aspx?submissionId={0}", submission.Id);
                hlSave.CssClass = "action-link save-link";
            }
        }

        /// <summary>
        /// Loads only the organizational units whose Type is ThematicCenter. Each list item's value
        /// is the unit's Id as a string, which LoadUser compares against the user's centers.
        /// </summary>
        private void PopulateLookupLists()
        {
            using (DbSession.BeginTransaction())
            {
                var thematicCenters = DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Type", OrganizationalUnitType.ThematicCenter)).List<OrganizationalUnit>().ToList();

                foreach (var thematicCenter in thematicCenters)
                {
                    cblThematicCenters.Items.Add(new ListItem(thematicCenter.Name, thematicCenter.Id.ToString()));
                }
            }
        }

        private void LoadUser()
        {
            using (DbSession.BeginTransaction())
            {
                // With no user, no field is set. Only the application history panel is hidden, so
                // the controls keep their markup defaults.
                if (user != null)
                {
                    hfUserId.Value = user.Id.ToString();

                    ltrFirst.Text = Server.HtmlEncode(user.FirstName);
                    ltrLast.Text = Server.HtmlEncode(user.LastName);
                    ltrEmail.Text = Server.HtmlEncode(user.Email);
                    ltrDegrees.Text = Server.HtmlEncode(user.Degrees);
                    ltrAcademicRank.Text = Server.HtmlEncode(user.AcademicRank);
                    ltrGender.Text = Server.HtmlEncode(user.Gender);
                    ltrRace.Text = Server.HtmlEncode(user.Race);
                    ltrEthnicity.Text = Server.HtmlEncode(user.Ethnicity);

                    // The match compares ids as strings. For a user in centers 3 and 7, the items
                    // with values "3" and "7" are checked, and all other items are left unchanged.
                    foreach (ListItem item in cblThematicCenters.Items)
                    {
                        if (user.ThematicCenters.Any(tc => tc.Id.ToString() == item.Value))
                            item.Selected = true;
                    }
                    
                    // Department, Division and GrantOrganizationalUnit may each be null. Their
                    // literals then stay empty instead of throwing.
                    if (user.Department != null)
                    {
                        ltrDepartment.Text = Server.HtmlEncode(user.Department.Name);
                        ltrDepartmentChief.Text = Server.HtmlEncode(user.Department.ChiefFullName);
                        ltrDepartmentChiefEmail.Text = Server.HtmlEncode(user.Department.ChiefEmail);
                    }

                    if (user.Division != null)
                    {
                        ltrDivision.Text = Server.HtmlEncode(user.Division.Name);
                        ltrDivisionChief.Text = Server.HtmlEncode(user.Division.ChiefFullName);
                        ltrDivisionChiefEmail.Text = Server.HtmlEncode(user.Division.ChiefEmail);
                    }

                    if (user.GrantOrganizationalUnit != null)
                    {
                        ltrGrantOrganizationalUnit.Text = Server.HtmlEncode(user.GrantOrganizationalUnit.Name);
                        ltrGrantOrganizationalUnitChief.Text = Server.HtmlEncode(user.GrantOrganizationalUnit.ChiefFullName);
                        ltrGrantOrganizationalUnitCode.Text = Server.HtmlEncode(user.GrantOrganizationalUnit.Code);
                    }

                    ltrGrantAdmin.Text = Server.HtmlEncode(user.GrantAdmin);
                    ltrGrantAdminEmail.Text = Server.HtmlEncode(user.GrantAdminEmail);
                    ltrGrantAdminPhone.Text = Server.HtmlEncode(user.GrantAdminPhone);
                    cbSelfAdmin.Checked = user.SelfAdmin;

                    // The mentor fields apply only to these three exact rank strings. The
                    // comparison is ordinal and case-sensitive, so "instructor" hides the panel.
                    if (user.AcademicRank == "Instructor"
                        || user.AcademicRank == "Clinical Research Fellow"
                        || user.AcademicRank == "Research Fellow")
                    {
                        ltrMentor.Text = Server.HtmlEncode(user.Mentor);
                        ltrMentorEmail.Text = Server.HtmlEncode(user.MentorEmail);
                    }
                    else
                    {
                        pnlMentorFields.Visible = false;
                    }

                    ltrAdminAssistant.Text = Server.HtmlEncode(user.AdminAssistant);
                    ltrAdminAssistantEmail.Text = Server.HtmlEncode(user.AdminAssistantEmail);

                    // Both delegate panels show the two directions of delegation (users this user
                    // acts for, and users who act for this user), read-only, keyed to this user's
                    // id.
                    dpDelegateFor.Users = user.Principals;
                    dpDelegateFor.SubjectUserId = user.Id;
                    dpDelegateFor.ReadOnly = true;

                    dpMyDelegates.Users = user.Delegates;
                    dpMyDelegates.SubjectUserId = user.Id;
                    dpMyDelegates.ReadOnly = true;

                    // Hiding with an inline style, instead of Visible = false, still renders the
                    // column's markup but keeps it out of view.
                    if (!user.Applicant)
                        pnlDelegatesColumn.Attributes.Add("style", "display: none;");

                    ltrLogin.Text = Server.HtmlEncode(user.Login);
                    ltrExternal.Text = user.External ? "Yes" : "No";
                    
                    cbAdministrator.Checked = user.Administrator;

                    cbReviewer.Checked = user.Reviewer;
                    // The requested box is checked only while a request is still pending. A user
                    // with Reviewer true and ReviewerRequested true shows it unchecked.
                    cbReviewerRequested.Checked = !user.Reviewer && user.ReviewerRequested;
                    cbApplicant.Checked = user.Applicant;

                    hfInterestInReviewing.Value = user.InterestInReviewing ? "Yes" : "No";
                    ltrClinicalResearcher.Text = user.ClinicalResearcher ? "Yes" : "No";
                    ltrBasicResearcher.Text = user.BasicResearcher ? "Yes" : "No";
                    ltrOutcomesResearcher.Text = user.OutcomesResearcher ? "Yes" : "No";

                    // The biosketch link is made visible only when a file name is stored. The link
                    // text is the encoded file name, and FileHelper builds the URL from the user
                    // id and that name.
                    if (user.Biosketch.IsNotNullOrEmpty())
                    {
                        hlBiosketch.Text = Server.HtmlEncode(user.Biosketch);
                        hlBiosketch.NavigateUrl = FileHelper.GetProfileAttachmentUrl(user.Id, "biosketch", user.Biosketch);
                        hlBiosketch.Target = "_blank";
                        hlBiosketch.Visible = true;
                    }

                    ltrReviewerReasons.Text = Server.HtmlEncode(user.ReviewerReasons);
                    ltrSundryFundNumber.Text = Server.HtmlEncode(user.SundryFundNumber);

                    // Nullable values render as empty text when unset. In the "MM/dd/yyyy" format,
                    // "/" is replaced by the current culture's date separator.
                    ltrDateApprovedAsReviewer.Text = (user.DateApprovedAsReviewer.HasValue) ? user.DateApprovedAsReviewer.Value.ToString("MM/dd/yyyy") : string.Empty;
                    ltrReviewerRating.Text = (user.ReviewerRating.HasValue) ? user.ReviewerRating.Value.ToString() : string.Empty;
                    cbReviewerCoChair.Checked = user.ReviewerCoChair;
                    ltrCommentsAboutReviewer.Text = Server.HtmlEncode(user.CommentsAboutReviewer);
                    cbReviewClaflin.Checked = user.ReviewClaflin;
                    cbReviewGoodman.Checked = user.ReviewGoodman;
                    cbReviewMartin.Checked = user.ReviewMartin;
                    cbReviewMaoPsda.Checked = user.ReviewMaoPsda;
                    cbReviewMghMit.Checked = user.ReviewMghMit;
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

                    // One query loads the submissions created for this user, with Form and
                    // Form.Grant joined in. Neither the sort below nor the repeater rows trigger
                    // lazy loads.
                    var submissions = DbSession.CreateCriteria<Submission>()
                                               .Add(Restrictions.Eq("CreatedFor.Id", user.Id))
                                               .SetFetchMode("Form", FetchMode.Join)
                                               .SetFetchMode("Form.Grant", FetchMode.Join)
                                               .List<Submission>().ToList();

                    // The sort runs in memory. Ordering a bool descending puts true first, so open
                    // grants come before closed ones, and within each group the newest submission
                    // comes first.
                    var sortedSubmissions = submissions.OrderByDescending(s => s.Form.Grant.Open)
                                                       .ThenByDescending(s => s.CreatedAt);

                    rptSubmissions.DataSource = sortedSubmissions;
                    rptSubmissions.DataBind();

                    // The repeater is still bound when the list is empty. The history panel is
                    // then hidden, so an empty table is not shown.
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
        /// Looks up a department by a chief name written as "Last, First". For example, "Doe, Jane"
        /// splits into last name "Doe" and first name "Jane". Text without ", " becomes the last
        /// name with an empty first name, and any parts after the second are ignored. A null
        /// argument throws. NHibernate's UniqueResult returns null when no department matches and
        /// throws when more than one does.
        /// </summary>
        private Department FindDepartment(string chiefFullName)
        {
            var chiefNameParts = chiefFullName.Split(new[] { ", " }, StringSplitOptions.None);

            var chiefLastName = (chiefNameParts.Length >= 1) ? chiefNameParts[0] : string.Empty;
            var chiefFirstName = (chiefNameParts.Length >= 2) ? chiefNameParts[1] : string.Empty;

            var department = DbSession.CreateCriteria<Department>()
                .Add(Restrictions.Eq("ChiefLastName", chiefLastName))
                .Add(Restrictions.Eq("ChiefFirstName", chiefFirstName))
                .UniqueResult<Department>();

            return department;
        }
    }
}
