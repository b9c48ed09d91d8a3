<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="EnvironmentBar.ascx.cs" Inherits="ZalmeTra.App.Controls.EnvironmentBar" %>
<asp:Panel ID="pnlEnvironmentBar" runat="server" CssClass="environment-bar"><asp:Literal ID="ltrMessage" runat="server" /></asp:Panel>
