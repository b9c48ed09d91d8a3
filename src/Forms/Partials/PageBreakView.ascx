<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PageBreakView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PageBreakView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %><%= OutputType == FormObjectOutputType.Pdf ? "page-break-after: always;" : "" %>" data-object-id="<%= ViewModel.Id %>"><% if (Mode == FormObjectMode.Build) { %>Page Break<% } %></div>
