/*
 * Holds one grant's persisted settings: application and review dates, cost figures, sponsor
 * details, and the subject, template and recipient flags for the regrets, award and
 * confidential-upload emails. It also holds the grant's forms, rounds and audit stamps. Two
 * read-only members derive state from these fields: ApplicationForm picks the form whose FormType
 * is "Application", and Open compares the application start and end dates with the current local
 * time. Clone copies the members with AutoMapper and then gives the copy its own cloned forms,
 * each pointed back at the new grant.
 */
using System;
using System.Linq;
using AutoMapper;
using System.Collections.Generic;
using Iesi.Collections.Generic;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
/// <summary>
/// Every member is virtual because NHibernate's lazy-loading proxies override members. A new public
/// member that is not virtual would stop the class from being proxied.
/// </summary>
public class Grant : IHaveAuditInformation
{
    #region Class Members 

    #region public virtual int Id {get;set;} 
    public virtual int Id { get; set; }
    #endregion 

    #region public virtual string Name {get;set;} 
    public virtual string Name { get; set; }
    #endregion 

    #region public virtual string FriendlyUrl {get;set;} 
    public virtual string FriendlyUrl { get; set; }
    #endregion 

    #region public virtual System.DateTime? ApplicationStartDate {get;set;} 
    /// <summary>
    /// ApplicationStartDate and ApplicationEndDate are the bounds of the application window. Open
    /// reads a null bound as unbounded on that side, and treats the grant as closed when both
    /// bounds are null.
    /// </summary>
    public virtual System.DateTime? ApplicationStartDate { get; set; }
    #endregion 

    #region public virtual System.DateTime? ApplicationEndDate {get;set;} 
    public virtual System.DateTime? ApplicationEndDate { get; set; }
    #endregion 

    #region public virtual System.DateTime? ApplicationAcceptanceEndDate {get;set;} 
    /// <summary>
    /// Open does not consult this date; only ApplicationStartDate and ApplicationEndDate decide
    /// whether applications are open.
    /// </summary>
    public virtual System.DateTime? ApplicationAcceptanceEndDate { get; set; }
    #endregion 

    #region public virtual string ApplicationPeriodCompleteMessage {get;set;} 
    public virtual string ApplicationPeriodCompleteMessage { get; set; }
    #endregion 

    #region public virtual System.DateTime? ReviewMeetingDateOne {get;set;} 
    public virtual System.DateTime? ReviewMeetingDateOne { get; set; }
    #endregion 

    #region public virtual System.DateTime? ReviewMeetingDateTwo {get;set;} 
    public virtual System.DateTime? ReviewMeetingDateTwo { get; set; }
    #endregion 

    #region public virtual System.DateTime? ReviewMeetingDateThree {get;set;} 
    public virtual System.DateTime? ReviewMeetingDateThree { get; set; }
    #endregion 

    #region public virtual System.DateTime? ReviewMeetingDateFour {get;set;} 
    public virtual System.DateTime? ReviewMeetingDateFour { get; set; }
    #endregion 

    #region public virtual System.DateTime? ReviewMeetingDateFive {get;set;} 
    public virtual System.DateTime? ReviewMeetingDateFive { get; set; }
    #endregion 

    #region public virtual System.DateTime? ApprovedByDate {get;set;} 
    public virtual System.DateTime? ApprovedByDate { get; set; }
    #endregion 

    #region public virtual string Live {get;set;} 
    /// <summary>
    /// Live, AdminActive and SendNotifications are strings rather than booleans, so any check on
    /// them must compare text. Nothing in this class reads them.
    /// </summary>
    public virtual string Live { get; set; }
    #endregion 

    #region public virtual string AdminActive {get;set;} 
    public virtual string AdminActive { get; set; }
    #endregion 

    #region public virtual string SendNotifications {get;set;} 
    public virtual string SendNotifications { get; set; }
    #endregion 

    #region public virtual bool ShowDates {get;set;} 
    /// <summary>
    /// These display flags, like every bool below, are false on a newly constructed Grant until
    /// they are set or loaded.
    /// </summary>
    public virtual bool ShowDates { get; set; }
    #endregion 

    #region public virtual bool ShowGrantType {get;set;} 
    public virtual bool ShowGrantType { get; set; }
    #endregion 

    #region public virtual bool ShowGrantPercent {get;set;} 
    public virtual bool ShowGrantPercent { get; set; }
    #endregion 

    #region public virtual string Description {get;set;} 
    public virtual string Description { get; set; }
    #endregion 

    #region public virtual string ConfirmationMessage {get;set;} 
    public virtual string ConfirmationMessage { get; set; }
    #endregion 

