/*
 * Lets an administrator create or edit a grant through a web form, and remembers, per user and per
 * grant, which expandable sections of that form were open. The grant id comes from the query
 * string in OnPreInit, or from a hidden field after a new grant's first save, and it decides
 * whether SaveGrant updates an existing Grant or inserts a new one along with an Application form.
 * On the first request the grant type list is filled and the grant's values are copied into the
 * controls. On postback, each of the three save buttons validates, saves the grant and then saves
 * the display settings, which needs the id that SaveGrant produces. Every request ends in
 * OnPreRender, which reads the display settings back into hidden fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using NHibernate;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;

namespace ZalmeTra.App.Grants
{
  [AspAuthorize(UserRole.Administrator)]
  public partial class Edit : GmPage
  {
    /// <summary>
    /// The value is set in three places: from the query string in OnPreInit, from hfGrantId on a
    /// postback that has no query-string id, and from the saved entity at the end of SaveGrant.
    /// Both saving methods and LoadDisplaySettings read it afterwards.
    /// </summary>
    private int? grantId; // null for add, Int32 for update

    // Controls from the .aspx file
    protected HiddenField hfGrantId;
    /// <summary>
    /// Collects the messages of failed validators, such as cvFriendlyUrl, when Page.IsValid is
    /// false.
    /// </summary>
    protected ValidationSummary vsErrorMessage;
    protected TextBox tbName;
    protected TextBox tbFriendlyUrl;
    protected CustomValidator cvFriendlyUrl;
    /// <summary>
    /// Each date/time value is entered as four controls: a date text box in MM/dd/yyyy form plus
    /// hour, minute and AM/PM dropdowns. PopulateDateTimeControls splits a DateTime into these four
    /// controls, and ParseDateTimeControls joins them back together.
    /// </summary>
    protected TextBox tbApplicationStartDate;
    protected DropDownList ddlApplicationStartHour;
    protected DropDownList ddlApplicationStartMinute;
    protected DropDownList ddlApplicationStartPeriod;
    protected TextBox tbApplicationEndDate;
    protected DropDownList ddlApplicationEndHour;
    protected DropDownList ddlApplicationEndMinute;
    protected DropDownList ddlApplicationEndPeriod;
    protected TextBox tbApplicationAcceptanceEndDate;
    protected DropDownList ddlApplicationAcceptanceEndHour;
    protected DropDownList ddlApplicationAcceptanceEndMinute;
    protected DropDownList ddlApplicationAcceptanceEndPeriod;
    /// <summary>
    /// Each collapsible section has a label, a hidden field holding "expanded" or "collapsed", a
    /// panel and an input. The hidden field is filled in OnPreRender and posted back, so
    /// SaveDisplaySettings can store whatever state the section is in when the page is submitted.
    /// </summary>
    protected Label lblApplicationPeriodCompleteMessage;
    protected HiddenField hfCompleteMessageDisplaySetting;
    protected Panel pnlCompleteMessage;
    protected TextBox tbApplicationPeriodCompleteMessage;
    /// <summary>
    /// There are five review meeting slots, named One to Five, and each one uses the same
    /// four-control date/time pattern.
    /// </summary>
    protected TextBox tbReviewMeetingDateOne;
    protected DropDownList ddlReviewMeetingHourOne;
    protected DropDownList ddlReviewMeetingMinuteOne;
    protected DropDownList ddlReviewMeetingPeriodOne;
    protected TextBox tbReviewMeetingDateTwo;
    protected DropDownList ddlReviewMeetingHourTwo;
    protected DropDownList ddlReviewMeetingMinuteTwo;
    protected DropDownList ddlReviewMeetingPeriodTwo;
    protected TextBox tbReviewMeetingDateThree;
    protected DropDownList ddlReviewMeetingHourThree;
    protected DropDownList ddlReviewMeetingMinuteThree;
    protected DropDownList ddlReviewMeetingPeriodThree;
    protected TextBox tbReviewMeetingDateFour;
    protected DropDownList ddlReviewMeetingHourFour;
    protected DropDownList ddlReviewMeetingMinuteFour;
    protected DropDownList ddlReviewMeetingPeriodFour;
    protected TextBox tbReviewMeetingDateFive;
    protected DropDownList ddlReviewMeetingHourFive;
    protected DropDownList ddlReviewMeetingMinuteFive;
    protected DropDownList ddlReviewMeetingPeriodFive;
    protected TextBox tbApprovedByDate;
    protected DropDownList ddlApprovedByHour;
    protected DropDownList ddlApprovedByMinute;
    protected DropDownList ddlApprovedByPeriod;
    /// <summary>
    /// ddlLive, ddlAdminActive and ddlSendNotifications pass their selected value straight through
    /// as a string. The three Show dropdowns are mapped to booleans through the literal values
    /// "Yes" and "No".
    /// </summary>
    protected DropDownList ddlLive;
    protected DropDownList ddlAdminActive;
    protected DropDownList ddlSendNotifications;
    protected DropDownList ddlShowDates;
    protected DropDownList ddlShowGrantType;
    protected DropDownList ddlShowGrantPercent;
    /// <summary>
    /// These amount text boxes are parsed into nullable decimals when saving and filled with
    /// ToString() when loading. Because of that, the text an admin typed is shown again in the
    /// current culture's default number format.
    /// </summary>
    protected TextBox tbTotalAnnualCosts;
    protected TextBox tbAnnualDirectCosts;
    protected TextBox tbAnnualIndirectCosts;
    protected TextBox tbTotalAwardAmount;
    protected TextBox tbTotalDirectCosts;
    protected TextBox tbTotalIndirectCosts;
    protected TextBox tbAwardDurationYears;
    protected TextBox tbAwardStart;
    protected TextBox tbAwardEnd;
    protected TextBox tbSponsorName;
    protected TextBox tbSponsorEmail;
    protected TextBox tbSentStipendRequestToRm;
    protected TextBox tbReviewStipendAmount;
    protected TextBox tbIdcPercent;
    protected DropDownList ddlGrantType;
    protected Label lblDescription;
    protected HiddenField hfDescriptionDisplaySetting;
    protected Panel pnlDescription;
    protected TextBox tbDescription;
    protected Label lblConfirmationMessage;
    protected HiddenField hfConfirmationDisplaySetting;
    protected Panel pnlConfirmationMessage;
    protected TextBox tbConfirmationMessage;
    protected HiddenField hfAwardDisplaySetting;
    protected Panel pnlAwardEmail;
    protected Label lblAwardEmailSubject;
    protected TextBox tbAwardEmailSubject;
    protected Label lblAwardEmailTemplate;
    /// <summary>
    /// On load, each preview link is pointed at the same route, "~/mvc/EmailTemplates/New". This
    /// happens only when an existing grant was found.
    /// </summary>
    protected HyperLink hlPreviewAwardTemplate;
    protected TextBox tbAwardEmailTemplate;
    protected CheckBox cbAwardToDepartmentChief;
    protected CheckBox cbAwardToFinanceAdmin;
    protected CheckBox cbAwardToSponsor;
    protected CheckBox cbAwardToGrantAdmin;
    protected CheckBox cbAwardToMentor;
    protected CheckBox cbAwardToAdminAssistant;
    protected CheckBox cbAwardToThematicCenterDirector;
    protected CheckBox cbAwardToUnitChief;
    protected HiddenField hfRegretsDisplaySetting;
    protected Panel pnlRegretsEmail;
    protected Label lblRegretsEmailSubject;
    protected TextBox tbRegretsEmailSubject;
    protected Label lblRegretsEmailTemplate;
    protected HyperLink hlPreviewRegretsTemplate;
    protected TextBox tbRegretsEmailTemplate;
    protected CheckBox cbRegretsToDepartmentChief;
    protected CheckBox cbRegretsToFinanceAdmin;
    protected CheckBox cbRegretsToSponsor;
    protected CheckBox cbRegretsToGrantAdmin;
    protected CheckBox cbRegretsToMentor;
    protected CheckBox cbRegretsToAdminAssistant;
    protected HiddenField hfConfidentialUploadDisplaySetting;
    protected Panel pnlConfidentialUpload;
    protected Label lblConfidentialUploadEmailSubject;
    protected TextBox tbConfidentialUploadEmailSubject;
    protected Label lblConfidentialUploadEmailTemplate;
    protected HyperLink hlPreviewConfidentialUploadTemplate;
    protected TextBox tbConfidentialUploadEmailTemplate;
    /// <summary>
    /// The three buttons all save the same way. They differ only in what happens afterwards: show
    /// the preview launcher, stay on the page, or redirect to the list.
    /// </summary>
    protected Button btnSavePreview;
    protected Button btnSaveEdit;
    protected Button btnSaveExit;
    /// <summary>
    /// Shown only after Save &amp; Preview. The other save paths hide it or leave the page.
    /// </summary>
    protected PlaceHolder phPreviewLauncher;

    protected override void OnPreInit(EventArgs e)
    {
      base.OnPreInit(e);

      // A missing or empty grantId leaves the field null, which means add mode. Any other value is
      // passed to Convert.ToInt32, which throws FormatException for text that is not an integer.
      if (!String.IsNullOrEmpty(Request.QueryString["grantId"]))
      {
        grantId = Convert.ToInt32(Request.QueryString["grantId"]);
      }
    }

    #region Event Handlers

    /// <summary>
    /// Lookup lists and grant values are loaded only on the first request. On postbacks the
    /// controls keep what the user posted, so reloading would overwrite the edits before the save
    /// handlers read them.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      // After the first save of a new grant, its id comes back in hfGrantId, so later saves update it.
      if (Page.IsPostBack && grantId == null) grantId = hfGrantId.Value.ToNullableInt();
      // The grant type items have to be added before LoadGrant sets ddlGrantType.SelectedValue,
      // because a ListControl throws when the selected value is not among its items.
      if (!Page.IsPostBack)
      {
        PopulateLookupLists();
        LoadGrant();
      }
    }

    /// <summary>
    /// This runs after the click handlers, so the hidden fields show the settings that were just
    /// saved. Running it on every request also puts state back into those fields after validation
    /// fails.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      LoadDisplaySettings();
    }

    /// <summary>
    /// Save the grant, display settings, and show the preview launcher on the page
    /// </summary>
    protected void SavePreviewGrantHandler(object sender, EventArgs e)
    {
      // Page.IsValid includes the server-side check in ValidateFriendlyUrl. When any validator
      // fails, nothing is written and the page re-renders with the summary.
      if (Page.IsValid)
      {
        // SaveGrant has to run before SaveDisplaySettings. For a new grant, only SaveGrant sets
        // grantId, and the settings rows must reference that grant.
        SaveGrant();
        SaveDisplaySettings();
        phPreviewLauncher.Visible = true;
      }
    }

    /// <summary>
    /// Save the grant, display settings, and remain on the page
    /// </summary>
    protected void SaveEditGrantHandler(object sender, EventArgs e)
    {
      if (Page.IsValid)
      {
        SaveGrant();
        SaveDisplaySettings();
        // Visible on a PlaceHolder is kept in view state, so it is reset here explicitly.
        // Otherwise a launcher revealed by an earlier Save & Preview would stay on the page.
        phPreviewLauncher.Visible = false;
      }
    }

    /// <summary>
    /// Save the grant, display settings, and return to the main grant list page
    /// </summary>
    protected void SaveExitGrantHandler(object sender, EventArgs e)
    {
      if (Page.IsValid)
      {
        SaveGrant();
        SaveDisplaySettings();
        // Response.Redirect(string) ends the current response, so OnPreRender and
        // LoadDisplaySettings do not run on this path.
        Response.Redirect("~/Grants/List.aspx");
      }
    }

    /// <summary>
    /// The check passes only when no other grant already stores the same scrubbed friendly URL. The
    /// text is scrubbed before comparing because SaveGrant stores the scrubbed form. For example,
    /// "Pilot Grant 2" is compared as "Pilot-Grant-2".
    /// </summary>
    protected void ValidateFriendlyUrl(object source, ServerValidateEventArgs args)
    {
      ICriteria criteria = DbSession.CreateCriteria<Grant>()
        .Add(Restrictions.Eq("FriendlyUrl", ScrubUrl(tbFriendlyUrl.Text)));
      // When editing, the grant's own row is excluded, so saving a grant without changing its URL
      // does not count as a duplicate.
      if (grantId != null)
        criteria.Add(Restrictions.Not(Restrictions.Eq("Id", grantId)));
      List<Grant> grants = criteria.List<Grant>().ToList();

      args.IsValid = (grants.Count == 0);
    }

    /// <summary>
    /// Only spaces are changed, each to a hyphen. Case and every other character pass through
    /// unchanged, so "A B" and "a-b" are different URLs.
    /// </summary>
    private string ScrubUrl(string rawUrl)
    {
      return rawUrl.Replace(" ", "-");
    }

    #endregion Event Handlers

    #region Load/Save/Delete

    /// <summary>
    /// This copies every stored grant field into its control. When there is no id, or the id
    /// matches no grant, all controls keep their markup defaults and the form behaves as an empty
    /// add form.
    /// </summary>
    private void LoadGrant()
    {
      if (grantId != null)
      {
        using (DbSession.BeginTransaction())
        {
          Grant grant = DbSession.Get<Grant>(grantId);

          if (grant != null)
          {
            // Writing the id into the hidden field here means postbacks carry it, even though
            // OnLoad prefers the query-string id when one is present.
            hfGrantId.Value = grant.Id.ToString();
            tbName.Text = grant.Name;
            tbFriendlyUrl.Text = grant.FriendlyUrl;
            tbApplicationPeriodCompleteMessage.Text = grant.ApplicationPeriodCompleteMessage;
            // Setting SelectedValue throws if the stored string is not one of the dropdown's
            // items. These three fields therefore depend on stored values matching the markup
            // exactly.
            ddlLive.SelectedValue = grant.Live;
            ddlAdminActive.SelectedValue = grant.AdminActive;
            ddlSendNotifications.SelectedValue = grant.SendNotifications;
            ddlShowDates.SelectedValue = grant.ShowDates ? "Yes" : "No";
            ddlShowGrantType.SelectedValue = grant.ShowGrantType ? "Yes" : "No";
            ddlShowGrantPercent.SelectedValue = grant.ShowGrantPercent ? "Yes" : "No";
            // A null nullable number becomes an empty string through ToString(), so an unset
            // amount shows as a blank box rather than 0.
            tbTotalAnnualCosts.Text = grant.TotalAnnualCosts.ToString();
            tbAnnualDirectCosts.Text = grant.AnnualDirectCosts.ToString();
            tbAnnualIndirectCosts.Text = grant.AnnualIndirectCosts.ToString();
            tbTotalAwardAmount.Text = grant.TotalAwardAmount.ToString();
            tbTotalDirectCosts.Text = grant.TotalDirectCosts.ToString();
            tbTotalIndirectCosts.Text = grant.TotalIndirectCosts.ToString();
            tbAwardDurationYears.Text = grant.AwardDurationYears.ToString();
            // Dates are written as MM/dd/yyyy and an unset date shows as an empty box. For
            // example, 2 March gives "03/02/" followed by the year.
            tbAwardStart.Text = grant.AwardStart == null ? string.Empty : grant.AwardStart.Value.ToString("MM/dd/yyyy");
            tbAwardEnd.Text = grant.AwardEnd == null ? string.Empty : grant.AwardEnd.Value.ToString("MM/dd/yyyy");
            tbSponsorName.Text = grant.SponsorName;
            tbSponsorEmail.Text = grant.SponsorEmail;
            tbSentStipendRequestToRm.Text = grant.SentStipendRequestToRm == null ? string.Empty : grant.SentStipendRequestToRm.Value.ToString("MM/dd/yyyy");
            tbReviewStipendAmount.Text = grant.ReviewStipendAmount.ToString();
            tbIdcPercent.Text = grant.IdcPercent.ToString();
            // When the grant has no type, the empty first item stays selected. SaveGrant turns
            // that item back into a null GrantType.
            if (grant.GrantType != null)
              ddlGrantType.SelectedValue = grant.GrantType.Id.ToString();
            tbDescription.Text = grant.Description;
            // The seven date/time groups are handled separately, because each one spreads over
            // four controls.
            PopulateDateTimeControls(grant);
            tbConfirmationMessage.Text = grant.ConfirmationMessage;
            tbAwardEmailSubject.Text = grant.AwardEmailSubject;
            tbAwardEmailTemplate.Text = grant.AwardEmailTemplate;
            cbAwardToDepartmentChief.Checked = grant.AwardToDepartmentChief;
            cbAwardToFinanceAdmin.Checked = grant.AwardToFinanceAdmin;
            cbAwardToSponsor.Checked = grant.AwardToSponsor;
            cbAwardToGrantAdmin.Checked = grant.AwardToGrantAdmin;
            cbAwardToMentor.Checked = grant.AwardToMentor;
            cbAwardToAdminAssistant.Checked = grant.AwardToAdminAssistant;
            cbAwardToThematicCenterDirector.Checked = grant.AwardToThematicCenterDirector;
            cbAwardToUnitChief.Checked = grant.AwardToUnitChief;
            tbRegretsEmailSubject.Text = grant.RegretsEmailSubject;
            tbRegretsEmailTemplate.Text = grant.RegretsEmailTemplate;
            cbRegretsToDepartmentChief.Checked = grant.RegretsToDepartmentChief;
            cbRegretsToFinanceAdmin.Checked = grant.RegretsToFinanceAdmin;
            cbRegretsToSponsor.Checked = grant.RegretsToSponsor;
            cbRegretsToGrantAdmin.Checked = grant.RegretsToGrantAdmin;
            cbRegretsToMentor.Checked = grant.RegretsToMentor;
            cbRegretsToAdminAssistant.Checked = grant.RegretsToAdminAssistant;
            tbConfidentialUploadEmailSubject.Text = grant.ConfidentialUploadEmailSubject;
            tbConfidentialUploadEmailTemplate.Text = grant.ConfidentialUploadEmailTemplate;
            hlPreviewAwardTemplate.NavigateUrl = "~/mvc/EmailTemplates/New";
            hlPreviewRegretsTemplate.NavigateUrl = "~/mvc/EmailTemplates/New";
            hlPreviewConfidentialUploadTemplate.NavigateUrl = "~/mvc/EmailTemplates/New";
          }
        }
      }
    }

    /// <summary>
    /// The work happens in one transaction. Either the existing grant is loaded, or a new one is
    /// created along with its Application form, and then every control is copied onto the grant
    /// before commit. Afterwards grantId and hfGrantId hold the saved id, so the next postback on
    /// this page updates this grant instead of inserting another.
    /// </summary>
    private void SaveGrant()
    {
      using (ITransaction transaction = DbSession.BeginTransaction())
      {
        Grant grant = null;
        Form applicationForm = null;

        if (grantId != null) // UPDATE
        {
          grant = DbSession.Get<Grant>(grantId);
        }
        else // ADD
        {
          // A new grant always gets exactly one Form of type "Application", whose
          // LastFormScopeUniqueId counter starts at 0. Creating it only in the add branch keeps
          // updates from adding extra forms.
          grant = new Grant();

          applicationForm = new Form();
          applicationForm.Grant = grant;
          applicationForm.FormType = "Application";
          applicationForm.LastFormScopeUniqueId = 0;
        }

        grant.Name = tbName.Text;
        // The URL is stored already scrubbed, which is the same form ValidateFriendlyUrl checks
        // against.
        grant.FriendlyUrl = ScrubUrl(tbFriendlyUrl.Text);
        grant.ApplicationPeriodCompleteMessage = tbApplicationPeriodCompleteMessage.Text;
        grant.Live = ddlLive.SelectedValue;
        grant.AdminActive = ddlAdminActive.SelectedValue;
        grant.SendNotifications = ddlSendNotifications.SelectedValue;
        grant.ShowDates = (ddlShowDates.SelectedValue == "Yes");
        grant.ShowGrantType = (ddlShowGrantType.SelectedValue == "Yes");
        grant.ShowGrantPercent = (ddlShowGrantPercent.SelectedValue == "Yes");
        // The ToNullable helpers come from ZalmeTra.App.Helpers, and their results go straight
        // into the nullable grant properties.
        grant.TotalAnnualCosts = tbTotalAnnualCosts.Text.ToNullableDecimal();
        grant.AnnualDirectCosts = tbAnnualDirectCosts.Text.ToNullableDecimal();
        grant.AnnualIndirectCosts = tbAnnualIndirectCosts.Text.ToNullableDecimal();
        grant.TotalAwardAmount = tbTotalAwardAmount.Text.ToNullableDecimal();
        grant.TotalDirectCosts = tbTotalDirectCosts.Text.ToNullableDecimal();
        grant.TotalIndirectCosts = tbTotalIndirectCosts.Text.ToNullableDecimal();
        grant.AwardDurationYears = tbAwardDurationYears.Text.ToNullableInt();
        grant.AwardStart = tbAwardStart.Text.ToNullableDateTime();
        grant.AwardEnd = tbAwardEnd.Text.ToNullableDateTime();
        grant.SponsorName = tbSponsorName.Text;
        grant.SponsorEmail = tbSponsorEmail.Text;
        grant.SentStipendRequestToRm = tbSentStipendRequestToRm.Text.ToNullableDateTime();
        grant.ReviewStipendAmount = tbReviewStipendAmount.Text.ToNullableDecimal();
        grant.IdcPercent = tbIdcPercent.Text.ToNullableInt();
        // The empty first item added in PopulateLookupLists has an empty value, so choosing it
        // clears the grant type. Session.Load gives a reference by id without needing a separate
        // query for the GrantType row.
        if (ddlGrantType.SelectedValue.IsNotNullOrEmpty())
          grant.GrantType = DbSession.Load<GrantType>(ddlGrantType.SelectedValue.ToInt());
        else
          grant.GrantType = null;
        grant.Description = tbDescription.Text;
        grant.ConfirmationMessage = tbConfirmationMessage.Text;
        grant.AwardEmailSubject = tbAwardEmailSubject.Text;
        grant.AwardEmailTemplate = tbAwardEmailTemplate.Text;
        grant.AwardToDepartmentChief = cbAwardToDepartmentChief.Checked;
        grant.AwardToFinanceAdmin = cbAwardToFinanceAdmin.Checked;
        grant.AwardToSponsor = cbAwardToSponsor.Checked;
        grant.AwardToGrantAdmin = cbAwardToGrantAdmin.Checked;
        grant.AwardToMentor = cbAwardToMentor.Checked;
        grant.AwardToAdminAssistant = cbAwardToAdminAssistant.Checked;
        grant.AwardToThematicCenterDirector = cbAwardToThematicCenterDirector.Checked;
        grant.AwardToUnitChief = cbAwardToUnitChief.Checked;
        grant.RegretsEmailSubject = tbRegretsEmailSubject.Text;
        grant.RegretsEmailTemplate = tbRegretsEmailTemplate.Text;
        grant.RegretsToDepartmentChief = cbRegretsToDepartmentChief.Checked;
        grant.RegretsToFinanceAdmin = cbRegretsToFinanceAdmin.Checked;
        grant.RegretsToSponsor = cbRegretsToSponsor.Checked;
        grant.RegretsToGrantAdmin = cbRegretsToGrantAdmin.Checked;
        grant.RegretsToMentor = cbRegretsToMentor.Checked;
        grant.RegretsToAdminAssistant = cbRegretsToAdminAssistant.Checked;
        grant.ConfidentialUploadEmailSubject = tbConfidentialUploadEmailSubject.Text;
        grant.ConfidentialUploadEmailTemplate = tbConfidentialUploadEmailTemplate.Text;
        // The seven combined date/time properties are set after the plain fields and before the
        // grant is saved.
        ParseDateTimeControls(grant);

        // Save the grant first so it has a valid ID for the form
        DbSession.Save(grant);

        // applicationForm is non-null only in the add branch, so the form is saved only for a new
        // grant, and only after the grant it points to.
        if(applicationForm != null)
        {
          // Save the local application form here if we created it
          DbSession.Save(applicationForm);
        }

        transaction.Commit();

        // For the preview link below
        grantId = grant.Id;
        hfGrantId.Value = grant.Id.ToString();
      }
    }

    /// <summary>
    /// Loads display settings from the DisplaySetting table, scoped by Grant. This determines if the
    /// appropriate expander is collapsed or expanded by setting a hidden field to either 'expanded' or 'collapsed'
    /// </summary>
    private void LoadDisplaySettings()
    {
      // Get all display settings for this this grant
      List<DisplaySetting> settings = DbSession.CreateCriteria<DisplaySetting>()
        .Add(Restrictions.Eq("User.Id", CurrentUser.Id))
        .Add(Restrictions.Eq("Grant.Id", grantId))
        .List<DisplaySetting>().ToList();

      // Load current setting for Complete Message
      DisplaySetting complete = settings.SingleOrDefault(ds => ds.Key == "COMPLETE_MESSAGE");
      // When no row exists yet, or the stored value is "collapsed", the section starts collapsed.
      // Only a stored value other than "collapsed" opens it. SingleOrDefault throws if a user has
      // more than one row with the same key for a grant.
      if (complete == null || complete.Value == "collapsed")
      {
        hfCompleteMessageDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfCompleteMessageDisplaySetting.Value = "expanded";
      }

      // Load current setting for Description
      DisplaySetting description = settings.SingleOrDefault(ds => ds.Key == "DESCRIPTION");
      // The same rule applies to the Description section: it is collapsed unless a stored row says
      // otherwise.
      if (description == null || description.Value == "collapsed")
      {
        hfDescriptionDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfDescriptionDisplaySetting.Value = "expanded";
      }

      // Load current setting for Confirmation Message
      DisplaySetting confirmation = settings.SingleOrDefault(ds => ds.Key == "CONFIRMATION_MESSAGE");
      // The same rule applies to the Confirmation Message section.
      if (confirmation == null || confirmation.Value == "collapsed")
      {
        hfConfirmationDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfConfirmationDisplaySetting.Value = "expanded";
      }

      // Load current setting for Award Email
      DisplaySetting awardEmail = settings.SingleOrDefault(ds => ds.Key == "AWARD_EMAIL");
      // The same rule applies to the Award Email section.
      if (awardEmail == null || awardEmail.Value == "collapsed")
      {
        hfAwardDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfAwardDisplaySetting.Value = "expanded";
      }

      // Load current setting for Regrets Email
      DisplaySetting regretsEmail = settings.SingleOrDefault(ds => ds.Key == "REGRETS_EMAIL");
      // The same rule applies to the Regrets Email section.
      if (regretsEmail == null || regretsEmail.Value == "collapsed")
      {
        hfRegretsDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfRegretsDisplaySetting.Value = "expanded";
      }

      // Load current setting for Confidential Upload Email
      DisplaySetting confidentialUploadEmail = settings.SingleOrDefault(ds => ds.Key == "CONFIDENTIAL_FILE_EMAIL");
      // The stored key for this section is "CONFIDENTIAL_FILE_EMAIL", while the control names say
      // ConfidentialUpload. Both this method and SaveDisplaySettings use this key.
      if (confidentialUploadEmail == null || confidentialUploadEmail.Value == "collapsed")
      {
        hfConfidentialUploadDisplaySetting.Value = "collapsed";
      }
      else
      {
        hfConfidentialUploadDisplaySetting.Value = "expanded";
      }
    }

    /// <summary>
    /// Saves display settings to the DisplaySetting table, merging with existing data
    /// </summary>
    private void SaveDisplaySettings()
    {
      // Fetch the parent Grant object
      Grant grant = DbSession.Get<Grant>(grantId);

      // Get any existing display settings for this user
      List<DisplaySetting> settings = DbSession.CreateCriteria<DisplaySetting>()
        .Add(Restrictions.Eq("User.Id", CurrentUser.Id))
        .Add(Restrictions.Eq("Grant.Id", grantId))
        .List<DisplaySetting>().ToList();

      // Find a complete message display setting if we have one
      DisplaySetting complete = settings.SingleOrDefault(ds => ds.Key == "COMPLETE_MESSAGE");
      // Creating a row only when none is found keeps at most one row per user, grant and key.
      // LoadDisplaySettings depends on that, because it uses SingleOrDefault.
      if (complete == null)
      {
        // We didn't find one, so create a new one
        complete = new DisplaySetting();
        complete.User = CurrentUser;
        complete.Grant = grant;
        complete.Key = "COMPLETE_MESSAGE";
      }
      // Save the new display setting for "application period complete message" whether new or existing
      complete.Value = hfCompleteMessageDisplaySetting.Value;

      // Find a description display setting if we have one
      DisplaySetting description = settings.SingleOrDefault(ds => ds.Key == "DESCRIPTION");
      // Same find-or-create step for the Description key.
      if (description == null)
      {
        // We didn't find one, so create a new one
        description = new DisplaySetting();
        description.User = CurrentUser;
        description.Grant = grant;
        description.Key = "DESCRIPTION";
      }
      // Save the new display setting for "description" whether new or existing
      description.Value = hfDescriptionDisplaySetting.Value;

      // Find a confirmation display setting if we have one
      DisplaySetting confirmation = settings.SingleOrDefault(ds => ds.Key == "CONFIRMATION_MESSAGE");
      // Same find-or-create step for the Confirmation Message key.
      if (confirmation == null)
      {
        // We didn't find one, so create a new one
        confirmation = new DisplaySetting();
        confirmation.User = CurrentUser;
        confirmation.Grant = grant;
        confirmation.Key = "CONFIRMATION_MESSAGE";
      }
      // Save the new display setting for "Confirmation Message" whether new or existing
      confirmation.Value = hfConfirmationDisplaySetting.Value;

      // Find an Award Email display setting if we have one
      DisplaySetting awardEmail = settings.SingleOrDefault(ds => ds.Key == "AWARD_EMAIL");
      // Same find-or-create step for the Award Email key.
      if (awardEmail == null)
      {
        // We didn't find one, so create a new one
        awardEmail = new DisplaySetting();
        awardEmail.User = CurrentUser;
        awardEmail.Grant = grant;
        awardEmail.Key = "AWARD_EMAIL";
      }
      // Save the new display setting for "Award Email" whether new or existing
      awardEmail.Value = hfAwardDisplaySetting.Value;

      // Find an Regrets Email display setting if we have one
      DisplaySetting regretsEmail = settings.SingleOrDefault(ds => ds.Key == "REGRETS_EMAIL");
      // Same find-or-create step for the Regrets Email key.
      if (regretsEmail == null)
      {
        // We didn't find one, so create a new one
        regretsEmail = new DisplaySetting();
        regretsEmail.User = CurrentUser;
        regretsEmail.Grant = grant;
        regretsEmail.Key = "REGRETS_EMAIL";
      }
      // Save the new display setting for "Regrets Email" whether new or existing
      regretsEmail.Value = hfRegretsDisplaySetting.Value;

      // Find a Confidential Upload Email display setting if we have one
      DisplaySetting confidentialUploadEmail = settings.SingleOrDefault(ds => ds.Key == "CONFIDENTIAL_FILE_EMAIL");
      // Same find-or-create step for the confidential upload key.
      if (confidentialUploadEmail == null)
      {
        // We didn't find one, so create a new one
        confidentialUploadEmail = new DisplaySetting();
        confidentialUploadEmail.User = CurrentUser;
        confidentialUploadEmail.Grant = grant;
        confidentialUploadEmail.Key = "CONFIDENTIAL_FILE_EMAIL";
      }
      // Save the new display setting for "Confidential Upload Email" whether new or existing
      confidentialUploadEmail.Value = hfConfidentialUploadDisplaySetting.Value;

      // All six settings are written in one transaction, so a single save records every section's
      // state together. SaveOrUpdate inserts the newly created rows and updates the ones that were
      // found.
      using (ITransaction tx = DbSession.BeginTransaction())
      {
        DbSession.SaveOrUpdate(complete);
        DbSession.SaveOrUpdate(description);
        DbSession.SaveOrUpdate(confirmation);
        DbSession.SaveOrUpdate(awardEmail);
        DbSession.SaveOrUpdate(regretsEmail);
        DbSession.SaveOrUpdate(confidentialUploadEmail);
        tx.Commit();
      }
    }

    #endregion Load/Save/Delete

    #region Populate Controls

    /// <summary>
    /// Grant types are listed alphabetically by name after one blank entry, with each item's value
    /// set to the type's id as text.
    /// </summary>
    private void PopulateLookupLists()
    {
      using (DbSession.BeginTransaction())
      {
        List<GrantType> grantTypes = DbSession.CreateCriteria<GrantType>()
          .AddOrder(Order.Asc("Name"))
          .List<GrantType>().ToList();

        // Empty first option...
        ddlGrantType.Items.Add(new ListItem());
        // ...followed by the values from the database
        foreach (GrantType type in grantTypes)
        {
          // Using the id as the item value is what lets LoadGrant select by GrantType.Id and lets
          // SaveGrant load the type back with ToInt.
          ddlGrantType.Items.Add(new ListItem(type.Name, type.Id.ToString()));
        }
      }
    }

    /// <summary>
    /// Populate each of the date/hour/minute/period groups of controls
    /// </summary>
    /// <param name="grant"></param>
    protected void PopulateDateTimeControls(Grant grant)
    {
      // "hh" gives a two-digit 12-hour hour, "mm" two-digit minutes and "tt" the period
      // designator. For example, 15:05 gives "03", "05" and "PM", and 00:30 gives "12", "30" and
      // "AM". The dropdown item values must match these strings, or setting SelectedValue throws.
      if (grant.ApplicationStartDate != null)
      {
        tbApplicationStartDate.Text = grant.ApplicationStartDate.Value.ToString("MM/dd/yyyy");
        ddlApplicationStartHour.SelectedValue = grant.ApplicationStartDate.Value.ToString("hh");
        ddlApplicationStartMinute.SelectedValue = grant.ApplicationStartDate.Value.ToString("mm");
        ddlApplicationStartPeriod.SelectedValue = grant.ApplicationStartDate.Value.ToString("tt");
      }

      // Each group is skipped when its date is null, which leaves the controls at their markup
      // defaults.
      if (grant.ApplicationEndDate != null)
      {
        tbApplicationEndDate.Text = grant.ApplicationEndDate.Value.ToString("MM/dd/yyyy");
        ddlApplicationEndHour.SelectedValue = grant.ApplicationEndDate.Value.ToString("hh");
        ddlApplicationEndMinute.SelectedValue = grant.ApplicationEndDate.Value.ToString("mm");
        ddlApplicationEndPeriod.SelectedValue = grant.ApplicationEndDate.Value.ToString("tt");
      }

      if (grant.ApplicationAcceptanceEndDate != null)
      {
        tbApplicationAcceptanceEndDate.Text = grant.ApplicationAcceptanceEndDate.Value.ToString("MM/dd/yyyy");
        ddlApplicationAcceptanceEndHour.SelectedValue = grant.ApplicationAcceptanceEndDate.Value.ToString("hh");
        ddlApplicationAcceptanceEndMinute.SelectedValue = grant.ApplicationAcceptanceEndDate.Value.ToString("mm");
        ddlApplicationAcceptanceEndPeriod.SelectedValue = grant.ApplicationAcceptanceEndDate.Value.ToString("tt");
      }

      // The five review meeting groups follow the same four-control pattern, one block per slot.
      if (grant.ReviewMeetingDateOne != null)
      {
        tbReviewMeetingDateOne.Text = grant.ReviewMeetingDateOne.Value.ToString("MM/dd/yyyy");
        ddlReviewMeetingHourOne.SelectedValue = grant.ReviewMeetingDateOne.Value.ToString("hh");
        ddlReviewMeetingMinuteOne.SelectedValue = grant.ReviewMeetingDateOne.Value.ToString("mm");
        ddlReviewMeetingPeriodOne.SelectedValue = grant.ReviewMeetingDateOne.Value.ToString("tt");
      }

      if (grant.ReviewMeetingDateTwo != null)
      {
        tbReviewMeetingDateTwo.Text = grant.ReviewMeetingDateTwo.Value.ToString("MM/dd/yyyy");
        ddlReviewMeetingHourTwo.SelectedValue = grant.ReviewMeetingDateTwo.Value.ToString("hh");
        ddlReviewMeetingMinuteTwo.SelectedValue = grant.ReviewMeetingDateTwo.Value.ToString("mm");
        ddlReviewMeetingPeriodTwo.SelectedValue = grant.ReviewMeetingDateTwo.Value.ToString("tt");
      }

      if (grant.ReviewMeetingDateThree != null)
      {
        tbReviewMeetingDateThree.Text = grant.ReviewMeetingDateThree.Value.ToString("MM/dd/yyyy");
        ddlReviewMeetingHourThree.SelectedValue = grant.ReviewMeetingDateThree.Value.ToString("hh");
        ddlReviewMeetingMinuteThree.SelectedValue = grant.ReviewMeetingDateThree.Value.ToString("mm");
        ddlReviewMeetingPeriodThree.SelectedValue = grant.ReviewMeetingDateThree.Value.ToString("tt");
      }

      if (grant.ReviewMeetingDateFour != null)
      {
        tbReviewMeetingDateFour.Text = grant.ReviewMeetingDateFour.Value.ToString("MM/dd/yyyy");
        ddlReviewMeetingHourFour.SelectedValue = grant.ReviewMeetingDateFour.Value.ToString("hh");
        ddlReviewMeetingMinuteFour.SelectedValue = grant.ReviewMeetingDateFour.Value.ToString("mm");
        ddlReviewMeetingPeriodFour.SelectedValue = grant.ReviewMeetingDateFour.Value.ToString("tt");
      }

      if (grant.ReviewMeetingDateFive != null)
      {
        tbReviewMeetingDateFive.Text = grant.ReviewMeetingDateFive.Value.ToString("MM/dd/yyyy");
        ddlReviewMeetingHourFive.SelectedValue = grant.ReviewMeetingDateFive.Value.ToString("hh");
        ddlReviewMeetingMinuteFive.SelectedValue = grant.ReviewMeetingDateFive.Value.ToString("mm");
        ddlReviewMeetingPeriodFive.SelectedValue = grant.ReviewMeetingDateFive.Value.ToString("tt");
      }

      // The approved-by date is the last of the seven groups.
      if (grant.ApprovedByDate != null)
      {
        tbApprovedByDate.Text = grant.ApprovedByDate.Value.ToString("MM/dd/yyyy");
        ddlApprovedByHour.SelectedValue = grant.ApprovedByDate.Value.ToString("hh");
        ddlApprovedByMinute.SelectedValue = grant.ApprovedByDate.Value.ToString("mm");
        ddlApprovedByPeriod.SelectedValue = grant.ApprovedByDate.Value.ToString("tt");
      }
    }

    /// <summary>
    /// Parses the input controls into a DateTime
    /// </summary>
    /// <param name="grant"></param>
    protected void ParseDateTimeControls(Grant grant)
    {
      // Only the date part of the parsed text box is kept. The time comes from the hour and minute
      // dropdowns, whose values must be integer strings for Convert.ToInt32.
      DateTime? applicationStartDate = ValueHelper.ToNullableDateTime(tbApplicationStartDate.Text);
      if (applicationStartDate != null)
      {
        int hour = Convert.ToInt32(ddlApplicationStartHour.SelectedValue);
        int minute = Convert.ToInt32(ddlApplicationStartMinute.SelectedValue);

        // The two checks convert a 12-hour clock to 24-hour time. For example, 3 PM becomes 15, 12
        // PM stays 12, 12 AM becomes 0 and 9 AM stays 9.
        if (ddlApplicationStartPeriod.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlApplicationStartPeriod.SelectedValue == "AM" && hour == 12) hour = 0;

        // Seconds are always set to 0. The DateTime constructor throws if hour or minute fall
        // outside 0–23 or 0–59.
        grant.ApplicationStartDate = new DateTime(applicationStartDate.Value.Year, applicationStartDate.Value.Month, applicationStartDate.Value.Day, hour, minute, 0);
      }

      // The same parse-and-combine steps repeat for each remaining date/time group.
      DateTime? applicationEndDate = ValueHelper.ToNullableDateTime(tbApplicationEndDate.Text);
      if (applicationEndDate != null)
      {
        int hour = Convert.ToInt32(ddlApplicationEndHour.SelectedValue);
        int minute = Convert.ToInt32(ddlApplicationEndMinute.SelectedValue);

        if (ddlApplicationEndPeriod.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlApplicationEndPeriod.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ApplicationEndDate = new DateTime(applicationEndDate.Value.Year, applicationEndDate.Value.Month, applicationEndDate.Value.Day, hour, minute, 0);
      }

      DateTime? applicationAcceptanceEndDate = ValueHelper.ToNullableDateTime(tbApplicationAcceptanceEndDate.Text);
      if (applicationAcceptanceEndDate != null)
      {
        int hour = Convert.ToInt32(ddlApplicationAcceptanceEndHour.SelectedValue);
        int minute = Convert.ToInt32(ddlApplicationAcceptanceEndMinute.SelectedValue);

        if (ddlApplicationAcceptanceEndPeriod.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlApplicationAcceptanceEndPeriod.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ApplicationAcceptanceEndDate = new DateTime(applicationAcceptanceEndDate.Value.Year, applicationAcceptanceEndDate.Value.Month, applicationAcceptanceEndDate.Value.Day, hour, minute, 0);
      }

      // Each of the five review meeting slots is parsed the same way, one block per slot.
      DateTime? reviewMeetingDateOne = ValueHelper.ToNullableDateTime(tbReviewMeetingDateOne.Text);
      if (reviewMeetingDateOne != null)
      {
        int hour = Convert.ToInt32(ddlReviewMeetingHourOne.SelectedValue);
        int minute = Convert.ToInt32(ddlReviewMeetingMinuteOne.SelectedValue);

        if (ddlReviewMeetingPeriodOne.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlReviewMeetingPeriodOne.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ReviewMeetingDateOne = new DateTime(reviewMeetingDateOne.Value.Year, reviewMeetingDateOne.Value.Month, reviewMeetingDateOne.Value.Day, hour, minute, 0);
      }

      DateTime? reviewMeetingDateTwo = ValueHelper.ToNullableDateTime(tbReviewMeetingDateTwo.Text);
      if (reviewMeetingDateTwo != null)
      {
        int hour = Convert.ToInt32(ddlReviewMeetingHourTwo.SelectedValue);
        int minute = Convert.ToInt32(ddlReviewMeetingMinuteTwo.SelectedValue);

        if (ddlReviewMeetingPeriodTwo.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlReviewMeetingPeriodTwo.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ReviewMeetingDateTwo = new DateTime(reviewMeetingDateTwo.Value.Year, reviewMeetingDateTwo.Value.Month, reviewMeetingDateTwo.Value.Day, hour, minute, 0);
      }

      DateTime? reviewMeetingDateThree = ValueHelper.ToNullableDateTime(tbReviewMeetingDateThree.Text);
      if (reviewMeetingDateThree != null)
      {
        int hour = Convert.ToInt32(ddlReviewMeetingHourThree.SelectedValue);
        int minute = Convert.ToInt32(ddlReviewMeetingMinuteThree.SelectedValue);

        if (ddlReviewMeetingPeriodThree.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlReviewMeetingPeriodThree.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ReviewMeetingDateThree = new DateTime(reviewMeetingDateThree.Value.Year, reviewMeetingDateThree.Value.Month, reviewMeetingDateThree.Value.Day, hour, minute, 0);
      }

      DateTime? reviewMeetingDateFour = ValueHelper.ToNullableDateTime(tbReviewMeetingDateFour.Text);
      if (reviewMeetingDateFour != null)
      {
        int hour = Convert.ToInt32(ddlReviewMeetingHourFour.SelectedValue);
        int minute = Convert.ToInt32(ddlReviewMeetingMinuteFour.SelectedValue);

        if (ddlReviewMeetingPeriodFour.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlReviewMeetingPeriodFour.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ReviewMeetingDateFour = new DateTime(reviewMeetingDateFour.Value.Year, reviewMeetingDateFour.Value.Month, reviewMeetingDateFour.Value.Day, hour, minute, 0);
      }

      DateTime? reviewMeetingDateFive = ValueHelper.ToNullableDateTime(tbReviewMeetingDateFive.Text);
      if (reviewMeetingDateFive != null)
      {
        int hour = Convert.ToInt32(ddlReviewMeetingHourFive.SelectedValue);
        int minute = Convert.ToInt32(ddlReviewMeetingMinuteFive.SelectedValue);

        if (ddlReviewMeetingPeriodFive.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlReviewMeetingPeriodFive.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ReviewMeetingDateFive = new DateTime(reviewMeetingDateFive.Value.Year, reviewMeetingDateFive.Value.Month, reviewMeetingDateFive.Value.Day, hour, minute, 0);
      }

      // The approved-by group is parsed the same way. A date that does not parse leaves
      // ApprovedByDate untouched on the grant.
      DateTime? approvedByDate = ValueHelper.ToNullableDateTime(tbApprovedByDate.Text);
      if (approvedByDate != null)
      {
        int hour = Convert.ToInt32(ddlApprovedByHour.SelectedValue);
        int minute = Convert.ToInt32(ddlApprovedByMinute.SelectedValue);

        if (ddlApprovedByPeriod.SelectedValue == "PM" && hour != 12) hour = hour + 12;
        if (ddlApprovedByPeriod.SelectedValue == "AM" && hour == 12) hour = 0;

        grant.ApprovedByDate = new DateTime(approvedByDate.Value.Year, approvedByDate.Value.Month, approvedByDate.Value.Day, hour, minute, 0);
      }
    }
    #endregion Populate Controls
  }
}
