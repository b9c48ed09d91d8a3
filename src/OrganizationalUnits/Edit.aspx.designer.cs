namespace ZalmeTra.App.OrganizationalUnits
{
    public partial class Edit
    {
        protected global::System.Web.UI.WebControls.ValidationSummary vsErrorMessage;
        protected global::System.Web.UI.WebControls.HiddenField hfOrganizationalUnitId;
        protected global::System.Web.UI.WebControls.Panel pnlDepartment;
        protected global::System.Web.UI.WebControls.DropDownList ddlDepartment;
        protected global::System.Web.UI.WebControls.TextBox tbName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvName;
        protected global::System.Web.UI.WebControls.TextBox tbCode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvCode;
        protected global::System.Web.UI.WebControls.TextBox tbChiefFirst;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvChiefFirst;
        protected global::System.Web.UI.WebControls.TextBox tbChiefLast;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvChiefLast;
        protected global::System.Web.UI.WebControls.TextBox tbChiefEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvChiefEmail;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator revChiefEmail;
        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
