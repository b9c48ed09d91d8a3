/*
 * Builds the top navigation menu on each load from the current user's roles. When there is no
 * current user, or the hosting page asks to hide the menu, every menu panel is hidden and no links
 * are set. Otherwise each panel either gets its link set to a path under GetWebRoot() or is hidden
 * when the user lacks the needed role. The role checks are independent, so a user with several
 * roles sees the union of their panels.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalmeTra.App.Helpers;
using ZalmeTra.App;
namespace ZalmeTra.App.Controls
{
    public partial class TopNavigation : GmControl
    {
        protected override void OnLoad(EventArgs e)
        {
            // The as-cast yields null when the hosting page is not a GmPage, and then only the
            // user check decides.
            GmPage oPage = this.Page as GmPage;
            // The null user is tested first, so the role reads below never run on a null user.
            if (CurrentUser == null || (oPage != null && oPage.HideTopNavigation))
            {
                this.pnlAdmin.Visible = false;
                this.pnlReports.Visible = false;
                this.pnlReviewerQueue.Visible = false;
                this.pnlMyApplications.Visible = false;
                this.pnlMyProfile.Visible = false;
                this.pnlCurrentOpportunities.Visible = false;
                this.pnlSettings.Visible = false;
                this.pnlLogout.Visible = false;
            }
            else
            {

                if (CurrentUser.Administrator)
                {
                    this.hlGrants.NavigateUrl = GetWebRoot() + "/Grants/List.aspx";
                    this.hlUsers.NavigateUrl = GetWebRoot() + "/Users/List.aspx";
                    this.hlDepartments.NavigateUrl = GetWebRoot() + "/Departments/List.aspx";
                    this.hlThematicCenters.NavigateUrl = GetWebRoot() + "/ThematicCenters/List.aspx";
                    this.hlOrganizationalUnits.NavigateUrl = GetWebRoot() + "/OrganizationalUnits/List.aspx";
                    this.hlGrantTypes.NavigateUrl = GetWebRoot() + "/GrantTypes/List.aspx";
                    this.hlSettings.NavigateUrl = GetWebRoot() + "/Settings.aspx";
                    this.hlReviewersPool.NavigateUrl = GetWebRoot() + "/Reports/ReviewersPool.aspx";
                    this.hlReviewersStipend.NavigateUrl = GetWebRoot() + "/Reports/ReviewersStipend.aspx";
                    this.hlMentor.NavigateUrl = GetWebRoot() + "/Reports/Mentor.aspx";
                    this.hlDynamic.NavigateUrl = GetWebRoot() + "/Reports/Dynamic/List.aspx";
                }
                else
                {
                    // Non-administrators lose the admin, reports and settings panels together.
                    this.pnlAdmin.Visible = false;
                    this.pnlReports.Visible = false;
                    this.pnlSettings.Visible = false;
                }

                if (CurrentUser.Administrator || CurrentUser.Reviewer)
                    this.hlReviewerQueue.NavigateUrl = GetWebRoot() + "/Applications/ReviewerQueue.aspx";
                else
                    this.pnlReviewerQueue.Visible = false;
                if (CurrentUser.Applicant || CurrentUser.Delegate)
                    this.hlMyApplications.NavigateUrl = GetWebRoot() + "/Applications/ListMine.aspx";
                else
                    this.pnlMyApplications.Visible = false;
                // For example, an applicant who is not a reviewer gets My Applications, My Profile
                // and Current Opportunities but no reviewer queue. A user who is only an
                // administrator gets no profile link.
                if (CurrentUser.Reviewer || CurrentUser.Applicant || CurrentUser.Delegate)
                    this.hlMyProfile.NavigateUrl = GetWebRoot() + "/Users/EditMine.aspx";
                else
                    this.pnlMyProfile.Visible = false;
                if (CurrentUser.Applicant || CurrentUser.Delegate)
                    this.hlCurrentOpportunities.NavigateUrl = GetWebRoot() + "/Grants/ListOpen.aspx";
                else
                    this.pnlCurrentOpportunities.Visible = false;
                // The logout link is set for every signed-in user whose menu is not hidden.
                this.hlLogout.NavigateUrl = GetWebRoot() + "/Logout.aspx";

                
            }
        }
    }
}
