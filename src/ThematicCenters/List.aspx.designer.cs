namespace ZalmeTra.App.ThematicCenters {
    public partial class List {

        protected global::System.Web.UI.WebControls.LinkButton lbAddThematicCenter;

        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;

        protected global::System.Web.UI.WebControls.Button btnFilterThematicCenters;

        protected global::System.Web.UI.WebControls.Repeater rptThematicCenters;
    }
}
