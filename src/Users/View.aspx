<%@ Page Title="User" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="View.aspx.cs" Inherits="ZalmeTra.App.Users.View" %>
<%@ Register Src="~/Controls/DelegationPanel.ascx" TagPrefix="gm" TagName="DelegationPanel" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/users.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>User profile</h2>
    <p><asp:HyperLink ID="hlEdit" runat="server" Text="Edit this user" /></p>
    <asp:HiddenField ID="hfUserId" runat="server" />

    <fieldset>
        <legend>Profile</legend>
        <div class="form-row"><label>First name</label> <asp:Literal ID="ltrFirst" runat="server" /></div>
        <div class="form-row"><label>Last name</label> <asp:Literal ID="ltrLast" runat="server" /></div>
        <div class="form-row"><label>Email</label> <asp:Literal ID="ltrEmail" runat="server" /></div>
        <div class="form-row"><label>Degrees</label> <asp:Literal ID="ltrDegrees" runat="server" /></div>
        <div class="form-row"><label>Academic rank</label> <asp:Literal ID="ltrAcademicRank" runat="server" /></div>
        <div class="form-row"><label>Gender</label> <asp:Literal ID="ltrGender" runat="server" /></div>
        <div class="form-row"><label>Race</label> <asp:Literal ID="ltrRace" runat="server" /></div>
        <div class="form-row"><label>Ethnicity</label> <asp:Literal ID="ltrEthnicity" runat="server" /></div>
        <asp:Panel ID="pnlMentorFields" runat="server">
            <div class="form-row"><label>Mentor</label> <asp:Literal ID="ltrMentor" runat="server" /></div>
            <div class="form-row"><label>Mentor email</label> <asp:Literal ID="ltrMentorEmail" runat="server" /></div>
        </asp:Panel>
    </fieldset>

    <fieldset>
        <legend>Organizational units</legend>
        <div class="form-row"><label>Department</label> <asp:Literal ID="ltrDepartment" runat="server" /></div>
        <div class="form-row"><label>Department chief</label> <asp:Literal ID="ltrDepartmentChief" runat="server" /> <asp:Literal ID="ltrDepartmentChiefEmail" runat="server" /></div>
        <div class="form-row"><label>Division</label> <asp:Literal ID="ltrDivision" runat="server" /></div>
        <div class="form-row"><label>Division chief</label> <asp:Literal ID="ltrDivisionChief" runat="server" /> <asp:Literal ID="ltrDivisionChiefEmail" runat="server" /></div>
        <div class="form-row"><label>Thematic centers</label> <asp:CheckBoxList ID="cblThematicCenters" runat="server" RepeatLayout="Flow" Enabled="false" /></div>
        <div class="form-row"><label>Unit for grants</label> <asp:Literal ID="ltrGrantOrganizationalUnit" runat="server" /></div>
        <div class="form-row"><label>Unit chief and code</label> <asp:Literal ID="ltrGrantOrganizationalUnitChief" runat="server" /> <asp:Literal ID="ltrGrantOrganizationalUnitCode" runat="server" /></div>
    </fieldset>

    <fieldset>
        <legend>Grant administration</legend>
        <div class="form-row"><label>Own grant administrator</label> <asp:CheckBox ID="cbSelfAdmin" runat="server" Enabled="false" /></div>
        <div class="form-row"><label>Grant administrator</label> <asp:Literal ID="ltrGrantAdmin" runat="server" /></div>
        <div class="form-row"><label>Grant administrator email</label> <asp:Literal ID="ltrGrantAdminEmail" runat="server" /></div>
        <div class="form-row"><label>Grant administrator phone</label> <asp:Literal ID="ltrGrantAdminPhone" runat="server" /></div>
        <div class="form-row"><label>Administrative assistant</label> <asp:Literal ID="ltrAdminAssistant" runat="server" /></div>
        <div class="form-row"><label>Assistant email</label> <asp:Literal ID="ltrAdminAssistantEmail" runat="server" /></div>
    </fieldset>

    <fieldset>
        <legend>Delegations</legend>
        <div class="columns">
            <asp:Panel ID="pnlPrincipalsColumn" runat="server" CssClass="column">
                <gm:DelegationPanel ID="dpDelegateFor" runat="server" UserType="Principal" />
            </asp:Panel>
            <asp:Panel ID="pnlDelegatesColumn" runat="server" CssClass="column">
                <gm:DelegationPanel ID="dpMyDelegates" runat="server" UserType="Delegate" />
            </asp:Panel>
        </div>
    </fieldset>

    <fieldset>
        <legend>Sign-in and roles</legend>
        <div class="form-row"><label>Login</label> <asp:Literal ID="ltrLogin" runat="server" /></div>
        <div class="form-row"><label>Local account</label> <asp:Literal ID="ltrExternal" runat="server" /><asp:Literal ID="Literal3" runat="server" /></div>
        <div class="form-row">
            <label>Roles</label>
            <asp:CheckBox ID="cbAdministrator" runat="server" Text="Administrator" Enabled="false" />
            <asp:CheckBox ID="cbReviewer" runat="server" Text="Reviewer" Enabled="false" />
            <asp:CheckBox ID="cbReviewerRequested" runat="server" Text="Reviewer requested" Enabled="false" />
            <asp:CheckBox ID="cbApplicant" runat="server" Text="Applicant" Enabled="false" />
        </div>
    </fieldset>

    <asp:Panel ID="pnlReviewerApplication" runat="server" CssClass="fieldset">
        <h3>Reviewer application</h3>
        <asp:HiddenField ID="hfInterestInReviewing" runat="server" />
        <div class="form-row"><label>Clinical researcher</label> <asp:Literal ID="ltrClinicalResearcher" runat="server" /></div>
        <div class="form-row"><label>Basic researcher</label> <asp:Literal ID="ltrBasicResearcher" runat="server" /></div>
        <div class="form-row"><label>Outcomes researcher</label> <asp:Literal ID="ltrOutcomesResearcher" runat="server" /></div>
        <div class="form-row"><label>Biosketch</label> <asp:HyperLink ID="hlBiosketch" runat="server" Visible="false" /></div>
        <div class="form-row"><label>Reasons for reviewing</label> <asp:Literal ID="ltrReviewerReasons" runat="server" /></div>
        <div class="form-row"><label>Sundry fund number</label> <asp:Literal ID="ltrSundryFundNumber" runat="server" /></div>
    </asp:Panel>

    <asp:Panel ID="pnlReviewerProfileAdmin" runat="server" CssClass="fieldset">
        <h3>Reviewer profile</h3>
        <div class="form-row"><label>Approved as reviewer</label> <asp:Literal ID="ltrDateApprovedAsReviewer" runat="server" /></div>
        <div class="form-row"><label>Rating</label> <asp:Literal ID="ltrReviewerRating" runat="server" /></div>
        <div class="form-row"><label>Co-chair</label> <asp:CheckBox ID="cbReviewerCoChair" runat="server" Enabled="false" /></div>
        <div class="form-row"><label>Comments</label> <asp:Literal ID="ltrCommentsAboutReviewer" runat="server" /></div>
        <div class="form-row">
            <label>May review</label>
            <span class="checks">
                <asp:CheckBox ID="cbReviewPathways" runat="server" Text="ADA Pathways" Enabled="false" />
                <asp:CheckBox ID="cbReviewCarreras" runat="server" Text="Carreras" Enabled="false" />
                <asp:CheckBox ID="cbReviewClaflin" runat="server" Text="Claflin" Enabled="false" />
                <asp:CheckBox ID="cbReviewDeliberative" runat="server" Text="Deliberative" Enabled="false" />
                <asp:CheckBox ID="cbReviewEllison" runat="server" Text="Ellison" Enabled="false" />
                <asp:CheckBox ID="cbReviewFmd" runat="server" Text="FMD" Enabled="false" />
                <asp:CheckBox ID="cbReviewGoodman" runat="server" Text="Goodman" Enabled="false" />
                <asp:CheckBox ID="cbReviewHood" runat="server" Text="Hood Foundation" Enabled="false" />
                <asp:CheckBox ID="cbReviewLandenberger" runat="server" Text="Landenberger" Enabled="false" />
                <asp:CheckBox ID="cbReviewMallinckrodt" runat="server" Text="Mallinckrodt" Enabled="false" />
                <asp:CheckBox ID="cbReviewMaoPsda" runat="server" Text="MAO-PSDA" Enabled="false" />
                <asp:CheckBox ID="cbReviewMartin" runat="server" Text="Martin" Enabled="false" />
                <asp:CheckBox ID="cbReviewMghMit" runat="server" Text="MGH-MIT" Enabled="false" />
                <asp:CheckBox ID="cbReviewNih" runat="server" Text="NIH Early Indep" Enabled="false" />
                <asp:CheckBox ID="cbReviewPew" runat="server" Text="PEW" Enabled="false" />
                <asp:CheckBox ID="cbReviewSacAbstracts" runat="server" Text="SAC Abstracts" Enabled="false" />
                <asp:CheckBox ID="cbReviewScholars" runat="server" Text="Scholars" Enabled="false" />
                <asp:CheckBox ID="cbReviewSmith" runat="server" Text="Smith" Enabled="false" />
                <asp:CheckBox ID="cbReviewTosteson" runat="server" Text="Tosteson" Enabled="false" />
            </span>
        </div>
    </asp:Panel>

    <asp:Panel ID="pnlApplicationHistory" runat="server">
        <h3>Application history</h3>
        <asp:Repeater ID="rptSubmissions" runat="server" OnItemDataBound="SubmissionItemDataBound">
            <HeaderTemplate><table class="grid"><tr><th>Application</th><th>Status</th><th></th></tr></HeaderTemplate>
            <ItemTemplate>
                <tr>
                    <td><asp:Literal ID="ltrApplication" runat="server" /></td>
                    <td><asp:Literal ID="ltrStatus" runat="server" /></td>
                    <td><asp:HyperLink ID="hlView" runat="server" /> <asp:HyperLink ID="hlSave" runat="server" /></td>
                </tr>
            </ItemTemplate>
            <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</asp:Content>
