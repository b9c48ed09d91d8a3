<%@ Page Title="Organizational Unit" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.OrganizationalUnits.Edit" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2><%= OrganizationalUnitTypeDisplay() %></h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:HiddenField ID="hfOrganizationalUnitId" runat="server" />
    <asp:Panel ID="pnlDepartment" runat="server" CssClass="form-row">
        <label for="<%= ddlDepartment.ClientID %>">Department</label>
        <asp:DropDownList ID="ddlDepartment" runat="server" />
    </asp:Panel>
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
        <asp:RegularExpressionValidator ID="revChiefEmail" runat="server" ControlToValidate="tbChiefEmail" Display="Dynamic" CssClass="error" ErrorMessage="Chief's e-mail is not a valid address." ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*" EnableClientScript="false" />
    </div>
    <asp:Button ID="btnSave" runat="server" OnClick="SaveOrganizationalUnitHandler" />
    <a href="<%= GetWebRoot() %>/OrganizationalUnits/List.aspx">Cancel</a>
</asp:Content>