    #region public virtual decimal? TotalAnnualCosts {get;set;} 
    /// <summary>
    /// The cost and award figures are nullable, so an unset value (null) stays distinct from an
    /// entered zero. Nothing here keeps them consistent with one another; for example,
    /// TotalAnnualCosts is not computed from the direct and indirect amounts.
    /// </summary>
    public virtual decimal? TotalAnnualCosts { get; set; }
    #endregion 

    #region public virtual decimal? AnnualDirectCosts {get;set;} 
    public virtual decimal? AnnualDirectCosts { get; set; }
    #endregion 

    #region public virtual decimal? AnnualIndirectCosts {get;set;} 
    public virtual decimal? AnnualIndirectCosts { get; set; }
    #endregion 

    #region public virtual decimal? TotalAwardAmount {get;set;} 
    public virtual decimal? TotalAwardAmount { get; set; }
    #endregion 

    #region public virtual decimal? TotalDirectCosts {get;set;} 
    public virtual decimal? TotalDirectCosts { get; set; }
    #endregion 

    #region public virtual decimal? TotalIndirectCosts {get;set;} 
    public virtual decimal? TotalIndirectCosts { get; set; }
    #endregion 

    #region public virtual int? AwardDurationYears {get;set;} 
    /// <summary>
    /// Nothing in this class relates the duration to AwardStart or AwardEnd, so the three can
    /// disagree.
    /// </summary>
    public virtual int? AwardDurationYears { get; set; }
    #endregion 

    #region public virtual System.DateTime? AwardStart {get;set;} 
    public virtual System.DateTime? AwardStart { get; set; }
    #endregion 

    #region public virtual System.DateTime? AwardEnd {get;set;} 
    public virtual System.DateTime? AwardEnd { get; set; }
    #endregion 

    #region public virtual string SponsorName {get;set;} 
    public virtual string SponsorName { get; set; }
    #endregion 

    #region public virtual string SponsorEmail {get;set;} 
    public virtual string SponsorEmail { get; set; }
    #endregion 

    #region public virtual System.DateTime? SentStipendRequestToRm {get;set;} 
    public virtual System.DateTime? SentStipendRequestToRm { get; set; }
    #endregion 

    #region public virtual decimal? ReviewStipendAmount {get;set;} 
    public virtual decimal? ReviewStipendAmount { get; set; }
    #endregion 

    #region public virtual int? IdcPercent {get;set;} 
    /// <summary>
    /// Stored as an int, so only whole-number percentages can be held.
    /// </summary>
    public virtual int? IdcPercent { get; set; }
    #endregion 

    #region public virtual string RegretsEmailSubject {get;set;} 
    /// <summary>
    /// Regrets email subject and template. The six RegretsTo flags that follow select recipients,
    /// and none is selected on a new Grant.
    /// </summary>
    public virtual string RegretsEmailSubject { get; set; }
    #endregion 

    #region public virtual string RegretsEmailTemplate {get;set;} 
    public virtual string RegretsEmailTemplate { get; set; }
    #endregion 

    #region public virtual bool RegretsToDepartmentChief {get;set;} 
    public virtual bool RegretsToDepartmentChief { get; set; }
    #endregion 

    #region public virtual bool RegretsToFinanceAdmin {get;set;} 
    public virtual bool RegretsToFinanceAdmin { get; set; }
    #endregion 

    #region public virtual bool RegretsToSponsor {get;set;} 
    public virtual bool RegretsToSponsor { get; set; }
    #endregion 

    #region public virtual bool RegretsToGrantAdmin {get;set;} 
    public virtual bool RegretsToGrantAdmin { get; set; }
    #endregion 

    #region public virtual bool RegretsToMentor {get;set;} 
    public virtual bool RegretsToMentor { get; set; }
    #endregion 

    #region public virtual bool RegretsToAdminAssistant {get;set;} 
    public virtual bool RegretsToAdminAssistant { get; set; }
    #endregion 

    #region public virtual string AwardEmailSubject {get;set;} 
    /// <summary>
    /// The award email has eight recipient flags, two more than the regrets email:
    /// ThematicCenterDirector and UnitChief.
    /// </summary>
    public virtual string AwardEmailSubject { get; set; }
    #endregion 

    #region public virtual string AwardEmailTemplate {get;set;} 
    public virtual string AwardEmailTemplate { get; set; }
    #endregion 

    #region public virtual bool AwardToDepartmentChief {get;set;} 
    public virtual bool AwardToDepartmentChief { get; set; }
    #endregion 

    #region public virtual bool AwardToFinanceAdmin {get;set;} 
    public virtual bool AwardToFinanceAdmin { get; set; }
    #endregion 

    #region public virtual bool AwardToSponsor {get;set;} 
    public virtual bool AwardToSponsor { get; set; }
    #endregion 

