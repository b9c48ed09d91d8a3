/*
 * Persistable model of a drop-down form object that holds one DropDownField and its properties;
 * the properties are stored as JSON. Clone copies the object with AutoMapper and then resets the
 * back-references inside the copy.
 */
namespace ZalmeTra.App.Models
{
    public class DropDownObject : FormObjectBase, ISingleFieldFormObject<DropDownField, DropDownObjectProperties>
    {
        public virtual DropDownField Field { get; set; }

        /// <summary>
        /// JsonIgnore keeps this text out of the object's own JSON. Setting it replaces Properties
        /// with a freshly deserialized instance.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
               return Helpers.JsonHelper.Serialize(this.Properties);
            }
            set
            {
                this.Properties = Helpers.JsonHelper.Deserialize<DropDownObjectProperties>(value);
            }
        }
        public virtual DropDownObjectProperties Properties { get; set; }

        public DropDownObject()
            : base()
        {
            this.ObjectType = "DropDownObject";
        }

        public virtual IFormObject Clone()
        {
            var newObject = new DropDownObject();
            AutoMapper.Mapper.Map(this, newObject);

            // Points the copied field, and then each of its choices, back at the copy. Field must
            // be non-null at this point.
            newObject.Field.FormObject = newObject;

            foreach(var choice in newObject.Field.Choices)
            {
                choice.Field = newObject.Field;
            }

            return newObject;
        }
    }
}
