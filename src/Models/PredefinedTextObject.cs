/*
 * Defines a static form object that keeps its predefined-text settings in a
 * PredefinedTextObjectProperties object, readable and replaceable as JSON through PropertiesJson.
 * The constructor tags it with ObjectType "PredefinedTextObject", and Clone copies it with
 * AutoMapper.
 */
using AutoMapper;
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class PredefinedTextObject : FormObjectBase, IStaticFormObject<PredefinedTextObjectProperties>
    {
        private PredefinedTextObjectProperties _Properties;

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return JsonHelper.Serialize(this.Properties);
            }
            set
            {
                Properties = JsonHelper.Deserialize<PredefinedTextObjectProperties>(value);
            }
        }
        public virtual PredefinedTextObjectProperties Properties
        {
            get { return _Properties; }
            set { _Properties = value; }
        }

        public PredefinedTextObject()
        {
            this.ObjectType = "PredefinedTextObject";
        }

        public virtual IFormObject Clone()
        {
            var clone = new PredefinedTextObject();
            // Requires a self-map for this type in AutoMapper's static configuration.
            Mapper.Map<PredefinedTextObject, PredefinedTextObject>(this, clone);

            return clone;
        }
    }
}
