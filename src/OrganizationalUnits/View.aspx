<%@ Page Title="Organizational Unit" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.OrganizationalUnits.View" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2><%= OrganizationalUnitTypeDisplay() %></h2>
    <div class="form-row"><label>Name</label> <asp:Literal ID="ltrName" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>Code</label> <asp:Literal ID="ltrCode" runat="server" Mode="Encode" /></div>
    <h3>Chief</h3>
    <div class="form-row"><label>First name</label> <asp:Literal ID="ltrChiefFirst" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>Last name</label> <asp:Literal ID="ltrChiefLast" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>E-mail</label> <asp:Literal ID="ltrChiefEmail" runat="server" Mode="Encode" /></div>
    <p><asp:HyperLink ID="hlGoToManageOrganizationalUnits" runat="server" Text="Back to Organizational Units" /></p>
</asp:Content>
