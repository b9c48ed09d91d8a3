namespace ZalmeTra.App.Reports.Dynamic
{
    public partial class List
    {
        protected global::System.Web.UI.WebControls.LinkButton lbAddReport;
        protected global::System.Web.UI.WebControls.Repeater rptReports;
    }
}
