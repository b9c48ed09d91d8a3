<%@ Page Language="C#" AutoEventWireup="false" CodeBehind="Export.aspx.cs" Inherits="ZalmeTra.App.Rounds.Export" %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Rounds</title>
</head>
<body>
    <%= Flash() %>
    <h2><asp:Literal ID="ltrGrantName" runat="server" Mode="Encode" /></h2>
    <asp:Repeater ID="rptRounds" runat="server" OnItemDataBound="RoundsItemDataBound">
        <ItemTemplate>
            <h3><%# RoundName(Container.DataItem) %></h3>
            <asp:PlaceHolder ID="phUnassigned" runat="server" />
            <asp:Repeater ID="rptGroups" runat="server" OnItemDataBound="GroupsItemDataBound">
                <ItemTemplate>
                    <h4><%# GroupName(Container.DataItem) %></h4>
                    <asp:PlaceHolder ID="phGroup" runat="server" />
                </ItemTemplate>
            </asp:Repeater>
        </ItemTemplate>
    </asp:Repeater>
</body>
</html>
