<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="GroupReviewerRows.ascx.cs" Inherits="ZalmeTra.App.Controls.GroupReviewerRows" %>
<table class="grid">
    <tr>
        <th><%= ColumnHeader("Name", "name") %></th>
        <th><%= ColumnHeader("Academic Rank", "academicrank") %></th>
        <th><%= ColumnHeader("Department", "department") %></th>
        <th><%= ColumnHeader("Chief", "departmentchief") %></th>
        <th><%= ColumnHeader("Title", "title") %></th>
        <%= ResearchCategoryHeader() %><%= GrantTypeHeader() %><%= GrantPercentHeader() %>
        <th><%= ColumnHeader("Avg", "averageranking") %></th>
        <th><%= ColumnHeader("Overall", "overallranking") %></th>
    </tr>
    <tr>
        <th colspan="<%= SubmissionColumnCount() %>" class="reviewer"><%= ColumnHeader("Reviewer", "reviewer") %></th>
        <th><%= ColumnHeader("Rank", "rank") %></th>
    </tr>
    <asp:Repeater ID="rptGroupMembers" runat="server">
        <ItemTemplate>
            <tr>
                <td colspan="<%# SubmissionColumnCount() %>" class="reviewer"><%# HttpUtility.HtmlEncode(ReviewerName(Container)) %></td>
                <td></td>
            </tr>
        </ItemTemplate>
    </asp:Repeater>
    <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionsItemDataBound">
        <ItemTemplate>
            <tr class="submission">
                <td><a class="round-dialog" href="<%# EditRoundSubmissionUrl(Container) %>" data-round-number="<%# RoundNumber(Container) %>" title="Move to a group"><%# HttpUtility.HtmlEncode(SubmitterName(Container)) %></a></td>
                <td><%# HttpUtility.HtmlEncode(AcademicRank(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(Department(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(DepartmentChief(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(Title(Container)) %></td>
                <%# ResearchCategoryColumn(Container) %><%# GrantTypeColumn(Container) %><%# GrantPercentColumn(Container) %>
                <td class="average"><%# AverageRank(Container) %></td>
                <td class="overall"><%# OverallRank(Container) %></td>
            </tr>
            <asp:Repeater ID="rptGroupMembers" runat="server">
                <ItemTemplate>
                    <tr>
                        <td colspan="<%# SubmissionColumnCount() %>" class="reviewer"><%# HttpUtility.HtmlEncode(ReviewerName(Container)) %></td>
                        <td class="rank" style="<%# ReviewerRankStyles(Container) %>"><%# ReviewerRank(Container, (RepeaterItem)Container.NamingContainer.NamingContainer) %></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </ItemTemplate>
    </asp:Repeater>
</table>
