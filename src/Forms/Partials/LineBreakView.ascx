<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="LineBreakView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.LineBreakView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>"><% if (Mode == FormObjectMode.Build) { %>Line Break<% } %></div>
