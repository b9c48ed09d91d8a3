<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PdfAnchorView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PdfAnchorView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>">
    <% if (Mode == FormObjectMode.Build) { %>PDF Anchor: <%: ViewModel.Properties.LabelText %><% } %>
    <% if (OutputType == FormObjectOutputType.Pdf) { %><%-- Print looks for this token in the page text: it starts a new page, where Print puts the bookmark; a page holding only it (an upload follows) is dropped. --%>
    <div style="page-break-before: always; color: #fff; font-size: 8px;">{{<%= ViewModel.Id %>}}</div>
    <% } %>
</div>
