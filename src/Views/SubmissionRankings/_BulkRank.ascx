<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.BulkRankSubmissionRankingsVm>" %>
<% using (Html.BeginForm()) { %>
    <%= Html.HiddenFor(m => m.GroupId) %>
    <%= Html.HiddenFor(m => m.ActsAsUserId) %>
    <%= Html.ValidationMessage("Rankings", new { @class = "error" }) %>
    <% if (!Model.AllowTies) { %><p>Ties are not allowed in this round.</p><% } %>
    <table class="grid">
        <tr><th>Applicant</th><th><%= Model.RankBasedReview ? "Rank" : "Score" %></th><th>Comment</th></tr>
        <% for (int i = 0; i < Model.Rankings.Count; i++) { %>
        <tr>
            <td><%= Html.Encode(Model.Rankings[i].CreatedForFullName) %>
                <%= Html.HiddenFor(m => m.Rankings[i].Id) %>
                <%= Html.HiddenFor(m => m.Rankings[i].SubmissionId) %></td>
            <td><%= Html.DropDownListFor(m => m.Rankings[i].SelectedRank, Model.Rankings[i].AvailableRanks, "") %></td>
            <td><%= Html.TextAreaFor(m => m.Rankings[i].Comment, new { rows = 2, cols = 40 }) %></td>
        </tr>
        <% } %>
    </table>
    <p><input type="submit" value="Save" /></p>
<% } %>
