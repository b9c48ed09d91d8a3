<%@ Page Title="Thematic Center" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.ThematicCenters.Edit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Thematic Center</h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:HiddenField ID="hfThematicCenterId" runat="server" />
    <div class="form-row">
        <label for="<%= tbName.ClientID %>">Name</label>
        <asp:TextBox ID="tbName" runat="server" Columns="50" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="tbName" Display="Dynamic" CssClass="error" ErrorMessage="Name is required." EnableClientScript="false" />
    </div>
    <asp:Button ID="btnSave" runat="server" Text="Save Thematic Center" OnClick="SaveThematicCenterHandler" />
    <a href="<%= GetWebRoot() %>/ThematicCenters/List.aspx">Cancel</a>
</asp:Content>
