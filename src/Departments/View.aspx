<%@ Page Title="Department" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.Departments.View" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Department</h2>
    <div class="form-row"><label>Name</label> <asp:Literal ID="ltrName" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>Code</label> <asp:Literal ID="ltrCode" runat="server" Mode="Encode" /></div>
    <h3>Chief</h3>
    <div class="form-row"><label>First name</label> <asp:Literal ID="ltrChiefFirst" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>Last name</label> <asp:Literal ID="ltrChiefLast" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>E-mail</label> <asp:Literal ID="ltrChiefEmail" runat="server" Mode="Encode" /></div>
    <h3>Finance administrator</h3>
    <div class="form-row"><label>First name</label> <asp:Literal ID="ltrFinanceAdminFirstName" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>Last name</label> <asp:Literal ID="ltrFinanceAdminLastName" runat="server" Mode="Encode" /></div>
    <div class="form-row"><label>E-mail</label> <asp:Literal ID="ltrFinanceAdminEmail" runat="server" Mode="Encode" /></div>
    <p><asp:HyperLink ID="hlGoToManageDepartments" runat="server" Text="Back to Departments" /></p>
</asp:Content>
