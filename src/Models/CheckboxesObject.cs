/*
 * Checkbox group form object whose settings persist as JSON through PropertiesJson and whose
 * checkboxes are child fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalmeTra.App.Helpers;
using AutoMapper;

namespace ZalmeTra.App.Models
{
    public class CheckboxesObject : FormObjectBase, IMultipleFieldFormObject<CheckboxField, CheckboxesObjectProperties>
    {
        [JsonIgnore]
        public virtual string PropertiesJson { 
            // Reading serializes Properties each time; writing replaces Properties entirely.
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<CheckboxesObjectProperties>(value); }
        }
        public virtual IList<CheckboxField> Fields { get; set; }
        public virtual CheckboxesObjectProperties Properties { get; set; }

        public CheckboxesObject()
            : base()
        {
            this.ObjectType = "CheckboxesObject";
            this.Fields = new List<CheckboxField>();
        }

        public virtual IFormObject Clone()
        {
            CheckboxesObject clone = new CheckboxesObject();
            Mapper.Map(this, clone);

            // need to manually clone fields and fix reference
            foreach (var field in Fields)
            {
                // After Mapper.Map fills the clone, each field is cloned separately and
                // re-parented, so the copy's fields point at the copy rather than the original.
                CheckboxField newField = (CheckboxField) field.Clone();
                newField.FormObject = clone;
                clone.Fields.Add(newField);
            }
            
            return clone;
        }
    }
}
