namespace ZalmeTra.App.ThematicCenters
{
    public partial class View
    {
        protected global::System.Web.UI.WebControls.HyperLink hlGoToManageThematicCenters;
        protected global::System.Web.UI.WebControls.Literal ltrName;
    }
}
