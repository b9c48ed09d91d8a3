<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.NewSubmissionRankingVm>" %>
<% using (Html.BeginForm()) { %>
    <%= Html.HiddenFor(m => m.RoundId) %>
    <%= Html.HiddenFor(m => m.GroupId) %>
    <%= Html.HiddenFor(m => m.SubmissionId) %>
    <%= Html.HiddenFor(m => m.ActsAsUserId) %>
    <div class="form-row">
        <label for="SelectedRank"><%= Model.RankBasedReview ? "Rank" : "Score" %></label>
        <%= Html.DropDownListFor(m => m.SelectedRank, Model.AvailableRanks, "") %>
    </div>
    <div class="form-row">
        <label for="Comment">Comment</label>
        <%= Html.TextAreaFor(m => m.Comment, new { rows = 5, cols = 50 }) %>
    </div>
    <p><input type="submit" value="Save" /></p>
<% } %>
