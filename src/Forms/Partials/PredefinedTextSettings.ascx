<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PredefinedTextSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PredefinedTextSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <div class="form-row"><label for="predefined-body-text">Text (HTML)</label><textarea id="predefined-body-text" rows="8" cols="40"><%: ViewModel.Properties.BodyText %></textarea></div>
    <div class="form-row"><label for="field-info-text">Info text</label><textarea id="field-info-text" rows="3" cols="30"><%: ViewModel.Properties.InfoText %></textarea></div>
    <div class="form-row"><label for="field-name">Name</label><input id="field-name" type="text" value="<%: ViewModel.Name %>" /></div>
    <div class="form-row"><%= HideOnPdfControlMarkup() %></div>
</div>
