namespace ZalmeTra.App.Rounds
{
	public partial class Export
	{
		protected global::System.Web.UI.WebControls.Literal ltrGrantName;
		protected global::System.Web.UI.WebControls.Repeater rptRounds;
	}
}
