<%@ Page Title="Department" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.Departments.Edit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Department</h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:HiddenField ID="hfDepartmentId" runat="server" />
    <div class="form-row">
        <label for="<%= tbName.ClientID %>">Name</label>
        <asp:TextBox ID="tbName" runat="server" Columns="50" />
        <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="tbName" Display="Dynamic" CssClass="error" ErrorMessage="Name is required." EnableClientScript="false" />
    </div>
    <div class="form-row">
        <label for="<%= tbCode.ClientID %>">Code</label>
        <asp:TextBox ID="tbCode" runat="server" />
        <asp:RequiredFieldValidator ID="rfvCode" runat="server" ControlToValidate="tbCode" Display="Dynamic" CssClass="error" ErrorMessage="Code is required." EnableClientScript="false" />
    </div>
    <h3>Chief</h3>
    <div class="form-row">
        <label for="<%= tbChiefFirst.ClientID %>">First name</label>
        <asp:TextBox ID="tbChiefFirst" runat="server" />
        <asp:RequiredFieldValidator ID="rfvChiefFirst" runat="server" ControlToValidate="tbChiefFirst" Display="Dynamic" CssClass="error" ErrorMessage="Chief's first name is required." EnableClientScript="false" />
    </div>
    <div class="form-row">
        <label for="<%= tbChiefLast.ClientID %>">Last name</label>
        <asp:TextBox ID="tbChiefLast" runat="server" />
        <asp:RequiredFieldValidator ID="rfvChiefLast" runat="server" ControlToValidate="tbChiefLast" Display="Dynamic" CssClass="error" ErrorMessage="Chief's last name is required." EnableClientScript="false" />
    </div>
    <div class="form-row">
        <label for="<%= tbChiefEmail.ClientID %>">E-mail</label>
        <asp:TextBox ID="tbChiefEmail" runat="server" Columns="40" />
        <asp:RequiredFieldValidator ID="rfvChiefEmail" runat="server" ControlToValidate="tbChiefEmail" Display="Dynamic" CssClass="error" ErrorMessage="Chief's e-mail is required." EnableClientScript="false" />
    </div>
    <h3>Finance administrator</h3>
    <div class="form-row">
        <label for="<%= tbFinanceAdminFirstName.ClientID %>">First name</label>
        <asp:TextBox ID="tbFinanceAdminFirstName" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= tbFinanceAdminLastName.ClientID %>">Last name</label>
        <asp:TextBox ID="tbFinanceAdminLastName" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= tbFinanceAdminEmail.ClientID %>">E-mail</label>
        <asp:TextBox ID="tbFinanceAdminEmail" runat="server" Columns="40" />
    </div>
    <asp:Button ID="btnSave" runat="server" Text="Save Department" OnClick="SaveDepartmentHandler" />
    <a href="<%= GetWebRoot() %>/Departments/List.aspx">Cancel</a>
</asp:Content>
