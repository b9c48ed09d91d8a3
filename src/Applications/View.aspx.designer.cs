namespace ZalmeTra.App.Applications
{
    public partial class View
    {
        protected global::System.Web.UI.WebControls.Literal ltrGrantName;
        protected global::System.Web.UI.WebControls.HyperLink hlGoToManageApplications;
        protected global::System.Web.UI.WebControls.HyperLink hlEdit;
        protected global::System.Web.UI.WebControls.Panel pnlSubmitterInfo;
        protected global::System.Web.UI.WebControls.Literal ltrPrincipalLabel;
        protected global::System.Web.UI.WebControls.Literal ltrPrincipalName;
        protected global::System.Web.UI.WebControls.Literal ltrPrincipalEmail;
        protected global::System.Web.UI.WebControls.Literal ltrPrincipalPhone;
        protected global::System.Web.UI.WebControls.Panel pnlDelegate;
        protected global::System.Web.UI.WebControls.Literal ltrDelegateName;
        protected global::System.Web.UI.WebControls.Literal ltrDelegateEmail;
        protected global::System.Web.UI.WebControls.Literal ltrDelegatePhone;
        protected global::System.Web.UI.WebControls.PlaceHolder phFormObjects;
        protected global::System.Web.UI.WebControls.PlaceHolder phButtons;
        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
        protected global::System.Web.UI.WebControls.HyperLink hlSaveStatus;
        protected global::System.Web.UI.WebControls.Button btnSaveStatus;
        protected global::System.Web.UI.WebControls.HyperLink hlAddComment;
        protected global::System.Web.UI.WebControls.Panel pnlAwardInformation;
        protected global::System.Web.UI.WebControls.TextBox tbFiscalYear;
        protected global::System.Web.UI.WebControls.TextBox tbInfoEdNumber;
        protected global::System.Web.UI.WebControls.TextBox tbPeopleSoftNumber;
        protected global::System.Web.UI.WebControls.Panel pnlNihNominalStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbNihNominalStartDate;
        protected global::System.Web.UI.WebControls.Panel pnlGvtFundType;
        protected global::System.Web.UI.WebControls.TextBox tbGvtFundType;
        protected global::System.Web.UI.WebControls.TextBox tbAwardStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbAwardEndDate;
        protected global::System.Web.UI.WebControls.TextBox tbBaseAwardAmount;
        protected global::System.Web.UI.WebControls.TextBox tbFringeBenefits;
        protected global::System.Web.UI.WebControls.TextBox tbAwardIdc;
        protected global::System.Web.UI.WebControls.TextBox tbTotalAnnualCost;
        protected global::System.Web.UI.WebControls.TextBox tbAwardDuration;
        protected global::System.Web.UI.WebControls.TextBox tbTotalAwardAmount;
        protected global::System.Web.UI.WebControls.Panel pnlWelvirioMatch;
        protected global::System.Web.UI.WebControls.TextBox tbWelvirioMatch;
        protected global::System.Web.UI.WebControls.Panel pnlWelvirioIdc;
        protected global::System.Web.UI.WebControls.TextBox tbWelvirioIdc;
        protected global::System.Web.UI.WebControls.Panel pnlDepartmentIdc;
        protected global::System.Web.UI.WebControls.TextBox tbDepartmentIdc;
        protected global::System.Web.UI.WebControls.Panel pnlDepartmentMatch;
        protected global::System.Web.UI.WebControls.TextBox tbDepartmentMatch;
        protected global::System.Web.UI.WebControls.Panel pnlNihFundNumber;
        protected global::System.Web.UI.WebControls.TextBox tbNihFundNumber;
        protected global::System.Web.UI.WebControls.Panel pnlDateOtherFundingIndicated;
        protected global::System.Web.UI.WebControls.TextBox tbDateOtherFundingIndicated;
        protected global::System.Web.UI.WebControls.Panel pnlOtherFundingReceived;
        protected global::System.Web.UI.WebControls.DropDownList ddlOtherFundingReceived;
        protected global::System.Web.UI.WebControls.Panel pnlOtherAwardAmount;
        protected global::System.Web.UI.WebControls.TextBox tbOtherAwardAmount;
        protected global::System.Web.UI.WebControls.TextBox tbDateOtherFundingReceived;
        protected global::System.Web.UI.WebControls.TextBox tbDateNceRequested;
        protected global::System.Web.UI.WebControls.DropDownList ddlNceGranted;
        protected global::System.Web.UI.WebControls.TextBox tbDateNceDecided;
        protected global::System.Web.UI.WebControls.TextBox tbModifiedAwardEndDate;
        protected global::System.Web.UI.WebControls.TextBox tbAmountRefunded;
        protected global::System.Web.UI.WebControls.TextBox tbDateFundClosed;
        protected global::System.Web.UI.WebControls.TextBox tbFundComments;
        protected global::System.Web.UI.WebControls.Literal ltrFundComments;
        protected global::System.Web.UI.WebControls.Button btnSaveAward;
    }
}
