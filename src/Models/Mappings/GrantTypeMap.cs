/*
 * Fluent NHibernate mapping of GrantType to Gm_GrantTypes, keyed by GrantTypeId, with Name, Active
 * and Position columns.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings {
    public class GrantTypeMap : ClassMap<GrantType> {
        public GrantTypeMap() {
            Table("Gm_GrantTypes");
            Id(x => x.Id).Column("GrantTypeId");
            Map(x => x.Name);
            Map(x => x.Active);
            Map(x => x.Position);
        }
    }
}
