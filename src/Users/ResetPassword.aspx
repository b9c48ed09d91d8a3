<%@ Page Title="Edit user" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="ResetPassword.aspx.cs" Inherits="ZalmeTra.App.Users.ResetPassword" %>
<%@ Register Src="~/Controls/DelegationPanel.ascx" TagPrefix="gm" TagName="DelegationPanel" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/users.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Edit user</h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:HiddenField ID="hfUserId" runat="server" />

    <fieldset>
        <legend>Profile</legend>
        <div class="form-row">
            <label for="<%= tbFirst.ClientID %>">First name</label>
            <asp:TextBox ID="tbFirst" runat="server" />
            <asp:RequiredFieldValidator ID="rfvFirstName" runat="server" ControlToValidate="tbFirst" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="First name is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbLast.ClientID %>">Last name</label>
            <asp:TextBox ID="tbLast" runat="server" />
            <asp:RequiredFieldValidator ID="rfvLastName" runat="server" ControlToValidate="tbLast" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Last name is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbEmail.ClientID %>">Email</label>
            <asp:TextBox ID="tbEmail" runat="server" />
            <asp:RequiredFieldValidator ID="rfvEmail" runat="server" ControlToValidate="tbEmail" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Email is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbPhone.ClientID %>">Phone</label>
            <asp:TextBox ID="tbPhone" runat="server" />
            <asp:RequiredFieldValidator ID="rfvPhone" runat="server" ControlToValidate="tbPhone" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Phone is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= tbDegrees.ClientID %>">Degrees</label>
            <asp:TextBox ID="tbDegrees" runat="server" />
            <asp:RequiredFieldValidator ID="rfvDegrees" runat="server" ControlToValidate="tbDegrees" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Degrees are required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= ddlAcademicRank.ClientID %>">Academic rank</label>
            <asp:DropDownList ID="ddlAcademicRank" runat="server" />
            <asp:RequiredFieldValidator ID="rfvAcademicRank" runat="server" ControlToValidate="ddlAcademicRank" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Academic rank is required." EnableClientScript="false" />
            <label for="<%= tbAcademicRank.ClientID %>" class="inline">if Other:</label>
            <asp:TextBox ID="tbAcademicRank" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= tbMentor.ClientID %>">Mentor (fellows)</label>
            <asp:TextBox ID="tbMentor" runat="server" />
            <asp:CustomValidator ID="cvMentor" runat="server" OnServerValidate="ValidateMentorRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="A mentor is required for research fellows." />
        </div>
        <div class="form-row">
            <label for="<%= tbMentorEmail.ClientID %>">Mentor email</label>
            <asp:TextBox ID="tbMentorEmail" runat="server" />
            <asp:CustomValidator ID="cvMentorEmail" runat="server" OnServerValidate="ValidateMentorEmailRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="The mentor's email is required for research fellows." />
        </div>
    </fieldset>

    <fieldset>
        <legend>Department</legend>
        <div class="form-row">
            <label for="<%= ddlDepartmentChief.ClientID %>">Department chief</label>
            <asp:DropDownList ID="ddlDepartmentChief" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DepartmentChiefChanged" />
            <asp:RequiredFieldValidator ID="rfvDepartmentChief" runat="server" ControlToValidate="ddlDepartmentChief" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Department chief is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label>Department and code</label>
            <asp:TextBox ID="tbDepartment" runat="server" ReadOnly="true" />
            <asp:TextBox ID="tbDepartmentCode" runat="server" ReadOnly="true" />
        </div>
    </fieldset>

    <fieldset>
        <legend>Grant administration</legend>
        <div class="form-row">
            <label for="<%= cbSelfAdmin.ClientID %>">Own grant administrator</label>
            <asp:CheckBox ID="cbSelfAdmin" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= tbGrantAdmin.ClientID %>">Grant administrator</label>
            <asp:TextBox ID="tbGrantAdmin" runat="server" />
            <asp:CustomValidator ID="cvGrantAdmin" runat="server" OnServerValidate="ValidateGrantAdminRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="The grant administrator is required unless the user is their own." />
        </div>
        <div class="form-row">
            <label for="<%= tbGrantAdminEmail.ClientID %>">Grant administrator email</label>
            <asp:TextBox ID="tbGrantAdminEmail" runat="server" />
            <asp:CustomValidator ID="cvGrantAdminEmail" runat="server" OnServerValidate="ValidateGrantAdminEmailRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="The grant administrator's email is required unless the user is their own." />
        </div>
        <div class="form-row">
            <label for="<%= tbGrantAdminPhone.ClientID %>">Grant administrator phone</label>
            <asp:TextBox ID="tbGrantAdminPhone" runat="server" />
            <asp:CustomValidator ID="cvGrantAdminPhone" runat="server" OnServerValidate="ValidateGrantAdminPhoneRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="The grant administrator's phone is required unless the user is their own." />
        </div>
        <div class="form-row">
            <label for="<%= tbAdminAssistant.ClientID %>">Administrative assistant</label>
            <asp:TextBox ID="tbAdminAssistant" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= tbAdminAssistantEmail.ClientID %>">Assistant email</label>
            <asp:TextBox ID="tbAdminAssistantEmail" runat="server" />
        </div>
    </fieldset>

    <fieldset>
        <legend>Delegations</legend>
        <div class="columns">
            <asp:Panel ID="pnlPrincipalsColumn" runat="server" CssClass="column">
                <gm:DelegationPanel ID="dpDelegateFor" runat="server" UserType="Principal" LabelText="Add an applicant by login" />
            </asp:Panel>
            <asp:Panel ID="pnlDelegatesColumn" runat="server" CssClass="column">
                <gm:DelegationPanel ID="dpMyDelegates" runat="server" UserType="Delegate" LabelText="Add a delegate by login" />
            </asp:Panel>
        </div>
        <div class="form-row">
            <asp:CheckBox ID="cbDoNotNotify" runat="server" Text="Do not send delegation emails" />
        </div>
    </fieldset>

    <fieldset>
        <legend>Sign-in and roles</legend>
        <div class="form-row">
            <label for="<%= tbLogin.ClientID %>">Login</label>
            <asp:TextBox ID="tbLogin" runat="server" />
            <asp:RequiredFieldValidator ID="rfvLogin" runat="server" ControlToValidate="tbLogin" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Login is required." EnableClientScript="false" />
        </div>
        <div class="form-row">
            <label for="<%= ddlExternal.ClientID %>">Local account (own password)</label>
            <asp:DropDownList ID="ddlExternal" runat="server">
                <asp:ListItem Value="No" Text="No" />
                <asp:ListItem Value="Yes" Text="Yes" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= tbPassword.ClientID %>">Password</label>
            <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
            <asp:CustomValidator ID="cvPassword" runat="server" OnServerValidate="ValidatePasswordRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="A local account needs a password." />
        </div>
        <div class="form-row">
            <label>Roles</label>
            <asp:CheckBox ID="cbAdministrator" runat="server" Text="Administrator" />
            <asp:CheckBox ID="cbReviewer" runat="server" Text="Reviewer" />
            <asp:CheckBox ID="cbReviewerRequested" runat="server" Text="Reviewer requested" />
            <asp:CheckBox ID="cbApplicant" runat="server" Text="Applicant" />
        </div>
    </fieldset>

    <asp:Panel ID="pnlReviewerApplication" runat="server" CssClass="fieldset">
        <h3>Reviewer application</h3>
        <asp:HiddenField ID="hfInterestInReviewing" runat="server" />
        <div class="form-row">
            <label for="<%= ddlClinicalResearcher.ClientID %>">Clinical researcher</label>
            <asp:DropDownList ID="ddlClinicalResearcher" runat="server">
                <asp:ListItem Value="No" Text="No" />
                <asp:ListItem Value="Yes" Text="Yes" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= ddlBasicResearcher.ClientID %>">Basic researcher</label>
            <asp:DropDownList ID="ddlBasicResearcher" runat="server">
                <asp:ListItem Value="No" Text="No" />
                <asp:ListItem Value="Yes" Text="Yes" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= fuBiosketch.ClientID %>">Biosketch</label>
            <asp:HyperLink ID="hlBiosketch" runat="server" Visible="false" />
            <asp:FileUpload ID="fuBiosketch" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= tbReviewerReasons.ClientID %>">Reasons for reviewing</label>
            <asp:TextBox ID="tbReviewerReasons" runat="server" TextMode="MultiLine" Rows="4" Columns="60" />
        </div>
        <div class="form-row">
            <label for="<%= tbSundryFundNumber.ClientID %>">Sundry fund number</label>
            <asp:TextBox ID="tbSundryFundNumber" runat="server" />
        </div>
    </asp:Panel>

    <asp:Panel ID="pnlReviewerProfileAdmin" runat="server" CssClass="fieldset">
        <h3>Reviewer profile</h3>
        <div class="form-row">
            <label for="<%= tbDateApprovedAsReviewer.ClientID %>">Approved as reviewer (MM/dd/yyyy)</label>
            <asp:TextBox ID="tbDateApprovedAsReviewer" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= ddlReviewerRating.ClientID %>">Rating</label>
            <asp:DropDownList ID="ddlReviewerRating" runat="server">
                <asp:ListItem Value="" Text="" />
                <asp:ListItem Value="1" Text="1" />
                <asp:ListItem Value="2" Text="2" />
                <asp:ListItem Value="3" Text="3" />
                <asp:ListItem Value="4" Text="4" />
                <asp:ListItem Value="5" Text="5" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= cbReviewerCoChair.ClientID %>">Co-chair</label>
            <asp:CheckBox ID="cbReviewerCoChair" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= tbCommentsAboutReviewer.ClientID %>">Comments</label>
            <asp:TextBox ID="tbCommentsAboutReviewer" runat="server" TextMode="MultiLine" Rows="3" Columns="60" />
        </div>
        <div class="form-row">
            <label>May review</label>
            <span class="checks">
                <asp:CheckBox ID="cbReviewCarreras" runat="server" Text="Carreras" />
                <asp:CheckBox ID="cbReviewClaflin" runat="server" Text="Claflin" />
                <asp:CheckBox ID="cbReviewDeliberative" runat="server" Text="Deliberative" />
                <asp:CheckBox ID="cbReviewEllison" runat="server" Text="Ellison" />
                <asp:CheckBox ID="cbReviewFmd" runat="server" Text="FMD" />
                <asp:CheckBox ID="cbReviewGoodman" runat="server" Text="Goodman" />
                <asp:CheckBox ID="cbReviewMaoPsda" runat="server" Text="MAO-PSDA" />
                <asp:CheckBox ID="cbReviewMartin" runat="server" Text="Martin" />
                <asp:CheckBox ID="cbReviewPrirariaMit" runat="server" Text="MGH-MIT" />
                <asp:CheckBox ID="cbReviewPew" runat="server" Text="PEW" />
                <asp:CheckBox ID="cbReviewSacAbstracts" runat="server" Text="SAC Abstracts" />
                <asp:CheckBox ID="cbReviewScholars" runat="server" Text="Scholars" />
                <asp:CheckBox ID="cbReviewSmith" runat="server" Text="Smith" />
                <asp:CheckBox ID="cbReviewTosteson" runat="server" Text="Tosteson" />
            </span>
        </div>
    </asp:Panel>

    <p><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveUserHandler" /></p>

    <asp:Panel ID="pnlApplicationHistory" runat="server">
        <h3>Application history</h3>
        <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionItemDataBound">
            <HeaderTemplate><table class="grid"><tr><th>Application</th><th>Status</th></tr></HeaderTemplate>
            <ItemTemplate><tr><td><asp:HyperLink ID="hlApplication" runat="server" /></td><td><asp:Literal ID="ltrStatus" runat="server" /></td></tr></ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</asp:Content>
