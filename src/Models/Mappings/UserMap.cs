/*
 * Maps the User entity to the Gm_Users table with UserId as its key. Properties mapped without a
 * column name use the property name as the column. Three references and the audit fields hold
 * foreign keys to other tables or to other users. Delegation between users uses one join table
 * read in both directions. Thematic centers are linked through their own join table. None of the
 * collections cascade.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings {
    public class UserMap : ClassMap<User> {
        public UserMap() {
            Table("Gm_Users");
            Id(x => x.Id).Column("UserId");
            // External is back-quoted, so NHibernate quotes the column name for the database as written.
            Map(x => x.External).Column("`External`");
            Map(x => x.Login);
            Map(x => x.EncryptedPassword);
            Map(x => x.FirstName);
            Map(x => x.LastName);
            Map(x => x.Degrees);
            Map(x => x.Email);
            Map(x => x.Phone);
            Map(x => x.AcademicRank);
            Map(x => x.Gender);
            Map(x => x.Race);
            Map(x => x.Ethnicity);
            // Each reference stores only the named foreign key column, and loads the related
            // entity through it.
            References(x => x.Department).Column("DepartmentId");
            References(x => x.Division).Column("DivisionId");
            References(x => x.GrantOrganizationalUnit).Column("GrantOrganizationalUnitId");
            Map(x => x.DepartmentName);
            Map(x => x.DepartmentChief);
            Map(x => x.DepartmentCode);
            Map(x => x.GrantAdmin);
            Map(x => x.GrantAdminEmail);
            Map(x => x.GrantAdminPhone);
            Map(x => x.Mentor);
            Map(x => x.MentorEmail);
            Map(x => x.SelfAdmin);
            Map(x => x.AdminAssistant);
            Map(x => x.AdminAssistantEmail);
            Map(x => x.Administrator);
            Map(x => x.Reviewer);
            Map(x => x.ReviewerRequested);
            Map(x => x.Applicant);
            Map(x => x.ProfileComplete);
            Map(x => x.Active);
            Map(x => x.InterestInReviewing);
            Map(x => x.ClinicalResearcher);
            Map(x => x.BasicResearcher);
            Map(x => x.OutcomesResearcher);
            Map(x => x.Biosketch);
            Map(x => x.NihStudyExperience);
            Map(x => x.NihStudyExperienceList);
            Map(x => x.ReviewerReasons);
            Map(x => x.SundryFundNumber);
            Map(x => x.DateApprovedAsReviewer);
            Map(x => x.ReviewerRating);
            Map(x => x.ReviewerCoChair);
            Map(x => x.CommentsAboutReviewer);
            Map(x => x.ReviewClaflin);
            Map(x => x.ReviewGoodman);
            Map(x => x.ReviewMartin);
            Map(x => x.ReviewMaoPsda);
            Map(x => x.ReviewMghMit);
            Map(x => x.ReviewScholars);
            Map(x => x.ReviewFmd);
            Map(x => x.ReviewTosteson);
            Map(x => x.ReviewCarreras);
            Map(x => x.ReviewEllison);
            Map(x => x.ReviewPew);
            Map(x => x.ReviewSmith);
            Map(x => x.ReviewDeliberative);
            Map(x => x.ReviewSacAbstracts);
            Map(x => x.ReviewNih);
            Map(x => x.ReviewHood);
            Map(x => x.ReviewLandenberger);
            Map(x => x.ReviewMallinckrodt);
            Map(x => x.ReviewPathways);

            // Principals and Delegates share Gm_Delegations with the key columns swapped, so one
            // row links a delegate to a principal and appears in both users' collections.
            // Cascade.None means related users are never saved or deleted along with this one.
            HasManyToMany(x => x.Principals)
                .Table("Gm_Delegations")
                .ParentKeyColumn("DelegateUserId")
                .ChildKeyColumn("PrincipalUserId")
                .Cascade.None();
            HasManyToMany(x => x.Delegates)
                .Table("Gm_Delegations")
                .ParentKeyColumn("PrincipalUserId")
                .ChildKeyColumn("DelegateUserId")
                .Cascade.None();
            // Links users to thematic centers through Gm_UserThematicCenters. Centers must be
            // saved on their own before they are added here.
            HasManyToMany(x => x.ThematicCenters)
                .Table("Gm_UserThematicCenters")
                .ParentKeyColumn("UserId")
                .ChildKeyColumn("ThematicCenterId")
                .Cascade.None();
            Map(x => x.CreatedAt);
            // CreatedBy and UpdatedBy point back at rows of this same Gm_Users table.
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
