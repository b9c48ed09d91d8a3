/*
 * Maps RankWeight to the Gm_RankWeights table with RankWeightId as key. Plain properties map to
 * same-named columns by the Fluent NHibernate default, and the group and user references map to
 * foreign-key columns.
 */
using System.Web;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class RankWeightMap : ClassMap<RankWeight>
    {
        public RankWeightMap()
        {
            Table("Gm_RankWeights");

            Id(x => x.Id).Column("RankWeightId");

            Map(x => x.Position);
            Map(x => x.Weight);

            References(x => x.Group).Column("GroupId");

            Map(x => x.CreatedAt);
            References(x => x.CreatedBy).Column("CreatedByUserId");
            Map(x => x.UpdatedAt);
            References(x => x.UpdatedBy).Column("UpdatedByUserId");
        }
    }
}
