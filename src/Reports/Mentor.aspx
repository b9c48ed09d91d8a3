<%@ Page Title="Mentor Report" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Mentor.aspx.cs" Inherits="ZalmeTra.App.Reports.Mentor" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Mentor Report</h2>
    <div class="form-row">
        <label for="<%= ddlGrant.ClientID %>">Grant</label>
        <asp:DropDownList ID="ddlGrant" runat="server">
            <asp:ListItem Value="" Text="All grants" />
        </asp:DropDownList>
    </div>
    <div class="form-row">
        <asp:Button ID="btnRun" runat="server" Text="Run Report" OnClick="RunReportHandler" />
        <asp:Button ID="btnExport" runat="server" Text="Export to Excel" OnClick="ExportReportHandler" />
    </div>
    <asp:Literal ID="ltrReportOutput" runat="server" />
</asp:Content>
