namespace ZalmeTra.App.MasterPages
{
	public partial class SiteMaster
	{
		protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;

		protected global::ZalmeTra.App.Controls.EnvironmentBar EnvironmentBar1;

		protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

		protected global::ZalmeTra.App.Controls.Header header;

		protected global::ZalmeTra.App.Controls.TopNavigation topNavigation;

		protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
	}
}
