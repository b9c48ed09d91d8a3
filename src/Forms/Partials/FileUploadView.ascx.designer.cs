namespace ZalmeTra.App.Forms.Partials
{
	public partial class FileUploadView
	{
		protected global::System.Web.UI.WebControls.PlaceHolder phField;

		protected global::System.Web.UI.WebControls.PlaceHolder phScripts;

		protected global::System.Web.UI.WebControls.Literal ltrRemoveUploadedFileIconId;

		protected global::System.Web.UI.WebControls.Literal ltrFileInputId;

		protected global::System.Web.UI.WebControls.Literal ltrSendSeparatelyId;

		protected global::System.Web.UI.WebControls.Literal ltrReferencePanelId;
	}
}
