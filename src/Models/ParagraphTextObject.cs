/*
 * A form object that holds a single TextAreaField and a properties object; the properties are
 * stored as a JSON string through PropertiesJson. Clone copies the object through AutoMapper and
 * then points the mapped field at the new object. The constructor sets ObjectType to the class
 * name.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class ParagraphTextObject : FormObjectBase, ISingleFieldFormObject<TextAreaField, ParagraphTextObjectProperties>
    {
        private TextAreaField field;
        private ParagraphTextObjectProperties properties;

        public virtual TextAreaField Field
        {
            get { return field; }
            set { field = value; }
        }

        /// <summary>
        /// Round-trips Properties through JsonHelper; JsonIgnore keeps the raw string out of JSON
        /// output alongside Properties.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<ParagraphTextObjectProperties>(value); }
        }

        public virtual ParagraphTextObjectProperties Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public ParagraphTextObject()
        {
            this.ObjectType = typeof(ParagraphTextObject).Name;
        }

        public virtual IFormObject Clone()
        {
            var clone = new ParagraphTextObject();
            AutoMapper.Mapper.Map(this, clone);

            // Points the field back at the clone rather than the source object; this line expects
            // Field to be set after mapping and throws NullReferenceException if it is null.
            clone.Field.FormObject = clone;
            return clone;
        }
    }
}
