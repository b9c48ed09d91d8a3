<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.RoundVm>" %>
<form action="<%= Url.Action("Edit", "Rounds", new { id = Model.Id }) %>" method="post">
    <div class="form-row">
        <label for="RankingMethod">Ranking method</label>
        <%= Html.DropDownList("RankingMethod", Model.RankingMethods) %>
    </div>
    <div class="form-row">
        <label for="RankingMinimum">Minimum to rank or score</label>
        <%= Html.TextBox("RankingMinimum", Model.RankingMinimum) %>
    </div>
    <div class="form-row">
        <label for="AllowTies">Allow ties</label>
        <%= Html.DropDownList("AllowTies", Model.AllowTiesOptions) %>
    </div>
    <div class="form-row">
        <label for="DueDate">Due date (MM/dd/yyyy)</label>
        <%= Html.TextBox("DueDate", Model.DueDate) %>
    </div>
    <input type="submit" value="Save" />
</form>
