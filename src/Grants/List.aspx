<%@ Page Title="Grants" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" EnableEventValidation="false" CodeBehind="List.aspx.cs" Inherits="ZalmeTra.App.Grants.List" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/grants.js" data-root="<%= GetWebRoot() %>"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Grants</h2>
    <p><asp:LinkButton ID="lbAddGrant" runat="server" Text="Add Grant" OnClick="AddGrantHandler" /></p>
    <asp:HiddenField ID="hfExpandedGrants" runat="server" Value="[]" />
    <div class="form-row">
        <label for="<%= ddlStatus.ClientID %>">Status</label>
        <asp:DropDownList ID="ddlStatus" runat="server">
            <asp:ListItem Value="Active">Active</asp:ListItem>
            <asp:ListItem Value="Inactive">Inactive</asp:ListItem>
            <asp:ListItem Value="All">All</asp:ListItem>
        </asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbFromDate.ClientID %>">Applications between</label>
        <asp:TextBox ID="tbFromDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" /> and
        <asp:TextBox ID="tbToDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
    </div>
    <div class="form-row">
        <label for="<%= tbGrantName.ClientID %>">Name contains</label>
        <asp:TextBox ID="tbGrantName" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= ddlSortColumn.ClientID %>">Sort by</label>
        <asp:DropDownList ID="ddlSortColumn" runat="server">
            <asp:ListItem Value="Name">Name</asp:ListItem>
            <asp:ListItem Value="ApplicationStartDate">Application start</asp:ListItem>
            <asp:ListItem Value="ApplicationEndDate">Application end</asp:ListItem>
            <asp:ListItem Value="CreatedAt">Created</asp:ListItem>
        </asp:DropDownList>
        <asp:DropDownList ID="ddlSortDirection" runat="server">
            <asp:ListItem Value="Asc">Ascending</asp:ListItem>
            <asp:ListItem Value="Desc">Descending</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnFilterGrants" runat="server" Text="Filter" />
    </div>
    <asp:Repeater ID="rptGrants" runat="server" OnItemDataBound="GrantItemDataBound">
        <ItemTemplate>
            <asp:Panel ID="pnlGrant" runat="server" CssClass="grant">
                <asp:Panel ID="pnlGrantName" runat="server"><%# Server.HtmlEncode(GrantName(Container)) %></asp:Panel>
                <div class="grant-body">
                    <p>Applications: <%# Eval("ApplicationStartDate", "{0:MM/dd/yyyy hh:mm tt}") %> to <%# Eval("ApplicationEndDate", "{0:MM/dd/yyyy hh:mm tt}") %><asp:Literal ID="ltrDateAndTime" runat="server" /></p>
                    <p>
                        <asp:HyperLink ID="hlGrant" runat="server" /> |
                        <asp:HyperLink ID="hlForm" runat="server" /> |
                        <asp:HyperLink ID="hlPreviewCall" runat="server" NavigateUrl="#" /> |
                        <asp:HyperLink ID="hlApplicants" runat="server" /> |
                        <asp:HyperLink ID="hlRounds" runat="server" />
                    </p>
                    <p>
                        <asp:Button ID="btnDuplicate" runat="server" Text="Duplicate" OnCommand="DuplicateGrantHandler" />
                        <asp:Button ID="btnDelete" runat="server" Text="Delete" OnCommand="DeleteGrantHandler" OnClientClick="return confirm('Delete this grant with its forms, applications and rounds?');" />
                    </p>
                </div>
            </asp:Panel>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
