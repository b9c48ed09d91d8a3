<%@ Page Language="C#" AutoEventWireup="false" EnableViewState="false" Inherits="ZalmeTra.App.Applications.ListExport" %>
<html>
<head><meta charset="utf-8" /><title>Applicants</title></head>
<body>
    <h3><%= HttpUtility.HtmlEncode(GrantName()) %></h3>
    <table border="1">
        <asp:Literal ID="ltrHeaderRow" runat="server" />
        <asp:Literal ID="ltrDataRows" runat="server" />
    </table>
</body>
</html>
