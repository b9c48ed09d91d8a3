using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    /// <summary>
    /// A form object for an email address, backed by a single TextBoxField that holds the submitted
    /// value.
    /// </summary>
    public class EmailAddressObject : FormObjectBase, ISingleFieldFormObject<TextBoxField, EmailAddressObjectProperties>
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
            // Only this JSON string is persisted, so the property setter runs whenever NHibernate
            // loads a row and the getter re-serializes on every save.
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<EmailAddressObjectProperties>(value); }
        }

        /// <summary>
        /// The associated display and validation properties for this object.
        /// </summary>
        public virtual EmailAddressObjectProperties Properties { get; set; }

        public EmailAddressObject()
        {
            // Must match the class name, since ObjectTypeDisplay derives from it, giving "Email
            // Address".
            ObjectType = "EmailAddressObject";
        }

        /// <summary>
        /// Creates and returns an identical copy of the current <see cref="EmailAddressObject"/> as a <see cref="EmailAddressObject">EmailAddressObject</see>.
        /// Identical except for the cloned object will not have an ID, potentially not have a <see cref="Form"/> that it belongs to, and will have a new <see cref="EmailAddressObject#Field">Field</see>.
        /// </summary>
        /// <returns>
        ///     An identical copy of the current <see cref="EmailAddressObject"/> as a <see cref="EmailAddressObject">EmailAddressObject</see>,
        ///     but without an ID, potentially without a <see cref="Form"/> that it belongs to, and with a new <see cref="EmailAddressObject#Field">Field</see>.
        /// </returns>
        public virtual IFormObject Clone()
        {
            var emailAddressObject = new EmailAddressObject();
            
            // Fills the new instance from this one through the configured AutoMapper map.
            AutoMapper.Mapper.Map(this, emailAddressObject);
            // Repoints the copied field's back-reference at the clone so the one-to-one link
            // targets the new object; this throws if Field was not mapped.
            emailAddressObject.Field.FormObject = emailAddressObject;

            return emailAddressObject;
        }
    }
}
