<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.EditRoundSubmissionVm>" %>
<% if (Model.GroupsInRound.Count == 0) { %>
<p>The round has no group yet.</p>
<% } else { %>
<form action="<%= Url.Action("Edit", "RoundSubmissions", new { id = Model.Id }) %>" method="post">
    <div class="form-row">
        <label for="SelectedGroup_Id">Move to group</label>
        <select id="SelectedGroup_Id" name="SelectedGroup.Id">
            <% foreach (var g in Model.GroupsInRound) { %>
            <option value="<%= g.Id %>"<%= g.Submissions.Any(s => s.Id.ToString() == Model.Id) ? " selected=\"selected\"" : "" %>>Group <%= g.Number %><%: String.IsNullOrEmpty(g.Name) ? "" : " (" + g.Name + ")" %></option>
            <% } %>
        </select>
    </div>
    <input type="submit" value="Save" />
</form>
<% } %>
