<%@ Page Title="Grant" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Default.aspx.cs" Inherits="ZalmeTra.App.Default" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <asp:Panel ID="pnlNotAcceptingApplications" runat="server" Visible="false" CssClass="alert alert-warning">
        <asp:Literal ID="ltrApplicationPeriodCompleteMessage" runat="server" />
    </asp:Panel>
    <h2><asp:Literal ID="ltrName" runat="server" /></h2>
    <asp:Panel ID="pnlDescription" runat="server" CssClass="grant-description">
        <asp:Literal ID="ltrDescription" runat="server" />
    </asp:Panel>
    <p class="grant-dates"><asp:Literal ID="ltrRegistrationDates" runat="server" /></p>
    <asp:Button ID="btnApply" runat="server" Text="Apply" OnClick="ApplyClickHandler" CausesValidation="false" />
</asp:Content>
