<%@ Page Title="Reviewer Queue" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ReviewerQueue.aspx.cs" Inherits="ZalmeTra.App.Applications.ReviewerQueue" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/reviewer-queue.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Reviewer Queue</h2>
    <div class="form-row">
        <asp:DropDownList ID="ddlReviewers" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ReviewerChange" />
        <asp:HyperLink ID="hlShowAll" runat="server" Text="Show all" />
    </div>
    <asp:HiddenField ID="hfExpandedRounds" runat="server" Value="[]" />
    <asp:Repeater ID="rptGrants" runat="server" OnItemDataBound="GrantsItemDataBound">
        <ItemTemplate>
            <div class="queue-grant">
                <h3><asp:HyperLink ID="hlGrant" runat="server" /></h3>
                <asp:HyperLink ID="hlManageRounds" runat="server" />
                <asp:Repeater ID="rptRounds" runat="server" OnItemDataBound="RoundsItemDataBound" OnItemCommand="RoundsItemCommand">
                    <ItemTemplate>
                        <asp:Panel ID="pnlRound" runat="server" CssClass="queue-round">
                            <h4 class="round-toggle"><%# RoundName(Container) %></h4>
                            <div class="round-body">
                                <asp:Repeater ID="rptGroups" runat="server" OnItemDataBound="GroupsItemDataBound" OnItemCommand="GroupsItemCommand">
                                    <ItemTemplate>
                                        <div class="queue-group">
                                            <h5><%# GroupName(Container) %></h5>
                                            <div class="table-actions">
                                                <asp:HyperLink ID="hlBulkRank" runat="server" CssClass="bulk-rank-link" />
                                                <asp:HyperLink ID="hlExportRankSheet" runat="server" />
                                                <asp:HyperLink ID="hlExportRankSheetWithComments" runat="server" />
                                                <asp:HyperLink ID="hlExportApplications" runat="server" />
                                                <asp:LinkButton ID="lbClearRankings" runat="server" />
                                            </div>
                                            <table class="grid sortable">
                                                <thead>
                                                    <tr><asp:Literal ID="ltrHeaderColumns" runat="server" /><th></th></tr>
                                                </thead>
                                                <tbody>
                                                    <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionsItemDataBound">
                                                        <ItemTemplate>
                                                            <tr>
                                                                <td runat="server" id="tcRank" class="rank-cell"><asp:HyperLink ID="hlRank" runat="server" /><asp:Literal ID="ltrRank" runat="server" /></td>
                                                                <asp:Literal ID="ltrColumns" runat="server" />
                                                                <td><asp:Literal ID="ltrComment" runat="server" /></td>
                                                                <td><asp:HyperLink ID="hlView" runat="server" Target="_blank" /></td>
                                                            </tr>
                                                        </ItemTemplate>
                                                    </asp:Repeater>
                                                </tbody>
                                                <asp:PlaceHolder ID="phRoundFooter" runat="server">
                                                    <tfoot>
                                                        <tr><td colspan="<%# RoundFooterColumnSpan((RepeaterItem)Container.NamingContainer.NamingContainer) %>"><asp:Literal ID="ltrRoundFooterText" runat="server" /></td></tr>
                                                    </tfoot>
                                                </asp:PlaceHolder>
                                            </table>
                                            <asp:Panel ID="pnlSubmitAndUnlock" runat="server" CssClass="form-row">
                                                <asp:Button ID="btnSubmit" runat="server" CommandName="Submit" Text="Submit" CssClass="queue-submit" />
                                                <asp:Button ID="btnUnlock" runat="server" CommandName="Unlock" Text='<%# CurrentUser.Administrator ? "Unlock" : "Request Unlock" %>' />
                                            </asp:Panel>
                                            <asp:Panel ID="pnlUnlockRequestSent" runat="server" Visible="false" CssClass="alert alert-success">
                                                Your request to unlock has been sent to the administrators.
                                            </asp:Panel>
                                        </div>
                                    </ItemTemplate>
                                </asp:Repeater>
                            </div>
                        </asp:Panel>
                    </ItemTemplate>
                </asp:Repeater>
            </div>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