    #region public virtual bool AwardToGrantAdmin {get;set;} 
    public virtual bool AwardToGrantAdmin { get; set; }
    #endregion 

    #region public virtual bool AwardToMentor {get;set;} 
    public virtual bool AwardToMentor { get; set; }
    #endregion 

    #region public virtual bool AwardToAdminAssistant {get;set;} 
    public virtual bool AwardToAdminAssistant { get; set; }
    #endregion 

    #region public virtual bool AwardToThematicCenterDirector {get;set;} 
    public virtual bool AwardToThematicCenterDirector { get; set; }
    #endregion 

    #region public virtual bool AwardToUnitChief {get;set;} 
    public virtual bool AwardToUnitChief { get; set; }
    #endregion 

    #region public virtual string ConfidentialUploadEmailSubject {get;set;} 
    /// <summary>
    /// The confidential-upload email has a subject and template here but no recipient flags.
    /// </summary>
    public virtual string ConfidentialUploadEmailSubject { get; set; }
    #endregion 

    #region public virtual string ConfidentialUploadEmailTemplate {get;set;} 
    public virtual string ConfidentialUploadEmailTemplate { get; set; }
    #endregion 

    #region public virtual GrantType GrantType {get;set;} 
    /// <summary>
    /// Nothing here checks for null, so code reading GrantType must allow for a grant without one.
    /// </summary>
    public virtual GrantType GrantType { get; set; }
    #endregion 

    #region public virtual IList<Form> Forms { get; set; }
    /// <summary>
    /// Must not be null, because ApplicationForm and Clone enumerate it directly. The constructor
    /// starts it as an empty list.
    /// </summary>
    public virtual IList<Form> Forms { get; set; }
    #endregion

    #region public virtual ISet<Round> Rounds {get;set;} 
    /// <summary>
    /// A set, as NHibernate maps it, so a round is held at most once.
    /// </summary>
    public virtual System.Collections.Generic.ISet<Round> Rounds { get; set; }
    #endregion 

    #region public virtual System.DateTime CreatedAt {get;set;} 
    /// <summary>
    /// CreatedAt and UpdatedAt are non-nullable, so an unset value is DateTime.MinValue rather than
    /// null.
    /// </summary>
    public virtual System.DateTime CreatedAt { get; set; }
    #endregion 

    #region public virtual User CreatedBy {get;set;} 
    public virtual User CreatedBy { get; set; }
    #endregion 

    #region public virtual System.DateTime UpdatedAt {get;set;} 
    public virtual System.DateTime UpdatedAt { get; set; }
    #endregion 

    #region public virtual User UpdatedBy {get;set;} 
    public virtual User UpdatedBy { get; set; }
    #endregion 


    #endregion

    #region Non-Persistent Properties

    /// <summary>
    /// Returns the first form whose FormType equals "Application" under case-sensitive ordinal
    /// comparison, or null when none matches. When several forms match, list order decides which
    /// one is returned.
    /// </summary>
    public virtual Form ApplicationForm
    {
        get { return this.Forms.FirstOrDefault(x => x.FormType == "Application"); }
    }

    /// <summary>
    /// Both bounds are inclusive. Example: with a start of yesterday and an end of tomorrow the
    /// result is true; with only a start of yesterday set, the result is true at any later time.
    /// DateTime.Now is local time, so stored dates are compared as local.
    /// </summary>
    public virtual bool Open
    {
        get
        {
            // Read once, so every comparison below uses the same instant.
            DateTime now = DateTime.Now;
            var startDate = this.ApplicationStartDate;
            var endDate = this.ApplicationEndDate;

            if(startDate != null && endDate != null)
                return startDate <= now && endDate >= now;
            
            // Only a start date is set: the grant stays open indefinitely once that date has been
            // reached.
            if (startDate != null && endDate == null)
                return startDate <= now;

            // Only an end date is set: the grant is open at any time up to and including that
            // date.
            if (startDate == null && endDate != null)
                return endDate >= now;

            // No bounds are set: the grant counts as closed, not as always open.
            return false;
        }
    }

    #endregion
    
    public Grant()
	{
        this.Forms = new List<Form>();
	}

    /// <summary>
    /// Requires a Grant-to-Grant map in AutoMapper's static configuration.
    /// </summary>
    public virtual Grant Clone()
    {
        var clone = new Grant();
        Mapper.Map<Grant, Grant>(this, clone);

        // Each form is cloned and reattached so that its Grant points at the new grant rather than
        // the original. Rounds are not handled in this loop.
        foreach (var form in Forms)
        {
            var newForm = form.Clone();
            newForm.Grant = clone;

            clone.Forms.Add(newForm);
        }

        return clone;
    }
}
}
