<%@ Page Title="Sign in" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Login.aspx.cs" Inherits="ZalmeTra.App.Login" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <div class="login-top"><asp:Literal ID="ltrTopContent" runat="server" /></div>
    <h2>Sign in</h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:CustomValidator ID="cvInvalidPassword" runat="server" Display="None" />
    <asp:CustomValidator ID="cvActiveAccount" runat="server" Display="None" />
    <div class="form-row">
        <label for="<%= tbLogin.ClientID %>">Login</label>
        <asp:TextBox ID="tbLogin" runat="server" />
        <asp:RequiredFieldValidator ID="rfvLogin" runat="server" ControlToValidate="tbLogin" Display="Dynamic" CssClass="error" ErrorMessage="Login is required." EnableClientScript="false" />
    </div>
    <div class="form-row">
        <label for="<%= tbPassword.ClientID %>">Password</label>
        <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="rfvPassword" runat="server" ControlToValidate="tbPassword" Display="Dynamic" CssClass="error" ErrorMessage="Password is required." EnableClientScript="false" />
    </div>
    <div class="form-row">
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        <a href="<%= GetWebRoot() %>/Users/Register.aspx">Register as a new applicant</a>
    </div>
    <div class="login-bottom"><asp:Literal ID="ltrBottomContent" runat="server" /></div>
</asp:Content>
