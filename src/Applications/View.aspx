<%@ Page Title="Application" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.Applications.View" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/applications.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <p>
        <asp:HyperLink ID="hlGoToManageApplications" runat="server" Text="Back to Manage Applications" />
        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit Application" />
    </p>
    <h2><asp:Literal ID="ltrGrantName" runat="server" /></h2>
    <asp:Panel ID="pnlSubmitterInfo" runat="server" CssClass="submitter-info">
        <strong><asp:Literal ID="ltrPrincipalLabel" runat="server" />:</strong>
        <asp:Literal ID="ltrPrincipalName" runat="server" />
        <asp:Literal ID="ltrPrincipalEmail" runat="server" />
        <asp:Literal ID="ltrPrincipalPhone" runat="server" />
    </asp:Panel>
    <asp:Panel ID="pnlDelegate" runat="server" CssClass="submitter-info">
        <strong>Submitted By Delegate:</strong>
        <asp:Literal ID="ltrDelegateName" runat="server" />
        <asp:Literal ID="ltrDelegateEmail" runat="server" />
        <asp:Literal ID="ltrDelegatePhone" runat="server" />
    </asp:Panel>
    <asp:PlaceHolder ID="phButtons" runat="server">
        <div class="review-status">
            <label for="<%= ddlStatus.ClientID %>">Review Status</label>
            <asp:DropDownList ID="ddlStatus" runat="server" CssClass="review-status-list" />
            <asp:Button ID="btnSaveStatus" runat="server" Text="Save Status" OnClick="SaveStatusHandler" CssClass="save-status" />
            <asp:HyperLink ID="hlSaveStatus" runat="server" CssClass="hidden change-status-link" Text="Save Status and Notify" />
            <asp:HyperLink ID="hlAddComment" runat="server" CssClass="dialog-link" Text="Add Comment" />
            <p class="hint">Accepted, Pending Applicant Update and Not Eligible open the message emailed to the applicant.</p>
        </div>
    </asp:PlaceHolder>
    <div class="application-form">
        <asp:PlaceHolder ID="phFormObjects" runat="server" />
    </div>
    <asp:Panel ID="pnlAwardInformation" runat="server" Visible="false" CssClass="award-information">
        <h3>Post-Award Information</h3>
        <div class="form-row"><label for="<%= tbFiscalYear.ClientID %>">Fiscal Year</label><asp:TextBox ID="tbFiscalYear" runat="server" /></div>
        <div class="form-row"><label for="<%= tbInfoEdNumber.ClientID %>">InfoEd Number</label><asp:TextBox ID="tbInfoEdNumber" runat="server" /></div>
        <div class="form-row"><label for="<%= tbPeopleSoftNumber.ClientID %>">PeopleSoft Number</label><asp:TextBox ID="tbPeopleSoftNumber" runat="server" /></div>
        <asp:Panel ID="pnlNihNominalStartDate" runat="server" CssClass="form-row"><label for="<%= tbNihNominalStartDate.ClientID %>">NIH Nominal Start Date</label><asp:TextBox ID="tbNihNominalStartDate" runat="server" CssClass="date-input" /></asp:Panel>
        <asp:Panel ID="pnlGvtFundType" runat="server" CssClass="form-row"><label for="<%= tbGvtFundType.ClientID %>">Gvt. Fund Type</label><asp:TextBox ID="tbGvtFundType" runat="server" /></asp:Panel>
        <div class="form-row"><label for="<%= tbAwardStartDate.ClientID %>">Award Start Date</label><asp:TextBox ID="tbAwardStartDate" runat="server" CssClass="date-input" /></div>
        <div class="form-row"><label for="<%= tbAwardEndDate.ClientID %>">Award End Date</label><asp:TextBox ID="tbAwardEndDate" runat="server" CssClass="date-input" /></div>
        <div class="form-row"><label for="<%= tbBaseAwardAmount.ClientID %>">Base Award Amount</label><asp:TextBox ID="tbBaseAwardAmount" runat="server" /></div>
        <div class="form-row"><label for="<%= tbFringeBenefits.ClientID %>">Fringe Benefits</label><asp:TextBox ID="tbFringeBenefits" runat="server" /></div>
        <div class="form-row"><label for="<%= tbAwardIdc.ClientID %>">Award IDC</label><asp:TextBox ID="tbAwardIdc" runat="server" /></div>
        <div class="form-row"><label for="<%= tbTotalAnnualCost.ClientID %>">Total Annual Cost</label><asp:TextBox ID="tbTotalAnnualCost" runat="server" /></div>
        <div class="form-row"><label for="<%= tbAwardDuration.ClientID %>">Award Duration (years)</label><asp:TextBox ID="tbAwardDuration" runat="server" /></div>
        <div class="form-row"><label for="<%= tbTotalAwardAmount.ClientID %>">Total Award Amount</label><asp:TextBox ID="tbTotalAwardAmount" runat="server" /></div>
        <asp:Panel ID="pnlWelvirioMatch" runat="server" CssClass="form-row"><label for="<%= tbWelvirioMatch.ClientID %>">WELVIRIO Match</label><asp:TextBox ID="tbWelvirioMatch" runat="server" /></asp:Panel>
        <asp:Panel ID="pnlWelvirioIdc" runat="server" CssClass="form-row"><label for="<%= tbWelvirioIdc.ClientID %>">WELVIRIO IDC</label><asp:TextBox ID="tbWelvirioIdc" runat="server" /></asp:Panel>
        <asp:Panel ID="pnlDepartmentMatch" runat="server" CssClass="form-row"><label for="<%= tbDepartmentMatch.ClientID %>">Department Match</label><asp:TextBox ID="tbDepartmentMatch" runat="server" /></asp:Panel>
        <asp:Panel ID="pnlDepartmentIdc" runat="server" CssClass="form-row"><label for="<%= tbDepartmentIdc.ClientID %>">Department IDC</label><asp:TextBox ID="tbDepartmentIdc" runat="server" /></asp:Panel>
        <asp:Panel ID="pnlNihFundNumber" runat="server" CssClass="form-row"><label for="<%= tbNihFundNumber.ClientID %>">NIH Fund Number</label><asp:TextBox ID="tbNihFundNumber" runat="server" /></asp:Panel>
        <asp:Panel ID="pnlDateOtherFundingIndicated" runat="server" CssClass="form-row"><label for="<%= tbDateOtherFundingIndicated.ClientID %>">Date Other Funding Indicated</label><asp:TextBox ID="tbDateOtherFundingIndicated" runat="server" CssClass="date-input" /></asp:Panel>
        <asp:Panel ID="pnlOtherFundingReceived" runat="server" CssClass="form-row">
            <label for="<%= ddlOtherFundingReceived.ClientID %>">Other Funding Received</label>
            <asp:DropDownList ID="ddlOtherFundingReceived" runat="server">
                <asp:ListItem Text="" Value="" />
                <asp:ListItem Text="Yes" Value="Yes" />
                <asp:ListItem Text="No" Value="No" />
            </asp:DropDownList>
            <label for="<%= tbDateOtherFundingReceived.ClientID %>">Date Received</label><asp:TextBox ID="tbDateOtherFundingReceived" runat="server" CssClass="date-input" />
        </asp:Panel>
        <asp:Panel ID="pnlOtherAwardAmount" runat="server" CssClass="form-row"><label for="<%= tbOtherAwardAmount.ClientID %>">Other Award Amount</label><asp:TextBox ID="tbOtherAwardAmount" runat="server" /></asp:Panel>
        <div class="form-row"><label for="<%= tbDateNceRequested.ClientID %>">Date NCE Requested</label><asp:TextBox ID="tbDateNceRequested" runat="server" CssClass="date-input" /></div>
        <div class="form-row">
            <label for="<%= ddlNceGranted.ClientID %>">NCE Granted</label>
            <asp:DropDownList ID="ddlNceGranted" runat="server">
                <asp:ListItem Text="" Value="" />
                <asp:ListItem Text="Yes" Value="Yes" />
                <asp:ListItem Text="No" Value="No" />
            </asp:DropDownList>
        </div>
        <div class="form-row"><label for="<%= tbDateNceDecided.ClientID %>">Date NCE Decided</label><asp:TextBox ID="tbDateNceDecided" runat="server" CssClass="date-input" /></div>
        <div class="form-row"><label for="<%= tbModifiedAwardEndDate.ClientID %>">Modified Award End Date</label><asp:TextBox ID="tbModifiedAwardEndDate" runat="server" CssClass="date-input" /></div>
        <div class="form-row"><label for="<%= tbAmountRefunded.ClientID %>">Amount Refunded</label><asp:TextBox ID="tbAmountRefunded" runat="server" /></div>
        <div class="form-row"><label for="<%= tbDateFundClosed.ClientID %>">Date Fund Closed</label><asp:TextBox ID="tbDateFundClosed" runat="server" CssClass="date-input" /></div>
        <div class="form-row"><label for="<%= tbFundComments.ClientID %>">Add Fund Comment</label><asp:TextBox ID="tbFundComments" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></div>
        <div class="form-row fund-comments"><asp:Literal ID="ltrFundComments" runat="server" /></div>
        <asp:Button ID="btnSaveAward" runat="server" Text="Save Award Information" OnClick="SavePostAwardInfoHandler" />
    </asp:Panel>
</asp:Content>
