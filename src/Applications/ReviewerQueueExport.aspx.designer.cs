namespace ZalmeTra.App.Applications
{
    public partial class ReviewerQueueExport
    {
        protected global::System.Web.UI.WebControls.Literal ltrHeaderColumns;
        protected global::System.Web.UI.WebControls.Repeater rptSubmissions;
    }
}
