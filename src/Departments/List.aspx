<%@ Page Title="Departments" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.Departments.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Departments</h2>
    <p><asp:LinkButton ID="lbAddDepartment" runat="server" Text="Add Department" OnClick="AddDepartmentHandler" /></p>
    <div class="form-row">
        <label for="<%= ddlStatus.ClientID %>">Status</label>
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Value="Active">Active</asp:ListItem>
            <asp:ListItem Value="Inactive">Inactive</asp:ListItem>
            <asp:ListItem Value="All">All</asp:ListItem>
        </asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbChiefName.ClientID %>">Chief's name</label>
        <asp:TextBox ID="tbChiefName" runat="server" />
        <asp:Button ID="btnFilterDepartments" runat="server" Text="Filter" />
    </div>
    <table class="grid">
        <asp:Repeater ID="rptDepartments" runat="server" OnItemDataBound="DepartmentItemDataBound">
            <HeaderTemplate><tr><th>Name</th><th>Code</th><th>Chief</th><th></th></tr></HeaderTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Code")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("ChiefFullName")) %></td>
                    <td>
                        <asp:HyperLink ID="hlView" runat="server" Text="View" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDeactivateDepartment" runat="server" Text="Deactivate" OnCommand="DeactivateDepartmentHandler" />
                        <asp:LinkButton ID="lbActivateDepartment" runat="server" Text="Activate" OnCommand="ActivateDepartmentHandler" />
                    </td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
