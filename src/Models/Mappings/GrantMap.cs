/*
 * Maps the Grant entity onto the Gm_Grants table with FluentNHibernate, keyed by the GrantId
 * column. Properties with no explicit column name map to a column of the same name. The long
 * texts, such as the description, messages and email templates, use the StringClob type. The grant
 * points at its grant type and at the users who created and last updated it, and owns form and
 * round collections whose rows carry GrantId.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class GrantMap : ClassMap<Grant>
    {
        public GrantMap()
        {
            Table("Gm_Grants");
            // The entity property is Id but the key column is GrantId, the same column the Forms
            // and Rounds collections use as their foreign key.
            Id(x => x.Id).Column("GrantId");

            Map(x => x.Name);
            Map(x => x.FriendlyUrl);
            Map(x => x.ApplicationStartDate);
            Map(x => x.ApplicationEndDate);
            Map(x => x.ApplicationAcceptanceEndDate);
            Map(x => x.ApplicationPeriodCompleteMessage);
            Map(x => x.ReviewMeetingDateOne);
            Map(x => x.ReviewMeetingDateTwo);
            Map(x => x.ReviewMeetingDateThree);
            Map(x => x.ReviewMeetingDateFour);
            Map(x => x.ReviewMeetingDateFive);
            Map(x => x.ApprovedByDate);
            Map(x => x.Live);
            Map(x => x.AdminActive);
            Map(x => x.SendNotifications);
            Map(x => x.ShowDates);
            Map(x => x.ShowGrantType);
            Map(x => x.ShowGrantPercent);
            // StringClob maps the text to a large character column, so these texts are not held to
            // the default string length.
            Map(x => x.Description).CustomType("StringClob");
            Map(x => x.ConfirmationMessage).CustomType("StringClob");

            Map(x => x.TotalAnnualCosts);
            Map(x => x.AnnualDirectCosts);
            Map(x => x.AnnualIndirectCosts);
            Map(x => x.TotalAwardAmount);
            Map(x => x.TotalDirectCosts);
            Map(x => x.TotalIndirectCosts);
            Map(x => x.AwardDurationYears);
            Map(x => x.AwardStart);
            Map(x => x.AwardEnd);
            Map(x => x.SponsorName);
            Map(x => x.SponsorEmail);
            Map(x => x.SentStipendRequestToRm);
            Map(x => x.ReviewStipendAmount);
            Map(x => x.IdcPercent);

            Map(x => x.RegretsEmailSubject);
            Map(x => x.RegretsEmailTemplate).CustomType("StringClob");
            Map(x => x.RegretsToDepartmentChief);
            Map(x => x.RegretsToFinanceAdmin);
            Map(x => x.RegretsToSponsor);
            Map(x => x.RegretsToGrantAdmin);
            Map(x => x.RegretsToMentor);
            Map(x => x.RegretsToAdminAssistant);

            Map(x => x.AwardEmailSubject);
            Map(x => x.AwardEmailTemplate).CustomType("StringClob");
            Map(x => x.AwardToDepartmentChief);
            Map(x => x.AwardToFinanceAdmin);
            Map(x => x.AwardToSponsor);
            Map(x => x.AwardToGrantAdmin);
            Map(x => x.AwardToMentor);
            Map(x => x.AwardToAdminAssistant);
            Map(x => x.AwardToThematicCenterDirector);
            Map(x => x.AwardToUnitChief);

            Map(x => x.ConfidentialUploadEmailSubject);
            Map(x => x.ConfidentialUploadEmailTemplate).CustomType("StringClob");

            References(x => x.GrantType).Column("GrantTypeId");

            // Inverse means the grant does not write GrantId itself, so each form must reference
            // its grant for the key to be saved. AllDeleteOrphan carries saves and deletes of the
            // grant on to its forms, and deletes a form once it is removed from the collection.
            HasMany(x => x.Forms)
                .KeyColumn("GrantId")
                .Inverse()
                .Cascade.AllDeleteOrphan();

            // Only DeleteOrphan is set here, unlike Forms, so a round removed from the collection
            // is deleted. The key is likewise written from the round side.
            HasMany(x => x.Rounds)
                .KeyColumn("GrantId")
                .Inverse()
                .Cascade.DeleteOrphan();

            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
