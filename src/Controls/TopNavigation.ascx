<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="TopNavigation.ascx.cs" Inherits="ZalmeTra.App.Controls.TopNavigation" %>
<ul class="nav">
    <li id="pnlAdmin" runat="server" class="dropdown">
        <span>Administration</span>
        <ul>
            <li><asp:HyperLink ID="hlGrants" runat="server" Text="Grants" /></li>
            <li><asp:HyperLink ID="hlUsers" runat="server" Text="Users" /></li>
            <li><asp:HyperLink ID="hlDepartments" runat="server" Text="Departments" /></li>
            <li><asp:HyperLink ID="hlThematicCenters" runat="server" Text="Thematic Centers" /></li>
            <li><asp:HyperLink ID="hlOrganizationalUnits" runat="server" Text="Org Units" /></li>
            <li><asp:HyperLink ID="hlGrantTypes" runat="server" Text="Grant Types" /></li>
            <li><asp:HyperLink ID="hlSettings" runat="server" Text="Settings" /></li>
        </ul>
    </li>
    <li id="pnlReports" runat="server" class="dropdown">
        <span>Reports</span>
        <ul>
            <li><asp:HyperLink ID="hlReviewersPool" runat="server" Text="Reviewers Pool" /></li>
            <li><asp:HyperLink ID="hlReviewersStipend" runat="server" Text="Reviewers Stipend" /></li>
            <li><asp:HyperLink ID="hlMentor" runat="server" Text="Mentor" /></li>
            <li><asp:HyperLink ID="hlDynamic" runat="server" Text="Dynamic Reports" /></li>
        </ul>
    </li>
    <li id="pnlReviewerQueue" runat="server"><asp:HyperLink ID="hlReviewerQueue" runat="server" Text="Reviewer Queue" /></li>
    <li id="pnlMyApplications" runat="server"><asp:HyperLink ID="hlMyApplications" runat="server" Text="My Applications" /></li>
    <li id="pnlCurrentOpportunities" runat="server"><asp:HyperLink ID="hlCurrentOpportunities" runat="server" Text="Current Opportunities" /></li>
    <li id="pnlMyProfile" runat="server"><asp:HyperLink ID="hlMyProfile" runat="server" Text="My Profile" /></li>
    <li id="pnlSettings" runat="server"></li>
    <li id="pnlLogout" runat="server"><asp:HyperLink ID="hlLogout" runat="server" Text="Logout" /></li>
</ul>
