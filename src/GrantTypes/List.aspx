<%@ Page Title="Grant Types" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.GrantTypes.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Grant Types</h2>
    <p><asp:LinkButton ID="lbAddGrantType" runat="server" Text="Add Grant Type" OnClick="AddGrantTypeHandler" /></p>
    <div class="form-row">
        <label for="<%= ddlStatus.ClientID %>">Status</label>
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Value="Active">Active</asp:ListItem>
            <asp:ListItem Value="Inactive">Inactive</asp:ListItem>
            <asp:ListItem Value="All">All</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnFilterGrantTypes" runat="server" Text="Filter" />
    </div>
    <table class="grid">
        <asp:Repeater ID="rptGrantTypes" runat="server" OnItemDataBound="GrantTypeItemDataBound">
            <HeaderTemplate><tr><th>Name</th><th></th></tr></HeaderTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("Name")) %></td>
                    <td>
                        <asp:HyperLink ID="hlView" runat="server" Text="View" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDeactivateGrantType" runat="server" Text="Deactivate" OnCommand="DeactivateGrantTypeHandler" />
                        <asp:LinkButton ID="lbActivateGrantType" runat="server" Text="Activate" OnCommand="ActivateGrantTypeHandler" />
                    </td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
