namespace ZalmeTra.App.ThematicCenters
{
    public partial class Edit
    {
        protected global::System.Web.UI.WebControls.ValidationSummary vsErrorMessage;

        protected global::System.Web.UI.WebControls.HiddenField hfThematicCenterId;

        protected global::System.Web.UI.WebControls.TextBox tbName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvName;

        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
