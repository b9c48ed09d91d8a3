<%@ Page Title="Users" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.Users.List" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Users</h2>
    <p>
        <asp:LinkButton ID="lbAddUser" runat="server" Text="Add user" OnClick="AddUserHandler" CausesValidation="false" />
        | <asp:HyperLink ID="hlExport" runat="server" Text="Export to Excel" />
    </p>
    <div class="form-row">
        <label for="<%= ddlStatus.ClientID %>">Status</label>
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Value="Active" Text="Active" />
            <asp:ListItem Value="Inactive" Text="Inactive" />
            <asp:ListItem Value="All" Text="All" />
        </asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbName.ClientID %>">Name or login</label>
        <asp:TextBox ID="tbName" runat="server" />
        <asp:Button ID="btnFilterUsers" runat="server" Text="Filter" />
    </div>
    <asp:HiddenField ID="hfSortColumn" runat="server" />
    <asp:HiddenField ID="hfSortDirection" runat="server" />
    <asp:Repeater ID="rptUsers" runat="server" OnItemDataBound="UserItemDataBound">
        <HeaderTemplate>
            <table class="grid users">
                <tr>
                    <th><%= ColumnHeader("Last Name", "lastname") %></th>
                    <th><%= ColumnHeader("First Name", "firstname") %></th>
                    <th><%= ColumnHeader("Login", "login") %></th>
                    <th>Email</th>
                    <th><%= ColumnHeader("Administrator", "administrator") %></th>
                    <th><%= ColumnHeader("Reviewer", "reviewer") %></th>
                    <th><%= ColumnHeader("Applicant", "applicant") %></th>
                    <th></th>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("LastName")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("FirstName")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Login")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Email")) %></td>
                    <td><asp:Literal ID="ltrIsAdminIcon" runat="server" /></td>
                    <td><asp:Literal ID="ltrIsReviewerIcon" runat="server" /></td>
                    <td><asp:Literal ID="ltrIsApplicantIcon" runat="server" /></td>
                    <td>
                        <asp:HyperLink ID="hlView" runat="server" Text="View" />
                        <asp:HyperLink ID="hlEdit" runat="server" Text="Edit" />
                        <asp:LinkButton ID="lbDeactivateUser" runat="server" Text="Deactivate" CommandName="Deactivate" OnCommand="DeactivateUserHandler" CausesValidation="false" />
                        <asp:LinkButton ID="lbActivateUser" runat="server" Text="Activate" CommandName="Activate" OnCommand="ActivateUserHandler" CausesValidation="false" />
                    </td>
                </tr>
        </ItemTemplate>
        <FooterTemplate>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
