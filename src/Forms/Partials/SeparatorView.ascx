<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="SeparatorView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.SeparatorView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>"><hr /></div>
