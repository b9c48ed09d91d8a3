<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="DelegationPanel.ascx.cs" Inherits="ZalmeTra.App.Controls.DelegationPanel" %>
<asp:Panel ID="pnlDelegationPanel" runat="server" CssClass="delegation-panel">
    <h4><%= InformationPanelTitle() %></h4>
    <asp:Panel ID="pnlDelegateForInformation" runat="server" Visible="false" CssClass="help">
        You may prepare and submit applications on behalf of the applicants listed here.
    </asp:Panel>
    <asp:Panel ID="pnlMyDelegatesInformation" runat="server" Visible="false" CssClass="help">
        The people listed here may prepare and submit applications on your behalf.
    </asp:Panel>
    <asp:HiddenField ID="hfUsers" runat="server" />
    <ul class="delegation-list" data-users="<%= hfUsers.ClientID %>" data-login="<%= LoginClientID %>"
        data-url="<%= GetWebRoot() %>/mvc/Delegations/<%= UserType == "Principal" ? "Principal" : "Delegate" %>"
        data-subject-user-id="<%= SubjectUserId %>" data-read-only="<%= ReadOnly ? "true" : "false" %>">
        <asp:Repeater ID="rptUsers" runat="server">
            <ItemTemplate><li data-id="<%# Id(Container.DataItem) %>"><%# Server.HtmlEncode(NameAndLogin(Container.DataItem)) %></li></ItemTemplate>
        </asp:Repeater>
    </ul>
    <% if (!ReadOnly) { %>
    <div class="form-row">
        <label for="<%= LoginClientID %>"><%= LabelText %></label>
        <asp:TextBox ID="tbDelegationLogin" runat="server" />
        <button type="button" class="delegation-add">Add</button>
        <span class="delegation-error error"></span>
    </div>
    <% } %>
</asp:Panel>
