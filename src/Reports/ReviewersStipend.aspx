<%@ Page Title="Reviewers Stipend" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ReviewersStipend.aspx.cs" Inherits="ZalmeTra.App.Reports.ReviewersStipend" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Reviewers Stipend</h2>
    <div class="form-row">
        <label for="<%= lbGrant.ClientID %>">Grant</label>
        <asp:ListBox ID="lbGrant" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= lbPrincipleInvestigator.ClientID %>">Principal investigator</label>
        <asp:ListBox ID="lbPrincipleInvestigator" runat="server" SelectionMode="Multiple" Rows="6" />
    </div>
    <div class="form-row">
        <label for="<%= tbStipendRequestMinDate.ClientID %>">Stipend request sent from (MM/DD/YYYY)</label>
        <asp:TextBox ID="tbStipendRequestMinDate" runat="server" />
        to <asp:TextBox ID="tbStipendRequestMaxDate" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= tbFundNumber.ClientID %>">Sundry fund number</label>
        <asp:TextBox ID="tbFundNumber" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= ddlReportType.ClientID %>">Report</label>
        <asp:DropDownList ID="ddlReportType" runat="server" />
    </div>
    <div class="form-row">
        <asp:Button ID="btnRun" runat="server" Text="Run Report" OnClick="RunReportHandler" />
        <asp:Button ID="btnExport" runat="server" Text="Export to Excel" OnClick="ExportReportHandler" />
    </div>
    <asp:Literal ID="ltrReportOutput" runat="server" />
</asp:Content>
