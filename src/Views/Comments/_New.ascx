<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.NewCommentVm>" %>
<% using (Html.BeginForm()) { %>
    <%: Html.HiddenFor(m => m.SubmissionId) %>
    <div class="form-row">
        <label for="Date">Date (MM/DD/YYYY)</label>
        <%: Html.TextBoxFor(m => m.Date, new { size = 10 }) %>
        <%: Html.DropDownListFor(m => m.Hour, Model.Hours) %> :
        <%: Html.DropDownListFor(m => m.Minute, Model.Minutes) %>
        <%: Html.DropDownListFor(m => m.Period, Model.Periods) %>
    </div>
    <div class="form-row">
        <label for="Text">Comment (HTML)</label>
        <%: Html.TextAreaFor(m => m.Text, 8, 60, null) %>
    </div>
    <div class="form-row">
        <label for="SendToApplicant">Email it to the applicant</label>
        <%: Html.CheckBoxFor(m => m.SendToApplicant) %>
    </div>
    <p><button type="submit">Add Comment</button></p>
<% } %>
