<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PdfAnchorView.cs" Inherits="ZalmeTra.App.Forms.Partials.PdfAnchorView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>">
    <% if (Mode == FormObjectMode.Build) { %>PDF Anchor: <%: ViewModel.Properties.LabelText %><% } %>
    <% if (OutputType == FormObjectOutputType.Pdf) { %><%-- Print looks for this token in the page text: a page holding only it is dropped and becomes a bookmark. --%>
    <div style="page-break-before: always; page-break-after: always; color: #fff; font-size: 8px;">{{<%= ViewModel.Id %>}}</div>
    <% } %>
</div>
