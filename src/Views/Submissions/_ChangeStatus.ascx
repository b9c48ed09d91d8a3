<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<ZalmeTra.App.ViewModels.ChangeSubmissionStatusVm>" %>
<% using (Html.BeginForm()) { %>
    <%: Html.HiddenFor(m => m.SubmissionId) %>
    <%: Html.HiddenFor(m => m.Status) %>
    <p>The applicant is emailed this message (HTML), and it is kept as a comment on the application.</p>
    <%: Html.TextAreaFor(m => m.Text, 12, 70, null) %>
    <p><button type="submit">Save and Send</button></p>
<% } %>
