<%@ Page Title="Current Opportunities" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ListOpen.aspx.cs" Inherits="ZalmeTra.App.Grants.ListOpen" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Current Opportunities</h2>
    <p>These calls are open for applications now. Follow one to read it and apply.</p>
    <table class="grid">
        <tr><th>Grant</th><th>Closes</th></tr>
        <asp:Repeater ID="rptGrants" runat="server" OnItemDataBound="GrantItemDataBound">
            <ItemTemplate>
                <tr>
                    <td><asp:Panel ID="pnlGrantName" runat="server"><asp:HyperLink ID="hlGrantName" runat="server" /></asp:Panel></td>
                    <td><asp:Literal ID="ltrDateAndTime" runat="server" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
