<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="UnassignedSubmissions.ascx.cs" Inherits="ZalmeTra.App.Controls.UnassignedSubmissions" %>
<div class="unassigned">
    <h4>Not in a group</h4>
    <table class="grid">
        <tr>
            <th><%= ColumnHeader("Name", "name") %></th>
            <th><%= ColumnHeader("Academic Rank", "academicrank") %></th>
            <th><%= ColumnHeader("Department", "department") %></th>
            <th><%= ColumnHeader("Chief", "departmentchief") %></th>
            <th><%= ColumnHeader("Title", "title") %></th>
            <%= ResearchCategoryHeader() %><%= GrantTypeHeader() %><%= GrantPercentHeader() %><%= AdditionalHeaders() %>
        </tr>
        <asp:Repeater ID="rptSubmissions" runat="server">
            <ItemTemplate>
                <tr>
                    <td><a class="round-dialog" href="<%# EditRoundSubmissionUrl(Container) %>" data-round-number="<%# RoundNumber(Container) %>" title="Move to a group"><%# HttpUtility.HtmlEncode(SubmitterName(Container)) %></a></td>
                    <td><%# HttpUtility.HtmlEncode(AcademicRank(Container)) %></td>
                    <td><%# HttpUtility.HtmlEncode(Department(Container)) %></td>
                    <td><%# HttpUtility.HtmlEncode(DepartmentChief(Container)) %></td>
                    <td><%# HttpUtility.HtmlEncode(Title(Container)) %></td>
                    <%# ResearchCategoryColumn(Container) %><%# GrantTypeColumn(Container) %><%# GrantPercentColumn(Container) %><%# AdditionalColumns(Container) %>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</div>
