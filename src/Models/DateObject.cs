/*
 * A date form object with one DateField and typed properties. The properties are stored as JSON,
 * and Clone builds a copy with AutoMapper before pointing the copied field back at the copy.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class DateObject : FormObjectBase, ISingleFieldFormObject<DateField, DateObjectProperties>
    {
        public virtual DateField Field { get; set; }

        /// <summary>
        /// This is the stored string form of Properties, and JsonIgnore keeps it from appearing
        /// next to Properties in serialized output.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<DateObjectProperties>(value); }
        }
        public virtual DateObjectProperties Properties { get; set; }

        public DateObject()
        {
            ObjectType = "DateObject";
        }

        public virtual IFormObject Clone()
        {
            var clone = new DateObject();
            AutoMapper.Mapper.Map(this, clone);

            // Set parent references
            clone.Field.FormObject = clone;

            return clone;
        }
    }
}
