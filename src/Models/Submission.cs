/*
 * Models one applicant's submission to a Form: its workflow statuses, owner and creator, audit
 * fields, award and funding details, and answered values. Derived properties read the status enums
 * to give a display label and edit/submit flags. Helper properties look up answers in Values by
 * form object name. The constructor starts each submission as Saved, active and not finalized,
 * with empty collections. AddSubmissionValue sets the value's back-reference before adding it, so
 * both sides of the relationship agree.
 */
using ZalmeTra.App.Helpers;
using Iesi.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalmeTra.App.Models
{
    public class Submission : IHaveAuditInformation
    {
        public virtual int Id { get; set; }

        public virtual Form Form { get; set; }

        public virtual SubmissionStatus SubmissionStatus { get; set; }

        public virtual ReviewStatus ReviewStatus { get; set; }

        public virtual bool Finalized { get; set; }

        public virtual bool Active { get; set; }

        public virtual bool RegretsSent { get; set; }

        public virtual bool AwardSent { get; set; }

        public virtual ISet<SubmissionValue> Values { get; set; }

        public virtual ISet<RoundSubmission> Rounds { get; set; }

        public virtual IList<SubmissionRanking> Rankings { get; set; }

        public virtual IList<Comment> Comments { get; set; }

        public virtual DateTime CreatedAt { get; set; }

        public virtual User CreatedBy { get; set; }

        public virtual User CreatedFor { get; set; }

        public virtual DateTime UpdatedAt { get; set; }

        public virtual User UpdatedBy { get; set; }

        public virtual DateTime? SubmittedAt { get; set; }

        public virtual string FirstName { get; set; }

        public virtual string LastName { get; set; }

        public virtual string Degrees { get; set; }

        public virtual string AcademicRank { get; set; }

        public virtual string Department { get; set; }

        public virtual string DepartmentChiefFirstName { get; set; }

        public virtual string DepartmentChiefLastName { get; set; }

        public virtual string Division { get; set; }

        public virtual string DivisionChiefFirstName { get; set; }

        public virtual string DivisionChiefLastName { get; set; }

        public virtual string ThematicCenters { get; set; }

        public virtual string ThematicCenterChiefFirstNames { get; set; }

        public virtual string ThematicCenterChiefLastNames { get; set; }

        public virtual string Mentor { get; set; }

        public virtual int? FiscalYear { get; set; }

        public virtual string InfoEdNumber { get; set; }

        public virtual string PeopleSoftNumber { get; set; }

        public virtual DateTime? NihNominalStartDate { get; set; }

        public virtual string GvtFundType { get; set; }

        public virtual DateTime? AwardStartDate { get; set; }

        public virtual DateTime? AwardEndDate { get; set; }

        public virtual decimal? BaseAwardAmount { get; set; }

        public virtual decimal? FringeBenefits { get; set; }

        public virtual decimal? AwardIdc { get; set; }

        public virtual decimal? TotalAnnualCost { get; set; }

        public virtual int? AwardDurationYears { get; set; }

        public virtual decimal? TotalAwardAmount { get; set; }

        public virtual decimal? WelvirioMatch { get; set; }

        public virtual decimal? WelvirioIdc { get; set; }

        public virtual decimal? DepartmentMatch { get; set; }

        public virtual decimal? DepartmentIdc { get; set; }

        public virtual string NihFundNumber { get; set; }

        public virtual DateTime? DateOtherFundingIndicated { get; set; }

        public virtual DateTime? DateOtherFundingReceived { get; set; }

        public virtual bool? OtherFundingReceived { get; set; }

        public virtual decimal? OtherAwardAmount { get; set; }

        public virtual DateTime? DateNceRequested { get; set; }

        public virtual bool? NceGranted { get; set; }

        public virtual DateTime? DateNceDecided { get; set; }

        public virtual DateTime? ModifiedAwardEndDate { get; set; }

        public virtual decimal? AmountRefunded { get; set; }

        public virtual DateTime? DateFundClosed { get; set; }

        public virtual string FundComments { get; set; }

        public virtual string OverallStatus
        {
            get
            {
                // When ReviewStatus is NoStatus the label comes from SubmissionStatus instead, and
                // in both cases "Welvirio" is upper-cased in the words, e.g. a wordified "Welvirio
                // Review" shows as "WELVIRIO Review".
                return ReviewStatus == ReviewStatus.NoStatus
                    ? SubmissionStatus.Wordify().Replace("Welvirio", "WELVIRIO")
                    : ReviewStatus.Wordify().Replace("Welvirio", "WELVIRIO");
            }
        }

        public virtual bool Editing
        {
            get
            {
                // The enum's default value counts as editable alongside Saved and Returned; any
                // other SubmissionStatus is not editable.
                return SubmissionStatus == default(SubmissionStatus)
                    || SubmissionStatus == SubmissionStatus.Saved
                    || SubmissionStatus == SubmissionStatus.Returned;
            }
        }

        public virtual bool Submitted
        {
            get
            {
                // Checks SubmissionStatus only; ReviewStatus plays no part here.
                return SubmissionStatus == SubmissionStatus.Submitted
                    || SubmissionStatus == SubmissionStatus.Resubmitted;
            }
        }

        public virtual bool SubmittedByDelegate
        {
            // True only when both users are set and their Ids differ, meaning someone created the
            // submission for another user. The comparison is by Id, not by reference.
            get { return CreatedBy != null && CreatedFor != null && CreatedFor.Id != CreatedBy.Id; }
        }

        public virtual bool UserIsOwner(User user)
        {
            // With no CreatedFor, every user counts as owner; otherwise the user's Id must equal
            // CreatedFor.Id. The user argument is read only in the second case.
            if (CreatedFor == null)
                return true;
            if (CreatedFor != null && CreatedFor.Id == user.Id)
                return true;
            return false;
        }

        public virtual bool UserIsOwnerDelegate(User user)
        {
            if (CreatedFor == null)
                return true;
            // Also true for any user when CreatedFor is null. Otherwise the user must be found in
            // CreatedFor.Delegates by Contains, which uses User equality rather than comparing Ids
            // as UserIsOwner does.
            if (CreatedFor != null && CreatedFor.Delegates.Contains<User>(user))
                return true;
            return false;
        }

        public virtual bool UserIsOwnerOrOwnerDelegate(User user)
        {
            // Short-circuits: delegates are checked only when UserIsOwner returns false, so an
            // unset CreatedFor returns true at once.
            return UserIsOwner(user) || UserIsOwnerDelegate(user);
        }

        public virtual void AddSubmissionValue(SubmissionValue value)
        {
            // Links the value to this submission before adding it. Because Values is a set, a
            // value equal to one already present is not added a second time.
            value.Submission = this;
            Values.Add(value);
        }

        public Submission()
        {
            // New submissions start editable: Saved makes Editing true and Submitted false.
            SubmissionStatus = SubmissionStatus.Saved;
            Finalized = false;
            Active = true;

            // LinkedHashSet keeps values and rounds in insertion order while holding each element
            // once.
            Values = new LinkedHashSet<SubmissionValue>();
            Rounds = new LinkedHashSet<RoundSubmission>();
            Rankings = new List<SubmissionRanking>();
            Comments = new List<Comment>();
        }

        #region Helper properties
        /// <summary>
        /// Each helper property reads the answer whose form object has the given name; a missing
        /// answer reads as an empty string.
        /// </summary>
        public virtual string Title
        {
            get { return GetObjectStringValue("project-title"); }
        }

        public virtual string GrantType
        {
            get { return GetObjectStringValue("type-of-grant"); }
        }

        public virtual string GrantPercent
        {
            get { return GetObjectStringValue("grant-percent"); }
        }

        public virtual string NihSubmissionType
        {
            get { return GetObjectStringValue("nih-submission-type"); }
        }

        public virtual string NihInstitution
        {
            get { return GetObjectStringValue("nih-institution"); }
        }

        public virtual string NihGrantNumber
        {
            get { return GetObjectStringValue("nih-grant-number"); }
        }

        public virtual string UnfundedInfoEdNumber
        {
            get { return GetObjectStringValue("unfunded-infoed-number"); }
        }

        public virtual string PostDocYears
        {
            get { return GetObjectStringValue("post-doc-years"); }
        }

        public virtual string PostDocYearsMentor
        {
            get { return GetObjectStringValue("post-doc-years-mentor"); }
        }

        public virtual string ResearchCategory
        {
            get
            {
                var category = GetObjectStringValue("research-category");
                var other = GetObjectStringValue("research-category-other");
                // Appends the free-text "other" answer only when it is present, e.g. "Clinical"
                // with other "Genetics" gives "Clinical: Genetics". Without it, the category alone
                // is returned, and it may itself be empty.
                return StringExtensions.IsNullOrEmpty(other) ? category : string.Format("{0}: {1}", category, other);
            }
        }

        private string GetObjectStringValue(string objectName)
        {
            // Takes the first match in set order, so later values with the same name are ignored.
            // Every value's Object must be non-null, or reading Name throws.
            var value = Values.FirstOrDefault(x => x.Object.Name == objectName);
            // No match gives string.Empty rather than null; a match returns its StringValue
            // unchanged.
            return value == null ? string.Empty : value.StringValue;
        } 
        #endregion
    }
}
