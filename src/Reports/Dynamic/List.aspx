<%@ Page Title="Dynamic Reports" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.Reports.Dynamic.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Dynamic Reports</h2>
    <p><asp:LinkButton ID="lbAddReport" runat="server" Text="Add Report" OnClick="AddReportHandler" /></p>
    <asp:Repeater ID="rptReports" runat="server" OnItemDataBound="ReportItemDataBound">
        <HeaderTemplate>
            <table class="grid">
                <tr><th>Title</th><th>Author</th><th></th></tr>
        </HeaderTemplate>
        <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("Title")) %></td>
                    <td><asp:Literal ID="ltrAuthorName" runat="server" Mode="Encode" /></td>
                    <td>
                        <asp:HyperLink ID="hlRun" runat="server" Text="Run" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDuplicate" runat="server" Text="Duplicate" OnCommand="DuplicateReportHandler" />
                        <asp:LinkButton ID="lbDelete" runat="server" Text="Delete" OnCommand="DeleteReportHandler" OnClientClick="return confirm('Delete this report?');" />
                    </td>
                </tr>
        </ItemTemplate>
        <FooterTemplate>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
