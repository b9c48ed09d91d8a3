namespace ZalmeTra.App.Reports
{
    public partial class ReviewersStipend
    {
        protected global::System.Web.UI.WebControls.ListBox lbGrant;

        protected global::System.Web.UI.WebControls.ListBox lbPrincipleInvestigator;

        protected global::System.Web.UI.WebControls.TextBox tbStipendRequestMinDate;

        protected global::System.Web.UI.WebControls.TextBox tbStipendRequestMaxDate;

        protected global::System.Web.UI.WebControls.TextBox tbFundNumber;

        protected global::System.Web.UI.WebControls.DropDownList ddlReportType;

        protected global::System.Web.UI.WebControls.Button btnRun;

        protected global::System.Web.UI.WebControls.Button btnExport;

        protected global::System.Web.UI.WebControls.Literal ltrReportOutput;
    }
}
