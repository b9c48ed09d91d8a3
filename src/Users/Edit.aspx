<%@ Page Title="Edit user" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.Users.Edit" %>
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
            <label for="<%= tbDegrees.ClientID %>">Degrees</label>
            <asp:TextBox ID="tbDegrees" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= ddlAcademicRank.ClientID %>">Academic rank</label>
            <asp:DropDownList ID="ddlAcademicRank" runat="server" />
            <label for="<%= tbAcademicRank.ClientID %>" class="inline">if Other:</label>
            <asp:TextBox ID="tbAcademicRank" runat="server" />
        </div>
        <div class="form-row">
            <label for="<%= ddlGender.ClientID %>">Gender</label>
            <asp:DropDownList ID="ddlGender" runat="server">
                <asp:ListItem Value="" Text="" />
                <asp:ListItem Value="Male" Text="Male" />
                <asp:ListItem Value="Female" Text="Female" />
                <asp:ListItem Value="Other" Text="Other" />
                <asp:ListItem Value="I choose not to provide" Text="I choose not to provide" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= ddlRace.ClientID %>">Race</label>
            <asp:DropDownList ID="ddlRace" runat="server">
                <asp:ListItem Value="" Text="" />
                <asp:ListItem Value="American Indian/Alaskan Native/Hawaiian Native" Text="American Indian/Alaskan Native/Hawaiian Native" />
                <asp:ListItem Value="Asian or Pacific Islander" Text="Asian or Pacific Islander" />
                <asp:ListItem Value="Black/African" Text="Black/African" />
                <asp:ListItem Value="White" Text="White" />
                <asp:ListItem Value="Hispanic" Text="Hispanic" />
                <asp:ListItem Value="Other" Text="Other" />
                <asp:ListItem Value="I choose not to provide" Text="I choose not to provide" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= ddlEthnicity.ClientID %>">Ethnicity</label>
            <asp:DropDownList ID="ddlEthnicity" runat="server">
                <asp:ListItem Value="" Text="" />
                <asp:ListItem Value="Hispanic" Text="Hispanic" />
                <asp:ListItem Value="Non-Hispanic" Text="Non-Hispanic" />
                <asp:ListItem Value="Other" Text="Other" />
                <asp:ListItem Value="I choose not to provide" Text="I choose not to provide" />
            </asp:DropDownList>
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
        <legend>Organizational units</legend>
        <div class="form-row">
            <label for="<%= ddlDepartment.ClientID %>">Department</label>
            <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DepartmentChanged" />
        </div>
        <div class="form-row">
            <label>Department chief</label>
            <asp:TextBox ID="tbDepartmentChief" runat="server" ReadOnly="true" />
            <asp:TextBox ID="tbDepartmentChiefEmail" runat="server" ReadOnly="true" />
        </div>
        <div class="form-row">
            <label for="<%= ddlDivision.ClientID %>">Division</label>
            <asp:DropDownList ID="ddlDivision" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DivisionChanged" />
        </div>
        <div class="form-row">
            <label>Division chief</label>
            <asp:TextBox ID="tbDivisionChief" runat="server" ReadOnly="true" />
            <asp:TextBox ID="tbDivisionChiefEmail" runat="server" ReadOnly="true" />
        </div>
        <div class="form-row">
            <label>Thematic centers</label>
            <asp:CheckBoxList ID="cblThematicCenters" runat="server" RepeatLayout="Flow" />
            <asp:CustomValidator ID="cvThematicCenters" runat="server" OnServerValidate="ValidateThematicCenter" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Choose at least one thematic center." />
        </div>
        <div class="form-row">
            <label for="<%= ddlGrantOrganizationalUnit.ClientID %>">Unit for grants</label>
            <asp:DropDownList ID="ddlGrantOrganizationalUnit" runat="server" AutoPostBack="true" OnSelectedIndexChanged="GrantOrganizationalUnitChanged" />
        </div>
        <div class="form-row">
            <label>Unit chief and code</label>
            <asp:TextBox ID="tbGrantOrganizationalUnitChief" runat="server" ReadOnly="true" />
            <asp:TextBox ID="tbGrantOrganizationalUnitCode" runat="server" ReadOnly="true" />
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
            <label for="<%= ddlOutcomesResearcher.ClientID %>">Outcomes researcher</label>
            <asp:DropDownList ID="ddlOutcomesResearcher" runat="server">
                <asp:ListItem Value="No" Text="No" />
                <asp:ListItem Value="Yes" Text="Yes" />
            </asp:DropDownList>
        </div>
        <div class="form-row">
            <label for="<%= fuBiosketch.ClientID %>">Biosketch</label>
            <asp:HyperLink ID="hlBiosketch" runat="server" Visible="false" />
            <asp:FileUpload ID="fuBiosketch" runat="server" />
        </div>
        <%-- NIH study experience is kept by Users/EditMine only; this page neither shows nor saves it. --%>
        <asp:DropDownList ID="ddlNihStudyExperience" runat="server" Visible="false" />
        <asp:HyperLink ID="hlNihStudyExperienceList" runat="server" Visible="false" />
        <asp:FileUpload ID="fuNihStudyExperienceList" runat="server" Visible="false" />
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
                <asp:CheckBox ID="cbReviewPathways" runat="server" Text="ADA Pathways" />
                <asp:CheckBox ID="cbReviewCarreras" runat="server" Text="Carreras" />
                <asp:CheckBox ID="cbReviewClaflin" runat="server" Text="Claflin" />
                <asp:CheckBox ID="cbReviewDeliberative" runat="server" Text="Deliberative" />
                <asp:CheckBox ID="cbReviewEllison" runat="server" Text="Ellison" />
                <asp:CheckBox ID="cbReviewFmd" runat="server" Text="FMD" />
                <asp:CheckBox ID="cbReviewGoodman" runat="server" Text="Goodman" />
                <asp:CheckBox ID="cbReviewHood" runat="server" Text="Hood Foundation" />
                <asp:CheckBox ID="cbReviewLandenberger" runat="server" Text="Landenberger" />
                <asp:CheckBox ID="cbReviewMallinckrodt" runat="server" Text="Mallinckrodt" />
                <asp:CheckBox ID="cbReviewMaoPsda" runat="server" Text="MAO-PSDA" />
                <asp:CheckBox ID="cbReviewMartin" runat="server" Text="Martin" />
                <asp:CheckBox ID="cbReviewPrirariaMit" runat="server" Text="MGH-MIT" />
                <asp:CheckBox ID="cbReviewNih" runat="server" Text="NIH Early Indep" />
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
