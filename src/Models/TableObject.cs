/*
 * Model of a table form object made of several TextBoxField cells, with its properties stored as
 * JSON. Clone maps the object with AutoMapper and then appends a separate clone of each original
 * field, pointed at the new object.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.Models
{
    public class TableObject : FormObjectBase, IMultipleFieldFormObject<TextBoxField, TableObjectProperties>
    {
        public virtual IList<TextBoxField> Fields { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return Helpers.JsonHelper.Serialize(this.Properties);
            }
            set
            {
                this.Properties = Helpers.JsonHelper.Deserialize<TableObjectProperties>(value);
            }
        }
        public virtual TableObjectProperties Properties { get; set; }

        public TableObject()
            : base()
        {
            this.ObjectType = "TableObject";
            // Starts with an empty list, so a new object has an empty Fields list rather than
            // null.
            this.Fields = new List<TextBoxField>();
        }

        public virtual IFormObject Clone()
        {
            var newObject = new TableObject();
            AutoMapper.Mapper.Map(this, newObject);

            // Clones each field from the original, re-parents it to newObject, and adds it,
            // keeping the original field order.
            foreach(var field in this.Fields)
            {
                TextBoxField newField = (TextBoxField)field.Clone();
                newField.FormObject = newObject;

                newObject.Fields.Add(newField);
            }

            return newObject;
        }
    }
}
