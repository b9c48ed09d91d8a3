namespace ZalmeTra.App
{
    public partial class ConfidentialUpload
    {
        protected global::System.Web.UI.WebControls.Panel pnlSuccess;
        protected global::System.Web.UI.WebControls.Panel pnlExpired;
        protected global::System.Web.UI.WebControls.Panel pnlError;
        protected global::System.Web.UI.WebControls.Panel pnlUpload;
        protected global::System.Web.UI.WebControls.Literal ltrInstructions;
        protected global::System.Web.UI.WebControls.Label lblFile;
        protected global::System.Web.UI.WebControls.FileUpload fuFile;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator rfvFile;
        protected global::System.Web.UI.WebControls.Button btnUpload;
    }
}
