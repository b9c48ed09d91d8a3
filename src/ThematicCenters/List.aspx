<%@ Page Title="Thematic Centers" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.ThematicCenters.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Thematic Centers</h2>
    <p><asp:LinkButton ID="lbAddThematicCenter" runat="server" Text="Add Thematic Center" OnClick="AddThematicCenterHandler" /></p>
    <div class="form-row">
        <label for="<%= ddlStatus.ClientID %>">Status</label>
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Value="Active">Active</asp:ListItem>
            <asp:ListItem Value="Inactive">Inactive</asp:ListItem>
            <asp:ListItem Value="All">All</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnFilterThematicCenters" runat="server" Text="Filter" />
    </div>
    <table class="grid">
        <asp:Repeater ID="rptThematicCenters" runat="server" OnItemDataBound="ThematicCenterItemDataBound">
            <HeaderTemplate><tr><th>Name</th><th></th></tr></HeaderTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                    <td>
                        <asp:HyperLink ID="hlView" runat="server" Text="View" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDeactivateThematicCenter" runat="server" Text="Deactivate" OnCommand="DeactivateThematicCenterHandler" />
                        <asp:LinkButton ID="lbActivateThematicCenter" runat="server" Text="Activate" OnCommand="ActivateThematicCenterHandler" />
                    </td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
