/*
 * A form object that has no input field and holds only a properties object. Its properties are
 * stored as a JSON string through PropertiesJson. Clone copies the object through AutoMapper, and
 * the constructor sets ObjectType to the class name.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class LineBreakObject : FormObjectBase, IStaticFormObject<LineBreakObjectProperties>
    {
        private LineBreakObjectProperties properties;

        /// <summary>
        /// Round-trips Properties through JsonHelper; JsonIgnore keeps this raw string out of JSON
        /// output, so Properties is not emitted twice.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<LineBreakObjectProperties>(value); }
        }

        public virtual LineBreakObjectProperties Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public LineBreakObject()
        {
            this.ObjectType = typeof(LineBreakObject).Name;
        }

        public virtual IFormObject Clone()
        {
            var clone = new LineBreakObject();
            AutoMapper.Mapper.Map(this, clone);

            return clone;
        }
    }
}
