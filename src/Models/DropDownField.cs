/*
 * Drop-down form field that keeps its settings as JSON through PropertiesJson and holds its
 * options as Choice children. It renders a disabled select preview for the form builder and
 * deep-clones its choices.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using ZalmeTra.App.Helpers;
using AutoMapper;
using System.Xml;

namespace ZalmeTra.App.Models
{
    public class DropDownField : FormFieldBase, IFormField
    {
        [JsonIgnore]
        public virtual string PropertiesJson
        {
            get { return JsonHelper.Serialize(Properties); }
            set { Properties = JsonHelper.Deserialize<DropDownFieldProperties>(value); }
        }
        public virtual DropDownFieldProperties Properties { get; set; }
        public virtual IList<Choice> Choices { get; set; }

        public virtual string FormBuilderMarkup()
        {
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                OmitXmlDeclaration = true
            };
            // XmlWriter escapes attribute values and choice text, and the omitted declaration
            // leaves a bare fragment that can be embedded in a page.
            XmlWriter writer = XmlWriter.Create(builder, settings);

            writer.WriteStartElement("select");
            writer.WriteAttributeString("id", Id.ToString());
            writer.WriteAttributeString("disabled", "true");
            // Properties must be set before this call; a width of 200, for example, gives
            // style="width: 200px;".
            writer.WriteAttributeString("style", String.Format("width: {0}px;", Properties.Width));
            foreach (var choice in Choices)
            {
                writer.WriteStartElement("option");
                writer.WriteAttributeString("value", choice.Id.ToString());
                writer.WriteString(choice.Text);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Flush pushes buffered output into the builder; without it the returned string could
            // be incomplete.
            writer.Flush();

            return builder.ToString();
        }

        public DropDownField()
        {
            FieldType = "DropDownField";
            Choices = new List<Choice>();
        }
        
        public virtual IFormField Clone()
        {
            DropDownField clone = new DropDownField();
            Mapper.Map(this, clone);

            // need to manually clone choices and fix reference
            foreach (var choice in Choices)
            {
                // Each choice is cloned and its Field pointed at the clone, so the copy's choices
                // do not refer back to the original field.
                Choice newChoice = choice.Clone();
                newChoice.Field = clone;
                clone.Choices.Add(newChoice);
            }

            return clone;
        }        
    }
}
