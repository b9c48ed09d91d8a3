<%@ Page Title="Application" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.Applications.Edit" %>
<%@ Register Src="~/Controls/UnsavedChangesWarning.ascx" TagPrefix="gm" TagName="UnsavedChangesWarning" %>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <asp:PlaceHolder ID="phDoneText" runat="server" Visible="false">
        <div class="alert alert-success done-text"><asp:Literal ID="ltrDoneText" runat="server" /></div>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="phPageTitle" runat="server">
        <p><asp:HyperLink ID="hlGoToManageApplications" runat="server" Text="Back to Manage Applications" /></p>
        <h2>Application: <asp:Literal ID="ltrGrantName" runat="server" /></h2>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="phDelegation" runat="server">
        <div class="delegation">
            <div class="form-row">
                <label for="<%= ddlPrincipals.ClientID %>">Applying On Behalf Of</label>
                <asp:DropDownList ID="ddlPrincipals" runat="server" />
                <asp:Literal ID="ltrPrincipalName" runat="server" />
            </div>
            <div class="form-row">
                <label>Delegate</label>
                <asp:Literal ID="ltrDelegateName" runat="server" />
                <asp:Literal ID="ltrDelegateEmail" runat="server" />
                <asp:Literal ID="ltrDelegatePhone" runat="server" />
            </div>
        </div>
    </asp:PlaceHolder>
    <asp:Panel ID="pnlValidationErrorMessage" runat="server" CssClass="alert alert-error validation-error" style="display:none">
        The application was not submitted: please fill in every required field marked below, then submit again.
    </asp:Panel>
    <div class="application-form">
        <asp:PlaceHolder ID="phFormObjects" runat="server" />
    </div>
    <p class="form-buttons">
        <asp:Button ID="btnSave" runat="server" Text="Save Draft" OnClick="SaveHandler" CssClass="save-application" />
        <asp:PlaceHolder ID="phSubmit" runat="server">
            <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="SubmitHandler" CssClass="submit-application" OnClientClick="return confirm('Submit this application now? It cannot be changed afterwards.');" />
        </asp:PlaceHolder>
    </p>
    <gm:UnsavedChangesWarning ID="ucwUnsavedChangesWarning" runat="server" />
</asp:Content>
