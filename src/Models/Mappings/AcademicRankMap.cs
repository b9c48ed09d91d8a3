/*
 * Maps academic ranks to table Gm_AcademicRanks, keyed by AcademicRankId, with name and position
 * columns.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class AcademicRankMap : ClassMap<AcademicRank>
    {
        public AcademicRankMap()
        {
            Table("Gm_AcademicRanks");

            Id(x => x.Id).Column("AcademicRankId");
            Map(x => x.Name);
            Map(x => x.Position);
        }
    }
}
