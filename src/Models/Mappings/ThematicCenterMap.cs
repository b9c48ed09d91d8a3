/*
 * Maps ThematicCenter to the Gm_ThematicCenters table, keyed by ThematicCenterId, with its four
 * plain properties in same-named columns.
 */
using System.Web;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class ThematicCenterMap : ClassMap<ThematicCenter>
    {
        public ThematicCenterMap()
        {
            Table("Gm_ThematicCenters");

            Id(x => x.Id).Column("ThematicCenterId");

            Map(x => x.Name);
            Map(x => x.Active);
            Map(x => x.Position);
            Map(x => x.Editable);
        }
    }
}
