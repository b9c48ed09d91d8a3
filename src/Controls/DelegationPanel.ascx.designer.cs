namespace ZalmeTra.App.Controls
{
    public partial class DelegationPanel
    {
        protected global::System.Web.UI.WebControls.Panel pnlDelegationPanel;
        protected global::System.Web.UI.WebControls.HiddenField hfUsers;
        protected global::System.Web.UI.WebControls.Repeater rptUsers;
        protected global::System.Web.UI.WebControls.TextBox tbDelegationLogin;
        protected global::System.Web.UI.WebControls.Panel pnlDelegateForInformation;
        protected global::System.Web.UI.WebControls.Panel pnlMyDelegatesInformation;
    }
}
