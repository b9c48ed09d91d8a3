namespace ZalmeTra.App.Controls
{
	public partial class UnassignedSubmissions
	{
		protected global::System.Web.UI.WebControls.Repeater rptSubmissions;
	}
}
