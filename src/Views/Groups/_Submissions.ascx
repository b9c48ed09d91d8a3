<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.GroupSubmissionsVm>" %>
<form action="<%= Url.Action("Submissions", "Groups", new { id = Model.Id }) %>" method="post">
    <% if (Model.Submissions.Count == 0) { %>
    <p>The round has no submitted application yet.</p>
    <% } else { %>
    <table class="grid">
        <tr><th>In group</th><th>Applicant</th><% if (Model.ShowResearchCategory) { %><th>Research category</th><% } %></tr>
        <% for (var i = 0; i < Model.Submissions.Count; i++) { var s = Model.Submissions[i]; %>
        <tr>
            <td>
                <input type="hidden" name="Submissions[<%= i %>].Id" value="<%: s.Id %>" />
                <input type="checkbox" id="Submissions_<%= i %>" name="Submissions[<%= i %>].Selected" value="true"<%= s.Selected ? " checked=\"checked\"" : "" %> />
            </td>
            <td><label for="Submissions_<%= i %>"><%: s.Name %></label></td>
            <% if (Model.ShowResearchCategory) { %><td><%: s.ResearchCategory %></td><% } %>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="Save" />
    <% } %>
</form>
