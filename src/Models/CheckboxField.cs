/*
 * Checkbox form field whose settings live in a CheckboxFieldProperties object, stored as a JSON
 * string through PropertiesJson. In the form builder, it renders as a label wrapping a disabled
 * checkbox. Its view and edit markup are empty strings. Clone copies the field with AutoMapper.
 */
using System.IO;
using System.Text;
using System.Xml;
using ZalmeTra.App.Helpers;
using AutoMapper;
using Newtonsoft.Json;

namespace ZalmeTra.App.Models
{
	public class CheckboxField : FormFieldBase, IFormField
	{
		[JsonIgnore]
		public virtual string PropertiesJson
		{
			// Serializing on every read means the string always reflects the current Properties;
			// assigning it replaces Properties with a newly deserialized object.
			get { return JsonHelper.Serialize(Properties); }
			set
			{
				Properties = JsonHelper.Deserialize<CheckboxFieldProperties>(value);
			}
		}

		private CheckboxFieldProperties _properties;
		public virtual CheckboxFieldProperties Properties
		{
			get { return _properties; }
			set { _properties = value; }
		}

		public virtual string FormBuilderMarkup()
		{
            var sb = new StringBuilder();
            // Fragment conformance lets the writer output a bare label element with no XML
            // declaration or document root.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
            var writer = XmlWriter.Create(sb, settings);

		    writer.WriteStartElement("label");
		    // The label's for and the input's id both use "Field" plus Id, which ties the label to
		    // its checkbox.
		    writer.WriteAttributeString("for",  "Field" + Id);
		    writer.WriteAttributeString("class",  "checkbox inline");
			writer.WriteString(Properties.LabelText);

			writer.WriteStartElement("input");
			writer.WriteAttributeString("type", "checkbox");
			writer.WriteAttributeString("id", "Field" + Id);
			writer.WriteAttributeString("disabled", "true");
			writer.WriteEndElement();

			writer.WriteEndElement();

			// The writer is never disposed, so this flush is what pushes buffered output into sb
			// before it is read.
			writer.Flush();

			return sb.ToString();
		}

		public virtual string ViewMarkup()
		{
			return string.Empty;
		}

		public virtual string EditMarkup()
		{
			return string.Empty;
		}

		public CheckboxField()
		{
			FieldType = "CheckboxField";
		}

		public virtual IFormField Clone()
		{
		    var newField = new CheckboxField();
			// This needs an AutoMapper map from CheckboxField to CheckboxField to be set up before
			// Clone is called.
			Mapper.Map(this, newField);
			return newField;
		}
	}
}
