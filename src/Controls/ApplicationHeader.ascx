<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="ApplicationHeader.ascx.cs" Inherits="ZalmeTra.App.Controls.ApplicationHeader" %>
<div class="application-header" style="border-bottom: 2px solid #444; padding-bottom: 6px; margin-bottom: 14px;">
    <h1 style="font-size: 20px; margin: 0 0 6px 0;"><asp:Label ID="lblName" runat="server" /></h1>
    <table style="border-collapse: collapse; font-size: 12px;">
        <tr><th style="text-align: left; padding: 1px 12px 1px 0;">Email</th><td><asp:Label ID="lblEmail" runat="server" /></td>
            <th style="text-align: left; padding: 1px 12px 1px 24px;">Phone</th><td><asp:Label ID="lblPhone" runat="server" /></td></tr>
        <tr><th style="text-align: left; padding: 1px 12px 1px 0;">Academic Rank</th><td><asp:Label ID="lblAcademicRank" runat="server" /></td>
            <th style="text-align: left; padding: 1px 12px 1px 24px;">Department</th><td><asp:Label ID="lblDepartment" runat="server" /></td></tr>
        <tr><th style="text-align: left; padding: 1px 12px 1px 0;">Department Chief</th><td><asp:Label ID="lblDepartmentChief" runat="server" /></td>
            <th style="text-align: left; padding: 1px 12px 1px 24px;">Department Code</th><td><asp:Label ID="lblDepartmentCode" runat="server" /></td></tr>
        <tr><th style="text-align: left; padding: 1px 12px 1px 0;">Grant Administrator</th><td><asp:Label ID="lblGrantAdmin" runat="server" /></td>
            <th style="text-align: left; padding: 1px 12px 1px 24px;">Grant Admin Email</th><td><asp:Label ID="lblGrantAdminEmail" runat="server" /></td></tr>
        <tr><th style="text-align: left; padding: 1px 12px 1px 0;">Grant Admin Phone</th><td><asp:Label ID="lblGrantAdminPhone" runat="server" /></td><th></th><td></td></tr>
    </table>
</div>
