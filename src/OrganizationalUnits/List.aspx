<%@ Page Title="Organizational Units" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.OrganizationalUnits.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Organizational Units</h2>
    <p>
        <asp:LinkButton ID="lbAddDepartment" runat="server" Text="Add Department" OnClick="AddDepartmentHandler" /> |
        <asp:LinkButton ID="lbAddDivision" runat="server" Text="Add Division" OnClick="AddDivisionHandler" /> |
        <asp:LinkButton ID="lbAddThematicCenter" runat="server" Text="Add Thematic Center" OnClick="AddThematicCenterHandler" />
    </p>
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
        <asp:Button ID="btnFilterOrganizationalUnits" runat="server" Text="Filter" />
    </div>
    <table class="grid">
        <tr><th>Name</th><th>Type</th><th>Code</th><th>Chief</th><th></th></tr>
        <asp:Repeater ID="rptOrganizationalUnits" runat="server" OnItemDataBound="OrganizationalUnitItemDataBound">
            <ItemTemplate>
                <tr>
                    <td style="<%# RowStyles(Container.DataItem) %>"><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                    <td><%# OrganizationUnitType(Container.DataItem) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Code")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("ChiefFullName")) %></td>
                    <td>
                        <asp:HyperLink ID="hlView" runat="server" Text="View" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDeactivate" runat="server" Text="Deactivate" OnCommand="DeactivateOrganizationalUnitHandler" />
                        <asp:LinkButton ID="lbActivate" runat="server" Text="Activate" OnCommand="ActivateOrganizationalUnitHandler" />
                    </td>
                </tr>
                <asp:Repeater ID="rptDivisions" runat="server" OnItemDataBound="DivisionItemDataBound">
                    <ItemTemplate>
                        <tr>
                            <td style="<%# RowStyles(Container.DataItem) %>"><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                            <td><%# OrganizationUnitType(Container.DataItem) %></td>
                            <td><%# Server.HtmlEncode((string)Eval("Code")) %></td>
                            <td><%# Server.HtmlEncode((string)Eval("ChiefFullName")) %></td>
                            <td>
                                <asp:HyperLink ID="hlView" runat="server" Text="View" />
                                <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                                <asp:LinkButton ID="lbDeactivate" runat="server" Text="Deactivate" OnCommand="DeactivateOrganizationalUnitHandler" />
                                <asp:LinkButton ID="lbActivate" runat="server" Text="Activate" OnCommand="ActivateOrganizationalUnitHandler" />
                            </td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
