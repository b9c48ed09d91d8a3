<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="SeparatorSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.SeparatorSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <p>This object has no settings.</p>
</div>
