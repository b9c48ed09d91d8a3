<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="FileUploadSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.FileUploadSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <div class="form-row"><label for="field-label-text">Label</label><input id="field-label-text" type="text" value="<%: ViewModel.Properties.LabelText %>" /></div>
    <div class="form-row"><%= LabelFormattingControlsMarkup() %></div>
    <div class="form-row"><label for="field-info-text">Info text</label><textarea id="field-info-text" rows="3" cols="30"><%: ViewModel.Properties.InfoText %></textarea></div>
    <div class="form-row"><label for="field-name">Name</label><input id="field-name" type="text" value="<%: ViewModel.Name %>" /></div>
    <div class="form-row"><label for="field-width">Width (px)</label><input id="field-width" type="number" min="20" value="<%= ViewModel.Field.Properties.Width %>" /></div>
    <div class="form-row"><label for="field-file-formats">File formats</label><input id="field-file-formats" type="text" value="<%: ViewModel.Properties.FileFormats %>" placeholder="e.g. pdf, docx" /></div>
    <div class="form-row"><%= RequiredControlMarkup() %><%= CanSendSeparatelyControlMarkup() %><%= AdministratorOnlyControlMarkup() %><%= ForPartnersControlMarkup() %><%= HideLabelOnPdfControlMarkup() %></div>
</div>
