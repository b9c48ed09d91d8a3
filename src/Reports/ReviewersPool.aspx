<%@ Page Title="Reviewers Pool" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ReviewersPool.aspx.cs" Inherits="ZalmeTra.App.Reports.ReviewersPool" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Reviewers Pool</h2>
    <div class="form-row">
        <label for="<%= lbEligibility.ClientID %>">Eligible to review</label>
        <asp:ListBox ID="lbEligibility" runat="server" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= lbAcademicRank.ClientID %>">Academic rank</label>
        <asp:ListBox ID="lbAcademicRank" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= lbDepartment.ClientID %>">Department</label>
        <asp:ListBox ID="lbDepartment" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= lbReviewer.ClientID %>">Reviewer</label>
        <asp:ListBox ID="lbReviewer" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= tbDueDate.ClientID %>">Reviewed in rounds due on or after (MM/DD/YYYY)</label>
        <asp:TextBox ID="tbDueDate" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= lbGrant.ClientID %>">Reviewed grant</label>
        <asp:ListBox ID="lbGrant" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <asp:Button ID="btnRun" runat="server" Text="Run Report" OnClick="RunReportHandler" />
        <asp:Button ID="btnExport" runat="server" Text="Export to Excel" OnClick="ExportReportHandler" />
    </div>
    <asp:Literal ID="ltrReportOutput" runat="server" />
</asp:Content>
