namespace ZalmeTra.App.Reports
{
    public partial class Mentor
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlGrant;

        protected global::System.Web.UI.WebControls.Button btnRun;

        protected global::System.Web.UI.WebControls.Button btnExport;

        protected global::System.Web.UI.WebControls.Literal ltrReportOutput;
    }
}
