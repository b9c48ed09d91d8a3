<%@ Page Title="Thematic Center" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.ThematicCenters.View" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Thematic Center</h2>
    <div class="form-row"><label>Name</label> <asp:Literal ID="ltrName" runat="server" Mode="Encode" /></div>
    <p><asp:HyperLink ID="hlGoToManageThematicCenters" runat="server" Text="Back to Thematic Centers" /></p>
</asp:Content>
