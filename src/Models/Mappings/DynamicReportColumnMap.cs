/*
 * Fluent NHibernate mapping of DynamicReportColumn to Gm_DynamicReportColumns, keyed on
 * DynamicReportColumnId, with scope, field name and position columns and a link to its report.
 */
using FluentNHibernate.Mapping;
using NHibernate;

namespace ZalmeTra.App.Models.Mappings
{
    public class DynamicReportColumnMap : ClassMap<DynamicReportColumn>
    {
		public DynamicReportColumnMap()
        {
            Table("Gm_DynamicReportColumns");
            
            Id(x => x.Id).Column("DynamicReportColumnId");
            Map(x => x.Scope);
            Map(x => x.FieldName);
            Map(x => x.Position);
            References(x => x.Report).Column("DynamicReportId");
                        
        }
    }
}
