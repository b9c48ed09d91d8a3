<%@ Page Title="Access denied" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="true" CodeBehind="AccessDenied.aspx.cs" Inherits="ZalmeTra.App.AccessDenied" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <h2>Access denied</h2>
    <p>You do not have permission to see this page.</p>
    <p><a href="<%= ResolveUrl("~/Login.aspx") %>">Home</a> | <a href="<%= ResolveUrl("~/Logout.aspx") %>">Sign out</a></p>
</asp:Content>
