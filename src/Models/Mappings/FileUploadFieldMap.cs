/*
 * Stores FileUploadField's JSON settings, via PropertiesJson, in the Properties column as a
 * StringClob.
 */
using FluentNHibernate.Mapping;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Models.Mappings
{
    public class FileUploadFieldMap : SubclassMap<FileUploadField>
    {
        public FileUploadFieldMap()
        {
            Map(x => x.PropertiesJson).Column("Properties").CustomType("StringClob");
        }
    }
}
