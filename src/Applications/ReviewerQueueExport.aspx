<%@ Page Language="C#" AutoEventWireup="false" CodeBehind="ReviewerQueueExport.aspx.cs" Inherits="ZalmeTra.App.Applications.ReviewerQueueExport" %>
<html>
<head><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /></head>
<body>
    <table>
        <tr><td><b><%= HttpUtility.HtmlEncode(GrantName()) %></b></td></tr>
        <tr><td><%= RoundName() %>, Group <%= Group.Number %></td></tr>
    </table>
    <table border="1">
        <tr><asp:Literal ID="ltrHeaderColumns" runat="server" /></tr>
        <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionsItemDataBound">
            <ItemTemplate>
                <tr><td><asp:Literal ID="ltrRank" runat="server" /></td><asp:Literal ID="ltrColumns" runat="server" /><asp:PlaceHolder ID="phCommentCell" runat="server"><td><asp:Literal ID="ltrComment" runat="server" /></td></asp:PlaceHolder></tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</body>
</html>
