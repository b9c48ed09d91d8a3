<%@ Page Title="Grant" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" ValidateRequest="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.Grants.Edit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/grants.js" data-root="<%= GetWebRoot() %>"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Grant</h2>
    <asp:PlaceHolder ID="phPreviewLauncher" runat="server" Visible="false">
        <div class="alert alert-success">The grant has been saved.
            <a class="preview-call-link" target="_blank" href="<%= GetWebRoot() %>/Default.aspx?grantId=<%= hfGrantId.Value %>&amp;preview=true">Preview the call</a></div>
    </asp:PlaceHolder>
    <asp:ValidationSummary ID="vsErrorMessage" runat="server" CssClass="alert alert-error" EnableClientScript="false" />
    <asp:HiddenField ID="hfGrantId" runat="server" />
    <asp:XmlDataSource ID="xdsHours" runat="server" XPath="h/i"><Data><h><i v="01"/><i v="02"/><i v="03"/><i v="04"/><i v="05"/><i v="06"/><i v="07"/><i v="08"/><i v="09"/><i v="10"/><i v="11"/><i v="12"/></h></Data></asp:XmlDataSource>
    <asp:XmlDataSource ID="xdsMinutes" runat="server" XPath="m/i"><Data><m>
        <i v="00"/><i v="01"/><i v="02"/><i v="03"/><i v="04"/><i v="05"/><i v="06"/><i v="07"/><i v="08"/><i v="09"/><i v="10"/><i v="11"/><i v="12"/><i v="13"/><i v="14"/><i v="15"/><i v="16"/><i v="17"/><i v="18"/><i v="19"/>
        <i v="20"/><i v="21"/><i v="22"/><i v="23"/><i v="24"/><i v="25"/><i v="26"/><i v="27"/><i v="28"/><i v="29"/><i v="30"/><i v="31"/><i v="32"/><i v="33"/><i v="34"/><i v="35"/><i v="36"/><i v="37"/><i v="38"/><i v="39"/>
        <i v="40"/><i v="41"/><i v="42"/><i v="43"/><i v="44"/><i v="45"/><i v="46"/><i v="47"/><i v="48"/><i v="49"/><i v="50"/><i v="51"/><i v="52"/><i v="53"/><i v="54"/><i v="55"/><i v="56"/><i v="57"/><i v="58"/><i v="59"/>
    </m></Data></asp:XmlDataSource>
    <div class="form-row">
        <label for="<%= tbName.ClientID %>">Name</label>
        <asp:TextBox ID="tbName" runat="server" Columns="60" />
    </div>
    <div class="form-row">
        <label for="<%= tbFriendlyUrl.ClientID %>">Friendly address</label>
        <%= GetWebRoot() %>/<asp:TextBox ID="tbFriendlyUrl" runat="server" Columns="30" />
        <asp:CustomValidator ID="cvFriendlyUrl" runat="server" ControlToValidate="tbFriendlyUrl" OnServerValidate="ValidateFriendlyUrl" Display="Dynamic" CssClass="error" ErrorMessage="Another grant already uses this friendly address." />
    </div>
    <div class="form-row">
        <label for="<%= ddlGrantType.ClientID %>">Grant type</label>
        <asp:DropDownList ID="ddlGrantType" runat="server" />
    </div>
    <div class="form-row">
        <label for="<%= ddlLive.ClientID %>">Live (open to applicants)</label>
        <asp:DropDownList ID="ddlLive" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= ddlAdminActive.ClientID %>">Active (listed for administrators)</label>
        <asp:DropDownList ID="ddlAdminActive" runat="server"><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= ddlSendNotifications.ClientID %>">Send notifications</label>
        <asp:DropDownList ID="ddlSendNotifications" runat="server"><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= ddlShowDates.ClientID %>">Show dates</label>
        <asp:DropDownList ID="ddlShowDates" runat="server"><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= ddlShowGrantType.ClientID %>">Show grant type</label>
        <asp:DropDownList ID="ddlShowGrantType" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= ddlShowGrantPercent.ClientID %>">Show grant percent</label>
        <asp:DropDownList ID="ddlShowGrantPercent" runat="server"><asp:ListItem>No</asp:ListItem><asp:ListItem>Yes</asp:ListItem></asp:DropDownList>
    </div>
    <h3>Dates and times</h3>
    <div class="form-row">
        <label for="<%= tbApplicationStartDate.ClientID %>">Applications open</label>
        <asp:TextBox ID="tbApplicationStartDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlApplicationStartHour" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlApplicationStartMinute" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlApplicationStartPeriod" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbApplicationEndDate.ClientID %>">Applications close</label>
        <asp:TextBox ID="tbApplicationEndDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlApplicationEndHour" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlApplicationEndMinute" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlApplicationEndPeriod" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbApplicationAcceptanceEndDate.ClientID %>">Acceptance ends</label>
        <asp:TextBox ID="tbApplicationAcceptanceEndDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlApplicationAcceptanceEndHour" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlApplicationAcceptanceEndMinute" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlApplicationAcceptanceEndPeriod" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbReviewMeetingDateOne.ClientID %>">Review meeting one</label>
        <asp:TextBox ID="tbReviewMeetingDateOne" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlReviewMeetingHourOne" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlReviewMeetingMinuteOne" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlReviewMeetingPeriodOne" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbReviewMeetingDateTwo.ClientID %>">Review meeting two</label>
        <asp:TextBox ID="tbReviewMeetingDateTwo" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlReviewMeetingHourTwo" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlReviewMeetingMinuteTwo" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlReviewMeetingPeriodTwo" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbReviewMeetingDateThree.ClientID %>">Review meeting three</label>
        <asp:TextBox ID="tbReviewMeetingDateThree" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlReviewMeetingHourThree" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlReviewMeetingMinuteThree" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlReviewMeetingPeriodThree" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbReviewMeetingDateFour.ClientID %>">Review meeting four</label>
        <asp:TextBox ID="tbReviewMeetingDateFour" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlReviewMeetingHourFour" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlReviewMeetingMinuteFour" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlReviewMeetingPeriodFour" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbReviewMeetingDateFive.ClientID %>">Review meeting five</label>
        <asp:TextBox ID="tbReviewMeetingDateFive" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlReviewMeetingHourFive" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlReviewMeetingMinuteFive" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlReviewMeetingPeriodFive" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="form-row">
        <label for="<%= tbApprovedByDate.ClientID %>">Approved by</label>
        <asp:TextBox ID="tbApprovedByDate" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
        <asp:DropDownList ID="ddlApprovedByHour" runat="server" DataSourceID="xdsHours" DataTextField="v" DataValueField="v" /> :
        <asp:DropDownList ID="ddlApprovedByMinute" runat="server" DataSourceID="xdsMinutes" DataTextField="v" DataValueField="v" />
        <asp:DropDownList ID="ddlApprovedByPeriod" runat="server"><asp:ListItem>AM</asp:ListItem><asp:ListItem>PM</asp:ListItem></asp:DropDownList>
    </div>
    <div class="expander" data-key="COMPLETE_MESSAGE">
        <asp:HiddenField ID="hfCompleteMessageDisplaySetting" runat="server" />
        <h3 class="expander-title"><asp:Label ID="lblApplicationPeriodCompleteMessage" runat="server" Text="Message once applications close (HTML)" /></h3>
        <asp:Panel ID="pnlCompleteMessage" runat="server" CssClass="expander-body">
            <asp:TextBox ID="tbApplicationPeriodCompleteMessage" runat="server" TextMode="MultiLine" Rows="10" Columns="90" />
        </asp:Panel>
    </div>
    <h3>Funding</h3>
    <div class="form-row">
        <label for="<%= tbTotalAnnualCosts.ClientID %>">Total annual costs</label>
        <asp:TextBox ID="tbTotalAnnualCosts" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbAnnualDirectCosts.ClientID %>">Annual direct costs</label>
        <asp:TextBox ID="tbAnnualDirectCosts" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbAnnualIndirectCosts.ClientID %>">Annual indirect costs</label>
        <asp:TextBox ID="tbAnnualIndirectCosts" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbTotalAwardAmount.ClientID %>">Total award amount</label>
        <asp:TextBox ID="tbTotalAwardAmount" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbTotalDirectCosts.ClientID %>">Total direct costs</label>
        <asp:TextBox ID="tbTotalDirectCosts" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbTotalIndirectCosts.ClientID %>">Total indirect costs</label>
        <asp:TextBox ID="tbTotalIndirectCosts" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbAwardDurationYears.ClientID %>">Award duration (years)</label>
        <asp:TextBox ID="tbAwardDurationYears" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbAwardStart.ClientID %>">Award start</label>
        <asp:TextBox ID="tbAwardStart" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
    </div>
    <div class="form-row">
        <label for="<%= tbAwardEnd.ClientID %>">Award end</label>
        <asp:TextBox ID="tbAwardEnd" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
    </div>
    <div class="form-row">
        <label for="<%= tbSponsorName.ClientID %>">Sponsor name</label>
        <asp:TextBox ID="tbSponsorName" runat="server" Columns="40" />
    </div>
    <div class="form-row">
        <label for="<%= tbSponsorEmail.ClientID %>">Sponsor e-mail</label>
        <asp:TextBox ID="tbSponsorEmail" runat="server" Columns="40" />
    </div>
    <div class="form-row">
        <label for="<%= tbSentStipendRequestToRm.ClientID %>">Stipend request sent to RM</label>
        <asp:TextBox ID="tbSentStipendRequestToRm" runat="server" Columns="10" placeholder="MM/DD/YYYY" />
    </div>
    <div class="form-row">
        <label for="<%= tbReviewStipendAmount.ClientID %>">Review stipend amount</label>
        <asp:TextBox ID="tbReviewStipendAmount" runat="server" Columns="12" />
    </div>
    <div class="form-row">
        <label for="<%= tbIdcPercent.ClientID %>">IDC percent</label>
        <asp:TextBox ID="tbIdcPercent" runat="server" Columns="12" />
    </div>
    <div class="expander" data-key="DESCRIPTION">
        <asp:HiddenField ID="hfDescriptionDisplaySetting" runat="server" />
        <h3 class="expander-title"><asp:Label ID="lblDescription" runat="server" Text="Description (HTML)" /></h3>
        <asp:Panel ID="pnlDescription" runat="server" CssClass="expander-body">
            <asp:TextBox ID="tbDescription" runat="server" TextMode="MultiLine" Rows="10" Columns="90" />
        </asp:Panel>
    </div>
    <div class="expander" data-key="CONFIRMATION_MESSAGE">
        <asp:HiddenField ID="hfConfirmationDisplaySetting" runat="server" />
        <h3 class="expander-title"><asp:Label ID="lblConfirmationMessage" runat="server" Text="Confirmation message (HTML)" /></h3>
        <asp:Panel ID="pnlConfirmationMessage" runat="server" CssClass="expander-body">
            <asp:TextBox ID="tbConfirmationMessage" runat="server" TextMode="MultiLine" Rows="10" Columns="90" />
        </asp:Panel>
    </div>
    <p class="hint">E-mail templates may use tags such as {GRANT_NAME}, {GRANT_SPONSOR_NAME}, {USER_FIRST_NAME}, {USER_LAST_NAME},
        {DEPARTMENT_NAME}, {MENTOR}, {AWARD_START_DATE}, {AWARD_END_DATE} and {TOTAL_AWARD_AMOUNT}.</p>
    <div class="expander" data-key="AWARD_EMAIL">
        <asp:HiddenField ID="hfAwardDisplaySetting" runat="server" />
        <h3 class="expander-title">Award e-mail</h3>
        <asp:Panel ID="pnlAwardEmail" runat="server" CssClass="expander-body">
            <div class="form-row">
                <asp:Label ID="lblAwardEmailSubject" runat="server" AssociatedControlID="tbAwardEmailSubject" Text="Subject" />
                <asp:TextBox ID="tbAwardEmailSubject" runat="server" Columns="80" />
            </div>
            <div class="form-row">
                <asp:Label ID="lblAwardEmailTemplate" runat="server" AssociatedControlID="tbAwardEmailTemplate" Text="Body (HTML)" />
                <asp:TextBox ID="tbAwardEmailTemplate" runat="server" TextMode="MultiLine" Rows="10" Columns="80" />
                <asp:HyperLink ID="hlPreviewAwardTemplate" runat="server" CssClass="template-preview" NavigateUrl="~/mvc/EmailTemplates/New" Text="Preview on a sample applicant" />
            </div>
            <p>Also send to:</p>
            <asp:CheckBox ID="cbAwardToDepartmentChief" runat="server" Text="Department chief" />
            <asp:CheckBox ID="cbAwardToFinanceAdmin" runat="server" Text="Finance administrator" />
            <asp:CheckBox ID="cbAwardToSponsor" runat="server" Text="Sponsor" />
            <asp:CheckBox ID="cbAwardToGrantAdmin" runat="server" Text="Grant administrator" />
            <asp:CheckBox ID="cbAwardToMentor" runat="server" Text="Mentor" />
            <asp:CheckBox ID="cbAwardToAdminAssistant" runat="server" Text="Administrative assistant" />
            <asp:CheckBox ID="cbAwardToThematicCenterDirector" runat="server" Text="Thematic center director" />
            <asp:CheckBox ID="cbAwardToUnitChief" runat="server" Text="Unit chief" />
        </asp:Panel>
    </div>
    <div class="expander" data-key="REGRETS_EMAIL">
        <asp:HiddenField ID="hfRegretsDisplaySetting" runat="server" />
        <h3 class="expander-title">Regrets e-mail</h3>
        <asp:Panel ID="pnlRegretsEmail" runat="server" CssClass="expander-body">
            <div class="form-row">
                <asp:Label ID="lblRegretsEmailSubject" runat="server" AssociatedControlID="tbRegretsEmailSubject" Text="Subject" />
                <asp:TextBox ID="tbRegretsEmailSubject" runat="server" Columns="80" />
            </div>
            <div class="form-row">
                <asp:Label ID="lblRegretsEmailTemplate" runat="server" AssociatedControlID="tbRegretsEmailTemplate" Text="Body (HTML)" />
                <asp:TextBox ID="tbRegretsEmailTemplate" runat="server" TextMode="MultiLine" Rows="10" Columns="80" />
                <asp:HyperLink ID="hlPreviewRegretsTemplate" runat="server" CssClass="template-preview" NavigateUrl="~/mvc/EmailTemplates/New" Text="Preview on a sample applicant" />
            </div>
            <p>Also send to:</p>
            <asp:CheckBox ID="cbRegretsToDepartmentChief" runat="server" Text="Department chief" />
            <asp:CheckBox ID="cbRegretsToFinanceAdmin" runat="server" Text="Finance administrator" />
            <asp:CheckBox ID="cbRegretsToSponsor" runat="server" Text="Sponsor" />
            <asp:CheckBox ID="cbRegretsToGrantAdmin" runat="server" Text="Grant administrator" />
            <asp:CheckBox ID="cbRegretsToMentor" runat="server" Text="Mentor" />
            <asp:CheckBox ID="cbRegretsToAdminAssistant" runat="server" Text="Administrative assistant" />
        </asp:Panel>
    </div>
    <div class="expander" data-key="CONFIDENTIAL_FILE_EMAIL">
        <asp:HiddenField ID="hfConfidentialUploadDisplaySetting" runat="server" />
        <h3 class="expander-title">Confidential upload e-mail</h3>
        <asp:Panel ID="pnlConfidentialUpload" runat="server" CssClass="expander-body">
            <div class="form-row">
                <asp:Label ID="lblConfidentialUploadEmailSubject" runat="server" AssociatedControlID="tbConfidentialUploadEmailSubject" Text="Subject" />
                <asp:TextBox ID="tbConfidentialUploadEmailSubject" runat="server" Columns="80" />
            </div>
            <div class="form-row">
                <asp:Label ID="lblConfidentialUploadEmailTemplate" runat="server" AssociatedControlID="tbConfidentialUploadEmailTemplate" Text="Body (HTML)" />
                <asp:TextBox ID="tbConfidentialUploadEmailTemplate" runat="server" TextMode="MultiLine" Rows="10" Columns="80" />
                <asp:HyperLink ID="hlPreviewConfidentialUploadTemplate" runat="server" CssClass="template-preview" NavigateUrl="~/mvc/EmailTemplates/New" Text="Preview on a sample applicant" />
            </div>

        </asp:Panel>
    </div>
    <p>
        <asp:Button ID="btnSavePreview" runat="server" Text="Save &amp; Preview" OnClick="SavePreviewGrantHandler" />
        <asp:Button ID="btnSaveEdit" runat="server" Text="Save" OnClick="SaveEditGrantHandler" />
        <asp:Button ID="btnSaveExit" runat="server" Text="Save &amp; Exit" OnClick="SaveExitGrantHandler" />
        <a href="<%= GetWebRoot() %>/Grants/List.aspx">Cancel</a>
    </p>
</asp:Content>
