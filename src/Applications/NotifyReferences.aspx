<%@ Page Title="Notify References" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" Inherits="ZalmeTra.App.Applications.NotifyReferences" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Your application has been saved</h2>
    <asp:Panel ID="pnlUpload" runat="server">
        <p>Some files of this application will be uploaded confidentially by your references.
           Do you want to email those references their upload links now?</p>
        <p>If you choose No, the references are emailed when you submit the application.</p>
        <asp:Button ID="btnYes" runat="server" Text="Yes, email them now" OnClick="SendHandler" />
        <asp:Button ID="btnNo" runat="server" Text="No, not yet" OnClick="DoNotSendHandler" />
    </asp:Panel>
</asp:Content>
