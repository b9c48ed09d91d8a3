namespace ZalmeTra.App.Reports {
    
    
    public partial class ReviewersPool {
        
        /// <summary>
        /// lbEligibility control.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbEligibility;
        
        /// <summary>
        /// lbAcademicRank control.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbAcademicRank;
        
        /// <summary>
        /// lbDepartment control.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbDepartment;
        
        /// <summary>
        /// lbReviewer control.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbReviewer;
        
        /// <summary>
        /// tbDueDate control.
        /// </summary>
        protected global::System.Web.UI.WebControls.TextBox tbDueDate;
        
        /// <summary>
        /// lbGrant control.
        /// </summary>
        protected global::System.Web.UI.WebControls.ListBox lbGrant;
        
        /// <summary>
        /// btnRun control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button btnRun;
        
        /// <summary>
        /// btnExport control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Button btnExport;
        
        /// <summary>
        /// ltrReportOutput control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal ltrReportOutput;
    }
}
