/*
 * Describes a single-line text box form field, with its width and placeholder kept in a
 * TextBoxFieldProperties object that can be exchanged as JSON through PropertiesJson.
 * FormBuilderMarkup turns those settings into a disabled text input for the form builder, and
 * Clone copies the field with AutoMapper.
 */
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;
using System.Text;
using System.Xml;

namespace ZalmeTra.App.Models
{
    public class TextBoxField : FormFieldBase, IFormField
    {
        private TextBoxFieldProperties _properties;

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return JsonHelper.Serialize(Properties);
            }
            set
            {
                Properties = JsonHelper.Deserialize<TextBoxFieldProperties>(value);
            }
        }

        public virtual TextBoxFieldProperties Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }

        /// <summary>
        /// The id is "Field" followed by Id, so Id 12 gives "Field12". XmlWriter escapes the
        /// attribute values. Properties must be set, or reading PlaceHolder throws
        /// NullReferenceException.
        /// </summary>
        public virtual string FormBuilderMarkup()
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings() { OmitXmlDeclaration = true };

            XmlWriter writer = XmlWriter.Create(builder, settings);

            writer.WriteStartElement("input");

            writer.WriteAttributeString("type", "text");
            writer.WriteAttributeString("id", "Field" + Id);
            writer.WriteAttributeString("disabled", "true");
            writer.WriteAttributeString("placeholder", Properties.PlaceHolder);
            writer.WriteAttributeString("style", string.Format("width: {0}px;", Properties.Width));

            writer.WriteEndElement();

            // Without this flush, the buffered element may be missing from the returned string.
            writer.Flush();

            return builder.ToString();
        }

        public TextBoxField()
        {
            FieldType = "TextBoxField";
        }

        public virtual IFormField Clone() {
            TextBoxField clone = new TextBoxField();
            // Relies on a TextBoxField-to-TextBoxField map in AutoMapper's static configuration.
            AutoMapper.Mapper.Map<TextBoxField, TextBoxField>(this, clone);
            return clone;
        }
    }
}
