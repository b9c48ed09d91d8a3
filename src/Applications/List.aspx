<%@ Page Title="Manage Applications" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" Inherits="ZalmeTra.App.Applications.List" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/applications.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Applications: <asp:Literal ID="ltrGrantName" runat="server" /></h2>
    <p>
        <asp:HyperLink ID="hlGoToManageRounds" runat="server" Text="Manage Review Rounds" />
        | <asp:HyperLink ID="hlShowDeleted" runat="server" Text="Show Deleted" />
        | <asp:HyperLink ID="hlExportApplicants" runat="server" />
        | <asp:HyperLink ID="hlExportApplications" runat="server" />
        | <asp:LinkButton ID="lbSendAward" runat="server" OnClick="SendAllAwardsHandler" OnClientClick="return confirm('Send the award email to every Awarded applicant not yet notified?');" />
        | <asp:LinkButton ID="lbSendRegrets" runat="server" OnClick="SendAllRegretsHandler" OnClientClick="return confirm('Send the regrets email to every Not Funded applicant not yet notified?');" />
    </p>
    <asp:HiddenField ID="hfFormHasEmailAddressObject" runat="server" />
    <p class="count"><asp:Literal ID="ltrCountTop" runat="server" /></p>
    <table class="grid applications-list">
        <thead>
            <tr>
                <th><input type="checkbox" class="select-all" title="Select all" /></th>
                <th><asp:HyperLink ID="hlSortSubmitted" runat="server" Text="Submitted" /></th>
                <th><asp:HyperLink ID="hlSortName" runat="server" Text="Name" /></th>
                <th><asp:HyperLink ID="hlSortAcademicRank" runat="server" Text="Acad. Rank" /></th>
                <th><asp:HyperLink ID="hlSortDepartment" runat="server" Text="Department" /></th>
                <th>Comments</th>
                <th><asp:HyperLink ID="hlSortStatus" runat="server" Text="Status" /></th>
                <th colspan="4">Actions</th>
            </tr>
        </thead>
        <tbody>
            <asp:Literal ID="ltrDataRows" runat="server" />
        </tbody>
    </table>
    <p class="bulk-status">
        <asp:HiddenField ID="hfSelectedSubmissions" runat="server" />
        <label for="<%= ddlStatus.ClientID %>">Set selected to</label>
        <asp:DropDownList ID="ddlStatus" runat="server" />
        <asp:Button ID="btnSaveStatus" runat="server" Text="Save Status" OnClick="SaveStatusHandler" CssClass="save-selected-status" />
    </p>
    <p class="count"><asp:Literal ID="ltrCountBottom" runat="server" /></p>
    <div class="hidden">
        <asp:HiddenField ID="hfDeleteId" runat="server" />
        <asp:HiddenField ID="hfRestoreId" runat="server" />
        <asp:HiddenField ID="hfUnlockId" runat="server" />
        <asp:Button ID="btnDelete" runat="server" OnClick="DeleteHandler" />
        <asp:Button ID="btnRestore" runat="server" OnClick="RestoreHandler" />
        <asp:Button ID="btnUnlock" runat="server" OnClick="UnlockHandler" />
    </div>
</asp:Content>
