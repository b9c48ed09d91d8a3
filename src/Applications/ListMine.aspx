<%@ Page Title="My Applications" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" EnableEventValidation="false" Inherits="ZalmeTra.App.Applications.ListMine" %>
<%@ Import Namespace="ZalmeTra.App.Models" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>My Applications</h2>
    <table class="grid my-applications">
        <thead>
            <tr>
                <th>Grant</th>
                <th>Deadline</th>
                <th>Status</th>
                <% if (ShowDelegationColumns()) { %><th>Submitted By</th><th>Submitted For</th><% } %>
                <th colspan="4">Actions</th>
            </tr>
        </thead>
        <tbody>
            <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionsItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td><%# HttpUtility.HtmlEncode(GrantName(Container)) %></td>
                        <td class="<%# DeadlineCssClass(Container) %>"><%# Deadline(Container) %></td>
                        <td><%# SubmissionStatusText(Container) %></td>
                        <asp:PlaceHolder ID="phDelegation" runat="server" Visible="<%# ShowDelegationColumns() %>"><td><%# HttpUtility.HtmlEncode(SubmittedBy(Container)) %></td><td><%# HttpUtility.HtmlEncode(SubmittedFor(Container)) %></td></asp:PlaceHolder>
                        <td class="action"><asp:HyperLink ID="hlView" runat="server" ToolTip="View" /></td>
                        <td class="action"><asp:HyperLink ID="hlEdit" runat="server" ToolTip="Edit" /></td>
                        <td class="action"><asp:HyperLink ID="hlSave" runat="server" ToolTip="PDF" /></td>
                        <td class="action"><asp:Button ID="btnRequestUnlock" runat="server" Text="Request Unlock" OnClick="RequestUnlockClick" Visible="<%# ((Submission)Container.DataItem).Submitted %>" OnClientClick="return confirm('Ask the grants office to unlock this application?');" /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </tbody>
    </table>
</asp:Content>
