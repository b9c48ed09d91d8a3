namespace ZalmeTra.App.Forms.Partials
{
    public partial class EmailAddressView
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phField;
    }
}
