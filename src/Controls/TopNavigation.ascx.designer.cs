namespace ZalmeTra.App.Controls
{
    public partial class TopNavigation
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlAdmin;
        protected global::System.Web.UI.WebControls.HyperLink hlGrants;
        protected global::System.Web.UI.WebControls.HyperLink hlUsers;
        protected global::System.Web.UI.WebControls.HyperLink hlDepartments;
        protected global::System.Web.UI.WebControls.HyperLink hlThematicCenters;
        protected global::System.Web.UI.WebControls.HyperLink hlOrganizationalUnits;
        protected global::System.Web.UI.WebControls.HyperLink hlGrantTypes;
        protected global::System.Web.UI.WebControls.HyperLink hlSettings;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlReports;
        protected global::System.Web.UI.WebControls.HyperLink hlReviewersPool;
        protected global::System.Web.UI.WebControls.HyperLink hlReviewersStipend;
        protected global::System.Web.UI.WebControls.HyperLink hlMentor;
        protected global::System.Web.UI.WebControls.HyperLink hlDynamic;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlReviewerQueue;
        protected global::System.Web.UI.WebControls.HyperLink hlReviewerQueue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlMyApplications;
        protected global::System.Web.UI.WebControls.HyperLink hlMyApplications;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlMyProfile;
        protected global::System.Web.UI.WebControls.HyperLink hlMyProfile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlCurrentOpportunities;
        protected global::System.Web.UI.WebControls.HyperLink hlCurrentOpportunities;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlSettings;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pnlLogout;
        protected global::System.Web.UI.WebControls.HyperLink hlLogout;
    }
}
