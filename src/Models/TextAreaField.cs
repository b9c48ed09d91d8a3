/*
 * Holds a text-area form field whose settings can be read or set as a JSON string, renders them as
 * a disabled textarea preview, and copies itself through AutoMapper. PropertiesJson and Properties
 * share one backing field, so setting either replaces what the other returns. FormBuilderMarkup
 * reads Width and Height, so Properties must be set first.
 */
using System.IO;
using System.Text;
using System.Xml;
using AutoMapper;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class TextAreaField : FormFieldBase, IFormField
    {
        private TextAreaFieldProperties _Properties;

        /// <summary>
        /// Keeps the JSON string form out of Newtonsoft serialization of the field.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<TextAreaFieldProperties>(value); }
        }

        public virtual TextAreaFieldProperties Properties
        {
            get { return _Properties; }
            set { _Properties = value; }
        }

        public virtual string FormBuilderMarkup()
        {
            var builder = new StringBuilder();
            var xmlWriterSettings = new XmlWriterSettings { OmitXmlDeclaration = true };
            var writer = XmlWriter.Create(builder, xmlWriterSettings);
            writer.WriteStartElement("textarea");
            // An Id of 7 yields id "Field7".
            writer.WriteAttributeString("id", "Field" + Id.ToString());
            writer.WriteAttributeString("disabled", "true");
            writer.WriteAttributeString("style",
                                        string.Format("width: {0}px; height: {1}px;", Properties.Width,
                                                      Properties.Height));
            // Writes an explicit closing tag instead of a self-closing one, since HTML does not
            // allow a self-closed textarea.
            writer.WriteFullEndElement();
            // Pushes the writer's buffered output into the builder before it is read.
            writer.Flush();

            return builder.ToString();
        }

        public TextAreaField()
        {
            FieldType = "TextAreaField";
        }

        public virtual IFormField Clone()
        {
            var clone = new TextAreaField();
            Mapper.Map(this, clone);
            return clone;
        }
    }
}
