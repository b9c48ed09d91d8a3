/*
 * Fluent NHibernate mapping of DynamicReportExpression rows in Gm_DynamicReportExpressions, each
 * tied to its report through DynamicReportId.
 */
using FluentNHibernate.Mapping;
using NHibernate;

namespace ZalmeTra.App.Models.Mappings
{
    public class DynamicReportExpressionMap : ClassMap<DynamicReportExpression>
    {
		public DynamicReportExpressionMap()
        {
            Table("Gm_DynamicReportExpressions");
            
            Id(x => x.Id).Column("DynamicReportExpressionId");
            // Map without a column name uses a column named like the property, so the table needs
            // a column for each of these fields.
            Map(x => x.Invert);
            Map(x => x.OpenBracket);
            Map(x => x.Scope);
            Map(x => x.FieldName);
            Map(x => x.StringValue);
            Map(x => x.DecimalMinValue);
            Map(x => x.DecimalMaxValue);
            Map(x => x.DateMinValue);
            Map(x => x.DateMaxValue);
            Map(x => x.CloseBracket);
            Map(x => x.BooleanOperator);
            Map(x => x.Position);
            References(x => x.Report).Column("DynamicReportId");
                        
        }
    }
}
