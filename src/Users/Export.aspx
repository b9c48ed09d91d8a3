<%@ Page Language="C#" AutoEventWireup="false" EnableViewState="false" CodeBehind="Export.aspx.cs" Inherits="ZalmeTra.App.Users.Export" %>
<html>
<head><meta charset="utf-8" /><title>Users</title></head>
<body>
<asp:Repeater ID="rptUsers" runat="server" OnItemDataBound="UserItemDataBound">
    <HeaderTemplate>
        <table border="1">
            <tr>
                <th>Last Name</th><th>First Name</th><th>Login</th><th>Email</th><th>Phone</th><th>Degrees</th>
                <th>Academic Rank</th><th>Department</th><th>Division</th><th>Administrator</th><th>Reviewer</th>
                <th>Reviewer Requested</th><th>Applicant</th><th>External</th><th>Active</th>
            </tr>
    </HeaderTemplate>
    <ItemTemplate>
            <tr>
                <td><%# Server.HtmlEncode((string)Eval("LastName")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("FirstName")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Login")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Email")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Phone")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Degrees")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("AcademicRank")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Department.Name")) %></td>
                <td><%# Server.HtmlEncode((string)Eval("Division.Name")) %></td>
                <td><%# (bool)Eval("Administrator") ? "Yes" : "No" %></td>
                <td><%# (bool)Eval("Reviewer") ? "Yes" : "No" %></td>
                <td><%# (bool)Eval("ReviewerRequested") ? "Yes" : "No" %></td>
                <td><%# (bool)Eval("Applicant") ? "Yes" : "No" %></td>
                <td><%# (bool)Eval("External") ? "Yes" : "No" %></td>
                <td><%# (bool)Eval("Active") ? "Yes" : "No" %></td>
            </tr>
    </ItemTemplate>
    <FooterTemplate>
        </table>
    </FooterTemplate>
</asp:Repeater>
</body>
</html>
