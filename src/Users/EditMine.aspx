<%@ Page Title="My profile" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="EditMine.aspx.cs" Inherits="ZalmeTra.App.Users.EditMine" %>
<%@ Register Src="~/Controls/DelegationPanel.ascx" TagPrefix="gm" TagName="DelegationPanel" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/users.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>My profile</h2>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <p><asp:LinkButton ID="lbBecomeReviewer" runat="server" Visible="false" CausesValidation="false" OnClick="BecomeReviewerHandler" Text="Apply to become a reviewer" /></p>

    <asp:Panel ID="pnlProfile" runat="server">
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
                <label for="<%= ddlGender.ClientID %>">Gender</label>
                <asp:DropDownList ID="ddlGender" runat="server">
                    <asp:ListItem Value="" Text="" />
                    <asp:ListItem Value="Male" Text="Male" />
                    <asp:ListItem Value="Female" Text="Female" />
                    <asp:ListItem Value="Other" Text="Other" />
                    <asp:ListItem Value="I choose not to provide" Text="I choose not to provide" />
                </asp:DropDownList>
                <asp:RequiredFieldValidator ID="rfvGender" runat="server" ControlToValidate="ddlGender" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Gender is required." EnableClientScript="false" />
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
                <asp:RequiredFieldValidator ID="rfvRace" runat="server" ControlToValidate="ddlRace" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Race is required." EnableClientScript="false" />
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
                <asp:RequiredFieldValidator ID="rfvEthnicity" runat="server" ControlToValidate="ddlEthnicity" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Ethnicity is required." EnableClientScript="false" />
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
                <asp:RequiredFieldValidator ID="rfvDepartment" runat="server" ControlToValidate="ddlDepartment" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Department is required." EnableClientScript="false" />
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
                <asp:RequiredFieldValidator ID="rfvGrantOrganizationalUnit" runat="server" ControlToValidate="ddlGrantOrganizationalUnit" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="The unit for grants is required." EnableClientScript="false" />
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
                <label for="<%= cbSelfAdmin.ClientID %>">I am my own grant administrator</label>
                <asp:CheckBox ID="cbSelfAdmin" runat="server" />
            </div>
            <div class="form-row">
                <label for="<%= tbGrantAdmin.ClientID %>">Grant administrator</label>
                <asp:TextBox ID="tbGrantAdmin" runat="server" />
                <asp:CustomValidator ID="cvGrantAdmin" runat="server" OnServerValidate="ValidateGrantAdminRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Your grant administrator is required unless you are your own." />
            </div>
            <div class="form-row">
                <label for="<%= tbGrantAdminEmail.ClientID %>">Grant administrator email</label>
                <asp:TextBox ID="tbGrantAdminEmail" runat="server" />
                <asp:CustomValidator ID="cvGrantAdminEmail" runat="server" OnServerValidate="ValidateGrantAdminEmailRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Your grant administrator's email is required unless you are your own." />
            </div>
            <div class="form-row">
                <label for="<%= tbGrantAdminPhone.ClientID %>">Grant administrator phone</label>
                <asp:TextBox ID="tbGrantAdminPhone" runat="server" />
                <asp:CustomValidator ID="cvGrantAdminPhone" runat="server" OnServerValidate="ValidateGrantAdminPhoneRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Your grant administrator's phone is required unless you are your own." />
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
        </fieldset>

        <asp:Panel ID="pnlReviewerProfile" runat="server" Visible="false" CssClass="fieldset">
            <h3>Reviewer profile</h3>
            <div class="form-row">
                <label for="<%= tbSundryFundNumberProfile.ClientID %>">Sundry fund number</label>
                <asp:TextBox ID="tbSundryFundNumberProfile" runat="server" />
            </div>
        </asp:Panel>
    </asp:Panel>

    <asp:Panel ID="pnlReviewerApplication" runat="server" Visible="false" CssClass="fieldset">
        <h3>Application to become a reviewer</h3>
        <asp:HiddenField ID="hfInterestInReviewing" runat="server" />
        <asp:HiddenField ID="hfReviewerRequested" runat="server" />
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
            <asp:CustomValidator ID="cvBiosketch" runat="server" OnServerValidate="ValidateBiosketchRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Please upload your biosketch." />
        </div>
        <div class="form-row">
            <label for="<%= ddlNihStudyExperience.ClientID %>">NIH study section experience</label>
            <asp:DropDownList ID="ddlNihStudyExperience" runat="server">
                <asp:ListItem Value="" Text="" />
                <asp:ListItem Value="Yes" Text="Yes" />
                <asp:ListItem Value="No" Text="No" />
            </asp:DropDownList>
            <asp:CustomValidator ID="cvNihStudyExperience" runat="server" OnServerValidate="ValidateNihStudyExperienceRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Please say whether you have NIH study section experience." />
        </div>
        <div class="form-row">
            <label for="<%= fuNihStudyExperienceList.ClientID %>">NIH study sections (if Yes)</label>
            <asp:HyperLink ID="hlNihStudyExperienceList" runat="server" Visible="false" />
            <asp:FileUpload ID="fuNihStudyExperienceList" runat="server" />
            <asp:CustomValidator ID="cvNihStudyExperienceList" runat="server" OnServerValidate="ValidateNihStudyExperienceListRequired" Display="Dynamic" CssClass="error" Text="*" ErrorMessage="Please upload the list of your NIH study sections." />
        </div>
        <div class="form-row">
            <label for="<%= tbReviewerReasons.ClientID %>">Why would you like to review?</label>
            <asp:TextBox ID="tbReviewerReasons" runat="server" TextMode="MultiLine" Rows="4" Columns="60" />
        </div>
        <div class="form-row">
            <label for="<%= tbSundryFundNumber.ClientID %>">Sundry fund number</label>
            <asp:TextBox ID="tbSundryFundNumber" runat="server" />
        </div>
    </asp:Panel>

    <asp:Panel ID="pnlNotElibleToReview" runat="server" Visible="false" CssClass="alert alert-warning">
        Only professors, associate professors and assistant professors may apply to become reviewers.
    </asp:Panel>
    <asp:Panel ID="pnlBecomeReviewerConfirmation" runat="server" Visible="false" CssClass="alert alert-success">
        Thank you: your profile is saved and your application to become a reviewer has been sent to the administrators.
    </asp:Panel>

    <p><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="SaveUserHandler" /></p>
</asp:Content>
