<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PdfAnchorSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PdfAnchorSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <div class="form-row"><label for="field-label-text">Bookmark title</label><input id="field-label-text" type="text" value="<%: ViewModel.Properties.LabelText %>" /></div>
</div>
