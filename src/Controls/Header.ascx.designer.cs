namespace ZalmeTra.App.Controls
{
    public partial class Header
    {
        protected global::System.Web.UI.WebControls.HyperLink homeLink;

        protected global::System.Web.UI.WebControls.Image customImage;
    }
}
