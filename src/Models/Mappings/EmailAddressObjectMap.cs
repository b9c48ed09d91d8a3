/*
 * Maps the email-address form object subclass, with a cascaded one-to-one field and its properties
 * JSON stored as a large string.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class EmailAddressObjectMap : SubclassMap<EmailAddressObject>
    {
        public EmailAddressObjectMap()
        {
            HasOne(x => x.Field).PropertyRef(x => x.FormObject).Cascade.All();
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
