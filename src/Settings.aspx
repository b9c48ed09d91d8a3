<%@ Page Title="Settings" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" ValidateRequest="false" CodeBehind="Settings.aspx.cs" Inherits="ZalmeTra.App.Settings" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Settings</h2>
    <asp:Panel ID="pnlAlert" runat="server" Visible="false" CssClass="alert alert-success">The settings have been saved.</asp:Panel>
    <div class="form-row">
        <label for="<%= tbLoginTopContent.ClientID %>">Sign-in page, above the form (HTML)</label>
        <asp:TextBox ID="tbLoginTopContent" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
    </div>
    <div class="form-row">
        <label for="<%= tbLoginBottomContent.ClientID %>">Sign-in page, below the form (HTML)</label>
        <asp:TextBox ID="tbLoginBottomContent" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
    </div>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveSettingsHandler" />
</asp:Content>
