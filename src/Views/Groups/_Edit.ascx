<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.GroupVm>" %>
<form action="<%= Url.Action("Edit", "Groups", new { id = Model.Id }) %>" method="post">
    <div class="form-row">
        <label for="Name">Name of group <%: Model.Number %></label>
        <%= Html.TextBox("Name", Model.Name) %>
    </div>
    <input type="submit" value="Save" />
</form>
