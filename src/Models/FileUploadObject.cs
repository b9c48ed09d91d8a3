/*
 * Form object wrapping a single file-upload field. Its Properties are stored as JSON text through
 * PropertiesJson, which is excluded from JSON output. The constructor sets ObjectType, the
 * discriminator column mapped in FormObjectBaseMap.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class FileUploadObject : FormObjectBase, ISingleFieldFormObject<FileUploadField, FileUploadObjectProperties>
    {
        public virtual FileUploadField Field { get; set; }

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<FileUploadObjectProperties>(value); }
        }

        public virtual FileUploadObjectProperties Properties { get; set; }

        public FileUploadObject()
        {
            ObjectType = "FileUploadObject";
        }

        public virtual IFormObject Clone()
        {
            var clone = new FileUploadObject();
            AutoMapper.Mapper.Map<FileUploadObject, FileUploadObject>(this, clone);
            // The copied field is pointed back at the clone rather than at the original.
            clone.Field.FormObject = clone;
            return clone;
        }
    }
}
