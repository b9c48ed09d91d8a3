/*
 * Fluent NHibernate mapping of DynamicReport to Gm_DynamicReports, keyed by DynamicReportId.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings {
    public class DynamicReportMap : ClassMap<DynamicReport> {
        public DynamicReportMap() {
            Table("Gm_DynamicReports");
            Id(x => x.Id).Column("DynamicReportId");
            Map(x => x.Title);
            Map(x => x.UniqueRowsOnly);
            Map(x => x.Saved);
            // Inverse leaves the DynamicReportId foreign key to the child side; AllDeleteOrphan
            // saves and deletes children with the report and deletes any removed from the
            // collection.
            HasMany(x => x.Expressions).KeyColumn("DynamicReportId").Inverse().Cascade.AllDeleteOrphan();
            HasMany(x => x.Columns).KeyColumn("DynamicReportId").Inverse().Cascade.AllDeleteOrphan();
            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
