/*
 * Static helpers for form objects: they map an object's concrete type to its label text or
 * rank-sheet flag, build CSS class strings for labels, copy an object onto another form, and
 * convert objects to and from camel-cased JSON. Reading JSON runs as a chain.
 * DeserializeFromJsonArray cuts the text into top-level brace-delimited chunks, and
 * DeserializeFromJson reads each chunk's objectType value. That value is resolved to a model class
 * by name, and Json.NET then builds an instance of that class. The helpers hold no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ZalmeTra.App.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZalmeTra.App.Helpers
{
    public class FormObjectHelper
    {
        public static string LabelCssClass(FormObjectLabelFormatting formatting)
        {
            // Each flag appends a class with a leading space, so Bold and Underline together give
            // "field-label field-label-bold field-label-underline".
            string cssClass = "field-label";
            if (formatting.Bold)
            {
                cssClass += " field-label-bold";
            }
            if (formatting.Italics)
            {
                cssClass += " field-label-italics";
            }
            if (formatting.Underline)
            {
                cssClass += " field-label-underline";
            }
            return cssClass;
        }

        /// <summary>
        /// Tests the concrete type in a fixed order and returns that type's Properties.LabelText;
        /// any other IFormObject yields an empty string.
        /// </summary>
        public static string LabelText(IFormObject formObject)
        {
            if (formObject is CheckboxesObject)
                return (formObject as CheckboxesObject).Properties.LabelText;
            if (formObject is DateObject)
                return (formObject as DateObject).Properties.LabelText;
            if (formObject is DropDownObject)
                return (formObject as DropDownObject).Properties.LabelText;
            if (formObject is EmailAddressObject)
                return (formObject as EmailAddressObject).Properties.LabelText;
            if (formObject is FileUploadObject)
                return (formObject as FileUploadObject).Properties.LabelText;
            if (formObject is ParagraphTextObject)
                return (formObject as ParagraphTextObject).Properties.LabelText;
            if (formObject is SingleLineTextObject)
                return (formObject as SingleLineTextObject).Properties.LabelText;
            if (formObject is TableObject)
                return (formObject as TableObject).Properties.LabelText;
            if (formObject is PdfAnchorObject)
                return (formObject as PdfAnchorObject).Properties.LabelText;
            return string.Empty;
        }

        /// <summary>
        /// Only five types carry a ForRankSheet flag. Every other type, including checkboxes, file
        /// uploads and tables, returns false.
        /// </summary>
        public static bool IsForRankSheet(IFormObject formObject)
        {
            if (formObject is DateObject)
                return (formObject as DateObject).Properties.ForRankSheet;
            if (formObject is DropDownObject)
                return (formObject as DropDownObject).Properties.ForRankSheet;
            if (formObject is EmailAddressObject)
                return (formObject as EmailAddressObject).Properties.ForRankSheet;
            if (formObject is ParagraphTextObject)
                return (formObject as ParagraphTextObject).Properties.ForRankSheet;
            if (formObject is SingleLineTextObject)
                return (formObject as SingleLineTextObject).Properties.ForRankSheet;
            return false;
        }

        /// <summary>
        /// Name is compared exactly and case-sensitively against nine fixed names; any other name,
        /// including one that differs only in case, returns false.
        /// </summary>
        public static bool IsDefaultRankSheetField(IFormObject formObject)
        {
            if (formObject.Name == "first-name")
                return true;
            if (formObject.Name == "last-name")
                return true;
            if (formObject.Name == "degree")
                return true;
            if (formObject.Name == "academic-rank")
                return true;
            if (formObject.Name == "department")
                return true;
            if (formObject.Name == "department-chief")
                return true;
            if (formObject.Name == "title-of-proposal")
                return true;
            if (formObject.Name == "grant-type")
                return true;
            if (formObject.Name == "grant-percent")
                return true;
            return false;
        }

        /// <summary>
        /// Every type gets a new instance of its own type with the form, type, name and position;
        /// only a SingleLineTextObject also takes its Properties.
        /// </summary>
        public static IFormObject Copy(IFormObject objectToDuplicate, Form duplicateForm)
        {
            // The runtime type needs a public parameterless constructor and must derive from
            // FormObjectBase; otherwise the creation or the cast throws.
            FormObjectBase newInstance = (FormObjectBase) Activator.CreateInstance(objectToDuplicate.GetType());
            if (objectToDuplicate is SingleLineTextObject)
            {
                (newInstance as SingleLineTextObject).Properties = (objectToDuplicate as SingleLineTextObject).Properties;
            }
            newInstance.Form = duplicateForm;
            newInstance.ObjectType = objectToDuplicate.ObjectType;
            newInstance.Name = objectToDuplicate.Name;
            newInstance.Position = objectToDuplicate.Position;
            return newInstance;
        }

        /// <summary>
        /// Camel-casing writes ObjectType as objectType, the exact key ParseFormObjectTypeFromJson
        /// looks for when the JSON is read back.
        /// </summary>
        public static string SerializeToJson<T>(T formObject)
        {
            return JsonConvert.SerializeObject(
                formObject,
                Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                }
            );
        }

        /// <summary>
        /// Splits the text by counting braces rather than by parsing it. For [{"a":{}},{"b":1}],
        /// the bracket and comma are dropped while the count is zero, and the first object's inner
        /// pair raises the count to 2 and back. When the first object's closing brace returns the
        /// count to 0, the buffered text is deserialized. Empty input, or text without braces,
        /// gives an empty list.
        /// </summary>
        public static List<IFormObject> DeserializeFromJsonArray(string value)
        {
            List<IFormObject> formObjects = new List<IFormObject>();

            StringReader reader = new StringReader(value);
            int current;
            int openCount = 0;
            StringBuilder objectValue = new StringBuilder();
            while ((current = reader.Read()) >= 0)
            {
                // The count rises before appending and falls after, so both the opening and the
                // closing brace of each object land in the buffer.
                if (current == '{')
                {
                    openCount++;
                }
                if (openCount > 0)
                {
                    objectValue.Append((char) current);
                }
                if (current == '}')
                {
                    openCount--;
                }
                if (openCount == 0 && objectValue.Length > 0)
                {
                    formObjects.Add(DeserializeFromJson(objectValue.ToString()));
                    // Emptying the buffer starts the next object fresh; otherwise each chunk would
                    // carry the text of the ones before it.
                    objectValue.Length = 0;
                }
            }
            return formObjects;
        }

        public static IFormObject DeserializeFromJson(string value)
        {
            // The target class comes from the JSON's own objectType value, so the elements of one
            // array can become different model types.
            string objectType = ParseFormObjectTypeFromJson(value);
            Type type = GetFormObjectTypeFromString(objectType);

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            return (IFormObject) JsonConvert.DeserializeObject(
                value,
                type,
                settings
            );
        }

        public static Type GetFormObjectTypeFromString(string value)
        {
            // The name must be a class in ZalmeTra.App.Models in this assembly, otherwise null is
            // returned.
            return Assembly.GetExecutingAssembly().
                GetType("ZalmeTra.App.Models." + value);
        }

        static string ParseFormObjectTypeFromJson(string value)
        {
            StringReader reader = new StringReader(value);
            string objectType = String.Empty;
            using (JsonTextReader jsonReader = new JsonTextReader(reader))
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == JsonToken.PropertyName)
                    {
                        if (jsonReader.Value.ToString() == "objectType")
                        {
                            // Advance from the property name to its value token.
                            jsonReader.Read();
                            objectType = jsonReader.Value.ToString();
                            break;
                        }
                        // Skip on a property name passes over that property's whole value, nested
                        // objects included, so only a top-level objectType is matched.
                        jsonReader.Skip();
                    }
                }
            }
            // Stays empty when no top-level objectType property exists.
            return objectType;
        }
    }
}
