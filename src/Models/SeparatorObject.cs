/*
 * Form object whose only state beyond the base class is a properties bag, and which has no fields.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models {
    public class SeparatorObject : FormObjectBase, IStaticFormObject<SeparatorObjectProperties> {
        private SeparatorObjectProperties _properties;

        /// <summary>
        /// JsonIgnore keeps this string out of JSON output, where Properties already appears.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson {
            get {
                // The getter serializes the current Properties through JsonHelper on every read.
                return JsonHelper.Serialize(Properties);
            }
            set {
                // Assigning JSON replaces Properties entirely with a newly deserialized object.
                Properties = JsonHelper.Deserialize<SeparatorObjectProperties>(value);
            }
        }

        public virtual SeparatorObjectProperties Properties {
            get { return _properties; }
            set { _properties = value; }
        }

        public SeparatorObject() {
            // ObjectType is set to the class name string, identifying this object kind.
            ObjectType = "SeparatorObject";
        }

        public virtual IFormObject Clone() {

            SeparatorObject newSeparatorObject = new SeparatorObject();
            // Clone fills a fresh instance from this one with the static AutoMapper mapper, and
            // returns it as IFormObject.
            AutoMapper.Mapper.Map<SeparatorObject, SeparatorObject>(this, newSeparatorObject);
            return newSeparatorObject;
        }
    }
}
