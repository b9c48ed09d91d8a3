using ZalmeTra.App.Models;
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    /// <summary>
    /// This class handles mapping the <see cref="DropDownObject"/> 
    /// model to the database through the Fluent NHibernate ORM.
    /// </summary>
    public class DropDownObjectMap : SubclassMap<DropDownObject>
    {
        /// <summary>
        /// Sets up the mapping for the <see cref="DropDownObject"/> object.
        /// </summary>
        public DropDownObjectMap()
        {
            // One-to-one joined on the field's FormObject reference rather than the primary key,
            // and cascading all operations so saving or deleting the object does the same to its
            // field.
            HasOne(x => x.Field)
                .PropertyRef(x => x.FormObject)
                .Cascade.All();

            // Stored as a large text column, because serialized properties can exceed a normal
            // string column length.
            Map(x => x.PropertiesJson)
                .Column("Properties")
                .CustomType("StringClob");
        }
    }
}
