namespace ZalmeTra.App.OrganizationalUnits
{
    public partial class View
    {
        protected global::System.Web.UI.WebControls.HyperLink hlGoToManageOrganizationalUnits;
        protected global::System.Web.UI.WebControls.Literal ltrName;
        protected global::System.Web.UI.WebControls.Literal ltrCode;
        protected global::System.Web.UI.WebControls.Literal ltrChiefFirst;
        protected global::System.Web.UI.WebControls.Literal ltrChiefLast;
        protected global::System.Web.UI.WebControls.Literal ltrChiefEmail;
    }
}
