namespace ZalmeTra.App.Forms
{
    public partial class Build
    {
        protected global::System.Web.UI.WebControls.HiddenField hfFormId;

        protected global::System.Web.UI.WebControls.HiddenField hfFormObjectsJson;

        protected global::System.Web.UI.WebControls.HiddenField hfDeletedFormObjectsJson;

        protected global::System.Web.UI.WebControls.HiddenField hfDeletedFormFieldsJson;

        protected global::System.Web.UI.WebControls.HiddenField hfLastFormScopeUniqueId;

        protected global::System.Web.UI.WebControls.Literal ltrGrantName;

        protected global::System.Web.UI.WebControls.Button btnSavePreview;

        protected global::System.Web.UI.WebControls.Button btnSaveEdit;

        protected global::System.Web.UI.WebControls.Button btnSaveExit;

        protected global::System.Web.UI.WebControls.PlaceHolder phPreviewLauncher;

        protected global::ZalmeTra.App.Controls.UnsavedChangesWarning ucwUnsavedChangesWarning;
    }
}
