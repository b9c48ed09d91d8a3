/*
 * Defines a form object whose settings live in a typed Properties object and persist as JSON
 * through PropertiesJson.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;
using AutoMapper;

namespace ZalmeTra.App.Models
{
    public class PdfAnchorObject : FormObjectBase, IStaticFormObject<PdfAnchorObjectProperties>
    {
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            // Serialized on every read, so the stored text reflects the current Properties;
            // JsonIgnore keeps it out of the object's own JSON.
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<PdfAnchorObjectProperties>(value); }
        }

        public virtual PdfAnchorObjectProperties Properties { get; set; }

        public PdfAnchorObject()
        {
            ObjectType = "PdfAnchorObject";
        }

        public virtual IFormObject Clone()
        {
            var clone = new PdfAnchorObject();
            // Copies onto the new instance through AutoMapper, so what gets copied depends on the
            // mapping configured for this type.
            Mapper.Map(this, clone);
            return clone;
        }
    }
}
