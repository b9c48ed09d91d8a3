<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="Header.ascx.cs" Inherits="ZalmeTra.App.Controls.Header" %>
<div class="header">
    <asp:HyperLink ID="homeLink" runat="server"><asp:Image ID="customImage" runat="server" ImageUrl="~/Public/Images/logo.svg" AlternateText="Grant Portal" /></asp:HyperLink>
</div>
