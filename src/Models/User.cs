/*
 * Models an application user with profile data, role and reviewer flags, organizational links,
 * delegation relationships and audit fields, and hashes passwords. Assigning Password never keeps
 * the plain text; it derives a salted PBKDF2 hash into EncryptedPassword, and ValidatePassword
 * later recomputes the hash to compare. Principals and Delegates record delegation in both
 * directions. Clone takes a snapshot so that PrincipalsChanged and DelegatesChanged can later
 * compare the current lists against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AutoMapper;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class User : IHaveAuditInformation
    {
        public virtual int Id { get; set; }
        public virtual bool External { get; set; }
        public virtual string Login { get; set; }
        /// <summary>
        /// Effectively write-only: the getter always returns null. Each assignment stores a freshly
        /// salted hash, so setting the same password twice yields different stored strings.
        /// </summary>
        public virtual string Password
        {
            get { return null; }
            set
            {
                EncryptedPassword = EncryptPassword(value);
            }
        }
        /// <summary>
        /// Base64 of 40 bytes, a 20-byte salt followed by a 20-byte derived key, which encodes to
        /// 56 characters.
        /// </summary>
        public virtual string EncryptedPassword { get; protected set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Degrees { get; set; }
        public virtual string Email { get; set; }
        public virtual string Phone { get; set; }
        public virtual string AcademicRank { get; set; }
        public virtual string Gender { get; set; }
        public virtual string Race { get; set; }
        public virtual string Ethnicity { get; set; }
        public virtual OrganizationalUnit Department { get; set; }
        public virtual OrganizationalUnit Division { get; set; }
        public virtual OrganizationalUnit GrantOrganizationalUnit { get; set; }
        public virtual string DepartmentName { get; set; }
        public virtual string DepartmentChief { get; set; }
        public virtual string DepartmentCode { get; set; }
        public virtual string GrantAdmin { get; set; }
        public virtual string GrantAdminEmail { get; set; }
        public virtual string GrantAdminPhone { get; set; }
        public virtual string Mentor { get; set; }
        public virtual string MentorEmail { get; set; }
        public virtual bool SelfAdmin { get; set; }
        public virtual string AdminAssistant { get; set; }
        public virtual string AdminAssistantEmail { get; set; }
        public virtual bool Administrator { get; set; }
        public virtual bool Reviewer { get; set; }
        public virtual bool ReviewerRequested { get; set; }
        public virtual bool Applicant { get; set; }
        public virtual bool ProfileComplete { get; set; }
        public virtual bool Active { get; set; }
        public virtual bool InterestInReviewing { get; set; }
        public virtual bool ClinicalResearcher { get; set; }
        public virtual bool BasicResearcher { get; set; }
        public virtual bool OutcomesResearcher { get; set; }
        public virtual string Biosketch { get; set; }
        public virtual bool NihStudyExperience { get; set; }
        public virtual string NihStudyExperienceList { get; set; }
        public virtual string ReviewerReasons { get; set; }
        public virtual string SundryFundNumber { get; set; }
        public virtual DateTime? DateApprovedAsReviewer { get; set; }
        public virtual int? ReviewerRating { get; set; }
        public virtual bool ReviewerCoChair { get; set; }
        public virtual string CommentsAboutReviewer { get; set; }
        public virtual bool ReviewClaflin { get; set; }
        public virtual bool ReviewGoodman { get; set; }
        public virtual bool ReviewMartin { get; set; }
        public virtual bool ReviewMaoPsda { get; set; }
        public virtual bool ReviewMghMit { get; set; }
        public virtual bool ReviewScholars { get; set; }
        public virtual bool ReviewFmd { get; set; }
        public virtual bool ReviewTosteson { get; set; }
        public virtual bool ReviewCarreras { get; set; }
        public virtual bool ReviewEllison { get; set; }
        public virtual bool ReviewPew { get; set; }
        public virtual bool ReviewSmith { get; set; }
        public virtual bool ReviewDeliberative { get; set; }
        public virtual bool ReviewSacAbstracts { get; set; }
        public virtual bool ReviewNih { get; set; }
        public virtual bool ReviewHood { get; set; }
        public virtual bool ReviewLandenberger { get; set; }
        public virtual bool ReviewMallinckrodt { get; set; }
        public virtual bool ReviewPathways { get; set; }
        public virtual IList<User> Principals { get; set; }
        public virtual IList<User> Delegates { get; set; }
        public virtual IList<OrganizationalUnit> ThematicCenters { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual DateTime UpdatedAt { get; set; }
        public virtual User UpdatedBy { get; set; }

        /// <summary>
        /// Starting the lists empty lets Delegate, Clone and the change checks enumerate them on a
        /// new user without null checks.
        /// </summary>
        public User()
        {
            Principals = new List<User>();
            Delegates = new List<User>();
            ThematicCenters = new List<OrganizationalUnit>();
        }

        public virtual string FirstNameLastName
        {
            get
            {
                // String.Format turns null into empty text, and Trim removes the leftover space,
                // e.g. FirstName "Ann" with LastName null gives "Ann".
                return String.Format("{0} {1}", FirstName, LastName).Trim();
            }
        }

        public virtual string FullName
        {
            get
            {
                // Trim only strips the outer spaces, so a missing first name keeps the comma:
                // LastName "Lee" alone gives "Lee,".
                return String.Format("{0}, {1}", LastName, FirstName).Trim();
            }
        }

        public virtual string FullNameAndDegrees
        {
            get
            {
                // When Degrees is empty the trailing space is trimmed, e.g. "Lee, Ann".
                return string.Format("{0}, {1} {2}", LastName, FirstName, Degrees).Trim();
            }
        }

        public virtual bool Delegate
        {
            get
            {
                // True when Principals holds at least one user.
                return Principals.Count > 0;
            }
        }

        public virtual User Clone()
        {
            var clone = new User();
            Mapper.Map(this, clone);

            // The loops add the same User instances, not copies, to the clone's Principals and
            // Delegates one by one.
            foreach (var principal in Principals)
            {
                clone.Principals.Add(principal);
            }
            foreach (var user in Delegates)
            {
                clone.Delegates.Add(user);
            }
            return clone;
        }

        public virtual bool PrincipalsChanged(User previousState)
        {
            // This is a set difference in both directions, so reordering does not count as a
            // change. Previous [A,B] against now [B,A] gives false, and now [A] gives true because
            // B was removed. User does not override equality here, so elements are compared by
            // reference. previousState must not be null.
            var added = Principals.Except(previousState.Principals).ToList();
            var removed = previousState.Principals.Except(Principals).ToList();

            if (added.Count > 0 || removed.Count > 0) return true;
            else return false;
        }

        public virtual bool DelegatesChanged(User previousState)
        {
            // This is the same two-way set comparison as PrincipalsChanged, applied to Delegates.
            var added = Delegates.Except(previousState.Delegates).ToList();
            var removed = previousState.Delegates.Except(Delegates).ToList();

            if (added.Count > 0 || removed.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Uses Rfc2898DeriveBytes with its default iteration count and hash. ValidatePassword must
        /// derive with the same settings, or stored hashes stop matching.
        /// </summary>
        public virtual string EncryptPassword(string password)
        {
            var derivedPassword = new Rfc2898DeriveBytes(password, 20); //generate a 20-byte salt
            var salt = derivedPassword.Salt;
            var derived = derivedPassword.GetBytes(20); //derive a 20-byte key
            // Salt goes first and the key second, and ValidatePassword splits the stored value by
            // this 20+20 byte layout.
            var combined = salt.Concat(derived).ToArray();
            var encoded = Convert.ToBase64String(combined);
            return encoded;
        }

        public virtual bool ValidatePassword(string password)
        {
            // This throws if EncryptedPassword is null or not Base64, as for a user whose Password
            // was never assigned.
            var combined = Convert.FromBase64String(EncryptedPassword);
            var salt = combined.Take(20).ToArray();
            var oldDerived = combined.Skip(20).Take(20).ToArray();
            // Rederiving with the stored salt gives the same 20 bytes for the same password, so
            // equal sequences mean the password matches.
            var newDerivedPassword = new Rfc2898DeriveBytes(password, salt);
            var newDerived = newDerivedPassword.GetBytes(20);
            return oldDerived.SequenceEqual(newDerived);
        }
    }
}
