namespace ZalmeTra.App.Users
{
	public partial class List
	{
		protected global::System.Web.UI.WebControls.LinkButton lbAddUser;
		protected global::System.Web.UI.WebControls.HyperLink hlExport;
		protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
		protected global::System.Web.UI.WebControls.TextBox tbName;
		protected global::System.Web.UI.WebControls.Button btnFilterUsers;
		protected global::System.Web.UI.WebControls.HiddenField hfSortColumn;
		protected global::System.Web.UI.WebControls.HiddenField hfSortDirection;
		protected global::System.Web.UI.WebControls.Repeater rptUsers;
	}
}
