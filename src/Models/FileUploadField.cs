/*
 * Model of a file-upload form field whose settings live in FileUploadFieldProperties and are
 * stored as JSON through PropertiesJson. FormBuilderMarkup renders a disabled preview of the
 * upload control for the form builder, sized from the stored width. Clone copies the field with
 * AutoMapper.
 */
using System.Xml;
using System.Text;
using ZalmeTra.App.Helpers;
using AutoMapper;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
    public class FileUploadField : FormFieldBase, IFormField
    {

        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return Helpers.JsonHelper.Serialize(this.Properties);
            }
            set
            {
                this.Properties = Helpers.JsonHelper.Deserialize<FileUploadFieldProperties>(value);
            }
        }

        public virtual FileUploadFieldProperties Properties { get; set; }
        
        /// <summary>
        /// A fragment conformance level with no declaration makes the XmlWriter emit just the div
        /// element, with attribute values escaped.
        /// </summary>
        public virtual string FormBuilderMarkup()
        {
            StringBuilder sb = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                writer.WriteStartElement("div");
                writer.WriteAttributeString("class", "custom-file-input");
                writer.WriteAttributeString("style", string.Format("width: {0}px;", this.Properties.Width));

                writer.WriteStartElement("span");
                writer.WriteAttributeString("class", "feedback disabled");
                // The feedback area is 100px narrower than the whole control. For example, Width
                // 300 gives an outer div of 300px and a span of 200px, while a Width under 100
                // gives a negative span width.
                writer.WriteAttributeString("style", string.Format("width: {0}px;", this.Properties.Width - 100));
                writer.WriteEndElement();

                writer.WriteStartElement("span");
                writer.WriteAttributeString("class", "btn upload disabled");
                writer.WriteString("Browse");
                writer.WriteEndElement();
                
                writer.WriteEndElement();
                writer.Flush();
            }

            // The writer is disposed before sb is read, so all output is already in the builder.
            return sb.ToString();
        }

        public FileUploadField()
        {
            this.FieldType = "FileUploadField";
        }

        public virtual IFormField Clone()
        {
            // Copies only what AutoMapper maps; no back-references are adjusted here.
            FileUploadField newField = new FileUploadField();
            AutoMapper.Mapper.Map(this, newField);

            return newField;
        }
    }
}
