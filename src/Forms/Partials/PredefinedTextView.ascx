<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PredefinedTextView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PredefinedTextView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>">
    <%= ViewModel.Properties.BodyText %><%= InfoTextMarkup() %>
</div>
