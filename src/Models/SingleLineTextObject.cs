using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// A single text box form object whose submitted value lives in its one TextBoxField.
    /// </summary>
    public class SingleLineTextObject : FormObjectBase, ISingleFieldFormObject<TextBoxField, SingleLineTextObjectProperties>
    {
        /// <summary>
        /// This object's associated <see cref="ZalmeTra.App.Models.TextBoxField">TextBoxField</see>
        /// This field will hold the submitted value of this object.
        /// </summary>
        public virtual TextBoxField Field { get; set; }

        /// <summary>
        /// The stored JSON representation of this object's <see cref="Properties">Properties</see>.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            // Properties are persisted only through this JSON string, so NHibernate reads and
            // writes them via these accessors; changing the settings class changes what old rows
            // deserialize into.
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<SingleLineTextObjectProperties>(value); }
        }

        /// <summary>
        /// The associated display and validation properties for this object.
        /// </summary>
        public virtual SingleLineTextObjectProperties Properties { get; set; }

        public SingleLineTextObject()
        {
            // Must match the class name, since ObjectTypeDisplay derives its text from this value.
            ObjectType = "SingleLineTextObject";
        }

        /// <summary>
        /// Creates and returns an identical copy of the current <see cref="SingleLineTextObject"/> as a <see cref="SingleLineTextObject">SingleLineTextObject</see>.
        /// Identical except for the cloned object will not have an ID, potentially not have a <see cref="Form"/> that it belongs to, and will have a new <see cref="SingleLineTextObject#Field">Field</see>.
        /// </summary>
        /// <returns>
        ///     An identical copy of the current <see cref="SingleLineTextObject"/> as a <see cref="SingleLineTextObject">SingleLineTextObject</see>,
        ///     but without an ID, potentially without a <see cref="Form"/> that it belongs to, and with a new <see cref="SingleLineTextObject#Field">Field</see>.
        /// </returns>
        public virtual IFormObject Clone()
        {
            var singleLineTextObject = new SingleLineTextObject();

            // AutoMapper copies this object's values onto the new instance; what is copied or
            // skipped depends on the configured map.
            AutoMapper.Mapper.Map(this, singleLineTextObject);
            // Points the copied field back at the clone so it does not still reference the
            // original object; this throws if the mapped Field is null.
            singleLineTextObject.Field.FormObject = singleLineTextObject;

            return singleLineTextObject;
        }
    }
}
