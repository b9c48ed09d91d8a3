<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.GroupVm>" %>
<%-- Only the chosen reviewers post their Id: Members.Index names every row, so the rows left unchecked are skipped. --%>
<form action="<%= Url.Action("Reviewers", "Groups", new { id = Model.Id }) %>" method="post">
    <% if (Model.Members.Count == 0) { %>
    <p>No user is a reviewer yet.</p>
    <% } else { %>
    <table class="grid">
        <tr><th>In group</th><th>Reviewer</th></tr>
        <% for (var i = 0; i < Model.Members.Count; i++) { var m = Model.Members[i]; %>
        <tr>
            <td>
                <input type="hidden" name="Members.Index" value="<%= i %>" />
                <input type="checkbox" id="Members_<%= i %>" name="Members[<%= i %>].Id" value="<%: m.Id %>"<%= m.Selected ? " checked=\"checked\"" : "" %> />
            </td>
            <td><label for="Members_<%= i %>"><%: m.Name %></label></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="Save" />
    <% } %>
</form>
