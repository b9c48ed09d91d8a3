<%@ Page Title="Form builder" Language="C#" MasterPageFile="~/MasterPages/BuildMaster.Master" AutoEventWireup="true" ValidateRequest="false" CodeBehind="Build.aspx.cs" Inherits="ZalmeTra.App.Forms.Build" %>
<%@ Register Src="~/Controls/UnsavedChangesWarning.ascx" TagPrefix="gm" TagName="UnsavedChangesWarning" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/form-builder.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Application form: <asp:Literal ID="ltrGrantName" runat="server" /></h2>
    <asp:HiddenField ID="hfFormId" runat="server" />
    <asp:HiddenField ID="hfFormObjectsJson" runat="server" />
    <asp:HiddenField ID="hfDeletedFormObjectsJson" runat="server" />
    <asp:HiddenField ID="hfDeletedFormFieldsJson" runat="server" />
    <asp:HiddenField ID="hfLastFormScopeUniqueId" runat="server" />
    <asp:PlaceHolder ID="phPreviewLauncher" runat="server" Visible="false">
        <div class="alert alert-success">The form has been saved. <a id="preview-link" href="<%= GetWebRoot() %>/Applications/Edit.aspx?formId=<%= hfFormId.Value %>&amp;preview=true" target="_blank">Open the preview</a></div>
        <script>window.open(document.getElementById('preview-link').href, '_blank');</script>
    </asp:PlaceHolder>
    <div id="form-builder" data-web-root="<%= GetWebRoot() %>">
        <div class="builder-toolbox">
            <strong>Add:</strong>
            <button type="button" data-add="SingleLineTextObject">Single-line text</button>
            <button type="button" data-add="DateObject">Date</button>
            <button type="button" data-add="EmailAddressObject">E-mail address</button>
            <button type="button" data-add="ParagraphTextObject">Paragraph text</button>
            <button type="button" data-add="DropDownObject">Drop-down</button>
            <button type="button" data-add="FileUploadObject">File upload</button>
            <button type="button" data-add="CheckboxesObject">Checkboxes</button>
            <button type="button" data-add="TableObject">Table</button>
            <button type="button" data-add="PredefinedTextObject">Predefined text</button>
            <button type="button" data-add="LineBreakObject">Line break</button>
            <button type="button" data-add="PageBreakObject">Page break</button>
            <button type="button" data-add="SeparatorObject">Separator</button>
            <button type="button" data-add="PdfAnchorObject">PDF anchor</button>
        </div>
        <div class="builder-layout">
            <div id="builder-canvas" class="builder-canvas"></div>
            <div id="builder-settings" class="builder-settings"><p>Click an object to edit its settings.</p></div>
        </div>
    </div>
    <div class="form-row">
        <asp:Button ID="btnSavePreview" runat="server" Text="Save &amp; Preview" OnClick="SavePreviewFormHandler" />
        <asp:Button ID="btnSaveEdit" runat="server" Text="Save &amp; Continue" OnClick="SaveEditFormHandler" />
        <asp:Button ID="btnSaveExit" runat="server" Text="Save &amp; Exit" OnClick="SaveExitFormHandler" />
    </div>
    <gm:UnsavedChangesWarning ID="ucwUnsavedChangesWarning" runat="server" />
</asp:Content>
