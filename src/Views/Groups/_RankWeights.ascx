<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.RankWeightsVm>" %>
<form action="<%= Url.Action("RankWeights", "Groups", new { id = Model.GroupId }) %>" method="post">
    <div class="form-row">
        <label for="WeightedRanking">Use these weights</label>
        <input type="checkbox" id="WeightedRanking" name="WeightedRanking" value="true"<%= Model.WeightedRanking ? " checked=\"checked\"" : "" %> />
    </div>
    <% if (Model.Weights.Count == 0) { %>
    <p>The group has no application yet, so there is no position to weigh.</p>
    <% } else { %>
    <table class="grid">
        <tr><th>Position</th><th>Weight</th></tr>
        <% for (var i = 0; i < Model.Weights.Count; i++) { var w = Model.Weights[i]; %>
        <tr>
            <td>
                <input type="hidden" name="Weights[<%= i %>].Id" value="<%: w.Id %>" />
                <input type="hidden" name="Weights[<%= i %>].Position" value="<%: w.Position %>" />
                <label for="Weights_<%= i %>"><%: w.Position %></label>
            </td>
            <td><input type="text" id="Weights_<%= i %>" name="Weights[<%= i %>].Weight" value="<%: w.Weight %>" size="5" /></td>
        </tr>
        <% } %>
    </table>
    <% } %>
    <input type="submit" value="Save" />
</form>
