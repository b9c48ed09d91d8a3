<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.HistoryVm>" %>
<div class="history">
    <p><strong><%: Model.LastName %>, <%: Model.FirstName %> <%: Model.Degrees %></strong><br />
       <%: Model.AcademicRank %><br />
       <%: Model.Department %></p>
    <table class="grid">
        <thead><tr><th>Grant</th><th>Status</th></tr></thead>
        <tbody>
        <% foreach (var item in Model.HistoryItems) { %>
            <tr><td><%: item.GrantName %></td><td><%: item.SubmissionStatus %></td></tr>
        <% } %>
        <% if (Model.HistoryItems.Count == 0) { %>
            <tr><td colspan="2">No applications.</td></tr>
        <% } %>
        </tbody>
    </table>
</div>
