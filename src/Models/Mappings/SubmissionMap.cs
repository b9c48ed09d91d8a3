/*
 * Fluent NHibernate mapping of Submission to the Gm_Submissions table. Plain properties map to
 * columns by convention, references map to the named foreign-key columns, and the child
 * collections are keyed on SubmissionId.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class SubmissionMap : ClassMap<Submission>
    {
        public SubmissionMap()
        {
            Table("Gm_Submissions");

            // The Id property is stored in the SubmissionId column.
            Id(x => x.Id).Column("SubmissionId");

            References(x => x.Form).Column("FormId");

            // Both status enums are mapped through CustomType of the enum itself.
            Map(x => x.SubmissionStatus)
            .CustomType<SubmissionStatus>();

            Map(x => x.ReviewStatus)
            .CustomType<ReviewStatus>();

            Map(x => x.Finalized);
            Map(x => x.Active);
            Map(x => x.RegretsSent);
            Map(x => x.AwardSent);

            // Inverse leaves the SubmissionId key to the child side. AllDeleteOrphan cascades
            // saves, updates and deletes to Values and deletes any value removed from the
            // collection.
            HasMany(x => x.Values).KeyColumn("SubmissionId")
            .Inverse().Cascade.AllDeleteOrphan();

            // Rounds and Comments cascade with DeleteOrphan only, so new items in them are not
            // saved through the submission.
            HasMany(x => x.Rounds).KeyColumn("SubmissionId")
            .Inverse().Cascade.DeleteOrphan();

            // Rankings are linked through the Gm_SubmissionRankings join table. Because the
            // mapping is Inverse, the join rows are written from the ranking side.
            HasManyToMany(x => x.Rankings)
            .Table("Gm_SubmissionRankings")
            .ParentKeyColumn("SubmissionId")
            .ChildKeyColumn("SubmissionRankingId")
            .Inverse()
            .Cascade.DeleteOrphan();

            HasMany(x => x.Comments).KeyColumn("SubmissionId")
            .Inverse().Cascade.DeleteOrphan();

            Map(x => x.CreatedAt);
            // Creator, target user and last updater each have their own user foreign key column.
            References(x => x.CreatedBy).Column("CreatedByUserId");
            References(x => x.CreatedFor).Column("CreatedForUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
            Map(x => x.SubmittedAt);

            // Project Details
            Map(x => x.FirstName);
            Map(x => x.LastName);
            Map(x => x.Degrees);
            Map(x => x.AcademicRank);
            Map(x => x.Department);
            Map(x => x.DepartmentChiefFirstName);
            Map(x => x.DepartmentChiefLastName);
            Map(x => x.Division);
            Map(x => x.DivisionChiefFirstName);
            Map(x => x.DivisionChiefLastName);
            Map(x => x.ThematicCenters);
            Map(x => x.ThematicCenterChiefFirstNames);
            Map(x => x.ThematicCenterChiefLastNames);
            Map(x => x.Mentor);
            Map(x => x.FiscalYear);
            Map(x => x.InfoEdNumber);
            Map(x => x.PeopleSoftNumber);
            Map(x => x.NihNominalStartDate);
            Map(x => x.GvtFundType);
            Map(x => x.AwardStartDate);
            Map(x => x.AwardEndDate);
            Map(x => x.BaseAwardAmount);
            Map(x => x.FringeBenefits);
            Map(x => x.AwardIdc);
                      
            Map(x => x.TotalAnnualCost);
            Map(x => x.AwardDurationYears);
            Map(x => x.TotalAwardAmount);
            Map(x => x.WelvirioMatch);
            Map(x => x.WelvirioIdc);
            Map(x => x.DepartmentMatch);
            Map(x => x.DepartmentIdc);

            Map(x => x.NihFundNumber);
            Map(x => x.DateOtherFundingIndicated);
            Map(x => x.DateOtherFundingReceived);
            Map(x => x.OtherFundingReceived);
            Map(x => x.OtherAwardAmount);

            Map(x => x.DateNceRequested);
            Map(x => x.NceGranted);
            Map(x => x.DateNceDecided);
            Map(x => x.ModifiedAwardEndDate);

            Map(x => x.AmountRefunded);
            Map(x => x.DateFundClosed);
            Map(x => x.FundComments);
        }
    }
}
