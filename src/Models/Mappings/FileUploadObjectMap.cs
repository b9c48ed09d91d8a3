/*
 * Maps a file-upload object's one-to-one Field through the field's FormObject reference, with all
 * operations cascading, and stores its properties JSON in the Properties column.
 */
using FluentNHibernate.Mapping;

namespace ZalmeTra.App.Models.Mappings
{
    public class FileUploadObjectMap : SubclassMap<FileUploadObject>
    {
        public FileUploadObjectMap()
            : base()
        {
            HasOne(x => x.Field).PropertyRef(x => x.FormObject).Cascade.All();
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
