<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="CheckboxesSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.CheckboxesSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <div class="form-row"><label for="field-label-text">Label</label><input id="field-label-text" type="text" value="<%: ViewModel.Properties.LabelText %>" /></div>
    <div class="form-row"><%= LabelFormattingControls() %></div>
    <div class="form-row"><label for="field-info-text">Info text</label><textarea id="field-info-text" rows="3" cols="30"><%: ViewModel.Properties.InfoText %></textarea></div>
    <div class="form-row"><label for="field-name">Name</label><input id="field-name" type="text" value="<%: ViewModel.Name %>" /></div>
    <div class="form-row"><label for="field-layout-columns">Layout</label><select id="field-layout-columns"><%= LayoutControlMarkup() %></select></div>
    <div class="form-row"><label>Choices</label><div class="choices"><%= ChoiceControlsMarkup() %><a href="#" class="add-choice-button">Add a choice</a></div></div>
    <div class="form-row"><%= RequiredControlMarkup() %><%= AdministratorOnlyControlMarkup() %><%= ForPartnersControlMarkup() %><%= HideLabelOnPdfControlMarkup() %></div>
</div>
