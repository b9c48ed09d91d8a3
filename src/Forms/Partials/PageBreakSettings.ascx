<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="PageBreakSettings.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.PageBreakSettings" %>
<div class="settings-panel" data-object-type="<%= ViewModel.ObjectType %>">
    <h3><%= ViewModel.ObjectTypeDisplay %> settings</h3>
    <p>This object has no settings.</p>
</div>
