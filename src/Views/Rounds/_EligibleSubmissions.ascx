<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.EligibleSubmissionsVm>" %>
<form action="<%= Url.Action("IncludedSubmissions", "Rounds", new { id = Model.Id }) %>" method="post">
    <% if (Model.Submissions.Count == 0) { %>
    <p>No application is eligible for this round yet.</p>
    <% } else { %>
    <table class="grid">
        <tr><th>Include</th><th>Applicant</th><% if (Model.ShowResearchCategory) { %><th>Research category</th><% } %></tr>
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
