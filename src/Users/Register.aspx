<%@ Page Title="Register" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Register.aspx.cs" Inherits="ZalmeTra.App.Users.Register" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Register as a new applicant</h2>
    <asp:Panel ID="pnlForm" runat="server">
        <p>Staff with a corporate account do not register: they sign in with it.</p>
        <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
        <div class="form-row">
            <label for="<%= tbFirst.ClientID %>">First name</label>
            <asp:TextBox ID="tbFirst" runat="server" />
            <asp:RequiredFieldValidator ID="rfvFirstName" runat="server" ControlToValidate="tbFirst" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="First name is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbLast.ClientID %>">Last name</label>
            <asp:TextBox ID="tbLast" runat="server" />
            <asp:RequiredFieldValidator ID="rfvLastName" runat="server" ControlToValidate="tbLast" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Last name is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbEmail.ClientID %>">Email</label>
            <asp:TextBox ID="tbEmail" runat="server" />
            <asp:RequiredFieldValidator ID="rfvEmail" runat="server" ControlToValidate="tbEmail" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Email is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbPhone.ClientID %>">Phone</label>
            <asp:TextBox ID="tbPhone" runat="server" />
            <asp:RequiredFieldValidator ID="rfvPhone" runat="server" ControlToValidate="tbPhone" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Phone is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbLogin.ClientID %>">Login</label>
            <asp:TextBox ID="tbLogin" runat="server" />
            <asp:RequiredFieldValidator ID="rfvLogin" runat="server" ControlToValidate="tbLogin" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Login is required." EnableClientScript="false" />
            <asp:CustomValidator ID="cvLogin" runat="server" ControlToValidate="tbLogin" OnServerValidate="ValidateLogin" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="This login is already taken; please choose another." />
        </div>
        <div class="form-row">
            <label for="<%= tbPassword.ClientID %>">Password</label>
            <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="rfvPassword" runat="server" ControlToValidate="tbPassword" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Password is required." EnableClientScript="false" />
        </div>
        <asp:Button ID="btnRegister" runat="server" Text="Register" OnClick="RegisterHandler" />
    </asp:Panel>
    <asp:Panel ID="pnlSuccess" runat="server" Visible="false" CssClass="alert alert-success">
        Your account has been created. You may now
        <asp:HyperLink ID="hlLoginPage" runat="server" NavigateUrl="~/Login.aspx" Text="sign in" />
        with your login and password.
    </asp:Panel>
</asp:Content>
