<%@ Page Title="Review Rounds" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.Rounds.List" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/rounds.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Review Rounds: <asp:Literal ID="ltrGrantName" runat="server" Mode="Encode" /></h2>
    <p class="rounds-toolbar">
        <asp:HyperLink ID="hlGoToManageApplications" runat="server" Text="Applications" />
        | Layout: <asp:HyperLink ID="hlColumnLayout" runat="server" Text="Columns" />
        <asp:HyperLink ID="hlRowLayout" runat="server" Text="Rows" />
        | <asp:HyperLink ID="hlExport" runat="server" Text="Export Sheet" />
        | <asp:Button ID="btnAddRound" runat="server" Text="Add Round" OnClick="AddRoundHandler" />
    </p>
    <asp:Panel ID="pnlJumpTo" runat="server" CssClass="form-row">
        <label for="jumpTo">Jump to</label>
        <select id="jumpTo" onchange="if (this.value) window.location.hash = this.value;"><option value=""></option><asp:Literal ID="ltrJumpTo" runat="server" /></select>
    </asp:Panel>
    <asp:Repeater ID="rptRounds" runat="server" OnItemDataBound="RoundsItemDataBound">
        <ItemTemplate>
            <div class="round" id="<%# RoundBookmark(Container.DataItem) %>">
                <h3><%# RoundName(Container.DataItem) %></h3>
                <p class="round-actions">
                    <asp:HyperLink ID="hlEditRound" runat="server" CssClass="round-dialog" />
                    | <asp:HyperLink ID="hlManageApplicants" runat="server" CssClass="round-dialog" />
                    | <asp:LinkButton ID="btnAddGroup" runat="server" OnClick="AddGroupHandler" />
                    | <asp:HyperLink ID="hlExportApplications" runat="server" />
                    | <asp:HyperLink ID="hlExportRound" runat="server" />
                    | <asp:LinkButton ID="btnDeleteRound" runat="server" OnClick="DeleteRoundHandler" OnClientClick="return confirm('Delete this round with its groups and rankings?');" />
                </p>
                <asp:PlaceHolder ID="phUnassigned" runat="server" />
                <asp:Repeater ID="rptGroups" runat="server" DataSource='<%# ((ZalmeTra.App.Models.Round)Container.DataItem).Groups.OrderBy(g => g.Number) %>' OnItemDataBound="GroupsItemDataBound">
                    <ItemTemplate>
                        <div class="group" id="<%# GroupBookmark(Container.DataItem) %>">
                            <h4><%# HttpUtility.HtmlEncode(GroupName(Container.DataItem)) %></h4>
                            <p class="group-actions">
                                <asp:HyperLink ID="hlEditGroup" runat="server" CssClass="round-dialog" />
                                | <asp:HyperLink ID="hlApplicants" runat="server" CssClass="round-dialog" />
                                | <asp:HyperLink ID="hlReviewers" runat="server" CssClass="round-dialog" />
                                | <asp:HyperLink ID="hlRankWeights" runat="server" CssClass="round-dialog" />
                                | <asp:HyperLink ID="hlExportApplications" runat="server" />
                                | <asp:HyperLink ID="hlExportGroup" runat="server" />
                                | <asp:LinkButton ID="btnDeleteGroup" runat="server" OnClick="DeleteGroupHandler" OnClientClick="return confirm('Delete this group? The groups after it are renumbered.');" />
                            </p>
                            <asp:PlaceHolder ID="phGroup" runat="server" />
                        </div>
                    </ItemTemplate>
                </asp:Repeater>
            </div>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
