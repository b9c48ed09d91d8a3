namespace ZalmeTra.App.Rounds
{
	public partial class List
	{
		protected global::System.Web.UI.WebControls.Literal ltrGrantName;
		protected global::System.Web.UI.WebControls.HyperLink hlGoToManageApplications;
		protected global::System.Web.UI.WebControls.HyperLink hlRowLayout;
		protected global::System.Web.UI.WebControls.HyperLink hlColumnLayout;
		protected global::System.Web.UI.WebControls.Button btnAddRound;
		protected global::System.Web.UI.WebControls.HyperLink hlExport;
		protected global::System.Web.UI.WebControls.Panel pnlJumpTo;
		protected global::System.Web.UI.WebControls.Literal ltrJumpTo;
		protected global::System.Web.UI.WebControls.Repeater rptRounds;
	}
}
