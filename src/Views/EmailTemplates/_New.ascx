<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.EmailTemplateVm>" %>
<% using (Html.BeginForm()) { %>
    <p>The template of <b><%: Model.GrantName %></b> is filled in with a sample applicant's details and sample award figures.</p>
    <div class="form-row">
        <label for="UserId">Sample applicant</label>
        <%: Html.DropDownListFor(m => m.UserId, Model.Users) %>
    </div>
    <%: Html.HiddenFor(m => m.GrantName) %>
    <%: Html.HiddenFor(m => m.GrantSponsorName) %>
    <%: Html.HiddenFor(m => m.SubjectMarkup) %>
    <%: Html.HiddenFor(m => m.BodyMarkup) %>
    <button type="submit">Preview</button>
<% } %>
