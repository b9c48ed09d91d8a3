<%@ Page Title="Rankings Submitted" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="RankingsConfirmation.aspx.cs" Inherits="ZalmeTra.App.Applications.RankingsConfirmation" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Thank you</h2>
    <p>Your rankings have been submitted. They are locked now; to change them, ask for an unlock from your review queue.</p>
    <p><asp:HyperLink ID="hlReturnToReviewQueue" runat="server" Text="Return to the review queue" /></p>
</asp:Content>
