/*
 * Fluent NHibernate mapping for OrganizationalUnit onto the Gm_OrganizationalUnits table, with a
 * self-referencing parent/child tree keyed by ParentId.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class OrganizationalUnitMap : ClassMap<OrganizationalUnit>
    {
        public OrganizationalUnitMap()
        {
            Table("Gm_OrganizationalUnits");

            Id(x => x.Id)
                .Column("OrganizationalUnitId");
            // Type is stored through the OrganizationalUnitType custom type.
            Map(x => x.Type)
                .CustomType<OrganizationalUnitType>();
            Map(x => x.Name);            
            Map(x => x.Code);
            Map(x => x.ChiefFirstName);
            Map(x => x.ChiefLastName);
            Map(x => x.ChiefEmail);
            Map(x => x.Active);
            Map(x => x.Editable);
            Map(x => x.Position);

            // The parent is a many-to-one on ParentId.
            References(x => x.Parent)
                .Column("ParentId");
            // Inverse makes the Parent reference the side that writes ParentId, so adding to
            // Children alone doesn't set the column.
            HasMany(x => x.Children)
                .KeyColumn("ParentId")
                .Inverse();
        }
    }
}
