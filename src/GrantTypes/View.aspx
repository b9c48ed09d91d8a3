<%@ Page Title="Grant Type" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.GrantTypes.View" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Grant Type</h2>
    <div class="form-row"><label>Name</label> <asp:Literal ID="ltrName" runat="server" /></div>
    <p><asp:HyperLink ID="hlGoToManageGrantTypes" runat="server" Text="Back to Grant Types" /></p>
</asp:Content>
