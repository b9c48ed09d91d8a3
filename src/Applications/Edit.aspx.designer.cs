namespace ZalmeTra.App.Applications
{
    public partial class Edit
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phDoneText;

        protected global::System.Web.UI.WebControls.Literal ltrDoneText;

        protected global::System.Web.UI.WebControls.PlaceHolder phPageTitle;

        protected global::System.Web.UI.WebControls.Literal ltrGrantName;

        protected global::System.Web.UI.WebControls.HyperLink hlGoToManageApplications;

        protected global::System.Web.UI.WebControls.PlaceHolder phDelegation;

        protected global::System.Web.UI.WebControls.DropDownList ddlPrincipals;

        protected global::System.Web.UI.WebControls.Literal ltrPrincipalName;

        protected global::System.Web.UI.WebControls.Literal ltrDelegateName;

        protected global::System.Web.UI.WebControls.Literal ltrDelegateEmail;

        protected global::System.Web.UI.WebControls.Literal ltrDelegatePhone;

        protected global::System.Web.UI.WebControls.Panel pnlValidationErrorMessage;

        protected global::System.Web.UI.WebControls.PlaceHolder phFormObjects;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.WebControls.PlaceHolder phSubmit;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::ZalmeTra.App.Controls.UnsavedChangesWarning ucwUnsavedChangesWarning;
    }
}
