namespace ZalmeTra.App.OrganizationalUnits
{
    public partial class List
    {
        protected global::System.Web.UI.WebControls.LinkButton lbAddDepartment;

        protected global::System.Web.UI.WebControls.LinkButton lbAddDivision;

        protected global::System.Web.UI.WebControls.LinkButton lbAddThematicCenter;

        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;

        protected global::System.Web.UI.WebControls.TextBox tbChiefName;

        protected global::System.Web.UI.WebControls.Button btnFilterOrganizationalUnits;

        protected global::System.Web.UI.WebControls.Repeater rptOrganizationalUnits;
    }
}
