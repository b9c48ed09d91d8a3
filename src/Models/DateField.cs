/*
 * Describes a date form field whose settings, a pixel width and placeholder text, live in a
 * DateFieldProperties object that can also be read or replaced as a JSON string. FormBuilderMarkup
 * renders those settings as a disabled text input for the form builder. Clone copies the field
 * through AutoMapper onto a fresh instance.
 */
using System.Text;
using System.Xml;
using AutoMapper;
using ZalmeTra.App.Helpers;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class DateFieldProperties : IFormFieldProperties
    {
        public int Width { get; set; }
        public string PlaceHolder { get; set; }
    }

    public class DateField : FormFieldBase, IFormField
    {
        private DateFieldProperties _Properties;

        /// <summary>
        /// Newtonsoft skips this property, so serializing the field emits the settings only through
        /// Properties. Getting it serializes Properties, and setting it replaces Properties with a
        /// newly deserialized object.
        /// </summary>
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return JsonHelper.Serialize(this.Properties);
            }
            set
            {
                Properties = JsonHelper.Deserialize<DateFieldProperties>(value);
            }
        }
        public virtual DateFieldProperties Properties
        {
            get { return _Properties; }
            set { _Properties = value; }
        }


        /// <summary>
        /// Properties must be non-null, since both of its members are read. With Id 7 and Width 200
        /// the result is one input element with id "Field7", disabled="true" and style "width:
        /// 200px;". OmitXmlDeclaration keeps the output to that element alone.
        /// </summary>
        public virtual string FormBuilderMarkup()
        {
            var sb = new StringBuilder();

            var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
            var writer = XmlWriter.Create(sb, settings);
            writer.WriteStartElement("input");
            writer.WriteAttributeString("type", "text");
            writer.WriteAttributeString("id", "Field" + this.Id.ToString());
            writer.WriteAttributeString("disabled", "true");
            writer.WriteAttributeString("placeholder", this.Properties.PlaceHolder);
            writer.WriteAttributeString("style", string.Format("width: {0}px;", this.Properties.Width));
            writer.WriteEndElement();
            // The writer buffers its output, so without this flush the StringBuilder may not yet
            // hold the element.
            writer.Flush();

            return sb.ToString();
        }

        public DateField()
        {
            this.FieldType = "DateField";
        }

        public virtual IFormField Clone()
        {
            var clone = new DateField();
            // Needs a DateField-to-DateField map in AutoMapper's static configuration. Members are
            // copied onto an instance whose constructor has already set FieldType.
            Mapper.Map<DateField, DateField>(this, clone);

            return clone;
        }
    }
}
