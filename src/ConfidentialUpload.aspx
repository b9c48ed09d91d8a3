<%@ Page Title="Confidential Upload" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ConfidentialUpload.aspx.cs" Inherits="ZalmeTra.App.ConfidentialUpload" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Confidential Upload</h2>
    <asp:Panel ID="pnlSuccess" runat="server" Visible="false" CssClass="alert alert-success">
        Thank you. The file has been uploaded and added to the application.
    </asp:Panel>
    <asp:Panel ID="pnlExpired" runat="server" Visible="false" CssClass="alert alert-warning">
        A file has already been uploaded with this link, so it can no longer be used.
    </asp:Panel>
    <asp:Panel ID="pnlError" runat="server" Visible="false" CssClass="alert alert-error">
        This upload link is not valid. Please check the link in your email.
    </asp:Panel>
    <asp:Panel ID="pnlUpload" runat="server">
        <p><asp:Literal ID="ltrInstructions" runat="server" /></p>
        <div class="form-row">
            <asp:Label ID="lblFile" runat="server" AssociatedControlID="fuFile" />
            <asp:FileUpload ID="fuFile" runat="server" />
            <asp:RequiredFieldValidator ID="rfvFile" runat="server" ControlToValidate="fuFile" Display="Dynamic" CssClass="error" ErrorMessage="Please choose a file to upload." EnableClientScript="false" />
        </div>
        <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="UploadFileHandler" />
    </asp:Panel>
</asp:Content>
