<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="GroupReviewerColumns.ascx.cs" Inherits="ZalmeTra.App.Controls.GroupReviewerColumns" %>
<table class="grid">
    <tr>
        <th><%= ColumnHeader("Name", "name") %></th>
        <th><%= ColumnHeader("Academic Rank", "academicrank") %></th>
        <th><%= ColumnHeader("Department", "department") %></th>
        <th><%= ColumnHeader("Chief", "departmentchief") %></th>
        <th><%= ColumnHeader("Title", "title") %></th>
        <%= ResearchCategoryHeader() %><%= GrantTypeHeader() %><%= GrantPercentHeader() %><%= AdditionalHeaders() %>
        <asp:Repeater ID="rptGroupMembers" runat="server">
            <ItemTemplate>
                <th><%# ColumnHeader(HttpUtility.HtmlEncode(ReviewerName(Container)), ReviewerId(Container)) %></th>
                <%# ShowComments ? "<th>Comments</th>" : "" %>
            </ItemTemplate>
        </asp:Repeater>
        <th><%= ColumnHeader("Avg", "averageranking") %></th>
        <th><%= ColumnHeader("Overall", "overallranking") %></th>
    </tr>
    <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionsItemDataBound">
        <ItemTemplate>
            <tr>
                <td><a class="round-dialog" href="<%# EditRoundSubmissionUrl(Container) %>" data-round-number="<%# RoundNumber(Container) %>" title="Move to a group"><%# HttpUtility.HtmlEncode(SubmitterName(Container)) %></a></td>
                <td><%# HttpUtility.HtmlEncode(AcademicRank(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(Department(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(DepartmentChief(Container)) %></td>
                <td><%# HttpUtility.HtmlEncode(Title(Container)) %></td>
                <%# ResearchCategoryColumn(Container) %><%# GrantTypeColumn(Container) %><%# GrantPercentColumn(Container) %><%# AdditionalColumns(Container) %>
                <asp:Repeater ID="rptGroupMembers" runat="server">
                    <ItemTemplate>
                        <td class="rank" style="<%# ReviewerRankStyles(Container) %>"><%# ReviewerRank(Container, (RepeaterItem)Container.NamingContainer.NamingContainer) %></td>
                        <%# ShowComments ? "<td>" + HttpUtility.HtmlEncode(ReviewerComments(Container, (RepeaterItem)Container.NamingContainer.NamingContainer)) + "</td>" : "" %>
                    </ItemTemplate>
                </asp:Repeater>
                <td class="average"><%# AverageRank(Container) %></td>
                <td class="overall"><%# OverallRank(Container) %></td>
            </tr>
        </ItemTemplate>
    </asp:Repeater>
</table>
